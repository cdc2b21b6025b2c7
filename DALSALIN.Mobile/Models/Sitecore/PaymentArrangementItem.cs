using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Sitecore content for the payment arrangement schedule choices.
    /// </summary>
    public class PaymentArrangementItem : SiteCoreBaseItem
    {
        public List<PaymentArrangementSelection> PaymentArrangementSelections { get; set; }
    }
}
