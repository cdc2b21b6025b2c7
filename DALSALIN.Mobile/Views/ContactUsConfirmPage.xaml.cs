/*
 * Shows a confirmation page for a contact message: it takes the view model from App.Locator, sets
 * its message text, binds to it and blocks back navigation.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsConfirmPage : BaseContentPage
    {
        public ContactUsConfirmViewModel ContactUsConfirmVM { get; set; }
        public ContactUsConfirmPage(string message)
        {
            InitializeComponent();
            ContactUsConfirmVM = App.Locator.ContactUsConfirmViewModel;
            ContactUsConfirmVM.MessageText = message;
            this.BindingContext = ContactUsConfirmVM;
            CurrentNavIcon = NavigationBarIconType.None;
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so it never pops this page.
            return true;
        }

        protected async override void OnAppearing()
        {
        }
    }
   
}
