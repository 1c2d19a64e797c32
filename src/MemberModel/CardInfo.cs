/*
 * Plain data holder for one membership card with its points, top-up, given-money and consumption
 * totals and balances. IsLoss, IsPause and IsUntread default to false; IssueDate is required,
 * while EndDate and DateOfPayment are nullable, so a card may have no end date. The properties do
 * no checking, so totals and balances hold whatever is assigned.
 */
using System;

namespace Member.MemberModel
{
    public class CardInfo
    {
        public string CardNo { get; set; }
        public int MemberID { get; set; }
        public string CustomerName { get; set; }
        public int CardTypeCode { get; set; }
        public int OID { get; set; }
        public string SaleMan { get; set; }
        public decimal IniIntegral { get; set; }
        public decimal BalanceIntegral { get; set; }
        public decimal SumIntegral { get; set; }
        public decimal SumInMoney { get; set; }
        public decimal BalanceMoney { get; set; }
        public decimal SumGiven { get; set; }
        public decimal BalanceGiven { get; set; }
        public decimal TotalConsume { get; set; }
        public int ConsumeTimes { get; set; }
        public bool IsLoss { get; set; }
        public bool IsPause { get; set; }
        public bool IsUntread { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? DateOfPayment { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
    }
}
