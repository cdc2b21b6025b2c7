using System.Collections.Generic;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Interfaces.Services
{
    /// <summary>
    /// All of the logic related to determine whether the user needs to go to into light page or not
    /// </summary>
    public interface IIntoLightPageValidation
    {
        /// <summary>
        /// This method determines whether the flow should be cancel and navigate to the into light page
        /// Will do validation based on each installation found in the account
        /// </summary>
        /// <param name="installations"></param>
        /// <returns>true if active null installation is found, false if not</returns>
        bool CanStopFlowNavigateToIntoLightPage(List<Installation> installations);
    }
}
