/*
 * Declares a bindable boolean on the page, false by default, whose changes are passed to
 * OnBackButtonVisibilityUpdate.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceCreatePersonalIdentifierPage : BaseContentPage
    {
        /// <summary>
        /// The null leaves values unvalidated, and the callback runs only when the stored value
        /// actually changes.
        /// </summary>
        public static readonly BindableProperty CanHideOrDisableBackButtonProperty =
            BindableProperty.Create("CanHideOrDisableBackButton",
                            typeof(bool),
                            typeof(StartServiceCreatePersonalIdentifierPage),
                            false,
                            BindingMode.Default,
                            null, OnBackButtonVisibilityUpdate);
    }
}
