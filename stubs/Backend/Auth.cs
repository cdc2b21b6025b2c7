// Stands in for the utility's sign-in service (micro API authentication/...): checks the seeded username and
// password, issues a signed JWT carrying the customer's business partner id as "custom:bp", and refreshes it.
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>How long an access token lasts (expiresIn); tests shorten it.</summary>
        public static TimeSpan TokenLifetime { get; set; }

        /// <summary>Refresh tokens handed out, to the username they refresh.</summary>
        public static Dictionary<string, string> Sessions { get; } = new Dictionary<string, string>();
    }

    public static class Auth
    {
        private static SymmetricSecurityKey Key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));

        /// <summary>Signs tokens with a new key: those of an earlier start of the servers no longer sign anyone in, like their sessions.</summary>
        public static void NewKey() => Key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));

        private static readonly JwtSecurityTokenHandler Tokens = new JwtSecurityTokenHandler { MapInboundClaims = false };

        /// <summary>The customer whose access token the request carries in Authorization (raw, no "Bearer"), or null.</summary>
        public static Customer Customer(HttpRequest request)
        {
            try
            {
                var token = request.Headers.Authorization.ToString();
                var principal = Tokens.ValidateToken(token, new TokenValidationParameters
                {
                    IssuerSigningKey = Key,
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ClockSkew = TimeSpan.Zero,
                }, out _);
                var bp = principal.FindFirst("custom:bp")?.Value;
                return Store.Customers.Find(c => c.BpId == bp);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A non-2xx answer with the body the app reads as its ErrorResponse.</summary>
        public static IResult Error(int status, string message, int? code = null) =>
            Results.Json(new { code = code ?? status, message }, statusCode: status);

        public static IResult NotSignedIn() => Error(401, "Your session has expired. Please sign in again.");

        private static object Answer(Customer customer, string refreshToken) => new
        {
            jwtAccessToken = Tokens.WriteToken(Tokens.CreateJwtSecurityToken(
                subject: new ClaimsIdentity(new[] { new Claim("sub", customer.Username), new Claim("custom:bp", customer.BpId), new Claim("jti", Guid.NewGuid().ToString()) }),
                notBefore: DateTime.UtcNow.AddMinutes(-1),
                expires: DateTime.UtcNow.Add(Store.TokenLifetime),
                signingCredentials: new SigningCredentials(Key, SecurityAlgorithms.HmacSha256))),
            refreshToken,
            idToken = Guid.NewGuid().ToString("N"),
            expiresIn = (int)Store.TokenLifetime.TotalSeconds,
            requiresEmailVerification = customer.RequiresEmailVerification,
            requiresSecurityQuestion = false,
        };

        public static void Map(WebApplication app)
        {
            // AuthenticationService.MainSignIn / SimpleSignIn: AuthenticationRequest {Username, Password, Email}.
            app.MapPost("/micro/v1.0/authentication/signin", (Credentials request) =>
            {
                var customer = Store.CustomerByUsername(request?.Username);
                if (customer == null || customer.Password != request.Password)
                    return Error(401, "The username and/or password you entered does not match our records.");
                var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                Store.Sessions[refreshToken] = customer.Username;
                return Results.Json(Answer(customer, refreshToken));
            });

            // AuthenticationService.RefreshAuthToken: the refresh token comes in Authorization, no body.
            app.MapPost("/micro/v1.0/authentication/token", (HttpRequest request) =>
            {
                var refreshToken = request.Headers.Authorization.ToString();
                var customer = Store.Sessions.TryGetValue(refreshToken, out var username) ? Store.CustomerByUsername(username) : null;
                return customer == null ? Error(401, "The session can't be refreshed. Please sign in again.") : Results.Json(Answer(customer, refreshToken));
            });

            // AuthenticationService.StartEmailVerification: {Email}; sends (here: records) a verification link. Empty body on success.
            app.MapPost("/micro/v1.0/authentication/start-email-verification", (HttpRequest request, Credentials body) =>
            {
                var customer = Customer(request);
                if (customer == null) return NotSignedIn();
                if (string.IsNullOrWhiteSpace(body?.Email)) return Error(400, "An email address is required.");
                customer.VerificationSentTo = body.Email.Trim();
                return Results.Ok();
            });
        }
    }

    /// <summary>The app's AuthenticationRequest.</summary>
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
    }
}
