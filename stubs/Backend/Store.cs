// Stands in for the utility's servers (data seeded from stubs/Backend/data/*.json): the data the
// server answers from, loaded into memory when it starts. Tests change it here while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>The app-support JSON served at /general-information.json, read on every request.</summary>
        public static AppSupport AppSupport { get; set; }

        /// <summary>Sitecore stored queries: item id in the URL → the TemplateNames it returns.</summary>
        public static Dictionary<string, List<string>> SitecoreQueries { get; set; }

        /// <summary>Sitecore content items, flat, as the item service returns them.</summary>
        public static List<JsonObject> SitecoreItems { get; set; }

        /// <summary>Puts back the seeded data from the data folder beside the assembly.</summary>
        public static void Load()
        {
            Load(Path.Combine(AppContext.BaseDirectory, "data"));
        }

        /// <summary>Loads everything from the data folder; Server.Create calls it, so change the data after Create.</summary>
        public static void Load(string dataFolder)
        {
            AppSupport = JsonSerializer.Deserialize<AppSupport>(File.ReadAllText(Path.Combine(dataFolder, "general-information.json")));
            var sitecore = JsonSerializer.Deserialize<SitecoreData>(File.ReadAllText(Path.Combine(dataFolder, "sitecore.json")));
            SitecoreQueries = sitecore.Queries;
            SitecoreItems = sitecore.Items;
            LoadOutages(dataFolder);
            var customers = Read<CustomerData>(Path.Combine(dataFolder, "customers.json"));
            Customers = customers.Customers;
            Accounts = customers.Accounts;
            LoadProfile(Path.Combine(dataFolder, "profile.json"));
            LoadNotifications(dataFolder);
            LoadArrangements(Path.Combine(dataFolder, "arrangements.json"));
            LoadPremises(dataFolder);
            Sessions.Clear();
            PaymentTokens.Clear();
            DueDateChanges.Clear();
            Auth.NewKey();
            TokenLifetime = TimeSpan.FromHours(1);
        }

        /// <summary>
        /// Reads a seed file. Its dates (yyyy-MM-dd...) were written as of its "asOf" day: they are moved by as many
        /// days as lie between that day and today, so a bill due in five days is due in five days on any run.
        /// </summary>
        public static T Read<T>(string path)
        {
            var data = JsonNode.Parse(File.ReadAllText(path));
            var asOf = (string)data["asOf"];
            if (asOf != null) Shift(data, DateTime.Today - DateTime.Parse(asOf));
            return data.Deserialize<T>(Json);
        }

        private static void Shift(JsonNode node, TimeSpan by)
        {
            if (node is JsonArray list)
            {
                foreach (var element in list) if (element != null) Shift(element, by);
                return;
            }
            if (!(node is JsonObject item)) return;
            foreach (var entry in item.ToList())
            {
                if (entry.Value is JsonValue value && value.TryGetValue(out string text) && Date.IsMatch(text))
                    item[entry.Key] = DateTime.Parse(text).Add(by).ToString(text.Length > 10 ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-dd");
                else if (entry.Value != null) Shift(entry.Value, by);
            }
        }

        private static readonly Regex Date = new Regex(@"^\d{4}-\d{2}-\d{2}(T\d{2}:\d{2}(:\d{2})?)?$");

        /// <summary>How the seed files and the answers are written: camelCase names, read case-insensitively.</summary>
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private class CustomerData
        {
            public List<Customer> Customers { get; set; }
            public List<Account> Accounts { get; set; }
        }

        private class SitecoreData
        {
            public Dictionary<string, List<string>> Queries { get; set; }
            public List<JsonObject> Items { get; set; }
        }
    }

    /// <summary>The app's Services/DTO/AppSupportResponse, with its JSON names.</summary>
    public class AppSupport
    {
        [JsonPropertyName("minSupportedVersion")]
        public MinSupportedVersion MinSupportedVersion { get; set; }

        /// <summary>"true" or "false": the app parses it with bool.TryParse.</summary>
        [JsonPropertyName("redirectApp")]
        public string RedirectApp { get; set; }

        [JsonPropertyName("redirectMessage")]
        public string RedirectMessage { get; set; }

        [JsonPropertyName("redirectUrl")]
        public string RedirectUrl { get; set; }
    }

    public class MinSupportedVersion
    {
        [JsonPropertyName("android")]
        public string Android { get; set; }

        [JsonPropertyName("iOS")]
        public string IOS { get; set; }
    }
}
