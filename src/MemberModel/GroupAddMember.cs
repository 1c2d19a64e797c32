/*
 * Plain data holder for one link row putting a MemberID into a GroupID.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员组成员
    /// </summary>
    public class GroupAddMember
    {
        public int ID { get; set; }
        public int GroupID { get; set; }
        public int MemberID { get; set; }
    }
}
