/*
 * Reads members from View_MemberCardInfo and Member, runs a caller-named stored procedure, and
 * reads or sets the stored password string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员查询与会员密码
    /// </summary>
    public class MemberInfo
    {
        /// <summary>
        /// 会员密码（已加密），无会员或未设密码时为空
        /// </summary>
        public string GetMenberPwd(string memBerID)
        {
            // Convert.ToString turns a null or DBNull result into an empty string, so no such
            // member and no password look the same.
            return Convert.ToString(DbHelper.ExecuteScalar("select Password from Member where MemberID=@MemberID", new SqlParameter("@MemberID", memBerID)));
        }

        /// <summary>
        /// 未在该活动邀请名单中的会员
        /// </summary>
        public DataTable MemberInfoSel(int activityID)
        {
            StringBuilder strSql = new StringBuilder();
            // Selected and IsParticipate are returned as false bits so every listed member starts
            // unselected and not participating.
            strSql.AppendLine("select MemberID,[头像] as Photo,[会员姓名] as MemberName,[会员卡号] as CardNo,[手机号码] as Mobile,Selected=cast(0 as bit),[会员卡号] as LongCardNo,IsParticipate=cast(0 as bit)");
            // Members already on the given activity's list are dropped, so only new candidates are
            // offered.
            strSql.AppendLine("from View_MemberCardInfo where MemberID not in (select MemberID from ActivityList where ActivityID=@ActivityID)");
            return DbHelper.Query(strSql.ToString(), new SqlParameter("@ActivityID", activityID)).Tables[0];
        }

        /// <summary>
        /// 执行调用方指定的会员查询存储过程（参数 @Operate、@Parameter），结果表名为 strSql
        /// </summary>
        public DataTable MemberInfoSel(string procedureName, string strSql, int operate, string parameter)
        {
            SqlParameter[] parameters = { new SqlParameter("@Operate", operate), new SqlParameter("@Parameter", parameter) };
            // strSql is used as the result table's name, not as SQL text; only the first table is
            // returned.
            return DbHelper.RunProcedureDaSet(procedureName, parameters, strSql).Tables[0];
        }

        /// <summary>
        /// 修改会员密码（已加密），返回影响的行数
        /// </summary>
        public int UpdateMemberPwd(string password, string memberid)
        {
            return DbHelper.ExecuteSql("update Member set Password=@Password where MemberID=@MemberID",
                new SqlParameter("@Password", password), new SqlParameter("@MemberID", memberid));
        }
    }
}
