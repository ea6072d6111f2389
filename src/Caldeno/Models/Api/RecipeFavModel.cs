/*
 * Extends RecipeModel with three link lists: productos, temporadas and categorias. Each link entry
 * holds its own id and both ends of the link. The recipe end is typed back as RecipeFavModel, and
 * the other end is the product, season or category model. The types therefore nest recursively,
 * and Newtonsoft follows whatever depth the JSON contains.
 */
using System.Collections.Generic;
using LanbeLia.Models;
using LanbeLia.Models.Api;
using Newtonsoft.Json;

namespace Caldeno.Models.Api
{
    /// <summary>
    /// Keys missing from the JSON leave these lists null rather than empty, so check for null
    /// before iterating.
    /// </summary>
    public class RecipeFavModel : RecipeModel
    {
        [JsonProperty("productos")]
        public List<ProductoDataModel> Productos{ get; set; }
        
        [JsonProperty("temporadas")]
        public List<TemporadaDataModel> Temporadas{ get; set; }

        [JsonProperty("categorias")]
        public List<CategoriaDataModel> Categorias{ get; set; }
    }

    public class CategoriaDataModel
    {

        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The JSON key holds a nested recipe object, not a plain id, despite the "_id" key name.
        /// </summary>
        [JsonProperty("recetas_id")]
        public RecipeFavModel RecetasId { get; set; }

        [JsonProperty("categorias_id")]
        public CategoriaModel CategoriasId { get; set; }

    }

    public class CategoriaModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// Typed object, so Newtonsoft stores a JSON object or array as a JToken and a scalar as
        /// its primitive value. Callers must check the runtime type.
        /// </summary>
        [JsonProperty("clasificacion")]
        public object Clasificacion { get; set; }

        [JsonProperty("imagen_miniatura")]
        public string ImagenMiniatura { get; set; }

        [JsonProperty("created_on")]
        public string CreatedOn { get; set; }
    }

    public class ProductoDataModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("receta_id")]
        public RecipeFavModel RecetaId { get; set; }
        [JsonProperty("producto_id")]
        public ProductoModel ProductoId { get; set; }

    }

    public class ProductoModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        /// <summary>
        /// Orden and Activo arrive as strings, so ordering by Orden is textual unless parsed: "10"
        /// sorts before "9".
        /// </summary>
        [JsonProperty("orden")]
        public string Orden { get; set; }

        [JsonProperty("activo")]
        public string Activo { get; set; }
    }

    /// <summary>
    /// Both season types derive from BaseModel. TemporadaDataModel links one recipe to one
    /// TemporadaModel through the temporadas_id object.
    /// </summary>
    public class TemporadaDataModel : BaseModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("recetas_id")]
        public RecipeFavModel RecetasId { get; set; }
        [JsonProperty("temporadas_id")]
        public TemporadaModel TemporadasId { get; set; }
    }

    public class TemporadaModel : BaseModel
    {
        /// <summary>
        /// The C# name Baner maps the JSON key "banner". Code and bindings must use Baner.
        /// </summary>
        [JsonProperty("banner")]
        public string Baner { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("meta_titulo")]
        public string MetaTitulo { get; set; }

        [JsonProperty("meta_descripcion")]
        public string MetaDescripcion { get; set; }

        [JsonProperty("meta_keywords")]
        public string MetaKeywords { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

    }
}
