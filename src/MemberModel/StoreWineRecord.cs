/*
 * Plain data holder for one store or take record; Amount is a decimal and EndDate is nullable, so
 * it may be unset.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 存酒取酒记录（StoreType：存酒、取酒；EndDate 为存酒到期日）
    /// </summary>
    public class StoreWineRecord
    {
        public string StoreType { get; set; }
        public decimal Amount { get; set; }
        public DateTime? EndDate { get; set; }
        public string Remark { get; set; }
    }
}
