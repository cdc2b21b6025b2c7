/*
 * Workflow kinds with explicit numbers that skip 2, so Move is 3.
 */
namespace DALSALIN.Mobile.Utilities
{
    public enum WorkflowType
    {
        Start = 0,
        Stop = 1,
        Move = 3,
        Reset = 4
    }
}
