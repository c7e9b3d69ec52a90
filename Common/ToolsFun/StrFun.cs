using System.Text.RegularExpressions;

namespace ToolsFun
{
    public static class StrFun
    {
        /// <summary>轉成整數(Session、DataRow 等的值)，如 C 的 atoi 取開頭的整數部分(例如 "-10000.0000" → -10000)；null、空值或非數字為 0</summary>
        public static int atoi(object pValue)
        {
            int result;
            // Only the leading integer is kept, so "12abc" gives 12 and "abc" gives 0. Values
            // outside the int range give 0.
            return int.TryParse(Regex.Match((pValue + "").Trim(), @"^[+-]?\d+").Value, out result) ? result : 0;
        }
    }
}
