/*
 * Request body for stopping service at move-out: contract account, tenantBPId, date text,
 * letterOfCredit, installation ids and a reason.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO.Request
{
	public class MoveOutStopServiceRequest
	{
		public long contractAccountId { get; set; }

		public long tenantBPId { get; set; }

		public string moveOutDate { get; set; }

		public string letterOfCredit { get; set; }

		public List<long> installationIds { get; set; }

                public string stopReason { get; set; }
        }
}
