/*
 * Computes the next number for a year with one aggregate query. The query runs on the caller's
 * open connection and transaction, which the command needs when a transaction is pending on that
 * connection.
 */
using System.Data.SqlClient;

namespace ToolsFun
{
    public static class MsDbFun
    {
        /// <summary>
        /// 取得資料表某年度的下一個編號(該年度最大編號 + 遞增值)，在呼叫端的連線與交易內執行
        /// </summary>
        public static object GetDbTableYearInc(string pTable, string pYearField, int pYear, string pNoField, int pInc, bool pUpdLock,
            ref SqlConnection pConnection, ref SqlTransaction pTransaction)
        {
            // ISNULL turns an empty year into 0, e.g. a max of 12 with pInc 1 gives 13, and no
            // rows give 1. With pUpdLock, the rows read keep update locks until the caller's
            // transaction ends.
            string sql = "SELECT ISNULL(MAX(" + pNoField + "), 0) + @inc FROM " + pTable + (pUpdLock ? " WITH (UPDLOCK)" : "")
                + " WHERE " + pYearField + " = @year";
            using (var cmd = new SqlCommand(sql, pConnection, pTransaction))
            {
                cmd.Parameters.AddWithValue("@inc", pInc);
                cmd.Parameters.AddWithValue("@year", pYear);
                // ExecuteScalar returns the result as object, left to the caller to convert.
                return cmd.ExecuteScalar();
            }
        }
    }
}
