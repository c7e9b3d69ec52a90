/*
 * Builds the SQL text that a generic ADO repository runs against the tsbPrePay table for the
 * tsbPrePay entity. Each override returns a fixed statement: plain select, insert, delete and
 * update work on tsbPrePay alone, while the "any" select joins applications, decisions,
 * prepayments and prepayment details. The base class supplies the connection and runs these
 * statements, and it binds the @-named parameters. The select, delete and update statements all
 * use the same optional key filters, so a null key parameter widens the match instead of narrowing
 * it.
 */
using Core.Repository;
using PrePay.Domain;
using PrePay.Interface;
using MyLibrary;

using System;
using System.Data.SqlClient;

namespace PrePay.Repository
{
    /// <summary>
    /// Adds no state or query logic of its own; each member only hands SQL text to
    /// GenericADORepository, whose connection string and provider name come in through the
    /// constructor.
    /// </summary>
    public class tsbPrePayRepository : GenericADORepository<tsbPrePay>, PrePay.Interface.Repository.ItsbPrePayRepository, IDisposable
    {

        public tsbPrePayRepository(string pConnectionString, string pProviderName)
            : base(pConnectionString, pProviderName) { }

        #region SQL
        protected override string SelectSQL()
        {
            string SQL = @"
SELECT TOP 100 PERCENT *
    FROM tsbPrePay A
    WHERE 1 = 1
    --AND (A.bnkBankNo = @bnkBankNo OR @bnkBankNo IS NULL)
    --AND (A.bnksBankSubNo = @bnksBankSubNo OR @bnksBankSubNo IS NULL)
	  AND (A.tsbApplyNo = @tsbApplyNo OR @tsbApplyNo IS NULL)
AND (A.tsbYear = @tsbYear OR @tsbYear IS NULL)
AND (A.tsbDecideNo = @tsbDecideNo OR @tsbDecideNo IS NULL)
AND (A.tsbPrePayNo = @tsbPrePayNo OR @tsbPrePayNo IS NULL)
AND (A.tsbPrePayYear = @tsbPrePayYear OR @tsbPrePayYear IS NULL)

    ORDER BY  A.tsbApplyNo ,A.tsbYear ,A.tsbDecideNo ,A.tsbPrePayNo ,A.tsbPrePayYear    --A.bnkBankNo, A.bnksBankSubNo
";

            return SQL;
        }

        /// <summary>
        /// Only applications and decisions whose tsbPassFlag is '1' are included, and only
        /// applications of kind 'Case'. Because tsbPrePay and tsbPrePayDtl are left-joined, an
        /// approved decision with no prepayment still yields one row with every C and tp column
        /// null. A prepayment with several detail rows yields one row per detail, with its A, B and
        /// C columns repeated.
        /// </summary>
        protected override string SelectAnySQL(string pSELECT, string pWHERE, string pORDER)
        {
            // Each output column gets a prefix for its table alias (A, B, C, tp). Without it,
            // columns such as tsbYear or tsbMoney, which exist in both B and C, would clash when
            // the rows are read into the DTO.
            string SQL = @"
--寫在 PrePay.Repository 的 SelectAnySQL() 內 使用DTO 為 PrePay.Domain 內  tsbPrePayDTO.cs
SELECT

A.tsbApplyWordNum     as      AtsbApplyWordNum,
A.tsbPlanCode         as      AtsbPlanCode,
A.tsbTrustSubsidyName   as    AtsbTrustSubsidyName,
A.tsbLastApplyWordNum as AtsbLastApplyWordNum,
A.tsbBgtYear  as  AtsbBgtYear,
--A.tsbKindID    as    AtsbKindID ,
A.tsbKindNum as AtsbKindNum,

---
B.tsbYear            as      BtsbYear      ,
B.tsbApplyNo         as      BtsbApplyNo      ,
B.tsbDecideNo        as      BtsbDecideNo  ,
B.tsbDecideDate      as      BtsbDecideDate   ,
--B.tsbPayeeKind       as      BtsbPayeeKind    ,
B.tsbMarkUnitNo      as      BtsbMarkUnitNo    ,
B.tsbMarkUserNo      as      BtsbMarkUserNo    ,
B.tsbWorkUnitNo      as      BtsbWorkUnitNo   ,
B.tsbWorkUserNo      as      BtsbWorkUserNo   ,
B.tsbMoney           as      BtsbMoney ,
B.tsbMemo            as      BtsbMemo ,
B.tsbSubMemo         as      BtsbSubMemo   ,
B.tsbCreateDTime     as      BtsbCreateDTime   ,
B.tsbCreateUser      as      BtsbCreateUser   ,
B.tsbModifyDTime     as      BtsbModifyDTime   ,
B.tsbModifyUser      as      BtsbModifyUser   ,
B.tsbPassFlag        as      BtsbPassFlag ,
B.tsbPassDTime       as      BtsbPassDTime   ,
B.tsbPassUser        as      BtsbPassUser  ,
B.tsbDecideFlag      as      BtsbDecideFlag , 

----
----
C.tsbYear            as      CtsbYear,
C.tsbApplyNo         as      CtsbApplyNo ,
C.tsbDecideNo        as      CtsbDecideNo ,
C.tsbPrePayYear      as      CtsbPrePayYear   ,
C.tsbPrePayNo        as      CtsbPrePayNo ,
C.tsbMarkDate        as      CtsbMarkDate ,
C.tsbMarkUnitNo      as      CtsbMarkUnitNo ,
C.tsbMarkUserNo      as      CtsbMarkUserNo ,
C.tsbWorkUnitNo      as      CtsbWorkUnitNo ,
C.tsbWorkUserNo      as      CtsbWorkUserNo,
C.tsbMoney           as      CtsbMoney,
C.tsbMemo            as      CtsbMemo,
C.tsbSubMemo         as      CtsbSubMemo,
C.tsbCreateDTime     as      CtsbCreateDTime   ,
C.tsbCreateUser      as      CtsbCreateUser  ,
C.tsbModifyDTime     as      CtsbModifyDTime ,
C.tsbModifyUser      as      CtsbModifyUser ,
C.tsbPassFlag        as      CtsbPassFlag  ,
C.tsbPassDTime       as      CtsbPassDTime  ,
C.tsbPassUser        as      CtsbPassUser,  

C.tsbProdVisaKind    as      CtsbProdVisaKind,
C.isEtcPayment       as      CisEtcPayment,
C.tsbGroupNo         as      CtsbGroupNo,
C.tsbEtcPayWordNum   as      CtsbEtcPayWordNum

,tp.tsbPlanCode    as  tptsbPlanCode  --新增(到時候要GROUP過濾讓資料只秀不重複)
,tp.tsbPayeeName   as  tptsbPayeeName   --新增(到時候要GROUP過濾讓資料只秀不重複)



FROM  tsbApply  AS A           
Inner  JOIN  dbo.tsbDecide as B
                    ON A.tsbYear = B.tsbYear 
                   AND A.tsbApplyNo = B.tsbApplyNo 

LEFT JOIN   tsbPrePay as C
                
             
                   ON B.tsbYear = C.tsbYear 
                  AND B.tsbApplyNo = C.tsbApplyNo 
                AND B.tsbDecideNo = C.tsbDecideNo


----因應核定查詢需要可以查核定明細的分項計畫(要用LEFT 否則還沒有核定明細會查不到)
Left JOIN  tsbPrePayDtl as tp on tp.tsbPrePayNo = C.tsbPrePayNo
                             AND tp.tsbApplyNo =C.tsbApplyNo
							 AND tp.tsbYear =C.tsbYear
							 AND tp.tsbPrePayYear =C.tsbPrePayYear


      
WHERE
A.tsbPassFlag = '1'  
AND A.tsbKindNum='Case' 
AND   B.tsbPassFlag='1'


";
            

            // The caller's select, where and order fragments go to SelectExtension together with
            // this base text. The fixed WHERE clause above ends the text, so extra conditions must
            // be combined with it.
            return SQL.SelectExtension(pSELECT, pWHERE, pORDER);
        }

        /// <summary>
        /// The parameter names match the column names one for one, so a caller must bind all twenty
        /// values. tsbYear, tsbApplyNo and tsbDecideNo should name an existing decision, or the new
        /// row will not appear in SelectAnySQL's join.
        /// </summary>
        protected override string InsertSQL()
        {
            string SQL = @"
INSERT INTO tsbPrePay
    (
	  tsbYear,
tsbApplyNo,
tsbDecideNo,
tsbPrePayYear,
tsbPrePayNo,
tsbMarkDate,
tsbMarkUnitNo,
tsbMarkUserNo,
tsbWorkUnitNo,
tsbWorkUserNo,
tsbMoney,
tsbMemo,
tsbSubMemo,
tsbCreateDTime,
tsbCreateUser,
tsbModifyDTime,
tsbModifyUser,
tsbPassFlag,
tsbPassDTime,
tsbPassUser

	)
VALUES
    (

	 @tsbYear,
@tsbApplyNo,
@tsbDecideNo,
@tsbPrePayYear,
@tsbPrePayNo,
@tsbMarkDate,
@tsbMarkUnitNo,
@tsbMarkUserNo,
@tsbWorkUnitNo,
@tsbWorkUserNo,
@tsbMoney,
@tsbMemo,
@tsbSubMemo,
@tsbCreateDTime,
@tsbCreateUser,
@tsbModifyDTime,
@tsbModifyUser,
@tsbPassFlag,
@tsbPassDTime,
@tsbPassUser

	)
";
            return SQL;
        }

        /// <summary>
        /// This uses the same optional filters as SelectSQL. If all five key parameters are null,
        /// every filter passes and the statement matches every row in tsbPrePay.
        /// </summary>
        protected override string DeleteSQL(string pWHERE)
        {
            string SQL = @"
DELETE A
    FROM tsbPrePay A
    WHERE 1 = 1
    --AND (A.bnkBankNo = @bnkBankNo OR @bnkBankNo IS NULL)
    --AND (A.bnksBankSubNo = @bnksBankSubNo OR @bnksBankSubNo IS NULL)
	AND (A.tsbApplyNo = @tsbApplyNo OR @tsbApplyNo IS NULL)
AND (A.tsbYear = @tsbYear OR @tsbYear IS NULL)
AND (A.tsbDecideNo = @tsbDecideNo OR @tsbDecideNo IS NULL)
AND (A.tsbPrePayNo = @tsbPrePayNo OR @tsbPrePayNo IS NULL)
AND (A.tsbPrePayYear = @tsbPrePayYear OR @tsbPrePayYear IS NULL)

";

         
            // pWHERE goes to DeleteSqlExtension with the base statement; what it adds is decided
            // there.
            return SQL.DeleteSqlExtension(pWHERE);
        }

        /// <summary>
        /// The same parameters feed both SET and WHERE. A row found by its five key values
        /// therefore gets those same key values written back, so this statement cannot change a
        /// row's key. If a key parameter is null, its filter drops out and SET writes NULL into
        /// that column on every matched row.
        /// </summary>
        protected override string UpdateSQL(string pSET, string pWHERE)
        {
            string SQL = @"
UPDATE A
    SET 
	    -- bnkBankNo = @bnkBankNo
        --,bnksBankSubNo = @bnksBankSubNo
        --,bnksBankSubName = @bnksBankSubName
        --,bnksBankSubAlias = @bnksBankSubAlias
        --,bnksToBankSubNo = @bnksToBankSubNo
        --,bnksToBankSubDate = @bnksToBankSubDate
        --,bnksOldName = @bnksOldName
        --,bnksMemo = @bnksMemo
        --,bnksCreateDate = @bnksCreateDate
        --,bnksStopFlag = @bnksStopFlag
        --,bnksStopDate = @bnksStopDate
		tsbYear = @tsbYear,
tsbApplyNo = @tsbApplyNo,
tsbDecideNo = @tsbDecideNo,
tsbPrePayYear = @tsbPrePayYear,
tsbPrePayNo = @tsbPrePayNo,
tsbMarkDate = @tsbMarkDate,
tsbMarkUnitNo = @tsbMarkUnitNo,
tsbMarkUserNo = @tsbMarkUserNo,
tsbWorkUnitNo = @tsbWorkUnitNo,
tsbWorkUserNo = @tsbWorkUserNo,
tsbMoney = @tsbMoney,
tsbMemo = @tsbMemo,
tsbSubMemo = @tsbSubMemo,
tsbCreateDTime = @tsbCreateDTime,
tsbCreateUser = @tsbCreateUser,
tsbModifyDTime = @tsbModifyDTime,
tsbModifyUser = @tsbModifyUser,
tsbPassFlag = @tsbPassFlag,
tsbPassDTime = @tsbPassDTime,
tsbPassUser = @tsbPassUser


    FROM tsbPrePay A
    WHERE 1 = 1
    --AND (A.bnkBankNo = @bnkBankNo OR @bnkBankNo IS NULL)
    --AND (A.bnksBankSubNo = @bnksBankSubNo OR @bnksBankSubNo IS NULL)
	AND (A.tsbApplyNo = @tsbApplyNo OR @tsbApplyNo IS NULL)
AND (A.tsbYear = @tsbYear OR @tsbYear IS NULL)
AND (A.tsbDecideNo = @tsbDecideNo OR @tsbDecideNo IS NULL)
AND (A.tsbPrePayNo = @tsbPrePayNo OR @tsbPrePayNo IS NULL)
AND (A.tsbPrePayYear = @tsbPrePayYear OR @tsbPrePayYear IS NULL)

";
                                 
            // pSET and pWHERE go to UpdateSqlExtension with the base statement, which already ends
            // in its own filters.
            return SQL.UpdateSqlExtension(pSET, pWHERE);
        }
        #endregion

    }
}
