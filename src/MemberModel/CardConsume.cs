/*
 * Plain data holder for one card consumption record, with no methods or checks: amounts, points,
 * balances, operator and store fields. Most numbers are non-nullable and default to 0 when not
 * set; only NoduleNumber, CardConsumeTemporaryID, IniGivenPart and CarID are nullable and may stay
 * unset, and IsIntegral and IsUndo default to false.
 */
using System;

namespace Member.MemberModel
{
    public class CardConsume
    {
        public string CardNo { get; set; }
        public string BillNo { get; set; }
        public bool IsIntegral { get; set; }
        public decimal Integral { get; set; }
        public decimal SumFee { get; set; }
        public decimal DiscountFee { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
        public int OrgID { get; set; }
        public string SaleMan { get; set; }
        public string PayType { get; set; }
        public decimal GivenPart { get; set; }
        public bool IsUndo { get; set; }
        public string ServiceType { get; set; }
        public decimal CurrentCourse { get; set; }
        public decimal BalanceMoney { get; set; }
        public decimal BalanceIntegral { get; set; }
        public string MaintenanceBillNo { get; set; }
        public string SourceDB { get; set; }
        public int CardTypeCode { get; set; }
        public decimal DiscountPrice { get; set; }
        public int? NoduleNumber { get; set; }
        public Guid? CardConsumeTemporaryID { get; set; }
        public decimal? IniGivenPart { get; set; }
        public Guid? CarID { get; set; }
        public decimal PointsDeductionMoney { get; set; }
        public decimal PointsDeductionIntegral { get; set; }
        public decimal Returnmoney { get; set; }
        public decimal BeforeBalanceMoney { get; set; }
    }
}
