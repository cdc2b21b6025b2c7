/*
 * Three bindable data holders for the payment arrangement list: HeaderModel and FooterModel carry
 * the column heading and total texts, and InstallmentSource carries one row's serial number,
 * formatted due date and amount. Each setter stores the value and then raises PropertyChanged with
 * the property's name, so a bound view refreshes just that field. No setter compares the old and
 * new values, so assigning the same value again still raises the event.
 */
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.ViewModels
{
    public class HeaderModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backs DueDateHeaderText; the event carries the property's name, not this field's.
        /// </summary>
        private string dueDate;
        private string amount;

        public string DueDateHeaderText
        {
            get
            {
                return this.dueDate;
            }
            set
            {
                this.dueDate = value;
                this.NotifyPropertyChanged("DueDateHeaderText");
            }
        }

        public string AmountHeaderText
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
                this.NotifyPropertyChanged("AmountHeaderText");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter passes the name explicitly, so the CallerMemberName default is not used
        /// here. With no subscribers the event is null and nothing is raised.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class FooterModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string totalCharges;
        private string amountTotal;

        public string TotalChargesFooterText
        {
            get
            {
                return this.totalCharges;
            }
            set
            {
                this.totalCharges = value;
                this.NotifyPropertyChanged("TotalChargesFooterText");
            }
        }

        public string AmountTotalFooterText
        {
            get
            {
                return this.amountTotal;
            }
            set
            {
                this.amountTotal = value;
                this.NotifyPropertyChanged("AmountTotalFooterText");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class InstallmentSource : System.ComponentModel.INotifyPropertyChanged
    {
        private string dueDate;
        /// <summary>
        /// Kept as a double so PaymentArrangementViewModel.SetUpFooter can sum the row amounts into
        /// the footer total.
        /// </summary>
        private double amountDue;
        /// <summary>
        /// Assigned 1, 2, 3 and so on in list order by
        /// PaymentArrangementViewModel.CreateInstallments.
        /// </summary>
        private int serialId;

        public int SerialId
        {
            get
            {
                return this.serialId;
            }
            set
            {
                this.serialId = value;
                this.NotifyPropertyChanged("SerialId");
            }
        }

        public string DueDate
        {
            get
            {
                return this.dueDate;
            }
            set
            {
                this.dueDate = value;
                this.NotifyPropertyChanged("DueDate");
            }
        }

        public double AmountDue
        {
            get
            {
                return this.amountDue;
            }
            set
            {
                this.amountDue = value;
                this.NotifyPropertyChanged("AmountDue");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same pattern as the other two classes: raised for every assignment, including one that
        /// repeats the current value.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
