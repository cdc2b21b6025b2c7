/*
 * A NotImplementedException that requires a message and carries no other data.
 */
using System;

namespace DALSALIN.Mobile.Exceptions
{
    public class ExtendedNotImplementedException : NotImplementedException
    {
        public ExtendedNotImplementedException(string message) : base(message)
        {
        }
    }
}
