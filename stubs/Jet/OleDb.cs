// Stand-in for the Jet OLE DB provider's Excel driver (Microsoft.Jet.OLEDB.4.0, Excel 8.0), which is Windows-only.
// Compiled into the Member assembly so that the BLL and DAL bind to it: it reads the workbook with ExcelDataReader,
// loads each sheet as a table [Name$] (first row: column names) into an in-memory database of the SQL Server
// stand-in, and runs the caller's own query there.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using ExcelDataReader;
using SqlServerStandIn;

namespace System.Data.OleDb
{
    /// <summary>
    /// Excel 工作簿连接：打开时把每个工作表读入内存数据库
    /// </summary>
    public class OleDbConnection : IDisposable
    {
        private readonly string fileName;
        internal DbConnection Database;

        public OleDbConnection(string connectionString)
        {
            // Only Data Source is read; Extended Properties such as HDR=NO are ignored, and the
            // first row always gives column names, whereas Jet then reads that row as data.
            foreach (string part in connectionString.Split(';'))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    fileName = pair[1].Trim();
            }
        }

        public void Open()
        {
            Database = SqlServerFactory.Instance.CreateConnection();
            Database.ConnectionString = "Data Source=:memory:";
            Database.Open();
            using (FileStream stream = File.OpenRead(fileName))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    LoadSheet(reader);
                } while (reader.NextResult());
            }
        }

        /// <summary>
        /// 建表 [工作表名$]：列类型取自单元格的值（数字为 float，日期为 datetime，其余为文本）
        /// </summary>
        private void LoadSheet(IExcelDataReader reader)
        {
            if (!reader.Read())
                return;
            int count = reader.FieldCount;
            string[] types = new string[count];
            string[] columns = new string[count];
            for (int i = 0; i < count; i++)
            {
                string name = Convert.ToString(reader.GetValue(i)).Trim();
                columns[i] = "[" + (name == string.Empty ? "F" + (i + 1) : name) + "]";
            }
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = reader.GetValue(i) ?? DBNull.Value;
                    // A column's type comes from its first non-empty cell, whereas Jet samples the
                    // first eight rows by default and takes the majority type.
                    if (types[i] == null && row[i] != DBNull.Value)
                        types[i] = row[i] is DateTime ? "datetime" : row[i] is double ? "float" : "nvarchar(255)";
                }
                rows.Add(row);
            }
            string[] definitions = new string[count];
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                definitions[i] = columns[i] + " " + (types[i] ?? "nvarchar(255)");
                names[i] = "@p" + i;
            }
            string table = "[" + reader.Name + "$]";
            Execute("create table " + table + "(" + string.Join(",", definitions) + ")", null);
            foreach (object[] row in rows)
                Execute("insert into " + table + " values(" + string.Join(",", names) + ")", row);
        }

        private void Execute(string sql, object[] values)
        {
            using (DbCommand cmd = Database.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; values != null && i < values.Length; i++)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = values[i];
                    cmd.Parameters.Add(p);
                }
                cmd.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            if (Database != null)
                Database.Close();
            Database = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// 在工作簿的内存数据库上执行查询
    /// </summary>
    public class OleDbDataAdapter
    {
        private readonly string selectCommandText;
        private readonly OleDbConnection selectConnection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            this.selectConnection = selectConnection;
        }

        public int Fill(DataTable dataTable)
        {
            // Open must come first: before it Database is null and this throws, whereas
            // OleDbDataAdapter.Fill opens and closes a closed connection itself.
            DbDataAdapter adapter = SqlServerFactory.Instance.CreateDataAdapter();
            adapter.SelectCommand = selectConnection.Database.CreateCommand();
            adapter.SelectCommand.CommandText = selectCommandText;
            return adapter.Fill(dataTable);
        }
    }
}
