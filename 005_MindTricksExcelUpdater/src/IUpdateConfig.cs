/*
 * Supplies the update service's base URI and the app id used in its request paths.
 */
namespace Mind.Tricks.Excel.Updater
{
    public interface IUpdateConfig
    {
        string FusionAppCacheApiUri { get; }
        string FusionAppCacheAppId { get; }
    }
}
