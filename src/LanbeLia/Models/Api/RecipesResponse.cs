/*
 * Newtonsoft.Json shapes for recipes and their related products, seasons and category links.
 * RecipesResponse reads a top-level JSON array directly. Each RecipeModel nests lists of
 * ProductoModel, TemporadaModel and CategoriaRecipeModel. The search variant swaps the product
 * list for wrapper objects. Every scalar is typed as string, so numbers such as ratings, portions
 * and times need parsing before any arithmetic.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanbeLia.Models.Api
{
    /// <summary>
    /// Deriving from the list type lets the whole JSON array deserialize straight into this class,
    /// with no wrapper property.
    /// </summary>
    public class RecipesResponse : List<RecipeModel>
    {

    }

    /// <summary>
    /// Counts and averages such as num_calificaciones and promedio are held as text. For example,
    /// "4.5" must be parsed before it can be compared numerically.
    /// </summary>
    public class RecipeModel : BaseModel
    {      

        [JsonProperty("descripcion_larga")]
        public string DescripcionLarga { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("tags")]
        public string Tags { get; set; }

        [JsonProperty("meta_titulo")]
        public string MetaTitulo { get; set; }

        [JsonProperty("num_calificaciones")]
        public string NumCalificaciones { get; set; }

        [JsonProperty("porciones")]
        public string Porciones { get; set; }

        [JsonProperty("meta_descripcion")]
        public string MetaDescripcion { get; set; }

        [JsonProperty("promedio")]
        public string Promedio { get; set; }

        [JsonProperty("meta_keywords")]
        public string MetaKeywords { get; set; }

        [JsonProperty("video")]
        public string Video { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("imagen_miniatura")]
        public string ImagenMiniatura { get; set; }

        [JsonProperty("imagen_movil")]
        public string ImagenMovil { get; set; }

        [JsonProperty("Ingredientes")]
        public string Ingredientes { get; set; }

        [JsonProperty("pasos")]
        public string Pasos { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("tiempo")]
        public string Tiempo { get; set; }

        [JsonProperty("id_favorito")]
        public string IdFavorito { get; set; }

        /// <summary>
        /// Each of these three lists is null when its key is missing from the JSON, and empty when
        /// the JSON array is empty.
        /// </summary>
        [JsonProperty("productos")]
        public List<ProductoModel> Productos { get; set; }

        [JsonProperty("temporadas")]
        public List<TemporadaModel> Temporadas { get; set; }

        [JsonProperty("categorias")]
        public List<CategoriaRecipeModel> Categorias { get; set; }
    }

    /// <summary>
    /// Here each productos entry is an object that wraps the product under "producto", not the
    /// product itself. This property hides the inherited List&lt;ProductoModel&gt;, so code that
    /// reads Productos through a RecipeModel reference gets the base list and not this one.
    /// </summary>
    public class ReecipeBySearchCatModel : RecipeModel
    {
        [JsonProperty("productos")]
        public List<ProductSearchModel> Productos { get; set; }
    }

    /// <summary>
    /// Only a single wrapped product is read. Any other keys in the entry are ignored.
    /// </summary>
    public class ProductSearchModel
    {
        [JsonProperty("producto")]
        public ProductoModel Producto { get; set; }
    }

    /// <summary>
    /// A link row that does not derive from BaseModel, so it declares its own id. Nombre receives
    /// the recetas_id value and Descripcion the categorias_id value, so both hold identifier
    /// strings, not text.
    /// </summary>
    public class CategoriaRecipeModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("recetas_id")]
        public string Nombre { get; set; }

        [JsonProperty("categorias_id")]
        public string Descripcion { get; set; }
    }

    public class ProductoModel : BaseModel
    {
        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }
    }

    /// <summary>
    /// A season with its banner, link and meta fields. The banner JSON key is read into the
    /// property named Baner.
    /// </summary>
    public class TemporadaModel : BaseModel
    {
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
