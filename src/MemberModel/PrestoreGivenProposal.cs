/*
 * Plain data holder for one PrestoreGivenProposal row on a card: the Prestore and Given amounts,
 * remark and creator.
 */
using System;

namespace Member.MemberModel
{
    public class PrestoreGivenProposal
    {
        public int ID { get; set; }
        public string CardNo { get; set; }
        public decimal Prestore { get; set; }
        public decimal Given { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
    }
}
