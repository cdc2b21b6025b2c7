/*
 * A Picker that carries a bindable collection of image picker items and its own ItemSelected
 * event. The event fires only when some caller invokes NotifyItemSelected; the base picker's
 * selection does not raise it here.
 */
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System;

namespace DALSALIN.Mobile.Controls
{
    public class CustomPickerWithImage : Picker
    {
        public static readonly BindableProperty CustomItemSourceProperty = BindableProperty.Create("CustomItemSource", typeof(ObservableCollection<CustomImagePickerItem>), typeof(CustomPicker), null, BindingMode.OneWay, null);

        public ObservableCollection<CustomImagePickerItem> CustomItemSource
        {
            get => (ObservableCollection<CustomImagePickerItem>)GetValue(CustomItemSourceProperty);
            set => SetValue(CustomItemSourceProperty, value);
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        /// <summary>
        /// Wraps the given item in SelectedItemChangedEventArgs and raises ItemSelected with this
        /// picker as sender. A null item is passed through unchanged, and nothing happens when no
        /// handler is attached.
        /// </summary>
        public void NotifyItemSelected(object item)
        {
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item));
        }
    }
}
