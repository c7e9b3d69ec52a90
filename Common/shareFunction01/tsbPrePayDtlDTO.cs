/*
 * Carries one prepayment line into fun08.Add_AP_APV, which binds each property to an apvPya
 * parameter: for example, tsbYear to acmYear, tsbPrePayYear to acpPayYear, tsbPrePayNo to
 * pyaPrePayNo and tsbMoney to pyaMoney.
 */
using System;

namespace shareFunction01
{
    /// <summary>預撥明細(寫入支付憑單副本 AP/APV 用，fun08)</summary>
    [Serializable]
    public class tsbPrePayDtlDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbPrePayYear { get; set; }
        public int tsbPrePayNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideSeq { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
        public int? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbBgtDepCode { get; set; }
        public decimal? tsbMoney { get; set; }
        /// <summary>
        /// Null is written to apvPya as payment number 0.
        /// </summary>
        public int? tsbPayNoMapping { get; set; }
    }
}
