/*
 * Plain data holder for one employee; EmployeeID is a string, and Post and WorkState are free
 * strings with no fixed set of values.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 员工
    /// </summary>
    public class EmployeeInfo
    {
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string Sex { get; set; }
        public string Mobile { get; set; }
        public string Post { get; set; }
        public string WorkState { get; set; }
        public int OID { get; set; }
    }
}
