// Stands in for the app's REST server: the in-memory state (favourites, top lists, tip favourites,
// ratings, comments, tastes, kept per user id from the bearer token) and the JSON shapes the app's
// models read (LanbeLia.Models.Api.*, Caldeno.Models.Api.*). One lock guards everything.
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Caldeno.Api.Stub
{
    /// <summary>
    /// Status code and JSON body of an answer.
    /// </summary>
    internal readonly record struct Reply(int Status, JsonNode Body)
    {
        public static Reply Ok(JsonNode body) => new Reply(200, body);
        public static Reply Created(JsonNode body) => new Reply(201, body);
        public static Reply NoContent() => new Reply(204, null);

        /// <summary>
        /// Error body in the shape of the app's LanbeLia.Models.ErrorResponse.
        /// </summary>
        public static Reply Error(int status, string code, string message) => new Reply(status, new JsonObject
        {
            ["statusCode"] = status.ToString(CultureInfo.InvariantCulture),
            ["code"] = code,
            ["message"] = message,
            ["error"] = code,
            ["ingresaDatos"] = false
        });

        public static Reply BadRequest(string message) => Error(400, "BAD_REQUEST", message);
        public static Reply NotFound(string message) => Error(404, "NOT_FOUND", message);
    }

    internal sealed class FavRow
    {
        public int Id;
        public string Uid;
        public string RecetaId;
        public int? ListaId;
        public string CreatedOn;
    }

    internal sealed class ListRow
    {
        public int Id;
        public string Uid;
        public string Nombre;
        public string CreatedOn;
    }

    internal sealed class TipFavRow
    {
        public int Id;
        public string Uid;
        public string TipId;
        public string CreatedOn;
    }

    internal sealed class RatingRow
    {
        public int Id;
        public string Uid;
        public string ItemId;
        public int Score;
        public string CreatedOn;
    }

    internal sealed class CommentRow
    {
        public int Id;
        public string RecetaId;
        public string Uid;
        public string UserName;
        public string UserImage;
        public string Text;
        public string Status;
        public string CreatedOn;
    }

    internal sealed class TasteRow
    {
        public int Id;
        public string Uid;
        public string CreatedOn;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
    }

    internal sealed class ApiStore
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        const string Media = "https://media.example";

        static readonly string[] TasteNumberFields = { "edad_min", "edad_max", "tiempo_min", "tiempo_max" };
        static readonly string[] TasteTextFields = { "te_gustaria", "sigues_alguna_dieta", "tipo_de_comida", "alergias_o_intolerancias" };

        // Words a food answer of the tastes questionnaire stands for, matched against tags, name and description.
        static readonly Dictionary<string, string[]> FoodWords = new Dictionary<string, string[]>
        {
            ["pescados y mariscos"] = new[] { "pescado", "marisco", "camaron", "huachinango", "atun" },
            ["carne"] = new[] { "carne", "res", "bistec", "cerdo" },
            ["pasta"] = new[] { "pasta", "espagueti" },
            ["ensalada"] = new[] { "ensalada" },
            ["pollo"] = new[] { "pollo", "pechuga" },
        };

        // Ingredients an allergy answer rules out, matched against the recipe's ingredient lines.
        static readonly Dictionary<string, string[]> AllergyWords = new Dictionary<string, string[]>
        {
            ["huevo"] = new[] { "huevo" },
            ["mariscos"] = new[] { "marisco", "camaron", "pulpo", "calamar", "ostion" },
            ["lactosa"] = new[] { "leche", "queso", "crema", "mantequilla", "yogur" },
            ["gluten"] = new[] { "harina", "pan", "pasta", "espagueti", "trigo", "crutones" },
            ["trigo"] = new[] { "harina", "pan", "pasta", "espagueti", "trigo", "crutones" },
            ["cacahuates"] = new[] { "cacahuate" },
            ["soja"] = new[] { "soja", "soya" },
            ["frutos secos"] = new[] { "nuez", "almendra", "pinon", "avellana", "pistache", "cacahuate" },
            ["pescado"] = new[] { "pescado", "huachinango", "atun", "salmon" },
            ["legumbres"] = new[] { "frijol", "lenteja", "garbanzo", "chicharo", "haba" },
            ["nueces"] = new[] { "nuez", "nueces" },
            ["pinones"] = new[] { "pinon", "pesto" },
            ["pistaches"] = new[] { "pistache" },
            ["avellanas"] = new[] { "avellana" },
            ["platano"] = new[] { "platano" },
            ["brocoli"] = new[] { "brocoli" },
        };

        readonly object _gate = new object();
        readonly Catalog _catalog;

        readonly List<FavRow> _favs = new List<FavRow>();
        readonly List<ListRow> _lists = new List<ListRow>();
        readonly List<TipFavRow> _tipFavs = new List<TipFavRow>();
        readonly List<RatingRow> _recipeRatings = new List<RatingRow>();
        readonly List<RatingRow> _tipRatings = new List<RatingRow>();
        readonly List<CommentRow> _comments = new List<CommentRow>();
        readonly Dictionary<string, TasteRow> _tastes = new Dictionary<string, TasteRow>();

        int _nextFav = 1, _nextList = 1, _nextTipFav = 1, _nextRating = 1, _nextTipRating = 1, _nextComment = 1, _nextTaste = 1;

        /// <summary>The catalogue this store serves; in-process tests take rows away from it.</summary>
        public Catalog Catalog => _catalog;

        public ApiStore() : this(Catalog.Load())
        {
        }

        public ApiStore(Catalog catalog)
        {
            _catalog = catalog;
            foreach (var r in catalog.Table("calificaciones"))
                _recipeRatings.Add(new RatingRow { Id = _nextRating++, Uid = Catalog.Str(r, "user_uid"), ItemId = Catalog.Str(r, "id_receta"), Score = int.Parse(Catalog.Str(r, "calificacion"), CultureInfo.InvariantCulture), CreatedOn = Catalog.Str(r, "created_on") });
            foreach (var r in catalog.Table("calificaciones_tips"))
                _tipRatings.Add(new RatingRow { Id = _nextTipRating++, Uid = Catalog.Str(r, "user_uid"), ItemId = Catalog.Str(r, "id_tip"), Score = int.Parse(Catalog.Str(r, "calificacion"), CultureInfo.InvariantCulture), CreatedOn = Catalog.Str(r, "created_on") });
            foreach (var c in catalog.Table("comentarios"))
                _comments.Add(new CommentRow
                {
                    Id = _nextComment++,
                    RecetaId = Catalog.Str(c, "id_receta"),
                    Uid = Catalog.Str(c, "user_uid"),
                    UserName = Catalog.Str(c, "user_name"),
                    UserImage = Catalog.Str(c, "user_image"),
                    Text = Catalog.Str(c, "comentario"),
                    Status = Catalog.Str(c, "status", "published"),
                    CreatedOn = Catalog.Str(c, "created_on")
                });
        }

        static string Now() => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);

        static string IdText(int id) => id.ToString(CultureInfo.InvariantCulture);

        static string Average(IEnumerable<RatingRow> rows, out int count)
        {
            var scores = rows.Select(r => r.Score).ToList();
            count = scores.Count;
            if (count == 0)
                return "0";
            return Math.Round(scores.Average(), 1, MidpointRounding.AwayFromZero).ToString("0.#", CultureInfo.InvariantCulture);
        }

        #region JSON shapes

        JsonObject ProductJson(JsonObject p) => new JsonObject
        {
            ["id"] = Catalog.Id(p),
            ["created_on"] = Catalog.Str(p, "created_on"),
            ["status"] = Catalog.Str(p, "status", "published"),
            ["nombre"] = Catalog.Str(p, "nombre"),
            ["descripcion"] = Catalog.Str(p, "descripcion"),
            ["imagen"] = $"{Media}/productos/{Catalog.Id(p)}.png"
        };

        JsonObject ProductSearchJson(JsonObject p)
        {
            var o = ProductJson(p);
            o["orden"] = Catalog.Str(p, "orden", Catalog.Id(p));
            o["activo"] = "1";
            return new JsonObject { ["producto"] = o };
        }

        JsonObject SeasonJson(JsonObject t) => new JsonObject
        {
            ["id"] = Catalog.Id(t),
            ["created_on"] = Catalog.Str(t, "created_on"),
            ["status"] = Catalog.Str(t, "status", "published"),
            ["nombre"] = Catalog.Str(t, "nombre"),
            ["descripcion"] = Catalog.Str(t, "descripcion"),
            ["url"] = Catalog.Str(t, "url"),
            ["banner"] = Catalog.Str(t, "banner"),
            ["meta_titulo"] = Catalog.Str(t, "nombre"),
            ["meta_descripcion"] = Catalog.Str(t, "descripcion"),
            ["meta_keywords"] = Catalog.Str(t, "nombre")
        };

        /// <summary>
        /// A recipe as LanbeLia.Models.Api.RecipeModel reads it. searchProducts gives the
        /// [{producto:{...}}] shape of ReecipeBySearchCatModel. favoriteId fills id_favorito.
        /// </summary>
        JsonObject RecipeJson(JsonObject r, string favoriteId, bool searchProducts = false)
        {
            var id = Catalog.Id(r);
            var url = Catalog.Str(r, "url");
            var promedio = Average(_recipeRatings.Where(x => x.ItemId == id), out var count);

            var productos = new JsonArray();
            foreach (var pid in Catalog.Strings(r["productos"]))
            {
                if (_catalog.Products.TryGetValue(pid, out var p))
                    productos.Add(searchProducts ? ProductSearchJson(p) : ProductJson(p));
            }
            var temporadas = new JsonArray();
            foreach (var tid in Catalog.Strings(r["temporadas"]))
            {
                if (_catalog.Seasons.TryGetValue(tid, out var t))
                    temporadas.Add(SeasonJson(t));
            }
            var categorias = new JsonArray();
            foreach (var link in _catalog.Links.Where(l => l.RecipeId == id))
            {
                categorias.Add(new JsonObject
                {
                    ["id"] = link.Id,
                    ["recetas_id"] = link.RecipeId,
                    ["categorias_id"] = link.CategoryId
                });
            }

            return new JsonObject
            {
                ["id"] = id,
                ["created_on"] = Catalog.Str(r, "created_on"),
                ["status"] = Catalog.Str(r, "status", "published"),
                ["nombre"] = Catalog.Str(r, "nombre"),
                ["descripcion"] = Catalog.Str(r, "descripcion"),
                ["descripcion_larga"] = Catalog.Str(r, "descripcion_larga"),
                ["url"] = url,
                ["tags"] = Catalog.Str(r, "tags"),
                ["meta_titulo"] = Catalog.Str(r, "nombre"),
                ["meta_descripcion"] = Catalog.Str(r, "descripcion"),
                ["meta_keywords"] = Catalog.Str(r, "tags"),
                ["num_calificaciones"] = IdText(count),
                ["promedio"] = promedio,
                ["porciones"] = Catalog.Str(r, "porciones"),
                ["tiempo"] = Catalog.Str(r, "tiempo"),
                ["video"] = Catalog.Str(r, "video"),
                ["imagen"] = $"{Media}/recetas/{id}_{url}.jpg",
                ["imagen_miniatura"] = $"{Media}/recetas/{id}_{url}_mini.jpg",
                ["imagen_movil"] = $"{Media}/recetas/{id}_{url}_movil.jpg",
                ["Ingredientes"] = Catalog.Str(r, "Ingredientes"),
                ["pasos"] = Catalog.Str(r, "pasos"),
                ["id_favorito"] = favoriteId ?? "",
                ["productos"] = productos,
                ["temporadas"] = temporadas,
                ["categorias"] = categorias
            };
        }

        JsonObject CategoryJson(JsonObject cat, JsonObject collection)
        {
            var id = Catalog.Id(cat);
            var url = Catalog.Str(cat, "url");
            var noImage = (cat["sin_imagen"] as JsonValue)?.TryGetValue<bool>(out var b) == true && b;
            return new JsonObject
            {
                ["id"] = id,
                ["created_on"] = Catalog.Str(cat, "created_on", Catalog.Str(collection, "created_on")),
                ["status"] = Catalog.Str(cat, "status", "published"),
                ["nombre"] = Catalog.Str(cat, "nombre"),
                ["url"] = url,
                ["imagen_miniatura"] = noImage ? "" : $"{Media}/categorias/{url}_mini.png",
                ["imagen_fondo_tarjeta_url"] = $"{Media}/categorias/{url}_fondo.jpg",
                ["imagen_icono_tarjeta_url"] = $"{Media}/categorias/{url}_icono.png",
                ["clasificacion"] = new JsonObject
                {
                    ["id"] = Catalog.Id(collection),
                    ["nombre"] = Catalog.Str(collection, "nombre"),
                    ["url"] = Catalog.Str(collection, "url")
                }
            };
        }

        JsonObject CollectionJson(JsonObject col)
        {
            var url = Catalog.Str(col, "url");
            var categorias = new JsonArray();
            foreach (var cat in Catalog.Objects(col["categorias"]))
                categorias.Add(CategoryJson(cat, col));
            return new JsonObject
            {
                ["id"] = Catalog.Id(col),
                ["created_on"] = Catalog.Str(col, "created_on"),
                ["status"] = Catalog.Str(col, "status", "published"),
                ["nombre"] = Catalog.Str(col, "nombre"),
                ["url"] = url,
                ["imagen_fondo_tarjeta_url"] = $"{Media}/colecciones/{url}_fondo.jpg",
                ["imagen_icono_tarjeta_url"] = $"{Media}/colecciones/{url}_icono.png",
                ["categorias"] = categorias
            };
        }

        JsonObject TipJson(JsonObject t, string tipFavoriteId)
        {
            var id = Catalog.Id(t);
            var url = Catalog.Str(t, "url");
            return new JsonObject
            {
                ["id"] = id,
                ["created_on"] = Catalog.Str(t, "created_on"),
                ["status"] = Catalog.Str(t, "status", "published"),
                ["titulo"] = Catalog.Str(t, "titulo"),
                ["descripcion"] = Catalog.Str(t, "descripcion"),
                ["contenido_de_tip"] = Catalog.Str(t, "contenido_de_tip"),
                ["imagen"] = $"{Media}/tips/{id}_{url}.jpg",
                ["imagen_miniatura"] = $"{Media}/tips/{id}_{url}_mini.jpg",
                ["banner"] = $"{Media}/tips/{id}_{url}_banner.jpg",
                ["url"] = url,
                ["meta_titulo"] = Catalog.Str(t, "titulo"),
                ["meta_descripcion"] = Catalog.Str(t, "descripcion"),
                ["calif_promedio"] = Average(_tipRatings.Where(x => x.ItemId == id), out _),
                ["id_tipfavorito"] = tipFavoriteId ?? ""
            };
        }

        /// <summary>
        /// The favourite row that stands for a recipe in the user's hearts: the one outside any
        /// list if there is one, else the oldest.
        /// </summary>
        FavRow HeartRow(string uid, string recetaId) =>
            uid == null ? null :
            _favs.Where(f => f.Uid == uid && f.RecetaId == recetaId)
                 .OrderBy(f => f.ListaId.HasValue ? 1 : 0).ThenBy(f => f.Id)
                 .FirstOrDefault();

        string FavoriteIdFor(TokenUser user, string recetaId)
        {
            var row = HeartRow(user?.Uid, recetaId);
            return row == null ? "" : IdText(row.Id);
        }

        string TipFavoriteIdFor(TokenUser user, string tipId)
        {
            if (user == null)
                return "";
            var row = _tipFavs.FirstOrDefault(f => f.Uid == user.Uid && f.TipId == tipId);
            return row == null ? "" : IdText(row.Id);
        }

        JsonObject FavRowJson(FavRow f) => new JsonObject
        {
            ["id"] = IdText(f.Id),
            ["created_on"] = f.CreatedOn,
            ["receta"] = RecipeJson(_catalog.RecipeById[f.RecetaId], IdText(f.Id))
        };

        /// <summary>
        /// A favourite row as stored: receta and lista_tops_id are plain ids (the app reads them as strings).
        /// </summary>
        static JsonObject FavRecordJson(FavRow f) => new JsonObject
        {
            ["id"] = IdText(f.Id),
            ["receta"] = f.RecetaId,
            ["user_uid"] = f.Uid,
            ["lista_tops_id"] = f.ListaId.HasValue ? IdText(f.ListaId.Value) : null,
            ["created_on"] = f.CreatedOn
        };

        JsonObject ListJson(ListRow l) => new JsonObject
        {
            ["id"] = IdText(l.Id),
            ["status"] = "published",
            ["created_on"] = l.CreatedOn,
            ["nombre"] = l.Nombre,
            ["user_uid"] = l.Uid,
            ["favoritos"] = new JsonArray(_favs.Where(f => f.ListaId == l.Id).OrderBy(f => f.Id).Select(f => (JsonNode)FavRowJson(f)).ToArray())
        };

        static JsonObject RatingJson(RatingRow r, string itemKey) => new JsonObject
        {
            ["id"] = r.Id,
            ["status"] = "published",
            ["created_on"] = r.CreatedOn,
            ["user_uid"] = r.Uid,
            ["calificacion"] = IdText(r.Score),
            [itemKey] = r.ItemId
        };

        static JsonObject CommentJson(CommentRow c) => new JsonObject
        {
            ["id"] = IdText(c.Id),
            ["created_on"] = c.CreatedOn,
            ["status"] = c.Status,
            ["user_uid"] = c.Uid,
            ["id_receta"] = c.RecetaId,
            ["user_name"] = c.UserName,
            ["comentario"] = c.Text,
            ["user_image"] = c.UserImage ?? ""
        };

        static JsonObject TasteJson(TasteRow t)
        {
            var o = new JsonObject
            {
                ["id"] = IdText(t.Id),
                ["status"] = "published",
                ["created_on"] = t.CreatedOn,
                ["user_uid"] = t.Uid
            };
            foreach (var k in TasteNumberFields.Concat(TasteTextFields))
                o[k] = t.Fields.TryGetValue(k, out var v) ? v : "";
            return o;
        }

        static JsonObject Data(JsonNode node) => new JsonObject { ["data"] = node };

        static JsonArray Array(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());

        #endregion

        #region Catalogue routes

        /// <summary>GET /api/recetas: bare array, filtered and paged.</summary>
        public JsonArray Recetas(IQueryCollection query, TokenUser user)
        {
            lock (_gate)
            {
                var all = _catalog.Recipes
                    .Where(r => Catalog.Str(r, "status", "published") == "published")
                    .Select(r => RecipeJson(r, FavoriteIdFor(user, Catalog.Id(r))));
                var filtered = QueryTools.ApplyFilters(all, r => r, query);
                return Array(QueryTools.Page(filtered, query));
            }
        }

        /// <summary>GET /api/recetas_categorias: bare array of recipe-category link rows.</summary>
        public JsonArray RecetasCategorias(IQueryCollection query)
        {
            lock (_gate)
            {
                var order = _catalog.Recipes.Select(Catalog.Id).ToList();
                var rows = _catalog.Links
                    .OrderBy(l => order.IndexOf(l.RecipeId)).ThenBy(l => int.Parse(l.Id, CultureInfo.InvariantCulture))
                    .Select(l =>
                    {
                        var (cat, col) = _catalog.Categories[l.CategoryId];
                        var recipe = _catalog.RecipeById[l.RecipeId];
                        return (Link: l, Recipe: recipe, Category: CategoryJson(cat, col));
                    });
                // Filter paths follow Directus relations: categorias_id.url, recetas_id.nombre...
                var filtered = QueryTools.ApplyFilters(rows, x => new JsonObject
                {
                    ["id"] = x.Link.Id,
                    ["recetas_id"] = RecipeJson(x.Recipe, null),
                    ["categorias_id"] = x.Category.DeepClone()
                }, query);
                return Array(QueryTools.Page(filtered, query).Select(x => (JsonNode)new JsonObject
                {
                    ["id"] = x.Link.Id,
                    ["recetas"] = RecipeJson(x.Recipe, null, searchProducts: true),
                    ["categoria"] = x.Category
                }));
            }
        }

        /// <summary>GET /api/coleccion_de_categorias: bare array of collections with their categories.</summary>
        public JsonArray Colecciones(IQueryCollection query)
        {
            lock (_gate)
            {
                var all = _catalog.Collections.Select(CollectionJson);
                return Array(QueryTools.Page(QueryTools.ApplyFilters(all, c => c, query), query));
            }
        }

        /// <summary>GET /api/tips: bare array of published tips.</summary>
        public JsonArray Tips(IQueryCollection query, TokenUser user)
        {
            lock (_gate)
            {
                var all = _catalog.Tips
                    .Where(t => Catalog.Str(t, "status", "published") == "published")
                    .Select(t => TipJson(t, TipFavoriteIdFor(user, Catalog.Id(t))));
                return Array(QueryTools.Page(QueryTools.ApplyFilters(all, t => t, query), query));
            }
        }

        /// <summary>GET /api/banners: bare array of recipe-screen banners.</summary>
        public JsonArray RecipeBanners(IQueryCollection query)
        {
            var all = _catalog.Table("banners_recetas").Select(b => (JsonObject)b.DeepClone());
            return Array(QueryTools.Page(QueryTools.ApplyFilters(all, b => b, query), query));
        }

        /// <summary>GET /banner: {data:[published home banners]}.</summary>
        public JsonObject Banners()
        {
            return Data(Array(_catalog.Table("banners")
                .Where(b => Catalog.Str(b, "status") == "published")
                .Select(b => b.DeepClone())));
        }

        /// <summary>GET /frase: {data:[published phrases]}, the one to show first (lowest sort).</summary>
        public JsonObject Frases()
        {
            return Data(Array(_catalog.Table("frases")
                .Where(f => Catalog.Str(f, "status") == "published")
                .OrderBy(f => int.TryParse(Catalog.Str(f, "sort"), out var n) ? n : int.MaxValue)
                .Select(f => f.DeepClone())));
        }

        /// <summary>GET /notificaciones: {data:[published notifications in force now]}, newest first.</summary>
        public JsonObject Notificaciones()
        {
            var now = DateTime.Now;
            bool InForce(JsonObject n)
            {
                var from = DateTime.TryParse(Catalog.Str(n, "vigencia_inicio"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f : DateTime.MinValue;
                var to = DateTime.TryParse(Catalog.Str(n, "vigencia_fin"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t : DateTime.MaxValue;
                return from <= now && now <= to;
            }
            return Data(Array(_catalog.Table("notificaciones")
                .Where(n => Catalog.Str(n, "status") == "published" && InForce(n))
                .OrderByDescending(n => Catalog.Str(n, "created_on"), StringComparer.Ordinal)
                .Select(n =>
                {
                    var o = (JsonObject)n.DeepClone();
                    o["icono"] = Catalog.Str(n, "icono", $"{Media}/notificaciones/{Catalog.Id(n)}.png");
                    o["modified_by"] = Catalog.Str(n, "modified_by", Catalog.Str(n, "owner"));
                    o["modified_on"] = Catalog.Str(n, "modified_on", Catalog.Str(n, "created_on"));
                    return (JsonNode)o;
                })));
        }

        /// <summary>GET /api/preguntas: bare array of wizard steps, each with its tags.</summary>
        public JsonArray Preguntas()
        {
            return Array(_catalog.Table("preguntas").Select(p =>
            {
                var o = (JsonObject)p.DeepClone();
                foreach (var tag in Catalog.Objects(o["tags"]))
                {
                    if (tag["imagen"] == null)
                        tag["imagen"] = $"{Media}/wizard/{Catalog.Id(tag)}.png";
                }
                return (JsonNode)o;
            }));
        }

        /// <summary>
        /// GET /wizard?tags=A,B: {data:[recipes whose tags hold any of the names]}, most matches
        /// first, paged. No names: every recipe.
        /// </summary>
        public JsonObject Wizard(IQueryCollection query, TokenUser user)
        {
            var names = query["tags"].ToString()
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(QueryTools.Norm).Where(n => n.Length > 0).Distinct().ToList();
            lock (_gate)
            {
                var ranked = _catalog.Recipes
                    .Where(r => Catalog.Str(r, "status", "published") == "published")
                    .Select((r, i) =>
                    {
                        var tokens = QueryTools.Tokens(Catalog.Str(r, "tags")).ToHashSet();
                        var normTags = QueryTools.Norm(Catalog.Str(r, "tags"));
                        var hits = names.Count(n => tokens.Contains(n) || (n.Contains(' ') && normTags.Contains(n)));
                        return (Recipe: r, Hits: hits, Index: i);
                    })
                    .Where(x => names.Count == 0 || x.Hits > 0)
                    .OrderByDescending(x => x.Hits).ThenBy(x => x.Index)
                    .Select(x => x.Recipe);
                return Data(Array(QueryTools.Page(ranked, query).Select(r => (JsonNode)RecipeJson(r, FavoriteIdFor(user, Catalog.Id(r))))));
            }
        }

        #endregion

        #region Recipe favourites and top lists

        public JsonObject Favoritos(TokenUser user)
        {
            lock (_gate)
            {
                var rows = _favs.Where(f => f.Uid == user.Uid)
                    .GroupBy(f => f.RecetaId)
                    .Select(g => HeartRow(user.Uid, g.Key))
                    .OrderByDescending(f => f.Id);
                return Data(Array(rows.Select(f => (JsonNode)FavRowJson(f))));
            }
        }

        public Reply AgregarFavorito(TokenUser user, JsonObject body)
        {
            var recetaId = QueryTools.Text(body?["recetaId"])?.Trim();
            if (string.IsNullOrEmpty(recetaId))
                return Reply.BadRequest("Falta recetaId");
            lock (_gate)
            {
                if (!_catalog.RecipeById.ContainsKey(recetaId))
                    return Reply.NotFound($"No existe la receta {recetaId}");
                var row = _favs.FirstOrDefault(f => f.Uid == user.Uid && f.RecetaId == recetaId && f.ListaId == null);
                if (row == null)
                {
                    row = new FavRow { Id = _nextFav++, Uid = user.Uid, RecetaId = recetaId, ListaId = null, CreatedOn = Now() };
                    _favs.Add(row);
                }
                return Reply.Ok(Data(FavRecordJson(row)));
            }
        }

        /// <summary>
        /// Removes the heart: the row named and every other row of the same recipe for this user
        /// (list rows included), since the app shows one heart per recipe.
        /// </summary>
        public Reply EliminarFavorito(TokenUser user, string id)
        {
            lock (_gate)
            {
                var row = _favs.FirstOrDefault(f => f.Uid == user.Uid && IdText(f.Id) == id?.Trim());
                if (row == null)
                    return Reply.NotFound($"No existe el favorito {id}");
                _favs.RemoveAll(f => f.Uid == user.Uid && f.RecetaId == row.RecetaId);
                return Reply.NoContent();
            }
        }

        public JsonObject ListasTop(TokenUser user)
        {
            lock (_gate)
            {
                return Data(Array(_lists.Where(l => l.Uid == user.Uid).OrderBy(l => l.Id).Select(l => (JsonNode)ListJson(l))));
            }
        }

        public Reply CrearListaTop(TokenUser user, JsonObject body)
        {
            var nombre = QueryTools.Text(body?["nombre"])?.Trim();
            if (string.IsNullOrEmpty(nombre))
                return Reply.BadRequest("Falta nombre");
            lock (_gate)
            {
                var row = new ListRow { Id = _nextList++, Uid = user.Uid, Nombre = nombre, CreatedOn = Now() };
                _lists.Add(row);
                return Reply.Ok(Data(ListJson(row)));
            }
        }

        /// <summary>Deletes the list and the favourite rows kept in it.</summary>
        public Reply EliminarListaTop(TokenUser user, string id)
        {
            lock (_gate)
            {
                var list = _lists.FirstOrDefault(l => l.Uid == user.Uid && IdText(l.Id) == id?.Trim());
                if (list == null)
                    return Reply.NotFound($"No existe la lista {id}");
                _lists.Remove(list);
                _favs.RemoveAll(f => f.ListaId == list.Id);
                return Reply.NoContent();
            }
        }

        /// <summary>POST /receta-lista: adds the recipe to one of the user's lists; the row comes back unwrapped.</summary>
        public Reply AgregarRecetaALista(TokenUser user, JsonObject body)
        {
            var listaId = QueryTools.Text(body?["listaId"])?.Trim();
            var recetaId = QueryTools.Text(body?["recetaId"])?.Trim();
            if (string.IsNullOrEmpty(listaId) || string.IsNullOrEmpty(recetaId))
                return Reply.BadRequest("Faltan listaId o recetaId");
            lock (_gate)
            {
                var list = _lists.FirstOrDefault(l => l.Uid == user.Uid && IdText(l.Id) == listaId);
                if (list == null)
                    return Reply.NotFound($"No existe la lista {listaId}");
                if (!_catalog.RecipeById.ContainsKey(recetaId))
                    return Reply.NotFound($"No existe la receta {recetaId}");
                var row = _favs.FirstOrDefault(f => f.Uid == user.Uid && f.RecetaId == recetaId && f.ListaId == list.Id);
                if (row == null)
                {
                    row = new FavRow { Id = _nextFav++, Uid = user.Uid, RecetaId = recetaId, ListaId = list.Id, CreatedOn = Now() };
                    _favs.Add(row);
                }
                return Reply.Ok(FavRecordJson(row));
            }
        }

        #endregion

        #region Tip favourites

        public JsonObject TipsFavoritos(TokenUser user)
        {
            lock (_gate)
            {
                return Data(Array(_tipFavs.Where(f => f.Uid == user.Uid && _catalog.TipById.ContainsKey(f.TipId))
                    .OrderByDescending(f => f.Id)
                    .Select(f => (JsonNode)new JsonObject
                    {
                        ["id"] = IdText(f.Id),
                        ["status"] = "published",
                        ["created_on"] = f.CreatedOn,
                        ["user_uid"] = f.Uid,
                        ["tip"] = TipJson(_catalog.TipById[f.TipId], IdText(f.Id))
                    })));
            }
        }

        public Reply AgregarTipFavorito(TokenUser user, JsonObject body)
        {
            var tipId = QueryTools.Text(body?["tipId"])?.Trim();
            if (string.IsNullOrEmpty(tipId))
                return Reply.BadRequest("Falta tipId");
            lock (_gate)
            {
                if (!_catalog.TipById.ContainsKey(tipId))
                    return Reply.NotFound($"No existe el tip {tipId}");
                var row = _tipFavs.FirstOrDefault(f => f.Uid == user.Uid && f.TipId == tipId);
                if (row == null)
                {
                    row = new TipFavRow { Id = _nextTipFav++, Uid = user.Uid, TipId = tipId, CreatedOn = Now() };
                    _tipFavs.Add(row);
                }
                // "tip" is the plain id here: the app reads AddTipFavoriteData.Tip as a string.
                return Reply.Ok(Data(new JsonObject
                {
                    ["id"] = IdText(row.Id),
                    ["status"] = "published",
                    ["created_on"] = row.CreatedOn,
                    ["user_uid"] = row.Uid,
                    ["tip"] = row.TipId
                }));
            }
        }

        /// <summary>Deletes the user's tip favourite with that row id, or else the one for that tip id.</summary>
        public Reply EliminarTipFavorito(TokenUser user, string id)
        {
            id = id?.Trim();
            lock (_gate)
            {
                var row = _tipFavs.FirstOrDefault(f => f.Uid == user.Uid && IdText(f.Id) == id)
                    ?? _tipFavs.FirstOrDefault(f => f.Uid == user.Uid && f.TipId == id);
                if (row == null)
                    return Reply.NotFound($"No existe el tip favorito {id}");
                _tipFavs.Remove(row);
                return Reply.NoContent();
            }
        }

        #endregion

        #region Ratings

        static bool TryScore(JsonObject body, out int score)
        {
            score = 0;
            var text = QueryTools.Text(body?["calificacion"])?.Trim();
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out score) && score >= 1 && score <= 5;
        }

        Reply Rate(TokenUser user, JsonObject body, string idKey, List<RatingRow> rows, Func<string, bool> exists, Func<int> nextId, string what)
        {
            var itemId = QueryTools.Text(body?[idKey])?.Trim();
            if (string.IsNullOrEmpty(itemId))
                return Reply.BadRequest($"Falta {idKey}");
            if (!TryScore(body, out var score))
                return Reply.BadRequest("calificacion debe ser un entero de 1 a 5");
            lock (_gate)
            {
                if (!exists(itemId))
                    return Reply.NotFound($"No existe {what} {itemId}");
                var row = rows.FirstOrDefault(r => r.Uid == user.Uid && r.ItemId == itemId);
                if (row == null)
                {
                    row = new RatingRow { Id = nextId(), Uid = user.Uid, ItemId = itemId };
                    rows.Add(row);
                }
                row.Score = score;
                row.CreatedOn = Now();
                return Reply.Ok(Data(RatingJson(row, idKey)));
            }
        }

        public Reply CalificarReceta(TokenUser user, JsonObject body) =>
            Rate(user, body, "id_receta", _recipeRatings, id => _catalog.RecipeById.ContainsKey(id), () => _nextRating++, "la receta");

        public Reply CalificarTip(TokenUser user, JsonObject body) =>
            Rate(user, body, "id_tip", _tipRatings, id => _catalog.TipById.ContainsKey(id), () => _nextTipRating++, "el tip");

        public JsonObject CalificacionReceta(TokenUser user, string recetaId)
        {
            lock (_gate)
            {
                return Data(Array(_recipeRatings.Where(r => r.Uid == user.Uid && r.ItemId == recetaId?.Trim()).Select(r => (JsonNode)RatingJson(r, "id_receta"))));
            }
        }

        public JsonObject CalificacionTip(TokenUser user, string tipId)
        {
            lock (_gate)
            {
                return Data(Array(_tipRatings.Where(r => r.Uid == user.Uid && r.ItemId == tipId?.Trim()).Select(r => (JsonNode)RatingJson(r, "id_tip"))));
            }
        }

        #endregion

        #region Comments

        public JsonObject Comentarios(string recetaId)
        {
            lock (_gate)
            {
                return Data(Array(_comments
                    .Where(c => c.RecetaId == recetaId?.Trim() && c.Status == "published")
                    .OrderByDescending(c => c.CreatedOn, StringComparer.Ordinal).ThenByDescending(c => c.Id)
                    .Select(c => (JsonNode)CommentJson(c))));
            }
        }

        public Reply AgregarComentario(TokenUser user, JsonObject body)
        {
            var recetaId = QueryTools.Text(body?["id_receta"])?.Trim();
            var texto = QueryTools.Text(body?["comentario"])?.Trim();
            if (string.IsNullOrEmpty(recetaId) || string.IsNullOrEmpty(texto))
                return Reply.BadRequest("Faltan id_receta o comentario");
            lock (_gate)
            {
                if (!_catalog.RecipeById.ContainsKey(recetaId))
                    return Reply.NotFound($"No existe la receta {recetaId}");
                var row = new CommentRow
                {
                    Id = _nextComment++,
                    RecetaId = recetaId,
                    Uid = user.Uid,
                    UserName = user.DisplayName,
                    UserImage = user.Picture ?? "",
                    Text = texto,
                    Status = "published",
                    CreatedOn = Now()
                };
                _comments.Add(row);
                return Reply.Ok(Data(CommentJson(row)));
            }
        }

        public Reply EliminarComentario(TokenUser user, string id)
        {
            lock (_gate)
            {
                var row = _comments.FirstOrDefault(c => IdText(c.Id) == id?.Trim());
                if (row == null)
                    return Reply.NotFound($"No existe el comentario {id}");
                if (row.Uid != user.Uid)
                    return Reply.Error(403, "FORBIDDEN", "Solo puedes borrar tus comentarios");
                _comments.Remove(row);
                return Reply.NoContent();
            }
        }

        #endregion

        #region Tastes

        public JsonObject MisGustos(TokenUser user)
        {
            lock (_gate)
            {
                return Data(_tastes.TryGetValue(user.Uid, out var t) ? new JsonArray(TasteJson(t)) : new JsonArray());
            }
        }

        /// <summary>
        /// Upserts the user's answers. Ages and times must be numbers (the app sends no body at all
        /// when one is unanswered): otherwise 400.
        /// </summary>
        public Reply GuardarMisGustos(TokenUser user, JsonObject body)
        {
            if (body == null)
                return Reply.BadRequest("Faltan las respuestas");
            var fields = new Dictionary<string, string>();
            foreach (var k in TasteNumberFields)
            {
                var v = QueryTools.Text(body[k])?.Trim();
                if (!int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
                    return Reply.BadRequest($"{k} debe ser un número");
                fields[k] = IdText(n);
            }
            foreach (var k in TasteTextFields)
                fields[k] = QueryTools.Text(body[k]) ?? "";
            lock (_gate)
            {
                if (!_tastes.TryGetValue(user.Uid, out var row))
                {
                    row = new TasteRow { Id = _nextTaste++, Uid = user.Uid };
                    _tastes[user.Uid] = row;
                }
                row.Fields = fields;
                row.CreatedOn = Now();
                return Reply.Ok(Data(TasteJson(row)));
            }
        }

        static List<string> Answers(string csv) =>
            (csv ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(QueryTools.Norm).Where(a => a.Length > 0 && a != "ninguna" && a != "ninguno").ToList();

        static IEnumerable<string> WordsFor(string answer, Dictionary<string, string[]> map)
        {
            if (map.TryGetValue(answer, out var words))
                return words;
            // Unknown answer: its own longer words, plural "s" dropped.
            return answer.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Where(w => w.Length >= 4)
                .Select(w => w.EndsWith("s") ? w.Substring(0, w.Length - 1) : w);
        }

        /// <summary>
        /// GET /recetas-gustos: recipes for the user's saved answers: none of the allergy
        /// ingredients, time within [tiempo_min, tiempo_max], and mentioning a preferred food.
        /// When nothing meets all three, the time rule is dropped, then the food rule.
        /// No saved answers: {data:[]}.
        /// </summary>
        public JsonObject RecetasGustos(TokenUser user)
        {
            lock (_gate)
            {
                if (!_tastes.TryGetValue(user.Uid, out var taste))
                    return Data(new JsonArray());

                var foods = Answers(taste.Fields.GetValueOrDefault("tipo_de_comida")).Select(a => WordsFor(a, FoodWords).ToList()).ToList();
                var allergyWords = Answers(taste.Fields.GetValueOrDefault("alergias_o_intolerancias")).SelectMany(a => WordsFor(a, AllergyWords)).Distinct().ToList();
                int.TryParse(taste.Fields.GetValueOrDefault("tiempo_min"), out var tMin);
                if (!int.TryParse(taste.Fields.GetValueOrDefault("tiempo_max"), out var tMax))
                    tMax = int.MaxValue;

                var safe = _catalog.Recipes
                    .Where(r => Catalog.Str(r, "status", "published") == "published")
                    .Where(r =>
                    {
                        var ingredientes = QueryTools.Norm(Catalog.Str(r, "Ingredientes"));
                        return !allergyWords.Any(w => ingredientes.Contains(w));
                    }).ToList();

                bool TimeOk(JsonObject r) =>
                    int.TryParse(Catalog.Str(r, "tiempo"), out var t) && t >= tMin && t <= tMax;
                bool FoodOk(JsonObject r)
                {
                    if (foods.Count == 0)
                        return true;
                    var tokens = QueryTools.Tokens(Catalog.Str(r, "tags") + " " + Catalog.Str(r, "nombre") + " " + Catalog.Str(r, "descripcion")).ToHashSet();
                    return foods.Any(words => words.Any(w => tokens.Contains(w) || tokens.Contains(w + "s")));
                }

                var result = safe.Where(r => TimeOk(r) && FoodOk(r)).ToList();
                if (result.Count == 0)
                    result = safe.Where(FoodOk).ToList();
                if (result.Count == 0)
                    result = safe.Where(TimeOk).ToList();

                return Data(Array(result.Select(r => (JsonNode)RecipeJson(r, FavoriteIdFor(user, Catalog.Id(r))))));
            }
        }

        #endregion
    }
}
