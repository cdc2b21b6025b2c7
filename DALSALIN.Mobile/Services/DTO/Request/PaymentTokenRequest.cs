/*
 * Builds an authenticated payment-token request, choosing the action name from how many contract
 * accounts are given.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO.Request
{
	public class PaymentTokenRequest
	{
		public const string ProviderName = "paymentus";
		private const string Authenticatedsinglepayment = "authenticatedsinglepayment";
		private const string Authenticatedmultiplepayment = "authenticatedmultiplepayment";
		public List<string> ContractAccountIds { get; set; }
		public string ActionName;
		public string SelectedAccountId;

		public PaymentTokenRequest(List<string> contractAccountIds, string selectedAccount)
		{
			// With a null list, nothing is set and all three members stay null.
			if (contractAccountIds != null)
			{
				ContractAccountIds = contractAccountIds;
				// Example: 3 ids give the multiple-payment action, while 1 id or an empty list
				// gives the single one.
				ActionName = ContractAccountIds.Count > 1 ? Authenticatedmultiplepayment : Authenticatedsinglepayment;
				SelectedAccountId = selectedAccount;
			}
		}
	}
}
