-- The module's tables for the PostgreSQL stand-in of the "DBERP" database (loaded after stubs/tsql.sql).
-- Read off the SQL in src/ (statements, [TableMap]/[EntityType]/[DataMember]/[ColumnMap] attributes); no rows here.
-- Names are unquoted, so PostgreSQL folds them to lower case, as it does the code's unquoted SQL.
-- Types, from how the code uses each column:
--   bpchar    codes, ids, flags and text. It is "character" without a length: trailing blanks do not count in
--             comparisons, so the code's empty value ' ' equals '' as on SQL Server, while values are kept
--             unpadded (char(n) would pad them, and PostgreSQL's LIKE on a padded char(n) fails to match
--             'ab' against 'ab   ', unlike SQL Server).
--   numeric   amounts, prices, rates, quantities, factors (no fixed scale, so whole numbers print without decimals).
--   integer   counters and sequence numbers (XH, XSSX, PX, DRHH ...) and the module ids the code parses as int.
--   timestamp dates and times.
-- Primary keys only where the code's updates, deletes and merges key on them.
-- Column defaults: each that the module's field lists give (the DefValue of the [DataMember] attributes of
-- QuotationDetailBill for XLXSBJDMX and XLBJD_BDOBill for XLXSBJD), as the original database had them.
-- The V_* tables are the module's work tables (rows keyed by a per-run id), plain tables here, not views.

-- Framework tables the module reads.
-- Active modules: XLBJDInfo.PriceTableLookup.cs reads "select AMID,AMNAME from ACTIVEMODULE where AMSTDMD=..."; AMID is the
-- active module's id, AMSTDMD the standard module it derives from.
create table activemodule (
  amid integer not null primary key,
  amname bpchar,
  amstdmd integer
);

-- Users' roles: "select 1 from USERROLE where URUSERID=:pRYID and URROLEID in (...)" (XLBJDList.aspx.cs, XLBJDInfo.aspx.cs).
create table userrole (
  uruserid bpchar not null,
  urroleid bpchar not null,
  primary key (uruserid, urroleid)
);

-- Module tables, in name order.
create table bjd (
  bjd_bjdid bpchar
);

create table bjdclylbl (
  bjdclylbl_bbid bpchar,
  bjdclylbl_bjdid bpchar,
  bjdclylbl_dydjid bpchar,
  bjdclylbl_xh integer,
  bjdclylbl_xlbzid bpchar,
  bjdclylbl_xlggid bpchar,
  bjdclylbl_xlxhid bpchar,
  bjdclylbl_xlysid bpchar,
  bjdclylbl_ylbl01 numeric,
  bjdclylbl_ylbl02 numeric,
  bjdclylbl_ylbl03 numeric,
  bjdclylbl_ylbl04 numeric,
  bjdclylbl_ylbl05 numeric,
  bjdclylbl_ylbl06 numeric,
  bjdclylbl_ylbl07 numeric,
  bjdclylbl_ylbl08 numeric,
  bjdclylbl_ylbl09 numeric,
  bjdclylbl_ylbl10 numeric,
  bjdclylbl_ylbl11 numeric,
  bjdclylbl_ylbl12 numeric,
  bjdclylbl_ylbl13 numeric,
  bjdclylbl_ylbl14 numeric,
  bjdclylbl_ylbl15 numeric,
  bjdclylbl_ylbl16 numeric,
  bjdclylbl_ylbl17 numeric,
  bjdclylbl_ylbl18 numeric,
  bjdclylbl_ylbl19 numeric,
  bjdclylbl_ylbl20 numeric,
  bjdclylbl_ylbl21 numeric,
  bjdclylbl_ylbl22 numeric,
  bjdclylbl_ylbl23 numeric,
  bjdclylbl_ylbl24 numeric,
  bjdclylbl_ylbl25 numeric,
  bjdclylbl_ylbl26 numeric,
  bjdclylbl_ylbl27 numeric,
  bjdclylbl_ylbl28 numeric,
  bjdclylbl_ylbl29 numeric,
  bjdclylbl_ylbl30 numeric,
  bjdclylbl_ylbl31 numeric,
  bjdclylbl_ylbl32 numeric,
  bjdclylbl_ylbl33 numeric,
  bjdclylbl_ylbl34 numeric,
  bjdclylbl_ylbl35 numeric,
  bjdclylbl_ylbl36 numeric,
  bjdclylbl_ylbl37 numeric,
  bjdclylbl_ylbl38 numeric,
  bjdclylbl_ylbl39 numeric,
  bjdclylbl_ylbl40 numeric,
  bjdclylbl_ylbl41 numeric,
  bjdclylbl_ylbl42 numeric,
  bjdclylbl_ylbl43 numeric,
  bjdclylbl_ylbl44 numeric,
  bjdclylbl_ylbl45 numeric,
  bjdclylbl_ylbl46 numeric,
  bjdclylbl_ylbl47 numeric,
  bjdclylbl_ylbl48 numeric,
  bjdclylbl_ylbl49 numeric,
  bjdclylbl_ylbl50 numeric,
  bjdclylbl_ylbl51 numeric,
  bjdclylbl_ylbl52 numeric,
  bjdclylbl_ylbl53 numeric,
  bjdclylbl_ylbl54 numeric,
  bjdclylbl_ylbl55 numeric,
  bjdclylbl_ylbl56 numeric,
  bjdclylbl_ylbl57 numeric,
  bjdclylbl_ylbl58 numeric,
  bjdclylbl_ylbl59 numeric,
  bjdclylbl_ylbl60 numeric,
  bjdclylbl_ylbl61 numeric,
  bjdclylbl_ylbl62 numeric,
  bjdclylbl_ylbl63 numeric,
  bjdclylbl_ylbl64 numeric,
  bjdclylbl_ylbl65 numeric,
  bjdclylbl_ylbl66 numeric,
  bjdclylbl_ylbl67 numeric,
  bjdclylbl_ylbl68 numeric,
  bjdclylbl_ylbl69 numeric,
  bjdclylbl_ylbl70 numeric,
  bjdclylbl_ylbl71 numeric,
  bjdclylbl_ylbl72 numeric,
  bjdclylbl_ylbl73 numeric,
  bjdclylbl_ylbl74 numeric,
  bjdclylbl_ylbl75 numeric,
  bjdclylbl_ylbl76 numeric,
  bjdclylbl_ylbl77 numeric,
  bjdclylbl_ylbl78 numeric,
  bjdclylbl_ylbl79 numeric,
  bjdclylbl_ylbl80 numeric
);

create table bjdljxhdzb (
  bjdljxhdzb_bjdxlxhid bpchar,
  bjdljxhdzb_clqdxlxhid bpchar,
  bjdljxhdzb_dydjid bpchar,
  bjdljxhdzb_ljjdz numeric
);

create table bjdljzsbjrcblm (
  bjdljzsbjrcblm_bjdclcblmh bpchar,
  bjdljzsbjrcblm_bjdid bpchar,
  bjdljzsbjrcblm_xh integer
);

create table bjps (
  bjps_actname bpchar,
  bjps_bjdid bpchar,
  bjps_dwbj bpchar,
  bjps_ncjj bpchar,
  bjps_psdh bpchar,
  bjps_pssm bpchar,
  bjps_sqrgh bpchar,
  bjps_sqrq timestamp,
  bjps_sqrryid bpchar,
  bjps_sqrrymc bpchar,
  bjps_wfawaiter bpchar,
  bjps_wfhandler bpchar,
  bjps_wfid bpchar,
  bjps_wfinst numeric,
  bjps_whr bpchar,
  bjps_whrid bpchar,
  bjps_whsj timestamp,
  bjps_wpid bpchar,
  bjps_xmid bpchar
);

create table bm (
  bm_bmid bpchar,
  bm_mc bpchar
);

create table bzgycs (
  bzgycs_gycsid bpchar,
  bzgycs_gycsmc bpchar
);

create table chjjjgb (
  chjjjgb_jgbbh bpchar,
  chjjjgb_jgblx bpchar,
  chjjjgb_jgbqh bpchar,
  chjjjgb_jsrq timestamp,
  chjjjgb_ksrq timestamp
);

create table chjjjgbmx (
  chjjjgbmx_jgbbh bpchar,
  chjjjgbmx_jgblx bpchar,
  chjjjgbmx_jgbqh bpchar,
  chjjjgbmx_jjpc bpchar,
  chjjjgbmx_wlid bpchar,
  chjjjgbmx_wljg numeric
);

create table clylzdfp (
  clylzdfp_bjdid bpchar
);

create table gc (
  gc_gcid bpchar,
  gc_gcmc bpchar,
  gc_tybz bpchar
);

create table gs (
  gs_gsmc bpchar,
  gs_sydwid bpchar
);

create table gys (
  gys_gysid bpchar,
  gys_mc bpchar
);

create table ht (
  ht_htbg bpchar,
  ht_htbh bpchar,
  ht_mc bpchar
);

create table htgd (
  htgd_htbh bpchar,
  htgd_mc bpchar
);

create table jxsxx (
  jxsxx_gh bpchar,
  jxsxx_khid bpchar,
  jxsxx_tybz bpchar,
  jxsxx_xsqyid bpchar
);

create table kh (
  kh_khid bpchar,
  kh_lxr bpchar,
  kh_mc bpchar,
  kh_tel bpchar,
  kh_txy bpchar,
  kh_tybz bpchar,
  kh_ywmc bpchar
);

create table khlxr (
  khlxr_bb bpchar,
  khlxr_crmkhid bpchar,
  khlxr_cw bpchar,
  khlxr_lxrid bpchar,
  khlxr_xm bpchar,
  khlxr_yddh bpchar,
  khlxr_yzf bpchar
);

create table khwl (
  khwl_khid bpchar,
  khwl_khwlid bpchar,
  khwl_wlid bpchar
);

create table khxx (
  khxx_crmkhid bpchar,
  khxx_fzr bpchar,
  khxx_fzrgh bpchar,
  khxx_fzrid bpchar,
  khxx_mc bpchar,
  khxx_ykhid bpchar
);

create table rsryjbxx (
  rsryjbxx_gh bpchar,
  rsryjbxx_mobile bpchar,
  rsryjbxx_pybm bpchar,
  rsryjbxx_ryid bpchar,
  rsryjbxx_rymc bpchar,
  rsryjbxx_sydwid bpchar,
  rsryjbxx_tybz bpchar,
  rsryjbxx_user bpchar
);

create table sfpj (
  sfpj_pjlx bpchar,
  sfpj_pjmc bpchar,
  sfpj_tybz bpchar
);

create table v_bjdxh (
  v_bjdxh_bjdid bpchar,
  v_bjdxh_bjdxh numeric,
  v_bjdxh_id integer,
  v_bjdxh_timestamp timestamp
);

create table v_gykh (
  v_gykh_gykh bpchar,
  v_gykh_id integer
);

create table v_xlwbbjdmx (
  v_xlwbbjdmx_drhh integer,
  v_xlwbbjdmx_id integer,
  v_xlwbbjdmx_timestamp timestamp,
  v_xlwbbjdmx_whr bpchar,
  v_xlwbbjdmx_whrid bpchar,
  v_xlwbbjdmx_whsj timestamp
);

create table v_xlxsbjdclhq (
  v_xlxsbjdclhq_bjclid bpchar,
  v_xlxsbjdclhq_bjdid bpchar,
  v_xlxsbjdclhq_hsjg numeric,
  v_xlxsbjdclhq_hsjg1 numeric,
  v_xlxsbjdclhq_hsjgf numeric,
  v_xlxsbjdclhq_id integer,
  v_xlxsbjdclhq_jgbl1 numeric,
  v_xlxsbjdclhq_jgybjclid1 bpchar,
  v_xlxsbjdclhq_timestamp timestamp,
  v_xlxsbjdclhq_tzrygh bpchar,
  v_xlxsbjdclhq_tzryid bpchar,
  v_xlxsbjdclhq_tzrymc bpchar,
  v_xlxsbjdclhq_whr bpchar,
  v_xlxsbjdclhq_whrid bpchar,
  v_xlxsbjdclhq_whsj timestamp,
  v_xlxsbjdclhq_wsjg numeric,
  v_xlxsbjdclhq_wsjg1 numeric,
  v_xlxsbjdclhq_wsjgf numeric
);

create table v_xlxsbjdwlhq (
  v_xlxsbjdwlhq_bjdid bpchar,
  v_xlxsbjdwlhq_hsjg numeric,
  v_xlxsbjdwlhq_hsjg1 numeric,
  v_xlxsbjdwlhq_hsjgf numeric,
  v_xlxsbjdwlhq_id integer,
  v_xlxsbjdwlhq_jgbl1 numeric,
  v_xlxsbjdwlhq_jgybjclid1 bpchar,
  v_xlxsbjdwlhq_timestamp timestamp,
  v_xlxsbjdwlhq_tzrygh bpchar,
  v_xlxsbjdwlhq_tzryid bpchar,
  v_xlxsbjdwlhq_tzrymc bpchar,
  v_xlxsbjdwlhq_whr bpchar,
  v_xlxsbjdwlhq_whrid bpchar,
  v_xlxsbjdwlhq_whsj timestamp,
  v_xlxsbjdwlhq_wlid bpchar,
  v_xlxsbjdwlhq_wsjg numeric,
  v_xlxsbjdwlhq_wsjg1 numeric,
  v_xlxsbjdwlhq_wsjgf numeric
);

create table v_xlxsbjtj (
  v_xlxsbjtj_id integer,
  v_xlxsbjtj_jgbid bpchar,
  v_xlxsbjtj_timestamp timestamp,
  v_xlxsbjtj_whr bpchar,
  v_xlxsbjtj_whrid bpchar,
  v_xlxsbjtj_whsj timestamp,
  v_xlxsbjtj_xh integer,
  v_xlxsbjtj_yzz numeric
);

create table v_xlxsclqdwlhq (
  v_xlxsclqdwlhq_drhh integer,
  v_xlxsclqdwlhq_hsbz bpchar,
  v_xlxsclqdwlhq_id integer,
  v_xlxsclqdwlhq_jg01 numeric,
  v_xlxsclqdwlhq_jg02 numeric,
  v_xlxsclqdwlhq_jg03 numeric,
  v_xlxsclqdwlhq_jg04 numeric,
  v_xlxsclqdwlhq_jg05 numeric,
  v_xlxsclqdwlhq_jg06 numeric,
  v_xlxsclqdwlhq_jg07 numeric,
  v_xlxsclqdwlhq_jg08 numeric,
  v_xlxsclqdwlhq_jg09 numeric,
  v_xlxsclqdwlhq_jg10 numeric,
  v_xlxsclqdwlhq_jg11 numeric,
  v_xlxsclqdwlhq_jg12 numeric,
  v_xlxsclqdwlhq_jg13 numeric,
  v_xlxsclqdwlhq_jg14 numeric,
  v_xlxsclqdwlhq_jg15 numeric,
  v_xlxsclqdwlhq_jg16 numeric,
  v_xlxsclqdwlhq_jg17 numeric,
  v_xlxsclqdwlhq_jg18 numeric,
  v_xlxsclqdwlhq_jg19 numeric,
  v_xlxsclqdwlhq_jg20 numeric,
  v_xlxsclqdwlhq_jg21 numeric,
  v_xlxsclqdwlhq_jg22 numeric,
  v_xlxsclqdwlhq_jg23 numeric,
  v_xlxsclqdwlhq_jg24 numeric,
  v_xlxsclqdwlhq_jg25 numeric,
  v_xlxsclqdwlhq_jg26 numeric,
  v_xlxsclqdwlhq_jg27 numeric,
  v_xlxsclqdwlhq_jg28 numeric,
  v_xlxsclqdwlhq_jg29 numeric,
  v_xlxsclqdwlhq_jg30 numeric,
  v_xlxsclqdwlhq_jg31 numeric,
  v_xlxsclqdwlhq_jg32 numeric,
  v_xlxsclqdwlhq_jg33 numeric,
  v_xlxsclqdwlhq_jg34 numeric,
  v_xlxsclqdwlhq_jg35 numeric,
  v_xlxsclqdwlhq_jg36 numeric,
  v_xlxsclqdwlhq_jg37 numeric,
  v_xlxsclqdwlhq_jg38 numeric,
  v_xlxsclqdwlhq_jg39 numeric,
  v_xlxsclqdwlhq_jg40 numeric,
  v_xlxsclqdwlhq_jg41 numeric,
  v_xlxsclqdwlhq_jg42 numeric,
  v_xlxsclqdwlhq_jg43 numeric,
  v_xlxsclqdwlhq_jg44 numeric,
  v_xlxsclqdwlhq_jg45 numeric,
  v_xlxsclqdwlhq_jg46 numeric,
  v_xlxsclqdwlhq_jg47 numeric,
  v_xlxsclqdwlhq_jg48 numeric,
  v_xlxsclqdwlhq_jg49 numeric,
  v_xlxsclqdwlhq_jg50 numeric,
  v_xlxsclqdwlhq_jg51 numeric,
  v_xlxsclqdwlhq_jg52 numeric,
  v_xlxsclqdwlhq_jg53 numeric,
  v_xlxsclqdwlhq_jg54 numeric,
  v_xlxsclqdwlhq_jg55 numeric,
  v_xlxsclqdwlhq_jg56 numeric,
  v_xlxsclqdwlhq_jg57 numeric,
  v_xlxsclqdwlhq_jg58 numeric,
  v_xlxsclqdwlhq_jg59 numeric,
  v_xlxsclqdwlhq_jg60 numeric,
  v_xlxsclqdwlhq_jg61 numeric,
  v_xlxsclqdwlhq_jg62 numeric,
  v_xlxsclqdwlhq_jg63 numeric,
  v_xlxsclqdwlhq_jg64 numeric,
  v_xlxsclqdwlhq_jg65 numeric,
  v_xlxsclqdwlhq_jg66 numeric,
  v_xlxsclqdwlhq_jg67 numeric,
  v_xlxsclqdwlhq_jg68 numeric,
  v_xlxsclqdwlhq_jg69 numeric,
  v_xlxsclqdwlhq_jg70 numeric,
  v_xlxsclqdwlhq_jg71 numeric,
  v_xlxsclqdwlhq_jg72 numeric,
  v_xlxsclqdwlhq_jg73 numeric,
  v_xlxsclqdwlhq_jg74 numeric,
  v_xlxsclqdwlhq_jg75 numeric,
  v_xlxsclqdwlhq_jg76 numeric,
  v_xlxsclqdwlhq_jg77 numeric,
  v_xlxsclqdwlhq_jg78 numeric,
  v_xlxsclqdwlhq_jg79 numeric,
  v_xlxsclqdwlhq_jg80 numeric,
  v_xlxsclqdwlhq_jgczbbbid bpchar,
  v_xlxsclqdwlhq_jgczbid bpchar,
  v_xlxsclqdwlhq_jgczbxh integer,
  v_xlxsclqdwlhq_timestamp timestamp
);

create table v_xsbjjsjgb (
  v_xsbjjsjgb_bjdhqclcb numeric,
  v_xsbjjsjgb_bjdid bpchar,
  v_xsbjjsjgb_bjdxh numeric,
  v_xsbjjsjgb_clcb numeric,
  v_xsbjjsjgb_clcbc numeric,
  v_xsbjjsjgb_clcbysjdz numeric,
  v_xsbjjsjgb_clqdjldw bpchar,
  v_xsbjjsjgb_clzl numeric,
  v_xsbjjsjgb_dydjid bpchar,
  v_xsbjjsjgb_id integer,
  v_xsbjjsjgb_jgbbj numeric,
  v_xsbjjsjgb_jgbjj numeric,
  v_xsbjjsjgb_jgbjldw bpchar,
  v_xsbjjsjgb_jgbmxcpbz bpchar,
  v_xsbjjsjgb_jgbysjdz numeric,
  v_xsbjjsjgb_jgfbz bpchar,
  v_xsbjjsjgb_ljjdz numeric,
  v_xsbjjsjgb_qddydjid bpchar,
  v_xsbjjsjgb_qdxlbzid bpchar,
  v_xsbjjsjgb_qdxlggid bpchar,
  v_xsbjjsjgb_qdxlxhid bpchar,
  v_xsbjjsjgb_syjgbid bpchar,
  v_xsbjjsjgb_syjgbxh numeric,
  v_xsbjjsjgb_timestamp timestamp,
  v_xsbjjsjgb_wgcpbz bpchar,
  v_xsbjjsjgb_xlbzid bpchar,
  v_xsbjjsjgb_xlggid bpchar,
  v_xsbjjsjgb_xlxhid bpchar,
  v_xsbjjsjgb_xlxsclqd bpchar
);

create table wl (
  wl_cl bpchar,
  wl_gg bpchar,
  wl_mc bpchar,
  wl_tybz bpchar,
  wl_tz bpchar,
  wl_wlid bpchar
);

create table wxhygl (
  wxhygl_bdsjhm bpchar,
  wxhygl_hyxm bpchar,
  wxhygl_ssqy bpchar,
  wxhygl_tybz bpchar,
  wxhygl_wxhybh bpchar
);

create table wxxlcjd (
  wxxlcjd_bz bpchar,
  wxxlcjd_cjbh bpchar,
  wxxlcjd_cjzje numeric,
  wxxlcjd_gh bpchar,
  wxxlcjd_hsbz bpchar,
  wxxlcjd_jgbid bpchar,
  wxxlcjd_khmc bpchar,
  wxxlcjd_whr bpchar,
  wxxlcjd_whrid bpchar,
  wxxlcjd_whsj timestamp,
  wxxlcjd_wxcjsj timestamp,
  wxxlcjd_wxhybh bpchar,
  wxxlcjd_xmmc bpchar,
  wxxlcjd_ydrbjd bpchar,
  wxxlcjd_zt bpchar
);

create table wxxlcjdmx (
  wxxlcjdmx_cjbh bpchar,
  wxxlcjdmx_cjsl numeric,
  wxxlcjdmx_dydjid bpchar,
  wxxlcjdmx_jldw bpchar,
  wxxlcjdmx_xh integer,
  wxxlcjdmx_xlbzid bpchar,
  wxxlcjdmx_xlggid bpchar,
  wxxlcjdmx_xlxhid bpchar
);

create table xlbjsq (
  xlbjsq_actname bpchar,
  xlbjsq_sqdh bpchar,
  xlbjsq_wfawaiter bpchar,
  xlbjsq_wfhandler bpchar,
  xlbjsq_wfid bpchar,
  xlbjsq_wfinst numeric,
  xlbjsq_wpid bpchar
);

create table xlbmysmx (
  xlbmysmx_dhmc bpchar,
  xlbmysmx_ysbm bpchar,
  xlbmysmx_ysid bpchar
);

create table xlbz (
  xlbz_dzsc bpchar,
  xlbz_px integer,
  xlbz_xlbzid bpchar,
  xlbz_xlbzlxmc bpchar,
  xlbz_xlbzms bpchar
);

create table xlbzgykhdzb (
  xlbzgykhdzb_gykh bpchar,
  xlbzgykhdzb_xlbzid bpchar
);

create table xlcpyt (
  xlcpyt_cpyt bpchar,
  xlcpyt_cpytmc bpchar,
  xlcpyt_xssx integer
);

create table xldtjmzhb (
  xldtjmzhb_dtjm1 numeric,
  xldtjmzhb_dtjmzhid bpchar
);

create table xldydjb (
  xldydjb_dydjfl bpchar,
  xldydjb_dydjid bpchar,
  xldydjb_dyjldw bpchar,
  xldydjb_tybz bpchar,
  xldydjb_xh integer,
  xldydjb_xxlxdy numeric,
  xldydjb_xxxxdy numeric
);

create table xlggb (
  xlggb_dtjmzhid bpchar,
  xlggb_ggzxs numeric,
  xlggb_tybz bpchar,
  xlggb_xh integer,
  xlggb_xlggdw bpchar,
  xlggb_xlggid bpchar,
  xlggb_xlggjdgz bpchar,
  xlggb_xxjgid bpchar
);

create table xlgyfl (
  xlgyfl_gclist bpchar,
  xlgyfl_gyflbm bpchar,
  xlgyfl_xtgyflbm bpchar
);

create table xlgykmxxx (
  xlgykmxxx_csz bpchar,
  xlgykmxxx_gycsid bpchar,
  xlgykmxxx_gykh bpchar
);

create table xljgczblm (
  xljgczblm_bjclid bpchar,
  xljgczblm_bjrclcb bpchar,
  xljgczblm_clqdl bpchar,
  xljgczblm_czblmbh bpchar,
  xljgczblm_czblmmc bpchar,
  xljgczblm_hlmlx bpchar,
  xljgczblm_jgczbbbid bpchar,
  xljgczblm_jgczbid bpchar,
  xljgczblm_xlclzlid bpchar
);

create table xljgczbml (
  xljgczbml_cpmlid bpchar,
  xljgczbml_czblx bpchar,
  xljgczbml_gyflbm bpchar,
  xljgczbml_jgczbbbid bpchar,
  xljgczbml_jgczbid bpchar,
  xljgczbml_jgczbmc bpchar,
  xljgczbml_psclylzt bpchar
);

create table xljxmx (
  xljxmx_xljxdh bpchar,
  xljxmx_xljxdj bpchar
);

create table xlwbbjdanxx (
  xlwbbjdanxx_anlx bpchar,
  xlwbbjdanxx_anxx bpchar,
  xlwbbjdanxx_xssx integer
);

create table xlwbbjddydzb (
  xlwbbjddydzb_dydjid bpchar,
  xlwbbjddydzb_wbdydjid bpchar
);

create table xlwbbjdlm (
  xlwbbjdlm_bjdid bpchar,
  xlwbbjdlm_lmbh bpchar,
  xlwbbjdlm_lmmc bpchar,
  xlwbbjdlm_wbbjdid bpchar,
  xlwbbjdlm_whr bpchar,
  xlwbbjdlm_whrid bpchar,
  xlwbbjdlm_whsj timestamp,
  xlwbbjdlm_zdlmlx bpchar
);

create table xlwbbjdml (
  xlwbbjdml_bjdid bpchar,
  xlwbbjdml_drsj timestamp,
  xlwbbjdml_excel bpchar,
  xlwbbjdml_fs numeric,
  xlwbbjdml_fsxh numeric,
  xlwbbjdml_htbh bpchar,
  xlwbbjdml_lmhhs numeric,
  xlwbbjdml_lmhhz numeric,
  xlwbbjdml_mlfzh integer,
  xlwbbjdml_nrhhs numeric,
  xlwbbjdml_nrhhz numeric,
  xlwbbjdml_picname bpchar,
  xlwbbjdml_sheet bpchar,
  xlwbbjdml_sjly bpchar,
  xlwbbjdml_wbbjdid bpchar not null,
  xlwbbjdml_wbbjdmc bpchar,
  xlwbbjdml_whr bpchar,
  xlwbbjdml_whrid bpchar,
  xlwbbjdml_whsj timestamp,
  xlwbbjdml_ycl bpchar,
  primary key (xlwbbjdml_wbbjdid)
);

create table xlwbbjdmx (
  xlwbbjdmx_bjcp bpchar,
  xlwbbjdmx_bjcpdydjid bpchar,
  xlwbbjdmx_bjdid bpchar,
  xlwbbjdmx_bjjexj numeric,
  xlwbbjdmx_bjsl numeric,
  xlwbbjdmx_bz bpchar,
  xlwbbjdmx_cpbj numeric,
  xlwbbjdmx_cpbjxj numeric,
  xlwbbjdmx_cpmlmc bpchar,
  xlwbbjdmx_drhh integer,
  xlwbbjdmx_dydjid bpchar,
  xlwbbjdmx_fbh bpchar,
  xlwbbjdmx_gwwlbm bpchar,
  xlwbbjdmx_jldw bpchar,
  xlwbbjdmx_jmbgs bpchar,
  xlwbbjdmx_khwlid bpchar,
  xlwbbjdmx_lmz bpchar,
  xlwbbjdmx_lsjgbbj bpchar,
  xlwbbjdmx_pwqdid bpchar,
  xlwbbjdmx_pwqdms bpchar,
  xlwbbjdmx_pwqdwlmc bpchar,
  xlwbbjdmx_wbbjdid bpchar,
  xlwbbjdmx_wgcpbz bpchar,
  xlwbbjdmx_whr bpchar,
  xlwbbjdmx_whrid bpchar,
  xlwbbjdmx_whsj timestamp,
  xlwbbjdmx_wlid bpchar,
  xlwbbjdmx_xdbz bpchar,
  xlwbbjdmx_xlbzid bpchar,
  xlwbbjdmx_xlggid bpchar,
  xlwbbjdmx_xlxhid bpchar,
  xlwbbjdmx_xlysid bpchar,
  xlwbbjdmx_yscp bpchar,
  xlwbbjdmx_yxjg numeric,
  xlwbbjdmx_yz bpchar,
  xlwbbjdmx_zhcpmlmc bpchar
);

create table xlwbbjdmxyzz (
  xlwbbjdmxyzz_bjdid bpchar,
  xlwbbjdmxyzz_drhh integer,
  xlwbbjdmxyzz_wbbjdid bpchar,
  xlwbbjdmxyzz_yzz01 numeric,
  xlwbbjdmxyzz_yzz02 numeric,
  xlwbbjdmxyzz_yzz03 numeric,
  xlwbbjdmxyzz_yzz04 numeric,
  xlwbbjdmxyzz_yzz05 numeric,
  xlwbbjdmxyzz_yzz06 numeric,
  xlwbbjdmxyzz_yzz07 numeric,
  xlwbbjdmxyzz_yzz08 numeric,
  xlwbbjdmxyzz_yzz09 numeric,
  xlwbbjdmxyzz_yzz10 numeric,
  xlwbbjdmxyzz_yzz11 numeric,
  xlwbbjdmxyzz_yzz12 numeric,
  xlwbbjdmxyzz_yzz13 numeric,
  xlwbbjdmxyzz_yzz14 numeric,
  xlwbbjdmxyzz_yzz15 numeric,
  xlwbbjdmxyzz_yzz16 numeric,
  xlwbbjdmxyzz_yzz17 numeric,
  xlwbbjdmxyzz_yzz18 numeric,
  xlwbbjdmxyzz_yzz19 numeric,
  xlwbbjdmxyzz_yzz20 numeric
);

create table xlwbbjdnr (
  xlwbbjdnr_bjdid bpchar,
  xlwbbjdnr_drhh integer,
  xlwbbjdnr_lmnr01 bpchar,
  xlwbbjdnr_lmnr02 bpchar,
  xlwbbjdnr_lmnr03 bpchar,
  xlwbbjdnr_lmnr04 bpchar,
  xlwbbjdnr_lmnr05 bpchar,
  xlwbbjdnr_lmnr06 bpchar,
  xlwbbjdnr_lmnr07 bpchar,
  xlwbbjdnr_lmnr08 bpchar,
  xlwbbjdnr_lmnr09 bpchar,
  xlwbbjdnr_lmnr10 bpchar,
  xlwbbjdnr_lmnr11 bpchar,
  xlwbbjdnr_lmnr12 bpchar,
  xlwbbjdnr_lmnr13 bpchar,
  xlwbbjdnr_lmnr14 bpchar,
  xlwbbjdnr_lmnr15 bpchar,
  xlwbbjdnr_lmnr16 bpchar,
  xlwbbjdnr_lmnr17 bpchar,
  xlwbbjdnr_lmnr18 bpchar,
  xlwbbjdnr_lmnr19 bpchar,
  xlwbbjdnr_lmnr20 bpchar,
  xlwbbjdnr_lmnr21 bpchar,
  xlwbbjdnr_lmnr22 bpchar,
  xlwbbjdnr_lmnr23 bpchar,
  xlwbbjdnr_lmnr24 bpchar,
  xlwbbjdnr_lmnr25 bpchar,
  xlwbbjdnr_wbbjdid bpchar
);

create table xlwbbjdxhdzb (
  xlwbbjdxhdzb_wbxlxhid bpchar,
  xlwbbjdxhdzb_xlxhid bpchar
);

create table xlwbbjdxhggdzb (
  xlwbbjdxhggdzb_dydjid bpchar,
  xlwbbjdxhggdzb_wbdydjid bpchar,
  xlwbbjdxhggdzb_wbxlggid bpchar,
  xlwbbjdxhggdzb_wbxlxhid bpchar,
  xlwbbjdxhggdzb_xlggid bpchar,
  xlwbbjdxhggdzb_xlxhid bpchar
);

create table xlwgcp (
  xlwgcp_dydjid bpchar,
  xlwgcp_xlbzid bpchar,
  xlwgcp_xlggid bpchar,
  xlwgcp_xlxhid bpchar
);

create table xlxhb (
  xlxhb_cpyt bpchar,
  xlxhb_dtclid bpchar,
  xlxhb_fpclid bpchar,
  xlxhb_kzclid bpchar,
  xlxhb_nhtx bpchar,
  xlxhb_pbclid bpchar,
  xlxhb_rdt bpchar,
  xlxhb_tybz bpchar,
  xlxhb_whclid bpchar,
  xlxhb_xlggjdgz bpchar,
  xlxhb_xljbxhid bpchar,
  xlxhb_xltxid bpchar,
  xlxhb_xlxhbh bpchar,
  xlxhb_xlxhid bpchar
);

create table xlxhdydj (
  xlxhdydj_dydjid bpchar,
  xlxhdydj_xlxhid bpchar
);

create table xlxhgggxb (
  xlxhgggxb_bzgxid bpchar,
  xlxhgggxb_drhh integer,
  xlxhgggxb_jgczbbbid bpchar,
  xlxhgggxb_jgczbid bpchar,
  xlxhgggxb_jgczbxh integer
);

create table xlxhjgczbnr (
  xlxhjgczbnr_bzfs bpchar,
  xlxhjgczbnr_dc bpchar,
  xlxhjgczbnr_drhh integer,
  xlxhjgczbnr_jgczbbbid bpchar,
  xlxhjgczbnr_jgczbid bpchar,
  xlxhjgczbnr_jgczbxh integer
);

create table xlxhthgz (
  xlxhthgz_thh bpchar,
  xlxhthgz_thq bpchar,
  xlxhthgz_xh integer
);

create table xlxlb (
  xlxlb_dydjid bpchar,
  xlxlb_tybz bpchar,
  xlxlb_wj numeric,
  xlxlb_wlid bpchar,
  xlxlb_xlbzid bpchar,
  xlxlb_xlggid bpchar,
  xlxlb_xlxhid bpchar,
  xlxlb_xlysid bpchar
);

create table xlxsbjaiwd (
  xlxsbjaiwd_bjdid bpchar
);

create table xlxsbjaiwdjxrw (
  xlxsbjaiwdjxrw_bjdid bpchar
);

create table xlxsbjbztxs (
  xlxsbjbztxs_txs bpchar,
  xlxsbjbztxs_xlbzid bpchar
);

create table xlxsbjcl (
  xlxsbjcl_bjclid bpchar,
  xlxsbjcl_bjclmc bpchar,
  xlxsbjcl_bjhq bpchar,
  xlxsbjcl_jgybjclid bpchar,
  xlxsbjcl_jlz bpchar,
  xlxsbjcl_jtz bpchar,
  xlxsbjcl_tybz bpchar,
  xlxsbjcl_zzsl numeric
);

create table xlxsbjclwl (
  xlxsbjclwl_bjclid bpchar,
  xlxsbjclwl_jgywlid bpchar,
  xlxsbjclwl_wlid bpchar
);

create table xlxsbjcpjldw (
  xlxsbjcpjldw_jldw bpchar,
  xlxsbjcpjldw_xljbxhid bpchar
);

create table xlxsbjcpmrbzdy (
  xlxsbjcpmrbzdy_dydjid bpchar,
  xlxsbjcpmrbzdy_xlbzid bpchar,
  xlxsbjcpmrbzdy_xlggid bpchar,
  xlxsbjcpmrbzdy_xlxhid bpchar
);

create table xlxsbjcpys (
  xlxsbjcpys_cpyt bpchar,
  xlxsbjcpys_dydjid bpchar,
  xlxsbjcpys_xljbxhid bpchar,
  xlxsbjcpys_xlysid bpchar,
  xlxsbjcpys_xxjgid bpchar
);

create table xlxsbjd (
  xlxsbjd_actname bpchar,
  xlxsbjd_bjdid bpchar not null,
  xlxsbjd_bjflid bpchar,
  xlxsbjd_bjjsjd bpchar,
  xlxsbjd_bjrq timestamp,
  xlxsbjd_bjsm bpchar,
  xlxsbjd_bjsqdh bpchar,
  xlxsbjd_bxsm bpchar,
  xlxsbjd_bz bpchar,
  xlxsbjd_clcbjcl numeric,
  xlxsbjd_clhqjgbid bpchar,
  xlxsbjd_cz bpchar,
  xlxsbjd_czjsxy bpchar,
  xlxsbjd_docgrpid integer default 0,
  xlxsbjd_fjs numeric default 0,
  xlxsbjd_fkqxnr bpchar,
  xlxsbjd_fkrq timestamp,
  xlxsbjd_fksm bpchar,
  xlxsbjd_fzbz bpchar default 'N',
  xlxsbjd_gysid bpchar,
  xlxsbjd_jgbbjljjcl numeric,
  xlxsbjd_jgbid bpchar,
  xlxsbjd_jzbjhs bpchar,
  xlxsbjd_kh bpchar,
  xlxsbjd_khdh bpchar,
  xlxsbjd_khdhurl bpchar,
  xlxsbjd_khid bpchar,
  xlxsbjd_khlxr bpchar,
  xlxsbjd_kqzyzdbs bpchar,
  xlxsbjd_lbxsfjxx bpchar,
  xlxsbjd_lj numeric default 0,
  xlxsbjd_lrl numeric default 0,
  xlxsbjd_lxdh bpchar,
  xlxsbjd_pjlx bpchar,
  xlxsbjd_pjzje numeric,
  xlxsbjd_sqr bpchar,
  xlxsbjd_sqrgh bpchar,
  xlxsbjd_sqrid bpchar,
  xlxsbjd_sqrq timestamp,
  xlxsbjd_sydwid bpchar,
  xlxsbjd_tj numeric default 0,
  xlxsbjd_tjbz bpchar,
  xlxsbjd_tljzd bpchar,
  xlxsbjd_txy bpchar,
  xlxsbjd_wfawaiter bpchar,
  xlxsbjd_wfhandler bpchar,
  xlxsbjd_wfid bpchar,
  xlxsbjd_wfinst numeric,
  xlxsbjd_whr bpchar,
  xlxsbjd_whrid bpchar,
  xlxsbjd_whsj timestamp,
  xlxsbjd_wpid bpchar,
  xlxsbjd_xmid bpchar,
  xlxsbjd_xmmc bpchar,
  xlxsbjd_xsbmid bpchar,
  xlxsbjd_xsjlmc bpchar,
  xlxsbjd_xsqyid bpchar,
  xlxsbjd_xxdz bpchar,
  xlxsbjd_xzqhid bpchar,
  xlxsbjd_ybjdids bpchar,
  xlxsbjd_ysfy numeric default 0,
  xlxsbjd_ysjdid bpchar,
  xlxsbjd_ywlx bpchar,
  xlxsbjd_zb bpchar,
  xlxsbjd_zbje numeric,
  xlxsbjd_zbzt bpchar,
  xlxsbjd_zdqrrgh bpchar,
  xlxsbjd_zdqrsj timestamp,
  xlxsbjd_zdxjjcl numeric,
  xlxsbjd_zdzdlx bpchar,
  xlxsbjd_zje numeric default 0,
  xlxsbjd_zt bpchar,
  xlxsbjd_zzl numeric default 0,
  primary key (xlxsbjd_bjdid)
);

create table xlxsbjdbdmx (
  xlxsbjdbdmx_bdbz bpchar,
  xlxsbjdbdmx_bjdid bpchar
);

create table xlxsbjdclcb (
  xlxsbjdclcb_bjcp bpchar,
  xlxsbjdclcb_bjdid bpchar,
  xlxsbjdclcb_bjsl numeric,
  xlxsbjdclcb_bz bpchar,
  xlxsbjdclcb_cldj01 numeric,
  xlxsbjdclcb_cldj02 numeric,
  xlxsbjdclcb_cldj03 numeric,
  xlxsbjdclcb_cldj04 numeric,
  xlxsbjdclcb_cldj05 numeric,
  xlxsbjdclcb_cldj06 numeric,
  xlxsbjdclcb_cldj07 numeric,
  xlxsbjdclcb_cldj08 numeric,
  xlxsbjdclcb_cldj09 numeric,
  xlxsbjdclcb_cldj10 numeric,
  xlxsbjdclcb_cldj11 numeric,
  xlxsbjdclcb_cldj12 numeric,
  xlxsbjdclcb_cldj13 numeric,
  xlxsbjdclcb_cldj14 numeric,
  xlxsbjdclcb_cldj15 numeric,
  xlxsbjdclcb_cldj16 numeric,
  xlxsbjdclcb_cldj17 numeric,
  xlxsbjdclcb_cldj18 numeric,
  xlxsbjdclcb_cldj19 numeric,
  xlxsbjdclcb_cldj20 numeric,
  xlxsbjdclcb_cldj21 numeric,
  xlxsbjdclcb_cldj22 numeric,
  xlxsbjdclcb_cldj23 numeric,
  xlxsbjdclcb_cldj24 numeric,
  xlxsbjdclcb_cldj25 numeric,
  xlxsbjdclcb_cldj26 numeric,
  xlxsbjdclcb_cldj27 numeric,
  xlxsbjdclcb_cldj28 numeric,
  xlxsbjdclcb_cldj29 numeric,
  xlxsbjdclcb_cldj30 numeric,
  xlxsbjdclcb_cldj31 numeric,
  xlxsbjdclcb_cldj32 numeric,
  xlxsbjdclcb_cldj33 numeric,
  xlxsbjdclcb_cldj34 numeric,
  xlxsbjdclcb_cldj35 numeric,
  xlxsbjdclcb_cldj36 numeric,
  xlxsbjdclcb_cldj37 numeric,
  xlxsbjdclcb_cldj38 numeric,
  xlxsbjdclcb_cldj39 numeric,
  xlxsbjdclcb_cldj40 numeric,
  xlxsbjdclcb_cldj41 numeric,
  xlxsbjdclcb_cldj42 numeric,
  xlxsbjdclcb_cldj43 numeric,
  xlxsbjdclcb_cldj44 numeric,
  xlxsbjdclcb_cldj45 numeric,
  xlxsbjdclcb_cldj46 numeric,
  xlxsbjdclcb_cldj47 numeric,
  xlxsbjdclcb_cldj48 numeric,
  xlxsbjdclcb_cldj49 numeric,
  xlxsbjdclcb_cldj50 numeric,
  xlxsbjdclcb_cldj51 numeric,
  xlxsbjdclcb_cldj52 numeric,
  xlxsbjdclcb_cldj53 numeric,
  xlxsbjdclcb_cldj54 numeric,
  xlxsbjdclcb_cldj55 numeric,
  xlxsbjdclcb_cldj56 numeric,
  xlxsbjdclcb_cldj57 numeric,
  xlxsbjdclcb_cldj58 numeric,
  xlxsbjdclcb_cldj59 numeric,
  xlxsbjdclcb_cldj60 numeric,
  xlxsbjdclcb_cldj61 numeric,
  xlxsbjdclcb_cldj62 numeric,
  xlxsbjdclcb_cldj63 numeric,
  xlxsbjdclcb_cldj64 numeric,
  xlxsbjdclcb_cldj65 numeric,
  xlxsbjdclcb_cldj66 numeric,
  xlxsbjdclcb_cldj67 numeric,
  xlxsbjdclcb_cldj68 numeric,
  xlxsbjdclcb_cldj69 numeric,
  xlxsbjdclcb_cldj70 numeric,
  xlxsbjdclcb_cldj71 numeric,
  xlxsbjdclcb_cldj72 numeric,
  xlxsbjdclcb_cldj73 numeric,
  xlxsbjdclcb_cldj74 numeric,
  xlxsbjdclcb_cldj75 numeric,
  xlxsbjdclcb_cldj76 numeric,
  xlxsbjdclcb_cldj77 numeric,
  xlxsbjdclcb_cldj78 numeric,
  xlxsbjdclcb_cldj79 numeric,
  xlxsbjdclcb_cldj80 numeric,
  xlxsbjdclcb_clid01 bpchar,
  xlxsbjdclcb_clid02 bpchar,
  xlxsbjdclcb_clid03 bpchar,
  xlxsbjdclcb_clid04 bpchar,
  xlxsbjdclcb_clid05 bpchar,
  xlxsbjdclcb_clid06 bpchar,
  xlxsbjdclcb_clid07 bpchar,
  xlxsbjdclcb_clid08 bpchar,
  xlxsbjdclcb_clid09 bpchar,
  xlxsbjdclcb_clid10 bpchar,
  xlxsbjdclcb_clid11 bpchar,
  xlxsbjdclcb_clid12 bpchar,
  xlxsbjdclcb_clid13 bpchar,
  xlxsbjdclcb_clid14 bpchar,
  xlxsbjdclcb_clid15 bpchar,
  xlxsbjdclcb_clid16 bpchar,
  xlxsbjdclcb_clid17 bpchar,
  xlxsbjdclcb_clid18 bpchar,
  xlxsbjdclcb_clid19 bpchar,
  xlxsbjdclcb_clid20 bpchar,
  xlxsbjdclcb_clid21 bpchar,
  xlxsbjdclcb_clid22 bpchar,
  xlxsbjdclcb_clid23 bpchar,
  xlxsbjdclcb_clid24 bpchar,
  xlxsbjdclcb_clid25 bpchar,
  xlxsbjdclcb_clid26 bpchar,
  xlxsbjdclcb_clid27 bpchar,
  xlxsbjdclcb_clid28 bpchar,
  xlxsbjdclcb_clid29 bpchar,
  xlxsbjdclcb_clid30 bpchar,
  xlxsbjdclcb_clid31 bpchar,
  xlxsbjdclcb_clid32 bpchar,
  xlxsbjdclcb_clid33 bpchar,
  xlxsbjdclcb_clid34 bpchar,
  xlxsbjdclcb_clid35 bpchar,
  xlxsbjdclcb_clid36 bpchar,
  xlxsbjdclcb_clid37 bpchar,
  xlxsbjdclcb_clid38 bpchar,
  xlxsbjdclcb_clid39 bpchar,
  xlxsbjdclcb_clid40 bpchar,
  xlxsbjdclcb_clid41 bpchar,
  xlxsbjdclcb_clid42 bpchar,
  xlxsbjdclcb_clid43 bpchar,
  xlxsbjdclcb_clid44 bpchar,
  xlxsbjdclcb_clid45 bpchar,
  xlxsbjdclcb_clid46 bpchar,
  xlxsbjdclcb_clid47 bpchar,
  xlxsbjdclcb_clid48 bpchar,
  xlxsbjdclcb_clid49 bpchar,
  xlxsbjdclcb_clid50 bpchar,
  xlxsbjdclcb_clid51 bpchar,
  xlxsbjdclcb_clid52 bpchar,
  xlxsbjdclcb_clid53 bpchar,
  xlxsbjdclcb_clid54 bpchar,
  xlxsbjdclcb_clid55 bpchar,
  xlxsbjdclcb_clid56 bpchar,
  xlxsbjdclcb_clid57 bpchar,
  xlxsbjdclcb_clid58 bpchar,
  xlxsbjdclcb_clid59 bpchar,
  xlxsbjdclcb_clid60 bpchar,
  xlxsbjdclcb_clid61 bpchar,
  xlxsbjdclcb_clid62 bpchar,
  xlxsbjdclcb_clid63 bpchar,
  xlxsbjdclcb_clid64 bpchar,
  xlxsbjdclcb_clid65 bpchar,
  xlxsbjdclcb_clid66 bpchar,
  xlxsbjdclcb_clid67 bpchar,
  xlxsbjdclcb_clid68 bpchar,
  xlxsbjdclcb_clid69 bpchar,
  xlxsbjdclcb_clid70 bpchar,
  xlxsbjdclcb_clid71 bpchar,
  xlxsbjdclcb_clid72 bpchar,
  xlxsbjdclcb_clid73 bpchar,
  xlxsbjdclcb_clid74 bpchar,
  xlxsbjdclcb_clid75 bpchar,
  xlxsbjdclcb_clid76 bpchar,
  xlxsbjdclcb_clid77 bpchar,
  xlxsbjdclcb_clid78 bpchar,
  xlxsbjdclcb_clid79 bpchar,
  xlxsbjdclcb_clid80 bpchar,
  xlxsbjdclcb_clsl01 numeric,
  xlxsbjdclcb_clsl02 numeric,
  xlxsbjdclcb_clsl03 numeric,
  xlxsbjdclcb_clsl04 numeric,
  xlxsbjdclcb_clsl05 numeric,
  xlxsbjdclcb_clsl06 numeric,
  xlxsbjdclcb_clsl07 numeric,
  xlxsbjdclcb_clsl08 numeric,
  xlxsbjdclcb_clsl09 numeric,
  xlxsbjdclcb_clsl10 numeric,
  xlxsbjdclcb_clsl11 numeric,
  xlxsbjdclcb_clsl12 numeric,
  xlxsbjdclcb_clsl13 numeric,
  xlxsbjdclcb_clsl14 numeric,
  xlxsbjdclcb_clsl15 numeric,
  xlxsbjdclcb_clsl16 numeric,
  xlxsbjdclcb_clsl17 numeric,
  xlxsbjdclcb_clsl18 numeric,
  xlxsbjdclcb_clsl19 numeric,
  xlxsbjdclcb_clsl20 numeric,
  xlxsbjdclcb_clsl21 numeric,
  xlxsbjdclcb_clsl22 numeric,
  xlxsbjdclcb_clsl23 numeric,
  xlxsbjdclcb_clsl24 numeric,
  xlxsbjdclcb_clsl25 numeric,
  xlxsbjdclcb_clsl26 numeric,
  xlxsbjdclcb_clsl27 numeric,
  xlxsbjdclcb_clsl28 numeric,
  xlxsbjdclcb_clsl29 numeric,
  xlxsbjdclcb_clsl30 numeric,
  xlxsbjdclcb_clsl31 numeric,
  xlxsbjdclcb_clsl32 numeric,
  xlxsbjdclcb_clsl33 numeric,
  xlxsbjdclcb_clsl34 numeric,
  xlxsbjdclcb_clsl35 numeric,
  xlxsbjdclcb_clsl36 numeric,
  xlxsbjdclcb_clsl37 numeric,
  xlxsbjdclcb_clsl38 numeric,
  xlxsbjdclcb_clsl39 numeric,
  xlxsbjdclcb_clsl40 numeric,
  xlxsbjdclcb_clsl41 numeric,
  xlxsbjdclcb_clsl42 numeric,
  xlxsbjdclcb_clsl43 numeric,
  xlxsbjdclcb_clsl44 numeric,
  xlxsbjdclcb_clsl45 numeric,
  xlxsbjdclcb_clsl46 numeric,
  xlxsbjdclcb_clsl47 numeric,
  xlxsbjdclcb_clsl48 numeric,
  xlxsbjdclcb_clsl49 numeric,
  xlxsbjdclcb_clsl50 numeric,
  xlxsbjdclcb_clsl51 numeric,
  xlxsbjdclcb_clsl52 numeric,
  xlxsbjdclcb_clsl53 numeric,
  xlxsbjdclcb_clsl54 numeric,
  xlxsbjdclcb_clsl55 numeric,
  xlxsbjdclcb_clsl56 numeric,
  xlxsbjdclcb_clsl57 numeric,
  xlxsbjdclcb_clsl58 numeric,
  xlxsbjdclcb_clsl59 numeric,
  xlxsbjdclcb_clsl60 numeric,
  xlxsbjdclcb_clsl61 numeric,
  xlxsbjdclcb_clsl62 numeric,
  xlxsbjdclcb_clsl63 numeric,
  xlxsbjdclcb_clsl64 numeric,
  xlxsbjdclcb_clsl65 numeric,
  xlxsbjdclcb_clsl66 numeric,
  xlxsbjdclcb_clsl67 numeric,
  xlxsbjdclcb_clsl68 numeric,
  xlxsbjdclcb_clsl69 numeric,
  xlxsbjdclcb_clsl70 numeric,
  xlxsbjdclcb_clsl71 numeric,
  xlxsbjdclcb_clsl72 numeric,
  xlxsbjdclcb_clsl73 numeric,
  xlxsbjdclcb_clsl74 numeric,
  xlxsbjdclcb_clsl75 numeric,
  xlxsbjdclcb_clsl76 numeric,
  xlxsbjdclcb_clsl77 numeric,
  xlxsbjdclcb_clsl78 numeric,
  xlxsbjdclcb_clsl79 numeric,
  xlxsbjdclcb_clsl80 numeric,
  xlxsbjdclcb_dydjid bpchar,
  xlxsbjdclcb_hsjgbbj numeric,
  xlxsbjdclcb_hsjgbjj numeric,
  xlxsbjdclcb_jgbbjgxsj timestamp,
  xlxsbjdclcb_jldw bpchar,
  xlxsbjdclcb_whr bpchar,
  xlxsbjdclcb_whrid bpchar,
  xlxsbjdclcb_whsj timestamp,
  xlxsbjdclcb_wsjgbbj numeric,
  xlxsbjdclcb_wsjgbjj numeric,
  xlxsbjdclcb_xh integer,
  xlxsbjdclcb_xlbzid bpchar,
  xlxsbjdclcb_xlggid bpchar,
  xlxsbjdclcb_xlxhid bpchar,
  xlxsbjdclcb_xlysid bpchar
);

create table xlxsbjdclhq (
  xlxsbjdclhq_bjclid bpchar not null,
  xlxsbjdclhq_bjdid bpchar not null,
  xlxsbjdclhq_hsjg numeric,
  xlxsbjdclhq_hsjg1 numeric,
  xlxsbjdclhq_hsjgf numeric,
  xlxsbjdclhq_jgbl1 numeric,
  xlxsbjdclhq_jgybjclid1 bpchar,
  xlxsbjdclhq_whr bpchar,
  xlxsbjdclhq_whrid bpchar,
  xlxsbjdclhq_whsj timestamp,
  xlxsbjdclhq_wsjg numeric,
  xlxsbjdclhq_wsjg1 numeric,
  xlxsbjdclhq_wsjgf numeric,
  primary key (xlxsbjdclhq_bjdid, xlxsbjdclhq_bjclid)
);

create table xlxsbjdfkmx (
  xlxsbjdfkmx_bjdid bpchar,
  xlxsbjdfkmx_whr bpchar,
  xlxsbjdfkmx_whrid bpchar,
  xlxsbjdfkmx_whsj timestamp,
  xlxsbjdfkmx_wlid bpchar,
  xlxsbjdfkmx_xh integer
);

create table xlxsbjdgyjd (
  xlxsbjdgyjd_bjdid bpchar,
  xlxsbjdgyjd_bjdxh numeric,
  xlxsbjdgyjd_bz bpchar,
  xlxsbjdgyjd_ckdydjid bpchar,
  xlxsbjdgyjd_ckxlbzid bpchar,
  xlxsbjdgyjd_ckxlggid bpchar,
  xlxsbjdgyjd_ckxlxhid bpchar,
  xlxsbjdgyjd_dydjid bpchar,
  xlxsbjdgyjd_jdgs bpchar,
  xlxsbjdgyjd_jdz bpchar,
  xlxsbjdgyjd_whr bpchar,
  xlxsbjdgyjd_whrid bpchar,
  xlxsbjdgyjd_whsj timestamp,
  xlxsbjdgyjd_xlbzid bpchar,
  xlxsbjdgyjd_xlggid bpchar,
  xlxsbjdgyjd_xlxhid bpchar,
  xlxsbjdgyjd_zxgxbz bpchar
);

create table xlxsbjdjcxj4 (
  xlxsbjdjcxj4_bjdid bpchar,
  xlxsbjdjcxj4_zdxjjclxj bpchar,
  xlxsbjdjcxj4_zdxjjexj bpchar
);

create table xlxsbjdjjyz (
  xlxsbjdjjyz_bjdid bpchar,
  xlxsbjdjjyz_xh integer,
  xlxsbjdjjyz_ysjdz numeric,
  xlxsbjdjjyz_yzz01 numeric,
  xlxsbjdjjyz_yzz02 numeric,
  xlxsbjdjjyz_yzz03 numeric,
  xlxsbjdjjyz_yzz04 numeric,
  xlxsbjdjjyz_yzz05 numeric,
  xlxsbjdjjyz_yzz06 numeric,
  xlxsbjdjjyz_yzz07 numeric,
  xlxsbjdjjyz_yzz08 numeric,
  xlxsbjdjjyz_yzz09 numeric,
  xlxsbjdjjyz_yzz10 numeric,
  xlxsbjdjjyz_yzz11 numeric,
  xlxsbjdjjyz_yzz12 numeric,
  xlxsbjdjjyz_yzz13 numeric,
  xlxsbjdjjyz_yzz14 numeric,
  xlxsbjdjjyz_yzz15 numeric,
  xlxsbjdjjyz_yzz16 numeric,
  xlxsbjdjjyz_yzz17 numeric,
  xlxsbjdjjyz_yzz18 numeric,
  xlxsbjdjjyz_yzz19 numeric,
  xlxsbjdjjyz_yzz20 numeric
);

-- The line inserts of BidDetailImportList, XLBJD_PLDR_List and WXXLCJDList leave out columns such as JGFBZ, TZBJJE,
-- JSJG and TZZDXJ, and the recalculation reads them unguarded (JGFBZ<>'Y', BJJE = RoundFix(CPBJ*BJSL,2)+TZBJJE).
create table xlxsbjdmx (
  xlxsbjdmx_bjcp bpchar,
  xlxsbjdmx_bjcpsd bpchar default 'N',
  xlxsbjdmx_bjdhqclcb numeric default 0,
  xlxsbjdmx_bjdhqclcbtz bpchar,
  xlxsbjdmx_bjdid bpchar not null,
  xlxsbjdmx_bjje numeric default 0,
  xlxsbjdmx_bjjexj numeric default 0,
  xlxsbjdmx_bjly bpchar,
  xlxsbjdmx_bjsdbz bpchar default 'N',
  xlxsbjdmx_bjsl numeric default 0,
  xlxsbjdmx_bjtjcz bpchar,
  xlxsbjdmx_bjxjjj numeric default 0,
  xlxsbjdmx_bjxjkd numeric default 0,
  xlxsbjdmx_bz bpchar,
  xlxsbjdmx_cj numeric default 0,
  xlxsbjdmx_cjdid bpchar,
  xlxsbjdmx_clcb numeric default 0,
  xlxsbjdmx_clcbjcl numeric default 0,
  xlxsbjdmx_clcbjclsdbz bpchar default 'N',
  xlxsbjdmx_clzl numeric default 0,
  xlxsbjdmx_cpbj numeric default 0,
  xlxsbjdmx_cpbjxj numeric default 0,
  xlxsbjdmx_cpmlmc bpchar,
  xlxsbjdmx_drhh integer,
  xlxsbjdmx_dydjid bpchar,
  xlxsbjdmx_dzsc bpchar default 'N',
  xlxsbjdmx_fbh bpchar,
  xlxsbjdmx_gykh bpchar,
  xlxsbjdmx_jgbbj numeric default 0,
  xlxsbjdmx_jgbbjgxsj timestamp,
  xlxsbjdmx_jgbbjjce numeric default 0,
  xlxsbjdmx_jgbbjjcl numeric default 0,
  xlxsbjdmx_jgbbjljjcl numeric default 0,
  xlxsbjdmx_jgbbjtz bpchar default 'N',
  xlxsbjdmx_jgbjj numeric default 0,
  xlxsbjdmx_jgfbz bpchar default 'N',
  xlxsbjdmx_jldw bpchar,
  xlxsbjdmx_jmbgs bpchar,
  xlxsbjdmx_jsjg numeric default 0,
  xlxsbjdmx_jsjjcl numeric default 0,
  xlxsbjdmx_jsjje numeric default 0,
  xlxsbjdmx_jsycbz bpchar,
  xlxsbjdmx_khwlid bpchar,
  xlxsbjdmx_lsjgbbj numeric default 0,
  xlxsbjdmx_lzl numeric,
  xlxsbjdmx_pjje numeric default 0,
  xlxsbjdmx_pwqdid bpchar,
  xlxsbjdmx_pwqdms bpchar,
  xlxsbjdmx_pwqdwlmc bpchar,
  xlxsbjdmx_tzbjje numeric default 0,
  xlxsbjdmx_tzcpbj numeric default 0,
  xlxsbjdmx_tzl numeric,
  xlxsbjdmx_tzqbjje numeric default 0,
  xlxsbjdmx_tzqcpbj numeric default 0,
  xlxsbjdmx_tzqzdxj numeric default 0,
  xlxsbjdmx_tzzdxj numeric default 0,
  xlxsbjdmx_wbbjdid bpchar,
  xlxsbjdmx_wgcpbz bpchar default 'N',
  xlxsbjdmx_whr bpchar,
  xlxsbjdmx_whrid bpchar,
  xlxsbjdmx_whsj timestamp,
  xlxsbjdmx_wlid bpchar,
  xlxsbjdmx_xdxlbzid bpchar,
  xlxsbjdmx_xdxlxhid bpchar,
  xlxsbjdmx_xh integer default 0 not null,
  xlxsbjdmx_xlbzid bpchar,
  xlxsbjdmx_xlggid bpchar,
  xlxsbjdmx_xlxhid bpchar,
  xlxsbjdmx_xlysid bpchar,
  xlxsbjdmx_xssx integer default 0,
  xlxsbjdmx_yscp bpchar,
  xlxsbjdmx_ywlx bpchar,
  xlxsbjdmx_yxjg numeric default 0,
  xlxsbjdmx_yxjjcl numeric default 0,
  xlxsbjdmx_yz bpchar,
  xlxsbjdmx_zb bpchar,
  xlxsbjdmx_zbje numeric default 0,
  xlxsbjdmx_zbsl numeric default 0,
  xlxsbjdmx_zdxj numeric default 0,
  xlxsbjdmx_zdxjbjdid bpchar,
  xlxsbjdmx_zdxjbjdxh numeric default 0,
  xlxsbjdmx_zdxjjcl numeric default 0,
  xlxsbjdmx_zdxjje numeric default 0,
  xlxsbjdmx_zdxjzje numeric,
  xlxsbjdmx_zhcpmlmc bpchar,
  primary key (xlxsbjdmx_bjdid, xlxsbjdmx_xh)
);

create table xlxsbjdmxfd (
  xlxsbjdmxfd_bjdid bpchar,
  xlxsbjdmxfd_bjdxh numeric,
  xlxsbjdmxfd_pjppqk bpchar,
  xlxsbjdmxfd_pjzje numeric,
  xlxsbjdmxfd_pjzpz numeric,
  xlxsbjdmxfd_whr bpchar,
  xlxsbjdmxfd_whrid bpchar,
  xlxsbjdmxfd_whsj timestamp,
  xlxsbjdmxfd_xlfdyq bpchar,
  xlxsbjdmxfd_xlwj bpchar
);

create table xlxsbjdmxzp (
  xlxsbjdmxzp_bjdid bpchar,
  xlxsbjdmxzp_bjdxh numeric,
  xlxsbjdmxzp_dc numeric,
  xlxsbjdmxzp_ds bpchar,
  xlxsbjdmxzp_pjcz bpchar,
  xlxsbjdmxzp_pjje numeric,
  xlxsbjdmxzp_pjjg numeric,
  xlxsbjdmxzp_pjkd bpchar,
  xlxsbjdmxzp_pjnj bpchar,
  xlxsbjdmxzp_pjpz numeric,
  xlxsbjdmxzp_pjwj bpchar,
  xlxsbjdmxzp_pjzpz numeric,
  xlxsbjdmxzp_whr bpchar,
  xlxsbjdmxzp_whrid bpchar,
  xlxsbjdmxzp_whsj timestamp,
  xlxsbjdmxzp_zpxh bpchar
);

create table xlxsbjdqyfb (
  xlxsbjdqyfb_xzqhid bpchar,
  xlxsbjdqyfb_yfjzqh bpchar,
  xlxsbjdqyfb_ysfl numeric
);

create table xlxsbjdqyfb4sy1 (
  xlxsbjdqyfb4sy1_cpmlid bpchar
);

create table xlxsbjdqyfzb (
  xlxsbjdqyfzb_lcpbl numeric,
  xlxsbjdqyfzb_tcpbl numeric,
  xlxsbjdqyfzb_xzqhid bpchar,
  xlxsbjdqyfzb_yfjsfs bpchar
);

create table xlxsbjdwlhq (
  xlxsbjdwlhq_bjdid bpchar not null,
  xlxsbjdwlhq_hsjg numeric,
  xlxsbjdwlhq_hsjg1 numeric,
  xlxsbjdwlhq_hsjgf numeric,
  xlxsbjdwlhq_jgbl1 numeric,
  xlxsbjdwlhq_jgybjclid1 bpchar,
  xlxsbjdwlhq_whr bpchar,
  xlxsbjdwlhq_whrid bpchar,
  xlxsbjdwlhq_whsj timestamp,
  xlxsbjdwlhq_wlid bpchar not null,
  xlxsbjdwlhq_wsjg numeric,
  xlxsbjdwlhq_wsjg1 numeric,
  xlxsbjdwlhq_wsjgf numeric,
  primary key (xlxsbjdwlhq_bjdid, xlxsbjdwlhq_wlid)
);

create table xlxsbjdxthdzqd (
  xlxsbjdxthdzqd_bz bpchar,
  xlxsbjdxthdzqd_thhdydjzf bpchar,
  xlxsbjdxthdzqd_thhggzf bpchar,
  xlxsbjdxthdzqd_thhxhzf bpchar,
  xlxsbjdxthdzqd_thlx bpchar,
  xlxsbjdxthdzqd_thqdydjzf bpchar,
  xlxsbjdxthdzqd_thqggzf bpchar,
  xlxsbjdxthdzqd_thqxhzf bpchar,
  xlxsbjdxthdzqd_thyxj bpchar,
  xlxsbjdxthdzqd_tybz bpchar,
  xlxsbjdxthdzqd_xh integer
);

create table xlxsbjdxyclgz (
  xlxsbjdxyclgz_tybz bpchar,
  xlxsbjdxyclgz_yclgz bpchar,
  xlxsbjdxyclgz_ycllx bpchar
);

create table xlxsbjdyzz (
  xlxsbjdyzz_jgbid bpchar,
  xlxsbjdyzz_maxc numeric,
  xlxsbjdyzz_minc numeric,
  xlxsbjdyzz_yzid bpchar,
  xlxsbjdyzz_yzz numeric
);

create table xlxsbjdyzz0 (
  xlxsbjdyzz0_bjdid bpchar,
  xlxsbjdyzz0_xh integer,
  xlxsbjdyzz0_yzz01 numeric,
  xlxsbjdyzz0_yzz02 numeric,
  xlxsbjdyzz0_yzz03 numeric,
  xlxsbjdyzz0_yzz04 numeric,
  xlxsbjdyzz0_yzz05 numeric,
  xlxsbjdyzz0_yzz06 numeric,
  xlxsbjdyzz0_yzz07 numeric,
  xlxsbjdyzz0_yzz08 numeric,
  xlxsbjdyzz0_yzz09 numeric,
  xlxsbjdyzz0_yzz10 numeric,
  xlxsbjdyzz0_yzz11 numeric,
  xlxsbjdyzz0_yzz12 numeric,
  xlxsbjdyzz0_yzz13 numeric,
  xlxsbjdyzz0_yzz14 numeric,
  xlxsbjdyzz0_yzz15 numeric,
  xlxsbjdyzz0_yzz16 numeric,
  xlxsbjdyzz0_yzz17 numeric,
  xlxsbjdyzz0_yzz18 numeric,
  xlxsbjdyzz0_yzz19 numeric,
  xlxsbjdyzz0_yzz20 numeric
);

create table xlxsbjdyzz1 (
  xlxsbjdyzz1_jgbid bpchar,
  xlxsbjdyzz1_pjlx bpchar,
  xlxsbjdyzz1_yzid bpchar,
  xlxsbjdyzz1_yzz numeric
);

create table xlxsbjdyzz2 (
  xlxsbjdyzz2_bjslsx numeric,
  xlxsbjdyzz2_bjslxx numeric,
  xlxsbjdyzz2_dtclid bpchar,
  xlxsbjdyzz2_dysx numeric,
  xlxsbjdyzz2_dyxx numeric,
  xlxsbjdyzz2_jgbid bpchar,
  xlxsbjdyzz2_yzid bpchar,
  xlxsbjdyzz2_yzz numeric
);

create table xlxsbjdyzz2bsy1 (
  xlxsbjdyzz2bsy1_cpyt bpchar
);

create table xlxsbjdyzz3 (
  xlxsbjdyzz3_bjslsx numeric,
  xlxsbjdyzz3_bjslxx numeric,
  xlxsbjdyzz3_cpyt bpchar,
  xlxsbjdyzz3_dydjfl bpchar,
  xlxsbjdyzz3_jgbid bpchar,
  xlxsbjdyzz3_yzid bpchar,
  xlxsbjdyzz3_yzz numeric
);

create table xlxsbjdyzz3bsy1 (
  xlxsbjdyzz3bsy1_cpyt bpchar
);

create table xlxsbjdyzz3bsy2 (
  xlxsbjdyzz3bsy2_dydjid bpchar,
  xlxsbjdyzz3bsy2_xlbzid bpchar,
  xlxsbjdyzz3bsy2_xlggid bpchar,
  xlxsbjdyzz3bsy2_xlxhid bpchar
);

create table xlxsbjdyzz3bsy3 (
  xlxsbjdyzz3bsy3_xljbxhid bpchar
);

create table xlxsbjdyzz4 (
  xlxsbjdyzz4_jgbid bpchar,
  xlxsbjdyzz4_xlxhid bpchar,
  xlxsbjdyzz4_yzid bpchar,
  xlxsbjdyzz4_yzz numeric
);

create table xlxsbjdyzz5 (
  xlxsbjdyzz5_dydjid bpchar,
  xlxsbjdyzz5_jgbid bpchar,
  xlxsbjdyzz5_xlbzid bpchar,
  xlxsbjdyzz5_xlxhid bpchar,
  xlxsbjdyzz5_xsqyid bpchar,
  xlxsbjdyzz5_yzid bpchar,
  xlxsbjdyzz5_yzz numeric,
  xlxsbjdyzz5_zxjmsx numeric,
  xlxsbjdyzz5_zxjmxx numeric
);

create table xlxsbjdyzz6 (
  xlxsbjdyzz6_bjslsx numeric,
  xlxsbjdyzz6_bjslxx numeric,
  xlxsbjdyzz6_jgbid bpchar,
  xlxsbjdyzz6_yzid bpchar,
  xlxsbjdyzz6_yzz numeric
);

create table xlxsbjdyzz7 (
  xlxsbjdyzz7_dydjid bpchar,
  xlxsbjdyzz7_jgbid bpchar,
  xlxsbjdyzz7_xlxhid bpchar,
  xlxsbjdyzz7_xxjgid bpchar,
  xlxsbjdyzz7_yzid bpchar,
  xlxsbjdyzz7_yzz numeric,
  xlxsbjdyzz7_zxjmsx numeric,
  xlxsbjdyzz7_zxjmxx numeric
);

create table xlxsbjdyzz8 (
  xlxsbjdyzz8_fkqxnr bpchar,
  xlxsbjdyzz8_jgbid bpchar,
  xlxsbjdyzz8_yzid bpchar,
  xlxsbjdyzz8_yzz numeric
);

create table xlxsbjdyzz9 (
  xlxsbjdyzz9_cpyt bpchar,
  xlxsbjdyzz9_dtclid bpchar,
  xlxsbjdyzz9_dydjfl bpchar,
  xlxsbjdyzz9_jgbid bpchar,
  xlxsbjdyzz9_xltxid bpchar,
  xlxsbjdyzz9_yzid bpchar,
  xlxsbjdyzz9_yzz numeric
);

create table xlxsbjdyzza (
  xlxsbjdyzza_dydjid bpchar,
  xlxsbjdyzza_jgbid bpchar,
  xlxsbjdyzza_xlbzid bpchar,
  xlxsbjdyzza_xlggid bpchar,
  xlxsbjdyzza_xlxhid bpchar,
  xlxsbjdyzza_yzid bpchar,
  xlxsbjdyzza_yzz numeric
);

create table xlxsbjdyzzb (
  xlxsbjdyzzb_jgbid bpchar,
  xlxsbjdyzzb_maxc numeric,
  xlxsbjdyzzb_minc numeric,
  xlxsbjdyzzb_sydwid bpchar,
  xlxsbjdyzzb_yzid bpchar,
  xlxsbjdyzzb_yzz numeric
);

create table xlxsbjdyzzc (
  xlxsbjdyzzc_bjdid bpchar,
  xlxsbjdyzzc_cpmlid bpchar,
  xlxsbjdyzzc_cpmlyzz numeric,
  xlxsbjdyzzc_jgbid bpchar,
  xlxsbjdyzzc_nhyzz numeric,
  xlxsbjdyzzc_pbyzz numeric,
  xlxsbjdyzzc_rdtyzz numeric,
  xlxsbjdyzzc_whr bpchar,
  xlxsbjdyzzc_whrid bpchar,
  xlxsbjdyzzc_whsj timestamp,
  xlxsbjdyzzc_yzid bpchar,
  xlxsbjdyzzc_zxjmsx numeric,
  xlxsbjdyzzc_zxjmxx numeric
);

create table xlxsbjdyzzd (
  xlxsbjdyzzd_jgbid bpchar,
  xlxsbjdyzzd_xlysid bpchar,
  xlxsbjdyzzd_yzid bpchar,
  xlxsbjdyzzd_yzz numeric,
  xlxsbjdyzzd_zxjmsx numeric,
  xlxsbjdyzzd_zxjmxx numeric
);

create table xlxsbjdyzze (
  xlxsbjdyzze_bjslsx numeric,
  xlxsbjdyzze_bjslxx numeric,
  xlxsbjdyzze_dydjid bpchar,
  xlxsbjdyzze_jgbid bpchar,
  xlxsbjdyzze_xlxhid bpchar,
  xlxsbjdyzze_yzid bpchar,
  xlxsbjdyzze_yzz numeric,
  xlxsbjdyzze_zxjmsx numeric,
  xlxsbjdyzze_zxjmxx numeric
);

create table xlxsbjdyzzebsy1 (
  xlxsbjdyzzebsy1_cpyt bpchar
);

create table xlxsbjdyzzebsy2 (
  xlxsbjdyzzebsy2_xljbxhid bpchar
);

create table xlxsbjdyzzf (
  xlxsbjdyzzf_bjslsx numeric,
  xlxsbjdyzzf_bjslxx numeric,
  xlxsbjdyzzf_dtclid bpchar,
  xlxsbjdyzzf_dydjid bpchar,
  xlxsbjdyzzf_jgbid bpchar,
  xlxsbjdyzzf_xxjgid bpchar,
  xlxsbjdyzzf_yzid bpchar,
  xlxsbjdyzzf_yzz numeric
);

create table xlxsbjdyzzg (
  xlxsbjdyzzg_bjslsx numeric,
  xlxsbjdyzzg_bjslxx numeric,
  xlxsbjdyzzg_dtclid bpchar,
  xlxsbjdyzzg_dydjid bpchar,
  xlxsbjdyzzg_jgbid bpchar,
  xlxsbjdyzzg_xxjgid bpchar,
  xlxsbjdyzzg_yzid bpchar,
  xlxsbjdyzzg_yzz numeric,
  xlxsbjdyzzg_zxjmsx numeric,
  xlxsbjdyzzg_zxjmxx numeric
);

create table xlxsbjdyzzh (
  xlxsbjdyzzh_bjslsx numeric,
  xlxsbjdyzzh_bjslxx numeric,
  xlxsbjdyzzh_dydjid bpchar,
  xlxsbjdyzzh_jgbid bpchar,
  xlxsbjdyzzh_xlxhid bpchar,
  xlxsbjdyzzh_xlysid bpchar,
  xlxsbjdyzzh_yzid bpchar,
  xlxsbjdyzzh_yzz numeric,
  xlxsbjdyzzh_zxjmsx numeric,
  xlxsbjdyzzh_zxjmxx numeric
);

create table xlxsbjdyzzi (
  xlxsbjdyzzi_dtlx bpchar,
  xlxsbjdyzzi_dydjid bpchar,
  xlxsbjdyzzi_gyflbm bpchar,
  xlxsbjdyzzi_jgbid bpchar,
  xlxsbjdyzzi_xhbbhzf bpchar,
  xlxsbjdyzzi_xhbhzf1 bpchar,
  xlxsbjdyzzi_xhbhzf2 bpchar,
  xlxsbjdyzzi_yzid bpchar,
  xlxsbjdyzzi_yzz numeric,
  xlxsbjdyzzi_zxjmsx numeric,
  xlxsbjdyzzi_zxjmxx numeric
);

create table xlxsbjdyzzk (
  xlxsbjdyzzk_dtlx bpchar,
  xlxsbjdyzzk_dydjid bpchar,
  xlxsbjdyzzk_jgbid bpchar,
  xlxsbjdyzzk_yzid bpchar,
  xlxsbjdyzzk_yzz numeric
);

create table xlxsbjdyzzl (
  xlxsbjdyzzl_bjsls numeric,
  xlxsbjdyzzl_bjslz numeric,
  xlxsbjdyzzl_jgbid bpchar,
  xlxsbjdyzzl_xlbzid bpchar,
  xlxsbjdyzzl_yzid bpchar,
  xlxsbjdyzzl_yzz numeric
);

create table xlxsbjdzqzb (
  xlxsbjdzqzb_bjdid bpchar
);

create table xlxsbjfkcfmx (
  xlxsbjfkcfmx_bjdid bpchar
);

create table xlxsbjfl (
  xlxsbjfl_abjdhqjsbj bpchar,
  xlxsbjfl_babzfgdy bpchar,
  xlxsbjfl_bjbm bpchar,
  xlxsbjfl_bjcpfzjs bpchar,
  xlxsbjfl_bjdhqljbm bpchar,
  xlxsbjfl_bjdhqly bpchar,
  xlxsbjfl_bjdybjtxs numeric,
  xlxsbjfl_bjflid bpchar not null,
  xlxsbjfl_bjflmc bpchar,
  xlxsbjfl_bjfltzm bpchar,
  xlxsbjfl_bjhyf bpchar,
  xlxsbjfl_bjjclbjrqdwcp bpchar,
  xlxsbjfl_bjjcllx bpchar,
  xlxsbjfl_bjljjcllx bpchar,
  xlxsbjfl_bjqstxs numeric,
  xlxsbjfl_bz bpchar,
  xlxsbjfl_cjgs bpchar,
  xlxsbjfl_cpbjmrxsws bpchar,
  xlxsbjfl_cpbjzdwpid bpchar,
  xlxsbjfl_cpmlid bpchar,
  xlxsbjfl_fjgbcpbjsbj bpchar,
  xlxsbjfl_jgbbjbm bpchar,
  xlxsbjfl_jgbbjzdwpid bpchar,
  xlxsbjfl_jgbids bpchar,
  xlxsbjfl_jgbtjyss bpchar,
  xlxsbjfl_jgmbgrpid bpchar,
  xlxsbjfl_jjzjgbxh bpchar,
  xlxsbjfl_jlbjdhq bpchar,
  xlxsbjfl_jlrbjcp bpchar,
  xlxsbjfl_jmbgsbm bpchar,
  xlxsbjfl_jmbgsyzid bpchar,
  xlxsbjfl_jsjbm bpchar,
  xlxsbjfl_jsjgs bpchar,
  xlxsbjfl_jsjjcllx bpchar,
  xlxsbjfl_jsjxsws numeric,
  xlxsbjfl_jyf bpchar,
  xlxsbjfl_lbjclid bpchar,
  xlxsbjfl_ljjclbjrqdwcp bpchar,
  xlxsbjfl_ljjcllx bpchar,
  xlxsbjfl_ljjclpltjfw bpchar,
  xlxsbjfl_lrbjcpwpid bpchar,
  xlxsbjfl_mrckc bpchar,
  xlxsbjfl_mxbh bpchar,
  xlxsbjfl_myhssx bpchar,
  xlxsbjfl_qyrq timestamp,
  xlxsbjfl_sdjgbclhqfw bpchar,
  xlxsbjfl_st bpchar,
  xlxsbjfl_tbjclid bpchar,
  xlxsbjfl_tljtzgxqtcl bpchar,
  xlxsbjfl_tybz bpchar,
  xlxsbjfl_tyrq timestamp,
  xlxsbjfl_tzbj bpchar,
  xlxsbjfl_tzbjbjbb bpchar,
  xlxsbjfl_tzbjdhqlj bpchar,
  xlxsbjfl_tzclhq bpchar,
  xlxsbjfl_tzjgbbj bpchar,
  xlxsbjfl_tzqcpbjgs bpchar,
  xlxsbjfl_tzwlhq bpchar,
  xlxsbjfl_tzylbl numeric,
  xlxsbjfl_whr bpchar,
  xlxsbjfl_whrid bpchar,
  xlxsbjfl_whsj timestamp,
  xlxsbjfl_xhabjcsdp bpchar,
  xlxsbjfl_xhggymhjs bpchar,
  xlxsbjfl_xjdybjtxs numeric,
  xlxsbjfl_xscpbjxj bpchar,
  xlxsbjfl_xsfbh bpchar,
  xlxsbjfl_xsjgbbjjce bpchar,
  xlxsbjfl_xsjgbjj bpchar,
  xlxsbjfl_xslsbj bpchar,
  xlxsbjfl_xsqyids bpchar,
  xlxsbjfl_xstzbjje numeric,
  xlxsbjfl_xstzcpbj bpchar,
  xlxsbjfl_xstzzdxj bpchar,
  xlxsbjfl_xsxh integer,
  xlxsbjfl_xsxlbzms bpchar,
  xlxsbjfl_xsykjjghj bpchar,
  xlxsbjfl_xsykjjglm bpchar,
  xlxsbjfl_xsylryzid bpchar,
  xlxsbjfl_xsyscp bpchar,
  xlxsbjfl_xsyxj bpchar,
  xlxsbjfl_xsyz bpchar,
  xlxsbjfl_xszdxj bpchar,
  xlxsbjfl_xtcpbjyz bpchar,
  xlxsbjfl_yfwlid bpchar,
  xlxsbjfl_yxjjcllx bpchar,
  xlxsbjfl_zdxjgs bpchar,
  xlxsbjfl_zdxjjclbjrqdwcp bpchar,
  xlxsbjfl_zdxjjcllx bpchar,
  xlxsbjfl_zdxjjcltxs numeric,
  xlxsbjfl_zdxjjclxx bpchar,
  xlxsbjfl_zdxjqzbjdfl bpchar,
  xlxsbjfl_zlgzcls bpchar,
  primary key (xlxsbjfl_bjflid)
);

create table xlxsbjflbjrhqcl (
  xlxsbjflbjrhqcl_bjclid bpchar,
  xlxsbjflbjrhqcl_bjflid bpchar
);

create table xlxsbjfljslm (
  xlxsbjfljslm_bjflid bpchar,
  xlxsbjfljslm_jslx bpchar,
  xlxsbjfljslm_lmid bpchar,
  xlxsbjfljslm_lmlx bpchar,
  xlxsbjfljslm_ycbz bpchar
);

create table xlxsbjflkh (
  xlxsbjflkh_bjflid bpchar,
  xlxsbjflkh_khid bpchar
);

create table xlxsbjflyz (
  xlxsbjflyz_bjflid bpchar,
  xlxsbjflyz_yzid bpchar
);

create table xlxsbjgwwl (
  xlxsbjgwwl_dydjid bpchar,
  xlxsbjgwwl_gwwlbm bpchar,
  xlxsbjgwwl_xlbzid bpchar,
  xlxsbjgwwl_xlggid bpchar,
  xlxsbjgwwl_xlxhid bpchar,
  xlxsbjgwwl_xlysid bpchar
);

create table xlxsbjkzxx (
  xlxsbjkzxx_bjdid bpchar,
  xlxsbjkzxx_kzrq01 timestamp,
  xlxsbjkzxx_kzrq02 timestamp,
  xlxsbjkzxx_kzrq03 timestamp,
  xlxsbjkzxx_kzrq04 timestamp,
  xlxsbjkzxx_kzrq05 timestamp,
  xlxsbjkzxx_kzsz01 numeric,
  xlxsbjkzxx_kzsz02 numeric,
  xlxsbjkzxx_kzsz03 numeric,
  xlxsbjkzxx_kzsz04 numeric,
  xlxsbjkzxx_kzsz05 numeric,
  xlxsbjkzxx_kzwb01 bpchar,
  xlxsbjkzxx_kzwb02 bpchar,
  xlxsbjkzxx_kzwb03 bpchar,
  xlxsbjkzxx_kzwb04 bpchar,
  xlxsbjkzxx_kzwb05 bpchar,
  xlxsbjkzxx_kzzf01 bpchar,
  xlxsbjkzxx_kzzf02 bpchar,
  xlxsbjkzxx_kzzf03 bpchar,
  xlxsbjkzxx_kzzf04 bpchar,
  xlxsbjkzxx_kzzf05 bpchar,
  xlxsbjkzxx_kzzf06 bpchar,
  xlxsbjkzxx_kzzf07 bpchar,
  xlxsbjkzxx_kzzf08 bpchar,
  xlxsbjkzxx_kzzf09 bpchar,
  xlxsbjkzxx_kzzf10 bpchar,
  xlxsbjkzxx_whr bpchar,
  xlxsbjkzxx_whrid bpchar,
  xlxsbjkzxx_whsj timestamp
);

create table xlxsbjkzxxsz (
  xlxsbjkzxxsz_bh bpchar,
  xlxsbjkzxxsz_bjsx bpchar,
  xlxsbjkzxxsz_bt bpchar,
  xlxsbjkzxxsz_dyzd bpchar,
  xlxsbjkzxxsz_jldw numeric,
  xlxsbjkzxxsz_lbxs bpchar,
  xlxsbjkzxxsz_mc bpchar,
  xlxsbjkzxxsz_mjlb bpchar,
  xlxsbjkzxxsz_mjsql bpchar,
  xlxsbjkzxxsz_qsz bpchar,
  xlxsbjkzxxsz_rows numeric,
  xlxsbjkzxxsz_sjlx bpchar,
  xlxsbjkzxxsz_srfs bpchar,
  xlxsbjkzxxsz_sybjflid bpchar,
  xlxsbjkzxxsz_whbz bpchar,
  xlxsbjkzxxsz_width numeric,
  xlxsbjkzxxsz_xsbz bpchar,
  xlxsbjkzxxsz_zwcxtj bpchar
);

create table xlxsbjpjwjslqj (
  xlxsbjpjwjslqj_bjslsx numeric,
  xlxsbjpjwjslqj_bjslxx numeric,
  xlxsbjpjwjslqj_cpwjsx numeric,
  xlxsbjpjwjslqj_cpwjxx numeric,
  xlxsbjpjwjslqj_pjwlid bpchar
);

create table xlxsbjpz (
  xlxsbjpz_almxzbjcl bpchar,
  xlxsbjpz_appcjsxfs bpchar,
  xlxsbjpz_baxmkhmccf bpchar,
  xlxsbjpz_baxmmccf bpchar,
  xlxsbjpz_baxmmctxycf bpchar,
  xlxsbjpz_bbysxh bpchar,
  xlxsbjpz_bcyzdkh bpchar,
  xlxsbjpz_bcyzdxm bpchar,
  xlxsbjpz_bjdwqfz bpchar,
  xlxsbjpz_bjflids bpchar,
  xlxsbjpz_bjsftjfs bpchar,
  xlxsbjpz_bjslmryz bpchar,
  xlxsbjpz_bjxftjfs bpchar,
  xlxsbjpz_bjy bpchar,
  xlxsbjpz_bmyslist bpchar,
  xlxsbjpz_bqktzbj bpchar,
  xlxsbjpz_bqktzzdxj bpchar,
  xlxsbjpz_bzdppdy bpchar,
  xlxsbjpz_cfcpbqfbz bpchar,
  xlxsbjpz_cljgxsws bpchar,
  xlxsbjpz_clylzjfs bpchar,
  xlxsbjpz_cpcf bpchar,
  xlxsbjpz_cpcfbl bpchar,
  xlxsbjpz_cpcfgs bpchar,
  xlxsbjpz_cpcfxlbz bpchar,
  xlxsbjpz_cpfdcf bpchar,
  xlxsbjpz_cpmlids bpchar,
  xlxsbjpz_cpslcf bpchar,
  xlxsbjpz_cpslcfbl bpchar,
  xlxsbjpz_cpslcfgs bpchar,
  xlxsbjpz_dyfdscfbl bpchar,
  xlxsbjpz_ewmwz bpchar,
  xlxsbjpz_fjscgs bpchar,
  xlxsbjpz_fkszdscgcxm bpchar,
  xlxsbjpz_fkwlpptx bpchar,
  xlxsbjpz_fzchyzz bpchar,
  xlxsbjpz_fznrdrlm bpchar,
  xlxsbjpz_ggjqsx bpchar,
  xlxsbjpz_ggslcf bpchar,
  xlxsbjpz_ggslcfbl bpchar,
  xlxsbjpz_ggslcfgs bpchar,
  xlxsbjpz_gxxsbjxdwl bpchar,
  xlxsbjpz_hjyroleid bpchar,
  xlxsbjpz_jgbid bpchar,
  xlxsbjpz_jgbjgfkzd bpchar,
  xlxsbjpz_jgbjjfp bpchar,
  xlxsbjpz_jgbmrbsx bpchar,
  xlxsbjpz_jgfkzd bpchar,
  xlxsbjpz_jgpstzbmids bpchar,
  xlxsbjpz_jgpstzrghs bpchar,
  xlxsbjpz_jlbjwcsj timestamp,
  xlxsbjpz_jldws bpchar,
  xlxsbjpz_jltzhcp bpchar,
  xlxsbjpz_jlxjxxhzfs bpchar,
  xlxsbjpz_khbt bpchar,
  xlxsbjpz_khjfkzd bpchar,
  xlxsbjpz_khjsly bpchar,
  xlxsbjpz_khlxrcf bpchar,
  xlxsbjpz_khmccf bpchar,
  xlxsbjpz_khmcxmmccf bpchar,
  xlxsbjpz_khmcxsbl bpchar,
  xlxsbjpz_khtxyxz bpchar,
  xlxsbjpz_ksdrejcd bpchar,
  xlxsbjpz_ksdyzid bpchar,
  xlxsbjpz_ksdyzzlx bpchar,
  xlxsbjpz_lbjclid bpchar,
  xlxsbjpz_lcpbsys bpchar,
  xlxsbjpz_ldtgsclid bpchar,
  xlxsbjpz_lhjbjclid bpchar,
  xlxsbjpz_lxdhcf bpchar,
  xlxsbjpz_mdid integer not null,
  xlxsbjpz_mrcpyt bpchar,
  xlxsbjpz_mrdydj bpchar,
  xlxsbjpz_mrgxlr bpchar,
  xlxsbjpz_mrjsfs bpchar,
  xlxsbjpz_mrxlbzid bpchar,
  xlxsbjpz_mrzdr bpchar,
  xlxsbjpz_mxfds bpchar,
  xlxsbjpz_mxtmcbl bpchar,
  xlxsbjpz_pfbjrbj bpchar,
  xlxsbjpz_pjzlsfjryz bpchar,
  xlxsbjpz_pltjkxx bpchar,
  xlxsbjpz_qybjcpfzjs bpchar,
  xlxsbjpz_qybjdxth bpchar,
  xlxsbjpz_sjjlybjcp bpchar,
  xlxsbjpz_sjyroleid bpchar,
  xlxsbjpz_sqxmbagl bpchar,
  xlxsbjpz_tbfkz3bb bpchar,
  xlxsbjpz_tbjclid bpchar,
  xlxsbjpz_tcpbsys bpchar,
  xlxsbjpz_tdtgsclid bpchar,
  xlxsbjpz_thsftgkbxh bpchar,
  xlxsbjpz_tjbxyghjgml bpchar,
  xlxsbjpz_tjgbfzblbj bpchar,
  xlxsbjpz_tzblyzid bpchar,
  xlxsbjpz_tzblyzzlx bpchar,
  xlxsbjpz_wbbjddryz bpchar,
  xlxsbjpz_wbbjdjxys bpchar,
  xlxsbjpz_wbppzxsx bpchar,
  xlxsbjpz_whr bpchar,
  xlxsbjpz_whrid bpchar,
  xlxsbjpz_whsj timestamp,
  xlxsbjpz_wlqstzbmids bpchar,
  xlxsbjpz_wlqstzrghs bpchar,
  xlxsbjpz_wxhyjgbid bpchar,
  xlxsbjpz_xhggcf bpchar,
  xlxsbjpz_xhggcfbl bpchar,
  xlxsbjpz_xhjqsx bpchar,
  xlxsbjpz_xhzjsr bpchar,
  xlxsbjpz_xjyroleid bpchar,
  xlxsbjpz_xmbt bpchar,
  xlxsbjpz_xmjsly bpchar,
  xlxsbjpz_xmkhmcxz bpchar,
  xlxsbjpz_xmmccf bpchar,
  xlxsbjpz_xmmcczcf bpchar,
  xlxsbjpz_xmmcczcfgs bpchar,
  xlxsbjpz_xmmctscz bpchar,
  xlxsbjpz_xscpml bpchar,
  xlxsbjpz_xsgykh bpchar,
  xlxsbjpz_xspwqd bpchar,
  xlxsbjpz_xszbxx bpchar,
  xlxsbjpz_xyfdscfbl bpchar,
  xlxsbjpz_xzkhyq bpchar,
  xlxsbjpz_xzmxkxx bpchar,
  xlxsbjpz_xzxmyq bpchar,
  xlxsbjpz_ycjgxglm bpchar,
  xlxsbjpz_yfjsgs bpchar,
  xlxsbjpz_yjtzrylist bpchar,
  xlxsbjpz_ylzdmxtz bpchar,
  xlxsbjpz_yscpclcbgs1 bpchar,
  xlxsbjpz_yxfcdjldw bpchar,
  xlxsbjpz_yxqcpwl bpchar,
  xlxsbjpz_yxtzczbfzr bpchar,
  xlxsbjpz_zblrgs bpchar,
  xlxsbjpz_zccf bpchar,
  xlxsbjpz_zdbmids bpchar,
  xlxsbjpz_zdqrwpid bpchar,
  xlxsbjpz_zdrghs bpchar,
  xlxsbjpz_zdyjldws bpchar,
  xlxsbjpz_zdzd bpchar,
  xlxsbjpz_zdzdlx bpchar,
  xlxsbjpz_zdzdyf bpchar,
  primary key (xlxsbjpz_mdid)
);

create table xlxsbjsm (
  xlxsbjsm_kh bpchar,
  xlxsbjsm_mrbz bpchar,
  xlxsbjsm_smid bpchar,
  xlxsbjsm_smnr bpchar,
  xlxsbjsm_zdm bpchar
);

create table xlxsbjtjxhml (
  xlxsbjtjxhml_cpmlid bpchar,
  xlxsbjtjxhml_dydjid bpchar,
  xlxsbjtjxhml_xlxhid bpchar
);

create table xlxsbjxdbz1 (
  xlxsbjxdbz1_dydjid bpchar,
  xlxsbjxdbz1_pplx bpchar,
  xlxsbjxdbz1_xdxlbzid bpchar,
  xlxsbjxdbz1_xlbzid bpchar,
  xlxsbjxdbz1_xlxhid bpchar,
  xlxsbjxdbz1_xxjgid bpchar,
  xlxsbjxdbz1_zxjmsx numeric,
  xlxsbjxdbz1_zxjmxx numeric
);

create table xlxsbjxdwl (
  xlxsbjxdwl_dydjid bpchar,
  xlxsbjxdwl_wlid bpchar,
  xlxsbjxdwl_xlbzid bpchar,
  xlxsbjxdwl_xlggid bpchar,
  xlxsbjxdwl_xlxhid bpchar,
  xlxsbjxdwl_xlysid bpchar
);

create table xlxsbjxhml (
  xlxsbjxhml_cpmlid bpchar,
  xlxsbjxhml_dydjid bpchar,
  xlxsbjxhml_xlxhid bpchar
);

create table xlxsbjxlggthb (
  xlxsbjxlggthb_whr bpchar,
  xlxsbjxlggthb_whrid bpchar,
  xlxsbjxlggthb_whsj timestamp,
  xlxsbjxlggthb_xlggid bpchar,
  xlxsbjxlggthb_xlggidch bpchar,
  xlxsbjxlggthb_xlggidxh bpchar
);

create table xlxsbjyfjzqj (
  xlxsbjyfjzqj_yfjzqh bpchar,
  xlxsbjyfjzqj_yfjzqjmc bpchar,
  xlxsbjyfjzqj_yfjzsx numeric,
  xlxsbjyfjzqj_yfjzxx numeric
);

create table xlxsbjylzd (
  xlxsbjylzd_bjdid bpchar,
  xlxsbjylzd_sqdh bpchar,
  xlxsbjylzd_wfawaiter bpchar,
  xlxsbjylzd_wfid bpchar,
  xlxsbjylzd_wfinst bpchar,
  xlxsbjylzd_wpid bpchar
);

create table xlxsbjylzdmx (
  xlxsbjylzdmx_bjddydjid bpchar,
  xlxsbjylzdmx_bjdxh numeric,
  xlxsbjylzdmx_bjdxlbzid bpchar,
  xlxsbjylzdmx_bjdxlggid bpchar,
  xlxsbjylzdmx_bjdxlxhid bpchar,
  xlxsbjylzdmx_bzdbz bpchar,
  xlxsbjylzdmx_dydjid bpchar,
  xlxsbjylzdmx_dzsc bpchar,
  xlxsbjylzdmx_gybz bpchar,
  xlxsbjylzdmx_sqdh bpchar,
  xlxsbjylzdmx_xdxlbzid bpchar,
  xlxsbjylzdmx_xh integer,
  xlxsbjylzdmx_xlbzid bpchar,
  xlxsbjylzdmx_xlggid bpchar,
  xlxsbjylzdmx_xlxhid bpchar
);

create table xlxsbjzdbjyxx (
  xlxsbjzdbjyxx_xxlx bpchar,
  xlxsbjzdbjyxx_xxnr bpchar
);

create table xlxsbjzdcz (
  xlxsbjzdcz_bjdid bpchar,
  xlxsbjzdcz_whr bpchar,
  xlxsbjzdcz_whrid bpchar,
  xlxsbjzdcz_whsj timestamp,
  xlxsbjzdcz_xmcz bpchar
);

create table xlxscjdyzz0 (
  xlxscjdyzz0_cjbh bpchar,
  xlxscjdyzz0_xh integer,
  xlxscjdyzz0_yzz01 numeric,
  xlxscjdyzz0_yzz02 numeric,
  xlxscjdyzz0_yzz03 numeric,
  xlxscjdyzz0_yzz04 numeric,
  xlxscjdyzz0_yzz05 numeric,
  xlxscjdyzz0_yzz06 numeric,
  xlxscjdyzz0_yzz07 numeric,
  xlxscjdyzz0_yzz08 numeric,
  xlxscjdyzz0_yzz09 numeric,
  xlxscjdyzz0_yzz10 numeric,
  xlxscjdyzz0_yzz11 numeric,
  xlxscjdyzz0_yzz12 numeric,
  xlxscjdyzz0_yzz13 numeric,
  xlxscjdyzz0_yzz14 numeric,
  xlxscjdyzz0_yzz15 numeric,
  xlxscjdyzz0_yzz16 numeric,
  xlxscjdyzz0_yzz17 numeric,
  xlxscjdyzz0_yzz18 numeric,
  xlxscjdyzz0_yzz19 numeric,
  xlxscjdyzz0_yzz20 numeric
);

create table xlxsclhq (
  xlxsclhq_bjclid bpchar,
  xlxsclhq_bz bpchar,
  xlxsclhq_hscgjg numeric,
  xlxsclhq_hsjg numeric,
  xlxsclhq_hsjg1 numeric,
  xlxsclhq_hsjgf numeric,
  xlxsclhq_jgbid bpchar,
  xlxsclhq_jgbl1 numeric,
  xlxsclhq_jgybjclid1 bpchar,
  xlxsclhq_whr bpchar,
  xlxsclhq_whrid bpchar,
  xlxsclhq_whsj timestamp,
  xlxsclhq_wscgjg numeric,
  xlxsclhq_wsjg numeric,
  xlxsclhq_wsjg1 numeric,
  xlxsclhq_wsjgf numeric,
  xlxsclhq_yxqs timestamp,
  xlxsclhq_yxqz timestamp
);

create table xlxsclqd (
  xlxsclqd_actname bpchar,
  xlxsclqd_bjdid bpchar,
  xlxsclqd_bjdxh numeric,
  xlxsclqd_bz bpchar,
  xlxsclqd_cljgbl01 numeric,
  xlxsclqd_cljgbl02 numeric,
  xlxsclqd_cljgbl03 numeric,
  xlxsclqd_cljgbl04 numeric,
  xlxsclqd_cljgbl05 numeric,
  xlxsclqd_cljgbl06 numeric,
  xlxsclqd_cljgbl07 numeric,
  xlxsclqd_cljgbl08 numeric,
  xlxsclqd_cljgbl09 numeric,
  xlxsclqd_cljgbl10 numeric,
  xlxsclqd_cljgbl11 numeric,
  xlxsclqd_cljgbl12 numeric,
  xlxsclqd_cljgbl13 numeric,
  xlxsclqd_cljgbl14 numeric,
  xlxsclqd_cljgbl15 numeric,
  xlxsclqd_cljgbl16 numeric,
  xlxsclqd_cljgbl17 numeric,
  xlxsclqd_cljgbl18 numeric,
  xlxsclqd_cljgbl19 numeric,
  xlxsclqd_cljgbl20 numeric,
  xlxsclqd_cljgbl21 numeric,
  xlxsclqd_cljgbl22 numeric,
  xlxsclqd_cljgbl23 numeric,
  xlxsclqd_cljgbl24 numeric,
  xlxsclqd_cljgbl25 numeric,
  xlxsclqd_cljgbl26 numeric,
  xlxsclqd_cljgbl27 numeric,
  xlxsclqd_cljgbl28 numeric,
  xlxsclqd_cljgbl29 numeric,
  xlxsclqd_cljgbl30 numeric,
  xlxsclqd_cljgbl31 numeric,
  xlxsclqd_cljgbl32 numeric,
  xlxsclqd_cljgbl33 numeric,
  xlxsclqd_cljgbl34 numeric,
  xlxsclqd_cljgbl35 numeric,
  xlxsclqd_cljgbl36 numeric,
  xlxsclqd_cljgbl37 numeric,
  xlxsclqd_cljgbl38 numeric,
  xlxsclqd_cljgbl39 numeric,
  xlxsclqd_cljgbl40 numeric,
  xlxsclqd_cljgbl41 numeric,
  xlxsclqd_cljgbl42 numeric,
  xlxsclqd_cljgbl43 numeric,
  xlxsclqd_cljgbl44 numeric,
  xlxsclqd_cljgbl45 numeric,
  xlxsclqd_cljgbl46 numeric,
  xlxsclqd_cljgbl47 numeric,
  xlxsclqd_cljgbl48 numeric,
  xlxsclqd_cljgbl49 numeric,
  xlxsclqd_cljgbl50 numeric,
  xlxsclqd_cljgbl51 numeric,
  xlxsclqd_cljgbl52 numeric,
  xlxsclqd_cljgbl53 numeric,
  xlxsclqd_cljgbl54 numeric,
  xlxsclqd_cljgbl55 numeric,
  xlxsclqd_cljgbl56 numeric,
  xlxsclqd_cljgbl57 numeric,
  xlxsclqd_cljgbl58 numeric,
  xlxsclqd_cljgbl59 numeric,
  xlxsclqd_cljgbl60 numeric,
  xlxsclqd_cljgbl61 numeric,
  xlxsclqd_cljgbl62 numeric,
  xlxsclqd_cljgbl63 numeric,
  xlxsclqd_cljgbl64 numeric,
  xlxsclqd_cljgbl65 numeric,
  xlxsclqd_cljgbl66 numeric,
  xlxsclqd_cljgbl67 numeric,
  xlxsclqd_cljgbl68 numeric,
  xlxsclqd_cljgbl69 numeric,
  xlxsclqd_cljgbl70 numeric,
  xlxsclqd_cljgbl71 numeric,
  xlxsclqd_cljgbl72 numeric,
  xlxsclqd_cljgbl73 numeric,
  xlxsclqd_cljgbl74 numeric,
  xlxsclqd_cljgbl75 numeric,
  xlxsclqd_cljgbl76 numeric,
  xlxsclqd_cljgbl77 numeric,
  xlxsclqd_cljgbl78 numeric,
  xlxsclqd_cljgbl79 numeric,
  xlxsclqd_cljgbl80 numeric,
  xlxsclqd_clzl numeric,
  xlxsclqd_cpmlid bpchar,
  xlxsclqd_drhh integer,
  xlxsclqd_dydjid bpchar,
  xlxsclqd_jgbhscb numeric,
  xlxsclqd_jgbwscb numeric,
  xlxsclqd_jgczbbbid bpchar,
  xlxsclqd_jgczbid bpchar,
  xlxsclqd_jgczbxh integer,
  xlxsclqd_lzl numeric,
  xlxsclqd_shl01 numeric,
  xlxsclqd_shl02 numeric,
  xlxsclqd_shl03 numeric,
  xlxsclqd_shl04 numeric,
  xlxsclqd_shl05 numeric,
  xlxsclqd_shl06 numeric,
  xlxsclqd_shl07 numeric,
  xlxsclqd_shl08 numeric,
  xlxsclqd_shl09 numeric,
  xlxsclqd_shl10 numeric,
  xlxsclqd_shl11 numeric,
  xlxsclqd_shl12 numeric,
  xlxsclqd_shl13 numeric,
  xlxsclqd_shl14 numeric,
  xlxsclqd_shl15 numeric,
  xlxsclqd_shl16 numeric,
  xlxsclqd_shl17 numeric,
  xlxsclqd_shl18 numeric,
  xlxsclqd_shl19 numeric,
  xlxsclqd_shl20 numeric,
  xlxsclqd_shl21 numeric,
  xlxsclqd_shl22 numeric,
  xlxsclqd_shl23 numeric,
  xlxsclqd_shl24 numeric,
  xlxsclqd_shl25 numeric,
  xlxsclqd_shl26 numeric,
  xlxsclqd_shl27 numeric,
  xlxsclqd_shl28 numeric,
  xlxsclqd_shl29 numeric,
  xlxsclqd_shl30 numeric,
  xlxsclqd_shl31 numeric,
  xlxsclqd_shl32 numeric,
  xlxsclqd_shl33 numeric,
  xlxsclqd_shl34 numeric,
  xlxsclqd_shl35 numeric,
  xlxsclqd_shl36 numeric,
  xlxsclqd_shl37 numeric,
  xlxsclqd_shl38 numeric,
  xlxsclqd_shl39 numeric,
  xlxsclqd_shl40 numeric,
  xlxsclqd_shl41 numeric,
  xlxsclqd_shl42 numeric,
  xlxsclqd_shl43 numeric,
  xlxsclqd_shl44 numeric,
  xlxsclqd_shl45 numeric,
  xlxsclqd_shl46 numeric,
  xlxsclqd_shl47 numeric,
  xlxsclqd_shl48 numeric,
  xlxsclqd_shl49 numeric,
  xlxsclqd_shl50 numeric,
  xlxsclqd_shl51 numeric,
  xlxsclqd_shl52 numeric,
  xlxsclqd_shl53 numeric,
  xlxsclqd_shl54 numeric,
  xlxsclqd_shl55 numeric,
  xlxsclqd_shl56 numeric,
  xlxsclqd_shl57 numeric,
  xlxsclqd_shl58 numeric,
  xlxsclqd_shl59 numeric,
  xlxsclqd_shl60 numeric,
  xlxsclqd_shl61 numeric,
  xlxsclqd_shl62 numeric,
  xlxsclqd_shl63 numeric,
  xlxsclqd_shl64 numeric,
  xlxsclqd_shl65 numeric,
  xlxsclqd_shl66 numeric,
  xlxsclqd_shl67 numeric,
  xlxsclqd_shl68 numeric,
  xlxsclqd_shl69 numeric,
  xlxsclqd_shl70 numeric,
  xlxsclqd_shl71 numeric,
  xlxsclqd_shl72 numeric,
  xlxsclqd_shl73 numeric,
  xlxsclqd_shl74 numeric,
  xlxsclqd_shl75 numeric,
  xlxsclqd_shl76 numeric,
  xlxsclqd_shl77 numeric,
  xlxsclqd_shl78 numeric,
  xlxsclqd_shl79 numeric,
  xlxsclqd_shl80 numeric,
  xlxsclqd_sl01 numeric,
  xlxsclqd_sl02 numeric,
  xlxsclqd_sl03 numeric,
  xlxsclqd_sl04 numeric,
  xlxsclqd_sl05 numeric,
  xlxsclqd_sl06 numeric,
  xlxsclqd_sl07 numeric,
  xlxsclqd_sl08 numeric,
  xlxsclqd_sl09 numeric,
  xlxsclqd_sl10 numeric,
  xlxsclqd_sl11 numeric,
  xlxsclqd_sl12 numeric,
  xlxsclqd_sl13 numeric,
  xlxsclqd_sl14 numeric,
  xlxsclqd_sl15 numeric,
  xlxsclqd_sl16 numeric,
  xlxsclqd_sl17 numeric,
  xlxsclqd_sl18 numeric,
  xlxsclqd_sl19 numeric,
  xlxsclqd_sl20 numeric,
  xlxsclqd_sl21 numeric,
  xlxsclqd_sl22 numeric,
  xlxsclqd_sl23 numeric,
  xlxsclqd_sl24 numeric,
  xlxsclqd_sl25 numeric,
  xlxsclqd_sl26 numeric,
  xlxsclqd_sl27 numeric,
  xlxsclqd_sl28 numeric,
  xlxsclqd_sl29 numeric,
  xlxsclqd_sl30 numeric,
  xlxsclqd_sl31 numeric,
  xlxsclqd_sl32 numeric,
  xlxsclqd_sl33 numeric,
  xlxsclqd_sl34 numeric,
  xlxsclqd_sl35 numeric,
  xlxsclqd_sl36 numeric,
  xlxsclqd_sl37 numeric,
  xlxsclqd_sl38 numeric,
  xlxsclqd_sl39 numeric,
  xlxsclqd_sl40 numeric,
  xlxsclqd_sl41 numeric,
  xlxsclqd_sl42 numeric,
  xlxsclqd_sl43 numeric,
  xlxsclqd_sl44 numeric,
  xlxsclqd_sl45 numeric,
  xlxsclqd_sl46 numeric,
  xlxsclqd_sl47 numeric,
  xlxsclqd_sl48 numeric,
  xlxsclqd_sl49 numeric,
  xlxsclqd_sl50 numeric,
  xlxsclqd_sl51 numeric,
  xlxsclqd_sl52 numeric,
  xlxsclqd_sl53 numeric,
  xlxsclqd_sl54 numeric,
  xlxsclqd_sl55 numeric,
  xlxsclqd_sl56 numeric,
  xlxsclqd_sl57 numeric,
  xlxsclqd_sl58 numeric,
  xlxsclqd_sl59 numeric,
  xlxsclqd_sl60 numeric,
  xlxsclqd_sl61 numeric,
  xlxsclqd_sl62 numeric,
  xlxsclqd_sl63 numeric,
  xlxsclqd_sl64 numeric,
  xlxsclqd_sl65 numeric,
  xlxsclqd_sl66 numeric,
  xlxsclqd_sl67 numeric,
  xlxsclqd_sl68 numeric,
  xlxsclqd_sl69 numeric,
  xlxsclqd_sl70 numeric,
  xlxsclqd_sl71 numeric,
  xlxsclqd_sl72 numeric,
  xlxsclqd_sl73 numeric,
  xlxsclqd_sl74 numeric,
  xlxsclqd_sl75 numeric,
  xlxsclqd_sl76 numeric,
  xlxsclqd_sl77 numeric,
  xlxsclqd_sl78 numeric,
  xlxsclqd_sl79 numeric,
  xlxsclqd_sl80 numeric,
  xlxsclqd_tzl numeric,
  xlxsclqd_wfawaiter bpchar,
  xlxsclqd_wfhandler bpchar,
  xlxsclqd_wfid bpchar,
  xlxsclqd_wfinst numeric,
  xlxsclqd_whr bpchar,
  xlxsclqd_whrid bpchar,
  xlxsclqd_whsj timestamp,
  xlxsclqd_wpid bpchar,
  xlxsclqd_xh integer,
  xlxsclqd_xlbzid bpchar,
  xlxsclqd_xlggid bpchar,
  xlxsclqd_xlxhid bpchar
);

create table xlxsclqdwl (
  xlxsclqdwl_drhh integer,
  xlxsclqdwl_jgczbbbid bpchar,
  xlxsclqdwl_jgczbid bpchar,
  xlxsclqdwl_jgczbxh integer,
  xlxsclqdwl_wlid01 bpchar,
  xlxsclqdwl_wlid02 bpchar,
  xlxsclqdwl_wlid03 bpchar,
  xlxsclqdwl_wlid04 bpchar,
  xlxsclqdwl_wlid05 bpchar,
  xlxsclqdwl_wlid06 bpchar,
  xlxsclqdwl_wlid07 bpchar,
  xlxsclqdwl_wlid08 bpchar,
  xlxsclqdwl_wlid09 bpchar,
  xlxsclqdwl_wlid10 bpchar,
  xlxsclqdwl_wlid11 bpchar,
  xlxsclqdwl_wlid12 bpchar,
  xlxsclqdwl_wlid13 bpchar,
  xlxsclqdwl_wlid14 bpchar,
  xlxsclqdwl_wlid15 bpchar,
  xlxsclqdwl_wlid16 bpchar,
  xlxsclqdwl_wlid17 bpchar,
  xlxsclqdwl_wlid18 bpchar,
  xlxsclqdwl_wlid19 bpchar,
  xlxsclqdwl_wlid20 bpchar,
  xlxsclqdwl_wlid21 bpchar,
  xlxsclqdwl_wlid22 bpchar,
  xlxsclqdwl_wlid23 bpchar,
  xlxsclqdwl_wlid24 bpchar,
  xlxsclqdwl_wlid25 bpchar,
  xlxsclqdwl_wlid26 bpchar,
  xlxsclqdwl_wlid27 bpchar,
  xlxsclqdwl_wlid28 bpchar,
  xlxsclqdwl_wlid29 bpchar,
  xlxsclqdwl_wlid30 bpchar,
  xlxsclqdwl_wlid31 bpchar,
  xlxsclqdwl_wlid32 bpchar,
  xlxsclqdwl_wlid33 bpchar,
  xlxsclqdwl_wlid34 bpchar,
  xlxsclqdwl_wlid35 bpchar,
  xlxsclqdwl_wlid36 bpchar,
  xlxsclqdwl_wlid37 bpchar,
  xlxsclqdwl_wlid38 bpchar,
  xlxsclqdwl_wlid39 bpchar,
  xlxsclqdwl_wlid40 bpchar,
  xlxsclqdwl_wlid41 bpchar,
  xlxsclqdwl_wlid42 bpchar,
  xlxsclqdwl_wlid43 bpchar,
  xlxsclqdwl_wlid44 bpchar,
  xlxsclqdwl_wlid45 bpchar,
  xlxsclqdwl_wlid46 bpchar,
  xlxsclqdwl_wlid47 bpchar,
  xlxsclqdwl_wlid48 bpchar,
  xlxsclqdwl_wlid49 bpchar,
  xlxsclqdwl_wlid50 bpchar,
  xlxsclqdwl_wlid51 bpchar,
  xlxsclqdwl_wlid52 bpchar,
  xlxsclqdwl_wlid53 bpchar,
  xlxsclqdwl_wlid54 bpchar,
  xlxsclqdwl_wlid55 bpchar,
  xlxsclqdwl_wlid56 bpchar,
  xlxsclqdwl_wlid57 bpchar,
  xlxsclqdwl_wlid58 bpchar,
  xlxsclqdwl_wlid59 bpchar,
  xlxsclqdwl_wlid60 bpchar,
  xlxsclqdwl_wlid61 bpchar,
  xlxsclqdwl_wlid62 bpchar,
  xlxsclqdwl_wlid63 bpchar,
  xlxsclqdwl_wlid64 bpchar,
  xlxsclqdwl_wlid65 bpchar,
  xlxsclqdwl_wlid66 bpchar,
  xlxsclqdwl_wlid67 bpchar,
  xlxsclqdwl_wlid68 bpchar,
  xlxsclqdwl_wlid69 bpchar,
  xlxsclqdwl_wlid70 bpchar,
  xlxsclqdwl_wlid71 bpchar,
  xlxsclqdwl_wlid72 bpchar,
  xlxsclqdwl_wlid73 bpchar,
  xlxsclqdwl_wlid74 bpchar,
  xlxsclqdwl_wlid75 bpchar,
  xlxsclqdwl_wlid76 bpchar,
  xlxsclqdwl_wlid77 bpchar,
  xlxsclqdwl_wlid78 bpchar,
  xlxsclqdwl_wlid79 bpchar,
  xlxsclqdwl_wlid80 bpchar
);

create table xlxscpml (
  xlxscpml_cpmlid bpchar,
  xlxscpml_cpmlids bpchar,
  xlxscpml_cpmllx bpchar,
  xlxscpml_cpmlmc bpchar
);

create table xlxsjgb (
  xlxsjgb_bjly bpchar,
  xlxsjgb_bz bpchar,
  xlxsjgb_cpmlid bpchar,
  xlxsjgb_jgbid bpchar not null,
  xlxsjgb_jgbids bpchar,
  xlxsjgb_jgbmc bpchar,
  xlxsjgb_jgcids bpchar,
  xlxsjgb_jjly bpchar,
  xlxsjgb_jsblfs bpchar,
  xlxsjgb_jsgs bpchar,
  xlxsjgb_mxbh bpchar,
  xlxsjgb_mxpxfs bpchar,
  xlxsjgb_tjkssj timestamp,
  xlxsjgb_tjrgh bpchar,
  xlxsjgb_tjwcsj timestamp,
  xlxsjgb_tjys bpchar,
  xlxsjgb_tjzt bpchar,
  xlxsjgb_whr bpchar,
  xlxsjgb_whrid bpchar,
  xlxsjgb_whsj timestamp,
  xlxsjgb_wsjgjsly bpchar,
  xlxsjgb_xsqyids bpchar,
  xlxsjgb_yxqs timestamp,
  xlxsjgb_yxqz timestamp,
  xlxsjgb_zzsl numeric,
  primary key (xlxsjgb_jgbid)
);

create table xlxsjgbclhqfd (
  xlxsjgbclhqfd_bjclid bpchar,
  xlxsjgbclhqfd_hsjgs numeric,
  xlxsjgbclhqfd_hsjgz numeric,
  xlxsjgbclhqfd_jgbid bpchar,
  xlxsjgbclhqfd_mxbh bpchar
);

create table xlxsjgbclqd (
  xlxsjgbclqd_drhh integer,
  xlxsjgbclqd_jgbid bpchar,
  xlxsjgbclqd_jgczbbbid bpchar,
  xlxsjgbclqd_jgczbid bpchar,
  xlxsjgbclqd_jgczbxh integer,
  xlxsjgbclqd_jjfpsj timestamp,
  xlxsjgbclqd_xh integer,
  xlxsjgbclqd_zl01 numeric,
  xlxsjgbclqd_zl02 numeric,
  xlxsjgbclqd_zl03 numeric,
  xlxsjgbclqd_zl04 numeric,
  xlxsjgbclqd_zl05 numeric,
  xlxsjgbclqd_zl06 numeric,
  xlxsjgbclqd_zl07 numeric,
  xlxsjgbclqd_zl08 numeric,
  xlxsjgbclqd_zl09 numeric,
  xlxsjgbclqd_zl10 numeric,
  xlxsjgbclqd_zl11 numeric,
  xlxsjgbclqd_zl12 numeric,
  xlxsjgbclqd_zl13 numeric,
  xlxsjgbclqd_zl14 numeric,
  xlxsjgbclqd_zl15 numeric,
  xlxsjgbclqd_zl16 numeric,
  xlxsjgbclqd_zl17 numeric,
  xlxsjgbclqd_zl18 numeric,
  xlxsjgbclqd_zl19 numeric,
  xlxsjgbclqd_zl20 numeric,
  xlxsjgbclqd_zl21 numeric,
  xlxsjgbclqd_zl22 numeric,
  xlxsjgbclqd_zl23 numeric,
  xlxsjgbclqd_zl24 numeric,
  xlxsjgbclqd_zl25 numeric,
  xlxsjgbclqd_zl26 numeric,
  xlxsjgbclqd_zl27 numeric,
  xlxsjgbclqd_zl28 numeric,
  xlxsjgbclqd_zl29 numeric,
  xlxsjgbclqd_zl30 numeric,
  xlxsjgbclqd_zl31 numeric,
  xlxsjgbclqd_zl32 numeric,
  xlxsjgbclqd_zl33 numeric,
  xlxsjgbclqd_zl34 numeric,
  xlxsjgbclqd_zl35 numeric,
  xlxsjgbclqd_zl36 numeric,
  xlxsjgbclqd_zl37 numeric,
  xlxsjgbclqd_zl38 numeric,
  xlxsjgbclqd_zl39 numeric,
  xlxsjgbclqd_zl40 numeric,
  xlxsjgbclqd_zl41 numeric,
  xlxsjgbclqd_zl42 numeric,
  xlxsjgbclqd_zl43 numeric,
  xlxsjgbclqd_zl44 numeric,
  xlxsjgbclqd_zl45 numeric,
  xlxsjgbclqd_zl46 numeric,
  xlxsjgbclqd_zl47 numeric,
  xlxsjgbclqd_zl48 numeric,
  xlxsjgbclqd_zl49 numeric,
  xlxsjgbclqd_zl50 numeric,
  xlxsjgbclqd_zl51 numeric,
  xlxsjgbclqd_zl52 numeric,
  xlxsjgbclqd_zl53 numeric,
  xlxsjgbclqd_zl54 numeric,
  xlxsjgbclqd_zl55 numeric,
  xlxsjgbclqd_zl56 numeric,
  xlxsjgbclqd_zl57 numeric,
  xlxsjgbclqd_zl58 numeric,
  xlxsjgbclqd_zl59 numeric,
  xlxsjgbclqd_zl60 numeric,
  xlxsjgbclqd_zl61 numeric,
  xlxsjgbclqd_zl62 numeric,
  xlxsjgbclqd_zl63 numeric,
  xlxsjgbclqd_zl64 numeric,
  xlxsjgbclqd_zl65 numeric,
  xlxsjgbclqd_zl66 numeric,
  xlxsjgbclqd_zl67 numeric,
  xlxsjgbclqd_zl68 numeric,
  xlxsjgbclqd_zl69 numeric,
  xlxsjgbclqd_zl70 numeric,
  xlxsjgbclqd_zl71 numeric,
  xlxsjgbclqd_zl72 numeric,
  xlxsjgbclqd_zl73 numeric,
  xlxsjgbclqd_zl74 numeric,
  xlxsjgbclqd_zl75 numeric,
  xlxsjgbclqd_zl76 numeric,
  xlxsjgbclqd_zl77 numeric,
  xlxsjgbclqd_zl78 numeric,
  xlxsjgbclqd_zl79 numeric,
  xlxsjgbclqd_zl80 numeric
);

create table xlxsjgbclqdwl (
  xlxsjgbclqdwl_jgbid bpchar,
  xlxsjgbclqdwl_wlid01 bpchar,
  xlxsjgbclqdwl_wlid02 bpchar,
  xlxsjgbclqdwl_wlid03 bpchar,
  xlxsjgbclqdwl_wlid04 bpchar,
  xlxsjgbclqdwl_wlid05 bpchar,
  xlxsjgbclqdwl_wlid06 bpchar,
  xlxsjgbclqdwl_wlid07 bpchar,
  xlxsjgbclqdwl_wlid08 bpchar,
  xlxsjgbclqdwl_wlid09 bpchar,
  xlxsjgbclqdwl_wlid10 bpchar,
  xlxsjgbclqdwl_wlid11 bpchar,
  xlxsjgbclqdwl_wlid12 bpchar,
  xlxsjgbclqdwl_wlid13 bpchar,
  xlxsjgbclqdwl_wlid14 bpchar,
  xlxsjgbclqdwl_wlid15 bpchar,
  xlxsjgbclqdwl_wlid16 bpchar,
  xlxsjgbclqdwl_wlid17 bpchar,
  xlxsjgbclqdwl_wlid18 bpchar,
  xlxsjgbclqdwl_wlid19 bpchar,
  xlxsjgbclqdwl_wlid20 bpchar,
  xlxsjgbclqdwl_wlid21 bpchar,
  xlxsjgbclqdwl_wlid22 bpchar,
  xlxsjgbclqdwl_wlid23 bpchar,
  xlxsjgbclqdwl_wlid24 bpchar,
  xlxsjgbclqdwl_wlid25 bpchar,
  xlxsjgbclqdwl_wlid26 bpchar,
  xlxsjgbclqdwl_wlid27 bpchar,
  xlxsjgbclqdwl_wlid28 bpchar,
  xlxsjgbclqdwl_wlid29 bpchar,
  xlxsjgbclqdwl_wlid30 bpchar,
  xlxsjgbclqdwl_wlid31 bpchar,
  xlxsjgbclqdwl_wlid32 bpchar,
  xlxsjgbclqdwl_wlid33 bpchar,
  xlxsjgbclqdwl_wlid34 bpchar,
  xlxsjgbclqdwl_wlid35 bpchar,
  xlxsjgbclqdwl_wlid36 bpchar,
  xlxsjgbclqdwl_wlid37 bpchar,
  xlxsjgbclqdwl_wlid38 bpchar,
  xlxsjgbclqdwl_wlid39 bpchar,
  xlxsjgbclqdwl_wlid40 bpchar,
  xlxsjgbclqdwl_wlid41 bpchar,
  xlxsjgbclqdwl_wlid42 bpchar,
  xlxsjgbclqdwl_wlid43 bpchar,
  xlxsjgbclqdwl_wlid44 bpchar,
  xlxsjgbclqdwl_wlid45 bpchar,
  xlxsjgbclqdwl_wlid46 bpchar,
  xlxsjgbclqdwl_wlid47 bpchar,
  xlxsjgbclqdwl_wlid48 bpchar,
  xlxsjgbclqdwl_wlid49 bpchar,
  xlxsjgbclqdwl_wlid50 bpchar,
  xlxsjgbclqdwl_wlid51 bpchar,
  xlxsjgbclqdwl_wlid52 bpchar,
  xlxsjgbclqdwl_wlid53 bpchar,
  xlxsjgbclqdwl_wlid54 bpchar,
  xlxsjgbclqdwl_wlid55 bpchar,
  xlxsjgbclqdwl_wlid56 bpchar,
  xlxsjgbclqdwl_wlid57 bpchar,
  xlxsjgbclqdwl_wlid58 bpchar,
  xlxsjgbclqdwl_wlid59 bpchar,
  xlxsjgbclqdwl_wlid60 bpchar,
  xlxsjgbclqdwl_wlid61 bpchar,
  xlxsjgbclqdwl_wlid62 bpchar,
  xlxsjgbclqdwl_wlid63 bpchar,
  xlxsjgbclqdwl_wlid64 bpchar,
  xlxsjgbclqdwl_wlid65 bpchar,
  xlxsjgbclqdwl_wlid66 bpchar,
  xlxsjgbclqdwl_wlid67 bpchar,
  xlxsjgbclqdwl_wlid68 bpchar,
  xlxsjgbclqdwl_wlid69 bpchar,
  xlxsjgbclqdwl_wlid70 bpchar,
  xlxsjgbclqdwl_wlid71 bpchar,
  xlxsjgbclqdwl_wlid72 bpchar,
  xlxsjgbclqdwl_wlid73 bpchar,
  xlxsjgbclqdwl_wlid74 bpchar,
  xlxsjgbclqdwl_wlid75 bpchar,
  xlxsjgbclqdwl_wlid76 bpchar,
  xlxsjgbclqdwl_wlid77 bpchar,
  xlxsjgbclqdwl_wlid78 bpchar,
  xlxsjgbclqdwl_wlid79 bpchar,
  xlxsjgbclqdwl_wlid80 bpchar,
  xlxsjgbclqdwl_xh integer
);

create table xlxsjgbmx (
  xlxsjgbmx_bz bpchar,
  xlxsjgbmx_clcbysjdz numeric,
  xlxsjgbmx_dydjid bpchar,
  xlxsjgbmx_hsbj numeric,
  xlxsjgbmx_hsbjm numeric,
  xlxsjgbmx_hsjj numeric,
  xlxsjgbmx_hsjjm numeric,
  xlxsjgbmx_jgbid bpchar not null,
  xlxsjgbmx_jldw bpchar,
  xlxsjgbmx_syxh numeric,
  xlxsjgbmx_whr bpchar,
  xlxsjgbmx_whrid bpchar,
  xlxsjgbmx_whsj timestamp,
  xlxsjgbmx_wsbj numeric,
  xlxsjgbmx_wsbjm numeric,
  xlxsjgbmx_wsjj numeric,
  xlxsjgbmx_wsjjm numeric,
  xlxsjgbmx_xh integer not null,
  xlxsjgbmx_xlbzid bpchar,
  xlxsjgbmx_xlggid bpchar,
  xlxsjgbmx_xlxhid bpchar,
  xlxsjgbmx_ysjdz numeric,
  xlxsjgbmx_yxqs timestamp,
  xlxsjgbmx_yxqz timestamp,
  primary key (xlxsjgbmx_jgbid, xlxsjgbmx_xh)
);

create table xlxsjgbpz (
  xlxsjgbpz_bjclids bpchar,
  xlxsjgbpz_cpmlid bpchar
);

create table xlxsjgbyllm (
  xlxsjgbyllm_bjclid bpchar,
  xlxsjgbyllm_clqdl bpchar,
  xlxsjgbyllm_czblmbh bpchar,
  xlxsjgbyllm_czblmmc bpchar,
  xlxsjgbyllm_hlmlx bpchar,
  xlxsjgbyllm_jgbid bpchar,
  xlxsjgbyllm_jgczbbbid bpchar,
  xlxsjgbyllm_jgczbid bpchar,
  xlxsjgbyllm_jjfpsj timestamp,
  xlxsjgbyllm_whr bpchar,
  xlxsjgbyllm_whrid bpchar,
  xlxsjgbyllm_whsj timestamp
);

create table xlxsjgbyz (
  xlxsjgbyz_jgbid bpchar,
  xlxsjgbyz_yzid bpchar
);

create table xlxsjgbyzz (
  xlxsjgbyzz_jgbid bpchar,
  xlxsjgbyzz_yzid bpchar,
  xlxsjgbyzz_yzz numeric
);

create table xlxsjgbyzz0 (
  xlxsjgbyzz0_jgbid bpchar,
  xlxsjgbyzz0_xh integer,
  xlxsjgbyzz0_yzz01 numeric,
  xlxsjgbyzz0_yzz02 numeric,
  xlxsjgbyzz0_yzz03 numeric,
  xlxsjgbyzz0_yzz04 numeric,
  xlxsjgbyzz0_yzz05 numeric,
  xlxsjgbyzz0_yzz06 numeric,
  xlxsjgbyzz0_yzz07 numeric,
  xlxsjgbyzz0_yzz08 numeric,
  xlxsjgbyzz0_yzz09 numeric,
  xlxsjgbyzz0_yzz10 numeric,
  xlxsjgbyzz0_yzz11 numeric,
  xlxsjgbyzz0_yzz12 numeric,
  xlxsjgbyzz0_yzz13 numeric,
  xlxsjgbyzz0_yzz14 numeric,
  xlxsjgbyzz0_yzz15 numeric,
  xlxsjgbyzz0_yzz16 numeric,
  xlxsjgbyzz0_yzz17 numeric,
  xlxsjgbyzz0_yzz18 numeric,
  xlxsjgbyzz0_yzz19 numeric,
  xlxsjgbyzz0_yzz20 numeric
);

create table xlxsjgbyzz1 (
  xlxsjgbyzz1_dydjid bpchar,
  xlxsjgbyzz1_jgbid bpchar,
  xlxsjgbyzz1_xlbzid bpchar,
  xlxsjgbyzz1_xlggid bpchar,
  xlxsjgbyzz1_xlxhid bpchar,
  xlxsjgbyzz1_yzid bpchar,
  xlxsjgbyzz1_yzz numeric
);

create table xlxsjgbyzz3 (
  xlxsjgbyzz3_dtclid bpchar,
  xlxsjgbyzz3_jgbid bpchar,
  xlxsjgbyzz3_xlxhid bpchar,
  xlxsjgbyzz3_xsqyid bpchar,
  xlxsjgbyzz3_yzid bpchar,
  xlxsjgbyzz3_yzz numeric,
  xlxsjgbyzz3_zxjm numeric
);

create table xlxsjgbyzz4 (
  xlxsjgbyzz4_dydjid bpchar,
  xlxsjgbyzz4_jgbid bpchar,
  xlxsjgbyzz4_xlxhid bpchar,
  xlxsjgbyzz4_xxjgid bpchar,
  xlxsjgbyzz4_yzid bpchar,
  xlxsjgbyzz4_yzz numeric,
  xlxsjgbyzz4_zxjmsx numeric,
  xlxsjgbyzz4_zxjmxx numeric
);

create table xlxsjgbyzz5 (
  xlxsjgbyzz5_dydjid bpchar,
  xlxsjgbyzz5_jgbid bpchar,
  xlxsjgbyzz5_xlxhid bpchar,
  xlxsjgbyzz5_yzid bpchar,
  xlxsjgbyzz5_yzz numeric,
  xlxsjgbyzz5_zxjmsx numeric,
  xlxsjgbyzz5_zxjmxx numeric,
  xlxsjgbyzz5_zxssx numeric,
  xlxsjgbyzz5_zxsxx numeric
);

create table xlxsjgbyzz8 (
  xlxsjgbyzz8_dydjid bpchar,
  xlxsjgbyzz8_jgbid bpchar,
  xlxsjgbyzz8_xlbzid bpchar,
  xlxsjgbyzz8_xlggid bpchar,
  xlxsjgbyzz8_xlxhid bpchar,
  xlxsjgbyzz8_yzid bpchar,
  xlxsjgbyzz8_yzz numeric
);

create table xlxsjgbyzz9 (
  xlxsjgbyzz9_dydjid bpchar,
  xlxsjgbyzz9_jgbid bpchar,
  xlxsjgbyzz9_xlggid bpchar,
  xlxsjgbyzz9_xlxhid bpchar,
  xlxsjgbyzz9_yzid bpchar,
  xlxsjgbyzz9_yzz numeric
);

create table xlxsjgbyzza (
  xlxsjgbyzza_cpmlid bpchar,
  xlxsjgbyzza_jgbid bpchar,
  xlxsjgbyzza_xlggid bpchar,
  xlxsjgbyzza_yzid bpchar,
  xlxsjgbyzza_yzz numeric
);

create table xlxsjgbyzzb (
  xlxsjgbyzzb_jgbid bpchar,
  xlxsjgbyzzb_yzid bpchar,
  xlxsjgbyzzb_yzz numeric,
  xlxsjgbyzzb_zxjms numeric,
  xlxsjgbyzzb_zxjmz numeric
);

create table xlxsjgbyzzc (
  xlxsjgbyzzc_cptx bpchar,
  xlxsjgbyzzc_jgbid bpchar,
  xlxsjgbyzzc_yzid bpchar,
  xlxsjgbyzzc_yzz numeric,
  xlxsjgbyzzc_zxjm numeric
);

create table xlxstzyz (
  xlxstzyz_abjcpjyyzz bpchar,
  xlxstzyz_bcytj bpchar,
  xlxstzyz_bjclid bpchar,
  xlxstzyz_bjsdtzfsyzz bpchar,
  xlxstzyz_fgqcp bpchar,
  xlxstzyz_hcbz bpchar,
  xlxstzyz_jgbid bpchar,
  xlxstzyz_jjfs bpchar,
  xlxstzyz_minc numeric,
  xlxstzyz_mrtjfw bpchar,
  xlxstzyz_mrz bpchar,
  xlxstzyz_mxbh bpchar,
  xlxstzyz_tjbzdyzz numeric,
  xlxstzyz_tjbzxyzz numeric,
  xlxstzyz_tjlx bpchar,
  xlxstzyz_tjmdid integer,
  xlxstzyz_tjys bpchar,
  xlxstzyz_tjyzid bpchar,
  xlxstzyz_tyzzyzid bpchar,
  xlxstzyz_wpidlist bpchar,
  xlxstzyz_xsxh integer,
  xlxstzyz_xsyzje bpchar,
  xlxstzyz_yzid bpchar,
  xlxstzyz_yzmc bpchar,
  xlxstzyz_yzzbt bpchar,
  xlxstzyz_yzzzd bpchar,
  xlxstzyz_zdwpidlist bpchar
);

create table xlxswlhq (
  xlxswlhq_hscgjg numeric,
  xlxswlhq_hsjg numeric,
  xlxswlhq_hsjg1 numeric,
  xlxswlhq_hsjgf numeric,
  xlxswlhq_jgbid bpchar not null,
  xlxswlhq_jgbl1 numeric,
  xlxswlhq_jgybjclid1 bpchar,
  xlxswlhq_whr bpchar,
  xlxswlhq_whrid bpchar,
  xlxswlhq_whsj timestamp,
  xlxswlhq_wlid bpchar not null,
  xlxswlhq_wscgjg numeric,
  xlxswlhq_wsjg numeric,
  xlxswlhq_wsjg1 numeric,
  xlxswlhq_wsjgf numeric,
  xlxswlhq_yxqs timestamp,
  xlxswlhq_yxqz timestamp,
  primary key (xlxswlhq_jgbid, xlxswlhq_wlid)
);

create table xlysb (
  xlysb_xlysid bpchar,
  xlysb_xlysmc bpchar,
  xlysb_xsxh integer,
  xlysb_yszh bpchar
);

create table xlzppj (
  xlzppj_pjcz bpchar,
  xlzppj_pjkd numeric,
  xlzppj_pjnj numeric,
  xlzppj_pjwj numeric,
  xlzppj_pjwlid bpchar,
  xlzppj_qyrq timestamp,
  xlzppj_tybz bpchar
);

create table xlzppjfl (
  xlzppjfl_pjflid bpchar,
  xlzppjfl_pjflmc bpchar
);

create table xlzppjjg (
  xlzppjjg_pjcz bpchar,
  xlzppjjg_pjjg numeric,
  xlzppjjg_pjkd numeric,
  xlzppjjg_pjnj numeric,
  xlzppjjg_pjwj numeric,
  xlzppjjg_yxqs timestamp,
  xlzppjjg_yxqz timestamp
);

create table xsbjxhth (
  xsbjxhth_bjxlxhid bpchar,
  xsbjxhth_xlxhid bpchar
);

create table xsqy (
  xsqy_tybz bpchar,
  xsqy_xsqyid bpchar,
  xsqy_xsqymc bpchar
);

create table xsy (
  xsy_bmid bpchar,
  xsy_gh bpchar,
  xsy_sj bpchar,
  xsy_sjxsybh bpchar,
  xsy_txy bpchar,
  xsy_tybz bpchar,
  xsy_xsqyid bpchar,
  xsy_xsybh bpchar,
  xsy_zjm bpchar
);

create table xzqh (
  xzqh_city bpchar,
  xzqh_county bpchar,
  xzqh_fid bpchar,
  xzqh_province bpchar,
  xzqh_ssjc bpchar,
  xzqh_xzqhid bpchar
);

create table yfjzqj (
  yfjzqj_wlid bpchar,
  yfjzqj_yfjzqh bpchar,
  yfjzqj_yfjzsx numeric,
  yfjzqj_yfjzxx numeric
);

create table ysdw (
  ysdw_gysid bpchar,
  ysdw_tybz bpchar
);

create table ysjd (
  ysjd_tybz bpchar,
  ysjd_ysjdid bpchar,
  ysjd_ysjdmc bpchar,
  ysjd_zjm bpchar
);

create table ysxl (
  ysxl_tybz bpchar,
  ysxl_ysxlid bpchar
);

create table ysxlmx (
  ysxlmx_ysjdid bpchar,
  ysxlmx_ysxlid bpchar
);

create table yxxm (
  yxxm_barqs timestamp,
  yxxm_barqz timestamp,
  yxxm_crmkhid bpchar,
  yxxm_crmkhid2 bpchar,
  yxxm_crmkhid3 bpchar,
  yxxm_crmkhid4 bpchar,
  yxxm_mc bpchar,
  yxxm_txy bpchar,
  yxxm_wfid bpchar,
  yxxm_wfinst bpchar,
  yxxm_wpid bpchar,
  yxxm_xmid bpchar
);

create table zdfxxhggdzb (
  zdfxxhggdzb_xlggid bpchar,
  zdfxxhggdzb_xlxhid bpchar,
  zdfxxhggdzb_zdxlggid bpchar,
  zdfxxhggdzb_zdxlxhid bpchar
);
