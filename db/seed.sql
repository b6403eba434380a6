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
