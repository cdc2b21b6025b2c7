/*
 * Body that CustomerService.CreateCustomerInteractionAsync posts. Each of the two interaction
 * categories is sent twice, as a name and as its GUID. The account, business agreement, premise,
 * channel, status and reason ids are strings, the incoming flag is a bool and the priority is an
 * int.
 */
namespace DALSALIN.Mobile.Services
{
    public class CreateCustomerInteractionRequest
    {
        public string AccountID { get; set; }
        public string BusinessAgreementID { get; set; }
        public string ChannelID { get; set; }
        public string DateFrom { get; set; }
        public string Description { get; set; }
        public string DocumentStatusID { get; set; }
        public bool IncomingFlag { get; set; }
        public string InteractionRecordCategory1 { get; set; }
        public string InteractionRecordCategory1GUID { get; set; }
        public string InteractionRecordCategory2 { get; set; }
        public string InteractionRecordCategory2GUID { get; set; }
        public string InteractionRecordReasonID { get; set; }
        public string Note { get; set; }
        public string PremiseID { get; set; }
        public int Priority { get; set; }
    }
}
