/*
 * Shows and saves a checklist of attachment and remark fields for one prepayment record, and
 * renders it as HTML into Literal1. Record keys come as JSON in the query string and are kept in
 * ViewState. On first load the page checks menu rights, caches the lookup lists, fills the
 * ddlPrePay dropdown from detail rows and binds the header FormView. On every request PreRender
 * rebuilds the HTML through getactPayAttdata. btnSave deletes and re-inserts nine rows built by
 * FormatPayAttdataData inside one TransactionScope, and btnClear only deletes; all of these derive
 * the same five keys from the header labels and the dropdown's selected value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MyLibrary;
using MyLibrary.Plugin;
using ToolsFun;
using shareFunction01;
using System.Data;
using System.Collections;
using System.Transactions;
using PrePay.Biz;
using PrePay.Domain.DTOs;
using PrePay.Domain;
using PrePay.DAT;
using PrePay.Interface.Service;


namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public partial class PrePayPrint2 : Core.BaseForm.basePage
    {
        /// <summary>
        /// Marked for Unity property injection; only the outlay, plan and depart-name services are
        /// called, in Page_Load's first-load branch.
        /// </summary>
        [Microsoft.Practices.Unity.Dependency]
        public tsbPrePayT.Interface.Service.ItsbPrePayService _ItsbPrePayService { get; set; }
        [Microsoft.Practices.Unity.Dependency]
        public tsbPrePayDtlT.Interface.Service.ItsbPrePayDtlService _ItsbPrePayDtlService { get; set; }
        [Microsoft.Practices.Unity.Dependency]
        public codPlanCodeT.Interface.Service.IcodPlanCodeService _codePlanCodeService { get; set; }
        [Microsoft.Practices.Unity.Dependency]
        public codDepartNameT.Interface.Service.IcodDepartNameService _codDepartNameService { get; set; }
        [Microsoft.Practices.Unity.Dependency]
        public codOutlayCodeT.Interface.Service.IcodOutlayCodeService _codOutlayCodeService { get; set; }
        /// <summary>
        /// Each property below is backed by ViewState, so its value survives postbacks; the getter
        /// returns null when the key is absent, and the "as" cast also gives null if the stored
        /// object has another type.
        /// </summary>
        public string Mod
        {
            get { return (ViewState["Mod"] != null) ? (ViewState["Mod"] as string) : null; }
            set { ViewState["Mod"] = value; }
        }
        /// <summary>
        /// Keys and KeysOld are deserialized from the same JSON but separately, so they start equal
        /// yet are distinct objects.
        /// </summary>
        public tsbPrePay Keys
        {
            get { return (ViewState["Keys"] != null) ? (ViewState["Keys"] as tsbPrePay) : null; }
            set { ViewState["Keys"] = value; }
        }
        public tsbPrePay KeysOld
        {
            get { return (ViewState["KeysOld"] != null) ? (ViewState["KeysOld"] as tsbPrePay) : null; }
            set { ViewState["KeysOld"] = value; }
        }
        public List<PrePayModify01DTO> PrePayModify01DTO
        {
            get { return (ViewState["PrePayModify01DTO"] != null) ? (ViewState["PrePayModify01DTO"] as List<PrePayModify01DTO>) : null; }
            set { ViewState["PrePayModify01DTO"] = value; }
        }
        /// <summary>
        /// The ViewState key here is "PrePayModify02DTO", not the property name; any new
        /// ViewState-backed property must not reuse one of these keys.
        /// </summary>
        public List<PrePayModify02DTO> tmpLS_PrePayModify02DTO
        {
            get { return (ViewState["PrePayModify02DTO"] != null) ? (ViewState["PrePayModify02DTO"] as List<PrePayModify02DTO>) : null; }
            set { ViewState["PrePayModify02DTO"] = value; }
        }
        public List<codOutlayCodeT.Domain.DTOs.codOutlayCodeDTO> tmpLS_codOutlayCode
        {
            get { return (ViewState["codOutlayCodeDTO"] != null) ? (ViewState["codOutlayCodeDTO"] as List<codOutlayCodeT.Domain.DTOs.codOutlayCodeDTO>) : null; }
            set { ViewState["codOutlayCodeDTO"] = value; }
        }
        public List<codPlanCodeT.Domain.DTOs.codPlanCodeDTO> tmpLS_codPlanCodeDTO
        {
            get { return (ViewState["codPlanCodeDTO"] != null) ? (ViewState["codPlanCodeDTO"] as List<codPlanCodeT.Domain.DTOs.codPlanCodeDTO>) : null; }
            set { ViewState["codPlanCodeDTO"] = value; }
        }

        public List<codDepartNameT.Domain.DTOs.codDepartNameDTO> tmpLS_codDepartName
        {
            get { return (ViewState["codDepartNameDTO"] != null) ? (ViewState["codDepartNameDTO"] as List<codDepartNameT.Domain.DTOs.codDepartNameDTO>) : null; }
            set { ViewState["codDepartNameDTO"] = value; }
        }
        /// <summary>
        /// A plain field, not in ViewState, so it returns to 0 on each request until Page_PreInit
        /// sets it.
        /// </summary>
        public int default_Year = 0;

        protected void Page_PreInit(object sender, EventArgs e)
        {
            try
            {
                // A missing or non-numeric session value throws, the empty catch swallows it, and
                // default_Year stays 0.
                default_Year = int.Parse(Session["default_Year"].ToString());
            }
            catch
            {
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // 檢查是否登入
            DB.sysMenu.DAT.sysMenuBZ.CheckLogin();
            if (!IsPostBack)
            {
                // The menu ID is required; without it the else branch ends the response with the
                // no-permission message.
                string Key_MnuNo = Request.QueryString["MenuID"];                              
                if (Key_MnuNo != null)
                {                 
                    SortedList tmpParm = DB.SystemData.DAT.SysDataDT.GetMenuModeDT(Key_MnuNo);
                    // Appending "" turns a null PK_MnuNo into an empty string, so a missing entry
                    // counts as no permission.
                    if (string.IsNullOrEmpty(tmpParm["PK_MnuNo"] + ""))
                    {
                        WebMsgFun.Show("您沒有權限進入此單元。");
                        // Response.End stops page processing here, so the lookup loads and key
                        // handling below do not run for a refused user.
                        Response.End();
                    }
                    else
                    {                       
                        // mnuMode is split on '&' and the first segment containing "mod" is taken,
                        // e.g. "x=1&mod=E" gives "mod=E" and then Mod = "E"; at least one segment
                        // must contain "mod", and Contains also matches longer names that include
                        // it.
                        string[] ModeArray = tmpParm["mnuMode"].ToString().Split('&');
                        string ModeVar = ModeArray.Where(x => x.Contains("mod")).ToList()[0];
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
                // The lookup lists are loaded once and kept in ViewState, so postbacks reuse them
                // without querying again.
                tmpLS_codOutlayCode = _codOutlayCodeService.SelectAllData().ToList(); //代號1:支出分類--代號2:支出說明
                tmpLS_codPlanCodeDTO = _codePlanCodeService.SelectAllData().ToList(); //代號1:計畫編號--代號2:計畫名稱
                tmpLS_codDepartName = _codDepartNameService.SelectAllData().ToList(); //代號1:科目類別編號--代號2:科目類別名稱
            }

            // Runs on every request and must come before the detail query below, which reads Keys.
            InitAllKeys();

            if (!IsPostBack)
            {
                // Detail rows for the four key parts; PreRender turns them into the ddlPrePay
                // items.
                DataTable dt = new PrePayBase01().getData_PrePayModify02DTO(Keys.BtsbYear, Keys.BtsbApplyNo, Keys.BtsbDecideNo, Keys.CtsbPrePayNo);
                tmpLS_PrePayModify02DTO = DataToEntity.ToList<PrePayModify02DTO>(dt);
            }
        }

        /// <summary>
        /// PreRender runs after button click handlers, so the Literal1 HTML built at the end of
        /// this method reflects rows just saved or cleared in the same postback.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Binding and dropdown filling happen only on first load; on postback the FormView,
            // its dropdown and the labels restore from ViewState.
            if (!IsPostBack)
            {                
                //資料顯示
                ReLoad(Keys);

                // The header values come from the first row of the summary list that ReLoad has
                // just filled.
                if (!string.IsNullOrEmpty(PrePayModify01DTO.FirstOrDefault().AtsbApplyWordNum))
                    (FormView1.FindControl("lbltsbApplyWordNum") as Label).Text = PrePayModify01DTO.FirstOrDefault().AtsbApplyWordNum;

                foreach (var item in tmpLS_PrePayModify02DTO)
                {
                    // Text is "seq. [payee]"; the value is "seq_payNoMapping_third", where third
                    // is CacmNo1 when it converts to a nonzero int, else seq again: seq 3, mapping
                    // 7, CacmNo1 0 gives "3_7_3", and CacmNo1 12 gives "3_7_12"; readers of the
                    // value use only the first two parts.
                    ListItem key = new ListItem();
                    key.Text = item.BtsbDecideSeq.ToString() + ". [" + item.BtsbPayeeName + "]";
                    if (DBConver.ToInt(item.CacmNo1) == 0)
                        key.Value = item.BtsbDecideSeq.ToString() + "_" + item.BtsbPayNoMapping.ToString() + "_" + item.BtsbDecideSeq.ToString();
                    else
                        key.Value = item.BtsbDecideSeq.ToString() + "_" + item.BtsbPayNoMapping.ToString() + "_" + item.CacmNo1;


                    DropDownList ddlPrePay = FormView1.FindControl("ddlPrePay") as DropDownList;
                    // ListItem equality compares both Text and Value, so a detail row that repeats
                    // an existing pair adds no second item.
                    if (!ddlPrePay.Items.Contains(key))
                    {
                        ddlPrePay.Items.Add(key);
                    }
                }

                // These labels are the source of the year, apply number and pay year that the
                // save, clear and render methods read back, so they must be set before those run.
                if (!string.IsNullOrEmpty(PrePayModify01DTO.FirstOrDefault().AtsbApplyWordNum))
                {
                    (FormView1.FindControl("lbltsbApplyWordNum") as Label).Text = PrePayModify01DTO.FirstOrDefault().AtsbApplyWordNum;
                    lbltsbYear.Text = PrePayModify01DTO.FirstOrDefault().AtsbYear.ToString();
                    lbltsbApplyNo.Text = PrePayModify01DTO.FirstOrDefault().AtsbApplyNo.ToString();
                    lbltsbDecideNo.Text = PrePayModify01DTO.FirstOrDefault().BtsbDecideNo.ToString();
                    lbltsbPrePayNo.Text = PrePayModify01DTO.FirstOrDefault().CtsbPrePayNo.ToString();
                    lbltsbPrePayYear.Text = PrePayModify01DTO.FirstOrDefault().CtsbPrePayYear.ToString();
                }
            }
            //載入列印畫面
            string htmlData = this.getactPayAttdata();
            //讀出原先已編輯的內容
            this.Literal1.Text = htmlData;
        }

        #region 初始化 Keys
        /// <summary>
        /// 初始化 Keys
        /// </summary>
        private void InitAllKeys()
        {
            // On postback the ViewState copies are kept; otherwise empty records are created so
            // later code always has an object.
            Keys = (Keys != null) ? Keys : new tsbPrePay();
            KeysOld = (KeysOld != null) ? KeysOld : new tsbPrePay();
            if (IsPostBack == false)
            {
                // The query string is read only on first load; after that Keys lives only in
                // ViewState.
                string strKeys = QueryString.GetValue("Keys");
                if (!string.IsNullOrEmpty(strKeys))
                {
                    Keys = JsonConvertExt.GetDeserializeData<tsbPrePay>(strKeys);
                    KeysOld = JsonConvertExt.GetDeserializeData<tsbPrePay>(strKeys);
                }
            }
        }
        #endregion
        /// <summary>
        /// 重新查詢資料
        /// </summary>
        /// <param name="pKeys"></param>
        public void ReLoad(tsbPrePay pKeys = null)
        {
            // Called with Keys from PreRender; the summary list is kept in ViewState and also
            // bound to FormView1.
            DataTable dt = new PrePayBase01().getData_PrePayModify01DTO(pKeys.BtsbYear, pKeys.BtsbApplyNo, pKeys.BtsbDecideNo, pKeys.CtsbPrePayNo);
            PrePayModify01DTO = DataToEntity.ToList<PrePayModify01DTO>(dt);
            FormView1.DataSource = PrePayModify01DTO;
            FormView1.DataBind();
        }

        protected void FormView1_DataBound(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Writes a 1-based row number into the first cell of each data row, so RowIndex 0 shows
        /// "1".
        /// </summary>
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    break;
                case DataControlRowType.Footer:
                    break;
                case DataControlRowType.DataRow:
                    TableCellCollection TCollect = e.Row.Cells;
                    TCollect[0].Text = (e.Row.RowIndex + 1).ToString();
                    break;
                case DataControlRowType.EmptyDataRow:
                    break;
            }
        }

        //儲存資料
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The keys are rebuilt from the labels and the dropdown value: a selected value
            // "3_7_12" gives acmNo1 = 3 and acpPayNo = 7.
            int acmYear = DBConver.ToInt(this.lbltsbYear.Text);
            int acmNo = DBConver.ToInt(this.lbltsbApplyNo.Text);
            int acpPayYear = DBConver.ToInt(this.lbltsbPrePayYear.Text);
            DropDownList ddlPrePay = FormView1.FindControl("ddlPrePay") as DropDownList;
            int acmNo1 = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[0]);
            int acpPayNo = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[1]);
            // The delete and the insert commit together only if Complete is reached; an exception
            // skips Complete, so disposing the scope rolls both back and the message is shown as
            // an alert.
            using (TransactionScope TranS = new System.Transactions.TransactionScope())
            {
                try
                {
                    PrePay01 tmpPrePay01 = new PrePay01();
                    // Connection string handed to the bulk insert below.
                    string tmpRptkey = MyLibrary.ConfigExt.GetConnectionString(MyLibrary.EnumExt.ConfigEnum.LocalhostType);

                    // Existing rows for this key are removed first, so a save replaces the stored
                    // checklist instead of adding to it.
                    tmpPrePay01.Delete_actPayAttData(acmYear, acmNo, acpPayYear, acpPayNo, acmNo1);
                    //來源直接由form取得
                    Dictionary<string, string> tmpDic_Content = new Dictionary<string, string>();
                    // These names match the rendered inputs only because getactPayAttdata rewrites
                    // their long prefixes to "##InputNameA" and "##InputNameB"; an unchecked
                    // checkbox is not posted, so its entry is null, which FormatPayAttdataData
                    // treats as unchecked.
                    tmpDic_Content.Add("##InputNameAtm1_1", Request.Form["##InputNameAtm1_1"]);
                    tmpDic_Content.Add("##InputNameAtm2_1", Request.Form["##InputNameAtm2_1"]);
                    tmpDic_Content.Add("##InputNameAtm3_1", Request.Form["##InputNameAtm3_1"]);
                    tmpDic_Content.Add("##InputNameAtm4_1", Request.Form["##InputNameAtm4_1"]);
                    tmpDic_Content.Add("##InputNameAtm5_1", Request.Form["##InputNameAtm5_1"]);
                    // The form collection joins same-named fields with commas, so Split(',')[0]
                    // keeps the text before the first comma, e.g. "A,B" becomes "A"; a typed value
                    // containing a comma is cut there.
                    tmpDic_Content.Add("##InputNameAtm5_2", Request.Form["##InputNameAtm5_2"].Split(',')[0]);
                    //---------
                    tmpDic_Content.Add("##InputNameBtm2_1", Request.Form["##InputNameBtm2_1"]);
                    tmpDic_Content.Add("##InputNameBtm2_2", Request.Form["##InputNameBtm2_2"].Split(',')[0]);
                    tmpDic_Content.Add("##InputNameBtm3_1", Request.Form["##InputNameBtm3_1"]);
                    tmpDic_Content.Add("##InputNameBtm3_2", Request.Form["##InputNameBtm3_2"]);
                    tmpDic_Content.Add("##InputNameBtm3_3", Request.Form["##InputNameBtm3_3"]);
                    tmpDic_Content.Add("##InputNameBtm3_4", Request.Form["##InputNameBtm3_4"]);
                    tmpDic_Content.Add("##InputNameBtm4_1", Request.Form["##InputNameBtm4_1"]);
                    tmpDic_Content.Add("##InputNameBtm4_2", Request.Form["##InputNameBtm4_2"].Split(',')[0]);
                    tmpDic_Content.Add("##InputNameBtm1_1", Request.Form["##InputNameBtm1_1"].Split(',')[0]);

                    //將某張表的資料庫存成程式資料集
                    DataSet tmpDataSet = FormatPayAttdataData(tmpDic_Content);

                    // Inserts the nine rows of the DataSet's actPayAtt table through the
                    // connection string read above.
                    DBfun.InsertDataFromDataTable(tmpRptkey, tmpDataSet);
                    TranS.Complete();
                    // Tells the user to print again, because the display is rebuilt from the newly
                    // stored rows in PreRender.
                    JavaScriptExt.Alert("儲存成功，請重新點選列印");
                }
                catch (Exception ex)
                {
                    JavaScriptExt.Alert(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the checklist HTML for the current keys: stored rows if any exist, otherwise the
        /// default template S1, then rewrites input names and '@' markers in either case.
        /// </summary>
        public string getactPayAttdata()
        {
            int acmYear = DBConver.ToInt(this.lbltsbYear.Text);
            int acmNo = DBConver.ToInt(this.lbltsbApplyNo.Text);
            int acpPayYear = DBConver.ToInt(this.lbltsbPrePayYear.Text);
            DropDownList ddlPrePay = FormView1.FindControl("ddlPrePay") as DropDownList;
            int acmNo1 = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[0]);
            int acpPayNo = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[1]);
            PrePay01 tmpPrePay01 = new PrePay01();
            DataTable tmp_Data1 = tmpPrePay01.GetData_actPayAttData3(acmYear, acmNo, acpPayYear, acpPayNo, acmNo1);
            string tmp_HTML = "";
            // Default blank checklist; each '@' before an input becomes a non-breaking space in
            // the final Replace.
            string S1 = "\r\n<Table style='border: 1px  solid  #1C19FF; width: 600px;' border='1'>\r\n<tr>\r\n<td>附件資料</td>\r\n<td >\r\n@<input type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm1_1' value='原案簽准文件' />原案簽准文件<br>\r\n@<input type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm2_1' value='合約資料' />合約資料<br>\r\n@<input type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm3_1' value='經費計畫表' />經費計畫表\r\n@<input type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm4_1' value='繳費收據' />繳費收據<br>\r\n@<input type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm5_1' value='其他' />其他(<input type='text' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm5_2' size='50' value='' />)<br>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>備註</td>\r\n<td >\r\n@<input type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm2_1' value='入帳戶帳號：' />入帳戶帳號：<input type='text' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm2_2' value='' /><br>\r\n@<input type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_1' value='支票領取：' />支票領取：<input type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_2' value='自領' />自領<input type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_3' value='郵寄' />郵寄<input type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_4' value='領回轉發' />領回轉發\r\n@<input type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm4_1' value='現金：' />現金：<input type='text' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm4_2' size='8' style='text-align:right'    onFocus='this.select()' onkeypress='return check_Num()' value='' /><br>\r\n@受款人名稱：<input type='text' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm1_1' value='' /><br>\r\n</td>\r\n</tr>\r\n</Table>";
            if (tmp_Data1.Rows.Count > 0)
            {
                foreach (DataRow tmpDR in tmp_Data1.Rows)
                {
                    // Each stored row becomes one table row, with atmName in the label cell and
                    // the stored htmlData markup in the content cell.
                    string tmp_Str2 = "<tr><td>{@col}</td><td >{@Conten}</td></tr>";
                    tmp_Str2 = tmp_Str2.Replace("{@col}", tmpDR["atmName"].ToString()).Replace("{@Conten}", tmpDR["htmlData"].ToString());
                    tmp_HTML += tmp_Str2;
                }
            }
            // An empty result means no stored rows, so the blank template is used instead.
            if (tmp_HTML.Length > 0)
            {
                tmp_HTML = "<Table style='border: 1px  solid  #1C19FF; width: 600px;' border='1'>" + tmp_HTML + "</Table>";
            }
            else
                tmp_HTML = S1;
            // "ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm5_2" becomes "##InputNameAtm5_2",
            // the key btnSave reads; every '@' in the result, including any inside stored field
            // values, becomes "&nbsp;".
            return tmp_HTML.Replace("ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_", "##InputNameA").Replace("ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_", "##InputNameB").Replace("@", "&nbsp;");
        }
        //清除附加文件
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Uses the same key derivation as btnSave; after the delete, PreRender finds no rows
            // and shows the blank template.
            int acmYear = DBConver.ToInt(this.lbltsbYear.Text);
            int acmNo = DBConver.ToInt(this.lbltsbApplyNo.Text);
            int acpPayYear = DBConver.ToInt(this.lbltsbPrePayYear.Text);
            DropDownList ddlPrePay = FormView1.FindControl("ddlPrePay") as DropDownList;
            int acmNo1 = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[0]);
            int acpPayNo = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[1]);
            using (TransactionScope TranS = new System.Transactions.TransactionScope())
            {
                try
                {
                    PrePay01 tmpPrePay01 = new PrePay01();
                    tmpPrePay01.Delete_actPayAttData(acmYear, acmNo, acpPayYear, acpPayNo, acmNo1);

                    // The alert is queued before Complete; if the delete throws, the catch alerts
                    // the message and the scope rolls back.
                    JavaScriptExt.Alert("刪除成功，請重新點選列印");
                    TranS.Complete();
                }
                catch (Exception ex)
                {
                    JavaScriptExt.Alert(ex.Message);
                }
            }
        }
        /// <summary>
        /// 將某張表的資料庫存成程式資料集
        /// </summary>
        /// <returns></returns>
        public DataSet FormatPayAttdataData(Dictionary<string, string> tmpDic_Content)
        {
            // Repeats the label and dropdown key derivation so each row carries the same five key
            // values that btnSave deletes by.
            int acmYear = DBConver.ToInt(this.lbltsbYear.Text);
            int acmNo = DBConver.ToInt(this.lbltsbApplyNo.Text);
            int acpPayYear = DBConver.ToInt(this.lbltsbPrePayYear.Text);
            DropDownList ddlPrePay = FormView1.FindControl("ddlPrePay") as DropDownList;
            int acmNo1 = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[0]);
            int acpPayNo = DBConver.ToInt(ddlPrePay.SelectedValue.Split('_')[1]);

            // Templates keep the long control-name prefix, which getactPayAttdata rewrites when
            // the stored markup is shown; {@CHECKED} and {@Value} are filled below.
            string S11_1 = @"<input   {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm1_1' value='原案簽准文件' />原案簽准文件<br>";
            string S12_1 = @"<input   {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm2_1' value='合約資料' />合約資料<br>";
            string S13_1 = @"<input   {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm3_1' value='經費計畫表' />經費計畫表<br>";
            string S14_1 = @"<input   {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm4_1' value='繳費收據' />繳費收據<br>";
            string S15_1 = @"<input   {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm5_1' value='其他' />其他(<input type='text' name='ctl12_GridView1_ctl02_DataList1_ctl00_DataList2_tm5_2' size='50' value='{@Value}' />)<br>";

            string S21_1 = @"<input  {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm2_1' value='入帳戶帳號：' />入帳戶帳號：<input type='text' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm2_2' value='{@Value}' /><br>";
            string S22_1 = @"<input  {@CHECKED}  type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_1' value='支票領取：' />支票領取：<input {@CHECKED2}  type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_2' value='自領' />自領<input {@CHECKED3}  type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_3' value='郵寄' />郵寄<input {@CHECKED4}  type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm3_4' value='領回轉發' />領回轉發 <BR>";
            string S23_1 = @"<input  {@CHECKED} type='checkbox' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm4_1' value='現金：' />現金：<input type='text' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm4_2' size='8' style='text-align:right'    onFocus='this.select()' onkeypress='return check_Num()' value='{@Value}' /><br>";
            string S23_2 = @"受款人名稱：<input type='text' name='ctl12_GridView1_ctl03_DataList1_ctl00_DataList2_tm1_1' value='{@Value}' /><br>";
            // Any non-null posted value, even an empty one, marks the box CHECKED; null removes
            // the placeholder so the box renders unchecked.
            if (tmpDic_Content["##InputNameAtm1_1"] != null) S11_1 = S11_1.Replace("{@CHECKED}", "CHECKED");
            else S11_1 = S11_1.Replace("{@CHECKED}", "");
            if (tmpDic_Content["##InputNameAtm2_1"] != null) S12_1 = S12_1.Replace("{@CHECKED}", "CHECKED");
            else S12_1 = S12_1.Replace("{@CHECKED}", "");
            if (tmpDic_Content["##InputNameAtm3_1"] != null) S13_1 = S13_1.Replace("{@CHECKED}", "CHECKED");
            else S13_1 = S13_1.Replace("{@CHECKED}", "");
            if (tmpDic_Content["##InputNameAtm4_1"] != null) S14_1 = S14_1.Replace("{@CHECKED}", "CHECKED");
            else S14_1 = S14_1.Replace("{@CHECKED}", "");
            if (tmpDic_Content["##InputNameAtm5_1"] != null) S15_1 = S15_1.Replace("{@CHECKED}", "CHECKED");
            else S15_1 = S15_1.Replace("{@CHECKED}", "");
            // Typed text is HTML-encoded before going into the value attribute, so "<b>" is stored
            // as "&lt;b&gt;" and cannot break the surrounding markup.
            if (tmpDic_Content["##InputNameAtm5_2"] != null) S15_1 = S15_1.Replace("{@Value}", HttpUtility.HtmlEncode(tmpDic_Content["##InputNameAtm5_2"]));
            else S15_1 = S15_1.Replace("{@Value}", "");
            //---
            if (tmpDic_Content["##InputNameBtm2_1"] != null) S21_1 = S21_1.Replace("{@CHECKED}", "CHECKED");
            else S21_1 = S21_1.Replace("{@CHECKED}", "");
            if (tmpDic_Content["##InputNameBtm2_2"] != null) S21_1 = S21_1.Replace("{@Value}", HttpUtility.HtmlEncode(tmpDic_Content["##InputNameBtm2_2"]));
            else S21_1 = S21_1.Replace("{@Value}", "");
            if (tmpDic_Content["##InputNameBtm3_1"] != null) S22_1 = S22_1.Replace("{@CHECKED}", "CHECKED");
            else S22_1 = S22_1.Replace("{@CHECKED}", "");
            // S22_1 carries four separate placeholders, one per checkbox, and each is filled from
            // its own posted field.
            if (tmpDic_Content["##InputNameBtm3_2"] != null) S22_1 = S22_1.Replace("{@CHECKED2}", "CHECKED");
            else S22_1 = S22_1.Replace("{@CHECKED2}", "");
            if (tmpDic_Content["##InputNameBtm3_3"] != null) S22_1 = S22_1.Replace("{@CHECKED3}", "CHECKED");
            else S22_1 = S22_1.Replace("{@CHECKED3}", "");
            if (tmpDic_Content["##InputNameBtm3_4"] != null) S22_1 = S22_1.Replace("{@CHECKED4}", "CHECKED");
            else S22_1 = S22_1.Replace("{@CHECKED4}", "");
            if (tmpDic_Content["##InputNameBtm4_1"] != null) S23_1 = S23_1.Replace("{@CHECKED}", "CHECKED");
            else S23_1 = S23_1.Replace("{@CHECKED}", "");
            if (tmpDic_Content["##InputNameBtm4_2"] != null) S23_1 = S23_1.Replace("{@Value}", HttpUtility.HtmlEncode(tmpDic_Content["##InputNameBtm4_2"]));
            else S23_1 = S23_1.Replace("{@Value}", "");
            if (tmpDic_Content["##InputNameBtm1_1"] != null) S23_2 = S23_2.Replace("{@Value}", HttpUtility.HtmlEncode(tmpDic_Content["##InputNameBtm1_1"]));
            else S23_2 = S23_2.Replace("{@Value}", "");

            // Nine fragments in a fixed order: the first five form the attachment group and the
            // last four the remarks group; the loop below depends on this order.
            string[] tmpHtmlRows = { S11_1, S12_1, S13_1, S14_1, S15_1, S21_1, S22_1, S23_1, S23_2 };
            PrePay01 tmpPrePay01 = new PrePay01();
            // Clone copies only the schema of the table from get_actPayAttDT, so DataTable1 starts
            // empty with the expected columns.
            DataTable tmp_actPayAttDT = tmpPrePay01.get_actPayAttDT();
            DataSet DataSet1 = new DataSet();
            DataTable DataTable1 = tmp_actPayAttDT.Clone();
            // This table name is carried in the DataSet passed to DBfun.InsertDataFromDataTable.
            DataTable1.TableName = "actPayAtt";
            // j numbers rows within the remarks group only, starting again at 1.
            int j = 1;
            for (int i = 0; i < tmpHtmlRows.Length; i++)
            {
                DataRow dtRow = DataTable1.NewRow();
                dtRow["acmYear"] = acmYear;
                dtRow["acmNo"] = acmNo;
                dtRow["acmNo1"] = acmNo1;
                dtRow["acpPayYear"] = acpPayYear;
                dtRow["acpPayNo"] = acpPayNo;
                dtRow["acpPayNo1"] = 0;
                // For i 0 to 4, attNo and atdNo are both 1 to 5 under code "01"; for i 5 to 8,
                // attNo runs 6 to 9 while atdNo takes j, 1 to 4, under code "02"; acpPayNo1 is 0
                // on every row.
                if (i < 5)
                {
                    dtRow["atkCode"] = "01";
                    dtRow["attNo"] = i + 1;
                    dtRow["atmCode"] = "01";
                    dtRow["atdNo"] = i + 1;
                    dtRow["atkName"] = "附件資料";
                    dtRow["atmName"] = "附件資料";
                    dtRow["atdNameHtml"] = tmpHtmlRows[i];
                }
                else
                {
                    dtRow["atkCode"] = "02";
                    dtRow["attNo"] = i + 1;
                    dtRow["atmCode"] = "02";
                    dtRow["atdNo"] = j;
                    dtRow["atkName"] = "備註";
                    dtRow["atmName"] = "備註";
                    dtRow["atdNameHtml"] = tmpHtmlRows[i];
                    j++;
                }



                DataTable1.Rows.Add(dtRow);
            }
            DataSet1.Tables.Add(DataTable1);
            return DataSet1;
        }
    }
}
