namespace ToolsFun
{
    public static class StrFun
    {
        /// <summary>轉成整數(Session、DataRow 等的值)，null、空值或非數字為 0</summary>
        public static int atoi(object pValue)
        {
            int result;
            return int.TryParse((pValue + "").Trim(), out result) ? result : 0;
        }
    }
}
