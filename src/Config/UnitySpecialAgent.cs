/*
 * Lists the special agents a config can pick, written to JSON as member names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CoreKit.Config
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UnitySpecialAgent
    {
        AndroidSpecialAgent = 0,
        [RequireAndroid(AndroidAgentType.None)] EmptySpecialAgent = 1,
    }
}
