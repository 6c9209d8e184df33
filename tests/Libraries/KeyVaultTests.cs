/*
 * Checks that the key vault factory turns the server's vault key into an RSA signing key. The last
 * segment of the key address becomes the key ID, and only the public modulus and exponent are
 * kept, with no private exponent D.
 */
using Microsoft.IdentityModel.Tokens;
using PririVo.Tricks.Extensions.Factories;
using Xunit;

namespace Tests.Libraries
{
    [Collection(nameof(StandIn))]
    public class KeyVaultTests
    {
        [Fact]
        public void TheSigningKeyIsThePublicPartOfTheVaultKeyWithItsVersionAsId()
        {
            var client = AzureKeyVaultClientFactory.Create("stand-in-app", "stand-in-secret");

            var key = Assert.IsType<RsaSecurityKey>(AzureKeyVaultClientFactory.GetSecurityKeyForAuthServiceAsync(client, StandIn.Server.BaseAddress + "keys/auth-signing/3f2a9c").Result);

            Assert.Equal("3f2a9c", key.KeyId);
            Assert.Equal(StandIn.Server.VaultKey.Modulus, key.Parameters.Modulus);
            Assert.Equal(StandIn.Server.VaultKey.Exponent, key.Parameters.Exponent);
            Assert.Null(key.Parameters.D);
        }
    }
}
