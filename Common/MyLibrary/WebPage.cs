/*
 * Enforces the naming link between a page and its settings view model, and returns a new instance
 * on each call, so defaults come only from the constructor.
 */
using System;

namespace MyLibrary
{
    public static class WebPage
    {
        /// <summary>
        /// 取得頁面設定：ViewModel 名稱須為頁面類別名稱加 "PageSettingViewModel"，預設值由 ViewModel 建構子給定
        /// </summary>
        public static T GetPageSettingsByModel<T>(string pPageName) where T : new()
        {
            // Example: pPageName tsb0101 requires type tsb0101PageSettingViewModel; any other type
            // name throws.
            if (typeof(T).Name != pPageName + "PageSettingViewModel")
                throw new InvalidOperationException(typeof(T).Name + " 不是頁面 " + pPageName + " 的設定(須為 " + pPageName + "PageSettingViewModel)");
            return new T();
        }
    }
}
