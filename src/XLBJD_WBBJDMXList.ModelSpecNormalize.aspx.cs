/*
 * Cleans up imported bid-detail rows held in the first table of a DataSet, rewriting the
 * specification column XLWBBJDMX_XLGGID and the model column XLWBBJDMX_XLXHID in place, row by
 * row. Most model-code methods skip rows whose trimmed model code is in lstBJXHList, and they use
 * Replace_Left so that only a leading prefix is rewritten. Several rules overlap or undo each
 * other (NH- to N- and N- to NH-; WDZ- to WDZC- and WDZ- to WDZB-), so the result depends on which
 * ones a caller runs and in what order. Other members read the DBERP database for replacement
 * rules, mapping updates and name lookups, and collect values from checked QueryGrid rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_PUBLIC;
using System.Text.RegularExpressions;
using BraraRia.N_MODEL.DataBase;
using BraraRia.N_MODEL.Page.Tree;
using System.Globalization;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// 替换"E"、"PE"为"1*"，并合并截面相同的项
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeSpecifications(ref System.Data.DataSet ds)
        {
            string sXLGGID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                // Only rows containing an uppercase E are touched; every other row keeps its
                // stored value as is, surrounding spaces included.
                if (sXLGGID.Contains("E"))
                {
                    // The two-character forms are replaced before the bare ones, so "PE*" becomes
                    // "1*" rather than "P1*"; a bare E or PE with no separator after it becomes
                    // "1*", so "3*95+E50" turns into "3*95+1*50".
                    string sXLGGIDTemp = sXLGGID.Replace("PE*", "1*").Replace("PE×", "1×").Replace("E*", "1*").Replace("E×", "1×").Replace("PE", "1*").Replace("E", "1*");
                    string[] AllArray = sXLGGIDTemp.Split('+');

                    // A specification without '+' has nothing to merge and is stored in its
                    // replaced form.
                    if (AllArray.Length > 1)
                    {
                        #region 不规则输入处理规则名称

                        bool boolIsGZ = true; //('*'相除)
                        bool boolIsGZ1 = true;//'×'相除
                        // Each part must split into exactly two pieces on one separator for
                        // merging to apply. For example, "3*95+1*50" passes for '*' but not for
                        // '×', and an empty part from "++" fails both checks.
                        for (int j = 0; j < AllArray.Length; j++)
                        {
                            if (AllArray[j].Split('*').Length != 2)
                            {
                                boolIsGZ = false;
                            }
                            if (AllArray[j].Split('×').Length != 2)
                            {
                                boolIsGZ1 = false;
                            }
                        }

                        //'处理规则内容
                        if ((boolIsGZ) || (boolIsGZ1))
                        {
                            // When both flags hold, which only happens if parts contain both
                            // separators once each, the '*' branch is the one used.
                            string sXLGGIDMerged = "";
                            // Only neighbouring parts are merged. The merged value is written to
                            // position j, so it is compared again with the next part, and a run of
                            // equal cross-sections collapses into one entry.
                            for (int j = 1; j < AllArray.Length; j++)
                            {    // 处理Like '0+1+2+3' 等执行配货能直接出的情况
                                if (boolIsGZ)
                                {
                                    // The cross-section after the separator is compared as trimmed
                                    // text, so "95" and "95.0" are treated as different sections.
                                    if (AllArray[j].Split('*')[1].Trim().Equals(AllArray[j - 1].Split('*')[1].Trim()))
                                    {
                                        // Worked example: "3*95+E*95" becomes "3*95+1*95"; at j=1
                                        // both sections are "95", so AllArray[1] becomes (1+3)
                                        // followed by "*95", giving "4*95", and AllArray[0] is
                                        // blanked.
                                        AllArray[j] = (CMISproConvert.StrToFloat(AllArray[j].Split('*')[0].Trim()) + CMISproConvert.StrToFloat(AllArray[j - 1].Split('*')[0].Trim())).ToString() + "*" + AllArray[j].Split('*')[1].Trim();
                                        AllArray[j - 1] = "";
                                    }
                                }
                                else if (boolIsGZ1)
                                {
                                    if (AllArray[j].Split('×')[1].Trim().Equals(AllArray[j - 1].Split('×')[1].Trim()))
                                    {
                                        AllArray[j] = (CMISproConvert.StrToFloat(AllArray[j].Split('×')[0].Trim()) + CMISproConvert.StrToFloat(AllArray[j - 1].Split('×')[0].Trim())).ToString() + "×" + AllArray[j].Split('×')[1].Trim();
                                        AllArray[j - 1] = "";
                                    }
                                }
                            }

                            // The parts blanked by merging are dropped here, and the rest are
                            // joined again with '+', so "4*95" is stored for the example above.
                            for (int j = 0; j < AllArray.Length; j++)
                            {
                                if (!AllArray[j].Trim().Equals(""))
                                    sXLGGIDMerged += AllArray[j].Trim() + "+";
                            }

                            sXLGGIDMerged = sXLGGIDMerged.TrimEnd('+');
                            ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = sXLGGIDMerged;
                        }
                        else
                        {
                            // Irregular input, such as parts like "3*95*2" or "3", is stored with
                            // the E and PE replacements only.
                            ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = sXLGGIDTemp;
                        }
                        #endregion

                    }
                    else
                    {
                        ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = sXLGGIDTemp;
                    }
                }
            }
        }


        /// <summary>
        /// 去除规格中的空格
        /// </summary>
        /// <param name="ds"></param>
        public static void RemoveSpecificationSpaces(ref System.Data.DataSet ds)
        {
            string sXLGGID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                // The final single-space replacement removes every ordinary space, so "3 × 95"
                // becomes "3×95"; tabs and full-width spaces inside the text are kept.
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = sXLGGID.Replace("   ", "").Replace("  ", "").Replace(" ", "");
            }
        }

        /// <summary>
        /// 替换"（"为"(","）"为")"
        /// </summary>
        /// <param name="ds"></param>
        public static void FullWidthBracketsToAscii(ref System.Data.DataSet ds)
        {
            string sXLGGID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                // Turns full-width parentheses into ASCII ones, so later steps that compare the
                // text see one form only.
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = sXLGGID.Replace("（", "(").Replace("）", ")");
            }
        }

        /// <summary>
        /// 替换"芯"为"*1"
        /// </summary>
        /// <param name="ds"></param>
        public static void ReplaceXinWithMultiplier(ref System.Data.DataSet ds)
        {
            string sXLGGID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                // Every occurrence is replaced, so "4芯25" becomes "4*125" and "4芯" becomes "4*1".
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = sXLGGID.Replace("芯", "*1");
            }
        }


        /// <summary>
        /// 替换'NH-'为'N-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeNhPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                // The exclusion check is an exact, case-sensitive match on the trimmed code. Each
                // call to Replace_Left handles one casing, and once one of them has matched, the
                // prefix is "N-" and the later calls find nothing to change.
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(Replace_Left(Replace_Left(sXLXHID, "NH-", "N-"), "nh-", "N-"), "nH-", "N-"), "Nh-", "N-");
            }
        }

        /// <summary>
        /// 替换'ZR-'为'ZC-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                // If this runs before NormalizeZrAPrefix, "ZR-A-YJV" becomes "ZC-A-YJV" and the
                // later "ZR-A-" rule no longer matches.
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(Replace_Left(Replace_Left(sXLXHID, "ZR-", "ZC-"), "zr-", "ZC-"), "zR-", "ZC-"), "Zr-", "ZC-");
            }
        }

        /// <summary>
        /// 替换'ZN-'为'ZCN-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZnPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(Replace_Left(Replace_Left(sXLXHID, "ZN-", "ZCN-"), "zn-", "ZCN-"), "zN-", "ZCN-"), "Zn-", "ZCN-");
            }
        }

        /// <summary>
        /// 替换'WDZ-'为'WDZC-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeWdzPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                // Only the all-uppercase and all-lowercase spellings are handled, so "Wdz-YJV"
                // stays as it is; "WDZN-" does not start with "WDZ-" and is left to
                // NormalizeWdznPrefix.
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "WDZ-", "WDZC-"), "wdz-", "WDZC-");
            }
        }

        /// <summary>
        /// 替换'WDZN-'为'WDZCN-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeWdznPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "WDZN-", "WDZCN-"), "wdzn-", "WDZCN-");
            }
        }


        /// <summary>
        /// 替换"   "为""
        /// </summary>
        /// <param name="ds"></param>
        public static void RemoveModelCodeSpaces(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                // Same space removal as for specifications, but rows listed in lstBJXHList keep
                // their value untouched and untrimmed.
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = sXLXHID.Replace("   ", "").Replace("  ", "").Replace(" ", "");
            }
        }

        /// <summary>
        /// 去除型号中的汉字
        /// </summary>
        /// <param name="ds"></param>
        public static void ReplaceChineseCharacters(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            // Matches one character in the CJK Unified Ideographs range U+4E00 to U+9FA5.
            Regex rgx = new Regex("[\u4e00-\u9fa5]");
            // Matches one such ideograph, then any word character, then another ideograph. In
            // .NET, \w also matches ideographs, so three ideographs in a row also match.
            Regex rgx1 = new Regex("[\u4e00-\u9fa5][\\w][\u4e00-\u9fa5]");
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                {
                    // A leading "中" is added when the code does not start with a letter-like
                    // character. A single character in front of Chinese text, as in "A类YJV", can
                    // then be removed by the loop: "中A类YJV" becomes "中YJV".
                    if (sXLXHID.Length > 0)
                    {
                        if (!IsChineseCharacter(sXLXHID[0]))
                            sXLXHID = "中" + sXLXHID;
                    }
                    bool isOk = true;
                    // Each replacement turns three characters into one, so the string gets shorter
                    // every pass and the loop ends. For example, "阻燃A类YJV" becomes "阻中YJV" and
                    // then stops matching.
                    while (isOk)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(sXLXHID, "[\u4e00-\u9fa5][\\w][\u4e00-\u9fa5]"))
                        {
                            // A single word character between two ideographs is treated as part of
                            // the Chinese text and is removed along with it, which a plain
                            // ideograph removal would not do.
                            sXLXHID = rgx1.Replace(sXLXHID, "中");
                        }
                        else
                        {
                            isOk = false;
                        }
                    }
                    // Removes every remaining ideograph, including the prepended "中". "阻燃A类YJV" is
                    // stored as "YJV", and an empty code stays empty.
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = rgx.Replace(sXLXHID, "");
                }
            }
        }

        /// <summary>
        /// 通过对照表替换
        /// </summary>
        /// <param name="ds"></param>
        public static void MapModelCodes(ref System.Data.DataSet ds, Dictionary<string, string> modelCodeMap)
        {
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // The lookup key is the trimmed, uppercased code, so the map only works when its
                // keys are uppercase. No exclusion list applies here, and unmatched rows keep
                // their value.
                if (modelCodeMap.ContainsKey(ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim().ToUpper()))
                {
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = modelCodeMap[ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim().ToUpper()];
                }
            }
        }

        /// <summary>
        /// 替换'NH-'为'ZCN-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeNhToZcn(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(Replace_Left(Replace_Left(sXLXHID, "NH-", "ZCN-"), "nh-", "ZCN-"), "nH-", "ZCN-"), "Nh-", "ZCN-");
            }
        }

        /// <summary>
        /// 替换'ZRC-'为'ZC-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrcPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZRC-", "ZC-"), "zrc-", "ZC-");
            }
        }

        /// <summary>
        /// 替换'ZRB-'为'ZB-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrbPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZRB-", "ZB-"), "zrb-", "ZB-");
            }
        }


        /// <summary>
        /// 替换'ZRA-'为'ZA-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZraPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZRA-", "ZA-"), "zra-", "ZA-");
            }
        }

        /// <summary>
        /// 替换'ZRN-'为'ZCN-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrnPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZRN-", "ZCN-"), "zrn-", "ZCN-");
            }
        }

        /// <summary>
        /// 替换'ZRNH-'为'ZCN-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrnhPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZRNH-", "ZCN-"), "zrnh-", "ZCN-");
            }
        }

        /// <summary>
        /// 替换'WDZ-'为'WDZB-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeWdzToWdzb(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "WDZ-", "WDZB-"), "wdz-", "WDZB-");
            }
        }

        /// <summary>
        /// 替换'WDZC-'为'WDZB-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeWdzcToWdzb(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "WDZC-", "WDZB-"), "wdzc-", "WDZB-");
            }
        }

        /// <summary>
        /// 替换'N-'为'NH-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeNPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "N-", "NH-"), "n-", "NH-");
            }
        }

        /// <summary>
        /// 替换'ZR-A-'为'ZA-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrAPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZR-A-", "ZA-"), "zr-a-", "ZA-");
            }
        }

        /// <summary>
        /// 替换'ZR-B-'为'ZB-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrBPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZR-B-", "ZB-"), "zr-b-", "ZB-");
            }
        }

        /// <summary>
        /// 替换'ZR-C-'为'ZC-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeZrCPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "ZR-C-", "ZC-"), "zr-c-", "ZC-");
            }
        }

        /// <summary>
        /// 替换'WD-'为'WDZC-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeWdPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "WD-", "WDZC-"), "wd-", "WDZC-");
            }
        }



        /// <summary>
        /// 替换'NHA-'为'ZAN-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeNhaPrefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "NHA-", "ZAN-"), "nha-", "ZAN-");
            }
        }

        /// <summary>
        /// 替换'WDZB2-'为'WDZA-'
        /// </summary>
        /// <param name="ds"></param>
        public static void NormalizeWdzb2Prefix(List<string> lstBJXHList, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (!lstBJXHList.Contains(sXLXHID))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, "WDZB2-", "WDZA-"), "wdzb2-", "WDZA-");
            }
        }



        /// <summary>
        /// Reads one before-and-after prefix pair from XLXHTHGZ and applies it as a leading
        /// replacement to every model code not in lstBJXHList.
        /// </summary>
        public static void ApplyDatabaseModelMapping(List<string> lstBJXHList, string sANXX, ref System.Data.DataSet ds)
        {
            string sXLXHID = "";


            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add(" SELECT XLXHTHGZ_THQ,XLXHTHGZ_THH FROM XLXHTHGZ WHERE XLXHTHGZ_XH=:pXH ");
            // The rule number is taken from sANXX with the letter "N" removed and converted to an
            // integer through CMISproConvert.StrToInt.
            SQL.ParamByName("pXH").Value = CMISproConvert.StrToInt(sANXX.Replace("N", ""), 0);
            DataSet ds2 = dberp.OpenDataSet(SQL);
            // When no rule row exists, the DataSet is left unchanged; when several exist, only the
            // first returned row is used.
            if (ds2.Tables[0].Rows.Count > 0)
            {
                string aa = ds2.Tables[0].Rows[0]["XLXHTHGZ_THQ"].ToString().Trim();
                string bb = ds2.Tables[0].Rows[0]["XLXHTHGZ_THH"].ToString().Trim();

                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    sXLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                    // Both the stored prefix and its lowercase form are tried, so mixed-case input
                    // is not rewritten. An empty prefix matches at index 0 in Replace_Left, which
                    // then puts bb in front of the whole code.
                    if (!lstBJXHList.Contains(sXLXHID))
                        ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = Replace_Left(Replace_Left(sXLXHID, aa, bb), aa.ToLower(), bb);
                }
            }

        }


        /// <summary>
        /// Opens the model-replacement dialog for the current bid. It passes the import row
        /// numbers, both bid IDs and the client ID of btnCallBack as page parameters.
        /// </summary>
        private void TZXH_7_Page(string sDRHHList)
        {
            this.wbBjdId = this.txtWBBJDID.Text.Trim();
            // An empty SELBJDID parameter is replaced by a single space before it is stored and
            // passed on.
            this.sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");
            TPageParams PageParams = new TPageParams();
            PageParams.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_XHTHList.aspx";
            PageParams.Title = "型号替换";
            PageParams.AddExtString("DRHHList", sDRHHList);
            PageParams.AddString("WBBJDID", this.wbBjdId);
            PageParams.AddString("SELBJDID", this.sSELBJDID);
            PageParams.AddString("btnCallBack", this.btnCallBack.ClientID);
            OpenDialog(PageParams);
        }

        /// <summary>
        /// 通过对照表替换
        /// </summary>
        /// <param name="ds"></param>
        public static void TZXH_7_SQL(TDatabase dberp, SqlBuilder SQL, string sWBBJDID, string sSELBJDID, string sDRHHList)
        {
            SQL.Clear();

            string sSQL = "";

            // The source query joins each detail row to the mapping table XLWBBJDXHDZB on the
            // uppercased model code, with a null code treated as ' '. Rows with no mapping, or a
            // blank mapping, are filtered out, so only mapped rows in the given bid and import-row
            // set are updated.
            sSQL = @"   merge into XLWBBJDMX tar 
    using (
            SELECT XLWBBJDXHDZB_XLXHID,XLWBBJDMX_DRHH,XLWBBJDMX_WBBJDID,XLWBBJDMX_BJDID FROM XLWBBJDMX 
	        LEFT JOIN XLWBBJDXHDZB  ON UPPER(XLWBBJDXHDZB_WBXLXHID) =UPPER(ISNULL(XLWBBJDMX_XLXHID,' '))
	        WHERE XLWBBJDMX_WBBJDID = :pWBBJDID AND isnull(XLWBBJDXHDZB_WBXLXHID,' ') <> ' ' and XLWBBJDMX_BJDID = :pBJDID 
            and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDRHHList) + @"
        ) sor
        on(
            tar.XLWBBJDMX_DRHH =sor.XLWBBJDMX_DRHH 
            AND tar.XLWBBJDMX_WBBJDID =sor.XLWBBJDMX_WBBJDID 
            AND tar.XLWBBJDMX_BJDID =sor.XLWBBJDMX_BJDID 
        )
        when matched then update set tar.XLWBBJDMX_XLXHID = sor.XLWBBJDXHDZB_XLXHID ";
            SQL.Add(sSQL);


            // The target rows are found by the combination of import row number, bid ID and
            // selected bid ID, so both IDs must match the ones used in the source query.
            SQL.ParamByName("pWBBJDID").Value = sWBBJDID;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            // The spec-code sync runs only after the merge has executed, so it sees the remapped
            // model codes of this bid.
            dberp.ExecSQL(SQL);




            //同步型号规则表
            XLBJDUtils.SyncSpecCodesFromQuote(dberp, CMISproSessionManager.GetCurrentSession(), sWBBJDID);
        }


        /// <summary>
        /// Returns "ID|type name" for the first XLBZ row with the given ID, or an empty string when
        /// there is none.
        /// </summary>
        private string GetBZMC(String sXLBZID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Clear();
            SQL.Add(" select XLBZ_XLBZID,XLBZ_XLBZLXMC from XLBZ ");
            SQL.Add(" where 1=1 and XLBZ_XLBZID=:pXLBZ_XLBZID  order by XLBZ_XLBZID");

            SQL.ParamByName("pXLBZ_XLBZID").Value = sXLBZID;

            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["XLBZ_XLBZID"].ToString().Trim() + "|" + ds.Tables[0].Rows[0]["XLBZ_XLBZLXMC"].ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns "ID|name" from XLYSB in the same "ID|name" form, or an empty string when the ID
        /// is not found.
        /// </summary>
        private string GetXLYS(String sXLYSID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Clear();
            SQL.Add(" select XLYSB_XLYSID,XLYSB_XLYSMC from XLYSB ");
            SQL.Add(" where 1=1 and XLYSB_XLYSID=:pXLYSB_XLYSID  order by XLYSB_XSXH,XLYSB_XLYSID ");

            SQL.ParamByName("pXLYSB_XLYSID").Value = sXLYSID;

            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["XLYSB_XLYSID"].ToString().Trim() + "|" + ds.Tables[0].Rows[0]["XLYSB_XLYSMC"].ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Orders longer strings first when used as a sort comparison. For "ABC" and "AB", y.Length
        /// 2 compared with 3 gives -1, so "ABC" sorts before "AB".
        /// </summary>
        private static int CompareStringLength(string x, string y)
        {
            return (y.Length.CompareTo(x.Length));
        }

        /// <summary>
        /// Accepts any character in the OtherLetter category, which covers Han ideographs but also
        /// kana and other caseless scripts. It also accepts private-use characters and single
        /// surrogate halves.
        /// </summary>
        public static bool IsChineseCharacter(char c)
        {
            switch (CharUnicodeInfo.GetUnicodeCategory(c))
            {
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.PrivateUse:
                case UnicodeCategory.Surrogate:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Every part of the pattern is optional, so "", "+", "." and "-." also count as numeric,
        /// while "1e5" and "1,000" do not.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
        }


        /// <summary>
        /// Appends to whatever the caller passed in rather than starting empty. Checked rows with
        /// blank row numbers are skipped, and duplicates are kept.
        /// </summary>
        private void QueryGrid_Checked(ref string sDRHHList)
        {
            string sDRHH;
            foreach (GridViewRow r in this.QueryGrid.NewRows)
            {
                if (this.QueryGrid.RowIsChecked(r))
                {
                    sDRHH = this.QueryGrid.GetValueByFieldName("XLWBBJDMX_DRHH", r).Trim();
                    if (!sDRHH.Equals(""))
                    {
                        sDRHHList += sDRHH + ",";
                    }
                }
            }
            // Only the trailing comma is removed, so rows 3 and 7 give "3,7", the form TZXH_7_SQL
            // and the dialog receive.
            sDRHHList = sDRHHList.TrimEnd(',');
        }

        /// <summary>
        /// Adds each distinct, non-empty specification of the checked rows to the caller's list,
        /// keeping values already in it.
        /// </summary>
        private void QueryGrid_CheckedXLGGIDList(ref List<string> lstXLGGIDList)
        {
            string sXLGGID;
            foreach (GridViewRow r in this.QueryGrid.NewRows)
            {
                if (this.QueryGrid.RowIsChecked(r))
                {
                    // '*' is converted to '×' before the duplicate check, so "3*95" and "3×95" are
                    // added once, in the '×' form.
                    sXLGGID = this.QueryGrid.GetValueByFieldName("XLWBBJDMX_XLGGID", r).Trim().Replace("*", "×");
                    if (!sXLGGID.Equals("") && !lstXLGGIDList.Contains(sXLGGID))
                    {
                        lstXLGGIDList.Add(sXLGGID);
                    }
                }
            }
        }

        /// <summary>
        /// 获取系统属性
        /// </summary>
        /// <returns></returns>
        public static DataSet GetXLWBBJDANXX(string sANXX)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            // Filters on XLWBBJDANXX_ANLX with the given value and returns every match ordered by
            // XLWBBJDANXX_XSSX; an unknown value yields an empty table.
            SQL.Add("select XLWBBJDANXX_ANLX,XLWBBJDANXX_ANXX,XLWBBJDANXX_XSSX ");
            SQL.Add("   from XLWBBJDANXX  ");
            SQL.Add("  where XLWBBJDANXX_ANLX=:pANLX ");
            SQL.Add("   order by XLWBBJDANXX_XSSX ");
            SQL.ParamByName("pANLX").Value = sANXX;
            DataSet ds = dberp.OpenDataSet(SQL);
            return ds;
        }



        /// <summary>
        /// Replaces oldValue only when allValue starts with it, and leaves any later occurrences
        /// alone. For example, ("NH-YJV", "NH-", "N-") gives "N-YJV", while ("YJV-NH-", "NH-",
        /// "N-") is returned unchanged.
        /// </summary>
        public static string Replace_Left(string allValue, string oldValue, string newValue)
        {
            // The start test is case-sensitive, which is why callers chain one call per casing
            // they want to handle.
            if (allValue.IndexOf(oldValue) == 0)
            {
                // When the whole value equals the prefix, the result is just newValue, the same
                // text the substring branch would build.
                if (allValue.Equals(oldValue))
                    return newValue;
                else
                {
                    int oldValue_length = oldValue.Length;
                    string aaa = allValue.Substring(oldValue_length);
                    return newValue + aaa;
                }
            }
            return allValue;
        }
    }
}
