/*
 * Stores conditions for awarding points, each holding SQL text, and runs SQL from the caller to
 * check, list or switch those conditions. Add and Update share one parameter builder, and Add
 * returns the generated ID from the same batch. CheckSqlString reports whether a statement runs,
 * returning either true or the database's error message as a single object.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:送积分条件
    /// </summary>
    public class ConditionOfGiven
    {
        private static SqlParameter[] Parameters(Member.MemberModel.ConditionOfGiven model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@ConditionType", model.ConditionType),
                new SqlParameter("@ConditionalSentence", model.ConditionalSentence),
                new SqlParameter("@Integral", model.Integral),
                new SqlParameter("@IfInvocation", model.IfInvocation),
                new SqlParameter("@Remark", model.Remark) };
            return parameters;
        }

        /// <summary>
        /// 增加一条数据，返回编号
        /// </summary>
        public int Add(Member.MemberModel.ConditionOfGiven model)
        {
            // The insert and the select of @@IDENTITY form one batch, so ExecuteScalar returns the
            // new row's ID.
            return Convert.ToInt32(DbHelper.ExecuteScalar("insert into ConditionOfGiven(ConditionType,ConditionalSentence,Integral,IfInvocation,Remark) values(@ConditionType,@ConditionalSentence,@Integral,@IfInvocation,@Remark) select @@IDENTITY",
                Parameters(model)));
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.ConditionOfGiven model)
        {
            DbHelper.ExecuteSql("update ConditionOfGiven set ConditionType=@ConditionType,ConditionalSentence=@ConditionalSentence,Integral=@Integral,IfInvocation=@IfInvocation,Remark=@Remark where ID=@ID",
                Parameters(model));
        }

        /// <summary>
        /// 删除一条数据，返回影响的行数
        /// </summary>
        public int Delete(int ID)
        {
            return DbHelper.ExecuteSql("delete from ConditionOfGiven where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.ConditionOfGiven GetModel(int ID)
        {
            return DbHelper.GetModel<Member.MemberModel.ConditionOfGiven>("select * from ConditionOfGiven where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelper.Query("select * from ConditionOfGiven" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 语法检验：条件能执行时返回 true，否则返回错误信息
        /// </summary>
        public object CheckSqlString(string strSql)
        {
            try
            {
                // The statement is actually executed, not only parsed, so checking a statement
                // that changes data also applies that change.
                DbHelper.Query(strSql);
                return true;
            }
            catch (DbException ex)
            {
                // Only a DbException becomes the returned message; any other exception reaches the
                // caller. Callers must therefore check whether the result is the boolean true or a
                // string.
                return ex.Message;
            }
        }

        /// <summary>
        /// 条件类型数据集
        /// </summary>
        public DataTable ConditionType(string strSql)
        {
            return DbHelper.Query(strSql).Tables[0];
        }

        /// <summary>
        /// 启用或停用条件，返回 @@error（"0" 为成功）
        /// </summary>
        public string Invocation(string strSql)
        {
            // The statement's first value is returned as text. A null result becomes an empty
            // string through Convert.ToString, which is not the "0" that marks success.
            return Convert.ToString(DbHelper.ExecuteScalar(strSql));
        }
    }
}
