/*
 * Handles the material-cost and material-price toolbar buttons of the quote editor. Most handlers
 * first load the pricing category record for the selected category, then fill a TPageParams bag
 * from form fields and that record, and open a modal module dialog or list page. The drop-down
 * handlers clear and rebuild their button's menu nodes from workflow edit rights and category
 * flags. btnCLCB_MenuItemClick dispatches on those node keys to shared parameter handling, an
 * Excel export of quote lines that have no cost, or an import dialog. The same edit-permission
 * expression is recomputed in several handlers rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.MISPROAS;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW;
using BraraRia.N_CONTROL;
using System.Data;
using System.IO;

namespace BraraRia.SalesQuote
{
	/// <summary>
	/// 报价单编辑
	/// </summary>
    public partial class XLBJDInfo : BDOBillBase
    {
        #region --------------ToolBar--------------

        /// <summary>
        /// 材料成本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCLCB_Click(object sender, EventArgs e)
        {
            // The category record is loaded before any branch because all three dialog paths below
            // forward fields from it, such as the acquire source and the substitute and linked
            // material ids.
            PricingCategoryInfo bjflXx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            if (CheckCLCB())
            {
                // Editing is allowed only when the workflow is not read-only, the workflow rights
                // include EDIT and entity.CanEdit() agrees. For example, a read-only workflow
                // yields "N" for CANEDIT whatever the rights, so the opened page receives the
                // permission as a flag rather than checking it again here.
                bool bEdit = !_CurWorkFlow.ReadOnly && _CurWorkFlow.WFRights.HasRight(TWFRight.EDIT) && entity.CanEdit();

                // When IsJGEJGB returns false for the selected institution, the cost dialog opens
                // at once with module 100860010. Otherwise the code checks the institution's data
                // and the category's rule to choose between the cost dialog and the trace list,
                // both opened with module 100860174.
                if (!XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                {
                    // The keys added below are the names under which each value reaches
                    // XLBJD_CLCBInfo.aspx, so renaming a key here changes what that page receives
                    // under that name.
                    TPageParams pp = new TPageParams();
                    pp.CallAction = TPageCallAction.ShowModal;
                    pp.UrlPath    = "XLBJD_CLCBInfo.aspx";
                    pp.AddString("BJDID",      txtBJDID.Text.Trim());
                    pp.AddString("BJRQ",       QuoteDate.Text.Trim());
                    pp.AddString("BJFLID",     CategoryCombo.SelectedValue.Trim());
                    pp.AddString("JGBID",      InstitutionCombo.SelectedValue.Trim());
                    pp.AddString("JGBIDS",     txtJGBIDS.Text.Trim());
                    // The base-quote checkbox travels as a "Y"/"N" string because TPageParams
                    // entries are added as text; the same encoding is used for CANEDIT.
                    pp.AddString("HSBZ",       BaseQuoteCheck.Checked ? "Y" : "N");
                    pp.AddString("BJDHQLY",    bjflXx.QuoteAcquireSource);
                    pp.AddString("TBJCLID",    bjflXx.SubstituteMaterialId);
                    pp.AddString("LBJCLID",    bjflXx.LinkedMaterialId);
                    pp.AddString("TJ",         CopperPrice.Value.ToString());
                    pp.AddString("LJ",         AluminumPrice.Value.ToString());
                    pp.AddString("JCLLX",      bjflXx.QuoteBaseMaterialType);
                    pp.AddString("LJJCLLX",    bjflXx.AccessoryMaterialType);
                    pp.AddString("BJLY",       txtBJLY.Text.Trim());
                    pp.AddString("JSBLFS",     SettlementMethod.Text.Trim());
                    pp.AddString("CPBJMRXSWS", bjflXx.ProductQuoteDecimals);
                    pp.AddString("TZCLHQ",     bjflXx.InvestMaterialFetch);
                    pp.AddString("CANEDIT",          bEdit ? "Y" : "N");
                    pp.AddString("ZDXJJCLLX",        bjflXx.MinSubMaterialType);
                    pp.AddString("JYF",              bjflXx.ProcessingFee);
                    pp.AddString("YSJDID",           BudgetNodeCombo.SelectedValue.Trim());
                    pp.AddString("GYSID",            SupplierCombo.SelectedValue.Trim());
                    pp.AddString("YFWLID",           bjflXx.OutsourcedItemId);
                    pp.AddString("BJHYF",            bjflXx.QuoteShippingFee);
                    pp.AddString("JGBTJYS",          PriceRuleText.Text.Trim());
                    // This branch passes no refresh button id, unlike the two module 100860174
                    // calls, which add RefreshCostButton.ClientID when the investment-material
                    // flag is "Y".
                    OpenModuleDialog(100860010, pp);
                }
                else
                { 
                    // dsZYJGB is filled through the ref argument, and sJGBTJYS comes from the
                    // category; both must be read before the test below, which depends on them
                    // together.
                    DataSet dsZYJGB = new DataSet();
                    String  sJGBTJYS = "";
                    XLBJDUtils.GetdsJGBYZ_JGE(InstitutionCombo.SelectedValue.Trim(), ref dsZYJGB);
                    sJGBTJYS = XLBJDUtils.GetJGBTJYSSByBJFLID(CategoryCombo.SelectedValue.Trim());

                    // The cost dialog opens only when the first table has at least one row and the
                    // rule text is exactly "1". For example, three rows with rule "0", or rule "1"
                    // with no rows, both fall through to the trace list, which needs a selected
                    // grid line.
                    if (dsZYJGB.Tables[0].Rows.Count > 0 && sJGBTJYS.Equals("1"))
                    {
                        // The parameter set is the same as in the non-IsJGEJGB branch; only the
                        // module number and the optional refresh argument differ.
                        TPageParams pp = new TPageParams();
                        pp.CallAction = TPageCallAction.ShowModal;
                        pp.UrlPath    = "XLBJD_CLCBInfo.aspx";
                        pp.AddString("BJDID",      txtBJDID.Text.Trim());
                        pp.AddString("BJRQ",       QuoteDate.Text.Trim());
                        pp.AddString("BJFLID",     CategoryCombo.SelectedValue.Trim());
                        pp.AddString("JGBID",      InstitutionCombo.SelectedValue.Trim());
                        pp.AddString("JGBIDS",     txtJGBIDS.Text.Trim());
                        pp.AddString("HSBZ",       BaseQuoteCheck.Checked ? "Y" : "N");
                        pp.AddString("BJDHQLY",    bjflXx.QuoteAcquireSource);
                        pp.AddString("TBJCLID",    bjflXx.SubstituteMaterialId);
                        pp.AddString("LBJCLID",    bjflXx.LinkedMaterialId);
                        pp.AddString("TJ",         CopperPrice.Value.ToString());
                        pp.AddString("LJ",         AluminumPrice.Value.ToString());
                        pp.AddString("JCLLX",      bjflXx.QuoteBaseMaterialType);
                        pp.AddString("LJJCLLX",    bjflXx.AccessoryMaterialType);
                        pp.AddString("BJLY",       txtBJLY.Text.Trim());
                        pp.AddString("JSBLFS",     SettlementMethod.Text.Trim());
                        pp.AddString("CPBJMRXSWS", bjflXx.ProductQuoteDecimals);
                        pp.AddString("TZCLHQ",     bjflXx.InvestMaterialFetch);
                        pp.AddString("CANEDIT",    bEdit ? "Y" : "N");
                        pp.AddString("ZDXJJCLLX",  bjflXx.MinSubMaterialType);
                        pp.AddString("JYF",        bjflXx.ProcessingFee);
                        pp.AddString("YSJDID",     BudgetNodeCombo.SelectedValue.Trim());
                        pp.AddString("GYSID",      SupplierCombo.SelectedValue.Trim());
                        pp.AddString("YFWLID",     bjflXx.OutsourcedItemId);
                        pp.AddString("BJHYF",      bjflXx.QuoteShippingFee);
                        pp.AddString("JGBTJYS",    PriceRuleText.Text.Trim());
                        // String.Equals is an ordinal, case-sensitive comparison, so only an exact
                        // "Y" passes the refresh button id; "y" or an empty flag uses the
                        // two-argument call.
                        if (bjflXx.InvestMaterialFetch.Equals("Y"))
                            OpenModuleDialog(100860174, pp, RefreshCostButton.ClientID);
                        else
                            OpenModuleDialog(100860174, pp);
                    }
                    else
                    {
                        // The trace list works on one detail line, so a SelectedIndex below zero
                        // means nothing is chosen, and the handler stops after the message without
                        // opening anything.
                        if (QuoteDetailGrid.SelectedIndex < 0)
                        {
                            ShowMessage("请选择一报价产品！");
                            return;
                        }
                        String XLXHID  = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLXHID", QuoteDetailGrid.SelectedIndex).Trim();
                        String XLGGID  = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLGGID", QuoteDetailGrid.SelectedIndex).Trim();
                        // The standard field holds an id, a pipe and a name. Split('|')[0] keeps
                        // the text before the first pipe, so "GB1|Name" gives "GB1", and a value
                        // with no pipe is kept whole after trimming.
                        String XLBZID  = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLBZID", QuoteDetailGrid.SelectedIndex).Trim().Split('|')[0].Trim();
                        String DYDJID  = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_DYDJID", QuoteDetailGrid.SelectedIndex).Trim();
                        // The line's sequence number is passed as XH and, together with BJDID,
                        // identifies the selected quote line to the list page.
                        String sSXH    = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH",     QuoteDetailGrid.SelectedIndex).Trim();

                        // Unlike the other two paths, this one sets a Title and leaves CallAction
                        // unset. It adds the selected line's model, spec, standard and voltage ids
                        // to the same category-based parameters.
                        TPageParams pp = new TPageParams();
                        pp.UrlPath     = "XLBJD_JGECBZSList.aspx";
                        pp.Title       = "表价追溯";
                        pp.AddString("BJDID",    txtBJDID.Text.Trim());
                        pp.AddString("XH",       sSXH);
                        pp.AddString("BJRQ",     QuoteDate.Text.Trim());
                        pp.AddString("BJFLID",   CategoryCombo.SelectedValue.Trim());
                        pp.AddString("JGBID",    InstitutionCombo.SelectedValue.Trim());
                        pp.AddString("JGBIDS",   txtJGBIDS.Text.Trim());
                        pp.AddString("HSBZ",     BaseQuoteCheck.Checked ? "Y" : "N");
                        pp.AddString("XLXHID",   XLXHID);
                        pp.AddString("XLGGID",   XLGGID);
                        pp.AddString("XLBZID",   XLBZID);
                        pp.AddString("DYDJID",   DYDJID);
                        pp.AddString("BJDHQLY",       bjflXx.QuoteAcquireSource);
                        pp.AddString("TBJCLID",       bjflXx.SubstituteMaterialId);
                        pp.AddString("LBJCLID",       bjflXx.LinkedMaterialId);
                        pp.AddString("TJ",            CopperPrice.Value.ToString());
                        pp.AddString("LJ",            AluminumPrice.Value.ToString());
                        pp.AddString("JCLLX",         bjflXx.QuoteBaseMaterialType);
                        pp.AddString("LJJCLLX",       bjflXx.AccessoryMaterialType);
                        pp.AddString("BJLY",          txtBJLY.Text.Trim());
                        pp.AddString("JSBLFS",        SettlementMethod.Text.Trim());
                        pp.AddString("CPBJMRXSWS",    bjflXx.ProductQuoteDecimals);
                        pp.AddString("TZCLHQ",        bjflXx.InvestMaterialFetch);
                        pp.AddString("CANEDIT",       bEdit ? "Y" : "N");
                        pp.AddString("ZDXJJCLLX",     bjflXx.MinSubMaterialType);
                        pp.AddString("JYF",           bjflXx.ProcessingFee);
                        pp.AddString("YSJDID",        BudgetNodeCombo.SelectedValue.Trim());
                        pp.AddString("GYSID",         SupplierCombo.SelectedValue.Trim());
                        pp.AddString("YFWLID",        bjflXx.OutsourcedItemId);
                        pp.AddString("BJHYF",         bjflXx.QuoteShippingFee);
                        pp.AddString("JGBTJYS",       PriceRuleText.Text.Trim());
                        // Same refresh rule as the cost-dialog call above: only an exact "Y" flag
                        // adds the refresh button's client id.
                        if (bjflXx.InvestMaterialFetch.Equals("Y"))
                            OpenModuleDialog(100860174, pp, RefreshCostButton.ClientID);
                        else
                            OpenModuleDialog(100860174, pp);
                    }
                }
            }
            else
            {
                // When CheckCLCB returns false, a smaller parameter set opens XLBJD_FBJXQList.aspx
                // through base.OpenDialog instead of a module dialog. It leaves out CANEDIT,
                // JGBIDS and the category's decimal and fee fields.
                TPageParams pp = new TPageParams();
                pp.CallAction = TPageCallAction.ShowModal;
                pp.UrlPath    = "XLBJD_FBJXQList.aspx";
                pp.AddString("BJDID",      txtBJDID.Text.Trim());
                pp.AddString("BJRQ",       QuoteDate.Text.Trim());
                pp.AddString("BJFLID",     CategoryCombo.SelectedValue.Trim());
                pp.AddString("JGBID",      InstitutionCombo.SelectedValue.Trim());
                pp.AddString("HSBZ",       BaseQuoteCheck.Checked ? "Y" : "N");
                pp.AddString("BJDHQLY",    bjflXx.QuoteAcquireSource);
                pp.AddString("TBJCLID",    bjflXx.SubstituteMaterialId);
                pp.AddString("LBJCLID",    bjflXx.LinkedMaterialId);
                pp.AddString("TJ",         CopperPrice.Value.ToString());
                pp.AddString("LJ",         AluminumPrice.Value.ToString());
                base.OpenDialog(pp);
            }
        }

        /// <summary>
        /// 产品报价下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCLCB_DropDown(object sender, EventArgs e)
        {
            // Nodes are cleared first so each drop-down rebuilds the menu; without this, every
            // opening would append a second copy of the items.
            btnMaterialCost.Nodes.Clear();
            // This is the same permission expression as in btnCLCB_Click; without edit rights no
            // items are added and the menu stays empty.
            bool bEdit = !_CurWorkFlow.ReadOnly && _CurWorkFlow.WFRights.HasRight(TWFRight.EDIT) && entity.CanEdit();
            if (bEdit)
            {
                btnMaterialCost.Nodes.Add(new gtTreeNode("WGCPBJ",    "外购产品"));
                btnMaterialCost.Nodes.Add(new gtTreeNode("WBJCPBJ",   "导出无表价产品"));
                btnMaterialCost.Nodes.Add(new gtTreeNode("WLJCPBJ",   "导出无料价产品"));
                // The import node carries the export node's key "WLJCPBJ" as a third argument. Its
                // own key "WLJCPBJ-DR" is the value btnCLCB_MenuItemClick switches on.
                btnMaterialCost.Nodes.Add(new gtTreeNode("WLJCPBJ-DR","导入", "WLJCPBJ"));
            }

            // Runs after the node list is final, including when it was left empty.
            MenuAreaUpdate();
        }

        /// <summary>
        /// 产品报价菜单选项点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        protected void btnCLCB_MenuItemClick(object sender, String value)
        {
            PricingCategoryInfo bjflXx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            //defaultGridView的check，获取选中行
            if (QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(QuoteDetailGrid.CheckedRows))
            {
                txtPLSZAll.Value = "N";
            }
            else
            {
                txtPLSZAll.Value = "Y";
            }
            // The cases match the node keys added in btnCLCB_DropDown; any other value leaves the
            // page unchanged apart from txtPLSZAll.
            switch (value)
            {
                // 外购产品计算
                case "WGCPBJ":
                    // The "Y" and "N" arguments are all that separates the external-product action
                    // from the no-table-price export; both go through the same
                    // HandleCLCBPageParams call.
                    HandleCLCBPageParams("Y");
                    break;
                // 导出无表价产品
                case "WBJCPBJ":
                    HandleCLCBPageParams("N");
                    break;
                // 导出无料价产品
                case "WLJCPBJ":
                    ExportNoMaterialPriceProducts(txtBJDID.Text.Trim());
                    break;
                // 导入无料价产品
                case "WLJCPBJ-DR":
                    ImportNoMaterialPriceProducts(txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim());
                    break;
            }
        }

        /// <summary>
        /// Queries the quote's lines whose three stored amounts are all zero, copies them into a
        /// table with display headers and writes an .xls file into the temp folder with NPOI. It
        /// then injects a script that downloads the file through a hidden iframe, or shows a
        /// message when there are no rows or writing fails.
        /// </summary>
        private void ExportNoMaterialPriceProducts(String sBJDID)
        {
            // The file name is built from the quote id, e.g. quote "Q001" gives "Q001无料价产品报价.xls",
            // and CombineTempPath places it in the temp folder.
            String sFileName = sBJDID + "无料价产品报价.xls";
            String sFullFileName = FileService.CombineTempPath(sFileName);

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            sql.Clear();
            sql.Add(" select XLXSBJDMX_XSSX,XLXSBJDMX_XH,XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID, ");
            // The || operator joins the trimmed id, a pipe and the joined name into one text
            // column. Because these are left joins, a line without a matching standard or colour
            // row is still exported.
            sql.Add(" rtrim(XLXSBJDMX_XLBZID)||'|'||rtrim(XLBZ_XLBZLXMC)  as XLBZID,");
            sql.Add(" rtrim(XLXSBJDMX_XLYSID)||'|'||rtrim(XLYSB_XLYSMC)  as XLYSID, ");
            sql.Add(" XLXSBJDMX_BJCP,");
            // JGBBJ and BZ are selected as constants, so every exported row carries a zero price
            // and a one-space remark, which the copy loop trims to empty.
            sql.Add(" XLXSBJDMX_JLDW, XLXSBJDMX_BJSL , 0 as XLXSBJDMX_JGBBJ,");
            sql.Add(" ' ' as XLXSBJDMX_BZ ");
            sql.Add(" from XLXSBJDMX ");
            sql.Add(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID  ");
            sql.Add(" left join XLYSB on XLYSB_XLYSID = XLXSBJDMX_XLYSID  ");
            sql.Add(" where 1=1 ");
            // The quote id is a bound parameter, set below, rather than text pasted into the SQL.
            // Only lines with JGBBJ, CLCB and BJDHQCLCB all equal to zero qualify.
            sql.Add(" and XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_JGBBJ=0 and XLXSBJDMX_CLCB=0 and XLXSBJDMX_BJDHQCLCB=0 ");
            sql.Add(" order by XLXSBJDMX_XSSX,XLXSBJDMX_XH ");

            sql.ParamByName("XLXSBJDMX_BJDID").Value = sBJDID;

            DataSet dsData = db.OpenDataSet(sql);

            // The column order matters because the sheet styles below address columns by letter.
            // The fourth column (D) is 规格, and the tenth to twelfth (J, K, L) are 报价数量, 料价 and 表价.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.TableName = "无料价产品报价";
            dt.Columns.Add("显示顺序", typeof(double));
            dt.Columns.Add("序号", typeof(double));
            dt.Columns.Add("型号", typeof(string));
            dt.Columns.Add("规格", typeof(string));
            dt.Columns.Add("标准", typeof(string));
            dt.Columns.Add("电压等级", typeof(string));
            dt.Columns.Add("计量单位", typeof(string));
            dt.Columns.Add("颜色", typeof(string));
            dt.Columns.Add("报价产品", typeof(string));
            dt.Columns.Add("报价数量", typeof(double));
            dt.Columns.Add("料价", typeof(double));
            dt.Columns.Add("表价", typeof(double));
            dt.Columns.Add("备注", typeof(string));
            ds.Tables.Add(dt);

            if (dsData.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                {
                    DataRow drXLZSCPMX = dt.NewRow();
                    // Values are copied as trimmed strings, and the DataTable converts them to
                    // each column's type, such as double for 显示顺序 and 序号.
                    drXLZSCPMX["显示顺序"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_XSSX"].ToString().Trim();
                    drXLZSCPMX["序号"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_XH"].ToString().Trim();
                    drXLZSCPMX["型号"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_XLXHID"].ToString().Trim();
                    drXLZSCPMX["规格"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_XLGGID"].ToString().Trim();
                    drXLZSCPMX["标准"] = dsData.Tables[0].Rows[i]["XLBZID"].ToString().Trim();
                    drXLZSCPMX["电压等级"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_DYDJID"].ToString().Trim();
                    drXLZSCPMX["计量单位"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_JLDW"].ToString().Trim();
                    drXLZSCPMX["颜色"] = dsData.Tables[0].Rows[i]["XLYSID"].ToString().Trim();
                    drXLZSCPMX["报价产品"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_BJCP"].ToString().Trim();
                    // StrToFloat converts the quantity text to a number before it is stored in the
                    // double column.
                    drXLZSCPMX["报价数量"] = CMISproConvert.StrToFloat(dsData.Tables[0].Rows[i]["XLXSBJDMX_BJSL"].ToString().Trim());
                    // Both 料价 and 表价 are read from XLXSBJDMX_JGBBJ, which the query fixes at 0, so
                    // both start at zero in the file.
                    drXLZSCPMX["料价"] = CMISproConvert.StrToFloat(dsData.Tables[0].Rows[i]["XLXSBJDMX_JGBBJ"].ToString().Trim());
                    drXLZSCPMX["表价"] = CMISproConvert.StrToFloat(dsData.Tables[0].Rows[i]["XLXSBJDMX_JGBBJ"].ToString().Trim());
                    drXLZSCPMX["备注"] = dsData.Tables[0].Rows[i]["XLXSBJDMX_BZ"].ToString().Trim();
                    ds.Tables[0].Rows.Add(drXLZSCPMX);
                }

                String strErr = "";
                NpoiSheetData sheetdata = new NpoiSheetData();
                sheetdata.ColumnStyle = new Dictionary<string, NpoiColumnStyle>();
                NpoiColumnStyle cs = new NpoiColumnStyle();
                // The "@" format marks column D (规格) as text in Excel, so spec values such as
                // "1.50" are kept as typed rather than turned into numbers.
                cs.DataFormat = "@";
                sheetdata.ColumnStyle.Add("D", cs);
                //数量
                sheetdata.ColumnType = new Dictionary<string, NpoiColumnType>();
                // J, K and L are written as numeric cells so quantity and prices can be calculated
                // on in Excel.
                sheetdata.ColumnType.Add("J", NpoiColumnType.NUMERIC);
                sheetdata.ColumnType.Add("K", NpoiColumnType.NUMERIC);
                sheetdata.ColumnType.Add("L", NpoiColumnType.NUMERIC);

                // Errors come back through the ref string, and an empty string means the file was
                // written; any other text is shown and stops the export.
                TExcelData.CreateExcel_NPOI(sFullFileName, ds, true, (NpoiCellData)null, sheetdata, ref strErr);
                if (strErr.Equals(""))
                {
                    FileInfo file = new FileInfo(sFullFileName);
                    // The download URL points at the temp-file handler with the stored file name
                    // and a fixed display name plus the file's extension, e.g. "无料价产品.xls".
                    String sDownUrl = Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/TempFileDownload.ashx?" + "TempFileName=" + file.Name + "&FileName=" + "无料价产品" + file.Extension;
                    // The script adds a zero-size div and, inside it, an iframe whose src is the
                    // download URL, so the browser fetches the file without leaving the page.
                    String str2 =
                             "var JLDCDiv = document.createElement('div');" +
                                "JLDCDiv.style.width=0;" +
                                "JLDCDiv.style.height=0;" +
                                "JLDCDiv.id = 'DivifrDownLoad'; " +
                                "var ele=document.documentElement||document.body;ele.appendChild(JLDCDiv);" +

                                "var iJLDCfrm = document.createElement('iframe');" +
                                "iJLDCfrm.id = 'iJLDCfrmDownLoad';" +
                                "iJLDCfrm.src = '" + sDownUrl + "';" +
                                "iJLDCfrm.style.width = 0;" +
                                "iJLDCfrm.style.height = 0; " +
                                   "JLDCDiv.appendChild(iJLDCfrm);";

                    // AjaxRunScript sends the script under the key "OPENJLDC" as part of the Ajax
                    // response.
                    AjaxRunScript("OPENJLDC", str2);

                }
                else
                {
                    ShowMessage(strErr);
                    return;
                }
            }
            else
            {
                // With no qualifying lines, no file is created; only the message is shown.
                ShowMessage("无记录可以导出！"); return;
            }
        }

        /// <summary>
        /// Opens DRWLJCP.aspx with the quote, category, budget node and supplier ids as name=value
        /// strings. It also passes the refresh button's client id as btnRefreshCID.
        /// </summary>
        private void ImportNoMaterialPriceProducts(String sBJDID, String sBJFLID)
        {
            OpenDialogPageTitle("DRWLJCP.aspx", "导入无料价产品",
                        "BJDID=" + sBJDID, "BJFLID=" + sBJFLID, "YSJDID=" + BudgetNodeCombo.SelectedValue.Trim(), "GYSID=" + SupplierCombo.SelectedValue.Trim(),"btnRefreshCID=" + RefreshCostButton.ClientID);
        }
        /// <summary>
        /// 材料行情按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnLJ_Click(object sender, EventArgs e)
        {
            // Opens the material market list with module 100860024. BJDRQHQJCLSX carries the
            // result of GetOption(100860000, "BJU022") as a string, along with the institution,
            // date, quote, category and acquire source.
            PricingCategoryInfo bjflXx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            TPageParams pp = new TPageParams();
            pp.CallAction = TPageCallAction.ShowModal;
            pp.UrlPath    = "../Components/N_XLXSBJ/XLBJD_CLHQList.aspx";
            pp.AddString("JGBID",  InstitutionCombo.SelectedValue.Trim());
            pp.AddString("BJRQ",   QuoteDate.Text.Trim());
            pp.AddString("BJDID",  txtBJDID.Text.Trim());
            pp.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
            pp.AddString("BJDHQLY", bjflXx.QuoteAcquireSource);
            pp.AddString("BJDRQHQJCLSX", GetOption(100860000, "BJU022"));
            OpenModuleDialog(100860024, pp);
        }

        /// <summary>
        /// 调用材料行情 下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnLJ_DropDown(object sender, EventArgs e)
        {
            PricingCategoryInfo bjflXx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            // Cleared before rebuilding, as in btnCLCB_DropDown, so repeated openings do not
            // duplicate items.
            btnPriceHistory.Nodes.Clear();
            bool bEdit = !_CurWorkFlow.ReadOnly && _CurWorkFlow.WFRights.HasRight(TWFRight.EDIT) && entity.CanEdit();
            // The adjust item needs both an exact "Y" investment-material flag and the same edit
            // permission as the cost buttons.
            if (bjflXx.InvestMaterialFetch.Equals("Y") && bEdit)
            {
                btnPriceHistory.Nodes.Add(new gtTreeNode("CLHQTZ", "调整材料行情"));
            }
            // 设置料价面板菜单
            if (bjflXx.HasQuoteAcquirePath() && CheckModule("100860044"))
            {
                btnPriceHistory.Nodes.Add(new gtTreeNode("BJDHQLJ",     "报价单行情料价追溯"));
                if (XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                    btnPriceHistory.Nodes.Add(new gtTreeNode("BJDHQLJDC", "报价单行情料价整单导出"));

                btnPriceHistory.Nodes.Add(new gtTreeNode("JGQSCL",    "价格缺失材料"));
            }

            // Runs after the node list is final, whether or not any items were added.
            MenuAreaUpdate();
        }

        #endregion

    }
}
