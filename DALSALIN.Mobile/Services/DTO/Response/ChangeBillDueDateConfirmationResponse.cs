/*
 * Result of a due-date change: a status code, a success flag and the next statement due date as
 * text.
 */
namespace DALSALIN.Mobile.Services.DTO.Response
{
	public class ChangeBillDueDateConfirmationResponse
	{
    public string statusCode { get; set; }

		public bool success { get; set; }

		public string nextStatementDueDate { get; set; }
	}
}
