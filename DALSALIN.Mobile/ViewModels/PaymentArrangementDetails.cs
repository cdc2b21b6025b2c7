/*
 * A bindable model for picking a payment date: it keeps two index-aligned lists of display dates
 * and unformatted dates, plus an amount and a heading. Setting SelectedDate finds that entry's
 * position in Date and copies the unformatted string at the same position into
 * Selected_Original_DateTime, so both lists must be set before a selection is made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.ViewModels
{
    public class PaymentArrangementDetails : INotifyPropertyChanged
    {
        private List<string> acutalDateUnFormatted; 
        private List<string> date;
        private string amount;
        private string selectedDate;
        private string _heading;

        private string selected_Original_DateTime;

        public string heading
        {
            get { return _heading; }
            set
            {
                SetObservableProperty(ref _heading, value);
            }
        }
        public List<string> AcutalDateUnFormatted
        {
            get { return acutalDateUnFormatted; }
            set
            {
                SetObservableProperty(ref acutalDateUnFormatted, value);
            }
        }
        public List<string> Date
        {
            get { return date; }
            set
            {
                SetObservableProperty(ref date, value);
            }
        }
        public string Amount
        {
            get { return amount; }
            set
            {
                SetObservableProperty(ref amount, value);
            }
        }
        public string SelectedDate
        {
            get { return selectedDate; }
            set
            {
                // Null or repeated values are ignored, so a selection can never be cleared back to
                // null.
                if (value != null && value != selectedDate)
                {
                    SetObservableProperty(ref selectedDate, value);
                    // If Date is null, the value is not in Date (IndexOf returns -1), or
                    // AcutalDateUnFormatted is shorter, the exception is swallowed and
                    // Selected_Original_DateTime keeps its old value. For example, a value at
                    // index 2 in Date takes AcutalDateUnFormatted[2].
                    try
                    {
                        var pos = this.date.IndexOf(value);
                        Selected_Original_DateTime = AcutalDateUnFormatted[pos];
                    }
                    catch { }

                }
            }
        }


        public string Selected_Original_DateTime
        {
            get { return selected_Original_DateTime; }
            set
            {
                if (value != null && value != selected_Original_DateTime)
                {
                    SetObservableProperty(ref selected_Original_DateTime, value);
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name for the event. Lists compare by
        /// reference, so assigning a new list with the same contents still raises PropertyChanged.
        /// </summary>
        protected void SetObservableProperty<T>(ref T field, T value,
            [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
