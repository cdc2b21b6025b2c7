using System;
using Microsoft.AppCenter.Crashes;
using DALSALIN.Mobile.Constants;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OmsOutage : BaseContentPage
    {
        public OmsOutage()
        {
            InitializeComponent();
        }

        void OnHomeButtonClicked(object sender, EventArgs args)
        {
            PopPageToHomeView();
        }
    }
}
