/*
 * Exports a DataTable as a single-sheet .xls download using NPOI, then ends the HTTP response, so
 * no code after ShowExcel runs in that request. Rows follow the table's order, shifted down one
 * when a header row is written.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace MyLibrary.Plugin
{
    public static class ExcelHelper
    {
        public static class ShowExcelObj
        {
            /// <summary>
            /// 將 DataTable 寫成 .xls(NPOI)，以 pFileName 為檔名下載並結束回應。
            /// pSheetName 空值時為 Sheet1；pShowHeader 為 true 時第一列為欄位名稱。數值型別的值寫成數字儲存格，其餘為文字
            /// </summary>
            public static void ShowExcel(DataTable pTable, string pFileName, string pSheetName, bool pShowHeader)
            {
                HSSFWorkbook book = new HSSFWorkbook();
                ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(pSheetName) ? "Sheet1" : pSheetName);
                int rowIndex = 0;
                if (pShowHeader)
                {
                    // The header takes row 0, so data then starts at row 1. Without a header, data
                    // starts at row 0.
                    IRow header = sheet.CreateRow(rowIndex++);
                    for (int i = 0; i < pTable.Columns.Count; i++)
                        header.CreateCell(i).SetCellValue(pTable.Columns[i].ColumnName);
                }
                foreach (DataRow dr in pTable.Rows)
                {
                    IRow row = sheet.CreateRow(rowIndex++);
                    for (int i = 0; i < pTable.Columns.Count; i++)
                    {
                        object value = dr[i];
                        // Numbers such as int, decimal or double become numeric cells, e.g.
                        // 1234.5m stays 1234.5. Dates, booleans and strings are written as text,
                        // and DBNull as an empty string.
                        if (value is IConvertible && !(value is string) && !(value is DBNull) && !(value is DateTime) && !(value is bool))
                            row.CreateCell(i).SetCellValue(Convert.ToDouble(value));
                        else row.CreateCell(i).SetCellValue(value + "");
                    }
                }

                HttpResponse response = HttpContext.Current.Response;
                using (MemoryStream ms = new MemoryStream())
                {
                    // The workbook is written to memory before Response.Clear, so output buffered
                    // earlier is discarded and only the file is sent.
                    book.Write(ms);
                    response.Clear();
                    response.ContentType = "application/vnd.ms-excel";
                    // UrlPathEncode keeps non-ASCII file names from breaking the header.
                    response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlPathEncode(pFileName));
                    response.BinaryWrite(ms.ToArray());
                }
                // Placed after the stream is disposed, so its memory is released before End stops
                // the request.
                response.End();
            }
        }
    }
}
