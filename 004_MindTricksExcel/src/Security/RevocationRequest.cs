/*
 * Posts a form-encoded token revocation to the given URI and closes the response. A WebException
 * from sending is logged and swallowed, so callers see failures only from earlier steps such as
 * opening the request stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Newtonsoft.Json;

namespace Mind.Tricks.Excel.Security
{
    public class RevocationRequest : IRevocationRequest
    {
        public void Revoke(string uri, IEnumerable<KeyValuePair<string, string>> values)
        {
            Logger.Trace("Initiating token request");

            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.Method = "POST";
            webRequest.Accept = "application/json";
            webRequest.ContentType = "application/x-www-form-urlencoded";

            using (var writer = new StreamWriter(webRequest.GetRequestStream(), Encoding.ASCII))
            {
               // Values are URL-encoded but keys are written as given. ASCII is enough because
               // UrlEncode output contains only ASCII characters.
               writer.Write(string.Join("&", values.Select(v => v.Key + "=" + HttpUtility.UrlEncode(v.Value))));
               writer.Close();
            }

            Logger.Trace(() => $"Sending revocation request {JsonConvert.SerializeObject(webRequest, LogSerializerSettings)}");

            try
            {
                webRequest.GetResponse().Close();
                Logger.Trace("Revocation successfully completed");
            }
            catch (WebException exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
