/*
 * Lets the user pick a stop date within bounds taken from StopServiceManager.
 * PopulateStopServiceDateRange passes the manager's from/to dates to ValidateDateRange and only
 * sets StopFromDate and StopToDate if no exception is thrown. A bad range is logged and shown as
 * an error dialog, and the previous bounds stay in place. Tapping next writes SelectedStopDate
 * back to the manager as an en-US "MM/dd/yyyy" string and goes to the customer information page.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceDateSelectionViewModel : ExtendedViewModelBase
    {
        #region private fields

        /// <summary>
        /// ResetContent replaces this with a new empty collection; nothing in this class adds dates
        /// to it.
        /// </summary>
        private ObservableCollection<string> stopServiceEligibleDateRange;

        private DateTime selectedStopDate;

        private bool isNextButtonEnabled;

        private DateTime stopFromDate;

        private DateTime stopToDate;

        #endregion

        #region constructor

        public StopServiceDateSelectionViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            this.StopServiceEligibleDateRange = new ObservableCollection<string>();
            this.OnTapNext = new RelayCommand(async () => await this.ExecuteOnTapNextAsync().ConfigureAwait(false));
        }

        #endregion

        #region commands

        /// <summary>
        /// Gets or sets the action when next is tapped.
        /// </summary>
        public RelayCommand OnTapNext { get; set; }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the eligible dates.
        /// </summary>
        public ObservableCollection<string> StopServiceEligibleDateRange
        {
            get => this.stopServiceEligibleDateRange;
            set => this.Set(ref this.stopServiceEligibleDateRange, value);
        }

        /// <summary>
        /// Gets or sets the stop from date.
        /// </summary>
        public DateTime StopFromDate
        {
            get => this.stopFromDate;
            set => this.Set(ref this.stopFromDate, value);
        }

        /// <summary>
        /// Gets or sets the stop to date.
        /// </summary>
        public DateTime StopToDate
        {
            get => this.stopToDate;
            set => this.Set(ref this.stopToDate, value);
        }

        /// <summary>
        /// Gets or sets the selected stop service date.
        /// </summary>
        public DateTime SelectedStopDate
        {
            get => this.selectedStopDate;
            set => this.Set(ref this.selectedStopDate, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether next button enabled.
        /// </summary>
        public new bool IsNextButtonEnabled
        {
            // Declared with new, so it hides the base member of the same name; code holding a
            // base-typed reference sees the base value, not this field.
            get => this.isNextButtonEnabled;
            set => this.Set(ref this.isNextButtonEnabled, value);
        }

        #endregion

        #region public methods


        public async Task ExecuteOnTapNextAsync()
        {
            // A fixed culture and pattern give the same text on any device, e.g. the 7th of March
            // becomes "03/07/" plus the four-digit year.
            StopServiceManager.StopServiceManagerInstance.StopServiceDate = this.SelectedStopDate.ToString("MM/dd/yyyy", new CultureInfo("en-US"));
            await navigationService.NavigateToAsync("StartServiceLeasedServicesCustomerInformationPage", true);
        }

        /// <summary>
        /// Method to populate the date range.
        /// </summary>
        public void PopulateStopServiceDateRange()
        {
            try
            {
                // Validation runs before assignment, so a throw leaves StopToDate and StopFromDate
                // as they were.
                this.ValidateDateRange(StopServiceManager.StopServiceManagerInstance.StopDateFrom, StopServiceManager.StopServiceManagerInstance.StopDateTo);
                this.StopToDate = StopServiceManager.StopServiceManagerInstance.StopDateTo;
                this.StopFromDate = StopServiceManager.StopServiceManagerInstance.StopDateFrom;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(PopulateStopServiceDateRange));
                dialogService.ShowError("No valid date found", "Error", "Ok", null);
            }
        }

        /// <summary>
        /// Validates the stop service date range.
        /// </summary>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        public void ValidateDateRange(DateTime startDate, DateTime endDate)
        {
            // A range that ends before it starts is rejected first.
            if (endDate < startDate)
            {
                throw new ArgumentException("endDate must be greater than or equal to startDate");
            }

            // Only the date parts are compared, so an end date of today is still allowed.
            if (endDate.Date < DateTime.Today)
            {
                throw new ArgumentException("only current date and future dates SHALL be available for selection");
            }

            // DateTime.Now includes the time, so any start earlier than this moment, even earlier
            // today, is moved to today's date; only the local copy changes, and StopFromDate still
            // gets the manager's original value.
            if (startDate < DateTime.Now)
            {
                startDate = DateTime.Now.Date;
            }

            // Whole days between the dates; e.g. a start moved to today and an end 31 days later
            // gives 31 and throws, while 30 passes.
            TimeSpan difference = endDate.Date - startDate.Date;

            if (difference.Days > 30)
            {
                throw new ArgumentException(" The available dates SHALL NOT be any more than 30 days");
            }
        }

        /// <summary>
        /// Next is enabled again; the selected date and the bounds are not cleared.
        /// </summary>
        public void ResetContent()
        {
            this.StopServiceEligibleDateRange = new ObservableCollection<string>();
            this.IsNextButtonEnabled = true;
        }
    #endregion
    }
}
