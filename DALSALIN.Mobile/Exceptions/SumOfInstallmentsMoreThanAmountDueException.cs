/*
 * An exception holding only a message, identified solely by its type.
 */
using System;

namespace DALSALIN.Mobile.Exceptions
{
    public class SumOfInstallmentsMoreThanAmountDueException : Exception
    {
        public SumOfInstallmentsMoreThanAmountDueException(string message) : base(message)
        {
        }
    }
}
