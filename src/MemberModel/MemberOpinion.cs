/*
 * Plain data holder for one member opinion; OpinionTime is nullable, so a record can exist without
 * a time, and Creator is free text.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员意见
    /// </summary>
    public class MemberOpinion
    {
        public int OpinionID { get; set; }
        public int MemberID { get; set; }
        public string OpinionType { get; set; }
        public string Opinion { get; set; }
        public DateTime? OpinionTime { get; set; }
        public string Creator { get; set; }
        public int OID { get; set; }
    }
}
