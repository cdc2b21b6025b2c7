/*
 * Filters installations for the stop flow's leased-service steps. One method collects leased
 * installations, and the other records installations that still owe a lease amount.
 */
using DALSALIN.Mobile.Interfaces.Services;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Validation
{
    public class LeasedServiceAvailabilityValidation : ILeasedServiceAvailabilityValidation
    {
        List<Installation> installationsInOwnersName;
        /// <summary>
        /// A static list shared by all instances, replaced on every
        /// CanStopFlowNavigateToNoBalancePage call, so it reflects only the latest call.
        /// </summary>
        public static List<Installation> InstallationWithLeaseAmount;

        public LeasedServiceAvailabilityValidation()
        {

        }

        /// <summary>
        /// Keeps installations whose Lease text is not null or empty. The result is also kept in
        /// the instance field, and each call replaces it.
        /// </summary>
        public List<Installation> GetInstallationOfLeasedAndInCustomerName(List<Installation> installations, string contractAccountId)
        {
            installationsInOwnersName = new List<Installation>();

            //Collect the installations that are leased
            foreach (var installation in installations)
            {
                if (!string.IsNullOrEmpty(installation.Lease))
                {
                    installationsInOwnersName.Add(installation);
                }
            }

            return installationsInOwnersName;
        }

        /// <summary>
        /// Scans the whole list without stopping early, so every installation with a positive
        /// LeaseAmount is kept. For example, amounts 0, 12.5 and 3 store two installations and
        /// return true; all zeros return false.
        /// </summary>
        public bool CanStopFlowNavigateToNoBalancePage(List<Installation> installations)
        {
            InstallationWithLeaseAmount = new List<Installation>();
            var CanStopFlowNavigateToNoBalancePage = false;
            foreach (var installation in installations)
            {
                if (installation.LeaseAmount > 0)
                {
                    InstallationWithLeaseAmount.Add(installation);
                    CanStopFlowNavigateToNoBalancePage = true;
                }
            }
            return CanStopFlowNavigateToNoBalancePage;
        }
    }
}
