/*
 * Rebuilds the values that deleting and rewriting a row would lose. getExtra_UpdateData reads the
 * row as it now stands in the database, keeps the columns that are in neither the screen data nor
 * the key set, and writes them out as a literal UPDATE statement; Literal turns each value into
 * SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using MyLibrary;

namespace shareFunction01
{
    /// <summary>刪除後重寫資料列時保留畫面沒有的欄位</summary>
    public static class fun06
    {
        /// <summary>
        /// 資料表 pTable 中鍵值為 pKeys 的資料列，其不在 pData(畫面帶回的欄位)內的欄位(例如傳票號碼、製票日期)，
        /// 以目前資料庫的值組成 UPDATE 指令；刪除並重寫該列後執行即可補回。查無資料列時為空字串
        /// </summary>
        public static string getExtra_UpdateData(string pTable, Dictionary<string, object> pKeys, DataTable pData)
        {
            string where = string.Join(" AND ", pKeys.Keys.Select(k => k + " = @" + k));
            DataTable current = DataBaseExt.SelectQueryData("SELECT * FROM " + pTable + " WHERE " + where,
                pKeys.Select(k => new SqlParameter("@" + k.Key, k.Value ?? DBNull.Value)).ToArray());
            if (current.Rows.Count == 0) return "";
            // Columns in pData or in the keys are left out. For keys {A=1}, a row with columns A,
            // B and C, and pData holding B, the result is "UPDATE T SET C = <C's current value>
            // WHERE A = 1;" followed by a line break.
            var extra = current.Columns.Cast<DataColumn>().Where(c => !pData.Columns.Contains(c.ColumnName) && !pKeys.ContainsKey(c.ColumnName)).ToList();
            if (extra.Count == 0) return "";
            return "UPDATE " + pTable + " SET " + string.Join(", ", extra.Select(c => c.ColumnName + " = " + Literal(current.Rows[0][c])))
                + " WHERE " + string.Join(" AND ", pKeys.Select(k => k.Key + " = " + Literal(k.Value))) + ";" + Environment.NewLine;
        }

        /// <summary>
        /// DateTime keeps milliseconds and, like numbers, uses the invariant culture, so 1234.5 is
        /// written with a dot under any locale. Strings become N'...' with single quotes doubled,
        /// bool becomes 1 or 0, and null or DBNull becomes NULL.
        /// </summary>
        private static string Literal(object pValue)
        {
            if (pValue == null || pValue is DBNull) return "NULL";
            if (pValue is DateTime) return "'" + ((DateTime)pValue).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (pValue is string) return "N'" + ((string)pValue).Replace("'", "''") + "'";
            if (pValue is bool) return (bool)pValue ? "1" : "0";
            if (pValue is Guid) return "'" + pValue + "'";
            return Convert.ToString(pValue, CultureInfo.InvariantCulture);
        }
    }
}
