namespace DALSALIN.Mobile.ViewModels
{
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Services;

    /// <summary>
    /// Power Usage View Model class
    /// </summary>
    public class PowerUsageViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerUsageViewModel"/> class
        /// </summary>
        /// <param name="navigationService">Represents the navigation service.</param>
        /// <param name="accountService">Represents the account service.</param>
        /// <param name="customerService">Represents the customer service.</param>
        /// <param name="appManager">Represents the app manager.</param>
        /// <param name="dialogService">Represents the dialog service.</param>
        public PowerUsageViewModel(
                                        IDalsalinNavigationService navigationService,
                                        IAccountService accountService,
                                        ICustomerService customerService,
                                        IAppManager appManager,
                                        IDialogService dialogService)
                                        : base(navigationService, dialogService)
        {
        }
    }
}
