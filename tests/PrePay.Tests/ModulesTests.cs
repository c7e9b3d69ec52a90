/*
 * Tests the pre-payment, pre-payment line, decision line and outlay code modules by calling their
 * business and service classes directly against the shared database fixture. The tests work on
 * apply 114-6, decision 1, which starts with no pre-payment. Each test writes rows through a
 * service, then checks them with raw SQL through Count or _db.Scalar. The first two tests delete
 * the rows they create, so later checks can count with "1 = 1". The third test leaves its decision
 * line and outlay codes in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using codOutlayCodeT.Biz;
using shareFunction01;
using tsbDecideDtlT.Biz;
using tsbDecideDtlT.Domain.DTOs;
using tsbPrePayDtlT.Biz;
using tsbPrePayDtlT.Domain.DTOs;
using tsbPrePayT.Biz;
using tsbPrePayT.Domain.DTOs;
using tsbPrePayDtlDTO = tsbPrePayDtlT.Domain.DTOs.tsbPrePayDtlDTO; // not shareFunction01.tsbPrePayDtlDTO (the AP/APV copy)
using Xunit;

namespace PrePay.Tests
{
    /// <summary>The sibling modules the Modify/Print pages use, on decision 114-6-1 (no pre-payment in rows.sql).</summary>
    [Collection("db")]
    public class ModulesTests
    {
        private readonly DatabaseFixture _db;
        public ModulesTests(DatabaseFixture db) { _db = db; }

        /// <summary>
        /// Every count is pinned to tsbYear 114 and tsbApplyNo 6. The where text is appended as raw
        /// SQL, so "1 = 1" counts every row of that apply.
        /// </summary>
        private int Count(string table, string where)
        {
            return Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM " + table + " WHERE tsbYear = 114 AND tsbApplyNo = 6 AND " + where));
        }

        [Fact]
        public void PrePay_numbers_and_new_edit_delete_round_trip()
        {
            var biz = new tsbPrePayTBase01();
            // The service is built over a repository on the fixture's TSB connection string, with
            // "SQLServer" as the provider name.
            var svc = new tsbPrePayT.Service.tsbPrePayService(new tsbPrePayT.Repository.tsbPrePayRepository(_db.ConnectionString("TSB"), "SQLServer"));
            Assert.Equal(3, biz.getMaxPrePayNo(115, 1, 1, 115));
            Assert.Equal(1, biz.getMaxPrePayNo(114, 6, 1, 114));
            Func<int, tsbPrePayDTO> dto = no => new tsbPrePayDTO { tsbYear = 114, tsbApplyNo = 6, tsbDecideNo = 1, tsbPrePayYear = 114, tsbPrePayNo = no,
                tsbMarkDate = new DateTime(2025, 3, 1), tsbMoney = 4000m, tsbMemo = "預撥" + no, tsbPassFlag = "0", tsbProdVisaKind = "1", isEtcPayment = "0", tsbGroupNo = "12345678" };

            svc.NewData(new List<tsbPrePayDTO> { dto(1) });
            // ChekMaxPrePayNo is true only for the current highest number. It holds for 1 while
            // only 1 exists, and fails for 1 once 2 exists. It also fails for a number that does
            // not exist yet, such as 3.
            Assert.True(biz.ChekMaxPrePayNo(114, 6, 1, 114, 1));
            Assert.Equal(2, biz.getMaxPrePayNo(114, 6, 1, 114));
            svc.NewData(new List<tsbPrePayDTO> { dto(2) });
            Assert.False(biz.ChekMaxPrePayNo(114, 6, 1, 114, 1));
            Assert.False(biz.ChekMaxPrePayNo(114, 6, 1, 114, 3));
            // Inserting the same key a second time fails in the database itself, as a
            // SqlException, rather than through a check in the service.
            Assert.Throws<System.Data.SqlClient.SqlException>(() => svc.NewData(new List<tsbPrePayDTO> { dto(2) }));

            var edited = dto(2);
            edited.tsbMemo = "改"; edited.tsbProdVisaKind = "0"; edited.isEtcPayment = "1"; edited.tsbEtcPayWordNum = "E-9";
            // The arguments after the list are the old row's keys: apply 6, year 114, decision 1,
            // number 2, pre-payment year 114. The result is the count of rows changed.
            Assert.Equal(1, svc.EditData(new List<tsbPrePayDTO> { edited }, 6, 114, 1, 2, 114));
            // The edited columns come back changed, while tsbGroupNo, which the edit does not
            // touch, still reads 12345678.
            Assert.Equal("改|0|1|E-9|12345678", _db.Scalar("SELECT tsbMemo + '|' + tsbProdVisaKind + '|' + isEtcPayment + '|' + tsbEtcPayWordNum + '|' + tsbGroupNo FROM tsbPrePay WHERE tsbYear = 114 AND tsbPrePayNo = 2"));
            edited.tsbPrePayNo = 5;
            svc.EditData(new List<tsbPrePayDTO> { edited }, 6, 114, 1, 2, 114);
            Assert.Equal(0, Count("tsbPrePay", "tsbPrePayNo = 2"));
            Assert.Equal(1, Count("tsbPrePay", "tsbPrePayNo = 5 AND tsbMemo = '改'"));
            Assert.Equal(0, svc.EditData(new List<tsbPrePayDTO> { edited }, 6, 114, 1, 2, 114));

            Assert.Equal(1, svc.DeleteDataByKeys(6, 114, 1, 5, 114));
            svc.DeleteDataByKeys(6, 114, 1, 1, 114);
            Assert.Equal(0, Count("tsbPrePay", "1 = 1"));
            // Apply 115-3 still reports 2, which shows the deletes did not reach other applies.
            Assert.Equal(2, biz.getMaxPrePayNo(115, 3, 1, 115));
        }

        [Fact]
        public void PrePay_lines_new_rewrite_and_delete_with_or_without_trigger()
        {
            var svc = new tsbPrePayDtlT.Service.tsbPrePayDtlService(new tsbPrePayDtlT.Repository.tsbPrePayDtlRepository(_db.ConnectionString("TSB"), "SQLServer"));
            // Builds one line of pre-payment 114/1. seq serves as the apply and decision line
            // numbers, ends the payee number, and is the tsbPayNoMapping that ties the line to an
            // actPay row.
            Func<int, decimal, tsbPrePayDtlDTO> line = (seq, money) => new tsbPrePayDtlDTO { tsbYear = 114, tsbApplyNo = 6, tsbDecideNo = 1, tsbPrePayYear = 114, tsbPrePayNo = 1,
                tsbApplySeq = seq, tsbDecideSeq = seq, tsbPayeeNo = "1234567" + seq, tsbOutlayYear = 114, tsbOutlayCode = "0201", tsbMoney = money, tsbPayNoMapping = seq };
            // These are payments 1, 2 and 9 of accounting 114-6. The two lines map to payments 1
            // and 2, and no line maps to payment 9.
            _db.Exec("INSERT INTO actPay (acmYear, acmNo, acpPayYear, acpPayNo) VALUES (114, 6, 114, 1), (114, 6, 114, 2), (114, 6, 114, 9)");

            Assert.Equal(2, svc.NewData(new List<tsbPrePayDtlDTO> { line(1, 100m), line(2, 200m) }));
            svc.EditData(new List<tsbPrePayDtlDTO> { line(1, 150m) }, 114, 114, 6, 1, 1, 1, 1);
            Assert.Equal(2, Count("tsbPrePayDtl", "1 = 1"));
            Assert.Equal(350m, Convert.ToDecimal(_db.Scalar("SELECT SUM(tsbMoney) FROM tsbPrePayDtl WHERE tsbYear = 114")));

            new tsbPrePayDtlTBase01().Del_tsbPrePayDtl_NoTrigger(114, 6, 1, 114, 1);
            Assert.Equal(0, Count("tsbPrePayDtl", "1 = 1"));
            // Payment 9 is still there after the no-trigger delete.
            Assert.Equal(9, Convert.ToInt32(_db.Scalar("SELECT acpPayNo FROM actPay WHERE acmYear = 114")));

            svc.EditData(new List<tsbPrePayDtlDTO> { line(2, 250m) }, 114, 114, 6, 2, 2, 1, 1);
            Assert.Equal(250m, Convert.ToDecimal(_db.Scalar("SELECT tsbMoney FROM tsbPrePayDtl WHERE tsbYear = 114 AND tsbDecideSeq = 2")));
            new tsbPrePayDtlTBase01().Del_tsbPrePayDtl(114, 6, 1, 114, 1);
            Assert.Equal(0, Count("tsbPrePayDtl", "1 = 1"));
            // Only one actPay row is left for year 114 after the other delete method runs.
            Assert.Equal(1, Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM actPay WHERE acmYear = 114")));
        }

        [Fact]
        public void Decision_line_with_voucher_book_and_its_outlay_code_choices()
        {
            // The decision line carries acmNo1 5 and budget department A01. Both are read back
            // through gettsbDtlData, and A01 feeds the outlay code lookup.
            _db.Exec("INSERT INTO tsbDecideDtl (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbMoney, tsbBgtDepCode, acmNo1) VALUES (114, 6, 1, 1, 1, '戊協會', 114, '0201', 10000, 'A01', 5)");
            // These are version-114 codes at levels 1 and 2, plus a version-113 code, 0203.
            _db.Exec("INSERT INTO codOutlayCode (codCodeVer, oulOutlayCode, oulOutlayName, oulLevel) VALUES (114, '01', '人事費', 1), (114, '0101', '約聘僱人員待遇', 2), (114, '02', '業務費', 1), (114, '0201', '一般事務費', 2), (114, '0202', '國內旅費', 2), (113, '0203', '舊', 2)");

            var dtl = new tsbDecideDtlTBase01().gettsbDtlData(114, 6, 1, 1).ToList<tsbDecideDtlDTO>().Single();
            Assert.Equal(5, dtl.acmNo1);
            Assert.Equal("戊協會", dtl.tsbPayeeName);

            var items = new codOutlayCodeTBase01().getoulayJSONStringbyoutlayCode_For_CDGBCE(dtl.tsbOutlayCode, dtl.tsbBgtDepCode, dtl.tsbOutlayYear.Value);
            // For 0201 the expected choices are only 0201 and 0202. This leaves out 0101, the
            // level-1 rows and the version-113 0203.
            Assert.Equal(new[] { "0201", "0202" }, items.Select(x => x.Ivalue));
            // IText is the code, a space, then the name.
            Assert.Equal("0201 一般事務費", items[0].IText);
            // An empty outlay code gives an empty list.
            Assert.Empty(new codOutlayCodeTBase01().getoulayJSONStringbyoutlayCode_For_CDGBCE("", "A01", 114));
            var all = new codOutlayCodeT.Service.codOutlayCodeService(new codOutlayCodeT.Repository.codOutlayCodeRepository(_db.ConnectionString("TSB"), "SQLServer")).SelectAllData();
            // The five version-114 rows counted are exactly the ones inserted above.
            Assert.Equal(5, all.Count(x => x.codCodeVer == 114));
        }
    }
}
