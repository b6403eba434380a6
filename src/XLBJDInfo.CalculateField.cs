/*
 * Handles the calculate-field event of the quote detail grid. The handler loads per-event state
 * into fields: the changed-field map, the amount column keys, category data, options, and the
 * row's unit, quantity, lock flag, adjustment formula and twenty factor values. It then calls
 * three CalcField_ steps in fixed order, and those steps read the fields, so the fields must be
 * set first. The CalcField_XLYSID step looks up factor values, writes them back, and rebuilds the
 * product price from the list price. It does this either through a category rule or by applying
 * each factor column's tagged operator in turn, then rounds the price and hands it to
 * DoAfterCalcCPBJ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPROAS;
using BraraRia.N_MODEL;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MODEL.DBOperator;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// 明细表格 QuoteDetailGrid 的计算字段事件：依次交给各 CalcField_ 处理，
        /// 每个只处理自己的 e.EventFieldName(颜色；产品报价与报价数量；表价、因子、调整等其余字段)。
        /// amountColumnKeys(有金额列的因子，表格里金额列紧跟因子列)取自 SalesAmountBox，同建表格列时(XLBJDInfo.GridSetup.aspx.cs)；
        /// 报价分类、选项、行的单位/数量/锁定与因子值先取好，同新增行(XLBJDInfo.NewDetailRow.cs)与 CalcRow(XLBJDInfo.CostExportAndCalcRow.cs)
        /// </summary>
        protected void QuoteDetailGrid_CalculateField(object sender, BraraRia.N_CONTROL.CalculateFieldEventArgs e)
        {
            // A new map is made for each event so that values from an earlier event don't reach
            // AddChangedField, EvaluateAdjustedPrice or DoAfterCalcCPBJ.
            dicChangedField = new Dictionary<string, string>();
            amountColumnKeys = SalesAmountBox.Text.Trim();
            string sCategory = e.MasterDataSet["CategoryCombo"].Trim();
            bidCategory = XLBJDUtils.GetBJFLXX(sCategory);
            OptionBJU003 = GetOption(100860000, "BJU003");
            sBJU060 = GetOption(100860000, "BJU060");
            sFSYZ = XLBJDUtils.GetBJDYZ(sCategory)["FSYZ"];
            priceDecimalDigits = bidCategory.ProductQuoteDecimals;
            sJMBGSYZID = bidCategory.SimplifiedReportUserId;
            sJMBYZJJFS = XLBJDUtils.GetYZXXByYZID(sJMBGSYZID).SettleMode;
            // Returns the trimmed cell, or "" when the row has no such column, so absent factor
            // columns read as empty rather than indexing a missing key.
            Func<string, string> v = f => e.RowData.ContainsKey(f) ? e.RowData[f].Trim() : "";
            measureUnit = v("XLXSBJDMX_JLDW");
            // Both quantity fields start from the row's value, with 0.0 passed as the fallback;
            // the H lookup reads tempQuoteQuantity.
            quoteQuantity = tempQuoteQuantity = CMISproConvert.StrToFloat(v("XLXSBJDMX_BJSL"), 0.0);
            // Blocked only when the trimmed flag is exactly "Y"; any other value, including empty,
            // counts as not blocked.
            isQuoteBlocked = v("XLXSBJDMX_BJSDBZ") == "Y";
            adjustmentFormula = v("XLXSBJDMX_TZZDXJ");
            // These captured values are the row's factors as they stood before this event; new
            // lookup values reach EvaluateAdjustedPrice only through dicChangedField.
            priceFactor01 = v("TZYZ_BJ01"); priceFactor02 = v("TZYZ_BJ02"); priceFactor03 = v("TZYZ_BJ03"); priceFactor04 = v("TZYZ_BJ04"); priceFactor05 = v("TZYZ_BJ05");
            priceFactor06 = v("TZYZ_BJ06"); priceFactor07 = v("TZYZ_BJ07"); priceFactor08 = v("TZYZ_BJ08"); priceFactor09 = v("TZYZ_BJ09"); priceFactor10 = v("TZYZ_BJ10");
            priceFactor11 = v("TZYZ_BJ11"); priceFactor12 = v("TZYZ_BJ12"); priceFactor13 = v("TZYZ_BJ13"); priceFactor14 = v("TZYZ_BJ14"); priceFactor15 = v("TZYZ_BJ15");
            priceFactor16 = v("TZYZ_BJ16"); priceFactor17 = v("TZYZ_BJ17"); priceFactor18 = v("TZYZ_BJ18"); priceFactor19 = v("TZYZ_BJ19"); priceFactor20 = v("TZYZ_BJ20");
            // All three steps run on every event; this one does nothing unless the event field is
            // XLXSBJDMX_XLYSID.
            CalcField_XLYSID(e);
            CalcField_BJSL_CPBJ(e);
            CalcField_JGBBJ_TZCL(e);
        }

        private void CalcField_XLYSID(BraraRia.N_CONTROL.CalculateFieldEventArgs e)
        {
            if (e.EventFieldName.Equals("XLXSBJDMX_XLYSID"))
            {
                string sXLXHID = e.RowData["XLXSBJDMX_XLXHID"].ToString().Trim();
                string sXLGGID = e.RowData["XLXSBJDMX_XLGGID"].ToString().Trim();
                // These cells may hold "id|text"; only the part before the first '|' is kept, so
                // "12|abc" gives "12", and a value without '|' is used whole.
                string sXLBZID = e.RowData["XLXSBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim();
                string sTZFYID = e.RowData["XLXSBJDMX_XLYSID"].ToString().Trim().Split('|')[0].Trim();
                string sDYDJID = e.RowData["XLXSBJDMX_DYDJID"].ToString().Trim().Split('|')[0].Trim();
                string sBJFLID = e.MasterDataSet["CategoryCombo"].Trim();
                Dictionary<string, double> dic = new Dictionary<string, double>();

                // Tokens are matched with commas on both sides, so the list must carry leading and
                // trailing commas: ",D,H," enables both lookups. With neither token, dic and dic1
                // stay empty and the price block below is skipped.
                if (e.MasterDataSet["txtTJYSList"].Contains(",D,"))
                {
                    dic = XLBJDUtils.GetBJDYZZD(e.MasterDataSet["CategoryCombo"].Trim(), sTZFYID, measureUnit, OptionBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, e.MasterDataSet["txtBJDID"].Trim());
                }

                Dictionary<string, double> dic1 = new Dictionary<string, double>();
                if (e.MasterDataSet["txtTJYSList"].Contains(",H,"))
                {
                    // Overwrites the shared specInfoByGroup field; its "ZXJM" entry is passed as a
                    // number together with the quantity.
                    specInfoByGroup = XLBJDUtils.GetXXJGIDByXLGGID(sXLGGID, sXLXHID);
                    dic1 = XLBJDUtils.GetBJDYZZH(e.MasterDataSet["CategoryCombo"].Trim(), sXLXHID, sDYDJID, sTZFYID, CMISproConvert.StrToFloat(specInfoByGroup["ZXJM"]), tempQuoteQuantity, measureUnit, OptionBJU003, e.MasterDataSet["txtBJDID"].Trim());
                }

                // Decides whether the (JJ) sum is added before the percentage and factor operators
                // (and so gets scaled by them) or after them.
                bool bJJFirst = XLBJDUtils.JJFirst_BJDYZ(sBJFLID);

                // dicDBTJYZ maps each factor key to the key its value is accumulated under.
                // dicYZZYZ maps each key to an ID for GetTYZZ, where an empty ID means none.
                // dicDBYZZYZ holds the accumulated totals that the operator loop reads.
                // dicYZZYZValue collects the raw values that GetTYZZ receives.
                Dictionary<string, string> dicDBTJYZ = XLBJDUtils.GetTJYZIDXX("BJD");
                Dictionary<string, double> dicDBYZZYZ = new Dictionary<string, double>();
                Dictionary<string, string> dicYZZYZ = XLBJDUtils.GetTYZZYZIDXX("BJD");
                Dictionary<string, double> dicYZZYZValue = new Dictionary<string, double>();
                foreach (string sKey in dic.Keys)
                {
                    // Each lookup value is written both to the grid result and to the
                    // changed-field map, unrounded.
                    e.ResultPairs.Add("TZYZ_" + sKey, dic[sKey].ToString());
                    AddChangedField(dicChangedField, "TZYZ_" + sKey, dic[sKey].ToString());
                    if (dicValueContained(dicYZZYZ, sKey))
                    {
                        // Values for the same key are summed, so a key returning 2 from dic and 3
                        // from dic1 totals 5.
                        if (!dicYZZYZValue.ContainsKey(sKey)) dicYZZYZValue.Add(sKey, dic[sKey]); else dicYZZYZValue[sKey] = dicYZZYZValue[sKey] + dic[sKey];
                    }
                }

                foreach (string sKey in dic1.Keys)
                {
                    e.ResultPairs.Add("TZYZ_" + sKey, dic1[sKey].ToString());
                    AddChangedField(dicChangedField, "TZYZ_" + sKey, dic1[sKey].ToString());
                    if (dicValueContained(dicYZZYZ, sKey))
                    {
                        if (!dicYZZYZValue.ContainsKey(sKey)) dicYZZYZValue.Add(sKey, dic1[sKey]); else dicYZZYZValue[sKey] = dicYZZYZValue[sKey] + dic1[sKey];
                    }
                }

                // Only when a lookup returned values is a new price computed and DoAfterCalcCPBJ
                // called.
                if (dic.Count > 0 || dic1.Count > 0)
                {
                    double dRs = 0.0;
                    // A non-empty category rule hands the whole price computation to
                    // EvaluateAdjustedPrice and skips the column walk below.
                    string sTZQCPBJGS = XLBJDUtils.GetQuoteCalcRule(sBJFLID);
                    if (!sTZQCPBJGS.Equals(""))
                    {
                        dRs = XLBJDUtils.EvaluateAdjustedPrice(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim(), priceFactor01, priceFactor02, priceFactor03, priceFactor04, priceFactor05, priceFactor06, priceFactor07, priceFactor08, priceFactor09, priceFactor10, priceFactor11, priceFactor12, priceFactor13, priceFactor14, priceFactor15, priceFactor16, priceFactor17, priceFactor18, priceFactor19, priceFactor20, dicChangedField, sTZQCPBJGS, adjustmentFormula);
                    }
                    else
                    {
                        // With a list price of 0, dRs stays 0.0 and is passed on as the new price.
                        if (CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()) != 0)
                        {
                            // The first pass adds the current row values of columns the lookups
                            // didn't supply to dicYZZYZValue. It must finish before GetTYZZ runs
                            // below, so those totals cover old and new values alike. Factor
                            // columns lie between the fixed leading and trailing columns, and each
                            // DataField is expected to start with the five-character "TZYZ_"
                            // prefix that Substring(5) removes.
                            for (int j = sConColumnsCount; j < QuoteDetailGrid.Columns.Count - sAddColumnsCount; j++)
                            {
                                string sKey = QuoteDetailGrid.Columns[j].DataField;
                                string sKeyText = QuoteDetailGrid.Columns[j].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");
                                if (!dic.ContainsKey(sKey.Substring(5)) && !dic1.ContainsKey(sKey.Substring(5)))
                                {
                                    if (dicValueContained(dicYZZYZ, sKey.Substring(5)))
                                    {
                                        if (!dicYZZYZValue.ContainsKey(sKey.Substring(5))) dicYZZYZValue.Add(sKey.Substring(5), CMISproConvert.StrToFloat(e.RowData[sKey].ToString().Trim(), 0)); else dicYZZYZValue[sKey.Substring(5)] = dicYZZYZValue[sKey.Substring(5)] + CMISproConvert.StrToFloat(e.RowData[sKey].ToString().Trim(), 0);
                                    }
                                }
                                // A key listed in amountColumnKeys is followed by its amount
                                // column, so j++ steps over that column.
                                sKey = sKey.Replace("TZYZ_", ""); if (amountColumnKeys.Contains(sKey)) j++;
                            }

                            foreach (string sKey in dic.Keys)
                            {
                                // These maps are indexed directly, so every key a lookup returns
                                // must exist in both dicDBTJYZ and dicYZZYZ.
                                string sDBTJYZ = dicDBTJYZ[sKey];
                                double dTmp = dic[sKey];
                                string sDBTYYZID = dicYZZYZ[sKey];
                                if (!sDBTYYZID.Equals(""))

                                {
                                    // A non-empty ID replaces the value with GetTYZZ's result,
                                    // computed from the ID, the value and the collected totals.
                                    dTmp = GetTYZZ(sDBTYYZID, dTmp, dicYZZYZValue);
                                }
                                // The value is added to its target key's total unless
                                // dicValueContained(dicYZZYZ, target) holds.
                                if (!dicValueContained(dicYZZYZ, sDBTJYZ))
                                {
                                    if (!dicDBYZZYZ.ContainsKey(sDBTJYZ)) dicDBYZZYZ.Add(sDBTJYZ, dTmp); else dicDBYZZYZ[sDBTJYZ] = dicDBYZZYZ[sDBTJYZ] + dTmp;
                                }
                            }

                            // The same accumulation for the H lookup's values.
                            foreach (string sKey in dic1.Keys)
                            {
                                string sDBTJYZ = dicDBTJYZ[sKey];
                                double dTmp = dic1[sKey];
                                string sDBTYYZID = dicYZZYZ[sKey];
                                if (!sDBTYYZID.Equals(""))

                                {
                                    dTmp = GetTYZZ(sDBTYYZID, dTmp, dicYZZYZValue);
                                }
                                if (!dicValueContained(dicYZZYZ, sDBTJYZ))
                                {
                                    if (!dicDBYZZYZ.ContainsKey(sDBTJYZ)) dicDBYZZYZ.Add(sDBTJYZ, dTmp); else dicDBYZZYZ[sDBTJYZ] = dicDBYZZYZ[sDBTJYZ] + dTmp;
                                }
                            }

                            // The third pass accumulates the current row values of columns not
                            // supplied by lookups, so dicDBYZZYZ covers every factor column.
                            for (int j = sConColumnsCount; j < QuoteDetailGrid.Columns.Count - sAddColumnsCount; j++)
                            {
                                string sKey = QuoteDetailGrid.Columns[j].DataField;
                                string sKeyText = QuoteDetailGrid.Columns[j].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");
                                if (!dic.ContainsKey(sKey.Substring(5)) && !dic1.ContainsKey(sKey.Substring(5)))
                                {
                                    string sDBTJYZ = dicDBTJYZ[sKey.Substring(5)];
                                    double dTmp = CMISproConvert.StrToFloat(e.RowData[sKey].ToString().Trim(), 0);
                                    string sDBTYYZID = dicYZZYZ[sKey.Substring(5)];
                                    if (!sDBTYYZID.Equals(""))

                                    {
                                        dTmp = GetTYZZ(sDBTYYZID, dTmp, dicYZZYZValue);
                                    }
                                    if (!dicValueContained(dicYZZYZ, sDBTJYZ))
                                    {
                                        if (!dicDBYZZYZ.ContainsKey(sDBTJYZ)) dicDBYZZYZ.Add(sDBTJYZ, dTmp); else dicDBYZZYZ[sDBTJYZ] = dicDBYZZYZ[sDBTJYZ] + dTmp;
                                    }
                                }
                                sKey = sKey.Replace("TZYZ_", ""); if (amountColumnKeys.Contains(sKey)) j++;
                            }

                            // The computation restarts from the row's list price.
                            dRs = CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim());
                            double dFJJSUM = 0.0;
                            // Sums the (JJ)-tagged columns. For lookup keys it takes the raw dic
                            // or dic1 value; otherwise it takes the accumulated dicDBYZZYZ total.
                            for (int j = sConColumnsCount; j < QuoteDetailGrid.Columns.Count - sAddColumnsCount; j++)
                            {
                                string sKey = QuoteDetailGrid.Columns[j].DataField;
                                string sKeyText = QuoteDetailGrid.Columns[j].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                                // Each column's operator comes from a "key|header(XX)" tag in
                                // BjdFactorBox. This is a substring match, so the header text must
                                // match the cleaned HeaderText exactly.
                                if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(JJ)"))
                                {
                                    if (dic.ContainsKey(sKey.Substring(5))) dFJJSUM = dFJJSUM + dic[sKey.Substring(5)];
                                    else if (dic1.ContainsKey(sKey.Substring(5))) dFJJSUM = dFJJSUM + dic1[sKey.Substring(5)];
                                    else if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dFJJSUM = dFJJSUM + dicDBYZZYZ[sKey.Substring(5)];
                                }

                                sKey = sKey.Replace("TZYZ_", ""); if (amountColumnKeys.Contains(sKey)) j++;
                            }

                            // With list price 100, a JJ sum of 10 and one JD of 5, adding first
                            // gives 110 × 1.05 = 115.5; adding afterwards (at the end) gives 100 ×
                            // 1.05 + 10 = 115.
                            if (bJJFirst)
                            {
                                dRs = dRs + dFJJSUM;
                            }

                            // Operators are applied in column order. Each column takes the first
                            // tag found in the order JD, KD, DD, MD, MP, MX, DX, SX. A column with
                            // no tag or no accumulated total leaves dRs unchanged.
                            for (int j = sConColumnsCount; j < QuoteDetailGrid.Columns.Count - sAddColumnsCount; j++)
                            {
                                string sKey = QuoteDetailGrid.Columns[j].DataField;
                                string sKeyText = QuoteDetailGrid.Columns[j].HeaderText.Trim().Replace("()", "").Replace("(%)", "").Replace("(元)", "");

                                if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(JD)"))
                                {
                                    // From 100, a value of 10 gives 110 here; KD gives 100 / 0.9 ≈
                                    // 111.11; DD gives 100 / 1.1 ≈ 90.91; MD gives 90.
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dRs = dRs * (1.0 + dicDBYZZYZ[sKey.Substring(5)] / 100.0); // 加点
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(KD)"))
                                {
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dRs = dRs / (1.0 - dicDBYZZYZ[sKey.Substring(5)] / 100); // 扣点
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(DD)"))
                                {
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dRs = dRs / (1.0 + dicDBYZZYZ[sKey.Substring(5)] / 100); // 搭点
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(MD)"))
                                {
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dRs = dRs * (1.0 - dicDBYZZYZ[sKey.Substring(5)] / 100); // 减点
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(MP)"))
                                {
                                    // The value is read as a percentage of the price: 80 turns 100
                                    // into 80, whereas MX multiplies directly, so 1.2 gives 120.
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dRs = dRs * (dicDBYZZYZ[sKey.Substring(5)] / 100); // 乘百分比
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(MX)"))
                                {
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5))) dRs = dRs * dicDBYZZYZ[sKey.Substring(5)]; // 乘系数
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(DX)"))
                                {
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5)))
                                    {
                                        // A zero divisor sets the price to 0 instead of dividing;
                                        // a divisor of 4 turns 100 into 25.
                                        if (dicDBYZZYZ[sKey.Substring(5)] != 0) // 除系数
                                        {
                                            dRs = dRs / dicDBYZZYZ[sKey.Substring(5)];
                                        }
                                        else
                                        {
                                            dRs = dRs * 0.0;
                                        }
                                    }
                                }
                                else if (e.MasterDataSet["BjdFactorBox"].Contains(sKey.Substring(5) + "|" + sKeyText + "(SX)"))
                                {
                                    if (dicDBYZZYZ.ContainsKey(sKey.Substring(5)))
                                    {
                                        // A non-negative value acts like KD (10 gives 100 / 0.9 ≈
                                        // 111.11); a negative one multiplies, so -10 gives 100 ×
                                        // 0.9 = 90.
                                        if (dicDBYZZYZ[sKey.Substring(5)] >= 0) // 正
                                        {
                                            dRs = dRs / (1.0 - dicDBYZZYZ[sKey.Substring(5)] / 100); // 扣点
                                        }
                                        else // 负
                                        {
                                            dRs = dRs * (1.0 + dicDBYZZYZ[sKey.Substring(5)] / 100);
                                        }

                                    }
                                }
                                sKey = sKey.Replace("TZYZ_", ""); if (amountColumnKeys.Contains(sKey)) j++;
                            }

                            // Here the JJ sum is added after all operators, matching the bJJFirst
                            // example above.
                            if (!bJJFirst)
                            {
                                dRs = dRs + dFJJSUM;
                            }
                        }
                    }

                    // Rounds to the larger of the category's product quote decimals and
                    // SalesDecimalPlaces: with 4 and 2, 111.111111 becomes 111.1111.
                    dRs = NumberUtils.RoundX(dRs, CMISproConvert.StrToInt(priceDecimalDigits) > SalesDecimalPlaces ? CMISproConvert.StrToInt(priceDecimalDigits) : SalesDecimalPlaces);

                    // BomFactorBox lists comma-separated factor keys. If any of them is zero, the
                    // price becomes 0, and the first zero ends the check. The empty test keeps an
                    // empty list from yielding one blank key.
                    string sBTYZ = e.MasterDataSet["BomFactorBox"];
                    if (!sBTYZ.Equals(""))
                    {
                        foreach (string sKey in sBTYZ.Split(','))
                        {
                            // A new value from this event in ResultPairs takes priority over the
                            // row's value; each listed key needs a TZYZ_ column in the row.
                            double dTmp = CMISproConvert.StrToFloat(e.RowData["TZYZ_" + sKey].ToString().Trim(), 0);
                            if (e.ResultPairs.ContainsKey("TZYZ_" + sKey)) dTmp = CMISproConvert.StrToFloat(e.ResultPairs["TZYZ_" + sKey]);
                            if (dTmp == 0)
                            {
                                // Math.Abs before multiplying by zero gives positive zero even for
                                // a negative price.
                                dRs = Math.Abs(dRs) * 0;
                                break;
                            }
                        }
                    }


                    // Hands the lock flag, both cost values, the list price, the new price, the
                    // quantity, the decimal setting and the changed-field map (by ref) to
                    // DoAfterCalcCPBJ.
                    DoAfterCalcCPBJ(e, isQuoteBlocked, CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_CLCB"].ToString().Trim()), CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_BJDHQCLCB"].ToString().Trim()), CMISproConvert.StrToFloat(e.RowData["XLXSBJDMX_JGBBJ"].ToString().Trim()), dRs, quoteQuantity, priceDecimalDigits, ref dicChangedField);
                }
            }
        }

    }
}
