/*
 * Unity-side account agent choices, serialized by name; attributes record the Android agent type,
 * Unity SDK, sdk parameters and manifest keys tied to each.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UnityAccountAgent
    {
        AndroidAccountAgent,

        [RequireAndroid(AndroidAgentType.None)]
        [RequireUnitySdk(UnitySdkType.IOSAccount)]
        IOSAccountAgent,

        [RequireAndroid(AndroidAgentType.None)]
        EmptyAccountAgent,

        [RequireSdkParam("app_id", "web_client_id")]
        [ManifestValue("gms_app_id")]
        [RequireAndroid(AndroidAgentType.None)]
        [RequireUnitySdk(UnitySdkType.GooglePlayGames)]
        GooglePlayAccountAgent,

        /// <summary>
        /// Carries no attributes, like AndroidAccountAgent.
        /// </summary>
        ShangYouAccountAgent,
    }
}
