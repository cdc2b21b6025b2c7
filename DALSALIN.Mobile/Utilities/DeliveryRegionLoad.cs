/*
 * Builds a new list of the localized delivery region names from AppResources, in a fixed order, on
 * each call.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.Utilities
{
   public static class DeliveryRegionLoad
    {
        public  static List<string> LoadDeliveryRegionTypes()
        {
            var tempList = new List<string>() { AppResources.UnitedStates, AppResources.PMBox, AppResources.PMB, AppResources.Foreign,AppResources.Military,AppResources.GeneralDelivery };
            return tempList;
        }
    }
}
