/*
 * Result of saving a draft: a success flag plus the draft's application id and its premise id,
 * which is kept as a string here.
 */
using Newtonsoft.Json;
using System;

namespace DALSALIN.Mobile.Models
{
    public class ApplicationDraftSavedResponse
    {
        public bool IsSaveSuccessful { get; set; }
        public string ApplicationId { get; set; }
        public string PremiseId { get; set; }
    }
}
