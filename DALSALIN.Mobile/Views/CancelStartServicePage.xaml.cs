/*
 * Shows a confirmation page for cancelling a pending start-service request, filling the view model
 * from the selected premises' address and account number.
 */
using System;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Enums;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelStartServicePage : BaseContentPage
    {
        private CancelStartServiceViewModal cancelStartServiceViewModal;

        public CancelStartServicePage(ManagePremises managePremises)
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                cancelStartServiceViewModal = App.Locator.CancelStartServiceViewModal;
                BindingContext = cancelStartServiceViewModal;
                // The address is appended directly after the colon, with no space added.
                cancelStartServiceViewModal.Address = "You are choosing to cancel your request to start service at:" + managePremises.ServiceAddress;
                cancelStartServiceViewModal.AccountNumber = managePremises.AccountNumber;
            }
            catch (Exception e)
            {
                // Any exception, including one from a null managePremises, is logged and
                // swallowed, so later assignments are skipped but the page is still constructed.
                App.Telemetry.Error(e, GetType(), ".ctor");
            }
        }
    }
}
