/*
 * Reply to adding an authorized contact, carrying only an error message.
 */
namespace DALSALIN.Mobile.Services
{
    public class AuthorizedContactResponse
    {
        public string errorMessage { get; set; }
    }
}
