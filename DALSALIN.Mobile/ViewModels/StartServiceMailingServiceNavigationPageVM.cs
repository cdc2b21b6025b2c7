/*
 * Backs the step where a customer either keeps the mailing address on their profile or chooses to
 * enter a new one, for both the start-service and stop-service flows. OnLoadInitializerAsync
 * fetches the profile and builds CompleteAddress. The two choice properties then keep each other
 * exclusive and drive IsNextButtonEnabled. OnDoneAsync copies the choice, and for a kept address
 * its fields, into both StartServiceManager and StopServiceManager, then navigates or saves a
 * draft. IsStopFlow must be set before OnDoneAsync runs, because it decides which manager receives
 * the kept address and which page comes next.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// View model for the mailing-address choice; the two choice flags and CompleteAddress are the
    /// state its commands read when the user moves on.
    /// </summary>
    public class StartServiceMailingServiceNavigationPageVM : ExtendedViewModelBase
    {
        /// <summary>
        /// Multi-line display text of the profile mailing address; an empty value means no usable
        /// address, and IsKeepingMailingAddress refuses to turn on while it is empty.
        /// </summary>
        string completeAddress = string.Empty;
        bool isUpdateAccount;
        bool isKeepAccount;
        readonly ICustomerService customerService;
        /// <summary>
        /// Filled by OnLoadInitializerAsync from the profile and read field by field in OnDoneAsync
        /// when the customer keeps the existing address.
        /// </summary>
        public LegacyAddressInfo ExistingMailingAddress;
        bool isNextButtonEnabled;
        bool isSaveForLaterButtonVisible;
        PartialStartServiceApplicationItem sitecoreContent;

        /// <summary>
        /// The navigation service is stored again on this instance because OnDoneAsync and
        /// SaveForLaterAsync navigate through it.
        /// </summary>
        public StartServiceMailingServiceNavigationPageVM(IDalsalinNavigationService navigationService, IDialogService dialogService, ICustomerService customerService) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.customerService = customerService;
            // The null-conditional leaves SitecoreContent null when the app-wide content has not
            // been loaded.
            this.SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
            GoTodifferentNavigationScreen = new RelayCommand(async () => await this.NavigationdifferentScreenAsync(), false);
            SaveForLaterCommand = new RelayCommand(async () => await this.ExecuteSaveForLaterAsync(), false);
        }

        public bool IsUpdatingMailingAddress
        {
            get => isUpdateAccount;
            set
            {
                // The branch runs only when Set reports a change, so assigning the current value
                // again has no side effects.
                if (Set(ref isUpdateAccount, value) == true)
                {
                    // Set has already stored true, so the nested IsKeepingMailingAddress = false
                    // call sees IsUpdatingMailingAddress as true and does not disable Next; the
                    // result is updating on, keeping off, Next enabled.
                    if (value == true)
                    {
                        IsKeepingMailingAddress = false;
                        IsNextButtonEnabled = true;
                    }
                    else if (IsKeepingMailingAddress == false)
                    {
                        // Next is disabled only when neither choice remains selected.
                        IsNextButtonEnabled = false;
                    }
                }
            }
        }

        public bool IsKeepingMailingAddress
        {
            get => isKeepAccount;
            set
            {
                if (Set(ref isKeepAccount, value) == true)
                {
                    if (value == true)
                    {
                        // Keeping requires an address to keep, so with an empty CompleteAddress
                        // the flag is set straight back to false; that nested set also disables
                        // Next if updating is off.
                        if (string.IsNullOrEmpty(CompleteAddress))
                        {
                            IsKeepingMailingAddress = false;
                        }
                        else
                        {
                            // Mirrors the updating setter: switching keeping on turns updating off
                            // and enables Next.
                            IsUpdatingMailingAddress = false;
                            IsNextButtonEnabled = true;
                        }

                    }
                    else if (IsUpdatingMailingAddress == false)
                    {
                        IsNextButtonEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Bound to the Next button; the two choice setters and ResetContent are the only code here
        /// that changes it.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            set
            {
                Set(ref isNextButtonEnabled, value);
            }
            get
            {
                return isNextButtonEnabled;
            }
        }

        public bool IsSaveForLaterButtonVisible
        {
            set
            {
                Set(ref isSaveForLaterButtonVisible, value);
            }
            get
            {
                return isSaveForLaterButtonVisible;
            }
        }

        public ICommand GoTodifferentNavigationScreen { get; set; }
        public ICommand SaveForLaterCommand { get; set; }

        public PartialStartServiceApplicationItem SitecoreContent
        {
            get
            {
                return this.sitecoreContent;
            }
            set
            {
                Set(ref this.sitecoreContent, value);
            }
        }

        public async Task NavigationdifferentScreenAsync()
        {
            await OnDoneAsync(false);
        }

        public async Task ExecuteSaveForLaterAsync()
        {
            await OnDoneAsync(true);
        }

        /// <summary>
        /// Both the Next and the save-for-later commands end here; the flag picks between saving a
        /// draft and moving to the next page. If neither choice is selected, nothing happens.
        /// </summary>
        public async Task OnDoneAsync(bool IsSaveForLaterButtonClicked)
        {
            // The choice is written to both managers so whichever flow the customer is in finds
            // it.
            StartServiceManager.Instance.IsStartServiceUpdateAccount = IsUpdatingMailingAddress;
            StopServiceManager.StopServiceManagerInstance.IsStartServiceUpdateAccount = IsUpdatingMailingAddress;
            StartServiceManager.Instance.IsStartServiceKeepAccount = IsKeepingMailingAddress;
            StopServiceManager.StopServiceManagerInstance.IsStartServiceKeepAccount = IsKeepingMailingAddress;
            
            if (IsUpdatingMailingAddress)
            {
                if (IsSaveForLaterButtonClicked)
                {
                    await SaveForLaterAsync();
                }
                else
                {
                    // IsStopFlow is passed so the mailing-address entry page knows which flow it
                    // belongs to.
                    await navigationService.NavigateToAsync("StartServiceMailingAddressPage", IsStopFlow);
                }
                
            }
            else if (IsKeepingMailingAddress)
            {
                // Copies the display text and each profile address field into an
                // UpdateMailingAddressInfo that the next step receives.
                StartServiceManager.Instance.CompleteExistingMailingAddress = CompleteAddress;
                StopServiceManager.StopServiceManagerInstance.CompleteExistingMailingAddress = CompleteAddress;
                UpdateMailingAddressInfo keepAccountAddressInfo = new UpdateMailingAddressInfo();
                keepAccountAddressInfo.line_1 = ExistingMailingAddress.Line1;
                keepAccountAddressInfo.line_2 = ExistingMailingAddress.Line2;
                keepAccountAddressInfo.city = ExistingMailingAddress.City;
                keepAccountAddressInfo.postal_code = ExistingMailingAddress.ZipOrPostalCode;
                keepAccountAddressInfo.state = ExistingMailingAddress.StateOrProvinceCode;
                keepAccountAddressInfo.country = ExistingMailingAddress.CountryCd;

                // Start flow without saving goes to account additions; saving wins over the stop
                // check, so IsStopFlow true with save clicked still saves; stop flow without
                // saving goes to the stop summary.
                if(IsStopFlow == false && IsSaveForLaterButtonClicked==false)
                {
                    StartServiceManager.Instance.MailingAddress = keepAccountAddressInfo;
                    await navigationService.NavigateToAsync("StartServiceAccountAdditionsPage");
                }
                else if(IsSaveForLaterButtonClicked)
                {
                    await SaveForLaterAsync();
                }
                else
                {
                    StopServiceManager.StopServiceManagerInstance.MailingAddress = keepAccountAddressInfo;
                    await navigationService.NavigateToAsync("StopServiceSummaryPage");
                }
                
            }
        }

        public async Task SaveForLaterAsync()
        {
            IsActivityInProgress = true;
            // The page name is stored with the draft as the step this application was saved at.
            bool success = await ApplicationDraftsHandler.Instance(this.customerService).SaveForLaterAsync("StartServiceMailingServiceNavigationPage");

            IsActivityInProgress = false;
            if (success)
            {
                // On success the user lands on the applications list; on failure they stay here
                // with an alert.
                await navigationService.NavigateToAsync("ManageApplicationsPage", true);
                return;
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
            }

            
        }

        public string CompleteAddress
        {
            get
            {
                return completeAddress;
            }
            set
            {
                Set(ref completeAddress, value);
            }
        }

        public bool IsStopFlow { get; set; }

        /// <summary>
        /// useCache is forwarded to the profile request. With no network, the method alerts and
        /// returns before the spinner starts.
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                // The connection state is mapped to a resource string and compared, so offline is
                // detected only through the NetworkNotConnected value.
                var connectivity = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (connectivity == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                IsActivityInProgress = true;

                ProfileInfo profileInfo = await this.customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                if (profileInfo != null && profileInfo.MailingAddress != null)
                {
                    ExistingMailingAddress = profileInfo.MailingAddress;
                    // Treated as no address only when Line1, City and ZipOrPostalCode are all
                    // empty; otherwise, for example, "12 Oak St", "" , "Springfield", "IL",
                    // "62701" becomes "12 Oak St " then a newline then "Springfield,IL 62701".
                    if (string.IsNullOrEmpty(profileInfo.MailingAddress.Line1) && string.IsNullOrEmpty(profileInfo.MailingAddress.City) && string.IsNullOrEmpty(profileInfo.MailingAddress.ZipOrPostalCode))
                        CompleteAddress = string.Empty;
                    else
                        CompleteAddress = profileInfo.MailingAddress.Line1 + " " + profileInfo.MailingAddress.Line2 + System.Environment.NewLine +
                        profileInfo.MailingAddress.City + "," + profileInfo.MailingAddress.StateOrProvinceCode + " " + profileInfo.MailingAddress.ZipOrPostalCode;
                }
                else
                    CompleteAddress = string.Empty;

                IsActivityInProgress = false;


            }
            catch (HttpRequestExceptionEx ex)
            {
                // Service errors show the server's message when it sends one, falling back to the
                // generic text.
                IsActivityInProgress = false;
                string message = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await ShowAlertDialog(message, AppResources.Error, "");
            }
            catch (Exception ex)
            {
                // Any other failure is logged to telemetry before the generic alert.
                App.Telemetry.Error(ex, this.GetType(), "OnLoadInitializerAsync");
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error, "");
            }
        }
        /// <summary>
        /// CompleteAddress is cleared first, so the flags go back to false. Next is then turned off
        /// directly, because the setters do nothing when a flag is already false.
        /// </summary>
        public void ResetContent()
        {
            CompleteAddress = string.Empty;
            IsKeepingMailingAddress = false;
            IsUpdatingMailingAddress = false;
            IsNextButtonEnabled = false;
        }
    }


}
