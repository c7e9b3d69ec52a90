/*
 * Keeps the AP/APV copies in step with prepayment lines. Each public method changes apvPya rows
 * and then runs RefreshAP in the same batch, which deletes and regroups the apVPY rows for that
 * case and payment year. RefreshAP reuses @acmYear, @acmNo and @acpPayYear, so any statement it is
 * appended to must bind those three names.
 */
using System.Data.SqlClient;
using MyLibrary;

namespace shareFunction01
{
    /// <summary>
    /// 支付憑單副本：APV(apvPya，每筆預撥明細一列)與 AP(apVPY，每個付款號一列，金額為其 APV 合計)。
    /// 資料庫觸發程序會複製的資料，UseTriggerCopy 為 "0" 時由程式寫入
    /// </summary>
    public static class fun08
    {
        /// <summary>刪除預撥明細的 APV(付款號空值時不限付款號)，並重算該會簽案的 AP</summary>
        public static void Delete_AP_APV(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPrePayYear, int? tsbPayNoMapping)
        {
            string sql = @"
DELETE FROM apvPya
WHERE acmYear = @acmYear AND acmNo = @acmNo AND acpPayYear = @acpPayYear AND (acpPayNo = @acpPayNo OR @acpPayNo IS NULL)
  AND pyaApplySeq = @pyaApplySeq AND pyaDecideNo = @pyaDecideNo AND pyaDecideSeq = @pyaDecideSeq;" + RefreshAP;
            // APV rows of the case's other lines stay, so the rebuilt AP still includes their
            // totals.
            DataBaseExt.SelectQueryData(sql, new SqlParameter[]{
                new SqlParameter("@acmYear", tsbYear),
                new SqlParameter("@acmNo", tsbApplyNo),
                new SqlParameter("@acpPayYear", tsbPrePayYear),
                new SqlParameter("@acpPayNo", tsbPayNoMapping),
                new SqlParameter("@pyaApplySeq", tsbApplySeq),
                new SqlParameter("@pyaDecideNo", tsbDecideNo),
                new SqlParameter("@pyaDecideSeq", tsbDecideSeq)
            });
        }

        /// <summary>寫入預撥明細的 APV，並重算該會簽案的 AP</summary>
        public static void Add_AP_APV(tsbPrePayDtlDTO pData)
        {
            // After the insert, RefreshAP regroups by payment number. APV rows of 300 and 200
            // under payment number 1 become one apVPY row of 500, with the payee number and name
            // taken as the MAX over those rows.
            string sql = @"
INSERT INTO apvPya (acmYear, acmNo, acpPayYear, acpPayNo, pyaApplySeq, pyaDecideNo, pyaDecideSeq, pyaPrePayNo,
    pyaPayeeNo, pyaPayeeName, pyaOutlayYear, pyaOutlayCode, pyaPlanCode, pyaBgtDepCode, pyaMoney)
VALUES (@acmYear, @acmNo, @acpPayYear, @acpPayNo, @pyaApplySeq, @pyaDecideNo, @pyaDecideSeq, @pyaPrePayNo,
    @pyaPayeeNo, @pyaPayeeName, @pyaOutlayYear, @pyaOutlayCode, @pyaPlanCode, @pyaBgtDepCode, @pyaMoney);" + RefreshAP;
            DataBaseExt.SelectQueryData(sql, new SqlParameter[]{
                new SqlParameter("@acmYear", pData.tsbYear),
                new SqlParameter("@acmNo", pData.tsbApplyNo),
                new SqlParameter("@acpPayYear", pData.tsbPrePayYear),
                new SqlParameter("@acpPayNo", pData.tsbPayNoMapping ?? 0),
                new SqlParameter("@pyaApplySeq", pData.tsbApplySeq),
                new SqlParameter("@pyaDecideNo", pData.tsbDecideNo),
                new SqlParameter("@pyaDecideSeq", pData.tsbDecideSeq),
                new SqlParameter("@pyaPrePayNo", pData.tsbPrePayNo),
                new SqlParameter("@pyaPayeeNo", pData.tsbPayeeNo),
                new SqlParameter("@pyaPayeeName", pData.tsbPayeeName),
                new SqlParameter("@pyaOutlayYear", pData.tsbOutlayYear),
                new SqlParameter("@pyaOutlayCode", pData.tsbOutlayCode),
                new SqlParameter("@pyaPlanCode", pData.tsbPlanCode),
                new SqlParameter("@pyaBgtDepCode", pData.tsbBgtDepCode),
                new SqlParameter("@pyaMoney", pData.tsbMoney)
            });
        }

        /// <summary>依 APV 重建會簽案(付款年度)的 AP</summary>
        private const string RefreshAP = @"
DELETE FROM apVPY WHERE acmYear = @acmYear AND acmNo = @acmNo AND acpPayYear = @acpPayYear;
INSERT INTO apVPY (acmYear, acmNo, acpPayYear, acpPayNo, vpyPayeeNo, vpyPayeeName, vpyMoney)
SELECT acmYear, acmNo, acpPayYear, acpPayNo, MAX(pyaPayeeNo), MAX(pyaPayeeName), SUM(pyaMoney) FROM apvPya
WHERE acmYear = @acmYear AND acmNo = @acmNo AND acpPayYear = @acpPayYear
GROUP BY acmYear, acmNo, acpPayYear, acpPayNo";
    }
}
