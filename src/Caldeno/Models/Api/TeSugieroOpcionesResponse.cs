/*
 * A top-level JSON array deserializes into this list of options. Each option carries id, nombre,
 * descripcion, a string orden and a nested tags array. TeSugieroCategoria is also the type of
 * BusquedaRecetaModel.Tag.
 */
using System.Collections.Generic;
using Caldeno.Models.Api;
using LanbeLia.Models;
using Newtonsoft.Json;

namespace Caldeno.Models.Api
{
    public class TeSugieroOpcionesResponse : List<TeSugieroOpcion>
    {
        
    }

    public class TeSugieroOpcion{

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }

        /// <summary>
        /// Kept as a string, so sorting by it is textual unless parsed: "10" sorts before "9".
        /// </summary>
        [JsonProperty("orden")]
        public string Orden { get; set; }

        [JsonProperty("tags")]
        public List<TeSugieroCategoria> Tags { get; set; }
    }

    public class TeSugieroCategoria
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("estatus")]
        public string Estatus { get; set; }

        [JsonProperty("imagen")]
        public string Imagen { get; set; }
    }
}
