// Stands in for the utility's session service (micro API authentication/session/{os}/{version}): a session id for
// a guest's transaction (outage report, guest payment). The server remembers each id it issued with the OS and
// app version it was asked for, so it can check the transaction id the app derives from it
// (Helper.GenerateTransactionID: Base64(SHA256(UTF8("{sessionId}|{os}|{version})))).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Guest session ids issued, to the OS and app version they were issued for.</summary>
        public static Dictionary<string, GuestSession> GuestSessions { get; } = new Dictionary<string, GuestSession>();
    }

    public class GuestSession
    {
        public string Os { get; set; }
        public string Version { get; set; }
    }

    public static class GuestSessionApi
    {
        public static void Map(WebApplication app)
        {
            // AuthenticationService.GetSession: os is "IOS" or "Android", version the app's major version. The app's SessionIdResponse.
            app.MapGet("/micro/v1.0/authentication/session/{os}/{version}", (string os, string version) =>
            {
                if ((os != "IOS" && os != "Android") || !int.TryParse(version, out _))
                    return Auth.Error(400, "Unknown app platform or version.");
                var sessionId = Guid.NewGuid().ToString();
                lock (Store.GuestSessions) Store.GuestSessions[sessionId] = new GuestSession { Os = os, Version = version };
                return Results.Json(new { sessionId });
            });
        }

        /// <summary>Whether the session id was issued here and the transaction id is the one the app derives from it.</summary>
        public static bool IsValid(string sessionId, string transactionId)
        {
            GuestSession session;
            lock (Store.GuestSessions)
                if (sessionId == null || !Store.GuestSessions.TryGetValue(sessionId, out session)) return false;
            var expected = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes($"{sessionId}|{session.Os}|{session.Version}")));
            return transactionId == expected;
        }
    }
}
