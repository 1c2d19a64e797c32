/*
 * Deletes one insurance record by id through Member.MemberDAL.NickInsurance and returns that
 * layer's string result.
 */
using Member.MemberDAL;
using Member.MemberModel;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 业务逻辑类NickInsuranceBLL 的摘要说明。
    /// </summary>
    public class NickInsurance
    {
        private Member.MemberDAL.NickInsurance NickInsuranceDAL = new Member.MemberDAL.NickInsurance();
        public NickInsurance()
        { }
        #region  成员方法

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public string DelNickInsurance(string id)
        {
            // The id is passed on without being checked or parsed.
            return NickInsuranceDAL.Delete(id);
        }
        #endregion  成员方法
    }
}
