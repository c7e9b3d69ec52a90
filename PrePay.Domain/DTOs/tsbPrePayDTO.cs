using System;

namespace PrePay.Domain.DTOs
{
    /// <summary>
    /// 信託專案補助-傳回指標領取資料檔
    /// </summary>
    [Serializable]
    public class tsbPrePayDTO
    {

        /// <summary>
        /// 預算書流水號
        /// </summary>
        public string AtsbApplyWordNum { get; set; }

        /// <summary>
        /// 上游預算文號
        /// </summary>
        public string AtsbLastApplyWordNum { get; set; }

        /// <summary>
        /// 計劃代碼
        /// </summary>
        public string AtsbPlanCode { get; set; }

        /// <summary>
        /// 信託計劃名稱
        /// </summary>
        public string AtsbTrustSubsidyName { get; set; }

        /// <summary>
        /// 預算年度
        /// </summary>
        public int? AtsbBgtYear { get; set; }

        /// <summary>
        /// 科目節次
        /// </summary>
        public string AtsbKindNum { get; set; }

        /// <summary>
        /// 補助核定年度
        /// </summary>
        public int BtsbYear { get; set; }

        /// <summary>
        /// 補助申請書流水號
        /// </summary>
        public int BtsbApplyNo { get; set; }

        /// <summary>
        /// 各縣市核定流水號
        /// </summary>
        public int BtsbDecideNo { get; set; }

        /// <summary>
        /// 核定通知日期
        /// </summary>
        public DateTime? BtsbDecideDate { get; set; }

        /// <summary>
        /// 撥款對象類別
        /// </summary>
        public string BtsbPayeeKind { get; set; }

        /// <summary>
        /// 載明機關－編號
        /// </summary>
        public string BtsbMarkUnitNo { get; set; }

        /// <summary>
        /// 載明人員－學號
        /// </summary>
        public string BtsbMarkUserNo { get; set; }

        /// <summary>
        /// 執行機關－編號
        /// </summary>
        public string BtsbWorkUnitNo { get; set; }

        /// <summary>
        /// 執行人員－學號
        /// </summary>
        public string BtsbWorkUserNo { get; set; }

        /// <summary>
        /// 撥付補助款金額
        /// </summary>
        public decimal? BtsbMoney { get; set; }

        /// <summary>
        /// 備註訊息
        /// </summary>
        public string BtsbMemo { get; set; }

        /// <summary>
        /// 附註訊息
        /// </summary>
        public string BtsbSubMemo { get; set; }

        /// <summary>
        /// 建立日期時間
        /// </summary>
        public DateTime? BtsbCreateDTime { get; set; }

        /// <summary>
        /// 建立人員
        /// </summary>
        public string BtsbCreateUser { get; set; }

        /// <summary>
        /// 修改日期時間
        /// </summary>
        public DateTime? BtsbModifyDTime { get; set; }

        /// <summary>
        /// 修改人員
        /// </summary>
        public string BtsbModifyUser { get; set; }

        /// <summary>
        /// 審核旗標
        /// </summary>
        public string BtsbPassFlag { get; set; }

        /// <summary>
        /// 審核日期時間
        /// </summary>
        public DateTime? BtsbPassDTime { get; set; }

        /// <summary>
        /// 審核人
        /// </summary>
        public string BtsbPassUser { get; set; }

        /// <summary>
        /// 補助核定旗標
        /// </summary>
        public string BtsbDecideFlag { get; set; }

        /// <summary>
        /// 傳回核定年度
        /// </summary>
        public int CtsbYear { get; set; }

        /// <summary>
        /// 傳回申請書編號
        /// </summary>
        public int CtsbApplyNo { get; set; }

        /// <summary>
        /// 各縣市核定流水號
        /// </summary>
        public int CtsbDecideNo { get; set; }

        /// <summary>
        /// 傳回預算年度
        /// </summary>
        public int CtsbPrePayYear { get; set; }

        /// <summary>
        /// 傳回領取流水號碼
        /// </summary>
        public int CtsbPrePayNo { get; set; }

        /// <summary>
        /// 傳回通知日期
        /// </summary>
        public DateTime? CtsbMarkDate { get; set; }

        /// <summary>
        /// 載明機關－編號
        /// </summary>
        public string CtsbMarkUnitNo { get; set; }

        /// <summary>
        /// 載明人員－學號
        /// </summary>
        public string CtsbMarkUserNo { get; set; }

        /// <summary>
        /// 執行機關－編號
        /// </summary>
        public string CtsbWorkUnitNo { get; set; }

        /// <summary>
        /// 執行人員－學號
        /// </summary>
        public string CtsbWorkUserNo { get; set; }

        /// <summary>
        /// 撥付補助款金額
        /// </summary>
        public decimal? CtsbMoney { get; set; }

        /// <summary>
        /// 備註訊息
        /// </summary>
        public string CtsbMemo { get; set; }

        /// <summary>
        /// 附註訊息
        /// </summary>
        public string CtsbSubMemo { get; set; }

        /// <summary>
        /// 建立日期時間
        /// </summary>
        public DateTime? CtsbCreateDTime { get; set; }

        /// <summary>
        /// 建立人員
        /// </summary>
        public string CtsbCreateUser { get; set; }

        /// <summary>
        /// 修改日期時間
        /// </summary>
        public DateTime? CtsbModifyDTime { get; set; }

        /// <summary>
        /// 修改人員
        /// </summary>
        public string CtsbModifyUser { get; set; }

        /// <summary>
        /// 審核旗標
        /// </summary>
        public string CtsbPassFlag { get; set; }

        /// <summary>
        /// 審核日期時間
        /// </summary>
        public DateTime? CtsbPassDTime { get; set; }

        /// <summary>
        /// 審核人
        /// </summary>
        public string CtsbPassUser { get; set; }

        /// <summary>
        /// 授權項目
        /// </summary>
        public string CtsbProdVisaKind { get; set; }

        /// <summary>
        /// 他部會支付
        /// </summary>
        public string CisEtcPayment { get; set; }

        /// <summary>
        /// 撥款清冊
        /// </summary>
        public string CtsbGroupNo { get; set; }

        /// <summary>
        /// 清冊流水號
        /// </summary>
        public string CtsbEtcPayWordNum { get; set; }

    }
}
