/*
 * Builds a XAML-defined view and binds it to a view model taken from the app-wide locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSecurityQuestionView : ContentView
    {
        CreateSecurityQuestionViewModal CreateSecurityQuestionViewModal;
        public CreateSecurityQuestionView()
        {
            InitializeComponent();

            CreateSecurityQuestionViewModal = App.Locator.CreateSecurityQuestionViewModal;
            // Child elements inherit this binding context, so their XAML bindings resolve against
            // this view model.
            BindingContext = CreateSecurityQuestionViewModal;
        }
    }
}
