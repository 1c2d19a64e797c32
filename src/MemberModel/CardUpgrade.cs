/*
 * Plain data holder for one card level change: old and new level strings, UpgradeType, the
 * IsUpgrade flag, reason, remark, creator and a required CreateDate.
 */
using System;

namespace Member.MemberModel
{
    public class CardUpgrade
    {
        public int ID { get; set; }
        public string CardNo { get; set; }
        public string CustomerName { get; set; }
        public string OldLevel { get; set; }
        public string NewLevel { get; set; }
        public string UpgradeType { get; set; }
        public bool IsUpgrade { get; set; }
        public string Reason { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
