using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateAccountCredentialsPage : BaseContentPage
	{
		public CreateAccountCredentialsPage ()
		{
			InitializeComponent ();
		}
	}
}
