/*
 * Drives the first step of creating an online account. The user enters a bill name and an account
 * number, and each is held in a ValidatableObject with its own rules. The Next command looks the
 * account up through the customer service. If nothing is found, a not-found alert is shown. If a
 * web account already exists, the user chooses between trying again and recovering the username.
 * Otherwise the collected info goes to the credentials page. The field initializers create both
 * objects without rules, so rules exist only after ResetPage or OnCancelClicked has run.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Views;
using Microsoft.AppCenter.Crashes;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class CreateAccountViewModel : ExtendedViewModelBase, ICreateAccountViewModel
    {
        private ICustomerService customerService;
        private IHelper helper;
        private string destinationPage;
        private ValidatableObject<string> nameAsPerBill = new ValidatableObject<string>();
        private ValidatableObject<string> accountNumber = new ValidatableObject<string>();

        public CreateAccountViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper,
                                      ICustomerService customerService) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.helper = helper;
            this.customerService = customerService;
            // Each async handler is wrapped in a Command lambda. OnNextClickedAsync catches its
            // own exceptions, so failures in Next never escape the command.
            AccountNumberHelpCommand = new Command(OnAccountNumberHelpTapped);
            NextCommand = new Command(async () => await OnNextClickedAsync());
            CancelCommand = new Command(OnCancelClicked);
            LoadMoreCommand = new Command<object>(OnLoadMoreTapped);
            TapCreateAccountInfoIcon = new Command<object>(OnTapCreateAccountInfoIcon);
            TapEnergyMoreHelp = new Command(async () => await OnTapEnergyMoreHelpAsync());
            TapOutageMoreHelp = new Command(async () => await OnTapOutageMoreHelpAsync());
            TapPaymentMoreHelp = new Command(async () => await OnTapPaymentMoreHelpAsync());
            ValidateNameCommand = new Command(OnNameAsPerBillChanging);
            ValidateAccountNumberCommand = new Command(OnAccountNumberChanging);
        }

        /// <summary>
        /// When set, this page name travels with the account info to the credentials page.
        /// </summary>
        public string DestinationPage
        {
            get => destinationPage;
            set => Set(ref destinationPage, value);
        }

        public ValidatableObject<string> NameAsPerBill
        {
            get => nameAsPerBill;
            set => Set(ref nameAsPerBill, value);
        }

        public ValidatableObject<string> AccountNumber
        {
            get => accountNumber;
            set => Set(ref accountNumber, value);
        }

        public ICommand ValidateNameCommand { get; set; }
        public ICommand ValidateAccountNumberCommand { get; set; }
        public ICommand ValidateAccountNumberAndNameCommand { get; set; }
        public ICommand AccountNumberHelpCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand LoadMoreCommand { get; set; }
        public ICommand TapCreateAccountInfoIcon { get; set; }
        public ICommand TapEnergyMoreHelp { get; set; }
        public ICommand TapOutageMoreHelp { get; set; }
        public ICommand TapPaymentMoreHelp { get; set; }
        /// <summary>
        /// Replaces both objects through the setters, which raise change notifications, before
        /// adding rules. The Add methods write to the fields, so they must run after the swap to
        /// reach the new instances, and rules never pile up on an old object.
        /// </summary>
        public void ResetPage()
        {
            NameAsPerBill = new ValidatableObject<string>();
            AccountNumber = new ValidatableObject<string>();

            AddValidationsToNameAsPerBill();
            AddValidationsToAccountNumber();
        }

        /// <summary>
        /// Opens an external web page through the helper rather than navigating inside the app.
        /// </summary>
        public async Task OnTapEnergyMoreHelpAsync()
        {
            await helper.OpenUrlAsync("https://energy-provider.example/savingsandenergycenter/Pages/default.aspx");
        }

        /// <summary>
        /// Both FAQ handlers open the same FAQ results page and differ only in the topic string
        /// passed as its parameter.
        /// </summary>
        public async Task OnTapOutageMoreHelpAsync()
        {
            await navigationService.NavigateToAsync("FAQResultsPage", parameter: "Profile and Alerts");
        }

        public async Task OnTapPaymentMoreHelpAsync()
        {
            await navigationService.NavigateToAsync("FAQResultsPage", parameter: "Billing and Payments");
        }

        /// <summary>
        /// The name must be non-empty and match ^\D+$, which needs at least one character and
        /// rejects any digit. For example, "Jane Doe" passes while "Jane2" fails the pattern rule.
        /// </summary>
        public void AddValidationsToNameAsPerBill()
        {
            nameAsPerBill.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Constants.NameAsPerBillRequiredMessage
            });
            nameAsPerBill.Validations.Add(new RegexPatternMatchRule<string>
            {
                ValidationMessage = Constants.NameAsPerBillValidationErrorMessage,
                RegexPatternTobeMatched = @"^\D+$"
            });
        }

        /// <summary>
        /// The account number must be non-empty and contain only digits. Its length must equal
        /// Constants.AccountNumberLength, because that one constant is used as both the minimum and
        /// the maximum.
        /// </summary>
        public void AddValidationsToAccountNumber()
        {
            accountNumber.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = Constants.AccountNumberRequiredMessage
            });
            accountNumber.Validations.Add(new RegexPatternMatchRule<string>
            {
                RegexPatternTobeMatched = @"^[0-9]+$",
                ValidationMessage = Constants.AccountNumberValidationErrorMessage
            });
            accountNumber.Validations.Add(new RangeValidationRule<string>
            {
                MinimumLength = Constants.AccountNumberLength,
                MaxLength = Constants.AccountNumberLength,
                ValidationMessage = Constants.AccountNumberValidationErrorMessage
            });
        }

        /// <summary>
        /// Method to verify the Name
        /// </summary>
        public void OnNameAsPerBillChanging()
        {
            // Runs every rule attached to the name, so it does nothing useful before the rules
            // have been added.
            nameAsPerBill.Validate();
        }

        /// <summary>
        /// Method to verify the AccountNumber
        /// </summary>
        public void OnAccountNumberChanging()
        {
            accountNumber.Validate();
        }

        public void OnAccountNumberHelpTapped()
        {
        }

        /// <summary>
        /// Used as the dialog callback. The confirm button "Try Again" yields true and leaves the
        /// user on this page, while "Forgot Username" yields false and navigates away.
        /// </summary>
        private async Task DoActionAsync(bool tryAgain)
        {
            if (tryAgain == false)
            {
                await navigationService.NavigateToAsync("ForgotUsernamePage");
            }
        }

        public async Task OnNextClickedAsync()
        {
            try
            {
                // Shows the busy state. Every return path and each catch below sets it back to
                // false.
                IsActivityInProgress = true;
                // IsValid is read as it stands. When either field is not valid, the else branch
                // runs Validate on both fields instead of calling the service.
                if (NameAsPerBill.IsValid == true && AccountNumber.IsValid == true)
                {
                    CreateAccountInfo accountInfo = new CreateAccountInfo();
                    // Only the name has its trailing whitespace trimmed; the account number is
                    // sent exactly as entered.
                    accountInfo.NameAsPerBill = nameAsPerBill.Value.TrimEnd();
                    accountInfo.AccountNumber = accountNumber.Value;

                    CustomerLookUp customerLookUpRes = await customerService.GetBpIdAsync(accountInfo);
                    // A non-null result without a web account falls through and continues the
                    // flow. A null result means the account could not be found.
                    if (customerLookUpRes != null)
                    {
                        if (customerLookUpRes.hasWebAccount)
                        {
                            IsActivityInProgress = false;
                            await dialogService.ShowMessage("An online account already exists for that name and / or account number.", Constants.AlertTitle, "Try Again", "Forgot Username", async (tryAgain) =>
                            {
                                await this.DoActionAsync(tryAgain);
                            });
                            // Returns so the flow stops here and never reaches navigation. The
                            // user's choice is handled later through DoActionAsync.
                            return;
                        }
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await dialogService.ShowMessage(Constants.CannotFindAccountContent, Constants.AlertTitle);
                        return;
                    }
                    // Clears the identity view model's contents before this flow moves on.
                    App.Locator.CreateAccountIdentityVM.ResetContents();
                    // The destination is copied only when one was set, so the info object
                    // otherwise keeps its own value.
                    if (this.DestinationPage != null)
                    {
                        accountInfo.DestinationNavigationPage = this.DestinationPage;
                    }

                    await navigationService.NavigateToAsync("CreateAccountCredentialsPage", parameter: accountInfo);
                }
                else
                {
                    nameAsPerBill.Validate();
                    accountNumber.Validate();
                }

                // Reached both after navigating to the credentials page and after a failed
                // validation.
                IsActivityInProgress = false;
            }
            catch (ServiceAuthenticationException ex)
            {
                IsActivityInProgress = false;
                // Shows the message from the error response when present. Otherwise it falls back
                // to the generic system-issue text.
                await base.ShowAlertDialog(ex?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                // Uses the same fallback pattern as above, but reads the message from the
                // exception's error details.
                await base.ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception ex)
            {
                // Any other exception gets the generic alert. Only this branch records the error
                // through telemetry.
                IsActivityInProgress = false;
                await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(ex, this.GetType(), "OnNextClickedAsync");
            }
        }

        /// <summary>
        /// Does the same work as ResetPage: it clears both inputs and reattaches fresh rules to the
        /// new objects.
        /// </summary>
        public void OnCancelClicked()
        {
            NameAsPerBill = new ValidatableObject<string>();
            AccountNumber = new ValidatableObject<string>();

            AddValidationsToNameAsPerBill();
            AddValidationsToAccountNumber();
        }

        public void OnLoadMoreTapped(object parameter)
        {
        }

        public void OnTapCreateAccountInfoIcon(Object obj)
        {
            // A failure while showing the tooltip is only logged; no alert is shown to the user.
            try
            {
                dialogService.ShowMessage(AppResources.AccountNumberToolTipText, "Account Number Information");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnTapCreateAccountInfoIcon");
            }
        }
    }
}
