<%@ Page Language="C#" AutoEventWireup="true" Inherits="PrePay.Web.FrmPrePay_tsbPrePay.Modify" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>預撥資料</title>
    <style>
        table { border-collapse: collapse; }
        th, td { border: 1px solid #999; padding: 2px 6px; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lbltitle" runat="server" Text="預撥資料新增作業" /></h3>
        <asp:FormView ID="FormView1" runat="server" OnDataBound="FormView1_DataBound">
            <ItemTemplate>
                會簽系統號 <asp:TextBox ID="txtAtsbApplyNo" runat="server" Text='<%# Eval("AtsbApplyNo") %>' />
                文號 <asp:TextBox ID="txtAtsbApplyWordNum" runat="server" Text='<%# Eval("AtsbApplyWordNum") %>' />
                計畫名稱 <asp:TextBox ID="txtAtsbTrustSubsidyName" runat="server" Text='<%# Eval("AtsbTrustSubsidyName") %>' /><br />
                核定號 <asp:TextBox ID="txtBtsbDecideNo" runat="server" Text='<%# Eval("BtsbDecideNo") %>' />
                核定日期 <asp:TextBox ID="txtBtsbDecideDate" runat="server" Text='<%# ConverDate_ADtoROC(Eval("BtsbDecideDate", "{0:yyyy/MM/dd}")) %>' />
                核定金額 <asp:TextBox ID="txtBtsbMoney" runat="server" Text='<%# Eval("BtsbMoney", "{0:0}") %>' /><br />
                預撥號 <asp:TextBox ID="txtCtsbPrePayNo" runat="server" Text='<%# Eval("CtsbPrePayNo") %>' />
                預撥日期 <asp:TextBox ID="txtCtsbMarkDate" runat="server" Text='<%# ConverDate_ADtoROC(Eval("CtsbMarkDate", "{0:yyyy/MM/dd}")) %>' />
                預撥金額 <asp:TextBox ID="txtCtsbMoney" runat="server" Text='<%# Eval("CtsbMoney", "{0:0}") %>' /><br />
                承辦單位 <asp:DropDownList ID="ddlCtsbWorkUnitNo" runat="server" />
                承辦人 <asp:TextBox ID="txtCtsbWorkUserNo" runat="server" Text='<%# Eval("CtsbWorkUserNo") %>' />
                核定單位 <asp:DropDownList ID="ddltsbWorkUnitNo" runat="server" DataSource='<%# _codDepartNameService.SelectAllData() %>' DataTextField="dptName" DataValueField="dptCode" />
                核定承辦人 <asp:TextBox ID="txttsbWorkUserNo" runat="server" Text='<%# Eval("CtsbWorkUserNo") %>' /><br />
                報帳類型 <asp:RadioButtonList ID="RdbCPayKind" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                    <asp:ListItem Value="0" Text="報帳" />
                    <asp:ListItem Value="1" Text="廠商件" />
                    <asp:ListItem Value="2" Text="職務代墊" />
                </asp:RadioButtonList>
                廠商統編 <asp:TextBox ID="txtCtsbGroupNo" runat="server" Text='<%# Eval("CtsbGroupNo") %>' />
                代墊單號 <asp:TextBox ID="txtCtsbEtcPayWordNum" runat="server" Text='<%# Eval("CtsbEtcPayWordNum") %>' /><br />
                摘要 <asp:TextBox ID="txtCtsbMemo" runat="server" Columns="60" Text='<%# Eval("CtsbMemo") %>' />
                <input type="button" id="btnChoosePhrase" value="片語" onclick="choosePhrase()" />
            </ItemTemplate>
        </asp:FormView>
        <asp:Panel ID="Panel2" runat="server">
            <hr />
            核定明細 <asp:DropDownList ID="ddlApplyDtlData" runat="server" onchange="GetoulcodeStart(true)" />
            會簽明細號 <asp:TextBox ID="txtEtsbApplySeq" runat="server" Columns="4" />
            <asp:TextBox ID="txttsbApplySeq" runat="server" Columns="4" style="display:none" />
            <asp:TextBox ID="txttsbDecideSeq" runat="server" Columns="4" style="display:none" /><br />
            用途別 <asp:DropDownList ID="ddloulOutlayCode" runat="server" />
            計畫 <asp:DropDownList ID="ddlAtsbPlanCode" runat="server" />
            預算科目 <asp:DropDownList ID="ddlEcodDepartName" runat="server" /><br />
            預算來源 <asp:DropDownList ID="ddlEcodBgtOrigin" runat="server" />
            帳務類別 <asp:DropDownList ID="ddlEcodAccKindName" runat="server" />
            業務類別 <asp:DropDownList ID="ddlcodBiz" runat="server" /><br />
            支領對象統編 <asp:TextBox ID="txtEtsbPayeeNo" runat="server" />
            支領對象 <asp:TextBox ID="txtEtsbPayeeName" runat="server" Columns="30" />
            廠商統編 <asp:TextBox ID="txtEtsbGroupNo" runat="server" />
            暫存碼 <asp:TextBox ID="txtEtsbtemp" runat="server" /><br />
            核定明細金額 <asp:TextBox ID="txttsbMoney" runat="server" />
            預撥金額 <asp:TextBox ID="txttsbMoney1" runat="server" />
            <asp:Button ID="btnAddApplyDtl" runat="server" Text="新增明細" OnClick="btnAddApplyDtl_Click" />
            <asp:Button ID="btnModifyApplyDtl" runat="server" Text="修改明細" OnClick="btnModifyApplyDtl_Click" />
            <asp:Button ID="btnDeleteApplyDtl" runat="server" Text="刪除明細" OnClick="btnDeleteApplyDtl_Click" />
        </asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowCreated="GridView1_RowCreated" EmptyDataText="尚無明細">
            <Columns>
                <asp:TemplateField HeaderText="項次" />
                <asp:BoundField DataField="BtsbDecideSeq" HeaderText="核定明細號" />
                <asp:BoundField DataField="BtsbPayeeNo" HeaderText="統編" />
                <asp:BoundField DataField="BtsbPayeeName" HeaderText="支領對象" />
                <asp:TemplateField HeaderText="用途別"><ItemTemplate><%# OutlayFormat(Eval("BtsbOutlayCode") + "") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="計畫"><ItemTemplate><%# CodeFormat(Eval("BtsbPlanCode") + "", "ddlAtsbPlanCode") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="預算科目"><ItemTemplate><%# CodeFormat(Eval("BtsbBgtDepCode") + "", "ddlEcodDepartName") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="預算來源"><ItemTemplate><%# CodeFormat(Eval("BtsbBgtSourceCode") + "", "ddlEcodBgtOrigin") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="帳務類別"><ItemTemplate><%# CodeFormat(Eval("BtsbAccKind") + "", "ddlEcodAccKindName") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="業務類別"><ItemTemplate><%# CodeFormat(Eval("BtsbBizCode") + "", "ddlcodBiz") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CtsbMoney" HeaderText="核定明細金額" DataFormatString="{0:N0}" />
                <asp:BoundField DataField="BtsbMoney" HeaderText="預撥金額" DataFormatString="{0:N0}" />
                <asp:BoundField DataField="BtsbExchNo" HeaderText="傳票號碼" />
                <asp:TemplateField HeaderText="製票日期"><ItemTemplate><%# ConverDate_ADtoROC(Eval("BtsbExchMakeDate", "{0:yyyy/MM/dd}")) %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Button ID="btnDelete" runat="server" Text="刪除" OnClick="btnDel_Click" OnClientClick="return confirm('確定刪除此筆預撥資料？');" />
            <asp:Button ID="btnSave" runat="server" Text="存檔" OnClick="btnSave_Click" />
            <asp:Button ID="btnClose" runat="server" Text="關閉" OnClientClick="parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose(); return false;" />
        </asp:Panel>
    </form>
    <script type="text/javascript">
        function byId(id) { return document.querySelector('[id$="' + id + '"]'); }

        // 摘要片語：核定明細的支領對象加上「預撥款」
        function choosePhrase() {
            var d = byId('ddlApplyDtlData'), memo = byId('txtCtsbMemo');
            if (d && d.selectedIndex >= 0) memo.value = d.options[d.selectedIndex].text.split(' ').pop() + ' 預撥款';
        }

        // 取選取的核定明細(ajax01)：用途別選項，pFill 時一併帶入明細欄位
        function GetoulcodeStart(pFill) {
            var d = byId('ddlApplyDtlData'), outlay = byId('ddloulOutlayCode');
            if (!d || !d.value) return;
            var x = new XMLHttpRequest();
            x.open('GET', 'ajax01.aspx?ApplyNo=' + encodeURIComponent(byId('txtAtsbApplyNo').value) + '&DecideNo='
                + encodeURIComponent(byId('txtBtsbDecideNo').value) + '&DecideSeq=' + encodeURIComponent(d.value));
            x.onload = function () {
                var r = JSON.parse(x.responseText || '{}'), dtl = r.tsbDecideDtlDTO;
                if (!r.success) { if (r.msg) alert(r.msg); return; }
                outlay.options.length = 0;
                (r.codOutlayCodeItem || []).forEach(function (o) { outlay.add(new Option(o.IText, o.Ivalue)); });
                outlay.value = dtl.tsbOutlayCode;
                if (!pFill) return;
                var set = { txtEtsbApplySeq: dtl.tsbApplySeq, txttsbApplySeq: dtl.tsbApplySeq, txttsbDecideSeq: dtl.tsbDecideSeq,
                    txtEtsbPayeeNo: dtl.tsbPayeeNo, txtEtsbPayeeName: dtl.tsbPayeeName, txttsbMoney: dtl.tsbMoney, txttsbMoney1: dtl.tsbMoney,
                    ddlAtsbPlanCode: dtl.tsbPlanCode, ddlEcodDepartName: dtl.tsbBgtDepCode, ddlEcodBgtOrigin: dtl.tsbBgtSourceCode,
                    ddlEcodAccKindName: dtl.tsbAccKind, ddlcodBiz: dtl.tsbBizCode };
                // 已在明細表中的核定明細：預撥金額帶目前的預撥金額
                var grid = document.getElementById('GridView1');
                [].forEach.call(grid ? grid.rows : [], function (tr) {
                    if (tr.cells.length > 11 && tr.cells[1].textContent.trim() == String(dtl.tsbDecideSeq)) set.txttsbMoney1 = tr.cells[11].textContent.replace(/,/g, '').trim();
                });
                for (var id in set) byId(id).value = set[id] == null ? '' : set[id];
            };
            x.send();
        }
        var money = byId('txttsbMoney');
        if (money) GetoulcodeStart(!money.value);
    </script>
</body>
</html>
