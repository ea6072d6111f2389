/*
 * Base rating record with an integer id plus status, created_on, user_uid and calificacion as
 * strings. RecipeRateData and TipRateData extend it.
 */
using Newtonsoft.Json;

namespace Caldeno.Models.Api
{
    public class RateData
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("created_on")]
        public string CreatedOn { get; set; }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        [JsonProperty("calificacion")]
        public string Calificacion { get; set; }
    }
}
