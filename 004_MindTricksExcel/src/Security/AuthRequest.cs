/*
 * Sends a form-encoded POST to the given token endpoint and turns the JSON reply into a
 * TokenResponse. The body carries the SystemInfo telemetry pairs first, then the caller's pairs.
 * Any WebException is logged and yields null, so callers must treat null as a failed login.
 */
using Mind.Tricks.Excel.Telemetry;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Mind.Tricks.Excel.Security
{
  public class AuthRequest : IAuthRequest
  {
    public TokenResponse Authenticate(string uri, IEnumerable<KeyValuePair<string, string>> values)
    {
      Logger.Trace("Initiating token request");

      var list = SystemInfo.GetTelemetryData();
      // GetTelemetryData builds a new list on each call, so appending the caller's pairs here
      // leaves other callers unaffected.
      list.AddRange(values);

      var httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
      httpWebRequest.Method = "POST";
      httpWebRequest.Accept = "application/json";
      httpWebRequest.ContentType = "application/x-www-form-urlencoded";
      using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream(), Encoding.ASCII))
      {
        // Only the values are URL-encoded and keys are written as given; for example, the pair
        // code="a b" is sent as code=a+b.
        streamWriter.Write(string.Join("&",
          list.Select(v => $"{v.Key}={HttpUtility.UrlEncode(v.Value)}")));
        streamWriter.Close();
      }

      Logger.Trace(() => "Sending auth request " + JsonConvert.SerializeObject(httpWebRequest, Logging.LogSerializerSettings));

      try
      {
        // GetResponse throws a WebException for error status codes as well as network failures, so
        // a rejected token request ends in the catch below.
        using (var streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream(), Encoding.ASCII))
        {
          Logger.Trace("Login sequence successfully completed");

          return JsonConvert.DeserializeObject<TokenResponse>(streamReader.ReadToEnd());
        }
      }
      catch (WebException e)
      {
        Logger.Error(e);

        return null;
      }
    }
  }
}
