// Stands in for the utility's servers (data seeded from stubs/Backend/data/*.json): one program
// serving, on https://localhost:5443 only, the endpoints the app calls.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Server.Create(args).Run();
        }
    }

    /// <summary>
    /// Builds the server. Tests start it in-process: <c>var app = Server.Create(new string[0]); await app.StartAsync();</c>
    /// then <c>await app.StopAsync()</c>. Its data lives in <see cref="Store"/>.
    /// </summary>
    public static class Server
    {
        public const string Url = "https://localhost:5443";
        public const int Port = 5443;

        public static WebApplication Create(string[] args)
        {
            // The data and certs folders are copied beside the assembly, so the content root is found the
            // same way from `dotnet run --project stubs/Backend` and from a test that references this project.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
            });
            var root = builder.Environment.ContentRootPath;
            var certificate = X509Certificate2.CreateFromPemFile(
                Path.Combine(root, "certs", "localhost.pem"),
                Path.Combine(root, "certs", "localhost.key"));
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.ListenLocalhost(Port, listen => listen.UseHttps(certificate)));

            Store.Load(Path.Combine(root, "data"));

            var app = builder.Build();

            // App-support JSON (GeneralInformationService.GetAppSupport via env.AppSupportEndPoint):
            // read from Store on every request, so a test can change it while the server runs.
            app.MapGet("/general-information.json", () => Results.Json(Store.AppSupport));

            // Sitecore item service stored query (SitecoreRestService: SitecoreBaseEndpoint + "api/ssc/item/{id}/query?pagesize=100").
            // Answers {"Results":[...]} with the items whose TemplateName the stored query selects.
            app.MapGet("/sitecore/api/ssc/item/{id}/query", (string id, int? pagesize, int? page) =>
            {
                var templates = Store.SitecoreQueries
                    .FirstOrDefault(query => string.Equals(query.Key.Trim('{', '}'), id.Trim('{', '}'), StringComparison.OrdinalIgnoreCase))
                    .Value;
                if (templates == null)
                {
                    return Results.NotFound();
                }

                var size = pagesize > 0 ? pagesize.Value : 10;
                var items = Store.SitecoreItems
                    .Where(item => templates.Contains((string)item["TemplateName"]))
                    .Skip(size * Math.Max(page ?? 0, 0))
                    .Take(size)
                    .Select(item => item.DeepClone());
                return Results.Json(new JsonObject { ["Results"] = new JsonArray(items.ToArray()) });
            });

            // Micro API health ping (GeneralInformationService.PingMicroserviceHealthCheck): only the status and time are read.
            app.MapGet("/micro/v1.0/inbound/ping", () => Results.Ok());

            Auth.Map(app);
            AccountApi.Map(app);
            ProfileApi.Map(app);
            BillingApi.Map(app);
            NotificationApi.Map(app);
            WebsiteApi.Map(app);
            GuestSessionApi.Map(app);
            PaymentApi.Map(app);
            BillSettingsApi.Map(app);
            ArrangementApi.Map(app);
            PremisesApi.Map(app);
            OutageApi.Map(app);

            return app;
        }
    }
}
