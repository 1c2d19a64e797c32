/*
 * Plain data holder for what is given when a card is opened: member, card, card type code,
 * IntroCardNo, a GivenMoney amount and free-text PresentContent.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 开卡赠送
    /// </summary>
    public class IniPresent
    {
        public int ID { get; set; }
        public int MemberID { get; set; }
        public string CardNo { get; set; }
        public int CardTypeCode { get; set; }
        public string IntroCardNo { get; set; }
        public decimal GivenMoney { get; set; }
        public string PresentContent { get; set; }
        public string Remark { get; set; }
    }
}
