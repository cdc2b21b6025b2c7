/*
 * Shows a phone-number outage report page bound to a view model taken from App.Locator. Each
 * constructor resets that view model, makes it the page's binding context and then hands it the
 * chosen item: a usage point mapping or legacy address data. Focus handlers switch whether the
 * phone number switch takes touches.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPhoneNumberOutagePage : BaseContentPage
    {
        private ReportOutagePhoneNumberViewModel reportOutagePhoneNumberViewModel;

        public ReportPhoneNumberOutagePage(AccountNumberUsagePointMapper ActivitySelectedItem)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.Outage;
            reportOutagePhoneNumberViewModel = App.Locator.ReportOutagePhoneNumberViewModel;
            // ResetPage runs before the selection is assigned on the last line.
            reportOutagePhoneNumberViewModel.ResetPage();
            BindingContext = reportOutagePhoneNumberViewModel;
            reportOutagePhoneNumberViewModel.SelectedUsagePoint = ActivitySelectedItem;
        }

        public ReportPhoneNumberOutagePage(LegacyVerifyAddressInfo VerifyActivitySelectedItem)
        {
            InitializeComponent();
            reportOutagePhoneNumberViewModel = App.Locator.ReportOutagePhoneNumberViewModel;
            reportOutagePhoneNumberViewModel.ResetPage();
            BindingContext = reportOutagePhoneNumberViewModel;
            // This constructor fills VerifyAddressData rather than SelectedUsagePoint.
            reportOutagePhoneNumberViewModel.VerifyAddressData = VerifyActivitySelectedItem;
        }

        void Handle_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            this.switchPhoneNumber.InputTransparent = false;
        }

        void Handle_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // While the control wired to this handler has focus, touches on the switch pass
            // through to what lies beneath; Handle_Unfocused turns the switch back on.
            this.switchPhoneNumber.InputTransparent = true;
        }
    }
}
