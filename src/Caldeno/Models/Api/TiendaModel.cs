/*
 * Shapes the store data that Helper.LocalJson reads from the embedded stores.json file. A root
 * object holds the list under tiendas_pesto_geolocalizacion. Each store has descriptive text
 * fields, a Localizacion, and string settings for entry and exit notifications. Property names are
 * English where the JSON keys are Spanish.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Caldeno.Models.Api
{
    public class TiendasModel
    {
        [JsonProperty("tiendas_pesto_geolocalizacion")]
        public List<TiendaModel> TiendasPestoGeolocalizacion { get; set; }
    }

    public class TiendaModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("geolocalizacion")]
        public Localizacion GeoLocalizacion { get; set; }

        [JsonProperty("direccion")]
        public string Direccion { get; set; }

        [JsonProperty("telefono")]
        public string Telefono { get; set; }

        [JsonProperty("horario")]
        public string Horario { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("itemid")]
        public string ItemId { get; set; }

        /// <summary>
        /// The entry and exit flags are strings, not bools, so callers compare their text.
        /// </summary>
        [JsonProperty("notificacionAlEntrar")]
        public string NotificationOnEntry { get; set; }

        [JsonProperty("notificacionAlSalir")]
        public string NotificationOnExit { get; set; }

        [JsonProperty("notificacionEntradaMensaje")]
        public string NotificationEntryMessage { get; set; }

        [JsonProperty("notificacionSalidaMensaje")]
        public string NotificationExitMessage { get; set; }

    }

    /// <summary>
    /// Numeric JSON values map to doubles. A missing key leaves 0, so a store without a radius gets
    /// a zero radius.
    /// </summary>
    public class Localizacion
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("radius")]
        public double Radius { get; set; }
    }
}
