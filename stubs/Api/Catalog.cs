// Stands in for the app's REST server: the read-only catalogue (recipes, categories, tips, banners,
// phrases, wizard questions, notifications), loaded from the embedded seed.json.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Caldeno.Api.Stub
{
    internal sealed class CategoryLink
    {
        public string Id { get; init; }
        public string RecipeId { get; init; }
        public string CategoryId { get; init; }
    }

    internal sealed class Catalog
    {
        public const string ResourceName = "Caldeno.Api.Stub.seed.json";

        public JsonObject Seed { get; private set; }
        /// <summary>Recipes in the order the server lists them: newest first.</summary>
        public List<JsonObject> Recipes { get; } = new List<JsonObject>();
        public Dictionary<string, JsonObject> RecipeById { get; } = new Dictionary<string, JsonObject>();
        public Dictionary<string, JsonObject> Products { get; } = new Dictionary<string, JsonObject>();
        public Dictionary<string, JsonObject> Seasons { get; } = new Dictionary<string, JsonObject>();
        public List<JsonObject> Collections { get; } = new List<JsonObject>();
        /// <summary>Category id → (category, its collection).</summary>
        public Dictionary<string, (JsonObject Category, JsonObject Collection)> Categories { get; } = new Dictionary<string, (JsonObject, JsonObject)>();
        public List<CategoryLink> Links { get; } = new List<CategoryLink>();
        public List<JsonObject> Tips { get; } = new List<JsonObject>();
        public Dictionary<string, JsonObject> TipById { get; } = new Dictionary<string, JsonObject>();

        public static Catalog Load()
        {
            using var stream = typeof(Catalog).Assembly.GetManifestResourceStream(ResourceName)
                ?? throw new InvalidOperationException($"Embedded resource {ResourceName} not found");
            var seed = JsonNode.Parse(stream, documentOptions: new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true
            }) as JsonObject ?? throw new InvalidOperationException("seed.json is not a JSON object");

            var c = new Catalog { Seed = seed };

            foreach (var p in Objects(seed["productos"]))
                c.Products[Id(p)] = p;
            foreach (var t in Objects(seed["temporadas"]))
                c.Seasons[Id(t)] = t;
            foreach (var col in Objects(seed["colecciones"]))
            {
                c.Collections.Add(col);
                foreach (var cat in Objects(col["categorias"]))
                    c.Categories[Id(cat)] = (cat, col);
            }

            var recipes = Objects(seed["recetas"]).ToList();
            int linkId = 1;
            foreach (var r in recipes)
            {
                c.RecipeById[Id(r)] = r;
                foreach (var catId in Strings(r["categorias"]))
                {
                    if (!c.Categories.ContainsKey(catId))
                        throw new InvalidOperationException($"Recipe {Id(r)} names unknown category {catId}");
                    c.Links.Add(new CategoryLink { Id = (linkId++).ToString(), RecipeId = Id(r), CategoryId = catId });
                }
            }
            c.Recipes.AddRange(recipes
                .OrderByDescending(r => QueryTools.Text(r["created_on"]), StringComparer.Ordinal)
                .ThenByDescending(r => int.TryParse(Id(r), out var n) ? n : 0));

            foreach (var t in Objects(seed["tips"]).OrderByDescending(t => QueryTools.Text(t["created_on"]), StringComparer.Ordinal))
            {
                c.Tips.Add(t);
                c.TipById[Id(t)] = t;
            }
            return c;
        }

        public IEnumerable<JsonObject> Table(string name) => Objects(Seed[name]);

        public static string Id(JsonNode o) => QueryTools.Text(o?["id"]);

        public static IEnumerable<JsonObject> Objects(JsonNode node) =>
            (node as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();

        public static IEnumerable<string> Strings(JsonNode node) =>
            (node as JsonArray)?.Select(QueryTools.Text).Where(s => !string.IsNullOrEmpty(s)) ?? Enumerable.Empty<string>();

        public static string Str(JsonObject o, string key, string fallback = "") =>
            QueryTools.Text(o?[key]) ?? fallback;
    }
}
