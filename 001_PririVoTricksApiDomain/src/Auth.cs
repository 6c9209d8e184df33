/*
 * Token audience and scope names, each current name paired with a legacy one; the current audience
 * and scope hold the same string.
 */
namespace PririVo.Tricks.Api.Domain
{
    public static class Auth
    {
        public const string MindTricksAudience = "melbedor.physicalprices.api";

        public const string MindTricksAudienceLegacy = "mindtricks.api";

        public const string MindTricksScope = "melbedor.physicalprices.api";

        public const string MindTricksScopeLegacy = "mindtricks.api.mb_prices";
    }
}
