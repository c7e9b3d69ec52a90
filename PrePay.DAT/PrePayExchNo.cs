/*
 * Reads one pre-payment (tsbPrePay) with its detail lines (tsbPrePayDtl) and their matching
 * decision details (tsbDecideDtl) into a DataTable for the modify page. The result has one row per
 * detail line, with the header columns repeated on every row. A single parameterised query does
 * all the work, so the method needs no prior calls and keeps no state between calls.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MyLibrary;

namespace PrePay.DAT {
    /// <summary>
    /// Has only the one query method below; it holds no fields.
    /// </summary>
    public class PrePayExchNo {
        /// <summary>
        ///             預撥明細表(modify頁)
        /// </summary>
        public DataTable getData_PrePayModify02DTO_ExchNo(
            int tmptsbYear,
            int tmptsbApplyNo,
            int tmptsbDecideNo,
            int tmptsbPrePayNo) {
            // Columns are prefixed A, B or C by source table because several names exist in more
            // than one table; tsbMoney, for example, comes back as AtsbMoney, BtsbMoney and
            // CtsbMoney. The inner join to C compares B's columns, so a header without detail
            // lines matching tsbDecideDtl returns no rows. The WHERE clause filters on year, apply
            // number, decide number and pre-pay number, but not on tsbPrePayYear. WordNumDetail
            // joins the tsbApply word number, a hyphen and the trimmed FK_DetailNo.
            string msSql =
                @"
--//取預撥明細表(modify頁)
--寫在PrePay.DAT 內 PrePay01.cs getData_PrePayModify02DTO() 內 
-- DTO 為 PrePay.Domain 內 PrePayModify02DTO.cs

SELECT 
A.tsbYear            as      AtsbYear,
A.tsbApplyNo         as      AtsbApplyNo ,
A.tsbDecideNo        as      AtsbDecideNo ,
A.tsbPrePayYear      as      AtsbPrePayYear   ,
A.tsbPrePayNo        as      AtsbPrePayNo ,
A.tsbMarkDate        as      AtsbMarkDate ,
A.tsbMarkUnitNo      as      AtsbMarkUnitNo ,
A.tsbMarkUserNo      as      AtsbMarkUserNo ,
A.tsbWorkUnitNo      as      AtsbWorkUnitNo ,
A.tsbWorkUserNo      as      AtsbWorkUserNo,
A.tsbMoney           as      AtsbMoney,
A.tsbMemo            as      AtsbMemo,
A.tsbSubMemo         as      AtsbSubMemo,
A.tsbCreateDTime     as      AtsbCreateDTime   ,
A.tsbCreateUser      as      AtsbCreateUser  ,
A.tsbModifyDTime     as      AtsbModifyDTime ,
A.tsbModifyUser      as      AtsbModifyUser ,
A.tsbPassFlag        as      AtsbPassFlag  ,
A.tsbPassDTime       as      AtsbPassDTime  ,
A.tsbPassUser        as      AtsbPassUser,  

A.tsbProdVisaKind    as      AtsbProdVisaKind,
A.isEtcPayment       as      AisEtcPayment,
A.tsbGroupNo         as      AtsbGroupNo,
A.tsbEtcPayWordNum   as      AtsbEtcPayWordNum




,B.tsbYear  as               BtsbYear      
,B.tsbApplyNo as             BtsbApplyNo   
,B.tsbDecideNo   as          BtsbDecideNo  
,B.tsbPrePayYear  as         BtsbPrePayYear
,B.tsbPrePayNo  as           BtsbPrePayNo
,B.tsbApplySeq  as           BtsbApplySeq
,B.tsbDecideSeq   as         BtsbDecideSeq
,B.tsbPayeeNo  as            BtsbPayeeNo
,B.tsbPayeeName as           BtsbPayeeName
,B.tsbOutlayYear as          BtsbOutlayYear
,B.tsbOutlayCode as          BtsbOutlayCode
,B.tsbBgtSourceCode as       BtsbBgtSourceCode
,B.tsbAccKind as             BtsbAccKind
,B.tsbBizCode as             BtsbBizCode
,B.tsbMoney as               BtsbMoney
,B.tsbMemo as                BtsbMemo
,B.tsbPlanCode as            BtsbPlanCode
,B.tsbExchNo as              BtsbExchNo
,B.tsbExchMakeDate as        BtsbExchMakeDate
,B.tsbExchPassDate as        BtsbExchPassDate
,B.tsbBgtDepCode   as        BtsbBgtDepCode
,B.tsbtemp      as        Btsbtemp
,B.tsbPayNoMapping      as        BtsbPayNoMapping
,B.tsbGroupNo      as        BtsbGroupNo
,B.FK_VisaNo      as        BFK_VisaNo
,B.FK_DetailNo      as        BFK_DetailNo,


 --簽證號碼
 (select A2.tsbApplyWordNum+'-'+LTRIM(B.FK_DetailNo)   from tsbApply  A2 where A2.tsbYear = A.tsbYear
   and  A2.tsbApplyNo = A.tsbApplyNo) as WordNumDetail ,

 (select A2.tsbApplyWordNum   from tsbApply  A2 where A2.tsbYear = A.tsbYear
   and  A2.tsbApplyNo = A.tsbApplyNo) as tsbApplyWordNum ,
 


C.tsbMoney as CtsbMoney
,C.tsbMoney1 as  CtsbMoney1
,C.tsbMoneyTotal as  CtsbMoneyTotal
,C.tsbCaseKind as CtsbCaseKind
,C.tsbOutlayCode as CtsbOutlayCode
,C.tsbOutlayYear as CtsbOutlayYear

--國建疾管新增
,C.tsbAccKind as CtsbAccKind
,C.tsbBgtSourceCode as  CtsbBgtSourceCode
,C.tsbBgtDepCode as CtsbBgtDepCode
,C.tsbPlanCode as  CtsbPlanCode




FROM tsbPrePay A
LEFT JOIN tsbPrePayDtl  B

on  A.tsbYear = B.tsbYear  --核定年度
AND  A.tsbApplyNo =B.tsbApplyNo --會簽系統號
AND A.tsbDecideNo =B.tsbDecideNo   --核定號
AND A.tsbPrePayYear =B.tsbPrePayYear --預撥年度
AND A.tsbPrePayNo=B.tsbPrePayNo  --預撥號


INNER  JOIN  tsbDecideDtl as C
on    B.tsbYear = C.tsbYear  --核定年度
AND   B.tsbApplyNo =C.tsbApplyNo --會簽系統號
AND   B.tsbApplySeq = C.tsbApplySeq --會簽明細號
AND   B.tsbDecideNo =C.tsbDecideNo   --核定號
AND   B.tsbDecideSeq =C.tsbDecideSeq




WHERE  
         A.tsbYear=@tsbYear  --會簽年度
   AND   A.tsbApplyNo =@tsbApplyNo  --會簽系統號
   AND   A.tsbDecideNo=@tsbDecideNo   --核定號
   AND   A.tsbPrePayNo=@tsbPrePayNo   --預撥號 ";

            // Each parameter name matches a placeholder in the SQL text. The caller's values are
            // sent as parameters rather than written into the query text.
            SqlParameter[] parameters = new[] {
                new SqlParameter("@tsbYear", tmptsbYear),
                new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                new SqlParameter("@tsbPrePayNo", tmptsbPrePayNo),
            };
            // The query text and parameters go together to DataBaseExt.SelectQueryData. Its
            // DataTable is returned as it is, with no further filtering or reshaping here.
            return DataBaseExt.SelectQueryData(msSql, parameters);
        }
    }
}
