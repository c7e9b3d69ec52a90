/*
 * Drives the pre-payment list page through the web host with a Browser, signing in and reading
 * rows by the keys in their title attributes. The tests cover the sign-in redirect, the
 * no-permission answer for an unknown menu, and the read-only own-unit view of M001 against the
 * all-units view of M002 with its pass tick boxes. They also cover searching and paging, and which
 * row is marked as selected.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>The pre-payment list (index.aspx) over HTTP through the running host. Rows are named by their tooltip keys.</summary>
    [Collection("web")]
    public class IndexTests
    {
        /// <summary>
        /// The menu ID is appended to this address; further parameters follow with &amp;.
        /// </summary>
        private const string List = "/FrmPrePay_tsbPrePay/index.aspx?MenuID=";
        // unit A01, newest apply word number first: applies 28..21 (22 and 21 with a pre-payment), 2, then 1's two pre-payments
        private static readonly string[] A01Page1 = { "115_28_1_0_0", "115_27_1_0_0", "115_26_1_0_0", "115_25_1_0_0", "115_24_1_0_0",
            "115_23_1_0_0", "115_22_1_1_115", "115_21_1_1_115", "115_2_1_0_0", "115_1_1_2_115" };

        private readonly WebFixture _web;
        public IndexTests(WebFixture web) { _web = web; }

        /// <summary>
        /// Signs in for year 115 as user01 of unit A01 before opening the list, since the page
        /// sends visitors without those session values to the login page.
        /// </summary>
        private Browser Open(string menu)
        {
            var b = new Browser(_web);
            b.Login("115", "user01", "A01");
            b.Get(List + menu);
            return b;
        }

        [Fact]
        public void Without_login_the_list_sends_to_the_login_page_and_back()
        {
            var b = new Browser(_web);
            b.Get(List + "M001");
            // The original address travels along as ReturnUrl, so signing in returns to the list
            // with the same menu.
            Assert.Contains("/Login.aspx?ReturnUrl=", b.Url);
            b.Login("115", "user01", "A01");
            Assert.Contains(List + "M001", b.Url);
            Assert.Equal(A01Page1, b.RowKeys());
        }

        [Fact]
        public void Unknown_menu_answers_no_permission()
        {
            // M999 is not in sysMenu, so the page writes the no-permission message and ends before
            // the grid is rendered.
            var b = Open("M999");
            Assert.Contains("您沒有權限進入此單元。", b.Html);
            Assert.DoesNotContain("GridView1", b.Html);
            // The message is Chinese text, so the response must declare UTF-8.
            Assert.Contains("charset=utf-8", b.Headers["Content-Type"]);
        }

        [Fact]
        public void Mod1_shows_own_unit_read_only_and_pages()
        {
            var b = Open("M001");
            Assert.Equal(A01Page1, b.RowKeys());
            Assert.Contains("[0101] 藝文活動補助", b.Html);
            Assert.Contains("預算科", b.Html);
            // Eleven rows with ten per page make two pages, so page 1 holds only the last of apply
            // 1's pre-payments.
            Assert.Matches("<div id=\"divPagination\"[^>]*ItemsCount=\"11\"", b.Html);
            // Read-only means no set-pass button, a disabled unit drop-down and every pass tick
            // box disabled.
            Assert.DoesNotContain("btnsetPass", b.Html);
            Assert.Matches("<select[^>]*id=\"ddlCtsbWorkUnitNo\"[^>]*disabled", b.Html);
            Assert.All(Regex.Matches(b.Html, "<input[^>]*chkBtsbPassFlag[^>]*>").Cast<Match>(), m => Assert.Contains("disabled", m.Value));

            b.Get(List + "M001&pageIndex=1");
            Assert.Equal(new[] { "115_1_1_1_115" }, b.RowKeys());
        }

        [Fact]
        public void Mod2_shows_all_units_with_tick_boxes_and_the_set_pass_button()
        {
            var b = Open("M002");
            // With all units shown, apply 3 of unit B02 joins the list and pushes apply 1's two
            // pre-payments onto the second page.
            Assert.Equal(A01Page1.Take(8).Concat(new[] { "115_3_1_1_115", "115_2_1_0_0" }), b.RowKeys());
            Assert.Contains("id=\"btnsetPass\"", b.Html);
            Assert.DoesNotMatch("<input[^>]*chkBtsbPassFlag[^>]*disabled", b.Html);
            // At least one tick box is checked, because apply 21 is already passed.
            Assert.Matches("<input[^>]*chkBtsbPassFlag[^>]*checked", b.Html); // apply 21 is passed
            b.Get(List + "M002&pageIndex=1");
            Assert.Equal(new[] { "115_1_1_2_115", "115_1_1_1_115" }, b.RowKeys());

            // Click posts the form with the named button and the given field values; choosing unit
            // B02 leaves only apply 3.
            b.Click("btnSearch2", "ddlCtsbWorkUnitNo", "B02");
            Assert.Equal(new[] { "115_3_1_1_115" }, b.RowKeys());
        }

        [Fact]
        public void Search_by_apply_word_number_and_month_clear_and_keep_the_search_while_paging()
        {
            var b = Open("M001");
            b.Click("btnSearch", "txtAtsbApplyWordNum", "1140000009"); // apply 1's previous word number
            Assert.Equal(new[] { "115_1_1_2_115", "115_1_1_1_115" }, b.RowKeys());
            b.Click("btnSearchClear");
            // Clearing empties the word number box, and searching with it empty gives back the
            // full first page.
            Assert.DoesNotMatch("id=\"txtAtsbApplyWordNum\"[^>]*value=", b.Html);
            b.Click("btnSearch");
            Assert.Equal(A01Page1, b.RowKeys());

            b.Click("btnSearch2", "ddlCtsbMarkDate", "2026/05");
            Assert.Equal(new[] { "115_22_1_1_115", "115_21_1_1_115" }, b.RowKeys());
            b.Get(List + "M001&pageIndex=0");   // the pager's links keep the search
            Assert.Equal(new[] { "115_22_1_1_115", "115_21_1_1_115" }, b.RowKeys());
            b.Get(List + "M001");               // opening the list again starts over
            Assert.Equal(A01Page1, b.RowKeys());
        }

        [Fact]
        public void Select_marks_the_row_that_carries_the_keys()
        {
            var b = Open("M001");
            Assert.Equal(new[] { "115_28_1_0_0" }, SelectedRows(b)); // the first row at first
            // The select links are numbered from 0, so hlkSelect_2 belongs to the third row. Its
            // href is HTML-encoded and has to be decoded before it is requested.
            string href = Regex.Match(b.Html, "hlkSelect_2\" href=\"([^\"]+)\"").Groups[1].Value;
            b.Get(WebUtility.HtmlDecode(href));                       // the third row's link, as a browser reads it
            Assert.Equal(new[] { "115_26_1_0_0" }, SelectedRows(b));
            b.Get(List + "M001&selectedIndex=12");                     // a two-digit index in the address
            // This link is built on a page whose address already holds selectedIndex=12. It must
            // still select the third row, so the old two-digit value has to be replaced whole, not
            // in part.
            b.Get(WebUtility.HtmlDecode(Regex.Match(b.Html, "hlkSelect_2\" href=\"([^\"]+)\"").Groups[1].Value));
            Assert.Equal(new[] { "115_26_1_0_0" }, SelectedRows(b));
        }

        /// <summary>
        /// A selected row is a tr whose first cell holds a link with the text V; its title gives
        /// the row key.
        /// </summary>
        private static string[] SelectedRows(Browser b)
        {
            return Regex.Matches(b.Html, "<tr title=\"([^\"]+)\">\\s*<td><a[^>]*>V</a>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
