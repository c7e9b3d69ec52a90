/*
 * Shows the exchange-number rows of one prepayment record, identified by a serialized key passed
 * in the query string. Page_Load checks the login and restores Keys, from ViewState or, on the
 * first request, from the query string. Page_PreRender then queries and binds the grid only on
 * that first request, and keeps the rows in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using Core.BaseForm;
using Microsoft.Practices.Unity;

// 引用本專案檔
using MyLibrary;
using MyLibrary.Plugin;
using shareFunction01;
using ToolsFun;
using PrePay.Web.ViewModels.FrmPrePay_tsbPrePay;

using PrePay.Domain;                  // 錯誤檔訊息
using DB.SystemData.DAT;              //檢查功能權限
using DB.sysMenu.DAT;                 // 同上
using MyDBTools;

using PrePay.DAT;
using PrePay.Domain.DTOs;
using MyClassLibrary;

namespace PrePay.Web.FrmPrePay_tsbPrePay
{

    public partial class showExchNo : Core.BaseForm.basePage
    {
        #region 宣告
        /// <summary>
        /// The record key is held in ViewState, so it survives postbacks after the query string has
        /// been read once.
        /// </summary>
        public tsbPrePay Keys
        {
            get { return ViewState["Keys"] != null ? ViewState["Keys"] as tsbPrePay : null; }
            set { ViewState["Keys"] = value; }
        }
        public String Mod
        {
            get { return ViewState["Mod"] != null ? ViewState["Mod"] as String : null; }
            set { ViewState["Mod"] = value; }
        }
        public List<PrePayModify02DTO_exchNo> tmpLS_PrePayModify02DTO_exchNo
        {
            get
            {
                return ViewState["PrePayModify02DTO_exchNo"] != null ? ViewState["PrePayModify02DTO_exchNo"] as List<PrePayModify02DTO_exchNo> : null;
            }
            set { ViewState["PrePayModify02DTO_exchNo"] = value; }
        }


        #endregion

        #region Page_Load
        protected void Page_PreRender(Object sender, EventArgs e)
        {
            // Only the first request queries and binds; postbacks do not rebind the grid here.
            if (!IsPostBack)
            {
                ReLoad(false);
                BindGridData();
            }
        }

        void BindSearchData()
        {
        }

        protected void Page_Load(Object sender, EventArgs e)
        {
            // 檢查登入狀態
            sysMenuBZ.CheckLogin(-1, sysMenuBZ.AutoExitType.Close, true);

            InitAllKeys();
        }
        #endregion

        // 初始化Key值 /
        private void InitAllKeys()
        {
            // When nothing is stored, Keys falls back to an empty tsbPrePay, so ReLoad still runs,
            // with default key values, when no Keys parameter is given.
            Keys = Keys ?? new tsbPrePay();
            if (!IsPostBack)
            {
                // 將 Key 給反 Serialize
                String str = QueryString.GetValue("Keys", true);
                if (!String.IsNullOrEmpty(str))
                {
                    Keys = str.GetDeserializeData<tsbPrePay>();
                }
            }
        }

        #region 自訂方法

        // 表格資料重新查詢
        public void ReLoad(Boolean isResetIndex = false)
        {
            // Year, apply number, decide number and prepay number select the rows. The result is
            // converted to a DTO list and held in ViewState.
            var dtResult = new PrePayExchNo().getData_PrePayModify02DTO_ExchNo(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayNo);
            tmpLS_PrePayModify02DTO_exchNo = shareFunction01.DataToEntity.ToList<PrePayModify02DTO_exchNo>(dtResult);

        }

        // 將搜尋到的資料繫結至資料表中
        public void BindGridData()
        {
            GridView1.DataSource = tmpLS_PrePayModify02DTO_exchNo;
            GridView1.DataBind();
        }

        #endregion

        #region 取得搜尋條件
        /// <summary>
        /// 取得搜尋條件
        /// </summary>
        /// <returns>搜尋範圍</returns>
        public Dictionary<String, String> GetSearchData()
        {
            Dictionary<String, String> result = new Dictionary<String, String>();
            return result;
        }
        #endregion
    }
}
