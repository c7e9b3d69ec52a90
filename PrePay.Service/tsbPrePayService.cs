/*
 * Turns prepay records into DTOs for callers, and saves new batches of them inside one
 * transaction. The search path starts with a dictionary of screen criteria. GetSearchFilterSQL
 * turns it into SQL clauses, passing each value through EscapeSqlValue. The repository's
 * SelectAnyData then runs the filter and order. The rows that come back are grouped to drop exact
 * duplicates, counted, paged in memory with Skip/Take and mapped with AutoMapper. The injected
 * repository is the only state the methods share, and NewData runs its before-save check, mapping,
 * insert and after-save check in that order within a TransactionScope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;

using System.Transactions;

using PrePay.Interface.Repository;

using PrePay.Interface.Service;
using PrePay.Domain.DTOs;
using PrePay.Domain;

namespace PrePay.Service
{
    public class tsbPrePayService : ItsbPrePayService
    {
        /// <summary>
        /// Repository handed in through the constructor and used for every insert and query in this
        /// class; it is never replaced after construction.
        /// </summary>
        private PrePay.Interface.Repository.ItsbPrePayRepository _tsbPrePayRepository;
    
        public tsbPrePayService(PrePay.Interface.Repository.ItsbPrePayRepository tsbPrePayRepository)
        {
            _tsbPrePayRepository = tsbPrePayRepository;
        }
    
        /// <summary>
        /// Returns the insert count reported by the repository. A null list skips all work, still
        /// completes the scope and returns 0.
        /// </summary>
        public int NewData(IList<tsbPrePayDTO> pDataModels)
        {
            // The scope wraps the checks and the insert, so an exception thrown by any of them is
            // raised before Complete. Disposing the scope at the end of the using block then rolls
            // the work back instead of committing it.
            using (var scope = new TransactionScope())
            {
                int resultCount = 0;
                try
                {
                    // Only the null case is tested here; an empty list still goes through both
                    // checks, the mapping and InsertData.
                    if (pDataModels != null)
                    {
                        //進行資料檢查/須變更
                        CheckDataBeforeSave(pDataModels);
                        //變更 Dto to Model
                        IList<tsbPrePay> pModel = Mapper.Map<IList<tsbPrePay>>(pDataModels);
                        //新增資料
                        resultCount += _tsbPrePayRepository.InsertData(pModel);
                        //進行資料檢查/須變更
                        CheckDataAfterSave(pDataModels);
                    }
                    // Complete is reached only when every step above returned normally; it marks
                    // the transaction to commit when the scope is disposed.
                    scope.Complete();
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged, so the caller sees the original error
                    // and the scope is left without Complete.
                    throw;
                }
                // The return sits inside the using block, so the scope is disposed, and commits if
                // completed, before the count reaches the caller.
                return resultCount;
            }
        }

        public int EditData(IList<tsbPrePayDTO> pDataModels, int ptsbApplyNoOld, int ptsbYearOld, int ptsbDecideNoOld, int ptsbPrePayNoOld, int ptsbPrePayYearOld)
        {
            return 0;
        }

        public void CheckDataBeforeSave(IList<tsbPrePayDTO> pDataModels)
        {

        }

        public void CheckDataAfterSave(IList<tsbPrePayDTO> pDataModels)
        {

        }

        /// <summary>
        /// Gets the page by filtering in the database, then grouping, counting and paging in
        /// memory. pTotalCount is the number of distinct grouped rows before paging, not the raw
        /// row count from the repository.
        /// </summary>
        public IEnumerable<tsbPrePayDTO> SelectDataWithSearchByPage(Dictionary<string, string> pSearchValue, string pORDER, int pPageIndex, int pPageSize, out int pTotalCount)
        {
            // An empty string comes back when no criteria have a value, and it is still passed on
            // as the filter.
            string SearchFilter = GetSearchFilterSQL(pSearchValue);
            // The first argument is always an empty string here, while the built filter and the
            // caller's order fill the other two.
            var pDatas = _tsbPrePayRepository.SelectAnyData("", SearchFilter, pORDER);

            //2013/08/14-重新加上部會署目前出款序號的管控
            var pNewDatas = new List<tsbPrePay>();
            // Grouping on every listed field, then keeping only the key, collapses rows that match
            // in all of these fields into one. The rebuilt records carry only these fields, so any
            // other property of tsbPrePay on the fetched rows is left at its default.
            var pGroup = pDatas.GroupBy(x => new {
                //案件基本資料tsbCaseApply
                x.AtsbApplyWordNum,     //原子計畫文號
                x.AtsbPlanCode,         //原子計畫編號
                x.AtsbTrustSubsidyName, //原子公文計畫名稱
                x.AtsbLastApplyWordNum, //原子上次公文文號
                x.AtsbBgtYear,          //原子會計科目年度
                x.AtsbKindNum,          //原子會計科目節次編號

                //主檔tsbPrePay
                x.BtsbYear,             //主檔年度
                x.BtsbApplyNo,          //主檔核定編號
                x.BtsbDecideNo,         //主檔支付編號
                x.BtsbDecideDate,       //主檔核定日期
                x.BtsbPayeeKind,        //主檔給付機關類型
                x.BtsbMarkUnitNo,       //主檔核定單位代碼
                x.BtsbMarkUserNo,       //主檔核定人代碼
                x.BtsbWorkUnitNo,       //主檔保留單位代碼
                x.BtsbWorkUserNo,       //主檔保留人代碼
                x.BtsbMoney,            //主檔現金支付金額
                x.BtsbMemo,             //主檔支付摘要
                x.BtsbSubMemo,          //主檔備註
                x.BtsbCreateDTime,      //主檔建立日期時間
                x.BtsbCreateUser,       //主檔建立人代碼
                x.BtsbModifyDTime,      //主檔修改日期時間
                x.BtsbModifyUser,       //主檔修改人代碼
                x.BtsbPassFlag,         //主檔轉入確認
                x.BtsbPassDTime,        //主檔轉入確認日期時間
                x.BtsbPassUser,         //主檔轉入確認人代碼
                x.BtsbDecideFlag,       //主檔核定檔確認

                //部會tsbCtrlPrePay
                x.CtsbYear,             //部會年度
                x.CtsbApplyNo,          //部會核定編號
                x.CtsbDecideNo,         //部會支付編號
                x.CtsbPrePayYear,       //部會出款年度
                x.CtsbPrePayNo,  
                x.CtsbMarkDate,         //部會核定日期
                x.CtsbMarkUnitNo,       //部會核定單位代碼
                x.CtsbMarkUserNo,       //部會核定人代碼
                x.CtsbWorkUnitNo,       //部會保留單位代碼
                x.CtsbWorkUserNo,       //部會保留人代碼
                x.CtsbMoney,            //部會現金支付金額
                x.CtsbMemo,             //部會支付摘要
                x.CtsbSubMemo,          //部會備註
                x.CtsbCreateDTime,      //部會建立日期時間
                x.CtsbCreateUser,       //部會建立人代碼
                x.CtsbModifyDTime,      //部會修改日期時間
                x.CtsbModifyUser,       //部會修改人代碼
                x.CtsbPassFlag,         //部會轉入確認
                x.CtsbPassDTime,        //部會轉入確認日期時間
                x.CtsbPassUser          //部會轉入確認人代碼
            }).Select(g => g.Key);

            if (pGroup.Count() > 0)
            {
                // Each group key is copied field by field into a new tsbPrePay, because the
                // anonymous key type cannot be mapped to DTOs directly.
                foreach (var pIG in pGroup)
                {
                    //重新mapping欄位
                    var pN = new tsbPrePay();

                    //案件基本資料tsbCaseApply
                    pN.AtsbApplyWordNum = pIG.AtsbApplyWordNum;
                    pN.AtsbPlanCode = pIG.AtsbPlanCode;
                    pN.AtsbTrustSubsidyName = pIG.AtsbTrustSubsidyName;
                    pN.AtsbLastApplyWordNum = pIG.AtsbLastApplyWordNum;
                    pN.AtsbBgtYear = pIG.AtsbBgtYear;
                    pN.AtsbKindNum = pIG.AtsbKindNum;

                    //主檔tsbPrePay
                    pN.BtsbYear = pIG.BtsbYear;
                    pN.BtsbApplyNo = pIG.BtsbApplyNo;
                    pN.BtsbDecideNo = pIG.BtsbDecideNo;
                    pN.BtsbDecideDate = pIG.BtsbDecideDate;
                    pN.BtsbPayeeKind = pIG.BtsbPayeeKind;
                    pN.BtsbMarkUnitNo = pIG.BtsbMarkUnitNo;
                    pN.BtsbMarkUserNo = pIG.BtsbMarkUserNo;
                    pN.BtsbWorkUnitNo = pIG.BtsbWorkUnitNo;
                    pN.BtsbWorkUserNo = pIG.BtsbWorkUserNo;
                    pN.BtsbMoney = pIG.BtsbMoney;
                    pN.BtsbMemo = pIG.BtsbMemo;
                    pN.BtsbSubMemo = pIG.BtsbSubMemo;
                    pN.BtsbCreateDTime = pIG.BtsbCreateDTime;
                    pN.BtsbCreateUser = pIG.BtsbCreateUser;
                    pN.BtsbModifyDTime = pIG.BtsbModifyDTime;
                    pN.BtsbModifyUser = pIG.BtsbModifyUser;
                    pN.BtsbPassFlag = pIG.BtsbPassFlag;
                    pN.BtsbPassDTime = pIG.BtsbPassDTime;
                    pN.BtsbPassUser = pIG.BtsbPassUser;
                    pN.BtsbDecideFlag = pIG.BtsbDecideFlag;

                    //部會tsbCtrlPrePay
                    pN.CtsbYear = pIG.CtsbYear;
                    pN.CtsbApplyNo = pIG.CtsbApplyNo;
                    pN.CtsbDecideNo = pIG.CtsbDecideNo;
                    pN.CtsbPrePayYear = pIG.CtsbPrePayYear;
                    pN.CtsbPrePayNo = pIG.CtsbPrePayNo;
                    pN.CtsbMarkDate = pIG.CtsbMarkDate;
                    pN.CtsbMarkUnitNo = pIG.CtsbMarkUnitNo;
                    pN.CtsbMarkUserNo = pIG.CtsbMarkUserNo;
                    pN.CtsbWorkUnitNo = pIG.CtsbWorkUnitNo;
                    pN.CtsbWorkUserNo = pIG.CtsbWorkUserNo;
                    pN.CtsbMoney = pIG.CtsbMoney;
                    pN.CtsbMemo = pIG.CtsbMemo;
                    pN.CtsbSubMemo = pIG.CtsbSubMemo;
                    pN.CtsbCreateDTime = pIG.CtsbCreateDTime;
                    pN.CtsbCreateUser = pIG.CtsbCreateUser;
                    pN.CtsbModifyDTime = pIG.CtsbModifyDTime;
                    pN.CtsbModifyUser = pIG.CtsbModifyUser;
                    pN.CtsbPassFlag = pIG.CtsbPassFlag;
                    pN.CtsbPassDTime = pIG.CtsbPassDTime;
                    pN.CtsbPassUser = pIG.CtsbPassUser;

                    // The list keeps the order of the grouped sequence, which follows the first
                    // appearance of each key in the repository's ordered result.
                    pNewDatas.Add(pN);
                }
            }
            //2013/08/14-重新加上部會署目前出款序號的管控

            //TotalCount
            pTotalCount = pNewDatas.Count();

            //處理Paging透過IQueryable LING中介區
            pDatas = pNewDatas.AsQueryable().Skip(pPageIndex * pPageSize).Take(pPageSize);

            // The page is mapped to DTOs through AutoMapper's static Mapper, which needs a
            // tsbPrePay to tsbPrePayDTO map configured. Paging is zero-based: with index 2 and
            // size 10, Skip drops 20 records and Take returns the 21st to 30th, or fewer at the
            // end.
            return Mapper.Map<IEnumerable<tsbPrePayDTO>>(pDatas);
        }

        //指定查詢情況-在依Server端進行分頁
        public IEnumerable<tsbPrePayDTO> SelectDataWithSearchByPage(Dictionary<string, string> pSearchValue, int pPageIndex, int pPageSize, out int pTotalCount)
        {
            // In SQL, DESC binds only to the column just before it, so tsbPrePayYear sorts
            // descending and the first four columns sort ascending.
            string pORDER = "A.tsbApplyNo,A.tsbYear,A.tsbDecideNo,A.tsbPrePayNo,A.tsbPrePayYear  DESC";
            // Delegates to the overload above, so grouping, counting and paging behave the same as
            // with a caller-supplied order.
            return SelectDataWithSearchByPage(pSearchValue, pORDER, pPageIndex, pPageSize, out pTotalCount);
        }

        /// <summary>
        /// 接過畫面的查詢條件,判斷是輸入了那些條件,並拼湊出 SQL 語法。
        /// </summary>
        /// <param name="pSearchValue"></param>
        /// <returns></returns>
        private string GetSearchFilterSQL(Dictionary<string, string> pSearchValue)
        {
            // Clauses are built up here one criterion at a time. Each starts with AND and ends
            // with a newline, so any subset can be joined in a fixed order, and no criteria yields
            // an empty string.
            string SQL = "";
            string pKey = "";

            //有值傳遞,否則如果是空的辭典檔會出現錯誤
            if (pSearchValue != null && pSearchValue.Count > 0)
            {

                // A key counts only when it is present and its value is neither null nor empty;
                // keys not checked below are ignored.
                pKey = "BtsbYear";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    // Exact-match criteria are quoted as strings, for example BtsbYear "102" gives
                    // AND A.BtsbYear = '102'.
                    SQL += "AND A.BtsbYear = '" + EscapeSqlValue(pSearchValue[pKey]) + "' " + Environment.NewLine;
                }

                pKey = "AtsbApplyWordNum";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    // The parentheses keep the OR between the two word-number columns from
                    // loosening the other AND clauses. A value like "abc" matches when either
                    // column contains it anywhere.
                    SQL += "AND ( A.AtsbApplyWordNum LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                    SQL += "OR A.AtsbLastApplyWordNum LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' )" + Environment.NewLine;
                }

                pKey = "AtsbTrustSubsidyName";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.AtsbTrustSubsidyName LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                }

                pKey = "AtsbPlanCode";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.tptsbPlanCode LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                }

                pKey = "DtsbPayeeName";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.tptsbPayeeName LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                }

                pKey = "AtsbKindID";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.AtsbKindID  = '" + EscapeSqlValue(pSearchValue[pKey]) + "' " + Environment.NewLine;
                }


                pKey = "CtsbPassFlag";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.CtsbPassFlag = '" + EscapeSqlValue(pSearchValue[pKey]) + "' " + Environment.NewLine;
                }

                pKey = "CtsbWorkUnitNo";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    // SQL Server's isnull compares BtsbWorkUnitNo, falling back to CtsbWorkUnitNo
                    // only when the first is null.
                    SQL += "AND isnull(BtsbWorkUnitNo, CtsbWorkUnitNo) = '" + EscapeSqlValue(pSearchValue[pKey]) + "' " + Environment.NewLine;
                }

                pKey = "CtsbMarkDate";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    // Style 111 renders the date as yyyy/mm/dd text, so a partial value such as a
                    // year or a year and month matches through LIKE.
                    SQL += "AND convert(varchar(10),A.CtsbMarkDate,111) LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                }

                pKey = "CtsbMemo";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.CtsbMemo LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                }

                pKey = "CtsbWorkUserNo";
                if (pSearchValue.ContainsKey(pKey) && !string.IsNullOrEmpty(pSearchValue[pKey]))
                {
                    SQL += "AND A.CtsbWorkUserNo LIKE '%" + EscapeSqlValue(pSearchValue[pKey]) + "%' " + Environment.NewLine;
                }

            }

            //回傳值
            return SQL;
        }

        //跳脫字串中的單引號,避免 SQL 語法被竄改
        private static string EscapeSqlValue(string pValue)
        {
            // Null passes through unchanged; the callers here only pass non-empty values.
            if (pValue == null)
            {
                return pValue;
            }
            // Each single quote is doubled, so O'Neil becomes O''Neil and stays inside the
            // surrounding quoted literal.
            return pValue.Replace("'", "''");
        }

        public IEnumerable<tsbPrePayDTO> SelectAllData()
        {
            // Passes empty strings for all three repository arguments and maps every returned row.
            // Unlike the paged search, it does not group, so duplicate rows are kept.
            var pDatas = _tsbPrePayRepository.SelectAnyData("", "", "");

            return Mapper.Map<IEnumerable<tsbPrePayDTO>>(pDatas);
        }

        public IEnumerable<tsbPrePayDTO> SelectDataByKeys(int ptsbApplyNo, int ptsbYear, int ptsbDecideNo, int ptsbPrePayNo, int ptsbPrePayYear)
        {
            return null;
        }

        public int DeleteDataByKeys(int ptsbApplyNo, int ptsbYear, int ptsbDecideNo, int ptsbPrePayNo, int ptsbPrePayYear)
        {
            return 0;
        }

    }
}
