/*
 * Passes both pre-payment detail deletes straight to a new tsbPrePayDtlT01 on each call. One
 * deletes only the lines; the other also removes the matching actPay rows.
 */
using tsbPrePayDtlT.DAT;

namespace tsbPrePayDtlT.Biz
{
    public class tsbPrePayDtlTBase01
    {
        public void Del_tsbPrePayDtl(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            new tsbPrePayDtlT01().Del_tsbPrePayDtl(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo);
        }

        public void Del_tsbPrePayDtl_NoTrigger(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbPrePayYear, int tsbPrePayNo)
        {
            new tsbPrePayDtlT01().Del_tsbPrePayDtl_NoTrigger(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo);
        }
    }
}
