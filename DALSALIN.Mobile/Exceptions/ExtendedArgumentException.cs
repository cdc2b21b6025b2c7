/*
 * An ArgumentException built from a message alone, with no parameter name set.
 */
using System;

namespace DALSALIN.Mobile.Exceptions
{
    public class ExtendedArgumentException : ArgumentException
    {
        public ExtendedArgumentException(string message) : base(message)
        {
        }
    }
}
