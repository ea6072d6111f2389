/*
 * Common base for JSON models, adding id, created_on and status to BaseItem. The regions call id
 * numeric and created_on a date, but all three are plain strings, so deserializing them parses
 * nothing.
 */
using JsonApiSerializer.JsonApi;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace LanbeLia.Models
{
    public class BaseModel : BaseItem
    {
        #region Numeric Properties
        
        [JsonProperty("id")]
        public string Id { get; set; }

        #endregion


        #region DateTime Properties

        [JsonProperty("created_on")]
        public string CreatedOn { get; set; }

        #endregion


        #region String Properties

        [JsonProperty("status")]
        public string Status { get; set; }

        #endregion        
    }
}
