using System;

namespace Member.MemberModel
{
    public class TestDrive
    {
        public string CardNo { get; set; }
    }
}
