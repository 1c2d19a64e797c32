/*
 * Records items left in storage against a card, marks them retrieved by setting EndTime, and lists
 * them together with member name and mobile. A storage stays open while EndTime is null, and both
 * the certificate check and the cancel depend on that.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:物品寄存
    /// </summary>
    public class GoodsStorage
    {
        /// <summary>
        /// 增加一条寄存，返回寄存编号
        /// </summary>
        public string AddGoodsStorage(Member.MemberModel.GoodsStorage model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into GoodsStorage(CardNo,CertificateNo,GoodsName,Amount,Remark,Creator,OID)");
            strSql.AppendLine("values(@CardNo,@CertificateNo,@GoodsName,@Amount,@Remark,@Creator,@OID)");
            strSql.AppendLine("select @@IDENTITY");
            // Creator and OID come from CommonFunction, not from the model.
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@CertificateNo", model.CertificateNo),
                new SqlParameter("@GoodsName", model.GoodsName),
                new SqlParameter("@Amount", model.Amount),
                new SqlParameter("@Remark", model.Remark),
                new SqlParameter("@Creator", CommonFunction.UserID),
                new SqlParameter("@OID", CommonFunction.OrgID) };
            // @@IDENTITY comes back as a numeric value, so it passes through Convert.ToInt32
            // first. An identity of 12 returns "12".
            return Convert.ToInt32(DbHelper.ExecuteScalar(strSql.ToString(), parameters)).ToString();
        }

        /// <summary>
        /// 取回寄存物品：记下取回时间
        /// </summary>
        public int CancelGoodsStorage(string id, DateTime endTime)
        {
            // The EndTime is null guard lets a storage be closed only once. A repeat call returns
            // 0 and keeps the first time.
            return DbHelper.ExecuteSql("update GoodsStorage set EndTime=@EndTime where ID=@ID and EndTime is null", new SqlParameter("@EndTime", endTime), new SqlParameter("@ID", id));
        }

        /// <summary>
        /// 凭证号是否正被未取回的寄存使用
        /// </summary>
        public bool CertificateNoCheck(string no)
        {
            // Only open storages count, so a certificate number is free again once its goods are
            // retrieved.
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from GoodsStorage where CertificateNo=@No and EndTime is null", new SqlParameter("@No", no))) > 0;
        }

        /// <summary>
        /// 寄存列表（含会员姓名）
        /// </summary>
        public DataSet GetAllStorage(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // The join is wrapped in derived table V so that strWhere can filter on MemberName and
            // Mobile as well as storage columns. The left joins keep storages whose card or member
            // is missing, leaving the name null.
            strSql.AppendLine("select * from (select A.*,M.FirstName+M.LastName as MemberName,M.Mobile from GoodsStorage A");
            strSql.AppendLine("left join CardInfo C on A.CardNo=C.CardNo left join Member M on C.MemberID=M.MemberID) V");
            // Rows are listed newest first by ID, and a blank strWhere lists them all.
            strSql.AppendLine((strWhere.Trim() != string.Empty ? "where " + strWhere : string.Empty) + " order by ID desc");
            return DbHelper.Query(strSql.ToString());
        }
    }
}
