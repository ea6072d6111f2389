/*
 * Shapes for a response whose data array holds phrases. Each phrase has its owner, text, colors,
 * season id and sort value, all as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanbeLia.Models
{
    public class FraseResponse
    {
        [JsonProperty("data")]
        public List<FraseModel> Data { get; set; }
    }

    public class FraseModel : BaseModel
    {
        [JsonProperty("owner")]
        public string Owner { get; set; }

        [JsonProperty("frase")]
        public string Frase { get; set; }

        /// <summary>
        /// The colors are kept as raw strings from the API and are not converted here.
        /// </summary>
        [JsonProperty("forecolor")]
        public string Forecolor { get; set; }

        [JsonProperty("backcolor")]
        public string Backcolor { get; set; }

        [JsonProperty("id_temporada")]
        public string IdTemporada { get; set; }

        /// <summary>
        /// Sort is text, so ordering by this property compares strings: "10" comes before "9"
        /// unless the value is parsed to a number first.
        /// </summary>
        [JsonProperty("sort")]
        public string Sort { get; set; }
    }
}
