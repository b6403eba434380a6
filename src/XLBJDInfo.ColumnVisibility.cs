/*
 * Decides what the quote-detail page shows: the QuoteDetailGrid columns, the total-amount label
 * pair and the toolbar buttons. The inputs are the pricing category picked in CategoryCombo, the
 * current workflow step, whether the current user is the applicant in txtSQRID, and a list of
 * hidden tags. The same partial class also holds data helpers: storing the character pairs of a
 * text, parsing "key:value;" strings, copying unassigned factor-value rows onto a quote, and
 * running factor-value checks before automatic analysis. The category info is reloaded from
 * CategoryCombo inside each method that needs it. Helpers that receive a caller's SqlBuilder clear
 * it before use, so one builder can be reused across a sequence of calls.
 */
namespace BraraRia.SalesQuote
{
    #region using
    using System;
    using System.Data;
    using BraraRia.N_CONTROL;
    using BraraRia.N_MODEL.Page;
    using BraraRia.N_MISPRO;
    using BraraRia.N_MISPRO.Data;
    using BraraRia.N_MISPRO.TableCache;
    using BraraRia.N_PUBLIC;
    using BraraRia.N_MISPRO.Utility;
    using System.Collections;
    using BraraRia.N_CONTROL.GtIBExtDataBound;
    using BraraRia.N_WORKFLOW.TWorkflow;

    using BraraRia.N_MODEL.Control;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using BraraRia.N_MISPRO.Utility.Grid;
    #endregion
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 自定义方法


        #region 通过BJFLID，设置相关对象的可视性
        /// <summary>
        /// 设置XLXSBJDMX的可视性
        /// </summary>
        private void SetJLRBJCPCol(string sJLRBJCP, string sWPID, string sHidJSLMList)
        {
            // The category comes from the combo's current selection, not from a parameter, so this
            // method must run after CategoryCombo holds the intended value.
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(this.CategoryCombo.SelectedValue.Trim());
            //获取小类的原材料因子
            string sYCLYZ = "";
            // The material factor is taken only when ShowEnterUserId is non-blank and an XLXSTZYZ
            // row exists for it under 'BJD' whose WPID list is blank or contains sWPID as a whole
            // comma-separated item. For example, the list "A1,B2" becomes ",A1,B2," and matches
            // '%,B2,%' but not '%,B,%'. Single quotes are doubled before the values are embedded
            // in the SQL text.
            if (!oBJFLXX.ShowEnterUserId.Trim().Equals("")
                && CMISproDataBase.ExistsRecord("DBERP",
                $"SELECT 1 FROM XLXSTZYZ WHERE XLXSTZYZ_MXBH='BJD' AND XLXSTZYZ_YZID='{oBJFLXX.ShowEnterUserId.Trim().Replace("'", "''")}' AND (ISNULL(XLXSTZYZ_WPIDLIST,' ') = ' ' OR (','||rtrim(XLXSTZYZ_WPIDLIST)||',') like '%,{sWPID.Replace("'", "''")},%') "))
            {//定义了原材料因子，并且当前工序需要录入原材料重量
                sYCLYZ = oBJFLXX.ShowEnterUserId.Trim();
            }
            // Each call first makes the total controls visible, so a hide left over from an
            // earlier call does not persist unless a branch below hides them again.
            this.lblZJE.Visible = true;
            this.lbllblZJEMH.Visible = true;
            this.TotalAmount.Visible = true;
            if (sWPID.Equals(""))//未选择工序
            {
                // In this no-step branch nothing is changed when sJLRBJCP is not "Y"; that case is
                // handled by the permission block after the branches.
                if (sJLRBJCP.Equals("Y"))
                {
                    //报价信息
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").Visible = false;
                    // Builds the names TZYZ_BJ01 to TZYZ_BJ20; for example i = 7 gives "07" after
                    // PadLeft. These lookups have no null check, unlike the default case further
                    // down, so every name used here must be a QuoteDetailGrid column.
                    for (int i = 1; i <= 20; i++)
                    {
                        QuoteDetailGrid.FindColumnByFieldName("TZYZ_BJ" + i.ToString().Trim().PadLeft(2, '0')).Visible = false;
                    }
                    // This runs after the blanket hide, so the material factor column ends up
                    // visible even when its name falls inside the TZYZ_BJ01–20 range.
                    if (!sYCLYZ.Equals(""))
                        QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sYCLYZ).Visible = true;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQCPBJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZCPBJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQZDXJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZZDXJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQBJJE").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZBJJE").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").Visible = false;
                    this.lblZJE.Visible = false;
                    this.lbllblZJEMH.Visible = false;
                    this.TotalAmount.Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("TZHDJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLZL").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJSDBZ").Visible = false;
                    // ShowRecordDiscountSum is read as a comma list of step IDs. If any of them
                    // maps to step type "0010", the columns named in ShowRecordDiscountName are
                    // re-shown with the prefix XLXSBJDMX_; for example "A,B" shows XLXSBJDMX_A and
                    // XLXSBJDMX_B. The loop stops at the first match.
                    if (!oBJFLXX.ShowRecordDiscountSum.Trim().Equals(""))
                    {
                        bool bBJCP = false;
                        string[] arrWPID = oBJFLXX.ShowRecordDiscountSum.Trim().Split(',');
                        for (int i = 0; i < arrWPID.Length; i++)
                        {
                            string sBZSWID = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetBZSWID("XLXSBJ_BJD", arrWPID[i].Trim());
                            if (sBZSWID.Equals("0010"))
                            {
                                bBJCP = true;
                                break;
                            }
                        }
                        if (!oBJFLXX.ShowRecordDiscountName.Trim().Equals("") && bBJCP)
                        {
                            string[] arrXSYKLM = oBJFLXX.ShowRecordDiscountName.Trim().Split(',');
                            for (int i = 0; i < arrXSYKLM.Length; i++)
                            {
                                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_" + arrXSYKLM[i].Trim()).Visible = true;
                            }
                        }
                    }

                    // With sJLRBJCP "Y" the quoting buttons stay hidden here, because the block
                    // after the branches that can show them again runs only when sJLRBJCP is not
                    // "Y".
                    btnQuoteEntry.Visible = false;
                    btnMaterialCost.Visible = false;
                    btnPriceHistory.Visible = false;
                    quoteToolButton.Visible = false;
                    btnCLCYZD.Visible = false;
                    btnYLZDFP.Visible = false;
                    btnBJFK.Visible = false;
                }
            }
            else
            {//已选择工序
                // The chosen step is turned into its step type through the "XLXSBJ_BJD" workflow.
                // Only the type decides the branch, not the step ID itself.
                string sBZSWID = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetBZSWID("XLXSBJ_BJD", sWPID);
                if (sBZSWID.Equals("0010"))//报价提交工序
                {
                    // This repeats the hide set of the no-step branch. The discount-column rule
                    // still tests the configured step list for type "0010", not the current step.
                    if (sJLRBJCP.Equals("Y"))
                    {
                        //报价信息
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").Visible = false;
                        for (int i = 1; i <= 20; i++)
                        {
                            QuoteDetailGrid.FindColumnByFieldName("TZYZ_BJ" + i.ToString().Trim().PadLeft(2, '0')).Visible = false;
                        }
                        if (!sYCLYZ.Equals(""))
                            QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sYCLYZ).Visible = true;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQCPBJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZCPBJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQZDXJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZZDXJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQBJJE").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZBJJE").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").Visible = false;
                        this.lblZJE.Visible = false;
                        this.lbllblZJEMH.Visible = false;
                        this.TotalAmount.Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("TZHDJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLZL").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false;
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJSDBZ").Visible = false;
                        if (!oBJFLXX.ShowRecordDiscountSum.Trim().Equals(""))
                        {
                            bool bBJCP = false;
                            string[] arrWPID = oBJFLXX.ShowRecordDiscountSum.Trim().Split(',');
                            for (int i = 0; i < arrWPID.Length; i++)
                            {
                                string sBZSWID_I = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetBZSWID("XLXSBJ_BJD", arrWPID[i].Trim());
                                if (sBZSWID_I.Equals("0010"))
                                {
                                    bBJCP = true;
                                    break;
                                }
                            }
                            if (!oBJFLXX.ShowRecordDiscountName.Trim().Equals("") && bBJCP)
                            {
                                string[] arrXSYKLM = oBJFLXX.ShowRecordDiscountName.Trim().Split(',');
                                for (int i = 0; i < arrXSYKLM.Length; i++)
                                {
                                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_" + arrXSYKLM[i].Trim()).Visible = true;
                                }
                            }
                        }

                        btnQuoteEntry.Visible = false;
                        btnMaterialCost.Visible = false;
                        btnPriceHistory.Visible = false;
                        quoteToolButton.Visible = false;
                        btnCLCYZD.Visible = false;
                        btnYLZDFP.Visible = false;
                        btnBJFK.Visible = false;
                    }
                }
                else
                {
                    // For a step of any other type, the quote is hidden only from the applicant,
                    // and only when sJLRBJCP is "Y". Other users keep every column as it was.
                    if (this.txtSQRID.Value.Trim().Equals(CurSession.RYID.Trim()))//当前用户为申请人
                    {
                        if (sJLRBJCP.Equals("Y"))
                        {
                            //报价信息

                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").Visible = false;
                            this.lblZJE.Visible = false;
                            this.lbllblZJEMH.Visible = false;
                            this.TotalAmount.Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").Visible = false;
                            // The applicant rule differs from the "0010" branches: an empty step
                            // list shows the discount columns at every step. Otherwise the current
                            // step ID must itself appear in the list; for example, with "W1,W2"
                            // and sWPID "W2", ",W1,W2," contains ",W2,".
                            if (oBJFLXX.ShowRecordDiscountSum.Trim().Equals("") && !oBJFLXX.ShowRecordDiscountName.Trim().Equals(""))
                            {
                                string[] arrXSYKLM = oBJFLXX.ShowRecordDiscountName.Trim().Split(',');
                                for (int i = 0; i < arrXSYKLM.Length; i++)
                                {
                                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_" + arrXSYKLM[i].Trim()).Visible = true;
                                }
                            }
                            else if (("," + oBJFLXX.ShowRecordDiscountSum.Trim() + ",").Contains($",{sWPID},") && !oBJFLXX.ShowRecordDiscountName.Trim().Equals(""))
                            {
                                string[] arrXSYKLM = oBJFLXX.ShowRecordDiscountName.Trim().Split(',');
                                for (int i = 0; i < arrXSYKLM.Length; i++)
                                {
                                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_" + arrXSYKLM[i].Trim()).Visible = true;
                                }
                            }
                            //报价信息
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = false;
                            for (int i = 1; i <= 20; i++)
                            {
                                QuoteDetailGrid.FindColumnByFieldName("TZYZ_BJ" + i.ToString().Trim().PadLeft(2, '0')).Visible = false;
                            }
                            if (!sYCLYZ.Equals(""))
                                QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sYCLYZ).Visible = true;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQCPBJ").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZCPBJ").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZBJJE").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQZDXJ").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZZDXJ").Visible = false;

                            QuoteDetailGrid.FindColumnByFieldName("TZHDJ").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLZL").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = false;
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false;

                            btnQuoteEntry.Visible = false;
                            btnMaterialCost.Visible = false;
                            btnPriceHistory.Visible = false;
                            quoteToolButton.Visible = false;
                            btnCLCYZD.Visible = false;
                            btnYLZDFP.Visible = false;
                            btnBJFK.Visible = false;
                        }
                    }
                }
            }
            // When sJLRBJCP is not "Y", each button is set from its own permission check,
            // overwriting whatever state it had.
            if (!sJLRBJCP.Equals("Y"))
            {
                if (CheckLL())
                {
                    btnQuoteEntry.Visible = true;
                }
                else
                {
                    btnQuoteEntry.Visible = false;
                }
                if (CheckLJ())
                {
                    btnPriceHistory.Visible = true;
                }
                else
                {
                    btnPriceHistory.Visible = false;
                }
                // WFGetYHSWID returns a comma list of step IDs for this workflow and "0030".
                // btnBJFK shows when sWPID is one of them or equals "ZZZZ". If both the list and
                // sWPID are empty, ",," contains ",,", so the button also shows.
                string sTBBJDJLRYWPIDList = BraraRia.N_WORKFLOW.TWorkflow.Utils.WFGetYHSWID(this.WorkFlowId, "0030");
                if (Convert.ToString("," + sTBBJDJLRYWPIDList + ",").Contains(($",{sWPID},")) || sWPID.Equals("ZZZZ"))
                {
                    btnBJFK.Visible = true;
                }
                else
                {
                    btnBJFK.Visible = false;
                }
                btnMaterialCost.Visible = true;
                quoteToolButton.Visible = true;
                // btnCLCYZD and btnYLZDFP depend on module "102579007". Inside that gate, an
                // active module 102109005 overrides the CheckYLZDFP result: it hides btnYLZDFP and
                // renames btnCLCYZD.
                if (CheckModule("102579007"))
                {
                    btnCLCYZD.Visible = true;
                    if (CheckYLZDFP())
                        btnYLZDFP.Visible = true;
                    else
                        btnYLZDFP.Visible = false;
                    if (DSActiveModule.IsActiveModule(102109005))//余料指定分配
                    {
                        btnCLCYZD.Visible = true;
                        btnYLZDFP.Visible = false;
                        btnCLCYZD.Caption = "材料用量认领";
                    }
                }
                else
                {
                    btnCLCYZD.Visible = false;
                    btnYLZDFP.Visible = false;
                }
            }
            // The hidden-tag list is applied after every rule above, so any tag it names stays
            // hidden whatever the branches decided. Some tags map to controls with other names:
            // "btnCLCB" hides btnMaterialCost, "btnBJLR" hides btnQuoteEntry, "btnLJ" hides
            // btnPriceHistory and "btnBJ" hides quoteToolButton.
            if (!sHidJSLMList.Trim().Equals(""))
            {
                string[] arrJSLM = sHidJSLMList.Split(',');
                for (int i = 0; i < arrJSLM.Length; i++)
                {
                    string sTag = arrJSLM[i].Trim();
                    switch (sTag)
                    {
                        case "btnMXOper":
                            this.btnMXOper.Visible = false;
                            break;
                        case "btnCLCB":
                            this.btnMaterialCost.Visible = false;
                            break;
                        case "btnBJLR":
                            this.btnQuoteEntry.Visible = false;
                            break;
                        case "btnLJ":
                            this.btnPriceHistory.Visible = false;
                            break;
                        case "btnBJ":
                            this.quoteToolButton.Visible = false;
                            break;
                        case "btnCLCYZD":
                            this.btnCLCYZD.Visible = false;
                            this.btnYLZDFP.Visible = false;
                            break;
                        case "btnZDFX":
                            this.btnZDFX.Visible = false;
                            break;
                        case "btnBJFK":
                            this.btnBJFK.Visible = false;
                            break;
                        case "txtBZ":
                            txtBZ.Visible = false;
                            lblBZ.Visible = false;
                            lblBZMH.Visible = false;
                            break;
                        default:
                            // Any other tag is treated as a grid field name. Names with no
                            // matching column are skipped. Hiding XLXSBJDMX_BJJE also hides the
                            // total label pair, so a total is never shown without its column.
                            if (QuoteDetailGrid.FindColumnByFieldName(sTag) != null)
                            {
                                QuoteDetailGrid.FindColumnByFieldName(sTag).Visible = false;
                                if (sTag.Equals("XLXSBJDMX_BJJE"))
                                {
                                    lblZJE.Visible = false;
                                    lbllblZJEMH.Visible = false;
                                    TotalAmount.Visible = false;
                                }
                            }
                            break;
                    }
                }
            }
            // This is the last override: a non-blank txtBJSQDH together with a true
            // CheckXSYBJSQ_SS hides btnBJFK even if the workflow rule above showed it.
            if (!this.txtBJSQDH.Value.Trim().Equals("") && CheckXSYBJSQ_SS())
            {
                btnBJFK.Visible = false;
            }
        }

        /// <summary>
        /// 设置明细列表的可视性
        /// </summary>
        private void SetGridVisible_BJFLID(string sBJFLID)
        {
            //获取当前分类信息
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(this.CategoryCombo.SelectedValue.Trim());
            // The category info is loaded before this check, yet it is only used when sBJFLID is
            // non-empty and the page is in edit state.
            if (sBJFLID.Equals(""))
            { return; }
            if (base.ControlState == TControlState.lcsEdit)
            {
                //处理和明细参数设置相关的显示
                string sBMBBJFLID = this.GetOption(100860000, "BJU012");
                // The check on option BJU012 is a substring test, not a list lookup. With "12,34"
                // and sBJFLID "2" the category counts as listed and the grid is left alone. A
                // blank option also leaves every column unchanged.
                if (!sBMBBJFLID.Contains(sBJFLID) && !sBMBBJFLID.Equals(""))
                {
                    // The dictionary serves as a set of DataField names to keep. Add throws on a
                    // duplicate key, so XLXSBJDMX_BJJE is added in exactly one branch of the check
                    // below.
                    Dictionary<string, string> dicKeepCol = new Dictionary<string, string>();
                    dicKeepCol.Add("XLXSBJDMX_XSSX", "XLXSBJDMX_XSSX");
                    dicKeepCol.Add("XLXSBJDMX_XLXHID", "XLXSBJDMX_XLXHID");
                    dicKeepCol.Add("XLXSBJDMX_XLGGID", "XLXSBJDMX_XLGGID");
                    dicKeepCol.Add("XLXSBJDMX_XLBZID", "XLXSBJDMX_XLBZID");
                    dicKeepCol.Add("XLBZ_XLBZMS", "XLBZ_XLBZMS");
                    dicKeepCol.Add("XLXSBJDMX_DYDJID", "XLXSBJDMX_DYDJID");
                    dicKeepCol.Add("XLXSBJDMX_BJCP", "XLXSBJDMX_BJCP");
                    dicKeepCol.Add("XLXSBJDMX_JLDW", "XLXSBJDMX_JLDW");
                    dicKeepCol.Add("XLXSBJDMX_BJSL", "XLXSBJDMX_BJSL");
                    dicKeepCol.Add("XLXSBJDMX_CPBJ", "XLXSBJDMX_CPBJ");
                    // The adjusted-amount columns are kept only when the category has adjusted
                    // quote amounts enabled. The minimum-subtotal columns are kept only when the
                    // category has a minimum subtotal, and the material variant also needs
                    // MinSubMaterialType.
                    if (oBJFLXX.XSTZBJJEChecked())
                    {
                        dicKeepCol.Add("XLXSBJDMX_TZQBJJE", "XLXSBJDMX_TZQBJJE");
                        dicKeepCol.Add("XLXSBJDMX_TZBJJE", "XLXSBJDMX_TZBJJE");
                        dicKeepCol.Add("XLXSBJDMX_BJJE", "XLXSBJDMX_BJJE");
                    }
                    else
                    {
                        dicKeepCol.Add("XLXSBJDMX_BJJE", "XLXSBJDMX_BJJE");
                    }
                    if (oBJFLXX.HasMinSub())
                    {
                        dicKeepCol.Add("XLXSBJDMX_ZDXJ", "XLXSBJDMX_ZDXJ");
                        if (!oBJFLXX.MinSubMaterialType.Trim().Equals(""))
                            dicKeepCol.Add("XLXSBJDMX_ZDXJJCL", "XLXSBJDMX_ZDXJJCL");
                    }
                    dicKeepCol.Add("XLXSBJDMX_BZ", "XLXSBJDMX_BZ");
                    dicKeepCol.Add("XLXSBJDMX_WHR", "XLXSBJDMX_WHR");
                    dicKeepCol.Add("XLXSBJDMX_WHSJ", "XLXSBJDMX_WHSJ");
                    // The loop only hides columns. It never makes a kept column visible, so a
                    // column hidden earlier stays hidden.
                    for (int i = 0; i < QuoteDetailGrid.Columns.Count; i++)
                    {
                        if (!dicKeepCol.ContainsKey(QuoteDetailGrid.Columns[i].DataField))
                        {
                            QuoteDetailGrid.Columns[i].Visible = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region 添加修改事件
        /// <summary>
        /// Inserts the key or overwrites its value, so when a field changes twice the last value
        /// wins and the dictionary never throws on a repeat.
        /// </summary>
        private void AddChangedField(Dictionary<string, string> dicChangedField, string sEventField, string sEventValue)
        {
            if (dicChangedField.ContainsKey(sEventField))
                dicChangedField[sEventField] = sEventValue;
            else
                dicChangedField.Add(sEventField, sEventValue);
        }
        #endregion
        #region 重新计算字数
        /// <summary>
        /// Removes every XLXSBJZDCZ row of the quote. InsXLXSBJZDCZ does not check for existing
        /// rows, so running this first for the same sBJDID replaces the stored pairs instead of
        /// adding duplicates.
        /// </summary>
        private void DelXLXSBJZDCZ(TDatabase dberp, SqlBuilder SQL, string sBJDID)
        {
            SQL.Clear();
            SQL.Add("delete from XLXSBJZDCZ where XLXSBJZDCZ_BJDID = :pBJDID");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
        }
        private void InsXLXSBJZDCZ(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sXM, CMISproSession CurSession)
        {
            #region 备注文字计算
            // An empty text inserts nothing. A one-character text yields no pairs and also inserts
            // nothing.
            if (!sXM.Equals(""))
            {
                List<string> ltXM = new List<string>();
                List<string> ltZDCZ = new List<string>();
                ltXM.Clear();
                ltZDCZ.Clear();
                // The "." pattern yields one match per character but does not match '\n'. Line
                // breaks are therefore dropped, and the characters on either side of one become
                // adjacent.
                Regex rXM = new Regex(@".");
                foreach (Match mItem in rXM.Matches(sXM))
                {
                    ltXM.Add(mItem.Value);
                }
                string sCZ = "";
                // Forms each pair of adjacent characters in upper case and keeps first occurrences
                // only. For example "abab" gives AB, BA, AB, which stores AB and BA. A pair of two
                // blanks is skipped, but a pair such as "A " is kept because it trims to "A".
                for (int i = 1; i < ltXM.Count; i++)
                {
                    sCZ = ltXM[i - 1] + ltXM[i];
                    sCZ = sCZ.ToUpper();
                    if (!ltZDCZ.Contains(sCZ) && !sCZ.Trim().Equals(""))
                    {
                        ltZDCZ.Add(sCZ);
                    }
                }
                // The statement and the common parameters are set once; only XLXSBJZDCZ_XMCZ
                // changes per row. All rows therefore share one WHSJ timestamp.
                SQL.Clear();
                SQL.Add(" insert into XLXSBJZDCZ(XLXSBJZDCZ_BJDID, XLXSBJZDCZ_XMCZ, XLXSBJZDCZ_WHR, XLXSBJZDCZ_WHRID, XLXSBJZDCZ_WHSJ) ");
                SQL.Add(" values(:XLXSBJZDCZ_BJDID, :XLXSBJZDCZ_XMCZ, :XLXSBJZDCZ_WHR, :XLXSBJZDCZ_WHRID, :XLXSBJZDCZ_WHSJ) ");
                SQL.ParamByName("XLXSBJZDCZ_BJDID").Value = sBJDID;
                SQL.ParamByName("XLXSBJZDCZ_WHR").Value = CurSession.UserName;
                SQL.ParamByName("XLXSBJZDCZ_WHRID").Value = CurSession.UserId;
                SQL.ParamByName("XLXSBJZDCZ_WHSJ").Value = System.DateTime.Now;
                for (int i = 0; i < ltZDCZ.Count; i++)
                {
                    SQL.ParamByName("XLXSBJZDCZ_XMCZ").Value = ltZDCZ[i];
                    dberp.ExecSQL(SQL);
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Splits on both ':' and ';' and pairs the tokens in order. For example "A:1;B:2" gives
        /// A→1 and B→2. With "A:1;" the trailing empty token has no partner and is dropped. A
        /// repeated key makes Hashtable.Add throw, and a ':' or ';' inside a value shifts every
        /// pairing after it.
        /// </summary>
        private Hashtable GetHashtableValue(string sSQLParam)
        {
            Hashtable htValue = new Hashtable();
            htValue.Clear();
            if (!sSQLParam.Trim().Equals(""))
            {
                string[] arrValue = sSQLParam.Split(':', ';');
                for (int i = 0; i + 1 < arrValue.Length; i++)
                {
                    htValue.Add(arrValue[i], arrValue[i + 1]);
                    // Together with the loop's own i++ this steps two tokens per pass, so i always
                    // points at a key.
                    i = i + 1;
                }
            }
            return htValue;
        }

        //同步报价单源物料到明细表
        private void TBBJDYZZ_C(string sBJDID, string sJGBID)
        {
            // Opens its own DBERP database handle instead of taking one from the caller as the
            // other helpers do.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlTmp = new SqlBuilder(dberp);
            // Rows of the given JGBID whose BJDID is blank act as templates, and each one is
            // copied under sBJDID. A copy is skipped when a row with the same JGBID, YZID, CPMLID,
            // ZXJMSX and ZXJMXX already exists for that quote. There is no WHEN MATCHED branch, so
            // rerunning adds only the missing rows and never refreshes existing values.
            sqlTmp.Add(" merge into XLXSBJDYZZC tar ");
            sqlTmp.Add(" using ");
            sqlTmp.Add(" (select XLXSBJDYZZC_JGBID as JGBID,XLXSBJDYZZC_YZID as YZID,XLXSBJDYZZC_CPMLID as CPMLID,XLXSBJDYZZC_ZXJMSX as ZXJMSX ,XLXSBJDYZZC_ZXJMXX as ZXJMXX, ");
            sqlTmp.Add(" XLXSBJDYZZC_CPMLYZZ as CPMLYZZ, XLXSBJDYZZC_RDTYZZ as RDTYZZ,XLXSBJDYZZC_NHYZZ as NHYZZ,XLXSBJDYZZC_PBYZZ as PBYZZ ");
            sqlTmp.Add(" from XLXSBJDYZZC where XLXSBJDYZZC_JGBID=:pJGBID and ISNULL(XLXSBJDYZZC_BJDID, ' ') = ' '");
            sqlTmp.Add(" ) a ");
            sqlTmp.Add(" on ( XLXSBJDYZZC_JGBID = a.JGBID and XLXSBJDYZZC_YZID = a.YZID and XLXSBJDYZZC_CPMLID = a.CPMLID and XLXSBJDYZZC_ZXJMSX = a.ZXJMSX and XLXSBJDYZZC_ZXJMXX = a.ZXJMXX ");
            sqlTmp.Add(" and XLXSBJDYZZC_BJDID = :pBJDID )");
            sqlTmp.Add(" when not matched then ");
            sqlTmp.Add(" insert (XLXSBJDYZZC_JGBID, XLXSBJDYZZC_BJDID, XLXSBJDYZZC_CPMLID,XLXSBJDYZZC_ZXJMSX,XLXSBJDYZZC_ZXJMXX,XLXSBJDYZZC_YZID,");
            sqlTmp.Add(" XLXSBJDYZZC_CPMLYZZ, XLXSBJDYZZC_RDTYZZ,XLXSBJDYZZC_PBYZZ,XLXSBJDYZZC_NHYZZ,XLXSBJDYZZC_WHR, XLXSBJDYZZC_WHRID, XLXSBJDYZZC_WHSJ )");
            sqlTmp.Add(" values(a.JGBID,:pBJDID,a.CPMLID,a.ZXJMSX,a.ZXJMXX,a.YZID,a.CPMLYZZ,a.RDTYZZ,a.PBYZZ,a.NHYZZ,:pWHR,:pWHRID,:pWHSJ )");
            sqlTmp.ParamByName("pJGBID").Value = sJGBID;
            sqlTmp.ParamByName("pBJDID").Value = sBJDID;
            sqlTmp.ParamByName("pWHR").Value = CurSession.UserName;
            sqlTmp.ParamByName("pWHRID").Value = CurSession.UserId;
            sqlTmp.ParamByName("pWHSJ").Value = System.DateTime.Now;
            dberp.ExecSQL(sqlTmp);
        }

        private void ShowBJSLYZZCheckOrZDFX(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sBJU003, string sXTCPBJYZ)
        {
            PricingCategoryInfo oBJFLXX = XLBJDUtils.GetBJFLXX(this.CategoryCombo.SelectedValue.Trim());
            // The check returns one comma list per category key. Only a non-empty result opens the
            // dialog; otherwise the price comparison and automatic analysis run instead.
            Dictionary<string, string> sTJYSList = XLBJDCalcUtils.BJSLYZZCheck(dberp, SQL, sBJDID, sBJFLID, sBJU003);
            if (sTJYSList.Count > 0)
            {
                TPageParams tPageParams = new TPageParams();
                tPageParams.UrlPath = "XLBJD_YZZCheck.aspx";
                tPageParams.Title = "因子值校验";
                tPageParams.AddString("BJDID", sBJDID);
                tPageParams.AddString("BJFLID", sBJFLID);
                tPageParams.AddString("BJBM", oBJFLXX.QuoteCode.Trim());
                // Each result key present is passed on under a renamed key, for example sTJYSList2
                // as sYZIDList2. Keys that are absent are not passed at all.
                if (sTJYSList.ContainsKey("sTJYSList2"))
                    tPageParams.AddString("sYZIDList2", sTJYSList["sTJYSList2"]);
                if (sTJYSList.ContainsKey("sTJYSList3"))
                    tPageParams.AddString("sYZIDList3", sTJYSList["sTJYSList3"]);
                if (sTJYSList.ContainsKey("sTJYSList6"))
                    tPageParams.AddString("sYZIDList6", sTJYSList["sTJYSList6"]);
                if (sTJYSList.ContainsKey("sTJYSListE"))
                    tPageParams.AddString("sYZIDListE", sTJYSList["sTJYSListE"]);
                if (sTJYSList.ContainsKey("sTJYSListG"))
                    tPageParams.AddString("sYZIDListG", sTJYSList["sTJYSListG"]);
                if (sTJYSList.ContainsKey("sTJYSListF"))
                    tPageParams.AddString("sYZIDListF", sTJYSList["sTJYSListF"]);
                if (sTJYSList.ContainsKey("sTJYSListH"))
                    tPageParams.AddString("sYZIDListH", sTJYSList["sTJYSListH"]);
                this.OpenDialogClickBtn(tPageParams, btnRefreshYZZCheck.ClientID); //刷新报价数量因子值显示
            }
            else
            {

                // The same-product price comparison runs unless SystemProductQuoteCheck is exactly
                // "N". The setting value is passed through to JudgeDifBJCP, and a message appears
                // only when it returns a non-empty result.
                if (!(oBJFLXX.SystemProductQuoteCheck.Trim()).Equals("N"))
                {
                    string sResultMsg = "";
                    XLBJD_BDOBill.JudgeDifBJCP(sBJDID, sBJU003, ref sResultMsg, oBJFLXX.SystemProductQuoteCheck.Trim());
                    if (!sResultMsg.Equals(""))
                    {
                        ShowMessage("如下显示序号的相同报价产品的报价不同！\r\n" + sResultMsg);
                    }
                }
                // Automatic analysis depends on the quote configuration looked up by
                // ZDFXPZHelper.ZDFX_MDID, not on the pricing category.
                QuoteSettings oXLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
                if (oXLXSBJPZXX.AutoFieldDictionary == "Y")
                {
                    //获取指定确认人结果
                    SQL.Clear();
                    SQL.Add("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID = :pBJDID and isnull(XLXSBJD_ZDQRRGH,' ') = ' ' ");
                    // This query uses txtBJDID from the page rather than the sBJDID parameter, so
                    // both must refer to the same quote.
                    SQL.ParamByName("pBJDID").Value = this.txtBJDID.Text.Trim();
                    DataSet dstmp = dberp.OpenDataSet(SQL);
                    // A row comes back only when XLXSBJD_ZDQRRGH is null or blank. btnZDFX_Click
                    // is then invoked directly with null sender and arguments, so it must not
                    // depend on them.
                    if (dstmp.Tables[0].Rows.Count > 0)
                    {
                        btnZDFX_Click(null, null);
                    }
                }
            }
         }
        #endregion

    }
}
