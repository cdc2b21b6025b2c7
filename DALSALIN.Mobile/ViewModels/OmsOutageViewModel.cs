/*
 * View model for the OMS outage page that adds no state or behaviour of its own; it forwards both
 * services to the shared base class and defers appearance handling entirely to it.
 */
using System;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Internals;

namespace DALSALIN.Mobile.ViewModels
{
    public class OmsOutageViewModel : ExtendedViewModelBase
    {

        public OmsOutageViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            // Assigns the inherited navigationService member here as well as passing it to the
            // base constructor.
            this.navigationService = navigationService;              
        }

        public override async System.Threading.Tasks.Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
        }
    }
}
