/*
 * Plain data holder for one batch gift; ValidityDate is nullable, so a gift may have no expiry,
 * while GivenValue defaults to 0.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员批量赠送（GivenType：积分、赠送金，其它为赠品）
    /// </summary>
    public class BatchPresent
    {
        public string GivenType { get; set; }
        public decimal GivenValue { get; set; }
        public string PresentProject { get; set; }
        public DateTime? ValidityDate { get; set; }
        public string Remark { get; set; }
    }
}
