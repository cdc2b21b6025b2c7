/*
 * Holds a raw response body and an optional parsed ErrorResponse. Message is the parsed message
 * when there is one; otherwise it is the raw content, so a null ErrorResponse.Message also falls
 * back to the content.
 */
using System;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.Exceptions
{
    public class ServiceAuthenticationException : Exception
    {
        public ServiceAuthenticationException(string content, ErrorResponse errorResponse = null)
            : base(errorResponse?.Message ?? content)
        {
            Content = content;
            ErrorResponse = errorResponse;
        }

        public string Content { get; }

        public ErrorResponse ErrorResponse { get; }
    }
}
