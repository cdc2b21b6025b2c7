/*
 * Wraps a single StatementDetail returned by the service.
 */
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class StatementDetailResponse
    {
        public StatementDetail statementDetail { get; set; }
    }
}
