/*
 * Envelope whose "data" array deserializes into a list of RecipeModel objects.
 */
using LanbeLia.Models.Api;
using LanbeLia.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class MyTastesResponse
    {
        [JsonProperty("data")]
        public List<RecipeModel> Data { get; set; }
    }
}
