/*
 * Looks up outlay codes for a drop-down list. getOutlayCodeItems reads codOutlayCode for one code
 * version and one code prefix, and names the result columns Ivalue and IText to match
 * DDLOutlayCodeItem's properties.
 */
using System.Data;
using System.Data.SqlClient;
using MyLibrary;

namespace codOutlayCodeT.DAT
{
    public class codOutlayCodeT01
    {
        /// <summary>用途別下拉選項：Ivalue 代碼，IText「代碼 名稱」</summary>
        public class DDLOutlayCodeItem
        {
            public string IText { get; set; }
            public string Ivalue { get; set; }
        }

        /// <summary>該年度某用途別大類(代碼前 2 碼)下的各細項用途別，欄位名稱即 DDLOutlayCodeItem 的屬性</summary>
        public DataTable getOutlayCodeItems(string oulGroupCode, int codCodeVer)
        {
            string sql = @"
SELECT A.oulOutlayCode AS Ivalue, A.oulOutlayCode + ' ' + ISNULL(A.oulOutlayName, '') AS IText
    FROM codOutlayCode A
    WHERE A.codCodeVer = @codCodeVer
    AND A.oulLevel > 1
    AND A.oulOutlayCode LIKE @oulGroupCode
    ORDER BY A.oulOutlayCode";
            SqlParameter[] parm = new SqlParameter[]{
                new SqlParameter("@codCodeVer", codCodeVer),
                new SqlParameter("@oulGroupCode", oulGroupCode + "%")
            };
            return DataBaseExt.SelectQueryData(sql, parm);
        }
    }
}
