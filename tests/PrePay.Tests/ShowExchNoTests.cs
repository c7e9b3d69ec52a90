/*
 * Opens showExchNo.aspx with the same Keys JSON that the list builds, and reads its table rows as
 * arrays of cell text. One test checks each line's voucher columns, the total field, and the
 * no-data case. The other checks the redirect sent when no one is logged in.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>showExchNo.aspx over HTTP, opened the way the list's 傳票號碼 button opens it (MenuID and the row's Keys as JSON).</summary>
    [Collection("web")]
    public class ShowExchNoTests
    {
        private readonly WebFixture _web;
        public ShowExchNoTests(WebFixture web) { _web = web; }

        private static string Page(int year, int apply, int prePayNo)
        {
            // The decision is always 1, and the pre-payment year is the same as the apply year.
            return "/FrmPrePay_tsbPrePay/showExchNo.aspx?MenuID=M001&Keys=" + Uri.EscapeDataString(
                "{\"BtsbYear\":" + year + ",\"BtsbApplyNo\":" + apply + ",\"BtsbDecideNo\":1,\"CtsbPrePayNo\":" + prePayNo + ",\"CtsbPrePayYear\":" + year + "}");
        }

        private static string[][] Lines(string html)
        {
            // Only rows whose first child is a td are taken, so rows made only of th cells are
            // skipped. &nbsp; is removed from each cell, so a blank cell compares as "".
            return Regex.Matches(html, "<tr>\\s*(<td.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(c => c.Groups[1].Value.Replace("&nbsp;", "")).ToArray())
                .ToArray();
        }

        [Fact]
        public void Shows_each_line_with_its_voucher_and_the_lines_for_the_total()
        {
            var b = new Browser(_web);
            b.Login("115", "user01", "A01");
            b.Get(Page(114, 6, 1));
            Assert.Equal(new[] {
                new[] { "1", "戊協會", "1,500", "", "", "", "" },
                new[] { "2", "己基金會", "6,000", "1140000099", "2025/03/03", "2025/03/04", "1140000006-3" } }, Lines(b.Html));
            Assert.Contains("id=\"txtTotaltsbPreMoney\"", b.Html); // filled on the page from the amount cells (td.money)
            Assert.Equal(2, Regex.Matches(b.Html, "<td class=\"money\">").Count);

            b.Get(Page(115, 21, 1));                               // a pre-payment without lines
            // A pre-payment with no lines gives one row holding the no-data message.
            Assert.Equal(new[] { new[] { "查無資料" } }, Lines(b.Html));
        }

        [Fact]
        public void Without_login_the_child_window_sends_its_top_window_to_the_login_page()
        {
            var b = new Browser(_web);
            b.Get(Page(114, 6, 1));
            // Without a session the page body is only this script, which redirects the top window.
            Assert.Equal("<script type=\"text/javascript\">top.location.href = \"/Login.aspx\";</script>", b.Html);
        }
    }
}
