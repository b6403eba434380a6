/*
 * Shows one sales quotation's detail lines in a grid that cannot be edited, grouped into subtotal
 * rows and one grand-total row, with summary boxes for totals and rates above it. Page_Load sets
 * defaults and calls InitControl, which shows, hides and renames columns and labels from PageParam
 * flags. Every query or page change calls GetQuerySql. GetQuerySql builds one UNION ALL statement
 * for the chosen grouping mode HZFS and runs it once to fill the summary boxes. It then compares
 * the computed rates with the rates stored on the quote header (read by GetBJDLRL) and returns the
 * same text for the grid to bind. GetQuerySql_HZFS4 and GetQuerySql_WGXJ add subtotal branches for
 * lines whose XLXSBJDMX_WGCPBZ is 'Y'. moduleGV_RowDataBound then clears cells on aggregate rows
 * and turns cell 21 into a share of txtZJE, so the totals must be filled before the grid binds.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using System.Data;
using System.Drawing;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW.N_Utility;
using BraraRia.N_MISPRO.Data;
using System.Text;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Hands its grid, entity and query entity to SingleGridBase in Page_Load, then overrides the
    /// base's query, paging and row-bound hooks. Because of those overrides, every refresh rebuilds
    /// the SQL from the current query-entity values instead of using a stored statement.
    /// </summary>
    public class XLBJD_BJLRList : SingleGridBase
    {
        /// <summary>
        /// Summary label and number pairs above the grid. GetQuerySql zeroes most of the number
        /// boxes and then fills them from the grand-total row. InitControl and HidJSLM set which
        /// pairs are visible. lblLRL, lblCLCBLRL, lblZDXJLRL and lblBJLJJCL turn red when a rate
        /// the query computes differs from the rate stored on the quote header.
        /// </summary>
        protected gtLabel lblCLCBZJE;
        protected gtLabel lblBJDHQCLCBZJE;
        protected gtNumTextBox txtCLCBZJE;
        protected gtNumTextBox txtBJDHQCLCBZJE;
        protected gtLabel lblCPJJZJE;
        protected gtNumTextBox txtCPJJZJE;
        protected gtLabel lblZJE;
        protected gtNumTextBox txtZJE;
        protected gtLabel lblZDXJZJE;
        protected gtNumTextBox txtZDXJZJE;
        protected gtLabel lblBJLJJCL;
        protected gtNumTextBox txtBJLJJCL;
        protected gtLabel lblBJLJ;
        protected gtLabel lblLRL;
        protected gtNumTextBox txtLRL;
        protected gtLabel lblLRLP;
        protected gtLabel lblCLCBLRL;
        protected gtNumTextBox txtCLCBLRL;
        protected gtLabel lblCLCBLRLLP;
        protected gtLabel lblZDXJLRL;
        protected gtNumTextBox txtZDXJLRL;
        protected gtLabel lblZDXJLRLP;
        /// <summary>
        /// The grid's column order comes from its markup. moduleGV_RowDataBound reads and writes
        /// cells by position (3, 12, 14, 16, 19, 21 and 25), so moving columns changes which values
        /// those steps clear or convert.
        /// </summary>
        protected gtGridView grdGrid;

        /// <summary>
        /// Entity the grid binds through. GetQuerySql's text is placed in EntityTable.QuerySelSql,
        /// and GetQuerySql also loads entity.Param with the quote id for the :XLXSBJDMX_BJDID
        /// placeholder.
        /// </summary>
        private CableQuoteEntry entity = new CableQuoteEntry();
        /// <summary>
        /// Query-condition entity. Its HZFS field picks the grouping mode. XSMX and XSXJ decide
        /// whether the detail and subtotal branches return rows, and WGXJ adds the purchased-goods
        /// subtotal in the modes other than 4.
        /// </summary>
        private PriceDiffQueryDefs queryentity = new PriceDiffQueryDefs();
        /// <summary>
        /// Decimal places for the five price columns. It stays 5 when option BJU002 is empty, and
        /// Page_Load limits it to 0..8 before InitControl applies it.
        /// </summary>
        private int iXSWS = 5;
        /// <summary>
        /// Typed access to the page's master so Page_Load can hand it to CurMaster. The cast throws
        /// InvalidCastException if the page runs under a master of another type.
        /// </summary>
        public MasterSingleGrid Master
        {
            get
            {
                return (MasterSingleGrid)this.Page.Master;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The page's identifiers, grid, entity and query entity are registered first because
            // InitControl disables buttons through CurMaster and the rest of the load reads
            // CurQueryEntity.
            this.UMID = 100860174;
            this.UMName = "线缆销售报价单价差";
            CurMaster = this.Master;
            ModuleGV = grdGrid;
            CurEntity = entity;
            CurQueryEntity = queryentity;
            sQueryURLTarget = "XLBJD_BJLRQuery.aspx";
            PageHeight = 600;
            PageWidth = 750;

            // GetOption is called twice with the same arguments. An empty result keeps the default
            // 5, and any other value is converted and then limited, so "10" becomes 8 and "-3"
            // becomes 0.
            iXSWS = string.IsNullOrEmpty(GetOption(100860001, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860001, "BJU002"));
            if (iXSWS < 0) iXSWS = 0;
            if (iXSWS > 8) iXSWS = 8;
               

            // Runs after iXSWS is final because it copies iXSWS into the columns'
            // NumberDecimalPlace. It runs on every request, so column visibility and headers are
            // rebuilt from PageParam each time.
            InitControl();

            // First-load defaults: grouping mode 1 (the mode GetQuerySql heads as 产品目录), with the
            // detail and subtotal branches switched on. On postbacks these values are not
            // reapplied.
            if (!Page.IsPostBack)
            {
                this.CurQueryEntity.FieldByName("HZFS").Value = "1";
                this.CurQueryEntity.FieldByName("XSMX").Value = "True";
                this.CurQueryEntity.FieldByName("XSXJ").Value = "True";
            }
            // The BJLY column follows the same XSMX switch that empties the detail branch,
            // compared as TRUE in any letter case. With no detail rows shown, its column is
            // hidden.
            this.InitEntityByCondition();
            grdGrid.FindColumnByFieldName("XLXSBJDMX_BJLY").Visible = false;
            if (this.CurQueryEntity.FieldByName("XSMX").Value.ToString().Trim().ToUpper().Equals("TRUE"))
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_BJLY").Visible = true;



            InitPage();

            // Returning false from the client double-click handler cancels the grid's double-click
            // action, in line with the view and edit buttons being disabled in InitControl.
            ModuleGV.OnClientDblClick = "return false;";
            if (!Page.IsPostBack)
            {
                // Only the first load queries here. Later requests rebuild the grid through
                // Master_OnStandardQuery or moduleGV_PageIndexChanging.
                Master_OnStandardQuery(null, null);
            }

        }

        /// <summary>
        /// Refreshes the conditions and runs the base's standard query handling, then replaces the
        /// SQL with GetQuerySql's text and binds. GetQuerySql must run before GridDataBind for
        /// three reasons: it fills txtZJE, which moduleGV_RowDataBound divides by; it loads
        /// entity.Param with the quote id; and it sets the HZFS column header.
        /// </summary>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            InitEntityByCondition();
            base.Master_OnStandardQuery(sender, e);

            entity.EntityTable.QuerySelSql = GetQuerySql();
            entity.GridDataBind(grdGrid,tSession);
        }

        /// <summary>
        /// Adjusts each data row after binding. Aggregate rows lose some cells, subtotal rows are
        /// coloured light blue, and cell 21's amount becomes a percentage of the grand total held
        /// in txtZJE.
        /// </summary>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                //小计处理
                if(e.Row.Cells[3].Text.ToString().Trim().Contains("小计") || e.Row.Cells[3].Text.ToString().Trim().Contains("合计"))
                {
                    // Rows are recognised by the text in cell 3. Rows containing 小计 (the subtotal
                    // suffix the query appends) get the background colour; rows containing 合计 (the
                    // grand-total label) do not. Both kinds have cells 12, 14, 16, 19 and 25
                    // cleared, whatever the aggregate branches summed into them.
                    if (e.Row.Cells[3].Text.ToString().Trim().Contains("小计"))
                        e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#87CEFA");

                    e.Row.Cells[12].Text = "";
                    e.Row.Cells[14].Text = "";
                    e.Row.Cells[16].Text = "";
                    e.Row.Cells[19].Text = "";
                    e.Row.Cells[25].Text = "";
                }
                //金额占比处理
                double dBJJEZB = 0;
                // The guard on txtZJE avoids dividing by zero when the quote has no total. For
                // example, a cell reading 2500 with txtZJE at 10000 gives RoundX(0.25, 4) = 0.25,
                // which format P shows as about 25.00%. A zero or negative share leaves the cell
                // empty.
                if (this.txtZJE.Value > 0)
                {
                    dBJJEZB = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.Row.Cells[21].Text.Trim()) / this.txtZJE.Value, 4);
                }
                if (dBJJEZB > 0)
                    e.Row.Cells[21].Text = dBJJEZB.ToString("P");
                else e.Row.Cells[21].Text = "";
            }
            // The base handler runs last, so it sees the cell texts as this override left them.
            base.moduleGV_RowDataBound(sender, e);
        }                           

        /// <summary>
        /// Paging rebinds through the base, so the SQL is rebuilt first from the current
        /// conditions. Calling GetQuerySql also reruns its total query and refreshes the summary
        /// boxes and label colours.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            InitEntityByCondition();
            entity.EntityTable.QuerySelSql = GetQuerySql();
           
            // Clearing the selection stops the row index selected on the old page from selecting
            // the row at the same position on the new page.
            ModuleGV.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);

           
        }

        /// <summary>
        /// Shapes the page from PageParam in a fixed order: disable master buttons, hide key
        /// columns, set decimals, apply the Y flags, apply the empty-JCLLX override, apply
        /// HidJSLMList, then rename labels and headers. Later blocks overwrite earlier ones, so
        /// moving a block changes the result.
        /// </summary>
        private void InitControl()
        {

            // sJCLLX is compared with an empty string further down to hide the JGBBJJCL figures
            // when no JCLLX is given.
            string sJCLLX = this.PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = this.PageParam.GetRTrimString("LJJCLLX");
           

            // With every master button off, the page offers no new, copy, edit, delete, workflow
            // or view action on these rows.
            CurMaster.EnableNewBtn = false;
            CurMaster.EnableCopyBtn = false;
            CurMaster.EnableEditBtn = false;
            CurMaster.EnableDeleteBtn = false;
            CurMaster.EnableWorkflowBtn = false;
            CurMaster.EnableViewBtn = false;

            // These identity and ordering columns stay in the result set but are hidden. BJLJJCL
            // also starts hidden and is shown only by the XSBJLJJCL flag further down.
            grdGrid.FindColumnByFieldName("XLXSBJDMX_BJDID").Visible = false;
            grdGrid.FindColumnByFieldName("XLXSBJDMX_XH").Visible = false;
            grdGrid.FindColumnByFieldName("OLD_XLXSBJDMX_XH").Visible = false;
            grdGrid.FindColumnByFieldName("BJLJJCL").Visible = false;

            // All five price columns share the iXSWS precision, for example 5 places by default or
            // 2 when BJU002 is "2". No other column's precision is changed here.
            grdGrid.FindColumnExByFieldName("XLXSBJDMX_BJDHQCLCB").NumberDecimalPlace = iXSWS;
            grdGrid.FindColumnExByFieldName("XLXSBJDMX_CLCB").NumberDecimalPlace = iXSWS;
            grdGrid.FindColumnExByFieldName("XLXSBJDMX_JGBBJ").NumberDecimalPlace = iXSWS;
            grdGrid.FindColumnExByFieldName("XLXSBJDMX_CPBJ").NumberDecimalPlace = iXSWS;
            grdGrid.FindColumnExByFieldName("XLXSBJDMX_ZDXJ").NumberDecimalPlace = iXSWS;

            //行情料价
            if(PageParam.GetRTrimString("XSBJDHQLJ").Equals("Y"))
            {
                 // Only the exact text Y in XSBJDHQLJ shows the 行情料价 column, its amount column and
                 // the matching summary pair. Any other value hides all four.
                 lblBJDHQCLCBZJE.Visible = true;
                txtBJDHQCLCBZJE.Visible = true;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = true; //行情料价
                grdGrid.FindColumnByFieldName("BJDHQCLCBJE").Visible = true;    //行情料价金额
            }
            else
            {
                lblBJDHQCLCBZJE.Visible = false;
                txtBJDHQCLCBZJE.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false; //行情料价
                grdGrid.FindColumnByFieldName("BJDHQCLCBJE").Visible = false;    //行情料价金额
            }

            //材料成本
            if(PageParam.GetRTrimString("XSLJ").Trim().Equals("Y"))
            {
                // Unlike the other flags, XSLJ also has leading spaces removed by Trim, so " Y"
                // counts as Y here but not in the other checks.
                lblCLCBZJE.Visible = true;
                txtCLCBZJE.Visible = true;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = true;             //材料成本
                grdGrid.FindColumnByFieldName("CLCBJE").Visible = true;     //材料成本金额
            }
            else
            {
                lblCLCBZJE.Visible = false;
                txtCLCBZJE.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;             //材料成本
                grdGrid.FindColumnByFieldName("CLCBJE").Visible = false;     //材料成本金额
            }

            //表价
            if(PageParam.GetRTrimString("XSJCL").Equals("Y"))
            {
                // XSJCL controls the LRL summary pair with its percent label and the JGBBJJCL and
                // JGBBJJCE columns. An empty JCLLX below can still hide them after this block
                // shows them.
                lblLRL.Visible = true;
                txtLRL.Visible = true;
                lblLRLP.Visible = true;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = true;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = true;
            }
            else
            {
                lblLRL.Visible = false;
                txtLRL.Visible = false;
                lblLRLP.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = false;
            }

            if (PageParam.GetRTrimString("XSLJJCL").Equals("Y"))
            {
                // XSLJJCL controls the CLCBLRL summary figures and the XLXSBJDMX_CLCBJCL column
                // that GetQuerySql fills from its LJJCLLX formulas.
                lblCLCBLRL.Visible = true;
                txtCLCBLRL.Visible = true;
                lblCLCBLRLLP.Visible = true;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = true;
            }
            else
            {
                lblCLCBLRL.Visible = false;
                txtCLCBLRL.Visible = false;
                lblCLCBLRLLP.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = false;
            }

            if (PageParam.GetRTrimString("XSZDXJ").Equals("Y"))
            {
                // XSZDXJ shows or hides every ZDXJ figure together: the unit column, the amount
                // column, the rate column and both summary pairs.
                lblZDXJZJE.Visible = true;
                txtZDXJZJE.Visible = true;
                lblZDXJLRL.Visible = true;
                txtZDXJLRL.Visible = true;
                lblZDXJLRLP.Visible = true;

                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = true;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJZJE").Visible = true; 
                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = true;
            }
            else
            {
                lblZDXJZJE.Visible = false;
                txtZDXJZJE.Visible = false;
                lblZDXJLRL.Visible = false;
                txtZDXJLRL.Visible = false;
                lblZDXJLRLP.Visible = false;

                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJZJE").Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false;
            }
            //无价格表的情况下
            if (sJCLLX.Equals(""))
            {
                // This runs after the XSJCL block, so an empty JCLLX hides these figures even when
                // XSJCL is Y. GetQuerySql still computes the rate through its default JCLLX
                // formula.
                lblLRL.Visible = false;
                txtLRL.Visible = false;
                lblLRLP.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = false;
            }

            //报价料价价差率
            if (PageParam.GetRTrimString("XSBJLJJCL").Equals("Y"))
            {
                // There is no else branch. Without the flag, the BJLJJCL column stays hidden from
                // the start of this method, and the label, box and lblBJLJ keep whatever
                // visibility they already had.
                lblBJLJJCL.Visible = true;
                txtBJLJJCL.Visible = true;
                lblBJLJ.Visible = true;
                grdGrid.FindColumnByFieldName("BJLJJCL").Visible = true;
            }

            if (PageParam.ContainsKey("HidJSLMList"))
            {
                // HidJSLM runs after every flag block, so a column named in HidJSLMList stays
                // hidden even when its flag is Y.
                HidJSLM(PageParam.GetRTrimString("HidJSLMList"));
            }

            // Fixed caption applied at the end of this method to the BJLJJCL label and column
            // header.
            string sBJLJJCLMC = "表价料价价差率";
            if (PageParam.ContainsKey("JGBBJBM"))
            {
                // A non-empty JGBBJBM becomes the prefix of the JGBBJ-related captions. For a
                // value X, the XLXSBJDMX_JGBBJ header reads X, CPJJJE reads X金额, and lblLRL reads
                // X价差率：.
                string sJGBBJBM = PageParam.GetRTrimString("JGBBJBM");
                if (!string.IsNullOrEmpty(sJGBBJBM))
                {
                    lblBJLJJCL.Text = sJGBBJBM + "料价价差率：";
                    lblCPJJZJE.Text = sJGBBJBM + "总金额：";
                    lblLRL.Text = sJGBBJBM + "价差率：";
                    grdGrid.FindColumnByFieldName("BJLJJCL").HeaderText = sJGBBJBM + "料价价差率(%)";
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").HeaderText = sJGBBJBM;
                    grdGrid.FindColumnByFieldName("CPJJJE").HeaderText = sJGBBJBM + "金额";
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").HeaderText = sJGBBJBM + "价差率(%)";
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").HeaderText = sJGBBJBM + "价差额";
                }
            }

            if (PageParam.ContainsKey("BJDHQLJBM"))
            {
                // BJDHQLJBM renames the two 行情料价 columns the same way, as the name itself and the
                // name followed by 金额.
                string sBJDHQLJBM = PageParam.GetRTrimString("BJDHQLJBM");
                if (!string.IsNullOrEmpty(sBJDHQLJBM))
                {
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").HeaderText = sBJDHQLJBM;
                    grdGrid.FindColumnByFieldName("BJDHQCLCBJE").HeaderText = sBJDHQLJBM + "金额";
                }
            }

            // Because this runs after the JGBBJBM block, the BJLJJCL label and column header
            // always end with the fixed sBJLJJCLMC caption, replacing the JGBBJBM-based text set
            // for them above.
            lblBJLJJCL.Text = sBJLJJCLMC + "：";
            grdGrid.FindColumnByFieldName("BJLJJCL").HeaderText = sBJLJJCLMC + "(%)";

            if (PageParam.ContainsKey("BJBM"))
            {
                // A non-empty BJBM renames lblZJE and the CPBJ, BJJE and BJJEZB headers, so a
                // value Y gives headers Y, Y金额 and Y金额占比.
                string sBJBM = PageParam.GetRTrimString("BJBM");
                if (!string.IsNullOrEmpty(sBJBM))
                {
                    lblZJE.Text = sBJBM + "总金额：";
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").HeaderText = sBJBM;
                    grdGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").HeaderText = sBJBM + "金额";
                    grdGrid.FindColumnByFieldName("BJJEZB").HeaderText = sBJBM + "金额占比";
                }
            }
        }

        /// <summary>
        /// Builds the grid SQL as a UNION ALL in this order: detail rows, group subtotal rows, an
        /// optional purchased-goods subtotal, and one grand-total row. It also runs that SQL to
        /// fill the summary boxes, then returns the text. Every branch must list the same columns
        /// in the same order. Mode 4 adds px2 to all its branches, including the one from
        /// GetQuerySql_HZFS4, so adding a column means editing every branch in all three builders.
        /// </summary>
        private string GetQuerySql()
        {
            string sParam;
            // sBJDID is bound as a parameter, not pasted into the text. Every subquery and branch
            // reuses the same :XLXSBJDMX_BJDID placeholder, so one value serves them all.
            string sBJDID = this.PageParam.GetRTrimString("BJDID");
            string sXHList = this.PageParam.GetRTrimString("XHList");
          

            // XHList narrows every branch to the given line numbers. Each element goes through
            // StrToInt before it is joined, so "3, 7" becomes " and XLXSBJDMX_XH in(3,7) ". An
            // empty list leaves the filter out.
            string sXHWhere = "";
            if (!sXHList.Equals(""))
                sXHWhere = " and XLXSBJDMX_XH in(" + string.Join(",", sXHList.Split(',').Select(sXH => CMISproConvert.StrToInt(sXH.Trim()))) + ") ";
            string sJCLLX = this.PageParam.GetRTrimString("JCLLX");
            string sLJJCLLX = this.PageParam.GetRTrimString("LJJCLLX");
            string sZDXJJCLLX = this.PageParam.GetRTrimString("ZDXJJCLLX");

            // A flag counts as set only when its value reads TRUE in any letter case. XSMX off
            // empties the detail branch, XSXJ off empties the group subtotals, and WGXJ on adds
            // the purchased subtotal in modes other than 4.
            bool bXSMX = this.CurQueryEntity.FieldByName("XSMX").Value.ToString().Trim().ToUpper().Equals("TRUE");
            bool bXSXJ = this.CurQueryEntity.FieldByName("XSXJ").Value.ToString().Trim().ToUpper().Equals("TRUE");
            bool bWGXJ = this.CurQueryEntity.FieldByName("WGXJ").Value.ToString().Trim().ToUpper().Equals("TRUE");
            string sHZFS = this.CurQueryEntity.FieldByName("HZFS").Value.ToString().Trim();

            // These two material ids come from XLBJDUtils.GetQuoteConfigByMdId and stay empty when
            // the config has none. Only mode 3 uses them, to label each model's XLXHB_DTCLID as
            // 铜产品, 铝产品 or 其他产品.
            string sTDTGSCLID = "";    //铜带
            string sLDTGSCLID = "";    //铝带

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            QuoteSettings oXLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860063);

            if (!string.IsNullOrEmpty(oXLXSBJPZXX.TopPartsMaterialId))
                sTDTGSCLID = oXLXSBJPZXX.TopPartsMaterialId;

            if (!string.IsNullOrEmpty(oXLXSBJPZXX.LowerPartsMaterialId))
                sLDTGSCLID = oXLXSBJPZXX.LowerPartsMaterialId;

            StringBuilder sbSQL = new StringBuilder();
            // Sets the HZFS column header to the grouping name. Mode 4 is not listed, so like any
            // unknown mode it gets the generic 汇总栏目 header.
            if (sHZFS.Equals("1"))
            {
                grdGrid.FindColumnByFieldName("HZFS").HeaderText = "产品目录";
            }
            else if (sHZFS.Equals("2"))
                grdGrid.FindColumnByFieldName("HZFS").HeaderText = "产品用途";
            else if (sHZFS.Equals("3"))
                grdGrid.FindColumnByFieldName("HZFS").HeaderText = "产品用途+铜铝产品";
            else if (sHZFS.Equals("5"))
                grdGrid.FindColumnByFieldName("HZFS").HeaderText = "包号+产品目录";
            else grdGrid.FindColumnByFieldName("HZFS").HeaderText = "汇总栏目";

            // Modes 1, 4 and 5 group lines by the product catalog resolved for each line's model.
            // Every other mode, including 2 and 3, takes the usage-based branch in the else part.
            if (sHZFS.Equals("1") || sHZFS.Equals("4") || sHZFS.Equals("5"))
            {
                if(sHZFS.Equals("4"))
                {
                    // Mode 4 adds px2 so non-purchased lines (px2 0) sort before purchased ones
                    // (px2 1), and all purchased lines share the single label 外购. A NULL
                    // XLXSBJDMX_WGCPBZ fails the <>'Y' test, so such a line gets px2 1.
                    sbSQL.AppendLine("select 0 as px0, 0 as px1,case when XLXSBJDMX_WGCPBZ<>'Y' then 0 else 1 end as px2 ,");
                    sbSQL.AppendLine("  case when XLXSBJDMX_WGCPBZ<>'Y' then (case when isnull(XLXSCPML_CPMLID,' ')=' ' then ' ' else rtrim(isnull(XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(XLXSCPML_CPMLMC,' ')||'|'||'非外购') end ) else '外购' end as HZFS, ");
                }
                else if (sHZFS.Equals("5"))
                {
                    // Mode 5 labels each line as FBH|catalog id|catalog name and falls back to
                    // XLXSBJDMX_FBH alone when no catalog is resolved.
                    sbSQL.AppendLine("select 0 as px0, 0 as px1,");
                    sbSQL.AppendLine("   case when isnull(XLXSCPML_CPMLID,' ')=' ' then XLXSBJDMX_FBH else rtrim(isnull(XLXSBJDMX_FBH,' '))||'|'||rtrim(isnull(XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(XLXSCPML_CPMLMC,' ')) end as HZFS, ");
                }
                else 
                {
                    // Mode 1 labels each line as catalog id|catalog name, or a single space when
                    // no catalog is resolved, so unresolved lines group under that space.
                    sbSQL.AppendLine("select 0 as px0, 0 as px1,");
                    sbSQL.AppendLine("   case when isnull(XLXSCPML_CPMLID,' ')=' ' then ' ' else rtrim(isnull(XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(XLXSCPML_CPMLMC,' ')) end as HZFS, ");
                }
                // ID and name pairs are joined with '|' for display. Each amount column multiplies
                // quantity by a unit figure: XLXSBJDMX_BJSL 10 and XLXSBJDMX_CLCB 8.5 give CLCBJE
                // 85. BJJEZB repeats XLXSBJDMX_BJJE.
                sbSQL.AppendLine(" XLXSBJDMX_BJDID,XLXSBJDMX_XSSX,XLXSBJDMX_XH, XLXSBJDMX_XH as OLD_XLXSBJDMX_XH, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID, ");
                sbSQL.AppendLine(" rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC) as XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,");
                sbSQL.AppendLine(" XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ, XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ as CPJJJE,XLXSBJDMX_CPBJ,XLXSBJDMX_BJJE,XLXSBJDMX_BJJE as BJJEZB, ");
                sbSQL.AppendLine(" XLXSBJDMX_CLCB,XLXSBJDMX_BJSL*XLXSBJDMX_CLCB as CLCBJE, XLXSBJDMX_BJDHQCLCB, XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB as BJDHQCLCBJE,  ");
                sbSQL.AppendLine("       XLXSBJDMX_JGBBJLJJCL as BJLJJCL, ");
                sbSQL.AppendLine(" XLXSBJDMX_JGBBJJCL, XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLCBJCL,XLXSBJDMX_ZDXJ,XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ as XLXSBJDMX_ZDXJZJE,XLXSBJDMX_ZDXJJCL");
                // Maps the four XLXSBJDMX_BJLY codes to display names; any other code, including
                // NULL, shows a single space.
                sbSQL.AppendLine(" ,case when XLXSBJDMX_BJLY= 'JGBHQLJ' then '价格表行情料价' when XLXSBJDMX_BJLY='BJDHQLJ' then '报价单行情料价' when XLXSBJDMX_BJLY='SSJGBBJ' then '手输表价' when XLXSBJDMX_BJLY='JGBBJ' then '价格表表价' else ' ' end as XLXSBJDMX_BJLY ");
                sbSQL.AppendLine(" from XLXSBJDMX ");
                sbSQL.AppendLine(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
                sbSQL.AppendLine(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");
                sbSQL.AppendLine(" LEFT JOIN XLXHB on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                
                // Resolves a line's catalog: XHMLA matches the model and the line's DYDJID, XHMLB
                // the model with a blank DYDJID. The catalog join takes XHMLA's id when it is
                // non-blank and XHMLB's otherwise, so an entry for the specific grade wins over
                // the generic one.
                sbSQL.AppendLine(" left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                sbSQL.AppendLine(" left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' '   ");
                sbSQL.AppendLine(" left join XLXSCPML on XLXSCPML_CPMLID = case when ISNULL(XHMLA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLA.XLXSBJXHML_CPMLID,' ') end ");

                // Filters the detail branch to the quote. When XSMX is off, the always-false 1 <>
                // 1 makes the branch return no rows while keeping its column list, so the UNION
                // ALL that follows still works.
                sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID "+ sXHWhere);
                if (!bXSMX)
                {
                    sbSQL.AppendLine(" and 1 <> 1 ");
                }
                sbSQL.AppendLine(" union all  ");
                if(sHZFS.Equals("4"))
                {
                    // The mode-4 subtotal label covers only non-purchased lines, matching the
                    // WGCPBZ<>'Y' filter that the outer query and each rate subquery add in this
                    // mode.
                    sbSQL.AppendLine(" select 0 as px0, 1 as px1,0 as px2,");
                    sbSQL.AppendLine("   rtrim(isnull(a.XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(a.XLXSCPML_CPMLMC,' '))||'非外购(小计)'  as HZFS, ");
                }
                else if (sHZFS.Equals("5"))
                {
                    sbSQL.AppendLine(" select 0 as px0, 1 as px1,");
                    // Mode 5 subtotals are labelled per FBH and catalog pair. Without a catalog
                    // the label is just the trimmed FBH followed by (小计).
                    sbSQL.AppendLine("   case when isnull(XLXSCPML_CPMLID,' ')=' ' then rtrim(isnull(XLXSBJDMX_FBH,' '))||'(小计)' else rtrim(isnull(XLXSBJDMX_FBH,' '))||'|'||rtrim(isnull(XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(XLXSCPML_CPMLMC,' '))||'(小计)' end as HZFS, ");
                }
                else
                {
                    sbSQL.AppendLine(" select 0 as px0, 1 as px1,");
                    // The subtotal label is the detail label with (小计) appended, which keeps a
                    // group's details and its subtotal adjacent when the ORDER BY sorts on HZFS.
                    sbSQL.AppendLine("   rtrim(isnull(a.XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(a.XLXSCPML_CPMLMC,' '))||'(小计)'  as HZFS, ");
                }
                
                // Aggregate rows put a single space in descriptive columns and 99999 in the order
                // keys XSSX and XH. Unit-price columns are summed like the amounts, which is why
                // moduleGV_RowDataBound clears several cells on these rows.
                sbSQL.AppendLine("    ' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX,99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,  ");
                sbSQL.AppendLine("       ' '  as XLXSBJDMX_XLYSID,' ' as XLXSBJDMX_BJCP,' ' as XLXSBJDMX_JLDW, sum(XLXSBJDMX_BJSL) as XLXSBJDMX_BJSL,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJ) as  XLXSBJDMX_JGBBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) as CPJJJE,  ");//表价金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_CPBJ) as XLXSBJDMX_CPBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as XLXSBJDMX_BJJE,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as BJJEZB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_CLCB) as XLXSBJDMX_CLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB) as CLCBJE,  ");//材料成本金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJDHQCLCB) as XLXSBJDMX_BJDHQCLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) as BJDHQCLCBJE,  ");//行情料价金额
                // Computed inline from the group's sums rather than as an average of line rates. A
                // list amount of 1000 and a market amount of 850 give (1000 - 850) / 1000 × 100 =
                // 15.00, and a zero list amount gives 0 instead of dividing.
                sbSQL.AppendLine("       case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix((sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) - sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB))/ sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end as BJLJJCL ,");
                // Each group's JGBBJJCL comes from a correlated subquery over lines with non-zero
                // BJJE whose resolved catalog (alias b) equals the outer group's (alias a). JCLLX
                // 1: JGBBJJCE over BJJE, so 120 over 1000 gives 12. JCLLX 2 or 4: JGBBJJCE over
                // quantity × JGBBJ. Any other value, including empty: list amount over BJJE.
                if (sJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLBA on XHMLBA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLBA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLBB on XHMLBB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLBB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML b on XLXSCPML_CPMLID = case when ISNULL(XHMLBA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLBB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLBA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(b.XLXSCPML_CPMLID,' ')  ");
                    // In mode 4 the subquery keeps the subtotal's WGCPBZ<>'Y' filter, so the rate
                    // covers the same lines as the row it sits on.
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else if (sJCLLX.Equals("2") || sJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX    ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLBA on XHMLBA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLBA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLBB on XHMLBB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLBB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML b on XLXSCPML_CPMLID = case when ISNULL(XHMLBA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLBB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLBA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(b.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLBA on XHMLBA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLBA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLBB on XHMLBB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLBB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML b on XLXSCPML_CPMLID = case when ISNULL(XHMLBA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLBB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLBA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(b.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                // The price difference amount is simply summed. Only the rate columns need
                // subqueries, because each rate divides sums taken over lines with non-zero BJJE.
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJJCE) as XLXSBJDMX_JGBBJJCE,  ");
                // LJJCLLX 1: 100 minus cost amount over the BJJE of lines with non-zero CLCB, so
                // cost 800 against 1000 gives 20. LJJCLLX 2: the same with BJDHQCLCB. LJJCLLX 4:
                // the ratio itself, without the "100 minus". Any other value: BJJE over market
                // amount, minus 100, so 1000 over 800 gives 25. Lines without a cost are dropped
                // from the BJJE side so they do not lower the rate.
                if (sLJJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB)/sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+ sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                else if (sLJJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+ sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) when 0 then 0 else RoundFix(sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB),4) *100 - 100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+ sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                // The minimum-price unit column is summed like the other unit columns, and its
                // amount is quantity × XLXSBJDMX_ZDXJ.
                sbSQL.AppendLine("       sum(XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJ,sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");

                // ZDXJJCLLX 1: 100 minus ZDXJ amount over BJJE, so 900 against 1000 gives 10.
                // ZDXJJCLLX 2: BJJE over ZDXJ amount, minus 100, so 1000 over 900 gives 11.11.
                // ZDXJJCLLX 3: ZDXJ amount over BJJE. ZDXJJCLLX 4: 100 minus market amount over
                // ZDXJ amount. ZDXJJCLLX 5: ZDXJ amount over list amount ×
                // XLBJDUtils.ConversionCoefficient. Any other value gives 0.
                if (sZDXJJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+ sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("2"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 -100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("3"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+ sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("5"))
                {
                    // ConversionCoefficient is written into the SQL as text through ToString, so
                    // its value becomes part of the statement rather than a parameter.
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                    sbSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                    sbSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                    if (sHZFS.Equals("4"))
                        sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else
                    sbSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");

                // Aggregate rows have no source code, so BJLY is a single space.
                sbSQL.AppendLine(" ,' ' as XLXSBJDMX_BJLY ");

                sbSQL.AppendLine(" from XLXSBJDMX ");

                // The outer subtotal query resolves the catalog the same way as the detail branch
                // but names the catalog table a. Every correlated subquery above compares against
                // a.XLXSCPML_CPMLID, so renaming this alias breaks them all.
                sbSQL.AppendLine("          left join XLXSBJXHML XHMLAA on XHMLAA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLAA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                sbSQL.AppendLine("          left join XLXSBJXHML XHMLAB on XHMLAB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLAB.XLXSBJXHML_DYDJID = ' '   ");
                sbSQL.AppendLine("          left join XLXSCPML a on XLXSCPML_CPMLID = case when ISNULL(XHMLAA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLAB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLAA.XLXSBJXHML_CPMLID,' ') end ");

                // In mode 4 this filter and the subtotal label both exclude purchased lines, which
                // get their own subtotal from GetQuerySql_HZFS4. Turning XSXJ off empties the
                // group subtotals here.
                sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere);
                if(sHZFS.Equals("4"))
                    sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                if (!bXSXJ)
                {
                    sbSQL.AppendLine(" and 1 <> 1 ");
                }
                // Mode 5 groups by FBH as well as by catalog, giving one subtotal per FBH and
                // catalog pair. The other modes group by catalog id and name only.
                if (sHZFS.Equals("5"))
                    sbSQL.AppendLine("group by XLXSBJDMX_FBH,a.XLXSCPML_CPMLID,a.XLXSCPML_CPMLMC");
                else
                {
                    sbSQL.AppendLine(" group by a.XLXSCPML_CPMLID,a.XLXSCPML_CPMLMC ");
                }

                // Mode 4 always appends its purchased subtotal. The other catalog modes append the
                // WGXJ version only when WGXJ is set. Both helpers begin with their own UNION ALL.
                if (sHZFS.Equals("4"))
                    sbSQL.AppendLine(GetQuerySql_HZFS4(bXSMX,bXSXJ,sJCLLX, sLJJCLLX, sZDXJJCLLX));
                else if (bWGXJ)
                {
                    sbSQL.AppendLine(GetQuerySql_WGXJ(sJCLLX, sLJJCLLX, sZDXJJCLLX));
                }
                sbSQL.AppendLine(" union all  ");
                // One grand-total row with px0 1, so it sorts after everything else. Its HZFS text
                // 合计： is what the summary loop below and moduleGV_RowDataBound search for. In mode
                // 4 it also carries px2 1, because px2 is the first sort key there.
                if(sHZFS.Equals("4"))
                    sbSQL.AppendLine(" select 1 as px0, 1 as px1, 1 as px2,'合计：' as HZFS,' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX, 99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,   ");
                else
                    sbSQL.AppendLine(" select 1 as px0, 1 as px1,'合计：' as HZFS,' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX, 99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,   ");
                sbSQL.AppendLine("       ' '  as XLXSBJDMX_XLYSID,' ' as XLXSBJDMX_BJCP,' ' as XLXSBJDMX_JLDW, sum(XLXSBJDMX_BJSL) as XLXSBJDMX_BJSL,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJ) as  XLXSBJDMX_JGBBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) as CPJJJE,  ");//表价金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_CPBJ) as XLXSBJDMX_CPBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as XLXSBJDMX_BJJE,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as BJJEZB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_CLCB) as XLXSBJDMX_CLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB) as CLCBJE,  ");//材料成本金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJDHQCLCB) as XLXSBJDMX_BJDHQCLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) as BJDHQCLCBJE,  ");//行情料价金额
                sbSQL.AppendLine("       case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix((sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) - sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB))/ sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end as BJLJJCL ,");



                // Total-row rates use the same formulas as the subtotal rates but with plain
                // subqueries over all selected lines with non-zero BJJE. In mode 4 they therefore
                // include purchased lines too.
                if (sJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else if (sJCLLX.Equals("2") || sJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_JGBBJJCL,  ");
                }
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJJCE) as XLXSBJDMX_JGBBJJCE,  ");
                if (sLJJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB)/sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_CLCBJCL,  ");
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_CLCBJCL, ");
                }
                else if (sLJJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_CLCBJCL, ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) when 0 then 0 else RoundFix(sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB),4) *100 - 100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_CLCBJCL, ");
                }
                sbSQL.AppendLine("       sum(XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJ,sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
                // At this level, ZDXJJCLLX 2 and 4 keep lines with a non-zero ZDXJ amount and type
                // 5 keeps lines with a non-zero list amount, rather than filtering on BJJE.
                if (sZDXJJCLLX.Equals("1"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("2"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 -100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("3"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("4"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("5"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+  sXHWhere + " and XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else
                    sbSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");
                sbSQL.AppendLine(" ,' ' as XLXSBJDMX_BJLY ");
                sbSQL.AppendLine(" from XLXSBJDMX ");

                // The catalog joins are present here, but the total row has no GROUP BY, so it
                // always returns one row, even when every other branch is empty.
                sbSQL.AppendLine("          left join XLXSBJXHML XHMLA on XHMLA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                sbSQL.AppendLine("          left join XLXSBJXHML XHMLB on XHMLB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLB.XLXSBJXHML_DYDJID = ' '   ");
                sbSQL.AppendLine("          left join XLXSCPML a on XLXSCPML_CPMLID = case when ISNULL(XHMLA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLA.XLXSBJXHML_CPMLID,' ') end ");

                sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere);
                // Without subtotals the sort ignores HZFS, so details run in XLXSBJDMX_XSSX and
                // then XLXSBJDMX_XH order across all groups. With subtotals, HZFS comes second. In
                // modes 1 and 5 a detail label is a prefix of its subtotal label, so each subtotal
                // follows its own details. Mode 4 sorts px2 first so purchased rows come last.
                if (sHZFS.Equals("4"))
                {
                    if (!bXSXJ)
                        sbSQL.AppendLine(" order by  px2,px0, px1,XLXSBJDMX_XSSX, XLXSBJDMX_XH  ");
                    else
                        sbSQL.AppendLine(" order by  px2,px0,HZFS, px1,XLXSBJDMX_XSSX, XLXSBJDMX_XH  ");
                }
                else
                {
                    if (!bXSXJ)
                        sbSQL.AppendLine(" order by  px0, px1,XLXSBJDMX_XSSX, XLXSBJDMX_XH  ");
                    else
                        sbSQL.AppendLine(" order by  px0,HZFS, px1,XLXSBJDMX_XSSX, XLXSBJDMX_XH  ");
                }

            }
            else
            {
                // Usage branch: each line is labelled by usage id|usage name, and mode 3 adds
                // |TLCP so copper, aluminium and other products under one usage form separate
                // groups.
                sbSQL.AppendLine("select 0 as px0, 0 as px1, rtrim(XLCPYT_CPYT) || '|' || rtrim(XLCPYT_CPYTMC) ");
                if(sHZFS.Equals("3"))
                {
                    sbSQL.AppendLine(" || '|' || TLCP ");
                }
                sbSQL.AppendLine(" as HZFS,");
                sbSQL.AppendLine(" XLXSBJDMX_BJDID,XLXSBJDMX_XSSX,XLXSBJDMX_XH, XLXSBJDMX_XH as OLD_XLXSBJDMX_XH, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID, ");
                sbSQL.AppendLine(" rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC) as XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,");
                sbSQL.AppendLine(" XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ, XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ as CPJJJE,XLXSBJDMX_CPBJ,XLXSBJDMX_BJJE,XLXSBJDMX_BJJE as BJJEZB, ");
                sbSQL.AppendLine(" XLXSBJDMX_CLCB,XLXSBJDMX_BJSL*XLXSBJDMX_CLCB as CLCBJE, XLXSBJDMX_BJDHQCLCB, XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB as BJDHQCLCBJE,");
                sbSQL.AppendLine(" XLXSBJDMX_JGBBJLJJCL as BJLJJCL, ");
                sbSQL.AppendLine(" XLXSBJDMX_JGBBJJCL, XLXSBJDMX_JGBBJJCE,XLXSBJDMX_CLCBJCL,XLXSBJDMX_ZDXJ,XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ as XLXSBJDMX_ZDXJZJE,XLXSBJDMX_ZDXJJCL");
                sbSQL.AppendLine(" ,case when XLXSBJDMX_BJLY= 'JGBHQLJ' then '价格表行情料价' when XLXSBJDMX_BJLY='BJDHQLJ' then '报价单行情料价' when XLXSBJDMX_BJLY='SSJGBBJ' then '手输表价' when XLXSBJDMX_BJLY='JGBBJ' then '价格表表价' else ' ' end as XLXSBJDMX_BJLY ");
                sbSQL.AppendLine(" from XLXSBJDMX ");
                sbSQL.AppendLine(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
                sbSQL.AppendLine(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");

                // Mode 3 swaps XLXHB for a derived table named a that adds TLCP by testing
                // XLXHB_DTCLID against the two configured ids. The extra <> ' ' test sends models
                // with a blank material id to 其他产品.
                if (sHZFS.Equals("3"))
                {
                    sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                    sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                    sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                    sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) a on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                }
                else
                {
                    sbSQL.AppendLine(" LEFT JOIN XLXHB on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                }
                
                sbSQL.AppendLine(" LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");

                // The XSMX switch empties the detail rows here in the same way as in the catalog
                // branch.
                sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere);
                if (!bXSMX)
                {
                    sbSQL.AppendLine(" and 1 <> 1 ");
                }

                sbSQL.AppendLine(" union all  ");
                // The subtotal label is built from XLXHB_CPYT and XLCPYT_CPYTMC, plus TLCP in mode
                // 3, followed by (小计).
                sbSQL.AppendLine(" select 0 as px0, 1 as px1,rtrim(isnull(XLXHB_CPYT,' ')) || '|' || rtrim(isnull(XLCPYT_CPYTMC,' '))");
                if (sHZFS.Equals("3"))
                {
                    sbSQL.AppendLine(" || '|' || TLCP  ");
                }
                sbSQL.AppendLine(" ||'(小计)' as HZFS,' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX, 99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,   ");
                sbSQL.AppendLine("       ' '  as XLXSBJDMX_XLYSID,' ' as XLXSBJDMX_BJCP, ' ' as XLXSBJDMX_JLDW, sum(XLXSBJDMX_BJSL) as XLXSBJDMX_BJSL, ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJ) as  XLXSBJDMX_JGBBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) as CPJJJE,  ");//表价金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_CPBJ) as XLXSBJDMX_CPBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as XLXSBJDMX_BJJE,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as BJJEZB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_CLCB) as XLXSBJDMX_CLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB) as CLCBJE,  ");//材料成本金额 
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJDHQCLCB) as XLXSBJDMX_BJDHQCLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) as BJDHQCLCBJE,  ");//行情料价金额
                sbSQL.AppendLine("       case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix((sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) - sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB))/ sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end as BJLJJCL ,");
                // The same rate formulas as the catalog branch. Here the correlated subqueries
                // join XLXHB under alias b, c or d and match the outer a.XLXHB_CPYT, plus TLCP in
                // mode 3, so each rate covers only that usage group's lines with non-zero BJJE.
                if (sJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) b on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB b on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(b.XLXHB_CPYT,' ')");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("   and ISNULL(a.TLCP,' ') = ISNULL(b.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else if (sJCLLX.Equals("2") || sJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX    ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) b on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB b on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("         LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(b.XLXHB_CPYT,' ')");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  and ISNULL(a.TLCP,' ') = ISNULL(b.TLCP,' ')  ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) b on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB b on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("         LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(b.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  and ISNULL(a.TLCP,' ') = ISNULL(b.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJJCE) as XLXSBJDMX_JGBBJJCE,  ");
                if (sLJJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB)/sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) c on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB c on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(c.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(c.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) c on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB c on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("         LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(c.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(c.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                else if (sLJJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) c on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB c on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("         LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(c.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(c.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) when 0 then 0 else RoundFix(sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB),4) *100 - 100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) c on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB c on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("         LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(c.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(c.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
                }
                sbSQL.AppendLine("       sum(XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJ,sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
                if (sZDXJJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) d on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB d on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(d.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(d.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("2"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 -100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) d on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB d on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(d.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(d.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("3"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) d on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB d on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(d.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(d.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) d on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB d on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(d.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(d.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else if (sZDXJJCLLX.Equals("5"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                        sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                        sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                        sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) d on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                    }
                    else
                    {
                        sbSQL.AppendLine(" LEFT JOIN XLXHB d on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                    }
                    sbSQL.AppendLine("       LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT  ");
                    sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXHB_CPYT,' ') = ISNULL(d.XLXHB_CPYT,' ') ");
                    if (sHZFS.Equals("3"))
                    {
                        sbSQL.AppendLine(" and ISNULL(a.TLCP,' ') = ISNULL(d.TLCP,' ') ");
                    }
                    sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
                }
                else
                    sbSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");

                sbSQL.AppendLine(" ,' ' as XLXSBJDMX_BJLY ");
                sbSQL.AppendLine(" from XLXSBJDMX ");
                // The outer subtotal query names its XLXHB source a, either the plain table or the
                // mode-3 derived table. The correlated subqueries above depend on that alias and
                // on its TLCP column in mode 3.
                if (sHZFS.Equals("3"))
                {
                    sbSQL.AppendLine("  LEFT JOIN (select XLXHB_XLXHID,XLXHB_CPYT, ");
                    sbSQL.AppendLine(" case when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sTDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铜产品' ");
                    sbSQL.AppendLine(" when " + XLBJDUtils.GetWhereEqual("isnull(XLXHB_DTCLID,' ')", sLDTGSCLID) + " and isnull(XLXHB_DTCLID,' ') <> ' ' then '铝产品' ");
                    sbSQL.AppendLine(" else '其他产品' end  as TLCP from XLXHB where 1=1 ) a on  XLXHB_XLXHID =XLXSBJDMX_XLXHID ");
                }
                else
                {
                    sbSQL.AppendLine(" LEFT JOIN XLXHB a on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                }
                sbSQL.AppendLine(" LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");

                // Turning XSXJ off empties the usage subtotals. The group key matches the label,
                // with TLCP added only in mode 3.
                sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere);
                if (!bXSXJ)
                {
                    sbSQL.AppendLine(" and 1 <> 1 ");
                }
                sbSQL.AppendLine(" group by XLXHB_CPYT,XLCPYT_CPYTMC");
                if (sHZFS.Equals("3"))
                {
                    sbSQL.AppendLine(" ,TLCP ");
                }
                // WGXJ adds the purchased subtotal in the usage branch as well. GetQuerySql_WGXJ
                // has no px2 column, which matches the columns here.
                if (bWGXJ)
                {
                    sbSQL.AppendLine(GetQuerySql_WGXJ(sJCLLX, sLJJCLLX, sZDXJJCLLX));
                }
                sbSQL.AppendLine(" union all  ");
                // Grand-total row with px1 2 over every selected line. It joins XLXHB and XLCPYT
                // without grouping, so it always yields exactly one row.
                sbSQL.AppendLine(" select 1 as px0, 2 as px1,'合计：' as HZFS,' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX, 99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,   ");
                sbSQL.AppendLine("       ' '  as XLXSBJDMX_XLYSID,' ' as XLXSBJDMX_BJCP,' ' as XLXSBJDMX_JLDW, sum(XLXSBJDMX_BJSL) as XLXSBJDMX_BJSL, ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJ) as  XLXSBJDMX_JGBBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) as CPJJJE,  ");//表价金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_CPBJ) as XLXSBJDMX_CPBJ,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as XLXSBJDMX_BJJE,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as BJJEZB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_CLCB) as XLXSBJDMX_CLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB) as CLCBJE,  ");//材料成本金额
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJDHQCLCB) as XLXSBJDMX_BJDHQCLCB,  ");
                sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) as BJDHQCLCBJE,  ");//行情料价金额
                sbSQL.AppendLine("       case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix((sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) - sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB))/ sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end as BJLJJCL ,");
                if (sJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else if (sJCLLX.Equals("2") || sJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_JGBBJJCL,  ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_JGBBJJCL,  ");
                }
                sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJJCE) as XLXSBJDMX_JGBBJJCE,  ");
                if (sLJJCLLX.Equals("1"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB)/sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_CLCBJCL,  ");
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_CLCBJCL, ");
                }
                else if (sLJJCLLX.Equals("4"))
                {
                    sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_CLCBJCL, ");
                }
                else
                {
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) when 0 then 0 else RoundFix(sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB),4) *100 - 100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ) as XLXSBJDMX_CLCBJCL, ");
                }
                sbSQL.AppendLine("       sum(XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJ,sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
                if (sZDXJJCLLX.Equals("1"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("2"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 -100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("3"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("4"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else if (sZDXJJCLLX.Equals("5"))
                    sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ <> 0) as XLXSBJDMX_ZDXJJCL  ");
                else
                    sbSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");
                sbSQL.AppendLine(" ,' ' as XLXSBJDMX_BJLY ");
                sbSQL.AppendLine(" from XLXSBJDMX ");
                sbSQL.AppendLine(" LEFT JOIN XLXHB on XLXHB_XLXHID =XLXSBJDMX_XLXHID  ");
                sbSQL.AppendLine(" LEFT JOIN XLCPYT ON XLCPYT_CPYT = XLXHB_CPYT ");
                sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere);
                // The sort follows the catalog branch: usage details in XSSX and XH order when
                // XSXJ is off; grouped by HZFS label when it is on.
                if (!bXSXJ)
                    sbSQL.AppendLine(" order by  px0, px1,XLXSBJDMX_XSSX, XLXSBJDMX_XH  ");
                else
                    sbSQL.AppendLine(" order by  px0,HZFS, px1,XLXSBJDMX_XSSX, XLXSBJDMX_XH  ");
            }


            // entity.Param carries the quote id for the grid's own run of this SQL. The boxes
            // below are zeroed first so a quote without a total row shows 0 in them.
            entity.Param.Clear();
            entity.Param.Add("XLXSBJDMX_BJDID", sBJDID);
            txtCLCBZJE.Value = 0;
            txtCPJJZJE.Value = 0;
            txtZJE.Value = 0;
            txtLRL.Value = 0;
            txtCLCBLRL.Value = 0;
            txtZDXJZJE.Value =0;
            txtZDXJLRL.Value = 0;
            txtBJLJJCL.Value = 0;

            // The same statement is executed once here, separately from the grid bind, only to
            // read the grand-total row for the summary boxes.
            sql.Clear();
            sql.Add(sbSQL.ToString());
            sql.ParamByName("XLXSBJDMX_BJDID").Value = sBJDID;
            sParam = sql.Text;
            DataSet dsResult = db.OpenDataSet(sql);

            if(dsResult.Tables[0].Rows.Count>0)
            {
                for (int ic = 0; ic < dsResult.Tables[0].Rows.Count;ic++ )
                {
                    // Only the row whose HZFS contains 合计 feeds the boxes. That row comes back
                    // even with XSMX and XSXJ both off, because the total branch has no 1 <> 1
                    // switch.
                    if(dsResult.Tables[0].Rows[ic]["HZFS"].ToString().Trim().Contains("合计"))
                    {
                        txtCLCBZJE.Value = CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["CLCBJE"].ToString().Trim());
                        txtBJDHQCLCBZJE.Value = CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["BJDHQCLCBJE"].ToString().Trim());
                        txtCPJJZJE.Value = CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["CPJJJE"].ToString().Trim());
                        this.txtZJE.Value = CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["XLXSBJDMX_BJJE"].ToString().Trim());
                        txtZDXJZJE.Value = CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["XLXSBJDMX_ZDXJZJE"].ToString().Trim());


                        // The rates the query computed for the whole quote, each rounded to two
                        // places so they can be compared with the stored header values.
                        double dBJLJJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["BJLJJCL"].ToString().Trim()),2);
                        double dJGBBJJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["XLXSBJDMX_JGBBJJCL"].ToString().Trim()), 2);
                        double dCLCBJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["XLXSBJDMX_CLCBJCL"].ToString().Trim()), 2);
                        double dZDXJJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[ic]["XLXSBJDMX_ZDXJJCL"].ToString().Trim()), 2);

                        double dLRL = 0;
                        double dtmpCLCBJCL = 0;
                        double dtmpZDXJJCL = 0;
                        double dtmpBJLJJCL = 0;

                        // Arguments bind by position. dtmpBJLJJCL receives XLXSBJD_LRL,
                        // dtmpCLCBJCL receives XLXSBJD_CLCBJCL, dtmpZDXJJCL receives
                        // XLXSBJD_ZDXJJCL, and dLRL receives XLXSBJD_JGBBJLJJCL. All stay 0 when
                        // the header row is missing, and the boxes then show these stored values.
                        this.GetBJDLRL(sBJDID, ref dtmpBJLJJCL, ref dtmpCLCBJCL, ref dtmpZDXJJCL, ref dLRL);

                        txtLRL.Value = dtmpBJLJJCL;
                        txtCLCBLRL.Value = dtmpCLCBJCL;
                        txtZDXJLRL.Value = dtmpZDXJJCL;
                        txtBJLJJCL.Value = dLRL;

                        // A label turns red when the computed rate and the stored rate differ by
                        // more than 0.001. Since both are rounded to hundredths, any real
                        // difference shows, as with 12.35 against 12.30. XLXSBJDMX_JGBBJJCL is
                        // compared with XLXSBJD_LRL for lblLRL.
                        if (Math.Abs(dJGBBJJCL - dtmpBJLJJCL) > 0.001)
                            lblLRL.ForeColor = Color.Red;
                        else
                            lblLRL.ForeColor = Color.Black;

                        if (Math.Abs(dCLCBJCL - dtmpCLCBJCL) > 0.001)
                            lblCLCBLRL.ForeColor = Color.Red;
                        else
                            lblCLCBLRL.ForeColor = Color.Black;

                        if (Math.Abs(dZDXJJCL - dtmpZDXJJCL) > 0.001)
                            lblZDXJLRL.ForeColor = Color.Red;
                        else
                            lblZDXJLRL.ForeColor = Color.Black;


                        // The computed BJLJJCL is compared with XLXSBJD_JGBBJLJJCL, which reaches
                        // this method through dLRL.
                        if (Math.Abs(dBJLJJCL - dLRL) > 0.001)
                            lblBJLJJCL.ForeColor = Color.Red;
                        else
                            lblBJLJJCL.ForeColor = Color.Black;
                    }
                }
            }
                

            // The returned text still contains the :XLXSBJDMX_BJDID placeholder, which the grid
            // resolves through the entity.Param value set above.
            return sbSQL.ToString();
        }

        /// <summary>
        /// Reads the four rates stored on the quote header row for sBJDID and rounds each to two
        /// places. Each ref receives the column assigned to it below. With no header row, the refs
        /// keep their incoming values.
        /// </summary>
        private void GetBJDLRL(string sBJDID,ref double dLRL, ref double dCLCBJCL,ref double dZDXJJCL,ref double dBJLJJCL)
        {

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            sql.Add("select XLXSBJD_JGBBJLJJCL,XLXSBJD_LRL,XLXSBJD_CLCBJCL,XLXSBJD_ZDXJJCL from XLXSBJD where XLXSBJD_BJDID = :pBJDID ");
            sql.ParamByName("pBJDID").Value = sBJDID;

            DataSet dsResult = db.OpenDataSet(sql);
            if(dsResult.Tables[0].Rows.Count>0)
            {
                dLRL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[0]["XLXSBJD_LRL"].ToString().Trim()),2);
                dCLCBJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[0]["XLXSBJD_CLCBJCL"].ToString().Trim()), 2);
                dZDXJJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[0]["XLXSBJD_ZDXJJCL"].ToString().Trim()), 2);
                dBJLJJCL = NumberUtils.RoundX(CMISproConvert.StrToFloat(dsResult.Tables[0].Rows[0]["XLXSBJD_JGBBJLJJCL"].ToString().Trim()),2);
            }
        }


        /// <summary>
        /// Builds mode 4's purchased-goods subtotal branch: one row over lines whose WGCPBZ is 'Y'.
        /// px2 1 places it with the purchased detail lines and px1 1 after them. Its rates use
        /// plain subqueries over the same purchased lines with non-zero BJJE. Turning XSXJ off
        /// empties it. Its columns must match the mode-4 branches in GetQuerySql, including px2.
        /// </summary>
        private string GetQuerySql_HZFS4(bool bXSMX,bool bXSXJ,string sJCLLX, string sLJJCLLX, string sZDXJJCLLX)
        {
            // XHList is parsed again in the same way as in GetQuerySql, so this branch sees the
            // same line-number filter as the rest of the statement.
            string sXHList = this.PageParam.GetRTrimString("XHList");

            string sXHWhere = "";
            if (!sXHList.Equals(""))
                sXHWhere = " and XLXSBJDMX_XH in(" + string.Join(",", sXHList.Split(',').Select(sXH => CMISproConvert.StrToInt(sXH.Trim()))) + ") ";

            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendLine(" union all  ");
            sbSQL.AppendLine(" select 0 as px0, 1 as px1,1 as px2,'外购(小计)'  as HZFS, ");
            sbSQL.AppendLine("    ' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX,99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,  ");
            sbSQL.AppendLine("       ' '  as XLXSBJDMX_XLYSID,' ' as XLXSBJDMX_BJCP,' ' as XLXSBJDMX_JLDW, sum(XLXSBJDMX_BJSL) as XLXSBJDMX_BJSL,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJ) as  XLXSBJDMX_JGBBJ,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) as CPJJJE,  ");//表价金额
            sbSQL.AppendLine("       sum(XLXSBJDMX_CPBJ) as XLXSBJDMX_CPBJ,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as XLXSBJDMX_BJJE,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as BJJEZB,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_CLCB) as XLXSBJDMX_CLCB,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB) as CLCBJE,  ");//材料成本金额
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJDHQCLCB) as XLXSBJDMX_BJDHQCLCB,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) as BJDHQCLCBJE,  ");//行情料价金额
            sbSQL.AppendLine("       case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix((sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) - sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB))/ sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end as BJLJJCL ,");
     
            if (sJCLLX.Equals("1"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
            }
            else if (sJCLLX.Equals("2") || sJCLLX.Equals("4"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX    ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID"+ sXHWhere + " and XLXSBJDMX_BJJE <> 0  ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
            }
            else
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
            }
            sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJJCE) as XLXSBJDMX_JGBBJJCE,  ");
            if (sLJJCLLX.Equals("1"))
            {
                sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB)/sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0  ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            else if (sLJJCLLX.Equals("2"))
            {
                sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            else if (sLJJCLLX.Equals("4"))
            {
                sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            else
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) when 0 then 0 else RoundFix(sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB),4) *100 - 100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            sbSQL.AppendLine("       sum(XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJ,sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
            if (sZDXJJCLLX.Equals("1"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("2"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100-100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("3"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("4"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("5"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else
                sbSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");

            sbSQL.AppendLine(" ,' ' as XLXSBJDMX_BJLY ");

            sbSQL.AppendLine(" from XLXSBJDMX ");

            sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere);
            sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
            if (!bXSXJ)
            {
                sbSQL.AppendLine(" and 1 <> 1 ");
            }
            // Grouping by the quote id yields at most one row, because every selected line shares
            // the bound id. With no purchased lines, the grouped query returns no row.
            sbSQL.AppendLine(" group by XLXSBJDMX_BJDID");

            return sbSQL.ToString();

   
        }

        /// <summary>
        /// Purchased-goods subtotal for modes other than 4, with no px2 so it matches those
        /// branches. It has no XSXJ switch, so when WGXJ is set it appears even with subtotals off,
        /// sorted after the details by px1 2. With subtotals on, it sorts among the group labels by
        /// its HZFS text.
        /// </summary>
        private string GetQuerySql_WGXJ(string sJCLLX, string sLJJCLLX, string sZDXJJCLLX)
        {
            string sXHList = this.PageParam.GetRTrimString("XHList");

            string sXHWhere = "";
            if (!sXHList.Equals(""))
                sXHWhere = " and XLXSBJDMX_XH in(" + string.Join(",", sXHList.Split(',').Select(sXH => CMISproConvert.StrToInt(sXH.Trim()))) + ") ";

            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendLine(" union all  ");
            sbSQL.AppendLine(" select 0 as px0, 2 as px1,'外购(小计)'  as HZFS, ");
            sbSQL.AppendLine("    ' ' as XLXSBJDMX_BJDID,99999 as XLXSBJDMX_XSSX,99999 as XLXSBJDMX_XH, 99999 as OLD_XLXSBJDMX_XH,  ' ' as XLXSBJDMX_XLXHID, ' ' as XLXSBJDMX_XLGGID, ' '  as XLXSBJDMX_XLBZID,' ' as XLXSBJDMX_DYDJID,  ");
            sbSQL.AppendLine("       ' '  as XLXSBJDMX_XLYSID,' ' as XLXSBJDMX_BJCP,' ' as XLXSBJDMX_JLDW, sum(XLXSBJDMX_BJSL) as XLXSBJDMX_BJSL,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJ) as  XLXSBJDMX_JGBBJ,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) as CPJJJE,  ");//表价金额
            sbSQL.AppendLine("       sum(XLXSBJDMX_CPBJ) as XLXSBJDMX_CPBJ,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as XLXSBJDMX_BJJE,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJJE) as BJJEZB,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_CLCB) as XLXSBJDMX_CLCB,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB) as CLCBJE,  ");//材料成本金额
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJDHQCLCB) as XLXSBJDMX_BJDHQCLCB,  ");
            sbSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) as BJDHQCLCBJE,  ");//行情料价金额
            sbSQL.AppendLine("       case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix((sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) - sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB))/ sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end as BJLJJCL ,");


            if (sJCLLX.Equals("1"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
            }
            else if (sJCLLX.Equals("2") || sJCLLX.Equals("4"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_JGBBJJCE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX    ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0  ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
            }
            else
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_JGBBJJCL from XLXSBJDMX   ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_JGBBJJCL,  ");
            }
            sbSQL.AppendLine("       sum(XLXSBJDMX_JGBBJJCE) as XLXSBJDMX_JGBBJJCE,  ");
            if (sLJJCLLX.Equals("1"))
            {
                sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_CLCB)/sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0  ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            else if (sLJJCLLX.Equals("2"))
            {
                sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            else if (sLJJCLLX.Equals("4"))
            {
                sbSQL.AppendLine("       (select case sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end),4) *100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            else
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB) when 0 then 0 else RoundFix(sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB),4) *100 - 100 end as XLXSBJDMX_CLCBJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0 ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_CLCBJCL,  ");
            }
            sbSQL.AppendLine("       sum(XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJ,sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
            if (sZDXJJCLLX.Equals("1"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("2"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100-100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("3"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("4"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere + " and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (sZDXJJCLLX.Equals("5"))
            {
                sbSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + XLBJDUtils.ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                sbSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID " + sXHWhere + "and XLXSBJDMX_BJJE <> 0   ");
                sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                sbSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else
                sbSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");

            sbSQL.AppendLine(" ,' ' as XLXSBJDMX_BJLY ");

            sbSQL.AppendLine(" from XLXSBJDMX ");

            // The line-number filter and the WGCPBZ='Y' test match the ones in the rate
            // subqueries, so the amounts and rates describe the same purchased lines.
            sbSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID" + sXHWhere);
            sbSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
            sbSQL.AppendLine(" group by XLXSBJDMX_BJDID");

            return sbSQL.ToString();


        }
        /// <summary>
        /// Hides the summary pairs and columns named in a comma-separated list. The appended comma
        /// makes every check match a whole entry, so "XLXSBJDMX_JGBBJJCL" does not also trigger the
        /// "XLXSBJDMX_JGBBJ," check, and a name at the end of the list still matches.
        /// </summary>
        private void HidJSLM(string sHidJSLMList)
        {
            sHidJSLMList += ",";
            if(sHidJSLMList.Contains("XLXSBJDMX_BJDHQCLCB,"))
            {
                lblBJDHQCLCBZJE.Visible = false;
                txtBJDHQCLCBZJE.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false; //行情料价
                grdGrid.FindColumnByFieldName("BJDHQCLCBJE").Visible = false;    //行情料价金额
            }

            if (sHidJSLMList.Contains("XLXSBJDMX_CLCB,"))
            {
                lblCLCBZJE.Visible = false;
                txtCLCBZJE.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;             //材料成本
                grdGrid.FindColumnByFieldName("CLCBJE").Visible = false;     //材料成本金额
            }
            // Hiding XLXSBJDMX_JGBBJ also hides the CPJJJE amount column and the CPJJZJE summary
            // pair, the only place that pair is hidden.
            if (sHidJSLMList.Contains("XLXSBJDMX_JGBBJ,"))
            {
                lblCPJJZJE.Visible = false;
                txtCPJJZJE.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").Visible = false;             //表价
                grdGrid.FindColumnByFieldName("CPJJJE").Visible = false;     //表价金额
            }
            if (sHidJSLMList.Contains("XLXSBJDMX_CPBJ,"))
            {
                grdGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").Visible = false;             //产品表价
            }
            // Hiding XLXSBJDMX_BJJE hides the ZJE total box, but moduleGV_RowDataBound still
            // divides by its value, so the percentage column keeps working.
            if (sHidJSLMList.Contains("XLXSBJDMX_BJJE,"))
            {
                lblZJE.Visible = false;
                txtZJE.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").Visible = false;             //报价金额
            }

            if (sHidJSLMList.Contains("XLXSBJDMX_ZDXJ,"))
            {
                lblZDXJZJE.Visible = false;
                txtZDXJZJE.Visible = false;

                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = false; //最低限价
                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJZJE").Visible = false;    //最低限价金额
            }

            if (sHidJSLMList.Contains("XLXSBJDMX_CLCBJCL,"))
            {
                lblCLCBLRLLP.Visible = false;
                lblCLCBLRL.Visible = false;
                txtCLCBLRL.Visible = false;

                grdGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = false; //材料成本价差率
            }

            // Removes the JGBBJJCL summary figures and the JGBBJJCL column. The JGBBJJCE
            // difference-amount column keeps its visibility.
            if (sHidJSLMList.Contains("XLXSBJDMX_JGBBJJCL,"))
            {
                lblLRLP.Visible = false;
                lblLRL.Visible = false;
                txtLRL.Visible = false;
                grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false; //料价价差率
            }

            if (sHidJSLMList.Contains("XLXSBJDMX_ZDXJJCL,"))
            {
                lblZDXJLRLP.Visible = false;
                lblZDXJLRL.Visible = false;
                txtZDXJLRL.Visible = false;

                grdGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false; //最低限价价差率
            }

            // The list key XLXSBJDMX_JGBBJLJJCL controls the grid column named BJLJJCL, because
            // the query aliases XLXSBJDMX_JGBBJLJJCL as BJLJJCL.
            if (sHidJSLMList.Contains("XLXSBJDMX_JGBBJLJJCL,"))
            {
                lblBJLJJCL.Visible = false;
                txtBJLJJCL.Visible = false;
                lblBJLJ.Visible = false;

                grdGrid.FindColumnByFieldName("BJLJJCL").Visible = false; //报价料价价差率
            }

        }
    }
}
