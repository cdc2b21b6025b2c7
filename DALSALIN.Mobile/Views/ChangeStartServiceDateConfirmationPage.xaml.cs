/*
 * Shows the confirmation after a start-date change: it puts the new date into the view model's
 * message and, whenever the page appears, takes the date-entry page off the navigation stack so
 * that going back passes over it.
 */
using System;
using System.Linq;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeStartServiceDateConfirmationPage : BaseContentPage
    {
        private ChangeStartDateConfirmationViewModel changeStartServiceDateConfirmationPage;

        public ChangeStartServiceDateConfirmationPage(string newDate)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            changeStartServiceDateConfirmationPage = App.Locator.ChangeStartDateConfirmationViewModel;
            changeStartServiceDateConfirmationPage.ContentWithNewDate = $"{Resx.AppResources.ChangeMoveInDateSuccessMessage} {newDate}";
            BindingContext = changeStartServiceDateConfirmationPage;

        }

        protected override void OnAppearing()
        {
            try
            {
                var navService = (App.Locator.Navigation as DALSALIN.Mobile.Services.NavigationService);
                // First throws when no page of that type is on the stack, for example on a later
                // appearance after it was already removed; the catch below logs this instead of
                // letting it propagate.
                var isRemovePage = navService.NavigationPage.Navigation.NavigationStack.First(q => q.GetType() == navService.GetTypeFromKey("StartDateChangePage"));
                Navigation.RemovePage(isRemovePage);
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(OnAppearing));
            }
        }

    }
}
