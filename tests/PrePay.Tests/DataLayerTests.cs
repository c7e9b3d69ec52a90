/*
 * Exercises the pre-payment data layers directly against the TSB database that DatabaseFixture
 * starts, with no web host in between. Each test builds its own service, Biz or DAT object and
 * checks the counts, keys and amounts expected from the seeded rows. Several tests write: pass
 * flags, attachment deletes and an actWay row. The "db" collection shares one fixture, so those
 * writes stay visible to later tests in the same run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PrePay.Biz;
using PrePay.DAT;
using PrePay.Domain.DTOs;
using PrePay.Repository;
using PrePay.Service;
using shareFunction01;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>The data layers (Repository, Service, DAT, Biz) against the stand-in, as the pages call them.</summary>
    [Collection("db")]
    public class DataLayerTests
    {
        /// <summary>
        /// One fixture serves the whole collection, so every test here shares the same database and
        /// sees earlier writes.
        /// </summary>
        private readonly DatabaseFixture _db;
        public DataLayerTests(DatabaseFixture db) { _db = db; }

        /// <summary>
        /// Builds a new repository and service on each call, using the TSB connection string and
        /// the "SQLServer" provider name; nothing is cached between calls.
        /// </summary>
        private tsbPrePayService Service()
        {
            return new tsbPrePayService(new tsbPrePayRepository(_db.ConnectionString("TSB"), "SQLServer"));
        }

        /// <summary>
        /// pageIndex counts from zero, and total is the count across all pages, not the size of the
        /// page returned. The sort text is passed as given: newest apply word number first, then
        /// the higher pre-payment number first within one apply.
        /// </summary>
        private List<tsbPrePayDTO> Page(Dictionary<string, string> search, int pageIndex, int pageSize, out int total)
        {
            return Service().SelectDataWithSearchByPage(search, "AtsbApplyWordNum DESC , CtsbPrePayNo DESC  ", pageIndex, pageSize, out total).ToList();
        }

        [Fact]
        public void List_groups_the_lines_of_a_pre_payment_filters_by_year_and_pages()
        {
            int total;
            // Year 115 has four list rows. A page of three takes the first three in sort order, so
            // first[2] is apply 1150000001's pre-payment 2 (60000), and page 1 holds its remaining
            // pre-payment 1.
            var first = Page(new Dictionary<string, string> { { "BtsbYear", "115" } }, 0, 3, out total);
            Assert.Equal(4, total);
            Assert.Equal(new[] { "1150000003", "1150000002", "1150000001" }, first.Select(x => x.AtsbApplyWordNum));
            Assert.Equal(2, first[2].CtsbPrePayNo);
            Assert.Equal(60000m, first[2].CtsbMoney);
            var second = Page(new Dictionary<string, string> { { "BtsbYear", "115" } }, 1, 3, out total);
            Assert.Equal(1, second.Single().CtsbPrePayNo);
            Assert.Equal(new DateTime(2026, 3, 5), second.Single().CtsbMarkDate);
            // The row also carries the apply's previous word number, which the search test below
            // relies on.
            Assert.Equal("1140000009", second.Single().AtsbLastApplyWordNum);
        }

        [Fact]
        public void List_search_filters()
        {
            int total;
            // Each lookup keeps the year filter, adds one field and returns "word/no" strings
            // (apply word number and pre-payment number) for short comparisons.
            Func<string, string, IEnumerable<string>> find = (key, value) =>
                Page(new Dictionary<string, string> { { "BtsbYear", "115" }, { key, value } }, 0, 10, out total)
                    .Select(x => x.AtsbApplyWordNum + "/" + x.CtsbPrePayNo);
            // Searching the apply word number for 1140000009 returns apply 1's two pre-payments,
            // so this filter also matches the previous word number that AtsbLastApplyWordNum
            // shows.
            Assert.Equal(new[] { "1150000001/2", "1150000001/1" }, find("AtsbApplyWordNum", "1140000009"));
            Assert.Equal(new[] { "1150000001/1" }, find("AtsbPlanCode", "0102"));
            Assert.Equal(new[] { "1150000003/1" }, find("CtsbWorkUnitNo", "B02"));
            // The mark date filter takes a year/month text and matches only the pre-payments
            // marked in that month.
            Assert.Equal(new[] { "1150000001/2" }, find("CtsbMarkDate", "2026/04"));
            Assert.Equal(new[] { "1150000003/1" }, find("CtsbWorkUserNo", "user02"));
            Assert.Equal(new[] { "1150000001/2" }, find("CtsbMemo", "第二次"));
            // No year 115 pre-payment is passed yet, so the pass flag filter "1" finds none.
            Assert.Empty(find("CtsbPassFlag", "1"));
            // A value holding quotes must be matched as plain text: it finds no word number and
            // must not widen the result.
            Assert.Empty(find("AtsbApplyWordNum", "x' OR '1'='1"));
        }

        [Fact]
        public void Modify01_lists_the_decision_lines_with_or_without_a_pre_payment()
        {
            // A prePayNo of 0 asks for the decision's lines to start a new pre-payment; a real
            // number limits the rows to the lines of that pre-payment.
            var biz = new PrePayBase01();
            var forNew = biz.getData_PrePayModify01DTO(115, 1, 1, 0).ToList<PrePayModify01DTO>();
            Assert.True(forNew.Count >= 2);
            Assert.Equal(new[] { 1, 2 }, forNew.Select(x => x.DtsbDecideSeq).Distinct().OrderBy(x => x));
            var forEdit = biz.getData_PrePayModify01DTO(115, 1, 1, 2).ToList<PrePayModify01DTO>();
            Assert.Equal(2, forEdit.Count);
            Assert.All(forEdit, x => Assert.Equal(2, x.CtsbPrePayNo));
            Assert.Equal(300000m, forEdit[0].BtsbMoney);
            Assert.Equal("0", forEdit[0].AIsTransfer);
            // Apply 5 has no decision lines, so the call returns a table with no rows rather than
            // null.
            Assert.Empty(biz.getData_PrePayModify01DTO(115, 5, 1, 0).Rows.Cast<DataRow>());
        }

        [Fact]
        public void Modify02_and_the_voucher_list_give_the_lines_of_a_pre_payment()
        {
            var lines = new PrePayBase01().getData_PrePayModify02DTO(115, 1, 1, 1).ToList<PrePayModify02DTO>();
            Assert.Equal(new[] { 60000m, 150000m }, lines.OrderBy(x => x.BtsbDecideSeq).Select(x => x.BtsbMoney.Value));
            Assert.Equal(200000m, lines.Single(x => x.BtsbDecideSeq == 2).CtsbMoney);
            Assert.Equal(2, lines.Single(x => x.BtsbDecideSeq == 2).BtsbPayNoMapping);
            Assert.Empty(new PrePayBase01().getData_PrePayModify02DTO(115, 2, 1, 1).Rows.Cast<DataRow>());

            // The voucher list for apply 3 gives a single row: its exchange number, plus a word
            // number detail made of the apply word number, a dash and 7.
            var exch = new PrePayExchNo().getData_PrePayModify02DTO_ExchNo(115, 3, 1, 1).ToList<PrePayModify02DTO_exchNo>().Single();
            Assert.Equal("1150000087", exch.BtsbExchNo);
            Assert.Equal("1150000003-7", exch.WordNumDetail);
            Assert.Equal("1150000003", exch.tsbApplyWordNum);
        }

        [Fact]
        public void Decision_line_detail_inspect_and_balance_checks()
        {
            var biz = new PrePayBase01();
            DataRow dtl = biz.gettsbDtlData(115, 1, 1, 2).Rows.Cast<DataRow>().Single();
            Assert.Equal("乙基金會", dtl["tsbPayeeName"]);
            Assert.Equal(200000m, Convert.ToDecimal(dtl["tsbMoney"]));

            // The balance comes back in the 可用餘額 column. The first call is expected to be over the
            // balance (-20000). The second is within it (50000) and shows 5000 paid back.
            DataRow over = biz.Chk_HavePreMoney(115, 1, 1, 115, 1, 1).Rows[0];
            Assert.Equal(-20000m, Convert.ToDecimal(over["可用餘額"]));
            DataRow ok = biz.Chk_HavePreMoney(115, 1, 1, 115, 2, 2).Rows[0];
            Assert.Equal(50000m, Convert.ToDecimal(ok["可用餘額"]));
            Assert.Equal(5000m, Convert.ToDecimal(ok["繳回金額"]));

            // Only apply 3 has an inspection row. The check returns the matching rows, so callers
            // test Rows.Count.
            Assert.Equal(1, biz.Chk_HavetsbInspect(115, 3, 1).Rows.Count);
            Assert.Equal(0, biz.Chk_HavetsbInspect(115, 1, 1).Rows.Count);
        }

        [Fact]
        public void Pass_flag_updates_set_and_clear_the_pre_payment_and_its_payments()
        {
            var biz = new PrePayBase01();
            var when = new DateTime(2026, 5, 2, 14, 30, 0);
            // The NoTrigger update sets the flag, the user and the time on the pre-payment and
            // also on its payment rows in actPay.
            biz.Update_tsbPrePay_tsbPassFlag_NoTrigger(115, 1, 1, 115, 1, "1", "boss", when);
            Assert.Equal("1|boss", _db.Scalar("SELECT tsbPassFlag + '|' + tsbPassUser FROM tsbPrePay WHERE tsbApplyNo = 1 AND tsbPrePayNo = 1"));
            Assert.Equal(when, _db.Scalar("SELECT tsbPassDTime FROM tsbPrePay WHERE tsbApplyNo = 1 AND tsbPrePayNo = 1"));
            // Two actPay rows of acmNo 1 take the pass. acpPassDate keeps only the date, while
            // acpUnitPassDTime keeps the full time; pay number 3 keeps "0".
            Assert.Equal(2, Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM actPay WHERE acmNo = 1 AND acpPassFlag = '1' AND acpUnitPassUser = 'boss'")));
            Assert.Equal(when.Date, _db.Scalar("SELECT acpPassDate FROM actPay WHERE acmNo = 1 AND acpPayNo = 2"));
            Assert.Equal(when, _db.Scalar("SELECT acpUnitPassDTime FROM actPay WHERE acmNo = 1 AND acpPayNo = 2"));
            Assert.Equal("0", _db.Scalar("SELECT acpPassFlag FROM actPay WHERE acmNo = 1 AND acpPayNo = 3"));

            // Clearing with "0" and a null time writes DBNull to the time and removes the pass
            // from every actPay row, leaving the data as the other tests expect it.
            biz.Update_tsbPrePay_tsbPassFlag_NoTrigger(115, 1, 1, 115, 1, "0", "boss", null);
            Assert.Equal(DBNull.Value, _db.Scalar("SELECT tsbPassDTime FROM tsbPrePay WHERE tsbApplyNo = 1 AND tsbPrePayNo = 1"));
            Assert.Equal(0, Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM actPay WHERE acpPassFlag = '1'")));

            // Update_tsbPrePay_tsbPassFlag, the call without NoTrigger, is checked only on
            // tsbPrePay; it sets and then clears the flag of apply 3.
            biz.Update_tsbPrePay_tsbPassFlag(115, 3, 1, 115, 1, "1", "boss", when);
            Assert.Equal("1", _db.Scalar("SELECT tsbPassFlag FROM tsbPrePay WHERE tsbApplyNo = 3"));
            biz.Update_tsbPrePay_tsbPassFlag(115, 3, 1, 115, 1, "0", "boss", null);
            Assert.Equal("0", _db.Scalar("SELECT tsbPassFlag FROM tsbPrePay WHERE tsbApplyNo = 3"));
        }

        [Fact]
        public void Payment_attachments_read_and_delete()
        {
            // Data1, Data2 and Data3 read one payment's attachment header, its detail rows in
            // atdNo order, and an HTML string built from the attachment names.
            var dat = new PrePay01();
            Assert.Equal("01", dat.GetData_actPayAttData1(115, 1, 115, 1, 1).Rows[0]["atmCode"]);
            Assert.Equal(new object[] { 1, 2 }, dat.GetData_actPayAttData2(115, 1, 115, 1, 1).Rows.Cast<DataRow>().Select(r => r["atdNo"]));
            Assert.Equal("@原案簽准文件@<b>合約資料</b>", dat.GetData_actPayAttData3(115, 1, 115, 1, 1).Rows[0]["htmlData"]);
            // With no arguments the call returns the empty table shape the pages bind to,
            // including the atdNameHtml column.
            Assert.Contains("atdNameHtml", dat.get_actPayAttDT().Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            // This delete is keyed down to one payment: pay 1's attachments go, while pay 2's
            // remain until the delete by pay number removes them.
            dat.Delete_actPayAttData(115, 1, 115, 1, 1);
            Assert.Equal(0, dat.GetData_actPayAttData1(115, 1, 115, 1, 1).Rows.Count);
            Assert.Equal(1, dat.GetData_actPayAttData1(115, 1, 115, 2, 2).Rows.Count);
            dat.Delete_actPayAttDatabyPayNo(115, 1, 115, 2);
            Assert.Equal(0, dat.GetData_actPayAttData1(115, 1, 115, 2, 2).Rows.Count);
        }

        [Fact]
        public void System_number_counts_up_per_year()
        {
            var biz = new PrePayBase01();
            // The next system number for 115 is 3. After an actWay row with acwNo 3 is added it
            // becomes 4, and year 116, with no actWay rows, starts at 1. The added row is not
            // removed afterwards.
            Assert.Equal(3, biz.getSystemNo(115, _db.ConnectionString("TSB")));
            _db.Exec("INSERT INTO actWay (acwYear, acwNo) VALUES (115, 3)");
            Assert.Equal(4, biz.getSystemNo(115, _db.ConnectionString("TSB")));
            Assert.Equal(1, biz.getSystemNo(116, _db.ConnectionString("TSB")));
        }
    }
}
