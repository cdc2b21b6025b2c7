namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Included PersonalIdentifierType as sometimes the data model gives a number relating to the type of the identifier.
    /// In the Ipersonal identitifer they give us a PersonalIdentifierType based on these numbers.
    /// </summary>
    public enum PersonalIdentifierType
    {
        /// <summary>
        /// DOB
        /// </summary>
        ZDOB,

        /// <summary>
        /// Drivers Licence.
        /// </summary>
        // ReSharper disable once InconsistentNaming  // ReSharper disable once IdentifierTypo
        ZDRLNO,

        /// <summary>
        /// Members are in alphabetical code order with values 0 to 7. The summary says data
        /// supplies numbers for these types, so inserting or reordering shifts every later value.
        /// </summary>
        ZFRAUD,

        /// <summary>
        /// Last 4 of SSN.
        /// </summary>
        ZLAST4,

        /// <summary>
        /// Military ID
        /// </summary>
        // ReSharper disable once InconsistentNaming  // ReSharper disable once IdentifierTypo
        ZMILID,

        ZPASWD,

        /// <summary>
        /// Tax ID
        /// </summary>
        ZTAXID,

        ZUBI,

        /// <summary>
        /// An identifier whose number is a date; it is sent as MM/dd/yyyy.
        /// </summary>
        SSB_ID
    }
}
