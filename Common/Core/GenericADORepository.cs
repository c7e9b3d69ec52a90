/*
 * Maps an entity type T onto SQL text supplied by subclasses. Reads wrap SelectAnySQL and turn the
 * resulting DataTable into T objects by column name. Writes run one statement per model inside a
 * TransactionScope, filling each @name from a same-named property of the key object or the model.
 * Because DataBaseExt.Execute shares one connection per scope, all rows of a write go over one
 * connection and commit or roll back together.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
using MyLibrary;
using shareFunction01;

namespace Core.Repository
{
    /// <summary>以 ADO.NET 執行子類別提供的 SQL，欄位與參數依屬性名稱對應</summary>
    public abstract class GenericADORepository<T> : IDisposable where T : new()
    {
        protected string ConnectionString { get; private set; }
        protected string ProviderName { get; private set; }

        protected GenericADORepository(string pConnectionString, string pProviderName)
        {
            ConnectionString = pConnectionString;
            ProviderName = pProviderName;
        }

        protected abstract string SelectSQL();
        protected abstract string SelectAnySQL(string pSELECT, string pWHERE, string pORDER);
        protected abstract string InsertSQL();
        protected abstract string DeleteSQL(string pWHERE);
        protected abstract string UpdateSQL(string pSET, string pWHERE);

        public IEnumerable<T> SelectAnyData(string pSELECT, string pWHERE, string pORDER)
        {
            // Runs without parameters, so any filter values must already be inside pWHERE as SQL
            // text.
            return DataBaseExt.SelectQueryData(SelectAnySQL(pSELECT, pWHERE, pORDER), new SqlParameter[0], ConnectionString).ToList<T>();
        }

        public int InsertData(IList<T> pModels)
        {
            return ExecuteEach(InsertSQL(), pModels);
        }

        /// <summary>依 UpdateSQL 逐筆更新；pKeys(匿名物件，如舊鍵值 tsbYearOld)的屬性優先於資料的同名屬性</summary>
        public int UpdateData(IList<T> pModels, object pKeys)
        {
            // UpdateSQL gets an empty SET and WHERE, so the subclass's statement and its
            // @parameters decide which rows change.
            return ExecuteEach(UpdateSQL("", ""), pModels, pKeys);
        }

        /// <summary>依 DeleteSQL 刪除 pKeys(匿名物件)所指的資料，未給的 @參數為 NULL</summary>
        public int DeleteData(object pKeys)
        {
            // A single default(T) entry makes the statement run once. For a reference T that entry
            // is null, so every @parameter not in pKeys becomes NULL.
            return ExecuteEach(DeleteSQL(""), new[] { default(T) }, pKeys);
        }

        protected int ExecuteEach(string sql, IEnumerable<T> pModels, object pKeys = null)
        {
            int count = 0;
            // If any row throws, Complete is skipped and disposing the scope rolls back every
            // earlier row. An empty list runs nothing and returns 0.
            using (var scope = new TransactionScope())
            {
                foreach (T model in pModels)
                    count += DataBaseExt.Execute(ConnectionString, sql, Parameters(sql, model, pKeys), cmd => cmd.ExecuteNonQuery());
                scope.Complete();
            }
            return count;
        }

        /// <summary>SQL 內每個 @參數 取同名屬性的值(先找 pKeys，再找 model)</summary>
        protected static SqlParameter[] Parameters(string sql, object model, object pKeys = null)
        {
            // Strips -- line comments so an @name mentioned only in a comment does not become a
            // parameter.
            string noComments = Regex.Replace(sql, @"--[^\r\n]*", "");
            return Regex.Matches(noComments, @"@(\w+)").Cast<Match>().Select(m => m.Groups[1].Value)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(name =>
                {
                    // pKeys wins over the model: with pKeys new { tsbYear = 115 } and
                    // model.tsbYear 114, @tsbYear is 115. A name found in neither becomes DBNull.
                    object source = Property(pKeys, name) != null ? pKeys : model;
                    var prop = Property(source, name);
                    return new SqlParameter("@" + name, (prop == null ? null : prop.GetValue(source, null)) ?? DBNull.Value);
                }).ToArray();
        }

        /// <summary>INSERT INTO 資料表 (欄位…) VALUES (@欄位…)：參數與欄位同名</summary>
        protected static string InsertSQLOf(string pTable, string pColumns)
        {
            // Example: pTable T and pColumns "tsbYear, tsbMemo" give INSERT INTO T (tsbYear,
            // tsbMemo) followed by VALUES (@tsbYear, @tsbMemo).
            return "INSERT INTO " + pTable + " (" + pColumns + ")" + Environment.NewLine + "VALUES (" + Regex.Replace(pColumns, @"\w+", "@$0") + ")";
        }

        private static System.Reflection.PropertyInfo Property(object source, string name)
        {
            // Looks up public instance properties ignoring case. A null source yields null, which
            // Parameters treats as a missing value.
            return source == null ? null : source.GetType().GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
        }

        public void Dispose() { }
    }
}
