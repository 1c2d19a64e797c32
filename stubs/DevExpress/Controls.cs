// Stand-in for the DevExpress WinForms controls, which are not served here: only the types and members
// that Member.MemberBLL calls, built on System.Windows.Forms.
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// 文本框
    /// </summary>
    public class TextEdit : TextBox
    {
    }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// 仅为 using 所引用的命名空间占位
    /// </summary>
    internal static class Namespace
    {
    }
}

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// 布局容器：Controls[name] 按名称取子控件
    /// </summary>
    public class LayoutControl : Panel
    {
    }
}

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// 表格列
    /// </summary>
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
    }

    /// <summary>
    /// 表格列集合：按字段名或序号取列
    /// </summary>
    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName]
        {
            get { return Find(c => c.FieldName == fieldName); }
        }
    }
}

namespace DevExpress.XtraGrid
{
    internal static class Namespace
    {
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    internal static class Namespace
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Columns;

    /// <summary>
    /// 表格视图：行和列来自 DataSource 表，列标题取表列的 Caption
    /// </summary>
    public class GridView
    {
        private DataTable dataSource;
        public readonly GridColumnCollection Columns = new GridColumnCollection();

        public DataTable DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                Columns.Clear();
                foreach (DataColumn col in value.Columns)
                {
                    Columns.Add(new GridColumn { FieldName = col.ColumnName, Caption = col.Caption });
                }
            }
        }

        public int RowCount
        {
            get { return dataSource == null ? 0 : dataSource.Rows.Count; }
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return dataSource.Rows[rowHandle][column.FieldName];
        }
    }
}
