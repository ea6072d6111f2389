// Stands in for the app's REST server: reads the caller from the Firebase ID token the app sends as
// "Authorization: Bearer <JWT>". The signature is not checked (no Google keys here).
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Caldeno.Api.Stub
{
    /// <summary>
    /// The caller as the token's payload names it.
    /// </summary>
    public sealed class TokenUser
    {
        public string Uid { get; init; }
        public string Email { get; init; }
        public string Name { get; init; }
        public string Picture { get; init; }
        public string SignInProvider { get; init; }

        public bool IsGuest => string.Equals(SignInProvider, "anonymous", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Name shown with the user's comments: the token's name, else its e-mail, else a generic label.
        /// </summary>
        public string DisplayName =>
            !string.IsNullOrWhiteSpace(Name) ? Name :
            !string.IsNullOrWhiteSpace(Email) ? Email :
            IsGuest ? "Invitado" : "Usuario";

        /// <summary>
        /// The user of the request, or null when there is no bearer token or its payload names no user.
        /// </summary>
        public static TokenUser FromRequest(HttpRequest request)
        {
            foreach (var header in request.Headers.Authorization)
            {
                if (string.IsNullOrWhiteSpace(header))
                    continue;
                var value = header.Trim();
                if (!value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    continue;
                var user = FromToken(value.Substring(7).Trim());
                if (user != null)
                    return user;
            }
            return null;
        }

        public static TokenUser FromToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return null;
            var parts = token.Split('.');
            if (parts.Length < 2)
                return null;
            try
            {
                var payload = JsonNode.Parse(DecodeBase64Url(parts[1])) as JsonObject;
                if (payload == null)
                    return null;
                var uid = QueryTools.Text(payload["user_id"]);
                if (string.IsNullOrWhiteSpace(uid))
                    uid = QueryTools.Text(payload["sub"]);
                if (string.IsNullOrWhiteSpace(uid))
                    return null;
                return new TokenUser
                {
                    Uid = uid,
                    Email = QueryTools.Text(payload["email"]),
                    Name = QueryTools.Text(payload["name"]),
                    Picture = QueryTools.Text(payload["picture"]),
                    SignInProvider = QueryTools.Text((payload["firebase"] as JsonObject)?["sign_in_provider"])
                };
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is ArgumentException)
            {
                return null;
            }
        }

        static string DecodeBase64Url(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }
    }
}
