/*
 * Gives pages a single object through which to reach view models and services, all kept in MVVM
 * Light's process-wide SimpleIoc container. The constructor only records registrations: each view
 * model under its own type, and each service as an interface mapped to one class. The first
 * property read, or the first build of a class whose constructor asks for a registered type, makes
 * the container create that instance and resolve its constructor parameters. Every later request
 * gets the same object. Registration therefore has to run before any property is read. Alongside
 * sits a block of string constants, mostly page names, for callers to pass around as keys.
 */
using GalaSoft.MvvmLight.Ioc;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.Services;
using DALSALIN.Mobile.Interfaces.Utilities;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Authentication;
using DALSALIN.Mobile.Services.Cache;
using DALSALIN.Mobile.Services.GeoCoder;
using DALSALIN.Mobile.Services.UserPreference;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validation;
using IOutageService = DALSALIN.Mobile.Interfaces.IOutageService;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Hands out view models and services from SimpleIoc.Default through plain properties so pages
    /// can bind to them. A parameterless GetInstance returns the one cached instance for that type,
    /// so every page reading the same property shares one object and its state for the life of the
    /// process. A view model is not rebuilt when its page is left and opened again, so anything it
    /// holds from the last visit is still there.
    /// </summary>
    public class ViewModelLocator
    {
        #region ContentFileKeys

        /// <summary>
        /// Callers receive the string value, not the constant name, and several values differ from
        /// their names. For example, SetUpSecurityQuestionPageKey is "SetUpSecurityQuestion" and
        /// ForgotUserSuccessPageKey is "ForgotUsernameSuccessPopup", so trace a key by its value.
        /// Because these are const, each value is copied into every compiled caller, and a changed
        /// value reaches another assembly only when that assembly is rebuilt.
        /// </summary>
        public const string LandingPageKey = "LandingPage";
        /// <summary>
        /// Nothing in this class reads these constants; they matter only to the code that receives
        /// them. Most values are the constant name with its trailing Key removed, as OutagesPageKey
        /// gives "OutagesPage". The exceptions noted at single constants below break that pattern,
        /// so copy the value itself when wiring a new caller.
        /// </summary>
        public const string OutagesPageKey = "OutagesPage";
        public const string CreateAccountPageKey = "CreateAccountPage";
        public const string CreateAccountIdentityPageKey = "CreateAccountIdentityPage";
        public const string CreateAccountCredentialsPageKey = "CreateAccountCredentialsPage";
        public const string CreateAccountConfirmationPageKey = "CreateAccountConfirmationPage";

        /// <summary>
        /// Adding a page touches three unlinked places in this class: a constant here, a Register
        /// call in the constructor and a getter below. The compiler checks none of them against the
        /// others. A missing registration shows up only when the getter is first read and
        /// GetInstance throws.
        /// </summary>
        public const string ContactUsLandingPageKey = "ContactUsLandingPage";
        public const string ContactUsFormPageKey = "ContactUsFormPage";
        public const string ContactUsConfirmPageKey = "ContactUsConfirmPage";
        public const string HomePageKey = "HomePage";
        public const string SignInPageKey = "SignInPage";
        public const string SetUpSecurityQuestionPageKey = "SetUpSecurityQuestion";

        public const string BillingAndPaymentPageKey = "BillingAndPaymentPage";

        public const string ForgotUsernamePageKey = "ForgotUsernamePage";
        public const string ForgotPasswordPageKey = "ForgotPasswordPage";
        public const string FAQPageKey = "FAQPage";
        public const string FAQResultsPageKey = "FAQResultsPage";
        public const string AccountInformationPageKey = "AccountInformationPage";
        public const string ForgotUserSuccessPageKey = "ForgotUsernameSuccessPopup";
        public const string ForgotPwdSuccessPageKey = "ForgotPasswordSuccessPopup";

        public const string ReportOutagePageKey = "ReportOutagePage";
        /// <summary>
        /// The value is "OmsOutage", with no Page suffix, unlike the "OutagesPage" and
        /// "ReportOutagePage" values around it.
        /// </summary>
        public const string OmsOutagePageKey = "OmsOutage";

        /// <summary>
        /// Both email verification values end without Page: "EmailVerification" and
        /// "EmailVerificationGreeting". Their constant names also end in Key alone rather than
        /// PageKey.
        /// </summary>
        public const string EmailVerificationKey = "EmailVerification";
        public const string EmailVerificationGreetingKey = "EmailVerificationGreeting";

        /// <summary>
        /// The words in the value run in a different order from the name.
        /// ReportOutagePhoneNumberPageKey holds "ReportPhoneNumberOutagePage", so a search using
        /// the name's word order will not find the value.
        /// </summary>
        public const string ReportOutagePhoneNumberPageKey = "ReportPhoneNumberOutagePage";
        /// <summary>
        /// The value spells NearBy with a capital B, matching the VerifyNearByAddressPageViewModel
        /// type, while the constant name writes Nearby.
        /// </summary>
        public const string VerifyNearbyAddressPageKey = "VerifyNearByAddressPage";
        public const string ConfirmationOutagePageKey = "ConfirmationOutagePage";

        public const string MakePaymentUnauthenticatedPageKey = "MakePaymentUnauthenticatedPage";
        public const string FiServPageKey = "FiServPage";
        public const string PaymentusRedirectPageKey = "PaymentuRedirectPage";

        public const string PowerUsagePageKey = "PowerUsagePage";
        public const string FAQWebViewPageKey = "FAQWebViewPage";
        /// <summary>
        /// PDFPageKey holds "PDFView", not "PDFPage".
        /// </summary>
        public const string PDFPageKey = "PDFView";

        public const string CreatePaymentArrangementPageKey = "CreatePaymentArrangementPage";
        public const string DetailedBillPageKey = "DetailedBillPage";
        public const string PaymentArrangementIneligiblePageKey = "PaymentArrangementIneligiblePage";

        public const string PACancellationConfirmationPageKey = "PACancellationConfirmationPage";
        public const string PaymentArrangementPageKey = "PaymentArrangementPage";



        /// <summary>
        /// From here to StartServiceLandingPageKey, each value equals its constant name without
        /// Key, with one exception at StartServicePersonalIdentifierPageKey.
        /// </summary>
        public const string LeasedServicesInstallationPageKey = "LeasedServicesInstallationPage";
        public const string CancelStartServicePageKey = "CancelStartServicePage";
        public const string CanelStartServiceConfirmationPageKey = "CanelStartServiceConfirmationPage";
        public const string StartDateChangePageKey = "StartDateChangePage";
        public const string ChangeStartServiceDateConfirmationPageKey = "ChangeStartServiceDateConfirmationPage";
        public const string StartServiceServiceAddressPageKey = "StartServiceServiceAddressPage";
        public const string TenantOwnerPageKey = "TenantOwnerPage";
        public const string ManageMyPremisesPageKey = "ManageMyPremisesPage";
        public const string StartServiceCustomerInformationPageKey = "StartServiceCustomerInformationPage";
        /// <summary>
        /// The value inserts Create: "StartServiceCreatePersonalIdentifierPage". That follows the
        /// wording of the StartServiceCreatePersonalIdentifierViewModel type rather than the
        /// constant name.
        /// </summary>
        public const string StartServicePersonalIdentifierPageKey = "StartServiceCreatePersonalIdentifierPage";
        public const string StartServiceStartDateRenewablePageKey = "StartServiceStartDateRenewablePage";
        public const string StartServiceAccountAdditionsPageKey = "StartServiceAccountAdditionsPage";
        public const string LeasedServiceTermsAndConditionPageKey = "LeasedServiceTermsAndConditionPage";
        public const string MyAccountPageKey = "MyAccountPage";
        public const string NotificationsPageKey = "NotificationsPage";
        public const string StartServiceLeasedServicesCustomerInformationPageKey = "StartServiceLeasedServicesCustomerInformationPage";
        public const string StartServiceMailingAddressPageKey = "StartServiceMailingAddressPage";
        public const string StartServiceSummaryPageKey = "StartServiceSummaryPage";
        public const string StartServiceConfirmationPageKey = "StartServiceConfirmationPage";
        public const string StartServiceLandingPageKey = "StartServiceLandingPage";

        public const string StartMoveStopLandingPageKey = "StartMoveStopLandingPage";
        public const string AccountSecurityPageKey = "AccountSecurityPage";
        public const string StopServiceLandingPageKey = "StopServiceLandingPage";
        /// <summary>
        /// The value is "MoveServiceLanding" without Page, while the neighbouring
        /// StopServiceLandingPageKey value keeps it.
        /// </summary>
        public const string MoveServiceLandingPageKey = "MoveServiceLanding";
        public const string StartServiceMailingServiceNavigationPageKey = "StartServiceMailingServiceNavigationPage";

        public const string PaymentArrangementWebPageKey = "PaymentArrangementWebPage";
        public const string BillSettingsPageKey = "BillSettingsPage";

        public const string StopServiceLeasedServiceInstallationPageKey = "StopServiceLeasedServiceInstallationPage";
        public const string StopServiceIntolightPageKey = "StopServiceIntolightPage";
        public const string StopServiceLeasedEquipmentPageKey = "StopServiceLeasedEquipmentPage";
        public const string StopServiceDateSelectionPageKey = "StopServiceDateSelectionPage";
        public const string StopServiceConfirmSummaryPageKey = "StopServiceConfirmSummaryPage";
        public const string ManageApplicationsPageKey = "ManageApplicationsPage";
        public const string ManageApplicationInfoPageKey = "ManageApplicationInfoPage";
        public const string OpenSavedApplicationWebPageKey = "OpenSavedApplicationWebPage";

        public const string EbillEnrollPageKey = "EbillEnrollPage";
        public const string EbillUnenrollPageKey = "EbillUnenrollPage";
        public const string StopServiceSummaryPageKey = "StopServiceSummaryPage";
        public const string TransferServiceConfirmationPageKey = "TransferServiceConfirmationPage";

        /// <summary>
        /// These hold "UpdatePage" and "RedirectPage", while the view model types registered below
        /// with those words are named UpdateAppViewModel and RedirectAppViewModel. Neither name can
        /// be derived from the other.
        /// </summary>
        public const string UpdatePageKey = "UpdatePage";
        public const string RedirectPageKey = "RedirectPage";

        /// <summary>
        /// The constant name writes Notconnected with a lower-case c, but the value is
        /// "NotConnectedPage" with a capital C.
        /// </summary>
        public const string NotconnectedPageKey = "NotConnectedPage";

        #endregion ContentFileKeys

        /// <summary>
        /// Registers every type in SimpleIoc.Default, the process-wide container, so all pages and
        /// view models share one set of registrations. Nothing is built here: SimpleIoc creates
        /// each instance on its first GetInstance call and resolves that instance's constructor
        /// parameters from the container then. The order of the Register calls below therefore does
        /// not matter. What does matter is that every constructor parameter type of a resolved
        /// class is registered by the time that class is first requested, or that first request
        /// throws.
        /// </summary>
        public ViewModelLocator()
        {
            // ExtendedViewModelBase has its own registration and its own cached instance. That
            // instance shares no state with the derived view models registered below, each of
            // which is a separate entry with a separate instance.
            SimpleIoc.Default.Register<ExtendedViewModelBase>();
            // A Register call with one type argument makes that type both the lookup key and the
            // class built. The matching getter must therefore ask for exactly that type; asking
            // for a base class or an interface it implements finds nothing. SimpleIoc also reads
            // the class's constructors at this call, so a class with no public constructor fails
            // here rather than at its first use.
            SimpleIoc.Default.Register<LandingViewModel>();
            SimpleIoc.Default.Register<OutagesViewModel>();
            SimpleIoc.Default.Register<EmailVerificationViewModel>();
            SimpleIoc.Default.Register<EmailVerificationGreetingViewModel>();
            SimpleIoc.Default.Register<OmsOutageViewModel>();
            SimpleIoc.Default.Register<SignInViewModel>();
            // CreateSecurityQuestionViewModal and SetUpSecurityQuestionViewModal are two separate
            // registrations. Each has its own cached instance, so a value set on one is not seen
            // through the other.
            SimpleIoc.Default.Register<CreateSecurityQuestionViewModal>();
            SimpleIoc.Default.Register<SetUpSecurityQuestionViewModal>();
            SimpleIoc.Default.Register<CreateAccountViewModel>();
            // CreateAccountIdentityVM, like CreateAccountConfirmationVM and
            // StartServiceMailingServiceNavigationPageVM, ends in VM rather than ViewModel. The
            // container keys on the exact type, so every lookup must use that name.
            SimpleIoc.Default.Register<CreateAccountIdentityVM>();
            SimpleIoc.Default.Register<ContactUsLandingViewModel>();
            SimpleIoc.Default.Register<ContactUsFormViewModel>();
            SimpleIoc.Default.Register<ContactUsConfirmViewModel>();
            SimpleIoc.Default.Register<CreateAccountCredentialsViewModel>();
            SimpleIoc.Default.Register<HomeViewModel>();

            // When one of these view models is first built, SimpleIoc resolves each constructor
            // parameter by type from the container, building any service it needs that does not
            // exist yet. A whole chain of such builds can run inside that first getter read.
            SimpleIoc.Default.Register<BillingAndPaymentViewModel>();
            SimpleIoc.Default.Register<ForgotUsernameViewModel>();
            SimpleIoc.Default.Register<ForgotPasswordViewModel>();
            SimpleIoc.Default.Register<FAQPageViewModel>();
            SimpleIoc.Default.Register<FAQResultsPageViewModel>();
            SimpleIoc.Default.Register<AccountInformationViewModel>();
            SimpleIoc.Default.Register<ForgotUsernameSuccessPopupViewModel>();
            SimpleIoc.Default.Register<ForgotPasswordSuccessPopupViewModel>();
            SimpleIoc.Default.Register<CreateAccountConfirmationVM>();
            SimpleIoc.Default.Register<ReportOutageViewModel>();
            SimpleIoc.Default.Register<ReportOutagePhoneNumberViewModel>();
            // Only the interface is mapped here, so this view model is found as
            // IOutageNotificationsViewModel. Asking the container for the concrete
            // OutageNotificationsViewModel has no registration to match.
            SimpleIoc.Default.Register<IOutageNotificationsViewModel, OutageNotificationsViewModel>();

            //GeoCoder
            SimpleIoc.Default.Register<IGeoCoder, GeoCode>();

            // These two view models are built only when first requested. If their constructors
            // take IGeoCoder or IOutageService, they receive the same instances that the GeoCoder
            // and OutageService getters return.
            SimpleIoc.Default.Register<VerifyNearByAddressPageViewModel>();
            SimpleIoc.Default.Register<ConfirmationOutageViewModel>();
            SimpleIoc.Default.Register<IDependencyService, DependencyService>();

            // The payment view models registered here each have a getter below. Any of them that
            // takes a helper interface in its constructor receives the one instance mapped a few
            // lines further down, because the order of registration does not affect resolution.
            SimpleIoc.Default.Register<PaymentusRedirectViewModel>();
            SimpleIoc.Default.Register<MakePaymentAuthenticationViewModel>();
            SimpleIoc.Default.Register<MakePaymentUnauthenticatedViewModel>();

            // SimpleIoc allows one class per interface. Registering IAppSettings, or any interface
            // in this list, a second time with a different class throws InvalidOperationException.
            // Swapping an implementation means changing the existing line, not adding another.
            SimpleIoc.Default.Register<IAppSettings, Settings>();
            // IHelper, IAppManager and the helper mapped beside them are both injectable and
            // exposed as getters. A page reading Helper and a view model given IHelper in its
            // constructor therefore hold the same Helper object.
            SimpleIoc.Default.Register<IHelper, Helper>();
            SimpleIoc.Default.Register<IPaymentusHelper, PaymentusHelper>();
            SimpleIoc.Default.Register<IAppManager, AppManager>();
            SimpleIoc.Default.Register<FiServViewModel>();
            SimpleIoc.Default.Register<DetailedBillViewModel>();
            // PAAccountBalanceViewModel has no getter in this class. It is reached only by asking
            // SimpleIoc.Default for it directly, or by declaring it as a constructor parameter of
            // another registered class.
            SimpleIoc.Default.Register<PAAccountBalanceViewModel>();
            SimpleIoc.Default.Register<PACancellationConfirmationViewModel>();
            // As with the outage notifications view model, only the interface is mapped, so this
            // one is resolved through IAccountInfoControlViewModel and not by its concrete type.
            SimpleIoc.Default.Register<IAccountInfoControlViewModel, AccountInfoControlViewModel>();
            SimpleIoc.Default.Register<CreatePaymentArrangementViewModel>();
            SimpleIoc.Default.Register<PAIneligibleViewModel>();
            SimpleIoc.Default.Register<PaymentArrangementViewModel>();

            // Each view model in this group is a separate shared instance, and nothing in these
            // registrations links one to another. Any data passed from one of these pages to the
            // next travels through code outside this class, such as a shared service or a
            // navigation parameter.
            SimpleIoc.Default.Register<StartServiceCreatePersonalIdentifierViewModel>();
            SimpleIoc.Default.Register<StartServiceStartDateRenewableViewModel>();
            SimpleIoc.Default.Register<LeasedServicesInstallationViewModel>();
            SimpleIoc.Default.Register<CanelStartServiceConfirmationViewModel>();
            SimpleIoc.Default.Register<ChangeStartDateConfirmationViewModel>();
            SimpleIoc.Default.Register<CancelStartServiceViewModal>();
            SimpleIoc.Default.Register<StartDateChangeViewModel>();
            SimpleIoc.Default.Register<StartServiceServiceAddressViewModel>();
            SimpleIoc.Default.Register<MyAccountViewModel>();
            SimpleIoc.Default.Register<LeasedServiceTermsAndConditionViewModel>();
            SimpleIoc.Default.Register<StartServiceLeasedServicesCustomerInformationViewModel>();
            SimpleIoc.Default.Register<ManageMyPremisesViewModel>();
            SimpleIoc.Default.Register<TenantOwnerViewModel>();
            SimpleIoc.Default.Register<StartServiceMailingAddressViewModel>();
            // NotificationsViewModel is a concrete view model registration, distinct from the
            // INotificationService mapping just below. The NotificationsViewModel and
            // NotificationService getters return two unrelated objects.
            SimpleIoc.Default.Register<NotificationsViewModel>();
            SimpleIoc.Default.Register<StartServiceAccountAdditionsViewModel>();
            SimpleIoc.Default.Register<StartServiceSummaryViewModel>();

            // Resolving INotificationService yields NotificationService. The NotificationService
            // getter and any constructor that takes INotificationService share that object.
            SimpleIoc.Default.Register<INotificationService, NotificationService>();
            SimpleIoc.Default.Register<StartServiceConfirmationPageViewModel>();
            SimpleIoc.Default.Register<StartServiceLandingPageViewModel>();
            SimpleIoc.Default.Register<StartMoveStopLandingPageViewModel>();
            SimpleIoc.Default.Register<AccountSecurityViewModel>();
            SimpleIoc.Default.Register<StopServiceLandingViewModel>();
            SimpleIoc.Default.Register<MoveServiceLandingViewModel>();
            SimpleIoc.Default.Register<ManageApplicationsViewModel>();
            SimpleIoc.Default.Register<ManageApplicationInfoViewModel>();
            SimpleIoc.Default.Register<StartServiceMailingServiceNavigationPageVM>();

            // The stop-service view models from here down are separate registrations with separate
            // instances. None receives another as a constructor argument unless its own
            // constructor declares that type.
            SimpleIoc.Default.Register<BillSettingsViewModel>();
            SimpleIoc.Default.Register<StopServiceLeasedServiceInstallationViewModel>();
            SimpleIoc.Default.Register<StopServiceIntolightViewModel>();
            SimpleIoc.Default.Register<StopServiceLeasedEquipmentViewModel>();
            SimpleIoc.Default.Register<StopServiceDateSelectionViewModel>();
            SimpleIoc.Default.Register<StopServiceSummaryViewModel>();
            SimpleIoc.Default.Register<StopServiceConfirmSummaryViewModel>();
            SimpleIoc.Default.Register<TransferServiceConfirmationViewModel>();
            SimpleIoc.Default.Register<EbillEnrollViewModel>();
            SimpleIoc.Default.Register<EbillUnenrollViewModel>();
            // Of the four interface mappings from here down, only the content service and
            // IBiometricAuthenticationService have getters in this class. IInteractionRecord and
            // IPushNotificationDevice are reached only through constructor injection or a direct
            // container call.
            SimpleIoc.Default.Register<ISitecoreContentService, SitecoreContentService>();
            SimpleIoc.Default.Register<IInteractionRecord, InteractionRecord>();
            SimpleIoc.Default.Register<IPushNotificationDevice, PushNotificationDevice>();
            SimpleIoc.Default.Register<IBiometricAuthenticationService, BiometricAuthenticationService>();

            // Register services
            SimpleIoc.Default.Register<IRequestProvider, RequestProviderForMicroServices>();
            // Any service here that takes IRequestProvider in its constructor receives the one
            // RequestProviderForMicroServices instance registered just before this line.
            SimpleIoc.Default.Register<IAuthenticationService, AuthenticationService>();
            // IAccountService is created on the first read of the AccountService getter or the
            // first build of a class that takes it. That instance, together with whatever request
            // provider it was given, is reused from then on.
            SimpleIoc.Default.Register<IAccountService, AccountService>();
            SimpleIoc.Default.Register<ICustomerService, CustomerService>();
            // IOutageService here is the alias declared in the using directives, which pins it to
            // the IOutageService in the Interfaces namespace even though other namespaces are
            // imported. The OutageService getter uses the same alias, so the registration and the
            // lookup name one type.
            SimpleIoc.Default.Register<IOutageService, OutageService>();
            SimpleIoc.Default.Register<IAddressService, AddressService>();
            SimpleIoc.Default.Register<INotificationService, NotificationService>();
            // IInstallmentService and IInstallationService are two distinct interfaces mapped to
            // distinct classes. Only IInstallmentService has a getter below; IInstallationService
            // is reached through constructor injection or a direct container call.
            SimpleIoc.Default.Register<IInstallmentService, InstallmentService>();
            SimpleIoc.Default.Register<IInstallationService, InstallationService>();
            SimpleIoc.Default.Register<IGeneralInformationService, GeneralInformationService>();
            // The three timer activities are resolved as single shared instances. A timer started
            // through one getter or constructor parameter is the same object that another caller
            // stops or reads.
            SimpleIoc.Default.Register<IOutagesNotificationTimerActivity, OutagesNotificationTimerActivity>();
            SimpleIoc.Default.Register<IOutagesTimerActivity, OutagesTimerActivity>();
            SimpleIoc.Default.Register<ISessionTimerActivity, SessionTimerActivity>();

            SimpleIoc.Default.Register<PDFViewModel>();
            // ICredentialsService is both injectable and exposed through the CredentialsService
            // getter, and both routes share one CredentialsService object.
            SimpleIoc.Default.Register<ICredentialsService, CredentialsService>();
            // Every consumer that asks for ICache receives the same Cache object.
            SimpleIoc.Default.Register<ICache, Cache>();

            // The calculator and the three validation mappings from here down have no getters in
            // this class; they are reached through constructor injection or a direct container
            // call. Because each is a single shared instance, any field one of them sets during a
            // call is still set for the next caller.
            SimpleIoc.Default.Register<IPaymentArrangementCalculator, PaymentArrangementCalculator>();
            SimpleIoc.Default.Register<ILeasedServiceAvailabilityValidation, LeasedServiceAvailabilityValidation>();
            SimpleIoc.Default.Register<IIntoLightPageValidation, IntoLightPageValidation>();
            SimpleIoc.Default.Register<IPremiseCheck, PremiseCheck>();

            SimpleIoc.Default.Register<UpdateAppViewModel>();
            SimpleIoc.Default.Register<RedirectAppViewModel>();
        }

        /// <summary>
        /// No getter keeps a field of its own; each read goes back to the container. Repeated reads
        /// cost a lookup but always return the same cached instance, so comparing two reads by
        /// reference holds.
        /// </summary>
        public IAppSettings Settings
        {
            get
            {
                // The first read of Settings builds the Settings object mapped to IAppSettings. A
                // failure in its constructor surfaces here at the getter read, not in the
                // ViewModelLocator constructor.
                return SimpleIoc.Default.GetInstance<IAppSettings>();
            }
        }

        public IPaymentusHelper PaymentusHelper
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IPaymentusHelper>();
            }
        }

        public IHelper Helper
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IHelper>();
            }
        }

        /// <summary>
        /// The property shares its name with the AppManager class, but the lookup is by
        /// IAppManager, so it returns whatever class the constructor maps to that interface.
        /// </summary>
        public IAppManager AppManager
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IAppManager>();
            }
        }

        /// <summary>
        /// IDalsalinNavigationService is not registered in this constructor. It has to be in
        /// SimpleIoc.Default before this property is first read, otherwise GetInstance throws.
        /// </summary>
        public IDalsalinNavigationService Navigation
        {
            get
            {
                // The lookup asks for the navigation interface under the default key. The object
                // registered elsewhere must therefore be registered under this interface, not only
                // under its own class.
                return SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
            }
        }

        /// <summary>
        /// The MVVM Light IDialogService is not registered in this constructor either. It must be
        /// registered in SimpleIoc.Default before this property is read, or the lookup throws.
        /// </summary>
        public GalaSoft.MvvmLight.Views.IDialogService DialogService
        {
            get
            {
                // The type is written with its full namespace, so this lookup always targets the
                // MVVM Light interface regardless of any type named IDialogService in the imported
                // namespaces.
                return SimpleIoc.Default.GetInstance<GalaSoft.MvvmLight.Views.IDialogService>();
            }
        }

        public IOutagesNotificationTimerActivity OutagesNotificationTimerActivity
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IOutagesNotificationTimerActivity>();
            }
        }

        public IOutagesTimerActivity OutagesTimerActivity
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IOutagesTimerActivity>();
            }
        }

        public ISessionTimerActivity SessionTimerActivity
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ISessionTimerActivity>();
            }
        }

        public IAccountService AccountService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IAccountService>();
            }
        }

        public INotificationService NotificationService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<INotificationService>();
            }
        }

        /// <summary>
        /// Gets the IAuthenticationService.
        /// </summary>
        /// <value>
        /// The authentication service.
        /// </value>
        public IAuthenticationService AuthenticationService
        {
            get
            {
                // Reading AuthenticationService resolves it together with its constructor
                // dependencies. If it takes IRequestProvider, the shared request provider may be
                // created as a side effect of this read.
                return SimpleIoc.Default.GetInstance<IAuthenticationService>();
            }
        }

        /// <summary>
        /// Gets the customer service.
        /// </summary>
        /// <value>
        /// The customer service.
        /// </value>
        public ICustomerService CustomerService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ICustomerService>();
            }
        }

        /// <summary>
        /// Several properties are named differently from the type they return: GeneralInfoService,
        /// MyAccount, ManageMyPremises, TenantOwner, StartServiceDateRenewableViewModel and
        /// stopServiceLeasedEquipmentViewModel. Bindings go by property name, including case, so
        /// renaming a property changes what every caller must use.
        /// </summary>
        public IGeneralInformationService GeneralInfoService
        {
            get { return SimpleIoc.Default.GetInstance<IGeneralInformationService>(); }
        }

        /// <summary>
        /// Gets the Outages service
        /// </summary>
        public IOutageService OutageService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IOutageService>();
            }
        }

        /// <summary>
        /// Gets the Address service
        /// </summary>
        public IAddressService AddressService
        {
            get { return SimpleIoc.Default.GetInstance<IAddressService>(); }
        }

        /// <summary>
        /// Gets the GeoCoder service
        /// </summary>
        public IGeoCoder GeoCoder
        {
            get { return SimpleIoc.Default.GetInstance<IGeoCoder>(); }
        }

        /// <summary>
        /// Gets the IDependencyService.
        /// </summary>
        /// <value>
        /// The dependency service.
        /// </value>
        public IDependencyService DependencyService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IDependencyService>();
            }
        }

        /// <summary>
        /// Gets the credentials service.
        /// </summary>
        /// <value>
        /// The credentials service.
        /// </value>
        public ICredentialsService CredentialsService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ICredentialsService>();
            }
        }

        public IInstallmentService InstallmentService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IInstallmentService>();
            }
        }

        public ISitecoreContentService SitecoreContentService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ISitecoreContentService>();
            }
        }

        public LandingViewModel LandingViewModel
        {
            get
            {
                // If a view model's constructor takes the navigation interface or the MVVM Light
                // IDialogService, its first read through a getter fails unless those are already
                // registered. The ViewModelLocator constructor registers neither of them.
                return SimpleIoc.Default.GetInstance<LandingViewModel>();
            }
        }

        public MyAccountViewModel MyAccount
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MyAccountViewModel>();
            }
        }

        public ManageMyPremisesViewModel ManageMyPremises
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ManageMyPremisesViewModel>();
            }
        }

        public TenantOwnerViewModel TenantOwner
        {
            get
            {
                return SimpleIoc.Default.GetInstance<TenantOwnerViewModel>();
            }
        }

        public OutagesViewModel OutagesViewModel
        {
            get { return SimpleIoc.Default.GetInstance<OutagesViewModel>(); }
        }

        public OmsOutageViewModel OmsOutageViewModel
        {
            get { return SimpleIoc.Default.GetInstance<OmsOutageViewModel>(); }
        }

        public SignInViewModel SignInViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<SignInViewModel>();
            }
        }

        /// <summary>
        /// The property name keeps the ViewModal spelling of its type, as does
        /// CreateSecurityQuestionViewModal below. Both are the exact type names the container keys
        /// on.
        /// </summary>
        public SetUpSecurityQuestionViewModal SetUpSecurityQuestionViewModal
        {
            get
            {
                return SimpleIoc.Default.GetInstance<SetUpSecurityQuestionViewModal>();
            }
        }

        public CreateSecurityQuestionViewModal CreateSecurityQuestionViewModal
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CreateSecurityQuestionViewModal>();
            }
        }

        public UpdateAppViewModel UpdateAppViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<UpdateAppViewModel>();
            }
        }

        public RedirectAppViewModel RedirectAppViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<RedirectAppViewModel>();
            }
        }

        public HomeViewModel HomeViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<HomeViewModel>();
            }
        }

        public CreateAccountViewModel CreateAccountViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CreateAccountViewModel>();
            }
        }

        public CreateAccountIdentityVM CreateAccountIdentityVM
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CreateAccountIdentityVM>();
            }
        }

        public CreateAccountCredentialsViewModel CreateAccountCredentialsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CreateAccountCredentialsViewModel>();
            }
        }

        public BillingAndPaymentViewModel BillingAndPaymentViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<BillingAndPaymentViewModel>();
            }
        }

        /// <summary>
        /// ForgotUsernameViewModel and ForgotUsernameSuccessPopupViewModel, further down, are
        /// distinct objects. A value set on one reaches the other only if code copies it across.
        /// </summary>
        public ForgotUsernameViewModel ForgotUsernameViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ForgotUsernameViewModel>();
            }
        }

        public ForgotPasswordViewModel ForgotPasswordViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ForgotPasswordViewModel>();
            }
        }

        public FAQPageViewModel FAQPageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<FAQPageViewModel>();
            }
        }

        public FAQResultsPageViewModel FAQResultsPageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<FAQResultsPageViewModel>();
            }
        }

        public AccountInformationViewModel AccountInformationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AccountInformationViewModel>();
            }
        }

        public ForgotUsernameSuccessPopupViewModel ForgotUsernameSuccessPopupViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ForgotUsernameSuccessPopupViewModel>();
            }
        }

        public ForgotPasswordSuccessPopupViewModel ForgotPasswordSuccessPopupViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ForgotPasswordSuccessPopupViewModel>();
            }
        }

        public CreateAccountConfirmationVM CreateAccountConfirmationVM
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CreateAccountConfirmationVM>();
            }
        }

        public ReportOutageViewModel ReportOutageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReportOutageViewModel>();
            }
        }

        public ReportOutagePhoneNumberViewModel ReportOutagePhoneNumberViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ReportOutagePhoneNumberViewModel>();
            }
        }


        /// <summary>
        /// The property is typed as the interface, so C# callers see only
        /// IOutageNotificationsViewModel members unless they cast. The object returned is the
        /// OutageNotificationsViewModel mapped to that interface in the constructor.
        /// </summary>
        public IOutageNotificationsViewModel OutageNotificationsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IOutageNotificationsViewModel>();
            }
        }

        public VerifyNearByAddressPageViewModel VerifyNearByAddressPageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<VerifyNearByAddressPageViewModel>();
            }
        }

        public ConfirmationOutageViewModel ConfirmationOutageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ConfirmationOutageViewModel>();
            }
        }

        public PaymentusRedirectViewModel PaymentusRedirectViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<PaymentusRedirectViewModel>();
            }
        }

        public MakePaymentAuthenticationViewModel MakePaymentAuthenticationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MakePaymentAuthenticationViewModel>();
            }
        }

        public MakePaymentUnauthenticatedViewModel MakePaymentUnauthenticatedViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MakePaymentUnauthenticatedViewModel>();
            }
        }

        public FiServViewModel FiServViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<FiServViewModel>();
            }
        }

        public PDFViewModel PDFViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<PDFViewModel>();
            }
        }

        public CreatePaymentArrangementViewModel CreatePaymentArrangementViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CreatePaymentArrangementViewModel>();
            }
        }

        public DetailedBillViewModel DetailedBillViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DetailedBillViewModel>();
            }
        }

        public PACancellationConfirmationViewModel PACancellationConfirmationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<PACancellationConfirmationViewModel>();
            }
        }

        public PAIneligibleViewModel PAIneligibleViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<PAIneligibleViewModel>();
            }
        }

        public PaymentArrangementViewModel PaymentArrangementViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<PaymentArrangementViewModel>();
            }
        }

        public StartServiceCreatePersonalIdentifierViewModel StartServiceCreatePersonalIdentifierViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceCreatePersonalIdentifierViewModel>();
            }
        }

        /// <summary>
        /// The property drops the second Start from the type name:
        /// StartServiceDateRenewableViewModel returns a StartServiceStartDateRenewableViewModel.
        /// </summary>
        public StartServiceStartDateRenewableViewModel StartServiceDateRenewableViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceStartDateRenewableViewModel>();
            }
        }

        public LeasedServicesInstallationViewModel LeasedServicesInstallationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<LeasedServicesInstallationViewModel>();
            }
        }

        public CanelStartServiceConfirmationViewModel CanelStartServiceConfirmationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CanelStartServiceConfirmationViewModel>();
            }
        }

        public ChangeStartDateConfirmationViewModel ChangeStartDateConfirmationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ChangeStartDateConfirmationViewModel>();
            }
        }

        public CancelStartServiceViewModal CancelStartServiceViewModal
        {
            get
            {
                return SimpleIoc.Default.GetInstance<CancelStartServiceViewModal>();
            }
        }

        public StartDateChangeViewModel StartDateChangeViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartDateChangeViewModel>();
            }
        }

        public StartServiceServiceAddressViewModel StartServiceServiceAddressViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceServiceAddressViewModel>();
            }
        }

        public StartServiceAccountAdditionsViewModel StartServiceAccountAdditionsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceAccountAdditionsViewModel>();
            }
        }

        public LeasedServiceTermsAndConditionViewModel LeasedServiceTermsAndConditionViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<LeasedServiceTermsAndConditionViewModel>();
            }
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<NotificationsViewModel>();
            }
        }

        public AccountSecurityViewModel AccountSecurityViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<AccountSecurityViewModel>();
            }
        }

        public StartServiceLeasedServicesCustomerInformationViewModel StartServiceLeasedServicesCustomerInformationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceLeasedServicesCustomerInformationViewModel>();
            }
        }

        public StartServiceMailingAddressViewModel StartServiceMailingAddressViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceMailingAddressViewModel>();
            }
        }

        public StartServiceSummaryViewModel StartServiceSummaryViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceSummaryViewModel>();
            }
        }

        public StartServiceConfirmationPageViewModel StartServiceConfirmationPageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceConfirmationPageViewModel>();
            }
        }

        public StartServiceLandingPageViewModel StartServiceLandingPageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceLandingPageViewModel>();
            }
        }

        public StartMoveStopLandingPageViewModel StartMoveStopLandingPageViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartMoveStopLandingPageViewModel>();
            }
        }

        public MoveServiceLandingViewModel MoveServiceLandingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MoveServiceLandingViewModel>();
            }
        }

        public StopServiceLandingViewModel StopServiceLandingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceLandingViewModel>();
            }
        }

        public BillSettingsViewModel BillSettingsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<BillSettingsViewModel>();
            }
        }

        public StopServiceLeasedServiceInstallationViewModel StopServiceLeasedServiceInstallationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceLeasedServiceInstallationViewModel>();
            }
        }

        public StopServiceIntolightViewModel StopServiceIntolightViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceIntolightViewModel>();
            }
        }

        public StopServiceLeasedEquipmentViewModel stopServiceLeasedEquipmentViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceLeasedEquipmentViewModel>();
            }
        }

        public StopServiceDateSelectionViewModel StopServiceDateSelectionViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceDateSelectionViewModel>();
            }
        }

        /// <summary>
        /// EbillEnrollViewModel and EbillUnenrollViewModel, below, each have their own registration
        /// and instance, so those two pages share no state through this class.
        /// </summary>
        public EbillEnrollViewModel EbillEnrollViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EbillEnrollViewModel>();
            }
        }

        public EbillUnenrollViewModel EbillUnenrollViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EbillUnenrollViewModel>();
            }
        }

        /// <summary>
        /// StopServiceConfirmSummaryViewModel and StopServiceSummaryViewModel, below, are two
        /// separate registrations with separate instances. Reading one never returns the other,
        /// despite the similar names.
        /// </summary>
        public StopServiceConfirmSummaryViewModel StopServiceConfirmSummaryViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceConfirmSummaryViewModel>();
            }
        }

        public StopServiceSummaryViewModel StopServiceSummaryViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StopServiceSummaryViewModel>();
            }
        }

        /// <summary>
        /// The property name matches the type name exactly, including the VM ending.
        /// </summary>
        public StartServiceMailingServiceNavigationPageVM StartServiceMailingServiceNavigationPageVM
        {
            get
            {
                return SimpleIoc.Default.GetInstance<StartServiceMailingServiceNavigationPageVM>();
            }
        }

        public ManageApplicationsViewModel ManageApplicationsViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ManageApplicationsViewModel>();
            }
        }

        public ManageApplicationInfoViewModel ManageApplicationInfoViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ManageApplicationInfoViewModel>();
            }
        }

        public TransferServiceConfirmationViewModel TransferServiceConfirmationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<TransferServiceConfirmationViewModel>();
            }
        }

        public ContactUsLandingViewModel ContactUsLandingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ContactUsLandingViewModel>();
            }
        }

        public ContactUsFormViewModel ContactUsFormViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ContactUsFormViewModel>();
            }
        }

        public ContactUsConfirmViewModel ContactUsConfirmViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ContactUsConfirmViewModel>();
            }
        }

        /// <summary>
        /// EmailVerificationViewModel and EmailVerificationGreetingViewModel are separate
        /// registrations. Reading one does not create the other unless its constructor asks for
        /// that type.
        /// </summary>
        public EmailVerificationViewModel EmailVerificationViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EmailVerificationViewModel>();
            }
        }

        public EmailVerificationGreetingViewModel EmailVerificationGreetingViewModel
        {
            get
            {
                return SimpleIoc.Default.GetInstance<EmailVerificationGreetingViewModel>();
            }
        }

        /// <summary>
        /// Gets the Extended ViewModelBase
        /// </summary>
        public ExtendedViewModelBase ExtendedViewModelBase
        {
            get
            {
                return SimpleIoc.Default.GetInstance<ExtendedViewModelBase>();
            }
        }
        /// <summary>
        /// Gets the Biometric feature detail
        /// </summary>
        public IBiometricAuthenticationService BiometricAuthentication
        {
            get
            {
                // Returns the same shared BiometricAuthenticationService that classes taking
                // IBiometricAuthenticationService receive. The property name drops the word
                // Service from the interface name.
                return SimpleIoc.Default.GetInstance<IBiometricAuthenticationService>();
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
