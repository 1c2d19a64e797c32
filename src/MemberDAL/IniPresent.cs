/*
 * Manages card-opening gifts: gift money with a running balance, department sign-off columns, an
 * approval status, and consume-item rules stored in IniPresentUseType. Add and Update share one
 * parameter builder, and both listings share ListSql, which adds the member name and card type
 * name. The methods that change a gift's signatures, status or existence report through Result,
 * which turns the affected row count into a message string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:开卡赠送
    /// </summary>
    public class IniPresent
    {
        /// <summary>
        /// Left joins keep gifts whose member or card type is missing, leaving the names null.
        /// Callers append where and order by clauses that use the aliases A, M and T.
        /// </summary>
        private const string ListSql = "select A.*,M.FirstName+M.LastName as MemberName,T.CardTypeName from IniPresent A left join Member M on A.MemberID=M.MemberID left join CardType T on A.CardTypeCode=T.TypeCode";

        /// <summary>
        /// 增加一条开卡赠送（赠送金余额即赠送金），返回新记录
        /// </summary>
        public DataSet Add(Member.MemberModel.IniPresent model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into IniPresent(MemberID,CardNo,CardTypeCode,IntroCardNo,GivenMoney,BalanceGivenMoney,PresentContent,Remark,Operator,OID)");
            // @GivenMoney fills both GivenMoney and BalanceGivenMoney, so a new gift starts with
            // its full balance.
            strSql.AppendLine("values(@MemberID,@CardNo,@CardTypeCode,@IntroCardNo,@GivenMoney,@GivenMoney,@PresentContent,@Remark,@Operator,@OID)");
            // SCOPE_IDENTITY reads the id from this insert, and the select returns the new row as
            // the DataSet.
            strSql.AppendLine("select * from IniPresent where ID=SCOPE_IDENTITY()");
            return DbHelper.Query(strSql.ToString(), Parameters(model));
        }

        /// <summary>
        /// 更新一条开卡赠送，赠送金的增减计入余额
        /// </summary>
        public bool Update(Member.MemberModel.IniPresent model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update IniPresent set MemberID=@MemberID,CardNo=@CardNo,CardTypeCode=@CardTypeCode,IntroCardNo=@IntroCardNo,");
            // In a SQL Server update every right-hand side reads the old row, so GivenMoney there
            // is the old amount. For example, an old amount of 100 with a balance of 40 and a new
            // amount of 150 gives a balance of 90. Operator and OID are left unchanged.
            strSql.AppendLine("BalanceGivenMoney=BalanceGivenMoney+@GivenMoney-GivenMoney,GivenMoney=@GivenMoney,PresentContent=@PresentContent,Remark=@Remark");
            strSql.AppendLine("where ID=@ID");
            return DbHelper.ExecuteSql(strSql.ToString(), Parameters(model)) > 0;
        }

        private static SqlParameter[] Parameters(Member.MemberModel.IniPresent model)
        {
            // Shared by Add and Update. Add ignores @ID, and Update ignores @Operator and @OID.
            SqlParameter[] parameters = {
                new SqlParameter("@ID", model.ID),
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@CardTypeCode", model.CardTypeCode),
                new SqlParameter("@IntroCardNo", model.IntroCardNo),
                new SqlParameter("@GivenMoney", model.GivenMoney),
                new SqlParameter("@PresentContent", model.PresentContent),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Operator", CommonFunction.UserID),
                new SqlParameter("@OID", CommonFunction.OrgID) };
            return parameters;
        }

        /// <summary>
        /// 部门签字（columnName 为部门签字列）
        /// </summary>
        public string AddAutograph(string id, string columnName, string autograph)
        {
            // The column name is placed into the SQL text inside brackets, since a column cannot
            // be a parameter. The id and the signature are passed as parameters.
            return Result(DbHelper.ExecuteSql("update IniPresent set [" + columnName + "]=@Autograph where ID=@ID",
                new SqlParameter("@Autograph", autograph), new SqlParameter("@ID", id)));
        }

        /// <summary>
        /// 撤销部门签字
        /// </summary>
        public string CancelAutograph(string id, string columnName)
        {
            // Clears the signature by setting the same column to null.
            return Result(DbHelper.ExecuteSql("update IniPresent set [" + columnName + "]=null where ID=@ID", new SqlParameter("@ID", id)));
        }

        /// <summary>
        /// 审批：设置审批状态
        /// </summary>
        public string ExamineAndApprove(string id, string status)
        {
            return Result(DbHelper.ExecuteSql("update IniPresent set Status=@Status where ID=@ID", new SqlParameter("@Status", status), new SqlParameter("@ID", id)));
        }

        /// <summary>
        /// 删除一条开卡赠送及其消费赠送组合
        /// </summary>
        public string DelIniPresent(string id)
        {
            // The gift's consume-item rows are removed first, then the gift itself, in one batch.
            return Result(DbHelper.ExecuteSql("delete from IniPresentUseType where IniPresent=@ID; delete from IniPresent where ID=@ID", new SqlParameter("@ID", id)));
        }

        private static string Result(int rows)
        {
            // Any affected row maps to the success text, and zero rows map to the record-not-found
            // text.
            return rows > 0 ? "成功" : "记录不存在";
        }

        /// <summary>
        /// 各部门是否需要审批的设置
        /// </summary>
        public DataTable GetExamineAndApproveRequire(string strSql)
        {
            // Runs the caller's statement and returns its first table.
            return DbHelper.Query(strSql).Tables[0];
        }

        /// <summary>
        /// 写入消费赠送组合（IniPresent 列为开卡赠送编号或 Default），同一组合的同一消费项目先删后写
        /// </summary>
        public void AddConsumeItem(DataTable consumeItem)
        {
            StringBuilder strSql = new StringBuilder();
            // The delete runs before the insert for the same gift and item, so writing a row again
            // replaces its use types instead of adding a second row.
            strSql.AppendLine("delete from IniPresentUseType where IniPresent=@IniPresent and ConsumeItem=@ConsumeItem");
            strSql.AppendLine("insert into IniPresentUseType(IniPresent,ConsumeItem,UseType1,UseType2) values(@IniPresent,@ConsumeItem,@UseType1,@UseType2)");
            // The batch text is built once. Each row must supply IniPresent, ConsumeItem, UseType1
            // and UseType2 columns.
            foreach (DataRow dr in consumeItem.Rows)
            {
                DbHelper.ExecuteSql(strSql.ToString(), new SqlParameter("@IniPresent", dr["IniPresent"]), new SqlParameter("@ConsumeItem", dr["ConsumeItem"]),
                    new SqlParameter("@UseType1", dr["UseType1"]), new SqlParameter("@UseType2", dr["UseType2"]));
            }
        }

        /// <summary>
        /// 会员的开卡赠送金及其余额
        /// </summary>
        public DataTable GetIniGinvenMonye(int memberID)
        {
            // Returns one row per gift of the member, with the original and remaining gift money.
            return DbHelper.Query("select ID,CardNo,GivenMoney,BalanceGivenMoney from IniPresent where MemberID=@MemberID", new SqlParameter("@MemberID", memberID)).Tables[0];
        }

        /// <summary>
        /// 会员的开卡赠送列表
        /// </summary>
        public DataSet GetIniPresentList(int memberID)
        {
            return DbHelper.Query(ListSql + " where A.MemberID=@MemberID order by A.ID desc", new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 开卡赠送列表
        /// </summary>
        public DataSet GetIniPresentList(string whereString)
        {
            // whereString is appended raw and must not be null. The newest gifts come first.
            return DbHelper.Query(ListSql + (whereString.Trim() != string.Empty ? " where " + whereString : string.Empty) + " order by A.ID desc");
        }

        /// <summary>
        /// 读取开卡赠送的介绍人（原会员）卡号
        /// </summary>
        public string SelectIntroCardNo(string cOlID)
        {
            // Convert.ToString gives an empty string when no gift has this ID or its card number
            // is null.
            return Convert.ToString(DbHelper.ExecuteScalar("select IntroCardNo from IniPresent where ID=@ID", new SqlParameter("@ID", cOlID)));
        }
    }
}
