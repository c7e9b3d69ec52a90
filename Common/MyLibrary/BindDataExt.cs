/*
 * Refills a list control from a dictionary in the dictionary's enumeration order. Existing items
 * and any selection are discarded first, so a value to select must be set after the call.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    public static class BindDataExt
    {
        /// <summary>以字典填入清單項目：Key 為值，Value 為顯示文字</summary>
        public static void BindListControlByDictData(ListControl pControl, Dictionary<string, string> pData)
        {
            pControl.Items.Clear();
            foreach (KeyValuePair<string, string> kvp in pData)
                pControl.Items.Add(new ListItem(kvp.Value, kvp.Key));
        }
    }
}
