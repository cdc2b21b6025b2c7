/*
 * One history entry: event time as text, an arrangement id held as a double, and an action string.
 */
namespace DALSALIN.Mobile.Services.DTO.Response
{
	public class PaymentHistoryDetailedResponse
	{
    public string eventTime { get; set; }

    public double paymentArrangementId { get; set; }

    public string action { get; set; }
  }
}
