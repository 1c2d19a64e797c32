/*
 * Provides the business-layer operations on membership cards. Most methods pass their arguments
 * straight to a MemberDAL.CardInfo held in dal and return its result. The others build SQL text
 * here and run it themselves: when CommonFunction.DataBaseConnectionType is "2" they use
 * DbHelper3, and otherwise DbHelper. Most string arguments spliced into that SQL go through
 * SafeSql first, and CommonFunction.OrgID, CompanyID and CompanyNature limit queries to the
 * current store or add car data. Several methods act together on the card-number pool table
 * CardNoList, and UpdateCardConsume deducts points from the row set that GetCardConsume reads.
 */
using System;
using System.Text;
using System.Data;
using Member.Common;
using Member.MemberDAL;
using Member.MemberModel;
using System.Data.SqlClient;

namespace Member.MemberBLL
{
    /// <summary>
    /// Besides dal the class keeps no state, so each instance works independently on the shared
    /// database.
    /// </summary>
    public class CardInfo
    {
        /// <summary>
        /// This is the data-access object that the pass-through methods delegate to. AddIntro
        /// creates its own local instance with the same name, which shadows this field inside that
        /// method.
        /// </summary>
        private MemberDAL.CardInfo dal = new MemberDAL.CardInfo();
        public CardInfo()
        { }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SafeSql(string value)
        {
            // Doubling each single quote keeps the value inside one SQL string literal, so ab'c
            // becomes ab''c. A null value comes back as null, and C# concatenation turns that into
            // an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        //读取卡状态（挂失或者暂停）
        public bool CardState(string CardNo)
        {
           // The result comes unchanged from the data layer, which decides which stored states
           // count.
           return dal.CardState(CardNo);
        }



        /// <summary>
        /// 从视图中取得卡片次数
        /// </summary>
        /// <returns></returns>
        public DataTable CardServiceTimes()
        {
            // The query has no WHERE clause, so every row the view exposes is returned.
            string strsql = "select * from View_CardServiceTimes";
            DataTable dt = new DataTable();
            // For connection type "2", DbHelper3 fills the table created above in place. The other
            // branch replaces dt with the first table of the DataSet that DbHelper returns, so the
            // empty table is dropped. The methods below repeat this pattern.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strsql, dt);
            }
            else
            {
                dt = DbHelper.Query(strsql).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 通过卡号获取该卡绑定的车牌
        /// </summary>
        public string GetCarNo(string cardno)
        {
            // The selected column and the filter column are Chinese view columns: the plate number
            // and the member card number.
            string sqlstr = "Select 车牌号码 from View_MemberCardInfo where 会员卡号='" + SafeSql(cardno) + "'";
            object obj = string.Empty;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                obj = DbHelper3.ExecuteScalar(sqlstr);
            }
            else
            {
                obj = DbHelper.ExecuteScalar(sqlstr);
            }
            // Null, an empty string and DBNull (whose ToString is empty) all become string.Empty,
            // so a caller cannot tell an unknown card from a card with no plate.
            if (obj == null || obj.ToString() == string.Empty)
            {
                return string.Empty;
            }
            else
            {
                return obj.ToString();
            }
        }

        /// <summary>
        /// 通过会员卡号获取该卡会员的第一辆车的车架号
        /// </summary>
        /// <param name="cardno">会员卡号</param>
        /// <returns></returns>
        public string GetFirstCarVinNo(string cardno)
        {
            StringBuilder strSql = new StringBuilder();
            // TOP 1 has no ORDER BY, so when a member owns several cars the database decides which
            // one is first.
            strSql.AppendLine("SELECT TOP 1 CarVinNo");
            strSql.AppendLine("FROM CarInfo INNER JOIN CardInfo");
            strSql.AppendLine("    ON CarInfo.MemberID=CardInfo.MemberID");
            strSql.AppendLine("WHERE CardInfo.CardNo='" + SafeSql(cardno) + "'");
            object obj = null;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                obj = DbHelper3.ExecuteScalar2(strSql.ToString());
            }
            else
            {
                obj = DbHelper.ExecuteScalar(strSql.ToString());
            }
            // Only null is tested here, but a DBNull result also ends up as an empty string
            // through ToString.
            if (obj == null)
                return string.Empty;
            else
                return obj.ToString();
        }

        /// <summary>
        /// 通过会员卡号获取该卡会员的第一辆车的车牌
        /// </summary>
        /// <param name="cardno">会员卡号</param>
        /// <returns></returns>
        public string GetFirstCarNo(string cardno)
        {
            StringBuilder strSql = new StringBuilder();
            // The join and TOP 1 rule are the same as in GetFirstCarVinNo; only CarNo is selected
            // instead of CarVinNo.
            strSql.AppendLine("SELECT TOP 1 CarNo");
            strSql.AppendLine("FROM CarInfo INNER JOIN CardInfo");
            strSql.AppendLine("    ON CarInfo.MemberID=CardInfo.MemberID");
            strSql.AppendLine("WHERE CardNo='" + SafeSql(cardno) + "'");
            object obj = null;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                obj = DbHelper3.ExecuteScalar2(strSql.ToString());
            }
            else
            {
                obj = DbHelper.ExecuteScalar(strSql.ToString());
            }
            if (obj == null)
                return string.Empty;
            else
                return obj.ToString();
        }

        /// <summary>
        /// 读取SysSeting表
        /// </summary>
        /// <returns></returns>
        public DataTable GetSetting()
        {
            // Every settings row is returned, and callers pick out keyword rows themselves;
            // MustApplicationForm instead reads one keyword through the data layer.
            string strsql = "Select * from SysSeting";
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strsql, dt);
            }
            else
            {
                dt = DbHelper.Query(strsql).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 在会员开卡时增加卡扣次记录
        /// </summary>
        /// <param name="cardno"></param>
        /// <param name="cardtypecode"></param>
        public void AddCardServiceTimes(string cardno, int cardtypecode)
        {
            string strsql = string.Empty;
            // INSERT ... SELECT writes one row per CardServiceItem row of the card type. A type
            // with three items gives the card three rows, and a type with no items inserts nothing
            // without error. Each row gets InitServiceTimes from Times, ServiceTimes 0 and the
            // fixed package-card label as ServiceType.
            strsql = "Insert into CardServiceTimes(CardNo,ServiceItemId,InitServiceTimes,ServiceTimes,Overdue,ServiceType,TypeCode)";
            strsql += " Select '" + SafeSql(cardno) + "',ServiceItem,Times,0,Overdue,'套餐卡',TypeCode from CardServiceItem where TypeCode=" + cardtypecode;
            try
            {
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery(strsql);
                }
                else
                {
                    DbHelper.ExecuteSql(strsql);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// 是否已存在该记录
        /// </summary>
        public bool Exists(string CardNo)
        {
            // This overload takes a card number; the int overload below checks a member ID
            // instead.
            return dal.Exists(CardNo);
        }
        //返回已存在的卡号
        public string ExistsCard(string CardNo)
        {
            // Unlike Exists, this returns a card-number string produced by the data layer rather
            // than a flag.
            return dal.ExistsCard(CardNo);
        }

        /// <summary>
        /// 是否有这个会员id
        /// </summary>
        public bool Exists(int memberid)
        {
            return dal.Exists(memberid);
        }

        /// <summary>
        /// 卡是否挂失
        /// </summary>
        public bool IsLoss(string CardNo)
        {
            return dal.IsLoss(CardNo);
        }
        /// <summary>
        /// 卡是否止付
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public bool IsUntread( string cardNo)
        {
           return dal.IsUntread(cardNo);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(MemberModel.CardInfo model, string comboID)
        {
           return dal.Add(model,comboID);
        }

        /// <summary>
        /// 增加会员购买的积分累积详情
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Points"></param>
        /// <returns></returns>
        public int InsertPointsDetail(string CardNo,string ItemName, int Points, int PointsType)
        {
            // The three InsertPointsDetail overloads differ only in what reaches the data layer.
            // This one sends an item name, the next also sends the chosen package rows, and the
            // third sends no item name.
            return dal.InsertPointsDetail(CardNo,ItemName, Points, PointsType);
        }


        /// <summary>
        /// 增加会员购买的积分累积详情
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Points"></param>
        /// <returns></returns>
        public int InsertPointsDetail(string CardNo, string ItemName, int Points, int PointsType, DataRow[] buyPackage)
        {
            // The buyPackage rows are forwarded as given; this method neither reads nor changes
            // them.
            return dal.InsertPointsDetail(CardNo,ItemName, Points, PointsType,buyPackage);
        }

        /// <summary>
        /// 增加会员的积分累积详情-member积分折现用
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Points"></param>
        /// <param name="PointsType"></param>
        /// <returns></returns>
        public int InsertPointsDetail(string CardNo,int Points, int PointsType)
        {
           // This form has no item name and goes to its own data-layer overload.
           return  dal.InsertPointsDetail(CardNo, Points, PointsType);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(MemberModel.CardInfo model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 更新会员卡积分
        /// </summary>
        /// <param name="CardNo"></param>
        /// <param name="Integral"></param>
        public void UpdateIntegral(string CardNo, decimal Integral)
        {
            dal.UpdateIntegral(CardNo, Integral);
        }


        /// <summary>
        /// 更新会员卡余额
        /// </summary>
        public void UpdateMoney(string CardNo, int Money)
        {
            dal.UpdateMoney(CardNo, Money);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public string Delete(string CardNo)
        {
            // The data layer's string result is returned, not a row count.
            return dal.Delete(CardNo);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public MemberModel.CardInfo GetModel(string CardNo)
        {
            return dal.GetModel(CardNo);
        }


        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetTopList()
        {
            return dal.GetTopList();
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere, string joinString)
        {
            // Both strWhere and joinString go to the data layer without SafeSql.
            return dal.GetList(strWhere, joinString);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAllList()
        {
            // The full list is GetList with an empty filter and an empty join string, so any
            // change in how GetList treats empty strings changes this method too.
            return GetList("", string.Empty);
        }

        /// <summary>
        /// 获得会员积分
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataSet GetIntegral(string strWhere)
        {
            return dal.GetIntegral(strWhere);
        }



        #region  BasicMethod

        /// <summary>
        /// 设置会员卡挂失
        /// </summary>
        public int  SetLoss(string cardno,string why)
        {
            // SetLoss works on a main card number and SetLoss2 on a joined card number; both
            // forward the reason text.
            return dal.SetLoss(cardno,why);
        }

        /// <summary>
        /// 把会员副卡状态置为挂失
        /// </summary>
        public int SetLoss2(string joinCardNo,string why)
        {
            return dal.SetLoss2(joinCardNo, why);
        }


        /// <summary>
        /// 设置停用
        /// </summary>
        public int SetPause(string cardno)
        {
            return dal.SetPause(cardno);
        }

        /// <summary>
        /// 撤销挂失
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public int ReUesCard(string cardno,bool isLoss,string why)
        {
            // isLoss and the reason are forwarded together with the card number, and the int
            // result comes back from the data layer.
            return dal.ReUesCard(cardno,isLoss,why);
        }

        /// <summary>
        /// 撤销挂失(副卡)
        /// </summary>
        /// <param name="joinCardNo"></param>
        /// <param name="why"></param>
        /// <returns></returns>
        public int ReUseCard2(string joinCardNo, string why)
        {
            return dal.ReUseCard2(joinCardNo, why);
        }
        /// <summary>
        /// 挂失补卡
        /// </summary>
        /// <param name="oldCardNo"></param>
        /// <param name="newCardNo"></param>
        /// <returns></returns>
        public int SetToReplenishCard(string oldCardNo, string newCardNo)
        {
            // SetToReplenishCard and SetToReplaceCard both take an old and a new card number;
            // which rows each one moves is decided in the data layer.
            return dal.SetToReplenishCard(oldCardNo, newCardNo);
        }
        /// <summary>
        /// 换卡
        /// </summary>
        /// <param name="oldCardNo"></param>
        /// <param name="newCardNo"></param>
        /// <returns></returns>
        public int SetToReplaceCard(string oldCardNo,string newCardNo)
        {
            return dal.SetToReplaceCard(oldCardNo, newCardNo);
        }

        #endregion  BasicMethod


        public string GetItemValue(string itemname, string wherestring)
        {
            return string.Empty;
        }


        /// <summary>
        /// 获取卡片的剩余余额
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public decimal  GetBalanceMoney(string cardno)
        {
           return dal.GetBalanceMoney(cardno);
        }


        /// <summary>
        /// 获取卡片充值总金额
        /// </summary>
        public int GetSumInMoney(string cardno)
        {
           return dal.GetSumInMoney(cardno);
        }


        /// <summary>
        /// 是否过期
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public bool IsOverdue(string cardno)
        {
            // The end date arrives from the data layer as a string. An empty string counts as not
            // expired, so a card with no end date never expires here.
            string overdate = dal.CardEndDate(cardno);
            if (overdate != string.Empty)
            {
                // A non-empty value is parsed with DateTime.Parse under the current culture, and
                // text it cannot parse throws FormatException. The card counts as expired once the
                // end date is earlier than now, so an end date stored as midnight expires the card
                // from the first second of that day.
                if (DateTime.Compare(DateTime.Parse(overdate), DateTime.Now) < 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 获取指定会员卡的消费记录
        /// </summary>
        /// <param name="CardNo"></param>
        /// <returns></returns>
        public DataTable GetCardConsume(string CardNo)
        {
            // The query keeps rows whose points-period date is today or later, have positive
            // IntegralRemain, have a BillNo not starting with '-', and belong to this card and the
            // current store. Style 120 trims both dates to yyyy-mm-dd text, so comparing the text
            // gives the same order as comparing the dates. There is no ORDER BY, so
            // UpdateCardConsume uses rows in whatever order the database returns them.
            string strsql = "SELECT     ID, BillNo, CardNo, OID, IsIntegral, Integral, CreateDate, Creator, PayType, GivenPart, IsUndo, BalanceIntegral, GenerateTime, state, IntegralRemain,integralPeriod "
            + "FROM CardConsume WHERE  Convert(varchar(10),integralPeriod,120) >= Convert(varchar(10),GETDATE(),120) AND (IntegralRemain > 0 ) AND IntegralRemain is not null  AND Left(BillNo,1)!='-' "
            + "  AND  CardNo='" + SafeSql(CardNo) + "' AND OID=" + CommonFunction.OrgID;
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strsql, dt);
            }
            else
            {
                dt = DbHelper.Query(strsql).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 更新会员卡可用积分的消费记录
        /// </summary>
        public void UpdateCardConsume(string cardno, decimal BalanceIntegral, decimal SumChangeIntegral)
        {
#region  取得整理的卡消费积分记录

            // sumIntegral is the total of points still held in this card's qualifying consume
            // rows.
            DataTable dt = GetCardConsume(cardno);
            decimal sumIntegral = 0M;
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                sumIntegral = sumIntegral + Convert.ToDecimal(dt.Rows[i]["IntegralRemain"].ToString());
            }

            if (BalanceIntegral - sumIntegral <= SumChangeIntegral)//如果计算出来，消费记录中的积分已全部过期

            {
                // The deduction is reduced by the part of the balance that is not held in rows.
                // Example: with a balance of 100, rows totalling 80 and a change of 30, 100-80=20
                // is not above 30, so the change becomes 80-(100-30)=10 and only 10 is taken from
                // rows.
                SumChangeIntegral = sumIntegral - (BalanceIntegral - SumChangeIntegral);
            }
#endregion


#region  计算应扣除的积分
            // Rows are changed only when they hold something and hold at least the deduction;
            // otherwise nothing is written.
            if (sumIntegral >= SumChangeIntegral && sumIntegral > 0)

            {
                // decGetIntegral is a running total of the rows taken so far, starting with the
                // first row.
                decimal decGetIntegral = Convert.ToDecimal( dt.Rows[0]["IntegralRemain"].ToString());//控制扣除的积分界限
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Because the rows hold at least the deduction, the running total reaches it
                    // by the last row at the latest, so Rows[i+1] is read only while a next row
                    // exists. Example: with rows 5, 8 and 10 and a change of 10, row 0 is taken to
                    // reach 13 and set to 0, then row 1 becomes 13-10=3.
                    if (decGetIntegral < SumChangeIntegral)
                    {
                        decGetIntegral = decGetIntegral + Convert.ToDecimal(dt.Rows[i+1]["IntegralRemain"].ToString());
                        dt.Rows[i]["IntegralRemain"] = 0;

                    }
                    else
                    {
                        // Row i keeps the amount left over after the deduction, and all earlier
                        // rows were set to 0.
                        dt.Rows[i]["IntegralRemain"] = decGetIntegral - SumChangeIntegral;

                        // Only rows 0 to i are written back, one UPDATE per row keyed by ID; later
                        // rows keep their stored values.
                        for (int j = 0; j <= i; j++)
                        {
                            string strsql = "update CardConsume set IntegralRemain='" + dt.Rows[j]["IntegralRemain"] + "' where ID='" + dt.Rows[j]["ID"] + "'";
                            if (CommonFunction.DataBaseConnectionType == "2")
                            {
                                DbHelper3.ExecuteNonQuery(strsql);
                            }
                            else
                            {
                                DbHelper.Query(strsql);
                            }
                        }

                        // Stopping here keeps the rows after the one that completed the deduction
                        // untouched.
                        break;
                    }
                }
            }
            #endregion
        }



        /// <summary>
        /// 读取会员卡的特定信息
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public DataTable GetCardInfo(string cardno)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select CardInfo.*,CardType.CardTypeName,CardType.Cardlevel,Organization.OrganizationName,Member.Mobile,Member.MemberID");
            // For the dealership company nature, the select list gains CarNo and CarVinNo, and the
            // matching LEFT JOIN is added below. The two lines must stay together, because the
            // columns need the join. A member with two cars then gives two rows for one card, and
            // a member with no car still gives one row with null car columns.
            if (CommonFunction.CompanyNature == "汽车4S店") strSql.AppendLine(",CarInfo.CarNo,CarInfo.CarVinNo");
            strSql.AppendLine("from CardInfo inner join Member");
            strSql.AppendLine("    on CardInfo.MemberID=Member.MemberID inner join CardType");
            strSql.AppendLine("    on CardInfo.CardTypeCode=CardType.TypeCode inner join Organization");
            strSql.AppendLine("    on Member.OID=Organization.OrganizationID");
            if (CommonFunction.CompanyNature == "汽车4S店") strSql.AppendLine("    LEFT JOIN CarInfo ON Member.MemberID=CarInfo.MemberID");
            strSql.AppendLine("where CardNo='" + SafeSql(cardno) + "'");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strSql.ToString(), dt);
            }
            else
            {
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 根据交班流水号读取卡消费项目表的数据
        /// </summary>
        /// <param name="BillNo_HandOver"></param>
        /// <returns></returns>
        public DataTable GetConsumeItems(string BillNo_HandOver)
        {
            DataTable dt = new DataTable();
            // This reads the item rows of one bill from the *Temporary tables, takes ServiceType
            // from the bill header, and takes the list price from ServiceItem. The INNER JOIN
            // drops items whose ItemCode has no ServiceItem row, and Integral is returned as
            // IntegralRate.
            string strsql = "SELECT CardConsumeItemTemporary.BillNo, CardConsumeTemporary.ServiceType AS ItemType,"
            + " CardConsumeItemTemporary.ServiceItem as ItemName,"
            + " CardConsumeItemTemporary.Number, CardConsumeItemTemporary.Sumfee, CardConsumeItemTemporary.FactSumfee,"
                //费率
            + " CardConsumeItemTemporary.Integral AS IntegralRate, CardConsumeItemTemporary.Discount, ServiceItem.ItemPrice, "
            + "CardConsumeItemTemporary.ItemCode,CardConsumeItemTemporary.GivenPartPerecent,CardConsumeItemTemporary.VIPPrice "
            + "FROM CardConsumeItemTemporary INNER JOIN CardConsumeTemporary ON CardConsumeItemTemporary.BillNo = CardConsumeTemporary.BillNo "
            + "INNER JOIN ServiceItem ON CardConsumeItemTemporary.ItemCode = ServiceItem.ItemCode "
            + "WHERE CardConsumeItemTemporary.BillNo='" + SafeSql(BillNo_HandOver) + "'";
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strsql, dt);
            }
            else
            {
                dt = DbHelper.Query(strsql).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 返回会员信息以(显示维修历史窗口得信息)
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataSet GetCardAndMemberInfo(string cardNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT A.*,B.*,B.FirstName as MemberName,C.CardTypeName,C.CardLevel,D.OrganizationName");
            strSql.AppendLine("FROM CardInfo A INNER JOIN Member B");
            strSql.AppendLine("    ON A.MemberID=B.MemberID INNER JOIN CardType C");
            strSql.AppendLine("    ON A.CardTypeCode=C.TypeCode LEFT JOIN Organization D");
            strSql.AppendLine("    ON B.OID=D.OrganizationID");
            strSql.AppendLine("WHERE A.CardNo='" + SafeSql(cardNo) + "'");
            // For the dealership nature a second SELECT is added to the same batch, so the batch
            // returns two result sets: the card with its member first, then the member's cars.
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                strSql.AppendLine("");
                strSql.AppendLine("SELECT A.*");
                strSql.AppendLine("FROM CarInfo A INNER JOIN Member B");
                strSql.AppendLine("    ON A.MemberID=B.MemberID INNER JOIN CardInfo C");
                strSql.AppendLine("    ON B.MemberID=C.MemberID");
                strSql.AppendLine("WHERE C.CardNo='" + SafeSql(cardNo) + "'");
            }
            return dal.GetCardAndMemberInfo(strSql.ToString());
        }

        /// <summary>
        /// 取得会员卡查询列表
        /// </summary>
        /// <param name="viewname">view名</param>
        /// <param name="wherestring">wherestring特定条件</param>
        /// <returns></returns>
        public DataTable GetCardInfoList(string parentForm, string viewname, string wherestring)
        {
            string strsql = string.Empty;
            // The member-group form gets every view column. Other forms get a fixed list of
            // Chinese-headed columns, so the view must contain all of them. Both are limited to
            // the current OrgID.
            if (parentForm == "ucMemberGroup")
            {
                strsql = "select * from " + viewname + " where OID=" + CommonFunction.OrgID;
            }
            else
            {
                strsql = "Select 选择,会员姓名,性别,会员卡号,车牌号码,是否挂失,联系电话,手机号码,手机号码2,驾驶员联系电话,驾驶员手机号码,卡类型,卡类别,剩余积分,余额,有效期,销售人员,所属分店, 车架号,MemberID,CardNo,OID as 门店编号 from " + viewname + " where OID=" + CommonFunction.OrgID;
            }
            // viewname and wherestring go into the SQL as they are. wherestring follows "and", so
            // it must be a complete condition.
            if (wherestring != string.Empty)
            {
                strsql += " and " + wherestring;
            }
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strsql,dt);
            }
            else
            {
                dt = DbHelper.Query(strsql).Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 取得会员卡查询列表集
        /// </summary>
        /// <param name="viewname">view名</param>
        /// <param name="wherestring">wherestring特定条件</param>
        /// <returns></returns>
        public DataSet GetMemberCardInfo(string parentForm, string viewname, string wherestring)
        {
            StringBuilder strSql = new StringBuilder();
            //只有以下界面要求加载所有门店
            if (parentForm == "ucMemberGroup" || parentForm == "GroupAddMember" || parentForm == "UCGiftSend")
            {
                // The LEFT JOIN to CardInfo keeps members who have no card, with null card
                // columns. IsSelect starts as a bit 0 for selection in the grid.
                strSql.AppendLine("SELECT IsSelect=CAST(0 AS BIT),A.*,A.FirstName as MemberName,B.*,C.CardTypeName,C.CardLevel,D.OrganizationName");
                strSql.AppendLine("FROM Member A LEFT JOIN CardInfo B");
                strSql.AppendLine("	ON A.MemberID=B.MemberID LEFT JOIN CardType C");
                strSql.AppendLine("	ON B.CardTypeCode=C.TypeCode INNER JOIN Organization D");
                strSql.AppendLine("	ON A.OID=D.OrganizationID");
                if (wherestring != string.Empty)
                {
                    strSql.AppendLine(" where ");
                    // wherestring itself is changed to include A.state=1, so the car subquery
                    // below applies the same filter as the member query. After this if/else
                    // wherestring is never empty, so the car subquery always gets its WHERE.
                    wherestring += "and A.state=1  ";
                    strSql.AppendLine(wherestring);
                }
                else
                {
                    wherestring = "A.state=1  ";
                    strSql.AppendLine(" where " + wherestring);
                }
                if (CommonFunction.CompanyNature == "汽车4S店")
                {
                    strSql.AppendLine("SELECT CarInfo.* FROM CarInfo");
                    // The subquery repeats the member joins so that the car rows belong to the
                    // members the first result set would list.
                    strSql.AppendLine("WHERE MemberID IN (SELECT A.MemberID");
                    strSql.AppendLine("FROM Member A LEFT JOIN CardInfo B");
                    strSql.AppendLine("	ON A.MemberID=B.MemberID LEFT JOIN CardType C");
                    strSql.AppendLine("	ON B.CardTypeCode=C.TypeCode INNER JOIN Organization D");
                    strSql.AppendLine("	ON A.OID=D.OrganizationID");
                    if (wherestring != string.Empty) strSql.AppendLine("where " + wherestring);
                    strSql.AppendLine(")");
                }
            }
            //以下界面只加载当前门店
            else
            {
                strSql.AppendLine("SELECT IsSelect=CAST(0 AS BIT),A.*,A.FirstName as MemberName,B.*,C.CardTypeName,C.CardLevel,D.OrganizationName");
                strSql.AppendLine("FROM Member A LEFT JOIN CardInfo B");
                strSql.AppendLine("	ON A.MemberID=B.MemberID LEFT JOIN CardType C");
                strSql.AppendLine("	ON B.CardTypeCode=C.TypeCode INNER JOIN Organization D");
                strSql.AppendLine("	ON A.OID=D.OrganizationID");
                // This branch always requires A.state=1 and the current OrgID, and appends any
                // caller filter with AND.
                strSql.AppendLine("WHERE A.state=1 and A.OID=" + CommonFunction.OrgID.ToString());
                if (wherestring != string.Empty) strSql.AppendLine("    AND " + wherestring);
                if (CommonFunction.CompanyNature == "汽车4S店")
                {
                    strSql.AppendLine("");
                    strSql.AppendLine("SELECT CarInfo.* FROM CarInfo");
                    strSql.AppendLine("WHERE MemberID IN (SELECT A.MemberID");
                    strSql.AppendLine("FROM Member A LEFT JOIN CardInfo B");
                    strSql.AppendLine("	ON A.MemberID=B.MemberID LEFT JOIN CardType C");
                    strSql.AppendLine("	ON B.CardTypeCode=C.TypeCode INNER JOIN Organization D");
                    strSql.AppendLine("	ON A.OID=D.OrganizationID");
                    // This car subquery filters by store and by the caller's condition, without
                    // the state condition the member query uses.
                    strSql.AppendLine("WHERE A.OID=" + CommonFunction.OrgID.ToString());
                    if (wherestring != string.Empty) strSql.AppendLine(" and " + wherestring);
                    strSql.AppendLine(")");
                }
            }
            return dal.GetMemberCardInfo(strSql.ToString());
        }

        /// <summary>
        /// 添加会员介绍人卡和被介绍人卡的记录
        /// </summary>
        /// <param name="introname">介绍人名称</param>
        /// <param name="introcard">介绍人卡号</param>
        /// <param name="reintrocard">被介绍人卡号</param>
        /// <param name="isAdd">1 增加 2 去除</param>
        public void AddIntro(string introname, string introcard, string reintrocard, int isAdd)
        {

            MemberDAL.CardInfo dal = new MemberDAL.CardInfo();
            // getPoints receives introcard untrimmed, while the procedure call below receives the
            // trimmed card numbers.
            int points = dal.getPoints(introcard);
            // Arguments go to IntroAddIntegral in this order: introducer card, introduced card,
            // current user ID, introducer name, isAdd (1 adds, 2 removes, per the parameter doc),
            // store ID and points.
            string strsql = "execute IntroAddIntegral '" + SafeSql(introcard.Trim()) + "','" + SafeSql(reintrocard.Trim()) + "','" + CommonFunction.UserID + "','" + SafeSql(introname) + "'," + isAdd.ToString() + "," + CommonFunction.OrgID.ToString() + "," + points + "";
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery(strsql);
            }
            else
            {
                DbHelper.ExecuteSql(strsql);
            }
        }

        /// <summary>
        /// 修改附属卡号
        /// </summary>
        /// <param name="CardNo">附属卡是哪张卡号的详细情况</param>
        /// <param name="JoinCard">具体那张卡号</param>
        public void UpdateCardInfoJoin(string CardNo, string JoinCard)
        {
            // Appends the attached-card label and the joined card number to Remark, putting a
            // comma first only when Remark already has text. For example, a Remark of x and a
            // JoinCard of 123 give x,附属卡号:123, while an empty Remark gives just 附属卡号:123.
            string strsql = "Update CardInfo set Remark=Remark +(case when len(Remark)=0 then '' else ',' end)+ '附属卡号:" + SafeSql(JoinCard) + "' where CardNo='" + SafeSql(CardNo) + "'";
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery(strsql);
            }
            else
            {
                DbHelper.ExecuteSql(strsql);
            }
        }

        /// <summary>
        /// 获取会员的介绍人
        /// </summary>
        /// <param name="reintro">被介绍人卡号</param>
        public void GetIntro(string reintro, out string introname, out string introcard)
        {
            string strsql = "Select * from CardIntro where ReIntroCard='" + SafeSql(reintro) + "'";
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strsql, dt);
            }
            else
            {
                dt = DbHelper.Query(strsql).Tables[0];
            }
            // Only the first matching CardIntro row is used. With no match both out values are
            // empty strings, so callers can test for empty rather than null.
            if (dt.Rows.Count > 0)
            {
                introname = dt.Rows[0]["IntroName"].ToString();
                introcard = dt.Rows[0]["IntroCard"].ToString();
            }
            else
            {
                introname = string.Empty;
                introcard = string.Empty;
            }
        }

        /// <summary>
        /// 取得一个会员卡发行池中的卡号
        /// </summary>
        /// <returns></returns>
        public string GetEncodeCardNo()
        {
            // This takes the first unpublished number in the pool and does not mark it;
            // DeleteCardNo later sets IsPublish=1 when the number is issued.
            string strsql = "Select top 1 CardNo from CardNoList where IsPublish=0";
            string cardno = string.Empty;
            try
            {
                DataTable dt = new DataTable();
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.Query(strsql, dt);
                }
                else
                {
                    dt = DbHelper.Query(strsql).Tables[0];
                }
                // When no unpublished number is left, the method returns string.Empty.
                if (dt.Rows.Count > 0)
                {
                    cardno = dt.Rows[0]["CardNo"].ToString();
                }
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery(strsql);
                }
                else
                {
                    DbHelper.ExecuteSql(strsql);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return cardno;

        }


        /// <summary>
        /// 取得一个加密的厂商号
        /// </summary>
        /// <returns></returns>
        public string GetDecryptionCardNo(string oldCardNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Unlocking the caller's previous number first puts it back in the pool, so the pick
            // below may hand out that same number again.
            strSql.AppendLine("UPDATE CardNoList SET IsLock=0 WHERE DecryptionCardNo='" + SafeSql(oldCardNo) + "'");
            strSql.AppendLine("DECLARE @CardNo varchar(50)");
            // The pick skips published rows and locked rows, but treats a NULL IsLock as unlocked.
            strSql.AppendLine("SELECT top 1 @CardNo=DecryptionCardNo from CardNoList where IsPublish=0 AND (IsLock=0 OR IsLock IS NULL)");
            // The chosen row is locked in the same batch so that later calls skip it until
            // LockCardNo or another call here unlocks it. If nothing qualified, @CardNo stays
            // NULL, this UPDATE matches nothing, and the final SELECT returns DBNull, which
            // becomes an empty string below.
            strSql.AppendLine("UPDATE CardNoList SET IsLock=1 WHERE DecryptionCardNo=@CardNo");
            strSql.AppendLine("SELECT @CardNo as DecryptionCardNo");
            string cardno = string.Empty;
            try
            {
                DataTable dt = new DataTable();
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.Query(strSql.ToString(), dt);
                }
                else
                {
                    dt = DbHelper.Query(strSql.ToString()).Tables[0];
                }
                if (dt.Rows.Count > 0)
                {
                    cardno = dt.Rows[0]["DecryptionCardNo"].ToString();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return cardno;
        }


        /// <summary>
        /// 发行卡号（删除）
        /// </summary>
        /// <param name="CardNo"></param>
        public string DeleteCardNo(string CardNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Nothing is deleted here. The method finds unpublished pool rows whose
            // DecryptionCardNo ends with the given 7 characters and starts with the 8-character
            // CompanyID; for example, cardNo 0001234 matches a value ending in 0001234. A cardNo
            // that is not exactly 7 characters long never matches.
            strSql.AppendLine("select CardNo from CardNoList where Right(DecryptionCardNo,7)='" + SafeSql(CardNo) + "' and Left(DecryptionCardNo,8)='" + CommonFunction.CompanyID + "' and IsPublish=0");
            // The UPDATE comes after the SELECT so that the SELECT still sees IsPublish=0; the
            // returned value is that SELECT's CardNo.
            strSql.AppendLine("Update CardNoList set IsPublish=1 where Right(DecryptionCardNo,7)='" + SafeSql(CardNo) + "' and Left(DecryptionCardNo,8)='" + CommonFunction.CompanyID + "' and IsPublish=0");
            object obj = null;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                obj = DbHelper3.ExecuteScalar2(strSql.ToString());
            }
            else
            {
                obj = DbHelper.ExecuteScalar(strSql.ToString());
            }
            if (obj == null)
                return string.Empty;
            else
                return obj.ToString();
        }


        /// <summary>
        /// 发行卡号（删除）
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="cardID"></param>
        public void  DeleteCardNo(string cardNo, string cardID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("UPDATE CardNoList");
            // Uses the same matching rule as the other overload, but also stores the IC card ID
            // and returns nothing.
            strSql.AppendLine("SET IsPublish=1,ICCardID='" + SafeSql(cardID) + "'");
            strSql.AppendLine("WHERE Right(DecryptionCardNo,7)='" + SafeSql(cardNo) + "' and Left(DecryptionCardNo,8)='" + CommonFunction.CompanyID + "' and IsPublish=0");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            }
            else
            {
                DbHelper.ExecuteSql(strSql.ToString());
            }
        }


        /// <summary>
        /// 取得会员卡类型的套餐
        /// </summary>
        /// <param name="cardtypecode"></param>
        /// <returns></returns>
        public DataTable GetCardComboItem(int cardtypecode)
        {
            // Lists every ServiceItem. Items that the card type configures in CardPresentItem get
            // Selected 1 and UseTimes=Times; all other items get 0 and 0. Matching uses both
            // ItemName and ItemType, and the derived table already filters on the type, so a null
            // CardTypeCode means no match.
            string strsql = "select Selected=(case when CardTypeCode is null then cast(0 as bit) else cast(1 as bit) end), ServiceItem.ItemName,"
                + "ServiceItem.ItemType,ItemPrice, UseTimes=(case when CardTypeCode is null then 0 else Times end) from ServiceItem "
                + "left join (select ItemType,ItemName,CardTypeCode,Times from CardPresentItem where CardTypeCode=" + cardtypecode + ") as CardPresentItem "
                + "on ServiceItem.ItemName=CardPresentItem.ItemName and ServiceItem.ItemType=CardPresentItem.ItemType";
            try
            {
                DataTable dt = new DataTable();
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.Query(strsql, dt);
                }
                else
                {
                    dt = DbHelper.Query(strsql).Tables[0];
                }
                return dt;
            }
            catch (SqlException err)
            {
                throw err;
            }

        }


        /// <summary>
        /// 取得会员卡类型的赠送项目
        /// </summary>
        /// <param name="cardtypecode"></param>
        /// <returns></returns>
        public DataTable GetCardPresentItem(int cardtypecode)
        {
            // Works like GetCardComboItem, but CardPresentItem.ItemName is matched against the
            // composite name(type). For example, item Wash of type Car matches a present row named
            // Wash(Car), and that composite is also returned as ServiceItem.
            string strsql = "select Selected=(case when CardTypeCode is null then cast(0 as bit) else cast(1 as bit) end), ServiceItem=ServiceItem.ItemName+'('+ServiceItem.ItemType+')',"
                + "ServiceItem.ItemName,ServiceItem.ItemType,ItemPrice, UseTimes=(case when CardTypeCode is null then 0 else Times end) from ServiceItem "
                + "left join (select ItemName,CardTypeCode,Times from CardPresentItem where CardTypeCode=" + cardtypecode + ") as CardPresentItem "
                + "on ServiceItem.ItemName+'('+ServiceItem.ItemType+')'=CardPresentItem.ItemName";
            try
            {
                DataTable dt = new DataTable();
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.Query(strsql, dt);
                }
                else
                {
                    dt = DbHelper.Query(strsql).Tables[0];
                }
                return dt;
            }
            catch (SqlException err)
            {
                throw err;
            }
        }

        /// <summary>为套餐卡替换套餐可用内容</summary>
        public DataTable GetCardPresentItem(int cardTypeCode, string cardNo)
        {
            StringBuilder sb = new StringBuilder();
            // Sums Times for each item, type, ChooseDate and CycleTime across this card's package
            // rows, and shows each group as name(type),N次 text with IsSelect 0.
            sb.AppendLine("select IsSelect=CAST( 0 AS bit ),ItemName+'('+ItemType+')'+','+cast(Times as varchar(50))+'次' as ItemName,ChooseDate,CycleTime");
            sb.AppendLine("from (select ItemName,ItemType,Times=Sum(Times),ChooseDate,CycleTime");
            sb.AppendLine("from CardComboService inner join ");
            sb.AppendLine("RecordSalesPackage on CardComboService.SalesPackageID=RecordSalesPackage.ID");
            // A package counts if its CreateDate or EndDate is NULL, or if it started on or before
            // today and EndDate plus one day is after today. Adding a day keeps the end date
            // itself valid through that whole day.
            sb.AppendLine(" where ((RecordSalesPackage.CreateDate IS NULL OR RecordSalesPackage.EndDate IS NULL) OR Convert(varchar(10),CreateDate,120)<=Convert(varchar(10),getdate(),120)");
            sb.AppendLine(" and Convert(varchar(10),dateadd(dd,1,RecordSalesPackage.EndDate),120)>Convert(varchar(10),getdate(),120))");
            // Rows with Times of 0 or less, or with a BillNo starting with '-', are left out
            // before summing.
            sb.AppendLine(" and CardComboService.CardNo='" + SafeSql(cardNo) + "' and Times>0 and left(BillNo,1)<>'-'");
            sb.AppendLine(" and RecordSalesPackage.OID=" + CommonFunction.OrgID.ToString());
            sb.AppendLine("group by ItemType,ItemName,ChooseDate,CycleTime) A");
            try
            {
                DataTable dt = new DataTable();
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.Query(sb.ToString(), dt);
                }
                else
                {
                    dt = DbHelper.Query(sb.ToString()).Tables[0];
                }
                return dt;
            }
            catch (SqlException err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 卡止付
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="why"></param>
        ///  <param name="balanceMoney"></param>
        ///   <param name="balanceGiven"></param>
        /// <returns></returns>
        public string Untread(string cardNo, string why, decimal balanceMoney, decimal balanceGiven)
        {
            // The balances are passed along with the reason; the data layer's string result is
            // returned unchanged.
            return dal.Untread(cardNo, why, balanceMoney, balanceGiven);
        }

        /// <summary>
        /// 更新会员分组
        /// </summary>
        /// <param name="memberID">会员ID</param>
        /// <param name="oldGroupID">原组ID</param>
        /// <param name="newGroupID">新组ID</param>
        public void UpdateGroupMember(string memberID, string oldGroupID, string newGroupID)
        {
            dal.UpdateGroupMember(memberID, oldGroupID, newGroupID);
        }

        /// <summary>
        /// 读取欠工本费的卡
        /// </summary>
        /// <param name="whereStr"></param>
        /// <returns></returns>
        public DataSet GetOweNickInsurance(string whereStr)
        {
            return dal.GetOweNickInsurance(whereStr);
        }

        /// <summary>
        /// 是否有读取申请单必须填写的配置
        /// </summary>
        /// <returns></returns>
        public bool MustApplicationForm()
        {
            StringBuilder strSql = new StringBuilder();
            // The SQL is built here but executed by the data layer, which returns the Value as a
            // string.
            strSql.AppendLine("SELECT [Value] FROM SysSeting WHERE KeyWord='MustApplicationForm'");
            string returnValue = dal.MustApplicationForm(strSql.ToString());
            // Only the exact string "1" means the form is required; any other returned value gives
            // false.
            if (returnValue == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 锁住卡号
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="isLock">是否锁定</param>
        public void LockCardNo(string cardNo,bool isLock)
        {
            StringBuilder strSql = new StringBuilder();
            // With IC cards the pool row is keyed by DecryptionCardNo, the same key
            // GetDecryptionCardNo locks; otherwise it is keyed by CardNo.
            if (CommonFunction.IsICCard)
            {
                strSql.AppendLine("UPDATE CardNoList SET IsLock=" + (isLock ? "1" : "0") + " WHERE DecryptionCardNo='" + SafeSql(cardNo) + "'");
            }
            else
            {
                strSql.AppendLine("UPDATE CardNoList SET IsLock=" + (isLock ? "1" : "0") + " WHERE CardNo='" + SafeSql(cardNo) + "'");
            }
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            }
            else
            {
                DbHelper.ExecuteSql(strSql.ToString());
            }
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int AddCardNoList(MemberModel.CardNoList model)
        {
            return dal.AddCardNoList(model);
        }

        /// <summary>
        /// 取得会员卡列表
        /// </summary>
        /// <param name="Cardno"></param>
        /// <param name="IsPublish"></param>
        /// <returns></returns>
        public bool GetCardNoList(string Cardno, int IsPublish)
        {
            // Despite its name this returns a flag from the data layer, not a list.
            return dal.GetCardNoList(Cardno,IsPublish);
        }

        public string GetDecryptionCardNo2(string Cardno)
        {
            return dal.GetDecryptionCardNo2(Cardno);
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public int DeleteCardNoList(string cardno)
        {
            return dal.DeleteCardNoList(cardno);
        }

        //-----以下是quanovel要求的添加的方法-------上面是方法是标准版的方法-------------------------------
        /**
         * 说明:quanovel一次只升降一级
         * @function 添加方法，getMinDateFromCardInfo（方法名），方法用途：得到数据库中记录保级升降级的时间
         * @date 2011/01/20
         */
        public object getMinDateFromCardInfo()
        {
            return dal.getMinDateFromCardInfo();
        }

        /**
          * 说明：quanovel
          * @function 添加方法，getCardInfo_quanovel（方法名），方法用途：得到做保级升降级功能的时所需要的数据
          * @date 2011/01/20
        */
        public DataSet getCardInfo_quanovel()
        {
            return dal.getCardInfo_quanovel();
        }

        /**
          * 说明：quanovel  @function 添加方法，getNew_PointsDetail_quanovel，
          * 方法用途：在保级功能中，要按时间段做固定情况下的积分计算，比如在今天（在程序里的时间，不是电脑的时间）齐前三年，累计积分，
          * 一个月内的积分等等，通过该方法得到数据集，然后计算，来决定升或降
          * @date 2011/1/20
         */
        public DataSet getNew_PointsDetail_quanovel(string cardNo, DateTime statDate, DateTime endDate)
        {
            // The date range goes to the data layer as DateTime values, and the DataSet comes back
            // unchanged for the caller's level calculation.
            return dal.getNew_PointsDetail_quanovel(cardNo, statDate, endDate);
        }

        /**
          * 说明：quanovel  @function 添加方法，getKeepPoints_quanovel，
          * 方法用途：在保级功能中，要按时间段做固定情况下的积分计算，比如在今天（在程序里的时间，不是电脑的时间）齐前三年，累计积分，
          * 一个月内的积分等等，通过该方法得到数据集，然后计算，来决定升或降
          * @date 2011/1/20
         */
        public DataSet getKeepPoints_quanovel()
        {
            return dal.getKeepPoints_quanovel();
        }

        /**
          * 说明：quanovel  @function 添加方法，getKeepPoints_quanovel，
          * 方法用途：在保级功能中，要按时间段做固定情况下的积分计算，比如在今天（在程序里的时间，不是电脑的时间）齐前三年，累计积分，
          * 一个月内的积分等等，通过该方法得到数据集，然后计算，来决定升或降
          * @date 2011/1/20
         */
        public DataSet getKeepPoints_quanovel(string cardTypeName)
        {
            // The overloads select keep-level points by card-type name, by card-type code, or with
            // no filter.
            return dal.getKeepPoints_quanovel(cardTypeName);
        }


        /**
          * 说明：quanovel  @function 添加方法，getKeepPoints_quanovel，
          * 方法用途：在保级功能中，要按时间段做固定情况下的积分计算，比如在今天（在程序里的时间，不是电脑的时间）齐前三年，累计积分，
          * 一个月内的积分等等，通过该方法得到数据集，然后计算，来决定升或降
          * @date 2011/1/20
         */
        public DataSet getKeepPoints_quanovel(int CardTypeCode)
        {
            return dal.getKeepPoints_quanovel(CardTypeCode);
        }

        /// <summary>
        /// Forwards the card number and the new level; the int result comes from the data layer.
        /// </summary>
        public int KeepLevel_Method_quanovel(string CardNo, int NewLevel)
        {
            return dal.KeepLevel_Method_quanovel(CardNo, NewLevel);
        }

        /**
          * 说明：quanovel  
          * @function 添加方法，getKeepLevel_parameter_quanovel，方法用途：取出保持点积分升级降级的参数，用于保存到记录表
          * @date 2011/1/20 
         */
        public DataSet getKeepLevel_parameter_quanovel()
        {
            return dal.getKeepLevel_parameter_quanovel();
        }

        /// <summary>
        /// Hands the whole keep-level record model to the data layer to store.
        /// </summary>
        public int RecordKeepLevel_quanovel(RecordKeepLevel keepLevelModel)
        {
            return dal.RecordKeepLevel_quanovel(keepLevelModel);
        }

        /**
          * 说明：quanovel  @function 添加方法，UpdateKeepLevel_flag_quanovel，方法用途：修改通过 来宾积分升级降级方法生成的记录在建行卡管理中的标识
          * @date 2011/1/20 
         */
        public int UpdateKeepLevel_flag_quanovel(string KeepLevel_flag, int flag)
        {
            return dal.UpdateKeepLevel_flag_quanovel(KeepLevel_flag, flag);
        }

        public DataSet getKeepLevel_flagInfo()
        {
            return dal.getKeepLevel_flagInfo();
        }

        /**
          * 说明：quanovel  @function 添加方法，getKeepLevel_flagInfo_Update，方法用途：判断数据库是否已有相应的某个标识，有，则取得这个数据集进行升级降级操作前的判断
          * ，没有则进行新增操作
          * @date 2011/1/20 
         */
        public DataSet getKeepLevel_flagInfo_Update(string CardNo, int flag)
        {
            // The Update and Insert variants take the same card number and flag and differ only in
            // the data-layer query they call.
            return dal.getKeepLevel_flagInfo_Update(CardNo, flag);
        }

        /**
          * 说明：quanovel  @function 添加方法，getKeepLevel_flagInfo_Insert，方法用途：判断数据库是否已有相应的某个标识，有，则取得这个数据集进行升级降级操作前的判断
          * ，没有则进行新增操作
          * @date 2011/1/20 
         */
        public DataSet getKeepLevel_flagInfo_Insert(string CardNo, int flag)
        {
            return dal.getKeepLevel_flagInfo_Insert(CardNo, flag);
        }

        /**
          * 说明：quanovel  @function 添加方法，UpdateKeepLevel_Setting，
          * 方法用途：保级功能，是否要重新设置当前等级的生效时间和失效时间（指CardInfo）
          * @date 2011/1/20 
         */
        public int UpdateKeepLevel_Setting(int flag)
        {
            // This overload takes only an int flag; the overload below sets a setting value by
            // keyword.
            return dal.UpdateKeepLevel_Setting(flag);
        }

        /**
          * 说明：quanovel  @function 添加方法，getKeepLevel_Detail_quanovel，方法用途：取得保级功能详细信息
          * @date 2011/1/20 
         */
        public DataSet getKeepLevel_Detail_quanovel()
        {
            return dal.getKeepLevel_Detail_quanovel();
        }

        public int UpdateKeepLevel_Setting(string keyWord, string value)
        {
            return dal.UpdateKeepLevel_Setting(keyWord, value);
        }

        /// <summary>
        /// 得到 quanovel 项目－增加积分明细记录
        /// </summary>
        /// <param name="OID">门店ID</param>
        /// <returns>返回指定门店的当天所有积分明细记录</returns>
        public System.Data.DataSet getPointsDetail(int OID)
        {
            return dal.getPointsDetail(OID);
        }

        /// <summary>
        /// 得到 quanovel 项目－增加积分明细记录
        /// </summary>
        /// <param name="OID">门店ID</param>
        /// <returns>返回指定门店指定时间段的积分明细记录</returns>
        public System.Data.DataSet getPointsDetail(int OID, string startDate, string endDate)
        {
            // The start and end dates are passed as strings, in whatever format the data layer's
            // query accepts.
            return dal.getPointsDetail(OID, startDate, endDate);
        }


        /**
         * 说明：quanovel
         * 功能：跨等级升级提醒功能
         * function：业务处理类--quanovel项目/getMaxMinLevelByCardType_quanovel（根据用户选择的卡类别，得到卡的最大和最小等级）
         * 日期：2011/01/30
        */
        public System.Data.DataSet getMaxMinLevelByCardType_quanovel(string cardTypeName)
        {
            return dal.getMaxMinLevelByCardType_quanovel(cardTypeName);
        }

        /**
         * 说明：quanovel
         * 功能：查找是否有在指定的卡类别的指定等级
         * function：业务处理类--quanovel项目/getExtSameCardLevel_quanovel
         * 日期：2011/01/30
        */
        public DataSet getExtSameCardLevel_quanovel(string cardTypeName, string cardTypeCode)
        {
            // Both the type name and the type code are passed through as strings.
            return dal.getExtSameCardLevel_quanovel(cardTypeName, cardTypeCode);
        }
        /// <summary>
        /// 通过电话手机号获取卡信息 quanovel 
        /// </summary>
        /// <param name="strMobile">电话或手机号</param>
        /// <returns></returns>
        public DataSet getCardIfnbyMobile(string strMobile)
        {
            return dal.getCardIfnbyMobile(strMobile);
        }
/// <summary>
/// 替换短信模板里的特定信息
/// </summary>
/// <param name="SmsContent"></param>
/// <param name="CustomerName"></param>
/// <param name="Points"></param>
/// <param name="balanceMoney"></param>
/// <returns></returns>
        public string SetMessage(string SmsContent, string CustomerName, decimal Points, decimal balanceMoney)
        {
            // Replace changes every occurrence of each placeholder; the IndexOf checks only skip
            // the call when a placeholder is absent. For example, [姓名] got [本次赠送积分] with name X
            // and Points 20.50M gives X got 20.50, because decimal ToString keeps the scale.
            if (SmsContent.IndexOf("[姓名]") >= 0)
                SmsContent = SmsContent.Replace("[姓名]", CustomerName);
            if (SmsContent.IndexOf("[本次赠送积分]") >= 0)
                SmsContent = SmsContent.Replace("[本次赠送积分]", Points.ToString());
            if (SmsContent.IndexOf("[剩余积分]") >= 0)
            {
                // The remaining-points placeholder is filled from the balanceMoney argument.
                SmsContent = SmsContent.Replace("[剩余积分]", balanceMoney.ToString());
            }

            return SmsContent;
        }
    }
}
