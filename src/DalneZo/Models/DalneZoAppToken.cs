using Newtonsoft.Json;

namespace DalneZo.Models
{
    // Set the DalneZo application access-token.
    public class DalneZoAppToken
    {
        [JsonProperty("data")]
        public DalneZoAppTokenData Data { get; set; }

        /// <summary>
        /// This property is private, but JsonProperty still lets Newtonsoft.Json fill it from
        /// "status". Callers cannot read it.
        /// </summary>
        [JsonProperty("status")]
        private DalneZoApiStatus Status { get; set; }
    }

    // The application access-token data.
    public class DalneZoAppTokenData
    {
        [JsonProperty("redirectUrl")]
        public string RedirectUrl { get; set; }
    }
}
