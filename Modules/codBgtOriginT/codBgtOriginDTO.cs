/*
 * One codBgtOrigin row: the orgCode code and its orgName name.
 */
using System;

namespace codBgtOriginT.Domain.DTOs
{
    /// <summary>預算來源 codBgtOrigin</summary>
    [Serializable]
    public class codBgtOriginDTO
    {
        public string orgCode { get; set; }
        public string orgName { get; set; }
    }
}
