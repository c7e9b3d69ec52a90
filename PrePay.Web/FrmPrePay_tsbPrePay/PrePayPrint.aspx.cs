/*
 * Builds the print page for one prepayment record and exports it as a spreadsheet. On the first
 * request the page checks the login and the MenuID permission, caches the outlay, plan and
 * department code tables in ViewState, restores the record keys from the Keys query string and
 * loads the detail rows. PreRender then loads the header rows, binds them to FormView1 and fills
 * the report choice list. On a postback btnExcel_Click reads the chosen report, builds a DataTable
 * from the cached header and detail rows, and resolves codes to names through the lookup helpers
 * before handing the table to ExcelHelper. State lives in ViewState properties, so the cached
 * lists and keys survive the postback that triggers the export.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Data;
using PrePay.Domain.DTOs;
using ToolsFun;
using Microsoft.Practices.Unity;
using codDepartNameT.Domain.DTOs;
using codPlanCodeT.Domain.DTOs;
using codOutlayCodeT.Domain.DTOs;
using tsbPrePayT.Interface.Service;
using tsbPrePayDtlT.Interface.Service;
using codPlanCodeT.Interface.Service;
using codDepartNameT.Interface.Service;
using codOutlayCodeT.Interface.Service;
using Core.BaseForm;
using PrePay.Domain;
using PrePay.Biz;
//using PrePay.DAT.Concrete;
using MyLibrary;
using DB.sysMenu.DAT;
using MyLibrary.Plugin;
using shareFunction01;
using tsbInspectT.Domain.DTOs;
using DB.SystemData.DAT;


#endregion

namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public partial class PrePayPrint : basePage
    {
        /// <summary>
        /// Budget year taken from the session in Page_PreInit; it stays 0 when the session value is
        /// missing or is not a number.
        /// </summary>
        public int default_Year = 0;
        #region Property
        /// <summary>
        /// Properties marked [Dependency] are filled by the Unity container; the code table
        /// services supply the lists cached in ViewState.
        /// </summary>
        [Dependency]
        public ItsbPrePayService _ItsbPrePayService { get; set; }

        [Dependency]
        public ItsbPrePayDtlService _ItsbPrePayDtlService { get; set; }

        /// <summary>
        /// 引用各代碼檔服務-研究計畫
        /// </summary>
        [Dependency]
        public IcodPlanCodeService _codePlanCodeService { get; set; }

        [Dependency]
        public IcodDepartNameService _codDepartNameService { get; set; }

        [Dependency]
        public IcodOutlayCodeService _codOutlayCodeService { get; set; }

        #region  Mod
        /// <summary>
        /// Mod 模式
        /// </summary>
        public string Mod
        {
            // Menu mode parsed from the permission table on first load, for example Q; ViewState
            // keeps it across postbacks.
            get { return this.ViewState["Mod"] != null ? this.ViewState["Mod"] as String : null; }
            set { this.ViewState["Mod"] = value; }
        }
        #endregion
        #region keys
        /// <summary>
        /// Key fields of the record being printed (year, apply number, decide number, prepay
        /// number). They come from the query string on first load and from ViewState after that.
        /// </summary>
        public tsbPrePay Keys
        {
            get { return this.ViewState["Keys"] != null ? this.ViewState["Keys"] as tsbPrePay : null; }
            set { this.ViewState["Keys"] = value; }
        }
        #endregion
        #region KeysOld
        /// <summary>
        /// A separate object deserialized from the same query string, so changes made to Keys do
        /// not alter it.
        /// </summary>
        public tsbPrePay KeysOld
        {
            get { return this.ViewState["KeysOld"] != null ? this.ViewState["KeysOld"] as tsbPrePay : null; }
            set { this.ViewState["KeysOld"] = value; }
        }
        #endregion
        #region PrePayModify01DTO 用頁面 PrePayModify01DTO
        /// <summary>
        /// Header rows of the record, refreshed by ReLoad; the export reads only the first row.
        /// </summary>
        public List<PrePayModify01DTO> PrePayModify01DTO
        {
            get { return this.ViewState["PrePayModify01DTO"] != null ? this.ViewState["PrePayModify01DTO"] as List<PrePayModify01DTO> : null; }
            set { this.ViewState["PrePayModify01DTO"] = value; }
        }
        #endregion

        #region tmpLS_PrePayModify02DTO
        /// <summary>
        /// Detail rows of the record, stored under the ViewState key PrePayModify02DTO. Their count
        /// decides between the single-line and list layouts in PreRender and in the export.
        /// </summary>
        public List<PrePayModify02DTO> tmpLS_PrePayModify02DTO
        {
            get { return this.ViewState["PrePayModify02DTO"] != null ? this.ViewState["PrePayModify02DTO"] as List<PrePayModify02DTO> : null; }
            set { this.ViewState["PrePayModify02DTO"] = value; }
        }
        #endregion

        /// <summary>
        /// Code tables cached on first load; the lookup helpers fetch them again from the services
        /// when needed.
        /// </summary>
        public List<codOutlayCodeDTO> tmpLS_codOutlayCode
        {
            get { return this.ViewState["codOutlayCodeDTO"] != null ? this.ViewState["codOutlayCodeDTO"] as List<codOutlayCodeDTO> : null; }
            set { this.ViewState["codOutlayCodeDTO"] = value; }
        }
        public List<codPlanCodeDTO> tmpLS_codPlanCodeDTO
        {
            get { return this.ViewState["codPlanCodeDTO"] != null ? this.ViewState["codPlanCodeDTO"] as List<codPlanCodeDTO> : null; }
            set { this.ViewState["codPlanCodeDTO"] = value; }
        }
        public List<codDepartNameDTO> tmpLS_codDepartName
        {
            get { return this.ViewState["codDepartNameDTO"] != null ? this.ViewState["codDepartNameDTO"] as List<codDepartNameDTO> : null; }
            set { this.ViewState["codDepartNameDTO"] = value; }
        }

        #endregion

        #region 網頁相關事件
        /// <summary>
        /// Runs before Load; any failure to read or parse default_Year is swallowed and the field
        /// keeps 0.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            try
            {
                this.default_Year = int.Parse(Session["default_Year"].ToString ());

            }
            catch
            {
            }
        }
        /// <summary>
        /// 載入的動作!
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        { 
            sysMenuBZ.CheckLogin();

            if (IsPostBack == false)
            {
                string MenuNo = Request.QueryString["MenuID"];


                // A missing MenuID, or a menu with no PK_MnuNo, shows the message and Response.End
                // stops the request, so none of the following code runs for that request.
                if (MenuNo != null)
                {
                    //檢查是否有權限連接這個MenuID的網頁
                    SortedList sl = SysDataDT.GetMenuModeDT(MenuNo);
                    if (string.IsNullOrEmpty(sl["PK_MnuNo"] + "") == true)
                    {
                        ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                        Response.End();
                    }
                    else
                    {
                        //mod=Q
                        var ModeArray = sl["mnuMode"].ToString().Split('&');
                        // mnuMode is an &-separated list. The first segment containing mod is
                        // taken, and the text after = becomes Mod.
                        string ModeVar = ModeArray.Where(x => x.Contains("mod")).ToList()[0];
                        if (ModeVar.Length > 0)
                        {
                            Mod = ModeVar.Split('=')[1];
                        }
                    }
                }
                else
                {
                    ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                    Response.End();
                }

                // Code tables are read once and cached in ViewState, so the export postback can
                // resolve names without another service call.
                tmpLS_codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
                tmpLS_codPlanCodeDTO = _codePlanCodeService.SelectAllData().ToList();
                tmpLS_codDepartName = _codDepartNameService.SelectAllData().ToList();
            }
            // Runs on every request and must come before the detail query below, which reads Keys.
            InitAllKeys();

            if (IsPostBack == false)
            {
                //一次取出這個分配保留作業的主要資料
                DataTable dt = new PrePayBase01().getData_PrePayModify02DTO(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayNo);
                // Detail rows are loaded only on first load; the export postback reuses the
                // ViewState copy.
                tmpLS_PrePayModify02DTO = dt.ToList<PrePayModify02DTO>();
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (IsPostBack == false)
            {
                // ReLoad binds FormView1 first, so the template controls looked up below exist.
                ReLoad(Keys);
                RadioButtonList RdbSelect = FormView1.FindControl("RdbSelect") as RadioButtonList;
                // The list option is added only for more than one detail row; otherwise only the
                // template's own options remain. SelectedIndex 0 picks the first option.
                if (tmpLS_PrePayModify02DTO.Count > 1)
                    RdbSelect.Items.Add(new ListItem("科目清單", "科目清單"));
                RdbSelect.SelectedIndex = 0;
                // The apply word number label is overwritten only when the first header row has a
                // non-empty value.
                if (string.IsNullOrEmpty(PrePayModify01DTO.FirstOrDefault().AtsbApplyWordNum) == false)
                    (FormView1.FindControl("lbltsbApplyWordNum") as Label).Text = PrePayModify01DTO.FirstOrDefault().AtsbApplyWordNum;
            }
        }


        /// <summary>
        /// 載入所有的Keys
        /// </summary>
        private void InitAllKeys()
        {
            // On a postback the keys come back from ViewState. Otherwise empty objects are
            // created, so the keys are not null before the query string is parsed.
            Keys = Keys != null ? Keys : new tsbPrePay();
            KeysOld = KeysOld != null ? KeysOld : new tsbPrePay();
            if (IsPostBack == false)
            {

                // On first load the Keys query string holds the serialized record key, and each
                // property gets its own deserialized object.
                string strKeys = QueryString.GetValue<string, string>("Keys");
                if (string.IsNullOrEmpty(strKeys) == false)
                {
                    Keys = strKeys.GetDeserializeData<tsbPrePay>();
                    KeysOld = strKeys.GetDeserializeData<tsbPrePay>();
                }

            }

        }


        /// <summary>
        /// 重新抓取資料
        /// </summary>
        public void ReLoad(tsbPrePay pKeys = null)
        {

            // Queries the header rows by the four key fields of pKeys, caches them in ViewState
            // and binds them as FormView1's data source.
            DataTable dt = new PrePayBase01().getData_PrePayModify01DTO(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, pKeys.CtsbPrePayNo);
            PrePayModify01DTO = dt.ToList<PrePayModify01DTO>();
            FormView1.DataSource = PrePayModify01DTO;
            FormView1.DataBind();
        }

        protected void FormView1_DataBound(object sender, EventArgs e)
        {


        }
        #endregion

        #region Control相關事件
        /// <summary>
        /// Gridview編號
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Writes a one-based row number into the first cell of each data row, so RowIndex 0
            // shows 1. Other row types are left as they are.
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    break;
                case DataControlRowType.Footer:
                    break;
                case DataControlRowType.DataRow:
                    var cells = e.Row.Cells;//取出該列所有的欄位
                    cells[0].Text = (e.Row.RowIndex + 1).ToString();
                    break;
                case DataControlRowType.EmptyDataRow:
                    break;
            }
        }
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            // The radio list sits inside FormView1's template, so it is found by id. Its value
            // selects one of two layouts.
            RadioButtonList RdbSelect = FormView1.FindControl("RdbSelect") as RadioButtonList;

            // Voucher layout: a single row summarising the record, written with the ReportPrePay01
            // file name.
            if (RdbSelect.SelectedValue.Equals("支出憑證黏存單"))
            {
                DataTable dtExcel = new DataTable();
                dtExcel.Columns.Add("AtsbApplyWordNum");
                dtExcel.Columns.Add("tsbPlanCode");
                dtExcel.Columns.Add("AtsbPlanCode");
                dtExcel.Columns.Add("tsbOutlayCode01");
                dtExcel.Columns.Add("tsbOutlayCode03");
                dtExcel.Columns.Add("CtsbMoney");
                dtExcel.Columns.Add("tsbMemo");
                dtExcel.Columns.Add("Mark");


                DataRow Row = dtExcel.NewRow();
                PrePayModify01DTO dticket = PrePayModify01DTO.FirstOrDefault();
                Row["AtsbApplyWordNum"] = dticket.AtsbApplyWordNum;

                // An AIsTransfer value above 0 switches the plan name lookups from the record
                // years to AtsbBgtYear.
                int tmpAIsTransfer = DBConver.ToInt(dticket.AIsTransfer);

                // With exactly one detail row, its plan and outlay names are printed. Otherwise
                // the plan cell shows 詳清單 and the other code cells stay empty.
                if (tmpLS_PrePayModify02DTO.Count == 1)
                {
                    if (tmpAIsTransfer > 0)
                    {
                        Row["AtsbPlanCode"] = PlanCodeFormat(dticket.AtsbPlanCode, DBConver.ToInt(dticket.AtsbBgtYear));
                        Row["tsbPlanCode"] = getPlanCodeLevel(dticket.AtsbPlanCode, DBConver.ToInt(dticket.AtsbBgtYear), 1);
                    }
                    else
                    {
                        Row["AtsbPlanCode"] = PlanCodeFormat(dticket.AtsbPlanCode, dticket.AtsbYear);
                        // Here the level-1 plan name uses CtsbYear, while the full plan name uses
                        // AtsbYear.
                        Row["tsbPlanCode"] = getPlanCodeLevel(dticket.AtsbPlanCode, dticket.CtsbYear, 1);
                    }

                    PrePayModify02DTO tmpPrePayModify02DTO = tmpLS_PrePayModify02DTO.FirstOrDefault();
                    // The level-1 outlay name uses BtsbYear, and the full outlay name uses
                    // BtsbOutlayYear.
                    Row["tsbOutlayCode01"] = getOutlayLevel(tmpPrePayModify02DTO.BtsbOutlayCode, tmpPrePayModify02DTO.BtsbYear, 1);
                    Row["tsbOutlayCode03"] = OutlayFormat(tmpPrePayModify02DTO.BtsbOutlayCode, DBConver.ToInt(tmpPrePayModify02DTO.BtsbOutlayYear));
                }
                else
                {
                    Row["tsbPlanCode"] = "詳清單";
                    Row["AtsbPlanCode"] = "";
                    Row["tsbOutlayCode01"] = "";
                    Row["tsbOutlayCode03"] = "";
                }
                Row["CtsbMoney"] = dticket.CtsbMoney;
                // The memo falls back from CtsbMemo to BtsbMemo, and then to an empty string.
                if (dticket.CtsbMemo != null)
                    Row["tsbMemo"] = dticket.CtsbMemo;
                else
                    Row["tsbMemo"] = dticket.BtsbMemo == null ? "" : dticket.BtsbMemo;
                string tmpDecide = "";


                // Inspect records are fetched for the record's year, apply number and decide
                // number. A detail row counts when both its decide sequence and its apply sequence
                // match an inspect record.
                DataTable dt = new PrePayBase01().Chk_HavetsbInspect(dticket.CtsbYear, dticket.CtsbApplyNo, dticket.CtsbDecideNo);
                if (dt.Rows.Count > 0)
                {
                    List<tsbInspectDTO> tmp = dt.ToList<tsbInspectDTO>();
                    int count = 0;
                    foreach (PrePayModify02DTO tmpinfo in tmpLS_PrePayModify02DTO)
                    {
                        IEnumerable<tsbInspectDTO> result = tmp.Where<tsbInspectDTO>(x => x.tsbDecideSeq == tmpinfo.BtsbDecideSeq &
                                                                                                                           x.tsbApplySeq == tmpinfo.BtsbApplySeq);
                        if (result.Count() > 0)
                        {
                            count += result.Count();
                        }
                    }

                    // Any match puts the marker before the fixed text. One match gives " 就地審計案件
                    // 預付費用", and none gives "   預付費用".
                    if (count > 0)
                        tmpDecide += " 就地審計案件";
                }

                tmpDecide += "   預付費用";
                Row["Mark"] = tmpDecide;
                dtExcel.Rows.Add(Row);

                if (dtExcel.Rows.Count > 0)
                {
                    //全部都有資料
                    string fileName = "ReportPrePay01";
                    // The file name depends on the button. The btnExcel client id gives
                    // ReportPrePay01.xls, and any other button using this handler gives
                    // ReportPrePay01P.xls.
                    if (((Button)sender).ClientID == "btnExcel")
                        ExcelHelper.ShowExcelObj.ShowExcel(dtExcel, fileName + ".xls", null, true);
                    else
                        ExcelHelper.ShowExcelObj.ShowExcel(dtExcel, fileName + "P.xls", null, true);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // List layout: one row per detail row, each repeating the header fields, written
                // with the ReportPrePay02 file name.
                DataTable dtExcel = new DataTable();
                dtExcel.Columns.Add("AtsbApplyWordNum");
                dtExcel.Columns.Add("BtsbWorkUnitNo");
                dtExcel.Columns.Add("tsbPlanCode");
                dtExcel.Columns.Add("AtsbPlanCode");
                dtExcel.Columns.Add("tsbOutlayCode01");
                dtExcel.Columns.Add("tsbOutlayCode03");
                dtExcel.Columns.Add("BtsbMoney");
                dtExcel.Columns.Add("tsbMemo");
                dtExcel.Columns.Add("CtsbMarkDate");
                dtExcel.Columns.Add("TotalMoney");
                dtExcel.Columns.Add("AtsbYear");



                DataRow Row = dtExcel.NewRow();
                PrePayModify01DTO dticket = PrePayModify01DTO.FirstOrDefault();

                int tmpAIsTransfer = DBConver.ToInt(dticket.AIsTransfer);

                // The total of all detail amounts is repeated on every row. Sum skips null
                // amounts, so 100, null and 250 give 350.
                decimal? totalMoney = tmpLS_PrePayModify02DTO.Sum(x => x.BtsbMoney);
                foreach (PrePayModify02DTO tmpinfo in tmpLS_PrePayModify02DTO)
                {
                    Row = dtExcel.NewRow();
                    Row["AtsbApplyWordNum"] = dticket.AtsbApplyWordNum;
                    Row["BtsbWorkUnitNo"] = DepParNameFormat(dticket.BtsbWorkUnitNo);
                    // Transfer records resolve plan names and level-1 outlay names with
                    // AtsbBgtYear. Other records use AtsbYear for plans and the detail row's
                    // BtsbYear for outlays.
                    if (tmpAIsTransfer > 0)
                    {
                        Row["tsbPlanCode"] = getPlanCodeLevel(dticket.AtsbPlanCode, DBConver.ToInt(dticket.AtsbBgtYear), 1);
                        Row["AtsbPlanCode"] = PlanCodeFormat(dticket.AtsbPlanCode, DBConver.ToInt(dticket.AtsbBgtYear));
                        Row["tsbOutlayCode01"] = getOutlayLevel(tmpinfo.BtsbOutlayCode, DBConver.ToInt(dticket.AtsbBgtYear), 1);
                    }
                    else
                    {
                        Row["tsbPlanCode"] = getPlanCodeLevel(dticket.AtsbPlanCode, dticket.AtsbYear, 1);
                        Row["AtsbPlanCode"] = PlanCodeFormat(dticket.AtsbPlanCode, dticket.AtsbYear);
                        Row["tsbOutlayCode01"] = getOutlayLevel(tmpinfo.BtsbOutlayCode, tmpinfo.BtsbYear, 1);
                    }


                    // In this layout the full outlay name uses the detail row's CtsbOutlayYear,
                    // whatever the transfer flag.
                    Row["tsbOutlayCode03"] = OutlayFormat(tmpinfo.BtsbOutlayCode, DBConver.ToInt(tmpinfo.CtsbOutlayYear));
                    Row["BtsbMoney"] = tmpinfo.BtsbMoney.ToString();
                    if (dticket.CtsbMemo != null)
                        Row["tsbMemo"] = dticket.CtsbMemo;
                    else
                        Row["tsbMemo"] = dticket.BtsbMemo == null ? "" : dticket.BtsbMemo;

                    // TaiwanCalendar gives the Minguo year (Gregorian minus 1911), and the day
                    // written is the month's day count. The printed date is therefore the last day
                    // of the mark month: 2023-02-10 becomes 112年2月28日.
                    var taiwanCalendar = new System.Globalization.TaiwanCalendar();
                    int year = taiwanCalendar.GetYear(Convert.ToDateTime(dticket.AtsbMarkDate));
                    int month = taiwanCalendar.GetMonth(Convert.ToDateTime(dticket.AtsbMarkDate));
                    int daysInMonth = taiwanCalendar.GetDaysInMonth(year, month);
                    Row["CtsbMarkDate"] = year + "年" + month + "月" + daysInMonth + "日";
                    Row["TotalMoney"] = totalMoney.ToString();
                    // The AtsbYear column is filled from CtsbYear.
                    Row["AtsbYear"] = dticket.CtsbYear;
                    dtExcel.Rows.Add(Row);
                }
                // With no detail rows the table stays empty and no file is sent.
                if (dtExcel.Rows.Count > 0)
                {
                    //全部都有資料
                    string tmpFile = "ReportPrePay02";
                    if (((Button)sender).ClientID == "btnExcel")
                        ExcelHelper.ShowExcelObj.ShowExcel(dtExcel, tmpFile + ".xls", null, true);
                    else
                        ExcelHelper.ShowExcelObj.ShowExcel(dtExcel, tmpFile + "P.xls", null, true);
                }
                else
                {
                    return;
                }
            }
        }
        #endregion


        #region localFunc-Fromat轉換
        /// <summary>
        /// Returns the outlay name whose code equals tsbOutlayCode in code version tmptsbYear, or
        /// an empty string when none matches. An empty code raises a browser alert and returns an
        /// empty string.
        /// </summary>
        public string OutlayFormat(string tsbOutlayCode, int tmptsbYear)
        {

            if (tsbOutlayCode.Equals(""))
            {
                JavaScriptExt.Alert("用途別代碼空值");
                return "";
            }

            // The ViewState cache is fetched again from the service only when it is absent.
            if (tmpLS_codOutlayCode == null)
            {
                tmpLS_codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
            }

            codOutlayCodeDTO OulayCo = tmpLS_codOutlayCode.Where(x => x.codCodeVer == tmptsbYear & x.oulOutlayCode == tsbOutlayCode).FirstOrDefault();
            return OulayCo?.oulOutlayName ?? "";

        }

        /// <summary>
        /// Finds the entry at level tmpLevel whose code is a prefix of tsbOutlayCode; for example,
        /// 5100 matches a level-1 entry with code 5. A year of 0 falls back to the session
        /// default_Year. The first match wins, and no match gives an empty string.
        /// </summary>
        public string getOutlayLevel(string tsbOutlayCode, int tmpoulYear, int tmpLevel)
        {

            if (tsbOutlayCode.Equals(""))
            {
                JavaScriptExt.Alert("用途別代碼空值");
                return "";
            }

            if (tmpLS_codOutlayCode == null)
            {
                tmpLS_codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
            }

            codOutlayCodeDTO OulayCo = tmpLS_codOutlayCode.Where(x => x.codCodeVer == ((tmpoulYear != 0) ? tmpoulYear : int.Parse(Session["default_Year"].ToString())) & tsbOutlayCode.Contains(x.oulOutlayCode) & tsbOutlayCode.StartsWith(x.oulOutlayCode) & x.oulLevel == tmpLevel).FirstOrDefault();
            return OulayCo?.oulOutlayName ?? "";

        }

        /// <summary>
        /// Exact match on plan code and code version. Unlike the other lookups, an empty code
        /// returns an empty string without an alert.
        /// </summary>
        public string PlanCodeFormat(string tsbPlanCode, int tmpYear)
        {
            if (tsbPlanCode.Equals(""))
            {
                return "";
            }
            if (tmpLS_codPlanCodeDTO == null)
            {
                tmpLS_codPlanCodeDTO = _codePlanCodeService.SelectAllData().ToList();
            }
            codPlanCodeDTO PlanCo = tmpLS_codPlanCodeDTO.Where(x => x.plnPlanCode == tsbPlanCode & x.codCodeVer == tmpYear).FirstOrDefault();
            return PlanCo?.plnPlanName ?? "";
        }

        /// <summary>
        /// Same prefix and level search as getOutlayLevel, run over the plan code table, with the
        /// same fallback to the session year when the year is 0.
        /// </summary>
        public string getPlanCodeLevel(string tsbPlanCode, int tmpplanYear, int tmpLevel)
        {
            if (tsbPlanCode.Equals(""))
            {
                JavaScriptExt.Alert("用途別代碼空值");
                return "";
            }

            if (tmpLS_codPlanCodeDTO == null)
            {
                tmpLS_codPlanCodeDTO = _codePlanCodeService.SelectAllData().ToList();
            }

            codPlanCodeDTO PlanCo = tmpLS_codPlanCodeDTO.Where(x => x.codCodeVer == ((tmpplanYear != 0) ? tmpplanYear : int.Parse(Session["default_Year"].ToString())) & tsbPlanCode.Contains(x.plnPlanCode) & tsbPlanCode.StartsWith(x.plnPlanCode) & x.plnLevel == tmpLevel).FirstOrDefault();
            return PlanCo?.plnPlanName ?? "";

        }

        /// <summary>
        /// Delegates the conversion to StrFun.atoi.
        /// </summary>
        public int ConverInt(object tmpObj)
        {

            return StrFun.atoi(tmpObj);
        }

        /// <summary>
        /// Looks up the department name by exact code. A null or empty code returns an empty
        /// string, and the cache is fetched again when the list is empty.
        /// </summary>
        public string DepParNameFormat(string tsbWorkUnitNo)
        {

            if (String.IsNullOrEmpty(tsbWorkUnitNo))
            {
                return "";
            }

            if (tmpLS_codDepartName.Count < 1)
            {
                tmpLS_codDepartName = _codDepartNameService.SelectAllData().ToList();
            }
            codDepartNameDTO DepAndAct = tmpLS_codDepartName.Where(x => x.dptCode == tsbWorkUnitNo).FirstOrDefault();
            return DepAndAct?.dptName ?? "";
        }
        #endregion

    }
}
