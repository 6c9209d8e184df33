/*
 * Supplies one constant string used as a claim type name.
 */
namespace PririVo.Tricks.Data.Domain
{
    public static class AuthConstants
    {
        public static class ClaimTypes
        {
            public const string FusionSessionId = "FusionSessionId";
        }
    }
}
