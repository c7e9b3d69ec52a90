<%@ Page Language="C#" AutoEventWireup="true" Inherits="PrePay.Web.FrmPrePay_tsbPrePay.showExchNo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>傳票號碼</title>
    <style>
        table { border-collapse: collapse; }
        th, td { border: 1px solid #999; padding: 2px 6px; }
        .money { text-align: right; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lbltitle" runat="server" Text="預撥明細傳票號碼" /></h3>
        <asp:TextBox ID="txtReturnData" runat="server" style="display:none" />
        <asp:TextBox ID="txtMessage" runat="server" style="display:none" />
        <input type="hidden" id="hdfMenuID" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" EmptyDataText="查無資料">
            <Columns>
                <asp:BoundField DataField="BtsbDecideSeq" HeaderText="核定序號" />
                <asp:BoundField DataField="BtsbPayeeName" HeaderText="受款人" />
                <asp:BoundField DataField="BtsbMoney" HeaderText="預撥金額" DataFormatString="{0:N0}" ItemStyle-CssClass="money" />
                <asp:BoundField DataField="BtsbExchNo" HeaderText="傳票號碼" />
                <asp:BoundField DataField="BtsbExchMakeDate" HeaderText="製票日期" DataFormatString="{0:yyyy/MM/dd}" />
                <asp:BoundField DataField="BtsbExchPassDate" HeaderText="審核日期" DataFormatString="{0:yyyy/MM/dd}" />
                <asp:BoundField DataField="WordNumDetail" HeaderText="簽證號碼" />
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
        <p>合計 <asp:TextBox ID="txtTotaltsbPreMoney" runat="server" ReadOnly="true" CssClass="money" /></p>
    </form>
    <script type="text/javascript">
        // 合計：各明細的預撥金額
        (function () {
            var cells = document.querySelectorAll('#GridView1 td.money'), total = 0;
            for (var i = 0; i < cells.length; i++) total += +cells[i].innerHTML.replace(/,/g, '');
            document.getElementById('txtTotaltsbPreMoney').value = String(total).replace(/\B(?=(\d{3})+(?!\d))/g, ',');
        })();
    </script>
</body>
</html>
