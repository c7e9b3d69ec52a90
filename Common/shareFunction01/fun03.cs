/*
 * For one pre-pay detail identified by a seven-part key, reports whether receipts exist, and
 * whether and by how much its payment has been offset. Keys builds the shared parameter set.
 * Payoffset runs one aggregate query that both offset helpers read, so calling both costs two
 * queries. All queries use the default connection, which is shared inside a TransactionScope.
 */
using System.Data;
using System.Data.SqlClient;
using MyLibrary;

namespace shareFunction01
{
    /// <summary>預撥明細的繳回與核銷沖抵</summary>
    public static class fun03
    {
        /// <summary>預撥明細是否已有繳回(tsbReceipt)</summary>
        public static bool ChekhaveReceipt_ForPrePay(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPrePayYear, int tsbPrePayNo)
        {
            string sql = @"
SELECT COUNT(*) AS ReceiptCount FROM tsbReceipt
WHERE tsbYear = @tsbYear AND tsbApplyNo = @tsbApplyNo AND tsbApplySeq = @tsbApplySeq AND tsbDecideNo = @tsbDecideNo
  AND tsbDecideSeq = @tsbDecideSeq AND tsbPrePayYear = @tsbPrePayYear AND tsbPrePayNo = @tsbPrePayNo";
            // COUNT(*) always returns one row, so Rows[0] exists even when there are no receipts.
            return ToolsFun.DBConver.ToInt(DataBaseExt.SelectQueryData(sql, Keys(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPrePayYear, tsbPrePayNo)).Rows[0][0]) > 0;
        }

        /// <summary>預撥明細的支付(付款號 tsbPayNoMapping)是否已有核銷沖抵(acpPayoffset)</summary>
        public static bool ChekhavePayoffset_ForPrePay(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPrePayYear, int tsbPrePayNo)
        {
            // True when at least one acpPayoffset row joins to the detail.
            return ToolsFun.DBConver.ToInt(Payoffset(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPrePayYear, tsbPrePayNo)["OffsetCount"]) > 0;
        }

        /// <summary>預撥明細已核銷沖抵的總金額</summary>
        public static decimal GetPayoffsetMoney_ForPrePay(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPrePayYear, int tsbPrePayNo)
        {
            // ISNULL in the query makes this 0 rather than DBNull when nothing is offset.
            return ToolsFun.DBConver.ToDecimal(Payoffset(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPrePayYear, tsbPrePayNo)["OffsetMoney"]);
        }

        private static DataRow Payoffset(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPrePayYear, int tsbPrePayNo)
        {
            // Aggregates without GROUP BY return exactly one row even when no detail or offset
            // matches, giving OffsetCount 0 and OffsetMoney 0. The join links the detail's payment
            // number tsbPayNoMapping to acpPayNo, while tsbDecideNo only filters the detail.
            string sql = @"
SELECT COUNT(O.acoSeq) AS OffsetCount, ISNULL(SUM(O.acoMoney), 0) AS OffsetMoney
FROM tsbPrePayDtl P
INNER JOIN acpPayoffset O
    ON  O.acmYear = P.tsbYear AND O.acmNo = P.tsbApplyNo AND O.acpPayYear = P.tsbPrePayYear
    AND O.acpPayNo = P.tsbPayNoMapping AND O.acpApplySeq = P.tsbApplySeq AND O.acpDecideSeq = P.tsbDecideSeq
WHERE P.tsbYear = @tsbYear AND P.tsbApplyNo = @tsbApplyNo AND P.tsbApplySeq = @tsbApplySeq AND P.tsbDecideNo = @tsbDecideNo
  AND P.tsbDecideSeq = @tsbDecideSeq AND P.tsbPrePayYear = @tsbPrePayYear AND P.tsbPrePayNo = @tsbPrePayNo";
            return DataBaseExt.SelectQueryData(sql, Keys(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPrePayYear, tsbPrePayNo)).Rows[0];
        }

        private static SqlParameter[] Keys(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPrePayYear, int tsbPrePayNo)
        {
            // Builds a new array on each call, since a SqlParameter can belong to only one
            // command's collection at a time.
            return new SqlParameter[]{
                new SqlParameter("@tsbYear", tsbYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@tsbApplySeq", tsbApplySeq),
                new SqlParameter("@tsbDecideNo", tsbDecideNo),
                new SqlParameter("@tsbDecideSeq", tsbDecideSeq),
                new SqlParameter("@tsbPrePayYear", tsbPrePayYear),
                new SqlParameter("@tsbPrePayNo", tsbPrePayNo)
            };
        }
    }
}
