/*
 * Supplies the starting data for a condition-setting screen: the column catalogue of five fixed
 * views and, optionally, one member group's row. The SQL is built here and
 * Member.MemberDAL.SetCondition runs it. The initialisation methods join the column query and the
 * group query into one batch, so both come back in a single call. CheckSql reports only whether
 * the data layer returned a table for the given SQL.
 */
using System.Data;
using System.Text;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// 设置条件
    /// </summary>
    public class SetCondition
    {
        private Member.MemberDAL.SetCondition SetConditionDAL
            = new Member.MemberDAL.SetCondition();

        /// <summary>
        /// 获取条件列数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetConditionColumns()
        {          
            return SetConditionDAL.GetConditionColumns(GetConditionColumnsSql());
        }

        /// <summary>
        /// 获取条件列数据SQL
        /// </summary>
        /// <returns></returns>
        private string GetConditionColumnsSql()
        {
            // Reads View_SysColumns restricted to these five view names; a view left out of this
            // list contributes no columns.
            StringBuilder strSql = new StringBuilder();            
            strSql.AppendLine("SELECT * FROM View_SysColumns");
            strSql.AppendLine("WHERE ViewName IN('View_MemberCardInfo','View_Consume','View_ConsumeDetail','View_CarInfo','View_Interest')");
            return strSql.ToString();
        }

        /// <summary>
        /// 检查sql
        /// </summary>
        /// <param name="sql">sql</param>
        /// <returns></returns>
        public bool CheckSql(string sql)
        {          
            // The sql text is passed on unchanged. A null table means false, and any table, even
            // an empty one, means true.
            DataTable dt = SetConditionDAL.CheckSql(sql);

            if (dt == null)
                return false;
            
            return true;
        }

        /// <summary>
        /// 获取会员分组表数据
        /// </summary>
        /// <param name="groupID">分组ID</param>
        /// <returns></returns>
        public DataTable GetMemberGroup(int groupID)
        {
            return SetConditionDAL.GetMemberGroup(GetMemberGroupSql(groupID));
        }

        /// <summary>
        /// 获取会员分组表数据SQL
        /// </summary>
        /// <param name="groupID">分组ID</param>
        /// <returns></returns>
        private string GetMemberGroupSql(int groupID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT * FROM MemberGroup");
            strSql.AppendLine("WHERE GroupID=" + groupID.ToString());
            return strSql.ToString();
        }

        /// <summary>
        ///  获取条件界面初始化数据集
        /// </summary>
        /// <param name="groupID">用户组代码</param>
        /// <returns></returns>
        public DataSet GetFrmConditionIniData(int groupID)
        {
            // The column query comes first and the group query second, so the batch returns the
            // column rows as its first result and the group row as its second. Callers that read
            // results by position depend on this order.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetConditionColumnsSql());
            strSql.AppendLine(GetMemberGroupSql(groupID));
            return SetConditionDAL.GetFrmConditionIniData(strSql.ToString());
        }

        /// <summary>
        /// 获取条件界面初始化数据集
        /// </summary>
        /// <returns></returns>
        public DataSet GetFrmConditionIniData()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(GetConditionColumnsSql());
            return SetConditionDAL.GetFrmConditionIniData(strSql.ToString());
        }
    }
}
