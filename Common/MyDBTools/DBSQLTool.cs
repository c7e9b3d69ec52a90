/*
 * Prepares a command on the OldAccType database with its own SqlTransaction, reusing the caller's
 * connection and transaction across calls through ref parameters. The caller commits only when the
 * return value is true, so nested helpers share one transaction owned by the outermost call.
 */
using System.Data.SqlClient;
using System.Transactions;
using MyLibrary;

namespace MyDBTools
{
    /// <summary>共用連線/交易工具</summary>
    public static class DBSQLTool
    {
        /// <summary>
        /// 開啟舊帳務系統(OldAccType)的連線與它自己的交易(不加入頁面的 TransactionScope)；
        /// 回傳是否在此開始交易(呼叫端據此 Commit)。連線已開且交易仍進行中時沿用之，回傳 false。
        /// </summary>
        public static bool CheckConnection(ref SqlCommand cmd, ref SqlTransaction tran, ref SqlConnection conn)
        {
            if (conn == null || conn.State != System.Data.ConnectionState.Open)
            {
                // Suppress keeps the new connection out of any ambient TransactionScope, so its
                // work commits or rolls back only through the SqlTransaction here.
                using (new TransactionScope(TransactionScopeOption.Suppress))
                {
                    conn = new SqlConnection(ConfigExt.GetConnectionString(EnumExt.ConfigEnum.OldAccType));
                    conn.Open();
                }
                // A transaction from an earlier connection cannot be used on the new one, so it is
                // dropped.
                tran = null;
            }
            // After Commit or Rollback, a SqlTransaction's Connection is null, so a finished
            // transaction also starts a new one.
            bool began = tran == null || tran.Connection == null;
            if (began) tran = conn.BeginTransaction();
            if (cmd == null) cmd = conn.CreateCommand();
            cmd.Connection = conn;
            cmd.Transaction = tran;
            return began;
        }
    }
}
