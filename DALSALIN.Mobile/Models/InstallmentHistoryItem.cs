/*
 * Records one payment arrangement event: when it happened, which arrangement it belongs to, and
 * the action text.
 */
using System;

namespace DALSALIN.Mobile.Models
{
    public class InstallmentHistoryItem
    {
        #region Private fields

        private DateTime eventTime;


        private int paymentArrangementId;


        private string action;
        #endregion Private fields

        #region Public Members

        /// <summary>
        /// Non-nullable, so it reads as DateTime.MinValue when never set.
        /// </summary>
        public DateTime EventTime
        {
            get { return eventTime; }
            set { eventTime = value; }
        }

        public int PaymentArrangementId
        {
            get { return paymentArrangementId; }
            set { paymentArrangementId = value; }
        }

        public string Action
        {
            get { return action; }
            set { action = value; }
        }

        #endregion Public Members
    }
}
