/*
 * Web-view auth request carrying the destination, JWT, contract account id, relative path and
 * premise id, all as strings.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class WebViewAuthRequest
    {
        public string destination { get; set; }
        public string jwtToken { get; set; }
        public string ContractAccountId { get; set; }
        public string relativePath { get; set; }
        public string premiseId { get; set; }
    }
}
