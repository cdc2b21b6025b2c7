using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    /// <summary>
    /// An Entry for number-pad input whose keyboard gets a Done key (by its platform renderer).
    /// </summary>
    public class CustomEntryWithNumpadDone : Entry
    {
    }
}
