/*
 * Runs SQL through ADO.NET and builds SELECT, UPDATE and DELETE text from fragments. Execute
 * chooses the connection. Outside a TransactionScope, each call opens and closes its own
 * connection. Inside one, all calls for the same connection string share a connection that stays
 * open until the transaction completes. SelectQueryData and the repository and helper classes
 * route through Execute, while the string helpers wrap or append WHERE, SET and ORDER BY
 * fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Transactions;

namespace MyLibrary
{
    public static class DataBaseExt
    {
        /// <summary>
        /// Static and shared by all requests, so every access is locked. Keys are the transaction
        /// identifier plus the connection string.
        /// </summary>
        private static readonly Dictionary<string, SqlConnection> TransactionConnections = new Dictionary<string, SqlConnection>();

        /// <summary>執行 SQL(查詢或異動)，回傳查詢結果</summary>
        public static DataTable SelectQueryData(string sql, SqlParameter[] parameters)
        {
            // Uses the LocalhostType connection string. Fill also runs statements that return no
            // rows, giving an empty table.
            return SelectQueryData(sql, parameters, ConfigExt.GetConnectionString(EnumExt.ConfigEnum.LocalhostType));
        }

        internal static DataTable SelectQueryData(string sql, SqlParameter[] parameters, string connectionString)
        {
            return Execute(connectionString, sql, parameters, cmd =>
            {
                var dt = new DataTable();
                new SqlDataAdapter(cmd).Fill(dt);
                return dt;
            });
        }

        /// <summary>
        /// 在同一個 TransactionScope 內所有指令共用一條開啟中的連線，交易結束時才關閉
        /// </summary>
        internal static T Execute<T>(string connectionString, string sql, SqlParameter[] parameters, Func<SqlCommand, T> action)
        {
            Transaction tran = Transaction.Current;
            if (tran == null)
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    return Run(conn, sql, parameters, action);
                }
            }
            // Including the connection string gives separate connections for different databases
            // inside the same scope.
            string key = tran.TransactionInformation.LocalIdentifier + "|" + connectionString;
            SqlConnection shared;
            lock (TransactionConnections)
            {
                if (!TransactionConnections.TryGetValue(key, out shared))
                {
                    shared = new SqlConnection(connectionString);
                    shared.Open();
                    TransactionConnections[key] = shared;
                    SqlConnection toClose = shared;
                    // When the transaction commits or rolls back, the entry is removed and its
                    // connection disposed. toClose captures this connection, not a later one
                    // stored under the same key.
                    tran.TransactionCompleted += (s, e) =>
                    {
                        lock (TransactionConnections) TransactionConnections.Remove(key);
                        toClose.Dispose();
                    };
                }
            }
            return Run(shared, sql, parameters, action);
        }

        private static T Run<T>(SqlConnection conn, string sql, SqlParameter[] parameters, Func<SqlCommand, T> action)
        {
            using (var cmd = new SqlCommand(sql, conn))
            {
                foreach (var p in parameters ?? new SqlParameter[0])
                {
                    // ADO.NET does not send a parameter whose Value is null, so null is turned
                    // into DBNull to pass NULL.
                    if (p.Value == null) p.Value = DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                // Parameters are cleared even on error so the same SqlParameter objects can be
                // added to another command, which ADO.NET refuses while they still belong to this
                // one.
                try { return action(cmd); }
                finally { cmd.Parameters.Clear(); }
            }
        }

        /// <summary>把查詢包成子查詢 A，再加上欄位、條件與排序</summary>
        public static string SelectExtension(this string sql, string pSELECT, string pWHERE, string pORDER)
        {
            // Example: sql SELECT * FROM X, pWHERE tsbYear = 115 and no order give SELECT * FROM
            // (SELECT * FROM X) A WHERE 1 = 1 AND tsbYear = 115 on separate lines. The 1 = 1 lets
            // every condition be added with AND.
            return "SELECT " + (string.IsNullOrWhiteSpace(pSELECT) ? "*" : pSELECT) + Environment.NewLine
                + "FROM (" + sql + Environment.NewLine + ") A" + Environment.NewLine
                + "WHERE 1 = 1 " + WhereExtension(pWHERE)
                + (string.IsNullOrWhiteSpace(pORDER) ? "" : Environment.NewLine + "ORDER BY " + pORDER);
        }

        public static string DeleteSqlExtension(this string sql, string pWHERE)
        {
            // Appends the condition to sql as is, so sql must already contain a WHERE clause for
            // the leading AND to be valid.
            return sql + WhereExtension(pWHERE);
        }

        public static string UpdateSqlExtension(this string sql, string pSET, string pWHERE)
        {
            if (!string.IsNullOrWhiteSpace(pSET))
                sql = Regex.Replace(sql, @"(?is)(\bSET\b).*?(\bFROM\b)", m => "SET " + pSET + Environment.NewLine + "    FROM");
            return sql + WhereExtension(pWHERE);
        }

        private static string WhereExtension(string pWHERE)
        {
            if (string.IsNullOrWhiteSpace(pWHERE)) return "";
            // A condition that already starts with AND or OR is used as is. Otherwise AND is
            // prefixed, e.g. x = 1 becomes AND x = 1.
            return Environment.NewLine + (Regex.IsMatch(pWHERE, @"^\s*(AND|OR)\b", RegexOptions.IgnoreCase) ? "" : "AND ") + pWHERE;
        }
    }
}
