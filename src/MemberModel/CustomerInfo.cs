using System;

namespace Member.MemberModel
{
    public class CustomerInfo
    {
        public int MemberID { get; set; }
        public DateTime? BirthDate { get; set; }
    }
}
