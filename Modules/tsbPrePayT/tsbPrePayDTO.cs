/*
 * Carries one row of tsbPrePay, with properties named like the columns that tsbPrePayRepository
 * selects, inserts and updates.
 */
using System;

namespace tsbPrePayT.Domain.DTOs
{
    /// <summary>預撥主檔 tsbPrePay</summary>
    [Serializable]
    public class tsbPrePayDTO
    {
        /// <summary>
        /// The five properties from tsbYear to tsbPrePayNo are the key that the repository's DELETE
        /// and UPDATE match on. tsbPrePayTBase01 numbers tsbPrePayNo within each tsbYear,
        /// tsbApplyNo, tsbDecideNo and tsbPrePayYear.
        /// </summary>
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbPrePayYear { get; set; }
        public int tsbPrePayNo { get; set; }
        public DateTime? tsbMarkDate { get; set; }
        public string tsbMarkUnitNo { get; set; }
        public string tsbMarkUserNo { get; set; }
        public string tsbWorkUnitNo { get; set; }
        public string tsbWorkUserNo { get; set; }
        public decimal? tsbMoney { get; set; }
        public string tsbMemo { get; set; }
        public string tsbSubMemo { get; set; }
        /// <summary>
        /// The UPDATE sets these creation values as well, so an edit must carry the stored ones to
        /// keep them.
        /// </summary>
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
        public string tsbPassFlag { get; set; }
        /// <summary>報帳類型：1 = 報帳單</summary>
        public string tsbProdVisaKind { get; set; }
        /// <summary>報帳類型：1 = 單位收繳(代墊)</summary>
        public string isEtcPayment { get; set; }
        /// <summary>廠商統一編號</summary>
        public string tsbGroupNo { get; set; }
        /// <summary>代墊職務代墊費單號</summary>
        public string tsbEtcPayWordNum { get; set; }
    }
}
