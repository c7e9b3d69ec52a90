/*
 * A serializable settings object that holds no data; its constructor does nothing.
 */
using System;
using System.Web;

namespace PrePay.Web.ViewModels.FrmPrePay_tsbPrePay
{
    [Serializable]
    public class ViewPageSettingViewModel
    {
        public ViewPageSettingViewModel()
        {
        }
    }
}
