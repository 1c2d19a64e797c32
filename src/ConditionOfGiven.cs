/*
 * Wraps the data-access ConditionOfGiven for the conditions that decide when points are given. The
 * basic methods pass straight through to the one dal instance, while CheckSqlString, ConditionType
 * and Invocation build their SQL text here and hand it to dedicated dal calls.
 */
using System;
using System.Data;
using Member.MemberDAL;
using Member.MemberModel;

namespace Member.MemberBLL
{
    /// <summary>
    /// 送积分条件商务逻辑
    /// </summary>
    public class ConditionOfGiven
    {
        /// <summary>
        /// Single data-access object shared by every method of this instance.
        /// </summary>
        private Member.MemberDAL.ConditionOfGiven dal = new Member.MemberDAL.ConditionOfGiven();

        #region  BasicMethod
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Member.MemberModel.ConditionOfGiven model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.ConditionOfGiven model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(int ID)
        {
            return dal.Delete(ID);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.ConditionOfGiven GetModel(int ID)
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
            // An empty filter asks the data layer for every row.
            return dal.GetList("");
        }

        #endregion  BasicMethod

        /// <summary>
        /// 语法检验
        /// </summary>
        public object CheckSqlString(string sqlString)
        {
            // sqlString is used as a bare where-condition and appended after a select on
            // View_RestoreGiven, so the data layer can test whether the condition runs against
            // that view.
            string strSql = "select * from View_RestoreGiven where " +sqlString.Trim();
            return dal.CheckSqlString(strSql);
        }

        /// <summary>
        /// 获取条件类型数据集
        /// </summary>
        public DataTable ConditionType()
        {
            // Distinct keeps each type and sentence pair once.
            string strSql = "select distinct ConditionType,ConditionalSentence from ConditionOfGiven";
            return dal.ConditionType(strSql);
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public string Invocation(int conditionID, int invocation)
        {
            string strSql = "update ConditionOfGiven set IfInvocation=" + invocation.ToString() + " where ID=" + conditionID.ToString();
            // The trailing select makes the batch return the update's @@error value, which is 0
            // when the update succeeded.
            strSql += ";select @@error";
            return dal.Invocation(strSql);
        }
    }
}
