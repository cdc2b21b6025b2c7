/*
 * Shows alerts and confirmations through Xamarin.Forms DisplayAlert, implementing the MvvmLight
 * IDialogService. Every ShowMessage and ShowMessageBox overload passes through to one of two
 * methods: the single-button ShowError or the two-button confirmation.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// Shows the app's alerts through Xamarin.Forms, on the page it was initialised with
    /// (the navigation shell), or on the application's main page before that.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Null until Initialize runs; after that, alerts go to this page.
        /// </summary>
        private Page _dialogPage;

        public void Initialize(Page dialogPage)
        {
            _dialogPage = dialogPage;
        }

        /// <summary>
        /// Resolved at each alert, so the main page is used whenever no page has been set.
        /// </summary>
        private Page DialogPage => _dialogPage ?? Application.Current.MainPage;

        public async Task ShowError(string message, string title, string buttonText, Action afterHideCallback)
        {
            // A null button text falls back to "OK", and the callback runs only after the alert
            // closes.
            await DialogPage.DisplayAlert(title, message, buttonText ?? "OK");
            afterHideCallback?.Invoke();
        }

        public Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback)
        {
            // A null exception shows a null message rather than throwing.
            return ShowError(error?.Message, title, buttonText, afterHideCallback);
        }

        public Task ShowMessage(string message, string title)
        {
            return ShowError(message, title, "OK", null);
        }

        public Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            return ShowError(message, title, buttonText, afterHideCallback);
        }

        public async Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
        {
            // The result is true when the confirm button is pressed and false for cancel; it goes
            // to both the callback and the caller.
            var result = await DialogPage.DisplayAlert(title, message, buttonConfirmText ?? "OK", buttonCancelText ?? "Cancel");
            afterHideCallback?.Invoke(result);
            return result;
        }

        public Task ShowMessageBox(string message, string title)
        {
            return ShowMessage(message, title);
        }
    }
}
