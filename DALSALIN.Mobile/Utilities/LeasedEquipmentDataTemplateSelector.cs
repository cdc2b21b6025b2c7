/*
 * Chooses an item template per installation. ELECTRIC and GAS installations get
 * GasElectricTemplate, and every other type gets LeasedServiceTemplate; both templates must be
 * assigned from outside.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Utilities
{
    public class LeasedEquipmentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GasElectricTemplate { get; set; }

        public DataTemplate LeasedServiceTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not an InstallationWrapper becomes null here, and the next line then
            // throws.
            var itemAsInstallation = item as InstallationWrapper;
            if (itemAsInstallation.InstallationType == InstallationType.ELECTRIC || itemAsInstallation.InstallationType == InstallationType.GAS)
            {
                return GasElectricTemplate;
            }
            else
                return LeasedServiceTemplate;
        }
    }
}
