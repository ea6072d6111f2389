/*
 * Two JSON error shapes. ErrorResponse keeps statusCode and code as strings, with message, error
 * text and an ingresaDatos flag. ErrorData is a smaller pair with an integer code and a message.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class ErrorResponse
    {
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("ingresaDatos")]
        public bool IngresaDatos { get; set; }
    }
    
    public class ErrorData
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
