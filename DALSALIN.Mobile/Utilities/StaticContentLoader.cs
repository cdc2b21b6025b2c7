/*
 * Builds the fixed option lists for pickers: localized phone number types, and relationship labels
 * with their matching values.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.Utilities
{
    public static class StaticContentLoader
    {
        /// <summary>
        /// Returns a new list on each call, so callers can change it freely; the labels come from
        /// the current localized resources.
        /// </summary>
        public static List<string> LoadPhoneNumberTypes()
        {
            List<string> lstPersonalOrganization = new List<string>()
            {
                AppResources.Home,
                AppResources.CellText,
                AppResources.Work
            };

            return lstPersonalOrganization;
        }
        /// <summary>
        /// The labels are fixed English text and line up by index with RelationshipValue, so index
        /// 2 maps "Property Manager" to "propertyManager". Both lists must keep the same order and
        /// length.
        /// </summary>
        public static List<string> LoadRelationship()
        {
            List<string> lstRelationship = new List<string>()
            {
                "Spouse",
                "Roommate",
                "Property Manager",
                "Other Authorized Person"
            };

            return lstRelationship;
        }

        public static List<string> RelationshipValue()
        {
            List<string> lstValue = new List<string>()
            {
                "spouse",
                "roommate",
                "propertyManager",
                "other"
            };

            return lstValue;
        }
    }
}
