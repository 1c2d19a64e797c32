/*
 * Passes card-upgrade records between callers and Member.MemberDAL.CardUpgrade. Each method
 * forwards its arguments to one shared data-access instance and returns that object's result
 * unchanged, adding no checks of its own.
 */
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
namespace Member.MemberBLL
{
    /// <summary>
    /// CardUpgrade
    /// </summary>
    public class CardUpgrade
    {
        /// <summary>
        /// Created along with the object, so all calls on one instance share this data-access
        /// object.
        /// </summary>
        private readonly Member.MemberDAL.CardUpgrade dal = new Member.MemberDAL.CardUpgrade();
        public CardUpgrade()
        { }
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Member.MemberModel.CardUpgrade model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.CardUpgrade model)
        {
            dal.Update(model);
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int ID)
        {

            dal.Delete(ID);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardUpgrade GetModel(int ID)
        {

            return dal.GetModel(ID);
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
            // Uses an empty filter, which GetList forwards to the data layer as it is.
            return GetList("");
        }
        #endregion  BasicMethod
    }
}
