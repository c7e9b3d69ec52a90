/*
 * Passes the four key values straight to tsbDecideDtlT01.gettsbDtlData and returns its DataTable
 * unchanged, adding no checks.
 */
using System.Data;
using tsbDecideDtlT.DAT;

namespace tsbDecideDtlT.Biz
{
    public class tsbDecideDtlTBase01
    {
        public DataTable gettsbDtlData(int tsbYear, int tsbApplyNo, int tsbDecideNo, int tsbDecideSeq)
        {
            return new tsbDecideDtlT01().gettsbDtlData(tsbYear, tsbApplyNo, tsbDecideNo, tsbDecideSeq);
        }
    }
}
