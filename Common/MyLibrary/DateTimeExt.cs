/*
 * Parses Republic of China dates by adding 1911 to the year, and falls back to general
 * invariant-culture parsing for other input.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MyLibrary
{
    public static class DateTimeExt
    {
        /// <summary>日期字串轉日期：民國 yyy/MM/dd (例如 115/05/02，年為 1 到 3 位數) 或西元日期 (2026/05/02、2026-05-02 …)</summary>
        public static bool IsValidDate(string pValue, out DateTime pResult)
        {
            // Only a 1–3 digit year matches, so 2026/05/02 skips this branch. The separators may
            // be /, . or -.
            Match roc = Regex.Match(pValue ?? "", @"^\s*(\d{1,3})[/.-](\d{1,2})[/.-](\d{1,2})\s*$");
            // Example: 115/05/02 becomes 2026/05/02. An impossible day such as 115/02/30 returns
            // false instead of falling back to the general parse.
            if (roc.Success)
                return DateTime.TryParseExact((int.Parse(roc.Groups[1].Value) + 1911) + "/" + roc.Groups[2].Value + "/" + roc.Groups[3].Value,
                    "yyyy/M/d", CultureInfo.InvariantCulture, DateTimeStyles.None, out pResult);
            return DateTime.TryParse(pValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out pResult);
        }
    }
}
