/*
 * Plain data holder for one store: int OrganizationID, and name, address and telephone as strings.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 门店
    /// </summary>
    public class Organization
    {
        public int OrganizationID { get; set; }
        public string OrganizationName { get; set; }
        public string Address { get; set; }
        public string Telephone { get; set; }
    }
}
