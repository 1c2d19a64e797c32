/*
 * Plain data holder for one points adjustment on a card; Integral is a decimal, CreateDate a
 * required DateTime, and nothing checks the values.
 */
using System;

namespace Member.MemberModel
{
    public class CardIntegralAdjust
    {
        public int ID { get; set; }
        public string CardNo { get; set; }
        public decimal Integral { get; set; }
        public string AdjustType { get; set; }
        public string Reason { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreatorId { get; set; }
        public string Remark { get; set; }
        public int OID { get; set; }
    }
}
