/*
 * Legacy account creation body: the account number, full name, email and credentials, plus one
 * security question, identified by an int, with its answer.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class CreateAccountLegacyRequest
    {
        public string AccountNumber { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int SecurityQuestion { get; set; }
        public string SecurityAnswer { get; set; }
    }
}
