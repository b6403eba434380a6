/*
 * Finds other XLXSBJD records that collide with one base record by customer, project, contacts,
 * shared phrases or shared detail lines, and lists them in a grid with the reasons they matched.
 * Page_Load seeds the filter defaults and thresholds, and it shows or hides the filter cells and
 * the confirm and cancel buttons. The standard query, the re-query button and paging each check
 * the thresholds and call InitColumn. GetSQL then builds one statement, and its parameter values
 * are gathered in entity.Param, most of them through AddQueryParam. GetSQL also sets sTSC and
 * dBJRQ, which moduleGV_RowDataBound reads, so it has to run before the grid binds. The confirm
 * and cancel buttons write or clear the confirmer on the base record, and a double-click opens the
 * matched record's detail dialog.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text;

using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_CONTROL.Primitive;
using BraraRia.N_CONTROL.Logic;
using BraraRia.N_CONTROL.Complex;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

using BraraRia.N_MISPROAS.Webframe;

using BraraRia.N_WORKFLOW;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 撞单分析查询（ZDFXList.aspx）
    /// </summary>
    public class ZDFXList : SingleGridBase
    {
        // 页面控件
        protected Table ButtonTable;
        /// <summary>
        /// btnQD and btnQX are shown only when a BJDID page parameter is present and no
        /// auto-confirm task is configured. Their Enabled states are always set opposite to each
        /// other, based on whether the base record already has a non-blank XLXSBJD_ZDQRRGH.
        /// </summary>
        protected gtToolButton btnQD;
        protected gtToolButton btnQX;
        protected gtToolButton btnCXCX;
        protected HtmlTableCell tdlblBZKH;
        protected gtLabel lblBZKH;
        protected HtmlTableCell tdtxtBZKH;
        protected gtTextBox txtBZKH;
        protected HtmlTableCell tdlblCZCFGS;
        protected gtLabel lblCZCFGS;
        protected HtmlTableCell tdtxtCZCFGS;
        /// <summary>
        /// The numeric boxes hold the collision thresholds. InitCXTJ fills them from the settings
        /// on first load, and GetSQL passes their values as SQL parameters. Before that, the query
        /// handlers check that ratios are at most 100 and that counts are above 0 for the active
        /// types.
        /// </summary>
        protected gtNumTextBox txtCZCFGS;
        protected HtmlTableCell tdlblCPCFBL;
        protected gtLabel lblCPCFBL;
        protected HtmlTableCell tdtxtCPCFBL;
        protected gtNumTextBox txtCPCFBL;
        protected HtmlTableCell tdlblCPCFGS;
        protected gtLabel lblCPCFGS;
        protected HtmlTableCell tdtxtCPCFGS;
        protected gtNumTextBox txtCPCFGS;
        protected HtmlTableCell tdlblGGSLCFGS;
        protected gtLabel lblGGSLCFGS;
        protected HtmlTableCell tdtxtGGSLCFGS;
        protected gtNumTextBox txtGGSLCFGS;
        protected HtmlTableCell tdlblBZXM;
        protected gtLabel lblBZXM;
        protected HtmlTableCell tdtxtBZXM;
        protected gtTextBox txtBZXM;
        protected HtmlTableCell tdlblCPSLCFGS;
        protected gtLabel lblCPSLCFGS;
        protected HtmlTableCell tdtxtCPSLCFGS;
        protected gtNumTextBox txtCPSLCFGS;
        protected HtmlTableCell tdlblCPSLCFBL;
        protected gtLabel lblCPSLCFBL;
        protected HtmlTableCell tdtxtCPSLCFBL;
        protected gtNumTextBox txtCPSLCFBL;
        protected HtmlTableCell tdlblXHGGCFBL;
        protected gtLabel lblXHGGCFBL;
        protected HtmlTableCell tdtxtXHGGCFBL;
        protected gtNumTextBox txtXHGGCFBL;
        protected HtmlTableCell tdlblGGSLCFBL;
        protected gtLabel lblGGSLCFBL;
        protected HtmlTableCell tdtxtGGSLCFBL;
        protected gtNumTextBox txtGGSLCFBL;
        protected gtGridView grdContentGrid;
        protected HiddenField txtInfo;
        /// <summary>
        /// Holds the comma-separated XLBZID list from ProductSplitSeriesFlag. GetSQL writes it on
        /// every build and reads it back to merge the listed ids. The double-click handler passes
        /// it to the detail dialog as CPCFXLBZ.
        /// </summary>
        protected HiddenField txtCPCFXLBZ;

        // 声明实体类变量
        private QuoteCollision entity                  = new QuoteCollision();
        /// <summary>
        /// Query entity whose fields (ZDLX, ZDYY, BJY, PXYXJ, ND and the text filters) drive
        /// GetSQL. Page_Load registers it as CurQueryEntity, and InitEntityByCondition is called
        /// before each build.
        /// </summary>
        private QuoteCollisionFilter qryEntity             = new QuoteCollisionFilter();
        /// <summary>
        /// Negated-phrase clause produced by GetTSC. GetSQL refreshes it, and the per-row phrase
        /// query in moduleGV_RowDataBound reuses it. While it is empty, neither query excludes any
        /// phrase.
        /// </summary>
        private string sTSC                  = "";
        /// <summary>
        /// Date of the base record. It is reset to a fixed early sentinel and then loaded by
        /// GetSQL, and each row's date is compared with it during binding. If no base record is
        /// found, the sentinel stays and row dates are compared against it.
        /// </summary>
        private DateTime dBJRQ               = CMISproConvert.StrToDateTime("1900-01-01");
        /// <summary>
        /// 当前窗体的Master
        /// </summary>
        public MasterSingleGrid Master
        {
            get
            {
                // Casts the inherited Master to MasterSingleGrid so the page can reach its button
                // switches. The cast throws an InvalidCastException if the page is hosted in
                // another master type.
                return (MasterSingleGrid)base.Master;
            }
        }

        /// <summary>
        /// Runs on every request and seeds defaults only on the first load. The base record comes
        /// from the BJDID page parameter when present, and that also fixes BZBJDH to it. The button
        /// state check and the permission check run on postbacks too. Hiding filter cells and the
        /// optional default query run only on the first load, after thresholds and name boxes are
        /// filled.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // 基础属性初始化
            this.UMID = 100860174;
            this.UMName = "撞单分析查询";
            this.CurMaster = this.Master;
            this.ModuleGV = grdContentGrid;
            this.CurEntity = entity;
            this.CurQueryEntity = qryEntity;

            sQueryURLTarget = "ZDFXQuery.aspx";

            // 页面宽度
            this.PageHeight = 700;
            this.PageWidth = 1050;

            // 菜单按钮增删
            this.Master.EnableNewBtn = false;
            this.Master.EnableEditBtn = false;
            this.Master.EnableCopyBtn = false;
            this.Master.EnableDeleteBtn = false;
            this.Master.EnableViewBtn = false;

            // 数据表格主键设置
            this.DataKeyNames = new string[] { "XLXSBJD_BJDID", "XLXSBJD_BJRQ", "ZBQK", "sBZBJDH" };
            
            // 查询条件初始化
            if (!IsPostBack)
            {
                // ND defaults to 2, which GetSQL turns into a window covering the last two years.
                // A fractional part becomes whole months.
                CurQueryEntity.FieldByName("ND").Value = "2";
                // With a BJDID parameter the base record is fixed: BZBJDH is set to it and SFYXXG
                // to N. Without one, SFYXXG is Y and the buttons stay hidden, because both button
                // handlers update the record named by that parameter.
                if (!PageParam.GetRTrimString("BJDID").Trim().Equals(""))
                {
                    // When the settings for ZDFX_MDID carry a non-empty AutoConfirmTaskId, the
                    // manual confirm and cancel buttons are hidden.
                    if (XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoConfirmTaskId.Equals(""))
                    {
                        btnQD.Visible = true;
                        btnQX.Visible = true;
                    }
                    else
                    {
                        btnQD.Visible = false;
                        btnQX.Visible = false;
                    }
                    
                    CurQueryEntity.FieldByName("BZBJDH").Value = PageParam.GetRTrimString("BJDID").Trim();
                    CurQueryEntity.FieldByName("SFYXXG").Value = "N";
                }
                else
                {
                    btnQD.Visible = false;
                    btnQX.Visible = false;
                    CurQueryEntity.FieldByName("SFYXXG").Value = "Y";
                }
                
                // InitCXTJ runs only on the first load, so postbacks keep the thresholds and names
                // the user typed.
                InitCXTJ();
            }

            // This runs on postbacks too, so the buttons follow the current XLXSBJD_ZDQRRGH. NULL
            // and blank are treated alike through isnull(...,' '). The query also requires a
            // non-blank XLXSBJD_BJDID.
            if (PageParam.ContainsKey("BJDID"))
            {
                if (ExistsBJDRecord("select 1  from XLXSBJD WHERE XLXSBJD_BJDID=:pBJDID and isnull(XLXSBJD_ZDQRRGH,' ')<>' ' and isnull(XLXSBJD_BJDID,' ')<>' '", PageParam.GetRTrimString("BJDID").Trim()))
                {
                    btnQD.Enabled = false;
                    btnQX.Enabled = true;
                }
                else
                {
                    btnQD.Enabled = true;
                    btnQX.Enabled = false;
                }
            }

            //公共初始化
            InitPage();

            //权限控制
            if (!CheckModule("100860046")) //线索报价单_修改客户自最终价格权限
            {
                // Without access to module 100860046 (active and Open, see CheckModule), the grid
                // column bound to YFK is hidden.
                int iIndex = grdContentGrid.Columns.IndexOf(grdContentGrid.FindColumnByFieldName("YFK"));
                grdContentGrid.Columns[iIndex].Visible = false;
            }
            
            if (!IsPostBack)
            {
                // The filter cells for a collision type are hidden when its settings flag is N.
                // The spec+quantity cells follow ZDFXPZHelper.IsGGSLCFEnabled instead of a
                // settings field. The product and product+quantity groups each hide both their
                // count and ratio cells.
                QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
                if (entityPZ.ProductField.Trim().Equals("N"))
                {
                    tdlblCPCFGS.Style.Add("display", "none");
                    tdtxtCPCFBL.Style.Add("display", "none");
                    tdlblCPCFBL.Style.Add("display", "none");
                    tdtxtCPCFGS.Style.Add("display", "none");
                }
                if (entityPZ.ProductQuantityField.Trim().Equals("N"))
                {
                    tdlblCPSLCFGS.Style.Add("display", "none");
                    tdtxtCPSLCFGS.Style.Add("display", "none");
                    tdlblCPSLCFBL.Style.Add("display", "none");
                    tdtxtCPSLCFBL.Style.Add("display", "none");
                }
                if (!ZDFXPZHelper.IsGGSLCFEnabled())
                {
                    tdlblGGSLCFGS.Style.Add("display", "none");
                    tdtxtGGSLCFGS.Style.Add("display", "none");
                    tdlblGGSLCFBL.Style.Add("display", "none");
                    tdtxtGGSLCFBL.Style.Add("display", "none");
                }
                if (entityPZ.ProjectNameSuffixField.Trim().Equals("N"))
                {
                    tdlblCZCFGS.Style.Add("display", "none");
                    tdtxtCZCFGS.Style.Add("display", "none");
                }
                if (entityPZ.ModelSpecField.Trim().Equals("N"))
                {
                    tdlblXHGGCFBL.Style.Add("display", "none");
                    tdtxtXHGGCFBL.Style.Add("display", "none");
                }
                // This applies only when a base record is passed. The BZKH cells are hidden when
                // all five customer-related settings are N, and the BZXM cells when all seven
                // project-related settings are N. GetSQL reads those two boxes as the base
                // customer and project names.
                if (PageParam.ContainsKey("BJDID"))
                {
                    if (entityPZ.CustomerLevelLimit.Equals("N")
                        && entityPZ.CustomerNameField.Equals("N")
                        && entityPZ.RecordProjectCustomerField.Equals("N")
                        && entityPZ.ProjectCustomerNameRule.Equals("N")
                        && entityPZ.CustomerNameProjectNameField.Equals("N"))
                    {
                        tdlblBZKH.Style.Add("display", "none");
                        tdtxtBZKH.Style.Add("display", "none");
                    }
                    if (entityPZ.ProjectNameField.Equals("N")
                        && entityPZ.ProjectNameSuffixField.Equals("N")
                        && entityPZ.RecordProjectCustomerField.Equals("N")
                        && entityPZ.RecordProjectNameField.Equals("N")
                        && entityPZ.RecordProjectNameSameField.Equals("N")
                        && entityPZ.ProjectCustomerNameRule.Equals("N")
                        && entityPZ.CustomerNameProjectNameField.Equals("N"))
                    {
                        tdlblBZXM.Style.Add("display", "none");
                        tdtxtBZXM.Style.Add("display", "none");
                    }
                }
                // IsDefaultExecute runs the standard query straight away with null arguments. By
                // then the thresholds, the name boxes and the cell visibility are already set.
                if (IsDefaultExecute)
                {
                    Master_OnStandardQuery(null,null);
                }
            }
        }
        
        /// <summary>
        /// 标准查询事件
        /// 自定义过程：
        /// 1、查询有效性验证
        /// 2、根据当前查询条件组装查询sql，并赋给实体类成员SelSql
        /// 3、调用页面标准查询事件
        /// 4、初始化数据表格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            // A product, model-spec or spec+quantity ratio above 100 is rejected with a message,
            // and nothing is queried. These checks run before InitEntityByCondition and before any
            // column or SQL work.
            QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            if (txtCPCFBL.Value > 100)
            {
                ShowMessage("产品重复比例不允许大于100");
                return;
            }
            if (txtXHGGCFBL.Value > 100)
            {
                ShowMessage("型号规格重复比例不允许大于100");
                return;
            }
            if (txtGGSLCFBL.Value > 100)
            {
                ShowMessage("规格+数量重复比例不允许大于100");
                return;
            }

            // 根据查询条件初始化实体类相关属性
            InitEntityByCondition();

            #region 组装查询SQL

            // 根据重复类型与重复原因初始化列表
            InitColumn();
            // Each count check applies when ZDLX is empty and the type is enabled in the settings,
            // or when ZDLX contains the type code. && binds tighter than ||, so ZDLX '4' checks
            // the phrase count even when ProjectNameSuffixField is N. These are substring tests,
            // so ZDLX '14' also triggers the check for 4.
            string sZDLX = CurQueryEntity.FieldByName("ZDLX").Value.Trim();
            if (sZDLX.Equals("") && entityPZ.ProjectNameSuffixField == "Y" || sZDLX.Contains("4"))
            {
                if (txtCZCFGS.Value <= 0)
                {
                    ShowMessage("词组重复个数必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && entityPZ.ProductField == "Y" || sZDLX.Contains("5"))
            {
                if (txtCPCFGS.Value <= 0)
                {
                    ShowMessage("产品重复个数必须大于0");
                    return;
                }
                if (txtCPCFBL.Value <= 0)
                {
                    ShowMessage("产品重复比例必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && entityPZ.ProductQuantityField == "Y" || sZDLX.Contains("6"))
            {
                if (txtCPSLCFGS.Value <= 0)
                {
                    ShowMessage("产品+数量重复个数必须大于0");
                    return;
                }
            }
            // Code 16 is spec+quantity. It is gated by ZDFXPZHelper.IsGGSLCFEnabled rather than a
            // settings field, and only its count is checked here, not its ratio.
            if (sZDLX.Equals("") && ZDFXPZHelper.IsGGSLCFEnabled() || sZDLX.Contains("16"))
            {
                if (txtGGSLCFGS.Value <= 0)
                {
                    ShowMessage("规格+数量重复个数必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && entityPZ.ModelSpecField == "Y" || sZDLX.Contains("7"))
            {
                if (txtXHGGCFBL.Value <= 0)
                {
                    ShowMessage("型号规格重复比例必须大于0");
                    return;
                }
            }
            // GetSQL must come after InitEntityByCondition and InitColumn. It also refreshes sTSC
            // and dBJRQ, which the row binding reads.
            entity.EntityTable.QuerySelSql = GetSQL();

            #endregion
            
            // The base query runs with QuerySelSql already set. GridDataBind then binds the result
            // to grdContentGrid, and per-row formatting is done in moduleGV_RowDataBound.
            base.Master_OnStandardQuery(sender, e);

            entity.GridDataBind(grdContentGrid, tSession);
        }
        /// <summary>
        /// Formats each data row: it fills the shared-phrase text, colours marked rows, and reads
        /// row values from DataKeys by row index. It therefore depends on DataKeyNames containing
        /// XLXSBJD_BJDID, XLXSBJD_BJRQ and ZBQK.
        /// </summary>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The phrase text is filled only when ZDYY contains 4. This is a substring test,
                // so 14 qualifies as well, the same test InitColumn uses to show the CZXTNR
                // column.
                string sZDYY = CurQueryEntity.FieldByName("ZDYY").Value.Trim() + ",";
                if (sZDYY.Contains("4"))
                {
                    DateTime dTJRQ = CMISproConvert.StrToDateTime(grdContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_BJRQ"].ToString().Trim());
                    // True when the row's date is within two years of dBJRQ on either side. For
                    // example, a row 23 months older than the base record is filled, while one 25
                    // months older keeps the ' ' placeholder selected by GetSQL.
                    if ((dTJRQ < dBJRQ && dTJRQ.AddYears(2) >= dBJRQ) || (dTJRQ >= dBJRQ && dBJRQ.AddYears(2) >= dTJRQ))
                    {
                        String sCZXTNR = "";
                        TDatabase dbFlow = TContextDatabases.GetDatabase("DBERP");
                        SqlBuilder sqlFlow = new SqlBuilder(dbFlow);
                        sqlFlow.Clear();
                        // Lists the phrases in XLXSBJZDCZ that the row's record shares with the
                        // base record, leaving out those matched by sTSC. As in GetSQL, the base
                        // id comes from the BJDID parameter when present, otherwise from BZBJDH.
                        sqlFlow.Add("select XLXSBJZDCZ_XMCZ from XLXSBJZDCZ GJCA where GJCA.XLXSBJZDCZ_BJDID=:pZJBJDID and GJCA.XLXSBJZDCZ_XMCZ in ");
                        sqlFlow.Add("       (select GJCB.XLXSBJZDCZ_XMCZ from XLXSBJZDCZ GJCB where GJCB.XLXSBJZDCZ_BJDID=:pDFBJDID   ");
                        if (!sTSC.Equals("")) sqlFlow.Add("   and not "+ sTSC);
                        sqlFlow.Add("       )");
 
                        sqlFlow.ParamByName("pZJBJDID").Value = grdContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_BJDID"].ToString().Trim();
                        if (PageParam.ContainsKey("BJDID"))
                            sqlFlow.ParamByName("pDFBJDID").Value = PageParam.GetRTrimString("BJDID");
                        else
                            sqlFlow.ParamByName("pDFBJDID").Value = CurQueryEntity.FieldByName("BZBJDH").Value.Trim();
                        DataSet dsFlow = dbFlow.OpenDataSet(sqlFlow);
                        if (dsFlow.Tables[0].Rows.Count > 0)
                        {
                            // Phrases are joined with commas and the trailing comma is trimmed, so
                            // rows P1 and P2 give 'P1,P2'. With no rows the text stays empty, and
                            // the cell is cleared.
                            for (int iFlow = 0; iFlow < dsFlow.Tables[0].Rows.Count; iFlow++)
                                sCZXTNR = sCZXTNR+ dsFlow.Tables[0].Rows[iFlow]["XLXSBJZDCZ_XMCZ"].ToString().Trim()+",";
                        }
                        if (!sCZXTNR.Equals("")) sCZXTNR = sCZXTNR.TrimEnd(',');
                        // The CZXTNR cell is located by scanning for the BoundField with that
                        // DataField instead of relying on a fixed position. Cell i lines up with
                        // column i.
                        for (int i = 0; i < grdContentGrid.Columns.Count; i++)
                        {
                            if (grdContentGrid.Columns[i] is BoundField && ((BoundField)grdContentGrid.Columns[i]).DataField == "CZXTNR")
                            {
                                e.Row.Cells[i].Text = sCZXTNR;
                                break;
                            }
                        }
                    }
                }

                
                // Rows with ZBQK = Y get a light blue background. The KQZYZDBS check below runs
                // afterwards, so its colour wins when both apply.
                if (grdContentGrid.DataKeys[e.Row.RowIndex]["ZBQK"].ToString().Trim().Equals("Y"))
                {

                    e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#87CEFA");
                }

                //客情主要重大标识为Y的
                if (ExistsBJDRecord("select 1  from XLXSBJD WHERE XLXSBJD_BJDID=:pBJDID and isnull(XLXSBJD_KQZYZDBS,'N')='Y'", grdContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_BJDID"].ToString().Trim()))
                {
                    // The colour comes from option 100860068/BJU058 and goes through
                    // ColorTranslator.FromHtml, so the option must hold an HTML colour such as a
                    // #RRGGBB value or a named colour.
                    e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml(GetOption(100860068, "BJU058")); 
                }
            }
            // The base row handler still runs for every row type, after the custom formatting.
            base.moduleGV_RowDataBound(sender, e);
        }
        /// <summary>
        /// Rebuilds the query for a page change. It repeats the count checks of
        /// Master_OnStandardQuery but not the limit of 100 on ratios, which btnCXCX checks before
        /// calling here. When a check fails, the method returns before the base paging runs.
        /// </summary>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // 根据查询条件初始化实体类相关属性
            InitEntityByCondition();

            QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            string sZDLX = CurQueryEntity.FieldByName("ZDLX").Value.Trim();
            if (sZDLX.Equals("") && entityPZ.ProjectNameSuffixField == "Y" || sZDLX.Contains("4"))
            {
                if (txtCZCFGS.Value <= 0)
                {
                    ShowMessage("词组重复个数必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && entityPZ.ProductField == "Y" || sZDLX.Contains("5"))
            {
                if (txtCPCFGS.Value <= 0)
                {
                    ShowMessage("产品重复个数必须大于0");
                    return;
                }
                if (txtCPCFBL.Value <= 0)
                {
                    ShowMessage("产品重复比例必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && entityPZ.ProductQuantityField == "Y" || sZDLX.Contains("6"))
            {
                if (txtCPSLCFGS.Value <= 0)
                {
                    ShowMessage("产品+数量重复个数必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && ZDFXPZHelper.IsGGSLCFEnabled() || sZDLX.Contains("16"))
            {
                if (txtGGSLCFGS.Value <= 0)
                {
                    ShowMessage("规格+数量重复个数必须大于0");
                    return;
                }
            }
            if (sZDLX.Equals("") && entityPZ.ModelSpecField == "Y" || sZDLX.Contains("7"))
            {
                if (txtXHGGCFBL.Value <= 0)
                {
                    ShowMessage("型号规格重复比例必须大于0");
                    return;
                }
            }

            // 根据重复类型与重复原因初始化列表
            InitColumn();

            #region 组装查询SQL

            entity.EntityTable.QuerySelSql = GetSQL();

            #endregion

            // Clears the selection so that SelectedIndex, which grdContentGrid_RowDoubleClick
            // reads, does not point into a page that is no longer shown.
            grdContentGrid.SelectedIndex = -1;

            base.moduleGV_PageIndexChanging(sender, e);
        }

        /// <summary>
        /// Shows or hides the optional result columns to match the SELECT list GetSQL builds for
        /// the same ZDYY. Hidden columns still receive placeholder values from the SQL. The tests
        /// are substring matches, the same as in GetSQL, so 14 also shows the phrase columns and 16
        /// also shows the product+quantity columns.
        /// </summary>
        private void InitColumn()
        {
            QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);

            if (entityPZ.ExceptionCostRelation.Equals("Y"))
            {
                grdContentGrid.FindColumnByFieldName("XLXSBJD_ZJE").Visible = false;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("XLXSBJD_ZJE").Visible = true;
            }

            #region 列表显示处理

            String sZDYY = CurQueryEntity.FieldByName("ZDYY").Value.Trim();
            if (sZDYY.Contains("4"))
            {
                grdContentGrid.FindColumnByFieldName("CZXTGS").Visible = true;
                grdContentGrid.FindColumnByFieldName("CZXTNR").Visible = true;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("CZXTGS").Visible = false;
                grdContentGrid.FindColumnByFieldName("CZXTNR").Visible = false;
            }
            if (sZDYY.Contains("5") || sZDYY.Contains("14"))
            {
                grdContentGrid.FindColumnByFieldName("CPCFBL").Visible = true;
                grdContentGrid.FindColumnByFieldName("sameBJCPS").Visible = true;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("CPCFBL").Visible = false;
                grdContentGrid.FindColumnByFieldName("sameBJCPS").Visible = false;
            }
            if (sZDYY.Contains("6"))
            {
                grdContentGrid.FindColumnByFieldName("sameBJCPSLS").Visible = true;
                grdContentGrid.FindColumnByFieldName("sameBJCPSLBL").Visible = true;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("sameBJCPSLS").Visible = false;
                grdContentGrid.FindColumnByFieldName("sameBJCPSLBL").Visible = false;
            }
            if (sZDYY.Contains("16"))
            {
                grdContentGrid.FindColumnByFieldName("sameBJGGSLS").Visible = true;
                grdContentGrid.FindColumnByFieldName("sameBJGGSLSBL").Visible = true;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("sameBJGGSLS").Visible = false;
                grdContentGrid.FindColumnByFieldName("sameBJGGSLSBL").Visible = false;
            }
            if (sZDYY.Contains("7"))
            {
                grdContentGrid.FindColumnByFieldName("GGXHCFBL").Visible = true;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("GGXHCFBL").Visible = false;
            }
            // Codes 8, 9 and 10 share the YXXM columns joined in GetSQL. Any one of them shows all
            // four columns.
            if (sZDYY.Contains("8") || sZDYY.Contains("9") || sZDYY.Contains("10"))
            {
                grdContentGrid.FindColumnByFieldName("BAXMKH").Visible = true;
                grdContentGrid.FindColumnByFieldName("YXXM_TXY").Visible = true;
                grdContentGrid.FindColumnByFieldName("YXXM_BARQS").Visible = true;
                grdContentGrid.FindColumnByFieldName("YXXM_BARQZ").Visible = true;
            }
            else
            {
                grdContentGrid.FindColumnByFieldName("BAXMKH").Visible = false;
                grdContentGrid.FindColumnByFieldName("YXXM_TXY").Visible = false;
                grdContentGrid.FindColumnByFieldName("YXXM_BARQS").Visible = false;
                grdContentGrid.FindColumnByFieldName("YXXM_BARQZ").Visible = false;
            }
            #endregion
        }

        /// <summary>
        /// When ProjectNameSpecialOp is set, CMISproDataBase.GetWhereEqual turns it into a
        /// condition on XLXSBJZDCZ_XMCZ, and callers prefix that condition with 'not'. Otherwise an
        /// empty string is returned and callers add nothing.
        /// </summary>
        private String GetTSC()
        {
            QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            if (!String.IsNullOrEmpty(entityPZ.ProjectNameSpecialOp))
                return CMISproDataBase.GetWhereEqual("XLXSBJZDCZ_XMCZ", entityPZ.ProjectNameSpecialOp);
            else
                return "";
        }
        /// <summary>
        /// Seeds the threshold boxes from the settings for ZDFX_MDID, passing 0 as the StrToFloat
        /// fallback, and takes the two spec+quantity values from ZDFXPZHelper. With a BJDID
        /// parameter it also loads the base record's XLXSBJD_KH and XLXSBJD_XMMC into txtBZKH and
        /// txtBZXM. GetSQL later reads those boxes as the base names, so user edits change what is
        /// matched. If no row matches, the boxes keep their current text.
        /// </summary>
        private void InitCXTJ()
        {
            QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);

            txtCPCFBL.Value = CMISproConvert.StrToFloat(entityPZ.ProductFieldRatio, 0);
            txtCPCFGS.Value = CMISproConvert.StrToFloat(entityPZ.ProductFieldFormat,0);
            txtCPSLCFGS.Value = CMISproConvert.StrToFloat(entityPZ.ProductQuantityFormat,0);
            txtCPSLCFBL.Value = CMISproConvert.StrToFloat(entityPZ.ProductQuantityRatio, 0);
            txtGGSLCFGS.Value = ZDFXPZHelper.GetGGSLCFGS();
            txtGGSLCFBL.Value = ZDFXPZHelper.GetGGSLCFBL();
            txtXHGGCFBL.Value = CMISproConvert.StrToFloat(entityPZ.ModelSpecRatio, 0);
            txtCZCFGS.Value = CMISproConvert.StrToFloat(entityPZ.ProjectNameSuffixFormat, 0);

            if (PageParam.ContainsKey("BJDID"))
            {
                TDatabase dbBase = TContextDatabases.GetDatabase(@"DBERP");
                SqlBuilder sqlBase = new SqlBuilder(dbBase);

                sqlBase.Add(" select XLXSBJD_KH,XLXSBJD_XMMC from XLXSBJD where XLXSBJD_BJDID = :pBJDID ");
                sqlBase.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
                DataSet ds = dbBase.OpenDataSet(sqlBase);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    txtBZKH.Text = ds.Tables[0].Rows[0]["XLXSBJD_KH"].ToString().Trim();
                    txtBZXM.Text = ds.Tables[0].Rows[0]["XLXSBJD_XMMC"].ToString().Trim();
                }
            }
        }

        /// <summary>
        /// 判断指定报价单是否存在满足条件的记录
        /// </summary>
        /// <param name="sSql"></param>
        /// <param name="sBJDID"></param>
        /// <returns></returns>
        private Boolean ExistsBJDRecord(String sSql, String sBJDID)
        {
            // The SQL passed in must use the :pBJDID placeholder, because it is the only parameter
            // set. Any returned row counts as a match.
            TDatabase dbCheck = TContextDatabases.GetDatabase(@"DBERP");
            SqlBuilder sqlCheck = new SqlBuilder(dbCheck);
            sqlCheck.Add(sSql);
            sqlCheck.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsCheck = dbCheck.OpenDataSet(sqlCheck);
            return dsCheck.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 登记查询参数，返回参数占位符
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="oValue"></param>
        /// <returns></returns>
        private String AddQueryParam(String sName, Object oValue)
        {
            // Only the first value registered under a name is kept, but the placeholder is
            // returned every time, so two calls with pBZKH share one parameter. A name must
            // therefore carry the same value throughout one build. That holds here because the
            // base values are fixed before the first call, and btnCXCX clears entity.Param before
            // rebuilding.
            if (!entity.Param.Contains(sName))
                entity.Param.Add(sName, oValue);
            return ":" + sName;
        }

        /// <summary>
        /// 获得需要进行撞单分析的报价单条件
        /// </summary>
        /// <param name="sKH"></param>
        /// <param name="sTXY"></param>
        /// <param name="dND"></param>
        /// <returns></returns>
        private String GetQTBJDID(String sKH, String sTXY,Double dND)
        {
            // Builds a parenthesised subquery of candidate record ids, which GetSQL uses as 'in
            // (...)' to limit the detail-line counting to candidates. Its filters repeat GetSQL's
            // outer WHERE and use the same placeholders (:pBJDID, :pTXY, :pXTBJD, :pZCBJDID, :pKH,
            // :pKHLXR, :pKHDH, :pXM, :pBJFL). GetSQL registers those values, so a filter changed
            // in one place should be changed in both.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("   ( select  XLXSBJD_BJDID from XLXSBJD ");
            sb.AppendLine("   where XLXSBJD_BJDID<>:pBJDID ");
            sb.AppendLine("       and isnull(XLXSBJD_YWLX,' ') = ' ' ");
            if (!CurQueryEntity.FieldByName("BJY").Value.Trim().Equals(""))
            {
                // BJY code 1 drops records that share both the customer and the TXY of the base
                // record, and code 2 drops records with the same TXY. Each filter is skipped when
                // a base value it needs is empty.
                if (CurQueryEntity.FieldByName("BJY").Value.Trim().Contains("1") && !sKH.Equals("") && !sTXY.Equals(""))
                {
                    sb.AppendLine(" and ( XLXSBJD_KH <> " + AddQueryParam("pBZKH", sKH) + " or XLXSBJD_TXY <> " + AddQueryParam("pBZTXY", sTXY) + " ) ");
                }
                if (CurQueryEntity.FieldByName("BJY").Value.Trim().Contains("2") && !sTXY.Equals(""))
                {
                    sb.AppendLine(" and ( XLXSBJD_TXY <> " + AddQueryParam("pBZTXY", sTXY) + " ) ");
                }
            }

            sb.AppendLine(CMISproDataBase.GetTimeConditionSQL("XLXSBJD_BJRQ", CurQueryEntity.FieldByName("BJRQS").Value.ToString().Trim(), CurQueryEntity.FieldByName("BJRQZ").Value.ToString().Trim()));
            if (!CurQueryEntity.FieldByName("STATE").Value.Trim().Equals(""))
            {
                sb.AppendLine("  and " + CMISproDataBase.GetWhereEqual("XLXSBJD_WPID", CurQueryEntity.FieldByName("STATE").Value.Trim()));
            }
            // ND is in years, with the fraction turned into whole months. ND = 1.5 gives 1 year
            // and 6 months; ND = 0.3 gives (int)3.6 = 3 months. ND = 0 adds no date limit.
            if (dND != 0)
            {
                int iYue = (int)((dND - (int)dND) * 12);
                sb.AppendLine(" and XLXSBJD_BJRQ >= DATEADD(month,-" + iYue + ",DATEADD(year, -" + (int)dND + ", getdate())) ");
            }
            if (!CurQueryEntity.FieldByName("TXY").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_TXY=:pTXY ");
            }
            if (CurQueryEntity.FieldByName("YFK").Value.Trim().Equals("True"))
            {
                sb.AppendLine(" and isnull(BJD_BJDID, ' ')<>' ' ");
            }
            // PCXTBJD true excludes ids containing the base id's part before its first '-'. For
            // example, a base id A-2 gives the pattern %A%.
            if (CurQueryEntity.FieldByName("PCXTBJD").Value.Trim().ToUpper().Equals("TRUE"))
            {
                sb.AppendLine(" and XLXSBJD_BJDID NOT LIKE :pXTBJD ");
            }
            
            if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_BJDID=:pZCBJDID ");
            }
            if (!CurQueryEntity.FieldByName("KH").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_KH like :pKH ");
            }
            if (!CurQueryEntity.FieldByName("KHLXR").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_KHLXR like :pKHLXR ");
            }
            if (!CurQueryEntity.FieldByName("KHDH").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_LXDH like :pKHDH ");
            }
            if (!CurQueryEntity.FieldByName("XM").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_XMMC like :pXM ");
            }
            //不含非线索
            String sBJFL = GetOption(100860068, "BJU012").Trim();
            // A chosen BJFL restricts the results to that classification. Otherwise option
            // 100860068/BJU012, when non-empty, restricts them through GetWhereEqual.
            if (!CurQueryEntity.FieldByName("BJFL").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_BJFLID = :pBJFL ");
            }
            else if (!sBJFL.Equals(""))
            {
                sb.AppendLine(" and " + CMISproDataBase.GetWhereEqual("XLXSBJD_BJFLID", sBJFL));
            }
            sb.AppendLine("   ) ");
            return sb.ToString();
        }

        /// <summary>
        /// 获得SQL
        /// </summary>
        /// <returns></returns>
        private String GetSQL()
        {
            // Assembles the whole collision query. It reads the base record and works out which
            // collision types are active. It then appends the SELECT list (px score columns,
            // reason labels in ZDLX, ratio columns), the joins that count shared detail lines, the
            // filters on the other records, an OR list of match conditions, and the ORDER BY.
            // Parameters are added to entity.Param as they are used, and pBJDID is added last.
            String sZDLX = CurQueryEntity.FieldByName("ZDLX").Value.Trim();
            String sZDYY = CurQueryEntity.FieldByName("ZDYY").Value.Trim() + ",";
            String pXMMCCZBZXX = "";
            String sPXYXJ = CurQueryEntity.FieldByName("PXYXJ").Value.Trim();

            String p_BZBJDH_KHMC = "";
            String p_BZBJDH_KHLXRMC = "";
            String p_BZBJDH_KHDHMC = "";
            String p_BZBJDH_XMMC = "";
            String p_BZBJDH_TXYMC = "";
            Dictionary<String, String> DicKHStr = new Dictionary<string, string>();

            String pXMID = "";
            Boolean sfTXYXZ = false;

            Double ND = CMISproConvert.StrToFloat(CurQueryEntity.FieldByName("ND").Value.Trim());
            // True when the mapping table ZDFXXHGGDZB has any row. It switches the line counts
            // from raw line counts to counts of distinct mapped groups.
            Boolean IsHaveXLGG = CMISproDataBase.ExistsRecord(@"DBERP", "select top 1 ZDFXXHGGDZB_XLXHID from ZDFXXHGGDZB ");
            // Reset before the lookup, so a base record that is not found leaves the sentinel for
            // the row binding.
            dBJRQ = CMISproConvert.StrToDateTime("1900-01-01");

            TDatabase dbBase = TContextDatabases.GetDatabase(@"DBERP");
            SqlBuilder sqlBase = new SqlBuilder(dbBase);
            //基准报价单相关信息获取
            sqlBase.Clear();
            // Reads the base record from the BJDID parameter or else BZBJDH, skipping records with
            // a non-blank XLXSBJD_YWLX. It left-joins KH by name so the record's TXY can be
            // compared with that customer's TXY.
            sqlBase.Add("select XLXSBJD_TXY,XLXSBJD_XMMC,XLXSBJD_XMID,XLXSBJD_BJRQ,XLXSBJD_KH,XLXSBJD_KHLXR,XLXSBJD_LXDH,KH_TXY,KH_KHID ");
            sqlBase.Add("from XLXSBJD left join KH on KH_MC=XLXSBJD_KH ");
            sqlBase.Add("where XLXSBJD_BJDID=:pBJDID ");
            sqlBase.Add(" and isnull(XLXSBJD_YWLX,' ') = ' ' ");
            if (PageParam.ContainsKey("BJDID"))
                sqlBase.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID");
            else
                sqlBase.ParamByName("pBJDID").Value = CurQueryEntity.FieldByName("BZBJDH").Value.Trim();
            DataSet dsBase = dbBase.OpenDataSet(sqlBase);
            if (dsBase.Tables[0].Rows.Count > 0)
            {
                p_BZBJDH_TXYMC = dsBase.Tables[0].Rows[0]["XLXSBJD_TXY"].ToString().Trim();
                // The customer and project names come from txtBZKH and txtBZXM rather than from
                // the row. The contact, phone, TXY and XMID come from the database. With no base
                // row all of them stay empty, which switches off every type that compares one of
                // them.
                p_BZBJDH_KHMC = txtBZKH.Text.Trim();
                p_BZBJDH_KHLXRMC = dsBase.Tables[0].Rows[0]["XLXSBJD_KHLXR"].ToString().Trim();
                p_BZBJDH_KHDHMC = dsBase.Tables[0].Rows[0]["XLXSBJD_LXDH"].ToString().Trim();
                p_BZBJDH_XMMC = txtBZXM.Text;
                pXMID = dsBase.Tables[0].Rows[0]["XLXSBJD_XMID"].ToString().Trim();
                String rZDLX = sZDLX + ",";
                // sfTXYXZ is set when all of these hold: the base TXY is non-empty, a KH row with
                // the same name exists, its TXY is non-empty and different from the base TXY, and
                // ZDLX is empty or contains '1,'.
                if (!p_BZBJDH_TXYMC.Equals("") && !p_BZBJDH_TXYMC.Equals(dsBase.Tables[0].Rows[0]["KH_TXY"].ToString().Trim())
                    && !dsBase.Tables[0].Rows[0]["KH_KHID"].ToString().Trim().Equals("")
                    && !dsBase.Tables[0].Rows[0]["KH_TXY"].ToString().Trim().Equals("")
                    && (sZDLX.Equals("") || rZDLX.Contains("1,")))
                    sfTXYXZ = true;
                dBJRQ = CMISproConvert.StrToDateTime(dsBase.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim());
            }

            QuoteSettings entityPZ = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            // DetailNameRatio is a percentage turned into a fraction (20 becomes 0.2) for the
            // line-count band of type 14. The other settings are used as given.
            Double MXTMCBL = CMISproConvert.StrToFloat(entityPZ.DetailNameRatio) / 100;
            Double MXFDS = CMISproConvert.StrToFloat(entityPZ.DetailDiscounts);
            Double XYFDSCFBL = CMISproConvert.StrToFloat(entityPZ.CurrentDiscountRatio);
            Double DYFDSCFBL = CMISproConvert.StrToFloat(entityPZ.TierDiscountRatio);
            Double KHMCXSBL = CMISproConvert.StrToFloat(entityPZ.CustomerNameShowRatio);
            String sBCYZDKH = entityPZ.ExtraVerifyCustomer;
            String sBCYZDXM = entityPZ.ExtraVerifyItem;
            String sCFCPBQFBZ = entityPZ.SplitProductLabelFlag;

            // A base customer name found in ExtraVerifyCustomer is blanked, which switches off
            // every type that needs it. Wrapping the list as ',X,Y,' means a name Y matches, but
            // YZ does not.
            if (!sBCYZDKH.Equals(""))
            {
                sBCYZDKH = "," + sBCYZDKH + ",";
                if (sBCYZDKH.Contains("," + p_BZBJDH_KHMC + ","))
                {
                    p_BZBJDH_KHMC = "";
                }
            }
            // The same list test for ExtraVerifyItem blanks the base project name, which switches
            // off types 3, 11 and 15.
            if (!sBCYZDXM.Equals(""))
            {
                sBCYZDXM = "," + sBCYZDXM + ",";
                if (sBCYZDXM.Contains("," + p_BZBJDH_XMMC + ","))
                {
                    p_BZBJDH_XMMC = "";
                }
            }
            // Refreshed before the SQL below reads it back, so the merged XLBZID list always
            // follows the current setting.
            txtCPCFXLBZ.Value = entityPZ.ProductSplitSeriesFlag;

            //筛选其他报价单
            String sQTBJD = GetQTBJDID(p_BZBJDH_KHMC, p_BZBJDH_TXYMC, ND);
            
            #region 重复标准条件

            // Type 1 needs sfTXYXZ and a base customer name. Unlike the other types, it does not
            // look at ZDYY.
            Boolean IsTXYCFXZ = (sfTXYXZ && !p_BZBJDH_KHMC.Equals("")
                                        && (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",1,")));
            // Every other flag requires three things: ZDLX is empty or lists the code, ZDYY lists
            // the code, and any base value the type compares is non-empty. These flags match whole
            // codes between commas, unlike the substring tests for columns and joins. So ZDYY '14'
            // sets IsMXSBBLKHMCXSBLCF but not IsXMMCCZCF.
            Boolean IsKHMCCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",2,")) 
                            && !p_BZBJDH_KHMC.Equals("")
                            && ("," + sZDYY + ",").Contains(",2,");
            Boolean IsXMMCCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",3,"))
                                && !p_BZBJDH_XMMC.Equals("")
                                && ("," + sZDYY + ",").Contains(",3,");
            Boolean IsXMMCCZCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",4,"))
                                && ("," + sZDYY + ",").Contains(",4,");
            Boolean IsCPCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",5,"))
                                && ("," + sZDYY + ",").Contains(",5,");
            Boolean IsCPSLCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",6,"))
                                && ("," + sZDYY + ",").Contains(",6,");
            Boolean IsGGSLCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",16,"))
                                && ("," + sZDYY + ",").Contains(",16,");
            Boolean IsXHGGCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",7,"))
                                && ("," + sZDYY + ",").Contains(",7,");
            Boolean IsBAXMKHMCCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",8,"))
                                && !p_BZBJDH_KHMC.Equals("")
                                && ("," + sZDYY + ",").Contains(",8,");
            Boolean IsBAXMMCCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",9,"))
                                && !pXMID.Equals("")
                                && ("," + sZDYY + ",").Contains(",9,");
            Boolean IsBAXMMCTXYCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",10,"))
                                && !p_BZBJDH_TXYMC.Equals("")
                                && ("," + sZDYY + ",").Contains(",10,");
            Boolean IsXMKHMCXZ = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",11,"))
                                && !p_BZBJDH_XMMC.Equals("")
                                && ("," + sZDYY + ",").Contains(",11,");
            Boolean IsKHLXRCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",12,"))
                                && !p_BZBJDH_KHLXRMC.Equals("")
                                && ("," + sZDYY + ",").Contains(",12,");
            Boolean IsKHDHCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",13,"))
                                && !p_BZBJDH_KHDHMC.Equals("")
                                && ("," + sZDYY + ",").Contains(",13,");
            Boolean IsMXSBBLKHMCXSBLCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",14,"))
                                && ("," + sZDYY + ",").Contains(",14,");
            Boolean IsKHMCXMMCCF = (sZDLX.Equals("") || ("," + sZDLX + ",").Contains(",15,"))
                                && ("," + sZDYY + ",").Contains(",15,")
                                && !p_BZBJDH_KHMC.Equals("")
                                && !p_BZBJDH_XMMC.Equals("");

            // Partial name keys are built only for a ratio other than 0 or 100. At 0 or 100,
            // DicKHStr stays empty and the customer-name checks fall back to exact equality.
            if (KHMCXSBL != 0 && KHMCXSBL != 100 && IsKHMCCF)
                GetKHStr(p_BZBJDH_KHMC, KHMCXSBL, out DicKHStr);
            #endregion
            // Refreshed here so the phrase join below and the later row binding use the same
            // exclusion.
            sTSC = GetTSC();

            StringBuilder sb = new StringBuilder();
            // ':pBJDID as sBZBJDH' copies the base id into every row, so the double-click handler
            // can read it from DataKeys.
            sb.AppendLine("select XLXSBJD_BJDID,XLXSBJD_BJRQ,XLXSBJD_KH,XLXSBJD_KHLXR,XLXSBJD_LXDH,XLXSBJD_XMMC,XLXSBJD_TXY,XLXSBJD_ZJE,:pBJDID as sBZBJDH,XLXSBJD_SQR,");
            sb.AppendLine(" case when isnull(BJD_BJDID, ' ')<>' ' then 'Y' else 'N' end as YFK, ");
            sb.AppendLine("XLXSBJD_ZB as ZBQK,");
            // Each optional column is real only when its join is added below under the same ZDYY
            // test. Otherwise it is selected as 0, blank or NULL, so the grid's bound fields
            // always exist.
            if (sZDYY.Contains("4"))
                sb.AppendLine(" CZXTGS, ");
            else
                sb.AppendLine(" 0 as CZXTGS, ");
            // The ratio divides the shared count by the larger of the row's count MX.SL and the
            // base count MXCount.MXCounts, as a percentage rounded to 2 places. For example, 6
            // shared with SL 10 and base 8 gives 100.0*6/10 = 60.00.
            if (sZDYY.Contains("5") || sZDYY.Contains("14"))
                sb.AppendLine(" (case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2) else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end) AS CPCFBL,sameBJCPS,");
            else
                sb.AppendLine(" 0 as CPCFBL,0 as sameBJCPS, ");
            if (sZDYY.Contains("6"))
                sb.AppendLine(" sameBJCPSLS,(case when MX.SL>MXCount.MXCounts then round(100.0*sameCPSLBJD.sameBJCPSLS/MX.SL,2) else round(100.0*sameCPSLBJD.sameBJCPSLS/MXCount.MXCounts,2) end) as sameBJCPSLBL, ");
            else
                sb.AppendLine(" 0 as sameBJCPSLS,0 as sameBJCPSLBL, ");
            if (sZDYY.Contains("16"))
                sb.AppendLine(" sameBJGGSLS,(case when MX.SL>MXCount.MXCounts then round(100.0*sameGGSLBJD.sameBJGGSLS/MX.SL,2) else round(100.0*sameGGSLBJD.sameBJGGSLS/MXCount.MXCounts,2) end) as sameBJGGSLSBL, ");
            else
                sb.AppendLine(" 0 as sameBJGGSLS,0 as sameBJGGSLSBL, ");
            if (sZDYY.Contains("7"))
                sb.AppendLine(" (case when MX.SL>MXCount.MXCounts then round(100.0*sameXHGGBJD.sameXHGGS/MX.SL,2) else round(100.0*sameXHGGBJD.sameXHGGS/MXCount.MXCounts,2) end) as GGXHCFBL,  ");
            else
                sb.AppendLine(" 0 as GGXHCFBL, ");
            sb.AppendLine(" SL, ");
            // Codes 8, 9 and 10 select the YXXM columns and join the four KHXX names into BAXMKH.
            // Otherwise typed placeholders are selected.
            if (sZDYY.Contains("8") || sZDYY.Contains("9") || sZDYY.Contains("10"))
                sb.AppendLine(" YXXM_TXY,YXXM_BARQS,YXXM_BARQZ,isNull(K1MC,'')||isNull(K2MC,'')||isNull(K3MC,'')||isNull(K4MC,'') as BAXMKH, ");
            else
                sb.AppendLine(" ' ' as YXXM_TXY,CONVERT(datetime,NULL) as YXXM_BARQS,CONVERT(datetime,NULL) as YXXM_BARQZ,'' as BAXMKH,  ");
            sb.AppendLine("       ' ' as CZXTNR,");
            sb.AppendLine("	    XLXSBJD_BZ,XLXSBJD_WHR,XLXSBJD_WHRID,XLXSBJD_WHSJ,");
            // Each px column scores 1 when the row hits one type exactly. These columns feed the
            // ORDER BY, and each exists only under the flag that also adds its ORDER BY fragment.
            if (IsTXYCFXZ)
            {
                sb.AppendLine("       case when (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " and XLXSBJD_TXY=" + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + ") then 1 else 0 end as px1, ");
            }
            if (IsKHMCCF)
            {
                // A row scores 1 for an exact name or for containing any key, and a key with '$'
                // needs both parts to appear anywhere in the name. iKHC is advanced before empty
                // keys are skipped, so the pKHC names line up across the three loops over
                // DicKHStr. AddQueryParam then keeps one value per name.
                if (DicKHStr.Count > 0)
                {
                    sb.AppendLine(" case when XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " then 1 ");
                    int iKHC = 0;
                    foreach (String sKHMC in DicKHStr.Keys)
                    {
                        iKHC++;
                        if (sKHMC.Equals(""))
                            continue;
                        if (sKHMC.Contains("$"))
                        {
                            String s1 = sKHMC.Split('$')[0];
                            String s2 = sKHMC.Split('$')[1];
                            sb.AppendLine(" when XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC + "A", s1) + " || '%' and XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC + "B", s2) + " || '%' then 1 ");
                        }
                        else
                            sb.AppendLine(" when XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC, sKHMC) + " || '%' then 1 ");
                    }
                    sb.AppendLine("  else 0 end as px2, ");
                }
                else
                    sb.AppendLine("       case when XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " then 1 else 0 end as px2, ");
            }
            if (IsXMMCCF)
                sb.AppendLine("       case when (XLXSBJD_XMMC=" + AddQueryParam("pBZXM", p_BZBJDH_XMMC) + " and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) ) then 1 else 0 end as px3, ");
            if (IsKHLXRCF)
                sb.AppendLine("       case when XLXSBJD_KHLXR=" + AddQueryParam("pBZKHLXR", p_BZBJDH_KHLXRMC) + " then 1 else 0 end as px4, ");
            if (IsKHDHCF)
                sb.AppendLine("       case when XLXSBJD_LXDH=" + AddQueryParam("pBZKHDH", p_BZBJDH_KHDHMC) + " then 1 else 0 end as px5, ");
            if (IsKHMCXMMCCF)
            {
                sb.AppendLine("   case when (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " and XLXSBJD_XMMC=" + AddQueryParam("pBZXM", p_BZBJDH_XMMC) + "  ) then 1 else 0 end as px15, ");
            }
            if (IsTXYCFXZ)
            {
                // The reason text joins one label or '' per active type with ||, ending in ' ' as
                // ZDLX. A row matching two types therefore lists both labels, each closed by ';'.
                sb.AppendLine("       case when (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " and XLXSBJD_TXY=" + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + ") then '客户+销售员相撞;' else '' end || ");
            }
            if (IsKHMCCF)
            {
                if (DicKHStr.Count > 0)
                {
                    sb.AppendLine(" case when XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " then '客户名称重复;' ");
                    int iKHC = 0;
                    foreach (String sKHMC in DicKHStr.Keys)
                    {
                        iKHC++;
                        if (sKHMC.Equals(""))
                            continue;
                        if (sKHMC.Contains("$"))
                        {
                            String s1 = sKHMC.Split('$')[0];
                            String s2 = sKHMC.Split('$')[1];
                            sb.AppendLine(" when XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC + "A", s1) + " || '%' and XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC + "B", s2) + " || '%' then '客户名称重复;' ");
                        }
                        else
                            sb.AppendLine(" when XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC, sKHMC) + " || '%' then '客户名称重复;' ");
                    }
                    sb.AppendLine("  else '' end || ");
                }
                else
                    sb.AppendLine("       case when XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " then '客户名称重复;' else '' end || ");
            }
            if (IsXMMCCF)
                sb.AppendLine("       case when (XLXSBJD_XMMC=" + AddQueryParam("pBZXM", p_BZBJDH_XMMC) + " and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) ) then '项目名称重复;' else '' end || ");
            // A.CZXTGS comes from the phrase join added when ZDYY contains 4. IsXMMCCZCF implies
            // that test, so the join exists whenever this label is emitted.
            if (IsXMMCCZCF)
                sb.AppendLine("       case when A.CZXTGS >=:pCZCFGS then '项目名称词组重复;' else '' end || ");
            if (IsCPCF)
            {
                sb.AppendLine(" 	    case when sameCPBJD.sameBJCPS>=:pCPCFGS   ");
                sb.AppendLine(" 	    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),:pCPCFBL) then '产品重复;' else '' end ||  ");
            }
            // Type 14 requires the row's line count to lie strictly inside MXCounts*(1-MXTMCBL) to
            // MXCounts*(1+MXTMCBL). The product ratio must then reach pXYFDSCFBL when the base has
            // at most pMXFDS lines, or pDYFDSCFBL otherwise. For example, a base of 10 lines with
            // 0.2 needs 8 < SL < 12.
            if (IsMXSBBLKHMCXSBLCF)
            {
                sb.AppendLine(" 	    case when MX.SL>MXCount.MXCounts*(1- :pMXTMCBL) AND  MX.SL<MXCount.MXCounts*(1+ :pMXTMCBL)   ");
                sb.AppendLine(" 	    and ((GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),:pXYFDSCFBL) AND MXCount.MXCounts <= :pMXFDS)  ");
                sb.AppendLine(" 	        OR (GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),:pDYFDSCFBL) AND MXCount.MXCounts > :pMXFDS)) ");
                sb.AppendLine(" 	            then '按产品个数区间+分段重复率查产品重复;' else '' end ||  ");
            }
            if (IsCPSLCF)
            {
                sb.AppendLine("       case when sameCPSLBJD.sameBJCPSLS>=:pCPSLCFGS ");
                sb.AppendLine(" 	    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPSLBJD.sameBJCPSLS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameCPSLBJD.sameBJCPSLS/MXCount.MXCounts,2) end),:pCPSLCFBL) ");
                sb.AppendLine("       then '产品+数量重复;' else '' end || ");
            }
            if (IsGGSLCF)
            {
                sb.AppendLine("       case when sameGGSLBJD.sameBJGGSLS>=:pGGSLCFGS ");
                sb.AppendLine(" 	    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameGGSLBJD.sameBJGGSLS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameGGSLBJD.sameBJGGSLS/MXCount.MXCounts,2) end),:pGGSLCFBL) ");
                sb.AppendLine("       then '规格+数量重复;' else '' end || ");
            }
            if (IsXHGGCF)
            {
                sb.AppendLine("       case when GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameXHGGBJD.sameXHGGS/MX.SL,2)  ");
                sb.AppendLine("                   else round(100.0*sameXHGGBJD.sameXHGGS/MXCount.MXCounts,2) end),:pXHGGCFBL) then '仅型号规格重复;' else '' end || ");
            }
            // Types 8 to 10 compare through the YXXM join on XLXSBJD_XMID. Type 8 checks the base
            // customer against any of the four KHXX names, 9 checks for the same project id, and
            // 10 checks for the same project id plus the same YXXM_TXY.
            if (IsBAXMKHMCCF)
            {
                String sPKH = AddQueryParam("pBZKH", p_BZBJDH_KHMC);
                sb.AppendLine("       case when (K1MC=" + sPKH + " or K2MC=" + sPKH + " or K3MC=" + sPKH + " or K4MC=" + sPKH + ") and isNull(XM.XMID,' ')=XLXSBJD_XMID then '备案项目客户名称重复;' else '' end || ");
            }
            if (IsBAXMMCCF)
            {
                sb.AppendLine("       case when (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID=:pXMID) then '备案项目名称重复;' else '' end || ");
            }
            if (IsBAXMMCTXYCF)
            {
                sb.AppendLine("       case when (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID=:pXMID and  YXXM_TXY=" + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + ") then '备案项目名称+销售员重复;' else '' end || ");
            }
            // Type 11 matches when the row's customer contains the base project name, or the base
            // project name contains the row's non-blank customer. A row whose project name is
            // listed in XLXSBJZDBJYXX with type XM does not match.
            if (IsXMKHMCXZ)
            {
                String sPXM = AddQueryParam("pBZXM", p_BZBJDH_XMMC);
                sb.AppendLine("       case when ((XLXSBJD_KH like '%' || " + sPXM + " || '%' or (" + sPXM + " like '%' || rtrim(isnull(XLXSBJD_KH,' ')) || '%' and isnull(XLXSBJD_KH,' ') <>  ' ')) ");
                sb.AppendLine("       and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) ) then '项目与客户名称相撞;' else '' end || ");
            }
            if (IsKHLXRCF)
                sb.AppendLine("       case when XLXSBJD_KHLXR=" + AddQueryParam("pBZKHLXR", p_BZBJDH_KHLXRMC) + " then '客户联系人重复;' else '' end || ");
            if (IsKHDHCF)
                sb.AppendLine("       case when XLXSBJD_LXDH=" + AddQueryParam("pBZKHDH", p_BZBJDH_KHDHMC) + " then '客户电话重复;' else '' end || ");
            if (IsKHMCXMMCCF)
            {
                sb.AppendLine("       case when (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " and XLXSBJD_XMMC=" + AddQueryParam("pBZXM", p_BZBJDH_XMMC) + "  ) then '客户名称、项目名称重复;' else '' end || ");
            }
            sb.AppendLine("       ' ' as ZDLX ");
            sb.AppendLine(" from  XLXSBJD");
            // BJD is left-joined so the YFK column and the YFK filter can test whether a BJD row
            // exists.
            sb.AppendLine(" left join BJD on BJD_BJDID=XLXSBJD_BJDID ");
            #region 明细数
            if (IsHaveXLGG)
            {
                // With mapping rows, SL counts distinct groups per record of mapped model, mapped
                // spec, XLBZID and DYDJID. ZB (model and spec matched) takes precedence over ZA
                // (model with blank spec), and only ZB replaces the spec. So two lines mapped to
                // the same model and spec count once.
                sb.AppendLine(" left join (select count(1) as SL,XLXSBJDMX_BJDID as BJDID" +
                                                                    "\r\n                                                                    from (" +
                                                                    "\r\n                                                                    select XLXSBJDMX_BJDID," +
                                                                    "\r\n                                                                           case when isnull(ZB.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLXHID " +
                                                                    "\r\n                                                                                when isnull(ZA.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZA.ZDFXXHGGDZB_ZDXLXHID " +
                                                                    "\r\n                                                                           else XLXSBJDMX_XLXHID " +
                                                                    "\r\n                                                                    end as XLXSBJDMX_XLXHID," +
                                                                    "\r\n                                                                    case when isnull(ZB.ZDFXXHGGDZB_ZDXLGGID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLGGID" +
                                                                    " else XLXSBJDMX_XLGGID end as XLXSBJDMX_XLGGID " +
                                                                    "\r\n                                                                    from XLXSBJDMX" +
                                                                    "\r\n                                                                    left join ZDFXXHGGDZB ZA on  XLXSBJDMX_XLXHID=ZA.ZDFXXHGGDZB_XLXHID and isnull(ZA.ZDFXXHGGDZB_XLGGID,' ')=' '" +
                                                                    "\r\n                                                                    left join ZDFXXHGGDZB ZB on  XLXSBJDMX_XLXHID=ZB.ZDFXXHGGDZB_XLXHID and isnull(ZB.ZDFXXHGGDZB_XLGGID,' ')=XLXSBJDMX_XLGGID ");
                sb.AppendLine("                                                                    where XLXSBJDMX_BJDID in " + sQTBJD);
                sb.AppendLine("                                                                    group by XLXSBJDMX_BJDID,case when isnull(ZB.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLXHID " +
                                                                                                            "when isnull(ZA.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZA.ZDFXXHGGDZB_ZDXLXHID " +
                                                                                                            "else XLXSBJDMX_XLXHID end,"+
                                                                     "\r\n\t\t\t\t\t                                                                         case when isnull(ZB.ZDFXXHGGDZB_ZDXLGGID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLGGID else XLXSBJDMX_XLGGID end,\r\n"+
                                                                    "\r\n                                                                             XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID" +
                                                                    "\r\n                                                                    ) a" +
                                                                    "\r\n                                                                    group by XLXSBJDMX_BJDID)MX on MX.BJDID=XLXSBJD_BJDID ");
            }
            else
                sb.AppendLine(" left join (select XLXSBJDMX_BJDID as BJDID,count(XLXSBJDMX_XH) as SL from XLXSBJDMX where  XLXSBJDMX_BJDID in " + sQTBJD + " group by XLXSBJDMX_BJDID)MX on MX.BJDID=XLXSBJD_BJDID ");
            #endregion
            #region 词组重复数
            if (sZDYY.Contains("4"))
            {
                // Counts, per other record, the phrases it shares with the base record. Only
                // record pairs whose dates are less than 2 apart by DATEDIFF(year) count, with the
                // BJY 1 and ZCBJDH filters and the sTSC exclusion applied. Records without a
                // shared phrase get NULL from the left join.
                sb.AppendLine("left join (select XLXSBJZDCZ_BJDID as BJDID,count(1)as CZXTGS  ");
                sb.AppendLine("	 from XLXSBJZDCZ GJCA ");
                sb.AppendLine("	 left join XLXSBJD BJDA on BJDA.XLXSBJD_BJDID=GJCA.XLXSBJZDCZ_BJDID ");
                sb.AppendLine("	 where GJCA.XLXSBJZDCZ_BJDID<>:pBJDID  and isnull(XLXSBJD_YWLX,' ')= ' ' ");
                if (!CurQueryEntity.FieldByName("BJY").Value.Trim().Equals(""))
                {
                    if (CurQueryEntity.FieldByName("BJY").Value.Trim().Contains("1") && !p_BZBJDH_KHMC.Equals("") && !p_BZBJDH_TXYMC.Equals(""))
                    {
                        sb.AppendLine(" and ( XLXSBJD_KH <> " + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " or XLXSBJD_TXY <> " + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + " ) ");
                    }
                }
                if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
                {
                    sb.AppendLine(" and GJCA.XLXSBJZDCZ_BJDID=:pZCBJDID ");
                }
                sb.AppendLine("    and GJCA.XLXSBJZDCZ_XMCZ in ");
                sb.AppendLine("	 (select GJCB.XLXSBJZDCZ_XMCZ from XLXSBJZDCZ GJCB ");
                sb.AppendLine("	 left join XLXSBJD BJDB on BJDB.XLXSBJD_BJDID=GJCB.XLXSBJZDCZ_BJDID ");
                sb.AppendLine("	 where GJCB.XLXSBJZDCZ_BJDID=:pBJDID and abs(DATEDIFF(year,BJDA.XLXSBJD_BJRQ,BJDB.XLXSBJD_BJRQ))<2 ");
                if (!sTSC.Equals(""))
                    sb.AppendLine("	 and not "+ sTSC);
                sb.AppendLine("	 )group by GJCA.XLXSBJZDCZ_BJDID)A ON A.BJDID=XLXSBJD_BJDID ");
            }
            #endregion
            #region 产品个数重复率
            // For each matched group, the shared count is the smaller of the row count ZCSL and
            // the base count BZSL, or 0 when the base lacks the group. A product listed 3 times in
            // the row and twice in the base adds 2.
            String sFDSFenZi = "case when isnull(BZSL,0) = 0 then 0 else case when isNull(ZCSL,0)<BZSL then ZCSL else BZSL end end ";
            if (sZDYY.Contains("5") || sZDYY.Contains("14"))
            {
                sb.AppendLine("	left join (select a.XLXSBJDMX_BJDID as BJDID,sum("+ sFDSFenZi+") as sameBJCPS  ");
                sb.AppendLine("              from ");
                sb.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                // With SplitProductLabelFlag Y, XLBZID is left out of the keys, so lines that
                // differ only in XLBZID count as one product. With IsHaveXLGG, each group counts 1
                // instead of its line count.
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    if (IsHaveXLGG)
                        sb.AppendLine("                     XLXSBJDMX_DYDJID,1 as ZCSL ");
                    else
                        sb.AppendLine("                     XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL ");
                }
                else
                {
                    if (IsHaveXLGG)
                        sb.AppendLine("                     XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,1 as ZCSL ");
                    else
                        sb.AppendLine("                     XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL ");
                }
                sb.AppendLine("                   from ");
                sb.AppendLine("                   (select XLXSBJDMX_BJDID,");
                sb.AppendLine("                 case when isnull(ZB.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLXHID " +
                                                      "when isnull(ZA.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZA.ZDFXXHGGDZB_ZDXLXHID " +
                                                      " else XLXSBJDMX_XLXHID end as XLXSBJDMX_XLXHID , ");
                sb.AppendLine("                 case when isnull(ZB.ZDFXXHGGDZB_ZDXLGGID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLGGID else XLXSBJDMX_XLGGID end as XLXSBJDMX_XLGGID , ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                       XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL ");
                }
                else
                {
                    sb.AppendLine("                       XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL, ");
                    if (txtCPCFXLBZ.Value.Trim().Equals(""))
                        sb.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        // Each XLBZID listed in the hidden field is mapped to the first one, so
                        // the listed ids group together. For 'S1,S2,S3', S2 and S3 become S1, and
                        // pXLBZ0 to pXLBZ2 are registered, with pXLBZ0 reused.
                        sb.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int m = 0; m < txtCPCFXLBZ.Value.Trim().Split(',').Length; m++)
                            sb.AppendLine(String.Format(" when {0} then {1}  ", AddQueryParam("pXLBZ" + m, txtCPCFXLBZ.Value.Trim().Split(',')[m]), AddQueryParam("pXLBZ0", txtCPCFXLBZ.Value.Trim().Split(',')[0])));
                        sb.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }
                sb.AppendLine("               from XLXSBJDMX ");
                sb.AppendLine("                 left join ZDFXXHGGDZB ZA on ZA.ZDFXXHGGDZB_XLXHID=XLXSBJDMX_XLXHID and isnull(ZA.ZDFXXHGGDZB_XLGGID,' ')=' '  ");
                sb.AppendLine("                 left join ZDFXXHGGDZB ZB on ZB.ZDFXXHGGDZB_XLXHID=XLXSBJDMX_XLXHID and isnull(ZB.ZDFXXHGGDZB_XLGGID,' ')=XLXSBJDMX_XLGGID  ");
                // Only candidates from GetQTBJDID with a blank XLXSBJDMX_YWLX are counted. The
                // base side below reads every detail line of :pBJDID.
                sb.AppendLine("	              where XLXSBJDMX_BJDID in "+ sQTBJD +" and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
                {
                    sb.AppendLine("           and XLXSBJDMX_BJDID=:pZCBJDID ");
                }
                sb.AppendLine("               ) tmpA ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID )a ");
                }
                else
                {
                    sb.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID )a ");
                }
                sb.AppendLine("               left join ");
                sb.AppendLine("              (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    if (IsHaveXLGG)
                        sb.AppendLine("                     XLXSBJDMX_DYDJID,1 as BZSL ");
                    else
                        sb.AppendLine("                     XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL ");
                }
                else
                {
                    if (IsHaveXLGG)
                        sb.AppendLine("                     XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,1 as BZSL ");
                    else
                        sb.AppendLine("                     XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL ");
                }
                sb.AppendLine("                from ");
                sb.AppendLine("                (select case when isnull(ZB.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLXHID " +
                                                "when isnull(ZA.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZA.ZDFXXHGGDZB_ZDXLXHID " +
                                                "else XLXSBJDMX_XLXHID end as XLXSBJDMX_XLXHID , ");
                sb.AppendLine("                 case when isnull(ZB.ZDFXXHGGDZB_ZDXLGGID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLGGID else XLXSBJDMX_XLGGID end as XLXSBJDMX_XLGGID , ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                        XLXSBJDMX_DYDJID,XLXSBJDMX_XH   ");
                }
                else
                {
                    sb.AppendLine("                        XLXSBJDMX_DYDJID,XLXSBJDMX_XH,   ");
                    if (txtCPCFXLBZ.Value.Trim().Equals(""))
                        sb.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        sb.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int m = 0; m < txtCPCFXLBZ.Value.Trim().Split(',').Length; m++)
                            sb.AppendLine(String.Format(" when {0} then {1}  ", AddQueryParam("pXLBZ" + m, txtCPCFXLBZ.Value.Trim().Split(',')[m]), AddQueryParam("pXLBZ0", txtCPCFXLBZ.Value.Trim().Split(',')[0])));
                        sb.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }
                sb.AppendLine("                 from XLXSBJDMX   ");
                sb.AppendLine("                 left join ZDFXXHGGDZB ZA on ZA.ZDFXXHGGDZB_XLXHID=XLXSBJDMX_XLXHID and isnull(ZA.ZDFXXHGGDZB_XLGGID,' ')=' '   ");
                sb.AppendLine("                 left join ZDFXXHGGDZB ZB on ZB.ZDFXXHGGDZB_XLXHID=XLXSBJDMX_XLXHID and isnull(ZB.ZDFXXHGGDZB_XLGGID,' ')=XLXSBJDMX_XLGGID   ");
                sb.AppendLine("	              where XLXSBJDMX_BJDID=:pBJDID ");
                sb.AppendLine("                ) tmpB ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID)b ");
                }
                else
                {
                    sb.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID)b ");
                }
                // Both sides are grouped on the same keys and matched here. sum(sFDSFenZi) then
                // yields sameBJCPS per record, and records without a shared product get NULL from
                // the outer left join.
                sb.AppendLine("	              on a.XLXSBJDMX_XLXHID=b.XLXSBJDMX_XLXHID");
                sb.AppendLine("	                and a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                if (!sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("	                and a.XLXSBJDMX_XLBZID=b.XLXSBJDMX_XLBZID");
                }
                sb.AppendLine("	                and a.XLXSBJDMX_DYDJID=b.XLXSBJDMX_DYDJID");
                sb.AppendLine("	               group by a.XLXSBJDMX_BJDID)sameCPBJD on sameCPBJD.BJDID=XLXSBJD_BJDID");
                
            }
            #endregion
            #region 产品+数量重复数
            // Adds the quantity to the key. A quantity in 'Km' is multiplied by 1000 and the unit
            // itself is not compared, so 2 Km matches 2000 in another unit. No mapping table is
            // applied here.
            if (sZDYY.Contains("6"))
            {
                sb.AppendLine("	left join (select a.XLXSBJDMX_BJDID as BJDID,sum("+ sFDSFenZi+")as sameBJCPSLS  ");
                sb.AppendLine("              from ");
                sb.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                      XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL,ZCBJSL ");
                }
                else
                {
                    sb.AppendLine("                      XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as ZCSL,ZCBJSL ");
                }
                sb.AppendLine("               from ");
                sb.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,");
                sb.AppendLine("                      XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL, ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                      (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as ZCBJSL ");
                }
                else
                {
                    sb.AppendLine("                      (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as ZCBJSL, ");
                    if (txtCPCFXLBZ.Value.Trim().Equals(""))
                        sb.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        sb.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int m = 0; m < txtCPCFXLBZ.Value.Trim().Split(',').Length; m++)
                            sb.AppendLine(String.Format(" when {0} then {1}  ", AddQueryParam("pXLBZ" + m, txtCPCFXLBZ.Value.Trim().Split(',')[m]), AddQueryParam("pXLBZ0", txtCPCFXLBZ.Value.Trim().Split(',')[0])));
                        sb.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }
                sb.AppendLine("               from XLXSBJDMX ");
                sb.AppendLine("	            where XLXSBJDMX_BJDID in " + sQTBJD + " and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
                {
                    sb.AppendLine("           and XLXSBJDMX_BJDID=:pZCBJDID ");
                }
                sb.AppendLine("               ) tmpA ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID,");
                }
                else
                {
                    sb.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,");
                }
                sb.AppendLine("                        ZCBJSL)a ");
                sb.AppendLine("               left join ");
                sb.AppendLine("                (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID, ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                        XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL,BZBJSL   ");
                }
                else
                {
                    sb.AppendLine("                        XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,count(XLXSBJDMX_XH)as BZSL,BZBJSL   ");
                }
                sb.AppendLine("                   from   ");
                sb.AppendLine("                   (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID, ");
                sb.AppendLine("                        XLXSBJDMX_DYDJID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,   ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                        (case when XLXSBJDMX_JLDW ='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL ");
                }
                else
                {
                    sb.AppendLine("                        (case when XLXSBJDMX_JLDW ='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL, ");
                    if (txtCPCFXLBZ.Value.Trim().Equals(""))
                        sb.AppendLine("                     XLXSBJDMX_XLBZID ");
                    else
                    {
                        sb.AppendLine("          case XLXSBJDMX_XLBZID ");
                        for (int m = 0; m < txtCPCFXLBZ.Value.Trim().Split(',').Length; m++)
                            sb.AppendLine(String.Format(" when {0} then {1}  ", AddQueryParam("pXLBZ" + m, txtCPCFXLBZ.Value.Trim().Split(',')[m]), AddQueryParam("pXLBZ0", txtCPCFXLBZ.Value.Trim().Split(',')[0])));
                        sb.AppendLine(" else XLXSBJDMX_XLBZID end as XLXSBJDMX_XLBZID ");
                    }
                }
                sb.AppendLine("                 from XLXSBJDMX   ");
                sb.AppendLine("	              where XLXSBJDMX_BJDID=:pBJDID ");
                sb.AppendLine("                   ) tmpB ");
                if (sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_DYDJID, ");
                }
                else
                {
                    sb.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID, ");
                }
                sb.AppendLine("                        BZBJSL)b ");
                sb.AppendLine("	              on a.XLXSBJDMX_XLXHID=b.XLXSBJDMX_XLXHID");
                sb.AppendLine("	                and a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                if (!sCFCPBQFBZ.Equals("Y"))
                {
                    sb.AppendLine("	                and a.XLXSBJDMX_XLBZID=b.XLXSBJDMX_XLBZID");
                }
                sb.AppendLine("	                and a.XLXSBJDMX_DYDJID=b.XLXSBJDMX_DYDJID");
                // Keeps only groups whose converted quantity is equal on both sides.
                sb.AppendLine("	                and a.ZCBJSL=b.BZBJSL ");
                sb.AppendLine("	               group by a.XLXSBJDMX_BJDID)sameCPSLBJD on sameCPSLBJD.BJDID=XLXSBJD_BJDID");
            }
            #endregion
            #region 规格+数量重复数
            // Like the product+quantity block, but keyed only on XLGGID and the converted
            // quantity. It ignores model, XLBZID and DYDJID.
            if (sZDYY.Contains("16"))
            {
                sb.AppendLine("	left join (select a.XLXSBJDMX_BJDID as BJDID,sum(" + sFDSFenZi + ")as sameBJGGSLS  ");
                sb.AppendLine("              from ");
                sb.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as ZCSL,ZCBJSL ");
                sb.AppendLine("               from ");
                sb.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLGGID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL, ");
                sb.AppendLine("                      (case when XLXSBJDMX_JLDW='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as ZCBJSL ");
                sb.AppendLine("               from XLXSBJDMX ");
                sb.AppendLine("	            where XLXSBJDMX_BJDID in " + sQTBJD + " and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
                {
                    sb.AppendLine("           and XLXSBJDMX_BJDID=:pZCBJDID ");
                }
                sb.AppendLine("               ) tmpA ");
                sb.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLGGID,ZCBJSL)a ");
                sb.AppendLine("               left join ");
                sb.AppendLine("                (select XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as BZSL,BZBJSL   ");
                sb.AppendLine("                   from   ");
                sb.AppendLine("                   (select XLXSBJDMX_XLGGID,XLXSBJDMX_XH,XLXSBJDMX_JLDW,XLXSBJDMX_BJSL,   ");
                sb.AppendLine("                        (case when XLXSBJDMX_JLDW ='Km' then XLXSBJDMX_BJSL*1000 else XLXSBJDMX_BJSL end) as BZBJSL ");
                sb.AppendLine("                 from XLXSBJDMX   ");
                sb.AppendLine("	              where XLXSBJDMX_BJDID=:pBJDID ");
                sb.AppendLine("                   ) tmpB ");
                sb.AppendLine("                 group by XLXSBJDMX_XLGGID,BZBJSL)b ");
                sb.AppendLine("	              on a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                sb.AppendLine("	                and a.ZCBJSL=b.BZBJSL ");
                sb.AppendLine("	               group by a.XLXSBJDMX_BJDID)sameGGSLBJD on sameGGSLBJD.BJDID=XLXSBJD_BJDID");
            }
            #endregion
            #region 型号规格重复率
            // Counts shared model+spec groups from raw line counts, without the mapping table or
            // any unit conversion.
            if (sZDYY.Contains("7"))
            {
                sb.AppendLine("	left join (select a.XLXSBJDMX_BJDID as BJDID,sum("+ sFDSFenZi+")as sameXHGGS  ");
                sb.AppendLine("              from ");
                sb.AppendLine("              (select XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as ZCSL ");
                sb.AppendLine("               from XLXSBJDMX ");
                sb.AppendLine("	            where XLXSBJDMX_BJDID in " + sQTBJD + "and isnull(XLXSBJDMX_YWLX,' ')= ' ' ");
                if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
                {
                    sb.AppendLine("           and XLXSBJDMX_BJDID=:pZCBJDID ");
                }
                sb.AppendLine("                group by XLXSBJDMX_BJDID,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID)a ");
                sb.AppendLine("                left join  ");
                sb.AppendLine("                (select XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,count(XLXSBJDMX_XH)as BZSL ");
                sb.AppendLine("                 from XLXSBJDMX   ");
                sb.AppendLine("	              where XLXSBJDMX_BJDID=:pBJDID ");
                sb.AppendLine("                 group by XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID)b ");
                sb.AppendLine("	              on a.XLXSBJDMX_XLXHID=b.XLXSBJDMX_XLXHID");
                sb.AppendLine("	                and a.XLXSBJDMX_XLGGID=b.XLXSBJDMX_XLGGID");
                sb.AppendLine("	               group by a.XLXSBJDMX_BJDID)sameXHGGBJD on sameXHGGBJD.BJDID=XLXSBJD_BJDID");
            }
            #endregion
            // MXCount attaches the base record's count to every row, because its ON clause tests
            // only the constant :pBJDID. It is joined whenever a ratio column is selected.
            if (sZDYY.Contains("5") || sZDYY.Contains("6") || sZDYY.Contains("16") || sZDYY.Contains("7") || sZDYY.Contains("14"))
            {
                #region 标准报价单明细总套数
                if (IsHaveXLGG)
                    sb.AppendLine(" left join (select count(1) as MXCounts,XLXSBJDMX_BJDID " +
                                                            "\r\n                                                                    from (" +
                                                            "\r\n                                                                    select XLXSBJDMX_BJDID" +
                                                            "\r\n                                                                    ,case when isnull(ZB.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLXHID" +
                                                            " when isnull(ZA.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZA.ZDFXXHGGDZB_ZDXLXHID " +
                                                            "else XLXSBJDMX_XLXHID end as XLXSBJDMX_XLXHID ," +
                                                            "\r\n                                                                    case when isnull(ZB.ZDFXXHGGDZB_ZDXLGGID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLGGID else XLXSBJDMX_XLGGID end as XLXSBJDMX_XLGGID " +
                                                            "\r\n                                                                    from XLXSBJDMX" +
                                                            "\r\n                                                                    left join ZDFXXHGGDZB ZA on  XLXSBJDMX_XLXHID=ZA.ZDFXXHGGDZB_XLXHID and isnull(ZA.ZDFXXHGGDZB_XLGGID,' ')=' '" +
                                                            "\r\n                                                                    left join ZDFXXHGGDZB ZB on  XLXSBJDMX_XLXHID=ZB.ZDFXXHGGDZB_XLXHID and isnull(ZB.ZDFXXHGGDZB_XLGGID,' ')=XLXSBJDMX_XLGGID" +
                                                            "\r\n                                                                    where XLXSBJDMX_BJDID=:pBJDID" +
                                                            "\r\n                                                                    group by XLXSBJDMX_BJDID,"+
                                                            "\r\n                                                                   case when isnull(ZB.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLXHID "+
                                                                                                                                    "when isnull(ZA.ZDFXXHGGDZB_ZDXLXHID,' ')<>' ' then ZA.ZDFXXHGGDZB_ZDXLXHID else XLXSBJDMX_XLXHID end,"+
                                                            "\r\n\t\t\t\t\t                                                                         case when isnull(ZB.ZDFXXHGGDZB_ZDXLGGID,' ')<>' ' then ZB.ZDFXXHGGDZB_ZDXLGGID else XLXSBJDMX_XLGGID end ,"+
                                                            "\r\n\r\n                                                                    XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID" +
                                                            "\r\n                                                                    ) a" +
                                                            "\r\n                                                                    group by XLXSBJDMX_BJDID)MXCount on MXCount.XLXSBJDMX_BJDID=:pBJDID ");
                else
                    sb.AppendLine(" left join (select count(1) as MXCounts,XLXSBJDMX_BJDID from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID group by XLXSBJDMX_BJDID)MXCount on MXCount.XLXSBJDMX_BJDID=:pBJDID ");
                #endregion
            }
            // Attaches project data by XLXSBJD_XMID, with up to four KHXX names, for codes 8, 9
            // and 10. The BAXMKH, BAXMTXY and BACKRQ filters below refer to these columns.
            if (sZDYY.Contains("8") || sZDYY.Contains("9") || sZDYY.Contains("10"))
            {
                sb.AppendLine("   left join (select YXXM_XMID as XMID,YXXM_TXY,YXXM_BARQS,YXXM_BARQZ,");
                sb.AppendLine(" 	                  K1.KHXX_MC as K1MC,K2.KHXX_MC as K2MC, K3.KHXX_MC as K3MC,K4.KHXX_MC as K4MC ");
                sb.AppendLine(" 	from YXXM ");
                sb.AppendLine(" 	left join KHXX K1 on K1.KHXX_CRMKHID=YXXM_CRMKHID");
                sb.AppendLine(" 	left join KHXX K2 on K2.KHXX_CRMKHID=YXXM_CRMKHID2");
                sb.AppendLine(" 	left join KHXX K3 on K3.KHXX_CRMKHID=YXXM_CRMKHID3");
                sb.AppendLine(" 	left join KHXX K4 on K4.KHXX_CRMKHID=YXXM_CRMKHID4");
                sb.AppendLine(" 	and YXXM_WPID not in ('ZZZZ','ZZZY')");
                sb.AppendLine(" 	)XM on XM.XMID=XLXSBJD_XMID");
            }

            #region 其他报价单过滤条件
            // These filters mirror GetQTBJDID and register the values its placeholders also use.
            // Here values go in through entity.Param.Add directly instead of AddQueryParam.
            sb.AppendLine("   where XLXSBJD_BJDID<>:pBJDID ");
            sb.AppendLine("       and isnull(XLXSBJD_YWLX,' ') = ' ' ");
            if (!CurQueryEntity.FieldByName("BJY").Value.Trim().Equals(""))
            {
                if (CurQueryEntity.FieldByName("BJY").Value.Trim().Contains("1") && !p_BZBJDH_KHMC.Equals("") && !p_BZBJDH_TXYMC.Equals(""))
                {
                    sb.AppendLine(" and ( XLXSBJD_KH <> " + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " or XLXSBJD_TXY <> " + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + " ) ");
                }
                if (CurQueryEntity.FieldByName("BJY").Value.Trim().Contains("2") && !p_BZBJDH_TXYMC.Equals(""))
                {
                    sb.AppendLine(" and ( XLXSBJD_TXY <> " + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + " ) ");
                }
            }
            sb.AppendLine(CMISproDataBase.GetTimeConditionSQL("XLXSBJD_BJRQ", CurQueryEntity.FieldByName("BJRQS").Value.ToString().Trim(), CurQueryEntity.FieldByName("BJRQZ").Value.ToString().Trim()));
            if (!CurQueryEntity.FieldByName("STATE").Value.Trim().Equals(""))
            {
                sb.AppendLine("  and " + CMISproDataBase.GetWhereEqual("XLXSBJD_WPID", CurQueryEntity.FieldByName("STATE").Value.Trim()));
            }
            if (ND != 0)
            {
                int iYue = (int) ((ND - (int) ND)*12);
                sb.AppendLine(" and XLXSBJD_BJRQ >= DATEADD(month,-" +iYue+",DATEADD(year, -" + (int)ND + ", getdate())) ");
            }
            if (!CurQueryEntity.FieldByName("TXY").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_TXY=:pTXY ");
                // pTXY is read by both this filter and the candidate subquery.
                entity.Param.Add("pTXY", CurQueryEntity.FieldByName("TXY").Value.Trim());
            }
            if (CurQueryEntity.FieldByName("YFK").Value.Trim().Equals("True"))
            {
                sb.AppendLine(" and isnull(BJD_BJDID, ' ')<>' ' ");
            }
            if (CurQueryEntity.FieldByName("PCXTBJD").Value.Trim().ToUpper().Equals("TRUE"))
            {
                sb.AppendLine(" and XLXSBJD_BJDID NOT LIKE :pXTBJD ");
                // The pattern uses the base id up to its first '-'. An id without '-' is used
                // whole.
                if (PageParam.ContainsKey("BJDID"))
                    entity.Param.Add("pXTBJD", "%" + PageParam.GetRTrimString("BJDID").Split('-')[0] + "%");
                else
                    entity.Param.Add("pXTBJD", "%" + CurQueryEntity.FieldByName("BZBJDH").Value.Trim().Split('-')[0] + "%");
            }
            
            if (!CurQueryEntity.FieldByName("ZCBJDH").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_BJDID=:pZCBJDID ");
                entity.Param.Add("pZCBJDID", CurQueryEntity.FieldByName("ZCBJDH").Value.Trim());
            }
            if (!CurQueryEntity.FieldByName("KH").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_KH like :pKH ");
                // KH, KHLXR, KHDH and XM are contains-matches: each value is wrapped in % on both
                // sides, so 'abc' becomes '%abc%'.
                entity.Param.Add("pKH", "%" + CurQueryEntity.FieldByName("KH").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("KHLXR").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_KHLXR like :pKHLXR ");
                entity.Param.Add("pKHLXR", "%" + CurQueryEntity.FieldByName("KHLXR").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("KHDH").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_LXDH like :pKHDH ");
                entity.Param.Add("pKHDH", "%" + CurQueryEntity.FieldByName("KHDH").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("XM").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_XMMC like :pXM ");
                entity.Param.Add("pXM", "%" + CurQueryEntity.FieldByName("XM").Value.Trim() + "%");
            }
            //不含非线索
            String sBJFL = GetOption(100860068, "BJU012").Trim();
            if (!CurQueryEntity.FieldByName("BJFL").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and XLXSBJD_BJFLID = :pBJFL ");
                entity.Param.Add("pBJFL",CurQueryEntity.FieldByName("BJFL").Value.Trim());
            }
            else if (!sBJFL.Equals(""))
            {
                sb.AppendLine(" and " + CMISproDataBase.GetWhereEqual("XLXSBJD_BJFLID", sBJFL));
            }
            if (!CurQueryEntity.FieldByName("BAXMKH").Value.Trim().Equals(""))
            {
                // Matches when any of the four KHXX names attached through the YXXM join contains
                // the value.
                sb.AppendLine(" and (K1MC like :pBAKH or K2MC like :pBAKH or K3MC like :pBAKH or K4MC like :pBAKH) ");
                entity.Param.Add("pBAKH", "%" + CurQueryEntity.FieldByName("BAXMKH").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("BAXMTXY").Value.Trim().Equals(""))
            {
                sb.AppendLine(" and YXXM_TXY like :pBATXY ");
                entity.Param.Add("pBATXY", "%" + CurQueryEntity.FieldByName("BAXMTXY").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("BACKRQ").Value.Trim().Equals(""))
            {
                // Keeps rows whose filing period is stored with the start date on or before the
                // given date and the end date on or after it.
                sb.AppendLine(" and YXXM_BARQS<=:pBARQ and YXXM_BARQZ>=:pBARQ ");
                entity.Param.Add("pBARQ", CMISproConvert.StrToDateTime(CurQueryEntity.FieldByName("BACKRQ").Value.Trim()));
            }
            #endregion

            #region WHERE 过滤条件
            
            // '(1<>1 or ...)' starts false, and each active type adds its condition with OR. With
            // no active type, no row is returned.
            sb.AppendLine(" and    ");
            sb.AppendLine(" 	(1<>1  ");
            if (IsCPCF)
            {
                sb.AppendLine(" 	or (sameCPBJD.sameBJCPS>=:pCPCFGS   ");
                sb.AppendLine(" 	    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                sb.AppendLine(" 	        else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),:pCPCFBL))  ");
                // Threshold values are registered only together with the condition that uses them,
                // since the label expressions earlier appear under the same flags.
                entity.Param.Add("pCPCFGS", txtCPCFGS.Value);
                entity.Param.Add("pCPCFBL", txtCPCFBL.Value);
            }
            if (IsMXSBBLKHMCXSBLCF)
            {
                sb.AppendLine(" 	or (MX.SL>MXCount.MXCounts*(1- :pMXTMCBL) AND  MX.SL<MXCount.MXCounts*(1+ :pMXTMCBL)   ");
                sb.AppendLine(" 	    and ((GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)   ");
                sb.AppendLine(" 	        else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),:pXYFDSCFBL) AND MXCount.MXCounts <= :pMXFDS)  ");
                sb.AppendLine(" 	       OR (GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPBJD.sameBJCPS/MX.SL,2)  ");
                sb.AppendLine(" 	        else round(100.0*sameCPBJD.sameBJCPS/MXCount.MXCounts,2) end),:pDYFDSCFBL) AND MXCount.MXCounts > :pMXFDS)))  ");
                entity.Param.Add("pMXTMCBL", MXTMCBL);
                entity.Param.Add("pMXFDS", MXFDS);
                entity.Param.Add("pXYFDSCFBL", XYFDSCFBL);
                entity.Param.Add("pDYFDSCFBL", DYFDSCFBL);
            }
            // Maps type codes to ORDER BY fragments for the active types. Codes 5 and 14 share one
            // fragment, and sIsSetCPCF lets it through only once.
            Dictionary<String, String> DicOrder = new Dictionary<String, String>();
            if (IsCPCF || IsMXSBBLKHMCXSBLCF)
            {
                DicOrder.Add("5", " CPCFBL desc,sameBJCPS desc, ");
                DicOrder.Add("14", " CPCFBL desc,sameBJCPS desc, ");
            }
            if (IsCPSLCF)
                DicOrder.Add("6", " sameBJCPSLS desc,");
            if (IsGGSLCF)
                DicOrder.Add("16", " sameBJGGSLS desc,");
            if (IsXHGGCF)
                DicOrder.Add("7", " GGXHCFBL desc,");
            if (IsXMMCCZCF)
                DicOrder.Add("4", " CZXTGS desc,");
            if (IsXMMCCF)
                DicOrder.Add("3", " px3 desc,");
            if (IsKHMCCF)
                DicOrder.Add("2", " px2 desc,");
            if (IsKHMCXMMCCF)
                DicOrder.Add("15", " px15 desc,");
            if (IsTXYCFXZ)
                DicOrder.Add("1", " px1 desc,");
            if (IsKHLXRCF)
                DicOrder.Add("12", " px4 desc,");
            if (IsKHDHCF)
                DicOrder.Add("13", " px5 desc,");

            Boolean sIsSetCPCF = false;
            // Codes listed in PXYXJ are emitted first and the rest after, each pass in DicOrder's
            // key order. PXYXJ decides which fragments lead but not their order among themselves.
            // For example, PXYXJ '3' with types 5 and 3 active gives ' px3 desc, CPCFBL
            // desc,sameBJCPS desc, '.
            if (!sPXYXJ.Equals(""))
            {
                sPXYXJ = "," + sPXYXJ + ",";
                foreach (String sKey in DicOrder.Keys)
                {
                    if (sPXYXJ.Contains("," + sKey + ","))
                    {
                        if (sKey.Equals("5") || sKey.Equals("14"))
                        {
                            if (!sIsSetCPCF) 
                                pXMMCCZBZXX += DicOrder[sKey];
                        }
                        else
                            pXMMCCZBZXX += DicOrder[sKey];
                        if (sKey.Equals("5") || sKey.Equals("14"))
                            sIsSetCPCF = true;
                    }
                }
                foreach (String sKey in DicOrder.Keys)
                {
                    if (!sPXYXJ.Contains("," + sKey + ","))
                    {
                        if (sKey.Equals("5") || sKey.Equals("14"))
                        {
                            if (!sIsSetCPCF) 
                                pXMMCCZBZXX += DicOrder[sKey];
                        }
                        else
                            pXMMCCZBZXX += DicOrder[sKey];
                        if (sKey.Equals("5") || sKey.Equals("14"))
                            sIsSetCPCF = true;
                    }
                }
            }
            else
            {
                // Without PXYXJ, the fragments follow DicOrder's key order.
                foreach (String sKey in DicOrder.Keys)
                {
                    if (sKey.Equals("5") || sKey.Equals("14"))
                    {
                        if (!sIsSetCPCF) 
                            pXMMCCZBZXX += DicOrder[sKey];
                    }
                    else
                        pXMMCCZBZXX += DicOrder[sKey];
                    if (sKey.Equals("5") || sKey.Equals("14"))
                        sIsSetCPCF = true;
                }
            }

            if (IsCPSLCF)
            {
                sb.AppendLine(" or (sameCPSLBJD.sameBJCPSLS>=:pCPSLCFGS ");
                sb.AppendLine(" 	    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameCPSLBJD.sameBJCPSLS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameCPSLBJD.sameBJCPSLS/MXCount.MXCounts,2) end),:pCPSLCFBL)) ");
                entity.Param.Add("pCPSLCFGS", txtCPSLCFGS.Value);
                entity.Param.Add("pCPSLCFBL", txtCPSLCFBL.Value);
            }
            if (IsGGSLCF)
            {
                sb.AppendLine(" or (sameGGSLBJD.sameBJGGSLS>=:pGGSLCFGS ");
                sb.AppendLine(" 	    and GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameGGSLBJD.sameBJGGSLS/MX.SL,2)   ");
                sb.AppendLine(" 	            else round(100.0*sameGGSLBJD.sameBJGGSLS/MXCount.MXCounts,2) end),:pGGSLCFBL)) ");
                entity.Param.Add("pGGSLCFGS", txtGGSLCFGS.Value);
                entity.Param.Add("pGGSLCFBL", txtGGSLCFBL.Value);
            }
            if (IsXHGGCF)
            {
                sb.AppendLine("  or GE((case when MX.SL>MXCount.MXCounts then round(100.0*sameXHGGBJD.sameXHGGS/MX.SL,2)  ");
                sb.AppendLine("   else round(100.0*sameXHGGBJD.sameXHGGS/MXCount.MXCounts,2) end),:pXHGGCFBL) ");
                entity.Param.Add("pXHGGCFBL", txtXHGGCFBL.Value);
            }
            if (IsXMMCCZCF)
            {
                sb.AppendLine(" 	or (A.CZXTGS >=:pCZCFGS)    ");
                entity.Param.Add("pCZCFGS",txtCZCFGS.Value);
            }
            // Type 3 ignores project names listed in XLXSBJZDBJYXX with type XM, the same
            // exclusion used in px3 and its label.
            if (IsXMMCCF)
            {
                sb.AppendLine(" 	or (XLXSBJD_XMMC=" + AddQueryParam("pBZXM", p_BZBJDH_XMMC) + " and not exists(select 1 from XLXSBJZDBJYXX where XLXSBJZDBJYXX_XXLX='XM' and XLXSBJZDBJYXX_XXNR=XLXSBJD_XMMC) )   ");
            }
            if (IsKHMCCF)
            {
                if (DicKHStr.Count > 0)
                {
                    sb.AppendLine(" or (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + ") ");
                    int iKHC = 0;
                    foreach (String sKHMC in DicKHStr.Keys)
                    {
                        iKHC++;
                        if (sKHMC.Equals(""))
                            continue;
                        if (sKHMC.Contains("$"))
                        {
                            String s1 = sKHMC.Split('$')[0];
                            String s2 = sKHMC.Split('$')[1];
                            sb.AppendLine(" or (XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC + "A", s1) + " || '%' and XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC + "B", s2) + " || '%') ");
                        }
                        else
                            sb.AppendLine(" or (XLXSBJD_KH like '%' || " + AddQueryParam("pKHC" + iKHC, sKHMC) + " || '%') ");
                    }
                }
                else
                    sb.AppendLine(" 	or (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + ")    ");

            }
            if (IsKHMCXMMCCF)
            {
                sb.AppendLine("   or (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " and XLXSBJD_XMMC=" + AddQueryParam("pBZXM", p_BZBJDH_XMMC) + "  )");
            }
            if (IsTXYCFXZ)
            {
                sb.AppendLine(" 	or (XLXSBJD_KH=" + AddQueryParam("pBZKH", p_BZBJDH_KHMC) + " and XLXSBJD_TXY=" + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + ")  ");
            }
            if (IsKHLXRCF)
            {
                sb.AppendLine(" 	or (XLXSBJD_KHLXR=" + AddQueryParam("pBZKHLXR", p_BZBJDH_KHLXRMC) + ")    ");
            }
            if (IsKHDHCF)
            {
                sb.AppendLine(" 	or (XLXSBJD_LXDH=" + AddQueryParam("pBZKHDH", p_BZBJDH_KHDHMC) + ")    ");
            }
            if (IsBAXMKHMCCF)
            {
                String sPKH = AddQueryParam("pBZKH", p_BZBJDH_KHMC);
                sb.AppendLine(" or ((K1MC=" + sPKH + " or K2MC=" + sPKH + " or K3MC=" + sPKH + " or K4MC=" + sPKH + ") and isNull(XM.XMID,' ')=XLXSBJD_XMID)  	 ");
            }
            if (IsBAXMMCCF)
            {
                sb.AppendLine(" or (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID=:pXMID)  	 ");
                // pXMID is registered by whichever of types 9 and 10 runs first. The Contains
                // check avoids a second Add.
                entity.Param.Add("pXMID", pXMID);
            }
            if (IsBAXMMCTXYCF)
            {
                sb.AppendLine("or (isNull(XM.XMID,' ')=XLXSBJD_XMID and XLXSBJD_XMID=:pXMID and  YXXM_TXY=" + AddQueryParam("pBZTXY", p_BZBJDH_TXYMC) + ")	 ");
                if (!entity.Param.Contains("pXMID"))
                {
                    entity.Param.Add("pXMID", pXMID);
                }
            }
            if (IsXMKHMCXZ)
            {
                String sPXM = AddQueryParam("pBZXM", p_BZBJDH_XMMC);
                sb.AppendLine(" 	or (XLXSBJD_KH like '%' || " + sPXM + " || '%' or (" + sPXM + " like '%' || rtrim(isnull(XLXSBJD_KH,' ')) || '%' and isnull(XLXSBJD_KH,' ') <>  ' '))   ");
            }
            sb.AppendLine(" 	) ");
            // BJRQDX true sorts by date newest first. Either way the collision fragments lead and
            // XLXSBJD_BJDID breaks the final ties.
            if (CurQueryEntity.FieldByName("BJRQDX").Value.ToString().Trim().ToUpper().Equals("TRUE"))
                sb.AppendLine("order by " + pXMMCCZBZXX + "XLXSBJD_BJRQ desc,XLXSBJD_BJDID ");
            else
                sb.AppendLine("order by " + pXMMCCZBZXX + "XLXSBJD_BJRQ,XLXSBJD_BJDID ");

            // pBJDID is registered after every placeholder that uses it has been written.
            if (PageParam.ContainsKey("BJDID"))
                entity.Param.Add("pBJDID", PageParam.GetRTrimString("BJDID"));
            else
                entity.Param.Add("pBJDID", CurQueryEntity.FieldByName("BZBJDH").Value.Trim());
            #endregion
            return sb.ToString();
        }

        /// <summary>
        /// 判断是否有模块查看权限
        /// </summary>
        /// <param name="sUMID"></param>
        /// <returns></returns>
        private Boolean CheckModule(String sUMID)
        {
            // Grants access only when the module is active and the session user's right on it has
            // Open set.
            int iUMId = CMISproConvert.StrToInt(sUMID);
            BraraRia.N_MISPRO.TableCache.UserRight userRight = BraraRia.N_MISPRO.TableCache.OpRightUtils.GetUserRight(tSession.UserId, iUMId);
            return BraraRia.N_MISPRO.TableCache.DSActiveModule.IsActiveModule(iUMId) && userRight.Open;
        }

        /// <summary>
        /// 获得客户名称词组
        /// </summary>
        /// <param name="sKH"></param>
        /// <param name="DicKHStr"></param>
        /// <param name="dKHMCXSBL"></param>
        private void GetKHStr(String sKH, Double dKHMCXSBL, out Dictionary<String, String> DicKHStr)
        {
            // Builds name keys that keep dKHMCXSBL percent of the characters, dropping iJanJ =
            // (int)(length*(100-ratio)/100). For j below len, a key drops iJanJ characters
            // starting at j and marks the gap with '$', except at j = 0. From j = len on, a key is
            // the len-character window starting at j-len. For example, 'ABCDEFGHIJ' at 80 gives
            // 'CDEFGHIJ', 'A$DEFGHIJ', ..., 'ABCDEFG$J', 'ABCDEFGH', 'BCDEFGHI'.
            DicKHStr = new Dictionary<String, String>();
            DicKHStr.Clear();
            int iLen = sKH.Length;
            Double XSBL = 100 - dKHMCXSBL;
            int iJanJ = (int)(iLen * XSBL / 100);
            int len = iLen - iJanJ;
            // No keys are built when nothing would be kept, such as for an empty name. When
            // rounding drops nothing, as with 3 characters at 90, the keys are the whole name or
            // splits of it, and duplicates are skipped below.
            if (len == 0 || iLen == iJanJ)
                return;
            for (int j = 0; j < iLen; j++)
            {
                string sKHMC = "";
                if (j < len)
                {
                    String SKH_L1 = sKH.Substring(0, j);
                    String SKH_R1 = sKH.Substring(j + iJanJ, len - j);
                    if (j == 0)
                        sKHMC = SKH_L1 + SKH_R1;
                    else
                        sKHMC = SKH_L1 + "$" + SKH_R1;
                }
                else
                {
                    sKHMC = sKH.Substring(j - len, len);
                }
                if (!DicKHStr.ContainsKey(sKHMC))
                {
                    DicKHStr.Add(sKHMC, sKHMC);
                }
            }
        }

        protected void btnQD_Click(object sender, EventArgs e)
        {
            // Records the session user and the current time as confirmer of the record named by
            // the BJDID parameter. It then swaps the buttons' Enabled states, refreshes the menu
            // area and closes the dialog through a script.
            TDatabase dbBase = TContextDatabases.GetDatabase(@"DBERP");
            SqlBuilder sqlBase = new SqlBuilder(dbBase);
            sqlBase.Add("update XLXSBJD  set XLXSBJD_ZDQRRGH=:pZDQRRGH ,XLXSBJD_ZDQRSJ=:pZDQRSJ WHERE  XLXSBJD_BJDID=:pBJDID");
            sqlBase.ParamByName("pZDQRRGH").Value = tSession.UserId;
            sqlBase.ParamByName("pZDQRSJ").Value = CMISproConvert.ConvertTime(DateTime.Now);
            sqlBase.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
            dbBase.ExecSQL(sqlBase);
            btnQD.Enabled = false;
            btnQX.Enabled = true;
            MenuAreaUpdate();
            DialogOperationScript script = new DialogOperationScript(this);
            script.CloseSelf();
            script.Execute();
        }

        protected void btnQX_Click(object sender, EventArgs e)
        {
            // Clears the confirmer and time on the same record and swaps the buttons back. Unlike
            // confirm, it leaves the dialog open.
            TDatabase dbBase = TContextDatabases.GetDatabase(@"DBERP");
            SqlBuilder sqlBase = new SqlBuilder(dbBase);
            sqlBase.Add("update XLXSBJD  set XLXSBJD_ZDQRRGH=NULL ,XLXSBJD_ZDQRSJ=NULL WHERE  XLXSBJD_BJDID=:pBJDID");
            sqlBase.ParamByName("pBJDID").Value = PageParam.GetRTrimString("BJDID").Trim();
            dbBase.ExecSQL(sqlBase);
            btnQD.Enabled = true;
            btnQX.Enabled = false;
            MenuAreaUpdate();

        }

        protected void btnCXCX_Click(object sender, EventArgs e)
        {
            // After the same ratio limits as the standard query, entity.Param is cleared so the
            // rebuild registers the new threshold and name values; AddQueryParam would otherwise
            // keep the old ones. The paging handler is then called with null arguments to rebuild
            // the SQL.
            if (txtCPCFBL.Value > 100)
            {
                ShowMessage("产品重复比例不允许大于100");
                return;
            }
            if (txtXHGGCFBL.Value > 100)
            {
                ShowMessage("型号规格重复比例不允许大于100");
                return;
            }
            if (txtGGSLCFBL.Value > 100)
            {
                ShowMessage("规格+数量重复比例不允许大于100");
                return;
            }
            entity.Param.Clear(); 
            moduleGV_PageIndexChanging(null, null);
        }

        protected void grdContentGrid_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // 根据查询条件初始化实体类相关属性
            InitEntityByCondition();
            // Reads the base id and the matched id from the selected row's data keys, so it
            // depends on SelectedIndex pointing at the clicked row.
            String sBZBJDH = grdContentGrid.DataKeys[grdContentGrid.SelectedIndex]["sBZBJDH"].ToString().Trim();
            String sQTBJDH = grdContentGrid.DataKeys[grdContentGrid.SelectedIndex]["XLXSBJD_BJDID"].ToString().Trim();
            String wfid = "";
            String wfinst = "";

            Boolean is_QRXS = true;
            TDatabase dbBase = TContextDatabases.GetDatabase(@"DBERP");
            SqlBuilder sqlBase = new SqlBuilder(dbBase);
            sqlBase.Clear();
            // The dialog is suppressed when the session RYID equals the base record's
            // XLXSBJD_SQRID and its classification's XLXSBJFL_JLRBJCP is Y. A missing base row
            // leaves the dialog allowed.
            sqlBase.Add(" select XLXSBJD_SQRID,XLXSBJFL_JLRBJCP ");
            sqlBase.Add(" from XLXSBJD ");
            sqlBase.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID = XLXSBJD_BJFLID ");
            sqlBase.Add(" where XLXSBJD_BJDID = :pBJDID ");
            sqlBase.ParamByName("pBJDID").Value = sBZBJDH;
            DataSet dsBase = dbBase.OpenDataSet(sqlBase);
            if (dsBase.Tables[0].Rows.Count > 0)
            {
                String sXSYID = dsBase.Tables[0].Rows[0][0].ToString().Trim();
                String sxsbjJLR = dsBase.Tables[0].Rows[0][1].ToString().Trim();
                if (tSession.RYID.Equals(sXSYID) && sxsbjJLR.Equals("Y"))
                    is_QRXS = false;
            }
            dsBase.Clear();

            sqlBase.Clear();
            // The matched record's WFID and WFINST are passed to the detail page along with the
            // base id and the CPCFXLBZ list. If that record is missing, they are passed as empty
            // strings.
            sqlBase.Add(" select XLXSBJD_BJDID,XLXSBJD_WFID,XLXSBJD_WFINST ");
            sqlBase.Add(" from XLXSBJD ");
            sqlBase.Add(" where XLXSBJD_BJDID = :pBJDID ");
            sqlBase.ParamByName("pBJDID").Value = sQTBJDH;
            dsBase = dbBase.OpenDataSet(sqlBase);
            if (dsBase.Tables[0].Rows.Count > 0)
            {
                wfid = dsBase.Tables[0].Rows[0]["XLXSBJD_WFID"].ToString().Trim();
                wfinst = dsBase.Tables[0].Rows[0]["XLXSBJD_WFINST"].ToString().Trim();
            }

            if (is_QRXS)
            {
                TPageParams pageParams = new TPageParams();
                pageParams.UrlPath = "XLBJDInfo.aspx";
                pageParams.AddString("XLXSBJD_BJDID", sQTBJDH);
                pageParams.AddString("WFID", wfid);
                pageParams.AddString("WFINST", wfinst);
                pageParams.AddString("BZBJDID", sBZBJDH);
                pageParams.AddString("CPCFXLBZ", txtCPCFXLBZ.Value.Trim());
                pageParams.CallAction = TPageCallAction.Browse;
                // Opens module 100860174, the same id this page sets as its UMID, in browse mode
                // on XLBJDInfo.aspx.
                OpenModuleDialog(100860174, pageParams);
            }
        }
    }
}
