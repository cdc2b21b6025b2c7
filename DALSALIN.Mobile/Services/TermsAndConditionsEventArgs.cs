/*
 * Event argument that carries a single TermsAndConditionsType value to its handlers.
 */
using DALSALIN.Mobile.Enums;
using System;

namespace DALSALIN.Mobile.Services
{
    public class TermsAndConditionsEventArgs : EventArgs
    {
        public TermsAndConditionsType TCType { get; set; }
    }
}
