// Stand-in for the sign-in service: a login page that sends the browser back to the redirect
// address with a code, the token endpoint (authorization_code and refresh_token grants), token
// revocation and the end of a session.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

namespace TricksServer
{
    internal class SignIn
    {
        private readonly StandInData _data;
        private readonly string _baseAddress;
        private readonly ConcurrentDictionary<string, (string User, string RedirectUri, DateTime Expiry)> _codes = new ConcurrentDictionary<string, (string, string, DateTime)>();
        private readonly ConcurrentDictionary<string, DateTime> _accessTokens = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _idTokens = new ConcurrentDictionary<string, string>();

        public SignIn(StandInData data, string baseAddress)
        {
            _data = data;
            _baseAddress = baseAddress;
        }

        public bool IsValidAccessToken(string authorization) =>
            authorization != null && authorization.StartsWith("Bearer ")
            && _accessTokens.TryGetValue(authorization.Substring("Bearer ".Length), out var expiry) && expiry > DateTime.UtcNow;

        public Reply Handle(string route, HttpListenerRequest request, NameValueCollection values)
        {
            switch (route)
            {
                case "login" when request.HttpMethod == "GET":
                    return LoginPage(values, null);
                case "login" when request.HttpMethod == "POST":
                    return Login(values);
                case "token" when request.HttpMethod == "POST":
                    return Token(values);
                case "revoke" when request.HttpMethod == "POST":
                    if (!IsClient(values))
                    {
                        return Reply.Status(401);
                    }
                    _refreshTokens.TryRemove(values["token"] ?? string.Empty, out _);
                    return Reply.Status(200);
                case "endsession":
                    return _idTokens.TryRemove(values["id_token_hint"] ?? string.Empty, out _)
                        ? Reply.Redirect(_baseAddress + "auth/endsession/complete")
                        : Reply.Status(400);
                case "endsession/complete":
                    var authorization = request.Headers["Authorization"];
                    return IsValidAccessToken(authorization) && _accessTokens.TryRemove(authorization.Substring("Bearer ".Length), out _)
                        ? Reply.Html("<html><body>Signed out</body></html>")
                        : Reply.Status(401);
                case "callback":
                    return Reply.Html("<html><body>Signed in</body></html>");
                default:
                    return Reply.Status(404);
            }
        }

        private Reply LoginPage(NameValueCollection values, string error)
        {
            if (values["client_id"] != _data.Client.Name || string.IsNullOrEmpty(values["redirect_uri"]))
            {
                return Reply.Status(400);
            }

            return Reply.Html("<html><body><form method=\"post\" action=\"login\">"
                + (error == null ? string.Empty : $"<p>{WebUtility.HtmlEncode(error)}</p>")
                + $"<input type=\"hidden\" name=\"client_id\" value=\"{WebUtility.HtmlEncode(values["client_id"])}\" />"
                + $"<input type=\"hidden\" name=\"redirect_uri\" value=\"{WebUtility.HtmlEncode(values["redirect_uri"])}\" />"
                + "<input name=\"username\" /><input name=\"password\" type=\"password\" /><button type=\"submit\">Sign in</button>"
                + "</form></body></html>");
        }

        private Reply Login(NameValueCollection values)
        {
            if (!_data.Users.Any(u => u.Name == values["username"] && u.Secret == values["password"]))
            {
                return LoginPage(values, "Unknown user name or password");
            }

            var code = Guid.NewGuid().ToString("N");
            _codes[code] = (values["username"], values["redirect_uri"], DateTime.UtcNow.AddMinutes(5));
            return Reply.Redirect(values["redirect_uri"] + "?code=" + code);
        }

        private Reply Token(NameValueCollection values)
        {
            if (!IsClient(values))
            {
                return Reply.Json(401, new { error = "invalid_client" });
            }

            string user;
            switch (values["grant_type"])
            {
                case "authorization_code":
                    if (!_codes.TryRemove(values["code"] ?? string.Empty, out var code) || code.Expiry < DateTime.UtcNow || code.RedirectUri != values["redirect_uri"])
                    {
                        return Reply.Json(400, new { error = "invalid_grant" });
                    }
                    user = code.User;
                    break;
                case "refresh_token":
                    if (!_refreshTokens.TryRemove(values["refresh_token"] ?? string.Empty, out user))
                    {
                        return Reply.Json(400, new { error = "invalid_grant" });
                    }
                    break;
                default:
                    return Reply.Json(400, new { error = "unsupported_grant_type" });
            }

            var accessToken = Guid.NewGuid().ToString("N");
            var refreshToken = Guid.NewGuid().ToString("N");
            var idToken = Guid.NewGuid().ToString("N");
            _accessTokens[accessToken] = DateTime.UtcNow.AddSeconds(_data.TokenLifetimeSeconds);
            _refreshTokens[refreshToken] = user;
            _idTokens[idToken] = user;
            return Reply.Json(200, new
            {
                access_token = accessToken,
                id_token = idToken,
                token_type = "Bearer",
                expires_in = _data.TokenLifetimeSeconds,
                refresh_token = refreshToken
            });
        }

        private bool IsClient(NameValueCollection values) => values["client_id"] == _data.Client.Name && values["client_secret"] == _data.Client.Secret;
    }
}
