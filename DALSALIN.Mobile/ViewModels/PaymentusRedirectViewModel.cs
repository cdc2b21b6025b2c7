/*
 * Classifies URLs by substring matches against fixed identifier strings and resource action names.
 * ShouldRedirect tells whether any identifier appears, IsAuthenticatedUserPayment tells whether a
 * signed-in payment action name appears, and ManageNavigation picks the app page for the
 * identifiers it handles. Every check is a plain Contains test, so a match anywhere in the URL,
 * query included, counts.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Resx;
using System;
using System.Linq;

namespace DALSALIN.Mobile.ViewModels
{
    public class PaymentusRedirectViewModel : ExtendedViewModelBase
    {
        public PaymentusRedirectViewModel(
          IDalsalinNavigationService navigationService,
          IDialogService dialogService)
          : base(navigationService, dialogService)
        {
        }

        private static string ProductionSiteRedirectIdentifier = "F8F48876E79B42CDEEC258A21B87584E";
        private static string DALSALINLogoRedirectIdentifier = "E26E93B1A5974640F968C6A8B3E6A4A6";

        private static string AuthUserCloseButtonRedirectIdentifier = "4DCCBB81E632489CE052D7445D63A08F";
        private static string AuthUserDALSALINLogoRedirectIdentifier = "C2AA38A9EC744AC8B2EC731B0FCF8F67";

        private static string GuestCloseButtonRedirectIdentifier = "5C41A7CC7E314493B625E2C4BD853346";
        private static string GuestDALSALINLogoRedirectIdentifier = "E26E93B1A5974640F968C6A8B3E6A4A6";

        private static string MakeGuestPaymentRedirectIdentifier = "EB1BB29799344D58C06A2080C8A325F8";


        /// <summary>
        /// ShouldRedirect matches any of these, but ManageNavigation acts on only four of them, so
        /// the other matches cause no navigation from this class.
        /// </summary>
        private static string[] RedirectURLs = {
                ProductionSiteRedirectIdentifier,
                DALSALINLogoRedirectIdentifier,
                AuthUserCloseButtonRedirectIdentifier,
                AuthUserDALSALINLogoRedirectIdentifier,
                GuestCloseButtonRedirectIdentifier,
                GuestDALSALINLogoRedirectIdentifier,
                MakeGuestPaymentRedirectIdentifier
            };


        /// <summary>
        /// True when the URL contains any of three action-name resources; url must be non-null,
        /// since Contains is called on it.
        /// </summary>
        public bool IsAuthenticatedUserPayment(string url)
        {
            return new string[] { Resx.AppResources.MakePaymentActionName,
                Resx.AppResources.ScheduledAutoPayActionName,
                Resx.AppResources.SetupAutoPayActionName
            }.Any(url.Contains);
        }

        public bool ShouldRedirect(string url)
        {
            // The lambda returns url.Contains(S), and Array.Exists stops at the first match.
            return Array.Exists(RedirectURLs, S =>
            {
                if (url.Contains(S))
                { return true; }
                else { return false; }
            });
        }

        /// <summary>
        /// The production-site and signed-in close identifiers lead to HomePage and are checked
        /// first; the guest close and guest payment identifiers lead to the unauthenticated payment
        /// page; any other URL does nothing. Because the method is async void, callers cannot await
        /// the navigation or catch its exceptions.
        /// </summary>
        public async void ManageNavigation(string url)
        {
            if (url.Contains(ProductionSiteRedirectIdentifier) ||
                url.Contains(AuthUserCloseButtonRedirectIdentifier))
            {
                await this.navigationService.NavigateToAsync("HomePage");
            }
            else
            if (url.Contains(GuestCloseButtonRedirectIdentifier) ||
                url.Contains(MakeGuestPaymentRedirectIdentifier))
            {
                await this.navigationService.NavigateToAsync("MakePaymentUnauthenticatedPage");
            }
        }

    }
}
