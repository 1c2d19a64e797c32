using System;

namespace Member.MemberModel
{
    public class CardInMoney
    {
        public string CardNo { get; set; }
        public string CustomerName { get; set; }
        public string CardLevel { get; set; }
        public string CardTypeName { get; set; }
        public string InType { get; set; }
        public decimal InMoney { get; set; }
        public decimal Given { get; set; }
    }
}
