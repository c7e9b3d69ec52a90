namespace MyDBTools
{
    /// <summary>共用連線/交易工具。CheckConnection 隨使用它的頁面(預撥維護、審核)加入。</summary>
    public static class DBSQLTool
    {
    }
}
