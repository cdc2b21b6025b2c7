/*
 * Declares building payment redirect URLs from a base URL and an sso value, with the signed-in
 * form adding an action name.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IPaymentusHelper
    {
        List<string> GetContractAccountIds();
        string GenerateAuthenticatedUserRedirectURL(string baseURL, string sso, string actionName);
        string GenerateGuestRedirectURL(string baseURL, string sso);
    }
}
