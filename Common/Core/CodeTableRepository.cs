/*
 * Serves code tables read-only. Queries wrap the subclass's SelectSQL as a subquery and fall back
 * to the order given at construction. The three write SQL builders throw NotSupportedException, so
 * InsertData, UpdateData and DeleteData fail before any transaction or command starts.
 */
using System;
using MyLibrary;

namespace Core.Repository
{
    /// <summary>
    /// 代碼檔的唯讀 Repository：代碼由系統其他模組維護，本程式只查詢。子類別提供 SelectSQL 與預設排序。
    /// </summary>
    public abstract class CodeTableRepository<T> : GenericADORepository<T> where T : new()
    {
        private readonly string _DefaultOrder;

        protected CodeTableRepository(string pConnectionString, string pProviderName, string pDefaultOrder)
            : base(pConnectionString, pProviderName)
        {
            _DefaultOrder = pDefaultOrder;
        }

        protected override string SelectAnySQL(string pSELECT, string pWHERE, string pORDER)
        {
            // A blank pORDER means _DefaultOrder, so callers get the default order unless they
            // pass their own.
            return SelectSQL().SelectExtension(pSELECT, pWHERE, string.IsNullOrWhiteSpace(pORDER) ? _DefaultOrder : pORDER);
        }

        protected override string InsertSQL() { throw new NotSupportedException("代碼檔由其他模組維護"); }
        protected override string DeleteSQL(string pWHERE) { throw new NotSupportedException("代碼檔由其他模組維護"); }
        protected override string UpdateSQL(string pSET, string pWHERE) { throw new NotSupportedException("代碼檔由其他模組維護"); }
    }
}
