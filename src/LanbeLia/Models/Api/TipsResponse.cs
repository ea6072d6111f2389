/*
 * Shapes for tips and favorite tips. TipsResponse reads a top-level array of TipModel.
 * TipsFavsResponse reads a data array of favorite records, and each record embeds a full TipModel
 * under "tip".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanbeLia.Models.Api
{
    public class TipsResponse : List<TipModel>
    {
    }

    public class TipsFavsResponse
    {
        [JsonProperty("data")]
        public List<TipsFavsData> Data { get; set; }
    }

    /// <summary>
    /// A favorite record that does not derive from BaseModel, so it declares its own id. created_on
    /// stays a raw string and is never parsed into a date here.
    /// </summary>
    public class TipsFavsData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("created_on")]
        public string CreatedOn { get; set; }

        /// <summary>
        /// Null when the record has no tip key, so guard before reading tip fields.
        /// </summary>
        [JsonProperty("tip")]
        public TipModel Tip { get; set; }
    }

    public class TipModel : BaseModel
    {
        [JsonProperty("meta_descripcion")]
        public string MetaDescripcion { get; set; }

        [JsonProperty("imagen_miniatura")]
        public string ImagenMiniatura { get; set; }

        [JsonProperty("contenido_de_tip")]
        public string ContenidoDeTip { get; set; }

        [JsonProperty("banner")]
        public string Banner { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("titulo")]
        public string Titulo { get; set; }

        [JsonProperty("meta_titulo")]
        public string MetaTitulo { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// Comes with the tip when the API includes a favorite id, and stays null otherwise.
        /// </summary>
        [JsonProperty("id_tipfavorito")]
        public string IdTipFavorito { get; set; }

        /// <summary>
        /// The average rating arrives as text, such as "3.7", and has to be parsed before any
        /// numeric use.
        /// </summary>
        [JsonProperty("calif_promedio")]
        public string CalifPromedio { get; set; }
    }

}
