/*
 * Plain data holder for one level record on a card: old and new level, the Points and KeepPoints
 * amounts, an optional BeginDate and EndDate, KeepLevel_flag as a string and Flag as an int.
 */
using System;

namespace Member.MemberModel
{
    public class RecordKeepLevel
    {
        public string CardNo { get; set; }
        public string OldLevel { get; set; }
        public string NewLevel { get; set; }
        public decimal Points { get; set; }
        public decimal KeepPoints { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string KeepLevel_flag { get; set; }
        public int Flag { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
    }
}
