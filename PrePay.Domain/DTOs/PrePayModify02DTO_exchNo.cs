/*
 * Adds two text properties to PrePayModify02DTO, and every inherited property keeps its name.
 */
using System;

namespace PrePay.Domain.DTOs
{
    /// <summary>預撥明細與傳票號碼(PrePayExchNo.getData_PrePayModify02DTO_ExchNo 的欄位)</summary>
    [Serializable]
    public class PrePayModify02DTO_exchNo : PrePayModify02DTO
    {
        public string WordNumDetail { get; set; }
        public string tsbApplyWordNum { get; set; }
    }
}
