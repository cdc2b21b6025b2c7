/*
 * Declares the four environment kinds and a read-only contract exposing, per environment, its base
 * URLs, support endpoint, API key header value and per-platform App Center keys.
 */
using System;

namespace DALSALIN.Mobile.Services.ApiEnvironment
{
    public enum EnvironmentType
    {
        Dev,
        Qa,
        Prod,
        Local
    }
    public interface IEnvironmentSettings
    {
        EnvironmentType Type { get; }
        string BaseUrl { get; }
        string LegacyAPIsBaseUrl { get; }
        string MicroAPIsBaseUrl { get; }
        string AppSupportEndPoint { get; }
        string APIKeyHeaderValue { get; }
        string AndroidAppCenterKey { get; }
        string IOSAppCenterKey { get; }

    }
}
