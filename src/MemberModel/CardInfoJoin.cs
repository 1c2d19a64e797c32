/*
 * Plain data holder linking JoinCard to MainCard, with a loss flag and creator.
 */
using System;

namespace Member.MemberModel
{
    public class CardInfoJoin
    {
        public string MainCard { get; set; }
        public string JoinCard { get; set; }
        public bool IsLoss { get; set; }
        public string Creator { get; set; }
    }
}
