/*
 * Reads one setting from the current menu entry's mnuMode string. It looks up sysMenu by the
 * MenuID URL parameter on the default connection, then scans the &-separated name=value pairs for
 * the requested key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using MyLibrary;

namespace MyClassLibrary
{
    /// <summary>目前單元(網址參數 MenuID)的模式 sysMenu.mnuMode，例如 mod=2&amp;ReSaveByacmNo1Change=1，的個別設定值</summary>
    public class GetMenuMnuMode
    {
        /// <summary>mnuMode 內 pKey 的值；沒有此設定時為空字串</summary>
        public static string GetMenuModeKeyVal(string pKey)
        {
            // A missing MenuID is sent as "". When no row comes back, mnuMode is "" and so is the
            // result.
            DataTable dt = DataBaseExt.SelectQueryData("SELECT mnuMode FROM sysMenu WHERE PK_MnuNo = @MenuID",
                new[] { new SqlParameter("@MenuID", HttpContext.Current.Request.QueryString["MenuID"] ?? "") });
            string mnuMode = dt.Rows.Count > 0 ? dt.Rows[0]["mnuMode"] + "" : "";
            // Pieces without exactly one = are skipped. Names are trimmed and compared ignoring
            // case, and the first match wins, e.g. key "mod" in "mod=2&ReSaveByacmNo1Change=1"
            // gives "2".
            string[] item = mnuMode.Split('&').Select(x => x.Split('='))
                .FirstOrDefault(x => x.Length == 2 && x[0].Trim().Equals(pKey, StringComparison.OrdinalIgnoreCase));
            return item == null ? "" : item[1].Trim();
        }
    }
}
