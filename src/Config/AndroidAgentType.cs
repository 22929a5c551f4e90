/*
 * Identifies native agent types and is serialized by name, so renaming a member changes stored
 * JSON. Values build on ChannelType's hundreds, with the last digit marking the role: 1 account, 2
 * pay, 3 special, 4 ad. For example, channel 1300 gives its pay agent 1302 and its ad agent 1304.
 */
using CoreKit.Agent;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    // ReSharper disable InconsistentNaming
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AndroidAgentType
    {
        None,

        IOS = 100,
        GooglePlayPay = 202,

        TapTap = 300,

        OPPO = 400,

        VIVO = 500,

        HuaWei = 600,

        KuaiShouAccount = 701,

        KuaiShouPay = 702,

        KuaiShouSpecial = 703,

        /// <summary>
        /// These attributes name the sdk parameter keys and the manifest key tied to this member.
        /// </summary>
        [RequireSdkParam("appId", "appKey", "serverId", "serverName", "merchantId", "scheme")]
        [ManifestValue("scheme")]
        BiliBiliAccount = 801,

        BiliBiliPay = 802,
        BiliBiliSpecial = 803,

        GamePop = 900,

        [RequireSdkParam("qqpay_key")]
        [ManifestValue("qqpay_key")]
        PingXXPay = 1002,

        GourdAccount = 1101,
        GourdPay = 1102,

        ShangYouAccount = 1201,

        ShangYouPay = 1202,

        ShangYouSpecial = 1203,
        ShangYouAd = 1204,

        Game4399Account = 1301,
        Game4399Pay = 1302,
        Game4399Special = 1303,
        Game4399Ad = 1304
    }
    // ReSharper restore InconsistentNaming
}
