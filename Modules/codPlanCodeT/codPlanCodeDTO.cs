/*
 * One codPlanCode row per code version and plan code, with the name and the two level fields that
 * the query reads.
 */
using System;

namespace codPlanCodeT.Domain.DTOs
{
    /// <summary>計畫代碼 codPlanCode(依年度版本 codCodeVer)</summary>
    [Serializable]
    public class codPlanCodeDTO
    {
        public int? codCodeVer { get; set; }
        public string plnPlanCode { get; set; }
        public string plnPlanName { get; set; }
        /// <summary>層級(1 計畫、2 分支計畫)</summary>
        public int? plnLevel { get; set; }
        /// <summary>99 = 末層，可選用</summary>
        public int? plnLevelEnd { get; set; }
    }
}
