/*
 * Holds a JSON authentication reply: a token, plus an expiration time that stays 1 when the JSON
 * omits it.
 */
using Newtonsoft.Json;
namespace LanbeLia.Models
{
    public class AuthenticateResponse : ServiceResponse
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expirationTime")]
        public int ExpirationTime { get; set; } = 1;
    }
}
