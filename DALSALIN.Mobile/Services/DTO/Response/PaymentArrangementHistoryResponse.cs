/*
 * Holds arrangement history entries; the constructor starts an empty list, so history is non-null
 * until something reassigns it.
 */
using System.Collections.Generic;
namespace DALSALIN.Mobile.Services.DTO.Response
{
	public class PaymentArrangementHistoryResponse
	{
		public PaymentArrangementHistoryResponse()
		{
			history = new List<PaymentHistoryDetailedResponse>();
		}
		public List<PaymentHistoryDetailedResponse> history { get; set; }
	}
}
