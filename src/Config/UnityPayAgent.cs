/*
 * Lists selectable payment agents. StringEnumConverter stores them in JSON by name, so renaming a
 * member stops older JSON mapping to it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UnityPayAgent
    {
        AndroidPayAgent = 0,
        [RequireAndroid(AndroidAgentType.None)] EmptyPayAgent = 1,
        [RequireAndroid(AndroidAgentType.GooglePlayPay)] GooglePlayPayAgent = 2,
        [RequireAndroid(AndroidAgentType.BiliBiliPay)] BiliBiliPayAgent = 3,
        [RequireAndroid(AndroidAgentType.None)]
        [RequireUnitySdk(UnitySdkType.UnityIAP)] UnityIAPAgent = 4,
        /// <summary>
        /// Like AndroidPayAgent, this member carries no requirement attribute.
        /// </summary>
        Game4399PayAgent = 5,
        [RequireSdkParam("payway")]
        PingXXPayAgent = 6,
    }
}
