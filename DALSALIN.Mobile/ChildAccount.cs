/*
 * Declares a public class that holds no state and only has an empty parameterless constructor.
 */
namespace DALSALIN.Mobile
{
    public class ChildAccount
    {
        public ChildAccount()
        {
        }
    }
}
