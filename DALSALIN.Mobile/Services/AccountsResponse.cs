using System.Collections.Generic;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class AccountsResponse
    {
        public List<AccountInfo> Accounts { get; set; }

        /// <summary>
        /// Number of accounts the service returned.
        /// </summary>
        public int? Notification { get; set; }
    }
}
