-- Stand-in for the old accounting system's database (OldAcc, connection OldAccType): what the voucher exchange
-- stand-in (stubs/Hosts/PayVisaToAccData.cs) writes and removes for each payment line sent to that system.
-- 交換套號檔: one row per payment (會簽年度 acmYear, 會簽系統號 acmNo, 支付書號 acmNo1, 付款年度/號) with its exchange set number
CREATE TABLE AccExchNo (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acmNo1                int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    acpPayNo1             int            NOT NULL,
    tsbApplySeq           int            NULL,
    tsbDecideSeq          int            NULL,
    exchNo                nvarchar(20)   NOT NULL,
    visaKind              nvarchar(1)    NULL,
    sendFlag              nvarchar(1)    NULL,
    createDTime           datetime       NULL,
    PRIMARY KEY (acmYear, acmNo, acmNo1, acpPayNo, acpPayNo1)
);
