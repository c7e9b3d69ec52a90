// Stand-in for the accounting system's budget checks (DB.LSBAct.DAT.CheckBudget): the real one compares a budget
// subject's budget with what is committed against it. Here the budget is the actBudget table (per year, plan, outlay
// code and month) and what is committed is the pre-payment lines (tsbPrePayDtl) of that plan and outlay code, read
// on the caller's connection (inside its TransactionScope, so the lines being saved count). No budget row: "OK".
using System.Data;
using System.Data.SqlClient;
using MyLibrary;
using ToolsFun;

namespace DB.LSBAct.DAT
{
    public static class CheckBudget
    {
        /// <summary>年度預算檢查(全年預算)：未超過為 "OK"，否則為訊息。只用年度、計畫、用途別年度與用途別，其餘參數為會計系統其他作業所用</summary>
        public static string FrieActCheckOverVisaBudget(object p1, object p2, int p3, int pMonth, int pYear, object p6, string pPlanCode,
            int pOutlayYear, string pOutlayCode, string pBizCode, string pBgtSourceCode, string pAccKind, string pBgtDepCode,
            object p14, int p15, bool p16, bool p17, object p18, object p19, object p20, int p21, object p22)
        {
            return Check("年度預算", 12, pYear, pPlanCode, pOutlayYear, pOutlayCode);
        }

        /// <summary>付款檢查(預算分配到 pMonth 月為止)，用途別為前 2 碼(科目)：未超過為 "OK"，否則為訊息</summary>
        public static string FrieActCheckOverPayBudget(object p1, object p2, int p3, int pMonth, int pYear, object p6, string pPlanCode,
            int pOutlayYear, string pOutlayCode, string pBizCode, string pBgtSourceCode, string pAccKind, string pBgtDepCode,
            object p14, int p15, bool p16, bool p17, object p18, object p19, object p20, int p21, object p22, bool p23, object p24)
        {
            return Check("付款預算(至" + pMonth + "月)", pMonth, pYear, pPlanCode, pOutlayYear, pOutlayCode);
        }

        private static string Check(string pKind, int pMonth, int pYear, string pPlanCode, int pOutlayYear, string pOutlayCode)
        {
            string sql = @"
SELECT (SELECT SUM(bgtMoney) FROM actBudget
        WHERE bgtYear = @Year AND bgtPlanCode = @PlanCode AND bgtOutlayCode LIKE @OutlayCode + '%' AND bgtMonth <= @Month) AS BudgetMoney,
       (SELECT ISNULL(SUM(tsbMoney), 0) FROM tsbPrePayDtl
        WHERE tsbYear = @Year AND tsbPlanCode = @PlanCode AND tsbOutlayYear = @OutlayYear AND tsbOutlayCode LIKE @OutlayCode + '%') AS UsedMoney";
            DataRow r = DataBaseExt.SelectQueryData(sql, new[] { new SqlParameter("@Year", pYear), new SqlParameter("@PlanCode", pPlanCode ?? ""),
                new SqlParameter("@OutlayYear", pOutlayYear), new SqlParameter("@OutlayCode", pOutlayCode ?? ""), new SqlParameter("@Month", pMonth) }).Rows[0];
            if (r.IsNull("BudgetMoney")) return "OK";
            decimal budget = DBConver.ToDecimal(r["BudgetMoney"]), used = DBConver.ToDecimal(r["UsedMoney"]);
            return used <= budget ? "OK" : string.Format("{0}不足：計畫 {1} 用途別 {2} 預算 {3:N0} 元，已預撥 {4:N0} 元，超過 {5:N0} 元",
                pKind, pPlanCode, pOutlayCode, budget, used, used - budget);
        }
    }
}
