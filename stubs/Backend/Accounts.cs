// Stands in for the utility's servers (micro API account/... and customer/profile): a signed-in customer's
// profile and contract accounts, answered from Store.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static class AccountApi
    {
        public static void Map(WebApplication app)
        {
            // CustomerService.GetProfileInfoAsync / GetCustomerNameAsync: the app's ProfileInfoMicro.
            app.MapGet("/micro/v1.0/customer/profile", (HttpRequest request) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                return Results.Json(new
                {
                    customer.CustomerName,
                    customer.FirstName,
                    customer.MiddleName,
                    customer.LastName,
                    customer.OrganizationName,
                    emailAddress = customer.Email,
                    mailingAddress = customer.MailingAddress ?? new Address(),
                    phones = customer.Phones,
                    primaryPhone = customer.Phones.FirstOrDefault()?.Number,
                }, Store.Json);
            });

            // AccountService.GetAcountsAsync: the app's AccountMicroResponse, oldest account first.
            app.MapGet("/micro/v1.0/account", (HttpRequest request) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                return Results.Json(new { accounts = Store.AccountsOf(customer).Select(Summary) }, Store.Json);
            });
        }

        /// <summary>One account as the account list and the account details write it (the app's AccountInfoMicro).</summary>
        public static object Summary(Account account) => new
        {
            contractAccountId = long.Parse(account.ContractAccountId),
            account.ServiceAddress,
            account.MailingAddress,
            account.StartDate,
            account.StopDate,
            account.Status,
            amountDue = account.Balance,
            pastDueAmount = BillingApi.PastDue(account),
            dueDate = BillingApi.DueDate(account)?.ToString("yyyy-MM-dd") ?? string.Empty,
            bankruptcy = account.Bankruptcy,
            ebill = account.Ebill,
            billConsolidator = account.Ebill ? "DALSALIN Email" : string.Empty,
            isAutoPayEnabled = account.AutoPay,
            feeIndicator = false,
        };
    }
}
