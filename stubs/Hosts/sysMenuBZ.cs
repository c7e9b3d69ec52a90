// Stand-in for the host system's sign-in and menu permission checks (DB.sysMenu.DAT.sysMenuBZ): a visitor
// without the sign-in Session values (default_Year, default_UserName, default_UnitNo) is sent to the login
// stand-in (Login.aspx, LoginPage.cs); a menu not in sysMenu gets the no-permission answer.
using System.Web;
using System.Web.SessionState;
using DB.SystemData.DAT;

namespace DB.sysMenu.DAT
{
    public static class sysMenuBZ
    {
        /// <summary>未登入時的離開方式</summary>
        public enum AutoExitType
        {
            /// <summary>本頁轉往登入頁</summary>
            Self,
            /// <summary>回首頁(登入頁)，登入後回到本頁</summary>
            Home,
            /// <summary>關閉子視窗(主視窗轉往登入頁)</summary>
            Close,
            關閉子視窗與回到主窗體
        }

        public static void CheckLogin(int pMnuNo = -1, AutoExitType pExitType = AutoExitType.Self, bool pEndResponse = true)
        {
            HttpContext ctx = HttpContext.Current;
            if (IsLogin(ctx.Session)) return;
            string login = VirtualPathUtility.ToAbsolute(LoginPage.Path);
            if (pExitType == AutoExitType.Self || pExitType == AutoExitType.Home)
            {
                ctx.Response.Redirect(login + "?ReturnUrl=" + HttpUtility.UrlEncode(ctx.Request.RawUrl), pEndResponse);
                return;
            }
            ctx.Response.Write("<script type=\"text/javascript\">top.location.href = " + HttpUtility.JavaScriptStringEncode(login, true) + ";</script>");
            if (pEndResponse) ctx.Response.End();
        }

        /// <summary>檢查登入；有指定單元時再檢查單元是否存在(pMenuID 為 null 時由頁面自行以 GetMenuModeDT 判斷權限)</summary>
        public static void CheckMenuID(string pMenuID, int pMnuNo, AutoExitType pExitType)
        {
            CheckLogin(pMnuNo, pExitType);
            if (pMenuID == null || SysDataDT.GetMenuModeDT(pMenuID)["PK_MnuNo"] != null) return;
            ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
            HttpContext.Current.Response.End();
        }

        internal static bool IsLogin(HttpSessionState pSession)
        {
            return pSession != null && !string.IsNullOrEmpty(pSession["default_Year"] + "")
                && !string.IsNullOrEmpty(pSession["default_UserName"] + "") && !string.IsNullOrEmpty(pSession["default_UnitNo"] + "");
        }
    }
}
