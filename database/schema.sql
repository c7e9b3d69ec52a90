-- PrePay (預撥) module: database schema, plain T-SQL for SQL Server.
-- One CREATE TABLE per table that the program's SQL (PrePay.DAT, PrePay.Repository, the pages)
-- and its code-table services read or write. Years are ROC years (int), flags are '0'/'1'.
-- tsbApply / tsbDecide / tsbDecideDtl / tsbInspect / tsbReceipt, the cod* tables, sysMenu and
-- the actPay* tables are written by other modules of the larger system (sample rows:
-- stubs/sqlserver/sample.sql). Statements are separated by semicolons, no GO lines.

-- 會簽/申請 (case application)
CREATE TABLE tsbApply (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbTSBYear            int            NULL,
    tsbTrustSubsidyName   nvarchar(200)  NULL,
    tsbKindID             nvarchar(10)   NULL,
    tsbKindNum            nvarchar(10)   NULL,
    tsbPlanCode           nvarchar(20)   NULL,
    tsbBgtYear            int            NULL,
    tsbBgtMonth           int            NULL,
    tsbBgtUnitNo          nvarchar(10)   NULL,
    tsbApplyWordNum       nvarchar(30)   NULL,
    tsbLastApplyWordNum   nvarchar(30)   NULL,
    tsbMarkDate           datetime       NULL,
    tsbMarkUnitNo         nvarchar(10)   NULL,
    tsbMarkUserNo         nvarchar(20)   NULL,
    tsbWorkUnitNo         nvarchar(10)   NULL,
    tsbWorkUserNo         nvarchar(20)   NULL,
    tsbMoney              money          NULL,
    tsbMemo               nvarchar(200)  NULL,
    tsbSubMemo            nvarchar(200)  NULL,
    tsbCreateDTime        datetime       NULL,
    tsbCreateUser         nvarchar(20)   NULL,
    tsbModifyDTime        datetime       NULL,
    tsbModifyUser         nvarchar(20)   NULL,
    tsbPassFlag           nvarchar(1)    NULL,
    tsbPassDTime          datetime       NULL,
    tsbPassUser           nvarchar(20)   NULL,
    IsTransfer            nvarchar(1)    NULL,
    IsInterest            nvarchar(1)    NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo)
);

-- 核定 (decision)
CREATE TABLE tsbDecide (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbDecideNo           int            NOT NULL,
    tsbDecideDate         datetime       NULL,
    tsbPayeeKind          nvarchar(10)   NULL,
    tsbMarkUnitNo         nvarchar(10)   NULL,
    tsbMarkUserNo         nvarchar(20)   NULL,
    tsbWorkUnitNo         nvarchar(10)   NULL,
    tsbWorkUserNo         nvarchar(20)   NULL,
    tsbMoney              money          NULL,
    tsbMemo               nvarchar(200)  NULL,
    tsbSubMemo            nvarchar(200)  NULL,
    tsbCreateDTime        datetime       NULL,
    tsbCreateUser         nvarchar(20)   NULL,
    tsbModifyDTime        datetime       NULL,
    tsbModifyUser         nvarchar(20)   NULL,
    tsbPassFlag           nvarchar(1)    NULL,
    tsbPassDTime          datetime       NULL,
    tsbPassUser           nvarchar(20)   NULL,
    tsbDecideFlag         nvarchar(1)    NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo)
);

-- 核定明細 (decision lines)
CREATE TABLE tsbDecideDtl (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbApplySeq           int            NOT NULL,
    tsbDecideNo           int            NOT NULL,
    tsbDecideSeq          int            NOT NULL,
    tsbBgtKind            nvarchar(10)   NULL,
    tsbBgtYear            int            NULL,
    tsbBgtMonth           int            NULL,
    tsbPayeeNo            nvarchar(20)   NULL,
    tsbPayeeName          nvarchar(100)  NULL,
    tsbOutlayYear         int            NULL,
    tsbOutlayCode         nvarchar(20)   NULL,
    tsbBgtSourceCode      nvarchar(10)   NULL,
    tsbAccKind            nvarchar(10)   NULL,
    tsbBizCode            nvarchar(10)   NULL,
    tsbMoney              money          NULL,
    tsbMoney1             money          NULL,
    tsbMoneyTotal         money          NULL,
    tsbMemo               nvarchar(200)  NULL,
    tsbContractDTime      datetime       NULL,
    tsbPlanCode           nvarchar(20)   NULL,
    tsbBgtDepCode         nvarchar(10)   NULL,
    tsbCaseKind           nvarchar(10)   NULL,
    acmNo1                int            NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq)
);

-- 預撥主檔 (pre-payment)
CREATE TABLE tsbPrePay (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbDecideNo           int            NOT NULL,
    tsbPrePayYear         int            NOT NULL,
    tsbPrePayNo           int            NOT NULL,
    tsbMarkDate           datetime       NULL,
    tsbMarkUnitNo         nvarchar(10)   NULL,
    tsbMarkUserNo         nvarchar(20)   NULL,
    tsbWorkUnitNo         nvarchar(10)   NULL,
    tsbWorkUserNo         nvarchar(20)   NULL,
    tsbMoney              money          NULL,
    tsbMemo               nvarchar(200)  NULL,
    tsbSubMemo            nvarchar(200)  NULL,
    tsbCreateDTime        datetime       NULL,
    tsbCreateUser         nvarchar(20)   NULL,
    tsbModifyDTime        datetime       NULL,
    tsbModifyUser         nvarchar(20)   NULL,
    tsbPassFlag           nvarchar(1)    NULL,
    tsbPassDTime          datetime       NULL,
    tsbPassUser           nvarchar(20)   NULL,
    tsbProdVisaKind       nvarchar(1)    NULL,
    isEtcPayment          nvarchar(1)    NULL,
    tsbGroupNo            nvarchar(20)   NULL,
    tsbEtcPayWordNum      nvarchar(30)   NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo)
);

-- 預撥明細 (pre-payment lines, one per decision line paid)
CREATE TABLE tsbPrePayDtl (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbDecideNo           int            NOT NULL,
    tsbPrePayYear         int            NOT NULL,
    tsbPrePayNo           int            NOT NULL,
    tsbApplySeq           int            NOT NULL,
    tsbDecideSeq          int            NOT NULL,
    tsbPayeeNo            nvarchar(20)   NULL,
    tsbPayeeName          nvarchar(100)  NULL,
    tsbOutlayYear         int            NULL,
    tsbOutlayCode         nvarchar(20)   NULL,
    tsbBgtSourceCode      nvarchar(10)   NULL,
    tsbAccKind            nvarchar(10)   NULL,
    tsbBizCode            nvarchar(10)   NULL,
    tsbMoney              money          NULL,
    tsbMemo               nvarchar(200)  NULL,
    tsbPlanCode           nvarchar(20)   NULL,
    tsbExchNo             nvarchar(20)   NULL,
    tsbExchMakeDate       datetime       NULL,
    tsbExchPassDate       datetime       NULL,
    tsbBgtDepCode         nvarchar(10)   NULL,
    tsbtemp               nvarchar(100)  NULL,
    tsbPayNoMapping       int            NULL,
    tsbGroupNo            nvarchar(20)   NULL,
    FK_VisaNo             nvarchar(50)   NULL,
    FK_DetailNo           int            NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq)
);

-- 就地審計 (on-site audit marks)
CREATE TABLE tsbInspect (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbApplySeq           int            NOT NULL,
    tsbDecideNo           int            NOT NULL,
    tsbDecideSeq          int            NOT NULL,
    tsbAuditFlag          nvarchar(1)    NULL,
    tsbMemo               nvarchar(200)  NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq)
);

-- 繳回 (money paid back on a pre-payment line)
CREATE TABLE tsbReceipt (
    tsbYear               int            NOT NULL,
    tsbApplyNo            int            NOT NULL,
    tsbDecideNo           int            NOT NULL,
    tsbPrePayYear         int            NOT NULL,
    tsbPrePayNo           int            NOT NULL,
    tsbApplySeq           int            NOT NULL,
    tsbDecideSeq          int            NOT NULL,
    tsbReceiveSeq         int            NOT NULL,
    tsbReceiveDate        datetime       NULL,
    tsbReceiveMoney       money          NULL,
    tsbMemo               nvarchar(200)  NULL,
    PRIMARY KEY (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbReceiveSeq)
);

-- 支付主檔 (accounting payment, acpPayNo = tsbPrePayDtl.tsbPayNoMapping)
CREATE TABLE actPay (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    acmNo1                int            NULL,
    acpPassFlag           nvarchar(1)    NULL,
    acpPassDate           datetime       NULL,
    acpPassUser           nvarchar(20)   NULL,
    acpUnitPassFlag       nvarchar(1)    NULL,
    acpUnitPassDate       datetime       NULL,
    acpUnitPassDTime      datetime       NULL,
    acpUnitPassUser       nvarchar(20)   NULL,
    PRIMARY KEY (acmYear, acmNo, acpPayYear, acpPayNo)
);

-- 支付附件 (payment attachment notes, acmNo1 = tsbDecideSeq)
CREATE TABLE actPayAtt (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acmNo1                int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    acpPayNo1             int            NULL,
    attNo                 int            NOT NULL,
    atkCode               nvarchar(10)   NULL,
    atkName               nvarchar(50)   NULL,
    atmCode               nvarchar(10)   NULL,
    atmName               nvarchar(50)   NULL,
    atdNo                 int            NULL,
    atdNameHtml           nvarchar(max)  NULL,
    PRIMARY KEY (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, attNo)
);

-- 系統號 counter per year (MsDbFun.GetDbTableYearInc)
CREATE TABLE actWay (
    acwYear               int            NOT NULL,
    acwNo                 int            NOT NULL,
    PRIMARY KEY (acwYear, acwNo)
);

-- 計畫代碼 (plan codes, per ROC year version)
CREATE TABLE codPlanCode (
    codCodeVer            int            NOT NULL,
    plnPlanCode           nvarchar(20)   NOT NULL,
    plnPlanName           nvarchar(100)  NULL,
    plnLevel              int            NULL,
    plnLevelEnd           int            NULL,
    PRIMARY KEY (codCodeVer, plnPlanCode)
);

-- 單位 (departments)
CREATE TABLE codDepartName (
    dptCode               nvarchar(10)   NOT NULL,
    dptName               nvarchar(50)   NULL,
    PRIMARY KEY (dptCode)
);

-- 用途別 (outlay codes, per ROC year version)
CREATE TABLE codOutlayCode (
    codCodeVer            int            NOT NULL,
    oulOutlayCode         nvarchar(20)   NOT NULL,
    oulOutlayName         nvarchar(100)  NULL,
    oulLevel              int            NULL,
    PRIMARY KEY (codCodeVer, oulOutlayCode)
);

-- 預算來源 (budget sources)
CREATE TABLE codBgtOrigin (
    orgCode               nvarchar(10)   NOT NULL,
    orgName               nvarchar(50)   NULL,
    PRIMARY KEY (orgCode)
);

-- 帳務類別 (account kinds)
CREATE TABLE codAccKindName (
    accKind               nvarchar(10)   NOT NULL,
    accKindName           nvarchar(50)   NULL,
    PRIMARY KEY (accKind)
);

-- 業務類別 (business kinds, per ROC year version)
CREATE TABLE codBizName (
    codCodeVer            int            NOT NULL,
    BizCode               nvarchar(10)   NOT NULL,
    BizName               nvarchar(100)  NULL,
    PRIMARY KEY (codCodeVer, BizCode)
);

-- 選單 (menus, mnuMode e.g. 'mod=2')
CREATE TABLE sysMenu (
    PK_MnuNo              nvarchar(20)   NOT NULL,
    mnuName               nvarchar(100)  NULL,
    mnuMode               nvarchar(200)  NULL,
    PRIMARY KEY (PK_MnuNo)
);

-- 支付傳票 (vouchers of a pre-payment line's payment: acpPayNo = tsbPrePayDtl.tsbPayNoMapping,
-- acmNo1 = the decision line's 支付書編號 tsbDecideDtl.acmNo1, or its tsbDecideSeq when it has none)
CREATE TABLE acpPayVisa (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acmNo1                int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    acpApplySeq           int            NOT NULL,
    acpDecideSeq          int            NOT NULL,
    acvExchNo             nvarchar(20)   NULL,
    acvExchDate           datetime       NULL,
    acvMoney              money          NULL,
    PRIMARY KEY (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, acpApplySeq, acpDecideSeq)
);

-- 核銷沖抵 (expenses offset against a pre-payment line's payment)
CREATE TABLE acpPayoffset (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    acpApplySeq           int            NOT NULL,
    acpDecideSeq          int            NOT NULL,
    acoSeq                int            NOT NULL,
    acoDate               datetime       NULL,
    acoMoney              money          NULL,
    PRIMARY KEY (acmYear, acmNo, acpPayYear, acpPayNo, acpApplySeq, acpDecideSeq, acoSeq)
);

-- 支付憑單副本 APV (one row per pre-payment line) and AP (one per payment, acpPayNo = tsbPayNoMapping, money = its
-- lines' total): what a trigger on tsbPrePayDtl would copy for the accounting system; with UseTriggerCopy "0" the
-- program writes them (shareFunction01.fun08)
CREATE TABLE apvPya (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    pyaApplySeq           int            NOT NULL,
    pyaDecideNo           int            NOT NULL,
    pyaDecideSeq          int            NOT NULL,
    pyaPrePayNo           int            NULL,
    pyaPayeeNo            nvarchar(20)   NULL,
    pyaPayeeName          nvarchar(100)  NULL,
    pyaOutlayYear         int            NULL,
    pyaOutlayCode         nvarchar(20)   NULL,
    pyaPlanCode           nvarchar(20)   NULL,
    pyaBgtDepCode         nvarchar(10)   NULL,
    pyaMoney              money          NULL,
    PRIMARY KEY (acmYear, acmNo, acpPayYear, acpPayNo, pyaApplySeq, pyaDecideNo, pyaDecideSeq)
);
CREATE TABLE apVPY (
    acmYear               int            NOT NULL,
    acmNo                 int            NOT NULL,
    acpPayYear            int            NOT NULL,
    acpPayNo              int            NOT NULL,
    vpyPayeeNo            nvarchar(20)   NULL,
    vpyPayeeName          nvarchar(100)  NULL,
    vpyMoney              money          NULL,
    PRIMARY KEY (acmYear, acmNo, acpPayYear, acpPayNo)
);

-- 預算 (the accounting system's budget per year, plan, outlay code and month; read by its budget-check
-- stand-in stubs/Hosts/CheckBudget.cs)
CREATE TABLE actBudget (
    bgtYear               int            NOT NULL,
    bgtPlanCode           nvarchar(20)   NOT NULL,
    bgtOutlayCode         nvarchar(20)   NOT NULL,
    bgtMonth              int            NOT NULL,
    bgtMoney              money          NULL,
    PRIMARY KEY (bgtYear, bgtPlanCode, bgtOutlayCode, bgtMonth)
);
