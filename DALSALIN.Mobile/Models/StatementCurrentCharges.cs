/*
 * One charge line; Amount is nullable, so a charge may have no value at all.
 */
namespace DALSALIN.Mobile.Models
{
    public class StatementCurrentCharges
    {
        public string ChargeType { get; set; }
        public double? Amount { get; set; }

    }
}
