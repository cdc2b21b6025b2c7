/*
 * Body for validating or creating a personal identifier for one business partner.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class PersonalIdentiferRequest
    {
        public string bpId { get; set; }
        public string identifierType { get; set; }
        public string identifierNo { get; set; }
        public string idEntryDate { get; set; }
    }
}
