/*
 * Queues scripts to run after the page loads through the current Page's ClientScript, so it works
 * only while the current handler is a Page.
 */
using System.Web;
using System.Web.UI;

namespace MyLibrary
{
    public static class JavaScriptExt
    {
        /// <summary>頁面載入後以 alert 顯示訊息</summary>
        public static void Alert(string pMessage)
        {
            // JavaScriptStringEncode with true adds the quotes and escapes the text. The key comes
            // from the script's hash, so the same message shown twice in one request appears once.
            string script = "alert(" + HttpUtility.JavaScriptStringEncode(pMessage, true) + ");";
            RegisterStartupJS("alert" + script.GetHashCode(), script);
        }

        /// <summary>頁面載入後執行的 script(同一 pKey 只登記一次)</summary>
        public static void RegisterStartupJS(string pKey, string pScript)
        {
            Page page = HttpContext.Current.Handler as Page;
            page.ClientScript.RegisterStartupScript(typeof(JavaScriptExt), pKey, pScript, true);
        }
    }
}
