/*
 * Records member-card consumption by building T-SQL batches as strings and running them through
 * DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and through DbHelper otherwise.
 * AddCardConsumeTemporary saves an unsettled bill into the *Temporary tables, and
 * GetConsumeTemporary reads those open bills back. AddCardConsume then settles a bill: it marks
 * the draft as accounted and writes items, points, balances, packages, presents, maintenance and
 * car data inside a single TRY/CATCH transaction. Before computing bonus points, AddCardConsume
 * calls GetIntegral, which leaves its result in the instance fields _integralrate and _itemnames.
 * CardTypeUpdate compares a card's totals with the card-type thresholds and records an automatic
 * upgrade.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using Member.MemberDAL;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberBLL
{
    /// <summary>
    /// Business-layer wrapper around Member.MemberDAL.CardConsume. Most read methods forward to the
    /// data-access object, while the settlement methods build their own SQL. Instances keep
    /// per-call point state (_integralrate, _itemnames, SumIntegral), so each AddCardConsume call
    /// depends on the GetIntegral run it makes first.
    /// </summary>
    public class CardConsume
    {
        /// <summary>
        /// Data-access object behind the pass-through methods (Add, Delete, GetModel, GetList,
        /// GetMaxBillNo and others); it is created once per business object.
        /// </summary>
        private readonly Member.MemberDAL.CardConsume dal = new Member.MemberDAL.CardConsume();
        public CardConsume()
        { }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal in the
            // generated SQL, e.g. O'Neil becomes O''Neil. A null input returns null, and string
            // concatenation turns that into an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 校验SQL中直接使用的数值文本
        /// </summary>
        private static string SqlNumber(string value)
        {
            // Null becomes an empty string, which then fails the parse below, so a missing number
            // throws instead of producing broken SQL.
            string text = value == null ? string.Empty : value.Trim();
            decimal number;
            // Only an optional leading sign and a decimal point are allowed, read with invariant
            // culture: " -12.50 " passes and returns "-12.50", while "1,000", "1e3" and "" throw
            // FormatException. The trimmed input text is returned as written, not a reformatted
            // decimal.
            if (!decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                throw new FormatException(value);
            return text;
        }

        /// <summary>
        /// Settles one consumption bill in a single SQL batch and returns the batch's scalar
        /// result: the text 成功 when every statement succeeds, or the SQL error message after a
        /// rollback. Any .NET exception thrown while the text is being built (FormatException from
        /// SqlNumber, parse or index errors) escapes before anything is sent to the database.
        /// </summary>
        public string AddCardConsume(Member.MemberModel.CardConsume model, string comboItem, bool payYearFee, string cardTypeCode,
            decimal yearFee, DateTime beginDate, DataTable ConsumeItem, Member.MemberModel.CustomerInfo customerModel, string PresentItem, 
            string ReceptionBillNo, string SABillNo, DataTable consumeServiceItem, bool isIniGivenMergen, Member.MemberModel.CarInfo carInfoModel,
            string integralToMoney, bool IsDefaultInteralToMoney, bool IsUseVIPPrice)
        {
            StringBuilder strSql = new StringBuilder();
            // BEGIN TRANSACTION sits outside the TRY block and ROLLBACK sits inside CATCH, so a
            // SQL error in any later statement undoes all earlier ones and reports the error as a
            // result row instead of an exception.
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            // Nullable model fields are sent as SQL Null (NoduleNumber, IniGivenPart) or as a
            // quoted value (CardConsumeTemporaryID). A null CarID is sent as an empty string ''
            // rather than Null. Booleans become 1/0 and the other numbers are appended with their
            // default ToString().
            strSql.AppendLine("execute UP_CardConsume_ADD @CardNo='" + SqlText(model.CardNo)
                                                + "',@BillNo='" + SqlText(model.BillNo) + "',@IsIntegral="
                                                + (model.IsIntegral ? "1" : "0") + ",@Integral=" + model.Integral.ToString()
                                                + ",@SumFee=" + model.SumFee.ToString() + ",@DiscountFee=" + model.DiscountFee.ToString()
                                                + ",@Remark='" + SqlText(model.Remark) + "',@Creator='" + SqlText(model.Creator) + "',@OID=" + model.OrgID.ToString()
                                                + ",@SaleMan='" + SqlText(model.SaleMan) + "',@PayType='" + SqlText(model.PayType) + "',@GivenPart=" + model.GivenPart.ToString()
                                                + ",@IsUndo=" + (model.IsUndo ? "1" : "0") + ",@ServiceType='" + SqlText(model.ServiceType) + "',@CurrentCourse=" + model.CurrentCourse.ToString()
                                                + ",@BalanceMoney=" + model.BalanceMoney.ToString() + ",@BalanceIntegral=" + model.BalanceIntegral.ToString()
                                                + ",@MaintenanceBillNo='" + SqlText(model.MaintenanceBillNo) + "',@SourceDB='" + SqlText(model.SourceDB)
                                                + "',@CardTypeCode=" + model.CardTypeCode.ToString()
                                                + ",@DiscountPrice=" + model.DiscountPrice.ToString()
                                                + ",@NoduleNumber=" + (model.NoduleNumber == null ? "Null" : model.NoduleNumber.ToString())
                                                + ",@CardConsumeTemporaryID=" + (model.CardConsumeTemporaryID == null ? "Null" : ("'" + model.CardConsumeTemporaryID.ToString() + "'"))
                                                + ",@IniGivenPart=" + (model.IniGivenPart == null ? "Null" : model.IniGivenPart.ToString())
                                                + ",@CarID='" + (model.CarID == null ? string.Empty : model.CarID.ToString()) + "'"
                                                + ",@PointsDeductionMoney=" + model.PointsDeductionMoney.ToString()
                                                + ",@PointsDeductionIntegral=" + model.PointsDeductionIntegral.ToString()
                                                + ",@Returnmoney="+ model.Returnmoney
                                                + ", @BeforeBalanceMoney = " + model.BeforeBalanceMoney);

            // Flags the draft bill SABillNo as accounted. GetConsumeTemporary only returns bills
            // with IsAccount=0, so after a successful commit the draft stops appearing as open.
            strSql.AppendLine("Update CardConsumeTemporary set IsAccount=1 where BillNo='" + SqlText(SABillNo) + "'");//主单更新到临时表

            //积分
            GetIntegral(model.CardNo, customerModel.BirthDate.ToString());
            // getPoints runs immediately, outside the batch and its transaction, so the TotalScore
            // it feeds reflects the card's points before this bill's statements execute.
            Member.MemberDAL.CardInfo cardInfoDal = new Member.MemberDAL.CardInfo();
            int curTotalIntegral;
            // A rate of exactly "1" means no bonus. Any other value is parsed with decimal.Parse
            // and may throw before the batch runs.
            if (IntegralRate == "1")
                SumIntegral = 0;
            else
            {
                // The bonus is only the extra above the base points: Integral × rate − Integral,
                // rounded to a whole number with Math.Round's default banker's rounding. For
                // example, Integral 100 at rate 1.5 gives 150 − 100 = 50, and Integral 25 at 1.5
                // gives 12.5, which rounds to 12. A rate below 1 gives a negative value, and no
                // bonus rows are written for it.
                SumIntegral = int.Parse(Math.Round(model.Integral * decimal.Parse(IntegralRate) - model.Integral, 0).ToString());
            }
            // Total written into the point-detail row: stored points plus the bonus. The base
            // Integral added later in the batch is not included.
            curTotalIntegral = cardInfoDal.getPoints(model.CardNo) + SumIntegral;
            if (SumIntegral > 0)
            {
                // Logs the bonus with the rule label from GetIntegral (ItemNames), PointsType 5,
                // the current user and org, and the running total computed above.
                strSql.AppendLine(" INSERT INTO dbo.New_PointsDetail( CardNo ,ItemName ,CreateTime ,Points ,Operator , OID,PointsType ,TotalScore)"
                + "VALUES  ('"
                + SqlText(model.CardNo)
                + "' ,'"
                + ItemNames
                + "' ,GETDATE() , "
                + SumIntegral
                + " ,'"
                + CommonFunction.UserName
                + "' ,'"
                + CommonFunction.OrgID
                + "', "
                + 5
                + ","
                + curTotalIntegral
                + " ) ");
                // Adds the bonus to both the lifetime total (SumIntegral) and the spendable
                // balance (BalanceIntegral). The base points are added separately by the
                // payment-type update further down.
                strSql.AppendLine("UPDATE CardInfo SET SumIntegral= SumIntegral + " + SumIntegral + " ,BalanceIntegral =BalanceIntegral + " + SumIntegral + " WHERE CardNo = '" + SqlText(model.CardNo) + "';");
            }

            //消费项目
            strSql.AppendLine("declare @MaxID int,@ParentID int");
            // One CardConsumeItem row per row of consumeServiceItem; an empty table writes no
            // items. Each row must have the columns 项目名称, 数量, 金额, 折扣价, VIP特价 and 积分比例, and numeric
            // cells go through SqlNumber, which throws on non-numeric text.
            foreach (DataRow dr in consumeServiceItem.Rows)
            {
                // @MaxID is reloaded on every iteration. In T-SQL a SELECT assignment that matches
                // no row leaves the variable unchanged, so it keeps the previous value, or becomes
                // 1 through isnull the first time.
                strSql.AppendLine("select @MaxID=RunningNumber from TableRunningNumber where TableName='CardConsumeItem' and OID=" + CommonFunction.OrgID.ToString());
                // One INSERT is spread over several AppendLine calls; the following lines supply
                // the remaining values in column order.
                strSql.AppendLine("Insert into CardConsumeItem([ID],BillNo,ServiceItem,Number,Sumfee,FactSumfee,Integral,ParentID,PointsDeductionMoney,PointsDeductionIntegral,VIPPrice) values("
                    + "isnull(@MaxID,1),'" + SqlText(model.BillNo) + "',");
                strSql.AppendLine("'" + SqlText(dr["项目名称"].ToString().Trim()) + "'," + SqlNumber(dr["数量"].ToString()) + "," + SqlNumber(dr["金额"].ToString()) + ",");
                // The VIP price is used only when IsUseVIPPrice is set and the cell text, trimmed,
                // is not exactly "0.00"; a cell reading "0" still takes the VIP branch. In either
                // branch FactSumfee is the chosen price and Integral is 积分比例 × that price,
                // rounded. For example, ratio 0.5 × 85 = 42.5 rounds to 42.
                if (IsUseVIPPrice && dr["VIP特价"].ToString().Trim() != "0.00")
                {
                    strSql.AppendLine(SqlNumber(dr["VIP特价"].ToString()) + ",");
                    strSql.AppendLine(Math.Round(decimal.Parse(dr["积分比例"].ToString().Trim()) * decimal.Parse(dr["VIP特价"].ToString().Trim()), 0) + ",");
                }
                else
                {
                    strSql.AppendLine(SqlNumber(dr["折扣价"].ToString()) + ",");
                    strSql.AppendLine(Math.Round(decimal.Parse(dr["积分比例"].ToString().Trim()) * decimal.Parse(dr["折扣价"].ToString().Trim()), 0) + ",");
                }
                // ParentID is left Null and the points-deduction columns 0.00 for every item. The
                // VIPPrice column always receives VIP特价, whichever price was used for FactSumfee.
                strSql.AppendLine("Null,0.00,0.00," + SqlNumber(dr["VIP特价"].ToString()) + ")");
            }


            //维修保养记录
            if (model.ServiceType == "保养" || model.ServiceType == "定期保养" || model.ServiceType == "首保")
            {
                // For the three maintenance service types, the member's current CarInfo values are
                // copied into MaintenanceRecord before the UPDATE below overwrites them. Reversing
                // the two statements would archive the new values instead of the old. Both
                // statements match by MemberID, so every car row of that member is affected.
                strSql.AppendLine("Insert into MaintenanceRecord(ID,MemberID,MaintenanceDate,Maintenance,LastMaintenanceDate1,");
                strSql.AppendLine("    LastMaintenance1,LastMaintenanceDate2,LastMaintenance2,CreateDate,Creator)");
                strSql.AppendLine("select NewID(),MemberID,getdate()," + model.CurrentCourse.ToString() + ",LastMaintenanceDate1,");
                strSql.AppendLine("    LastMaintenance1,LastMaintenanceDate2,LastMaintenance2,getdate(),'" + CommonFunction.UserID + "'");
                strSql.AppendLine("from CarInfo where MemberID=" + customerModel.MemberID.ToString());
                // Shifts the maintenance history by one slot: slot 1 moves to slot 2, and slot 1
                // takes today's date and the current mileage from model.CurrentCourse.
                strSql.AppendLine("Update CarInfo set LastMaintenanceDate2=LastMaintenanceDate1,LastMaintenance2=LastMaintenance1,");
                strSql.AppendLine("    LastMaintenanceDate1=getdate(),LastMaintenance1=" + model.CurrentCourse.ToString());
                // NextMaintenanceDate is quoted using the nullable value's default string form,
                // and a null value becomes SQL Null.
                strSql.AppendLine(" ,NextMaintenanceDate=" + (carInfoModel.NextMaintenanceDate == null ? "Null" : "'" + carInfoModel.NextMaintenanceDate + "'") + ",NextMaintenance="
                    + (carInfoModel.NextMaintenance == null ? "Null" : carInfoModel.NextMaintenance.ToString()));
                strSql.AppendLine(" where MemberID=" + customerModel.MemberID.ToString());
            }

            //卡付累计积分与累计消费
            if (model.PayType == "会员卡")
            {
                // Card payment (PayType 会员卡) adds the base points to the lifetime total. It adds
                // points minus the redeemed points to the balance, e.g. "+ 100-5". It deducts the
                // money and the given (gift) part. When isIniGivenMergen is false, IniGivenPart is
                // taken off the money deduction: DiscountPrice 200 with IniGivenPart 30 lowers
                // BalanceMoney by 170. A null IniGivenPart converts to 0.
                strSql.AppendLine("UPDATE CardInfo SET SumIntegral= SumIntegral + " + model.Integral
                    + " ,BalanceIntegral =BalanceIntegral + " + model.Integral + "-" + model.PointsDeductionIntegral.ToString()
                + ",BalanceMoney = BalanceMoney - " + (isIniGivenMergen ? model.DiscountPrice
                                                       : model.DiscountPrice - Convert.ToDecimal(model.IniGivenPart))
                + ",BalanceGiven= BalanceGiven - " + model.GivenPart
                + " WHERE CardNo = '" + SqlText(model.CardNo) + "';");
            }
            else//剩余赠送金余额更新
            {
                // Other payment types leave BalanceMoney untouched but still update points and
                // reduce BalanceGiven by GivenPart.
                strSql.AppendLine("UPDATE CardInfo SET SumIntegral= SumIntegral + " + model.Integral
                    + " ,BalanceIntegral =BalanceIntegral + " + model.Integral + "-" + model.PointsDeductionIntegral.ToString()
                   + ",BalanceGiven= BalanceGiven - " + model.GivenPart
                   + " WHERE CardNo = '" + SqlText(model.CardNo) + "';");
            }

            // Point-to-cash conversion, which runs only when enabled and the bill earned positive
            // points. integralToMoney must have the form "a/b", read as "a money per b points";
            // without a slash, indexing tString[1] throws, and b = 0 throws a divide-by-zero
            // error.
            if (IsDefaultInteralToMoney)//积分抵现功能
            {
                if (model.Integral > 0.00M)
                {
                    string[] tString = integralToMoney.Trim().Split('/');
                    decimal money, discount;
                    // The (int) cast truncates, so only whole blocks of b points count: with
                    // "1/100" and Integral 250 there are 2 blocks, and discount = 1 × 2 = 2.00.
                    money = Convert.ToDecimal((int)(model.Integral / Convert.ToDecimal(tString[1])));
                    discount = Math.Round(Convert.ToDecimal(tString[0]) * money, 2);
                    strSql.AppendLine(" execute P_DefaultIntegralToMoney_jdoe '" + SqlText(model.CardNo) + "','" + SqlText(integralToMoney) + "', " + model.Integral + "," + discount + ",");
                    // The procedure also receives the current user ID, org ID and machine name, in
                    // that order.
                    strSql.AppendLine(" '" + CommonFunction.UserID + "'," + CommonFunction.OrgID + ",'" + Environment.MachineName + "' ");
                }
            }

            //卡服务套餐
            while (comboItem.StartsWith(";"))
            {
                comboItem = comboItem.Substring(1);
            }
            // Leading semicolons were stripped above so that Split does not produce an empty first
            // entry. An empty or blank string skips package handling entirely.
            if (comboItem.Trim() != string.Empty)
            {
                // Each entry is parsed by position. CycleTime is the text between the first comma
                // and the next "}". ChooseDate is the text after the first "}" up to the next "]".
                // The item name is everything before the first comma. For an entry "A(B),30}X]"
                // this gives item "A(B)", CycleTime "30" and ChooseDate "X". An entry missing ",",
                // "}" or "]" makes Substring throw ArgumentOutOfRangeException, and a non-numeric
                // CycleTime makes SqlNumber throw.
                string[] TStr = comboItem.Split(';');//;{null,1},[SP002]套餐71;{1,1},[S006]超级打蜡[Home];{null,1},[S002]基础套餐2[Home]
                // Declared once for the whole batch because T-SQL does not allow redeclaring a
                // variable inside the loop's repeated text.
                strSql.AppendLine("DECLARE @SalesPackageID varchar(50)");

                string tempStr, ChooseDate, CycleTime;
                int tempInt1, tempInt2;
                for (int i = 0; i < TStr.Length; i++)
                {
                    tempStr = string.Empty;
                    tempInt1 = TStr[i].IndexOf(",");
                    tempStr = TStr[i].Substring(0, tempInt1);
                    tempStr = TStr[i].Substring(tempInt1 + 1, TStr[i].Length - (tempInt1 + 1));
                    tempStr = tempStr.Substring(0, tempStr.IndexOf("}"));
                    ChooseDate = string.Empty;
                    tempInt2 = TStr[i].IndexOf("}");
                    ChooseDate = TStr[i].Substring(0, tempInt2);
                    ChooseDate = TStr[i].Substring(tempInt2 + 1, TStr[i].Length - (tempInt2 + 1));
                    ChooseDate = ChooseDate.Substring(0, ChooseDate.IndexOf("]"));
                    CycleTime = SqlNumber(tempStr);
                    string itemNameWithItemType = TStr[i].Substring(0, TStr[i].IndexOf(","));
                    // Logs each package item as presented on this bill; RecordID comes from
                    // fn_GetMaxNumInt for the current org.
                    strSql.AppendLine("Insert into CardPresentedItem(RecordID,CardNo,ItemName,Operator,ConsumeBillNo,OID) values([dbo].[fn_GetMaxNumInt]('CardPresentedItem',"
                        + CommonFunction.OrgID.ToString() + "),'" + SqlText(model.CardNo.Trim()) + "','" + SqlText(itemNameWithItemType.Trim()) + "','"
                        + CommonFunction.UserName + "','" + SqlText(model.BillNo) + "'," + CommonFunction.OrgID.ToString() + ");");
                    // Reset per entry. A SELECT that finds no row would otherwise leave the
                    // previous entry's package ID in place, and the wrong package would be
                    // decremented.
                    strSql.AppendLine("SET @SalesPackageID = NULL");
                    // First choice: a package with uses left (Times>0) and a set EndDate, active
                    // today, meaning BeginDate ≤ today < EndDate + 1 day. Dates are compared as
                    // yyyy-mm-dd strings (style 120). Among matches, the earliest-ending package
                    // is used first.
                    strSql.AppendLine("SELECT top 1 @SalesPackageID=SalesPackageID from CardComboService");
                    strSql.AppendLine("where CardNo='" + SqlText(model.CardNo) + "' and Times>0 and EndDate IS NOT NULL AND ItemName+'('+ItemType+')'='" + SqlText(itemNameWithItemType.Trim()) + "' and ChooseDate='" + SqlText(ChooseDate) + "' and CycleTime=" + CycleTime + " and Convert(varchar(10),BeginDate,120)<=Convert(varchar(10),getdate(),120) and Convert(varchar(10),dateadd(dd,1,EndDate),120)>Convert(varchar(10),getdate(),120)");
                    strSql.AppendLine("order by EndDate");
                    strSql.AppendLine("if(@SalesPackageID IS NULL)");
                    strSql.AppendLine("BEGIN");
                    // Second lookup, restricted to packages whose EndDate is NULL; it runs only
                    // when the first lookup found nothing.
                    strSql.AppendLine("    SELECT top 1 @SalesPackageID=SalesPackageID from CardComboService");
                    strSql.AppendLine("    where CardNo='" + SqlText(model.CardNo) + "' and EndDate IS NULL AND ItemName+'('+ItemType+')'='" + SqlText(itemNameWithItemType.Trim()) + "' and ChooseDate='" + SqlText(ChooseDate) + "' and CycleTime=" + CycleTime + " and Convert(varchar(10),BeginDate,120)<=Convert(varchar(10),getdate(),120) and Convert(varchar(10),dateadd(dd,1,EndDate),120)>Convert(varchar(10),getdate(),120)");
                    strSql.AppendLine("END");
                    strSql.AppendLine("if(@SalesPackageID IS NOT NULL)");
                    strSql.AppendLine("BEGIN");
                    // Uses up one use of the chosen package, repeating the same card, item,
                    // ChooseDate and CycleTime filters. When no package matched, nothing is
                    // decremented.
                    strSql.AppendLine("    Update CardComboService set Times=Times-1 where SalesPackageID=@SalesPackageID and CardNo='" + SqlText(model.CardNo) + "' and ItemName+'('+ItemType+')'='" + SqlText(itemNameWithItemType.Trim()) + "' and ChooseDate='" + SqlText(ChooseDate) + "' and CycleTime=" + CycleTime + " and Convert(varchar(10),BeginDate,120)<=Convert(varchar(10),getdate(),120) and Convert(varchar(10),dateadd(dd,1,EndDate),120)>Convert(varchar(10),getdate(),120)");
                    strSql.AppendLine("END");
                }
            }

            //赠送项目
            while (PresentItem.StartsWith(";"))
            {
                PresentItem = PresentItem.Substring(1);
            }
            // PresentItem is a semicolon list of PresentID numbers; each is checked by SqlNumber,
            // so non-numeric text throws before any SQL runs.
            if (PresentItem.Trim() != string.Empty)
            {
                string[] TStr = PresentItem.Split(';');
                for (int i = 0; i < TStr.Length; i++)
                {
                    strSql.AppendLine("Insert into PresntServiceRecord(ID,PresentType,PresentProject,CardNo,UsedTime,Creator,OID,BillNo,PresntServiceID,PresentAmount,BalanceAmount)");
                    // The record ID is the org ID text followed by the fn_GetMaxNum result.
                    // BalanceAmount-1 stores the balance after this single use (UsedTime 1) in the
                    // record copied from PresntService.
                    strSql.AppendLine("select '" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('PresntServiceRecord'," + CommonFunction.OrgID.ToString()
                        + "),PresentType,PresentProject,CardNo,1,'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ",'" + SqlText(model.BillNo)
                        + "',PresentID,PresentAmount,BalanceAmount-1");
                    strSql.AppendLine("from PresntService");
                    strSql.AppendLine("where PresentID=" + SqlNumber(TStr[i]));
                }
            }

            // Runs after the item and present rows for this bill have been inserted and inside the
            // same transaction, so it sees them and is rolled back together with them.
            strSql.AppendLine("execute AlterConsumingCapacity '" + SqlText(model.BillNo) + "'");

            //承办时间
            if (payYearFee)
            {
                //会员年费
                strSql.AppendLine("");
                // Year fee: DateOfPayment becomes beginDate plus the card type's PeriodOfValidity,
                // counted in years when POVUnit is 年 and in months otherwise. For example,
                // PeriodOfValidity 2 adds two years or two months. beginDate is sent as a short
                // date string in the current culture.
                strSql.AppendLine("IF((select POVUnit from CardType where TypeCode=" + SqlNumber(cardTypeCode) + ")='年')");
                strSql.AppendLine("BEGIN");
                strSql.AppendLine("    update CardInfo set DateOfPayment=dateadd(yy,(select PeriodOfValidity from CardType where TypeCode=" + SqlNumber(cardTypeCode) + "),'"
                    + beginDate.ToShortDateString() + "') where CardNo='" + SqlText(model.CardNo) + "'");
                strSql.AppendLine("END");
                strSql.AppendLine("ELSE");
                strSql.AppendLine("BEGIN");
                strSql.AppendLine("    update CardInfo set DateOfPayment=dateadd(mm,(select PeriodOfValidity from CardType where TypeCode=" + SqlNumber(cardTypeCode) + "),'"
                    + beginDate.ToShortDateString() + "') where CardNo='" + SqlText(model.CardNo) + "'");
                strSql.AppendLine("END");
            }

            //如果包含接车情况，则更新为已结算
            if (ReceptionBillNo != string.Empty)
            {
                // Links the reception record to this consumption bill. A null ReceptionBillNo also
                // passes the check above and matches BillNo='' here.
                strSql.AppendLine("Update Reception set ConsumeID='" + SqlText(model.BillNo) + "' where BillNo='" + SqlText(ReceptionBillNo) + "'");
            }
            //汽车4S店更新车辆信息
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                // Only for the company type 汽车4S店 and a bill with a car. This UPDATE comes after
                // the maintenance update, so for the same car its NextMaintenanceDate and
                // NextMaintenance values are the ones left in the database.
                if (carInfoModel.CarID != null)
                {
                    strSql.AppendLine("");
                    // Each date field is written as a quoted short date, or Null when the value is
                    // null or prints as empty. The numeric fields are written as Null when null.
                    strSql.AppendLine("UPDATE CarInfo SET LastCourse=" + (carInfoModel.LastCourse == null ? "Null" : carInfoModel.LastCourse.ToString()) +
                        ",NextMaintenanceDate=" + ((carInfoModel.NextMaintenanceDate != null && carInfoModel.NextMaintenanceDate.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.NextMaintenanceDate).ToShortDateString() + "'") : "Null") +
                        ",NextMaintenance=" + (carInfoModel.NextMaintenance == null ? "Null" : carInfoModel.NextMaintenance.ToString()) +
                        ",CarInsureOverdue=" + ((carInfoModel.CarInsureOverdue != null && carInfoModel.CarInsureOverdue.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.CarInsureOverdue).ToShortDateString() + "'") : "Null") +
                        ",AnnualDate=" + ((carInfoModel.AnnualDate != null && carInfoModel.AnnualDate.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.AnnualDate).ToShortDateString() + "'") : "Null") +
                        ",Warranty=" + ((carInfoModel.Warranty != null && carInfoModel.Warranty.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.Warranty).ToShortDateString() + "'") : "Null") +
                        ",WarrantyCourse=" + ((carInfoModel.WarrantyCourse != null && carInfoModel.WarrantyCourse.ToString() != string.Empty) ? carInfoModel.WarrantyCourse.ToString() : "Null"));
                    strSql.AppendLine("WHERE CarID='" + carInfoModel.CarID.ToString() + "'");
                }
            }

            // Reached only when no earlier statement failed. The final SELECT hands 成功 to
            // ExecuteScalar, and the CATCH block instead selects ERROR_MESSAGE() after rolling
            // back.
            strSql.AppendLine(" declare @result as varchar(50) ");
            strSql.AppendLine(" select @result ='成功' ");
            strSql.AppendLine(" select @result output ");
            strSql.AppendLine("COMMIT");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("select ERROR_MESSAGE()");
            strSql.AppendLine("ROLLBACK;");
            strSql.AppendLine("END CATCH");
            // DbHelper3.ExecuteScalar already returns a string, while DbHelper returns an object
            // that is converted with ToString().
            if (CommonFunction.DataBaseConnectionType == "2") return DbHelper3.ExecuteScalar(strSql.ToString());
            else return DbHelper.ExecuteScalar(strSql.ToString()).ToString();
        }
        /// <summary>
        /// Point rate set by GetIntegral and read by AddCardConsume. It stays a string until
        /// AddCardConsume parses it, and "1" means no bonus.
        /// </summary>
        private string _integralrate = "1";
        /// <summary>
        /// Bonus points from the most recent AddCardConsume computation on this instance.
        /// </summary>
        private int SumIntegral = 0;
        /// <summary>
        /// Rule label written into the point-detail row. It stays null when no rule row exists.
        /// </summary>
        private string _itemnames;
        private string IntegralRate { get { return _integralrate; } }
        private string ItemNames { get { return _itemnames; } }

        /// <summary>
        /// 积分算法
        /// </summary>
        public void GetIntegral(string cardno, string BirthDate)
        {
            // Reset first so that a rate or label from an earlier call on this instance does not
            // carry over. The SysSeting value UseRuleType picks the rule: 1 time window, 2
            // birthday, 3 member day, 4 ordered list. Every other value, or a missing setting,
            // leaves the rate at "1".
            _integralrate = "1";
            _itemnames = null;
            CardInfo cardInfo = new CardInfo();
            Member.MemberModel.CardInfo cardInfoModel = cardInfo.GetModel(cardno);
            SysManage.BLL.SysSeting Bll = new SysManage.BLL.SysSeting();
            // Every SysSeting row is loaded and filtered in memory. DataTable.Select returns an
            // empty array rather than null when nothing matches.
            DataTable dtSet = Bll.GetAllList().Tables[0];
            DataRow[] record = dtSet.Select("KeyWord='UseRuleType'");
            // The rule set must contain exactly 4 tables for any rule to apply: table 0 holds the
            // time rule, table 2 the birthday rule and table 3 the member-day rule. Only the first
            // row of each is read.
            DataSet RuleDs = Bll.GetIntegralRules();
            if (record != null && record.Length > 0)
            {
                switch (record[0]["Value"].ToString().Trim())
                {
                    case "1":
                        //按时间规则获得积分
                        if (RuleDs.Tables.Count == 4)
                        {
                            if (RuleDs.Tables[0].Rows.Count > 0)
                            {
                                _itemnames = "按时间规则获得积分";

                                // Dates are reduced to their short date form so that the
                                // comparison with today ignores time of day. Both ends are
                                // inclusive, and a blank begin or end date leaves the rate at "1".
                                string timeRuleStartDate = RuleDs.Tables[0].Rows[0]["BeginDate"].ToString().Trim() != string.Empty ? Convert.ToDateTime(RuleDs.Tables[0].Rows[0]["BeginDate"].ToString().Trim()).ToShortDateString() : string.Empty;
                                string timeRuleEndDate = RuleDs.Tables[0].Rows[0]["EndDate"].ToString().Trim() != string.Empty ? Convert.ToDateTime(RuleDs.Tables[0].Rows[0]["EndDate"].ToString().Trim()).ToShortDateString() : string.Empty;
                                string curIntegral = RuleDs.Tables[0].Rows[0]["IntegralPerMoney"].ToString().Trim();
                                if (timeRuleStartDate != "" && timeRuleEndDate != "" && Convert.ToDateTime(DateTime.Now.ToShortDateString()) >= Convert.ToDateTime(timeRuleStartDate) && Convert.ToDateTime(DateTime.Now.ToShortDateString()) <= Convert.ToDateTime(timeRuleEndDate))
                                {
                                    if (curIntegral != null)
                                    {
                                        _integralrate = curIntegral.Trim();
                                    }
                                }
                                else
                                {
                                    _integralrate = "1";
                                }
                            }
                        }
                        break;
                    case "2":
                        //按会员生日信息获得积分
                        if (RuleDs.Tables.Count == 4)
                        {
                            if (RuleDs.Tables[2].Rows.Count > 0)
                            {
                                _itemnames = "按会员生日规则获得积分";
                                // 当月 matches on the birth month alone, and 当天 on both month and
                                // day. BirthDate must parse as a date when either option applies,
                                // or Convert.ToDateTime throws.
                                string birthdayTime = RuleDs.Tables[2].Rows[0]["BirthdayTime"].ToString().Trim();
                                string birthdayIntegral = RuleDs.Tables[2].Rows[0]["IntegralPerMoney"].ToString().Trim();
                                if (birthdayTime.Trim() == "当月")
                                {
                                    if (System.DateTime.Now.Month == Convert.ToDateTime(BirthDate).Month)
                                    {
                                        if (birthdayIntegral != null)
                                        {
                                            _integralrate = birthdayIntegral;
                                        }
                                        else
                                        {
                                            _integralrate = "1";
                                        }
                                    }
                                }
                                if (birthdayTime.Trim() == "当天")
                                {
                                    if (System.DateTime.Now.Month == Convert.ToDateTime(BirthDate).Month && System.DateTime.Now.Day == Convert.ToDateTime(BirthDate).Day)
                                    {
                                        if (birthdayIntegral != null)
                                        {
                                            _integralrate = birthdayIntegral;
                                        }
                                        else
                                        {
                                            _integralrate = "1";
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "3":
                        //按会员日规则获得积分
                        if (RuleDs.Tables.Count == 4)
                        {
                            if (RuleDs.Tables[3].Rows.Count > 0)
                            {
                                // Today at midnight, produced by round-tripping through the short
                                // date string, so it can be compared exactly with the parsed
                                // special dates below.
                                DateTime now = Convert.ToDateTime(DateTime.Now.ToShortDateString().Trim());
                                _itemnames = "按会员日规则获得积分";
                                // MemberCycleTime selects the cycle: 7 weekly, 30 monthly, 2
                                // listed dates. Any other number leaves the rate at "1", and a
                                // non-integer value throws.
                                int timeUseType = int.Parse(RuleDs.Tables[3].Rows[0]["MemberCycleTime"].ToString().Trim());
                                string membershipIntegral = RuleDs.Tables[3].Rows[0]["IntegralPerMoney"].ToString().Trim();
                                string[] stringDate = new string[0];
                                // MemberTime is a comma-separated list of weekdays, month days or
                                // dates. When it is blank, the list stays empty and no day
                                // matches.
                                string timeRuleValue = RuleDs.Tables[3].Rows[0]["MemberTime"].ToString().Trim();
                                if (timeRuleValue.Trim() != "")
                                    stringDate = timeRuleValue.Trim().Split(',');//得到的是星期几或几号
                                switch (timeUseType)
                                {
                                    case 7:
                                        //每周：7
                                        for (int j = 0; j < stringDate.Length; j++)
                                        {
                                            string rx = stringDate[j];
                                            // Weekly entries must be all digits in the range 1 to
                                            // 7. Entry % 7 is compared with DayOfWeek, which
                                            // counts Sunday as 0, so 7 means Sunday and 1 means
                                            // Monday; for example, "1,7" matches Mondays and
                                            // Sundays.
                                            if (System.Text.RegularExpressions.Regex.IsMatch(rx, "^\\d+$"))
                                            {
                                                if (int.Parse(stringDate[j].Trim()) <= 7 && int.Parse(stringDate[j].Trim()) >= 1)
                                                {
                                                    string nowweekdaystr = ((int)System.DateTime.Now.DayOfWeek).ToString();
                                                    if (int.Parse(stringDate[j].Trim()) % 7 == int.Parse(nowweekdaystr))
                                                    {
                                                        _integralrate = membershipIntegral.Trim();
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case 30:
                                        //每月：30
                                        for (int j = 0; j < stringDate.Length; j++)
                                        {
                                            // Monthly entries are parsed without a digit check, so
                                            // a non-numeric entry throws. An entry matches only
                                            // when it equals today's day of the month, so 31 never
                                            // matches in shorter months.
                                            if (int.Parse(stringDate[j].Trim()) <= 31 && int.Parse(stringDate[j].Trim()) >= 1)
                                            {
                                                string dayStr = DateTime.Now.Day.ToString();
                                                if (int.Parse(stringDate[j].Trim()) == int.Parse(dayStr))
                                                {
                                                    _integralrate = membershipIntegral.Trim();
                                                }
                                            }
                                        }
                                        break;
                                    case 2:
                                        //满足特定群体：2
                                        for (int j = 0; j < stringDate.Length; j++)
                                        {
                                            // Each entry must parse as a date, otherwise
                                            // Convert.ToDateTime throws. The rate applies when the
                                            // entry equals today.
                                            DateTime specialDate = Convert.ToDateTime(stringDate[j].Trim());
                                            if (specialDate == now)
                                            {
                                                _integralrate = membershipIntegral.Trim();
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    case "4":
                        // Ordered mode applies only when exactly three order rows come back,
                        // processed in the order returned. Rows with RuleType -1 are skipped. The
                        // first row of type 1, 2 or 3 is evaluated, and setting j to 4 ends the
                        // loop. For example, with types -1, 2, 1, only the birthday rule is
                        // checked, even when it does not match.
                        DataTable rules = Bll.GetIntegralRuleOrder();
                        if (rules.Rows.Count > 0)
                        {
                            if (rules.Rows.Count == 3)
                            {
                                DateTime now = Convert.ToDateTime(DateTime.Now.ToShortDateString().Trim());
                                for (int j = 0; j < rules.Rows.Count; j++)
                                {
                                    int curIntegralRuleOrder = int.Parse(rules.Rows[j]["Order"].ToString());
                                    int curIntegralRuleType = int.Parse(rules.Rows[j]["RuleType"].ToString());
                                    switch (curIntegralRuleType)
                                    {
                                        case -1://未设置积分规则时
                                            break;
                                        case 1://时间规则
                                            if (RuleDs.Tables.Count == 4)
                                            {
                                                if (RuleDs.Tables[0].Rows.Count > 0)
                                                {
                                                    _itemnames = "按时间规则获得积分";
                                                    string timeRuleStartDate = RuleDs.Tables[0].Rows[0]["BeginDate"].ToString().Trim() != string.Empty ? Convert.ToDateTime(RuleDs.Tables[0].Rows[0]["BeginDate"].ToString().Trim()).ToShortDateString() : string.Empty;
                                                    string timeRuleEndDate = RuleDs.Tables[0].Rows[0]["EndDate"].ToString().Trim() != string.Empty ? Convert.ToDateTime(RuleDs.Tables[0].Rows[0]["EndDate"].ToString().Trim()).ToShortDateString() : string.Empty;
                                                    string curIntegral = RuleDs.Tables[0].Rows[0]["IntegralPerMoney"].ToString().Trim();
                                                    // Same time-window test as case 1, except that a
                                                    // blank begin or end date skips the check entirely;
                                                    // the rate is still "1" from the reset.
                                                    if (timeRuleStartDate != "" && timeRuleEndDate != "")
                                                    {
                                                        if (now >= Convert.ToDateTime(timeRuleStartDate) && now <= Convert.ToDateTime(timeRuleEndDate))
                                                        {
                                                            if (curIntegral != null)
                                                            {
                                                                _integralrate = curIntegral.Trim();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            _integralrate = "1";
                                                        }
                                                    }
                                                }
                                            }
                                            //已按首个规则处理，结束循环
                                            j = 4;
                                            break;
                                        case 2:
                                            //按会员生日信息获得积分
                                            if (RuleDs.Tables.Count == 4)
                                            {
                                                if (RuleDs.Tables[2].Rows.Count > 0)
                                                {
                                                    _itemnames = "按会员生日规则获得积分";
                                                    string birthdayTime = RuleDs.Tables[2].Rows[0]["BirthdayTime"].ToString().Trim();
                                                    string birthdayIntegral = RuleDs.Tables[2].Rows[0]["IntegralPerMoney"].ToString().Trim();
                                                    // Same birthday test as case 2; when no date
                                                    // matches, the rate stays at the "1" set by the
                                                    // reset.
                                                    if (birthdayTime.Trim() == "当月")
                                                    {
                                                        if (System.DateTime.Now.Month == Convert.ToDateTime(BirthDate).Month)
                                                        {
                                                            if (birthdayIntegral != null)
                                                            {
                                                                _integralrate = birthdayIntegral;
                                                            }
                                                        }
                                                    }
                                                    if (birthdayTime.Trim() == "当天")
                                                    {
                                                        if (System.DateTime.Now.Month == Convert.ToDateTime(BirthDate).Month && System.DateTime.Now.Day == Convert.ToDateTime(BirthDate).Day)
                                                        {
                                                            if (birthdayIntegral != null)
                                                            {
                                                                _integralrate = birthdayIntegral;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //已按首个规则处理，结束循环
                                            j = 4;
                                            break;
                                        case 3:
                                            //按会员日规则获得积分
                                            if (RuleDs.Tables.Count == 4)
                                            {
                                                if (RuleDs.Tables[3].Rows.Count > 0)
                                                {
                                                    _itemnames = "按会员日规则获得积分";
                                                    int timeUseType = int.Parse(RuleDs.Tables[3].Rows[0]["MemberCycleTime"].ToString().Trim());
                                                    string membershipIntegral = RuleDs.Tables[3].Rows[0]["IntegralPerMoney"].ToString().Trim();
                                                    string timeRuleMemberTimes = RuleDs.Tables[3].Rows[0]["MemberTime"].ToString().Trim();
                                                    // Unlike case 3, an empty MemberTime still yields
                                                    // one empty entry here. That entry fails the weekly
                                                    // digit check, and it throws in the monthly and date
                                                    // branches.
                                                    string[] timeRuleValue = timeRuleMemberTimes.Split(',');
                                                    switch (timeUseType)
                                                    {
                                                        case 7:
                                                            //每周：7
                                                            for (int dayIndex = 0; dayIndex < timeRuleValue.Length; dayIndex++)
                                                            {
                                                                string rx = timeRuleValue[dayIndex];
                                                                if (System.Text.RegularExpressions.Regex.IsMatch(rx, "^\\d+$"))
                                                                {
                                                                    if (int.Parse(timeRuleValue[dayIndex].Trim()) <= 7 && int.Parse(timeRuleValue[dayIndex].Trim()) >= 1)
                                                                    {
                                                                        string nowWeek = ((int)System.DateTime.Now.DayOfWeek).ToString();
                                                                        if (int.Parse(timeRuleValue[dayIndex].Trim()) % 7 == int.Parse(nowWeek))
                                                                        {
                                                                            _integralrate = membershipIntegral.Trim();
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            break;
                                                        case 30:
                                                            //每月：30
                                                            for (int dayIndex = 0; dayIndex < timeRuleValue.Length; dayIndex++)
                                                            {
                                                                if (int.Parse(timeRuleValue[dayIndex].Trim()) <= 31 && int.Parse(timeRuleValue[dayIndex].Trim()) >= 1)
                                                                {
                                                                    string day = System.DateTime.Now.Day.ToString();
                                                                    if (int.Parse(timeRuleValue[dayIndex].Trim()) == int.Parse(day))
                                                                    {
                                                                        _integralrate = membershipIntegral.Trim();
                                                                    }
                                                                }
                                                            }
                                                            break;
                                                        case 2:
                                                            //指定会员日：2
                                                            for (int dayIndex = 0; dayIndex < timeRuleValue.Length; dayIndex++)
                                                            {
                                                                DateTime specialDate = Convert.ToDateTime(timeRuleValue[dayIndex].Trim());
                                                                if (specialDate == now)
                                                                {
                                                                    _integralrate = membershipIntegral.Trim();
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }
                                            }
                                            //已按首个规则处理，结束循环
                                            j = 4;
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 录入消费信息
        /// </summary>
        public string AddCardConsumeTemporary(Member.MemberModel.CardConsume model, string comboItem, DataTable ConsumeItem,
            string PresentItem, string ReceptionBillNo, string MaintenanceBillNo, string SourceDB, decimal nickInsuranceMoney,
            decimal nickInsuranceIntegral, decimal balanceNickInsurance, DataTable consumeServiceItem, string SA, Member.MemberModel.CarInfo carInfoModel)
        {
            // Saves a bill that is entered but not yet settled into the *Temporary tables, using
            // the same transaction and result pattern as AddCardConsume: it returns 成功, or the SQL
            // error message after a rollback. Card balances, points and packages are not changed
            // here; AddCardConsume does that later and marks the draft accounted.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            // The model's SaleMan is passed as @SA. The UPDATE that follows runs after the row
            // exists and sets SA to the separate SA argument, together with the reception bill
            // number.
            strSql.AppendLine("execute UP_CardConsumeTemporary_ADD @CardNo='" + SqlText(model.CardNo)
                                                + "',@BillNo='" + SqlText(model.BillNo) + "',@IsIntegral="
                                                + (model.IsIntegral ? "1" : "0") + ",@Integral=" + model.Integral.ToString()
                                                + ",@SumFee=" + model.SumFee.ToString() + ",@DiscountFee=" + model.DiscountFee.ToString()
                                                + ",@Remark='" + SqlText(model.Remark) + "',@Creator='" + SqlText(model.Creator) + "',@OID=" + model.OrgID.ToString()
                                                + ",@SA='" + SqlText(model.SaleMan) + "',@IsUndo=" + (model.IsUndo ? "1" : "0")
                                                + ",@ServiceType='" + SqlText(model.ServiceType) + "',@CurrentCourse=" + model.CurrentCourse.ToString()
                                                + ",@DiscountPrice=" + model.DiscountPrice.ToString()
                                                + ",@IniGivenPart=" + (model.IniGivenPart == null ? "Null" : model.IniGivenPart.ToString())
                                                + ",@CarID='" + (model.CarID == null ? string.Empty : model.CarID.ToString()) + "',@PointsDeductionMoney=" + model.PointsDeductionMoney.ToString()
                                                + ",@PointsDeductionIntegral=" + model.PointsDeductionIntegral.ToString());

            strSql.AppendLine("Update CardConsumeTemporary set ReceptionBillNo='" + SqlText(ReceptionBillNo) + "',SA='" + SqlText(SA) + "' where BillNo='" + SqlText(model.BillNo) + "' ");
            // Marks the linked reception as handed over. When ReceptionBillNo is empty, this only
            // matches rows whose BillNo is ''.
            strSql.AppendLine(" Update Reception set IsHandOver=1 where BillNo='" + SqlText(ReceptionBillNo) + "'");
            //消费项目
            strSql.AppendLine("declare @ParentID int");
            // One draft item row per consumeServiceItem row. Besides the columns used at
            // settlement, the rows also need 项目代码, 折扣 and 赠送金额使用比例. Integral is always 积分比例 × 折扣价
            // rounded, with no VIP-price branch here.
            foreach (DataRow dr in consumeServiceItem.Rows)
            {
                strSql.AppendLine("Insert into CardConsumeItemTemporary(BillNo,ServiceItem,Number,Sumfee,FactSumfee,Integral,Discount,ParentID,ItemCode,PointsDeductionMoney,PointsDeductionIntegral,GivenPartPerecent,VIPPrice) "
                    + " values('"
                    + SqlText(model.BillNo) + "','" + SqlText(dr["项目名称"].ToString().Trim()) + "'," + SqlNumber(dr["数量"].ToString()) + ","
                    + SqlNumber(dr["金额"].ToString()) + "," + SqlNumber(dr["折扣价"].ToString()) + "," + Math.Round(decimal.Parse(dr["积分比例"].ToString().Trim()) * decimal.Parse(dr["折扣价"].ToString().Trim()), 0) + ","
                    + SqlNumber(dr["折扣"].ToString()) + ",0,'" + SqlText(dr["项目代码"].ToString().Trim()) + "',0.00,0.00,"
                    + Convert.ToDecimal(dr["赠送金额使用比例"].ToString()) + ","
                    + Convert.ToDecimal(dr["VIP特价"].ToString()) + ")");
            }

            //耗材卡扣减
            if (nickInsuranceMoney > 0)
            {
                // Written only for a positive consumable amount. CreateDate is the local machine's
                // DateTime.Now in the current culture's text format, not the server's getdate().
                strSql.AppendLine("INSERT INTO NickInsuranceUsedTemporary(ID,ConsumeBillNo,SumFee,Integral,CreateDate,Creator,BalanceNickInsurance)");
                strSql.AppendLine("VALUES(NewID(),'" + SqlText(model.BillNo) + "'," + nickInsuranceMoney.ToString() + ","
                    + nickInsuranceIntegral.ToString() + ",'" + DateTime.Now.ToString() + "','" + CommonFunction.UserID
                    + "'," + balanceNickInsurance.ToString() + ")");
            }



            //卡服务套餐
            while (comboItem.StartsWith(";"))
            {
                comboItem = comboItem.Substring(1);
            }
            // Entries are split exactly as in AddCardConsume, so each still needs the ",", "}" and
            // "]" markers or Substring throws. Only the untrimmed text before the first comma is
            // stored here, keyed to this bill through SABillNo.
            if (comboItem.Trim() != string.Empty)
            {
                string[] TStr = comboItem.Split(';');
                string tempStr, ChooseDate;
                int tempInt1, tempInt2;
                for (int i = 0; i < TStr.Length; i++)
                {
                    tempStr = string.Empty;
                    tempInt1 = TStr[i].IndexOf(",");
                    tempStr = TStr[i].Substring(0, tempInt1);
                    tempStr = TStr[i].Substring(tempInt1 + 1, TStr[i].Length - (tempInt1 + 1));
                    tempStr = tempStr.Substring(0, tempStr.IndexOf("}"));
                    ChooseDate = string.Empty;
                    tempInt2 = TStr[i].IndexOf("}");
                    ChooseDate = TStr[i].Substring(0, tempInt2);
                    ChooseDate = TStr[i].Substring(tempInt2 + 1, TStr[i].Length - (tempInt2 + 1));
                    ChooseDate = ChooseDate.Substring(0, ChooseDate.IndexOf("]"));
                    string itemNameWithItemType = TStr[i].Substring(0, TStr[i].IndexOf(","));
                    strSql.AppendLine("Insert into CardPresentedItemTemporary(CardNo,ItemName,Operator,SABillNo,OID)"
                        + " values('" + SqlText(model.CardNo.Trim()) + "','" + SqlText(itemNameWithItemType) + "','"
                        + CommonFunction.UserName + "','" + SqlText(model.BillNo) + "'," + CommonFunction.OrgID.ToString() + ");");
                }
            }

            //消费赠送项目
            while (PresentItem.StartsWith(";"))
            {
                PresentItem = PresentItem.Substring(1);
            }
            // Each PresentID gets a draft record showing one use and the balance after it. No ID
            // column is written here, unlike the settled PresntServiceRecord insert.
            if (PresentItem.Trim() != string.Empty)
            {
                string[] TStr = PresentItem.Split(';');
                for (int i = 0; i < TStr.Length; i++)
                {
                    strSql.AppendLine("Insert into PresntServiceRecordTemporary(PresentType,PresentProject,CardNo,UsedTime,Creator,OID,BillNo,PresntServiceID,PresentAmount,BalanceAmount)");
                    strSql.AppendLine("select PresentType,PresentProject,CardNo,1,'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString()
                        + ",'" + SqlText(model.BillNo) + "',PresentID,PresentAmount,BalanceAmount-1");
                    strSql.AppendLine("from PresntService");
                    strSql.AppendLine("where PresentID=" + SqlNumber(TStr[i]));
                }
            }

            //汽车4S店更新车辆信息
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                // Same car update as at settlement, except that a LastCourse that prints as empty
                // is also written as Null here.
                if (carInfoModel.CarID != null)
                {
                    strSql.AppendLine("");
                    strSql.AppendLine("UPDATE CarInfo SET LastCourse=" + ((carInfoModel.LastCourse != null && carInfoModel.LastCourse.ToString() != string.Empty) ? carInfoModel.LastCourse.ToString() : "Null") +
                        ",NextMaintenanceDate=" + ((carInfoModel.NextMaintenanceDate != null && carInfoModel.NextMaintenanceDate.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.NextMaintenanceDate).ToShortDateString() + "'") : "Null") +
                        ",NextMaintenance=" + (carInfoModel.NextMaintenance == null ? "Null" : carInfoModel.NextMaintenance.ToString()) +
                        ",CarInsureOverdue=" + ((carInfoModel.CarInsureOverdue != null && carInfoModel.CarInsureOverdue.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.CarInsureOverdue).ToShortDateString() + "'") : "Null") +
                        ",AnnualDate=" + ((carInfoModel.AnnualDate != null && carInfoModel.AnnualDate.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.AnnualDate).ToShortDateString() + "'") : "Null") +
                        ",Warranty=" + ((carInfoModel.Warranty != null && carInfoModel.Warranty.ToString() != string.Empty) ? ("'" + Convert.ToDateTime(carInfoModel.Warranty).ToShortDateString() + "'") : "Null") +
                        ",WarrantyCourse=" + ((carInfoModel.WarrantyCourse != null && carInfoModel.WarrantyCourse.ToString() != string.Empty) ? carInfoModel.WarrantyCourse.ToString() : "Null"));
                    strSql.AppendLine("WHERE CarID='" + carInfoModel.CarID.ToString() + "'");
                }
            }


            // Same ending as AddCardConsume: 成功 on commit, or the error text after rollback.
            strSql.AppendLine(" declare @result as varchar(50) ");
            strSql.AppendLine(" select @result ='成功' ");
            strSql.AppendLine(" select @result output ");
            strSql.AppendLine("COMMIT");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("select ERROR_MESSAGE()");
            strSql.AppendLine("ROLLBACK;");
            strSql.AppendLine("END CATCH");
            if (CommonFunction.DataBaseConnectionType == "2") return DbHelper3.ExecuteScalar(strSql.ToString());
            else return DbHelper.ExecuteScalar(strSql.ToString()).ToString();
        }

        public int Add(Member.MemberModel.CardConsume model, decimal principal, decimal given)
        {
            // dal.Add runs first as its own command. The balance update below is a separate
            // statement, so a failure there does not undo the row already added.
            int ret = dal.Add(model);
            string sql = string.Empty;
            // This path treats PayType 卡付 as card payment and deducts the given principal and gift
            // amounts. Any other pay type only adds Integral to the lifetime total and the
            // balance.
            if (model.PayType == "卡付")
            {
                sql = "UPDATE CardInfo SET SumIntegral= SumIntegral + " + model.Integral + " ,BalanceIntegral =BalanceIntegral + " + model.Integral + ",BalanceMoney = BalanceMoney - " + principal.ToString() + ",BalanceGiven=BalanceGiven-" + given.ToString() + " WHERE CardNo = '" + SqlText(model.CardNo) + "'";
            }
            else
            {
                sql = "UPDATE CardInfo SET SumIntegral= SumIntegral + " + model.Integral + " ,BalanceIntegral =BalanceIntegral + " + model.Integral + " WHERE CardNo = '" + SqlText(model.CardNo) + "'";
            }

            try
            {
                if (CommonFunction.DataBaseConnectionType == "2") DbHelper3.ExecuteNonQuery(sql);
                else DbHelper.ExecuteSql(sql);
                // A negative Integral is treated as points redeemed for cash: an automatic
                // adjustment record is added with the same negative amount and a reason containing
                // the bill number.
                if (model.Integral < 0)
                {
                    Member.MemberModel.CardIntegralAdjust cardIntegralAdjustModel = new MemberModel.CardIntegralAdjust();
                    CardIntegralAdjust cardIntegralAdjustBLL = new CardIntegralAdjust();

                    cardIntegralAdjustModel.AdjustType = "自动";
                    cardIntegralAdjustModel.CardNo = model.CardNo;
                    cardIntegralAdjustModel.CreateDate = System.DateTime.Now;
                    cardIntegralAdjustModel.CreatorId = model.Creator;
                    cardIntegralAdjustModel.Integral = model.Integral;
                    cardIntegralAdjustModel.Reason = "积分兑换现金付款，付款单号:" + model.BillNo;
                    cardIntegralAdjustBLL.Add(cardIntegralAdjustModel);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Returns the value from dal.Add, whatever the balance update did.
            return ret;
        }



        public string Delete(int ID, string why)
        {

            // Passes the record ID and a reason text to the data layer and returns its string
            // result unchanged.
            return dal.Delete(ID, why);
        }


        public Member.MemberModel.CardConsume GetModel(int ID)
        {

            // Loads one consumption record by ID through the data layer.
            return dal.GetModel(ID);
        }


        public DataSet GetList(string strWhere)
        {
            // strWhere is passed to the data layer as given.
            return dal.GetList(strWhere);
        }

        public DataSet GetAllList()
        {
            // Passes an empty filter to GetList.
            return GetList("");
        }

        public string GetMaxBillNo()
        {
            // Returns the data layer's current maximum bill number.
            return dal.GetMaxBillNo();
        }

        public void SaveServiceItem(string sqlstr)
        {
            // Hands a caller-built SQL string straight to the data layer for execution.
            dal.SaveServiceItem(sqlstr);
        }

        /// <summary>
        /// 判断会员卡升卡方案是否启用
        /// </summary>
        public bool IsCardUp()
        {
            //会员卡升卡方式
            string IsCardUpSqlStr = "Select Value from SysSeting Where KeyWord='CardUp'";
            // Reads the CardUp value from SysSeting as a scalar.
            string IsCardUp = string.Empty;

            //会员卡升级级别
            if (CommonFunction.DataBaseConnectionType == "2") IsCardUp = DbHelper3.ExecuteScalar(IsCardUpSqlStr);
            else IsCardUp = DbHelper.ExecuteScalar(IsCardUpSqlStr).ToString();
            // Only the exact text "0" disables upgrades. Any other value, including an empty
            // string, counts as enabled.
            if (IsCardUp == "0")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 检查当前会员卡是否应该升级——触发存储过程[CardUpStatics]
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns></returns>
        public int CanCardUp(string cardNo)
        {
            // Runs CardUpStatics for the card and parses its scalar result as an integer after
            // trimming. A non-numeric result throws FormatException.
            string checkSqlStr = "execute CardUpStatics '" + SqlText(cardNo) + "'";
            if (CommonFunction.DataBaseConnectionType == "2") return Convert.ToInt32(DbHelper3.ExecuteScalar(checkSqlStr).Trim());
            else return Convert.ToInt32(DbHelper.ExecuteScalar(checkSqlStr).ToString().Trim());
        }

        /// <summary>
        /// 会员卡服务消费后升卡
        /// </summary>
        /// <param name="cardno"></param>
        public void CardTypeUpdate(string cardno, decimal consumeFee)
        {
            //如果不需要升卡，直接返回
            if (CanCardUp(cardno) > 0)
                return;

            // Runs only when CanCardUp returned 0 or less. Loads every card type named 会员卡 and the
            // card's current record; the threshold columns below come from that table.
            CardType ct = new CardType();
            DataTable ctdt = ct.GetList("CardTypeName='会员卡'").Tables[0];
            CardInfo ci = new CardInfo();
            Member.MemberModel.CardInfo cim = ci.GetModel(cardno);

            try
            {

                // Finds the card's current type by 卡类型编号. When the type is not among the 会员卡
                // types, nothing happens.
                DataRow[] drs = ctdt.Select("[卡类型编号]=" + cim.CardTypeCode.ToString());
                if (drs.Length > 0)
                {
                    DataTable dtIsCardUp = ct.GetCardupMethod().Tables[0];
                    DataRow[] rus;
                    DataRow[] rus2 = null;
                    DataRow rucu = null;
                    string cardLevel = drs[0]["卡级别"].ToString().Trim();

                    decimal curIntegral = 0.00M;


                    //获取升级规则方案
                    rus = dtIsCardUp.Select(" KeyWord='CardUpMethod'");
                    // Each of the four methods is enabled by its own setting row with an exact
                    // text value. Method 1 looks for types whose required remaining points are no
                    // more than the card's BalanceIntegral and above the current type's
                    // requirement. It takes the last matching row in table order and remembers it
                    // in rucu.
                    if (rus.Length > 0 && rus[0]["value"].ToString() == "启用剩余积分规则")
                    {
                        //判断会员卡的剩余积分升级规则
                        rus2 = ctdt.Select("卡升级需剩余积分 <=" + cim.BalanceIntegral.ToString()
                            + " and 卡升级需剩余积分 > " + drs[0]["卡升级需剩余积分"].ToString());
                        if (rus2.Length > 0)
                        {
                            cardLevel = rus2[rus2.Length - 1]["卡级别"].ToString().Trim();
                            curIntegral = Convert.ToDecimal(rus2[rus2.Length - 1]["升级扣除积分"]);
                            rucu = rus2[rus2.Length - 1];
                        }
                    }

                    rus = dtIsCardUp.Select(" KeyWord='CardUpMethod2'");
                    // rus[0] is read without a length check, so a missing CardUpMethod2 row raises
                    // IndexOutOfRangeException. The catch below rethrows it.
                    if (rus[0]["value"].ToString() == "启用累计消费金额规则")
                    {
                        //判断会员卡的累计消费升级规则
                        rus2 = ctdt.Select("卡升级需累计消费 <=" + cim.TotalConsume.ToString() + " and 卡升级需累计消费 > " + drs[0]["卡升级需累计消费"].ToString() + " and 卡升级需累计消费 > " + (rucu == null ? "-1.00" : rucu["卡升级需累计消费"].ToString()));
                        if (rus2.Length > 0)
                        {
                            cardLevel = rus2[rus2.Length - 1]["卡级别"].ToString().Trim();
                            curIntegral = Convert.ToDecimal(rus2[rus2.Length - 1]["升级扣除积分"]);
                            rucu = rus2[rus2.Length - 1];
                        }
                    }

                    rus = dtIsCardUp.Select(" KeyWord='CardUpMethod3'");
                    if (rus[0]["value"].ToString() == "启用累计积分规则")
                    {
                        //判断会员卡的累计积分升级规则
                        rus2 = ctdt.Select("卡升级需累计积分 <=" + cim.SumIntegral.ToString()
                            + " and 卡升级需累计积分 > " + drs[0]["卡升级需累计积分"].ToString()
                            + " and 卡升级需累计积分 > " + (rucu == null ? "-1.00" : rucu["卡升级需累计积分"].ToString()));

                        if (rus2.Length > 0)
                        {
                            cardLevel = rus2[rus2.Length - 1]["卡级别"].ToString().Trim();
                            curIntegral = Convert.ToDecimal(rus2[rus2.Length - 1]["升级扣除积分"]);
                            rucu = rus2[rus2.Length - 1];
                        }
                    }

                    rus = dtIsCardUp.Select(" KeyWord='CardUpMethod4'");
                    if (rus[0]["value"].ToString() == "启用一次性消费积分规则")
                    {
                        //判断会员卡的一次性消费积分升级规则
                        rus2 = ctdt.Select("卡升级需一次性消费积分 <=" + consumeFee.ToString()
                            + " and 卡升级需一次性消费积分 > " + drs[0]["卡升级需一次性消费积分"].ToString()
                            + " and 卡升级需一次性消费积分 > " + (rucu == null ? "-1.00" : rucu["卡升级需一次性消费积分"].ToString()));

                        if (rus2.Length > 0)
                        {
                            cardLevel = rus2[rus2.Length - 1]["卡级别"].ToString().Trim();
                            curIntegral = Convert.ToDecimal(rus2[rus2.Length - 1]["升级扣除积分"]);
                        }
                    }

                    // An upgrade record, created by 自动, is added only when the level finally
                    // chosen differs from the current type's 卡级别.
                    if (drs[0]["卡级别"].ToString().Trim() != cardLevel.Trim())
                    {
                        Member.MemberModel.CardUpgrade cardUpgrade = new Member.MemberModel.CardUpgrade();
                        CardUpgrade cardu = new CardUpgrade();
                        cardUpgrade.CardNo = cardno;
                        cardUpgrade.CreateDate = System.DateTime.Now;
                        cardUpgrade.Creator = "自动";
                        cardUpgrade.CustomerName = cim.CustomerName;
                        cardUpgrade.IsUpgrade = true;
                        cardUpgrade.NewLevel = cardLevel;
                        cardUpgrade.OldLevel = drs[0]["卡级别"].ToString();
                        cardUpgrade.Reason = "自动升级";
                        cardUpgrade.Remark = string.Empty;
                        cardUpgrade.UpgradeType = "自动升级";
                        cardu.Add(cardUpgrade);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the block, including a missing setting row, is rethrown to
                // the caller.
                throw ex;
            }

        }

        public DataSet GetConsumeItem(string billNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from View_CardConsumeItem ");
            // Reads the bill's item lines from View_CardConsumeItem; the assembled query text goes
            // to the data layer.
            strSql.Append(" where BillNo='" + SqlText(billNo) + "'");
            return dal.GetConsumeItem(strSql.ToString());
        }

        public DataSet GetComboItem(string billNo)
        {
            // Package items for a bill, from the data layer.
            return dal.GetComboItem(billNo);
        }

        /// <summary>
        /// 获取上一次会员卡消费时间
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataTable GetLastConsumeRecord(string cardNo)
        {
            // Returns the data layer's last consumption row or rows for the card.
            return dal.GetLastConsumeRecord(cardNo);
        }

        public DataTable GetPresentItem(string billNo)
        {
            // Present items recorded on a bill, from the data layer.
            return dal.GetPresentItem(billNo);
        }

        /// <summary>
        /// 获取所有未结算单
        /// </summary>
        /// <returns></returns>
        public DataSet GetConsumeTemporary(string cardNo, int OID)
        {
            // One batch of six SELECTs fills the DataSet tables in this order: 0 bill headers, 1
            // items, 2 presented package items, 3 present records, 4 consumable usage, 5 package
            // purchase records. Every SELECT is limited to the card's bills in the given org that
            // are neither accounted nor undone.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT CardConsumeTemporary.ID, CardConsumeTemporary.BillNo, CardConsumeTemporary.CardNo, CardConsumeTemporary.OID, CardConsumeTemporary.IsIntegral, CardConsumeTemporary.Integral, CardConsumeTemporary.SumFee, CardConsumeTemporary.DiscountFee,");
            strSql.AppendLine("CardConsumeTemporary.SA, CardConsumeTemporary.Remark, CardConsumeTemporary.CreateDate, CardConsumeTemporary.Creator,  CardConsumeTemporary.IsUndo, CardConsumeTemporary.ServiceType, CardConsumeTemporary.CurrentCourse,");
            strSql.AppendLine("CardConsumeTemporary.GenerateTime, CardConsumeTemporary.SynchronousTime, CardConsumeTemporary.state, CardConsumeTemporary.IsAccount, CardConsumeTemporary.ReceptionBillNo, CardConsumeTemporary.MaintenanceBillNo, ");
            strSql.AppendLine("CardConsumeTemporary.SourceDB, CardConsumeTemporary.DiscountPrice, CardConsumeTemporary.IniGivenPart, CardConsumeTemporary.CarID,  CardConsumeTemporary.PointsDeductionMoney, CardConsumeTemporary.PointsDeductionIntegral");
            strSql.AppendLine(", CarInfo.CarNo, CarInfo.CarVinNo,CarInfo.Warranty,CarInfo.CarInsureOverdue,CarInfo.AnnualDate,CarInfo.NextMaintenanceDate,CarInfo.NextMaintenance,CarInfo.WarrantyCourse ");
            // The LEFT JOIN keeps open bills that have no car, with null car columns.
            strSql.AppendLine("FROM  CardConsumeTemporary left JOIN CarInfo ON CardConsumeTemporary.CarID = CarInfo.CarID WHERE (CardConsumeTemporary.BillNo IN (SELECT     BillNo FROM   CardConsumeTemporary AS CardConsumeTemporary_1 WHERE (CardNo = '" + SqlText(cardNo) + "') AND (OID = '" + OID.ToString() + "') AND (IsAccount = 0) AND (IsUndo = 0)))");
            strSql.AppendLine("select * from CardConsumeItemTemporary where BillNo in ");
            strSql.AppendLine("(select BillNo from CardConsumeTemporary where CardNo='" + SqlText(cardNo)
                + "' and OID=" + OID.ToString() + " and IsAccount=0 and IsUndo=0)");
            strSql.AppendLine("select * from CardPresentedItemTemporary where SABillNo in ");
            strSql.AppendLine("(select BillNo from CardConsumeTemporary where CardNo='" + SqlText(cardNo)
                + "' and OID=" + OID.ToString() + " and IsAccount=0 and IsUndo=0)");
            strSql.AppendLine("select * from PresntServiceRecordTemporary where BillNo in ");
            strSql.AppendLine("(select BillNo from CardConsumeTemporary where CardNo='" + SqlText(cardNo)
                + "' and OID=" + OID.ToString() + " and IsAccount=0 and IsUndo=0)");
            strSql.AppendLine("select * from NickInsuranceUsedTemporary where ConsumeBillNo in ");
            strSql.AppendLine("(select BillNo from CardConsumeTemporary where CardNo='" + SqlText(cardNo)
                + "' and OID=" + OID.ToString() + " and IsAccount=0 and IsUndo=0)");
            strSql.AppendLine("select * from RecordSalesPackageTemporary where BillNo in ");
            strSql.AppendLine("(select BillNo from CardConsumeTemporary where CardNo='" + SqlText(cardNo)
                + "' and OID=" + OID.ToString() + " and IsAccount=0 and IsUndo=0)");//2014-09-25  消费套餐计次
            DataSet ds = new DataSet();

            // DbHelper3.Query fills the DataSet passed in, while DbHelper.Query returns a new one
            // that replaces it.
            if (CommonFunction.DataBaseConnectionType == "2") DbHelper3.Query(strSql.ToString(), ds);
            else ds = DbHelper.Query(strSql.ToString());

            return ds;
        }

        /// <summary>
        /// 增加主从库消费生成还未结算的消费单去重1022
        /// </summary>
        /// <param name="MaintenanceBillNo"></param>
        /// <param name="SourceDB"></param>
        /// <returns></returns>
        public bool IsHasConsume(string MaintenanceBillNo, string SourceDB)
        {
            // Returns the data layer's answer for this maintenance bill number and source
            // database.
            return dal.IsHasConsume(MaintenanceBillNo, SourceDB);
        }

        /// <summary>
        /// 记录购买套餐信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="buyCombos"></param>
        /// <param name="ChooseDate"></param>
        /// <param name="CycleTime"></param>
        /// <returns></returns>
        public string BuyPackage(Member.MemberModel.CardConsume model, DataRow[] buyCombos, string ChooseDate, int CycleTime)
        {
            // Adds one procedure call per selected package row. Every call shares the same bill,
            // card, ChooseDate, CycleTime, user, machine and org, and only ComboID varies. The
            // batch has no BEGIN TRANSACTION wrapper, unlike AddCardConsume.
            StringBuilder strSql = new StringBuilder();            
            foreach (DataRow dr in buyCombos)
            {
                strSql.AppendLine("");
                strSql.AppendLine("execute USP_RecordSalesPackage_Add_jdoe '" + SqlText(model.BillNo) + "','" + SqlText(model.CardNo)
                    + "','" + SqlText(dr["ComboID"].ToString().Trim()) + "','" + CommonFunction.UserID
                    + "','" + Environment.MachineName
                    + "'," + CommonFunction.OrgID.ToString() + ",'" + SqlText(ChooseDate.ToString())
                    + "'," + CycleTime);
            }
            // Returns the batch's scalar result as a string, converting DbHelper's object result
            // with ToString().
            if (CommonFunction.DataBaseConnectionType == "2") return DbHelper3.ExecuteScalar(strSql.ToString());
            else return DbHelper.ExecuteScalar(strSql.ToString()).ToString();
        }

        public DataSet GetServicePromotion(string sqlWhere)
        {
            // sqlWhere is passed to the data layer as given.
            return dal.GetServicePromotion(sqlWhere);
        }
    }
}
