/*
 * Unity-side ad agent choices, serialized by name, so renaming one changes stored JSON; attributes
 * record the Android agent type, Unity SDK, sdk parameters and manifest keys tied to each.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UnityAdAgent
    {
        AndroidAdAgent,

        [RequireAndroid(AndroidAgentType.None)]
        EmptyAdAgent,

        [RequireSdkParam("tradplus_appid")]
        [ManifestValue("GADApplicationIdentifier")]
        [RequireUnitySdk(UnitySdkType.TradPlusIOS)]
        [RequireAndroid(AndroidAgentType.None)]
        TradPlusIOSAdAgent,

        [RequireSdkParam("tradplus_appid")]
        [ManifestValue("admob_appid", "applovin_key")]
        [RequireUnitySdk(UnitySdkType.TradPlusGooglePlay)]
        [RequireAndroid(AndroidAgentType.None)]
        TradPlusGooglePlayAdAgent,

        /// <summary>
        /// This member and the last one carry no attributes.
        /// </summary>
        ShangYouAdAgent,

        Game4399AdAgent
    }
}
