/*
 * Creates a Key Vault client that gets an Azure AD token with an application id and secret
 * whenever the vault asks for authentication. It also reads a vault key and rebuilds it as an RSA
 * public key, with a short key id.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace PririVo.Tricks.Extensions.Factories
{
    public class AzureKeyVaultClientFactory
    {
        public static KeyVaultClient Create(string adAppId, string adAppSecret)
        {
            // The client calls this callback with the authority and resource taken from the
            // vault's authentication challenge.
            return new KeyVaultClient((authority, resource, scope) => GetTokenAsync(authority, resource, adAppId, adAppSecret));
        }

        public static async Task<SecurityKey> GetSecurityKeyForAuthServiceAsync(KeyVaultClient keyVaultClient, string signingKeyUrl)
        {
            var key = await keyVaultClient.GetKeyAsync(signingKeyUrl);
            // Key ids are URLs, so only the text after the last slash is kept: ".../keys/sign/v1"
            // gives "v1".
            var jsonWebKey = new JsonWebKey(JsonConvert.SerializeObject(key.Key)) { Kid = key.Key.Kid.Substring(key.Key.Kid.LastIndexOf('/') + 1) };
            // Only the exponent and modulus are copied, so the key can verify signatures but holds
            // no private part.
            return new RsaSecurityKey(new RSAParameters { Exponent = Base64UrlEncoder.DecodeBytes(jsonWebKey.E), Modulus = Base64UrlEncoder.DecodeBytes(jsonWebKey.N) }) { KeyId = jsonWebKey.Kid };
        }

        private static async Task<string> GetTokenAsync(string authority, string resource, string adAppId, string adAppSecret)
        {
            var authenticationContext = new AuthenticationContext(authority);
            var clientCredential = new ClientCredential(adAppId, adAppSecret);
            var accessToken = await authenticationContext.AcquireTokenAsync(resource, clientCredential);

            // A null result becomes an exception, so callers never get an empty token.
            if (accessToken == null)
            {
                throw new InvalidOperationException("Failed to obtain the JWT token");
            }

            return accessToken.AccessToken;
        }
    }
}
