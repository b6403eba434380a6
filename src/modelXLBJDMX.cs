/*
 * Maps one line of a quote to the XLXSBJDMX table and keeps in-memory copies of several related
 * setup tables. XLBJDMX carries one string property per column, and its TableMap attribute
 * supplies the SQL the EntityManager base runs: the list query returns all lines of one quote
 * number in XLXSBJDMX_XH order, while the entity, update and delete statements address one line by
 * quote number plus XH. Each cache class overrides FillData to read a whole table from the DBERP
 * database with no filter and publish it through public fields. All but KZXXCache also build
 * DataViews sorted on an ID column so callers can look rows up by key. FillData sets those fields
 * only when the query returns a table, so readers must allow for them being null.
 */
using System;
using System.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.Caching;
using BraraRia.N_MODEL.Page;


namespace BraraRia.SalesQuote
{
    #region 实体对象 

    /// <summary>
    /// 实体
    /// </summary>
    [TableMap(
     DB = "DBERP",
     DbTableName = "XLXSBJDMX",
     Umid = 100860174, IsWorkFlow = false,
     QuerySelSql = @"select XLXSBJDMX_BJDID,XLXSBJDMX_XH, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ, XLXSBJDMX_CPBJ,XLXSBJDMX_BJJE,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_BZ ,XLXSBJDMX_WHRID, XLXSBJDMX_WHR ,XLXSBJDMX_WHSJ from XLXSBJDMX  where  XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID order by XLXSBJDMX_XH",
     DefaultFilter = " ",
     EntitySelSql = @"select XLXSBJDMX_BJDID,XLXSBJDMX_XH, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ, XLXSBJDMX_CPBJ,XLXSBJDMX_BJJE,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_BZ ,XLXSBJDMX_WHRID, XLXSBJDMX_WHR ,XLXSBJDMX_WHSJ from XLXSBJDMX  where  XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID and XLXSBJDMX_XH=:XLXSBJDMX_XH",
     UpdateSql = @"update XLXSBJDMX set 
 XLXSBJDMX_BJDID =:XLXSBJDMX_BJDID,
XLXSBJDMX_XH =:XLXSBJDMX_XH,
XLXSBJDMX_XLXHID =:XLXSBJDMX_XLXHID,
XLXSBJDMX_XLGGID =:XLXSBJDMX_XLGGID,
XLXSBJDMX_XLBZID =:XLXSBJDMX_XLBZID,
XLXSBJDMX_XLYSID =:XLXSBJDMX_XLYSID,
XLXSBJDMX_BJCP =:XLXSBJDMX_BJCP,
XLXSBJDMX_JLDW =:XLXSBJDMX_JLDW,
XLXSBJDMX_BJSL =isnull(:XLXSBJDMX_BJSL,0),
XLXSBJDMX_JGBBJ =isnull(:XLXSBJDMX_JGBBJ,0),
XLXSBJDMX_CPBJ =isnull(:XLXSBJDMX_CPBJ,0),
XLXSBJDMX_BJJE =isnull(:XLXSBJDMX_BJJE,0),
XLXSBJDMX_CLCB =isnull(:XLXSBJDMX_CLCB,0),
XLXSBJDMX_JGBBJJCL =isnull(:XLXSBJDMX_JGBBJJCL,0),
XLXSBJDMX_JGBBJJCE =isnull(:XLXSBJDMX_JGBBJJCE,0),
XLXSBJDMX_BZ =:XLXSBJDMX_BZ,
XLXSBJDMX_WHRID =:XLXSBJDMX_WHRID,
XLXSBJDMX_WHR =:XLXSBJDMX_WHR,
XLXSBJDMX_WHSJ =:XLXSBJDMX_WHSJ 
 where XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID and XLXSBJDMX_XH=:XLXSBJDMX_XH",
     InsertSql = @"insert into XLXSBJDMX( XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ, XLXSBJDMX_CPBJ,XLXSBJDMX_BJJE,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_BZ ,XLXSBJDMX_DZSC,XLXSBJDMX_WHRID, XLXSBJDMX_WHR ,XLXSBJDMX_WHSJ ) values(:XLXSBJDMX_BJDID, :XLXSBJDMX_XH, :XLXSBJDMX_XLXHID, :XLXSBJDMX_XLGGID, :XLXSBJDMX_XLBZID,:XLXSBJDMX_XLYSID,:XLXSBJDMX_BJCP,:XLXSBJDMX_JLDW,:XLXSBJDMX_BJSL,:XLXSBJDMX_JGBBJ, :XLXSBJDMX_CPBJ,:XLXSBJDMX_BJJE,:XLXSBJDMX_CLCB,:XLXSBJDMX_JGBBJJCL,:XLXSBJDMX_JGBBJJCE,:XLXSBJDMX_BZ ,:XLXSBJDMX_DZSC,:XLXSBJDMX_WHRID, :XLXSBJDMX_WHR ,:XLXSBJDMX_WHSJ )",
     DeleteSql = " delete from XLXSBJDMX where  XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID and XLXSBJDMX_XH=:XLXSBJDMX_XH")]
    public class XLBJDMX : EntityManager
    {
        // Marked IsKey. The entity, update and delete SQL match on XLXSBJDMX_BJDID together with
        // this value. UpdateSql uses the same parameters in its SET list and its WHERE clause, so
        // it cannot renumber a line: a changed XH makes the update target the row that already has
        // the new number.
        private string _XLXSBJDMX_XH;
        /// <summary>序号   XLXSBJDMX_XH</summary>
        [ColumnMap(DbField = "XLXSBJDMX_XH", CtrlName = "txtXLXSBJDMX_XH", DbTitle = "序号", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = false, IsKey = true, Length = 8)]
        public string XLXSBJDMX_XH
        {
            get { return _XLXSBJDMX_XH; }
            set { _XLXSBJDMX_XH = value; }
        }
        // Every column, including the NUM and DATE ones, is held as a string. The ColumnMap
        // attribute records each column's database field, control name, title, type, default,
        // nullability and length.
        private string _XLXSBJDMX_XLXHID;
        /// <summary>型号   XLXSBJDMX_XLXHID</summary>
        [ColumnMap(DbField = "XLXSBJDMX_XLXHID", CtrlName = "txtXLXSBJDMX_XLXHID", DbTitle = "型号", Type = FieldType.CHAR, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 40)]
        public string XLXSBJDMX_XLXHID
        {
            get { return _XLXSBJDMX_XLXHID; }
            set { _XLXSBJDMX_XLXHID = value; }
        }
        private string _XLXSBJDMX_XLGGID;
        /// <summary>规格   XLXSBJDMX_XLGGID</summary>
        [ColumnMap(DbField = "XLXSBJDMX_XLGGID", CtrlName = "txtXLXSBJDMX_XLGGID", DbTitle = "规格", Type = FieldType.CHAR, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 60)]
        public string XLXSBJDMX_XLGGID
        {
            get { return _XLXSBJDMX_XLGGID; }
            set { _XLXSBJDMX_XLGGID = value; }
        }
        private string _XLXSBJDMX_XLBZID;
        /// <summary>标准   XLXSBJDMX_XLBZID</summary>
        [ColumnMap(DbField = "XLXSBJDMX_XLBZID", CtrlName = "cbxXLXSBJDMX_XLBZID", DbTitle = "标准", Type = FieldType.ENM, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 10)]
        public string XLXSBJDMX_XLBZID
        {
            get { return _XLXSBJDMX_XLBZID; }
            set { _XLXSBJDMX_XLBZID = value; }
        }
        private string _XLXSBJDMX_XLYSID;
        /// <summary>颜色   XLXSBJDMX_XLYSID</summary>
        [ColumnMap(DbField = "XLXSBJDMX_XLYSID", CtrlName = "cbxXLXSBJDMX_XLYSID", DbTitle = "颜色", Type = FieldType.ENM, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 10)]
        public string XLXSBJDMX_XLYSID
        {
            get { return _XLXSBJDMX_XLYSID; }
            set { _XLXSBJDMX_XLYSID = value; }
        }
        private string _XLXSBJDMX_BJCP;
        /// <summary>报价产品   XLXSBJDMX_BJCP</summary>
        [ColumnMap(DbField = "XLXSBJDMX_BJCP", CtrlName = "txtXLXSBJDMX_BJCP", DbTitle = "报价产品", Type = FieldType.CHAR, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 250)]
        public string XLXSBJDMX_BJCP
        {
            get { return _XLXSBJDMX_BJCP; }
            set { _XLXSBJDMX_BJCP = value; }
        }
        private string _XLXSBJDMX_JLDW;
        /// <summary>计量单位   XLXSBJDMX_JLDW</summary>
        [ColumnMap(DbField = "XLXSBJDMX_JLDW", CtrlName = "cbxXLXSBJDMX_JLDW", DbTitle = "计量单位", Type = FieldType.ENM, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_JLDW
        {
            get { return _XLXSBJDMX_JLDW; }
            set { _XLXSBJDMX_JLDW = value; }
        }
        // For this numeric column and the next six, InsertSql passes the parameter as given, while
        // UpdateSql wraps it in isnull(...,0). A line updated with a null quantity is therefore
        // stored with 0, whereas an insert with a null quantity stores null.
        private string _XLXSBJDMX_BJSL;
        /// <summary>报价数量   XLXSBJDMX_BJSL</summary>
        [ColumnMap(DbField = "XLXSBJDMX_BJSL", CtrlName = "txtXLXSBJDMX_BJSL", DbTitle = "报价数量", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_BJSL
        {
            get { return _XLXSBJDMX_BJSL; }
            set { _XLXSBJDMX_BJSL = value; }
        }
        private string _XLXSBJDMX_JGBBJ;
        /// <summary>价格表表价   XLXSBJDMX_JGBBJ</summary>
        [ColumnMap(DbField = "XLXSBJDMX_JGBBJ", CtrlName = "txtXLXSBJDMX_JGBBJ", DbTitle = "价格表表价", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_JGBBJ
        {
            get { return _XLXSBJDMX_JGBBJ; }
            set { _XLXSBJDMX_JGBBJ = value; }
        }
        private string _XLXSBJDMX_CPBJ;
        /// <summary>报价   XLXSBJDMX_CPBJ</summary>
        [ColumnMap(DbField = "XLXSBJDMX_CPBJ", CtrlName = "txtXLXSBJDMX_CPBJ", DbTitle = "报价", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_CPBJ
        {
            get { return _XLXSBJDMX_CPBJ; }
            set { _XLXSBJDMX_CPBJ = value; }
        }
        private string _XLXSBJDMX_BJJE;
        /// <summary>报价金额   XLXSBJDMX_BJJE</summary>
        [ColumnMap(DbField = "XLXSBJDMX_BJJE", CtrlName = "txtXLXSBJDMX_BJJE", DbTitle = "报价金额", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_BJJE
        {
            get { return _XLXSBJDMX_BJJE; }
            set { _XLXSBJDMX_BJJE = value; }
        }
        private string _XLXSBJDMX_CLCB;
        /// <summary>线缆材料成本   XLXSBJDMX_CLCB</summary>
        [ColumnMap(DbField = "XLXSBJDMX_CLCB", CtrlName = "txtXLXSBJDMX_CLCB", DbTitle = "线缆材料成本", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_CLCB
        {
            get { return _XLXSBJDMX_CLCB; }
            set { _XLXSBJDMX_CLCB = value; }
        }
        // The title marks this as a percentage; the value is stored as set, with the same
        // update-time default of 0 for null.
        private string _XLXSBJDMX_JGBBJJCL;
        /// <summary>价格表表价价差率(%)   XLXSBJDMX_JGBBJJCL</summary>
        [ColumnMap(DbField = "XLXSBJDMX_JGBBJJCL", CtrlName = "txtXLXSBJDMX_JGBBJJCL", DbTitle = "价格表表价价差率(%)", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_JGBBJJCL
        {
            get { return _XLXSBJDMX_JGBBJJCL; }
            set { _XLXSBJDMX_JGBBJJCL = value; }
        }
        private string _XLXSBJDMX_JGBBJJCE;
        /// <summary>价格表表价价差额   XLXSBJDMX_JGBBJJCE</summary>
        [ColumnMap(DbField = "XLXSBJDMX_JGBBJJCE", CtrlName = "txtXLXSBJDMX_JGBBJJCE", DbTitle = "价格表表价价差额", Type = FieldType.NUM, DefaultValue = "0", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_JGBBJJCE
        {
            get { return _XLXSBJDMX_JGBBJJCE; }
            set { _XLXSBJDMX_JGBBJJCE = value; }
        }
        private string _XLXSBJDMX_BZ;
        /// <summary>备注   XLXSBJDMX_BZ</summary>
        [ColumnMap(DbField = "XLXSBJDMX_BZ", CtrlName = "txtXLXSBJDMX_BZ", DbTitle = "备注", Type = FieldType.CHAR, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 250)]
        public string XLXSBJDMX_BZ
        {
            get { return _XLXSBJDMX_BZ; }
            set { _XLXSBJDMX_BZ = value; }
        }
        // DZSC appears only in InsertSql. Neither select statement reads it back, and UpdateSql
        // leaves the column as it was, so a value changed after the insert is not written by the
        // update.
        private string _XLXSBJDMX_DZSC;
        /// <summary>定制生产   XLXSBJDMX_DZSC</summary>
        [ColumnMap(DbField = "XLXSBJDMX_DZSC", CtrlName = "txtXLXSBJDMX_DZSC", DbTitle = "定制生产", Type = FieldType.CHAR, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 1)]
        public string XLXSBJDMX_DZSC
        {
            get { return _XLXSBJDMX_DZSC; }
            set { _XLXSBJDMX_DZSC = value; }
        }
        private string _XLXSBJDMX_WHR;
        /// <summary>维护人   XLXSBJDMX_WHR</summary>
        [ColumnMap(DbField = "XLXSBJDMX_WHR", CtrlName = "txtWHR", DbTitle = "维护人", Type = FieldType.CHAR, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 30)]
        public string XLXSBJDMX_WHR
        {
            get { return _XLXSBJDMX_WHR; }
            set { _XLXSBJDMX_WHR = value; }
        }
        private string _XLXSBJDMX_WHRID;
        /// <summary>维护人工号   XLXSBJDMX_WHRID</summary>
        [ColumnMap(DbField = "XLXSBJDMX_WHRID", CtrlName = "txtWHRID", DbTitle = "维护人工号", Type = FieldType.CHAR3, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 10)]
        public string XLXSBJDMX_WHRID
        {
            get { return _XLXSBJDMX_WHRID; }
            set { _XLXSBJDMX_WHRID = value; }
        }
        private string _XLXSBJDMX_WHSJ;
        /// <summary>维护时间   XLXSBJDMX_WHSJ</summary>
        [ColumnMap(DbField = "XLXSBJDMX_WHSJ", CtrlName = "datWHSJ", DbTitle = "维护时间", Type = FieldType.DATE, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 8)]
        public string XLXSBJDMX_WHSJ
        {
            get { return _XLXSBJDMX_WHSJ; }
            set { _XLXSBJDMX_WHSJ = value; }
        }
        // This is the only parameter of the list query. With XLXSBJDMX_XH it forms the row match
        // in the entity, update and delete SQL, although its ColumnMap sets IsKey to false.
        private string _XLXSBJDMX_BJDID;
        /// <summary>报价单号   XLXSBJDMX_BJDID</summary>
        [ColumnMap(DbField = "XLXSBJDMX_BJDID", CtrlName = "txtBJDID", DbTitle = "报价单号", Type = FieldType.CHAR3, DefaultValue = "", IsAllowNull = true, IsKey = false, Length = 20)]
        public string XLXSBJDMX_BJDID
        {
            get { return _XLXSBJDMX_BJDID; }
            set { _XLXSBJDMX_BJDID = value; }
        }
    }
    #endregion
    #region 缓存
    /// <summary>
    /// Loads all of XLXSBJFL into memory and exposes it both as a table and as a view sorted by
    /// XLXSBJFL_BJFLID.
    /// </summary>
    internal class BJFLCache : DbDataCacheBase
    {
        /// <summary>
        /// Holds the whole table as loaded; it is null until a fill returns a table.
        /// </summary>
        public DataTable dtXLXSBJFL;
        /// <summary>
        /// Sorted on XLXSBJFL_BJFLID, so DataView.Find or FindRows can locate rows by that ID
        /// without scanning dtXLXSBJFL. The view reads the same rows as the table.
        /// </summary>
        public DataView dvXLXSBJFLBy_BJFLID;

        /// <summary>
        /// The first base argument names the same DBERP database that FillData opens and that the
        /// entity's TableMap uses.
        /// </summary>
        public BJFLCache() : base("DBERP", "CYVILIA_N_XLXSBJ_XLXSBJFL", "XLXSBJFL") { }

        /// <summary>
        /// Rebuilds the table field and then the view field from one query over the whole table.
        /// </summary>
        protected override void FillData(string subKey)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            // The column list is explicit, so a column added to XLXSBJFL reaches callers only
            // after it is added here.
            sql.Add(@"select XLXSBJFL_BJFLID,XLXSBJFL_BJFLMC,XLXSBJFL_QYRQ,XLXSBJFL_TYBZ,XLXSBJFL_TYRQ,XLXSBJFL_BZ,
                             XLXSBJFL_WHR,XLXSBJFL_WHRID,XLXSBJFL_WHSJ,XLXSBJFL_XSQYIDS,XLXSBJFL_JGBTJYSS,XLXSBJFL_MRCKC,
                             XLXSBJFL_JGBIDS,XLXSBJFL_CPMLID,XLXSBJFL_XSJGBJJ,XLXSBJFL_XSJGBBJJCE,XLXSBJFL_BJJCLLX,XLXSBJFL_JSJJCLLX,
                             XLXSBJFL_LJJCLLX,XLXSBJFL_TZCLHQ,XLXSBJFL_TZWLHQ,XLXSBJFL_TZJGBBJ,XLXSBJFL_TZBJBJBB,XLXSBJFL_XSTZCPBJ,
                             XLXSBJFL_XSTZBJJE,XLXSBJFL_SDJGBCLHQFW,XLXSBJFL_BJDHQLY,XLXSBJFL_BJCPFZJS,XLXSBJFL_XHABJCSDP,
                             XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,XLXSBJFL_MXBH,XLXSBJFL_TBJCLID,XLXSBJFL_LBJCLID,
                             XLXSBJFL_ZLGZCLS,XLXSBJFL_BJDYBJTXS,XLXSBJFL_XJDYBJTXS,XLXSBJFL_BJQSTXS,XLXSBJFL_CPBJMRXSWS,XLXSBJFL_XTCPBJYZ,
                             XLXSBJFL_ZDXJGS,XLXSBJFL_XSZDXJ,XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JLRBJCP,XLXSBJFL_JGBBJBM,XLXSBJFL_XSCPBJXJ,
                             XLXSBJFL_JLBJDHQ,XLXSBJFL_XHGGYMHJS,XLXSBJFL_XSXH,XLXSBJFL_BJFLTZM,XLXSBJFL_LJJCLPLTJFW,XLXSBJFL_ST,
                             XLXSBJFL_BABZFGDY,XLXSBJFL_JMBGSYZID,XLXSBJFL_TZQCPBJGS,XLXSBJFL_XSYXJ,XLXSBJFL_XSXLBZMS,XLXSBJFL_TZBJDHQLJ,
                             XLXSBJFL_TZBJ,XLXSBJFL_JGMBGRPID,XLXSBJFL_ZDXJJCLXX,XLXSBJFL_ZDXJJCLTXS,XLXSBJFL_BJLJJCLLX,XLXSBJFL_JSJBM,XLXSBJFL_JSJXSWS,XLXSBJFL_CJGS,
                             XLXSBJFL_XSYZ,XLXSBJFL_XSYSCP,XLXSBJFL_ZDXJQZBJDFL,XLXSBJFL_TLJTZGXQTCL,XLXSBJFL_BJDHQLJBM,XLXSBJFL_ABJDHQJSBJ,XLXSBJFL_FJGBCPBJSBJ,XLXSBJFL_JMBGSBM,
                             XLXSBJFL_BJBM,XLXSBJFL_XSTZZDXJ,XLXSBJFL_JSJGS,XLXSBJFL_JJZJGBXH,XLXSBJFL_YXJJCLLX,XLXSBJFL_XSFBH,XLXSBJFL_XSYLRYZID,XLXSBJFL_XSYKJJGHJ,XLXSBJFL_XSYKJJGLM,XLXSBJFL_XSLSBJ,
                             XLXSBJFL_JGBBJZDWPID,XLXSBJFL_CPBJZDWPID,XLXSBJFL_LRBJCPWPID,XLXSBJFL_TZYLBL,XLXSBJFL_MYHSSX,XLXSBJFL_BJJCLBJRQDWCP,XLXSBJFL_LJJCLBJRQDWCP,XLXSBJFL_ZDXJJCLBJRQDWCP ");
            sql.Add(" from XLXSBJFL ");
            // where 1=1 adds no filter, so every row is cached and any filtering by status columns
            // is left to the callers.
            sql.Add(" where 1=1 ");

            // ClassId and SqlId are set on the builder before OpenDataSet runs it. Each cache uses
            // its own class string and the SqlId FillData_1.
            sql.ClassId = "CYVILIA_N_XLXSBJ.BJFLCache";
            sql.SqlId = "FillData_1";

            DataSet ds = db.OpenDataSet(sql);
            // If no table comes back, both fields keep their earlier values, which are null on a
            // first fill.
            if (ds.Tables.Count > 0)
            {
                // The first table of the returned set is kept by reference; the view below sorts
                // this same object.
                dtXLXSBJFL = ds.Tables[0];

                // The empty row filter and CurrentRows show every current row. The view is built
                // after the table is assigned so that it wraps the table just cached.
                dvXLXSBJFLBy_BJFLID = new DataView(dtXLXSBJFL, "", "XLXSBJFL_BJFLID", DataViewRowState.CurrentRows);
            }
        }
    }

    /// <summary>
    /// Follows the same load pattern as BJFLCache, for XLXSBJFLJSLM.
    /// </summary>
    internal class BJFLJSLMCache : DbDataCacheBase
    {
        public DataTable dtXLXSBJFLJSLM;
        /// <summary>
        /// Sorted only on XLXSBJFLJSLM_BJFLID, so FindRows with one BJFLID returns every row
        /// carrying it, whatever the other four columns hold.
        /// </summary>
        public DataView dvXLXSBJFLJSLMLBy_BJFLID;

        public BJFLJSLMCache() : base("DBERP", "CYVILIA_N_XLXSBJ_XLXSBJFLJSLM", "XLXSBJFLJSLM") { }

        protected override void FillData(string subKey)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            sql.Add("select XLXSBJFLJSLM_BJFLID,XLXSBJFLJSLM_JSLX,XLXSBJFLJSLM_LMLX,XLXSBJFLJSLM_LMID,XLXSBJFLJSLM_YCBZ");
            sql.Add(" from XLXSBJFLJSLM ");
            sql.Add(" where 1=1 ");

            sql.ClassId = "CYVILIA_N_XLXSBJ.BJFLJSLMCache";
            sql.SqlId = "FillData_1";

            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables.Count > 0)
            {
                dtXLXSBJFLJSLM = ds.Tables[0];

                dvXLXSBJFLJSLMLBy_BJFLID = new DataView(dtXLXSBJFLJSLM, "", "XLXSBJFLJSLM_BJFLID", DataViewRowState.CurrentRows);
            }
        }
    }

    /// <summary>
    /// Caches the BJFLID–YZID pairs of XLXSBJFLYZ.
    /// </summary>
    internal class BJFLYZCache : DbDataCacheBase
    {
        public DataTable dtXLXSBJFLYZ;
        /// <summary>
        /// A FindRows call on one BJFLID yields every YZID paired with it; no row means none are
        /// paired.
        /// </summary>
        public DataView dvXLXSBJFLYZBy_BJFLID;

        public BJFLYZCache() : base("DBERP", "CYVILIA_N_XLXSBJ_XLXSBJFLYZ", "XLXSBJFLYZ") { }

        protected override void FillData(string subKey)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            sql.Add("select XLXSBJFLYZ_BJFLID,XLXSBJFLYZ_YZID ");
            sql.Add(" from XLXSBJFLYZ ");
            sql.Add(" where 1=1 ");

            sql.ClassId = "CYVILIA_N_XLXSBJ.BJFLYZCache";
            sql.SqlId = "FillData_1";

            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables.Count > 0)
            {
                dtXLXSBJFLYZ = ds.Tables[0];

                dvXLXSBJFLYZBy_BJFLID = new DataView(dtXLXSBJFLYZ, "", "XLXSBJFLYZ_BJFLID", DataViewRowState.CurrentRows);
            }
        }
    }

    /// <summary>
    /// Caches all of XLXSJGB with three sorted views over the one table, so a single copy of the
    /// rows serves lookups by MXBH, by JGBID, or by both.
    /// </summary>
    internal class JGBMLCache : DbDataCacheBase
    {
        public DataTable dtJGBML;
        public DataView dvJGBMLBy_MXBH;
        public DataView dvJGBMLBy_IDMX;
        public DataView dvJGBMLBy_JGBID;

        public JGBMLCache() : base("DBERP", "CYVILIA_N_XLXSBJ_XLXSJGB", "XLXSJGB") { }

        protected override void FillData(string subKey)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            sql.Add(@"select XLXSJGB_JGBID,XLXSJGB_YXQS,XLXSJGB_YXQZ,XLXSJGB_BZ,XLXSJGB_WHRID,XLXSJGB_WHR,XLXSJGB_WHSJ,XLXSJGB_MXBH,
                             XLXSJGB_TJYS,XLXSJGB_JGBIDS,XLXSJGB_XSQYIDS,XLXSJGB_JGBMC,XLXSJGB_JGCIDS,XLXSJGB_CPMLID,XLXSJGB_BJLY,XLXSJGB_JSBLFS,
                             XLXSJGB_JJLY,XLXSJGB_TJRGH,XLXSJGB_TJZT,XLXSJGB_TJKSSJ,XLXSJGB_TJWCSJ,XLXSJGB_JSGS,XLXSJGB_WSJGJSLY,XLXSJGB_ZZSL,XLXSJGB_MXPXFS ");
            sql.Add(" from XLXSJGB ");
            sql.Add(" where 1=1 ");

            sql.ClassId = "CYVILIA_N_XLXSBJ.JGBMLCache";
            sql.SqlId = "FillData_1";

            // The three views are rebuilt together on each fill that returns a table, so they
            // always share dtJGBML.
            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables.Count > 0)
            {
                dtJGBML = ds.Tables[0];

                // Sorted on XLXSJGB_MXBH alone, so FindRows with one MXBH returns every XLXSJGB
                // row that carries it.
                dvJGBMLBy_MXBH = new DataView(dtJGBML, "", "XLXSJGB_MXBH", DataViewRowState.CurrentRows);
                // This sort key has two columns, so Find or FindRows on this view needs both
                // values in that order, for example new object[] { jgbid, mxbh }. Swapped values
                // will not match.
                dvJGBMLBy_IDMX = new DataView(dtJGBML, "", "XLXSJGB_JGBID,XLXSJGB_MXBH", DataViewRowState.CurrentRows);
                // Sorted on XLXSJGB_JGBID alone for lookups where only the JGBID is known.
                dvJGBMLBy_JGBID = new DataView(dtJGBML, "", "XLXSJGB_JGBID", DataViewRowState.CurrentRows);
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as BJFLYZCache, for the JGBID–YZID pairs of XLXSJGBYZ.
    /// </summary>
    internal class JGBYZCache : DbDataCacheBase
    {
        public DataTable dtXLXSJGBYZ;
        /// <summary>
        /// FindRows on one JGBID returns every YZID row linked to it.
        /// </summary>
        public DataView dvXLXSJGBYZBy_JGBID;

        public JGBYZCache() : base( "DBERP", "CYVILIA_N_XLXSBJ_XLXSJGBYZ", "XLXSJGBYZ") { }

        protected override void FillData(string subKey)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            sql.Add("select XLXSJGBYZ_JGBID,XLXSJGBYZ_YZID ");
            sql.Add(" from XLXSJGBYZ ");
            sql.Add(" where 1=1 ");

            sql.ClassId = "CYVILIA_N_XLXSBJ.JGBYZCache";
            sql.SqlId = "FillData_1";

            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables.Count > 0)
            {
                dtXLXSJGBYZ = ds.Tables[0];

                dvXLXSJGBYZBy_JGBID = new DataView(dtXLXSJGBYZ, "", "XLXSJGBYZ_JGBID", DataViewRowState.CurrentRows);
            }
        }
    }

    /// <summary>
    /// Unlike the other caches, it keeps the whole DataSet and builds no view, so row order comes
    /// only from the ORDER BY in FillData.
    /// </summary>
    internal class KZXXCache : DbDataCacheBase
    {
        public DataSet dsXLXSBJKZXXSZ;

        public KZXXCache() : base( "DBERP", "CYVILIA_N_XLXSBJ_XLXSBJKZXXSZ", "XLXSBJKZXXSZ") { }
        protected override void FillData(string subKey)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            // isnull turns a null XLXSBJKZXXSZ_BT into 'N', and the alias means callers read this
            // column as BT rather than by its table name. For example, a row with BT null comes
            // back as 'N', and one with 'Y' stays 'Y'.
            sql.Add("select XLXSBJKZXXSZ_MC, XLXSBJKZXXSZ_SJLX, XLXSBJKZXXSZ_DYZD, isnull(XLXSBJKZXXSZ_BT,'N') as BT, XLXSBJKZXXSZ_SRFS, ");
            sql.Add("XLXSBJKZXXSZ_MJLB,XLXSBJKZXXSZ_MJSQL,XLXSBJKZXXSZ_WIDTH, XLXSBJKZXXSZ_ROWS, XLXSBJKZXXSZ_JLDW,XLXSBJKZXXSZ_QSZ, ");
            sql.Add("XLXSBJKZXXSZ_WHBZ,XLXSBJKZXXSZ_XSBZ,XLXSBJKZXXSZ_SYBJFLID,XLXSBJKZXXSZ_ZWCXTJ ");
            sql.Add("from XLXSBJKZXXSZ ");
            sql.Add("where 1=1 ");
            // Rows sort by XLXSBJKZXXSZ_BJSX, then by XLXSBJKZXXSZ_BH. For example, a row with
            // BJSX 1 and BH 5 comes before one with BJSX 2 and BH 1.
            sql.Add("order by XLXSBJKZXXSZ_BJSX, XLXSBJKZXXSZ_BH ");

            sql.ClassId = "CYVILIA_N_XLXSBJ.KZXXCache";
            sql.SqlId = "FillData_1";

            DataSet ds = db.OpenDataSet(sql);
            // If no table comes back, the field keeps its previous DataSet, which is null on a
            // first fill.
            if (ds.Tables.Count > 0)
            {
                dsXLXSBJKZXXSZ = ds;
            }
        }
    }
    #endregion
}
