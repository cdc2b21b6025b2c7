using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageApplicationsPage : BaseContentPage
    {
        ManageApplicationsViewModel manageApplicationsViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ManageApplicationsPage" /> class.
        /// </summary>
        /// <param name="SavedApplication">If set to <c>true</c> saved the application.</param>
        public ManageApplicationsPage(bool SavedApplication = false)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyBill;
            manageApplicationsViewModel = App.Locator.ManageApplicationsViewModel;
            BindingContext = manageApplicationsViewModel;

            if (SavedApplication)
            {
                manageApplicationsViewModel.ShouldShowSavedApplicationAlert = true;
            }
        }

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await manageApplicationsViewModel.OnAppearingAsync();
        }

        /// <summary>
        /// Raises the disappearing event.
        /// </summary>
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            await manageApplicationsViewModel.OnDisappearingAsync();
        }

        /// <summary>
        /// Handles selection of an item in the applications list.
        /// </summary>
        /// <param name="sender">S.</param>
        /// <param name="e">E.</param>
        public void ApplicationsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            manageApplicationsViewModel.NavigateToApplicationDeatiles(e.SelectedItem);
        }
    }
}
