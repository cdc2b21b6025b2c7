/*
 * Holds one payment arrangement, made up of a type name and its list of installments.
 */
using System.Collections.Generic;


namespace DALSALIN.Mobile.Models
{
    public class ArrangementDetails
    {
        private string _arrangementType;
        private List<Installment> _installments;

        public ArrangementDetails()
        {
            // Starts with an empty list so callers can add installments without a null check. The
            // setter can still replace it with null.
            Installments = new List<Installment>();
        }

        public string ArrangementType
        {
            get { return _arrangementType; }
            set { _arrangementType = value; }
        }

        public List<Installment> Installments
        {
            get { return _installments; }
            set { _installments = value; }
        }
    }
}
