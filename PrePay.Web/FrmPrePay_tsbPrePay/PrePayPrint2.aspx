<%@ Page Language="C#" AutoEventWireup="true" Inherits="PrePay.Web.FrmPrePay_tsbPrePay.PrePayPrint2" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>黏存單附件</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lbltitle" runat="server" Text="黏存單附件" /></h3>
        年度 <asp:Label ID="lbltsbYear" runat="server" />
        系統號 <asp:Label ID="lbltsbApplyNo" runat="server" />
        核定號 <asp:Label ID="lbltsbDecideNo" runat="server" />
        預撥年度 <asp:Label ID="lbltsbPrePayYear" runat="server" />
        預撥號 <asp:Label ID="lbltsbPrePayNo" runat="server" />
        <asp:FormView ID="FormView1" runat="server" OnDataBound="FormView1_DataBound">
            <ItemTemplate>
                文號 <asp:Label ID="lbltsbApplyWordNum" runat="server" /><br />
                明細 <asp:DropDownList ID="ddlPrePay" runat="server" AutoPostBack="true" />
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowCreated="GridView1_RowCreated"
                    DataSource='<%# tmpLS_PrePayModify02DTO %>'>
                    <Columns>
                        <asp:TemplateField HeaderText="項次"><ItemTemplate></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="BtsbPayeeName" HeaderText="受款人" />
                        <asp:BoundField DataField="BtsbMoney" HeaderText="金額" DataFormatString="{0:N0}" />
                        <asp:BoundField DataField="BtsbMemo" HeaderText="摘要" />
                    </Columns>
                </asp:GridView>
            </ItemTemplate>
        </asp:FormView>
        <span id="span_data2" runat="server"><asp:Literal ID="Literal1" runat="server" /></span>
        <asp:TextBox ID="txthtmlData" runat="server" style="display:none" />
        <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" OnClientClick="fillHtmlData();" />
        <asp:Button ID="btnClear" runat="server" Text="清除" OnClick="btnClear_Click" />
    </form>
    <script type="text/javascript">
        // 現金欄只收數字
        function check_Num() {
            var k = event.which || event.keyCode;
            return k >= 48 && k <= 57;
        }
        // 送出前把附件/備註的 HTML 編碼放進 txthtmlData
        function fillHtmlData() {
            document.getElementById('txthtmlData').value = encodeURIComponent(document.getElementById('span_data2').innerHTML);
        }
    </script>
</body>
</html>
