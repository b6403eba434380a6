/*
 * Builds a read-only material cost breakdown for one quote line, chosen by the BJDID and XH page
 * parameters. Each of up to 80 material slots stored on that line becomes a grid row with its
 * quantity, unit price and cost, and the sum of the costs goes into txtCLCB. Page_Load configures
 * the grid from options and runs the first query. The query handler and the paging handler both
 * rebuild the rows through GetTable, which also recomputes the total each time it runs. The report
 * hooks reuse GetTable, and the buttons open an adjustment dialog, re-run the paging handler to
 * refresh, or open a structure-weight list.
 */
using System;
using System.Collections.Generic;
using BraraRia.N_MODEL.Page;
using BraraRia.N_WORKFLOW.Config;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.DbOperation;
using System.Data;
using BraraRia.N_MISPRO;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 成本追溯


    /// </summary>
    public partial class XLBJD_JGECBZSList : SingleGridBase
    {
        /// <summary>
        /// One entity instance serves the whole request. It is handed to the base as CurEntity, and
        /// both query handlers overwrite its QuerySelSql before calling the base.
        /// </summary>
        private PriceGapEntity entity = new PriceGapEntity();

        /// <summary>
        /// 注册MasterPage定义事件处理程序


        /// </summary>
        public new MasterSingleGrid Master
        {
            get
            {
                // A direct cast, so it throws InvalidCastException if the page is ever placed
                // under a master of another type.
                return (MasterSingleGrid)base.Master;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // These base settings, including the module number that btnTZJG_Click reuses for its
            // dialog, are all assigned before InitPage is called further down.
            UMID = 100860174;
            this.UMName = "成本追溯";
            this.CurMaster = this.Master;
            this.ModuleGV = grdContentGrid;
            this.CurEntity = entity;
            this.PageWidth = 700;
            this.PageHeight = 500;

            // 基类标准按钮设计
            this.Master.EnableQueryBtn = false;
            this.Master.EnableAttachBtn = false;
            this.Master.EnableNewBtn = false;
            this.Master.EnableViewBtn = false;
            this.Master.EnableEditBtn = false;
            this.Master.EnableCopyBtn = false;
            this.Master.EnableDeleteBtn = false;

            this.InitPage();

            // Returning false from the client double-click handler suppresses the row double-click
            // action, which fits the disabled view and edit buttons.
            this.ModuleGV.OnClientDblClick = "return false;";
            // px0 is always filled with 0 by GetTable, so its column carries no information and is
            // hidden.
            grdContentGrid.FindColumnByFieldName("px0").Visible = false;
            //小数点位数
            if (GetOption(100860000, "BJU002") != null)
            {
                // The same option value sets the decimals of the grid's cost column and of the
                // total box, so rows and total show the same precision.
                grdContentGrid.FindColumnExByFieldName("CLCB").NumberDecimalPlace = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);

                this.txtCLCB.DecimalPlaces = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);
            }
            //列头显示
            if (GetOption(100860000, "BJU003") != null)
            {
                // With a unit option value U, the headers read "材料用量(Kg/U)" and "材料成本(元/U)", and
                // the unit label reads "元/U".
                grdContentGrid.FindColumnByFieldName("CLSL").HeaderText = "材料用量(Kg/" + GetOption(100860000, "BJU003") + ")";
                grdContentGrid.FindColumnByFieldName("CLCB").HeaderText = "材料成本(元/" + GetOption(100860000, "BJU003") + ")";
                ((System.Web.UI.WebControls.Label)this.lblDW).Text = "元/" + GetOption(100860000, "BJU003") + "";
            }
            
            // The first load runs the query explicitly. On postbacks the grid is refilled only by
            // the query, paging or refresh handlers.
            if (!IsPostBack)
            {
                //引入已设计数据


                Master_OnStandardQuery(null, null);

                // lblBJCP is set only on the first load. After that it keeps its text through
                // postbacks through its own state.
                this.lblBJCP.Text = GetBJCP();
            }
            // This runs on every request, after the option-driven formatting. The price column
            // always uses the shared price precision, not BJU002.
            grdContentGrid.FindColumnExByFieldName("CLJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
        }

        /// 标准查询 基础数据处理


        /// </summary>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            //指定查询语句，实际不会执行，通过数据源直接绑定


            entity.EntityTable.QuerySelSql = "select 1 from XLXSCLQD where 1<>1";

            // The base handler runs against the empty placeholder query. Its result is then
            // replaced by the data that GetTable builds.
            base.Master_OnStandardQuery(sender, e);

            //获取列表数据源


            DataSet dsDataSet = GetTable();

            //绑定


            entity.GridDataBind(grdContentGrid, tSession);
            // The row count is passed along with the table, so paging works over the in-memory
            // rows.
            entity.GridDataBind(grdContentGrid, dsDataSet.Tables[0], dsDataSet.Tables[0].Rows.Count);

            grdContentGrid.DataSource = dsDataSet;
        }

        /// 标准查询 移动页码


        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            //指定查询语句，实际不会执行，通过数据源直接绑定


            entity.EntityTable.QuerySelSql = "select 1 from XLXSCLQD where 1<>1";

            // The base paging logic runs first, so the new page index is in place before the rows
            // are rebound.
            base.moduleGV_PageIndexChanging(sender, e);

            //重置列表选中行


            grdContentGrid.SelectedIndex = -1;

            //获取列表数据源


            DataSet dsDataSet = GetTable();

            //绑定


            entity.GridDataBind(grdContentGrid, tSession);
            entity.GridDataBind(grdContentGrid, dsDataSet.Tables[0], dsDataSet.Tables[0].Rows.Count);

            grdContentGrid.DataSource = dsDataSet;
        }

        /// 标准列表 行添加事件

        /// </summary>
        protected override void moduleGV_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            // Only data rows are touched; header, footer and pager rows pass straight to the base.
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                // The cost link appears only when both page parameters are exactly "Y". Otherwise
                // the cell stays plain text.
                if (PageParam.GetRTrimString("TZCLHQ").Equals("Y") && PageParam.GetRTrimString("CANEDIT").Equals("Y"))
                {
                    // The fifth cell's text is padded to the price precision with strPadRight and
                    // wrapped in a link. Its click calls the client CellClick with the first,
                    // second and fourth cell texts, each escaped by strJsArg for a JavaScript
                    // string literal.
                    e.Row.Cells[4].Text = string.Format("<A href='#' onclick=\"CellClick('{0}','{1}','{2}') \"><U>" + strPadRight(e.Row.Cells[4].Text.ToString().Trim(), XLBJDUtils.BJCLPriceDecimal) + "</U></A>", XLBJDUtils.strJsArg(e.Row.Cells[0].Text.Trim()), XLBJDUtils.strJsArg(e.Row.Cells[1].Text.Trim()), XLBJDUtils.strJsArg(e.Row.Cells[3].Text.Trim()));
                }
            }

            // The base runs after the cell markup is replaced, so it sees the link version of the
            // row.
            base.moduleGV_RowDataBound(sender, e);
        }

        /// 报表数据加载


        /// </summary>
        protected override void ReportRecordSetAdd()
        {
            // The report gets a fresh GetTable result, so it matches the current database state
            // rather than the grid's last binding.
            DataSet dsDataSet = GetTable();

            AddUserReportDataSet("XLXSBJDMXCLCB", dsDataSet);

            base.ReportRecordSetAdd();
        }

        /// 报表配置信息加载


        /// </summary>
        protected override void ReportDataSetAdd()
        {
            //获取列表数据源


            DataSet dsDataSet = GetTable();

            //标题


            for (int num = 0; num < grdContentGrid.Columns.Count; num++)
            {
                // Assumes every grid column is a BoundField; any other column type makes this cast
                // throw.
                string sDataField = ((System.Web.UI.WebControls.BoundField)grdContentGrid.Columns[num]).DataField.ToString().Trim();

                string sHeaderText = grdContentGrid.Columns[num].HeaderText;

                // Each column is registered with type "S", so numeric columns such as CLSL and
                // CLCB are declared as strings to the report.
                AddUserReportField("XLXSBJDMXCLCB", sDataField, sHeaderText, "S");
            }

            base.ReportDataSetAdd();
        }

        /// 从后台获取列表数据源

        /// </summary>
        /// <returns></returns>
        private DataSet GetTable()
        {
            //报价单ID
            string sBJDID = PageParam.GetRTrimString("BJDID");
            //明细序号
            string sXH = PageParam.GetRTrimString("XH");

            //帮定数据构造

            DataSet dsDataSet = new DataSet();

            //物料互转关系

            TDatabase tdb = TContextDatabases.GetDatabase("DBERP");
            // Maps a material id to a replacement id. GetTable uses it to swap the id before
            // looking up the material description.
            Dictionary<string, string> dicWL = new Dictionary<string, string>();

            SqlBuilder tSql = new SqlBuilder(tdb);

            tSql.Clear();
            tSql.Add(" select XLXSBJCLWL_WLID,XLXSBJCLWL_JGYWLID ");
            tSql.Add(" from XLXSBJCLWL ");
            // Rows whose replacement id is '-' are skipped, so those materials keep their own id.
            tSql.Add(" where XLXSBJCLWL_JGYWLID <> '-' ");

            DataSet dsXLWL = tdb.OpenDataSet(tSql);

            if (dsXLWL.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow drTemp in dsXLWL.Tables[0].Rows)
                {
                    string sWLID = drTemp["XLXSBJCLWL_WLID"].ToString().Trim();
                    string sZdWLID = drTemp["XLXSBJCLWL_JGYWLID"].ToString().Trim();
                    // When a material id repeats, the first row read wins and later ones are
                    // ignored.
                    if (!dicWL.ContainsKey(sWLID))
                    {
                        dicWL.Add(sWLID, sZdWLID);
                    }
                }
            }

            //不计入成本的

            Dictionary<string, string> dicBJRCB = new Dictionary<string, string>();

            // The excluded-slot list is loaded only if at least one XLJGCZBLM row is flagged 'Y'
            // and has a non-blank CLQDL. Otherwise dicBJRCB stays empty and every slot counts
            // toward cost.
            if (CMISproDataBase.ExistsRecord("DBERP", "select 1 from XLJGCZBLM where isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' and isnull(XLJGCZBLM_CLQDL,' ')<>' ' "))
            {
                tSql.Clear();
                // Only entries for this quote and this line number apply.
                tSql.Add(" select BJDLJZSBJRCBLM_XH,BJDLJZSBJRCBLM_BJDCLCBLMH from BJDLJZSBJRCBLM where BJDLJZSBJRCBLM_BJDID = :pBJDID and BJDLJZSBJRCBLM_XH=:pXH ");
                tSql.ParamByName("pBJDID").Value = sBJDID;
                tSql.ParamByName("pXH").Value = sXH;

                DataSet dsTmp = tdb.OpenDataSet(tSql);

                if (dsTmp.Tables[0].Rows.Count > 0)
                {
                    foreach (System.Data.DataRow drTemp in dsTmp.Tables[0].Rows)
                    {
                        string sBJRCLCBLMH = drTemp["BJDLJZSBJRCBLM_BJDCLCBLMH"].ToString().Trim();
                        // Keys are compared later with the two-digit slot number, such as "07", so
                        // only stored values in that form take effect.
                        if (!dicBJRCB.ContainsKey(sBJRCLCBLMH)) dicBJRCB.Add(sBJRCLCBLMH, sBJRCLCBLMH);
                    }
                }
            }
            
            //材料清单

            tSql = new SqlBuilder(tdb);
            tSql.Clear();
            tSql.Add("select XLXSBJDCLCB_BJDID, XLXSBJDCLCB_XH");
            // Selects 2 key columns plus 80 triples of quantity, material id and unit price, 242
            // columns in all, with suffixes "01" to "80".
            for (int i = 1; i <= 80; i++)
            {
                tSql.Add(string.Format(",XLXSBJDCLCB_CLSL{0}", i.ToString().PadLeft(2, '0').Trim()));
                tSql.Add(string.Format(",XLXSBJDCLCB_CLID{0}", i.ToString().PadLeft(2, '0').Trim()));
                tSql.Add(string.Format(",XLXSBJDCLCB_CLDJ{0}", i.ToString().PadLeft(2, '0').Trim()));
            }
            tSql.Add(" from XLXSBJDCLCB ");
            tSql.Add(" where XLXSBJDCLCB_BJDID=:pBJDID and XLXSBJDCLCB_XH=:pXH  ");
            tSql.ParamByName("pBJDID").Value = sBJDID;
            tSql.ParamByName("pXH").Value = sXH;

            // A quote line should have at most one row. Only Rows[0] is read below.
            DataSet dsCLSL = tdb.OpenDataSet(tSql);

            // Cost and quantity are doubles so they can be summed. The price stays as its original
            // text.
            DataTable dtTbl01 = new DataTable();
            dtTbl01.Columns.Add("BJCLID", typeof(System.String));
            dtTbl01.Columns.Add("BJCLMC", typeof(System.String));
            dtTbl01.Columns.Add("BJHQ", typeof(System.String));
            dtTbl01.Columns.Add("WLXX", typeof(System.String));
            dtTbl01.Columns.Add("CLJG", typeof(System.String));
            dtTbl01.Columns.Add("CLSL", typeof(System.Double));
            dtTbl01.Columns.Add("px0", typeof(System.Double));
            dtTbl01.Columns.Add("CLCB", typeof(System.Double));

            // With no stored row for this quote line, the table keeps its columns and simply has
            // no rows.
            if (dsCLSL.Tables[0].Rows.Count > 0)
            {

                for (int i = 1; i <= 80; i++)
                {
                    // Two-digit slot number, for example 7 gives "07". It is the key checked
                    // against dicBJRCB.
                    string sCLXH = i.ToString().PadLeft(2, '0');
                    string sCLID = dsCLSL.Tables[0].Rows[0][string.Format("XLXSBJDCLCB_CLID{0}", i.ToString().PadLeft(2, '0').Trim())].ToString().Trim();
                    // An empty material id marks an unused slot, and that slot is skipped whatever
                    // its quantity.
                    if (sCLID.Equals(""))
                    {
                        continue;
                    }
                    string sBJCLID = "";
                    string sWLID = "";
                    // A stored id "A|B" yields quote material A and material B; any parts after
                    // the second are ignored. An id without '|' leaves the material id empty.
                    if (sCLID.Contains("|"))
                    {
                        sBJCLID = sCLID.Split('|')[0];
                        sWLID = sCLID.Split('|')[1];
                    }
                    else sBJCLID = sCLID;

                    string sCLSLText = dsCLSL.Tables[0].Rows[0][string.Format("XLXSBJDCLCB_CLSL{0}", i.ToString().PadLeft(2, '0').Trim())].ToString().Trim();
                    double dCLSL = CMISproConvert.StrToFloat(sCLSLText);

                    string CLDJText = dsCLSL.Tables[0].Rows[0][string.Format("XLXSBJDCLCB_CLDJ{0}", i.ToString().PadLeft(2, '0').Trim())].ToString().Trim();
                    // Cost is quantity times unit price, rounded to 6 places. For example, "2.5"
                    // times "3.2" gives 8.
                    string sCLCBText = NumberUtils.RoundX(CMISproConvert.StrToFloat(sCLSLText) * CMISproConvert.StrToFloat(CLDJText), 6).ToString().Trim();                    

                    // Slots whose quantity is zero or negative produce no row, even when a
                    // material id is set.
                    if (dCLSL > 0)
                    {
                        #region 添加一行数据

                        // The replacement mapping is applied before GetWLXX, so the row shows the
                        // mapped material's description.
                        if (dicWL.ContainsKey(sWLID)) sWLID = dicWL[sWLID];
                        string sWLXX = GetWLXX(sWLID);
                        string sCLMC = GetBJCLMC(sBJCLID);

                        // An excluded slot still gets a row with its quantity and price. Only its
                        // name is marked, and its cost is forced to 0 further down.
                        if (dicBJRCB.ContainsKey(sCLXH)) sCLMC += "(不计入成本)";

                        string sBJHQ = GetBJCLHQ(sBJCLID);

                        DataRow dr0 = dtTbl01.NewRow();
                        dr0["BJCLID"] = sBJCLID;
                        dr0["BJCLMC"] = sCLMC;
                        dr0["BJHQ"] = sBJHQ;
                        dr0["WLXX"] = sWLXX;
                        dr0["CLJG"] = CLDJText;
                        dr0["CLSL"] = dCLSL;
                        // The hidden px0 column is always 0.
                        dr0["px0"] = 0;
                        dr0["CLCB"] = CMISproConvert.StrToFloat(sCLCBText);
                        if (dicBJRCB.ContainsKey(sCLXH)) dr0["CLCB"] = 0;
                        dtTbl01.Rows.Add(dr0);
                        #endregion
                    }
                }
            }
            dsDataSet.Tables.Add(dtTbl01);

            //明细总材料成本
            txtCLCB.Value = 0;
            // Tables[0] always exists. With no quote line found above it is empty and the total
            // stays 0.
            for (int i = 0; i < dsDataSet.Tables[0].Rows.Count; i++)
            {
                // Excluded slots contribute 0 here, because their CLCB was zeroed when the row was
                // built.
                txtCLCB.Value = txtCLCB.Value + CMISproConvert.StrToFloat(dsDataSet.Tables[0].Rows[i]["CLCB"].ToString());
            }

            return dsDataSet;
        }

        //本地查询材料名称

        /// </summary>
        /// <param name="sBJCLID"></param>
        /// <returns></returns>
        private string GetBJCLMC(string sBJCLID)
        {
            // Each call opens its own query, so GetTable issues one name lookup per material row.
            TDatabase tdb = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder tSql = new SqlBuilder(tdb);

            tSql.Add(" select XLXSBJCL_BJCLMC from XLXSBJCL where XLXSBJCL_BJCLID=:pBJCLID ");
            tSql.ParamByName("pBJCLID").Value = sBJCLID.Trim();

            DataSet dsDataSet = tdb.OpenDataSet(tSql);

            // An unknown quote material id gives an empty name rather than an error.
            if (dsDataSet.Tables[0].Rows.Count > 0) return dsDataSet.Tables[0].Rows[0]["XLXSBJCL_BJCLMC"].ToString().Trim();
            else return "";
        }

        //材料ID 行情

        /// </summary>
        /// <param name="sBJCLID"></param>
        /// <returns></returns>
        private string GetBJCLHQ(string sBJCLID)
        {
            TDatabase tdb = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder tSql = new SqlBuilder(tdb);

            // A stored '1' maps to "1|材料行情". Any other value, including null, maps to "2|物料行情".
            tSql.Add(" select case XLXSBJCL_BJHQ when '1' then '1|材料行情' else '2|物料行情' end as XLXSBJCL_BJHQ from XLXSBJCL where XLXSBJCL_BJCLID=:pBJCLID ");
            tSql.ParamByName("pBJCLID").Value = sBJCLID.Trim();

            DataSet dsDataSet = tdb.OpenDataSet(tSql);

            // An empty result means the quote material id has no row in XLXSBJCL.
            if (dsDataSet.Tables[0].Rows.Count > 0) return dsDataSet.Tables[0].Rows[0]["XLXSBJCL_BJHQ"].ToString().Trim();
            else return "";
        }

        //本地查询物料信息

        /// </summary>
        /// <returns></returns>
        private string GetWLXX(string sWLID)
        {
            TDatabase tdb = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder tSql = new SqlBuilder(tdb);

            tSql.Add("select WL_MC,WL_GG from WL where WL_WLID=:pWLID");
            tSql.ParamByName("pWLID").Value = sWLID.Trim();

            DataSet dsDataSet = tdb.OpenDataSet(tSql);

            // Returns "id|name|spec" when the material exists, or just the trimmed id when it does
            // not. An empty id therefore yields an empty string.
            if (dsDataSet.Tables[0].Rows.Count > 0) return sWLID.Trim() + "|" + dsDataSet.Tables[0].Rows[0]["WL_MC"].ToString().Trim() + "|" + dsDataSet.Tables[0].Rows[0]["WL_GG"].ToString().Trim();
            else return sWLID.Trim();
        }

        //产品信息构造

        /// </summary>
        private string GetBJCP()
        {
            // Builds the product caption from the model, spec and voltage ids and the looked-up
            // make-up description. Each non-empty part is HTML-encoded and prefixed by two
            // non-breaking spaces.
            string sResult = "";

            //获取基础数据


            string sXLXHID = PageParam.GetRTrimString("XLXHID");
            string sXLGGID = PageParam.GetRTrimString("XLGGID");
            // Unlike the other three parts, this one is looked up, so it shows as "id|type name",
            // or it is left out when no XLBZ row matches.
            string sXLBZID = GetXLBZXX(PageParam.GetRTrimString("XLBZID"));
            string sDYDJID = PageParam.GetRTrimString("DYDJID");

            //构造信息


            if (!sXLXHID.Equals(""))
            {
                // Example: model "A", an empty spec, make-up "B|C" and no voltage give
                // "&nbsp;&nbsp;A&nbsp;&nbsp;B|C".
                sResult = sResult + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sXLXHID);
            }

            if (!sXLGGID.Equals(""))
            {
                sResult = sResult + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sXLGGID);
            }

            if (!sXLBZID.Equals(""))
            {
                sResult = sResult + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sXLBZID);
            }

            if (!sDYDJID.Equals(""))
            {
                sResult = sResult + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sDYDJID);
            }

            // Trim does not remove the leading "&nbsp;" entities, because they are text rather
            // than whitespace.
            sResult = sResult.Trim();

            return sResult;
        }

        //获取型令编制信息

        /// </summary>
        private string GetXLBZXX(string sXLBZID)
        {
            TDatabase tdb = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder tSql = new SqlBuilder(tdb);

            tSql.Clear();
            // Joins the trimmed id and type name with '|' using the SQL || operator.
            tSql.Add(" select rtrim(XLBZ_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as XLBZ_XLBZID from XLBZ where XLBZ_XLBZID= :pXLBZID  ");
            tSql.ParamByName("pXLBZID").Value = sXLBZID;

            DataSet dsDataSet = tdb.OpenDataSet(tSql);

            if (dsDataSet.Tables[0].Rows.Count > 0)
            {
                return dsDataSet.Tables[0].Rows[0][0].ToString().Trim();
            }
            else return "";
        }

        /// </summary>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private string strPadRight(string s, int x)
        {
            string sValue = s;
            // A value with exactly one '.' has its fraction right-padded with zeros: "12.5" with x
            // = 3 gives "12.500". Padding never shortens, so "1.23456" with x = 2 is returned
            // unchanged.
            if (sValue.Split('.').Length == 2)
            {
                sValue = sValue.Split('.')[0] + "." + sValue.Split('.')[1].PadRight(x, '0');
            }
            else
            {
                string temp = "0";
                // A value without a fraction gets '.' and x zeros: "12" with x = 2 gives "12.00".
                // When x is 0 the value is returned as is.
                if (x > 0)
                {
                    temp = temp.PadRight(x, '0');
                    sValue = sValue + "." + temp;
                }
            }
            return sValue;
        }

        protected void btnTZJG_Click(object sender, EventArgs e)
        {
            TPageParams pageparams = new TPageParams();
            pageparams.UrlPath = "MaterialQuoteAdjustList.aspx";
            // Example: id "A1", name "铜" and an empty material text give "调整材料行情：A1|铜". A
            // non-empty material text is appended inside 【】.
            pageparams.Title = "调整材料行情：" + this.txtBJCLID.Value.Trim() + "|" + this.txtBJCLMC.Value.Trim() + (this.txtWLXX.Value.Trim().Equals("") ? "" : "【" + this.txtWLXX.Value.Trim() + "】");
            pageparams.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
            pageparams.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
            pageparams.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));
            pageparams.AddString("JGBID", PageParam.GetRTrimString("JGBID"));
            pageparams.AddString("JCLLX", PageParam.GetRTrimString("JCLLX"));
            pageparams.AddString("LJJCLLX", PageParam.GetRTrimString("LJJCLLX"));
            pageparams.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));
            pageparams.AddString("BJLY", PageParam.GetRTrimString("BJLY"));
            pageparams.AddString("ZDXJJCLLX", PageParam.GetRTrimString("ZDXJJCLLX"));
            // Hands the dialog the client id of the hidden refresh button, alongside the forwarded
            // quote parameters.
            pageparams.AddString("btnRefreshCID", this.btnRefreshCLHQTZ.ClientID);
            pageparams.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));
            pageparams.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));
            pageparams.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));
            pageparams.AddString("TJ", PageParam.GetRTrimString("TJ"));
            pageparams.AddString("LJ", PageParam.GetRTrimString("LJ"));
            pageparams.AddString("CPBJMRXSWS", PageParam.GetRTrimString("CPBJMRXSWS"));
            pageparams.AddString("JYF", PageParam.GetRTrimString("JYF"));
            pageparams.AddString("YSJDID", PageParam.GetRTrimString("YSJDID"));
            pageparams.AddString("GYSID", PageParam.GetRTrimString("GYSID"));
            pageparams.AddString("YFWLID", PageParam.GetRTrimString("YFWLID"));
            pageparams.AddString("BJHYF", PageParam.GetRTrimString("BJHYF"));

            // The quote material id comes from the hidden field, not from the page parameters
            // forwarded above it.
            pageparams.AddString("BJCLID", this.txtBJCLID.Value.Trim());

           OpenModuleDialog(100860174, pageparams); 
        }

        protected void btnRefreshCLHQTZ_Click(object sender, EventArgs e)
        {
            // The paging handler resets the selection to -1, so the current index is saved here
            // and restored afterwards. For example, row 3 stays selected as long as the refreshed
            // page still has that row.
            int iselectIndex = grdContentGrid.SelectedIndex;

            // Called with null arguments to reuse its rebuild logic without a real paging event.
            moduleGV_PageIndexChanging(null, null);

            grdContentGrid.SelectedIndex = iselectIndex;
        }

        protected void lblBJCP_Click(object sender, EventArgs e)
        {
            string jgCZBID = "";
            string jgCZBBBID = "";
            string sXLXHID = PageParam.GetRTrimString("XLXHID");
            string sXLGGID = PageParam.GetRTrimString("XLGGID");
            string sXLBZID = PageParam.GetRTrimString("XLBZID");
            string sDYDJID = PageParam.GetRTrimString("DYDJID");

            //获取结构尺寸重量表

            TDatabase tdb = TContextDatabases.GetDatabase("DBERP");

            //查询结构尺寸重量表


            SqlBuilder tSql = new SqlBuilder(tdb);

            tSql.Clear();
            tSql.Add(" select XLXSCLQD_JGCZBID as JGCZBID, XLXSCLQD_JGCZBBBID  as JGCZBBBID");
            tSql.Add(" from XLXSCLQD where 1=1 and XLXSCLQD_WPID ='ZZZZ'  ");
            tSql.Add(" and XLXSCLQD_XLXHID = :pXLXHID ");
            tSql.Add(" and XLXSCLQD_XLGGID = :pXLGGID ");
            tSql.Add(" and XLXSCLQD_XLBZID = :pXLBZID ");
            tSql.Add(" and XLXSCLQD_DYDJID = :pDYDJID ");
            tSql.ParamByName("pXLXHID").Value = sXLXHID;
            tSql.ParamByName("pXLGGID").Value = sXLGGID;
            tSql.ParamByName("pXLBZID").Value = sXLBZID;
            // A blank voltage id is sent as a single space, so it matches records that store a
            // space rather than an empty value.
            tSql.ParamByName("pDYDJID").Value = sDYDJID.Equals("") ? " " : sDYDJID;

            DataSet dsDataSet = tdb.OpenDataSet(tSql);

            if (dsDataSet.Tables[0].Rows.Count > 0)
            {
                jgCZBBBID = dsDataSet.Tables[0].Rows[0]["JGCZBBBID"].ToString().Trim();
                // The id passed to the list combines the structure table id and its version as
                // "id|version". The version is also passed on its own.
                jgCZBID = dsDataSet.Tables[0].Rows[0]["JGCZBID"].ToString().Trim() + "|" + jgCZBBBID;
            }
            else
            {
                // When no matching 'ZZZZ' row exists, the user is told to check module 102579008,
                // and no dialog opens.
                ShowMessage("未查询到结构尺重表信息，请在102579008|报价材料用量模块检查该记录是否补充完整并流转结束！");
                return;
            }

            TPageParams pageParams = new TPageParams();
            pageParams.UrlPath = "../Components/N_XLBJCL/CLQDList.aspx";
            // The list opens in callback mode as function module 102579001, scoped to the found
            // structure-weight table.
            pageParams.CallAction = TPageCallAction.caCallback;
            pageParams.AddString("JGCZBIDFromJGCZBML", jgCZBID);
            pageParams.AddString("JGCZBBBIDFromJGCZBML", jgCZBBBID);
            OpenFuncModuleDialog(102579001, pageParams);
        }
    }
}
