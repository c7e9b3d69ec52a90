-- The web tests' rows on top of rows.sql: menus, code tables and eight more A01 decisions (applies 21-28) so that
-- unit A01 has 11 list rows (two pages of 10); applies 21 and 22 have a pre-payment marked in May 2026.
INSERT INTO sysMenu (PK_MnuNo, mnuName, mnuMode) VALUES ('M001', '預撥資料查詢', 'mod=1'), ('M002', '預撥資料維護', 'mod=2');
INSERT INTO codDepartName (dptCode, dptName) VALUES ('A01', '預算科'), ('B02', '會計室');
INSERT INTO codPlanCode (codCodeVer, plnPlanCode, plnPlanName, plnLevel, plnLevelEnd) VALUES
(115, '01', '文化發展計畫', 1, 0), (115, '0101', '藝文活動補助', 2, 99), (115, '0102', '文化資產保存', 2, 99), (115, '0201', '弱勢家庭扶助', 2, 99);
INSERT INTO tsbApply (tsbYear, tsbApplyNo, tsbKindNum, tsbPlanCode, tsbBgtYear, tsbApplyWordNum, tsbPassFlag) VALUES
(115, 21, 'Case', '0101', 115, '1150000021', '1'), (115, 22, 'Case', '0101', 115, '1150000022', '1'),
(115, 23, 'Case', '0101', 115, '1150000023', '1'), (115, 24, 'Case', '0101', 115, '1150000024', '1'),
(115, 25, 'Case', '0101', 115, '1150000025', '1'), (115, 26, 'Case', '0101', 115, '1150000026', '1'),
(115, 27, 'Case', '0101', 115, '1150000027', '1'), (115, 28, 'Case', '0101', 115, '1150000028', '1');
INSERT INTO tsbDecide (tsbYear, tsbApplyNo, tsbDecideNo, tsbWorkUnitNo, tsbMoney, tsbPassFlag, tsbDecideFlag) VALUES
(115, 21, 1, 'A01', 1000, '1', '1'), (115, 22, 1, 'A01', 1000, '1', '1'), (115, 23, 1, 'A01', 1000, '1', '1'),
(115, 24, 1, 'A01', 1000, '1', '1'), (115, 25, 1, 'A01', 1000, '1', '1'), (115, 26, 1, 'A01', 1000, '1', '1'),
(115, 27, 1, 'A01', 1000, '1', '1'), (115, 28, 1, 'A01', 1000, '1', '1');
INSERT INTO tsbPrePay (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbMarkDate, tsbWorkUnitNo, tsbWorkUserNo, tsbMoney, tsbMemo, tsbPassFlag, tsbPassDTime) VALUES
(115, 21, 1, 115, 1, '2026-05-04', 'A01', 'user01', 1000, '五月預撥', '1', '2026-05-06'),
(115, 22, 1, 115, 1, '2026-05-11', 'A01', 'user01', 1000, '五月預撥', '0', NULL);
-- showExchNo: apply 6 (year 114, out of the 115 lists) has a pre-payment of two lines, the second with a voucher.
INSERT INTO tsbDecideDtl (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbMoney) VALUES
(114, 6, 1, 1, 1, '55555555', '戊協會', 4000), (114, 6, 2, 1, 2, '66666666', '己基金會', 6000);
INSERT INTO tsbPrePay (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbWorkUnitNo, tsbMoney, tsbPassFlag) VALUES
(114, 6, 1, 114, 1, 'B02', 7500, '1');
INSERT INTO tsbPrePayDtl (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbPayeeName, tsbMoney, tsbExchNo, tsbExchMakeDate, tsbExchPassDate, FK_DetailNo) VALUES
(114, 6, 1, 114, 1, 1, 1, '戊協會', 1500, NULL, NULL, NULL, NULL),
(114, 6, 1, 114, 1, 2, 2, '己基金會', 6000, '1140000099', '2025-03-03', '2025-03-04', 3);
-- Modify: year 113 (outside the other tests' 115 lists), code tables of 113; decision 113-31 has two lines of payee
-- 11111111 and one of 22222222; 113-32 has pre-payment no 1 of two lines, the second with a voucher (acpPayVisa).
INSERT INTO codOutlayCode (codCodeVer, oulOutlayCode, oulOutlayName, oulLevel) VALUES (113, '02', '業務費', 1), (113, '0201', '一般事務費', 2), (113, '0202', '國內旅費', 2);
INSERT INTO codPlanCode (codCodeVer, plnPlanCode, plnPlanName, plnLevel, plnLevelEnd) VALUES (113, '0101', '藝文活動補助', 2, 99);
INSERT INTO codBgtOrigin (orgCode, orgName) VALUES ('1', '公務預算');
INSERT INTO codAccKindName (accKind, accKindName) VALUES ('1', '經常門');
INSERT INTO codBizName (codCodeVer, BizCode, BizName) VALUES (113, '01', '文化藝術補助');
INSERT INTO tsbApply (tsbYear, tsbApplyNo, tsbKindNum, tsbPlanCode, tsbBgtYear, tsbApplyWordNum, tsbTrustSubsidyName, tsbPassFlag, IsTransfer) VALUES
(113, 31, 'Case', '0101', 113, '1130000031', '甲計畫', '1', '0'), (113, 32, 'Case', '0101', 113, '1130000032', '丙計畫', '1', '0');
INSERT INTO tsbDecide (tsbYear, tsbApplyNo, tsbDecideNo, tsbDecideDate, tsbWorkUnitNo, tsbMoney, tsbMemo, tsbPassFlag, tsbDecideFlag) VALUES
(113, 31, 1, '2024-02-01', 'A01', 100000, '甲核定', '1', '1'), (113, 32, 1, '2024-02-02', 'A01', 50000, '丙核定', '1', '1');
INSERT INTO tsbDecideDtl (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbBgtSourceCode, tsbAccKind, tsbBizCode, tsbMoney, tsbPlanCode, tsbBgtDepCode) VALUES
(113, 31, 1, 1, 1, '11111111', '甲協會', 113, '0201', '1', '1', '01', 40000, '0101', 'A01'),
(113, 31, 2, 1, 2, '11111111', '甲協會', 113, '0202', '1', '1', '01', 30000, '0101', 'A01'),
(113, 31, 3, 1, 3, '22222222', '乙協會', 113, '0201', '1', '1', '01', 30000, '0101', 'A01'),
(113, 32, 1, 1, 1, '33333333', '丙協會', 113, '0201', '1', '1', '01', 20000, '0101', 'A01'),
(113, 32, 2, 1, 2, '33333333', '丙協會', 113, '0202', '1', '1', '01', 30000, '0101', 'A01');
INSERT INTO tsbPrePay (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbMarkDate, tsbWorkUnitNo, tsbWorkUserNo, tsbMoney, tsbMemo, tsbPassFlag, tsbProdVisaKind, isEtcPayment) VALUES
(113, 32, 1, 113, 1, '2024-03-01', 'A01', 'user01', 50000, '丙預撥', '0', '0', '0');
INSERT INTO tsbPrePayDtl (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbBgtSourceCode, tsbAccKind, tsbBizCode, tsbMoney, tsbPlanCode, tsbBgtDepCode, tsbExchNo, tsbPayNoMapping) VALUES
(113, 32, 1, 113, 1, 1, 1, '33333333', '丙協會', 113, '0201', '1', '1', '01', 20000, '0101', 'A01', NULL, 1),
(113, 32, 1, 113, 1, 2, 2, '33333333', '丙協會', 113, '0202', '1', '1', '01', 30000, '0101', 'A01', '1130000088', 2);
INSERT INTO acpPayVisa (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, acpApplySeq, acpDecideSeq, acvExchNo, acvMoney) VALUES (113, 32, 2, 113, 2, 2, 2, '1130000088', 30000);
-- Modify save: decision 113-33, two lines of payee 44444444 and one of 55555555.
INSERT INTO tsbApply (tsbYear, tsbApplyNo, tsbKindNum, tsbPlanCode, tsbBgtYear, tsbApplyWordNum, tsbPassFlag, IsTransfer) VALUES (113, 33, 'Case', '0101', 113, '1130000033', '1', '0');
INSERT INTO tsbDecide (tsbYear, tsbApplyNo, tsbDecideNo, tsbWorkUnitNo, tsbMoney, tsbMemo, tsbPassFlag, tsbDecideFlag) VALUES (113, 33, 1, 'A01', 100000, '戊核定', '1', '1');
INSERT INTO tsbDecideDtl (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbBgtSourceCode, tsbAccKind, tsbBizCode, tsbMoney, tsbPlanCode, tsbBgtDepCode) VALUES
(113, 33, 1, 1, 1, '44444444', '戊協會', 113, '0201', '1', '1', '01', 40000, '0101', 'A01'),
(113, 33, 2, 1, 2, '44444444', '戊協會', 113, '0202', '1', '1', '01', 30000, '0101', 'A01'),
(113, 33, 3, 1, 3, '55555555', '己協會', 113, '0201', '1', '1', '01', 30000, '0101', 'A01');
-- Modify delete: decision 113-34, pre-payment 1 (two lines, pay numbers 1 and 2, with AP/APV copies and attachments)
-- and pre-payment 2 (one line with money paid back, tsbReceipt).
INSERT INTO tsbApply (tsbYear, tsbApplyNo, tsbKindNum, tsbPlanCode, tsbBgtYear, tsbApplyWordNum, tsbPassFlag, IsTransfer) VALUES (113, 34, 'Case', '0101', 113, '1130000034', '1', '0');
INSERT INTO tsbDecide (tsbYear, tsbApplyNo, tsbDecideNo, tsbWorkUnitNo, tsbMoney, tsbMemo, tsbPassFlag, tsbDecideFlag) VALUES (113, 34, 1, 'A01', 50000, '庚核定', '1', '1');
INSERT INTO tsbDecideDtl (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbBgtSourceCode, tsbAccKind, tsbBizCode, tsbMoney, tsbPlanCode, tsbBgtDepCode) VALUES
(113, 34, 1, 1, 1, '66666666', '庚協會', 113, '0201', '1', '1', '01', 30000, '0101', 'A01'),
(113, 34, 2, 1, 2, '77777777', '辛協會', 113, '0202', '1', '1', '01', 20000, '0101', 'A01');
INSERT INTO tsbPrePay (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbWorkUnitNo, tsbMoney, tsbPassFlag, tsbProdVisaKind, isEtcPayment) VALUES
(113, 34, 1, 113, 1, 'A01', 30000, '0', '0', '0'), (113, 34, 1, 113, 2, 'A01', 10000, '0', '0', '0');
INSERT INTO tsbPrePayDtl (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbBgtSourceCode, tsbAccKind, tsbBizCode, tsbMoney, tsbPlanCode, tsbBgtDepCode, tsbPayNoMapping) VALUES
(113, 34, 1, 113, 1, 1, 1, '66666666', '庚協會', 113, '0201', '1', '1', '01', 20000, '0101', 'A01', 1),
(113, 34, 1, 113, 1, 2, 2, '77777777', '辛協會', 113, '0202', '1', '1', '01', 10000, '0101', 'A01', 2),
(113, 34, 1, 113, 2, 1, 1, '66666666', '庚協會', 113, '0201', '1', '1', '01', 10000, '0101', 'A01', 3);
INSERT INTO apvPya (acmYear, acmNo, acpPayYear, acpPayNo, pyaApplySeq, pyaDecideNo, pyaDecideSeq, pyaMoney) VALUES
(113, 34, 113, 1, 1, 1, 1, 20000), (113, 34, 113, 2, 2, 1, 2, 10000), (113, 34, 113, 3, 1, 1, 1, 10000);
INSERT INTO apVPY (acmYear, acmNo, acpPayYear, acpPayNo, vpyMoney) VALUES (113, 34, 113, 1, 20000), (113, 34, 113, 2, 10000), (113, 34, 113, 3, 10000);
INSERT INTO actPayAtt (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, attNo, atmCode, atdNameHtml) VALUES
(113, 34, 1, 113, 1, 1, '01', '原案簽准文件'), (113, 34, 2, 113, 2, 1, '01', '合約資料'), (113, 34, 1, 113, 3, 1, '01', '原案簽准文件');
INSERT INTO tsbReceipt (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbReceiveSeq, tsbReceiveMoney) VALUES (113, 34, 1, 113, 2, 1, 1, 1, 2000);
-- PrePayPrint: outlay codes of two levels, apply 1's mark date and its lines' outlay year; an audit on line 2 of apply 1
-- (so pre-payment 1 with both lines is audited, pre-payment 2 with line 1 only is not: line 1's audit flag is 0).
INSERT INTO codOutlayCode (codCodeVer, oulOutlayCode, oulOutlayName, oulLevel) VALUES
(115, '02', '業務費', 1), (115, '0201', '一般事務費', 2), (115, '0202', '國內旅費', 2);
UPDATE tsbApply SET tsbMarkDate = '2026-02-10' WHERE tsbYear = 115 AND tsbApplyNo = 1;
UPDATE tsbPrePayDtl SET tsbOutlayYear = 115 WHERE tsbYear = 115 AND tsbApplyNo = 1;
INSERT INTO tsbInspect (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbAuditFlag) VALUES (115, 1, 2, 1, 2, '1');
