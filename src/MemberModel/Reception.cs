/*
 * Plain data holder for one visit by card; CurrentCourse and CarID are nullable and may be unset.
 */
using System;

namespace Member.MemberModel
{
    public class Reception
    {
        public string CardNo { get; set; }
        public string ServiceType { get; set; }
        public decimal? CurrentCourse { get; set; }
        public string SA { get; set; }
        public Guid? CarID { get; set; }
    }
}
