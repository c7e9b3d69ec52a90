/*
 * Builds the SQL that GenericADORepository runs against tsbPrePayDtl: a select over one fixed
 * column list, an insert of the same columns, and a delete keyed on seven values. Updates are
 * refused, so a changed line is written back by deleting it and inserting it again.
 */
using System;
using Core.Repository;
using MyLibrary;
using tsbPrePayDtlT.Domain.DTOs;

namespace tsbPrePayDtlT.Repository
{
    public class tsbPrePayDtlRepository : GenericADORepository<tsbPrePayDtlDTO>
    {
        /// <summary>
        /// The SELECT and the INSERT both use this list, so a column added to the table and to the
        /// DTO must also be added here, or these statements neither read nor write it.
        /// </summary>
        private const string Columns = @"tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq,
    tsbPayeeNo, tsbPayeeName, tsbGroupNo, FK_DetailNo, FK_VisaNo, tsbOutlayYear, tsbOutlayCode, tsbBgtSourceCode,
    tsbAccKind, tsbBgtDepCode, tsbPlanCode, tsbBizCode, tsbMoney, tsbtemp, tsbPayNoMapping";

        public tsbPrePayDtlRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName) { }

        protected override string SelectSQL()
        {
            return "SELECT " + Columns + Environment.NewLine + "    FROM tsbPrePayDtl";
        }

        protected override string SelectAnySQL(string pSELECT, string pWHERE, string pORDER)
        {
            return SelectSQL().SelectExtension(pSELECT, pWHERE, pORDER);
        }

        protected override string InsertSQL()
        {
            return InsertSQLOf("tsbPrePayDtl", Columns);
        }

        /// <summary>刪除 @鍵值 所指的一筆明細</summary>
        protected override string DeleteSQL(string pWHERE)
        {
            string SQL = @"
DELETE A
    FROM tsbPrePayDtl A
    WHERE A.tsbYear = @tsbYear AND A.tsbApplyNo = @tsbApplyNo AND A.tsbDecideNo = @tsbDecideNo
    AND A.tsbPrePayYear = @tsbPrePayYear AND A.tsbPrePayNo = @tsbPrePayNo
    AND A.tsbApplySeq = @tsbApplySeq AND A.tsbDecideSeq = @tsbDecideSeq";
            return SQL.DeleteSqlExtension(pWHERE);
        }

        protected override string UpdateSQL(string pSET, string pWHERE)
        {
            // Edits go through the delete and insert in tsbPrePayDtlService.EditData instead.
            throw new NotSupportedException("明細以 EditData 刪除後重新寫入");
        }
    }
}
