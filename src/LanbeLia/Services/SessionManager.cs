/*
 * Wraps the app's backend calls behind one lazily created singleton built on BaseHttpService.
 * Every request method follows the same path. It first sets the inherited AuthToken: empty for
 * public content, or the awaited result of GetApiToken for user-specific calls. It then builds
 * options with FormOptions from a relative path plus query string, adds the "useNewApi" flag, and
 * hands off to GetWithResponse, InsertWithResponse or DeleteWithResponse, each returning a
 * Response that pairs a typed success body with an ErrorResponse. Request bodies are hand-built
 * single-quoted JSON strings, with text values escaped through JsonText. Store locations are the
 * exception and come from local JSON.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanbeLia.Helpers;
using LanbeLia.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Web;
using Caldeno.Models.Api;
using Caldeno.Helpers;

namespace LanbeLia.Services
{
    public class SessionManager : BaseHttpService
    {

        /// <summary>
        /// Holds the single shared instance; stays null until Instance is first read.
        /// </summary>
        private static SessionManager _instance;

        /// <summary>
        /// Private so Instance is the only way to obtain the object, which ensures SetUpAppInfo and
        /// SetUpApi have run before any request method is used.
        /// </summary>
        private SessionManager()
        {
        }

        public static SessionManager Instance
        {
            get
            {
                // The first read creates and configures the instance; every later read returns
                // that same object with its AuthToken as the last call left it.
                if (_instance == null)
                {
                    _instance = new SessionManager();
                    // Any runtime platform string other than "Android" is reported as "ios".
                    _instance.SetUpAppInfo("1", Xamarin.Essentials.AppInfo.BuildString, Xamarin.Forms.Device.RuntimePlatform == "Android" ? "android" : "ios");
                    // Constants.ApiEndPoint is the base that every relative path passed to
                    // FormOptions below is combined with.
                    _instance.SetUpApi("", Constants.ApiEndPoint, "", "", "");
                }
                return _instance;
            }
        }

        public async Task<Response<BannersResponse, ErrorResponse>> Banners()
        {
            // AuthToken is shared state on the singleton, so public endpoints reset it to empty;
            // otherwise a token set by an earlier authenticated call would still be assigned.
            AuthToken = "";
            var form = FormOptions(null, "/banner");

            form.Add("useNewApi", "true");
            return await GetWithResponse<BannersResponse, ErrorResponse>(form);
        }

        public async Task<Response<FraseResponse, ErrorResponse>> Frase()
        {
            AuthToken = "";
            var form = FormOptions(null, "/frase");

            form.Add("useNewApi", "true");
            return await GetWithResponse<FraseResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.CategoriasResponse, ErrorResponse>> Marcas()
        {
            AuthToken = "";
            // Same collection endpoint as Categorias, but filtered to a single fixed id.
            var form = FormOptions(null, "/api/coleccion_de_categorias?filter[id]=8");

            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.CategoriasResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.TipsResponse, ErrorResponse>> Tips()
        {
            AuthToken = "";
            var form = FormOptions(null, "/api/tips");

            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.TipsResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.TipsFavsResponse, ErrorResponse>> TipsFavs()
        {
            // The token is awaited before FormOptions runs, so the options are built after
            // AuthToken holds the current value.
            AuthToken = await GetApiToken();
            var form = FormOptions(null, "/tips-favoritos");
            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.TipsFavsResponse, ErrorResponse>(form);
        }

        public async Task<Response<AddTipFavoriteResponse, ErrorResponse>> AddTipFavs(string tipid)
        {
            AuthToken = await GetApiToken();

            // The tip id goes in as a bare value, so it must be numeric text for the body to
            // parse; for example "42" gives {'tipId':42}.
            var json = "{'tipId':" + tipid + "}";

            var form = FormOptions(null, "/tips-favoritos");
            form.Add("useNewApi", "true");
            return await InsertWithResponse<AddTipFavoriteResponse, ErrorResponse>(form, json);

        }

        public async Task<Response<object, ErrorResponse>> RemoveTipFavs(string tipid)
        {
            AuthToken = await GetApiToken();

            var json = "{'tipId':" + tipid + "}";

            // The tip id is used twice, in the path and in the body; the DELETE is sent with both.
            var form = FormOptions(null, string.Format("/tips-favoritos/{0}", tipid));
            form.Add("useNewApi", "true");
            return await DeleteWithResponse<object, ErrorResponse>(form, json);

        }

        public async Task<Response<Models.Api.RecipesResponse, ErrorResponse>> Novedades()
        {
            AuthToken = "";
            // Novedades and Tendencias differ only in the tag matched by the "like" filter;
            // neither pages its results.
            var form = FormOptions(null, "/api/recetas?filter[tags][like]=Novedades");

            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.RecipesResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.RecipesResponse, ErrorResponse>> Tendencias()
        {
            AuthToken = "";
            var form = FormOptions(null, "/api/recetas?filter[tags][like]=Tendencia");

            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.RecipesResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.RecipesResponse, ErrorResponse>> Recetas(int currentPage = 1)
        {
            AuthToken = await GetApiToken();
            // Paging example: with currentPage 3 the query becomes "?limit=" + Constants.PageSize
            // + "&page=3&meta=*". The default page is 1.
            var form = FormOptions(null, "/api/recetas" + string.Format("?limit={0}&page={1}&meta=*", Constants.PageSize, currentPage));
            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.RecipesResponse, ErrorResponse>(form);

        }

        public async Task<Response<Models.Api.RecipesResponse, ErrorResponse>> RecetasByTag(string tag, int currentPage = 1)
        {
            AuthToken = await GetApiToken();
            // The tag is inserted without URL encoding, so callers must pass text that is already
            // valid in a query string. Paging is appended exactly as in Recetas.
            var form = FormOptions(null, string.Format("/api/recetas?filter[tags][like]={0}", tag) + string.Format("&limit={0}&page={1}&meta=*", Constants.PageSize, currentPage));
            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.RecipesResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.RecipesResponse, ErrorResponse>> RecetasById(string recipeId)
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, string.Format("/api/recetas?filter[id]={0}", recipeId));
            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.RecipesResponse, ErrorResponse>(form);

        }

        public async Task<Response<Models.Api.RecipesResponse, ErrorResponse>> RecetasBuscar(string text = "", int currentPage = 1)
        {
            AuthToken = await GetApiToken();
            // The search text is URL-encoded, so "pollo asado" becomes "pollo+asado". The empty
            // default yields an empty "contains" filter.
            var form = FormOptions(null, string.Format("/api/recetas?filter[nombre][contains]={0}", HttpUtility.UrlEncode(text)) + string.Format("&limit={0}&page={1}&meta=*", Constants.PageSize, currentPage));
            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.RecipesResponse, ErrorResponse>(form);

        }

        public async Task<Response<Caldeno.Models.Api.RecetasResponse, ErrorResponse>> RecetasPorCategoria(string categoria, int page = 1)
        {

            AuthToken = "";
            // Filters on the category's url field rather than its id and returns a different
            // response type (Caldeno.Models.Api.RecetasResponse) from the other recipe queries. It
            // is also called without a token.
            var form = FormOptions(null, string.Format("/api/recetas_categorias?fields=*.*.*.*&filter[categorias_id.url]={0}", categoria) + string.Format("&limit={0}&page={1}&meta=*", Constants.PageSize, page));

            form.Add("useNewApi", "true");
            return await GetWithResponse<Caldeno.Models.Api.RecetasResponse, ErrorResponse>(form);
        }

        public async Task<Response<Models.Api.CategoriasResponse, ErrorResponse>> Categorias()
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, "/api/coleccion_de_categorias");

            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.CategoriasResponse, ErrorResponse>(form);
        }

        public async Task<Response<Caldeno.Models.Api.MyTastesResponse, ErrorResponse>> ParaTi()
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, "/recetas-gustos");

            form.Add("useNewApi", "true");
            // The source cancels its token after 10 seconds, which bounds how long this call can
            // wait. Other GET calls here pass no token.
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));//Timeout in 10 seconds
            return await GetWithResponse<Caldeno.Models.Api.MyTastesResponse, ErrorResponse>(form, null, cts.Token);

        }


        public async Task<Response<MyTastesAnswersResponse, ErrorResponse>> GetMyTastes()
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, "/misgustos");

            form.Add("useNewApi", "true");
            return await GetWithResponse<MyTastesAnswersResponse, ErrorResponse>(form);
        }

        public async Task<Response<object, ErrorResponse>> SaveMyTastes(string edadMin, string edadMax, string tiempoMin, string tiempoMax, string teGustaria, string sigues, string comida, string alergias)
        {
            AuthToken = await GetApiToken();
            // The age and time bounds are concatenated bare, so they must be numeric text. For
            // example, edadMin "1", edadMax "3", comida "Dulce" give
            // {'edad_min':1,'edad_max':3,...,'tipo_de_comida':'Dulce',...}. The four text answers
            // go through JsonText.
            var json = "{'edad_min':" + edadMin + ",'edad_max':" + edadMax + ",'tiempo_min':" + tiempoMin + ",'tiempo_max':" + tiempoMax + ",'te_gustaria':" + JsonText(teGustaria) + ",'sigues_alguna_dieta':" + JsonText(sigues) + ",'tipo_de_comida':" + JsonText(comida) + ",'alergias_o_intolerancias':" + JsonText(alergias) + "}";

            var form = FormOptions(null, "/misgustos");
            form.Add("useNewApi", "true");
            // "ConvertJsonToObject" is set to "false" only on some calls whose success type is
            // object, and it is passed to the base service alongside "useNewApi".
            form.Add("ConvertJsonToObject", "false");
            return await InsertWithResponse<object, ErrorResponse>(form, json);
        }

        public async Task<Response<Models.Api.ListsTopResponse, ErrorResponse>> ListasTop()
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, "/listatops");
            form.Add("useNewApi", "true");
            return await GetWithResponse<Models.Api.ListsTopResponse, ErrorResponse>(form);
        }

        public async Task<Response<CrearListaTopResponse, ErrorResponse>> CrearListaTop(string nombre)
        {
            AuthToken = await GetApiToken();
            // JsonText quotes and escapes the name; "Mis 'top'" becomes 'Mis \'top\''.
            var json = "{'nombre':" + JsonText(nombre) + "}";

            var form = FormOptions(null, "/listatops");
            form.Add("useNewApi", "true");
            return await InsertWithResponse<CrearListaTopResponse, ErrorResponse>(form, json);
        }

        public async Task<Response<object, ErrorResponse>> EliminarListaTop(string listaid)
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, string.Format("/listatops/{0}", listaid));
            form.Add("useNewApi", "true");
            form.Add("ConvertJsonToObject", "false");
            return await DeleteWithResponse<object, ErrorResponse>(form);
        }

        public async Task<Response<Object, ErrorResponse>> AgregarRecetaTop(string nombre)
        {
            AuthToken = await GetApiToken();
            // Sends the same body to the same path as CrearListaTop but returns an untyped success
            // body.
            var json = "{'nombre':" + JsonText(nombre) + "}";

            var form = FormOptions(null, "/listatops");
            form.Add("useNewApi", "true");
            return await InsertWithResponse<Object, ErrorResponse>(form, json);

        }

        public async Task<Response<AddToTopListResponse, ErrorResponse>> AgregarRecetaAListaTop(string listaid, string recetaid)
        {
            AuthToken = await GetApiToken();
            // Unlike the tip and rating bodies, both ids here are quoted strings, so non-numeric
            // ids are accepted.
            var json = "{'listaId':" + JsonText(listaid) + ", 'recetaId':" + JsonText(recetaid) + "}";

            var form = FormOptions(null, "/receta-lista");
            form.Add("useNewApi", "true");
            return await InsertWithResponse<AddToTopListResponse, ErrorResponse>(form, json);

        }

        public async Task<Response<Caldeno.Models.Api.RecipesDataResponse, ErrorResponse>> Favoritos()
        {
            // Guest users get a failed Response without any network call or token lookup. Both
            // SuccessResponse and ErrorResponse are null, so callers must check IsSuccess before
            // reading ErrorResponse.
            if (AppMobileSettings.IsGuestUser)
            {
                return new Response<Caldeno.Models.Api.RecipesDataResponse, ErrorResponse>()
                {
                    IsSuccess = false,
                    SuccessResponse = null,
                    ErrorResponse = null
                };
            }
            AuthToken = await GetApiToken();
            var form = FormOptions(null, "/favoritos");

            form.Add("useNewApi", "true");
            return await GetWithResponse<Caldeno.Models.Api.RecipesDataResponse, ErrorResponse>(form);

        }

        public async Task<Response<AgregarFavoritoResponse, ErrorResponse>> AgregarFav(string recetaid, CancellationToken cancellationToken = default(CancellationToken))
        {
            AuthToken = await GetApiToken();
            var json = "{'recetaId':" + JsonText(recetaid) + "}";

            var form = FormOptions(null, "/favoritos");

            form.Add("useNewApi", "true");
            // The caller's cancellation token is forwarded, so cancelling stops the insert. The
            // default token never cancels.
            return await InsertWithResponse<AgregarFavoritoResponse, ErrorResponse>(form, json, cancellationToken);

        }

        public async Task<Response<Object, ErrorResponse>> EliminarFav(string favoritoid, CancellationToken cancellationToken = default(CancellationToken))
        {
            AuthToken = await GetApiToken();
            // The id placed in the path belongs to the favorite, not to the recipe, and no body is
            // sent (null).
            var form = FormOptions(null, string.Format("/favoritos/{0}", favoritoid));
            form.Add("useNewApi", "true");
            form.Add("ConvertJsonToObject", "false");
            return await DeleteWithResponse<object, ErrorResponse>(form, null, cancellationToken);
        }

        public async Task<Response<Object, ErrorResponse>> CalificarReceta(string recetaid, string calif, CancellationToken cancellationToken = default(CancellationToken))
        {
            AuthToken = await GetApiToken();
            // Both values go in bare: recetaid "15" with calif "4" gives {'id_receta':15,
            // 'calificacion':4}. Both must therefore be numeric text.
            var json = "{'id_receta':" + recetaid + ", 'calificacion':" + calif + "}";

            var form = FormOptions(null, "/calificar");
            form.Add("useNewApi", "true");
            form.Add("ConvertJsonToObject", "false");
            return await InsertWithResponse<Object, ErrorResponse>(form, json, cancellationToken);
        }

        public async Task<Response<RecipeRateResponse, ErrorResponse>> GetCalificacionReceta(string recetaid)
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, string.Format("/calificacion/{0}", recetaid));
            form.Add("useNewApi", "true");
            return await GetWithResponse<RecipeRateResponse, ErrorResponse>(form);
        }

        public async Task<Response<Object, ErrorResponse>> CalificarTip(string tipid, string calif, CancellationToken cancellationToken = default(CancellationToken))
        {
            AuthToken = await GetApiToken();
            // Same body shape as CalificarReceta, keyed by 'id_tip'; both values must be numeric
            // text.
            var json = "{'id_tip':" + tipid + ", 'calificacion':" + calif + "}";

            var form = FormOptions(null, "/calificar-tip");
            form.Add("useNewApi", "true");
            form.Add("ConvertJsonToObject", "false");
            return await InsertWithResponse<Object, ErrorResponse>(form, json, cancellationToken);
        }

        public async Task<Response<TipRateResponse, ErrorResponse>> GetCalificacionTip(string tipid)
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, string.Format("/calificacion-tip/{0}", tipid));
            form.Add("useNewApi", "true");
            return await GetWithResponse<TipRateResponse, ErrorResponse>(form);
        }

        public async Task<Response<ComentariosResponse, ErrorResponse>> Comentarios(string recetaid)
        {
            // Reading comments needs no token, while adding or deleting one does.
            AuthToken = "";
            var form = FormOptions(null, string.Format("/comentarios/{0}", recetaid));
            form.Add("useNewApi", "true");
            return await GetWithResponse<ComentariosResponse, ErrorResponse>(form);
        }

        public async Task<Response<Object, ErrorResponse>> AgregarComentario(string recetaid, string comentario)
        {
            AuthToken = await GetApiToken();
            // Here the recipe id is quoted through JsonText, unlike in CalificarReceta.
            var json = "{'id_receta':" + JsonText(recetaid) + ", 'comentario':" + JsonText(comentario) + "}";

            var form = FormOptions(null, "/comentarios");
            form.Add("useNewApi", "true");
            form.Add("ConvertJsonToObject", "false");
            return await InsertWithResponse<object, ErrorResponse>(form, json);
        }

        public async Task<Response<object, ErrorResponse>> EliminarComentrio(string id)
        {
            AuthToken = await GetApiToken();
            var form = FormOptions(null, string.Format("/comentarios/{0}", id));
            form.Add("useNewApi", "true");
            form.Add("ConvertJsonToObject", "false");
            return await DeleteWithResponse<object, ErrorResponse>(form);
        }

        public async Task<Response<TeSugieroOpcionesResponse, ErrorResponse>> TeSugieroOpciones()
        {
            AuthToken = "";
            var form = FormOptions(null, "/api/preguntas");

            form.Add("useNewApi", "true");
            return await GetWithResponse<TeSugieroOpcionesResponse, ErrorResponse>(form);
        }

        public async Task<Response<RecipesWizardResponse, ErrorResponse>> TeSugiero(string opciones, int page = 1)
        {
            AuthToken = "";
            // The selected options are URL-encoded before being added to the wizard's tags
            // parameter, followed by the usual paging parameters.
            var form = FormOptions(null, string.Format("/wizard?tags={0}", HttpUtility.UrlEncode(opciones)) + string.Format("&limit={0}&page={1}&meta=*", Constants.PageSize, page));

            form.Add("useNewApi", "true");
            return await GetWithResponse<RecipesWizardResponse, ErrorResponse>(form);
        }

        public async Task<Response<NotificationsResponse, ErrorResponse>> Notficaciones()
        {
            AuthToken = "";
            var form = FormOptions(null, "/notificaciones");

            form.Add("useNewApi", "true");
            return await GetWithResponse<NotificationsResponse, ErrorResponse>(form);
        }


        public async Task<Response<RecipesBannersResponse, ErrorResponse>> RecipesBanner()
        {
            AuthToken = "";
            var form = FormOptions(null, "/api/banners?filter[id]=1");

            form.Add("useNewApi", "true");
            return await GetWithResponse<RecipesBannersResponse, ErrorResponse>(form);
        }

        public void SetDeciveToken(string userId, string deviceToken)
        {

        }

        private static string JsonText(string value)
        {
            // Newtonsoft.Json's ToString with a quote character produces a JSON string literal
            // wrapped in single quotes, with inner quotes and control characters escaped. Null
            // becomes '', so the hand-built bodies above always receive a quoted value.
            return JsonConvert.ToString(value ?? string.Empty, '\'');
        }

        public Task<Response<List<Caldeno.Models.Api.TiendaModel>, ErrorResponse>> GetStoresLocations()
        {
            // Returns a task from a TaskCompletionSource that is completed from a background
            // thread; no HTTP request is made.
            var _tcs = new TaskCompletionSource<Response<List<Caldeno.Models.Api.TiendaModel>, ErrorResponse>>();

#pragma warning disable CS4014 //Because this call is not awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call.
            Task.Run(() =>
            {
                

                Response<List<Caldeno.Models.Api.TiendaModel>, ErrorResponse> response = new Response<List<Caldeno.Models.Api.TiendaModel>, ErrorResponse>();
                // The store list is read by Helper.LocalJson off the calling thread. Only
                // SuccessResponse is assigned on the new Response.
                response.SuccessResponse = Helper.LocalJson();
                _tcs.TrySetResult(response);
                return;
            });
#pragma warning restore CS4014 //Because this call is not awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call.

            return _tcs.Task;
        }

    }
}
