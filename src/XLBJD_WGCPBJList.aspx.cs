/*
 * Shows the detail rows of one quote that have a zero JGBBJ and are not referenced from
 * XLXSBJYLZDMX, plus, when the WGCPTZBZ page parameter is "Y", the rows whose WGCPBZ flag is 'Y'.
 * Page_Load reads the mode, the quote ID and the decimal places. GetQuerySql then builds the
 * parameterized select that the first load, paging and refresh all rebind through the shared
 * entity. In "Y" mode, a per-row checkbox and the select-all and clear buttons write WGCPBZ inside
 * a transaction, rewrite factor values taken from GetYZZList and call XLBJDCalcUtils to
 * recalculate. The export button writes the matching rows to an Excel temp file and downloads it
 * through a hidden iframe, and its drop-down opens an import dialog that can refresh this grid
 * through btnRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.IO;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;                  //IE数据组件
using BraraRia.N_MISPRO.MISPROAS;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Log;
using BraraRia.N_MODEL.Connect;
using BraraRia.N_CONTROL;            //LookUp控件

namespace BraraRia.SalesQuote
{
    public partial class XLBJD_WGCPBJList : SingleGridBase
    {
        #region 变量定义
        /// <summary>
        /// Shared query entity. GetQuerySql rewrites its QuerySelSql and Param before every bind,
        /// and Page_Load registers it as CurEntity for the base page.
        /// </summary>
        private DetailRecord entity = new DetailRecord();
        /// <summary>
        /// Decimal places for the JGBBJ column. The default is 5; Page_Load replaces it from option
        /// BJU002 and clamps it to the range 0..8.
        /// </summary>
        private Int32 iXSWS = 5;
        /// <summary>
        /// Page_Load re-reads this from the page parameters on every request, because the page
        /// object is rebuilt for each postback.
        /// </summary>
        private string sBJDID = "";//报价单ID
        /// <summary>
        /// Drives the whole page: "N" hides the bulk buttons and the checkbox column, and also
        /// changes the grid filter, the export filter and the export file name. Any other value is
        /// treated as the "Y" case.
        /// </summary>
        private string sWGCPTZBZ = "";//外购产品通知状态(报价通知单),未通知:N,已通知:Y
        #endregion

        #region 继承TPage页面
        //重写StandardFunc中Master属性,将返回类型写成实际类型,就可以直接使用实际类型的属性或方法
        public MasterSingleGrid Master
        {
            // Casts the base Master to MasterSingleGrid so that its Enable*Btn flags can be set
            // without casting at each use.
            get { return (MasterSingleGrid)base.Master; }
        }
        #endregion

        #region 页面事件
        /// <summary>
        /// Runs on every request. Module identity, grid, entity and keys are set before InitPage,
        /// and the first bind happens only after the column settings below are applied.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //用于鉴别是哪一个模块，并给LogOP赋值，在程序完全稳定后，新程序中不应该再出现LogOp，而应该此处赋值
            UMID = 100860174;
            UMName = "线缆销售报价单";
            this.CurMaster = Master;
            ModuleGV = grdGrid;
            CurEntity = (EntityManager)entity;
            this.PageHeight = 600;
            this.PageWidth = 750;

            // Only columns listed here can be read back through grdGrid.DataKeys. RowDataBound
            // reads WGCPBZ, and UpdateWGCP reads XH, JLDW, XLXHID, XLGGID, XLBZID and DYDJID, so
            // every name must also appear in the GetQuerySql select list.
            DataKeyNames = new string[] 
		    {"XLXSBJDMX_XH","XLXSBJDMX_WGCPBZ","XLXSBJDMX_JLDW","XLXSBJDMX_XLXHID","XLXSBJDMX_XLGGID",
            "XLXSBJDMX_XLBZID","XLXSBJDMX_DYDJID" };
            // All standard toolbar actions are switched off. This page only offers its own
            // buttons.
            Master.EnableNewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableQueryBtn = false;
            Master.EnableAttachBtn = false;
            Master.EnablePrintBtn = false;
            // An empty option keeps 5; otherwise the converted value is clamped below. For
            // example, "12" becomes 8, "-3" becomes 0 and "4" stays 4.
            iXSWS = string.IsNullOrEmpty(base.GetOption(100860001, "BJU002")) ? 5 : CMISproConvert.StrToInt(base.GetOption(100860001, "BJU002"));//选项设置模块W.BJU002:报价小数位数
            if (iXSWS < 0)
            {
                iXSWS = 0;
            }
            else if (iXSWS > 8)
            {
                iXSWS = 8;
            }

            // The quote key used by every query and update on this page.
            sBJDID = PageParam.GetRTrimString("BJDID");
            sWGCPTZBZ = PageParam.GetRTrimString("WGCPTZBZ");
            // In "N" mode, column 0 (the chkWGCP checkbox) and the select-all and clear buttons
            // are hidden, so no WGCPBZ writes can start from this page. The title and export
            // caption also switch to the second wording.
            if (sWGCPTZBZ == "N")//一般通知
            {
                this.btnAll.Visible = false;
                this.btnClear.Visible = false;
                this.grdGrid.Columns[0].Visible = false;
                Page.Title = "无表价产品表价";
                btnDCWGCP.Caption = "导出询价";
                btnDCWGCP.Width = 82;
            }

            // The header override is applied only on the first request, and only when JGBBJBM is
            // non-empty.
            if (!IsPostBack)
            {
                if (!PageParam.GetRTrimString("JGBBJBM").Equals(""))
                {
                    this.grdGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").HeaderText = PageParam.GetRTrimString("JGBBJBM");
                }
            }

            InitPage();

            if (!IsPostBack)
            {
                #region 同级价格改变默认变小
                // Both factor lists are computed once, on the first request, and stored in hidden
                // fields. The true list goes into txtWGCPYZZList and the false list into
                // txtFWGCPYZZList. UpdateWGCP and the bulk buttons recompute their lists rather
                // than reading these fields.
                this.txtWGCPYZZList.Value = GetYZZList(true);

                this.txtFWGCPYZZList.Value = GetYZZList(false);
                #endregion
            }

            // Set on every request so the column keeps the clamped iXSWS precision after
            // postbacks.
            grdGrid.FindColumnExByFieldName("XLXSBJDMX_JGBBJ").NumberDecimalPlace = iXSWS;
            // Double-click is suppressed on the client, so no detail form opens from the grid.
            ModuleGV.OnClientDblClick = "return false;";

            if (!IsPostBack)
            {
                // Only the first request binds here. Later binds come from paging or
                // btnRefresh_Click.
                Master_OnStandardQuery(null, null);
            }
        }
        #endregion

        #region 扩展重写事件
        // <summary>
        /// 绑定Grid数据的基础方法
        /// </summary>
        //===============用于重写标准页面中的相关方法=================
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            // The base query runs first. Its SQL is then replaced with this page's query, so the
            // bind below always uses GetQuerySql.
            base.Master_OnStandardQuery(sender, e);
            entity.EntityTable.QuerySelSql = GetQuerySql();
            entity.GridDataBind(grdGrid, tSession);
        }

        // <summary>
        /// 从服务器数据绑定网格数据事件
        /// </summary>
        //<param name="sender"></param>
        //<param name="e"></param>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows are skipped. For each data row, the checkbox mirrors
            // the WGCPBZ data key, which the query returns as 'N' when the column is null, so only
            // an exact 'Y' checks it.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                string sWGCPBZ = grdGrid.DataKeys[e.Row.RowIndex]["XLXSBJDMX_WGCPBZ"].ToString().Trim();
                if (sWGCPBZ.Equals("Y"))
                {
                    ((CheckBox)e.Row.Cells[0].FindControl("chkWGCP")).Checked = true;
                }
                else
                {
                    ((CheckBox)e.Row.Cells[0].FindControl("chkWGCP")).Checked = false;
                }
            }
            // Base handling runs after the checkbox is set.
            base.moduleGV_RowDataBound(sender, e);
        }

        // <summary>
        /// 每页显示记录数量改变事件
        /// </summary>
        // <param name="sender"></param>
        // <param name="e"></param>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The entity is rebuilt on each request, so the SQL and parameter must be set again
            // before the base handler pages and rebinds. Clearing SelectedIndex avoids keeping a
            // selection index from the previous page.
            entity.EntityTable.QuerySelSql = GetQuerySql();
            grdGrid.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);
        }
        #endregion
        #region 通用方法
        /// <summary>
        /// 获取报价单路时查询sql
        /// </summary>
        /// <returns></returns>
        private string GetQuerySql()
        {
            // Builds the grid query and resets the entity parameters; it must be called before any
            // bind through entity.
            StringBuilder sbSQL = new StringBuilder();

            // Clearing first keeps repeated calls within one request from adding a second
            // XLXSBJDMX_BJDID parameter.
            entity.Param.Clear();
            sbSQL.AppendLine(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XSSX, XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID, ");
            // These combined ID|name columns come from left joins, so rows are kept even when no
            // XLBZ or XLYSB record matches.
            sbSQL.AppendLine(" rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLBZID,");
            sbSQL.AppendLine(" rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC)  as XLYSID, XLXSBJDMX_CPMLMC, ");
            // XLWLXX is a constant blank column; no table data is read for it.
            sbSQL.AppendLine(" XLXSBJDMX_BJCP,' ' as XLWLXX,");
            sbSQL.AppendLine(" XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB,XLXSBJDMX_JGBJJ,XLXSBJDMX_JGBBJ,");
            // Null WGCPBZ is reported as 'N', which RowDataBound relies on when it compares the
            // value with "Y".
            sbSQL.AppendLine(" XLXSBJDMX_BZ,XLXSBJDMX_WHRID,XLXSBJDMX_WHR,XLXSBJDMX_WHSJ,isnull(XLXSBJDMX_WGCPBZ,'N') as XLXSBJDMX_WGCPBZ ");
            sbSQL.AppendLine(" from XLXSBJDMX ");
            sbSQL.AppendLine(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
            sbSQL.AppendLine(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");

            sbSQL.AppendLine(" where 1=1 ");
            sbSQL.AppendLine(" and XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID ");
            // Drops any row whose quote and row number appear in XLXSBJYLZDMX through its
            // XLXSBJYLZD header for the same quote.
            sbSQL.AppendLine(" and not exists (select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH where XLXSBJYLZD_BJDID = XLXSBJDMX_BJDID ");
            sbSQL.AppendLine(" and XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH )  ");
            // This parenthesis is closed at the append below, so in "Y" mode the OR stays inside
            // it and the quote and not-exists filters still apply to both branches. For example, a
            // row with JGBBJ 5 and WGCPBZ 'Y' is listed in "Y" mode but not in "N" mode.
            sbSQL.AppendLine(" and ( XLXSBJDMX_JGBBJ = 0 ");
            if (sWGCPTZBZ == "Y")
                sbSQL.AppendLine("  or  isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ");
            sbSQL.AppendLine("  )");
            sbSQL.AppendLine(" order by XLXSBJDMX_XSSX,XLXSBJDMX_XH ");

            // The only bind parameter. Its name must match the :XLXSBJDMX_BJDID placeholder above.
            entity.Param.Add("XLXSBJDMX_BJDID", sBJDID);

            return sbSQL.ToString();
        }

        /// <summary>
        /// 获取同级价格改变的因子值列表(因子|值,...)
        /// </summary>
        /// <param name="bWGCP"></param>
        /// <returns></returns>
        private string GetYZZList(bool bWGCP)
        {
            // Asks XLBJDUtils.GetBJDYZZ0 for the factor map of this quote. The inputs are the
            // BJFLID parameter, the bWGCP flag and option BJU003 passed twice, and the result is
            // flattened into "key|value" pairs.
            Dictionary<string, double> dictYZZ = XLBJDUtils.GetBJDYZZ0(PageParam.GetRTrimString("BJFLID"), bWGCP, true,
                this.GetOption(100860000, "BJU003"), this.GetOption(100860000, "BJU003"),
                "", "", "", "", sBJDID);
            StringBuilder sbYZZ = new StringBuilder();
            foreach (string sYZZ in dictYZZ.Keys)
            {
                // Each pair is followed by a comma, and TrimEnd removes the last one. For example,
                // {BJ01:2.5, BJ02:1} gives "BJ01|2.5,BJ02|1", and an empty map gives "".
                sbYZZ.Append(sYZZ + "|" + dictYZZ[sYZZ].ToString() + ",");
            }
            return sbYZZ.ToString().TrimEnd(',');
        }


        /// <summary>
        /// 外购产品更改操作
        /// </summary>
        /// <param name="iGridIndex"></param>
        private void UpdateWGCP(Int32 iGridIndex)
        {
            // Writes the flag for one grid row, given by its row index on the current page. It
            // refuses the change when the product is already in the price table for the quote
            // date; otherwise it updates the row, its factor columns and the recalculated values
            // in one transaction.
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            string sErrMsg = "";
            //检查是否报价参考价格
            //检查是否有记录在价格信息中，存在记录时不允许更改外购标志
            string sJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));
            // The row number and product keys come from DataKeys, so DataKeyNames must contain all
            // of them.
            string sXH = grdGrid.DataKeys[iGridIndex]["XLXSBJDMX_XH"].ToString().Trim();

            string sJLDW = grdGrid.DataKeys[iGridIndex]["XLXSBJDMX_JLDW"].ToString().Trim();//计量单位
            string sXLXHID = grdGrid.DataKeys[iGridIndex]["XLXSBJDMX_XLXHID"].ToString().Trim();//线缆型号
            string sXLGGID = grdGrid.DataKeys[iGridIndex]["XLXSBJDMX_XLGGID"].ToString().Trim();//线缆规格
            string sXLBZID = grdGrid.DataKeys[iGridIndex]["XLXSBJDMX_XLBZID"].ToString().Trim();//线缆标准
            string sDYDJID = grdGrid.DataKeys[iGridIndex]["XLXSBJDMX_DYDJID"].ToString().Trim();//电压等级
            string sWGCPJLDWID = base.GetOption(100860000, "BJU003");
            // Conversion ratio from the row's unit to the unit given by option BJU003 for this
            // product. Only factors whose SettleMode is "JJ" are multiplied by it.
            double rSWGCPHSBL = XLBJDUtils.GetHSBL(sJLDW, sWGCPJLDWID, sXLXHID, sXLGGID, sXLBZID, sDYDJID);

            // Returns a row when XLXSJGBMX has an entry for the same XLXH, XLBZ and DYDJ and price
            // table sJGFID, with the spec matched through XLXSBJXLGGTHB.
            sql.Clear();
            sql.Add(" select 1 from XLXSBJDMX where XLXSBJDMX_BJDID = :pBJDID and XLXSBJDMX_XH = :pBJDXH ");
            sql.Add(" and exists (select 1 from XLXSJGBMX left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
            sql.Add(" where XLXSJGBMX_XLXHID=XLXSBJDMX_XLXHID and XLXSBJXLGGTHB_XLGGID=XLXSBJDMX_XLGGID ");
            sql.Add(" and XLXSJGBMX_XLBZID=XLXSBJDMX_XLBZID and XLXSJGBMX_DYDJID = XLXSBJDMX_DYDJID and XLXSJGBMX_JGBID = :pJGFID ) ");
            sql.ParamByName("pBJDID").Value = this.sBJDID;
            sql.ParamByName("pBJDXH").Value = sXH;
            sql.ParamByName("pJGFID").Value = sJGFID;
            // By the time this handler runs, the postback has already changed the checkbox.
            // Flipping it back restores the state shown before the click, and FormAreaUpdate
            // pushes that state to the client. The method returns before any transaction is
            // opened.
            if (db.OpenDataSet(sql).Tables[0].Rows.Count > 0)
            {
                ShowMessage("当前报价产品已记录在外购价格表中，不允许变更外购标志！");
                if (((CheckBox)grdGrid.Rows[iGridIndex].Cells[0].FindControl("chkWGCP")).Checked) //点击了复选框
                {
                    ((CheckBox)grdGrid.Rows[iGridIndex].Cells[0].FindControl("chkWGCP")).Checked = false;
                }
                else
                {
                    ((CheckBox)grdGrid.Rows[iGridIndex].Cells[0].FindControl("chkWGCP")).Checked = true;
                }
                FormAreaUpdate();
                return;
            }
            // The flag update, the factor update and the recalculation commit together. Any
            // exception rolls back all three.
            try
            {
                db.BeginTrans();
                // The checkbox's new state decides the branch: checked writes 'Y' and uses
                // GetYZZList(true), unchecked writes 'N' and uses GetYZZList(false).
                if (((CheckBox)grdGrid.Rows[iGridIndex].Cells[0].FindControl("chkWGCP")).Checked) //点击了复选框
                {
                    sql.Clear();
                    sql.Add(" update XLXSBJDMX set XLXSBJDMX_WGCPBZ= 'Y',XLXSBJDMX_WHR=:XLXSBJDMX_WHR,XLXSBJDMX_WHRID=:XLXSBJDMX_WHRID,XLXSBJDMX_WHSJ=:XLXSBJDMX_WHSJ ");
                    sql.Add(" where 1=1  ");
                    sql.Add(" and XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID ");
                    sql.Add(" and XLXSBJDMX_XH=:XLXSBJDMX_XH ");
                    sql.ParamByName("XLXSBJDMX_WHR").Value = this.tSession.UserName;
                    sql.ParamByName("XLXSBJDMX_WHRID").Value = this.tSession.UserId;
                    // The timestamp is the web server's DateTime.Now. The bulk buttons use
                    // MISproUtils.GetServerTime instead.
                    sql.ParamByName("XLXSBJDMX_WHSJ").Value = System.DateTime.Now;
                    sql.ParamByName("XLXSBJDMX_BJDID").Value = this.sBJDID;
                    sql.ParamByName("XLXSBJDMX_XH").Value = sXH;
                    db.ExecSQL(sql);

                    #region 同级价格改变
                    // Recomputed inside the transaction, after the flag update, rather than read
                    // from the hidden fields.
                    string sYZZList = GetYZZList(true);
                    if (!sYZZList.Trim().Equals(""))
                    {
                        string[] sTJYZZList = sYZZList.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        sql.Clear();
                        // The XH=XH assignment lets every factor below be appended with a leading
                        // comma. The statement stays valid even when every factor is skipped.
                        sql.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_XH = XLXSBJDYZZ0_XH ");
                        for (int yzz = 0; yzz < sTJYZZList.Length; yzz++)
                        {
                            // The column suffix is the key with "BJ" removed, so "BJ07" targets
                            // XLXSBJDYZZ0_YZZ07. Keys that leave anything other than letters,
                            // digits or underscores are skipped, because the suffix is placed into
                            // the SQL text.
                            string sYZH = sTJYZZList[yzz].Split(new char[] { '|' })[0].Trim().Replace("BJ", "");
                            if (!System.Text.RegularExpressions.Regex.IsMatch(sYZH, "^[A-Za-z0-9_]+$"))
                                continue;
                            // Factors whose SettleMode is "JJ" are scaled by the unit ratio. With
                            // a value of 2.5 and a ratio of 1000, the column is set to 2500; other
                            // factors keep 2.5.
                            double rHSBL = 1;
                            if (XLBJDUtils.GetYZXXByYZID(sTJYZZList[yzz].Split(new char[] { '|' })[0].Trim()).SettleMode == "JJ")
                                rHSBL = rSWGCPHSBL;
                            // The value is formatted into the statement as text; it is not a bind
                            // parameter.
                            sql.Add(string.Format(",XLXSBJDYZZ0_YZZ{0}={1} ",
                                sTJYZZList[yzz].Split(new char[] { '|' })[0].Trim().Replace("BJ", ""),
                                rHSBL * CMISproConvert.StrToFloat(sTJYZZList[yzz].Split(new char[] { '|' })[1])));
                        }
                        // Limits the factor update to this quote and row. A row without an
                        // XLXSBJDYZZ0 record is left unchanged.
                        sql.Add(" where XLXSBJDYZZ0_BJDID=:pBJDID ");
                        sql.Add(" and XLXSBJDYZZ0_XH=:pBJDXH ");
                        sql.ParamByName("pBJDID").Value = this.sBJDID;
                        sql.ParamByName("pBJDXH").Value = sXH;
                        db.ExecSQL(sql);

                        // Recalculates the row sXH after its factors changed. Errors come back
                        // through sErrMsg, which the catch block shows.
                        XLBJDCalcUtils.CalcAfterBJDYZZChange(db, sql, this.sBJDID, 1, sXH, false, false, false, "",
                            System.DateTime.MinValue, base.GetOption(100860000, "BJU002"),
                            base.GetOption(100860000, "BJU003"), this.tSession.UserId, this.tSession.UserName, ref sErrMsg);
                    }
                    #endregion
                }
                else
                {
                    // Mirrors the checked branch, with 'N' and the non-WGCP factor list.
                    sql.Clear();
                    sql.Add(" update XLXSBJDMX set XLXSBJDMX_WGCPBZ= 'N',XLXSBJDMX_WHR=:XLXSBJDMX_WHR,XLXSBJDMX_WHRID=:XLXSBJDMX_WHRID,XLXSBJDMX_WHSJ=:XLXSBJDMX_WHSJ ");
                    sql.Add(" where 1=1  ");
                    sql.Add(" and XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID ");
                    sql.Add(" and XLXSBJDMX_XH=:XLXSBJDMX_XH ");
                    sql.ParamByName("XLXSBJDMX_WHR").Value = this.tSession.UserName;
                    sql.ParamByName("XLXSBJDMX_WHRID").Value = this.tSession.UserId;
                    sql.ParamByName("XLXSBJDMX_WHSJ").Value = System.DateTime.Now;
                    sql.ParamByName("XLXSBJDMX_BJDID").Value = this.sBJDID;
                    sql.ParamByName("XLXSBJDMX_XH").Value = sXH;
                    db.ExecSQL(sql);

                    #region 同级价格改变
                    string sYZZList = GetYZZList(false);
                    if (!sYZZList.Trim().Equals(""))
                    {
                        string[] sTJYZZList = sYZZList.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        sql.Clear();
                        sql.Add("update XLXSBJDYZZ0 set XLXSBJDYZZ0_XH = XLXSBJDYZZ0_XH ");
                        for (int yzz = 0; yzz < sTJYZZList.Length; yzz++)
                        {
                            string sYZH = sTJYZZList[yzz].Split(new char[] { '|' })[0].Trim().Replace("BJ", "");
                            if (!System.Text.RegularExpressions.Regex.IsMatch(sYZH, "^[A-Za-z0-9_]+$"))
                                continue;
                            double rHSBL = 1;
                            if (XLBJDUtils.GetYZXXByYZID(sTJYZZList[yzz].Split(new char[] { '|' })[0].Trim()).SettleMode == "JJ")
                                rHSBL = rSWGCPHSBL;
                            sql.Add(string.Format(",XLXSBJDYZZ0_YZZ{0}={1} ",
                                sTJYZZList[yzz].Split(new char[] { '|' })[0].Trim().Replace("BJ", ""),
                                rHSBL * CMISproConvert.StrToFloat(sTJYZZList[yzz].Split(new char[] { '|' })[1])));
                        }
                        sql.Add(" where XLXSBJDYZZ0_BJDID=:pBJDID ");
                        sql.Add(" and XLXSBJDYZZ0_XH=:pBJDXH ");
                        sql.ParamByName("pBJDID").Value = this.sBJDID;
                        sql.ParamByName("pBJDXH").Value = sXH;
                        db.ExecSQL(sql);

                        XLBJDCalcUtils.CalcAfterBJDYZZChange(db, sql, this.sBJDID, 1, sXH, false, false, false, "",
                            System.DateTime.MinValue, base.GetOption(100860000, "BJU002"),
                            base.GetOption(100860000, "BJU003"), this.tSession.UserId, 
                            this.tSession.UserName, ref sErrMsg);
                    }
                    #endregion
                }
                // Commits only after both the update and the recalculation have succeeded.
                db.CommitTrans();
            }
            catch (Exception ex)
            {
                // sErrMsg may already hold text from CalcAfterBJDYZZChange, so it is shown in
                // front of the exception message.
                ShowMessage(sErrMsg + " " + ex.Message);
                db.RollbackTrans();
            }
        }
        #endregion

        #region 工具类事件
        /// <summary>
        /// 导出外购产品
        /// </summary>
        // <param name="sender"></param>
        // <param name="e"></param>
        protected void btnDCWGCP_Click(object sender, EventArgs e)
        {
            // The temp file name follows the mode, and the download name below follows the same
            // rule.
            string sFileName = "外购产品报价.xls";
            if (sWGCPTZBZ == "N")//一般通知
            {
                sFileName = "无表价产品报价.xls";
            }

            string sFilePath = FileService.CombineTempPath(sFileName);
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            // JGBBJ is exported as the constant 0 and BZ as a blank, so the sheet's 表价 and 备注
            // columns never carry stored values.
            sql.Add(" select XLXSBJDMX_XSSX,XLXSBJDMX_XH,XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID, ");
            sql.Add(" rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLBZID,");
            sql.Add(" rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC)  as XLYSID, ");
            sql.Add(" XLXSBJDMX_BJCP,");
            sql.Add(" XLXSBJDMX_JLDW, XLXSBJDMX_BJSL , 0 as XLXSBJDMX_JGBBJ,");
            sql.Add(" ' ' as XLXSBJDMX_BZ ");
            sql.Add(" from XLXSBJDMX ");
            sql.Add(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
            sql.Add(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");

            sql.Add(" where 1=1 ");
            sql.Add(" and XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID ");
            // The export filter differs from the grid's. "N" mode takes zero-JGBBJ rows not in
            // XLXSBJYLZDMX, while the "Y" mode takes only rows flagged 'Y', with no JGBBJ or
            // XLXSBJYLZDMX condition.
            if (sWGCPTZBZ == "N")//尚未外购报价
            {
                sql.Add("  and XLXSBJDMX_JGBBJ = 0 ");
                sql.Add(" and not exists (select 1 from XLXSBJYLZDMX left join XLXSBJYLZD on XLXSBJYLZD_SQDH = XLXSBJYLZDMX_SQDH  where XLXSBJYLZD_BJDID = XLXSBJDMX_BJDID " +
                    " and  XLXSBJYLZDMX_BJDXH = XLXSBJDMX_XH )");
            }
            else
                sql.Add(" and isnull(XLXSBJDMX_WGCPBZ,'N') = 'Y' ");
            sql.Add(" order by XLXSBJDMX_XSSX,XLXSBJDMX_XH ");
            sql.ParamByName("XLXSBJDMX_BJDID").Value = this.sBJDID;
            DataSet dstmp = db.OpenDataSet(sql);

            System.Data.DataSet tempDataSetforExcel = new System.Data.DataSet();
            System.Data.DataTable tempDataTableforExcel = new System.Data.DataTable();
            tempDataTableforExcel.TableName = "外购产品报价";
            if (sWGCPTZBZ == "N")
                tempDataTableforExcel.TableName = "无表价产品报价";
            tempDataTableforExcel.Columns.Add("显示顺序", typeof(double)); //0
            tempDataTableforExcel.Columns.Add("型号", typeof(string));
            tempDataTableforExcel.Columns.Add("规格", typeof(string));
            tempDataTableforExcel.Columns.Add("标准", typeof(string));
            tempDataTableforExcel.Columns.Add("电压等级", typeof(string));
            tempDataTableforExcel.Columns.Add("计量单位", typeof(string));
            tempDataTableforExcel.Columns.Add("颜色", typeof(string));
            tempDataTableforExcel.Columns.Add("报价产品", typeof(string));
            tempDataTableforExcel.Columns.Add("报价数量", typeof(double));
            tempDataTableforExcel.Columns.Add("表价", typeof(double));
            tempDataTableforExcel.Columns.Add("备注", typeof(string));
            tempDataTableforExcel.Columns.Add("序号", typeof(double));
            tempDataSetforExcel.Tables.Add(tempDataTableforExcel);
            // With no matching rows, no file is written and only a message is shown.
            if (dstmp.Tables[0].Rows.Count > 0)
            {
                for (int j = 0; j < dstmp.Tables[0].Rows.Count; j++)
                {
                    DataRow tempDataRowforExcel = tempDataTableforExcel.NewRow();
                    // Text values placed in double columns are converted by the DataTable when
                    // they are assigned.
                    tempDataRowforExcel["显示顺序"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_XSSX"].ToString().Trim();
                    tempDataRowforExcel["型号"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_XLXHID"].ToString().Trim();
                    tempDataRowforExcel["规格"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_XLGGID"].ToString().Trim();
                    tempDataRowforExcel["标准"] = dstmp.Tables[0].Rows[j]["XLBZID"].ToString().Trim();
                    tempDataRowforExcel["电压等级"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_DYDJID"].ToString().Trim();
                    tempDataRowforExcel["计量单位"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_JLDW"].ToString().Trim();
                    tempDataRowforExcel["颜色"] = dstmp.Tables[0].Rows[j]["XLYSID"].ToString().Trim();
                    tempDataRowforExcel["报价产品"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_BJCP"].ToString().Trim();
                    tempDataRowforExcel["报价数量"] = CMISproConvert.StrToFloat(dstmp.Tables[0].Rows[j]["XLXSBJDMX_BJSL"].ToString().Trim());

                    tempDataRowforExcel["表价"] = CMISproConvert.StrToFloat(dstmp.Tables[0].Rows[j]["XLXSBJDMX_JGBBJ"].ToString().Trim());
                    tempDataRowforExcel["备注"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_BZ"].ToString().Trim();
                    tempDataRowforExcel["序号"] = dstmp.Tables[0].Rows[j]["XLXSBJDMX_XH"].ToString().Trim();
                    tempDataSetforExcel.Tables[0].Rows.Add(tempDataRowforExcel);
                }
                string sErrMsg = "";
                NpoiSheetData sheetDataForExcel = new NpoiSheetData();
                sheetDataForExcel.ColumnStyle = new Dictionary<string, NpoiColumnStyle>();
                NpoiColumnStyle columnStyle1 = new NpoiColumnStyle
                {
                    DataFormat = "@"
                };
                // Column C (规格) gets the text format "@", so specification codes are written as
                // literal text.
                sheetDataForExcel.ColumnStyle.Add("C", columnStyle1);
                sheetDataForExcel.ColumnType = new Dictionary<string, NpoiColumnType>();
                sheetDataForExcel.ColumnType.Add("I", 0);
                sheetDataForExcel.ColumnType.Add("J", 0);
                // The outcome is reported only through sErrMsg; an empty string means the file was
                // written.
                TExcelData.CreateExcel_NPOI(sFilePath, tempDataSetforExcel, true, null, sheetDataForExcel, ref sErrMsg);
                if (sErrMsg.Equals(""))
                {
                    FileInfo sFileInfo = new FileInfo(sFilePath);
                    // The handler is given the temp file name plus a download name that depends on
                    // the mode and keeps the real file extension.
                    string sURL = Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/TempFileDownload.ashx?TempFileName=" + sFileInfo.Name + "&FileName=外购产品报价" + sFileInfo.Extension;
                    if (sWGCPTZBZ == "N")
                        sURL = Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/TempFileDownload.ashx?TempFileName=" + sFileInfo.Name + "&FileName=无表价产品报价" + sFileInfo.Extension;
                    // A zero-size div holding an iframe that points at the download URL lets the
                    // browser fetch the file without leaving the page. The script runs through
                    // AJAXRunScript under the key "OPENJLDC".
                    string sRunScripts = "var JLDCDiv = document.createElement('div');JLDCDiv.style.width=0;JLDCDiv.style.height=0;JLDCDiv.id = 'DivifrDownLoad'; " +
                    "var ele=document.documentElement||document.body;ele.appendChild(JLDCDiv);" +
                    "var iJLDCfrm = document.createElement('iframe');iJLDCfrm.id = 'iJLDCfrmDownLoad';iJLDCfrm.src = '" + sURL +
                    "';iJLDCfrm.style.width = 0;iJLDCfrm.style.height = 0; JLDCDiv.appendChild(iJLDCfrm);";
                    base.AJAXRunScript(this, "OPENJLDC", sRunScripts);
                }
                else
                {
                    base.ShowMessage(sErrMsg);
                }
            }
            else
            {
                base.ShowMessage("无记录可以导出！");
            }
        }
        /// <summary>
        /// 导出外购产品菜单的下拉事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        protected void btnDCWGCP_MenuItemClick(object sender, string value)
        {
            // Only value "1", the single node added in btnDCWGCP_DropDown, is handled. Any other
            // value does nothing.
            switch (value)
            {
                case "1"://导入Excel

                    // Opens the import page as a dialog, passing through the quote ID, the mode
                    // and the quote's pricing parameters unchanged.
                    TPageParams tpageParams1 = new TPageParams();
                    tpageParams1.UrlPath = "XLBJD_WGCPBJDRInfo.aspx";
                    tpageParams1.Title = "导入Excel文件";
                    tpageParams1.AddString("BJDID", this.sBJDID); //报价单号
                    tpageParams1.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));   //报价分类
                    tpageParams1.AddString("JCLLX", PageParam.GetRTrimString("JCLLX"));//基础料类型
                    tpageParams1.AddString("LJJCLLX", PageParam.GetRTrimString("LJJCLLX"));   //电镀类型
                    tpageParams1.AddString("ZDXJJCLLX", PageParam.GetRTrimString("ZDXJJCLLX"));//组对型基础料类型
                    tpageParams1.AddString("CPBJMRXSWS", PageParam.GetRTrimString("CPBJMRXSWS"));//成品表价数量小数位数
                    tpageParams1.AddString("JYF", PageParam.GetRTrimString("JYF"));//检验费
                    tpageParams1.AddString("YSJDID", PageParam.GetRTrimString("YSJDID"));//仲裁检定
                    tpageParams1.AddString("GYSID", PageParam.GetRTrimString("GYSID")); //供应商
                    tpageParams1.AddString("YFWLID", PageParam.GetRTrimString("YFWLID"));//运输方式:BJU004,报价单默认物流
                    tpageParams1.AddString("BJHYF", PageParam.GetRTrimString("BJHYF"));//报价回运费
                    tpageParams1.AddString("WGCPTZBZ", this.sWGCPTZBZ);//外购产品通知状态(报价通知单),未通知:N,已通知:Y
                    tpageParams1.AddString("XSQYID", PageParam.GetRTrimString("XSQYID"));//销区域
                    tpageParams1.AddString("JGBID", PageParam.GetRTrimString("JGBID"));//价格版(修改项目用于报询价行存储返回价格的价格版ID) 
                    tpageParams1.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));//表价来源（X:线缆系统,Z:加载料线缆参考表价）//价格版链接路径
                    tpageParams1.AddString("JGBIDS", PageParam.GetRTrimString("JGBIDS"));//价格表ID
                    tpageParams1.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));//报价日期
                    tpageParams1.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));//含税标志
                    tpageParams1.AddString("BJLY", PageParam.GetRTrimString("BJLY"));//报价来源
                    tpageParams1.AddString("JSBLFS", PageParam.GetRTrimString("JSBLFS"));//系数获取方式
                    tpageParams1.AddString("TZCLHQ", PageParam.GetRTrimString("TZCLHQ"));//铜价获取方式
                    tpageParams1.AddString("JGCIDS", PageParam.GetRTrimString("JGCIDS"));//铜价ID列表
                    tpageParams1.AddString("JGBTJYS", PageParam.GetRTrimString("JGBTJYS"));//铜价计算因数
                    tpageParams1.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));//铜铜材料ID
                    tpageParams1.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));//铝铜材料ID
                    tpageParams1.AddString("TJ", PageParam.GetRTrimString("TJ"));//铜价
                    tpageParams1.AddString("LJ", PageParam.GetRTrimString("LJ"));//铝价
                    // The client ID of btnRefresh is passed to the dialog; that button's click
                    // handler rebinds this grid.
                    tpageParams1.AddString("btnRefreshCID", this.btnRefresh.ClientID);
                    OpenDialog(tpageParams1);

                    break;
                default:
                    {
                        break;
                    }
            }
        }
        #endregion

        #region 响应页面用户操作事件事件
        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            // Reuses the paging handler, which resets the query SQL and rebinds the grid.
            moduleGV_PageIndexChanging(null, null);
        }

        /// <summary>
        /// 外购产品复选框改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkWGCP_CheckedChanged(object sender, EventArgs e)
        {
            // Changes are written only in notified mode; in "N" mode the column is hidden, so no
            // write happens. The row comes from the checkbox's own row, not from SelectedIndex.
            if (sWGCPTZBZ == "Y")//外购产品报价通知
                UpdateWGCP(((GridViewRow)((CheckBox)sender).NamingContainer).RowIndex);
        }

        /// <summary>
        /// 全部清空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Nothing is written when the grid is empty.
            if (!(grdGrid.Rows.Count > 0))
            {
                ShowMessage("没有可操作的记录！");
                return;
            }

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            string sErrMsg = "";

            try
            {
                db.BeginTrans();

                // One server timestamp is used both for the row stamps and for the recalculation
                // calls.
                DateTime tWHSJ = MISproUtils.GetServerTime();
                string sJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));//价格回复ID,取报价日期对应的截至日

                sql.Clear();
                // Clears the flag on every 'Y' row of the whole quote, not just the current page.
                // Rows that already have an entry in price table sJGFID are left as they are,
                // using the same match as UpdateWGCP.
                sql.Add(" update XLXSBJDMX set XLXSBJDMX_WGCPBZ= 'N',XLXSBJDMX_WHR=:pWHR,XLXSBJDMX_WHRID=:pWHID,XLXSBJDMX_WHSJ=:pWHSJ ");
                sql.Add(" where 1=1  ");
                sql.Add(" and XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID and XLXSBJDMX_WGCPBZ = 'Y' ");
                sql.Add(" and not exists (select 1 from XLXSJGBMX left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID where XLXSJGBMX_XLXHID=XLXSBJDMX_XLXHID and XLXSBJXLGGTHB_XLGGID=XLXSBJDMX_XLGGID ");
                sql.Add(" and XLXSJGBMX_XLBZID=XLXSBJDMX_XLBZID and XLXSJGBMX_DYDJID = XLXSBJDMX_DYDJID and XLXSJGBMX_JGBID =:pJGFID ) ");
                sql.ParamByName("pWHR").Value = this.tSession.UserName;
                sql.ParamByName("pWHID").Value = this.tSession.UserId;
                sql.ParamByName("pWHSJ").Value = tWHSJ;
                sql.ParamByName("XLXSBJDMX_BJDID").Value = this.sBJDID;
                sql.ParamByName("pJGFID").Value = sJGFID;
                // Rows affected by the update. Factors are reprocessed only when at least one row
                // changed.
                int iRet = db.ExecSQL(sql);
                if (iRet > 0)//如果更改了，则要把成本价改掉
                {
                    string sYZZList = GetYZZList(false);
                    if (!sYZZList.Trim().Equals(""))
                    {
                        // The factor keys are joined under the single key "sTJYSList_" and the
                        // values are dropped. For example, "BJ01|2,BJ02|3" becomes {"sTJYSList_":
                        // "BJ01,BJ02"}.
                        string[] sTJYZZList = sYZZList.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        Dictionary<string, string> dictTJYSs = new Dictionary<string, string>();
                        for (int yz = 0; yz < sTJYZZList.Length; yz++)
                        {
                            if (dictTJYSs.ContainsKey("sTJYSList_"))//做一个BJG(改成成本价系数用)的键值
                                dictTJYSs["sTJYSList_"] = dictTJYSs["sTJYSList_"]
                                    + "," + sTJYZZList[yz].Split(new char[] { '|' })[0].Trim();
                            else
                                dictTJYSs.Add("sTJYSList_", sTJYZZList[yz].Split(new char[] { '|' })[0].Trim());
                        }
                        // Empty only when the list contained nothing but commas, because the split
                        // removes empty entries.
                        if (dictTJYSs.Keys.Count > 0)
                        {
                            string sOPPri = base.GetOption(100860000, "BJU002");//小数位数
                            string sOIJGJSBLFS = base.GetOption(100860000, "BJU003");//计算比率的方式
                            string sBJFLID = PageParam.GetRTrimString("BJFLID");
                            //添加条件一方法
                            XLBJDUtils.AddQuoteItemRecord(db, sBJDID, sBJFLID, sOIJGJSBLFS, dictTJYSs, false, "", 0,
                                false, false, false, tWHSJ, ref sErrMsg);
                            // 计算
                            XLBJDCalcUtils.CalcAfterBJDYZZChange(db, sql, sBJDID, 1, "", false, false, false, "", tWHSJ,
                                sOPPri, sOIJGJSBLFS, this.tSession.UserId, this.tSession.UserName, ref sErrMsg);
                        }
                    }
                }
                db.CommitTrans();
                // The grid is rebound only after a successful commit. On failure, the rows shown
                // stay as they were.
                btnRefresh_Click(null, null);
            }
            catch (Exception ex)
            {
                ShowMessage(sErrMsg + " " + ex.Message);
                db.RollbackTrans();
            }
        }

        /// <summary>
        /// 全选操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAll_Click(object sender, EventArgs e)
        {
            // Same pattern as btnClear_Click, but it sets the flag to 'Y' and uses the WGCP factor
            // list.
            if (!(grdGrid.Rows.Count > 0))
            {
                ShowMessage("没有可操作的记录！");
                return;
            }

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            string sErrMsg = "";

            try
            {
                db.BeginTrans();

                DateTime tWHSJ = MISproUtils.GetServerTime();
                string sJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));//价格回复ID,取报价日期对应的截至日

                sql.Clear();
                sql.Add(" update XLXSBJDMX set XLXSBJDMX_WGCPBZ= 'Y',XLXSBJDMX_WHR=:pWHR,XLXSBJDMX_WHRID=:pWHID,XLXSBJDMX_WHSJ=:pWHSJ ");
                sql.Add(" where 1=1  ");
                // Only zero-JGBBJ rows not yet flagged are set, with a null flag counted as 'N'.
                // Rows found in price table sJGFID are again excluded.
                sql.Add(" and XLXSBJDMX_BJDID=:XLXSBJDMX_BJDID and XLXSBJDMX_JGBBJ = 0 and isnull(XLXSBJDMX_WGCPBZ,'N')<>'Y' ");
                sql.Add(" and not exists (select 1 from XLXSJGBMX left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID where XLXSJGBMX_XLXHID=XLXSBJDMX_XLXHID and XLXSBJXLGGTHB_XLGGID=XLXSBJDMX_XLGGID ");
                sql.Add(" and XLXSJGBMX_XLBZID=XLXSBJDMX_XLBZID and XLXSJGBMX_DYDJID = XLXSBJDMX_DYDJID and XLXSJGBMX_JGBID =:pJGFID ) ");
                sql.ParamByName("pWHR").Value = this.tSession.UserName;
                sql.ParamByName("pWHID").Value = this.tSession.UserId;
                sql.ParamByName("pWHSJ").Value = tWHSJ;
                sql.ParamByName("XLXSBJDMX_BJDID").Value = this.sBJDID;
                sql.ParamByName("pJGFID").Value = sJGFID;
                int iRet = db.ExecSQL(sql);
                if (iRet > 0)//如果更改了，则要把成本价改掉
                {
                    // Built from GetYZZList(true), because the rows just changed to 'Y'.
                    string sYZZList = GetYZZList(true);
                    if (!sYZZList.Trim().Equals(""))
                    {
                        string[] sTJYZZList = sYZZList.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        Dictionary<string, string> dictTJYSs = new Dictionary<string, string>();
                        for (int yz = 0; yz < sTJYZZList.Length; yz++)
                        {
                            if (dictTJYSs.ContainsKey("sTJYSList_"))//做一个BJG(改成成本价系数用)的键值
                                dictTJYSs["sTJYSList_"] = dictTJYSs["sTJYSList_"]
                                    + "," + sTJYZZList[yz].Split(new char[] { '|' })[0].Trim();
                            else
                                dictTJYSs.Add("sTJYSList_", sTJYZZList[yz].Split(new char[] { '|' })[0].Trim());
                        }
                        if (dictTJYSs.Keys.Count > 0)
                        {
                            string sOPPri = base.GetOption(100860000, "BJU002");//小数位数
                            string sOIJGJSBLFS = base.GetOption(100860000, "BJU003");//计算比率的方式
                            string sBJFLID = PageParam.GetRTrimString("BJFLID");
                            //添加条件一方法
                            XLBJDUtils.AddQuoteItemRecord(db, sBJDID, sBJFLID, sOIJGJSBLFS, dictTJYSs, false, "", 0,
                                false, false, false, tWHSJ, ref sErrMsg);
                            // 计算
                            XLBJDCalcUtils.CalcAfterBJDYZZChange(db, sql, sBJDID, 1, "", false, false, false, "",
                              tWHSJ, sOPPri, sOIJGJSBLFS, this.tSession.UserId, this.tSession.UserName, ref sErrMsg);
                        }
                    }
                }
                db.CommitTrans();
                // The grid is refreshed after the commit so the new checkbox states are shown.
                btnRefresh_Click(null, null);
            }
            catch (Exception ex)
            {
                ShowMessage(sErrMsg + " " + ex.Message);
                db.RollbackTrans();
            }
        }

        /// <summary>
        /// 创建下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnDCWGCP_DropDown(object sender, EventArgs e)
        {
            // The menu is rebuilt on every open, so it always holds exactly one node with value
            // "1". WGCPTZBZ is re-read here, and the node caption follows the mode.
            btnDCWGCP.Nodes.Clear();
            sWGCPTZBZ = PageParam.GetRTrimString("WGCPTZBZ");//外购产品通知状态(报价通知单),未通知:N,已通知:Y
            if (sWGCPTZBZ == "N")//一般通知
            {
                btnDCWGCP.Nodes.Add(new gtTreeNode("1", "询回导入"));
            }
            else
                btnDCWGCP.Nodes.Add(new gtTreeNode("1", "导入外购产品"));

            //树形控件变化
            MenuAreaUpdate();
        }
        #endregion
    }
}
