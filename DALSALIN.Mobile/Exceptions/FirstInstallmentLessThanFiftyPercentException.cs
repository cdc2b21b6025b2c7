/*
 * An exception carrying only a message, so catch blocks can tell it apart only by its type.
 */
using System;

namespace DALSALIN.Mobile.Exceptions
{
    public class FirstInstallmentLessThanFiftyPercentException : Exception
    {
        public FirstInstallmentLessThanFiftyPercentException(string message) : base(message)
        {
        }
    }
}
