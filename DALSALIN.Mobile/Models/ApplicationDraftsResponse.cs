/*
 * Deserialization target: its savedApplications JSON array becomes the draft list that
 * FetchApplicationsAsync sorts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Models
{
    public class ApplicationDraftsResponse
    {
        [JsonProperty("savedApplications")]
        public List<ApplicationDraft> SavedApplications { get; set; }
    }
}
