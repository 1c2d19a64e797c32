using System;

namespace Member.MemberModel
{
    public class MemberActivity
    {
        public int ActivityID { get; set; }
    }
}
