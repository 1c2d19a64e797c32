/*
 * Builds SQL text for listing, filtering and detailing temporary consume bills, then hands it to
 * the data-access class of the same name to run. Every list overload funnels into the
 * string-filter version. That version appends the caller's condition as a WHERE clause after a
 * fixed join of bill, organization, card, member and card type. The detail method sends three
 * queries in one batch, and cancelling passes straight through to the data-access class.
 */
using System;
using System.Text;
using System.Data;
using Member.MemberDAL;
namespace Member.MemberBLL
{
    public class CardConsumeTemporary
    {
        /// <summary>
        /// Data-access instance created with each business object; every query in this class goes
        /// through it.
        /// </summary>
        Member.MemberDAL.CardConsumeTemporary CardConsumeTemporaryDAL = new Member.MemberDAL.CardConsumeTemporary();

        /// <summary>
        /// 获取临时消费单列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCardConsumeTemporaryList(string whereString)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT A.ID,Organization=B.OrganizationName,A.BillNo,A.CardNo,CustomerName=C.FirstName+C.LastName");
            sb.AppendLine("	,A.SumFee,A.DiscountFee,A.DiscountPrice,A.IsIntegral,A.Integral,A.ServiceType,A.CurrentCourse");
            sb.AppendLine("	,A.SourceDB,A.MaintenanceBillNo,Org=D.OrganizationName,A.SA,A.Remark,A.Creator,A.CreateDate");
            sb.AppendLine("	,E.CardTypeName,E.CardLevel,A.IsUndo,HasConsume=IsAccount");
            // A missing reception bill number and the placeholder value '[不选择单号]' both come back
            // as an empty string, so callers see a single form for "no selection".
            sb.AppendLine("	,ReceptionBillNo=(CASE WHEN ReceptionBillNo IS NULL THEN '' ");
            sb.AppendLine("	ELSE (CASE WHEN ReceptionBillNo='[不选择单号]' THEN '' ELSE ReceptionBillNo END) END)");
            sb.AppendLine("FROM dbo.CardConsumeTemporary A INNER JOIN Organization B");
            sb.AppendLine("	ON A.OID=B.OrganizationID INNER JOIN CardInfo F");
            sb.AppendLine("	ON A.CardNo=F.CardNo INNER JOIN Member C");
            sb.AppendLine("	ON F.MemberID=C.MemberID LEFT JOIN Organization D");
            sb.AppendLine("	ON C.OID=D.OrganizationID LEFT JOIN CardType E");
            sb.AppendLine("	ON F.CardTypeCode=E.TypeCode");
            // An empty condition leaves the WHERE off, so every bill is returned.
            if (whereString != string.Empty)
                sb.AppendLine("WHERE " + whereString);

            return CardConsumeTemporaryDAL.GetCardConsumeTemporaryList(sb.ToString());
        }

        /// <summary>
        /// 获取所有临时消费单列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCardConsumeTemporaryList()
        {
            return GetCardConsumeTemporaryList(string.Empty);
        }

        /// <summary>
        /// 根据指定条件获取临时消费单列表
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetCardConsumeTemporaryList(DateTime beginDate, DateTime endDate)
        {
            // Style 120 renders the creation time as yyyy-mm-dd text, and VARCHAR(10) keeps only
            // those ten characters. Comparing them as strings makes both bounds whole, inclusive
            // days and ignores the time of day.
            string whereString = "CONVERT(VARCHAR(10),A.CreateDate,120) BETWEEN '" + beginDate.ToString("yyyy-MM-dd") + "' AND '" + endDate.ToString("yyyy-MM-dd") + "'";
            return GetCardConsumeTemporaryList(whereString);
        }

        /// <summary>
        /// 获取临时消费单明细
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public DataSet GetCardConsumeTemporaryDetailList(string billNo)
        {
            // Doubling single quotes keeps any quote in the bill number inside the SQL string
            // literal used by all three queries below.
            string safeBillNo = billNo == null ? null : billNo.Replace("'", "''");
            StringBuilder sb = new StringBuilder();
            //消费扣除的套餐项目
            sb.AppendLine("select ConsumeBillNo=SABillNo,A.ItemName,ItemPrice,Unit ");
            sb.AppendLine(" from CardPresentedItemTemporary A left join");
            // Package item names have the form name(type). The text before '(' must match
            // ServiceItem.ItemName, and the text between '(' and the last character must match
            // ItemType. For Wash(Basic), '(' is at 5, so left(...,4) gives Wash and
            // substring(...,6,11-5-1) gives Basic.
            sb.AppendLine(" ServiceItem B on left(A.ItemName,charindex('(',A.ItemName,1)-1)=B.ItemName");
            sb.AppendLine(" and substring(A.ItemName,charindex('(',A.ItemName,1)+1,len(A.ItemName)-charindex('(',A.ItemName,1)-1)=B.ItemType");
            sb.AppendLine(" where SABillNo='" + safeBillNo + "'");

            //消费项目
            sb.Append("select * from CardConsumeItemTemporary ");
            sb.Append(" where BillNo='" + safeBillNo + "'");

            //消费卡原赠品使用记录
            sb.AppendLine("select BillNo, PresentType, PresentProject, UsedTime, PresentAmount, BalanceAmount");
            sb.AppendLine("from PresntServiceRecordTemporary");
            sb.AppendLine("where BillNo='" + safeBillNo + "'");

            // The batch holds three SELECTs in this order: package items used, consumed items, and
            // gift usage records.
            return CardConsumeTemporaryDAL.GetCardConsumeTemporaryDetailList(sb.ToString());
        }

        /// <summary>
        /// 取消消费
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string CancelCardConsumteTemporary(int id)
        {
            return CardConsumeTemporaryDAL.CancelCardConsumteTemporary(id);
        }
    }
}
