using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Practices.Unity;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Linq;
using System.Transactions;
using System.Data.SqlClient;

using MyLibrary;

using MyLibrary.Plugin;

using MyDBTools;

using System.Data;
using AutoMapper;
using shareFunction01;

// 改用Domain
using PrePay.Domain.DTOs;

using ToolsFun;
using PrePay.Interface.Service;

using codOutlayCodeT.Domain.DTOs;

using tsbDecideDtlT.Domain.DTOs;
using tsbDecideDtlT.Biz;

using DB.sysMenu.DAT;
using DB.SystemData.DAT;
using tsbPrePayT.Domain.DTOs;
using tsbPrePayDtlT.Domain.DTOs;

using Core.BaseForm;

using PrePay.Domain;
using PrePay.Biz;

using PrePay.Web.ViewModels.FrmPrePay_tsbPrePay;

using tsbPrePayT.Biz;
using tsbPrePayDtlT.Biz;
using codOutlayCodeT.Biz;

using tsbPrePayDTO = tsbPrePayT.Domain.DTOs.tsbPrePayDTO;
using tsbPrePayDtlDTO = tsbPrePayDtlT.Domain.DTOs.tsbPrePayDtlDTO;

namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public partial class Modify : basePage
    {
        #region 公用變數...
        /// <summary>
        /// Holds the single header DTO that btnSave_Click builds, because the header services take
        /// a list. It is a plain field, so it is rebuilt on every save and carries nothing between
        /// postbacks.
        /// </summary>
        private List<tsbPrePayDTO> tmpLS_tsbPrePayDTO;
        /// <summary>
        /// Detail DTOs being written. The add path fills it with every line at once. The edit path
        /// reuses it as a one-row buffer, first for getExtra_UpdateData and then for EditData.
        /// </summary>
        private List<tsbPrePayDtlDTO> tmpLS_tsbPrePayDtlDTO;
        /// <summary>
        /// Used by the edit path of btnSave_Click. It collects every rebuilt detail row, so that
        /// after the detail table is deleted the rows can be written back one by one, checked
        /// against the budget and sent to the accounting tables.
        /// </summary>
        private List<tsbPrePayDtlDTO> tmpLS_tsbPrePayDtlDTO2;

        /// <summary>
        /// Cache of the outlay code table. Page_Load fills it and stores it in
        /// ViewState["outLayCode"]. Because a field is reset on each request, OutlayFormat reads it
        /// back from ViewState, or re-queries the service when ViewState has no entry.
        /// </summary>
        private List<codOutlayCodeDTO> _codOutlayCode;
        /// <summary>
        /// Set in Page_PreInit from Session["default_Year"]. It stays 0 when the session value is
        /// missing or not an integer, because the parse exception is swallowed.
        /// </summary>
        public int default_Year = 0;        
        /// <summary>
        /// Assigned from the formStatus1 query value only when !IsPostBack. On later postbacks it
        /// is the empty string again, so the "Delete" branch of SetControlsVisible can match only
        /// on the first request.
        /// </summary>
        string sFormStatus1 = "";
        #endregion

        #region 系統自動提供(service),IoC建構式注入...
        /// <summary>
        /// [Dependency] marks these properties for Unity property injection. Page_Load, Render,
        /// BindControlsData, OutlayFormat and the save and delete handlers call them directly, so
        /// the container must build up the page before these events run.
        /// </summary>
        [Dependency]
        public tsbPrePayT.Interface.Service.ItsbPrePayService _ItsbPrePayService { get; set; }
        [Dependency]
        public tsbPrePayDtlT.Interface.Service.ItsbPrePayDtlService _ItsbPrePayDtlService { get; set; }
        [Dependency]
        public codPlanCodeT.Interface.Service.IcodPlanCodeService _codePlanCodeService { get; set; }
        [Dependency]
        public codDepartNameT.Interface.Service.IcodDepartNameService _codDepartNameService { get; set; }
        [Dependency]
        public codOutlayCodeT.Interface.Service.IcodOutlayCodeService _codOutlayCodeService { get; set; }
        [Dependency]
        public codBgtOriginT.Interface.Service.IcodBgtOriginService _codBgtOriginService { get; set; }
        [Dependency]
        public codAccKindNameT.Interface.Service.IcodAccKindNameService _codAccKindNameService { get; set; }
        [Dependency]
        public codBizNameT.Interface.Service.IcodBizNameService _IcodBizNameService { get; set; }
        #endregion

        #region 自訂屬性...
        /// <summary>
        /// Menu mode parsed in Page_Load from the menu's mnuMode string and kept in ViewState.
        /// Page_PreRender calls Mod.Equals, so the value must have been set on the first request
        /// and then survive postbacks.
        /// </summary>
        public string Mod
        {
            get { return ViewState["Mod"] != null ? ViewState["Mod"] as string : null; }
            set { ViewState["Mod"] = value; }
        }
        /// <summary>
        /// Key of the record being edited, deserialized from the "Keys" query value in InitAllKeys
        /// and kept in ViewState. In PageFormStatus.新增 mode its CtsbPrePayNo may be replaced by the
        /// number from getMaxPrePayNo. The save and delete handlers use it as the where condition
        /// for the detail table.
        /// </summary>
        public PrePay.Domain.tsbPrePay Keys
        {
            get { return ViewState["Keys"] != null ? ViewState["Keys"] as PrePay.Domain.tsbPrePay : null; }
            set { ViewState["Keys"] = value; }
        }
        ///<summary>
        ///作用:原有鍵值==>在修改時,可能鍵值有被更改(EX:tsbWorkUnitNo)
        ///      在執行修改時的where條件式,用原先的鍵值去搜尋
        ///</summary> 
        public PrePay.Domain.tsbPrePay KeysOld
        {
            // Deserialized from the same query string as Keys but in a separate call, so it is a
            // distinct object. Replacing Keys.CtsbPrePayNo therefore leaves the number from the
            // query string here.
            get { return ViewState["KeysOld"] != null ? ViewState["KeysOld"] as PrePay.Domain.tsbPrePay : null; }
            set { ViewState["KeysOld"] = value; }
        }
        /// <summary>
        /// Page settings loaded once, when ViewState has none, by Page_Load through
        /// GetPageSettingsByModel.
        /// </summary>
        public ModifyPageSettingViewModel PageSetting
        {
            get { return ViewState["PageSetting"] != null ? ViewState["PageSetting"] as ModifyPageSettingViewModel : null; }
            set { ViewState["PageSetting"] = value; }
        }
        /// <summary>
        /// ReLoad sets this from AIsTransfer of the first header row, using "0" when that field is
        /// null. The values "1" and "2" make Render, BindControlsData and OutlayFormat use the
        /// row's DtsbOutlayYear as the code year. The value "2" also locks the detail controls in
        /// modes "2"/"3" and disables btnSave in the other modes.
        /// </summary>
        public string CarryOver
        {
            get { return ViewState["CarryOver"] != null ? ViewState["CarryOver"] as string : null; }
            set { ViewState["CarryOver"] = value; }
        }
        #endregion

        #region 自訂函數/事件...
        /// <summary>
        /// Header-level rows for the form, filled by ReLoad. The property shares its name with its
        /// element type; inside this class the compiler tells them apart by context. It lives in
        /// ViewState, so the button handlers and GetData can read the first row on postback without
        /// reloading it.
        /// </summary>
        public List<PrePayModify01DTO> PrePayModify01DTO
        {
            get { return ViewState["PrePayModify01DTO"] != null ? ViewState["PrePayModify01DTO"] as List<PrePayModify01DTO> : null; }
            set { ViewState["PrePayModify01DTO"] = value; }
        }
        /// <summary>
        /// Detail rows shown in GridView1. The getter returns the list object stored in ViewState,
        /// so the Add, Remove and in-place field edits made by the detail buttons are saved with
        /// the page state at the end of the request without reassigning the property.
        /// </summary>
        public List<PrePayModify02DTO> tmpLS_PrePayModify02DTO
        {
            get { return ViewState["PrePayModify02DTO"] != null ? ViewState["PrePayModify02DTO"] as List<PrePayModify02DTO> : null; }
            set { ViewState["PrePayModify02DTO"] = value; }
        }
        #endregion

        #region 事件...
        /// <summary>
        /// Runs before Page_Load. A missing or bad session year leaves default_Year at 0 instead of
        /// failing the request.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            try
            {
                default_Year = int.Parse(Session["default_Year"].ToString());
            }
            catch { }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // The login check runs on every request, postbacks included, before any permission or
            // data work.
            sysMenuBZ.CheckLogin(-1, sysMenuBZ.AutoExitType.關閉子視窗與回到主窗體);

            if (!IsPostBack)
            {

                // Read only on the first request. See the note on the sFormStatus1 field for what
                // this means on postbacks.
                sFormStatus1 = Request.QueryString["formStatus1"];

                #region 權限...
                // A missing MenuID, or a menu row without PK_MnuNo, shows the no-permission
                // message and ends the response, so nothing below runs for such requests.
                string MenuID = Request.QueryString["MenuID"];


                if (MenuID != null)
                {
                    // Appending "" turns a null PK_MnuNo into the empty string, so IsNullOrEmpty
                    // catches both a missing key and an empty value.
                    SortedList tmpSL = SysDataDT.GetMenuModeDT(MenuID, null);

                    if (string.IsNullOrEmpty(tmpSL["PK_MnuNo"] + ""))
                    {
                        WebMsgFun.Show("您沒有權限進入此單元。");
                        // Response.End stops page processing after the message is queued. Without
                        // it the page would go on to load data the user may not see.
                        Response.End();
                    }
                    else
                    {
                        // mnuMode holds '&'-separated key=value pairs. The first part containing
                        // "mod" is taken and the text after '=' becomes Mod; for example
                        // "a=1&mod=2" gives the part "mod=2" and Mod "2". If no part contains
                        // "mod", the filtered array is empty and indexing it throws.
                        string[] MnuMode = tmpSL["mnuMode"].ToString().Split('&');
                        string[] MnuModeType = MnuMode.Where(x => x.Contains("mod")).ToArray();
                        string ModeVar = MnuModeType[0];

                        if (ModeVar.Length > 0)
                        {
                            Mod = ModeVar.Split('=')[1];
                        }
                    }
                }
                else
                {
                    WebMsgFun.Show("您沒有權限進入此單元。");
                    Response.End();
                }
                #endregion

                #region ViewState暫存...
                // Stores the outlay codes in ViewState so that OutlayFormat, called while
                // ddlApplyDtlData is built and possibly from markup, can format codes on later
                // requests without querying again.
                _codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
                ViewState["outLayCode"] = _codOutlayCode;
                #endregion
            }

            //所有Key值初始化
            InitAllKeys();

            //初始預撥號
            if (!IsPostBack)
            {
                // Runs after InitAllKeys, so in PageFormStatus.新增 mode Keys.CtsbPrePayNo may
                // already hold the number from getMaxPrePayNo rather than the number from the
                // query string. The DataTable is mapped into PrePayModify02DTO objects, which are
                // then kept in ViewState through the tmpLS_PrePayModify02DTO setter.
                DataTable _AllDT = new PrePayBase01().getData_PrePayModify02DTO(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayNo);
                tmpLS_PrePayModify02DTO = shareFunction01.DataToEntity.ToList<PrePayModify02DTO>(_AllDT);
            }
            if (PageSetting == null)
            {
                // In a compiled Web Forms page the runtime type derives from this code-behind
                // class, so GetType().BaseType.Name yields the code-behind class name that
                // GetPageSettingsByModel looks up.
                PageSetting = MyLibrary.WebPage.GetPageSettingsByModel<PrePay.Web.ViewModels.FrmPrePay_tsbPrePay.ModifyPageSettingViewModel>(base.GetType().BaseType.Name);
            }
        }
        /// <summary>
        /// Registers every outlay code of the chosen year as a valid posted value for
        /// ddloulOutlayCode. This lets a postback carry any of those codes without failing event
        /// validation, even though this page never binds them into that list. Registration must
        /// happen during Render, which is why this sits here rather than in Page_Load.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);

            // Picks the code year. The default is the session year; when CarryOver is "1" or "2",
            // the DtsbOutlayYear of the first header row is used instead. This is the same rule as
            // in BindControlsData and OutlayFormat, so the registered codes match the year used to
            // format them.
            if ((CarryOver ?? "0") == "1" | (CarryOver ?? "0") == "2")
            {
                if (PrePayModify01DTO.Count > 0)
                {
                    PrePayModify01DTO tmp = PrePayModify01DTO.FirstOrDefault();
                    if (tmp != null)
                    {
                        tmpSelectYear = tmp.DtsbOutlayYear;
                    }
                }
            }

            // Keeps only codes whose codCodeVer equals the chosen year, so codes from other years
            // remain invalid for postback.
            IEnumerable<codOutlayCodeDTO> ecodOutlayCodes = _codOutlayCodeService.SelectAllData().Where(x => x.codCodeVer == tmpSelectYear);

            foreach (codOutlayCodeDTO ecodOutlayCode in ecodOutlayCodes)
            {
                Page.ClientScript.RegisterForEventValidation(ddloulOutlayCode.UniqueID, ecodOutlayCode.oulOutlayCode);
            }

            // Base rendering must follow the registration calls, because event validation data is
            // written while the form renders.
            base.Render(writer);
        }
        /// <summary>
        /// On the first request this fills the form and, in edit or delete mode, the grid. On every
        /// request it then reapplies enablement, visibility and client-side validation attributes,
        /// because several of them depend on FormStatus, Mod and CarryOver.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // In edit and delete modes the detail grid is bound from the rows Page_Load
                // loaded. In new mode the grid is left empty until the add-detail button rebinds
                // it.
                if (FormStatus == PageFormStatus.修改 || FormStatus == PageFormStatus.刪除)
                {
                    ActionForEdit();

                    GridView1.DataSource = tmpLS_PrePayModify02DTO;
                    GridView1.DataBind();
                }
                else
                {
                    ActionForNew();
                }
            }

            // Enables every control in FormView1 and Panel2 for edit or new mode and disables them
            // otherwise. The specific overrides that follow must come after this blanket call, or
            // it would undo them.
            SetControlsEnable(FormStatus == PageFormStatus.修改 || FormStatus == PageFormStatus.新增);
            SetControlsVisible();

            // These key and decided-amount fields stay read-only in every mode. They come from the
            // decide record, and btnSave_Click compares CtsbMoney against BtsbMoney.
            this.FormView1.SetControlsEnable("txtAtsbApplyNo", false);
            this.FormView1.SetControlsEnable("txtAtsbApplyWordNum", false);
            this.FormView1.SetControlsEnable("txtBtsbMoney", false);
            this.FormView1.SetControlsEnable("txtBtsbDecideDate", false);
            this.FormView1.SetControlsEnable("txtAtsbTrustSubsidyName", false);
            this.FormView1.SetControlsEnable("ddlAtsbPlanCode", false);
            this.FormView1.SetControlsEnable("txtCtsbPrePayNo", false);
            this.FormView1.SetControlsEnable("txtBtsbDecideNo", false);

            // Modes "2" and "3" let the user change the work unit and work user. With CarryOver
            // "2", the detail selector, payee and outlay code are locked: the onfocus script
            // alerts and then calls GetoulcodeStart, and the three detail buttons are hidden.
            if (Mod.Equals("2") || Mod.Equals("3"))
            {
                this.FormView1.SetControlsEnable("ddltsbWorkUnitNo", true);
                this.FormView1.SetControlsEnable("txttsbWorkUserNo", true);

                if ((CarryOver ?? "0") == "2")
                {
                    ddlApplyDtlData.Attributes.Add("onfocus", "alert('結轉禁止修改用途別');GetoulcodeStart();");
                    ddloulOutlayCode.Attributes.Add("onfocus", "alert('結轉禁止修改用途別');GetoulcodeStart();");
                    txtEtsbPayeeName.Attributes.Add("onfocus", "alert('結轉禁止修改用途別');GetoulcodeStart();");
                    
                    this.form1.SetControlsEnable("ddlApplyDtlData", false);
                    this.form1.SetControlsEnable("txtEtsbPayeeName", false);
                    this.form1.SetControlsEnable("ddloulOutlayCode", false);
                    btnModifyApplyDtl.Visible = false;
                    btnAddApplyDtl.Visible = false;
                    btnDeleteApplyDtl.Visible = false;
                }
            }
            else
            {
                this.FormView1.SetControlsEnable("ddltsbWorkUnitNo", false);
                this.FormView1.SetControlsEnable("txttsbWorkUserNo", false);

                // Outside modes "2"/"3", a CarryOver "2" record cannot be saved, because the save
                // button is disabled.
                if ((CarryOver ?? "0") == "2")
                {
                    this.form1.SetControlsEnable("btnSave", false);
                }
            }

            //目的為了給由預撥項目產生的預撥單之報帳代碼為等於舊系統留下的註記
            //將查詢資料重新用判斷1)來自廠商件(ProdVisaKind) 2)來自職務代墊(isEtcPayment)
            //來產生選項代碼報帳代碼，並且放到表單內
            string tmpPayType = "0";
            // Derives the pay-type radio value from the first header row. CtsbProdVisaKind "1"
            // gives "1"; otherwise CisEtcPayment "1" gives "2"; anything else gives "0". For
            // example, ProdVisaKind "0" with CisEtcPayment "1" selects "2". GetData maps the radio
            // value back into the same two flags.
            string tmpProdVisaKind = PrePayModify01DTO.FirstOrDefault().CtsbProdVisaKind;
            string isEtcPayment = PrePayModify01DTO.FirstOrDefault().CisEtcPayment;

            if (tmpProdVisaKind == "1")
                tmpPayType = "1";
            else if (isEtcPayment == "1")
                tmpPayType = "2";

            // 報帳/單位收繳(RdbCPayKind)
            RadioButtonList RdbCPayKind = FormView1.FindControl("RdbCPayKind") as RadioButtonList;
            // Set only on the first request, so a choice the user makes survives postbacks instead
            // of being reset from the stored row.
            if (!IsPostBack)
                RdbCPayKind.SelectedValue = tmpPayType;

            // The radio list follows the same rule as the blanket enable: editable only in
            // PageFormStatus.修改 and PageFormStatus.新增.
            if (FormStatus == PageFormStatus.修改 || FormStatus == PageFormStatus.新增)
                RdbCPayKind.Enabled = true;
            else
                RdbCPayKind.Enabled = false;

            // Adds HTML attributes (required, maxLength 120, date) that client-side validation can
            // act on. The server does not check these limits in this file.
            TextBox txtCtsbMemo = FormView1.FindControl("txtCtsbMemo") as TextBox;
            txtCtsbMemo.Attributes.Add("required", "");
            txtCtsbMemo.Attributes.Add("maxLength", "120");
            TextBox txtCtsbWorkUserNo = FormView1.FindControl("txtCtsbWorkUserNo") as TextBox;
            txtCtsbWorkUserNo.Attributes.Add("required", "");
            TextBox txtCtsbMarkDate = FormView1.FindControl("txtCtsbMarkDate") as TextBox;
            txtCtsbMarkDate.Attributes.Add("required", "");
            txtCtsbMarkDate.Attributes.Add("date", "true");
        }

        #region 初始化所有鍵值
        /// <summary>
        /// Makes sure Keys and KeysOld are never null, so later code can read their fields. On
        /// postbacks it keeps the ViewState values. On the first request it replaces them with the
        /// "Keys" query value when one is present.
        /// </summary>
        private void InitAllKeys()
        {
            Keys = Keys != null ? Keys : new PrePay.Domain.tsbPrePay();
            KeysOld = KeysOld != null ? KeysOld : new PrePay.Domain.tsbPrePay();

            if (!IsPostBack)
            {
                string strKeys = QueryString.GetValue("Keys", true);
                if (!string.IsNullOrEmpty(strKeys))
                {
                    // Two separate deserializations produce two objects, so the later change to
                    // Keys.CtsbPrePayNo does not reach KeysOld.
                    Keys = JsonConvertExt.GetDeserializeData<PrePay.Domain.tsbPrePay>(strKeys);
                    KeysOld = JsonConvertExt.GetDeserializeData<PrePay.Domain.tsbPrePay>(strKeys);

                    // In new mode a non-zero pre-pay number from the query string is replaced by
                    // the value from getMaxPrePayNo for the same year, apply number, decide number
                    // and pre-pay year. A result of 0 is treated as failure: the alert is queued
                    // and the method returns, leaving the query string's number in Keys.
                    if (FormStatus == PageFormStatus.新增 && Keys.CtsbPrePayNo != 0)
                    {
                        int _CtsbPrePayNo = new tsbPrePayTBase01().getMaxPrePayNo(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayYear);

                        if (_CtsbPrePayNo.Equals(0))
                        {
                            JavaScriptExt.Alert("無法取得預撥號，請聯絡管理員");
                            return;
                        }

                        Keys.CtsbPrePayNo = _CtsbPrePayNo;
                    }
                }
            }
        }
        #endregion

        #region ActionForNew
        /// <summary>
        /// ActionForNew and ActionForEdit both reload with the current Keys. ReLoad itself branches
        /// on FormStatus and the pre-pay number.
        /// </summary>
        public void ActionForNew()
        {
            ReLoad(Keys);
        }

        #endregion

        #region ActionForEdit
        public void ActionForEdit()
        {
            ReLoad(Keys);
        }

        #endregion

        #region 讀取(ReLoad)
        /// <summary>
        /// Both callers pass Keys, which InitAllKeys has already made non-null. The branches differ
        /// in which pre-pay number they query with and in whether they stamp a new number and the
        /// current session user onto the rows.
        /// </summary>
        public void ReLoad(PrePay.Domain.tsbPrePay pKeys = null)
        {
            // New mode with no pre-pay number: loads the rows for the key with number 0, asks
            // getMaxPrePayNo for the number to use, and then fills the C-prefixed fields of each
            // row. These are the new number, BtsbMemo as the memo, the session unit and user as
            // mark, work and create user, and the current time as mark date.
            if (FormStatus == PageFormStatus.新增 && pKeys.CtsbPrePayNo == 0)
            {
                DataTable _changeData = new PrePayBase01().getData_PrePayModify01DTO(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, pKeys.CtsbPrePayNo);

                PrePayModify01DTO = shareFunction01.DataToEntity.ToList<PrePayModify01DTO>(_changeData);

                int _CtsbPrePayNo = new tsbPrePayTBase01().getMaxPrePayNo(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, pKeys.CtsbPrePayYear);

                // A result of 0 queues an alert but does not stop the loop, so the rows then carry
                // pre-pay number 0.
                if (_CtsbPrePayNo.Equals(0))
                {
                    JavaScriptExt.Alert("無法取得預撥號，請聯絡管理員");
                }


                foreach (PrePayModify01DTO item in PrePayModify01DTO)
                {
                    item.CtsbPrePayNo = _CtsbPrePayNo;
                    item.CtsbMemo = item.BtsbMemo;
                    item.CtsbMarkUnitNo = Session["default_UnitNo"].ToString();
                    item.CtsbMarkUserNo = Session["default_UserName"].ToString();
                    item.CtsbWorkUnitNo = Session["default_UnitNo"].ToString();
                    item.CtsbWorkUserNo = Session["default_UserName"].ToString();
                    item.CtsbCreateUser = Session["default_UserName"].ToString();
                    item.CtsbMarkDate = DateTime.Now;
                }
            }
            else if (FormStatus == PageFormStatus.新增 && pKeys.CtsbPrePayNo != 0)
            {
                // New mode with a number already set: the query deliberately passes 0 instead of
                // pKeys.CtsbPrePayNo, so the form starts from the same row set as a brand-new
                // pre-payment. The number is then fetched again and stamped exactly as in the
                // branch above.
                DataTable _changeData = new PrePayBase01().getData_PrePayModify01DTO(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, 0);

                PrePayModify01DTO = shareFunction01.DataToEntity.ToList<PrePayModify01DTO>(_changeData);

                int _CtsbPrePayNo = new tsbPrePayTBase01().getMaxPrePayNo(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, pKeys.CtsbPrePayYear);

                if (_CtsbPrePayNo.Equals(0))
                {
                    JavaScriptExt.Alert("無法取得預撥號，請聯絡管理員");
                }

                foreach (PrePayModify01DTO item in PrePayModify01DTO)
                {
                    item.CtsbPrePayNo = _CtsbPrePayNo;
                    item.CtsbMemo = item.BtsbMemo;
                    item.CtsbMarkUnitNo = Session["default_UnitNo"].ToString();
                    item.CtsbMarkUserNo = Session["default_UserName"].ToString();
                    item.CtsbWorkUnitNo = Session["default_UnitNo"].ToString();
                    item.CtsbWorkUserNo = Session["default_UserName"].ToString();
                    item.CtsbCreateUser = Session["default_UserName"].ToString();
                    item.CtsbMarkDate = DateTime.Now;
                }
            }

            else
            {
                // Edit, view and delete modes load the stored rows for the full key without
                // changing them.
                DataTable _changeData = new PrePayBase01().getData_PrePayModify01DTO(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, pKeys.CtsbPrePayNo);

                PrePayModify01DTO = shareFunction01.DataToEntity.ToList<PrePayModify01DTO>(_changeData);
            }

            //如果沒有相關資料
            if (PrePayModify01DTO == null | PrePayModify01DTO.Count == 0)
            {
                // An empty result writes the message straight into the response and ends it, so
                // the form is never bound with no rows.
                Response.Write("無相關資料，請確認是否已登打核定資料");
                Response.End();
            }

            //結轉判斷
            CarryOver = PrePayModify01DTO.FirstOrDefault().AIsTransfer == null ? "0" : PrePayModify01DTO.FirstOrDefault().AIsTransfer;


            // CarryOver is set just before binding because DataBind raises FormView1_DataBound,
            // and the code it calls (BindControlsData and OutlayFormat) reads CarryOver to choose
            // the code year.
            FormView1.DataSource = PrePayModify01DTO;
            FormView1.DataBind();
        }

        #endregion

        #region SetControlsEnable
        /// <summary>
        /// The enable flag goes to both the main FormView1 and the detail entry Panel2, so the
        /// detail inputs follow the same mode rule as the header.
        /// </summary>
        private void SetControlsEnable(bool isEnable)
        {
            FormView1.SetControlsEnable(isEnable);
            Panel2.SetControlsEnable(isEnable);
        }

        #endregion

        #region SetControlsVisible
        private void SetControlsVisible()
        {
            // In edit or new mode the work unit defaults to the session unit, but only on the
            // first request, so a user's change is kept on postback. The delete button is hidden
            // in these modes.
            if (FormStatus == PageFormStatus.修改 || FormStatus == PageFormStatus.新增)
            {
                if (!IsPostBack)
                    this.FormView1.SetControlValue("ddltsbWorkUnitNo", Session["default_UnitNo"].ToString());

                if (FormStatus == PageFormStatus.修改)
                {
                    lbltitle.Text = "預撥資料修改作業";
                }
                this.Panel1.SetControlVisible("btnDelete", false);
            }
            else
            {
                // View and delete modes hide the three detail buttons and the whole Panel2 detail
                // editor, so the detail list cannot change there.
                this.form1.SetControlVisible("btnAddApplyDtl", false);
                this.form1.SetControlVisible("btnModifyApplyDtl", false);
                this.form1.SetControlVisible("btnDeleteApplyDtl", false);
                Panel2.Visible = false;

                // sFormStatus1 "Delete" shows the delete button instead of save. Any other value
                // gives the read-only view and hides btnChoosePhrase through a client script.
                if (sFormStatus1 == "Delete")
                {
                    this.Panel1.SetControlVisible("btnDelete", true);
                    this.Panel1.SetControlVisible("btnSave", false);

                    lbltitle.Text = "預撥資料刪除作業";
                }
                else
                {
                    this.Panel1.SetControlVisible("btnDelete", false);
                    this.Panel1.SetControlVisible("btnSave", false);

                    lbltitle.Text = "預撥資料檢視作業";

                    WebScriptFun.Write(@"js:document.getElementById('btnChoosePhrase').style.display='none';");
                }
            }
        }

        #endregion

        #region FormView1_DataBound
        /// <summary>
        /// Raised by FormView1.DataBind in ReLoad. It fills the dropdowns first, then selects the
        /// plan code and work unit, because a value can only be selected once the list holds it.
        /// New mode takes the work unit from the session; other modes take it from the stored row.
        /// </summary>
        protected void FormView1_DataBound(object sender, EventArgs e)
        {
            if (PrePayModify01DTO.Count > 0)
            {
                BindControlsData(PrePayModify01DTO);

                if (FormStatus == PageFormStatus.新增)
                {
                    this.FormView1.SetControlValue("ddlCtsbWorkUnitNo", Session["default_UnitNo"].ToString());

                    this.FormView1.SetControlValue("ddlAtsbPlanCode", PrePayModify01DTO.FirstOrDefault().AtsbPlanCode);
                }
                else
                {
                    this.FormView1.SetControlValue("ddlAtsbPlanCode", PrePayModify01DTO.FirstOrDefault().AtsbPlanCode);
                    this.FormView1.SetControlValue("ddlCtsbWorkUnitNo", PrePayModify01DTO.FirstOrDefault().CtsbWorkUnitNo);
                }
            }
        }
        #endregion

        #region 繫結控制項資料(BindControlsData)
        /// <summary>
        /// Fills the header and detail-editor dropdowns for the chosen code year (see Render for
        /// the year rule). It also builds ddlApplyDtlData from the header rows and fills
        /// txtEtsbApplySeq for the selected entry.
        /// </summary>
        private void BindControlsData(List<PrePayModify01DTO> tmpLSData)
        {
            int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);

            if ((CarryOver ?? "0") == "1" | (CarryOver ?? "0") == "2")
            {
                if (tmpLSData.Count > 0)
                {
                    PrePayModify01DTO tmp = tmpLSData.FirstOrDefault();
                    if (tmp != null)
                    {
                        tmpSelectYear = tmp.DtsbOutlayYear;
                    }
                }
            }

            IEnumerable<codPlanCodeT.Domain.DTOs.codPlanCodeDTO> eplnPlanCodeDTOs = _codePlanCodeService.SelectAllData().Where(x => x.codCodeVer == tmpSelectYear);

            foreach (codPlanCodeT.Domain.DTOs.codPlanCodeDTO eplnPlanCodeDTO in eplnPlanCodeDTOs)
            {
                // Prefixes each plan name with its code, e.g. code "A01" and name "X" give "[A01]
                // X". CodeFormat removes the brackets again when it reads an item's text.
                eplnPlanCodeDTO.plnPlanName = "[" + eplnPlanCodeDTO.plnPlanCode + "] " + eplnPlanCodeDTO.plnPlanName;
            }

            SetDropDownValue("ddlAtsbPlanCode", "plnPlanName", "plnPlanCode", eplnPlanCodeDTOs);

            IEnumerable<codDepartNameT.Domain.DTOs.codDepartNameDTO> edptNameDTO = _codDepartNameService.SelectAllData();
            // The same department list feeds both the work-unit dropdown and the budget-department
            // dropdown.
            SetDropDownValue("ddlCtsbWorkUnitNo", "dptName", "dptCode", edptNameDTO);   //結報業務
            SetDropDownValue("ddlEcodDepartName", "dptName", "dptCode", edptNameDTO);   //預算科目

            // Each header row becomes one ddlApplyDtlData item with the decide sequence as value
            // and "seq outlay-code-and-name payee" as text. ListItem equality compares text and
            // value, so rows repeating both are added once.
            foreach(PrePayModify01DTO item in tmpLSData)
            {
                ListItem tmpAL = new ListItem();
                tmpAL.Text = item.DtsbDecideSeq + " " + OutlayFormat(item.DtsbOutlayCode) + " " + item.DtsbPayeeName;
                tmpAL.Value = item.DtsbDecideSeq.ToString();

                if (!ddlApplyDtlData.Items.Contains(tmpAL))
                    ddlApplyDtlData.Items.Add(tmpAL);
            }

            if (ddlApplyDtlData.Items.Count > 0)
            {
                txtEtsbApplySeq.Text = tmpLSData.Where(x => x.DtsbDecideSeq == StrFun.atoi(ddlApplyDtlData.SelectedValue)).FirstOrDefault().DtsbApplySeq.ToString();
            }

            // Budget origin and account kind lists are not filtered by year. The business list
            // below is filtered by the same code year as the plan codes.
            IEnumerable<codBgtOriginT.Domain.DTOs.codBgtOriginDTO> ecodBgtOriginDto = _codBgtOriginService.SelectAllData();
            SetDropDownValue("ddlEcodBgtOrigin", "orgName", "orgCode", ecodBgtOriginDto);

            IEnumerable<codAccKindNameT.Domain.DTOs.codAccKindNameDTO> ecodAccKindNameDto = _codAccKindNameService.SelectAllData();
            SetDropDownValue("ddlEcodAccKindName", "accKindName", "accKind", ecodAccKindNameDto);

            IEnumerable<codBizNameT.Domain.DTOs.codBizNameDTO> ecodBizNameDTOs = _IcodBizNameService.SelectAllData().Where(x => x.codCodeVer == tmpSelectYear);
            SetDropDownValue("ddlcodBiz", "BizName", "BizCode", ecodBizNameDTOs);
        }
        #endregion

        #region 設定下拉式選單繫結的資料(SetDropDown)
        /// <summary>
        /// SetDropDownValue               設定下拉式選單繫結的資料
        /// </summary>
        /// <param name="objName">           表格物件名稱</param>
        /// <param name="text">              文字欄位名稱</param>
        /// <param name="value">             值欄位名稱</param>
        /// <param name="dataSource">        資料來源</param>
        public void SetDropDownValue(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            // Looks in FormView1 first, then in the form, because some target dropdowns sit inside
            // the FormView template and others directly on the form. If neither lookup finds a
            // DropDownList, nothing is bound and no error is raised.
            var _dropdownlist = FormView1.FindControl(objName) as System.Web.UI.WebControls.DropDownList;
            if(_dropdownlist == null)
                _dropdownlist = form1.FindControl(objName) as System.Web.UI.WebControls.DropDownList;
            if (_dropdownlist != null)
            {
                _dropdownlist.DataSource = dataSource;
                _dropdownlist.DataValueField = value;
                _dropdownlist.DataTextField = text;
                _dropdownlist.DataBind();
            }
        }

        #endregion

        #region GridView_RowCreated【明細資料】(GridView1_RowCreated)
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Only data rows are changed: the first cell shows a 1-based row number, e.g. RowIndex
            // 2 shows "3". It runs on RowCreated, so the numbers are set whenever the rows are
            // built.
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    break;
                case DataControlRowType.Footer:
                    break;
                case DataControlRowType.DataRow:
                    TableCellCollection tc = e.Row.Cells;
                    tc[0].Text = (e.Row.RowIndex + 1).ToString();
                    break;
                case DataControlRowType.EmptyDataRow:
                    break;
            }
        }

        #endregion

        #region 按鈕事件...
        /// <summary>
        /// Saves the header and detail rows. Messages that must block the save go into
        /// CheckExchNoDataKeyMsg; any text there means trans.Complete is not called and the scope's
        /// enlisted work is rolled back when it is disposed. Budget messages block only when their
        /// SaveFlag setting is "0"; with "1" they are shown as warnings after a successful save.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            // Reads the FormView input values into a dictionary. The keys looked up below, such as
            // "CtsbMoney" and "BtsbMoney", must be present or the indexer throws.
            FormView1.GetControlsValue(tmpDIM);

            // Each setting is read with ToString(), so a missing key throws before any database
            // work. The flags are compared with "1" or "0" strings below.
            string CheckOverBudget = System.Configuration.ConfigurationManager.AppSettings["CheckOverBudget"].ToString();
            string OverBudgetSaveFlag = System.Configuration.ConfigurationManager.AppSettings["OverBudgetSaveFlag"].ToString();
            string CheckOverBudgetMonth = System.Configuration.ConfigurationManager.AppSettings["CheckOverBudgetMonth"].ToString();
            string OverBudgetMonthSaveFlag = System.Configuration.ConfigurationManager.AppSettings["OverBudgetMonthSaveFlag"].ToString();
            string SentVisaDataToAccSys = System.Configuration.ConfigurationManager.AppSettings["SentVisaDataToAccSys"].ToString();
            string UseTriggerCopy = System.Configuration.ConfigurationManager.AppSettings["UseTriggerCopy"].ToString();

            //需先取得資料庫內最大的支出編號
            int KCode = shareFunction01.fun07.getMaxacpPayNo(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbYear);

            // Maps a payee number to the pay number assigned to it in this save. Detail lines with
            // the same payee then share one tsbPayNoMapping, while a new payee takes the next
            // KCode.
            Dictionary<string, string> payitem = new Dictionary<string, string>();

            // Any text collected here blocks the commit and is shown to the user instead of the
            // success script.
            string CheckExchNoDataKeyMsg = "";
            // Set when both tsbProdVisaKind and isEtcPayment convert to 0, meaning pay type "0".
            // It gates the ChkAccExchNo call in the accounting sync.
            bool InsertOAFlag = false;

            //基本條件檢查
            if (ConverMoney(tmpDIM["CtsbMoney"].ToString()) > ConverMoney(tmpDIM["BtsbMoney"].ToString()))
            {
                // The header pre-pay amount may not exceed the decided amount. This check runs
                // before any transaction, so nothing is written when it fails.
                JavaScriptExt.Alert("預撥金額 不可以大於 核定金額");
            }
            else
            {
                //基本檢查過後，檢查是否有明細資料
                if (GridView1.Rows.Count == 0)
                {
                    // A save needs at least one detail row in GridView1; with none, nothing is
                    // written.
                    JavaScriptExt.Alert("請確認是否有明細資料");
                }
                else
                {
                    //檢查超過年度預算訊息
                    string ReturnMap1MessageYear = "";
                    //檢查超過年度付款訊息
                    string ReturnMap3MessageYear = "";
                    //檢查總表狀態
                    bool ReturnStatus = false;
                    //檢查訊息
                    string ReturnMessage = "";

                    //執行交易
                    using (TransactionScope trans = new TransactionScope())
                    {
                        // Exceptions from any step are caught below and shown as an error. The
                        // scope is then left without Complete, so its work is not committed.
                        try
                        {
                            if (FormStatus == PageFormStatus.新增)
                            {
                                // ReLoad ends the response when the header list is empty, so index
                                // 0 exists here. GetData prefers the row's stored C fields and
                                // falls back to form and session values.
                                tsbPrePayDTO _tsbPrePayDTO = GetData(PrePayModify01DTO[0]);
                                if (PrePayModify01DTO.Count > 0)
                                {
                                    // The conversion treats null or non-numeric flags as 0, so
                                    // only rows with neither flag set turn InsertOAFlag on.
                                    if (DBConver.ToInt(_tsbPrePayDTO.tsbProdVisaKind) + DBConver.ToInt(_tsbPrePayDTO.isEtcPayment) == 0)
                                    {
                                        InsertOAFlag = true;
                                    }

                                    tmpLS_tsbPrePayDTO = new List<tsbPrePayDTO>();

                                    tmpLS_tsbPrePayDTO.Add(_tsbPrePayDTO);

                                    //新增業務
                                    _ItsbPrePayService.NewData(tmpLS_tsbPrePayDTO);
                                }

                                // Each in-memory detail row (B fields) is copied into a
                                // tsbPrePayDtlDTO. The two lists get the same objects, so the
                                // mapping change below is visible through both.
                                tmpLS_tsbPrePayDtlDTO = new List<tsbPrePayDtlDTO>();
                                List<tsbPrePayDtlDTO> _tmpPrePayDtlDTO = new List<tsbPrePayDtlDTO>();
                                foreach (PrePayModify02DTO item in tmpLS_PrePayModify02DTO)
                                {
                                    tsbPrePayDtlDTO tmpdata = new tsbPrePayDtlDTO();

                                    tmpdata.tsbYear = item.BtsbYear;                     //年度
                                    tmpdata.tsbApplyNo = item.BtsbApplyNo;               //申請書編號
                                    tmpdata.tsbDecideNo = item.BtsbDecideNo;             //核定編號
                                    tmpdata.tsbPrePayYear = item.BtsbPrePayYear;                     //年度
                                    tmpdata.tsbPrePayNo = item.BtsbPrePayNo;             //申請書編號
                                    tmpdata.tsbApplySeq = item.BtsbApplySeq;             //申請書明細號
                                    tmpdata.tsbDecideSeq = item.BtsbDecideSeq;           //核定書明細號
                                    tmpdata.tsbPayeeNo = item.BtsbPayeeNo;               //支領對象之統一編號
                                    tmpdata.tsbPayeeName = item.BtsbPayeeName;           //支領對象
                                    tmpdata.tsbGroupNo = item.BtsbGroupNo;               //廠商統編
                                    tmpdata.FK_DetailNo = item.BFK_DetailNo;             //憑證流水號進項
                                    tmpdata.FK_VisaNo = item.BFK_VisaNo;                 //預算案號
                                    tmpdata.tsbOutlayYear = item.BtsbOutlayYear;         //用途別年度
                                    tmpdata.tsbOutlayCode = item.BtsbOutlayCode;         //用途別代碼
                                    tmpdata.tsbBgtSourceCode = item.BtsbBgtSourceCode;   //預算來源
                                    tmpdata.tsbAccKind = item.BtsbAccKind;               //帳務類別申請書設定值
                                    tmpdata.tsbBgtDepCode = item.BtsbBgtDepCode;         //預算科目
                                    tmpdata.tsbPlanCode = item.BtsbPlanCode;             //計畫編號
                                    tmpdata.tsbBizCode = item.BtsbBizCode;               //業務類別代碼
                                    tmpdata.tsbMoney = item.BtsbMoney;                   //預撥金額
                                    tmpdata.tsbtemp = item.Btsbtemp;                     //暫存碼
                                    #region 找到pay.No.mapping,將其餘的同統編的資料串聯起來
                                    // Pay number example with KCode 100 and payees A, B, A: A is
                                    // not in payitem, gets 100 and KCode becomes 101; B gets 101
                                    // and KCode becomes 102; the second A finds 100 in payitem and
                                    // KCode stays 102.
                                    tmpdata.tsbPayNoMapping = KCode;                   //pay.No.Mapping
                                    if(payitem.ContainsKey(tmpdata.tsbPayeeNo))
                                    {
                                        tmpdata.tsbPayNoMapping = DBConver.ToInt(payitem[tmpdata.tsbPayeeNo]);//pay.No.Mapping
                                    }
                                    else
                                    {
                                        payitem.Add(tmpdata.tsbPayeeNo, (tmpdata.tsbPayNoMapping ?? 0).ToString());//pay.No.Mapping
                                    }
                                    //將KCode+1
                                    if (tmpdata.tsbPayNoMapping == KCode)
                                    {
                                        // KCode advances only when the row took the current KCode,
                                        // so reused payee numbers do not leave gaps.
                                        KCode++;
                                    }
                                    #endregion
                                    tmpLS_tsbPrePayDtlDTO.Add(tmpdata);
                                    _tmpPrePayDtlDTO.Add(tmpdata);
                                }

                                //新增業務明細
                                _ItsbPrePayDtlService.NewData(tmpLS_tsbPrePayDtlDTO);

                                // With UseTriggerCopy "0" the code copies the new detail rows into
                                // the AP/APV tables itself and uses the NoTrigger outlay update.
                                // Any other value skips the copy and uses Update_OutlayCode.
                                if (UseTriggerCopy.Equals("0"))
                                {
                                    //處理insert
                                    AutoMapper.Mapper.CreateMap<tsbPrePayDtlDTO, shareFunction01.tsbPrePayDtlDTO>();
                                    // Maps to shareFunction01's own tsbPrePayDtlDTO type, which is
                                    // the parameter type of the fun08 helpers.
                                    List<shareFunction01.tsbPrePayDtlDTO> v_tsbPrePayDtl = AutoMapper.Mapper.Map<List<shareFunction01.tsbPrePayDtlDTO>>(tmpLS_tsbPrePayDtlDTO);
                                    foreach (shareFunction01.tsbPrePayDtlDTO ttsbPrePayDtlDTO in v_tsbPrePayDtl)
                                    {
                                        // Deleting the row with the same key before adding it
                                        // keeps a repeated save from leaving two copies.
                                        shareFunction01.fun08.Delete_AP_APV(ttsbPrePayDtlDTO.tsbYear, ttsbPrePayDtlDTO.tsbApplyNo, ttsbPrePayDtlDTO.tsbApplySeq, ttsbPrePayDtlDTO.tsbDecideNo,
                    ttsbPrePayDtlDTO.tsbDecideSeq, ttsbPrePayDtlDTO.tsbPrePayYear, ttsbPrePayDtlDTO.tsbPayNoMapping);
                                        shareFunction01.fun08.Add_AP_APV(ttsbPrePayDtlDTO);
                                    }
                                }
                                // Runs once per detail row with its outlay code and full
                                // apply/decide key.
                                foreach (tsbPrePayDtlDTO item in _tmpPrePayDtlDTO)
                                {
                                    if (UseTriggerCopy.Equals("0"))
                                    {
                                        shareFunction01.fun07.Update_OutlayCode_NoTrigger(item.tsbOutlayCode, item.tsbYear, item.tsbApplyNo, item.tsbApplySeq, item.tsbDecideNo, item.tsbDecideSeq);
                                    }
                                    else
                                    {
                                        shareFunction01.fun07.Update_OutlayCode(item.tsbOutlayCode, item.tsbYear, item.tsbApplyNo, item.tsbApplySeq, item.tsbDecideNo, item.tsbDecideSeq);
                                    }
                                }

                                // Runs after the detail rows are inserted, inside the same
                                // transaction. Chk_HavePreMoney returns a 可用餘額 column; a negative
                                // value means the line is over its limit and blocks the save. For
                                // example, -500 adds a message naming the decide sequence and 500.
                                foreach (tsbPrePayDtlDTO item in tmpLS_tsbPrePayDtlDTO)
                                {
                                    //檢查是否超過可預撥金額
                                    DataTable _ChkTable = new PrePayBase01().Chk_HavePreMoney(item.tsbYear, item.tsbApplyNo, item.tsbDecideNo, item.tsbPrePayYear, item.tsbApplySeq, item.tsbDecideSeq);

                                    // Only the first returned row is read; an empty table adds no
                                    // message.
                                    if (_ChkTable.Rows.Count > 0)
                                    {
                                        int Exceed = StrFun.atoi(_ChkTable.Rows[0]["可用餘額"]);
                                        if (Exceed < 0)
                                        {
                                            CheckExchNoDataKeyMsg += "核定明細號:" + item.tsbDecideSeq + "可用預撥餘額已超過" + Math.Abs(Exceed) + " 元" + Environment.NewLine;
                                        }
                                    }
                                }

                                //因為新增而產生預算圈用所以要先把圈用比較檢查做了
                                #region 預撥判斷==>檢查該資料是否上層還保有預撥號(因ptcDesicdedt會被刪除)
                                bool _Return1 = new tsbPrePayTBase01().ChekMaxPrePayNo(_tsbPrePayDTO.tsbYear, _tsbPrePayDTO.tsbApplyNo, _tsbPrePayDTO.tsbDecideNo,
                                   _tsbPrePayDTO.tsbPrePayYear, _tsbPrePayDTO.tsbPrePayNo);

                                // When ChekMaxPrePayNo returns false for the header's key, a
                                // duplicate message is added, which blocks the save.
                                if (!_Return1)
                                { CheckExchNoDataKeyMsg += "預撥重複，請重新操作" + Environment.NewLine; }
                                #endregion

                                // Sums detail amounts per group of year, plan, outlay code and
                                // year, account kind, budget department, business and budget
                                // source. Each group gets one FrieActCheckOverVisaBudget call
                                // instead of one call per line. Any reply other than empty or "OK"
                                // is kept in ReturnMap1MessageYear.
                                if (CheckOverBudget == "1")
                                {
                                    //超過科目預算檢查
                                    #region
                                    string Check1Budget = "";

                                    var tmpDataCheck = (from x in tmpLS_tsbPrePayDtlDTO
                                                        group x by new
                                                        {
                                                            x.tsbYear,
                                                            x.tsbPlanCode,
                                                            x.tsbOutlayCode,
                                                            x.tsbOutlayYear,
                                                            x.tsbAccKind,
                                                            x.tsbBgtDepCode,
                                                            x.tsbBizCode,
                                                            x.tsbBgtSourceCode
                                                        } into g
                                                        select new
                                                        {
                                                            tsbYear = g.Key.tsbYear,
                                                            tsbPlanCode = g.Key.tsbPlanCode,
                                                            tsbOutlayCode = g.Key.tsbOutlayCode,
                                                            tsbMoney = g.Sum(s => s.tsbMoney),
                                                            tsbOutlayYear = g.Key.tsbOutlayYear,
                                                            tsbAccKind = g.Key.tsbAccKind,
                                                            tsbBgtDepCode = g.Key.tsbBgtDepCode,
                                                            tsbBizCode = g.Key.tsbBizCode,
                                                            tsbBgtSourceCode = g.Key.tsbBgtSourceCode
                                                        });

                                    // Adding 1911 turns the session's ROC year into an AD year,
                                    // the reverse of ConverDate_ADtoROC. A year before the current
                                    // one is checked at month 12; e.g. session year 111 gives
                                    // 2022, and during 2023 DataMonth becomes 12.
                                    Int32 DataMonth = DateTime.Now.Month;
                                    if ((DBConver.ToInt(Session["default_Year"]) + 1911) < DateTime.Now.Year)
                                        DataMonth = 12;

                                    foreach (var item in tmpDataCheck)
                                    {
                                        //連線DataSetACAP取payment四種類別
                                        //asset is null
                                        Check1Budget = DB.LSBAct.DAT.CheckBudget.FrieActCheckOverVisaBudget(null, null, 0, DataMonth, item.tsbYear, null, item.tsbPlanCode,
                                            DBConver.ToInt(item.tsbOutlayYear), item.tsbOutlayCode, item.tsbBizCode, item.tsbBgtSourceCode, item.tsbAccKind, item.tsbBgtDepCode,
                                            null, 0, false,
                                            true, null, null, null, 0, null);

                                        if ((Check1Budget ?? "") != "" && Check1Budget != "OK")
                                            ReturnMap1MessageYear += Check1Budget + Environment.NewLine;
                                    }
                                    #endregion
                                }

                                // Same grouping as the budget check, but the projected outlay code
                                // keeps only its first two characters. For example, groups for
                                // "2103" and "2104" stay separate but both call
                                // FrieActCheckOverPayBudget with "21". Replies go to
                                // ReturnMap3MessageYear.
                                if (CheckOverBudgetMonth == "1")
                                {
                                    //檢查超過科目付款
                                    #region
                                    string Check3Budget = "";

                                    var tmpDataCheck = (from x in tmpLS_tsbPrePayDtlDTO
                                                        group x by new
                                                        {
                                                            x.tsbYear,
                                                            x.tsbPlanCode,
                                                            x.tsbOutlayCode,
                                                            x.tsbOutlayYear,
                                                            x.tsbAccKind,
                                                            x.tsbBgtDepCode,
                                                            x.tsbBizCode,
                                                            x.tsbBgtSourceCode
                                                        } into g
                                                        select new
                                                        {
                                                            tsbYear = g.Key.tsbYear,
                                                            tsbPlanCode = g.Key.tsbPlanCode,
                                                            tsbOutlayCode = g.Key.tsbOutlayCode.Substring(0, 2),
                                                            tsbMoney = g.Sum(s => s.tsbMoney),
                                                            tsbOutlayYear = g.Key.tsbOutlayYear,
                                                            tsbAccKind = g.Key.tsbAccKind,
                                                            tsbBgtDepCode = g.Key.tsbBgtDepCode,
                                                            tsbBizCode = g.Key.tsbBizCode,
                                                            tsbBgtSourceCode = g.Key.tsbBgtSourceCode
                                                        });

                                    Int32 DataMonth = DateTime.Now.Month;
                                    if ((DBConver.ToInt(Session["default_Year"]) + 1911) < DateTime.Now.Year)
                                        DataMonth = 12;

                                    foreach (var item in tmpDataCheck)
                                    {
                                        //連線DataSetACAP取payment四種類別
                                        Check3Budget = DB.LSBAct.DAT.CheckBudget.FrieActCheckOverPayBudget(null, null, 0, DataMonth, item.tsbYear, null, item.tsbPlanCode,
                                            DBConver.ToInt(item.tsbOutlayYear), item.tsbOutlayCode, item.tsbBizCode, item.tsbBgtSourceCode, item.tsbAccKind, item.tsbBgtDepCode,
                                            null, 0, false, true, null, null, null, 0, null, true, null);

                                        if ((Check3Budget ?? "") != "" && Check3Budget != "OK")
                                            ReturnMap3MessageYear += Check3Budget + Environment.NewLine;
                                    }
                                    #endregion
                                }

                                // Sends each detail line to the accounting tables. The old
                                // accounting visa data for the line is deleted, and when
                                // InsertOAFlag is set ChkAccExchNo is called. CheckConnection
                                // prepares cmd, tran and conn by reference and reports through
                                // Action_Finish whether this code should commit tran.
                                if (SentVisaDataToAccSys == "1")
                                {
                                    #region
                                    //如果為廠商件，連送至會計審核人員apVisa件
                                    //txt.Visa_Doc_CP(VDC)
                                    //txt.Visa_Doc(VD)
                                    //txt.Visa_List_CP(VLC)
                                    //txt.Visa_List(VL)
                                    //txt.Visa_SignList(VSL)
                                    //txt.Visa_SignData(VSD)

                                    //取得12資料表
                                    SqlConnection conn = null;
                                    SqlCommand cmd = null;
                                    SqlTransaction tran = null;
                                    try
                                    {
                                        #region
                                        foreach (tsbPrePayDtlDTO tmpInfo in tmpLS_tsbPrePayDtlDTO)
                                        {
                                            bool Action_Finish = MyDBTools.DBSQLTool.CheckConnection(ref cmd, ref tran, ref conn);

                                            // Finds the in-memory row with the same seven key
                                            // fields to read CacmNo1. The lookup expects a match;
                                            // a null result would throw on the next line.
                                            PrePayModify02DTO _PrePayModify02DTO = tmpLS_PrePayModify02DTO.Where(x => x.BtsbYear == tmpInfo.tsbYear & x.BtsbApplyNo == tmpInfo.tsbApplyNo & x.BtsbDecideNo == tmpInfo.tsbDecideNo
                                                            & x.BtsbPrePayYear == tmpInfo.tsbPrePayYear & x.BtsbPrePayNo == tmpInfo.tsbPrePayNo & x.BtsbApplySeq == tmpInfo.tsbApplySeq & x.BtsbDecideSeq == tmpInfo.tsbDecideSeq).FirstOrDefault();

                                            // CacmNo1 is the search key; when it is null, the
                                            // decide sequence is used instead in both accounting
                                            // calls.
                                            int? _SearchKey = _PrePayModify02DTO.CacmNo1;

                                            // Both values stay 1 when CacmNo1 equals the decide
                                            // sequence. Otherwise both become the decide sequence;
                                            // e.g. CacmNo1 null (converted to 0) and sequence 5
                                            // give 5, while CacmNo1 5 and sequence 5 keep 1.
                                            int _ArgNo1 = 1;
                                            int _ArgNo2 = 1;
                                            //為避免SrgNo &ArgNo1 &ArgNo2 為Null引起錯誤
                                            if (!(DBConver.ToInt(_PrePayModify02DTO.CacmNo1) == _PrePayModify02DTO.BtsbDecideSeq))
                                            {
                                                _ArgNo1 = _PrePayModify02DTO.BtsbDecideSeq;
                                                _ArgNo2 = _PrePayModify02DTO.BtsbDecideSeq;
                                            }

                                            DB.ActToOldAcc.BIZ.PayVisaToAccData.DeleteAccVisaData(tmpInfo.tsbYear, tmpInfo.tsbApplyNo, _SearchKey ?? tmpInfo.tsbDecideSeq, tmpInfo.tsbDecideSeq, tmpInfo.tsbYear
                                                    , DBConver.ToInt(tmpInfo.tsbPayNoMapping), DBConver.ToInt(tmpInfo.tsbPayNoMapping), 0, ref cmd, ref conn, ref tran);

                                            if (InsertOAFlag)
                                            {
                                                //檢查傳票
                                                int Action_Type = 0;
                                                DB.ActToOldAcc.BIZ.PayVisaToAccData.ChkAccExchNo(tmpInfo.tsbYear, tmpInfo.tsbApplyNo, tmpInfo.tsbApplySeq, _SearchKey ?? tmpInfo.tsbDecideSeq, _ArgNo1, tmpInfo.tsbDecideSeq
                                                    , 1, tmpInfo.tsbPrePayYear, DBConver.ToInt(tmpInfo.tsbPayNoMapping), _ArgNo2, DBConver.ToInt(tmpInfo.tsbPayNoMapping), 0, "0", "1", ref cmd, ref conn, ref tran, ref Action_Type);
                                            }

                                            if (Action_Finish)
                                            {
                                                tran.Commit();
                                            }
                                        }
                                        #endregion
                                    }
                                    catch (Exception ex)
                                    {
                                        // An accounting failure is added to the blocking message
                                        // rather than rethrown, so the outer scope is not
                                        // completed and the user sees the text.
                                        CheckExchNoDataKeyMsg += ex.Message + Environment.NewLine;
                                    }
                                    finally
                                    {
                                        // Disposes whatever CheckConnection created, whether the
                                        // loop finished or failed part way.
                                        if (conn != null) conn.Dispose();
                                        if (cmd != null) cmd.Dispose();
                                        if (tran != null) tran.Dispose();
                                    }
                                    #endregion
                                }
                            }
                            else if (FormStatus == PageFormStatus.修改)
                            {
                                #region
                                // Edit mode rewrites the header with EditData, using the key
                                // fields of the DTO GetData built. The same InsertOAFlag rule as
                                // in new mode applies.
                                if (PrePayModify01DTO.Count > 0)
                                {
                                    var _tsbPrePayDTO = GetData(PrePayModify01DTO[0]);

                                    if (DBConver.ToInt(_tsbPrePayDTO.tsbProdVisaKind) + DBConver.ToInt(_tsbPrePayDTO.isEtcPayment) == 0)
                                    {
                                        InsertOAFlag = true;
                                    }

                                    tmpLS_tsbPrePayDTO = new List<tsbPrePayDTO>();

                                    tmpLS_tsbPrePayDTO.Add(_tsbPrePayDTO);

                                    //修改業務
                                    _ItsbPrePayService.EditData(tmpLS_tsbPrePayDTO, _tsbPrePayDTO.tsbApplyNo, _tsbPrePayDTO.tsbYear,
                                        _tsbPrePayDTO.tsbDecideNo, _tsbPrePayDTO.tsbPrePayNo, _tsbPrePayDTO.tsbPrePayYear);
                                }
                                #region 1.模式設定
                                //ReSaveByacmNo1Change==>當原始指定的支付書為空值,但在審核過程中指定了支付書,這時候會有兩個where條件的方式
                                string ReSaveByacmNo1Change = MyClassLibrary.GetMenuMnuMode.GetMenuModeKeyVal("ReSaveByacmNo1Change");//ReSaveByacmNo1Change
                                // With the menu key ReSaveByacmNo1Change set to "1", lines that
                                // already have a pay number (greater than 0) have their acvPayvisa
                                // rows deleted first, in decide-sequence order, before the details
                                // are rebuilt.
                                if (ReSaveByacmNo1Change.ToLower().Equals("1"))
                                {
                                    foreach (var item in tmpLS_PrePayModify02DTO.OrderBy(n => n.BtsbDecideSeq))
                                    {
                                        if (DBConver.ToInt(item.BtsbPayNoMapping) > 0)//先檢查是否有acpPayVisa資料否則進下一個動作
                                        {
                                            shareFunction01.fun07.Delete_acvPayvisa(item.BtsbYear, item.BtsbApplyNo, item.BtsbPrePayYear, DBConver.ToInt(item.BtsbPayNoMapping),
                                                item.BtsbApplySeq, item.BtsbDecideSeq, 1, item.BtsbDecideSeq, 1, 1);
                                        }
                                    }
                                }


                                #endregion

                                #region 2.更新動作
                                // Collects the SQL text that getExtra_UpdateData returns for each
                                // rebuilt line. It is run later through SelectQueryData, once the
                                // detail rows have been written back.
                                string sChkerrMsg = "";
                                tmpLS_tsbPrePayDtlDTO2 = new List<tsbPrePayDtlDTO>();
                                // Sorting by pay number in descending order puts lines with an
                                // existing number first and lines with null last. Existing numbers
                                // are therefore entered in payitem before new lines of the same
                                // payee look them up.
                                foreach (var item in tmpLS_PrePayModify02DTO.OrderByDescending(x => x.BtsbPayNoMapping))
                                {
                                    //明細資料更新
                                    tmpLS_tsbPrePayDtlDTO = new List<tsbPrePayDtlDTO>();
                                    tsbPrePayDtlDTO tmpdata = new tsbPrePayDtlDTO();

                                    tmpdata.tsbYear = item.BtsbYear;                     //年度
                                    tmpdata.tsbApplyNo = item.BtsbApplyNo;               //申請書編號
                                    tmpdata.tsbDecideNo = item.BtsbDecideNo;             //核定編號
                                    tmpdata.tsbPrePayYear = item.BtsbPrePayYear;                     //年度
                                    tmpdata.tsbPrePayNo = item.BtsbPrePayNo;             //申請書編號
                                    tmpdata.tsbApplySeq = item.BtsbApplySeq;             //申請書明細號
                                    tmpdata.tsbDecideSeq = item.BtsbDecideSeq;           //核定書明細號
                                    tmpdata.tsbPayeeNo = item.BtsbPayeeNo;               //支領對象之統一編號
                                    tmpdata.tsbPayeeName = item.BtsbPayeeName;           //支領對象
                                    tmpdata.tsbGroupNo = item.BtsbGroupNo;               //廠商統編
                                    tmpdata.FK_DetailNo = item.BFK_DetailNo;             //憑證流水號進項
                                    tmpdata.FK_VisaNo = item.BFK_VisaNo;                 //預算案號
                                    tmpdata.tsbOutlayYear = item.BtsbOutlayYear;         //用途別年度
                                    tmpdata.tsbOutlayCode = item.BtsbOutlayCode;         //用途別代碼
                                    tmpdata.tsbBgtSourceCode = item.BtsbBgtSourceCode;   //預算來源
                                    tmpdata.tsbAccKind = item.BtsbAccKind;               //帳務類別申請書設定值
                                    tmpdata.tsbBgtDepCode = item.BtsbBgtDepCode;         //預算科目
                                    tmpdata.tsbPlanCode = item.BtsbPlanCode;             //計畫編號
                                    tmpdata.tsbBizCode = item.BtsbBizCode;               //業務類別代碼
                                    tmpdata.tsbMoney = item.BtsbMoney;                   //預撥金額
                                    tmpdata.tsbtemp = item.Btsbtemp;                     //暫存碼
                                    // The stored pay number is copied first. The block below keeps
                                    // it, replaces it with a payee's earlier number, or assigns a
                                    // new one.
                                    tmpdata.tsbPayNoMapping = item.BtsbPayNoMapping;
                                    #region 找到pay.No.mapping,將其餘的同統編的資料串聯起來
                                    // A line with no pay number (null or 0) gets one by the same
                                    // rule as in new mode. It shares the number of a payee already
                                    // seen in this save, or takes KCode and advances it.
                                    if (DBConver.ToInt(item.BtsbPayNoMapping) == 0)
                                    {
                                        tmpdata.tsbPayNoMapping = KCode;                     //pay.No.Mapping
                                        if (payitem.ContainsKey(tmpdata.tsbPayeeNo))
                                            tmpdata.tsbPayNoMapping = DBConver.ToInt(payitem[tmpdata.tsbPayeeNo]);//pay.No.Mapping
                                        else
                                            payitem.Add(tmpdata.tsbPayeeNo, (tmpdata.tsbPayNoMapping ?? 0).ToString());//pay.No.Mapping
                                        //將KCode+1
                                        if (tmpdata.tsbPayNoMapping == KCode)
                                        {
                                            KCode++;
                                        }
                                    }
                                    else
                                    {
                                        //處理使用者手動編輯的狀況
                                        if (payitem.ContainsKey(tmpdata.tsbPayeeNo))
                                        {
                                            // A payee seen earlier in this loop overrides a stored
                                            // pay number, so all lines of one payee end up under
                                            // the first number met in the descending order.
                                            tmpdata.tsbPayNoMapping = DBConver.ToInt(payitem[tmpdata.tsbPayeeNo]);//pay.No.Mapping
                                        }
                                        else
                                        {
                                            // A payee not yet seen keeps its own number. It is
                                            // entered in payitem only when no other payee already
                                            // holds that number; e.g. if payee A holds 100 and
                                            // payee B also carries 100, B keeps 100 but is not
                                            // added.
                                            tmpdata.tsbPayNoMapping = item.BtsbPayNoMapping;  //如果找不到，就使用目前的
                                            if (!payitem.ContainsValue(tmpdata.tsbPayNoMapping.ToString()))
                                            {
                                                payitem.Add(tmpdata.tsbPayeeNo, tmpdata.tsbPayNoMapping.ToString());//pay.No.Mapping
                                            }
                                        }
                                    }
                                    #endregion

                                    // Unless the menu key NoChkExchNoFlag is "1", each line is
                                    // checked for an issued voucher. Any returned voucher number
                                    // blocks the save, because changing a line after its voucher
                                    // would unbalance the accounts.
                                    string NoChkExchNoFlag = MyClassLibrary.GetMenuMnuMode.GetMenuModeKeyVal("NoChkExchNoFlag");
                                    if (!NoChkExchNoFlag.ToLower().Equals("1"))
                                    {
                                        //檢查是否有開票為了避免異動後產生帳不平===>增加檢查OR記錄必要欄位
                                        string ExchNoMsg = shareFunction01.fun07.ckeckacvExchNo(tmpdata.tsbYear, tmpdata.tsbApplyNo, tmpdata.tsbPrePayYear,
    DBConver.ToInt(tmpdata.tsbPayNoMapping), tmpdata.tsbApplySeq, tmpdata.tsbDecideSeq, item.CacmNo1);
                                        if (!ExchNoMsg.Equals(""))
                                            CheckExchNoDataKeyMsg += "已開立傳票，禁止儲存報支資料，傳票號碼為" + ExchNoMsg + Environment.NewLine;
                                    }
                                    // The buffer was recreated at the top of this iteration, so it
                                    // holds only this line. tmpLS_tsbPrePayDtlDTO2 keeps every
                                    // line for the later steps.
                                    tmpLS_tsbPrePayDtlDTO.Add(tmpdata);
                                    tmpLS_tsbPrePayDtlDTO2.Add(tmpdata);

                                    //隨後修改相關報支編號的exchangeNo
                                    Dictionary<string, object> hashtable = new Dictionary<string, object>();

                                    // The seven key fields name the line for getExtra_UpdateData,
                                    // which receives them with a one-row table built from the
                                    // buffer.
                                    hashtable.Add("tsbYear", tmpdata.tsbYear);
                                    hashtable.Add("tsbApplyNo", tmpdata.tsbApplyNo);
                                    hashtable.Add("tsbApplySeq", tmpdata.tsbApplySeq);
                                    hashtable.Add("tsbDecideNo", tmpdata.tsbDecideNo);
                                    hashtable.Add("tsbDecideSeq", tmpdata.tsbDecideSeq);
                                    hashtable.Add("tsbPrePayYear", tmpdata.tsbPrePayYear);
                                    hashtable.Add("tsbPrePayNo", tmpdata.tsbPrePayNo);

                                    DataTable dt = shareFunction01.DataToEntity.LinqQueryToDataTable<tsbPrePayDtlDTO>(tmpLS_tsbPrePayDtlDTO);
                                    sChkerrMsg += shareFunction01.fun06.getExtra_UpdateData("tsbPrePayDtl", hashtable, dt);
                                }

                                //呼叫刪除動作(要先刪除然後再把資料update回去)
                                if (UseTriggerCopy.Equals("0"))
                                {
                                    // Deletes every detail row under the Keys header, not under
                                    // each line's own key. The loop below writes the rebuilt lines
                                    // back, so lines removed in the grid stay deleted.
                                    new tsbPrePayDtlTBase01().Del_tsbPrePayDtl_NoTrigger(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayYear, Keys.CtsbPrePayNo);
                                }
                                else
                                {
                                    new tsbPrePayDtlTBase01().Del_tsbPrePayDtl(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayYear, Keys.CtsbPrePayNo);
                                }

                                tmpLS_tsbPrePayDtlDTO = new List<tsbPrePayDtlDTO>();
                                // One line at a time goes through EditData in a cleared
                                // one-element list. Then the AP/APV copy and the outlay code
                                // update run for that line under the same UseTriggerCopy rule as
                                // in new mode.
                                foreach (var item in tmpLS_tsbPrePayDtlDTO2)
                                {
                                    tmpLS_tsbPrePayDtlDTO.Clear();
                                    tmpLS_tsbPrePayDtlDTO.Add(item);
                                    _ItsbPrePayDtlService.EditData(tmpLS_tsbPrePayDtlDTO, item.tsbYear, item.tsbPrePayYear, item.tsbApplyNo, item.tsbApplySeq, item.tsbDecideSeq, item.tsbPrePayNo, item.tsbDecideNo);

                                    if (UseTriggerCopy.Equals("0"))
                                    {
                                        //處理update
                                        AutoMapper.Mapper.CreateMap<tsbPrePayDtlDTO, shareFunction01.tsbPrePayDtlDTO>();
                                        List<shareFunction01.tsbPrePayDtlDTO> v_tsbPrePayDtl = AutoMapper.Mapper.Map<List<shareFunction01.tsbPrePayDtlDTO>>(tmpLS_tsbPrePayDtlDTO);
                                        foreach (shareFunction01.tsbPrePayDtlDTO ttsbPrePayDtlDTO in v_tsbPrePayDtl)
                                        {
                                            shareFunction01.fun08.Delete_AP_APV(ttsbPrePayDtlDTO.tsbYear, ttsbPrePayDtlDTO.tsbApplyNo, ttsbPrePayDtlDTO.tsbApplySeq, ttsbPrePayDtlDTO.tsbDecideNo,
                    ttsbPrePayDtlDTO.tsbDecideSeq, ttsbPrePayDtlDTO.tsbPrePayYear, ttsbPrePayDtlDTO.tsbPayNoMapping);
                                            shareFunction01.fun08.Add_AP_APV(ttsbPrePayDtlDTO);
                                        }
                                    }

                                    if (UseTriggerCopy.Equals("0"))
                                    {
                                        shareFunction01.fun07.Update_OutlayCode_NoTrigger(item.tsbOutlayCode, item.tsbYear, item.tsbApplyNo, item.tsbApplySeq, item.tsbDecideNo, item.tsbDecideSeq);
                                    }
                                    else
                                    {
                                        shareFunction01.fun07.Update_OutlayCode(item.tsbOutlayCode, item.tsbYear, item.tsbApplyNo, item.tsbApplySeq, item.tsbDecideNo, item.tsbDecideSeq);
                                    }
                                }
                                #endregion

                                #region 3.更新預算圈用並檢查
                                if (sChkerrMsg.Length > 0)
                                {
                                    // The collected SQL runs only after the details are written
                                    // back, so it works on the rebuilt rows.
                                    DataBaseExt.SelectQueryData(sChkerrMsg, new SqlParameter[0]);
                                }

                                #region 檢查是否超過可預撥金額
                                // The balance check reads keys from the in-memory B rows rather
                                // than the rebuilt list. Both carry the same keys, so the same
                                // lines are checked and a negative 可用餘額 blocks the save.
                                foreach(PrePayModify02DTO item in tmpLS_PrePayModify02DTO)
                                {
                                    //檢查是否超過可預撥金額
                                    DataTable _ChkTable = new PrePayBase01().Chk_HavePreMoney(item.BtsbYear, item.BtsbApplyNo, item.BtsbDecideNo, item.BtsbPrePayYear, item.BtsbApplySeq, item.BtsbDecideSeq);

                                    if (_ChkTable.Rows.Count > 0)
                                    {
                                        int Exceed = StrFun.atoi(_ChkTable.Rows[0]["可用餘額"]);
                                        if (Exceed < 0)
                                        {
                                            CheckExchNoDataKeyMsg += "核定明細號:" + item.BtsbDecideSeq + "可用預撥餘額已超過" + Math.Abs(Exceed) + " 元" + Environment.NewLine;
                                        }
                                    }
                                }
                                #endregion

                                // Budget and payment checks repeat the new-mode grouping on the
                                // rebuilt edit rows. The payment check again truncates the outlay
                                // code to its first two characters.
                                if (CheckOverBudget == "1")
                                {
                                    #region
                                    //超過科目預算檢查
                                    string Check1Budget = "";

                                    var tmpDataCheck = (from x in tmpLS_tsbPrePayDtlDTO2
                                                        group x by new
                                                        {
                                                            x.tsbYear,
                                                            x.tsbPlanCode,
                                                            x.tsbOutlayCode,
                                                            x.tsbOutlayYear,
                                                            x.tsbAccKind,
                                                            x.tsbBgtDepCode,
                                                            x.tsbBizCode,
                                                            x.tsbBgtSourceCode
                                                        } into g
                                                        select new
                                                        {
                                                            tsbYear = g.Key.tsbYear,
                                                            tsbPlanCode = g.Key.tsbPlanCode,
                                                            tsbOutlayCode = g.Key.tsbOutlayCode,
                                                            tsbMoney = g.Sum(s => s.tsbMoney),
                                                            tsbOutlayYear = g.Key.tsbOutlayYear,
                                                            tsbAccKind = g.Key.tsbAccKind,
                                                            tsbBgtDepCode = g.Key.tsbBgtDepCode,
                                                            tsbBizCode = g.Key.tsbBizCode,
                                                            tsbBgtSourceCode = g.Key.tsbBgtSourceCode
                                                        });

                                    Int32 DataMonth = DateTime.Now.Month;
                                    if ((DBConver.ToInt(Session["default_Year"]) + 1911) < DateTime.Now.Year)
                                        DataMonth = 12;

                                    foreach (var item in tmpDataCheck)
                                    {
                                        //連線DataSetACAP取payment四種類別
                                        //asset is null
                                        Check1Budget = DB.LSBAct.DAT.CheckBudget.FrieActCheckOverVisaBudget(null, null, 0, DataMonth, item.tsbYear, null, item.tsbPlanCode,
                                            DBConver.ToInt(item.tsbOutlayYear), item.tsbOutlayCode, item.tsbBizCode, item.tsbBgtSourceCode, item.tsbAccKind, item.tsbBgtDepCode,
                                            null, 0, false,
                                            true, null, null, null, 0, null);

                                        if ((Check1Budget ?? "") != "" && Check1Budget != "OK")
                                            ReturnMap1MessageYear += Check1Budget + Environment.NewLine;
                                    }
                                    #endregion
                                }

                                if (CheckOverBudgetMonth == "1")
                                {
                                    #region
                                    //檢查超過科目付款
                                    string Check3Budget = "";

                                    var tmpDataCheck = (from x in tmpLS_tsbPrePayDtlDTO2
                                                        group x by new
                                                        {
                                                            x.tsbYear,
                                                            x.tsbPlanCode,
                                                            x.tsbOutlayCode,
                                                            x.tsbOutlayYear,
                                                            x.tsbAccKind,
                                                            x.tsbBgtDepCode,
                                                            x.tsbBizCode,
                                                            x.tsbBgtSourceCode
                                                        } into g
                                                        select new
                                                        {
                                                            tsbYear = g.Key.tsbYear,
                                                            tsbPlanCode = g.Key.tsbPlanCode,
                                                            tsbOutlayCode = g.Key.tsbOutlayCode.Substring(0, 2),
                                                            tsbMoney = g.Sum(s => s.tsbMoney),
                                                            tsbOutlayYear = g.Key.tsbOutlayYear,
                                                            tsbAccKind = g.Key.tsbAccKind,
                                                            tsbBgtDepCode = g.Key.tsbBgtDepCode,
                                                            tsbBizCode = g.Key.tsbBizCode,
                                                            tsbBgtSourceCode = g.Key.tsbBgtSourceCode
                                                        });

                                    Int32 DataMonth = DateTime.Now.Month;
                                    if ((DBConver.ToInt(Session["default_Year"]) + 1911) < DateTime.Now.Year)
                                        DataMonth = 12;

                                    foreach (var item in tmpDataCheck)
                                    {
                                        //連線DataSetACAP取payment四種類別
                                        Check3Budget = DB.LSBAct.DAT.CheckBudget.FrieActCheckOverPayBudget(null, null, 0, DataMonth, item.tsbYear, null, item.tsbPlanCode,
                                            DBConver.ToInt(item.tsbOutlayYear), item.tsbOutlayCode, item.tsbBizCode, item.tsbBgtSourceCode, item.tsbAccKind, item.tsbBgtDepCode,
                                            null, 0, false, true, null, null, null, 0, null, true, null);

                                        if ((Check3Budget ?? "") != "" && Check3Budget != "OK")
                                            ReturnMap3MessageYear += Check3Budget + Environment.NewLine;
                                    }
                                    #endregion
                                }

                                #endregion

                                #region 4. 批次覆蓋正式檔資料 (其實做了多餘的動作,目的是要把12資料表跑一遍)
                                //專門針對報支,將12資料表送回舊系統
                                //acpReceiptPayM(R1),acpReceiptM(R3),acpReceiptD(R4),
                                //acpPayDtl(R5),acpPayMain(R6),acpPayAplInfo(R7),acpPayAttDatabypayNo(R8),acpPayAttDatabyKeyPayNo(R9),acpPayAttDatabyRequisitionPayNo(RA),acpPayAttDatabyShipPayNo(RB),acpPayAttDatabyOpenPayNo(RC),acpPayAttDatabyCachePayNo(RD)

                                //本功能最大可修改條件:修改了核定書明細號及報支編號
                                if (SentVisaDataToAccSys == "1")
                                {
                                    #region
                                    //先將目前的資料刪除
                                    SqlConnection conn = null;
                                    // Same accounting sync as in new mode, but over the rebuilt
                                    // edit rows. Their pay numbers may differ from the stored ones
                                    // after the regrouping above.
                                    SqlCommand cmd = null;
                                    SqlTransaction tran = null;
                                    try
                                    {
                                        #region
                                        foreach (tsbPrePayDtlDTO tmpInfo in tmpLS_tsbPrePayDtlDTO2)
                                        {
                                            bool Action_Finish = MyDBTools.DBSQLTool.CheckConnection(ref cmd, ref tran, ref conn);

                                            PrePayModify02DTO _PrePayModify02DTO = tmpLS_PrePayModify02DTO.Where(x => x.BtsbYear == tmpInfo.tsbYear & x.BtsbApplyNo == tmpInfo.tsbApplyNo & x.BtsbDecideNo == tmpInfo.tsbDecideNo
                                                            & x.BtsbPrePayYear == tmpInfo.tsbPrePayYear & x.BtsbPrePayNo == tmpInfo.tsbPrePayNo & x.BtsbApplySeq == tmpInfo.tsbApplySeq & x.BtsbDecideSeq == tmpInfo.tsbDecideSeq).FirstOrDefault();

                                            int? _SearchKey = _PrePayModify02DTO.CacmNo1;

                                            int _ArgNo1 = 1;
                                            int _ArgNo2 = 1;
                                            //為避免SrgNo &ArgNo1 &ArgNo2 為Null引起錯誤
                                            if (!(DBConver.ToInt(_PrePayModify02DTO.CacmNo1) == _PrePayModify02DTO.BtsbDecideSeq))
                                            {
                                                _ArgNo1 = _PrePayModify02DTO.BtsbDecideSeq;
                                                _ArgNo2 = _PrePayModify02DTO.BtsbDecideSeq;
                                            }

                                            DB.ActToOldAcc.BIZ.PayVisaToAccData.DeleteAccVisaData(tmpInfo.tsbYear, tmpInfo.tsbApplyNo, _SearchKey ?? tmpInfo.tsbDecideSeq, tmpInfo.tsbDecideSeq, tmpInfo.tsbYear
                                                    , DBConver.ToInt(tmpInfo.tsbPayNoMapping), DBConver.ToInt(tmpInfo.tsbPayNoMapping), 0, ref cmd, ref conn, ref tran);

                                            if (InsertOAFlag)
                                            {
                                                //檢查傳票
                                                int Action_Type = 0;
                                                DB.ActToOldAcc.BIZ.PayVisaToAccData.ChkAccExchNo(tmpInfo.tsbYear, tmpInfo.tsbApplyNo, tmpInfo.tsbApplySeq, _SearchKey ?? tmpInfo.tsbDecideSeq, _ArgNo1, tmpInfo.tsbDecideSeq
                                                    , 1, tmpInfo.tsbPrePayYear, DBConver.ToInt(tmpInfo.tsbPayNoMapping), _ArgNo2, DBConver.ToInt(tmpInfo.tsbPayNoMapping), 0, "0", "1", ref cmd, ref conn, ref tran, ref Action_Type);
                                            }

                                            if (Action_Finish)
                                            {
                                                tran.Commit();
                                            }
                                        }
                                        #endregion
                                    }
                                    catch (Exception ex)
                                    {
                                        CheckExchNoDataKeyMsg += ex.Message + Environment.NewLine;
                                    }
                                    finally
                                    {
                                        if (conn != null) conn.Dispose();
                                        if (cmd != null) cmd.Dispose();
                                        if (tran != null) tran.Dispose();
                                    }
                                    #endregion
                                }
                                #endregion
                                #endregion
                            }

                            //檢查超過核定金額
                            CheckExchNoDataKeyMsg += shareFunction01.fun05.ChekALL(Keys.BtsbYear, Keys.BtsbApplyNo);

                            //檢查超過年度預算===>不足額不能存檔
                            if (OverBudgetSaveFlag == "0" && ReturnMap1MessageYear != "")
                                CheckExchNoDataKeyMsg += ReturnMap1MessageYear + Environment.NewLine;

                            //檢查超過年度付款===>不足額不能存檔
                            if (OverBudgetMonthSaveFlag == "0" && ReturnMap3MessageYear != "")
                                CheckExchNoDataKeyMsg += ReturnMap3MessageYear + Environment.NewLine;

                            //做判斷
                            if (CheckExchNoDataKeyMsg.Length == 0)
                                ReturnStatus = true;
                            else
                                ReturnStatus = false;

                            // By now ChekALL's result and, when their SaveFlag is "0", the budget
                            // and payment messages have been added. Any text at all leaves
                            // ReturnStatus false and the scope uncompleted.
                            if (ReturnStatus)
                            {
                                // Completing the scope commits the work. With a SaveFlag of "1",
                                // budget or payment messages are shown only after the commit, as
                                // warnings headed 【存檔成功】.
                                trans.Complete();
                                #region...

                                //最後檢查超過年度預算
                                if (OverBudgetSaveFlag == "1" && ReturnMap1MessageYear != "")
                                    ReturnMessage += ReturnMap1MessageYear + Environment.NewLine;

                                //最後檢查超過年度付款
                                if (OverBudgetMonthSaveFlag == "1" && ReturnMap3MessageYear != "")
                                    ReturnMessage += ReturnMap3MessageYear + Environment.NewLine;

                                if (ReturnMessage.Equals(""))
                                {
                                    // After 50 ms the script alerts, reloads the parent page with
                                    // "&WIN=0" appended to its URL, and closes the parent's Kendo
                                    // window. Appending the parameter changes the URL, so repeated
                                    // saves keep extending it.
                                    string tmpScript = @"
setTimeout(function(){
   alert('資料更新成功！');
    parent.location.href = parent.location.href + encodeURI('&WIN=0');
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                                    JavaScriptExt.RegisterStartupJS("save", tmpScript);
                                }
                                else
                                {
                                    // The data is saved, but the window stays open so the user can
                                    // read the budget warnings.
                                    string ErrorMsg = "【存檔成功】" + Environment.NewLine;
                                    JavaScriptExt.Alert(ErrorMsg + ReturnMessage);
                                }
                                #endregion
                            }
                            else
                            { JavaScriptExt.Alert(CheckExchNoDataKeyMsg); }
                        }
                        catch (Exception ex)
                        {
                            // The inner exception's message is preferred when there is one. The
                            // scope is not completed on this path, so the save does not commit.
                            string ErrorMsg = "資料儲存發生錯誤！" + Environment.NewLine;
                            if (ex.InnerException != null)
                            {
                                ex = ex.InnerException;
                                ErrorMsg += DBConver.ToErrorMsg(ex.Message);
                            }
                            else
                            {
                                ErrorMsg += DBConver.ToErrorMsg(ex.Message);
                            }

                            JavaScriptExt.Alert(ErrorMsg);
                        }
                    }
                }
            }
        }

        protected void btnDel_Click(object sender, EventArgs e)
        {
            // Deletes the whole pre-payment. Three checks run first, each stopping at the first
            // line that fails, so nothing is deleted while any line has a receipt, an offset or a
            // voucher.
            string UseTriggerCopy = System.Configuration.ConfigurationManager.AppSettings["UseTriggerCopy"].ToString();

            //需求===>
            //1.當已經繳款,刪除預算資料要提示==>當acpApply已有存在acpReceipt中為繳回狀態時不能刪除
            foreach (var item in tmpLS_PrePayModify02DTO)
            {
                // A line whose money has already been returned (a receipt exists) blocks the
                // delete. The message names the line by its seven key fields joined with "_".
                bool Check1OverBudget = shareFunction01.fun03.ChekhaveReceipt_ForPrePay(item.BtsbYear, item.BtsbApplyNo, item.BtsbApplySeq, item.BtsbDecideNo, item.BtsbDecideSeq, item.BtsbPrePayYear, item.BtsbPrePayNo);
                if (Check1OverBudget)
                {
                    String KeyValue = item.BtsbYear + "_" + item.BtsbApplyNo + "_" + item.BtsbApplySeq + "_" + item.BtsbDecideNo +
                        "_" + item.BtsbDecideSeq + "_" + item.BtsbPrePayYear + "_" + item.BtsbPrePayNo;
                    JavaScriptExt.Alert("已有繳回資料，請檢查：" + KeyValue + Environment.NewLine + " PS.如欲刪除繳回資料，必須先將此筆資料勾選通過審核");
                    return;
                }
            }

            //2.當已經沖抵,不得再刪除==>當acpPayoffset有存在對應到本support的acpPayVisa  (先針對單一acpPayNoMapping去做判斷)
            foreach (var item in tmpLS_PrePayModify02DTO)
            {
                // A line already offset against a payment blocks the delete in the same way.
                bool Check1OverBudget = shareFunction01.fun03.ChekhavePayoffset_ForPrePay(item.BtsbYear, item.BtsbApplyNo, item.BtsbApplySeq, item.BtsbDecideNo, item.BtsbDecideSeq, item.BtsbPrePayYear, item.BtsbPrePayNo);
                if (Check1OverBudget)
                {
                    String KeyValue = item.BtsbYear + "_" + item.BtsbApplyNo + "_" + item.BtsbApplySeq + "_" + item.BtsbDecideNo +
                        "_" + item.BtsbDecideSeq + "_" + item.BtsbPrePayYear + "_" + item.BtsbPrePayNo;
                    JavaScriptExt.Alert("已有核銷並沖抵資料，請檢查：" + KeyValue + Environment.NewLine + " PS.如欲刪除核銷資料，必須先將該筆資料取消通過審核");
                    return;
                }
            }

            //3.檢查是否有開票
            string ExchNoMsg = "";
            foreach (var item in tmpLS_PrePayModify02DTO)
            {
                // An issued voucher for any line blocks the delete; the voucher number is shown.
                ExchNoMsg = shareFunction01.fun07.ckeckacvExchNo(item.BtsbYear, item.BtsbApplyNo, item.BtsbPrePayYear, DBConver.ToInt(item.BtsbPayNoMapping), item.BtsbApplySeq, item.BtsbDecideSeq, item.CacmNo1);
                if (!ExchNoMsg.Equals(""))
                {
                    JavaScriptExt.Alert("已開立傳票，禁止刪除資料，傳票號碼為" + ExchNoMsg + Environment.NewLine);
                    return;
                }

            }

            // The deletes run inside one scope, and trans.Complete is the last step. An early
            // return or an exception leaves the scope uncompleted, so nothing is committed.
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    //執行審核
                    string SentVisaDataToAccSys = System.Configuration.ConfigurationManager.AppSettings["SentVisaDataToAccSys"].ToString();

                    // With SentVisaDataToAccSys "1", the accounting visa data of each line is
                    // deleted first. A failure alerts and returns, so the header and details are
                    // not deleted.
                    if (SentVisaDataToAccSys == "1")
                    {
                        #region
                        //判斷有無開啟會計傳票,如開啟的話,送刪除propVisa作業
                        //如果為廠商件，連送至會計審核人員apVisa件
                        //txt.Visa_Doc_CP(VDC)
                        //txt.Visa_Doc(VD)
                        //txt.Visa_List_CP(VLC)
                        //txt.Visa_List(VL)
                        //txt.Visa_SignList(VSL)
                        //txt.Visa_SignData(VSD)

                        //取得12資料表
                        SqlConnection conn = null;
                        SqlCommand cmd = null;
                        SqlTransaction tran = null;
                        try
                        {
                            #region
                            foreach (var item in tmpLS_PrePayModify02DTO)
                            {
                                bool Action_Finish = MyDBTools.DBSQLTool.CheckConnection(ref cmd, ref tran, ref conn);

                                int? _SearchKey = item.CacmNo1;
                                DB.ActToOldAcc.BIZ.PayVisaToAccData.DeleteAccVisaData(item.BtsbYear, item.BtsbApplyNo, _SearchKey ?? item.BtsbDecideSeq, item.BtsbDecideSeq, item.BtsbYear
                                        , DBConver.ToInt(item.BtsbPayNoMapping), DBConver.ToInt(item.BtsbPayNoMapping), 0, ref cmd, ref conn, ref tran);

                                if (Action_Finish)
                                {
                                    tran.Commit();
                                }
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            JavaScriptExt.Alert(ex.Message);
                            return;
                        }
                        finally
                        {
                            if (conn != null) conn.Dispose();
                            if (cmd != null) cmd.Dispose();
                            if (tran != null) tran.Dispose();
                        }
                        #endregion
                    }

                    //刪除預撥主檔
                    _ItsbPrePayService.DeleteDataByKeys(Keys.BtsbApplyNo, Keys.BtsbYear, Keys.BtsbDecideNo, Keys.CtsbPrePayNo, Keys.CtsbPrePayYear);

                    // The header is deleted before the details, which are deleted by the Keys
                    // header. With UseTriggerCopy "0", the AP/APV copies are removed by hand for
                    // each in-memory line.
                    if (UseTriggerCopy.Equals("0"))
                    {
                        new tsbPrePayDtlTBase01().Del_tsbPrePayDtl_NoTrigger(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayYear, Keys.CtsbPrePayNo);
                    }
                    else
                    {
                        new tsbPrePayDtlTBase01().Del_tsbPrePayDtl(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayYear, Keys.CtsbPrePayNo);
                    }

                    if (UseTriggerCopy.Equals("0"))
                    {
                        //刪除表DataSetApVPY、DataSetApvPya
                        foreach (var item in tmpLS_PrePayModify02DTO)
                        {
                            shareFunction01.fun08.Delete_AP_APV(item.BtsbYear, item.BtsbApplyNo, item.BtsbApplySeq, item.BtsbDecideNo,
                           item.BtsbDecideSeq, item.BtsbPrePayYear, item.BtsbPayNoMapping);
                        }
                    }

                    #region 2.刪除acpPayAttDatabyKeyNo內的附件
                    // Attachment rows are deleted only for lines that have a pay number, since the
                    // key needs one.
                    PrePay.DAT.PrePay01 _PrePay01 = new PrePay.DAT.PrePay01();
                    foreach (var item in tmpLS_PrePayModify02DTO)
                    {
                        if (DBConver.ToInt(item.BtsbPayNoMapping) > 0)
                            _PrePay01.Delete_actPayAttDatabyPayNo(Keys.BtsbYear,Keys.BtsbApplyNo,Keys.CtsbPrePayYear,DBConver.ToInt(item.BtsbPayNoMapping));
                    }
                    #endregion

                    // The success script is registered before trans.Complete, and both are reached
                    // only when no earlier step threw.
                    string tmpScript = @"
setTimeout(function(){
    alert('刪除成功！');
    parent.location.href = parent.location.href + encodeURI('&WIN=0');
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                    JavaScriptExt.RegisterStartupJS("delete", tmpScript);

                    trans.Complete();
                }
                catch (Exception ex)
                {
                    string ErrorMsg = "資料刪除發生錯誤！" + Environment.NewLine;
                    if (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                        ErrorMsg += DBConver.ToErrorMsg(ex.Message);
                    }
                    else
                    {
                        ErrorMsg += DBConver.ToErrorMsg(ex.Message);
                    }

                    JavaScriptExt.Alert(ErrorMsg);
                }
            }
        }

        /// <summary>
        /// Adds a detail line to the in-memory list only. Nothing reaches the detail table until
        /// btnSave_Click. Header keys come from the first header row when they are set there, and
        /// from the form or the session when the row holds 0 or an empty string.
        /// </summary>
        protected void btnAddApplyDtl_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> tmpDI = new Dictionary<string, string>();
            Panel2.GetControlsValue(tmpDI);

            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            FormView1.GetControlsValue(tmpDIM);
            
            //報帳類型
            RadioButtonList RdbCPayKind = FormView1.FindControl("RdbCPayKind") as RadioButtonList;

            // ReLoad guarantees a first header row, and the year, apply, decide and pre-pay-year
            // keys below fall back to the session year or the form value when the row holds 0.
            PrePayModify01DTO tmpPreInfo = PrePayModify01DTO.FirstOrDefault();

            //預算單號
            int CtsbYear = tmpPreInfo.CtsbYear == 0 ? ConverInt(Session["default_Year"].ToString()) : tmpPreInfo.CtsbYear;

            int CtsbApplyNo = tmpPreInfo.CtsbApplyNo == 0 ? ConverInt(tmpDIM["AtsbApplyNo"].ToString()) : tmpPreInfo.CtsbApplyNo;

            int CtsbDecideNo = tmpPreInfo.CtsbDecideNo == 0 ? ConverInt(tmpDIM["BtsbDecideNo"].ToString()) : tmpPreInfo.CtsbDecideNo;

            int CtsbPrePayYear = tmpPreInfo.CtsbPrePayYear == 0 ? ConverInt(Session["default_Year"].ToString()) : tmpPreInfo.CtsbPrePayYear;

            //明細資料
            int tsbApplySeq = ConverInt(tmpDI["EtsbApplySeq"].ToString());
            // The decide sequence comes from the selected ddlApplyDtlData item, and the apply
            // sequence from the Panel2 input.
            int tsbDecideSeq = ConverInt(ddlApplyDtlData.SelectedValue);

            // tsbMoney is the decided line amount and tsbMoney1 the amount entered for
            // pre-payment. The entry may not exceed the decided amount, e.g. 6000 against 5000 is
            // refused.
            decimal MaxPayMoney = DBConver.ToDecimal(tmpDI["tsbMoney"]);
            decimal tsbMoney = DBConver.ToDecimal(tmpDI["tsbMoney1"]);

            //預算控制==> 核定核定金額
            if (tsbMoney > MaxPayMoney)
            {
                JavaScriptExt.Alert("預撥金額不可大於核定明細金額");
            }
            else
            {
                // A line with the same session year, apply number, apply sequence, decide number
                // and decide sequence already in the list is refused, so one decide line appears
                // once.
                PrePayModify02DTO tmpApplyDtl = tmpLS_PrePayModify02DTO.Where(x => x.BtsbYear == ConverInt(Session["default_Year"].ToString()) & x.BtsbApplyNo == ConverInt(tmpDIM["AtsbApplyNo"].ToString()) &
                   x.BtsbApplySeq == ConverInt(tmpDI["EtsbApplySeq"].ToString()) & x.BtsbDecideNo == ConverInt(tmpDIM["BtsbDecideNo"].ToString()) & x.BtsbDecideSeq == ConverInt(ddlApplyDtlData.SelectedValue)).FirstOrDefault();
                if (tmpApplyDtl != null)
                {
                    JavaScriptExt.Alert("已新增該筆資料，不可重複新增");
                }
                else
                {
                    //取得acpCode
                    DataTable _Table = new tsbDecideDtlTBase01().gettsbDtlData(CtsbYear, CtsbApplyNo, CtsbDecideNo, tsbDecideSeq);

                    // The A fields repeat the header values for the new line, and the B fields
                    // hold the line itself.
                    PrePayModify02DTO tmpinfo = new PrePayModify02DTO();

                    tmpinfo.AtsbYear = CtsbYear;                    //支付年度
                    tmpinfo.AtsbApplyNo = CtsbApplyNo;             //報支單號
                    tmpinfo.AtsbDecideNo = CtsbDecideNo;           //核定書編號
                    tmpinfo.AtsbPrePayYear = CtsbPrePayYear;                    //支付年度
                    tmpinfo.AtsbPrePayNo = tmpPreInfo.CtsbPrePayNo == 0 ? ConverInt(tmpDIM["CtsbPrePayNo"].ToString()) : tmpPreInfo.CtsbPrePayNo;
                    // Dates are cut to midnight by formatting as yyyy/MM/dd and parsing the result
                    // back.
                    tmpinfo.AtsbMarkDate = tmpPreInfo.CtsbMarkDate == null ? Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd")) : tmpPreInfo.CtsbMarkDate;
                    tmpinfo.AtsbMarkUnitNo = tmpPreInfo.CtsbMarkUnitNo == "" ? Session["default_UnitNo"].ToString() : tmpPreInfo.CtsbMarkUnitNo;                                 //審核單位統編
                    tmpinfo.AtsbMarkUserNo = tmpPreInfo.CtsbMarkUserNo == "" ? Session["default_UserName"].ToString() : tmpPreInfo.CtsbMarkUserNo;
                    tmpinfo.AtsbWorkUnitNo = tmpPreInfo.CtsbWorkUnitNo == "" ? tmpDIM["tsbWorkUnitNo"].ToString() : tmpPreInfo.CtsbWorkUnitNo;
                    tmpinfo.AtsbWorkUserNo = tmpPreInfo.CtsbWorkUserNo == "" ? tmpDIM["CtsbWorkUserNo"].ToString() : tmpPreInfo.CtsbWorkUserNo;
                    tmpinfo.AtsbMoney = ConverMoney(tmpDIM["CtsbMoney"].ToString());
                    tmpinfo.AtsbMemo = tmpDIM["CtsbMemo"].ToString();
                    tmpinfo.AtsbSubMemo = "";
                    tmpinfo.AtsbCreateDTime = tmpPreInfo.CtsbCreateDTime == null ? Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd")) : tmpPreInfo.CtsbCreateDTime;
                    tmpinfo.AtsbCreateUser = tmpPreInfo.CtsbCreateUser == "" ? Session["default_UserName"].ToString() : tmpPreInfo.CtsbCreateUser;
                    tmpinfo.AtsbModifyDTime = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
                    tmpinfo.AtsbModifyUser = Session["default_UserName"].ToString();
                    tmpinfo.AtsbPassFlag = "0";
                    tmpinfo.AtsbGroupNo = tmpDIM["CtsbGroupNo"].ToString();
                    tmpinfo.AtsbEtcPayWordNum = tmpDIM["CtsbEtcPayWordNum"].ToString();

                    #region

                    // Same pay-kind mapping as GetData: "1" sets ProdVisaKind, "2" sets
                    // isEtcPayment, and anything else clears both.
                    string Temp = RdbCPayKind.SelectedValue;
                    if (Temp.Equals("1"))
                    {
                        tmpinfo.AtsbProdVisaKind = "1";
                        tmpinfo.AisEtcPayment = "0";
                    }
                    else if (Temp.Equals("2"))
                    {
                        tmpinfo.AtsbProdVisaKind = "0";
                        tmpinfo.AisEtcPayment = "1";
                    }
                    else
                    {
                        tmpinfo.AtsbProdVisaKind = "0";
                        tmpinfo.AisEtcPayment = "0";
                    }
                    #endregion

                    //明細資料
                    tmpinfo.BtsbYear = tmpinfo.AtsbYear;       //支付年度

                    // The line's keys copy the header keys so that btnSave_Click and the lookups
                    // in the other detail buttons can match it.
                    tmpinfo.BtsbApplyNo = tmpinfo.AtsbApplyNo;   //報支單號
                    tmpinfo.BtsbDecideNo = tmpinfo.AtsbDecideNo; //核定書編號
                    tmpinfo.BtsbPrePayYear = tmpinfo.AtsbPrePayYear;//支付年度
                    tmpinfo.BtsbPrePayNo = tmpinfo.AtsbPrePayNo; //核定書編號

                    tmpinfo.BtsbApplySeq = tsbApplySeq;             //申請書明細號
                    tmpinfo.BtsbDecideSeq = tsbDecideSeq;           //核定書明細號

                    tmpinfo.BtsbPayeeNo = tmpDI["EtsbPayeeNo"].ToString();           //支領對象之統一編號
                    tmpinfo.BtsbPayeeName = tmpDI["EtsbPayeeName"].ToString();       //支領對象
                    tmpinfo.BtsbGroupNo = tmpDI["EtsbGroupNo"].ToString();           //廠商統編

                    tmpinfo.BtsbOutlayYear = tmpPreInfo.DtsbOutlayYear;       //用途別年度
                    // The outlay code is read from the posted request value for the dropdown
                    // rather than from its SelectedValue. Render registered the codes of the
                    // chosen year so that such a value passes validation.
                    tmpinfo.BtsbOutlayCode = Request[ddloulOutlayCode.ClientID].ToString();       //用途別代碼

                    tmpinfo.BtsbBgtSourceCode = tmpDI["EcodBgtOrigin"].ToString();   //預算來源
                    tmpinfo.BtsbAccKind = tmpDI["EcodAccKindName"].ToString();       //帳務類別申請書設定值
                    tmpinfo.BtsbBgtDepCode = tmpDI["EcodDepartName"].ToString();     //預算科目
                    tmpinfo.BtsbPlanCode = tmpDI["AtsbPlanCode"].ToString();         //計畫編號
                    tmpinfo.BtsbBizCode = tmpDI["codBiz"].ToString();                //業務類別代碼
                    tmpinfo.Btsbtemp = tmpDI["Etsbtemp"].ToString();                 //暫存碼
                    // The entered amount becomes the line's pre-pay amount, and the decided amount
                    // is kept in CtsbMoney for later comparisons.
                    tmpinfo.BtsbMoney = ConverMoney(tmpDI["tsbMoney1"].ToString());  //預撥金額
                    tmpinfo.CtsbMoney = ConverMoney(tmpDI["tsbMoney"].ToString());   //核定核定金額
                    tmpinfo.CtsbOutlayCode = Request[ddloulOutlayCode.ClientID].ToString();  // 核定用途別代碼
                    tmpinfo.CtsbOutlayYear = StrFun.atoi(tmpPreInfo.DtsbOutlayYear);//核定用途別代碼年度
                    //支付書編號
                    if (_Table.Rows[0]["acmNo1"] == null)
                        tmpinfo.CacmNo1 = null;
                    else
                        tmpinfo.CacmNo1 = DBConver.ToInt(_Table.Rows[0]["acmNo1"]);

                    // Adding to the list that ViewState holds keeps the new line for later
                    // postbacks and for the save.
                    tmpLS_PrePayModify02DTO.Add(tmpinfo);

                    #region

                    // Lines with decide sequence 0 are left out of the total and the grid. For
                    // example, lines of 1000 and 2500 set txtCtsbMoney to "3500", which
                    // btnSave_Click later compares with the decided amount.
                    var result = from p in tmpLS_PrePayModify02DTO
                                 where p.BtsbDecideSeq != 0
                                 select p;

                    TextBox txtCtsbMoneyT = FormView1.FindControl("txtCtsbMoney") as TextBox;
                    txtCtsbMoneyT.Text = result.Sum(x => ConverMoney(x.BtsbMoney)).ToString();

                    GridView1.DataSource = result;
                    GridView1.DataBind();
                    #endregion
                }
            }
        }

        /// <summary>
        /// Changes the in-memory line matching the current selection. The amount may not exceed the
        /// decided amount, nor drop below what has already been offset.
        /// </summary>
        protected void btnModifyApplyDtl_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> tmpDI = new Dictionary<string, string>();
            Panel2.GetControlsValue(tmpDI);

            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            FormView1.GetControlsValue(tmpDIM);

            // The match uses the same five fields as the duplicate check in btnAddApplyDtl_Click,
            // so the user must select the same decide and apply sequence as the line to edit.
            PrePayModify02DTO tmpApplyDtl = tmpLS_PrePayModify02DTO.Where(x => x.BtsbYear == ConverInt(Session["default_Year"].ToString()) & x.BtsbApplyNo == ConverInt(tmpDIM["AtsbApplyNo"].ToString()) &
                   x.BtsbApplySeq == ConverInt(tmpDI["EtsbApplySeq"].ToString()) & x.BtsbDecideNo == ConverInt(tmpDIM["BtsbDecideNo"].ToString()) & x.BtsbDecideSeq == ConverInt(ddlApplyDtlData.SelectedValue)).FirstOrDefault();
            if (tmpApplyDtl == null)
            {
                JavaScriptExt.Alert("尚未選擇要修改的項目");
            }
            else
            {
                decimal MaxPayMoney = DBConver.ToDecimal(tmpDI["tsbMoney"]);
                decimal tsbMoney = DBConver.ToDecimal(tmpDI["tsbMoney1"]);
                if (tsbMoney > MaxPayMoney)
                {
                    JavaScriptExt.Alert("預撥金額不可大於核定明細金額");
                }
                else
                {
                    //檢查沖抵總金額===>修改金額不得小於已沖抵金額
                    if (shareFunction01.fun03.ChekhavePayoffset_ForPrePay(tmpApplyDtl.BtsbYear, tmpApplyDtl.BtsbApplyNo, tmpApplyDtl.BtsbApplySeq, tmpApplyDtl.BtsbDecideNo
                        , tmpApplyDtl.BtsbDecideSeq, tmpApplyDtl.BtsbPrePayYear, tmpApplyDtl.BtsbPrePayNo) && tmpApplyDtl.BtsbMoney > ConverMoney(tmpDI["tsbMoney1"].ToString()))
                    {
                        // The offset total is fetched only when an offset exists and the amount is
                        // being lowered. For example, old 5000, offset 3000, new 2000 is refused;
                        // new 3500 goes ahead.
                        var tmpMoney = shareFunction01.fun03.GetPayoffsetMoney_ForPrePay(tmpApplyDtl.BtsbYear, tmpApplyDtl.BtsbApplyNo, tmpApplyDtl.BtsbApplySeq, tmpApplyDtl.BtsbDecideNo
                        , tmpApplyDtl.BtsbDecideSeq, tmpApplyDtl.BtsbPrePayYear, tmpApplyDtl.BtsbPrePayNo);

                        if (tmpMoney > ConverMoney(tmpDI["tsbMoney1"].ToString()))
                        {
                            JavaScriptExt.Alert("提醒您目前已沖抵總金額為" + String.Format("{0:N0}", tmpMoney) + "元，請確認修改金額");
                            return;
                        }
                    }

                    // The fields are changed on the object inside the ViewState list, so no
                    // reassignment is needed for the change to persist.
                    tmpApplyDtl.BtsbOutlayCode = Request[ddloulOutlayCode.ClientID].ToString();  //用途別代碼
                    tmpApplyDtl.BtsbMoney = ConverMoney(tmpDI["tsbMoney1"].ToString());          // 預撥金額
                    tmpApplyDtl.BtsbGroupNo = tmpDI["EtsbGroupNo"].ToString();                   //修改後統一編號
                    tmpApplyDtl.BtsbPayeeNo = tmpDI["EtsbPayeeNo"].ToString();
                    tmpApplyDtl.BtsbPayeeName = tmpDI["EtsbPayeeName"].ToString();
                    tmpApplyDtl.Btsbtemp = tmpDI["Etsbtemp"].ToString();


                    #region

                    var result = from p in tmpLS_PrePayModify02DTO
                                 where p.BtsbDecideSeq != 0
                                 select p;


                    TextBox txtCtsbMoneyT = FormView1.FindControl("txtCtsbMoney") as TextBox;
                    txtCtsbMoneyT.Text = result.Sum(x => ConverMoney(x.BtsbMoney)).ToString();

                    GridView1.DataSource = result;
                    GridView1.DataBind();
                    #endregion
                }
            }
        }

        /// <summary>
        /// Removes the selected line from the in-memory list. Unlike that list change, the
        /// accounting and attachment deletes in this handler run at once, outside any
        /// TransactionScope, before the user saves.
        /// </summary>
        protected void btnDeleteApplyDtl_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> tmpDI = new Dictionary<string, string>();
            Panel2.GetControlsValue(tmpDI);

            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            FormView1.GetControlsValue(tmpDIM);

            string tmpExchNoMsg = "";
            // result1 is a deferred query: each enumeration re-runs the filter over the current
            // list. It is enumerated in the accounting loop before the Remove below, so it still
            // finds the line there.
            IEnumerable<PrePayModify02DTO> result1 = tmpLS_PrePayModify02DTO.Where(x => x.BtsbYear == ConverInt(Session["default_Year"].ToString()) & x.BtsbApplyNo == ConverInt(tmpDIM["AtsbApplyNo"].ToString()) &
                  x.BtsbApplySeq == ConverInt(tmpDI["EtsbApplySeq"].ToString()) & x.BtsbDecideNo == ConverInt(tmpDIM["BtsbDecideNo"].ToString()) & x.BtsbDecideSeq == ConverInt(ddlApplyDtlData.SelectedValue));

            PrePayModify02DTO _PrePayModify02DTO = result1.FirstOrDefault();

            if (_PrePayModify02DTO == null)
            {
                JavaScriptExt.Alert("尚未選擇要修改的項目");
            }
            else
            {
                //先檢查有無沖抵紀錄
                bool Check1Payoffset = shareFunction01.fun03.ChekhavePayoffset_ForPrePay(_PrePayModify02DTO.BtsbYear, _PrePayModify02DTO.BtsbApplyNo, _PrePayModify02DTO.BtsbApplySeq, _PrePayModify02DTO.BtsbDecideNo
                       , _PrePayModify02DTO.BtsbDecideSeq, _PrePayModify02DTO.BtsbPrePayYear, _PrePayModify02DTO.BtsbPrePayNo);

                //核銷金額 (acpyear+acpApplyNo+acpApplySeq+acpDecideNo+acpDecideSeq+acpPayNoMaaping)
                if (Check1Payoffset)
                {
                    // An offset line cannot be removed, and the message names it by its seven key
                    // fields joined with "_".
                    string KeyValue = _PrePayModify02DTO.BtsbYear + "_" + _PrePayModify02DTO.BtsbApplyNo + "_" + _PrePayModify02DTO.BtsbApplySeq + "_" + _PrePayModify02DTO.BtsbDecideNo +
                            "_" + _PrePayModify02DTO.BtsbDecideSeq + "_" + _PrePayModify02DTO.BtsbPrePayYear + "_" + _PrePayModify02DTO.BtsbPrePayNo;
                    JavaScriptExt.Alert("已有核銷並已經沖抵，請檢查：" + KeyValue + Environment.NewLine + " PS.如欲刪除核銷資料，必須先將該筆資料取消通過審核");
                }
                else
                {
                    //檢查是否有開票
                    tmpExchNoMsg = shareFunction01.fun07.ckeckacvExchNo(_PrePayModify02DTO.BtsbYear, _PrePayModify02DTO.BtsbApplyNo, _PrePayModify02DTO.BtsbPrePayYear,
                        DBConver.ToInt(_PrePayModify02DTO.BtsbPayNoMapping), _PrePayModify02DTO.BtsbApplySeq, _PrePayModify02DTO.BtsbDecideSeq, DBConver.ToInt(_PrePayModify02DTO.CacmNo1));

                    // An issued voucher blocks removal as well; no list or database change happens
                    // in this case.
                    if (!tmpExchNoMsg.Equals(""))
                    {
                        JavaScriptExt.Alert("已開立傳票，禁止移除報支資料，傳票號碼為" + tmpExchNoMsg + Environment.NewLine);
                    }
                    else
                    {
                        //先取得12資料表
                        string SentVisaDataToAccSys = System.Configuration.ConfigurationManager.AppSettings["SentVisaDataToAccSys"].ToString();

                        // With SentVisaDataToAccSys "1" the line's accounting visa data is deleted
                        // first. A failure alerts and returns before the line leaves the list.
                        if (SentVisaDataToAccSys == "1")
                        {
                            #region
                            SqlConnection conn = null;
                            SqlCommand cmd = null;
                            SqlTransaction tran = null;
                            try
                            {
                                #region
                                foreach (var item in result1)
                                {
                                    bool Action_Finish = MyDBTools.DBSQLTool.CheckConnection(ref cmd, ref tran, ref conn);

                                    int? _SearchKey = item.CacmNo1;
                                    DB.ActToOldAcc.BIZ.PayVisaToAccData.DeleteAccVisaData(item.BtsbYear, item.BtsbApplyNo, _SearchKey ?? item.BtsbDecideSeq, item.BtsbDecideSeq, item.BtsbYear
                                            , DBConver.ToInt(item.BtsbPayNoMapping), DBConver.ToInt(item.BtsbPayNoMapping), 0, ref cmd, ref conn, ref tran);

                                    if (Action_Finish)
                                    {
                                        tran.Commit();
                                    }
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                JavaScriptExt.Alert(ex.Message);
                                return;
                            }
                            finally
                            {
                                if (conn != null) conn.Dispose();
                                if (cmd != null) cmd.Dispose();
                                if (tran != null) tran.Dispose();
                            }
                            #endregion
                        }

                        // Removes the exact object found above, then recomputes the header total
                        // over the lines with a non-zero decide sequence.
                        tmpLS_PrePayModify02DTO.Remove(_PrePayModify02DTO);

                        #region

                        var result = from p in tmpLS_PrePayModify02DTO
                                     where p.BtsbDecideSeq != 0
                                     select p;

                        TextBox txtCtsbMoneyT = FormView1.FindControl("txtCtsbMoney") as TextBox;
                        txtCtsbMoneyT.Text = result.Sum(x => ConverMoney(x.BtsbMoney)).ToString();
                        #endregion
                        //呼叫刪除支付檔
                        PrePay.DAT.PrePay01 _PrePay01 = new PrePay.DAT.PrePay01();

                        //call刪除支付傳票
                        if (DBConver.ToInt(_PrePayModify02DTO.BtsbPayNoMapping) > 0)
                            _PrePay01.Delete_actPayAttData(_PrePayModify02DTO.BtsbYear, _PrePayModify02DTO.BtsbApplyNo, _PrePayModify02DTO.BtsbPrePayYear, DBConver.ToInt(_PrePayModify02DTO.BtsbPayNoMapping), _PrePayModify02DTO.BtsbDecideSeq);

                        // Pay attachments are deleted only for a line with a pay number. Then the
                        // grid is rebound from the same filtered list used for the total.
                        GridView1.DataSource = result;
                        GridView1.DataBind();
                    }
                }
            }
        }

        #endregion

        #region CodeFormat
        /// <summary>
        /// Turns an outlay code into "code name", looking the name up for the chosen code year (see
        /// Render for the year rule). For example "2103" gives "2103 " followed by its name, or
        /// "2103 " alone when the code is not found for that year.
        /// </summary>
        public string OutlayFormat(string tsbOutlayCode)
        {
            // An empty code alerts and returns "", so the ddlApplyDtlData text still forms.
            if (tsbOutlayCode.Equals(""))
            {
                JavaScriptExt.Alert("用途別代碼空值");
                return "";
            }
            else
            {
                #region
                // The field is empty on postbacks, so the cache is read back from ViewState and
                // rebuilt from the service only when missing.
                _codOutlayCode = ViewState["outLayCode"] as List<codOutlayCodeDTO>;
                if (_codOutlayCode == null)
                {
                    _codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
                    ViewState["outLayCode"] = _codOutlayCode;
                }


                int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);

                if ((CarryOver ?? "0") == "1" | (CarryOver ?? "0") == "2")
                {
                    if (PrePayModify01DTO.Count > 0)
                    {
                        PrePayModify01DTO tmp = PrePayModify01DTO.FirstOrDefault();
                        if (tmp != null)
                            tmpSelectYear = tmp.DtsbOutlayYear;
                    }
                }

                codOutlayCodeDTO AccSubjCodeDTO = _codOutlayCode.Where(x => x.codCodeVer == tmpSelectYear && x.oulOutlayCode == tsbOutlayCode).FirstOrDefault();
                #endregion
                return tsbOutlayCode + " " + AccSubjCodeDTO?.oulOutlayName;
            }
        }

        /// <summary>
        /// Returns the display text of the dropdown item whose value is tmpValue, with square
        /// brackets removed. For example, the plan item "[A01] X" becomes "A01 X". Without a
        /// dropdown name the value itself is returned.
        /// </summary>
        public string CodeFormat(string tmpValue, string tmpddlName = null)
        {
            if (tmpValue.Equals(""))
            {
                JavaScriptExt.Alert("代碼空值");
                return "";
            }
            else
            {
                if (string.IsNullOrEmpty(tmpddlName))
                    return tmpValue;
                else
                {
                    var tmpddl = form1.FindControl(tmpddlName) as System.Web.UI.WebControls.DropDownList;
                    // The dropdown is looked up on the form, not inside FormView1, and the value
                    // is expected to exist in it.
                    return tmpddl.Items.FindByValue(tmpValue).Text.Replace("]", "").Replace("[", "");
                }
            }
        }
        #endregion

        #region 轉換格式
        /// <summary>
        /// ConverDate_ADtoROC
        /// 西元轉民國
        /// </summary>
        /// <param name="tmpDate"></param>
        /// <returns></returns>
        public string ConverDate_ADtoROC(Object tmpDate)
        {
            // Splits on '/', e.g. "2023/05/01" gives year "2023", which becomes "112/05/01". Only
            // a four-digit year other than "0001" is converted, so "0001/01/01" and two-part input
            // return "".
            string[] ArrayData;
            ArrayData = tmpDate.ToString().Split('/');

            if (ArrayData[0].Length == 4 && ArrayData[0] != "0001")
            {
                ArrayData[0] = (StrFun.atoi(ArrayData[0])-1911).ToString();
                return ArrayData[0] + "/" + ArrayData[1] + "/" + ArrayData[2];
            }
            else
                return "";
        }

        /// <summary>
        /// Thin wrappers so that markup and this class convert values through StrFun.atoi and
        /// DBConver.ToDecimal the same way.
        /// </summary>
        public int ConverInt(Object tmpObj)
        {
            return StrFun.atoi(tmpObj);
        }

        public decimal ConverMoney(Object tmpObj)
        {
            return DBConver.ToDecimal(tmpObj);
        }

        public Nullable<DateTime> ConvertoAD(string tmpDateString)
        {
            //接收值經過格式校正，若日期格式正確，便會產生出正確的日期DateTime格式，若失敗則傳回目前時間
            DateTime _tmpValue;
            // GetData uses this for CtsbMarkDate, so an unreadable mark date is saved as the
            // current time.
            bool Check1Str = MyLibrary.DateTimeExt.IsValidDate(tmpDateString, out _tmpValue);
            if (Check1Str)
            {
                return _tmpValue;
            }
            else
                return DateTime.Now;
        }

        /// <summary>
        /// Builds the header DTO that btnSave_Click saves. The pay-kind mapping below is the
        /// reverse of the radio value Page_PreRender derives, so an unchanged radio writes back the
        /// same flags.
        /// </summary>
        public tsbPrePayDTO GetData(PrePayModify01DTO tmpPrePayModify01DTO = null)
        {
            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            FormView1.GetControlsValue(tmpDIM);

            //報帳類型
            RadioButtonList RdbCPayKind = FormView1.FindControl("RdbCPayKind") as RadioButtonList;

            // Without a row, every key comes from the form and session, and the work unit is read
            // from the form field "tsbWorkUnitNo".
            if (tmpPrePayModify01DTO == null)
            {
                tsbPrePayDTO _tDATA = new tsbPrePayDTO();

                _tDATA.tsbYear = ConverInt(Session["default_Year"].ToString());        //年度
                _tDATA.tsbApplyNo = ConverInt(tmpDIM["AtsbApplyNo"].ToString());       //申請書編號
                _tDATA.tsbDecideNo = ConverInt(tmpDIM["BtsbDecideNo"].ToString());     //核定編號
                _tDATA.tsbPrePayYear = ConverInt(Session["default_Year"].ToString());  //預撥年度
                _tDATA.tsbPrePayNo = ConverInt(tmpDIM["CtsbPrePayNo"].ToString());      //預撥編號
                _tDATA.tsbMarkDate = ConvertoAD(tmpDIM["CtsbMarkDate"].ToString());     //審核日期
                _tDATA.tsbMarkUnitNo = Session["default_UnitNo"].ToString();           //審核單位
                _tDATA.tsbMarkUserNo = Session["default_UserName"].ToString();          //審核人員
                _tDATA.tsbWorkUnitNo = tmpDIM["tsbWorkUnitNo"].ToString();              //核定單位統編
                _tDATA.tsbWorkUserNo = tmpDIM["CtsbWorkUserNo"].ToString();             //核定承辦人
                _tDATA.tsbMoney = ConverMoney(tmpDIM["CtsbMoney"].ToString());          //核定總金額
                _tDATA.tsbMemo = tmpDIM["CtsbMemo"].ToString();                         //備註
                _tDATA.tsbSubMemo = "";                                                   //補助事由
                _tDATA.tsbCreateDTime = DateTime.Now;               //製單日期 
                _tDATA.tsbCreateUser = Session["default_UserName"].ToString();                     //製單人
                _tDATA.tsbModifyDTime = DateTime.Now;           //修改日期
                _tDATA.tsbModifyUser = Session["default_UserName"].ToString();                     //修改人
                _tDATA.tsbPassFlag = "0";
                _tDATA.tsbGroupNo = tmpDIM["CtsbGroupNo"].ToString();                     //廠商統一編號
                _tDATA.tsbEtcPayWordNum = tmpDIM["CtsbEtcPayWordNum"].ToString();                     //代墊職務代墊費單號

                //報帳單/單位收繳 報帳類型RdbCPayKind
                #region

                string Temp = RdbCPayKind.SelectedValue;
                if (Temp.Equals("1"))
                {
                    _tDATA.tsbProdVisaKind = "1";
                    _tDATA.isEtcPayment = "0";
                }
                else if (Temp.Equals("2"))
                {
                    _tDATA.tsbProdVisaKind = "0";
                    _tDATA.isEtcPayment = "1";
                }
                else
                {
                    _tDATA.tsbProdVisaKind = "0";
                    _tDATA.isEtcPayment = "0";
                }
                #endregion
                return _tDATA;
            }
            else
            {
                tsbPrePayDTO _tDATA = new tsbPrePayDTO();

                // A stored value wins and 0 falls back. For example, CtsbYear 0 takes the session
                // year and CtsbPrePayNo 0 takes the form's CtsbPrePayNo. Strings fall back only
                // when they equal "".
                _tDATA.tsbYear = tmpPrePayModify01DTO.CtsbYear == 0 ? ConverInt(Session["default_Year"].ToString()) : tmpPrePayModify01DTO.CtsbYear;   //年度
                _tDATA.tsbApplyNo = tmpPrePayModify01DTO.CtsbApplyNo == 0 ? ConverInt(tmpDIM["AtsbApplyNo"].ToString()) : tmpPrePayModify01DTO.CtsbApplyNo;      //申請書編號
                _tDATA.tsbDecideNo = tmpPrePayModify01DTO.CtsbDecideNo == 0 ? ConverInt(tmpDIM["BtsbDecideNo"].ToString()) : tmpPrePayModify01DTO.CtsbDecideNo;    //核定編號
                _tDATA.tsbPrePayYear = tmpPrePayModify01DTO.CtsbPrePayYear == 0 ? ConverInt(Session["default_Year"].ToString()) : tmpPrePayModify01DTO.CtsbPrePayYear; //預撥年度
                _tDATA.tsbPrePayNo = tmpPrePayModify01DTO.CtsbPrePayNo == 0 ? ConverInt(tmpDIM["CtsbPrePayNo"].ToString()) : tmpPrePayModify01DTO.CtsbPrePayNo;     //預撥編號
                _tDATA.tsbMarkDate = ConvertoAD(tmpDIM["CtsbMarkDate"].ToString());                     //審核日期
                _tDATA.tsbMarkUnitNo = tmpPrePayModify01DTO.CtsbMarkUnitNo == "" ? Session["default_UnitNo"].ToString() : tmpPrePayModify01DTO.CtsbMarkUnitNo;  //審核單位
                _tDATA.tsbMarkUserNo = tmpPrePayModify01DTO.CtsbMarkUserNo == "" ? Session["default_UserName"].ToString() : tmpPrePayModify01DTO.CtsbMarkUserNo; //審核人員
                // The row path reads the work unit from "CtsbWorkUnitNo", while the path without a
                // row reads "tsbWorkUnitNo".
                _tDATA.tsbWorkUnitNo = tmpDIM["CtsbWorkUnitNo"].ToString();             //聯絡人單位統編
                _tDATA.tsbWorkUserNo = tmpDIM["CtsbWorkUserNo"].ToString();             //聯絡人
                _tDATA.tsbMoney = ConverMoney(tmpDIM["CtsbMoney"].ToString());          //核定總金額
                _tDATA.tsbMemo = tmpDIM["CtsbMemo"].ToString();                         //備註
                _tDATA.tsbSubMemo = "";                                                   //補助事由

                // The create time and user are kept from the stored row when present, while the
                // modify time and user are set to now and the session user on each save.
                _tDATA.tsbCreateDTime = tmpPrePayModify01DTO.CtsbCreateDTime == null ? DateTime.Now : tmpPrePayModify01DTO.CtsbCreateDTime;      //製單日期 
                _tDATA.tsbCreateUser = tmpPrePayModify01DTO.CtsbCreateUser == "" ? Session["default_UserName"].ToString() : tmpPrePayModify01DTO.CtsbCreateUser;        //製單人

                _tDATA.tsbModifyDTime = DateTime.Now;                                                    //修改日期
                _tDATA.tsbModifyUser = Session["default_UserName"].ToString();                          //修改人
                _tDATA.tsbPassFlag = "0";
                _tDATA.tsbGroupNo = tmpDIM["CtsbGroupNo"].ToString();                     //廠商統一編號
                _tDATA.tsbEtcPayWordNum = tmpDIM["CtsbEtcPayWordNum"].ToString();                     //代墊職務代墊費單號

                //報帳單/單位收繳 報帳類型RdbCPayKind
                #region

                string Temp = RdbCPayKind.SelectedValue;
                // "1" marks a vendor case, "2" an advance payment, and any other value neither.
                // With both flags "0", btnSave_Click sets InsertOAFlag.
                if (Temp.Equals("1"))
                {
                    _tDATA.tsbProdVisaKind = "1";
                    _tDATA.isEtcPayment = "0";
                }
                else if (Temp.Equals("2"))
                {
                    _tDATA.tsbProdVisaKind = "0";
                    _tDATA.isEtcPayment = "1";
                }
                else
                {
                    _tDATA.tsbProdVisaKind = "0";
                    _tDATA.isEtcPayment = "0";
                }
                #endregion
                return _tDATA;
            }
        }

        #endregion
        #endregion
    }
}
