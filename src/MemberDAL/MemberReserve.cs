/*
 * Handles member reservations: registration, change, deletion and lookup in MemberReserve, plus
 * card-based checks that join through CardInfo to find the card's member. The CardReserve fragment
 * is shared by the card queries and limits them to unfinished reservations, each query adding its
 * own condition after it. Inserts and updates share one parameter builder, and RemindReserve logs
 * a reminder in RemindRegister.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:会员预约
    /// </summary>
    public class MemberReserve
    {
        private const string CardReserve = " from MemberReserve A inner join CardInfo B on A.MemberID=B.MemberID where B.CardNo=@CardNo and A.IsFinished=0";

        /// <summary>
        /// 该卡会员尚未处理的预约，预约时间离现在最近的三条
        /// </summary>
        public DataSet GetMemberReserve(string cardno)
        {
            // Sorting by absolute minutes from now ranks past and future times together, e.g. a
            // reservation 10 minutes ago comes before one 30 minutes ahead.
            return DbHelper.Query("select top 3 A.*" + CardReserve + " and A.ReserviceState=0 order by abs(datediff(mi,A.ReserveTime,getdate()))", new SqlParameter("@CardNo", cardno));
        }

        /// <summary>
        /// 该卡会员是否有尚未处理的预约
        /// </summary>
        public bool IsMemberReserve(string cardNo)
        {
            // Uses the same unfinished and ReserviceState 0 filter as GetMemberReserve, so it is
            // true exactly when that query returns rows.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1)" + CardReserve + " and A.ReserviceState=0", new SqlParameter("@CardNo", cardNo))) > 0;
        }

        /// <summary>
        /// 该卡会员今天是否有预约
        /// </summary>
        public bool IsReserve(string cardNo)
        {
            // datediff by day is 0 for any time on today's date; unlike the two queries above,
            // ReserviceState is not checked.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1)" + CardReserve + " and datediff(day,A.ReserveTime,getdate())=0", new SqlParameter("@CardNo", cardNo))) > 0;
        }

        /// <summary>
        /// 记下提醒时登记的预约
        /// </summary>
        public void RemindReserve(string modelName, string memberID, string actualDate, string reserveID)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@Model", modelName), new SqlParameter("@MemberID", memberID), new SqlParameter("@ActualDate", actualDate),
                new SqlParameter("@ReserveID", reserveID), new SqlParameter("@Creator", CommonFunction.UserID) };
            // Creator is the current user regardless of who made the reservation.
            DbHelper.ExecuteSql("insert into RemindRegister(Model,MemberID,ActualDate,ReserveID,Creator) values(@Model,@MemberID,@ActualDate,@ReserveID,@Creator)", parameters);
        }

        /// <summary>
        /// 删除预约，返回删除记录数
        /// </summary>
        public int ReserveDelete(int reserveID)
        {
            return DbHelper.ExecuteSql("delete from MemberReserve where ReserveID=@ReserveID", new SqlParameter("@ReserveID", reserveID));
        }

        /// <summary>
        /// 预约登记，返回预约编号
        /// </summary>
        public int ReserveInsert(Member.MemberModel.MemberReserve memberReserve)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into MemberReserve(MemberID,ReserveTime,ReserveItem,IsFinished,Remark,OID,Creator)");
            strSql.AppendLine("values(@MemberID,@ReserveTime,@ReserveItem,@IsFinished,@Remark,@OID,@Creator)");
            strSql.AppendLine("select @@IDENTITY");
            // The new ID is the @@IDENTITY selected after the insert in the same batch.
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), Parameters(memberReserve)));
        }

        /// <summary>
        /// 预约项目：服务项目
        /// </summary>
        public DataTable ReserveItem()
        {
            return DbHelper.Query("select ItemCode,ItemName from ServiceItem order by ItemCode").Tables[0];
        }

        /// <summary>
        /// 查询预约（reserveID 为 0 时为全部）
        /// </summary>
        public DataTable ReserveSel(int reserveID)
        {
            // Members are inner-joined, so reservations whose MemberID has no Member row are left
            // out; a reserveID of 0 returns all.
            return DbHelper.Query("select A.*,MemberName=M.FirstName,M.Mobile from MemberReserve A inner join Member M on A.MemberID=M.MemberID where @ReserveID=0 or A.ReserveID=@ReserveID order by A.ReserveTime",
                new SqlParameter("@ReserveID", reserveID)).Tables[0];
        }

        /// <summary>
        /// 查询未完成的预约
        /// </summary>
        public DataTable ReserveUndoSel()
        {
            // Only IsFinished is checked here, not ReserviceState.
            return DbHelper.Query("select A.*,MemberName=M.FirstName,M.Mobile from MemberReserve A inner join Member M on A.MemberID=M.MemberID where A.IsFinished=0 order by A.ReserveTime").Tables[0];
        }

        /// <summary>
        /// 修改预约，返回更新记录数
        /// </summary>
        public int ReserveUpdate(Member.MemberModel.MemberReserve memberReserve)
        {
            StringBuilder strSql = new StringBuilder();
            // OID and Creator keep the values set at registration.
            strSql.AppendLine("update MemberReserve set MemberID=@MemberID,ReserveTime=@ReserveTime,ReserveItem=@ReserveItem,IsFinished=@IsFinished,Remark=@Remark");
            strSql.AppendLine("where ReserveID=@ReserveID");
            return DbHelper.ExecuteSql(strSql.ToString(), Parameters(memberReserve));
        }

        private static SqlParameter[] Parameters(Member.MemberModel.MemberReserve model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@ReserveID", model.ReserveID), new SqlParameter("@MemberID", model.MemberID), new SqlParameter("@ReserveTime", model.ReserveTime),
                new SqlParameter("@ReserveItem", model.ReserveItem), new SqlParameter("@IsFinished", model.IsFinished), new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@OID", CommonFunction.OrgID), new SqlParameter("@Creator", CommonFunction.UserID) };
            return parameters;
        }
    }
}
