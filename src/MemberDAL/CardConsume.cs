/*
 * Writes and reads member consumption bills. Add saves a bill through a stored procedure. Delete
 * voids a bill and reverses its effects on the card. GetMaxBillNo computes the next daily bill
 * number. The other methods look up bill items, gifts, promotions and whether a bill already
 * exists for a repair order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    public class CardConsume
    {
        /// <summary>
        /// 增加一条消费单（经 UP_CardConsume_ADD），返回编号
        /// </summary>
        public int Add(Member.MemberModel.CardConsume model)
        {
            // The batch runs the procedure and then selects @@IDENTITY. That is the last identity
            // value created on this connection, and it is returned as the new ID.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("execute UP_CardConsume_ADD @CardNo,@BillNo,@IsIntegral,@Integral,@SumFee,@DiscountFee,@Remark,@Creator,@OID,@SaleMan,@PayType,");
            strSql.AppendLine("@GivenPart,@IsUndo,@ServiceType,@CurrentCourse,@BalanceMoney,@BalanceIntegral,@MaintenanceBillNo,@SourceDB,@CardTypeCode,@DiscountPrice,");
            strSql.AppendLine("@NoduleNumber,@CardConsumeTemporaryID,@IniGivenPart,@CarID,@PointsDeductionMoney,@PointsDeductionIntegral,@Returnmoney,@BeforeBalanceMoney");
            strSql.AppendLine("select @@IDENTITY");
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo), new SqlParameter("@BillNo", model.BillNo),
                new SqlParameter("@IsIntegral", model.IsIntegral), new SqlParameter("@Integral", model.Integral),
                new SqlParameter("@SumFee", model.SumFee), new SqlParameter("@DiscountFee", model.DiscountFee),
                new SqlParameter("@Remark", model.Remark), new SqlParameter("@Creator", model.Creator),
                new SqlParameter("@OID", model.OrgID), new SqlParameter("@SaleMan", model.SaleMan),
                new SqlParameter("@PayType", model.PayType), new SqlParameter("@GivenPart", model.GivenPart),
                new SqlParameter("@IsUndo", model.IsUndo), new SqlParameter("@ServiceType", model.ServiceType),
                new SqlParameter("@CurrentCourse", model.CurrentCourse), new SqlParameter("@BalanceMoney", model.BalanceMoney),
                new SqlParameter("@BalanceIntegral", model.BalanceIntegral), new SqlParameter("@MaintenanceBillNo", model.MaintenanceBillNo),
                new SqlParameter("@SourceDB", model.SourceDB), new SqlParameter("@CardTypeCode", model.CardTypeCode),
                new SqlParameter("@DiscountPrice", model.DiscountPrice), new SqlParameter("@NoduleNumber", model.NoduleNumber),
                new SqlParameter("@CardConsumeTemporaryID", model.CardConsumeTemporaryID == null ? null : model.CardConsumeTemporaryID.ToString()),
                new SqlParameter("@IniGivenPart", model.IniGivenPart), new SqlParameter("@CarID", model.CarID == null ? null : model.CarID.ToString()),
                new SqlParameter("@PointsDeductionMoney", model.PointsDeductionMoney), new SqlParameter("@PointsDeductionIntegral", model.PointsDeductionIntegral),
                new SqlParameter("@Returnmoney", model.Returnmoney), new SqlParameter("@BeforeBalanceMoney", model.BeforeBalanceMoney) };
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), parameters));
        }

        /// <summary>
        /// 作废消费单：记下原因，退回会员卡扣除的余额（开卡赠送金付的部分退回开卡赠送金）、赠送金、积分与累计消费
        /// </summary>
        public string Delete(int ID, string why)
        {
            // Reads the bill only while it is not yet voided. A missing or already voided bill
            // leaves @CardNo NULL, so the else branch never runs twice for the same bill.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @CardNo varchar(50),@PayType nvarchar(20),@Money money,@Given money,@IniGiven money,@Integral decimal(18,2),@Deduction decimal(18,2)");
            strSql.AppendLine("select @CardNo=CardNo,@PayType=PayType,@Money=DiscountPrice,@Given=GivenPart,@IniGiven=isnull(IniGivenPart,0),@Integral=Integral,@Deduction=PointsDeductionIntegral");
            strSql.AppendLine("from CardConsume where ID=@ID and IsUndo=0");
            strSql.AppendLine("if @CardNo is null");
            strSql.AppendLine("    select '该消费单不存在或已作废'");
            strSql.AppendLine("else");
            strSql.AppendLine("begin");
            // IntegralRemain is set to 0 so the voided bill no longer counts as holding points.
            strSql.AppendLine("    update CardConsume set IsUndo=1,Remark=@Why,IntegralRemain=0 where ID=@ID");
            // The part paid from the opening gift goes back to the card's earliest IniPresent row,
            // meaning the one with the smallest ID.
            strSql.AppendLine("    update IniPresent set BalanceGivenMoney=BalanceGivenMoney+@IniGiven where ID=(select min(ID) from IniPresent where CardNo=@CardNo)");
            // Money is refunded only for card payments, and the opening-gift share is excluded.
            // For example, DiscountPrice 280 with IniGivenPart 50 adds 230 here, and the other 50
            // goes back to IniPresent.
            strSql.AppendLine("    update CardInfo set BalanceMoney=BalanceMoney+(case when @PayType in ('会员卡','卡付') then @Money-@IniGiven else 0 end),");
            // Removes the points the bill earned and returns the points it spent. For example,
            // Integral 280 with a deduction of 100 lowers BalanceIntegral by 180.
            strSql.AppendLine("        BalanceGiven=BalanceGiven+@Given,SumIntegral=SumIntegral-@Integral,BalanceIntegral=BalanceIntegral-@Integral+@Deduction,");
            strSql.AppendLine("        TotalConsume=TotalConsume-@Money,ConsumeTimes=ConsumeTimes-1 where CardNo=@CardNo");
            strSql.AppendLine("    select '成功'");
            strSql.AppendLine("end");
            // The result is the message text selected by whichever branch ran.
            return DbHelper.ExecuteScalar(strSql.ToString(), new SqlParameter("@ID", ID), new SqlParameter("@Why", why)).ToString();
        }

        /// <summary>
        /// 消费单扣除的套餐项目
        /// </summary>
        public DataSet GetComboItem(string billNo)
        {
            return DbHelper.Query("select * from CardPresentedItem where ConsumeBillNo=@BillNo", new SqlParameter("@BillNo", billNo));
        }

        /// <summary>
        /// 消费明细（BLL 给出整条查询）
        /// </summary>
        public DataSet GetConsumeItem(string strSql)
        {
            return DbHelper.Query(strSql);
        }

        /// <summary>
        /// 会员卡最近一次（未作废的）消费
        /// </summary>
        public DataTable GetLastConsumeRecord(string cardNo)
        {
            // When two bills have the same CreateDate, the one with the higher ID counts as the
            // latest.
            return DbHelper.Query("select top 1 * from CardConsume where CardNo=@CardNo and IsUndo=0 order by CreateDate desc,ID desc",
                new SqlParameter("@CardNo", cardNo)).Tables[0];
        }

        /// <summary>
        /// 获得消费单列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // A blank condition returns every bill.
            return DbHelper.Query("select * from CardConsume" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }

        /// <summary>
        /// 取下一个消费单号：XF + 当天日期 + 4 位当天流水号
        /// </summary>
        public string GetMaxBillNo()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("declare @Prefix varchar(20)");
            // Style 112 gives yyyymmdd, so today's prefix looks like XF plus eight digits.
            strSql.AppendLine("set @Prefix='XF'+convert(varchar(8),getdate(),112)");
            // Takes the highest four-digit suffix among today's bills and adds one, then pads it
            // to four digits. For example, a top bill ending in 0007 gives 0008, and the first
            // bill of the day gets 0001.
            strSql.AppendLine("select @Prefix+right('0000'+cast(isnull(max(cast(right(BillNo,4) as int)),0)+1 as varchar(10)),4)");
            strSql.AppendLine("from CardConsume where BillNo like @Prefix+'%'");
            return DbHelper.ExecuteScalar(strSql.ToString()).ToString();
        }

        /// <summary>
        /// 得到一个消费单实体
        /// </summary>
        public Member.MemberModel.CardConsume GetModel(int ID)
        {
            // OID is aliased to OrgID so that GetModel fills the model's OrgID property.
            return DbHelper.GetModel<Member.MemberModel.CardConsume>("select *,OrgID=OID from CardConsume where ID=@ID", new SqlParameter("@ID", ID));
        }

        /// <summary>
        /// 消费单使用的开卡赠品
        /// </summary>
        public DataTable GetPresentItem(string billNo)
        {
            return DbHelper.Query("select * from PresntServiceRecord where BillNo=@BillNo", new SqlParameter("@BillNo", billNo)).Tables[0];
        }

        /// <summary>
        /// 服务项目的促销价（VIP 特价）与各卡类型折扣
        /// </summary>
        public DataSet GetServicePromotion(string sqlWhere)
        {
            // The left join gives an item one row per card-type discount. An item with no discount
            // appears once, with NULL CardTypeCode and Discount.
            return DbHelper.Query("select I.ItemCode,I.ItemName,I.ItemType,I.ItemPrice,I.VIPPrice,I.Unit,D.CardTypeCode,D.Discount from ServiceItem I"
                + " left join ServiceItemDiscount D on I.ItemCode=D.ItemCode" + (sqlWhere.Trim() != string.Empty ? " where " + sqlWhere : string.Empty));
        }

        /// <summary>
        /// 该维修单（主从库）是否已生成过未作废的临时消费单或消费单
        /// </summary>
        public bool IsHasConsume(string maintenanceBillNo, string sourceDB)
        {
            SqlParameter[] parameters = { new SqlParameter("@MaintenanceBillNo", maintenanceBillNo), new SqlParameter("@SourceDB", sourceDB) };
            // Adds up the non-voided rows from both tables. Any match in either table makes the
            // result true.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select (select count(1) from CardConsumeTemporary where MaintenanceBillNo=@MaintenanceBillNo and SourceDB=@SourceDB and IsUndo=0)"
                + "+(select count(1) from CardConsume where MaintenanceBillNo=@MaintenanceBillNo and SourceDB=@SourceDB and IsUndo=0)", parameters)) > 0;
        }

        /// <summary>
        /// 保存服务项目（BLL 给出整条语句）
        /// </summary>
        public void SaveServiceItem(string sqlstr)
        {
            DbHelper.ExecuteSql(sqlstr);
        }
    }
}
