namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public partial class PrePayPrint2
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbltitle;
        protected global::System.Web.UI.WebControls.Label lbltsbYear;
        protected global::System.Web.UI.WebControls.Label lbltsbApplyNo;
        protected global::System.Web.UI.WebControls.Label lbltsbDecideNo;
        protected global::System.Web.UI.WebControls.Label lbltsbPrePayNo;
        protected global::System.Web.UI.WebControls.Label lbltsbPrePayYear;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl span_data2;
        protected global::System.Web.UI.WebControls.TextBox txthtmlData;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnClear;
    }
}
