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
            return DataBaseExt.SelectQueryData(SelectAnySQL(pSELECT, pWHERE, pORDER), new SqlParameter[0], ConnectionString).ToList<T>();
        }

        public int InsertData(IList<T> pModels)
        {
            return ExecuteEach(InsertSQL(), pModels);
        }

        protected int ExecuteEach(string sql, IEnumerable<T> pModels)
        {
            int count = 0;
            using (var scope = new TransactionScope())
            {
                foreach (T model in pModels)
                    count += DataBaseExt.Execute(ConnectionString, sql, Parameters(sql, model), cmd => cmd.ExecuteNonQuery());
                scope.Complete();
            }
            return count;
        }

        /// <summary>SQL 內每個 @參數 取同名屬性的值</summary>
        protected static SqlParameter[] Parameters(string sql, object model)
        {
            string noComments = Regex.Replace(sql, @"--[^\r\n]*", "");
            return Regex.Matches(noComments, @"@(\w+)").Cast<Match>().Select(m => m.Groups[1].Value)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(name =>
                {
                    var prop = typeof(T).GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                    return new SqlParameter("@" + name, (prop == null ? null : prop.GetValue(model, null)) ?? DBNull.Value);
                }).ToArray();
        }

        public void Dispose() { }
    }
}

namespace Core.Services
{
    /// <summary>服務層共用命名空間</summary>
    internal static class ServiceNamespace { }
}
