using System.Net;
using System.Net.Http;

namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// Thrown by RequestProviderForMicroServices when the server answers with a non-success status.
    /// </summary>
    public class HttpRequestExceptionEx : HttpRequestException
    {
        public HttpRequestExceptionEx(HttpStatusCode httpCode, ErrorResponse errorDetails, string content)
            : base(errorDetails?.Message ?? content)
        {
            HttpCode = httpCode;
            ErrorDetails = errorDetails;
            Content = content;
        }

        public HttpStatusCode HttpCode { get; }

        public ErrorResponse ErrorDetails { get; }

        public string Content { get; }
    }
}
