/*
 * Sends JSON HTTP requests (GET, POST, PUT, DELETE, file download and a timed health ping) through
 * one shared HttpClient whose default headers carry a JSON accept type, an API key and a channel
 * marker. Most methods build their request inside a lambda passed to HttpInvoker, so the Polly
 * retry policy builds a fresh message for each attempt, and the authorized ones look up the auth
 * token again each time. Responses then go through HandleResponseAsync, which throws
 * HttpRequestExceptionEx on any non-success status before the body is deserialized with the
 * camel-case settings. Some GET methods first look in the secure cache, keyed by URI; that cache
 * is emptied when the provider is created and by ClearCache.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Polly;
using Polly.Retry;
using IdentityModel.Client;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DALSALIN.Mobile.Services.ApiEnvironment;

namespace DALSALIN.Mobile.Services
{
    class RequestProviderForMicroServices : IRequestProvider
    {
        public event EventHandler ReauthenticationNeeded;
        /// <summary>
        /// Used only when reading response bodies; request bodies are serialized with JsonConvert
        /// defaults, so outgoing property names keep their C# casing.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;
        /// <summary>
        /// One client is shared by every call, so default headers set in the constructor or by
        /// SwitchApiKey go out on every later request.
        /// </summary>
        private HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Lifetime given to every entry this class writes into the secure cache.
        /// </summary>
        private TimeSpan _cacheExpiration = TimeSpan.FromMinutes(15);

        private ICache _cache;

        /// <summary>
        /// Status codes treated as transient; together with any thrown exception these trigger a
        /// retry.
        /// </summary>
        HttpStatusCode[] httpStatusCodesToRetry =
            {
                HttpStatusCode.BadGateway,
                HttpStatusCode.ServiceUnavailable,
                HttpStatusCode.GatewayTimeout
            };

        /// <summary>
        /// Built once in the constructor; every call routed through HttpInvoker runs under it.
        /// </summary>
        private AsyncRetryPolicy<HttpResponseMessage> retryPolicy;

        private ICredentialsService _credentialsService;

        public RequestProviderForMicroServices(ICache cache, ICredentialsService credentialsService)
        {
            // The timeout applies to each SendAsync attempt, so with retries a call can take up to
            // 20 + 2 + 20 + 4 + 20 = 66 seconds before failing.
            _httpClient.Timeout = TimeSpan.FromSeconds(20);
            _credentialsService = credentialsService;
            // Retries after any exception or a 502, 503 or 504 response, at most twice, waiting
            // 2^1 = 2 s and then 2^2 = 4 s, for three attempts in all. If the last attempt still
            // returns one of those statuses, that response is handed back; if it throws, the
            // exception propagates. The retry callback does nothing.
            retryPolicy = Policy.Handle<Exception>()
                .OrResult<HttpResponseMessage>(r => httpStatusCodesToRetry.Contains(r.StatusCode))
                .WaitAndRetryAsync(2,
                    retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                    (response, delay, retryCount, context) => {}
                );
            _cache = cache;

            // Response JSON is read with camelCase names, dates are converted to local time, and
            // null values are skipped.
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Local,
                NullValueHandling = NullValueHandling.Ignore,
            };
            // Drops every secure cache entry when the provider is created, so cache lookups only
            // find results inserted after this point.
            _cache.SecureInvalidateAll();
            // Lets enum properties in responses be read from their string names.
            _serializerSettings.Converters.Add(new StringEnumConverter());
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The API key comes from the global settings at construction; SwitchApiKey replaces it
            // later.
            _httpClient.DefaultRequestHeaders.Add("x-api-key", GlobalSetting.Instance.APIKeyHeaderValue);
            _httpClient.DefaultRequestHeaders.Add("request-channel", "Mob");
        }

        protected virtual void OnReauthenticationNeeded(EventArgs e)
        {
            ReauthenticationNeeded(this, e);
        }

        /// <summary>
        /// Try getting or refreshing the API auth token.
        /// </summary>
        /// <returns></returns>
		private async Task<string> TryGetAuthTokenOrRefreshAsync()
		{
            // A stored token is reused only while it is non-blank and the session is not expired;
            // otherwise a refresh is attempted with the stored user name and refresh token.
            if (!string.IsNullOrWhiteSpace(_credentialsService.AuthToken) && !App.Locator.AuthenticationService.isSessionExpired)
            {
                return _credentialsService.AuthToken;
            }
            
			// The refresh call returns only a flag, so on success the new token is read back from
			// the credentials service.
			if (await App.Locator.AuthenticationService.RefreshAuthToken(_credentialsService.UserName, _credentialsService.RefreshToken))
				return _credentialsService.AuthToken;

			// An empty string means no token; every caller checks for it and then sends the
			// request without an Authorization header.
			return string.Empty;
		}

        /// <summary>
        /// Creates an HTTP request.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <returns></returns>
		private async Task<HttpRequestMessage> CreateRequestAsync(string uri, object data)
		{
			// Builds an authorized POST for PostAsync. The token string is used as the whole
			// Authorization value.
			var request = new HttpRequestMessage(HttpMethod.Post, uri);
			// Task.Run moves serialization off the calling thread; after ConfigureAwait(false) the
			// rest of the method may continue on a pool thread.
			var json = await Task.Run(() => JsonConvert.SerializeObject(data)).ConfigureAwait(false);
			request.Content = new StringContent(json);

            var authToken = await TryGetAuthTokenOrRefreshAsync();
            if (!string.IsNullOrEmpty(authToken))
			{
				request.Headers.Add("Authorization", authToken);
			}

			// Set after creating the content because StringContent defaults to a text/plain
			// content type.
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
			return request;
		}

        /// <summary>
        /// Retrieve the response.
        /// Checks the cache first to see if the response is cached.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="uri"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
		public async Task<TResult> GetAsync<TResult>(string uri, bool useCache = true)
		{
            string serialized = null;

            // See if there is anything cached.
			if (useCache)
			{
                // The cache key is the full URI. A null from the cache falls through to the
                // network call.
                var cachedObj = await _cache.GetSecureObject<TResult>(uri).ConfigureAwait(false);
				if (cachedObj != null)
				{
					return cachedObj;
                }
			}

			try
			{
                // The request is created inside the lambda because an HttpRequestMessage cannot be
                // sent twice, so each retry needs a new message and a fresh token lookup.
                var response = await HttpInvoker(async () =>
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, uri);
                    // Asks servers and proxies not to answer from a stored copy.
                    request.Headers.Add("Cache-Control", "no-cache");

                    var authToken = await TryGetAuthTokenOrRefreshAsync();
                    if (!string.IsNullOrEmpty(authToken))
                    {
                        request.Headers.Add("Authorization", authToken);
                    }
                    return await _httpClient.SendAsync(request);
                });

				// Throws for any non-success status; the catch below turns that into a default
				// result.
				await HandleResponseAsync(response, uri);
				serialized = await response.Content.ReadAsStringAsync();

                return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
            }
            catch(Exception e)
            {
                // Any failure here, whether network errors after all retries, an error status or
                // unreadable JSON, is logged and default(TResult) is returned, which is null for
                // reference types.
                App.Telemetry.Error(e, GetType(), nameof(GetAsync));
                return default;
            }
		}

        /// <summary>
        /// This is only used for network health checks.
        /// Goes straight to a service's health check URI and pings that endpoint.
        /// Receive back a ping response.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public async Task<MicroserviceNetworkHealthCheckResponse> GetHealthCheckPingWithTimingInfo(string uri)
        {
            try
            {
                // Sent once, outside the retry policy, so the timing measures a single attempt,
                // including download of the response body.
                var timer = new Stopwatch();
                timer.Start();
                var message = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await _httpClient.SendAsync(message).ConfigureAwait(false);
                timer.Stop();

                // Elapsed.Seconds is only the whole-seconds part of the elapsed time; for example,
                // 1.8 s is stored as 1.
                return new MicroserviceNetworkHealthCheckResponse
                {
                    HealthCheckStatusCode = response.StatusCode,
                    HealthCheckTimeSpan = timer.Elapsed.Seconds,
                };
            }
            catch (Exception e)
            {
                // Any failure, including a timeout, gives null rather than a status code.
                App.Telemetry.Error(e, GetType(), nameof(GetHealthCheckPingWithTimingInfo));
                return null;
            }
        }

        /// <summary>
        /// Works like GetAsync&lt;TResult&gt; but sends no Authorization header. A successful
        /// result is also written to the cache for 15 minutes.
        /// </summary>
        public async Task<TResult> GetAsyncWithNoToken<TResult>(string uri, bool useCache = true)
        {
            string serialized = null;

            if (useCache)
            {
                var cachedObj = await _cache.GetSecureObject<TResult>(uri).ConfigureAwait(false);
                if (cachedObj != null)
                {
                    return cachedObj;
                }
            }

            var response = await HttpInvoker(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Get, uri);
                request.Headers.Add("Cache-Control", "no-cache");

                return await _httpClient.SendAsync(request);
            });

            // This call is outside the try block, so error statuses reach the caller as
            // HttpRequestExceptionEx; only deserialization and cache-write failures are caught
            // below.
            await HandleResponseAsync(response, uri);
            serialized = await response.Content.ReadAsStringAsync();

            try
            {
                var result = await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
                await _cache.InsertSecureObject<TResult>(uri, result, _cacheExpiration);
                return result;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(GetAsyncWithNoToken));
            }

            // Reached only after the catch has logged a failure.
            return default;
        }

		/// <summary>
		/// Fetches the token, then returns a cached response for the URI if there is one; otherwise
		/// sends once, without retries or a status check, and caches the raw response.
		/// </summary>
		public async Task<HttpResponseMessage> GetAsync(string uri, bool useCache = true)
		{
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            var authToken = await TryGetAuthTokenOrRefreshAsync();
            if (!string.IsNullOrWhiteSpace(authToken))
            {
                request.Headers.Add("Authorization", authToken);
            }

            request.Headers.Add("Cache-Control", "no-cache");

            if (useCache)
            {
                var cachedObj = await _cache.GetSecureObject<HttpResponseMessage>(uri).ConfigureAwait(false);
                if (cachedObj != null)
                {
                    return cachedObj;
                }
            }

            // Non-success statuses are returned as they are, and the caller must inspect
            // StatusCode.
            HttpResponseMessage response = await _httpClient.SendAsync(request);
            await _cache.InsertSecureObject<HttpResponseMessage>(uri, response, _cacheExpiration);
            return response;
		}

        /// <summary>
        /// Handles all the POST requests.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <returns></returns>
		public async Task<TResult> PostAsync<TResult>(string uri, object data)
		{
            // CreateRequestAsync runs inside the lambda, so each retry re-serializes the body and
            // looks up the token again. Error statuses are not caught here and reach the caller.
            string serialized = null;
            var response = await HttpInvoker(async () =>
            {
                var request = await CreateRequestAsync(uri, data).ConfigureAwait(false);

                return await _httpClient.SendAsync(request);
            });

			await HandleResponseAsync(response, uri);
			serialized = await response.Content.ReadAsStringAsync();

            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
		}

        /// <summary>
        /// Handle POST requests with no authentication.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <returns></returns>
		public async Task<TResult> PostAsyncUnauth<TResult>(string uri, object data)
		{
            // The same flow as PostAsync<TResult>(uri, data), but no token lookup is done, so the
            // request never carries an Authorization header.
            string serialized = null;
            var response = await HttpInvoker(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Post, uri);
                request.Content = await Task.Run(() => {
                    return new StringContent(JsonConvert.SerializeObject(data));
                }).ConfigureAwait(false);

                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                return await _httpClient.SendAsync(request);
            });

            await HandleResponseAsync(response, uri);
            serialized = await response.Content.ReadAsStringAsync();

            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
        }

        /// <summary>
        /// Handles POST requests with no request body data.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="uri"></param>
        /// <returns></returns>
		public async Task<TResult> PostAsync<TResult>(string uri)
		{
            // The POST is sent with no content and no content type; only the Authorization header
            // is added.
            string serialized = null;
            var response = await HttpInvoker(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Post, uri);
                var authToken = await TryGetAuthTokenOrRefreshAsync();
                if (!string.IsNullOrEmpty(authToken))
                {
                    request.Headers.Add("Authorization", authToken);
                }

                return await _httpClient.SendAsync(request).ConfigureAwait(false);
            });

            await HandleResponseAsync(response, uri);

			serialized = await response.Content.ReadAsStringAsync();
            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
		}

        /// <summary>
        /// Handles POST requests to sign in.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> SignInAsync<TResult>(string uri, object data)
        {
            // The sign-in POST uses HttpClient.PostAsync with JSON content and no Authorization
            // header; the token is taken from a response header instead of the body.
            var response = await HttpInvoker(async () =>
            {
                var request = await Task.Run(() => new StringContent(JsonConvert.SerializeObject(data))).ConfigureAwait(false);
                request.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                return await _httpClient.PostAsync(uri, request);
            });

            await HandleResponseAsync(response, uri);

            // The body is read and discarded.
            await response.Content.ReadAsStringAsync();

            // HttpHeaders.GetValues throws InvalidOperationException when the header is absent, so
            // a successful response without it fails here. When several values are present, the
            // first one is used.
            string authToken = response.Headers.GetValues("DalsalinAuthToken").ToList()[0];

            return await Task.FromResult(authToken);
        }

        /// <summary>
        /// Handles POST requests that do not return a response body.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<bool> NoContentReturningPostAsync(string uri, object data)
        {
            // TryAddWithoutValidation accepts token values that the typed Authorization parser
            // would reject.
            var response = await HttpInvoker(async () => 
            {
                var request = new HttpRequestMessage(HttpMethod.Post, uri);
                request.Content = await Task.Run(() => new StringContent(JsonConvert.SerializeObject(data))).ConfigureAwait(false);

                var authToken = await TryGetAuthTokenOrRefreshAsync();
                if (!string.IsNullOrEmpty(authToken))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", authToken);
                }

                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                return await _httpClient.SendAsync(request);

            });

            await HandleResponseAsync(response, uri);
            await response.Content.ReadAsStringAsync();

            // True only for 204; a 200 response with a body returns false even though
            // HandleResponseAsync let it through.
            return (response.StatusCode == HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Handles PUT requests.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<TResult> PutAsync<TResult>(string uri, object data)
		{
            // Same shape as the authorized POST but with PUT; the result is the response body
            // deserialized to TResult.
            string serialized = null;
            var response = await HttpInvoker(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Put, uri);
                request.Content = await Task.Run(() => new StringContent(JsonConvert.SerializeObject(data))).ConfigureAwait(false);

                var authToken = await TryGetAuthTokenOrRefreshAsync();
                if (!string.IsNullOrEmpty(authToken))
                {
                    request.Headers.Add("Authorization", authToken);
                }

                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                return await _httpClient.SendAsync(request);
            });

            await HandleResponseAsync(response, uri);
			serialized = await response.Content.ReadAsStringAsync();

			return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
		}

        /// <summary>
        /// A single attempt with no Authorization header; the response is neither checked nor
        /// returned.
        /// </summary>
        public async Task DeleteAsync(string uri)
		{
			await _httpClient.DeleteAsync(uri).ConfigureAwait(false);
		}

		/// <summary>
		/// Sent once, outside the retry policy; an error status throws from HandleResponseAsync
		/// before deserialization.
		/// </summary>
		public async Task<TResult> DeleteAsync<TResult>(string uri)
		{
            string serialized = null;

            var request = new HttpRequestMessage(HttpMethod.Delete, uri);

            var authToken = await TryGetAuthTokenOrRefreshAsync();
			if (!string.IsNullOrEmpty(authToken))
			{
				request.Headers.Add("Authorization", authToken);
			}

			var response = await _httpClient.SendAsync(request);
            await HandleResponseAsync(response, uri);
            serialized = await response.Content.ReadAsStringAsync();

            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings));
		}

		/// <summary>
		/// HandleResponseAsync runs outside the try block, so error statuses throw instead of
		/// returning false; only decoding and file-writing failures give false.
		/// </summary>
		public async Task<bool> DownloadAsync(Uri requestUri, string filename)
		{
            var response = await HttpInvoker(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

                var authToken = await TryGetAuthTokenOrRefreshAsync();
                if (!string.IsNullOrWhiteSpace(authToken))
                {
                    request.Headers.Add("Authorization", authToken);
                }

                return await _httpClient.SendAsync(request).ConfigureAwait(false);
            });

			await HandleResponseAsync(response, requestUri.AbsoluteUri);

			try
			{
                // output stream to file
                var stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, Utilities.Constants.LargeBufferSize, true);

                // The content was already buffered by SendAsync, so reading it as a string here
                // does not stop the byte read below.
                var tempContentStr = await response.Content.ReadAsStringAsync();

                byte[] c = null;

                // A body that passes the check is base64-decoded; for example, a 4-character body
                // made only of letters and digits becomes 3 bytes. A 5-character body, or one with
                // spaces or other symbols, is written unchanged.
                if (IsBase64String(tempContentStr))
                {
                    c = Convert.FromBase64String(tempContentStr);
                }
                else
                {
                    c = await response.Content.ReadAsByteArrayAsync();
                }

				stream.Flush();
				stream.Dispose();

                // Creates the file or overwrites an existing one with the chosen bytes.
                File.WriteAllBytes(filename, c);

				return true;
			}
			catch(Exception e)
			{
                // Logs the file name with the error and reports failure as false.
                App.Telemetry.Error("Failed to download " + filename, e, GetType(), nameof(DownloadAsync)); ;
				return false;
			}
		}

		private bool IsBase64String(string s)
		{
			// Surrounding whitespace is trimmed first. The string passes only if its length is a
			// multiple of 4 and it holds only A-Z, a-z, 0-9, '+' and '/', followed by at most
			// three '=' characters.
			s = s.Trim();
			return (s.Length % 4 == 0) && Regex.IsMatch(s, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
		}

		void AddBasicAuthenticationHeader(HttpClient httpClient, string clientId, string clientSecret)
		{
			// Does nothing for a null client or when either credential is blank. Otherwise the
			// header is set on the client's defaults, so it goes with every later request from
			// that client.
			if (httpClient == null)
				return;

			if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(clientSecret))
				return;

			httpClient.DefaultRequestHeaders.Authorization = new BasicAuthenticationHeaderValue(clientId, clientSecret);
		}

        /// <summary>
        /// Handles HTTP response responses from the server.
        /// Error codes are also handled.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
		private async Task HandleResponseAsync(HttpResponseMessage response, string uri)
		{
			// Successful responses return at once without reading the body; every other status
			// ends in HttpRequestExceptionEx carrying the status, the parsed error and the raw
			// body.
			if (!response.IsSuccessStatusCode)
			{
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // A fallback used when the body cannot be parsed as an error, with Code set to the
                // numeric status, such as 503.
                ErrorResponse errorResponse = new ErrorResponse
                {
                    Message = "We’re experiencing system issues. Please try again.",
                    Code = (int)response.StatusCode
                };
                try
                {
                    var tempErrorResponse = await Task.Run(() => JsonConvert.DeserializeObject<ErrorResponse>(content, _serializerSettings));

                    // Server messages containing "unhandled" are replaced with generic text before
                    // they reach the user.
                    if (tempErrorResponse?.Message?.Contains("unhandled") == true)
                    {
                        tempErrorResponse.Message = "We’re experiencing system issues. Please try again later.";
                    }

                    // A body that deserializes to null keeps the fallback; a parsed object
                    // replaces the fallback entirely, including its Code.
                    errorResponse = tempErrorResponse ?? errorResponse;
                }
                catch(Exception e)
                {
                    // Parse failures are only logged at debug level, and the throw below still
                    // happens with the fallback error.
                    App.Telemetry.Debug(e.Message, GetType(), nameof(HandleResponseAsync));
                }

				throw new HttpRequestExceptionEx(response.StatusCode, errorResponse, content);
			}
		}

        public void ClearCache()
        {
            // Removes every secure cache entry, so the next cached GET goes to the network.
            _cache.SecureInvalidateAll();
        }

        private async Task<HttpResponseMessage> HttpInvoker(Func<Task<HttpResponseMessage>> operation)
        {
            // Each retry calls the operation again, so the operation must build a new
            // HttpRequestMessage on every call.
            return await retryPolicy.ExecuteAsync(operation).ConfigureAwait(false); ;
        }

        /// <summary>
        /// Handles PUT requests that do not return a body response.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        public async Task<bool> NoContentReturningPutAsync(string uri, object data, bool useCache = true)
        {
            // The useCache parameter is not read; the PUT always goes to the network through the
            // retry policy.
            var response = await HttpInvoker(async () =>
            {
                var request = new HttpRequestMessage(HttpMethod.Put, uri);
                request.Content = await Task.Run(() => new StringContent(JsonConvert.SerializeObject(data))).ConfigureAwait(false);

                var authToken = await TryGetAuthTokenOrRefreshAsync();
                if (!string.IsNullOrEmpty(authToken))
                {
                    request.Headers.Add("Authorization", authToken);
                }

                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                return await _httpClient.SendAsync(request);
            });

            // A 403 is recorded as "Forbidden" in App._notificationServiceResponse before
            // HandleResponseAsync throws for it.
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                App._notificationServiceResponse = response.StatusCode.ToString();
            }

            await HandleResponseAsync(response, uri);

            // Only 200 and 204 count as success; another 2xx status such as 201 passes
            // HandleResponseAsync but returns false.
            return (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NoContent);
        }

        public Task<TResult> GetAsyncForWebChannel<TResult>(string uri, bool useCache = true)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }

        public void SwitchApiKey(IEnvironmentSettings environment)
        {
            // The existing header is removed first because Add on a header that is already present
            // appends a second value instead of replacing it.
            if (_httpClient.DefaultRequestHeaders.Contains("x-api-key"))
            {
                _httpClient.DefaultRequestHeaders.Remove("x-api-key");
            }
            _httpClient.DefaultRequestHeaders.Add("x-api-key", environment.APIKeyHeaderValue);
        }
    }
}
