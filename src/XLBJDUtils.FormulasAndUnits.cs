/*
 * Builds price-adjustment formulas for a price table and converts values between measurement
 * units. BuildPriceFormulas sorts the table's item rows into categories and fetches each
 * category's item values. It then emits one JD, KD, JJ or SX term per target item, and when flag
 * is "0" it puts the summed item values into those terms and into the table's calculation formula.
 * NormalizeUnit maps unit names to M, Km, T or Kg, and the conversion methods compare against
 * those forms, taking extra length units from GetLenJLDWTD. The seven-argument GetJLDWHSBL_JG uses
 * the material weight from GetCLZL to convert between length and weight units.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    #region 价格要素与计量单位换算
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 根据价格表要素生成加点、扣点、基价、上下浮动的计算公式以及要素值
        /// </summary>
        /// <param name="sJGEJGBID">价格表ID</param>
        /// <param name="flag">0：代入要素值计算</param>
        /// <param name="dsJGBYZ"></param>
        /// <param name="dicXLJBXX"></param>
        public static Dictionary<string, string> BuildPriceFormulas(string sJGEJGBID, string flag, DataSet dsJGBYZ, Dictionary<string, string> dicXLJBXX)
        {
            // dicAllYZZ holds every item value by item key, merged from all category lookups.
            // dicYZZ holds one running total per target item (XLXSTZYZ_TJYZID), starting at 0.
            Dictionary<string, double> dicAllYZZ = new Dictionary<string, double>();
            Dictionary<string, double> dicYZZ = new Dictionary<string, double>();
            Dictionary<string, string> dicReturn = new Dictionary<string, string>();
            // Seeds are neutral elements: "1" for the multiplicative JD, KD and SX products and
            // "0" for the additive JJ sum. A table with no rows therefore returns formulas that
            // leave a price unchanged.
            string JDYZ = "1";
            string KDYZ = "1";
            string JJYZ = "0";
            string SXYZ = "1";
            // Comma-separated item ids per XLXSTZYZ_TJYS category. A category that stays empty
            // skips its value lookup further down.
            string JDYZ_YZ = "";//JD
            string KDYZ_YZ = "";//KD
            string GCJJFB_YZ = "";//JJ
            string XJ_YZ = "";//XJ
            string ZXJS_YZ = "";//ZXJS
            string RGSS_YZ = "";//RGSS
            string ZJSG_YZ = "";//ZJSG
            string LCBC_YZ = "";//LCBC
            string LCJJGF_YZ = "";//LCJJGF
            string ZMTZ_YZ = "";//ZMTZ
            int i;
            string sYZTJYZID, sJJFS;
            // With no rows, none of the lookups run, dicYZZ stays empty, and only the JZ01..JZ20
            // defaults reach the result.
            if (dsJGBYZ.Tables[0].Rows.Count > 0)
            {
                for (i = 0; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {
                    // An empty category code goes to the JD list. Codes other than "", 1, 3, 4, 5,
                    // 8, 9, A, B and C are ignored here but still take part in the term grouping
                    // below.
                    if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))
                    {
                        JDYZ_YZ = JDYZ_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("1"))
                    {
                        KDYZ_YZ = KDYZ_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("3"))
                    {
                        GCJJFB_YZ = GCJJFB_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";

                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("4"))
                    {
                        XJ_YZ = XJ_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("5"))
                    {
                        ZXJS_YZ = ZXJS_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("8"))
                    {
                        RGSS_YZ = RGSS_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("9"))
                    {
                        ZJSG_YZ = ZJSG_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("A"))
                    {
                        LCBC_YZ = LCBC_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("B"))
                    {
                        LCJJGF_YZ = LCJJGF_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("C"))
                    {
                        ZMTZ_YZ = ZMTZ_YZ + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                }
                // Drops the trailing comma left by the appends, so "X,Y," becomes "X,Y" and a list
                // with no items stays "".
                JDYZ_YZ = JDYZ_YZ.TrimEnd(new char[] { ',' });
                KDYZ_YZ = KDYZ_YZ.TrimEnd(new char[] { ',' });
                GCJJFB_YZ = GCJJFB_YZ.TrimEnd(new char[] { ',' });
                XJ_YZ = XJ_YZ.TrimEnd(new char[] { ',' });
                ZXJS_YZ = ZXJS_YZ.TrimEnd(new char[] { ',' });
                RGSS_YZ = RGSS_YZ.TrimEnd(new char[] { ',' });
                ZJSG_YZ = ZJSG_YZ.TrimEnd(new char[] { ',' });
                LCBC_YZ = LCBC_YZ.TrimEnd(new char[] { ',' });
                LCJJGF_YZ = LCJJGF_YZ.TrimEnd(new char[] { ',' });
                ZMTZ_YZ = ZMTZ_YZ.TrimEnd(new char[] { ',' });
                // The first row opens the first run. Its target and its XLXSTZYZ_JJFS decide the
                // term for the whole run.
                sYZTJYZID = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();//要被调价的要素
                sJJFS = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();//调价方式
                if (!dicYZZ.ContainsKey(sYZTJYZID))
                {
                    dicYZZ.Add(sYZTJYZID, 0);
                }
                // Runs are consecutive rows sharing a target, so rows must come ordered by
                // XLXSTZYZ_TJYZID for each target to produce exactly one term. A target met again
                // later opens a second run with the same placeholder name.
                for (i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {
                    //作用到一条要素上,如果有多个要素，总的调价系数是它们的和
                    if (!sYZTJYZID.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                    {
                        // Term forms for a summed value v: JD multiplies by (1+v/100), KD divides
                        // by (1-v/100), JJ adds v, and SX uses 1/(1-v/100) for v>=0 and (1+v/100)
                        // otherwise. For v=10, JD gives 1.1, KD gives about 1.111 and JJ gives
                        // +10. An unknown JJFS adds no term.
                        if (sJJFS.Equals("JD"))
                            JDYZ = JDYZ + "*(1+JDYZZ_" + sYZTJYZID + "/100.0)";
                        else if (sJJFS.Equals("KD"))
                            KDYZ = KDYZ + "/(1-KDYZZ_" + sYZTJYZID + "/100.0)";
                        else if (sJJFS.Equals("JJ"))
                            JJYZ = JJYZ + "+JJYZZ_" + sYZTJYZID;
                        else if (sJJFS.Equals("SX"))
                            SXYZ = SXYZ + "*(case when SXYZZ_" + sYZTJYZID + ">=0 then 1/(1-SXYZZ_" + sYZTJYZID + "/100.0) else (1+SXYZZ_" + sYZTJYZID + "/100.0) end)";

                        // Closes the run just emitted and opens the next with this row's target
                        // and method.
                        sYZTJYZID = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                        sJJFS = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                    }
                    // Registers every target seen, so the dicYZZ[strcurYZTJ] lookup in the flag
                    // "0" pass always finds its key.
                    if (!dicYZZ.ContainsKey(sYZTJYZID))
                    {
                        dicYZZ.Add(sYZTJYZID, 0);
                    }
                }
                // Emits the term for the last group, which the loop never closes. Here the SX term
                // is the same sign-dependent case expression used inside the loop. With flag 0 it
                // is replaced below by (1/(1-v/100.0)) or (1+v/100.0).
                if (sJJFS.Equals("JD"))
                    JDYZ = JDYZ + "*(1+JDYZZ_" + sYZTJYZID + "/100.0)";
                else if (sJJFS.Equals("KD"))
                    KDYZ = KDYZ + "/(1-KDYZZ_" + sYZTJYZID + "/100.0)";
                else if (sJJFS.Equals("JJ"))
                    JJYZ = JJYZ + "+JJYZZ_" + sYZTJYZID;
                else if (sJJFS.Equals("SX"))
                    SXYZ = SXYZ + "*(case when SXYZZ_" + sYZTJYZID + ">=0 then 1/(1-SXYZZ_" + sYZTJYZID + "/100.0) else (1+SXYZZ_" + sYZTJYZID + "/100.0) end)";

                // dicXLJBXX must contain XLGGID and XLXHID whenever rows exist. The category
                // lookups below also read XLBZID and DYDJID, and a missing key throws.
                Dictionary<string, string> dicJJXX = GetXXJGIDByXLGGID(dicXLJBXX["XLGGID"], dicXLJBXX["XLXHID"]);
                string ZXJM = dicJJXX["ZXJM"];
                string XXJGID = dicJJXX["XXJGID"];
                string GGZXS = dicJJXX["GGZXS"];
                Dictionary<string, double> dicJGBYZZ0 = new Dictionary<string, double>();
                // Each lookup runs only when its category has at least one item. The others stay
                // empty dictionaries, so the merge loops skip them.
                if (!JDYZ_YZ.Equals(""))
                {
                    dicJGBYZZ0 = GetBasePriceItems(sJGEJGBID);
                }
                Dictionary<string, double> dicJGBYZZ1 = new Dictionary<string, double>();
                if (!KDYZ_YZ.Equals(""))
                {
                    dicJGBYZZ1 = GetPriceItemsByGoodsSpec(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["XLGGID"], dicXLJBXX["XLBZID"], dicXLJBXX["DYDJID"]);
                }
                Dictionary<string, double> dicJGBYZZ3 = new Dictionary<string, double>();
                if (!GCJJFB_YZ.Equals(""))
                {
                    dicJGBYZZ3 = GetPriceItemsByCategory(sJGEJGBID, "", dicXLJBXX["XLXHID"], ZXJM);
                }
                Dictionary<string, double> dicJGBYZZ4 = new Dictionary<string, double>();
                if (!XJ_YZ.Equals(""))
                {
                    dicJGBYZZ4 = GetPriceItemsByGradeAndUnit(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["DYDJID"], XXJGID, ZXJM);
                }
                Dictionary<string, double> dicJGBYZZ5 = new Dictionary<string, double>();
                if (!ZXJS_YZ.Equals(""))
                {
                    dicJGBYZZ5 = GetPriceItemsByGradeAndRate(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["DYDJID"], ZXJM, GGZXS);
                }
                Dictionary<string, double> dicJGBYZZ8 = new Dictionary<string, double>();
                if (!RGSS_YZ.Equals(""))
                {
                    dicJGBYZZ8 = GetPriceItemsWithWeight(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["XLGGID"], dicXLJBXX["XLBZID"], dicXLJBXX["DYDJID"]);
                }
                Dictionary<string, double> dicJGBYZZ9 = new Dictionary<string, double>();
                if (!ZJSG_YZ.Equals(""))
                {
                    dicJGBYZZ9 = GetPriceItemsBySpecAndGrade(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["XLGGID"], dicXLJBXX["DYDJID"]);
                }
                Dictionary<string, double> dicJGBYZZA = new Dictionary<string, double>();
                if (!LCBC_YZ.Equals(""))
                {
                    dicJGBYZZA = GetJGBYZZA(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["XLGGID"], dicXLJBXX["DYDJID"]);
                }
                Dictionary<string, double> dicJGBYZZB = new Dictionary<string, double>();
                if (!LCJJGF_YZ.Equals(""))
                {
                    dicJGBYZZB = GetJGBYZZB(sJGEJGBID, ZXJM);
                }
                Dictionary<string, double> dicJGBYZZC = new Dictionary<string, double>();
                if (!ZMTZ_YZ.Equals(""))
                {
                    dicJGBYZZC = GetJGBYZZC(sJGEJGBID, dicXLJBXX["XLXHID"], dicXLJBXX["DYDJID"], ZXJM);
                }
                // Merged in category order 0, 1, 3, 4, 5, 8, 9, A, B, C. When two lookups return
                // the same key, the first one's value is kept.
                foreach (string sKey in dicJGBYZZ0.Keys)
                {
                    // sJJFS is reused as a scratch key here. Its last method value was already
                    // consumed by the closing term above.
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ0[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZ1.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ1[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZ3.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ3[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZ4.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ4[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZ5.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ5[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZ8.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ8[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZ9.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZ9[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZA.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZA[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZB.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZB[sJJFS]);
                    }
                }
                foreach (string sKey in dicJGBYZZC.Keys)
                {
                    sJJFS = sKey;
                    if (!dicAllYZZ.ContainsKey(sJJFS))
                    {
                        dicAllYZZ.Add(sJJFS, dicJGBYZZC[sJJFS]);
                    }
                }
            }
            // Makes sure keys JZ01 to JZ20 always exist (i=7 pads to "JZ07"). A key missing from
            // the lookups gets -9999 if the table lists it in GetNonStandardPriceItems, otherwise
            // 0.
            Dictionary<string, string> dicFGSYL = XLBJDInfo.GetNonStandardPriceItems(sJGEJGBID);
            for (i = 1; i <= 20; i++)
            {
                if (!dicAllYZZ.ContainsKey("JZ" + i.ToString().PadLeft(2, '0')))
                {
                    if (dicFGSYL.Count > 0 && dicFGSYL.ContainsKey("JZ" + i.ToString().PadLeft(2, '0')))
                        dicAllYZZ.Add("JZ" + i.ToString().PadLeft(2, '0'), -9999);
                    else
                        dicAllYZZ.Add("JZ" + i.ToString().PadLeft(2, '0'), 0);
                }
            }
            string strYZID = "";
            string strcurYZTJ = "";
            // The table's calculation formula text, whose item keys are replaced by their values
            // after the flag check.
            string strJSGS = GetJGBJSGS(sJGEJGBID);
            // Only flag "0" replaces the placeholders with numbers. Any other flag returns
            // formulas still containing JDYZZ_, KDYZZ_, JJYZZ_ and SXYZZ_ names followed by the
            // target id.
            if (flag.Trim().Equals("0"))
            {
                for (i = 0; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {
                    strYZID = dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim();
                    strcurYZTJ = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    // Adds each row's item value into its target's total. For example, rows JZ01=2
                    // and JZ02=3 both aimed at target A give A=5. Items without a value add
                    // nothing.
                    if (dicAllYZZ.ContainsKey(strYZID))
                    {
                        dicYZZ[strcurYZTJ] = dicYZZ[strcurYZTJ] + dicAllYZZ[strYZID];
                    }
                }
                foreach (KeyValuePair<string, double> dic in dicYZZ)
                {
                    // Total 5 for target A turns "*(1+JDYZZ_A/100.0)" into "*(1+5/100.0)". The KD
                    // and JJ placeholders are replaced the same way.
                    JDYZ = JDYZ.Replace("JDYZZ_" + dic.Key, dic.Value.ToString().Trim());
                    KDYZ = KDYZ.Replace("KDYZZ_" + dic.Key, dic.Value.ToString().Trim());
                    JJYZ = JJYZ.Replace("JJYZZ_" + dic.Key, dic.Value.ToString().Trim());
                    string sSXCase = "(case when SXYZZ_" + dic.Key + ">=0 then 1/(1-SXYZZ_" + dic.Key + "/100.0) else (1+SXYZZ_" + dic.Key + "/100.0) end)";
                    // The sign is known now, so the whole case expression collapses. 5 becomes
                    // (1/(1-5/100.0)), and -5 becomes (1+-5/100.0), which is 0.95.
                    if (dic.Value >= 0)
                        SXYZ = SXYZ.Replace(sSXCase, "(1/(1-" + dic.Value.ToString().Trim() + "/100.0))");
                    else
                        SXYZ = SXYZ.Replace(sSXCase, "(1+" + dic.Value.ToString().Trim() + "/100.0)");
                }
            }
            // The result holds the four formulas, every item value as text, the JJFirst flag and
            // the substituted JSGS formula.
            dicReturn.Add("JD", JDYZ);
            dicReturn.Add("KD", KDYZ);
            dicReturn.Add("JJ", JJYZ);
            dicReturn.Add("SX", SXYZ);
            foreach (KeyValuePair<string, double> kp in dicAllYZZ)
            {
                dicReturn.Add(kp.Key, kp.Value.ToString().Trim());
                // Every item key in the calculation formula is replaced by its value, including
                // the JZ defaults of 0 or -9999.
                strJSGS = strJSGS.Replace(kp.Key, kp.Value.ToString().Trim());
            }
            // JJFirst is "1" when JJFirst_JGBYZ reports that the base price is computed before the
            // adjustment terms, and "0" otherwise.
            if (JJFirst_JGBYZ(sJGEJGBID))//先计算基价还是先计算调价标记，早期规则中先计算基价
            {
                dicReturn.Add("JJFirst", "1");
            }
            else
            {
                dicReturn.Add("JJFirst", "0");
            }
            dicReturn.Add("JSGS", strJSGS);
            return dicReturn;
        }

        /// <summary>
        /// 按两个计量单位的换算比例换算数值
        /// </summary>
        /// <param name="sSource"></param>
        /// <param name="sTarget"></param>
        /// <param name="iXSWS"></param>
        /// <param name="sValueA"></param>
        public static void ConvertQuantityUnit(string sSource, string sTarget, Int32 iXSWS, ref string sValueA)
        {

            // Uses the two-argument length ratio. Incompatible units give 0, so the value becomes
            // "0".
            double dHSBL = GetJLDWHSBL_JG(sSource, sTarget);
            // A non-negative iXSWS rounds to that many decimals, while a negative one keeps the
            // full product. Source Km, target M, value "5000" gives ratio 0.001 and "5".
            if (iXSWS >= 0)
            {
                sValueA = Convert.ToString(NumberUtils.RoundX(CMISproConvert.StrToFloat(sValueA) * dHSBL, iXSWS)).Trim();
            }
            else
            {
                sValueA = Convert.ToString(CMISproConvert.StrToFloat(sValueA) * dHSBL).Trim();
            }
        }
        /// <summary>
        /// 标准计量单位和计算的计量单位转换
        /// </summary>
        /// <param name="sJLDW"></param>
        /// <param name="sBJU003"></param>
        /// <returns></returns>
        public static string NormalizeUnit(string sJLDW, string sBJU003)
        {
            // Recognised names become M, Km, T or Kg, in exactly these cases, which callers
            // compare against. Any other non-empty name, such as "卷", is returned unchanged and
            // untrimmed.
            string sJSDW = sJLDW;
            if (sJLDW.Trim().ToUpper().Equals("M") || sJLDW.Trim().Equals("米"))
            {
                sJSDW = "M";
            }
            else if (sJLDW.Trim().ToUpper().Equals("KM") || sJLDW.Trim().Equals("千米"))
            {
                sJSDW = "Km";
            }
            else if (sJLDW.Trim().ToUpper().Equals("T") || sJLDW.Trim().Equals("吨"))
            {
                sJSDW = "T";
            }
            else if (sJLDW.Trim().ToUpper().Equals("KG") || sJLDW.Trim().Equals("千克") || sJLDW.Trim().Equals("公斤"))
            {
                sJSDW = "Kg";
            }
            else if (sJLDW.Trim().Equals(""))
            {
                // With no unit given, sBJU003 stands in: only "米" and "千米" are mapped, and any
                // other value passes through as it is.
                if (sBJU003.Equals("米")) sJSDW = "M";
                else if (sBJU003.Equals("千米")) sJSDW = "Km";
                else sJSDW = sBJU003;
            }
            return sJSDW;
        }

        /// <summary>
        /// Returns the unit recorded on the matching price-table detail row, falling back to
        /// sBJU003 when no row matches.
        /// </summary>
        public static string LoadItemUnit(string sJGBID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJU003, string sBJU018)
        {
            string sJLDW = sBJU003;//如果是空，对于反向投标等有可能出现，就用报价的计量单位代替作为计算计量单位
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            sql.Add("select XLXSJGBMX_JLDW from XLXSJGBMX where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pXLBZID and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJID ");
            sql.ParamByName("pJGBID").Value = sJGBID;
            sql.ParamByName("pXLXHID").Value = sXLXHID;
            sql.ParamByName("pXLGGID").Value = sXLGGID;
            sql.ParamByName("pXLBZID").Value = sXLBZID;
            // An empty DYDJID is sent as a single space, matching rows whose column is NULL
            // through the isnull(...,' ') in the query.
            sql.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
            DataSet ds = dbERP.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Only the first matching row is used. A row with an empty unit returns "" rather
                // than falling back to sBJU003.
                sJLDW = ds.Tables[0].Rows[0]["XLXSJGBMX_JLDW"].ToString().Trim();
                // With sBJU018 "Y", any unit whose upper-case form is in MeterEquivalentUnits is
                // reported as "M".
                if (sBJU018.Equals("Y") && MeterEquivalentUnits.Contains(sJLDW.ToUpper()))
                {
                    sJLDW = "M";
                }
            }
            return sJLDW;
        }

        /// <summary>
        /// 长度计量单位替代：M、Km以外的长度单位，键为单位，值为每个该单位的米数。
        /// 总有“卷”(100米，见XLXSBJD_Edit的长度单位列表与GetBJDCPWJPFYZZ的×100)，调用方据此拼出的in(...)列表不会为空；
        /// 另加系统参数自定义计量单位(XLXSBJPZ_ZDYJLDWS，分号分隔)中以米数命名的单位，如“100米”“500M”
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, double> GetLenJLDWTD()
        {
            Dictionary<string, double> dic = new Dictionary<string, double> { { "卷", 100 } };
            // Each call rebuilds the dictionary and reads the configured unit list again.
            string sZDYJLDWS = GetQuoteConfigByMdId(100860000).CustomMeasureUnits;
            if (string.IsNullOrEmpty(sZDYJLDWS)) return dic;
            foreach (string sJLDW in sZDYJLDWS.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Accepts a number with optional decimals followed by 米, M or m. "500M" maps to
                // 500 and "2.5米" to 2.5, while entries such as "箱" are skipped.
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(sJLDW.Trim(), @"^(\d+(\.\d+)?)\s*(米|M|m)$");
                // Keys are the trimmed text, so "500M" and "500米" are separate entries. Duplicates
                // keep the first value, and "卷" keeps 100.
                if (m.Success && !dic.ContainsKey(sJLDW.Trim()))
                    dic.Add(sJLDW.Trim(), CMISproConvert.StrToFloat(m.Groups[1].Value));
            }
            return dic;
        }

        /// <summary>
        /// 将1KM按照计量单位的不同进行换算成系数
        /// </summary>
        /// <param name="sSource"></param>
        /// <param name="sBJU003"></param>
        /// <returns></returns>
        public static double GetJLDWHSBL_SL(string sSource, string sBJU003)
        {
            //sBJU003大致可以分成三类，KM取整km的，M按照米取整的，其他的不变的，比如千克这种
            //sSource的类型应该只能是m、km、t、kg，那么sBJU003如果是空的话，就直接用sSource代替，如果不是空的，要先判断是m还是km还是其他三种
            double dBlankHS = 1;
            // Both units are normalised against sBJU003. An empty sBJU003 normalises to "", which
            // matches no case below and yields 1.
            string sJSDW = NormalizeUnit(sSource, sBJU003);
            string sSJLDW = NormalizeUnit(sBJU003, sBJU003);
            //还是要引用四川省的计量单位系数，如果存在的话，直接返回，没有那就只能初始化一下
            Dictionary<string, double> dicLENJLDW = GetLenJLDWTD();
            // Km to M gives 1000 and M to Km gives 0.001, the reciprocals of what the two-argument
            // GetJLDWHSBL_JG returns for the same pairs.
            if (sJSDW.ToUpper().Equals("KM") && sSJLDW.ToUpper().Equals("M"))
            {
                dBlankHS = 1000;
            }
            else if (sJSDW.ToUpper().Equals("M") && sSJLDW.ToUpper().Equals("KM"))
            {
                dBlankHS = 0.001;
            }
            // A custom length source overrides the above: "卷" gives 100 toward M and 0.1 toward
            // Km. Weight units and any other pairs stay at 1.
            if (dicLENJLDW.ContainsKey(sJSDW) && sSJLDW.ToUpper().Equals("M"))
            {
                dBlankHS = dicLENJLDW[sJSDW];
            }
            else if (dicLENJLDW.ContainsKey(sJSDW) && sSJLDW.ToUpper().Equals("KM"))
            {
                dBlankHS = 0.001 * dicLENJLDW[sJSDW];
            }
            return dBlankHS;
        }
        /// <summary>
        /// 考虑材料重量之后计量单位转换系数
        /// </summary>
        /// <param name="sSource"></param>
        /// <param name="sTarget"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static double GetJLDWHSBL_JG(string sSource, string sTarget, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // Starts at 0, so any pair not matched below, such as Km to Kg with no recorded
            // weight, returns 0.
            double dBlankHS = 0.0;
            string sJSDW = NormalizeUnit(sSource, sTarget);
            string sSJLDW = NormalizeUnit(sTarget, sTarget);
            double dHZTZL = 0.0;//材料重量
            // The weight is read only when either normalised unit, upper-cased, is found in
            // sJCJLDWList_Weg. Otherwise it stays 0 and all length-weight cases are skipped.
            if (sJCJLDWList_Weg.IndexOf(sJSDW.ToUpper()) >= 0 || sJCJLDWList_Weg.IndexOf(sSJLDW.ToUpper()) >= 0)
            {
                dHZTZL = GetCLZL(sXLXHID, sXLGGID, sXLBZID, sDYDJID, false);
            }
            // With sBJU003 in kilometres, w is taken per Km. For w=500, Km to Kg gives
            // 1/500=0.002, Kg to Km gives 500, M to Kg gives 2, and T to M gives 500/1e6.
            if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
            {
                if (dHZTZL != 0)
                {
                    if (sJSDW.ToUpper().Equals("KM"))
                    {
                        if (sSJLDW.ToUpper().Equals("KG"))
                        {
                            dBlankHS = 1 / dHZTZL;
                        }

                    }
                    if (sJSDW.ToUpper().Equals("M"))
                    {
                        if (sSJLDW.ToUpper().Equals("KG"))
                        {
                            dBlankHS = 1 / dHZTZL * 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KG"))
                    {
                        if (sSJLDW.ToUpper().Equals("KM"))
                        {
                            dBlankHS = dHZTZL;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KM"))
                    {
                        if (sSJLDW.ToUpper().Equals("T"))
                        {
                            dBlankHS = 1 / dHZTZL * 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("M"))
                    {
                        if (sSJLDW.ToUpper().Equals("T"))
                        {
                            dBlankHS = 1 / dHZTZL * 1000 * 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KG"))
                    {
                        if (sSJLDW.ToUpper().Equals("KM"))
                        {
                            dBlankHS = dHZTZL;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("T"))
                    {
                        if (sSJLDW.ToUpper().Equals("KM"))
                        {
                            dBlankHS = dHZTZL / 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KG"))
                    {
                        if (sSJLDW.ToUpper().Equals("M"))
                        {
                            dBlankHS = dHZTZL / 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("T"))
                    {
                        if (sSJLDW.ToUpper().Equals("M"))
                        {
                            dBlankHS = dHZTZL / 1000 / 1000;
                        }
                    }
                }
            }
            else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
            {
                // With sBJU003 in metres the factors shift by 1000. For w=500, M to Kg gives
                // 0.002, Km to Kg gives 0.000002, Kg to Km gives 500000, and Kg to M gives 500.
                if (dHZTZL != 0)
                {
                    if (sJSDW.ToUpper().Equals("KM"))
                    {
                        if (sSJLDW.ToUpper().Equals("KG"))
                        {
                            dBlankHS = 1 / dHZTZL * 0.001;
                        }

                    }
                    if (sJSDW.ToUpper().Equals("M"))
                    {
                        if (sSJLDW.ToUpper().Equals("KG"))
                        {
                            dBlankHS = 1 / dHZTZL;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KG"))
                    {
                        if (sSJLDW.ToUpper().Equals("KM"))
                        {
                            dBlankHS = dHZTZL * 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KM"))
                    {
                        if (sSJLDW.ToUpper().Equals("T"))
                        {
                            dBlankHS = 1 / dHZTZL;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("M"))
                    {
                        if (sSJLDW.ToUpper().Equals("T"))
                        {
                            dBlankHS = 1 / dHZTZL * 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KG"))
                    {
                        if (sSJLDW.ToUpper().Equals("KM"))
                        {
                            dBlankHS = dHZTZL * 1000;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("T"))
                    {
                        if (sSJLDW.ToUpper().Equals("KM"))
                        {
                            dBlankHS = dHZTZL;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("KG"))
                    {
                        if (sSJLDW.ToUpper().Equals("M"))
                        {
                            dBlankHS = dHZTZL;
                        }
                    }
                    if (sJSDW.ToUpper().Equals("T"))
                    {
                        if (sSJLDW.ToUpper().Equals("M"))
                        {
                            dBlankHS = dHZTZL / 1000;
                        }
                    }
                }
            }
            // Same-dimension pairs are set last and do not depend on weight or sBJU003. Km to M
            // gives 0.001, M to Km 1000, T to Kg 0.001, Kg to T 1000, and identical units 1.
            if (sJSDW.ToUpper().Equals("KM"))
            {
                if (sSJLDW.ToUpper().Equals("M"))
                {
                    dBlankHS = 0.001;
                }
            }
            if (sJSDW.ToUpper().Equals("M"))
            {
                if (sSJLDW.ToUpper().Equals("KM"))
                {
                    dBlankHS = 1000;
                }
            }
            if (sJSDW.ToUpper().Equals("M"))
            {
                if (sSJLDW.ToUpper().Equals("M"))
                {
                    dBlankHS = 1;
                }
            }
            if (sJSDW.ToUpper().Equals("KM"))
            {
                if (sSJLDW.ToUpper().Equals("KM"))
                {
                    dBlankHS = 1;
                }
            }
            if (sJSDW.ToUpper().Equals("T"))
            {
                if (sSJLDW.ToUpper().Equals("KG"))
                {
                    dBlankHS = 0.001;
                }
            }
            if (sJSDW.ToUpper().Equals("KG"))
            {
                if (sSJLDW.ToUpper().Equals("T"))
                {
                    dBlankHS = 1000;
                }
            }
            if (sJSDW.ToUpper().Equals("KG"))
            {
                if (sSJLDW.ToUpper().Equals("KG"))
                {
                    dBlankHS = 1;
                }
            }
            if (sJSDW.ToUpper().Equals("T"))
            {
                if (sSJLDW.ToUpper().Equals("T"))
                {
                    dBlankHS = 1;
                }
            }
            // Rounds to 15 decimals to trim floating-point noise from the divisions, such as
            // 1/w*1000.
            dBlankHS = NumberUtils.RoundX(dBlankHS, 15);
            return dBlankHS;
        }
        /// <summary>
        /// 根据里程标准计量单位以及具体工程计量单位计算系数
        /// </summary>
        /// <param name="sSource"></param>
        /// <param name="sTarget"></param>
        /// <returns></returns>
        public static double GetJLDWHSBL_JG(string sSource, string sTarget)
        {
            // Rebuilt on each call, so custom length units from the configuration are honoured
            // here.
            Dictionary<string, double> dicLENJLDW = GetLenJLDWTD();
            double dBlankHS = 1.0;
            string sJSDW = NormalizeUnit(sSource, sTarget);
            string sSJLDW = NormalizeUnit(sTarget, sTarget);
            // If the target is not a length unit, a length source gives 0. Two non-length units
            // give 1 when equal and 0 otherwise, so T to Kg is 0 here.
            if (!(sSJLDW.Equals("Km") || sSJLDW.Equals("M") || dicLENJLDW.ContainsKey(sSJLDW)))
            {
                if (sJSDW.Equals("Km") || sJSDW.Equals("M") || dicLENJLDW.ContainsKey(sJSDW))
                {
                    dBlankHS = 0;
                }
                else
                {
                    if (!sSJLDW.Equals(sJSDW))
                    {
                        dBlankHS = 0;
                    }
                }
            }
            else
            {
                // A length target with a non-length source also gives 0. M to M and Km to Km match
                // no branch below and keep 1.0.
                if (!(sJSDW.Equals("Km") || sJSDW.Equals("M") || dicLENJLDW.ContainsKey(sJSDW)))
                {
                    dBlankHS = 0;
                }
                else if (sJSDW.ToUpper().Equals("KM") && sSJLDW.ToUpper().Equals("M"))
                {
                    // Factors follow the target/source pattern. Km to M gives 0.001, M to Km 1000,
                    // Km to "卷" 0.1, and M to "卷" 100.
                    dBlankHS = 0.001;
                }
                else if (sJSDW.ToUpper().Equals("M") && sSJLDW.ToUpper().Equals("KM"))
                {
                    dBlankHS = 1000;
                }
                else if (sJSDW.ToUpper().Equals("KM") && dicLENJLDW.ContainsKey(sSJLDW))
                {
                    dBlankHS = 0.001 * dicLENJLDW[sSJLDW];
                }
                else if (sJSDW.ToUpper().Equals("M") && dicLENJLDW.ContainsKey(sSJLDW))
                {
                    dBlankHS = dicLENJLDW[sSJLDW];
                }
                else if (dicLENJLDW.ContainsKey(sJSDW) && sSJLDW.ToUpper().Equals("M"))
                {
                    // A custom source uses its reciprocal. "卷" to M gives 0.01, "卷" to Km gives
                    // 10, and "500M" to "卷" gives 100/500=0.2.
                    dBlankHS = 1 / dicLENJLDW[sJSDW];
                }
                else if (dicLENJLDW.ContainsKey(sJSDW) && sSJLDW.ToUpper().Equals("KM"))
                {
                    dBlankHS = 1 / dicLENJLDW[sJSDW] * 1000;
                }
                else if (dicLENJLDW.ContainsKey(sJSDW) && dicLENJLDW.ContainsKey(sSJLDW))
                {
                    dBlankHS = dicLENJLDW[sSJLDW] / dicLENJLDW[sJSDW];
                }
            }
            return dBlankHS;
        }
        /// <summary>
        /// 产品每千米材料重量：审核完成(WPID='ZZZZ')的材料清单 XLXSCLQD_CLZL，没有时为 0。
        /// 清单只按型号、规格、标准、电压等级对应，第五个参数不参与取值
        /// </summary>
        public static double GetCLZL(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, bool bHS)
        {
            // bHS is not passed on, so both overloads return the same value for the same product
            // keys.
            return GetCLZL(sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }

        /// <summary>
        /// sJGBID is not part of the query, so the weight depends only on the four product ids.
        /// </summary>
        public static double GetCLZL(string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sJGBID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" select XLXSCLQD_CLZL from XLXSCLQD ");
            SQL.Add(" where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID and XLXSCLQD_WPID='ZZZZ' ");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLGGID").Value = sXLGGID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            // An empty DYDJID is sent as a single space, as LoadItemUnit does, but compared
            // without isnull.
            SQL.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID;
            DataSet ds = dberp.OpenDataSet(SQL);
            // Takes the first matching row's weight and returns 0 when none exists. Callers treat
            // 0 as "no weight" and skip the length-weight factors.
            if (ds.Tables[0].Rows.Count > 0) return CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSCLQD_CLZL"].ToString()); else return 0;
        }

        /// <summary>
        /// 计量单位为kg、吨时重量操作方式
        /// </summary>
        /// <param name="sBJDJLDW"></param>
        /// <returns></returns>
        public static double GetWeightUnitFactor(string sBJDJLDW)
        {
            string sJLDW = "KG、千克、公斤";
            string sJLDW1 = "T、吨";
            double dCLZLBL = 1;
            // Matching is a substring test on the upper-cased unit, so "kg", "千克" and "G" give 1
            // and "T" or "吨" gives 1000. An empty unit matches the first list at index 0, and any
            // unlisted unit also keeps 1.
            if (sJLDW.IndexOf(sBJDJLDW.ToUpper()) >= 0)
            {
                dCLZLBL = 1;
            }
            else if (sJLDW1.IndexOf(sBJDJLDW.ToUpper()) >= 0)
            {
                dCLZLBL = 1000;
            }
            return dCLZLBL;
        }
    }
    #endregion
}
