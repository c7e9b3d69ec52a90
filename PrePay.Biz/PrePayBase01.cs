/*
 * Passes each request straight through to a PrePay01 object and adds no logic of its own. Every
 * method builds a new PrePay01, hands it the arguments unchanged and returns its result, so no
 * state carries between calls and calls may come in any order. Only getSystemNo takes a connection
 * text; the other methods leave the choice of connection to PrePay01.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using PrePay.DAT;


namespace PrePay.Biz
{
    /// <summary>
    /// Has no fields, so sharing one instance and making a new one per call behave the same.
    /// </summary>
    public class PrePayBase01
    {
        /// <summary>
        /// Year and connection text go to PrePay01 untouched, so any checking of them happens
        /// there.
        /// </summary>
        public int getSystemNo(int tmpDefault_Year, string tmpConnectionTxt)
        {
            return new PrePay01().getSystemNo(tmpDefault_Year, tmpConnectionTxt);
        }

        public System.Data.DataTable getData_PrePayModify01DTO(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayNo)
        {
            return new PrePay01().getData_PrePayModify01DTO(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo, tmptsbPrePayNo);
        }

        public System.Data.DataTable getData_PrePayModify02DTO(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayNo)
        {
            return new PrePay01().getData_PrePayModify02DTO(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo, tmptsbPrePayNo);
        }

        public System.Data.DataTable gettsbDtlData(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbDecideSeq)
        {
            return new PrePay01().gettsbDtlData(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo, tmptsbDecideSeq);
        }

        /// <summary>
        /// Returns nothing, so this layer gives the caller no row count; the nullable type lets the
        /// pass time be null.
        /// </summary>
        public void Update_tsbPrePay_tsbPassFlag(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayYear, int tmptsbPrePayNo, string tsbPassFlag, string tmptsbPassUser, DateTime? tsbPassDTime)
        {
            new PrePay01().Update_tsbPrePay_tsbPassFlag(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo, tmptsbPrePayYear, tmptsbPrePayNo, tsbPassFlag, tmptsbPassUser, tsbPassDTime);
        }

        /// <summary>
        /// Takes the same arguments, in the same order, as the method above but calls a different
        /// PrePay01 method, so swapping the two calls changes which one runs.
        /// </summary>
        public void Update_tsbPrePay_tsbPassFlag_NoTrigger(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayYear, int tmptsbPrePayNo, string tsbPassFlag, string tmptsbPassUser, DateTime? tsbPassDTime)
        {
            new PrePay01().Update_tsbPrePay_tsbPassFlag_NoTrigger(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo, tmptsbPrePayYear, tmptsbPrePayNo, tsbPassFlag, tmptsbPassUser, tsbPassDTime);
        }

        public System.Data.DataTable Chk_HavetsbInspect(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo)
        {
            return new PrePay01().Chk_HavetsbInspect(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo);
        }

        /// <summary>
        /// Prepay year comes before the apply and decide sequence numbers, and all are ints, so
        /// passing them in the wrong order still compiles.
        /// </summary>
        public System.Data.DataTable Chk_HavePreMoney(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayYear, int tmptsbApplySeq, int tmptsbDecideSeq)
        {
            return new PrePay01().Chk_HavePreMoney(tmptsbYear, tmptsbApplyNo, tmptsbDecideNo, tmptsbPrePayYear, tmptsbApplySeq, tmptsbDecideSeq);
        }

    }
}
