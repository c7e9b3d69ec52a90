/*
 * Copies values between a form container and a string dictionary keyed by field name.
 * InputControls walks the control tree depth-first, yielding the list, check box, text box and
 * hidden field controls that have an ID, and FieldName turns each ID into a key. Getting and
 * setting use the same walk and naming, so a dictionary read from a container can be stored, for
 * example in basePage.SearchValue, and written back later. The single-control helpers find a
 * control by ID instead and ignore IDs that are not found.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    /// <summary>
    /// 容器內輸入控制項的存取。控制項 ID 去掉前 3 碼型別字首(txt、ddl、chk…)即為欄位名稱，例如 txtCtsbMemo → CtsbMemo
    /// </summary>
    public static class ControlExt
    {
        /// <summary>把容器內各輸入控制項的值依欄位名稱放入字典</summary>
        public static void GetControlsValue(this Control pContainer, Dictionary<string, string> pValues)
        {
            foreach (Control c in InputControls(pContainer))
            {
                // ListControl must be tested before ITextControl because list controls also
                // implement ITextControl. Check boxes are stored as "1" or "0", and a later
                // control with the same field name overwrites an earlier one.
                if (c is ListControl) pValues[FieldName(c)] = ((ListControl)c).SelectedValue;
                else if (c is CheckBox) pValues[FieldName(c)] = ((CheckBox)c).Checked ? "1" : "0";
                else if (c is ITextControl) pValues[FieldName(c)] = ((ITextControl)c).Text;
                else if (c is HiddenField) pValues[FieldName(c)] = ((HiddenField)c).Value;
            }
        }

        /// <summary>依欄位名稱把字典的值放回容器內各輸入控制項</summary>
        public static void SetControlsValue(this Control pContainer, Dictionary<string, string> pValues)
        {
            // A null dictionary, such as SearchValue before any search, leaves the controls
            // unchanged. Fields missing from the dictionary are also left as they are.
            if (pValues == null) return;
            string value;
            foreach (Control c in InputControls(pContainer))
                if (pValues.TryGetValue(FieldName(c), out value)) SetValue(c, value);
        }

        public static void SetControlsEnable(this Control pContainer, string pControlID, bool pEnable)
        {
            // An ID that is not found gives null, which SetEnable ignores.
            SetEnable(pContainer.FindControl(pControlID), pEnable);
        }

        /// <summary>容器內所有輸入控制項一起啟用或停用</summary>
        public static void SetControlsEnable(this Control pContainer, bool pEnable)
        {
            foreach (Control c in InputControls(pContainer)) SetEnable(c, pEnable);
        }

        public static void SetControlVisible(this Control pContainer, string pControlID, bool pVisible)
        {
            Control c = pContainer.FindControl(pControlID);
            if (c != null) c.Visible = pVisible;
        }

        private static void SetEnable(Control c, bool pEnable)
        {
            // Controls that are neither WebControl nor HtmlControl are left unchanged.
            if (c is WebControl) ((WebControl)c).Enabled = pEnable;
            else if (c is HtmlControl) ((HtmlControl)c).Disabled = !pEnable;
        }

        public static void SetControlValue(this Control pContainer, string pControlID, string pValue)
        {
            Control c = pContainer.FindControl(pControlID);
            if (c != null) SetValue(c, pValue);
        }

        public static void SetControlToolTip(this Control pControl, string pToolTip)
        {
            if (pControl is WebControl) ((WebControl)pControl).ToolTip = pToolTip;
            else if (pControl is HtmlControl) ((HtmlControl)pControl).Attributes["title"] = pToolTip;
        }

        /// <summary>
        /// Check boxes are ticked only by "1" or "true" in any case. HyperLink and HtmlInputControl
        /// are reached only through SetControlValue, because InputControls does not yield them.
        /// </summary>
        private static void SetValue(Control c, string pValue)
        {
            if (c is ListControl)
            {
                // 值不在選項中(例如代碼已停用)時不選取任何項目，不拋出例外
                ListControl list = (ListControl)c;
                // When the list has no items yet, setting SelectedValue does not throw, and the
                // value is applied when the list is later bound.
                if (list.Items.Count == 0 || list.Items.FindByValue(pValue ?? "") != null) list.SelectedValue = pValue;
                else list.ClearSelection();
            }
            else if (c is CheckBox) ((CheckBox)c).Checked = pValue == "1" || (pValue ?? "").ToLower() == "true";
            else if (c is ITextControl) ((ITextControl)c).Text = pValue;
            else if (c is HyperLink) ((HyperLink)c).Text = pValue;
            else if (c is HiddenField) ((HiddenField)c).Value = pValue;
            else if (c is HtmlInputControl) ((HtmlInputControl)c).Value = pValue;
        }

        private static string FieldName(Control c)
        {
            // IDs of three characters or fewer are used whole, e.g. ID abc gives key abc, while
            // txtCtsbMemo gives CtsbMemo.
            return c.ID.Length > 3 ? c.ID.Substring(3) : c.ID;
        }

        private static IEnumerable<Control> InputControls(Control pContainer)
        {
            foreach (Control c in pContainer.Controls)
            {
                // Only controls with an ID are yielded, since FieldName needs one, but the walk
                // still descends into every control, with or without an ID.
                if (c.ID != null && (c is ListControl || c is CheckBox || c is TextBox || c is HiddenField)) yield return c;
                foreach (Control child in InputControls(c)) yield return child;
            }
        }
    }
}
