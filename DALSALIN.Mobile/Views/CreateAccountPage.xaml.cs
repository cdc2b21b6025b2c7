/*
 * Sets up the account-creation screen. Each constructor loads the XAML, sets the navigation icon,
 * takes CreateAccountViewModel from App.Locator, resets it and makes it the binding context.
 * Pressing Completed on the name entry moves focus to the account number entry. The two
 * text-changed behaviors are attached in OnAppearing and cleared in OnDisappearing, so they are
 * active only while the page is shown.
 */
using System;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountPage : BaseContentPage
    {
        #region Private Fields

        private CreateAccountViewModel createAccountViewModel;

        #endregion Private Fields

        #region Public Constructors

        public CreateAccountPage()
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.CreateAccount;
                createAccountViewModel = App.Locator.CreateAccountViewModel;
                // ResetPage runs before the view model becomes the binding context, so the
                // bindings first read its values after the reset.
                createAccountViewModel.ResetPage();
                BindingContext = createAccountViewModel;

                nameEntry.Completed += (s, e) =>
                {
                    nameEntry.Unfocus();                    
                    accountNumberEntry.Focus();                    
                };

            }
            catch (Exception ex)
            {
                // A failure during setup is rethrown as ExceptionBase with the page name; the
                // original exception is put into the message text, not passed as an inner
                // exception.
                throw new ExceptionBase(string.Format("Exception while loading {0} and exception details are: {1}", nameof(CreateAccountPage), ex));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //This check is necessary to avoid adding behaviors multiple times
            //as OnAppearing can be called multiple times when user goes back from next page
            if (nameEntry.Behaviors.Count == 0)
            {
                nameEntry.Behaviors.Add(textChangedBehaviorOfName);
                accountNumberEntry.Behaviors.Add(textChangedBehaviorOfAccountNumber);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This pairs with the Count check in OnAppearing: once the page is left, both entries
            // have no behaviors, so returning to it attaches them again.
            RemoveBehaviours();
        }

        /// <summary>
        /// Clears every behavior on both entries, not only the two added in OnAppearing.
        /// </summary>
        private void RemoveBehaviours()
        {
            //Remove all behaviors
            this.nameEntry.Behaviors.Clear();
            this.accountNumberEntry.Behaviors.Clear();
        }

        /// <summary>
        /// Repeats the parameterless constructor's setup without its try/catch, then stores
        /// destinationPage. With the default, DestinationPage becomes null.
        /// </summary>
        public CreateAccountPage(string destinationPage = null)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.CreateAccount;
            createAccountViewModel = App.Locator.CreateAccountViewModel;
            createAccountViewModel.ResetPage();
            BindingContext = createAccountViewModel;

            nameEntry.Completed += (s, e) =>
            {
                nameEntry.Unfocus();
                accountNumberEntry.Focus();
            };
            // Set after ResetPage, so the reset cannot overwrite it.
            createAccountViewModel.DestinationPage = destinationPage;
        }


        #endregion Public Constructors
    }
}
