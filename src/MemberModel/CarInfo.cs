using System;

namespace Member.MemberModel
{
    public class CarInfo
    {
        public Guid? CarID { get; set; }
        public decimal? LastCourse { get; set; }
        public DateTime? NextMaintenanceDate { get; set; }
        public decimal? NextMaintenance { get; set; }
        public DateTime? CarInsureOverdue { get; set; }
        public DateTime? AnnualDate { get; set; }
        public DateTime? Warranty { get; set; }
        public decimal? WarrantyCourse { get; set; }
    }
}
