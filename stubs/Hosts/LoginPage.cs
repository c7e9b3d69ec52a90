// Stand-in for the host system's sign-in page (mapped to ~/Login.aspx in web.config): a plain form that sets
// Session default_Year (ROC year), default_UserName and default_UnitNo and goes back to ReturnUrl; signed in
// without a ReturnUrl it lists the menus of sysMenu with links to the pre-payment list.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using MyLibrary;

namespace DB.sysMenu.DAT
{
    public class LoginPage : IHttpHandler, IRequiresSessionState
    {
        public const string Path = "~/Login.aspx";

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext ctx)
        {
            string returnUrl = ctx.Request.QueryString["ReturnUrl"];
            if (ctx.Request.HttpMethod == "POST")
            {
                ctx.Session["default_Year"] = ctx.Request.Form["default_Year"];
                ctx.Session["default_UserName"] = ctx.Request.Form["default_UserName"];
                ctx.Session["default_UnitNo"] = ctx.Request.Form["default_UnitNo"];
                if (sysMenuBZ.IsLogin(ctx.Session) && !string.IsNullOrEmpty(returnUrl) && returnUrl.StartsWith("/"))
                {
                    ctx.Response.Redirect(returnUrl, false);
                    return;
                }
            }
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>登入</title></head><body>");
            html.Append("<form method=\"post\"><h3>登入(系統登入替身)</h3>")
                .Append(Field("年度(民國)", "default_Year", ctx.Session["default_Year"] + "", (DateTime.Today.Year - 1911).ToString()))
                .Append(Field("使用者", "default_UserName", ctx.Session["default_UserName"] + "", "user01"))
                .Append(Field("單位代碼", "default_UnitNo", ctx.Session["default_UnitNo"] + "", "A01"))
                .Append("<button type=\"submit\">登入</button></form>");
            if (sysMenuBZ.IsLogin(ctx.Session))
            {
                html.Append("<h3>單元</h3><ul>");
                DataTable menus = DataBaseExt.SelectQueryData("SELECT PK_MnuNo, mnuName, mnuMode FROM sysMenu ORDER BY PK_MnuNo", new SqlParameter[0]);
                foreach (DataRow r in menus.Rows)
                    html.AppendFormat("<li><a href=\"{0}?MenuID={1}\">{1} {2}</a> ({3})</li>",
                        VirtualPathUtility.ToAbsolute("~/FrmPrePay_tsbPrePay/index.aspx"), HttpUtility.HtmlEncode(r["PK_MnuNo"]),
                        HttpUtility.HtmlEncode(r["mnuName"]), HttpUtility.HtmlEncode(r["mnuMode"]));
                html.Append("</ul>");
            }
            ctx.Response.ContentType = "text/html";
            ctx.Response.Charset = "utf-8";
            ctx.Response.Write(html.Append("</body></html>").ToString());
        }

        private static string Field(string pLabel, string pName, string pValue, string pDefault)
        {
            return "<p><label>" + pLabel + " <input name=\"" + pName + "\" value=\"" + HttpUtility.HtmlAttributeEncode(pValue == "" ? pDefault : pValue) + "\"></label></p>";
        }
    }
}
