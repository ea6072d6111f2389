/*
 * Newtonsoft.Json shapes for category groupings. CategoriasResponse takes a JSON array at the top
 * level as a list of groupings, and each grouping holds its card images and a nested list of
 * CategoriaModel entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanbeLia.Models.Api
{
    public class CategoriasResponse : List<CategoriaClasificacionModel>
    {

    }
    public class CategoriaClasificacionModel : BaseModel
    {
        [JsonProperty("imagen_fondo_tarjeta_url")]
        public string ImagenFondoTarjetaUrl { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("imagen_icono_tarjeta_url")]
        public string ImagenIconoTarjetaUrl { get; set; }

        /// <summary>
        /// Stays null when the grouping has no categorias key, so check it before iterating.
        /// </summary>
        [JsonProperty("categorias")]
        public List<CategoriaModel> Categorias { get; set; }
    }
}
