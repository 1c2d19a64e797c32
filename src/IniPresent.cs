/*
 * Business layer for card-opening gift records. Listings, signature columns, approval status,
 * deletion and saving go through one MemberDAL.IniPresent instance. The date-range listing, the
 * approval-settings lookup and the default consume-item query build their SQL here. GetConsumeItem
 * runs its query itself, using DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and
 * DbHelper otherwise.
 */
using System;
using System.Data;
using System.Text;

namespace Member.MemberBLL
{
    public class IniPresent
    {
        private MemberDAL.IniPresent IniPresentDAL = new Member.MemberDAL.IniPresent();

        public DataSet GetIniPresentList(string whereString)
        {
            return IniPresentDAL.GetIniPresentList(whereString);
        }

        public DataSet GetIniPresentList()
        {
            return IniPresentDAL.GetIniPresentList(string.Empty);
        }

        public DataSet GetIniPresentList(DateTime beginDate, DateTime endDate,int TypeCode1)
        {
            string whereString;
            // A TypeCode1 of 0 means all card types; any other value adds a card-type condition,
            // so 3 gives A.CardTypeCode='3'. Dates are written with ToShortDateString, so their
            // text follows the current culture and carries no time.
            if (TypeCode1 == 0)
                whereString = "A.OperateTime BETWEEN '" + beginDate.ToShortDateString() + "' AND '" + endDate.ToShortDateString() + "'";
            else
                whereString = "A.OperateTime BETWEEN '" + beginDate.ToShortDateString() + "' AND '" + endDate.ToShortDateString() + "'AND A.CardTypeCode='" + TypeCode1 + "'";
            return IniPresentDAL.GetIniPresentList(whereString);
        }

        public DataSet GetIniPresentList(int memberID)
        {
            return IniPresentDAL.GetIniPresentList(memberID);
        }
        public string AddAutograph(string id, string columnName, string autograph)
        {
            return IniPresentDAL.AddAutograph(id, columnName, autograph);
        }
        public string CancelAutograph(string id, string columnName)
        {
            return IniPresentDAL.CancelAutograph(id, columnName);
        }

        public string ExamineAndApprove(string id, string status)
        {
            return IniPresentDAL.ExamineAndApprove(id, status);
        }
        public DataTable GetExamineAndApproveRequire()
        {
            StringBuilder sbSql = new StringBuilder();
            // Reads the four department settings (after-sale service, marketing, administration,
            // finance) from SysSeting as KeyWord/Value pairs.
            sbSql.AppendLine("SELECT KeyWord,[Value]");
            sbSql.AppendLine("FROM SysSeting");
            sbSql.AppendLine("WHERE KeyWord in('AfterSaleServiceDepartment','MarketingDepartment','AdministratingOffice','FinanceDepartment')");
            return IniPresentDAL.GetExamineAndApproveRequire(sbSql.ToString());
        }
        public string DelIniPresent(string id)
        {
            return IniPresentDAL.DelIniPresent(id);
        }

        /// <summary>
        /// Returns a DataSet rather than an id or status; its content comes from the data layer.
        /// </summary>
        public DataSet Add(MemberModel.IniPresent model)
        {
            return IniPresentDAL.Add(model);
        }
        public bool Update(MemberModel.IniPresent model)
        {
            return IniPresentDAL.Update(model);
        }

        /// <summary>
        /// 写入当前开卡的消费赠送组合
        /// </summary>
        /// <param name="consumeItem"></param>
        public void AddConsumeItem(DataTable consumeItem)
        {
            // The whole table is handed to the data layer; this class adds no checks or changes.
            IniPresentDAL.AddConsumeItem(consumeItem);
        }

        public DataTable GetConsumeItem()
        {
            StringBuilder sbSql = new StringBuilder();
            // Reads only the IniPresentUseType rows marked 'Default'.
            sbSql.AppendLine(" select ConsumeItem,UseType1,UseType2,IniPresent from IniPresentUseType where IniPresent='Default'");

            DataTable dt = new DataTable();
            // DbHelper3 fills the table passed to it; DbHelper returns a DataSet, and its first
            // table is used.
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(sbSql.ToString(), dt);
            else
                dt = Common.DbHelper.Query(sbSql.ToString()).Tables[0];
            return dt;
        }
        //读取原会员卡号
        public string SelectIntroCardNo(string COlID)
        {
            return IniPresentDAL.SelectIntroCardNo(COlID);
        }
        //开卡时会员金余额信息的读取
        public DataTable GetIniGinvenMonye(int memberID)
        {
            return IniPresentDAL.GetIniGinvenMonye(memberID);
        } 
    }
}
