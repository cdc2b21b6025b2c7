/*
 * Declares a balance panel: due amount, raw and formatted due date, a missed bill alert, the
 * signed-in email, and a make-payment command. The button's visibility is held in a separate flag.
 */
using GalaSoft.MvvmLight.Command;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Interfaces
    {
    public interface IPAAccountBalanceViewModel
    {
        double DueAmount { get; set; }
        string DueDate { get; set; }
        string FormattedDueDate { get; set; }
        string MissedBillAlert { get; set; }
        string LoggedInEmail { get; set; }
        bool CanMakePaymentButtonVisible { get; set; }

        RelayCommand TapMakePayment { get; set; }

        void OnAppearing(ExtendedViewModelBase extendedViewModelBase);

        void Ondisappering();
    }
}
