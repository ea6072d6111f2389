/*
 * Envelope whose "data" array holds RateData records extended with a string id_receta.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class RecipeRateResponse
    {
        [JsonProperty("data")]
        public List<RecipeRateData> Data { get; set; }
    }

    public class RecipeRateData : RateData
    {
        [JsonProperty("id_receta")]
        public string IdReceta { get; set; }
    }
}
