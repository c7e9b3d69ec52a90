/*
 * Registers a startup script after dropping an optional js: prefix. The key comes from the
 * script's hash, so a given script text runs once per request.
 */
using MyLibrary;

namespace ToolsFun
{
    public static class WebScriptFun
    {
        /// <summary>頁面載入後執行的 script；"js:" 開頭的字串其後即為 script</summary>
        public static void Write(string pScript)
        {
            string script = pScript.StartsWith("js:") ? pScript.Substring(3) : pScript;
            JavaScriptExt.RegisterStartupJS("js" + script.GetHashCode(), script);
        }
    }
}
