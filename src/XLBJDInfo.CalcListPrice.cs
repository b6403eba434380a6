/*
 * Recalculates the pricing fields of one quote detail row after a single cell edit, inside the
 * XLBJDInfo partial class. Each branch is chosen by e.EventFieldName and reads the edited value,
 * the row snapshot in e.RowData, the master data in e.MasterDataSet and instance state such as
 * quoteQuantity, isQuoteBlocked, the bidCategory type codes and the twenty priceFactor strings.
 * Factor, expression and base-price edits rebuild the unit price forward from a base price and the
 * factor columns, then derive amounts and rates from it. Rate edits run the other way: they invert
 * a rate formula into a total and then into a price. Besides filling e.ResultPairs, the handler
 * assigns instance members such as IsTZTJYZ, priceFactor01 to priceFactor20, priceItemId and
 * adjustmentFormula.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.DataAccess;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Model;
using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.Action;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {
        /// <summary>
        /// Recalculates one quote line after a single field edit. e.EventFieldName selects the
        /// branches that run. Several blocks can run for the same event: the factor block and the
        /// recalculation block both run for a TZYZ_ edit. Each result is written twice, once to
        /// e.ResultPairs for the grid and once through AddChangedField into dicChangedField. A new
        /// output field has to be added in both places. Quantities use quoteQuantity in some
        /// branches and the row's XLXSBJDMX_BJSL in others, so those two values should agree.
        /// </summary>
        private void CalcField_JGBBJ_TZCL(CalculateFieldEventArgs e)
        {
            // The branches share these doubles, and each branch assigns the ones it reads before
            // using them, as C# definite assignment requires. dTZJG, dTZQCPBJ, dTZQZDXJ and
            // dCLCBLRE are also assigned below but are not declared in this method. They are
            // therefore members of the class, and their values stay on the instance after the call
            // returns.
            double dBJJCPBJ, dTZBJJE, dJGBBJ, dCLCB, dBJDHQCLCB, dTZQBJJE, dBJJE, dJGBBJJCE, dJGBBJJCJ, dJGBBJ_JE, dJGBBJ_JE1, dJGBBJJCL, dCLCBJCL, CLCBJCLHZ, dXJBJJE, dCPBJ, dTZBL, dTZQJ, dBJLJJCL;
            // Branch for an edit of XLXSBJDMX_CPBJXJ. The typed value comes from e.EventFieldValue
            // here. Every other branch that computes XJBJCE reads XLXSBJDMX_CPBJXJ from RowData
            // instead. When the quote is not blocked, the branch restores the unit price from
            // TZQCPBJ and recomputes amounts and rates. In both cases it ends by reporting how far
            // the typed value lies from that price.
            if (e.EventFieldName.Equals("XLXSBJDMX_CPBJXJ"))
            {
                double dXJBJCPBJXJ = CMISproConvert.StrToFloat(e.EventFieldValue.Trim(), 0.0);
                dBJJCPBJ = 0.0;
                // dTZJG is not a local, so it is reset here. Otherwise, when the quantity is zero
                // and the percentage block is skipped, the F6 output further down would carry a
                // percentage left over from an earlier call.
                dTZJG = 0.0;
                // When the quote is blocked, only the difference from XLXSBJDMX_CPBJXJ is
                // recalculated, against the stored price.
                if (!isQuoteBlocked)
                {
                    // TZBJJE is an amount added to the line total, not to the unit price. It
                    // therefore passes through the price reset unchanged and is simply added back
                    // when the total is rebuilt.
                    dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                    // dTZQCPBJ is assigned to a member rather than a local, so the pre-adjustment
                    // price read here is still held by the instance after this call.
                    dTZQCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQCPBJ"].ToString().Trim(), 0.0);
                    dJGBBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0);
                    // Both cost bases are read even though AccessoryMaterialType uses only one of
                    // them below: CLCB for type 1 and BJDHQCLCB for types 2, 3 and 4.
                    dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                    dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                    // The stored pre-adjustment price is rounded to priceDecimalDigits and becomes
                    // the new unit price, so any earlier adjustment percentage is dropped.
                    dBJJCPBJ = XLBJDUtils.RoundSZ(dTZQCPBJ, CMISproConvert.StrToInt(priceDecimalDigits));

                    // With zero quantity, amounts and rates are left as they are. Only the price
                    // and the adjustment percentage are written.
                    if (quoteQuantity != 0)
                    {
                        // Line amounts are rounded to 2 decimals. The total is the price amount
                        // plus the separate adjustment amount TZBJJE.
                        dTZQBJJE = NumberUtils.RoundX((double)(dBJJCPBJ * quoteQuantity), 2);
                        // Example: a price of 10.5 and quantity 4 give a price amount of 42.00.
                        // Adding an adjustment amount of 3 gives a total of 45.
                        dBJJE = dTZQBJJE + dTZBJJE;
                        dJGBBJJCE = 0.0;
                        // JGBBJJCE is the difference against the reference amount, using the
                        // reference amount rounded to 2 decimals. Type 1 and type 4 give total
                        // minus reference, type 2 gives reference minus total, and type 3 leaves
                        // it 0.
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            // Example for type 1: a total of 45, a reference price of 10 and
                            // quantity 4 give a reference amount of 40.00, so the difference is 5.
                            dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            // Type 2 reverses the sign. The same total of 45 against 40 gives -5,
                            // so a positive value means the total lies below the reference amount.
                            dJGBBJJCE = NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2) - dBJJE;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);
                        }

                        // JGBBJJCJ is the same difference computed from the unrounded reference
                        // amount, and the rate below uses it.
                        dJGBBJJCJ = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            // The two differences part only through rounding. A reference price of
                            // 3.333 with quantity 3 gives 9.999, which JGBBJJCE rounds to 10.00
                            // while JGBBJJCJ keeps it exact. With a total of 12, the two values
                            // become 2.00 and 2.001.
                            dJGBBJJCJ = dBJJE - dJGBBJ * quoteQuantity;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            dJGBBJJCJ = dJGBBJ * quoteQuantity - dBJJE;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            dJGBBJJCJ = dBJJE - dJGBBJ * quoteQuantity;
                        }
                        // dJGBBJ_JE is the unrounded reference amount. The rate below divides by
                        // it for types 2 and 4 and uses it as the numerator for type 3. dJGBBJ_JE1
                        // holds the same product rounded to 2 decimals.
                        dJGBBJ_JE = dJGBBJ * quoteQuantity;
                        dJGBBJ_JE1 = NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);

                        // Rate by type. 1: difference / total. 2 and 4: difference / reference
                        // amount. 3: reference / total. Example for type 1: total 120 and
                        // reference 100 give 16.67. A zero divisor leaves the rate at 0.
                        dJGBBJJCL = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            if (dBJJE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            if (dJGBBJ_JE != 0)
                            {
                                // Example for type 2: a reference amount of 40 and a difference of
                                // -5 give a rate of -12.5.
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                        {
                            if (dBJJE != 0)
                            {
                                // Type 3 is a plain ratio, not a difference. A reference amount of
                                // 40 against a total of 45 gives 88.89.
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            if (dJGBBJ_JE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                            }
                        }
                        // The reference rate is written only inside the non-zero-quantity block.
                        // With zero quantity the row keeps its stored rate.
                        e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString());

                        // dBJJCPBJ was just set to dTZQCPBJ rounded, so this percentage measures
                        // only that rounding. A stored 10.004 rounded to 10.00 gives about -0.04,
                        // and an already rounded price gives 0.
                        if (dTZQCPBJ != 0)
                        {
                            // Adjustment percentage = 100 × (new − old) / old: 110 against 100
                            // gives 10. A zero old price leaves it 0.
                            dTZJG = (100.0 * (dBJJCPBJ - dTZQCPBJ) / dTZQCPBJ);
                        }

                        // Cost rate by LJJCLLX. 1: (total − CLCB×qty)/total. 2: the same with
                        // BJDHQCLCB. 3: (total − BJDHQCLCB×qty)/cost amount. 4: cost amount /
                        // total. Example for type 1: total 100 and cost 80 give 20.
                        dCLCBJCL = 0.0;
                        if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                        {
                            CLCBJCLHZ = dBJJE - dCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                        {
                            // Type 2 is the same margin measured on BJDHQCLCB. A total of 45, a
                            // BJDHQCLCB of 9 and quantity 4 give (45 − 36) / 45 = 20.
                            CLCBJCLHZ = dBJJE - dBJDHQCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                        {
                            CLCBJCLHZ = dBJJE - dBJDHQCLCB * quoteQuantity;
                            if (dBJDHQCLCB * quoteQuantity != 0)
                            {
                                // Type 3 divides by the cost amount instead of the total, which
                                // makes it a markup rather than a margin: (45 − 36) / 36 = 25. A
                                // zero cost amount leaves the rate at 0.
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (dBJDHQCLCB * quoteQuantity)), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                        {
                            // Type 4 is the cost share of the total: 36 / 45 = 80. Any
                            // AccessoryMaterialType outside 1 to 4 leaves the rate at 0.
                            CLCBJCLHZ = dBJDHQCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }

                        // These outputs all use the total rebuilt above. XLXSBJDMX_CPBJ and the
                        // percentage are written after the quantity block, so they are also set
                        // when the quantity is zero.
                        e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString());
                        // TZHDJ is the unit price after adjustment: total 105 over quantity 10
                        // gives 10.5.
                        e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                        e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString());
                        // Marks the cost rate as calculated, not locked. Only an edit of CLCBJCL
                        // with XSBJDHQLJ can set "Y".
                        e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                        AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString());
                        AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                        AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                    }

                    // Rounding to 15 places removes binary noise before the "F6" formatting.
                    dTZJG = NumberUtils.RoundX(dTZJG, 15);
                    // BJTJCZ records how the price was last set. This branch writes BJXJ, while
                    // the other branches write TJYZJS, LJJCLTZ or BJJCLTZ.
                    e.ResultPairs.Add("XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                    e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "BJXJ");
                    // F6 fixes six decimal places, so a percentage of 10 is written as 10.000000
                    // with the culture's decimal separator.
                    e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZJG.ToString("F6"));
                    AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZJG.ToString("F6"));
                    AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "BJXJ");
                }
                else
                {
                    // When blocked, no price, amount, rate or percentage key is added, so those
                    // cells keep their stored values. Only XJBJCE and the two reset fields below
                    // change.
                    dBJJCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJ"].ToString().Trim(), 0.0);
                }

                // XJBJCE = entered XLXSBJDMX_CPBJXJ − computed price: 105 − 100 gives 5. The two
                // companion fields are reset to 0.
                double dXJBJJE1 = dXJBJCPBJXJ - dBJJCPBJ;
                // In this branch and in every other branch that writes them, XJBJCE and the two
                // reset fields go only to e.ResultPairs and are never passed to AddChangedField.
                e.ResultPairs.Add("XJBJCE", dXJBJJE1.ToString());
                e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
            }
            // Branch for the WGCPBZ flag. The value written back is taken from RowData, not from
            // e.EventFieldValue, so it holds whatever the row already contains.
            if (e.EventFieldName.Equals("XLXSBJDMX_WGCPBZ"))
            {
                e.ResultPairs.Add("XLXSBJDMX_WGCPBZ", e.RowData["XLXSBJDMX_WGCPBZ"].ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_WGCPBZ", e.RowData["XLXSBJDMX_WGCPBZ"].ToString().Trim());

                // Both comparisons are exact, ordinal matches with "Y". A blank, lowercase or
                // other value in sBJU060 or in the flag skips the reset.
                if (sBJU060.Equals("Y") && e.RowData["XLXSBJDMX_WGCPBZ"].ToString().Trim().Equals("Y"))
                {
                    // When sBJU060 is "Y" and the line is flagged WGCPBZ "Y", all twenty factor
                    // columns TZYZ_BJ01 to TZYZ_BJ20 and the cached price factors are zeroed.
                    // IsTZTJYZ then forces the factor and price blocks to run.
                    for (int i = 1; i <= 20; i++)
                    {
                        // The "00" format pads the index, so i = 3 gives TZYZ_BJ03 and i = 12
                        // gives TZYZ_BJ12.
                        string strYZID = "TZYZ_BJ" + i.ToString("00");
                        e.ResultPairs.Add(strYZID, "0");
                        AddChangedField(dicChangedField, strYZID, "0");
                    }

                    // Nothing in this method sets IsTZTJYZ back to false. For the rest of this
                    // call it sends the flow into both the factor block and the rebuild block,
                    // even though the event field is WGCPBZ and not a factor.
                    IsTZTJYZ = true;
                    // The priceFactor strings are what EvaluateAdjustedPrice receives on the
                    // rule-formula path. Setting them to "0.0" makes that path see zero factors as
                    // well, just as the column loops do through IsTZTJYZ.
                    priceFactor01 = "0.0";
                    priceFactor02 = "0.0";
                    priceFactor03 = "0.0";
                    priceFactor04 = "0.0";
                    priceFactor05 = "0.0";
                    priceFactor06 = "0.0";
                    priceFactor07 = "0.0";
                    priceFactor08 = "0.0";
                    priceFactor09 = "0.0";
                    priceFactor10 = "0.0";
                    priceFactor11 = "0.0";
                    priceFactor12 = "0.0";
                    priceFactor13 = "0.0";
                    priceFactor14 = "0.0";
                    priceFactor15 = "0.0";
                    priceFactor16 = "0.0";
                    priceFactor17 = "0.0";
                    priceFactor18 = "0.0";
                    priceFactor19 = "0.0";
                    priceFactor20 = "0.0";
                }
            }

            // IsYZBFX is a local that starts false on every call, so only the factor lookup just
            // below can keep a factor edit from triggering the rebuild.
            bool IsYZBFX = false;
            // IsTZTJYZ enters this block even when the event is not a factor field. In that case
            // priceItemId is the whole event field name, because there is no "TZYZ_" to strip.
            if (e.EventFieldName.IndexOf("TZYZ_") != -1 || IsTZTJYZ)
            {
                // priceItemId is an instance member. After an edit of TZYZ_BJ05 it holds BJ05.
                // Replace removes every occurrence of TZYZ_, not only a leading one.
                priceItemId = e.EventFieldName.Replace("TZYZ_", "");
                // This reference price is used only for the percentage-type factor amount below.
                // The rebuild reads JGBBJ from RowData again on its own.
                dJGBBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim());

                // Factors flagged BCYTJ "Y" set IsYZBFX. This keeps a direct edit from triggering
                // the price rebuild below, although the factor's amount is still written.
                if (XLBJDUtils.GetYZXXByYZID(priceItemId).ExtraCondition == "Y")
                {
                    IsYZBFX = true;
                }

                // A TZYZJE_ amount is produced only for factor ids listed in amountColumnKeys. The
                // column loops below skip the grid column that follows each of these same ids.
                if (amountColumnKeys.Contains(priceItemId))
                {
                    // SettleMode picks the formula: JJ factors are fixed amounts per unit, and
                    // every other mode is a percentage of the converted reference price. The
                    // lookup here uses the trimmed id.
                    if (XLBJDUtils.GetYZXXByYZID(priceItemId.Trim()).SettleMode == "JJ")
                    {
                        // A JJ factor's amount is value × quantity: 2.5 × 4 = 10.00.
                        e.ResultPairs.Add("TZYZJE_" + priceItemId, NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.EventFieldValue) * quoteQuantity), 2).ToString().Trim());
                    }
                    else
                    {
                        // Other factors take a percentage of reference price ×
                        // ConversionCoefficient × quantity. With ref 50, coefficient 1, value 10
                        // and quantity 4, the amount is 20.00.
                        e.ResultPairs.Add("TZYZJE_" + priceItemId, NumberUtils.RoundX((double)(dJGBBJ * XLBJDUtils.ConversionCoefficient * CMISproConvert.StrToFloat(e.EventFieldValue) / 100 * quoteQuantity), 2).ToString().Trim());
                    }
                }
            }

            // Events that rebuild the price from factors. A factor edit triggers the rebuild only
            // when the factor is not flagged BCYTJ.
            if (e.EventFieldName.Equals("XLXSBJDMX_JGBBJ") || e.EventFieldName.Equals("XLXSBJDMX_LSJGBBJ") || ((e.EventFieldName.IndexOf("TZYZ_") != -1) && !IsYZBFX) || e.EventFieldName.Equals("XLXSBJDMX_JMBGS") || e.EventFieldName.Equals("XLXSBJDMX_TZZDXJ") || e.EventFieldName.Equals("XLXSBJDMX_ZDXJ") || IsTZTJYZ)
            {
                // Only a reference-price edit stamps the update time and sets JGBBJTZ to "Y".
                // GetServerTime is called once for each destination, so the two stored times come
                // from separate calls.
                if (e.EventFieldName.Equals("XLXSBJDMX_JGBBJ"))
                {
                    // Records server time, not client time, for a change to the reference price.
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJGXSJ", MISproUtils.GetServerTime().ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJTZ", "Y");
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJGXSJ", MISproUtils.GetServerTime().ToString().Trim());
                }
                // This block echoes TZZDXJ but does not assign adjustmentFormula. The reset below
                // also skips this event, so the price formula uses whatever value
                // adjustmentFormula already holds on the instance.
                if (e.EventFieldName.Equals("XLXSBJDMX_TZZDXJ"))
                {
                    e.ResultPairs.Add("XLXSBJDMX_TZZDXJ", e.EventFieldValue.Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZZDXJ", e.EventFieldValue.Trim());
                }
                // strMinYZID and strMinYZJE carry the factor id and value chosen by the expression
                // or clamp blocks into the column loops, which then prefer them over RowData.
                // strMinYZZ and strMaxYZZ hold the limits currently being checked.
                string strMinYZID = "";
                string strMinYZJE = "";
                string strMinYZZ = "";
                string strMaxYZZ = "";
                // The selected quote category from the master data keys both the JJ ordering
                // lookup and the rule-formula lookup below.
                string strSelectBJFL = e.MasterDataSet["CategoryCombo"].Trim();
                bool bJJFirst = XLBJDUtils.JJFirst_BJDYZ(strSelectBJFL);


                double dTmp;
                // Branch for an edit of the expression field JMBGS. The evaluated result becomes
                // the value of factor sJMBGSYZID: it is converted according to sJMBYZJJFS, written
                // to that factor's column and then clamped to its limits.
                if (e.EventFieldName.Equals("XLXSBJDMX_JMBGS"))
                {
                    string strXHID = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                    string strGGID = e.RowData["XLXSBJDMX_XLGGID"].ToString().Trim();
                    // Keeps only the text before the first '|' as the id.
                    string strBZID = e.RowData["XLXSBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim();
                    // Split('|') always returns at least one element, even for an empty string, so
                    // taking index 0 cannot fail when the text has no separator.
                    string strDYDJID = e.RowData["XLXSBJDMX_DYDJID"].ToString().Trim().Split('|')[0].Trim();

                    dTmp = 0.0;
                    // A new gtExpression is created for each edit, and the typed text is passed to
                    // Evaluate unchanged.
                    gtExpression gte = new gtExpression();
                    try
                    {
                        // Evaluates the expression text. Any failure, including in the conversions
                        // below, leaves the factor at 0.
                        dTmp = NumberUtils.RoundX(gte.Evaluate(e.EventFieldValue), 6);

                        // sJMBYZJJFS decides how the raw result turns into a factor value. Any
                        // mode other than JD, MD or MX keeps the six-decimal result as it is.
                        if (sJMBYZJJFS == "JD")
                        {
                            // JD turns a multiplier into percent: 1.05 becomes 5. The result is
                            // rounded to the factor column's decimal places.
                            dTmp = NumberUtils.RoundX((double)((dTmp - 1) * 100), QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sJMBGSYZID).NumberDecimalPlace);
                        }
                        if (sJMBYZJJFS == "MD")
                        {
                            // MD turns a multiplier into a percent reduction: 0.95 becomes 5.
                            dTmp = NumberUtils.RoundX((double)((1 - dTmp) * 100), QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sJMBGSYZID).NumberDecimalPlace);
                        }
                        else if (sJMBYZJJFS == "MX")
                        {
                            // MX keeps the result as a multiplier and only rounds it to the
                            // column's places: 1.05 stays 1.05 with two places.
                            dTmp = NumberUtils.RoundX((double)dTmp, QuoteDetailGrid.FindColumnByFieldName("TZYZ_" + sJMBGSYZID).NumberDecimalPlace);
                        }
                    }
                    catch
                    {
                        dTmp = 0.0;
                    }

                    e.ResultPairs.Add("TZYZ_" + sJMBGSYZID, dTmp.ToString());
                    AddChangedField(dicChangedField, "TZYZ_" + sJMBGSYZID, dTmp.ToString());
                    // The id and value are recorded here even when no clamp applies. This makes
                    // the column loops use the new expression result rather than the factor value
                    // still stored in RowData.
                    strMinYZID = sJMBGSYZID;
                    strMinYZJE = dTmp.ToString();

                    // The conversion ratio comes from measureUnit, OptionBJU003 and the four row
                    // ids, and every limit lookup below receives it.
                    double dHSBL = XLBJDUtils.GetHSBL(measureUnit, OptionBJU003, strXHID, strGGID, strBZID, strDYDJID);
                    strMinYZZ = XLBJDUtils.GetMinYZZ(sJMBGSYZID, dHSBL);
                    strMaxYZZ = XLBJDUtils.GetMaxYZZ(sJMBGSYZID, dHSBL);

                    // A "B" factor takes its limits from a master-data key. cbxKHID is checked
                    // after cbxSYDWID, so when both are present the cbxKHID limits win.
                    if (XLBJDUtils.GetYZXXByYZID(sJMBGSYZID).Expression == "B")
                    {
                        // Each master-data read is guarded by ContainsKey. When a key is absent,
                        // the limits from the previous lookup remain in effect.
                        if (e.MasterDataSet.ContainsKey("SalesUnitComboBox"))
                        {
                            strMinYZZ = XLBJDUtils.GetMinYZZB(e.MasterDataSet["SalesUnitComboBox"].Trim(), sJMBGSYZID, dHSBL);
                            strMaxYZZ = XLBJDUtils.GetMaxYZZB(e.MasterDataSet["SalesUnitComboBox"].Trim(), sJMBGSYZID, dHSBL);
                        }

                        if (e.MasterDataSet.ContainsKey("cbxKHID"))
                        {
                            strMinYZZ = XLBJDUtils.GetMinYZZB(e.MasterDataSet["cbxKHID"].Trim(), sJMBGSYZID, dHSBL);
                            strMaxYZZ = XLBJDUtils.GetMaxYZZB(e.MasterDataSet["cbxKHID"].Trim(), sJMBGSYZID, dHSBL);
                        }
                    }

                    // Clamps the expression result to the configured limits. An empty string means
                    // no limit on that side. The minimum is checked before the maximum. strMinYZID
                    // and strMinYZJE carry the clamped value forward, because RowData still holds
                    // the unclamped value during later calculations.
                    if (!strMinYZZ.Equals(""))
                    {
                        // Example with limits 0 and 20 and an expression result of 25: the minimum
                        // test fails, the maximum test writes 20 to the factor column, and
                        // strMinYZJE becomes 20.
                        if (dTmp < CMISproConvert.StrToFloat(strMinYZZ, 0.0))
                        {
                            e.ResultPairs.Add("TZYZ_" + sJMBGSYZID, strMinYZZ);
                            AddChangedField(dicChangedField, "TZYZ_" + sJMBGSYZID, strMinYZZ);
                            strMinYZID = sJMBGSYZID;
                            strMinYZJE = strMinYZZ;
                        }
                    }

                    if (!strMaxYZZ.Equals(""))
                    {
                        // Both tests compare the unclamped dTmp. If a configured minimum were
                        // above the maximum, both could fire, and the maximum would be the value
                        // carried forward.
                        if (dTmp > CMISproConvert.StrToFloat(strMaxYZZ, 0.0))
                        {
                            e.ResultPairs.Add("TZYZ_" + sJMBGSYZID, strMaxYZZ);
                            AddChangedField(dicChangedField, "TZYZ_" + sJMBGSYZID, strMaxYZZ);
                            strMinYZID = sJMBGSYZID;
                            strMinYZJE = strMaxYZZ;
                        }
                    }
                }


                // Editing the expression-linked factor directly clears the expression, so the two
                // cannot disagree.
                if (e.EventFieldName.Equals("TZYZ_" + sJMBGSYZID))
                {
                    e.ResultPairs.Add("XLXSBJDMX_JMBGS", "");
                    AddChangedField(dicChangedField, "XLXSBJDMX_JMBGS", "");
                }

                // Limit check for a factor edited directly, or for the forced IsTZTJYZ pass. It
                // makes the same lookups as the expression block but keys them by the edited field
                // name with TZYZ_ removed.
                if (e.EventFieldName.IndexOf("TZYZ_") != -1 || IsTZTJYZ)
                {
                    string strXHID = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                    string strGGID = e.RowData["XLXSBJDMX_XLGGID"].ToString().Trim();
                    string strBZID = e.RowData["XLXSBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim();
                    string strDYDJID = e.RowData["XLXSBJDMX_DYDJID"].ToString().Trim().Split('|')[0].Trim();

                    double dHSBL = XLBJDUtils.GetHSBL(measureUnit, OptionBJU003, strXHID, strGGID, strBZID, strDYDJID);
                    strMinYZZ = XLBJDUtils.GetMinYZZ(e.EventFieldName.Replace("TZYZ_",""), dHSBL);
                    strMaxYZZ = XLBJDUtils.GetMaxYZZ(e.EventFieldName.Replace("TZYZ_", ""), dHSBL);

                    if (XLBJDUtils.GetYZXXByYZID(e.EventFieldName.Replace("TZYZ_", "")).Expression == "B")
                    {
                        if (e.MasterDataSet.ContainsKey("SalesUnitComboBox"))
                        {
                            strMinYZZ = XLBJDUtils.GetMinYZZB(e.MasterDataSet["SalesUnitComboBox"].Trim(), e.EventFieldName.Replace("TZYZ_", ""), dHSBL);
                            strMaxYZZ = XLBJDUtils.GetMaxYZZB(e.MasterDataSet["SalesUnitComboBox"].Trim(), e.EventFieldName.Replace("TZYZ_", ""), dHSBL);
                        }

                        if (e.MasterDataSet.ContainsKey("cbxKHID"))
                        {
                            strMinYZZ = XLBJDUtils.GetMinYZZB(e.MasterDataSet["cbxKHID"].Trim(), e.EventFieldName.Replace("TZYZ_", ""), dHSBL);
                            strMaxYZZ = XLBJDUtils.GetMaxYZZB(e.MasterDataSet["cbxKHID"].Trim(), e.EventFieldName.Replace("TZYZ_", ""), dHSBL);
                        }
                    }

                    // Same clamp for a factor edited directly. strMinYZID then marks the factor so
                    // the later loops use the clamped value instead of the row value.
                    if (!strMinYZZ.Equals(""))
                    {
                        // Example with a minimum of 5 and a typed 3: the edited cell is set to 5
                        // and strMinYZJE becomes 5, so the loops price with 5 and not with 3.
                        if (CMISproConvert.StrToFloat(e.EventFieldValue) < CMISproConvert.StrToFloat(strMinYZZ, 0.0))
                        {
                            e.ResultPairs.Add(e.EventFieldName, strMinYZZ);
                            AddChangedField(dicChangedField, e.EventFieldName, strMinYZZ);
                            strMinYZID = e.EventFieldName.Replace("TZYZ_", "");
                            strMinYZJE = strMinYZZ;
                        }
                    }

                    if (!strMaxYZZ.Equals(""))
                    {
                        if (CMISproConvert.StrToFloat(e.EventFieldValue) > CMISproConvert.StrToFloat(strMaxYZZ, 0.0))
                        {
                            e.ResultPairs.Add(e.EventFieldName, strMaxYZZ);
                            AddChangedField(dicChangedField, e.EventFieldName, strMaxYZZ);
                            strMinYZID = e.EventFieldName.Replace("TZYZ_", "");
                            strMinYZJE = strMaxYZZ;
                        }
                    }
                }

                // Branch for a direct edit of the floor price ZDXJ. The new price is stored and
                // turned into the TZZDXJ percentage, which the rule formula then reads through
                // adjustmentFormula.
                if (e.EventFieldName.Equals("XLXSBJDMX_ZDXJ"))
                {
                    string strTZQZDXJ = e.RowData["XLXSBJDMX_TZQZDXJ"].ToString().Trim();
                    string strZDXJ = e.EventFieldValue.Trim();
                    double dZDXJ = CMISproConvert.StrToFloat(strZDXJ);
                    dTZQZDXJ = CMISproConvert.StrToFloat(strTZQZDXJ);
                    string strTZZDXJ = e.RowData["XLXSBJDMX_TZZDXJ"].ToString().Trim();
                    if (dTZQZDXJ != 0)
                    {
                        // Turns the new floor price into a percentage of the pre-adjustment floor
                        // price: 110 against 100 gives 10. A zero base keeps the row's existing
                        // TZZDXJ.
                        strTZZDXJ = NumberUtils.RoundX((double)((dZDXJ / dTZQZDXJ - 1) * 100), 15).ToString();
                    }
                    e.ResultPairs.Add("XLXSBJDMX_TZZDXJ", strTZZDXJ);
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZZDXJ", strTZZDXJ);
                    // TZQZDXJ is sent back unchanged from the row, and only to e.ResultPairs.
                    e.ResultPairs.Add("XLXSBJDMX_TZQZDXJ", strTZQZDXJ);
                    e.ResultPairs.Add("XLXSBJDMX_ZDXJ", strZDXJ);
                    AddChangedField(dicChangedField, "XLXSBJDMX_ZDXJ", strZDXJ);
                    // adjustmentFormula takes the new percentage text before the price is built,
                    // so the rule formula further down applies it within this same call.
                    adjustmentFormula = strTZZDXJ;
                }

                // Unless configuration BQKTZZDXJ is "Y", any other event resets the floor-price
                // adjustment to 0 before the price formula reads adjustmentFormula.
                if (XLBJDUtils.GetQuoteConfigByMdId(100860000).CurrentPeriodDebtMinAmount != "Y" && !e.EventFieldName.Equals("XLXSBJDMX_TZZDXJ") && !e.EventFieldName.Equals("XLXSBJDMX_ZDXJ"))
                {
                    e.ResultPairs.Add("XLXSBJDMX_TZZDXJ", "0");
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZZDXJ", "0");

                    adjustmentFormula = "0";
                }

                // The rebuilt price starts at 0 and one of the two paths below fills it in. Any
                // price computed by an earlier branch in this call is replaced.
                dBJJCPBJ = 0.0;
                // A configured rule formula replaces the column-by-column factor loops entirely.
                string strTJYZGS = XLBJDUtils.GetQuoteCalcRule(strSelectBJFL);
                // A non-empty rule formula means the price comes only from EvaluateAdjustedPrice.
                // The grid's factor columns and BjdFactorBox are then not read for pricing.
                if (!strTJYZGS.Equals(""))
                {
                    // Uses LSJGBBJ as the base only when the category enables it and the value is
                    // non-zero. Otherwise the base is JGBBJ.
                    if (bidCategory.ShowHistoryQuote == "Y" && CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_LSJGBBJ"].ToString().Trim()) != 0)
                    {
                        // EvaluateAdjustedPrice receives the base price text, the twenty
                        // priceFactor strings, dicChangedField, the rule formula and
                        // adjustmentFormula. It takes the factor values from the instance strings,
                        // not from the RowData cells that the column loops read.
                        dBJJCPBJ = XLBJDUtils.EvaluateAdjustedPrice(e.RowData["XLXSBJDMX_LSJGBBJ"].ToString().Trim(), priceFactor01, priceFactor02, priceFactor03, priceFactor04, priceFactor05,
                        priceFactor06, priceFactor07, priceFactor08, priceFactor09, priceFactor10, priceFactor11, priceFactor12, priceFactor13, priceFactor14, priceFactor15,
                        priceFactor16, priceFactor17, priceFactor18, priceFactor19, priceFactor20, dicChangedField, strTJYZGS, adjustmentFormula);
                    }
                    else
                    {
                        dBJJCPBJ = XLBJDUtils.EvaluateAdjustedPrice(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), priceFactor01, priceFactor02, priceFactor03, priceFactor04, priceFactor05,
                        priceFactor06, priceFactor07, priceFactor08, priceFactor09, priceFactor10, priceFactor11, priceFactor12, priceFactor13, priceFactor14, priceFactor15,
                        priceFactor16, priceFactor17, priceFactor18, priceFactor19, priceFactor20, dicChangedField, strTJYZGS, adjustmentFormula);
                    }
                }
                else
                {
                    // With no rule formula and both base prices zero, the price stays 0.
                    if (CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) != 0 || CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_LSJGBBJ"].ToString().Trim()) != 0)
                    {
                        // 获取自动计算因子以及系数
                        Dictionary<string, string> dicTJYZIDXX = XLBJDUtils.GetTJYZIDXX("BJD");
                        // dicTJYZXS maps each factor key taken from dicTJYZIDXX to the summed
                        // value that the price loops apply.
                        Dictionary<string, double> dicTJYZXS = new Dictionary<string, double>();
                        // 获取替换因子以及系数
                        Dictionary<string, string> dicTYYZIDXX = XLBJDUtils.GetTYZZYZIDXX("BJD");
                        // dicTYYZZXS collects per-id totals for factors that serve as replacement
                        // targets. The first loop fills it and GetTYZZ reads it in the second.
                        Dictionary<string, double> dicTYYZZXS = new Dictionary<string, double>();

                        // Factor columns are those from sConColumnsCount up to Count -
                        // sAddColumnsCount. Substring(5) removes the five-character "TZYZ_"
                        // prefix. A DataField shorter than five characters in that range throws.
                        for (int i = sConColumnsCount; i < QuoteDetailGrid.Columns.Count - sAddColumnsCount; i++)
                        {
                            // DataField is the RowData key for the column, and its sixth character
                            // onward is the factor id. The header text is cleaned so it can be
                            // matched against BjdFactorBox in the later loops.
                            string strYZNM = QuoteDetailGrid.Columns[i].DataField;
                            string strYZMC = QuoteDetailGrid.Columns[i].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                            // Values of factors that serve as replacement targets are summed per
                            // id before the main pass. GetTYZZ can then read the totals. If the
                            // clamped factor is one of them, its clamped value is used rather than
                            // the raw row value.
                            if (dicValueContained(dicTYYZIDXX, strYZNM.Substring(5)))
                            {
                                if (!dicTYYZZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    if (strYZNM.Substring(5).Trim().Equals(strMinYZID))
                                    {
                                        dicTYYZZXS.Add(strYZNM.Substring(5), CMISproConvert.StrToFloat(strMinYZJE, 0.0));
                                    }
                                    else
                                    {
                                        // Example: if the same id appears in two columns holding 2
                                        // and 3, its total in dicTYYZZXS becomes 5.
                                        dicTYYZZXS.Add(strYZNM.Substring(5), CMISproConvert.StrToFloat(e.RowData[strYZNM].ToString().Trim(), 0.0));
                                    }
                                }
                                else
                                {
                                    if (strYZNM.Substring(5).Trim().Equals(strMinYZID))
                                    {
                                        dicTYYZZXS[strYZNM.Substring(5)] += CMISproConvert.StrToFloat(strMinYZJE, 0.0);
                                    }
                                    else
                                    {
                                        dicTYYZZXS[strYZNM.Substring(5)] += CMISproConvert.StrToFloat(e.RowData[strYZNM].ToString().Trim(), 0.0);
                                    }
                                }
                            }

                            string strJSPYYZID = strYZNM.Replace("TZYZ_", "");
                            if (amountColumnKeys.Contains(strJSPYYZID))
                            {    
                                // Skips the column right after any factor whose id is in
                                // amountColumnKeys, so that column is never read as a factor. All
                                // four column loops step the same way, and they have to keep doing
                                // so or they stop matching each other.
                                i = i + 1;
                            }
                        }

                        for (int i = sConColumnsCount; i < QuoteDetailGrid.Columns.Count - sAddColumnsCount; i++)
                        {
                            string strYZNM = QuoteDetailGrid.Columns[i].DataField;
                            string strYZMC = QuoteDetailGrid.Columns[i].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");
                            // The Dictionary indexer throws KeyNotFoundException when a factor
                            // column has no entry in dicTJYZIDXX. Every factor column in the range
                            // needs a key there, and the same holds for dicTYYZIDXX below.
                            string strTJYZMC = dicTJYZIDXX[strYZNM.Substring(5)];

                            double jsValue = 0.0;
                            // As in the first loop, a factor chosen by the expression or clamp
                            // blocks uses the carried value instead of the stale RowData cell.
                            if (strYZNM.Substring(5).Trim().Equals(strMinYZID))
                            {
                                jsValue = CMISproConvert.StrToFloat(strMinYZJE, 0.0);
                            }
                            else
                            {
                                jsValue = CMISproConvert.StrToFloat(e.RowData[strYZNM].ToString().Trim(), 0.0);
                            }

                            string strTYYZID = dicTYYZIDXX[strYZNM.Substring(5)];
                            if (!strTYYZID.Equals(""))
                            {
                                // A non-empty replacement id makes GetTYZZ supply this factor's
                                // value, using the totals from the first pass.
                                jsValue = GetTYZZ(strTYYZID, jsValue, dicTYYZZXS);
                            }

                            // A factor whose configured name is itself a replacement target is
                            // left out. This keeps it from being counted twice. Factors that share
                            // a name are summed into one entry.
                            if (!dicValueContained(dicTYYZIDXX, strTJYZMC))
                            {
                                if (!dicTJYZXS.ContainsKey(strTJYZMC))
                                {
                                    // Example: two columns configured with the same key and values
                                    // 5 and 3 produce one entry of 8, which is applied once in the
                                    // price loop.
                                    dicTJYZXS.Add(strTJYZMC, jsValue);
                                }
                                else
                                {
                                    dicTJYZXS[strTJYZMC] += jsValue;
                                }
                            }

                            string strJSPYYZID = strYZNM.Replace("TZYZ_", "");
                            if (amountColumnKeys.Contains(strJSPYYZID))
                            {
                                i = i + 1;
                            }
                        }

                        // Clearing all price factors (the WGCPBZ branch) zeroes every accumulated
                        // value, so each factor below adds or multiplies as zero. A JD factor at 0
                        // leaves the price unchanged, while an MX or MP factor at 0 sets it to 0.
                        if (IsTZTJYZ)
                        {
                            // Copying the keys into an array first lets the loop assign values
                            // without enumerating the dictionary it is changing.
                            string[] arrTJYZ = new string[dicTJYZXS.Keys.Count];
                            dicTJYZXS.Keys.CopyTo(arrTJYZ, 0);
                            foreach (string strTJYZ in arrTJYZ)
                            {
                                dicTJYZXS[strTJYZ] = 0.0;
                            }
                        }

                        if (bidCategory.ShowHistoryQuote == "Y" && CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_LSJGBBJ"].ToString().Trim()) != 0)
                        {
                            // The base price is chosen by the same rule as on the rule-formula
                            // path: LSJGBBJ when the category shows history and the value is
                            // non-zero, otherwise JGBBJ.
                            dBJJCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_LSJGBBJ"].ToString().Trim(), 0.0);
                        }
                        else
                        {
                            dBJJCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0);
                        }

                        // dJJYZZ sums every JJ-tagged factor into one additive amount, which is
                        // applied once before or after the percentage factors.
                        double dJJYZZ = 0.0;
                        for (int i = sConColumnsCount; i < QuoteDetailGrid.Columns.Count - sAddColumnsCount; i++)
                        {
                            string strYZNM = QuoteDetailGrid.Columns[i].DataField;
                            string strYZMC = QuoteDetailGrid.Columns[i].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                            // BjdFactorBox is searched as plain text for "id|name(JJ)". The header is
                            // stripped of "()", "(%)" and "(元)" so that it matches. A renamed
                            // column header stops the factor from being found.
                            if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(JJ)"))
                            {
                                if (strYZNM.Substring(5).Trim().Equals(strMinYZID))
                                {
                                    // Example: JJ factors of 10 and 2.5 give a JJ total of 12.5.
                                    // The clamped factor is added from strMinYZJE, even when
                                    // dicTJYZXS has no entry for it.
                                    dJJYZZ += CMISproConvert.StrToFloat(strMinYZJE, 0.0);
                                }
                                else if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // The lookup uses the column id, while dicTJYZXS was keyed by
                                    // the value from dicTJYZIDXX. The two have to be equal for the
                                    // factor to count toward the JJ total.
                                    dJJYZZ += dicTJYZXS[strYZNM.Substring(5)];
                                }
                            }

                            string strJSPYYZID = strYZNM.Replace("TZYZ_", "");
                            if (amountColumnKeys.Contains(strJSPYYZID))
                            {
                                i = i + 1;
                            }
                        }

                        // bJJFirst decides whether the additive JJ total is applied before or
                        // after the percentage factors. For base 100, JJ 10 and JD 5: first gives
                        // (100+10)*1.05 = 115.5, last gives 100*1.05+10 = 115.
                        if (bJJFirst)
                        {
                            dBJJCPBJ += dJJYZZ;
                        }

                        for (int i = sConColumnsCount; i < QuoteDetailGrid.Columns.Count - sAddColumnsCount; i++)
                        {
                            string strYZNM = QuoteDetailGrid.Columns[i].DataField;
                            string strYZMC = QuoteDetailGrid.Columns[i].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                            // Only the first matching tag in this else-if chain applies to a
                            // column. A factor listed with two modes uses the earlier one here.
                            if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(JD)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // JD raises the price by v percent: 100 with v=5 becomes 105.
                                    dBJJCPBJ *= 1 + dicTJYZXS[strYZNM.Substring(5)] / 100;
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(KD)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // KD divides by (1 - v/100): 95 with v=5 becomes 100.
                                    dBJJCPBJ /= 1 - dicTJYZXS[strYZNM.Substring(5)] / 100;
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(DD)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // DD divides by (1 + v/100): 105 with v=5 becomes 100.
                                    dBJJCPBJ /= 1 + dicTJYZXS[strYZNM.Substring(5)] / 100;
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(MD)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // MD lowers the price by v percent: 100 with v=5 becomes 95.
                                    dBJJCPBJ *= 1 - dicTJYZXS[strYZNM.Substring(5)] / 100;
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(MP)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // MP uses v as a percentage of the price: 100 with v=80
                                    // becomes 80.
                                    dBJJCPBJ *= dicTJYZXS[strYZNM.Substring(5)] / 100;
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(MX)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // MX multiplies by the raw value: 100 with v=1.2 becomes 120.
                                    dBJJCPBJ *= dicTJYZXS[strYZNM.Substring(5)];
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(DX)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // DX divides by the value. A zero value sets the price to 0
                                    // and avoids dividing by zero.
                                    if (dicTJYZXS[strYZNM.Substring(5)] != 0)
                                    {
                                        // Example for DX: 120 with v = 1.2 becomes 100.
                                        dBJJCPBJ /= dicTJYZXS[strYZNM.Substring(5)];
                                    }
                                    else
                                    {
                                        dBJJCPBJ *= 0;
                                    }
                                }
                            }
                            else if (e.MasterDataSet["BjdFactorBox"].Contains(strYZNM.Substring(5) + "|" + strYZMC + "(SX)"))
                            {
                                if (dicTJYZXS.ContainsKey(strYZNM.Substring(5)))
                                {
                                    // SX treats a value at or above zero like KD and a negative
                                    // value like JD. With v=-5, 100 becomes 95.
                                    if (dicTJYZXS[strYZNM.Substring(5)] >= 0)
                                    {
                                        // For v at or above zero this matches KD: with v = 5, 95
                                        // becomes 100. A value of exactly 100 divides by zero,
                                        // which for doubles gives infinity rather than an
                                        // exception.
                                        dBJJCPBJ /= 1 - dicTJYZXS[strYZNM.Substring(5)] / 100;
                                    }
                                    else
                                    {
                                        dBJJCPBJ *= 1 + dicTJYZXS[strYZNM.Substring(5)] / 100;
                                    }
                                }
                            }

                            string strJSPYYZID = strYZNM.Replace("TZYZ_", "");
                            if (amountColumnKeys.Contains(strJSPYYZID))
                            {
                                i = i + 1;
                            }
                        }

                        // Adds the JJ total after the multiplicative factors when bJJFirst is
                        // false.
                        if (!bJJFirst)
                        {
                            dBJJCPBJ += dJJYZZ;
                        }
                    }
                }

                // BomFactorBox holds a comma-separated list of factor ids. Each id is prefixed
                // with TZYZ_ to read that factor's cell in the row.
                string strBTYZ = e.MasterDataSet["BomFactorBox"];
                if (!strBTYZ.Equals(""))
                {
                    string[] arrBTYZ = strBTYZ.Split(',');
                    foreach (string strYZIDJE in arrBTYZ)
                    {
                        double dJE = CMISproConvert.StrToFloat(e.RowData["TZYZ_" + strYZIDJE].ToString().Trim(), 0.0);
                        if (e.ResultPairs.ContainsKey("TZYZ_" + strYZIDJE))
                        {
                            dJE = CMISproConvert.StrToFloat(e.ResultPairs["TZYZ_" + strYZIDJE]);
                        }

                        // If any factor listed in txtBTYZ is zero, the price becomes 0 and the
                        // loop stops. A value set in ResultPairs during this event, for example a
                        // clamped one, takes precedence over the unchanged RowData value.
                        // Math.Abs(...) * 0 yields positive zero.
                        if (dJE == 0.0)
                        {
                            dBJJCPBJ = Math.Abs(dBJJCPBJ) * 0;
                            break;
                        }
                    }
                }

                // Rounds to whichever of priceDecimalDigits and SalesDecimalPlaces is larger, so
                // neither setting loses digits here.
                dBJJCPBJ = NumberUtils.RoundX((double)dBJJCPBJ, CMISproConvert.StrToInt(priceDecimalDigits) > SalesDecimalPlaces ? CMISproConvert.StrToInt(priceDecimalDigits) : SalesDecimalPlaces);
                // The price is rebuilt from the factors only when the quote is not blocked and
                // either TZBJBJBB is not "Y" or the line has no price yet. Otherwise the existing
                // XLXSBJDMX_CPBJ is kept and only the adjustment percentage is derived from it.
                if (!isQuoteBlocked && (!bidCategory.InvestQuoteVersion.Equals("Y") || CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJ"].ToString().Trim()) == 0))
                {
                    // TZQCPBJ receives the factor-built price before any percentage is applied, in
                    // this branch and in the else branch alike.
                    e.ResultPairs.Add("XLXSBJDMX_TZQCPBJ", dBJJCPBJ.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZQCPBJ", dBJJCPBJ.ToString().Trim());

                    // dTZBL starts from the stored percentage. An edit of JGBBJ with a stored 5
                    // percent therefore reapplies 5 percent to the new base.
                    dTZBL = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZCPBJ"].ToString().Trim(), 0.0);
                    // Edits to JGBBJ, TZZDXJ or ZDXJ keep the stored adjustment percentage. Other
                    // edits reset it to 0 unless configuration BQKTZBJ is "Y".
                    if (!e.EventFieldName.Equals("XLXSBJDMX_JGBBJ") && !e.EventFieldName.Equals("XLXSBJDMX_TZZDXJ") && !e.EventFieldName.Equals("XLXSBJDMX_ZDXJ"))
                    {
                        if (XLBJDUtils.GetQuoteConfigByMdId(100860000).CurrentPeriodDebtLimit != "Y")
                        {
                            dTZBL = 0.0;
                            e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", "0");
                            AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", "0");
                        }
                    }
                    // Applies the adjustment percentage after factors: 100 with TZCPBJ 5 becomes
                    // 105, then RoundSZ to priceDecimalDigits.
                    dBJJCPBJ = XLBJDUtils.RoundSZ((double)(dBJJCPBJ * (1 + dTZBL / 100)), CMISproConvert.StrToInt(priceDecimalDigits));
                    // Example: BJSL 4 and a price of 105 give 420.00, and a TZBJJE of -20 makes
                    // the total 400.
                    dTZQBJJE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) * dBJJCPBJ), 2);
                    dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                    dBJJE = dTZQBJJE + dTZBJJE;

                    dJGBBJJCE = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        // The difference, rate and cost blocks here repeat the formulas of the
                        // CPBJXJ branch, but read JGBBJ and BJSL from RowData for every term.
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }

                    dJGBBJJCJ = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    dJGBBJ_JE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    dJGBBJ_JE1 = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);

                    dJGBBJJCL = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }

                    dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                    dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                    dCLCBJCL = 0.0;
                    if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                    {
                        CLCBJCLHZ = dBJJE - dCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                    {
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                    {
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0))), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                    {
                        CLCBJCLHZ = dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }

                    // BJLJJCL = (rounded reference amount − qty×BJDHQCLCB) / rounded reference
                    // amount × 100. With 100 and 70 this gives 30. It is 0 when the reference
                    // amount is 0 or the type is not "1".
                    dBJLJJCL = 0.0;
                    if (bidCategory.QuoteAccessoryMaterialType.Trim().Equals("1"))
                    {
                        if (dJGBBJ_JE1 != 0)
                        {
                            dBJLJJCL = NumberUtils.RoundX((double)((dJGBBJ_JE1 - (CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0))) / dJGBBJ_JE1 * 100), 2);
                        }
                    }

                    // XLXSBJDMX_CPBJ receives the price with the percentage applied, while
                    // TZQCPBJ, written above, holds the price before it.
                    e.ResultPairs.Add("XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                    // Marks the price source only when the reference price itself was edited.
                    if (e.EventFieldName.Equals("XLXSBJDMX_JGBBJ"))
                    {
                        e.ResultPairs.Add("XLXSBJDMX_BJLY ", "SSJGBBJ");
                        AddChangedField(dicChangedField, "XLXSBJDMX_BJLY", "SSJGBBJ");
                    }

                    // Only factor and expression edits set BJTJCZ to TJYZJS. Edits of JGBBJ,
                    // LSJGBBJ, TZZDXJ or ZDXJ, and the forced WGCPBZ pass, leave it unchanged.
                    if (e.EventFieldName.IndexOf("TZYZ_") != -1 || e.EventFieldName.Equals("XLXSBJDMX_JMBGS"))
                    {
                        e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "TJYZJS");
                        AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "TJYZJS");
                    }

                    dCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJXJ"].ToString().Trim(), 0.0);
                    // XJBJCE compares the row's entered price with the new price: 110 against 105
                    // gives 5.
                    dXJBJJE = dCPBJ - dBJJCPBJ;
                    e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                    e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
                    e.ResultPairs.Add("XJBJCE", dXJBJJE.ToString());

                    e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                    e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString());
                    e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJLJJCL", dBJLJJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                    AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString());
                    AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJLJJCL", dBJLJJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                }
                else
                {
                    // The kept price is read from the row and written back unchanged, while
                    // TZQCPBJ takes the new factor-built price. The percentage below then links
                    // the two.
                    e.ResultPairs.Add("XLXSBJDMX_TZQCPBJ", dBJJCPBJ.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZQCPBJ", dBJJCPBJ.ToString().Trim());

                    dCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJ"].ToString().Trim(), 0.0);
                    // Back-computes the percentage from the kept price: base 80 and price 88 give
                    // 10. A zero base gives 0.
                    dTZBL = dBJJCPBJ == 0 ? 0.0 : (100.0 * (dCPBJ - dBJJCPBJ) / dBJJCPBJ);
                    // The amounts in this branch are built from the kept price dCPBJ, not from the
                    // factor-built dBJJCPBJ.
                    dTZQBJJE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) * dCPBJ), 2);
                    dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                    dBJJE = dTZQBJJE + dTZBJJE;

                    dJGBBJJCE = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }

                    dJGBBJJCJ = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    dJGBBJ_JE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    dJGBBJ_JE1 = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);

                    dJGBBJJCL = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                        }
                    }
                    else if(bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }

                    dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                    dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                    dCLCBJCL = 0.0;
                    if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                    {
                        CLCBJCLHZ = dBJJE - dCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                    {
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                    {
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0))), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                    {
                        CLCBJCLHZ = dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }

                    dBJLJJCL = 0.0;
                    if (bidCategory.QuoteAccessoryMaterialType.Trim().Equals("1"))
                    {
                        if (dJGBBJ_JE1 != 0)
                        {
                            dBJLJJCL = NumberUtils.RoundX((double)((dJGBBJ_JE1 - (CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0))) / dJGBBJ_JE1 * 100), 2);
                        }
                    }

                    dTZBL = NumberUtils.RoundX((double)dTZBL, 15);
                    e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6").Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CPBJ", dCPBJ.ToString());
                    e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                    e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString());
                    e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJLJJCL", dBJLJJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6").Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dCPBJ.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString());
                    AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJLJJCL", dBJLJJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                }
            }
            // Branch for an edit of the adjustment percentage. Both the percentage and the
            // pre-adjustment price are read from RowData, not from e.EventFieldValue, so the row
            // must already hold the edited value.
            if (e.EventFieldName.Equals("XLXSBJDMX_TZCPBJ"))
            {
                if (!isQuoteBlocked)
                {
                    dTZQJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQCPBJ"].ToString().Trim(), 0.0);
                    dTZBL = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZCPBJ"].ToString().Trim(), 0.0);
                    // The pre-adjustment price times (1 + percent/100) gives the price: 80 with 10
                    // gives 88.
                    dBJJCPBJ = XLBJDUtils.RoundSZ((double)(dTZQJ * (1 + dTZBL / 100)), CMISproConvert.StrToInt(priceDecimalDigits));
                    // Example: BJSL 4 and a price of 88 give 352.00, and the total adds TZBJJE to
                    // that.
                    dTZQBJJE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) * dBJJCPBJ), 2);
                    dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                    dBJJE = dTZQBJJE + dTZBJJE;

                    dJGBBJJCE = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }

                    dJGBBJJCJ = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    dJGBBJ_JE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    dJGBBJ_JE1 = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);

                    dJGBBJJCL = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }

                    dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                    dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                    dCLCBJCL = 0.0;
                    if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                    {
                        CLCBJCLHZ = dBJJE - dCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                    {
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                    {
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0))), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                    {
                        CLCBJCLHZ = dBJDHQCLCB * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }

                    dCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJXJ"].ToString().Trim(), 0.0);
                    dXJBJJE = dCPBJ - dBJJCPBJ;
                    e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                    e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
                    e.ResultPairs.Add("XJBJCE", dXJBJJE.ToString());

                    e.ResultPairs.Add("XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                    e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                    e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString());
                    e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");
                    // A percentage edit records TJYZJS, the same code that the factor rebuild
                    // uses.
                    e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "TJYZJS");

                    AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                    AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString());
                    AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                    AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "TJYZJS");
                }
                else
                {
                    // While blocked, the edited percentage is discarded and recomputed from the
                    // stored prices.
                    dTZQJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQCPBJ"].ToString().Trim(), 0.0);
                    dCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJ"].ToString().Trim(), 0.0);
                    // Example: TZQCPBJ 80 and CPBJ 76 give -5. A zero TZQCPBJ gives 0.
                    dTZBL = dTZQJ == 0 ? 0.0 : (100.0 * (dCPBJ - dTZQJ) / dTZQJ);
                    dTZBL = NumberUtils.RoundX((double)dTZBL, 15);
                    e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6").Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6").Trim());
                }
            }

            // An edit of the adjustment amount changes only totals and rates. The unit price stays
            // as stored.
            if (e.EventFieldName.Equals("XLXSBJDMX_TZBJJE"))
            {
                // Branch for an edit of TZBJJE. It runs whether or not the quote is blocked, and
                // it takes TZQBJJE from the row instead of recomputing price × quantity. Example:
                // a stored 420 and a new TZBJJE of -20 give a total of 400.
                dTZQBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQBJJE"].ToString().Trim(), 0.0);
                dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                dBJJE = dTZQBJJE + dTZBJJE;

                dJGBBJJCE = 0.0;
                if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                {
                    dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                {
                    dJGBBJJCE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2) - dBJJE;
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                {
                    dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                }

                dJGBBJJCJ = 0.0;
                if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                {
                    dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                {
                    dJGBBJJCJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) - dBJJE;
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                {
                    dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                }
                dJGBBJ_JE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                dJGBBJ_JE1 = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);

                dJGBBJJCL = 0.0;
                if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                {
                    if (dBJJE != 0)
                    {
                        dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                    }
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                {
                    if (dJGBBJ_JE != 0)
                    {
                        dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                    }
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                {
                    if (dBJJE != 0)
                    {
                        dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                    }
                }
                else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                {
                    if (dJGBBJ_JE != 0)
                    {
                        dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                    }
                }
                dCLCBJCL = 0.0;
                if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                {
                    // Type 1 keeps the margin amount in dCLCBLRE, which is a member rather than
                    // the local CLCBJCLHZ that the other types use.
                    dCLCBLRE = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    if (dBJJE != 0)
                    {
                        dCLCBJCL = NumberUtils.RoundX((double)(dCLCBLRE * 100 / dBJJE), 2);
                    }
                }
                else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                {
                    CLCBJCLHZ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    if (dBJJE != 0)
                    {
                        dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                    }
                }
                else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                {
                    CLCBJCLHZ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    if (CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) != 0)
                    {
                        dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0))), 2);
                    }
                }
                else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                {
                    CLCBJCLHZ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    if (dBJJE != 0)
                    {
                        dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                    }
                }

                // The unit price is left unchanged here, so no CPBJ, TZQBJJE, XJBJCE or BJTJCZ is
                // written.
                e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString().Trim());
                e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");

                AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString().Trim());
                AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
            }

            // Branch for an edit of the cost rate CLCBJCL. It inverts the rate formula of the
            // active AccessoryMaterialType into a total, derives a rounded unit price, and then
            // rebuilds every amount and rate from that price.
            if (e.EventFieldName.Equals("XLXSBJDMX_CLCBJCL"))
            {
                if (!isQuoteBlocked)
                {
                    // Marks the cost rate as entered by the user, so it is treated as locked.
                    if (bidCategory.HasQuoteAcquirePath())
                    {
                        // When bidCategory has no acquire path, this branch does not write the
                        // lock flag at all, neither "Y" nor "N".
                        e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "Y");
                        AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "Y");
                    }
                    dCLCBJCL = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCBJCL"].ToString().Trim(), 0.0);
                    dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                    dTZQJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQCPBJ"].ToString().Trim(), 0.0);
                    dJGBBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0);

                    // With zero quantity nothing but the lock flag is written, because the inverse
                    // formulas end by dividing the total by the quantity.
                    if (quoteQuantity != 0)
                    {
                        // The total starts at 0. A rate of 100 under types 1 and 2, a rate of 0
                        // under type 4, or an unknown type leaves it there, so the price becomes
                        // −TZBJJE divided by the quantity.
                        dBJJE = 0.0;
                        if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                        {
                            dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                            if (dCLCBJCL != 100)
                            {
                                // Inverse of type 1: total = qty × cost / (1 − rate/100). With qty
                                // 10, cost 8 and rate 20 this gives 100.00. A rate of 100 leaves
                                // the total 0.
                                dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dCLCB / (1 - dCLCBJCL / 100)), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                        {
                            dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                            if (dCLCBJCL != 100)
                            {
                                // Example for type 2: quantity 10, BJDHQCLCB 9 and a rate of 10
                                // give 10 × 9 / 0.9 = 100.00.
                                dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dBJDHQCLCB / (1 - dCLCBJCL / 100)), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                        {
                            dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                            // Inverse of type 3 is a markup on cost: 10 × 8 × 1.2 = 96.00.
                            dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dBJDHQCLCB * (1 + dCLCBJCL / 100)), 2);
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                        {
                            // Example for type 4: quantity 10, BJDHQCLCB 8 and a rate of 80 give
                            // 80 / 0.8 = 100.00.
                            dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                            if (dCLCBJCL != 0)
                            {
                                // Inverse of type 4: total = cost amount / (rate/100). A zero rate
                                // leaves the total 0.
                                dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dBJDHQCLCB / (dCLCBJCL / 100)), 2);
                            }
                        }

                        // The unit price is derived from the total minus the adjustment amount and
                        // then rounded. The total and rate are rebuilt from that rounded price, so
                        // the stored rate can differ slightly from the one typed in. Example: (100
                        // − 0)/3 rounds to 33.33, giving a total of 99.99.
                        dTZQBJJE = dBJJE - dTZBJJE;
                        dBJJCPBJ = dTZQBJJE / quoteQuantity;
                        dBJJCPBJ = XLBJDUtils.RoundSZ((double)dBJJCPBJ, CMISproConvert.StrToInt(priceDecimalDigits));
                        dTZQBJJE = NumberUtils.RoundX((double)(dBJJCPBJ * quoteQuantity), 2);
                        dBJJE = dTZQBJJE + dTZBJJE;

                        // The rate is recomputed by the forward formulas from the rounded total.
                        // Under type 1, a total of 99.99 with a cost amount of 80 gives 19.99
                        // rather than the typed 20.
                        if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                        {
                            dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                            CLCBJCLHZ = dBJJE - dCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                        {
                            dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                            CLCBJCLHZ = dBJJE - dBJDHQCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                        {
                            dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                            CLCBJCLHZ = dBJJE - dBJDHQCLCB * quoteQuantity;
                            if (dBJDHQCLCB * quoteQuantity != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (dBJDHQCLCB * quoteQuantity)), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                        {
                            dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);
                            CLCBJCLHZ = dBJDHQCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString());

                        // The percentage is measured between the new price and the stored TZQCPBJ:
                        // 80 and 84 give 5. A zero TZQCPBJ leaves it at 0.
                        dTZBL = 0.0;
                        if (dTZQJ != 0)
                        {
                            dTZBL = (100.0 * (dBJJCPBJ - dTZQJ) / dTZQJ);
                        }

                        dJGBBJJCE = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            dJGBBJJCE = NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2) - dBJJE;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);
                        }

                        dJGBBJJCJ = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            dJGBBJJCJ = dBJJE - dJGBBJ * quoteQuantity;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            dJGBBJJCJ = dJGBBJ * quoteQuantity - dBJJE;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            dJGBBJJCJ = dBJJE - dJGBBJ * quoteQuantity;
                        }
                        dJGBBJ_JE = dJGBBJ * quoteQuantity;
                        dJGBBJ_JE1 = NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);

                        dJGBBJJCL = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            if (dBJJE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            if (dJGBBJ_JE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                        {
                            if (dBJJE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            if (dJGBBJ_JE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                            }
                        }

                        e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString());
                        e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                        e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                        // Cost type 1 records source JGBHQLJ. All other types record BJDHQLJ.
                        if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                        {
                            e.ResultPairs.Add("XLXSBJDMX_BJLY", "JGBHQLJ");
                            AddChangedField(dicChangedField, "XLXSBJDMX_BJLY", "JGBHQLJ");
                        }
                        else
                        {
                            e.ResultPairs.Add("XLXSBJDMX_BJLY", "BJDHQLJ");
                            AddChangedField(dicChangedField, "XLXSBJDMX_BJLY", "BJDHQLJ");
                        }

                        dCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJXJ"].ToString().Trim(), 0.0);
                        dXJBJJE = dCPBJ - dBJJCPBJ;
                        dTZBL = NumberUtils.RoundX((double)dTZBL, 15);
                        e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                        e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
                        e.ResultPairs.Add("XJBJCE", dXJBJJE.ToString());

                        // A cost-rate edit records LJJCLTZ as the way the price was set.
                        e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "LJJCLTZ");
                        AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "LJJCLTZ");
                        e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6"));
                        e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString());

                        AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString());
                        AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                        AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6"));
                        AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString());
                    }
                }
                else
                {
                    // While blocked, the cost rate is recomputed from the stored total rather than
                    // taken from the edit.
                    dBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJJE"].ToString().Trim(), 0.0);
                    dCLCBJCL = 0.0;
                    if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                    {
                        CLCBJCLHZ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                    {
                        CLCBJCLHZ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                    {
                        // In type 3, dBJDHQCLCB is reused to hold the cost amount, unit cost ×
                        // quantity, so within this block it is not a unit value.
                        dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        CLCBJCLHZ = dBJJE - dBJDHQCLCB;
                        if (dBJDHQCLCB != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJDHQCLCB), 2);
                        }
                    }
                    else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                    {
                        CLCBJCLHZ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                        if (dBJJE != 0)
                        {
                            dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                        }
                    }
                    e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString().Trim());
                }
            }

            // Branch for an edit of the reference rate JGBBJJCL. It inverts the
            // QuoteBaseMaterialType formula into a total, then derives a rounded price and
            // rebuilds the amounts, both rates and the percentage from that price.
            if (e.EventFieldName.Equals("XLXSBJDMX_JGBBJJCL"))
            {
                if (!isQuoteBlocked)
                {
                    dJGBBJJCL = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJJCL"].ToString().Trim(), 0.0);
                    dTZBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZBJJE"].ToString().Trim(), 0.0);
                    dTZQJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_TZQCPBJ"].ToString().Trim(), 0.0);
                    dJGBBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), 0.0);
                    dCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim(), 0.0);
                    dBJDHQCLCB = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim(), 0.0);

                    if (quoteQuantity != 0)
                    {
                        
                        // The total starts at 0. A rate of 100 under types 1 and 2, a rate of 0
                        // under type 3, or an unknown type leaves it there, so the price becomes
                        // −TZBJJE divided by the quantity.
                        dBJJE = 0.0;
                        dJGBBJJCE = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            if (dJGBBJJCL != 100)
                            {
                                // Inverse of type 1: total = qty × ref / (1 − rate/100). With 10,
                                // 9 and 10 this gives 100.00.
                                dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dJGBBJ / (1 - dJGBBJJCL / 100)), 2);
                            }
                            dJGBBJJCE = NumberUtils.RoundX((double)(dJGBBJJCL * dBJJE / 100), 2);
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            if (dJGBBJJCL != 100)
                            {
                                // Inverse of type 2 discounts the reference amount: 10 × 10 × 0.9
                                // = 90.00.
                                dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dJGBBJ * (1 - dJGBBJJCL / 100)), 2);
                            }
                            dJGBBJJCE = NumberUtils.RoundX((double)(dJGBBJJCL * quoteQuantity * dJGBBJ / 100), 2);
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                        {
                            // Example for type 3: quantity 10, a reference price of 9 and a rate
                            // of 90 give 90 / 0.9 = 100.00.
                            if (dJGBBJJCL != 0)
                            {
                                // Inverse of type 3: total = reference amount / (rate/100). A zero
                                // rate leaves the total 0.
                                dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dJGBBJ / (dJGBBJJCL / 100)), 2);
                            }
                            dJGBBJJCE = 0.0;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            // Inverse of type 4 marks up the reference amount: 10 × 10 × 1.1 =
                            // 110.00.
                            dBJJE = NumberUtils.RoundX((double)(quoteQuantity * dJGBBJ * (1 + dJGBBJJCL / 100)), 2);
                            dJGBBJJCE = NumberUtils.RoundX((double)(dJGBBJJCL * quoteQuantity * dJGBBJ / 100), 2);
                        }

                        // As with the cost-rate edit, the rounded unit price drives the final
                        // total, and the rate is then recomputed from it.
                        dTZQBJJE = dBJJE - dTZBJJE;
                        dBJJCPBJ = dTZQBJJE / quoteQuantity;
                        dBJJCPBJ = XLBJDUtils.RoundSZ((double)dBJJCPBJ, CMISproConvert.StrToInt(priceDecimalDigits));
                        dTZQBJJE = NumberUtils.RoundX((double)(dBJJCPBJ * quoteQuantity), 2);
                        dBJJE = dTZQBJJE + dTZBJJE;

                        dJGBBJJCE = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            dJGBBJJCE = NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2) - dBJJE;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);
                        }

                        dJGBBJJCJ = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            dJGBBJJCJ = dBJJE - dJGBBJ * quoteQuantity;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            dJGBBJJCJ = dJGBBJ * quoteQuantity - dBJJE;
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            dJGBBJJCJ = dBJJE - dJGBBJ * quoteQuantity;
                        }
                        dJGBBJ_JE = dJGBBJ * quoteQuantity;
                        dJGBBJ_JE1 = NumberUtils.RoundX((double)(dJGBBJ * quoteQuantity), 2);

                        dJGBBJJCL = 0.0;
                        if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                        {
                            if (dBJJE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                        {
                            if (dJGBBJ_JE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                        {
                            if (dBJJE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                        {
                            if (dJGBBJ_JE != 0)
                            {
                                dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                            }
                        }
                        // The rate written is the one recomputed from the rounded price, so it can
                        // differ slightly from the value the user typed.
                        e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString());

                        dTZBL = 0.0;
                        if (dTZQJ != 0)
                        {
                            dTZBL = (100.0 * (dBJJCPBJ - dTZQJ) / dTZQJ);
                        }
                        dCLCBJCL = 0.0;
                        if (bidCategory.AccessoryMaterialType.Trim().Equals("1"))
                        {
                            CLCBJCLHZ = dBJJE - dCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("2"))
                        {
                            CLCBJCLHZ = dBJJE - dBJDHQCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("3"))
                        {
                            CLCBJCLHZ = dBJJE - dBJDHQCLCB * quoteQuantity;
                            if (dBJDHQCLCB * quoteQuantity != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / (dBJDHQCLCB * quoteQuantity)), 2);
                            }
                        }
                        else if (bidCategory.AccessoryMaterialType.Trim().Equals("4"))
                        {
                            CLCBJCLHZ = dBJDHQCLCB * quoteQuantity;
                            if (dBJJE != 0)
                            {
                                dCLCBJCL = NumberUtils.RoundX((double)(CLCBJCLHZ * 100 / dBJJE), 2);
                            }
                        }

                        dCPBJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CPBJXJ"].ToString().Trim(), 0.0);
                        dXJBJJE = dCPBJ - dBJJCPBJ;
                        dTZBL = NumberUtils.RoundX((double)dTZBL, 15);
                        e.ResultPairs.Add("XLXSBJDMX_BJXJKD", "0");
                        e.ResultPairs.Add("XLXSBJDMX_BJXJJJ", "0");
                        e.ResultPairs.Add("XJBJCE", dXJBJJE.ToString());

                        e.ResultPairs.Add("XLXSBJDMX_BJJE", dBJJE.ToString());
                        e.ResultPairs.Add("TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                        e.ResultPairs.Add("XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                        // A reference-rate edit records BJJCLTZ as the way the price was set.
                        e.ResultPairs.Add("XLXSBJDMX_BJTJCZ ", "BJJCLTZ");
                        e.ResultPairs.Add("XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6"));
                        e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString());
                        e.ResultPairs.Add("XLXSBJDMX_CLCBJCLSDBZ", "N");

                        AddChangedField(dicChangedField, "XLXSBJDMX_BJJE", dBJJE.ToString());
                        AddChangedField(dicChangedField, "TZHDJ", (quoteQuantity == 0 ? 0.0 : dBJJE / quoteQuantity).ToString().Trim());
                        AddChangedField(dicChangedField, "XLXSBJDMX_TZQBJJE", dTZQBJJE.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CPBJ", dBJJCPBJ.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_TZCPBJ", dTZBL.ToString("F6"));
                        AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCL", dCLCBJCL.ToString());
                        AddChangedField(dicChangedField, "XLXSBJDMX_CLCBJCLSDBZ", "N");
                        AddChangedField(dicChangedField, "XLXSBJDMX_BJTJCZ", "BJJCLTZ");
                    }
                }
                else
                {
                    // While blocked, only the rate and difference are recomputed from the stored
                    // total. The typed rate is discarded.
                    dBJJE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJJE"].ToString().Trim(), 0.0);
                    dJGBBJJCE = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCE = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCE = dBJJE - NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);
                    }

                    dJGBBJJCJ = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        dJGBBJJCJ = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0) - dBJJE;
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        dJGBBJJCJ = dBJJE - CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    }
                    dJGBBJ_JE = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0);
                    dJGBBJ_JE1 = NumberUtils.RoundX((double)(CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) * CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJSL"].ToString().Trim(), 0.0)), 2);

                    dJGBBJJCL = 0.0;
                    if (bidCategory.QuoteBaseMaterialType.Trim().Equals("1"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("2"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("3"))
                    {
                        if (dBJJE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJ_JE * 100 / dBJJE), 2);
                        }
                    }
                    else if (bidCategory.QuoteBaseMaterialType.Trim().Equals("4"))
                    {
                        if (dJGBBJ_JE != 0)
                        {
                            dJGBBJJCL = NumberUtils.RoundX((double)(dJGBBJJCJ * 100 / dJGBBJ_JE), 2);
                        }
                    }
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    e.ResultPairs.Add("XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());

                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCL", dJGBBJJCL.ToString().Trim());
                    AddChangedField(dicChangedField, "XLXSBJDMX_JGBBJJCE", dJGBBJJCE.ToString().Trim());
                }
            }
        }
    }
}
