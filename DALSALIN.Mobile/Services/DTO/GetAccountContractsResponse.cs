/*
 * Wraps a single list of ContractItem entries as one payload.
 */
using System.Collections.Generic;
namespace DALSALIN.Mobile.Services.DTO
{
	public class GetAccountContractsResponse
	{
		public List<ContractItem> contractItems { get; set; }
	}
}
