using System.Collections;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    /// <summary>
    /// A StackLayout that builds one child from ItemTemplate for each item of ItemsSource and
    /// follows changes of an observable source.
    /// </summary>
    public class DynamicStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DynamicStackLayout), null,
            propertyChanged: (bindable, oldVal, newVal) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newVal));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return BindableLayout.GetItemTemplate(this); }
            set { BindableLayout.SetItemTemplate(this, value); }
        }
    }
}
