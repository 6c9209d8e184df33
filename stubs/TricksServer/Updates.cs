// Stand-in for the update service: compares the caller's version with the one in the data file
// and hands out the installer.
using System;
using System.Text;
using Mind.Tricks.Excel.Updater;

namespace TricksServer
{
    internal static class Updates
    {
        public static Reply Handle(StandInData data, string route)
        {
            var parts = route.Split('/');
            if (parts.Length < 2 || !data.Updates.TryGetValue(parts[1], out var update))
            {
                return Reply.Status(404);
            }

            if (parts[0] == "check" && parts.Length == 3 && Version.TryParse(parts[2], out var version))
            {
                return Reply.Json(200, new UpdateResult
                {
                    UpdateAvailable = version < Version.Parse(update.LatestVersion),
                    UpdateRequired = version < Version.Parse(update.MinimumVersion),
                    CurrentVersion = update.LatestVersion,
                    ReleaseNotes = update.ReleaseNotes
                });
            }

            return parts[0] == "get" && parts.Length == 2
                ? Reply.Bytes(Encoding.UTF8.GetBytes($"Installer of {parts[1]} {update.LatestVersion}"))
                : Reply.Status(400);
        }
    }
}
