/*
 * Plain data holder for one member's personal details, keyed by MemberID, with an int OID.
 * BirthDate and DrivingLicenseAnnualDate are nullable; every other field is a string or int with
 * no checks, and there is room for a single CarNo and CarVinNo.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员（客户）资料；CarNo 为随会员登记的车辆车牌
    /// </summary>
    public class CustomerInfo
    {
        public int MemberID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public string IDCard { get; set; }
        public string Mobile { get; set; }
        public string WorkTel { get; set; }
        public DateTime? DrivingLicenseAnnualDate { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string CarNo { get; set; }
        public string CarVinNo { get; set; }
        public string Remark { get; set; }
        public int OID { get; set; }
    }
}
