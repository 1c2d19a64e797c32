/*
 * Plain data holder for one customer vehicle, tied to its owner by MemberID; CarID is a nullable
 * Guid and may be unset, and every date field and LastCourse, NextMaintenance and WarrantyCourse
 * are nullable too.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 客户车辆
    /// </summary>
    public class CarInfo
    {
        public Guid? CarID { get; set; }
        public int MemberID { get; set; }
        public string CarNo { get; set; }
        public string CarVinNo { get; set; }
        public string InsureType { get; set; }
        public DateTime? CarTakeDate { get; set; }
        public decimal? LastCourse { get; set; }
        public DateTime? NextMaintenanceDate { get; set; }
        public decimal? NextMaintenance { get; set; }
        public DateTime? CarInsureOverdue { get; set; }
        public DateTime? AnnualDate { get; set; }
        public DateTime? Warranty { get; set; }
        public decimal? WarrantyCourse { get; set; }
    }
}
