// Stands in for the utility's servers (data seeded from stubs/Backend/data/*.json): the data the
// server answers from, loaded into memory when it starts. Tests change it here while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Backend
{
    public static class Store
    {
        /// <summary>The app-support JSON served at /general-information.json, read on every request.</summary>
        public static AppSupport AppSupport { get; set; }

        /// <summary>Sitecore stored queries: item id in the URL → the TemplateNames it returns.</summary>
        public static Dictionary<string, List<string>> SitecoreQueries { get; set; }

        /// <summary>Sitecore content items, flat, as the item service returns them.</summary>
        public static List<JsonObject> SitecoreItems { get; set; }

        /// <summary>Outage events (the micro API's outage/event), as the app's Models/OutageEvents.</summary>
        public static JsonObject OutageEvents { get; set; }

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
            OutageEvents = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "outages.json"))).AsObject();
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
