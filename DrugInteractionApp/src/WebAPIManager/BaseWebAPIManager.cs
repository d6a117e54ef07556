/*
 * Static settings shared by the web API managers: the server base address, a factory for HTTP
 * handlers and a settable credentials provider.
 */
using System;
using System.Net;
using System.Net.Http;

namespace DrugInteractionApp.WebAPIManager
{
    public class BaseWebAPIManager
    {
        /// <summary>
        /// The trailing slash matters: relative paths such as download/downloaddataset resolve
        /// under api/ only because the base ends in a slash.
        /// </summary>
        public static Uri serverRootURL = new Uri("https://drugdata.example/api/");

        /// <summary>
        /// Builds a new handler on every get, so no two callers share one.
        /// </summary>
        public static HttpClientHandler WebHandler
        {
            get
            {
                return new HttpClientHandler()
                {
                    Proxy = WebRequest.DefaultWebProxy,
                    UseProxy = false
                };
            }
        }

        public static INetworkCredentialsProvider NetCredentialProvider { get; set; }
    }
}
