/*
 * Works out the amounts of one quote detail line: product price, base price, material cost,
 * quote-acquired material cost, material weight and, for one price-book kind, twenty factor
 * values, all returned through ref parameters. UpdateQuoteDetailAmounts reads its settings from
 * the string dictionary and picks one of four exclusive paths: hook part, outsourced product,
 * ordinary price book, or a price book for which IsJGEJGB is true. Each path leaves four amount
 * strings; a shared tail parses them, rounds them and applies the unit ratio, then derives the
 * weight. The remaining static helpers read pricing settings from DBERP or build an SQL equality
 * clause.
 */
using System;
using System.Data;
using System.Collections.Generic;

using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;
using BraraRia;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 更新询价报价单明细-基价、报单价
        /// </summary>
        public static void UpdateQuoteDetailAmounts(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, Dictionary<string, string> dic, ref double dCPJJ, ref double dJJ, ref double dCLCB, ref double dBJDHQCLCB, ref double fCLZL, ref Dictionary<string, double> dicJJYZList_JGE, ref string sWGCPBZ, ref string sJGFBZ)
        {
            // The five numeric outputs are reset before any branch runs, so a path that never
            // assigns one still returns zero; dicJJYZList_JGE is not cleared here, only added to.
            dCPJJ = 0;
            dJJ = 0;
            dCLCB = 0;
            dBJDHQCLCB = 0;
            fCLZL = 0;
            bool IsZero = false;

            string sXH = "";
            dic.TryGetValue("sXH", out sXH);

            string sBJSL = "0";
            dic.TryGetValue("fBJSL", out sBJSL);

            string sJLDW = "";
            dic.TryGetValue("sJLDW", out sJLDW);

            string sXS = "5";
            dic.TryGetValue("iXSWS", out sXS);

            // The decimal count is clamped to 0..8 before any rounding uses it, e.g. "12" becomes
            // 8 and "-3" becomes 0.
            int iXS = CMISproConvert.StrToInt(sXS);
            if (iXS < 0)
                iXS = 0;
            else if (iXS > 8)
                iXS = 8;

            string sXSQYID = "";
            dic.TryGetValue("sXSQYID", out sXSQYID);

            string sBJFLID = "";
            dic.TryGetValue("sBJFLID", out sBJFLID);

            string sJGBID = "";
            dic.TryGetValue("sJGBID", out sJGBID);

            string sHQCLFS = "1";//1-从报价单获取产品价格及材料成本，2-从报价单获取产品价格，重新计算材料成本
            dic.TryGetValue("sBJDHQLY", out sHQCLFS);

            string sRQ = "";
            dic.TryGetValue("sBJRQ", out sRQ);

            string sJGBIDS = "";
            dic.TryGetValue("sJGBIDS", out sJGBIDS);

            string sFJZBJHS = "Y";
            dic.TryGetValue("fJZBJHS", out sFJZBJHS);
            // Only an exact "Y" sets bJZBJHS; throughout the method it selects the "CLCB" entries
            // of the cost dictionaries over the "WSCLCB" entries.
            bool bJZBJHS = sFJZBJHS.Equals("Y");

            string sLJJCLLX = "";
            dic.TryGetValue("sLJJCLLX", out sLJJCLLX);

            string sJCLLX = "";
            dic.TryGetValue("sJCLLX", out sJCLLX);

            string sBJLY = "";
            dic.TryGetValue("sBJLY", out sBJLY);

            string sTZCLHQ = "";
            dic.TryGetValue("sTZCLHQ", out sTZCLHQ);

            string sJGCIDS = "";
            dic.TryGetValue("sJGCIDS", out sJGCIDS);

            string sJGBTJYS = "";
            dic.TryGetValue("sJGBTJYS", out sJGBTJYS);

            string sTBJCLID = "";
            dic.TryGetValue("sTBJCLID", out sTBJCLID);

            string sLBJCLID = "";
            dic.TryGetValue("sLBJCLID", out sLBJCLID);

            string sTJ = "0";
            dic.TryGetValue("sTJ", out sTJ);
            // An empty sTJ or sLJ is replaced by "0" before both are passed on to GetCLCB_JGE.
            if (sTJ.Equals(""))
                sTJ = "0";

            string sLJ = "0";
            dic.TryGetValue("sLJ", out sLJ);
            if (sLJ.Equals(""))
                sLJ = "0";

            string sBJU003 = "";//是否轻触点
            dic.TryGetValue("sBJU003", out sBJU003);

            string sBJU018 = "";//是否获取系列单位价格
            dic.TryGetValue("sBJU018", out sBJU018);

            // The twenty keys are added with Dictionary.Add, which throws on a key already
            // present, so the caller must pass a dictionary that holds none of JZ01..JZ20.
            bool bJGEJGB = IsJGEJGB(sJGBID.Trim());
            if (bJGEJGB)
            {
                dicJJYZList_JGE.Add("JZ01", 0);
                dicJJYZList_JGE.Add("JZ02", 0);
                dicJJYZList_JGE.Add("JZ03", 0);
                dicJJYZList_JGE.Add("JZ04", 0);
                dicJJYZList_JGE.Add("JZ05", 0);
                dicJJYZList_JGE.Add("JZ06", 0);
                dicJJYZList_JGE.Add("JZ07", 0);
                dicJJYZList_JGE.Add("JZ08", 0);
                dicJJYZList_JGE.Add("JZ09", 0);
                dicJJYZList_JGE.Add("JZ10", 0);
                dicJJYZList_JGE.Add("JZ11", 0);
                dicJJYZList_JGE.Add("JZ12", 0);
                dicJJYZList_JGE.Add("JZ13", 0);
                dicJJYZList_JGE.Add("JZ14", 0);
                dicJJYZList_JGE.Add("JZ15", 0);
                dicJJYZList_JGE.Add("JZ16", 0);
                dicJJYZList_JGE.Add("JZ17", 0);
                dicJJYZList_JGE.Add("JZ18", 0);
                dicJJYZList_JGE.Add("JZ19", 0);
                dicJJYZList_JGE.Add("JZ20", 0);
            }

            string sCPJJ = "";
            string sJJ = "";
            string sCLCB = "";
            string sBJDHQCLCB = "";
            // Stays 1 unless a branch sets it; the tail multiplies all four amounts by it, so 1
            // leaves them in the price unit.
            double dBJDJLDWHSBL = 1;//报价单位到基价单位换算比例
            string sCPJGDW = LoadItemUnit(sJGBID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJU003, sBJU018);//产品价格单位
            string sJGBJLDW = NormalizeUnit(sCPJGDW, sBJU003);//基价单位
            PricingCategoryInfo tXLXSBJFL = GetBJFLXX(sBJFLID);
            string sJGBYZLY = GetCatalogItemById(sJGBID).SettlementSource;
            string sXLXHID_Following = "",
                    sXLGGID_Following = "",
                    sXLBZID_Following = "",
                    sDYDJID_Following = "";
            // The four paths are exclusive and tried in this order: hook part, outsourced product,
            // ordinary price book, and the IsJGEJGB price book.
            if (IsJGFJGBMX(sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID))   //是挂钩配件
            {
                sJGFBZ = "Y";
                double dCPJJ_JGF = 0,
                        dCLCB_JGF = 0;
                string sPJJLDW_JGF = "";
                GetJGBJJ_JGF(sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, bJZBJHS, sBJU018, ref dCPJJ_JGF, ref dCLCB_JGF, ref sPJJLDW_JGF);
                // The item-specific ratio overload is used only when both the hook part's unit and
                // the quote unit are in BaseUnitList; otherwise the two-unit overload is used.
                if (BaseUnitList.IndexOf(sPJJLDW_JGF.ToUpper()) >= 0 && BaseUnitList.IndexOf(sJLDW.ToUpper()) >= 0)
                    dBJDJLDWHSBL = GetJLDWHSBL_JG(sPJJLDW_JGF, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                else
                    dBJDJLDWHSBL = GetJLDWHSBL_JG(sPJJLDW_JGF, sJLDW);

                sCPJJ = dCLCB_JGF.ToString().Trim();
                sJJ = dCPJJ_JGF.ToString().Trim();
                sCLCB = dCPJJ_JGF.ToString().Trim();
                sBJDHQCLCB = dCPJJ_JGF.ToString().Trim();
            }
            else if (IsWGCP(sXLXHID, sXLGGID, sXLBZID, sDYDJID))   //是外购产品
            {
                // Outsourced products get ratio 1 and all four amounts "0", so after the tail they
                // come out as zero; only the weight is still computed.
                sWGCPBZ = "Y";
                dBJDJLDWHSBL = 1;
                sCPJJ = "0";
                sJJ = "0";
                sCLCB = "0";
                sBJDHQCLCB = "0";
            }
            else
            {
                if (!bJGEJGB)
                {
                    if (BaseUnitList.IndexOf(sJGBJLDW.ToUpper()) >= 0 && BaseUnitList.IndexOf(sJLDW.ToUpper()) >= 0)
                        dBJDJLDWHSBL = GetJLDWHSBL_JG(sJGBJLDW, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    else
                        dBJDJLDWHSBL = GetJLDWHSBL_JG(sCPJGDW, sJLDW);

                    // The original IDs are saved because bShengYin may swap the four IDs for those
                    // of catalog row iSYXH; every swap below is restored from these copies.
                    sXLXHID_Following = sXLXHID;
                    sXLGGID_Following = sXLGGID;
                    sXLBZID_Following = sXLBZID;
                    sDYDJID_Following = sDYDJID;

                    int iSYXH = 0;
                    double dSYSL = 1,
                            dSYGD = 1;
                    bool bShengYin = false;
                    // Only when sJGBTJYS is "1" is the row lookup done; otherwise bShengYin stays
                    // false and iSYXH, dSYSL and dSYGD keep 0, 1 and 1.
                    if (sJGBTJYS.Trim().Equals("1"))
                    {
                        bShengYin = ExistedSYJGBMX(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, ref iSYXH, ref dSYSL, ref dSYGD);
                    }
                    // Sources "D" and "C" take prices from the price book, then, when the price
                    // unit is in BaseUnitList, replace the material cost with the total from
                    // GetMaterialCostTotals.
                    if (sBJLY.Equals("D") || sBJLY.Equals("C"))//报价来源：D开关结构
                    {
                        XLBJDInfo.GetFromJGB(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, bJZBJHS, sBJU018, ref sCPJJ, ref sJJ, ref sCLCB);
                        if (BaseUnitList.IndexOf(sJGBJLDW.ToUpper()) >= 0)
                        {
                            // The cost lookup is run against the IDs of row iSYXH, and the IDs are
                            // put back right after it so later steps see the original item.
                            if (bShengYin)
                                GetCatalogDetailByRowNo(sJGBID, iSYXH, ref sXLXHID, ref sXLGGID, ref sXLBZID, ref sDYDJID);

                            Dictionary<string, double> dicBJRHQ = GetMaterialCostTotals(sBJFLID, sJGBID, sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sCPJGDW, sBJU003);

                            if (bShengYin)
                            {
                                sXLXHID = sXLXHID_Following;
                                sXLGGID = sXLGGID_Following;
                                sXLBZID = sXLBZID_Following;
                                sDYDJID = sDYDJID_Following;
                            }

                            // A JgIsZero value of 1 marks a cost that is later stored as negative;
                            // e.g. with sHQCLFS "1" a cost of 12.5 gives a quote-acquired cost of
                            // -12.5.
                            IsZero = (dicBJRHQ["JgIsZero"] == 1) ? true : false;
                            if (bJZBJHS)
                                sCLCB = dicBJRHQ["CLCB"].ToString();
                            else
                                sCLCB = dicBJRHQ["WSCLCB"].ToString();
                        }
                    }
                    else
                    {
                        // For other sources, the quote-acquired cost rules are used only when the
                        // price unit is in BaseUnitList and the pricing category has rows in
                        // XLXSBJFLBJRHQCL; otherwise prices come straight from the price book.
                        if (BaseUnitList.IndexOf(sJGBJLDW.ToUpper()) >= 0)//单位在金额单位里，需要通过报价单材料换算比例ERP_XLXSJGCLHS进行测算
                        {
                            if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select top 1 XLXSBJFLBJRHQCL_BJCLID from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID='{0}'", (sBJFLID ?? "").Replace("'", "''"))))
                            {
                                // When the final scaling is done before rounding (see the tail),
                                // CalcDecimalPlaces is passed instead of iXS.
                                if (sBJU018.Equals("Y") && MeterEquivalentUnits.Contains(sCPJGDW.ToUpper()))
                                {
                                    GetFromJGB_BJRHQ(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, sRQ, bJZBJHS, CalcDecimalPlaces.ToString(),
                                        sBJFLID, sCPJGDW, sBJU003, ref sCPJJ, ref sJJ, ref sCLCB, ref IsZero);
                                }
                                else
                                {
                                    GetFromJGB_BJRHQ(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, sRQ, bJZBJHS, iXS.ToString(),
                                        sBJFLID, sCPJGDW, sBJU003, ref sCPJJ, ref sJJ, ref sCLCB, ref IsZero);
                                }
                            }
                            else
                            {
                                XLBJDInfo.GetFromJGB(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, bJZBJHS, sBJU018, ref sCPJJ, ref sJJ, ref sCLCB);
                            }
                        }
                        else
                        {
                            XLBJDInfo.GetFromJGB(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, bJZBJHS, sBJU018, ref sCPJJ, ref sJJ, ref sCLCB);
                        }
                    }

                    string sExistCLQD = "N";
                    // The material-list check runs on the original IDs, since any earlier swap has
                    // already been undone; sExistCLQD becomes "Y" only if a 'ZZZZ' row exists.
                    if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from XLXSCLQD where XLXSCLQD_XLXHID='{0}' and XLXSCLQD_XLGGID='{1}' and XLXSCLQD_XLBZID='{2}' and XLXSCLQD_DYDJID='{3}' and XLXSCLQD_WPID='ZZZZ' ",
                        (sXLXHID ?? "").Replace("'", "''"), (sXLGGID ?? "").Replace("'", "''"), (sXLBZID ?? "").Replace("'", "''"), (sDYDJID ?? "").Replace("'", "''"))))
                        sExistCLQD = "Y";

                    // Without a material list, a matched row switches the IDs to row iSYXH for
                    // every cost lookup up to the restore before the sCPLJGS checks.
                    if (bShengYin && sExistCLQD.Equals("N"))
                    {
                        sXLXHID_Following = sXLXHID;
                        sXLGGID_Following = sXLGGID;
                        sXLBZID_Following = sXLBZID;
                        sDYDJID_Following = sDYDJID;

                        GetCatalogDetailByRowNo(sJGBID, iSYXH, ref sXLXHID, ref sXLGGID, ref sXLBZID, ref sDYDJID);
                    }

                    // Mode "1" reuses the cost already found, negated when IsZero; any other mode
                    // reads the cost again by date and scales it from sBJU003 to the price unit.
                    if (sHQCLFS.Trim().Equals("1"))
                    {
                        if (IsZero)
                            sBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(sCLCB) * -1);
                        else
                            sBJDHQCLCB = sCLCB;
                    }
                    else
                    {
                        Dictionary<string, double> dicBJRHQ = GetMaterialCostByDate(sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                        IsZero = (dicBJRHQ["JgIsZero"] == 1) ? true : false;
                        if (IsZero)
                        {
                            if (bJZBJHS)
                                sBJDHQCLCB = Convert.ToString(dicBJRHQ["CLCB"] * -1);
                            else
                                sBJDHQCLCB = Convert.ToString(dicBJRHQ["WSCLCB"] * -1);
                        }
                        else
                        {
                            if (bJZBJHS)
                                sBJDHQCLCB = dicBJRHQ["CLCB"].ToString();
                            else
                                sBJDHQCLCB = dicBJRHQ["WSCLCB"].ToString();
                        }

                        double dCPHSBL = GetJLDWHSBL_JG(sBJU003, sCPJGDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                        sBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(sBJDHQCLCB) * dCPHSBL);
                    }

                    // The adjusted cost is taken from the quote's own records only when sTZCLHQ is
                    // "Y", the quote ID is not empty and XLXSBJDCLHQ has rows for it; it then
                    // overrides the value set above.
                    if (sTZCLHQ.Equals("Y"))
                    {
                        if (!sBJDID.Equals(""))
                        {
                            if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", sBJDID.Replace("'", "''"))))
                            {
                                Dictionary<string, double> dicBJDHQ = GetCLCB_BJDHQ(sBJDID, sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                                if (bJZBJHS)
                                    sBJDHQCLCB = dicBJDHQ["CLCB"].ToString();
                                else
                                    sBJDHQCLCB = dicBJDHQ["WSCLCB"].ToString();

                                double dCPHSBL = GetJLDWHSBL_JG(sBJU003, sCPJGDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                                // Only when the category's QuoteAcquireCalcFlag is "Y" and the
                                // price book's source is "A" do the base and product prices follow
                                // the quote cost.
                                if (tXLXSBJFL.QuoteAcquireCalcFlag == "Y" && sJGBYZLY == "A")
                                {
                                    if (ISExistJGBMX(sJGBID, sJGCIDS, sXLXHID, sXLGGID, sXLBZID, sDYDJID) || tXLXSBJFL.SubPriceBookProductFlag == "N")//有选型
                                    {
                                        //选型时报价单上的基价取价格资料的材料成本
                                        sJJ = sBJDHQCLCB;
                                        // The cost is rounded, turned into a product price,
                                        // rounded again and multiplied by dSYSL; e.g. cost 10, a
                                        // returned price of 13.456, iXS 2 and dSYSL 2 give 26.92
                                        // before the unit ratio.
                                        sCPJJ = Convert.ToString(NumberUtils.RoundX(GetProductPriceByCost(NumberUtils.RoundX(CMISproConvert.StrToFloat(sJJ), iXS),
                                            sJGBID, sJGCIDS, sXLXHID, sXLGGID, sXLBZID, sDYDJID), iXS)
                                            * dSYSL);

                                        sJJ = Convert.ToString(CMISproConvert.StrToFloat(sJJ) * dCPHSBL);
                                        sCPJJ = Convert.ToString(CMISproConvert.StrToFloat(sCPJJ) * dCPHSBL);
                                    }
                                }
                                // The quote cost is scaled by the unit ratio whether or not the
                                // prices above were replaced.
                                sBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(sBJDHQCLCB) * dCPHSBL);
                            }
                        }
                    }

                    string sCPLJGS = GetCPLJGS();
                    // The IDs are restored before any later step, so the weight lookup at the end
                    // always uses the original item.
                    if (bShengYin && sExistCLQD.Equals("N"))
                    {
                        sXLXHID = sXLXHID_Following;
                        sXLGGID = sXLGGID_Following;
                        sXLBZID = sXLBZID_Following;
                        sDYDJID = sDYDJID_Following;
                        // Setting "2" multiplies both costs by the row quantity dSYSL and setting
                        // "4" by dSYGD, but only when the IDs had been switched.
                        if (sCPLJGS == "2")
                        {
                            sBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(sBJDHQCLCB) * dSYSL);
                            sCLCB = Convert.ToString(CMISproConvert.StrToFloat(sCLCB) * dSYSL);
                        }
                        if (sCPLJGS == "4")
                        {
                            sBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(sBJDHQCLCB) * dSYGD);
                            sCLCB = Convert.ToString(CMISproConvert.StrToFloat(sCLCB) * dSYGD);
                        }
                    }

                    // Setting "3" replaces the quote-acquired cost with a recalculated one
                    // whenever there is no material list, whether or not the IDs were switched.
                    if (sExistCLQD.Equals("N") && sCPLJGS == "3")
                    {
                        double dCLCB_TZ = CalculateMaterialCost(sBJDID, sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, bJZBJHS, sCPJGDW, sBJU003);
                        sBJDHQCLCB = Convert.ToString(dCLCB_TZ);
                    }
                }
                else
                {
                    // Here the ratio converts from sBJU003, not from the price unit, to the quote
                    // unit.
                    if (BaseUnitList.IndexOf(sJGBJLDW.ToUpper()) >= 0 && BaseUnitList.IndexOf(sJLDW.ToUpper()) >= 0)
                        dBJDJLDWHSBL = GetJLDWHSBL_JG(sBJU003, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    else
                        dBJDJLDWHSBL = GetJLDWHSBL_JG(sBJU003, sJLDW);

                    // bExistTZ is true only when sTZCLHQ is "Y", the quote ID is not empty and the
                    // quote has rows in XLXSBJDCLHQ; GetCLCB_JGE receives it with the quote ID.
                    bool bExistTZ = false;
                    if (sTZCLHQ.Equals("Y"))
                    {
                        if (!sBJDID.Equals(""))
                        {
                            if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", sBJDID.Replace("'", "''"))))
                            {
                                bExistTZ = true;
                            }
                        }
                    }

                    Dictionary<string, double> dicCLCB_JGE = GetCLCB_JGE(sRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sTBJCLID, sLBJCLID, sTJ, sLJ, bJZBJHS, bExistTZ, sBJDID);
                    IsZero = (dicCLCB_JGE["JgIsZero"] == 1) ? true : false;
                    sCLCB = dicCLCB_JGE["CLCB"].ToString();
                    // Product price, base price and cost all start as the same cost value; IsZero
                    // stores the quote-acquired cost as its negative.
                    sCPJJ = sCLCB; sJJ = sCLCB;
                    if (IsZero)
                        sBJDHQCLCB = Convert.ToString(dicCLCB_JGE["CLCB"] * -1);
                    else
                        sBJDHQCLCB = sCLCB;

                    DataSet ds = new DataSet();
                    string sTZJSGS = "";//调整计算公式
                    Dictionary<string, string> dicJGBYZ = new Dictionary<string, string>();
                    Dictionary<string, string> dicPricePara = new Dictionary<string, string>();
                    // ds receives the price book's factor rows, which feed both the formula values
                    // in dicJGBYZ and the per-factor ratios below.
                    GetdsJGBYZ_JGE(sJGBID.Trim(), ref ds);
                    sTZJSGS = GetJGBTJYSSByBJFLID(sBJFLID);
                    dicPricePara.Clear();
                    dicPricePara.Add("XLXHID", sXLXHID);
                    dicPricePara.Add("XLGGID", sXLGGID);
                    dicPricePara.Add("XLBZID", sXLBZID);
                    dicPricePara.Add("DYDJID", sDYDJID);
                    dicPricePara.Add("BJDJLDWHSBL", dBJDJLDWHSBL.ToString().Trim());
                    dicJGBYZ = BuildPriceFormulas(sJGBID.Trim(), "0", ds, dicPricePara);

                    //产品价格，精度处理，四舍五入
                    string sCPJJ_TEMP = NumberUtils.RoundX(CMISproConvert.StrToFloat(sCLCB), iXS).ToString().Trim();
                    // Rounds a value that has already been rounded to iXS; if sTZJSGS is not "1"
                    // this rounded cost is the product price.
                    double dCPJJ_TEMP = NumberUtils.RoundX(CMISproConvert.StrToFloat(sCPJJ_TEMP), iXS);
                    if (sTZJSGS.Equals("1"))
                    {
                        string sPriceExpression = "";
                        string sPriceF = dicJGBYZ["JSGS"].Trim();//计算公式

                        // With no stored formula the expression is assembled from the factor
                        // values; e.g. price 100, JJ 5, JD 1.1, KD 1, SX 1 gives (100+5)*1.1 =
                        // 115.5 when JJFirst is "1", and 100*1.1+5 = 115 otherwise.
                        if (sPriceF.Equals(""))
                        {
                            if (dicJGBYZ["JJFirst"].Equals("1"))
                                sPriceExpression = "(" + sCPJJ_TEMP + "+" + dicJGBYZ["JJ"] + ")*(" + dicJGBYZ["JD"] + ")*(" + dicJGBYZ["KD"] + ")*(" + dicJGBYZ["SX"] + ")";
                            else
                                sPriceExpression = sCPJJ_TEMP + "*(" + dicJGBYZ["JD"] + ")*(" + dicJGBYZ["KD"] + ")*(" + dicJGBYZ["SX"] + ")+(" + dicJGBYZ["JJ"] + ")";
                        }
                        else
                        {
                            // A stored formula has its JGBJJ placeholder replaced by the rounded
                            // price text before evaluation.
                            sPriceExpression = sPriceF.Replace("JGBJJ", sCPJJ_TEMP);
                        }

                        gtExpression ge = new gtExpression();
                        // Any failure to evaluate the expression sets the product price to 0
                        // rather than raising.
                        try { dCPJJ_TEMP = NumberUtils.RoundX(ge.Evaluate(sPriceExpression), 15); }
                        catch { dCPJJ_TEMP = 0; }

                        // Each factor gets multiplier dBJDJLDWHSBL if its JJFS is "JJ", else 1;
                        // Add throws on a repeated factor ID, so each ID must appear once in the
                        // rows.
                        Dictionary<string, double> dicBJDJHSBZ = new Dictionary<string, double>();
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            string sYZID = ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim();
                            string sJJFS = ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                            if (sJJFS.Equals("JJ") && !dicBJDJHSBZ.ContainsKey(sYZID))
                                dicBJDJHSBZ.Add(sYZID, dBJDJLDWHSBL);
                            else
                                dicBJDJHSBZ.Add(sYZID, 1);
                        }

                        // Only JZ01..JZ10 are scaled; e.g. JZ03 "2.5" of type JJ with ratio 1000
                        // becomes 2500. JZ11..JZ20 are copied unscaled.
                        for (int i = 1; i <= 10; i++)
                        {
                            string sYZID = "JZ" + i.ToString().PadLeft(2, '0');
                            if (dicJGBYZ.ContainsKey(sYZID) && dicBJDJHSBZ.ContainsKey(sYZID))
                            {
                                double dJGYZ = CMISproConvert.StrToFloat(dicJGBYZ[sYZID].Trim(),0) * dicBJDJHSBZ[sYZID];
                                dicJGBYZ[sYZID] = dJGYZ.ToString();
                            }
                        }
                        // The dictionary indexer throws if a key is missing, so dicJGBYZ must hold
                        // all twenty keys JZ01..JZ20.
                        dicJJYZList_JGE["JZ01"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ01"], 0);
                        dicJJYZList_JGE["JZ02"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ02"], 0);
                        dicJJYZList_JGE["JZ03"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ03"], 0);
                        dicJJYZList_JGE["JZ04"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ04"], 0);
                        dicJJYZList_JGE["JZ05"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ05"], 0);
                        dicJJYZList_JGE["JZ06"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ06"], 0);
                        dicJJYZList_JGE["JZ07"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ07"], 0);
                        dicJJYZList_JGE["JZ08"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ08"], 0);
                        dicJJYZList_JGE["JZ09"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ09"], 0);
                        dicJJYZList_JGE["JZ10"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ10"], 0);
                        dicJJYZList_JGE["JZ11"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ11"], 0);
                        dicJJYZList_JGE["JZ12"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ12"], 0);
                        dicJJYZList_JGE["JZ13"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ13"], 0);
                        dicJJYZList_JGE["JZ14"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ14"], 0);
                        dicJJYZList_JGE["JZ15"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ15"], 0);
                        dicJJYZList_JGE["JZ16"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ16"], 0);
                        dicJJYZList_JGE["JZ17"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ17"], 0);
                        dicJJYZList_JGE["JZ18"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ18"], 0);
                        dicJJYZList_JGE["JZ19"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ19"], 0);
                        dicJJYZList_JGE["JZ20"] = CMISproConvert.StrToFloat(dicJGBYZ["JZ20"], 0);
                    }

                    // IsZero negates the product price, cost and base price here; the
                    // quote-acquired cost was already negated above.
                    if (IsZero)
                    {
                        sCPJJ = Convert.ToString(dCPJJ_TEMP * -1);
                        sCLCB = Convert.ToString(CMISproConvert.StrToFloat(sCLCB) * -1);
                        sJJ = Convert.ToString(CMISproConvert.StrToFloat(sJJ) * -1);
                    }
                    else
                    {
                        sCPJJ = dCPJJ_TEMP.ToString().Trim();
                    }
                }
            }

            // Any text that does not parse becomes 0 through the default argument.
            dCPJJ = CMISproConvert.StrToFloat(sCPJJ, 0);
            dJJ = CMISproConvert.StrToFloat(sJJ, 0);
            dCLCB = CMISproConvert.StrToFloat(sCLCB, 0); ;
            dBJDHQCLCB = CMISproConvert.StrToFloat(sBJDHQCLCB, 0); ;

            // The order of scaling and rounding depends on the unit: iXS 2, ratio 10 and value
            // 1.234567 give 12.35 when scaled first, but 12.3 when rounded first, and then the
            // result is not rounded again.
            if (sBJU018.Equals("Y") && MeterEquivalentUnits.Contains(sCPJGDW.ToUpper()))
            {
                dCPJJ = dCPJJ * dBJDJLDWHSBL;
                dJJ = dJJ * dBJDJLDWHSBL;
                dCLCB = dCLCB * dBJDJLDWHSBL;
                dBJDHQCLCB = dBJDHQCLCB * dBJDJLDWHSBL;

                dCPJJ = NumberUtils.RoundX(dCPJJ, iXS);
                dJJ = NumberUtils.RoundX(dJJ, iXS);
                dCLCB = NumberUtils.RoundX(dCLCB, iXS);
                dBJDHQCLCB = NumberUtils.RoundX(dBJDHQCLCB, iXS);
            }
            else
            {
                dCPJJ = NumberUtils.RoundX(dCPJJ, iXS);
                dJJ = NumberUtils.RoundX(dJJ, iXS);
                dCLCB = NumberUtils.RoundX(dCLCB, iXS);
                dBJDHQCLCB = NumberUtils.RoundX(dBJDHQCLCB, iXS);

                dCPJJ = dCPJJ * dBJDJLDWHSBL;
                dJJ = dJJ * dBJDJLDWHSBL;
                dCLCB = dCLCB * dBJDJLDWHSBL;
                dBJDHQCLCB = dBJDHQCLCB * dBJDJLDWHSBL;
            }

            // A zero quantity gives zero weight. For a weight unit, the weight is the quantity
            // times the unit factor and the GetCLZL value is not used; otherwise it is per-unit
            // weight × quantity × ratio.
            if (CMISproConvert.StrToFloat(sBJSL) != 0)
            {
                fCLZL = GetCLZL(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID);
                double dCLHSBL = 1;
                if (sJCJLDWList_Weg.IndexOf(sJLDW.ToUpper()) >= 0)
                {
                    dCLHSBL = GetWeightUnitFactor(sJLDW);
                    fCLZL = CMISproConvert.StrToFloat(sBJSL) * dCLHSBL;
                }
                else
                {
                    dCLHSBL = GetJLDWHSBL_JG(sBJU003, sJLDW);
                    fCLZL = fCLZL * CMISproConvert.StrToFloat(sBJSL);
                    fCLZL = fCLZL * dCLHSBL;//重量乖取值，按照询报价单计量单位进行换算
                }
            }
            else
                fCLZL = 0;
            // The weight is always rounded to 6 places, whatever iXS is.
            fCLZL = NumberUtils.RoundX(fCLZL, 6);
        }

        /// <summary>
        /// Returns true only if the category's first factor by XSXH, leaving out factors whose
        /// BCYTJ is 'Y', has JJFS "JJ"; no matching rows gives false.
        /// </summary>
        public static bool JJFirst_BJDYZ(string sBJFLID)
        {
            bool bOK = false;
            TDatabase dbX = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLX = new SqlBuilder(dbX);

            SQLX.Clear();
            SQLX.Add("select XLXSTZYZ_JJFS from XLXSBJFLYZ ");
            SQLX.Add("left join XLXSTZYZ on XLXSTZYZ_YZID = XLXSBJFLYZ_YZID ");
            SQLX.Add("where XLXSBJFLYZ_BJFLID =:pBJFLID ");
            SQLX.Add("and isnull(XLXSTZYZ_BCYTJ,'N') <> 'Y' ");
            SQLX.Add("order by XLXSTZYZ_XSXH ");
            SQLX.ParamByName("pBJFLID").Value = sBJFLID;

            DataSet dsX = dbX.OpenDataSet(SQLX);
            if (dsX.Tables[0].Rows.Count > 0)
            {
                // Only the first row is checked; the factors after it do not affect the result.
                if (dsX.Tables[0].Rows[0][0].ToString().Trim().Equals("JJ"))
                {
                    bOK = true;
                }
                else
                {
                    bOK = false;
                }
            }
            return bOK;
        }

        /// <summary>
        /// Same test as JJFirst_BJDYZ, but over the factors attached to a price book rather than a
        /// pricing category.
        /// </summary>
        public static bool JJFirst_JGBYZ(string sJGBID)
        {
            bool bOK = false;
            TDatabase dbX = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLX = new SqlBuilder(dbX);

            SQLX.Clear();
            SQLX.Add("select XLXSTZYZ_JJFS from XLXSJGBYZ ");
            SQLX.Add("left join XLXSTZYZ on XLXSTZYZ_YZID = XLXSJGBYZ_YZID ");
            SQLX.Add("where XLXSJGBYZ_JGBID =:pJGBID ");
            SQLX.Add("and isnull(XLXSTZYZ_BCYTJ,'N') <> 'Y' ");
            SQLX.Add("order by XLXSTZYZ_XSXH ");
            SQLX.ParamByName("pJGBID").Value = sJGBID;

            DataSet dsX = dbX.OpenDataSet(SQLX);
            if (dsX.Tables[0].Rows.Count > 0)
            {
                if (dsX.Tables[0].Rows[0][0].ToString().Trim().Equals("JJ"))
                {
                    bOK = true;
                }
                else
                {
                    bOK = false;
                }
            }
            return bOK;
        }

        public static string GetWhereEqual(string p_FieldName, string p_Values)
        {
            // Quotes are doubled before the commas are replaced, so only quotes in the values get
            // escaped and not the ones the clause adds; e.g. ("A", "x,y'z") gives (A='x' or
            // A='y''z').
            p_Values = p_Values.Replace("'", "''");
            // Spaces after commas are kept, so "x, y" yields A=' y' for the second value; an empty
            // string gives (A='').
            p_Values = p_Values.Replace(",", "' or " + p_FieldName + "='");
            p_Values = p_FieldName + "='" + p_Values + "'";
            p_Values = "(" + p_Values + ")";

            return p_Values;
        }

        /// <summary>
        /// Returns the category's trimmed XLXSBJFL_TZQCPBJGS value, or an empty string when no
        /// category row matches.
        /// </summary>
        public static string GetQuoteCalcRule(string sBJFLID)
        {
            TDatabase dbX = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQLX = new SqlBuilder(dbX);

            SQLX.Clear();
            SQLX.Add("select XLXSBJFL_TZQCPBJGS from XLXSBJFL where XLXSBJFL_BJFLID=:pBJFLID");
            SQLX.ParamByName("pBJFLID").Value = sBJFLID;

            DataSet dsX = dbX.OpenDataSet(SQLX);
            string sFGS = "";
            if (dsX.Tables[0].Rows.Count > 0)
            {
                sFGS = dsX.Tables[0].Rows[0]["XLXSBJFL_TZQCPBJGS"].ToString().Trim();   //1、原调整计算公式 2、研究研发费用为材料成本好/1-原品种的良品收益之比
            }
            return sFGS;
        }
    }
}
