-- The tests' own rows (ROC year 115): applies 1-3 pass, apply 4 is not a 'Case', apply 5 is not passed, apply 6 is of year 114.
INSERT INTO tsbApply (tsbYear, tsbApplyNo, tsbKindNum, tsbPlanCode, tsbBgtYear, tsbApplyWordNum, tsbLastApplyWordNum, tsbPassFlag, IsTransfer) VALUES
(115, 1, 'Case', '0101', 115, '1150000001', '1140000009', '1', '0'),
(115, 2, 'Case', '0102', 115, '1150000002', NULL, '1', '0'),
(115, 3, 'Case', '0201', 115, '1150000003', NULL, '1', '0'),
(115, 4, 'Other', '0201', 115, '1150000004', NULL, '1', '0'),
(115, 5, 'Case', '0201', 115, '1150000005', NULL, '0', '0'),
(114, 6, 'Case', '0201', 114, '1140000006', NULL, '1', '0');
INSERT INTO tsbDecide (tsbYear, tsbApplyNo, tsbDecideNo, tsbDecideDate, tsbWorkUnitNo, tsbMoney, tsbMemo, tsbPassFlag, tsbDecideFlag) VALUES
(115, 1, 1, '2026-02-01', 'A01', 300000, '核定一', '1', '1'),
(115, 2, 1, '2026-02-02', 'A01', 50000, '核定二', '1', '1'),
(115, 3, 1, '2026-02-03', 'B02', 80000, '核定三', '1', '1'),
(115, 4, 1, '2026-02-04', 'B02', 10000, NULL, '1', '1'),
(115, 5, 1, '2026-02-05', 'B02', 10000, NULL, '1', '1'),
(114, 6, 1, '2025-02-06', 'B02', 10000, NULL, '1', '1');
INSERT INTO tsbDecideDtl (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayYear, tsbOutlayCode, tsbMoney, tsbMoney1, tsbMoneyTotal, tsbPlanCode) VALUES
(115, 1, 1, 1, 1, '11111111', '甲協會', 115, '0201', 100000, 0, 100000, '0101'),
(115, 1, 2, 1, 2, '22222222', '乙基金會', 115, '0202', 200000, 0, 200000, '0102'),
(115, 2, 1, 1, 1, '33333333', '丙協會', 115, '0201', 50000, 0, 50000, '0102'),
(115, 3, 1, 1, 1, '44444444', '丁學會', 115, '0201', 80000, 0, 80000, '0201');
INSERT INTO tsbPrePay (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbMarkDate, tsbWorkUnitNo, tsbWorkUserNo, tsbMoney, tsbMemo, tsbPassFlag) VALUES
(115, 1, 1, 115, 1, '2026-03-05', 'A01', 'user01', 210000, '第一次預撥', '0'),
(115, 1, 1, 115, 2, '2026-04-06', 'A01', 'user01', 60000, '第二次預撥', '0'),
(115, 3, 1, 115, 1, '2026-03-07', 'B02', 'user02', 80000, '全額預撥', '0');
INSERT INTO tsbPrePayDtl (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbPayeeNo, tsbPayeeName, tsbOutlayCode, tsbMoney, tsbPlanCode, tsbExchNo, tsbPayNoMapping, FK_DetailNo) VALUES
(115, 1, 1, 115, 1, 1, 1, '11111111', '甲協會', '0201', 60000, '0101', NULL, 1, NULL),
(115, 1, 1, 115, 1, 2, 2, '22222222', '乙基金會', '0202', 150000, '0102', NULL, 2, NULL),
(115, 1, 1, 115, 2, 1, 1, '11111111', '甲協會', '0201', 60000, '0101', NULL, 3, NULL),
(115, 3, 1, 115, 1, 1, 1, '44444444', '丁學會', '0201', 80000, '0201', '1150000087', 1, 7);
INSERT INTO tsbReceipt (tsbYear, tsbApplyNo, tsbDecideNo, tsbPrePayYear, tsbPrePayNo, tsbApplySeq, tsbDecideSeq, tsbReceiveSeq, tsbReceiveMoney) VALUES
(115, 1, 1, 115, 1, 2, 2, 1, 5000);
INSERT INTO tsbInspect (tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq, tsbAuditFlag) VALUES
(115, 1, 1, 1, 1, '0'),
(115, 3, 1, 1, 1, '1');
INSERT INTO actPay (acmYear, acmNo, acpPayYear, acpPayNo, acpPassFlag) VALUES
(115, 1, 115, 1, '0'), (115, 1, 115, 2, '0'), (115, 1, 115, 3, '0');
-- attachment notes; line 2's has a kind code (atkCode) other than its item code (atmCode)
INSERT INTO actPayAtt (acmYear, acmNo, acmNo1, acpPayYear, acpPayNo, attNo, atkCode, atmCode, atmName, atdNo, atdNameHtml) VALUES
(115, 1, 1, 115, 1, 2, '01', '01', '附件', 2, '<b>合約資料</b>'),
(115, 1, 1, 115, 1, 1, '01', '01', '附件', 1, '原案簽准文件'),
(115, 1, 2, 115, 2, 1, 'K2', '01', '附件', 1, '繳費收據');
INSERT INTO actWay (acwYear, acwNo) VALUES (115, 1), (115, 2);
