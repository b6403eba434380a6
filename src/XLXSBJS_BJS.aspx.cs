/*
 * Sets the enabled, visible, width and colour state of the quote page's controls each time the
 * base page asks for a control-state refresh. It runs the base logic, applies workflow form
 * rights, then layers rules driven by ControlState, the current workflow step, whether the user is
 * in the workflow's awaiter list, module activation checks and quote configuration records.
 * Several controls are assigned more than once, so the last assignment in the method wins. It ends
 * by colouring links from their final Enabled values and setting customer captions from whether
 * cbxKHID is visible.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.User;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL.Page;
using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.TWorkflow.OPClass;
using System.Drawing;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 运行时
        /// <summary>
        /// 根据窗口状态设置控件
        /// </summary>
        protected override void SetControlState()
        {
            // The base call runs first so every assignment below overrides whatever the base page
            // set.
            base.SetControlState();
            if (ControlState == TControlState.Open || ControlState == TControlState.Browse)
            {
                // Workflow form rights are applied only when opening or browsing; in other states
                // the controls keep the values from the base call until the rules below change
                // them.
                _CurWorkFlow.SetFormRights(this.Page, _CurWorkFlow.GetWFID("XLXSBJ_BJD"), ControlState);
            }

            // The pager starts hidden but enabled; only the Edit branch below makes it visible.
            pgBar.Visible = false;
            pgBar.Enabled = true;

            //修改明细总数
            if (ControlState == TControlState.Edit)
            {
                pgBar.Visible = true;
                // SetRecordCount receives the quote id together with every detail filter value
                // held on the page.
                SetRecordCount(pgBar, txtBJDID.Text, txtXSSXFilter.Value, txtXLXHIDFilter.Value, txtXLGGIDFilter.Value,
                    txtXLBZIDFilter.Value, txtDYDJIDFilter.Value, txtXLYSIDFilter.Value, txtBJCPFilter.Value,
                    txtJGBBJFilter.Value, MinPriceFilter.Value, txtCPMLFilter.Value, ParentCategoryFilter.Value, txtBZFilter.Value);
            }
            else
            {
                pgBar.Visible = false;
            }

            // Both tests compare against Edit, so the AI button is enabled only in Edit state; its
            // visibility is decided separately further down.
            if (ControlState != TControlState.Edit && ControlState != TControlState.Edit)
            {
                btnAIZXQK.Enabled = false;
            }
            else
            {
                btnAIZXQK.Enabled = true;
            }

            // Inserting at a chosen row position is turned off while IsFilterState reports a
            // filtered view, and turned back on otherwise.
            if (IsFilterState())
            {
                QuoteDetailGrid.CanInsertAtIndex = false;
            }
            else
            {
                QuoteDetailGrid.CanInsertAtIndex = true;

            }
            // These header fields are locked in every state, and nothing later in this method
            // enables them again.
            cbxKHID.Enabled = false;
            TotalAmount.Enabled = false;
            TotalQuantity.Enabled = false;
            ProfitRate.Enabled = false;
            txtBJDID.Enabled = false;
            AttachmentCountBox.Enabled = false;
            txtWHR.Enabled = false;
            datWHSJ.Enabled = false;
            txtLCZT.Enabled = false;
            txtYSFY.Enabled = false;

            // One database handle and one SqlBuilder are shared by the queries below, so each use
            // calls Clear before adding new SQL.
            TDatabase database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlMaster = new SqlBuilder(database);

            // The step id for the current workflow instance is mapped to a step code, which is
            // then compared with fixed codes below.
            string bzType = _CurWorkFlow.GetWPID(WorkFlowId, WorkFlowInst);
            string BDZT = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetBZSWID("XLXSBJ_BJD", bzType);

            // The user id is wrapped in commas so Contains matches a whole entry of a
            // comma-separated awaiter list: user 12 matches ",5,12,30," but not ",112,".
            string DBUserid = "," + CurSession.UserId.Trim() + ",";

            // The detail-operation button can be enabled only in Edit, at step "0010", and only
            // when the user appears in txtAWAITER; codes "ZZZZ" and "ZZZY" and every other step
            // leave it disabled.
            if (ControlState == TControlState.Edit && !BDZT.Trim().Equals("ZZZZ") && !BDZT.Trim().Equals("ZZZY"))
            {
                if (BDZT.Equals("0010"))//编制
                {
                    btnMXOper.Enabled = txtAWAITER.Value.Trim().Contains(DBUserid);
                }
                else
                {
                    btnMXOper.Enabled = false;//明细操作不可用
                }
            }
            else
            {
                btnMXOper.Enabled = false;//明细操作不可用
            }
            // When CheckLL returns false, btnQuoteEntry is not touched here. When it returns true,
            // the button needs Edit state and at least one detail row.
            if (CheckLL())
            {
                #region 编制联络
                if (ControlState == TControlState.Edit)
                {
                    if (QuoteDetailGrid.RowCount <= 0)
                    {
                        btnQuoteEntry.Enabled = false;
                    }
                    else
                    {
                        btnQuoteEntry.Enabled = true;
                    }
                }
                else
                {
                    btnQuoteEntry.Enabled = false;
                }
                #endregion
            }

            // Same rule as the quote-entry button: handled only when CheckCLCB passes, and then it
            // needs Edit state and at least one detail row.
            if (CheckCLCB())
            {
                #region 处理成本
                if (ControlState == TControlState.Edit)
                {
                    if (QuoteDetailGrid.RowCount <= 0)
                    {
                        btnMaterialCost.Enabled = false;
                    }
                    else
                    {
                        btnMaterialCost.Enabled = true;
                    }
                }
                else
                {
                    btnMaterialCost.Enabled = false;
                }
                #endregion
            }

            // A new quote cannot change its category, institution or quote date. Once detail rows
            // exist, the pricing basis (base quote, metal prices, payment term, bill type) is
            // locked as well.
            if (ControlState == TControlState.Add)
            {

                CategoryCombo.Enabled = false;
                InstitutionCombo.Enabled = false;
                // PriceBookAdjustRule is matched as a substring, so a rule value of "2" or "12"
                // both lock the sales area.
                if (XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim()).PriceBookAdjustRule.Contains("2"))
                    SalesAreaCombo.Enabled = false;
                QuoteDate.Enabled = false;

                if (QuoteDetailGrid.RowCount > 0)
                {

                    BaseQuoteCheck.Enabled = false;
                    CopperPrice.Enabled = false;
                    AluminumPrice.Enabled = false;
                    PaymentTermCombo.Enabled = false;
                    BillTypeComboBox.Enabled = false;

                    // Wrapping B in commas matches only a whole list entry: ",A,B," locks the
                    // sales unit, while ",AB," does not.
                    if (txtTJYSList.Text.Trim().Contains(",B,"))
                    {
                        SalesUnitComboBox.Enabled = false;
                    }
                }


            }

            // In Browse the base-quote check is always locked, whatever the base call set.
            if (ControlState == TControlState.Browse)
                BaseQuoteCheck.Enabled = false;

            // This category check runs after the Add block and disables the copper price and
            // aluminium price whatever state was set above.
            if (CMISproDataBase.ExistsRecord("DBERP",
                string.Format("SELECT 1 FROM XLXSBJFL WHERE XLXSBJFL_BJFLID = '{0}' AND XLXSBJFL_MXBH = 'JGB'",
                CategoryCombo.SelectedValue.Trim().Replace("'", "''"))))
            {
                // These two assignments run after the Add block, so a category that matches the
                // query disables both prices in any state.
                CopperPrice.Enabled = false;
                AluminumPrice.Enabled = false;
            }

            // The price-history button defaults to off. It is switched on only when CheckLJ passes
            // in Edit, and the workflow check further down can still switch it off.
            btnPriceHistory.Enabled = false;

            if (CheckLJ())
            {
                if (ControlState == TControlState.Edit)
                {
                    btnPriceHistory.Enabled = true;
                }
            }

            System.Data.DataSet dsCheck;
            #region 项目名称
            //项目名称
            if (N_MISPRO.TableCache.DSActiveModule.IsActiveModule(100956005))
            {
                // The project box width gives way to the region combos: 354 px with none, 234 px
                // with province and city, 174 px when the county combo is also shown.
                txtXM.Width = Unit.Pixel(234);
                cbxKHSZDPRO.Visible = true;
                cbxKHSZDCITY.Visible = true;

                sqlMaster.Clear();
                sqlMaster.Add(" select 1 from XLXSBJDQYFZB  left join XZQH on XZQH_XZQHID = XLXSBJDQYFZB_XZQHID  ");
                // isnull turns a NULL county into a single space, and SQL Server ignores trailing
                // spaces when comparing, so NULL, empty and blank counties are all excluded. The
                // county combo appears only if some region row has a real county.
                sqlMaster.Add(" where isnull(XZQH_COUNTY,' ') <> ' ' ");
                dsCheck = database.OpenDataSet(sqlMaster);
                if (dsCheck.Tables[0].Rows.Count > 0)
                {
                    cbxKHSZDCOUNTY.Visible = true;
                    txtXM.Width = Unit.Pixel(174);
                }
                else
                {
                    cbxKHSZDCOUNTY.Visible = false;
                    txtXM.Width = Unit.Pixel(234);
                }
            }
            else
            {
                txtXM.Width = Unit.Pixel(354);
                cbxKHSZDPRO.Visible = false;
                cbxKHSZDCITY.Visible = false;
                cbxKHSZDCOUNTY.Visible = false;
            }
            #endregion

            // The automatic-analysis button is shown only when CheckModule passes; its Enabled
            // value is set later from the Edit state.
            if (CheckModule("100860068"))
            {
                btnZDFX.Visible = true;
            }
            else
            {
                btnZDFX.Visible = false;
            }

            // The AI button is hidden first and shown only when its module check passes.
            btnAIZXQK.Visible = false;
            //AI智能按钮
            if (CheckModule("102849002"))
            {
                btnAIZXQK.Visible = true;
            }

            btnBJCPJX.Visible = false;
            if (CheckModule("100860140"))
            {
                btnBJCPJX.Visible = true;
            }




            // The project links start hidden with the plain label showing; only the Edit branch
            // can swap them.
            linkXM.Visible = false;
            linkXMMH.Visible = false;
            lblXM.Visible = true;

            // In Edit, the budget node and supplier are locked. In every other state they are
            // unlocked and the referrer label colour and tooltip are reset.
            if (ControlState == TControlState.Edit)
            {
                BudgetNodeCombo.Enabled = false;
                SupplierCombo.Enabled = false;

                // CustomerSource decides where the customer's salesperson is read. "KH" reads
                // KH_TXY and "KHXX" reads KHXX_FZR, each matched by name against CustomerCode.
                // Only the first row is used, and any other source value skips the lookup.
                QuoteSettings ZXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (ZXSBJPZXX.CustomerSource == "KH")
                {
                    sqlMaster.Clear();
                    sqlMaster.Add(" select KH_TXY from KH where KH_MC = :pMC ");
                    sqlMaster.ParamByName("pMC").Value = CustomerCode.Text.Trim();
                    dsCheck = database.OpenDataSet(sqlMaster);
                    if (dsCheck.Tables[0].Rows.Count > 0)
                    {
                        string textStr = dsCheck.Tables[0].Rows[0][0].ToString().Trim();

                        // The label is flagged red only when both the chosen referrer and the
                        // stored salesperson are non-blank and differ. If either is blank, the
                        // label is left as it was.
                        if (!ReferrerCombo.SelectedValue.Trim().Equals(textStr) && !textStr.Equals("") && !ReferrerCombo.SelectedValue.Trim().Equals(""))
                        {
                            lblTXY.ForeColor = Color.Red;
                            lblTXY.ToolTip = "客户销售员：" + textStr;
                        }

                    }
                }
                else if (ZXSBJPZXX.CustomerSource == "KHXX")
                {
                    sqlMaster.Clear();
                    sqlMaster.Add(" select KHXX_FZR from KHXX where KHXX_MC = :pKHXX_MC ");
                    sqlMaster.ParamByName("pKHXX_MC").Value = CustomerCode.Text.Trim();
                    dsCheck = database.OpenDataSet(sqlMaster);
                    if (dsCheck.Tables[0].Rows.Count > 0)
                    {
                        string textStr = dsCheck.Tables[0].Rows[0][0].ToString().Trim();

                        // Same mismatch rule as the KH branch, applied to the salesperson read
                        // from KHXX.
                        if (!ReferrerCombo.SelectedValue.Trim().Equals(textStr) && !textStr.Equals("") && !ReferrerCombo.SelectedValue.Trim().Equals(""))
                        {
                            lblTXY.ForeColor = Color.Red;
                            lblTXY.ToolTip = "客户销售员：" + textStr;
                        }

                    }
                }

                //选择了关联项目
                if (!txtXMID.Value.Trim().Equals("") || ZXSBJPZXX.ProjectFileLinkMode == "Y")
                {
                    // The project links replace the label when a project id is set or when
                    // ProjectFileLinkMode is "Y", even if no project has been chosen.
                    linkXM.Visible = true;
                    linkXMMH.Visible = true;
                    linkXM.Enabled = true;
                    lblXM.Visible = false;
                }

            }
            else
            {
                BudgetNodeCombo.Enabled = true;
                SupplierCombo.Enabled = true;

                lblTXY.ForeColor = Color.Black;
                lblTXY.ToolTip = "";
            }

            // SetHQJCL is called after the Edit rules and before the change-detail check below, so
            // any button it sets can still be overwritten there.
            SetHQJCL();

            // Single quotes in the quote id are doubled because the id is put directly into the
            // SQL text; for example O'Neil becomes O''Neil.
            string sqlcundf = string.Format("select  top 1 XLXSBJDBDMX_BJDID from XLXSBJDBDMX "
                                                                    + "where XLXSBJDBDMX_BJDID = '{0}' "
                                                                    + "and XLXSBJDBDMX_BDBZ <> '0' ",
                                                                    txtBJDID.Text.Trim().Replace("'", "''"));

            // If this quote has any XLXSBJDBDMX row whose BDBZ is not '0', the three detail
            // buttons are forced off regardless of the earlier rules.
            if (CMISproDataBase.ExistsRecord("DBERP", sqlcundf))
            {
                btnMXOper.Enabled = false;
                btnPriceHistory.Enabled = false;
                quoteToolButton.Enabled = false;
            }
            else
            {
                // This test reads the workflow's Awaiter string with the untrimmed user id, while
                // the step-"0010" test above read txtAWAITER with a trimmed id.
                quoteToolButton.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

                // The earlier result is combined with AND, so this line can only keep the button
                // enabled or disable it, never enable it.
                btnMXOper.Enabled = btnMXOper.Enabled && ControlState == TControlState.Edit
                    && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

                btnPriceHistory.Enabled = btnPriceHistory.Enabled && ControlState == TControlState.Edit;

            }

            // The same three-part rule (Edit state, user in Awaiter, Master.CanEdit) is written
            // out for each of these controls, so changing the rule means editing every copy.
            btnBJCPJX.Enabled = ControlState == TControlState.Edit
                    && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            CopperLink.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            AluminumLink.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            lblJGBID.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            linkSYDWID.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            linkFKQXNR.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            lblPJLX.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            lblZJE.Enabled = ControlState == TControlState.Edit
                && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit;

            // These labels use the opposite set of states: they are enabled in Open, Add and
            // Browse, and disabled in Edit and every other state.
            lblFKSM.Enabled = ControlState == TControlState.Open
                || ControlState == TControlState.Add
                || ControlState == TControlState.Browse;

            lblBZ.Enabled = ControlState == TControlState.Open
                || ControlState == TControlState.Add
                || ControlState == TControlState.Browse;

            ZlgzclsButton.Enabled = ControlState == TControlState.Edit;
            lblBJDID.Enabled = ControlState == TControlState.Edit;
            btnZDFX.Enabled = ControlState == TControlState.Edit;
            btnBJFK.Enabled = ControlState == TControlState.Edit;
            lblFKQXTJB.Enabled = ControlState == TControlState.Open
                || ControlState == TControlState.Add
                || ControlState == TControlState.Browse;

            linkZZL.Enabled = ControlState == TControlState.Edit;

            // Both material-cost buttons default to off and are enabled only by the configuration
            // check below.
            btnCLCYZD.Enabled = false;
            btnYLZDFP.Enabled = false;

            QuoteSettings xlxsbjpzxx100860014 = XLBJDUtils.GetQuoteConfigByMdId(100860014);

            string cl_DKResWgsAgreeList = string.Empty;

            // The configured method list is wrapped in commas so that whole entries can be
            // matched: "2,3" becomes ",2,3," and matches ",2,". An empty setting leaves the list
            // empty, so nothing matches.
            if (!string.IsNullOrEmpty(xlxsbjpzxx100860014.MaterialCostCalcMethod))
            {
                cl_DKResWgsAgreeList = "," + xlxsbjpzxx100860014.MaterialCostCalcMethod + ",";
            }

            if (cl_DKResWgsAgreeList.Contains(",2,") || cl_DKResWgsAgreeList.Contains(",3,") || cl_DKResWgsAgreeList.Contains(",4,"))
            {
                if (ControlState == TControlState.Edit
                    && _CurWorkFlow.Awaiter.IndexOf("," + CurSession.UserId + ",") >= 0 && Master.CanEdit)
                {
                    btnCLCYZD.Enabled = true;
                    btnYLZDFP.Enabled = true;
                }
            }

            string bmyslist = string.Empty;

            // Configuration record 100860000 is the same one read in the Edit branch above,
            // fetched again here for use in every state.
            QuoteSettings xlxsbjpzxx100860000 = XLBJDUtils.GetQuoteConfigByMdId(100860000);

            if (!string.IsNullOrEmpty(xlxsbjpzxx100860000.DeptPriceList))
            {
                bmyslist = "," + xlxsbjpzxx100860000.DeptPriceList + ",";
            }

            // When the department price list contains the XZQHID entry, a new quote cannot change
            // its province or city.
            if (bmyslist.Contains(",XZQHID,"))
            {
                if (ControlState == TControlState.Add)
                {
                    cbxKHSZDCITY.Enabled = false;
                    cbxKHSZDPRO.Enabled = false;
                }
            }

            // The customer links are hidden by default. They replace the label only when the
            // module check passes and customers come from KHXX.
            linkKH.Visible = false;
            linkKHMH.Visible = false;
            linkKH.Enabled = false;
            lblKH.Visible = true;
            if (CheckModule("100956000"))
            {
                if (xlxsbjpzxx100860000.CustomerSource == "KHXX")
                {
                    linkKH.Visible = true;
                    linkKHMH.Visible = true;
                    linkKH.Enabled = true;
                    lblKH.Visible = false;
                }
            }


            linkKHDH.Visible = false;
            linkKHDHMH.Visible = false;
            linkKHDH.Enabled = false;
            lblKHDH.Visible = true;
            // A non-empty URL from GetKHDHURL shows the phone links and locks the phone text box.
            if (!GetKHDHURL().Equals(""))
            {
                linkKHDH.Visible = true;
                linkKHDHMH.Visible = true;
                linkKHDH.Enabled = true;
                lblKHDH.Visible = false;
                txtKHDH.Enabled = false;

            }

            if (ControlState != TControlState.Edit && ControlState != TControlState.Save)
            {
                // The quote id is escaped and looked up in BJD, and CustomerCode is locked when a
                // matching row exists.
                bool blnMZHT =
                       CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from BJD where BJD_BJDID='{0}'", txtBJDID.Text.Trim().Replace("'", "''")));

                if (blnMZHT)
                    CustomerCode.Enabled = false;
                else
                    CustomerCode.Enabled = true;
            }

            //客户下拉
            if (!XSCBXKHID())
            {
                // When XSCBXKHID returns false, the customer text box replaces the combo and the
                // customer code is narrowed and locked. Otherwise the customer code is widened and
                // unlocked.
                txtKHID.Visible = true;
                cbxKHID.Visible = false;
                CustomerCode.Width = Unit.Pixel(245);
                CustomerCode.Enabled = false;

            }
            else
            {
                txtKHID.Visible = false;
                CustomerCode.Width = Unit.Pixel(354);
                CustomerCode.Enabled = true;
            }

            if (ControlState == TControlState.Add)
            {
                // In Add, any detail row with ZB of 'P' or 'Y' and a non-zero ZBSL locks every row
                // operation on the grid.
                if (CMISproDataBase.ExistsRecord("DBERP",
                    string.Format("select 1 from XLXSBJDMX where XLXSBJDMX_ZB in('P','Y') and XLXSBJDMX_ZBSL<>0 and XLXSBJDMX_BJDID='{0}'",
                    txtBJDID.Text.Trim().Replace("'", "''"))))
                {
                    QuoteDetailGrid.CanDelete = false;
                    QuoteDetailGrid.CanEdit = false;
                    QuoteDetailGrid.CanDeleteAll = false;
                    QuoteDetailGrid.CanInsert = false;
                    QuoteDetailGrid.CanInsertAtIndex = false;
                }
            }

            //AI智能按钮
            N_MISPRO.TableCache.UserRight XTHGZ = N_MISPRO.TableCache.OpRightUtils.GetUserRight(CurSession.UserId, 102849000);
            // The AI container's visibility follows the user's open right on that right id,
            // separately from the AI button's own module check.
            if (XTHGZ.Open)
            {
                divAiButton.Visible = true;
            }
            else
            {
                divAiButton.Visible = false;
            }

            #region 
            // Each link is coloured from its final Enabled value, one colour when disabled and
            // another when enabled. This block must stay after every Enabled assignment above, or
            // the colours would show a stale state.
            if (!CopperLink.Enabled)
                CopperLink.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                CopperLink.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!AluminumLink.Enabled)
                AluminumLink.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                AluminumLink.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!lblJGBID.Enabled)
                lblJGBID.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                lblJGBID.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!lblZJE.Enabled)
                lblZJE.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                lblZJE.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");
            if (!linkZZL.Enabled)
                linkZZL.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                linkZZL.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");
            if (!linkKH.Enabled)
                linkKH.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                linkKH.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!linkXM.Enabled)
                linkXM.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                linkXM.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");
            if (!linkKHDH.Enabled)
                linkKHDH.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                linkKHDH.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!lblFKSM.Enabled)
                lblFKSM.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                lblFKSM.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!lblBZ.Enabled)
                lblBZ.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                lblBZ.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!linkSYDWID.Enabled)
                linkSYDWID.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                linkSYDWID.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!linkFKQXNR.Enabled)
                linkFKQXNR.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                linkFKQXNR.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");

            if (!lblPJLX.Enabled)
                lblPJLX.ForeColor = System.Drawing.ColorTranslator.FromHtml("#6f6f6f");
            else
                lblPJLX.ForeColor = System.Drawing.ColorTranslator.FromHtml("#0000ff");
            #endregion

            // Only the XSCBXKHID-false branch sets cbxKHID.Visible in this method; otherwise it
            // keeps its earlier value. Whichever value it ends with decides whether the captions
            // say customer or sales unit.
            if (cbxKHID.Visible)
            {
                lblSYDWID.Text = "客户：";
                linkSYDWID.Text = "客户";
                linkSYDWID.ToolTip = "客户调整";
                lblKH.Text = "售前客户：";
                linkKH.Text = "售前客户";
            }
            else
            {
                lblSYDWID.Text = "销售单位：";
                linkSYDWID.Text = "销售单位";
                linkSYDWID.ToolTip = "销售单位调整";
                lblKH.Text = "客户：";
                linkKH.Text = "客户";
            }
        }
        #endregion
    }
}
