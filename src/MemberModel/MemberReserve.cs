/*
 * Plain data holder for one member booking: a required ReserveTime, the reserved item as text, and
 * IsFinished, which defaults to false.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员预约
    /// </summary>
    public class MemberReserve
    {
        public int ReserveID { get; set; }
        public int MemberID { get; set; }
        public DateTime ReserveTime { get; set; }
        public string ReserveItem { get; set; }
        public bool IsFinished { get; set; }
        public string Remark { get; set; }
    }
}
