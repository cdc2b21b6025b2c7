/*
 * Shows the premises-management screen bound to a view model taken from App.Locator, and controls
 * whether the back button is shown or honored. Both constructors set the view model's
 * CanHideBackButton flag and bind the page's CanHideOrDisableBackButton property to it, so the
 * flag becoming true runs OnBackButtonVisibilityUpdate, which hides the navigation bar back
 * button. Each time the page appears it reloads the view model and removes two confirmation pages
 * from the navigation stack if they are present. A hardware back press is swallowed while the flag
 * is set, unless this page is the only stack entry.
 */
using DALSALIN.Mobile.Enums;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Manage My Premises Page
    /// </summary>
    public partial class ManageMyPremisesPage : BaseContentPage
    {

        #region Variables
        ViewModels.ManageMyPremisesViewModel manageMyPremisesViewModel;
        /// <summary>
        /// The propertyChanged callback runs only when the value actually changes, so with the
        /// default of false it first fires when the bound flag becomes true.
        /// </summary>
        public static readonly BindableProperty CanHideOrDisableBackButtonProperty =
               BindableProperty.Create(nameof(CanHideOrDisableBackButton), typeof(bool), typeof(ManageMyPremisesPage), default(bool),
               propertyChanged: OnBackButtonVisibilityUpdate);

        #endregion
        #region Constructors

        public bool CanHideOrDisableBackButton
        {
            get { return (bool)GetValue(CanHideOrDisableBackButtonProperty); }
            set { SetValue(CanHideOrDisableBackButtonProperty, value); }
        }

        public ManageMyPremisesPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            manageMyPremisesViewModel = App.Locator.ManageMyPremises;
            // The flag is set before BindingContext and the binding below, so the binding reads
            // the chosen value as soon as it is attached.
            manageMyPremisesViewModel.CanHideBackButton = false;
            this.BindingContext = manageMyPremisesViewModel;
            // Only this constructor assigns SitecoreContent, and the null-conditional leaves it
            // null when App.SitecoreContent is null.
            manageMyPremisesViewModel.SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
            // The binding has no Source, so it resolves against the BindingContext assigned above
            // and must follow that assignment.
            SetBinding(CanHideOrDisableBackButtonProperty, new Binding(nameof(ViewModels.ManageMyPremisesViewModel.CanHideBackButton)));
        }

        public ManageMyPremisesPage(bool canHideBack)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            manageMyPremisesViewModel = App.Locator.ManageMyPremises;
            manageMyPremisesViewModel.CanHideBackButton = canHideBack;
            this.BindingContext = manageMyPremisesViewModel;
            SetBinding(CanHideOrDisableBackButtonProperty, new Binding(nameof(ViewModels.ManageMyPremisesViewModel.CanHideBackButton)));
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            manageMyPremisesViewModel.OnLoadInitializer(true);
            try
            {
                var navService = (Services.NavigationService)App.Locator.Navigation;
                // Each lookup compares stack entries' runtime types with the type the navigation
                // service maps to the key, and only the first match is removed.
                var page = navService.NavigationPage.Navigation.NavigationStack.FirstOrDefault(q => q.GetType() == navService.GetTypeFromKey("CanelStartServiceConfirmationPage"));
                if (page != null)
                    Navigation.RemovePage(page);
                var pageChange = navService.NavigationPage.Navigation.NavigationStack.FirstOrDefault(q => q.GetType() == navService.GetTypeFromKey("ChangeStartServiceDateConfirmationPage"));
                if (pageChange != null)
                    Navigation.RemovePage(pageChange);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OnAppearing));
            }
        }

        #region Selected Index Change event
        void SelectedIndexChanged(object sender, EventArgs args)
        {
            manageMyPremisesViewModel.SelectedIndexChanged.Execute(new { sender });
        }
        #endregion


        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A count of 1 means this page is the stack root, so returning false leaves the
                // press to the platform's default handling.
                var NavigationStackCount = ((Services.NavigationService)App.Locator.Navigation).NavigationPage.Navigation.NavigationStack.Count;
                if (NavigationStackCount == 1)
                {
                    return false;
                }
                if (CanHideOrDisableBackButton)
                {
                    // Returning true marks the press as handled, so the page stays in place.
                    return true;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(OnBackButtonPressed));
            }
            // Reached when the flag is false or after an exception has been logged.
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Method to Enable or Disable Back button.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void OnBackButtonVisibilityUpdate(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                
                // Only a true value acts. A false value leaves HasBackButton as it was, and the
                // cast guard skips other bindable types.
                if ((bool)newValue)
                {
                    ManageMyPremisesPage page = bindable as ManageMyPremisesPage;
                    if (page != null) { NavigationPage.SetHasBackButton(page, false); }                    
                }
            }
            catch(Exception ex)
            {
                App.Telemetry.Error(ex, typeof(ManageMyPremisesPage), nameof(OnBackButtonVisibilityUpdate));
            }
        }

        
    }
}
