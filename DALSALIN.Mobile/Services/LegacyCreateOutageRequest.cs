/*
 * Request body for an outage report. OutageService fills meter, usage point and the numeric
 * OutageType for signed-in reports, and address id, session, transaction and OutageTypeCode for
 * the others.
 */
namespace DALSALIN.Mobile.Services
{
    public class LegacyCreateOutageRequest
    {
        public string AddressID { get; set; }

        public string CallbackPhoneNumber { get; set; }

        public string CompleteAddress { get; set; }

        public string MeterId { get; set; }

        public int OutageType { get; set; }

        public string OutageTypeCode { get; set; }

        public string SessionId { get; set; }

        public string TransactionId { get; set; }

        public string UsagePointId { get; set; }
    }
}
