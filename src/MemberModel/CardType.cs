using System;

namespace Member.MemberModel
{
    public class CardType
    {
        public int TypeCode { get; set; }
    }
}
