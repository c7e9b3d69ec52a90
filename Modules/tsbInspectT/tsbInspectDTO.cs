/*
 * Holds one tsbInspect row, keyed like a decision line by year, case, case line, decision number
 * and decision line, with the audit flag and memo.
 */
using System;

namespace tsbInspectT.Domain.DTOs
{
    /// <summary>就地審計 tsbInspect(由會簽模組維護)</summary>
    [Serializable]
    public class tsbInspectDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbDecideSeq { get; set; }
        public string tsbAuditFlag { get; set; }
        public string tsbMemo { get; set; }
    }
}
