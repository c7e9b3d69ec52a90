// Stand-in for the host system's menu data (DB.SystemData.DAT.SysDataDT): the menu's key and mode
// (sysMenu.PK_MnuNo, sysMenu.mnuMode, e.g. "mod=2") read from the sysMenu table of the program's database.
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using MyLibrary;

namespace DB.SystemData.DAT
{
    public static class SysDataDT
    {
        /// <summary>單元的 PK_MnuNo 與 mnuMode；查無此單元時為空的 SortedList(無權限)</summary>
        /// <param name="pOption">保留(呼叫端皆傳 null)</param>
        public static SortedList GetMenuModeDT(string pMenuID, object pOption = null)
        {
            var result = new SortedList();
            DataTable dt = DataBaseExt.SelectQueryData("SELECT PK_MnuNo, mnuMode FROM sysMenu WHERE PK_MnuNo = @MenuID",
                new[] { new SqlParameter("@MenuID", pMenuID ?? "") });
            if (dt.Rows.Count > 0)
                foreach (DataColumn col in dt.Columns) result[col.ColumnName] = dt.Rows[0][col] + "";
            return result;
        }
    }
}
