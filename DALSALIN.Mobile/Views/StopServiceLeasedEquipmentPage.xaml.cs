/*
 * Sets up the page after loading its XAML: marks the account icon in the navigation bar, binds to
 * the view model held by App.Locator, and has it initialize its values.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceLeasedEquipmentPage : BaseContentPage
    {
        #region page declaration
        StopServiceLeasedEquipmentViewModel stopServiceLeasedEquipmentViewModel;
        public StopServiceLeasedEquipmentPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            stopServiceLeasedEquipmentViewModel = App.Locator.stopServiceLeasedEquipmentViewModel;
            this.BindingContext = stopServiceLeasedEquipmentViewModel;
            // Runs last, so the view model is already this page's binding context when it sets its
            // starting values.
            this.stopServiceLeasedEquipmentViewModel.OnLoadInitializePageValues();
        }
        #endregion
    }
}
