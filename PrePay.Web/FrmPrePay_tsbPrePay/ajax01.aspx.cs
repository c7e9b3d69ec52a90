/*
 * Answers a request with JSON describing one decide-detail row. Page_Load takes the year from
 * session and ApplyNo, DecideNo and DecideSeq from the query or form. It loads the matching rows
 * through PrePayBase01 and maps the first one to a tsbDecideDtlDTO. It then adds the outlay-code
 * items looked up by that row's outlay code, budget department and outlay year, and writes
 * everything as a serialized ResultClass.
 */
using DB.sysMenu.DAT;
using PrePay.Biz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ToolsFun;
using System.Data;
using tsbDecideDtlT.Domain.DTOs;
using Newtonsoft.Json;
using codOutlayCodeT.DAT;
using shareFunction01;
using codOutlayCodeT.Biz;
namespace PrePay.Web.FrmPrePay_tsbPrePay
{
    public class ajax01 : System.Web.UI.Page
    {
        /// <summary>
        /// Set only in Page_Load, and only when the lookup finds at least one row.
        /// </summary>
        tsbDecideDtlDTO tmptsbDecideDtlDTO;
        protected void Page_Load(object sender, EventArgs e)
        {
            sysMenuBZ.CheckLogin(-1, sysMenuBZ.AutoExitType.Self, true);
            int tsbYear = StrFun.atoi(Session["default_Year"]);
            string tmpUserName = Session["default_UserName"].ToString();
            int tsbApplyNo = 0;
            int tsbDecideNo = 0;
            int tsbDecideSeq = 0;
            if (Request["ApplyNo"] != null)
                tsbApplyNo = StrFun.atoi(Request["ApplyNo"]);
            if (Request["DecideNo"] != null)
                tsbDecideNo = StrFun.atoi(Request["DecideNo"]);
            if (Request["DecideSeq"] != null)
                tsbDecideSeq = StrFun.atoi(Request["DecideSeq"]);
            // A missing key stays 0, so a request lacking any of the four, or with no year in
            // session, gets an empty response rather than JSON.
            if (tsbYear > 0 && tsbApplyNo > 0 && tsbDecideNo > 0 && tsbDecideSeq > 0)
            {
                ResultClass tmpResultClass = new ResultClass();
                DataTable tmpDt=new PrePayBase01().gettsbDtlData(tsbYear, tsbApplyNo, tsbDecideNo, tsbDecideSeq);
                if (tmpDt.Rows.Count > 0)
                {
                    // If the query returns several rows, only the first mapped one is sent back.
                    tmptsbDecideDtlDTO = DataToEntity.ToList<tsbDecideDtlDTO>(tmpDt).FirstOrDefault();
                    tmpResultClass.success = true;
                    tmpResultClass.tsbDecideDtlDTO = tmptsbDecideDtlDTO;
                    tmpResultClass.codOutlayCodeItem = new codOutlayCodeTBase01().getoulayJSONStringbyoutlayCode_For_CDGBCE(
                            tmptsbDecideDtlDTO.tsbOutlayCode, tmptsbDecideDtlDTO.tsbBgtDepCode, DBConver.ToInt(tmptsbDecideDtlDTO.tsbOutlayYear));
                }
                else
                {
                    // On the not-found path, tsbDecideDtlDTO and codOutlayCodeItem are left null
                    // and serialize as null under Newtonsoft's default settings.
                    tmpResultClass.success = false;
                    tmpResultClass.msg = "查無資料";
                }
                string jsonResult = JsonConvert.SerializeObject(tmpResultClass);
                Response.Write(jsonResult);
            }
        }
        /// <summary>
        /// Its property names become the JSON keys as written, so the client script must read
        /// success, msg, tsbDecideDtlDTO and codOutlayCodeItem with this exact casing.
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
            public tsbDecideDtlDTO tsbDecideDtlDTO { get; set; }

            public List<codOutlayCodeT01.DDLOutlayCodeItem> codOutlayCodeItem { get; set; }
        }
        public class DDLOutlayCodeItem
        {
            public string IText { get; set; }
            public string Ivalue { get; set; }
        }
    }
}
