-- Rows a job cannot start without, loaded after db/schema.sql: the signed-in user (Web.config) and the right to open
-- the module, the module as active, the installation row. The quote configuration (XLXSBJPZ) is optional:
-- XLBJDUtils.GetQuoteConfigByMdId and XLXSBJFJXX.GetPZColumn return empty settings when no row matches.

-- The configured user (Web.config / tests App.config: UserId 1001, UserName Admin, RYID 1001) may open the module's menu.
insert into USERRIGHT (URUSERID, URMDID) values ('1001', 100860174);
insert into SYSUSER (SUUSERID, SUUSERNAME, SURZBMID, SUOPEN) values ('1001', 'Admin', ' ', 'Y');
insert into SYSTEMINFO (SIID, SIFZRGH) values ('0000000001', ' ');
-- The module itself is active (ACTIVEMODULE(AMID, AMNAME, AMSTDMD) as the code names it; table from db/schema.sql).
insert into ACTIVEMODULE (AMID, AMNAME, AMSTDMD) values (100860174, '线缆销售报价单', 100860174);
-- The configured user as staff (TRYXX.GetRYXXByGH reads RSRYJBXX; table from db/schema.sql).
insert into RSRYJBXX (RSRYJBXX_RYID, RSRYJBXX_GH, RSRYJBXX_RYMC, RSRYJBXX_PYBM, RSRYJBXX_TYBZ, RSRYJBXX_USER)
  values ('1001', '1001', 'Admin', 'ADMIN', 'N', 'Y');
-- Rows per sheet of a pasted or Excel bid (BJU069, module 100860043): XLBJD_WBBJDXDRInfo.btnQD_Click and
-- XLBJD_WBBJDDR_List split a bid into sheets every BJU069 rows, and with no value (0) the paste writes an extra empty
-- sheet and the Excel import starts a sheet at every row.
insert into MODULEOPTION (MOMDID, MOCODE, MOVALUE) values (100860043, 'BJU069', '50');

-- The quote's price factors BJ01-BJ20 (XLXSTZYZ_MXBH 'BJD'): the quote card lays out its detail grid's factor columns
-- TZYZ_BJ01..TZYZ_BJ20 from them and reads their limits (TJBZDYZZ/TJBZXYZZ, not null) on every load
-- (XLXSBJInfo.aspx.cs ApplyQuoteCategoryLayout, XLBJDInfo.CostAndFactorRows.cs LoadPriceItemData); without them the card does not open. Each counts
-- as itself in a line's price (XLXSTZYZ_TJYZID, read by CalcField_JGBBJ_TZCL) and adds its percentage ('JD').
-- TJLX '1' (a plain factor): the lines' recalculation after a factor change (XLBJDUtils.UpdateBJDMX, behind the batch
-- adjustment XLBJD_PLTJList) prices with factors of TJLX '1' only. TJYS ' ' (no range type): the batch menus (PLTJ's
-- btnPLTJ, the card's quoteToolButton) offer it as a plain item, not as a range factor with a clear item. TJMDID
-- 100860174 (this module): a purpose no special case picks, so the card's batch menu lists it (that menu drops a null
-- and the wholesale-score purposes 100860124, 100860162); PLTJ's menu drops 100860071, 100860080 and 102585000, and
-- 102577028 opens its own dialog.
insert into XLXSTZYZ (XLXSTZYZ_YZID, XLXSTZYZ_YZMC, XLXSTZYZ_MXBH, XLXSTZYZ_JJFS, XLXSTZYZ_TJYZID, XLXSTZYZ_XSXH, XLXSTZYZ_TJBZDYZZ, XLXSTZYZ_TJBZXYZZ,
  XLXSTZYZ_TJLX, XLXSTZYZ_TJYS, XLXSTZYZ_TJMDID) values
  ('BJ01', '报价因子01', 'BJD', 'JD', 'BJ01', 1, 0, 0, '1', ' ', 100860174), ('BJ02', '报价因子02', 'BJD', 'JD', 'BJ02', 2, 0, 0, '1', ' ', 100860174),
  ('BJ03', '报价因子03', 'BJD', 'JD', 'BJ03', 3, 0, 0, '1', ' ', 100860174), ('BJ04', '报价因子04', 'BJD', 'JD', 'BJ04', 4, 0, 0, '1', ' ', 100860174),
  ('BJ05', '报价因子05', 'BJD', 'JD', 'BJ05', 5, 0, 0, '1', ' ', 100860174), ('BJ06', '报价因子06', 'BJD', 'JD', 'BJ06', 6, 0, 0, '1', ' ', 100860174),
  ('BJ07', '报价因子07', 'BJD', 'JD', 'BJ07', 7, 0, 0, '1', ' ', 100860174), ('BJ08', '报价因子08', 'BJD', 'JD', 'BJ08', 8, 0, 0, '1', ' ', 100860174),
  ('BJ09', '报价因子09', 'BJD', 'JD', 'BJ09', 9, 0, 0, '1', ' ', 100860174), ('BJ10', '报价因子10', 'BJD', 'JD', 'BJ10', 10, 0, 0, '1', ' ', 100860174),
  ('BJ11', '报价因子11', 'BJD', 'JD', 'BJ11', 11, 0, 0, '1', ' ', 100860174), ('BJ12', '报价因子12', 'BJD', 'JD', 'BJ12', 12, 0, 0, '1', ' ', 100860174),
  ('BJ13', '报价因子13', 'BJD', 'JD', 'BJ13', 13, 0, 0, '1', ' ', 100860174), ('BJ14', '报价因子14', 'BJD', 'JD', 'BJ14', 14, 0, 0, '1', ' ', 100860174),
  ('BJ15', '报价因子15', 'BJD', 'JD', 'BJ15', 15, 0, 0, '1', ' ', 100860174), ('BJ16', '报价因子16', 'BJD', 'JD', 'BJ16', 16, 0, 0, '1', ' ', 100860174),
  ('BJ17', '报价因子17', 'BJD', 'JD', 'BJ17', 17, 0, 0, '1', ' ', 100860174), ('BJ18', '报价因子18', 'BJD', 'JD', 'BJ18', 18, 0, 0, '1', ' ', 100860174),
  ('BJ19', '报价因子19', 'BJD', 'JD', 'BJ19', 19, 0, 0, '1', ' ', 100860174), ('BJ20', '报价因子20', 'BJD', 'JD', 'BJ20', 20, 0, 0, '1', ' ', 100860174);
-- The quote's measure unit (BJU003, module 100860000): the material-cost recalculation converts the cost per
-- material-list unit to the line's unit by it, and with no value every line's cost comes out 0.
insert into MODULEOPTION (MOMDID, MOCODE, MOVALUE) values (100860000, 'BJU003', 'M');
