/*
 * Builds, in code, the list cell that shows one outage: a three-column grid whose top row holds
 * the outage name, then six rows that each pair a translated heading with a value bound to the
 * outage item, and a thin separator line at the bottom. Heading text is translated once when the
 * cell is built. Value labels bind to properties of the cell's binding context, so one cell layout
 * serves every outage item. Styles and colors come from FindStaticResource, which looks in the
 * page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OutagesPage : BaseContentPage
	{
        private ViewCell CreateOutageCell()
        {
            var cell = new ViewCell();

            var grid = new Grid
            {
                Margin = new Thickness(15d, 10d, 0d, 0d)
            };
            // Eight auto-height rows: row 0 holds the name, rows 1 to 6 hold the heading and value
            // pairs, and row 7 holds the separator.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // A fixed 4-unit gap column sits between the heading column and the value column;
            // value labels are placed in column 2.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
            // Spanning all three columns lets a long name run across the gap and the value column
            // instead of widening the heading column.
            Grid.SetColumnSpan(nameLabel, 3);
            nameLabel.Style = (Style)FindStaticResource("ListHeaderOutageStyle");
            grid.Children.Add(nameLabel);

            grid.Children.Add(CreateHeaderLabel("StatusText", 1));
            grid.Children.Add(CreateValueLabel("Status", 1));

            grid.Children.Add(CreateHeaderLabel("EstRestorationTimeText", 2));
            grid.Children.Add(CreateValueLabel("EstimatedRestoreDateTimeString", 2));

            grid.Children.Add(CreateHeaderLabel("LastUpdatedText", 3));
            grid.Children.Add(CreateValueLabel("LastUpdatedString", 3));

            grid.Children.Add(CreateHeaderLabel("StartTimeText", 4));
            grid.Children.Add(CreateValueLabel("StartDateTimeString", 4));

            grid.Children.Add(CreateHeaderLabel("CauseText", 5));
            grid.Children.Add(CreateValueLabel("Cause", 5));

            grid.Children.Add(CreateHeaderLabel("CustImpactedText", 6));
            grid.Children.Add(CreateValueLabel("CustomersAffected", 6));

            // The negative left and right margins draw the line wider than the grid's own content
            // area.
            var separator = new Grid
            {
                HeightRequest = 1.4,
                Margin = new Thickness(-20d, 10d, -30d, 10d)
            };
            Grid.SetRow(separator, 7);
            Grid.SetColumnSpan(separator, 3);
            separator.BackgroundColor = (Color)FindStaticResource("DefaultLineColor");
            separator.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.Children.Add(separator);

            cell.View = grid;
            return cell;
        }

        private Label CreateHeaderLabel(string textKey, int row)
        {
            var label = new Label();
            Grid.SetRow(label, row);
            // ProvideValue is called directly with a null service provider, so the localized text
            // is fixed when the cell is built rather than bound.
            label.Text = (string)new TranslateExtension { Text = textKey }.ProvideValue(null);
            label.Style = (Style)FindStaticResource("ListContentHeaderStyle");
            return label;
        }

        private Label CreateValueLabel(string path, int row)
        {
            var label = new Label();
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 2);
            // The path resolves against the outage item the cell is showing, so a value such as
            // Status refreshes with that item.
            label.SetBinding(Label.TextProperty, new Binding(path));
            label.Style = (Style)FindStaticResource("ListContentStyle");
            return label;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win when both dictionaries hold the key; if the key is in neither,
            // the application dictionary's indexer throws instead of returning null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
