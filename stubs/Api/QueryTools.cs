// Stands in for the app's REST server: the Directus-style query handling it offered
// (filter[field][op]=value, limit, page, offset) and the text matching used by the filters.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace Caldeno.Api.Stub
{
    /// <summary>
    /// Thrown for a query the server cannot understand; answered with 400.
    /// </summary>
    internal sealed class BadQueryException : Exception
    {
        public BadQueryException(string message) : base(message)
        {
        }
    }

    internal static class QueryTools
    {
        // Keys arrive already percent-decoded by ASP.NET Core, so filter[x][y] and
        // filter%5Bx%5D%5By%5D both end up here as "filter[x][y]".
        static readonly Regex FilterKey = new Regex(@"^filter\[(?<field>[^\]]+)\](?:\[(?<op>[^\]]*)\])?$", RegexOptions.Compiled);

        /// <summary>
        /// Lower case, accents removed, trimmed: "Rápido" and "rapido" compare equal.
        /// </summary>
        public static string Norm(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            var decomposed = s.Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(decomposed.Length);
            foreach (var c in decomposed)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Splits a tags string the way the app does (newline, space, comma).
        /// </summary>
        public static IEnumerable<string> Tokens(string tags)
        {
            return (tags ?? string.Empty)
                .Split(new[] { '\n', '\r', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Norm)
                .Where(t => t.Length > 0);
        }

        /// <summary>
        /// Reads a JSON value as text: numbers and strings alike ("12" and 12 give "12").
        /// </summary>
        public static string Text(JsonNode node)
        {
            if (node == null)
                return null;
            if (node is JsonValue v)
            {
                if (v.TryGetValue<string>(out var s))
                    return s;
                return v.ToJsonString();
            }
            return node.ToJsonString();
        }

        static JsonNode Resolve(JsonObject item, string path)
        {
            JsonNode current = item;
            foreach (var part in path.Split('.'))
            {
                if (current is JsonObject o && o.TryGetPropertyValue(part, out var next))
                    current = next;
                else
                    return null;
            }
            // A relation compared as a whole compares by its id, as Directus does.
            if (current is JsonObject rel && rel.TryGetPropertyValue("id", out var id))
                return id;
            return current;
        }

        /// <summary>
        /// The filters found in the query, as (field path, operator, value).
        /// </summary>
        public static List<(string Field, string Op, string Value)> Filters(IQueryCollection query)
        {
            var result = new List<(string, string, string)>();
            foreach (var pair in query)
            {
                var m = FilterKey.Match(pair.Key);
                if (!m.Success)
                    continue;
                var op = m.Groups["op"].Success ? m.Groups["op"].Value.TrimStart('_').ToLowerInvariant() : "eq";
                if (op.Length == 0)
                    op = "eq";
                result.Add((m.Groups["field"].Value, op, pair.Value.ToString()));
            }
            return result;
        }

        public static bool Matches(JsonObject item, string field, string op, string value)
        {
            var actual = Text(Resolve(item, field)) ?? string.Empty;
            value = value ?? string.Empty;
            switch (op)
            {
                case "eq":
                    return string.Equals(actual.Trim(), value.Trim(), StringComparison.OrdinalIgnoreCase);
                case "neq":
                    return !string.Equals(actual.Trim(), value.Trim(), StringComparison.OrdinalIgnoreCase);
                case "like":
                case "contains":
                case "icontains":
                    return Norm(actual).Contains(Norm(value.Trim('%')));
                case "ncontains":
                case "nlike":
                    return !Norm(actual).Contains(Norm(value.Trim('%')));
                case "in":
                    return value.Split(',').Any(v => string.Equals(actual.Trim(), v.Trim(), StringComparison.OrdinalIgnoreCase));
                case "nin":
                    return !value.Split(',').Any(v => string.Equals(actual.Trim(), v.Trim(), StringComparison.OrdinalIgnoreCase));
                case "gt":
                case "gte":
                case "lt":
                case "lte":
                    {
                        int cmp;
                        if (double.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out var a)
                            && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var b))
                            cmp = a.CompareTo(b);
                        else
                            cmp = string.CompareOrdinal(actual, value);
                        return op == "gt" ? cmp > 0 : op == "gte" ? cmp >= 0 : op == "lt" ? cmp < 0 : cmp <= 0;
                    }
                case "empty":
                case "null":
                    return actual.Length == 0;
                case "nempty":
                case "nnull":
                    return actual.Length > 0;
                default:
                    throw new BadQueryException($"Operador de filtro desconocido: {op}");
            }
        }

        /// <summary>
        /// Keeps the items that pass every filter of the query (filters combine with AND).
        /// </summary>
        public static IEnumerable<T> ApplyFilters<T>(IEnumerable<T> items, Func<T, JsonObject> view, IQueryCollection query)
        {
            var filters = Filters(query);
            if (filters.Count == 0)
                return items;
            return items.Where(i =>
            {
                var v = view(i);
                return filters.All(f => Matches(v, f.Field, f.Op, f.Value));
            }).ToList();
        }

        /// <summary>
        /// limit (absent or -1: everything), page (1-based) and offset. A page past the end is empty.
        /// </summary>
        public static IEnumerable<T> Page<T>(IEnumerable<T> items, IQueryCollection query)
        {
            var limitText = query["limit"].ToString();
            var pageText = query["page"].ToString();
            var offsetText = query["offset"].ToString();

            int limit = -1;
            if (limitText.Length > 0 && !int.TryParse(limitText, out limit))
                throw new BadQueryException("limit no es un número");
            int page = 1;
            if (pageText.Length > 0 && (!int.TryParse(pageText, out page) || page < 1))
                throw new BadQueryException("page debe ser un número mayor que cero");
            int offset = 0;
            if (offsetText.Length > 0 && (!int.TryParse(offsetText, out offset) || offset < 0))
                throw new BadQueryException("offset no es válido");

            if (limit < 0)
                return offset > 0 ? items.Skip(offset) : items;

            return items.Skip(offset + (page - 1) * limit).Take(limit);
        }
    }
}
