/*
 * Contract for a provider that returns the HttpClientHandler used to build an HttpClient.
 */
using System.Net.Http;

namespace DrugInteractionApp.WebAPIManager
{
    public interface INetworkCredentialsProvider
    {
        HttpClientHandler GetHttpHandler();
    }
}
