/*
 * Business access to member opinions. Each method creates its own data-layer MemberOpinion and
 * returns its result, so nothing is held between calls. Only the date-range query builds anything
 * here: an OpinionTime day-range filter.
 */
using System;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    ///会员意见BLL组件
    /// </summary>
    public class MemberOpinion
    {
        /// <summary>
        /// 查询会员意见
        /// </summary>
        /// <param name="operate">编辑模式，1会员意见管理，2意见建议管理，4控件绑定</param>
        /// <param name="opinionID">会员意见管理时会员ID</param>
        /// <returns></returns>
        public DataTable MemberOpinionSel(int operate, int opinionID)
        {
            Member.MemberDAL.MemberOpinion memberOpinionDAL = new Member.MemberDAL.MemberOpinion();
            return memberOpinionDAL.MemberOpinionSel(operate, opinionID);
        }

        /// <summary>
        /// 查询会员意见
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable MemberOpinionSel(DateTime beginDate, DateTime endDate)
        {
            // The column and both bounds are reduced to yyyy-MM-dd text, so the range covers whole
            // days at both ends; the inner Convert on a string literal keeps it as 10-character
            // text. A begin date after the end date matches no rows.
            string strWhere = "Convert(varchar(10),OpinionTime,120) between Convert(varchar(10),'" + beginDate.ToString("yyyy-MM-dd") + "',120) and Convert(varchar(10),'" + endDate.ToString("yyyy-MM-dd") + "',120)";
            Member.MemberDAL.MemberOpinion memberOpinionDAL = new Member.MemberDAL.MemberOpinion();
            return memberOpinionDAL.MemberOpinionSel(strWhere);
        }

        /// <summary>
        /// 添加会员意见
        /// </summary>
        /// <returns></returns>
        public string MemberOpinionInsert(Member.MemberModel.MemberOpinion memberOpinion)
        {
            Member.MemberDAL.MemberOpinion memberOpinionDAL = new Member.MemberDAL.MemberOpinion();
            // Insert returns the data layer's string, while update and delete return its int, all
            // unchanged.
            return memberOpinionDAL.MemberOpinionInsert(memberOpinion);
        }

        /// <summary>
        /// 修改会员意见
        /// </summary>
        /// <returns></returns>
        public int MemberOpinionUpdate(Member.MemberModel.MemberOpinion memberOpinion)
        {
            Member.MemberDAL.MemberOpinion memberOpinionDAL = new Member.MemberDAL.MemberOpinion();
            return memberOpinionDAL.MemberOpinionUpdate(memberOpinion);
        }

        /// <summary>
        /// 查询意见类别
        /// </summary>
        /// <returns></returns>
        public DataTable OpinionTypeSel()
        {
            Member.MemberDAL.MemberOpinion memberOpinionDAL = new Member.MemberDAL.MemberOpinion();
            return memberOpinionDAL.OpinionTypeSel();
        }

        /// <summary>
        /// 删除会员意见
        /// </summary>
        /// <param name="opinionID"></param>
        /// <returns></returns>
        public int MemberOpinionDel(string opinionID)
        {
            Member.MemberDAL.MemberOpinion memberOpinionDAL = new Member.MemberDAL.MemberOpinion();
            // The opinion ID is a string here, unlike the int taken by MemberOpinionSel.
            return memberOpinionDAL.MemberOpinionDel(opinionID);
        }
    }
}
