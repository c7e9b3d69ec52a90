/*
 * Drives PrePayPrint2.aspx like a browser for pre-payment 115-1-1 115/1. It posts the page's form
 * back with note fields, a line choice, or a save or clear button. The results are checked in two
 * places: in the page HTML, and in actPayAtt row counts per line, read through Notes. Ticked reads
 * which note checkboxes the page renders as checked. The dropdown values, such as 1_1_1, pick
 * which line the page shows.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>
    /// PrePayPrint2 (黏存單附件) over HTTP: the notes of the lines of pre-payment 115-1-1 115/1
    /// (rows.sql: line 1 has two notes, line 2 one). The literal's inputs are posted by name as a browser sends them.
    /// </summary>
    [Collection("web")]
    public class PrePayPrint2Tests
    {
        /// <summary>
        /// Keys is the same URL-escaped JSON key set that the other pre-payment pages take.
        /// </summary>
        private const string Page = "/FrmPrePay_tsbPrePay/PrePayPrint2.aspx?MenuID=M002&Keys="
            + "%7B%22BtsbYear%22%3A115%2C%22BtsbApplyNo%22%3A1%2C%22BtsbDecideNo%22%3A1%2C%22CtsbPrePayNo%22%3A1%2C%22CtsbPrePayYear%22%3A115%7D";
        /// <summary>
        /// The dropdown's posted field name. Setting it switches the line shown.
        /// </summary>
        private const string Ddl = "FormView1$ddlPrePay";
        private readonly WebFixture _web;
        public PrePayPrint2Tests(WebFixture web) { _web = web; }

        private Browser Open()
        {
            var b = new Browser(_web);
            b.Login("115", "user01", "A01");
            b.Get(Page);
            return b;
        }

        private static string Ticked(string html)
        {
            // Matches checkbox inputs written with an uppercase CHECKED and single-quoted
            // attributes whose names begin with ##InputName. It returns the name suffixes joined
            // by commas, or "" when none are ticked.
            return string.Join(",", Regex.Matches(html, "<input\\s+CHECKED\\s+type='checkbox' name='##InputName(\\w+)'").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        private int Notes(int line)
        {
            // The line number is used both as acmNo1 and as acpPayNo.
            return Convert.ToInt32(_web.Scalar("SELECT COUNT(*) FROM actPayAtt WHERE acmYear = 115 AND acmNo = 1 AND acpPayYear = 115 AND acmNo1 = " + line + " AND acpPayNo = " + line));
        }

        [Fact]
        public void Save_keeps_the_ticked_notes_of_the_line_and_clear_brings_back_the_blank_form()
        {
            var b = Open();
            Assert.Contains("<span id=\"FormView1_lbltsbApplyWordNum\">1150000001</span>", b.Html);
            Assert.Contains("<option selected=\"selected\" value=\"1_1_1\">1. [甲協會]</option>", b.Html);
            Assert.Contains("<td>附件</td><td >&nbsp;原案簽准文件&nbsp;<b>合約資料</b></td>", b.Html);

            // The arguments are the button, then name/value pairs. Browser's form reader only
            // reads double-quoted attributes, so it cannot see the single-quoted note inputs. They
            // must be posted here by name. Two of them are sent empty.
            b.Click("btnSave", "##InputNameAtm2_1", "合約資料", "##InputNameAtm5_1", "其他", "##InputNameAtm5_2", "O'Neil 工程照片",
                "##InputNameBtm2_1", "入帳戶帳號：", "##InputNameBtm2_2", "0123456789", "##InputNameBtm4_2", "", "##InputNameBtm1_1", "");
            Assert.Contains("alert(\"儲存成功，請重新點選列印\")", b.Html);
            Assert.Equal(9, Notes(1));
            b.Get(Page);
            // After a reload, only the three fields with text are ticked. The apostrophe in
            // Atm5_2's text comes back HTML-encoded.
            Assert.Equal("Atm2_1,Atm5_1,Btm2_1", Ticked(b.Html));
            Assert.Contains("name='##InputNameAtm5_2' size='50' value='O&#39;Neil 工程照片'", b.Html);
            Assert.Contains("name='##InputNameBtm2_2' value='0123456789'", b.Html);

            // choosing line 2 (the list posts back) shows its own note
            b.Click("__EVENTTARGET", Ddl, "2_2_2");
            Assert.Contains("<td>附件</td><td >&nbsp;繳費收據</td>", b.Html);

            b.Click("btnClear", Ddl, "1_1_1");
            Assert.Contains("alert(\"刪除成功，請重新點選列印\")", b.Html);
            Assert.Contains("<td>附件資料</td>", b.Html);
            Assert.Equal("", Ticked(b.Html));
            Assert.Equal(0, Notes(1));
            Assert.Equal(1, Notes(2));
        }

        [Fact]
        public void A_save_that_fails_is_alerted_and_keeps_the_notes()
        {
            var b = Open();
            b.Click("btnSave", Ddl, "2_2_2"); // without the literal's text fields
            Assert.Matches("alert\\(\"[^\"]+\"\\)", b.Html);
            Assert.DoesNotContain("儲存成功", b.Html);
            Assert.Contains("<td>附件</td><td >&nbsp;繳費收據</td>", b.Html);
            Assert.Equal(1, Notes(2));
        }
    }
}
