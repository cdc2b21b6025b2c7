/*
 * Summary of a saved service application draft, mapped to JSON names, with display strings for
 * listing it. The resume and delete labels come from App.SitecoreContent, and the date and address
 * text are derived from LastUpdated and Address.
 */
using Newtonsoft.Json;
using DALSALIN.Mobile.Resx;
using System;

namespace DALSALIN.Mobile.Models
{
    public class ApplicationDraft
    {
        [JsonProperty("applicationId")]
        public string ApplicationId { get; set; }

        [JsonProperty("premiseId")]
        public long PremiseId { get; set; }

        [JsonProperty("lastUpdated")]
        public string LastUpdated { get; set; }

        /// <summary>
        /// A null address is left out when serializing.
        /// </summary>
        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public ServiceAddress Address { get; set; }

        public string ResumeApplicationString => App.SitecoreContent?.PartialStartServiceApplicationItem.ResumeText;

        public string DeleteApplicationString => App.SitecoreContent?.PartialStartServiceApplicationItem.DeleteText;

        public string LastUpdatedFormatedString
        {
            get
            {
                // If LastUpdated cannot be parsed, TryParse leaves the default DateTime, so the
                // text shows the minimum date instead of failing.
                DateTime.TryParse(LastUpdated, out var lastUpdatedDate);
                return lastUpdatedDate.ToString("MM/dd/yyyy");
            }
        }
        public string AddressString
        {
            get
            {
                if (Address != null)
                {
                    // Address is trimmed directly, while Address2 is null-conditional; a null
                    // Address2 leaves an empty gap between two spaces.
                    return $"{Address.Address.Trim()} {Address.Address2?.Trim()} {Address.City} {Address.PostalCode}";
                }

                return string.Empty;
            }
        }
    }
}
