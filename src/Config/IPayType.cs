/*
 * Contract for pay types that expose a string Type tagged for JSON as "type".
 */
using Newtonsoft.Json;

namespace CoreKit.Config
{
    public interface IPayType
    {
        [JsonProperty("type")]
        string Type { get; set; }
    }
}
