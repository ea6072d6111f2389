/*
 * Plain data classes that Newtonsoft.Json fills from API responses: each JsonProperty attribute
 * maps a snake_case JSON key onto a C# property, so renaming a property is harmless but changing
 * an attribute string breaks the mapping. Most responses wrap their payload in a "data" object or
 * array, which is why pairs such as AddTipFavoriteResponse and AddTipFavoriteData exist. Every
 * scalar field, including ids, dates and the numeric ranges, is typed as string, so callers parse
 * values themselves.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Caldeno.Models.Api
{
	/// <summary>
	/// Declares no members, so deserializing any response body into it keeps none of the JSON's
	/// fields.
	/// </summary>
	public class AddMessageResponse 
	{
		
	}
	public class AddTipFavoriteResponse 
	{
		[JsonProperty("data")]
		public AddTipFavoriteData Data { get; set; }
	}
	public class AddTipFavoriteData 
	{
		[JsonProperty("status")]
		public string Status { get; set; }
		[JsonProperty("created_on")]
		public string CreatedOn { get; set; }
		[JsonProperty("user_uid")]
		public string UserUid { get; set; }
		[JsonProperty("tip")]
		public string Tip { get; set; }
		[JsonProperty("id")]
		public string Id { get; set; }
	}

	/// <summary>
	/// FavoritoData uses the same five keys, but here they are mapped at the top level of the JSON,
	/// with no "data" wrapper around them.
	/// </summary>
	public class AddToTopListResponse
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("receta")]
		public string Receta { get; set; }
		[JsonProperty("lista_tops_id")]
		public string ListaTopsId { get; set; }
		[JsonProperty("user_uid")]
		public string UserUid { get; set; }
		[JsonProperty("created_on")]
		public string CreatedOn { get; set; }
	}

	public class AgregarFavoritoResponse
	{
		[JsonProperty("data")]
		public FavoritoData Data { get; set; }
	}

	public class FavoritoData
	{
		[JsonProperty("receta")]
		public string Receta { get; set; }
		[JsonProperty("user_uid")]
		public string UserUid { get; set; }
		[JsonProperty("lista_tops_id")]
		public string ListaTopsId { get; set; }
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("created_on")]
		public string CreatedOn { get; set; }
	}
	public class ComentariosResponse 
	{
		[JsonProperty("data")]
		public List<ComentarioModel> Data { get; set; }
	}
	public class ComentarioModel:LanbeLia.Models.BaseModel
	{
		[JsonProperty("user_uid")]
		public string UserUid { get; set; }
		[JsonProperty("id_receta")]
		public string IdReceta { get; set; }
		[JsonProperty("user_name")]
		public string UserName { get; set; }
		[JsonProperty("comentario")]
		public string Comentario { get; set; }
		[JsonProperty("user_image")]
		public string UserImage { get; set; }
	}

	public class CrearListaTopResponse 
	{
		[JsonProperty("data")]
		public LanbeLia.Models.Api.ListTopModel Data { get; set; }
	}
	public class MyTastesAnswersResponse{
		[JsonProperty("data")]
		public List<MyTastesAnswersData> Data { get; set; }
	}

	/// <summary>
	/// Age and time ranges arrive as separate min and max strings, paired only by their names.
	/// </summary>
	public class MyTastesAnswersData{
		[JsonProperty("status")]
		public string Status { get; set; }
		[JsonProperty("edad_max")]
		public string EdadMax { get; set; }
		[JsonProperty("created_on")]
		public string CreatedON { get; set; }
		[JsonProperty("tiempo_min")]
		public string TiempoMin { get; set; }
		[JsonProperty("user_uid")]
		public string UserId { get; set; }
		[JsonProperty("tiempo_max")]
		public string TiempoMax { get; set; }
		[JsonProperty("te_gustaria")]
		public string TeGustaria { get; set; }
		[JsonProperty("sigues_alguna_dieta")]
		public string SiguesAlgunaDieta { get; set; }
		[JsonProperty("tipo_de_comida")]
		public string TipoDeComida { get; set; }
		[JsonProperty("alergias_o_intolerancias")]
		public string AlergiasIntolerancias { get; set; }
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("edad_min")]
		public string EdadMin { get; set; }
	}
}
