/*
 * Reads and changes service packages sold on member cards by building T-SQL text and sending it
 * through one of two database helpers. CommonFunction.DataBaseConnectionType picks the helper: "2"
 * selects DbHelper3 and anything else selects DbHelper. The query method returns a package summary
 * followed by its service rows. The two write methods wrap several statements in one transaction
 * and report '成功' or the server's error message as a string. In the write methods, every text
 * value placed inside a quoted literal passes through SqlText first.
 */
using System;
using System.Data;
using System.Text;
using Member.MemberDAL;
using Member.Common;

namespace Member.MemberBLL
{
    public class CardComboService
    {
        /// <summary>
        /// 查询卡套餐服务信息
        /// </summary>
        /// <returns>返回卡套餐服务信息</returns>
        public DataSet GetCardComboService(string whereString)
        {
            // The batch holds two SELECT statements. The first lists each sale with its member
            // name and the summed remaining (Times) and total (SumTimes) counts over all of its
            // service rows. The second lists the individual service rows.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT dbo.RecordSalesPackage.CardNo,ComboName,dbo.RecordSalesPackage.CreateDate,dbo.RecordSalesPackage.ID,(FirstName)AS MemberName,");
            strSql.AppendLine("(SELECT SUM (dbo.CardComboService.Times) FROM dbo.CardComboService WHERE dbo.CardComboService.SalesPackageID= dbo.RecordSalesPackage.ID ) AS BalanceTimes,");
            strSql.AppendLine("(SELECT SUM (dbo.CardComboService.SumTimes) FROM dbo.CardComboService WHERE dbo.CardComboService.SalesPackageID= dbo.RecordSalesPackage.ID )AS TotalTimes,");
            strSql.AppendLine(" dbo.RecordSalesPackage.EndDate,dbo.RecordSalesPackage.SalesMoney,dbo.RecordSalesPackage.TotalMoney FROM  dbo.RecordSalesPackage INNER JOIN dbo.CardInfo ON dbo.RecordSalesPackage.CardNo = dbo.CardInfo.CardNo");
            strSql.AppendLine(" INNER JOIN dbo.Combo ON combo .ID = dbo.RecordSalesPackage.ComboID INNER JOIN dbo.Member ON dbo.CardInfo.MemberID=dbo.Member.MemberID");
            // whereString goes in raw after WHERE and filters only the first statement. Pass
            // string.Empty, not null, for no filter, because null also passes this test.
            if (whereString != string.Empty)
                strSql.AppendLine(" where " + whereString);
            strSql.AppendLine("order by MemberName desc");
            strSql.AppendLine("");
            strSql.AppendLine("select B.CardNo,ItemName,Times,A.BeginDate,A.EndDate,SalesMoney,TotalMoney,SalesPackageID,SumTimes,ChooseDate,CycleTime");
            strSql.AppendLine("from CardComboService A inner join RecordSalesPackage B");
            strSql.AppendLine("on A.SalesPackageID=B.[ID]");
            // This statement ignores whereString and skips sales whose BillNo starts with '-', so
            // its rows need not match the first list.
            strSql.AppendLine("where left(B.BillNo,1)<>'-' and SalesPackageID IN (SELECT ID FROM dbo.RecordSalesPackage)");

            DataSet ds = new DataSet();
            // With type "2" the helper fills the DataSet created above; otherwise the DataSet
            // returned by DbHelper.Query replaces it.
            if (CommonFunction.DataBaseConnectionType != "2")
                ds = DbHelper.Query(strSql.ToString());
            else
                DbHelper3.Query(strSql.ToString(), ds);
            return ds;
        }

        /// <summary>
        /// 获取所有的卡套餐信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllCardComboService(string StrWhere)
        {
            return GetCardComboService(StrWhere);
        }

        /// <summary>
        /// 修改套餐服务的次数（调增/调减）
        /// </summary>
        /// <param name="salesPackageID">销售编号</param>
        /// <param name="itemName">服务名称</param>
        /// <param name="oldTimes">原次数</param>
        /// <param name="newTimes">新次数</param>
        /// <returns></returns>
        public string UpdateSumTimes(string salesPackageID, string itemName, int oldTimes, int newTimes)
        {

            // Sets the total count for one service item and shifts the remaining count by the same
            // difference, so the number of times used is unchanged. For example, oldTimes 10,
            // newTimes 12 and Times 3 give SumTimes 12 and Times 5. Every row that matches both
            // the sale ID and the item name is changed.
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            strSql.AppendLine("    update CardComboService");
            strSql.AppendLine("    set SumTimes=" + newTimes.ToString() + ",Times=Times+" + (newTimes - oldTimes).ToString());
            strSql.AppendLine("    where SalesPackageID='" + SqlText(salesPackageID.ToString()) + "' and ItemName='" + SqlText(itemName) + "'");
            strSql.AppendLine("");
            // The log insert shares the transaction, so a failure in either statement rolls both
            // back. The log records the machine name and the current user.
            strSql.AppendLine("    Insert into SysLog(Infomation,OperateModule,OperateMan)");
            strSql.AppendLine("    values('修改套餐服务次数,套餐销售编号:" + SqlText(salesPackageID.ToString()) + ",服务项目:" + SqlText(itemName) + ",原次数:" + oldTimes.ToString() + ",新次数:" + newTimes.ToString() + "','会员管理','" + SqlText(Environment.MachineName + ":" + CommonFunction.UserName) + "')");
            strSql.AppendLine("");
            strSql.AppendLine("    select '成功'");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            // The CATCH selects the message before rolling back, so the scalar the caller receives
            // is the error text instead of '成功'.
            strSql.AppendLine("    select ERROR_MESSAGE()");
            strSql.AppendLine("    if @@TRANCOUNT>0");
            strSql.AppendLine("        ROLLBACK TRANSACTION");
            strSql.AppendLine("END CATCH");
            strSql.AppendLine("IF @@TRANCOUNT>0");
            strSql.AppendLine("    COMMIT TRANSACTION");

            // The non-"2" path converts the scalar to a string and trims it; the other path
            // returns the helper's result as it is.
            if (CommonFunction.DataBaseConnectionType != "2")
                return DbHelper.ExecuteScalar(strSql.ToString()).ToString().Trim();
            else
                return DbHelper3.ExecuteScalar(strSql.ToString());
        }

        /// <summary>
        /// 购买套餐
        /// </summary>
        /// <param name="cardno">卡号</param>
        /// <param name="buyCombos">购买套餐列表</param>
        /// <param name="ChooseDate">选择日期</param>
        /// <param name="CycleTime">周期</param>
        /// <param name="model">消费信息</param>
        /// <returns></returns>
        public string BuyPackage(string cardno, DataRow[] buyCombos, string ChooseDate, int CycleTime, Member.MemberModel.CardConsume model)
        {
            // Builds one transaction with three stages. It records the consumption through
            // UP_CardConsume_ADD_BY_PACKAGE, adds one package sale per selected row, and then
            // adjusts the card's balances. If any statement fails, all of them roll back and the
            // error text is returned instead of '成功'.
            CardConsume cardConsumeBLL = new CardConsume();
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            // The nullable fields NoduleNumber, CardConsumeTemporaryID and IniGivenPart become the
            // SQL literal Null, while a null CarID becomes an empty string literal. Numeric fields
            // are written into the text with ToString.
            strSql.AppendLine("execute UP_CardConsume_ADD_BY_PACKAGE @CardNo='" + SqlText(model.CardNo) + "',@BillNo='" + SqlText(model.BillNo) + "'" +
                ",@IsIntegral=" + (model.IsIntegral ? "1" : "0") + ",@Integral=" + model.Integral.ToString() +
                ",@SumFee=" + model.SumFee.ToString() + ",@DiscountFee=" + model.DiscountFee.ToString() + ",@Remark='" + SqlText(model.Remark) + "',@Creator='" + SqlText(model.Creator) + "',@OID=" + model.OrgID.ToString() +
                ",@SaleMan='" + SqlText(model.SaleMan) + "',@PayType='" + SqlText(model.PayType) + "',@GivenPart=" + model.GivenPart.ToString() + ",@IsUndo=" + (model.IsUndo ? "1" : "0") +
                ",@ServiceType='" + SqlText(model.ServiceType) + "',@CurrentCourse=" + model.CurrentCourse.ToString() + ",@BalanceMoney=" + model.BalanceMoney.ToString() +
                ",@BalanceIntegral=" + model.BalanceIntegral.ToString() + ",@MaintenanceBillNo='" + SqlText(model.MaintenanceBillNo) + "',@SourceDB='" + SqlText(model.SourceDB) + "'" +
                ",@CardTypeCode=" + model.CardTypeCode.ToString() + ",@DiscountPrice=" + model.DiscountPrice.ToString() + ",@NoduleNumber=" + (model.NoduleNumber == null ? "Null" : model.NoduleNumber.ToString()) +
                ",@CardConsumeTemporaryID=" + (model.CardConsumeTemporaryID == null ? "Null" : "'" + SqlText(model.CardConsumeTemporaryID.ToString()) + "'") +
                ",@IniGivenPart=" + (model.IniGivenPart == null ? "Null" : model.IniGivenPart.ToString()) + ",@CarID='" + (model.CarID == null ? string.Empty : SqlText(model.CarID.ToString())) + "'," +
                 "@PointsDeductionMoney=" + model.PointsDeductionMoney.ToString() + ",@PointsDeductionIntegral=" + model.PointsDeductionIntegral.ToString()//积分抵现
                 + ",@Returnmoney=" + model.Returnmoney);
            // GetMaxBillNo is called once per row while the text is built, before any statement
            // runs. Each row must have a ComboID column. The same ChooseDate and CycleTime apply
            // to every package in the purchase.
            foreach (DataRow row in buyCombos)
            {
                strSql.AppendLine("");
                strSql.AppendLine("execute USP_RecordSalesPackage_Add_zhongxy '" + SqlText(cardConsumeBLL.GetMaxBillNo())
                    + "','" + SqlText(cardno) + "','"
                    + SqlText(row["ComboID"].ToString().Trim()) + "','"
                    + SqlText(CommonFunction.UserID) + "','"
                    + SqlText(Environment.MachineName) + "',"
                    + CommonFunction.OrgID.ToString()
                    + ",'" + SqlText(ChooseDate.ToString()) + "',"
                    + CycleTime + "");
            }

            // Paying by member card also takes DiscountPrice minus GivenPart from BalanceMoney, so
            // DiscountPrice 300 with GivenPart 50 removes 250 from BalanceMoney and 50 from
            // BalanceGiven. Both branches add Integral to SumIntegral and Integral minus
            // PointsDeductionIntegral to BalanceIntegral, so 30 points earned with 10 redeemed
            // nets +20.
            if (model.PayType == "会员卡")
            {
                strSql.AppendLine("UPDATE CardInfo SET SumIntegral= SumIntegral + " + model.Integral +
                    " ,BalanceIntegral =BalanceIntegral + " + model.Integral + "-" + model.PointsDeductionIntegral.ToString()//积分抵现
                + ",BalanceMoney = BalanceMoney - " + (model.DiscountPrice - model.GivenPart) +
                ",BalanceGiven= BalanceGiven - " + model.GivenPart + " WHERE CardNo = '" + SqlText(model.CardNo) + "';");
            }
            else
            {
                strSql.AppendLine("UPDATE CardInfo SET SumIntegral= SumIntegral + " + model.Integral +
                  " ,BalanceIntegral =BalanceIntegral + " + model.Integral + "-" + model.PointsDeductionIntegral.ToString()//积分抵现
                + ",BalanceGiven= BalanceGiven - " + model.GivenPart + " WHERE CardNo = '" + SqlText(model.CardNo) + "';");
            }

            strSql.AppendLine(" declare @result as varchar(50) ");
            strSql.AppendLine(" select @result ='成功' ");
            strSql.AppendLine(" select @result output ");

            strSql.AppendLine("COMMIT");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("select ERROR_MESSAGE()");
            strSql.AppendLine("ROLLBACK;");
            strSql.AppendLine("END CATCH");
            if (CommonFunction.DataBaseConnectionType != "2")
                return DbHelper.ExecuteScalar(strSql.ToString()).ToString();
            else
                return DbHelper3.ExecuteScalar(strSql.ToString());
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' T-SQL literal; for
            // example, O'Neil becomes O''Neil. A null stays null and concatenates as nothing.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
