/*
 * Declares a single operation that accepts cookies for a given Uri.
 */
using System;

namespace DALSALIN.Mobile.Interfaces
{
    public interface ICookieHelper
    {
        void AcceptCookies(Uri uri);
    }
}
