/*
 * Turns the numbering query of tsbPrePayT01 into the next free pre-pay number, and into a check,
 * after insert, that a number was taken only once.
 */
using System.Data;
using ToolsFun;
using tsbPrePayT.DAT;

namespace tsbPrePayT.Biz
{
    public class tsbPrePayTBase01
    {
        /// <summary>下一個預撥號：核定案在該預撥年度的最大預撥號 + 1(尚無預撥為 1)</summary>
        public int getMaxPrePayNo(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear)
        {
            // It passes 0 as the number, so only MaxPrePayNo matters: a maximum of 3 gives 4, and
            // no pre-payment gives 0 + 1 = 1.
            DataTable dt = new tsbPrePayT01().getPrePayNoData(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, 0);
            return dt.Rows.Count == 0 ? 0 : DBConver.ToInt(dt.Rows[0]["MaxPrePayNo"]) + 1;
        }

        /// <summary>
        /// 新增後檢查預撥號：該號只有一筆且仍是核定案在該預撥年度的最大號為 true；
        /// false = 預撥重複(同號有別筆、已有更大號或該筆不在)
        /// </summary>
        public bool ChekMaxPrePayNo(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            DataTable dt = new tsbPrePayT01().getPrePayNoData(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo);
            // Example: if two saves both took 4, SameNoCount is 2, so the result is false.
            return dt.Rows.Count == 1 && DBConver.ToInt(dt.Rows[0]["SameNoCount"]) == 1
                && DBConver.ToInt(dt.Rows[0]["MaxPrePayNo"]) == tsbPrePayNo;
        }
    }
}
