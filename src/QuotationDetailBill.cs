/*
 * Maps one line of a sales quotation to table XLXSBJDMX in the DBERP database and supplies the SQL
 * that the EntityObject base runs to list, insert, update and delete such lines. SetQuerySql
 * builds one filtered, optionally paged select. It joins each line to its twenty adjustment
 * factors, its price-table factors, its product catalog, its material ratios and, on request, a
 * second quote for comparison; the filter and paging properties must be set before it runs.
 * Inserting and Updating normalize every row's numeric fields through SetNullToZero, assign
 * missing sequence numbers through GetNewNo and validate the row. Inserted, Updated and Deleted
 * then keep the side tables, keyed by quote id and sequence number, in step with the line. BJDID
 * must hold the quote id before any of these run, because the query, the key assignment and every
 * side-table write read it.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL.BaseClass;
using BraraRia.N_MODEL.Page;
using BraraRia.N_W8.Workflow;


namespace BraraRia.SalesQuote
{
    /// <summary>
    /// The EntityType attribute names the database and table that the EntityObject base works
    /// against. Inserted, Updated and Deleted open the same "DBERP" database by name, so a change
    /// to one must be made in both places.
    /// </summary>
    [EntityType(Db = "DBERP", Table = "XLXSBJDMX", IsWf = false, IsWhr = true,
       WhrPrefix = "XLXSBJDMX", IsAttach = false)]
    public class QuotationDetailBill : EntityObject
    {
        #region 字段定义

        //报价列表
        private String _BJDID;
        /// <summary>
        /// Quote id shared by every line in the set. SetQuerySql binds it as :XLXSBJDMX_BJDID,
        /// Inserting and Updating copy it into the key field, and GetNewNo numbers lines within it.
        /// ScriptIgnore keeps it out of JavaScriptSerializer output.
        /// </summary>
        [ScriptIgnore()]
        public string BJDID
        {
            get { return _BJDID; }
            set { _BJDID = value; }
        }
        private string _XH;
        /// <summary>
        /// ScriptIgnore keeps this out of JavaScriptSerializer output. The SQL in this class takes
        /// the line's sequence number from XLXSBJDMX_XH, not from this property.
        /// </summary>
        [ScriptIgnore()]
        public String XH
        {
            get { return _XH; }
            set { _XH = value; }
        }
        /// <summary>
        /// One-based page number. At 0, the default, or at any negative value, SetQuerySql adds no
        /// RNum range and returns every matching row.
        /// </summary>
        private int _curPageIndex = 0;
        public int curPageIndex
        {
            set { _curPageIndex = value; }
            get { return _curPageIndex; }
        }
        /// <summary>
        /// Rows per page, used only when curPageIndex is above 0. Page 3 with size 20 selects RNum
        /// 41 to 60. A size of 0 with a positive page gives the range 1 to 0, which selects
        /// nothing.
        /// </summary>
        private int _curPageSize = 0;
        public int curPageSize
        {
            set { _curPageSize = value; }
            get { return _curPageSize; }
        }
        /// <summary>
        /// SetQuerySql reads this only to round TZHDJ. It uses 5 when the value is null or empty
        /// and clamps the parsed number to 0..8, so "12" rounds to 8 places and "-1" to 0.
        /// </summary>
        public string sBJU002 = "5"; //报价金额保留小数位数
        //筛选条件
        private string _sCPCFXLBZ = "";
        /// <summary>
        /// Comma-separated standard ids that the comparison with sBZBJDIDFilter treats as a single
        /// standard: every listed id is rewritten to the first entry on both sides of the match.
        /// When empty, standards are compared as stored. It has no effect unless sBZBJDIDFilter is
        /// set.
        /// </summary>
        public string sCPCFXLBZ
        {
            set { _sCPCFXLBZ = value; }
            get { return _sCPCFXLBZ; }
        }
        private string _sXSSXFilter = "";
        /// <summary>
        /// Display-order filter. The text is converted with StrToFloat and compared for equality
        /// with XLXSBJDMX_XSSX.
        /// </summary>
        public string sXSSXFilter
        {
            set { _sXSSXFilter = value; }
            get { return _sXSSXFilter; }
        }
        private string _sXLXHIDFilter = "";
        /// <summary>
        /// Model filter. A leading or trailing % turns the test into LIKE with the text as the
        /// pattern; without one, the test is an exact match. The text is bound as a 40-character
        /// string parameter.
        /// </summary>
        public string sXLXHIDFilter
        {
            set { _sXLXHIDFilter = value; }
            get { return _sXLXHIDFilter; }
        }
        private string _sXLGGIDFilter = "";
        /// <summary>
        /// Spec filter with two forms. Text that contains '-' is read as a numeric range on the
        /// cross-section value of the replacement spec. Any other text is treated like the model
        /// filter: a % pattern or an exact id.
        /// </summary>
        public string sXLGGIDFilter
        {
            set { _sXLGGIDFilter = value; }
            get { return _sXLGGIDFilter; }
        }
        private string _sXLBZIDFilter = "";
        /// <summary>
        /// Standard filter. It matches either the line's standard id or the joined XLBZ_XLBZLXMC
        /// name, both under the same % rule.
        /// </summary>
        public string sXLBZIDFilter
        {
            set { _sXLBZIDFilter = value; }
            get { return _sXLBZIDFilter; }
        }
        private string _sDYDJIDFilter = "";
        /// <summary>
        /// Filter on XLXSBJDMX_DYDJID under the same % rule as the model filter.
        /// </summary>
        public string sDYDJIDFilter
        {
            set { _sDYDJIDFilter = value; }
            get { return _sDYDJIDFilter; }
        }
        private string _sXLYSIDFilter = "";
        /// <summary>
        /// Filter that matches either XLXSBJDMX_XLYSID or the joined XLYSB_XLYSMC name, both under
        /// the % rule.
        /// </summary>
        public string sXLYSIDFilter
        {
            set { _sXLYSIDFilter = value; }
            get { return _sXLYSIDFilter; }
        }
        private string _sBJCPFilter = "";
        /// <summary>
        /// Filter on XLXSBJDMX_BJCP under the % rule, bound as a 150-character string.
        /// </summary>
        public string sBJCPFilter
        {
            set { _sBJCPFilter = value; }
            get { return _sBJCPFilter; }
        }
        private string _sJGBBJFilter = "";
        /// <summary>
        /// Exact numeric match on XLXSBJDMX_JGBBJ after StrToFloat. There is no pattern or range
        /// form.
        /// </summary>
        public string sJGBBJFilter
        {
            set { _sJGBBJFilter = value; }
            get { return _sJGBBJFilter; }
        }
        private string _sBZBJDIDFilter = "";
        /// <summary>
        /// Id of a second quote to compare against. When it is set, SetQuerySql joins three grouped
        /// views of that quote's lines and sets CPCF, CPSLCF and GGSLCF to 'Y' where a match
        /// exists; when it is empty, all three columns are the constant 'N'.
        /// </summary>
        public string sBZBJDIDFilter
        {
            set { _sBZBJDIDFilter = value; }
            get { return _sBZBJDIDFilter; }
        }
        private string _sZDXJJCLFilter = "";
        /// <summary>
        /// Comparison on XLXSBJDMX_ZDXJJCL, written as an optional operator (&gt;=, &gt;, &lt;=,
        /// &lt; or =) followed by a number. For example "&gt;=5" keeps rows whose value is at least
        /// 5, and a bare "5" tests equality.
        /// </summary>
        public string sZDXJJCLFilter
        {
            set { _sZDXJJCLFilter = value; }
            get { return _sZDXJJCLFilter; }
        }
        private string _sCPMLFilter = "";
        /// <summary>
        /// Catalog-name filter. The literal "空" selects rows whose XLXSBJDMX_CPMLMC is null or
        /// blank; any other text follows the % rule.
        /// </summary>
        public string sCPMLFilter
        {
            set { _sCPMLFilter = value; }
            get { return _sCPMLFilter; }
        }
        private string _sZHCPMLFilter = "";
        /// <summary>
        /// Combined-catalog filter on XLXSBJDMX_ZHCPMLMC. It handles "空" and the % rule the same
        /// way as sCPMLFilter.
        /// </summary>
        public string sZHCPMLFilter
        {
            set { _sZHCPMLFilter = value; }
            get { return _sZHCPMLFilter; }
        }
        private string _sXSYZJEFilter = "";
        /// <summary>
        /// Comma-separated factor column suffixes. For each one, SetQuerySql adds a computed amount
        /// column TZYZJE_&lt;suffix&gt;. A suffix has to name one of the inner columns TZYZ_BJ01 to
        /// TZYZ_BJ20, for example BJ05, so that TZYZ_&lt;suffix&gt; resolves.
        /// </summary>
        public string sXSYZJEFilter
        {
            set { _sXSYZJEFilter = value; }
            get { return _sXSYZJEFilter; }
        }
        private string _sBZFilter = "";
        /// <summary>
        /// Remark filter on XLXSBJDMX_BZ under the % rule, bound as a 250-character string.
        /// </summary>
        public string sBZFilter
        {
            set { _sBZFilter = value; }
            get { return _sBZFilter; }
        }

        /// <summary>
        /// First half of the composite key. Inserting and Updating overwrite it with BJDID, so any
        /// value set directly is replaced before the row is written. Like every mapped property
        /// below, it reads through GetField and trims, so numeric columns also come back as strings
        /// and trailing blanks are dropped.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_BJDID", DbTitle = "报价单号", IsKey = true, DbType = TGtdbType.gtString, Len = 20, IsNullable = false, DefValue = "", CtlName = "txtXLXSBJDMX_BJDID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_BJDID
        {
            get { return GetField("XLXSBJDMX_BJDID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJDID", value); }
        }
     
        /// <summary>
        /// Second half of the key, unique within one quote. Inserting assigns the next free number
        /// when the value is "0", while Updating rejects "0". Changing it on a loaded row renumbers
        /// the line, because the update finds the row through OLD_XLXSBJDMX_XH rather than through
        /// this value.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_XH", DbTitle = "序号", IsKey = true, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = false, DefValue = "0", CtlName = "txtXLXSBJDMX_XH", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_XH
        {
            get { return GetField("XLXSBJDMX_XH").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XH", value); }
        }

        /// <summary>
        /// The key the row had when it was read. SetQuerySql selects XLXSBJDMX_XH under this alias,
        /// and SetInsertSql copies XH into it. SetUpdateSql and Updated find the row by this value,
        /// so it has to keep the stored sequence number until the update has run.
        /// </summary>
        [DataMember(DbField = "OLD_XLXSBJDMX_XH", DbTitle = "原序号", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtOLD_XH", PrintVisible = false, CtlType = FieldType.NUMERIC)]
        public string OLD_XLXSBJDMX_XH
        {
            get { return GetField("OLD_XLXSBJDMX_XH").ToString().Trim(); }
            set { SetField("OLD_XLXSBJDMX_XH", value); }
        }

        /// <summary>
        /// Display order. The query numbers rows for paging by this column and then by XH. A value
        /// of "0" is replaced by the quote's next number on both insert and update.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_XSSX", DbTitle = "显示序号", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = false, DefValue = "0", CtlName = "txtXLXSBJDMX_XSSX", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_XSSX
        {
            get { return GetField("XLXSBJDMX_XSSX").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XSSX", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_XLXHID", DbTitle = "型号", IsKey = false, DbType = TGtdbType.gtString, Len = 40, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_XLXHID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_XLXHID
        {
            get { return GetField("XLXSBJDMX_XLXHID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XLXHID", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_XLGGID", DbTitle = "规格", IsKey = false, DbType = TGtdbType.gtString, Len = 60, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_XLGGID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_XLGGID
        {
            get { return GetField("XLXSBJDMX_XLGGID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XLGGID", value); }
        }
     
        /// <summary>
        /// On load the inner select replaces this with "id|id|type name" for the combo control, so
        /// after a query it does not hold the bare column value.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_XLBZID", DbTitle = "标准", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "cbxXLXSBJDMX_XLBZID", CtlType = FieldType.COMBOX)]
        public string XLXSBJDMX_XLBZID
        {
            get { return GetField("XLXSBJDMX_XLBZID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XLBZID", value); }
        }
     
        /// <summary>
        /// Filled only from the XLBZ join. It is not part of the insert or update statements.
        /// </summary>
        [DataMember(DbField = "XLBZ_XLBZMS", DbTitle = "线缆标准描述", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "cbxXLBZ_XLBZMS", CtlType = FieldType.COMBOX)]
        public string XLBZ_XLBZMS
        {
            get { return GetField("XLBZ_XLBZMS").ToString().Trim(); }
            set { SetField("XLBZ_XLBZMS", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_DYDJID", DbTitle = "电压等级", IsKey = false, DbType = TGtdbType.gtString, Len = 20, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_DYDJID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_DYDJID
        {
            get { return GetField("XLXSBJDMX_DYDJID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_DYDJID", value); }
        }
     
        /// <summary>
        /// Loaded as "id|name". Before writing, Inserting and Updating keep only the part before
        /// the first '|'.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_XLYSID", DbTitle = "颜色", IsKey = false, DbType = TGtdbType.gtString, Len = 50, IsNullable = true, DefValue = "", CtlName = "cbxXLXSBJDMX_XLYSID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_XLYSID
        {
            get { return GetField("XLXSBJDMX_XLYSID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XLYSID", value); }
        }
     
        /// <summary>
        /// When the quote setting SalesReportInfo is "Y", a blank value is filled on load from the
        /// XLXSBJDFKMX row that has the same quote id and sequence number.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_WLID", DbTitle = "物料ID", IsKey = false, DbType = TGtdbType.gtString, Len = 20, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_WLID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_WLID
        {
            get { return GetField("XLXSBJDMX_WLID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_WLID", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_ZHCPMLMC", DbTitle = "组合产品目录名称", IsKey = false, DbType = TGtdbType.gtString, Len = 100, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_ZHCPMLMC", CtlType = FieldType.COMBOX)]
        public string XLXSBJDMX_ZHCPMLMC
        {
            get { return GetField("XLXSBJDMX_ZHCPMLMC").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZHCPMLMC", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_CPMLMC", DbTitle = "产品目录名称", IsKey = false, DbType = TGtdbType.gtString, Len = 100, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_CPMLMC", CtlType = FieldType.COMBOX)]
        public string XLXSBJDMX_CPMLMC
        {
            get { return GetField("XLXSBJDMX_CPMLMC").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CPMLMC", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_BJCP", DbTitle = "报价产品", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_BJCP", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_BJCP
        {
            get { return GetField("XLXSBJDMX_BJCP").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJCP", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_GYKH", DbTitle = "工艺卡号", IsKey = false, DbType = TGtdbType.gtString, Len = 50, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_GYKH", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_GYKH
        {
            get { return GetField("XLXSBJDMX_GYKH").ToString().Trim(); }
            set { SetField("XLXSBJDMX_GYKH", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_PWQDID", DbTitle = "配网清单ID", IsKey = false, DbType = TGtdbType.gtString, Len = 50, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_PWQDID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_PWQDID
        {
            get { return GetField("XLXSBJDMX_PWQDID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_PWQDID", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_PWQDWLMC", DbTitle = "物料名称", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_PWQDWLMC", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_PWQDWLMC
        {
            get { return GetField("XLXSBJDMX_PWQDWLMC").ToString().Trim(); }
            set { SetField("XLXSBJDMX_PWQDWLMC", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_PWQDMS", DbTitle = "描述", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_PWQDMS", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_PWQDMS
        {
            get { return GetField("XLXSBJDMX_PWQDMS").ToString().Trim(); }
            set { SetField("XLXSBJDMX_PWQDMS", value); }
        }
     
        /// <summary>
        /// Computed on load as "catalog id|catalog name", or a single blank when no catalog maps to
        /// the model. It is not written back.
        /// </summary>
        [DataMember(DbField = "HasCPMLID", DbTitle = "产品目录", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtCPML", CtlType = FieldType.TEXTBOX)]
        public string HasCPMLID
        {
            get { return GetField("HasCPMLID").ToString().Trim(); }
            set { SetField("HasCPMLID", value); }
        }
     
        /// <summary>
        /// The query always returns a single blank for this field, and no statement here writes it.
        /// </summary>
        [DataMember(DbField = "XLWLXX", DbTitle = "报价产品", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLWLXX", CtlType = FieldType.TEXTBOX)]
        public string XLWLXX
        {
            get { return GetField("XLWLXX").ToString().Trim(); }
            set { SetField("XLWLXX", value); }
        }

        /// <summary>
        /// The query returns 'N' when the stored value is null.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_WGCPBZ", DbTitle = "外购产品", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_WGCPBZ", CtlType = FieldType.CHECKBOX)]
        public string XLXSBJDMX_WGCPBZ
        {
            get { return GetField("XLXSBJDMX_WGCPBZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_WGCPBZ", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_JLDW", DbTitle = "计量单位", IsKey = false, DbType = TGtdbType.gtString, Len = 8, IsNullable = true, DefValue = "", CtlName = "cbxXLXSBJDMX_JLDW", CtlType = FieldType.COMBOX)]
        public string XLXSBJDMX_JLDW
        {
            get { return GetField("XLXSBJDMX_JLDW").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JLDW", value); }
        }
      
        /// <summary>
        /// Declared gtInteger like every numeric column of this class, even those that hold prices,
        /// amounts and rates. SetNullToZero rewrites exactly the gtInteger fields, so changing a
        /// DbType also changes whether blank or exponent-form values are rewritten before saving.
        /// Inserting and Updating reject a quantity below 0.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_BJSL", DbTitle = "报价数量", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_BJSL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_BJSL
        {
            get { return GetField("XLXSBJDMX_BJSL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJSL", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_BJDHQCLCB", DbTitle = "报价单行情材料成本", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_BJDHQCLCB", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_BJDHQCLCB
        {
            get { return GetField("XLXSBJDMX_BJDHQCLCB").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJDHQCLCB", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_CLCB", DbTitle = "价格表行情材料成本", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_CLCB", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_CLCB
        {
            get { return GetField("XLXSBJDMX_CLCB").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CLCB", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JGBJJ", DbTitle = "基价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JGBJJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JGBJJ
        {
            get { return GetField("XLXSBJDMX_JGBJJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBJJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JGBBJ", DbTitle = "表价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JGBBJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JGBBJ
        {
            get { return GetField("XLXSBJDMX_JGBBJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBBJ", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_JGBBJGXSJ", DbTitle = "表价变更时间", IsKey = false, DbType = TGtdbType.gtDateTime, Len = 22, IsNullable = true, DefValue = "", CtlName = "datXLXSBJDMX_JGBBJGXSJ", CtlType = FieldType.DATETIMEPICKER)]
        public string XLXSBJDMX_JGBBJGXSJ
        {
            get { return GetField("XLXSBJDMX_JGBBJGXSJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBBJGXSJ", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_LSJGBBJ", DbTitle = "临时表价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_LSJGBBJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_LSJGBBJ
        {
            get { return GetField("XLXSBJDMX_LSJGBBJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_LSJGBBJ", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_JMBGS", DbTitle = "截面比公式", IsKey = false, DbType = TGtdbType.gtString, Len = 60, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_JMBGS", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_JMBGS
        {
            get { return GetField("XLXSBJDMX_JMBGS").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JMBGS", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_CJ", DbTitle = "厂价核算", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_CJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_CJ
        {
            get { return GetField("XLXSBJDMX_CJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CJ", value); }
        }
        
        /// <summary>
        /// TZYZ_BJ01 to TZYZ_BJ20 are stored as XLXSBJDYZZ0_YZZ01..YZZ20 in table XLXSBJDYZZ0, not
        /// in XLXSBJDMX. The query aliases them in, Inserted inserts them and Updated updates them,
        /// in each case keyed by quote id and sequence number.
        /// </summary>
        [DataMember(DbField = "TZYZ_BJ01", DbTitle = "TZYZ_BJ01", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ01", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ01
        {
            get { return GetField("TZYZ_BJ01").ToString().Trim(); }
            set { SetField("TZYZ_BJ01", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ02", DbTitle = "TZYZ_BJ02", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ02", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ02
        {
            get { return GetField("TZYZ_BJ02").ToString().Trim(); }
            set { SetField("TZYZ_BJ02", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ03", DbTitle = "TZYZ_BJ03", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ03", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ03
        {
            get { return GetField("TZYZ_BJ03").ToString().Trim(); }
            set { SetField("TZYZ_BJ03", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ04", DbTitle = "TZYZ_BJ04", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ04", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ04
        {
            get { return GetField("TZYZ_BJ04").ToString().Trim(); }
            set { SetField("TZYZ_BJ04", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ05", DbTitle = "TZYZ_BJ05", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ05", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ05
        {
            get { return GetField("TZYZ_BJ05").ToString().Trim(); }
            set { SetField("TZYZ_BJ05", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ06", DbTitle = "TZYZ_BJ06", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ06", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ06
        {
            get { return GetField("TZYZ_BJ06").ToString().Trim(); }
            set { SetField("TZYZ_BJ06", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ07", DbTitle = "TZYZ_BJ07", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ07", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ07
        {
            get { return GetField("TZYZ_BJ07").ToString().Trim(); }
            set { SetField("TZYZ_BJ07", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ08", DbTitle = "TZYZ_BJ08", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ08", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ08
        {
            get { return GetField("TZYZ_BJ08").ToString().Trim(); }
            set { SetField("TZYZ_BJ08", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ09", DbTitle = "TZYZ_BJ09", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ09", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ09
        {
            get { return GetField("TZYZ_BJ09").ToString().Trim(); }
            set { SetField("TZYZ_BJ09", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ10", DbTitle = "TZYZ_BJ10", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ10", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ10
        {
            get { return GetField("TZYZ_BJ10").ToString().Trim(); }
            set { SetField("TZYZ_BJ10", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ11", DbTitle = "TZYZ_BJ11", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ11", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ11
        {
            get { return GetField("TZYZ_BJ11").ToString().Trim(); }
            set { SetField("TZYZ_BJ11", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ12", DbTitle = "TZYZ_BJ12", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ12", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ12
        {
            get { return GetField("TZYZ_BJ12").ToString().Trim(); }
            set { SetField("TZYZ_BJ12", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ13", DbTitle = "TZYZ_BJ13", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ13", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ13
        {
            get { return GetField("TZYZ_BJ13").ToString().Trim(); }
            set { SetField("TZYZ_BJ13", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ14", DbTitle = "TZYZ_BJ14", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ14", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ14
        {
            get { return GetField("TZYZ_BJ14").ToString().Trim(); }
            set { SetField("TZYZ_BJ14", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ15", DbTitle = "TZYZ_BJ15", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ15", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ15
        {
            get { return GetField("TZYZ_BJ15").ToString().Trim(); }
            set { SetField("TZYZ_BJ15", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ16", DbTitle = "TZYZ_BJ16", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ16", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ16
        {
            get { return GetField("TZYZ_BJ16").ToString().Trim(); }
            set { SetField("TZYZ_BJ16", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ17", DbTitle = "TZYZ_BJ17", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ17", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ17
        {
            get { return GetField("TZYZ_BJ17").ToString().Trim(); }
            set { SetField("TZYZ_BJ17", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ18", DbTitle = "TZYZ_BJ18", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ18", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ18
        {
            get { return GetField("TZYZ_BJ18").ToString().Trim(); }
            set { SetField("TZYZ_BJ18", value); }
        }
      
        [DataMember(DbField = "TZYZ_BJ19", DbTitle = "TZYZ_BJ19", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ19", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ19
        {
            get { return GetField("TZYZ_BJ19").ToString().Trim(); }
            set { SetField("TZYZ_BJ19", value); }
        }
     
        [DataMember(DbField = "TZYZ_BJ20", DbTitle = "TZYZ_BJ20", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZYZ_BJ20", CtlType = FieldType.NUMERIC)]
        public string TZYZ_BJ20
        {
            get { return GetField("TZYZ_BJ20").ToString().Trim(); }
            set { SetField("TZYZ_BJ20", value); }
        }
       
        [DataMember(DbField = "XLXSBJDMX_TZQCPBJ", DbTitle = "调整前报价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_TZQCPBJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_TZQCPBJ
        {
            get { return GetField("XLXSBJDMX_TZQCPBJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_TZQCPBJ", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_TZCPBJ", DbTitle = "调整报价(%)", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_TZCPBJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_TZCPBJ
        {
            get { return GetField("XLXSBJDMX_TZCPBJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_TZCPBJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_CPBJ", DbTitle = "报价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_CPBJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_CPBJ
        {
            get { return GetField("XLXSBJDMX_CPBJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CPBJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_TZQBJJE", DbTitle = "报价金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_TZQBJJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_TZQBJJE
        {
            get { return GetField("XLXSBJDMX_TZQBJJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_TZQBJJE", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_TZBJJE", DbTitle = "调整金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_TZBJJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_TZBJJE
        {
            get { return GetField("XLXSBJDMX_TZBJJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_TZBJJE", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_BJJE", DbTitle = "调整后报价金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_BJJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_BJJE
        {
            get { return GetField("XLXSBJDMX_BJJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJJE", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_PJJE", DbTitle = "盘具金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_PJJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_PJJE
        {
            get { return GetField("XLXSBJDMX_PJJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_PJJE", value); }
        }

        /// <summary>
        /// Computed on load as BJJE / BJSL, rounded to the sBJU002 places, and 0 when the quantity
        /// is 0. For example, 1234.5 / 7 at 5 places gives 176.35714. It is not written back.
        /// </summary>
        [DataMember(DbField = "TZHDJ", DbTitle = "调整后单价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtTZHDJ", CtlType = FieldType.NUMERIC)]
        public string TZHDJ
        {
            get { return GetField("TZHDJ").ToString().Trim(); }
            set { SetField("TZHDJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_YXJG", DbTitle = "意向价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_YXJG", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_YXJG
        {
            get { return GetField("XLXSBJDMX_YXJG").ToString().Trim(); }
            set { SetField("XLXSBJDMX_YXJG", value); }
        }
       
        [DataMember(DbField = "XLXSBJDMX_DZSC", DbTitle = "定制生产", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_DZSC", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_DZSC
        {
            get { return GetField("XLXSBJDMX_DZSC").ToString().Trim(); }
            set { SetField("XLXSBJDMX_DZSC", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_CLZL", DbTitle = "材料重量", IsKey = false, DbType = TGtdbType.gtInteger, Len = 0, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_CLZL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_CLZL
        {
            get { return GetField("XLXSBJDMX_CLZL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CLZL", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_YXJJCL", DbTitle = "意向价价差率(%)", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_YXJJCL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_YXJJCL
        {
            get { return GetField("XLXSBJDMX_YXJJCL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_YXJJCL", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_CLCBJCL", DbTitle = "料价价差率(%)", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_CLCBJCL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_CLCBJCL
        {
            get { return GetField("XLXSBJDMX_CLCBJCL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CLCBJCL", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JGBBJJCL", DbTitle = "表价价差率(%)", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JGBBJJCL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JGBBJJCL
        {
            get { return GetField("XLXSBJDMX_JGBBJJCL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBBJJCL", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JGBBJLJJCL", DbTitle = "价格表表价料价价差率(%)", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JGBBJLJJCL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JGBBJLJJCL
        {
            get { return GetField("XLXSBJDMX_JGBBJLJJCL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBBJLJJCL", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JGBBJJCE", DbTitle = "利润额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JGBBJJCE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JGBBJJCE
        {
            get { return GetField("XLXSBJDMX_JGBBJJCE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBBJJCE", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_TZQZDXJ", DbTitle = "调整前最低限价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_TZQZDXJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_TZQZDXJ
        {
            get { return GetField("XLXSBJDMX_TZQZDXJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_TZQZDXJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_TZZDXJ", DbTitle = "调整最低限价(%)", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_TZZDXJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_TZZDXJ
        {
            get { return GetField("XLXSBJDMX_TZZDXJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_TZZDXJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_ZDXJ", DbTitle = "最低限价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_ZDXJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_ZDXJ
        {
            get { return GetField("XLXSBJDMX_ZDXJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZDXJ", value); }
        }
     
        /// <summary>
        /// Recomputed by the outer query as ZDXJ × BJSL rounded to 2 places, so 12.345 × 100 gives
        /// 1234.50. The stored column is neither selected by the inner query nor written by the
        /// insert or update.
        /// </summary>
        [DataMember(DbField = "XLXSBJDMX_ZDXJJE", DbTitle = "最低限价金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_ZDXJJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_ZDXJJE
        {
            get { return GetField("XLXSBJDMX_ZDXJJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZDXJJE", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_ZDXJJCL", DbTitle = "最低限价价差率", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_ZDXJJCL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_ZDXJJCL
        {
            get { return GetField("XLXSBJDMX_ZDXJJCL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZDXJJCL", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JSJG", DbTitle = "结算价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JSJG", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JSJG
        {
            get { return GetField("XLXSBJDMX_JSJG").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JSJG", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_JSJJE", DbTitle = "结算价金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JSJJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JSJJE
        {
            get { return GetField("XLXSBJDMX_JSJJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JSJJE", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_JSJJCL", DbTitle = "结算价价差率", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_JSJJCL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_JSJJCL
        {
            get { return GetField("XLXSBJDMX_JSJJCL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JSJJCL", value); }
        }
    
        [DataMember(DbField = "XLXSBJDMX_YSCP", DbTitle = "原始产品", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_YSCP", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_YSCP
        {
            get { return GetField("XLXSBJDMX_YSCP").ToString().Trim(); }
            set { SetField("XLXSBJDMX_YSCP", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_KHWLID", DbTitle = "客户物料编码", IsKey = false, DbType = TGtdbType.gtString, Len = 50, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_KHWLID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_KHWLID
        {
            get { return GetField("XLXSBJDMX_KHWLID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_KHWLID", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_YZ", DbTitle = "印字", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_YZ", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_YZ
        {
            get { return GetField("XLXSBJDMX_YZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_YZ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_FBH", DbTitle = "包号", IsKey = false, DbType = TGtdbType.gtString, Len = 30, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_FBH", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_FBH
        {
            get { return GetField("XLXSBJDMX_FBH").ToString().Trim(); }
            set { SetField("XLXSBJDMX_FBH", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_CPBJXJ", DbTitle = "产品报价限价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_CPBJXJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_CPBJXJ
        {
            get { return GetField("XLXSBJDMX_CPBJXJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CPBJXJ", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_BJXJKD", DbTitle = "报价限价扣点", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_BJXJKD", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_BJXJKD
        {
            get { return GetField("XLXSBJDMX_BJXJKD").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJXJKD", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_BJXJJJ", DbTitle = "报价限价加价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_BJXJJJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_BJXJJJ
        {
            get { return GetField("XLXSBJDMX_BJXJJJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJXJJJ", value); }
        }

        /// <summary>
        /// Computed on load as CPBJXJ − CPBJ rounded to 8 places. It is not stored.
        /// </summary>
        [DataMember(DbField = "XJBJCE", DbTitle = "限价报价差额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXJBJCE", CtlType = FieldType.NUMERIC)]
        public string XJBJCE
        {
            get { return GetField("XJBJCE").ToString().Trim(); }
            set { SetField("XJBJCE", value); }
        }
      
        [DataMember(DbField = "XLXSBJDMX_BJJEXJ", DbTitle = "报价金额限价", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_BJJEXJ", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_BJJEXJ
        {
            get { return GetField("XLXSBJDMX_BJJEXJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJJEXJ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_BZ", DbTitle = "备注", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_BZ", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_BZ
        {
            get { return GetField("XLXSBJDMX_BZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BZ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_BJCPSD", DbTitle = "报价锁定", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_BJCPSD", CtlType = FieldType.CHECKBOX)]
        public string XLXSBJDMX_BJCPSD
        {
            get { return GetField("XLXSBJDMX_BJCPSD").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJCPSD", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_BJSDBZ", DbTitle = "报价锁定", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_BJSDBZ", CtlType = FieldType.CHECKBOX)]
        public string XLXSBJDMX_BJSDBZ
        {
            get { return GetField("XLXSBJDMX_BJSDBZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJSDBZ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_CLCBJCLSDBZ", DbTitle = "按料价价差率算报价", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_CLCBJCLSDBZ", CtlType = FieldType.CHECKBOX)]
        public string XLXSBJDMX_CLCBJCLSDBZ
        {
            get { return GetField("XLXSBJDMX_CLCBJCLSDBZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_CLCBJCLSDBZ", value); }
        }

        /// <summary>
        /// Filled only when SalesReportInfo is "Y": WL_MC, WL_GG, WL_TZ and WL_CL of the joined WL
        /// row, separated by two spaces. It is a blank when no WL row matches or the setting is
        /// off.
        /// </summary>
        [DataMember(DbField = "WLXX", DbTitle = "物料信息", IsKey = false, DbType = TGtdbType.gtString, Len = 120, IsNullable = true, DefValue = "", CtlName = "txtWLXX", CtlType = FieldType.TEXTBOX)]
        public string WLXX
        {
            get { return GetField("WLXX").ToString().Trim(); }
            set { SetField("WLXX", value); }
        }

    
        [DataMember(DbField = "XLXSBJDMX_ZB", DbTitle = "中标", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_ZB", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_ZB
        {
            get { return GetField("XLXSBJDMX_ZB").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZB", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_ZBSL", DbTitle = "中标数量", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_ZBSL", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_ZBSL
        {
            get { return GetField("XLXSBJDMX_ZBSL").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZBSL", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_ZBJE", DbTitle = "中标金额", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_ZBJE", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_ZBJE
        {
            get { return GetField("XLXSBJDMX_ZBJE").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZBJE", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_WHRID", DbTitle = "维护人工号", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_WHRID", CtlType = FieldType.REFCALL)]
        public string XLXSBJDMX_WHRID
        {
            get { return GetField("XLXSBJDMX_WHRID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_WHRID", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_WHR", DbTitle = "维护人", IsKey = false, DbType = TGtdbType.gtString, Len = 30, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_WHR", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_WHR
        {
            get { return GetField("XLXSBJDMX_WHR").ToString().Trim(); }
            set { SetField("XLXSBJDMX_WHR", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_WHSJ", DbTitle = "维护时间", IsKey = false, DbType = TGtdbType.gtDateTime, Len = 8, IsNullable = true, DefValue = "", CtlName = "datXLXSBJDMX_WHSJ", CtlType = FieldType.DATETIMEPICKER)]
        public string XLXSBJDMX_WHSJ
        {
            get { return GetField("XLXSBJDMX_WHSJ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_WHSJ", value); }
        }
        
        /// <summary>
        /// 'Y' when the XLXSCLQD row that matches on model, spec, standard and voltage has
        /// XLXSCLQD_WPID 'ZZZZ'; otherwise 'N'.
        /// </summary>
        [DataMember(DbField = "HasCLQD", DbTitle = "有无清单", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtHasCLQD", CtlType = FieldType.TEXTBOX)]
        public string HasCLQD
        {
            get { return GetField("HasCLQD").ToString().Trim(); }
            set { SetField("HasCLQD", value); }
        }
     
        /// <summary>
        /// Derived from the XLXSBJYLZD request rows linked to this line. The CASE order decides the
        /// result, as described where the query builds it.
        /// </summary>
        [DataMember(DbField = "HasYLDZSQ", DbTitle = "有无用量制定申请", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtHasYLDZSQ", CtlType = FieldType.TEXTBOX)]
        public string HasYLDZSQ
        {
            get { return GetField("HasYLDZSQ").ToString().Trim(); }
            set { SetField("HasYLDZSQ", value); }
        }

        /// <summary>
        /// Twenty-one values joined by '|': the twenty XLXSBJDJJYZ factors followed by
        /// XLXSBJDJJYZ_YSJDZ. The query returns a single blank when the quote's price table has
        /// XLXSJGB_MXBH 'JGB'. Inserted and Updated write the values back only when the trimmed
        /// text is not empty, and they read indexes 0 to 20, so there must be at least 21 parts.
        /// </summary>
        [DataMember(DbField = "UpdJJYZList", DbTitle = "更新基价因子值", IsKey = false, DbType = TGtdbType.gtString, Len = 250, IsNullable = true, DefValue = "", CtlName = "txtUpdJJYZList", CtlType = FieldType.TEXTBOX)]
        public string UpdJJYZList
        {
            get { return GetField("UpdJJYZList").ToString().Trim(); }
            set { SetField("UpdJJYZList", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_BJLY", DbTitle = "报价来源", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "txtBJLY", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_BJLY
        {
            get { return GetField("XLXSBJDMX_BJLY").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJLY", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_BJTJCZ", DbTitle = "报价调价操作", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "txtBJTJCZ", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_BJTJCZ
        {
            get { return GetField("XLXSBJDMX_BJTJCZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJTJCZ", value); }
        }

        /// <summary>
        /// Always 'N' on load. If a caller sets it to 'Y', Inserted and Updated delete this line's
        /// XLXSBJDMXFD and XLXSBJDMXZP rows.
        /// </summary>
        [DataMember(DbField = "PFYSQKBZ", DbTitle = "盘费要素清空标志", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtPFYSQKBZ", CtlType = FieldType.TEXTBOX)]
        public string PFYSQKBZ
        {
            get { return GetField("PFYSQKBZ").ToString().Trim(); }
            set { SetField("PFYSQKBZ", value); }
        }
       
        /// <summary>
        /// 'Y' when at least one XLXSBJDMXFD row exists for this quote and sequence number.
        /// </summary>
        [DataMember(DbField = "HasFDJL", DbTitle = "有无分段记录", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtHasFDJL", CtlType = FieldType.TEXTBOX)]
        public string HasFDJL
        {
            get { return GetField("HasFDJL").ToString().Trim(); }
            set { SetField("HasFDJL", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_BJDHQCLCBTZ", DbTitle = "报价单行情材料成本调整", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtBJDHQCLCBTZ", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_BJDHQCLCBTZ
        {
            get { return GetField("XLXSBJDMX_BJDHQCLCBTZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_BJDHQCLCBTZ", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_ZDXJBJDID", DbTitle = "最低限价报价单号", IsKey = false, DbType = TGtdbType.gtString, Len = 20, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_ZDXJBJDID", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_ZDXJBJDID
        {
            get { return GetField("XLXSBJDMX_ZDXJBJDID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZDXJBJDID", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_ZDXJBJDXH", DbTitle = "最低限价报价单序号", IsKey = false, DbType = TGtdbType.gtInteger, Len = 8, IsNullable = true, DefValue = "0", CtlName = "txtXLXSBJDMX_ZDXJBJDXH", CtlType = FieldType.NUMERIC)]
        public string XLXSBJDMX_ZDXJBJDXH
        {
            get { return GetField("XLXSBJDMX_ZDXJBJDXH").ToString().Trim(); }
            set { SetField("XLXSBJDMX_ZDXJBJDXH", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_XDXLBZID", DbTitle = "下单线缆标准", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_XDXLBZID", CtlType = FieldType.REFCALL)]
        public string XLXSBJDMX_XDXLBZID
        {
            get { return GetField("XLXSBJDMX_XDXLBZID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XDXLBZID", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_XDXLXHID", DbTitle = "下单线缆型号", IsKey = false, DbType = TGtdbType.gtString, Len = 40, IsNullable = true, DefValue = "", CtlName = "txtXLXSBJDMX_XDXLXHID", CtlType = FieldType.REFCALL)]
        public string XLXSBJDMX_XDXLXHID
        {
            get { return GetField("XLXSBJDMX_XDXLXHID").ToString().Trim(); }
            set { SetField("XLXSBJDMX_XDXLXHID", value); }
        }

        [DataMember(DbField = "XLXSBJDMX_JGBBJTZ", DbTitle = "价格表表价调整", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_JGBBJTZ", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_JGBBJTZ
        {
            get { return GetField("XLXSBJDMX_JGBBJTZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGBBJTZ", value); }
        }
     
        [DataMember(DbField = "XLXSBJDMX_JGFBZ", DbTitle = "JGF标志", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtXLXSBJDMX_JGFBZ", CtlType = FieldType.TEXTBOX)]
        public string XLXSBJDMX_JGFBZ
        {
            get { return GetField("XLXSBJDMX_JGFBZ").ToString().Trim(); }
            set { SetField("XLXSBJDMX_JGFBZ", value); }
        }
      
        /// <summary>
        /// Taken from XLXSBJBZTXS_TXS for the line's standard id, and a blank when no such row
        /// exists.
        /// </summary>
        [DataMember(DbField = "BZTXYS", DbTitle = "标准提醒颜色", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "txtBZTXYS", CtlType = FieldType.TEXTBOX)]
        public string BZTXYS
        {
            get { return GetField("BZTXYS").ToString().Trim(); }
            set { SetField("BZTXYS", value); }
        }

        /// <summary>
        /// 'N' unless the setting ReserveAutoDetailAdjust is "Y"; in that case the query derives it
        /// from the linked XLXSBJYLZD request rows.
        /// </summary>
        [DataMember(DbField = "YLZDYXTZ", DbTitle = "用量制定明细调整", IsKey = false, DbType = TGtdbType.gtString, Len = 1, IsNullable = true, DefValue = "", CtlName = "txtYLZDYXTZ", CtlType = FieldType.TEXTBOX)]
        public string YLZDYXTZ
        {
            get { return GetField("YLZDYXTZ").ToString().Trim(); }
            set { SetField("YLZDYXTZ", value); }
        }

        /// <summary>
        /// Ratio taken from BJDCLYLBL for the first of the line's 80 material slots whose id
        /// appears in the TopPartsMaterialId setting. It is 1 when the setting is empty, no slot
        /// matches, or the matched ratio is null.
        /// </summary>
        [DataMember(DbField = "TCLYLBL", DbTitle = "铜材料用量比例", IsKey = false, DbType = TGtdbType.gtInteger, Len = 22, IsNullable = true, DefValue = "0", CtlName = "txtTCLYLBL", CtlType = FieldType.NUMERIC)]
        public string TCLYLBL
        {
            get { return GetField("TCLYLBL").ToString().Trim(); }
            set { SetField("TCLYLBL", value); }
        }

        /// <summary>
        /// Same as TCLYLBL, except that a slot matches when its id starts with the
        /// LowerQuoteMaterialId setting.
        /// </summary>
        [DataMember(DbField = "LCLYLBL", DbTitle = "铝材料用量比例", IsKey = false, DbType = TGtdbType.gtInteger, Len = 22, IsNullable = true, DefValue = "0", CtlName = "txtLCLYLBL", CtlType = FieldType.NUMERIC)]
        public string LCLYLBL
        {
            get { return GetField("LCLYLBL").ToString().Trim(); }
            set { SetField("LCLYLBL", value); }
        }
     
        /// <summary>
        /// Same as LCLYLBL, using the ComboQuoteMaterialId setting as the prefix.
        /// </summary>
        [DataMember(DbField = "LHJCLYLBL", DbTitle = "铝合金材料用量比例", IsKey = false, DbType = TGtdbType.gtInteger, Len = 22, IsNullable = true, DefValue = "0", CtlName = "txtLHJCLYLBL", CtlType = FieldType.NUMERIC)]
        public string LHJCLYLBL
        {
            get { return GetField("LHJCLYLBL").ToString().Trim(); }
            set { SetField("LHJCLYLBL", value); }
        }
     
        /// <summary>
        /// Filled only by the outer joins: from the replacement spec whose XLGGB_XLGGJDGZ equals
        /// the model's XLXHB_XLGGJDGZ.
        /// </summary>
        [DataMember(DbField = "XLGGB_XLGGDW", DbTitle = "线缆规格单位", IsKey = false, DbType = TGtdbType.gtString, Len = 10, IsNullable = true, DefValue = "", CtlName = "txtXLGGB_XLGGDW", CtlType = FieldType.TEXTBOX)]
        public string XLGGB_XLGGDW
        {
            get { return GetField("XLGGB_XLGGDW").ToString().Trim(); }
            set { SetField("XLGGB_XLGGDW", value); }
        }

        #endregion

        #region 数据集定义及数据校验
        /// <summary>
        /// Adds nothing to the builder that the base returns, so key lookups run the base class's
        /// statement unchanged.
        /// </summary>
        public override SqlBuilder SetQuerySqlByKey()
        {
            SqlBuilder sql = base.SetQuerySqlByKey();
            return sql;
        }

        /// <summary>
        /// Builds a two-level select. The inner query, aliased BJD, joins every side table, applies
        /// all filters and numbers the surviving rows as RNum. The outer query adds computed
        /// amounts and spec-unit joins, pages on RNum and sorts by it. The filter properties,
        /// BJDID, sBJU002 and the paging fields must be set before the call. Each quote setting is
        /// read at build time, so a changed setting takes effect on the next query.
        /// </summary>
        public override SqlBuilder SetQuerySql()
        {
            // null or empty gives 5. Otherwise the parsed value is clamped, so "12" becomes 8 and
            // "-1" becomes 0, before it is used as the ROUND scale for TZHDJ.
            int S_iBJU002 = String.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
            if (S_iBJU002 < 0) S_iBJU002 = 0;
            else if (S_iBJU002 > 8) S_iBJU002 = 8;

            // The outer column list names aliases produced by the inner select below. Any column
            // added or renamed inside has to be listed here as well, or it will not reach the
            // entity.
            SqlBuilder sql = base.SetQuerySql();
            sql.Add("select XLXSBJDMX_BJDID,XLXSBJDMX_XH, OLD_XLXSBJDMX_XH,XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, ");
            sql.Add(" XLXSBJDMX_XLBZID,XLBZ_XLBZMS,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_WLID,");
            sql.Add(" XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,HasCPMLID,");
            sql.Add(" XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLWLXX,");
            sql.Add(" XLXSBJDMX_WGCPBZ,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB,XLXSBJDMX_JGBJJ,XLXSBJDMX_JGBBJ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_JMBGS,XLXSBJDMX_CJ,");
            sql.Add(" TZYZ_BJ01,TZYZ_BJ02,TZYZ_BJ03,TZYZ_BJ04,TZYZ_BJ05,");
            sql.Add(" TZYZ_BJ06,TZYZ_BJ07,TZYZ_BJ08,TZYZ_BJ09,TZYZ_BJ10,");
            sql.Add(" TZYZ_BJ11,TZYZ_BJ12,TZYZ_BJ13,TZYZ_BJ14,TZYZ_BJ15,");
            sql.Add(" TZYZ_BJ16,TZYZ_BJ17,TZYZ_BJ18,TZYZ_BJ19,TZYZ_BJ20,");
            // Adds one TZYZJE_<id> amount column for each entry of sXSYZJEFilter, before the fixed
            // amount columns.
            if (!sXSYZJEFilter.Trim().Equals(""))
            {
                string[] S_sYZBHList = sXSYZJEFilter.Split(',');
                for (int i = 0; i < S_sYZBHList.Length; i++)
                {
                    // Entries that are not a single run of word characters are skipped. Only
                    // entries that pass this check are spliced into column names.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(S_sYZBHList[i], "^\\w+$")) continue;
                    // Factors whose SettleMode is "JJ" are per-unit amounts: factor × quantity.
                    // The others are percentages of the table price: JGBBJ × ConversionCoefficient
                    // × factor / 100 × quantity. With a coefficient of 1, a price of 200, a factor
                    // of 5 and a quantity of 10, that gives 200 × 0.05 × 10 = 100.00.
                    if (XLBJDUtils.GetYZXXByYZID(S_sYZBHList[i].Trim()).SettleMode == "JJ")
                    {
                        sql.Add(" RoundFix(TZYZ_" + S_sYZBHList[i] + " * XLXSBJDMX_BJSL,2) as TZYZJE_" + S_sYZBHList[i] + ",");
                    }
                    else
                    {
                        sql.Add(" RoundFix(XLXSBJDMX_JGBBJ * " + XLBJDUtils.ConversionCoefficient + " * TZYZ_" + S_sYZBHList[i] + "/100.0 * XLXSBJDMX_BJSL,2) as TZYZJE_" + S_sYZBHList[i] + ",");
                    }
                }
            }
            sql.Add(" XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_TZQBJJE,XLXSBJDMX_TZBJJE,XLXSBJDMX_BJJE,XLXSBJDMX_PJJE,");
            sql.Add(" TZHDJ, XLXSBJDMX_YXJG,XLXSBJDMX_CLZL,XLXSBJDMX_YXJJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,");
            sql.Add(" XLXSBJDMX_TZQZDXJ,XLXSBJDMX_TZZDXJ,XLXSBJDMX_ZDXJ,RoundFix(XLXSBJDMX_ZDXJ*XLXSBJDMX_BJSL,2) as XLXSBJDMX_ZDXJJE,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_YZ,XLXSBJDMX_FBH,");
            sql.Add(" XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,XJBJCE,XLXSBJDMX_BJJEXJ,XLXSBJDMX_BZ,XLXSBJDMX_BJCPSD,XLXSBJDMX_BJSDBZ,XLXSBJDMX_CLCBJCLSDBZ, ");
            sql.Add(" WLXX,XLXSBJDMX_ZB,XLXSBJDMX_ZBSL,XLXSBJDMX_ZBJE,XLXSBJDMX_WHRID,XLXSBJDMX_WHR,XLXSBJDMX_WHSJ, ");
            sql.Add(" HasCLQD,HasYLDZSQ,UpdJJYZList,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,'N' as PFYSQKBZ,HasFDJL,XLXSBJDMX_DZSC,XLXSBJDMX_BJDHQCLCBTZ, ");
            sql.Add(" XLXSBJDMX_ZDXJBJDID,XLXSBJDMX_ZDXJBJDXH,XLXSBJDMX_XDXLBZID,XLXSBJDMX_XDXLXHID,XLXSBJDMX_JGBBJTZ,BZTXYS,CPCF,CPSLCF,GGSLCF,XLXSBJDMX_JGFBZ,YLZDYXTZ,TCLYLBL,LCLYLBL,LHJCLYLBL, ");
            sql.Add(" XLGGB_XLGGDW");
            sql.Add(" from");
            sql.Add(" (");
            // ROW_NUMBER is evaluated after the inner WHERE, so RNum counts only the filtered rows
            // and paging moves through the filtered list in display order, ties broken by sequence
            // number.
            sql.Add(" select ROW_NUMBER()over(order by XLXSBJDMX_XSSX,XLXSBJDMX_XH) as RNum,");
            // Selecting XH a second time as OLD_XLXSBJDMX_XH gives each loaded row the key that
            // SetUpdateSql and Updated later match on.
            sql.Add("        XLXSBJDMX_BJDID,XLXSBJDMX_XH, XLXSBJDMX_XH as OLD_XLXSBJDMX_XH,XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, ");
            // The standard is returned as "id|id|type name" and the colour as "id|name" for the
            // combo controls. This is why Inserting and Updating strip the colour back to its id.
            sql.Add(" rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLXSBJDMX_XLBZID,XLBZ_XLBZMS,XLXSBJDMX_DYDJID,");
            sql.Add(" rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC)  as XLXSBJDMX_XLYSID, ");
            // This setting is read here, for WLXX and again for the joins. The XLXSBJDFKMX and WL
            // columns used in these branches exist only when the matching joins are added, so all
            // three places must test the same condition.
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesReportInfo == "Y")
                sql.Add(" case when isnull(XLXSBJDMX_WLID,' ')=' ' then XLXSBJDFKMX_WLID else XLXSBJDMX_WLID end as XLXSBJDMX_WLID,");
            else
                sql.Add(" XLXSBJDMX_WLID,");
            // The catalog id comes from row A, which matches both model and voltage, when A has
            // one. Otherwise it comes from row B, the entry for the model with a blank voltage.
            // When neither has an id, HasCPMLID is a single blank instead of "id|name".
            sql.Add(" XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,case ");
            sql.Add("       (case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end)  ");
            sql.Add("       when ' ' then ' ' else  "); // 如果有对应的id就加id和名称 
            sql.Add("   rtrim(case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end)  || '|'|| rtrim(XLXSCPML_CPMLMC) end as HasCPMLID, ");
            sql.Add(" XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,' ' as XLWLXX,");
            sql.Add(" ISNULL(XLXSBJDMX_WGCPBZ,'N') as XLXSBJDMX_WGCPBZ,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB,XLXSBJDMX_JGBJJ,XLXSBJDMX_JGBBJ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_JMBGS,XLXSBJDMX_CJ,");
            // The twenty stored factor values from XLXSBJDYZZ0 are renamed here to the TZYZ_BJnn
            // names that the entity properties and the TZYZJE computations use.
            sql.Add(" XLXSBJDYZZ0_YZZ01 as TZYZ_BJ01,XLXSBJDYZZ0_YZZ02 as TZYZ_BJ02,XLXSBJDYZZ0_YZZ03 as TZYZ_BJ03,XLXSBJDYZZ0_YZZ04 as TZYZ_BJ04,XLXSBJDYZZ0_YZZ05 as TZYZ_BJ05,");
            sql.Add(" XLXSBJDYZZ0_YZZ06 as TZYZ_BJ06,XLXSBJDYZZ0_YZZ07 as TZYZ_BJ07,XLXSBJDYZZ0_YZZ08 as TZYZ_BJ08,XLXSBJDYZZ0_YZZ09 as TZYZ_BJ09,XLXSBJDYZZ0_YZZ10 as TZYZ_BJ10,");
            sql.Add(" XLXSBJDYZZ0_YZZ11 as TZYZ_BJ11,XLXSBJDYZZ0_YZZ12 as TZYZ_BJ12,XLXSBJDYZZ0_YZZ13 as TZYZ_BJ13,XLXSBJDYZZ0_YZZ14 as TZYZ_BJ14,XLXSBJDYZZ0_YZZ15 as TZYZ_BJ15,");
            sql.Add(" XLXSBJDYZZ0_YZZ16 as TZYZ_BJ16,XLXSBJDYZZ0_YZZ17 as TZYZ_BJ17,XLXSBJDYZZ0_YZZ18 as TZYZ_BJ18,XLXSBJDYZZ0_YZZ19 as TZYZ_BJ19,XLXSBJDYZZ0_YZZ20 as TZYZ_BJ20,");
            sql.Add(" XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_TZQBJJE,XLXSBJDMX_TZBJJE,XLXSBJDMX_BJJE,");

            // When the quantity is 0 the result is 0, so the division never runs on a zero
            // quantity.
            sql.Add(string.Format(" case when XLXSBJDMX_BJSL=0 then 0 else RoundFix(XLXSBJDMX_BJJE/XLXSBJDMX_BJSL,{0}) end as TZHDJ, XLXSBJDMX_YXJG,XLXSBJDMX_CLZL,XLXSBJDMX_YXJJCL,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_CLCBJCL,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,", S_iBJU002.ToString()));// 调整后单价
            sql.Add(" XLXSBJDMX_TZQZDXJ,XLXSBJDMX_TZZDXJ,XLXSBJDMX_ZDXJ,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_YZ,XLXSBJDMX_FBH,");
            // The difference is rounded to 8 places. It is a display column only and is never
            // stored.
            sql.Add(" XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,RoundFix(XLXSBJDMX_CPBJXJ-XLXSBJDMX_CPBJ,8) as XJBJCE,XLXSBJDMX_BJJEXJ,XLXSBJDMX_BZ,XLXSBJDMX_BJCPSD,XLXSBJDMX_BJSDBZ,XLXSBJDMX_PJJE,XLXSBJDMX_CLCBJCLSDBZ, ");
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesReportInfo == "Y")
                sql.Add("case when isnull(WL_WLID,' ') <> ' ' then  rtrim(rtrim(rtrim(rtrim(isnull(WL_MC,' '))||'  '||rtrim(isnull(WL_GG,' ')))||'  '||rtrim(isnull(WL_TZ,' ')))||'  '||rtrim(isnull(WL_CL,' '))) else ' ' end as  WLXX,");
            else
                sql.Add("  ' ' as WLXX,");
            sql.Add(" XLXSBJDMX_ZB,XLXSBJDMX_ZBSL,XLXSBJDMX_ZBJE,XLXSBJDMX_WHRID,XLXSBJDMX_WHR,XLXSBJDMX_WHSJ, ");
            // A null WPID is compared as a blank, so lines without a XLXSCLQD row get 'N'.
            sql.Add(" case when isnull(XLXSCLQD_WPID,' ')='ZZZZ' then 'Y' else 'N' end as HasCLQD, ");
            // CASE takes the first matching branch. A linked request row with WPID '0060' or
            // 'ZZZZ', BZDBZ 'Y' and a non-zero line number gives 'N'. Any other linked request row
            // with a non-blank WPID and a non-zero line number gives 'Y'. Everything else gives
            // 'N'.
            sql.Add("   case when ((ISNULL(XLXSBJYLZD_WPID,' ')= '0060' or ISNULL(XLXSBJYLZD_WPID,' ')= 'ZZZZ') and isnull(XLXSBJYLZDMX_BZDBZ,'N') ='Y' and isnull(XLXSBJYLZDMX_BJDXH,0) <> 0) then 'N' "); // 仅明细添加
            sql.Add("        when (ISNULL(XLXSBJYLZD_WPID,' ')<> ' ' and isnull(XLXSBJYLZDMX_BJDXH,0) <> 0) then 'Y' ");
            sql.Add("               else 'N' end as HasYLDZSQ, ");
            // For a price table marked 'JGB' the list is a single blank, which Inserted and
            // Updated skip after trimming. Otherwise the loop emits YZZ01 to YZZ20, each converted
            // to char and right-trimmed, joined by '|'.
            sql.Add(" case when isnull(XLXSJGB_MXBH,' ')='JGB' then ' ' else ");
            for (int i = 1; i <= 20; i++)
            {
                string sYZID = i.ToString("D2");
                string sFieldName = "XLXSBJDJJYZ_YZZ" + sYZID;
                if (i > 1) sql.Add(" ||'|'|| ");
                sql.Add(" rtrim(convert(char," + sFieldName + ")) ");
            }
            // YSJDZ is appended as the twenty-first value, at index 20, which is where Inserted
            // and Updated read it.
            sql.Add("  ||'|'||rtrim(convert(char,XLXSBJDJJYZ_YSJDZ)) end as UpdJJYZList,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,case when isnull(XLXSBJDMXFD_BJDID,' ') = ' ' then 'N' else 'Y' end as HasFDJL,");
            sql.Add(" XLXSBJDMX_DZSC,XLXSBJDMX_BJDHQCLCBTZ,XLXSBJDMX_ZDXJBJDID,XLXSBJDMX_ZDXJBJDXH,XLXSBJDMX_XDXLBZID,XLXSBJDMX_XDXLXHID,XLXSBJDMX_JGBBJTZ,isnull(XLXSBJBZTXS_TXS,' ') as BZTXYS,XLXSBJDMX_JGFBZ, ");
            // The three comparison columns reference the BZCPB, BZCPSLB and BZGGSLB joins. Those
            // joins are added under the same test of _sBZBJDIDFilter further down, so the two
            // tests must stay identical.
            if (!_sBZBJDIDFilter.Equals(""))  //从标准报价跳转获取对比数据
            {
                sql.Add(" case when isnull(BZCPB.XLXHID,' ') = ' ' then 'N' else 'Y' end as CPCF,case when isnull(BZCPSLB.XLXHID,' ') = ' ' then 'N' else 'Y' end as CPSLCF,case when isnull(BZGGSLB.XLGGID,' ') = ' ' then 'N' else 'Y' end as GGSLCF ");
            }
            else
            {
                sql.Add(" 'N' AS CPCF,'N' AS CPSLCF,'N' AS GGSLCF ");
            }
            // 'Y' only for a linked request row with WPID '0010' whose requested model, spec,
            // standard and voltage either all equal the quote-side values or are all blank.
            if (XLBJDUtils.GetQuoteConfigByMdId(100860064).ReserveAutoDetailAdjust == "Y")
            {  //判断当前报价单 明细用量是否是明细用量制定的调整
                sql.Add(", case when ( ISNULL(XLXSBJYLZD_WPID,' ')= '0010' and ( ");
                sql.Add("  (XLXSBJYLZDMX_BJDXLXHID=XLXSBJYLZDMX_XLXHID    and  XLXSBJYLZDMX_BJDXLGGID=XLXSBJYLZDMX_XLGGID  and XLXSBJYLZDMX_BJDXLBZID=XLXSBJYLZDMX_XLBZID   and  XLXSBJYLZDMX_BJDDYDJID=XLXSBJYLZDMX_DYDJID  ) ");
                sql.Add("  or (  isnull(XLXSBJYLZDMX_XLXHID,' ')=' '   and  isnull(XLXSBJYLZDMX_XLGGID,' ')= ' ' and isnull(XLXSBJYLZDMX_XLBZID,' ') =' '  and  isnull(XLXSBJYLZDMX_DYDJID,' ')=' '  ) ");  // 仅明细添加     
                sql.Add("  ) ) then 'Y' else 'N' end as YLZDYXTZ  ");
            }
            else
            {
                sql.Add(" ,'N' as  YLZDYXTZ ");
            }
            //以下开始点数的判断
            QuoteSettings S_objBJPZ = XLBJDUtils.GetQuoteConfigByMdId(100860014);
            // The CASE tests material slots 01 to 80 in order, and the first match returns that
            // slot's BJDCLYLBL ratio, with 1 used for a null ratio. The XLXSBJDCLCB and BJDCLYLBL
            // joins are added only when one of the three settings is non-empty, for the same
            // reason.
            if (!S_objBJPZ.TopPartsMaterialId.Equals(""))
            {//铜的材料用量比例
                sql.Add(" ,case ");
                for (int i = 1; i <= 80; i++)
                {
                    // A slot id is cut before its first '|', and the setting gets a trailing
                    // comma, so membership is tested with LIKE. For example, the setting "C1,C2"
                    // and a slot holding "C2|x" compare 'C1,C2,' like '%C2,%', which matches.
                    // Single quotes in the setting are doubled because the setting is embedded as
                    // a literal.
                    sql.Add(" when '" + S_objBJPZ.TopPartsMaterialId.Trim().Replace("'", "''") + ",' like '%' || rtrim(case when charindex('|',XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0') + ") > 0 then left(XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0') + ",charindex('|',XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0') + ")-1) else XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0') + " end) || ',%' then isnull(BJDCLYLBL_YLBL" + i.ToString().PadLeft(2, '0') + ",1) ");
                }
                sql.Add(" else 1 end as TCLYLBL ");
            }
            else
            {
                sql.Add(" ,1 as TCLYLBL ");
            }
            if (!S_objBJPZ.LowerQuoteMaterialId.Equals(""))
            {
                sql.Add(" ,case ");
                for (int i = 1; i <= 80; i++)
                {
                    // Here the whole slot id is tested against the setting as a prefix (setting
                    // followed by %), without cutting at '|'.
                    sql.Add(" when XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0') + " like '" + S_objBJPZ.LowerQuoteMaterialId.Replace("'", "''") + "%' then isnull(BJDCLYLBL_YLBL" + i.ToString().PadLeft(2, '0') + ",1) ");
                }
                sql.Add(" else 1 end as LCLYLBL ");
            }
            else
            {
                sql.Add(" ,1 as LCLYLBL ");
            }
            if (!S_objBJPZ.ComboQuoteMaterialId.Equals(""))
            {
                sql.Add(" ,case ");
                for (int i = 1; i <= 80; i++)
                {
                    // Same prefix test, using the ComboQuoteMaterialId setting.
                    sql.Add(" when XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0') + " like '" + S_objBJPZ.ComboQuoteMaterialId.Replace("'", "''") + "%' then isnull(BJDCLYLBL_YLBL" + i.ToString().PadLeft(2, '0') + ",1) ");
                }
                sql.Add(" else 1 end as LHJCLYLBL ");
            }
            else
            {
                sql.Add(" ,1 as LHJCLYLBL ");
            }

            // Every join below is a left join, so a line is listed even when a side row is
            // missing. Those columns then come back null and the isnull defaults above supply the
            // values.
            sql.Add(" from XLXSBJDMX ");
            sql.Add(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesReportInfo == "Y")
            {
                // These two joins supply the XLXSBJDFKMX_WLID and WL_* columns used in the
                // branches above. They must be added under exactly the same setting test as those
                // branches.
                sql.Add(" left join XLXSBJDFKMX on XLXSBJDFKMX_BJDID = XLXSBJDMX_BJDID and XLXSBJDFKMX_XH=XLXSBJDMX_XH ");
                sql.Add(" left join WL on WL_WLID = case when isnull(XLXSBJDMX_WLID,' ')=' ' then XLXSBJDFKMX_WLID else XLXSBJDMX_WLID end  ");
            }

            sql.Add(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");
            // The factor tables are keyed by quote id and sequence number, the same key that
            // Inserted, Updated and Deleted use when writing them.
            sql.Add(" left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=XLXSBJDMX_XH ");
            sql.Add(" left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID=XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH=XLXSBJDMX_XH ");
            sql.Add(" left join XLXSBJD on XLXSBJD_BJDID=XLXSBJDMX_BJDID");
            // The price table is reached through the quote header. Its XLXSJGB_MXBH decides
            // whether UpdJJYZList is filled.
            sql.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID");
            // The voltage side is wrapped in isnull(...,' ') because the insert and update store a
            // missing voltage as a single blank, so lines without a voltage still match rows keyed
            // with ' '.
            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ')");

            // This derived table is restricted to the current quote through the same
            // :XLXSBJDMX_BJDID parameter. It is then matched to lines by the request row's
            // XLXSBJYLZDMX_BJDXH.
            sql.Add(" left join ( select XLXSBJYLZD_BJDID,XLXSBJYLZD_SQDH,XLXSBJYLZD_WPID,XLXSBJYLZD_WFAWAITER, ");
            sql.Add(" XLXSBJYLZDMX_BJDXH,XLXSBJYLZDMX_BZDBZ,XLXSBJYLZDMX_BJDXLXHID,XLXSBJYLZDMX_XLXHID,XLXSBJYLZDMX_BJDXLGGID,XLXSBJYLZDMX_XLGGID, ");
            sql.Add(" XLXSBJYLZDMX_BJDXLBZID,XLXSBJYLZDMX_XLBZID,XLXSBJYLZDMX_BJDDYDJID,XLXSBJYLZDMX_DYDJID ");
            sql.Add(" from XLXSBJYLZDMX ");
            sql.Add(" left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH ");
            sql.Add(" where XLXSBJYLZD_BJDID = :XLXSBJDMX_BJDID ) YLZDMX on XLXSBJYLZD_BJDID = XLXSBJDMX_BJDID and XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH ");

            // A matches the model together with the line's voltage, and B matches the model with a
            // blank voltage. The catalog join then takes A's id first and falls back to B.
            sql.Add(" left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and A.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
            sql.Add(" left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and B.XLXSBJXHML_DYDJID = ' '   ");
            sql.Add(" left join XLXSCPML on XLXSCPML_CPMLID = case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end  ");
            sql.Add(" left join XLXSBJDMXFD on XLXSBJDMXFD_BJDID = XLXSBJDMX_BJDID and XLXSBJDMXFD_BJDXH = XLXSBJDMX_XH ");
            sql.Add(" left join XLXSBJBZTXS on XLXSBJBZTXS_XLBZID = XLXSBJDMX_XLBZID ");
            // This inner join supplies XLXSBJXLGGTHB_XLGGIDCH, which the spec-range filter's
            // EXISTS clause refers to.
            sql.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
            if (!S_objBJPZ.TopPartsMaterialId.Equals("") || !S_objBJPZ.LowerQuoteMaterialId.Equals("") || !S_objBJPZ.ComboQuoteMaterialId.Equals(""))
            {
                sql.Add(" left join XLXSBJDCLCB on XLXSBJDCLCB_BJDID = XLXSBJDMX_BJDID and XLXSBJDCLCB_XH = XLXSBJDMX_XH ");
                sql.Add(" left join BJDCLYLBL on BJDCLYLBL_BJDID = XLXSBJDMX_BJDID and BJDCLYLBL_XH = XLXSBJDMX_XH ");
            }
            // Each of the three derived tables below is grouped on the columns it is joined on, so
            // any line of this quote matches at most one row in each and the joins do not
            // duplicate lines.
            if (!_sBZBJDIDFilter.Equals(""))
            {
                //做出产品是否存在混用的处理
                string str1 = "XLXSBJDMX_XLBZID";
                sql.Add(" left join (select XLXHID,XLGGID,DYDJID,XLBZID  ");
                sql.Add("      from ");
                sql.Add(" (select XLXSBJDMX_XLXHID as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_DYDJID as DYDJID,  ");
                // With sCPCFXLBZ "S1,S2,S3", str1 becomes case XLXSBJDMX_XLBZID when 'S1' then
                // 'S1' when 'S2' then 'S1' when 'S3' then 'S1' else XLXSBJDMX_XLBZID end. All
                // three standards then compare as S1.
                if (sCPCFXLBZ.Trim().Equals(""))
                    sql.Add(" XLXSBJDMX_XLBZID as XLBZID ");
                else
                {
                    str1 = "          case XLXSBJDMX_XLBZID ";
                    for (int i = 0; i < sCPCFXLBZ.Split(',').Length; i++)
                    {
                        str1 += string.Format(" when '{0}' then '{1}'  ", sCPCFXLBZ.Split(',')[i].Replace("'", "''"), sCPCFXLBZ.Split(',')[0].Replace("'", "''"));
                    }
                    str1 += " else XLXSBJDMX_XLBZID end  ";
                    sql.Add(str1);
                    sql.Add(" as XLBZID ");
                }
                sql.Add("              from XLXSBJDMX where XLXSBJDMX_BJDID = :pBZBJDID )tmpA group by XLXHID,XLGGID,XLBZID,DYDJID ) BZCPB ");
                // str1 is applied to both sides: inside the derived table to the other quote's
                // lines, and here to this quote's line. The mapping only works when both sides use
                // it.
                sql.Add("          on XLXSBJDMX_XLXHID = BZCPB.XLXHID and XLXSBJDMX_XLGGID = BZCPB.XLGGID and (" + str1 + ") = BZCPB.XLBZID and XLXSBJDMX_DYDJID = BZCPB.DYDJID ");
                //产品是否存在数量不同的问题
                sql.Add(" left join (select XLXHID,XLGGID,DYDJID,XLBZID,BJSL,JLDW  ");
                sql.Add("      from ");
                sql.Add("    (select XLXSBJDMX_XLXHID as XLXHID,XLXSBJDMX_XLGGID as XLGGID," + str1 + " as XLBZID,XLXSBJDMX_DYDJID as DYDJID, XLXSBJDMX_BJSL as BJSL, XLXSBJDMX_JLDW AS JLDW  ");
                sql.Add("              from XLXSBJDMX where XLXSBJDMX_BJDID = :pBZBJDID) tmpB group by XLXHID,XLGGID,DYDJID,XLBZID,BJSL,JLDW ) BZCPSLB ");
                // BZCPSLB additionally requires the same quantity and unit, so CPSLCF is 'Y' only
                // for a product that the other quote lists with an identical quantity in the same
                // unit.
                sql.Add("          on XLXSBJDMX_XLXHID = BZCPSLB.XLXHID and XLXSBJDMX_XLGGID = BZCPSLB.XLGGID and (" + str1 + ") = BZCPSLB.XLBZID ");
                sql.Add("          and XLXSBJDMX_DYDJID = BZCPSLB.DYDJID and XLXSBJDMX_BJSL = BZCPSLB.BJSL and XLXSBJDMX_JLDW = BZCPSLB.JLDW ");

                sql.Add(" left join (select XLGGID,BZBJSL  ");
                sql.Add("      from ");
                // A quantity in 'Km' is multiplied by 1000 on both sides, so 2 Km matches 2000 in
                // any other unit. Lines of the other quote whose XLXSBJDMX_YWLX is not blank are
                // left out. Standard, model and voltage play no part in this match.
                sql.Add("    (select XLXSBJDMX_XLGGID as XLGGID, (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL  ");
                sql.Add("              from XLXSBJDMX where XLXSBJDMX_BJDID = :pBZBJDID and isnull(XLXSBJDMX_YWLX,' ')= ' ') tmpC group by XLGGID,BZBJSL ) BZGGSLB ");
                sql.Add("          on XLXSBJDMX_XLGGID = BZGGSLB.XLGGID and (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) = BZGGSLB.BZBJSL ");
                // One value feeds all three :pBZBJDID references.
                sql.ParamByName("pBZBJDID").Value = _sBZBJDIDFilter.Trim();
            }

            // The same parameter also limits the request-row subquery above. It is bound near the
            // end, after all the SQL text has been added.
            sql.Add(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID ");
            if (!_sXSSXFilter.Equals(""))
            {
                sql.Add("   and XLXSBJDMX_XSSX=:pXSSX");
                // The display order is compared numerically. StrToFloat receives 0 as its second
                // argument.
                sql.AddParam("pXSSX", TGtdbType.gtInteger, 0, CMISproConvert.StrToFloat(_sXSSXFilter, 0));
            }
            if (!_sXLXHIDFilter.Equals(""))
            {
                // The type is "E" for no wildcard at either end, "L" for a leading %, "R" for a
                // trailing % and "A" for both. Only "E" produces equality; the other three use
                // LIKE with the text exactly as given. For example "YJV%" gives "R" and LIKE
                // 'YJV%', while "YJV" gives an exact match.
                string filterType = "E";
                string firstChar = _sXLXHIDFilter.Substring(0, 1);
                string lastChar = _sXLXHIDFilter.Substring(_sXLXHIDFilter.Length - 1, 1);
                if (firstChar.Equals("%"))
                {
                    filterType = "L";
                    if (lastChar.Equals("%"))
                        filterType = "A";
                }
                else
                {
                    if (lastChar.Equals("%"))
                        filterType = "R";
                }
                if (filterType.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_XLXHID=:pXLXHID");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_XLXHID like :pXLXHID");
                }
                sql.AddParam("pXLXHID", TGtdbType.gtString, 40, _sXLXHIDFilter);
            }
            if (!_sXLGGIDFilter.Equals(""))
            {
                // Text containing '-' is treated as a range, so "10-35" keeps lines whose
                // replacement spec has XLDTJMZHB_DTJM1 between 10 and 35 inclusive. Only the parts
                // before the first and second '-' are used.
                if (_sXLGGIDFilter.Split('-').Length > 1)
                {
                    string sStartNum = _sXLGGIDFilter.Split('-')[0];
                    string sEndNum = _sXLGGIDFilter.Split('-')[1];
                    double dStartNum = CMISproConvert.StrToFloat(sStartNum, 0);
                    double dEndNum = CMISproConvert.StrToFloat(sEndNum, 0);
                    // The EXISTS looks up the line's replacement spec through
                    // XLXSBJXLGGTHB_XLGGIDCH, which is joined in the inner query, and compares its
                    // XLDTJMZHB_DTJM1 value.
                    sql.Add(" and exists(select 1 from XLGGB\r\n                                            left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID \r\n                                            where XLGGB_XLGGID=XLXSBJXLGGTHB_XLGGIDCH \r\n                                            and XLDTJMZHB_DTJM1>=:pStartNum  ");
                    // An end value of 0 leaves the range open above. "10-" splits into "10" and
                    // "", the empty end becomes 0, and only the lower bound is applied.
                    if (dEndNum != 0)
                    {
                        sql.Add(" and  XLDTJMZHB_DTJM1<=:pEndNum ");
                        sql.AddParam("pEndNum", TGtdbType.gtInteger, 0, dEndNum);
                    }
                    sql.Add(")");
                    sql.AddParam("pStartNum", TGtdbType.gtInteger, 0, dStartNum);
                }
                else
                {
                    string filterType = "E";
                    string firstChar = _sXLGGIDFilter.Substring(0, 1);
                    string lastChar = _sXLGGIDFilter.Substring(_sXLGGIDFilter.Length - 1, 1);
                    if (firstChar.Equals("%"))
                    {
                        filterType = "L";
                        if (lastChar.Equals("%"))
                            filterType = "A";
                    }
                    else
                    {
                        if (lastChar.Equals("%"))
                            filterType = "R";
                    }
                    if (filterType.Equals("E"))
                    {
                        sql.Add("   and XLXSBJDMX_XLGGID=:pXLGGID");
                    }
                    else
                    {
                        sql.Add("   and XLXSBJDMX_XLGGID like :pXLGGID");
                    }
                    sql.AddParam("pXLGGID", TGtdbType.gtString, 60, _sXLGGIDFilter);
                }
            }

            if (!_sXLBZIDFilter.Equals(""))
            {
                string filterType = "E";
                string firstChar = _sXLBZIDFilter.Substring(0, 1);
                string lastChar = _sXLBZIDFilter.Substring(_sXLBZIDFilter.Length - 1, 1);
                if (firstChar.Equals("%"))
                {
                    filterType = "L";
                    if (lastChar.Equals("%"))
                        filterType = "A";
                }
                else
                {
                    if (lastChar.Equals("%"))
                        filterType = "R";
                }
                if (filterType.Equals("E"))
                {
                    // The same text is bound twice, once for the standard id (10 characters) and
                    // once for the type name (60 characters). A row passes when either of them
                    // matches.
                    sql.Add("   and ( XLXSBJDMX_XLBZID=:pXLBZID or XLBZ_XLBZLXMC=:pXLBZMC )");
                }
                else
                {
                    sql.Add("   and ( XLXSBJDMX_XLBZID like :pXLBZID or XLBZ_XLBZLXMC like :pXLBZMC )");
                }
                sql.AddParam("pXLBZID", TGtdbType.gtString, 10, _sXLBZIDFilter);
                sql.AddParam("pXLBZMC", TGtdbType.gtString, 60, _sXLBZIDFilter);
            }
            if (!_sDYDJIDFilter.Equals(""))
            {
                string filterType = "E";
                string firstChar = _sDYDJIDFilter.Substring(0, 1);
                string lastChar = _sDYDJIDFilter.Substring(_sDYDJIDFilter.Length - 1, 1);
                if (firstChar.Equals("%"))
                {
                    filterType = "L";
                    if (lastChar.Equals("%"))
                        filterType = "A";
                }
                else
                {
                    if (lastChar.Equals("%"))
                        filterType = "R";
                }
                if (filterType.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_DYDJID=:pDYDJID");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_DYDJID like :pDYDJID");
                }
                sql.AddParam("pDYDJID", TGtdbType.gtString, 20, _sDYDJIDFilter);
            }
            if (!_sXLYSIDFilter.Equals(""))
            {
                string filterType = "E";
                string firstChar = _sXLYSIDFilter.Substring(0, 1);
                string lastChar = _sXLYSIDFilter.Substring(_sXLYSIDFilter.Length - 1, 1);
                if (firstChar.Equals("%"))
                {
                    filterType = "L";
                    if (lastChar.Equals("%"))
                        filterType = "A";
                }
                else
                {
                    if (lastChar.Equals("%"))
                        filterType = "R";
                }
                if (filterType.Equals("E"))
                {
                    sql.Add("   and ( XLXSBJDMX_XLYSID=:pXLYSID or XLYSB_XLYSMC=:pXLYSMC )");
                }
                else
                {
                    sql.Add("   and ( XLXSBJDMX_XLYSID like :pXLYSID or XLYSB_XLYSMC like :pXLYSMC )");
                }
                sql.AddParam("pXLYSID", TGtdbType.gtString, 10, _sXLYSIDFilter);
                sql.AddParam("pXLYSMC", TGtdbType.gtString, 40, _sXLYSIDFilter);
            }
            if (!_sBJCPFilter.Equals(""))
            {
                string filterType = "E";
                string firstChar = _sBJCPFilter.Substring(0, 1);
                string lastChar = _sBJCPFilter.Substring(_sBJCPFilter.Length - 1, 1);
                if (firstChar.Equals("%"))
                {
                    filterType = "L";
                    if (lastChar.Equals("%"))
                        filterType = "A";
                }
                else
                {
                    if (lastChar.Equals("%"))
                        filterType = "R";
                }
                if (filterType.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_BJCP=:pBJCP");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_BJCP like :pBJCP");
                }
                sql.AddParam("pBJCP", TGtdbType.gtString, 150, _sBJCPFilter);
            }
            if (!_sJGBBJFilter.Equals(""))
            {
                sql.Add("   and XLXSBJDMX_JGBBJ=:pJGBBJ");
                sql.ParamByName("pJGBBJ").Value = CMISproConvert.StrToFloat(_sJGBBJFilter);
            }
            if (!_sZDXJJCLFilter.Equals(""))
            {
                // All operator characters are stripped before parsing, so ">=5" is parsed as 5.
                // The original text is then checked from the longest prefix down, >= before > and
                // <= before <, so two-character operators are not taken as their one-character
                // forms.
                string ZDXJJCLFilter = _sZDXJJCLFilter.Replace(">=", "").Replace(">", "").Replace("<=", "").Replace("<", "").Replace("=", "");
                double ZDXJJCL = CMISproConvert.StrToFloat(ZDXJJCLFilter, -999);
                if (ZDXJJCL == -999)
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }
                else if (sZDXJJCLFilter.StartsWith(">="))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL>=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }
                else if (sZDXJJCLFilter.StartsWith(">"))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL>:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }
                else if (sZDXJJCLFilter.StartsWith("<="))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL<=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }
                else if (sZDXJJCLFilter.StartsWith("<"))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL<:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }
                else if (sZDXJJCLFilter.StartsWith("="))
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_ZDXJJCL=:pZDXJJCL");
                    sql.ParamByName("pZDXJJCL").Value = ZDXJJCL;
                }

            }
            if (!_sCPMLFilter.Equals(""))
            {
                // "空" is a reserved value that selects lines whose catalog name is null or blank.
                // It is never used as a pattern.
                if (_sCPMLFilter.Equals("空"))
                {
                    sql.Add(" and isnull(XLXSBJDMX_CPMLMC,' ')=' '");
                }
                else
                {
                    string filterType = "E";
                    string firstChar = _sCPMLFilter.Substring(0, 1);
                    string lastChar = _sCPMLFilter.Substring(_sCPMLFilter.Length - 1, 1);
                    if (firstChar.Equals("%"))
                    {
                        filterType = "L";
                        if (lastChar.Equals("%"))
                            filterType = "A";
                    }
                    else
                    {
                        if (lastChar.Equals("%"))
                            filterType = "R";
                    }
                    if (filterType.Equals("E"))
                    {
                        sql.Add("   and XLXSBJDMX_CPMLMC=:pCPMLMC");
                    }
                    else
                    {
                        sql.Add("   and XLXSBJDMX_CPMLMC like :pCPMLMC");
                    }
                    sql.AddParam("pCPMLMC", TGtdbType.gtString, 150, _sCPMLFilter);
                }
            }
            if (!_sZHCPMLFilter.Equals(""))
            {
                if (_sZHCPMLFilter.Equals("空"))
                {
                    sql.Add(" and isnull(XLXSBJDMX_ZHCPMLMC,' ')=' '");
                }
                else
                {
                    string filterType = "E";
                    string firstChar = _sZHCPMLFilter.Substring(0, 1);
                    string lastChar = _sZHCPMLFilter.Substring(_sZHCPMLFilter.Length - 1, 1);
                    if (firstChar.Equals("%"))
                    {
                        filterType = "L";
                        if (lastChar.Equals("%"))
                            filterType = "A";
                    }
                    else
                    {
                        if (lastChar.Equals("%"))
                            filterType = "R";
                    }
                    if (filterType.Equals("E"))
                    {
                        sql.Add("   and XLXSBJDMX_ZHCPMLMC=:pZHCPMLMC");
                    }
                    else
                    {
                        sql.Add("   and XLXSBJDMX_ZHCPMLMC like :pZHCPMLMC");
                    }
                    sql.AddParam("pZHCPMLMC", TGtdbType.gtString, 150, _sZHCPMLFilter);
                }
            }
            if (!_sBZFilter.Equals(""))
            {
                string filterType = "E";
                string firstChar = _sBZFilter.Substring(0, 1);
                string lastChar = _sBZFilter.Substring(_sBZFilter.Length - 1, 1);
                if (firstChar.Equals("%"))
                {
                    filterType = "L";
                    if (lastChar.Equals("%"))
                        filterType = "A";
                }
                else
                {
                    if (lastChar.Equals("%"))
                        filterType = "R";
                }
                if (filterType.Equals("E"))
                {
                    sql.Add("   and XLXSBJDMX_BZ=:pBZ");
                }
                else
                {
                    sql.Add("   and XLXSBJDMX_BZ like :pBZ");
                }
                sql.AddParam("pBZ", TGtdbType.gtString, 250, _sBZFilter);
            }
            // The inner query closes here. The outer joins map the line's model and spec to the
            // replacement spec and read its unit. They run on BJD's columns, so the filtering and
            // row numbering above are already complete.
            sql.Add(" ) BJD");
            sql.Add(" left join XLXHB on XLXHB_XLXHID = XLXSBJDMX_XLXHID ");
            sql.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
            // The spec row must match both the replacement spec id and the model's XLXHB_XLGGJDGZ
            // value, so XLGGB_XLGGDW is null when the model has no matching rule.
            sql.Add(" left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH and XLGGB_XLGGJDGZ = XLXHB_XLGGJDGZ ");
            sql.Add(" where 1=1");
            // Without paging the where stays "1=1", and only the ordering by RNum follows.
            if (_curPageIndex > 0)
            {
                sql.Add("   and RNum>=:pStartRow");
                sql.Add("   and RNum<=:pEndRow");
            }
            sql.Add(" order by RNum ");
            sql.AddParam("XLXSBJDMX_BJDID", TGtdbType.gtString, 20, _BJDID);
            if (_curPageIndex > 0)
            {
                // Page 3 of size 20 binds pStartRow 41 and pEndRow 60.
                sql.AddParam("pStartRow", TGtdbType.gtInteger, 0, _curPageSize * (_curPageIndex - 1) + 1);
                sql.AddParam("pEndRow", TGtdbType.gtInteger, 0, _curPageSize * _curPageIndex);
            }
            return sql;
        }
        /// <summary>
        /// Inserts one XLXSBJDMX row. Numeric parameters fall back to 0 and the lock and price
        /// flags to 'N' when null. A missing voltage is stored as a single blank, which the CLQD
        /// and catalog joins depend on. The factor values, price-table factors and detail rows are
        /// written by Inserted instead.
        /// </summary>
        public override SqlBuilder SetInsertSql()
        {
            SqlBuilder sql = base.SetInsertSql();
            sql.Add("insert into XLXSBJDMX(XLXSBJDMX_BJDID, XLXSBJDMX_XH, XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_WLID,");
            sql.Add("XLXSBJDMX_ZHCPMLMC,XLXSBJDMX_CPMLMC,XLXSBJDMX_BJCP,XLXSBJDMX_GYKH,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLXSBJDMX_WGCPBZ,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_LSJGBBJ,XLXSBJDMX_JMBGS,XLXSBJDMX_CJ,XLXSBJDMX_TZQCPBJ,XLXSBJDMX_TZCPBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_TZQBJJE,XLXSBJDMX_TZBJJE,");
            sql.Add("XLXSBJDMX_BJJE,XLXSBJDMX_PJJE,XLXSBJDMX_JGBJJ,XLXSBJDMX_CLCB,XLXSBJDMX_JGBBJLJJCL,XLXSBJDMX_JGBBJJCL,XLXSBJDMX_JGBBJJCE,XLXSBJDMX_YXJG,XLXSBJDMX_CLZL,XLXSBJDMX_YXJJCL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCBJCL,XLXSBJDMX_BJCPSD,");
            sql.Add("XLXSBJDMX_BJSDBZ,XLXSBJDMX_CLCBJCLSDBZ,XLXSBJDMX_TZQZDXJ,XLXSBJDMX_TZZDXJ,XLXSBJDMX_ZDXJ,XLXSBJDMX_ZDXJJCL,XLXSBJDMX_JSJG,XLXSBJDMX_JSJJE,XLXSBJDMX_JSJJCL,XLXSBJDMX_YSCP,XLXSBJDMX_KHWLID,XLXSBJDMX_YZ,XLXSBJDMX_FBH,XLXSBJDMX_CPBJXJ,XLXSBJDMX_BJXJKD,XLXSBJDMX_BJXJJJ,XLXSBJDMX_BJJEXJ,XLXSBJDMX_BZ,XLXSBJDMX_BJLY,XLXSBJDMX_BJTJCZ,XLXSBJDMX_DZSC,");
            sql.Add("XLXSBJDMX_BJDHQCLCBTZ,XLXSBJDMX_ZDXJBJDID,XLXSBJDMX_ZDXJBJDXH,XLXSBJDMX_XDXLBZID,XLXSBJDMX_XDXLXHID,XLXSBJDMX_JGBBJTZ,XLXSBJDMX_JGFBZ,XLXSBJDMX_WHRID,XLXSBJDMX_WHR,XLXSBJDMX_WHSJ) ");
            sql.Add("values(:XLXSBJDMX_BJDID, :XLXSBJDMX_XH, :XLXSBJDMX_XSSX, :XLXSBJDMX_XLXHID,:XLXSBJDMX_XLGGID,:XLXSBJDMX_XLBZID,isnull(:XLXSBJDMX_DYDJID,' '),:XLXSBJDMX_XLYSID,:XLXSBJDMX_WLID,");
            sql.Add(":XLXSBJDMX_ZHCPMLMC,:XLXSBJDMX_CPMLMC,:XLXSBJDMX_BJCP,:XLXSBJDMX_GYKH,:XLXSBJDMX_PWQDID,:XLXSBJDMX_PWQDWLMC,:XLXSBJDMX_PWQDMS,:XLXSBJDMX_WGCPBZ,:XLXSBJDMX_JLDW, isnull(:XLXSBJDMX_BJSL,0),isnull(:XLXSBJDMX_JGBBJ,0),:XLXSBJDMX_JGBBJGXSJ,isnull(:XLXSBJDMX_LSJGBBJ,0),:XLXSBJDMX_JMBGS,isnull(:XLXSBJDMX_CJ,0),isnull(:XLXSBJDMX_TZQCPBJ,0),isnull(:XLXSBJDMX_TZCPBJ,0),");
            sql.Add("isnull(:XLXSBJDMX_CPBJ,0),isnull(:XLXSBJDMX_TZQBJJE,0),isnull(:XLXSBJDMX_TZBJJE,0),isnull(:XLXSBJDMX_BJJE,0),isnull(:XLXSBJDMX_PJJE,0),isnull(:XLXSBJDMX_JGBJJ,0),isnull(:XLXSBJDMX_CLCB,0),isnull(:XLXSBJDMX_JGBBJLJJCL,0),isnull(:XLXSBJDMX_JGBBJJCL,0),");
            sql.Add("isnull(:XLXSBJDMX_JGBBJJCE,0), isnull(:XLXSBJDMX_YXJG,0),isnull(:XLXSBJDMX_CLZL,0),isnull(:XLXSBJDMX_YXJJCL,0),isnull(:XLXSBJDMX_BJDHQCLCB,0),isnull(:XLXSBJDMX_CLCBJCL,0),ISNULL(:XLXSBJDMX_BJCPSD,'N'),");
            sql.Add("ISNULL(:XLXSBJDMX_BJSDBZ,'N'),ISNULL(:XLXSBJDMX_CLCBJCLSDBZ,'N'),isnull(:XLXSBJDMX_TZQZDXJ,0),isnull(:XLXSBJDMX_TZZDXJ,0),isnull(:XLXSBJDMX_ZDXJ,0),isnull(:XLXSBJDMX_ZDXJJCL,0),isnull(:XLXSBJDMX_JSJG,0),isnull(:XLXSBJDMX_JSJJE,0),isnull(:XLXSBJDMX_JSJJCL,0),:XLXSBJDMX_YSCP,:XLXSBJDMX_KHWLID,:XLXSBJDMX_YZ,");
            sql.Add(":XLXSBJDMX_FBH,:XLXSBJDMX_CPBJXJ,:XLXSBJDMX_BJXJKD,:XLXSBJDMX_BJXJJJ,:XLXSBJDMX_BJJEXJ,:XLXSBJDMX_BZ,:XLXSBJDMX_BJLY,:XLXSBJDMX_BJTJCZ,:XLXSBJDMX_DZSC,:XLXSBJDMX_BJDHQCLCBTZ,:XLXSBJDMX_ZDXJBJDID,:XLXSBJDMX_ZDXJBJDXH,:XLXSBJDMX_XDXLBZID,:XLXSBJDMX_XDXLXHID,isnull(:XLXSBJDMX_JGBBJTZ,0),:XLXSBJDMX_JGFBZ,:XLXSBJDMX_WHRID,:XLXSBJDMX_WHR,:XLXSBJDMX_WHSJ) ");
            // Records the current sequence number as the stored key, so that a later update of
            // this row locates it by that number.
            OLD_XLXSBJDMX_XH = XLXSBJDMX_XH;
            return sql;
        }
        /// <summary>
        /// Prepares and validates the row. A false return with WarningMsg set stops the insert;
        /// true defers to the base.
        /// </summary>
        public override bool Inserting(SqlBuilder sql)
        {
            // Runs first so that the quantity check below sees a normalized value. It rewrites
            // every row of Entites, not only the current one.
            SetNullToZero();
            SetField("XLXSBJDMX_BJDID", _BJDID);
            // A display order of "0" means not yet numbered. It becomes the largest existing value
            // for this quote plus 1.
            if (XLXSBJDMX_XSSX.Equals("0"))
            {
                XLXSBJDMX_XSSX = GetNewNo(_BJDID, "XLXSBJDMX_XSSX").ToString();
            }
            // A sequence number of "0" is numbered the same way. Inserted later uses this number
            // as the key for the factor tables.
            if (XLXSBJDMX_XH.Equals("0"))
            {
                XLXSBJDMX_XH = GetNewNo(_BJDID, "XLXSBJDMX_XH").ToString();
            }
            // Empty model or spec stops the insert with a warning.
            if (GetField("XLXSBJDMX_XLXHID").ToString().Trim().Equals(""))
            {
                WarningMsg = "型号不允许为空！";
                return false;
            }
            if (GetField("XLXSBJDMX_XLGGID").ToString().Trim().Equals(""))
            {
                WarningMsg = "规格不允许为空！";
                return false;
            }
            // "&nbsp;" comes from an empty grid cell and is cleared so that it is not saved as a
            // standard or voltage value.
            if (GetField("XLXSBJDMX_XLBZID").ToString().Trim().Equals("&nbsp;"))
            {
                SetField("XLXSBJDMX_XLBZID", "");
            }
            if (GetField("XLXSBJDMX_DYDJID").ToString().Trim().Equals("&nbsp;"))
            {
                SetField("XLXSBJDMX_DYDJID", "");
            }
            // The colour arrives as "id|name" from the query. Only the id before the first '|' is
            // stored.
            if (GetField("XLXSBJDMX_XLYSID").ToString().Trim().Contains("|"))
            {
                SetField("XLXSBJDMX_XLYSID", GetField("XLXSBJDMX_XLYSID").ToString().Trim().Split('|')[0]);
            }
            // A quantity below 0 stops the insert with a warning.
            if (CMISproConvert.StrToFloat(GetField("XLXSBJDMX_BJSL").ToString().Trim(), 0) < 0)
            {
                WarningMsg = "报价数量不允许小于0！";
                return false;
            }
            return base.Inserting(sql);
        }
        /// <summary>
        /// Writes the rows tied to the new line: always one XLXSBJDYZZ0 row with the twenty factor
        /// values, an XLXSBJDJJYZ row when UpdJJYZList is non-empty, and deletion of XLXSBJDMXFD
        /// and XLXSBJDMXZP rows when PFYSQKBZ is 'Y'. Each statement reuses the builder passed in,
        /// cleared first.
        /// </summary>
        public override bool Inserted(SqlBuilder sql)
        {
            // The database is opened by the name given in the EntityType attribute.
            TDatabase S_objDB = TContextDatabases.GetDatabase("DBERP");
            sql.Clear();
            sql.Add("insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH,XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,");
            sql.Add("                        XLXSBJDYZZ0_YZZ05,XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10,");
            sql.Add("                        XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,");
            sql.Add("                        XLXSBJDYZZ0_YZZ15,XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20)");
            sql.Add(" values(:pBJDID,:pBJDXH,:pYZZ01,:pYZZ02,:pYZZ03,:pYZZ04,:pYZZ05,:pYZZ06,:pYZZ07,:pYZZ08,:pYZZ09,:pYZZ10,:pYZZ11,:pYZZ12,:pYZZ13,:pYZZ14,:pYZZ15,:pYZZ16,:pYZZ17,:pYZZ18,:pYZZ19,:pYZZ20)");
            sql.ParamByName("pBJDID").Value = _BJDID;
            // This is the sequence number that Inserting may just have assigned.
            sql.ParamByName("pBJDXH").Value = GetField("XLXSBJDMX_XH");
            sql.ParamByName("pYZZ01").Value = GetField("TZYZ_BJ01");
            sql.ParamByName("pYZZ02").Value = GetField("TZYZ_BJ02");
            sql.ParamByName("pYZZ03").Value = GetField("TZYZ_BJ03");
            sql.ParamByName("pYZZ04").Value = GetField("TZYZ_BJ04");
            sql.ParamByName("pYZZ05").Value = GetField("TZYZ_BJ05");
            sql.ParamByName("pYZZ06").Value = GetField("TZYZ_BJ06");
            sql.ParamByName("pYZZ07").Value = GetField("TZYZ_BJ07");
            sql.ParamByName("pYZZ08").Value = GetField("TZYZ_BJ08");
            sql.ParamByName("pYZZ09").Value = GetField("TZYZ_BJ09");
            sql.ParamByName("pYZZ10").Value = GetField("TZYZ_BJ10");
            sql.ParamByName("pYZZ11").Value = GetField("TZYZ_BJ11");
            sql.ParamByName("pYZZ12").Value = GetField("TZYZ_BJ12");
            sql.ParamByName("pYZZ13").Value = GetField("TZYZ_BJ13");
            sql.ParamByName("pYZZ14").Value = GetField("TZYZ_BJ14");
            sql.ParamByName("pYZZ15").Value = GetField("TZYZ_BJ15");
            sql.ParamByName("pYZZ16").Value = GetField("TZYZ_BJ16");
            sql.ParamByName("pYZZ17").Value = GetField("TZYZ_BJ17");
            sql.ParamByName("pYZZ18").Value = GetField("TZYZ_BJ18");
            sql.ParamByName("pYZZ19").Value = GetField("TZYZ_BJ19");
            sql.ParamByName("pYZZ20").Value = GetField("TZYZ_BJ20");
            S_objDB.ExecSQL(sql);
            if (!GetField("UpdJJYZList").ToString().Trim().Equals(""))
            {
                // Splitting "1|2|...|20|7" gives 21 parts. Parts 0 to 19 go to YZZ01 to YZZ20 and
                // part 20 to YSJDZ. Each part is converted with StrToFloat and a default of 0.
                string[] S_sJJYZList = (GetField("UpdJJYZList").ToString().Trim()).Split('|');
                sql.Clear();
                sql.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID,XLXSBJDJJYZ_XH,XLXSBJDJJYZ_YZZ01,XLXSBJDJJYZ_YZZ02,XLXSBJDJJYZ_YZZ03,XLXSBJDJJYZ_YZZ04,");
                sql.Add("                        XLXSBJDJJYZ_YZZ05,XLXSBJDJJYZ_YZZ06,XLXSBJDJJYZ_YZZ07,XLXSBJDJJYZ_YZZ08,XLXSBJDJJYZ_YZZ09,XLXSBJDJJYZ_YZZ10,XLXSBJDJJYZ_YZZ11,XLXSBJDJJYZ_YZZ12,XLXSBJDJJYZ_YZZ13,XLXSBJDJJYZ_YZZ14,XLXSBJDJJYZ_YZZ15,XLXSBJDJJYZ_YZZ16,XLXSBJDJJYZ_YZZ17,XLXSBJDJJYZ_YZZ18,XLXSBJDJJYZ_YZZ19,XLXSBJDJJYZ_YZZ20,XLXSBJDJJYZ_YSJDZ)");
                sql.Add(" values(:pBJDID,:pBJDXH,:pYZZ01,:pYZZ02,:pYZZ03,:pYZZ04,:pYZZ05,:pYZZ06,:pYZZ07,:pYZZ08,:pYZZ09,:pYZZ10,:pYZZ11,:pYZZ12,:pYZZ13,:pYZZ14,:pYZZ15,:pYZZ16,:pYZZ17,:pYZZ18,:pYZZ19,:pYZZ20,:pYSJDZ)");
                sql.ParamByName("pBJDID").Value = _BJDID;
                sql.ParamByName("pBJDXH").Value = GetField("XLXSBJDMX_XH");
                sql.ParamByName("pYZZ01").Value = CMISproConvert.StrToFloat(S_sJJYZList[0], 0);
                sql.ParamByName("pYZZ02").Value = CMISproConvert.StrToFloat(S_sJJYZList[1], 0);
                sql.ParamByName("pYZZ03").Value = CMISproConvert.StrToFloat(S_sJJYZList[2], 0);
                sql.ParamByName("pYZZ04").Value = CMISproConvert.StrToFloat(S_sJJYZList[3], 0);
                sql.ParamByName("pYZZ05").Value = CMISproConvert.StrToFloat(S_sJJYZList[4], 0);
                sql.ParamByName("pYZZ06").Value = CMISproConvert.StrToFloat(S_sJJYZList[5], 0);
                sql.ParamByName("pYZZ07").Value = CMISproConvert.StrToFloat(S_sJJYZList[6], 0);
                sql.ParamByName("pYZZ08").Value = CMISproConvert.StrToFloat(S_sJJYZList[7], 0);
                sql.ParamByName("pYZZ09").Value = CMISproConvert.StrToFloat(S_sJJYZList[8], 0);
                sql.ParamByName("pYZZ10").Value = CMISproConvert.StrToFloat(S_sJJYZList[9], 0);
                sql.ParamByName("pYZZ11").Value = CMISproConvert.StrToFloat(S_sJJYZList[10], 0);
                sql.ParamByName("pYZZ12").Value = CMISproConvert.StrToFloat(S_sJJYZList[11], 0);
                sql.ParamByName("pYZZ13").Value = CMISproConvert.StrToFloat(S_sJJYZList[12], 0);
                sql.ParamByName("pYZZ14").Value = CMISproConvert.StrToFloat(S_sJJYZList[13], 0);
                sql.ParamByName("pYZZ15").Value = CMISproConvert.StrToFloat(S_sJJYZList[14], 0);
                sql.ParamByName("pYZZ16").Value = CMISproConvert.StrToFloat(S_sJJYZList[15], 0);
                sql.ParamByName("pYZZ17").Value = CMISproConvert.StrToFloat(S_sJJYZList[16], 0);
                sql.ParamByName("pYZZ18").Value = CMISproConvert.StrToFloat(S_sJJYZList[17], 0);
                sql.ParamByName("pYZZ19").Value = CMISproConvert.StrToFloat(S_sJJYZList[18], 0);
                sql.ParamByName("pYZZ20").Value = CMISproConvert.StrToFloat(S_sJJYZList[19], 0);
                sql.ParamByName("pYSJDZ").Value = CMISproConvert.StrToFloat(S_sJJYZList[20], 0);
                S_objDB.ExecSQL(sql);
            }
            // Only the exact value 'Y' clears the detail rows. The query always loads 'N', so the
            // clearing happens only when a caller sets the flag.
            if (GetField("PFYSQKBZ").ToString().Trim().Equals("Y"))
            {
                sql.Clear();
                sql.Add("delete from XLXSBJDMXFD where XLXSBJDMXFD_BJDID = :XLXSBJDMXFD_BJDID and XLXSBJDMXFD_BJDXH = :XLXSBJDMXFD_BJDXH");
                sql.ParamByName("XLXSBJDMXFD_BJDID").Value = _BJDID;
                sql.ParamByName("XLXSBJDMXFD_BJDXH").Value = GetField("XLXSBJDMX_XH");
                S_objDB.ExecSQL(sql);
                sql.Clear();
                sql.Add("delete from XLXSBJDMXZP where XLXSBJDMXZP_BJDID = :XLXSBJDMXZP_BJDID and XLXSBJDMXZP_BJDXH = :XLXSBJDMXZP_BJDXH");
                sql.ParamByName("XLXSBJDMXZP_BJDID").Value = _BJDID;
                sql.ParamByName("XLXSBJDMXZP_BJDXH").Value = GetField("XLXSBJDMX_XH");
                S_objDB.ExecSQL(sql);
            }
            return base.Inserted(sql);
        }
        /// <summary>
        /// Rewrites every stored column of the line, including its sequence number. The WHERE uses
        /// OLD_XLXSBJDMX_XH, so a line loaded with XH 3 and edited to XH 7 is found under 3 and
        /// saved as 7.
        /// </summary>
        public override SqlBuilder SetUpdateSql()
        {
            SqlBuilder sql = base.SetUpdateSql();
            sql.Add(" update XLXSBJDMX set ");
            sql.Add("   XLXSBJDMX_XH=:XLXSBJDMX_XH,");
            sql.Add("   XLXSBJDMX_XSSX=:XLXSBJDMX_XSSX,");
            sql.Add("   XLXSBJDMX_XLXHID=:XLXSBJDMX_XLXHID,");
            sql.Add("   XLXSBJDMX_XLGGID=:XLXSBJDMX_XLGGID,");
            sql.Add("   XLXSBJDMX_XLBZID=:XLXSBJDMX_XLBZID,");
            // A missing voltage is stored as a single blank, as on insert.
            sql.Add("   XLXSBJDMX_DYDJID=isnull(:XLXSBJDMX_DYDJID,' '),");
            sql.Add("   XLXSBJDMX_XLYSID=:XLXSBJDMX_XLYSID,");
            sql.Add("   XLXSBJDMX_WLID=:XLXSBJDMX_WLID,");
            sql.Add("   XLXSBJDMX_ZHCPMLMC=:XLXSBJDMX_ZHCPMLMC,");
            sql.Add("   XLXSBJDMX_CPMLMC=:XLXSBJDMX_CPMLMC,");
            sql.Add("   XLXSBJDMX_BJCP=:XLXSBJDMX_BJCP,");
            sql.Add("   XLXSBJDMX_GYKH=:XLXSBJDMX_GYKH,");
            sql.Add("   XLXSBJDMX_PWQDID=:XLXSBJDMX_PWQDID,");
            sql.Add("   XLXSBJDMX_PWQDWLMC=:XLXSBJDMX_PWQDWLMC,");
            sql.Add("   XLXSBJDMX_PWQDMS=:XLXSBJDMX_PWQDMS,");
            sql.Add("   XLXSBJDMX_WGCPBZ=:XLXSBJDMX_WGCPBZ,");
            sql.Add("   XLXSBJDMX_JLDW=:XLXSBJDMX_JLDW,");
            sql.Add("   XLXSBJDMX_BJSL=isnull(:XLXSBJDMX_BJSL,0),");
            sql.Add("   XLXSBJDMX_JGBBJ=isnull(:XLXSBJDMX_JGBBJ,0),");
            sql.Add("   XLXSBJDMX_JGBBJGXSJ=:XLXSBJDMX_JGBBJGXSJ, ");
            sql.Add("   XLXSBJDMX_LSJGBBJ=isnull(:XLXSBJDMX_LSJGBBJ,0),");
            sql.Add("   XLXSBJDMX_JMBGS=:XLXSBJDMX_JMBGS, ");
            sql.Add("   XLXSBJDMX_CJ=isnull(:XLXSBJDMX_CJ,0),");
            sql.Add("   XLXSBJDMX_TZQCPBJ=isnull(:XLXSBJDMX_TZQCPBJ,0),");
            sql.Add("   XLXSBJDMX_TZCPBJ=isnull(:XLXSBJDMX_TZCPBJ,0),");
            sql.Add("   XLXSBJDMX_CPBJ=isnull(:XLXSBJDMX_CPBJ,0),");
            sql.Add("   XLXSBJDMX_TZQBJJE=isnull(:XLXSBJDMX_TZQBJJE,0),");
            sql.Add("   XLXSBJDMX_TZBJJE=isnull(:XLXSBJDMX_TZBJJE,0),");
            sql.Add("   XLXSBJDMX_BJJE=isnull(:XLXSBJDMX_BJJE,0),");
            sql.Add("   XLXSBJDMX_PJJE=ISNULL(:XLXSBJDMX_PJJE,0),");
            sql.Add("   XLXSBJDMX_JGBJJ=isnull(:XLXSBJDMX_JGBJJ,0),");
            sql.Add("   XLXSBJDMX_CLCB=isnull(:XLXSBJDMX_CLCB,0),");
            sql.Add("   XLXSBJDMX_JGBBJLJJCL=isnull(:XLXSBJDMX_JGBBJLJJCL,0),");
            sql.Add("   XLXSBJDMX_JGBBJJCL=isnull(:XLXSBJDMX_JGBBJJCL,0),");
            sql.Add("   XLXSBJDMX_JGBBJJCE=isnull(:XLXSBJDMX_JGBBJJCE,0),");
            sql.Add("   XLXSBJDMX_YXJG=isnull(:XLXSBJDMX_YXJG,0),");
            sql.Add("   XLXSBJDMX_DZSC=ISNULL(:XLXSBJDMX_DZSC,'N'),");
            sql.Add("   XLXSBJDMX_CLZL=isnull(:XLXSBJDMX_CLZL,0),");
            sql.Add("   XLXSBJDMX_YXJJCL=isnull(:XLXSBJDMX_YXJJCL,0),");
            sql.Add("   XLXSBJDMX_BJDHQCLCB=isnull(:XLXSBJDMX_BJDHQCLCB,0),");
            sql.Add("   XLXSBJDMX_CLCBJCL=isnull(:XLXSBJDMX_CLCBJCL,0),");
            sql.Add("   XLXSBJDMX_BJCPSD=ISNULL(:XLXSBJDMX_BJCPSD,'N'),");
            sql.Add("   XLXSBJDMX_BJSDBZ=ISNULL(:XLXSBJDMX_BJSDBZ,'N'),");
            sql.Add("   XLXSBJDMX_CLCBJCLSDBZ=ISNULL(:XLXSBJDMX_CLCBJCLSDBZ,'N'),");
            sql.Add("   XLXSBJDMX_TZQZDXJ=ISNULL(:XLXSBJDMX_TZQZDXJ,0),");
            sql.Add("   XLXSBJDMX_TZZDXJ=ISNULL(:XLXSBJDMX_TZZDXJ,0),");
            sql.Add("   XLXSBJDMX_ZDXJ=ISNULL(:XLXSBJDMX_ZDXJ,0),");
            sql.Add("   XLXSBJDMX_ZDXJJCL=ISNULL(:XLXSBJDMX_ZDXJJCL,0),");
            sql.Add("   XLXSBJDMX_JSJG=ISNULL(:XLXSBJDMX_JSJG,0),");
            sql.Add("   XLXSBJDMX_JSJJE=ISNULL(:XLXSBJDMX_JSJJE,0),");
            sql.Add("   XLXSBJDMX_JSJJCL=ISNULL(:XLXSBJDMX_JSJJCL,0),");
            sql.Add("   XLXSBJDMX_YSCP=:XLXSBJDMX_YSCP,");
            sql.Add("   XLXSBJDMX_KHWLID=:XLXSBJDMX_KHWLID,");
            sql.Add("   XLXSBJDMX_YZ=:XLXSBJDMX_YZ, ");
            sql.Add("   XLXSBJDMX_FBH=:XLXSBJDMX_FBH, ");
            sql.Add("   XLXSBJDMX_CPBJXJ=:XLXSBJDMX_CPBJXJ, ");
            sql.Add("   XLXSBJDMX_BJXJKD=:XLXSBJDMX_BJXJKD, ");
            sql.Add("   XLXSBJDMX_BJXJJJ=:XLXSBJDMX_BJXJJJ, ");
            sql.Add("   XLXSBJDMX_BJJEXJ=:XLXSBJDMX_BJJEXJ, ");
            sql.Add("   XLXSBJDMX_BZ=:XLXSBJDMX_BZ, ");
            sql.Add("   XLXSBJDMX_BJLY=:XLXSBJDMX_BJLY, ");
            sql.Add("   XLXSBJDMX_BJTJCZ=:XLXSBJDMX_BJTJCZ, ");
            sql.Add("   XLXSBJDMX_BJDHQCLCBTZ=:XLXSBJDMX_BJDHQCLCBTZ, ");
            sql.Add("   XLXSBJDMX_ZDXJBJDID=:XLXSBJDMX_ZDXJBJDID, ");
            sql.Add("   XLXSBJDMX_ZDXJBJDXH=:XLXSBJDMX_ZDXJBJDXH, ");
            sql.Add("   XLXSBJDMX_XDXLBZID=:XLXSBJDMX_XDXLBZID, ");
            sql.Add("   XLXSBJDMX_XDXLXHID=:XLXSBJDMX_XDXLXHID, ");
            sql.Add("   XLXSBJDMX_JGBBJTZ=:XLXSBJDMX_JGBBJTZ, ");
            sql.Add("   XLXSBJDMX_JGFBZ=:XLXSBJDMX_JGFBZ, ");
            sql.Add("   XLXSBJDMX_WHRID=:XLXSBJDMX_WHRID, ");
            sql.Add("   XLXSBJDMX_WHR=:XLXSBJDMX_WHR, ");
            sql.Add("   XLXSBJDMX_WHSJ=:XLXSBJDMX_WHSJ ");
            sql.Add(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID");
            // The old key is what makes renumbering possible. Binding the new XH here would miss
            // the stored row.
            sql.Add("   and XLXSBJDMX_XH = :OLD_XLXSBJDMX_XH ");
            return sql;
        }
        /// <summary>
        /// Deletes by quote id and the row's current sequence number. Deleted removes the side rows
        /// afterwards.
        /// </summary>
        public override SqlBuilder SetDeleteSql()
        {
            SqlBuilder sql = base.SetDeleteSql();
            sql.Add("delete from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_XH = :XLXSBJDMX_XH");
            return sql;
        }
        /// <summary>
        /// Same preparation as Inserting, except that a sequence number of "0" is rejected instead
        /// of numbered, because an existing line must already have one.
        /// </summary>
        public override bool Updating(SqlBuilder sql)
        {
            SetNullToZero();
            SetField("XLXSBJDMX_BJDID", _BJDID);
            if (XLXSBJDMX_XSSX.Equals("0"))
            {
                XLXSBJDMX_XSSX = GetNewNo(_BJDID, "XLXSBJDMX_XSSX").ToString();
            }
            // A zero sequence number stops the update with a warning.
            if (GetField("XLXSBJDMX_XH").ToString().Trim().Equals("0"))
            {
                WarningMsg = "明细数据序号不允许为空！";
                return false;
            }
            if (GetField("XLXSBJDMX_XLXHID").ToString().Trim().Equals(""))
            {
                WarningMsg = "型号不允许为空！";
                return false;
            }
            if (GetField("XLXSBJDMX_XLGGID").ToString().Trim().Equals(""))
            {
                WarningMsg = "规格不允许为空！";
                return false;
            }
            if (GetField("XLXSBJDMX_XLBZID").ToString().Trim().Equals("&nbsp;"))
            {
                SetField("XLXSBJDMX_XLBZID", "");
            }
            if (GetField("XLXSBJDMX_DYDJID").ToString().Trim().Equals("&nbsp;"))
            {
                SetField("XLXSBJDMX_DYDJID", "");
            }
            // Drops the "|name" part that the query adds to the colour, as on insert.
            if (GetField("XLXSBJDMX_XLYSID").ToString().Trim().Contains("|"))
            {
                SetField("XLXSBJDMX_XLYSID", GetField("XLXSBJDMX_XLYSID").ToString().Trim().Split('|')[0]);
            }
            if (CMISproConvert.StrToFloat(GetField("XLXSBJDMX_BJSL").ToString().Trim(), 0) < 0)
            {
                WarningMsg = "报价数量不允许小于0！";
                return false;
            }
            return base.Updating(sql);
        }
        /// <summary>
        /// Moves the factor rows with the line. Both XLXSBJDYZZ0 and, when UpdJJYZList is
        /// non-empty, XLXSBJDJJYZ are found under the old sequence number and given the new one
        /// along with the new values. When PFYSQKBZ is 'Y', the detail rows are then deleted.
        /// </summary>
        public override bool Updated(SqlBuilder sql)
        {
            TDatabase S_objDB = TContextDatabases.GetDatabase("DBERP");
            sql.Clear();
            sql.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_XH=:pBJDXH,XLXSBJDYZZ0_YZZ01=:pYZZ01,XLXSBJDYZZ0_YZZ02=:pYZZ02,XLXSBJDYZZ0_YZZ03=:pYZZ03,XLXSBJDYZZ0_YZZ04=:pYZZ04,XLXSBJDYZZ0_YZZ05=:pYZZ05,");
            sql.Add("                       XLXSBJDYZZ0_YZZ06=:pYZZ06,XLXSBJDYZZ0_YZZ07=:pYZZ07,XLXSBJDYZZ0_YZZ08=:pYZZ08,XLXSBJDYZZ0_YZZ09=:pYZZ09,XLXSBJDYZZ0_YZZ10=:pYZZ10, ");
            sql.Add("                       XLXSBJDYZZ0_YZZ11=:pYZZ11,XLXSBJDYZZ0_YZZ12=:pYZZ12,XLXSBJDYZZ0_YZZ13=:pYZZ13,XLXSBJDYZZ0_YZZ14=:pYZZ14,XLXSBJDYZZ0_YZZ15=:pYZZ15,");
            sql.Add("                       XLXSBJDYZZ0_YZZ16=:pYZZ16,XLXSBJDYZZ0_YZZ17=:pYZZ17,XLXSBJDYZZ0_YZZ18=:pYZZ18,XLXSBJDYZZ0_YZZ19=:pYZZ19,XLXSBJDYZZ0_YZZ20=:pYZZ20 ");
            // As in SetUpdateSql, the side row is located by the key it was stored under.
            sql.Add(" where XLXSBJDYZZ0_BJDID=:pBJDID and XLXSBJDYZZ0_XH=:OLD_XLXSBJDMX_XH");
            sql.ParamByName("pBJDID").Value = _BJDID;
            sql.ParamByName("OLD_XLXSBJDMX_XH").Value = GetField("OLD_XLXSBJDMX_XH");
            sql.ParamByName("pBJDXH").Value = GetField("XLXSBJDMX_XH");
            sql.ParamByName("pYZZ01").Value = GetField("TZYZ_BJ01");
            sql.ParamByName("pYZZ02").Value = GetField("TZYZ_BJ02");
            sql.ParamByName("pYZZ03").Value = GetField("TZYZ_BJ03");
            sql.ParamByName("pYZZ04").Value = GetField("TZYZ_BJ04");
            sql.ParamByName("pYZZ05").Value = GetField("TZYZ_BJ05");
            sql.ParamByName("pYZZ06").Value = GetField("TZYZ_BJ06");
            sql.ParamByName("pYZZ07").Value = GetField("TZYZ_BJ07");
            sql.ParamByName("pYZZ08").Value = GetField("TZYZ_BJ08");
            sql.ParamByName("pYZZ09").Value = GetField("TZYZ_BJ09");
            sql.ParamByName("pYZZ10").Value = GetField("TZYZ_BJ10");
            sql.ParamByName("pYZZ11").Value = GetField("TZYZ_BJ11");
            sql.ParamByName("pYZZ12").Value = GetField("TZYZ_BJ12");
            sql.ParamByName("pYZZ13").Value = GetField("TZYZ_BJ13");
            sql.ParamByName("pYZZ14").Value = GetField("TZYZ_BJ14");
            sql.ParamByName("pYZZ15").Value = GetField("TZYZ_BJ15");
            sql.ParamByName("pYZZ16").Value = GetField("TZYZ_BJ16");
            sql.ParamByName("pYZZ17").Value = GetField("TZYZ_BJ17");
            sql.ParamByName("pYZZ18").Value = GetField("TZYZ_BJ18");
            sql.ParamByName("pYZZ19").Value = GetField("TZYZ_BJ19");
            sql.ParamByName("pYZZ20").Value = GetField("TZYZ_BJ20");
            S_objDB.ExecSQL(sql);

            if (!GetField("UpdJJYZList").ToString().Trim().Equals(""))
            {
                // The same 21-part layout as in Inserted: YZZ01 to YZZ20, then YSJDZ at index 20.
                string[] S_sJJYZList = (GetField("UpdJJYZList").ToString().Trim()).Split('|');
                sql.Clear();
                sql.Add("update XLXSBJDJJYZ set XLXSBJDJJYZ_XH=:pBJDXH,XLXSBJDJJYZ_YZZ01=:pYZZ01,XLXSBJDJJYZ_YZZ02=:pYZZ02,XLXSBJDJJYZ_YZZ03=:pYZZ03,XLXSBJDJJYZ_YZZ04=:pYZZ04,XLXSBJDJJYZ_YZZ05=:pYZZ05,");
                sql.Add("                       XLXSBJDJJYZ_YZZ06=:pYZZ06,XLXSBJDJJYZ_YZZ07=:pYZZ07,XLXSBJDJJYZ_YZZ08=:pYZZ08,XLXSBJDJJYZ_YZZ09=:pYZZ09,XLXSBJDJJYZ_YZZ10=:pYZZ10,XLXSBJDJJYZ_YZZ11=:pYZZ11,XLXSBJDJJYZ_YZZ12=:pYZZ12,XLXSBJDJJYZ_YZZ13=:pYZZ13,XLXSBJDJJYZ_YZZ14=:pYZZ14,XLXSBJDJJYZ_YZZ15=:pYZZ15,XLXSBJDJJYZ_YZZ16=:pYZZ16,XLXSBJDJJYZ_YZZ17=:pYZZ17,XLXSBJDJJYZ_YZZ18=:pYZZ18,XLXSBJDJJYZ_YZZ19=:pYZZ19,XLXSBJDJJYZ_YZZ20=:pYZZ20,XLXSBJDJJYZ_YSJDZ=:pYSJDZ ");
                sql.Add(" where XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=:OLD_XLXSBJDMX_XH");
                sql.ParamByName("pBJDID").Value = _BJDID;
                sql.ParamByName("OLD_XLXSBJDMX_XH").Value = GetField("OLD_XLXSBJDMX_XH");
                sql.ParamByName("pBJDXH").Value = GetField("XLXSBJDMX_XH");
                sql.ParamByName("pYZZ01").Value = CMISproConvert.StrToFloat(S_sJJYZList[0], 0);
                sql.ParamByName("pYZZ02").Value = CMISproConvert.StrToFloat(S_sJJYZList[1], 0);
                sql.ParamByName("pYZZ03").Value = CMISproConvert.StrToFloat(S_sJJYZList[2], 0);
                sql.ParamByName("pYZZ04").Value = CMISproConvert.StrToFloat(S_sJJYZList[3], 0);
                sql.ParamByName("pYZZ05").Value = CMISproConvert.StrToFloat(S_sJJYZList[4], 0);
                sql.ParamByName("pYZZ06").Value = CMISproConvert.StrToFloat(S_sJJYZList[5], 0);
                sql.ParamByName("pYZZ07").Value = CMISproConvert.StrToFloat(S_sJJYZList[6], 0);
                sql.ParamByName("pYZZ08").Value = CMISproConvert.StrToFloat(S_sJJYZList[7], 0);
                sql.ParamByName("pYZZ09").Value = CMISproConvert.StrToFloat(S_sJJYZList[8], 0);
                sql.ParamByName("pYZZ10").Value = CMISproConvert.StrToFloat(S_sJJYZList[9], 0);
                sql.ParamByName("pYZZ11").Value = CMISproConvert.StrToFloat(S_sJJYZList[10], 0);
                sql.ParamByName("pYZZ12").Value = CMISproConvert.StrToFloat(S_sJJYZList[11], 0);
                sql.ParamByName("pYZZ13").Value = CMISproConvert.StrToFloat(S_sJJYZList[12], 0);
                sql.ParamByName("pYZZ14").Value = CMISproConvert.StrToFloat(S_sJJYZList[13], 0);
                sql.ParamByName("pYZZ15").Value = CMISproConvert.StrToFloat(S_sJJYZList[14], 0);
                sql.ParamByName("pYZZ16").Value = CMISproConvert.StrToFloat(S_sJJYZList[15], 0);
                sql.ParamByName("pYZZ17").Value = CMISproConvert.StrToFloat(S_sJJYZList[16], 0);
                sql.ParamByName("pYZZ18").Value = CMISproConvert.StrToFloat(S_sJJYZList[17], 0);
                sql.ParamByName("pYZZ19").Value = CMISproConvert.StrToFloat(S_sJJYZList[18], 0);
                sql.ParamByName("pYZZ20").Value = CMISproConvert.StrToFloat(S_sJJYZList[19], 0);
                sql.ParamByName("pYSJDZ").Value = CMISproConvert.StrToFloat(S_sJJYZList[20], 0);
                S_objDB.ExecSQL(sql);
            }
            if (GetField("PFYSQKBZ").ToString().Trim().Equals("Y"))
            {
                sql.Clear();
                sql.Add("delete from XLXSBJDMXFD where XLXSBJDMXFD_BJDID = :XLXSBJDMXFD_BJDID and XLXSBJDMXFD_BJDXH = :XLXSBJDMXFD_BJDXH");
                sql.ParamByName("XLXSBJDMXFD_BJDID").Value = _BJDID;
                sql.ParamByName("XLXSBJDMXFD_BJDXH").Value = GetField("XLXSBJDMX_XH");
                S_objDB.ExecSQL(sql);
                sql.Clear();
                sql.Add("delete from XLXSBJDMXZP where XLXSBJDMXZP_BJDID = :XLXSBJDMXZP_BJDID and XLXSBJDMXZP_BJDXH = :XLXSBJDMXZP_BJDXH");
                sql.ParamByName("XLXSBJDMXZP_BJDID").Value = _BJDID;
                sql.ParamByName("XLXSBJDMXZP_BJDXH").Value = GetField("XLXSBJDMX_XH");
                S_objDB.ExecSQL(sql);
            }
            return base.Updated(sql);
        }
        /// <summary>
        /// Removes every side row keyed by this line's quote id and sequence number from
        /// XLXSBJDYZZ0, XLXSBJDJJYZ, XLXSBJDMXFD, XLXSBJDMXZP and XLXSBJDGYJD. It then returns the
        /// base result.
        /// </summary>
        public override bool Deleted(SqlBuilder sql)
        {
            TDatabase S_objDB = TContextDatabases.GetDatabase("DBERP");
            sql.Clear();
            sql.Add("delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID = :XLXSBJDYZZ0_BJDID and XLXSBJDYZZ0_XH = :XLXSBJDYZZ0_XH");
            sql.ParamByName("XLXSBJDYZZ0_BJDID").Value = _BJDID;
            sql.ParamByName("XLXSBJDYZZ0_XH").Value = GetField("XLXSBJDMX_XH");
            S_objDB.ExecSQL(sql);
            sql.Clear();
            sql.Add("delete from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID = :XLXSBJDJJYZ_BJDID and XLXSBJDJJYZ_XH = :XLXSBJDJJYZ_XH");
            sql.ParamByName("XLXSBJDJJYZ_BJDID").Value = _BJDID;
            sql.ParamByName("XLXSBJDJJYZ_XH").Value = GetField("XLXSBJDMX_XH");
            S_objDB.ExecSQL(sql);
            sql.Clear();
            sql.Add("delete from XLXSBJDMXFD where XLXSBJDMXFD_BJDID = :XLXSBJDMXFD_BJDID and XLXSBJDMXFD_BJDXH = :XLXSBJDMXFD_BJDXH");
            sql.ParamByName("XLXSBJDMXFD_BJDID").Value = _BJDID;
            sql.ParamByName("XLXSBJDMXFD_BJDXH").Value = GetField("XLXSBJDMX_XH");
            S_objDB.ExecSQL(sql);
            sql.Clear();
            sql.Add("delete from XLXSBJDMXZP where XLXSBJDMXZP_BJDID = :XLXSBJDMXZP_BJDID and XLXSBJDMXZP_BJDXH = :XLXSBJDMXZP_BJDXH");
            sql.ParamByName("XLXSBJDMXZP_BJDID").Value = _BJDID;
            sql.ParamByName("XLXSBJDMXZP_BJDXH").Value = GetField("XLXSBJDMX_XH");
            S_objDB.ExecSQL(sql);
            sql.Clear();
            sql.Add("delete from XLXSBJDGYJD where XLXSBJDGYJD_BJDID = :XLXSBJDGYJD_BJDID and XLXSBJDGYJD_BJDXH = :XLXSBJDGYJD_BJDXH");
            sql.ParamByName("XLXSBJDGYJD_BJDID").Value = _BJDID;
            sql.ParamByName("XLXSBJDGYJD_BJDXH").Value = GetField("XLXSBJDMX_XH");
            S_objDB.ExecSQL(sql);
            return base.Deleted(sql);
        }
        /// <summary>
        /// 科学计数法处理
        /// </summary>
        private void SetNullToZero()
        {
            // Saves the active row, because the loop moves ActIndex across all rows; it is
            // restored at the end so that the caller's current row is unchanged.
            int iIndex = ActIndex;
            // Every row of Entites is processed on each call, so a single insert or update also
            // normalizes the other loaded rows.
            for (int row = 0; row < Entites.Rows.Count; row++)
            {
                ActIndex = row;
                foreach (KeyValuePair<string, DataMemberAttribute> item in EntityFields)
                {
                    // 仅处理整型字段
                    if (item.Value.DbType == TGtdbType.gtInteger)
                    {
                        object objValue = GetField(item.Key);
                        // Blank or null values of numeric fields become "0", which the statements
                        // then bind.
                        string sValue = objValue != null ? objValue.ToString().Trim() : "";

                        // 空值处理
                        if (string.IsNullOrEmpty(sValue))
                        {
                            SetField(item.Key, "0");
                            continue;
                        }

                        // 科学计数法处理
                        if (IsScientificNotation(sValue))
                        {
                            // Exponent-form text such as "1.5E-07" or the shorthand "1.5-7" is
                            // rewritten as plain decimal text. A value that cannot be parsed
                            // becomes "0".
                            try
                            {
                                // 1.5E-07 formatted with up to twenty decimals gives "0.00000015".
                                double doubleValue = ParseScientificNotation(sValue);
                                // 转换为适合数据库的精度（根据需求调整小数位数）
                                string formattedValue = doubleValue.ToString("0.####################");
                                SetField(item.Key, formattedValue);
                            }
                            catch
                            {
                                // 转换失败时赋默认值
                                SetField(item.Key, "0");
                            }
                        }
                        else if (objValue is double || objValue is float)
                        {
                            // 浮点型转字符串，保留10位小数（避免科学计数法）
                            decimal decimalValue = Convert.ToDecimal(objValue);
                            // Only doubles and floats whose text is not in exponent form reach
                            // this branch. The value goes through decimal and keeps at most ten
                            // decimals, so 2.00000000004 becomes "2". Values of any other type are
                            // left as they are.
                            SetField(item.Key, decimalValue.ToString("0.##########"));
                        }
                    }
                }
            }
            // Restores the row that was active before the loop.
            ActIndex = iIndex;
        }

        /// <summary>
        ///  辅助方法：分割科学计数法的指数部分
        /// </summary>
        private bool TrySplitShorthand(string value, char separator, out string sMantissa, out string sExponent)
        {
            // Both outputs are empty when the method returns false.
            sMantissa = "";
            sExponent = "";

            // At least three characters are needed for a mantissa, a separator and one exponent
            // digit.
            if (value.Length <= 2) return false;

            // A leading minus belongs to the mantissa, so the search for '-' starts after it.
            // "-2.5-3" splits into "-2.5" and "3".
            int iSplitPos = (value[0] == '-') ? 1 : 0;
            int iExpPos = value.IndexOf(separator, iSplitPos);

            // The separator must be neither the first nor the last character. "+15" and "1.5-" are
            // therefore rejected.
            if (iExpPos <= 0 || iExpPos >= value.Length - 1) return false;

            sMantissa = value.Substring(0, iExpPos);
            sExponent = value.Substring(iExpPos + 1);
            return true;
        }

        /// <summary>
        /// 判断是否是科学计数法
        /// </summary>
        private bool IsScientificNotation(string value)
        {
            // Empty text is never treated as exponent form.
            if (string.IsNullOrEmpty(value))
                return false;

            // 标准格式：1.00000E+15、3.14e-5
            if (value.IndexOf('e') >= 0 || value.IndexOf('E') >= 0)
            {
                double d;
                // When the text contains 'e' or 'E', the answer is simply whether it parses as a
                // double under invariant culture. "1.5E" returns false here and is not tried as
                // shorthand.
                return double.TryParse(
                    value,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, // 显式指定区域
                    out d
                );
            }

            // 简写格式：1.00000-15、1.00000+15
            double dMantissa;
            // The shorthand form is a mantissa, then '-' or '+', then an integer exponent, so
            // "1.00000-15" is accepted. A plain negative number such as "-15" has no separator
            // after its sign and is rejected. The mantissa is parsed with the current culture.
            int iExponent;
            string sMantissaStr, sExponentStr;

            // 检测完整简写（如1.00000-15）
            if (TrySplitShorthand(value, '-', out sMantissaStr, out sExponentStr) &&
                double.TryParse(sMantissaStr, out dMantissa) &&
                int.TryParse(sExponentStr, out iExponent))
            {
                return true;
            }

            // 检测完整简写（如1.00000+15）
            if (TrySplitShorthand(value, '+', out sMantissaStr, out sExponentStr) &&
                double.TryParse(sMantissaStr, out dMantissa) &&
                int.TryParse(sExponentStr, out iExponent))
            {
                return true;
            }

            // Text that is neither form is left for SetNullToZero's other branches.
            return false;
        }

        /// <summary>
        /// 解析科学计数法为普通数值
        /// </summary>
        private double ParseScientificNotation(string value)
        {
            // 标准格式
            if (value.IndexOf('e') >= 0 || value.IndexOf('E') >= 0)
            {
                // Invariant culture with NumberStyles.Float, matching the check in
                // IsScientificNotation.
                return double.Parse(
                    value,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture
                );
            }

            // 简写格式：1.00000-15、1.00000+15
            double dMantissa;
            int iExponent;
            string sMantissaStr, sExponentStr;

            // 完整简写
            if (TrySplitShorthand(value, '-', out sMantissaStr, out sExponentStr) &&
                double.TryParse(sMantissaStr, out dMantissa) &&
                int.TryParse(sExponentStr, out iExponent))
            {
                // A '-' separator means a negative exponent, so "1.00000-15" becomes 1 × 10^-15.
                return dMantissa * Math.Pow(10, -iExponent);
            }

            if (TrySplitShorthand(value, '+', out sMantissaStr, out sExponentStr) &&
                double.TryParse(sMantissaStr, out dMantissa) &&
                int.TryParse(sExponentStr, out iExponent))
            {
                // A '+' separator means a positive exponent, so "1.5+3" becomes 1500.
                return dMantissa * Math.Pow(10, iExponent);
            }

            // Reached only when neither shorthand split parses. double.Parse throws on text it
            // cannot read, and SetNullToZero's catch turns that into "0".
            return double.Parse(value);
        }

        /// <summary>
        /// Returns one more than the largest value of the given column among the quote's lines, so
        /// a quote whose largest XSSX is 12 gives 13. Any exception returns 1.
        /// </summary>
        private int GetNewNo(string sID, string sField)
        {
            try
            {
                // The quote id is embedded in the condition text with single quotes doubled.
                return CMISproDataBase.GetMaxXH("DBERP", "XLXSBJDMX", sField, "XLXSBJDMX_BJDID = '" + sID.Replace("'", "''") + "'") + 1;
            }
            catch
            {
                // Any failure of the lookup numbers the line as 1.
                return 1;
            }
        }
        #endregion
    }
}
