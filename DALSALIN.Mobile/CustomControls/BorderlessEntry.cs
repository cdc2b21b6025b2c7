/*
 * Subclasses Entry with no added members, giving a distinct control type.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.CustomControls
{
    public class BorderlessEntry : Xamarin.Forms.Entry
    {

        public BorderlessEntry()
        {

        }
    }
}
