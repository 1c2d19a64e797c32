/*
 * Forwards organization create, read, update and delete calls, statistics and work-state queries
 * to one data-layer Organization instance. Only GetAllList and GetAllWorkState supply fixed
 * arguments of their own.
 */
using System;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// Organization
    /// </summary>
    public class Organization
    {
        private readonly Member.MemberDAL.Organization dal = new Member.MemberDAL.Organization();
        public Organization()
        { }

        public bool Exists(int OrganizationID)
        {
            return dal.Exists(OrganizationID);
        }
        public int Add(Member.MemberModel.Organization model)
        {
            return dal.Add(model);
        }
        public void Update(Member.MemberModel.Organization model)
        {
            dal.Update(model);
        }
        public void Delete(int OrganizationID)
        {
            dal.Delete(OrganizationID);
        }
        public Member.MemberModel.Organization GetModel(int OrganizationID)
        {
            // GetModel uses the same int key as Exists and Delete.
            return dal.GetModel(OrganizationID);
        }
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        public DataSet GetAllList()
        {
            // Empty filter string; how it is applied is left to the data layer.
            return GetList("");
        }

        /// <summary>
        /// 获取统计数据
        /// </summary>
        public DataSet GetStatisticalData(string OID)
        {
            return dal.GetStatisticalData(OID);
        }

        /// <summary>
        /// 获取工作状态
        /// </summary>
        public DataTable GetAllWorkState(string oid)
        {
            // The data layer's first argument is fixed to String.Empty here, so only the
            // organization id varies between calls.
            return dal.GetWorkState(String.Empty, oid);
        }
    }
}
