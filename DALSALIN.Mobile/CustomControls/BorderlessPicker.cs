/*
 * Subclasses Picker with no added members, giving a distinct control type.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.CustomControls
{
    public class BorderlessPicker : Xamarin.Forms.Picker
    {

        public BorderlessPicker()
        {

        }
    }
}
