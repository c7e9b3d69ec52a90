using System.Web;
using System.Web.UI;

namespace MyLibrary
{
    public static class JavaScriptExt
    {
        /// <summary>頁面載入後以 alert 顯示訊息</summary>
        public static void Alert(string pMessage)
        {
            Page page = HttpContext.Current.Handler as Page;
            string script = "alert(" + HttpUtility.JavaScriptStringEncode(pMessage, true) + ");";
            page.ClientScript.RegisterStartupScript(typeof(JavaScriptExt), "alert" + script.GetHashCode(), script, true);
        }
    }
}
