/*
 * Business-layer wrapper for violation records. The list queries hand the data layer a WHERE
 * fragment, either empty or a day-range filter. The SMS method reads a message template from the
 * data layer and maps each bracketed caption in it to a grid column. One data-layer instance
 * serves every call. GetMessageContent fills the caller's two lists in step, so entry n of
 * ReplacedItem and entry n of ColumnName always belong together.
 */
using System.Data;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections;
using Member.MemberDAL;

namespace Member.MemberBLL
{
    /// <summary>
    /// 违章记录的BLL组建
    /// </summary>
    public class BreakTheRules
    {
        private Member.MemberDAL.BreakTheRules breakTheRulesDAL = new Member.MemberDAL.BreakTheRules();

        /// <summary>
        /// 查询违章记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetBreakTheRulesList()
        {
            return breakTheRulesDAL.GetBreakTheRulesList(string.Empty);
        }
        public DataTable GetBreakTheRulesList(DateTime beginDate, DateTime endDate)
        {
            // Both bounds are cut to yyyy-MM-dd, and CreateDate is turned into the same
            // 10-character text with style 120, so the fixed-width strings sort in date order and
            // the range covers whole days at both ends; begin and end on the same day match every
            // record created that day, whatever its time.
            string whereSql = "Convert(varchar(10),A.CreateDate,120) between '" + beginDate.ToString("yyyy-MM-dd") + "' and '" + endDate.ToString("yyyy-MM-dd") + "'";
            return breakTheRulesDAL.GetBreakTheRulesList(whereSql);
        }

        /// <summary>
        /// 处理短信群发　getinfo
        /// </summary>
        /// <param name="ReplacedItem"></param>
        public void GetMessageContent(ref ArrayList ReplacedItem, ref ArrayList ColumnName, ref string MessageContent, GridView gv)
        {
            MessageContent = breakTheRulesDAL.GetMessageContent();
            // An empty template leaves both lists untouched, but MessageContent has already been
            // overwritten with the empty value.
            if (MessageContent == string.Empty)
                return;
            int beginIndex = 0;
            int endIndex = 0;
            int nextBeginIndex = 0;
            while (beginIndex >= 0)
            {
                // Each pass looks for the next '[' at or after beginIndex; when none is left
                // IndexOf gives -1 and the while condition ends the loop.
                beginIndex = MessageContent.IndexOf("[", beginIndex);
                if (beginIndex >= 0)
                {
                    endIndex = MessageContent.IndexOf("]", beginIndex);
                    // nextBeginIndex lets the check below skip a '[' that is opened again before
                    // it closes: in "[a[b]" the first '[' (index 0) is skipped because the next
                    // '[' (index 2) comes before ']' (index 4), and only "b" is taken on a later
                    // pass.
                    nextBeginIndex = MessageContent.IndexOf("[", beginIndex + 1);
                }
                // A '[' with no ']' after it gives endIndex -1 and is ignored.
                if (beginIndex >= 0 && endIndex > 0 && (nextBeginIndex > endIndex || nextBeginIndex == -1))
                {
                    // The caption is the text between the brackets: in "Dear [Name]", '[' at 5 and
                    // ']' at 10 give Substring(6, 4) = "Name".
                    string fieldCaption = MessageContent.Substring(beginIndex + 1, endIndex - beginIndex - 1);
                    string fieldName = string.Empty;
                    // The first column whose caption equals the placeholder exactly,
                    // case-sensitively, supplies the field name.
                    for (int i = 0; i < gv.Columns.Count; i++)
                    {
                        if (gv.Columns[i].Caption == fieldCaption)
                        {
                            fieldName = gv.Columns[i].FieldName;
                            break;
                        }
                    }
                    // Placeholders with no matching column are dropped, and a caption used twice
                    // in the template is added twice, so the lists can hold duplicates.
                    if (fieldName != string.Empty)
                    {
                        ReplacedItem.Add(fieldCaption);
                        ColumnName.Add(fieldName);
                    }
                }
                // Moving past the current '[' keeps the next IndexOf from finding it again;
                // without this step the loop would never end.
                if (beginIndex >= 0)
                    beginIndex++;
            }
        }

        /// <summary>
        /// 群发短信 
        /// </summary>
        /// <param name="drs"></param>
        public void SetSendMessageRemark(DataRow[] drs)
        {
            breakTheRulesDAL.SetSendMessageRemark(drs);
        }
    }
}
