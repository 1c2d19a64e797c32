/*
 * Plain data holder for one member activity: name, a required ActivityDate, place, content text
 * and a decimal TeachingMaterialFee.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员活动
    /// </summary>
    public class MemberActivity
    {
        public int ActivityID { get; set; }
        public string ActivityName { get; set; }
        public DateTime ActivityDate { get; set; }
        public string Place { get; set; }
        public string Content { get; set; }
        public decimal TeachingMaterialFee { get; set; }
    }
}
