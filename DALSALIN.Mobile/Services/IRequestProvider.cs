using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.ApiEnvironment;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public interface IRequestProvider
    {
        Task<TResult> GetAsyncWithNoToken<TResult>(string uri, bool useCache = true);
        /// <summary>
        /// Get (READ) request to be sent to the back end.
        /// </summary>
        /// <typeparam name="TResult">Type of object to be retrieved.</typeparam>
        /// <param name="uri">URI to send the request to.</param>
        /// <param name="useCache">Specifies whether to use caching for GET request</param>
        Task<TResult> GetAsync<TResult>(string uri, bool useCache = true);
        Task<HttpResponseMessage> GetAsync(string uri, bool useCache = true);

        /// <summary>
        /// Sign-in request to be sent to the back end.
        /// </summary>
        /// <param name="uri">URI to send the request to.</param>
        /// <param name="data">The data to be passed in the body of the request.</param>
        Task<string> SignInAsync<TResult>(string uri, object data);

        /// <summary>
        /// Open the status page to get the health status and the response date
        /// </summary>
        /// <returns>MicroserviceNetworkHealthCheckResponse</returns>
        Task<MicroserviceNetworkHealthCheckResponse> GetHealthCheckPingWithTimingInfo(string uri);

        /// <summary>
        /// Post (CREATE) request to be sent to the back end.
        /// </summary>
        /// <typeparam name="TResult">Type of object to be passed in the request.</typeparam>
        /// <param name="uri">URI to send the request to.</param>
        /// <param name="data">The data to be passed in the body of the POST request.</param>
        Task<TResult> PostAsync<TResult>(string uri, object data);
        Task<TResult> PostAsync<TResult>(string uri);

        /// <summary>
        /// To perform a POST request without any authentication
        /// </summary>
        Task<TResult> PostAsyncUnauth<TResult>(string uri, object data);

        /// <summary>
        /// To perform a POST request and returns no content
        /// </summary>
        Task<bool> NoContentReturningPostAsync(string uri, object data);

        /// <summary>
        /// REST PUT for Updating Existing Resource 
        /// </summary>
        Task<TResult> PutAsync<TResult>(string uri, object data);
        Task DeleteAsync(string uri);
        Task<TResult> DeleteAsync<TResult>(string uri);
        Task<bool> DownloadAsync(Uri requestUri, string filename);
        void ClearCache();
        Task<TResult> GetAsyncForWebChannel<TResult>(string uri, bool useCache = true);

        void SwitchApiKey(IEnvironmentSettings environment);

        /// <summary>
        /// Performs the PUT operation without returning any response from the service
        /// </summary>
        Task<bool> NoContentReturningPutAsync(string uri, object data, bool useCache = true);
    }
}
