/*
 * Backs a screen that shows one application draft for the signed-in customer's current contract
 * account. On appearing, it clears its fields, reloads the last viewed account from local storage,
 * and fills the name, account, picker and application summary fields, then broadcasts
 * "AccountsChanged". Picking a different account saves it as last viewed and navigates back. The
 * same happens for a "SelectedAccountChanged" message received while this page is current.
 * Commands delete the draft after confirmation, resume it natively or in a web page, or go back,
 * all keyed by the draft's PremiseId. Application must be assigned before OnLoadInitializer runs,
 * because that method reads its address and date.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DALSALIN.Mobile.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Polly;
using System.Net.Http;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using static Xamarin.Essentials.Permissions;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    ///  This is common viewModel for two different screens Application and Draft Info.
    ///  
    /// </summary>
    public class ManageApplicationInfoViewModel : ExtendedViewModelBase
    {
        readonly ICustomerService customerService;
        readonly IAccountService accountService;
        readonly ISitecoreContentService sitecoreContentService;
        readonly IAppManager appManager;
        /// <summary>
        /// Obtained in the constructor from ApplicationDraftsHandler.Instance; if that call throws,
        /// the error is logged and this stays null.
        /// </summary>
        private readonly ApplicationDraftsHandler applicationDraftsHandler;

        // Stores all contatct accounts
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        /// <summary>
        /// ResetPage and ContractAccountSelectionChangedAsync write this field directly, which
        /// bypasses the setter, so no change notification is raised and the selection handler is
        /// not re-entered.
        /// </summary>
        private AccountInfo selectedAccount;
        /// <summary>
        /// The draft being shown; its PremiseId identifies it for delete, resume and web
        /// navigation.
        /// </summary>
        private ApplicationDraft application;

        /// <summary>
        /// Holds the dialog texts used by the delete flow; it is read from App.SitecoreContent at
        /// construction and is null when that content is not loaded.
        /// </summary>
        private PartialStartServiceApplicationItem sitecoreContent;
        public PartialStartServiceApplicationItem SitecoreContent { get => sitecoreContent; set => Set(ref sitecoreContent, value); }

        public ObservableCollection<AccountInfo> Accounts { get => accounts; set => Set(ref accounts, value); }
        public ApplicationDraft Application { get => application; set => Set(ref application, value); }
        public AccountInfo SelectedAccount
        {
            get
            {
                return selectedAccount;
            }

            set
            {
                // Set returns true only when the value differs, so the handler runs only on a real
                // change; its task is started without being awaited, so the setter returns before
                // any navigation completes.
                if (Set(ref selectedAccount, value))
                {
                    ContractAccountSelectionChangedAsync(value).ConfigureAwait(false);
                }
            }
        }

        private string accountName;
        private string accountNumber;
        private string address;
        private string unitNumber;
        private string accountFirstName;
        private bool isAccountsPickerIconVisible;
        /// <summary>
        /// Filled from Application.LastUpdatedFormatedString and Application.AddressString during
        /// OnLoadInitializer.
        /// </summary>
        private string applicationDate;
        private string applicationAddress;

        public string AccountName { get => accountName; set => Set(ref accountName, value); }
        public string AccountNumber { get => accountNumber; set => Set(ref accountNumber, value); }
        public string Address { get => address; set => Set(ref address, value); }
        public string UnitNumber { get => unitNumber; set => Set(ref unitNumber, value); }
        public string AccountFirstName { get => accountFirstName; set => Set(ref accountFirstName, value); }
        public string ApplicationDate { get => applicationDate; set => Set(ref applicationDate, value); }
        public string ApplicationAddress { get => applicationAddress; set => Set(ref applicationAddress, value); }
        public bool IsAccountsPickerIconVisible { get => isAccountsPickerIconVisible; set => Set(ref isAccountsPickerIconVisible, value); }

        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand TapResumeToApplication { get; set; }
        public RelayCommand TapDeleteApplication { get; set; }
        public RelayCommand TapBackToApplications { get; set; }
        public ManageApplicationInfoViewModel(IDalsalinNavigationService navigationService,
                                            IDialogService dialogService,
                                            IAccountService accountService,
                                            IAppManager appManager,
                                            ICustomerService customerService, 
                                            ISitecoreContentService sitecoreContentService) :
                                            base(navigationService, dialogService)
        {
            this.appManager = appManager;
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.sitecoreContentService = sitecoreContentService;

            // The null-conditional leaves SitecoreContent null rather than throwing when the
            // app-wide content has not been loaded.
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;

            TapAccountsDropDownIcon = new RelayCommand<object>((object obj) => { ExecuteTapAccountsDropDownIcon(obj); }, false);
            TapResumeToApplication = new RelayCommand(ExecuteTapResumeApplication);
            TapDeleteApplication = new RelayCommand(async () => await ExecuteTapDeleteApplication());
            TapBackToApplications = new RelayCommand(async () => await ExecuteTapBackToApplications());

            try
            {
                // A failure here is only logged, so the view model is still constructed, but
                // without a drafts handler.
                applicationDraftsHandler = ApplicationDraftsHandler.Instance(customerService);
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType());
            }

            // Other views send this message; the page-key check makes this instance react only
            // while the info page is the current page.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", async (account) =>
            {
                if (navigationService.CurrentPageKey == "ManageApplicationInfoPage")
                    await ContractAccountSelectionChangedAsync(account);
            });
        }

        public override async Task OnAppearingAsync()
        {

            await base.OnAppearingAsync();

            // isRedirected comes from the base class; when it is set, appearing does not reload
            // the page.
            if (!isRedirected)
                OnLoadInitializer();

        }
                
        public void OnLoadInitializer(bool useCache = true)
        {
            IsActivityInProgress = true;
            ResetPage();

            AccountInfo account = appManager.GetLastViewedAccountFromLocalDB();

            // ResetPage has just cleared selectedAccount, so the left side is null and any stored
            // account with a number disables the cache. For example, a stored account "100"
            // compares null with "100", so useCache becomes false.
            if (selectedAccount?.AccountNumber != account?.AccountNumber)
            {
                useCache = false;
            }

            SitecoreContent = sitecoreContent;
            // Going through the property raises the setter. Set stores the value before the
            // handler runs, so the handler compares the account with itself and does not navigate.
            SelectedAccount = account;
            // UpdateUserNameIfNeeded is async void and is not awaited, so AccountName may arrive
            // after IsActivityInProgress is cleared.
            UpdateUserNameIfNeeded(useCache);
            UpdateAccountInfoView();
            UpdatePickerView();
            ApplicationAddress = Application.AddressString;
            ApplicationDate = Application.LastUpdatedFormatedString;
            MessagingCenter.Send(this, "AccountsChanged");

            IsActivityInProgress = false;
        }

        public void ResetPage()
        {
            accounts.Clear();
            selectedAccount = null;
            IsAccountsPickerIconVisible = false;
            AccountName = String.Empty;
            AccountNumber = String.Empty;
            Address = String.Empty;
            UnitNumber = String.Empty;
        }

        /// <summary>
        /// Any exception, such as a null selected account, is logged. Fields assigned before the
        /// failure keep their new values, and later ones keep their reset values.
        /// </summary>
        public void UpdateAccountInfoView()
        {
            try
            {
                AccountNumber = selectedAccount.AccountNumber.Trim();
                Address = selectedAccount.unFormattedAddress?.line_1?.Trim();
                UnitNumber = selectedAccount.UnitNumberDescription;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType());
            }
        }

        /// <summary>
        /// Returns null after showing a generic error alert if the service call throws, so callers
        /// must handle a null name.
        /// </summary>
        public async Task<CustomerNameResponse> FetchingUserName(bool useCache = true)
        {
            try
            {
                return await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
            }
            catch (Exception error)
            {
                await ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(error, GetType());
                return null;
            }
        }

        /// <summary>
        /// A non-empty Settings.UserFullName avoids a service call; otherwise the fetched name,
        /// which may be null, is written back to Settings.
        /// </summary>
        private async void UpdateUserNameIfNeeded(bool useCache = true)
        {
            if (!string.IsNullOrEmpty(Settings.UserFullName))
            {
                AccountName = Settings.UserFullName;
            }
            else
            {
                var name = await FetchingUserName(useCache);
                AccountName = name?.FullName;
                Settings.UserFullName = AccountName;
            }
        }

        /// <summary>
        /// Keeps the stored last viewed account only if its trimmed number matches a trimmed number
        /// in the list. Otherwise it replaces it with the first account, which is null for an empty
        /// list. For example, with stored " 100" and accounts "100" and "200", nothing changes;
        /// with stored "300", account "100" is saved.
        /// </summary>
        private void UpdatingLastViewedAccount(ObservableCollection<AccountInfo> accounts)
        {
            AccountInfo lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
            bool isLastViewedADraftApplication = false;

            // Check if Last viewed account number is one of the account numbers(previously viewed account number has 
            // been deleted and got registered again so it will show up in the accounts recieved from the services)

            if (lastViewedAccount != null && accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                isLastViewedADraftApplication = true;

            // AppUsage is fulfilled (Should Last viewed account be pointing to a draft application, push first account to the app usage)
            if (lastViewedAccount == null || !isLastViewedADraftApplication)
            {
                lastViewedAccount = accounts.FirstOrDefault();
                appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
            }
        }

        /// <summary>
        /// Saves the new account as last viewed, flags that the user is navigating through a
        /// specific contract account, and returns to the previous page so that it reloads for that
        /// account.
        /// </summary>
        public async Task ContractAccountSelectionChangedAsync(AccountInfo accountInfo)
        {
            if (accountInfo == null) return;

            // Selecting the account that is already selected does nothing. This check also
            // prevents navigation when the SelectedAccount setter has already stored the value.
            if (selectedAccount.AccountNumber != accountInfo.AccountNumber)
            {
                IsActivityInProgress = true;
                appManager.SaveLastViewedAccountToLocalDB(accountInfo);
                appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                selectedAccount = accountInfo;
                await ExecuteTapBackToApplications();
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Copies AppSession.Accounts into a new collection so that the binding receives a fresh
        /// instance. With no accounts it returns early, leaving the reset state and the stored last
        /// viewed account untouched.
        /// </summary>
        private void UpdatePickerView()
        {
            var accounts = AppSession.Accounts;

            if (accounts.Count == 0) return;

            // The dropdown icon appears only when there is more than one account to choose from.
            IsAccountsPickerIconVisible = accounts.Count > 1;

            var observableAccounts = new ObservableCollection<AccountInfo>();

            foreach (var account in accounts)
            {
                observableAccounts.Add(account);
            }

            this.Accounts = observableAccounts;

            UpdatingLastViewedAccount(Accounts);
        }
        
        /// <summary>
        /// Expects the bound Picker as the command parameter and focuses it to open its list; a
        /// parameter of another type fails the cast, and the error is logged.
        /// </summary>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType());
            }
        }

        /// <summary>
        /// Passes the chosen application as the navigation parameter for the info page.
        /// </summary>
        public async void NavigateToApplicationDeatiles(object application)
        {
            await navigationService.NavigateToAsync("ManageApplicationInfoPage", application);
        }

        public async Task ExecuteTapBackToApplications()
        {
            await navigationService.GoBackAsync();
        }

        public async Task ExecuteTapDeleteApplication()
        {
            // Combines the two confirmation texts with a blank line between them; the callback
            // receives true when the delete button is chosen.
            await ShowAlertDialog(SitecoreContent.DeleteConfirmText1 + "\n\n" + SitecoreContent.DeleteConfirmText2, SitecoreContent.DeleteButtonText, SitecoreContent.CancelButtonText, SitecoreContent.PopupTitle, async (isDeleting) =>
            {
                await DeleteApplication(isDeleting);

            });
        }

        /// <summary>
        /// Cancelling does nothing. On success, the OK button of the success dialog navigates back;
        /// on failure, a generic error is shown and the page stays.
        /// </summary>
        public async Task DeleteApplication(bool isDeleting)
        {
            if (isDeleting)
            {
                IsActivityInProgress = true;

                // The busy flag is cleared right after the call, before the result dialog appears.
                bool isDeleted = await applicationDraftsHandler.DeleteApplicationAsync(application.PremiseId);

                IsActivityInProgress = false;

                if (!isDeleted)
                    await ShowAlertDialog("", AppResources.Error);
                else
                    await ShowAlertDialog(SitecoreContent.DeleteSuccessText, SitecoreContent.PopupTitle, SitecoreContent.OKButtonText, async () => await ExecuteTapBackToApplications());

            }
        }

        public async void ExecuteTapResumeApplication()
        {
            // Both the draft details and the profile must load. If either is null, including a
            // profile call that threw and was logged, a generic error is shown.
            var appInfo = await applicationDraftsHandler.GetApplicationDetails(application.PremiseId);

            ProfileInfo profileInfo = null;
            try
            {
                profileInfo = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, false);
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType());
            }

            if (appInfo != null && profileInfo != null)
            {
                // Drafts that cannot resume on mobile, and every draft of a business customer,
                // open in the web page; all other drafts are resumed natively by the drafts
                // handler.
                if (!appInfo.CanResumeApplicationOnMobile || profileInfo.IsBusinessCustomer)
                {
                    await NavigateToApplicationWebAsync(application.PremiseId);
                }
                else
                {
                    applicationDraftsHandler.ResumeApplication(appInfo);
                }
            }
            else
            {
                await ShowAlertDialog("", AppResources.Error);
            } 
        }
               
        //Navigate to web - resume application
        public async Task NavigateToApplicationWebAsync(long premiseId)
        {
            // The busy flag is cleared only on failure; on success it stays set as the app
            // navigates to the web page.
            IsActivityInProgress = true;

            try
            {
                var credentialsService = SimpleIoc.Default.GetInstance<ICredentialsService>();

                // accountNumber is the trimmed number set by UpdateAccountInfoView. The relative
                // path is the configured format string with the premise id substituted.
                var request = new WebViewAuthRequest()
                {
                    destination = GlobalSetting.Instance.JwtAuthRedirectUri,
                    jwtToken = credentialsService.AuthToken,
                    ContractAccountId = accountNumber,
                    premiseId = premiseId.ToString(),
                    relativePath = string.Format(GlobalSetting.Instance.SitecoreResumeApplicationRelativePath, premiseId)
                };

                await navigationService.NavigateToAsync("OpenSavedApplicationWebPage", request);
            }
            catch
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Utilities.Constants.AlertTitle);
            }
        }

        /// <summary>
        /// Starting a new application begins from the premises page rather than from this draft.
        /// </summary>
        public async void ExecuteTapStartNewApplication()
        {
           await navigationService.NavigateToAsync("ManageMyPremisesPage");
        }
    }
}
