/*
 * Checks every decision of one co-signed case for prepayments above the approved amount. One
 * grouped query returns, per decision number, the summed approved money and the summed prepaid
 * money, and the loop turns each overspent decision into one message line.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MyLibrary;
using ToolsFun;

namespace shareFunction01
{
    /// <summary>整個會簽案的預撥檢查</summary>
    public static class fun05
    {
        /// <summary>會簽案各核定的預撥總額超過核定總額時的訊息(每個核定一行)；都未超過時為空字串</summary>
        public static string ChekALL(int tsbYear, int tsbApplyNo)
        {
            string sql = @"
SELECT D.tsbDecideNo, SUM(D.tsbMoney) AS DecideMoney,
    (SELECT ISNULL(SUM(P.tsbMoney), 0) FROM tsbPrePayDtl P
     WHERE P.tsbYear = D.tsbYear AND P.tsbApplyNo = D.tsbApplyNo AND P.tsbDecideNo = D.tsbDecideNo) AS PrePayMoney
FROM tsbDecideDtl D
WHERE D.tsbYear = @tsbYear AND D.tsbApplyNo = @tsbApplyNo
GROUP BY D.tsbYear, D.tsbApplyNo, D.tsbDecideNo";
            string msg = "";
            foreach (DataRow r in DataBaseExt.SelectQueryData(sql, new[] { new SqlParameter("@tsbYear", tsbYear), new SqlParameter("@tsbApplyNo", tsbApplyNo) }).Rows)
            {
                // The test is strictly greater, so prepaid equal to approved passes. For example,
                // approved 300 and prepaid 350 on decision 3 yields one line. A decision with no
                // prepay rows gets 0 from ISNULL and is not reported.
                if (DBConver.ToDecimal(r["PrePayMoney"]) > DBConver.ToDecimal(r["DecideMoney"]))
                    msg += string.Format("核定號:{0} 預撥總額 {1:N0} 元大於核定金額 {2:N0} 元", r["tsbDecideNo"], DBConver.ToDecimal(r["PrePayMoney"]),
                        DBConver.ToDecimal(r["DecideMoney"])) + Environment.NewLine;
            }
            return msg;
        }
    }
}
