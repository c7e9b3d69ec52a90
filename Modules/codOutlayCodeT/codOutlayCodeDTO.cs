/*
 * One codOutlayCode row: code version, outlay code, name and level. codOutlayCodeT01 filters this
 * same table on version and on a level above 1.
 */
using System;

namespace codOutlayCodeT.Domain.DTOs
{
    /// <summary>用途別 codOutlayCode(依年度版本 codCodeVer)</summary>
    [Serializable]
    public class codOutlayCodeDTO
    {
        public int? codCodeVer { get; set; }
        public string oulOutlayCode { get; set; }
        public string oulOutlayName { get; set; }
        public int? oulLevel { get; set; }
    }
}
