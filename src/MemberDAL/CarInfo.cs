/*
 * Saves and reads customer cars. The insert and the update share one parameter builder. Lookup
 * helpers return one member's cars or just the latest one. The existence checks run whatever query
 * text they are given.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:客户车辆
    /// </summary>
    public class CarInfo
    {
        /// <summary>
        /// 增加车辆（未给 CarID 时新建），返回车辆编号
        /// </summary>
        public string AddCarInfo(Member.MemberModel.CarInfo carInfoModel)
        {
            // The generated ID is written back into the model, so the caller also sees the new
            // CarID that is returned.
            if (carInfoModel.CarID == null)
                carInfoModel.CarID = Guid.NewGuid();
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("insert into CarInfo(CarID,MemberID,CarNo,CarVinNo,InsureType,CarTakeDate,LastCourse,NextMaintenanceDate,NextMaintenance,CarInsureOverdue,AnnualDate,Warranty,WarrantyCourse)");
            strSql.AppendLine("values(@CarID,@MemberID,@CarNo,@CarVinNo,@InsureType,@CarTakeDate,@LastCourse,@NextMaintenanceDate,@NextMaintenance,@CarInsureOverdue,@AnnualDate,@Warranty,@WarrantyCourse)");
            DbHelper.ExecuteSql(strSql.ToString(), Parameters(carInfoModel));
            // Returns the ID used for the insert. If the insert fails, ExecuteSql throws before
            // this line is reached.
            return carInfoModel.CarID.ToString();
        }

        /// <summary>
        /// 更新车辆，返回车辆编号，车辆不存在时为空
        /// </summary>
        public string UpdateCarInfo(Member.MemberModel.CarInfo carInfoModel)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("update CarInfo set MemberID=@MemberID,CarNo=@CarNo,CarVinNo=@CarVinNo,InsureType=@InsureType,CarTakeDate=@CarTakeDate,LastCourse=@LastCourse,");
            strSql.AppendLine("NextMaintenanceDate=@NextMaintenanceDate,NextMaintenance=@NextMaintenance,CarInsureOverdue=@CarInsureOverdue,AnnualDate=@AnnualDate,");
            strSql.AppendLine("Warranty=@Warranty,WarrantyCourse=@WarrantyCourse where CarID=@CarID");
            // An empty string means no row had this CarID.
            return DbHelper.ExecuteSql(strSql.ToString(), Parameters(carInfoModel)) > 0 ? carInfoModel.CarID.ToString() : string.Empty;
        }

        /// <summary>
        /// Builds a new array on every call, so each command gets parameters that no other
        /// collection owns. CarID is sent as text, and null fields become NULL through DbHelper.
        /// </summary>
        private static SqlParameter[] Parameters(Member.MemberModel.CarInfo model)
        {
            SqlParameter[] parameters = {
                new SqlParameter("@CarID", model.CarID.ToString()),
                new SqlParameter("@MemberID", model.MemberID),
                new SqlParameter("@CarNo", model.CarNo),
                new SqlParameter("@CarVinNo", model.CarVinNo),
                new SqlParameter("@InsureType", model.InsureType),
                new SqlParameter("@CarTakeDate", model.CarTakeDate),
                new SqlParameter("@LastCourse", model.LastCourse),
                new SqlParameter("@NextMaintenanceDate", model.NextMaintenanceDate),
                new SqlParameter("@NextMaintenance", model.NextMaintenance),
                new SqlParameter("@CarInsureOverdue", model.CarInsureOverdue),
                new SqlParameter("@AnnualDate", model.AnnualDate),
                new SqlParameter("@Warranty", model.Warranty),
                new SqlParameter("@WarrantyCourse", model.WarrantyCourse) };
            return parameters;
        }

        /// <summary>
        /// 删除车辆，返回车辆编号，车辆不存在时为空
        /// </summary>
        public string DelCarInfo(string carID)
        {
            // The ID is echoed back only when a row was actually deleted.
            return DbHelper.ExecuteSql("delete from CarInfo where CarID=@CarID", new SqlParameter("@CarID", carID)) > 0 ? carID : string.Empty;
        }

        /// <summary>
        /// 该会员的所有车辆
        /// </summary>
        public DataTable GetCarInfoByMemberID(int memberID)
        {
            // Cars are listed in order of take date, oldest first.
            return DbHelper.Query("select * from CarInfo where MemberID=@MemberID order by CarTakeDate", new SqlParameter("@MemberID", memberID)).Tables[0];
        }

        /// <summary>
        /// 该会员最后购买的一辆车
        /// </summary>
        public DataTable getGetCarInfoByMemberID(int memberID)
        {
            // Sorting by take date descending and taking the top row returns the car taken most
            // recently.
            return DbHelper.Query("select top 1 * from CarInfo where MemberID=@MemberID order by CarTakeDate desc", new SqlParameter("@MemberID", memberID)).Tables[0];
        }

        /// <summary>
        /// 调用方给出的车牌查询是否有记录
        /// </summary>
        public bool IsExistCarNo(string whereString)
        {
            // Despite its name, the argument is a complete query. The check is true when that
            // query returns at least one row.
            return DbHelper.Query(whereString).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 调用方给出的车架号查询是否有记录
        /// </summary>
        public bool IsExistCarVinNo(string whereString)
        {
            // Uses the same row check as IsExistCarNo, so its argument is also a complete query.
            return IsExistCarNo(whereString);
        }

        /// <summary>
        /// 车辆保险险种
        /// </summary>
        public DataTable GetInsureType(string strSql)
        {
            return DbHelper.Query(strSql).Tables[0];
        }
    }
}
