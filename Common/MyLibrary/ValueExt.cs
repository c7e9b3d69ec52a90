/*
 * Adds lenient lookup and conversion helpers for dictionaries and strings.
 */
using System.Collections.Generic;

namespace MyLibrary
{
    public static class DictionaryExt
    {
        /// <summary>取值；pDefaultIfMissing 為 true 時找不到鍵值回傳預設值，否則丟出 KeyNotFoundException</summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> pSource, TKey pKey, bool pDefaultIfMissing = false)
        {
            TValue value;
            // When the key is missing and pDefaultIfMissing is true, value holds default(TValue)
            // from TryGetValue, e.g. null for string and 0 for int.
            if (pSource.TryGetValue(pKey, out value) || pDefaultIfMissing) return value;
            throw new KeyNotFoundException("找不到參數 " + pKey);
        }
    }

    public static class StringExt
    {
        /// <summary>轉成整數，空值或非數字為 0</summary>
        public static int GetInt(this string pValue)
        {
            int result;
            // Decimals fail to parse, so "12.5" gives 0, while " 7 " gives 7 because surrounding
            // spaces are allowed.
            return int.TryParse(pValue, out result) ? result : 0;
        }
    }
}
