/*
 * Here ServiceItem is an int code, not the ServiceItem class; Overdue is nullable and may be
 * unset.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 套餐卡类型包含的服务项目
    /// </summary>
    public class CardServiceItem
    {
        public int TypeCode { get; set; }
        public int ServiceItem { get; set; }
        public int Times { get; set; }
        public DateTime? Overdue { get; set; }
    }
}
