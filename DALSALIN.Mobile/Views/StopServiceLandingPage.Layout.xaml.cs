/*
 * Builds the stop service landing page in code instead of XAML. The page has a title and two
 * steps, then three tappable option grids, a Next button bound to StopServiceCommand, and a
 * dimming overlay and popup frame. The overlay and the popup both show when
 * IsExistingAccountVisible is true. The named elements are stored in fields and registered in the
 * page's name scope. Colours and styles come from the page's resources first and then from the
 * application's, and a missing key throws.
 */
namespace DALSALIN.Mobile.Views {
    using System.Collections.Generic;
    using DALSALIN.Mobile.Utilities;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;


    /// <summary>
    ///StopServiceLandingPage
    /// </summary>
    public partial class StopServiceLandingPage : BaseContentPage {

        /// <summary>
        /// These fields hold the elements built in InitializeComponent, and the same elements are
        /// registered by name at its end.
        /// </summary>
        private Grid stopService1;
        private Image onlineAccountImg;
        private Label onlineAccountLbl;
        private Grid stopService2;
        private Image existingCustomerImg;
        private Label existingCustomerLbl;
        private Grid stopService3;
        private Image newServiceImg;
        private Label newServiceLbl;
        private Button btnNext;
        private Frame isexcistingstopframe;

        /// <summary>
        /// Resources is replaced with a new dictionary that holds three colours, so any other key
        /// FromResources reads must come from the application. The overlay and the popup frame are
        /// added to rootGrid after contentGrid, so they share its cell and are drawn over it. The
        /// options sit in contentGrid rows 3 to 5 and Next sits in row 6, out of 11 auto rows.
        /// </summary>
        private void InitializeComponent() {
            Resources = new ResourceDictionary();
            Resources.Add("AddressSelectedBackgroundColor", new Color(0.9411764740943909, 0.9686274528503418, 0.9725490212440491, 1));
            Resources.Add("SubHeadlineTextColor", new Color(0, 0.4000000059604645, 0.4431372582912445, 1));
            Resources.Add("SubHeadlineUnselectedTextColor", new Color(0.1921568661928177, 0.1921568661928177, 0.1921568661928177, 1));

            Title = Translate("StopServiceTitle");

            var rootGrid = new Grid();
            rootGrid.BackgroundColor = FromResources<Color>("SignInBackground");

            var contentGrid = new Grid();
            contentGrid.Margin = new Thickness(15, 20, 15, 10);
            contentGrid.RowSpacing = 0;
            for (int i = 0; i < 11; i++) {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var titleLabel = new Label();
            titleLabel.AutomationId = "StopServicelblTitleAutoId";
            Grid.SetColumnSpan(titleLabel, 2);
            Grid.SetRow(titleLabel, 0);
            titleLabel.Text = Translate("StopServiceDescpOne");
            titleLabel.Style = FromResources<Style>("SMSSubTitleLblStyle");
            titleLabel.HorizontalOptions = LayoutOptions.Start;
            contentGrid.Children.Add(titleLabel);

            var stepsLayout = new StackLayout();
            Grid.SetRow(stepsLayout, 1);
            Grid.SetColumnSpan(stepsLayout, 2);
            stepsLayout.Margin = new Thickness(0, 0, 0, 20);
            stepsLayout.Children.Add(CreateStep("StopServiceDescpTwo"));
            stepsLayout.Children.Add(CreateStep("StopServiceDescpThree"));
            contentGrid.Children.Add(stepsLayout);

            var optionsLabel = new Label();
            Grid.SetColumnSpan(optionsLabel, 2);
            Grid.SetRow(optionsLabel, 2);
            optionsLabel.Margin = new Thickness(5, 15, 0, 10);
            optionsLabel.Style = FromResources<Style>("SMSBoldTitleLblStyle");
            optionsLabel.Text = Translate("StopServiceDescpFour");
            contentGrid.Children.Add(optionsLabel);

            // Option one: sign in with an online account
            stopService1 = CreateOptionGrid("StopServiceGridSignInAutoId", 3, new Thickness(-15, 10, -15, 0), 4);
            var stopService1Tap = new TapGestureRecognizer();
            stopService1Tap.Tapped += OnStopService1Tapped;
            stopService1.GestureRecognizers.Add(stopService1Tap);

            stopService1.Children.Add(CreateLine(0, new Thickness(0, 0, 0, 0), LayoutOptions.Fill));

            onlineAccountImg = new Image();
            onlineAccountImg.Margin = new Thickness(15, 12, 0, 0);
            Grid.SetRow(onlineAccountImg, 1);
            Grid.SetRowSpan(onlineAccountImg, 2);
            onlineAccountImg.Style = FromResources<Style>("OnlineAccountUnselectedStyle");
            stopService1.Children.Add(onlineAccountImg);

            onlineAccountLbl = new Label();
            Grid.SetRow(onlineAccountLbl, 1);
            onlineAccountLbl.Margin = new Thickness(2, 13, 0, 0);
            Grid.SetColumn(onlineAccountLbl, 1);
            onlineAccountLbl.Style = FromResources<Style>("StartServiceHeaderTextStyle");
            onlineAccountLbl.Text = Translate("StopServiceOptionOne");
            stopService1.Children.Add(onlineAccountLbl);

            var onlineAccountDescription = new Label();
            Grid.SetRow(onlineAccountDescription, 2);
            Grid.SetColumn(onlineAccountDescription, 1);
            onlineAccountDescription.Margin = new Thickness(2, 2, 0, 0);
            onlineAccountDescription.Style = FromResources<Style>("StartServiceTextStyle");
            onlineAccountDescription.Text = Translate("StopServiceOptionOneDescp");
            stopService1.Children.Add(onlineAccountDescription);

            stopService1.Children.Add(CreateLine(3, new Thickness(0, 12, 0, 0), LayoutOptions.End));
            contentGrid.Children.Add(stopService1);

            // Option two: existing customer
            stopService2 = CreateOptionGrid("StopServiceGridCreateAccountAutoId", 4, new Thickness(-15, 0, -15, 0), 3);
            var stopService2Tap = new TapGestureRecognizer();
            stopService2Tap.Tapped += OnStopService2Tapped;
            stopService2.GestureRecognizers.Add(stopService2Tap);

            existingCustomerImg = new Image();
            existingCustomerImg.Margin = new Thickness(15, 12, 0, 0);
            Grid.SetRow(existingCustomerImg, 0);
            Grid.SetRowSpan(existingCustomerImg, 2);
            existingCustomerImg.Style = FromResources<Style>("NewDALSALINServiceIconStyle");
            existingCustomerImg.VerticalOptions = LayoutOptions.Center;
            stopService2.Children.Add(existingCustomerImg);

            existingCustomerLbl = new Label();
            Grid.SetRow(existingCustomerLbl, 0);
            Grid.SetColumn(existingCustomerLbl, 1);
            existingCustomerLbl.Margin = new Thickness(2, 14, 0, 0);
            existingCustomerLbl.Style = FromResources<Style>("StartServiceHeaderTextStyle");
            existingCustomerLbl.Text = Translate("StopServiceOptionTwo");
            stopService2.Children.Add(existingCustomerLbl);

            var existingCustomerDescription = new Label();
            existingCustomerDescription.LineBreakMode = LineBreakMode.WordWrap;
            Grid.SetRow(existingCustomerDescription, 1);
            Grid.SetColumn(existingCustomerDescription, 1);
            existingCustomerDescription.Margin = new Thickness(2, -2, 0, 0);
            existingCustomerDescription.Style = FromResources<Style>("StartServiceTextStyle");
            existingCustomerDescription.Text = Translate("StopServiceOptionTwoDescp");
            stopService2.Children.Add(existingCustomerDescription);

            stopService2.Children.Add(CreateLine(2, new Thickness(0, 10, 0, 0), LayoutOptions.End));
            contentGrid.Children.Add(stopService2);

            // Option three: new service
            stopService3 = CreateOptionGrid("StopServiceGridGoToWebAutoId", 5, new Thickness(-15, 0, -15, 0), 3);
            var stopService3Tap = new TapGestureRecognizer();
            stopService3Tap.Tapped += OnStopService3Tapped;
            stopService3.GestureRecognizers.Add(stopService3Tap);

            newServiceImg = new Image();
            newServiceImg.Margin = new Thickness(15, 12, 0, 0);
            Grid.SetRow(newServiceImg, 0);
            Grid.SetRowSpan(newServiceImg, 2);
            newServiceImg.Style = FromResources<Style>("NewServiceUnSelectedStyle");
            stopService3.Children.Add(newServiceImg);

            newServiceLbl = new Label();
            Grid.SetRow(newServiceLbl, 0);
            Grid.SetColumn(newServiceLbl, 1);
            newServiceLbl.Margin = new Thickness(2, 14, 0, 0);
            newServiceLbl.Style = FromResources<Style>("StartServiceHeaderTextStyle");
            newServiceLbl.Text = Translate("StopServiceOptionThree");
            stopService3.Children.Add(newServiceLbl);

            var newServiceDescription = new Label();
            Grid.SetRow(newServiceDescription, 1);
            Grid.SetColumn(newServiceDescription, 1);
            newServiceDescription.Margin = new Thickness(2, -2, 0, 0);
            newServiceDescription.Style = FromResources<Style>("StartServiceTextStyle");
            newServiceDescription.Text = Translate("StopServiceOptionTHreeDescp");
            stopService3.Children.Add(newServiceDescription);

            stopService3.Children.Add(CreateLine(2, new Thickness(0, 10, 0, 0), LayoutOptions.End));
            contentGrid.Children.Add(stopService3);

            // Next button
            btnNext = new Button();
            btnNext.AutomationId = "StopServiceNextButtonAutoId";
            Grid.SetRow(btnNext, 6);
            Grid.SetColumnSpan(btnNext, 2);
            btnNext.Text = Translate("StopServiceButtonText");
            btnNext.Style = FromResources<Style>("ButtonFilledStyle");
            btnNext.SetBinding(Button.CommandProperty, new Binding("StopServiceCommand"));
            btnNext.HeightRequest = 50;
            btnNext.HorizontalOptions = ForPlatform(LayoutOptions.Start, LayoutOptions.CenterAndExpand);
            btnNext.WidthRequest = ForPlatform(160d, 280d);
            btnNext.Margin = ForPlatform(new Thickness(0, 10, 0, 0), new Thickness(35, 20, 35, 20));
            var disabledTrigger = new Trigger(typeof(Button));
            disabledTrigger.Property = VisualElement.IsEnabledProperty;
            disabledTrigger.Value = false;
            disabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FromResources<object>("ButtonNormalBackgroundColor") });
            disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = FromResources<object>("GlobalWhite") });
            btnNext.Triggers.Add(disabledTrigger);
            contentGrid.Children.Add(btnNext);

            rootGrid.Children.Add(contentGrid);

            // Popup overlay
            var popupOverlay = new ContentView();
            popupOverlay.AutomationId = "StopServiceContentPopupAutoId";
            popupOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExistingAccountVisible"));
            popupOverlay.Opacity = 0.2;
            popupOverlay.BackgroundColor = new Color(0, 0, 0, 1);
            var dismissTap = new TapGestureRecognizer();
            dismissTap.NumberOfTapsRequired = 1;
            dismissTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OnDismissPopup"));
            popupOverlay.GestureRecognizers.Add(dismissTap);
            rootGrid.Children.Add(popupOverlay);

            // Popup frame
            isexcistingstopframe = new Frame();
            isexcistingstopframe.BackgroundColor = new Color(1, 1, 1, 1);
            isexcistingstopframe.HorizontalOptions = LayoutOptions.Center;
            isexcistingstopframe.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExistingAccountVisible"));
            isexcistingstopframe.VerticalOptions = LayoutOptions.Center;
            isexcistingstopframe.Margin = new Thickness(40, 80, 30, 40);
            isexcistingstopframe.CornerRadius = ForPlatform(0f, 10f);

            var popupGrid = new Grid();
            for (int i = 0; i < 6; i++) {
                popupGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            popupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var popupHeader = new Label();
            Grid.SetRow(popupHeader, 0);
            popupHeader.Text = Translate("CreateAnOnlineDALSALINAccountText");
            popupHeader.Style = FromResources<Style>("StartStopMovePopUpHeaderStyle");
            popupHeader.Margin = new Thickness(10, 15, 10, 0);
            popupHeader.HorizontalOptions = ForPlatform(LayoutOptions.Start, LayoutOptions.Center);
            popupGrid.Children.Add(popupHeader);

            var popupDescription = new Label();
            Grid.SetRow(popupDescription, 1);
            popupDescription.Text = Translate("StartStopMovePopUpDescp");
            popupDescription.Style = FromResources<Style>("StartStopMovePopUpDescpStyle");
            popupDescription.HorizontalOptions = LayoutOptions.CenterAndExpand;
            popupDescription.Margin = new Thickness(10, 8, 10, 0);
            popupGrid.Children.Add(popupDescription);

            var goToWebLabel = new Label();
            Grid.SetRow(goToWebLabel, 2);
            goToWebLabel.AutomationId = "StopServiceBtnGoToWebAutoId";
            goToWebLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            goToWebLabel.Text = Translate("ForgotAccountNumberText");
            goToWebLabel.Style = FromResources<Style>("StartStopMovePopUpBtnStyle");
            goToWebLabel.Margin = new Thickness(10, 30, 10, 0);
            var goToWebTap = new TapGestureRecognizer();
            goToWebTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("GotoWebPopup"));
            goToWebLabel.GestureRecognizers.Add(goToWebTap);
            popupGrid.Children.Add(goToWebLabel);

            var createAccountLabel = new Label();
            Grid.SetRow(createAccountLabel, 3);
            createAccountLabel.AutomationId = "StopServiceBtnCreateAccountAutoId";
            createAccountLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            createAccountLabel.Text = Translate("createOnlineAccountText");
            createAccountLabel.Style = FromResources<Style>("StartStopMovePopUpBtnStyle");
            createAccountLabel.Margin = new Thickness(10, 25, 10, 0);
            var createAccountTap = new TapGestureRecognizer();
            createAccountTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CreateAccountPopup"));
            createAccountLabel.GestureRecognizers.Add(createAccountTap);
            popupGrid.Children.Add(createAccountLabel);

            var popupLayout = new StackLayout();
            popupLayout.Children.Add(popupGrid);
            isexcistingstopframe.Content = popupLayout;
            rootGrid.Children.Add(isexcistingstopframe);

            var scrollView = new ScrollView();
            scrollView.Content = rootGrid;

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "stopService1", stopService1);
            RegisterElementName(nameScope, "onlineAccountImg", onlineAccountImg);
            RegisterElementName(nameScope, "onlineAccountLbl", onlineAccountLbl);
            RegisterElementName(nameScope, "stopService2", stopService2);
            RegisterElementName(nameScope, "existingCustomerImg", existingCustomerImg);
            RegisterElementName(nameScope, "existingCustomerLbl", existingCustomerLbl);
            RegisterElementName(nameScope, "stopService3", stopService3);
            RegisterElementName(nameScope, "newServiceImg", newServiceImg);
            RegisterElementName(nameScope, "newServiceLbl", newServiceLbl);
            RegisterElementName(nameScope, "btnNext", btnNext);
            RegisterElementName(nameScope, "isexcistingstopframe", isexcistingstopframe);

            BaseContent = scrollView;
        }

        /// <summary>
        /// The bullet is a "." label at font size 40, and its -20 top margin raises the dot to line
        /// up with the step text beside it.
        /// </summary>
        private StackLayout CreateStep(string textKey) {
            var stepLayout = new StackLayout();
            stepLayout.Orientation = StackOrientation.Horizontal;
            stepLayout.Spacing = 10;
            stepLayout.VerticalOptions = LayoutOptions.Start;

            var bullet = new Label();
            bullet.Margin = new Thickness(0, -20, 0, 0);
            bullet.Style = FromResources<Style>("SMSBoldTitleLblStyle");
            bullet.Text = ".";
            bullet.FontSize = 40;
            stepLayout.Children.Add(bullet);

            var stepText = new Label();
            stepText.Margin = new Thickness(5, 5, 0, 0);
            stepText.Style = FromResources<Style>("SMSSubTitleLblStyle");
            stepText.Text = Translate(textKey);
            stepLayout.Children.Add(stepText);

            return stepLayout;
        }

        /// <summary>
        /// The grid has an auto column for the icon and a star column for the text. The -15
        /// horizontal margins passed in cancel contentGrid's 15-unit side margins, so separator
        /// lines run to the screen edge.
        /// </summary>
        private static Grid CreateOptionGrid(string automationId, int row, Thickness margin, int rowCount) {
            var grid = new Grid();
            grid.AutomationId = automationId;
            Grid.SetRow(grid, row);
            Grid.SetColumnSpan(grid, 2);
            grid.Margin = margin;
            grid.RowSpacing = 0;
            for (int i = 0; i < rowCount; i++) {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            return grid;
        }

        /// <summary>
        /// The line is a 1-unit-high grid across both columns. It throws if DefaultLineColor is in
        /// neither resource dictionary.
        /// </summary>
        private Grid CreateLine(int row, Thickness margin, LayoutOptions verticalOptions) {
            var line = new Grid();
            Grid.SetRow(line, row);
            Grid.SetColumnSpan(line, 2);
            line.HeightRequest = 1;
            line.Margin = margin;
            line.BackgroundColor = FromResources<Color>("DefaultLineColor");
            line.HorizontalOptions = LayoutOptions.FillAndExpand;
            line.VerticalOptions = verticalOptions;
            return line;
        }

        /// <summary>
        /// StyleId is filled in only when it is still null, so a StyleId set earlier is kept.
        /// </summary>
        private static void RegisterElementName(INameScope nameScope, string name, Element element) {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null) {
                element.StyleId = name;
            }
        }

        /// <summary>
        /// ProvideValue is called with no service provider.
        /// </summary>
        private static string Translate(string key) {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// The lookup order is the page, then the application. A value of the wrong type fails in
        /// the cast, and a key found in neither place throws KeyNotFoundException.
        /// </summary>
        private T FromResources<T>(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return (T)value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return (T)value;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// Platforms other than Android and iOS get default(T). For example, btnNext.WidthRequest
        /// is 160 on Android, 280 on iOS and 0 on any other platform.
        /// </summary>
        private static T ForPlatform<T>(T android, T ios) {
            switch (Device.RuntimePlatform) {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                default:
                    return default(T);
            }
        }
    }
}
