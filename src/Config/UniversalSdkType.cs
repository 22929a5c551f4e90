/*
 * Lists SDK kinds, serialized to JSON by name. Several members are tagged with the Android agent
 * types, account agents and pay agents they require.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UniversalSdkType
    {
        Unknown,
        AccountName,
        Phone,
        Email,
        Carrier,
        SMS,

        [RequireAndroid(AndroidAgentType.GourdAccount,AndroidAgentType.GourdPay)]
        HuLuXia,

        /// <summary>
        /// Google = 8 skips 7, so no member has the value 7.
        /// </summary>
        [RequireAndroid(AndroidAgentType.None, AndroidAgentType.GooglePlayPay)]
        [RequireAccount(UnityAccountAgent.GooglePlayAccountAgent)]
        [RequirePay(UnityPayAgent.UnityIAPAgent,UnityPayAgent.GooglePlayPayAgent)]
        Google = 8,
        /// <summary>
        /// Implicit numbering resumes after 8, so AppleGameCenter is 9, Apple is 12 and Pingxx is
        /// 16.
        /// </summary>
        AppleGameCenter,
        Steam,
        Guest,

        [RequireAndroid(AndroidAgentType.None)]
        [RequireAccount(UnityAccountAgent.IOSAccountAgent)]
        [RequirePay(UnityPayAgent.UnityIAPAgent)]
        Apple,
        Game4399,
        ShangYou,
        BiliBili,
        Pingxx,
    }
}
