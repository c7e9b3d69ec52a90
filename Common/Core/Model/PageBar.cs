/*
 * Holds the paging numbers that pages set and read through basePage.PageBar; it has no logic or
 * validation of its own.
 */
namespace Core.Model
{
    /// <summary>分頁列：每頁筆數、目前頁(從 0 起)、總筆數、選取列</summary>
    public class PageBar
    {
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public int ItemsCount { get; set; }
        public int SelectedIndex { get; set; }
    }
}
