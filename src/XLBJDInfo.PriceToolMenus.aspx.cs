/*
 * Drives the toolbar menus of the quote form. btnLJ_MenuItemClick dispatches a menu value to a
 * dialog or an export. btnBJ_Click opens the factor-setting dialog, and btnBJ_DropDown rebuilds
 * the quote tool menu tree from category settings and factor rows. Dialogs receive the ClientIDs
 * of hidden fields and buttons so they can write results back into the page and trigger a
 * postback. btnOnlyRefresh_Click picks up a new quote id left in txtNEWBJDID and reloads the whole
 * form.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MODEL.Utility;
using BraraRia.N_MODEL.WF;
using BraraRia.N_PUBLIC;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Dispatches on the menu value, and any value not listed falls through without effect. The
        /// category info is loaded before the switch, so every case pays for that lookup, including
        /// the export and JGQSCL cases that never read it.
        /// </summary>
        protected void btnLJ_MenuItemClick(object sender, string value)
        {
            // These hold the identifiers of the selected detail row and are assigned only in the
            // BJDHQLJ case.
            string sXLXHID, sXLGGID, sXLBZID, sDYDJID, sXH;
            PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            switch (value)
            {
                // Sends the full quote context as name=value strings. The ClientIDs of
                // RefreshCostButton and txtNEWBJDID are included so the dialog can write into the
                // page. txtNEWBJDID is the field btnOnlyRefresh_Click reads to switch to another
                // quote. HSBZ is sent as "Y" or "N" from the checkbox.
                case "CLHQTZ":
                    OpenDialogPage("MaterialQuoteAdjustList.aspx", new string[]
                       { "BJFLID=" + CategoryCombo.SelectedValue.Trim(),  
                            "JGBBJBM=" + tBJFLXX.PriceBookQuoteCode,
                            "BJDHQLJBM=" + tBJFLXX.QuoteAcquirePathCode,
                            "BJBM=" + tBJFLXX.QuoteCode,
                            "BJDID=" + txtBJDID.Text.Trim(),
                            "BJRQ=" + QuoteDate.Text,
                            "JGBID=" + InstitutionCombo.SelectedValue.Trim(),
                            "JGBIDS=" + txtJGBIDS.Text.Trim(),
                            "JCLLX=" + tBJFLXX.QuoteBaseMaterialType,
                            "LJJCLLX=" + tBJFLXX.AccessoryMaterialType,
                            "BJLJJCLLX=" + tBJFLXX.QuoteAccessoryMaterialType,
                            "BJDHQLY=" + tBJFLXX.QuoteAcquireSource,
                            "ZDXJJCLLX=" + tBJFLXX.MinSubMaterialType,
                            "BJLY=" + txtBJLY.Text.Trim(),
                            "JSBLFS=" + SettlementMethod.Text.Trim(),
                            "JGBTJYS=" + PriceRuleText.Text.Trim(),
                            "btnRefreshCID=" + RefreshCostButton.ClientID,
                            "txtNEWBJDID=" + txtNEWBJDID.ClientID,
                            "HSBZ=" + (BaseQuoteCheck.Checked?"Y":"N"),
                            "TBJCLID=" + tBJFLXX.SubstituteMaterialId,
                            "LBJCLID=" + tBJFLXX.LinkedMaterialId,
                            "TJ=" + CopperPrice.Value.ToString(),
                            "LJ=" + AluminumPrice.Value.ToString(),
                            "CPBJMRXSWS=" + tBJFLXX.ProductQuoteDecimals,
                            "JYF=" + tBJFLXX.ProcessingFee,
                            "YSJDID=" + BudgetNodeCombo.SelectedValue.Trim(),
                            "GYSID=" + SupplierCombo.SelectedValue.Trim(),
                            "YFWLID=" + tBJFLXX.OutsourcedItemId,
                            "BJHYF=" + tBJFLXX.QuoteShippingFee});
                    break;
                case "BJDHQLJ":
                    // Tracing needs exactly one selected row, and SelectedIndex below zero means
                    // none. In that case the user gets a message and nothing opens.
                    if (QuoteDetailGrid.SelectedIndex < 0)
                    {
                        ShowMessage("请选择一条需要追溯的报价产品！");
                        return;
                    }
                    sXLXHID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLXHID", QuoteDetailGrid.SelectedIndex).Trim();
                    sXLGGID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLGGID", QuoteDetailGrid.SelectedIndex).Trim();
                    // The stored XLBZID can carry extra segments after a '|', and only the first
                    // one is kept, trimmed. For example, "A1 | X" becomes "A1".
                    sXLBZID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLBZID", QuoteDetailGrid.SelectedIndex).Trim().Split('|')[0].Trim();
                    sDYDJID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_DYDJID", QuoteDetailGrid.SelectedIndex).Trim();
                    sXH = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid.SelectedIndex).Trim();
                    // Editing is allowed in the dialog only when all three conditions hold: the
                    // workflow is not read-only, the user has the Edit right, and the entity
                    // allows editing. The result is passed as CANEDIT "Y" or "N".
                    bool tCanEdit = !_CurWorkFlow.ReadOnly && _CurWorkFlow.WFRights.HasRight(TWFRight.Edit) && entity.CanEdit();

                    TPageParams tParams = new TPageParams();
                    // The institution check selects which of the two trace list pages is opened.
                    // Every parameter added below is the same for both pages.
                    if (XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                        tParams.UrlPath = "XLBJD_JGECBZSList.aspx"; 
                    else
                        tParams.UrlPath = "XLBJD_CBZSList.aspx";
                    tParams.Title = "报价单行情料价追溯";
                    tParams.AddString("BJDID", txtBJDID.Text.Trim());
                    tParams.AddString("XH", sXH);
                    tParams.AddString("BJRQ", QuoteDate.Text.Trim());
                    tParams.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
                    tParams.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
                    tParams.AddString("JGBIDS", txtJGBIDS.Text.Trim());
                    tParams.AddString("HSBZ", BaseQuoteCheck.Checked ? "Y" : "N");
                    tParams.AddString("XLXHID", sXLXHID);
                    tParams.AddString("XLGGID", sXLGGID);
                    tParams.AddString("XLBZID", sXLBZID);
                    tParams.AddString("DYDJID", sDYDJID);
                    tParams.AddString("BJDHQLY", tBJFLXX.QuoteAcquireSource);
                    tParams.AddString("TBJCLID", tBJFLXX.SubstituteMaterialId);
                    tParams.AddString("LBJCLID", tBJFLXX.LinkedMaterialId);
                    tParams.AddString("TJ", CopperPrice.Value.ToString());
                    tParams.AddString("LJ", AluminumPrice.Value.ToString());
                    tParams.AddString("JCLLX", tBJFLXX.QuoteBaseMaterialType);
                    tParams.AddString("LJJCLLX", tBJFLXX.AccessoryMaterialType);
                    tParams.AddString("BJLY", txtBJLY.Text.Trim());
                    tParams.AddString("JSBLFS", SettlementMethod.Text.Trim());
                    tParams.AddString("CPBJMRXSWS", tBJFLXX.ProductQuoteDecimals);
                    tParams.AddString("TZCLHQ", tBJFLXX.InvestMaterialFetch);
                    tParams.AddString("CANEDIT", tCanEdit ? "Y" : "N");
                    tParams.AddString("ZDXJJCLLX", tBJFLXX.MinSubMaterialType);
                    tParams.AddString("JYF", tBJFLXX.ProcessingFee);
                    tParams.AddString("YSJDID", BudgetNodeCombo.SelectedValue.Trim());
                    tParams.AddString("GYSID", SupplierCombo.SelectedValue.Trim());
                    tParams.AddString("YFWLID", tBJFLXX.OutsourcedItemId);
                    tParams.AddString("BJHYF", tBJFLXX.QuoteShippingFee);
                    tParams.AddString("JGBTJYS", PriceRuleText.Text.Trim());
                    // Only when InvestMaterialFetch is "Y" does the dialog get the refresh
                    // button's ClientID. Otherwise it is opened with no callback, so closing it
                    // leaves the form as it was.
                    if (tBJFLXX.InvestMaterialFetch.Equals("Y"))
                        OpenModuleDialog(100860174, tParams, RefreshCostButton.ClientID);
                    else
                        OpenModuleDialog(100860174, tParams);
                    break;
                case "BJDHQLJDC":
                    // The export returns at once instead of breaking out of the switch. Nothing
                    // follows the switch, so the outcome is the same.
                    ExportQuoteMaterialCost();
                    return;
                case "JGQSCL":
                    // The missing-price material list needs only the quote id and a title.
                    OpenModuleDialogPage(100860174, "../Components/N_XLXSBJ/XLBJD_JGQSCLList.aspx", new string[]{
                        "Title=价格缺失材料",
                        "BJDID="+txtBJDID.Text.Trim()
                    });
                    break;
            }
        }
        protected void btnOnlyRefresh_Click(object sender, System.EventArgs e)
        {
            // A dialog may have left a new quote id in the hidden field. It becomes the current id
            // and is then cleared, so a later refresh does not switch quotes again.
            if (!string.IsNullOrEmpty(txtNEWBJDID.Value))
            {
                txtBJDID.Text = txtNEWBJDID.Value;
                txtNEWBJDID.Value = "";
            }
            // The record is reloaded first. Form values, control state, combo items and both
            // update areas are then rebuilt in this order.
            LoadRecord();
            RefreshForm();
            SetControlState();
            SetComboxItems();
            MenuAreaUpdate();
            this.FormAreaUpdate();
        }
        protected void btnBJ_Click(object sender, System.EventArgs e)
        {
            PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            // PLSZAll is "N" only when the grid is in checkbox mode and at least one row is
            // checked. In every other case it is "Y".
            if (this.QuoteDetailGrid.CheckBox && !string.IsNullOrEmpty(this.QuoteDetailGrid.CheckedRows))
            {
                txtPLSZAll.Value = "N";
            }
            else
            {
                txtPLSZAll.Value = "Y";
            }
            // These three fields receive results from the dialog through their ClientIDs. They are
            // cleared before opening so values from an earlier run are not picked up.
            this.UpwardRateField.Value = "";
            this.DownwardRateField.Value = "";
            this.txtPLSZYZList.Value = "";

            TPageParams tParams = new TPageParams();
            tParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_MX_YZSInfo.aspx";
            // The factor lists are fetched from the category only while BjdFactorBox is empty.
            // After the first fill, later clicks reuse the values already in the text boxes.
            if (BjdFactorBox.Text.Trim().Equals(""))
            {
                Dictionary<string, string> dict = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                BjdFactorBox.Text = dict["BJDYZ"];
                txtTJYSList.Text = dict["TJYSList"];
                txtYZWPIDList.Text = dict["YZWPIDList"];
                txtReadOnlyYZ.Text = dict["ReadOnlyYZ"];
                txtZDWPIDList.Text = dict["ZDWPIDList"];
                ApprovalFactorIdBox.Text = dict["PFYZ"];
                BomFactorBox.Text = dict["BTYZ"];
                SalesAmountBox.Text = dict["XSJEYZ"];


            }
            tParams.AddString("JGBBJBM", tBJFLXX.PriceBookQuoteCode);
            tParams.AddString("YZWPIDList", txtYZWPIDList.Text.Trim());
            tParams.AddString("ReadOnlyYZ", txtReadOnlyYZ.Text.Trim());
            tParams.AddString("ZDWPIDList", txtZDWPIDList.Text.Trim());
            tParams.AddString("WPID", txtWPID.Value.Trim());
            tParams.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
            tParams.AddString("PLSZAll", this.txtPLSZAll.Value);
            // The dialog gets ClientIDs instead of values for these fields and for
            // btnRefreshBJPLTJ, so it can write its results back and trigger that button.
            tParams.AddString("txtBJSFCID", this.UpwardRateField.ClientID);
            tParams.AddString("txtBJXFCID", this.DownwardRateField.ClientID);
            tParams.AddString("txtPLSZYZListCID", this.txtPLSZYZList.ClientID);
            tParams.AddString("txtPLSZAllCID", this.txtPLSZAll.ClientID);
            tParams.AddString("btnRefreshBJPLTJ", this.btnRefreshBJPLTJ.ClientID);


            OpenDialog(tParams);
        }
        /// <summary>
        /// Rebuilds the quote tool menu from scratch. Node ids are the values a menu click later
        /// reports, and the optional third argument of gtTreeNode names the parent node.
        /// </summary>
        protected void btnBJ_DropDown(object sender, System.EventArgs e)
        {
            PricingCategoryInfo tBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            TDatabase dbInfo = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder commInfo = new SqlBuilder(dbInfo);
            DataSet commDset = null;

            string sZDWPIDList = txtZDWPIDList.Text.Trim();
            string sCurWPID = txtWPID.Value.Trim();
            string sReadOnly = this.txtReadOnlyYZ.Text.Trim();
            string[] sReadOnlyArr2 = sReadOnly.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] sReadOnlyArr = this.txtZDWPIDList.Text.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Clearing first keeps repeated calls from duplicating nodes.
            quoteToolButton.Nodes.Clear();
            // Options are matched with a comma on each side, so the string is expected to start
            // and end with a comma. For example, ",BJXF,BJSF," enables both float items but not
            // the rounding item.
            string sPLTJBJ = XLBJDUtils.GetPLTJKXX();
            quoteToolButton.Nodes.Add(new gtTreeNode("BJPLTJ", "按型号电压筛选明细"));
            // Table price adjustment is offered only when the JGBBJ column is visible and editable
            // and the category's InvestQuoteVersion is not "Y".
            if (QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").Visible && !QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly && !tBJFLXX.InvestQuoteVersion.Equals("Y"))
                quoteToolButton.Nodes.Add(new gtTreeNode("JGBBJTZ", "表价调整"));
            if (sPLTJBJ.Contains(",BJSSWR,"))
                quoteToolButton.Nodes.Add(new gtTreeNode("0", "报价四舍五入"));
            quoteToolButton.Nodes.Add(new gtTreeNode("BJSL", "报价数量"));
            quoteToolButton.Nodes.Add(new gtTreeNode("BJSD", "报价锁定"));
            quoteToolButton.Nodes.Add(new gtTreeNode("BJSD-SD", "锁定", "BJSD"));
            quoteToolButton.Nodes.Add(new gtTreeNode("BJSD-JS", "解锁", "BJSD")); 

            string sBJFLID = CategoryCombo.SelectedValue.Trim();
            string sBJJCLLX = "", sXSTZCPBJ = "";
            string sLJJCLLX = "";
            //报价设置

            commInfo.Clear();
            // Reads the category's settings row and skips rows whose TYBZ is "Y", with NULL
            // counting as "N". If no row comes back, the three strings stay empty and the YXJBJ
            // item is not added.
            commInfo.Add("select XLXSBJFL_BJJCLLX,XLXSBJFL_XSTZCPBJ,XLXSBJFL_LJJCLLX,XLXSBJFL_XSYXJ from XLXSBJFL where XLXSBJFL_BJFLID = :pBJFLID  and ISNULL(XLXSBJFL_TYBZ,'N') <>'Y' ");

            commInfo.ParamByName("pBJFLID").Value = sBJFLID;
            commDset = dbInfo.OpenDataSet(commInfo);

            if (commDset != null && commDset.Tables.Count > 0 && commDset.Tables[0].Rows.Count > 0)
            {
                sBJJCLLX = commDset.Tables[0].Rows[0]["XLXSBJFL_BJJCLLX"].ToString().Trim();
                sXSTZCPBJ = commDset.Tables[0].Rows[0]["XLXSBJFL_XSTZCPBJ"].ToString().Trim();
                sLJJCLLX = commDset.Tables[0].Rows[0]["XLXSBJFL_LJJCLLX"].ToString().Trim();

                if (commDset.Tables[0].Rows[0]["XLXSBJFL_XSYXJ"].ToString().Trim().Equals("Y")) {
                    quoteToolButton.Nodes.Add(new gtTreeNode("YXJBJ", "按意向价报价"));
                }
            }
            if (sPLTJBJ.Contains(",BJXF,"))
                quoteToolButton.Nodes.Add(new gtTreeNode("BJXF", "报价下浮%"));
            if (sPLTJBJ.Contains(",BJSF,"))
                quoteToolButton.Nodes.Add(new gtTreeNode("BJSF", "报价上浮%"));
            if (commDset != null && commDset.Tables.Count > 0 && commDset.Tables[0].Rows.Count > 0)
            {
                // The table price difference item needs both a non-empty BJJCLLX and XSTZCPBJ
                // equal to "Y". The material price item needs only a non-empty LJJCLLX.
                if (!sBJJCLLX.Equals("") && sXSTZCPBJ.Equals("Y"))
                {
                    quoteToolButton.Nodes.Add(new gtTreeNode("BJJCLLX", "表价价差率%"));
                }
                if (!sLJJCLLX.Equals(""))
                {
                    quoteToolButton.Nodes.Add(new gtTreeNode("LJJCLLX", "料价价差率%"));
                }
            }
            if (XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim()).XSCPBJXJChecked())
                quoteToolButton.Nodes.Add(new gtTreeNode("BJXJ", "产品报价限价"));
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).WholesaleQuotePrice == "Y")
            {
                quoteToolButton.Nodes.Add(new gtTreeNode("PFJE", "盘具金额"));
            }
            // The key holds at least two '|' segments, and the second one is used as the menu
            // text. For example, "K1|Label" gives a node with text "Label" and a child "查看" under
            // it.
            if (!XLBJDUtils.GetClassBasicOrderKey(sBJFLID).Equals(""))
            {
                quoteToolButton.Nodes.Add(new gtTreeNode("BJBZPFYZID", XLBJDUtils.GetClassBasicOrderKey(sBJFLID).Split('|')[1]));
                quoteToolButton.Nodes.Add(new gtTreeNode("BJBZPFYZIDCK", "查看", "BJBZPFYZID"));
            }
            if (!XLBJDUtils.GetClassFinishedProductOrderKey(sBJFLID).Equals(""))
            {
                quoteToolButton.Nodes.Add(new gtTreeNode("BJCPWJPFYZID", XLBJDUtils.GetClassFinishedProductOrderKey(sBJFLID).Split('|')[1]));
            }
            if(!XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim()).SimplifiedReportUserId.Equals(""))
            {
                // The node is added only when SimplifiedReportUserId is set. Its text is the fixed
                // label unless SimplifiedReportCode is non-blank.
                string linkname = "截面比公式";
                if(!string.IsNullOrEmpty(tBJFLXX.SimplifiedReportCode.Trim()))
                    linkname = tBJFLXX.SimplifiedReportCode.Trim();
                quoteToolButton.Nodes.Add(new gtTreeNode("JMBGS", linkname));
            }
            int iTZYZCols = 0;
            commInfo.Clear();
            // Selects the category's factors joined with their BJD definitions. SY is 1 when TJYS
            // is a single space or BCYTJ is "Y", and 2 otherwise. Ordering by SY first puts all
            // SY-1 factors ahead of SY-2 factors, then by XSXH and YZID. Rows from the two listed
            // TJMDID values are excluded.
            commInfo.Add("select XLXSBJFLYZ_YZID,XLXSTZYZ_YZMC,XLXSTZYZ_JJFS,XLXSTZYZ_TJYS,XLXSTZYZ_TJMDID, ");
            commInfo.Add(" case when (XLXSTZYZ_TJYS=' ' or isnull(XLXSTZYZ_BCYTJ,'N') = 'Y' ) then 1 else 2 end as SY");
            commInfo.Add(" from XLXSBJFLYZ");
            commInfo.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=XLXSBJFLYZ_YZID");
            commInfo.Add(" where XLXSBJFLYZ_BJFLID=:pBJFLID");
            commInfo.Add(" and (isnull(XLXSTZYZ_YZZZD, 'N')='N' or    ");
            // A factor with YZZZD "Y" is kept only if its ZDWPIDLIST is non-blank and does not
            // contain the current WPID. Factors with YZZZD "N" or NULL are always kept.
            commInfo.Add("                       ( isnull(XLXSTZYZ_YZZZD, 'N')='Y' and isnull(XLXSTZYZ_ZDWPIDLIST,' ')<>' ' and ','||rtrim(isnull(XLXSTZYZ_ZDWPIDLIST,' '))||',' not like :pCurWPID )  ");
            commInfo.Add("       )   ");
            commInfo.Add(" and XLXSTZYZ_TJMDID <> 100860124 and XLXSTZYZ_TJMDID <> 100860162 ");
            commInfo.Add(" order by SY,XLXSTZYZ_XSXH,XLXSTZYZ_YZID");

            commInfo.ParamByName("pBJFLID").Value = sBJFLID;
            // The list is wrapped in commas on the SQL side and the WPID on this side, so only
            // whole ids match. For example, WPID 7 and list "3,7" give ",3,7," LIKE "%,7,%", which
            // matches, so that factor is left out.
            commInfo.ParamByName("pCurWPID").Value = "%," + sCurWPID + ",%";
            commDset = dbInfo.OpenDataSet(commInfo);

            int i = 0;
            AdjustmentRuleInfo tTZYZ = null;
            for (; i < commDset.Tables[0].Rows.Count; i++)
            {
                string sYZID = commDset.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim();
                string sYZMC = commDset.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim();
                string sJJFS = commDset.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                string sTJYS = commDset.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim();
                string sID = sYZID;


                // A factor gets a menu entry only if its grid column "TZYZ_" + id is visible.
                if (QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sYZID).Visible)
                {
                    int iYZID = CMISproConvert.StrToInt(commDset.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim());
                    if (iYZID != 100860071 && iYZID != 100860080)
                        iTZYZCols++;

                    string sMenuText = sYZMC;
                    // For JD, KD, DD and MD the text gets a "(%)" suffix. For JJ it gets "(元)",
                    // but only when the factor's ConditionType is "1", which needs an extra lookup
                    // per factor.
                    if (sJJFS.Equals("JD") || sJJFS.Equals("KD")
                        || sJJFS.Equals("DD") || sJJFS.Equals("MD"))
                    {
                        sMenuText += "(%)";
                    }
                    else if (sJJFS.Equals("JJ"))
                    {
                        tTZYZ = XLBJDUtils.GetYZXXByYZID(sYZID);
                        if (tTZYZ.ConditionType == "1")
                            sMenuText += "(元)";
                    }

                    if (sYZMC == "资金比例")
                    {
                        // The factor named 资金比例 gets a single node whose id carries a "ZJBL|"
                        // prefix.
                        quoteToolButton.Nodes.Add(new gtTreeNode("ZJBL|" + sYZID, sMenuText));
                    }
                    else
                    {
                        // An SY-2 factor that is not type C becomes a "Root|id" parent with
                        // children. There is a reset child, added only if TJYS is non-empty, whose
                        // id packs the factor id, menu text and TJYS separated by '|', and a clear
                        // child with id "CL" + factor id.
                        if (commDset.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("2")
                            && !commDset.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("C"))
                        {
                            quoteToolButton.Nodes.Add(new gtTreeNode("Root|" + sYZID, sMenuText));
                            if (!string.IsNullOrEmpty(sTJYS))
                            {
                                quoteToolButton.Nodes.Add(new gtTreeNode("CZ|" + sYZID + "|" + sMenuText + "|" + sTJYS, "重置", "Root|" + sYZID));
                            }
                            sID = "CL" + sID;
                            quoteToolButton.Nodes.Add(new gtTreeNode(sID, "清空", "Root|" + sYZID));
                        }
                        else if (commDset.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("C"))
                        {
                            // A type C factor becomes a single "BJD_" + id node when CheckModule
                            // passes. Otherwise it gets the same parent, reset and clear structure
                            // as above, but only when its SY is 2.
                            if (CheckModule("100860072"))
                            {
                                sID = "BJD_" + sID;
                                quoteToolButton.Nodes.Add(new gtTreeNode(sID, sMenuText));
                            }
                            else
                            {
                                if (commDset.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("2"))
                                {
                                    quoteToolButton.Nodes.Add(new gtTreeNode("Root|" + sYZID, sMenuText));
                                    if (!string.IsNullOrEmpty(sTJYS))
                                    {
                                        quoteToolButton.Nodes.Add(new gtTreeNode("CZ|" + sYZID + "|" + sMenuText + "|" + sTJYS, "重置", "Root|" + sYZID));
                                    }
                                    sID = "CL" + sID;
                                    quoteToolButton.Nodes.Add(new gtTreeNode(sID, "清空", "Root|" + sYZID));
                                }
                            }
                        }
                        else
                        {
                            // Any other visible factor becomes a single node whose id is the plain
                            // factor id.
                            quoteToolButton.Nodes.Add(new gtTreeNode(sYZID, sMenuText));
                        }
                    }
                }
            }
            // Pushes the rebuilt menu tree to the page.
            MenuAreaUpdate();
        }
    }
}
