/*
 * Holds one decision line of tsbDecideDtl. Its 23 properties carry the names, in the same order,
 * of the columns that tsbDecideDtlT01.gettsbDtlData selects.
 */
using System;

namespace tsbDecideDtlT.Domain.DTOs
{
    /// <summary>核定明細 tsbDecideDtl(由核定模組維護)</summary>
    [Serializable]
    public class tsbDecideDtlDTO
    {
        /// <summary>
        /// tsbYear, tsbApplyNo, tsbDecideNo and tsbDecideSeq are the four values gettsbDtlData
        /// filters on. fun07.Update_OutlayCode also needs tsbApplySeq to find the row whose
        /// tsbOutlayCode it rewrites.
        /// </summary>
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbDecideSeq { get; set; }
        public string tsbBgtKind { get; set; }
        public int? tsbBgtYear { get; set; }
        public int? tsbBgtMonth { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
        /// <summary>
        /// codOutlayCodeTBase01 uses this year as the codCodeVer when listing outlay-code choices.
        /// </summary>
        public int? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbBizCode { get; set; }
        public decimal? tsbMoney { get; set; }
        public decimal? tsbMoney1 { get; set; }
        public decimal? tsbMoneyTotal { get; set; }
        public string tsbMemo { get; set; }
        public DateTime? tsbContractDTime { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbBgtDepCode { get; set; }
        /// <summary>支付書編號</summary>
        public int? acmNo1 { get; set; }
    }
}
