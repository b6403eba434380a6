/*
 * Computes the base prices and cost figures for one quote detail line, and maintains the product
 * catalog names stored on quote detail rows. GetBJDMXBaseJG takes one of three pricing paths,
 * chosen by IsJGFJGBMX and IsJGEJGB. Each path fills four string values (JGBBJ, JGBJJ, CLCB,
 * BJDHQCLCB), which are then parsed, rounded and scaled by the unit conversion factor js. The
 * JZ01–JZ20 keys appear in the result only when IsJGEJGB is true, and only the formula path can
 * make them non-zero. The other methods run parameterized statements against the "DBERP" database:
 * an existence check used throughout, a catalog lookup keyed by XLXHID and DYDJID, a name search
 * over comma-separated id lists, and a merge that writes catalog names onto detail rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Returns a dictionary with XLXSBJDMX_JGBBJ, XLXSBJDMX_JGBJJ, XLXSBJDMX_CLCB and
        /// XLXSBJDMX_BJDHQCLCB, plus JZ01–JZ20 when IsJGEJGB holds for sJGBID. The sOld* arguments
        /// are returned as they are, apart from the final rounding and scaling, when sBJDBJLY is
        /// "SSJGBBJ" or sWGCPBZ is "Y" on the IsJGEJGB path.
        /// </summary>
        public static Dictionary<string, double> GetBJDMXBaseJG(string sBJDID, string sBJRQ, bool bJZBJHS, int iXSWS, string sTJ, string sLJ, string sBJU003, string sBJU018,
            string sJGBID, string sBJLY, string sJGCIDS, string sBJFLID, string sBJDHQLY, string sTZCLHQ, string sTBJCLID, string sLBJCLID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sJLDW, string sBJDBJLY, string sWGCPBZ,
            string sOldJGBBJ, string sOldJGBJJ, string sOldCLCB, string sOldBJDHQCLCB)
        {
            // The raw unit jsdw is used for conversions and the MeterEquivalentUnits test. The
            // normalized sJSDW is used only for the BaseUnitList membership tests.
            string jsdw = LoadItemUnit(sJGBID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJU003, sBJU018);
            string sJSDW = NormalizeUnit(jsdw, sBJU003);

            // These four strings collect the branch results. Each is parsed with StrToFloat at the
            // end, so a branch that leaves one empty feeds StrToFloat(\"\", 0).
            string tsBJGJBBJ = "";
            string tsBJGJBJJ = "";
            string tsBJGCLCB = "";
            string tsBJDHQCLCB = "";
            // Every branch below reassigns js. In each branch, the two-argument GetJLDWHSBL_JG
            // overload is used when either unit is outside BaseUnitList.
            double js = 1;

            string sJGBIDs = GetCatalogItemById(sJGBID).ParentOrgIds;
            // The catalog entry is looked up again for each field. CalcRatioMethod and Expression
            // come from the same sJGBID row as ParentOrgIds.
            string sJSBLFS = GetCatalogItemById(sJGBID).CalcRatioMethod;
            string sTJYS = GetCatalogItemById(sJGBID).Expression;
            // sBJFLXX is used only in the investor-cost override, where QuoteAcquireCalcFlag and
            // SubPriceBookProductFlag decide whether list prices are recomputed from cost.
            PricingCategoryInfo sBJFLXX = GetBJFLXX(sBJFLID);
            string sJJLY = GetCatalogItemById(sJGBID).SettlementSource;
            // When any XLXSBJFLBJRHQCL row exists for sBJFLID, the second pricing path prices
            // base-unit items through GetFromJGB_BJRHQ instead of XLBJDInfo.GetFromJGB.
            bool isHaveFlCLHQ = ExistsRecordByParams("select top 1 XLXSBJFLBJRHQCL_BJCLID from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:p0", sBJFLID);
            bool JgIsZero = false;//交个是否是不计价
            bool isBJJGE = IsJGEJGB(sJGBID.Trim());
            Dictionary<string, double> dicReturn = new Dictionary<string, double>();
            // Pre-seeding JZ01–JZ20 with 0 means the keys exist even when the formula block does
            // not run. That block assigns through the indexer, so it overwrites these entries and
            // does not add duplicates.
            if (isBJJGE)
            {
                dicReturn.Add("JZ01", 0);
                dicReturn.Add("JZ02", 0);
                dicReturn.Add("JZ03", 0);
                dicReturn.Add("JZ04", 0);
                dicReturn.Add("JZ05", 0);
                dicReturn.Add("JZ06", 0);
                dicReturn.Add("JZ07", 0);
                dicReturn.Add("JZ08", 0);
                dicReturn.Add("JZ09", 0);
                dicReturn.Add("JZ10", 0);
                dicReturn.Add("JZ11", 0);
                dicReturn.Add("JZ12", 0);
                dicReturn.Add("JZ13", 0);
                dicReturn.Add("JZ14", 0);
                dicReturn.Add("JZ15", 0);
                dicReturn.Add("JZ16", 0);
                dicReturn.Add("JZ17", 0);
                dicReturn.Add("JZ18", 0);
                dicReturn.Add("JZ19", 0);
                dicReturn.Add("JZ20", 0);
            }
            //判断是否交个的复价个别明;代码来至在XLXSBJD.PAS
            if (IsJGFJGBMX(sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID))
            {
                // These are filled by GetJGBJJ_JGF through ref. d_sjgs becomes JGBJJ, CLCB and
                // BJDHQCLCB, and d_wscb becomes JGBBJ.
                double d_sjgs = 0;
                double d_wscb = 0;
                string s_jsdw = "";
                GetJGBJJ_JGF(sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, bJZBJHS, sBJU018, ref d_sjgs, ref d_wscb, ref s_jsdw);//获取交个的价格

                // The conversion here starts from the unit s_jsdw returned by GetJGBJJ_JGF, not
                // from the catalog unit jsdw.
                if (XLBJDUtils.BaseUnitList.IndexOf(s_jsdw.ToUpper()) >= 0 && XLBJDUtils.BaseUnitList.IndexOf(sJLDW.ToUpper()) >= 0)
                {
                    js = GetJLDWHSBL_JG(s_jsdw, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                }
                else
                {
                    js = GetJLDWHSBL_JG(s_jsdw, sJLDW);
                }
                tsBJGJBBJ = d_wscb.ToString().Trim();
                tsBJGJBJJ = d_sjgs.ToString().Trim();
                tsBJGCLCB = d_sjgs.ToString().Trim();
                tsBJDHQCLCB = d_sjgs.ToString().Trim();
            }
            else if (!isBJJGE)//不是交个表
            {
                if (XLBJDUtils.BaseUnitList.IndexOf(sJSDW.ToUpper()) >= 0 && XLBJDUtils.BaseUnitList.IndexOf(sJLDW.ToUpper()) >= 0)
                {
                    js = GetJLDWHSBL_JG(jsdw, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                }
                else
                {
                    js = GetJLDWHSBL_JG(jsdw, sJLDW);
                }
                // The original item keys are saved because GetCatalogDetailByRowNo overwrites
                // sXLXHID, sXLGGID, sXLBZID and sDYDJID through ref. They must be put back before
                // later lookups and the final return.
                var newXLXHID = sXLXHID;
                var newXLGGID = sXLGGID;
                var newXLBZID = sXLBZID;
                var newDYDJID = sDYDJID;
                var SYXH = 0;
                // Both ratios stay 1 unless ExistedSYJGBMX runs and sets them. This keeps the
                // cpljgs "2" and "4" scaling below neutral when there is no matching detail row.
                double sjsdwhsbl = 1;
                double cplbzhsbl = 1;
                bool blExistedSYJGBMX = false;
                // A detail row number is looked up only when the catalog Expression is "1".
                // Otherwise blExistedSYJGBMX stays false and every substitution step is skipped.
                if (sTJYS.Equals("1"))
                {
                    blExistedSYJGBMX = ExistedSYJGBMX(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, ref SYXH, ref sjsdwhsbl, ref cplbzhsbl);
                }
                // For sources "D" and "C", prices come from GetFromJGB. For base-unit items, CLCB
                // is then replaced by GetMaterialCostTotals, which also sets JgIsZero.
                if (sBJLY.Trim().Equals("D") || sBJLY.Trim().Equals("C"))
                {
                    XLBJDInfo.GetFromJGB(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, bJZBJHS, sBJU018, ref tsBJGJBBJ, ref tsBJGJBJJ, ref tsBJGCLCB);
                    if (XLBJDUtils.BaseUnitList.IndexOf(sJSDW.ToUpper()) >= 0)
                    {
                        if (blExistedSYJGBMX)//优先找手用型号规格
                        {
                            // The keys are swapped to the detail row SYXH only for the
                            // GetMaterialCostTotals call, and restored right after it.
                            GetCatalogDetailByRowNo(sJGBID, SYXH, ref sXLXHID, ref sXLGGID, ref sXLBZID, ref sDYDJID);
                        }
                        var dCLCBHQ = GetMaterialCostTotals(sBJFLID, sJGBID, sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, jsdw, sBJU003);
                        JgIsZero = dCLCBHQ["JgIsZero"] == 1;//交个是否是不计价
                        if (blExistedSYJGBMX)//如果存在手用型号明细
                        {
                            sXLXHID = newXLXHID;
                            sXLGGID = newXLGGID;
                            sXLBZID = newXLBZID;
                            sDYDJID = newDYDJID;
                        }
                        // CLCB is taken when bJZBJHS is true, otherwise WSCLCB. The same choice
                        // repeats in every cost lookup below.
                        if (bJZBJHS)
                        {
                            tsBJGCLCB = dCLCBHQ["CLCB"].ToString();
                        }
                        else
                        {
                            tsBJGCLCB = dCLCBHQ["WSCLCB"].ToString();
                        }
                    }
                }
                else
                {
                    if (XLBJDUtils.BaseUnitList.IndexOf(sJSDW.ToUpper()) >= 0)
                    {
                        // Only this path, for base-unit items in a category that has
                        // XLXSBJFLBJRHQCL rows, can set JgIsZero through GetFromJGB_BJRHQ.
                        if (isHaveFlCLHQ)   //20200520       根据 型号规格等级、大类等级明细计算，大类等级保存成品加权价格
                        {
                            //     <参数 code='702' name='产品加权价格' des='是否启用加权计更方法'/>
                            if (sBJU018.Equals("Y") && MeterEquivalentUnits.Contains(jsdw.ToUpper()))//加权长度计量单位
                            {
                                // The decimal argument is CalcDecimalPlaces for weighted length
                                // units and iXSWS otherwise, in both cases passed as a string.
                                GetFromJGB_BJRHQ(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, sBJRQ, bJZBJHS, CalcDecimalPlaces.ToString(), sBJFLID, jsdw, sBJU003, ref tsBJGJBBJ, ref tsBJGJBJJ, ref tsBJGCLCB, ref JgIsZero);

                            }
                            else
                            {
                                GetFromJGB_BJRHQ(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, sBJRQ, bJZBJHS, iXSWS.ToString(), sBJFLID, jsdw, sBJU003, ref tsBJGJBBJ, ref tsBJGJBJJ, ref tsBJGCLCB, ref JgIsZero);
                            }
                        }
                        else
                        {
                            XLBJDInfo.GetFromJGB(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, bJZBJHS, sBJU018, ref tsBJGJBBJ, ref tsBJGJBJJ, ref tsBJGCLCB);
                        }
                    }
                    else
                    {
                        XLBJDInfo.GetFromJGB(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJGBID, sJGCIDS, bJZBJHS, sBJU018, ref tsBJGJBBJ, ref tsBJGJBJJ, ref tsBJGCLCB);
                    }

                }

                // blNoCPBH becomes "Y" when XLXSCLQD has a 'ZZZZ' row for the item. That blocks
                // both the detail-row substitution below and the cpljgs "3" recalculation.
                string blNoCPBH = "N";
                // An empty DYDJID is sent as a single space, because blank DYDJID values are
                // stored as ' ' in these tables.
                if (ExistsRecordByParams("select 1 from XLXSCLQD where XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_XLXHID=:p0 and XLXSCLQD_XLGGID=:p1 and XLXSCLQD_XLBZID=:p2 and XLXSCLQD_DYDJID=:p3", sXLXHID, sXLGGID, sXLBZID, sDYDJID.Equals("") ? " " : sDYDJID))
                {
                    blNoCPBH = "Y";
                }

                // From here until the restore after GetCPLJGS, the cost lookups use the detail
                // row's keys. newX* now holds the restored original keys.
                if (blExistedSYJGBMX && blNoCPBH.Equals("N")) //不含产品编号的清单用原型号规格查价格
                {
                    newXLXHID = sXLXHID;
                    newXLGGID = sXLGGID;
                    newXLBZID = sXLBZID;
                    newDYDJID = sDYDJID;
                    GetCatalogDetailByRowNo(sJGBID, SYXH, ref sXLXHID, ref sXLGGID, ref sXLBZID, ref sDYDJID); //优先找手用型号规格.....
                }
                // With source "1", the cost is the CLCB found above, negated when JgIsZero is set.
                // For example, "12.5" becomes "-12.5".
                if (sBJDHQLY.Trim().Equals("1")) //报价明细成本取值为1时,单位还是清单里的产品计量单位
                {
                    if (JgIsZero)
                        tsBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJGCLCB) * -1);
                    else
                        tsBJDHQCLCB = tsBJGCLCB;
                }
                else//报价明细成本取值为“保价单取”时
                {
                    // This path overwrites JgIsZero from GetMaterialCostByDate for the quote date.
                    var dCLCB = GetMaterialCostByDate(sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    JgIsZero = dCLCB["JgIsZero"] == 1;//交个是否是不计价
                    if (JgIsZero)
                    {
                        if (bJZBJHS)
                        {
                            tsBJDHQCLCB = Convert.ToString(dCLCB["CLCB"] * -1);
                        }
                        else
                        {
                            tsBJDHQCLCB = Convert.ToString(dCLCB["WSCLCB"] * -1);
                        }
                    }
                    else
                    {
                        if (bJZBJHS)
                        {
                            tsBJDHQCLCB = dCLCB["CLCB"].ToString();
                        }
                        else
                        {
                            tsBJDHQCLCB = dCLCB["WSCLCB"].ToString();
                        }
                    }
                    // The cost is converted from sBJU003 to the catalog unit jsdw. For example, a
                    // cost of 10 with hsbl 0.001 gives 0.01.
                    var hsbl = GetJLDWHSBL_JG(sBJU003, jsdw, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID); //(清单中产品计量单位 换算成 报价单中计量单位 的换算系数）

                    tsBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJDHQCLCB) * hsbl);
                }
                if (sTZCLHQ.Trim().Equals("Y"))//允许投资商成本取值
                {
                    // The investor cost override needs a non-empty quote id and at least one
                    // XLXSBJDCLHQ row for it. Otherwise the earlier BJDHQCLCB stands.
                    if (!sBJDID.Equals(""))
                    {
                        if (ExistsRecordByParams("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:p0", sBJDID))
                        {
                            var BJCLIDs = GetCLCB_BJDHQ(sBJDID, sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                            if (bJZBJHS)
                            {
                                tsBJDHQCLCB = BJCLIDs["CLCB"].ToString();
                            }
                            else
                            {
                                tsBJDHQCLCB = BJCLIDs["WSCLCB"].ToString();
                            }
                            var hsbl = GetJLDWHSBL_JG(sBJU003, jsdw, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                            //产品类别产品加价使用投资人报价
                            if (sBJFLXX.QuoteAcquireCalcFlag == "Y" && sJJLY == "A")
                            {
                                // The price is recomputed only when a price-list detail exists or
                                // the category's SubPriceBookProductFlag is "N".
                                if (ISExistJGBMX(sJGBID, sJGCIDS, sXLXHID, sXLGGID, sXLBZID, sDYDJID) || sBJFLXX.SubPriceBookProductFlag == "N")
                                {
                                    tsBJGJBJJ = tsBJDHQCLCB;
                                    tsBJGJBBJ = Convert.ToString(NumberUtils.RoundX(GetProductPriceByCost(NumberUtils.RoundX(CMISproConvert.StrToFloat(tsBJGJBJJ), iXSWS), sJGBID, sJGCIDS, sXLXHID, sXLGGID, sXLBZID, sDYDJID), iXSWS) * sjsdwhsbl);
                                    tsBJGJBJJ = Convert.ToString(CMISproConvert.StrToFloat(tsBJGJBJJ) * hsbl);
                                    tsBJGJBBJ = Convert.ToString(CMISproConvert.StrToFloat(tsBJGJBBJ) * hsbl);
                                }
                            }
                            tsBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJDHQCLCB) * hsbl);

                        }
                    }
                }
                // The format code chooses post-processing. "2" and "4" scale costs by the
                // detail-row ratios, and "3" recomputes BJDHQCLCB from the material list.
                var cpljgs = GetCPLJGS();//成品流价格式
                if (blExistedSYJGBMX && blNoCPBH.Equals("N"))
                {
                    // The original keys are restored, so the rest of the method and the
                    // material-list recalculation use the caller's item.
                    sXLXHID = newXLXHID;
                    sXLGGID = newXLGGID;
                    sXLBZID = newXLBZID;
                    sDYDJID = newDYDJID;
                    if (cpljgs.Equals("2"))
                    {
                        // Format "2" multiplies both costs by sjsdwhsbl. For example, 8 with a
                        // ratio of 1.5 gives 12.
                        tsBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJDHQCLCB) * sjsdwhsbl);
                        tsBJGCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJGCLCB) * sjsdwhsbl);
                    }
                    if (cpljgs.Equals("4"))
                    {
                        tsBJDHQCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJDHQCLCB) * cplbzhsbl);
                        tsBJGCLCB = Convert.ToString(CMISproConvert.StrToFloat(tsBJGCLCB) * cplbzhsbl);
                    }
                }

                //部分套件产品流价格式为 表明明细单价是存储在临时清单里,导致 成品报表清单金额不正确
                if (blNoCPBH.Equals("N") && cpljgs.Equals("3"))//不含产品编号的清单用原型号规格查价格
                {
                    // This result replaces every BJDHQCLCB value set earlier in this branch,
                    // including the investor override.
                    var cpdjFromClqd = CalculateMaterialCost(sBJDID, sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, bJZBJHS, jsdw, sBJU003);
                    tsBJDHQCLCB = Convert.ToString(cpdjFromClqd);
                }
            }
            else//从价格表里取,材料并到其他材料
            {
                if (XLBJDUtils.BaseUnitList.IndexOf(sJSDW.ToUpper()) >= 0
                    && XLBJDUtils.BaseUnitList.IndexOf(sJLDW.ToUpper()) >= 0)
                {
                    // On this path the conversion starts from the quote unit sBJU003, not from the
                    // catalog unit jsdw.
                    js = GetJLDWHSBL_JG(sBJU003, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                }
                else
                {
                    js = GetJLDWHSBL_JG(sBJU003, sJLDW);
                }

                // Locked price-table quotes and "Y" finished-product items reuse the caller's
                // previous values unchanged. They still pass through the final rounding and js
                // multiplication.
                if (sBJDBJLY.Equals("SSJGBBJ") || sWGCPBZ.Equals("Y"))//数锁价格表单价或玩成品标准,直接走
                {
                    tsBJGJBBJ = sOldJGBBJ;
                    tsBJGJBJJ = sOldJGBJJ;
                    tsBJGCLCB = sOldCLCB;
                    tsBJDHQCLCB = sOldBJDHQCLCB;
                }
                else
                {
                    // The thickness and length strings go through StrToFloat and back to text
                    // before GetCLCB_JGE receives them.
                    var tTj = CMISproConvert.StrToFloat(sTJ).ToString();
                    var tLj = CMISproConvert.StrToFloat(sLJ).ToString();
                    bool isBJRHQ = false;
                    // isBJRHQ tells GetCLCB_JGE whether investor cost rows exist for this quote.
                    // The check does not test sBJDID for an empty value first.
                    if (sTZCLHQ.Equals("Y"))//允许投资商成本取值
                    {
                        if (ExistsRecordByParams("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:p0", sBJDID))
                            isBJRHQ = true;
                    }
                    var ds = GetCLCB_JGE(sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sTBJCLID, sLBJCLID, tTj, tLj, bJZBJHS, isBJRHQ, sBJDID);
                    JgIsZero = ds["JgIsZero"] == 1;
                    tsBJGCLCB = ds["CLCB"].ToString();
                    // JGBJJ starts equal to the cost. It is replaced at the end of this block by
                    // dZJGS, which may be formula-adjusted.
                    tsBJGJBJJ = tsBJGCLCB;
                    if (JgIsZero)
                    {
                        tsBJDHQCLCB = Convert.ToString(ds["CLCB"] * -1);
                    }
                    else
                    {
                        tsBJDHQCLCB = tsBJGCLCB;
                    }
                    DataSet TZDMX;//调整明细
                    string sARULE;
                    Dictionary<string, string> dicTZZD;
                    Dictionary<string, string> dicTJTZZD;
                    TZDMX = new DataSet();
                    sARULE = "";
                    dicTZZD = new Dictionary<string, string>();
                    dicTJTZZD = new Dictionary<string, string>();
                    // TZDMX receives the adjustment items of the price list. Table 0 must exist,
                    // because the factor loop below reads its rows.
                    GetdsJGBYZ_JGE(sJGBID.Trim(), ref TZDMX);
                    sARULE = GetJGBTJYSSByBJFLID(sBJFLID);
                    dicTJTZZD.Clear();
                    dicTJTZZD.Add("XLXHID", sXLXHID);
                    dicTJTZZD.Add("XLGGID", sXLGGID);
                    dicTJTZZD.Add("XLBZID", sXLBZID);
                    dicTJTZZD.Add("DYDJID", sDYDJID);
                    // The conversion factor js is passed to BuildPriceFormulas as BJDJLDWHSBL, so
                    // the returned parts can depend on it.
                    dicTJTZZD.Add("BJDJLDWHSBL", js.ToString().Trim());
                    dicTZZD = BuildPriceFormulas(sJGBID.Trim(), "0", TZDMX, dicTJTZZD);
                    string sZJGS;
                    string sJSGS;
                    // The rounded cost is kept both as text, for formula substitution, and as a
                    // number. The number is the result when sARULE is not "1".
                    sZJGS = NumberUtils.RoundX(CMISproConvert.StrToFloat(tsBJGCLCB), iXSWS).ToString().Trim();
                    double dZJGS;
                    dZJGS = NumberUtils.RoundX(CMISproConvert.StrToFloat(sZJGS), iXSWS);
                    // The formula keys JSGS, JJFirst, JJ, JD, KD, SX and JZ01–JZ20 are read
                    // through the dictionary indexer. Any key missing from BuildPriceFormulas'
                    // result throws KeyNotFoundException.
                    if (sARULE.Equals("1")) //‘Y'包含调整项目的计算规则"JGBJJ=*+Money0"时,  走新的计算方式;走2006年的计算方式
                    {
                        sJSGS = "";
                        sJSGS = dicTZZD["JSGS"].Trim();
                        if (sJSGS.Equals(""))
                        {
                            if (dicTZZD["JJFirst"].Equals("1"))
                            {
                                // Add-first form. With base 100, JJ 5, JD 1.1, KD 1 and SX 1 it
                                // evaluates to (100+5)*1.1 = 115.5.
                                sJSGS = "(" + sZJGS + "+" + dicTZZD["JJ"] + ")*(" + dicTZZD["JD"] + ")*(" + dicTZZD["KD"] + ")*(" + dicTZZD["SX"] + ")";
                            }
                            else
                            {
                                // Multiply-first form. With the same values it gives 100*1.1+5 =
                                // 115.
                                sJSGS = sZJGS + "*(" + dicTZZD["JD"] + ")*(" + dicTZZD["KD"] + ")*(" + dicTZZD["SX"] + ")+(" + dicTZZD["JJ"] + ")";
                            }
                        }
                        else
                        {
                            // A custom formula uses the token JGBJJ for the rounded base cost. For
                            // example, "JGBJJ*1.2" with base 100 becomes "100*1.2".
                            sJSGS = sJSGS.Replace("JGBJJ", sZJGS);
                        }
                        gtExpression gtexpress = new gtExpression();
                        try
                        {
                            // If the formula fails to evaluate, the adjusted price becomes 0
                            // instead of propagating the exception.
                            dZJGS = NumberUtils.RoundX(gtexpress.Evaluate(sJSGS), 15);
                        }
                        catch
                        {
                            dZJGS = 0;
                        }

                        // The factor map gives each adjustment item id the multiplier js when its
                        // JJFS is "JJ", and 1 otherwise. When an id appears more than once, its
                        // first row decides.
                        Dictionary<string, double> sBLZD = new Dictionary<string, double>();//<要素ID,价调单位换算系数>
                        int BJDMX = 0;
                        while (BJDMX < TZDMX.Tables[0].Rows.Count)
                        {
                            var sTZDYZID = TZDMX.Tables[0].Rows[BJDMX]["XLXSJGBYZ_YZID"].ToString().Trim();
                            var sJJFS = TZDMX.Tables[0].Rows[BJDMX]["XLXSTZYZ_JJFS"].ToString().Trim();

                            if (sJJFS.Equals("JJ") && !sBLZD.ContainsKey(sTZDYZID))
                                sBLZD.Add(sTZDYZID, js);
                            else if (!sBLZD.ContainsKey(sTZDYZID))
                                sBLZD.Add(sTZDYZID, 1);
                            BJDMX = BJDMX + 1;
                        }
                        BJDMX = 1;
                        // Only JZ01–JZ10 are rescaled, and only when both maps hold the key. For
                        // example, JZ03 "2" with factor js 1000 becomes "2000". JZ11–JZ20 are
                        // copied unscaled.
                        while (BJDMX <= 10)
                        {
                            //jz01=1调;jz02=2调......
                            var STZDID = "JZ" + BJDMX.ToString().PadLeft(2, '0');
                            if (dicTZZD.ContainsKey(STZDID) && sBLZD.ContainsKey(STZDID))
                            {
                                double  cs = CMISproConvert.StrToFloat(dicTZZD[STZDID].Trim(), 0) * sBLZD[STZDID];
                                dicTZZD[STZDID] =cs.ToString();
                            }
                            BJDMX = BJDMX + 1;
                        }

                        dicReturn["JZ01"] = CMISproConvert.StrToFloat(dicTZZD["JZ01"], 0);
                        dicReturn["JZ02"] = CMISproConvert.StrToFloat(dicTZZD["JZ02"], 0);
                        dicReturn["JZ03"] = CMISproConvert.StrToFloat(dicTZZD["JZ03"], 0);
                        dicReturn["JZ04"] = CMISproConvert.StrToFloat(dicTZZD["JZ04"], 0);
                        dicReturn["JZ05"] = CMISproConvert.StrToFloat(dicTZZD["JZ05"], 0);
                        dicReturn["JZ06"] = CMISproConvert.StrToFloat(dicTZZD["JZ06"], 0);
                        dicReturn["JZ07"] = CMISproConvert.StrToFloat(dicTZZD["JZ07"], 0);
                        dicReturn["JZ08"] = CMISproConvert.StrToFloat(dicTZZD["JZ08"], 0);
                        dicReturn["JZ09"] = CMISproConvert.StrToFloat(dicTZZD["JZ09"], 0);
                        dicReturn["JZ10"] = CMISproConvert.StrToFloat(dicTZZD["JZ10"], 0);
                        dicReturn["JZ11"] = CMISproConvert.StrToFloat(dicTZZD["JZ11"], 0);
                        dicReturn["JZ12"] = CMISproConvert.StrToFloat(dicTZZD["JZ12"], 0);
                        dicReturn["JZ13"] = CMISproConvert.StrToFloat(dicTZZD["JZ13"], 0);
                        dicReturn["JZ14"] = CMISproConvert.StrToFloat(dicTZZD["JZ14"], 0);
                        dicReturn["JZ15"] = CMISproConvert.StrToFloat(dicTZZD["JZ15"], 0);
                        dicReturn["JZ16"] = CMISproConvert.StrToFloat(dicTZZD["JZ16"], 0);
                        dicReturn["JZ17"] = CMISproConvert.StrToFloat(dicTZZD["JZ17"], 0);
                        dicReturn["JZ18"] = CMISproConvert.StrToFloat(dicTZZD["JZ18"], 0);
                        dicReturn["JZ19"] = CMISproConvert.StrToFloat(dicTZZD["JZ19"], 0);
                        dicReturn["JZ20"] = CMISproConvert.StrToFloat(dicTZZD["JZ20"], 0);
                    }
                    // A non-priced item stores the adjusted price negated, the same convention the
                    // cost values above use.
                    if (JgIsZero)
                    {
                        tsBJGJBJJ = Convert.ToString(dZJGS * -1);
                    }
                    else
                    {
                        tsBJGJBJJ = dZJGS.ToString().Trim();
                    }
                }
            }

            double d_tsBJGJBBJ;
            double d_tsBJGJBJJ;
            double d_tsBJGCLCB;
            double d_tsBJDHQCLCB;

            d_tsBJGJBBJ = CMISproConvert.StrToFloat(tsBJGJBBJ, 0);
            d_tsBJGJBJJ = CMISproConvert.StrToFloat(tsBJGJBJJ, 0);
            d_tsBJGCLCB = CMISproConvert.StrToFloat(tsBJGCLCB, 0);
            d_tsBJDHQCLCB = CMISproConvert.StrToFloat(tsBJDHQCLCB, 0);
            // For weighted length units, values are scaled before rounding. For other units, they
            // are rounded and then scaled. With 1.234, js 1000 and two-place rounding, the first
            // gives 1234 and the second gives 1230.
            if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(jsdw.ToUpper()))//加权长度
            {
                //不保留小数 要价格*(jsdw/sBJU003);
                d_tsBJGJBBJ = d_tsBJGJBBJ * js;
                d_tsBJGJBJJ = d_tsBJGJBJJ * js;
                d_tsBJGCLCB = d_tsBJGCLCB * js;
                d_tsBJDHQCLCB = d_tsBJDHQCLCB * js;


                d_tsBJGJBBJ = NumberUtils.RoundX(d_tsBJGJBBJ, iXSWS);
                d_tsBJGJBJJ = NumberUtils.RoundX(d_tsBJGJBJJ, iXSWS);
                d_tsBJGCLCB = NumberUtils.RoundX(d_tsBJGCLCB, iXSWS);
                d_tsBJDHQCLCB = NumberUtils.RoundX(d_tsBJDHQCLCB, iXSWS);
            }
            else
            {

                d_tsBJGJBBJ = NumberUtils.RoundX(d_tsBJGJBBJ, iXSWS);
                d_tsBJGJBJJ = NumberUtils.RoundX(d_tsBJGJBJJ, iXSWS);
                d_tsBJGCLCB = NumberUtils.RoundX(d_tsBJGCLCB, iXSWS);
                d_tsBJDHQCLCB = NumberUtils.RoundX(d_tsBJDHQCLCB, iXSWS);
                d_tsBJGJBBJ = d_tsBJGJBBJ * js;
                d_tsBJGJBJJ = d_tsBJGJBJJ * js;
                d_tsBJGCLCB = d_tsBJGCLCB * js;
                d_tsBJDHQCLCB = d_tsBJDHQCLCB * js;
            }


            // Add throws if a key already exists. These four keys are never pre-seeded, so each is
            // added once per call.
            dicReturn.Add("XLXSBJDMX_JGBBJ", d_tsBJGJBBJ);
            dicReturn.Add("XLXSBJDMX_JGBJJ", d_tsBJGJBJJ);
            dicReturn.Add("XLXSBJDMX_CLCB", d_tsBJGCLCB);
            dicReturn.Add("XLXSBJDMX_BJDHQCLCB", d_tsBJDHQCLCB);

            return dicReturn;
        }

        /// <summary>
        /// Binds each value to placeholder :p0, :p1 and so on in argument order. The SQL must use
        /// that naming. Returns true when the first result table has at least one row.
        /// </summary>
        private static bool ExistsRecordByParams(string sSQL, params object[] paramValues)
        {
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add(sSQL);
            for (int i = 0; i < paramValues.Length; i++)
            {
                SQL.ParamByName("p" + i).Value = paramValues[i];
            }
            DataSet ds = DBERP.OpenDataSet(SQL);
            return ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Fills dicCPML with "XLXHID|DYDJID" keys mapped to "CPMLID|CPMLMC". The caller's
        /// dictionary must not be null, because it is cleared first.
        /// </summary>
        public static void GetDefaultCPMLDic(string sXLXHID, string sDYDJID, ref Dictionary<string, string> dicCPML)
        {
            dicCPML.Clear();
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL_dicCPML = new SqlBuilder(DBERP);
            SQL_dicCPML.Clear();
            SQL_dicCPML.Add(" select XLXSBJXHML_XLXHID,XLXSBJXHML_DYDJID,XLXSBJXHML_CPMLID,XLXSCPML_CPMLMC from XLXSBJXHML  ");
            // A missing CPMLID is joined as ' ', so rows without a catalog still appear, with an
            // empty name unless a ' ' catalog exists.
            SQL_dicCPML.Add(" left join XLXSCPML on XLXSCPML_CPMLID = isnull(XLXSBJXHML_CPMLID,' ')   ");
            SQL_dicCPML.Add(" where 1=1  ");

            // With an empty XLXHID, no filter is applied and every mapping row is loaded. The
            // DYDJID filter applies only when XLXHID is given.
            if (!sXLXHID.Equals(""))
            {
                // Both sides are upper-cased, so the XLXHID match ignores case.
                SQL_dicCPML.Add(" and UPPER(XLXSBJXHML_XLXHID) =:pXLXHID ");
                SQL_dicCPML.ParamByName("pXLXHID").Value = sXLXHID.ToUpper();

                if (!sDYDJID.Equals(""))
                {
                    // A row with DYDJID ' ' is a generic mapping that matches any requested
                    // DYDJID.
                    SQL_dicCPML.Add(" and (XLXSBJXHML_DYDJID =:pDYDJID or XLXSBJXHML_DYDJID = ' ') ");
                    SQL_dicCPML.ParamByName("pDYDJID").Value = sDYDJID;
                }
            }
            SQL_dicCPML.Add(" order by XLXSBJXHML_XLXHID,XLXSBJXHML_DYDJID ");
            DataSet BJDMX = DBERP.OpenDataSet(SQL_dicCPML);
            if (BJDMX.Tables[0].Rows.Count > 0)
            {
                string sKey = "";
                string sValue = "";
                for (int i = 0; i < BJDMX.Tables[0].Rows.Count; i++)
                {
                    sKey = BJDMX.Tables[0].Rows[i]["XLXSBJXHML_XLXHID"].ToString().Trim() + "|" + BJDMX.Tables[0].Rows[i]["XLXSBJXHML_DYDJID"].ToString().Trim();
                    sValue = BJDMX.Tables[0].Rows[i]["XLXSBJXHML_CPMLID"].ToString().Trim() + "|" + BJDMX.Tables[0].Rows[i]["XLXSCPML_CPMLMC"].ToString().Trim();
                    // When several rows share a key, only the first one in query order is kept.
                    if (!dicCPML.ContainsKey(sKey))
                    {
                        dicCPML.Add(sKey, sValue);
                    }
                }
            }
        }

        /// <summary>
        /// 根据成品ID获取其对应的最终的明细层的产品名称
        /// </summary>
        /// <param name="sCPMLID"></param>
        /// <returns></returns>
        public static string GetZHCPMLMC(string sCPMLID)
        {
            var DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add("select XLXSCPML_CPMLMC from XLXSCPML where ','||rtrim(XLXSCPML_CPMLIDS)||',' like :pCPMLID ");
            SQL.ParamByName("pCPMLID").Value = "%," + sCPMLID.Trim() + ",%";
            DataSet BJDMX = DBERP.OpenDataSet(SQL);
            if (BJDMX.Tables[0].Rows.Count > 0)
            {
                return BJDMX.Tables[0].Rows[0][0].ToString().Trim();
            }
            else
                return "";
        }

        /// <summary>
        /// Writes the catalog name and the aggregated name onto detail rows of quote sBJDID. A
        /// minBJDXH of 0 means no lower bound on XH, and an empty sBJDXHList means no XH list
        /// filter.
        /// </summary>
        public static void UpdateBJDMX_CPMLMC(string sBJDID, string sBJDXHList, double minBJDXH, bool CPMLMCisNULL, ref string sErrorNum)
        {
            var DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add(" merge into XLXSBJDMX tar ");
            SQL.Add(" using (  ");
            SQL.Add("    SELECT  XLXSBJDMX_BJDID, XLXSBJDMX_XH,");
            SQL.Add("           isnull(CPMLMC,' ') as CPMLMC,isnull(ZHCPMLMC,' ') as ZHCPMLMC    ");
            SQL.Add("       from XLXSBJDMX   ");
            // Join A is the mapping for the row's own DYDJID, and join B is the generic ' '
            // mapping. The CASE below uses B's catalog id only when A's is blank.
            SQL.Add("               left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and A.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')   ");
            SQL.Add("               left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and B.XLXSBJXHML_DYDJID = ' '    ");
            // For each catalog DY, ZHCPMLMC is the smallest name among catalogs whose
            // comma-separated CPMLIDS list contains DY's id.
            SQL.Add(" left join \r\n                        (select DY.XLXSCPML_CPMLID as CPMLID ,DY.XLXSCPML_CPMLMC as CPMLMC ,min(ZH.XLXSCPML_CPMLMC) as ZHCPMLMC\r\n\t                        from XLXSCPML DY \r\n\t                        left join  XLXSCPML ZH  on   ','||rtrim(ZH.XLXSCPML_CPMLIDS)||',' like '%,'||rtrim(DY.XLXSCPML_CPMLID)||',%' \r\n\t                        group by DY.XLXSCPML_CPMLID,DY.XLXSCPML_CPMLMC\r\n                        ) CPML on CPML.CPMLID = case when ISNULL(A.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(B.XLXSBJXHML_CPMLID,' ') else ISNULL(A.XLXSBJXHML_CPMLID,' ') end ");
            SQL.Add("       where  1=1  ");
            SQL.Add("       and XLXSBJDMX_BJDID = :pBJDID  ");
            if (!sBJDXHList.Equals(""))
            {
                SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            }
            if (minBJDXH != 0)
            {
                SQL.Add("   and  XLXSBJDMX_XH > :minBJDXH");
            }
            SQL.Add(" ) sor ");
            SQL.Add(" on( ");
            SQL.Add("  1=1   ");
            SQL.Add("  and sor.XLXSBJDMX_BJDID = tar.XLXSBJDMX_BJDID   ");
            SQL.Add("  and sor.XLXSBJDMX_XH = tar.XLXSBJDMX_XH   ");
            // When CPMLMCisNULL is true, only rows whose two name columns are both blank are
            // updated, so existing names are kept.
            if (CPMLMCisNULL)//如果CPMLMCisNULL=false就用统一方式重写产品名称、标准名称
            {
                SQL.Add("  and (isnull(tar.XLXSBJDMX_CPMLMC, ' ')= ' ' and isnull(tar.XLXSBJDMX_ZHCPMLMC, ' ')= ' ' )  ");
            }
            // The same XH filters are repeated on the target side of the ON clause, so rows
            // outside the range are not matched.
            if (!sBJDXHList.Equals(""))
            {
                SQL.Add("   and " + CMISproDataBase.GetWhereEqual("tar.XLXSBJDMX_XH", sBJDXHList));
            }
            if (minBJDXH != 0)
            {
                SQL.Add("and  tar.XLXSBJDMX_XH > :minBJDXH");
            }
            SQL.Add(" ) ");
            SQL.Add(" when matched then update set  ");
            SQL.Add(" XLXSBJDMX_CPMLMC = sor.CPMLMC, ");
            SQL.Add(" XLXSBJDMX_ZHCPMLMC = sor.ZHCPMLMC ");
            if (minBJDXH != 0)
            {
                // :minBJDXH appears in both the source and the ON clause but is bound once by
                // name, and only when it is used.
                SQL.ParamByName("minBJDXH").Value = minBJDXH;
            }

            SQL.ParamByName("pBJDID").Value = sBJDID;
            // Any failure of the merge is reported only through sErrorNum. On success sErrorNum is
            // left as the caller set it.
            try
            {
                DBERP.ExecSQL(SQL);
            }
            catch
            {
                sErrorNum = "UpdateBJDMX_CPMLMC_Error_1-1";
            }
        }

        /// <summary>
        /// Forwards to the overload that takes an extra argument, passing 0 in that position before
        /// sErrorNum.
        /// </summary>
        public static void UpdateXDXLBZID(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJDXHList, int minBJDXH, ref string sErrorNum)
        {
            UpdateXDXLBZID(dberp, SQL, sBJDID, sBJDXHList, minBJDXH, 0, ref sErrorNum);
        }
    }
}
