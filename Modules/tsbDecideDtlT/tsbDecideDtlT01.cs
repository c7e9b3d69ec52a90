/*
 * Reads one decision line, including acmNo1, from tsbDecideDtl by year, case number, decision
 * number and decision line number. The caller gets the raw DataTable, whose column names match
 * tsbDecideDtlDTO's properties.
 */
using System.Data;
using System.Data.SqlClient;
using MyLibrary;

namespace tsbDecideDtlT.DAT
{
    public class tsbDecideDtlT01
    {
        /// <summary>一筆核定明細(含支付書編號 acmNo1)；核定明細號在核定書內不重複，不需申請書明細號</summary>
        public DataTable gettsbDtlData(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbDecideSeq)
        {
            // Every DTO column is selected through the A alias in DTO order, so a new DTO property
            // needs its column added here as well.
            string sql = @"
SELECT A.tsbYear, A.tsbApplyNo, A.tsbApplySeq, A.tsbDecideNo, A.tsbDecideSeq, A.tsbBgtKind, A.tsbBgtYear, A.tsbBgtMonth,
       A.tsbPayeeNo, A.tsbPayeeName, A.tsbOutlayYear, A.tsbOutlayCode, A.tsbBgtSourceCode, A.tsbAccKind, A.tsbBizCode,
       A.tsbMoney, A.tsbMoney1, A.tsbMoneyTotal, A.tsbMemo, A.tsbContractDTime, A.tsbPlanCode, A.tsbBgtDepCode, A.acmNo1
    FROM tsbDecideDtl A
    WHERE A.tsbYear = @tsbYear AND A.tsbApplyNo = @tsbApplyNo AND A.tsbDecideNo = @tsbDecideNo AND A.tsbDecideSeq = @tsbDecideSeq";
            // The four parameter names match the @ placeholders in the query one to one, and all
            // of them are ints.
            SqlParameter[] parm = new SqlParameter[]{
                new SqlParameter("@tsbYear", tsbYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@tsbDecideNo", tsbDecideNo),
                new SqlParameter("@tsbDecideSeq", tsbDecideSeq)
            };
            return DataBaseExt.SelectQueryData(sql, parm);
        }
    }
}
