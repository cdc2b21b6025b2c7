/*
 * Binds this page to the update view model from App.Locator, then passes each appearance of the
 * page to that model's OnAppearingAsync.
 */
using System;
using Xamarin.Forms;
using DALSALIN.Mobile.ViewModels;

using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : BaseContentPage
    {
        UpdateAppViewModel viewModel;

        public UpdatePage()
        {
            InitializeComponent();

            viewModel = App.Locator.UpdateAppViewModel;
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing is async void, so no caller awaits this call, and any exception it
            // throws is raised on the UI context.
            await viewModel.OnAppearingAsync();
        }
    }
}
