/*
 * Envelope whose "data" array deserializes straight into RecipeModel objects, with no wrapper
 * entries.
 */
using LanbeLia.Models.Api;
using LanbeLia.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class RecipesWizardResponse
    {
        [JsonProperty("data")]
        public List<RecipeModel> Data { get; set; }
    }
}
