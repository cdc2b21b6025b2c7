namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum for the 5 icons on navigation bar
    /// </summary>
    public enum NavigationBarIconType
    {
        Home,
        MyBill,
        Outage,
        MyAccount,
        CreateAccount,
        /// <summary>
        /// None has value 5, after the icons, so the default value is Home.
        /// </summary>
        None
    }
}
