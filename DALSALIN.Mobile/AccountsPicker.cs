/*
 * Declares a Xamarin.Forms Picker subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile
{
    public class AccountsPicker : Picker
    {

    }
}
