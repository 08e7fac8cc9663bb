using Newtonsoft.Json;

namespace DalneZo.Models
{
    // Set the DalneZo application access-token.
    public class DalneZoAppToken
    {
        [JsonProperty("data")]
        public DalneZoAppTokenData Data { get; set; }

        [JsonProperty("status")]
        public DalneZoApiStatus Status { get; set; }
    }

    // The application access-token data.
    public class DalneZoAppTokenData
    {
        [JsonProperty("redirectUrl")]
        public string RedirectUrl { get; set; }
    }
}
