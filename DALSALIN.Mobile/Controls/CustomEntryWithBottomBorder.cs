using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    /// <summary>
    /// An Entry drawn with only a bottom border (by its platform renderer).
    /// </summary>
    public class CustomEntryWithBottomBorder : Entry
    {
    }
}
