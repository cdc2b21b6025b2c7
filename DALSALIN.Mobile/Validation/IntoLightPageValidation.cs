/*
 * Decides whether the stop flow may show the street-light page: true once any installation has a
 * non-empty StreetLight value.
 */
using DALSALIN.Mobile.Interfaces.Services;
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Validation
{
    public class IntoLightPageValidation : IIntoLightPageValidation
    {
        public bool CanStopFlowNavigateToIntoLightPage(List<Installation> installations)
        {
            // Returns on the first match. An empty list gives false, and a null list throws when
            // enumerated.
            foreach (var installation in installations)
            {
                if (!string.IsNullOrEmpty(installation.StreetLight))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
