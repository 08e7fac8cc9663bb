/*
 * Requests an OAuth2 client-credentials access token from the session's token endpoint and returns
 * its access_token string, or null when the call throws or the reply is not 200 OK.
 */
namespace DalneZo.Services
{
    // Standard Library
    using System;
    using System.Net;
    using System.Collections.Generic;
    // DalneZo
    using Models;



    public class TokenService
    {
        public static string GetToken(Session session)
        {
            try
            {
                // The form body is written by hand, so the scope's slash is already
                // percent-encoded as %2F.
                HttpClient client = new HttpClient
                {
                    Method = "POST",
                    Url = session.ApiTokenEndpoint.TrimEnd('/') + "/oauth2/token",
                    Headers = new Dictionary<string, string>
                    {
                        {"Content-Type", "application/x-www-form-urlencoded"}
                    },
                    Content = $"grant_type=client_credentials&scope=norletec_acixml_api%2Faccess_all&client_id={session.ApiClient}&client_secret={session.ApiToken}"
                };
                client.SendRequest();
                // Any other status falls through to the null return without logging, unlike an
                // exception.
                if (HttpStatusCode.OK == client.HttpStatus)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponse>(client.ResponseText).Token;
                }
            }
            catch (Exception ex)
            {
                DalneZoService.ServiceLogger.Fatal($"Failed to get token", ex);
            }
            return null;
        }

        public class TokenResponse
        {
            /// <summary>
            /// Maps the JSON field access_token onto Token, and other fields in the reply are
            /// ignored.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("access_token")]
            public string Token { get; set; }
        }
    }
}
