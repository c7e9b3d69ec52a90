<%@ Page Language="C#" AutoEventWireup="true" Inherits="PrePay.Web.FrmPrePay_tsbPrePay.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>預撥資料</title>
    <style>
        table { border-collapse: collapse; }
        th, td { border: 1px solid #999; padding: 2px 6px; }
        #divWin { display: none; position: fixed; left: 3%; top: 3%; width: 94%; height: 92%; background: #fff; border: 2px solid #555; }
        #ifrWin { width: 100%; height: calc(100% - 30px); border: 0; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="pnlSearch" runat="server">
            文號 <asp:TextBox ID="txtAtsbApplyWordNum" runat="server" />
            計畫 <asp:DropDownList ID="ddlAtsbPlanCode" runat="server" />
            承辦人 <asp:TextBox ID="txtCtsbWorkUserNo" runat="server" />
            摘要 <asp:TextBox ID="txtCtsbMemo" runat="server" /><br />
            預撥月份 <asp:DropDownList ID="ddlCtsbMarkDate" runat="server" />
            單位 <asp:DropDownList ID="ddlCtsbWorkUnitNo" runat="server" />
            審核 <asp:DropDownList ID="ddlCtsbPassFlag" runat="server">
                <asp:ListItem Value="" Text="....." />
                <asp:ListItem Value="0" Text="未審核" />
                <asp:ListItem Value="1" Text="已審核" />
            </asp:DropDownList>
            <asp:Button ID="btnSearch" runat="server" Text="查詢" OnClick="btnSearch_Click" />
            <asp:Button ID="btnSearch2" runat="server" Text="依月份/審核查詢" OnClick="btnSearch2_Click" />
            <asp:Button ID="btnSearchClear" runat="server" Text="清除" OnClick="btnSearchClear_Click" />
        </asp:Panel>
        <p>
            <asp:Label ID="Label1" runat="server" Text="選取一筆：" />
            <input type="button" value="新增" onclick="openWin('Modify.aspx', '新增')" />
            <input type="button" value="修改" onclick="openWin('Modify.aspx', '修改')" />
            <input type="button" value="檢視" onclick="openWin('Modify.aspx', '刪除')" />
            <input type="button" value="刪除" onclick="openWin('Modify.aspx', '刪除', '&formStatus1=Delete')" />
            <input type="button" value="傳票號碼" onclick="openWin('showExchNo.aspx')" />
            <input type="button" value="列印" onclick="openWin('PrePayPrint.aspx')" />
            <input type="button" value="黏存單附件" onclick="openWin('PrePayPrint2.aspx')" />
            <asp:Button ID="btnsetPass" runat="server" Text="審核存檔" OnClientClick="return setPass();" />
            <input type="hidden" id="hdfMenuID" runat="server" />
        </p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound" EmptyDataText="查無資料">
            <Columns>
                <asp:TemplateField HeaderText="選取">
                    <ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text="&gt;" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="審核">
                    <ItemTemplate><asp:CheckBox ID="chkBtsbPassFlag" runat="server" Checked='<%# Eval("CtsbPassFlag") + "" == "1" %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="文號(前次文號)">
                    <ItemTemplate><%# Eval("AtsbApplyWordNum") %><asp:Label ID="lblAtsbLastApplyWordNum" runat="server" Text='<%# "(" + Eval("AtsbLastApplyWordNum") + ")" %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="CtsbPrePayNo" HeaderText="預撥號" />
                <asp:TemplateField HeaderText="計畫">
                    <ItemTemplate><%# PlanCodeFormat(Eval("AtsbPlanCode") + "", Eval("AtsbBgtYear") + "") %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="AtsbTrustSubsidyName" HeaderText="計畫名稱" />
                <asp:TemplateField HeaderText="單位">
                    <ItemTemplate><%# DepParNameFormat((Eval("BtsbWorkUnitNo") ?? Eval("CtsbWorkUnitNo")) + "") %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="CtsbWorkUserNo" HeaderText="承辦人" />
                <asp:BoundField DataField="CtsbMarkDate" HeaderText="預撥日期" DataFormatString="{0:yyyy/MM/dd}" />
                <asp:BoundField DataField="CtsbMoney" HeaderText="預撥金額" DataFormatString="{0:N0}" />
                <asp:BoundField DataField="CtsbMemo" HeaderText="摘要" />
                <asp:TemplateField HeaderText="審核日期">
                    <ItemTemplate><span class="passDate"><%# PassDateFormat(Eval("CtsbPassDTime") + "", Eval("CtsbPassFlag") + "") %></span></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="CtsbPassUser" HeaderText="審核人" />
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
        <div id="divWin">
            <input type="button" value="關閉" onclick="MyLibraryJs.JqPluginExt.fnKendoWindowClose()" />
            <iframe id="ifrWin" name="ifrWin"></iframe>
        </div>
    </form>
    <script type="text/javascript">
        // 子視窗(Modify 等)存檔後呼叫 parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose() 關閉
        var MyLibraryJs = { JqPluginExt: { fnKendoWindowClose: function () {
            document.getElementById('divWin').style.display = 'none';
            document.getElementById('ifrWin').src = 'about:blank';
        } } };

        function dataRows() {
            var grid = document.getElementById('GridView1'), rows = [];
            for (var i = 0; grid && i < grid.rows.length; i++) if (grid.rows[i].title) rows.push(grid.rows[i]);
            return rows;
        }

        // 選取列(標記 V)的 tooltip：BtsbYear_BtsbApplyNo_BtsbDecideNo_CtsbPrePayNo_CtsbPrePayYear
        function openWin(page, formStatus, extra) {
            var rows = dataRows().filter(function (r) { return r.getElementsByTagName('a')[0].innerHTML == 'V'; });
            if (rows.length == 0) { alert('請先選取一筆資料'); return; }
            var k = rows[0].title.split('_');
            var keys = { BtsbYear: +k[0], BtsbApplyNo: +k[1], BtsbDecideNo: +k[2], CtsbPrePayNo: +k[3], CtsbPrePayYear: +k[4] };
            document.getElementById('ifrWin').src = page + '?MenuID=' + encodeURIComponent(document.getElementById('hdfMenuID').value)
                + (formStatus ? '&FormStatus=' + encodeURIComponent(formStatus) : '') + (extra || '')
                + '&Keys=' + encodeURIComponent(JSON.stringify(keys));
            document.getElementById('divWin').style.display = 'block';
        }

        // 審核：各預撥的勾選狀態與審核日期送 ajax02
        function setPass() {
            var data = dataRows().map(function (r) {
                var k = r.title.split('_');
                return { PrePayNo: k[3], ApplyNo: k[1], DecideNo: k[2], tsbPrePayYear: k[4],
                    IsCheck: String(r.querySelector('input[type=checkbox]').checked), tsbPassDTime: r.querySelector('.passDate').innerHTML };
            }).filter(function (d) { return d.PrePayNo != '0'; });
            var x = new XMLHttpRequest();
            x.open('POST', 'ajax02.aspx');
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.onload = function () {
                try { alert(JSON.parse(x.responseText).msg); } catch (e) { alert('審核失敗：' + x.status); }
                location.href = location.href + '&WIN=0';
            };
            x.send('Array=' + encodeURIComponent(JSON.stringify(data)));
            return false;
        }

        // 分頁列：依 divPagination 的 PageIndex、PageSize、ItemsCount 畫出各頁連結
        (function () {
            var d = document.getElementById('divPagination');
            var index = +d.getAttribute('PageIndex'), size = +d.getAttribute('PageSize'), count = +d.getAttribute('ItemsCount');
            var q = new URLSearchParams(location.search), html = '共 ' + count + ' 筆　';
            q.delete('selectedIndex'); q.delete('WIN');
            for (var i = 0; i < Math.ceil(count / size); i++) {
                q.set('pageIndex', i);
                html += i == index ? '<b>' + (i + 1) + '</b> ' : '<a href="?' + q.toString() + '">' + (i + 1) + '</a> ';
            }
            d.innerHTML = html;
        })();
    </script>
</body>
</html>
