/*
 * Groups a statement with its account number and the bill view type used to show it.
 */
using DALSALIN.Mobile.Enums;
using System;

namespace DALSALIN.Mobile.Models
{
    public class BillInfoMapper
    {
        public BillViewType BillType { get; set; }
        public String AccountNumber { get; set; }
        public Statement BillInfo { get; set; }
    }
}
