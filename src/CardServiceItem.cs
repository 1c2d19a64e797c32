/*
 * Business class for the service items of count-based cards. Plain create, read, update and delete
 * calls go straight to the data layer. The delete check, the bulk grant of service counts to cards
 * and the count change build their SQL text here and pass it down. Every string placed inside
 * quotes in that SQL goes through SqlText first.
 */
using System;
using System.Data;
using Member.MemberModel;
using Member.MemberDAL;
using System.Windows.Forms;
using System.Text;

namespace Member.MemberBLL
{
    /// <summary>
    /// CardServiceItem(次卡服务项目表)
    /// </summary>
    public class CardServiceItem
    {
        private readonly Member.MemberDAL.CardServiceItem dal = new Member.MemberDAL.CardServiceItem();
        public CardServiceItem()
        { }

        public void Update(Member.MemberModel.CardServiceItem model)
        {
            dal.Update(model);
        }


        /// <summary>
        /// 增加服务项目
        /// </summary>
        public int Add(Member.MemberModel.CardServiceItem model)
        {
            return  dal.Add(model);
        }
        public void Delete(int TypeCode, int ServiceItem)
        {

            dal.Delete(TypeCode, ServiceItem);
        }
        public Member.MemberModel.CardServiceItem GetModel(int TypeCode)
        {
            return dal.GetModel(TypeCode);
        }
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        public DataSet GetAllList()
        {
            return GetList("");
        }

        /// <summary>
        /// 根据服务类型和服务项目得到有哪些会员卡正在使用此次
        /// </summary>
        /// <param name="serviceItemID"></param>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public DataSet GetCardServiceTimes(string serviceItemID, int typeCode)
        {
            return dal.GetCardServiceTimes(serviceItemID, typeCode);

        }

        /// <summary>
        /// 判断是否可以删除
        /// </summary>
        /// <param name="serviceItemID"></param>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public bool IfCanDelete(string serviceItemID, string typeCode)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(CardNo) from CardServiceTimes ");
            // The text counts CardServiceTimes rows for this item and type; dal.IfCanDelete gets
            // only the SQL and turns it into the boolean.
            strSql.Append("where ServiceItemId='" + SqlText(serviceItemID) + "' and TypeCode='" + SqlText(typeCode) + "'");

            return dal.IfCanDelete(strSql.ToString());
        }
        public void AddCardServiceTimes(DataTable memberInfoData,string typeCode,string serviceItem)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // An empty member table leaves the builder empty, and that empty text is still
                // passed to the data layer.
                for (int i = 0, j = memberInfoData.Rows.Count;i < j;i++)
                {
                    // Each member row appends one INSERT...SELECT prefixed with ';', so all rows
                    // go down as one batch. Each row copies ServiceItem, Times, Overdue and
                    // TypeCode from the matching CardServiceItem row, sets ServiceTimes to 0 and
                    // tags ServiceType '套餐卡'. If no item row matches, that statement inserts
                    // nothing.
                    strSql.Append(
                        ";Insert into CardServiceTimes(CardNo,ServiceItemId,InitServiceTimes,ServiceTimes,Overdue,ServiceType,TypeCode)");
                    strSql.Append(" select '" + SqlText(memberInfoData.Rows[i]["LongCardNo"].ToString().Trim()) +
                                  "',ServiceItem,Times,0,Overdue,'套餐卡',TypeCode from CardServiceItem where TypeCode='" + SqlText(typeCode) +"' and ServiceItem='"+SqlText(serviceItem)+"'");
                }

                 dal.AddCardServiceTimes(strSql.ToString(),typeCode,serviceItem);
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public void AlterServiceTime(string CardNo, string typeCode, string serviceItem, int newTime)
        {
            StringBuilder strSql = new StringBuilder();
                       
                strSql.Append( "Update CardServiceTimes ");                        
                // newTime is an int and goes into the statement unquoted; only InitServiceTimes
                // changes, and ServiceTimes keeps its value.
                strSql.Append("set InitServiceTimes=" + newTime);                      

                strSql.Append(" where CardNo='" + SqlText(CardNo) + "' and TypeCode='" + SqlText(typeCode) + "' and ServiceItemId='" + SqlText(serviceItem) + "'");
            

            
            dal.AlterServiceTime(strSql.ToString(), typeCode, serviceItem);
         
        }

        private static string SqlText(string value)
        {
            // Each single quote is doubled so the value stays inside its quoted literal, for
            // example a'b becomes a''b. Null stays null, and concatenating null adds nothing,
            // which leaves an empty '' literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
