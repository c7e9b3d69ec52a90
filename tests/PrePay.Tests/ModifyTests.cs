/*
 * Drives Modify.aspx through the web host for new, edit, view and delete, using year 113 rows.
 * Pages are opened with the same query the list builds, and decision lines are posted as the
 * page's script would fill them. Results are read back from the GridView1 table and from the TSB
 * and OldAcc databases. The tests check that lines stay in the page until saved, and each refusal:
 * a duplicate line, an amount over the decision line, a line with a voucher, a save over the
 * budget or over the balance, and money paid back. They also check that a failing OldAcc exchange
 * table stops a delete without removing rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>Modify.aspx over HTTP, opened as the list opens it (MenuID, FormStatus, the row's Keys), year 113 rows of web.sql.</summary>
    [Collection("web")]
    public class ModifyTests
    {
        private readonly WebFixture _web;
        public ModifyTests(WebFixture web) { _web = web; }

        /// <summary>
        /// FormStatus carries the Chinese action name and is escaped. extra goes in before Keys, as
        /// with "&amp;formStatus1=Delete". In the Keys JSON a pre-payment number of 0 goes with a
        /// pre-payment year of 0; otherwise the year is 113.
        /// </summary>
        public static Browser Open(WebFixture web, string status, int apply, int prePayNo, string extra = "")
        {
            var b = new Browser(web);
            b.Login("113", "user01", "A01");
            b.Get("/FrmPrePay_tsbPrePay/Modify.aspx?MenuID=M002&FormStatus=" + Uri.EscapeDataString(status) + extra + "&Keys=" + Uri.EscapeDataString(
                "{\"BtsbYear\":113,\"BtsbApplyNo\":" + apply + ",\"BtsbDecideNo\":1,\"CtsbPrePayNo\":" + prePayNo + ",\"CtsbPrePayYear\":" + (prePayNo == 0 ? 0 : 113) + "}"));
            return b;
        }

        /// <summary>The Panel2 fields of a decision line as the page's script fills them from ajax01, with the amount to pre-pay.</summary>
        public static string[] Line(int seq, string payee, string outlay, string max, string money)
        {
            // The array alternates field name and value. The decide seq fills both the line
            // drop-down and its seq box, and the payee fills both number and name. txttsbMoney
            // takes the decision line's amount and txttsbMoney1 the amount to pre-pay.
            return new[] { "ddlApplyDtlData", seq.ToString(), "txtEtsbApplySeq", seq.ToString(), "txtEtsbPayeeNo", payee, "txtEtsbPayeeName", payee,
                "ddloulOutlayCode", outlay, "txttsbMoney", max, "txttsbMoney1", money };
        }

        public static string[][] Grid(Browser b)
        {
            // Singleline lets .*? cross line breaks, and the lazy match stops at the grid's first
            // closing table tag.
            string grid = Regex.Match(b.Html, "id=\"GridView1\".*?</table>", RegexOptions.Singleline).Value;
            // Only rows starting with td are read, so the header row is skipped. The first twelve
            // cells of each row are kept as raw inner HTML.
            return Regex.Matches(grid, "<tr>\\s*(<td.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(c => c.Groups[1].Value).Take(12).ToArray())
                .Where(r => r.Length > 1).ToArray(); // not the empty-data row
        }

        /// <summary>
        /// Returns the whole input tag, so tests look for a value="..." text inside it.
        /// </summary>
        private static string Value(Browser b, string id) { return Regex.Match(b.Html, "<input[^>]*id=\"FormView1_" + id + "\"[^>]*>").Value; }

        /// <summary>Runs a step while the old accounting system fails (its exchange table is away), then makes the table anew.</summary>
        private void OldAccFailing(Action step)
        {
            // Runs the DDL through Scalar. Without AccExchNo, every OldAcc exchange call fails.
            _web.Scalar("DROP TABLE AccExchNo", "OldAcc");
            // The table is recreated from oldacc.sql in finally, so a step that throws still
            // leaves the table in place for later tests.
            try { step(); }
            finally { _web.Scalar(File.ReadAllText(Path.Combine(DatabaseFixture.Root, "stubs/sqlserver/oldacc.sql")), "OldAcc"); }
        }

        [Fact]
        public void New_from_a_decision_keeps_its_lines_in_the_page_until_saved()
        {
            // Apply 31 has three decision lines. The new page proposes pre-payment number 1 and
            // copies the decision memo.
            var b = Open(_web, "新增", 31, 0);
            Assert.Contains("預撥資料新增作業", b.Html);
            Assert.Contains("value=\"1\"", Value(b, "txtCtsbPrePayNo"));
            Assert.Contains("value=\"甲核定\"", Value(b, "txtCtsbMemo"));
            Assert.Equal(new[] { "1 0201 一般事務費 甲協會", "2 0202 國內旅費 甲協會", "3 0201 一般事務費 乙協會" },
                Regex.Matches(b.Html, "<option[^>]*value=\"\\d\">(\\d [^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value));
            string page = b.Url;

            // ajax01 answers with a bare JSON object giving the payee and the outlay codes offered
            // for a line.
            b.Get("/FrmPrePay_tsbPrePay/ajax01.aspx?ApplyNo=31&DecideNo=1&DecideSeq=3");
            Assert.Contains("\"tsbPayeeName\":\"乙協會\"", b.Html);
            Assert.Contains("\"codOutlayCodeItem\":[{\"IText\":\"0201 一般事務費\",\"Ivalue\":\"0201\"},{\"IText\":\"0202 國內旅費\",\"Ivalue\":\"0202\"}]", b.Html);
            Assert.StartsWith("{", b.Html);

            // Reopens the form, since the next Click must post from Modify.aspx and not from the
            // ajax answer.
            b.Get(new Uri(page).PathAndQuery);
            b.Click("btnAddApplyDtl", Line(1, "11111111", "0201", "40000", "25000"));
            // The last two of the twelve cells are the decision amount and the pre-paid amount,
            // formatted with thousands separators.
            Assert.Equal(new[] { new[] { "1", "1", "11111111", "11111111", "0201 一般事務費", "0101 藝文活動補助", "預算科", "公務預算", "經常門", "文化藝術補助", "40,000", "25,000" } }, Grid(b));
            // The header total txtCtsbMoney follows the grid's sum, here 25000.
            Assert.Contains("value=\"25000", Value(b, "txtCtsbMoney"));
            // Adding the same decision line a second time is refused.
            b.Click("btnAddApplyDtl", Line(1, "11111111", "0201", "40000", "25000"));
            Assert.Contains("已新增該筆資料，不可重複新增", b.Html);
            // 30001 against a line of 30000 is refused, and the grid keeps its single row.
            b.Click("btnAddApplyDtl", Line(2, "11111111", "0202", "30000", "30001"));
            Assert.Contains("預撥金額不可大於核定明細金額", b.Html);
            Assert.Single(Grid(b));
            b.Click("btnModifyApplyDtl", Line(1, "11111111", "0202", "40000", "40000"));
            Assert.Equal(new[] { "0202 國內旅費", "40,000" }, new[] { Grid(b)[0][4], Grid(b)[0][11] });
            Assert.Contains("value=\"40000", Value(b, "txtCtsbMoney"));
            b.Click("btnDeleteApplyDtl", Line(1, "11111111", "0202", "40000", "40000"));
            Assert.Empty(Grid(b));
        }

        [Fact]
        public void Edit_view_and_delete_view_show_the_lines_and_a_line_with_a_voucher_stays()
        {
            // Each variant gives FormStatus, the extra query and the expected title: 修改 edits, 刪除
            // alone views, and 刪除 with formStatus1=Delete deletes.
            foreach (var v in new[] { new[] { "修改", "", "預撥資料修改作業" }, new[] { "刪除", "", "預撥資料檢視作業" }, new[] { "刪除", "&formStatus1=Delete", "預撥資料刪除作業" } })
            {
                var b = Open(_web, v[0], 32, 1, v[1]);
                Assert.Contains(v[2], b.Html);
                Assert.Equal(new[] { "20,000", "30,000" }, Grid(b).Select(r => r[11]));
                // The save and add-line buttons appear only when editing; the delete button
                // appears only when formStatus1 is given.
                Assert.Equal(v[0] == "修改", b.Html.Contains("name=\"btnSave\""));
                Assert.Equal(v[1] != "", b.Html.Contains("name=\"btnDelete\""));
                Assert.Equal(v[0] == "修改", b.Html.Contains("name=\"btnAddApplyDtl\""));
                if (v[0] != "修改") continue;
                _web.Scalar("INSERT INTO AccExchNo (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, acpPayNo1, exchNo) VALUES (113, 32, 2, 113, 2, 0, '1130003202')", "OldAcc");
                b.Click("btnDeleteApplyDtl", Line(2, "33333333", "0202", "30000", "30000"));
                // The refusal names the voucher number; the line stays, and the OldAcc row is left
                // untouched.
                Assert.Contains("已開立傳票，禁止移除報支資料，傳票號碼為1130000088", b.Html);
                Assert.Equal(2, Grid(b).Length);
                Assert.Equal(1, Convert.ToInt32(_web.Scalar("SELECT COUNT(*) FROM AccExchNo WHERE acmNo = 32", "OldAcc"))); // the refused line's stays
                OldAccFailing(() => b.Click("btnDeleteApplyDtl", Line(1, "33333333", "0201", "20000", "20000")));
                Assert.Contains("AccExchNo", b.Html);
                Assert.Equal(2, Grid(b).Length);
            }
            // Apply 99 has no decision, so a new page shows this message instead of the form.
            Assert.Contains("無相關資料，請確認是否已登打核定資料", Open(_web, "新增", 99, 0).Html);
        }

        [Fact]
        public void Saves_a_new_pre_payment_with_a_pay_number_per_payee_edits_it_and_refuses_over_the_balance_or_the_budget()
        {
            // Reads the pay number given to each decision line of apply 33; null means the line
            // was not saved.
            Func<int, object> payNo = seq => _web.Scalar("SELECT tsbPayNoMapping FROM tsbPrePayDtl WHERE tsbYear = 113 AND tsbApplyNo = 33 AND tsbDecideSeq = " + seq);
            var b = Open(_web, "新增", 33, 0);
            b.Click("btnAddApplyDtl", Line(1, "44444444", "0201", "40000", "10000"));
            b.Click("btnAddApplyDtl", Line(2, "44444444", "0202", "30000", "20000"));
            b.Click("btnAddApplyDtl", Line(3, "55555555", "0201", "30000", "30000"));
            // A budget of 39999 for plan 0101 and outlay 0201 is below the 40000 that the two 0201
            // lines ask (10000 + 30000), so the save is refused and nothing is written.
            _web.Scalar("INSERT INTO actBudget (bgtYear, bgtPlanCode, bgtOutlayCode, bgtMonth, bgtMoney) VALUES (113, '0101', '0201', 1, 39999)");
            string page = b.Url;
            b.Click("btnSave", "ddloulOutlayCode", "0201");
            Assert.Contains("年度預算不足：計畫 0101 用途別 0201 預算 39,999 元", b.Html);
            Assert.Null(payNo(1));
            _web.Scalar("DELETE FROM actBudget WHERE bgtYear = 113");
            b.Click("btnSave", "ddloulOutlayCode", "0201");
            Assert.Contains("alert('資料更新成功！')", b.Html);
            Assert.Equal(new object[] { 1, 1, 2 }, new[] { payNo(1), payNo(2), payNo(3) });

            b = Open(_web, "修改", 33, 1);
            Assert.Equal(new[] { "10,000", "20,000", "30,000" }, Grid(b).Select(r => r[11]));
            b.Click("btnModifyApplyDtl", Line(2, "44444444", "0202", "30000", "25000"));
            _web.Scalar("INSERT INTO actBudget (bgtYear, bgtPlanCode, bgtOutlayCode, bgtMonth, bgtMoney) VALUES (113, '0101', '0201', 1, 39999)");
            b.Click("btnSave", "ddloulOutlayCode", "0202");           // lines 1 and 3 are over it, not the last line saved (2)
            Assert.Contains("年度預算不足：計畫 0101 用途別 0201 預算 39,999 元", b.Html);
            _web.Scalar("DELETE FROM actBudget WHERE bgtYear = 113");
            b.Click("btnSave", "ddloulOutlayCode", "0202");
            Assert.Contains("alert('資料更新成功！')", b.Html);
            // Payment 1's AP amount covers the two lines of payee 44444444: 10000 + 25000 = 35000.
            Assert.Equal(65000m, _web.Scalar("SELECT tsbMoney FROM tsbPrePay WHERE tsbYear = 113 AND tsbApplyNo = 33"));
            Assert.Equal(35000m, _web.Scalar("SELECT vpyMoney FROM apVPY WHERE acmYear = 113 AND acmNo = 33 AND acpPayNo = 1")); // AP: lines 1 and 2

            b = Open(_web, "新增", 33, 1);                          // a second pre-payment: line 3 is already paid in full
            b.Click("btnAddApplyDtl", Line(3, "55555555", "0201", "30000", "1"));
            b.Click("btnSave", "ddloulOutlayCode", "0201");
            // The balance check refuses even 1 on a fully paid line, and no second tsbPrePay row
            // or extra apvPya row appears.
            Assert.Contains("核定明細號:3可用預撥餘額已超過1 元", b.Html);
            Assert.Equal(1, _web.Scalar("SELECT COUNT(*) FROM tsbPrePay WHERE tsbYear = 113 AND tsbApplyNo = 33"));
            Assert.Equal(3, _web.Scalar("SELECT COUNT(*) FROM apvPya WHERE acmYear = 113 AND acmNo = 33"));
        }

        [Fact]
        public void Deletes_a_pre_payment_with_its_lines_copies_and_attachments_but_not_one_with_money_paid_back()
        {
            // Counts the rows of apply 34 in a table, keyed by tsbYear and tsbApplyNo for tsb
            // tables and by acmYear and acmNo for the others.
            Func<string, object> count = table => _web.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + (table.StartsWith("tsb") ? "tsbYear = 113 AND tsbApplyNo" : "acmYear = 113 AND acmNo") + " = 34");
            var b = Open(_web, "刪除", 34, 2, "&formStatus1=Delete");
            // Pre-payment 2 has money paid back, so the delete is refused with the row's key, and
            // every table keeps its rows: 2, 3, 3, 3, 3.
            b.Click("btnDelete");
            Assert.Contains("已有繳回資料，請檢查：113_34_1_1_1_113_2", b.Html);
            Assert.Equal(new object[] { 2, 3, 3, 3, 3 }, new[] { "tsbPrePay", "tsbPrePayDtl", "apvPya", "apVPY", "actPayAtt" }.Select(count));

            b = Open(_web, "刪除", 34, 1, "&formStatus1=Delete");
            // With OldAcc failing, the delete reports the error and none of the five tables loses
            // a row.
            OldAccFailing(() => b.Click("btnDelete"));
            Assert.Contains("AccExchNo", b.Html);
            Assert.DoesNotContain("刪除成功", b.Html);
            Assert.Equal(new object[] { 2, 3, 3, 3, 3 }, new[] { "tsbPrePay", "tsbPrePayDtl", "apvPya", "apVPY", "actPayAtt" }.Select(count));
            // The page is opened afresh before the retry.
            b = Open(_web, "刪除", 34, 1, "&formStatus1=Delete");
            b.Click("btnDelete");
            Assert.Contains("alert('刪除成功！')", b.Html);
            // Pre-payment 1 goes with its two lines, AP copies and attachments. What remains
            // belongs to pre-payment 2, whose attachment is on pay number 3.
            Assert.Equal(new object[] { 1, 1, 1, 1, 1 }, new[] { "tsbPrePay", "tsbPrePayDtl", "apvPya", "apVPY", "actPayAtt" }.Select(count));
            Assert.Equal(3, _web.Scalar("SELECT acpPayNo FROM actPayAtt WHERE acmYear = 113 AND acmNo = 34"));
        }
    }
}
