/*
 * Carries one row of tsbPrePayDtl, with properties named like the columns that
 * tsbPrePayDtlRepository selects and inserts.
 */
using System;

namespace tsbPrePayDtlT.Domain.DTOs
{
    /// <summary>預撥明細 tsbPrePayDtl</summary>
    [Serializable]
    public class tsbPrePayDtlDTO
    {
        /// <summary>
        /// The seven properties from tsbYear to tsbDecideSeq are what the repository's DELETE
        /// matches to find one line. The five from tsbYear to tsbPrePayNo name the pre-payment the
        /// line belongs to, and tsbPrePayDtlT01 matches on those five to remove all of its lines.
        /// </summary>
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbPrePayYear { get; set; }
        public int tsbPrePayNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideSeq { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
        public string tsbGroupNo { get; set; }
        public int? FK_DetailNo { get; set; }
        public string FK_VisaNo { get; set; }
        public int? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbBgtDepCode { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbBizCode { get; set; }
        public decimal? tsbMoney { get; set; }
        public string tsbtemp { get; set; }
        /// <summary>支付號(actPay.acpPayNo)，同一支領對象共用</summary>
        public int? tsbPayNoMapping { get; set; }
    }
}
