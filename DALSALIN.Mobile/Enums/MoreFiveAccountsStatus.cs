namespace DALSALIN.Mobile.Enums
{
    //Need to know they have <=5 so as to perform insert in alterable "Account Nicknames" on mobile
    /// <summary>
    /// Status to advise the consuming module whether the user has linked more than 5 accounts
    /// </summary>
    public enum MoreFiveAccountsStatus
    {
        /// <summary>
        /// Unknown is last (value 2), so default(MoreFiveAccountsStatus) is MoreThanFive, not
        /// Unknown.
        /// </summary>
        MoreThanFive,
        LessThanOrEqualToFive,
        Unknown
    }
}
