/*
 * Pairs UpdateMailingAddressInfo with two preformatted address strings that are stored separately
 * from it.
 */
namespace DALSALIN.Mobile.Models
{
    public class FormattedMailingAddress
    {
        public FormattedMailingAddress()
        {
        }

        public UpdateMailingAddressInfo MailingAddressInfo { get; set; }

        public string FormattedmailingAddress { get; set; }

        public string FormattedEnteredmailingAddress { get; set; }


    }
}
