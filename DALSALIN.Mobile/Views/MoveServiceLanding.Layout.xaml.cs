/*
 * Builds the move-service landing page in code. The page has three tappable option grids and a
 * Next button bound to MoveServiceCommand. A dimming overlay and a pop-up frame sit on top, and
 * IsExistingAccountVisible controls whether both are shown.
 */
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class MoveServiceLanding : BaseContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary()
            {
                {
                    "AddressSelectedBackgroundColor", new Color(240f / 255f, 247f / 255f, 248f / 255f)
                },
                {
                    "SubHeadlineTextColor", new Color(0f / 255f, 102f / 255f, 113f / 255f)
                },
                {
                    "SubHeadlineUnselectedTextColor", new Color(49f / 255f, 49f / 255f, 49f / 255f)
                }
            };

            Title = "MoveServiceHeaderText".Translate();

            #region Main Layout

            var scrollView = new ScrollView();
            var layout = new Grid { BackgroundColor = (Color)Application.Current.Resources["SignInBackground"] };

            var mainGrid = new Grid { Margin = new Thickness(15, 20, 15, 0), RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            #endregion

            #region Service1

            var labelTitleLbl = new Label { AutomationId = "MoveServicelblTitleAutoId", Text = "MoveServiceDescp".Translate(), Style = (Style)Application.Current.Resources["SMSSubTitleLblStyle"], HorizontalOptions = LayoutOptions.Start };
            Grid.SetColumnSpan(labelTitleLbl, 2);
            Grid.SetRow(labelTitleLbl, 0);

            mainGrid.Children.Add(labelTitleLbl);
            var labelDescpLbl = new Label
            {
                Text = "MoveServiceDescpTwo".Translate(),
                Style = (Style)Application.Current.Resources["SMSBoldTitleLblStyle"],
                Margin = new Thickness(5, 15, 0, 10)
            };
            Grid.SetColumnSpan(labelDescpLbl, 2);
            Grid.SetRow(labelDescpLbl, 1);
            mainGrid.Children.Add(labelDescpLbl);

            var tapGestureRecLayout1 = new TapGestureRecognizer();
            tapGestureRecLayout1.Tapped += OnMoveService1Tapped;

            moveService1 = new Grid
            {
                AutomationId = "MoveServiceGridSignInAutoId",
                Margin = new Thickness(-15, 10, -15, 0),
                RowSpacing = 0
            };
            moveService1.GestureRecognizers.Add(tapGestureRecLayout1);
            moveService1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            moveService1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            moveService1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var line1Lbl = new Grid { HeightRequest = 1, BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"], HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumnSpan(line1Lbl, 2);
            moveService1.Children.Add(line1Lbl);

            onlineAccountImg = new Image
            {
                Margin = new Thickness(15, 12, 0, 0),
                Style = (Style)Application.Current.Resources["OnlineAccountUnselectedStyle"]
            };
            Grid.SetRow(onlineAccountImg, 1);
            Grid.SetRowSpan(onlineAccountImg, 2);
            moveService1.Children.Add(onlineAccountImg);

            onlineAccountLbl = new Label { Margin = new Thickness(2, 13, 0, 0), Text = "MoveServiceOptionOne".Translate(), Style = (Style)Application.Current.Resources["StartServiceHeaderTextStyle"] };
            Grid.SetRow(onlineAccountLbl, 1);
            Grid.SetColumn(onlineAccountLbl, 1);
            moveService1.Children.Add(onlineAccountLbl);

            var opt1DescpLbl = new Label
            {
                Margin = new Thickness(2, 2, 0, 0),
                Text = "MoveServiceOptionOneDescp".Translate(),
                Style = (Style)Application.Current.Resources["StartServiceTextStyle"]
            };
            Grid.SetRow(opt1DescpLbl, 2);
            Grid.SetColumn(opt1DescpLbl, 1);
            moveService1.Children.Add(opt1DescpLbl);

            var line1BottomLbl = new Grid { Margin = new Thickness(0, 12, 0, 0), HeightRequest = 1, BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"], HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End };
            Grid.SetRow(line1BottomLbl, 3);
            Grid.SetColumnSpan(line1BottomLbl, 2);
            moveService1.Children.Add(line1BottomLbl);

            mainGrid.Children.Add(moveService1);
            Grid.SetRow(moveService1, 2);
            Grid.SetColumnSpan(moveService1, 2);

            #endregion

            #region Service2

            var tapGestureRecLayout2 = new TapGestureRecognizer();
            tapGestureRecLayout2.Tapped += OnMoveService2Tapped;

            moveService2 = new Grid
            {
                AutomationId = "MoveServiceGridCreateAccountAutoId",
                Margin = new Thickness(-15, 0, -15, 0),
                RowSpacing = 0
            };
            moveService2.GestureRecognizers.Add(tapGestureRecLayout2);
            moveService2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            moveService2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            moveService2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var line2Lbl = new Grid { HeightRequest = 0, BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"], HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumnSpan(line2Lbl, 2);
            moveService2.Children.Add(line2Lbl);

            existingCustomerImg = new Image
            {
                Margin = new Thickness(15, 12, 0, 0),
                Style = (Style)Application.Current.Resources["NewDALSALINServiceIconStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(existingCustomerImg, 1);
            Grid.SetRowSpan(existingCustomerImg, 2);
            moveService2.Children.Add(existingCustomerImg);

            existingCustomerLbl = new Label { Margin = new Thickness(2, 14, 0, 0), Text = "MoveServiceOptionTwo".Translate(), Style = (Style)Application.Current.Resources["StartServiceHeaderTextStyle"] };
            Grid.SetRow(existingCustomerLbl, 1);
            Grid.SetColumn(existingCustomerLbl, 1);
            moveService2.Children.Add(existingCustomerLbl);

            var existingCustomerLbl1 = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(2, -2, 0, 0),
                Text = "MoveServiceOptionTwoDescp".Translate(),
                Style = (Style)Application.Current.Resources["StartServiceTextStyle"]
            };
            Grid.SetRow(existingCustomerLbl1, 2);
            Grid.SetColumn(existingCustomerLbl1, 1);
            moveService2.Children.Add(existingCustomerLbl1);

            var line3Lbl = new Grid { Margin = new Thickness(0, 10, 0, 0), HeightRequest = 1, BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"], HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End };
            Grid.SetRow(line3Lbl, 3);
            Grid.SetColumnSpan(line3Lbl, 2);
            moveService2.Children.Add(line3Lbl);

            mainGrid.Children.Add(moveService2);
            Grid.SetRow(moveService2, 3);
            Grid.SetColumnSpan(moveService2, 2);
            #endregion

            #region Service3

            var tapGestureRecLayout3 = new TapGestureRecognizer();
            tapGestureRecLayout3.Tapped += OnMoveService3Tapped;

            moveService3 = new Grid
            {
                AutomationId = "MoveServiceGridGoToWebAutoId",
                Margin = new Thickness(-15, 0, -15, 0),
                RowSpacing = 0
            };
            moveService3.GestureRecognizers.Add(tapGestureRecLayout3);
            moveService3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            moveService3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            moveService3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            moveService3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var line4Lbl = new Grid { HeightRequest = 0, BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"], HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumnSpan(line4Lbl, 2);
            moveService3.Children.Add(line4Lbl);

            newServiceImg = new Image
            {
                Margin = new Thickness(15, 12, 0, 0),
                Style = (Style)Application.Current.Resources["DoNotDALSALINServiceIconStyle"]
            };
            Grid.SetRow(newServiceImg, 1);
            Grid.SetRowSpan(newServiceImg, 2);
            moveService3.Children.Add(newServiceImg);

            newServiceLbl = new Label { Margin = new Thickness(2, 14, 0, 0), Text = "MoveServiceOptionThree".Translate(), Style = (Style)Application.Current.Resources["StartServiceHeaderTextStyle"] };
            Grid.SetRow(newServiceLbl, 1);
            Grid.SetColumn(newServiceLbl, 1);
            moveService3.Children.Add(newServiceLbl);

            var newServiceDesp1Lbl = new Label
            {
                Margin = new Thickness(2, -2, 0, 0),
                Text = "MoveServiceOptionThreeDescp".Translate(),
                Style = (Style)Application.Current.Resources["StartServiceTextStyle"]
            };
            Grid.SetRow(newServiceDesp1Lbl, 2);
            Grid.SetColumn(newServiceDesp1Lbl, 1);
            moveService3.Children.Add(newServiceDesp1Lbl);

            var line5Lbl = new Grid { Margin = new Thickness(0, 10, 0, 0), HeightRequest = 1, BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"], HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End };
            Grid.SetRow(line5Lbl, 3);
            Grid.SetColumnSpan(line5Lbl, 2);
            moveService3.Children.Add(line5Lbl);

            mainGrid.Children.Add(moveService3);
            Grid.SetRow(moveService3, 4);
            Grid.SetColumnSpan(moveService3, 2);

            #endregion

            #region Next Button

            btnNext = new Button
            {
                AutomationId = "MoveServiceNextButtonAutoId",
                Text = "MoveServiceButtonText".Translate(),
                Style = (Style)Application.Current.Resources["ButtonFilledStyle"],
                HeightRequest = 50,
                HorizontalOptions = new OnPlatform<LayoutOptions>() { Android = LayoutOptions.Start, iOS = LayoutOptions.CenterAndExpand },
                WidthRequest = new OnPlatform<double>() { Android = 160, iOS = 280 },
                Margin = new OnPlatform<Thickness>() { iOS = new Thickness(35, 20, 35, 20), Android = new Thickness(0, 10, 0, 0) }
            };
            Grid.SetRow(btnNext, 5);
            Grid.SetColumnSpan(btnNext, 2);
            btnNext.SetBinding(Button.CommandProperty, "MoveServiceCommand");
            var Trigger = new Trigger(typeof(Button));
            Trigger.Property = Button.IsEnabledProperty;
            Trigger.Value = "False";
            var setterBkgColor = new Setter
            {
                Property = Button.BackgroundColorProperty,
                Value = Application.Current.Resources["ButtonNormalBackgroundColor"],
            };
            Trigger.Setters.Add(setterBkgColor);
            var setter1 = new Setter
            {
                Property = Button.TextColorProperty,
                Value = Application.Current.Resources["GlobalWhite"],
            };
            Trigger.Setters.Add(setter1);
            btnNext.Triggers.Add(Trigger);

            mainGrid.Children.Add(btnNext);

            layout.Children.Add(mainGrid);

            #endregion

            #region Contentview
            var contentView = new ContentView
            {
                AutomationId = "MoveServiceContentPopupAutoId",
                Opacity = 0.2,
                BackgroundColor = new Color(0, 0, 0, 1),
            };
            contentView.SetBinding(VisualElement.IsVisibleProperty, "IsExistingAccountVisible");

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
            };
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "OnDismissPopup");
            contentView.GestureRecognizers.Add(tapGestureRecognizer);

            layout.Children.Add(contentView);

            #endregion

            isexcistingstopframe = new Frame
            {
                BackgroundColor = new Color(1, 1, 1, 1),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(40, 80, 30, 40),
                CornerRadius = new OnPlatform<float> { Android = 0, iOS = 10 },
            };
            isexcistingstopframe.SetBinding(VisualElement.IsVisibleProperty, "IsExistingAccountVisible");

            #region Is Existing Stop

            var startNewstop = new Grid();
            startNewstop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            startNewstop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            startNewstop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            startNewstop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            startNewstop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            startNewstop.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            startNewstop.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var lblStartStop = new Label { Text = "CreateAnOnlineDALSALINAccountText".Translate(), Style = (Style)Application.Current.Resources["StartStopMovePopUpHeaderStyle"], Margin = new Thickness(10, 15, 10, 0), HorizontalOptions = new OnPlatform<LayoutOptions>() { Android = LayoutOptions.Start, iOS = LayoutOptions.Center } };
            Grid.SetRow(lblStartStop, 0);
            startNewstop.Children.Add(lblStartStop);

            var lblStartStopDescp = new Label { Text = "StartStopMovePopUpDescp".Translate(), Style = (Style)Application.Current.Resources["StartStopMovePopUpDescpStyle"], HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(10, 8, 10, 0) };
            Grid.SetRow(lblStartStopDescp, 1);
            startNewstop.Children.Add(lblStartStopDescp);

            var btnGotoWeb = new Label
            {
                AutomationId = "MoveServiceBtnGoToWebAutoId",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "ForgotAccountNumberText".Translate(),
                Style = (Style)Application.Current.Resources["StartStopMovePopUpBtnStyle"],
                Margin = new Thickness(10, 30, 10, 0)
            };
            Grid.SetRow(btnGotoWeb, 2);
            var tapGestureRecognizerGoToWeb = new TapGestureRecognizer();
            tapGestureRecognizerGoToWeb.SetBinding(TapGestureRecognizer.CommandProperty, "GotoWebPopup");
            btnGotoWeb.GestureRecognizers.Add(tapGestureRecognizerGoToWeb);
            startNewstop.Children.Add(btnGotoWeb);

            var btnCreateAccount = new Label
            {
                AutomationId = "MoveServiceBtnCreateAccountAutoId",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "createOnlineAccountText".Translate(),
                Style = (Style)Application.Current.Resources["StartStopMovePopUpBtnStyle"],
                Margin = new Thickness(10, 25, 10, 0)
            };
            Grid.SetRow(btnCreateAccount, 3);
            var tapGestureRecognizerCreateAccount = new TapGestureRecognizer();
            tapGestureRecognizerCreateAccount.SetBinding(TapGestureRecognizer.CommandProperty, "CreateAccountPopup");
            btnCreateAccount.GestureRecognizers.Add(tapGestureRecognizerCreateAccount);
            startNewstop.Children.Add(btnCreateAccount);

            var popupStack = new StackLayout();
            popupStack.Children.Add(startNewstop);
            isexcistingstopframe.Content = popupStack;

            #endregion

            layout.Children.Add(isexcistingstopframe);

            scrollView.Content = layout;
            BaseContent = scrollView;
        }

        public Grid moveService1;
        public Image onlineAccountImg;
        public Label onlineAccountLbl;
        public Grid moveService2;
        public Image existingCustomerImg;
        public Label existingCustomerLbl;
        public Grid moveService3;
        public Image newServiceImg;
        public Label newServiceLbl;
        public Button btnNext;
        public Frame isexcistingstopframe;
    }
}
