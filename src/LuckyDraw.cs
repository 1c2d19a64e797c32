/*
 * Manages lucky-draw campaigns: their prize settings, the card types allowed to take part, the
 * black and red list conditions, the draw itself and the winning records it leaves. Every method
 * builds T-SQL text in a StringBuilder, escapes string values through SqlValue, and runs it on
 * DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and on DbHelper otherwise.
 * AddLuckyDraw, UpdateLuckyDraw and DelLuckyDraw wrap their statements in one TRY/CATCH
 * transaction and return the first selected scalar, a 成功 string on success or the error message
 * after rollback. Drawoff reads the rows these methods and UpdateBlackList write, and its winning
 * records are listed by GetWinningRecord and marked by UpdateIsTale.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Member.Common;
using Member.MemberDAL;
using Member.MemberModel;

namespace Member.MemberBLL
{
    /// <summary>
    /// 抽奖活动商务逻辑层
    /// </summary>
    public class LuckyDraw
    {
        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubling each single quote keeps a value inside its '...' literal, e.g. O'Neil
            // becomes O''Neil; null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 获得可以选择的奖项
        /// </summary>
        public DataTable GetLuckyItems()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select * from SysDictionary");
            strSql.AppendLine("where ItemName='奖项'");
            DataTable dt = new DataTable();
            // With DbHelper3 the given table is filled in place; with DbHelper the first table of
            // the returned DataSet is used.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获得可以选择参与的卡类型列表
        /// </summary>
        public DataTable GetCardType()
        {
            // An empty ID means no draw is being edited, so only card types not yet tied to any
            // draw come back.
            return GetCardType(string.Empty);
        }

        /// <summary>
        /// 获得可以选择参与的卡类型列表
        /// </summary>
        public DataTable GetCardType(string luckyDrawID)
        {
            StringBuilder strSql = new StringBuilder();
            // Selected is 1 for rows that join a LuckyDrawCardType entry; AddLuckyDraw and
            // UpdateLuckyDraw read this flag to decide which types to link.
            strSql.AppendLine("select Selected=cast((case when LuckyDrawID is null then 0 else 1 end) as bit),");
            strSql.AppendLine("TypeCode, CardTypeName, CardLevel");
            strSql.AppendLine("from CardType left join LuckyDrawCardType");
            strSql.AppendLine("on CardType.TypeCode=LuckyDrawCardType.CardTypeID");
            strSql.AppendLine("where TypeCode not in(");
            strSql.AppendLine("select CardTypeID from LuckyDrawCardType");
            // With an ID, types used by other draws are left out but those of this draw stay and
            // show as selected; with an empty ID every type already assigned to any draw is left
            // out.
            if (luckyDrawID != string.Empty)
                strSql.AppendLine("where LuckyDrawID<>'" + SqlValue(luckyDrawID) + "'");
            strSql.AppendLine(")");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }


        /// <summary>
        /// 添加新的抽奖活动
        /// </summary>
        /// <param name="luckyDrawName">抽奖活动名称</param>
        /// <param name="isUsed">启用与否</param>
        /// <param name="luckyAwards">抽奖设置</param>
        /// <param name="cardType">抽奖卡类型</param>
        public string AddLuckyDraw(string luckyDrawName, bool isUsed, int periodOfValidity, DataTable luckyAwards, DataTable cardType)
        {
            StringBuilder strSql = new StringBuilder();
            // All statements share one transaction: if any fails, the CATCH block rolls back and
            // the returned scalar is the error text instead of the 成功 string.
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            strSql.AppendLine("  declare @LuckyDrawID varchar(50)");
            // The new ID is the organisation ID followed by the result of fn_GetMaxNum for
            // LuckyDraw; keeping it in @LuckyDrawID lets the log, award and card-type rows below
            // all point at it.
            strSql.AppendLine("  select @LuckyDrawID='" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('LuckyDraw'," + CommonFunction.OrgID.ToString() + ")");
            strSql.AppendLine("  Insert into LuckyDraw([ID],[LuckyDrawName],[Remark],[Blacklist],[Redlist],[PeriodOfValidity],[IsUsed],[OID])");
            strSql.AppendLine("  values(@LuckyDrawID,'" + SqlValue(luckyDrawName.Trim()) + "','','','',"
                            + periodOfValidity.ToString() + ","
                            + (isUsed ? "1" : "0") + "," + CommonFunction.OrgID.ToString() + ")");
            strSql.AppendLine("  Insert into SysLog(Infomation,OperateModule,OperateMan)");
            // A period of -1 is logged as 没限制; any other value is logged as a number of days.
            strSql.AppendLine("  values('新增抽奖活动,活动编号:'+@LuckyDrawID+',抽奖活动名称:" + SqlValue(luckyDrawName)
                            + ",领取奖品有效期:" + (periodOfValidity == -1 ? "没限制" : periodOfValidity.ToString() + "天") + ","
                            + (isUsed ? "已启用" : "没启用") + ",门店编号:" + CommonFunction.OrgID.ToString()
                            + "','客户关系','" + Environment.MachineName + ":" + CommonFunction.UserName + "')");
            // Each award row becomes one insert. Probability and Amount are written unquoted as
            // numbers, while Ranking, Awards and Numbers are quoted text; Numbers holds the
            // comma-separated draw numbers that Drawoff matches.
            foreach (DataRow dr in luckyAwards.Rows)
            {
                strSql.AppendLine("  Insert into LuckyAwards([ID],[LuckyDrawID],[Ranking],[Awards],[Probability],[Numbers],[Amount],[OID])");
                strSql.AppendLine("  values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('LuckyAwards',"
                                + CommonFunction.OrgID.ToString() + "),@LuckyDrawID,'" + SqlValue(dr["Ranking"].ToString().Trim()) + "','"
                                + SqlValue(dr["Awards"].ToString().Trim()) + "'," + dr["Probability"].ToString().Trim() + ",'"
                                + SqlValue(dr["Numbers"].ToString().Trim()) + "'," + dr["Amount"].ToString().Trim() + ","
                                + CommonFunction.OrgID.ToString() + ")");
            }
            // Only rows whose Selected column is true are linked; TypeCode is written unquoted.
            foreach (DataRow dr in cardType.Rows)
            {
                if (Convert.ToBoolean(dr["Selected"]))
                {
                    strSql.AppendLine("  Insert into LuckyDrawCardType([ID],[LuckyDrawID],[CardTypeID],[OID])");
                    strSql.AppendLine("  values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('LuckyDrawCardType',"
                                    + CommonFunction.OrgID.ToString() + "),@LuckyDrawID," + dr["TypeCode"].ToString().Trim()
                                    + "," + CommonFunction.OrgID.ToString() + ")");
                }
            }
            // On success the batch's scalar is 成功: followed by the new draw ID.
            strSql.AppendLine("  select '成功:'+@LuckyDrawID");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("  select ERROR_MESSAGE()");
            strSql.AppendLine("  IF @@TRANCOUNT>0");
            strSql.AppendLine("    ROLLBACK TRANSACTION;");
            strSql.AppendLine("END CATCH");
            // Reached after the CATCH block as well, so the commit runs only when no rollback has
            // already ended the transaction.
            strSql.AppendLine("IF @@TRANCOUNT>0");
            strSql.AppendLine("  COMMIT TRANSACTION;");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(strSql.ToString());
            else
                return (DbHelper.ExecuteScalar(strSql.ToString())).ToString();
        }

        /// <summary>
        /// 更新抽奖活动
        /// </summary>
        public string UpdateLuckyDraw(string luckyDrawID, string luckyDrawName, bool isUsed, int periodOfValidity,
                                      DataTable luckyAwards, DataTable cardType)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            // The draw row is updated in place, but its awards and card types are deleted and
            // reinserted from the given tables, so those child rows get new IDs on every save.
            strSql.AppendLine("  Update LuckyDraw set LuckyDrawName='" + SqlValue(luckyDrawName) + "'");
            strSql.AppendLine("    ,IsUsed=" + (isUsed ? "1" : "0"));
            strSql.AppendLine("    ,PeriodOfValidity=" + periodOfValidity.ToString());
            strSql.AppendLine("  where [ID]='" + SqlValue(luckyDrawID) + "'");
            strSql.AppendLine("  Insert into SysLog(Infomation,OperateModule,OperateMan)");
            strSql.AppendLine("  values('修改抽奖活动,活动编号:" + SqlValue(luckyDrawID) + ",抽奖活动名称:" + SqlValue(luckyDrawName)
                            + ",领取奖品有效期:" + (periodOfValidity == -1 ? "没限制" : periodOfValidity.ToString() + "天") + ","
                            + (isUsed ? "已启用" : "没启用") + ",门店编号:" + CommonFunction.OrgID.ToString()
                            + "','客户关系','" + Environment.MachineName + ":" + CommonFunction.UserName + "')");
            // Deleting first makes the passed tables the complete new set; an empty luckyAwards
            // leaves the draw with no awards.
            strSql.AppendLine("  delete from LuckyAwards where LuckyDrawID='" + SqlValue(luckyDrawID) + "'");
            foreach (DataRow dr in luckyAwards.Rows)
            {
                strSql.AppendLine("  Insert into LuckyAwards([ID],[LuckyDrawID],[Ranking],[Awards],[Probability],[Numbers],[Amount],[OID])");
                strSql.AppendLine("  values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('LuckyAwards',"
                                + CommonFunction.OrgID.ToString() + "),'" + SqlValue(luckyDrawID) + "','" + SqlValue(dr["Ranking"].ToString().Trim())
                                + "','" + SqlValue(dr["Awards"].ToString().Trim()) + "'," + dr["Probability"].ToString().Trim() + ",'"
                                + SqlValue(dr["Numbers"].ToString().Trim()) + "'," + dr["Amount"].ToString().Trim() + ","
                                + CommonFunction.OrgID.ToString() + ")");
            }
            strSql.AppendLine("  delete from LuckyDrawCardType where LuckyDrawID='" + SqlValue(luckyDrawID) + "'");
            foreach (DataRow dr in cardType.Rows)
            {
                if (Convert.ToBoolean(dr["Selected"]))
                {
                    strSql.AppendLine("  Insert into LuckyDrawCardType([ID],[LuckyDrawID],[CardTypeID],[OID])");
                    strSql.AppendLine("  values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('LuckyDrawCardType',"
                                    + CommonFunction.OrgID.ToString() + "),'" + SqlValue(luckyDrawID) + "'," + dr["TypeCode"].ToString().Trim()
                                    + "," + CommonFunction.OrgID.ToString() + ")");
                }
            }
            // Unlike AddLuckyDraw, the success scalar carries no ID because the caller already
            // holds it.
            strSql.AppendLine("  select '成功'");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("  select ERROR_MESSAGE()");
            strSql.AppendLine("  IF @@TRANCOUNT>0");
            strSql.AppendLine("    ROLLBACK TRANSACTION;");
            strSql.AppendLine("END CATCH");
            strSql.AppendLine("IF @@TRANCOUNT>0");
            strSql.AppendLine("  COMMIT TRANSACTION;");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(strSql.ToString());
            else
                return (DbHelper.ExecuteScalar(strSql.ToString())).ToString();
        }



        /// <summary>
        /// 获得抽奖活动
        /// </summary>
        public DataTable GetLuckyDraw(string whereString)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select OID,OrganizationName as OrgName,[ID],LuckyDrawName,IsUsed,");
            // CardTypes is computed per draw by fn_GetCardTypes from the draw ID.
            strSql.AppendLine("\tPeriodOfValidity,Blacklist,Redlist,A.Remark,CardTypes=[dbo].[fn_GetCardTypes]([ID])");
            strSql.AppendLine("from LuckyDraw A inner join ");
            strSql.AppendLine("Organization B on A.OID=B.OrganizationID");
            // whereString is appended as raw SQL; an empty string means no filter.
            if (whereString != string.Empty)
                strSql.AppendLine(" where " + whereString);
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获得本门店所有抽奖活动
        /// </summary>
        public DataTable GetAllLuckyDraw()
        {
            // No filter, so every draw that joins an Organization row comes back; the inner join
            // drops draws whose OID matches no organisation.
            return GetLuckyDraw(string.Empty);
        }

        /// <summary>
        /// 获得抽奖设置列表
        /// </summary>
        public DataTable GetLuckyAwards(string luckyDrawID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select OID,OrganizationName as OrgName,[ID],LuckyDrawID,Ranking,");
            strSql.AppendLine("\tAwards,Amount,Probability,Numbers");
            strSql.AppendLine("from LuckyAwards A inner join");
            strSql.AppendLine("Organization B on A.OID=B.OrganizationID");
            strSql.AppendLine("where LuckyDrawID='" + SqlValue(luckyDrawID) + "'");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 删除抽奖活动
        /// </summary>
        public string DelLuckyDraw(string LuckyDrawID, string LuckyDrawName, string PeriodOfValidity, bool IsUsed, string OID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            // Awards and card-type links are removed before the draw row, so within the
            // transaction no child row is left pointing at a missing draw.
            strSql.AppendLine("  Delete from LuckyAwards");
            strSql.AppendLine("  where LuckyDrawID='" + SqlValue(LuckyDrawID) + "'");
            strSql.AppendLine("  Delete from LuckyDrawCardType");
            strSql.AppendLine("  where LuckyDrawID='" + SqlValue(LuckyDrawID) + "'");
            strSql.AppendLine("  Delete from LuckyDraw");
            strSql.AppendLine("  where ID='" + SqlValue(LuckyDrawID) + "'");
            strSql.AppendLine("  Insert into SysLog(Infomation,OperateModule,OperateMan)");
            // The log text comes from the parameters, not from the deleted row; an empty
            // PeriodOfValidity is logged as 没限制.
            strSql.AppendLine("  values('删除抽奖活动,活动编号:" + SqlValue(LuckyDrawID) + ",抽奖活动名称:" + SqlValue(LuckyDrawName)
                            + ",领取奖品有效期:" + (PeriodOfValidity == string.Empty ? "没限制" : SqlValue(PeriodOfValidity) + "天") + ","
                            + (IsUsed ? "已启用" : "没启用") + ",门店编号:" + SqlValue(OID)
                            + "','客户关系','" + Environment.MachineName + ":" + CommonFunction.UserName + "')");
            strSql.AppendLine("  select '成功'");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("  select ERROR_MESSAGE();");
            strSql.AppendLine("  if @@TRANCOUNT>0");
            strSql.AppendLine("    ROLLBACK TRANSACTION;");
            strSql.AppendLine("END CATCH");

            strSql.AppendLine("IF @@TRANCOUNT>0");
            strSql.AppendLine("  COMMIT TRANSACTION;");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(strSql.ToString());
            else
                return (DbHelper.ExecuteScalar(strSql.ToString())).ToString();
        }


        /// <summary>
        /// 保存黑红名单条件
        /// </summary>
        public void UpdateBlackList(string luckyDrawID, string sqlString, string ColumnN)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine("BEGIN TRY");
            // ColumnN "黑名单" writes the Blacklist column and any other value writes Redlist.
            // sqlString is stored as text and later joined with "and" into a where clause on
            // View_MemberCardInfo in Drawoff, so it has to be a valid condition there.
            strSql.AppendLine("  update LuckyDraw set " + (ColumnN == "黑名单" ? "Blacklist" : "Redlist") + "='" + sqlString.Trim().Replace("'", "''") + "'");
            strSql.AppendLine("  where [ID]='" + SqlValue(luckyDrawID) + "'");
            strSql.AppendLine("  Insert into SysLog(Infomation,OperateModule,OperateMan)");
            strSql.AppendLine("  values('修改抽奖活动" + SqlValue(ColumnN) + "条件,活动编号:" + SqlValue(luckyDrawID) + "," + SqlValue(ColumnN)
                            + "条件:" + sqlString.Trim().Replace("'", "''") + "','客户关系','" + Environment.MachineName
                            + ":" + CommonFunction.UserName + "')");
            // No result is selected and the method returns nothing, so a rolled-back failure does
            // not reach the caller.
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("  if @@TRANCOUNT>0");
            strSql.AppendLine("    ROLLBACK TRANSACTION;");
            strSql.AppendLine("END CATCH");

            strSql.AppendLine("IF @@TRANCOUNT>0");
            strSql.AppendLine("  COMMIT TRANSACTION;");
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                DbHelper.ExecuteSql(strSql.ToString());
        }

        /// <summary>
        /// 抽奖
        /// </summary>
        public string Drawoff(string CardNo)
        {
            StringBuilder strSql = new StringBuilder();
            // The batch returns three result sets in this order: award rows for the card's type,
            // the blacklist count and the red-list count; the C# below reads them by index 0, 1
            // and 2.
            strSql.AppendLine("declare @CardType int,@Sql varchar(max)");
            strSql.AppendLine("select @CardType=CardTypeCode from CardInfo where CardNo='" + SqlValue(CardNo) + "'");
            strSql.AppendLine("");
            // Award rows of every draw linked to the card's type; IsUsed is not tested here.
            strSql.AppendLine("select C.[ID] as LuckyAwardsID,C.LuckyDrawID,Ranking,Awards,Probability,Numbers,Amount,A.PeriodOfValidity,A.OID");
            strSql.AppendLine("from LuckyDrawCardType B inner join LuckyAwards C");
            strSql.AppendLine("on B.LuckyDrawID=C.LuckyDrawID inner join LuckyDraw A");
            strSql.AppendLine("on B.LuckyDrawID=A.[ID]");
            strSql.AppendLine("where CardTypeID=@CardType");

            strSql.AppendLine("");
            strSql.AppendLine("declare @Blacklist varchar(max)");
            strSql.AppendLine("select @Blacklist=Blacklist");
            strSql.AppendLine("from LuckyDraw inner join LuckyDrawCardtype");
            strSql.AppendLine("on LuckyDraw.ID=LuckyDrawCardType.LuckyDrawID");
            strSql.AppendLine("where CardTypeID=@CardType");
            strSql.AppendLine("");
            strSql.AppendLine("set @Sql='select count(会员卡号) as BlackName '+");
            strSql.AppendLine("' from View_MemberCardInfo'+");
            // CardNo is escaped twice because it sits in a literal nested inside the @Sql literal.
            // A null or empty list becomes 1=0, so the count is 0 and the card counts as not
            // listed.
            strSql.AppendLine("' where 会员卡号=''" + SqlValue(SqlValue(CardNo)) + "'' and '+isnull(nullif(@Blacklist,''),'1=0')");
            strSql.AppendLine("exec(@Sql)");
            strSql.AppendLine("");
            strSql.AppendLine("declare @Redlist varchar(max)");
            strSql.AppendLine("select @Redlist=Redlist");
            strSql.AppendLine("from LuckyDraw inner join LuckyDrawCardtype");
            strSql.AppendLine("on LuckyDraw.ID=LuckyDrawCardType.LuckyDrawID");
            strSql.AppendLine("where CardTypeID=@CardType");
            strSql.AppendLine("");
            strSql.AppendLine("set @Sql='select count(会员卡号) as RedName '+");
            strSql.AppendLine("' from View_MemberCardInfo'+");
            strSql.AppendLine("' where 会员卡号=''" + SqlValue(SqlValue(CardNo)) + "'' and '+isnull(nullif(@Redlist,''),'1=0')");
            strSql.AppendLine("exec(@Sql)");
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            // The Numbers lists of all award rows are pooled into one string, e.g. rows "3,7" and
            // "50" give ",3,7,50", which becomes "3,7,50" once the leading commas are stripped.
            Random rnd = new Random();
            string num = string.Empty;
            string numlist = string.Empty;
            if (!(ds.Tables.Count < 0))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    numlist = numlist + "," + dr["Numbers"].ToString().Trim();
                }
            }
            while (numlist.StartsWith(","))
            {
                numlist = numlist.Substring(1, numlist.Length - 1);
            }
            string[] numlist_array = numlist.Split(',');
            // A blacklisted card leaves num empty, so nothing is recorded and an empty string is
            // returned.
            if (ds.Tables.Count >= 2 && Convert.ToInt32(ds.Tables[1].Rows[0][0]) > 0)
            {
                num = string.Empty;
            }
            else if (ds.Tables.Count >= 3 && Convert.ToInt32(ds.Tables[2].Rows[0][0]) > 0)
            {
                // A red-listed card always gets a number picked at random from the pool, so it
                // wins whenever the pool holds any number.
                int randomIndex = rnd.Next(0, numlist_array.Length);
                num = numlist_array[randomIndex].Trim();
            }
            else
            {
                // Otherwise a number from 1 to 100 is drawn and wins only if the pool contains it;
                // with the pool 3,7,50 the chance is 3 in 100, and a number listed twice still
                // counts once.
                int randomNumber = rnd.Next(1, 101);
                for (int i = 0; i < numlist_array.Length; i++)
                {
                    if (randomNumber.ToString() == numlist_array[i].Trim())
                    {
                        num = numlist_array[i].Trim();
                        break;
                    }
                }
            }
            if (num != string.Empty)
            {
                // Finds the first row, counted from 1 by k, whose Numbers contains num; with 7
                // drawn and rows "3,7" and "50", row 1 wins.
                int winningRowNumber = 0;
                int k = 0;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    k++;
                    string[] Numbers_array = dr["Numbers"].ToString().Trim().Split(',');
                    for (int j = 0; j < Numbers_array.Length; j++)
                    {
                        if (num == Numbers_array[j].Trim())
                        {
                            winningRowNumber = k;
                            break;
                        }
                    }
                    if (winningRowNumber > 0)
                    {
                        break;
                    }
                }
                if (winningRowNumber > 0)
                {
                    strSql = new StringBuilder();
                    strSql.AppendLine("Insert into WinningRecord(ID,LuckyDrawID,CardNo,Numbers,Number,Ranking,");
                    strSql.AppendLine("Awards,Amount,OID,PeriodOfValidity,IsTake,CreateDate,Creator)");
                    // The expiry is Null when the draw's period is null or -1 and otherwise that
                    // many days after now; IsTake starts at 0 and Creator is the current user ID.
                    strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('WinningRecord'," + CommonFunction.OrgID.ToString() + "),'"
                                    + SqlValue(ds.Tables[0].Rows[winningRowNumber - 1]["LuckyDrawID"].ToString().Trim()) + "','" + SqlValue(CardNo) + "','"
                                    + SqlValue(ds.Tables[0].Rows[winningRowNumber - 1]["Numbers"].ToString().Trim()) + "'," + num + ",'"
                                    + SqlValue(ds.Tables[0].Rows[winningRowNumber - 1]["Ranking"].ToString().Trim()) + "','"
                                    + SqlValue(ds.Tables[0].Rows[winningRowNumber - 1]["Awards"].ToString().Trim()) + "',"
                                    + ds.Tables[0].Rows[winningRowNumber - 1]["Amount"].ToString().Trim() + ","
                                    + ds.Tables[0].Rows[winningRowNumber - 1]["OID"].ToString().Trim() + ","
                                    + (Convert.IsDBNull(ds.Tables[0].Rows[winningRowNumber - 1]["PeriodOfValidity"]) || ds.Tables[0].Rows[winningRowNumber - 1]["PeriodOfValidity"].ToString().Trim() == "-1" ? "Null" : "DateAdd(dd," + ds.Tables[0].Rows[winningRowNumber - 1]["PeriodOfValidity"].ToString().Trim() + ",getdate())")
                                    + ",0,getdate(),'" + CommonFunction.UserID
                                    + "')");
                    if (CommonFunction.DataBaseConnectionType == "2")
                        DbHelper3.ExecuteNonQuery(strSql.ToString());
                    else
                        DbHelper.ExecuteSql(strSql.ToString());
                    // The result becomes the winning number, a comma, then that row's Ranking, so
                    // callers can split it on the comma.
                    num = num + "," + ds.Tables[0].Rows[winningRowNumber - 1]["Ranking"].ToString().Trim();
                }
            }
            return num;
        }
        /// <summary>
        /// 获得抽奖纪录
        /// </summary>
        public DataTable GetWinningRecord(string whereString)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select A.OID,B.OrganizationName as OrgName,A.ID,LuckyDrawID,LuckyDrawName,CardNo,Numbers,Number,");
            strSql.AppendLine("Ranking,Awards,Amount,IsTake,A.PeriodOfValidity,CreateDate,Creator");
            strSql.AppendLine("from WinningRecord A inner join Organization B");
            strSql.AppendLine("on A.OID=B.OrganizationID inner join LuckyDraw C");
            strSql.AppendLine("on A.LuckyDrawID=C.ID");
            if (whereString != string.Empty)
                strSql.AppendLine("where " + whereString);
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获得抽奖纪录
        /// </summary>
        public DataTable GetWinningRecord(string beginDate, string endDate)
        {
            // Style 120 turns CreateDate into yyyy-mm-dd text, so dates given in yyyy-MM-dd form
            // compare as strings and both end days are included.
            string whereString = "Convert(varchar(10),CreateDate,120) between '" + SqlValue(beginDate) + "' and '" + SqlValue(endDate) + "'";
            return GetWinningRecord(whereString);
        }

        /// <summary>
        /// 更新是否领取
        /// </summary>
        public int UpdateIsTale(string winningRecordID, bool isTake)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Update WinningRecord");
            // Returns the number of rows changed, 0 when no record has that ID.
            strSql.AppendLine("set IsTake=" + (isTake ? "1" : "0"));
            strSql.AppendLine("where [ID]='" + SqlValue(winningRecordID) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
        }
        /// <summary>
        /// 判断是否可以抽奖
        /// </summary>
        /// <param name="cardTypeID">卡类型编号</param>
        /// <returns>true:可以 false:不可以</returns>
        public bool CanLuckyDraw(string cardTypeID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select LuckyDrawID ");
            strSql.AppendLine("from LuckyDrawCardType inner join LuckyDraw");
            strSql.AppendLine("on LuckyDrawCardType.LuckyDrawID=LuckyDraw.[ID]");
            // Only draws with IsUsed=1 count.
            strSql.AppendLine("where CardTypeID='" + SqlValue(cardTypeID) + "' and IsUsed=1");
            object luckyDrawID = null;
            if (CommonFunction.DataBaseConnectionType == "2")
                luckyDrawID = DbHelper3.ExecuteScalar2(strSql.ToString());
            else
                luckyDrawID = DbHelper.ExecuteScalar(strSql.ToString());
            // True whenever the scalar call returns a non-null value, that is, when at least one
            // enabled draw includes the card type.
            if (luckyDrawID == null) return false;
            else return true;
        }
    }
}
