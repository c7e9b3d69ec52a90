/*
 * Reads the numbering data for the pre-payments of one approval and pre-pay year from tsbPrePay in
 * a single query.
 */
using System.Data;
using System.Data.SqlClient;
using MyLibrary;

namespace tsbPrePayT.DAT
{
    public class tsbPrePayT01
    {
        /// <summary>核定案在該預撥年度的預撥號：最大號 MaxPrePayNo、與 tsbPrePayNo 同號的筆數 SameNoCount</summary>
        public DataTable getPrePayNoData(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            // An aggregate without GROUP BY returns one row even when nothing matches, and ISNULL
            // makes both columns 0 then. Example: existing numbers 1, 2 and 3 with @tsbPrePayNo =
            // 3 give MaxPrePayNo 3 and SameNoCount 1.
            string sql = @"
SELECT ISNULL(MAX(A.tsbPrePayNo), 0) AS MaxPrePayNo,
       ISNULL(SUM(CASE WHEN A.tsbPrePayNo = @tsbPrePayNo THEN 1 ELSE 0 END), 0) AS SameNoCount
    FROM tsbPrePay A
    WHERE A.tsbYear = @tsbYear
    AND A.tsbApplyNo = @tsbApplyNo
    AND A.tsbDecideNo = @tsbDecideNo
    AND A.tsbPrePayYear = @tsbPrePayYear";
            SqlParameter[] parm = new SqlParameter[]{
                new SqlParameter("@tsbYear", tsbYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@tsbDecideNo", tsbDecideNo),
                new SqlParameter("@tsbPrePayYear", tsbPrePayYear),
                new SqlParameter("@tsbPrePayNo", tsbPrePayNo)
            };
            return DataBaseExt.SelectQueryData(sql, parm);
        }
    }
}
