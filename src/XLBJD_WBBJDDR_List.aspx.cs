/*
 * Lists, imports and deletes external cable quote lists (XLWBBJDML rows) for the quote id given by
 * the page parameter BJDID, and opens their detail pages. An import starts in btnFZNRDR_Click,
 * which stamps a "userId|time" string. OpenBB then builds a zlib-compressed, base64-encoded report
 * grid whose header row holds the column names from GetDRLM and GetGDLM, plus a script that posts
 * the edited grid back to this page. Page_Load hands that post to ReadBBYS, which writes the rows
 * into XLWBBJDNR, cuts them into batches of Rcount rows, each with its own XLWBBJDML row, and
 * finishes every batch through ComplementXLWBBJDML. The static dicReadBBYS gate and the shared
 * timestamp tie OpenBB, ReadBBYS and the follow-up button handlers together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;

using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.Utility;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.Compress;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Grid page on SingleGridBase. Page_Load hands this class's entity, grid and key names to the
    /// base. The base's query, paging and row-bound hooks are overridden below, so every refresh
    /// rebuilds the SQL and its parameters through GetQuerySql before the base runs.
    /// </summary>
    public class XLBJD_WBBJDDRList : SingleGridBase
    {
        #region 控件
        protected Table ButtonTable;
        protected gtToolButton btnFZNRDR;
        protected gtToolButton btnWBBJDMX;
        protected gtToolButton btnSCDRNR;
        protected gtToolButton btnXHTH;
        /// <summary>
        /// Clicked as a plain refresh hook; its handler only re-runs the grid query.
        /// btnSCDRNR_Click also calls that handler directly after a delete.
        /// </summary>
        protected gtButton btnCallBack;
        /// <summary>
        /// Its client id is passed as the btnCallBack parameter of the dialog that btnXHTH opens.
        /// </summary>
        protected gtButton btnCallBack1;
        /// <summary>
        /// OpenBB's OnSave script clicks this button through the fixed client id
        /// 'ctl00_CPHButton_btnCallBack2'. Renaming the control or moving it to another content
        /// placeholder changes the generated id, and that click would then find nothing.
        /// </summary>
        protected gtButton btnCallBack2;
        protected gtButton btnOpenMXByFZNR;
        /// <summary>
        /// Its client id goes to every detail dialog this page opens. Its handler closes this
        /// window only when the detail page has left "CLOSE" in txtOpen.
        /// </summary>
        protected gtButton btnAutoClose;
        /// <summary>
        /// Its client id is handed to both import paths (the import dialog and OpenBB's
        /// CallBackOpenMXFun), so that the newest import can be opened once importing ends.
        /// </summary>
        protected gtButton btnOpenFZR;
        protected gtGridView ContentGrid;
        /// <summary>
        /// The detail page gets this field's client id as "txtOpen". btnAutoClose_Click compares
        /// the trimmed value with "CLOSE".
        /// </summary>
        protected HiddenField txtOpen;
        protected HiddenField txtSource;
        /// <summary>
        /// Holds the "userId|time" stamp that btnFZNRDR_Click writes through a script.
        /// btnOpenMXByFZNR_Click and btnCallBack2_Click split it on '|' to find the XLWBBJDML rows
        /// of that import.
        /// </summary>
        protected HiddenField txtTimeSpan;
        /// <summary>
        /// "Y" sends btnFZNRDR_Click down the OpenBB report path. Any other value opens the
        /// XLBJD_WBBJDXDRInfo.aspx dialog instead.
        /// </summary>
        protected HiddenField txtIsWebCtrl;
        #endregion

        /// <summary>
        /// Carries the grid query. GetQuerySql sets its SQL text and adds its parameters, and
        /// GridDataBind fills ContentGrid from it.
        /// </summary>
        private XLBJD_WBBJDDREntity entity = new XLBJD_WBBJDDREntity();
        /// <summary>
        /// The page's BJDID parameter, or "" when none is given. Empty switches InitGridView to the
        /// contract columns and sends btnWBBJDMX_Click to generate details directly.
        /// </summary>
        private string sXLBJDID = "";
        /// <summary>
        /// Starts empty and is handed as is to XLBJDUtils.DobtnWBBJDMX_Click when details are
        /// generated.
        /// </summary>
        private Dictionary<string, string> dicLMBH = new Dictionary<string, string>();
        /// <summary>
        /// A one-shot gate per user id, shared by every request because it is static. OpenBB arms
        /// it with "N". ReadBBYS runs its import only while the value is "N" and sets it to "Y"
        /// first, so a repeated save post for the same designer opening imports nothing.
        /// </summary>
        public static Dictionary<string, string> dicReadBBYS = new Dictionary<string, string>();

        #region 属性
        /// <summary>
        /// Hides the base Master with the same object cast to MasterSingleGrid, so the Enable*Btn
        /// switches in Page_Load compile.
        /// </summary>
        public new MasterSingleGrid Master
        {
            get { return ((MasterSingleGrid)base.Master); }
        }
        #endregion

	    #region 页面加载
        /// <summary>
        /// Runs on every request, in this order: base setup, reading BJDID, Rcount and the grid
        /// layout, the first query (first load only), any posted report grid, and the visibility of
        /// btnXHTH. InitGridView and sXLBJDID must be set before any query, because GetQuerySql
        /// binds pBJDID from sXLBJDID.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 界面
            base.UMID = 100860174;
            UMName = "外部线缆产品导入";

            ////必须固定使用变量与类型
            this.CurMaster = this.Master;
            // These fixed assignments give SingleGridBase this page's master, grid, entity and
            // dialog size through its own members.
            this.ModuleGV = this.ContentGrid;
            this.CurEntity = this.entity;
            this.PageHeight = 600;
            this.PageWidth = 750;
            // The handlers read data keys by name: the two ids pick the selected list, BlueFlag
            // colours rows, and XLWBBJDML_MLFZH is also kept. Any key name listed here must be a
            // column that GetQuerySql selects.
            this.DataKeyNames = new string[] { 
                                               "XLWBBJDML_WBBJDID",
                                               "XLWBBJDML_BJDID", 
                                               "BlueFlag",
                                               "XLWBBJDML_MLFZH"
                                               
                                             };
            ////功能按钮定义
            Master.EnableNewBtn = false;
            // Every standard master button is switched off, so the page is driven only by its own
            // tool buttons and hidden callback buttons.
            Master.EnableCopyBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableViewBtn = false;
            Master.EnablePrintBtn = false;
            Master.EnableQueryBtn = false;
            #endregion

            #region 功能模块初始化
            // Called before PageParam is read below.
            InitPage();
            // An absent or blank BJDID leaves sXLBJDID as "", which later binds to pBJDID through
            // XLBJDUtils.FetEmptyStr.
            if ((!PageParam.GetRTrimString("BJDID").Equals("")))
            {
                sXLBJDID = PageParam.GetRTrimString("BJDID");
            }
            // Rows per import batch. The field is static and refreshed on every load; ReadBBYS
            // uses it to start a new XLWBBJDML row, and ComplementXLWBBJDML uses it to compute
            // each batch's row range.
            Rcount = CMISproConvert.StrToInt(tSession.GetOption(100860043, "BJU069"));
            InitGridView(sXLBJDID);
            #endregion
            if (!IsPostBack)
            {
                // Postbacks skip this query; they rely on the grid's own state or on a handler
                // that re-queries.
                Master_OnStandardQuery(null, null);
            }
            #region 报表Delphi通讯数据处理
            // A form field BBYS means the request is the save post sent by the SaveBB script that
            // OpenBB builds, not a normal page event.
            if (Request.Form["BBYS"] != null)
            {
                string Rep = Request.Form["BBYS"].ToString();
                // Each of these fields is read with ToString(), so the post must carry all nine;
                // SaveBB always sends them, even when their values are empty.
                string BJDID = Request.Form["BJDID"].ToString();
                string TimeSpan = Request.Form["TimeSpan"].ToString();
                string XSYXJ = Request.Form["XSYXJ"].ToString();
                string XSYZ = Request.Form["XSYZ"].ToString();
                string XSYSCP = Request.Form["XSYSCP"].ToString();
                string XSBH = Request.Form["XSBH"].ToString();
                string XSCPBJXJ = Request.Form["XSCPBJXJ"].ToString();
                string HTBH = Request.Form["HTBH"].ToString();
                ReadBBYS(Rep, BJDID, TimeSpan, XSYXJ, XSYZ, XSYSCP, XSBH, HTBH, XSCPBJXJ);
            }
            #endregion
            #region 向上调整
            // btnXHTH's visibility changes only when the option is non-empty. The check is a
            // substring test of the option text against the user id; for example, an option
            // "u1,u2" shows the button to "u1". An empty option leaves the markup's setting.
            if (!String.IsNullOrEmpty(GetOption(100860000, "BJU045")))
            {
                if (GetOption(100860000, "BJU045").Contains(tSession.UserId))
                {
                    btnXHTH.Visible = true;
                }
                else
                {
                    btnXHTH.Visible = false;
                }
            }
            #endregion
        }
        #endregion

        #region 页面事件
        /// <summary>
        /// Rebuilds the SQL and parameters before the base query runs, then binds the grid.
        /// </summary>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            ////获取SQL
            entity.EntityTable.QuerySelSql = GetQuerySql();
            base.Master_OnStandardQuery(sender, e);
            entity.GridDataBind(this.ContentGrid, tSession);
        }

        /// <summary>
        /// Only data rows are coloured. BlueFlag is "Y" when XLXSBJDMX already holds rows for this
        /// list, so imported lists show on a light blue background.
        /// </summary>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (this.ContentGrid.DataKeys[e.Row.RowIndex]["BlueFlag"].ToString().Trim() == "Y") e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#87CEFA");                    ////潇灑蓝
            }
            base.moduleGV_RowDataBound(sender, e);
        }

        /// <summary>
        /// Also called with null arguments as the page's refresh routine. The SQL is rebuilt first,
        /// and the selection is cleared so that a stale row index cannot point at another list.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            entity.EntityTable.QuerySelSql = GetQuerySql();
            this.ContentGrid.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);
        }
        #endregion

        #region 响应事件

        /// <summary>
        /// Opens the model replacement page with empty DRHHList, WBBJDID and SELBJDID values and
        /// SFYC set to "Y", so it works without a selected list.
        /// </summary>
        protected void btnXHTH_Click(object sender, EventArgs e)
        {
            TPageParams Params = new TPageParams();
            Params.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_XHTHList.aspx";
            Params.Title = "型号替换";
            Params.AddExtString("DRHHList", "");
            Params.AddString("WBBJDID", "");
            Params.AddString("SELBJDID", "");
            Params.AddString("SFYC", "Y");
            Params.AddString("btnCallBack", btnCallBack1.ClientID);
            OpenDialog(Params);
        }

        protected void btnFZNRDR_Click(object sender, EventArgs e)
        {
            // DateTime.Now.ToString() keeps whole seconds only. InsertWBBJDML stores StrToDateTime
            // of this same text as XLWBBJDML_DRSJ, so the later lookup by DRSJ and WHRID compares
            // equal values.
            String sTimeSpan = tSession.UserId + "|" + System.DateTime.Now.ToString().Trim();
            String JavaScript = "";
            // The stamp is written into txtTimeSpan on the client, so later postbacks from
            // btnOpenFZR or btnCallBack2 carry it back.
            JavaScript = "document.getElementById('" + txtTimeSpan.ClientID.ToString().Trim() + "').value = '" + sTimeSpan + "';";
            AjaxRunScript(this, "setTreePic", JavaScript);

            // "Y" builds the report grid in OpenBB. Otherwise the import dialog receives the same
            // sales flags and the stamp as parameters.
            if (txtIsWebCtrl.Value.Equals("Y"))
            {
                    OpenBB(PageParam.GetRTrimString("BJDID"), sTimeSpan);
            }
            else
            {
                TPageParams Params = new TPageParams();
                Params.Title = "复制内容导入";
                Params.UrlPath = "XLBJD_WBBJDXDRInfo.aspx";
                Params.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
                Params.AddString("XSYXJ", PageParam.GetRTrimString("XSYXJ"));
                Params.AddString("XSYZ", PageParam.GetRTrimString("XSYZ"));
                Params.AddString("XSYSCP", PageParam.GetRTrimString("XSYSCP"));
                Params.AddString("XSBH", PageParam.GetRTrimString("XSBH"));
                Params.AddString("XSCPBJXJ", PageParam.GetRTrimString("XSCPBJXJ"));
                // HTBH is always sent; it stays "" when the page has none.
                string HTBH = "";
                if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
                    HTBH = PageParam.GetRTrimString("HTBH");
                Params.AddString("HTBH", HTBH);
                Params.AddString("txtTimeSpan", sTimeSpan);
                this.OpenDialogClickBtn(Params, btnOpenFZR.ClientID);
            }
        }

        /// <summary>
        /// Opens the detail page of the selected list. Before that it checks that at least one
        /// column has an assigned type (XLWBBJDLM_ZDLMLX). With a page BJDID it may require
        /// existing XLWBBJDMX details; without one it generates the details first.
        /// </summary>
        protected void btnWBBJDMX_Click(object sender, EventArgs e)
        {
            TDatabase MyDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder MySQL = new SqlBuilder(MyDB);
            if (this.ContentGrid.SelectedIndex < 0)
            {
                ShowMessage("请选择处理记录！");
                return;
            }
            else
            {
                string sWBBJDID = this.ContentGrid.DataKeys[this.ContentGrid.SelectedIndex]["XLWBBJDML_WBBJDID"].ToString().Trim();
                // This local hides the sXLBJDID field. A blank key becomes " ", so the queries
                // below compare against a single space.
                string sXLBJDID = this.ContentGrid.DataKeys[this.ContentGrid.SelectedIndex]["XLWBBJDML_BJDID"].ToString().Trim().Equals("") ? " " : this.ContentGrid.DataKeys[this.ContentGrid.SelectedIndex]["XLWBBJDML_BJDID"].ToString().Trim();
                ////外报价单栏目产品是否已指定
                MySQL.Clear();
                // No XLWBBJDLM row with a non-blank ZDLMLX for this pair stops the handler with a
                // message.
                MySQL.Add("select top 1 XLWBBJDLM_LMBH from XLWBBJDLM where XLWBBJDLM_WBBJDID=:pWBBJDID " +
                          " and XLWBBJDLM_BJDID=:pBJDID and isnull(XLWBBJDLM_ZDLMLX,' ')<>' ' ");
                MySQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                MySQL.ParamByName("pBJDID").Value = sXLBJDID;
                if (MyDB.OpenDataSet(MySQL).Tables[0].Rows.Count == 0)
                {
                    ShowMessage("请先在查看导入内容中指定外部报价单栏目！");
                    return;
                }
                // Tests the field, not the local: this branch depends on whether the page was
                // opened with a BJDID.
                if (!this.sXLBJDID.Equals(""))
                {
                    ////判断是否生成内容明细
                    MySQL.Clear();
                    MySQL.Add("select top 1 XLWBBJDML_WBBJDID from XLWBBJDML " +
                              " where XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID " +
                              " and isnull(XLWBBJDML_EXCEL,' ') = ' ' and isnull(XLWBBJDML_SHEET,' ') = ' ' ");
                    MySQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                    MySQL.ParamByName("pBJDID").Value = sXLBJDID;
                    // No list row with both EXCEL and SHEET blank means this list has an EXCEL or
                    // SHEET value. Only then must XLWBBJDMX detail rows already exist.
                    if (MyDB.OpenDataSet(MySQL).Tables[0].Rows.Count == 0)
                    {////外报价单是从ERP库里面生成外报价单和外报价单内容
                        MySQL.Clear();
                        MySQL.Add("select top 1 XLWBBJDMX_WBBJDID from XLWBBJDMX " +
                                  "  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                        MySQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        MySQL.ParamByName("pBJDID").Value = sXLBJDID;
                        if (MyDB.OpenDataSet(MySQL).Tables[0].Rows.Count == 0)
                        {
                            ShowMessage("请先在查看导入内容中生成外部报价单明细！");
                            return;
                        }
                    }
                }
                else
                {////无报价单
                    ////外报价单生成明细
                    string sErrorInfo = "";
                    // The bool result is not tested; only a non-empty sErrorInfo stops the
                    // handler.
                    bool bOK = XLBJDUtils.DobtnWBBJDMX_Click(sWBBJDID, sXLBJDID, dicLMBH, tSession, GetOption(100860000, "BJU003"),
                                                          XLBJDUtils.GetDefaultXLBZID(), ref sErrorInfo);
                    if (!sErrorInfo.Equals(""))
                    {
                        ShowMessage(sErrorInfo);
                        return;
                    }
                }
                ////获取分组内容分组号和分次导入次数
                String iMLFZH = "0";
                String bFirstOpen = "Y";
                MySQL.Clear();
                MySQL.Add("select top 1 XLWBBJDML_MLFZH,XLWBBJDML_YCL from XLWBBJDML where XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID ");
                MySQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                MySQL.ParamByName("pBJDID").Value = sXLBJDID;
                DataSet dataset = MyDB.OpenDataSet(MySQL);
                // Takes the group number and the YCL flag from the first matching XLWBBJDML row.
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    iMLFZH = dataset.Tables[0].Rows[0][0].ToString().Trim();
                    bFirstOpen = dataset.Tables[0].Rows[0][1].ToString().Trim();
                }

                ////打开页面
                TPageParams Params = new TPageParams();
                // Forwards the page's quote parameters unchanged, and adds this list's id, its
                // group number and the selected quote id.
                Params.UrlPath = "XLBJD_WBBJDMXList.aspx";
                Params.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));
                Params.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
                Params.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
                Params.AddString("JGBID", PageParam.GetRTrimString("JGBID"));
                Params.AddString("JGCIDS", PageParam.GetRTrimString("JGCIDS"));
                Params.AddString("BJLY", PageParam.GetRTrimString("BJLY"));
                Params.AddString("XSQYID", PageParam.GetRTrimString("XSQYID"));
                Params.AddString("PJLX", PageParam.GetRTrimString("PJLX"));
                Params.AddString("FKQXNR", PageParam.GetRTrimString("FKQXNR"));
                Params.AddString("SYDWID", PageParam.GetRTrimString("SYDWID"));
                Params.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));
                Params.AddString("JCLLX", PageParam.GetRTrimString("JCLLX"));
                Params.AddString("LJJCLLX", PageParam.GetRTrimString("LJJCLLX"));
                Params.AddString("NeedUpdBJDHQCLCB", PageParam.GetRTrimString("NeedUpdBJDHQCLCB"));
                Params.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));
                Params.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));
                Params.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));
                Params.AddString("TJ", PageParam.GetRTrimString("TJ"));
                Params.AddString("LJ", PageParam.GetRTrimString("LJ"));
                Params.AddString("CPBJMRXSWS", PageParam.GetRTrimString("CPBJMRXSWS"));
                Params.AddString("XSYXJ", PageParam.GetRTrimString("XSYXJ"));
                Params.AddString("XSYZ", PageParam.GetRTrimString("XSYZ"));
                Params.AddString("XSYSCP", PageParam.GetRTrimString("XSYSCP"));
                Params.AddString("XSBH", PageParam.GetRTrimString("XSBH"));
                Params.AddString("XSCPBJXJ", PageParam.GetRTrimString("XSCPBJXJ"));
                Params.AddString("YXLRBJCP", PageParam.GetRTrimString("YXLRBJCP"));
                Params.AddString("WBBJDID", sWBBJDID);
                Params.AddString("MLFZH", iMLFZH);
                // InsertWBBJDML writes YCL "N" for fresh imports, so a list that has not yet been
                // opened gets the First_Open flag.
                if (bFirstOpen == "N")
                    Params.AddExtString("First_Open", "First_Open");
                Params.AddString("SELBJDID", sXLBJDID);
                // Lets the detail page tell this page to close, through btnAutoClose_Click.
                Params.AddString("txtOpen", txtOpen.ClientID);
                if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
                {
                    Params.AddString("HTBH", PageParam.GetRTrimString("HTBH"));
                }
                OpenDialogClickBtn(Params, btnAutoClose.ClientID);
            }
        }

        /// <summary>
        /// Finds the first XLWBBJDML row created by the stamped import and opens its detail page.
        /// Nothing happens when txtTimeSpan is empty or no row matches.
        /// </summary>
        protected void btnOpenMXByFZNR_Click(object sender, EventArgs e)
        {
            String sWBBJDID = "";
            String sXLBJDID = "";
            String iMLFZH = "0";
            if (!txtTimeSpan.Value.Trim().Equals(""))
            {
                TDatabase Database = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(Database);
                SQL.Clear();
                // Orders by XLWBBJDML_WBBJDID so that, when an import made several batches, the
                // first batch is opened.
                SQL.Add("select top 1 XLWBBJDML_WBBJDID,XLWBBJDML_MLFZH from XLWBBJDML " +
                        " where  XLWBBJDML_DRSJ = :pDRSJ and XLWBBJDML_WHRID = :pWHRID order by XLWBBJDML_WBBJDID ");
                // The stamp splits on '|' into the user id and the time text; both were written by
                // btnFZNRDR_Click.
                SQL.ParamByName("pWHRID").Value = txtTimeSpan.Value.Split('|')[0];
                SQL.ParamByName("pDRSJ").Value = CMISproConvert.StrToDateTime(txtTimeSpan.Value.Split('|')[1]);
                DataSet dataset = Database.OpenDataSet(SQL);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    sWBBJDID = dataset.Tables[0].Rows[0][0].ToString().Trim();
                    iMLFZH = dataset.Tables[0].Rows[0][1].ToString().Trim();
                }
                else
                {
                    // No row means the import wrote nothing, for example an empty grid or a
                    // rolled-back save, so no dialog is opened.
                    return;
                }
                // A blank BJDID becomes " ", the same value that ReadBBYS stores for imports
                // without a quote id.
                sXLBJDID = PageParam.GetRTrimString("BJDID").Equals("") ? " " : PageParam.GetRTrimString("BJDID");
                ////打开页面
                TPageParams Params = new TPageParams();
                Params.UrlPath = "XLBJD_WBBJDMXList.aspx";
                Params.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));
                Params.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
                Params.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
                Params.AddString("JGBID", PageParam.GetRTrimString("JGBID"));
                Params.AddString("JGCIDS", PageParam.GetRTrimString("JGCIDS"));
                Params.AddString("BJLY", PageParam.GetRTrimString("BJLY"));
                Params.AddString("XSQYID", PageParam.GetRTrimString("XSQYID"));
                Params.AddString("PJLX", PageParam.GetRTrimString("PJLX"));
                Params.AddString("FKQXNR", PageParam.GetRTrimString("FKQXNR"));
                Params.AddString("SYDWID", PageParam.GetRTrimString("SYDWID"));
                Params.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));
                Params.AddString("JCLLX", PageParam.GetRTrimString("JCLLX"));
                Params.AddString("LJJCLLX", PageParam.GetRTrimString("LJJCLLX"));
                Params.AddString("NeedUpdBJDHQCLCB", PageParam.GetRTrimString("NeedUpdBJDHQCLCB"));
                Params.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));
                Params.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));
                Params.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));
                Params.AddString("TJ", PageParam.GetRTrimString("TJ"));
                Params.AddString("LJ", PageParam.GetRTrimString("LJ"));
                Params.AddString("CPBJMRXSWS", PageParam.GetRTrimString("CPBJMRXSWS"));
                Params.AddString("XSYXJ", PageParam.GetRTrimString("XSYXJ"));
                Params.AddString("XSYZ", PageParam.GetRTrimString("XSYZ"));
                Params.AddString("XSYSCP", PageParam.GetRTrimString("XSYSCP"));
                Params.AddString("XSBH", PageParam.GetRTrimString("XSBH"));
                Params.AddString("XSCPBJXJ", PageParam.GetRTrimString("XSCPBJXJ"));
                Params.AddString("YXLRBJCP", PageParam.GetRTrimString("YXLRBJCP"));
                Params.AddString("WBBJDID", sWBBJDID);
                Params.AddString("MLFZH", iMLFZH);
                Params.AddString("SELBJDID", sXLBJDID);
                // Unlike btnWBBJDMX_Click, the First_Open flag is always set here, because this
                // path only ever opens a fresh import.
                Params.AddExtString("First_Open", "First_Open");
                Params.AddString("txtOpen", txtOpen.ClientID);
                if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
                {
                    Params.AddString("HTBH", PageParam.GetRTrimString("HTBH"));
                }
                OpenDialogClickBtn(Params, btnAutoClose.ClientID);
            }
        }

        /// <summary>
        /// Refreshes the grid so that the new lists appear, then opens the newest import's details.
        /// </summary>
        protected void btnOpenFZR_Click(object sender, EventArgs e)
        {
            moduleGV_PageIndexChanging(null,null);
            btnOpenMXByFZNR_Click(null, null);
        }

        /// <summary>
        /// Closes this window only when the detail page has set txtOpen to "CLOSE"; any other value
        /// leaves it open.
        /// </summary>
        protected void btnAutoClose_Click(object sender, EventArgs e)
        {
            if (txtOpen.Value.Trim().Equals("CLOSE"))
            {
                this.CloseWindow();
            }
        }

        /// <summary>
        /// Deletes the selected list's rows from XLWBBJDML, XLWBBJDLM, XLWBBJDNR and XLWBBJDMX in
        /// one transaction, after the user confirms. With a quote id, it first refuses if XLXSBJDMX
        /// already references the list.
        /// </summary>
        protected void btnSCDRNR_Click(object sender, EventArgs e)
        {
            TDatabase Database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(Database);
            if (this.ContentGrid.SelectedIndex < 0)
            {
                ShowMessage("请选择处理记录！");
                return;
            }
            else
            {
                String sWBBJDID = this.ContentGrid.DataKeys[this.ContentGrid.SelectedIndex]["XLWBBJDML_WBBJDID"].ToString().Trim();
                String sXLBJDID = this.ContentGrid.DataKeys[this.ContentGrid.SelectedIndex]["XLWBBJDML_BJDID"].ToString().Trim();
                ////读取报价单导入的内容
                if (sXLBJDID.Equals(""))
                {
                    // The handler goes on only when the answer is "Y". An empty answer asks the
                    // question and returns; "N" clears the answer and returns.
                    Confirm.Register("IsQD", "是否确认删除导入内容？");
                    Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                    if (Confirm.GetValue("IsQD").Trim().Equals(""))
                    {
                        Confirm.Ask("IsQD");
                        return;
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                    {
                        Confirm.Clear();
                        return;
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                    {
                        Confirm.Clear();
                    }
                    // All four deletes share one transaction; on any exception the message is
                    // shown and everything is rolled back.
                    try
                    {
                        Database.BeginTrans();

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDML ");
                        SQL.Add("  where XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDLM ");
                        SQL.Add("  where XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDNR ");
                        SQL.Add("  where XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDMX ");
                        SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);
                        Database.CommitTrans();
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("删除失败！" + ex);
                        Database.RollbackTrans();
                    }
                }
                else
                {
                    // A list that already has XLXSBJDMX rows has been carried into the quote and
                    // may not be deleted.
                    SQL.Clear();
                    SQL.Add("select top 1 XLXSBJDMX_BJDID from XLXSBJDMX " +
                            "where 1 = 1 and XLXSBJDMX_WBBJDID=:pWBBJDID and XLXSBJDMX_BJDID=:pBJDID ");
                    SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                    SQL.ParamByName("pBJDID").Value = sXLBJDID;
                    if (Database.OpenDataSet(SQL).Tables[0].Rows.Count > 0)
                    {
                        ShowMessage("已经导入报价单，不允许删除！");
                        return;
                    }
                    Confirm.Register("IsQD", "是否确认删除导入内容？");
                    Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                    if (Confirm.GetValue("IsQD").Trim().Equals(""))
                    {
                        Confirm.Ask("IsQD");
                        return;
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
                    {
                        Confirm.Clear();
                        return;
                    }
                    else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
                    {
                        Confirm.Clear();
                    }
                    ////删除报价单导入的内容
                    try
                    {
                        Database.BeginTrans();

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDML ");
                        SQL.Add("  where XLWBBJDML_WBBJDID=:pWBBJDID and XLWBBJDML_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDLM ");
                        SQL.Add("  where XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDNR ");
                        SQL.Add("  where XLWBBJDNR_WBBJDID=:pWBBJDID and XLWBBJDNR_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);

                        SQL.Clear();
                        SQL.Add("delete from XLWBBJDMX ");
                        SQL.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                        SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                        SQL.ParamByName("pBJDID").Value = sXLBJDID;
                        Database.ExecSQL(SQL);
                        Database.CommitTrans();
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("删除失败！" + ex);
                        Database.RollbackTrans();
                    }
                }

                // The grid is refreshed whatever happened above, including after a rollback or a
                // cancelled confirm.
                btnCallBack_Click(null, null);
            }
        }

        /// <summary>
        /// Re-runs the grid query through the paging hook, with the selection cleared.
        /// </summary>
        protected void btnCallBack_Click(object sender, EventArgs e)
        {
            moduleGV_PageIndexChanging(null, null);
        }

        /// <summary>
        /// Clicked by OpenBB's OnSave script after the save post completes. It refreshes the grid
        /// and then tries to select the first list of the stamped import.
        /// </summary>
        protected void btnCallBack2_Click(object sender, EventArgs e)
        {
            moduleGV_PageIndexChanging(null, null);
            String sWBBJDID = "";
            String sXLBJDID = "";
            String iMLFZH = "0";
            if (!txtTimeSpan.Value.Trim().Equals(""))
            {
                TDatabase Database = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(Database);
                SQL.Clear();
                SQL.Add("select top 1 XLWBBJDML_WBBJDID,XLWBBJDML_MLFZH from XLWBBJDML " +
                        " where  XLWBBJDML_DRSJ = :pDRSJ and XLWBBJDML_WHRID = :pWHRID order by XLWBBJDML_WBBJDID ");
                SQL.ParamByName("pWHRID").Value = txtTimeSpan.Value.Split('|')[0];
                SQL.ParamByName("pDRSJ").Value = CMISproConvert.StrToDateTime(txtTimeSpan.Value.Split('|')[1]);
                DataSet dataset = Database.OpenDataSet(SQL);
                if (dataset.Tables[0].Rows.Count > 0)
                {
                    sWBBJDID = dataset.Tables[0].Rows[0][0].ToString().Trim();
                    iMLFZH = dataset.Tables[0].Rows[0][1].ToString().Trim();
                }
                else
                {
                    return;
                }
                sXLBJDID = PageParam.GetRTrimString("BJDID").Equals("") ? " " : PageParam.GetRTrimString("BJDID");

                // Stays -1 when the list is not found, so the refresh leaves nothing selected.
                int iSelected = -1;
                SQL.Clear();
                // Repeats GetQuerySql's filters and its order by XLWBBJDML_WBBJDID, so the
                // position i found here corresponds to the grid's row order.
                SQL.Add("SELECT XLWBBJDML_WBBJDID,XLWBBJDML_BJDID,XLWBBJDML_WBBJDMC,XLWBBJDML_EXCEL,XLWBBJDML_SHEET,XLWBBJDML_DRSJ,");
                SQL.Add(" case when isnull(HTGD_HTBH,' ')=' ' then HT_HTBH else HTGD_HTBH end as HTBH, case when isnull(HTGD_HTBH,' ')=' ' then HT_MC else HTGD_MC end as HTMC,XLWBBJDML_HTBH, ");
                SQL.Add(" XLWBBJDML_WHR,XLWBBJDML_WHSJ ");
                SQL.Add(" from XLWBBJDML ");
                SQL.Add(" left join HTGD on HTGD_HTBH=XLWBBJDML_HTBH ");
                SQL.Add(" left join HT on HT_HTBH=XLWBBJDML_HTBH and isnull(HT_HTBG,'N')='N'");
                SQL.Add("     where 1=1 ");
                SQL.Add(" and (XLWBBJDML_SJLY = 'BJCP' or XLWBBJDML_SJLY = 'XSHT') ");
                SQL.Add(" and XLWBBJDML_BJDID =:pBJDID ");
                if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
                {
                    SQL.Add(" and XLWBBJDML_HTBH = :pHTBH ");
                    SQL.ParamByName("pHTBH").Value = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("HTBH"));
                }
                SQL.Add(" order by XLWBBJDML_WBBJDID ");
                SQL.ParamByName("pBJDID").Value = XLBJDUtils.FetEmptyStr(sXLBJDID);
                DataSet dataSet = Database.OpenDataSet(SQL);
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    // Takes the first position whose list id equals the one the stamp lookup
                    // found.
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        string sWBBJDID1 = dataSet.Tables[0].Rows[i]["XLWBBJDML_WBBJDID"].ToString().Trim();
                        if (sWBBJDID1.Equals(sWBBJDID))
                        {
                            iSelected = i;
                            break;
                        }
                    }
                }
                this.ContentGrid.SelectedIndex = iSelected;
            }
        }

        /// <summary>
        /// A double click behaves exactly like the detail button, including its selection check.
        /// </summary>
        protected void ContentGrid_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            btnWBBJDMX_Click(null, null);
        }
        #endregion

        #region 方法重载
        /// <summary>
        /// Builds the grid SQL and adds pBJDID, plus pHTBH when the page has a contract, to
        /// entity.Param. It keeps only rows whose source is BJCP or XSHT and whose quote id equals
        /// the page's, and orders them by list id.
        /// </summary>
        private string GetQuerySql()
        {
            string strSQL = "";
            strSQL = "SELECT XLWBBJDML_WBBJDID,XLWBBJDML_BJDID,XLWBBJDML_WBBJDMC,XLWBBJDML_EXCEL,XLWBBJDML_SHEET,XLWBBJDML_DRSJ,";
            // HTBH and HTMC come from HTGD when it has a non-blank contract number, otherwise from
            // HT. Only HT rows whose HT_HTBG is null or 'N' join.
            strSQL += " case when isnull(HTGD_HTBH,' ')=' ' then HT_HTBH else HTGD_HTBH end as HTBH, case when isnull(HTGD_HTBH,' ')=' ' then HT_MC else HTGD_MC end as HTMC,XLWBBJDML_HTBH, ";
            // BlueFlag is "Y" exactly when the derived table below found an XLXSBJDMX row for the
            // same quote id and list id.
            strSQL += " XLWBBJDML_WHR,XLWBBJDML_WHSJ,case when isnull(XLXSBJDMX_WBBJDID,' ')<>' '  then 'Y' else 'N' end as BlueFlag,XLWBBJDML_MLFZH,XLWBBJDML_FS,XLWBBJDML_FSXH ";
            strSQL += " from XLWBBJDML ";
            strSQL += " left join HTGD on HTGD_HTBH=XLWBBJDML_HTBH ";
            strSQL += " left join HT on HT_HTBH=XLWBBJDML_HTBH and isnull(HT_HTBG,'N')='N'";
            // DISTINCT leaves one row per quote and list pair, so several XLXSBJDMX details do not
            // repeat a list in the grid.
            strSQL += " left join  ( ";
            strSQL += "             SELECT  distinct XLXSBJDMX_BJDID, XLXSBJDMX_WBBJDID FROM XLXSBJDMX  where XLXSBJDMX_BJDID=:pBJDID ";
            strSQL += "             ) b on b.XLXSBJDMX_BJDID=XLWBBJDML_BJDID and b.XLXSBJDMX_WBBJDID= XLWBBJDML_WBBJDID";
            strSQL += "     where 1=1 ";
            strSQL += " and (XLWBBJDML_SJLY = 'BJCP' or XLWBBJDML_SJLY = 'XSHT') ";
            strSQL += " and XLWBBJDML_BJDID =:pBJDID ";
            if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
            {
                strSQL += " and XLWBBJDML_HTBH = :pHTBH ";
                entity.Param.Add("pHTBH", XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("HTBH")));
            }
            // The same pBJDID value serves both the derived table and the outer filter.
            entity.Param.Add("pBJDID", XLBJDUtils.FetEmptyStr(sXLBJDID));
            strSQL += " order by XLWBBJDML_WBBJDID ";
            return strSQL;
        }

        /// <summary>
        /// Without a quote id the contract columns are shown and the button gets the product
        /// caption; with one they are hidden and the button gets the detail caption, at a different
        /// width.
        /// </summary>
        private void InitGridView(string sXLBJDID)
        {
            if (sXLBJDID.Equals(""))
            {
                ContentGrid.FindColumnByFieldName("HTBH").Visible = true;
                ContentGrid.FindColumnByFieldName("HTMC").Visible = true;
                btnWBBJDMX.Caption = "查看外部线缆产品";
                btnWBBJDMX.Width = 130;
            }
            else
            {
                ContentGrid.FindColumnByFieldName("HTBH").Visible = false;
                ContentGrid.FindColumnByFieldName("HTMC").Visible = false;
                btnWBBJDMX.Caption = "查看外部报价单明细";
                btnWBBJDMX.Width = 142;
            }
        }

	    #endregion

        #region 报表设计

        /// <summary>
        /// Rows per import batch, set in Page_Load from an option. It is static so that the static
        /// ComplementXLWBBJDML can read it.
        /// </summary>
        private static int Rcount = 0;


#region 过程：报表设计器打开外部线缆表格

        /// <summary>
        /// Opens the report dialog for a new import. It arms the dicReadBBYS gate, builds a one-row
        /// grid whose header cells name the import columns, compresses and encodes it, and attaches
        /// a save script that posts the edited grid back here together with the sales flags and
        /// sTimeSpan.
        /// </summary>
        protected void OpenBB(String sBJDID, string sTimeSpan)
        {
            // Arming with "N" is what lets the next save post through ReadBBYS; ReadBBYS turns it
            // to "Y" on first use.
            if (dicReadBBYS.ContainsKey(tSession.UserId))
            {
                dicReadBBYS[tSession.UserId] = "N";
            }
            else
            {
                dicReadBBYS.Add(tSession.UserId, "N");
            }

            String sXSYZGD = "";
            String sScript = "";
            String sRuntime = "";

            // Product flag and channel setting are read here the same way ReadBBYS reads them, so
            // GetDRLM returns the same keys in both places.
            QuoteSettings Model_PZ = (QuoteSettings)XLBJDUtils.GetQuoteConfigByMdId(100860000);
            String sCPML = Model_PZ.SalesProductFlag;
            String sPWQD = Model_PZ.SalesPositionChannel;

            String sXSYZ = PageParam.GetRTrimString("XSYZ");
            String sXSYXJ = PageParam.GetRTrimString("XSYXJ");
            String sXSYSCP = PageParam.GetRTrimString("XSYSCP");
            String sXSBH = PageParam.GetRTrimString("XSBH");
            String sXSCPBJXJ = PageParam.GetRTrimString("XSCPBJXJ");
            // Always false here, so GetDRLM drops the "N" column unless the per-quote extras add
            // it back.
            bool bXsGWBM = false;////外部线缆没有此栏目
            String sHTBH = "";
            if (!string.IsNullOrEmpty(PageParam.GetRTrimString("HTBH")))
            {
                sHTBH = PageParam.GetRTrimString("HTBH");
            }
            // Display names by column code. GetGDLM gives the fixed names; "O" may be renamed from
            // the pricing category, and the per-quote extras are added or replace names.
            Dictionary<String, String> GDLMMCDic = GetGDLM();

            // The ordered column codes. Each code's 1-based position becomes its grid column
            // number, which ReadBBYS later maps to XLWBBJDNR_LMNR01 to LMNR25.
            Dictionary<String, String> DRLMMCDic = GetDRLM(sXSYXJ, sXSYSCP, sXSYZ, sXSBH, sXSCPBJXJ, sCPML, sPWQD, bXsGWBM, sBJDID);

            PricingCategoryInfo BJFLXX = XLBJDUtils.GetBJFLXXByBJDID(sBJDID);
            if (!string.IsNullOrEmpty(BJFLXX.SimplifiedReportCode.Trim()))
            {
                GDLMMCDic["O"] = BJFLXX.SimplifiedReportCode.Trim();
            }
            Dictionary<String, String> WBBJDYZZGDLMMCDic = XLWBBJDUtils.GetWBBJDYZZGDLM(sBJDID);
            foreach (KeyValuePair<string, string> kvp in WBBJDYZZGDLMMCDic)
                GDLMMCDic[kvp.Key] = kvp.Value;

            int ilmindex = 1;
            // The report XML is assembled by string concatenation; its RowCount and ColumnCount
            // attributes are literals that do not follow the number of columns built below.
            string str = "<?xml version=\"1.0\" encoding=\"GB2312\"?>" +
                        "<Report Version=\"1.3\" Name=\"新报表\" Created=\"2015-08-20 08:59:13\" Modified=" +
                        "\"2015-08-20  08:59:13\" PaperWidth=\"8268\" PaperHeight=\"11693\" RowCount=\"1\" ColumnCount=" +
                        "\"9\">" +
                        "<DataSets></DataSets><Variables></Variables><AliasList></AliasList><Images></Images><Rows></Rows><Columns>";
            // Only codes 8, G, H, I, K and N get an explicit column width; all other columns are
            // left out of Columns. For example, keys 1,8,9 produce one Column entry, for column 2.
            foreach (string sRMC in DRLMMCDic.Keys)
            {
                string sTYPE = sRMC;
                switch (sTYPE)
                {
                    case "8":
                    case "G":
                    case "H":
                    case "I":
                    case "K":
                    case "N":
                        str = str + " <Column Column=\"" + ilmindex.ToString().Trim() + "\" Width= \"1300\"/>";
                        break;
                    default:
                        break;
                }
                ilmindex++;
            }
            // Row 0, column 0 carries the report name in the default style. The second style, bold
            // and centred at size 12, holds the header cells added next.
            str = str + "  </Columns><Cells>" +
                        "<Style Type=\"A\" DisplayFormat=\"\" FontName=\"宋体\" FontSize=\"9\" FontColor=\"#000000\" FontBold=\"N\" " +
                        "  FontItalic=\"N\" FontUnderline=\"N\" FontStrikeout=\"N\" LeftBorderStyle=\"0\" LeftBorderColor=\"#000000\" LeftBorderWidth=\"0\"" +
                        "  TopBorderStyle=\"0\" TopBorderColor=\"#000000\" TopBorderWidth=\"0\" RightBorderStyle=\"0\" RightBorderColor=\"#000000\" RightBorderWidth=" +
                        " \"0\" BottomBorderStyle=\"0\" BottomBorderColor=\"#000000\" BottomBorderWidth=\"0\" DiagLT2RBStyle=\"0\" DiagLT2RBColor=\"#000000\"" +
                        "  DiagLT2RBWidth=\"0\" DiagLB2RTStyle=\"0\" DiagLB2RTColor=\"#000000\" DiagLB2RTWidth=\"0\" Color=\"#FFFFFF\" Transparent=\"N\" Pattern=\"1\"" +
                        "  PatternColor=\"#000000\" HAlignment=\"A\" VAlignment=\"C\" LeftMargin=\"39\" TopMargin=\"39\" RightMargin=\"39\" BottomMargin=\"39\"" +
                        "  ThreePartText=\"N\" TextControl=\"C\" LineSpace=\"1\" Locked=\"N\" Preview=\"Y\" Print=\"Y\" SmallFontWordWrap=\"N\" FormatFont=\"N\"><Cell Row=\"0\" Column=\"0\" Name=\"新报表\"/></Style>" +
                        "  <Style FontSize=\"12\" FontBold=\"Y\" HAlignment=\"C\"> ";
            // The header is written in row 1. ReadBBYS skips every cell in a row below 2, so users
            // type data from row 2 on.
            ilmindex = 1;
            foreach (string sRMC in DRLMMCDic.Keys)
            {
                string sTYPE = sRMC;
                string sWidth = "";
                switch (sTYPE)
                {
                    case "8":
                    case "N":
                        sWidth = " width=\"180\"";
                        break;
                    default:
                        break;
                }
                // Every code from GetDRLM must be a key of GDLMMCDic, or this indexer throws. The
                // per-quote extras are merged into both dictionaries, which keeps them aligned.
                str = str + " <Cell Row=\"1\" Column=\"" + ilmindex.ToString().Trim() + "\" Value=\"" + GDLMMCDic[sTYPE] + "\"" + sWidth + "/> ";
                ilmindex++;
            }
            str = str + "</Style></Cells></Report>";
            byte[] buf = new byte[0];
            // Encoding.Default turns the text into bytes; ReadBBYS decodes the posted grid with
            // the same encoding after decompressing it.
            buf = System.Text.Encoding.Default.GetBytes(str);
            byte[] buf_cp = ZlibCompress.CompressBytes(buf);
            // The Base64 text is put inside single quotes in a script, which works because Base64
            // uses no quote characters.
            sRuntime = Convert.ToBase64String(buf_cp);

            try
            {
                string sOpenSourceCtl = txtSource.ClientID;
                // When run, this script switches the ActiveXBBForBBYS element to design mode and
                // loads the encoded grid.
                string sOpenRunScript =
                                        String.Format("document.all.ActiveXBBForBBYS.OperationType = 'DesignReport';" +
                                                      "document.all.ActiveXBBForBBYS.EncodedReport = '{0}';", sRuntime);
                // OnSave handler: SaveBB posts BBYS (the element's EncodedReport) and the escaped
                // page values to this page's URL. When the request completes, it clicks
                // btnCallBack2 in the owner window and closes the dialog, and alerts on a timeout
                // or abort.
                sScript = " <script language='JavaScript' for='ActiveXBBForBBYS' event='OnSave'> " +
                                  "  function AddPostParam1(sParamsPref, sParamName, sParamValue)   {" +
                                  "if (sParamsPref.length > 0)" +
                                  "sParamsPref += '&';" +
                                  "return sParamsPref + encodeURIComponent(sParamName) + '=' + " +
                                  "encodeURIComponent(sParamValue);" +
                                  "}" +
                                  "function ShowCodeClassDialog1(executor, eventArgs)" +
                                  "{" +
                                  "      top._GT_CURRENT.owner.document.getElementById('ctl00_CPHButton_btnCallBack2').click();" +
                                  "  top._GT_CURRENT.owner.GT_MinWindow._close();" +
                                  "if (executor.get_responseAvailable())" +
                                  "{" +
                                  "}" +
                                  "else" +
                                  "{" +
                                  "  if (executor.get_timedOut()) " +
                                  "   {" +
                                  "      alert('连接超时！');" +
                                  "  }" +
                                  "  else if (executor.get_aborted())" +
                                  "  {" +
                                  "      alert('操作被终止！');" +
                                  "  }" +
                                  "     }" +
                                  "}" +
                                  "function SaveBB(sBBYS)" +
                                  "{" +
                                      "  var sParams = '';" +
                                      "  sParams = AddPostParam1(sParams, 'BBYS', sBBYS);" +
                                      "  sParams = AddPostParam1(sParams, 'BJDID', '" + HttpUtility.JavaScriptStringEncode(sBJDID) + "');" +
                                      "  sParams = AddPostParam1(sParams, 'TimeSpan', '" + HttpUtility.JavaScriptStringEncode(sTimeSpan) + "');" +
                                  "  sParams = AddPostParam1(sParams, 'XSYXJ', '" + HttpUtility.JavaScriptStringEncode(sXSYXJ) + "');" +
                                  "  sParams = AddPostParam1(sParams, 'XSYZ', '" + HttpUtility.JavaScriptStringEncode(sXSYZ) + "');" +
                                  "  sParams = AddPostParam1(sParams, 'XSYSCP', '" + HttpUtility.JavaScriptStringEncode(sXSYSCP) + "');" +
                                  "  sParams = AddPostParam1(sParams, 'XSBH', '" + HttpUtility.JavaScriptStringEncode(sXSBH) + "');" +
                                  "  sParams = AddPostParam1(sParams, 'HTBH', '" + HttpUtility.JavaScriptStringEncode(sHTBH) + "');" +
                                  "  sParams = AddPostParam1(sParams, 'XSCPBJXJ', '" + HttpUtility.JavaScriptStringEncode(sXSCPBJXJ) + "');" +
                                  "  var wRequest = " +
                                  " new Sys.Net.WebRequest();" +
                                  "  wRequest.set_url('../../components/CYVILIA_N_XLXSBJ/XLBJD_WBBJDDRList.aspx');" +
                                  "  wRequest.set_httpVerb('POST');" +
                                  "  wRequest.set_body(sParams);" +
                                  "  wRequest.add_completed(ShowCodeClassDialog1);" +
                                  "  wRequest.invoke();" +
                                  "  }   " +
                                  "  SaveBB(ActiveXBBForBBYS.EncodedReport);" +
                                  "  </script>  ";

                TPageParams PageParams;

                PageParams = new TPageParams();
                PageParams.Title = "复制内容导入";
                PageParams.UrlPath = "../N_MODEL/Dialog/BBYS_YSSJ.aspx";
                PageParams.AddString("BBLink", "Y");
                PageParams.AddExtString("sRun", sOpenRunScript.Trim());
                PageParams.AddExtString("Save", sScript);
                PageParams.AddExtString("Wizard", sXSYZGD);
                PageParams.AddExtString("ReportWizard", "");
                PageParams.AddString("FormTitle", "报表样式");
                ////打开模态窗口
                String ScriptString =
                                        "function CallBackOpenMXFun() { document.getElementById(\'" +
                                        this.btnOpenFZR.ClientID.ToString() +
                                        "\').click(); }";

                // CallBackOpenMXFun clicks btnOpenFZR, so the callback can refresh this grid and
                // open the newest import's details.
                this.OpenFuncModuleDialogWithCallBack(100210034, PageParams, "CallBackOpenMXFun", ScriptString);
            }
            catch
            {
                // Any exception while setting up the dialog is reduced to a fixed message; the
                // gate stays armed.
                ShowMessage("打开报表失败！");
            }
        }
#endregion

#region 过程：给报表设计器ActiveXBB传报表设计的数据

        /// <summary>
        /// Parses a posted report grid into XLWBBJDNR rows inside one transaction. Each grid row of
        /// 2 or more becomes one insert; column numbers map to LMNR columns; gaps become blank
        /// rows. Every Rcount rows a new XLWBBJDML list starts, and all lists are then completed
        /// through ComplementXLWBBJDML. Any failure rolls everything back.
        /// </summary>
        public void ReadBBYS(string sRep, string sBJDID, string sTimeSpan, string sXSYXJ, string sXSYZ, string sXSYSCP, string sXSBH, string sHTBH, string sXSCPBJXJ)
        {
            // Without an armed "N" entry for this user the post is ignored. Flipping to "Y" before
            // the work starts means a second post does nothing, even if this one fails.
            if (dicReadBBYS.ContainsKey(tSession.UserId) && (dicReadBBYS[tSession.UserId] == "N"))
            {
                dicReadBBYS[tSession.UserId] = "Y";
                ////栏目列名字典
                Dictionary<string, string> LMLMDic = new Dictionary<string, string>();
                QuoteSettings Model_PZ = (QuoteSettings)XLBJDUtils.GetQuoteConfigByMdId(100860000);
                String sCPML = Model_PZ.SalesProductFlag;
                String sPWQD = Model_PZ.SalesPositionChannel;
                bool bXsGWBM = false;////外部线缆没有此栏目
                LMLMDic.Clear();
                // Column numbers 1 to 25 map to the 25 content columns. A grid column above 25 is
                // not a key here, so its cells are dropped.
                LMLMDic.Add("1", "XLWBBJDNR_LMNR01");
                LMLMDic.Add("2", "XLWBBJDNR_LMNR02");
                LMLMDic.Add("3", "XLWBBJDNR_LMNR03");
                LMLMDic.Add("4", "XLWBBJDNR_LMNR04");
                LMLMDic.Add("5", "XLWBBJDNR_LMNR05");
                LMLMDic.Add("6", "XLWBBJDNR_LMNR06");
                LMLMDic.Add("7", "XLWBBJDNR_LMNR07");
                LMLMDic.Add("8", "XLWBBJDNR_LMNR08");
                LMLMDic.Add("9", "XLWBBJDNR_LMNR09");
                LMLMDic.Add("10", "XLWBBJDNR_LMNR10");
                LMLMDic.Add("11", "XLWBBJDNR_LMNR11");
                LMLMDic.Add("12", "XLWBBJDNR_LMNR12");
                LMLMDic.Add("13", "XLWBBJDNR_LMNR13");
                LMLMDic.Add("14", "XLWBBJDNR_LMNR14");
                LMLMDic.Add("15", "XLWBBJDNR_LMNR15");
                LMLMDic.Add("16", "XLWBBJDNR_LMNR16");
                LMLMDic.Add("17", "XLWBBJDNR_LMNR17");
                LMLMDic.Add("18", "XLWBBJDNR_LMNR18");
                LMLMDic.Add("19", "XLWBBJDNR_LMNR19");
                LMLMDic.Add("20", "XLWBBJDNR_LMNR20");
                LMLMDic.Add("21", "XLWBBJDNR_LMNR21");
                LMLMDic.Add("22", "XLWBBJDNR_LMNR22");
                LMLMDic.Add("23", "XLWBBJDNR_LMNR23");
                LMLMDic.Add("24", "XLWBBJDNR_LMNR24");
                LMLMDic.Add("25", "XLWBBJDNR_LMNR25");

                List<string> lIsRead = new List<string>();
                lIsRead.Clear();

                ////存储栏目序号
                int iindex = 0;
                // Grid column numbers of quantity (5), price (6), quantity limit (B), price limit
                // (G) and temporary price (H); -1 when the code is absent, which never equals a
                // column number.
                int iSBXH = -1;             ////数量所在列
                int iJGXH = -1;             ////报价所在列
                int iSLXJ_XH = -1;          ////数量限价所在列
                int iJGXJ_XH = -1;          ////价格限价所在列
                int iLSBJ_XH = -1;          ////临时表价所在列

                Dictionary<string, string> DRLMMCDic = GetDRLM(sXSYXJ, sXSYSCP, sXSYZ, sXSBH, sXSCPBJXJ, sCPML, sPWQD, bXsGWBM, sBJDID);
                #region 提取选择项
                // Counts positions in GetDRLM's key order, the same order OpenBB used for the
                // header columns, so position n matches grid column n.
                foreach (string sRMC in DRLMMCDic.Keys)
                {
                    string sTYPE = sRMC;
                    iindex++;
                    if (sTYPE.Equals("5"))
                        iSBXH = iindex;
                    if (sTYPE.Equals("6"))
                        iJGXH = iindex;
                    if (sTYPE.Equals("B"))
                        iSLXJ_XH = iindex;
                    if (sTYPE.Equals("G"))
                        iJGXJ_XH = iindex;
                    if (sTYPE.Equals("H"))
                        iLSBJ_XH = iindex;
                }
                #endregion
                ////存储元封装栏目序号
                Dictionary<int, bool> iYZZ_XHDic = new Dictionary<int, bool>();

                // Grid columns whose codes come from the per-quote extras are also stored as
                // numbers.
                Dictionary<string, string> YZZGDLMMCDic = XLWBBJDUtils.GetWBBJDYZZGDLM(sBJDID);
                iindex = 0;
                foreach (string sRMC in DRLMMCDic.Keys)
                {
                    string sTYPE = sRMC;
                    iindex++;
                    if (YZZGDLMMCDic.ContainsKey(sTYPE))
                    {
                        if (!iYZZ_XHDic.ContainsKey(iindex))
                            iYZZ_XHDic.Add(iindex, true);
                    }
                }

                String ls_zhcpml = "";
                string ls_cplmbh = "";
                string lssrbm = "";
                string iRBHH = "";
                // The last row written to the current list, starting at 1 so that the first data
                // row 2 needs no blank fill.
                int iCKFZH = 1;

                // A blank quote id is stored as " ". InsertWBBJDML trims it back to "" and then
                // marks the list as XSHT.
                if (sBJDID.Equals(""))
                {
                    sBJDID = " ";
                }
                bool bIsWBBJD = false;
                string sWBBJDID = "";
                double iFZMLX = 0;
                // Only the time half of the stamp is used. It becomes XLWBBJDML_DRSJ, which the
                // follow-up handlers search for.
                string sDRDateTime = sTimeSpan.Split('|')[1];
                String sWBBJDIDS = "";
                // Batch counter: 1 for the first list, and after k rollovers it is k+1, the total
                // number of lists.
                int ixhtime = 1;

                // Base64 decode, zlib decompress, then Encoding.Default text, mirroring OpenBB's
                // encoding.
                byte[] lbuf = Convert.FromBase64String(sRep);
                byte[] outbuf = new byte[0];
                outbuf = ZlibCompress.DecompressBytes(lbuf);
                ls_zhcpml = Encoding.Default.GetString(outbuf, 0, outbuf.Length);
                // A blank grid writes nothing and opens no transaction.
                if (!String.IsNullOrEmpty(ls_zhcpml.Trim()))
                {
                    TDatabase Database = TContextDatabases.GetDatabase("DBERP");
                    SqlBuilder SQL = new SqlBuilder(Database);
                    try
                    {
                        Database.BeginTrans();

                        SQL.Clear();
                        // One parameterized insert is reused for every row. A parameter that is
                        // null ends up as ' ' through isnull, and the loops below reset unread
                        // columns to "" before each insert.
                        SQL.Add("insert into XLWBBJDNR(");
                        SQL.Add("  XLWBBJDNR_BJDID, XLWBBJDNR_WBBJDID, XLWBBJDNR_DRHH, ");
                        SQL.Add("  XLWBBJDNR_LMNR01, XLWBBJDNR_LMNR02, XLWBBJDNR_LMNR03, XLWBBJDNR_LMNR04, XLWBBJDNR_LMNR05, XLWBBJDNR_LMNR06,");
                        SQL.Add("  XLWBBJDNR_LMNR07, XLWBBJDNR_LMNR08, XLWBBJDNR_LMNR09,XLWBBJDNR_LMNR10,XLWBBJDNR_LMNR11,XLWBBJDNR_LMNR12, ");
                        SQL.Add("  XLWBBJDNR_LMNR13,XLWBBJDNR_LMNR14,XLWBBJDNR_LMNR15,XLWBBJDNR_LMNR16,XLWBBJDNR_LMNR17,XLWBBJDNR_LMNR18,");
                        SQL.Add("  XLWBBJDNR_LMNR19,XLWBBJDNR_LMNR20,XLWBBJDNR_LMNR21,XLWBBJDNR_LMNR22,XLWBBJDNR_LMNR23,XLWBBJDNR_LMNR24,XLWBBJDNR_LMNR25)");
                        SQL.Add("values (:XLWBBJDNR_BJDID, :XLWBBJDNR_WBBJDID, :XLWBBJDNR_DRHH, ");
                        SQL.Add("  isnull(:XLWBBJDNR_LMNR01,' '), isnull(:XLWBBJDNR_LMNR02,' '), isnull(:XLWBBJDNR_LMNR03,' '), isnull(:XLWBBJDNR_LMNR04,' '), isnull(:XLWBBJDNR_LMNR05,' '), isnull(:XLWBBJDNR_LMNR06,' '),");
                        SQL.Add("  isnull(:XLWBBJDNR_LMNR07,' '), isnull(:XLWBBJDNR_LMNR08,' '), isnull(:XLWBBJDNR_LMNR09,' '), isnull(:XLWBBJDNR_LMNR10,' '), isnull(:XLWBBJDNR_LMNR11,' '), isnull(:XLWBBJDNR_LMNR12,' '),");
                        SQL.Add("  isnull(:XLWBBJDNR_LMNR13,' '), isnull(:XLWBBJDNR_LMNR14,' '), isnull(:XLWBBJDNR_LMNR15,' '), isnull(:XLWBBJDNR_LMNR16,' '), isnull(:XLWBBJDNR_LMNR17,' '), isnull(:XLWBBJDNR_LMNR18,' '),");
                        SQL.Add("  isnull(:XLWBBJDNR_LMNR19,' '), isnull(:XLWBBJDNR_LMNR20,' '), isnull(:XLWBBJDNR_LMNR21,' '), isnull(:XLWBBJDNR_LMNR22,' '), isnull(:XLWBBJDNR_LMNR23,' '), isnull(:XLWBBJDNR_LMNR24,' '),");
                        SQL.Add("  isnull(:XLWBBJDNR_LMNR25,' '))");

                        XmlDocument xmldoc = new XmlDocument();
                        // With no resolver, LoadXml resolves no external DTDs or entities while
                        // parsing the grid.
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(ls_zhcpml);
                        XmlNode xmlParentNode = xmldoc.SelectSingleNode("Report");

                        XmlNodeList lCellList = xmlParentNode.SelectNodes("Cells");
                        // Each child of Cells (each style block) is walked on its own; the cells
                        // in it are expected in row order.
                        foreach (XmlNode xmlCells in lCellList)
                        {
                            for (int xmlCellsXH = 0; xmlCellsXH < xmlCells.ChildNodes.Count; xmlCellsXH++)
                            {
                                XmlNode lCell = xmlCells.ChildNodes[xmlCellsXH];
                                if (lCell.ChildNodes.Count > 0)
                                {
                                    int iCellsXH = 0;
                                    for (; iCellsXH < lCell.ChildNodes.Count; iCellsXH++)
                                    {
                                        ////begin
                                        lssrbm = lCell.ChildNodes[iCellsXH].Attributes["Row"].Value.Trim();
                                        iRBHH = lCell.ChildNodes[iCellsXH].Attributes["Column"].Value.Trim();
                                        // Skips header cells until the first cell in row 2 or
                                        // below, and holds its row, column and value. If there is
                                        // none, the loop ends with the index past the end and
                                        // nothing is inserted for this block.
                                        if (CMISproConvert.StrToFloat(lssrbm) >= 2)
                                        {
                                            ls_cplmbh = lCell.ChildNodes[iCellsXH].Attributes["Value"].Value.Trim();
                                            break;
                                        }
                                    }

                                    lIsRead.Clear();

                                    ////从单元格值为数字的下一格开始读信息 以产品目录编码开头 写入XLWBBJDML外部线缆报价单目录栏目表
                                    iCellsXH = iCellsXH + 1;
                                    for (; iCellsXH < lCell.ChildNodes.Count; iCellsXH++)
                                    {
                                        // The next cell is in another row, so the held cell is the
                                        // last of its row: store it, then write the whole row.
                                        if (!lssrbm.Equals(lCell.ChildNodes[iCellsXH].Attributes["Row"].Value.Trim()))
                                        {
                                            ////从表格中取出数据
                                            if (LMLMDic.ContainsKey(iRBHH))
                                            {
                                                #region 这部分代码用于数字类型的数据的特殊处理
                                                // Quantity and price are always normalised through
                                                // StrToFloat. The limit columns are normalised only
                                                // when their flag is "Y", and per-quote extra
                                                // columns always; all other columns keep the text.
                                                if (iRBHH.Equals(iSBXH.ToString()) || iRBHH.Equals(iJGXH.ToString().Trim()))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else if ((sXSYXJ == "Y") && iRBHH.Equals(iSLXJ_XH.ToString()))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else if ((sXSCPBJXJ == "Y") && (iRBHH.Equals(iJGXJ_XH.ToString()) || iRBHH.Equals(iLSBJ_XH.ToString())))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else if (iYZZ_XHDic.ContainsKey(CMISproConvert.StrToInt(iRBHH)))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = ls_cplmbh;
                                                #endregion
                                                ////计数表格值
                                                lIsRead.Add(iRBHH);
                                            }
                                            // The first row of the whole import creates the first
                                            // XLWBBJDML list.
                                            if (!bIsWBBJD)
                                            {
                                                ////生成主档记录
                                                sWBBJDID = XLWBBJDUtils.GetNewWBBJDID();
                                                sWBBJDIDS = sWBBJDIDS + "," + sWBBJDID;
                                                XLBJD_WBBJDDRList.InsertWBBJDML(
                                                    sBJDID,
                                                    sWBBJDID,
                                                    sHTBH,
                                                    sDRDateTime,
                                                    tSession);
                                            }
                                            ////将不存在的记录补空
                                            for (int iDRLMXH = 1; iDRLMXH <= LMLMDic.Count; iDRLMXH++)
                                            {
                                                // Columns not seen in this row are set to "", so
                                                // values from the previous row cannot carry over.
                                                if (!lIsRead.Contains(iDRLMXH.ToString().Trim()))
                                                    SQL.ParamByName(LMLMDic[iDRLMXH.ToString().Trim()]).Value = "";
                                            }
                                            // Rollover check. For example, with Rcount 100, the
                                            // first row above 101 starts list 2. If the last row
                                            // written was 99, rows 100 and 101 are first filled as
                                            // blanks in list 1; then iCKFZH becomes 101 and a new
                                            // list id is made.
                                            if (CMISproConvert.StrToInt(lssrbm) > 1 + Rcount * ixhtime)
                                            {
                                                if ((1 + Rcount * ixhtime) - iCKFZH > 1)
                                                    InsertBlankRow(sBJDID, sWBBJDID, iCKFZH, 2 + Rcount * ixhtime);
                                                iCKFZH = 1 + Rcount * ixhtime;
                                                ixhtime++;
                                                //新插入第一行记录
                                                sWBBJDID = XLWBBJDUtils.GetNewWBBJDID();
                                                sWBBJDIDS = sWBBJDIDS + "," + sWBBJDID;
                                                XLBJD_WBBJDDRList.InsertWBBJDML(
                                                    sBJDID,
                                                    sWBBJDID,
                                                    sHTBH,
                                                    sDRDateTime,
                                                    tSession);

                                            }
                                            // Fills skipped grid rows with key-only rows; for
                                            // example, last row 5 and current row 8 insert rows 6
                                            // and 7.
                                            if ((CMISproConvert.StrToInt(lssrbm) - iCKFZH) > 1)
                                                InsertBlankRow(sBJDID, sWBBJDID, iCKFZH, CMISproConvert.StrToInt(lssrbm));

                                            SQL.ParamByName("XLWBBJDNR_BJDID").Value = sBJDID;
                                            SQL.ParamByName("XLWBBJDNR_WBBJDID").Value = sWBBJDID;
                                            SQL.ParamByName("XLWBBJDNR_DRHH").Value = CMISproConvert.StrToFloat(lssrbm);
                                            Database.ExecSQL(SQL);
                                            // Remembers the row just written as the base for the
                                            // next gap and rollover checks.
                                            iCKFZH = CMISproConvert.StrToInt(lssrbm);

                                            lIsRead.Clear();
                                            bIsWBBJD = true;
                                        }
                                        else
                                        {
                                            ////从表格中取出数据
                                            if (LMLMDic.ContainsKey(iRBHH))
                                            {
                                                #region 这部分代码用于数字类型的数据的特殊处理
                                                if (iRBHH.Equals(iSBXH.ToString()) || iRBHH.Equals(iJGXH.ToString().Trim()))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else if ((sXSYXJ == "Y") && iRBHH.Equals(iSLXJ_XH.ToString()))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else if ((sXSCPBJXJ == "Y") && (iRBHH.Equals(iJGXJ_XH.ToString()) || iRBHH.Equals(iLSBJ_XH.ToString())))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else if (iYZZ_XHDic.ContainsKey(CMISproConvert.StrToInt(iRBHH)))
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                                else
                                                    SQL.ParamByName(LMLMDic[iRBHH]).Value = ls_cplmbh;
                                                #endregion
                                                ////计数表格值
                                                lIsRead.Add(iRBHH);
                                            }
                                        }
                                        // The current cell becomes the held cell for the next
                                        // step.
                                        lssrbm = lCell.ChildNodes[iCellsXH].Attributes["Row"].Value.Trim();
                                        iRBHH = lCell.ChildNodes[iCellsXH].Attributes["Column"].Value.Trim();
                                        ls_cplmbh = lCell.ChildNodes[iCellsXH].Attributes["Value"].Value.Trim();
                                        ////end
                                    }
                                    // After the last cell in a block, the held cell closes the
                                    // final row. It goes through the same store, rollover,
                                    // gap-fill and insert steps.
                                    if (CMISproConvert.StrToFloat(lssrbm) >= 2)
                                    {
                                        ////从表格中取出数据
                                        if (LMLMDic.ContainsKey(iRBHH))
                                        {
                                            #region 这部分代码用于数字类型的数据的特殊处理
                                            if (iRBHH.Equals(iSBXH.ToString()) || iRBHH.Equals(iJGXH.ToString().Trim()))
                                                SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                            else if ((sXSYXJ == "Y") && iRBHH.Equals(iSLXJ_XH.ToString()))
                                                SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                            else if ((sXSCPBJXJ == "Y") && (iRBHH.Equals(iJGXJ_XH.ToString()) || iRBHH.Equals(iLSBJ_XH.ToString())))
                                                SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                            else if (iYZZ_XHDic.ContainsKey(CMISproConvert.StrToInt(iRBHH)))
                                                SQL.ParamByName(LMLMDic[iRBHH]).Value = CMISproConvert.StrToFloat(ls_cplmbh).ToString().Trim();
                                            else
                                                SQL.ParamByName(LMLMDic[iRBHH]).Value = ls_cplmbh;
                                            #endregion
                                            ////计数表格值
                                            lIsRead.Add(iRBHH);
                                        }
                                        if (!bIsWBBJD)
                                        {
                                            ////生成主档记录
                                            sWBBJDID = XLWBBJDUtils.GetNewWBBJDID();
                                            sWBBJDIDS = sWBBJDIDS + "," + sWBBJDID;
                                            XLBJD_WBBJDDRList.InsertWBBJDML(
                                                    sBJDID,
                                                    sWBBJDID,
                                                    sHTBH,
                                                    sDRDateTime,
                                                    tSession);
                                        }
                                        for (int iDRLMXH = 1; iDRLMXH <= LMLMDic.Count; iDRLMXH++)
                                        {
                                            if (!lIsRead.Contains(iDRLMXH.ToString().Trim()))
                                                SQL.ParamByName(LMLMDic[iDRLMXH.ToString().Trim()]).Value = "";
                                        }
                                        if (CMISproConvert.StrToInt(lssrbm) > 1 + Rcount * ixhtime)
                                        {
                                            if ((1 + Rcount * ixhtime) - iCKFZH > 1)
                                                InsertBlankRow(sBJDID, sWBBJDID, iCKFZH, 2 + Rcount * ixhtime);
                                            iCKFZH = 1 + Rcount * ixhtime;
                                            ixhtime++;
                                            //新插入第一行记录
                                            sWBBJDID = XLWBBJDUtils.GetNewWBBJDID();
                                            sWBBJDIDS = sWBBJDIDS + "," + sWBBJDID;
                                            XLBJD_WBBJDDRList.InsertWBBJDML(
                                                    sBJDID,
                                                    sWBBJDID,
                                                    sHTBH,
                                                    sDRDateTime,
                                                    tSession);
                                        }
                                        if ((CMISproConvert.StrToInt(lssrbm) - iCKFZH) > 1)
                                            InsertBlankRow(sBJDID, sWBBJDID, iCKFZH, CMISproConvert.StrToInt(lssrbm));

                                        SQL.ParamByName("XLWBBJDNR_BJDID").Value = sBJDID;
                                        SQL.ParamByName("XLWBBJDNR_WBBJDID").Value = sWBBJDID;
                                        SQL.ParamByName("XLWBBJDNR_DRHH").Value = CMISproConvert.StrToFloat(lssrbm);
                                        Database.ExecSQL(SQL);
                                        iCKFZH = CMISproConvert.StrToInt(lssrbm);

                                        lIsRead.Clear();
                                        bIsWBBJD = true;

                                        ////记下最大行号
                                        if (CMISproConvert.StrToFloat(lssrbm) > iFZMLX)
                                        {
                                            // Only this trailing flush updates the maximum, which
                                            // is the row of each block's last cell. It becomes the
                                            // end row that ComplementXLWBBJDML gives the last
                                            // list.
                                            iFZMLX = CMISproConvert.StrToFloat(lssrbm);
                                        }
                                    }
                                }
                            }
                        }

                        // Nothing is completed when no data row was found. The ids were collected
                        // as ",id1,id2", so TrimStart gives them in creation order.
                        if (bIsWBBJD)
                        {
                            string[] sArr = (sWBBJDIDS.TrimStart(',')).Split(',');
                            // One new group number, the current maximum plus 1, is shared by every
                            // list of this import. Each list gets its index (1-based) and the
                            // total count ixhtime.
                            int iMLFZH = CMISproDataBase.GetMaxXH("DBERP", "XLWBBJDML", "XLWBBJDML_MLFZH", "") + 1;
                            for (int iFZXH = 0; iFZXH < sArr.Length; iFZXH++)
                                XLBJD_WBBJDDRList.ComplementXLWBBJDML(
                                    sArr[iFZXH],
                                    sBJDID,
                                    sDRDateTime,
                                    iFZMLX.ToString().Trim(),
                                    iFZXH + 1,
                                    ixhtime,
                                    iMLFZH,
                                    sXSYXJ,
                                    sXSYZ,
                                    sXSYSCP,
                                    sXSBH,
                                    sXSCPBJXJ,
                                    tSession);


                        }
                        Database.CommitTrans();
                    }
                    catch (Exception e)
                    {
                        // Any failure in parsing, in the inserts or in ComplementXLWBBJDML rolls
                        // back and shows the exception message; the gate stays at "Y".
                        bIsWBBJD = false;
                        Database.RollbackTrans();
                        ShowMessage(e.Message);
                    }
                }
            }
        }


#endregion
#region 过程：外部线缆报价单复制内容表补全

        /// <summary>
        /// 过程：外部线缆报价单复制内容表补全；主要补全明细
        /// </summary>
        public static void ComplementXLWBBJDML(
            string sWBBJDID,
            string sXLBJDID, 
            string sDateTime, 
            string sRow,
            int iDRtimes,
            int iZFS,
            int iMLFZH,
            string sXSYXJ,
            string sXSYZ,
            string sXSYSCP,
            string sXSBH,
            string sXSCPBJXJ,
            CMISproSession tSession
            )
        {
            // Forwards with sXFZDR "N", so content rows are counted from 2 (after the header row).
            ComplementXLWBBJDML(
                                     sWBBJDID,
                                     sXLBJDID,
                                     sDateTime,
                                     sRow,
                                      iDRtimes,
                                     iZFS,
                                     iMLFZH,
                                     sXSYXJ,
                                     sXSYZ,
                                     sXSYSCP,
                                     sXSBH,
                                     sXSCPBJXJ,
                                     "N",
                                     tSession
                                     );
        }

        /// <summary>
        /// Completes one list of an import. It sets its group, batch fields and content row range,
        /// writes one XLWBBJDLM row per import column code, and generates its XLWBBJDMX details
        /// through XLWBBJDUtils.InsXLWBBJDMX. It throws when that step reports an error.
        /// </summary>
        public static void ComplementXLWBBJDML(
            string sWBBJDID,
            string sXLBJDID, 
            string sDateTime, 
            string sRow,
            int iDRtimes,
            int iZFS,
            int iMLFZH,
            string sXSYXJ,
            string sXSYZ,
            string sXSYSCP,
            string sXSBH,
            string sXSCPBJXJ,
            string sXFZDR,
            CMISproSession tSession
            )
        {
            String sLMMC = "复制内容导入：" + tSession.UserName + "-" + System.DateTime.Now.ToString().Trim();
            Dictionary<string, string> DRLMMCDic = new Dictionary<string, string>();
            QuoteSettings PZModel_BJD = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            PricingCategoryInfo BJFLModel = XLBJDUtils.GetBJFLXXByBJDID(sXLBJDID);
            String sCPML = PZModel_BJD.SalesProductFlag;
            String sPWQD = PZModel_BJD.SalesPositionChannel;
            bool bXsGWBM = false;////外部线缆没有此栏目
            DRLMMCDic.Clear();
            QuoteSettings PZModel_CPBJD = XLBJDUtils.GetQuoteConfigByMdId(100860043);

            Dictionary<string, string> GDLMMCDic = GetGDLM();

            DRLMMCDic.Clear();
            // The configured comma list of codes. Appending "," lets each "X," removal below take
            // out a whole code and its separator.
            String sFZNRDRLM = PZModel_CPBJD.AuxContentInputList;
            if (!sFZNRDRLM.Equals(""))
            {
                sFZNRDRLM = sFZNRDRLM + ",";
                if (!sXSYXJ.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("B,", "");
                if (!sXSYSCP.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("D,", "");
                if (!sXSYZ.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("C,", "");
                if (!sXSBH.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("E,", "");
                if (!sXSCPBJXJ.Equals("Y"))
                {
                    sFZNRDRLM = sFZNRDRLM.Replace("G,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("H,", "");
                }
                if (!sCPML.Equals("Z"))
                {
                    sFZNRDRLM = sFZNRDRLM.Replace("I,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("J,", "");
                }
                if (!sPWQD.Equals("Y"))
                {
                    sFZNRDRLM = sFZNRDRLM.Replace("K,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("L,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("M,", "");
                }
                if (!bXsGWBM)
                    sFZNRDRLM = sFZNRDRLM.Replace("N,", "");
                if (BJFLModel.SimplifiedReportUserId.Equals(""))
                    sFZNRDRLM = sFZNRDRLM.Replace("O,", "");
                if (!BJFLModel.ShowHistoryQuote.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("P,", "");

                sFZNRDRLM = sFZNRDRLM.TrimEnd(',');
                String[] sFZNRDRLMArr = sFZNRDRLM.Split(',');
                foreach (string rnlx in sFZNRDRLMArr)
                {
                    // Each configured code must be a key of GetGDLM's dictionary or this indexer
                    // throws, and a code listed twice makes Add throw.
                    DRLMMCDic.Add(rnlx, GDLMMCDic[rnlx]);
                }
            }
            ////兼容老模板
            if (!DRLMMCDic.ContainsKey("1"))
                DRLMMCDic.Add("1", "报价产品");
            if (!DRLMMCDic.ContainsKey("8"))
                DRLMMCDic.Add("8", "型号/型号-电压");
            if (!DRLMMCDic.ContainsKey("9"))
                DRLMMCDic.Add("9", "规格");
            if (!DRLMMCDic.ContainsKey("3"))
                DRLMMCDic.Add("3", "标准");
            if (!DRLMMCDic.ContainsKey("2"))
                DRLMMCDic.Add("2", "电压等级");
            if (!DRLMMCDic.ContainsKey("A"))
                DRLMMCDic.Add("A", "颜色");
            if (!DRLMMCDic.ContainsKey("4"))
                DRLMMCDic.Add("4", "计量单位");
            if (!DRLMMCDic.ContainsKey("5"))
                DRLMMCDic.Add("5", "报价数量");
            if (!DRLMMCDic.ContainsKey("6"))
                DRLMMCDic.Add("6", "报价");
            if (sXSYXJ.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("B"))
                    DRLMMCDic.Add("B", "意向价");
            }
            if (sXSYSCP.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("D"))
                    DRLMMCDic.Add("D", "原始产品");
            }
            if (!DRLMMCDic.ContainsKey("7"))
                DRLMMCDic.Add("7", "备注");
            if (!DRLMMCDic.ContainsKey("F"))
                DRLMMCDic.Add("F", "外购");

            if (sXSYZ.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("C"))
                    DRLMMCDic.Add("C", "印字");
            }
            if (sXSBH.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("E"))
                    DRLMMCDic.Add("E", "包号");
            }
            if (sXSCPBJXJ.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("G"))
                    DRLMMCDic.Add("G", "产品报价限价");
                if (!DRLMMCDic.ContainsKey("H"))
                    DRLMMCDic.Add("H", "报价金额限价");
            }
            if (sCPML == "Z")
            {
                if (!DRLMMCDic.ContainsKey("I"))
                    DRLMMCDic.Add("I", "组合产品目录");
                if (!DRLMMCDic.ContainsKey("J"))
                    DRLMMCDic.Add("J", "产品目录");
            }
            if (sPWQD == "Y")
            {
                if (!DRLMMCDic.ContainsKey("K"))
                    DRLMMCDic.Add("K", "配网清单ID");
                if (!DRLMMCDic.ContainsKey("L"))
                    DRLMMCDic.Add("L", "物料名称");
                if (!DRLMMCDic.ContainsKey("M"))
                    DRLMMCDic.Add("M", "描述");
            }
            if (bXsGWBM)
            {
                if (!DRLMMCDic.ContainsKey("N"))
                    DRLMMCDic.Add("N", "国网物料编码");
            }
            if (!BJFLModel.SimplifiedReportUserId.Equals(""))
            {
                if (!DRLMMCDic.ContainsKey("O"))
                    DRLMMCDic.Add("O", "截面比公式");
            }
            // Renames column "O" only when it was added above.
            if (!string.IsNullOrEmpty(BJFLModel.SimplifiedReportCode.Trim()))
            {
                if (DRLMMCDic.ContainsKey("O"))
                    DRLMMCDic["O"] = BJFLModel.SimplifiedReportCode.Trim();
            }
            if (BJFLModel.ShowHistoryQuote.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("P"))
                    DRLMMCDic.Add("P", "临时表价");
            }

            // Per-quote extra codes are appended after all others, with their own names, and never
            // overwrite existing entries.
            Dictionary<string, string> WBBJDYZZGDLMMCDic = XLWBBJDUtils.GetWBBJDYZZGDLM(sXLBJDID);
            foreach (KeyValuePair<string, string> kvp in WBBJDYZZGDLMMCDic)
            {
                if (!DRLMMCDic.ContainsKey(kvp.Key))
                    DRLMMCDic.Add(kvp.Key, kvp.Value);
            }
            TDatabase Database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(Database);
            SQL.Clear();
            ////修改报价单内容记录    
            SQL.Clear();
            SQL.Add("update XLWBBJDML set ");
            
            SQL.Add(" XLWBBJDML_MLFZH=:pMLFZH ,");
            SQL.Add(" XLWBBJDML_FS=:pFS,   ");
            SQL.Add(" XLWBBJDML_FSXH=:pFSXH,   ");
            SQL.Add(" XLWBBJDML_NRHHS=:pNRHHS,   ");
            SQL.Add(" XLWBBJDML_NRHHZ=:pNRHHZ   ");
            SQL.Add("  where XLWBBJDML_BJDID=:pBJDID and XLWBBJDML_WBBJDID=:pWBBJDID ");
            SQL.ParamByName("pBJDID").Value = sXLBJDID;
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            
            // A single-batch import gets group, count and index of 0; only multi-batch imports
            // record them.
            if(iZFS == 1)
            {
                SQL.ParamByName("pMLFZH").Value = 0;
                SQL.ParamByName("pFS").Value = 0;
                SQL.ParamByName("pFSXH").Value = 0;
            }
            else
            {
                SQL.ParamByName("pMLFZH").Value = iMLFZH;
                SQL.ParamByName("pFS").Value = iZFS;
                SQL.ParamByName("pFSXH").Value = iDRtimes;
            }
            // Row ranges per list. With "N", Rcount 100, three lists and last row 250: list 1 is 2
            // to 101, list 2 is 102 to 201, list 3 is 202 to 250. With "Y" the ranges start at 1:
            // 1 to 100, 101 to 200, then 201 to the last row.
            if (sXFZDR.Equals("Y"))
            {
                if(iDRtimes >= iZFS)
                {
                    SQL.ParamByName("pNRHHS").Value = 1 + Rcount * (iDRtimes - 1);
                    SQL.ParamByName("pNRHHZ").Value = (CMISproConvert.StrToInt(sRow));
                }
                else
                {
                    SQL.ParamByName("pNRHHS").Value = 1 + Rcount * (iDRtimes - 1);
                    SQL.ParamByName("pNRHHZ").Value = Rcount * iDRtimes; 
                }
            }
            else
            {
                if(iDRtimes >= iZFS)
                {
                    SQL.ParamByName("pNRHHS").Value = 2 + Rcount * (iDRtimes - 1);
                    SQL.ParamByName("pNRHHZ").Value = (CMISproConvert.StrToInt(sRow));
                }
                else
                {
                    SQL.ParamByName("pNRHHS").Value = 2 + Rcount * (iDRtimes - 1);
                    SQL.ParamByName("pNRHHZ").Value = (1 + Rcount * iDRtimes);
                } 
            }
            Database.ExecSQL(SQL);

            ////目录主档插入默认数据
            SQL.Clear();
            // Column numbers are the 1-based position in DRLMMCDic, padded to two digits ("01",
            // "02"); the code is stored as ZDLMLX and the display name as LMMC.
            SQL.Add("insert into XLWBBJDLM ( ");
            SQL.Add("  XLWBBJDLM_BJDID,XLWBBJDLM_WBBJDID,XLWBBJDLM_LMBH,XLWBBJDLM_LMMC,XLWBBJDLM_ZDLMLX,XLWBBJDLM_WHR,XLWBBJDLM_WHRID,XLWBBJDLM_WHSJ) ");
            SQL.Add("values ( ");
            SQL.Add("  :pBJDID,:pWBBJDID,:pLMBH,:pLMMC,:pZDLMLX,:pWHR,:pWHRID,:pWHSJ) ");
            int iRowIndex = 1;
            foreach (KeyValuePair<string, string> kvp in DRLMMCDic)
            {
                SQL.ParamByName("pBJDID").Value = sXLBJDID;
                SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                SQL.ParamByName("pLMBH").Value = iRowIndex.ToString().Trim().PadLeft(2, '0');
                SQL.ParamByName("pLMMC").Value = kvp.Value;
                SQL.ParamByName("pZDLMLX").Value = kvp.Key;
                SQL.ParamByName("pWHRID").Value = tSession.UserId;
                SQL.ParamByName("pWHR").Value = tSession.UserName;
                // The XLWBBJDLM timestamp is the import time from the stamp, not the current time.
                SQL.ParamByName("pWHSJ").Value = CMISproConvert.StrToDateTime(sDateTime);
                Database.ExecSQL(SQL);

                iRowIndex++;
            }
            ////生成报价单导入内容明细
            string bErrorInfo = "";
            XLWBBJDUtils.InsXLWBBJDMX(
                         Database,
                        SQL,
                        sWBBJDID,
                        sXLBJDID,
                        tSession,
                        ref bErrorInfo
                        );
            if (!bErrorInfo.Equals(""))
            {
                // Throwing makes the caller's transaction handler, such as the one in ReadBBYS,
                // roll back.
                throw new Exception(bErrorInfo);
            }

        }
#endregion

        #region 过程 获取所有可选栏目

        /// <summary>
        /// Returns a new dictionary of every fixed column code and its display name, so callers may
        /// change it without affecting others.
        /// </summary>
        public static Dictionary<string, string> GetGDLM()
        {
            Dictionary<String, String> GDLMMCDic = new Dictionary<String, String>();

            GDLMMCDic.Clear();
            GDLMMCDic.Add("1", "报价产品");
            GDLMMCDic.Add("8", "型号/型号-电压");
            GDLMMCDic.Add("9", "规格");
            GDLMMCDic.Add("3", "标准");
            GDLMMCDic.Add("2", "电压等级");
            GDLMMCDic.Add("A", "颜色");
            GDLMMCDic.Add("4", "计量单位");
            GDLMMCDic.Add("5", "报价数量");
            GDLMMCDic.Add("6", "报价");
            GDLMMCDic.Add("B", "意向价");
            GDLMMCDic.Add("D", "原始产品");
            GDLMMCDic.Add("7", "备注");
            GDLMMCDic.Add("F", "外购");
            GDLMMCDic.Add("C", "印字");
            GDLMMCDic.Add("E", "包号");
            GDLMMCDic.Add("G", "产品报价限价");
            GDLMMCDic.Add("H", "报价金额限价");
            GDLMMCDic.Add("I", "组合产品目录");
            GDLMMCDic.Add("J", "产品目录");
            GDLMMCDic.Add("K", "配网清单ID");
            GDLMMCDic.Add("L", "物料名称");
            GDLMMCDic.Add("M", "描述");
            GDLMMCDic.Add("N", "国网物料编码");
            GDLMMCDic.Add("O", "截面比公式");
            GDLMMCDic.Add("P", "临时表价");
            return GDLMMCDic;
        }


        #endregion

        #region 根据产品报价单类型获的的栏目
        /// <summary>
        /// Returns the ordered column codes for an import, each mapped to "0". The configured list
        /// is filtered by the flags; then the required codes are added if missing, then the
        /// flag-dependent ones, then the per-quote extras. For example, the setting "1,8,9,5,6,B"
        /// with XSYXJ not "Y" gives 1,8,9,5,6,3,2,A,4,7,F.
        /// </summary>
        public static Dictionary<String, String> GetDRLM(
            String sXSYXJ,
            String sXSYSCP,
            String sXSYZ,
            String sXSBH,
            String sXSCPBJXJ,
            String sCPML,
            String sXSPWQD,
            bool bXsGWBM,
            string sBJDID
            )
        {
            QuoteSettings PZModel_CPBJD = XLBJDUtils.GetQuoteConfigByMdId(100860043);
            PricingCategoryInfo BJFLModel = XLBJDUtils.GetBJFLXXByBJDID(sBJDID);
            Dictionary<String, String> DRLMMCDic = new Dictionary<String, String>();
            DRLMMCDic.Clear();
            String sFZNRDRLM = PZModel_CPBJD.AuxContentInputList;

            if (!sFZNRDRLM.Equals(""))
            {
                sFZNRDRLM = sFZNRDRLM + ",";
                // A code is removed only when followed by a comma; the trailing comma added above
                // covers the last code.
                if (!sXSYXJ.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("B,", "");
                if (!sXSYSCP.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("D,", "");
                if (!sXSYZ.Equals("Y")) 
                    sFZNRDRLM = sFZNRDRLM.Replace("C,", "");
                if (!sXSBH.Equals("Y")) 
                    sFZNRDRLM = sFZNRDRLM.Replace("E,", "");
                if (!sXSCPBJXJ.Equals("Y"))
                {
                    sFZNRDRLM = sFZNRDRLM.Replace("G,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("H,", "");
                }
                if (!sCPML.Equals("Z"))
                {
                    sFZNRDRLM = sFZNRDRLM.Replace("I,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("J,", "");
                }
                if (!sXSPWQD.Equals("Y"))
                {
                    sFZNRDRLM = sFZNRDRLM.Replace("K,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("L,", "");
                    sFZNRDRLM = sFZNRDRLM.Replace("M,", "");
                }
                if (!bXsGWBM)
                    sFZNRDRLM = sFZNRDRLM.Replace("N,", "");
                // An empty pricing-category user id removes "O"; a non-empty one adds it back
                // below if it is missing.
                if (BJFLModel.SimplifiedReportUserId.Trim().Equals(""))
                    sFZNRDRLM = sFZNRDRLM.Replace("O,", "");
                if (!BJFLModel.ShowHistoryQuote.Equals("Y"))
                    sFZNRDRLM = sFZNRDRLM.Replace("P,", "");


                sFZNRDRLM = sFZNRDRLM.TrimEnd(',');
                String[] sFZNRDRLMArr = sFZNRDRLM.Split(',');
                foreach (string rnlx in sFZNRDRLMArr)
                {
                    // A code listed twice in the setting makes Add throw.
                    DRLMMCDic.Add(rnlx, "0");
                }
            }
            ////兼容老模板
            if (!DRLMMCDic.ContainsKey("1"))
                DRLMMCDic.Add("1", "0");
            if (!DRLMMCDic.ContainsKey("8"))
                DRLMMCDic.Add("8", "0");
            if (!DRLMMCDic.ContainsKey("9"))
                DRLMMCDic.Add("9", "0");
            if (!DRLMMCDic.ContainsKey("3"))
                DRLMMCDic.Add("3", "0");
            if (!DRLMMCDic.ContainsKey("2"))
                DRLMMCDic.Add("2", "0");
            if (!DRLMMCDic.ContainsKey("A"))
                DRLMMCDic.Add("A", "0");
            if (!DRLMMCDic.ContainsKey("4"))
                DRLMMCDic.Add("4", "0");
            if (!DRLMMCDic.ContainsKey("5"))
                DRLMMCDic.Add("5", "0");
            if (!DRLMMCDic.ContainsKey("6"))
                DRLMMCDic.Add("6", "0");
            if (sXSYXJ.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("B"))
                    DRLMMCDic.Add("B", "0");
            }
            if (sXSYSCP.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("D"))
                    DRLMMCDic.Add("D", "0");
            }
            if (!DRLMMCDic.ContainsKey("7"))
                DRLMMCDic.Add("7", "0");
            if (!DRLMMCDic.ContainsKey("F"))
                DRLMMCDic.Add("F", "0");

            if (sXSYZ.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("C"))
                    DRLMMCDic.Add("C", "0");
            }
            if (sXSBH.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("E"))
                    DRLMMCDic.Add("E", "0");
            }
            if (sXSCPBJXJ.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("G"))
                    DRLMMCDic.Add("G", "0");
                if (!DRLMMCDic.ContainsKey("H"))
                    DRLMMCDic.Add("H", "0");
            }
            if (sCPML == "Z")
            {
                if (!DRLMMCDic.ContainsKey("I"))
                    DRLMMCDic.Add("I", "0");
                if (!DRLMMCDic.ContainsKey("J"))
                    DRLMMCDic.Add("J", "0");
            }
            if (sXSPWQD == "Y")
            {
                if (!DRLMMCDic.ContainsKey("K"))
                    DRLMMCDic.Add("K", "0");
                if (!DRLMMCDic.ContainsKey("L"))
                    DRLMMCDic.Add("L", "0");
                if (!DRLMMCDic.ContainsKey("M"))
                    DRLMMCDic.Add("M", "0");
            }
            if (bXsGWBM)
            {
                if (!DRLMMCDic.ContainsKey("N"))
                    DRLMMCDic.Add("N", "0");
            }
            if (!BJFLModel.SimplifiedReportUserId.Trim().Equals(""))
            {
                if (!DRLMMCDic.ContainsKey("O"))
                    DRLMMCDic.Add("O", "0");
            }
            if (BJFLModel.ShowHistoryQuote.Equals("Y"))
            {
                if (!DRLMMCDic.ContainsKey("P"))
                    DRLMMCDic.Add("P", "0");
            }

            // The extras come last, so their positions follow all fixed codes.
            AppendWBBJDYZZToDRLM(DRLMMCDic, sBJDID);
            return DRLMMCDic;
        }

        /// <summary>
        /// Adds each per-quote extra code that is not yet present with the value "0", keeping the
        /// existing order.
        /// </summary>
        public static void AppendWBBJDYZZToDRLM(Dictionary<string, string> dicDRLM, string sBJDID)
        {
            Dictionary<String, String> WBBJDYZZGDLMMCDic = XLWBBJDUtils.GetWBBJDYZZGDLM(sBJDID);
            foreach (KeyValuePair<string, string> kvp in WBBJDYZZGDLMMCDic)
            {
                if (!dicDRLM.ContainsKey(kvp.Key))
                    dicDRLM.Add(kvp.Key, "0");
            }
        }

        /// <summary>
        /// Full name map for a quote id: all fixed names, "O" renamed when the pricing category
        /// sets a code, and per-quote extras added or overriding names.
        /// </summary>
        public static Dictionary<String, String> GetAllGDLM(string sBJDID)
        {
            Dictionary<String, String> GDLMMCDic = GetGDLM();
            PricingCategoryInfo BJFLModel = XLBJDUtils.GetBJFLXXByBJDID(sBJDID);
            if (!string.IsNullOrEmpty(BJFLModel.SimplifiedReportCode.Trim()))
            {
                GDLMMCDic["O"] = BJFLModel.SimplifiedReportCode.Trim();
            }
            Dictionary<String, String> WBBJDYZZGDLMMCDic = XLWBBJDUtils.GetWBBJDYZZGDLM(sBJDID);
            foreach (KeyValuePair<string, string> kvp in WBBJDYZZGDLMMCDic)
                GDLMMCDic[kvp.Key] = kvp.Value;
            return GDLMMCDic;
        }
        #endregion

        #region 根据表格序号插入外部线缆报价单明细空白行
        /// <summary>
        /// Inserts key-only XLWBBJDNR rows strictly between start and end; start 5, end 8 inserts 6
        /// and 7, and end ≤ start+1 inserts nothing.
        /// </summary>
        private void InsertBlankRow(
            string sBJDID,
            string sWBBJDID,
            int start,
            int end
            )
        {
            TDatabase Database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(Database);
            for (int i = start + 1; i < end; i++)
            {

                SQL.Clear();
                SQL.Add("insert into XLWBBJDNR(");
                SQL.Add("  XLWBBJDNR_BJDID, XLWBBJDNR_WBBJDID, XLWBBJDNR_DRHH )");
                SQL.Add("values (:XLWBBJDNR_BJDID, :XLWBBJDNR_WBBJDID, :XLWBBJDNR_DRHH)");
                SQL.ParamByName("XLWBBJDNR_BJDID").Value = sBJDID;
                SQL.ParamByName("XLWBBJDNR_WBBJDID").Value = sWBBJDID;
                SQL.ParamByName("XLWBBJDNR_DRHH").Value = i;
                Database.ExecSQL(SQL);
            }
        }
        #endregion

        #region 向外部线缆报价单写入主档记录
        /// <summary>
        /// Inserts one new list row with LMHHS and LMHHZ 1, YCL "N" and the import time.
        /// ComplementXLWBBJDML later sets the group and the row range.
        /// </summary>
        public static void InsertWBBJDML(
            string sXLBJDID,
            string sWBBJDID,
            string sHTBH,
            string sDateTime,
            CMISproSession tSession)
        {
            String sLMMC = "复制内容导入：" + tSession.UserName + "-" + System.DateTime.Now.ToString().Trim();

            TDatabase Database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(Database);
            //插入目录主档记录
            SQL.Clear();
            SQL.Add("insert into XLWBBJDML");
            SQL.Add("     ( XLWBBJDML_BJDID,XLWBBJDML_WBBJDID,XLWBBJDML_SJLY,XLWBBJDML_WBBJDMC, ");
            SQL.Add("       XLWBBJDML_LMHHS,XLWBBJDML_LMHHZ, ");
            // The contract column and its parameter are added only when a contract number is
            // given, so both lists stay the same length.
            if (!string.IsNullOrEmpty(sHTBH))
            { 
                SQL.Add(" XLWBBJDML_HTBH, "); 
            }
            SQL.Add("       XLWBBJDML_DRSJ,XLWBBJDML_YCL,XLWBBJDML_WHR,XLWBBJDML_WHRID,XLWBBJDML_WHSJ ) ");
            SQL.Add(" values ");
            SQL.Add("     ( :pBJDID,:pWBBJDID,:pSJLY,:pWBBJDMC, ");
            SQL.Add("       :pLMHHS,:pLMHHZ, ");
            if (!string.IsNullOrEmpty(sHTBH))
            {
                SQL.Add(" :pHTBH, "); 
                    SQL.ParamByName("pHTBH").Value = sHTBH;
            }
            SQL.Add("       :pDRSJ, :pYCL, :pWHR,:pWHRID,:pWHSJ ) ");

            SQL.ParamByName("pBJDID").Value = sXLBJDID;
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            // A quote id that is blank after trimming (ReadBBYS passes " ") marks the list XSHT;
            // otherwise BJCP. The grid query shows both sources.
            if(!sXLBJDID.Trim().Equals(""))
            {
                SQL.ParamByName("pSJLY").Value = "BJCP";
            }
            else
            {
                 SQL.ParamByName("pSJLY").Value = "XSHT";
            }
            SQL.ParamByName("pWBBJDMC").Value = sLMMC;
            SQL.ParamByName("pLMHHS").Value = 1;
            SQL.ParamByName("pLMHHZ").Value = 1;
            // DRSJ comes from the stamp text, so the follow-up handlers can find this row by the
            // same time and user id.
            SQL.ParamByName("pDRSJ").Value = CMISproConvert.StrToDateTime(sDateTime);
            SQL.ParamByName("pYCL").Value = "N";
            SQL.ParamByName("pWHR").Value = tSession.UserName;
            SQL.ParamByName("pWHRID").Value = tSession.UserId;
            SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
            Database.ExecSQL(SQL);

        }
        #endregion

        #endregion
    }
}
