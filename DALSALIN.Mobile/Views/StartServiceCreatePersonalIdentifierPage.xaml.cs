/*
 * Lets the user enter a personal identifier. The constructor takes the view model from
 * App.Locator, makes it the binding context and binds CanHideOrDisableBackButton to the view
 * model's CanHideBackButton. While that value is true, the back press is swallowed. Each time the
 * page appears, the view model's load runs first and the entry's behavior is attached afterwards.
 * The behavior is removed again when the page disappears.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StartServiceCreatePersonalIdentifierPage : BaseContentPage
	{
        #region Private Instance Fields

        private StartServiceCreatePersonalIdentifierViewModel startServiceCreatePersonalIdentifierViewModel;

        #endregion

        public bool CanHideOrDisableBackButton
        {
            get { return (bool)GetValue(CanHideOrDisableBackButtonProperty); }
            set { SetValue(CanHideOrDisableBackButtonProperty, value); }
        }

        public StartServiceCreatePersonalIdentifierPage ()
		{
			InitializeComponent ();
            CurrentNavIcon = NavigationBarIconType.MyAccount;

            startServiceCreatePersonalIdentifierViewModel = App.Locator.StartServiceCreatePersonalIdentifierViewModel;
            BindingContext = startServiceCreatePersonalIdentifierViewModel;

            // The binding follows BindingContext, which is set just above. Because of that, this
            // page property tracks the view model's CanHideBackButton value.
            this.SetBinding(StartServiceCreatePersonalIdentifierPage.CanHideOrDisableBackButtonProperty, new Binding("CanHideBackButton"));
        }

        /// <summary>
        /// A true value removes the navigation bar back button; a false value leaves it as it is
        /// and does not restore it. Any exception is logged to telemetry rather than rethrown. One
        /// example is a null newValue failing the bool cast.
        /// </summary>
        private static void OnBackButtonVisibilityUpdate(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                if ((bool)newValue == true)
                {
                    if (bindable as StartServiceCreatePersonalIdentifierPage is StartServiceCreatePersonalIdentifierPage page)
                    {
                        NavigationPage.SetHasBackButton(page, false);
                    }
                }
            }
            catch(Exception ex)
            {
                App.Telemetry.Error(ex, typeof(StartServiceCreatePersonalIdentifierPage), "OnBackButtonVisibilityUpdate");
            }
            
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await startServiceCreatePersonalIdentifierViewModel.OnAppearingAsync();

            // The count check stops a second copy being added if the page appears again without
            // having disappeared. OnDisappearing clears the list, so the next appearance adds the
            // behavior again.
            if (this.entPersonalIdentifier.Behaviors.Count == 0)
            {
                this.entPersonalIdentifier.Behaviors.Add(entPersonalIdentifierTextChanged);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.entPersonalIdentifier.Behaviors.Clear();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the base navigation never runs.
            if(CanHideOrDisableBackButton == true)
            {
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
