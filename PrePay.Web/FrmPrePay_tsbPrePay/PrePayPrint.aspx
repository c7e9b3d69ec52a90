<%@ Page Language="C#" AutoEventWireup="true" Inherits="PrePay.Web.FrmPrePay_tsbPrePay.PrePayPrint" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>預撥資料列印</title>
    <style>
        table { border-collapse: collapse; }
        th, td { border: 1px solid #999; padding: 2px 6px; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lbltitle" runat="server" Text="預撥資料列印" /></h3>
        <asp:FormView ID="FormView1" runat="server" OnDataBound="FormView1_DataBound">
            <ItemTemplate>
                <p>
                    文號 <asp:Label ID="lbltsbApplyWordNum" runat="server" />　
                    計畫 <%# PlanCodeFormat(Eval("AtsbPlanCode") + "", ConverInt(Eval("AtsbYear"))) %>　
                    計畫名稱 <%# Eval("AtsbTrustSubsidyName") %><br />
                    預撥號 <%# Eval("CtsbPrePayNo") %>　預撥日期 <%# Eval("CtsbMarkDate", "{0:yyyy/MM/dd}") %>　
                    預撥金額 <%# Eval("CtsbMoney", "{0:N0}") %>　單位 <%# DepParNameFormat(Eval("CtsbWorkUnitNo") + "") %>　
                    摘要 <%# Eval("CtsbMemo") %>
                </p>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowCreated="GridView1_RowCreated"
                    DataSource='<%# tmpLS_PrePayModify02DTO %>'>
                    <Columns>
                        <asp:TemplateField HeaderText="項次" />
                        <asp:BoundField DataField="BtsbPayeeName" HeaderText="受款人" />
                        <asp:TemplateField HeaderText="用途別">
                            <ItemTemplate><%# OutlayFormat(Eval("BtsbOutlayCode") + "", ConverInt(Eval("CtsbOutlayYear"))) %></ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="BtsbMoney" HeaderText="預撥金額" DataFormatString="{0:N0}" />
                        <asp:BoundField DataField="BtsbMemo" HeaderText="摘要" />
                    </Columns>
                </asp:GridView>
                <p>
                    列印表單 <asp:RadioButtonList ID="RdbSelect" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                        <asp:ListItem Value="支出憑證黏存單" Text="支出憑證黏存單" />
                    </asp:RadioButtonList>
                </p>
            </ItemTemplate>
        </asp:FormView>
        <asp:Button ID="btnExcel" runat="server" Text="匯出Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnPDF" runat="server" Text="列印(PDF)" OnClick="btnExcel_Click" />
    </form>
</body>
</html>
