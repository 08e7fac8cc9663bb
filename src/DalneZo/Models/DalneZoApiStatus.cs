/*
 * Holds the status block of a response, which Newtonsoft.Json fills from its code, message and
 * type keys.
 */
using Newtonsoft.Json;

namespace DalneZo.Models
{
    public class DalneZoApiStatus
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("type")]
        public string Kind { get; set; }
    }
}
