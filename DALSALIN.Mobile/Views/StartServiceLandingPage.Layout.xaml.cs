/*
 * Builds the landing page in code: three tappable option grids and a Next button inside a scroll
 * view. A dimmed overlay and a popup frame are also added and shown while IsExistingAccountVisible
 * is true.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceLandingPage : BaseContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary {
                { "AddressSelectedBackgroundColor" , Color.FromRgb(240, 247, 248) },
                { "SubHeadlineTextColor" , Color.FromRgb(0, 102, 113) },
                { "SubHeadlineUnselectedTextColor" , Color.FromRgb(49, 49, 49) }
            };
            this.SetBinding(TitleProperty, new Binding { Path = "SitecoreContent.StartSvcLandPageTitle" });

            Grid grid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["SignInBackground"]
            };

            Grid startServiceGrid = new Grid
            {
                Margin = new Thickness(15, 20, 15, 10),
                RowSpacing = 0
            };
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startServiceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Label lblTitle = new Label
            {
                AutomationId = "StartServicelblTitleAutoId",
                Style = (Style)Application.Current.Resources["SMSSubTitleLblStyle"],
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumnSpan(lblTitle, 2);
            Grid.SetRow(lblTitle, 0);
            lblTitle.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcHeaderLabel1" });
            startServiceGrid.Children.Add(lblTitle);

            StackLayout CreateBulletItem(string path)
            {
                Label bulletText = new Label
                {
                    Margin = new Thickness(8, 0, 0, 5),
                    Style = (Style)Application.Current.Resources["SMSSubTitleLblStyle"]
                };
                bulletText.SetBinding(Label.TextProperty, new Binding { Path = path });

                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    VerticalOptions = LayoutOptions.Start,
                    Children =
                    {
                        new Label
                        {
                            Style = (Style)Application.Current.Resources["SMSBoldTitleLblStyle"],
                            Text = "•"
                        },
                        bulletText
                    }
                };
            }

            StackLayout bulletList = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 15)
            };
            Grid.SetRow(bulletList, 1);
            Grid.SetColumnSpan(bulletList, 2);
            bulletList.Children.Add(CreateBulletItem("BulletedContentName"));
            bulletList.Children.Add(CreateBulletItem("BulletedContentTelephoneNumber"));
            bulletList.Children.Add(CreateBulletItem("BulletedContentAddress"));
            bulletList.Children.Add(CreateBulletItem("BulletedContentIdentifyInformation"));
            bulletList.Children.Add(CreateBulletItem("BulletedContentSourceOfInformation"));
            startServiceGrid.Children.Add(bulletList);

            BoxView sectionSeparator = new BoxView
            {
                Margin = new Thickness(-15, 0, -15, 0),
                HeightRequest = 15,
                BackgroundColor = Color.FromRgb(242, 242, 242)
            };
            Grid.SetRow(sectionSeparator, 2);
            Grid.SetColumnSpan(sectionSeparator, 2);
            startServiceGrid.Children.Add(sectionSeparator);

            Label optionsHeader = new Label
            {
                Margin = new Thickness(0, 15, 0, 10),
                Style = (Style)Application.Current.Resources["SMSBoldTitleLblStyle"]
            };
            Grid.SetColumnSpan(optionsHeader, 2);
            Grid.SetRow(optionsHeader, 3);
            optionsHeader.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcHeaderLabel3" });
            startServiceGrid.Children.Add(optionsHeader);

            startService1 = new Grid
            {
                StyleId = "startService1",
                AutomationId = "StartServiceGridSignInAutoId",
                Margin = new Thickness(-15, 10, -15, 0),
                RowSpacing = 0
            };
            Grid.SetRow(startService1, 4);
            Grid.SetColumnSpan(startService1, 2);
            TapGestureRecognizer startService1Tap = new TapGestureRecognizer();
            startService1Tap.Tapped += OnStartService1Tapped;
            startService1.GestureRecognizers.Add(startService1Tap);
            startService1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            startService1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            BoxView startService1TopLine = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetRow(startService1TopLine, 0);
            Grid.SetColumnSpan(startService1TopLine, 2);
            startService1.Children.Add(startService1TopLine);

            onlineAccountImg = new Image
            {
                StyleId = "onlineAccountImg",
                Margin = new Thickness(15, 12, 0, 0), //left, top, right, bottom
                Style = (Style)Application.Current.Resources["OnlineAccountUnselectedStyle"]
            };
            Grid.SetRow(onlineAccountImg, 1);
            Grid.SetRowSpan(onlineAccountImg, 2);
            startService1.Children.Add(onlineAccountImg);

            onlineAccountLbl = new Label
            {
                StyleId = "onlineAccountLbl",
                Margin = new Thickness(2, 13, 0, 0),  //left, top, right, bottom
                Style = (Style)Application.Current.Resources["StartServiceHeaderTextStyle"]
            };
            Grid.SetRow(onlineAccountLbl, 1);
            Grid.SetColumn(onlineAccountLbl, 1);
            onlineAccountLbl.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcOption1Title" });
            startService1.Children.Add(onlineAccountLbl);

            Label startService1Details = new Label
            {
                Margin = new Thickness(2, 2, 0, 0),  //left, top, right, bottom
                Style = (Style)Application.Current.Resources["StartServiceTextStyle"]
            };
            Grid.SetRow(startService1Details, 2);
            Grid.SetColumn(startService1Details, 1);
            startService1Details.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcOption1Desc" });
            startService1.Children.Add(startService1Details);

            BoxView startService1BottomLine = new BoxView
            {
                Margin = new Thickness(0, 12, 0, 0), //left, top, right, bottom
                HeightRequest = 1,
                BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(startService1BottomLine, 3);
            Grid.SetColumnSpan(startService1BottomLine, 2);
            startService1.Children.Add(startService1BottomLine);
            startServiceGrid.Children.Add(startService1);

            startService2 = new Grid
            {
                StyleId = "startService2",
                AutomationId = "StartServiceGridCreateAccountAutoId",
                Margin = new Thickness(-15, 0, -15, 0)
            };
            Grid.SetRow(startService2, 5);
            Grid.SetColumnSpan(startService2, 2);
            TapGestureRecognizer startService2Tap = new TapGestureRecognizer();
            startService2Tap.Tapped += OnStartService2Tapped;
            startService2.GestureRecognizers.Add(startService2Tap);
            startService2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            startService2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            existingCustomerImg1 = new Image
            {
                StyleId = "existingCustomerImg1",
                Margin = new Thickness(15, 12, 0, 0),
                Style = (Style)Application.Current.Resources["OwnerCircleImgStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(existingCustomerImg1, 0);
            Grid.SetRowSpan(existingCustomerImg1, 2);
            startService2.Children.Add(existingCustomerImg1);

            existingCustomerImg2 = new Image
            {
                StyleId = "existingCustomerImg2",
                Margin = new Thickness(15, 12, 0, 0),
                Style = (Style)Application.Current.Resources["ExistingServiceIconStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(existingCustomerImg2, 0);
            Grid.SetRowSpan(existingCustomerImg2, 2);
            startService2.Children.Add(existingCustomerImg2);

            existingCustomerLbl = new Label
            {
                StyleId = "existingCustomerLbl",
                Margin = new Thickness(2, 14, 0, 0),
                Style = (Style)Application.Current.Resources["StartServiceHeaderTextStyle"]
            };
            Grid.SetRow(existingCustomerLbl, 0);
            Grid.SetColumn(existingCustomerLbl, 1);
            existingCustomerLbl.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcOption2Title" });
            startService2.Children.Add(existingCustomerLbl);

            Label startService2Details = new Label
            {
                Margin = new Thickness(2, -2, 0, 0),  //left, top, right, bottom
                Style = (Style)Application.Current.Resources["StartServiceTextStyle"]
            };
            Grid.SetRow(startService2Details, 1);
            Grid.SetColumn(startService2Details, 1);
            startService2Details.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcOption2Desc" });
            startService2.Children.Add(startService2Details);

            BoxView startService2BottomLine = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 1,
                BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(startService2BottomLine, 2);
            Grid.SetColumnSpan(startService2BottomLine, 2);
            startService2.Children.Add(startService2BottomLine);
            startServiceGrid.Children.Add(startService2);

            startService3 = new Grid
            {
                StyleId = "startService3",
                AutomationId = "StartServiceGridGoToWebAutoId",
                Margin = new Thickness(-15, 0, -15, 0)
            };
            Grid.SetRow(startService3, 6);
            Grid.SetColumnSpan(startService3, 2);
            TapGestureRecognizer startService3Tap = new TapGestureRecognizer();
            startService3Tap.Tapped += OnStartService3Tapped;
            startService3.GestureRecognizers.Add(startService3Tap);
            startService3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            startService3.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            startService3.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            newServiceImg = new Image
            {
                StyleId = "newServiceImg",
                Margin = new Thickness(15, 12, 0, 0),
                Style = (Style)Application.Current.Resources["NewServiceUnSelectedStyle"]
            };
            Grid.SetRow(newServiceImg, 0);
            Grid.SetRowSpan(newServiceImg, 2);
            startService3.Children.Add(newServiceImg);

            newServiceLbl = new Label
            {
                StyleId = "newServiceLbl",
                Margin = new Thickness(2, 14, 0, 0),
                Style = (Style)Application.Current.Resources["StartServiceHeaderTextStyle"]
            };
            Grid.SetRow(newServiceLbl, 0);
            Grid.SetColumn(newServiceLbl, 1);
            newServiceLbl.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcOption3Title" });
            startService3.Children.Add(newServiceLbl);

            Label startService3Details = new Label
            {
                Margin = new Thickness(2, -2, 0, 0),  //left, top, right, bottom
                Style = (Style)Application.Current.Resources["StartServiceTextStyle"]
            };
            Grid.SetRow(startService3Details, 1);
            Grid.SetColumn(startService3Details, 1);
            startService3Details.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.StartSvcOption3Desc" });
            startService3.Children.Add(startService3Details);

            BoxView startService3BottomLine = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 1,
                BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(startService3BottomLine, 2);
            Grid.SetColumnSpan(startService3BottomLine, 2);
            startService3.Children.Add(startService3BottomLine);
            startServiceGrid.Children.Add(startService3);

            btnNext = new Button
            {
                StyleId = "btnNext",
                AutomationId = "StartServiceNextButtonAutoId",
                Margin = new Thickness(5, 20, 0, 0),
                Text = "Next",
                Style = (Style)Application.Current.Resources["ButtonFilledStyle"],
                HeightRequest = 50,
                HorizontalOptions = new OnPlatform<LayoutOptions> { Android = LayoutOptions.Start, iOS = LayoutOptions.CenterAndExpand },
                WidthRequest = new OnPlatform<double> { Android = 88, iOS = 280 }
            };
            Grid.SetRow(btnNext, 7);
            Grid.SetColumnSpan(btnNext, 2);
            btnNext.SetBinding(Button.CommandProperty, new Binding { Path = "StartServiceCommand" });
            btnNext.Margin = new OnPlatform<Thickness> { iOS = new Thickness(35, 20, 35, 20), Android = new Thickness(0, 55, 0, 30) };

            Trigger ButtonDisabledTrigger = new Trigger(typeof(Button))
            {
                Property = Button.IsEnabledProperty,
                Value = "False",
            };
            Setter ButtonDisbleBackground = new Setter()
            {
                Property = Button.BackgroundColorProperty,
                Value = (Color)Application.Current.Resources["ButtonNormalBackgroundColor"]
            };
            Setter ButtonDisbleTextColor = new Setter()
            {
                Property = Button.TextColorProperty,
                Value = (Color)Application.Current.Resources["GlobalWhite"]
            };
            ButtonDisabledTrigger.Setters.Add(ButtonDisbleBackground);
            ButtonDisabledTrigger.Setters.Add(ButtonDisbleTextColor);
            btnNext.Triggers.Add(ButtonDisabledTrigger);

            startServiceGrid.Children.Add(btnNext);
            grid.Children.Add(startServiceGrid);

            ContentView dalsalinGridPopup = new ContentView
            {
                AutomationId = "StartServiceContentPopupAutoId",
                Opacity = 0.2,
                BackgroundColor = new Color(0, 0, 0, 1)
            };
            dalsalinGridPopup.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "IsExistingAccountVisible" });
            TapGestureRecognizer dismissPopupTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dismissPopupTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Path = "OnDismissPopup" });
            dalsalinGridPopup.GestureRecognizers.Add(dismissPopupTap);
            grid.Children.Add(dalsalinGridPopup);

            isexcistingframe = new Frame
            {
                StyleId = "isexcistingframe",
                BackgroundColor = new Color(1.0, 1.0, 1.0, 1.0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(40, 80, 30, 40),
                CornerRadius = new OnPlatform<float>() { Android = 0f, iOS = 10f }
            };
            isexcistingframe.SetBinding(Frame.IsVisibleProperty, new Binding { Path = "IsExistingAccountVisible" });

            Grid backgroundgridissubsequent = new Grid
            {
                IsClippedToBounds = true,
                RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    }
            };

            Label gridHeader = new Label
            {
                Style = (Style)Application.Current.Resources["StartStopMovePopUpHeaderStyle"],
                Margin = new Thickness(10, 15, 10, 0),
                HorizontalOptions = new OnPlatform<LayoutOptions>() { Android = LayoutOptions.Start, iOS = LayoutOptions.Center }
            };
            Grid.SetRow(gridHeader, 0);
            gridHeader.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.ExistingCustomerPopupTitle" });
            backgroundgridissubsequent.Children.Add(gridHeader);

            Label gridDescription = new Label
            {
                Style = (Style)Application.Current.Resources["StartStopMovePopUpDescpStyle"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 8, 10, 0)
            };
            Grid.SetRow(gridDescription, 1);
            gridDescription.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.ExistingCustomerPopupMessage" });
            backgroundgridissubsequent.Children.Add(gridDescription);

            Label gridBtnWebSite = new Label
            {
                AutomationId = "StartServiceBtnGoToWebAutoId",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["StartStopMovePopUpBtnStyle"],
                Margin = new Thickness(10, 25, 10, 0)
            };
            Grid.SetRow(gridBtnWebSite, 2);
            gridBtnWebSite.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.CTA2LinkTitle" });
            TapGestureRecognizer webSiteTap = new TapGestureRecognizer();
            webSiteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Path = "GotoWebPopup" });
            gridBtnWebSite.GestureRecognizers.Add(webSiteTap);
            backgroundgridissubsequent.Children.Add(gridBtnWebSite);

            Label gridBtnCallCenter = new Label
            {
                AutomationId = "StartServiceBtnCreateAccountAutoId",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["StartStopMovePopUpBtnStyle"],
                Margin = new Thickness(10, 30, 10, 0)
            };
            Grid.SetRow(gridBtnCallCenter, 3);
            gridBtnCallCenter.SetBinding(Label.TextProperty, new Binding { Path = "SitecoreContent.CTA1Title" });
            TapGestureRecognizer createAccountTap = new TapGestureRecognizer();
            createAccountTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Path = "CreateAccountPopup" });
            gridBtnCallCenter.GestureRecognizers.Add(createAccountTap);
            backgroundgridissubsequent.Children.Add(gridBtnCallCenter);

            StackLayout containerLayout = new StackLayout
            {
                Children =
                    {
                        backgroundgridissubsequent
                    }
            };
            isexcistingframe.Content = containerLayout;

            grid.Children.Add(isexcistingframe);

            ScrollView scrollView = new ScrollView
            {
                Content = grid
            };
            BaseContent = scrollView;
        }

        /// <summary>
        /// The tap handlers restyle these fields.
        /// </summary>
        private Grid startService1;
        private Image onlineAccountImg;
        private Label onlineAccountLbl;
        private Grid startService2;
        private Image existingCustomerImg1;
        private Image existingCustomerImg2;
        private Label existingCustomerLbl;
        private Grid startService3;
        private Image newServiceImg;
        private Label newServiceLbl;
        private Button btnNext;
        private Frame isexcistingframe;
    }
}
