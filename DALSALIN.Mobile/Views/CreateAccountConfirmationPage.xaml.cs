/*
 * Shows a confirmation page after account creation by taking the view model from App.Locator,
 * setting its congratulations message from the formatted name, and binding the page to it. The
 * back button is hidden and the back press is ignored, so the user cannot return to the previous
 * page.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountConfirmationPage : BaseContentPage
    {
        public CreateAccountConfirmationPage(string fullName)
        {
            InitializeComponent();
            CreateAccountConfirmationVM createAccountConformationVM = App.Locator.CreateAccountConfirmationVM;            
            createAccountConformationVM.ConfirmationMessageWithFirstName = $"{AppResources.CongratulationsText}, {App.Locator.Helper.GetFormattedFullName(fullName)}!";
            BindingContext = createAccountConformationVM;
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does
            // nothing here.
            return true;
        }

        /// <summary>
        /// Uses NameAsPerBill for the message and also passes the destination page on to the view
        /// model.
        /// </summary>
        public CreateAccountConfirmationPage(CreateAccountInfo fullName)
        {
            InitializeComponent();
            CreateAccountConfirmationVM createAccountConformationVM = App.Locator.CreateAccountConfirmationVM;
            createAccountConformationVM.ConfirmationMessageWithFirstName = $"{AppResources.CongratulationsText}, {App.Locator.Helper.GetFormattedFullName(fullName.NameAsPerBill)}!";
            BindingContext = createAccountConformationVM;
            createAccountConformationVM.DestinationPage = fullName.DestinationNavigationPage;
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
