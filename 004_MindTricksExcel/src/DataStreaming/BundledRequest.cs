/*
 * Base for API requests that are sent as GET and read their response as JSON.
 */
using RestSharp;

namespace Mind.Tricks.Excel.DataStreaming
{
    public abstract class BundledRequest : RestRequest
    {
        protected BundledRequest(string resource) : base(resource, Method.GET, DataFormat.Json)
        {
        }
    }
}
