using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Interfaces
{
    /// <summary>
    /// Backs the account header shared by several pages: the picker, the balance and the
    /// make-payment state for SelectedAccount.
    /// </summary>
    public interface IAccountInfoControlViewModel
    {
        string AccountName { get; set; }

        string AccountNumber { get; set; }

        string Address { get; set; }

        string PaymentBalance { get; set; }

        bool IsAccountsPickerIconVisible { get; set; }

        bool IsMakePaymentBalanceControlContentVisible { get; set; }

        bool IsMakePaymentEnabled { get; set; }

        ObservableCollection<AccountInfo> Accounts { get; set; }

        /// <summary>
        /// Reads from the cache by default. With accountToBeSelected left null, no particular
        /// account is asked for.
        /// </summary>
        Task GetAccountsAndSelectFirstAccount(bool useCache = true, string accountToBeSelected = null);

        Task ContractAccountSelectionChanged(AccountInfo value);

        AccountInfo SelectedAccount { get; set; }

        /// <summary>
        /// Called with the view model of the page now showing. Pair each call with
        /// CurrentPageOnDisappearing.
        /// </summary>
        void CurrentPageOnAppearing(ExtendedViewModelBase currentPageViewModel);
        void CurrentPageOnDisappearing();

        /// <summary>
        /// Should be called after the property is set to the updated contract account
        /// </summary>
        Task InitializeControl(bool useCache, string previousAccountNumber = null);

        /// <summary>
        /// To set the property to Dash, NA, etc
        /// </summary>
        void ResetContent(string type);

        /// <summary>
        /// From the pages, the event will subscribed to change things like make payment url based on events
        /// </summary>
        EventHandler<AccountBase> SelectedAccountEvent { get; set; }
    }
}
