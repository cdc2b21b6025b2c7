/*
 * Sets up the security-question step of account creation, with four answer entries and four
 * question pickers. The constructor binds the page to the view model from App.Locator and hands it
 * the incoming account info and destination page. Input behaviors are attached in OnAppearing and
 * removed in OnDisappearing, so they are active only while the page is shown.
 */
using System;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountIdentityPage : BaseContentPage
    {
        /// <summary>
        /// Holds the view model taken from App.Locator and set as the binding context.
        /// </summary>
        private CreateAccountIdentityVM createAccountIdentityVM;

        public CreateAccountIdentityPage(CreateAccountInfo accountInfo)
        {
            // Any setup failure is logged to telemetry and swallowed, so the page can still open
            // without its binding context or account info.
            try
            {
                InitializeComponent();
                CurrentNavIcon = Enums.NavigationBarIconType.CreateAccount;
                createAccountIdentityVM = App.Locator.CreateAccountIdentityVM;
                BindingContext = createAccountIdentityVM;
                App.Locator.CreateAccountIdentityVM.AccountInfo = accountInfo;
                // The destination page is read from the passed account info, so accountInfo must
                // be non-null; a null would throw and be logged by the catch below.
                this.createAccountIdentityVM.DestinationPage = accountInfo.DestinationNavigationPage;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), ".ctor");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each entry gets its validation behavior and completed behavior together, but only
            // when it has none, so a repeated OnAppearing never adds the same pair twice.
            if(this.txtSecurityAnswer.Behaviors.Count == 0)
            {
                this.txtSecurityAnswer.Behaviors.Add(txtSecurityAnswerBehavior);
                this.txtSecurityAnswer.Behaviors.Add(txtSecurityQuestionAnswerCompletedBehavior);
            }

            if(this.txtSecurityAnswerTwo.Behaviors.Count == 0)
            {
                this.txtSecurityAnswerTwo.Behaviors.Add(txtSecurityAnswerTwoBehavior);
                this.txtSecurityAnswerTwo.Behaviors.Add(txtSecurityQuestionAnswerTwoCompletedBehavior);
            }

            if(this.txtSecurityAnswerThree.Behaviors.Count == 0)
            {
                this.txtSecurityAnswerThree.Behaviors.Add(txtSecurityAnswerThreeBehavior);
                this.txtSecurityAnswerThree.Behaviors.Add(txtSecurityQuestionAnswerThreeCompletedBehavior);
            }

            if(this.txtSecurityAnswerFour.Behaviors.Count == 0)
            {
                this.txtSecurityAnswerFour.Behaviors.Add(txtSecurityAnswerFourBehavior);
                this.txtSecurityAnswerFour.Behaviors.Add(txtSecurityQuestionAnswerFourCompletedBehavior);
            }

            // Only the first picker's count is checked; all four pickers are treated as one group
            // and get their behaviors together.
            if(this.pickSecurityQuestion.Behaviors.Count == 0)
            {
                this.pickSecurityQuestion.Behaviors.Add(pickSecurityQuestionBehvaior);
                this.pickSecurityQuestionTwo.Behaviors.Add(pickSecurityQuestionTwoBehvaior);
                this.pickSecurityQuestionThree.Behaviors.Add(pickSecurityQuestionThreeBehvaior);
                this.pickSecurityQuestionFour.Behaviors.Add(pickSecurityQuestionFourBehvaior);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing every list here leaves each count at zero, which lets the next OnAppearing
            // attach the behaviors again.
            this.txtSecurityAnswer.Behaviors.Clear();
            this.txtSecurityAnswerTwo.Behaviors.Clear();
            this.txtSecurityAnswerThree.Behaviors.Clear();
            this.txtSecurityAnswerFour.Behaviors.Clear();

            this.pickSecurityQuestion.Behaviors.Clear();
            this.pickSecurityQuestionTwo.Behaviors.Clear();
            this.pickSecurityQuestionThree.Behaviors.Clear();
            this.pickSecurityQuestionFour.Behaviors.Clear();
        }
    }
}
