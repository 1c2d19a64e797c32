/*
 * Wraps the integral-adjustment data layer. Most methods pass straight through to one shared
 * data-access instance. Add1 instead builds an EXECUTE command for the add procedure itself and
 * sends it through one of two database helpers, picked by CommonFunction.DataBaseConnectionType.
 */
using System;
using System.Data;
using Member.Common;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// 积分调整类
    /// </summary>
    public class CardIntegralAdjust
    {
        private readonly Member.MemberDAL.CardIntegralAdjust dal = new Member.MemberDAL.CardIntegralAdjust();
        public CardIntegralAdjust()
        { }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlLiteral(object value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
            // becomes O''Neil. Convert.ToString on a null object gives an empty string, so null
            // fields are written as ''.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 调账
        /// </summary>
        public int Add(Member.MemberModel.CardIntegralAdjust model)
        {
            return dal.Add(model);
        }
        public int Add1(Member.MemberModel.CardIntegralAdjust model)
        {
            int result = 0;
            string cmdText;
            // The arguments are positional, so their order must match the procedure's parameter
            // list. ID, Integral and OID are appended bare as numbers, while the text fields are
            // escaped and quoted.
            cmdText = " EXECUTE UP_CardIntegralAdjust_ADD " + model.ID + ",'" +
                SqlLiteral(model.CardNo) + "'," + model.Integral;
            cmdText += ",'" + SqlLiteral(model.AdjustType) + "','" + SqlLiteral(model.Reason) + "','" + SqlLiteral(model.CreateDate) + "','" + SqlLiteral(model.CreatorId) + "','" + SqlLiteral(model.Remark) + "'," + model.OID;

            // A setting of "2" sends the command through DbHelper3 and any other value through
            // DbHelper. The method returns whatever count the chosen helper gives back.
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteNonQuery(cmdText);
            else
                result = DbHelper.ExecuteSql(cmdText);
            return result;
        }
        public void Update(Member.MemberModel.CardIntegralAdjust model)
        {
            dal.Update(model);
        }

        public void Delete(int ID)
        {
            dal.Delete(ID);
        }

        public Member.MemberModel.CardIntegralAdjust GetModel(int ID)
        {
            return dal.GetModel(ID);
        }
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        public DataSet GetAllList()
        {
            return GetList("");
        }
    }
}
