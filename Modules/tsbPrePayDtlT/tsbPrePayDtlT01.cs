/*
 * Deletes the detail lines of one pre-payment, named by five key values, by running raw SQL
 * through DataBaseExt. One entry point deletes only the lines. The other deletes, in one batch,
 * first the actPay rows tied to those lines and then the lines.
 */
using System.Data.SqlClient;
using MyLibrary;

namespace tsbPrePayDtlT.DAT
{
    public class tsbPrePayDtlT01
    {
        /// <summary>
        /// It matches five keys, not the seven the repository's delete uses, so it takes every line
        /// of the pre-payment at once.
        /// </summary>
        private const string DeleteLines = @"
--刪除該筆預撥的全部明細
DELETE A
    FROM tsbPrePayDtl A
    WHERE A.tsbYear = @tsbYear AND A.tsbApplyNo = @tsbApplyNo AND A.tsbDecideNo = @tsbDecideNo
    AND A.tsbPrePayYear = @tsbPrePayYear AND A.tsbPrePayNo = @tsbPrePayNo;";

        /// <summary>
        /// 資料庫無 trigger 時，一併刪除這些明細在支付主檔 actPay 的副本(acpPayNo = tsbPayNoMapping)，
        /// 即 trigger 在刪除明細時所做的事；留下的明細由頁面再以 fun08.Add_AP_APV 寫回
        /// </summary>
        private const string DeleteActPay = @"
DELETE A
    FROM actPay A
    WHERE A.acmYear = @tsbYear AND A.acmNo = @tsbApplyNo AND A.acpPayYear = @tsbPrePayYear
    AND A.acpPayNo IN (SELECT P.tsbPayNoMapping FROM tsbPrePayDtl P
        WHERE P.tsbYear = @tsbYear AND P.tsbApplyNo = @tsbApplyNo AND P.tsbDecideNo = @tsbDecideNo
        AND P.tsbPrePayYear = @tsbPrePayYear AND P.tsbPrePayNo = @tsbPrePayNo);";

        /// <summary>刪除預撥明細(資料庫 trigger 處理副本)</summary>
        public void Del_tsbPrePayDtl(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            // SelectQueryData runs the DELETE text here, and the table it returns is ignored.
            DataBaseExt.SelectQueryData(DeleteLines, Keys(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo));
        }

        /// <summary>刪除預撥明細及其 actPay 副本(UseTriggerCopy = 0)</summary>
        public void Del_tsbPrePayDtl_NoTrigger(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            // DeleteActPay must come first, because its subquery reads tsbPayNoMapping from the
            // lines that DeleteLines removes. In the reverse order, no actPay row would match.
            DataBaseExt.SelectQueryData(DeleteActPay + DeleteLines, Keys(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo));
        }

        private static SqlParameter[] Keys(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            // A new array is built on each call, because a SqlParameter can belong to only one
            // parameter collection.
            return new SqlParameter[]{
                new SqlParameter("@tsbYear", tsbYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@tsbDecideNo", tsbDecideNo),
                new SqlParameter("@tsbPrePayYear", tsbPrePayYear),
                new SqlParameter("@tsbPrePayNo", tsbPrePayNo)
            };
        }
    }
}
