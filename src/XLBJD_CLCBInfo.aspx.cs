/*
 * Shows and exports the XLXSBJDMX detail rows of the document named by the BJDID page parameter.
 * Each row carries base price (JGBJJ), factor values, list price (JGBBJ), reason codes, and
 * per-material quantity, price and cost taken from 80 numbered XLXSBJDCLCB slots. GetSQLDataSet
 * builds one SQL select, one DataTable and the matching grid columns together, then drops material
 * columns that no row uses; the query, paging, refresh and report hooks all rebind through it.
 * btnSJDC_Click repeats that build for an .xlsx export with price formulas, and btnHQDC_Click
 * exports merged material usage. Static helpers turn column indexes and factor setups into Excel
 * references or price formulas.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using System.Collections.Generic;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Reports;
using BraraRia.N_PUBLIC;
using BraraRia.N_MISPRO.MISPROAS;
using System.IO;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Read-only grid page on SingleGridBase. The overrides below replace the standard query and
    /// paging so that GetSQLDataSet fills the grid, and they extend row binding and report setup.
    /// </summary>
    public class XLBJD_CLCBInfo : BraraRia.N_MODEL.Page.SingleGridBase
    {
        #region 控件

        protected Table CustomButton;
        protected gtToolButton btnHSJJ;
        protected gtToolButton btnSJDC;
        protected gtToolButton btnHQDC;
        /// <summary>
        /// Its click handler reruns the paging path to rebuild the grid while keeping the selected
        /// row. btnHSJJ_Click passes its client ID to the dialog when TZCLHQ is Y.
        /// </summary>
        protected gtButton btnRefresh;
        /// <summary>
        /// Every GetSQLDataSet call rebuilds this grid's columns past the first seven through
        /// AddColumn. The DataKeys of its selected row feed btnHSJJ_Click.
        /// </summary>
        protected gtGridView grdXLBJDMX;
        protected HiddenField txtPLSZYZList;
        protected HiddenField txtTZZ;
        protected HiddenField txtPLSZAll;

        #endregion

        #region 对象

        //定义MasterView
        new public BraraRia.N_MODEL.Page.MasterSingleGrid Master
        {
            // Casts the base master to MasterSingleGrid so Page_Load can switch off its toolbar
            // buttons. If the page runs under any other master type, this cast throws
            // InvalidCastException.
            get { return (BraraRia.N_MODEL.Page.MasterSingleGrid)base.Master; }
        }

        //定义对象
        CableQuoteDetail entity = new CableQuoteDetail();
        /// <summary>
        /// The query flags XSFBJYY, ZSBJZC, XSCLCB, ZSJJZC and GYBZ are read from this entity as
        /// strings. XSCLCB is compared case-sensitively with "True"; the others are trimmed and
        /// upper-cased before being compared with "TRUE".
        /// </summary>
        CableQuoteFieldSet queryentity = new CableQuoteFieldSet();

        /// <summary>
        /// Maps factor ID to factor name for model JZJ. InitDic fills it, and both the grid and the
        /// export use it to expand JSYCBZ reason codes.
        /// </summary>
        Dictionary<string, string> dicJGBTJYZ = new Dictionary<string, string>();

        /// <summary>
        /// Maps normalized material ID to material name for every material column built. Once
        /// filled, later GetSQLDataSet calls reuse it and LoadBJCLInfo returns at once. Instance
        /// fields live only as long as the page object, so each request starts with it empty.
        /// </summary>
        Dictionary<string, string> dicBJCL = new Dictionary<string, string>();
        /// <summary>
        /// Holds "Y" or "N" for each material ID in dicBJCL. It is reset to "N" when the columns
        /// are built and set to "Y" by any row slot with a non-zero quantity; every material still
        /// at "N" then loses its columns.
        /// </summary>
        Dictionary<string, string> dicBJCL_Visible = new Dictionary<string, string>();
        /// <summary>
        /// Subset of materials that appear in some slot as ID|material. These get material-info,
        /// material-price and material-cost columns instead of plain price and cost columns.
        /// </summary>
        Dictionary<string, string> dicBJCL_WL = new Dictionary<string, string>();
        /// <summary>
        /// Maps normalized material ID to "name spec" text, read from XLXSBJCLWL joined to WL. It
        /// labels the material part of a mapped slot in the _WLXX column.
        /// </summary>
        Dictionary<string, string> dicCLWL = new Dictionary<string, string>();

        #endregion

        #region 页面加载

        /// <summary>
        /// Runs on every request, and the base-page settings below are assigned before InitPage is
        /// called. The query-flag defaults and the first query happen only on the initial GET, so
        /// postbacks keep the flags as they stand.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // btnHSJJ_Click also opens this module ID in its dialog.
            UMID = 100860174;               //模块UMID,必须手工填写
            UMName = "线缆销售报价单表价";    //模块Name,选填
            CurMaster = Master;             //Master页,必须,使用Master页的按钮
            ModuleGV = grdXLBJDMX;           //Grid控件对象，必须
            CurEntity = entity;             //模块Entity对象，必须
            CurQueryEntity = queryentity;   //模块QueryEntity，必须
            PageHeight = 500;               // 定义弹出页面的高度
            PageWidth = 700;                // 定义弹出页面的宽度
            sQueryURLTarget = "XLBJD_CLCBQuery.aspx";

            //主键字段定义,EntityGrid必须
            DataKeyNames = new string[] { "XLXSBJDMX_XLXHID", "XLXSBJDMX_XLGGID", "XLXSBJDMX_XLBZID", "XLXSBJDMX_DYDJID",
                                          "XLXSBJDMX_XH","XLXSBJDMX_JSYCBZ" };
            // The new, copy, view, edit, delete and attachment buttons on the master toolbar are
            // all switched off, so the master toolbar offers no record change.
            Master.EnableNewBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableAttachBtn = false;

            if (!IsPostBack)
            {
                // Factor, cost and reason output are switched on by default. ZSJJZC and GYBZ are
                // not set here, so material columns and process notes depend on whatever the query
                // entity already holds for them.
                CurQueryEntity.FieldByName("XSFBJYY").Value = "True";
                CurQueryEntity.FieldByName("ZSBJZC").Value = "True";
                CurQueryEntity.FieldByName("XSCLCB").Value = "True";
                // ISJGE records whether the JGBID page parameter names a price table that IsJGEJGB
                // accepts. btnHSJJ_Click and GetBJJSGS make the same test.
                if (XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID")))
                {
                    CurQueryEntity.FieldByName("ISJGE").Value = "Y";
                }
                else
                {
                    CurQueryEntity.FieldByName("ISJGE").Value = "N";
                }
            }

            InitPage();

            // Returning false from the client double-click handler cancels the grid's double-click
            // action on a row.
            ModuleGV.OnClientDblClick = "return false;";

            // The first query runs after InitPage, so the settings above are in place when it
            // runs. Later requests rebind only through postback events.
            if (!IsPostBack)
                Master_OnStandardQuery(null, null);
        }

        #endregion

        #region 事件

        /// <summary>
        /// Lets the base class run its query against a select that returns nothing, then binds the
        /// grid to the rows built by GetSQLDataSet.
        /// </summary>
        protected override void Master_OnStandardQuery(object sender, System.EventArgs e)
        {
            InitEntityByCondition();
            //执行查询
            entity.EntityTable.QuerySelSql = "select top 1 XLXSBJDMX_BJDID  from XLXSBJDMX where 1<>1";

            // The entity select set above carries 1<>1, which is never true, so the base query
            // returns no rows. The grid content comes entirely from GetSQLDataSet below.
            base.Master_OnStandardQuery(sender, e);

            // GetSQLDataSet also rebuilds the grid's dynamic columns. The binding calls that
            // follow use both its columns and its rows.
            DataSet ds = GetSQLDataSet();
            entity.GridDataBind(grdXLBJDMX, tSession);
            entity.GridDataBind(grdXLBJDMX, ds.Tables[0], ds.Tables[0].Rows.Count);
            grdXLBJDMX.DataSource = ds;
        }

        /// <summary>
        /// A page change follows the standard-query pattern: clear the selection, let the base
        /// class change the page, then rebind from GetSQLDataSet.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            InitEntityByCondition();
            //执行查询
            entity.EntityTable.QuerySelSql = "select top 1 XLXSBJDMX_BJDID  from XLXSBJDMX where 1<>1";
                
            // The selection is cleared before paging, so a row index from the old page does not
            // point at a different record on the new page.
            grdXLBJDMX.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);

            DataSet ds = GetSQLDataSet();
            entity.GridDataBind(grdXLBJDMX, tSession);
            entity.GridDataBind(grdXLBJDMX, ds.Tables[0], ds.Tables[0].Rows.Count);
            grdXLBJDMX.DataSource = ds;
        }

        /// <summary>
        /// For each data row, expands a non-blank JSYCBZ code into readable text before the base
        /// handler runs.
        /// </summary>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // This runs for every row, but InitDic queries the database only while dicJGBTJYZ is
            // still empty, so a filled dictionary is reused for every later row.
            InitDic();
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The reason column is in the grid only when XSFBJYY is on; the index check skips
                // the expansion otherwise.
                int iColumn = grdXLBJDMX.Columns.IndexOf(grdXLBJDMX.FindColumnByFieldName("XLXSBJDMX_JSYCBZ"));
                if (iColumn >= 0)
                {
                    // A blank cell renders as "&nbsp;". Only real codes are expanded into readable
                    // reasons through the JZJ factor names.
                    if (e.Row.Cells[iColumn].Text.Trim() != "" && e.Row.Cells[iColumn].Text.Trim() != "&nbsp;")
                    { 
                        e.Row.Cells[iColumn].Text = XLBJD_FBJXQList.GetJSYCXQ(e.Row.Cells[iColumn].Text.Trim(), dicJGBTJYZ);
                    }
                 }
            }
            // Base processing runs after the cell text is replaced, so it sees the expanded
            // reason.
            base.moduleGV_RowDataBound(sender, e);
        }

        #endregion

        #region 取临界

        /// <summary>
        /// Registers a freshly built data set under the name CX_XLXSBJDMX_CLCB before base report
        /// processing.
        /// </summary>
        protected override void ReportRecordSetAdd()
        {
            DataSet ds = GetSQLDataSet();
            AddUserReportDataSet("CX_XLXSBJDMX_CLCB", ds);
            base.ReportRecordSetAdd();
        }

        /// <summary>
        /// The GetSQLDataSet call rebuilds the grid columns. Each column's data field and header
        /// are then registered as a field of type "S" under CX_XLXSBJDMX_CLCB.
        /// </summary>
        protected override void ReportDataSetAdd()
        {
            DataSet ds = GetSQLDataSet();
            for (int i = 0; i < grdXLBJDMX.Columns.Count; i++)
            {
                // Every grid column must be a BoundField, or this cast throws
                // InvalidCastException. AddColumn creates only BoundField columns.
                string sDataField = ((BoundField)grdXLBJDMX.Columns[i]).DataField.ToString().Trim();
                string sHeaderText = grdXLBJDMX.Columns[i].HeaderText;
                AddUserReportField("CX_XLXSBJDMX_CLCB", sDataField, sHeaderText, "S");
            }

            base.ReportDataSetAdd();
        }
        /// <summary>
        /// 取表格数据集
        /// </summary>
        /// <returns></returns>
        private DataSet GetSQLDataSet()
        {
            // Grid cost columns are added only when XSCLCB is exactly "True". The DataTable
            // carries the cost columns either way.
            bool IsGetCLCB = false;
            if (CurQueryEntity.FieldByName("XSCLCB").Value == "True")
            {
                IsGetCLCB = true;
            }

            // Keeps the first seven grid columns and removes every later one. Repeated calls
            // therefore rebuild the dynamic columns instead of appending a second copy of them.
            while (grdXLBJDMX.Columns.Count > 7)
            {
                grdXLBJDMX.Columns.RemoveAt(grdXLBJDMX.Columns.Count - 1);
            }

            DataTable dataTable = new DataTable();

            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            //报价单材料ID(转换后ID)  对应 报价单转标准件(替换)材料ID
            Dictionary<string, string> dicTHCL = new Dictionary<string, string>(); 
            // Material substitution map from XLXSBJCLWL_WLID to XLXSBJCLWL_JGYWLID, skipping rows
            // whose JGYWLID is '-'. When a WLID repeats, the first row read wins. In the row loop,
            // the material part of an ID|material slot is replaced through this map before its
            // name is looked up.
            SqlBuilder SQLTemp = new SqlBuilder(DBERP);
            SQLTemp.Clear();
            SQLTemp.Add(" select XLXSBJCLWL_WLID,XLXSBJCLWL_JGYWLID ");
            SQLTemp.Add(" from XLXSBJCLWL ");
            SQLTemp.Add(" where XLXSBJCLWL_JGYWLID <> '-' ");
            DataSet dsTemp = DBERP.OpenDataSet(SQLTemp);
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow r in dsTemp.Tables[0].Rows)
                {
                    string sWL = r["XLXSBJCLWL_WLID"].ToString().Trim();
                    string sWLTemp = r["XLXSBJCLWL_JGYWLID"].ToString().Trim();
                    if (!dicTHCL.ContainsKey(sWL))
                    {
                        dicTHCL.Add(sWL, sWLTemp);
                    }
                }
            }


            // Every column and alias name below is built from this table-name prefix, so the
            // DataTable columns line up with the select aliases by name.
            string MainTabName = "XLXSBJDMX";
            SqlBuilder SQL = new SqlBuilder(DBERP);
            StringBuilder sb_SQLSelect = new StringBuilder();

            // The select always lists the PWQD columns, JLDW and BJSL. Only the columns added to
            // dataTable below are copied into the result rows.
            sb_SQLSelect.AppendLine(" select " + MainTabName + "_BJDID," + MainTabName + "_XH," + MainTabName + "_XSSX, " + MainTabName + "_XLXHID, " + MainTabName + "_XLGGID,"
                                + MainTabName + "_XLBZID, rtrim(" + MainTabName + "_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as XLBZ,"
                                + MainTabName + "_DYDJID,");
            sb_SQLSelect.AppendLine("  " + MainTabName + "_XLYSID,rtrim(" + MainTabName + "_XLYSID)||'|'||rtrim(XLYSB_XLYSMC)  as  XLYS," + MainTabName + "_BJCP,"
                                    + MainTabName + "_PWQDID," + MainTabName + "_PWQDWLMC," + MainTabName + "_PWQDMS," + MainTabName + "_JLDW," 
                                    + MainTabName + "_BJSL," + MainTabName + "_JGBJJ");

            // Each DataTable column is declared with the type the copy loop writes: IDs and labels
            // as string, order numbers and prices as double.
            dataTable.Columns.Add(MainTabName + "_BJDID", typeof(string));
            dataTable.Columns.Add(MainTabName + "_XH", typeof(double));
            dataTable.Columns.Add(MainTabName + "_XSSX", typeof(double));
            dataTable.Columns.Add(MainTabName + "_XLXHID", typeof(string));
            dataTable.Columns.Add(MainTabName + "_XLGGID", typeof(string));
            dataTable.Columns.Add(MainTabName + "_XLBZID", typeof(string));
            dataTable.Columns.Add("XLBZ", typeof(string));
            dataTable.Columns.Add(MainTabName + "_DYDJID", typeof(string));
            dataTable.Columns.Add(MainTabName + "_XLYSID", typeof(string));
            dataTable.Columns.Add("XLYS", typeof(string));
            dataTable.Columns.Add(MainTabName + "_BJCP", typeof(string));

            // PWQDID, PWQDWLMC and PWQDMS enter the table and the grid only when
            // SalesPositionChannel of the settings for module 100860000 is "Y". The row copy below
            // checks the same setting, so both agree.
            QuoteSettings pz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if (pz.SalesPositionChannel == "Y")
            {
                dataTable.Columns.Add(MainTabName + "_PWQDID", typeof(string));
                dataTable.Columns.Add(MainTabName + "_PWQDWLMC", typeof(string));
                dataTable.Columns.Add(MainTabName + "_PWQDMS", typeof(string));

                AddColumn(MainTabName + "_PWQDID", "配网清单ID", 100);
                AddColumn(MainTabName + "_PWQDWLMC", "物料名称", 100);
                AddColumn(MainTabName + "_PWQDMS", "描述", 100);
            }
            

            dataTable.Columns.Add(MainTabName + "_JGBJJ", typeof(double));
            #region 报价基价
            // HSBZ = "Y" picks the tax-inclusive header and any other value the tax-exclusive one.
            // The decimal places come from option BJU002 of module 100860000, with 5 as the
            // StrToInt fallback.
            if (PageParam.GetRTrimString("HSBZ").Equals("Y"))
                AddColumn(MainTabName + "_JGBJJ", "含税基价", CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 5), 80);
            else
                AddColumn(MainTabName + "_JGBJJ", "无税基价", CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 5), 80);
            #endregion
            #region 折算系列
            // Factor block: the computed SCRGF column plus XLXSBJDJJYZ_YZZ01..YZZ20. XLXSBJDJJYZ
            // is joined by BJDID and XH further down only when this flag is on.
            bool ZSBJZC = CurQueryEntity.FieldByName("ZSBJZC").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (ZSBJZC)
            {
                // SCRGF is derived from YZZ01 through the fixed constants in this expression and
                // rounded to 6 places in SQL.
                sb_SQLSelect.AppendLine(",round(XLXSBJDJJYZ_YZZ01*100*100/81.2655989526499/71.3980341706337,6) as SCRGF ");//生产人工费
                string TZYZSQL = "";
                // PadLeft(2,'0') turns 1..20 into 01..20, so i=7 adds ",XLXSBJDJJYZ_YZZ07 as
                // TZYZ_JZ07". The DataTable loop below uses ToString("D2") and produces the same
                // names.
                for (int i = 1; i <= 20; i++)
                {
                    TZYZSQL += ",XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + " as TZYZ_JZ" + i.ToString().PadLeft(2, '0') + " ";
                }
                sb_SQLSelect.AppendLine(TZYZSQL);

                dataTable.Columns.Add("SCRGF", typeof(double));
                for (int i = 1; i <= 20; i++)
                {
                    string FieldName = "TZYZ_JZ" + i.ToString("D2");
                    dataTable.Columns.Add(FieldName, typeof(double));
                }

                // Factor headers come from XLXSTZYZ rows of model JZJ, ordered by display order
                // and then by ID. When JGBID is non-blank, only factors linked to that price table
                // through XLXSJGBYZ are kept.
                SQL.Clear();
                SQL.Add("select XLXSTZYZ_YZID, XLXSTZYZ_YZMC,XLXSTZYZ_JJFS ");
                SQL.Add("  from XLXSTZYZ");
                SQL.Add(" where XLXSTZYZ_MXBH = 'JZJ' ");
                if (!PageParam.GetRTrimString("JGBID").Equals(""))
                {
                    SQL.Add("  and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID=:pJGBID and XLXSJGBYZ_YZID=XLXSTZYZ_YZID)");
                    SQL.ParamByName("pJGBID").Value = PageParam.GetRTrimString("JGBID");
                }
                SQL.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID ");
                DataSet dsTZYZ = DBERP.OpenDataSet(SQL);
                // SCRGF gets its grid column, with 6 decimals, ahead of the factor columns.
                AddColumn("SCRGF", "生产人工费", 6, 80);
                for (int i = 0; i < dsTZYZ.Tables[0].Rows.Count; i++)
                {
                    string sZSLXStr = dsTZYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                    // The header suffix depends on JJFS: "JJ" gives (元), blank gives none, and any
                    // other value gives (%).
                    string sTemp = sZSLXStr.Equals("JJ") ? "(元)" : (sZSLXStr.Equals("") ? "" : "(%)");
                    string YZMCTemp = dsTZYZ.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim() + sTemp;
                    // The grid field is TZYZ_ plus the factor ID. A factor's column shows data
                    // only when its ID matches one of the aliases TZYZ_JZ01..TZYZ_JZ20; for
                    // example, factor ID JZ05 lands on TZYZ_JZ05.
                    string FieldName = "TZYZ_" + dsTZYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim();
                    int decCount = XLBJDUtils.JGBYZZDecimal;
                    // JJ factors use the decimals from option BJU002 (fallback 2); all other
                    // factors use XLBJDUtils.JGBYZZDecimal.
                    if (sZSLXStr.Equals("JJ")) decCount = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);
                    AddColumn(FieldName, YZMCTemp, decCount, 80);
                }
            }
            #endregion
            // The list-price column is always selected and kept; only its header depends on HSBZ.
            sb_SQLSelect.AppendLine(" ," + MainTabName + "_JGBBJ ");
            dataTable.Columns.Add(MainTabName + "_JGBBJ", typeof(double));
            #region 报价表价
            if (PageParam.GetRTrimString("HSBZ").Equals("Y"))
                AddColumn(MainTabName + "_JGBBJ", "含税表价", CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 5), 80);
            else
                AddColumn(MainTabName + "_JGBBJ", "无税表价", CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 5), 80);
            #endregion

            // JSYCBZ is always selected and added to the DataTable. Its grid column and its copied
            // value both depend on XSFBJYY, so with the flag off the column stays empty.
            sb_SQLSelect.AppendLine(" ," + MainTabName + "_JSYCBZ ");
            dataTable.Columns.Add(MainTabName + "_JSYCBZ", typeof(string));
            #region 负表价原因
            bool XSFBJYY = CurQueryEntity.FieldByName("XSFBJYY").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (XSFBJYY)
            {
                AddColumn(MainTabName + "_JSYCBZ", "负表价原因", 100);
            }
            #endregion
            // Holds "XH,slot" keys of cost slots whose cost is to be shown as zero. It is filled
            // below only when XLJGCZBLM calls for it.
            Dictionary<string, string> dicRCCLID = new Dictionary<string, string>();
            #region 金额成本系列
            // Material block, switched by the ZSJJZC flag: a unit column, a total-weight column,
            // then per-material columns driven by the 80 XLXSBJDCLCB slots.
            bool ZS_JLCB = CurQueryEntity.FieldByName("ZSJJZC").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (ZS_JLCB)
            {
                #region 取人材处理住处
                // BJDLJZSBJRCBLM is read only when some XLJGCZBLM row has BJRCLCB = 'Y' and a
                // non-blank CLQDL. Otherwise no slot cost is zeroed.
                if (CMISproDataBase.ExistsRecord("DBERP", " select 1 from XLJGCZBLM where isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' and isnull(XLJGCZBLM_CLQDL,' ')<>' ' "))
                {
                    SQL.Clear();
                    SQL.Add(" select BJDLJZSBJRCBLM_XH,BJDLJZSBJRCBLM_BJDCLCBLMH from BJDLJZSBJRCBLM where BJDLJZSBJRCBLM_BJDID = :pBJDID ");
                    SQL.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
                    DataSet dsRCLWL = DBERP.OpenDataSet(SQL);
                    if (dsRCLWL.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow r in dsRCLWL.Tables[0].Rows)
                        {
                            // Key example: XH 3 with slot number 07 gives "3,07", the same format
                            // the row loop builds from XH and the padded slot number.
                            string s = r["BJDLJZSBJRCBLM_XH"].ToString().Trim() + "," + r["BJDLJZSBJRCBLM_BJDCLCBLMH"].ToString().Trim();
                            if (!dicRCCLID.ContainsKey(s))
                                dicRCCLID.Add(s, s);
                        }
                    }
                }
                #endregion

                // The unit is a constant from option BJU003, written into the select as a string
                // literal, so every row gets the same value.
                sb_SQLSelect.AppendLine(" ,'" + GetOption(100860000, "BJU003") + "' as JLDW ");
                dataTable.Columns.Add("JLDW", typeof(string));
                AddColumn("JLDW", "计量单位", 80);

                // The 0 selected as CLZL is a placeholder; the row loop writes the sum of the
                // counted slot quantities instead.
                sb_SQLSelect.AppendLine(" ,0 as CLZL ");
                dataTable.Columns.Add("CLZL", typeof(double));
                AddColumn("CLZL", "材料重量", 3, 80);//增加材料重量

                // Cost decimals come from option BJU002, with fallback 2.
                int decCount = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);

                // Material names are read once per page object, and a second call in the same
                // request reuses them.
                if (dicCLWL.Count <= 0)
                {

                    SQL.Clear();
                    SQL.Add(" select WL_WLID,WL_MC,WL_GG ");
                    SQL.Add(" from XLXSBJCLWL ");
                    SQL.Add(" left join WL on XLXSBJCLWL_WLID = WL_WLID ");
                    SQL.Add(" where 1=1 ");
                    SQL.Add(" order by XLXSBJCLWL_WLID ");
                    DataSet dsWL = DBERP.OpenDataSet(SQL);
                    foreach (DataRow r in dsWL.Tables[0].Rows)
                    {
                        // These IDs become column-name prefixes and SQL aliases. So '-' becomes
                        // '_', and both full-width and ASCII parentheses are dropped: "A-1（B）"
                        // becomes "A_1B". The row loop applies the same chain to slot values so
                        // the keys match.
                        string sCLID = r["WL_WLID"].ToString().Trim()
                            .Replace("-", "_")
                            .Replace("（", "(")
                            .Replace("）", ")")
                            .Replace(")", "")
                            .Replace("(", "");
                        // The label text is the name and the specification joined by a space.
                        string sContent = r["WL_MC"].ToString().Trim() + " " + r["WL_GG"].ToString().Trim();
                        if (!dicCLWL.ContainsKey(sCLID))
                        {
                            dicCLWL.Add(sCLID, sContent);
                        }
                    }
                }

                // Mapped materials are the XLXSBJCL IDs that begin some slot of this document as
                // ID|..., found by 80 LIKE tests joined with OR, one per slot column.
                if (dicBJCL_WL.Count <= 0)
                {
                    #region 获取需要报价物料栏
                    SQL.Clear();
                    SQL.Add(" select distinct XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC ");
                    SQL.Add("  from XLXSBJCL ");
                    SQL.Add("  where 1=1 ");
                    SQL.Add(" and exists ( select top 1 XLXSBJDCLCB_XH from XLXSBJDCLCB where XLXSBJDCLCB_BJDID =:pBJDID ");
                    SQL.Add(" and (");
                    for (int i = 1; i <= 80; i++)
                    {
                        if (i != 1) SQL.Add(" or ");
                        // Slot i is tested as XLXSBJDCLCB_CLIDnn like rtrim(ID)||'|%'; for i=7 the
                        // column is XLXSBJDCLCB_CLID07.
                        SQL.Add(string.Format(" XLXSBJDCLCB_CLID{0} like rtrim(XLXSBJCL_BJCLID)||'|%'", (i).ToString().PadLeft(2, '0')));
                    }
                    SQL.Add("    ) ");
                    SQL.Add(" ) ");
                    SQL.Add(" order by XLXSBJCL_BJCLID ");
                    SQL.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
                    DataSet dsBJCLWL = DBERP.OpenDataSet(SQL);
                    foreach (DataRow r in dsBJCLWL.Tables[0].Rows)
                    {
                        string sCLID = r["XLXSBJCL_BJCLID"].ToString().Trim()
                            .Replace("-", "_")
                            .Replace("（", "(")
                            .Replace("）", ")")
                            .Replace(")", "")
                            .Replace("(", "");
                        string sContent = r["XLXSBJCL_BJCLMC"].ToString().Trim();
                        if (!dicBJCL_WL.ContainsKey(sCLID))
                        {
                            dicBJCL_WL.Add(sCLID, sContent);
                        }
                    }
                    #endregion
                }

                //构造列
                dicBJCL_Visible.Clear();
                // If an earlier call in this request already filled dicBJCL, its materials are
                // reused and only the columns are rebuilt. Otherwise the materials this document
                // uses are read first.
                if (dicBJCL.Count > 0)
                {
                    foreach (string k in dicBJCL.Keys)
                    {
                        string sCLID = k;
                        string sCLMC = dicBJCL[sCLID];
                        dicBJCL_Visible.Add(sCLID, "N");
                        // Each material gets a quantity column, followed by info, price and cost
                        // columns for mapped materials or price and cost columns for plain ones.
                        // The select carries matching placeholder aliases, while the row loop
                        // computes the values. Grid cost columns appear only when IsGetCLCB is
                        // true.
                        sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_SL ");
                        dataTable.Columns.Add(sCLID + "_SL", typeof(string));
                        AddColumn(sCLID + "_SL", sCLMC, 6, 60);
                        if (dicBJCL_WL.ContainsKey(sCLID))
                        {
                            sb_SQLSelect.AppendLine(" ,' ' as " + sCLID + "_WLXX ");
                            sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_WLJG ");
                            sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_WLCB ");

                            dataTable.Columns.Add(sCLID + "_WLXX", typeof(string));
                            dataTable.Columns.Add(sCLID + "_WLJG", typeof(double));
                            dataTable.Columns.Add(sCLID + "_WLCB", typeof(double));

                            AddColumn(sCLID + "_WLXX", "材料物料", 80);
                            AddColumn(sCLID + "_WLJG", "物料价格(元/Kg)", XLBJDUtils.BJCLPriceDecimal, 60);
                            if (IsGetCLCB)
                                AddColumn(sCLID + "_WLCB", "物料成本", decCount, 60);
                        }
                        else
                        {
                            sb_SQLSelect.AppendLine(" ,' ' as " + sCLID + "_CLJG ");
                            sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_CLCB ");
                            dataTable.Columns.Add(sCLID + "_CLJG", typeof(double));
                            dataTable.Columns.Add(sCLID + "_CLCB", typeof(double));
                            AddColumn(sCLID + "_CLJG", "材料价格(元/Kg)", XLBJDUtils.BJCLPriceDecimal, 60);
                            if (IsGetCLCB)
                                AddColumn(sCLID + "_CLCB", "材料成本", decCount, 60);
                        }
                    }
                }
                else
                {
                    #region 获取需要报价材料栏
                    // Unlike the mapped-material query, this LIKE has no '|' after the ID. Any
                    // slot value that begins with the ID counts, mapped or not.
                    SQL.Clear();
                    SQL.Add(" select distinct XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC ");
                    SQL.Add("  from XLXSBJCL ");
                    SQL.Add("  where 1=1 ");
                    SQL.Add(" and exists ( select top 1 XLXSBJDCLCB_XH from XLXSBJDCLCB where XLXSBJDCLCB_BJDID =:pBJDID ");
                    SQL.Add(" and (");
                    for (int i = 1; i <= 80; i++)
                    {
                        if (i != 1) SQL.Add(" or ");
                        SQL.Add(string.Format(" XLXSBJDCLCB_CLID{0} like rtrim(XLXSBJCL_BJCLID)||'%'", (i).ToString().PadLeft(2, '0')));
                    }
                    SQL.Add("     ) ");
                    SQL.Add(" ) ");
                    SQL.Add(" order by XLXSBJCL_BJCLID ");
                    SQL.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
                    DataSet dsBJCLWL = DBERP.OpenDataSet(SQL);
                    foreach (DataRow r in dsBJCLWL.Tables[0].Rows)
                    {
                        string sCLID = r["XLXSBJCL_BJCLID"].ToString().Trim()
                            .Replace("-", "_")
                            .Replace("（", "(")
                            .Replace("）", ")")
                            .Replace(")", "")
                            .Replace("(", "");
                        string sContent = r["XLXSBJCL_BJCLMC"].ToString().Trim();
                        // Only the first occurrence of a normalized ID creates columns. Two raw
                        // IDs that normalize to the same text share one set of columns.
                        if (!dicBJCL.ContainsKey(sCLID))
                        {
                            dicBJCL.Add(sCLID, sContent);
                            dicBJCL_Visible.Add(sCLID, "N");
                            sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_SL ");
                            dataTable.Columns.Add(sCLID + "_SL", typeof(string));
                            AddColumn(sCLID + "_SL", sContent, 6, 60);

                            if (dicBJCL_WL.ContainsKey(sCLID))
                            {
                                sb_SQLSelect.AppendLine(" ,' ' as " + sCLID + "_WLXX ");
                                sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_WLJG ");
                                sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_WLCB ");

                                dataTable.Columns.Add(sCLID + "_WLXX", typeof(string));
                                dataTable.Columns.Add(sCLID + "_WLJG", typeof(double));
                                dataTable.Columns.Add(sCLID + "_WLCB", typeof(double));

                                AddColumn(sCLID + "_WLXX", "材料物料", 80);
                                AddColumn(sCLID + "_WLJG", "物料价格(元/Kg)", XLBJDUtils.BJCLPriceDecimal, 60);

                                if (IsGetCLCB)
                                    AddColumn(sCLID + "_WLCB", "物料成本", decCount, 60);
                            }
                            else
                            {
                                sb_SQLSelect.AppendLine(" ,' ' as " + sCLID + "_CLJG ");
                                sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_CLCB ");
                                dataTable.Columns.Add(sCLID + "_CLJG", typeof(double));
                                dataTable.Columns.Add(sCLID + "_CLCB", typeof(double));
                                AddColumn(sCLID + "_CLJG", "材料价格(元/Kg)", XLBJDUtils.BJCLPriceDecimal, 60);

                                if (IsGetCLCB)
                                    AddColumn(sCLID + "_CLCB", "材料成本", decCount, 60);
                            }
                        }
                    }

                    #endregion
                }

                // All 80 slots are selected as quantity, ID and price triples, for example
                // XLXSBJDCLCB_CLSL01, XLXSBJDCLCB_CLID01 and XLXSBJDCLCB_CLDJ01.
                for (int i = 1; i <= 80; i++)
                {
                    sb_SQLSelect.AppendLine(string.Format(" ,XLXSBJDCLCB_CLSL{0},XLXSBJDCLCB_CLID{0},XLXSBJDCLCB_CLDJ{0} ", (i).ToString().PadLeft(2, '0').Trim()));
                }
            }
            #endregion

            // Process notes come from XLXSBJYLZDMX, and only when the GYBZ flag is on.
            bool GYBZ = CurQueryEntity.FieldByName("GYBZ").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (GYBZ)
            {
                AddColumn("XLXSBJYLZDMX_GYBZ", "工艺备注", 100);

                sb_SQLSelect.AppendLine(" ,XLXSBJYLZDMX_GYBZ ");
                dataTable.Columns.Add("XLXSBJYLZDMX_GYBZ", typeof(string));
            }

            //最后补上操作动作列
            sb_SQLSelect.AppendLine(" ,'...' as LMCXSLF ");
            // The action column is always in the DataTable. The grid gets a column for it only
            // when the 450-column cap below is applied.
            dataTable.Columns.Add("LMCXSLF", typeof(string));

            sb_SQLSelect.AppendLine(" from " + MainTabName);
            // All joins are left joins, so a detail row is kept even when it has no standard,
            // colour, factor, cost or note record. Missing values then arrive as DBNull and are
            // copied as blank text or passed through StrToFloat.
            sb_SQLSelect.AppendLine(" left join XLBZ on XLBZ_XLBZID = " + MainTabName + "_XLBZID  ");
            sb_SQLSelect.AppendLine(" left join XLYSB on XLYSB_XLYSID = " + MainTabName + "_XLYSID  ");
            if (ZSBJZC)
            {
                sb_SQLSelect.AppendLine(" left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID=" + MainTabName + "_BJDID and XLXSBJDJJYZ_XH=" + MainTabName + "_XH  ");
            }
            if (ZS_JLCB)
            {
                sb_SQLSelect.AppendLine(" left join XLXSBJDCLCB on XLXSBJDCLCB_BJDID=" + MainTabName + "_BJDID and XLXSBJDCLCB_XH=" + MainTabName + "_XH  ");
            }
            if (GYBZ)
            {
                // The subquery limits notes to this document using the same :pBJDID parameter as
                // the outer where, and joins to the detail row on its XH.
                sb_SQLSelect.AppendLine(" left join ( select XLXSBJYLZD_BJDID,XLXSBJYLZD_SQDH,XLXSBJYLZDMX_BJDXH,XLXSBJYLZDMX_GYBZ ");
                sb_SQLSelect.AppendLine(" from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH where XLXSBJYLZD_BJDID = :pBJDID ) YLZDMX on XLXSBJYLZD_BJDID = "
                    + MainTabName + "_BJDID and XLXSBJYLZDMX_BJDXH = " + MainTabName + "_XH    ");
            }
            // The single parameter pBJDID serves every placeholder of that name in the statement.
            sb_SQLSelect.AppendLine(" where 1=1  and " + MainTabName + "_BJDID = :pBJDID ");
            // Rows arrive ordered by display order XSSX, then by XH.
            sb_SQLSelect.AppendLine(" order by " + MainTabName + "_XSSX," + MainTabName + "_XH ");
            SQL.Clear();
            SQL.Add(sb_SQLSelect.ToString().Trim());
            SQL.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
            DataSet ds = DBERP.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow[MainTabName + "_BJDID"] = row[MainTabName + "_BJDID"].ToString().Trim();
                    // The raw XH text is kept to build the "XH,slot" keys that are matched against
                    // dicRCCLID.
                    string XH = row[MainTabName + "_XH"].ToString().Trim();
                    newRow[MainTabName + "_XH"] = CMISproConvert.StrToFloat(row[MainTabName + "_XH"].ToString().Trim());
                    newRow[MainTabName + "_XSSX"] = CMISproConvert.StrToFloat(row[MainTabName + "_XSSX"].ToString().Trim());
                    newRow[MainTabName + "_XLXHID"] = row[MainTabName + "_XLXHID"].ToString().Trim();
                    newRow[MainTabName + "_XLGGID"] = row[MainTabName + "_XLGGID"].ToString().Trim();
                    newRow[MainTabName + "_XLBZID"] = row[MainTabName + "_XLBZID"].ToString().Trim();
                    newRow["XLBZ"] = row["XLBZ"].ToString().Trim();
                    newRow[MainTabName + "_DYDJID"] = row[MainTabName + "_DYDJID"].ToString().Trim();
                    newRow[MainTabName + "_XLYSID"] = row[MainTabName + "_XLYSID"].ToString().Trim();
                    newRow["XLYS"] = row["XLYS"].ToString().Trim();
                    newRow[MainTabName + "_BJCP"] = row[MainTabName + "_BJCP"].ToString().Trim();
                    // This must match the earlier check, because the channel columns exist in the
                    // table only under the same setting.
                    if (pz.SalesPositionChannel == "Y")
                    {
                        newRow[MainTabName + "_PWQDID"] = row[MainTabName + "_PWQDID"].ToString().Trim();
                        newRow[MainTabName + "_PWQDWLMC"] = row[MainTabName + "_PWQDWLMC"].ToString().Trim();
                        newRow[MainTabName + "_PWQDMS"] = row[MainTabName + "_PWQDMS"].ToString().Trim();
                    }
                    newRow[MainTabName + "_JGBJJ"] = CMISproConvert.StrToFloat(row[MainTabName + "_JGBJJ"].ToString().Trim());
                    newRow["LMCXSLF"] = row["LMCXSLF"].ToString().Trim();
                    #region 数据处理
                    // Factor values are copied into TZYZ_JZ01..TZYZ_JZ20 by position. Whether a
                    // grid column shows them depends on the factor IDs read earlier.
                    if (ZSBJZC)
                    {
                        newRow["SCRGF"] = CMISproConvert.StrToFloat(row["SCRGF"].ToString().Trim());
                        for (int i = 1; i <= 20; i++)
                        {
                            string FieldName = "TZYZ_JZ" + i.ToString("D2");
                            object oValue = row[FieldName];
                            newRow[FieldName] = CMISproConvert.StrToFloat(oValue.ToString().Trim());
                        }
                    }
                    #endregion

                    #region 负表价原因
                    // The raw reason code is stored here; moduleGV_RowDataBound turns it into text
                    // when the grid renders.
                    if (XSFBJYY)
                    {
                        newRow[MainTabName + "_JSYCBZ"] = row[MainTabName + "_JSYCBZ"].ToString().Trim();
                    }
                    #endregion

                    #region 表价模式
                    newRow[MainTabName + "_JGBBJ"] = CMISproConvert.StrToFloat(row[MainTabName + "_JGBBJ"].ToString().Trim());
                    #endregion

                    if (ZS_JLCB)
                    {
                        newRow["JLDW"] = row["JLDW"].ToString().Trim();
                        // Running total of the quantities of counted slots across all 80 slots of
                        // this row.
                        double d_ALL_CLZL = 0;
                        for (int i = 1; i <= 80; i++)
                        {
                            // Example: XH "3" and i=7 give "3,07".
                            string sKEYs = XH + "," + i.ToString().PadLeft(2, '0');
                            string sCLID = row["XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim()
                                .Replace("-", "_")
                                .Replace("（", "(")
                                .Replace("）", ")")
                                .Replace(")", "")
                                .Replace("(", "");
                            // Mapped slot: the part before '|' selects the material column, and
                            // the part after it names the material.
                            if (sCLID.Contains("|"))//补上报价材料功能
                            {
                                // The material is replaced through dicTHCL when a substitute is
                                // listed for it.
                                string sOld_CLID = sCLID.Split('|')[1];
                                if (dicTHCL.ContainsKey(sOld_CLID))
                                    sOld_CLID = dicTHCL[sOld_CLID];

                                sCLID = sCLID.Split('|')[0];
                                // Slots whose material has no column in dicBJCL are ignored and
                                // add nothing to CLZL.
                                if (dicBJCL.ContainsKey(sCLID))
                                {
                                    double CLSL_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLSL" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    double CLDJ_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLDJ" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    // A non-zero quantity marks the material visible. Materials
                                    // never marked are removed after the loop.
                                    if (CLSL_ != 0)
                                        dicBJCL_Visible[sCLID] = "Y";
                                    // Quantities of the same material are summed across slots. The
                                    // cell starts empty and reads as 0, so slots with 2 and 3 give
                                    // 5.
                                    newRow[sCLID + "_SL"] = CMISproConvert.StrToFloat(newRow[sCLID + "_SL"].ToString(), 0) + CLSL_;
                                    // The info cell keeps the first material seen: "ID|name spec"
                                    // when dicCLWL names it, otherwise the bare ID. A later slot
                                    // with a different material appends "...", which marks the
                                    // cell as mixed.
                                    if (dicCLWL.ContainsKey(sOld_CLID))
                                    {
                                        if (newRow[sCLID + "_WLXX"].ToString().Trim().Equals(""))
                                        {
                                            //物料暂时限制非法字符
                                            newRow[sCLID + "_WLXX"] = sOld_CLID + "|" + dicCLWL[sOld_CLID];
                                        }
                                        else
                                        {
                                            if (!newRow[sCLID + "_WLXX"].ToString().Trim().Contains(sOld_CLID + "|" + dicCLWL[sOld_CLID]))
                                            {
                                                newRow[sCLID + "_WLXX"] = newRow[sCLID + "_WLXX"].ToString().Trim() + "...";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (newRow[sCLID + "_WLXX"].ToString().Trim().Equals(""))
                                        {
                                            //物料暂时限制非法字符
                                            newRow[sCLID + "_WLXX"] = sOld_CLID;
                                        }
                                        else
                                        {
                                            if ((!newRow[sCLID + "_WLXX"].ToString().Trim().Contains(sOld_CLID))
                                                || (sOld_CLID.Equals("") && !newRow[sCLID + "_WLXX"].ToString().Trim().Equals("")))
                                            {
                                                newRow[sCLID + "_WLXX"] = newRow[sCLID + "_WLXX"].ToString().Trim() + "...";
                                            }
                                        }
                                    }

                                    // A mixed cell has no single price, so the material price
                                    // becomes 0. Otherwise it takes this slot's price, which is
                                    // the price of the last slot read.
                                    if (newRow[sCLID + "_WLXX"].ToString().EndsWith("..."))
                                        newRow[sCLID + "_WLJG"] = 0;//将单价默认清零
                                    else newRow[sCLID + "_WLJG"] = CLDJ_;

                                    // Material cost sums price times quantity per slot: 2 at 10
                                    // plus 3 at 12 gives 56.
                                    newRow[sCLID + "_WLCB"] = CMISproConvert.StrToFloat(newRow[sCLID + "_WLCB"].ToString(), 0) + (CLDJ_ * CLSL_);

                                    // A listed "XH,slot" key forces the cost to 0 while its
                                    // quantity still counts. A later slot of the same material
                                    // adds its own cost on top of that 0.
                                    if (dicRCCLID.ContainsKey(sKEYs))
                                        newRow[sCLID + "_WLCB"] = 0;

                                    d_ALL_CLZL += CLSL_;
                                }
                            }
                            else
                            {
                                // Plain slot: the whole normalized value is the material ID.
                                if (dicBJCL.ContainsKey(sCLID))
                                {
                                    double CLSL_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLSL" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    double CLDJ_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLDJ" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    if (CLSL_ != 0)
                                        dicBJCL_Visible[sCLID] = "Y";
                                    newRow[sCLID + "_SL"] = CMISproConvert.StrToFloat(newRow[sCLID + "_SL"].ToString(), 0) + CLSL_;
                                    // The price is that of the last slot read, and the cost is
                                    // that price times the summed quantity. So 2 at 10 followed by
                                    // 3 at 12 gives price 12 and cost 60.
                                    newRow[sCLID + "_CLJG"] = CLDJ_;
                                    newRow[sCLID + "_CLCB"] = CLDJ_ * CMISproConvert.StrToFloat(newRow[sCLID + "_SL"].ToString(), 0);
                                    // A listed key zeroes the cost, but a later slot of the same
                                    // material recomputes the cost from the summed quantity.
                                    if (dicRCCLID.ContainsKey(sKEYs))
                                        newRow[sCLID + "_CLCB"] = 0;
                                    d_ALL_CLZL += CLSL_;
                                }
                            }
                        }
                        newRow["CLZL"] = d_ALL_CLZL;
                    }

                    if (GYBZ)
                    {
                        newRow["XLXSBJYLZDMX_GYBZ"] = row["XLXSBJYLZDMX_GYBZ"].ToString().Trim();
                    }

                    dataTable.Rows.Add(newRow);
                }
            }

            // Materials with no non-zero quantity in any row lose their quantity column and their
            // info/price/cost or price/cost columns, in both the grid and the DataTable.
            foreach (string sKey in dicBJCL_Visible.Keys)
            {
                string sCLID = sKey;
                if (dicBJCL_Visible[sCLID].Equals("N"))
                {
                    grdXLBJDMX.Columns.Remove(grdXLBJDMX.FindColumnByFieldName(sCLID + "_SL"));

                    if (dataTable.Columns.Contains(sCLID + "_SL")) dataTable.Columns.Remove(sCLID + "_SL");

                    if (dicBJCL_WL.ContainsKey(sCLID))
                    {
                        grdXLBJDMX.Columns.Remove(grdXLBJDMX.FindColumnByFieldName(sCLID + "_WLXX"));
                        grdXLBJDMX.Columns.Remove(grdXLBJDMX.FindColumnByFieldName(sCLID + "_WLJG"));
                        grdXLBJDMX.Columns.Remove(grdXLBJDMX.FindColumnByFieldName(sCLID + "_WLCB"));
                        if (dataTable.Columns.Contains(sCLID + "_WLXX")) dataTable.Columns.Remove(sCLID + "_WLXX");
                        if (dataTable.Columns.Contains(sCLID + "_WLJG")) dataTable.Columns.Remove(sCLID + "_WLJG");
                        if (dataTable.Columns.Contains(sCLID + "_WLCB")) dataTable.Columns.Remove(sCLID + "_WLCB");
                    }
                    else
                    {
                        grdXLBJDMX.Columns.Remove(grdXLBJDMX.FindColumnByFieldName(sCLID + "_CLJG"));
                        grdXLBJDMX.Columns.Remove(grdXLBJDMX.FindColumnByFieldName(sCLID + "_CLCB"));
                        if (dataTable.Columns.Contains(sCLID + "_CLJG")) dataTable.Columns.Remove(sCLID + "_CLJG");
                        if (dataTable.Columns.Contains(sCLID + "_CLCB")) dataTable.Columns.Remove(sCLID + "_CLCB");
                    }
                }
            }
            //列太多（大于450列）时只保留前449列，再补上操作列
            if (grdXLBJDMX.Columns.Count > 450)
            {
                // Example: with 500 columns, indexes 499 down to 449 are removed, 51 columns in
                // all, leaving 449. The action column added next brings the total to 450.
                for (int i = grdXLBJDMX.Columns.Count - 1; i >= 449; i--)
                {
                    grdXLBJDMX.Columns.Remove(grdXLBJDMX.Columns[i]);
                }
                AddColumn("LMCXSLF", "...", 60, HorizontalAlign.Center);
            }

            // The result holds only the built table, and callers read it as Tables[0].
            DataSet dsDataSet = new System.Data.DataSet();
            dsDataSet.Tables.Add(dataTable);
            return dsDataSet;
        }

        /// <summary>
        /// Loads every JZJ factor ID and name into dicJGBTJYZ, without the JGBID filter used for
        /// headers, so any factor in a reason code can be named.
        /// </summary>
        private void InitDic()
        {
            // Returns at once when names are already loaded. If the factor table is empty, the
            // query runs again on every call.
            if (dicJGBTJYZ.Count > 0) return;
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLTemp = new SqlBuilder(DBERP);
            SQLTemp.Clear();
            SQLTemp.Add(" select XLXSTZYZ_YZID,XLXSTZYZ_YZMC from XLXSTZYZ where XLXSTZYZ_MXBH = 'JZJ' ");
            DataSet dsTemp = DBERP.OpenDataSet(SQLTemp);
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow r in dsTemp.Tables[0].Rows)
                {
                    // Factor IDs must be unique after trimming, because Dictionary.Add throws
                    // ArgumentException on a repeated key.
                    dicJGBTJYZ.Add(r["XLXSTZYZ_YZID"].ToString().Trim(), r["XLXSTZYZ_YZMC"].ToString().Trim());
                }
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the grid through the paging handler, which clears the selection, and then
        /// restores the row index the user had selected.
        /// </summary>
        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            int iSelectRow = grdXLBJDMX.SelectedIndex;
            moduleGV_PageIndexChanging(null, null);
            grdXLBJDMX.SelectedIndex = iSelectRow;
        }

        /// <summary>
        /// Opens the detail dialog for the selected row, passing the row's key values and the page
        /// parameters this page was opened with.
        /// </summary>
        protected void btnHSJJ_Click(object sender, EventArgs e)
        {
            // With no row selected, only the message is shown.
            if (grdXLBJDMX.SelectedIndex < 0)
            {
                ShowMessage("请选择处理记录！");
                return;
            }

            // The key values come from DataKeys, whose names are fixed by DataKeyNames in
            // Page_Load.
            string VXLXHID = grdXLBJDMX.DataKeys[grdXLBJDMX.SelectedIndex]["XLXSBJDMX_XLXHID"].ToString().Trim();
            string VXLGGID = grdXLBJDMX.DataKeys[grdXLBJDMX.SelectedIndex]["XLXSBJDMX_XLGGID"].ToString().Trim();
            string VXLBZID = grdXLBJDMX.DataKeys[grdXLBJDMX.SelectedIndex]["XLXSBJDMX_XLBZID"].ToString().Trim();
            string VDYDJID = grdXLBJDMX.DataKeys[grdXLBJDMX.SelectedIndex]["XLXSBJDMX_DYDJID"].ToString().Trim();
            string VXH = grdXLBJDMX.DataKeys[grdXLBJDMX.SelectedIndex]["XLXSBJDMX_XH"].ToString().Trim();

            TPageParams InputParams = new TPageParams();
            // Price tables that IsJGEJGB accepts open XLBJD_JGECBZSList.aspx; all others open
            // XLBJD_CBZSList.aspx.
            if (XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID"))) InputParams.UrlPath = "XLBJD_JGECBZSList.aspx";
            else  InputParams.UrlPath = "XLBJD_CBZSList.aspx";
            InputParams.CallAction = TPageCallAction.pcaAppend;
            InputParams.AddString("XLXHID", VXLXHID);
            InputParams.AddString("XLGGID", VXLGGID);
            InputParams.AddString("XLBZID", VXLBZID);
            InputParams.AddString("DYDJID", VDYDJID);
            InputParams.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
            InputParams.AddString("XH", VXH);
            InputParams.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));
            InputParams.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
            InputParams.AddString("JGBID", PageParam.GetRTrimString("JGBID"));
            InputParams.AddString("JGBIDS", PageParam.GetRTrimString("JGBIDS"));
            InputParams.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));
            InputParams.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));
            InputParams.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));
            InputParams.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));
            InputParams.AddString("TJ", PageParam.GetRTrimString("TJ"));
            InputParams.AddString("LJ", PageParam.GetRTrimString("LJ"));
            InputParams.AddString("JCLLX", PageParam.GetRTrimString("JCLLX"));
            InputParams.AddString("LJJCLLX", PageParam.GetRTrimString("LJJCLLX"));
            InputParams.AddString("BJLY", PageParam.GetRTrimString("BJLY"));
            InputParams.AddString("CPBJMRXSWS", PageParam.GetRTrimString("CPBJMRXSWS"));
            InputParams.AddString("TZCLHQ", PageParam.GetRTrimString("TZCLHQ"));
            InputParams.AddString("CANEDIT",PageParam.GetRTrimString("CANEDIT"));
            InputParams.AddString("ZDXJJCLLX", PageParam.GetRTrimString("ZDXJJCLLX"));
            InputParams.AddString("JYF", PageParam.GetRTrimString("JYF"));
            InputParams.AddString("YSJDID", PageParam.GetRTrimString("YSJDID"));
            InputParams.AddString("GYSID", PageParam.GetRTrimString("GYSID"));
            InputParams.AddString("YFWLID", PageParam.GetRTrimString("YFWLID"));
            InputParams.AddString("BJHYF", PageParam.GetRTrimString("BJHYF"));

            // With TZCLHQ = "Y", the dialog also receives the client ID of btnRefresh, the button
            // whose handler rebuilds this grid.
            if (PageParam.GetRTrimString("TZCLHQ").Equals("Y"))
                OpenModuleDialog(UMID, InputParams, btnRefresh.ClientID);
            else OpenModuleDialog(UMID, InputParams);
        }

        /// <summary>
        /// Exports the list-price sheet to .xlsx. It asks for confirmation when reason code A is
        /// present and rebuilds the data as GetSQLDataSet does, but without touching the grid. It
        /// then adds formulas and header colours and starts a download.
        /// </summary>
        protected void btnSJDC_Click(object sender, EventArgs e)
        {
            // Rows whose JSYCBZ is 'A' trigger a two-step confirmation. The message warns that
            // such rows lack a material price or have a usage slot with no material.
            if (ExistsRecordByParam("select 1 from XLXSBJDMX where isnull(XLXSBJDMX_JSYCBZ,' ' )='A' and XLXSBJDMX_BJDID = :pBJDID",
                "pBJDID", PageParam.GetRTrimString("BJDID")))
            {
                Confirm.Register("IsQD", "当前报价单明细存在材料价缺失/有用量栏目未指定材料的产品记录，是否确认导出？");
                // With no answer yet, the question is asked and the handler returns; on a later
                // call GetValue holds the answer. "N" clears and stops, "Y" clears and carries on,
                // and any other value carries on without clearing.
                if (Confirm.GetValue("IsQD").Trim().Equals(""))
                {
                    Confirm.Ask("IsQD");
                    return;
                }
                else
                {
                    if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                    {
                        Confirm.Clear();
                        return;
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                    {
                        Confirm.Clear();
                    }
                }
            }


            InitEntityByCondition();
            short iColor1 = 0, iColor2 = 0;
            string sTCP = string.Empty;
            string sLCP = string.Empty;
            // TopProductRounding and LeftProductRounding from the settings of module 100860010 are
            // read as short colour indexes for the two groups of header cells. Blank values leave
            // 0.
            if (!XLBJDUtils.GetQuoteConfigByMdId(100860010).TopProductRounding.Trim().Equals(""))
                iColor1 = (short)CMISproConvert.StrToInt(XLBJDUtils.GetQuoteConfigByMdId(100860010).TopProductRounding.Trim(), 0);
            if (!XLBJDUtils.GetQuoteConfigByMdId(100860010).LeftProductRounding.Trim().Equals(""))
                iColor2 = (short)CMISproConvert.StrToInt(XLBJDUtils.GetQuoteConfigByMdId(100860010).LeftProductRounding.Trim(), 0);

            bool IsGetCLCB = false;
            if (CurQueryEntity.FieldByName("XSCLCB").Value == "True")
            {
                IsGetCLCB = true;
            }

            int iWSClCB = XLBJDUtils.BJCLPriceDecimal;//单价小数位数

            // The download name is the BJDID followed by a fixed suffix, and the temp file gets
            // the same name plus .xlsx.
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sSheetName = "";

            sSheetName = sBJDID + "报价单表价";
            string nPOIFile = FileService.CombineTempPath(sSheetName + ".xlsx");
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            //报价单材料ID(转换后ID)  对应 报价单转标准件(替换)材料ID
            Dictionary<string, string> dicTHCL = new Dictionary<string, string>();
            // Same substitution map as in GetSQLDataSet: WLID to JGYWLID, skipping '-' and keeping
            // the first row for each WLID.
            SqlBuilder SQLTemp = new SqlBuilder(DBERP);
            SQLTemp.Clear();
            SQLTemp.Add(" select XLXSBJCLWL_WLID,XLXSBJCLWL_JGYWLID ");
            SQLTemp.Add(" from XLXSBJCLWL ");
            SQLTemp.Add(" where XLXSBJCLWL_JGYWLID <> '-' ");
            DataSet dsTemp = DBERP.OpenDataSet(SQLTemp);
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow r in dsTemp.Tables[0].Rows)
                {
                    string sWL = r["XLXSBJCLWL_WLID"].ToString().Trim();
                    string sWLTemp = r["XLXSBJCLWL_JGYWLID"].ToString().Trim();
                    if (!dicTHCL.ContainsKey(sWL))
                    {
                        dicTHCL.Add(sWL, sWLTemp);
                    }
                }
            }

            SqlBuilder SQL = new SqlBuilder(DBERP);
            // Maps column name to exported header. Only columns with an entry here survive into
            // the workbook, and they appear in DataTable order, not in the order they are added
            // here.
            Dictionary<string, string> dicColName = new Dictionary<string, string>();
            
            DataTable dataTable = new DataTable();
            // BJDID, XH, XLBZID and XLYSID get no header entry. They are used during processing
            // but dropped from the export.
            dataTable.Columns.Add("XLXSBJDMX_BJDID", typeof(string));
            dataTable.Columns.Add("XLXSBJDMX_XH", typeof(double));
            dataTable.Columns.Add("XLXSBJDMX_XSSX", typeof(double));
            dicColName.Add("XLXSBJDMX_XSSX", "显示序号");
            dataTable.Columns.Add("XLXSBJDMX_XLXHID", typeof(string));
            dicColName.Add("XLXSBJDMX_XLXHID", "型号");
            dataTable.Columns.Add("XLXSBJDMX_XLGGID", typeof(string));
            dicColName.Add("XLXSBJDMX_XLGGID", "规格");
            dataTable.Columns.Add("XLXSBJDMX_XLBZID", typeof(string));
            dataTable.Columns.Add("XLBZ", typeof(string));
            dicColName.Add("XLBZ", "标准");
            dataTable.Columns.Add("XLXSBJDMX_DYDJID", typeof(string));
            dicColName.Add("XLXSBJDMX_DYDJID", "电压等级");
            dataTable.Columns.Add("XLXSBJDMX_XLYSID", typeof(string));
            dataTable.Columns.Add("XLYS", typeof(string));
            dicColName.Add("XLYS", "颜色");
            dataTable.Columns.Add("XLXSBJDMX_BJCP", typeof(string));
            dicColName.Add("XLXSBJDMX_BJCP", "报价产品");
            QuoteSettings pz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if (pz.SalesPositionChannel == "Y")
            {
                dataTable.Columns.Add("XLXSBJDMX_PWQDID", typeof(string));
                dataTable.Columns.Add("XLXSBJDMX_PWQDWLMC", typeof(string));
                dataTable.Columns.Add("XLXSBJDMX_PWQDMS", typeof(string));
                dicColName.Add("XLXSBJDMX_PWQDID", "配网清单ID");
                dicColName.Add("XLXSBJDMX_PWQDWLMC", "物料名称");
                dicColName.Add("XLXSBJDMX_PWQDMS", "描述");
            }
            dataTable.Columns.Add("XLXSBJDMX_JGBJJ", typeof(double));

            #region 数据集创建
            StringBuilder sb_SQLSelect = new StringBuilder();

            sb_SQLSelect.AppendLine(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID, rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as XLBZ,XLXSBJDMX_DYDJID,");
            sb_SQLSelect.AppendLine("  XLXSBJDMX_XLYSID,rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC)  as  XLYS,XLXSBJDMX_BJCP,XLXSBJDMX_PWQDID,XLXSBJDMX_PWQDWLMC,XLXSBJDMX_PWQDMS,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBJJ");

            if (PageParam.GetRTrimString("HSBZ").Equals("Y"))
                dicColName.Add("XLXSBJDMX_JGBJJ", "含税基价");
            else
                dicColName.Add("XLXSBJDMX_JGBJJ", "无税基价");

            #region 折算系列
            // The factor block mirrors the grid path, except that headers go into dicColName
            // instead of grid columns.
            bool ZSBJZC = CurQueryEntity.FieldByName("ZSBJZC").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (ZSBJZC)
            {
                sb_SQLSelect.AppendLine(",round(XLXSBJDJJYZ_YZZ01*100*100/81.2655989526499/71.3980341706337,6) as SCRGF ");
                for (int i = 1; i <= 20; i++)
                {
                    string sTemp = i.ToString("D2");
                    sb_SQLSelect.AppendLine(",XLXSBJDJJYZ_YZZ" + sTemp + " as TZYZ_JZ" + sTemp + " ");
                }

                dataTable.Columns.Add("SCRGF", typeof(double));
                for (int i = 1; i <= 20; i++)
                {
                    string FieldName = "TZYZ_JZ" + i.ToString("D2");
                    dataTable.Columns.Add(FieldName, typeof(double));
                }

                SQL.Clear();
                SQL.Add("select XLXSTZYZ_YZID, XLXSTZYZ_YZMC,XLXSTZYZ_JJFS ");
                SQL.Add("  from XLXSTZYZ");
                SQL.Add(" where XLXSTZYZ_MXBH = 'JZJ' ");
                if (!PageParam.GetRTrimString("JGBID").Equals(""))
                {
                    SQL.Add("  and exists(select 1 from XLXSJGBYZ where XLXSJGBYZ_JGBID=:pJGBID and XLXSJGBYZ_YZID=XLXSTZYZ_YZID)");
                    SQL.ParamByName("pJGBID").Value = PageParam.GetRTrimString("JGBID");
                }
                SQL.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID ");
                DataSet dsTZYZ = DBERP.OpenDataSet(SQL);

                dicColName.Add("SCRGF", "生产人工费");
                for (int i = 0; i < dsTZYZ.Tables[0].Rows.Count; i++)
                {
                    string sZSLXStr = dsTZYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                    string sTemp = sZSLXStr.Equals("JJ") ? "(元)" : (sZSLXStr.Equals("") ? "" : "(%)");
                    string YZMCTemp = dsTZYZ.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim() + sTemp;
                    string FieldName = "TZYZ_" + dsTZYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim();

                    // The header key TZYZ_ plus the factor ID reaches the sheet only if a
                    // DataTable column of that name exists, that is, for IDs JZ01..JZ20.
                    dicColName.Add(FieldName, YZMCTemp);
                }
            }
            #endregion

            sb_SQLSelect.AppendLine(" ," + "XLXSBJDMX_JGBBJ ");
            dataTable.Columns.Add("XLXSBJDMX_JGBBJ", typeof(double));
            #region 报价表价
            if (PageParam.GetRTrimString("HSBZ").Equals("Y"))
                dicColName.Add("XLXSBJDMX_JGBBJ", "含税表价");
            else
                dicColName.Add("XLXSBJDMX_JGBBJ", "无税表价");
            #endregion

            // JSYCBZ is exported only when XSFBJYY is on, because only then does it get a header.
            sb_SQLSelect.AppendLine(" ," + "XLXSBJDMX_JSYCBZ ");
            dataTable.Columns.Add("XLXSBJDMX_JSYCBZ", typeof(string));
            #region 负表价原因
            bool XSFBJYY = CurQueryEntity.FieldByName("XSFBJYY").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (XSFBJYY)
            {
                dicColName.Add("XLXSBJDMX_JSYCBZ", "负表价原因");
            }
            #endregion
            //显示人材成本处理标记
            Dictionary<string, string> dicRCCLID = new Dictionary<string, string>();
            #region 金额成本系列
            bool ZS_JLCB = CurQueryEntity.FieldByName("ZSJJZC").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (ZS_JLCB)
            {
                #region 取人材处理住处
                if (CMISproDataBase.ExistsRecord("DBERP", " select 1 from XLJGCZBLM where isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' and isnull(XLJGCZBLM_CLQDL,' ')<>' ' "))
                {
                    SQL.Clear();
                    SQL.Add(" select BJDLJZSBJRCBLM_XH,BJDLJZSBJRCBLM_BJDCLCBLMH from BJDLJZSBJRCBLM where BJDLJZSBJRCBLM_BJDID = :pBJDID ");
                    SQL.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
                    DataSet dsRCLWL = DBERP.OpenDataSet(SQL);
                    if (dsRCLWL.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow r in dsRCLWL.Tables[0].Rows)
                        {
                            string s = r["BJDLJZSBJRCBLM_XH"].ToString().Trim() + "," + r["BJDLJZSBJRCBLM_BJDCLCBLMH"].ToString().Trim();
                            if (!dicRCCLID.ContainsKey(s))
                                dicRCCLID.Add(s, s);
                        }
                    }
                }
                #endregion

                sb_SQLSelect.AppendLine(" ,'" + GetOption(100860000, "BJU003") + "' as JLDW ");
                dataTable.Columns.Add("JLDW", typeof(string));
                dicColName.Add("JLDW", "计量单位");

                sb_SQLSelect.AppendLine(" ,0 as CLZL ");
                dataTable.Columns.Add("CLZL", typeof(double));
                dicColName.Add("CLZL", "材料重量");

                int decCount = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);

                //NPOI导出
                if (dicCLWL.Count <= 0)
                {

                    SQL.Clear();
                    SQL.Add(" select WL_WLID,WL_MC,WL_GG ");
                    SQL.Add(" from XLXSBJCLWL ");
                    SQL.Add(" left join WL on XLXSBJCLWL_WLID = WL_WLID ");
                    SQL.Add(" where 1=1 ");
                    SQL.Add(" order by XLXSBJCLWL_WLID ");
                    DataSet dsWL = DBERP.OpenDataSet(SQL);
                    foreach (DataRow r in dsWL.Tables[0].Rows)
                    {
                        string sCLID = r["WL_WLID"].ToString().Trim()
                            .Replace("-", "_")
                            .Replace("（", "(")
                            .Replace("）", ")")
                            .Replace(")", "")
                            .Replace("(", "");
                        string sContent = r["WL_MC"].ToString().Trim() + " " + r["WL_GG"].ToString().Trim();
                        if (!dicCLWL.ContainsKey(sCLID))
                        {
                            dicCLWL.Add(sCLID, sContent);
                        }
                    }
                }

                // The export reads material names through LoadBJCLInfo, which scans this
                // document's slot IDs, instead of the LIKE queries of the grid path. LoadBJCLInfo
                // does nothing if dicBJCL is already filled.
                LoadBJCLInfo(sBJDID, DBERP);

                // Material columns and headers are built from dicBJCL in the same way the grid
                // path builds its columns. Cost headers exist only when IsGetCLCB is true, so
                // otherwise the cost columns are dropped from the export.
                dicBJCL_Visible.Clear();
                foreach (string k in dicBJCL.Keys)
                {
                    string sCLID = k;
                    string sCLMC = dicBJCL[sCLID];
                    dicBJCL_Visible.Add(sCLID, "N");
                    sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_SL ");
                    dataTable.Columns.Add(sCLID + "_SL", typeof(string));
                    dicColName.Add(sCLID + "_SL", sCLMC);
                    if (dicBJCL_WL.ContainsKey(sCLID))
                    {
                        sb_SQLSelect.AppendLine(" ,' ' as " + sCLID + "_WLXX ");
                        sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_WLJG ");
                        sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_WLCB ");

                        dataTable.Columns.Add(sCLID + "_WLXX", typeof(string));
                        dataTable.Columns.Add(sCLID + "_WLJG", typeof(double));
                        dataTable.Columns.Add(sCLID + "_WLCB", typeof(double));

                        dicColName.Add(sCLID + "_WLXX", "材料物料");
                        dicColName.Add(sCLID + "_WLJG", "物料价格(元/Kg)");
                        if (IsGetCLCB)
                            dicColName.Add(sCLID + "_WLCB", "物料成本");
                    }
                    else
                    {
                        sb_SQLSelect.AppendLine(" ,' ' as " + sCLID + "_CLJG ");
                        sb_SQLSelect.AppendLine(" ,0 as " + sCLID + "_CLCB ");
                        dataTable.Columns.Add(sCLID + "_CLJG", typeof(double));
                        dataTable.Columns.Add(sCLID + "_CLCB", typeof(double));
                        dicColName.Add(sCLID + "_CLJG", "材料价格(元/Kg)");
                        if (IsGetCLCB)
                            dicColName.Add(sCLID + "_CLCB", "材料成本");
                    }
                }
                for (int i = 1; i <= 80; i++)
                {
                    sb_SQLSelect.AppendLine(string.Format(" ,XLXSBJDCLCB_CLSL{0},XLXSBJDCLCB_CLID{0},XLXSBJDCLCB_CLDJ{0} ", (i).ToString().PadLeft(2, '0').Trim()));
                }
            }
            #endregion

            bool GYBZ = CurQueryEntity.FieldByName("GYBZ").Value.ToString().Trim().ToUpper().Equals("TRUE");
            if (GYBZ)
            {
                dicColName.Add("XLXSBJYLZDMX_GYBZ", "工艺备注");

                sb_SQLSelect.AppendLine(" ,XLXSBJYLZDMX_GYBZ ");
                dataTable.Columns.Add("XLXSBJYLZDMX_GYBZ", typeof(string));
            }

            sb_SQLSelect.AppendLine(" from XLXSBJDMX ");
            sb_SQLSelect.AppendLine(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
            sb_SQLSelect.AppendLine(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");
            if (ZSBJZC)
            {
                sb_SQLSelect.AppendLine(" left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID=XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH=XLXSBJDMX_XH  ");
            }
            if (ZS_JLCB)
            {
                sb_SQLSelect.AppendLine(" left join XLXSBJDCLCB on XLXSBJDCLCB_BJDID=XLXSBJDMX_BJDID and XLXSBJDCLCB_XH=XLXSBJDMX_XH  ");
            }
            if (GYBZ)
            {
                sb_SQLSelect.AppendLine(" left join ( select XLXSBJYLZD_BJDID,XLXSBJYLZD_SQDH,XLXSBJYLZDMX_BJDXH,XLXSBJYLZDMX_GYBZ ");
                sb_SQLSelect.AppendLine(" from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH where XLXSBJYLZD_BJDID = :pBJDID ) YLZDMX on XLXSBJYLZD_BJDID = XLXSBJDMX_BJDID and XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH    ");
            }
            sb_SQLSelect.AppendLine(" where 1=1  and XLXSBJDMX_BJDID = :pBJDID ");
            sb_SQLSelect.AppendLine(" order by XLXSBJDMX_XSSX,XLXSBJDMX_XH ");
            SQL.Clear();
            SQL.Add(sb_SQLSelect.ToString().Trim());
            SQL.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
            DataSet ds = DBERP.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["XLXSBJDMX_BJDID"] = row["XLXSBJDMX_BJDID"].ToString().Trim();
                    string sXH = row["XLXSBJDMX_XH"].ToString().Trim();
                    newRow["XLXSBJDMX_XH"] = CMISproConvert.StrToFloat(row["XLXSBJDMX_XH"].ToString().Trim());
                    newRow["XLXSBJDMX_XSSX"] = CMISproConvert.StrToFloat(row["XLXSBJDMX_XSSX"].ToString().Trim());
                    newRow["XLXSBJDMX_XLXHID"] = row["XLXSBJDMX_XLXHID"].ToString().Trim();
                    newRow["XLXSBJDMX_XLGGID"] = row["XLXSBJDMX_XLGGID"].ToString().Trim();
                    newRow["XLXSBJDMX_XLBZID"] = row["XLXSBJDMX_XLBZID"].ToString().Trim();
                    newRow["XLBZ"] = row["XLBZ"].ToString().Trim();
                    newRow["XLXSBJDMX_DYDJID"] = row["XLXSBJDMX_DYDJID"].ToString().Trim();
                    newRow["XLXSBJDMX_XLYSID"] = row["XLXSBJDMX_XLYSID"].ToString().Trim();
                    newRow["XLYS"] = row["XLYS"].ToString().Trim();
                    newRow["XLXSBJDMX_BJCP"] = row["XLXSBJDMX_BJCP"].ToString().Trim();
                    if (pz.SalesPositionChannel == "Y")
                    {
                        newRow["XLXSBJDMX_PWQDID"] = row["XLXSBJDMX_PWQDID"].ToString().Trim();
                        newRow["XLXSBJDMX_PWQDWLMC"] = row["XLXSBJDMX_PWQDWLMC"].ToString().Trim();
                        newRow["XLXSBJDMX_PWQDMS"] = row["XLXSBJDMX_PWQDMS"].ToString().Trim();
                    }
                    newRow["XLXSBJDMX_JGBJJ"] = CMISproConvert.StrToFloat(row["XLXSBJDMX_JGBJJ"].ToString().Trim());

                    #region 数据处理
                    if (ZSBJZC)
                    {
                        newRow["SCRGF"] = CMISproConvert.StrToFloat(row["SCRGF"].ToString().Trim());
                        for (int i = 1; i <= 20; i++)
                        {
                            string FieldName = "TZYZ_JZ" + i.ToString("D2");
                            newRow[FieldName] = CMISproConvert.StrToFloat(row[FieldName].ToString().Trim());
                        }
                    }
                    #endregion

                    #region 负表价原因
                    if (XSFBJYY)
                    {
                        // No grid binding happens here, so the reason code is expanded to text
                        // directly, using dicJGBTJYZ as InitDic fills it.
                        newRow["XLXSBJDMX_JSYCBZ"] =  XLBJD_FBJXQList.GetJSYCXQ(row["XLXSBJDMX_JSYCBZ"].ToString().Trim(),dicJGBTJYZ);
                    }
                    #endregion

                    #region 表价模式
                    newRow["XLXSBJDMX_JGBBJ"] = CMISproConvert.StrToFloat(row["XLXSBJDMX_JGBBJ"].ToString().Trim());
                    #endregion

                    if (ZS_JLCB)
                    {
                        newRow["JLDW"] = row["JLDW"].ToString().Trim();
                        double d_ALL_CLZL = 0;
                        // Material slots are folded exactly as in GetSQLDataSet: quantities are
                        // summed, mixed materials are marked with "...", and listed "XH,slot"
                        // costs are zeroed.
                        for (int i = 1; i <= 80; i++)
                        {
                            string sKEYs = sXH + "," + i.ToString().PadLeft(2, '0');
                            string sCLID = row["XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim()
                                .Replace("-","_")
                                .Replace("（","(")
                                .Replace("）",")")
                                .Replace(")","")
                                .Replace("(","");
                            if (sCLID.Contains("|"))//补上报价材料功能
                            {
                                string sOld_CLID = sCLID.Split('|')[1];
                                if (dicTHCL.ContainsKey(sOld_CLID))
                                    sOld_CLID = dicTHCL[sOld_CLID];

                                sCLID = sCLID.Split('|')[0];
                                if (dicBJCL.ContainsKey(sCLID))
                                {
                                    double CLSL_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLSL" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    double CLDJ_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLDJ" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    if (CLSL_ != 0)
                                        dicBJCL_Visible[sCLID] = "Y";
                                    newRow[sCLID + "_SL"] = CMISproConvert.StrToFloat(newRow[sCLID + "_SL"].ToString(), 0) + CLSL_;
                                    if (dicCLWL.ContainsKey(sOld_CLID))
                                    {
                                        if (newRow[sCLID + "_WLXX"].ToString().Trim().Equals(""))
                                        {
                                            //物料暂时限制非法字符
                                            newRow[sCLID + "_WLXX"] = sOld_CLID + "|" + dicCLWL[sOld_CLID];
                                        }
                                        else
                                        {
                                            if (!newRow[sCLID + "_WLXX"].ToString().Trim().Contains(sOld_CLID + "|" + dicCLWL[sOld_CLID]))
                                            {
                                                newRow[sCLID + "_WLXX"] = newRow[sCLID + "_WLXX"].ToString().Trim() + "...";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (newRow[sCLID + "_WLXX"].ToString().Trim().Equals(""))
                                        {
                                            //物料暂时限制非法字符
                                            newRow[sCLID + "_WLXX"] = sOld_CLID;
                                        }
                                        else
                                        {
                                            if ((!newRow[sCLID + "_WLXX"].ToString().Trim().Contains(sOld_CLID))
                                                || (sOld_CLID.Equals("") && !newRow[sCLID + "_WLXX"].ToString().Trim().Equals("")))
                                            {
                                                newRow[sCLID + "_WLXX"] = newRow[sCLID + "_WLXX"].ToString().Trim() + "...";
                                            }
                                        }
                                    }

                                    if (newRow[sCLID + "_WLXX"].ToString().EndsWith("..."))
                                        newRow[sCLID + "_WLJG"] = 0;//将单价默认清零
                                    else newRow[sCLID + "_WLJG"] = CLDJ_;

                                    newRow[sCLID + "_WLCB"] = CMISproConvert.StrToFloat(newRow[sCLID + "_WLCB"].ToString(), 0) + (CLDJ_ * CLSL_);

                                    if (dicRCCLID.ContainsKey(sKEYs))
                                        newRow[sCLID + "_WLCB"] = 0;

                                    d_ALL_CLZL += CLSL_;
                                }
                            }
                            else
                            {
                                if (dicBJCL.ContainsKey(sCLID))
                                {
                                    double CLSL_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLSL" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    double CLDJ_ = CMISproConvert.StrToFloat(row["XLXSBJDCLCB_CLDJ" + i.ToString().PadLeft(2, '0').Trim()].ToString().Trim());
                                    if (CLSL_ != 0)
                                        dicBJCL_Visible[sCLID] = "Y";
                                    newRow[sCLID + "_SL"] = CMISproConvert.StrToFloat(newRow[sCLID + "_SL"].ToString(), 0) + CLSL_;
                                    newRow[sCLID + "_CLJG"] = CLDJ_;
                                    newRow[sCLID + "_CLCB"] = CLDJ_ * CMISproConvert.StrToFloat(newRow[sCLID + "_SL"].ToString(), 0);
                                    if (dicRCCLID.ContainsKey(sKEYs))
                                        newRow[sCLID + "_CLCB"] = 0;
                                    d_ALL_CLZL += CLSL_;
                                }
                            }
                        }
                        newRow["CLZL"] = d_ALL_CLZL;
                    }

                    if (GYBZ)
                    {
                        newRow["XLXSBJYLZDMX_GYBZ"] = row["XLXSBJYLZDMX_GYBZ"].ToString().Trim();
                    }

                    dataTable.Rows.Add(newRow);
                }
            }

            // Unused materials are dropped from both the table and the header map.
            foreach (string sKey in dicBJCL_Visible.Keys)
            {
                string sCLID = sKey;
                if (dicBJCL_Visible[sCLID].Equals("N"))
                {
                    dicColName.Remove(sCLID + "_SL");

                    if (dataTable.Columns.Contains(sCLID + "_SL")) dataTable.Columns.Remove(sCLID + "_SL");

                    if (dicBJCL_WL.ContainsKey(sCLID))
                    {
                        dicColName.Remove(sCLID + "_WLXX");
                        dicColName.Remove(sCLID + "_WLJG");
                        dicColName.Remove(sCLID + "_WLCB");
                        if (dataTable.Columns.Contains(sCLID + "_WLXX")) dataTable.Columns.Remove(sCLID + "_WLXX");
                        if (dataTable.Columns.Contains(sCLID + "_WLJG")) dataTable.Columns.Remove(sCLID + "_WLJG");
                        if (dataTable.Columns.Contains(sCLID + "_WLCB")) dataTable.Columns.Remove(sCLID + "_WLCB");
                    }
                    else
                    {
                        dicColName.Remove(sCLID + "_CLJG");
                        dicColName.Remove(sCLID + "_CLCB");
                        if (dataTable.Columns.Contains(sCLID + "_CLJG")) dataTable.Columns.Remove(sCLID + "_CLJG");
                        if (dataTable.Columns.Contains(sCLID + "_CLCB")) dataTable.Columns.Remove(sCLID + "_CLCB");
                    }
                }
            }

            DataSet dsDataSet = new DataSet();
            dsDataSet.Tables.Add(dataTable);
            #endregion

            #region 前面数据集
            // Two passes keep only the columns that have a header. The first pass tags their
            // captions with a marker; the second walks backwards, strips the marker and removes
            // untagged columns. Walking backwards keeps RemoveAt from shifting columns not yet
            // visited.
            string sColName = "";
            for (int i = 0; i < dsDataSet.Tables[0].Columns.Count; i++)
            {
                if (dicColName.ContainsKey(dsDataSet.Tables[0].Columns[i].ColumnName))
                {
                    sColName = dsDataSet.Tables[0].Columns[i].ColumnName;
                    dsDataSet.Tables[0].Columns[i].Caption = "待处理列&_" + dicColName[sColName];
                }
            }
            for (int i = dsDataSet.Tables[0].Columns.Count - 1; i >= 0; i--)
            {
                if (dsDataSet.Tables[0].Columns[i].Caption.StartsWith("待处理列&_"))
                {
                    dsDataSet.Tables[0].Columns[i].Caption = dsDataSet.Tables[0].Columns[i].Caption.Replace("待处理列&_", "");
                }
                else dsDataSet.Tables[0].Columns.RemoveAt(i);
            }

            // With no rows, a message is shown and no file is written.
            if (dsDataSet.Tables[0].Rows.Count > 0)
            {
                string sJGJSJC = "";
                NpoiSheetData npoiSheetData = new NpoiSheetData();
                npoiSheetData.ColumnStyle = new Dictionary<string, NpoiColumnStyle>();
                NpoiColumnStyle npoiColumnStyle = new NpoiColumnStyle();
                // Column B is given the text format "@".
                npoiColumnStyle.DataFormat = "@";
                npoiSheetData.ColumnStyle.Add("B", npoiColumnStyle);

                string sColumnName_Temp = "";
                npoiSheetData.ColumnType = new Dictionary<string, NpoiColumnType>();

                string sJGBJJGS = "";
                string sJGBJJLMZF = "";
                // List-price formula from GetBJJSGS, used only when factor columns are exported.
                // It is written in terms of factor IDs and JGBJJ, which are replaced by cell
                // references below.
                string sJGB_JGJSSJC = GetBJJSGS(PageParam.GetRTrimString("JGBID"));
                if (!ZSBJZC) sJGB_JGJSSJC = "";
                string sJGB_JGBBJLMZF = "";
                string sJGB_JGBJGBBLMZF = "";
                // Tracks CLJG columns whose later non-zero cells should refer back to the first
                // non-zero cell. The value "1" means no row has been found yet; otherwise it holds
                // the Excel row number of that first cell. Data rows start at 2, so "1" cannot
                // clash with a real row.
                Dictionary<int, string> dicMRJCB_LMZF = new Dictionary<int, string>();
                List<int> lMRCB = new List<int>();
                // Walks the exported columns and maps each index to its Excel letter with
                // GetLMZF(index + 1). Along the way it marks numeric columns and builds the
                // formula pieces.
                for (int iColIndex = 0; iColIndex < dicColName.Count; iColIndex++)
                {
                    if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.StartsWith("XLXSBJDMX_XSSX"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.StartsWith("XLXSBJDMX_JGBJJ"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        // Remembers the base-price column letter; the quantity-times-price formula
                        // goes in this column.
                        sJGBJJLMZF = GetLMZF(iColIndex + 1);
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.StartsWith("XLXSBJDMX_JGBBJ"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        // Remembers the list-price column letter; the factor formula goes in this
                        // column.
                        sJGB_JGBBJLMZF = GetLMZF(iColIndex + 1);
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.StartsWith("TZYZ_JZ"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        string sTemp1 = dsDataSet.Tables[0].Columns[iColIndex].ColumnName;
                        sTemp1 = sTemp1.Replace("TZYZ_", "");
                        // Factor IDs in the formula become row-relative references. With TZYZ_JZ05
                        // exported at index 15, "JZ05" becomes "Prow", P being that column's
                        // letter.
                        sJGB_JGJSSJC = sJGB_JGJSSJC.Replace(sTemp1, GetLMZF(iColIndex + 1) + "row");
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.StartsWith("CLZL"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.EndsWith("_SL"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        // A quantity column starts a new product term, and the price column
                        // multiplies onto it. A quantity at index 11 (L) and its price at index 12
                        // (M) give "+Lrow*Mrow", and each further material adds its own term.
                        sJGBJJGS += "+" + GetLMZF(iColIndex + 1) + "row";

                        // Materials flagged by IsTCP or IsLCP have their header cell (column
                        // letter plus row 1) listed for colouring. The material ID is the part of
                        // the column name before the first '_'.
                        if (IsTCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sTCP += GetLMZF(iColIndex + 1) + "1,";
                        else if (IsLCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sLCP += GetLMZF(iColIndex + 1) + "1,";

                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.EndsWith("_WLJG"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        sJGBJJGS += "*" + GetLMZF(iColIndex + 1) + "row";

                        if (IsTCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sTCP += GetLMZF(iColIndex + 1) + "1,";
                        else if (IsLCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sLCP += GetLMZF(iColIndex + 1) + "1,";
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.EndsWith("_WLCB"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        if (IsTCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sTCP += GetLMZF(iColIndex + 1) + "1,";
                        else if (IsLCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sLCP += GetLMZF(iColIndex + 1) + "1,";
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.EndsWith("_CLJG"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        // Plain material prices are also tracked for the repeat-price formulas
                        // that are built per row.
                        sJGBJJGS += "*" + GetLMZF(iColIndex + 1) + "row";
                        dicMRJCB_LMZF.Add(iColIndex + 1, "1");
                        lMRCB.Add(iColIndex + 1);

                        if (IsTCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sTCP += GetLMZF(iColIndex + 1) + "1,";
                        else if (IsLCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sLCP += GetLMZF(iColIndex + 1) + "1,";
                    }
                    else if (dsDataSet.Tables[0].Columns[iColIndex].ColumnName.EndsWith("_CLCB"))
                    {
                        sColumnName_Temp = TExcelData.ColIndexToReference(iColIndex);
                        npoiSheetData.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

                        if (IsTCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sTCP += GetLMZF(iColIndex + 1) + "1,";
                        else if (IsLCP(dsDataSet.Tables[0].Columns[iColIndex].ColumnName.Split('_')[0].Trim()))
                            sLCP += GetLMZF(iColIndex + 1) + "1,";
                    }
                }

                NpoiCellData npoiCellData = new NpoiCellData();
                npoiCellData.CellFormula = new Dictionary<string, string>();
                // Formulas are written only when there is a base-price formula, a list-price
                // formula, or both.
                if (!sJGBJJGS.Equals("") || !sJGB_JGJSSJC.Equals(""))
                {
                    for (int r = 0; r < dsDataSet.Tables[0].Rows.Count; r++)
                    {
                        // Excel row numbers start at 2 because row 1 holds the headers, so data
                        // row 0 is sheet row 2.
                        int iRow = r + 2;
                        string sRow = iRow.ToString().Trim();
                        if (!sJGBJJGS.Equals(""))
                        {
                            // Trimming removes the leading '+', so "+Lrow*Mrow" becomes "L2*M2"
                            // for the first data row and is placed in that row's base-price cell.
                            sJGBJJGS = sJGBJJGS.TrimStart('+');
                            sJGJSJC = sJGBJJGS.Replace("row", sRow);
                            npoiCellData.CellFormula.Add(sJGBJJLMZF + sRow, sJGJSJC);

                            // For each tracked price column, zero cells are skipped, the first
                            // non-zero cell records its row, and every later non-zero cell gets a
                            // formula pointing at it. Example: with the price in column M (iCol
                            // 13) and rows 2 and 3 non-zero, row 2 is recorded and cell M3 gets
                            // "M2". iCol is 1-based, hence iCol - 1 for the DataTable index.
                            foreach (int iCol in lMRCB)
                            {
                                double CLZL = CMISproConvert.StrToFloat(dsDataSet.Tables[0].Rows[r][iCol - 1].ToString(), 0);
                                if (CLZL == 0) continue;
                                else if(dicMRJCB_LMZF[iCol].Equals("1"))
                                {
                                    dicMRJCB_LMZF[iCol] = sRow;
                                }else 
                                npoiCellData.CellFormula.Add(GetLMZF(iCol) + sRow,
                                   GetLMZF(iCol) + dicMRJCB_LMZF[iCol]);
                            }
                        }

                        // In the list-price formula, JGBJJ is replaced by the bracketed
                        // quantity-times-price sum when there is one, otherwise by the base-price
                        // cell. For example, "JGBJJ*(1+(Prow)/100.00)" becomes
                        // "(L2*M2)*(1+(P2)/100.00)" on row 2. The replacement sticks after the
                        // first row, so later rows only swap the row number.
                        if (!sJGB_JGJSSJC.Equals(""))
                        {
                            if (!sJGBJJGS.Equals(""))
                                sJGB_JGJSSJC = sJGB_JGJSSJC.Replace("JGBJJ", "(" + sJGBJJGS + ")");
                            else
                                sJGB_JGJSSJC = sJGB_JGJSSJC.Replace("JGBJJ", sJGBJJLMZF + "row");

                            sJGB_JGBJGBBLMZF = sJGB_JGJSSJC.Replace("row", sRow);
                            npoiCellData.CellFormula.Add(sJGB_JGBBJLMZF + sRow, sJGB_JGBJGBBLMZF);
                        }
                    }
                }

                // The header cells of flagged materials get a solid fill in colour iColor1 or
                // iColor2.
                if (!sTCP.Equals("") || !sLCP.Equals(""))
                {
                    npoiCellData.CellColor = new Dictionary<string, short>();
                    npoiCellData.CellFillPattern = new Dictionary<string, gtFillPattern>();
                    // TrimEnd followed by Split yields one entry per listed cell reference, so
                    // "L1,M1," becomes L1 and M1.
                    string[] sAllTCP = sTCP.TrimEnd(',').Split(',');
                    string[] sAllLCP = sLCP.TrimEnd(',').Split(',');
                    foreach (string str in sAllTCP)
                    {
                        string stemp = str;
                        npoiCellData.CellColor.Add(stemp, iColor1);
                        npoiCellData.CellFillPattern.Add(stemp, gtFillPattern.SolidForeground);
                    }

                    foreach (string str in sAllLCP)
                    {
                        string stemp = str;
                        npoiCellData.CellColor.Add(stemp, iColor2);
                        npoiCellData.CellFillPattern.Add(stemp, gtFillPattern.SolidForeground);
                    }
                }
                string ErrorMessage = "";
                // Writes the workbook with headers, formula and colour data and column settings.
                // Any failure text comes back in ErrorMessage.
                TExcelData.CreateExcel_XLSX_NPOI(nPOIFile, dsDataSet, true, npoiCellData, npoiSheetData, ref ErrorMessage);

                if (ErrorMessage.Equals(""))
                {
                    FileInfo fiTemp = new FileInfo(nPOIFile);
                    // The download URL passes the temp file's name and the display name to
                    // TempFileDownload.ashx.
                    string sURL = this.Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/"
                    + "TempFileDownload.ashx?TempFileName=" + fiTemp.Name + "&FileName=" + sSheetName + fiTemp.Extension;
                    string sScript = "var JLDCDiv = document.createElement('div');" +
                        "JLDCDiv.style.width=0;JLDCDiv.style.height=0;" +
                        "JLDCDiv.id = 'DivifrDownLoad'; " +
                        "var ele=document.documentElement||document.body;" +
                        "ele.appendChild(JLDCDiv);" +
                        "var iJLDCfrm = document.createElement('iframe');" +
                        "iJLDCfrm.id = 'iJLDCfrmDownLoad';" +
                        "iJLDCfrm.src = '" + sURL + "';" +
                        "iJLDCfrm.style.width = 0;" +
                        "iJLDCfrm.style.height = 0;" +
                        " JLDCDiv.appendChild(iJLDCfrm);";
                    // The script adds a zero-size div holding an iframe whose src is the download
                    // URL, so the browser fetches the file while the page stays in place.
                    AJAXRunScript(this, "OPENJLDC", sScript);
                }
                else
                {
                    ShowMessage(ErrorMessage);
                }
            }
            else
            {
                ShowMessage("无记录可以导出！");
            }
            #endregion
        }

        /// <summary>
        /// Exports per-line material usage and cost as a separate workbook.
        /// </summary>
        protected void btnHQDC_Click(object sender, EventArgs e)
        {
            BJDHQLJDCJGE();
        }

        /// <summary>
        /// 获取材料成本 数据集
        /// 材料ID字典
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        private DataSet GetCLCBTable(string sBJDID)
        {
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            // Returns one row per XLXSBJDCLCB record of the document, with XLXHID, XLGGID, XLBZID,
            // DYDJID and XSSX added from the detail row through a left join, and all 80 slot
            // triples selected.
            SQL.Add(" select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XSSX ");
            for (int i = 1; i <= 80; i++)
            {
                string sTemp = i.ToString().PadLeft(2, '0');
                SQL.Add(string.Format(",XLXSBJDCLCB_CLSL{0},XLXSBJDCLCB_CLDJ{0},XLXSBJDCLCB_CLID{0} ", (sTemp)));
            }
            SQL.Add(" from XLXSBJDCLCB  ");
            SQL.Add(" left join XLXSBJDMX on XLXSBJDMX_BJDID=XLXSBJDCLCB_BJDID and XLXSBJDMX_XH=XLXSBJDCLCB_XH  ");
            SQL.Add(" where XLXSBJDCLCB_BJDID=:pBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            return DBERP.OpenDataSet(SQL);
        }

        /// <summary>
        /// 取材料名称字典
        /// </summary>
        /// <returns></returns>
        private Dictionary<string,string> GetCLMCDic()
        {
            //刷新材料名称
            Dictionary<string, string> dicCLMC = new Dictionary<string, string>();
            // Reads all XLXSBJCL materials keyed by raw, un-normalized ID; the first row for each
            // ID wins.
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add(@"select XLXSBJCL_BJCLID,XLXSBJCL_BJCLMC
                     from XLXSBJCL where 1=1 ");
            DataSet dsBJCLWL = DBERP.OpenDataSet(SQL);
            for (int i = 0; i < dsBJCLWL.Tables[0].Rows.Count; i++)
            {
                string sCLID = dsBJCLWL.Tables[0].Rows[i]["XLXSBJCL_BJCLID"].ToString().Trim();
                string sCLMC = dsBJCLWL.Tables[0].Rows[i]["XLXSBJCL_BJCLMC"].ToString().Trim();
                if (!dicCLMC.ContainsKey(sCLID))
                    dicCLMC.Add(sCLID, sCLMC);
            }
            return dicCLMC;
        }


        /// <summary>
        /// 取材料清单表，结构：
        /// <para>Dic&lt;Dic&lt;XLCLQDLEntity&gt;&gt;</para>
        /// <para>外层key:型号|规格|标准|电压等级|序号</para>
        /// <para>内存key：清单栏</para>
        /// <para>value：材料清单信息实体</para>
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Dictionary<string, XLCLQDLEntity>> GetCLQDTable()
        {
            DataSet ds = GetCLCBTable(PageParam.GetRTrimString("BJDID"));
            Dictionary<string, string> dicCLMC = GetCLMCDic();

            // The outer key is XLXHID|XLGGID|XLBZID|DYDJID|XSSX and the inner key is the two-digit
            // slot number. The capacity hint applies only when rows exist.
            Dictionary<string, Dictionary<string, XLCLQDLEntity>> table = new Dictionary<string, Dictionary<string, XLCLQDLEntity>>();
            int rowCount = ds.Tables[0].Rows.Count;
            if (rowCount > 0)
            {
                table = new Dictionary<string, Dictionary<string, XLCLQDLEntity>>(rowCount);
            }

            int col_XLXHID = ds.Tables[0].Columns.IndexOf("XLXSBJDMX_XLXHID");
            int col_XLGGID = ds.Tables[0].Columns.IndexOf("XLXSBJDMX_XLGGID");
            int col_XLBZID = ds.Tables[0].Columns.IndexOf("XLXSBJDMX_XLBZID");
            int col_DYDJID = ds.Tables[0].Columns.IndexOf("XLXSBJDMX_DYDJID");
            //使用显示序号做为Key的一部分，区分不同的序号记录相同规格型号等
            int col_XH = ds.Tables[0].Columns.IndexOf("XLXSBJDMX_XSSX");


            StringBuilder key = new StringBuilder(100);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow row = ds.Tables[0].Rows[i];

                // Resetting Length lets one builder serve for every row's key.
                key.Length = 0;
                key.Append(row[col_XLXHID].ToString().Trim()).Append("|");
                key.Append(row[col_XLGGID].ToString().Trim()).Append("|");
                key.Append(row[col_XLBZID].ToString().Trim()).Append("|");
                key.Append(row[col_DYDJID].ToString().Trim()).Append("|");
                // Display order XSSX separates lines whose other identifiers are equal, giving
                // keys such as "X|G|B|D|3".
                key.Append(row[col_XH].ToString().Trim());

                var value = key.ToString();

                // When two rows produce the same key, the first row wins and later ones are
                // skipped entirely.
                if (!table.ContainsKey(value))
                {
                    Dictionary<string, XLCLQDLEntity> clqd = new Dictionary<string, XLCLQDLEntity>(80);
                    for (int n = 1; n <= 80; n++)
                    {
                        string s = n.ToString().PadLeft(2, '0');
                        string colSL = "XLXSBJDCLCB_CLSL" + s;
                        string colCLDJ = "XLXSBJDCLCB_CLDJ" + s;
                        string colCLID = "XLXSBJDCLCB_CLID" + s;

                        //数量
                        double CLSL = CMISproConvert.StrToFloat(row[colSL].ToString().Trim(), 0);
                        // Slots whose quantity is zero, negative or unparsable are left out
                        // (StrToFloat falls back to 0).
                        if (CLSL <= 0)
                        {
                            continue;
                        }

                        // Only the part before '|' is kept, so a mapped slot is reported under its
                        // material-column ID. The ID is not normalized here.
                        string CLID = row[colCLID].ToString().Trim().Split(new char[] { '|' })[0];

                        XLCLQDLEntity e = new XLCLQDLEntity();
                        e.MaterialListCode = s;    //材料清单序号
                        e.MaterialQuantity = CLSL;      //材料数量
                        e.MaterialPrice = CMISproConvert.StrToFloat(row[colCLDJ].ToString().Trim(), 0);      //材料价格
                        // A loss rate of 0 and a price ratio of 1 make the usage computed later
                        // equal to the quantity.
                        e.LossRate = 0;      //损耗率
                        e.MaterialPriceRatio = 1;   //材料价格比例
                        e.BJCLID = CLID;   //报价材料ID
                        // The name stays unset when the ID is not found in XLXSBJCL.
                        if(dicCLMC.ContainsKey(CLID))
                            e.CategoryName = dicCLMC[CLID];//栏目名称
                        clqd.Add(s, e);
                    }

                    // Lines with no positive slot are not added at all.
                    if (clqd.Count > 0)
                        table.Add(value, clqd);
                }
            }

            return table;
        }

        /// <summary>
        /// 保存到excel
        /// </summary>
        private void BJDHQLJDCJGE()
        {
            //取得清单表，表结构 DIC《型号|规格|标准|电压等级|序号,DIC《清单栏,实体》》
            var militaryno = GetCLQDTable();

            //导出的数据表
            DataSet ds = new DataSet();
            //材料用量表
            DataTable cb = new DataTable();
            cb.TableName = "报价单行情材料成本";
            cb.Columns.Add("显示序号", typeof(double));
            cb.Columns.Add("型号", typeof(string));
            cb.Columns.Add("规格", typeof(string));
            cb.Columns.Add("标准", typeof(string));
            cb.Columns.Add("电压等级", typeof(string));
            cb.Columns.Add("材料编码", typeof(string));
            cb.Columns.Add("材料名称", typeof(string));
            cb.Columns.Add("材料价格(元/Kg)", typeof(double));
            cb.Columns.Add("材料用量", typeof(double));
            cb.Columns.Add("材料成本", typeof(double));
            //显示序号|材料编码,材料用量表的行
            Dictionary<string, DataRow> cbjyl = new Dictionary<string, DataRow>();

            // Each outer key is one product line. Its rows are followed by a single blank
            // separator row if any of its slots produced data.
            foreach (var key in militaryno.Keys)
            {
                bool haveDate = false;

                var param = key.Split(new char[] { '|' });
                string xhid = param[0];
                string xlgg = param[1];
                string xlbz = param[2];
                string dydj = param[3];
                // The display order is parsed back from the fifth part of the key, falling back to
                // 0.
                double xh = CMISproConvert.StrToFloat(param[4],0);

                var clqddic = militaryno[key];
                foreach (string sLMStr in clqddic.Keys)
                {
                    XLCLQDLEntity clqde = clqddic[sLMStr];
                    var clbm = clqde.BJCLID;
                    var clmc = clqde.CategoryName;
                    var clj = clqde.MaterialPrice;
                    // Usage = quantity × (1 - loss/100) × ratio, rounded to 6 places. With loss 0
                    // and ratio 1, a quantity of 2.5 gives 2.5.
                    double clyl = NumberUtils.RoundX((clqde.MaterialQuantity * (1 - clqde.LossRate / 100) * clqde.MaterialPriceRatio),6);
                    if (clyl == 0)
                        continue;
                    // Cost = price × usage, rounded to 6 places, so 2.5 at 12 gives 30.
                    double clcb = NumberUtils.RoundX(clj * clyl, 6) ;

                    //产生key 格式 导出序号+材料编码
                    string key1 = xh.ToString() + "|" + clbm;
                    // Rows with the same display order and material code merge into one row: usage
                    // and cost are summed and the price becomes cost divided by usage. So 2 at 10
                    // followed by 3 at 12 gives usage 5, cost 56 and price 11.2. Usage is positive
                    // here because zero-usage slots were skipped.
                    if (cbjyl.ContainsKey(key1))
                    {
                        //已经存在相同的报价材料，则进行累加处理
                        DataRow existingRow = cbjyl[key1];
                        var clyl_id = CMISproConvert.StrToFloat(existingRow["材料用量"].ToString(),0);
                        var clcb_id = CMISproConvert.StrToFloat(existingRow["材料成本"].ToString(),0);
                        existingRow["材料用量"] = clyl_id + clyl;
                        existingRow["材料成本"] = clcb_id + clcb;
                        //需要进行重新计算材料单价
                        existingRow["材料价格(元/Kg)"] = NumberUtils.RoundX((clcb_id + clcb) / (clyl_id + clyl), 6);
                    }
                    else
                    {
                        //不存在相同的材料，则进行添加新行
                        DataRow newRow = cb.NewRow();
                        newRow["显示序号"] = xh;
                        newRow["型号"] = xhid;
                        newRow["规格"] = xlgg;
                        newRow["标准"] = xlbz;
                        newRow["电压等级"] = dydj;
                        newRow["材料编码"] = clbm;
                        newRow["材料名称"] = clmc;
                        newRow["材料价格(元/Kg)"] = clj;
                        newRow["材料用量"] = clyl;
                        newRow["材料成本"] = clcb;
                        cb.Rows.Add(newRow);
                        //加入缓存字典
                        cbjyl.Add(key1, newRow);
                    }
                    haveDate = true;
                }

                if (haveDate)
                {
                    var row = cb.NewRow();
                    cb.Rows.Add(row);//用空行分割
                }
            }

            //添加表到数据集中
            ds.Tables.Add(cb);

            //设定excel列格式
            NpoiSheetData npoisheetdata = new NpoiSheetData();
            npoisheetdata.ColumnStyle = new Dictionary<string, NpoiColumnStyle>();
            NpoiColumnStyle styleA = new NpoiColumnStyle();
            styleA.DataFormat = "0;-0;;@";//类型——数字 整数
            npoisheetdata.ColumnStyle.Add("A", styleA);
            styleA.DataFormat = "0.000;-0.000;;@";//类型——数字 3位小数点
            npoisheetdata.ColumnStyle.Add("H", styleA);
            styleA.DataFormat = "0.000000;-0.000000;;@";//类型——数字 6位小数点
            npoisheetdata.ColumnStyle.Add("I", styleA);
            styleA.DataFormat = "0.0000;-0.0000;;@";//类型——数字 4位小数点
            npoisheetdata.ColumnStyle.Add("J", styleA);

            //设定excel列属性
            npoisheetdata.ColumnType = new Dictionary<string, NpoiColumnType>();
            string sColumnName_Temp = "";
            sColumnName_Temp = TExcelData.ColIndexToReference(0);
            npoisheetdata.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

            sColumnName_Temp = TExcelData.ColIndexToReference(7);
            npoisheetdata.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);
            sColumnName_Temp = TExcelData.ColIndexToReference(8);
            npoisheetdata.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);
            sColumnName_Temp = TExcelData.ColIndexToReference(9);
            npoisheetdata.ColumnType.Add(sColumnName_Temp, NpoiColumnType.Number);

            //命名输出的报价表名称
            string sSheetName = String.Concat(tSession.UserId.Trim(), Guid.NewGuid().ToString(), "材料成本");
            //报价表保存到的文件路径
            string nPOIFile = FileService.CombineTempPath(sSheetName + ".xlsx");

            //输出excel操作
            string ErrorMessage = string.Empty;
            // No cell formulas are passed, so the data go out as plain values.
            TExcelData.CreateExcel_XLSX_NPOI(nPOIFile, ds, true, null, npoisheetdata, ref ErrorMessage);

            if (ErrorMessage.Equals(""))
            {
                FileInfo fiTemp = new FileInfo(nPOIFile);
                // Same hidden-iframe download as the list-price export. The name includes the user
                // ID and a new GUID, so repeated exports get distinct file names.
                string sURL = this.Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/TempFileDownload.ashx?TempFileName=" + fiTemp.Name + "&FileName=" + sSheetName + fiTemp.Extension;
                string sScript = "var JLDCDiv = document.createElement('div');JLDCDiv.style.width=0;JLDCDiv.style.height=0;" +
                    "JLDCDiv.id = 'DivifrDownLoad'; var ele=document.documentElement||document.body;ele.appendChild(JLDCDiv);var iJLDCfrm = document.createElement('iframe');" +
                    "iJLDCfrm.id = 'iJLDCfrmDownLoad';iJLDCfrm.src = '" + sURL + "';iJLDCfrm.style.width = 0;iJLDCfrm.style.height = 0;" +
                    " JLDCDiv.appendChild(iJLDCfrm);";
                AjaxRunScript(this, "OPENJLDC", sScript);
            }
            else
            {
                ShowMessage(ErrorMessage);
            }
        }
        /// <summary>
        /// 判断材料ID是否为铜材配
        /// </summary>
        /// <param name="sBJCLID"></param>
        /// <returns></returns>
        private bool IsTCP(string sBJCLID)
        {
            // A blank ID is never flagged. Otherwise the flag reflects XLXSBJCL_JTZ = 'Y', read
            // through the shared cache.
            if (string.IsNullOrEmpty(sBJCLID)) return false;
            return CachedFlag(_tcpCache, "select 1 from XLXSBJCL where XLXSBJCL_JTZ='Y' and XLXSBJCL_BJCLID=:pBJCLID", sBJCLID);
        }
        /// <summary>
        /// 判断材料ID是否为铝材配
        /// </summary>
        /// <param name="sBJCLID"></param>
        /// <returns></returns>
        private bool IsLCP(string sBJCLID)
        {
            // A blank ID is never flagged. Otherwise the flag reflects XLXSBJCL_JLZ = 'Y', read
            // through the shared cache.
            if (string.IsNullOrEmpty(sBJCLID)) return false;
            return CachedFlag(_lcpCache, "select 1 from XLXSBJCL where XLXSBJCL_JLZ='Y' and XLXSBJCL_BJCLID=:pBJCLID", sBJCLID);
        }

        /// <summary>
        /// The cached answer of sSQL for sBJCLID, read and written under _tcpLcpLock.
        /// </summary>
        private static bool CachedFlag(Dictionary<string, bool> cache, string sSQL, string sBJCLID)
        {
            // Reads under the lock, runs the query with the lock released, then adds the result
            // under the lock. If two requests race, the first value stored is returned to both.
            // Entries are never removed, so a flag stays as first read for as long as the static
            // field lives.
            bool bCached;
            lock (_tcpLcpLock)
                if (cache.TryGetValue(sBJCLID, out bCached)) return bCached;
            bool b = ExistsRecordByParam(sSQL, "pBJCLID", sBJCLID);
            lock (_tcpLcpLock)
            {
                if (!cache.ContainsKey(sBJCLID)) cache.Add(sBJCLID, b);
                return cache[sBJCLID];
            }
        }

        /// <summary>
        /// 带参数判断记录是否存在
        /// </summary>
        private static bool ExistsRecordByParam(string sSQL, string sParamName, string sValue)
        {
            // Returns true when the parameterized query yields at least one row.
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add(sSQL);
            SQL.ParamByName(sParamName).Value = sValue;
            DataSet ds = DBERP.OpenDataSet(SQL);
            return ds.Tables[0].Rows.Count > 0;
        }
        
        /// <summary>
        /// Fills dicBJCL and dicBJCL_WL from the material IDs actually present in this document's
        /// 80 slots, reading their names in batches.
        /// </summary>
        private void LoadBJCLInfo(string sBJDID, TDatabase dberp)
        {
            // Does nothing once dicBJCL has entries, so dictionaries already filled by the grid
            // path are reused.
            if (dicBJCL.Count > 0) return;
            SqlBuilder sql = new SqlBuilder(dberp);

            StringBuilder sbSelect = new StringBuilder();
            sbSelect.AppendLine("SELECT ");
            for (int i = 1; i <= 80; i++)
            {
                if (i > 1) sbSelect.AppendLine(",");
                // Selects XLXSBJDCLCB_CLID01 through CLID80 for every cost row of the document.
                sbSelect.Append("XLXSBJDCLCB_CLID").Append(i.ToString().PadLeft(2, '0'));
            }
            sbSelect.AppendLine(" FROM XLXSBJDCLCB WHERE XLXSBJDCLCB_BJDID = :pBJDID");
            sql.Add(sbSelect.ToString());
            sql.ParamByName("pBJDID").Value = sBJDID;
            DataSet ds = dberp.OpenDataSet(sql);

            Dictionary<string, string> dicBjclID = new Dictionary<string, string>();
            Dictionary<string, string> dicBjclWLID = new Dictionary<string, string>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                for (int i = 1; i <= 80; i++)
                {
                    string sCLID = row["XLXSBJDCLCB_CLID" + i.ToString().PadLeft(2, '0')].ToString().Trim();
                    if (string.IsNullOrEmpty(sCLID)) continue;

                    // A value containing '|' is a mapped slot; its part before '|' is the material
                    // ID, which is also recorded as mapped. Blank values, and values with a blank
                    // part before '|', are skipped.
                    bool isMappingMaterial = sCLID.Contains("|");
                    string sLMID = isMappingMaterial ? sCLID.Split('|')[0] : sCLID;
                    if (string.IsNullOrEmpty(sLMID)) continue;

                    if (!dicBjclID.ContainsKey(sLMID))
                        dicBjclID.Add(sLMID, sLMID);

                    if (isMappingMaterial && !dicBjclWLID.ContainsKey(sLMID))
                        dicBjclWLID.Add(sLMID, sLMID);
                }
            }
            if (dicBjclID.Count == 0) return;
            List<string> bjclIds = new List<string>(dicBjclID.Keys);
            // IDs go into IN lists of at most 500 parameters. For example, 1200 IDs make batches
            // 0–499, 500–999 and 1000–1199, and parameter names restart at pID0 for each batch.
            int batchSize = 500;

            for (int batch = 0; batch < bjclIds.Count; batch += batchSize)
            {
                sql.Clear();
                sql.Add(" SELECT XLXSBJCL_BJCLID, XLXSBJCL_BJCLMC ");
                sql.Add(" FROM XLXSBJCL ");
                sql.Add(" WHERE XLXSBJCL_BJCLID IN (");

                int index = 0;
                int end = Math.Min(batch + batchSize, bjclIds.Count);
                for (int i = batch; i < end; i++)
                {
                    if (index > 0)
                        sql.Add(",");
                    string paramName = "pID" + index.ToString();
                    sql.Add(":" + paramName);
                    sql.ParamByName(paramName).Value = bjclIds[i];
                    index++;
                }

                sql.Add(") ");
                sql.Add(" ORDER BY XLXSBJCL_BJCLID ");
                DataSet dsTemp = dberp.OpenDataSet(sql);
                foreach (DataRow row in dsTemp.Tables[0].Rows)
                {
                    string idStr = row["XLXSBJCL_BJCLID"].ToString().Trim();
                    // Normalized as in GetSQLDataSet, so these keys match the slot values
                    // normalized there.
                    string sCLID = idStr.Replace("-", "_")
                        .Replace("（", "(").Replace("）", ")")
                        .Replace(")", "").Replace("(", "");

                    string sCLMC = row["XLXSBJCL_BJCLMC"].ToString().Trim();
                    if (!dicBJCL.ContainsKey(sCLID))
                    {
                        dicBJCL.Add(sCLID, sCLMC);
                        // Mapped status is looked up by the raw ID, because dicBjclWLID holds raw
                        // IDs, and it is stored under the normalized key.
                        if (dicBjclWLID.ContainsKey(idStr) && !dicBJCL_WL.ContainsKey(sCLID))
                            dicBJCL_WL.Add(sCLID, sCLMC);
                    }
                }
            }
        }
        /// <summary>
        /// A single lock object guards both static caches.
        /// </summary>
        private static readonly object _tcpLcpLock = new object();
        /// <summary>
        /// Static caches used by IsTCP and IsLCP, shared across all requests and guarded by
        /// _tcpLcpLock on read and write.
        /// </summary>
        private static Dictionary<string, bool> _tcpCache = new Dictionary<string, bool>();
        private static Dictionary<string, bool> _lcpCache = new Dictionary<string, bool>();

        /// <summary>
        /// Turns a 1-based column number into its Excel letters: 1 gives A, 26 gives Z, 27 gives
        /// AA, 52 gives AZ, 53 gives BA and 702 gives ZZ. Above 702 the leading part exceeds 26,
        /// and the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public static string GetLMZF(int i)
        {
            string sLMZF = "";
            Dictionary<int, string> dicLMZF = new Dictionary<int, string>();
            dicLMZF.Add(1, "A");
            dicLMZF.Add(2, "B");
            dicLMZF.Add(3, "C");
            dicLMZF.Add(4, "D");
            dicLMZF.Add(5, "E");
            dicLMZF.Add(6, "F");
            dicLMZF.Add(7, "G");
            dicLMZF.Add(8, "H");
            dicLMZF.Add(9, "I");
            dicLMZF.Add(10, "J");
            dicLMZF.Add(11, "K");
            dicLMZF.Add(12, "L");
            dicLMZF.Add(13, "M");
            dicLMZF.Add(14, "N");
            dicLMZF.Add(15, "O");
            dicLMZF.Add(16, "P");
            dicLMZF.Add(17, "Q");
            dicLMZF.Add(18, "R");
            dicLMZF.Add(19, "S");
            dicLMZF.Add(20, "T");
            dicLMZF.Add(21, "U");
            dicLMZF.Add(22, "V");
            dicLMZF.Add(23, "W");
            dicLMZF.Add(24, "X");
            dicLMZF.Add(25, "Y");
            dicLMZF.Add(26, "Z");
            dicLMZF.Add(0, "");
            dicLMZF.Add(-1, "");
            // Trace for 52: iDW is 2 and iYW is 0, so the zero-remainder branch takes letter 1 (A)
            // plus Z, giving AZ. For 28: iDW is 1 and iYW is 2, giving A plus B, or AB.
            int iDW = i / 26;
            int iYW = i % 26;
            if (iYW == 0) sLMZF = dicLMZF[iDW - 1] + "Z";
            else sLMZF = dicLMZF[iDW] + dicLMZF[iYW];


            return sLMZF;
        }

        /// <summary>
        /// Builds the list-price formula of a price table in terms of JGBJJ and factor IDs. It
        /// returns an empty string for tables that IsJGEJGB rejects.
        /// </summary>
        public static string GetBJJSGS(string sJGBID)
        {
            string sJGJSSJC = "";
            if (!XLBJDUtils.IsJGEJGB(sJGBID)) return sJGJSSJC;
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dbERP);
            SQL.Clear();
            SQL.Add("select XLXSJGB_JSGS from XLXSJGB where XLXSJGB_JGBID=:pJGBID ");
            SQL.ParamByName("pJGBID").Value = sJGBID;
            DataSet dsJSGS = dbERP.OpenDataSet(SQL);
            if (dsJSGS.Tables[0].Rows.Count > 0)
            {
                // A formula stored in XLXSJGB_JSGS is returned as it is; only a blank one is
                // assembled from the factor setup.
                sJGJSSJC = dsJSGS.Tables[0].Rows[0]["XLXSJGB_JSGS"].ToString().Trim();
            }
            if (sJGJSSJC.Equals(""))
            {
                DataSet dsJGBYZ = new System.Data.DataSet();
                XLBJDUtils.GetdsJGBYZ_JGE(sJGBID, ref dsJGBYZ);
                Dictionary<string, string> dicJSTJYZSJ = new Dictionary<string, string>();
                Dictionary<string, string> dicTJYZSJFS = new Dictionary<string, string>();
                string sYZJSFS = "";
                // Factor IDs are grouped by TJYZID and joined with '+', and each group takes the
                // JJFS of its first row. Any row with JJFS "SX" ends the method with an empty
                // formula.
                foreach (DataRow row in dsJGBYZ.Tables[0].Rows)
                {
                    string sTJYZID = row["XLXSTZYZ_TJYZID"].ToString().Trim();
                    string sYZID = row["XLXSJGBYZ_YZID"].ToString().Trim();
                    string sTJYZ_JSFSTemp = row["XLXSTZYZ_JJFS"].ToString().Trim();
                    if (sTJYZ_JSFSTemp.Equals("SX")) return sJGJSSJC;
                    if (sYZJSFS.Equals("")) sYZJSFS = sTJYZ_JSFSTemp;
                    if (!dicTJYZSJFS.ContainsKey(sTJYZID)) dicTJYZSJFS.Add(sTJYZID, sTJYZ_JSFSTemp);

                    if (dicJSTJYZSJ.ContainsKey(sTJYZID))
                    {
                        string sCCC = dicJSTJYZSJ[sTJYZID] + "+" + sYZID;
                        dicJSTJYZSJ[sTJYZID] = sCCC;
                    }
                    else
                        dicJSTJYZSJ.Add(sTJYZID, sYZID);
                }
                string sJD = "";
                string sKD = "";
                string sJJ = "";
                foreach (string sTJYZID in dicJSTJYZSJ.Keys)
                {
                    // JD groups multiply by (1+sum/100), KD groups divide by (1-sum/100), and JJ
                    // groups add the sum; groups of any other kind are left out. With a JD group
                    // JZ01,JZ02 and a JJ group JZ03, this gives "*(1+(JZ01+JZ02)/100.00)" and
                    // "+JZ03".
                    if (dicTJYZSJFS[sTJYZID].Equals("JD"))
                    {
                        sJD += "*(1+(" + dicJSTJYZSJ[sTJYZID] + ")/100.00)";
                    }
                    else if (dicTJYZSJFS[sTJYZID].Equals("JJ"))
                    {
                        sJJ += "+" + dicJSTJYZSJ[sTJYZID];
                    }
                    else if (dicTJYZSJFS[sTJYZID].Equals("KD"))
                    {
                        sKD += "/(1-(" + dicJSTJYZSJ[sTJYZID] + ")/100.00)";
                    }
                }
                sJGJSSJC = "JGBJJ";
                // With JJFirst_JGBYZ, the additions apply before the multipliers, giving
                // "(JGBJJ+JZ03)*(1+(JZ01+JZ02)/100.00)". Otherwise the result is
                // "JGBJJ*(1+(JZ01+JZ02)/100.00)+JZ03".
                if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                {
                    if (!sJJ.Equals(""))
                    {
                        sJGJSSJC += sJJ;
                        sJGJSSJC = "(" + sJGJSSJC + ")";
                    }
                    if (!sJD.Equals("")) sJGJSSJC += sJD;
                    if (!sKD.Equals("")) sJGJSSJC += sKD;
                }
                else
                {
                    if (!sJD.Equals("")) sJGJSSJC += sJD;
                    if (!sKD.Equals("")) sJGJSSJC += sKD;
                    if (!sJJ.Equals("")) sJGJSSJC += sJJ;

                }
            }

            return sJGJSSJC;
        }
        /// <summary>
        /// Writes the list price JGBBJ of the V_XSBJJSJGB rows for ID VnewID and document sBJDID,
        /// using a MERGE that derives factor multipliers from XLXSBJDJJYZ. dsJGBYZ must hold at
        /// least one row, since row 0 is read without a check. Rows of one TJYZID group must be
        /// adjacent, because a group is detected only by comparing each row with the previous one.
        /// </summary>
        public static void CalcUpdateJGBBJ(TDatabase dberp, SqlBuilder SQL, DataSet dsJGBYZ, int VnewID, string sBJDID, string sBJFLID, string sMXBH, string sJGBID, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, string sJGBIDS)
        {
            string sJGJSSJC = XLBJDUtils.GetJGBJSGS(sJGBID);
            //XLXSTZYZ_TJYS 取值说明
            //空表示动态计算的价格组
            //1表示参与联乘计算的动态定义价格组
            //3表示指定价格中需要整体替换的价格组
            //4表示定额/按系数动态定义中不参加计算的价格组
            //5表示需要进行加法计算的价格组
            //8表示整体替换的价格组
            string sYZC_DY1 = "", sYZC_XG1 = "";
            string sYZC_XG3 = "", sYZC_XG4 = "";
            string sYZC_XG5 = "", sYZC_XG8 = "";
            for (int i = 0; i < dsJGBYZ.Tables[0].Rows.Count; i++)
            {
                //动态计算
                if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))
                {
                    sYZC_DY1 = sYZC_DY1 + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                }
                //参与联乘计算的动态定义价格组
                else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("1"))
                {
                    sYZC_XG1 = sYZC_XG1 + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                }
                //3表示指定价格中需要整体替换的价格组
                else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("3"))
                {
                    sYZC_XG3 = sYZC_XG3 + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                }
                //4表示定额/按系数动态定义中不参加计算的价格组
                else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("4"))
                {
                    sYZC_XG4 = sYZC_XG4 + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                }
                //5表示需要进行加法计算的价格组
                else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("5"))
                {
                    sYZC_XG5 = sYZC_XG5 + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                }
                //8表示整体替换的价格组  
                else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("8"))
                {
                    sYZC_XG8 = sYZC_XG8 + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                }
            }
            sYZC_DY1 = sYZC_DY1.TrimEnd(',');
            sYZC_XG1 = sYZC_XG1.TrimEnd(',');
            sYZC_XG3 = sYZC_XG3.TrimEnd(',');
            sYZC_XG4 = sYZC_XG4.TrimEnd(',');
            sYZC_XG5 = sYZC_XG5.TrimEnd(',');
            sYZC_XG8 = sYZC_XG8.TrimEnd(',');

            //将计算式拆分后计算
            string sTemp1 = "1",
                   sTemp2 = "1",
                   sTemp3 = "0",
                   sTemp4 = "1",
                   sTemp5 = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim(), //FirstElement
                   sTemp6 = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim(); ;//FirstElement
            // Folds the groups into four expressions. JD becomes a product of (1+JDYZZ_g/100.0),
            // KD a chain of /(1-KDYZZ_g/100.0), and JJ a sum of JJYZZ_g. SX becomes factors of
            // 1/(1-x/100.0) for x >= 0 and (1+x/100.0) below 0, so an SX value of 10 gives about
            // 1.1111 and -10 gives 0.9. Each group is emitted when the next row starts a new
            // group, and the last group after the loop.
            for (int i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
            {
                if (!sTemp5.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))//与前一项-系数不同
                {
                    if (sTemp6.Equals("JD")) //前一项属性判定
                        sTemp1 = sTemp1 + "*(1+JDYZZ_" + sTemp5 + "/100.0)";
                    else if (sTemp6.Equals("KD")) //前一项属性判定
                        sTemp2 = sTemp2 + "/(1-KDYZZ_" + sTemp5 + "/100.0)";
                    else if (sTemp6.Equals("JJ"))//前一项属性判定
                        sTemp3 = sTemp3 + "+JJYZZ_" + sTemp5;
                    else if (sTemp6.Equals("SX"))
                        sTemp4 = sTemp4 + "*(case when SXYZZ_" + sTemp5 + ">=0 then 1/(1-SXYZZ_" + sTemp5 + "/100.0) else (1+SXYZZ_" + sTemp5 + "/100.0) end)";//前一项属性判定
                    sTemp5 = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    sTemp6 = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                }
            }
            //尾项计算-序列数据组织
            if (sTemp6.Equals("JD")) sTemp1 = sTemp1 + "*(1+JDYZZ_" + sTemp5 + "/100.0)"; //末尾项属性判定
            else if (sTemp6.Equals("KD")) sTemp2 = sTemp2 + "/(1-KDYZZ_" + sTemp5 + "/100.0)";  //末尾项属性判定
            else if (sTemp6.Equals("JJ")) sTemp3 = sTemp3 + "+JJYZZ_" + sTemp5;   //末尾项属性判定
            else if (sTemp6.Equals("SX")) sTemp4 = sTemp4 + "*(case when SXYZZ_" + sTemp5 + ">=0 then 1/(1-SXYZZ_" + sTemp5 + "/100.0) else (1+SXYZZ_" + sTemp5 + "/100.0) end)";  //末尾项属性判定


            SQL.Clear();
            SQL.Add(" merge into V_XSBJJSJGB tar ");
            SQL.Add(" using (  ");
            string sTemp = "";
            for (int i = 1; i <= 20; i++)
            {
                sTemp = sTemp + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
            }
            // The outer select exposes BJDID, BJDXH, the four combined expressions and the 20 raw
            // factor columns. Groups with any other JJFS get a QTYZZ alias in the inner select and
            // never enter these expressions.
            SQL.Add("select BJDID,BJDXH," + sTemp1 + " as JDYZZ," + sTemp2 + " as KDYZZ," + sTemp3 + " as JJYZZ," + sTemp4 + " as SXYZZ," + sTemp + " ");

            SQL.Add(" from ");
            SQL.Add("(");
            sTemp = "";
            for (int i = 1; i <= 20; i++)
            {
                sTemp = sTemp + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
            }
            SQL.Add(" select XLXSBJDJJYZ_BJDID as BJDID,XLXSBJDJJYZ_XH as BJDXH," + sTemp + ",");
            SQL.Add(" (");//JDYZZ
            // The inner select sums each group's YZZ columns, using the factor ID with "JZ"
            // removed as the column suffix. Rows JZ01 and JZ02 in JD group G1 and JZ03 in KD group
            // G2 give "(XLXSBJDJJYZ_YZZ01+XLXSBJDJJYZ_YZZ02) as JDYZZ_G1,(XLXSBJDJJYZ_YZZ03) as
            // KDYZZ_G2".
            SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}", dsJGBYZ.Tables[0].Rows[0]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
            sTemp5 = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim(); //FirstElement
            sTemp6 = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();   //FirstElement
            for (int i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
            {
                if (sTemp5.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                {
                    SQL.Add(string.Format("+XLXSBJDJJYZ_YZZ{0}", dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                }
                else
                {
                    if (sTemp6.Equals("JD")) SQL.Add(") as JDYZZ_" + sTemp5); //前一项属性特性
                    else if (sTemp6.Equals("KD")) SQL.Add(") as KDYZZ_" + sTemp5);//前一项属性特性
                    else if (sTemp6.Equals("JJ")) SQL.Add(") as JJYZZ_" + sTemp5);//前一项属性特性
                    else if (sTemp6.Equals("SX")) SQL.Add(") as SXYZZ_" + sTemp5);//前一项属性特性
                    else SQL.Add(") as QTYZZ_" + sTemp5);
                    sTemp5 = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    sTemp6 = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();//后一项属性赋值
                    SQL.Add(",(");
                    SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}", dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));

                }
            }
            if (sTemp6.Equals("JD")) SQL.Add(") as JDYZZ_" + sTemp5);  //末尾项属性特性
            else if (sTemp6.Equals("KD")) SQL.Add(") as KDYZZ_" + sTemp5);  //末尾项属性特性
            else if (sTemp6.Equals("JJ")) SQL.Add(") as JJYZZ_" + sTemp5);  //末尾项属性特性
            else if (sTemp6.Equals("SX")) SQL.Add(") as SXYZZ_" + sTemp5);  //末尾项属性特性
            else SQL.Add(") as QTYZZ_" + sTemp5);
            SQL.Add(" from XLXSBJDJJYZ");
            SQL.Add(" where XLXSBJDJJYZ_BJDID=:pBJDID ");
            SQL.Add(" ) a");
            SQL.Add(" )  sor ");
            // Target and source rows are matched by ID, document and BJDXH. The MERGE only updates
            // matched rows and inserts nothing.
            SQL.Add(" on( ");
            SQL.Add("     V_XSBJJSJGB_ID=:pID ");
            SQL.Add(" and V_XSBJJSJGB_BJDID=:pBJDID ");
            SQL.Add(" and V_XSBJJSJGB_BJDID=sor.BJDID ");
            SQL.Add(" and V_XSBJJSJGB_BJDXH=BJDXH ");
            SQL.Add(" ) ");
            SQL.Add(" when matched then update set ");
            // For sMXBH "JGB", the built-in formulas first round the base price to iXSWS places
            // and multiply by JGBYSJDZ, reading 0 as 1. For any other sMXBH, the built-in formulas
            // omit JGBYSJDZ and, except under C4, use the base price unrounded. Stored formulas
            // are identical in both branches.
            if (sMXBH == "JGB")
            {
                //字段修改
                if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                {
                    if (sJGJSSJC.Equals(""))
                    {
                        // JJFirst_JGBYZ decides whether the JJ sum is added before the multipliers
                        // or after them.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end)*{1},8))/{1}", iXSWS, Math.Pow(10, iXSWS)));
                            // Everything is computed on the absolute base price and the sign is
                            // restored here, so a base price of -5 gives a negative list price and
                            // 0 gives 0.
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end)*{1},8))/{1}", iXSWS, Math.Pow(10, iXSWS)));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                    }
                    else
                    {
                        // A stored formula from GetJGBJSGS replaces the built-in one: "JZ" becomes
                        // "XLXSBJDJJYZ_YZZ", and "JGBJJ" becomes the rounded absolute base price.
                        // For iXSWS 2, "JGBJJ*(1+JZ02/100)" reads
                        // "abs(RoundFix(V_XSBJJSJGB_JGBJJ,2))*(1+XLXSBJDJJYZ_YZZ02/100)".
                        SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0}*{1},8))/{1}", sJGJSSJC.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), Math.Pow(10, iXSWS)));
                        SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                    }
                }
                else if (sJSBLFS.Equals("C3"))//C3表示截取
                {
                    // C3 applies RoundFix at iXSWS places, then rounds up to the next multiple of
                    // 10. For example, 123.4 becomes 12.34 after dividing by 10, CEILING gives 13,
                    // and 13 times 10 is 130.
                    if (sJGJSSJC.Equals(""))
                    {
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end),{0})/10)*10", iXSWS.ToString().Trim()));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                        else
                        {
                            SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end),{0})/10)*10", iXSWS.ToString().Trim()));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                    }
                    else
                    {
                        SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0},{1})/10)*10", sJGJSSJC.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS.ToString().Trim()));
                        SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                    }
                }
                else//C4
                {
                    // C4, meaning any sJSBLFS other than C1, C2 or C3, keeps the value through
                    // RoundFix at iXSWS places without rounding up.
                    if (sJGJSSJC.Equals(""))
                    {
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            SQL.Add("V_XSBJJSJGB_JGBBJ=(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)," + 
                                iXSWS + ")*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end))");
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                        else
                        {
                            SQL.Add("V_XSBJJSJGB_JGBBJ=(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),"+
                                iXSWS + ")*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end))");
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                    }
                    else
                    {
                        SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix({0},{1})", sJGJSSJC.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS));
                        SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                    }
                }
            }
            else
            {
                //字段修改
                if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                {
                    if (sJGJSSJC.Equals(""))
                    {
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                    }
                    else
                    {
                        SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0}*{1},8))/{1}", sJGJSSJC.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), Math.Pow(10, iXSWS)));
                        SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                    }
                }
                else if (sJSBLFS.Equals("C3"))//C3表示截取
                {
                    if (sJGJSSJC.Equals(""))
                    {
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                        else
                        {
                            SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                    }
                    else
                    {
                        SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0},{1})/10)*10", sJGJSSJC.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS.ToString().Trim()));
                        SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                    }
                }
                else//C4
                {
                    if (sJGJSSJC.Equals(""))
                    {
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})", iXSWS));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix(abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0})", iXSWS));
                            SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                        }
                    }
                    else
                    {
                        SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix({0},{1})", sJGJSSJC.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS));
                        SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
                    }
                }
            }
            // pID selects the target rows, and pBJDID is shared by the subquery filter and the ON
            // clause.
            SQL.ParamByName("pID").Value = VnewID;
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
        }
        /// <summary>
        /// Adds a bound text column with a read-only extended descriptor. Every overload appends
        /// its BoundField to Columns but inserts its descriptor at index 0 of ColumnsEx, so
        /// ColumnsEx lists descriptors newest first.
        /// </summary>
        private void AddColumn(string sDataField, string HeadText, int Width, TEditType CheckBox)
        {
            BoundField bc = new BoundField();
            bc.DataField = sDataField;
            bc.HeaderText = HeadText;
            bc.ItemStyle.Width = Width;
            bc.HeaderStyle.Width = Width;
            grdXLBJDMX.Columns.Add(bc);

            gtGridView_Column gcol = new gtGridView_Column();
            gcol.DataField = sDataField;
            gcol.EditType = TEditType.etReadOnlyText;
            grdXLBJDMX.ColumnsEx.Insert(0, gcol);
        }

        /// <summary>
        /// Adds a text column whose extended descriptor allows text editing and shows hints. Most
        /// label and ID columns use this overload.
        /// </summary>
        private void AddColumn(string sDataField, string HeadText, int Width)
        {
            BoundField bc = new BoundField();
            bc.DataField = sDataField;
            bc.HeaderText = HeadText;
            bc.ItemStyle.Width = Width;
            bc.HeaderStyle.Width = Width;
            grdXLBJDMX.Columns.Add(bc);

            gtGridView_Column gcol = new gtGridView_Column();
            gcol.DataField = sDataField;
            gcol.EditType = TEditType.etText;
            gcol.ShowHint = true;
            grdXLBJDMX.ColumnsEx.Insert(0, gcol);
        }
        /// <summary>
        /// Adds a text column like the overload above, plus a horizontal alignment; the 450-column
        /// cap uses it to add the centred action column.
        /// </summary>
        private void AddColumn(string sDataField, string HeadText, int Width, HorizontalAlign Align)
        {
            BoundField bc = new BoundField();
            bc.DataField = sDataField;
            bc.HeaderText = HeadText;
            bc.ItemStyle.Width = Width;
            bc.ItemStyle.HorizontalAlign = Align;
            bc.HeaderStyle.Width = Width;
            grdXLBJDMX.Columns.Add(bc);

            gtGridView_Column gcol = new gtGridView_Column();
            gcol.DataField = sDataField;
            gcol.EditType = TEditType.etText;
            gcol.ShowHint = true;
            grdXLBJDMX.ColumnsEx.Insert(0, gcol);
        }

        /// <summary>
        /// Adds a numeric column, right-aligned, whose descriptor carries NumberDecimalPlace. All
        /// price, quantity and cost columns go through this overload.
        /// </summary>
        private void AddColumn(string sDataField, string HeadText, int NumberDecimalPlace, int Width)
        {
            BoundField bc = new BoundField();
            bc.DataField = sDataField;
            bc.HeaderText = HeadText;
            bc.ItemStyle.Width = Width;
            bc.HeaderStyle.Width = Width;
            bc.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            grdXLBJDMX.Columns.Add(bc);

            gtGridView_Column gcol = new gtGridView_Column();
            gcol.DataField = sDataField;
            gcol.EditType = TEditType.etNumber;
            gcol.ShowHint = true;
            gcol.NumberDecimalPlace = NumberDecimalPlace;
            grdXLBJDMX.ColumnsEx.Insert(0, gcol);
        }
        /// <summary>
        /// Adds a date column whose width is 125 for second-level date-times (dtetSec) and 72 for
        /// every other kind.
        /// </summary>
        private void AddColumn(string sDataField, string HeadText, TDateTimeEditKinds DateTimeKind)
        {
            BoundField bc = new BoundField();
            bc.DataField = sDataField;
            bc.HeaderText = HeadText;
            bc.ItemStyle.Width = (DateTimeKind == TDateTimeEditKinds.dtetSec) ? 125 : 72;
            bc.HeaderStyle.Width = (DateTimeKind == TDateTimeEditKinds.dtetSec) ? 125 : 72;
            grdXLBJDMX.Columns.Add(bc);

            gtGridView_Column gcol = new gtGridView_Column();
            gcol.DataField = sDataField;
            gcol.EditType = TEditType.etDate;
            gcol.DateTimeEditKins = DateTimeKind;
            grdXLBJDMX.ColumnsEx.Insert(0, gcol);
        }
    }
}
