/*
 * Supplies the Authorization header for RestSharp requests from an access token kept in static
 * fields, so all instances share one login. Tokens are held encrypted with DPAPI for the current
 * user, plus random entropy made once per process. Authenticate checks expiry without locking,
 * then checks again under a shared lock. If the token is still stale, it exchanges the stored
 * refresh token for new tokens through UpdateTokens, and logs out when that fails. Logout revokes
 * the refresh token, ends the server session and clears the access token and expiry. It then
 * refreshes the ribbon and invalidates the stored refresh token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Mind.Tricks.Excel.Extensions;
using static Mind.Tricks.Excel.Telemetry.Logging;
using RestSharp;
using RestSharp.Authenticators;

namespace Mind.Tricks.Excel.Security
{
    public class RefreshTokenAuthenticator : IAuthenticator
    {
        /// <summary>
        /// Twenty random bytes chosen at type initialisation and passed to every Protect and
        /// Unprotect call, so the blobs can be read back only within this process.
        /// </summary>
        private static readonly byte[] s_entropy;

        private static byte[] s_accessToken;
        private static byte[] s_idToken;
        /// <summary>
        /// UTC time after which the access token counts as stale. It is DateTime.MinValue before
        /// any login and after logout.
        /// </summary>
        private static DateTime s_expiryDate;

        /// <summary>
        /// Fraction of expires_in actually used, so refreshing starts early: an expires_in of 3600
        /// seconds gives an expiry 2880 seconds after the response.
        /// </summary>
        private const double TokenExpiryModifier = 0.8;

        private readonly string _scope = ApplicationContext.Current.SettingsProvider.Scopes;
        private readonly string _clientId = ApplicationContext.Current.SettingsProvider.ClientId;
        private readonly string _clientSecret = ApplicationContext.Current.SettingsProvider.ClientSecret;
        private readonly IAuthRequest _authRequest;
        /// <summary>
        /// Static, so concurrent Authenticate calls from any instance run at most one refresh at a
        /// time.
        /// </summary>
        private static readonly object _authLock = new object();

        static RefreshTokenAuthenticator()
        {
            s_entropy = new byte[20];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(s_entropy);
            }
        }

        public RefreshTokenAuthenticator(IAuthRequest authRequest)
        {
            _authRequest = authRequest;
        }

        public static void UpdateTokens(TokenResponse response)
        {
            // A missing id token is stored as an empty string, so GetIdToken can still decrypt it.
            var bytesOfIdToken = Encoding.Unicode.GetBytes(response.IdToken?.ToString() ?? string.Empty);
            // Stores the complete header value, token type and token joined by a space;
            // GetAccessToken returns it unchanged.
            var bytesOfAccessToken = Encoding.Unicode.GetBytes($"{response.TokenType} {response.AccessToken}");

            s_idToken = ProtectedData.Protect(bytesOfIdToken, s_entropy, DataProtectionScope.CurrentUser);
            s_accessToken = ProtectedData.Protect(bytesOfAccessToken, s_entropy, DataProtectionScope.CurrentUser);
            // Set after the tokens, so a request that sees the new expiry also sends the new token.
            s_expiryDate = DateTime.UtcNow.AddSeconds(response.Expires * TokenExpiryModifier);

            TokenStoreWrapper.Current.TokenStore.EncryptAndStoreRefreshToken(response.RefreshToken);
        }

        public static void Logout()
        {
            Logger.Info("Initiating logout");
            RevokeRefreshToken(ApplicationContext.Current.SettingsProvider.ClientId, ApplicationContext.Current.SettingsProvider.ClientSecret);
            // Runs while the access token is still set, since the end-session call needs it and
            // returns early when it is null. Its failures are logged so that the tokens are still
            // cleared.
            try
            {
                LogoutFromAuthServer();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            s_accessToken = null;
            s_expiryDate = DateTime.MinValue;
            Ribbon.RibbonController.Current.Invalidate();
            TokenStoreWrapper.Current.TokenStore.InvalidateRefreshToken();
            Logger.Trace("Logout complete, refresh token invalidated");
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            // Fast path without the lock, so calls made while the token is valid never contend.
            if (!ValidateAccessToken())
            {
                lock (_authLock)
                {
                    // Checked again inside the lock, so a thread that waited while another
                    // refreshed reuses the new token instead of exchanging the refresh token a
                    // second time.
                    if (!ValidateOrRefreshAccessToken())
                    {
                        // After a failed refresh the session is cleared and the request proceeds
                        // without an Authorization header.
                        Logout();
                        return;
                    }
                }
            }

            // An Authorization parameter already set by the caller, matched case-insensitively, is
            // left in place.
            if(request.Parameters.Any(p => p.Name.Equals("Authorization", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            
            request.AddParameter("Authorization", GetAccessToken(), ParameterType.HttpHeader); 
        }

        private static void LogoutFromAuthServer()
        {
            //user cannot be logged out if is not logged in
            if (s_accessToken == null)
            {
                return;
            }
            var endSessionUri = ApplicationContext.Current.SettingsProvider.EndSessionUri;
            var idToken = GetIdToken();

            // The id token travels in the query string under the end-session parameter name.
            var uriBuilder = new UriBuilder(endSessionUri)
                .AddQueryParameters($"{CommonValues.EndSessionTokenParameterName}={idToken}");

            var request = (HttpWebRequest)WebRequest.Create(uriBuilder.ToString());
            // Redirects are not followed automatically, so a 302 reply can be followed by hand
            // with the access token attached.
            request.AllowAutoRedirect = false;

            // GetResponse throws WebException for error status codes; Logout catches and logs it.
            var response = (HttpWebResponse)request.GetResponse();

            if (response.StatusCode == HttpStatusCode.Found)
            {
                var nextLocation = response.Headers["Location"];

                var continuedRequest = (HttpWebRequest)WebRequest.Create(nextLocation);
                continuedRequest.Headers.Add("Authorization", GetAccessToken());
                // Not awaited. The response is closed only when the request completes without
                // fault.
                continuedRequest.GetResponseAsync().ContinueWith(answer => answer.Result.Close(), TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            response.Close();
        }
        
        private static void RevokeRefreshToken(string clientId, string clientSecret)
        {
            // Revocation failures, a missing refresh token among them, are logged and swallowed so
            // that logout still completes.
            try
            {
                var payload = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("token", TokenStoreWrapper.Current.TokenStore.DecryptAndRetrieveRefreshToken()),
                    new KeyValuePair<string, string>("token_type_hint", "refresh_token"),
                    new KeyValuePair<string, string>("client_id", clientId),
                    new KeyValuePair<string, string>("client_secret", clientSecret)
                };

                var revocationRequest = new RevocationRequest();
            
                revocationRequest.Revoke(ApplicationContext.Current.SettingsProvider.RevocationUri, payload);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private bool ValidateOrRefreshAccessToken()
        {
            // Short-circuits, so a network refresh happens only when the token is stale.
            return ValidateAccessToken() || RefreshToken();
        }

        private bool ValidateAccessToken()
        {
            // All three conditions must hold. After Logout the expiry is DateTime.MinValue, which
            // makes this false.
            return DateTime.UtcNow < s_expiryDate && s_accessToken != null && s_accessToken.Length > 0;
        }

        private bool RefreshToken()
        {
            // Without a login there is no refresh token to exchange, so no request is sent.
            if (!AuthenticationState.IsAuthenticated)
            {
                return false;
            }

            var payload = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("refresh_token", TokenStoreWrapper.Current.TokenStore.DecryptAndRetrieveRefreshToken()),
                new KeyValuePair<string, string>("client_id", _clientId),
                new KeyValuePair<string, string>("client_secret", _clientSecret)
            };

            // An error response, a null response or an exception each ends in the false return
            // below, which makes Authenticate log out.
            try
            {
                var response = _authRequest.Authenticate(ApplicationContext.Current.SettingsProvider.AuthenticationUri, payload);

                if (response != null)
                {
                    if (response.IsSuccessful)
                    {
                        Logger.Info($"Authentication successful. Response: {response}");
                        UpdateTokens(response);
                        return true;
                    }
                    else
                    {
                        Logger.Error($"Authentication failed. Response: {response}");
                    }
                }
                else
                {
                    Logger.Error("Authentication response is null.");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred during authentication.");
            }

            return false;
        }

        private static string GetAccessToken()
        {
            // Uses the same entropy and scope as UpdateTokens and the same UTF-16 encoding. A null
            // field makes Unprotect throw.
            var unprotectedToken = ProtectedData.Unprotect(s_accessToken, s_entropy, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(unprotectedToken);
        }

        private static string GetIdToken()
        {
            var unprotectedToken = ProtectedData.Unprotect(s_idToken, s_entropy, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(unprotectedToken);
        }
    }
}
