/*
 * An applied payment with its display strings.
 */
using System;

namespace DALSALIN.Mobile.Models {
    public class Payment {
        public double Amount { get; set; }
        public DateTime DateApplied { get; set; }
        public string Description { get; set; }
        public string DateAppliedString
        {
            get
            {
                // Applies the MM/dd/yyyy pattern to DateApplied, so the date always shows
                // two-digit month and day and a four-digit year.
                return DateApplied.ToString("MM/dd/yyyy");
            }
        }
        public string AmountReceivedString
        {
            get
            {
                // Shown as a credit: Amount 12.5 gives "-$12.50 CR". The 0.00 pattern rounds to
                // two places and uses the current culture's decimal separator.
                return string.Format("-${0:0.00} CR", Amount);
            }
        }
    }
}
