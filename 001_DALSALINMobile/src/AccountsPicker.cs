using Control = Xamarin.Forms.Picker;
using Xamarin.Forms;

namespace DALSALIN.Mobile
{
    public class AccountsPicker : Control
    {

    }
}
