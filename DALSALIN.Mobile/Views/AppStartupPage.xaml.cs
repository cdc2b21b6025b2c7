/*
 * Startup page that builds its own AppStartupViewModel from the injected navigation and dialog
 * services, then hands each appearance to that view model's OnAppearingAsync after the base page
 * handling.
 */
using System;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppStartupPage : BaseContentPage
	{
	    public AppStartupPage(IDalsalinNavigationService navigationService, IDialogService dialogService)
        {
            InitializeComponent();
            // OnAppearing later casts BindingContext back to AppStartupViewModel, so it must keep
            // holding this instance.
            BindingContext = new AppStartupViewModel(navigationService, dialogService);
        }

	    protected override async void OnAppearing()
	    {
	        base.OnAppearing();
	        await (BindingContext as AppStartupViewModel)?.OnAppearingAsync();
	    }
	}
}
