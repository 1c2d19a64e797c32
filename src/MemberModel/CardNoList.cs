/*
 * Plain data holder with three strings: CardNo, DecryptionCardNo and ICCardID.
 */
using System;

namespace Member.MemberModel
{
    public class CardNoList
    {
        public string CardNo { get; set; }
        public string DecryptionCardNo { get; set; }
        public string ICCardID { get; set; }
    }
}
