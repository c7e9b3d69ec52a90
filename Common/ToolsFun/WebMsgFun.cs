/*
 * Writes an alert script straight into the response at the point of the call, instead of
 * registering it with the page. JavaScriptStringEncode with true quotes and escapes the message.
 */
using System.Web;

namespace ToolsFun
{
    public static class WebMsgFun
    {
        /// <summary>直接輸出 alert 訊息(呼叫端之後通常 Response.End)</summary>
        public static void Show(string pMessage)
        {
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(" + HttpUtility.JavaScriptStringEncode(pMessage, true) + ");</script>");
        }
    }
}
