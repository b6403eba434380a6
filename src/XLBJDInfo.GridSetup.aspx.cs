/*
 * Builds the quote-detail grid for one pricing category. It first returns early on empty factor
 * text, or when the grid already holds more than sConColumnsCount columns. It then sets visibility
 * and read-only state on the grid's existing columns. Next it appends one numeric column per
 * adjustment factor in sBJDYZText, plus an amount column for each factor named in SalesAmountBox.
 * After that come a fixed run of price, limit, settlement, bid and hidden bookkeeping columns, and
 * finally header renames taken from the category's custom labels. Settings come from the category
 * record from XLBJDUtils.GetBJFLXX and two quote configuration records. The current item id in
 * txtWPID, or a workflow value when it is empty, decides the per-item lock and visibility rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_PUBLIC;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using System.Data.SqlClient;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.NKVersion;
using BraraRia.N_MODEL.PfXgSj;
using System.Data.Common;
using BraraRia.N_MODEL.Dialog;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 初始化表体
        /// <summary>
        /// 初始化表体
        /// </summary>
        private void InitGrid(string sBJFLID, int iXSWS, string sBJDYZText, string sYZWPIDList, string sTZJGBBJ, string sTZBJDHQLJ, string sReadOnlyYZ, string sZDWPIDList, string sPFYZID, string sHidJSLMList)
        {
            // itemBJFL supplies most of the switches and custom labels used below. csPZ_1860000
            // supplies the global options tested for the catalog depth, the PWQD columns, the PJJE
            // amount, customer material codes and the sales report columns.
            PricingCategoryInfo itemBJFL = XLBJDUtils.GetBJFLXX(sBJFLID);
            QuoteSettings csPZ_1860000 = XLBJDUtils.GetQuoteConfigByMdId(100860000);

            // An empty factor string stops the method before anything is touched. The grid then
            // keeps whatever columns and settings it already had, with no factor columns and none
            // of the fixed columns below.
            if (sBJDYZText.Equals(""))
            {
                return;
            }

            // Every full run appends columns. Once the grid holds more than sConColumnsCount
            // columns, the run is treated as already done, so a repeated call appends nothing
            // again and also skips all the visibility and lock settings below.
            if (((System.Collections.CollectionBase)QuoteDetailGrid.Columns).Count > sConColumnsCount)
                return;

            // Holds the lock decision for one factor column inside the loop. It is reset to true
            // for each column before the ZDWPID entries are checked, so a factor with no matching
            // entry stays locked.
            bool flag;

            QuoteDetailGrid.ShowPager = false;
            // The full catalog-path column starts hidden and is shown again only when the catalog
            // column exists and the flag is 'Z'. An 'N' or 'Y' setting leaves only the CPMLMC
            // column showing, and without the catalog column both stay hidden.
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZHCPMLMC").Visible = false;
            if (XLBJDUtils.ExistXSCPML())//是否存在显示产品目录列(XSCPML)
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPMLMC").Visible = true;
                if (csPZ_1860000.SalesProductFlag == "Z")//显示产品目录:N-不显示 ;Y-显示最末级 ;Z-显示全部
                {
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_ZHCPMLMC").Visible = true;
                }
            }
            else
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPMLMC").Visible = false;
            }
            //是否存在显示供应客户列
            if (XLBJDUtils.ExistSupplyCustomer())
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_GYKH").Visible = true;
            }
            else
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_GYKH").Visible = false;
            }
            // The three PWQD columns move together: 'Y' shows the id, name and description
            // columns, and any other value, empty included, hides all three.
            if (csPZ_1860000.SalesPositionChannel == "Y")//显示配碗清单
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_PWQDID").Visible = true;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_PWQDWLMC").Visible = true;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_PWQDMS").Visible = true;
            }
            else
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_PWQDID").Visible = false;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_PWQDWLMC").Visible = false;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_PWQDMS").Visible = false;
            }
            // Only the true branch changes anything: the series-standard id column is swapped for
            // its description column. Otherwise both keep the visibility they already had.
            if (itemBJFL.IsSeriesDescriptionShown())
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLBZID").Visible = false;
                QuoteDetailGrid.FindColumnByFieldName("XLBZ_XLBZMS").Visible = true;
            }

            //判断费用类型中“显示报价单行情成本”是否显示
            if (itemBJFL.HasQuoteAcquirePath())
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = true;
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").Visible = false;
            //是否显示成本字段
            if (itemBJFL.HasAccessory())
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = true;
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").Visible = false;

            if (itemBJFL.XSJGBJJChecked())
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = true;
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").Visible = false;

            // A non-empty SimplifiedReportUserId, rather than a flag, decides whether the JMBGS
            // column shows. Its header may later be replaced from SimplifiedReportCode.
            if (!itemBJFL.SimplifiedReportUserId.Equals(""))
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JMBGS").Visible = true;
            }
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JMBGS").Visible = false;
            //是否显示零售价格表价，维护界面数据存在显示,报价清单带出显示
            if (itemBJFL.ShowHistoryQuote == "Y")
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_LSJGBBJ").Visible = true;
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_LSJGBBJ").Visible = false;

            // Whether the price-book column is locked depends first on the user's role. For a
            // sales rep or dealer only option BJU049 matters, and only 'N' locks the column; any
            // other value leaves its ReadOnly as it already was rather than setting it false.
            if (XLBJDUtils.IsXSY(CurSession.UserId.Trim()) || XLBJDUtils.IsJXS(CurSession.UserId.Trim()))
            {
                if (GetOption(100860000, "BJU049") == "N")//允许经销商修改表价
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = true;
            }
            else
            {
                // For other users, sTZJGBBJ '1' locks the column outright. Otherwise the lock
                // depends on whether the current item id appears in the category's
                // PriceBookMinUnitId list, and an empty list unlocks it.
                if (sTZJGBBJ.Trim().Equals("1"))
                {
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = true;
                }
                else
                {
                    if (!itemBJFL.PriceBookMinUnitId.Equals(""))
                    {
                        // The list is wrapped in commas and searched for the item id, with '0010'
                        // standing in when txtWPID is empty. Example: PriceBookMinUnitId
                        // '0010,0020' with an empty txtWPID gives ',0010,0020,' containing '0010',
                        // so the column is read-only.
                        string sJGBBJZDWPID = "," + itemBJFL.PriceBookMinUnitId + ",";
                        string sWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                        if (sJGBBJZDWPID.Contains(sWPID))
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = true;
                        else
                            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = false;
                    }
                    else
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").ReadOnly = false;
                }
            }
            // The BJDHQCLCB lock follows sTZBJDHQLJ alone, regardless of role: '1' locks it and
            // any other value unlocks it.
            if (sTZBJDHQLJ.Trim().Equals("1"))
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").ReadOnly = true;
            else
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").ReadOnly = false;

            string sYZWPIDListTemp = sYZWPIDList;
            // sYZWPIDList is split on ';' with empty entries dropped, because each entry
            // 'factorId|item,item' already uses commas inside. Example: 'A|0010,0020;B|0030;'
            // yields two entries, and the trailing separator adds none.
            string[] strYZWPIDList = sYZWPIDListTemp.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string sWPID1 = "";
            // sWPID1 is the fallback item id for the factor rules when txtWPID is empty: the first
            // value that the workflow helper loads for 'XLXSBJ_BJD'. It stays empty when sBJFLID
            // is empty or nothing is loaded; every rule that reads it runs only under a non-empty
            // sBJFLID.
            if (!sBJFLID.Equals(""))
            {
                ListItemCollection BYY = new ListItemCollection();
                WorkFlowUtils.SetListItemCollection_WFYWSW("XLXSBJ_BJD", BYY, false);
                if (BYY.Count > 0)
                {
                    sWPID1 = BYY[0].Value.Trim();
                }
            }
            string strBJDYZText = sBJDYZText;
            // sBJDYZText and sReadOnlyYZ are split on ',' with empty entries kept, and are read in
            // parallel by the same index. Entry i of the first is 'factorId|header'; entry i of
            // the second is 'factorId|flag', where 'Y' marks a read-only factor. sReadOnlyYZ
            // therefore needs an entry for every position that reaches the read-only check.
            string[] strBJDYZTextList = strBJDYZText.Split(',');
            string sReadOnlyYZTemp = sReadOnlyYZ;
            string[] strReadOnlyYZList = sReadOnlyYZTemp.Split(',');
            string sZDWPIDListTemp2 = sZDWPIDList;
            // Has the same 'factorId|item,item' shape as sYZWPIDList. For each read-only factor,
            // its entry names the items for which the lock is kept.
            string[] strZDWPIDList = sZDWPIDListTemp2.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            //增加印字列
            for (int i = 0; i < strBJDYZTextList.Length; i++)
            {
                // Each factor yields an editable numeric column bound to TZYZ_<factorId>. When the
                // factor id is named in SalesAmountBox, a read-only amount column bound to
                // TZYZJE_<factorId> is added right after it.
                gtAjaxGridViewColumn gColumn = new gtAjaxGridViewColumn();

                // The factor's ConditionType picks the header rewrite. For type '1', '(JD)',
                // '(KD)', '(DD)', '(MD)', '(SX)' and '(MP)' become '(%)', '(JJ)' becomes '(元)',
                // '(XX)' becomes '不参与调价', and '()', '(MX)' and '(DX)' are removed. For other types
                // '(JJ)' is removed and '(DD)', '(MD)', '(SX)', '(XX)', '(MX)' and '(DX)' stay.
                // Example: 'Fee(JJ)' becomes 'Fee(元)' for type '1' and 'Fee' otherwise.
                if (XLBJDUtils.GetYZXXByYZID(strBJDYZTextList[i].Split('|')[0].Trim()).ConditionType == "1")
                    gColumn.HeaderText = strBJDYZTextList[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").Replace("(JJ)", "(元)").Replace("(KD)", "(%)").Replace("(DD)", "(%)").Replace("(MD)", "(%)")
                    .Replace("(XX)", "不参与调价").Replace("(MX)", "").Replace("(DX)", "").Replace("(SX)", "(%)").Replace("(MP)","(%)");
                else
                    gColumn.HeaderText = strBJDYZTextList[i].Split('|')[1].Trim().Replace("()", "").Replace("(JD)", "(%)").Replace("(JJ)", "").Replace("(KD)", "(%)").Replace("(MP)", "(%)");
                // The TZYZ_ prefix is also what the visibility pass after the loop looks up by
                // field name, so the two must stay in step.
                gColumn.DataField = "TZYZ_" + strBJDYZTextList[i].Split('|')[0].Trim();
                // Width grows with the rewritten header: under 8 characters it is a fixed 80
                // pixels, otherwise length*10+20, so a 10-character header gets 120 pixels.
                if (gColumn.HeaderText.Length < 8)
                {
                    gColumn.Width = System.Web.UI.WebControls.Unit.Pixel(80);
                }
                else
                {
                    gColumn.Width = System.Web.UI.WebControls.Unit.Pixel(gColumn.HeaderText.Length * 10+20);
                }
                gColumn.EditType = TEditType.FloatEdit;
                // Decimal places come from the marker at the end of the raw 'id|header' entry,
                // before any rewrite: '(MX)' or '(DX)' give 4, '(JJ)' gives 6, anything else gives
                // 2. A marker in the middle of the text does not count.
                if (strBJDYZTextList[i].Trim().EndsWith("(MX)") || strBJDYZTextList[i].Trim().EndsWith("(DX)"))
                {
                    gColumn.NumberDecimalPlace = 4;
                }
                else if (strBJDYZTextList[i].Trim().EndsWith("(JJ)"))
                {
                    gColumn.NumberDecimalPlace = 6;
                }
                else
                {
                    gColumn.NumberDecimalPlace = 2;
                }

                // A trailing '()' marks a hidden factor. Its column is still added, but it gets no
                // calculate flag and no lock rule, and its amount column is hidden as well.
                if (!strBJDYZTextList[i].Trim().EndsWith("()"))
                {
                    gColumn.Visible = true;
                    gColumn.CalculateField = true;
                    // With a pricing category, a factor flagged 'Y' is locked unless a ZDWPID
                    // entry for the same factor id leaves the current item out. Factors with any
                    // other flag keep their default ReadOnly.
                    if (!sBJFLID.Equals(""))
                    {
                        flag = true;
                        if (strReadOnlyYZList[i].Trim().Split('|')[1].Trim().Equals("Y"))
                        {
                            for (int j = 0; j < strZDWPIDList.Length; j++)
                            {
                                string sYZID = strZDWPIDList[j].Split('|')[0].Trim();
                                // Each matching ZDWPID entry overwrites flag, so with repeated
                                // factor ids the last entry wins. Example: read-only entry 'A|Y',
                                // ZDWPID 'A|0010,0020', empty txtWPID and sWPID1 '0020' give
                                // ',0010,0020,' containing ',0020,', so the column is read-only.
                                // For item '0030' it would be editable.
                                if (sYZID.Equals(strReadOnlyYZList[i].Split('|')[0].Trim()))
                                {
                                    string sWPIDList = "," + strZDWPIDList[j].Split('|')[1].Trim() + ",";
                                    string sWPID = txtWPID.Value.Trim().Equals("") ? sWPID1 : txtWPID.Value.Trim();
                                    if (sWPIDList.Contains("," + sWPID + ","))
                                        flag = true;
                                    else
                                        flag = false;
                                }
                            }
                            gColumn.ReadOnly = flag;
                        }
                    }
                    else
                    {
                        // Without a pricing category the 'Y' flag alone locks the column, and no
                        // item list is consulted.
                        if (strReadOnlyYZList[i].Trim().Split('|')[1].Trim().Equals("Y"))
                            gColumn.ReadOnly = true;
                    }
                }
                else
                {
                    gColumn.Visible = false;
                }
                // Among the columns this method appends, only the remark and ZDXJJCL columns turn
                // filtering on; the factor and amount columns here turn it off.
                gColumn.FilterColumn = false;
                this.QuoteDetailGrid.Columns.Add(gColumn);

                // An amount column follows a factor only when the SalesAmountBox text contains the
                // factor id anywhere in it. Its header strips every marker and any '%' from the
                // label and appends '金额(元)', so 'Fee(KD)' becomes 'Fee金额(元)'.
                if (((TextBox)(this.SalesAmountBox)).Text.Trim().Contains(strBJDYZTextList[i].Split('|')[0].Trim()))
                {
                    gtAjaxGridViewColumn gkColumn = new gtAjaxGridViewColumn();
                    gkColumn.HeaderText = strBJDYZTextList[i].Split('|')[1].Trim().Replace("%", "").Replace("(JJ)", "").Replace("()", "").Replace("(XX)", "").Replace("(JD)", "").Replace("(KD)", "").Replace("(DD)", "").Replace("(MD)", "").Replace("(MX)", "").Replace("(DX)", "").Replace("(SX)", "").Replace("(MP)", "") + "金额(元)";
                    gkColumn.DataField = "TZYZJE_" + strBJDYZTextList[i].Split('|')[0].Trim();
                    if (gkColumn.HeaderText.Length < 8)
                    {
                        gkColumn.Width = System.Web.UI.WebControls.Unit.Pixel(80);
                    }
                    else
                    {
                        gkColumn.Width = System.Web.UI.WebControls.Unit.Pixel(gkColumn.HeaderText.Length * 10+20);
                    }
                    gkColumn.EditType = TEditType.FloatEdit;
                    // Amount columns are always read-only with 2 decimals. Only their visibility
                    // follows the factor's '()' marker.
                    gkColumn.ReadOnly = true;
                    gkColumn.NumberDecimalPlace = 2;
                    gkColumn.FilterColumn = false;
                    if (!strBJDYZTextList[i].Trim().EndsWith("()"))
                    {
                        gkColumn.Visible = true;
                    }
                    else
                    {
                        gkColumn.Visible = false;
                    }
                    this.QuoteDetailGrid.Columns.Add(gkColumn);
                }
            }

            //判断印字列是否显示
            if (!sBJFLID.Equals(""))
            {
                // A second pass over the factor columns just added. Each 'factorId|items' entry
                // hides TZYZ_<factorId> when the current item (txtWPID, else sWPID1) is not in its
                // list. Factors without an entry keep the visibility set in the loop. This pass
                // only hides columns, never shows them, and leaves the matching TZYZJE_ amount
                // columns as they were.
                for (int i = 0; i < strYZWPIDList.Length; i++)
                {
                    string strYZID = strYZWPIDList[i].Split('|')[0].Trim();
                    string sWPIDList = "," + strYZWPIDList[i].Split('|')[1].Trim() + ",";
                    string sWPID = txtWPID.Value.Trim().Equals("") ? sWPID1 : txtWPID.Value.Trim();
                    if (!sWPIDList.Contains("," + sWPID + ","))
                    {
                        this.QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + strYZID).Visible = false;
                    }

                }
            }

            // The price-book label defaults to '表价' when the category gives none. GetBtnLength
            // takes the label by ref, so the button caption and the JGBBJ header use the value as
            // it stands after that call, and the button width is whatever the helper returns.
            string sJGBBJ = itemBJFL.PriceBookQuoteCode.Equals("") ? "表价" : itemBJFL.PriceBookQuoteCode;
            ((WebControl)btnMaterialCost).Width = XLBJDUtils.GetBtnLength(ref sJGBBJ, true);
            btnMaterialCost.Caption = sJGBBJ;
            QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").HeaderText = sJGBBJ;

            // SpecModelSumCalc 'Y' switches the model and specification lookups to search without
            // a button. Any other value gives them the sorted SQL search.
            if (itemBJFL.SpecModelSumCalc.Equals("Y"))
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLXHID").SearchModle = TSearchModle.SearchNoButton;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLGGID").SearchModle = TSearchModle.SearchNoButton;
            }
            else
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLXHID").SearchModle = TSearchModle.SearchWithSQLSorted;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLGGID").SearchModle = TSearchModle.SearchWithSQLSorted;
            }

            //铜用量比例、铝用量比例、铝合金用量比例是否显示
            QuoteSettings csPZ_1860014 = XLBJDUtils.GetQuoteConfigByMdId(100860014);
            //铜用量比例
            gtAjaxGridViewColumn grdTCLYLBL = new gtAjaxGridViewColumn();
            grdTCLYLBL.HeaderText = "铜用量比例";
            grdTCLYLBL.DataField = "TCLYLBL";
            grdTCLYLBL.Width = Unit.Pixel(80);
            grdTCLYLBL.EditType = TEditType.FloatEdit;
            grdTCLYLBL.NumberDecimalPlace = 2;
            grdTCLYLBL.ReadOnly = true;
            if (!csPZ_1860014.TopPartsMaterialId.Equals(""))
                grdTCLYLBL.Visible = true;
            else
                grdTCLYLBL.Visible = false;
            grdTCLYLBL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTCLYLBL);
            //铝用量比例
            gtAjaxGridViewColumn grdLCLYLBL = new gtAjaxGridViewColumn();
            grdLCLYLBL.HeaderText = "铝用量比例";
            grdLCLYLBL.DataField = "LCLYLBL";
            grdLCLYLBL.Width = Unit.Pixel(80);
            grdLCLYLBL.EditType = TEditType.FloatEdit;
            grdLCLYLBL.NumberDecimalPlace = 2;
            grdLCLYLBL.ReadOnly = true;
            if (!csPZ_1860014.LowerQuoteMaterialId.Equals(""))
                grdLCLYLBL.Visible = true;
            else
                grdLCLYLBL.Visible = false;
            grdLCLYLBL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdLCLYLBL);
            //铝合金用量比例
            gtAjaxGridViewColumn grdLHJCLYLBL = new gtAjaxGridViewColumn();
            grdLHJCLYLBL.HeaderText = "铝合金用量比例";
            grdLHJCLYLBL.DataField = "LHJCLYLBL";
            grdLHJCLYLBL.Width = Unit.Pixel(100);
            grdLHJCLYLBL.EditType = TEditType.FloatEdit;
            grdLHJCLYLBL.NumberDecimalPlace = 2;
            grdLHJCLYLBL.ReadOnly = true;
            if (!csPZ_1860014.ComboQuoteMaterialId.Equals(""))
                grdLHJCLYLBL.Visible = true;
            else
                grdLHJCLYLBL.Visible = false;
            grdLHJCLYLBL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdLHJCLYLBL);
            //调整前报价
            gtAjaxGridViewColumn grdTZQCPBJ = new gtAjaxGridViewColumn();
            // The pre-adjustment quote is added hidden and read-only whatever the settings. Its
            // decimals use the larger of ProductQuoteDecimals and iXSWS, as do the quote, product
            // limit and limit-difference columns: category '4' with iXSWS 2 gives 4.
            grdTZQCPBJ.HeaderText = "调整前报价";
            grdTZQCPBJ.DataField = "XLXSBJDMX_TZQCPBJ";
            grdTZQCPBJ.Width = Unit.Pixel(80);
            grdTZQCPBJ.EditType = TEditType.FloatEdit;
            grdTZQCPBJ.NumberDecimalPlace = CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) > iXSWS ? CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals):iXSWS;
            grdTZQCPBJ.ReadOnly = true;
            grdTZQCPBJ.Visible = false;
            grdTZQCPBJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZQCPBJ);
            //调整报价(%)
            gtAjaxGridViewColumn grdTZCPBJ = new gtAjaxGridViewColumn();
            // The quote-adjustment percentage has 6 decimals, is a calculate field and shows only
            // under XSTZCPBJChecked. It sets no lock here.
            grdTZCPBJ.HeaderText = "调整报价(%)";
            grdTZCPBJ.DataField = "XLXSBJDMX_TZCPBJ";
            grdTZCPBJ.Width = Unit.Pixel(80);
            grdTZCPBJ.EditType = TEditType.FloatEdit;
            grdTZCPBJ.NumberDecimalPlace = 6;
            grdTZCPBJ.CalculateField = true;
            if (itemBJFL.XSTZCPBJChecked()) grdTZCPBJ.Visible = true;
            else grdTZCPBJ.Visible = false;
            grdTZCPBJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZCPBJ);
            //报价
            gtAjaxGridViewColumn grdCPBJ = new gtAjaxGridViewColumn();
            // The quote column sets neither visibility nor lock here. Its lock is decided near the
            // end from InvestQuote and ProductQuoteMaxUnitId, and QuoteCode may replace its
            // header.
            grdCPBJ.HeaderText = "报价";
            grdCPBJ.DataField = "XLXSBJDMX_CPBJ";
            grdCPBJ.Width = Unit.Pixel(80);
            grdCPBJ.EditType = TEditType.FloatEdit;
            grdCPBJ.NumberDecimalPlace = CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) > iXSWS ? CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) : iXSWS;
            grdCPBJ.CalculateField = true;
            grdCPBJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCPBJ);
            //报价金额
            gtAjaxGridViewColumn grdTZQBJJE = new gtAjaxGridViewColumn();
            // This pre-adjustment amount column shows only when adjustment amounts are enabled.
            // When they are not, the final amount column below borrows this same label.
            grdTZQBJJE.HeaderText = "报价金额";
            grdTZQBJJE.DataField = "XLXSBJDMX_TZQBJJE";
            grdTZQBJJE.Width = Unit.Pixel(80);
            grdTZQBJJE.EditType = TEditType.FloatEdit;
            grdTZQBJJE.NumberDecimalPlace = 2;
            grdTZQBJJE.ReadOnly = true;
            if (itemBJFL.XSTZBJJEChecked()) grdTZQBJJE.Visible = true;
            else grdTZQBJJE.Visible = false;
            grdTZQBJJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZQBJJE);
            //调整金额(元)
            gtAjaxGridViewColumn grdTZBJJE = new gtAjaxGridViewColumn();
            grdTZBJJE.HeaderText = "调整金额(元)";
            grdTZBJJE.DataField = "XLXSBJDMX_TZBJJE";
            grdTZBJJE.Width = Unit.Pixel(80);
            grdTZBJJE.EditType = TEditType.FloatEdit;
            grdTZBJJE.NumberDecimalPlace = 2;
            grdTZBJJE.CalculateField = true;
            if (itemBJFL.XSTZBJJEChecked()) grdTZBJJE.Visible = true;
            else grdTZBJJE.Visible = false;
            grdTZBJJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZBJJE);
            //调整后报价金额
            gtAjaxGridViewColumn grdBJJE = new gtAjaxGridViewColumn();
            // XSTZBJJEChecked drives four columns together: the pre-adjustment amount, the
            // adjustment amount, the adjusted unit price, and this column's header. When it is
            // off, the first three are hidden and this final amount, which sets no visibility, is
            // labelled '报价金额'. QuoteCode may later replace the header again.
            if (itemBJFL.XSTZBJJEChecked())
                grdBJJE.HeaderText = "调整后报价金额";
            else
                grdBJJE.HeaderText = "报价金额";
            grdBJJE.DataField = "XLXSBJDMX_BJJE";
            grdBJJE.Width = Unit.Pixel(90);
            grdBJJE.EditType = TEditType.FloatEdit;
            grdBJJE.NumberDecimalPlace = 2;
            grdBJJE.ReadOnly = true;
            grdBJJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdBJJE);
            //盘具金额            
            gtAjaxGridViewColumn grdPJJE = new gtAjaxGridViewColumn();
            // The PJJE amount is read-only, sets no decimals, and shows only when the global
            // WholesaleQuotePrice option is 'Y'.
            grdPJJE.HeaderText = "盘具金额";
            grdPJJE.DataField = "XLXSBJDMX_PJJE";
            grdPJJE.Width = Unit.Pixel(80);
            grdPJJE.EditType = TEditType.FloatEdit;
            grdPJJE.CalculateField = false;
            grdPJJE.ReadOnly = true;
            grdPJJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdPJJE);
            if (csPZ_1860000.WholesaleQuotePrice == "Y") grdPJJE.Visible = true;
            else grdPJJE.Visible = false;


            //调整后单价
            gtAjaxGridViewColumn grdTZHDJ = new gtAjaxGridViewColumn();
            grdTZHDJ.HeaderText = "调整后单价";
            grdTZHDJ.DataField = "TZHDJ";
            grdTZHDJ.Width = Unit.Pixel(90);
            grdTZHDJ.EditType = TEditType.FloatEdit;
            // The adjusted unit price uses iXSWS directly, not the larger-of rule applied to the
            // quote columns. Like the other adjustment columns, it shows only under
            // XSTZBJJEChecked.
            grdTZHDJ.NumberDecimalPlace = iXSWS;
            grdTZHDJ.ReadOnly = true;
            if (itemBJFL.XSTZBJJEChecked()) grdTZHDJ.Visible = true;
            else grdTZHDJ.Visible = false;
            grdTZHDJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZHDJ);

            //意向价
            gtAjaxGridViewColumn grdYXJ = new gtAjaxGridViewColumn();
            grdYXJ.HeaderText = "意向价";
            grdYXJ.DataField = "XLXSBJDMX_YXJG";
            grdYXJ.Width = Unit.Pixel(80);
            grdYXJ.EditType = TEditType.FloatEdit;
            // The intent price takes ProductQuoteDecimals alone, without comparing it to iXSWS. It
            // is a calculate field that sets no lock, shown only under XSYXJChecked.
            grdYXJ.NumberDecimalPlace = CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals);
            if (itemBJFL.XSYXJChecked()) grdYXJ.Visible = true;
            else grdYXJ.Visible = false;
            grdYXJ.CalculateField = true;
            grdYXJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdYXJ);

            //材料重量(Kg)
            gtAjaxGridViewColumn grdCLZL = new gtAjaxGridViewColumn();
            // Material weight has 3 decimals, is read-only and sets no visibility here.
            grdCLZL.HeaderText = "材料重量(Kg)";
            grdCLZL.DataField = "XLXSBJDMX_CLZL";
            grdCLZL.Width = Unit.Pixel(80);
            grdCLZL.EditType = TEditType.FloatEdit;
            grdCLZL.NumberDecimalPlace = 3;
            grdCLZL.ReadOnly = true;
            grdCLZL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCLZL);

            //意向价价差率(%)
            gtAjaxGridViewColumn grdYXJJCL = new gtAjaxGridViewColumn();
            // Each difference-rate column is shown by its own category test. The intent-price rate
            // needs a non-empty UsefulMaterialType, the price-book material rate
            // HasQuoteAccessoryMaterial, the material rate HasAccessoryMaterial, and the
            // price-book rate HasBaseMaterial.
            grdYXJJCL.HeaderText = "意向价价差率(%)";
            grdYXJJCL.DataField = "XLXSBJDMX_YXJJCL";
            grdYXJJCL.Width = Unit.Pixel(120);
            grdYXJJCL.EditType = TEditType.FloatEdit;
            grdYXJJCL.NumberDecimalPlace = 2;
            grdYXJJCL.CalculateField = true;
            grdYXJJCL.ReadOnly = true;
            if (!itemBJFL.UsefulMaterialType.Equals("")) grdYXJJCL.Visible = true;
            else grdYXJJCL.Visible = false;
            grdYXJJCL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdYXJJCL);

            //表价料价价差率(%)
            gtAjaxGridViewColumn grdJGBBJLJJCL = new gtAjaxGridViewColumn();
            grdJGBBJLJJCL.HeaderText = "表价料价价差率(%)";
            grdJGBBJLJJCL.DataField = "XLXSBJDMX_JGBBJLJJCL";
            grdJGBBJLJJCL.Width = Unit.Pixel(120);
            grdJGBBJLJJCL.EditType = TEditType.FloatEdit;
            grdJGBBJLJJCL.NumberDecimalPlace = 2;
            grdJGBBJLJJCL.CalculateField = true;
            grdJGBBJLJJCL.ReadOnly = true;
            if (itemBJFL.HasQuoteAccessoryMaterial()) grdJGBBJLJJCL.Visible = true;
            else grdJGBBJLJJCL.Visible = false;
            grdJGBBJLJJCL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJGBBJLJJCL);

            //料价价差率(%)
            gtAjaxGridViewColumn grdCLCBJCL = new gtAjaxGridViewColumn();
            grdCLCBJCL.HeaderText = "料价价差率(%)";
            grdCLCBJCL.DataField = "XLXSBJDMX_CLCBJCL";
            grdCLCBJCL.Width = Unit.Pixel(120);
            grdCLCBJCL.EditType = TEditType.FloatEdit;
            grdCLCBJCL.NumberDecimalPlace = 2;
            grdCLCBJCL.CalculateField = true;
            // The material-price rate and the price-book rate become editable only when quote
            // adjustment is enabled. The intent-price rate and the price-book material rate stay
            // read-only in every case.
            if (itemBJFL.XSTZCPBJChecked())
            {
                grdCLCBJCL.ReadOnly = false;
            }
            else
                grdCLCBJCL.ReadOnly = true;
            if (itemBJFL.HasAccessoryMaterial()) grdCLCBJCL.Visible = true;
            else grdCLCBJCL.Visible = false;
            grdCLCBJCL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCLCBJCL);
           
            //表价价差率(%)
            gtAjaxGridViewColumn grdJGBBJJCL = new gtAjaxGridViewColumn();
            grdJGBBJJCL.HeaderText = "表价价差率(%)";
            grdJGBBJJCL.DataField = "XLXSBJDMX_JGBBJJCL";
            grdJGBBJJCL.Width = Unit.Pixel(90);
            grdJGBBJJCL.EditType = TEditType.FloatEdit;
            grdJGBBJJCL.NumberDecimalPlace = 2;
            grdJGBBJJCL.CalculateField = true;
            if (itemBJFL.XSTZCPBJChecked())
            {
                grdJGBBJJCL.ReadOnly = false;
            }
            else grdJGBBJJCL.ReadOnly = true;
            if (itemBJFL.HasBaseMaterial()) grdJGBBJJCL.Visible = true;
            else grdJGBBJJCL.Visible = false;
            grdJGBBJJCL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJGBBJJCL);

            //表价价差额
            gtAjaxGridViewColumn grdJGBBJJCE = new gtAjaxGridViewColumn();
            // The price-book difference amount is read-only and shows under XSJGBBJJCEChecked.
            // PriceBookQuoteCode may later prefix its header.
            grdJGBBJJCE.HeaderText = "表价价差额";
            grdJGBBJJCE.DataField = "XLXSBJDMX_JGBBJJCE";
            grdJGBBJJCE.Width = Unit.Pixel(80);
            grdJGBBJJCE.EditType = TEditType.FloatEdit;
            grdJGBBJJCE.NumberDecimalPlace = 2;
            if (itemBJFL.XSJGBBJJCEChecked())
                grdJGBBJJCE.Visible = true;
            else
                grdJGBBJJCE.Visible = false;
            grdJGBBJJCE.ReadOnly = true;
            grdJGBBJJCE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJGBBJJCE);

            //调整前最低限价
            gtAjaxGridViewColumn grdTZQZDXJ = new gtAjaxGridViewColumn();
            // The pre-adjustment minimum limit is hidden and read-only with 8 decimals, while the
            // limit-adjustment percentage after it shows only under HasInvestMinSub.
            grdTZQZDXJ.HeaderText = "调整前最低限价";
            grdTZQZDXJ.DataField = "XLXSBJDMX_TZQZDXJ";
            grdTZQZDXJ.Width = Unit.Pixel(80);
            grdTZQZDXJ.EditType = TEditType.FloatEdit;
            grdTZQZDXJ.NumberDecimalPlace = 8;
            grdTZQZDXJ.ReadOnly = true;
            grdTZQZDXJ.Visible = false;
            grdTZQZDXJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZQZDXJ);
            //调整最低限价(%)
            gtAjaxGridViewColumn grdTZZDXJ = new gtAjaxGridViewColumn();
            grdTZZDXJ.HeaderText = "调整最低限价(%)";
            grdTZZDXJ.DataField = "XLXSBJDMX_TZZDXJ";
            grdTZZDXJ.Width = Unit.Pixel(80);
            grdTZZDXJ.EditType = TEditType.FloatEdit;
            grdTZZDXJ.NumberDecimalPlace = 6;
            grdTZZDXJ.CalculateField = true;
            if (itemBJFL.HasInvestMinSub()) grdTZZDXJ.Visible = true;
            else grdTZZDXJ.Visible = false;
            grdTZZDXJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdTZZDXJ);            

            //最低限价
            gtAjaxGridViewColumn grdZDXJ = new gtAjaxGridViewColumn();
            grdZDXJ.HeaderText = "最低限价";
            grdZDXJ.DataField = "XLXSBJDMX_ZDXJ";
            grdZDXJ.Width = Unit.Pixel(80);
            grdZDXJ.EditType = TEditType.FloatEdit;
            grdZDXJ.NumberDecimalPlace = iXSWS;
            // The minimum limit shows under HasMinSub, but whether it can be adjusted follows
            // HasInvestMinSub. With it, the column becomes a calculate field and keeps its default
            // ReadOnly; without it, the column is locked. So a category can show the limit without
            // letting it be adjusted.
            if (itemBJFL.HasMinSub())
            {
                grdZDXJ.Visible = true;
            }
            else
            {
                grdZDXJ.Visible = false;
            }

            if (itemBJFL.HasInvestMinSub())
            {
                grdZDXJ.CalculateField = true;
            }
            else
            {
                grdZDXJ.ReadOnly = true;
            }
            
            grdZDXJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdZDXJ);

            //最低限价金额
            gtAjaxGridViewColumn grdZDXJJE = new gtAjaxGridViewColumn();
            grdZDXJJE.HeaderText = "最低限价金额";
            grdZDXJJE.DataField = "XLXSBJDMX_ZDXJJE";
            grdZDXJJE.Width = Unit.Pixel(80);
            grdZDXJJE.EditType = TEditType.FloatEdit;
            grdZDXJJE.NumberDecimalPlace = 2;
            // The minimum-limit amount uses the same HasMinSub switch as the limit itself, with 2
            // decimals, and is always read-only.
            if (itemBJFL.HasMinSub())
            {
                grdZDXJJE.Visible = true;
            }
            else
            {
                grdZDXJJE.Visible = false;
            }

            grdZDXJJE.ReadOnly = true;
            grdZDXJJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdZDXJJE);

            //最低限价价差率(%)
            gtAjaxGridViewColumn grdZDXJJCL = new gtAjaxGridViewColumn();
            grdZDXJJCL.HeaderText = "最低限价价差率(%)";
            grdZDXJJCL.DataField = "XLXSBJDMX_ZDXJJCL";
            grdZDXJJCL.Width = Unit.Pixel(120);
            grdZDXJJCL.EditType = TEditType.FloatEdit;
            // Decimals come from option BJU054 converted to an integer. The column shows only when
            // the category has a minimum limit and also names a MinSubMaterialType, and it is one
            // of the two filterable appended columns.
            grdZDXJJCL.NumberDecimalPlace = CMISproConvert.StrToInt(GetOption(100860000, "BJU054"));
            grdZDXJJCL.CalculateField = true;
            if (itemBJFL.HasMinSub() && !itemBJFL.MinSubMaterialType.Equals("")) grdZDXJJCL.Visible = true;
            else grdZDXJJCL.Visible = false;
            grdZDXJJCL.ReadOnly = true;
            grdZDXJJCL.FilterColumn = true;
            this.QuoteDetailGrid.Columns.Add(grdZDXJJCL);

            //结算价
            gtAjaxGridViewColumn grdJSJ = new gtAjaxGridViewColumn();
            grdJSJ.HeaderText = "结算价";
            grdJSJ.DataField = "XLXSBJDMX_JSJG";
            grdJSJ.Width = Unit.Pixel(80);
            grdJSJ.EditType = TEditType.FloatEdit;
            // A CalcDecimals value other than '0' or empty sets the settlement decimals; otherwise
            // iXSWS is used. So '3' gives 3, while '0' or '' gives iXSWS.
            if (!itemBJFL.CalcDecimals.Equals("0") && !itemBJFL.CalcDecimals.Equals(""))
            {
                int iXSWS_JSJ = CMISproConvert.StrToInt(itemBJFL.CalcDecimals);
                grdJSJ.NumberDecimalPlace = iXSWS_JSJ;
            }
            else
                grdJSJ.NumberDecimalPlace = iXSWS;
            if (itemBJFL.HasCalcFormula()) grdJSJ.Visible = true;
            else grdJSJ.Visible = false;
            grdJSJ.ReadOnly = true;
            grdJSJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJSJ);

            //结算价金额
            gtAjaxGridViewColumn grdJSJJE = new gtAjaxGridViewColumn();
            grdJSJJE.HeaderText = "结算价金额";
            grdJSJJE.DataField = "XLXSBJDMX_JSJJE";
            grdJSJJE.Width = Unit.Pixel(80);
            grdJSJJE.EditType = TEditType.FloatEdit;
            grdJSJJE.NumberDecimalPlace = 2;
            // The settlement amount and its rate need both a calc formula and a non-empty
            // CalcMaterialType, while the settlement price above needs only the formula. All three
            // are read-only.
            if (itemBJFL.HasCalcFormula() && !itemBJFL.CalcMaterialType.Equals(""))
            {
                grdJSJJE.Visible = true;
            }
            else
            {
                grdJSJJE.Visible = false;
            }
            grdJSJJE.ReadOnly = true;
            grdJSJJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJSJJE);

            //结算价价差率(%)
            gtAjaxGridViewColumn grdJSJJCL = new gtAjaxGridViewColumn();
            grdJSJJCL.HeaderText = "结算价价差率(%)";
            grdJSJJCL.DataField = "XLXSBJDMX_JSJJCL";
            grdJSJJCL.Width = Unit.Pixel(80);
            grdJSJJCL.EditType = TEditType.FloatEdit;
            grdJSJJCL.NumberDecimalPlace = 2;
            if (itemBJFL.HasCalcFormula() && !itemBJFL.CalcMaterialType.Equals(""))
            {
                grdJSJJCL.Visible = true;
            }
            else
            {
                grdJSJJCL.Visible = false;
            }
            grdJSJJCL.ReadOnly = true;
            grdJSJJCL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJSJJCL);

            //原始产品
            gtAjaxGridViewColumn grdYSCP = new gtAjaxGridViewColumn();
            grdYSCP.HeaderText = "原始产品";
            grdYSCP.DataField = "XLXSBJDMX_YSCP";
            grdYSCP.Width = Unit.Pixel(200);
            grdYSCP.EditType = TEditType.Default;
            // The original-product, print and package text columns each follow their own category
            // flag. They are 200-pixel plain text columns with no lock set.
            if (itemBJFL.XSYSCPChecked())
                grdYSCP.Visible = true;
            else
                grdYSCP.Visible = false;
            grdYSCP.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdYSCP);
            
            //客户料号
            gtAjaxGridViewColumn grdKHWLID = new gtAjaxGridViewColumn();
            grdKHWLID.HeaderText = "客户物料编码";
            grdKHWLID.DataField = "XLXSBJDMX_KHWLID";
            grdKHWLID.Width = Unit.Pixel(200);
            grdKHWLID.EditType = TEditType.Default;
            // Customer material codes show when DetailSubjectInfo contains 'KHWLDR' anywhere in
            // its text. The calculate flag is set after the column is added.
            if (csPZ_1860000.DetailSubjectInfo.Contains("KHWLDR")) grdKHWLID.Visible = true;
            else grdKHWLID.Visible = false;
            grdKHWLID.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdKHWLID);
            grdKHWLID.CalculateField = true;
            //印字
            gtAjaxGridViewColumn grdYZ = new gtAjaxGridViewColumn();
            grdYZ.HeaderText = "印字";
            grdYZ.DataField = "XLXSBJDMX_YZ";
            grdYZ.Width = Unit.Pixel(200);
            grdYZ.EditType = TEditType.Default;
            if (itemBJFL.XSYZChecked())
                grdYZ.Visible = true;
            else
                grdYZ.Visible = false;
            grdYZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdYZ);
            //包号
            gtAjaxGridViewColumn grdFBH = new gtAjaxGridViewColumn();
            grdFBH.HeaderText = "包号";
            grdFBH.DataField = "XLXSBJDMX_FBH";
            grdFBH.Width = Unit.Pixel(200);
            grdFBH.EditType = TEditType.Default;
            if (itemBJFL.XSBHChecked())
                grdFBH.Visible = true;
            else
                grdFBH.Visible = false;
            grdFBH.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdFBH);
            //产品报价限价
            gtAjaxGridViewColumn grdCPBJXJ = new gtAjaxGridViewColumn();
            grdCPBJXJ.HeaderText = "产品报价限价";
            grdCPBJXJ.DataField = "XLXSBJDMX_CPBJXJ";
            grdCPBJXJ.Width = Unit.Pixel(80);
            grdCPBJXJ.EditType = TEditType.FloatEdit;
            grdCPBJXJ.CalculateField = true;
            grdCPBJXJ.NumberDecimalPlace = CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) > iXSWS ? CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) : iXSWS;
            // All five limit columns (product limit, limit discount, limit markup, limit-to-quote
            // difference and amount limit) show or hide together on XSCPBJXJChecked. The discount,
            // markup and difference columns are locked, while the product limit and the amount
            // limit set no lock.
            if (itemBJFL.XSCPBJXJChecked())
                grdCPBJXJ.Visible = true;
            else
                grdCPBJXJ.Visible = false;
            grdCPBJXJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCPBJXJ);
            //报价限价扣点
            gtAjaxGridViewColumn grdBJXJKD = new gtAjaxGridViewColumn();
            grdBJXJKD.HeaderText = "报价限价扣点";
            grdBJXJKD.DataField = "XLXSBJDMX_BJXJKD";
            grdBJXJKD.Width = Unit.Pixel(80);
            grdBJXJKD.EditType = TEditType.FloatEdit;
            grdBJXJKD.NumberDecimalPlace = 2;
            if (itemBJFL.XSCPBJXJChecked())
                grdBJXJKD.Visible = true;
            else
                grdBJXJKD.Visible = false;
            grdBJXJKD.FilterColumn = false;
            grdBJXJKD.ReadOnly = true;
            this.QuoteDetailGrid.Columns.Add(grdBJXJKD);
            //报价限价加价
            gtAjaxGridViewColumn grdBJXJJJ = new gtAjaxGridViewColumn();
            grdBJXJJJ.HeaderText = "报价限价加价";
            grdBJXJJJ.DataField = "XLXSBJDMX_BJXJJJ";
            grdBJXJJJ.Width = Unit.Pixel(80);
            grdBJXJJJ.EditType = TEditType.FloatEdit;
            grdBJXJJJ.NumberDecimalPlace = 6;
            if (itemBJFL.XSCPBJXJChecked())
                grdBJXJJJ.Visible = true;
            else
                grdBJXJJJ.Visible = false;
            grdBJXJJJ.FilterColumn = false;
            grdBJXJJJ.ReadOnly = true;
            this.QuoteDetailGrid.Columns.Add(grdBJXJJJ);

            //报价限价差额
            gtAjaxGridViewColumn grdBJXJCE = new gtAjaxGridViewColumn();
            grdBJXJCE.HeaderText = "限价与报价差额";
            grdBJXJCE.DataField = "XJBJCE";
            grdBJXJCE.Width = Unit.Pixel(104);
            grdBJXJCE.EditType = TEditType.FloatEdit;
            grdBJXJCE.NumberDecimalPlace = CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) > iXSWS ? CMISproConvert.StrToInt(itemBJFL.ProductQuoteDecimals) : iXSWS;
            if (itemBJFL.XSCPBJXJChecked())
                grdBJXJCE.Visible = true;
            else
                grdBJXJCE.Visible = false;
            grdBJXJCE.FilterColumn = false;
            grdBJXJCE.ReadOnly = true;
            this.QuoteDetailGrid.Columns.Add(grdBJXJCE);

            //报价金额限价
            gtAjaxGridViewColumn grdBJJEXJ = new gtAjaxGridViewColumn();
            grdBJJEXJ.HeaderText = "报价金额限价";
            grdBJJEXJ.DataField = "XLXSBJDMX_BJJEXJ";
            grdBJJEXJ.Width = Unit.Pixel(80);
            grdBJJEXJ.EditType = TEditType.FloatEdit;
            grdBJJEXJ.NumberDecimalPlace = 2;
            if (itemBJFL.XSCPBJXJChecked())
                grdBJJEXJ.Visible = true;
            else
                grdBJJEXJ.Visible = false;
            grdBJJEXJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdBJJEXJ);

            //备注
            gtAjaxGridViewColumn gRemark = new gtAjaxGridViewColumn();
            // The remark column sets no visibility or lock, uses plain text editing, and is one of
            // the two filterable appended columns.
            gRemark.HeaderText = "备注";
            gRemark.DataField = "XLXSBJDMX_BZ";
            gRemark.Width = Unit.Pixel(200);
            gRemark.EditType = TEditType.Default;
            gRemark.FilterColumn = true;
            this.QuoteDetailGrid.Columns.Add(gRemark);

            //报价产品锁定
            gtAjaxGridViewColumn grdBJCPSD = new gtAjaxGridViewColumn();
            // The product-lock checkbox is hidden and read-only. The quote-lock checkbox after it
            // is visible and takes a QuoteCode-based header later when one is set.
            grdBJCPSD.HeaderText = "报价产品锁定";
            grdBJCPSD.DataField = "XLXSBJDMX_BJCPSD";
            grdBJCPSD.Width = Unit.Pixel(60);
            grdBJCPSD.EditType = TEditType.CheckBox;
            grdBJCPSD.CalculateField = true;
            grdBJCPSD.ReadOnly = true;
            grdBJCPSD.Visible = false;
            grdBJCPSD.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdBJCPSD);

            //报价锁定
            gtAjaxGridViewColumn grdBJSDBZ = new gtAjaxGridViewColumn();
            grdBJSDBZ.HeaderText = "报价锁定";
            grdBJSDBZ.DataField = "XLXSBJDMX_BJSDBZ";
            grdBJSDBZ.Width = Unit.Pixel(60);
            grdBJSDBZ.EditType = TEditType.CheckBox;
            grdBJSDBZ.CalculateField = true;
            grdBJSDBZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdBJSDBZ);

            //按料价价差率算报价
            gtAjaxGridViewColumn grdCLCBSDBZ = new gtAjaxGridViewColumn();
            // This checkbox shares the HasQuoteAcquirePath switch with the BJDHQCLCB column. Its
            // header has '报价' replaced by QuoteCode further down.
            grdCLCBSDBZ.HeaderText = "按料价价差率算报价";
            grdCLCBSDBZ.DataField = "XLXSBJDMX_CLCBJCLSDBZ";
            grdCLCBSDBZ.Width = Unit.Pixel(90);
            grdCLCBSDBZ.EditType = TEditType.CheckBox;
            grdCLCBSDBZ.CalculateField = true;
            if (itemBJFL.HasQuoteAcquirePath()) grdCLCBSDBZ.Visible = true;
            else grdCLCBSDBZ.Visible = false;
            grdCLCBSDBZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCLCBSDBZ);
            

            //物料信息
            gtAjaxGridViewColumn grdWLXX = new gtAjaxGridViewColumn();
            // Material info and the three bid columns (bid flag, quantity and amount) share one
            // switch, SalesReportInfo 'Y', and all four are read-only.
            grdWLXX.HeaderText = "物料信息";
            grdWLXX.DataField = "WLXX";
            grdWLXX.Width = Unit.Pixel(100);
            grdWLXX.EditType = TEditType.Default;
            grdWLXX.FilterColumn = false;
            grdWLXX.ReadOnly = true;
            this.QuoteDetailGrid.Columns.Add(grdWLXX);
            if (csPZ_1860000.SalesReportInfo == "Y")
            {
                grdWLXX.Visible = true;
            }
            else
            {
                grdWLXX.Visible = false;
            }

            //中标
            gtAjaxGridViewColumn grdZB = new gtAjaxGridViewColumn();
            grdZB.HeaderText = "中标";
            grdZB.DataField = "XLXSBJDMX_ZB";
            grdZB.Width = Unit.Pixel(60);
            grdZB.EditType = TEditType.CheckBox;
            grdZB.CalculateField = false;
            grdZB.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdZB);
            grdZB.ReadOnly = true;
            
            if (csPZ_1860000.SalesReportInfo == "Y")
            {
                grdZB.Visible = true;
            }
            else
            {
                grdZB.Visible = false;
            }
            
            //中标数量
            gtAjaxGridViewColumn grdZBSL = new gtAjaxGridViewColumn();
            grdZBSL.HeaderText = "中标数量";
            grdZBSL.DataField = "XLXSBJDMX_ZBSL";
            grdZBSL.Width = Unit.Pixel(80);
            grdZBSL.EditType = TEditType.FloatEdit;
            grdZBSL.NumberDecimalPlace = 2;
            grdZBSL.ReadOnly = true;
            if (csPZ_1860000.SalesReportInfo == "Y")
                grdZBSL.Visible = true;
            else
                grdZBSL.Visible = false;
            grdZBSL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdZBSL);
            //中标金额
            gtAjaxGridViewColumn grdZBJE = new gtAjaxGridViewColumn();
            grdZBJE.HeaderText = "中标金额";
            grdZBJE.DataField = "XLXSBJDMX_ZBJE";
            grdZBJE.EditType = TEditType.FloatEdit;
            grdZBJE.Width = Unit.Pixel(80);
            grdZBJE.ReadOnly = true;
            grdZBJE.NumberDecimalPlace = 2;
            if (csPZ_1860000.SalesReportInfo == "Y")
                grdZBJE.Visible = true;
            else
                grdZBJE.Visible = false;
            grdZBJE.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdZBJE);

            //维护人工号
            gtAjaxGridViewColumn grdWHRID = new gtAjaxGridViewColumn();
            // The maintainer id column is hidden. The maintainer name and maintenance time columns
            // that follow set no visibility, are read-only, and the time uses a date-time editor.
            grdWHRID.HeaderText = "维护人工号";
            grdWHRID.DataField = "XLXSBJDMX_WHRID";
            grdWHRID.Width = Unit.Pixel(70);
            grdWHRID.EditType = TEditType.Default;
            grdWHRID.Visible = false;
            grdWHRID.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdWHRID);

            //维护人
            gtAjaxGridViewColumn grdWHR = new gtAjaxGridViewColumn();
            grdWHR.HeaderText = "维护人";
            grdWHR.DataField = "XLXSBJDMX_WHR";
            grdWHR.Width = Unit.Pixel(72);
            grdWHR.EditType = TEditType.Default;
            grdWHR.ReadOnly = true;
            grdWHR.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdWHR);

            //维护时间
            gtAjaxGridViewColumn grdWHSJ = new gtAjaxGridViewColumn();
            grdWHSJ.HeaderText = "维护时间";
            grdWHSJ.DataField = "XLXSBJDMX_WHSJ";
            grdWHSJ.Width = Unit.Pixel(125);
            grdWHSJ.EditType = TEditType.DateTimeEdit;
            grdWHSJ.DateTimeEditKind = TDateTimeEditKinds.DateTime;
            grdWHSJ.ReadOnly = true;
            grdWHSJ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdWHSJ);

            //有无清单
            gtAjaxGridViewColumn grdHasCLQD = new gtAjaxGridViewColumn();
            // From here on, the appended columns are hidden bookkeeping fields. Most are read-only
            // plain columns that show nothing but keep their DataField names on the grid.
            grdHasCLQD.HeaderText = "有无清单";
            grdHasCLQD.DataField = "HasCLQD";
            grdHasCLQD.Width = Unit.Pixel(72);
            grdHasCLQD.EditType = TEditType.Default;
            grdHasCLQD.ReadOnly = true;
            grdHasCLQD.Visible = false;
            grdHasCLQD.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdHasCLQD);

            //有无用量制定申请
            gtAjaxGridViewColumn grdHasYLDZSQ = new gtAjaxGridViewColumn();
            grdHasYLDZSQ.HeaderText = "有无用量制定申请";
            grdHasYLDZSQ.DataField = "HasYLDZSQ";
            grdHasYLDZSQ.Width = Unit.Pixel(72);
            grdHasYLDZSQ.EditType = TEditType.Default;
            grdHasYLDZSQ.ReadOnly = true;
            grdHasYLDZSQ.Visible = false;
            grdHasYLDZSQ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdHasYLDZSQ);
            //更新基价因子值
            gtAjaxGridViewColumn grdUpdJJYZList = new gtAjaxGridViewColumn();
            grdUpdJJYZList.HeaderText = "更新基价因子值";
            grdUpdJJYZList.DataField = "UpdJJYZList";
            grdUpdJJYZList.Width = Unit.Pixel(72);
            grdUpdJJYZList.EditType = TEditType.Default;
            grdUpdJJYZList.ReadOnly = true;
            grdUpdJJYZList.Visible = false;
            grdUpdJJYZList.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdUpdJJYZList);
            //有无产品目录
            gtAjaxGridViewColumn grdHasCPMLID = new gtAjaxGridViewColumn();
            grdHasCPMLID.HeaderText = "有无产品目录";
            grdHasCPMLID.DataField = "HasCPMLID";
            grdHasCPMLID.Width = Unit.Pixel(72);
            grdHasCPMLID.EditType = TEditType.Default;
            grdHasCPMLID.ReadOnly = true;
            grdHasCPMLID.Visible = false;
            grdHasCPMLID.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdHasCPMLID);

            //报价来源
            gtAjaxGridViewColumn grdXLXSBJDMX_BJLY = new gtAjaxGridViewColumn();
            grdXLXSBJDMX_BJLY.HeaderText = "报价来源";
            grdXLXSBJDMX_BJLY.DataField = "XLXSBJDMX_BJLY";
            grdXLXSBJDMX_BJLY.Width = Unit.Pixel(72);
            grdXLXSBJDMX_BJLY.EditType = TEditType.Default;
            grdXLXSBJDMX_BJLY.ReadOnly = true;
            grdXLXSBJDMX_BJLY.Visible = false;
            grdXLXSBJDMX_BJLY.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdXLXSBJDMX_BJLY);

            //报价调价操作
            gtAjaxGridViewColumn grdXLBJDMX_BJTJCZ = new gtAjaxGridViewColumn();
            grdXLBJDMX_BJTJCZ.HeaderText = "报价调价操作";
            grdXLBJDMX_BJTJCZ.DataField = "XLXSBJDMX_BJTJCZ";
            grdXLBJDMX_BJTJCZ.Width = Unit.Pixel(72);
            grdXLBJDMX_BJTJCZ.EditType = TEditType.Default;
            grdXLBJDMX_BJTJCZ.ReadOnly = true;
            grdXLBJDMX_BJTJCZ.Visible = false;
            grdXLBJDMX_BJTJCZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdXLBJDMX_BJTJCZ);
            //盘费要素清空标志
            gtAjaxGridViewColumn grdPFYSQKBZ = new gtAjaxGridViewColumn();
            grdPFYSQKBZ.HeaderText = "盘费要素清空标志";
            grdPFYSQKBZ.DataField = "PFYSQKBZ";
            grdPFYSQKBZ.Width = Unit.Pixel(72);
            grdPFYSQKBZ.EditType = TEditType.Default;
            grdPFYSQKBZ.ReadOnly = true;
            grdPFYSQKBZ.Visible = false;
            grdPFYSQKBZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdPFYSQKBZ);
            //盘费要素清空标志
            gtAjaxGridViewColumn grdHasFDJL = new gtAjaxGridViewColumn();
            grdHasFDJL.HeaderText = "盘费要素清空标志";
            grdHasFDJL.DataField = "HasFDJL";
            grdHasFDJL.Width = Unit.Pixel(72);
            grdHasFDJL.EditType = TEditType.Default;
            grdHasFDJL.ReadOnly = true;
            grdHasFDJL.Visible = false;
            grdHasFDJL.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdHasFDJL);
            //定制生产
            gtAjaxGridViewColumn grdDZSC = new gtAjaxGridViewColumn();
            grdDZSC.HeaderText = "定制生产";
            grdDZSC.DataField = "XLXSBJDMX_DZSC";
            grdDZSC.Width = Unit.Pixel(72);
            grdDZSC.EditType = TEditType.Default;
            grdDZSC.ReadOnly = true;
            grdDZSC.Visible = false;
            grdDZSC.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdDZSC);

            //报价单行情材料成本调整
            gtAjaxGridViewColumn grdBJDHQCLCBTZ = new gtAjaxGridViewColumn();
            grdBJDHQCLCBTZ.HeaderText = "报价单行情材料成本调整";
            grdBJDHQCLCBTZ.DataField = "XLXSBJDMX_BJDHQCLCBTZ";
            grdBJDHQCLCBTZ.Width = Unit.Pixel(72);
            grdBJDHQCLCBTZ.EditType = TEditType.Default;
            grdBJDHQCLCBTZ.ReadOnly = true;
            grdBJDHQCLCBTZ.Visible = false;
            grdBJDHQCLCBTZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdBJDHQCLCBTZ);

            //最低限价报价单ID
            gtAjaxGridViewColumn grdXLXSBJDMX_ZDXJBJDID = new gtAjaxGridViewColumn();
            grdXLXSBJDMX_ZDXJBJDID.HeaderText = "最低限价报价单ID";
            grdXLXSBJDMX_ZDXJBJDID.DataField = "XLXSBJDMX_ZDXJBJDID";
            grdXLXSBJDMX_ZDXJBJDID.Width = Unit.Pixel(72);
            grdXLXSBJDMX_ZDXJBJDID.EditType = TEditType.Default;
            grdXLXSBJDMX_ZDXJBJDID.ReadOnly = true;
            grdXLXSBJDMX_ZDXJBJDID.Visible = false;
            grdXLXSBJDMX_ZDXJBJDID.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdXLXSBJDMX_ZDXJBJDID);

            //最低限价报价单序号
            gtAjaxGridViewColumn grdXLXSBJDMX_ZDXJBJDXH = new gtAjaxGridViewColumn();
            grdXLXSBJDMX_ZDXJBJDXH.HeaderText = "最低限价报价单序号";
            grdXLXSBJDMX_ZDXJBJDXH.DataField = "XLXSBJDMX_ZDXJBJDXH";
            grdXLXSBJDMX_ZDXJBJDXH.Width = Unit.Pixel(80);
            grdXLXSBJDMX_ZDXJBJDXH.EditType = TEditType.FloatEdit;
            // The limit quote sequence number is a numeric column with 0 decimals, so it displays
            // as a whole number.
            grdXLXSBJDMX_ZDXJBJDXH.NumberDecimalPlace = 0;
            grdXLXSBJDMX_ZDXJBJDXH.ReadOnly = true;
            grdXLXSBJDMX_ZDXJBJDXH.Visible = false;
            grdXLXSBJDMX_ZDXJBJDXH.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdXLXSBJDMX_ZDXJBJDXH);

            //下单标准
            gtAjaxGridViewColumn grdXLXSBJDMX_XDXLBZID = new gtAjaxGridViewColumn();
            // The ordering standard and ordering model columns are hidden like their neighbours,
            // but they set no lock.
            grdXLXSBJDMX_XDXLBZID.HeaderText = "下单标准";
            grdXLXSBJDMX_XDXLBZID.DataField = "XLXSBJDMX_XDXLBZID";
            grdXLXSBJDMX_XDXLBZID.Width = Unit.Pixel(70);
            grdXLXSBJDMX_XDXLBZID.EditType = TEditType.Default;
            grdXLXSBJDMX_XDXLBZID.Visible = false;
            grdXLXSBJDMX_XDXLBZID.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdXLXSBJDMX_XDXLBZID);

            //下单型号
            gtAjaxGridViewColumn grdXLXSBJDMX_XDXLXHID = new gtAjaxGridViewColumn();
            grdXLXSBJDMX_XDXLXHID.HeaderText = "下单型号";
            grdXLXSBJDMX_XDXLXHID.DataField = "XLXSBJDMX_XDXLXHID";
            grdXLXSBJDMX_XDXLXHID.Width = Unit.Pixel(70);
            grdXLXSBJDMX_XDXLXHID.EditType = TEditType.Default;
            grdXLXSBJDMX_XDXLXHID.Visible = false;
            grdXLXSBJDMX_XDXLXHID.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdXLXSBJDMX_XDXLXHID);            

            //产品重复
            gtAjaxGridViewColumn grdCPCF = new gtAjaxGridViewColumn();
            grdCPCF.HeaderText = "产品重复";
            grdCPCF.DataField = "CPCF";
            grdCPCF.Width = Unit.Pixel(72);
            grdCPCF.EditType = TEditType.Default;
            grdCPCF.ReadOnly = true;
            grdCPCF.Visible = false;
            grdCPCF.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCPCF);

            //产品数量重复
            gtAjaxGridViewColumn grdCPSLCF = new gtAjaxGridViewColumn();
            grdCPSLCF.HeaderText = "产品数量重复";
            grdCPSLCF.DataField = "CPSLCF";
            grdCPSLCF.Width = Unit.Pixel(72);
            grdCPSLCF.EditType = TEditType.Default;
            grdCPSLCF.ReadOnly = true;
            grdCPSLCF.Visible = false;
            grdCPSLCF.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdCPSLCF);

            //规格数量重复
            gtAjaxGridViewColumn grdGGSLCF = new gtAjaxGridViewColumn();
            grdGGSLCF.HeaderText = "规格数量重复";
            grdGGSLCF.DataField = "GGSLCF";
            grdGGSLCF.Width = Unit.Pixel(72);
            grdGGSLCF.EditType = TEditType.Default;
            grdGGSLCF.ReadOnly = true;
            grdGGSLCF.Visible = false;
            grdGGSLCF.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdGGSLCF);
            
            //价格表表价调整
            gtAjaxGridViewColumn grdJGBBJTZ = new gtAjaxGridViewColumn();
            grdJGBBJTZ.HeaderText = "价格表表价调整";
            grdJGBBJTZ.DataField = "XLXSBJDMX_JGBBJTZ";
            grdJGBBJTZ.Width = Unit.Pixel(72);
            grdJGBBJTZ.EditType = TEditType.Default;
            grdJGBBJTZ.ReadOnly = true;
            grdJGBBJTZ.Visible = false;
            grdJGBBJTZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJGBBJTZ);
            //标准
            gtAjaxGridViewColumn grdBZTXYS = new gtAjaxGridViewColumn();
            grdBZTXYS.HeaderText = "标准";
            grdBZTXYS.DataField = "BZTXYS";
            grdBZTXYS.Width = Unit.Pixel(72);
            grdBZTXYS.EditType = TEditType.Default;
            grdBZTXYS.ReadOnly = true;
            grdBZTXYS.Visible = false;
            grdBZTXYS.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdBZTXYS);
            //JGF标志
            gtAjaxGridViewColumn grdJGFBZ = new gtAjaxGridViewColumn();
            grdJGFBZ.HeaderText = "JGF标志";
            grdJGFBZ.DataField = "XLXSBJDMX_JGFBZ";
            grdJGFBZ.Width = Unit.Pixel(72);
            grdJGFBZ.EditType = TEditType.Default;
            grdJGFBZ.ReadOnly = true;
            grdJGFBZ.Visible = false;
            grdJGFBZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdJGFBZ);

            //用量制定明细调整
            gtAjaxGridViewColumn grdYLZDYXTZ = new gtAjaxGridViewColumn();
            grdYLZDYXTZ.HeaderText = "用量制定明细调整";
            grdYLZDYXTZ.DataField = "YLZDYXTZ";
            grdYLZDYXTZ.Width = Unit.Pixel(72);
            grdYLZDYXTZ.EditType = TEditType.Default;
            grdYLZDYXTZ.ReadOnly = true;
            grdYLZDYXTZ.Visible = false;
            grdYLZDYXTZ.FilterColumn = false;
            this.QuoteDetailGrid.Columns.Add(grdYLZDYXTZ);


            //价格表调整部分提示重新命名
            string strJGBBJZT = "按料价价差率算报价";
            if (!string.IsNullOrEmpty(itemBJFL.PriceBookQuoteCode))
            {
                // PriceBookQuoteCode, trimmed, prefixes three headers. For example, 'X' gives
                // 'X料价价差率(%)', 'X价差率(%)' and 'X价差额'.
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJLJJCL").HeaderText = itemBJFL.PriceBookQuoteCode.Trim() + "料价价差率(%)";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCL").HeaderText = itemBJFL.PriceBookQuoteCode.Trim() + "价差率(%)";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJJCE").HeaderText = itemBJFL.PriceBookQuoteCode.Trim() + "价差额";
            }


            if (!string.IsNullOrEmpty(itemBJFL.QuoteAcquirePathCode.Trim()))
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").HeaderText = itemBJFL.QuoteAcquirePathCode.Trim();
            }

            if (!string.IsNullOrEmpty(itemBJFL.QuoteCode.Trim()))
            {
                // QuoteCode renames four headers at once. For example, 'Y' turns the checkbox
                // label into '按料价价差率算Y' and gives the quote, amount and lock columns 'Y', 'Y金额'
                // and 'Y锁定'.
                strJGBBJZT = strJGBBJZT.Replace("报价", itemBJFL.QuoteCode);
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCBJCLSDBZ").HeaderText = strJGBBJZT;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").HeaderText = itemBJFL.QuoteCode.Trim();
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJJE").HeaderText = itemBJFL.QuoteCode.Trim() + "金额";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJSDBZ").HeaderText = itemBJFL.QuoteCode.Trim() + "锁定";
            }

            //结算价
            if (!string.IsNullOrEmpty(itemBJFL.CalcCode.Trim()))
            {
                // CalcCode becomes the settlement price header and prefixes the settlement amount
                // and rate headers.
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJG").HeaderText = itemBJFL.CalcCode;
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJE").HeaderText = itemBJFL.CalcCode + "金额";
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JSJJCL").HeaderText = itemBJFL.CalcCode + "价差率(%)";

            }

            if (!string.IsNullOrEmpty(itemBJFL.SimplifiedReportCode.Trim()))
            {
                QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JMBGS").HeaderText = itemBJFL.SimplifiedReportCode.Trim();
            }

            //判断费用类型中“表价锁定”是否确定
            if (itemBJFL.InvestQuote.Trim().Equals("1")) QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = true;
            else
            {
                if (!itemBJFL.ProductQuoteMaxUnitId.Equals(""))
                {
                    string sCPBJZDWPID = "," + itemBJFL.ProductQuoteMaxUnitId + ",";
                    string sWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                    if (sCPBJZDWPID.Contains(sWPID))
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = true;
                    else
                        QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = false;
                }
                else
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CPBJ").ReadOnly = false;
            }           
            if (!sBJFLID.Equals(""))
            {
                // Gets the raw txtWPID value with no fallback item id. When YXLRBJCP returns false
                // for EnterQuoteProductId and that item, new rows are blocked and the five product
                // lookup columns are locked.
                SetJLRBJCPCol(itemBJFL.EnterQuoteProduct,txtWPID.Value.Trim(),sHidJSLMList);
                if (!YXLRBJCP(itemBJFL.EnterQuoteProductId, txtWPID.Value.Trim()))
                {
                    this.QuoteDetailGrid.CanInsert = false;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLXHID").ReadOnly = true;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLGGID").ReadOnly = true;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_XLBZID").ReadOnly = true;
                    QuoteDetailGrid.FindColumnByFieldName("XLBZ_XLBZMS").ReadOnly = true;
                    QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_DYDJID").ReadOnly = true;
                }
            }

            #region 表体字段
            string strColCode = "U20261363_N_XLXSBJA";
            // Labels are fetched once for strColCode, and an empty dictionary skips relabelling.
            // Otherwise SetGridBQBM is applied to the grid of every entry in base.CurListSetMap.
            Dictionary<string, string> bqDic = BQBMUtils.GetBQBMDic(strColCode);//这里的界面编码是单据编码不是表体编码
            if (bqDic.Count > 0)
            {
                foreach (var Map in base.CurListSetMap)
                {
                    SetGridBQBM(Map.Value.Grid, bqDic);
                }
            }
            #endregion
        }

        #endregion
    }


}
