/*
 * Builds a cost breakdown for one quoted product, identified by the page parameters XLXHID,
 * XLGGID, XLBZID and DYDJID, and shows the summed material cost in MaterialCostBox. Page_Load sets
 * up the master toolbar and the grid, and on the first request it runs Master_OnStandardQuery and
 * then InitControl. Paging and the refresh button rebuild the same data through
 * moduleGV_PageIndexChanging. Every rebuild and each report export goes through GetTable. GetTable
 * may swap the product key for another catalog row, prices each list column from one of two
 * sources, writes and then removes temporary rows in V_XLXSCLQDWLHQ, and assembles one large
 * CASE-based query. Row binding can turn a price cell into a client link, and the two button
 * handlers open an adjustment dialog or the product's list in view mode.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class CostTraceList : SingleGridBase
    {
        /// <summary>
        /// Shared by every handler and handed to the base page as CurEntity. Before each rebind its
        /// QuerySelSql is set to a statement whose where clause is never true, so that statement
        /// can return no rows; the rows from GetTable are then bound.
        /// </summary>
        private MaterialCostEntity entity = new MaterialCostEntity();

        /// <summary>
        /// Runs on every request. The option-driven column settings and the CLJG decimal places are
        /// applied on postbacks too. The report query and the label setup run only on the first
        /// request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UMID = 100860174;
            UMName = "成本追溯";
            this.CurMaster = this.Master;
            this.ModuleGV = this.grdContentGrid;
            this.CurEntity = entity;
            this.PageWidth = 700;
            this.PageHeight = 500;

            Master.EnableQueryBtn = false;
            Master.EnableAttachBtn = false;
            Master.EnableNewBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableDeleteBtn = false;
            this.InitPage();
            //双击暂不可查看明细
            this.ModuleGV.OnClientDblClick = "return false;";
            //隐藏 排序0分组字段
            this.grdContentGrid.FindColumnByFieldName("px0").Visible = false;
            //成本保留位数
            if (GetOption(100860000, "BJU002") != null)
            {
                // The BJU002 option is parsed as an integer and used as the decimal places of both
                // the CLCB column and the total box. GetTable reads the same option for its
                // rounding scale; there an empty value means 5, and the result is held within
                // 0..8.
                this.grdContentGrid.FindColumnExByFieldName("CLCB").NumberDecimalPlace = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);
                this.MaterialCostBox.DecimalPlaces = CMISproConvert.StrToInt(GetOption(100860000, "BJU002"), 2);
            }
            if (GetOption(100860000, "BJU003") != null)
            {
                // The BJU003 option text becomes the unit in both headers and in the unit label.
                // For example, a value of "m" gives the header "材料用量(Kg/m)" and the label "元/m".
                this.grdContentGrid.FindColumnByFieldName("CLSL").HeaderText = "材料用量(Kg/" + GetOption(100860000, "BJU003") + ")";
                this.grdContentGrid.FindColumnByFieldName("CLCB").HeaderText = "材料成本(元/" + GetOption(100860000, "BJU003") + ")";
                this.UnitLabel.Text = "元/" + GetOption(100860000, "BJU003") + "";
            }

            // On postbacks the grid is not rebuilt here. Only paging and btnRefreshCLHQTZ_Click
            // rerun GetTable.
            if (!IsPostBack)
            {
                //执行报表SQL
                this.Master_OnStandardQuery(null, null);

                // 页面控件初始化
                InitControl();
            }

            //成本保留位数
            this.grdContentGrid.FindColumnExByFieldName("CLJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
        }

        /// <summary>
        /// Rebinds in two steps: GridDataBind with tSession, then GridDataBind with the first table
        /// of GetTable and its row count. The grid's DataSource is then set to the whole DataSet.
        /// GetTable also recomputes MaterialCostBox, so here the total and the grid come from the
        /// same query run.
        /// </summary>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            entity.EntityTable.QuerySelSql = "select 1 from XLXSCLQD where 1<>1";
            base.Master_OnStandardQuery(sender, e);
            DataSet ds = GetTable();
            entity.GridDataBind(this.grdContentGrid, tSession);
            entity.GridDataBind(this.grdContentGrid, ds.Tables[0], ds.Tables[0].Rows.Count);
            this.grdContentGrid.DataSource = ds;
        }

        /// <summary>
        /// Does the same rebuild as Master_OnStandardQuery and also clears the selection.
        /// btnRefreshCLHQTZ_Click calls it with null sender and arguments to refresh the grid, then
        /// restores the selection itself.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            entity.EntityTable.QuerySelSql = "select 1 from XLXSCLQD where 1<>1";
            base.moduleGV_PageIndexChanging(sender, e);
            // Resetting to -1 keeps a selection index from the previous page from pointing at a
            // different row on the new one.
            grdContentGrid.SelectedIndex = -1;
            DataSet ds = GetTable();
            entity.GridDataBind(this.grdContentGrid, tSession);
            entity.GridDataBind(this.grdContentGrid, ds.Tables[0], ds.Tables[0].Rows.Count);
            this.grdContentGrid.DataSource = ds;
        }

        //可调整材料行情时，对第4列加上调整功能
        protected override void moduleGV_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            // Only data rows are rewritten, and only when both the TZCLHQ and CANEDIT page
            // parameters are "Y". The base handler runs last, after the cell text has been
            // replaced.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (PageParam.GetRTrimString("TZCLHQ").Equals("Y") && PageParam.GetRTrimString("CANEDIT").Equals("Y"))
                {
                    // Cell 4 becomes a link that calls the client function CellClick with the
                    // trimmed texts of cells 0, 1 and 3, each passed through strJsArg. The shown
                    // value is padded by strPadRight to BJCLPriceDecimal places; for example,
                    // "12.5" with 3 places becomes "12.500". These cell positions are fixed, so
                    // reordering the grid columns changes which values are sent.
                    e.Row.Cells[4].Text = string.Format("<A href='#' onclick=\"CellClick('{0}','{1}','{2}') \"><U>" + strPadRight(e.Row.Cells[4].Text.ToString().Trim(), XLBJDUtils.BJCLPriceDecimal) + "</U></A>",
                        XLBJDUtils.strJsArg(e.Row.Cells[0].Text.Trim()), XLBJDUtils.strJsArg(e.Row.Cells[1].Text.Trim()), XLBJDUtils.strJsArg(e.Row.Cells[3].Text.Trim()));
                }
            }
            base.moduleGV_RowDataBound(sender, e);
        }

        // 报表输出Record记录集定义
        protected override void ReportRecordSetAdd()
        {
            // Runs GetTable again for the report, which also resets and recomputes
            // MaterialCostBox. The result is registered under the name XLXSBJDMXCLCB, the same
            // name ReportDataSetAdd uses for the fields.
            DataSet ds = GetTable();
            AddUserReportDataSet("XLXSBJDMXCLCB", ds);
            base.ReportRecordSetAdd();
        }

        // 报表输出Field字段定义（如果按系统默认的字段直接输出，可不用此函数）
        protected override void ReportDataSetAdd()
        {
            DataSet ds = GetTable();
            // Each grid column is cast to BoundField to read its data field, so a column of any
            // other kind would throw an InvalidCastException here. Every field is registered with
            // type code "S", and its caption is whatever header text the column has at this point.
            for (int i = 0; i < grdContentGrid.Columns.Count; i++)
            {
                string sFieldName = ((BoundField)grdContentGrid.Columns[i]).DataField.ToString().Trim();
                string sFieldCaption = grdContentGrid.Columns[i].HeaderText;
                AddUserReportField("XLXSBJDMXCLCB", sFieldName, sFieldCaption, "S");
            }
            base.ReportDataSetAdd();
        }

        /// <summary>
        /// 页面控件初始化
        /// </summary>
        private void InitControl()
        {
            //是否配置的销项，有销项标识
            int iSYXH = 0;
            // Both factors start at 1. If the lookups below leave them unchanged, the rate label
            // shows 1.
            double iSHBL, dBJZJ;
            iSHBL = dBJZJ = 1;
            string JGBID = PageParam.GetRTrimString("JGBID");
            string XLXHID = PageParam.GetRTrimString("XLXHID");
            string XLGGID = PageParam.GetRTrimString("XLGGID");
            string XLBZID = PageParam.GetRTrimString("XLBZID");
            string DYDJID = PageParam.GetRTrimString("DYDJID");
            // TJYS is the Expression of the catalog item for JGBID, and l_BJTJLX comes from
            // GetCPLJGS. Together they decide whether the rate label is shown.
            string TJYS = XLBJDUtils.GetCatalogItemById(JGBID).Expression;
            string l_BJTJLX = XLBJDUtils.GetCPLJGS();
            // A product that has its own list, meaning a XLXSCLQD row with WPID 'ZZZZ' for all
            // four key values, skips both key substitutions below.
            bool existedCLQD = HasCLQD(XLXHID, XLGGID, XLBZID, DYDJID);
            // Copied before the substitution block. The gradient lookup below therefore starts
            // from the model ID given by the page, not from a substituted one.
            string curXLXHID = XLXHID;

            // Runs only when a configured match exists and the product has no list of its own. The
            // label first shows the product as quoted. GetCatalogDetailByRowNo then overwrites all
            // four key parts with those of row iSYXH, so ProductCodeLink shows the product taken
            // from that row.
            if (XLBJDUtils.ExistedSYJGBMX(XLXHID, XLGGID, XLBZID, DYDJID, JGBID, ref iSYXH, ref iSHBL, ref dBJZJ) && !existedCLQD)
            {
                PricedProductLabel.Visible = true;
                PricedProductLabel.Text = GetBJCP(XLXHID, XLGGID, GetXLBZXX(XLBZID), DYDJID);

                // The rate is shown only when TJYS is "1" or "3" and l_BJTJLX is "2" or "4". With
                // "4" the label shows dBJZJ instead of iSHBL. GetTable multiplies the total by the
                // same factor under the same conditions.
                if ((TJYS == "1" || TJYS == "3")
                    && (l_BJTJLX == "2" || l_BJTJLX == "4"))
                {
                    CompositeRateLabel.Visible = true;
                    CompositeRateLabel.Text = iSHBL.ToString();
                    if (l_BJTJLX == "4") CompositeRateLabel.Text = dBJZJ.ToString();
                }
                XLBJDUtils.GetCatalogDetailByRowNo(JGBID, iSYXH, ref XLXHID, ref XLGGID, ref XLBZID, ref DYDJID);
            }


            // 成品清单梯度计算
            if (!existedCLQD && l_BJTJLX == "3")
            {

                // GetLjjdzByVoltage may replace curXLXHID and iSHBL. The new model ID and the rate
                // label are used only when iSHBL is above 1 after the call, so a rate of exactly 1
                // keeps the current XLXHID.
                XLBJDUtils.GetLjjdzByVoltage(DYDJID, ref curXLXHID, ref iSHBL);
                if (iSHBL > 1)
                {
                    CompositeRateLabel.Visible = true;
                    CompositeRateLabel.Text = iSHBL.ToString();
                    XLXHID = curXLXHID;
                }
            }
            // Built from the final key. GetXLBZXX turns XLBZID into "id|type name", or into an
            // empty string when no XLBZ row matches, in which case that part is left out.
            ProductCodeLink.Text = GetBJCP(XLXHID, XLGGID, GetXLBZXX(XLBZID), DYDJID);
        }


        /// <summary>
        /// Produces the grid rows and, as a side effect, sets MaterialCostBox. Each row is one list
        /// column of the product's structure table, with its material and the CLJG, CLSL, SHL,
        /// CLJGBL and CLCB values. CLCB is computed as CLJG × CLSL × (1 + SHL/100) × CLJGBL. All
        /// inputs are read from page parameters.
        /// </summary>
        private DataSet GetTable()
        {
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sBJRQ = PageParam.GetRTrimString("BJRQ");
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            //用于计算
            string JGBID = PageParam.GetRTrimString("JGBID");
            string XLXHID = PageParam.GetRTrimString("XLXHID");
            string XLGGID = PageParam.GetRTrimString("XLGGID");
            string XLBZID = PageParam.GetRTrimString("XLBZID");
            string DYDJID = PageParam.GetRTrimString("DYDJID");
            string BJDHQLY = PageParam.GetRTrimString("BJDHQLY");
            //判断计算币种是否是税价
            bool bSJ = PageParam.GetRTrimString("HSBZ").Equals("Y") ? true : false;
            // TBJCLID, LBJCLID, TJ and LJ are used only when JGBID passes IsJGEJGB; in that case
            // they go to GetJGEHQSql.
            string TBJCLID = PageParam.GetRTrimString("TBJCLID");
            string LBJCLID = PageParam.GetRTrimString("LBJCLID");
            string TJ = PageParam.GetRTrimString("TJ");
            string LJ = PageParam.GetRTrimString("LJ");


            //是否配置的销项，有销项标识
            int iSYXH = 0;
            // Same default of 1 as in InitControl. The multiplications at the end leave the total
            // unchanged unless the lookups set other values.
            double iSHBL, dBJZJ;
            iSHBL = dBJZJ = 1;
            string l_BJTJLX = XLBJDUtils.GetCPLJGS();
            bool existedCLQD = HasCLQD(XLXHID, XLGGID, XLBZID, DYDJID);
            bool existedSYJGBMX = XLBJDUtils.ExistedSYJGBMX(XLXHID, XLGGID, XLBZID, DYDJID, JGBID, ref iSYXH, ref iSHBL, ref dBJZJ);
            // The key is resolved as in InitControl, except that here the two branches exclude
            // each other. When l_BJTJLX is "3" and there is no list, the catalog row substitution
            // is skipped even if ExistedSYJGBMX found a match. ExistedSYJGBMX is still called
            // first because its outputs are used for the total at the end.
            if (!existedCLQD && l_BJTJLX == "3")
            {

                XLBJDUtils.GetLjjdzByVoltage(DYDJID, ref XLXHID, ref iSHBL);
            }
            else if (existedSYJGBMX && !existedCLQD)
            {

                XLBJDUtils.GetCatalogDetailByRowNo(JGBID, iSYXH, ref XLXHID, ref XLGGID, ref XLBZID, ref DYDJID);
            }

            // cldict holds list columns whose material flag XLXSBJCL_BJHQ is "1", and cldict_hq
            // holds those with "2". Both are keyed by the column label XLJGCZBLM_CLQDL and hold
            // the material ID. Dictionary.Add throws an ArgumentException if two rows with the
            // same flag share a column label.
            Dictionary<string, string> cldict = new Dictionary<string, string>();
            Dictionary<string, string> cldict_hq = new Dictionary<string, string>();
            // Stays null unless source "2" columns exist and the product has a list row. In that
            // case the SQL built below emits 0.0 or a blank for those columns.
            DataSet dsclhq = null;
            string vj1 = "";
            string ij = "";
            // "C1" selects the rounded-up cost formula for each row and a rounded-up total. "C2"
            // rounds only the total, and only when the catalog Expression is "3".
            string Price_BLFS = XLBJDUtils.GetCatalogItemById(JGBID).CalcRatioMethod;

            // Sets the scale for rounding up. An empty option gives 5, "10" is held to 8 and "-3"
            // to 0. The SQL then uses Math.Pow(10, JSXSWS), for example 100 for 2 places.
            int JSXSWS = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            //控制范围为0~8
            if (JSXSWS < 0)
            {
                JSXSWS = 0;
            }
            else if (JSXSWS > 8)
            {
                JSXSWS = 8;
            }

            TDatabase vIntf = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(vIntf);
            SQL.Clear();
            // Lists the product's material columns with each column's material and its source
            // flag. Rows with a blank column label are left out, so they take part in no CASE
            // below.
            SQL.Add("select XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,XLXSBJCL_BJHQ");
            SQL.Add(" from XLJGCZBLM");
            SQL.Add(" left join XLXSCLQD on XLXSCLQD_JGCZBID=XLJGCZBLM_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID  ");
            SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
            SQL.Add(" where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
            SQL.Add("   and XLXSCLQD_WPID='ZZZZ'");
            SQL.Add(" and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
            SQL.Add(" order by XLJGCZBLM_CLQDL");
            SQL.ParamByName("pXLXHID").Value = XLXHID;
            SQL.ParamByName("pXLGGID").Value = XLGGID;
            SQL.ParamByName("pXLBZID").Value = XLBZID;
            SQL.ParamByName("pDYDJID").Value = DYDJID;
            DataSet jgczbDS = vIntf.OpenDataSet(SQL);
            // Each row goes into one dictionary according to its flag. A flag other than "1" or
            // "2" puts the column in neither dictionary; the final CASE expressions then return
            // NULL for it, and the outer filter CLSL>0 drops the row.
            for (int i = 0; i < jgczbDS.Tables[0].Rows.Count; i++)
            {
                if (jgczbDS.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("1"))
                    cldict.Add(jgczbDS.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), jgczbDS.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                else if (jgczbDS.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("2"))
                    cldict_hq.Add(jgczbDS.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), jgczbDS.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
            }

            //通过物料行情，获取物料价格
            if (cldict_hq.Keys.Count > 0)
            {
                //取产品清单的结构尺重表信息
                SQL.Clear();
                // Only the first matching list row is used. Its four key values identify the rows
                // written to and read from the work table.
                SQL.Add("select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH");
                SQL.Add(" from XLXSCLQD ");
                SQL.Add(" where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                SQL.ParamByName("pXLXHID").Value = XLXHID;
                SQL.ParamByName("pXLGGID").Value = XLGGID;
                SQL.ParamByName("pXLBZID").Value = XLBZID;
                SQL.ParamByName("pDYDJID").Value = DYDJID;
                DataSet dsclqd = vIntf.OpenDataSet(SQL);
                if (dsclqd.Tables[0].Rows.Count > 0)
                {
                    string jgczbid = dsclqd.Tables[0].Rows[0]["XLXSCLQD_JGCZBID"].ToString().Trim();
                    string jgczbbbid = dsclqd.Tables[0].Rows[0]["XLXSCLQD_JGCZBBBID"].ToString().Trim();
                    string jgczbxh = dsclqd.Tables[0].Rows[0]["XLXSCLQD_JGCZBXH"].ToString().Trim();
                    string drhh = dsclqd.Tables[0].Rows[0]["XLXSCLQD_DRHH"].ToString().Trim();
                    // Stored as the timestamp of the inserted work rows.
                    DateTime hqTime = MISproUtils.GetServerTime();
                    // The batch id is a new run id of the work table, so each request gets its own.
                    // Every insert, merge, select and delete below is filtered by it, so one
                    // batch's rows are kept apart from other rows.
                    int hqID = CMISproDataBase.NewID("DBERP", "V_XLXSCLQDWLHQ");

                    //写入不含税、含税两条临时行情记录
                    foreach (string hsbz in new string[] { "N", "Y" })
                    {
                        // Inserts two rows for the batch, one with HSBZ "N" and one with "Y". The
                        // merges below fill the price columns of each row, and the read-back joins
                        // them as aliases a and b. JGCZBXH and DRHH are bound as numbers through
                        // StrToFloat.
                        SQL.Clear();
                        SQL.Add(" insert into V_XLXSCLQDWLHQ(V_XLXSCLQDWLHQ_ID,V_XLXSCLQDWLHQ_TIMESTAMP,V_XLXSCLQDWLHQ_JGCZBID,V_XLXSCLQDWLHQ_JGCZBBBID,V_XLXSCLQDWLHQ_JGCZBXH,V_XLXSCLQDWLHQ_DRHH,V_XLXSCLQDWLHQ_HSBZ)");
                        SQL.Add(" select :pID,:pTime,XLXSCLQD_JGCZBID, XLXSCLQD_JGCZBBBID,XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH,:pHSBZ  from XLXSCLQD");
                        SQL.Add(" where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID and XLXSCLQD_JGCZBXH=:pJGCZBXH and XLXSCLQD_DRHH=:pDRHH ");
                        SQL.ParamByName("pID").Value = hqID;
                        SQL.ParamByName("pTime").Value = hqTime;
                        SQL.ParamByName("pHSBZ").Value = hsbz;
                        SQL.ParamByName("pJGCZBID").Value = jgczbid;
                        SQL.ParamByName("pJGCZBBBID").Value = jgczbbbid;
                        SQL.ParamByName("pJGCZBXH").Value = CMISproConvert.StrToFloat(jgczbxh);
                        SQL.ParamByName("pDRHH").Value = CMISproConvert.StrToFloat(drhh);
                        vIntf.ExecSQL(SQL);
                    }

                    //报价单物料行情优先，否则取有效期内的物料行情；每25列提交一次
                    string mergeHead = " merge into V_XLXSCLQDWLHQ tar   using (   select XLXSCLQDWL_JGCZBID,XLXSCLQDWL_JGCZBBBID,XLXSCLQDWL_JGCZBXH,XLXSCLQDWL_DRHH,  ";
                    // The source subquery is limited to the product's XLXSCLQDWL row. The merge
                    // matches a work row only with the same four keys, the same HSBZ and the batch
                    // id. The update first sets HSBZ to its own value, so the per-column
                    // assignments in sSets can follow with a leading comma.
                    string mergeOn = " where XLXSCLQDWL_JGCZBID=:pJGCZBID and XLXSCLQDWL_JGCZBBBID=:pJGCZBBBID and XLXSCLQDWL_JGCZBXH=:pJGCZBXH and XLXSCLQDWL_DRHH=:pDRHH  ) sor "
                        + "  on (   XLXSCLQDWL_JGCZBID=V_XLXSCLQDWLHQ_JGCZBID and XLXSCLQDWL_JGCZBBBID=V_XLXSCLQDWLHQ_JGCZBBBID and XLXSCLQDWL_JGCZBXH=V_XLXSCLQDWLHQ_JGCZBXH and XLXSCLQDWL_DRHH=V_XLXSCLQDWLHQ_DRHH and V_XLXSCLQDWLHQ_HSBZ=:pHSBZ and V_XLXSCLQDWLHQ_ID=:pID    ) "
                        + "when matched then update set V_XLXSCLQDWLHQ_HSBZ=:pHSBZ";
                    // The "Y" pass writes HSJG values into the "Y" row, and the "N" pass writes
                    // WSJG values into the "N" row.
                    foreach (string hsbz in new string[] { "Y", "N" })
                    {
                        string sColumns = string.Empty;
                        // In the "Y" pass each column group ends with a comma, so sFrom adds a
                        // blank MJBZ column to close the select list before FROM. The "N" pass
                        // adds no trailing comma and needs no extra column.
                        string sFrom = hsbz == "Y" ? " ' ' as MJBZ from XLXSCLQDWL " : " from XLXSCLQDWL ";
                        string sJoins = string.Empty;
                        string sSets = string.Empty;
                        int iCount = 0;
                        // iCount restarts for each flag, while sColumns, sJoins and sSets are
                        // cleared after every flushed batch.
                        foreach (string key in cldict_hq.Keys)
                        {
                            // Turns a column label such as "第3列" into "3". That suffix names the
                            // XLXSCLQDWL_WLIDn and price columns and the join aliases dn, cn and
                            // an, which keeps the aliases unique within one statement.
                            string col = key.Replace("第", "").Replace("列", "");
                            sColumns += string.Format("XLXSCLQDWL_WLID{0},", col);
                            // Picks the price for each column in order: the quote's own price from
                            // XLXSBJDWLHQ for BJDID when such a row exists (alias d), otherwise
                            // the general price from alias c, otherwise 0.
                            sColumns += string.Format("case when d{0}.XLXSBJDWLHQ_WLID is null then isnull(c{0}.XLXSWLHQ_WSJG,0) else d{0}.XLXSBJDWLHQ_WSJG end as WSJG{0},", col);
                            sColumns += string.Format("case when d{0}.XLXSBJDWLHQ_WLID is null then isnull(c{0}.XLXSWLHQ_HSJG,0) else d{0}.XLXSBJDWLHQ_HSJG end as HSJG{0}", col) + (hsbz == "Y" ? "," : "");
                            sJoins += string.Format(" left join XLXSBJDWLHQ d{0} on d{0}.XLXSBJDWLHQ_BJDID=:pBJDID and d{0}.XLXSBJDWLHQ_WLID=XLXSCLQDWL_WLID{0} ", col);
                            sJoins += " left join (";
                            sJoins += "  select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG    from XLXSWLHQ,    (";
                            // For each material, finds the latest start date among general prices
                            // (JGBID blank) valid on the quote date, meaning started on or before
                            // it and not ended before it; an open end counts as valid. The outer
                            // part then takes the price row with that start date.
                            sJoins += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS       from XLXSWLHQ      where XLXSWLHQ_JGBID=' '";
                            sJoins += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)      group by XLXSWLHQ_WLID";
                            sJoins += string.Format(") a{0} ", col);
                            sJoins += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                            sJoins += string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", col);
                            // Starts with a comma because it follows the HSBZ assignment in
                            // mergeOn. The "Y" pass assigns HSJGn and the "N" pass WSJGn.
                            sSets += string.Format("  ,V_XLXSCLQDWLHQ_JG{0} = {1}JG{0} ", col, hsbz == "Y" ? "HS" : "WS");
                            iCount++;
                            // Sends one MERGE per 25 columns plus one for the rest. For example,
                            // 60 source "2" columns give merges after columns 25, 50 and 60: three
                            // per flag, six in all.
                            if (iCount % 25 == 0 || iCount == cldict_hq.Count)
                            {
                                SQL.Clear();
                                SQL.Add(mergeHead);
                                SQL.Add(sColumns);
                                SQL.Add(sFrom);
                                SQL.Add(sJoins);
                                SQL.Add(mergeOn);
                                SQL.Add(sSets);
                                SQL.ParamByName("pID").Value = hqID;
                                SQL.ParamByName("pHSBZ").Value = hsbz;
                                SQL.ParamByName("pRQ").Value = sBJRQ;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("pJGCZBID").Value = jgczbid;
                                SQL.ParamByName("pJGCZBBBID").Value = jgczbbbid;
                                SQL.ParamByName("pJGCZBXH").Value = CMISproConvert.StrToFloat(jgczbxh);
                                SQL.ParamByName("pDRHH").Value = CMISproConvert.StrToFloat(drhh);
                                vIntf.ExecSQL(SQL);
                                sColumns = string.Empty;
                                sJoins = string.Empty;
                                sSets = string.Empty;
                            }
                        }
                    }

                    // Reads back one row with, for each column, the material ID, the price from
                    // the "N" work row and the price from the "Y" work row; a missing price comes
                    // back as 0. Only row 0 of this result is used below.
                    SQL.Clear();
                    SQL.Add("select ");
                    bool isFirst = true;
                    foreach (string key in cldict_hq.Keys)
                    {
                        vj1 = key;
                        // Puts commas between columns but not before the first.
                        if (!isFirst) SQL.Add(",");
                        isFirst = false;
                        SQL.Add(string.Format("XLXSCLQDWL_WLID{0},isnull(a.V_XLXSCLQDWLHQ_JG{0},0) as WSJG{0},isnull(b.V_XLXSCLQDWLHQ_JG{0},0) as HSJG{0}", vj1.Replace("第", "").Replace("列", "")));
                    }
                    SQL.Add(" from XLXSCLQDWL");
                    SQL.Add(" left join");
                    SQL.Add(" V_XLXSCLQDWLHQ a  on ");
                    SQL.Add(" XLXSCLQDWL_JGCZBID=a.V_XLXSCLQDWLHQ_JGCZBID and XLXSCLQDWL_JGCZBBBID=a.V_XLXSCLQDWLHQ_JGCZBBBID and XLXSCLQDWL_JGCZBXH=a.V_XLXSCLQDWLHQ_JGCZBXH and XLXSCLQDWL_DRHH=a.V_XLXSCLQDWLHQ_DRHH and a.V_XLXSCLQDWLHQ_HSBZ='N' and a.V_XLXSCLQDWLHQ_ID =:pID ");
                    SQL.Add(" left join");
                    SQL.Add(" V_XLXSCLQDWLHQ b  on ");
                    SQL.Add(" XLXSCLQDWL_JGCZBID=b.V_XLXSCLQDWLHQ_JGCZBID and XLXSCLQDWL_JGCZBBBID=b.V_XLXSCLQDWLHQ_JGCZBBBID and XLXSCLQDWL_JGCZBXH=b.V_XLXSCLQDWLHQ_JGCZBXH and XLXSCLQDWL_DRHH=b.V_XLXSCLQDWLHQ_DRHH and b.V_XLXSCLQDWLHQ_HSBZ='Y'  and b.V_XLXSCLQDWLHQ_ID =:pID ");
                    SQL.Add(" where XLXSCLQDWL_JGCZBID=:pJGCZBID and XLXSCLQDWL_JGCZBBBID=:pJGCZBBBID and XLXSCLQDWL_JGCZBXH=:pJGCZBXH and XLXSCLQDWL_DRHH=:pDRHH");
                    SQL.ParamByName("pID").Value = hqID;
                    SQL.ParamByName("pRQ").Value = sBJRQ;
                    SQL.ParamByName("pJGCZBID").Value = jgczbid;
                    SQL.ParamByName("pJGCZBBBID").Value = jgczbbbid;
                    SQL.ParamByName("pJGCZBXH").Value = jgczbxh;
                    SQL.ParamByName("pDRHH").Value = drhh;
                    dsclhq = vIntf.OpenDataSet(SQL);


                    // Removes the batch's work rows once the prices are held in dsclhq.
                    SQL.Clear();
                    SQL.Add("delete from V_XLXSCLQDWLHQ where V_XLXSCLQDWLHQ_ID=:pID  ");
                    SQL.ParamByName("pID").Value = hqID;
                    vIntf.ExecSQL(SQL);
                }
            }
            // Uses a fresh builder, so none of the work-table text or parameters carry into the
            // main query.
            SQL = new SqlBuilder(vIntf);
            SQL.Clear();
            // The inner select computes the per-column values as aliases. Wrapping it as M lets
            // the outer query filter on CLSL and sort on px0, which the inner select could not
            // refer to by alias in its own WHERE.
            SQL.Add("select XLJGCZBLM_BJCLID,XLJGCZBLM_CLQDL,XLXSBJCL_BJCLMC,XLXSBJCL_BJHQ,WLXX,CLJG,CLSL,px0,SHL,CLJGBL,CLCB from(  ");
            // Pairs the flag with its display text. Any value other than '1', including NULL,
            // falls into the ELSE text.
            SQL.Add("select XLJGCZBLM_BJCLID,XLJGCZBLM_CLQDL,bjcl.XLXSBJCL_BJCLMC, case bjcl.XLXSBJCL_BJHQ when '1' then '1|材料行情' else '2|物料行情' end as XLXSBJCL_BJHQ ,");
            // Each of the six output columns below is a CASE over the column labels of both
            // dictionaries. When both dictionaries are empty a constant takes its place; CLSL is
            // then 0, so the outer filter returns no rows.
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                /*根据物料行情记录设置存在替代关系的物料关系，
                    处理时，物料关系中，设置desWL_WLID关系后将替代desWL_WLID代入计算*/
                Dictionary<string, string> dictExWL_WLID = new Dictionary<string, string>();

                SqlBuilder tSql = new SqlBuilder(vIntf);
                tSql.Clear();
                tSql.Add(" select XLXSBJCLWL_WLID,XLXSBJCLWL_JGYWLID ");
                tSql.Add(" from XLXSBJCLWL ");
                tSql.Add(" where XLXSBJCLWL_JGYWLID <> '-' ");

                DataSet curDs = vIntf.OpenDataSet(tSql);
                // Substitutes are applied only to source "2" materials. The first mapping read for
                // a material wins, and later ones for the same material are ignored.
                if (curDs.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in curDs.Tables[0].Rows)
                    {
                        string desWL_WLID = dr["XLXSBJCLWL_WLID"].ToString().Trim();
                        string repWL_WLID = dr["XLXSBJCLWL_JGYWLID"].ToString().Trim();
                        if (!dictExWL_WLID.ContainsKey(desWL_WLID))
                        {
                            dictExWL_WLID.Add(desWL_WLID, repWL_WLID);
                        }
                    }
                }

                SQL.Add(" case ");
                foreach (string key in cldict.Keys)
                {
                    vj1 = key;
                    // Source "1" columns show a blank material.
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then ' ' ", vj1));
                }

                foreach (string key in cldict_hq.Keys)
                {
                    vj1 = key;
                    if (dsclhq != null && dsclhq.Tables[0].Rows.Count > 0)
                    {
                        // The material at this column is replaced by its mapped substitute if it
                        // has one, then shown as "ID|name|spec" from GetWLXX. Single quotes are
                        // doubled because the text is written into the SQL as a literal.
                        ij = dsclhq.Tables[0].Rows[0]["XLXSCLQDWL_WLID" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim();
                        if (dictExWL_WLID.ContainsKey(ij))
                            ij = dictExWL_WLID[ij];
                        SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then '{1}' ", vj1, GetWLXX(ij).Replace("'", "''")));
                    }
                    else
                        SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then ' ' ", vj1));
                }
                SQL.Add(" end as WLXX, ");
            }
            else { SQL.Add(" ' '  as WLXX, "); }
            //CLJG单价
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                // For source "1" columns the price comes from the curbjdhq subquery joined below:
                // HSJG when HSBZ is "Y", otherwise CLJG. For source "2" columns the price read
                // back into dsclhq is written into the SQL as a number.
                SQL.Add(" case ");
                foreach (string key in cldict.Keys)
                {
                    vj1 = key;
                    if (bSJ)
                        SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then isnull(HSJG,0.0) ", vj1));
                    else
                        SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then isnull(CLJG,0.0) ", vj1));
                }
                foreach (string key in cldict_hq.Keys)
                {
                    vj1 = key;
                    if (dsclhq != null && dsclhq.Tables[0].Rows.Count > 0)
                    {
                        if (bSJ)
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then {1} ", vj1, dsclhq.Tables[0].Rows[0]["HSJG" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim()));
                        else
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then {1} ", vj1, dsclhq.Tables[0].Rows[0]["WSJG" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim()));
                    }
                    else
                        SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then 0.0 ", vj1));
                }
                SQL.Add("  end as CLJG, ");
            }
            else { SQL.Add("  0 as CLJG, "); }
            //CLSL清单用量
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                SQL.Add(" case ");
                foreach (string key in cldict.Keys)
                {
                    vj1 = key;
                    // Takes the quantity from the product's list column with the same suffix, so
                    // the label "第3列" reads XLXSCLQD_SL3.
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                foreach (string key in cldict_hq.Keys)
                {
                    vj1 = key;
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                SQL.Add(" end as CLSL, ");
            }
            else {
                SQL.Add(" 0 as CLSL, ");
            }
            //px0排序
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                // px0 is 1 when the column quantity is non-zero and 0 otherwise. The result is
                // sorted by px0 in descending order, and Page_Load hides this column in the grid.
                SQL.Add(" case ");
                foreach (string key in cldict.Keys)
                {
                    vj1 = key;
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then ( case when XLXSCLQD_SL{1}  = 0 then 0 else 1 end) ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                foreach (string key in cldict_hq.Keys)
                {
                    vj1 = key;
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then ( case when XLXSCLQD_SL{1}  = 0 then 0 else 1 end) ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                SQL.Add(" end as px0, ");
            }
            else
            {
                SQL.Add(" 0 as px0, ");
            }
            //SHL损耗率
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                SQL.Add(" case ");
                foreach (string key in cldict.Keys)
                {
                    vj1 = key;
                    // SHL reads XLXSCLQD_SHLn for the column; the cost formula divides it by 100.
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SHL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                foreach (string key in cldict_hq.Keys)
                {
                    vj1 = key;
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_SHL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                SQL.Add(" end as SHL, ");
            }
            else {
                SQL.Add(" 0 as SHL, ");
            }
            //CLJGBL加工比例
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                SQL.Add(" case ");
                foreach (string key in cldict.Keys)
                {
                    vj1 = key;
                    // CLJGBL reads XLXSCLQD_CLJGBLn and is the last factor of the cost.
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_CLJGBL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                foreach (string key in cldict_hq.Keys)
                {
                    vj1 = key;
                    SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then XLXSCLQD_CLJGBL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                }
                SQL.Add(" end as CLJGBL, ");
            }
            else { 
                SQL.Add(" 0 as CLJGBL, "); }
            //CLCB成本
            if (cldict.Count != 0 || cldict_hq.Count != 0)
            {
                SQL.Add(" case ");
                // With "C1" each row's cost is scaled by 10^JSXSWS, passed through RoundFix with
                // argument 8, rounded up, then scaled back. With 2 places, price 3.333, quantity
                // 1, SHL 0 and ratio 1 give 333.3, which rounds up to 334, so the cost is 3.34.
                if (Price_BLFS.Equals("C1"))
                {
                    foreach (string key in cldict.Keys)
                    {
                        vj1 = key;
                        if (bSJ)
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then CEILING(RoundFix(isnull(HSJG,0.0)*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1}*{2},8))/{2}  ", vj1, vj1.Replace("第", "").Replace("列", ""), Math.Pow(10, JSXSWS)));
                        else
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then CEILING(RoundFix(isnull(CLJG,0.0)*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1}*{2},8))/{2}  ", vj1, vj1.Replace("第", "").Replace("列", ""), Math.Pow(10, JSXSWS)));
                    }
                    // Same formula, using the read-back price as a literal. Columns without
                    // read-back data cost 0.0.
                    foreach (string key in cldict_hq.Keys)
                    {
                        vj1 = key;
                        if (dsclhq != null && dsclhq.Tables[0].Rows.Count > 0)
                        {
                            if (bSJ)
                                SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then CEILING(RoundFix({2}*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1}*{3},8))/{3} ", vj1, vj1.Replace("第", "").Replace("列", ""), dsclhq.Tables[0].Rows[0]["HSJG" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim(), Math.Pow(10, JSXSWS)));
                            else
                                SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then CEILING(RoundFix({2}*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1}*{3},8))/{3} ", vj1, vj1.Replace("第", "").Replace("列", ""), dsclhq.Tables[0].Rows[0]["WSJG" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim(), Math.Pow(10, JSXSWS)));
                        }
                        else
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then 0.0 ", vj1));
                    }
                }
                else
                {
                    // Without "C1" the row cost is the plain product. For example, price 10,
                    // quantity 2.5, SHL 2 and ratio 1 give 10 × 2.5 × 1.02 × 1 = 25.5.
                    foreach (string key in cldict.Keys)
                    {
                        vj1 = key;
                        if (bSJ)
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then isnull(HSJG,0.0)*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                        else
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then isnull(CLJG,0.0)*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1} ", vj1, vj1.Replace("第", "").Replace("列", "")));
                    }
                    foreach (string key in cldict_hq.Keys)
                    {
                        vj1 = key;
                        if (dsclhq != null && dsclhq.Tables[0].Rows.Count > 0)
                        {
                            if (bSJ)
                                SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then {2}*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1} ", vj1, vj1.Replace("第", "").Replace("列", ""), dsclhq.Tables[0].Rows[0]["HSJG" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim()));
                            else
                                SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then {2}*XLXSCLQD_SL{1}*(1+XLXSCLQD_SHL{1}/100)*XLXSCLQD_CLJGBL{1} ", vj1, vj1.Replace("第", "").Replace("列", ""), dsclhq.Tables[0].Rows[0]["WSJG" + vj1.Replace("第", "").Replace("列", "")].ToString().Trim()));
                        }
                        else
                            SQL.Add(string.Format(" when XLJGCZBLM_CLQDL='{0}' then 0.0 ", vj1));
                    }
                }
                SQL.Add("  end as CLCB ");
            }
            else { SQL.Add("  0 as CLCB "); }
            // The list and the structure table are joined by the WHERE conditions below rather
            // than in the FROM.
            SQL.Add(" from XLXSCLQD, ");
            SQL.Add(" XLJGCZBLM");
            SQL.Add(" left join XLXSBJCL bjcl on bjcl.XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
            SQL.Add(" left join ");
            SQL.Add(" (");

            // Chooses the price subquery joined per material as curbjdhq. When IsJGEJGB is false,
            // BJDHQLY "1" picks GetBJDHQSql and any other value picks GetBJRHQSql. Otherwise
            // GetJGEHQSql gets the HSBZ flag and the TBJCLID, LBJCLID, TJ and LJ values.
            if (!XLBJDUtils.IsJGEJGB(JGBID))
            {
                if (BJDHQLY.Equals("1"))
                {
                    SQL.Add(MaterialPriceQuery.GetBJDHQSql().ToString());
                }
                else
                {
                    SQL.Add(MaterialPriceQuery.GetBJRHQSql().ToString());
                }
            }
            else
            {
                SQL.Add(MaterialPriceQuery.GetJGEHQSql(bSJ, TBJCLID, LBJCLID, TJ, LJ).ToString());
            }
            SQL.Add(" ) curbjdhq on curbjdhq.XLXSBJCL_BJCLID=bjcl.XLXSBJCL_BJCLID ");
            SQL.Add("where XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQD_JGCZBBBID = XLJGCZBLM_JGCZBBBID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
            SQL.Add("  and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID ");
            SQL.Add("  and XLXSCLQD_WPID='ZZZZ'");
            // Drops rows with zero, negative or NULL quantity, which also removes columns that
            // fell into neither dictionary.
            SQL.Add(" ) M where CLSL>0 ");
            SQL.Add(" order by px0 desc,XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID ");
            // The names pBJDID, pBJRQ, pBJFLID and pJGBID occur in none of the SQL text written in
            // this method; the only other text in this statement is the appended price subquery.
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pBJRQ").Value = sBJRQ;
            SQL.ParamByName("pBJFLID").Value = sBJFLID;
            SQL.ParamByName("pJGBID").Value = JGBID;
            SQL.ParamByName("pXLXHID").Value = XLXHID;
            SQL.ParamByName("pXLGGID").Value = XLGGID;
            SQL.ParamByName("pXLBZID").Value = XLBZID;
            SQL.ParamByName("pDYDJID").Value = DYDJID;
            DataSet ds = vIntf.OpenDataSet(SQL);
            // Resets the total before summing, so repeated calls from paging, refresh and report
            // do not add up.
            this.MaterialCostBox.Value = 0;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                this.MaterialCostBox.Value += CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["CLCB"].ToString());
            }

            string curBJTJLX = XLBJDUtils.GetCatalogItemById(JGBID).Expression;

            // Rounds the total up again at JSXSWS places. For example, 12.3401 with 2 places gives
            // ceiling(1234.01) = 1235, which is 12.35.
            if (Price_BLFS.Equals("C1") || (Price_BLFS.Equals("C2") && curBJTJLX == "3"))
            {
                this.MaterialCostBox.Value = Math.Ceiling(this.MaterialCostBox.Value * Math.Pow(10, JSXSWS)) / Math.Pow(10, JSXSWS);
            }
            // Uses the same conditions under which InitControl shows the rate label, so the factor
            // applied is the one shown: dBJZJ when l_BJTJLX is "4", iSHBL when it is "2". The
            // factor is applied after rounding, so 12.35 × 1.5 gives 18.525.
            if (existedSYJGBMX && !existedCLQD && (curBJTJLX == "1" || curBJTJLX == "3") && (l_BJTJLX == "2" || l_BJTJLX == "4"))
            {
                if (l_BJTJLX == "4")
                {
                    this.MaterialCostBox.Value *= dBJZJ;
                }
                else
                {
                    this.MaterialCostBox.Value *= iSHBL;
                }

            }
            // Applies the gradient factor from GetLjjdzByVoltage. l_BJTJLX cannot be both "3" and
            // "2" or "4", so at most one of the two multiplications applies.
            if (!existedCLQD && l_BJTJLX == "3")
            {
                this.MaterialCostBox.Value *= iSHBL;
            }
            return ds;
        }

        /// <summary>
        /// 转化物料
        /// </summary>
        /// <param name="sWLID"></param>
        /// <returns></returns>
        private string GetWLXX(string sWLID)
        {
            // Returns "ID|name|spec" from WL when the material is found, or the trimmed ID alone
            // when no row matches.
            TDatabase vIntf = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(vIntf);
            SQL.Add("select WL_MC,WL_GG from WL where WL_WLID=:pWLID");
            SQL.ParamByName("pWLID").Value = sWLID.Trim();
            DataSet ds = vIntf.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
                return sWLID.Trim() + "|" + ds.Tables[0].Rows[0]["WL_MC"].ToString().Trim() + "|" + ds.Tables[0].Rows[0]["WL_GG"].ToString().Trim();
            else
                return sWLID.Trim();
        }

        /// <summary>
        /// 取报价产品
        /// </summary>
        private string GetBJCP(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Joins the non-empty parts, each preceded by two &nbsp; entities; model, spec and
            // voltage are HTML-encoded. Trim removes only whitespace, so the leading entities
            // stay. For example, "A" and "B" with the other parts empty give
            // "&nbsp;&nbsp;A&nbsp;&nbsp;B".
            string sBJCP = "";
            if (!sXLXHID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sXLXHID);
            }
            if (!sXLGGID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sXLGGID);
            }
            if (!sXLBZID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + sXLBZID;
            }
            if (!sDYDJID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + System.Web.HttpUtility.HtmlEncode(sDYDJID);
            }
            sBJCP = sBJCP.Trim();
            return sBJCP;
        }
        /// <summary>
        /// Returns XLBZID and its type name joined by "|", built in SQL with the || operator, or an
        /// empty string when no XLBZ row matches.
        /// </summary>
        private string GetXLBZXX(string sXLBZID)
        {
            TDatabase vIntf = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(vIntf);
            SQL.Clear();
            SQL.Add(" select rtrim(XLBZ_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as XLBZ_XLBZID from XLBZ where XLBZ_XLBZID= :pXLBZID  ");
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet ds = vIntf.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0][0].ToString().Trim();
            }
            else
                return "";
        }

        /// <summary>
        /// Pads a number's text to x decimals for display. With one dot the fraction is
        /// right-padded: "12.5" and 3 give "12.500", and "12.3456" stays as it is because PadRight
        /// never cuts. Without a dot, a dot and x zeros are appended: "12" and 3 give "12.000". An
        /// x of 0 leaves text without a dot unchanged.
        /// </summary>
        private string strPadRight(string s, int x)
        {
            string c = s;
            if (c.Split('.').Length == 2)
            {
                c = c.Split('.')[0] + "." + c.Split('.')[1].PadRight(x, '0');
            }
            else
            {
                string n = "0";
                if (x > 0)
                {
                    n = n.PadRight(x, '0');
                    c = c + "." + n;
                }
            }
            return c;
        }

        /// <summary>
        /// 判断是否有产品清单
        /// </summary>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        private bool HasCLQD(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Returns true when at least one XLXSCLQD row with WPID 'ZZZZ' matches all four key
            // values. InitControl and GetTable use this to decide whether key substitution
            // applies.
            TDatabase vIntf = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(vIntf);
            SQL.Clear();
            SQL.Add("select 1 from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID and XLXSCLQD_WPID='ZZZZ' ");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLGGID").Value = sXLGGID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet ds = vIntf.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        ///打开成本追溯-修改调整材料行情
        /// </summary> 
        protected void btnTZJG_Click(object sender, EventArgs e)
        {
            // Opens the adjustment dialog, passing the quote parameters through unchanged plus the
            // selected material from the hidden fields. The title shows "ID|name", followed by the
            // info in 【】 only when MaterialInfoField is not empty. The refresh button's client ID
            // is passed as btnRefreshCID.
            TPageParams vPageParams = new TPageParams();              // 创建参数发送者vPageParams,即创建接收参数的对象
            vPageParams.UrlPath = "MaterialQuoteAdjustList.aspx";            // Url路径名称
            vPageParams.Title = "调整材料行情：" + this.txtBJCLID.Value.Trim() + "|" + this.MaterialNameField.Value.Trim() + (MaterialInfoField.Value.Trim().Equals("") ? "" : "【" + MaterialInfoField.Value.Trim() + "】");
            vPageParams.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
            vPageParams.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
            vPageParams.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));
            vPageParams.AddString("JGBID", PageParam.GetRTrimString("JGBID"));
            vPageParams.AddString("JCLLX", PageParam.GetRTrimString("JCLLX"));
            vPageParams.AddString("LJJCLLX", PageParam.GetRTrimString("LJJCLLX"));
            vPageParams.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));
            vPageParams.AddString("BJLY", PageParam.GetRTrimString("BJLY"));
            vPageParams.AddString("ZDXJJCLLX", PageParam.GetRTrimString("ZDXJJCLLX"));
            vPageParams.AddString("btnRefreshCID", this.RefreshPriceButton.ClientID);
            vPageParams.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));
            vPageParams.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));
            vPageParams.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));
            vPageParams.AddString("TJ", PageParam.GetRTrimString("TJ"));
            vPageParams.AddString("LJ", PageParam.GetRTrimString("LJ"));
            vPageParams.AddString("CPBJMRXSWS", PageParam.GetRTrimString("CPBJMRXSWS"));
            vPageParams.AddString("JYF", PageParam.GetRTrimString("JYF"));
            vPageParams.AddString("YSJDID", PageParam.GetRTrimString("YSJDID"));
            vPageParams.AddString("GYSID", PageParam.GetRTrimString("GYSID"));
            vPageParams.AddString("YFWLID", PageParam.GetRTrimString("YFWLID"));
            vPageParams.AddString("BJHYF", PageParam.GetRTrimString("BJHYF"));
            vPageParams.AddString("BJCLID", this.txtBJCLID.Value.Trim());   //打开项,关键字 

            // Opened with 100860174, the same value Page_Load assigns to UMID.
            OpenModuleDialog(100860174, vPageParams);                           // 打开模板
        }

        protected void btnRefreshCLHQTZ_Click(object sender, EventArgs e)
        {
            // Keeps the selected row across the rebuild. moduleGV_PageIndexChanging sets
            // SelectedIndex to -1, so the saved index is put back afterwards.
            int SaveindNum = grdContentGrid.SelectedIndex;
            moduleGV_PageIndexChanging(null, null);
            grdContentGrid.SelectedIndex = SaveindNum;
        }
        protected void lblBJCP_Click(object sender, EventArgs e)
        {
            // Substitutes the key whenever ExistedSYJGBMX finds a match, whether or not the
            // product has its own list.
            string sCLQDFromJGCZBIDbbid = "", jgczbBBID = "";
            string sXLXHID = PageParam.GetRTrimString("XLXHID"), sXLGGID = PageParam.GetRTrimString("XLGGID"), sXLBZID = PageParam.GetRTrimString("XLBZID"), sDYDJID = PageParam.GetRTrimString("DYDJID");
            //是否配置的销项，有销项标识
            int iSYXH = 0;
            double iSHBL, dBJZJ;
            iSHBL = dBJZJ = 1;
            string JGBID = PageParam.GetRTrimString("JGBID");
            if (XLBJDUtils.ExistedSYJGBMX(sXLXHID, sXLGGID, sXLBZID, sDYDJID, JGBID, ref iSYXH, ref iSHBL, ref dBJZJ))
            {
                XLBJDUtils.GetCatalogDetailByRowNo(JGBID, iSYXH, ref sXLXHID, ref sXLGGID, ref sXLBZID, ref sDYDJID);
            }
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL11 = new SqlBuilder(dberp);
            SQL11.Clear();
            SQL11.Add(" select XLXSCLQD_JGCZBID as JGCZBID, XLXSCLQD_JGCZBBBID  as JGCZBBBID");
            SQL11.Add(" from XLXSCLQD where 1=1 and XLXSCLQD_WPID ='ZZZZ'  ");
            SQL11.Add(" and XLXSCLQD_XLXHID = :pXLXHID ");
            SQL11.Add(" and XLXSCLQD_XLGGID = :pXLGGID ");
            SQL11.Add(" and XLXSCLQD_XLBZID = :pXLBZID ");
            SQL11.Add(" and XLXSCLQD_DYDJID = :pDYDJID ");
            SQL11.ParamByName("pXLXHID").Value = sXLXHID;
            SQL11.ParamByName("pXLGGID").Value = sXLGGID;
            SQL11.ParamByName("pXLBZID").Value = sXLBZID;
            // An empty DYDJID is sent as a single space, so the query compares against " " rather
            // than an empty string.
            SQL11.ParamByName("pDYDJID").Value = sDYDJID.Equals("") ? " " : sDYDJID;
            DataSet ds = dberp.OpenDataSet(SQL11);
            // Only the first matching row is used; the dialog gets "JGCZBID|version" and the
            // version alone. Without a row, a message is shown and no dialog opens.
            if (ds.Tables[0].Rows.Count > 0)
            {
                jgczbBBID = ds.Tables[0].Rows[0]["JGCZBBBID"].ToString().Trim();
                sCLQDFromJGCZBIDbbid = ds.Tables[0].Rows[0]["JGCZBID"].ToString().Trim() + "|" + jgczbBBID;
            }
            else
            {
                ShowMessage("未查询到结构尺重表信息，请在102579008|报价材料用量模块检查该记录是否补充完整并流转结束！");
                return;
            }
            TPageParams vPageParams = new TPageParams();              // 创建传递参数的对象vPageParams
            vPageParams.UrlPath = "../Components/N_XLBJCL/CLQDList.aspx";  // Url路径名称
            vPageParams.CallAction = TPageCallAction.pcaView;           // 以查看模式打开
            vPageParams.AddString("JGCZBIDFromJGCZBML", sCLQDFromJGCZBIDbbid);             //往vPageParams对象里添加传值参数键值对
            vPageParams.AddString("JGCZBBBIDFromJGCZBML", jgczbBBID);             //往vPageParams对象里添加传值参数键值对
            OpenFuncModuleDialog(102579001, vPageParams);
        }
    }
}
