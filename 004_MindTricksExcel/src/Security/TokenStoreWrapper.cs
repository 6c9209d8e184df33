/*
 * Holds one FileTokenStore, created together with the wrapper the first time Current is read.
 */
namespace Mind.Tricks.Excel.Security
{
    public class TokenStoreWrapper
    {
        public ITokenStore TokenStore { get; } = new FileTokenStore();

        private static TokenStoreWrapper s_current;

        public static TokenStoreWrapper Current => s_current ?? (s_current = new TokenStoreWrapper());

        private TokenStoreWrapper()
        {
        }
    }
}
