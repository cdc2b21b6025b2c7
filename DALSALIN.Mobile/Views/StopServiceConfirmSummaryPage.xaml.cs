/*
 * The stop service confirmation summary page. It is bound to StopServiceConfirmSummaryViewModel
 * from App.Locator and loads that content on construction. Each time it appears, it removes from
 * the navigation stack every page of a listed flow type. If a failure message was passed in, it
 * then shows that message in an alert.
 */
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceConfirmSummaryPage : BaseContentPage
    {
        /// <summary>
        /// Set from the constructor argument. A null or empty value means OnAppearing shows no
        /// alert.
        /// </summary>
        private string FailureMessage;
        DALSALIN.Mobile.ViewModels.StopServiceConfirmSummaryViewModel stopServiceConfirmSummaryViewModel;

        /// <summary>
        /// A failure here is sent to Crashes.TrackError and swallowed, so the page can appear with
        /// the view model field still null.
        /// </summary>
        public StopServiceConfirmSummaryPage(string message)
        {
            try
            {
                InitializeComponent();

                FailureMessage = message;

                CurrentNavIcon = NavigationBarIconType.MyAccount;

                stopServiceConfirmSummaryViewModel = App.Locator.StopServiceConfirmSummaryViewModel;
                BindingContext = stopServiceConfirmSummaryViewModel;
                stopServiceConfirmSummaryViewModel.LoadContent();
            }
            catch (Exception exception)
            {
                var HandleException = exception.Message;
                Crashes.TrackError(exception);
            }            
        }

        /// <summary>
        /// Pages are first collected by comparing each stack entry's type with the type
        /// NavigationService maps from a key. They are removed in a second loop, so the stack is
        /// never changed while it is being enumerated.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService _navigationService = (NavigationService)App.Locator.Navigation;
            //Remove All Pages from stack that were added for Extra Services
            var navigationPage = ((NavigationService)App.Locator.Navigation).NavigationPage;
            List<Page> itemsToRemove = new List<Page>();
            var stack = navigationPage.Navigation.NavigationStack;
            foreach (var s in stack)
            {
                if(s.GetType() == _navigationService.GetTypeFromKey("StopServiceLeasedServiceInstallationPage"))
                    itemsToRemove.Add(s);
                else if(s.GetType() == _navigationService.GetTypeFromKey("StopServiceLeasedEquipmentPage"))
                    itemsToRemove.Add(s);
                else if(s.GetType() == _navigationService.GetTypeFromKey("StartServiceLeasedServicesCustomerInformationPage"))
                    itemsToRemove.Add(s);
                else if (s.GetType() == _navigationService.GetTypeFromKey("StopServiceIntolightPage"))
                    itemsToRemove.Add(s);
                else if (s.GetType() == _navigationService.GetTypeFromKey("StartServiceMailingAddressPage"))
                    itemsToRemove.Add(s);
                else if (s.GetType() == _navigationService.GetTypeFromKey("StopServiceDateSelectionPage"))
                    itemsToRemove.Add(s);
                else if (s.GetType() == _navigationService.GetTypeFromKey("StopServiceSummaryPage"))
                    itemsToRemove.Add(s);
                else if (s.GetType() == _navigationService.GetTypeFromKey("StartServiceMailingServiceNavigationPage"))
                    itemsToRemove.Add(s);
                else if (s.GetType() == _navigationService.GetTypeFromKey("ManageMyPremisesPage"))
                    itemsToRemove.Add(s);
            }
            foreach (var p in itemsToRemove)
            {
                this.Navigation.RemovePage(p);
            }
            // The alert appears on every appearance while FailureMessage is set. The
            // null-conditional call skips it if the constructor failed before the view model was
            // assigned.
            if (!string.IsNullOrEmpty(FailureMessage))
            {
                stopServiceConfirmSummaryViewModel?.ShowAlertDialog(FailureMessage, "Failure", "", null);
            }
        }
    }
}
