/*
 * Builds the figures for a quote detail row after its product price is calculated, fills three
 * hidden lookup lists, and refreshes the detail grid. DoAfterCalcCPBJ takes a row's computed
 * product price and produces the adjusted price, amounts and margin rates, writing each one both
 * as a result pair and as a changed-field entry. The three loaders read distinct customers,
 * projects and addresses from XLXSBJD rows kept by the current user and pack them into hidden text
 * fields. The refresh handler updates prices, re-queries the detail rows with the page's filters,
 * rebinds the grid and recomputes header totals. The loaders and the handler all open the DBERP
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {
        //计算后处理公式
        private void DoAfterCalcCPBJ(BraraRia.N_CONTROL.CalculateFieldEventArgs e,
            bool bBJSDBZ, double dCLCB, double dBJDHQCLCB, double dCPJJ, double dCPBJ, double dBJSL, string sCPBJMRXSWS, ref Dictionary<string, string> dicChangedField)
        {
            #region 后台计算
            //报价方案分录
            PricingCategoryInfo fl = XLBJDUtils.GetBJFLXX(e.MasterDataSet["CategoryCombo"].Trim());

            // When bBJSDBZ is false, the computed dCPBJ is the base and the row's percentage
            // TZCPBJ is applied to it. Otherwise the price already on the row is kept and the
            // percentage is worked back from it. Both branches share the same margin formulas.
            if (!bBJSDBZ)
            {
                //后台计算，修改产品报价
                e.ResultPairs.Add("XLXSBJDMX_TZQCPBJ", dCPBJ.ToString().Trim());
                // Each value written to e.ResultPairs here is also recorded through
                // AddChangedField. Keep the two in step when adding or renaming a field.
                AddChangedField(dicChangedField, "XLXSBJDMX_TZQCPBJ", dCPBJ.ToString().Trim());

                //调整产品报价
                double dTZCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZCPBJ"].ToString().Trim(), 0);
                // TZCPBJ is a percentage: a base of 50 with TZCPBJ 10 gives 50 * 1.1 = 55, rounded
                // by RoundSZ to the number of places parsed from sCPBJMRXSWS. The base was already
                // stored as TZQCPBJ above, so dCPBJ can be overwritten here.
                dCPBJ = XLBJDUtils.RoundSZ(dCPBJ * (1 + dTZCPBJ / 100), CMISproConvert.StrToInt(sCPBJMRXSWS));
                // The amount uses the quantity read from the row, not the dBJSL parameter, and is
                // rounded to 2 places by RoundX after multiplying.
                double dTZQBJJE = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) * dCPBJ, 2);

                //计算XLXSBJDMX中特殊字段
                double dOldTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0);
                // The quote amount adds the row's existing adjustment amount TZBJJE to quantity
                // times price, e.g. 2 * 12.5 = 25 plus an adjustment of 0 gives 25.
                double dBJJE = dTZQBJJE + dOldTZBJJE;
                //报价金类高
                double dBJJJGGJ = 0;
                //报价金类低
                double dBJJJGDJ = 0;
                //计算报价金类高
                if (fl.QuoteBaseMaterialType.Trim().Equals("1"))//报价金差率(正数不返回正)
                    dBJJJGGJ = dBJJE - NumberUtils.RoundX(dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);
                else if (fl.QuoteBaseMaterialType.Trim().Equals("2"))//报价金差率(正数返回正)
                    dBJJJGGJ = NumberUtils.RoundX(dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2) - dBJJE;
                else if (fl.QuoteBaseMaterialType.Trim().Equals("4"))//报价金差率(取绝对值)
                    dBJJJGGJ = dBJJE - NumberUtils.RoundX(dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);

                //计算报价金类低
                if (fl.QuoteBaseMaterialType.Trim().Equals("1"))//报价金差额(正数不返回正)
                    dBJJJGDJ = dBJJE - dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                else if (fl.QuoteBaseMaterialType.Trim().Equals("2"))//报价金差额(正数返回正)
                    dBJJJGDJ = dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) - dBJJE;
                else if (fl.QuoteBaseMaterialType.Trim().Equals("4"))//报价金差额(取绝对值)
                    dBJJJGDJ = dBJJE - dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);

                // In the blocks above, JGGJ subtracts the cost total rounded to 2 places, while
                // JGDJ subtracts the unrounded total. Type 2 reverses the sign, and type 3 or any
                // other value leaves both at 0. dCPJJSR2 keeps the unrounded total as a divisor.
                double dCPJJSR2 = dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                // The rounded purchase total is used only by the profit-rate block below.
                double dCPJJSR = NumberUtils.RoundX((dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0)), 2); //产品进价四舍六入

                //报价金差率
                double dBJJCL = 0;
                // With quantity 2, dCPJJ 10 and quote amount 25, the rates work out as follows.
                // Type 1 gives 5*100/25 = 20. Type 2 gives -5*100/20 = -25. Type 3 gives the cost
                // share 20*100/25 = 80. Type 4 gives 5*100/20 = 25. Any other value leaves the
                // rate at 0.
                if (fl.QuoteBaseMaterialType.Trim().Equals("1")) //报价金差率(正数不返回正)
                {
                    // A zero divisor leaves the rate at 0 instead of dividing. The same guard is
                    // used in every rate block below.
                    if (dBJJE != 0)
                        dBJJCL = NumberUtils.RoundX(dBJJJGDJ * 100 / dBJJE, 2);
                }
                else if (fl.QuoteBaseMaterialType.Trim().Equals("2")) //报价金差率(正数返回正)
                {
                    if (dCPJJSR2 != 0)
                        dBJJCL = NumberUtils.RoundX(dBJJJGDJ * 100 / dCPJJSR2, 2);
                }
                else if (fl.QuoteBaseMaterialType.Trim().Equals("3")) //报价进成率(取绝对值)
                {
                    if (dBJJE != 0)
                        dBJJCL = NumberUtils.RoundX(dCPJJSR2 * 100 / dBJJE, 2);
                }
                else if (fl.QuoteBaseMaterialType.Trim().Equals("4")) //报价金差率(取绝对值)
                {
                    if (dCPJJSR2 != 0)
                        dBJJCL = NumberUtils.RoundX(dBJJJGDJ * 100 / dCPJJSR2, 2);
                }

                //报价利进成率
                double dBJLJCL = 0;
                // Type 1 measures the margin against the dCLCB cost, while types 2 to 4 use
                // dBJDHQCLCB. With amount 25, quantity 2 and a unit cost of 8, types 1 and 2 give
                // (25-16)*100/25 = 36.
                if (fl.AccessoryMaterialType.Trim().Equals("1")) //报价利进成率(正数不返回正)
                {
                    double dCLCBJE = dBJJE - dCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / dBJJE), 2);
                }
                else if (fl.AccessoryMaterialType.Trim().Equals("2")) //报价利进成率(正数返回正)
                {
                    double dCLCBJE = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / dBJJE), 2);
                }
                else if (fl.AccessoryMaterialType.Trim().Equals("3")) //报价利进成率(取绝对值//断档专用)
                {
                    // Type 3 divides the same margin by the cost total instead of the quote
                    // amount, (25-16)*100/16 = 56.25, so its guard checks that cost total for
                    // zero.
                    double dCLCBJE = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0))), 2);
                }
                else if (fl.AccessoryMaterialType.Trim().Equals("4")) //报价利进成率(取绝对值)
                {
                    // Type 4 gives the cost total as a share of the quote amount, 16*100/25 = 64,
                    // rather than a margin.
                    double dCLCBJE = dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / dBJJE), 2);
                }

                //报价利润率
                double dBJLRL = 0;
                // Only type 1 sets the profit rate. It compares the rounded purchase total with
                // the dBJDHQCLCB cost total, e.g. (20-16)/20*100 = 20. Any other value leaves it
                // at 0.
                if (fl.QuoteAccessoryMaterialType.Trim().Equals("1")) //报价利润率(正数不返回正)
                {
                    if (dCPJJSR != 0)
                    {
                        dBJLRL =
                            NumberUtils.RoundX(
                                ((dCPJJSR - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0)*dBJDHQCLCB)/dCPJJSR*100), 2);
                    }
                }

                // XJBJCE is the row's CPBJXJ minus the adjusted price, e.g. 60 - 55 = 5.
                double dCPBJXJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJXJ"].ToString().Trim(), 0);
                double dXJBJCE = dCPBJXJ - dCPBJ;

                // BJXJKD, BJXJJJ and XJBJCE are written only as result pairs and get no
                // changed-field entry. The two BJXJ fields are reset to 0 on each recalculation in
                // this branch.
                e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
                e.ResultPairs.Add("XJBJCE", dXJBJCE.ToString());
                e.ResultPairs.Add("XLXSBJDMX_CPBJ", dCPBJ.ToString().Trim());
                // BJLY and BJTJCZ get fixed codes only in this branch; the other branch leaves
                // them untouched.
                e.ResultPairs.Add("XLXSBJDMX_BJLY ", "JGBBJ");
                e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "TJYZJS");
                e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString().Trim());
                // The unit price divides the quote amount by the dBJSL parameter, e.g. 25 / 2 =
                // 12.5, and falls back to "0" when dBJSL is zero.
                e.ResultPairs.Add("TZHDJ", dBJSL == 0 ? 0.ToString().Trim() : (dBJJE/dBJSL).ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dBJJCL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dBJJJGGJ.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dBJLJCL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJLJJCL", dBJLRL.ToString().Trim());
                // CLCBJCLSDBZ is set to N in both branches.
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dCPBJ.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString().Trim());
                AddChangedField(dicChangedField, "TZHDJ", dBJSL == 0 ? 0.ToString().Trim() : (dBJJE/dBJSL).ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dBJJCL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dBJJJGGJ.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dBJLJCL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJLJJCL", dBJLRL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                AddChangedField(dicChangedField, "XLXSBJDMX_BJLY", "JGBBJ");
                AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "TJYZJS");
            }
            else
            {
                //退出修改，修改调整价
                e.ResultPairs.Add("XLXSBJDMX_TZQCPBJ", dCPBJ.ToString().Trim());
                // Here the price on the row, dCPBJSZ, is treated as given, and dCPBJ only serves
                // as the base it is compared against.
                AddChangedField(dicChangedField, "XLXSBJDMX_TZQCPBJ", dCPBJ.ToString().Trim());

                // The percentage is derived back from the row price: base 50 and row price 55 give
                // 100 * (55 - 50) / 50 = 10. A base of 0 yields 0 rather than dividing.
                double dCPBJSZ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJ"].ToString().Trim(), 0);

                //调整产品报价
                double dTZCPBJ = dCPBJ == 0 ? 0 : 100 * (dCPBJSZ - dCPBJ) / dCPBJ;
                // Amounts are built from the row price, so they match the price left on the row.
                double dTZQBJJE = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) * dCPBJSZ, 2);
                //计算XLXSBJDMX中特殊字段
                double dOldTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0);
                double dBJJE = dTZQBJJE + dOldTZBJJE;
                //报价金类高
                double dBJJJGGJ = 0;
                //报价金类低
                double dBJJJGDJ = 0;
                //计算报价金类高
                if (fl.QuoteBaseMaterialType.Trim().Equals("1"))//报价金差率(正数不返回正)
                    dBJJJGGJ = dBJJE - NumberUtils.RoundX(dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);
                else if (fl.QuoteBaseMaterialType.Trim().Equals("2"))//报价金差率(正数返回正)
                    dBJJJGGJ = NumberUtils.RoundX(dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2) - dBJJE;
                else if (fl.QuoteBaseMaterialType.Trim().Equals("4"))//报价金差率(取绝对值)
                    dBJJJGGJ = dBJJE - NumberUtils.RoundX(dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0), 2);

                //计算报价金类低
                if (fl.QuoteBaseMaterialType.Trim().Equals("1"))//报价金差额(正数不返回正)
                    dBJJJGDJ = dBJJE - dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                else if (fl.QuoteBaseMaterialType.Trim().Equals("2"))//报价金差额(正数返回正)
                    dBJJJGDJ = dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) - dBJJE;
                else if (fl.QuoteBaseMaterialType.Trim().Equals("4"))//报价金差额(取绝对值)
                    dBJJJGDJ = dBJJE - dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);

                // From here to the output, the margin formulas repeat the first branch. A change
                // to a rule in one branch must be copied to the other.
                double dCPJJSR2 = dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                double dCPJJSR = NumberUtils.RoundX((dCPJJ * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0)), 2); //产品进价四舍六入

                //报价金差率
                double dBJJCL = 0;
                if (fl.QuoteBaseMaterialType.Trim().Equals("1")) //报价金差率(正数不返回正)
                {
                    if (dBJJE != 0)
                        dBJJCL = NumberUtils.RoundX(dBJJJGDJ * 100 / dBJJE, 2);
                }
                else if (fl.QuoteBaseMaterialType.Trim().Equals("2")) //报价金差率(正数返回正)
                {
                    if (dCPJJSR2 != 0)
                        dBJJCL = NumberUtils.RoundX(dBJJJGDJ * 100 / dCPJJSR2, 2);
                }
                else if (fl.QuoteBaseMaterialType.Trim().Equals("3")) //报价进成率(取绝对值)
                {
                    if (dBJJE != 0)
                        dBJJCL = NumberUtils.RoundX(dCPJJSR2 * 100 / dBJJE, 2);
                }
                else if (fl.QuoteBaseMaterialType.Trim().Equals("4")) //报价金差率(取绝对值)
                {
                    if (dCPJJSR2 != 0)
                        dBJJCL = NumberUtils.RoundX(dBJJJGDJ * 100 / dCPJJSR2, 2);
                }

                //报价利进成率
                double dBJLJCL = 0;
                if (fl.AccessoryMaterialType.Trim().Equals("1")) //报价利进成率(正数不返回正)
                {
                    double dCLCBJE = dBJJE - dCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / dBJJE), 2);
                }
                else if (fl.AccessoryMaterialType.Trim().Equals("2")) //报价利进成率(正数返回正)
                {
                    double dCLCBJE = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / dBJJE), 2);
                }
                else if (fl.AccessoryMaterialType.Trim().Equals("3")) //报价利进成率(取绝对值//断档专用)
                {
                    double dCLCBJE = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0) != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0))), 2);
                }
                else if (fl.AccessoryMaterialType.Trim().Equals("4")) //报价利进成率(取绝对值)
                {
                    double dCLCBJE = dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0);
                    if (dBJJE != 0)
                        dBJLJCL = NumberUtils.RoundX((dCLCBJE * 100 / dBJJE), 2);
                }

                //报价利润率
                double dBJLRL = 0;
                if (fl.QuoteAccessoryMaterialType.Trim().Equals("1")) //报价利润率(正数不返回正)
                {
                    if (dCPJJSR != 0)
                    {
                        dBJLRL =
                            NumberUtils.RoundX(
                                ((dCPJJSR - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0)*dBJDHQCLCB)/dCPJJSR*100), 2);
                    }
                }

                // The percentage is rounded to 15 places by RoundX and then written with exactly
                // six decimals, so 10 is stored as 10.000000.
                dTZCPBJ = NumberUtils.RoundX(dTZCPBJ, 15);
                e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZCPBJ.ToString("F6").Trim());
                // CPBJ keeps the row price, while TZQCPBJ above holds the computed base, so the
                // row carries both prices.
                e.ResultPairs.Add("XLXSBJDMX_CPBJ", dCPBJSZ.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString().Trim());
                e.ResultPairs.Add("TZHDJ", dBJSL == 0 ? 0.ToString().Trim() : (dBJJE/dBJSL).ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dBJJCL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dBJJJGGJ.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dBJLJCL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJLJJCL", dBJLRL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZCPBJ.ToString("F6").Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dCPBJSZ.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString().Trim());
                AddChangedField(dicChangedField, "TZHDJ", dBJSL == 0 ? 0.ToString().Trim() : (dBJJE/dBJSL).ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dBJJCL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dBJJJGGJ.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dBJLJCL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJLJJCL", dBJLRL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
            }

            #endregion
        }

        //加载客户组
        private void LoadUserandGroup()
        {
            // Fills hidCustomer with the customers found on quotes kept by the current user,
            // unless a customer source is configured.
            BraraRia.N_MISPRO.Data.TDatabase db = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");

            // The builder is created outside the try block so that the finally block can always
            // write it to the hidden field.
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                SqlBuilder dsqlSelect = new SqlBuilder(db);
                DataSet _dataset;
                //加载客户 

                #region 参数
                string BJU004 = ""; //客户的加载来源

                // The setting comes from the quote configuration for 100860000. An empty
                // CustomerSource keeps BJU004 as an empty string.
                QuoteSettings model = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (!String.IsNullOrEmpty(model.CustomerSource)) BJU004 = model.CustomerSource;

                #endregion

                // With no source configured, customers are taken from quotes this user maintains.
                // The user id has its single quotes doubled before it goes into the SQL text.
                if (BJU004.Equals(""))
                {
                    dsqlSelect.Clear();
                    dsqlSelect.Add(" select distinct XLXSBJD_KH from XLXSBJD ");
                    dsqlSelect.Add(" where XLXSBJD_WHRID='" + (Convert.ToString(CurSession.UserId) ?? "").Replace("'", "''") + "'");
                    dsqlSelect.Add(" order by XLXSBJD_KH");
                    _dataset = db.OpenDataSet(dsqlSelect);
                    for (int i = 0; i < _dataset.Tables[0].Rows.Count; i++)
                    {
                        // Blank customer names are skipped. Each entry is the name, an up-arrow,
                        // the upper-cased ConvertZJM of the name and a "$$," terminator, so the
                        // field holds one long comma-separated list.
                        if (!_dataset.Tables[0].Rows[i]["XLXSBJD_KH"].ToString().Trim().Equals(""))
                        {
                            stringBuilder.Append(_dataset.Tables[0].Rows[i]["XLXSBJD_KH"].ToString().Trim()
                                      + "↑"
                                      +
                                      CMISproConvert.ConvertZJM(
                                          _dataset.Tables[0].Rows[i]["XLXSBJD_KH"].ToString().Trim()).ToUpper()
                                      + "$$,");
                        }
                    }
                }
                else if (BJU004.Equals("KH") || BJU004.Equals("KHXX"))
                {
                    // For KH or KHXX no list is built and the customer box posts back instead.
                    // This and any other source value leave hidCustomer empty.
                    CustomerCode.AutoPostBack = true;
                }
            }
            catch
            {
                // On any exception a message is shown and the method returns. The finally block
                // still runs, so hidCustomer receives whatever entries were appended before the
                // failure.
                ShowMessage("打开数据集出错，请和系统管理员联系！");
                return;
            }
            finally
            {

                hidCustomer.Text = stringBuilder.ToString().Trim();
            }
        }

        //加载项目组
        private void LoadXMGroup()
        {
            // Fills hidProject with project names from the current user's quotes. Each project is
            // tagged with its customer.
            BraraRia.N_MISPRO.Data.TDatabase db = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");

            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                SqlBuilder dsqlSelect = new SqlBuilder(db);
                DataSet _dataset;
                //加载项目 

                #region 参数
                string BJU005 = ""; //项目的加载来源

                QuoteSettings modelyz = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (!String.IsNullOrEmpty(modelyz.ProjectSource)) BJU005 = modelyz.ProjectSource;

                #endregion

                // Only an empty ProjectSource loads anything; any other value leaves hidProject
                // empty.
                if (BJU005.Equals(""))
                {
                    dsqlSelect.Clear();
                    dsqlSelect.Add(" select distinct XLXSBJD_KH,XLXSBJD_XMMC from XLXSBJD ");
                    dsqlSelect.Add(" where XLXSBJD_WHRID='" + (Convert.ToString(CurSession.UserId) ?? "").Replace("'", "''") + "'");
                    dsqlSelect.Add(" order by XLXSBJD_KH,XLXSBJD_XMMC");

                    _dataset = db.OpenDataSet(dsqlSelect);
                    for (int i = 0; i < _dataset.Tables[0].Rows.Count; i++)
                    {
                        // Each entry is the project name and its upper-cased ConvertZJM, then ##
                        // and the customer, so a project can be tied to its customer. Unlike the
                        // customer list, blank project names are not skipped.
                        stringBuilder.Append(_dataset.Tables[0].Rows[i]["XLXSBJD_XMMC"].ToString().Trim()
                                  + "↑"
                                  +
                                  CMISproConvert.ConvertZJM(
                                      _dataset.Tables[0].Rows[i]["XLXSBJD_XMMC"].ToString().Trim()).ToUpper()
                                  + "##"
                                  + _dataset.Tables[0].Rows[i]["XLXSBJD_KH"].ToString().Trim()
                                  + "$$,");
                    }
                }
            }
            catch
            {
                // As in the customer loader, the finally block still writes any partial list after
                // this message.
                ShowMessage("打开数据集出错，请和系统管理员联系！");
                return;
            }
            finally
            {

                hidProject.Text = stringBuilder.ToString().Trim();
            }
        }

        //加载地址组
        private void LoadYZGroup()
        {
            // Fills hidAddress with the detailed addresses from the current user's quotes. Each
            // address is tagged with its project.
            BraraRia.N_MISPRO.Data.TDatabase db = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");

            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                SqlBuilder dsqlSelect = new SqlBuilder(db);

                // This list reads no configured source and is always loaded from the user's own
                // quotes.
                dsqlSelect.Add(" select distinct XLXSBJD_XMMC,XLXSBJD_XXDZ from XLXSBJD ");
                dsqlSelect.Add(" where XLXSBJD_WHRID='" + (Convert.ToString(CurSession.UserId) ?? "").Replace("'", "''") + "'");
                dsqlSelect.Add(" order by XLXSBJD_XMMC,XLXSBJD_XXDZ");

                DataSet _dataset = db.OpenDataSet(dsqlSelect);
                for (int i = 0; i < _dataset.Tables[0].Rows.Count; i++)
                {
                    // Each entry is the address and its upper-cased ConvertZJM, then ## and the
                    // project name, so addresses chain to projects the way projects chain to
                    // customers.
                    stringBuilder.Append(_dataset.Tables[0].Rows[i]["XLXSBJD_XXDZ"].ToString().Trim()
                                  + "↑"
                                  +
                                  CMISproConvert.ConvertZJM(
                                      _dataset.Tables[0].Rows[i]["XLXSBJD_XXDZ"].ToString().Trim()).ToUpper()
                                  + "##"
                                  + _dataset.Tables[0].Rows[i]["XLXSBJD_XMMC"].ToString().Trim()
                                  + "$$,");
                }
            }
            catch
            {
                // A failure shows the message, and hidAddress still gets the entries built so far.
                ShowMessage("打开数据集出错，请和系统管理员联系！");
                return;
            }
            finally
            {

                hidAddress.Text = stringBuilder.ToString().Trim();
            }
        }

        //刷新报价明细
        protected void btnRefreshDRBJDMX_Click(object sender, EventArgs e)
        {
            // The selected category scopes both price updates and picks the pricing info fl that
            // is later passed to UpdateXLXSBJD.
            PricingCategoryInfo fl = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string _param2 = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
            //更新最低限价
            XLBJDUtils.UpdateAutoQuotePrices(txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), GetOption(100860000, "BJU002"));

            //更新建议价
            XLBJDUtils.UpdateJSJGS(txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), GetOption(100860000, "BJU002"));

            // The two price updates run before the detail query, so whatever they write for this
            // quote and category is in place when the rows are read.
            entity.BJDID = txtBJDID.Text.Trim();

            // Paging comes from pgBar and most filters from page controls. The base quote id and
            // the CPCFXLBZ flag come from page parameters instead.
            entity.DetailItems.curPageIndex = pgBar.CurrentPageIndex;
            entity.DetailItems.curPageSize = pgBar.PageSize;
            entity.DetailItems.sXSSXFilter = txtXSSXFilter.Value;
            entity.DetailItems.sXLXHIDFilter = txtXLXHIDFilter.Value;
            entity.DetailItems.sXLGGIDFilter = txtXLGGIDFilter.Value;
            entity.DetailItems.sXLBZIDFilter = txtXLBZIDFilter.Value;
            entity.DetailItems.sDYDJIDFilter = txtDYDJIDFilter.Value;
            entity.DetailItems.sXLYSIDFilter = txtXLYSIDFilter.Value;
            entity.DetailItems.sBJCPFilter = txtBJCPFilter.Value;
            entity.DetailItems.sCPMLFilter = txtCPMLFilter.Value;
            entity.DetailItems.sZHCPMLFilter = ParentCategoryFilter.Value;
            entity.DetailItems.sJGBBJFilter = txtJGBBJFilter.Value;
            entity.DetailItems.sZDXJJCLFilter = MinPriceFilter.Value;
            entity.DetailItems.sBZFilter = txtBZFilter.Value;
            entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
            entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");
            entity.DetailItems.BJDID = txtBJDID.Text.Trim();
            entity.DetailItems.sXSYZJEFilter = SalesAmountBox.Text.Trim();
            // Query fills Entites with the filtered page that the grid binds next.
            entity.DetailItems.Query();

            QuoteDetailGrid.DataSource = entity.DetailItems.Entites;
            QuoteDetailGrid.DataBind();
            QuoteDetailGrid.SaveDataInfo.SaveDataFlag = BraraRia.N_CONTROL.DSaveDataFlag.None;

            // Quote entry and material cost are enabled only when the bound page has at least one
            // row.
            if (QuoteDetailGrid.RowCount > 0)
            {
                btnQuoteEntry.Enabled = true;
                btnMaterialCost.Enabled = true;
            }
            else
            {
                btnQuoteEntry.Enabled = false;
                btnMaterialCost.Enabled = false;
            }

            //更新已报价数量、已报价金额、未报价数量、未报价金额、报价单总数量
            BraraRia.N_MISPRO.Data.TDatabase db = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            // One SqlBuilder is shared by UpdateXLXSBJD and UpdateCategoryDiscountSummary, which
            // run in that order against DBERP.
            SqlBuilder tsql = new SqlBuilder(db);
            UpdateXLXSBJD(db, tsql, fl, false);

            //获取建议单价
            XLBJDUtils.UpdateCategoryDiscountSummary(db, tsql, txtBJDID.Text.Trim());

            // The menu and form areas are refreshed last, after all the database updates above.
            MenuAreaUpdate();
            FormAreaUpdate();
        }
    }
}
