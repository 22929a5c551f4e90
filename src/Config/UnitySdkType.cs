/*
 * Lists the Unity SDKs a config can name, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UnitySdkType
    {
        None = 0,
        [RequireAppParam("bugly_appid")]
        Bugly = 1,
        TradPlusGooglePlay = 2,
        /// <summary>
        /// Numeric values are not in declaration order: 6 and 7 come before UnityIAP = 3.
        /// </summary>
        TradPlusAndroid = 6,
        TradPlusIOS = 7,
        UnityIAP = 3,
        GooglePlayGames = 4,
        IOSAccount = 5,
        ThinkingAnalytics = 8,
        [RequireAppParam("ktplay_appkey","ktplay_appsecret")]
        KTPlay = 9,
    }
}
