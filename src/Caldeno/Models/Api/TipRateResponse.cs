/*
 * Envelope whose "data" array holds RateData records extended with a string id_tip.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class TipRateResponse
    {
        [JsonProperty("data")]
        public List<TipRateData> Data { get; set; }
    }

    public class TipRateData : RateData
    {
        [JsonProperty("id_tip")]
        public string IdTip { get; set; }
    }
}
