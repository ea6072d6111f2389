/*
 * Maps a JSON object with id, created_on and a nested "receta" RecipeModel. RecipesDataResponse
 * holds a list of these.
 */
using LanbeLia.Models.Api;
using LanbeLia.Models;
using Newtonsoft.Json;

namespace Caldeno.Models.Api
{
    public class FavRecipeDataResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("created_on")]
        public string CreatedOn { get; set; }

        [JsonProperty("receta")]
        public RecipeModel Receta { get; set; }
    }
}
