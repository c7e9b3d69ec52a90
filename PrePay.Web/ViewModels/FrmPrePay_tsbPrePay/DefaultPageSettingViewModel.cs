/*
 * A serializable settings object whose only setting, PageSize, is 10 unless changed.
 */
using System;
using System.Web;

namespace PrePay.Web.ViewModels.FrmPrePay_tsbPrePay
{
    [Serializable]
    public class DefaultPageSettingViewModel
    {
        public DefaultPageSettingViewModel()
        {
            PageSize = 10;
        }
        public int PageSize { get; set; }
    }
}
