/*
 * One codAccKindName row: the accKind code and its name, as the repository query selects them.
 */
using System;

namespace codAccKindNameT.Domain.DTOs
{
    /// <summary>帳務類別 codAccKindName</summary>
    [Serializable]
    public class codAccKindNameDTO
    {
        public string accKind { get; set; }
        public string accKindName { get; set; }
    }
}
