/*
 * One installment: a due date as text and a payment amount.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
	public class InstallmentRequest
	{
		public string DueDate { get; set; }
		public double Payment { get; set; }
	}
}
