/*
 * Checks an update service for a newer version and downloads and launches an installer. The
 * constructor builds both the REST client and the installer download URI from the config's API URI
 * and app id. Both check methods send a GET to check/{appId}/{clientVersion} and pass the reply
 * through ProcessResponse, which sets the error flag from the status. UpdateAsync does not depend
 * on a prior check: it saves the installer to the temp folder, then starts msiexec on it through
 * cmd.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using NLog;
using RestSharp;

namespace Mind.Tricks.Excel.Updater
{
    public class UpdateClient
    {
        private readonly IRestClient _restClient;
        private readonly string _appId;
        private readonly Uri _installerUri;

        private static readonly HttpClient s_httpClient = new HttpClient();
        private static readonly string s_tempFolderPath = Path.GetTempPath();
        private const string InstallerFileName = "ExcelAddin.msi";

        public UpdateClient(IUpdateConfig config)
        {
            var apiUri = new Uri(config.FusionAppCacheApiUri);

            _restClient = new RestClient(apiUri)
            {
                Proxy = WebRequest.DefaultWebProxy
            };
            _appId = config.FusionAppCacheAppId;
            _installerUri = new Uri(apiUri, "get/" + config.FusionAppCacheAppId);
        }

        public async Task<UpdateResult> GetLatestVersionInfoAsync(string clientVersion)
        {
            var response = await _restClient.ExecuteGetTaskAsync<UpdateResult>(new RestRequest("check/" + _appId + "/" + clientVersion));
            return ProcessResponse(response);
        }

        public UpdateResult GetLatestVersionInfo(string clientVersion)
        {
            var response = _restClient.Get<UpdateResult>(new RestRequest("check/" + _appId + "/" + clientVersion));
            return ProcessResponse(response);
        }

        private static UpdateResult ProcessResponse(IRestResponse<UpdateResult> response)
        {
            // An empty or undeserializable body still yields a result, with every flag false and
            // both strings null.
            var result = response.Data ?? new UpdateResult();
            // Only 200 counts as success, so a 204 or a failed request is marked as an error.
            result.IsError = response.StatusCode != HttpStatusCode.OK;
            return result;
        }

        public async Task UpdateAsync(Logger logger)
        {
            try
            {
                string installerPath = Path.Combine(s_tempFolderPath, InstallerFileName);
                logger.Info($"Local Installer path set to {installerPath}");
                logger.Info($"Installer URI set to {_installerUri}");

                // First, download the installer to the temp folder.
                using (HttpResponseMessage response = await s_httpClient.GetAsync(_installerUri))
                {
                    response.EnsureSuccessStatusCode();
                    // FileMode.Create overwrites an installer left by an earlier run, and the
                    // stream is closed before msiexec reads the file.
                    using (FileStream fileStream = new FileStream(installerPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await response.Content.CopyToAsync(fileStream);
                    }
                }
                logger.Info("New version downloaded to Installer path");

                // Second, run the installer.
                using (Process process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "cmd.exe",
                        Arguments = $"/C msiexec /package \"{installerPath}\""
                    };
                    // Start does not wait for the installer, and disposing the Process object
                    // leaves it running.
                    process.Start();
                }
                // This is logged once the process has started, not after the installation
                // finishes.
                logger.Info("Installer MSI successful");
            }
            catch (Exception e)
            {
                logger.Error(e);
                // Rethrown after logging so callers still see the failure.
                throw;
            }
        }
    }
}
