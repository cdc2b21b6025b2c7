/*
 * Observable row for a billing or payment activity. It is built on MVVM Light's ObservableObject,
 * so bound views refresh when a property changes. Each field-backed property raises its change
 * notification through Set. BillInfo and PaymentInfo are plain auto-properties and raise no
 * notification.
 */
using System;
using System.Globalization;
using GalaSoft.MvvmLight;

namespace DALSALIN.Mobile.Models {
    public class BillingAndPayment : ObservableObject {
        DateTime date;
        string activity;
        string amount;
        string type;
        string paymentDueDate;
        string activityType;
        string id;

        public DateTime Date {
            get { return date; }
            // Setting Date must also notify BillDate, because BillDate is computed from the date
            // field and has no setter of its own to raise the change.
            set { Set(ref date, value);
                RaisePropertyChanged(() => BillDate);
            }
        }
        public string BillDate
        {
            // Fixed en-US culture with the M/d/yy pattern gives month/day/two-digit-year text on
            // any device culture.
            get { return date.ToString("M/d/yy", new CultureInfo("en-US"));}
        }
        public string Activity {
            get { return activity; }
            set { Set(ref activity, value); }
        }

        public string Id {
            get { return id; }
            set { Set(ref id, value); }
        }

        public string ActivityType {
            get { return activityType; }
            set { Set(ref activityType, value); }
        }
        public string Amount {
            get { return amount; }
            set { Set(ref amount, value); }
        }
        public string Type {
            get { return type; }
            set { Set(ref type, value); }
        }
        public string PaymentDueDate {
            get { return paymentDueDate; }
            set { Set(ref paymentDueDate, value); }
        }
        public Statement BillInfo { get; set; }
        public Payment PaymentInfo { get; set; }
    }
}
