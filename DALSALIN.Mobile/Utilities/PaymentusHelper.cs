using System.Collections.Generic;
using DALSALIN.Mobile.Interfaces;

namespace DALSALIN.Mobile.Utilities
{
    /// <summary>
    /// This class is used for the purpose of Paymentus checkout
    /// </summary>
    public class PaymentusHelper : IPaymentusHelper
    {
        /// <summary>
        /// This is used to get list of account numbers
        /// </summary>
        public List<string> GetContractAccountIds()
        {
            List<string> accounts = new List<string>();
            foreach (var item in AppSession.Accounts)
            {
                accounts.Add(item.AccountNumber);
            }
            return accounts;
        }

        /// <summary>
        /// For Authenticated User
        /// </summary>
        public string GenerateAuthenticatedUserRedirectURL(string baseURL, string sso, string actionName)
        {
            return baseURL + actionName + "?authToken=" + sso;
        }

        /// <summary>
        /// For Guest User
        /// </summary>
        public string GenerateGuestRedirectURL(string baseURL, string sso)
        {
            return baseURL + "?itok=" + sso;
        }
    }
}
