// Stands in for the utility's payment token service (micro API account/paymentToken/ and account/guestPaymentToken/)
// and for Paymentus, the payment service whose checkout the app opens in a web view: a token for the signed-in
// customer's accounts, or for a guest's account number and ZIP code, and a plain page at the redirect URL that shows
// what the token pays and takes no payment. Its Close link goes to the URL on which the app closes the web view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Paymentus tokens handed out, to what they pay.</summary>
        public static Dictionary<string, PaymentToken> PaymentTokens { get; } = new Dictionary<string, PaymentToken>();
    }

    /// <summary>What a Paymentus token pays: a signed-in customer's accounts (one of them selected), or a guest's one account.</summary>
    public class PaymentToken
    {
        public string BpId { get; set; }
        public List<string> Accounts { get; set; }
        public string SelectedAccount { get; set; }
        public bool Guest { get; set; }
    }

    public static class PaymentApi
    {
        /// <summary>The actions the app puts after the signed-in redirect URL (AppResources MakePayment/SetupAutoPay/ScheduledAutoPay ActionName).</summary>
        private static readonly Dictionary<string, string> Actions = new Dictionary<string, string>
        {
            ["makepayment"] = "Make a Payment",
            ["setupautopay"] = "Set Up AutoPay",
            ["scheduledautopay"] = "Scheduled AutoPay",
        };

        // Where the app closes the web view (PaymentusRedirectViewModel): back to Home, or back to the guest payment page.
        private const string SignedInClose = "4DCCBB81E632489CE052D7445D63A08F";
        private const string GuestClose = "5C41A7CC7E314493B625E2C4BD853346";

        public static void Map(WebApplication app)
        {
            // AccountService.GetPaymentTokenAsync: PaymentTokenRequest {ContractAccountIds, ActionName, SelectedAccountId}.
            // The app opens RedirectURL + action + "?authToken=" + SSOToken.
            app.MapPost("/micro/v1.0/account/paymentToken", (HttpRequest request, PaymentTokenBody body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var accounts = body?.ContractAccountIds?.Select(a => a?.Trim()).ToList();
                if (accounts == null || accounts.Count == 0 || !accounts.All(customer.Accounts.Contains) || !accounts.Contains(body.SelectedAccountId?.Trim()))
                    return Auth.Error(400, "We couldn't find that account.");
                var token = NewToken(new PaymentToken { BpId = customer.BpId, Accounts = accounts, SelectedAccount = body.SelectedAccountId.Trim() });
                return Results.Json(new { RedirectURL = $"https://{request.Host}/paymentus/sso", SSOToken = token });
            });

            // AccountService.GetGuestPaymentTokenAsync (not signed in): PaymentGuestTokenRequest {AccountNumber, ZipCode, SessionId, TransactionId}.
            // The app opens RedirectURL + "?itok=" + SSOToken.
            app.MapPost("/micro/v1.0/account/guestPaymentToken", (HttpRequest request, GuestPaymentTokenBody body) =>
            {
                if (!GuestSessionApi.IsValid(body?.SessionId, body?.TransactionId))
                    return Auth.Error(401, "Your payment session has expired. Please try again.");
                var account = Store.Account(body.AccountNumber);
                if (account == null || account.ServiceAddress?.PostalCode != body.ZipCode?.Trim())
                    return Auth.Error(400, "The account number and ZIP code you entered do not match our records.");
                var token = NewToken(new PaymentToken { Accounts = new List<string> { account.ContractAccountId }, SelectedAccount = account.ContractAccountId, Guest = true });
                return Results.Json(new { RedirectURL = $"https://{request.Host}/paymentus/guest", SSOToken = token });
            });

            // The Paymentus checkout for a signed-in customer.
            app.MapGet("/paymentus/sso/{action}", (HttpRequest request, string action, string authToken) =>
            {
                if (!Actions.TryGetValue(action, out var title)) return Page(404, "Paymentus", "This page was not found.", null);
                var paid = Paid(authToken);
                if (paid == null || paid.Guest) return Page(401, title, "Your payment session has expired. Please start again from the app.", null);
                var autoPay = action == "makepayment" ? "" : $"<p>AutoPay on account {WebsiteApi.Html(paid.SelectedAccount)}: {(Store.Account(paid.SelectedAccount).AutoPay ? "on" : "off")}</p>";
                return Page(200, title, autoPay + Balances(paid), $"https://{request.Host}/paymentus/close/{SignedInClose}");
            });

            // The Paymentus checkout for a guest.
            app.MapGet("/paymentus/guest", (HttpRequest request, string itok) =>
            {
                var paid = Paid(itok);
                if (paid == null || !paid.Guest) return Page(401, "Guest Payment", "Your payment session has expired. Please start again from the app.", null);
                return Page(200, "Guest Payment", Balances(paid), $"https://{request.Host}/paymentus/close/{GuestClose}");
            });
        }

        private static string NewToken(PaymentToken paid)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            lock (Store.PaymentTokens) Store.PaymentTokens[token] = paid;
            return token;
        }

        private static PaymentToken Paid(string token)
        {
            lock (Store.PaymentTokens) return token != null && Store.PaymentTokens.TryGetValue(token, out var paid) ? paid : null;
        }

        /// <summary>Each account the token pays with its balance and due date, the selected one first.</summary>
        private static string Balances(PaymentToken paid) => string.Concat(paid.Accounts.OrderBy(a => a != paid.SelectedAccount).Select(Store.Account).Select(account =>
            $"<p>Account {WebsiteApi.Html(account.ContractAccountId)}, {WebsiteApi.Html(account.ServiceAddress?.Line1)}: amount due ${account.Balance:0.00}, due {BillingApi.DueDate(account):MM/dd/yyyy}</p>"))
            + "<p>No payment is made on this page.</p>";

        private static IResult Page(int status, string title, string body, string close) =>
            WebsiteApi.Page(status, title, body + (close == null ? "" : $"<p><a id=\"close\" href=\"{close}\">Close</a></p>"));
    }

    /// <summary>The app's PaymentTokenRequest.</summary>
    public class PaymentTokenBody
    {
        public List<string> ContractAccountIds { get; set; }
        public string ActionName { get; set; }
        public string SelectedAccountId { get; set; }
    }

    /// <summary>The app's PaymentGuestTokenRequest.</summary>
    public class GuestPaymentTokenBody
    {
        public string AccountNumber { get; set; }
        public string ZipCode { get; set; }
        public string SessionId { get; set; }
        public string TransactionId { get; set; }
    }
}
