/*
 * Code-behind for a XAML resource dictionary whose constructor only loads its compiled XAML.
 */
namespace DALSALIN.Mobile {
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Xamarin.Essentials;

	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class FullScreenProgressTemplate : ResourceDictionary {
		public FullScreenProgressTemplate () {
			InitializeComponent ();
		}
	}
}
