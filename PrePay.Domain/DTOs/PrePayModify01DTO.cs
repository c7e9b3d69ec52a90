/*
 * Holds one row of the joined approval data shown on the add and edit screens. Each property is
 * prefixed with the letter of its source table, and the class has no behaviour of its own.
 */
using System;

namespace PrePay.Domain.DTOs
{
    /// <summary>修改或新增畫面的核定資料(PrePay01.getData_PrePayModify01DTO 的欄位): A=tsbApply, B=tsbDecide, C=tsbPrePay, D=tsbDecideDtl</summary>
    [Serializable]
    public class PrePayModify01DTO
    {
        /// <summary>
        /// These A properties come from tsbApply. AtsbYear and AtsbApplyNo are the only
        /// non-nullable ones, and every other A value may be null.
        /// </summary>
        public int AtsbYear { get; set; }
        public int AtsbApplyNo { get; set; }
        public int? AtsbTSBYear { get; set; }
        public string AtsbTrustSubsidyName { get; set; }
        public string AtsbPlanCode { get; set; }
        public int? AtsbBgtYear { get; set; }
        public int? AtsbBgtMonth { get; set; }
        public string AtsbBgtUnitNo { get; set; }
        public string AtsbApplyWordNum { get; set; }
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
        public string AIsTransfer { get; set; }
        public string AIsInterest { get; set; }
        /// <summary>
        /// These B properties come from tsbDecide. BtsbDecideNo is the only non-nullable one and
        /// shares its name, after the prefix, with tsbDecideNo in tsbPrePayDTO.
        /// </summary>
        public int BtsbDecideNo { get; set; }
        public string BtsbPassFlag { get; set; }
        public decimal? BtsbMoney { get; set; }
        public DateTime? BtsbDecideDate { get; set; }
        public string BtsbMemo { get; set; }
        public string BtsbWorkUnitNo { get; set; }
        /// <summary>
        /// These C properties match tsbPrePayDTO by name, plus CtsbPassDTime and CtsbPassUser,
        /// which are not in tsbPrePayRepository's column list and so are not written by its insert
        /// or update. CtsbYear through CtsbPrePayNo are non-nullable ints, so they read 0 when
        /// never set.
        /// </summary>
        public int CtsbYear { get; set; }
        public int CtsbApplyNo { get; set; }
        public int CtsbDecideNo { get; set; }
        public int CtsbPrePayYear { get; set; }
        public int CtsbPrePayNo { get; set; }
        public DateTime? CtsbMarkDate { get; set; }
        public string CtsbMarkUnitNo { get; set; }
        public string CtsbMarkUserNo { get; set; }
        public string CtsbWorkUnitNo { get; set; }
        public string CtsbWorkUserNo { get; set; }
        public decimal? CtsbMoney { get; set; }
        public string CtsbMemo { get; set; }
        public string CtsbSubMemo { get; set; }
        public DateTime? CtsbCreateDTime { get; set; }
        public string CtsbCreateUser { get; set; }
        public DateTime? CtsbModifyDTime { get; set; }
        public string CtsbModifyUser { get; set; }
        public string CtsbPassFlag { get; set; }
        public DateTime? CtsbPassDTime { get; set; }
        public string CtsbPassUser { get; set; }
        public string CtsbProdVisaKind { get; set; }
        public string CisEtcPayment { get; set; }
        public string CtsbGroupNo { get; set; }
        public string CtsbEtcPayWordNum { get; set; }
        /// <summary>
        /// These D properties come from tsbDecideDtl. DtsbApplySeq and DtsbDecideSeq share names
        /// with the two keys that pick out one line in tsbPrePayDtlDTO. The outlay, plan, account
        /// kind, budget source and budget department values share names with columns of that DTO.
        /// </summary>
        public int DtsbApplySeq { get; set; }
        public int? DtsbOutlayYear { get; set; }
        public string DtsbOutlayCode { get; set; }
        public string DtsbPayeeNo { get; set; }
        public string DtsbPayeeName { get; set; }
        public int DtsbDecideSeq { get; set; }
        public decimal? DtsbMoney { get; set; }
        public decimal? DtsbMoney1 { get; set; }
        public decimal? DtsbMoneyTotal { get; set; }
        public string DtsbPlanCode { get; set; }
        public string DtsbCaseKind { get; set; }
        public string DtsbAccKind { get; set; }
        public string DtsbBgtSourceCode { get; set; }
        public string DtsbBgtDepCode { get; set; }
    }
}
