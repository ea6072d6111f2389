/*
 * Envelope whose "data" array deserializes into FavRecipeDataResponse entries, each wrapping one
 * recipe.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class RecipesDataResponse
    {
        [JsonProperty("data")]
        public List<FavRecipeDataResponse> Data { get; set; }
    }
}
