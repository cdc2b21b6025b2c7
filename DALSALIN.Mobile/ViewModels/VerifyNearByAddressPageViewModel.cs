namespace DALSALIN.Mobile.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Utilities;
    using Xamarin.Forms;

    /// <summary>
    /// Verify Near By Address Page ViewModel
    /// </summary>
    /// <seealso cref="DALSALIN.Mobile.ViewModels.ExtendedViewModelBase" />
    public class VerifyNearByAddressPageViewModel : ExtendedViewModelBase
    {
        private VerifyAddressInfoFormattedAddressMapper selectedAddress;
        private bool isSelectButtonVisible;
        private List<LegacyVerifyAddressInfo> addressList;
        private int listViewHeight;

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public ObservableCollection<VerifyAddressInfoFormattedAddressMapper> Items
        {
            get => items;
            set => items = value;
        }

        private ObservableCollection<VerifyAddressInfoFormattedAddressMapper> items = new ObservableCollection<VerifyAddressInfoFormattedAddressMapper>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VerifyNearByAddressPageViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dialogService">The dialog service.</param>
        public VerifyNearByAddressPageViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.NextButtonCommand = new Command(async () => await this.OnTextChangedClickedAsync());
        }

        /// <summary>
        /// Called when [text changed clicked].
        /// </summary>
        /// <returns>An awaitable <see cref="Task"/></returns>
        public async Task OnTextChangedClickedAsync()
        {
            LegacyVerifyAddressInfo verifyAddressInfo = new LegacyVerifyAddressInfo();
            verifyAddressInfo.SessionId = AppSession.SessionIDForUnauthenticated;
            verifyAddressInfo.TransactionId = AppSession.TransactionID;
            var selectedAddress = this.AddressList.Find(q => q.Id == this.SelectedAddress.VerifyAddressInfo.Id);
            verifyAddressInfo.Id = selectedAddress.Id;
            verifyAddressInfo.Address = new LegacyAddressInfo
            {
                Line1 = selectedAddress.Address.Line1,
                Line2 = selectedAddress.Address.Line2,
                City = selectedAddress.Address.City,
                ZipOrPostalCode = selectedAddress.Address.ZipOrPostalCode
            };
            await this.navigationService.NavigateToAsync("ReportPhoneNumberOutagePage", verifyAddressInfo);
        }

        /// <summary>
        /// Gets or sets the selected address.
        /// </summary>
        /// <value>
        /// The selected address.
        /// </value>
        public VerifyAddressInfoFormattedAddressMapper SelectedAddress
        {
            get => this.selectedAddress;
            set => this.Set(ref this.selectedAddress, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the select button is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectButtonVisible
        {
            get => this.isSelectButtonVisible;
            set => this.Set(ref this.isSelectButtonVisible, value);
        }

        /// <summary>
        /// Gets or sets the address list.
        /// </summary>
        /// <value>
        /// The address list.
        /// </value>
        public List<LegacyVerifyAddressInfo> AddressList
        {
            get => this.addressList;
            set
            {
                this.Set(ref this.addressList, value);
                this.Items.Clear();
                this.addressList?.ForEach(q =>
                {
                    this.Items.Add(new VerifyAddressInfoFormattedAddressMapper 
                    { 
                        VerifyAddressInfo = q, 
                        FormattedAddress = $"{q.Address.Line1} {q.Address.Line2}, {q.Address.City}, {q.Address.ZipOrPostalCode}" 
                    });
                });
                if (this.addressList != null) this.ListViewHeight = this.addressList.Count * 40;
                else this.ListViewHeight = 0;
            }
        }

        /// <summary>
        /// Gets or sets the height of the list view.
        /// </summary>
        /// <value>
        /// The height of the list view.
        /// </value>
        public int ListViewHeight
        {
            get => listViewHeight;
            set => this.Set(ref this.listViewHeight, value);
        }

        /// <summary>
        /// Gets or sets the next button command.
        /// </summary>
        /// <value>
        /// The next button command.
        /// </value>
        public ICommand NextButtonCommand { get; set; }
    }
}
