/*
 * Micro API reply carrying the customer's list of accounts.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Models.Account;

namespace DALSALIN.Mobile.Services
{
    public class AccountMicroResponse
    {
        public List<AccountInfoMicro> accounts { get; set; }
    }
}
