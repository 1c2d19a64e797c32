/*
 * Records customer receptions, optionally credits reservation points, and queries receptions.
 * AddReception builds one T-SQL transaction and hands it to Member.MemberDAL.Reception, which
 * returns '成功' or the server's error text. The query methods build SELECT text that the same
 * data-access object runs. Caller-supplied text placed inside quoted literals passes through
 * SqlText, while CommonFunction supplies the user ID, organisation ID and session context.
 */
using System;
using System.Text;
using Member.MemberModel;
using Member.MemberDAL;
using Member.Common;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid;

namespace Member.MemberBLL
{
    public class Reception
    {
        //预约DAL
        Member.MemberDAL.Reception ReceptionDAL = new Member.MemberDAL.Reception();
        /// <summary>
        /// 添加预约
        /// </summary>
        /// <param name="ReceptionModel"></param>
        /// <param name="IsReserveIntegral"></param>
        /// <param name="ReserveIntegral"></param>
        /// <param name="ReserveID"></param>
        /// <returns></returns>
        public string AddReception(MemberModel.Reception ReceptionModel, bool IsReserveIntegral, int ReserveIntegral, int ReserveID)
        {
            // P_Reception_Add takes positional arguments: card number, service type, course or
            // Null, user ID, an empty string, organisation ID, the 1/0 points flag, SA, machine
            // name, and car ID or Null. Their order must match the procedure's parameter list.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine("BEGIN ");
            strSql.AppendLine("BEGIN TRANSACTION ");
            strSql.AppendLine("BEGIN TRY ");

            strSql.AppendLine("execute P_Reception_Add '" + SqlText(ReceptionModel.CardNo) + "','"
                + SqlText(ReceptionModel.ServiceType) + "',");
            strSql.AppendLine((ReceptionModel.CurrentCourse == null ? "Null" : ReceptionModel.CurrentCourse.ToString()) + ",");
            strSql.AppendLine("'" + CommonFunction.UserID + "','',"
                + CommonFunction.OrgID.ToString() + ",");
            if (IsReserveIntegral)
            {
                strSql.AppendLine("1,");
            }
            else
            {
                strSql.AppendLine("0,");
            }
            strSql.AppendLine("'" + SqlText(ReceptionModel.SA) + "','"
                + Environment.MachineName + "',");

            strSql.AppendLine((ReceptionModel.CarID == null ? "Null" : "'" + SqlText(ReceptionModel.CarID.ToString()) + "'") + "");
            strSql.AppendLine("");

            // With points, both the lifetime and current point totals grow by ReserveIntegral and
            // the reservation is set to state 1. Without points, only the reservation changes, to
            // state 2.
            if (IsReserveIntegral)
            {
                strSql.AppendLine("update CardInfo set SumIntegral=SumIntegral+"
                  + ReserveIntegral + ",BalanceIntegral=BalanceIntegral+"
                  + ReserveIntegral + " ");
                strSql.AppendLine("where CardNo='" + SqlText(ReceptionModel.CardNo) + "'");
                strSql.AppendLine("");
                // A zero amount still runs the point update, which adds nothing, but writes no
                // detail or adjustment rows.
                if (ReserveIntegral == 0)
                {
                }
                else
                {
                    Member.MemberDAL.CardInfo CardInfoDAL = new Member.MemberDAL.CardInfo();
                    // The current balance is read while the text is built, outside the
                    // transaction. For example, a balance of 120 plus 20 reserve points stores
                    // TotalScore 140.
                    int From_Points = CardInfoDAL.getPoints(ReceptionModel.CardNo) + ReserveIntegral;
                    strSql.AppendLine("insert into New_PointsDetail(CardNo,ItemName,CreateTime,Points,Operator,OID,PointsType,TotalScore)");
                    strSql.AppendLine("values('" + SqlText(ReceptionModel.CardNo) + "','预约积分',GetDate()," + ReserveIntegral + ",'" + CommonFunction.UserID + "',");
                    strSql.AppendLine(CommonFunction.OrgID.ToString() + ",5," + From_Points + ") ");
                    strSql.AppendLine("");

                    strSql.AppendLine("Insert into CardIntegralAdjust([ID],[CardNo],[Integral],[AdjustType],[Reason],[CreateDate],");
                    strSql.AppendLine("[CreatorId],[Remark],[OID])");
                    strSql.AppendLine("values([dbo].[fn_GetMaxNum6]('CardIntegralAdjust'," + CommonFunction.OrgID.ToString() + "),'" + SqlText(ReceptionModel.CardNo) + "',");
                    // Append without a line break keeps this text in the same VALUES list. The
                    // points value is written as a quoted string.
                    strSql.Append("'" + ReserveIntegral + "','预约积分','',GetDate(),'" + CommonFunction.UserID + "','',");
                    strSql.AppendLine(CommonFunction.OrgID.ToString() + ")");
                    strSql.AppendLine("");
                }

                strSql.AppendLine("update MemberReserve set ReserviceState=1 where ReserveID=" + ReserveID + "");

            }
            else
            {
                strSql.AppendLine("update MemberReserve set ReserviceState=2 where ReserveID=" + ReserveID + "");
            }
            // '成功' is selected only after every earlier statement has passed. On error, the CATCH
            // selects the message and then rolls back.
            strSql.AppendLine("SELECT '成功'");
            strSql.AppendLine("COMMIT ");
            strSql.AppendLine("END TRY ");
            strSql.AppendLine("BEGIN CATCH ");
            strSql.AppendLine("  SELECT ERROR_MESSAGE() ");
            strSql.AppendLine("  ROLLBACK ");
            strSql.AppendLine("END CATCH ");
            strSql.AppendLine("END");
            strSql.AppendLine("");

            return ReceptionDAL.AddReception(strSql.ToString());
        }

        /// <summary>
        /// 根据卡号查找预约表记录
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataTable GetReceptionByCardNo(string cardNo)
        {
            // Lists this card's receptions in the current organisation that have no ConsumeID, a
            // non-empty BillNo not starting with '-', and IsHandOver 0, newest first.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select CarInfo.*,BillNo,ServiceType,CurrentCourse,CreateDate,IsReserve,ID,SA,CarNo,CarVinNo,CardNo ");
            strSql.AppendLine("from Reception left join CarInfo");
            strSql.AppendLine("    on Reception.CarID=CarInfo.CarID");
            strSql.AppendLine("where OID=" + CommonFunction.OrgID.ToString() + " and CardNo='" + SqlText(cardNo)
                + "' and ConsumeID is null and Len(BillNo)>0 and left(BillNo,1)<>'-'  and IsHandOver=0  ");
            strSql.AppendLine("order by CreateDate desc");

            return ReceptionDAL.GetReceptionByCardNo(strSql);
        }

        /// <summary>
        /// 查询预约
        /// </summary>
        /// <param name="whereString"></param>
        /// <returns></returns>
        public DataTable GetReception(string whereString)
        {
            StringBuilder strSql = new StringBuilder();
            // Status is 撤单 for a BillNo starting with '-', 等待结算 when ConsumeID is null or empty,
            // and 已结算 otherwise. The '-' check is tested first.
            strSql.AppendLine("SELECT A.*,Status=(CASE WHEN LEFT(BillNo,1)='-' THEN '撤单' ELSE ");
            strSql.AppendLine("	(CASE WHEN ConsumeID IS NULL THEN '等待结算' ELSE ");
            strSql.AppendLine("	(CASE ConsumeID WHEN '' THEN '等待结算' ELSE '已结算' END) END) END)");
            strSql.AppendLine("	,D.CarNo,D.CarVinNo,C.FirstName as MemberName");
            strSql.AppendLine("FROM Reception A INNER JOIN CardInfo B");
            strSql.AppendLine("	ON A.CardNo=B.CardNo INNER JOIN Member C");
            strSql.AppendLine("	ON B.MemberID=C.MemberID LEFT JOIN CarInfo D");
            strSql.AppendLine("    ON A.CarID=D.CarID");
            // whereString goes in raw after WHERE and may refer to the aliases A to D. Pass
            // string.Empty, not null, for no filter.
            if (whereString != string.Empty)
                strSql.AppendLine("WHERE " + whereString);
            return ReceptionDAL.GetReception(strSql);
        }
        /// <summary>
        /// 查询所有预约信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetReception()
        {
            return GetReception(string.Empty);
        }
        /// <summary>
        /// 查询预约
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetReception(DateTime beginDate, DateTime endDate)
        {
            // Style 120 formats as yyyy-mm-dd hh:mi:ss and varchar(10) keeps only the date, so the
            // comparison is by day. BETWEEN includes both ends, so equal begin and end dates
            // return that whole day.
            string strWhereString = "Convert(varchar(10),A.CreateDate,120) BETWEEN '" + beginDate.ToString("yyyy-MM-dd")
                + "' AND '" + endDate.ToString("yyyy-MM-dd") + "'";

            return GetReception(strWhereString);
        }
        /// <summary>
        /// 撤销预约
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string CancelReception(string id)
        {

            return ReceptionDAL.CancelReception(id);

        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes so values fit inside '...' literals; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
