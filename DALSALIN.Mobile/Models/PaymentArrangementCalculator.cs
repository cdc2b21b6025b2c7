using DALSALIN.Mobile.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using DALSALIN.Mobile.Validations;
using static DALSALIN.Mobile.Resx.AppResources;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Class to handle installments calculator
    /// </summary>
    public class PaymentArrangementCalculator : IPaymentArrangementCalculator
    {
        const int SubsctractOneDay = -1;
        /// <summary>
        /// The first installment falls 6 days after now. CalculateNumerOfInstallments counts from 5
        /// days after now (AddFiveDays - 1) to compensate.
        /// </summary>
        const int AddFiveDays = 6;
        public const int Zero = 0;
        /// <summary>
        /// The baseline schedule from the last create or recalculation. ReCalculateDueAmount
        /// compares edits against it, so CreateArrangements must run first; with an empty baseline,
        /// the input comes back unchanged and becomes the new baseline.
        /// </summary>
        public List<Installment> Installments { get; set; }


        public PaymentArrangementCalculator()
        {
            Installments = new List<Installment>();
        }

        /// <summary>
        /// To calcualte Installments for and arrangement.
        /// </summary>
        /// <param name="amountDue">Required amount.</param>
        /// <param name="nextBillDueDate">Last Installment Date.</param>
        /// <returns>Arrangement Details.</returns>
        public ArrangementDetails CreateArrangements(double amountDue, DateTime nextBillDueDate, ArrangementType arrangementType)
        {
            return CreateArrangement(amountDue, nextBillDueDate, arrangementType);
        }

        /// <summary>
        /// To Validate the sum of amount changed for selected installment and recalculate all 
        /// the remaining installments to total due amount.
        /// </summary>
        /// <param name="arrangementDetail">Modified ArrangementDetails.</param>
        /// <returns>New recalculated arrangement details.</returns>
        public ArrangementDetails ReCalculateDueAmount(ArrangementDetails arrangementDetail)
        {
            int counter = 0;
            List<double> amounts = new List<double>();

            double leftOverDueAmount = 0;

            // The total kept constant is the sum of the baseline schedule, not an external
            // balance.
            double dueAmountToBeAdjust = Math.Round(Installments.Sum(x => x.AmountDue), 2);

            // Getting total number of installments
            int totalInstallments = Installments.Count;
            // Only the first installment that differs from the baseline counts as the edit, and
            // later differences are overwritten by the redistribution. arrangementDetail must have
            // at least as many installments as the baseline. If nothing differs, counter ends at
            // Installments.Count.
            foreach (var item in Installments)
            {
                // When AmountDue has been modified
                if (item.AmountDue != arrangementDetail.Installments[counter].AmountDue)
                {
                    // To get aggregated sum of AmountDue of modified installment and installments before it
                    double totalAmounDue = Math.Round(arrangementDetail.Installments.Take(counter + 1).Sum(inst => inst.AmountDue), 2);

                    // To left over due amount to be distribute 
                    leftOverDueAmount = Math.Round((dueAmountToBeAdjust - totalAmounDue), 2);

                    // To Check business rules for first installment AmountDue
                    CheckForFirstInstallmentRules(arrangementDetail, counter);

                    // If the sum of amount changed for selected installment is exceeding AmountDue required Exception
                    if (dueAmountToBeAdjust < totalAmounDue)
                    {
                        // The order matters: the first-installment rules run before this check, so
                        // an over-total first installment fails there first.
                        throw new SumOfInstallmentsMoreThanAmountDueException(TotalofAllCannotExceedText);
                    }

                    // Getting left over installments
                    int totalInstallmentsToBeAdjusted = (totalInstallments - (counter + 1));

                    // Devide leftover certaintity distribute the leftover amount
                    amounts = DivideAmountEqually(leftOverDueAmount, totalInstallmentsToBeAdjusted);

                    // DivideAmountEqually returns the largest amount first. Sorting ascending puts
                    // the larger cent-rounded amounts on the later installments.
                    amounts.Sort();

                    // Breaking as remaining amount has been calculated
                    break;
                }

                counter++;
            }

            //  Update all other installments with new calculated amount
            UpdateCalculatedAmountDueForEachSubsequentInstallmentEvenly(arrangementDetail, counter, amounts, leftOverDueAmount);

            // Storing new installments to local object
            Installments.Clear();

            // The edited schedule becomes the new baseline. The list is new, but its Installment
            // objects are shared with arrangementDetail.
            Installments = new List<Installment>(arrangementDetail.Installments);

            return arrangementDetail;
        }

        /// <summary>
        /// Update AmountDue for subsequent installments  after selected installment
        /// </summary>
        /// <param name="arrangementDetail">ArrangementDetails</param>
        /// <param name="counter">selected amountdue index</param>
        /// <param name="amounts">leftover amount devidedEqually</param>
        /// <param name="leftOverDueAmount">leftover amount</param>
        private void UpdateCalculatedAmountDueForEachSubsequentInstallmentEvenly(ArrangementDetails arrangementDetail, int counter, List<double> amounts, double leftOverDueAmount)
        {
            // counter amount which should not be updated
            if (amounts.Count > 0)
            {
                // Example: baseline 50, 25, 25 with the second edited to 30 gives a leftover of
                // 20, so the third becomes 20.
                int j = 0;
                for (int i = counter + 1; i < arrangementDetail.Installments.Count; i++)
                {
                    arrangementDetail.Installments[i].AmountDue = amounts[j];
                    j++;
                }
            }
            // All installment Amount is Zero being updated
            else if (amounts.Count == 0 && counter == (Installments.Count - 1))
            {
                // Reached when the last installment was edited. Example: baseline 50, 25, 25 with
                // the last set to 20 gives a leftover of 5, so the middle one becomes 30.
                var previousInstallment = arrangementDetail.Installments[Math.Max(counter - 1, 0)];
                previousInstallment.AmountDue = Math.Round(previousInstallment.AmountDue + leftOverDueAmount, 2);
            }
        }

        /// <summary>
        /// To Check CheckForFirstInstallmentRules
        /// </summary>
        /// <param name="arrangementDetail">Arrangement Details</param>
        /// <param name="counter">Counter</param>
        private void CheckForFirstInstallmentRules(ArrangementDetails arrangementDetail, int counter)
        {
            // Applied only when the edit is on the first installment. Example: with a baseline
            // total of 200, it must be between 100 and 200.
            if (counter == 0)
            {
                // Getting 50% Amountdue 
                double halfAmount = Installments.Sum(x => x.AmountDue) / 2;

                // First Installment AmountDue can not be less than 50%
                if (arrangementDetail.Installments[0].AmountDue < halfAmount)
                {
                    throw new FirstInstallmentLessThanFiftyPercentException(PaymentIncreasingErrorText);
                }

                // First Installment AmountDue can not be more than total Amountdue
                if (arrangementDetail.Installments[0].AmountDue > Installments.Sum(x => x.AmountDue))
                {
                    throw new SumOfInstallmentsMoreThanAmountDueException(TotalofAllCannotExceedText);
                }
            }
        }

        /// <summary>
        /// To create an installment arrangement depending on the AmountDue.
        /// </summary>
        /// <param name="amountDue">Amount used to create payment arrangements</param>
        /// <param name="nextBillDueDate">Due date of etaxbill</param>
        /// <returns>The Arrangement details containing installents</returns>
        private ArrangementDetails CreateArrangement(double amountDue, DateTime nextBillDueDate, ArrangementType arrangementType)
        {
            ArrangementDetails arrangementDetails = new ArrangementDetails();

            // Half the amount due, rounded to cents, is due 6 days from now.
            Installment firstInstallment = CalculateFirstInstallment(amountDue);

            // Creating Instalment interval for each arrangement
            var numberOfInstallments = CalculateNumerOfInstallments(nextBillDueDate, arrangementType);

            // The first due date makes a round trip through a culture-formatted string, which
            // drops fractional seconds.
            var installmentDates = GeneratenInstallmentDueDates(DateTime.Parse(firstInstallment.DueDate), nextBillDueDate, numberOfInstallments, arrangementType);

            if (installmentDates.Count > 0)
            {
                // When dates were generated but stop short of the bill due date, one more
                // installment is added on that date, so the schedule ends on it.
                if (installmentDates.Last().Date != nextBillDueDate.Date)
                {
                    if (installmentDates.Last().Date < nextBillDueDate.Date)
                    {
                        installmentDates.Add(nextBillDueDate);
                        numberOfInstallments = numberOfInstallments + 1;
                    }
                }
            }

            // Not rounded here; DivideAmountEqually rounds each piece to cents.
            var installmentAmountLeftOverAmount = amountDue - firstInstallment.AmountDue;

            List<double> installmentAmounts = DivideAmountEqually(installmentAmountLeftOverAmount, numberOfInstallments);

            arrangementDetails.ArrangementType = arrangementType.ToString();

            arrangementDetails.Installments = GenerateInstallments(firstInstallment, installmentDates, installmentAmounts);

            // A single installment covers the whole amount due
            if (arrangementDetails.Installments.Count == 1)
            {
                // With no later dates there are no other amounts, so the first installment takes
                // the whole amount instead of half.
                arrangementDetails.Installments.FirstOrDefault().AmountDue = amountDue;
            }

            Installments = new List<Installment>(arrangementDetails.Installments);

            return arrangementDetails;
        }

        private List<Installment> GenerateInstallments(Installment firstInstallment, List<DateTime> installmentDates, List<double> installmentAmounts)
        {
            var installments = new List<Installment>();

            installments.Add(firstInstallment);

            for (int i = 0; i <= installmentAmounts.Count - 1; i++)
            {
                installments.Add(new Installment() { DueDate = installmentDates[i].ToString(), AmountDue = installmentAmounts[i] });
            }

            return installments;
        }

        /// <summary>
        /// Method to calculate the first installment.
        /// </summary>
        /// <param name="amountDue">Amount Due</param>
        /// <returns>Calculated AmountDue of installment.</returns>
        private Installment CalculateFirstInstallment(double amountDue)
        {
            // (Minimum amount)
            var lastInstallmentAmount = (amountDue / 2);  // (Amount Due)

            lastInstallmentAmount = Math.Round(lastInstallmentAmount, 2);

            var firstInstallmentPaymentDueDateTime = DateTime.Now.AddDays(AddFiveDays);
            return new Installment() { DueDate = firstInstallmentPaymentDueDateTime.ToString(), AmountDue = lastInstallmentAmount };
        }

        ///<summary>
        /// Method to calculate the number of installments.
        /// </summary>
        /// <param name="lastInstallmentDate">Last date to pay an installment.</param>
        /// <param name="arrangementType">Weekly/Biweekly/Monthly installment</param>
        /// <returns>Number of Installment.</returns>
        private int CalculateNumerOfInstallments(DateTime lastInstallmentDate, ArrangementType arrangementType)
        {
            // initialize installments
            int installments = 0;

            // If lastInstallmentDate is past the current time, skip creating installments.
            if (lastInstallmentDate < DateTime.Now)
            {
                // A due date already past yields zero installments, which leaves the first
                // installment as the only one.
                return installments;
            }

            // add one day tp compensate for the first installment
            installments = Convert.ToInt32((lastInstallmentDate - (DateTime.Now.AddDays(AddFiveDays - 1))).TotalDays);

            // return the number of installments - rounding away from zero.
            return (int)Math.Round((double)((double)installments / (double)(int)arrangementType), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// To generate list of Installment dates
        /// </summary>
        /// <param name="firstPaymentDate">FirstPaymentDate</param>
        /// <param name="lastInstallmentDate">Last Installment Date</param>
        /// <param name="numberOfInstallments">Total number of installments</param>
        /// <param name="arrangementType">Weekly/Biweekly/Monthly</param>
        /// <returns>List of installment dates</returns>
        private List<DateTime> GeneratenInstallmentDueDates(DateTime firstInstallmentPaymentDueDate, DateTime lastInstallmentDate, int numberOfInstallments, ArrangementType arrangementType)
        {
            List<DateTime> installments = new List<DateTime>();
            for (int i = 1; i <= numberOfInstallments; i++)
            {
                // Example: with a first date 6 days out and a spacing of 7, four dates land at 13,
                // 20, 27 and 34 days out.
                installments.Add(firstInstallmentPaymentDueDate.AddDays((int)arrangementType * i));
            }

            if (installments.Count > 0 && DateTime.Compare(lastInstallmentDate, installments.Last()) < 0)
            {
                // A last date past the bill due date is replaced by the due date itself, so no
                // installment falls after it. In the example, 34 becomes 33.
                installments.RemoveAt(installments.Count - 1);

                installments.Add(lastInstallmentDate);
            }

            return installments;
        }

        /// <summary>
        /// To calculate Amount equally for each installment
        /// </summary>
        /// <param name="amountToBeDevidedEqually">amount required to be devided equally</param>
        /// <param name="numberOfIstallments">numberOfInstallments</param>
        /// <returns>List of Installment dates</returns>
        private List<double> DivideAmountEqually(double leftOverInstallmentAmount, int numberOfIstallments)
        {
            var amounts = new List<double>();

            var amountTBD = leftOverInstallmentAmount;

            // Each step divides what is left by the number of pieces remaining, so cents lost to
            // rounding move to later pieces. Example: 10.00 over 3 gives 3.33 first, leaving 6.67
            // for the last two. Zero pieces give an empty list.
            for (int i = numberOfIstallments; i > 0; i--)
            {
                double amount = Math.Round((amountTBD / i), 2);

                amounts.Add(amount);

                amountTBD = amountTBD - amount;
            }

            amounts.Sort();
            amounts.Reverse();

            return amounts;
        }
    }
}
