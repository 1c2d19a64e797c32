using System;

namespace Member.MemberModel
{
    public class CardInfo
    {
        public string CustomerName { get; set; }
        public int CardTypeCode { get; set; }
        public decimal BalanceIntegral { get; set; }
        public decimal SumIntegral { get; set; }
        public decimal TotalConsume { get; set; }
    }
}
