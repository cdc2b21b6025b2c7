/*
 * Shows the signed-in customer's saved application drafts next to the chosen contract account. On
 * appearing, OnLoadInitializer clears the page, checks the network, restores the last viewed
 * account from local storage, and starts loading three things: drafts through the shared
 * ApplicationDraftsHandler, the customer name, and the account picker items. Applications keeps
 * the full draft list. DisplayApplications shows a leading slice of it that grows by
 * MAXApplicationToLoad on each load-more tap, and UIUpdates sets the list, empty-state and
 * load-more visibility from the two counts. Account changes come from the SelectedAccount setter
 * or a "SelectedAccountChanged" message, and both end in ContractAccountSelectionChangedAsync.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// The dialog and navigation services go to the base constructor. The other services are kept
    /// in fields, and some state is read statically from App, AppSession, Settings and
    /// GlobalSetting.
    /// </summary>
    public class ManageApplicationsViewModel : ExtendedViewModelBase
    {
        readonly ICustomerService customerService;
        readonly IAccountService accountService;
        readonly ISitecoreContentService sitecoreContentService;
        readonly IAppManager appManager;
        /// <summary>
        /// Comes from ApplicationDraftsHandler.Instance in the constructor. If that call throws,
        /// the exception is only logged and this field stays null.
        /// </summary>
        public ApplicationDraftsHandler applicationDraftsHandler;
        /// <summary>
        /// When true at the next OnLoadInitializer, the save-success alert is shown once and the
        /// flag is cleared.
        /// </summary>
        public bool ShouldShowSavedApplicationAlert;
       
        PartialStartServiceApplicationItem sitecoreContent;
        public PartialStartServiceApplicationItem SitecoreContent { get => sitecoreContent; set => Set(ref sitecoreContent, value); }
       
        /// <summary>
        /// Assigning this field directly skips the property setter, so ListViewHeight is not
        /// recalculated and no change is raised.
        /// </summary>
        public ObservableCollection<ApplicationDraft> displayApplications = new ObservableCollection<ApplicationDraft>();

        /// <summary>
        /// Only replacing the collection through this setter resizes the list. Adding or removing
        /// items in place leaves ListViewHeight unchanged.
        /// </summary>
        public ObservableCollection<ApplicationDraft> DisplayApplications { get => displayApplications; 
            set {
                Set(ref displayApplications, value);
                if (displayApplications != null)
                {
                    // For example, three displayed drafts give a height of three times
                    // Constants.ManageApplicationListViewCellHeight.
                    ListViewHeight = (displayApplications.Count * Constants.ManageApplicationListViewCellHeight);
                    
                }
                else
                {
                    ListViewHeight = 0;
                }
            }
        }

        /// <summary>
        /// Holds the full list the handler returned on the last successful fetch. It is the source
        /// that LoadMoreApplications pages through.
        /// </summary>
        public List<ApplicationDraft> Applications = new List<ApplicationDraft>();
        AccountInfo selectedAccount;
        
        ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        public ObservableCollection<AccountInfo> Accounts { get => accounts; set => Set(ref accounts, value); }

        public AccountInfo SelectedAccount
        {
            get => selectedAccount;
            set
            {
                // Set returns true only when the value differs, so assigning the same account does
                // nothing. The returned task is not awaited, so the setter neither waits for it
                // nor observes its errors.
                if (Set(ref selectedAccount, value))
                {
                    ContractAccountSelectionChangedAsync(value).ConfigureAwait(false);
                }
            }
        }

        string accountName;
        public string AccountName { get => accountName; set => Set(ref accountName, value); }

        string accountNumber;
        public string AccountNumber { get => accountNumber; set => Set(ref accountNumber, value); }

        string address;
        public string Address { get => address; set => Set(ref address, value); }

        string unitNumber;
        public string UnitNumber { get => unitNumber; set => Set(ref unitNumber, value); }

        string accountFirstName;

        public string AccountFirstName { get => accountFirstName; set => Set(ref accountFirstName, value); }

        bool isAccountsPickerIconVisible;
        public bool IsAccountsPickerIconVisible { get => isAccountsPickerIconVisible; set => Set(ref isAccountsPickerIconVisible, value); }

        bool isEmptyListVisible;
        public bool IsEmptyListVisible { get => isEmptyListVisible; set => Set(ref isEmptyListVisible, value); }

        bool isApplicationListViewVisible;
        public bool IsApplicationListViewVisible { get => isApplicationListViewVisible; set => Set(ref isApplicationListViewVisible, value); }

        bool isLoadMoreButtonVisible;
        public bool IsLoadMoreButtonVisible { get => isLoadMoreButtonVisible; set => Set(ref isLoadMoreButtonVisible, value); }

        int listViewHeight;
        public int ListViewHeight { get => listViewHeight; set => Set(ref listViewHeight, value); }


        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand<ApplicationDraft> TapResumeToApplication { get; set; }
        public RelayCommand<ApplicationDraft> TapDeleteApplication { get; set; }
        public RelayCommand TapLoadMoreApplication { get; set; }
        public RelayCommand TapStartNewApplication { get; set; }

        public ManageApplicationsViewModel(IDalsalinNavigationService navigationService,
                              IDialogService dialogService,
                              IAccountService accountService, 
                              IAppManager appManager,
                              ICustomerService customerService, 
                              ISitecoreContentService sitecoreContentService) : base(navigationService, dialogService)
        {
            this.appManager = appManager;
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.sitecoreContentService = sitecoreContentService;

            // Uses a null-conditional read, so the property stays null when App has no content
            // loaded.
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;

            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));
            TapResumeToApplication = new RelayCommand<ApplicationDraft>((obj) => ExecuteTapResumeApplication(obj));
            // Only the delete command awaits its handler. The other lambdas call methods that are
            // async void or synchronous.
            TapDeleteApplication = new RelayCommand<ApplicationDraft>(async (obj) => await ExecuteTapDeleteApplication(obj));
            TapLoadMoreApplication = new RelayCommand(() => ExecuteTapLoadMoreApplications());
            TapStartNewApplication = new RelayCommand(() => ExecuteTapStartNewApplication());

            try
            {
                // The handler is obtained through a static Instance call, so other code that calls
                // Instance the same way may share its state.
                applicationDraftsHandler = ApplicationDraftsHandler.Instance(customerService);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), ".ctor");
            }
            // Writes the selectedAccount field rather than the property, which avoids a second
            // trigger through the setter. The account is applied immediately only when this page
            // is the current page. Otherwise the next OnLoadInitializer restores the account from
            // local storage instead.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", async (account) =>
            {
                selectedAccount = account;
                if (navigationService.CurrentPageKey == "ManageApplicationsPage")
                {
                    await ContractAccountSelectionChangedAsync(selectedAccount);
                }
            });
        }
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // isRedirected comes from the base class. When it is set, the page keeps its current
            // state and skips reloading.
            if (isRedirected)
                return;
            OnLoadInitializer();
        }
        /// <summary>
        /// The order matters. ResetPage clears stale state first. When there is no network, the
        /// method returns with every visibility flag false. Assigning SelectedAccount after the
        /// reset runs the selection handler whenever the stored account is non-null, because the
        /// field was just cleared.
        /// </summary>
        public void OnLoadInitializer(bool useCache = true)
        {
            ResetPage();
            NetworkConnectedCheck();
            if (!IsNetworkConnected)
                return;

            SitecoreContent = sitecoreContent;
            AccountInfo lastLoginAccountInfo = appManager.GetLastViewedAccountFromLocalDB();
            // A differing account number turns off caching, so the customer name is fetched fresh
            // rather than from the service cache.
            if (selectedAccount?.AccountNumber != lastLoginAccountInfo?.AccountNumber)
            {
                useCache = false;
            }
            SelectedAccount = lastLoginAccountInfo;
            // Not awaited. The fetch keeps running after this method returns and updates the list
            // and visibility flags when it completes.
            FetchApplications();
            UpdateUserNameIfNeeded(useCache);
            UpdateAccountInfoView();
            // Fills the picker from the session accounts. It may also overwrite the stored last
            // viewed account with the first session account, but it does not change
            // SelectedAccount.
            UpdatePickerView();

            if(ShouldShowSavedApplicationAlert)
            {
                DisplaySavedApplicationAlert();
                ShouldShowSavedApplicationAlert = false;
            }

            // Notifies MessagingCenter subscribers, with this view model as sender, that the
            // accounts on this page were refreshed.
            MessagingCenter.Send(this, "AccountsChanged");
            IsActivityInProgress = false;
        }

        #region Launch/Refresh and Account Tap Methods

        public async void DisplaySavedApplicationAlert()
        {
            // Reads SitecoreContent directly, so it depends on the constructor having found loaded
            // content.
            await ShowAlertDialog(SitecoreContent.SaveSuccessBody,
                SitecoreContent.SaveSuccessText,
                SitecoreContent.CloseButtonText);
        }

        public async void FetchApplications()
        {
            try
            {
                IsActivityInProgress = true;
                // Waits for the handler to refresh its list, then takes its Applications reference
                // as the new full list.
                await applicationDraftsHandler.FetchApplicationsAsync();
                Applications = applicationDraftsHandler.Applications;
                // Resets to an empty collection first, so a result with no drafts leaves
                // ListViewHeight at 0 and the empty state shown.
                DisplayApplications = new ObservableCollection<ApplicationDraft>();
                if (Applications.Count > 0)
                {
                    // Starts from an empty current list, so only the first page is shown. For
                    // example, with 12 drafts and MAXApplicationToLoad taken as 5, the first 5
                    // drafts are shown.
                    DisplayApplications = new ObservableCollection<ApplicationDraft>(LoadMoreApplications(new List<ApplicationDraft>()));
                }
            }
            catch (Exception ex)
            {
                // Cleared before the awaited alert, so the busy indicator is not left up while the
                // dialog is open.
                IsActivityInProgress = false;
                await ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), nameof(this.FetchApplications));
            }
            finally
            {
                IsActivityInProgress = false;
            }

            // Runs after both success and failure. After a failure, Applications still holds the
            // previous fetch's list.
            UIUpdates();
        }

        public void ResetPage()
        {
            // Clears the existing collection in place and writes selectedAccount without the
            // setter, so no selection handler runs during the reset.
            accounts.Clear();
            selectedAccount = null;
            AccountName = string.Empty;
            AccountNumber = string.Empty;
            Address = string.Empty;
            UnitNumber = string.Empty;
            IsAccountsPickerIconVisible = false;
            IsEmptyListVisible = false;
            IsLoadMoreButtonVisible = false;
            IsApplicationListViewVisible = false;
        }

        public void UpdateAccountInfoView()
        {
            try
            {
                // If selectedAccount or its AccountNumber is null, this throws. The exception is
                // caught below and logged, and the displayed account fields keep their previous
                // values.
                AccountNumber = selectedAccount.AccountNumber.Trim();
                // Yields null when the account has no unformatted address or first line.
                Address = selectedAccount.unFormattedAddress?.line_1?.Trim();
                UnitNumber = selectedAccount.UnitNumberDescription;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.UpdateAccountInfoView));
            }
        }

        public void UIUpdates()
        {
            if (Applications != null)
            {
                IsApplicationListViewVisible = DisplayApplications.Count > 0;
                IsEmptyListVisible = !IsApplicationListViewVisible;
                // For example, with 12 drafts and 5 displayed, 12 − 5 = 7 > 0, so the load-more
                // button shows. When all are displayed, the difference is 0 and the button hides.
                IsLoadMoreButtonVisible = Applications.Count - DisplayApplications.Count > 0;
            }
            else
            {
                IsApplicationListViewVisible = false;
                IsEmptyListVisible = !IsApplicationListViewVisible;
                IsLoadMoreButtonVisible = false;
            }
        }

        /// <summary>
        /// Returns a list that is either a leading range of Applications or Applications itself,
        /// sized to current count plus MAXApplicationToLoad. Taking that constant as 5 with 12
        /// drafts, the lists go 0 → 5 → 10, and then, since 12 − 10 = 2 &lt; 5, to all 12. Callers
        /// wrap the result in a new ObservableCollection, which copies the items.
        /// </summary>
        public List<ApplicationDraft> LoadMoreApplications(List<ApplicationDraft> currentApplicationList)
        {
            if (Applications.Count == 0)
            {
                return Applications;
            }
            else if (Applications.Count - currentApplicationList.Count < ApplicationDraftsHandler.MAXApplicationToLoad) 
            {
                // Also covers an exact fit. For example, 10 drafts with 5 shown leaves 5, which is
                // not less than 5, so GetRange(0, 10) below also returns all of them.
                return Applications;
            }
            return Applications.GetRange(0, currentApplicationList.Count + ApplicationDraftsHandler.MAXApplicationToLoad);
        }

        public async Task<CustomerNameResponse> FetchingUserName(bool useCache = true)
        {
            try
            {
                // Uses the current auth token. useCache is passed straight through to the customer
                // service.
                return await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, GetType(), nameof(FetchingUserName));
                // On failure the user has already seen the error alert, and callers receive null.
                return null;
            }
        }

        async void UpdateUserNameIfNeeded(bool useCache = true)
        {
            // Once a name is stored in Settings, the service is not called again and useCache has
            // no effect.
            if (!string.IsNullOrEmpty(Settings.UserFullName))
            {
                AccountName = Settings.UserFullName;
            }
            else
            {
                CustomerNameResponse customerNameResponse = await FetchingUserName(useCache);
                // If the fetch failed, both AccountName and the stored setting become null, so the
                // next load tries the service again.
                AccountName = customerNameResponse?.FullName;
                Settings.UserFullName = AccountName;
            }
        }

        #endregion

        #region Picker Accounts methodsn

        void UpdatingLastViewedAccount(ObservableCollection<AccountInfo> accounts)
        {
            AccountInfo lastViewedAccountsInfo = appManager.GetLastViewedAccountFromLocalDB();
            bool isLastViewdAccontCurrentAccount = false;
            // Trims the session account number but compares it with the stored number as it is,
            // using a case-sensitive Equals.
            if ((lastViewedAccountsInfo != null) && (accounts.Where(x => x.AccountNumber.Trim().Equals(lastViewedAccountsInfo.AccountNumber)).ToList().Count > 0))
            {
                isLastViewdAccontCurrentAccount = true;
            }

            if (lastViewedAccountsInfo == null || !isLastViewdAccontCurrentAccount)
            {
                //by defalut first account should be shown while app is launched from background/logout
                lastViewedAccountsInfo = accounts.FirstOrDefault();
                appManager.SaveLastViewedAccountToLocalDB(lastViewedAccountsInfo);
            }
        }

        public async Task ContractAccountSelectionChangedAsync(AccountInfo accountInfo)
        {
            // A null account is ignored, which happens when no last viewed account is stored.
            if (accountInfo == null) return;

            IsActivityInProgress = true;
            // Persists the choice and marks on appManager that the user is navigating through a
            // specific contract account, before the header fields are refreshed.
            appManager.SaveLastViewedAccountToLocalDB(accountInfo);
            appManager.IsUserNavigatingThroughSpecificContractAccount = true;
            selectedAccount = accountInfo;
            try
            {
                UpdateAccountInfoView();
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, GetType(), nameof(ContractAccountSelectionChangedAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        void UpdatePickerView()
        {
            var accounts = AppSession.Accounts;
            if ((accounts == null)
               || (accounts.Count == 0)) return;
       
            // The dropdown icon appears only when there is more than one account to choose from.
            IsAccountsPickerIconVisible = accounts.Count > 1;

            ObservableCollection<AccountInfo> itemsSource = new ObservableCollection<AccountInfo>();
            foreach (AccountInfo account in accounts)
            {
                itemsSource.Add(account);
            }
            // Assigning a new collection through the property raises the change, so the picker
            // rebinds.
            Accounts = itemsSource;
            UpdatingLastViewedAccount(Accounts);

           

        }

        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.ExecuteTapAccountsDropDownIcon));
            }
        }
        #endregion

        #region Manage Application Methods

        public void ExecuteTapLoadMoreApplications()
        {
            // Uses the currently displayed items as the paging position, so each tap adds up to
            // MAXApplicationToLoad more from Applications.
            DisplayApplications = new ObservableCollection<ApplicationDraft>(LoadMoreApplications(displayApplications.ToList()));
            UIUpdates();
        }

        public async Task ExecuteTapDeleteApplication(ApplicationDraft application)
        {
            // The confirmation callback receives the user's choice, and only a true choice goes on
            // to delete.
            await ShowAlertDialog(SitecoreContent.DeleteConfirmText1 + "\n\n" + SitecoreContent.DeleteConfirmText2,
                                  SitecoreContent.DeleteButtonText,
                                  SitecoreContent.CancelButtonText,
                                  SitecoreContent.PopupTitle,
                                  async (isDeleting) =>
                                  {
                                      await DeleteApplication(isDeleting, application);
                                  }
                                 );
        }

        public async Task DeleteApplication(bool isDeleting, ApplicationDraft application)
        {
            if (isDeleting)
            {
                IsActivityInProgress = true;
                // The handler deletes by premise id and reports success as a boolean, with no
                // exception expected here.
                bool isSuccess = await applicationDraftsHandler.DeleteApplicationAsync(application.PremiseId);
                IsActivityInProgress = false;
                if (!isSuccess)
                {
                    await ShowAlertDialog("", AppResources.Error);
                }
                else
                {
                    await ShowAlertDialog(SitecoreContent.DeleteSuccessText, SitecoreContent.PopupTitle);
                }
                // Re-fetches after both success and failure, so the list reflects what the handler
                // now returns.
                FetchApplications();
            }
        }

        public async void ExecuteTapResumeApplication(ApplicationDraft application)
        {

            // Details and profile are both needed. If either one is missing, the user gets the
            // generic error alert below.
            ApplicationDraftDetailsResponse applicationInfo = await applicationDraftsHandler.GetApplicationDetails(application.PremiseId);

            ProfileInfo profileInfo = null;
            try
            {
                // Passes false for the cache flag, so the profile is read fresh each time.
                profileInfo = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, false);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapResumeApplication));
            }

            if (applicationInfo != null && profileInfo != null)
            {
                // Business customers, and drafts flagged as not resumable on mobile, open in the
                // web page. All other drafts resume in the app through the handler.
                if (!applicationInfo.CanResumeApplicationOnMobile || profileInfo.IsBusinessCustomer)
                {
                    await NavigateToApplicationWebAsync(application.PremiseId);
                }
                else
                {
                    applicationDraftsHandler.ResumeApplication(applicationInfo);
                }
            }
            else
            {
                await ShowAlertDialog("", AppResources.Error);
            }
        }

        public async Task NavigateToApplicationWebAsync(long premiseId)
        {
            IsActivityInProgress = true;
            try
            {
                var credentailService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ICredentialsService>();
                // Builds an authenticated web request from the stored auth token, the displayed
                // account number and the premise id. The relative path comes from inserting
                // premiseId into the GlobalSetting format string.
                WebViewAuthRequest webViewAuthRequest = new WebViewAuthRequest()
                {
                    destination = GlobalSetting.Instance.JwtAuthRedirectUri,
                    jwtToken = credentailService.AuthToken,
                    ContractAccountId = accountNumber,
                    premiseId = premiseId.ToString(),
                    relativePath = string.Format(GlobalSetting.Instance.SitecoreResumeApplicationRelativePath, premiseId)
                };
                await navigationService.NavigateToAsync("OpenSavedApplicationWebPage", webViewAuthRequest);
            }
            catch
            {
                // Only the failure path clears the busy flag here before the alert is shown.
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Constants.AlertTitle);
            }
            
        }
        public async void IncompatibleApplicationAlert(long premiseId)
        {
            // Offers to open the draft in the web page. NavigateToApplicationWebAsync runs only
            // when the user picks the browser option.
            await ShowAlertDialog("This application cannot be opened in the myDALSALIN app.",
                                  "VIEW IN BROWSER",
                                  "BACK",
                                  "Alert",
                                  async (isNavigatingToBrowser) =>
                                  {
                                      if (isNavigatingToBrowser)
                                      {
                                          await NavigateToApplicationWebAsync(premiseId);
                                      }
                                  }
                                 );
        }

        public async void ExecuteTapStartNewApplication()
        {
            // Starting a new application begins at the premises page.
            await navigationService.NavigateToAsync("ManageMyPremisesPage");
        }

        public async void NavigateToApplicationDeatiles(object application)
        {
            // Passes the tapped item unchanged as the navigation parameter to the details page.
            await navigationService.NavigateToAsync("ManageApplicationInfoPage", application);
        }
        #endregion
    }
}
