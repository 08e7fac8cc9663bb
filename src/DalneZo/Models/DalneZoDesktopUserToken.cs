using Newtonsoft.Json;

namespace DalneZo.Models
{
    // User-token successful response.
    public class DalneZoDesktopUserToken
    {
        [JsonProperty("data")]
        public DalneZoUserTokenData Data { get; set; }

        [JsonProperty("status")]
        public DalneZoApiStatus Status { get; set; }
    }

    // User-token failed response.
    public class DalneZoDesktopFailedToken
    {
        /// <summary>
        /// In this failure shape, status is a plain string, not a DalneZoApiStatus object.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// The key is capital "Message" here, unlike the lower-case "message" in DalneZoApiStatus.
        /// Newtonsoft.Json matches names case-insensitively when no exact match is found.
        /// </summary>
        [JsonProperty("Message")]
        public string Message { get; set; }
    }

    public class DalneZoUserTokenData
    {
        [JsonProperty("userAccessToken")]
        public string UserAccessToken { get; set; }
    }
}
