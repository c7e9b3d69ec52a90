/*
 * Approves and un-approves pre-payments by posting JSON rows to ajax02.aspx through a running web
 * host, then reads the results back with SQL. PassTests runs on the default web fixture. There,
 * approving also sets the matching actPay rows and writes exchange numbers to the OldAcc database.
 * SetPass is shared with PassWithTriggerCopyTests, which runs on its own fixture whose web.config
 * sets UseTriggerCopy to "1". In that fixture only tsbPrePay changes, and actPay is left alone.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>
    /// Approving and un-approving pre-payments from the list: index.aspx's btnsetPass posts its rows to ajax02.aspx,
    /// here posted the same way over HTTP through the running host. web.config: UseTriggerCopy "0", SentVisaDataToAccSys "1".
    /// </summary>
    [Collection("web")]
    public class PassTests
    {
        private readonly WebFixture _web;
        public PassTests(WebFixture web) { _web = web; }

        /// <summary>Posts rows the way index.aspx's setPass() does (decision 1, pre-payment year 115); isCheck null leaves it out.</summary>
        internal static string SetPass(WebFixture web, params object[] applyPrePayIsCheckDate)
        {
            // Each call logs in a new Browser as user02 of unit B02 for year 115, so no cookies
            // carry over between calls.
            var b = new Browser(web);
            b.Login("115", "user02", "B02");
            // The arguments are read four at a time: apply number, pre-payment number, IsCheck,
            // pass date. For example, 22, 1, "true", "115/05/20" becomes
            // {"PrePayNo":"1","ApplyNo":"22","DecideNo":"1","tsbPrePayYear":"115","IsCheck":"true","tsbPassDTime":"115/05/20"}.
            // The count is divided as integers, so a last group of fewer than four values is
            // dropped.
            var rows = Enumerable.Range(0, applyPrePayIsCheckDate.Length / 4).Select(i => applyPrePayIsCheckDate.Skip(4 * i).ToArray()).Select(r =>
                "{\"PrePayNo\":\"" + r[1] + "\",\"ApplyNo\":\"" + r[0] + "\",\"DecideNo\":\"1\",\"tsbPrePayYear\":\"115\","
                + (r[2] == null ? "" : "\"IsCheck\":\"" + r[2] + "\",") + "\"tsbPassDTime\":\"" + r[3] + "\"}");
            // The whole JSON array is URL-escaped into one form field, Array. The response body is
            // returned as is.
            return b.Post("/FrmPrePay_tsbPrePay/ajax02.aspx", "Array=" + Uri.EscapeDataString("[" + string.Join(",", rows) + "]"));
        }

        [Fact]
        public void Ticked_rows_are_approved_unticked_ones_cleared_with_their_payments_and_vouchers()
        {
            // the dates as the list's pass-date column shows them (ROC)
            Assert.Equal("{\"success\":true,\"msg\":\"審核修改完成\"}",
                SetPass(_web, 22, 1, "true", "115/05/20", 1, 1, "True", "115/05/21", 21, 1, "false", "115/05/06"));

            // Both "true" and "True" count as ticked. Row 22 gets flag 1 and the posting user.
            Assert.Equal("1|user02", _web.Scalar("SELECT tsbPassFlag + '|' + tsbPassUser FROM tsbPrePay WHERE tsbApplyNo = 22"));
            // The ROC year 115 is read back as 115 + 1911.
            Assert.Equal(new DateTime(2026, 5, 20), _web.Scalar("SELECT tsbPassDTime FROM tsbPrePay WHERE tsbApplyNo = 22"));
            // The unticked row 21 gets flag 0 and records the user. Its pass date is set to NULL
            // even though a date was posted.
            Assert.Equal("0|user02", _web.Scalar("SELECT tsbPassFlag + '|' + tsbPassUser FROM tsbPrePay WHERE tsbApplyNo = 21"));
            Assert.Equal(DBNull.Value, _web.Scalar("SELECT tsbPassDTime FROM tsbPrePay WHERE tsbApplyNo = 21"));
            // Pre-payment 1 of apply 1 owns payments 1 and 2, so only those are approved. Payment
            // 3 stays 0.
            Assert.Equal("1|1|0", string.Join("|", new[] { 1, 2, 3 }.Select(p => _web.Scalar("SELECT acpPassFlag FROM actPay WHERE acmNo = 1 AND acpPayNo = " + p))));
            Assert.Equal(new DateTime(2026, 5, 21), _web.Scalar("SELECT acpPassDate FROM actPay WHERE acmNo = 1 AND acpPayNo = 2"));
            Assert.Equal("user02", _web.Scalar("SELECT acpUnitPassUser FROM actPay WHERE acmNo = 1 AND acpPayNo = 1"));
            // the pre-payment's two payment lines went to the old accounting system
            Assert.Equal("1150000101,1150000102", _web.Scalar("SELECT MIN(exchNo) + ',' + MAX(exchNo) FROM AccExchNo WHERE acmYear = 115 AND acmNo = 1", "OldAcc"));
            Assert.Equal(2, Convert.ToInt32(_web.Scalar("SELECT COUNT(*) FROM AccExchNo WHERE acmNo = 1", "OldAcc")));

            var list = new Browser(_web);
            list.Login("115", "user02", "B02");
            list.Get("/FrmPrePay_tsbPrePay/index.aspx?MenuID=M002");
            // The list row is found by its title key. Row 22 must render as checked and show the
            // posted date and the user.
            string row22 = Regex.Match(list.Html, "<tr title=\"115_22_1_1_115\">.*?</tr>", RegexOptions.Singleline).Value;
            Assert.Matches("chkBtsbPassFlag[^>]*checked", row22);
            Assert.Contains("115/05/20</span></td><td>user02</td>", row22);
        }

        [Fact]
        public void A_row_without_IsCheck_fails_and_rolls_back_the_rows_before_it()
        {
            // The second row leaves IsCheck out. The whole post fails, and row 3, posted before
            // it, keeps flag 0 and a NULL user.
            string answer = SetPass(_web, 3, 1, "true", "115/05/20", 1, 2, null, "115/05/20");
            Assert.StartsWith("{\"success\":false,\"msg\":", answer);
            Assert.Equal("0", _web.Scalar("SELECT tsbPassFlag FROM tsbPrePay WHERE tsbApplyNo = 3"));
            Assert.Equal(DBNull.Value, _web.Scalar("SELECT tsbPassUser FROM tsbPrePay WHERE tsbApplyNo = 3"));
        }
    }

    /// <summary>The web program on a database that has the copy triggers (UseTriggerCopy "1").</summary>
    public class TriggerCopyWebFixture : WebFixture
    {
        /// <summary>
        /// Passes the appSettings pair to WebFixture, which rewrites that key's value in the copied
        /// web.config.
        /// </summary>
        public TriggerCopyWebFixture() : base("UseTriggerCopy", "1") { }
    }

    /// <summary>
    /// A separate collection makes xUnit start a second, separate web program and database for this
    /// fixture.
    /// </summary>
    [CollectionDefinition("web, UseTriggerCopy 1")]
    public class TriggerCopyWebCollection : ICollectionFixture<TriggerCopyWebFixture> { }

    [Collection("web, UseTriggerCopy 1")]
    public class PassWithTriggerCopyTests
    {
        private readonly TriggerCopyWebFixture _web;
        public PassWithTriggerCopyTests(TriggerCopyWebFixture web) { _web = web; }

        [Fact]
        public void With_trigger_copy_only_the_pre_payment_is_updated_and_a_plain_date_is_read()
        {
            // A plain year-month-day date is accepted as well as the ROC form.
            Assert.Contains("審核修改完成", PassTests.SetPass(_web, 1, 2, "true", "2026-05-22"));
            Assert.Equal(new DateTime(2026, 5, 22), _web.Scalar("SELECT tsbPassDTime FROM tsbPrePay WHERE tsbApplyNo = 1 AND tsbPrePayNo = 2"));
            Assert.Equal("1|user02", _web.Scalar("SELECT tsbPassFlag + '|' + tsbPassUser FROM tsbPrePay WHERE tsbApplyNo = 1 AND tsbPrePayNo = 2"));
            Assert.Equal("0", _web.Scalar("SELECT acpPassFlag FROM actPay WHERE acmNo = 1 AND acpPayNo = 3")); // the database's trigger's job
        }
    }
}
