/*
 * Runs a contact form page bound to a shared view model from App.Locator, resetting that model
 * when the page is built and supplying a code-built item template for the related FAQ list. Each
 * time the page appears, the view model runs its appearing logic and then checks authentication.
 * Only signed-in users then get initial data loaded, followed by their profile.
 */
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsFormPage : BaseContentPage
    {
        /// <summary>
        /// Taken from App.Locator rather than created here, so it can still hold state from an
        /// earlier visit until ResetContent clears it.
        /// </summary>
        private ContactUsFormViewModel contactUsFormViewModel;

        public ContactUsFormPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.None;

            contactUsFormViewModel = App.Locator.ContactUsFormViewModel;
            contactUsFormViewModel.ResetContent();
            BindingContext = contactUsFormViewModel;

            RelatedFAQLayout.ItemTemplate = CreateQuestionTemplate();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await contactUsFormViewModel.OnAppearingAsync();
            contactUsFormViewModel.CheckIfAuthenticatedUser();
            // The flag is read after CheckIfAuthenticatedUser, so it reflects the check made on
            // this appearance.
            if (!contactUsFormViewModel.IsNotSignedIn)
            {
                await contactUsFormViewModel.OnLoadInitializerAsync();
                await contactUsFormViewModel.GetProfileAsync();
            }
        }

        private DataTemplate CreateQuestionTemplate()
        {
            return new DataTemplate(() =>
            {
                var questionLayout = new StackLayout();
                var nameScope = new NameScope();
                // Each row gets its own name scope, so every row can register the same "QuestView"
                // name without clashing.
                NameScope.SetNameScope(questionLayout, nameScope);

                var questView = new AccordionSectionView();
                ((INameScope)nameScope).RegisterName("QuestView", questView);
                if (questView.StyleId == null)
                {
                    questView.StyleId = "QuestView";
                }
                // Bindings resolve against each list item: QuestionTitle fills the header,
                // IsAnsVisible shows or hides the body, and Answer fills the body.
                questView.SetBinding(AccordionSectionView.HeaderFormattedTextProperty, new Binding("QuestionTitle"));
                questView.SetBinding(AccordionSectionView.IsBodyVisibleProperty, new Binding("IsAnsVisible"));
                questView.SetValue(AccordionSectionView.HeaderBackgroundColorProperty, Color.White);
                questView.SetValue(AccordionSectionView.HeaderOpenedBackgroundColorProperty, Color.White);
                questView.SetValue(AccordionSectionView.HeaderTextColorProperty, Color.Black);
                questView.SetValue(AccordionSectionView.BodyTextColorProperty, Color.Black);
                questView.SetBinding(AccordionSectionView.BodyFormattedTextProperty, new Binding("Answer"));
                questionLayout.Children.Add(questView);

                var separator = new Grid
                {
                    HeightRequest = 1.5,
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(separator, 1);

                object greyColor;
                // Looks in the page's resources first and falls back to the application-wide
                // resources.
                if (!Resources.TryGetValue("GlobalGreyColor", out greyColor))
                {
                    Application.Current.Resources.TryGetValue("GlobalGreyColor", out greyColor);
                }
                separator.BackgroundColor = (Color)greyColor;
                questionLayout.Children.Add(separator);

                return questionLayout;
            });
        }
    }
}
