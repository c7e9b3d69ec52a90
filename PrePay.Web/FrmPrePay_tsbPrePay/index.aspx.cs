/*
 * Lists prepayment records page by page for the session's budget year, with a search panel,
 * plan-code and department lookups, and links that select a row. Page_Load checks menu access and
 * reads the mode from the menu settings on the first request. On that request it also fills the
 * dropdowns, caches the department and plan-code lists in ViewState, and restores or clears
 * SearchValue. The button handlers only rewrite SearchValue and PageBar. The query itself runs
 * later, in Page_PreRender through ReLoad, which applies the mode rules and the session year
 * before asking the service for one page. The Format methods turn stored codes and dates into
 * display text for the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Data;
using Core.BaseForm;
using Microsoft.Practices.Unity;

// 引用本專案檔
using MyLibrary;
using shareFunction01;
using ToolsFun;
using DB.SystemData.DAT;              //檢查功能權限
using DB.sysMenu.DAT;                 // 同上

using PrePay.Domain.DTOs;             // DTO
using PrePay.Interface.Service;      // Interface service
using PrePay.DAT;

using PrePay.Domain;

using PrePay.Web.ViewModels.FrmPrePay_tsbPrePay;

using MyDBTools;
using codAccKindNameT.Domain;
using codDepartNameT.Domain;
using codPlanCodeT.Domain;
using codPlanCodeT.Domain.DTOs;
using System.Collections;
using DB.LSBAct.DAT;

using System.Data.SqlClient;
using codDepartNameT.Domain.DTOs;
using codPlanCodeT.Interface.Service;
using codDepartNameT.Interface.Service;
using MyClassLibrary;

using codOutlayCodeT.Domain;

namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public partial class Default : Core.BaseForm.basePage
    {
        #region <宣告服務Service繼承 提供 partial class using。>
        /// <summary>
        /// Unity fills this service and the two below through property injection; they feed
        /// Page_Load, ReLoad, BindControlsData and the Format helpers.
        /// </summary>
        [Dependency]
        public ItsbPrePayService _PrePaytsbPrePayService { get; set; }

        [Dependency]
        public IcodPlanCodeService _codePlanCodeService { get; set; }

        [Dependency]
        public IcodDepartNameService _codDepartNameService { get; set; }

        /// <summary>
        /// The plan-code list is kept in ViewState, so it travels with the page across postbacks,
        /// and PlanCodeFormat only asks the service again when it is absent.
        /// </summary>
        public List<codPlanCodeDTO> tmpLS_codPlanCode
        {
            get { return ViewState["codPlanCodeDTO"] != null ? ViewState["codPlanCodeDTO"] as List<codPlanCodeDTO> : null; }
            set { ViewState["codPlanCodeDTO"] = value; }
        }

        #endregion

        #region 宣告
        /// <summary>
        /// 取得瀏覽表格資料 / 因要儲存需求，切至 DTO
        /// </summary>
        IEnumerable<tsbPrePayDTO> _PrePaytsbPrePay { get; set; }
        /// <summary>
        /// The department list is also stored under ViewState key "codDepartName", and
        /// DepParNameFormat reads it back from there rather than relying on this field between
        /// requests.
        /// </summary>
        public List<codDepartNameDTO> _codDepartName;

        /// <summary>
        /// 頁面設定
        /// </summary>
        public DefaultPageSettingViewModel PageSetting { get; set; }

        /// <summary>
        /// 是否為重整狀態，避免重整時重復查詢資料庫
        /// </summary>
        private bool isRefresh { get; set; }

        #endregion

        #region Page_Load
        /// <summary>
        /// Runs after Page_Load and the click handlers, so the grid is queried with whatever
        /// SearchValue and PageBar those handlers left. Mode "2" re-enables the work-unit dropdown
        /// that ReLoad just locked and shows btnsetPass. Mode "3" only enables the dropdown. Any
        /// other mode locks the dropdown and calls SetControlsEnable with false for chkBtsbPassFlag
        /// in every row.
        /// </summary>
        protected void Page_PreRender(Object sender, EventArgs e)
        {
            ReLoad(false);
            BindGridData();
            BindPagination();
            if (Mod.Equals("2") || Mod.Equals("3"))
            {
                ddlCtsbWorkUnitNo.Enabled = true;
                if (Mod.Equals("2")) btnsetPass.Visible = true;
                else btnsetPass.Visible = false;
            }
            else
            {
                ddlCtsbWorkUnitNo.Enabled = false;
                btnsetPass.Visible = false;
                foreach (GridViewRow gvr in GridView1.Rows)
                    gvr.SetControlsEnable("chkBtsbPassFlag", false);
            }
            foreach (GridViewRow gvr in GridView1.Rows)
            {
                Label lblAtsbLastApplyWordNum = gvr.FindControl("lblAtsbLastApplyWordNum") as Label;
                // A last-apply-number label whose text is exactly "()" holds nothing between the
                // brackets, so it is blanked.
                if (lblAtsbLastApplyWordNum.Text == "()")
                    lblAtsbLastApplyWordNum.Text = "";
            }
        }

        void BindSearchData()
        {
            pnlSearch.SetControlsValue(SearchValue);
        }


        /// <summary>
        /// PageBar is rebuilt on every request from the pageIndex and selectedIndex query values,
        /// so paging and the selected row live in the URL; ItemsCount starts at 0 and is filled in
        /// by ReLoad.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            // 檢查權限
            sysMenuBZ.CheckMenuID(null, -1, sysMenuBZ.AutoExitType.Home); // 檢查登入狀態、檢查權限

            // 取得頁面設定
            if (PageSetting == null)
            {
                // 取得頁面設定，ViewModel要與該Class名稱相同且結尾為 "PageSettingViewModel"，此為強制性。
                PageSetting = WebPage.GetPageSettingsByModel<DefaultPageSettingViewModel>(this.GetType().BaseType.Name);
            }

            // PageBar 設置
            this.PageBar = new Core.Model.PageBar
            {
                PageSize = PageSetting.PageSize,
                PageIndex = QueryString.GetValue("pageIndex", true).GetInt(),
                ItemsCount = 0,
                SelectedIndex = QueryString.GetValue("selectedIndex", true).GetInt()
            };
            if (!IsPostBack)
            {
                String MenuID = Request.QueryString["MenuID"];
                hdfMenuID.Value = MenuID;
                if (MenuID != null)
                {
                    // With no MenuID, or when the menu lookup gives no PK_MnuNo, a message is
                    // shown and Response.End stops the response.
                    SortedList tmpSL = SysDataDT.GetMenuModeDT(MenuID, null);
                    if (String.IsNullOrEmpty(tmpSL["PK_MnuNo"] + ""))
                    {
                        ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                        Response.End();  // 回傳至首頁index.aspx
                    }
                    else // 取得Mod
                    {
                        // mnuMode is an '&'-separated list; the first part containing "mod"
                        // supplies Mod from the text after '=', e.g. "x=1&mod=2" gives "2". If no
                        // part contains "mod", the [0] index on the empty list throws
                        // ArgumentOutOfRangeException.
                        string[] ModeArray = tmpSL["mnuMode"].ToString().Split('&');
                        var ModeVar = ModeArray.Where(x => x.Contains("mod")).ToList()[0];
                        if (ModeVar.Length > 0)
                        {
                            Mod = ModeVar.Split('=')[1];
                        }
                    }
                }
                else//20210129新增:上個步驟MenuID沒沒找到找時判斷
                {
                    ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                    Response.End();  // 回傳至首頁index.aspx
                }
                // The dropdowns must be filled before the search values are restored below,
                // because a DropDownList selection can only be set once its items exist.
                BindControlsData();

                //以防使用者是由點選連結來改變分頁和選取頁的資訊
                if (Request.Url.Query.IndexOf("selectedIndex") > -1 |
                    Request.Url.Query.IndexOf("WIN") > -1 |
                    Request.Url.Query.ToLower().IndexOf("pageindex") > -1)
                {
                    // 複製查詢條件
                    SetSearchValue(SearchValue);
                }
                else
                {
                    //以防使用者是由切換上下頁的按鈕來切換頁面的 (全部清除查詢條件，以顯示全部的結果)
                    if (SearchValue != null && SearchValue.Count > 0 && PageBar.PageIndex == 0)
                        SearchValue.Clear();
                    else
                        SetSearchValue(SearchValue);
                }
                // Both lookup lists are fetched only on the first request; later requests get them
                // back from ViewState.
                _codDepartName = _codDepartNameService.SelectAllData().ToList();

                this.ViewState["codDepartName"] = _codDepartName;

                tmpLS_codPlanCode = _codePlanCodeService.SelectAllData().ToList();

            }
            // With no saved conditions, SearchValue is seeded from the freshly filled panel so
            // that ReLoad has a dictionary to write into.
            if (SearchValue == null || SearchValue.Count == 0)
                SearchValue = GetSearchData();
        }
        #endregion

        #region 自訂方法

        // 表格資料重新查詢
        public void ReLoad(Boolean isResetIndex = false)
        {
            // Every mode except "3" pins the query to the user's own unit as input unit and to
            // pass flag "0", overriding the panel. Only mode "3" can search other units or other
            // pass-flag values.
            if (Mod != "3")
            {
                SearchValue["BtsbInputUnit"] = UnitNo;
                ddlCtsbWorkUnitNo.SelectedValue = UnitNo;
                ddlCtsbWorkUnitNo.Enabled = false;
                SearchValue["BtsbPassFlag"] = "0";
            }

            // The year always comes from Session["default_Year"] and replaces any year in the
            // conditions; a missing session value throws on ToString.
            if (SearchValue.ContainsKey("BtsbYear"))
            {
                SearchValue["BtsbYear"] = Session["default_Year"].ToString();
            }
            else SearchValue.Add("BtsbYear", Session["default_Year"].ToString());
            // 執行搜尋
            Int32 dataCount = 0; //回傳資料的總筆數
            // Sorts by apply word number, then prepay number, both descending. dataCount returns
            // the total over all pages, which sizes the pager.
            _PrePaytsbPrePay = _PrePaytsbPrePayService.SelectDataWithSearchByPage(SearchValue, "AtsbApplyWordNum DESC , CtsbPrePayNo DESC  ", PageBar.PageIndex, PageBar.PageSize, out dataCount);

            // 分頁設置
            PageBar.ItemsCount = dataCount;
        }

        // 將搜尋到的資料繫結至資料表中
        public void BindGridData()
        {
            GridView1.DataSource = _PrePaytsbPrePay;
            GridView1.DataBind();
        }

        /// <summary>
        /// 分頁用
        /// </summary>
        private void BindPagination()
        {
            // The pager state reaches the client as attributes on the pagination panel.
            divPagination.Attributes.Add("PageIndex", PageBar.PageIndex.ToString());
            divPagination.Attributes.Add("PageSize", PageBar.PageSize.ToString());
            divPagination.Attributes.Add("ItemsCount", PageBar.ItemsCount.ToString());
            divPagination.Attributes.Add("SelectedIndex", PageBar.SelectedIndex.ToString());
        }
        #endregion

        #region 繫結表格後呼叫
        // 繫結表格後呼叫
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // tmprow is null for header and footer rows, which the DataRow check below excludes.
            GridViewRow gvr = e.Row;
            tsbPrePayDTO tmprow = gvr.DataItem as tsbPrePayDTO;  // 注意，需換成 DTO

            // 判斷資料
            if (gvr.RowType == DataControlRowType.DataRow && _PrePaytsbPrePay != null && _PrePaytsbPrePay.Count() > 0)
            {
                if ((gvr.RowState & DataControlRowState.Selected) == DataControlRowState.Selected)
                    gvr.SetControlValue("hlkSelect", "V");


                // The select link is the current URL, decoded, with "&WIN=0" removed and
                // selectedIndex set to this row's index. For row 3, "/index.aspx?MenuID=7&WIN=0"
                // becomes "/index.aspx?MenuID=7&selectedIndex=3", and "...&selectedIndex=1"
                // becomes "...&selectedIndex=3".
                String tmpQS = Server.HtmlDecode(Server.UrlDecode(Request.RawUrl));
                String tmpName = "";
                HyperLink hlkSelect = gvr.FindControl("hlkSelect") as HyperLink;
                if (hlkSelect != null)
                {
                    // 修改原本的QueryString
                    Regex reg = new Regex("selectedIndex=\\d+");
                    if (reg.IsMatch(tmpQS))
                    {
                        tmpName = reg.Replace(tmpQS.Replace("&WIN=0", ""), "selectedIndex=" + e.Row.RowIndex);
                    }
                    else
                    {
                        String tmpUrlBase = tmpQS.Replace("&WIN=0", "");
                        // The connector is chosen from the URL as it was before "&WIN=0" was
                        // removed.
                        String tmpUrlConn = tmpQS.IndexOf("?") > -1 ? "&" : "?";
                        String tmpUrlParam = String.Format("selectedIndex={0}", gvr.RowIndex);
                        tmpName = tmpUrlBase + tmpUrlConn + tmpUrlParam;
                    }

                    // On the first page, any pageIndex value already in the link is reset to 0, so
                    // the link stays on page one.
                    if (PageBar.PageIndex == 0)
                    {
                        Regex reg2 = new Regex("pageIndex=\\d+");
                        if (reg2.IsMatch(tmpName))
                            tmpName = reg2.Replace(tmpName, "pageIndex=0");
                    }
                    hlkSelect.NavigateUrl = Server.HtmlEncode(tmpName);
                }

                // 判斷是否為 所選的Row
                if (PageBar.SelectedIndex == gvr.RowIndex)
                    hlkSelect.Text = "V";

                // The tooltip joins the five record keys with underscores, e.g. year 110, apply 5,
                // decide 2, prepay 3 and prepay year 110 give "110_5_2_3_110".
                String tmpToolTip = tmprow.BtsbYear + "_"
                    + tmprow.BtsbApplyNo + "_"
                    + tmprow.BtsbDecideNo + "_"
                    + tmprow.CtsbPrePayNo + "_"
                    + tmprow.CtsbPrePayYear;

                gvr.SetControlToolTip(tmpToolTip);
            }
        }

        #endregion

        #region 查詢按鈕
        /// <summary>
        /// Modes other than "2" are forced back to the user's own work unit. The pass-flag and
        /// mark-date filters return to their first item and are emptied in SearchValue, and paging
        /// restarts at the first page and row; the query runs later in Page_PreRender.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                SearchValue = GetSearchData();
                if (Mod != "2")
                {
                    ddlCtsbWorkUnitNo.SelectedValue = UnitNo;
                    SearchValue["BtsbWorkUnitNo"] = UnitNo;
                }
                ddlCtsbPassFlag.SelectedIndex = 0;
                ddlCtsbMarkDate.SelectedIndex = 0;
                SearchValue["CtsbMarkDate"] = "";
                SearchValue["CtsbPassFlag"] = "";
                PageBar.PageIndex = 0;
                PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // The message prefers the inner exception's text when there is one, passes it
                // through DBConver.ToErrorMsg and shows it as a client-side alert.
                String msg = "資料查詢發生錯誤！" + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    msg += DBConver.ToErrorMsg(ex.Message);
                }
                else
                    msg += DBConver.ToErrorMsg(ex.Message);
                JavaScriptExt.Alert(msg);
            }
        }
        /// <summary>
        /// Unlike btnSearch, this keeps every panel value as entered, including work unit, pass
        /// flag and mark date, and only restarts paging.
        /// </summary>
        protected void btnSearch2_Click(object sender, EventArgs e)
        {
            try
            {
                SearchValue = GetSearchData();
                PageBar.PageIndex = 0;
                PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                String msg = "資料查詢發生錯誤！" + Environment.NewLine;
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    msg += DBConver.ToErrorMsg(ex.Message);
                }
                else
                    msg += DBConver.ToErrorMsg(ex.Message);
                JavaScriptExt.Alert(msg);
            }
        }
        #endregion

        #region 取得搜尋條件
        /// <summary>
        /// 取得搜尋條件
        /// </summary>
        /// <returns>搜尋範圍</returns>
        public Dictionary<String, String> GetSearchData()
        {
            Dictionary<String, String> result_2 = new Dictionary<String, String>();
            Dictionary<String, String> result = new Dictionary<String, String>();

            // result_2 receives the raw control values from the panel; each value is passed
            // through fun01.CleanInput into result under the same key.
            pnlSearch.GetControlsValue(result_2);

            foreach (KeyValuePair<String, String> kvp in result_2)
                result.Add(kvp.Key, fun01.CleanInput(kvp.Value));

            return result;
        }

        #endregion

        #region 分頁的SearchValue
        // 分頁的SearchValue 
        public void SetSearchValue(Dictionary<String, String> Search)
        {
            if (Search != null)
            {
                // Only direct children of pnlSearch are visited. The name is ClientID minus its
                // first three characters, e.g. "txtCtsbMemo" gives "CtsbMemo". The first key
                // containing that text supplies the value; with no match, the default pair's null
                // value is assigned.
                foreach (Control control in pnlSearch.Controls)
                {
                    String ControlName = control.ClientID.Substring(3);
                    KeyValuePair<String, String> kvpSearch = Search.FirstOrDefault(x => x.Key.Contains(ControlName));
                    if (control is TextBox) ((TextBox)control).Text = kvpSearch.Value;
                    if (control is DropDownList) ((DropDownList)control).SelectedValue = kvpSearch.Value;
                }
            }
        }
        #endregion

        #region
        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            // Only the controls are cleared; SearchValue is untouched, so the grid keeps its
            // current conditions until a search button is pressed.
            txtAtsbApplyWordNum.Text = "";
            txtCtsbWorkUserNo.Text = "";
            txtCtsbMemo.Text = "";
            ddlAtsbPlanCode.SelectedValue = "";
        }
        #endregion
        private void BindControlsData() //
        {
            ddlAtsbPlanCode.Items.Clear();
            ddlAtsbPlanCode.Enabled = true;  //20210211勿刪
            int? tmpSelectYear = ToolsFun.StrFun.atoi(Session["default_Year"]);
            // Plan codes are limited to the code version equal to the session year.
            var ls_plnPlanCode = _codePlanCodeService.SelectAllData().Where(x => x.codCodeVer == tmpSelectYear).ToList();

            ddlAtsbPlanCode.Items.Add(new ListItem("....................", ""));

            foreach (var item_plnPlanCode in ls_plnPlanCode)
            {
                // The "[code] name" text is written back into the DTO before it becomes the item
                // text.
                item_plnPlanCode.plnPlanName = "[" + item_plnPlanCode.plnPlanCode + "] " + item_plnPlanCode.plnPlanName;
                ListItem itemType = new ListItem(item_plnPlanCode.plnPlanName, item_plnPlanCode.plnPlanCode);
                if (item_plnPlanCode.plnLevelEnd != 99) itemType.Value = "0";
                else
                {
                    if (item_plnPlanCode.plnLevel == 2) itemType.Text = "　" + itemType.Text;
                }
                ddlAtsbPlanCode.Items.Add(itemType);
            }

            ddlCtsbWorkUnitNo.Items.Clear();
            ddlCtsbWorkUnitNo.Enabled = true;
            var dep = _codDepartNameService.SelectAllData(); //現用的不同於關聯檔
            ddlCtsbWorkUnitNo.Items.Add(new ListItem(".....", ""));
            foreach (var item_dpt in dep)
            {
                ListItem itemType = new ListItem(item_dpt.dptName, item_dpt.dptCode);
                ddlCtsbWorkUnitNo.Items.Add(itemType);
            }

            // Modes other than "2" preselect the user's own unit.
            if (Mod != "2") ddlCtsbWorkUnitNo.SelectedValue = UnitNo;

            ddlCtsbMarkDate.Items.Clear();
            ddlCtsbMarkDate.Enabled = true;

            Dictionary<string, string> tmpDD2 = new Dictionary<string, string>();
            tmpDD2.Add("", ".....");
            // Keys are "yyyy/MM" Gregorian months, made by adding 1911 to the session's Republic
            // of China year; for example, year 110 and month 3 give key "2021/03" with text "3月".
            for (int i = 1; i < 13; i++)
            {
                tmpDD2.Add(ToolsFun.StrFun.atoi(Session["default_Year"]) + 1911 + "/" + i.ToString().PadLeft(2, '0'), i + "月");
            }
            BindDataExt.BindListControlByDictData(ddlCtsbMarkDate, tmpDD2);

        }

        #region 設置物件顯示內容
        /// <summary>
        /// 資料查詢界面上的下拉選單
        /// </summary>
        /// <param name="objName">物件名稱</param>
        /// <param name="text">欄位的文字值</param>
        /// <param name="value">欄位的值</param>
        /// <param name="dataSource">dataSource</param>
        public void SetDropDownValue(string objName, String text, String value, IEnumerable<object> dataSource)
        {
            // Does nothing when pnlSearch holds no dropdown of that name.
            DropDownList ddl = pnlSearch.FindControl(objName) as DropDownList;
            if (ddl != null)
            {
                ddl.DataSource = dataSource;
                ddl.DataValueField = value;
                ddl.DataTextField = text;
                ddl.DataBind();
            }
        }
        #endregion

        //科目名稱 //格式化
        public string DepParNameFormat(string tsbWorkUnitNo)
        {
            // An empty code gives empty text. Otherwise the department list comes from ViewState,
            // and is reloaded and stored again if absent; an unknown code is shown as it is.
            if (tsbWorkUnitNo.Equals("")) return "";
            else
            {
                _codDepartName = this.ViewState["codDepartName"] as List<codDepartNameDTO>;
                if (_codDepartName == null)
                {
                    _codDepartName = _codDepartNameService.SelectAllData().ToList();
                    this.ViewState["codDepartName"] = _codDepartName;
                }
                var x = _codDepartName.Where(x1 => x1.dptCode == tsbWorkUnitNo).FirstOrDefault();
                if (x == null)
                    return tsbWorkUnitNo;
                return x.dptName;
            }
        }

        /// <summary>
        /// Matches on both the plan code and the code version parsed from BgtYear, so one code can
        /// show a different name per budget year. An unmatched pair returns the bare code, and a
        /// match returns "[code] name".
        /// </summary>
        public string PlanCodeFormat(string tsbPlanCode,string BgtYear)
        {
            int intYear = StrFun.atoi(Session["default_Year"]);
            int tmpBgtYear = ToolsFun.StrFun.atoi(BgtYear);
            if (tsbPlanCode.Equals("")) return "";
            else
            {
                if (tmpLS_codPlanCode == null)
                    tmpLS_codPlanCode = _codePlanCodeService.SelectAllData().ToList();
                var x = tmpLS_codPlanCode.Where(x1 => x1.plnPlanCode == tsbPlanCode && x1.codCodeVer== tmpBgtYear).FirstOrDefault();
                if (x == null)    //20210202:修正原因 致代碼大小寫與資料庫不同時無法轉換
                    return tsbPlanCode;
                else
                    return "[" + tsbPlanCode + "] " + x.plnPlanName;
            }
        }

        /// <summary>
        /// An empty pass time shows today's date when the flag is "0" and nothing otherwise. A
        /// stored time is parsed by Convert.ToDateTime and formatted by fun01.Converto_ROCstring.
        /// </summary>
        public String PassDateFormat(String tmptsbPassDTime, String tmptsbPassFlag)
        {
            if (tmptsbPassDTime.Equals(""))
            {
                if (tmptsbPassFlag.Equals("0"))
                    return fun01.Converto_ROCstring(DateTime.Today);
                else return "";
            }
            else
                return fun01.Converto_ROCstring(Convert.ToDateTime(tmptsbPassDTime));
        }
    }
}
