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
