/*
 * Converts database values to int and decimal, falling back to 0, and maps SQL Server constraint
 * messages to user-facing text.
 */
using System;

namespace ToolsFun
{
    public static class DBConver
    {
        /// <summary>資料庫值轉整數，null、DBNull、空值或非數字為 0</summary>
        public static int ToInt(object pValue)
        {
            // A decimal is truncated toward zero first, e.g. 12.9 gives 12 and -3.7 gives -3.
            // StrFun.atoi then takes the leading integer.
            return StrFun.atoi(pValue is decimal ? Math.Truncate((decimal)pValue) : pValue);
        }

        /// <summary>資料庫值轉金額，null、DBNull、空值或非數字為 0</summary>
        public static decimal ToDecimal(object pValue)
        {
            decimal result;
            // Thousands separators are removed, e.g. "1,234.50" gives 1234.50.
            return decimal.TryParse((pValue + "").Replace(",", "").Trim(), out result) ? result : 0m;
        }

        /// <summary>資料庫錯誤訊息轉成使用者看得懂的說明</summary>
        public static string ToErrorMsg(string pMessage)
        {
            if (pMessage == null) return "";
            // Matching is case-sensitive, and key violations are checked before reference errors.
            // Any other message is returned unchanged.
            if (pMessage.Contains("PRIMARY KEY") || pMessage.Contains("UNIQUE")) return "資料重複，無法存檔。";
            if (pMessage.Contains("FOREIGN KEY") || pMessage.Contains("REFERENCE")) return "資料已被其他資料參照，無法異動。";
            return pMessage;
        }
    }
}
