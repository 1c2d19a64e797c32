/*
 * Plain data holder for one insurance policy, tied to a member by MemberID and a car by CarNo;
 * BeginDate and EndDate are nullable and may be unset.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员车辆保险
    /// </summary>
    public class MemberInsurance
    {
        public int MemberID { get; set; }
        public string CarNo { get; set; }
        public string InsureType { get; set; }
        public string InsureCompany { get; set; }
        public decimal InsureMoney { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
