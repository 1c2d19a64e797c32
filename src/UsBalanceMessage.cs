/*
 * Fills an SMS template by replacing bracketed placeholders such as [姓名] and [余额] with values from
 * the caller. The first SetSmsContent also resolves per-item placeholders listed in a table by
 * reading text boxes on a layout control, and it expands package items. The second overload covers
 * only the fixed placeholders. SetRemarkSmsContent takes its template from the first row of a
 * table and fills in the name and remark. Each IndexOf check only skips a Replace that would find
 * nothing.
 */
using System;
using System.Data;

using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors;
using Member.Common;

namespace Member.MemberBLL
{
        public class UsBalanceMessage
        {
            public string SetSmsContent(string SmsContent, ref LayoutControl layoutControl4, string customerName, DataTable ConsumeItemData, string sumFee, string integral, string ComboItem, DataTable DtPresentItem, string cardNo, string balanceMoney, string balanceIntegral,string allowance)
            {

                #region 短信正文
                // Every occurrence of a placeholder is replaced, not just the first.
                if (SmsContent.IndexOf("[姓名]") >= 0)
                    SmsContent = SmsContent.Replace("[姓名]", customerName);

                // The time is formatted with the current culture's default date and time pattern.
                if (SmsContent.IndexOf("[时间]") >= 0)
                    SmsContent = SmsContent.Replace("[时间]", DateTime.Now.ToString());

                string useMoneyItemValues;
                TextEdit txtConsumeItemName;
                TextEdit txtConsumeIntegral;
                TextEdit txtConsumeDiscount;
                foreach (DataRow dr in ConsumeItemData.Rows)
                {
                    // Each row's ShowName names a placeholder, and ColumnIndex picks the text box
                    // that supplies its value: 1 for item name, 2 for integral, 3 for discount.
                    // The control is looked up by that prefix plus the row's ItemName, so
                    // ColumnIndex 2 with ItemName A reads txtConsumeIntegralA.
                    if (SmsContent.IndexOf("[" + dr["ShowName"].ToString().Trim() + "]") >= 0)
                    {
                        // Reset for each row, so a missing control or an unmatched ColumnIndex
                        // removes the placeholder instead of reusing the previous row's text.
                        useMoneyItemValues = string.Empty;
                        switch (dr["ColumnIndex"].ToString().Trim())
                        {
                            case "1"://消费，权益
                                // If the control found under this name is not a TextEdit, the cast
                                // throws.
                                txtConsumeItemName = (TextEdit)layoutControl4.Controls["txtConsumeItemName" + dr["ItemName"].ToString().Trim()];
                                if (txtConsumeItemName != null)
                                    useMoneyItemValues = txtConsumeItemName.Text.Trim();
                                break;
                            case "2":
                                txtConsumeIntegral = (TextEdit)layoutControl4.Controls["txtConsumeIntegral" + dr["ItemName"].ToString().Trim()];
                                if (txtConsumeIntegral != null)
                                    useMoneyItemValues = txtConsumeIntegral.Text.Trim();
                                break;
                            case "3":
                                txtConsumeDiscount = (TextEdit)layoutControl4.Controls["txtConsumeDiscount" + dr["ItemName"].ToString().Trim()];
                                if (txtConsumeDiscount != null)
                                    useMoneyItemValues = txtConsumeDiscount.Text.Trim();
                                break;
                        }
                        SmsContent = SmsContent.Replace("[" + dr["ShowName"].ToString().Trim() + "]", useMoneyItemValues);
                    }
                }
              // Item placeholders are replaced first, so a ShowName equal to one of the fixed
              // placeholders below takes the text box value.
              if (SmsContent.IndexOf("[结算总金额]") >= 0)
                    SmsContent = SmsContent.Replace("[结算总金额]", sumFee);
                if (SmsContent.IndexOf("[折让价]") >= 0)
                    SmsContent = SmsContent.Replace("[折让价]", allowance);
                if (SmsContent.IndexOf("[本次积分]") >= 0)
                    SmsContent = SmsContent.Replace("[本次积分]", integral);
                // Only one leading semicolon is dropped: ;A;B becomes A;B.
                if (SmsContent.IndexOf("[套餐项]") >= 0)
                    SmsContent = SmsContent.Replace("[套餐项]", ComboItem.StartsWith(";") ? ComboItem.Substring(1, ComboItem.Length - 1) : ComboItem);
               //用了套餐
                if (SmsContent.IndexOf("[套餐]") >= 0)
                {
                    string combo = string.Empty;
                    // With no present items, the placeholder is removed.
                    if (DtPresentItem == null || DtPresentItem.Rows.Count <= 0)
                       SmsContent = SmsContent.Replace("[套餐]", string.Empty);
                    else
                    {
                        foreach (DataRow dr in DtPresentItem.Rows)
                        {
                            combo = combo + ";" + dr["ItemName"].ToString().Trim();
                        }
                        // Each name is prefixed with ';' and this loop strips every leading one.
                        // Rows A and B give A;B, and rows with an empty first name, such as '' and
                        // B, give B.
                        while (combo.StartsWith(";"))
                        {
                            combo = combo.Substring(1, combo.Length - 1);
                        }
                        SmsContent = SmsContent.Replace("[套餐]", combo);
                    }
                }
                if (SmsContent.IndexOf("[卡号]") >= 0)
                    SmsContent = SmsContent.Replace("[卡号]", cardNo);
                if (SmsContent.IndexOf("[余额]") >= 0)
                    SmsContent = SmsContent.Replace("[余额]", balanceMoney);
                if (SmsContent.IndexOf("[剩余积分]") >= 0)
                    SmsContent = SmsContent.Replace("[剩余积分]", balanceIntegral);
                #endregion
                return SmsContent;
            }

            public string SetSmsContent(string SmsContent, DataTable dtConsumeItem, string customerName, string sumFee, string integral, DataTable DtPresentItem, string cardNo, string balanceMoney, string balanceIntegral,string allowance)
            {
                #region 短信正文
                if (SmsContent.IndexOf("[姓名]") >= 0)
                    SmsContent = SmsContent.Replace("[姓名]", customerName);

                if (SmsContent.IndexOf("[时间]") >= 0)
                    SmsContent = SmsContent.Replace("[时间]", DateTime.Now.ToString());
                if (SmsContent.IndexOf("[结算总金额]") >= 0)
                    SmsContent = SmsContent.Replace("[结算总金额]", sumFee);
                // This overload puts the allowance into [优惠金额], while the first overload uses
                // [折让价]. It has no item or package placeholders.
                if (SmsContent.IndexOf("[优惠金额]") >= 0)
                    SmsContent = SmsContent.Replace("[优惠金额]",allowance);
                if (SmsContent.IndexOf("[本次积分]") >= 0)
                    SmsContent = SmsContent.Replace("[本次积分]", integral);

                //余额
                if (SmsContent.IndexOf("[卡号]") >= 0)
                    SmsContent = SmsContent.Replace("[卡号]", cardNo);
                if (SmsContent.IndexOf("[余额]") >= 0)
                    SmsContent = SmsContent.Replace("[余额]", balanceMoney);
                if (SmsContent.IndexOf("[剩余积分]") >= 0)
                    SmsContent = SmsContent.Replace("[剩余积分]", balanceIntegral);
                #endregion
                return SmsContent;
            
            }

            public string SetRemarkSmsContent(DataTable SmsText, string customerName, string carNo, string remark)
            {
                // The table needs at least one row with a Smscontent column, or this read throws.
                string Smscontent = SmsText.Rows[0]["Smscontent"].ToString().Trim();

                if (Smscontent.IndexOf("[姓名]") >= 0)
                    Smscontent = Smscontent.Replace("[姓名]", customerName);

                if (Smscontent.IndexOf("[备注]") >= 0)
                    Smscontent = Smscontent.Replace("[备注]", remark);
                return Smscontent;
            }
        }
    
}
