/*
 * Members carry the explicit values 7, 14 and 28, not 0 to 2.
 */
namespace DALSALIN.Mobile.Models
{
    public enum ArrangementType
    {
        Weekly = 7,
        BiWeekly = 14,
        Monthy = 28
    }
}
