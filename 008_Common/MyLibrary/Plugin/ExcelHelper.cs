namespace MyLibrary.Plugin
{
    /// <summary>Excel 匯出。ShowExcelObj.ShowExcel 隨使用它的頁面(預撥列印)加入。</summary>
    public static class ExcelHelper
    {
    }
}
