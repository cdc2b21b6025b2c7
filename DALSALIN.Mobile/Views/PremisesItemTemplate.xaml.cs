/*
 * A list cell that takes its binding context from App.Locator's manage-premises view model; when
 * Go is clicked with a picker choice, it builds a ManagePremises from the cell's labels and runs
 * the view model's GoCommand, otherwise it disables the Go button. Date labels are reduced to a
 * date-looking token first.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// Premises item template
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PremisesItemTemplate : ViewCell
    {
        #region Private Members
        private ManageMyPremisesViewModel manageMyPremisesViewModel;
        #endregion

        #region public Methods
        public PremisesItemTemplate()
        {
            InitializeComponent();
            manageMyPremisesViewModel = App.Locator.ManageMyPremises;
            BindingContext = manageMyPremisesViewModel;
        }

        private void OnGoClick(object sender, EventArgs args)
        {
            if (picActionSelection.SelectedItem != null && !string.IsNullOrEmpty(picActionSelection.SelectedItem.ToString()))
            {
                var goCommand = manageMyPremisesViewModel.GoCommand;
                // Address and city are joined with no separator, and any leading '#' is removed
                // from the number; a null move-out token becomes DateTime.MinValue via
                // Convert.ToDateTime.
                goCommand.Execute(new ManagePremises()
                {
                    ServiceAddress = addressLabel.Text + cityLabel.Text,
                    MoveInDate = GetDateFromMoveInDate(moveInDate.Text),
                    SelectedPickerItem = picActionSelection.SelectedItem.ToString(),
                    AccountNumber = installationNumber.Text.TrimStart('#'),
                    MoveOutDate = Convert.ToDateTime(GetDateFromMoveInDate(moveOutDate.Text))
                });
            }
            else
            {
                GoBtn.IsEnabled = false;
            }
        }

        private string GetDateFromMoveInDate(string moveInDate)
        {
            string dateValue;
            try
            {
                // For example "Moved in 03/15/2021" yields "03/15/2021"; null input or no matching
                // token gives null.
                dateValue = moveInDate?.Split(' ').Where(x => x.Length >= 7 && (x.Contains('/') || x.Contains('-'))).FirstOrDefault();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(GetDateFromMoveInDate));
                // Falls back to the raw label text.
                dateValue = moveInDate;
            }

            return dateValue;
        }
        #endregion
    }
}
