/*
 * Handles the voucher side of prepayment lines: it lists issued voucher numbers in acpPayVisa,
 * picks the next payment number, deletes voucher rows before a resave, and copies a new outlay
 * code onto a decision line. The acpPayVisa methods map prepayment keys onto voucher columns: year
 * to acmYear, case number to acmNo, prepay year to acpPayYear and payment number to acpPayNo. The
 * two outlay-code updates share one SQL text and one parameter builder, so both statements bind
 * the same names.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MyLibrary;

namespace shareFunction01
{
    /// <summary>預撥明細的付款號、支付傳票(acpPayVisa)與核定明細用途別</summary>
    public static class fun07
    {
        /// <summary>預撥明細已開立的傳票號碼(多筆以逗號分隔)；沒有時為空字串。支付書編號 acmNo1 空值(或 0)時以核定明細號為準</summary>
        public static string ckeckacvExchNo(int tsbYear, int tsbApplyNo, int tsbPrePayYear, int tsbPayNoMapping, int tsbApplySeq, int tsbDecideSeq, int? acmNo1)
        {
            string sql = @"
SELECT acvExchNo FROM acpPayVisa
WHERE acmYear = @acmYear AND acmNo = @acmNo AND acmNo1 = @acmNo1 AND acpPayYear = @acpPayYear AND acpPayNo = @acpPayNo
  AND acpApplySeq = @acpApplySeq AND acpDecideSeq = @acpDecideSeq AND ISNULL(acvExchNo, '') <> ''
ORDER BY acvExchNo";
            SqlParameter[] parm = new SqlParameter[]{
                new SqlParameter("@acmYear", tsbYear),
                new SqlParameter("@acmNo", tsbApplyNo),
                new SqlParameter("@acmNo1", (acmNo1 ?? 0) == 0 ? tsbDecideSeq : acmNo1.Value),
                new SqlParameter("@acpPayYear", tsbPrePayYear),
                new SqlParameter("@acpPayNo", tsbPayNoMapping),
                new SqlParameter("@acpApplySeq", tsbApplySeq),
                new SqlParameter("@acpDecideSeq", tsbDecideSeq)
            };
            // The query already drops empty numbers and sorts the rest, so two vouchers give a
            // result such as "A1,A2". No rows give an empty string, because joining an empty
            // sequence yields one.
            return string.Join(",", DataBaseExt.SelectQueryData(sql, parm).Rows.Cast<DataRow>().Select(r => r["acvExchNo"] + ""));
        }

        /// <summary>下一個付款號：該會簽案在付款年度已用的最大付款號(預撥明細 tsbPayNoMapping、支付主檔 actPay)加 1</summary>
        public static int getMaxacpPayNo(int tsbYear, int tsbApplyNo, int acpPayYear)
        {
            // MAX runs over both sources, so a number used in either table counts. With prepay
            // numbers 1 and 2 and an actPay number 3 the result is 4. With no rows, ISNULL turns
            // the missing maximum into 0, so the first number is 1.
            string sql = @"
SELECT ISNULL(MAX(PayNo), 0) + 1 AS NextPayNo FROM (
    SELECT tsbPayNoMapping AS PayNo FROM tsbPrePayDtl WHERE tsbYear = @tsbYear AND tsbApplyNo = @tsbApplyNo AND tsbPrePayYear = @acpPayYear
    UNION
    SELECT acpPayNo AS PayNo FROM actPay WHERE acmYear = @tsbYear AND acmNo = @tsbApplyNo AND acpPayYear = @acpPayYear
) AS A";
            SqlParameter[] parm = new SqlParameter[]{
                new SqlParameter("@tsbYear", tsbYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@acpPayYear", acpPayYear)
            };
            // An aggregate query without GROUP BY returns one row even when nothing matches, so
            // Rows[0][0] exists.
            return ToolsFun.DBConver.ToInt(DataBaseExt.SelectQueryData(sql, parm).Rows[0][0]);
        }

        /// <summary>
        /// 刪除預撥明細支付的傳票(重新存檔前)。支付書編號在審核時才指定時，傳票可能記在核定明細號或支付書編號下，
        /// 故依兩種條件刪除：pByLine = 1 時刪除該明細(會簽明細號、核定明細號)的傳票，pByAcmNo1 = 1 時刪除支付書編號 acmNo1 的傳票；
        /// pWithExchNo = 1 時連已開立傳票號碼者一併刪除，否則只刪未開立者
        /// </summary>
        public static void Delete_acvPayvisa(int tsbYear, int tsbApplyNo, int tsbPrePayYear, int tsbPayNoMapping, int tsbApplySeq, int tsbDecideSeq,
            int pByLine, int acmNo1, int pByAcmNo1, int pWithExchNo)
        {
            string sql = @"
DELETE FROM acpPayVisa
WHERE acmYear = @acmYear AND acmNo = @acmNo AND acpPayYear = @acpPayYear AND acpPayNo = @acpPayNo
  AND ((@pByLine = 1 AND acpApplySeq = @acpApplySeq AND acpDecideSeq = @acpDecideSeq) OR (@pByAcmNo1 = 1 AND acmNo1 = @acmNo1))
  AND (@pWithExchNo = 1 OR ISNULL(acvExchNo, '') = '')";
            SqlParameter[] parm = new SqlParameter[]{
                new SqlParameter("@acmYear", tsbYear),
                new SqlParameter("@acmNo", tsbApplyNo),
                new SqlParameter("@acpPayYear", tsbPrePayYear),
                new SqlParameter("@acpPayNo", tsbPayNoMapping),
                new SqlParameter("@acpApplySeq", tsbApplySeq),
                new SqlParameter("@acpDecideSeq", tsbDecideSeq),
                new SqlParameter("@acmNo1", acmNo1),
                new SqlParameter("@pByLine", pByLine),
                new SqlParameter("@pByAcmNo1", pByAcmNo1),
                new SqlParameter("@pWithExchNo", pWithExchNo)
            };
            DataBaseExt.SelectQueryData(sql, parm);
        }

        /// <summary>核定明細改用預撥明細的用途別</summary>
        public static void Update_OutlayCode(string tsbOutlayCode, int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq)
        {
            DataBaseExt.SelectQueryData(UpdateOutlayCodeSQL, OutlayCodeParameters(tsbOutlayCode, tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq));
        }

        /// <summary>同 Update_OutlayCode，並做資料庫觸發程序會做的事：支付憑單副本(apvPya)的用途別一併更新</summary>
        public static void Update_OutlayCode_NoTrigger(string tsbOutlayCode, int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq)
        {
            // Both statements run in one batch with the same parameter array, so the apvPya copy
            // receives exactly the code written to tsbDecideDtl.
            DataBaseExt.SelectQueryData(UpdateOutlayCodeSQL + @";
UPDATE apvPya SET pyaOutlayCode = @tsbOutlayCode
WHERE acmYear = @tsbYear AND acmNo = @tsbApplyNo AND pyaApplySeq = @tsbApplySeq AND pyaDecideNo = @tsbDecideNo AND pyaDecideSeq = @tsbDecideSeq",
                OutlayCodeParameters(tsbOutlayCode, tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq));
        }

        private const string UpdateOutlayCodeSQL = @"
UPDATE tsbDecideDtl SET tsbOutlayCode = @tsbOutlayCode
WHERE tsbYear = @tsbYear AND tsbApplyNo = @tsbApplyNo AND tsbApplySeq = @tsbApplySeq AND tsbDecideNo = @tsbDecideNo AND tsbDecideSeq = @tsbDecideSeq";

        private static SqlParameter[] OutlayCodeParameters(string tsbOutlayCode, int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq)
        {
            return new SqlParameter[]{
                new SqlParameter("@tsbOutlayCode", tsbOutlayCode),
                new SqlParameter("@tsbYear", tsbYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@tsbApplySeq", tsbApplySeq),
                new SqlParameter("@tsbDecideNo", tsbDecideNo),
                new SqlParameter("@tsbDecideSeq", tsbDecideSeq)
            };
        }
    }
}
