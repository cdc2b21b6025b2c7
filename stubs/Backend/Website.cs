// Stands in for the utility's website on the app's web views: the oPower single sign-on redirect (a plain usage
// page that shows what the app posted) and the FAQ answer pages that Sitecore FAQ questions link to.
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static class WebsiteApi
    {
        public static void Map(WebApplication app)
        {
            // PowerUsagePage: oPowerPageTemplate's form (jwtToken, ContractAccountId) posted when the page loads.
            app.MapPost("/api/DalsalinAuthentication/MobileOpowerRedirect", async (HttpRequest request) =>
            {
                var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
                var signedIn = new DefaultHttpContext();
                signedIn.Request.Headers.Authorization = form?["jwtToken"].ToString();
                var customer = Auth.Customer(signedIn.Request);
                if (customer == null) return Page(401, "Energy usage", "Your session has expired. Please sign in again.");
                var ca = form["ContractAccountId"].ToString();
                var account = customer.Accounts.Contains(ca) ? Store.Account(ca) : null;
                if (account == null) return Page(403, "Energy usage", "This account was not found on your profile.");
                var bills = account.Statements.OrderByDescending(s => s.StatementDate).Take(12)
                    .Select(s => $"<li>{s.StatementDate:MMMM yyyy}: ${s.Amount:0.00}</li>");
                return Page(200, "Energy usage",
                    $"<p>Signed in as {Html(customer.CustomerName)}</p><p>Account {Html(ca)}, {Html(account.ServiceAddress?.Line1)}</p><ul>{string.Concat(bills)}</ul>");
            });

            // FAQWebViewPage: the website page of a Sitecore FAQ question with a Link (the app strips header and footer).
            app.MapGet("/faq/{**topic}", (HttpRequest request) =>
            {
                var question = Store.SitecoreItems.FirstOrDefault(item => (string)item["Link"] == request.Path.Value);
                if (question == null) return Page(404, "Help Center", "This page was not found.");
                return Page(200, (string)question["QuestionTitle"], $"<p>{Html((string)question["Answer"])}</p>");
            });
        }

        public static string Html(string text) => WebUtility.HtmlEncode(text);

        /// <summary>A page of the website stand-ins: the title and the given body, between a header and footer.</summary>
        public static IResult Page(int status, string title, string body) => Results.Content(
            $"<!DOCTYPE html><html><head><title>{Html(title)}</title></head><body><header>Utility</header><main><h1>{Html(title)}</h1>{body}</main><footer>Utility</footer></body></html>",
            "text/html", statusCode: status);
    }
}
