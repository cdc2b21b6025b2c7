/*
 * Balance payload: a dunning level, past-due, amount-due and current balance as doubles, and a
 * printed value as text.
 */
namespace DALSALIN.Mobile.Services.DTO.Response
{
	public class BalanceDueResponse
	{ 
    public int dunningLevel { get; set; }
    public double pastDue { get; set; }
    public double amountDue { get; set; }
    public double currentBalance { get; set; }
    public string printed { get; set; }
  }
}
