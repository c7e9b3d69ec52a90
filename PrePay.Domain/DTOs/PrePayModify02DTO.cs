/*
 * Holds one row of the joined pre-payment, detail line and approval line data used when editing.
 * It has no behaviour of its own.
 */
using System;

namespace PrePay.Domain.DTOs
{
    /// <summary>預撥明細資料(PrePay01.getData_PrePayModify02DTO 的欄位): A=tsbPrePay, B=tsbPrePayDtl, C=tsbDecideDtl</summary>
    [Serializable]
    public class PrePayModify02DTO
    {
        /// <summary>
        /// These A properties are the tsbPrePayDTO columns plus AtsbPassDTime and AtsbPassUser,
        /// which tsbPrePayRepository neither selects nor writes.
        /// </summary>
        public int AtsbYear { get; set; }
        public int AtsbApplyNo { get; set; }
        public int AtsbDecideNo { get; set; }
        public int AtsbPrePayYear { get; set; }
        public int AtsbPrePayNo { get; set; }
        public DateTime? AtsbMarkDate { get; set; }
        public string AtsbMarkUnitNo { get; set; }
        public string AtsbMarkUserNo { get; set; }
        public string AtsbWorkUnitNo { get; set; }
        public string AtsbWorkUserNo { get; set; }
        public decimal? AtsbMoney { get; set; }
        public string AtsbMemo { get; set; }
        public string AtsbSubMemo { get; set; }
        public DateTime? AtsbCreateDTime { get; set; }
        public string AtsbCreateUser { get; set; }
        public DateTime? AtsbModifyDTime { get; set; }
        public string AtsbModifyUser { get; set; }
        public string AtsbPassFlag { get; set; }
        public DateTime? AtsbPassDTime { get; set; }
        public string AtsbPassUser { get; set; }
        public string AtsbProdVisaKind { get; set; }
        public string AisEtcPayment { get; set; }
        public string AtsbGroupNo { get; set; }
        public string AtsbEtcPayWordNum { get; set; }
        /// <summary>
        /// The B properties cover all 22 columns of tsbPrePayDtlDTO in a different order. They add
        /// BtsbMemo, BtsbExchNo, BtsbExchMakeDate and BtsbExchPassDate, which
        /// tsbPrePayDtlRepository neither reads nor writes.
        /// </summary>
        public int BtsbYear { get; set; }
        public int BtsbApplyNo { get; set; }
        public int BtsbDecideNo { get; set; }
        public int BtsbPrePayYear { get; set; }
        public int BtsbPrePayNo { get; set; }
        public int BtsbApplySeq { get; set; }
        public int BtsbDecideSeq { get; set; }
        public string BtsbPayeeNo { get; set; }
        public string BtsbPayeeName { get; set; }
        public int? BtsbOutlayYear { get; set; }
        public string BtsbOutlayCode { get; set; }
        public string BtsbBgtSourceCode { get; set; }
        public string BtsbAccKind { get; set; }
        public string BtsbBizCode { get; set; }
        public decimal? BtsbMoney { get; set; }
        public string BtsbMemo { get; set; }
        public string BtsbPlanCode { get; set; }
        public string BtsbExchNo { get; set; }
        public DateTime? BtsbExchMakeDate { get; set; }
        public DateTime? BtsbExchPassDate { get; set; }
        public string BtsbBgtDepCode { get; set; }
        public string Btsbtemp { get; set; }
        /// <summary>
        /// tsbPrePayDtlT01 deletes the actPay rows whose acpPayNo equals this value. A line written
        /// back with a different value no longer leads that delete to its actPay row.
        /// </summary>
        public int? BtsbPayNoMapping { get; set; }
        public string BtsbGroupNo { get; set; }
        public string BFK_VisaNo { get; set; }
        public int? BFK_DetailNo { get; set; }
        /// <summary>
        /// These C properties come from tsbDecideDtl and carry the same budget names as the D group
        /// of PrePayModify01DTO.
        /// </summary>
        public decimal? CtsbMoney { get; set; }
        public decimal? CtsbMoney1 { get; set; }
        public decimal? CtsbMoneyTotal { get; set; }
        public string CtsbCaseKind { get; set; }
        public string CtsbOutlayCode { get; set; }
        public int? CtsbOutlayYear { get; set; }
        public string CtsbAccKind { get; set; }
        public string CtsbBgtSourceCode { get; set; }
        public string CtsbBgtDepCode { get; set; }
        public string CtsbPlanCode { get; set; }
        public int? CacmNo1 { get; set; }
    }
}
