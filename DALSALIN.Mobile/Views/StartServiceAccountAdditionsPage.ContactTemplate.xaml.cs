/*
 * Supplies the item template for the list of added contacts. Each row is a 60-high grid with the
 * contact's name on the left, a "Remove" label on the right and a thin divider below. Tapping
 * Remove runs the TapAddedContact command of the page's binding context, passing the row's contact
 * as the parameter.
 */
using DALSALIN.Mobile.Behaviors;
using DALSALIN.Mobile.Behaviors.EventToCommand;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Effects;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartServiceAccountAdditionsPage : BaseContentPage
    {
        /// <summary>
        /// The property body runs on every read, so each read returns a new DataTemplate; its
        /// lambda runs once for each cell the list creates.
        /// </summary>
        DataTemplate LoadDataTemplate => new DataTemplate(() =>
        {
            var nameLbl = new Label { Margin = new Thickness(0, 10) };
            // "fullName" resolves against the contact item bound to the row.
            nameLbl.SetBinding(Label.TextProperty, "fullName");
            nameLbl.Style = (Style)Application.Current.Resources["StartServiceNormalLightLblStyle"];
            nameLbl.SetValue(Grid.RowProperty, 0);
            nameLbl.SetValue(Grid.ColumnProperty, 0);

            var tapLbl = new Label { Margin = new Thickness(0, 10) };
            tapLbl.SetValue(Grid.RowProperty, 0);
            tapLbl.SetValue(Grid.ColumnProperty, 1);
            tapLbl.VerticalOptions = LayoutOptions.Center;
            tapLbl.HorizontalOptions = LayoutOptions.End;
            tapLbl.Text = "Remove";
            tapLbl.Style = (Style)Application.Current.Resources["AccountHeaderEditStyle"];

            var tapRemoveContactGesture = new TapGestureRecognizer();
            // The command lives on the page's binding context, not on the contact, so the source
            // is the element named AccountAdditionPage, looked up when the cell is built, and the
            // path goes through its BindingContext.
            tapRemoveContactGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Path = "BindingContext.TapAddedContact", Source = this.FindByName<object>("AccountAdditionPage") });
            // Path "." passes the row's own contact as the command parameter, which tells the
            // command which contact was tapped.
            tapRemoveContactGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });

            tapLbl.GestureRecognizers.Add(tapRemoveContactGesture);

            var divider = new Grid
            {
                HeightRequest = 1,
                Padding = new Thickness(-15, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["DefaultLineColor"]
            };
            // The divider takes row 1 and spans both columns, so it runs under the name and the
            // Remove label.
            divider.SetValue(Grid.RowProperty, 1);
            divider.SetValue(Grid.ColumnSpanProperty, 2);

            Grid grid = new Grid();
            grid.HeightRequest = 60;
            grid.Children.Add(nameLbl);
            grid.Children.Add(tapLbl);
            grid.Children.Add(divider);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths split the row 7:3, e.g. 300 units wide gives 210 to the name and 90 to
            // Remove.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            var cell = new ViewCell();
            cell.View = grid;
            return cell;
        });

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
