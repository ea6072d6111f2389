/*
 * Shapes for a response whose data array holds named lists. Each list carries an owner user uid
 * and its favorite recipe entries.
 */
using Caldeno.Models.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanbeLia.Models.Api
{
    public class ListsTopResponse
    {
        [JsonProperty("data")]
        public List<ListTopModel> Data { get; set; }
    }

    public class ListTopModel: BaseModel
    {
        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        /// <summary>
        /// FavRecipeDataResponse is not declared in this namespace. It resolves through the
        /// Caldeno.Models.Api using.
        /// </summary>
        [JsonProperty("favoritos")]
        public List<FavRecipeDataResponse> Favoritos { get; set; }
    }
}
