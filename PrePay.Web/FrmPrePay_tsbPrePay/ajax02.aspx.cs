/*
 * Sets the pass or fail review flag on a batch of prepayment rows posted as JSON and reports the
 * outcome as JSON. Page_Load reads the year and user from session, deserializes the Array field
 * into tsbPrePay items and passes them to SettsbPrePay_tsbPassFlag. That method updates each row
 * inside one TransactionScope and then calls UpdateAccData. When SentVisaDataToAccSys is "1",
 * UpdateAccData deletes and rebuilds accounting exchange data for that row through its own
 * connection and SqlTransaction. An exception leaves the scope uncompleted and is returned as the
 * failure message.
 */
using DB.ActToOldAcc.BIZ;
using MyLibrary;
using Newtonsoft.Json;
using PrePay.Biz;
using PrePay.Domain.DTOs;
using shareFunction01;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Transactions;
using System.Data;
using System.Data.SqlClient;
using MyDBTools;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ToolsFun;
using DB.sysMenu.DAT;

namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public class ajax02 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            sysMenuBZ.CheckLogin(-1, sysMenuBZ.AutoExitType.Self, true);
            int tsbYear = StrFun.atoi(Session["default_Year"]);
            string tmpUserName = Session["default_UserName"].ToString();
            string XMLRetData = "";
            // A missing or empty Array field makes the page write nothing.
            if (Request["Array"] != null) XMLRetData = Request["Array"].ToString();
            if (!XMLRetData.Equals(""))
            {
                // Expects a JSON array of objects whose string fields match tsbPrePay, e.g.
                // [{"ApplyNo":"12","DecideNo":"3","PrePayNo":"1","tsbPrePayYear":"112","IsCheck":"true","tsbPassDTime":"..."}].
                List<tsbPrePay> tmpLS_tsbPrePay = JsonConvert.DeserializeObject<List<tsbPrePay>>(XMLRetData);
                string tmpJson = SettsbPrePay_tsbPassFlag(tmpLS_tsbPrePay, tsbYear, tmpUserName);
                Response.Write(tmpJson);
            }

        }
        /// <summary>
        /// Returns serialized ResultClass JSON; success is true only when every row's flag update
        /// and accounting update finished without throwing.
        /// </summary>
        public string SettsbPrePay_tsbPassFlag(
            List<tsbPrePay> tmpLS_tsbPrePay
            , int tmptsbYear
            , string tmpPassUser)
        {
            //此參數是追溯以前請領有 delete trigger 所設的
            string tmpDBstatus = ConfigurationManager.AppSettings["UseTriggerCopy"].ToString();
            ResultClass rc = new ResultClass();
            // All flag updates in the loop are kept together: they are committed only if Complete
            // is reached, so one failing row discards the earlier rows' updates in this scope.
            using (TransactionScope tran = new TransactionScope())
            {
                try
                {
                    foreach (tsbPrePay one in tmpLS_tsbPrePay)
                    {
                        string tmptsbPassFlag = "0";
                        // IsCheck is compared with "true" ignoring case; any other text, "1"
                        // included, gives flag "0". A null IsCheck throws here and ends in the
                        // failure message.
                        if (one.IsCheck.ToLower().Equals("true"))
                        {
                            tmptsbPassFlag = "1";
                        }
                        // A setting of exactly "0" selects the NoTrigger update. Any other value
                        // uses the trigger variant with the same arguments.
                        if (tmpDBstatus.Equals("0") == true)
                        {
                            new PrePayBase01().Update_tsbPrePay_tsbPassFlag_NoTrigger(
                                tmptsbYear
                                , StrFun.atoi(one.ApplyNo)
                                , StrFun.atoi(one.DecideNo)
                                , StrFun.atoi(one.tsbPrePayYear)
                                , StrFun.atoi(one.PrePayNo)
                                , tmptsbPassFlag
                                , tmpPassUser
                                , ConvertoAD(one.tsbPassDTime)
                                );
                        }
                        else
                        {
                            new PrePayBase01().Update_tsbPrePay_tsbPassFlag(
                                tmptsbYear
                                , StrFun.atoi(one.ApplyNo)
                                , StrFun.atoi(one.DecideNo)
                                , StrFun.atoi(one.tsbPrePayYear)
                                , StrFun.atoi(one.PrePayNo)
                                , tmptsbPassFlag
                                , tmpPassUser
                                , ConvertoAD(one.tsbPassDTime)
                                );
                        }
                        // Runs after the row's flag update, so accounting data is rebuilt for
                        // every posted row, checked or not.
                        UpdateAccData(tmptsbYear,
                            StrFun.atoi(one.ApplyNo),
                            StrFun.atoi(one.DecideNo),
                            StrFun.atoi(one.PrePayNo),
                            one.IsCheck.ToLower().Equals("true"));
                    }
                    // Reached only after every row has gone through both updates.
                    tran.Complete();
                    rc.success = true;
                    rc.msg = "審核修改完成";
                }
                catch (Exception ex)
                {
                    // The exception text goes to the client as msg; the scope is disposed without
                    // Complete.
                    rc.success = false;
                    rc.msg = ex.Message;
                }
            }
            return JsonConvert.SerializeObject(rc);
        }

        /// <summary>
        /// Reloads the decide and detail data for one prepayment. When the SentVisaDataToAccSys
        /// setting is "1", it deletes that data's accounting exchange records and may insert them
        /// again. Any other value makes it a no-op apart from the query.
        /// </summary>
        public void UpdateAccData(
            int tsbYear
            , int tsbApplyNo
            , int tsbDecideNo
            , int tsbPrePayNo
            , bool tmpFlag
            )
        {
            string SentVisaDataToAccSys = ConfigurationManager.AppSettings["SentVisaDataToAccSys"].ToString();
            bool InsertOAFlag = false;
            DataTable tmpData = new PrePayBase01().getData_PrePayModify02DTO(tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayNo);
            List<PrePayModify02DTO> tmpPrePayModify02DTO = DataToEntity.ToList<PrePayModify02DTO>(tmpData);//取得支用核定跟核定明細資料
            //交換帳務轉出
            if (SentVisaDataToAccSys == "1")
            {
                #region 交換帳務轉出
                SqlConnection DBConn = null;
                SqlCommand DBComm = null;
                SqlTransaction DBTran = null;
                try
                {
                    foreach (PrePayModify02DTO o in tmpPrePayModify02DTO)
                    {
                        #region 處理送審轉出 =SE= 交換套號出自帳務
                        // The insert branch opens when both values convert to 0, e.g. 0 + 0; a
                        // VisaKind of 1 with ChkFlag 0 gives 1 and skips it.
                        int VisaKind = DBConver.ToInt(o.AtsbProdVisaKind);
                        int ChkFlag = DBConver.ToInt(o.AisEtcPayment);

                        if ((VisaKind + ChkFlag) == 0)
                        {
                            // Declared outside the loop, so once a row sets it, later rows in the
                            // same call also take the insert branch.
                            InsertOAFlag = true;
                        }
                        // The returned flag decides whether this iteration commits DBTran at its
                        // end.
                        bool chkTran = MyDBTools.DBSQLTool.CheckConnection(ref DBComm, ref DBTran, ref DBConn);//開啟交易	                        

                        //刪除交換套號檔資料 
                        // 預算交換、外幣交換、逾期付款                          
                        // 支票 : AisEtcPayment 
                        // 1:領款人負擔匯費、0:公司負擔匯費
                        PayVisaToAccData.DeleteAccVisaData(o.BtsbYear, o.BtsbApplyNo,
                            o.CacmNo1 == null ? o.BtsbDecideSeq : DBConver.ToInt(o.CacmNo1), o.BtsbDecideSeq, o.BtsbYear,
                            DBConver.ToInt(o.BtsbPayNoMapping), DBConver.ToInt(o.BtsbPayNoMapping), 0, ref DBComm, ref DBConn, ref DBTran);
                        // Both default to 1. When CacmNo1 converts to 3 and BtsbDecideSeq is 5,
                        // both become 5; when CacmNo1 converts to 5, both stay 1.
                        int daydiff1 = 1;
                        int daydiff2 = 1;
                        if (DBConver.ToInt(o.CacmNo1) != o.BtsbDecideSeq)
                        {
                            daydiff1 = DBConver.ToInt(o.BtsbDecideSeq);//用來計算間隔日期原CacmNo1
                            daydiff2 = DBConver.ToInt(o.BtsbDecideSeq);
                        }
                        if (InsertOAFlag)
                        {
                            int IntSL2 = 0;
                            PayVisaToAccData.ChkAccExchNo(o.BtsbYear, o.BtsbApplyNo, o.BtsbApplySeq,
                                o.CacmNo1 == null ? o.BtsbDecideSeq : DBConver.ToInt(o.CacmNo1),
                                daydiff1,
                                o.BtsbDecideSeq, 1, o.BtsbPrePayYear,
                                DBConver.ToInt(o.BtsbPayNoMapping),
                                daydiff2,
                                DBConver.ToInt(o.BtsbPayNoMapping),
                                0, "0", "1", ref DBComm, ref DBConn, ref DBTran, ref IntSL2);
                        }

                        // Commits per row, so rows already committed here stay committed even if a
                        // later row throws.
                        if (chkTran == true)
                        {
                            DBTran.Commit();
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // Rethrows to SettsbPrePay_tsbPassFlag, whose catch turns it into the failure
                    // message and leaves its scope uncompleted.
                    throw ex;
                }
                finally
                {
                    // Runs on success and failure alike, disposing whatever connection, command
                    // and transaction the ref calls left in these variables.
                    if (DBConn != null) DBConn.Dispose();
                    if (DBComm != null) DBComm.Dispose();
                    if (DBTran != null) DBTran.Dispose();
                }
                #endregion
            }
        }
        /// <summary>
        /// Returns the date parsed by DateTimeExt.IsValidDate when it reports the string as valid.
        /// Otherwise it returns the current server time, so a blank or unparseable pass time never
        /// reaches the update as null.
        /// </summary>
        public DateTime? ConvertoAD(string tmpDateString)
        {
            DateTime tmpDate;
            bool IsValidDate = DateTimeExt.IsValidDate(tmpDateString, out tmpDate);
            if (IsValidDate)
            {
                return tmpDate;
            }
            else
                return DateTime.Now;
        }
        /// <summary>
        /// The JSON reply of SettsbPrePay_tsbPassFlag; msg holds either the completion text or the
        /// exception message.
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }

        }
        /// <summary>
        /// All fields arrive as strings; the numeric ones are converted with StrFun.atoi and the
        /// pass time with ConvertoAD before use.
        /// </summary>
        public class tsbPrePay
        {
            public string PrePayNo { get; set; }
            public string ApplyNo { get; set; }
            public string DecideNo { get; set; }

            public string IsCheck { get; set; }
            public string tsbPrePayYear { get; set; }
            public string tsbPassDTime { get; set; }
        }
    }
}
