/*
 * Provides input scrubbing and conversion of dates to Republic of China date strings.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace shareFunction01
{
    public static class fun01
    {
        /// <summary>清除查詢輸入中可組成 SQL 或 HTML 的字元(引號、分號、註解、角括號)，前後空白一併去掉</summary>
        public static string CleanInput(string pValue)
        {
            // Example: O'Brien--; becomes OBrien, and null gives "".
            return Regex.Replace(pValue ?? "", @"['"";<>]|--", "").Trim();
        }

        /// <summary>西元日期轉民國字串 yyy/MM/dd，例如 2026/03/05 → 115/03/05</summary>
        public static string Converto_ROCstring(DateTime pDate)
        {
            // The year is not padded: 2011 gives 100 and 1999 gives 88. The invariant culture
            // keeps the separator a literal /.
            return (pDate.Year - 1911) + pDate.ToString("/MM/dd", CultureInfo.InvariantCulture);
        }
    }
}
