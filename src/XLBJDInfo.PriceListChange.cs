/*
 * Two postback handlers of the sales quote page. When a price list is chosen, the first handler
 * reloads that list's header settings into hidden text fields. In insert or update mode it then
 * reprices every newly added detail row from the quote date's copper and aluminium prices. The
 * order matters: the header fields and metal prices are written first because the per-row pricing
 * call reads them back from the page controls, and the grid edits are committed only after the
 * loop. When a referrer is chosen, the second handler fills the manager, department and area
 * combos and then runs the manager-name handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Control;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Utility;
using BraraRia.N_MODEL.Page;
using BraraRia.N_WORKFLOW.workflowLog;
using Newtonsoft.Json;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 页面事
        /// <summary>
        /// Refreshes the price-list header fields and, when the quote is editable, recalculates
        /// list price, costs, quote and floor price for each new detail row.
        /// </summary>
        protected void cbxJGBID_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that a price list with no matching row leaves these fields blank
            // instead of keeping the previous list's values.
            ClassIdList.Text = "";
            txtBJLY.Text = "";
            txtJGBIDS.Text = "";
            PriceRuleText.Text = "";
            SettlementMethod.Text = "";



            TDatabase aDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder aSQL = new SqlBuilder(aDatabase);

            // Only the first returned row is used. The LEFT JOIN keeps the price list even when it
            // has no catalogue row.
            aSQL.Add("select XLXSJGB_CPMLID,XLXSCPML_CPMLLX,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_JGBIDS,XLXSJGB_TJYS,XLXSJGB_JSBLFS ");
            aSQL.Add("from XLXSJGB ");//价格表
            aSQL.Add("left join XLXSCPML on XLXSCPML_CPMLID=XLXSJGB_CPMLID ");
            aSQL.Add("where XLXSJGB_MXBH='JGB' and XLXSJGB_JGBID=:pJGBID ");
            // The price-list key is taken from InstitutionCombo, not from the sender.
            aSQL.ParamByName("pJGBID").Value = InstitutionCombo.SelectedValue.Trim();

            DataSet aDataSet = aDatabase.OpenDataSet(aSQL);

            // With no matching row, all five fields stay empty, and the repricing below still runs
            // with empty source and class values.
            if (aDataSet.Tables[0].Rows.Count > 0)
            {
                // ClassIdList is filled only when the catalogue type is "Y". A missing catalogue
                // row yields DBNull, which becomes "" and so leaves ClassIdList empty.
                if (aDataSet.Tables[0].Rows[0]["XLXSCPML_CPMLLX"].ToString().Trim().Equals("Y"))
                {
                    ClassIdList.Text = aDataSet.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim();       //价格表指定客户
                }
                txtBJLY.Text = aDataSet.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();             //价格表价格来源
                txtJGBIDS.Text = aDataSet.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim();         //价格表指定客户
                PriceRuleText.Text = aDataSet.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();          //价格表调价要素
                SettlementMethod.Text = aDataSet.Tables[0].Rows[0]["XLXSJGB_JSBLFS"].ToString().Trim();         //价格表结算比例方式

            }


            // Repricing is limited to insert and update. In other states only the header fields
            // above change.
            if (ControlState == TControlState.csInsert || ControlState == TControlState.csUpdate)
            {
                // Both lookups are loaded once for the "BJD" scope and reused by CalcRow on every
                // row.
                Dictionary<string, string> dicTJYZIDXX = XLBJDUtils.GetTJYZIDXX("BJD");     //调价要素
                Dictionary<string, string> dicTYZZYZIDXX = XLBJDUtils.GetTYZZYZIDXX("BJD");

                // The quote-category settings are read once here and passed unchanged into each
                // row's price lookup.
                PricingCategoryInfo aBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());     //报价方案信息数据

                string TZCLHQ = aBJFLXX.InvestMaterialFetch;             //调整材料获取
                string TBJCLID = aBJFLXX.SubstituteMaterialId;
                string LBJCLID = aBJFLXX.LinkedMaterialId;
                string BJDHQLY = aBJFLXX.QuoteAcquireSource;             //报价单获取来源


                #region 计算报价日期对应的 T和T+1的利金
                // The result is keyed "TJ" and "LJ". Both are converted with 0 as the fallback
                // argument before the label refresh uses them.
                Dictionary<string, string> dicTLJ = GetMetalPricesByDate(QuoteDate.Text, CategoryCombo.SelectedValue.Trim(), BaseQuoteCheck.Checked, InstitutionCombo.SelectedValue.Trim());
                CopperPrice.Value = CMISproConvert.StrToFloat(dicTLJ["TJ"], 0);
                AluminumPrice.Value = CMISproConvert.StrToFloat(dicTLJ["LJ"], 0);
                InitLable_TLJ();
                #endregion


                #region 计算报价单明细的价格表价格
                // Only NewRows are visited, so detail rows already saved on the quote keep their
                // prices.
                foreach (GridViewRow agvrow in QuoteDetailGrid.NewRows)
                {
                    #region 命令参数
                    // These values are captured before any edit to the row. The lookup and the
                    // BJLY test further down therefore see the row's previous price, cost and
                    // source.
                    string XLXHID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLXHID", agvrow).ToString().Trim();              //型号ID
                    string XLGGID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLGGID", agvrow).ToString().Trim();              //规格ID
                    string XLBZID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XLBZID", agvrow).ToString().Trim();              //包装ID
                    string DYDJID = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_DYDJID", agvrow).ToString().Trim();              //等级ID
                    string JLDW = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JLDW", agvrow).ToString().Trim();              //计量单位
                    string BJLY = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJLY", agvrow).Trim();              //报价来源
                    string WGCPBZ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_WGCPBZ", agvrow).Trim();              //外购材料
                    string JGBBJ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JGBBJ", agvrow).Trim();              //价格表报价
                    string JGBJJ = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JGBJJ", agvrow).Trim();              //价格表加价 
                    string CLCB = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_CLCB", agvrow).Trim();              //材料成本
                    string BJDHQCLCB = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJDHQCLCB", agvrow).Trim();              //报价单获取成本

                    #endregion


                    #region 根据订单型号、规格、包装、等级ID获取价格表信息
                    // The header values are read on every pass, so CopperPrice and
                    // AluminumPrice must be set before this loop. The first argument is passed
                    // as an empty string.
                    Dictionary<string, double> dicJGBXX = XLBJDUtils.GetBJDMXBaseJG("", QuoteDate.Text.Trim(), BaseQuoteCheck.Checked, SalesDecimalPlaces
                                                                                            , CopperPrice.Value.ToString().Trim(), AluminumPrice.Value.ToString().Trim()
                                                                                            , GetOption(100860000, "BJU003"), GetOption(100860000, "BJU018")
                                                                                            , InstitutionCombo.SelectedValue.Trim(), txtBJLY.Text.Trim(), ClassIdList.Text.Trim()
                                                                                            , CategoryCombo.SelectedValue.Trim()
                                                                                            , BJDHQLY //报价单获取来源
                                                                                            , TZCLHQ   //调整材料获取
                                                                                            , TBJCLID
                                                                                            , LBJCLID
                                                                                            , XLXHID, XLGGID, XLBZID, DYDJID
                                                                                            , JLDW, BJLY, WGCPBZ, JGBBJ
                                                                                            , JGBJJ, CLCB, BJDHQCLCB

                                                                                            );

                    // The base list price is written back before CalcRow so the quote calculation
                    // can work from the new list price.
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBBJ", dicJGBXX["XLXSBJDMX_JGBBJ"].ToString());

                    // This tests the BJLY captured above, not the "JGBBJ" written later in the
                    // loop. The adjust flag is reset to "N" only for a price list that passes
                    // IsJGEJGB, and only when the old source was neither "SSJGBBJ" nor "Y".
                    if (!BJLY.Equals("SSJGBBJ") && !BJLY.Equals("Y") && XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                        QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBBJTZ", "N");
                    // Stamps the row with the server's time of this list-price refresh.
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBBJGXSJ", MISproUtils.GetServerTime().ToString().Trim());

                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBJJ", dicJGBXX["XLXSBJDMX_JGBJJ"].ToString());
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_CLCB", dicJGBXX["XLXSBJDMX_CLCB"].ToString());
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJDHQCLCB", dicJGBXX["XLXSBJDMX_BJDHQCLCB"].ToString());

                    // The cost-adjust flag is reset because the cost has just been recomputed from
                    // the price list.
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJDHQCLCBTZ", "N");
                    #region 公网模块集装规则
                    // JZ01 alone is taken as the sign that JZ01 to JZ20 are all present. The
                    // twenty trimmed values are joined with "|" and a final "|0" is appended, so
                    // values 1 to 20 give "1|2|…|20|0" (21 segments).
                    if (dicJGBXX.ContainsKey("JZ01"))
                    {
                        QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "UpdJJYZList", dicJGBXX["JZ01"].ToString().Trim() + "|" +
                        dicJGBXX["JZ02"].ToString().Trim() + "|" +
                        dicJGBXX["JZ03"].ToString().Trim() + "|" +
                        dicJGBXX["JZ04"].ToString().Trim() + "|" +
                        dicJGBXX["JZ05"].ToString().Trim() + "|" +
                        dicJGBXX["JZ06"].ToString().Trim() + "|" +
                        dicJGBXX["JZ07"].ToString().Trim() + "|" +
                        dicJGBXX["JZ08"].ToString().Trim() + "|" +
                        dicJGBXX["JZ09"].ToString().Trim() + "|" +
                        dicJGBXX["JZ10"].ToString().Trim() + "|" +
                        dicJGBXX["JZ11"].ToString().Trim() + "|" +
                        dicJGBXX["JZ12"].ToString().Trim() + "|" +
                        dicJGBXX["JZ13"].ToString().Trim() + "|" +
                        dicJGBXX["JZ14"].ToString().Trim() + "|" +
                        dicJGBXX["JZ15"].ToString().Trim() + "|" +
                        dicJGBXX["JZ16"].ToString().Trim() + "|" +
                        dicJGBXX["JZ17"].ToString().Trim() + "|" +
                        dicJGBXX["JZ18"].ToString().Trim() + "|" +
                        dicJGBXX["JZ19"].ToString().Trim() + "|" +
                        dicJGBXX["JZ20"].ToString().Trim() + "|0"
                        );
                    }
                    else
                    {
                        // Cleared so that a rule list from a previously selected price list does
                        // not stay on the row.
                        QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "UpdJJYZList", "");
                    }
                    #endregion
                    #endregion


                    #region 重新计算报价单明细的报价
                    // CalcRow runs after the price-list fields are edited, using the category's
                    // product-quote decimals. Every key read below must be present in its result.
                    Dictionary<string, double> dicCB = CalcRow(agvrow, dicTJYZIDXX, dicTYZZYZIDXX, aBJFLXX.ProductQuoteDecimals);


                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJXJKD", dicCB["XLXSBJDMX_BJXJKD"].ToString());
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJXJJJ", dicCB["XLXSBJDMX_BJXJJJ"].ToString());
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XJBJCE", dicCB["XJBJCE"].ToString());
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_TZQCPBJ", dicCB["XLXSBJDMX_TZQCPBJ"].ToString());
                    // This is the only value given a fixed format: "F6" rounds to six decimals, so
                    // 12.3456789 becomes "12.345679". The others use default double formatting.
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_TZCPBJ", dicCB["XLXSBJDMX_TZCPBJ"].ToString("F6"));
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_CPBJ", dicCB["XLXSBJDMX_CPBJ"].ToString());
                    // The row is marked as priced from the price list by the adjust-factor
                    // calculation. A later change of price list will therefore see "JGBBJ" as the
                    // old source in the test above.
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJLY", "JGBBJ");
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJTJCZ", "TJYZJS");

                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_TZQBJJE", dicCB["XLXSBJDMX_TZQBJJE"].ToString());          //调整前报金额
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_BJJE", dicCB["XLXSBJDMX_BJJE"].ToString());                //报价金额   
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "TZHDJ", dicCB["TZHDJ"].ToString());                //调整后单价  

                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBBJJCL", dicCB["XLXSBJDMX_JGBBJJCL"].ToString());             //价格表报价进场量
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBBJJCE", dicCB["XLXSBJDMX_JGBBJJCE"].ToString());             //价格表报价进场额
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_CLCBJCL", dicCB["XLXSBJDMX_CLCBJCL"].ToString());               //材料成本进场量
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JGBBJLJJCL", dicCB["XLXSBJDMX_JGBBJLJJCL"].ToString());           //价格表报价尽量进场量
                    // The lock on the material-cost entry quantity is cleared, so the recalculated
                    // value is not treated as user-fixed.
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_CLCBJCLSDBZ", "N");               //材料成本进场量锁定

                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_TZQZDXJ", dicCB["XLXSBJDMX_TZQZDXJ"].ToString());               //调整前最低限价
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_TZZDXJ", dicCB["XLXSBJDMX_TZZDXJ"].ToString());                //调整最低限价
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_ZDXJ", dicCB["XLXSBJDMX_ZDXJ"].ToString());                  //最低限价
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JSJG", dicCB["XLXSBJDMX_JSJG"].ToString());                  //计算价格
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JSJJE", dicCB["XLXSBJDMX_JSJJE"].ToString());                 //计算结算金额
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_JSJJCL", dicCB["XLXSBJDMX_JSJJCL"].ToString());                //计算结算进场量
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_ZDXJJCL", dicCB["XLXSBJDMX_ZDXJJCL"].ToString());              //最低限价进场量
                    QuoteDetailGrid.EditNewRow(agvrow.RowIndex, "XLXSBJDMX_ZDXJJE", dicCB["XLXSBJDMX_ZDXJJE"].ToString());              //最低限价金额

                    #endregion
                }
                #endregion





                // All EditNewRow writes from the loop are committed together once every new row
                // has been processed.
                QuoteDetailGrid.CommitEdit();
            }
        }

        /// <summary>
        /// Fills the sales manager, department and (conditionally) area from the selected referrer,
        /// or clears them when no referrer is chosen. It then re-runs the manager-name handler.
        /// </summary>
        protected void cbxTXY_SelectedIndexChanged(object sender, EventArgs e)
        {
            // && binds before ||, so this reads (!IsPostBack && not insert) || view || delete. On
            // a first load it continues only in insert mode, and in view or delete mode it always
            // returns.
            if (IsPostBack == false && ControlState != TControlState.csInsert || ControlState == TControlState.csView || ControlState == TControlState.csDelete) return;

            // Loaded before the branch because both branches consult PriceBookAdjustRule.
            PricingCategoryInfo aBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            if (!ReferrerCombo.SelectedValue.Trim().Equals(""))
            {
                TDatabase aDatabase = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder aSQL = new SqlBuilder(aDatabase);
                // A no-op on a new builder.
                aSQL.Clear();
                // B is the referrer's superior, matched on A's superior number. The superior's
                // XSY_TXY becomes the manager. With no superior, that column is DBNull and the
                // manager is set to "".
                aSQL.Add(" select A.XSY_BMID,A.XSY_XSYBH,A.XSY_XSQYID,B.XSY_TXY from XSY A ");
                aSQL.Add(" LEFT JOIN XSY B ON B.XSY_XSYBH = A.XSY_SJXSYBH ");
                aSQL.Add(" WHERE A.XSY_TXY = :pXSY_TXY ");
                aSQL.ParamByName("pXSY_TXY").Value = ReferrerCombo.SelectedValue.Trim();
                DataSet ds = aDatabase.OpenDataSet(aSQL);
                // With no matching salesperson, the three combos keep their current selections.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    SalesManagerCombo.SelectedValue = ds.Tables[0].Rows[0]["XSY_TXY"].ToString().Trim();
                    SalesDeptCombo.SelectedValue = ds.Tables[0].Rows[0]["XSY_BMID"].ToString().Trim();
                    // When the rule contains "2", the sales area is left as it is rather than
                    // taken from the referrer.
                    if (!aBJFLXX.PriceBookAdjustRule.Contains("2"))
                    {
                        SalesAreaCombo.SelectedValue = ds.Tables[0].Rows[0]["XSY_XSQYID"].ToString().Trim();
                    }
                }
            }
            else
            {
                // No referrer: manager and department are cleared, and the area is cleared under
                // the same "2" rule.
                SalesManagerCombo.SelectedValue = "";
                SalesDeptCombo.SelectedValue = "";
                if (!aBJFLXX.PriceBookAdjustRule.Contains("2"))
                {
                    SalesAreaCombo.SelectedValue = "";
                }
            }
            // Cascades to the manager handler with null sender and args, so that handler must not
            // depend on either.
            cbxXSJLMC_SelectedIndexChanged(null, null);
        }
        #endregion
    }
}
