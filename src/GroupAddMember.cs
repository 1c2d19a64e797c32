/*
 * Manages group membership and the not-disturb list by forwarding every call to one
 * Member.MemberDAL.GroupAddMember instance. Single rows go through the model methods, where Exists
 * and Delete are keyed by the GroupID and MemberID pair. The DataSet methods pass whole batches of
 * rows to add or remove in one call.
 */
using System.Data;
using Member.MemberModel;
using Member.Common;
 
namespace Member.MemberBLL
{
	public class GroupAddMember
	{
		private readonly Member.MemberDAL.GroupAddMember dal=new  Member.MemberDAL.GroupAddMember ();
		public GroupAddMember()
		{}
		#region  BasicMethod
        /// <summary>
        /// 获得数据表中的最大行数
        /// </summary>
        /// <returns></returns>
        public int GetMaxId()
        {
            // Returns the data layer's value unchanged; no increment or check happens here.
            return dal.GetMaxId();
        }
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int GroupID,int MemberID)
		{
			return dal.Exists(GroupID,MemberID);
		}
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Member.MemberModel.GroupAddMember model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 向表GroupAddMember增加数据
        /// </summary>
        /// <param name="ds"></param>
        public void AddDataSet(DataSet ds)
        {
            dal.AddDataSet(ds);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.GroupAddMember model)
		{
			dal.Update(model);
		}
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int GroupID,int MemberID)
		{

			
			dal.Delete(GroupID,MemberID);
		}
        /// <summary>
        /// 删除表GroupAddMeber一条数据
        /// </summary>
        public void DeleteDataSet(DataSet ds)
        {
            dal.DeleteDataSet(ds);
        }
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.GroupAddMember GetModel(int MemberID)
		{
			
			// Takes only MemberID, unlike Exists and Delete, which also need the group.
			return dal.GetModel(MemberID);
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
			// Calls the data layer directly with an empty filter, which gives the same result as
			// GetList("").
			return dal.GetList("");
		}
		#endregion  BasicMethod
        #region  拒访时长操作
        /// <summary>
        /// 向NotDisturb增加一条数据
        /// </summary>
        public void AddNotDisturbMember(DataSet ds)
        {
            // The not-disturb methods hand whole DataSets to the data layer, so the caller decides
            // which rows are added or removed before the call.
            dal.AddNotDisturbMember(ds);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetNotDisturbList(string strWhere)
        {
            return dal.GetNotDisturbList(strWhere);
        }
        /// <summary>
        ///  删除表NotDisturbMeber一条数据
        /// </summary>
        public void DeleteNotDisturb(DataSet ds)
        {
            dal.DeleteNotDisturb(ds);
        }
        #endregion
    }
}
