/*
 * A Picker that, on iOS, commits the selected value only when the user finishes picking, not while
 * the wheel scrolls.
 */
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    public class CustomPickerWithBottomBorder : Xamarin.Forms.Picker
    {
        public CustomPickerWithBottomBorder()
        {
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }
    }
}
