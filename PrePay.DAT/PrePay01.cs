/*
 * Reads and writes pre-payment data across the tsbPrePay, tsbPrePayDtl, tsbDecide, tsbDecideDtl,
 * tsbInspect, tsbReceipt, actPay and actPayAtt tables. Each method builds parameterized SQL text
 * and passes it to DataBaseExt.SelectQueryData, which runs the UPDATE and DELETE statements as
 * well as the queries. The class holds no state, so methods can be called in any order; callers
 * pass the key columns (year, apply number, decide number, pre-pay year and number, sequence
 * numbers) as ints. Two statements are patched before running by replacing a {@...} marker, so the
 * SQL sent depends on the input. Only getSystemNo opens its own connection and transaction.
 */
using System;
using System.Data.SqlClient;
using ToolsFun;
using MyLibrary;

using System.Linq;

namespace PrePay.DAT
{
    /// <summary>
    /// Has no fields, so an instance carries nothing between calls and every method depends only on
    /// its arguments and the database.
    /// </summary>
    public class PrePay01
    {
        /// <summary>
        /// Gets the value that MsDbFun.GetDbTableYearInc yields for table actWay, keyed by acwYear
        /// = tmpDefault_Year with number column acwNo, on a private connection and transaction.
        /// That value goes through ToString and int.Parse, so anything that is not integer text
        /// throws FormatException.
        /// </summary>
        public int getSystemNo(int tmpDefault_Year,string tmpConnectionTxt)
        {


            // The connection comes from the caller's connection string and is not shared with
            // DataBaseExt, so the counter work runs apart from the other methods' statements.
            SqlConnection myConnection = new SqlConnection(tmpConnectionTxt);
            SqlTransaction myTrans = null;

            myConnection.Open();
            // The transaction is begun before the helper runs because the helper takes both the
            // connection and the transaction by ref and works inside them.
            myTrans = myConnection.BeginTransaction();
            try
            {
                int tmpInt = int.Parse(MsDbFun.GetDbTableYearInc("actWay", "acwYear", tmpDefault_Year, "acwNo", 1, false, ref myConnection, ref myTrans).ToString());
                // Commit is reached only after the parse succeeds. If the helper or the parse
                // throws, the transaction is never committed, and closing the connection in
                // finally discards its work.
                myTrans.Commit();

                return tmpInt;
            }
            catch
            {
                // Rethrowing with a bare throw keeps the original exception and stack trace, and
                // the finally block still runs afterwards.
                throw;
            }
            finally
            {
                // Runs on both the return path and the exception path, so the connection opened
                // above is closed either way.
                myConnection.Close();
            }
          
        }





        /// <summary>
        /// 取得預算明細維護資料
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable getData_PrePayModify02DTO(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayNo)
        {
            
            //--取該預撥暨明細號資料

            string sql = @"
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
,B.FK_DetailNo      as        BFK_DetailNo

,C.tsbMoney as CtsbMoney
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
,C.acmNo1 as CacmNo1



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


            // The WHERE clause filters only the header A by year, apply number, decide number and
            // pre-pay number. tsbPrePayYear is not filtered, so headers that differ only in
            // pre-pay year all match. Because tsbDecideDtl is inner-joined on B's columns, a
            // header with no tsbPrePayDtl rows yields an empty table despite the LEFT JOIN.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                        new SqlParameter("@tsbPrePayNo", tmptsbPrePayNo)

                    };


            // Each result row is one pre-pay detail line with its header columns repeated. The A,
            // B and C prefixes keep same-named columns such as tsbMoney apart.
            return DataBaseExt.SelectQueryData(sql, parm);

        }



        /// <summary>
        /// 取得預算維護資料
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable getData_PrePayModify01DTO(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayNo)
        {



            // Joins the apply (A) and decide (B) rows, both with pass flag '1', left-joins the
            // pre-pay headers (C) and inner-joins every decide detail line (D). The {@replace}
            // marker must stay at the start of the final condition line, because the code below
            // may turn that whole line into a comment.
            string sql = @"
--//撈取修改或新增畫面所需檔案(modify頁)
--寫在PrePay.DAT 內 PrePay01.cs getData_PrePayModify01DTO() 內
-- DTO 為 PrePay.Domain 內 PrePayModify01DTO.cs
SELECT 

           ---applay
  A.tsbYear    as  AtsbYear
, A.tsbApplyNo   as     AtsbApplyNo
, A.tsbTSBYear   as       AtsbTSBYear
, A.tsbTrustSubsidyName  as   AtsbTrustSubsidyName
--, A.tsbKindID  as   AtsbKindID
, A.tsbPlanCode  as  AtsbPlanCode
, A.tsbBgtYear  as   AtsbBgtYear
, A.tsbBgtMonth  as   AtsbBgtMonth
, A.tsbBgtUnitNo  as   AtsbBgtUnitNo
, A.tsbApplyWordNum  as  AtsbApplyWordNum
, A.tsbMarkDate  as   AtsbMarkDate
, A.tsbMarkUnitNo  as   AtsbMarkUnitNo
, A.tsbMarkUserNo  as   AtsbMarkUserNo
, A.tsbWorkUnitNo  as    AtsbWorkUnitNo
, A.tsbWorkUserNo   as    AtsbWorkUserNo
, A.tsbMoney   as     AtsbMoney
, A.tsbMemo   as    AtsbMemo
, A.tsbSubMemo   as    AtsbSubMemo
, A.tsbCreateDTime   as  AtsbCreateDTime
, A.tsbCreateUser     as  AtsbCreateUser
, A.tsbModifyDTime   as  AtsbModifyDTime
, A.tsbModifyUser   as    AtsbModifyUser
, A.tsbPassFlag  as    AtsbPassFlag
, A.tsbPassDTime  as   AtsbPassDTime
, A.tsbPassUser   as   AtsbPassUser
, A.IsTransfer  as   AIsTransfer
, A.IsInterest  as   AIsInterest
          ---tsbdecide
,B.tsbDecideNo  as    BtsbDecideNo
,B.tsbPassFlag AS BtsbPassFlag
,B.tsbMoney as  BtsbMoney
,B.tsbDecideDate  as  BtsbDecideDate
,B.tsbMemo as BtsbMemo ,
--,B.tsbPayeeKind  as  BtsbPayeeKind,
 
           ---tsbprepay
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
C.tsbPassUser        as      CtsbPassUser  ,

C.tsbProdVisaKind    as      CtsbProdVisaKind,
C.isEtcPayment       as      CisEtcPayment,
C.tsbGroupNo         as      CtsbGroupNo,
C.tsbEtcPayWordNum   as      CtsbEtcPayWordNum,



    --
D.tsbApplySeq as DtsbApplySeq,
D.tsbOutlayYear  as  DtsbOutlayYear,
D.tsbOutlayCode  as  DtsbOutlayCode,
D.tsbPayeeNo  as  DtsbPayeeNo,
D.tsbPayeeName  as  DtsbPayeeName,
D.tsbDecideSeq  as  DtsbDecideSeq,
D.tsbMoney  as  DtsbMoney,
D.tsbMoney1  as   DtsbMoney1,
D.tsbMoneyTotal as DtsbMoneyTotal,
D.tsbPlanCode    as DtsbPlanCode,     
D.tsbCaseKind  as    DtsbCaseKind,     
--新增
D.tsbAccKind  as  DtsbAccKind,
D.tsbBgtSourceCode  as  DtsbBgtSourceCode,
D.tsbBgtDepCode as DtsbBgtDepCode

      

from  dbo.tsbApply as A
INNER  join  dbo.tsbDecide as B 
                 on A.tsbYear =B.tsbYear 
                AND  A.tsbApplyNo =B.tsbApplyNo 

LEFT JOIN    tsbPrePay  as C
              on   C.tsbYear =B.tsbYear
             AND    C.tsbApplyNo = B.tsbApplyNo
             AND   C.tsbDecideNo = B.tsbDecideNo

INNER JOIN  tsbDecideDtl D
     on  B.tsbYear = D.tsbYear  --核定年度
    AND  B.tsbApplyNo =D.tsbApplyNo --會簽系統號
    AND B.tsbDecideNo =D.tsbDecideNo   --核定號


WHERE   A.tsbPassFlag='1'      
   AND  B.tsbPassFlag='1'
   AND  B.tsbYear=@tsbYear  --會簽年度
   AND  B.tsbApplyNo =@tsbApplyNo  --會簽系統號
   AND  B.tsbDecideNo=@tsbDecideNo   --核定號
  {@replace} AND  C.tsbPrePayNo=@tsbPrePayNo   --預撥號 ";



            // Pre-pay number 0 turns the marker into "--", so the pre-pay condition becomes a SQL
            // comment and every header comes back, along with decide rows that have no header at
            // all through the LEFT JOIN. Any other number, for example 5, keeps "AND
            // C.tsbPrePayNo=@tsbPrePayNo", which also drops decide rows with no header, since a
            // NULL C.tsbPrePayNo never equals 5.
            if(tmptsbPrePayNo==0)
            {
                sql = sql.Replace("{@replace}", "--");
            }
            else
            {
                sql = sql.Replace("{@replace}", "");
            }

            // @tsbPrePayNo is supplied even when its condition is commented out. SQL Server
            // accepts a declared parameter that the text never uses.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                        new SqlParameter("@tsbPrePayNo", tmptsbPrePayNo)

                    };


            // C and D are each joined to B on their own, so every detail line repeats for each
            // matching header. With number 0, three detail lines and two headers give 3 × 2 = 6
            // rows.
            return DataBaseExt.SelectQueryData(sql, parm);

        }




        /// <summary>
        /// Returns the tsbDecideDtl columns for one decide detail. It is found by year, apply
        /// number, decide number and decide sequence, without the apply sequence.
        /// </summary>
        public System.Data.DataTable gettsbDtlData(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbDecideSeq)
        {


            //取核定明細檔資料
            string sql = @"
--取核定明細檔資料
        SELECT
A.tsbYear,
A.tsbApplyNo,
A.tsbApplySeq,
A.tsbDecideNo,
A.tsbDecideSeq,
A.tsbBgtKind,
A.tsbBgtYear,
A.tsbBgtMonth,
A.tsbPayeeNo,
A.tsbPayeeName,
A.tsbOutlayYear,
A.tsbOutlayCode,
A.tsbBgtSourceCode,
A.tsbAccKind,
A.tsbBizCode,
A.tsbMoney,
A.tsbMoney1,
A.tsbMoneyTotal,
A.tsbMemo,
A.tsbContractDTime,
A.tsbPlanCode,
A.tsbBgtDepCode


FROM
dbo.tsbDecideDtl AS A
WHERE
A.tsbYear = @tsbYear AND
A.tsbApplyNo = @tsbApplyNo AND
--核定明細檔不重複所以不需要會簽明細號
--A.tsbApplySeq = @tsbApplySeq AND 
A.tsbDecideNo =@tsbDecideNo AND
A.tsbDecideSeq = @tsbDecideSeq";


            // Only these four values are bound, matching the four placeholders left active in the
            // WHERE clause.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                        new SqlParameter("@tsbDecideSeq", tmptsbDecideSeq)

                    };
            // An empty table means no decide detail matches the four keys.
            return DataBaseExt.SelectQueryData(sql, parm);
        }

        /// <summary>
        /// 更改預撥審核狀態
        /// </summary>
        public void Update_tsbPrePay_tsbPassFlag(
             int tmptsbYear
            , int tmptsbApplyNo
            , int tmptsbDecideNo
            , int tmptsbPrePayYear
            , int tmptsbPrePayNo
            , string tsbPassFlag
            , string tmptsbPassUser
            , DateTime? tsbPassDTime
            )
        {

            // Sets the flag and pass user. It stamps the modify time with the server's GETDATE()
            // and the modify user with the pass user. The pass time comes from the {@tsbPassDTime}
            // marker filled in below.
            string sql = @"
UPDATE tsbPrePay SET 
  tsbPassFlag=@tsbPassFlag

--第一次為空值，就塞時間，如果有值就略過
--, tsbPassDTime =  CASE   WHEN  ISNULL(tsbPassDTime,'') = ''  THEN GETDATE() ELSE  tsbPassDTime  END 
, tsbPassUser= @tsbPassUser

, tsbModifyDTime = GETDATE()  --修改時間
, tsbModifyuser = @tsbPassUser  --修改者
, {@tsbPassDTime}


WHERE 
    tsbYear=@tsbYear
AND tsbApplyNo= @tsbApplyNo
AND tsbDecideNo=@tsbDecideNo 
AND tsbPrePayYear=@tsbPrePayYear
AND tsbPrePayNo=@tsbPrePayNo

";


            // Only the flag "1" writes the caller's tsbPassDTime. Any other value, such as "0" or
            // "", sets tsbPassDTime to NULL. tsbPassFlag must not be null, or Equals throws
            // NullReferenceException.
            if (tsbPassFlag.Equals("1"))
                sql = sql.Replace("{@tsbPassDTime}", "tsbPassDTime=@tsbPassDTime");
            else
                sql = sql.Replace("{@tsbPassDTime}", "tsbPassDTime=null");



            // The order here differs from the order in the SQL text. SqlClient binds parameters by
            // name, so the order does not matter.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                        new SqlParameter("@tsbPrePayYear", tmptsbPrePayYear),
                        new SqlParameter("@tsbPrePayNo", tmptsbPrePayNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                        new SqlParameter("@tsbPassFlag", tsbPassFlag),
                        new SqlParameter("@tsbPassUser", tmptsbPassUser),
                        new SqlParameter("@tsbPassDTime", tsbPassDTime)
                    };
            // The UPDATE runs through the select helper, and its returned table is ignored.
            DataBaseExt.SelectQueryData(sql, parm);

        }


        /// <summary>
        /// Runs the same tsbPrePay update as Update_tsbPrePay_tsbPassFlag, with two differences.
        /// The modify time is the caller's tsbPassDTime rather than the server clock. The batch
        /// also copies the approval onto the matching actPay rows.
        /// </summary>
        public void Update_tsbPrePay_tsbPassFlag_NoTrigger(
            int tmptsbYear
           , int tmptsbApplyNo
           , int tmptsbDecideNo
           , int tmptsbPrePayYear
           , int tmptsbPrePayNo
           , string tsbPassFlag
           , string tmptsbPassUser
           , DateTime? tsbPassDTime
           )
        {

            // The batch updates tsbPrePay, then reads tsbPassDTime back into @tmpResultDTime so
            // actPay gets exactly what was stored. When the flag is not "1", that value is NULL,
            // so acpPassDate, acpUnitPassDate and acpUnitPassDTime become NULL too. CONVERT style
            // 111 cuts the time off the dates, so a time of 15:42 on some day becomes midnight of
            // that day. actPay rows are chosen through the tsbPayNoMapping values of this
            // pre-pay's detail lines, across every acmNo1.
            string sql = @"
--預撥勾選審核通過或取消
UPDATE tsbPrePay SET 
  tsbPassFlag=@tsbPassFlag

--第一次為空值，就塞時間，如果有值就略過
--, tsbPassDTime =  CASE   WHEN  ISNULL(tsbPassDTime,'') = ''  THEN GETDATE() ELSE  tsbPassDTime  END 
, tsbPassUser= @tsbPassUser

, tsbModifyDTime = @tsbPassDTime  --修改時間
, tsbModifyuser = @tsbPassUser  --修改者
, {@tsbPassDTime}

WHERE 
    tsbYear=@tsbYear
AND tsbApplyNo= @tsbApplyNo
AND tsbDecideNo=@tsbDecideNo 
AND tsbPrePayYear=@tsbPrePayYear
AND tsbPrePayNo=@tsbPrePayNo ;


--查詢儲存進去時間值
declare  @tmpResultDTime datetime;
set @tmpResultDTime =  (select  tsbPassDTime  From tsbPrePay
WHERE 
    tsbYear=@tsbYear
AND tsbApplyNo= @tsbApplyNo
AND tsbDecideNo=@tsbDecideNo 
AND tsbPrePayYear=@tsbPrePayYear
AND tsbPrePayNo=@tsbPrePayNo);



 --修改主檔
     Update  dbo.actPay  set  

 acpPassFlag         =@tsbPassFlag
,acpPassDate         = CONVERT( DATETIME, CONVERT(VARCHAR (10), @tmpResultDTime, 111), 111 )  --T.tsbPassDTime 去除時間部分
,acpPassUser          = @tsbPassUser
,acpUnitPassFlag   = @tsbPassFlag
,acpUnitPassDate   = CONVERT( DATETIME, CONVERT(VARCHAR (10), @tmpResultDTime, 111), 111 )  --T.tsbPassDTime 去除時間部分
,acpUnitPassDTime  = @tmpResultDTime
,acpUnitPassUser       = @tsbPassUser


        where   1 = 1
             AND  dbo.actPay.acmYear =@tsbYear
             AND  dbo.actPay.acmNo = @tsbApplyNo
             --AND  dbo.actPay.acmNo1 = 0
             AND  dbo.actPay.acpPayYear = @tsbPrePayYear
             AND  dbo.actPay.acpPayNo in 
                            (
                                      select P.tsbPayNoMapping from tsbPrePayDtl  P where
                                      1=1
                                      AND P.tsbYear = @tsbYear
                                      AND P.tsbApplyNo = @tsbApplyNo
                                      AND P.tsbDecideNo =@tsbDecideNo
                                      AND P.tsbPrePayYear =@tsbPrePayYear  
                                      AND P.tsbPrePayNo=@tsbPrePayNo
                            )";


            // This is the same marker rule as the other update: "1" stores the given time, and
            // anything else stores NULL, which the read-back then spreads to actPay.
            if (tsbPassFlag.Equals("1"))
                sql = sql.Replace("{@tsbPassDTime}", "tsbPassDTime=@tsbPassDTime");
            else
                sql = sql.Replace("{@tsbPassDTime}", "tsbPassDTime=null");



            // Both statements in the batch share these named parameters, so one set serves the
            // tsbPrePay update, the read-back and the actPay update.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                        new SqlParameter("@tsbPrePayYear", tmptsbPrePayYear),
                        new SqlParameter("@tsbPrePayNo", tmptsbPrePayNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                        new SqlParameter("@tsbPassFlag", tsbPassFlag),
                        new SqlParameter("@tsbPassUser", tmptsbPassUser),
                        new SqlParameter("@tsbPassDTime", tsbPassDTime)
                    };
            // Both UPDATEs run as one batch through the helper, and the returned table is
            // discarded.
            DataBaseExt.SelectQueryData(sql, parm);

        }

        /// <summary>
        /// 撈取分進度
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable Chk_HavetsbInspect(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo)
        {


            // Returns every audited tsbInspect row (tsbAuditFlag = 1) for the year, apply number
            // and decide number, over all apply and decide sequences. An empty table means no such
            // row exists.
            string sql = @"
      SELECT * from tsbInspect

WHERE tsbYear=@tsbYear
AND   tsbApplyNo =@tsbApplyNo 
--AND   tsbApplySeq =1
AND   tsbDecideNo=@tsbDecideNo
--AND   tsbDecideSeq=1
and   tsbAuditFlag =1";
            // Three keys are enough because the sequence conditions in the SQL are commented out.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo", tmptsbApplyNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo)
                    };
            // The result carries all tsbInspect columns (SELECT *), so its shape follows the
            // table.
            return DataBaseExt.SelectQueryData(sql, parm);





        }



        /// <summary>
        /// 檢查債付的餘額
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable Chk_HavePreMoney(int tmptsbYear, int tmptsbApplyNo, int tmptsbDecideNo, int tmptsbPrePayYear, int tmptsbApplySeq, int tmptsbDecideSeq)
        {

            // Each UNION branch sums one amount into its own column slot and puts '' in the other
            // two. Because the first branch's column is an int sum, '' converts to 0. The outer
            // SUMs then add the slots, and the first branch supplies the column names. Example:
            // decided 1000 gives (1000,0,0), pre-paid 300 gives (0,300,0) and received 100 gives
            // (0,0,100), so the result is 1000, 300, 100 and 可用餘額 700. Received money is returned
            // but not subtracted. The pre-paid and received sums cover every pre-pay number in
            // @tsbPrePayYear.
            string sql = @"
     SELECT  SUM(核定金額) as 核定金額 
       ,SUM(已預撥金額) as 已預撥金額 
       ,SUM(繳回金額) as 繳回金額
       --, (SUM(核定金額)- SUM(已預撥金額)-SUM(繳回金額) )as  可用餘額 錯誤會扣兩次
       --, (SUM(核定金額)- SUM(已預撥金額)+SUM(繳回金額) )as  可用餘額  如果繳回可以重複用要家回去
       ,(SUM(核定金額)- SUM(已預撥金額))as  可用餘額      --目前當繳回的錢不可以再用

FROM (
  ---該筆明細檔核定金額
select SUM(tsbMoney) as 核定金額 ,'' as 已預撥金額,  '' as 繳回金額   from
tsbDecideDtl   AS D 
where  1=1
AND D.tsbYear=@tsbYear
AND D.tsbApplyNo=@tsbApplyNo
AND D.tsbDecideNo=@tsbDecideNo
--AND R.tsbPrePayYear=104
--AND P.tsbPrePayNo=1
AND D.tsbApplySeq=@tsbApplySeq
AND D.tsbDecideSeq=@tsbDecideSeq
UNION

  --- 該明細檔目前已分配預撥總額
select   '' as 已預撥金額,    SUM(tsbMoney) as 已預撥金額      ,  '' as 繳回金額   from
tsbPrePayDtl AS P 
where  1=1
AND P.tsbYear=@tsbYear
AND P.tsbApplyNo=@tsbApplyNo
AND P.tsbDecideNo=@tsbDecideNo
AND P.tsbPrePayYear=@tsbPrePayYear
--AND P.tsbPrePayNo=1
AND P.tsbApplySeq=@tsbApplySeq
AND P.tsbDecideSeq=@tsbDecideSeq
UNION

         ---該筆明細檔釋金額
select  '' as 核定金額 ,'' as 已預撥金額,     SUM(tsbReceiveMoney) as 繳回金額  from
tsbReceipt   AS R 
where  1=1
AND R.tsbYear=@tsbYear
AND R.tsbApplyNo=@tsbApplyNo
AND R.tsbDecideNo=@tsbDecideNo
AND R.tsbPrePayYear=@tsbPrePayYear
--AND P.tsbPrePayNo=1
AND R.tsbApplySeq=@tsbApplySeq
AND R.tsbDecideSeq=@tsbDecideSeq

) as D";
            // These six keys feed all three branches. The decided branch ignores @tsbPrePayYear,
            // because tsbDecideDtl has no pre-pay year filter.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@tsbYear", tmptsbYear),
                        new SqlParameter("@tsbApplyNo",tmptsbApplyNo),
                        new SqlParameter("@tsbDecideNo", tmptsbDecideNo),
                        new SqlParameter("@tsbPrePayYear", tmptsbPrePayYear),
                        new SqlParameter("@tsbApplySeq", tmptsbApplySeq),
                        new SqlParameter("@tsbDecideSeq", tmptsbDecideSeq)
                    };
            // With no pre-pay rows, that branch's SUM is NULL. The outer SUM skips NULL, so 已預撥金額
            // is 0 and 可用餘額 equals the decided amount.
            return DataBaseExt.SelectQueryData(sql, parm);


        }









        /// <summary>
        /// Lists the distinct atmCode, atmName and atkCode for one pay number's attachments. ORDER
        /// BY 1 sorts on the first selected column, atmCode.
        /// </summary>
        public System.Data.DataTable GetData_actPayAttData1(int tmptsbYear, int tmptsbApplyNo, int tmptsbPrePayYear, int tmptsbPayNoMapping, int tmptsbDecideSeq)
        {
            string sql = @"Select 
 Distinct atmCode, atmName, atkCode   From  actPayAtt
 Where 1=1 
 And acmYear =  @acmYear 
 And acmNo =  @acmNo 
 AND acmNo1 = @acmNo1
 And acpPayYear =  @acpPayYear 
 And acpPayNo =  @acpPayNo  Order By    1 ";

            // The pre-pay keys map onto the actPay columns: year to acmYear, apply number to
            // acmNo, pre-pay year to acpPayYear, pay-number mapping to acpPayNo, and decide
            // sequence to acmNo1.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@acmYear", tmptsbYear),
                        new SqlParameter("@acmNo", tmptsbApplyNo),
                        new SqlParameter("@acpPayYear", tmptsbPrePayYear),
                        new SqlParameter("@acpPayNo", tmptsbPayNoMapping),
                        new SqlParameter("@acmNo1", tmptsbDecideSeq)
                    };
            return DataBaseExt.SelectQueryData(sql, parm);
        }



        /// <summary>
        /// Lists the distinct atdNo, atdNameHtml and atmCode rows for the same key, sorted by
        /// atmCode and then by atdNo.
        /// </summary>
        public System.Data.DataTable GetData_actPayAttData2(int tmptsbYear, int tmptsbApplyNo, int tmptsbPrePayYear, int tmptsbPayNoMapping, int tmptsbDecideSeq)
        {
            string sql = @"Select 
Distinct atdNo, atdNameHtml, atmCode   
From  actPayAtt
Where 1=1 
 And acmYear =  @acmYear 
 And acmNo =  @acmNo 
 AND  acmNo1 =@acmNo1
 And acpPayYear =  @acpPayYear 
 And acpPayNo =  @acpPayNo
  
Order By atmcode,   1 ";

            // This uses the same column mapping as GetData_actPayAttData1, so both lists describe
            // the same attachment rows.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@acmYear", tmptsbYear),
                        new SqlParameter("@acmNo", tmptsbApplyNo),
                        new SqlParameter("@acpPayYear", tmptsbPrePayYear),
                        new SqlParameter("@acpPayNo", tmptsbPayNoMapping),
                        new SqlParameter("@acmNo1", tmptsbDecideSeq)
                    };
            return DataBaseExt.SelectQueryData(sql, parm);



        }

        public System.Data.DataTable GetData_actPayAttData3(int tmptsbYear, int tmptsbApplyNo, int tmptsbPrePayYear, int tmptsbPayNoMapping, int tmptsbDecideSeq)
        {


            string sql = @"Select Distinct 

atmCode
, atmName
, atkCode   
,  (
replace(replace(replace((
Select  --distinct   
'@'+ atdNameHtml 
From  actPayAtt B
Where 1=1 
 And B.acmYear =  A.acmYear
 And B.acmNo =  A.acmNo
 And B.acpPayYear = A.acpPayYear
 And B.acpPayNo = A.acpPayNo
 AND B.atmCode =A.atmCode --按照atmcode區分
 AND B.acmNo1=A.acmNo1
Order By  B.attNo
  FOR XML PATH('')  ), '&lt;', '<'), '&gt;', '>'), '&amp;', '&') --輸入值存檔時已 HtmlEncode

  ) as htmlData


From  actPayAtt A
 Where 1=1 
 And acmYear =  @acmYear 
 And acmNo =  @acmNo 
 And acpPayYear =  @acpPayYear 
 And acpPayNo =  @acpPayNo 
 AND  acmNo1 =@acmNo1
 Order By    1  
  ";



            // The same five-key mapping filters both the outer rows and, through the A-to-B
            // correlation, the joined names.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@acmYear", tmptsbYear),
                        new SqlParameter("@acmNo", tmptsbApplyNo),
                        new SqlParameter("@acpPayYear", tmptsbPrePayYear),
                        new SqlParameter("@acpPayNo", tmptsbPayNoMapping),
                        new SqlParameter("@acmNo1", tmptsbDecideSeq)
                    };
            // DISTINCT is what collapses the rows, because every row sharing atmCode, atmName and
            // atkCode yields the same htmlData.
            return DataBaseExt.SelectQueryData(sql, parm);

        }


        /// <summary>
        /// Deletes the attachment rows of one pay number limited to one acmNo1, which is fed from
        /// the decide sequence.
        /// </summary>
        public void Delete_actPayAttData(int tmptsbYear, int tmptsbApplyNo, int tmptsbPrePayYear, int tmptsbPayNoMapping, int tmptsbDecideSeq)
        {

            string sql = @"Delete
From  actPayAtt 
 Where 1=1 
 And acmYear =  @acmYear 
 And acmNo =  @acmNo 
 And acpPayYear =  @acpPayYear 
 And acpPayNo =  @acpPayNo 
 AND acmNo1 =@acmNo1
  ";
            // This uses the same mapping as the reads, so it removes exactly the rows
            // GetData_actPayAttData1 to 3 return for these arguments.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@acmYear", tmptsbYear),
                        new SqlParameter("@acmNo", tmptsbApplyNo),
                        new SqlParameter("@acpPayYear", tmptsbPrePayYear),
                        new SqlParameter("@acpPayNo", tmptsbPayNoMapping),
                        new SqlParameter("@acmNo1", tmptsbDecideSeq)
                    };
            // The DELETE runs through the select helper, and nothing reports how many rows were
            // removed.
            DataBaseExt.SelectQueryData(sql, parm);
        }


        /// <summary>
        /// Deletes the attachment rows of a pay number for every acmNo1, because the acmNo1
        /// condition is commented out.
        /// </summary>
        public void Delete_actPayAttDatabyPayNo(int tmptsbYear, int tmptsbApplyNo, int tmptsbPrePayYear, int tmptsbPayNoMapping)
        {

            string sql = @"Delete
From  actPayAtt 
 Where 1=1 
 And acmYear =  @acmYear 
 And acmNo =  @acmNo 
 And acpPayYear =  @acpPayYear 
 And acpPayNo =  @acpPayNo 
-- AND acmNo1 =@acmNo1
  ";
            // Only four parameters are bound, since the statement no longer references @acmNo1.
            SqlParameter[] parm = new SqlParameter[]{
                        new SqlParameter("@acmYear", tmptsbYear),
                        new SqlParameter("@acmNo", tmptsbApplyNo),
                        new SqlParameter("@acpPayYear", tmptsbPrePayYear),
                        new SqlParameter("@acpPayNo", tmptsbPayNoMapping)
                    };
            DataBaseExt.SelectQueryData(sql, parm);
        }



        /// <summary>
        /// WHERE 1=0 matches nothing, so the result is an empty table with actPayAtt's columns, and
        /// TOP 1 changes nothing.
        /// </summary>
        public System.Data.DataTable get_actPayAttDT()
        {


            string sql = @"select top 1 *
From  actPayAtt A
 Where 1=0 ";



            // An empty parameter array is passed because the statement has no placeholders.
            return DataBaseExt.SelectQueryData(sql, new SqlParameter[0]);
        }



    }
}
