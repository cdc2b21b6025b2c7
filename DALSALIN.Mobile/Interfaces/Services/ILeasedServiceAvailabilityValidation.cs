using System.Collections.Generic;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Interfaces.Services
{
    /// <summary>
    /// Validation methods for leased services related validation
    /// </summary>
    public interface ILeasedServiceAvailabilityValidation
    {
        /// <summary>
        /// Will return list of installation where IsLeased is true and have InCustomerName name
        /// </summary>
        /// <param name="installations"></param>
        /// <param name="contractAccountId"></param>
        /// <returns>Will return empty list if no installation found or return list of installation</returns>
        List<Installation> GetInstallationOfLeasedAndInCustomerName(List<Installation> installations, string contractAccountId);

        /// <summary>
        /// This method determines whether the flow should be cancel and navigate to the no balance page
        /// Will do validation based on each installation found in the account
        /// </summary>
        /// <param name="installations"></param>
        /// <returns>true if active leased installation is found, false if not</returns>
        bool CanStopFlowNavigateToNoBalancePage(List<Installation> installations);
    }
}
