/*
 * Backs the confirmation page shown after a start date change. It holds the ContentWithNewDate
 * text for the view, and its SubmitCommand navigates to ManageMyPremisesPage.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class ChangeStartDateConfirmationViewModel : ExtendedViewModelBase
    {
        private string contentWithNewDate;

        public ChangeStartDateConfirmationViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            :base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.SubmitCommand = new Command(async () => await NavigateBackToManagePremisesPageAsync());
        }

        /// <summary>
        /// Goes through the base Set helper, so text assigned after the page is bound still reaches
        /// the view.
        /// </summary>
        public string ContentWithNewDate
        {
            get { return this.contentWithNewDate; }
            set => Set(ref this.contentWithNewDate, value);
        }

        public System.Windows.Input.ICommand SubmitCommand { get; set; }

        public async Task NavigateBackToManagePremisesPageAsync()
        {
            await navigationService.NavigateToAsync("ManageMyPremisesPage");
        }
    }
}
