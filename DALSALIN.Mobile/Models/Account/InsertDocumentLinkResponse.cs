/*
 * Holds one string, the link to an insert document.
 */
namespace DALSALIN.Mobile.Models.Account
{
    public class InsertDocumentLinkResponse
    {
        public string insertDocumentLink { get; set; }
    }
}
