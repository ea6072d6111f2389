/*
 * Holds the app's fixed strings and numbers for the REST service: relative route paths, query
 * templates with {0}/{1} slots for string.Format, paging values and key names. Only ApiEndPoint is
 * a mutable static field; everything else is const. Every route begins with '/', and ApiEndPoint
 * has no trailing slash.
 */
using System;

namespace LanbeLia.Helpers
{
    public  static class Constants
    {
        public const string BaseSiteUrlRecetas = "https://www.recipes-site.example/recetas/";
        public const string BaseSiteUrlTips = "https://www.recipes-site.example/tips/";
        /// <summary>
        /// The REST server; a host may point it elsewhere before the first call.
        /// </summary>
        public static string ApiEndPoint = "https://api-gateway.example";

        public const string ApiUser = "";
        public const string ApiPass = "";
        public const string ApiKey = "";
        public const string AppVersion = "1";
        public const string ApiToken = "";

        public const string ApiKeyString = "api-key";
        public const string VersionString = "version";
        public const string BuildString = "build";
        public const string PlatformString = "plataforma";

        /// <summary>
        /// Items per page; fills the {0} slot of Pages or Pages2.
        /// </summary>
        public const int PageSize = 20;
        public const int TimeOut = 30;
        /// <summary>
        /// Paging suffix for routes that already carry a query, e.g. string.Format(Pages, PageSize,
        /// 2) after ApiTendencias gives "...[like]=Tendencia&amp;limit=20&amp;page=2&amp;meta=*".
        /// </summary>
        public const string Pages = "&limit={0}&page={1}&meta=*";
        /// <summary>
        /// Same suffix opening with '?', for bare routes: ApiRecetas plus string.Format(Pages2, 20,
        /// 1) gives "/api/recetas?limit=20&amp;page=1&amp;meta=*".
        /// </summary>
        public const string Pages2 = "?limit={0}&page={1}&meta=*";


        // Header
        public const string ApiBanners = "/banner";
        public const string ApiRecipesBanners = "/api/banners?filter[id]=1";
        public const string ApiFrase = "/frase";

        // Footer
        public const string ApiTips = "/api/tips";
        public const string ApiTipsFavs = "/tips-favoritos";
        /// <summary>
        /// Item templates like this one put an id into the path through {0}.
        /// </summary>
        public const string ApiTipsFavsItem = "/tips-favoritos/{0}";

        // Home
        public const string ApiMarcas = "/api/coleccion_de_categorias?filter[id]=8";
        public const string ApiTendencias = "/api/recetas?filter[tags][like]=Tendencia";
        public const string ApiNovedades = "/api/recetas?filter[tags][like]=Novedades";
        /// <summary>
        /// ApiParaTi, ApiRecetas and ApiListasTopRecetas hold the same path, yet changing one
        /// leaves the others as they are.
        /// </summary>
        public const string ApiParaTi = "/api/recetas";

        // Recipes 
        public const string ApiRecetas = "/api/recetas";
        /// <summary>
        /// The search text lands inside the query string, so it must be URL-escaped before it fills
        /// {0}.
        /// </summary>
        public const string ApiRecetasBuscar = "/api/recetas?filter[nombre][contains]={0}";
        public const string ApiRecipesByTag = "/api/recetas?filter[tags][like]={0}";
        public const string ApiRecipesByID = "/api/recetas?filter[id]={0}";
        public const string ApiCategorias = "/api/coleccion_de_categorias";

        public const string ApiMisGustos = "/misgustos";
        public const string ApiRecetasGustos = "/recetas-gustos";
        public const string ApiListaTop = "/listatops";
        public const string ApiListaTopItem = "/listatops/{0}";
        public const string ApiFavorito = "/favoritos";
        public const string ApiFavoritoItem = "/favoritos/{0}";
        public const string ApiFavoritoLista = "/favorito-lista";
        public const string ApiRecetaLista = "/receta-lista";
        public const string ApiListasTopRecetas = "/api/recetas";

        // Comentarios
        public const string ApiComentario = "/comentarios";
        public const string ApiComentarioItem = "/comentarios/{0}";

        // Califica y comenta!
        public const string ApiCalificar = "/calificar";
        public const string ApiCalificarTip = "/calificar-tip";
        public const string ApiCalificacion = "/calificacion/{0}";
        public const string ApiCalificacionTip = "/calificacion-tip/{0}";
        public const string ApiPreguntas = "/api/preguntas";

        /// <summary>
        /// The {0} value follows '?tags=', so any further parameters must start with '&amp;', as
        /// Pages does.
        /// </summary>
        public const string ApiTeSugiero = "/wizard?tags={0}";
        public const string ApiRecetaCat = "/api/recetas_categorias?fields=*.*.*.*&filter[categorias_id.url]={0}";

        public const String ApiNotificaciones = "/notificaciones";


    }
}
