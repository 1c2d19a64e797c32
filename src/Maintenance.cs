/*
 * Reads service bills (保修单) with their service items and parts, and updates the Checked flag of a
 * single service item. Each query is assembled as SQL text, with string arguments escaped by
 * SqlValue, and runs through DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and
 * through DbHelper otherwise, DbHelper3 filling the given table and DbHelper returning a DataSet
 * whose first table is used. Bills are found by VIN, by receive-date range or all at once, and a
 * bill's BillNo then fetches its items and parts.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Member.MemberModel;
using Member.MemberDAL;
using Member.Common;

namespace Member.MemberBLL
{
    /// <summary>
    /// 保修单
    /// </summary>
    public class Maintenance
    {
        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubling single quotes keeps a value inside its quoted literal, e.g. O'Neil becomes
            // O''Neil; null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 根据车辆VIN号获得保修单纪录
        /// </summary>
        /// <param name="vinNO">VIN码</param>
        /// <returns>保修单纪录</returns>
        public DataTable GetServiceBill(string vinNO)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select * from ServiceBill");
            strSql.AppendLine("where VinNO='" + SqlValue(vinNO) + "'");
            // Highest BillNo first.
            strSql.AppendLine("order by BillNo desc");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 根据时间段获得保修单纪录
        /// </summary>
        /// <returns>保修单纪录</returns>
        public DataTable GetServiceBill(DateTime beginDate, DateTime endDate)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select * from ServiceBill");
            // Both bounds are formatted as yyyy-MM-dd and compared as text with ReceiveDate in
            // style 120, so the time of day is ignored and both end days are included.
            strSql.AppendLine("where Convert(varchar(10),ReceiveDate,120) between Convert(varchar(10),'" + beginDate.ToString("yyyy-MM-dd") + "',120) and Convert(varchar(10),'" + endDate.ToString("yyyy-MM-dd") + "',120)");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获得全部保修单纪录
        /// </summary>
        /// <returns>保修单纪录</returns>
        public DataTable GetServiceBill()
        {
            // No filter, so every bill is returned.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select * from ServiceBill");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }
        
        /// <summary>
        /// 根据保修单号获得维修项目
        /// </summary>
        /// <param name="billNo">保修单号</param>
        /// <returns>维修项目</returns>
        public DataTable GetServiceList(string billNo)
        {
            StringBuilder strSql = new StringBuilder();
            // The id column is the key UpdateServiceList takes to change Checked.
            strSql.AppendLine("select id,ServiceNumber,ServiceName,ServiceType,WorkSort,ServiceFee,SourceDB,RepairStation,TimeLong,Checked");
            strSql.AppendLine("from ServiceList");
            strSql.AppendLine("where BillNo='" + SqlValue(billNo) + "'");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        /// <summary>
        /// 保修单维修项目勾选状态更新
        /// </summary>
        /// <param name="id">维修项目id</param>
        /// <param name="Checked">维修项目状态</param>
        /// <returns>true成功，false失败</returns>
        public bool UpdateServiceList(int id, int Checked)
        {
            // Both integers are written inside quotes for SQL Server to convert; the result is
            // true only when at least one row has that id.
            string sql = "update ServiceList set Checked='" + Checked + "'" + "where id='" + id + "'";
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sql) > 0;
            else
                return DbHelper.ExecuteSql(sql) > 0;
        }

        /// <summary>
        /// 根据保修单号获得维修配件
        /// </summary>
        /// <param name="billNo">保修单号</param>
        /// <returns>维修配件</returns>
        public DataTable GetServicePart(string billNo)
        {
            StringBuilder strSql = new StringBuilder();
            // SumFee is Price times Number with nulls read as 0, e.g. Price 12.50 and Number 4
            // give 50.00, and a null Price gives 0.
            strSql.AppendLine("select PartNumber,PartName,BO,Number,ServiceType,Price,Deport,SourceDB,Unit,IsNull(Price,0.00)*IsNull(Number,0) as SumFee,Checked");
            strSql.AppendLine("from ServicePart");
            strSql.AppendLine("where BillNo='" + SqlValue(billNo) + "'");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }
    }
}
