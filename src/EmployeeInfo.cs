/*
 * Forwards employee operations to Member.MemberDAL.EmployeeInfo, one call per method, and returns
 * its results unchanged. Delete and GetModel key records by EmployeeID together with OID, while
 * Exists takes EmployeeID alone.
 */
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
namespace Member.MemberBLL
{
    public class EmployeeInfo
    {
        /// <summary>
        /// One data-access instance per object, used by every method.
        /// </summary>
        private readonly Member.MemberDAL.EmployeeInfo dal = new Member.MemberDAL.EmployeeInfo();
        public EmployeeInfo()
        { }
        #region  BasicMethod
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string EmployeeID)
        {
            return dal.Exists(EmployeeID);
        }
        /// <summary>
        /// Hands the file name straight to the data layer and returns the table it builds; nothing
        /// is checked here.
        /// </summary>
        public DataTable GetImportList(string filename)
        {
            return dal.GetImportList(filename);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Member.MemberModel.EmployeeInfo model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.EmployeeInfo model)
        {
            dal.Update(model);
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(string EmployeeID,int OID)
        {
            dal.Delete(EmployeeID, OID);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.EmployeeInfo GetModel(string EmployeeID, int OID)
        {
            return dal.GetModel(EmployeeID, OID);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAllList()
        {
            // Same as GetList with an empty filter string.
            return GetList("");
        }
        #endregion  BasicMethod
    }
}
