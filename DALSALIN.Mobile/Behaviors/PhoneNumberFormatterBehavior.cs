using Xamarin.Forms;

namespace DALSALIN.Mobile.Behaviors
{
    /// <summary>
    /// Formats the Entry's text as a phone number while it is typed, e.g. "(555) 123-4567".
    /// </summary>
    public class PhoneNumberFormatterBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var formatted = App.Locator.Helper.GetFormattedPhoneNumber(e.NewTextValue);

            // Setting the formatted text raises TextChanged again; the second pass finds nothing to change.
            if (formatted != e.NewTextValue)
                entry.Text = formatted;
        }
    }
}
