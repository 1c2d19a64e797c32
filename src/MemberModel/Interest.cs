/*
 * Plain data holder for one interest; Name and Remark are strings and TypeID is an int code.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 兴趣类型与兴趣（兴趣类型不用 TypeID）
    /// </summary>
    public class Interest
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
    }
}
