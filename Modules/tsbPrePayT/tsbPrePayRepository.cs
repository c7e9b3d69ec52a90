/*
 * Supplies GenericADORepository with the SQL for tsbPrePay: a select and an insert over one column
 * list, a delete on the five key values, and an update that finds the row by its previous keys and
 * rewrites every column, the keys included. Because the keys are rewritten too, a pre-payment can
 * be renumbered in place.
 */
using System;
using Core.Repository;
using MyLibrary;
using tsbPrePayT.Domain.DTOs;

namespace tsbPrePayT.Repository
{
    public class tsbPrePayRepository : GenericADORepository<tsbPrePayDTO>
    {
        /// <summary>
        /// The SELECT and the INSERT share this list, but UpdateSQL lists its columns separately,
        /// so a new column must be added in both places.
        /// </summary>
        private const string Columns = @"tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbMarkDate, tsbMarkUnitNo, tsbMarkUserNo,
    tsbWorkUnitNo, tsbWorkUserNo, tsbMoney, tsbMemo, tsbSubMemo, tsbCreateDTime, tsbCreateUser, tsbModifyDTime, tsbModifyUser,
    tsbPassFlag, tsbProdVisaKind, isEtcPayment, tsbGroupNo, tsbEtcPayWordNum";

        public tsbPrePayRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName) { }

        protected override string SelectSQL()
        {
            return "SELECT " + Columns + Environment.NewLine + "    FROM tsbPrePay";
        }

        protected override string SelectAnySQL(string pSELECT, string pWHERE, string pORDER)
        {
            return SelectSQL().SelectExtension(pSELECT, pWHERE, pORDER);
        }

        protected override string InsertSQL()
        {
            return InsertSQLOf("tsbPrePay", Columns);
        }

        /// <summary>刪除 @鍵值 所指的預撥主檔</summary>
        protected override string DeleteSQL(string pWHERE)
        {
            // This statement touches only tsbPrePay. tsbPrePayDtlT01 deletes the detail lines.
            string SQL = @"
DELETE A
    FROM tsbPrePay A
    WHERE A.tsbYear = @tsbYear
    AND A.tsbApplyNo = @tsbApplyNo
    AND A.tsbDecideNo = @tsbDecideNo
    AND A.tsbPrePayYear = @tsbPrePayYear
    AND A.tsbPrePayNo = @tsbPrePayNo";
            return SQL.DeleteSqlExtension(pWHERE);
        }

        /// <summary>以原鍵值(@xxxOld)找出資料，鍵值也一併更新</summary>
        protected override string UpdateSQL(string pSET, string pWHERE)
        {
            // This statement needs two sets of parameters: the new values under the column names,
            // and the current key under @tsbYearOld through @tsbPrePayNoOld. Changing the keys
            // here does not touch tsbPrePayDtl lines that still hold the old values.
            string SQL = @"
UPDATE A
    SET tsbYear = @tsbYear, tsbApplyNo = @tsbApplyNo, tsbDecideNo = @tsbDecideNo, tsbPrePayYear = @tsbPrePayYear, tsbPrePayNo = @tsbPrePayNo,
        tsbMarkDate = @tsbMarkDate, tsbMarkUnitNo = @tsbMarkUnitNo, tsbMarkUserNo = @tsbMarkUserNo,
        tsbWorkUnitNo = @tsbWorkUnitNo, tsbWorkUserNo = @tsbWorkUserNo, tsbMoney = @tsbMoney, tsbMemo = @tsbMemo, tsbSubMemo = @tsbSubMemo,
        tsbCreateDTime = @tsbCreateDTime, tsbCreateUser = @tsbCreateUser, tsbModifyDTime = @tsbModifyDTime, tsbModifyUser = @tsbModifyUser,
        tsbPassFlag = @tsbPassFlag, tsbProdVisaKind = @tsbProdVisaKind, isEtcPayment = @isEtcPayment,
        tsbGroupNo = @tsbGroupNo, tsbEtcPayWordNum = @tsbEtcPayWordNum
    FROM tsbPrePay A
    WHERE A.tsbYear = @tsbYearOld
    AND A.tsbApplyNo = @tsbApplyNoOld
    AND A.tsbDecideNo = @tsbDecideNoOld
    AND A.tsbPrePayYear = @tsbPrePayYearOld
    AND A.tsbPrePayNo = @tsbPrePayNoOld";
            return SQL.UpdateSqlExtension(pSET, pWHERE);
        }
    }
}
