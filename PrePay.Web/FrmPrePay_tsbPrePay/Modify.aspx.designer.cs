namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public partial class Modify
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbltitle;

        protected global::System.Web.UI.WebControls.FormView FormView1;

        protected global::System.Web.UI.WebControls.Panel Panel2;

        protected global::System.Web.UI.WebControls.TextBox txttsbDecideSeq;

        protected global::System.Web.UI.WebControls.TextBox txtEtsbApplySeq;

        protected global::System.Web.UI.WebControls.DropDownList ddlApplyDtlData;

        protected global::System.Web.UI.WebControls.DropDownList ddlEcodAccKindName;

        protected global::System.Web.UI.WebControls.DropDownList ddlEcodBgtOrigin;

        protected global::System.Web.UI.WebControls.DropDownList ddlEcodDepartName;

        protected global::System.Web.UI.WebControls.DropDownList ddlcodBiz;

        protected global::System.Web.UI.WebControls.DropDownList ddlAtsbPlanCode;

        protected global::System.Web.UI.WebControls.DropDownList ddloulOutlayCode;

        protected global::System.Web.UI.WebControls.TextBox txtEtsbPayeeName;

        protected global::System.Web.UI.WebControls.TextBox txtEtsbPayeeNo;

        protected global::System.Web.UI.WebControls.TextBox txtEtsbtemp;

        protected global::System.Web.UI.WebControls.TextBox txtEtsbGroupNo;

        protected global::System.Web.UI.WebControls.TextBox txttsbMoney;

        protected global::System.Web.UI.WebControls.TextBox txttsbMoney1;

        protected global::System.Web.UI.WebControls.TextBox txttsbApplySeq;

        protected global::System.Web.UI.WebControls.Button btnAddApplyDtl;

        protected global::System.Web.UI.WebControls.Button btnModifyApplyDtl;

        protected global::System.Web.UI.WebControls.Button btnDeleteApplyDtl;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Panel divPagination;

        protected global::System.Web.UI.WebControls.Panel Panel1;

        protected global::System.Web.UI.WebControls.Button btnDelete;

        protected global::System.Web.UI.WebControls.Button btnSave;

        protected global::System.Web.UI.WebControls.Button btnClose;
    }
}
