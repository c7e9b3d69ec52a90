/*
 * Opens PrePayPrint.aspx for pre-payments of apply 1 and chooses a print form in RdbSelect. It
 * then presses btnExcel or btnPDF and reads the returned .xls with NPOI. Export checks the
 * download's file name and turns the first sheet into rows of cell strings. Row 0 holds the field
 * names, and each later row holds one record.
 */
using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>PrePayPrint.aspx over HTTP: the two export buttons send the chosen print form as an .xls, read back with NPOI.</summary>
    [Collection("web")]
    public class PrintTests
    {
        /// <summary>
        /// The header row of the voucher sheet form. Both tests expect it.
        /// </summary>
        private static readonly string[] Form01 = { "AtsbApplyWordNum", "tsbPlanCode", "AtsbPlanCode", "tsbOutlayCode01", "tsbOutlayCode03", "CtsbMoney", "tsbMemo", "Mark" };
        private readonly WebFixture _web;
        public PrintTests(WebFixture web) { _web = web; }

        // apply 1's pre-payment 1 has two lines (line 2 audited), pre-payment 2 one line (not audited)
        private Browser Open(int prePayNo, string menu = "M001")
        {
            var b = new Browser(_web);
            b.Login("115", "user01", "A01");
            b.Get("/FrmPrePay_tsbPrePay/PrePayPrint.aspx?MenuID=" + menu + "&Keys=" + Uri.EscapeDataString(
                "{\"BtsbYear\":115,\"BtsbApplyNo\":1,\"BtsbDecideNo\":1,\"CtsbPrePayNo\":" + prePayNo + ",\"CtsbPrePayYear\":115}"));
            return b;
        }

        /// <summary>Presses an export button with the print form chosen; the download's name and the cells of its rows.</summary>
        private static string[][] Export(Browser b, string button, string form, string file)
        {
            // Click rebuilds the form from the page in b, so b must still hold the HTML page and
            // not an earlier download.
            b.Click(button, "FormView1$RdbSelect", form);
            Assert.Equal("attachment; filename=" + file, b.Headers["Content-Disposition"]);
            var sheet = new HSSFWorkbook(new MemoryStream(b.Body)).GetSheetAt(0);
            // Reads every row from 0 to LastRowNum and turns each cell into text with ToString.
            return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r).Cells.Select(c => c.ToString()).ToArray()).ToArray();
        }

        [Fact]
        public void Two_line_pre_payment_exports_the_voucher_sheet_with_the_audit_mark_and_the_account_list()
        {
            var b = Open(1);
            Assert.Contains(">1150000001</span>", b.Html);
            Assert.Contains("value=\"科目清單\"", b.Html);
            var rows = Export(b, "btnExcel", "支出憑證黏存單", "ReportPrePay01.xls");
            Assert.Equal(Form01, rows[0]);
            // With two lines, the voucher sheet has a single data row. It shows 詳清單 instead of
            // codes, leaves the outlay columns empty, and totals 210000, which is 60000 + 150000
            // from rows 1 and 2 below.
            Assert.Equal(new[] { "1150000001", "詳清單", "", "", "", "210000.0000", "第一次預撥", " 就地審計案件   預付費用" }, rows.Skip(1).Single());

            // A new Open is needed here. After the first export, the Browser's Html is the
            // spreadsheet's bytes, so there is no form left to post.
            rows = Export(Open(1), "btnPDF", "科目清單", "ReportPrePay02P.xls");
            Assert.Equal(new[] { "AtsbApplyWordNum", "BtsbWorkUnitNo", "tsbPlanCode", "AtsbPlanCode", "tsbOutlayCode01", "tsbOutlayCode03",
                "BtsbMoney", "tsbMemo", "CtsbMarkDate", "TotalMoney", "AtsbYear" }, rows[0]);
            Assert.Equal(new[] { "1150000001", "", "文化發展計畫", "藝文活動補助", "業務費", "一般事務費", "60000.0000", "第一次預撥", "115年2月28日", "210000.0000", "115" }, rows[1]);
            Assert.Equal(new[] { "業務費", "國內旅費", "150000.0000" }, rows[2].Skip(4).Take(3));
            // The sheet holds the header and one row per line.
            Assert.Equal(3, rows.Length);
        }

        [Fact]
        public void One_line_pre_payment_offers_only_the_voucher_sheet_named_by_its_codes()
        {
            var b = Open(2);
            // A one-line pre-payment does not offer the account list choice. The PDF button's file
            // name ends in P.
            Assert.DoesNotContain("科目清單", b.Html);
            var rows = Export(b, "btnPDF", "支出憑證黏存單", "ReportPrePay01P.xls");
            Assert.Equal(Form01, rows[0]);
            Assert.Equal(new[] { "1150000001", "文化發展計畫", "藝文活動補助", "業務費", "一般事務費", "60000.0000", "第二次預撥", "   預付費用" }, rows[1]);

            // The unknown menu M999 gets the no-permission message instead of the page.
            Assert.Contains("您沒有權限進入此單元。", Open(2, "M999").Html);
        }
    }
}
