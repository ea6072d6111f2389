/*
 * Top-level JSON array of BusquedaRecetaModel, the same element type RecetasResponse uses. Each
 * element may carry a tag, one recipe, a category or a recipe group. Any key absent from the JSON
 * stays null, so callers check which one is filled.
 */
using LanbeLia.Models.Api;
using LanbeLia.Models;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class TeSugieroResponse : List<BusquedaRecetaModel>
    {

    }


    public class BusquedaRecetaModel
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("tag")]
        public TeSugieroCategoria Tag { get; set; }
        [Newtonsoft.Json.JsonProperty("receta")]
        public RecipeModel Receta { get; set; }
        [Newtonsoft.Json.JsonProperty("categoria")]
        public CategoriaModel Categoria { get; set; }
        [Newtonsoft.Json.JsonProperty("recetas")]
        public ReecipeBySearchCatModel Recetas { get; set; }
    }
}
