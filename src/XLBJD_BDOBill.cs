/*
 * Maps one XLXSBJD row to an EntityObject. Its properties read and write named fields through
 * GetField and SetField, and it supplies the insert, update, delete and query statements that the
 * base class runs. Two data sets are loaded on demand and cached on the instance: the
 * extension-setting definitions and the extension values of one quote. After a completed workflow
 * action, WFAfterAction records node history and copies the workflow state back into the row; it
 * may also create or refresh a BJPS review row (pushing a new one to ZZZZ), store the
 * duplicate-check result and dispatch the linked XLBJSQ request. The duplicate check has two
 * steps: GetZDSQL builds one SQL text from the configured check types, and GetDuplicateCheckTypes
 * runs it and turns the returned tags into descriptions. CanSubmit blocks submission through
 * JudgeDifBJCP, which flags equal products with different prices, and JudgeDifBJZJE, which flags a
 * header total that differs from the detail sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPROAS;
using BraraRia.N_MODEL.Page;
using BraraRia.N_WORKFLOW;
using BraraRia.N_CONTROL.COMMON;
using BraraRia.N_CONTROL.SQLSERVER.DATABASE;
using BraraRia.N_PUBLIC;


namespace BraraRia.SalesQuote
{
    /// <summary class="TBG_DataObject">
    /// 表名：报价单 XLXSBJD 的业务对象
    /// </summary>
    [EntityType(Db = "DBERP", Table = "XLXSBJD", IsWf = true,
        IsWhr = false, WhrPrefix = "XLXSBJD",
        IsAttach = true, DocFjs = "XLXSBJD_FJS", DocGrpId = "XLXSBJD_DOCGRPID")]
    public class XLBJD_BDOBill : EntityObject
    {
        /// <summary>
        /// Backs BJDID. SetQuerySqlByKey binds this value, not the XLXSBJD_BJDID field, so it must
        /// be set through BJDID before a record is loaded by key.
        /// </summary>
        private string _BJDID;
        /// <summary>
        /// Defaults to true. When set to false, CanEdit returns false without asking the base
        /// class, so a caller can lock a record the base rule would allow editing.
        /// </summary>
        private bool _fCanE = true;
        /// <summary>
        /// Read by CanSubmit. Only the values "Y" and "5" turn on the same-product price check, and
        /// the value is passed on to JudgeDifBJCP, where "5" also adds XLXSBJDMX_XLYSID to the
        /// product key. It is empty by default, so the price check stays off unless a caller sets
        /// it.
        /// </summary>
        private string _fCanSubmit = string.Empty;
        /// <summary>
        /// Cache for AttachmentSettings. Null means not loaded yet, and the next get runs the
        /// query.
        /// </summary>
        private System.Data.DataSet _dsFJXXSZ;
        /// <summary>
        /// Cache for LoadControlSettings. It is paired with sYBJDID, which holds the quote id this
        /// data set was loaded for.
        /// </summary>
        private System.Data.DataSet _dsFJXX;
        public Dictionary<string, string> sFJXXParams = new Dictionary<string, string>();
        /// <summary>
        /// Quote id of the last LoadControlSettings call. The field is public, so writing a
        /// different value here makes the next call for the cached id query again.
        /// </summary>
        public string sYBJDID = "";
        /// <summary>
        /// Backs PricingRuleCode. CanSubmit passes it to JudgeDifBJCP, which hands it to
        /// XLBJDUtils.NormalizeUnit along with each detail row's unit.
        /// </summary>
        private string _sBJU003 = "";
        /// <summary>
        /// The detail object is created up front, so the BJDID setter and Deleting can write its
        /// BJDID without a null check. DetailItems exposes it, and the association attribute names
        /// it as storage. If DetailItems replaces it after BJDID was set, the new object keeps
        /// whatever BJDID it carries until BJDID is set again.
        /// </summary>
        private QuotationDetailBill _XLBJDMX_BDOBill = new QuotationDetailBill();

        /// <summary>
        /// ScriptIgnore keeps this property out of JavaScriptSerializer output. The setter copies
        /// the key to the detail object as well, so at that moment both refer to the same quote.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public string BJDID
        {
        	set {
                _BJDID = value;
                _XLBJDMX_BDOBill.BJDID = value;
            }
        	get { return _BJDID; }
        }

        public bool fCanE
        {
            set { _fCanE = value; }
            get { return _fCanE; }
        }

        public string fCanSubmit
        {
            set { _fCanSubmit = value; }
            get { return _fCanSubmit; }
        }

        /// <summary>
        /// Exposes _sBJU003 under this name. It is an empty string by default, and that is what
        /// NormalizeUnit receives unless a caller sets it.
        /// </summary>
        public string PricingRuleCode
        {
            set { _sBJU003 = value; }
            get { return _sBJU003; }
        }

        /// <summary class="TBG_GetData">
        /// 扩展信息设置
        /// </summary>
        public DataSet AttachmentSettings
        {
        	set { _dsFJXXSZ = value; }
        	get {
        		// The query runs only on the first get. Later gets return the same DataSet until
        		// null is assigned through the setter.
        		if (_dsFJXXSZ == null)
        		{
        			// Uses the DBERP database from TContextDatabases, the same name used by
        			// LoadControlSettings and by every static helper below.
        			TDatabase dbxt = TContextDatabases.GetDatabase("DBERP");
        			SqlBuilder SQL = new SqlBuilder(dbxt);
        			SQL.Clear();
                    // isnull maps a missing XLXSBJKZXXSZ_BT to 'N', so the BT column never comes
                    // back null.
                    SQL.Add("select XLXSBJKZXXSZ_MC, XLXSBJKZXXSZ_SJLX, XLXSBJKZXXSZ_DYZD, isnull(XLXSBJKZXXSZ_BT,'N') as BT, XLXSBJKZXXSZ_SRFS, ");
                    SQL.Add("XLXSBJKZXXSZ_MJLB,XLXSBJKZXXSZ_MJSQL,XLXSBJKZXXSZ_WIDTH, XLXSBJKZXXSZ_ROWS, XLXSBJKZXXSZ_JLDW,XLXSBJKZXXSZ_QSZ, ");
                    SQL.Add("XLXSBJKZXXSZ_WHBZ,XLXSBJKZXXSZ_XSBZ,XLXSBJKZXXSZ_SYBJFLID ");
                    SQL.Add("from XLXSBJKZXXSZ ");
                    // The always-true condition applies no filter, so every definition row of
                    // XLXSBJKZXXSZ is returned.
                    SQL.Add("where 1=1 ");
                    // Rows come back ordered by XLXSBJKZXXSZ_BJSX, then XLXSBJKZXXSZ_BH, so
                    // consumers walking the rows see them in that order.
                    SQL.Add("order by XLXSBJKZXXSZ_BJSX, XLXSBJKZXXSZ_BH ");
        			_dsFJXXSZ = dbxt.OpenDataSet(SQL);
        		}
        		return _dsFJXXSZ;
        	}
        }

        /// <summary>
        /// Returns the XLXSBJKZXX rows for sBJDID and reuses the cached data set when the id equals
        /// the previous call's id and a cache exists. Example: calls with "Q1", "Q1", "Q2" run two
        /// queries, and the second call gets back the first call's DataSet. A null sBJDID throws on
        /// the Equals call, because the method is invoked on the argument itself.
        /// </summary>
        public DataSet LoadControlSettings(string sBJDID)
        {
            bool fOpen = true;
            // Both conditions must hold to skip the query: the same id as last time and a cache
            // already filled. On the first call _dsFJXX is null, so even an id equal to the
            // initial empty sYBJDID reads the database.
            if (sBJDID.Equals(sYBJDID))
                if (_dsFJXX != null) fOpen = false;
            if (fOpen)
            {
                TDatabase dbxt = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQLUPDATE = new SqlBuilder(dbxt);
                SQLUPDATE.Clear();
                SQLUPDATE.Add("select XLXSBJKZXX_BJDID, ");
                SQLUPDATE.Add("       XLXSBJKZXX_KZSZ01, XLXSBJKZXX_KZSZ02, XLXSBJKZXX_KZSZ03, XLXSBJKZXX_KZSZ04, XLXSBJKZXX_KZSZ05,    ");
                SQLUPDATE.Add("       XLXSBJKZXX_KZRQ01, XLXSBJKZXX_KZRQ02, XLXSBJKZXX_KZRQ03, XLXSBJKZXX_KZRQ04, XLXSBJKZXX_KZRQ05,    ");
                SQLUPDATE.Add("       XLXSBJKZXX_KZZF01, XLXSBJKZXX_KZZF02, XLXSBJKZXX_KZZF03, XLXSBJKZXX_KZZF04, XLXSBJKZXX_KZZF05,    ");
                SQLUPDATE.Add("       XLXSBJKZXX_KZZF06, XLXSBJKZXX_KZZF07, XLXSBJKZXX_KZZF08, XLXSBJKZXX_KZZF09, XLXSBJKZXX_KZZF10,    ");
                SQLUPDATE.Add("       XLXSBJKZXX_KZWB01, XLXSBJKZXX_KZWB02, XLXSBJKZXX_KZWB03, XLXSBJKZXX_KZWB04, XLXSBJKZXX_KZWB05,    ");
                SQLUPDATE.Add("       XLXSBJKZXX_WHR, XLXSBJKZXX_WHRID, XLXSBJKZXX_WHSJ ");
                SQLUPDATE.Add("from XLXSBJKZXX  ");
                // The id is bound as a parameter, so only rows of this quote come back. An empty
                // result is still cached and returned.
                SQLUPDATE.Add("where XLXSBJKZXX_BJDID = :pBJDID ");
                SQLUPDATE.ParamByName("pBJDID").Value = sBJDID;
                _dsFJXX = dbxt.OpenDataSet(SQLUPDATE);
            }
            // The id is recorded whether or not the query ran, so the next call compares against
            // the latest id.
            sYBJDID = sBJDID;
            return _dsFJXX;
        }

        /// <summary>
        /// Key column of XLXSBJD. Every mapped property in this class follows one pattern: the
        /// getter returns GetField(...).ToString().Trim(), and the setter hands the string to
        /// SetField. Numeric and date columns are therefore exposed as trimmed strings, and parsing
        /// is left to callers.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_BJDID", DbTitle = "报价单号", IsKey = true, DbType = TGtdbType.String,
             Len = 20, IsNullable = false, DefValue = "", CtlName = "txtBJDID", CtlType = FieldType.Text)]
        public string XLXSBJD_BJDID
        {
            get { return GetField("XLXSBJD_BJDID").ToString().Trim(); }
            set { SetField("XLXSBJD_BJDID", value); }
        }

        [DataMember(DbField = "XLXSBJD_BJFLID", DbTitle = "报价分类", IsKey = false, DbType = TGtdbType.String,
             Len = 8, IsNullable = false, DefValue = "", CtlName = "CategoryCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_BJFLID
        {
            get { return GetField("XLXSBJD_BJFLID").ToString().Trim(); }
            set { SetField("XLXSBJD_BJFLID", value); }
        }

        [DataMember(DbField = "XLXSBJD_KHID", DbTitle = "客户ID", IsKey = false, DbType = TGtdbType.String,
             Len = 8, IsNullable = true, DefValue = "", CtlName = "txtHidKHID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_KHID
        {
            get { return GetField("XLXSBJD_KHID").ToString().Trim(); }
            set { SetField("XLXSBJD_KHID", value); }
        }

        [DataMember(DbField = "XLXSBJD_XSQYID", DbTitle = "销售区域", IsKey = false, DbType = TGtdbType.String,
             Len = 20, IsNullable = true, DefValue = "", CtlName = "SalesAreaCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_XSQYID
        {
            get { return GetField("XLXSBJD_XSQYID").ToString().Trim(); }
            set { SetField("XLXSBJD_XSQYID", value); }
        }

        [DataMember(DbField = "XLXSBJD_JGBID", DbTitle = "价格表", IsKey = false, DbType = TGtdbType.String,
             Len = 8, IsNullable = true, DefValue = "", CtlName = "InstitutionCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_JGBID
        {
            get { return GetField("XLXSBJD_JGBID").ToString().Trim(); }
            set { SetField("XLXSBJD_JGBID", value); }
        }

        [DataMember(DbField = "XLXSBJD_CLHQJGBID", DbTitle = "材料行情价格表ID", IsKey = false, DbType = TGtdbType.String,
             Len = 8, IsNullable = true, DefValue = "", CtlName = "txtCLHQJGBID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_CLHQJGBID
        {
            get { return GetField("XLXSBJD_CLHQJGBID").ToString().Trim(); }
            set { SetField("XLXSBJD_CLHQJGBID", value); }
        }

        [DataMember(DbField = "XLXSBJD_WPID", DbTitle = "流程状态", IsKey = false, DbType = TGtdbType.String,
             Len = 4, IsNullable = true, DefValue = "", CtlName = "txtWPID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_WPID
        {
            get { return GetField("XLXSBJD_WPID").ToString().Trim(); }
            set { SetField("XLXSBJD_WPID", value); }
        }

        [DataMember(DbField = "XLXSBJD_SYDWID", DbTitle = "销售单位", IsKey = false, DbType = TGtdbType.String,
             Len = 4, IsNullable = true, DefValue = "", CtlName = "SalesUnitComboBox", CtlType = FieldType.Select)]
        public string XLXSBJD_SYDWID
        {
            get { return GetField("XLXSBJD_SYDWID").ToString().Trim(); }
            set { SetField("XLXSBJD_SYDWID", value); }
        }

        /// <summary>
        /// Typed DateTime in the metadata but exposed as a string. InsertReviewRecord copies this
        /// column into BJPS_SQRQ as trimmed text.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_BJRQ", DbTitle = "报价日期", IsKey = false, DbType = TGtdbType.DateTime,
             Len = 20, IsNullable = true, DefValue = "", CtlName = "QuoteDate", CtlType = FieldType.Date)]
        public string XLXSBJD_BJRQ
        {
            get { return GetField("XLXSBJD_BJRQ").ToString().Trim(); }
            set { SetField("XLXSBJD_BJRQ", value); }
        }

        [DataMember(DbField = "XLXSBJD_XSJLMC", DbTitle = "销售经理", IsKey = false, DbType = TGtdbType.String,
             Len = 30, IsNullable = true, DefValue = "", CtlName = "SalesManagerCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_XSJLMC
        {
            get { return GetField("XLXSBJD_XSJLMC").ToString().Trim(); }
            set { SetField("XLXSBJD_XSJLMC", value); }
        }

        [DataMember(DbField = "XLXSBJD_TXY", DbTitle = "销售员", IsKey = false, DbType = TGtdbType.String,
             Len = 30, IsNullable = true, DefValue = "", CtlName = "ReferrerCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_TXY
        {
            get { return GetField("XLXSBJD_TXY").ToString().Trim(); }
            set { SetField("XLXSBJD_TXY", value); }
        }

        [DataMember(DbField = "XLXSBJD_XSBMID", DbTitle = "销售部门", IsKey = false, DbType = TGtdbType.String,
             Len = 8, IsNullable = true, DefValue = "", CtlName = "SalesDeptCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_XSBMID
        {
            get { return GetField("XLXSBJD_XSBMID").ToString().Trim(); }
            set { SetField("XLXSBJD_XSBMID", value); }
        }


        [DataMember(DbField = "XLXSBJD_KH", DbTitle = "客户", IsKey = false, DbType = TGtdbType.String,
             Len = 120, IsNullable = true, DefValue = "", CtlName = "CustomerCode", CtlType = FieldType.Text)]
        public string XLXSBJD_KH
        {
            get { return GetField("XLXSBJD_KH").ToString().Trim(); }
            set { SetField("XLXSBJD_KH", value); }
        }

        [DataMember(DbField = "XLXSBJD_KHLXR", DbTitle = "客户联系人", IsKey = false, DbType = TGtdbType.String,
             Len = 60, IsNullable = true, DefValue = "", CtlName = "ContactNameBox", CtlType = FieldType.Text)]
        public string XLXSBJD_KHLXR
        {
            get { return GetField("XLXSBJD_KHLXR").ToString().Trim(); }
            set { SetField("XLXSBJD_KHLXR", value); }
        }

        [DataMember(DbField = "XLXSBJD_LXDH", DbTitle = "客户联系电话", IsKey = false, DbType = TGtdbType.String,
             Len = 60, IsNullable = true, DefValue = "", CtlName = "PhoneBox", CtlType = FieldType.Text)]
        public string XLXSBJD_LXDH
        {
            get { return GetField("XLXSBJD_LXDH").ToString().Trim(); }
            set { SetField("XLXSBJD_LXDH", value); }
        }

        [DataMember(DbField = "XLXSBJD_CZ", DbTitle = "客户传真", IsKey = false, DbType = TGtdbType.String,
             Len = 60, IsNullable = true, DefValue = "", CtlName = "txtCZ", CtlType = FieldType.Text)]
        public string XLXSBJD_CZ
        {
            get { return GetField("XLXSBJD_CZ").ToString().Trim(); }
            set { SetField("XLXSBJD_CZ", value); }
        }

        [DataMember(DbField = "XLXSBJD_PJLX", DbTitle = "付款方式", IsKey = false, DbType = TGtdbType.String,
             Len = 2, IsNullable = true, DefValue = "", CtlName = "BillTypeComboBox", CtlType = FieldType.Select)]
        public string XLXSBJD_PJLX
        {
            get { return GetField("XLXSBJD_PJLX").ToString().Trim(); }
            set { SetField("XLXSBJD_PJLX", value); }
        }

        [DataMember(DbField = "XLXSBJD_JZBJHS", DbTitle = "表价含税", IsKey = false, DbType = TGtdbType.String,
             Len = 1, IsNullable = true, DefValue = "", CtlName = "BaseQuoteCheck", CtlType = FieldType.CheckBox)]
        public string XLXSBJD_JZBJHS
        {
            get { return GetField("XLXSBJD_JZBJHS").ToString().Trim(); }
            set { SetField("XLXSBJD_JZBJHS", value); }
        }

        /// <summary>
        /// XLXSBJD_XMMC drives several steps. InsertReviewRecord builds a review row only when it
        /// is non-empty, GetYXXM looks up a project id by this exact name, and GetZDSQL compares it
        /// in duplicate types 3, 11 and 15.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_XMMC", DbTitle = "项目", IsKey = false, DbType = TGtdbType.String,
             Len = 160, IsNullable = true, DefValue = "", CtlName = "txtXM", CtlType = FieldType.Text)]
        public string XLXSBJD_XMMC
        {
            get { return GetField("XLXSBJD_XMMC").ToString().Trim(); }
            set { SetField("XLXSBJD_XMMC", value); }
        }

        [DataMember(DbField = "XLXSBJD_XXDZ", DbTitle = "详细地址", IsKey = false, DbType = TGtdbType.String,
             Len = 100, IsNullable = true, DefValue = "", CtlName = "txtXXDZ", CtlType = FieldType.Text)]
        public string XLXSBJD_XXDZ
        {
            get { return GetField("XLXSBJD_XXDZ").ToString().Trim(); }
            set { SetField("XLXSBJD_XXDZ", value); }
        }

        [DataMember(DbField = "XLXSBJD_FKSM", DbTitle = "付款说明", IsKey = false, DbType = TGtdbType.String,
             Len = 1500, IsNullable = true, DefValue = "", CtlName = "txtFKSM", CtlType = FieldType.Text)]
        public string XLXSBJD_FKSM
        {
            get { return GetField("XLXSBJD_FKSM").ToString().Trim(); }
            set { SetField("XLXSBJD_FKSM", value); }
        }

        [DataMember(DbField = "XLXSBJD_BZ", DbTitle = "报价备注", IsKey = false, DbType = TGtdbType.String,
             Len = 1500, IsNullable = true, DefValue = "", CtlName = "txtBZ", CtlType = FieldType.Text)]
        public string XLXSBJD_BZ
        {
            get { return GetField("XLXSBJD_BZ").ToString().Trim(); }
            set { SetField("XLXSBJD_BZ", value); }
        }

        /// <summary>
        /// Header total. JudgeDifBJZJE compares the stored value with the sum of XLXSBJDMX_BJJE and
        /// blocks submission when they differ after rounding to two places. InsertReviewRecord
        /// copies it into BJPS_DWBJ.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_ZJE", DbTitle = "报价总金额", IsKey = false, DbType = TGtdbType.Number,
             Len = 0, IsNullable = true, DefValue = "0", CtlName = "TotalAmount", CtlType = FieldType.Number)]
        public string XLXSBJD_ZJE
        {
            get { return GetField("XLXSBJD_ZJE").ToString().Trim(); }
            set { SetField("XLXSBJD_ZJE", value); }
        }

        [DataMember(DbField = "XLXSBJD_ZZL", DbTitle = "材料总重量", IsKey = false, DbType = TGtdbType.Number,
             Len = 0, IsNullable = true, DefValue = "0", CtlName = "TotalQuantity", CtlType = FieldType.Number)]
        public string XLXSBJD_ZZL
        {
            get { return GetField("XLXSBJD_ZZL").ToString().Trim(); }
            set { SetField("XLXSBJD_ZZL", value); }
        }

        [DataMember(DbField = "XLXSBJD_LRL", DbTitle = "表价价差率(%)", IsKey = false, DbType = TGtdbType.Number,
             Len = 8, IsNullable = true, DefValue = "0", PrintVisible = false, CtlName = "ProfitRate", CtlType = FieldType.Number)]
        public string XLXSBJD_LRL
        {
            get { return GetField("XLXSBJD_LRL").ToString().Trim(); }
            set { SetField("XLXSBJD_LRL", value); }
        }

        [DataMember(DbField = "XLXSBJD_BJSM", DbTitle = "报价说明", IsKey = false, DbType = TGtdbType.Text,
             Len = 4000, IsNullable = true, DefValue = "", CtlName = "txtBJSM", CtlType = FieldType.TextArea)]
        public string XLXSBJD_BJSM
        {
            get { return GetField("XLXSBJD_BJSM").ToString().Trim(); }
            set { SetField("XLXSBJD_BJSM", value); }
        }

        [DataMember(DbField = "XLXSBJD_FKQXNR", DbTitle = "付款期限", IsKey = false, DbType = TGtdbType.String,
             Len = 250, IsNullable = true, DefValue = "", CtlName = "txtFKQXNR", CtlType = FieldType.Text)]
        public string XLXSBJD_FKQXNR
        {
            get { return GetField("XLXSBJD_FKQXNR").ToString().Trim(); }
            set { SetField("XLXSBJD_FKQXNR", value); }
        }

        [DataMember(DbField = "XLXSBJD_YSJDID", DbTitle = "运输地点", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", CtlName = "BudgetNodeCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_YSJDID
        {
            get { return GetField("XLXSBJD_YSJDID").ToString().Trim(); }
            set { SetField("XLXSBJD_YSJDID", value); }
        }

        [DataMember(DbField = "XLXSBJD_GYSID", DbTitle = "送货单位", IsKey = false, DbType = TGtdbType.String,
             Len = 8, IsNullable = true, DefValue = "", CtlName = "SupplierCombo", CtlType = FieldType.Select)]
        public string XLXSBJD_GYSID
        {
            get { return GetField("XLXSBJD_GYSID").ToString().Trim(); }
            set { SetField("XLXSBJD_GYSID", value); }
        }

        [DataMember(DbField = "XLXSBJD_YSFY", DbTitle = "运费", IsKey = false, DbType = TGtdbType.Number,
             Len = 0, IsNullable = true, DefValue = "0", CtlName = "txtYSFY", CtlType = FieldType.Number)]
        public string XLXSBJD_YSFY
        {
            get { return GetField("XLXSBJD_YSFY").ToString().Trim(); }
            set { SetField("XLXSBJD_YSFY", value); }
        }

        [DataMember(DbField = "XLXSBJD_TJ", DbTitle = "铜价", IsKey = false, DbType = TGtdbType.Number,
             Len = 0, IsNullable = true, DefValue = "0", CtlName = "CopperPrice", CtlType = FieldType.Number)]
        public string XLXSBJD_TJ
        {
            get { return GetField("XLXSBJD_TJ").ToString().Trim(); }
            set { SetField("XLXSBJD_TJ", value); }
        }

        [DataMember(DbField = "XLXSBJD_LJ", DbTitle = "铝价", IsKey = false, DbType = TGtdbType.Number,
             Len = 0, IsNullable = true, DefValue = "0", CtlName = "AluminumPrice", CtlType = FieldType.Number)]
        public string XLXSBJD_LJ
        {
            get { return GetField("XLXSBJD_LJ").ToString().Trim(); }
            set { SetField("XLXSBJD_LJ", value); }
        }

        [DataMember(DbField = "XLXSBJD_CZJSXY", DbTitle = "有无技术协议", IsKey = false, DbType = TGtdbType.String,
             Len = 1, IsNullable = true, DefValue = "", CtlName = "cbxCZJSXY", CtlType = FieldType.Select)]
        public string XLXSBJD_CZJSXY
        {
            get { return GetField("XLXSBJD_CZJSXY").ToString().Trim(); }
            set { SetField("XLXSBJD_CZJSXY", value); }
        }

        [DataMember(DbField = "XLXSBJD_KHDH", DbTitle = "客户单号", IsKey = false, DbType = TGtdbType.String,
             Len = 30, IsNullable = true, DefValue = "", CtlName = "txtKHDH", CtlType = FieldType.Text)]
        public string XLXSBJD_KHDH
        {
            get { return GetField("XLXSBJD_KHDH").ToString().Trim(); }
            set { SetField("XLXSBJD_KHDH", value); }
        }

        [DataMember(DbField = "XLXSBJD_XZQHID", DbTitle = "行政区划", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", CtlName = "RegionIdField", CtlType = FieldType.Hidden)]
        public string XLXSBJD_XZQHID
        {
            get { return GetField("XLXSBJD_XZQHID").ToString().Trim(); }
            set { SetField("XLXSBJD_XZQHID", value); }
        }

        [DataMember(DbField = "XLXSBJD_XMID", DbTitle = "项目ID", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", CtlName = "txtXMID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_XMID
        {
            get { return GetField("XLXSBJD_XMID").ToString().Trim(); }
            set { SetField("XLXSBJD_XMID", value); }
        }

        /// <summary>
        /// XLXSBJD_SQR, SQRGH, SQRID and SQRQ, like YBJDIDS, ZT, FZBZ and KQZYZDBS's neighbours,
        /// appear in the insert column list but not in the update set list, so saves through this
        /// class keep their inserted values.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_SQR", DbTitle = "申请人", IsKey = false, DbType = TGtdbType.String,
             Len = 30, IsNullable = true, DefValue = "", CtlName = "txtSQR", CtlType = FieldType.Hidden)]
        public string XLXSBJD_SQR
        {
            get { return GetField("XLXSBJD_SQR").ToString().Trim(); }
            set { SetField("XLXSBJD_SQR", value); }
        }

        /// <summary>
        /// Neither SetInsertSql nor SetUpdateSql writes this column. WFAfterAction sets it with its
        /// own statement when a back action starts from a node listed in AutoConfirmTaskId, and
        /// only SetQuerySqlByKey reads it back.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_ZDQRRGH", DbTitle = "撞单人工号", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", CtlName = "txtZDQRRGH", CtlType = FieldType.Hidden)]
        public string XLXSBJD_ZDQRRGH
        {
            get { return GetField("XLXSBJD_ZDQRRGH").ToString().Trim(); }
            set { SetField("XLXSBJD_ZDQRRGH", value); }
        }

        [DataMember(DbField = "XLXSBJD_SQRGH", DbTitle = "申请人工号", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", CtlName = "txtSQRGH", CtlType = FieldType.Hidden)]
        public string XLXSBJD_SQRGH
        {
            get { return GetField("XLXSBJD_SQRGH").ToString().Trim(); }
            set { SetField("XLXSBJD_SQRGH", value); }
        }

        [DataMember(DbField = "XLXSBJD_SQRID", DbTitle = "申请人ID", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", CtlName = "txtSQRID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_SQRID
        {
            get { return GetField("XLXSBJD_SQRID").ToString().Trim(); }
            set { SetField("XLXSBJD_SQRID", value); }
        }

        [DataMember(DbField = "XLXSBJD_SQRQ", DbTitle = "申请日期", IsKey = false, DbType = TGtdbType.DateTime,
             Len = 22, IsNullable = true, DefValue = "", CtlName = "txtSQRQ", CtlType = FieldType.Hidden)]
        public string XLXSBJD_SQRQ
        {
            get { return GetField("XLXSBJD_SQRQ").ToString().Trim(); }
            set { SetField("XLXSBJD_SQRQ", value); }
        }

        [DataMember(DbField = "XLXSBJD_YBJDIDS", DbTitle = "原报价单号", IsKey = false, DbType = TGtdbType.String,
             Len = 250, IsNullable = true, DefValue = "", CtlName = "txtYBJDIDS", CtlType = FieldType.Hidden)]
        public string XLXSBJD_YBJDIDS
        {
            get { return GetField("XLXSBJD_YBJDIDS").ToString().Trim(); }
            set { SetField("XLXSBJD_YBJDIDS", value); }
        }

        /// <summary>
        /// Holds the description text built by GetDuplicateCheckTypes, which caps it at 250
        /// characters to match Len here. Only the separate statement in WFAfterAction writes it;
        /// insert and update do not.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_ZDZDLX", DbTitle = "自动撞单类型", IsKey = false, DbType = TGtdbType.String,
             Len = 250, IsNullable = true, DefValue = "", CtlName = "txtZDZDLX", CtlType = FieldType.Hidden)]
        public string XLXSBJD_ZDZDLX
        {
            get { return GetField("XLXSBJD_ZDZDLX").ToString().Trim(); }
            set { SetField("XLXSBJD_ZDZDLX", value); }
        }

        [DataMember(DbField = "XLXSBJD_ZT", DbTitle = "状态", IsKey = false, DbType = TGtdbType.String,
             Len = 1, IsNullable = true, DefValue = "", CtlName = "txtZT", CtlType = FieldType.Hidden)]
        public string XLXSBJD_ZT
        {
            get { return GetField("XLXSBJD_ZT").ToString().Trim(); }
            set { SetField("XLXSBJD_ZT", value); }
        }

        [DataMember(DbField = "XLXSBJD_FZBZ", DbTitle = "复制标志", IsKey = false, DbType = TGtdbType.String,
             Len = 1, IsNullable = true, DefValue = "N", CtlName = "txtFZBZ", CtlType = FieldType.Hidden)]
        public string XLXSBJD_FZBZ
        {
            get { return GetField("XLXSBJD_FZBZ").ToString().Trim(); }
            set { SetField("XLXSBJD_FZBZ", value); }
        }

        /// <summary>
        /// Read by WFAfterAction. When it is non-empty and XLBJDInfo.CheckXSYBJSQ_SS returns true,
        /// node history is appended, and at ZZZZ the XLBJSQ row with this number is dispatched. The
        /// insert and update statements in this class do not write it.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_BJSQDH", DbTitle = "报价申请单号", IsKey = false, DbType = TGtdbType.String,
             Len = 20, IsNullable = true, DefValue = "", CtlName = "txtBJSQDH", CtlType = FieldType.Hidden)]
        public string XLXSBJD_BJSQDH
        {
            get { return GetField("XLXSBJD_BJSQDH").ToString().Trim(); }
            set { SetField("XLXSBJD_BJSQDH", value); }
        }

        [DataMember(DbField = "XLXSBJD_KQZYZDBS", DbTitle = "跨区专营撞单标识", IsKey = false, DbType = TGtdbType.String,
             Len = 1, IsNullable = true, DefValue = "", CtlName = "chkKQZYZDBS", CtlType = FieldType.CheckBox)]
        public string XLXSBJD_KQZYZDBS
        {
            get { return GetField("XLXSBJD_KQZYZDBS").ToString().Trim(); }
            set { SetField("XLXSBJD_KQZYZDBS", value); }
        }

        /// <summary>
        /// Named by DocGrpId in the EntityType attribute, and XLXSBJD_FJS below is named by DocFjs,
        /// so the entity's attachment settings point at these two columns.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_DOCGRPID", DbTitle = "文档分组号", IsKey = false, DbType = TGtdbType.Number,
             Len = 8, IsNullable = true, DefValue = "0", PrintVisible = false, CtlName = "txtDOCGRPID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_DOCGRPID
        {
            get { return GetField("XLXSBJD_DOCGRPID").ToString().Trim(); }
            set { SetField("XLXSBJD_DOCGRPID", value); }
        }

        [DataMember(DbField = "XLXSBJD_FJS", DbTitle = "附件数", IsKey = false, DbType = TGtdbType.Number,
             Len = 8, IsNullable = true, DefValue = "0", CtlName = "AttachmentCountBox", CtlType = FieldType.Number)]
        public string XLXSBJD_FJS
        {
            get { return GetField("XLXSBJD_FJS").ToString().Trim(); }
            set { SetField("XLXSBJD_FJS", value); }
        }

        /// <summary>
        /// XLXSBJD_WFID, WFINST, WPID, WFAWAITER and WFHANDLER are read by both query statements.
        /// Only the write-back update in WFAfterAction writes them, filling them from the TWorkflow
        /// sender.
        /// </summary>
        [DataMember(DbField = "XLXSBJD_WFID", DbTitle = "工作流号", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", PrintVisible = false, CtlName = "txtWFID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_WFID
        {
            get { return GetField("XLXSBJD_WFID").ToString().Trim(); }
            set { SetField("XLXSBJD_WFID", value); }
        }

        [DataMember(DbField = "XLXSBJD_WFINST", DbTitle = "工作流实例号", IsKey = false, DbType = TGtdbType.Number,
             Len = 8, IsNullable = true, DefValue = "", PrintVisible = false, CtlName = "txtWFINST", CtlType = FieldType.Hidden)]
        public string XLXSBJD_WFINST
        {
            get { return GetField("XLXSBJD_WFINST").ToString().Trim(); }
            set { SetField("XLXSBJD_WFINST", value); }
        }

        [DataMember(DbField = "XLXSBJD_WFAWAITER", DbTitle = "待处理人", IsKey = false, DbType = TGtdbType.String,
             Len = 250, IsNullable = true, DefValue = "", PrintVisible = false, CtlName = "txtAWAITER", CtlType = FieldType.Hidden)]
        public string XLXSBJD_WFAWAITER
        {
            get { return GetField("XLXSBJD_WFAWAITER").ToString().Trim(); }
            set { SetField("XLXSBJD_WFAWAITER", value); }
        }

        [DataMember(DbField = "XLXSBJD_WFHANDLER", DbTitle = "已处理人", IsKey = false, DbType = TGtdbType.String,
             Len = 250, IsNullable = true, DefValue = "", PrintVisible = false, CtlName = "txtHANDLER", CtlType = FieldType.Hidden)]
        public string XLXSBJD_WFHANDLER
        {
            get { return GetField("XLXSBJD_WFHANDLER").ToString().Trim(); }
            set { SetField("XLXSBJD_WFHANDLER", value); }
        }

        [DataMember(DbField = "XLXSBJD_WHR", DbTitle = "维护人", IsKey = false, DbType = TGtdbType.String,
             Len = 30, IsNullable = true, DefValue = "", CtlName = "txtWHR", CtlType = FieldType.Text)]
        public string XLXSBJD_WHR
        {
            get { return GetField("XLXSBJD_WHR").ToString().Trim(); }
            set { SetField("XLXSBJD_WHR", value); }
        }

        [DataMember(DbField = "XLXSBJD_WHRID", DbTitle = "维护人工号", IsKey = false, DbType = TGtdbType.String,
             Len = 10, IsNullable = true, DefValue = "", PrintVisible = false, CtlName = "txtWHRID", CtlType = FieldType.Hidden)]
        public string XLXSBJD_WHRID
        {
            get { return GetField("XLXSBJD_WHRID").ToString().Trim(); }
            set { SetField("XLXSBJD_WHRID", value); }
        }

        [DataMember(DbField = "XLXSBJD_WHSJ", DbTitle = "维护时间", IsKey = false, DbType = TGtdbType.DateTime,
             Len = 8, IsNullable = true, DefValue = "", CtlName = "datWHSJ", CtlType = FieldType.DateTime)]
        public string XLXSBJD_WHSJ
        {
            get { return GetField("XLXSBJD_WHSJ").ToString().Trim(); }
            set { SetField("XLXSBJD_WHSJ", value); }
        }

        /// <summary>
        /// Appends to whatever the base builder already holds. The :XLXSBJD_BJDID placeholder
        /// carries the field's own name, as the insert and update statements do for every column.
        /// </summary>
        public override SqlBuilder SetDeleteSql()
        {
            SqlBuilder SQL = base.SetDeleteSql();
            SQL.Add("delete from XLXSBJD where XLXSBJD_BJDID = :XLXSBJD_BJDID");
            return SQL;
        }

        /// <summary>
        /// The column list and the values list are written in the same order and must stay aligned
        /// one to one: a column added to one list needs its placeholder at the same position in the
        /// other. XLXSBJD_BJSM, BJSQDH, ZDZDLX, ZDQRRGH and the workflow columns are not inserted
        /// here.
        /// </summary>
        public override SqlBuilder SetInsertSql()
        {
            SqlBuilder SQL = base.SetInsertSql();
            SQL.Add("insert into XLXSBJD( ");
            SQL.Add("XLXSBJD_BJDID,XLXSBJD_JGBID,XLXSBJD_CLHQJGBID,");
            SQL.Add("XLXSBJD_BJFLID,XLXSBJD_KHID,XLXSBJD_XSQYID,");
            SQL.Add("XLXSBJD_SYDWID,");
            SQL.Add("XLXSBJD_BJRQ,");
            SQL.Add("XLXSBJD_XSJLMC,");
            SQL.Add("XLXSBJD_TXY,XLXSBJD_XSBMID,");
            SQL.Add("XLXSBJD_KH,XLXSBJD_KHLXR,XLXSBJD_LXDH,XLXSBJD_CZ,XLXSBJD_PJLX,XLXSBJD_JZBJHS,");
            SQL.Add("XLXSBJD_XMMC,");
            SQL.Add("XLXSBJD_XXDZ,XLXSBJD_FKSM,");
            SQL.Add("XLXSBJD_BZ,");
            SQL.Add("XLXSBJD_ZJE,XLXSBJD_ZZL,");
            SQL.Add("XLXSBJD_LRL,");
            SQL.Add("XLXSBJD_FKQXNR,");
            SQL.Add("XLXSBJD_YSJDID,");
            SQL.Add("XLXSBJD_GYSID,");
            SQL.Add("XLXSBJD_YSFY,");
            SQL.Add("XLXSBJD_TJ,XLXSBJD_LJ,XLXSBJD_CZJSXY,XLXSBJD_KHDH,");
            SQL.Add("XLXSBJD_XZQHID,XLXSBJD_XMID,");
            SQL.Add("XLXSBJD_SQR,XLXSBJD_SQRGH,XLXSBJD_SQRID,XLXSBJD_SQRQ,");
            SQL.Add("XLXSBJD_YBJDIDS,XLXSBJD_ZT,XLXSBJD_FZBZ,XLXSBJD_KQZYZDBS,");
            SQL.Add("XLXSBJD_WHRID,");
            SQL.Add("XLXSBJD_WHR,");
            SQL.Add("XLXSBJD_WHSJ,");
            SQL.Add("XLXSBJD_DOCGRPID,");
            SQL.Add("XLXSBJD_FJS)");
            SQL.Add(" values(");
            SQL.Add(":XLXSBJD_BJDID,:XLXSBJD_JGBID,:XLXSBJD_CLHQJGBID,");
            SQL.Add(":XLXSBJD_BJFLID,:XLXSBJD_KHID,:XLXSBJD_XSQYID,");
            SQL.Add(":XLXSBJD_SYDWID,");
            SQL.Add(":XLXSBJD_BJRQ,");
            SQL.Add(":XLXSBJD_XSJLMC,");
            SQL.Add(":XLXSBJD_TXY,:XLXSBJD_XSBMID,");
            SQL.Add(":XLXSBJD_KH,:XLXSBJD_KHLXR,:XLXSBJD_LXDH,:XLXSBJD_CZ,:XLXSBJD_PJLX,:XLXSBJD_JZBJHS,");
            SQL.Add(":XLXSBJD_XMMC,");
            SQL.Add(":XLXSBJD_XXDZ,:XLXSBJD_FKSM,");
            SQL.Add(":XLXSBJD_BZ,");
            SQL.Add(":XLXSBJD_ZJE,:XLXSBJD_ZZL,");
            SQL.Add(":XLXSBJD_LRL,");
            SQL.Add(":XLXSBJD_FKQXNR,");
            SQL.Add(":XLXSBJD_YSJDID,");
            SQL.Add(":XLXSBJD_GYSID,");
            SQL.Add(":XLXSBJD_YSFY,");
            SQL.Add(":XLXSBJD_TJ,:XLXSBJD_LJ,:XLXSBJD_CZJSXY,:XLXSBJD_KHDH,");
            SQL.Add(":XLXSBJD_XZQHID,:XLXSBJD_XMID,");
            SQL.Add(":XLXSBJD_SQR,:XLXSBJD_SQRGH,:XLXSBJD_SQRID,:XLXSBJD_SQRQ,");
            SQL.Add(":XLXSBJD_YBJDIDS,:XLXSBJD_ZT,:XLXSBJD_FZBZ,:XLXSBJD_KQZYZDBS,");
            SQL.Add(":XLXSBJD_WHRID,");
            SQL.Add(":XLXSBJD_WHR,");
            SQL.Add(":XLXSBJD_WHSJ,");
            SQL.Add(":XLXSBJD_DOCGRPID,");
            SQL.Add(":XLXSBJD_FJS)");
            return SQL;
        }

        /// <summary>
        /// Sets every listed column from the placeholder of the same name and matches the row by
        /// XLXSBJD_BJDID, which is also assigned its own value. Columns missing from the set list
        /// keep their stored values on update, for example the applicant fields, YBJDIDS, ZT, FZBZ,
        /// BJSQDH and BJSM.
        /// </summary>
        public override SqlBuilder SetUpdateSql()
        {
            SqlBuilder SQL = base.SetUpdateSql();
            SQL.Add("update XLXSBJD set ");
            SQL.Add("   XLXSBJD_BJDID=:XLXSBJD_BJDID,XLXSBJD_JGBID=:XLXSBJD_JGBID,XLXSBJD_CLHQJGBID=:XLXSBJD_CLHQJGBID,");
            SQL.Add("   XLXSBJD_BJFLID=:XLXSBJD_BJFLID, XLXSBJD_KHID=:XLXSBJD_KHID, XLXSBJD_XSQYID=:XLXSBJD_XSQYID, XLXSBJD_SYDWID=:XLXSBJD_SYDWID,");
            SQL.Add("   XLXSBJD_BJRQ=:XLXSBJD_BJRQ,");
            SQL.Add("   XLXSBJD_XSJLMC=:XLXSBJD_XSJLMC,");
            SQL.Add("   XLXSBJD_TXY=:XLXSBJD_TXY, XLXSBJD_XSBMID =:XLXSBJD_XSBMID, ");
            SQL.Add("   XLXSBJD_KH=:XLXSBJD_KH,XLXSBJD_KHLXR=:XLXSBJD_KHLXR,XLXSBJD_LXDH=:XLXSBJD_LXDH,XLXSBJD_CZ=:XLXSBJD_CZ,XLXSBJD_PJLX=:XLXSBJD_PJLX,XLXSBJD_JZBJHS=:XLXSBJD_JZBJHS,");
            SQL.Add("   XLXSBJD_XMMC=:XLXSBJD_XMMC,");
            SQL.Add("   XLXSBJD_XXDZ=:XLXSBJD_XXDZ, ");
            SQL.Add("   XLXSBJD_FKSM=:XLXSBJD_FKSM,");
            SQL.Add("   XLXSBJD_BZ=:XLXSBJD_BZ, ");
            SQL.Add("   XLXSBJD_ZJE=:XLXSBJD_ZJE,XLXSBJD_ZZL=:XLXSBJD_ZZL, ");
            SQL.Add("   XLXSBJD_LRL=:XLXSBJD_LRL, ");
            SQL.Add("   XLXSBJD_FKQXNR=:XLXSBJD_FKQXNR, ");
            SQL.Add("   XLXSBJD_YSJDID=:XLXSBJD_YSJDID,XLXSBJD_GYSID=:XLXSBJD_GYSID,XLXSBJD_YSFY=:XLXSBJD_YSFY, ");
            SQL.Add("   XLXSBJD_TJ=:XLXSBJD_TJ,XLXSBJD_LJ=:XLXSBJD_LJ,XLXSBJD_CZJSXY=:XLXSBJD_CZJSXY,XLXSBJD_KHDH=:XLXSBJD_KHDH,");
            SQL.Add("   XLXSBJD_XZQHID=:XLXSBJD_XZQHID,XLXSBJD_XMID=:XLXSBJD_XMID,XLXSBJD_KQZYZDBS=:XLXSBJD_KQZYZDBS,");
            SQL.Add("   XLXSBJD_WHR=:XLXSBJD_WHR, ");
            SQL.Add("   XLXSBJD_WHRID=:XLXSBJD_WHRID, ");
            SQL.Add("   XLXSBJD_WHSJ=:XLXSBJD_WHSJ, ");
            SQL.Add("   XLXSBJD_DOCGRPID=:XLXSBJD_DOCGRPID,");
            SQL.Add("   XLXSBJD_FJS=:XLXSBJD_FJS");
            SQL.Add(" where XLXSBJD_BJDID = :XLXSBJD_BJDID");
            return SQL;
        }

        /// <summary>
        /// Selects XLXSBJD_ZB, XLXSBJD_ZBJE and XLXSBJD_ACTNAME, which have no mapped property in
        /// this class. The always-true where clause returns every row as built, so any condition
        /// added later must start with and.
        /// </summary>
        public override SqlBuilder SetQuerySql()
        {
            SqlBuilder SQL = base.SetQuerySql();
            SQL.Add(" select XLXSBJD_BJDID, XLXSBJD_JGBID,XLXSBJD_CLHQJGBID, XLXSBJD_BJFLID, XLXSBJD_KHID, XLXSBJD_XSQYID, XLXSBJD_SYDWID, XLXSBJD_BJRQ, XLXSBJD_XSJLMC, ");
            SQL.Add("        XLXSBJD_TXY, XLXSBJD_XSBMID, XLXSBJD_KH, XLXSBJD_KHLXR,XLXSBJD_LXDH,XLXSBJD_CZ, XLXSBJD_PJLX, XLXSBJD_JZBJHS, XLXSBJD_XMMC, XLXSBJD_XXDZ, XLXSBJD_FKSM, XLXSBJD_BZ,");
            SQL.Add("        XLXSBJD_ZJE,XLXSBJD_ZZL,XLXSBJD_LRL,XLXSBJD_ZDZDLX, ");
            SQL.Add("        XLXSBJD_FKQXNR,XLXSBJD_BJSM,XLXSBJD_TJ,XLXSBJD_LJ,XLXSBJD_CZJSXY,XLXSBJD_KHDH,");
            SQL.Add("        XLXSBJD_XZQHID,XLXSBJD_XMID,");
            SQL.Add("        XLXSBJD_YBJDIDS,XLXSBJD_ZT,XLXSBJD_FZBZ,XLXSBJD_BJSQDH,");
            SQL.Add("        XLXSBJD_YSJDID,XLXSBJD_GYSID,XLXSBJD_YSFY,XLXSBJD_ZB,XLXSBJD_ZBJE,XLXSBJD_KQZYZDBS,");
            SQL.Add("        XLXSBJD_WHR, XLXSBJD_WHRID, XLXSBJD_WHSJ, XLXSBJD_DOCGRPID, XLXSBJD_FJS, XLXSBJD_WFID, XLXSBJD_WFINST, XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME");
            SQL.Add(" from XLXSBJD ");
            SQL.Add(" where 1 = 1 ");
            return SQL;
        }

        /// <summary>
        /// Same columns as SetQuerySql, plus the applicant columns and XLXSBJD_ZDQRRGH, filtered to
        /// one key. The bound value is _BJDID from the BJDID property, not the loaded field; if
        /// BJDID was never set, the bound value is the field's initial null.
        /// </summary>
        public override SqlBuilder SetQuerySqlByKey()
        {
            SqlBuilder SQL = base.SetQuerySqlByKey();
            SQL.Add(" select XLXSBJD_BJDID, XLXSBJD_JGBID,XLXSBJD_CLHQJGBID, XLXSBJD_BJFLID, XLXSBJD_KHID, XLXSBJD_XSQYID, XLXSBJD_SYDWID, XLXSBJD_BJRQ, XLXSBJD_XSJLMC, ");
            SQL.Add("        XLXSBJD_TXY, XLXSBJD_XSBMID, XLXSBJD_KH, XLXSBJD_KHLXR,XLXSBJD_LXDH,XLXSBJD_CZ, XLXSBJD_PJLX, XLXSBJD_JZBJHS, XLXSBJD_XMMC, XLXSBJD_XXDZ, XLXSBJD_FKSM, XLXSBJD_BZ,");
            SQL.Add("        XLXSBJD_ZJE,XLXSBJD_ZZL,XLXSBJD_LRL,XLXSBJD_SQR,XLXSBJD_SQRGH,XLXSBJD_SQRID,XLXSBJD_ZDQRRGH, ");
            SQL.Add("        XLXSBJD_FKQXNR,XLXSBJD_BJSM,XLXSBJD_TJ,XLXSBJD_LJ,XLXSBJD_CZJSXY,XLXSBJD_KHDH,");
            SQL.Add("        XLXSBJD_XZQHID,XLXSBJD_XMID,XLXSBJD_ZDZDLX,");
            SQL.Add("        XLXSBJD_YBJDIDS,XLXSBJD_ZT,XLXSBJD_FZBZ,XLXSBJD_BJSQDH,");
            SQL.Add("        XLXSBJD_YSJDID,XLXSBJD_GYSID,XLXSBJD_YSFY,XLXSBJD_ZB,XLXSBJD_ZBJE,XLXSBJD_KQZYZDBS,");
            SQL.Add("        XLXSBJD_WHR, XLXSBJD_WHRID, XLXSBJD_WHSJ, XLXSBJD_DOCGRPID, XLXSBJD_FJS, XLXSBJD_WFID, XLXSBJD_WFINST, XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME");
            SQL.Add(" from XLXSBJD ");
            SQL.Add(" where XLXSBJD_BJDID = :XLXSBJD_BJDID");
            SQL.AddParam("XLXSBJD_BJDID", TGtdbType.String, 20, _BJDID);
            return SQL;
        }

        /// <summary>
        /// Runs XLBJDUtils.AfterDeleteBJD with the same builder before the base handling. It uses
        /// the key trimmed from the loaded field rather than _BJDID.
        /// </summary>
        public override bool Deleted(SqlBuilder sql)
        {
            TDatabase dbxt = TContextDatabases.GetDatabase("DBERP");
            XLBJDUtils.AfterDeleteBJD(dbxt, sql, GetField("XLXSBJD_BJDID").ToString().Trim());

            return base.Deleted(sql);
        }

        /// <summary>
        /// Copies the loaded key into the detail object before the base deletion runs, so the
        /// detail object names the quote being deleted even if BJDID was never set.
        /// </summary>
        public override bool Deleting(SqlBuilder sql)
        {
            _XLBJDMX_BDOBill.BJDID = GetField("XLXSBJD_BJDID").ToString().Trim();

            return base.Deleting(sql);
        }




        /// <summary class="TMISProWorkflow">
        /// 工作流操作前
        /// </summary>
        public override void WFBeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction)
        {
            // Only forwards to the base class; this class adds no check that could stop an action
            // here.
            base.WFBeforeAction(Sender, Action, ref CanAction);
        }
        /// <summary class="TMISProWorkflow">
        /// 工作流操作后
        /// </summary>
        public override void WFAfterAction(TWorkflow Sender, TWFAction Action, bool ActionIsDone)
        {
            // The base handling runs first. If the action was not carried out, the method returns,
            // so every write below happens only after a completed workflow step.
            base.WFAfterAction(Sender, Action, ActionIsDone);
            if (!ActionIsDone) return;

            // Both values stay empty when no row matches. The later reads of dsM.Tables[0].Rows[0]
            // depend on sBJSQDH being non-empty, which can only happen when the row was found.
            string sWPID = "", sBJSQDH = "";
            SqlBuilder SQL = new SqlBuilder(Sender.dbe);
            SQL.Clear();
            // sWPID is the node stored in the row at this point. The write-back below then
            // replaces it with Sender.WPID, which the later checks use.
            SQL.Add("select XLXSBJD_WPID,XLXSBJD_BJSQDH,XLXSBJD_BJJSJD,XLXSBJD_ZB from XLXSBJD where XLXSBJD_BJDID=:pBJDID");
            SQL.ParamByName("pBJDID").Value = XLXSBJD_BJDID;
            DataSet dsM = Sender.dbe.OpenDataSet(SQL);
            if (dsM.Tables[0].Rows.Count > 0)
            {
                sWPID = dsM.Tables[0].Rows[0]["XLXSBJD_WPID"].ToString().Trim();
                sBJSQDH = dsM.Tables[0].Rows[0]["XLXSBJD_BJSQDH"].ToString().Trim();
            }

            // Session of the current request. Its user id and name are written into the confirm,
            // history and review records below.
            CMISproSession MIS_SESSION = getSession();

            // AutoConfirmTaskId comes from the quote configuration for ZDFXPZHelper.ZDFX_MDID. An
            // empty value turns off both back-action blocks.
            string sZCWPID = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoConfirmTaskId;
            if (!sZCWPID.Equals(""))
            {
                if (Action == TWFAction.BACK)
                {
                    
                    // This is a substring test on the configured text, not a list lookup. An empty
                    // sWPID, as when no row was found, passes because every string contains the
                    // empty string.
                    if (sZCWPID.Contains(sWPID))
                    {
                        SQL.Clear();
                        SQL.Add("update XLXSBJD  set XLXSBJD_ZDQRRGH=:pZDQRRGH ,XLXSBJD_ZDQRSJ=:pZDQRSJ WHERE  XLXSBJD_BJDID=:pBJDID");
                        // Stores the acting user and the current time, converted by
                        // CMISproConvert.ConvertTime, against the quote.
                        SQL.ParamByName("pZDQRRGH").Value = MIS_SESSION.UserId;
                        SQL.ParamByName("pZDQRSJ").Value = CMISproConvert.ConvertTime(DateTime.Now);
                        SQL.ParamByName("pBJDID").Value = XLXSBJD_BJDID;
                        Sender.dbe.ExecSQL(SQL);
                    }
                }
            }
            // History is kept only for quotes carrying a request number, and only when
            // XLBJDInfo.CheckXSYBJSQ_SS returns true.
            if (!sBJSQDH.Trim().Equals("") && XLBJDInfo.CheckXSYBJSQ_SS())
            {
                // The existing history text in XLXSBJD_BJJSJD comes from the first query, read
                // before any update in this method.
                string sJSJD = dsM.Tables[0].Rows[0]["XLXSBJD_BJJSJD"].ToString().Trim();
                //记录流程节点
                string sWPIDMC = Sender.GetWPName(Sender.WFID, sWPID);
                // One history entry is the user name, Sender.WAend, the node name for the stored
                // sWPID and the action name, separated by spaces.
                string sJDMC = MIS_SESSION.UserName + " " + Sender.WAend.ToString().Trim() + " " + sWPIDMC + " " + Sender.GetWFActionName(Action);
                // Entries are separated by CRLF. The separator is added only when history already
                // exists, so the first entry has no leading line break.
                if (!sJSJD.Equals("")) sJSJD = sJSJD + "\r\n";
                sJSJD = sJSJD + sJDMC;
                SQL.Clear();
                SQL.Add(" update XLXSBJD set XLXSBJD_BJJSJD = :pJSJD where XLXSBJD_BJDID = :pBJDID ");
                SQL.ParamByName("pJSJD").Value = sJSJD;
                SQL.ParamByName("pBJDID").Value = XLXSBJD_BJDID;
                Sender.dbe.ExecSQL(SQL);
            } 
            //报价单的工作流变量回填到报价单中
            SQL.Clear();
            // Copies the workflow id, node, instance, awaiter and handler lists and action name
            // from the sender into the row, so the row mirrors the workflow after this action.
            SQL.Add(" update XLXSBJD" );
            SQL.Add(" set XLXSBJD_WFID = :XLXSBJD_WFID, ");
            SQL.Add("     XLXSBJD_WPID = :XLXSBJD_WPID, ");
            SQL.Add("     XLXSBJD_WFAWAITER = :XLXSBJD_WFAWAITER, ");
            SQL.Add("     XLXSBJD_WFHANDLER = :XLXSBJD_WFHANDLER, ");
            SQL.Add("     XLXSBJD_WFINST = :XLXSBJD_WFINST, ");
            SQL.Add("     XLXSBJD_ACTNAME = :XLXSBJD_ACTNAME ");
            SQL.Add(" where XLXSBJD_BJDID = :XLXSBJD_BJDID ");
            SQL.ParamByName("XLXSBJD_WFID").Value = Sender.WFID;
            SQL.ParamByName("XLXSBJD_WFINST").Value = Sender.WFInst;
            SQL.ParamByName("XLXSBJD_WPID").Value = Sender.WPID;
            SQL.ParamByName("XLXSBJD_WFAWAITER").Value = Sender.Awaiter;
            SQL.ParamByName("XLXSBJD_WFHANDLER").Value = Sender.Handler;
            // The stored action name is the sender's display name for the action just performed.
            SQL.ParamByName("XLXSBJD_ACTNAME").Value = Sender.GetWFActionName(Action);
            SQL.ParamByName("XLXSBJD_BJDID").Value = XLXSBJD_BJDID;
            Sender.dbe.ExecSQL(SQL);


            /*生成评审调度单*/
            string sBZSWID = TWorkflow.Utils.WFGetBZSWID(Sender.WFID, Sender.WPID);
            // Review-row creation and request dispatch both need TWorkflow.Utils.WFGetBZSWID to
            // return ZZZZ for the node the sender is now at.
            if (sBZSWID == "ZZZZ")
            {
                string sPSDH = "";
                bool bINS = false;

                // Passes the shared builder, which InsertReviewRecord clears and reuses.
                // "100860000" is handed over as the store id for the IsKeyProject lookup, and
                // sPSDH and bINS come back by reference.
                InsertReviewRecord(SQL, Sender.dbe, Sender, Action, XLXSBJD_BJDID, MIS_SESSION, "100860000", ref sPSDH, ref bINS);
                //启动工作流、自动调度至结束
                if (bINS)
                {
                    // Only a newly inserted review row is pushed to ZZZZ. A refreshed existing row
                    // keeps its workflow position.
                    DispatchtoZZZZ(sPSDH, MIS_SESSION);
                }
            }
            if (!sZCWPID.Equals(""))
            {
                if (Action == TWFAction.BACK)
                {
                    
                    // Unlike the first block, this compares the node after the action,
                    // Sender.WPID. The duplicate result is stored when the back action lands on a
                    // configured node.
                    if (sZCWPID.Contains(Sender.WPID))
                    {
                        SQL.Clear();
                        SQL.Add("update XLXSBJD  set XLXSBJD_ZDZDLX=:pZDZDLX  WHERE  XLXSBJD_BJDID=:pBJDID");
                        // GetDuplicateCheckTypes runs the full duplicate query. An empty result
                        // clears XLXSBJD_ZDZDLX.
                        SQL.ParamByName("pZDZDLX").Value = GetDuplicateCheckTypes(XLXSBJD_BJDID);
                        SQL.ParamByName("pBJDID").Value = XLXSBJD_BJDID;
                        Sender.dbe.ExecSQL(SQL);
                    }
                } 
            }
            // At ZZZZ, a quote that came from a request moves the linked XLBJSQ workflow. It goes
            // straight to ZZZZ when XLXSBJD_ZB is "Y" and to node 0060 otherwise.
            if ( sBZSWID == "ZZZZ"  && !sBJSQDH.Trim().Equals("") && XLBJDInfo.CheckXSYBJSQ_SS())
            {
                // Rows[0] exists here because sBJSQDH can only be non-empty when the first query
                // returned a row.
                string sZB = dsM.Tables[0].Rows[0]["XLXSBJD_ZB"].ToString().Trim();
                if (sZB.Equals("Y"))
                    DispatchXLBJSQ(sBJSQDH, "ZZZZ", MIS_SESSION);
                else
                    DispatchXLBJSQ(sBJSQDH, "0060", MIS_SESSION);

            }
        }

        /// <summary>
        /// Returns the session of the current request from CMISproSessionManager. WFAfterAction
        /// uses it for the user id and name.
        /// </summary>
        private static CMISproSession getSession()
        {
            return CMISproSessionManager.GetCurrentSession();
        }

        /// <summary>
        /// A false _fCanE overrides the base rule; a true value leaves the decision to the base
        /// class.
        /// </summary>
        public override bool CanEdit()
        {
            if (!_fCanE) return false;
            
            return base.CanEdit();
        }
        

        /// <summary>
        /// 工作流上传参数名
        /// </summary>
        /// <param name="ParamList"></param>
        /// <returns></returns>
        public override void WFOnGetParamName(ref List<string> ParamList)
        {
            // Adds the duplicate-check parameter after the base names, so the workflow can then
            // ask WFOnGetParam for its value.
            base.WFOnGetParamName(ref ParamList);
            ParamList.Add("自动撞单");
        }
        /// <summary>
        /// 工作流上传参数值
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="ParamName"></param>
        /// <param name="Value"></param>
        /// <param name="Succeess"></param>
        /// <returns></returns>
        public override void WFOnGetParam(TWorkflow Sender, string ParamName,ref string Value, ref bool Succeess)
        {
            // Answers only the parameter added in WFOnGetParamName: "Y" when
            // GetDuplicateCheckTypes finds at least one duplicate type, "N" otherwise. Each
            // request reruns the whole duplicate query. For other names, Value and Succeess keep
            // whatever the base class set.
            base.WFOnGetParam(Sender,ParamName,ref Value,ref Succeess);
            if (ParamName == "自动撞单")
            {
                if (GetDuplicateCheckTypes(XLXSBJD_BJDID).Equals(""))
                {
                    Value = "N";
                }
                else
                {
                    Value = "Y";
                }

                Succeess = true;
            }
        }

        // 工作流提交时判断
        public override bool CanSubmit()
        {
            
            //重新判断金额与明细异常的报价单不允许提交
            string sBJDID = GetField("XLXSBJD_BJDID").ToString().Trim();
            // S135 collects the message of whichever check fails. It is still empty when the
            // amount check starts, because a failing price check returns before it.
            string S135 = "";
            
            // The price consistency check runs only when fCanSubmit is "Y" or "5". The amount
            // check below runs for every submission.
            if (fCanSubmit.Equals("Y")||fCanSubmit.Equals("5"))
            {
                JudgeDifBJCP(sBJDID, PricingRuleCode, ref S135, fCanSubmit);
                if (!S135.Equals(""))
                {
                    // The message shows the groups of display sequence numbers built by
                    // JudgeDifBJCP.
                    WarningMsg = "显示序号为【" + S135 + "】的相同报价产品的报价不同，不允许提交！";
                    return false;
                }

            }


            // Works on the saved rows in the database, so unsaved edits to the total or the
            // details are not seen.
            JudgeDifBJZJE(sBJDID, ref S135);
            if (!S135.Equals(""))
            {
                WarningMsg = S135;
                return false;
            }
            

            // Both local checks have passed, and the base class makes the final decision.
            return base.CanSubmit();

        }




        #region 报价子单方法 
        /** 
		 * sBJDID:报价单号
		 * tSession:工作流SESSION
		 * sMDID:所属门店ID
		 * sPSDH:返回调度单号
		 * bINS:是否新增调度单True:新增 False 已存在
		 **/
        public static void InsertReviewRecord(SqlBuilder SQL, TDatabase dberp, TWorkflow Sender,
            TWFAction Action, string sBJDID, CMISproSession tSession, string sMDID, ref string sPSDH, ref bool bINS)
        {
            // When TWorkflow.Utils.QYWFByWFVID returns false for SQXM_XMBJ, nothing is written and
            // bINS is false. In every path that does not touch BJPS, sPSDH is left as the caller
            // passed it.
            if (!TWorkflow.Utils.QYWFByWFVID("SQXM_XMBJ"))
            {
                bINS = false;
            }
            else
            {
                // Reads the quote's values from the database by id rather than from an entity
                // instance, so this static method needs only the id.
                SQL.Clear();
                SQL.Add("SELECT XLXSBJD_BJDID,XLXSBJD_BJFLID,XLXSBJD_XMMC,XLXSBJD_BJRQ,XLXSBJD_ZJE FROM XLXSBJD ");
                SQL.Add(" where 1=1 and  XLXSBJD_BJDID = :pXLXSBJD_BJDID ");
                SQL.ParamByName("pXLXSBJD_BJDID").Value = sBJDID;
                DataSet dsM = dberp.OpenDataSet(SQL);
                if (dsM.Tables[0].Rows.Count > 0)
                {
                    // A review row is made only for a quote with a project name and only when
                    // IsKeyProject returns true for the given store id. Otherwise bINS is false.
                    if (!dsM.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim().Equals("") &&
                        IsKeyProject(sBJDID, dsM.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim(), sMDID))
                    {
                        // Looks for an existing BJPS row for the quote. When several exist, only
                        // the first one returned is used.
                        SQL.Clear();
                        SQL.Add("select ");
                        SQL.Add("   BJPS_PSDH,BJPS_SQRRYID,BJPS_SQRGH,BJPS_SQRRYMC,");
                        SQL.Add("   BJPS_SQRQ,BJPS_XMID,BJPS_DWBJ,BJPS_NCJJ,BJPS_PSSM, BJPS_BJDID,");
                        SQL.Add("   BJPS_WHR,BJPS_WHRID,BJPS_WHSJ");
                        SQL.Add(" from BJPS ");
                        SQL.Add("  where 1=1 and BJPS_BJDID = :pBJPS_BJDID ");
                        SQL.ParamByName("pBJPS_BJDID").Value = sBJDID;
                        DataSet dsR = dberp.OpenDataSet(SQL);
                        //检查报价单是否已生成过评审单，生成过则更新
                        if (dsR.Tables[0].Rows.Count > 0)
                        {
                            // Update path: it reuses the existing review number and refreshes the
                            // applicant, project, amount and maintenance fields. The workflow is
                            // left alone, and bINS is false.
                            sPSDH = dsR.Tables[0].Rows[0]["BJPS_PSDH"].ToString().Trim();
                            SQL.Clear();
                            SQL.Add(" update BJPS set ");
                            SQL.Add("   BJPS_SQRRYID=:BJPS_SQRRYID,BJPS_SQRGH=:BJPS_SQRGH,BJPS_SQRRYMC=:BJPS_SQRRYMC,");
                            SQL.Add("   BJPS_SQRQ=:BJPS_SQRQ,BJPS_XMID=:BJPS_XMID,BJPS_DWBJ=:BJPS_DWBJ,BJPS_NCJJ=:BJPS_NCJJ,BJPS_PSSM=:BJPS_PSSM, BJPS_BJDID=:BJPS_BJDID,");
                            SQL.Add("   BJPS_WHR=:BJPS_WHR,BJPS_WHRID=:BJPS_WHRID,BJPS_WHSJ=:BJPS_WHSJ");
                            SQL.Add("   where 1=1 and BJPS_PSDH =:BJPS_PSDH");
                            SQL.ParamByName("BJPS_PSDH").Value = sPSDH;
                            // TRYXX.GetRYXXByGH maps the session user id to a person record, and
                            // its RYID becomes the applicant id.
                            SQL.ParamByName("BJPS_SQRRYID").Value = TRYXX.GetRYXXByGH(tSession.UserId).RYID;
                            SQL.ParamByName("BJPS_SQRGH").Value = tSession.UserId;
                            SQL.ParamByName("BJPS_SQRRYMC").Value = tSession.UserName;
                            SQL.ParamByName("BJPS_SQRQ").Value = dsM.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim();
                            // BJPS_XMID comes from GetYXXM, an exact-name lookup in YXXM, so a
                            // project name without a match stores an empty id.
                            SQL.ParamByName("BJPS_XMID").Value = GetYXXM(dsM.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim());
                            SQL.ParamByName("BJPS_DWBJ").Value = dsM.Tables[0].Rows[0]["XLXSBJD_ZJE"].ToString().Trim();
                            // BJPS_NCJJ is the sum of XLXSBJDMX_ZDXJ over the quote's details,
                            // from GetAutoSubtotal.
                            SQL.ParamByName("BJPS_NCJJ").Value = GetAutoSubtotal(sBJDID);
                            SQL.ParamByName("BJPS_PSSM").Value = "【" + sBJDID + "】报价单自动生成";
                            SQL.ParamByName("BJPS_BJDID").Value = sBJDID;
                            SQL.ParamByName("BJPS_WHR").Value = tSession.UserName;
                            SQL.ParamByName("BJPS_WHRID").Value = tSession.UserId;
                            SQL.ParamByName("BJPS_WHSJ").Value = DateTime.Now;
                            dberp.ExecSQL(SQL);
                            bINS = false;
                        }
                        else
                        {
                            // Insert path: it takes a new number from GetPSDH, inserts the row
                            // with the same values as the update path, and then starts a workflow
                            // for it.
                            sPSDH = GetPSDH();
                            SQL.Clear();
                            SQL.Add(" insert into BJPS(");
                            SQL.Add("   BJPS_PSDH,BJPS_SQRRYID,BJPS_SQRGH,BJPS_SQRRYMC,");
                            SQL.Add("   BJPS_SQRQ,BJPS_XMID,BJPS_DWBJ,BJPS_NCJJ,BJPS_PSSM, BJPS_BJDID,");
                            SQL.Add("   BJPS_WHR,BJPS_WHRID,BJPS_WHSJ");
                            SQL.Add("   )");
                            SQL.Add("   values (");
                            SQL.Add("   :BJPS_PSDH,:BJPS_SQRRYID,:BJPS_SQRGH,:BJPS_SQRRYMC,");
                            SQL.Add("   :BJPS_SQRQ,:BJPS_XMID,:BJPS_DWBJ,:BJPS_NCJJ,:BJPS_PSSM, :BJPS_BJDID,");
                            SQL.Add("   :BJPS_WHR,:BJPS_WHRID,:BJPS_WHSJ");
                            SQL.Add("  ) ");
                            SQL.ParamByName("BJPS_PSDH").Value = sPSDH;
                            SQL.ParamByName("BJPS_SQRRYID").Value = TRYXX.GetRYXXByGH(tSession.UserId).RYID;
                            SQL.ParamByName("BJPS_SQRGH").Value = tSession.UserId;
                            SQL.ParamByName("BJPS_SQRRYMC").Value = tSession.UserName;
                            SQL.ParamByName("BJPS_SQRQ").Value = dsM.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim();
                            SQL.ParamByName("BJPS_XMID").Value = GetYXXM(dsM.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim());
                            SQL.ParamByName("BJPS_DWBJ").Value = dsM.Tables[0].Rows[0]["XLXSBJD_ZJE"].ToString().Trim();
                            SQL.ParamByName("BJPS_NCJJ").Value = GetAutoSubtotal(sBJDID);
                            SQL.ParamByName("BJPS_PSSM").Value = "【" + sBJDID + "】报价单自动生成";
                            SQL.ParamByName("BJPS_BJDID").Value = sBJDID;
                            SQL.ParamByName("BJPS_WHR").Value = tSession.UserName;
                            SQL.ParamByName("BJPS_WHRID").Value = tSession.UserId;
                            SQL.ParamByName("BJPS_WHSJ").Value = DateTime.Now;
                            dberp.ExecSQL(SQL);

                            // A fresh TWorkflow with its own cache starts a new SQXM_XMBJ instance
                            // for the session user. The resulting workflow id, node, awaiter,
                            // handler and instance are then written back to the new row.
                            TWorkflow o = new TWorkflow(tSession, new System.Web.Caching.Cache());
                            o.UMID = 100958003;
                            o.Enabled = true;
                            o.CurUserID = tSession.UserId;
                            // o.GetWFID resolves the SQXM_XMBJ workflow id, and WFNewInst creates
                            // the instance for the session user.
                            o.WFNewInst(o.GetWFID("SQXM_XMBJ"), tSession.UserId);
                            SQL.Clear();
                            SQL.Add(" update BJPS set BJPS_WFID=:pWFID, BJPS_WPID=:pWPID, BJPS_WFAWAITER=:pWFAWAITER, BJPS_WFHANDLER=:pWFHANDLER, BJPS_WFINST=:pWFINST, BJPS_ACTNAME=:pACTNAME ");
                            SQL.Add(" where BJPS_PSDH=:pBJPS_PSDH ");
                            SQL.ParamByName("pWFID").Value = o.WFID;
                            SQL.ParamByName("pWPID").Value = o.WPID;
                            SQL.ParamByName("pWFAWAITER").Value = o.Awaiter;
                            SQL.ParamByName("pWFHANDLER").Value = o.Handler;
                            SQL.ParamByName("pWFINST").Value = o.WFInst;
                            // The stored action name is the one for TWFAction.CONTINUE.
                            SQL.ParamByName("pACTNAME").Value = o.GetWFActionName(TWFAction.CONTINUE);
                            SQL.ParamByName("pBJPS_PSDH").Value = sPSDH;
                            dberp.ExecSQL(SQL);
                            // Only this path reports bINS true, which makes WFAfterAction call
                            // DispatchtoZZZZ.
                            bINS = true;
                        }
                    }
                    else
                    {
                        //非运行项目
                        bINS = false;

                    }
                }
                else
                {
                    bINS = false;
                }
            }
        } 

        /// <summary>
        /// Leaves numbering to CMISproDataBase.GetYWBHByNY over BJPS_PSDH in DBERP, which decides
        /// the number's format.
        /// </summary>
        public static string GetPSDH()
        {
            return CMISproDataBase.GetYWBHByNY("DBERP", "BJPS", "BJPS_PSDH", 4);
        }

        /// <summary>
        /// Sums XLXSBJDMX_ZDXJ over the quote's detail rows and converts the text with
        /// CMISproConvert.StrToFloat. fZDXJ stays 0 when no row comes back.
        /// </summary>
        public static double GetAutoSubtotal(string sBJDID)
        {
            double fZDXJ = 0;
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select  sum(XLXSBJDMX_ZDXJ) AS ZDXJ from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsM = dberp.OpenDataSet(SQL);
            if (dsM.Tables[0].Rows.Count > 0)
            {
                fZDXJ = CMISproConvert.StrToFloat(dsM.Tables[0].Rows[0]["ZDXJ"].ToString().Trim());
            }
            return fZDXJ;
        }

        /// <summary>
        /// Returns the YXXM_XMID of the first YXXM row whose name equals sYXXMMC exactly, or an
        /// empty string when none matches. When several rows share the name, the row the database
        /// returns first wins.
        /// </summary>
        public static string GetYXXM(string sYXXMMC)
        {
            string sXMID = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select  YXXM_XMID from YXXM where YXXM_MC=:pMC ");
            SQL.ParamByName("pMC").Value = sYXXMMC;
            DataSet dsM = dberp.OpenDataSet(SQL);
            if (dsM.Tables[0].Rows.Count > 0)
            {
                sXMID = dsM.Tables[0].Rows[0]["YXXM_XMID"].ToString().Trim();
            }
            return sXMID;
        }

        /// <summary>
        /// The answer comes from the quote configuration for sMDID: true when its ProjectSource is
        /// "YXXM", false for any other value.
        /// </summary>
        public static bool IsKeyProject(string sBJDID,  string sBJFLID, string sMDID)
        {
            QuoteSettings o = XLBJDUtils.GetQuoteConfigByMdId(CMISproConvert.StrToInt(sMDID));
            if (o.ProjectSource == "YXXM") return true;
            return false;
        }

        /// <summary>
        /// Moves the review row's workflow straight to ZZZZ and writes the new state back into
        /// BJPS. Nothing happens when no BJPS row has this number.
        /// </summary>
        public static void DispatchtoZZZZ(string sPSDH, CMISproSession tSession)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            // Reads the workflow id and instance that InsertReviewRecord has just stored on the
            // review row.
            SQL.Add("select BJPS_WFID,BJPS_WPID,BJPS_WFINST from BJPS where BJPS_PSDH=:BJPS_PSDH");
            SQL.ParamByName("BJPS_PSDH").Value = sPSDH;
            DataSet dsS = dberp.OpenDataSet(SQL);
            if (dsS.Tables[0].Rows.Count > 0)
            {
                TWorkflow o = new TWorkflow(tSession, new System.Web.Caching.Cache());
                String nWFID = dsS.Tables[0].Rows[0]["BJPS_WFID"].ToString().Trim();
                String nNextWPID = "ZZZZ";
                // The instance number is stored as text and parsed to double, the type the
                // workflow utilities take.
                double nWFINST = CMISproConvert.StrToFloat(dsS.Tables[0].Rows[0]["BJPS_WFINST"].ToString().Trim());
                string nOutcome = "";
                string nDispatcher = tSession.UserId;
                // The instance's current awaiter and handler lists are read before dispatching,
                // and the handler text is trimmed.
                string nAwaiter = TWorkflow.Utils.WfGetAWAITER(nWFID, nWFINST);
                string nHandler = TWorkflow.Utils.WfGetHandler(nWFID, nWFINST).Trim();
                // WFGetDispatcher returns the dispatcher configured for the workflow. When it is
                // empty, WFInfo is opened for the current user instead.
                string nAwaiter1 = o.WFGetDispatcher(nWFID);
                // A second TWorkflow, p, performs the dispatch; o is used only to look up the
                // dispatcher.
                TWorkflow p = new TWorkflow(tSession, new System.Web.Caching.Cache());
                if (nAwaiter1 != "") p.WFInfo(nWFID, nWFINST, nAwaiter1);
                else p.WFInfo(nWFID, nWFINST, nDispatcher);
                // 把所有已处理人优先放到Handler中
                if (nHandler.Equals("")) { nHandler = "," + nAwaiter1 + ","; }
                else { if (!nHandler.Contains("," + nAwaiter1 + ",")) { nHandler = nHandler + nAwaiter1 + ","; } }
                // The handler list is comma-wrapped. An empty list becomes ",D,", and a list
                // ",U1," that does not yet hold D becomes ",U1,D,", where D is nAwaiter1.
                p.CurUserID = nDispatcher;
                // Uses action code "9", the same code DispatchXLBJSQ uses when its target is ZZZZ.
                string nWFAction = "9";
                // The dispatch passes the earlier awaiter list nAwaiter unchanged, together with
                // the extended handler list.
                p.WFDispatch(nWFID, nWFINST, nDispatcher, nWFAction, nOutcome, nNextWPID, "", nAwaiter, nHandler);
                SQL = new SqlBuilder(dberp);
                SQL.Clear();
                SQL.Add("update BJPS set BJPS_WFID=:pWFID, BJPS_WFINST=:pWFINST, BJPS_WPID=:pWPID, ");
                SQL.Add("       BJPS_ACTNAME=:pACTNAME, BJPS_WFAWAITER=:pWFAWAITER, BJPS_WFHANDLER=:pWFHANDLER ");
                SQL.Add(" where BJPS_PSDH=:pBJPS_PSDH ");
                SQL.ParamByName("pWFID").Value = p.WFID;
                SQL.ParamByName("pWFINST").Value = p.WFInst;
                SQL.ParamByName("pWPID").Value = p.WPID;
                SQL.ParamByName("pACTNAME").Value = p.GetWFActionName(TWFAction.AUTO);
                // The awaiter column is cleared, and the handler column gets the extended list
                // built above instead of a value read back from p.
                SQL.ParamByName("pWFAWAITER").Value = "";
                SQL.ParamByName("pWFHANDLER").Value = nHandler;
                SQL.ParamByName("pBJPS_PSDH").Value = sPSDH;
                dberp.ExecSQL(SQL);
            }
        }


        /// <summary>
        /// Maps each tag the duplicate SQL emits to its description. Keys are single characters:
        /// digits 1 to 9 and letters A to G. The letters are emitted for configured types 10 to 16
        /// after GetDuplicateCheckTypes rewrites them, with G for type 16. Tags not in this map are
        /// dropped.
        /// </summary>
        static Dictionary<string, string> dicZDLX = new Dictionary<string, string>
            {
                {"1","客户+销售员相撞"},
                {"2","客户名称重复"},
                {"3","项目名称重复"},
                {"4","项目名称词组重复"},
                {"5","产品重复"},
                {"6","产品+数量重复"},
                {"G","规格+数量重复"},
                {"7","仅型号规格重复"},
                {"8","备案项目客户名称重复"},
                {"9","备案项目名称重复"},
                {"A","备案项目名称+销售员重复"},
                {"B","项目与客户名称相撞"},
                {"C","客户联系人重复"},
                {"D","客户电话重复"},
                {"E","按产品个数区间+分段重复率查产品重复"},
                {"F","客户名称、项目名称重复"}
            };

        /// <summary>
        /// Returns the semicolon-separated descriptions of every duplicate type that at least one
        /// other quote triggers against sBJDID. The result is empty when the configured
        /// AutoDictType is empty or nothing matches.
        /// </summary>
        public static string GetDuplicateCheckTypes(string sBJDID)
        {
            if (XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoDictType.Equals(""))
                return "";
            string sZDZDLX = string.Empty;
            // Rewrites config codes A to G to 10 to 16, the numbers GetZDSQL tests. Example:
            // "1,5,A,G" becomes "1,5,10,16". Digits are untouched because none of the replaced
            // letters occur in them.
            string sZDLX = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoDictType.Replace("A", "10").Replace("B", "11")
                .Replace("C", "12").Replace("D", "13").Replace("E", "14").Replace("F", "15").Replace("G", "16");
            // Lookback window in months. A value that CMISproConvert.StrToInt turns into 0 falls
            // back to 6.
            int iYF = CMISproConvert.StrToInt(XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoDictMonth, 0);
            if (iYF == 0)
                iYF = 6;
            // The SQL text embeds this quote's values as literals, so it is rebuilt on every call.
            string sSQL = GetZDSQL(sZDLX, sBJDID, iYF);
            TDatabase dberp;
            dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL;
            SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add(sSQL);
            // The generated text uses :pBJDID in several places, and this is the only parameter
            // bound.
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsM = dberp.OpenDataSet(SQL);
            Dictionary<string, string> dicDrop = new Dictionary<string, string>();
            // Each row's first column is a chain of tags such as "1,5, ". Trim removes the closing
            // space and TrimEnd removes the last comma, leaving "1,5" to split. A row without tags
            // becomes an empty string and is skipped.
            for (int i = 0; i < dsM.Tables[0].Rows.Count; i++)
            {
                if (!(dsM.Tables[0].Rows[i][0].ToString().Trim().TrimEnd(',')).Equals(""))
                {
                    String[] rsOutcome = (dsM.Tables[0].Rows[i][0].ToString().Trim().TrimEnd(',')).Split(',');
                    for (int j = 0; j < rsOutcome.Length; j++)
                    {
                        //避免重复添加一样的原因进去
                        if (!dicDrop.ContainsKey(rsOutcome[j]))
                        {
                            // dicDrop removes repeats across rows and records what was found.
                            // Descriptions are appended in first-seen order, which follows the
                            // query's ordering by date and id.
                            string sDZ;
                            if (dicZDLX.TryGetValue(rsOutcome[j], out sDZ))
                            {
                                dicDrop.Add(rsOutcome[j], sDZ);
                                sZDZDLX = sZDZDLX + sDZ + ";";
                            }
                        }
                    }
                }
                // Sixteen is the size of dicZDLX. Once every tag has been found, no later row can
                // add anything, so the scan stops.
                if (dicDrop.Count == 16)
                {
                    break;
                }
            }
            // The final separator is removed, and XLBJDUtils.SubStringFunc limits the text to 250,
            // the length of XLXSBJD_ZDZDLX.
            sZDZDLX = XLBJDUtils.SubStringFunc(sZDZDLX.TrimEnd(';'), 250);
            return sZDZDLX;
        }
        /// <summary>
        /// Builds the duplicate query as one string with three parts: a select of CASE expressions
        /// that emit a tag for each matched type, joins that supply counts for the product types,
        /// and a where clause that keeps only other quotes matching at least one type. sZDLX is the
        /// comma list of numeric type codes, and iYF is the lookback in months.
        /// </summary>
        private static string GetZDSQL(string sZDLX, string sBJDID, int iYF)
        {
            // sWhere ends with a comma so that every code, including the last, can be found as
            // ",code," once it is wrapped in commas again.
            string sWhere = sZDLX + ",";
            string sXMID = "", sKH = "", sKHLXR = "", sLXDH = "", sXMMC = "", sTXY = "";
            bool bTXY = false;
            DateTime dBJRQ = CMISproConvert.StrToDateTime("1900-01-01");
            TDatabase dberp;
            dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL;
            SQL = new SqlBuilder(dberp);
            SQL.Clear();

            // Loads the quote's own values and joins KH by exact customer name to get that
            // customer's KH_TXY and KH_KHID. Because of the filter on a blank XLXSBJD_YWLX, a
            // quote with a set YWLX yields no row.
            SQL.Add("select XLXSBJD_TXY,XLXSBJD_XMMC,XLXSBJD_XMID,XLXSBJD_BJRQ,XLXSBJD_KH,XLXSBJD_KHLXR,XLXSBJD_LXDH,KH_TXY,KH_KHID ");
            SQL.Add("from XLXSBJD left join KH on KH_MC=XLXSBJD_KH ");
            SQL.Add("where XLXSBJD_BJDID=:pBJDID ");
            SQL.Add(" and isnull(XLXSBJD_YWLX,' ') = ' ' ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsM = dberp.OpenDataSet(SQL);

            // When no row comes back, every comparison value stays empty, so only the count- and
            // phrase-based types can add terms.
            if (dsM.Tables[0].Rows.Count > 0)
            {
                sTXY = dsM.Tables[0].Rows[0]["XLXSBJD_TXY"].ToString().Trim();
                sKH = dsM.Tables[0].Rows[0]["XLXSBJD_KH"].ToString().Trim();
                sKHLXR = dsM.Tables[0].Rows[0]["XLXSBJD_KHLXR"].ToString().Trim();
                sLXDH = dsM.Tables[0].Rows[0]["XLXSBJD_LXDH"].ToString().Trim();
                sXMMC = dsM.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim();
                sXMID = dsM.Tables[0].Rows[0]["XLXSBJD_XMID"].ToString().Trim();
                string sType = sZDLX + ",";
                // bTXY marks a quote whose salesperson is set and differs from the salesperson on
                // a found customer record, when type 1 is requested. sType.Contains("1,") is a
                // substring test that "11," also passes; bCLKH below adds the exact ",1," check.
                if (!sTXY.Equals("")
                    && !sTXY.Equals(dsM.Tables[0].Rows[0]["KH_TXY"].ToString().Trim())
                    && !dsM.Tables[0].Rows[0]["KH_KHID"].ToString().Trim().Equals("")
                    && !dsM.Tables[0].Rows[0]["KH_TXY"].ToString().Trim().Equals("")
                    && (sZDLX.Equals("") || sType.Contains("1,")))
                    bTXY = true;
                dBJRQ = CMISproConvert.StrToDateTime(dsM.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim());
            }
            // 拼接到SQL中的文本值转义单引号
            sTXY = sTXY.Replace("'", "''");
            // The escaping happens after bTXY was decided on the raw values; only the text placed
            // into SQL literals gets doubled quotes.
            sKH = sKH.Replace("'", "''");
            sKHLXR = sKHLXR.Replace("'", "''");
            sLXDH = sLXDH.Replace("'", "''");
            sXMMC = sXMMC.Replace("'", "''");
            sXMID = sXMID.Replace("'", "''");
            QuoteSettings o = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            // DetailNameRatio is a percentage turned into a fraction for the row-count band of
            // type 14. Example: "20" gives 0.2, so another quote must have more than 0.8 and fewer
            // than 1.2 times the current quote's detail rows.
            double pMXTMCBL = CMISproConvert.StrToFloat(o.DetailNameRatio) / 100;
            double pMXFDS = CMISproConvert.StrToFloat(o.DetailDiscounts);
            double pXYFDSCFBL = CMISproConvert.StrToFloat(o.CurrentDiscountRatio);
            double pDYFDSCFBL = CMISproConvert.StrToFloat(o.TierDiscountRatio);
            double pCPSLCFBL = CMISproConvert.StrToFloat(o.ProductQuantityRatio); string pCFCPBQFBZ = o.SplitProductLabelFlag;
            string pBJY = o.QuoteWorkflowFlag;
            // QuoteWorkflowFlag adds exclusions, not checks. With "1", quotes with both the same
            // customer and the same salesperson are left out; with "2", every quote of the same
            // salesperson is left out.
            bool bKH = pBJY.Contains("1") && !sKH.Equals("") && !sTXY.Equals("");
            bool bKH1 = pBJY.Contains("2") && !sTXY.Equals("");
            // Each type flag needs the type in the configured list and, for text types, a
            // non-empty compared value. Example with sZDLX "2,5,10": bKH2 is on if the customer is
            // set, bCP is on, bBA_XMTXY is on if a salesperson is set, and the others stay off.
            bool bCLKH = bTXY && !sKH.Equals("") && ("," + sZDLX + ",").Contains(",1,");
            bool bKH2 = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",2,")) && !sKH.Equals("") && ("," + sWhere + ",").Contains(",2,");
            bool bXM = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",3,")) && !sXMMC.Equals("") && ("," + sWhere + ",").Contains(",3,");
            bool bXMCZ = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",4,")) && ("," + sWhere + ",").Contains(",4,");
            bool bCP = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",5,")) && ("," + sWhere + ",").Contains(",5,");
            bool bCPSL = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",6,")) && ("," + sWhere + ",").Contains(",6,");
            bool bGGSL = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",16,")) && ("," + sWhere + ",").Contains(",16,");
            bool bXHGG = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",7,")) && ("," + sWhere + ",").Contains(",7,");
            bool bBA_KH = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",8,")) && !sKH.Equals("") && ("," + sWhere + ",").Contains(",8,");
            bool bBA_XM = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",9,")) && !sXMID.Equals("") && ("," + sWhere + ",").Contains(",9,");
            bool bBA_XMTXY = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",10,")) && !sTXY.Equals("") && ("," + sWhere + ",").Contains(",10,");
            bool bXMKH = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",11,")) && !sXMMC.Equals("") && ("," + sWhere + ",").Contains(",11,");
            bool bKHLXR = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",12,")) && !sKHLXR.Equals("") && ("," + sWhere + ",").Contains(",12,");
            bool bLXDH = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",13,")) && !sLXDH.Equals("") && ("," + sWhere + ",").Contains(",13,");
            bool bKHCP = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",14,")) && ("," + sWhere + ",").Contains(",14,");
            bool bKHXM = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",15,")) && ("," + sWhere + ",").Contains(",15,") && !sKH.Equals("") && !sXMMC.Equals("");
            // When ProjectNameSpecialOp is set, CMISproDataBase.GetWhereEqual turns it into a
            // condition on XLXSBJZDCZ_XMCZ. The type 4 subquery negates that condition to leave
            // those phrases out.
            string pCZ = "";
            if (!string.IsNullOrEmpty(o.ProjectNameSpecialOp))
                pCZ = CMISproDataBase.GetWhereEqual("XLXSBJZDCZ_XMCZ", o.ProjectNameSpecialOp);
            StringBuilder SQLlable;
            //双方都互为相撞

            #region 开始拼接SELCT语句

            //构造字段信息
            SQLlable = new StringBuilder();
            // Each enabled type adds a CASE that yields its tag and a comma, concatenated with ||.
            // The closing ' ' gives the last || an operand, so a row reads like "2,5, ".
            SQLlable.AppendLine("select ");
            if (bCLKH)
                SQLlable.AppendLine("       case when (XLXSBJD_KH='" + sKH + "' and XLXSBJD_TXY='" + sTXY + "') then '1,' else '' end || ");
            if (bKH2)
                SQLlable.AppendLine("       case when XLXSBJD_KH='" + sKH + "' then '2,' else '' end || ");
            if (bXM)
                SQLlable.AppendLine("       case when (XLXSBJD_XMMC='" + sXMMC + "' and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) ) then '3,' else '' end || ");
            // Type 4 fires when A.CZXTGS, the number of phrase rows shared with the current quote,
            // reaches ProjectNameSuffixFormat.
            if (bXMCZ)
                SQLlable.AppendLine(string.Format("       case when A.CZXTGS >={0} then '4,' else '' end || ", o.ProjectNameSuffixFormat));
            if (bCP)
            {
                // Type 5 needs at least ProductFieldFormat shared product rows. The share, taken
                // against the larger of the two detail counts, is then checked with GE against
                // ProductFieldRatio. Example: 6 shared rows, a current quote of 10 rows and
                // another of 8 give 100*6/10 = 60; if the other had 20 rows, the share would be
                // 100*6/20 = 30.
                SQLlable.AppendLine(string.Format(" \t    case when sameCPBJD.sameBJCPS>={0}   ", o.ProductFieldFormat));
                SQLlable.AppendLine(" \t    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                SQLlable.AppendLine(string.Format(" \t            else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),{0}) then '5,' else '' end ||  ", o.ProductFieldRatio));
            }

            // Type 14, tag E, first requires the other quote's row count to lie strictly inside
            // the band around the current count. It then compares the same share with
            // CurrentDiscountRatio when the current quote has at most DetailDiscounts rows, and
            // with TierDiscountRatio when it has more.
            if (bKHCP)
            {
                //先判断分段参照明细数
                SQLlable.AppendLine(string.Format(" \t    case when MX.SL>MXCount.MXCounts*(1- {0}) AND  MX.SL<MXCount.MXCounts*(1+ {0})   ", pMXTMCBL));
                // The band bounds use pMXTMCBL, but the ratio limits and the row limit are placed
                // into the SQL as the configured text.
                SQLlable.AppendLine(" \t    and ((GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                SQLlable.AppendLine(string.Format(" \t            else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),{0}) AND MXCount.MXCounts <= {1})  ", o.CurrentDiscountRatio, o.DetailDiscounts));
                SQLlable.AppendLine(" \t        OR (GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                SQLlable.AppendLine(string.Format(" \t            else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),{0}) AND MXCount.MXCounts > {1})) ", o.TierDiscountRatio, o.DetailDiscounts));
                SQLlable.AppendLine(" \t            then 'E,' else '' end ||  ");
            }
            // Type 6 is type 5 with the quantity added to the product key. It uses the sameCPSLBJD
            // join and the ProductQuantityFormat and ProductQuantityRatio settings.
            if (bCPSL)
            {
                SQLlable.AppendLine(string.Format("       case when sameCPSLBJD.sameBJCPSLS>={0}  ", o.ProductQuantityFormat));
                SQLlable.AppendLine(" \t    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPSLBJD.sameBJCPSLS/MX.SL,2)   ");
                SQLlable.AppendLine(string.Format(" \t            else round(100.0*sameCPSLBJD.sameBJCPSLS/MXCount.MXCounts,2) end),{0}) ", o.ProductQuantityRatio));
                SQLlable.AppendLine("       then '6,' else '' end || ");
            }
            // Type 16, tag G, takes its count and ratio thresholds from ZDFXPZHelper, not from the
            // quote settings.
            if (bGGSL)
            {
                SQLlable.AppendLine(string.Format("       case when sameGGSLBJD.sameGGSLs>={0}  ", ZDFXPZHelper.GetGGSLCFGS()));
                SQLlable.AppendLine(" \t    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameGGSLBJD.sameGGSLs/MX.SL,2)   ");
                SQLlable.AppendLine(string.Format(" \t            else round(100.0*sameGGSLBJD.sameGGSLs/MXCount.MXCounts,2) end),{0}) ", ZDFXPZHelper.GetGGSLCFBL()));
                SQLlable.AppendLine("       then 'G,' else '' end || ");
            }
            // Type 7 has no minimum count; only the share of shared model and spec rows is checked
            // against ModelSpecRatio.
            if (bXHGG)
            {
                SQLlable.AppendLine("       case when GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameXHGGBJD.sameXHGGS/MX.SL,2)  ");
                SQLlable.AppendLine(string.Format("                   else round(100.0*sameXHGGBJD.sameXHGGS/MXCount.MXCounts,2) end),{0}) then '7,' else '' end || ", o.ModelSpecRatio));
            }
            // Type 8 fires when one of the up to four customer names of the joined project equals
            // the current customer and the other quote has a matching project row.
            if (bBA_KH)
                SQLlable.AppendLine("       case when (K1MC='" + sKH + "' or K2MC='" + sKH + "' or K3MC='" + sKH + "' or K4MC='" + sKH + "') and isNull(XM.XMID,' ')=XLXSBJD_XMID then '8,' else '' end || ");
            // Type 9 fires for quotes linked to the same project id as the current quote, when
            // that id has a joined project row.
            if (bBA_XM)
                SQLlable.AppendLine(string.Format("       case when (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID='{0}') then '9,' else '' end || ", sXMID));
            // Type 10, tag A, is type 9 plus the project's YXXM_TXY equal to the current
            // salesperson.
            if (bBA_XMTXY)
                SQLlable.AppendLine(string.Format("       case when (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID='{0}' and  YXXM_TXY='" + sTXY + "') then 'A,' else '' end || ", sXMID));
            // Type 11, tag B, fires when the other quote's customer contains the current project
            // name, or the project name contains a non-blank customer name. It does not fire when
            // the other quote's project name is listed in XLXSBJZDBJYXX with type XM.
            if (bXMKH)
            {
                SQLlable.AppendLine("       case when ((XLXSBJD_KH like '%" + sXMMC + "%' or ('" + sXMMC + "' like '%' || rtrim(isnull(XLXSBJD_KH,' ')) || '%' and isnull(XLXSBJD_KH,' ') <>  ' ')) ");
                SQLlable.AppendLine("       and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) ) then 'B,' else '' end || ");
            }
            // Types 12 and 13, tags C and D, compare the contact name and the phone exactly.
            if (bKHLXR)
                SQLlable.AppendLine("       case when XLXSBJD_KHLXR='" + sKHLXR + "' then 'C,' else '' end || ");
            if (bLXDH)
                SQLlable.AppendLine("       case when XLXSBJD_LXDH='" + sLXDH + "' then 'D,' else '' end || ");
            if (bKHXM)
            {
                SQLlable.AppendLine("       case when (XLXSBJD_KH='" + sKH + "' and XLXSBJD_XMMC='" + sXMMC + "'  ) then 'F,' else '' end || ");
            }
            SQLlable.AppendLine("       ' ' as ZDLX ");
            //结束构造字段信息

            //关联的表
            SQLlable.AppendLine(" from  XLXSBJD");
            // MX gives each other quote's detail row count. A quote without details gets a null
            // SL.
            SQLlable.AppendLine(" left join (select XLXSBJDMX_BJDID as BJDID,count(XLXSBJDMX_XH) as SL from XLXSBJDMX where 1=1 group by XLXSBJDMX_BJDID)MX on MX.BJDID=XLXSBJD_BJDID ");
            // This is a substring test on sWhere, and "14," also contains "4", so this join is
            // added for type 14 too. A groups by quote id, so at most one of its rows joins per
            // quote.
            if (sWhere.Contains("4"))
            {
                // For each other quote, A counts its phrase rows in XLXSBJZDCZ that also occur for
                // the current quote. Only quotes whose XLXSBJD_BJRQ lies at most one year boundary
                // away count, because DATEDIFF(year) counts year boundaries crossed.
                SQLlable.AppendLine("left join (select XLXSBJZDCZ_BJDID as BJDID,count(1)as CZXTGS  ");
                SQLlable.AppendLine("\t from XLXSBJZDCZ GJCA ");
                SQLlable.AppendLine("\t left join XLXSBJD BJDA on BJDA.XLXSBJD_BJDID=GJCA.XLXSBJZDCZ_BJDID ");
                SQLlable.AppendLine("\t where GJCA.XLXSBJZDCZ_BJDID<>:pBJDID  and isnull(XLXSBJD_YWLX,' ')= ' ' ");
                SQLlable.AppendLine("    and GJCA.XLXSBJZDCZ_XMCZ in ");
                SQLlable.AppendLine("\t (select GJCB.XLXSBJZDCZ_XMCZ from XLXSBJZDCZ GJCB ");
                SQLlable.AppendLine("\t left join XLXSBJD BJDB on BJDB.XLXSBJD_BJDID=GJCB.XLXSBJZDCZ_BJDID ");
                SQLlable.AppendLine("\t where GJCB.XLXSBJZDCZ_BJDID=:pBJDID and abs(DATEDIFF(year,BJDA.XLXSBJD_BJRQ,BJDB.XLXSBJD_BJRQ))<2 ");
                // pCZ is added only when it is set, so without ProjectNameSpecialOp every phrase
                // counts.
                if (!pCZ.Equals(""))
                    SQLlable.AppendLine("\t and not " + pCZ);
                SQLlable.AppendLine("\t )group by GJCA.XLXSBJZDCZ_BJDID)A ON A.BJDID=XLXSBJD_BJDID ");
            }
            // sameCPBJD: for each other quote, every product key shared with the current quote
            // adds the smaller of its row counts on the two sides. Example: a key on 3 rows of the
            // other quote and 2 rows of the current quote adds 2.
            if (sWhere.Contains("5") || sWhere.Contains("14"))
            {
                SQLlable.AppendLine("\tleft join (select a.XLXSBJDMX_BJDID as BJDID,sum(case when isNull(ZCSL,0)<BZSL then ZCSL else BZSL end)as sameBJCPS  ");
                SQLlable.AppendLine("              from ");
                SQLlable.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                //Y的情况下不能判断带单价的型号规格重复率
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    // With SplitProductLabelFlag "Y", XLXSBJDMX_XLBZID is dropped from the product
                    // key on both sides and from the join, so products that differ only there
                    // count as the same.
                    SQLlable.AppendLine("                     XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL ");
                }
                else
                {
                    SQLlable.AppendLine("                     XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL ");
                }
                SQLlable.AppendLine("                   from ");
                SQLlable.AppendLine("                   (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                       XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL ");
                }
                else
                {
                    SQLlable.AppendLine("                       XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL, ");
                    // A comma list in ProductSplitSeriesFlag folds all its values into the first
                    // one, so they compare as one. Example: "S1,S2,S3" maps S2 and S3 to S1, and
                    // other values pass through unchanged.
                    if (o.ProductSplitSeriesFlag.Equals(""))
                        SQLlable.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        SQLlable.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int i = 0; i < o.ProductSplitSeriesFlag.Split(',').Length; i++)
                        {
                            // The first entry also maps to itself, so the loop emits one
                            // when-branch per entry.
                            SQLlable.AppendLine(string.Format(" when '{0}' then '{1}'  ", o.ProductSplitSeriesFlag.Split(',')[i], o.ProductSplitSeriesFlag.Split(',')[0]));
                        }
                        SQLlable.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }

                }

                SQLlable.AppendLine("               from XLXSBJDMX ");
                // The other side leaves out the current quote and rows with a set XLXSBJDMX_YWLX.
                // The current side, tmpB, reads all its own rows.
                SQLlable.AppendLine("\t            where XLXSBJDMX_BJDID<>:pBJDID and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                SQLlable.AppendLine("               ) tmpA ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID)a,");
                }
                else
                {
                    SQLlable.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID)a,");
                }
                SQLlable.AppendLine("              (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                //Y的情况下不能判断带单价的型号规格重复率
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                     XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL ");
                }
                else
                {
                    SQLlable.AppendLine("                     XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL ");
                }
                SQLlable.AppendLine("                from ");
                SQLlable.AppendLine("                (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID, ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                        XLXSBJDMX_DYDJID,XLXSBJDMX_XH   ");
                }
                else
                {
                    SQLlable.AppendLine("                        XLXSBJDMX_DYDJID,XLXSBJDMX_XH,   ");
                    if (o.ProductSplitSeriesFlag.Equals(""))
                        SQLlable.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        SQLlable.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int i = 0; i < o.ProductSplitSeriesFlag.Split(',').Length; i++)
                        {
                            SQLlable.AppendLine(string.Format(" when '{0}' then '{1}'  ", o.ProductSplitSeriesFlag.Split(',')[i], o.ProductSplitSeriesFlag.Split(',')[0]));
                        }
                        SQLlable.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }
                SQLlable.AppendLine("                 from XLXSBJDMX   ");
                SQLlable.AppendLine("\t              where XLXSBJDMX_BJDID=:pBJDID ");
                SQLlable.AppendLine("                ) tmpB ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID)b ");
                }
                else
                {
                    SQLlable.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID)b ");
                }
                // Rows are matched on model, spec, XLBZID (when used) and XLXSBJDMX_DYDJID, and
                // the minimums are summed per other quote.
                SQLlable.AppendLine("\t              where a.XLXSBJDMX_XLXHID=b.XLXSBJDMX_XLXHID");
                SQLlable.AppendLine("\t                and a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                if (!pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("\t                and a.XLXSBJDMX_XLBZID=b.XLXSBJDMX_XLBZID");
                }
                SQLlable.AppendLine("\t                and a.XLXSBJDMX_DYDJID=b.XLXSBJDMX_DYDJID");
                SQLlable.AppendLine("\t               group by a.XLXSBJDMX_BJDID)sameCPBJD on sameCPBJD.BJDID=XLXSBJD_BJDID");
            }
            // sameCPSLBJD repeats the product matching with the converted quantity added to both
            // group keys and to the join, so rows must also agree on quantity.
            if (sWhere.Contains("6"))
            {
                SQLlable.AppendLine("\tleft join (select a.XLXSBJDMX_BJDID as BJDID,sum(case when isNull(ZCSL,0)<BZSL then ZCSL else BZSL end)as sameBJCPSLS  ");
                SQLlable.AppendLine("              from ");
                SQLlable.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");

                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                      XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL,ZCBJSL ");
                }
                else
                {
                    SQLlable.AppendLine("                      XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL,ZCBJSL ");
                }
                SQLlable.AppendLine("               from ");
                SQLlable.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                SQLlable.AppendLine("                      XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL, ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    // Quantities in Km are multiplied by 1000 before comparing, so a row of 2 in
                    // Km equals a row of 2000 in another unit.
                    SQLlable.AppendLine("                      (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as ZCBJSL ");
                }
                else
                {
                    SQLlable.AppendLine("                      (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as ZCBJSL, ");
                    if (o.ProductSplitSeriesFlag.Equals(""))
                        SQLlable.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        SQLlable.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int i = 0; i < o.ProductSplitSeriesFlag.Split(',').Length; i++)
                        {
                            SQLlable.AppendLine(string.Format(" when '{0}' then '{1}'  ", o.ProductSplitSeriesFlag.Split(',')[i], o.ProductSplitSeriesFlag.Split(',')[0]));
                        }
                        SQLlable.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }

                SQLlable.AppendLine("               from XLXSBJDMX ");
                SQLlable.AppendLine("\t            where XLXSBJDMX_BJDID<>:pBJDID and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                SQLlable.AppendLine("               ) tmpA ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID,");
                }
                else
                {
                    SQLlable.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,");
                }
                SQLlable.AppendLine("                        ZCBJSL)a, ");
                SQLlable.AppendLine("                (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID, ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                        XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL,BZBJSL   ");
                }
                else
                {
                    SQLlable.AppendLine("                        XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL,BZBJSL   ");
                }
                SQLlable.AppendLine("                   from   ");
                SQLlable.AppendLine("                   (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID, ");
                SQLlable.AppendLine("                        XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,   ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                        (case when XLXSBJDMX_JLDW ='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL ");
                }
                else
                {
                    SQLlable.AppendLine("                        (case when XLXSBJDMX_JLDW ='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL, ");
                    if (o.ProductSplitSeriesFlag.Equals(""))
                        SQLlable.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        SQLlable.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int i = 0; i < o.ProductSplitSeriesFlag.Split(',').Length; i++)
                        {
                            SQLlable.AppendLine(string.Format(" when '{0}' then '{1}'  ", o.ProductSplitSeriesFlag.Split(',')[i], o.ProductSplitSeriesFlag.Split(',')[0]));
                        }
                        SQLlable.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }
                SQLlable.AppendLine("                 from XLXSBJDMX   ");
                SQLlable.AppendLine("\t              where XLXSBJDMX_BJDID=:pBJDID ");
                SQLlable.AppendLine("                   ) tmpB ");
                if (pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID, ");
                }
                else
                {
                    SQLlable.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID, ");
                }
                SQLlable.AppendLine("                        BZBJSL)b ");
                SQLlable.AppendLine("\t              where a.XLXSBJDMX_XLXHID=b.XLXSBJDMX_XLXHID");
                SQLlable.AppendLine("\t                and a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                if (!pCFCPBQFBZ.Equals("Y"))
                {
                    SQLlable.AppendLine("\t                and a.XLXSBJDMX_XLBZID=b.XLXSBJDMX_XLBZID");
                }
                SQLlable.AppendLine("\t                and a.XLXSBJDMX_DYDJID=b.XLXSBJDMX_DYDJID");
                SQLlable.AppendLine("\t                and a.ZCBJSL=b.BZBJSL ");
                SQLlable.AppendLine("\t               group by a.XLXSBJDMX_BJDID)sameCPSLBJD on sameCPSLBJD.BJDID=XLXSBJD_BJDID");
            }
            // sameGGSLBJD matches on spec and converted quantity alone, ignoring the model and the
            // other key parts.
            if (sWhere.Contains("16"))
            {
                SQLlable.AppendLine("\tleft join (select a.XLXSBJDMX_BJDID as BJDID,sum(case when isNull(ZCSL,0)<BZSL then ZCSL else BZSL end)as sameGGSLs  ");
                SQLlable.AppendLine("              from ");
                SQLlable.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as ZCSL,ZCBJSL ");
                SQLlable.AppendLine("               from ");
                SQLlable.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLGGID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL, ");
                SQLlable.AppendLine("                      (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as ZCBJSL ");
                SQLlable.AppendLine("               from XLXSBJDMX ");
                SQLlable.AppendLine("\t            where XLXSBJDMX_BJDID<>:pBJDID and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                SQLlable.AppendLine("               ) tmpA ");
                SQLlable.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLGGID,ZCBJSL)a, ");
                SQLlable.AppendLine("                (select XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as BZSL,BZBJSL   ");
                SQLlable.AppendLine("                   from   ");
                SQLlable.AppendLine("                   (select XLXSBJDMX_XLGGID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,   ");
                SQLlable.AppendLine("                        (case when XLXSBJDMX_JLDW ='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL ");
                SQLlable.AppendLine("                 from XLXSBJDMX   ");
                SQLlable.AppendLine("\t              where XLXSBJDMX_BJDID=:pBJDID ");
                SQLlable.AppendLine("                   ) tmpB ");
                SQLlable.AppendLine("                 group by XLXSBJDMX_XLGGID,BZBJSL)b ");
                SQLlable.AppendLine("\t              where a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                SQLlable.AppendLine("\t                and a.ZCBJSL=b.BZBJSL ");
                SQLlable.AppendLine("\t               group by a.XLXSBJDMX_BJDID)sameGGSLBJD on sameGGSLBJD.BJDID=XLXSBJD_BJDID");
            }
            // sameXHGGBJD matches on model and spec only, with no quantity.
            if (sWhere.Contains("7"))
            {
                SQLlable.AppendLine("\tleft join (select a.XLXSBJDMX_BJDID as BJDID,sum(case when isNull(ZCSL,0)<BZSL then ZCSL else BZSL end)as sameXHGGS  ");
                SQLlable.AppendLine("              from ");
                SQLlable.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as ZCSL ");
                SQLlable.AppendLine("               from XLXSBJDMX ");
                SQLlable.AppendLine("\t            where XLXSBJDMX_BJDID<>:pBJDID and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                SQLlable.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID)a,");
                SQLlable.AppendLine("                (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as BZSL ");
                SQLlable.AppendLine("                 from XLXSBJDMX   ");
                SQLlable.AppendLine("\t              where XLXSBJDMX_BJDID=:pBJDID ");
                SQLlable.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID)b ");
                SQLlable.AppendLine("\t              where a.XLXSBJDMX_XLXHID=b.XLXSBJDMX_XLXHID");
                SQLlable.AppendLine("\t                and a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                SQLlable.AppendLine("\t               group by a.XLXSBJDMX_BJDID)sameXHGGBJD on sameXHGGBJD.BJDID=XLXSBJD_BJDID");
            }
            // MXCount holds the current quote's detail count. It is joined on the constant id, so
            // every candidate row sees the same MXCounts.
            if (sWhere.Contains("5") || sWhere.Contains("6") || sWhere.Contains("16") || sWhere.Contains("7") || sWhere.Contains("14"))
            {
                // Every ratio above divides by MXCounts or MX.SL, so this join is added whenever
                // any product-based type is in sWhere.
                SQLlable.AppendLine(" left join (select count(1) as MXCounts,XLXSBJDMX_BJDID from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID group by XLXSBJDMX_BJDID)MXCount on MXCount.XLXSBJDMX_BJDID=:pBJDID ");
            }
            // XM brings in the other quote's registered project with the names of up to four
            // linked customers from KHXX, used by types 8 to 10.
            if (sWhere.Contains("8") || sWhere.Contains("9") || sWhere.Contains("10"))
            {
                //过滤掉在执行的正常项目，避免在执行阶段,总部的报价单也能作备案查重
                SQLlable.AppendLine("   left join (select YXXM_XMID as XMID,YXXM_TXY,YXXM_BARQS,YXXM_BARQZ,");
                SQLlable.AppendLine(" \t                  K1.KHXX_MC as K1MC,K2.KHXX_MC as K2MC, K3.KHXX_MC as K3MC,K4.KHXX_MC as K4MC ");
                SQLlable.AppendLine(" \tfrom YXXM ");
                SQLlable.AppendLine(" \tleft join KHXX K1 on K1.KHXX_CRMKHID=YXXM_CRMKHID");
                SQLlable.AppendLine(" \tleft join KHXX K2 on K2.KHXX_CRMKHID=YXXM_CRMKHID2");
                SQLlable.AppendLine(" \tleft join KHXX K3 on K3.KHXX_CRMKHID=YXXM_CRMKHID3");
                SQLlable.AppendLine(" \tleft join KHXX K4 on K4.KHXX_CRMKHID=YXXM_CRMKHID4");
                SQLlable.AppendLine(" \tand YXXM_WPID not in ('ZZZZ','ZZZY')");
                SQLlable.AppendLine(" \t)XM on XM.XMID=XLXSBJD_XMID");
            }
            //构造查询条件
            SQLlable.AppendLine("   where XLXSBJD_BJDID<>:pBJDID ");
            // Candidates are other quotes with a blank XLXSBJD_YWLX dated within the last iYF
            // months of the database's current date. With iYF 6, a quote dated seven months ago is
            // never reported.
            SQLlable.AppendLine("       and isnull(XLXSBJD_YWLX,' ') = ' ' ");
            SQLlable.AppendLine(" and XLXSBJD_BJRQ >= DATEADD(month,-" + iYF + ",getdate()) ");
            if (bKH)
            {
                SQLlable.AppendLine(" and ( XLXSBJD_KH <> '" + sKH + "' or XLXSBJD_TXY <> '" + sTXY + "' ) ");
            }
            if (bKH1)
            {
                SQLlable.AppendLine(" and XLXSBJD_TXY <> '" + sTXY + "'  ");
            }
            SQLlable.AppendLine(" and    ");
            // The false seed lets each enabled type add an or-term. With no type enabled, the
            // condition stays false, no row is returned, and the description comes back empty.
            SQLlable.AppendLine(" \t(1<>1  ");
            // Each or-term repeats the CASE condition of the same type in the select list. A
            // change to one must be made in both places, or the tags and the returned rows stop
            // agreeing.
            if (bCP)
            {
                SQLlable.AppendLine(" \tor (sameCPBJD.sameBJCPS>= " + o.ProductFieldFormat);
                SQLlable.AppendLine(" \t    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                SQLlable.AppendLine(" \t        else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end)," + o.ProductFieldRatio + "))  ");
            }
            if (bKHCP)
            {
                //先判断分段参照明细数
                SQLlable.AppendLine(string.Format(" \tor (MX.SL>MXCount.MXCounts*(1- {0}) AND  MX.SL<MXCount.MXCounts*(1+{0})   ", pMXTMCBL));
                SQLlable.AppendLine(" \t    and ((GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                SQLlable.AppendLine(string.Format(" \t        else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),{0}) AND MXCount.MXCounts <= {1})  ", o.CurrentDiscountRatio, o.DetailDiscounts));
                SQLlable.AppendLine(" \t       OR (GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)  ");
                SQLlable.AppendLine(string.Format(" \t        else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),{0}) AND MXCount.MXCounts > {1})))  ", o.TierDiscountRatio, o.DetailDiscounts));
            }
            if (bCPSL)
            {
                SQLlable.AppendLine(string.Format(" or (sameCPSLBJD.sameBJCPSLS>={0} ", o.ProductQuantityFormat));
                SQLlable.AppendLine("     and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPSLBJD.sameBJCPSLS/MX.SL,2)  ");
                SQLlable.AppendLine(" \t        else round(100.0*sameCPSLBJD.sameBJCPSLS/MXCount.MXCounts,2) end)," + o.ProductQuantityRatio + "))  ");
            }
            if (bGGSL)
            {
                SQLlable.AppendLine(string.Format(" or (sameGGSLBJD.sameGGSLs>={0} ", ZDFXPZHelper.GetGGSLCFGS()));
                SQLlable.AppendLine("     and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameGGSLBJD.sameGGSLs/MX.SL,2)  ");
                SQLlable.AppendLine(" \t        else round(100.0*sameGGSLBJD.sameGGSLs/MXCount.MXCounts,2) end)," + ZDFXPZHelper.GetGGSLCFBL() + "))  ");
            }
            if (bXHGG)
            {
                SQLlable.AppendLine("  or GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameXHGGBJD.sameXHGGS/MX.SL,2)  ");
                SQLlable.AppendLine(string.Format("   else round(100.0*sameXHGGBJD.sameXHGGS/MXCount.MXCounts,2) end),{0}) ", o.ModelSpecRatio));
            }
            if (bXMCZ)
            {
                SQLlable.AppendLine(string.Format(" \tor (A.CZXTGS >={0})    ", o.ProjectNameSuffixFormat));
            }
            if (bXM)
            {
                SQLlable.AppendLine(" \tor (XLXSBJD_XMMC='" + sXMMC + "' and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) )   ");
            }
            if (bKH2)
            {
                SQLlable.AppendLine(" \tor (XLXSBJD_KH='" + sKH + "')    ");
            }
            if (bCLKH)
                SQLlable.AppendLine(" \tor (XLXSBJD_KH='" + sKH + "' and XLXSBJD_TXY='" + sTXY + "')  ");
            if (bKHLXR)
            {
                SQLlable.AppendLine(" \tor (XLXSBJD_KHLXR='" + sKHLXR + "')    ");
            }
            if (bLXDH)
            {
                SQLlable.AppendLine(" \tor (XLXSBJD_LXDH='" + sLXDH + "')    ");
            }
            if (bBA_KH)
            {
                SQLlable.AppendLine(" or ((K1MC='" + sKH + "' or K2MC='" + sKH + "' or K3MC='" + sKH + "' or K4MC='" + sKH + "') and isNull(XM.XMID,' ')=XLXSBJD_XMID)  \t ");
            }
            if (bBA_XM)
            {
                SQLlable.AppendLine(string.Format(" or (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID='{0}')  \t ", sXMID));
            }
            if (bBA_XMTXY)
            {
                SQLlable.AppendLine(string.Format("or (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID='{0}' and  YXXM_TXY='" + sTXY + "')\t ", sXMID));
            }
            if (bXMKH)
            {
                SQLlable.AppendLine(" \tor (XLXSBJD_KH like '%" + sXMMC + "%' or ('" + sXMMC + "' like '%' || rtrim(isnull(XLXSBJD_KH,' ')) || '%' and isnull(XLXSBJD_KH,' ') <>  ' '))   ");
            }
            if (bKHXM)
            {
                SQLlable.AppendLine("   or (XLXSBJD_KH='" + sKH + "' and XLXSBJD_XMMC='" + sXMMC + "'  )");
            }
            SQLlable.AppendLine(" \t) ");
            // Ordering by date, then id, decides the order in which GetDuplicateCheckTypes meets
            // the tags, and so the order of the descriptions.
            SQLlable.AppendLine("order by XLXSBJD_BJRQ,XLXSBJD_BJDID ");
            #endregion
            return SQLlable.ToString();
        }

        // 判断报价单的明细中，相同的产品，其价格是否相同，sBJDID:报价单ID, WarningMsg:错误信息
        public static void JudgeDifBJCP(string sBJDID, string sBJU003, ref string WarningMsg, string sXTCPBJYZ)
        {
            // Groups the detail rows by product key and reports every key whose rows carry more
            // than one price. dicCP maps a key to its comma list of display sequence numbers,
            // dicBJ maps each sequence number to its price, and dicDrop regroups one key's rows by
            // price.
            List<string> dicCPFDBJ = new List<string>();
            Dictionary<string, string> dicDrop = new Dictionary<string, string>();
            Dictionary<string, string> dicCP = new Dictionary<string, string>();
            Dictionary<string, string> dicBJ = new Dictionary<string, string>();
            string sCP = "";
            string sTempCP = "";
            string sSX = "";
            TDatabase dberp;
            dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL;
            SQL = new SqlBuilder(dberp);
            // 取出报价单的明细中，相同的产品，其价格是否相同
            SQL.Clear();
            SQL.Add("select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_JLDW, ");
            SQL.Add(" XLXSBJDMX_CPBJ,XLXSBJDMX_XSSX ");
            // With sXTCPBJYZ "5" or "6", XLXSBJDMX_XLYSID is also selected and appended to the
            // key, so rows that differ there are never compared.
            if (sXTCPBJYZ.Equals("5") || sXTCPBJYZ.Equals("6")) //增加集电环的判断
            {
                SQL.Add(",XLXSBJDMX_XLYSID");
            }
            SQL.Add(" from XLXSBJDMX ");
            SQL.Add("where XLXSBJDMX_BJDID = :pXLXSBJDMX_BJDID ");
            SQL.Add("  order by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID ");
            SQL.ParamByName("pXLXSBJDMX_BJDID").Value = sBJDID;
            DataSet dsM = dberp.OpenDataSet(SQL);
            // Rows arrive ordered by the key columns, but grouping goes through dicCP, so the
            // result does not depend on that order.
            for (int i = 0; i < dsM.Tables[0].Rows.Count; i++)
            {
                sSX = dsM.Tables[0].Rows[i]["XLXSBJDMX_XSSX"].ToString().Trim();

                // The key is the upper-cased model, spec, XLBZID, XLXSBJDMX_DYDJID and the unit
                // after XLBJDUtils.NormalizeUnit with sBJU003, joined by "|". Only the model part
                // is upper-cased, so the other parts must also match in case.
                sCP = dsM.Tables[0].Rows[i]["XLXSBJDMX_XLXHID"].ToString().Trim().ToUpper() + "|" +
                    dsM.Tables[0].Rows[i]["XLXSBJDMX_XLGGID"].ToString().Trim() + "|" +
           dsM.Tables[0].Rows[i]["XLXSBJDMX_XLBZID"].ToString().Trim() + "|" +
                    dsM.Tables[0].Rows[i]["XLXSBJDMX_DYDJID"].ToString().Trim() + "|" +
           XLBJDUtils.NormalizeUnit(dsM.Tables[0].Rows[i]["XLXSBJDMX_JLDW"].ToString().Trim(), sBJU003);

                if (sXTCPBJYZ.Equals("5") || sXTCPBJYZ.Equals("6")) //增加集电环的判断
                {
                    sCP = sCP + "|" + dsM.Tables[0].Rows[i]["XLXSBJDMX_XLYSID"].ToString().Trim();
                }

                // Prices are compared as trimmed text, not as numbers.
                sTempCP = dsM.Tables[0].Rows[i]["XLXSBJDMX_CPBJ"].ToString().Trim();
                if (!dicCP.ContainsKey(sCP))
                {
                    dicCP.Add(sCP, sSX);
                }
                else
                {
                    string sValue = dicCP[sCP];
                    dicCP[sCP] = sValue + "," + sSX;
                }
                // XLXSBJDMX_XSSX must be unique within the quote, because a repeated sequence
                // number makes Dictionary.Add throw.
                dicBJ.Add(sSX, sTempCP);
            }
            foreach (string dicCPKey in dicCP.Keys)
            {
                string sValue = dicCP[dicCPKey];
                // Only keys found on two or more rows can conflict.
                if (sValue.Contains(","))
                {
                    // Cleared for each key, so each key's price groups start empty.
                    dicDrop.Clear();
                    foreach (string svalue in sValue.Split(','))
                    {
                        string sTempBJ = dicBJ[svalue];
                        string sTempBJCP = dicCPKey + "|" + sTempBJ;
                        if (!dicDrop.ContainsKey(sTempBJCP))
                        {
                            dicDrop.Add(sTempBJCP, svalue);
                        }
                        else
                        {
                            string sTempValue = dicDrop[sTempBJCP];
                            dicDrop[sTempBJCP] = sTempValue + "," + svalue;
                        }
                    }
                    //前提不一样的情况下才能判断
                    if (dicDrop.Count > 1)
                    {
                        // Example: under one key, rows 1 and 3 priced 10 and row 5 priced 12 give
                        // dicDrop entries "key|10" -> "1,3" and "key|12" -> "5", which produce the
                        // text "[1,3] [5] ".
                        string sTempMsg = "";
                        foreach (string dicDropKey in dicDrop.Keys)
                        {
                            string sTempKey = dicDropKey;
                            sTempMsg = sTempMsg + "[" + dicDrop[sTempKey] + "] ";
                        }
                        dicCPFDBJ.Add(sTempMsg);
                    }
                }
            }
            // Each conflicting key becomes one bracketed entry, and entries are joined with
            // "\n\r". WarningMsg is assigned only when at least one conflict exists; otherwise the
            // caller's earlier value is kept.
            string sMSG = "";
            if (dicCPFDBJ.Count > 0)
            {
                for (int i = 0; i < dicCPFDBJ.Count; i++)
                {
                    if (!sMSG.Equals(""))
                        sMSG = sMSG + "\n\r";
                    sMSG = sMSG + "【 " + dicCPFDBJ[i].ToString().Trim() + " 】";
                }
                WarningMsg = sMSG;
            }
        }
        //报价总金额与明细汇总不一致
        public static void JudgeDifBJZJE(string sBJDID, ref string WarningMsg)
        {
            // Compares the stored header total with the detail sum in the database. When they
            // differ, WarningMsg gets a message with the difference; nothing is set when the quote
            // row is missing.
            TDatabase dberp;
            dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL;
            SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add(" select XLXSBJD_ZJE, ");
            // isnull turns a quote without details into a detail sum of 0, so its whole total
            // shows up as the difference.
            SQL.Add(" isnull((select sum(XLXSBJDMX_BJJE) from XLXSBJDMX where XLXSBJDMX_BJDID = XLXSBJD_BJDID),0) as MXZJE ");
            SQL.Add(" from XLXSBJD where XLXSBJD_BJDID =:pBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsM = dberp.OpenDataSet(SQL);
            // Both numbers are read as text and converted with CMISproConvert.StrToFloat.
            if (dsM.Tables[0].Rows.Count > 0)
            {
                double fZJE = CMISproConvert.StrToFloat(dsM.Tables[0].Rows[0]["XLXSBJD_ZJE"].ToString().Trim());
                double fMXZJE = CMISproConvert.StrToFloat(dsM.Tables[0].Rows[0]["MXZJE"].ToString().Trim());

                // The difference is rounded to two places with NumberUtils.RoundX before the
                // comparison, so only differences that survive that rounding block submission.
                // Example: a total of 1000 and a detail sum of 998.5 give 1.5 in the message.
                double fInt = NumberUtils.RoundX(fZJE - fMXZJE, 2);

                if(fInt!=0)
                {
                    WarningMsg = "当前记录报价总金额和明细总金额不一致，差值为："+ fInt.ToString().Trim() + "！";
                
                }
            }
        }
        #endregion
        #region 报价申请子单方法
        /// <summary>
        ///  报价申请单工作流调度方法
        /// </summary>
        /// <param name="sBJSQDH"></param>
        /// <param name="sNextWPID"></param>
        /// <param name="tSession"></param>
        public static void DispatchXLBJSQ(string sBJSQDH, string sNextWPID, CMISproSession tSession)
        {
            //查询
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            // Moves the request's workflow to sNextWPID and writes the new state into the XLBJSQ
            // row. Nothing happens when no row has this number.
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" select XLBJSQ_WFID,XLBJSQ_WFINST from XLBJSQ where XLBJSQ_SQDH = :pSQDH ");
            SQL.ParamByName("pSQDH").Value = sBJSQDH;
            DataSet dsS = dberp.OpenDataSet(SQL);
            // Only the first XLBJSQ row returned for the number is used.
            if (dsS.Tables[0].Rows.Count > 0)
            {
                TWorkflow o = new TWorkflow(tSession, new System.Web.Caching.Cache());
                //工作流号 
                String nWFID = dsS.Tables[0].Rows[0]["XLBJSQ_WFID"].ToString().Trim();
                //下一工作流节点 ZZZZ结束
                String nNextWPID = sNextWPID;
                //工作流实例号
                double nWFINST = CMISproConvert.StrToFloat(dsS.Tables[0].Rows[0]["XLBJSQ_WFINST"].ToString().Trim());
                //阶段输出项
                string nOutcome = "";
                //当前调度人员为当前登录人
                string nDispatcher = tSession.UserId;
                // The start and end times passed to the dispatch are the server time now and one
                // day later, as text.
                string ndStimeStr = AppRuntime.ServerNow.ToString();
                string ndEtimeStr = AppRuntime.ServerNow.AddDays(1).ToString();

                //上一角色待处理人
                string nAwaiter2 = TWorkflow.Utils.WfGetAWAITER(nWFID, nWFINST);
                //上一角色已处理人
                string nHandler = TWorkflow.Utils.WfGetHandler(nWFID, nWFINST).Trim();
                // Same rule as in DispatchtoZZZZ: WFInfo opens for the configured dispatcher, or
                // for the current user when none is set, and nAwaiter1 is appended to the
                // comma-wrapped handler list if it is not there yet.
                string nAwaiter1 = o.WFGetDispatcher(nWFID);
                if (nAwaiter1 != "") o.WFInfo(nWFID, nWFINST, nAwaiter1);
                else o.WFInfo(nWFID, nWFINST, nDispatcher);
                // 把所有已处理人优先放到Handler中
                if (nHandler.Equals("")) { nHandler = "," + nAwaiter1 + ","; }
                else { if (!nHandler.Contains("," + nAwaiter1 + ",")) { nHandler = nHandler + nAwaiter1 + ","; } }
                o.CurUserID = nDispatcher;
                // Targets other than ZZZZ use action "0" and keep the previous awaiter list. For
                // ZZZZ the action becomes "9" and the awaiter list is emptied, and that empty list
                // is also what gets written back.
                string nWFAction = "0";

                if (nNextWPID == "ZZZZ")
                {
                    nAwaiter2 = "";
                    nWFAction = "9";
                }
                // The closing text argument labels this as an automatic dispatch after the quote
                // submission ended.
                o.WFDispatch(nWFID, nWFINST, nDispatcher, nWFAction, nOutcome, nNextWPID, "", nAwaiter2, nHandler, ndStimeStr,
                        ndEtimeStr,"报价单提交结束，自动调度");

                //工作流变量回填到报价申请单中
                SQL = new SqlBuilder(dberp);
                // The write-back uses a fresh builder and takes the workflow id, instance and node
                // from o after the dispatch.
                SQL.Clear();
                SQL.Add("update XLBJSQ set XLBJSQ_WFID=:pWFID, XLBJSQ_WFINST=:pWFINST, XLBJSQ_WPID=:pWPID, ");
                SQL.Add("       XLBJSQ_ACTNAME=:pACTNAME, XLBJSQ_WFAWAITER=:pWFAWAITER, XLBJSQ_WFHANDLER=:pWFHANDLER ");
                SQL.Add(" where XLBJSQ_SQDH=:pXLBJSQ_SQDH ");
                SQL.ParamByName("pWFID").Value = o.WFID;
                SQL.ParamByName("pWFINST").Value = o.WFInst;
                SQL.ParamByName("pWPID").Value = o.WPID;
                SQL.ParamByName("pACTNAME").Value = o.GetWFActionName(TWFAction.AUTO);
                SQL.ParamByName("pWFAWAITER").Value = nAwaiter2;
                SQL.ParamByName("pWFHANDLER").Value = nHandler;
                SQL.ParamByName("pXLBJSQ_SQDH").Value = sBJSQDH;
                dberp.ExecSQL(SQL);
            }

        }

        #endregion

        /// <summary>
        /// Links the XLXSBJDMX details to this quote. Storage names the backing field by string, so
        /// renaming _XLBJDMX_BDOBill means changing it here as well.
        /// </summary>
        [AssociationAttribute(Name = "XLXSBJDMX", DeleteOnNull = false, Storage = "_XLBJDMX_BDOBill",
             OtherKey = "XLXSBJD_BJDID", ThisKey = "XLXSBJDMX_XH")]
        public QuotationDetailBill DetailItems
        {
            get { return this._XLBJDMX_BDOBill; }
            set { this._XLBJDMX_BDOBill = value; }
        }
    }
}
