/*
 * Priority levels; Critical has value 0 and Low value 3.
 */
namespace DALSALIN.Mobile.Utilities.TimerActivities
{
    public enum ActivityPriority
    {
        Critical,
        High,
        Medium,
        Low
    }
}
