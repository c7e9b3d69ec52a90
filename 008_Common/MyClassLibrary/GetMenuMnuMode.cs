namespace MyClassLibrary
{
    /// <summary>單元模式(sysMenu.mnuMode)的個別設定值。GetMenuModeKeyVal 隨使用它的頁面(預撥維護)加入。</summary>
    public class GetMenuMnuMode
    {
    }
}
