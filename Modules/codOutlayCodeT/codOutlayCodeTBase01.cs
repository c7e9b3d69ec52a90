/*
 * Turns a decision line's outlay code into the choices within its two-character group. It trims
 * the code, takes the first two characters, asks codOutlayCodeT01 for that group in the
 * tsbOutlayYear version, and converts the table to DDLOutlayCodeItem objects.
 */
using System.Collections.Generic;
using codOutlayCodeT.DAT;
using shareFunction01;

namespace codOutlayCodeT.Biz
{
    public class codOutlayCodeTBase01
    {
        /// <summary>
        /// 核定明細可改選的用途別：與其用途別同一大類(前 2 碼)的細項，依用途別年度版本；
        /// 代碼不足 2 碼時無選項。預算科目 tsbBgtDepCode 不影響用途別的選項(用途別代碼不分單位)。
        /// </summary>
        public List<codOutlayCodeT01.DDLOutlayCodeItem> getoulayJSONStringbyoutlayCode_For_CDGBCE(string tsbOutlayCode, string tsbBgtDepCode, int tsbOutlayYear)
        {
            // This guard protects Substring(0, 2): null, or fewer than two characters after
            // trimming, returns an empty list. For example, " 5103 " passes and queries group
            // "51".
            if (tsbOutlayCode == null || tsbOutlayCode.Trim().Length < 2)
                return new List<codOutlayCodeT01.DDLOutlayCodeItem>();
            return new codOutlayCodeT01().getOutlayCodeItems(tsbOutlayCode.Trim().Substring(0, 2), tsbOutlayYear).ToList<codOutlayCodeT01.DDLOutlayCodeItem>();
        }
    }
}
