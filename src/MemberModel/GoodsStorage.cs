/*
 * Plain data holder for goods stored against a card: certificate number, goods name, an int Amount
 * and remark.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 物品寄存
    /// </summary>
    public class GoodsStorage
    {
        public string CardNo { get; set; }
        public string CertificateNo { get; set; }
        public string GoodsName { get; set; }
        public int Amount { get; set; }
        public string Remark { get; set; }
    }
}
