/*
 * Shows the material cost breakdown of one quotation line, chosen by the BJDID and XH page
 * parameters. GetTableFromJGE reads the single matching XLXSBJDCLCB row and walks its 80 numbered
 * slots. For each slot it looks up the material name and WL details, then builds an in-memory
 * table of quantity, unit price and cost. Master_OnStandardQuery and the paging handler both give
 * the entity a SQL that returns no rows, run the base handler, and then bind the grid to that
 * built table. The header label is built once, from the XLXHID, XLGGID, XLBZID and DYDJID
 * parameters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单详情材料列表主表实体类
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "XLXSCLQD", Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = false)]
    public class MaterialCostEntity : EntityManager
    {
        /// <summary>
        /// 报价单详情材料列表主表实体类构造函数
        /// </summary>
        public MaterialCostEntity()
        {

        }
    }

    /// <summary>
    /// 报价单详情材料列表界面的类
    /// </summary>
    public class XLBJD_CXQSCLList : SingleGridBase
    {
        // 屏幕显示的控制对象

        protected BraraRia.N_CONTROL.gtLabel QuoteProductLabel;
        protected gtGridView grdContentGrid;
        protected System.Web.UI.WebControls.HiddenField txtBJCLID;
        protected System.Web.UI.WebControls.HiddenField MaterialNameField;
        protected System.Web.UI.WebControls.HiddenField MaterialInfoField;


        /// <summary>
        /// 报价单详情材料列表界面的entity对象
        /// </summary>
        private MaterialCostEntity entity = new MaterialCostEntity();

        protected void Page_Load(object sender, EventArgs e)
        {
            UMID = 100860174; //// 报价单差异分析界面的Query检查中使用
            UMName = "线缆销售报价单";
            CurMaster = Master;
            ModuleGV = grdContentGrid;
            CurEntity = entity;
            PageWidth = 700;
            PageHeight = 500;

            // Every master toolbar action is switched off, which leaves the grid as a read-only
            // view.
            Master.EnableQueryBtn = false;
            Master.EnableAttachBtn = false;
            Master.EnableNewBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableDeleteBtn = false;

            InitPage();

            // The client double-click handler returns false, so double-clicking a row does nothing
            // in the browser.
            ModuleGV.OnClientDblClick = "return false;";

            // Every built row fills px0 with 0, and this column is kept out of view.
            grdContentGrid.FindColumnByFieldName("px0").Visible = false;

            if (!IsPostBack)    //// ！IsPostBack: IsPostBack是页面回传，即刷新，若没有刷新，execute
            {
                // Called directly with null arguments because the query button is disabled above,
                // so the grid is filled on first load without any user action.
                Master_OnStandardQuery(null, null);
                QuoteProductLabel.Text = GetBJCP();
            }
            // This runs on every request, postbacks included, so the CLJG column keeps the
            // configured decimal places after paging.
            grdContentGrid.FindColumnExByFieldName("CLJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal; // 系统参数中控制小数点保留位数
        }

        // 实现control子控件数据绑定的函数
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            // The condition 1<>1 is never true, so the base query yields no rows and only the
            // table from GetTable reaches the grid.
            entity.EntityTable.QuerySelSql = "select 1 from XLXSCLQD where 1<>1";

            // 别把基类方法删了，不然取材料DBNull
            base.Master_OnStandardQuery(sender, e);

            DataSet ds = GetTable();
            // The built table and its row count are bound after the session binding, and
            // DataSource is then set to the same DataSet.
            entity.GridDataBind(grdContentGrid, tSession);
            entity.GridDataBind(grdContentGrid, ds.Tables[0], ds.Tables[0].Rows.Count);

            grdContentGrid.DataSource = ds;
        }

        /// <summary>
        /// 实现子控件分页索引的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Uses the same empty-result SQL as Master_OnStandardQuery, so paging rebuilds and
            // rebinds the table instead of reading rows from XLXSCLQD.
            entity.EntityTable.QuerySelSql = "select 1 from XLXSCLQD where 1<>1";

            base.moduleGV_PageIndexChanging(sender, e);

            // Clears the selection so it does not carry over to a row on the new page.
            grdContentGrid.SelectedIndex = -1;

            DataSet ds = GetTable();
            entity.GridDataBind(grdContentGrid, tSession);
            entity.GridDataBind(grdContentGrid, ds.Tables[0], ds.Tables[0].Rows.Count);

            grdContentGrid.DataSource = ds;
        }

        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            base.moduleGV_RowDataBound(sender, e);
        }

        /// <summary>
        ///  计算子报表指定的dataset
        /// </summary>
        private DataSet GetTable()
        {
            // GetTableFromJGE is the only source of the grid data.
            return (GetTableFromJGE());
        }

        /// <summary>
        /// 取报价单明细的材料成本
        /// </summary>
        /// <returns></returns>
        private DataSet GetTableFromJGE()
        {
            // Both keys come from the page parameters; XLBJD_FBJXQList passes them in
            // btnCXQSCL_Click when it opens this page.
            string sBJDID = PageParam.GetRTrimString("BJDID");
            string sXH = PageParam.GetRTrimString("XH");

            DataSet ds = new DataSet();

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder ts = new SqlBuilder(db);
            ts.Clear();
            ts.Add("select XLXSBJDCLCB_BJDID, XLXSBJDCLCB_XH");
            // Each slot i adds three columns with a two-digit suffix, giving 240 slot columns in
            // all. For example, i = 7 gives XLXSBJDCLCB_CLSL07, XLXSBJDCLCB_CLID07 and
            // XLXSBJDCLCB_CLDJ07.
            for (int i = 1; i <= 80; i++)
            {
                ts.Add(string.Format(",XLXSBJDCLCB_CLSL{0}", i.ToString().PadLeft(2, '0').Trim()));
                ts.Add(string.Format(",XLXSBJDCLCB_CLID{0}", i.ToString().PadLeft(2, '0').Trim()));
                ts.Add(string.Format(",XLXSBJDCLCB_CLDJ{0}", i.ToString().PadLeft(2, '0').Trim()));
            }
            ts.Add(" from XLXSBJDCLCB ");
            ts.Add(" where XLXSBJDCLCB_BJDID=:pBJDID and XLXSBJDCLCB_XH=:pXH  ");
            ts.ParamByName("pBJDID").Value = sBJDID;
            ts.ParamByName("pXH").Value = sXH;
            DataSet dsTemp = db.OpenDataSet(ts);

            DataTable dt = new DataTable();
            dt.Columns.Add("BJCLID", typeof(string));
            dt.Columns.Add("BJCLMC", typeof(string));
            dt.Columns.Add("WLXX", typeof(string));
            // CLJG is kept as the price text read from the row; its displayed decimal places are
            // set on the grid column in Page_Load.
            dt.Columns.Add("CLJG", typeof(string));
            dt.Columns.Add("CLSL", typeof(double));
            dt.Columns.Add("px0", typeof(double));
            dt.Columns.Add("CLCB", typeof(double));

            // Only the first matching row is read. With no row, the returned table is empty but
            // still has all seven columns.
            if (dsTemp.Tables[0].Rows.Count > 0)
            {

                for (int i = 1; i <= 80; i++)
                {
                    string sBJCLID = dsTemp.Tables[0].Rows[0][string.Format("XLXSBJDCLCB_CLID{0}", i.ToString().PadLeft(2, '0').Trim())].ToString().Trim();
                    // A slot with an empty CLID is skipped, whatever quantity it holds.
                    if (sBJCLID.Equals(""))
                        continue;
                    string sCLID = "";
                    string sWLID = "";
                    // A value such as "M1|W2" gives CLID "M1" and WLID "W2". Without a "|", the
                    // whole value is the CLID and sWLID stays empty.
                    if (sBJCLID.Contains("|")) //真正材料代号
                    {
                        sCLID = sBJCLID.Split('|')[0];
                        sWLID = sBJCLID.Split('|')[1];
                    }
                    else sCLID = sBJCLID;

                    // The WL info and material name are fetched with one query each for every
                    // slot, and this happens before the quantity check below.
                    string sWLXX = GetWLXX(sWLID);
                    string sBJCLMC = GetBJCLMC(sCLID);
                    string sCLSL = dsTemp.Tables[0].Rows[0][string.Format("XLXSBJDCLCB_CLSL{0}", i.ToString().PadLeft(2, '0').Trim())].ToString().Trim();
                    double dCLSL = CMISproConvert.StrToFloat(sCLSL);

                    string sCLJG = dsTemp.Tables[0].Rows[0][string.Format("XLXSBJDCLCB_CLDJ{0}", i.ToString().PadLeft(2, '0').Trim())].ToString().Trim();
                    // Cost is quantity times unit price, rounded to 6 places. For example, 2.5 ×
                    // 3.2 gives 8. The result is kept as text and converted back to a number for
                    // CLCB.
                    string sCLCB = NumberUtils.RoundX((CMISproConvert.StrToFloat(sCLSL) * CMISproConvert.StrToFloat(sCLJG)), 6).ToString().Trim();

                    // Only slots with a positive quantity become rows. Zero or negative quantities
                    // are dropped even when a material is set.
                    if (dCLSL > 0)
                    {
                        DataRow dR = dt.NewRow();
                        dR["BJCLID"] = sCLID;
                        dR["BJCLMC"] = sBJCLMC;
                        dR["WLXX"] = sWLXX;
                        dR["CLJG"] = sCLJG;
                        dR["CLSL"] = dCLSL;
                        dR["px0"] = 0;
                        dR["CLCB"] = CMISproConvert.StrToFloat(sCLCB);
                        dt.Rows.Add(dR);
                    }

                }
            }
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Returns "WLID|WL_MC|WL_GG" when a WL row matches; otherwise it returns just the trimmed
        /// id.
        /// </summary>
        private string GetWLXX(string sWLID)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder ts2 = new SqlBuilder(db);
            ts2.Add("select WL_MC,WL_GG from WL where WL_WLID=:pWLID");
            ts2.ParamByName("pWLID").Value = sWLID.Trim();
            DataSet ds = db.OpenDataSet(ts2);

            if (ds.Tables[0].Rows.Count > 0)
                return sWLID.Trim() + "|" + ds.Tables[0].Rows[0]["WL_MC"].ToString().Trim() + "|" + ds.Tables[0].Rows[0]["WL_GG"].ToString().Trim();
            else return sWLID.Trim();
        }

        /// <summary>
        /// 取报价产品的组合信息
        /// </summary>
        /// <returns></returns>
        private string GetBJCP()
        {
            // Each non-empty part is prefixed with two "&nbsp;", which Trim does not remove, so
            // the label starts with that spacing, e.g. "&nbsp;&nbsp;XH1&nbsp;&nbsp;GG2".
            string sBJCP = "";
            string sXLXHID = PageParam.GetRTrimString("XLXHID");
            string sXLGGID = PageParam.GetRTrimString("XLGGID");
            // The XLBZ part is replaced by the looked-up "id|type name" text. When no XLBZ row
            // matches, this is "", and the part is left out of the label.
            string sXLBZID = GetXLBZXX(PageParam.GetRTrimString("XLBZID"));
            string sDYDJID = PageParam.GetRTrimString("DYDJID");

            if (!sXLXHID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + HttpUtility.HtmlEncode(sXLXHID);
            }

            if (!sXLGGID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + HttpUtility.HtmlEncode(sXLGGID);
            }

            if (!sXLBZID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + sXLBZID;
            }

            if (!sDYDJID.Equals(""))
            {
                sBJCP = sBJCP + "&nbsp;&nbsp;" + HttpUtility.HtmlEncode(sDYDJID);
            }

            sBJCP = sBJCP.Trim();

            return sBJCP;
        }

        /// <summary>
        /// 取线缆标准型号
        /// </summary>
        /// <param name="sXLBZID"></param>
        /// <returns></returns>
        private string GetXLBZXX(string sXLBZID)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder ts2 = new SqlBuilder(db);
            ts2.Clear();
            // rtrim on both columns keeps padding out of the joined "id|type name" value.
            ts2.Add(" select rtrim(XLBZ_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC) as XLBZ_XLBZID from XLBZ where XLBZ_XLBZID= :pXLBZID  ");
            ts2.ParamByName("pXLBZID").Value = sXLBZID;
            DataSet ds = db.OpenDataSet(ts2);

            if (ds.Tables[0].Rows.Count > 0)
            {
                // Only the first column of the first row is returned.
                return ds.Tables[0].Rows[0][0].ToString().Trim();
            }
            else
                return "";
        }

        /// <summary>
        /// 补0至指定位数
        /// </summary>
        /// <param name="s"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private string strPadRight(string s, int x)
        {
            string str = s;
            // With exactly one '.', the fraction is right-padded to x digits, so ("1.5", 3) gives
            // "1.500". With no '.', a point and x zeros are appended, so ("2", 2) gives "2.00".
            // When x is 0, ("2", 0) stays "2".
            if (str.Split('.').Length == 2)
                str = str.Split('.')[0] + "." + str.Split('.')[1].PadRight(x, '0');
            else
            {
                string ss = "0";
                if (x > 0)
                {
                    ss = ss.PadRight(x, '0');
                    str = str + "." + ss;
                }
            }

            return str;
        }

        /// <summary>
        /// 获取报价材料名称
        /// </summary>
        /// <param name="sBJCLID"></param>
        /// <returns></returns>
        private string GetBJCLMC(string sBJCLID)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder ts2 = new SqlBuilder(db);
            // Returns the trimmed name, or "" when no XLXSBJCL row matches.
            ts2.Add(" select XLXSBJCL_BJCLMC from XLXSBJCL where XLXSBJCL_BJCLID=:pBJCLID ");
            ts2.ParamByName("pBJCLID").Value = sBJCLID.Trim();
            DataSet ds = db.OpenDataSet(ts2);

            if (ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0]["XLXSBJCL_BJCLMC"].ToString().Trim();
            else return "";
        }

        /// <summary>
        /// 单表List界面的master的attribulte
        /// </summary>
        public MasterSingleGrid Master      //// 1. MasterSingleGrid
        {
            get
            {
                // The cast throws InvalidCastException if the page's master is not a
                // MasterSingleGrid.
                return (MasterSingleGrid)Page.Master;
            }
        }

    }
}
