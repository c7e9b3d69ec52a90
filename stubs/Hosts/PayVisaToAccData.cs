// Stand-in for the old accounting system's voucher exchange (DB.ActToOldAcc.BIZ.PayVisaToAccData): the real one
// sends a payment's voucher data to the old accounting system's own database. Here that database is OldAcc on the
// SQL Server stand-in (tables in stubs/sqlserver/oldacc.sql): one AccExchNo row per payment line sent, holding its
// exchange set number (交換套號), written and removed on the caller's connection and transaction
// (MyDBTools.DBSQLTool.CheckConnection).
using System.Data.SqlClient;

namespace DB.ActToOldAcc.BIZ
{
    public static class PayVisaToAccData
    {
        /// <summary>刪除交換套號檔資料：支付 (會簽年度, 會簽系統號, 支付書號 acmNo1) 付款號 pPayNo 到 pPayNoTo 的資料</summary>
        public static void DeleteAccVisaData(int pAcmYear, int pAcmNo, int pAcmNo1, int pDecideSeq, int pVisaYear, int pPayNo, int pPayNoTo, int pPayNo1,
            ref SqlCommand cmd, ref SqlConnection conn, ref SqlTransaction tran)
        {
            Execute(cmd, @"DELETE FROM AccExchNo WHERE acmYear = @acmYear AND acmNo = @acmNo AND acmNo1 = @acmNo1
AND acpPayNo BETWEEN @acpPayNo AND @acpPayNoTo AND acpPayNo1 = @acpPayNo1",
                "@acmYear", pAcmYear, "@acmNo", pAcmNo, "@acmNo1", pAcmNo1, "@acpPayNo", pPayNo, "@acpPayNoTo", pPayNoTo, "@acpPayNo1", pPayNo1);
        }

        /// <summary>
        /// 檢查交換套號：付款號 pPayNo 到 pPayNoTo 各筆尚無交換套號資料時寫入一筆，套號 = 會簽年度 + 5 位會簽系統號 + 2 位付款號
        /// (例如 115、1、付款號 2 → 1150000102)；pResult 為寫入筆數
        /// </summary>
        public static void ChkAccExchNo(int pAcmYear, int pAcmNo, int pApplySeq, int pAcmNo1, int pDayDiff1, int pDecideSeq, int pCount,
            int pPayYear, int pPayNo, int pDayDiff2, int pPayNoTo, int pPayNo1, string pVisaKind, string pSendFlag,
            ref SqlCommand cmd, ref SqlConnection conn, ref SqlTransaction tran, ref int pResult)
        {
            pResult = 0;
            for (int payNo = pPayNo; payNo <= pPayNoTo; payNo++)
                pResult += Execute(cmd, @"INSERT INTO AccExchNo (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, acpPayNo1, tsbApplySeq, tsbDecideSeq, exchNo, visaKind, sendFlag, createDTime)
SELECT @acmYear, @acmNo, @acmNo1, @acpPayYear, @acpPayNo, @acpPayNo1, @tsbApplySeq, @tsbDecideSeq, @exchNo, @visaKind, @sendFlag, GETDATE()
WHERE NOT EXISTS (SELECT 1 FROM AccExchNo WHERE acmYear = @acmYear AND acmNo = @acmNo AND acmNo1 = @acmNo1 AND acpPayNo = @acpPayNo AND acpPayNo1 = @acpPayNo1)",
                    "@acmYear", pAcmYear, "@acmNo", pAcmNo, "@acmNo1", pAcmNo1, "@acpPayYear", pPayYear, "@acpPayNo", payNo, "@acpPayNo1", pPayNo1,
                    "@tsbApplySeq", pApplySeq, "@tsbDecideSeq", pDecideSeq, "@exchNo", pAcmYear + pAcmNo.ToString("D5") + payNo.ToString("D2"),
                    "@visaKind", pVisaKind, "@sendFlag", pSendFlag);
        }

        private static int Execute(SqlCommand cmd, string sql, params object[] nameValues)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            for (int i = 0; i < nameValues.Length; i += 2) cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
            return cmd.ExecuteNonQuery();
        }
    }
}
