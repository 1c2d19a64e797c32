/*
 * Plain data holder for one test drive: card, member, car model, an optional DriveDate, salesman
 * and remark.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 试驾（试驾卡）
    /// </summary>
    public class TestDrive
    {
        public string CardNo { get; set; }
        public int MemberID { get; set; }
        public string CarModel { get; set; }
        public DateTime? DriveDate { get; set; }
        public string SaleMan { get; set; }
        public string Remark { get; set; }
    }
}
