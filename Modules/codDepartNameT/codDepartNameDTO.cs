/*
 * One codDepartName row: the dptCode code and its dptName name.
 */
using System;

namespace codDepartNameT.Domain.DTOs
{
    /// <summary>單位 codDepartName</summary>
    [Serializable]
    public class codDepartNameDTO
    {
        public string dptCode { get; set; }
        public string dptName { get; set; }
    }
}
