/*
 * Records a member's wine deposits and withdrawals in one SQL batch and returns that member's
 * updated StoreWine row; the two query methods run SQL built by the caller for balances and
 * history.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:存酒
    /// </summary>
    public class StoreWine
    {
        /// <summary>
        /// 存酒或取酒：会员无存酒时先建一条，存量按存入加、取出减，记下记录；返回会员的存酒
        /// </summary>
        public DataSet AddStoreWineRecord(Member.MemberModel.StoreWineRecord storeWineRecordModel, string memberID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("BEGIN TRANSACTION");
            // The balance row is created on first use, with only MemberID supplied, so @ID is set
            // for the update and the record insert that follow.
            strSql.AppendLine("if not exists(select 1 from StoreWine where MemberID=@MemberID) insert into StoreWine(MemberID) values(@MemberID)");
            strSql.AppendLine("declare @ID int");
            strSql.AppendLine("select @ID=[ID] from StoreWine where MemberID=@MemberID");
            // A StoreType of 取酒 subtracts Amount and any other value adds it; for example, a
            // balance of 5 with 取酒 and Amount 2 becomes 3. isnull keeps the current EndDate when
            // @EndDate is NULL.
            strSql.AppendLine("update StoreWine set StorageCapacity=StorageCapacity+(case @StoreType when '取酒' then -@Amount else @Amount end),EndDate=isnull(@EndDate,EndDate) where [ID]=@ID");
            strSql.AppendLine("insert into StoreWineRecord(StoreWineID,StoreType,Amount,Remark,Creator,OID) values(@ID,@StoreType,@Amount,@Remark,@Creator,@OID)");
            // The transaction covers the balance change and the history insert; the select after
            // COMMIT produces the only result set the batch returns.
            strSql.AppendLine("COMMIT");
            strSql.AppendLine("select * from StoreWine where [ID]=@ID");
            SqlParameter[] parameters = {
                new SqlParameter("@MemberID", memberID),
                new SqlParameter("@StoreType", storeWineRecordModel.StoreType),
                new SqlParameter("@Amount", storeWineRecordModel.Amount),
                new SqlParameter("@EndDate", storeWineRecordModel.EndDate),
                new SqlParameter("@Remark", storeWineRecordModel.Remark),
                new SqlParameter("@Creator", CommonFunction.UserID),
                new SqlParameter("@OID", CommonFunction.OrgID) };
            return DbHelper.Query(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 查询会员卡的存酒信息
        /// </summary>
        public DataTable GetStoreWine(string strSql)
        {
            return DbHelper.Query(strSql).Tables[0];
        }

        /// <summary>
        /// 查询存取酒记录
        /// </summary>
        public DataTable GetStoreWineRecord(string strSql)
        {
            return DbHelper.Query(strSql).Tables[0];
        }
    }
}
