/*
 * Guest payment-token request built in one step: the constructor copies account number, ZIP code,
 * session id and transaction id into public fields.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
	public class PaymentGuestTokenRequest
	{
		public string AccountNumber;
		public string ZipCode;
		public string SessionId;
		public string TransactionId;

		public PaymentGuestTokenRequest(string accountNumber, string zipCode, string sessionId, string transactionId)
		{
			AccountNumber = accountNumber;
			ZipCode = zipCode;
			SessionId = sessionId;
			TransactionId = transactionId;
		}
	}
}
