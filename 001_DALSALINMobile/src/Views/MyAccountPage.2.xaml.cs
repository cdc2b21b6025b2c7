using DALSALIN.Mobile.Controls;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class MyAccountPage : BaseContentPage
    {
        private AccountInfoControl AccountInfoControl;

        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MyAccountPage));
            AccountInfoControl = this.FindByName<AccountInfoControl>("AccountInfoControl");
        }
    }
}
