/*
 * An Exception whose sole constructor passes a message through unchanged.
 */
using System;

namespace DALSALIN.Mobile.Exceptions
{
    public class ExceptionBase : Exception
    {
        public ExceptionBase(string message) : base(message)
        {
        }
    }
}
