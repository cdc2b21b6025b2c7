/*
 * Groups payment response shapes: an arrangement with installments and a reason, payment and
 * statement histories, a token with a redirect URL, and preference sets.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO.Response
{
	public class PaymentArrangementResponse
	{
		private long paymentArrangementId;

		public List<InstallmentResponse> installments { get; set; }

		public long PaymentArrangementId
		{
			get => paymentArrangementId;
			set => paymentArrangementId = value;
		}

		public PaymentArrangementResponse()
		{
			// Gives each new instance an empty installment list, so callers can count or add
			// entries without a null check unless it is later set to null.
			if (installments == null)
			{
				installments = new List<InstallmentResponse>();
			}
		}

		public string ReasonCode { get; set; }

		public string Reason { get; set; }
	}

	public class PaymentHistoryResponse
	{
		public List<DALSALIN.Mobile.Models.PaymentMS> history { get; set; }
	}

	public class PaymentTokenResponse
	{
		public string RedirectURL { get; set; }
		public string SSOToken { get; set; }
	}

	public class PreferenceResponse
	{
		public List<Models.UserPreference.NotificationPreferenceSet> preferenceSets { get; set; }
	}

	public class StatementHistoryResponse
	{
		public List<DALSALIN.Mobile.Models.StatementMS> history { get; set; }
	}
}
