/*
 * Works out how much of each consumption item a member can pay with points. IniIToMDeduction
 * creates the table holding one row per item with the points and money used for it.
 * StatisticsDeduction recomputes the current item's row from the rule text, the item's upper
 * limit, the points still free after other items, and the amount typed into the form. It then
 * reduces the points field shown for that item. The running totals dMoney and dIntegral and the
 * deduction table are shared with the caller by reference.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;

namespace Member.MemberBLL
{
    public class UsBalancePointsDeduction
    {
        public DataTable IniIToMDeduction()
        {
            DataTable dtIToMDeduction = new DataTable();

            // Columns are created by name only, so they hold strings; StatisticsDeduction writes
            // them by index 0, 1 and 2.
            DataColumn dtColumn = new DataColumn("ItemName");
            dtIToMDeduction.Columns.Add(dtColumn);
            dtColumn = new DataColumn("Integral");
            dtIToMDeduction.Columns.Add(dtColumn);
            dtColumn = new DataColumn("Money");
            dtIToMDeduction.Columns.Add(dtColumn);

            return dtIToMDeduction;
        }

        public void StatisticsDeduction(DataTable dtPointsDeduction, string rule,
            LayoutControl layoutControl4, string currentItem, decimal balanceIntegral
            , int RoundAfterRadixPoint, int RoundAfterRadixPointConsume
            , ref DataTable dtIToMDeduction, ref decimal dMoney, ref decimal dIntegral)
        {
            // Does nothing unless the item has a deduction row named item + '结款'; that row's
            // UpperLimit is read below.
            if (dtPointsDeduction.Select("ShowName='" + currentItem + "结款'").Length <= 0) return;
            // rule has the form 'money/points', with both parts nonzero; with '1/100', 100 points
            // pay 1. A part that is not a number makes Convert.ToDecimal throw.
            string[] strarrayRule = rule.Split('/');
            if (strarrayRule.Length != 2 || strarrayRule[0] == string.Empty
                || Convert.ToDecimal(strarrayRule[0]) == 0.00M
                || strarrayRule[1] == string.Empty
                || Convert.ToDecimal(strarrayRule[1]) == 0.00M)
            {
                return;
            }

            //计算结款，抵扣的总和金额
            string strItemNameTemp = string.Empty;
            // Adds the recorded points and money of every other item to dMoney and dIntegral, so
            // the points left for this item leave out those used elsewhere. Control names are
            // 'txtConsumeItemName' + item + '结款'. The substring drops the 18-character prefix and
            // 2-character suffix, so 'txtConsumeItemNameA结款' gives 'A'.
            foreach (Control objControl in layoutControl4.Controls)
            {
                if (objControl.Name.EndsWith("结款"))
                {
                    strItemNameTemp = objControl.Name.Trim().Substring(18, objControl.Name.Trim().Length - 20);
                    if (strItemNameTemp != currentItem)
                    {
                        DataRow[] dr = dtIToMDeduction.Select("ItemName='" + strItemNameTemp + "结款'");
                        if (dr.Length > 0)
                        {
                            dMoney = dMoney + Convert.ToDecimal(dr[0]["Money"]);
                            dIntegral = dIntegral + Convert.ToDecimal(dr[0]["Integral"]);
                        }
                    }
                }
            }

            // Both text boxes must exist in the layout for the current item.
            TextEdit txtConsumeItemName = (TextEdit)layoutControl4.Controls["txtConsumeItemName" + currentItem + "结款"];
            TextEdit txtConsumeIntegral = (TextEdit)layoutControl4.Controls["txtConsumeIntegral" + currentItem + "积分"];
            decimal dConsumeMoney = txtConsumeItemName.Text.Trim() == string.Empty ? 0.00M : Convert.ToDecimal(txtConsumeItemName.Text.Trim());

            // A blank or non-positive amount removes the item's row and returns, leaving the other
            // items' totals already added to dMoney and dIntegral.
            if (dConsumeMoney <= 0.00M)
            {
                DataRow[] dr = dtIToMDeduction.Select("ItemName='" + currentItem + "结款'");
                foreach (DataRow row in dr)
                {
                    dtIToMDeduction.Rows.Remove(row);
                }
                return;
            }

            // Free points are cut down to whole rule units. With rule '1/100', 1250 points and
            // none used, 12.5 becomes 12, and dCanUsePoints is then 12.00.
            decimal curBalanceIntegral = Convert.ToDecimal((int)((balanceIntegral - dIntegral) / Convert.ToDecimal(strarrayRule[1])));
            decimal dCanUsePoints = Math.Round(Convert.ToDecimal(strarrayRule[0]) * curBalanceIntegral, 2);//计算会员余额兑换成积分之后可用于抵扣的账务额
            // The deduction is the smallest of three values: the money the points can cover,
            // amount × UpperLimit (0 when UpperLimit is null), and the amount itself. An amount of
            // 20 with a limit of 0.5 gives min(12, 10, 20) = 10.
            decimal dReceipts = Math.Round(Math.Min(Math.Min(dCanUsePoints,
                dConsumeMoney * (Convert.IsDBNull(dtPointsDeduction.Select("ShowName='" + currentItem + "结款'")[0]["UpperLimit"]) ? 0.00M :
                Convert.ToDecimal(dtPointsDeduction.Select("ShowName='" + currentItem + "结款'")[0]["UpperLimit"]))), dConsumeMoney), RoundAfterRadixPointConsume);//当前项可抵扣金额
            // The points spent are worked back from the money: 10 / 1 × 100 = 1000.
            decimal dPoints = Math.Round(dReceipts / Convert.ToDecimal(strarrayRule[0]) * Convert.ToDecimal(strarrayRule[1]), RoundAfterRadixPoint);//当前项抵扣积分
            dMoney = dMoney + dReceipts;
            dIntegral = dIntegral + dPoints;
            // Updates the item's existing row in place or adds a new one, so each item has at most
            // one row.
            DataRow[] drItemName = dtIToMDeduction.Select("ItemName='" + currentItem + "结款'");
            if (!(drItemName.Length > 0))
            {
                DataRow drNew = dtIToMDeduction.NewRow();
                drNew[0] = currentItem + "结款";
                drNew[1] = dPoints;
                drNew[2] = dReceipts;
                dtIToMDeduction.Rows.Add(drNew);
            }
            else
            {
                drItemName[0].BeginEdit();
                drItemName[0][1] = dPoints;
                drItemName[0][2] = dReceipts;
                drItemName[0].EndEdit();
            }
            // The item's points field is scaled by the share not paid with points, so (20 − 10) /
            // 20 keeps half, and a full deduction sets it to 0. dConsumeMoney is above zero here,
            // so the division is defined.
            txtConsumeIntegral.Text = (Math.Round((txtConsumeIntegral.Text.Trim() == string.Empty ? 0.00M : Convert.ToDecimal(txtConsumeIntegral.Text.Trim())) *
                ((dConsumeMoney - dReceipts) / dConsumeMoney), RoundAfterRadixPoint)).ToString();
        }
    }
}
