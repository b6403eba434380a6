/*
 * Shapes the quote-detail form for the pricing category selected in CategoryCombo. It reads the
 * category record and a fixed settings record once, then drives every decision from them: which
 * metal price inputs are shown and editable, the InstitutionCombo width, the supplier row, and
 * which QuoteDetailGrid columns are visible, read-only, rounded or renamed. Metal prices are
 * prefilled only in add state. The grid columns must already exist, because every
 * FindColumnByFieldName result is used without a null check. The last step applies cached display
 * names to each grid in CurListSetMap.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using System.Web;

namespace BraraRia.SalesQuote {
	/// <summary>
	/// 销量报价单页面类
	/// </summary>
	public partial class XLBJDInfo : BDOBillBase {

        /// <summary>
        /// sTZJGBBJ and sTZBJDHQLJ lock the XLXSBJDMX_JGBBJ and XLXSBJDMX_BJDHQCLCB columns when
        /// their trimmed value is "1". iXSWS is the lowest decimal count allowed for the CPBJ and
        /// TZQCPBJ columns. sHidJSLMList is only passed on to SetJLRBJCPCol.
        /// </summary>
        private void ApplyQuoteCategoryLayout(string sTZJGBBJ, string sTZBJDHQLJ, int iXSWS, string sHidJSLMList) {
            // Every branch below reads this object, so CategoryCombo must hold the wanted category
            // before the call.
            PricingCategoryInfo bjflxx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            // Only two settings from this record are used: whether DetailSubjectInfo contains
            // "KHWLDR", and whether SalesReportInfo is "Y".
            QuoteSettings oSysPz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
           
            // The copper link, price and label appear only when SubstituteMaterialId is non-blank
            // after trimming. The aluminum group below follows the same rule with
            // LinkedMaterialId.
            if (!bjflxx.SubstituteMaterialId.Trim().Equals("")) {
                this.CopperLink.Visible = true;
                this.CopperPrice.Visible = true;
                this.TopMaterialLabel.Visible = true;
            } else {
                this.CopperLink.Visible = false;
                this.CopperPrice.Visible = false;
                this.TopMaterialLabel.Visible = false;
            }
            if (!bjflxx.LinkedMaterialId.Trim().Equals("")) {
                this.AluminumLink.Visible = true;
                this.AluminumPrice.Visible = true;
                this.BottomMaterialLabel.Visible = true;
            } else {
                this.AluminumLink.Visible = false;
                this.AluminumPrice.Visible = false;
                this.BottomMaterialLabel.Visible = false;
            }
           
            // Both links are disabled only when DetailCode is "JGB" and InvestMaterialFetch is not
            // "Y". No other case in this method changes the links' Enabled state.
            if (!bjflxx.InvestMaterialFetch.Equals("Y") && bjflxx.DetailCode.Equals("JGB")){
                CopperLink.Enabled = false;
                AluminumLink.Enabled = false;
            }

            // In browse state the price inputs keep their current Enabled state. A copy that
            // already has detail rows disables both inputs. Otherwise "JGB" disables them and any
            // other detail code enables them. Example: tcCopy with 0 rows and DetailCode "XYZ"
            // gives enabled inputs.
            if (this.ControlState != TControlState.tcBrowser) {
                if (QuoteDetailGrid.RowCount >0 && this.ControlState == TControlState.tcCopy){
                    CopperPrice.Enabled = false;
                    AluminumPrice.Enabled = false;
                } else {
                    if (bjflxx.DetailCode.Equals("JGB")){
                        CopperPrice.Enabled = false;
                        AluminumPrice.Enabled = false;
                    } else {
                        CopperPrice.Enabled = true;
                        AluminumPrice.Enabled = true;
                    }
                }
            }

            // The combo width follows how many metal ids are set. None gives 358 and hides
            // aRefTLJ, both give 128, and exactly one gives 242.
            if (bjflxx.SubstituteMaterialId.Trim().Equals("") && bjflxx.LinkedMaterialId.Trim().Equals("")) {
                this.aRefTLJ.Style["display"] = "none";
                this.InstitutionCombo.Width = 358;
            } else {
                if (!bjflxx.SubstituteMaterialId.Trim().Equals("") && !bjflxx.LinkedMaterialId.Trim().Equals(""))
                    this.InstitutionCombo.Width = 128;
                else
                    this.InstitutionCombo.Width = 242;

                // The aRefTLJ link is displayed only in add or edit state, and only when at least
                // one metal id is set.
                if (this.ControlState == TControlState.tcAdd || this.ControlState == TControlState.tcEdit)
                    this.aRefTLJ.Style["display"] = "block";
                else
                    this.aRefTLJ.Style["display"] = "none";
                // New quotes get prices for the quote date, category, BaseQuoteCheck state and
                // institution. The dictionary must contain the "TJ" and "LJ" keys, or the indexer
                // throws KeyNotFoundException. StrToFloat is called with 0 as its second argument.
                if (ControlState == TControlState.tcAdd) {
                    Dictionary<string, string> oTLJ = GetMetalPricesByDate(this.QuoteDate.Text, CategoryCombo.SelectedValue.Trim(), BaseQuoteCheck.Checked, InstitutionCombo.SelectedValue.Trim());
                    CopperPrice.Value = CMISproConvert.StrToFloat(oTLJ["TJ"], 0);
                    AluminumPrice.Value = CMISproConvert.StrToFloat(oTLJ["LJ"], 0);
                }                
            }            

            // "Y" shows the supplier row and fills both combos from DBERP. ISNULL(...,'N') keeps
            // rows whose flag is null and drops only the rows flagged 'Y'.
            if (bjflxx.ProcessingFee.Equals("Y")) {
                SupplierRow.Visible = true;
                TComboBox.SetComboBox("DBERP", BudgetNodeCombo, "select YSJD_YSJDID as ID,rtrim(YSJD_ZJM) || '|'|| rtrim(YSJD_YSJDMC) as NAME from YSJD WHERE ISNULL(YSJD_TYBZ, 'N') <> 'Y' ORDER BY YSJD_ZJM ", true);
                TComboBox.SetComboBox("DBERP", SupplierCombo, "select YSDW_GYSID AS ID,GYS_MC AS NAME from YSDW left join GYS on GYS_GYSID = YSDW_GYSID WHERE ISNULL(YSDW_TYBZ, 'N') <> 'Y' ORDER BY ID ", true);
            }else {
                // Hiding the row also clears both selections and zeroes txtYSFY, so no value
                // entered earlier stays behind on the form.
                SupplierRow.Visible = false;
                BudgetNodeCombo.SelectedValue = "";
                SupplierCombo.SelectedValue = "";
                txtYSFY.Value = 0;
            }

            // There is no else branch, so when the check is false both columns keep whatever
            // visibility they already had.
            if (bjflxx.IsSeriesDescriptionShown()) {
                QuoteDetailGrid.FindColumnByFieldName("XLBZ_XLBZMS").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLBZID").Visible = false;
            }

            // The BJDHQCLCB column and the CLCBJCLSDBZ column further down both follow
            // HasQuoteAcquirePath.
            if (bjflxx.HasQuoteAcquirePath()) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = true;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false;

            if (bjflxx.HasAccessory()) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = true;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;

            if (bjflxx.XSJGBJJChecked()) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = true;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = false;            

            if (bjflxx.HasBaseMaterial()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = true;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").Visible = false;

            if (bjflxx.ShowHistoryQuote == "Y")
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_LSJGBBJ").Visible = true;
            else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_LSJGBBJ").Visible = false;

            if (bjflxx.HasAccessoryMaterial()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = true;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").Visible = false;

            // When the minimum-subtotal check is set, ZDXJJE is shown read-only. ZDXJJCL
            // additionally needs a non-blank MinSubMaterialType. All three columns are hidden
            // otherwise.
            if (bjflxx.HasMinSub()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJE").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJE").ReadOnly = true;
                if (!bjflxx.MinSubMaterialType.Trim().Equals(""))
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = true;
                else
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJE").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJJCL").Visible = false;
            }

            if (bjflxx.HasCalcFormula()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJG").Visible = true;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJG").Visible = false;
            }

            // Both price-difference columns need a calculation formula and also a non-empty
            // CalcMaterialType. A formula alone shows only JSJG, set just above.
            if (bjflxx.HasCalcFormula() && !bjflxx.CalcMaterialType.Equals("")) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJE").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJCL").Visible = true;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJE").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJCL").Visible = false;
            }

            if (bjflxx.HasQuoteAcquirePath()) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCLSDBZ").Visible = true;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCLSDBZ").Visible = false;

            if (bjflxx.XSTZCPBJChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZCPBJ").Visible = true;
                
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZCPBJ").Visible = false;

            // This decides whether ZDXJ is read-only, overriding any earlier setting for that
            // column. Invest min-sub makes it editable and flags it as a calculated field. The
            // else branch resets ReadOnly but does not touch CalculateField.
            if (bjflxx.HasInvestMinSub()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZZDXJ").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").ReadOnly = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").CalculateField = true;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZZDXJ").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZDXJ").ReadOnly = true;
            }

            // The BJJE header changes together with visibility. It reads "调整后报价金额" when the
            // adjustment columns are shown and "报价金额" otherwise.
            if (bjflxx.XSTZBJJEChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQBJJE").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZBJJE").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").HeaderText = "调整后报价金额";
                this.QuoteDetailGrid.FindColumnByFieldName("TZHDJ").Visible = true;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQBJJE").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZBJJE").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").HeaderText = "报价金额";
                this.QuoteDetailGrid.FindColumnByFieldName("TZHDJ").Visible = false;
            }


            if (bjflxx.XSJGBBJJCEChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = true;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").Visible = false;

            // JMBGS appears only when SimplifiedReportUserId is non-empty. Equals("") is used here
            // without Trim, so a value made of spaces still shows the column.
            if (!bjflxx.SimplifiedReportUserId.Equals("")) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JMBGS").Visible = true;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JMBGS").Visible = false;           

            // YXJG takes its decimal places from ProductQuoteDecimals. YXJJCL below is fixed at 2
            // decimals.
            if (bjflxx.XSYXJChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YXJG").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YXJG").NumberDecimalPlace = CMISproConvert.StrToInt(bjflxx.ProductQuoteDecimals);
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YXJG").Visible = false;

            if (!bjflxx.UsefulMaterialType.Equals("")) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YXJJCL").Visible = true;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YXJJCL").NumberDecimalPlace = 2;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YXJJCL").Visible = false;

            if (bjflxx.HasQuoteAccessoryMaterial())
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").Visible = true;
            else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").Visible = false;

            // Both price columns get the larger of the category's decimal count and iXSWS.
            // Example: ProductQuoteDecimals "4" with iXSWS 2 gives 4, while "1" with iXSWS 2 gives
            // 2.
            this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQCPBJ").NumberDecimalPlace = CMISproConvert.StrToInt(bjflxx.ProductQuoteDecimals) > iXSWS ? CMISproConvert.StrToInt(bjflxx.ProductQuoteDecimals) : iXSWS;
            this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").NumberDecimalPlace = CMISproConvert.StrToInt(bjflxx.ProductQuoteDecimals) > iXSWS ? CMISproConvert.StrToInt(bjflxx.ProductQuoteDecimals) : iXSWS;              
            if (bjflxx.XSYZChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YZ").Visible = true;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YZ").Visible = false;

            if (bjflxx.XSYSCPChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YSCP").Visible = true;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_YSCP").Visible = false;                       
            //控制客户
            if (oSysPz.DetailSubjectInfo.Contains("KHWLDR"))
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_KHWLID").Visible = true;
            else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_KHWLID").Visible = false;
            //控制表号
            if (bjflxx.XSBHChecked()) {
                // The FBH column follows XSBHChecked. The KHWLID column above follows the settings
                // record instead of the category.
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_FBH").Visible = true;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_FBH").Visible = false;

            //控制产品报价箱价
            if (bjflxx.XSCPBJXJChecked()) {
                // These five box-price columns are shown or hidden together as one group.
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJXJ").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJXJKD").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJXJJJ").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XJBJCE").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJEXJ").Visible = true;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJXJ").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJXJKD").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJXJJJ").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XJBJCE").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJEXJ").Visible = false;
            }
            //控制子报价
            if (oSysPz.SalesReportInfo == "Y") {
                // The sub-quote columns (material, info, ratio, quantity, amount) depend only on
                // the settings record's SalesReportInfo being "Y".
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_WLID").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("WLXX").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZB").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZBSL").Visible = true;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZBJE").Visible = true;
            } else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_WLID").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("WLXX").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZB").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZBSL").Visible = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZBJE").Visible = false;
            }

            //控制管理员按钮授权管控:那些可以修改报价、那些只能看
            string sJD = "";
            // Users for whom IsXSY or IsJXS returns true are governed only by option BJU049, and
            // only "N" locks JGBBJ. For any other user, sTZJGBBJ "1" locks it. Failing that, the
            // column is locked when the price-book id list contains txtWPID, with "0010" used when
            // that is blank.
            if (XLBJDUtils.IsXSY(CurSession.UserId.Trim()) || XLBJDUtils.IsJXS(CurSession.UserId.Trim())) {
                sJD = this.GetOption(100860000, "BJU049");
                if (sJD == "N")
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = true;
            }else {
                if (sTZJGBBJ.Trim().Equals("1")) {
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = true;
                }else {
                    if (!bjflxx.PriceBookMinUnitId.Equals("")){
                        // The list is wrapped in commas, and Contains then does a plain substring
                        // search for the id. Example: "0010,0020" becomes ",0010,0020,", a blank
                        // txtWPID becomes "0010", it is found, and the column turns read-only.
                        string sStrJGBBJZD = "," + bjflxx.PriceBookMinUnitId + ",";
                        string sJDWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                        if (sStrJGBBJZD.Contains(sJDWPID))
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = true;
                        else
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = false;
                    } else
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = false;
                }
            }
            // This applies to every user, independent of the role check above.
            if (sTZBJDHQLJ.Trim().Equals("1"))
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").ReadOnly = true;
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").ReadOnly = false;
            //控制产品报价
            if (bjflxx.InvestQuote.Equals("1"))
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = true;
            else {
                // This is reached only when InvestQuote is not "1", which locks CPBJ outright. It
                // uses the same comma-wrap and "0010" default as the JGBBJ check, but against
                // ProductQuoteMaxUnitId.
                if (!bjflxx.ProductQuoteMaxUnitId.Equals("")) {
                    string sStrCPBJZD = "," + bjflxx.ProductQuoteMaxUnitId + ",";
                    string sJDWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                    if (sStrCPBJZD.Contains(sJDWPID))
                        this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = true;
                    else
                        this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = false;
                } else
                    this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = false;
            }

            //控制料价价差率
            if (bjflxx.XSTZCPBJChecked()) {
                // Both price-difference rates, the material rate here and the list-price rate
                // below, are editable only when XSTZCPBJChecked is true.
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").ReadOnly = false;
            } else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCL").ReadOnly = true;

            //控制表价价差率
            if (bjflxx.XSTZCPBJChecked()) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").ReadOnly = false;
            } else
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").ReadOnly = true;
            
            #region 按台头设置控制
            //设置表价编码
            string sJGBBJCaption = bjflxx.PriceBookQuoteCode.Trim().Equals("") ? "表价" : bjflxx.PriceBookQuoteCode;
            // The caption defaults to "表价" when PriceBookQuoteCode is blank. It is passed by ref,
            // so GetBtnLength may change it before it becomes the button caption and the JGBBJ
            // header.
            this.btnMaterialCost.Width = XLBJDUtils.GetBtnLength(ref sJGBBJCaption, true);
            this.btnMaterialCost.Caption = sJGBBJCaption;
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").HeaderText = sJGBBJCaption;
            string sCLCBJCLCaption = "按料价价差率算报价";
            if(!string.IsNullOrEmpty(sJGBBJCaption.Trim())) {
                // The three related headers are built from the trimmed caption plus a fixed
                // suffix.
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").HeaderText = sJGBBJCaption.Trim() + "料价价差率(%)";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").HeaderText = sJGBBJCaption.Trim() + "价差率(%)";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").HeaderText = sJGBBJCaption.Trim() + "价差额";
            }
            if(!string.IsNullOrEmpty(bjflxx.QuoteAcquirePathCode.Trim())) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").HeaderText = bjflxx.QuoteAcquirePathCode.Trim();
            }
            //设置报价编码
            if(!string.IsNullOrEmpty(bjflxx.QuoteCode.Trim())) {
                // The replacement uses the untrimmed QuoteCode, while the headers below trim it.
                // Example: QuoteCode "售价" turns "按料价价差率算报价" into "按料价价差率算售价".
                sCLCBJCLCaption = sCLCBJCLCaption.Replace("报价", bjflxx.QuoteCode);
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCLSDBZ").HeaderText = sCLCBJCLCaption;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").HeaderText = bjflxx.QuoteCode.Trim();
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").HeaderText = bjflxx.QuoteCode.Trim() + "金额";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJSDBZ").HeaderText = bjflxx.QuoteCode.Trim() + "锁定";
            }
            if(!string.IsNullOrEmpty(bjflxx.CalcCode.Trim())) {
                // The caption for the calculation-result column is used as is. The amount and rate
                // headers append "金额" and "价差率(%)" to it.
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJG").HeaderText = bjflxx.CalcCode;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJE").HeaderText = bjflxx.CalcCode + "金额";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJCL").HeaderText = bjflxx.CalcCode + "价差率(%)";
            }
            if(!string.IsNullOrEmpty(bjflxx.SimplifiedReportCode.Trim())) {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JMBGS").HeaderText = bjflxx.SimplifiedReportCode.Trim();
            }                           
            // "Y" switches the model and spec columns to dropdown lists. Any other value uses the
            // selector lookup.
            if(bjflxx.SpecModelSumCalc.Equals("Y")) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLXHID").SearchModle = TSearchModle.smDropdownList;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLGGID").SearchModle = TSearchModle.smDropdownList;
            }else {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLXHID").SearchModle = TSearchModle.smSelector;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLGGID").SearchModle = TSearchModle.smSelector;            
            }
            // These four settings run after all the category checks, so they always win. JGBBJ,
            // CPBJ and CLZL end up visible and TZQCPBJ hidden, even though TZQCPBJ's decimal
            // places were set earlier.
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").Visible = true;
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").Visible = true;
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLZL").Visible = true;
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_TZQCPBJ").Visible = false;
            #endregion
            
            // This receives the category's EnterQuoteProduct flag, the raw trimmed txtWPID
            // (without the "0010" default used above) and sHidJSLMList.
            SetJLRBJCPCol(bjflxx.EnterQuoteProduct, txtWPID.Value.Trim(), sHidJSLMList);                        

            //设置表体编码的显示名称
            string sKey = "CYVILIA_N_XLXSBJA";
            // Cached display names are looked up under a fixed key. When the dictionary is empty,
            // the grids keep their current headers.
            Dictionary<string, string> oBQBM = BraraRia.N_MISPRO.TableCache.BQBMUtils.GetBQBMDic(sKey);
            if (oBQBM.Count > 0) {
                // The names are applied to every grid registered in CurListSetMap, not only
                // QuoteDetailGrid.
                foreach (KeyValuePair<int, ListSet> oKP in this.CurListSetMap) {
                    this.SetGridBQBM(oKP.Value.Grid, oBQBM);
                }
            }
        }
    }
}
