/*
 * A Button subclass that declares no members; it behaves as Button.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    public class MultiLineButton:Button
    {
    }
}
