/*
 * Shows an outage confirmation page for one address: the constructor takes the view model from the
 * app-wide locator, makes it the binding context, then passes the address to the locator's view
 * model.
 */
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationOutagePage : BaseContentPage
    {
        ConfirmationOutageViewModel confirmationOutageViewModel;
        public ConfirmationOutagePage(string completeaddress)
        {
            InitializeComponent();
            // Marks the outage icon as the current one in the navigation bar.
            this.CurrentNavIcon = NavigationBarIconType.Outage;
            confirmationOutageViewModel = App.Locator.ConfirmationOutageViewModel;
            this.BindingContext = confirmationOutageViewModel;
            // Runs after the binding context is set, so the address is assigned to the view model
            // the page is already bound to.
            App.Locator.ConfirmationOutageViewModel.CompleteAddress = completeaddress;
        }
    }
}
