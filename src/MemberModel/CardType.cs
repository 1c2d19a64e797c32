/*
 * Plain data holder for one card type and its threshold amounts. PeriodOfValidity is a nullable
 * int stored beside the unit string POVUnit, so a type may have no validity period;
 * DiscountYearFee is an int while YearFee is a decimal.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员卡类型
    /// </summary>
    public class CardType
    {
        public int TypeCode { get; set; }
        public string CardTypeName { get; set; }
        public string CardLevel { get; set; }
        public int? PeriodOfValidity { get; set; }
        public string POVUnit { get; set; }
        public decimal YearFee { get; set; }
        public int DiscountYearFee { get; set; }
        public decimal UpBalanceIntegral { get; set; }
        public decimal UpTotalConsume { get; set; }
        public decimal UpSumIntegral { get; set; }
        public decimal UpOnceConsume { get; set; }
        public decimal UpDeductIntegral { get; set; }
        public string Remark { get; set; }
    }
}
