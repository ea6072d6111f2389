/*
 * Generic envelope for service replies, holding the result, a boolean outcome, a message and a
 * status number.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class ServiceResponse
    {
        /// <summary>
        /// Because the type is object, Newtonsoft.Json fills this with a JToken for JSON objects
        /// and arrays, or a primitive for scalars. Callers must convert it themselves.
        /// </summary>
        [JsonProperty("result")]
        public object Result { get; set; }

        [JsonProperty("response")]
        public bool Response { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
