/*
 * Business-layer front for interest types and interests. One DAL instance serves every method, and
 * each list, add, update and delete call goes to the DAL method of the same name, with its result
 * returned unchanged.
 */
using System.Data;
using System.Data.SqlClient;
using Member.MemberModel;

namespace Member.MemberBLL
{
    /// <summary>
    /// Interest 的摘要说明。
    /// </summary>
    public class Interest
    {
        private readonly Member.MemberDAL.Interest dal = new Member.MemberDAL.Interest();
        public Interest()
        {
        }

        /// <summary>
        /// The filter text reaches the DAL untouched; nothing here checks or builds it.
        /// </summary>
        public DataSet GetInterestTypeList(string strWhere)
        {
            return dal.GetInterestTypeList(strWhere);
        }

        /// <summary>
        /// 兴趣类型添加
        /// </summary>
        public int AddInterestType(Member.MemberModel.Interest model)
        {
            return dal.AddInterestType(model);
        }
        /// <summary>
        /// 兴趣类型修改
        /// </summary>
        public bool UpdateInterestType(Member.MemberModel.Interest model)
        {
            // The bool comes straight from the DAL; this class adds no meaning to true or false.
            return dal.UpdateInterestType(model);
        }
        /// <summary>
        /// 兴趣类型删除
        /// </summary>
        public bool DeleteInterestType(int id)
        {
            return dal.DeleteInterestType(id);
        }

        /// <summary>
        /// The same pass-through as the type list, for the interests themselves.
        /// </summary>
        public DataSet GetInterestList(string strWhere)
        {
            return dal.GetInterestList(strWhere);
        }
        /// <summary>
        /// 兴趣添加
        /// </summary>
        public int AddInterest(Member.MemberModel.Interest model)
        {
            return dal.AddInterest(model);
            
        }
        /// <summary>
        /// 兴趣修改
        /// </summary>
        public bool UpdateInterest(Member.MemberModel.Interest model)
        {

            return dal.UpdateInterest(model);

        }
        /// <summary>
        /// 兴趣删除
        /// </summary>
        public bool DeleteInterest(int id)
        {

            return dal.DeleteInterest(id);

        }
    }
}
