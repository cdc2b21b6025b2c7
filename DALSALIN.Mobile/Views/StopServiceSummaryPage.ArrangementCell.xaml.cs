/*
 * Builds in code the list row for payment-arrangement items. Each row is a one-row grid, 40 units
 * high, with three star columns for serial id, due date and amount due; each column holds a label
 * bound to the item by property name. Label styles and the amount converter come from
 * FindStaticResource, which looks in the page's resources first, then the application's, and
 * returns null when neither has the key.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class StopServiceSummaryPage : BaseContentPage
    {
        private ViewCell CreateArrangementItemCell()
        {
            var grid = new Grid();
            // Star weights 0.25 : 3 : 7 out of 10.25 give roughly 2%, 29% and 68% of the row
            // width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

            var serialLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindStaticResource("ArrangementViewItemLblStyle")
            };
            Grid.SetColumn(serialLabel, 0);
            serialLabel.SetBinding(Label.TextProperty, "SerialId");
            grid.Children.Add(serialLabel);

            var dueDateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)FindStaticResource("ArrangementViewItemLblStyle")
            };
            Grid.SetColumn(dueDateLabel, 1);
            dueDateLabel.SetBinding(Label.TextProperty, "DueDate");
            grid.Children.Add(dueDateLabel);

            var amountLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)FindStaticResource("ArrangementViewItemLblStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(amountLabel, 2);
            // Amounts go through precisionConverter; if the lookup returns null, the binding has
            // no converter and shows the raw value.
            amountLabel.SetBinding(Label.TextProperty, new Binding("AmountDue", converter: (IValueConverter)FindStaticResource("precisionConverter")));
            grid.Children.Add(amountLabel);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// The page is checked first, so a page key with the same name hides the application's
        /// entry.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
