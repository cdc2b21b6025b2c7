/*
 * One payment installment. Each setter raises PropertyChanged so bound views refresh when a due
 * date, amount or serial id changes.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.Models
{
    public class Installment : INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Due date kept as a string. The calculator fills it from DateTime.ToString, so its format
        /// follows the current culture.
        /// </summary>
        private string dueDate;


        private double amountDue;


        private int serialId;


        /// <summary>
        /// Second due-date string, which JsonProperty below leaves out of serialized output while
        /// it is null.
        /// </summary>
        private string dueDate_Date_Format;
        #endregion Private fields

        #region Public Members

        public string DueDate
        {
            get { return dueDate; }
            set
            {
                dueDate = value;
                // Raised on every set, even when the new value equals the old one, because the
                // setters do not compare values.
                NotifyPropertyChanged();
            }
        }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DueDate_Date_Format
        {
            get { return dueDate_Date_Format; }
            set
            {
                dueDate_Date_Format = value;
                NotifyPropertyChanged();
            }
        }
        public double AmountDue
        {
            get { return amountDue; }
            set
            {
                amountDue = value;
                NotifyPropertyChanged();
            }
        }

        public int SerialId
        {
            get { return serialId; }
            set
            {
                serialId = value;
                NotifyPropertyChanged();
            }
        }

        #endregion Public Members

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged implementation

        #region NotifyProperyChanged implementation

        /// <summary>
        /// CallerMemberName supplies the calling property's name. For example, setting AmountDue
        /// raises PropertyChanged with "AmountDue".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // When no handler is subscribed, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion NotifyProperyChanged implementation

    }
}
