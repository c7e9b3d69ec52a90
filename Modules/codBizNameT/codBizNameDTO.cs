/*
 * One codBizName row, identified by code version and BizCode, together with its BizName.
 */
using System;

namespace codBizNameT.Domain.DTOs
{
    /// <summary>業務類別 codBizName(依年度版本 codCodeVer)</summary>
    [Serializable]
    public class codBizNameDTO
    {
        public int? codCodeVer { get; set; }
        public string BizCode { get; set; }
        public string BizName { get; set; }
    }
}
