/*
 * Shapes for banner JSON. BannersResponse expects the banners under a "data" key, each a BaseModel
 * with an image URL and a season id. RecipesBannersResponse instead matches a bare top-level array
 * of RecipeBannerModel. RecipeBannerModel declares id and created_on itself rather than inheriting
 * BaseModel, so it has no status field.
 */
using JsonApiSerializer.JsonApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace LanbeLia.Models
{
    public class BannersResponse
    {
        [JsonProperty("data")]
        public List<BannerModel> Data{ get; set; }
    }

    public class BannerModel : BaseModel
    {
        [JsonProperty("url_imagen")]
        public string UrlImagen { get; set; }

        [JsonProperty("id_temporada")]
        public string IdTemporada { get; set; }
    }

    /// <summary>
    /// Deriving from List lets Json.NET fill this type straight from a JSON array with no wrapper
    /// object.
    /// </summary>
    public class RecipesBannersResponse : List<RecipeBannerModel>
    {
        
    }

    public class RecipeBannerModel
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

        [JsonProperty("banner_image")]
        public string BannerImage { get; set; }

        [JsonProperty("banner_title")]
        public string BannerTitle { get; set; }

        #endregion  
    }
}
