using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Utilities.AppCenterAnalytics;
using DALSALIN.Mobile.Utilities.ServiceMapLocation;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingAndPaymentPage : BaseContentPage
    {
        private sealed partial class cf
        {
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                var cellLayout = new StackLayout();
                var contentView = new ContentView();
                var outerGrid = new Grid();

                cellLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                contentView.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                outerGrid.SetValue(Element.AutomationIdProperty, "AccountHistoryData_AutoId");
                outerGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                outerGrid.Style = (Style)FindResource("AccountHistoryListItemOuterGridStyle");
                outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Bill date column
                var dateLayout = new StackLayout();
                dateLayout.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
                dateLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
                dateLayout.SetValue(Grid.RowProperty, 0);
                dateLayout.SetValue(Grid.ColumnProperty, 0);
                dateLayout.SetValue(VisualElement.WidthRequestProperty, 90.0);

                var dateLabel = new Label();
                dateLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
                dateLabel.SetBinding(Label.TextProperty, new Binding("BillDate"));
                dateLabel.Style = (Style)FindResource("AccountHistoryLstVwItemStyle");
                var dateFontSize = new OnPlatform<double>();
                dateFontSize.iOS = 17.0;
                dateFontSize.Android = (double)FindResource("Font_Medium_Phone");
                dateLabel.SetValue(Label.FontSizeProperty, (double)dateFontSize);
                dateLayout.Children.Add(dateLabel);
                outerGrid.Children.Add(dateLayout);

                // Activity column
                var activityGrid = new Grid();
                activityGrid.SetValue(Grid.RowProperty, 0);
                activityGrid.SetValue(Grid.ColumnProperty, 1);
                activityGrid.SetValue(View.MarginProperty, new Thickness(0, 0, 5, 0));
                activityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                activityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var activityIcon = new Image();
                activityIcon.SetValue(Grid.ColumnProperty, 0);
                activityIcon.Style = (Style)FindResource("AccountHistoryActivityTypeIconStyle");
                activityIcon.SetBinding(Image.SourceProperty, new Binding("Type", converter: (IValueConverter)FindResource("ActivityTypeConverter")));
                activityGrid.Children.Add(activityIcon);

                var activityLayout = new StackLayout();
                activityLayout.SetValue(Grid.ColumnProperty, 1);

                var activityLabel = new Label();
                activityLabel.SetBinding(Label.TextProperty, new Binding("Activity"));
                activityLabel.Style = (Style)FindResource("AccountHistoryListViewItemStyle");
                var activityFontSize = new OnPlatform<double>();
                activityFontSize.iOS = 17.0;
                activityFontSize.Android = (double)FindResource("Font_Medium_Phone");
                activityLabel.SetValue(Label.FontSizeProperty, (double)activityFontSize);
                var activityTextColor = new OnPlatform<Color>();
                activityTextColor.iOS = (Color)FindResource("GlobalBlackColor");
                activityTextColor.Android = (Color)FindResource("GlobalContentColor");
                activityLabel.SetValue(Label.TextColorProperty, (Color)activityTextColor);
                activityLayout.Children.Add(activityLabel);
                activityGrid.Children.Add(activityLayout);
                outerGrid.Children.Add(activityGrid);

                // Amount column
                var amountOuterLayout = new StackLayout();
                amountOuterLayout.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
                amountOuterLayout.SetValue(Grid.RowProperty, 0);
                amountOuterLayout.SetValue(Grid.ColumnProperty, 2);
                amountOuterLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);

                var amountLayout = new StackLayout();
                amountLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                amountLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
                amountLayout.SetValue(StackLayout.SpacingProperty, 0.0);

                var amountLabel = new Label();
                amountLabel.SetValue(Element.AutomationIdProperty, "BillingHistoryAmount_AId");
                amountLabel.Style = (Style)FindResource("AccountHistoryLstVwItemStyle");
                amountLabel.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)FindResource("precisionConverter")));
                var amountFontSize = new OnPlatform<double>();
                amountFontSize.iOS = 17.0;
                amountFontSize.Android = (double)FindResource("Font_Medium_Phone");
                amountLabel.SetValue(Label.FontSizeProperty, (double)amountFontSize);
                var amountTextColor = new OnPlatform<Color>();
                amountTextColor.iOS = (Color)FindResource("GlobalBlackColor");
                amountTextColor.Android = (Color)FindResource("GlobalContentColor");
                amountLabel.SetValue(Label.TextColorProperty, (Color)amountTextColor);
                amountLayout.Children.Add(amountLabel);
                amountOuterLayout.Children.Add(amountLayout);
                outerGrid.Children.Add(amountOuterLayout);

                contentView.SetValue(ContentView.ContentProperty, outerGrid);
                cellLayout.Children.Add(contentView);

                // Separator
                var separator = new BoxView();
                separator.SetValue(VisualElement.HeightRequestProperty, 0.5);
                separator.BackgroundColor = (Color)FindResource("SeperatorColor");
                separator.SetValue(View.VerticalOptionsProperty, LayoutOptions.EndAndExpand);
                var separatorVisible = new OnPlatform<bool>();
                separatorVisible.iOS = true;
                separatorVisible.Android = false;
                separator.SetValue(VisualElement.IsVisibleProperty, (bool)separatorVisible);
                cellLayout.Children.Add(separator);

                viewCell.View = cellLayout;
                return viewCell;
            }

            private object FindResource(string key)
            {
                foreach (var value in parentValues)
                {
                    if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;

                return null;
            }
        }
    }
}
