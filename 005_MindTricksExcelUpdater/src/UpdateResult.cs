/*
 * Holds one update check reply; IsError comes from the HTTP status, the other properties from the
 * response body.
 */
namespace Mind.Tricks.Excel.Updater
{
    public class UpdateResult
    {
        public bool IsError { get; set; }
        public bool UpdateAvailable { get; set; }
        public bool UpdateRequired { get; set; }
        public string CurrentVersion { get; set; }
        public string ReleaseNotes { get; set; }
    }       
}
