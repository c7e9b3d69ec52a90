/*
 * Gives the application's Web Forms pages a common base. Before any PreInit handler runs, it fills
 * [Dependency] properties from the Unity container kept in Application state. After all event
 * handling, it sets the disabled attribute of every drop-down and list box to match Enabled. Pages
 * read URL parameters, FormStatus, the postback-preserved Mod, and the session-held unit and
 * search conditions through its properties. PageBar is a plain settable holder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Practices.Unity;

namespace Core.BaseForm
{
    /// <summary>頁面作業狀態，由 QueryString 的 FormStatus 傳入(名稱或數值)，沒有時為檢視</summary>
    public enum PageFormStatus
    {
        /// <summary>
        /// The numeric values let the URL carry either form: FormStatus=1 and FormStatus=新增 both
        /// give 新增.
        /// </summary>
        檢視 = 0,
        新增 = 1,
        修改 = 2,
        刪除 = 3
    }

    /// <summary>
    /// 各作業頁面的基底：注入 [Dependency] 服務、QueryString、權限模式 Mod、登入單位、跨頁保留的查詢條件與分頁列
    /// </summary>
    public class basePage : System.Web.UI.Page
    {
        /// <summary>Global.asax 放 Unity 容器的 Application 鍵值</summary>
        public const string ContainerKey = "UnityContainer";

        /// <summary>
        /// Filled on the first read of QueryString and reused for the rest of the request, because
        /// each request gets a new page instance.
        /// </summary>
        private Dictionary<string, string> _QueryString;

        protected override void OnPreInit(EventArgs e)
        {
            // BuildUp runs before base.OnPreInit raises PreInit, so injected services are already
            // set inside PreInit handlers. Without a container in Application, the page runs with
            // no injection.
            UnityContainer container = Application[ContainerKey] as UnityContainer;
            if (container != null) container.BuildUp(this);
            base.OnPreInit(e);
        }

        /// <summary>
        /// Mono 的停用下拉選單(Enabled = false)不輸出 disabled 屬性(.NET 會輸出)，瀏覽器仍可選取並送出：補上
        /// </summary>
        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            // Runs after every event handler has set Enabled, so the attribute reflects the final
            // state.
            MarkDisabledLists(this);
        }

        private static void MarkDisabledLists(Control pParent)
        {
            foreach (Control c in pParent.Controls)
            {
                ListControl list = c as ListControl;
                if (list is DropDownList || list is ListBox)
                {
                    // Removing the attribute when the list is enabled matters because Attributes
                    // persist across postbacks with view state. Otherwise a list disabled earlier
                    // would stay disabled in the browser.
                    if (list.Enabled) list.Attributes.Remove("disabled");
                    else list.Attributes["disabled"] = "disabled";
                }
                // Recurses into every child, so lists inside panels, grids and user controls are
                // reached.
                MarkDisabledLists(c);
            }
        }

        /// <summary>
        /// 網址參數(名稱不分大小寫)。頁面產生的連結網址經過 HtmlEncode(&amp;)，先還原再解析
        /// </summary>
        public Dictionary<string, string> QueryString
        {
            get
            {
                if (_QueryString == null)
                {
                    // Example: a link written as ?MenuID=5&amp;FormStatus=1 decodes to
                    // MenuID=5&FormStatus=1 before parsing. Without HtmlDecode, the second key
                    // would be amp;FormStatus.
                    NameValueCollection qs = HttpUtility.ParseQueryString(HttpUtility.HtmlDecode(Request.Url.Query).TrimStart('?'));
                    // Entries with no name (for example ?abc) have a null key and are dropped,
                    // since ToDictionary rejects null keys. Repeated names arrive already joined
                    // by commas, e.g. a=1&a=2 gives "1,2".
                    _QueryString = qs.AllKeys.Where(k => k != null).ToDictionary(k => k, k => qs[k], StringComparer.OrdinalIgnoreCase);
                }
                return _QueryString;
            }
        }

        /// <summary>單元權限模式(sysMenu.mnuMode 的 mod 值)，回傳時保留</summary>
        public string Mod
        {
            // Returns "" instead of null until Mod is first set.
            get { return ViewState["Mod"] as string ?? ""; }
            set { ViewState["Mod"] = value; }
        }

        /// <summary>登入者單位</summary>
        public string UnitNo
        {
            // Concatenating with "" turns a missing session value into "".
            get { return Session["default_UnitNo"] + ""; }
        }

        /// <summary>查詢條件，存在 Session 讓換頁、選取、子視窗回來後仍保留</summary>
        public Dictionary<string, string> SearchValue
        {
            // The key includes the page's full type name, so each page class keeps its own
            // conditions. The value is null until the page first stores them.
            get { return Session["SearchValue_" + GetType().FullName] as Dictionary<string, string>; }
            set { Session["SearchValue_" + GetType().FullName] = value; }
        }

        public Core.Model.PageBar PageBar { get; set; }

        public PageFormStatus FormStatus
        {
            get
            {
                PageFormStatus status;
                // Reads the raw Request.QueryString, not the decoded QueryString property. A
                // missing or unparsable value gives 檢視.
                return Enum.TryParse(Request.QueryString["FormStatus"], out status) ? status : PageFormStatus.檢視;
            }
        }
    }
}
