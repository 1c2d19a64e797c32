/*
 * Plain data holder for one service package; its ID is a string, unlike most int keys here.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 服务套餐
    /// </summary>
    public class Combo
    {
        public string ID { get; set; }
        public string ComboName { get; set; }
        public decimal Price { get; set; }
        public string Remark { get; set; }
    }
}
