/*
 * Maps a JSON envelope whose "data" array holds notification records. Every NotificationModel
 * field, including status and the date fields, is typed string, so callers parse or compare them
 * themselves. Keys absent from the JSON leave the property null.
 */
using LanbeLia.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class NotificationsResponse
    {
        [JsonProperty("data")]
        public List<NotificationModel> Data { get; set; }
    }

    public class NotificationModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("titulo")]
        public string Titulo { get; set; }

        [JsonProperty("contenido")]
        public string Contenido { get; set; }

        [JsonProperty("icono")]
        public string Icono { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("owner")]
        public string Owner { get; set; }

        /// <summary>
        /// The vigencia_inicio and vigencia_fin pair is kept unparsed, and no date format is
        /// enforced here.
        /// </summary>
        [JsonProperty("vigencia_inicio")]
        public string VigenciaInicio { get; set; }

        [JsonProperty("vigencia_fin")]
        public string VigenciaFin { get; set; }

        [JsonProperty("created_on")]
        public string CreatedOn { get; set; }

        [JsonProperty("modified_by")]
        public string ModifiedBy { get; set; }

        [JsonProperty("modified_on")]
        public string ModifiedOn { get; set; }
    }
}
