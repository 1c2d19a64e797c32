/*
 * Business-layer wrapper for vehicle records. Most methods pass their arguments unchanged to one
 * MemberDAL.CarInfo instance and return its result. The two duplicate checks and the
 * insurance-type lookup first build their SQL text here and hand it to the data layer to run. Text
 * values placed inside quoted SQL literals go through SqlValue first.
 */
using System;
using System.Text;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
using Member.Common;

namespace Member.MemberBLL
{
    public class CarInfo
    {
        /// <summary>
        /// One data-layer instance per business object, used by every method below.
        /// </summary>
        private MemberDAL.CarInfo CarInfoDAL = new MemberDAL.CarInfo();

        /// <summary>
        /// Prepares a string for a single-quoted SQL literal: null becomes an empty string and each
        /// apostrophe is doubled, so a'b becomes a''b.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 更新车辆信息
        /// </summary>
        public string UpdateCarInfo(MemberModel.CarInfo carInfoModel)
        {
            return CarInfoDAL.UpdateCarInfo(carInfoModel);
        }
        /// <summary>
        /// 增加车辆信息
        /// </summary>
        public string AddCarInfo(MemberModel.CarInfo carInfoModel)
        {
            return CarInfoDAL.AddCarInfo(carInfoModel);
        }
        /// <summary>
        /// 判断车牌号是否存在
        /// </summary>
        public bool IsExistCarNo(string carNo, string memberID)
        {
            // Looks for the plate number only on cars of other members, so a member saving their
            // own plate again is not counted as a duplicate; the data layer turns this query into
            // true or false.
            string whereString = "select CarNo from CarInfo where CarNo='" + SqlValue(carNo) + "'"
                +"and MemberID<> '" + SqlValue(memberID) + "'";
            return CarInfoDAL.IsExistCarNo(whereString);
        }

        /// <summary>
        /// 判断车辆识别号是否存在
        /// </summary>
        public bool IsExistCarVinNo(string carVinNo, string memberID)
        {
            // The VIN check reads the CarVinNo column of the Member table rather than CarInfo,
            // again leaving out the given member.
            string whereString = "select CarVinNo from Member where CarVinNo='" + SqlValue(carVinNo) + "' and MemberID<>'" + SqlValue(memberID) + "'";
            return CarInfoDAL.IsExistCarVinNo(whereString);
        }

        /// <summary>
        /// 获取该会员的所有车辆信息
        /// </summary>
        public DataTable GetCarInfoByMemberID(int memberID)
        {
            return CarInfoDAL.GetCarInfoByMemberID(memberID);
        }

        /// <summary>
        /// 获取该会员的最后一条车辆信息
        /// </summary>
        public DataTable getGetCarInfoByMemberID(int memberID)
        {
            return CarInfoDAL.getGetCarInfoByMemberID(memberID);
        }
        /// <summary>
        /// 删除车辆信息
        /// </summary>
        public string DelCarInfo(string carID)
        {
            return CarInfoDAL.DelCarInfo(carID);
        }
        /// <summary>
        /// 获取车辆保险种类信息
        /// </summary>
        public DataTable GetInsureType()
        {
            // Insurance kinds are the SysDictionary rows whose ItemName is '保险险种'.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT ItemName,Items");
            sbSql.AppendLine("FROM SysDictionary");
            sbSql.AppendLine("WHERE ItemName='保险险种'");
            return CarInfoDAL.GetInsureType(sbSql.ToString());
        }
      
    }
}
