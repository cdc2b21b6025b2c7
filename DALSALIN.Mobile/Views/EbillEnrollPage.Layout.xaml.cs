/*
 * Builds the e-bill enrollment page in code instead of XAML. A root grid holds the account info
 * header, a scrolling grid with a heading, an intro, five numbered steps and accept and decline
 * buttons bound to view model commands, and a confirmation pop-up frame whose visibility is bound
 * to IsConfirmationPopUpVisible. All visible text comes from translation keys through Translate,
 * and named resources are looked up on the page first and then on the application.
 */
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Converters.ValueConverters;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// Page to enroll the account in electronic billing.
    /// </summary>
    public partial class EbillEnrollPage : BaseContentPage
    {
        /// <summary>
        /// Text color shared by the heading, the step numbers and the step texts.
        /// </summary>
        private static readonly Color StepTextColor = Color.FromHex("#313131");
        private static readonly Color OkButtonTextColor = Color.FromHex("#1771CC");
        private const string LightFontFamily = "sans-serif-light";

        /// <summary>
        /// Created in InitializeComponent and kept as fields alongside btnOk.
        /// </summary>
        private Frame signUpConfirmationPopUp;
        private Button btnOk;

        /// <summary>
        /// Replaces Resources with a dictionary holding only "inverter", so other keys passed to
        /// GetResource are resolved from the application's resources; the finished tree is set as
        /// BaseContent.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "inverter", new NegateBooleanConverter() }
            };
            Title = Translate("BillSettingsTitle");

            var rootGrid = new Grid
            {
                BackgroundColor = (Color)GetResource("GlobalWhite"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var accountInfo = new AccountInfoControl
            {
                AutomationId = "AccountInfo_AutoId",
                BackgroundColor = (Color)GetResource("GlobalWhite")
            };
            Grid.SetRow(accountInfo, 0);
            accountInfo.SetBinding(AccountInfoControl.AccountNameProperty, "AccountName");
            accountInfo.SetBinding(AccountInfoControl.AccountNumberProperty, "AccountNumber");
            accountInfo.SetBinding(AccountInfoControl.AddressProperty, "Address");
            accountInfo.SetBinding(AccountInfoControl.PaymentBalanceProperty, "PaymentBalance");
            rootGrid.Children.Add(accountInfo);

            var contentGrid = new Grid
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(10, 10, 10, 0)
            };
            Grid.SetRow(contentGrid, 1);
            for (var i = 0; i < 9; i++)
            {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            var headingLabel = new Label
            {
                Margin = new Thickness(10, 10, 0, 0),
                Text = Translate("SignMeUpText1"),
                AutomationId = "SignMeUp_AutoId",
                TextColor = StepTextColor,
                FontFamily = LightFontFamily,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            Grid.SetRow(headingLabel, 0);
            Grid.SetColumnSpan(headingLabel, 2);
            contentGrid.Children.Add(headingLabel);

            var introLayout = new StackLayout { Margin = new Thickness(10, 10, 10, 0) };
            Grid.SetRow(introLayout, 1);
            Grid.SetColumnSpan(introLayout, 2);
            var introLabel = new Label
            {
                Margin = new Thickness(0, 15, 0, 15),
                Style = (Style)GetResource("WeHereContentStyle"),
                Text = Translate("SignMeUpText2"),
                TextColor = StepTextColor,
                FontFamily = LightFontFamily,
                FontSize = 14
            };
            Grid.SetRow(introLabel, 1);
            Grid.SetColumnSpan(introLabel, 2);
            introLayout.Children.Add(introLabel);
            contentGrid.Children.Add(introLayout);

            contentGrid.Children.Add(CreateStepNumberLabel("1.", 2));
            contentGrid.Children.Add(CreateStepTextLabel("SignMeUpText3", 2));
            contentGrid.Children.Add(CreateStepNumberLabel("2.", 3));
            contentGrid.Children.Add(CreateStepTextLabel("SignMeUpText4", 3));
            contentGrid.Children.Add(CreateStepNumberLabel("3.", 4));
            contentGrid.Children.Add(CreateStepTextLabel("SignMeUpText5", 4));
            contentGrid.Children.Add(CreateStepNumberLabel("4.", 5));
            contentGrid.Children.Add(CreateStepTextLabel("SignMeUpText6", 5));
            contentGrid.Children.Add(CreateStepNumberLabel("5.", 6));
            contentGrid.Children.Add(CreateStepTextLabel("SignMeUpText7", 6));

            var acceptLayout = CreateButtonLayout(7);
            var acceptButton = new Button
            {
                Text = Translate("EnrollEbillTermsandConditionsPostiveButtonTitle"),
                FontSize = 14,
                FontFamily = LightFontFamily,
                Style = (Style)GetResource("ButtonFilledStyle"),
                Margin = GetButtonMargin()
            };
            acceptButton.SetBinding(Button.CommandProperty, "AcceptSignUpCommand");
            acceptLayout.Children.Add(acceptButton);
            contentGrid.Children.Add(acceptLayout);

            var declineLayout = CreateButtonLayout(8);
            var declineButton = new Button
            {
                AutomationId = "EnrollUnerollBtn_AutoId",
                Text = Translate("EnrollEBillTermsandConditionsNegativeButtonTitle"),
                FontSize = 14,
                FontFamily = LightFontFamily,
                Style = (Style)GetResource("ButtonTransparentStyle"),
                Margin = GetButtonMargin()
            };
            declineButton.SetBinding(Button.CommandProperty, "NoThanksCommand");
            declineLayout.Children.Add(declineButton);
            contentGrid.Children.Add(declineLayout);

            var scrollView = new ScrollView { Content = contentGrid };
            Grid.SetRow(scrollView, 1);
            rootGrid.Children.Add(scrollView);

            signUpConfirmationPopUp = new Frame
            {
                StyleId = "signUpConfirmationPopUp",
                Margin = new Thickness(18, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                OutlineColor = (Color)GetResource("FrameOutlineColor")
            };
            Grid.SetRowSpan(signUpConfirmationPopUp, 3);
            signUpConfirmationPopUp.SetBinding(VisualElement.IsVisibleProperty, "IsConfirmationPopUpVisible");

            var popUpContainer = new StackLayout
            {
                BackgroundColor = (Color)GetResource("GlobalWhite")
            };
            var popUpContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 15,
                Padding = new Thickness(10)
            };

            popUpContent.Children.Add(new Label
            {
                Text = Translate("SignMeUpPopUpHeading"),
                Style = (Style)GetResource("StartServiceTCLblStyle"),
                Margin = new Thickness(0, 10, 25, 0),
                FontSize = 18
            });

            var emailLabel = new Label
            {
                Style = (Style)GetResource("StartServiceTCLblStyle"),
                Margin = new Thickness(0, 0, 10, 0),
                FontSize = 14
            };
            emailLabel.SetBinding(Label.TextProperty, "PopUpEmailConcatString");
            popUpContent.Children.Add(emailLabel);

            popUpContent.Children.Add(new Label
            {
                Text = Translate("SignMeUpPopUpText2"),
                Style = (Style)GetResource("StartServiceTCLblStyle"),
                FontSize = 14,
                Margin = new Thickness(0, 0, 10, 0)
            });

            popUpContent.Children.Add(new Label
            {
                Text = Translate("SignMeUpPopUpText3"),
                Style = (Style)GetResource("StartServiceTCLblStyle"),
                FontSize = 14,
                Margin = new Thickness(0, 0, 10, 0)
            });

            btnOk = new Button
            {
                StyleId = "btnOk",
                Margin = new Thickness(0, 0, 0, -5),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("OKParameter"),
                Style = (Style)GetResource("ButtonTransparentStyle"),
                TextColor = OkButtonTextColor
            };
            btnOk.SetBinding(Button.CommandProperty, "ConfirmationOkCommand");
            popUpContent.Children.Add(btnOk);

            popUpContainer.Children.Add(popUpContent);
            signUpConfirmationPopUp.Content = popUpContainer;
            rootGrid.Children.Add(signUpConfirmationPopUp);

            BaseContent = rootGrid;
        }

        /// <summary>
        /// Places the step number in column 0, the narrow 1-star column of the 1:9 split.
        /// </summary>
        private static Label CreateStepNumberLabel(string number, int row)
        {
            var label = new Label
            {
                Margin = new Thickness(0, 15, 0, 15),
                Text = number,
                TextColor = StepTextColor,
                FontFamily = LightFontFamily,
                FontSize = 14
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        /// <summary>
        /// Places the translated step text in column 1, the 9-star column, so the text lines up
        /// beside its number in the same row.
        /// </summary>
        private Label CreateStepTextLabel(string textKey, int row)
        {
            var label = new Label
            {
                Margin = new Thickness(0, 15, 0, 15),
                Style = (Style)GetResource("WeHereContentStyle"),
                Text = Translate(textKey),
                TextColor = StepTextColor,
                FontFamily = LightFontFamily,
                FontSize = 14
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            return label;
        }

        /// <summary>
        /// The buttons inside stack horizontally on Android and vertically on other platforms; the
        /// layout spans both columns.
        /// </summary>
        private static StackLayout CreateButtonLayout(int row)
        {
            var layout = new StackLayout
            {
                Margin = new Thickness(10, 20, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                Orientation = Device.RuntimePlatform == Device.Android
                    ? StackOrientation.Horizontal
                    : StackOrientation.Vertical
            };
            Grid.SetRow(layout, row);
            Grid.SetColumnSpan(layout, 2);
            return layout;
        }

        /// <summary>
        /// On iOS, buttons get 35-unit side insets and 10 units on top; other platforms get no
        /// margin.
        /// </summary>
        private static Thickness GetButtonMargin()
        {
            return Device.RuntimePlatform == Device.iOS
                ? new Thickness(35, 10, 35, 0)
                : new Thickness(0);
        }

        /// <summary>
        /// Resolves a key through TranslateExtension.ProvideValue with no service provider and
        /// casts the result to string.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            // Any key missing from the page dictionary is taken from
            // Application.Current.Resources.
            return Application.Current.Resources[key];
        }
    }
}
