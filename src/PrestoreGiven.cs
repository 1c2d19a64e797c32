using System.Data;
using Member.MemberDAL;
using Member.MemberModel;
namespace Member.MemberBLL
{
    /// <summary>
    /// PrestoreGiven
    /// </summary>
    public class PrestoreGiven
    {
        /// <summary>
        /// Each instance creates its own data-layer object. Every method below forwards its
        /// arguments to it unchanged and adds no checks.
        /// </summary>
        private readonly Member.MemberDAL.PrestoreGiven dal = new Member.MemberDAL.PrestoreGiven();
        public PrestoreGiven()
        { }
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(PrestoreGivenProposal model)
        {
            // The returned int comes straight from the data layer, and this method does not
            // interpret it.
            return dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public int Update(PrestoreGivenProposal model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(int ID)
        {

            // Deletion is by ID only. Callers can use IsUsed first to see whether a proposal is
            // already referenced by detail rows.
            return dal.Delete(ID);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public PrestoreGivenProposal GetModel(int ID)
        {

            return dal.GetModel(ID);
        }

        /// <summary>
        /// 根据查询条件获得数据列表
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
            // An empty condition string asks for the whole list without a filter.
            return dal.GetList("");
        }
        /// <summary>
        /// 根据CardNo获取申请表记录
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataTable GetProposalByCardNo(string cardNo)
        {
            return dal.GetProposalByCardNo(cardNo);
        }
        /// <summary>
        /// 查看ProposalID是否已存在于PrestoreGivenDetail表中
        /// </summary>
        /// <param name="proposalID"></param>
        /// <returns></returns>
        public bool IsUsed(int proposalID)
        {
            return dal.IsUsed(proposalID);
        }

        /// <summary>
        /// 获取可用赠送申请的列表
        /// </summary>
        /// <param name="whereString"></param>
        /// <param name="prestore"></param>
        /// <param name="given"></param>
        /// <returns></returns>
        public DataSet GetEligibleList(string whereString, string prestore, string given)
        {
            // The prestore and given amounts stay strings here. This method does not parse them
            // and does not compare them with whereString.
            return dal.GetEligibleList(whereString, prestore, given);
        }
        /// <summary>
        /// 赠送金额和积分
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="given"></param>
        /// <returns></returns>
        public int UpdateCardInfo(string cardNo, decimal given)
        {
            // The amount is passed as decimal, so no rounding happens in this layer.
            return dal.UpdateCardInfo(cardNo, given);
        }
        /// <summary>
        /// 取某个卡的赠送金额和赠送积分
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataSet GetCardPrestoreGivenInfo(string cardNo)
        {
            return dal.GetCardPrestoreGivenInfo(cardNo);
        }
        /// <summary>
        /// 获得赠送金额的比例
        /// </summary>
        /// <returns></returns>
        public string GetGivenPrincipal()
        {
            // The ratio is kept as text in both directions. This class neither parses it nor
            // checks its range.
            return dal.GetGivenPrincipal();
        }
        /// <summary>
        /// 将赠送的比率写入到数据库中
        /// </summary>
        /// <param name="givenPrincipal"></param>
        public void SetGivenPrincipal(string givenPrincipal)
        {
            dal.SetGivenPrincipal(givenPrincipal);
        }
        #endregion  BasicMethod
    }
}
