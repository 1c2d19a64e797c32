/*
 * Plain data holder for one card top-up row: card and customer names, the InMoney and Given
 * amounts, and ProposalID, a nullable int that may stay unset.
 */
using System;

namespace Member.MemberModel
{
    public class CardInMoney
    {
        public int ID { get; set; }
        public string CardNo { get; set; }
        public string CustomerName { get; set; }
        public string CardLevel { get; set; }
        public string CardTypeName { get; set; }
        public string InType { get; set; }
        public decimal InMoney { get; set; }
        public decimal Given { get; set; }
        public int? ProposalID { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
    }
}
