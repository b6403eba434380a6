/*
 * Recalculates a sales quote's header figures from its detail rows and writes them back to the
 * header record. UpdateXLXSBJD sums the XLXSBJDMX rows for the quote ID in txtBJDID and picks
 * formulas from flags on the PricingCategoryInfo it receives. It fills the TotalAmount,
 * ProfitRate, RetailMarkup, MinPriceMarkup, TotalQuantity and txtYSFY controls, then runs one
 * update on XLXSBJD that reads those control values back. The same SqlBuilder is cleared and
 * reused for every query. Two small page helpers follow: one selects a referrer value and adds it
 * first when missing, and one reacts to a changed quote date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using BraraRia.N_WORKFLOW;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.N_CONTROL.Page;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Control;
using BraraRia.N_CONTROL.Collections;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Workflow;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// Aggregates run without GROUP BY, so they return one row even when the quote has no
        /// details. Its sums are then NULL, which reads back through the 0.0 fallback. The ...QDN
        /// variables stay 0 unless one of the three unit-price flags is "Y".
        /// </summary>
        private void UpdateXLXSBJD(TDatabase dberp, SqlBuilder SQL, PricingCategoryInfo bjflxx, bool bBJSM)
        {
            double ZJE = 0;
            double LRE = 0;
            double ZZL = 0;
            double CPJE = 0;
            double CLCB = 0;
            double BJDCLCB = 0;
            double ZDXJ = 0;
            double JGBBJLJJCL = 0;
            double LJF0ZJE = 0;
            double PJZJE = 0;
            double ZJEQDN = 0;
            double LREQDN = 0;
            double CPJEQDN = 0;
            double CLCBQDN = 0;
            double BJDCLCBQDN = 0;
            double ZDXJQDN = 0;
            double LJF0ZJEQDN = 0;
            SQL.Clear();
            SQL.Add(" select sum(XLXSBJDMX_BJJE) as ZJE,sum(XLXSBJDMX_PJJE) as PJZJE,sum(XLXSBJDMX_JGBBJJCE) as LRE,sum(XLXSBJDMX_CLZL) as ZZL,");
            SQL.Add("       sum(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL) as CPJE,sum(XLXSBJDMX_CLCB*XLXSBJDMX_BJSL) as CLCB,");
            SQL.Add("       sum(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL) as BJDCLCB,sum(XLXSBJDMX_ZDXJ*XLXSBJDMX_BJSL) as ZDXJ ");
            // LJF0ZJE adds a row's BJJE only when the chosen cost column is nonzero: CLCB for
            // AccessoryMaterialType "1", and BJDHQCLCB for every other type.
            if (bjflxx.AccessoryMaterialType.Equals("1")) 
            {
                SQL.Add(" ,sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) as LJF0ZJE ");
            }
            else
            {
                SQL.Add(" ,sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) as LJF0ZJE ");
            }
            // The ...QDN columns repeat the sums but multiply each row by 0 when its CLZL is 0.
            // Rows without quantity drop out, so a row with CLZL 0 and BJJE 50 adds 50 to ZJE but
            // nothing to ZJEQDN.
            if (bjflxx.QuoteMaterialUnitPrice.Equals("Y") || bjflxx.AccessoryUnitPrice.Equals("Y") || bjflxx.MinSubUnitPrice.Equals("Y"))
            {
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_BJJE ) as ZJEQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_JGBBJJCE ) as LREQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL ) as CPJEQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_CLCB*XLXSBJDMX_BJSL ) as CLCBQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL ) as BJDCLCBQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_ZDXJ*XLXSBJDMX_BJSL ) as ZDXJQDN ");
                if (bjflxx.AccessoryMaterialType.Equals("1"))
                    SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end ) as LJF0ZJEQDN ");
                else
                    SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end ) as LJF0ZJEQDN ");
            }
            SQL.Add(" from XLXSBJDMX");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
            SQL.ParamByName("pBJDID").Value = this.txtBJDID.Text.Trim();
            DataSet ds1 = dberp.OpenDataSet(SQL);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                ZJE = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["ZJE"].ToString(), 0.0);
                LRE = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["LRE"].ToString(), 0.0);
                ZZL = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["ZZL"].ToString(), 0.0);
                CPJE = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["CPJE"].ToString(), 0.0);
                CLCB = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["CLCB"].ToString(), 0.0);
                BJDCLCB = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["BJDCLCB"].ToString(), 0.0);
                ZDXJ = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["ZDXJ"].ToString(), 0.0);
                LJF0ZJE = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["LJF0ZJE"].ToString(), 0.0);
                PJZJE = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["PJZJE"].ToString(), 0.0);
                // This must keep the same condition as the SELECT above. Reading a column the
                // query did not return throws from the DataRow indexer.
                if (bjflxx.QuoteMaterialUnitPrice.Equals("Y") || bjflxx.AccessoryUnitPrice.Equals("Y") || bjflxx.MinSubUnitPrice.Equals("Y"))
                {
                    ZJEQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["ZJEQDN"].ToString(), 0.0);
                    LREQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["LREQDN"].ToString(), 0.0);
                    CPJEQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["CPJEQDN"].ToString(), 0.0);
                    CLCBQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["CLCBQDN"].ToString(), 0.0);
                    BJDCLCBQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["BJDCLCBQDN"].ToString(), 0.0);
                    ZDXJQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["ZDXJQDN"].ToString(), 0.0);
                    LJF0ZJEQDN = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[0]["LJF0ZJEQDN"].ToString(), 0.0);
                }
            }
            // TotalAmount takes the unfiltered ZJE, rounded to 2 places, before any ...QDN
            // substitution below. The stored total therefore always includes rows with zero CLZL.
            TotalAmount.Value = NumberUtils.RoundX(ZJE, 2);
            // Reset first so an unrecognised type code leaves each percentage at 0 rather than a
            // stale value.
            this.ProfitRate.Value = 0;
            this.RetailMarkup.Value = 0;
            this.MinPriceMarkup.Value = 0;
            // From here on ZJE, LRE, CPJE and others are overwritten in stages, so the order of
            // these blocks decides which sums each formula sees.
            if (bjflxx.QuoteMaterialUnitPrice.Equals("Y"))
            {
                ZJE = ZJEQDN;
                LRE = LREQDN;
                CPJE = CPJEQDN;
            }
            // Each branch guards its divisor and writes 0 on division by zero. For example, LRE 25
            // and ZJE 200 give 25 / 200 * 100 = 12.5.
            if (bjflxx.QuoteBaseMaterialType.Equals("1"))  //报价%:＝利润额/总金额*100
            {
                if (ZJE == 0) 
                    ProfitRate.Value = 0;
                else
                    ProfitRate.Value = NumberUtils.RoundX(LRE / ZJE * 100, 2);
            }
            else if (bjflxx.QuoteBaseMaterialType.Equals("2"))  //报价%:＝利润额/（产品金额+成品加工费单价*制令数）*100
            {
                if (CPJE == 0)
                    ProfitRate.Value = 0;
                else
                    ProfitRate.Value = NumberUtils.RoundX(LRE / CPJE * 100, 2);
            }
            else if (bjflxx.QuoteBaseMaterialType.Equals("3"))  //报价%:＝（产品金额+成品加工费单价*制令数）/总金额*100
            {
                if (ZJE == 0)
                    ProfitRate.Value = 0;
                else
                    ProfitRate.Value = NumberUtils.RoundX(CPJE / ZJE * 100, 2);
            }
            else if (bjflxx.QuoteBaseMaterialType.Equals("4"))  //报价%:＝（利润额/（产品金额+成品加工费单价*制令数）*100
            {
                if (CPJE == 0)
                    ProfitRate.Value = 0;
                else
                    ProfitRate.Value = NumberUtils.RoundX(LRE / CPJE * 100, 2);
            }
            // Switching to the ...QDN sums here affects only the RetailMarkup formulas that
            // follow.
            if (bjflxx.AccessoryUnitPrice.Equals("Y"))
            {
                LJF0ZJE = LJF0ZJEQDN;
                CLCB = CLCBQDN;
                BJDCLCB = BJDCLCBQDN;
            }
            if (bjflxx.AccessoryMaterialType.Equals("1"))
            {
                // Type "1" example: CLCB 60 and LJF0ZJE 80 give 100 - 75 = 25. The rounding is
                // applied to the ratio before subtracting from 100.
                if (LJF0ZJE == 0)
                    RetailMarkup.Value = 0;
                else
                    RetailMarkup.Value = 100 - NumberUtils.RoundX(CLCB / LJF0ZJE * 100, 2);
            }
            else if (bjflxx.AccessoryMaterialType.Equals("2"))
            {
                if (LJF0ZJE == 0)
                    RetailMarkup.Value = 0;
                else
                    RetailMarkup.Value = 100 - NumberUtils.RoundX(BJDCLCB / LJF0ZJE * 100, 2);
            }
            else if (bjflxx.AccessoryMaterialType.Equals("3"))  //例谁价%=计量费0总金额/报价物料(不含计量费)总金额*100-100
            {
                // Here the divisor is BJDCLCB, not LJF0ZJE. LJF0ZJE 120 and BJDCLCB 100 give 120 -
                // 100 = 20.
                if (BJDCLCB == 0)
                    RetailMarkup.Value = 0;
                else
                    RetailMarkup.Value = NumberUtils.RoundX(LJF0ZJE / BJDCLCB * 100, 2) - 100;
            }
            else if (bjflxx.AccessoryMaterialType.Equals("4"))
            {
                if (LJF0ZJE == 0)
                    RetailMarkup.Value = 0;
                else
                    RetailMarkup.Value = NumberUtils.RoundX(BJDCLCB / LJF0ZJE * 100, 2);
            }
            // CPJE and BJDCLCB switch to ...QDN if either flag is set, even when the ProfitRate or
            // RetailMarkup blocks above used the full sums.
            if (bjflxx.QuoteMaterialUnitPrice.Equals("Y") || bjflxx.AccessoryUnitPrice.Equals("Y"))
            {
                CPJE = CPJEQDN;
                BJDCLCB = BJDCLCBQDN;
            }
            // JGBBJLJJCL stays 0 unless the type is "1" and CPJE is nonzero. CPJE 200 and BJDCLCB
            // 150 give (200 - 150) / 200 * 100 = 25.
            if (bjflxx.QuoteAccessoryMaterialType.Equals("1"))  //利加降%=全部加价%（加独立价格表物料金额）－例减价%（减独立价格表物料金额）
            {
                if (!(CPJE == 0))
                    JGBBJLJJCL = NumberUtils.RoundX((CPJE - BJDCLCB) / CPJE * 100, 2);
            }
            // The option value sets the number of decimal places for every MinPriceMarkup rounding
            // below.
            int nZZLLen = CMISproConvert.StrToInt(GetOption(100860000, "BJU054"));
            // This can replace ZJE a second time, after the QuoteMaterialUnitPrice swap, and
            // BJDCLCB again after the swap above.
            if (bjflxx.MinSubUnitPrice.Equals("Y"))
            {
                ZDXJ = ZDXJQDN;
                ZJE = ZJEQDN;
                BJDCLCB = BJDCLCBQDN;
            }
            if (bjflxx.MinSubMaterialType.Equals("1"))
            {
                if (ZJE == 0)
                    MinPriceMarkup.Value = 0;
                else
                    MinPriceMarkup.Value = 100 - NumberUtils.RoundX(ZDXJ / ZJE * 100, nZZLLen);
            }
            else if (bjflxx.MinSubMaterialType.Equals("2"))  //最低限价差%=报价成品总金额/最低限价-100
            {
                if (ZDXJ == 0)
                    MinPriceMarkup.Value = 0;
                else
                    MinPriceMarkup.Value = NumberUtils.RoundX(ZJE / ZDXJ * 100, nZZLLen) - 100;
            }
            else if (bjflxx.MinSubMaterialType.Equals("3"))  //最低限价差%=最低限价/报价成品总金额*100
            {
                if (ZJE == 0)
                    MinPriceMarkup.Value = 0;
                else
                    MinPriceMarkup.Value = NumberUtils.RoundX(ZDXJ / ZJE * 100, nZZLLen);
            }
            else if (bjflxx.MinSubMaterialType.Equals("4"))  //最低限价差%=100-报价物料（不含计量费）总金额/最低限价*100
            {
                if (ZDXJ == 0)
                    MinPriceMarkup.Value = 0;
                else
                    MinPriceMarkup.Value = 100 - NumberUtils.RoundX(BJDCLCB / ZDXJ * 100, nZZLLen);
            }
            else if (bjflxx.MinSubMaterialType.Equals("5"))  //最低限价差%=最低限价/(报价机构毛利率*报价成品总金额)*100
            {
                // The divisor scales CPJE by XLBJDUtils.ConversionCoefficient before the ratio is
                // taken, and only CPJE is checked for zero.
                if (CPJE == 0)
                    MinPriceMarkup.Value = 0;
                else
                    MinPriceMarkup.Value = NumberUtils.RoundX(ZDXJ / (CPJE * XLBJDUtils.ConversionCoefficient) * 100, nZZLLen);
            }
            // TotalQuantity is rounded to 3 places and is passed to GetYSFY as the rounded value.
            TotalQuantity.Value = NumberUtils.RoundX(ZZL, 3);
            double dYSFY = 0;
            if (bjflxx.ProcessingFee.Equals("Y"))
            {
                dYSFY = GetYSFY(this.BudgetNodeCombo.SelectedValue.Trim(), this.SupplierCombo.SelectedValue.Trim(), bjflxx.OutsourcedItemId , this.TotalQuantity.Value);
            }
            // The looked-up value is multiplied by the total quantity. When ProcessingFee is not
            // "Y" the fee is 0.
            this.txtYSFY.Value = dYSFY * this.TotalQuantity.Value;
            String sBJSM = string.Empty;
            // BJSM text is loaded only when bBJSM is true. Otherwise the update below leaves the
            // XLXSBJD_BJSM column unchanged.
            if (bBJSM)
            {
                SQL.Clear();
                SQL.Add(" select XLXSBJD_BJSM from XLXSBJD where XLXSBJD_BJDID=:pBJDID ");
                SQL.ParamByName("pBJDID").Value = this.txtBJDID.Text.Trim();
                DataSet ds = dberp.OpenDataSet(SQL);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // An existing non-blank BJSM on the quote is kept. Only a blank one is
                    // replaced by a default XLXSBJSM entry.
                    if (ds.Tables[0].Rows[0]["XLXSBJD_BJSM"].ToString().Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add(" select XLXSBJSM_SMNR from XLXSBJSM where XLXSBJSM_MRBZ = 'Y' and XLXSBJSM_ZDM = 'BJSM' ");
                        // A default entry matches when it has no customer, or when its customer
                        // equals CustomerCode. The descending sort on the customer value puts a
                        // customer-specific row ahead of the blank-customer one, and only the
                        // first row is used. If none match, an empty string is written.
                        SQL.Add(" and (isnull(XLXSBJSM_KH,' ')=' ' or isnull(XLXSBJSM_KH,' ')=:pKH) ");
                        SQL.Add(" order by isnull(XLXSBJSM_KH,' ') desc ");
                        SQL.ParamByName("pKH").Value = this.CustomerCode.Text.Trim();
                        DataSet ds2 = dberp.OpenDataSet(SQL);
                        if (ds2.Tables[0].Rows.Count > 0)
                        {
                            sBJSM = ds2.Tables[0].Rows[0]["XLXSBJSM_SMNR"].ToString().Trim();
                        }
                    }
                    else
                        sBJSM = ds.Tables[0].Rows[0]["XLXSBJD_BJSM"].ToString().Trim();
                }
            }
            // One update writes all computed header values. The parameters are filled after the
            // SQL text is built because ParamByName refers to the placeholders added here.
            SQL.Clear();
            SQL.Add(" update XLXSBJD set XLXSBJD_ZJE=:pZJE,XLXSBJD_YSFY=:pYSFY,XLXSBJD_LRL=:pLRL,XLXSBJD_ZZL=:pZZL,XLXSBJD_CLCBJCL= :pCLCBJCL, ");
            SQL.Add(" XLXSBJD_JGBBJLJJCL= :pJGBBJLJJCL,XLXSBJD_ZDXJJCL = :pZDXJJCL,XLXSBJD_PJZJE=:pPJZJE ");
            if (bBJSM)
                SQL.Add(" ,XLXSBJD_BJSM=:pBJSM ");
            SQL.Add(" where XLXSBJD_BJDID=:pBJDID ");
            // With the wholesale flag on, PJZJE is added to the already rounded TotalAmount. The
            // control then shows the sum as well as writing it.
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).WholesaleQuotePrice  == "Y")
                TotalAmount.Value += PJZJE;
            // The shipping fee is added to the stored ZJE only. TotalAmount and XLXSBJD_YSFY keep
            // their separate values.
            if (bjflxx.QuoteShippingFee.Equals("Y"))
                SQL.ParamByName("pZJE").Value = TotalAmount.Value + txtYSFY.Value;   //总金额包含运输费
            else
                SQL.ParamByName("pZJE").Value = TotalAmount.Value;
            SQL.ParamByName("pYSFY").Value = txtYSFY.Value;
            SQL.ParamByName("pLRL").Value = ProfitRate.Value;
            SQL.ParamByName("pZZL").Value = TotalQuantity.Value;
            SQL.ParamByName("pBJDID").Value = this.txtBJDID.Text.Trim();
            SQL.ParamByName("pCLCBJCL").Value = RetailMarkup.Value;
            SQL.ParamByName("pJGBBJLJJCL").Value = JGBBJLJJCL;
            SQL.ParamByName("pZDXJJCL").Value = MinPriceMarkup.Value;
            if (bBJSM)
                SQL.ParamByName("pBJSM").Value = sBJSM;
            SQL.ParamByName("pPJZJE").Value = PJZJE;
            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// If value is non-empty and not yet an item, it is added as both text and value so the
        /// selection below can succeed.
        /// </summary>
        private void SetTXYValue(string value)
        {
            if (ReferrerCombo.Items.FindByValue(value) == null && !string.IsNullOrEmpty(value))
            {
                ReferrerCombo.Items.Add(new ListItem(value, value));
            }
            ReferrerCombo.SelectedValue = value;
        }

        /// <summary>
        /// Rebuilds the JGBID choice after the quote date changes. Prices found for the selected
        /// category on the new date lead to SetcbxJGBID. Otherwise the selection handler is called
        /// directly, with null sender and args.
        /// </summary>
        protected void datBJRQ_TextChanged(object sender, EventArgs e)
        {
            Dictionary<string, double> rtn = XLBJDUtils.GetProductCategoryPrices(CategoryCombo.SelectedValue.Trim(), QuoteDate.Text);
            if (rtn.Keys.Count > 0)
            {
                SetcbxJGBID();
            }
            else
            {
                cbxJGBID_SelectedIndexChanged(null, null);
            }
        }
    }
}
