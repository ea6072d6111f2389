// Stands in for the app's REST server: builds a Kestrel web app with every route that
// LanbeLia.Services.SessionManager calls, answering with the JSON shapes the app deserializes.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Caldeno.Api.Stub
{
    /// <summary>
    /// Entry point for the stub server. Create builds the app (fresh in-memory state each time);
    /// the caller starts it with Run/StartAsync. The address comes from --urls
    /// (default http://127.0.0.1:5080); with port 0 read the bound one from app.Urls after StartAsync.
    /// </summary>
    public static class ApiServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? System.Array.Empty<string>(),
                ApplicationName = typeof(ApiServer).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });

            if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrl);

            builder.WebHost.ConfigureKestrel(k =>
            {
                // The app copies its route into a "url" header; a raw tag with accents would make it
                // non-ASCII. Decode header values as UTF-8 rather than rejecting the request.
                k.RequestHeaderEncodingSelector = _ => Encoding.UTF8;
                k.AllowSynchronousIO = false;
            });

            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            builder.Services.AddSingleton(new ApiStore());

            var app = builder.Build();
            MapRoutes(app);
            return app;
        }

        #region Helpers

        static ApiStore Store(HttpContext ctx) => ctx.RequestServices.GetRequiredService<ApiStore>();

        static IResult Json(JsonNode body, int status = 200)
        {
            if (body == null)
                return Results.StatusCode(status);
            return Results.Text(body.ToJsonString(WriteOptions), "application/json; charset=utf-8", Encoding.UTF8, status);
        }

        static IResult Send(Reply reply) => Json(reply.Body, reply.Status);

        static IResult Unauthorized() =>
            Send(Reply.Error(401, "UNAUTHORIZED", "Se requiere el token del usuario (Authorization: Bearer)"));

        /// <summary>
        /// Reads the body as JSON whatever its Content-Type (or none). Null when it is missing,
        /// empty, not JSON or not an object.
        /// </summary>
        static async Task<JsonObject> ReadBody(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync(ctx.RequestAborted);
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                return JsonNode.Parse(text, documentOptions: new JsonDocumentOptions
                {
                    AllowTrailingCommas = true,
                    CommentHandling = JsonCommentHandling.Skip
                }) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Public route: the token is read if present (for per-user fields) but not required.</summary>
        static RouteHandlerBuilder Public(WebApplication app, string method, string pattern, Func<HttpContext, ApiStore, TokenUser, IResult> handler) =>
            app.MapMethods(pattern, new[] { method }, (HttpContext ctx) =>
            {
                try
                {
                    return handler(ctx, Store(ctx), TokenUser.FromRequest(ctx.Request));
                }
                catch (BadQueryException e)
                {
                    return Send(Reply.BadRequest(e.Message));
                }
            });

        /// <summary>Per-user route: 401 without a bearer token naming a user.</summary>
        static RouteHandlerBuilder User(WebApplication app, string method, string pattern, Func<HttpContext, ApiStore, TokenUser, Task<IResult>> handler) =>
            app.MapMethods(pattern, new[] { method }, async (HttpContext ctx) =>
            {
                var user = TokenUser.FromRequest(ctx.Request);
                if (user == null)
                    return Unauthorized();
                return await handler(ctx, Store(ctx), user);
            });

        static string RouteId(HttpContext ctx) => ctx.Request.RouteValues["id"]?.ToString();

        #endregion

        static void MapRoutes(WebApplication app)
        {
            const string GET = "GET", POST = "POST", DELETE = "DELETE";

            // Catalogue (Directus-style collections): bare arrays.
            Public(app, GET, "/api/recetas", (ctx, s, u) => Json(s.Recetas(ctx.Request.Query, u)));
            Public(app, GET, "/api/recetas_categorias", (ctx, s, u) => Json(s.RecetasCategorias(ctx.Request.Query)));
            Public(app, GET, "/api/coleccion_de_categorias", (ctx, s, u) => Json(s.Colecciones(ctx.Request.Query)));
            Public(app, GET, "/api/tips", (ctx, s, u) => Json(s.Tips(ctx.Request.Query, u)));
            Public(app, GET, "/api/banners", (ctx, s, u) => Json(s.RecipeBanners(ctx.Request.Query)));
            Public(app, GET, "/api/preguntas", (ctx, s, u) => Json(s.Preguntas()));

            // Custom endpoints: {"data": ...}.
            Public(app, GET, "/banner", (ctx, s, u) => Json(s.Banners()));
            Public(app, GET, "/frase", (ctx, s, u) => Json(s.Frases()));
            Public(app, GET, "/notificaciones", (ctx, s, u) => Json(s.Notificaciones()));
            Public(app, GET, "/wizard", (ctx, s, u) => Json(s.Wizard(ctx.Request.Query, u)));
            Public(app, GET, "/comentarios/{id}", (ctx, s, u) => Json(s.Comentarios(RouteId(ctx))));

            // Per user.
            User(app, GET, "/favoritos", (ctx, s, u) => Task.FromResult(Json(s.Favoritos(u))));
            User(app, POST, "/favoritos", async (ctx, s, u) => Send(s.AgregarFavorito(u, await ReadBody(ctx))));
            User(app, DELETE, "/favoritos/{id}", (ctx, s, u) => Task.FromResult(Send(s.EliminarFavorito(u, RouteId(ctx)))));

            User(app, GET, "/listatops", (ctx, s, u) => Task.FromResult(Json(s.ListasTop(u))));
            User(app, POST, "/listatops", async (ctx, s, u) => Send(s.CrearListaTop(u, await ReadBody(ctx))));
            User(app, DELETE, "/listatops/{id}", (ctx, s, u) => Task.FromResult(Send(s.EliminarListaTop(u, RouteId(ctx)))));
            User(app, POST, "/receta-lista", async (ctx, s, u) => Send(s.AgregarRecetaALista(u, await ReadBody(ctx))));

            User(app, GET, "/tips-favoritos", (ctx, s, u) => Task.FromResult(Json(s.TipsFavoritos(u))));
            User(app, POST, "/tips-favoritos", async (ctx, s, u) => Send(s.AgregarTipFavorito(u, await ReadBody(ctx))));
            // The app also sends {"tipId":...} with this DELETE; the id in the path decides.
            User(app, DELETE, "/tips-favoritos/{id}", (ctx, s, u) => Task.FromResult(Send(s.EliminarTipFavorito(u, RouteId(ctx)))));

            User(app, POST, "/calificar", async (ctx, s, u) => Send(s.CalificarReceta(u, await ReadBody(ctx))));
            User(app, GET, "/calificacion/{id}", (ctx, s, u) => Task.FromResult(Json(s.CalificacionReceta(u, RouteId(ctx)))));
            User(app, POST, "/calificar-tip", async (ctx, s, u) => Send(s.CalificarTip(u, await ReadBody(ctx))));
            User(app, GET, "/calificacion-tip/{id}", (ctx, s, u) => Task.FromResult(Json(s.CalificacionTip(u, RouteId(ctx)))));

            User(app, POST, "/comentarios", async (ctx, s, u) => Send(s.AgregarComentario(u, await ReadBody(ctx))));
            User(app, DELETE, "/comentarios/{id}", (ctx, s, u) => Task.FromResult(Send(s.EliminarComentario(u, RouteId(ctx)))));

            User(app, GET, "/misgustos", (ctx, s, u) => Task.FromResult(Json(s.MisGustos(u))));
            User(app, POST, "/misgustos", async (ctx, s, u) => Send(s.GuardarMisGustos(u, await ReadBody(ctx))));
            User(app, GET, "/recetas-gustos", (ctx, s, u) => Task.FromResult(Json(s.RecetasGustos(u))));
        }
    }
}
