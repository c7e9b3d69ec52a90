/*
 * Converts between DataTables and lists of objects by matching column names to public property
 * names. ToList fills one new T object per row and is what GenericADORepository uses for reads.
 * LinqQueryToDataTable does the reverse and names the table after the type, which matters because
 * DBfun.InsertDataFromDataTable inserts into the table named by TableName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace shareFunction01
{
    public static class DataToEntity
    {
        /// <summary>DataTable 轉成物件清單，欄位名稱對應屬性名稱</summary>
        public static List<T> ToList<T>(this DataTable table) where T : new()
        {
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                foreach (DataColumn col in table.Columns)
                {
                    // The lookup ignores case, so column TSBYEAR fills property tsbYear.
                    PropertyInfo prop = typeof(T).GetProperty(col.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // Missing or read-only properties and NULL cells are skipped, so the property
                    // keeps the value the constructor gave it.
                    if (prop == null || !prop.CanWrite || row.IsNull(col)) continue;
                    // Nullable properties convert to their underlying type, e.g. a decimal 115
                    // cell into an int? property gives 115. Text that cannot convert, like "abc"
                    // into int, throws FormatException.
                    Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    object value = row[col];
                    prop.SetValue(item, type == typeof(string) ? value.ToString() : Convert.ChangeType(value, type), null);
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>物件清單轉成 DataTable，每個屬性一個欄位</summary>
        public static DataTable LinqQueryToDataTable<T>(IEnumerable<T> source)
        {
            var table = new DataTable(typeof(T).Name);
            PropertyInfo[] props = typeof(T).GetProperties();
            foreach (var p in props)
                table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (T item in source)
            {
                DataRow row = table.NewRow();
                foreach (var p in props)
                    row[p.Name] = p.GetValue(item, null) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
