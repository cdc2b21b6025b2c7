using DALSALIN.Mobile.Models;
using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile
{
    /// <summary>
    /// Interface for the calculator for payment arrangements
    /// </summary>
    public interface IPaymentArrangementCalculator
    {
        /// <summary>
        /// Gets or sets the installments.
        /// </summary>
        /// <value>
        /// The installments.
        /// </value>
        List<Installment> Installments { get; set; }

        /// <summary>
        /// Creates the arrangements.
        /// </summary>
        /// <param name="amountDue">The amount due.</param>
        /// <param name="nextBillDueDate">The next bill due date.</param>
        /// <param name="arrangementType">Type of the arrangement.</param>
        /// <returns></returns>
        ArrangementDetails CreateArrangements(double amountDue, DateTime nextBillDueDate, ArrangementType arrangementType);

        
        /// <summary>
        /// Recalculates the amount due.
        /// </summary>
        /// <param name="arrangementDetail">The arrangement detail.</param>
        /// <returns></returns>
        ArrangementDetails ReCalculateDueAmount(ArrangementDetails arrangementDetail);
    }
}
