/*
 * Contract for grant types that expose a string Type tagged for JSON as "type".
 */
using Newtonsoft.Json;

namespace CoreKit.Config
{
    public interface IGrantType
    {
        [JsonProperty("type")]
        string Type { get; set; }
    }
}
