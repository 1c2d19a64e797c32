/*
 * Plain data holder joining a Combo by its string ComboID to a service ItemCode.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 套餐包含的服务项目及次数
    /// </summary>
    public class ComboService
    {
        public string ComboID { get; set; }
        public string ItemCode { get; set; }
        public int Times { get; set; }
    }
}
