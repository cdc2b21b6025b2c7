using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class CleanMoveInResponse
    {
        public string contractAccountId { get; set; }

        /// <summary>
        /// Deposit amount due for each new contract, keyed by contract id.
        /// </summary>
        public Dictionary<string, string> depositsByContractId { get; set; }

        /// <summary>
        /// Set by the app, not the service: the message about follow-up updates that failed.
        /// </summary>
        public string formattedMsg { get; set; }
    }
}
