/*
 * Plain data holder for one service item: a string ItemCode like ComboService.ItemCode, name,
 * type, ItemPrice and VIPPrice, unit and remark.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 服务项目
    /// </summary>
    public class ServiceItem
    {
        public int ID { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemType { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal VIPPrice { get; set; }
        public string Unit { get; set; }
        public string Remark { get; set; }
    }
}
