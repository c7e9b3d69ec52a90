/*
 * Inserts every row of every DataTable into the database table named by TableName, binding each
 * column to a same-named @parameter. Each row goes through DataBaseExt.Execute. Inside a
 * TransactionScope, all rows share one connection and one outcome; outside one, each row opens its
 * own connection and commits alone.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MyLibrary;

namespace ToolsFun
{
    public static class DBfun
    {
        /// <summary>資料集的每個資料表逐列新增到資料庫同名的資料表(欄位同名)；在 TransactionScope 內與其他指令共用連線</summary>
        public static void InsertDataFromDataTable(string pConnectionString, DataSet pDataSet)
        {
            foreach (DataTable table in pDataSet.Tables)
            {
                var cols = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                // Example: table T with columns a and b gives INSERT INTO T (a, b) VALUES (@a,
                // @b).
                string sql = "INSERT INTO " + table.TableName + " (" + string.Join(", ", cols) + ") VALUES (@" + string.Join(", @", cols) + ")";
                foreach (DataRow row in table.Rows)
                    DataBaseExt.Execute(pConnectionString, sql, cols.Select(c => new SqlParameter("@" + c, row[c])).ToArray(), cmd => cmd.ExecuteNonQuery());
            }
        }
    }
}
