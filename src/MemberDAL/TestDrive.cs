/*
 * Maintains test-drive records keyed by card number. It offers an existence check, insert, update,
 * lookup, a list filtered by the caller, and deletion of all of a member's records. Add and Update
 * share one parameter builder, and Update returns an empty string instead of the card number when
 * no row matches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:试驾
    /// </summary>
    public class TestDrive
    {
        /// <summary>
        /// Add and Update both use this set; CardNo is an inserted value for Add and the key for
        /// Update.
        /// </summary>
        private static SqlParameter[] Parameters(Member.MemberModel.TestDrive model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@CardNo", model.CardNo),
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@CarModel", model.CarModel),
                new SqlParameter("@DriveDate", model.DriveDate),
                new SqlParameter("@SaleMan", model.SaleMan),
                new SqlParameter("@Remark", model.Remark) };
            return parameters;
        }

        /// <summary>
        /// 是否已存在该试驾卡
        /// </summary>
        public bool Exists(string testDriveCardNo)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("select count(1) from TestDrive where CardNo=@CardNo", new SqlParameter("@CardNo", testDriveCardNo))) > 0;
        }

        /// <summary>
        /// 增加一条数据，返回试驾卡号
        /// </summary>
        public string Add(Member.MemberModel.TestDrive model)
        {
            DbHelper.ExecuteSql("insert into TestDrive(CardNo,MemberID,CarModel,DriveDate,SaleMan,Remark) values(@CardNo,@MemberID,@CarModel,@DriveDate,@SaleMan,@Remark)", Parameters(model));
            // The returned card number comes from the model, not from the database.
            return model.CardNo;
        }

        /// <summary>
        /// 更新一条数据，返回试驾卡号，不存在时为空
        /// </summary>
        public string Update(Member.MemberModel.TestDrive model)
        {
            // Zero affected rows means no record has that card number, so the caller gets
            // string.Empty instead of it.
            return DbHelper.ExecuteSql("update TestDrive set MemberID=@MemberID,CarModel=@CarModel,DriveDate=@DriveDate,SaleMan=@SaleMan,Remark=@Remark where CardNo=@CardNo",
                Parameters(model)) > 0 ? model.CardNo : string.Empty;
        }

        /// <summary>
        /// 删除该会员的试驾记录
        /// </summary>
        public void Delete(int memberID)
        {
            // Removes every test-drive record of the member, not a single card.
            DbHelper.ExecuteSql("delete from TestDrive where MemberID=@MemberID", new SqlParameter("@MemberID", memberID));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.TestDrive GetModel(string testDriveCardNo)
        {
            return DbHelper.GetModel<Member.MemberModel.TestDrive>("select * from TestDrive where CardNo=@CardNo", new SqlParameter("@CardNo", testDriveCardNo));
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is raw SQL appended after where. A blank value lists every record, and a
            // null one fails on Trim.
            return DbHelper.Query("select * from TestDrive" + (strWhere.Trim() != string.Empty ? " where " + strWhere : string.Empty));
        }
    }
}
