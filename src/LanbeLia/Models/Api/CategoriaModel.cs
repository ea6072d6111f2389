/*
 * One category as Newtonsoft.Json reads it from the API: its name, link, thumbnail and card
 * images, plus an optional nested classification.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models.Api
{
    public class CategoriaModel : BaseModel
    {
        [JsonProperty("imagen_miniatura")]
        public string ImagenMiniatura { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("imagen_fondo_tarjeta_url")]
        public string ImagenFondoTarjetaUrl { get; set; }

        [JsonProperty("imagen_icono_tarjeta_url")]
        public string ImagenIconoTarjetaUrl { get; set; }

        /// <summary>
        /// The type refers to itself, so a classification is read as another full CategoriaModel
        /// and may nest further. It is null when the key is absent.
        /// </summary>
        [JsonProperty("clasificacion")]
        public CategoriaModel Clasificacion { get; set; }
    }
}
