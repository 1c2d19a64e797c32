/*
 * Works out how much of a card's initial gift balance a settlement may use. UseIniGivenMoney walks
 * the settlement layout's item textboxes and looks up each item's rule in the gift table. It adds
 * the allowance from GetUseIniPresentByConsumeItem for each item, then adds the rule for the whole
 * total and caps the sum at that total.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using DevExpress.XtraGrid.Views.Grid;
using Member.Common;

namespace Member.MemberBLL
{
    public class UsBalanceMoney
    {
        /// <summary>
        /// 使用初始赠送金额
        /// </summary>
        /// <param name="dtIniPresent">初始化赠送金额表</param>
        /// <param name="layoutControl4">消费设置（结算）</param>
        /// <param name="sumFee">实结金额</param>
        /// <returns>返回使用初始赠送金额</returns>
        public decimal UseIniGivenMoney(DataTable dtIniPresent, LayoutControl layoutControl4, decimal sumFee)
        {
            // A null table, or one with no columns, allows nothing.
            if (dtIniPresent == null || dtIniPresent.Columns.Count <= 0)
                return 0.00M;

            decimal useIniGivenMoney = 0.00M;//使用初始赠送金额
            DataRow[] drsIniPresent = null; //用于过滤初始化赠送金额表

            decimal itemFee = 0.00M;
            string consumeItemName;
            foreach (Control ctl in layoutControl4.Controls)
            {
                // Only direct child controls count whose names start with txtConsume and end in
                // 结款, 理赔 or 退货. The part of the name after its first 18 characters is the item
                // key, and a name shorter than 18 characters throws.
                if (ctl.Name.StartsWith("txtConsume") && (ctl.Name.EndsWith("结款") || ctl.Name.EndsWith("理赔") || ctl.Name.EndsWith("退货")))
                {
                    consumeItemName = ctl.Name.Trim().Substring(18, ctl.Name.Trim().Length - 18);
                    // Empty text counts as 0; any other text must parse as a decimal or Convert
                    // throws.
                    itemFee = ctl.Text.Trim() == string.Empty ? 0.00M : Convert.ToDecimal(ctl.Text.Trim());//消费设置（结算）结算项目付款金额
                    //过滤初始化赠送金额表
                    drsIniPresent = dtIniPresent.Select("ConsumeItem='" + consumeItemName + "'");
                    GetUseIniPresentByConsumeItem(drsIniPresent, ref useIniGivenMoney, itemFee);
                }
            }
            //过滤初始化赠送金额表
            drsIniPresent = dtIniPresent.Select("ConsumeItem='结算总金额'");
            GetUseIniPresentByConsumeItem(drsIniPresent, ref useIniGivenMoney, sumFee);

            // Per-item and total allowances add up before the cap, so allowances of 30 and 20
            // against a sumFee of 40 return 40.
            return Math.Min(useIniGivenMoney, sumFee);
        }

        /// <summary>
        /// 计算每项 使用初始赠送金额
        /// </summary>
        /// <param name="drsIniPresent">初始化赠送金额数据行数组</param>
        /// <param name="useIniGivenMoney">使用初始赠送金额</param>
        /// <param name="itemFee">每项结算项目付款金额</param>
        private void GetUseIniPresentByConsumeItem(DataRow[] drsIniPresent, ref decimal useIniGivenMoney, decimal itemFee)
        {
            string[] strUseType = null;
            decimal decUseType1 = 0.00M;
            decimal decUseType2 = 0.00M;
            // Only the first matching row is read, and a zero fee or an empty match adds nothing.
            // A non-empty UseType1 of the form "a/b" grants a for each whole b of the fee, so
            // "10/100" on 350 gives 30. Otherwise UseType2 is a percentage, so 5 on 350 gives
            // 17.5. A UseType1 without exactly one slash adds nothing, and UseType2 is not read in
            // that case.
            if (itemFee != 0.00M && drsIniPresent.Length > 0)
            {
                if (!Convert.IsDBNull(drsIniPresent[0]["UseType1"]) && drsIniPresent[0]["UseType1"].ToString().Trim() != string.Empty)
                {
                    strUseType = drsIniPresent[0]["UseType1"].ToString().Trim().Split('/');
                    if (strUseType.Length == 2)
                    {
                        decUseType1 = strUseType[0].Trim() == string.Empty ? 0.00M : Convert.ToDecimal(strUseType[0]);
                        decUseType2 = strUseType[1].Trim() == string.Empty ? 0.00M : Convert.ToDecimal(strUseType[1]);
                        if (decUseType2 != 0.00M)
                            useIniGivenMoney += (decUseType1 * Convert.ToDecimal((int)(itemFee / decUseType2)));
                    }
                }
                else if (!Convert.IsDBNull(drsIniPresent[0]["UseType2"]))
                {
                    useIniGivenMoney += itemFee * Convert.ToDecimal(drsIniPresent[0]["UseType2"]) / 100.00M;
                }
            }
        }
    }
}
