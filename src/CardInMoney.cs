/*
 * Business-layer front for card deposit records. Every data method hands its arguments to one
 * Member.MemberDAL.CardInMoney instance and returns that object's result unchanged, so this class
 * adds no checks of its own. The only local logic is SetMessage, which fills an SMS template for a
 * deposit. It draws on the deposit model, the proposal name and total-gift strings from the
 * caller, and the card's stored balance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.MemberModel;

namespace Member.MemberBLL
{
    /// <summary>
    /// CardInMoney 的摘要说明。
    /// </summary>
    public class CardInMoney
    {
        /// <summary>
        /// Created with each BLL object and shared by all its methods; nothing here replaces or
        /// disposes it.
        /// </summary>
        private readonly Member.MemberDAL.CardInMoney dal = new Member.MemberDAL.CardInMoney();
        public CardInMoney()
        {
        }

        /// <summary>
        /// 存　款
        /// </summary>
        public int Add(Member.MemberModel.CardInMoney model)
        {
            // Returns the DAL's int result as is. Add and AddJS take the same model type and
            // differ only in which DAL method they reach.
            return dal.Add(model);
        }

        /// <summary>
        /// 存　款
        /// </summary>
        public int AddJS(Member.MemberModel.CardInMoney model)
        {
            return dal.AddJS(model);
        }

        /// <summary>
        /// 修改信息
        /// </summary>

        public void Update(Member.MemberModel.CardInMoney model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 取消整个单据其实就是假删
        /// </summary>
        public DataTable Delete(int ID)
        {
            // Hands the DAL's DataTable straight back to the caller without reading it.
            return dal.Delete(ID);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardInMoney GetModel(int ID)
        {
            return dal.GetModel(ID);
        }
        /// <summary>
        /// 获取列表信息
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        /// <summary>
        /// 获取列表信息
        /// </summary>
        public DataSet GetAllList()
        {
            // Goes through GetList instead of the DAL, so the full list and a filtered list share
            // one query path.
            return GetList("");
        }

        /// <summary>
        /// 设置短信内容
        /// </summary>
        public string SetMessage(string SmsContent, DataTable dtCardInfo, Member.MemberModel.CardInMoney cardInMoneyModel, string proposalName, string totalGiven)
        {
            //替换卡号
            if (SmsContent.IndexOf("[卡号]") >= 0)
                SmsContent = SmsContent.Replace("[卡号]", cardInMoneyModel.CardNo);
            //替换姓名
            if (SmsContent.IndexOf("[姓名]") >= 0)
                SmsContent = SmsContent.Replace("[姓名]", cardInMoneyModel.CustomerName);
            //替换卡级别
            if (SmsContent.IndexOf("[卡级别]") >= 0)
                SmsContent = SmsContent.Replace("[卡级别]", cardInMoneyModel.CardLevel);
            //替换卡类型
            if (SmsContent.IndexOf("[卡类型]") >= 0)
                SmsContent = SmsContent.Replace("[卡类型]", cardInMoneyModel.CardTypeName);
            //替换付款方式
            if (SmsContent.IndexOf("[付款方式]") >= 0)
                SmsContent = SmsContent.Replace("[付款方式]", cardInMoneyModel.InType);
            //替换预存方案
            if (SmsContent.IndexOf("[预存方案]") >= 0)
                SmsContent = SmsContent.Replace("[预存方案]", proposalName);
            //替换充值金额
            if (SmsContent.IndexOf("[充值金额]") >= 0)
                SmsContent = SmsContent.Replace("[充值金额]", cardInMoneyModel.InMoney.ToString());
            //替换本次赠送金额
            if (SmsContent.IndexOf("[本次赠送]") >= 0)
                SmsContent = SmsContent.Replace("[本次赠送]", cardInMoneyModel.Given.ToString());
            //替换共赠送金额
            if (SmsContent.IndexOf("[共赠送]") >= 0)
                SmsContent = SmsContent.Replace("[共赠送]", totalGiven);
            //替换剩余金额
            if (SmsContent.IndexOf("[剩余金额]") >= 0)
            {
                // Reached only when the template holds the balance placeholder, and then the card
                // table must have at least one row. A DBNull balance counts as 0.
                decimal balanceMoney = Convert.IsDBNull(dtCardInfo.Rows[0]["BalanceMoney"]) ? 0.00M : Convert.ToDecimal(dtCardInfo.Rows[0]["BalanceMoney"]);
                // The message shows the balance after this deposit: stored balance plus deposit
                // plus gift, e.g. 100.00 + 50 + 10 = 160.00.
                balanceMoney += (cardInMoneyModel.InMoney + cardInMoneyModel.Given);
                SmsContent = SmsContent.Replace("[剩余金额]", balanceMoney.ToString());
            }
            // Each placeholder is replaced wherever it occurs, in the fixed order above, and each
            // step works on the output of the one before. Tokens absent from the template are
            // skipped, a null model value passed to Replace removes its token, and a null template
            // throws at the first IndexOf.
            return SmsContent;
        }

        /// <summary>
        /// 作废时修改会员卡升级表（若升级类型为3，则改回4（取消升级））
        /// </summary>
        /// <remarks>（日限额，结转8模式用）
        /// </remarks>
        /// <param name="cardno">卡号</param>
        /// <param name="cardUpgradeID">会员卡升级表ID</param>
        public void CardTypeUpdateReturn(string cardno, int cardUpgradeID)
        {
            // Passes both arguments through unchanged; nothing here checks the card number or the
            // upgrade ID.
            dal.CardTypeUpdateReturn(cardno, cardUpgradeID);
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <remarks>（日限额，结转8模式用）
        /// </remarks>
        /// <param name="cardno">卡号</param>
        /// <param name="cardInMoney">预存金</param>
        /// <param name="cardInMoneyID">此处为cardInMoneyModel的ID</param>
        /// <param name="upgradeType">此处为cardInMoneyModel的InType</param>
        public void CardTypeUpdate(string cardno, decimal cardInMoney, int cardInMoneyID,string upgradeType)
        {
            // Forwards all four arguments in the same order, with no checks.
            dal.CardTypeUpdate(cardno,  cardInMoney,  cardInMoneyID,  upgradeType);
        }
    }
}
