using System.Net;
using System.Text;
using DALSALIN.Mobile.Services.DTO.Request;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// Page text for a web view that signs the user in to the website: a form that posts the
    /// request's values to Model.destination as soon as the page loads.
    /// </summary>
    public class oPowerPageTemplate
    {
        public WebViewAuthRequest Model { get; set; }

        /// <summary>
        /// Writes the page. A value that is not set is left out of the form.
        /// </summary>
        public string GenerateString()
        {
            var html = new StringBuilder();
            html.Append("<html><body onload=\"document.forms[0].submit()\">");
            html.Append("<form method=\"post\" action=\"").Append(WebUtility.HtmlEncode(Model.destination)).Append("\">");
            AppendField(html, "jwtToken", Model.jwtToken);
            AppendField(html, "ContractAccountId", Model.ContractAccountId);
            AppendField(html, "relativePath", Model.relativePath);
            AppendField(html, "premiseId", Model.premiseId);
            html.Append("</form></body></html>");
            return html.ToString();
        }

        private static void AppendField(StringBuilder html, string name, string value)
        {
            if (value != null)
            {
                html.Append("<input type=\"hidden\" name=\"").Append(name).Append("\" value=\"").Append(WebUtility.HtmlEncode(value)).Append("\" />");
            }
        }
    }
}
