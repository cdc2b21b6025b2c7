using System.Collections.Generic;
using static DALSALIN.Mobile.Utilities.Constants.InteractionRecord;

namespace DALSALIN.Mobile.Models.Account
{
    /// <summary>
    /// What a view model tells Providers.InteractionRecord about a customer interaction. When CodeGroup
    /// is empty, the provider fills CodeGroup and Note from InteractionType and Tokens.
    /// </summary>
    public class AccountInteractionRecord
    {
        public InteractionType InteractionType { get; set; }
        public string CodeGroup { get; set; }
        public string Note { get; set; }
        public string Description { get; set; }
        public string PremiseId { get; set; }
        public string BusinessAgreementId { get; set; }
        public Dictionary<string, string> Tokens { get; set; }
    }
}
