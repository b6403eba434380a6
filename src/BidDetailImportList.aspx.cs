/*
 * Sets up a query grid page for imported bid detail rows, and supplies static helpers that rewrite
 * text in the rows of a DataSet. InitGrid reads one XLWBBJDML row for the two IDs and stores its
 * source code in bidSource. From that code it picks which buttons and grid columns show, then
 * applies page-parameter flags, pricing-category settings, extra-column headers, a sequence label
 * and a decimal-place setting. GetFSXH looks up one sequence number for a group. Each static
 * helper loops over table 0 and writes a trimmed, rewritten XLWBBJDMX_BJCP (or XLYSID) back into
 * the same rows, so call order matters: once RemoveChineseText has run, ReplaceCoreWithOne finds
 * no "芯" left.
 */
using System.Data;
using System;
using System.Data.SqlClient;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// Gets its data from two places: the XLWBBJDML row fetched here, and PageParam values. It
        /// writes bidSource, entity.sLMNR and several button and column properties, so it must run
        /// before any code that reads them. The ds result is reused near the end for the sequence
        /// label, so the first query must not be overwritten.
        /// </summary>
        private void InitGrid(string sWBBJDID, string sXLBJDID)
        {
            TDatabase database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder xSQL1 = new SqlBuilder(database);
            xSQL1.Clear();
            xSQL1.Add("select XLWBBJDML_SJLY,XLWBBJDML_FS,XLWBBJDML_FSXH from XLWBBJDML ");
            xSQL1.Add("   where 1=1   ");
            xSQL1.Add("       and XLWBBJDML_WBBJDID=:pWBBJDID ");
            xSQL1.Add("       and XLWBBJDML_BJDID=:pBJDID ");
            xSQL1.ParamByName("pWBBJDID").Value = sWBBJDID;
            xSQL1.ParamByName("pBJDID").Value = sXLBJDID;
            DataSet ds = database.OpenDataSet(xSQL1);
            // With no matching row, bidSource keeps its previous value and every button and the
            // LMNR column stay as they are.
            if (ds.Tables[0].Rows.Count > 0)
            {
                bidSource = ds.Tables[0].Rows[0][0].ToString().Trim();
                if (bidSource.Equals("BJCP"))
                {
                    ImportDetailButton.Visible = true;
                }
                else if (bidSource.Equals("BJTP"))
                {
                    ImportDetailButton.Visible = true;
                    QueryGrid.FindColumnByFieldName("XLWBBJDNR_LMNR").Visible = true;
                    // The builder is cleared and reused for the second query, so both parameters
                    // have to be bound again.
                    xSQL1.Clear();
                    xSQL1.Add("SELECT XLWBBJDLM_LMBH FROM XLWBBJDLM WHERE XLWBBJDLM_ZDLMLX = '1' ");
                    xSQL1.Add("       and XLWBBJDLM_WBBJDID=:pWBBJDID and XLWBBJDLM_BJDID=:pBJDID ");
                    xSQL1.ParamByName("pWBBJDID").Value = sWBBJDID;
                    xSQL1.ParamByName("pBJDID").Value = sXLBJDID;
                    DataSet dsLM = database.OpenDataSet(xSQL1);
                    // Only the first matching XLWBBJDLM row is used; with none, the LMNR column
                    // that was just shown is hidden again.
                    if (dsLM.Tables[0].Rows.Count > 0)
                    {
                        entity.sLMNR = dsLM.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    else
                    {
                        QueryGrid.FindColumnByFieldName("XLWBBJDNR_LMNR").Visible = false;
                    }
                }
                else if (bidSource.Equals("BJWL") || bidSource.Equals("KHWL"))
                {
                    // For BJWL and KHWL sources the adjustment buttons are hidden, and the WLID
                    // column replaces the BJCP column.
                    ProductItemButton.Visible = false;
                    ModelAdjustButton.Visible = false;
                    SpecAdjustButton.Visible = false;
                    StandardDefineButton.Visible = false;

                    ImportDetailButton.Visible = true;
                    BrandSeriesButton.Visible = true;
                    QueryGrid.FindColumnByFieldName("XLWBBJDMX_WLID").Visible = true;
                    QueryGrid.FindColumnByFieldName("XLWBBJDMX_BJCP").Visible = false;
                }
                else if (bidSource.Equals("XSHT"))
                {
                    ImportDetailButton.Visible = false;
                }
            }
            string sBJFLID = PageParam.GetRTrimString("BJFLID");
            // The header is renamed only when the JGBID parameter fails IsJGEJGB. An empty
            // price-basis code falls back to the fixed text before the prefix is added.
            if (!XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID")))
            {
                string sJGBBM = XLBJDUtils.GetPriceBasisCode(sBJFLID);
                if (sJGBBM.Equals(""))
                {
                    sJGBBM = "表价";
                }
                QueryGrid.FindColumnByFieldName("CLQWSC").HeaderText = "无" + sJGBBM;
            }
            // Each of the flags below shows its column only when the parameter is exactly "Y"; any
            // other value, including empty, hides it.
            if (PageParam.GetRTrimString("XSYXJ") == "Y")
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_YXJG").Visible = true;
            else
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_YXJG").Visible = false;
            if (PageParam.GetRTrimString("XSYZ") == "Y")
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_YZ").Visible = true;
            else
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_YZ").Visible = false;
            if (PageParam.GetRTrimString("XSYSCP") == "Y")
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_YSCP").Visible = true;
            else
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_YSCP").Visible = false;
            if (PageParam.GetRTrimString("XSKHWLID") == "Y")
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_KHWLID").Visible = true;
            else
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_KHWLID").Visible = false;
            if (PageParam.GetRTrimString("XSBH") == "Y")
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_FBH").Visible = true;
            else
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_FBH").Visible = false;
            if (PageParam.GetRTrimString("XSCPBJXJ") == "Y")
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_CPBJXJ").Visible = true;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_BJJEXJ").Visible = true;
            }
            else
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_CPBJXJ").Visible = false;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_BJJEXJ").Visible = false;
            }

            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
            // Comparing with "" works only on a non-null string. An empty SimplifiedReportUserId
            // hides the JMBGS column, while a non-blank SimplifiedReportCode still renames its
            // header.
            if (!xBJFLXX.SimplifiedReportUserId.Equals(""))
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_JMBGS").Visible = true;
            }
            else
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_JMBGS").Visible = false;
            }
            if (!string.IsNullOrEmpty(xBJFLXX.SimplifiedReportCode.Trim()))
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_JMBGS").HeaderText = xBJFLXX.SimplifiedReportCode.Trim();
            }
            if (xBJFLXX.ShowHistoryQuote.Equals("Y"))
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_LSJGBBJ").Visible = true;
            }
            else
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_LSJGBBJ").Visible = false;
            }
            // All 20 extra-value columns (suffixes 01 to 20) are hidden first, so only those named
            // by the dictionary below become visible.
            for (int i = 1; i <= 20; i++)
            {
                string sField = string.Format("XLWBBJDMXYZZ_YZZ{0}", i.ToString().PadLeft(2, '0'));
                QueryGrid.FindColumnByFieldName(sField).Visible = false;
            }
            string sBJDID = PageParam.GetRTrimString("BJDID");
            Dictionary<string, string> dicYZZGD = XLWBBJDUtils.GetWBBJDYZZGDLM(sBJDID);
            int iIndex;
            foreach (KeyValuePair<string, string> kvp in dicYZZGD)
            {
                iIndex = XLWBBJDUtils.GetWBBJDYZZIndexByLMKey(kvp.Key);
                // The index is zero-based and the column suffix is one-based with two digits. For
                // example, index 4 maps to XLWBBJDMXYZZ_YZZ05, and index 20 or a negative index is
                // skipped.
                if (iIndex >= 0 && iIndex < 20)
                {
                    string sField = string.Format("XLWBBJDMXYZZ_YZZ{0}", (iIndex + 1).ToString().PadLeft(2, '0'));
                    QueryGrid.FindColumnByFieldName(sField).Visible = true;
                    QueryGrid.FindColumnByFieldName(sField).HeaderText = kvp.Value;
                }
            }
            string sMLFZH;
            string sFSXH;
            // A MLFZH parameter of "0" hides the label. Otherwise the label shows columns 1 and 2
            // of the first query row, such as "【3-2】". With no row, the label is left unchanged.
            if (PageParam.GetRTrimString("MLFZH") == "0")
            {
                SequenceLabel.Visible = false;
            }
            else if (ds.Tables[0].Rows.Count > 0)
            {
                sMLFZH = ds.Tables[0].Rows[0][1].ToString().Trim();
                sFSXH = ds.Tables[0].Rows[0][2].ToString().Trim();
                SequenceLabel.Text = string.Format("【{0}-{1}】", sMLFZH, sFSXH);
                SequenceLabel.Visible = true;
            }
            // An empty option defaults to 5, and the result is clamped to 0..8. The larger of this
            // value and the category's ProductQuoteDecimals wins. For example, option "10" becomes
            // 8, and a category value of 6 keeps 8; with no option (5) and a category value of 6,
            // the grid uses 6.
            int intCPBJXSWS = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (intCPBJXSWS < 0)
                intCPBJXSWS = 0;
            if (intCPBJXSWS > 8)
                intCPBJXSWS = 8;
            QueryGrid.FindColumnByFieldName("XLWBBJDMX_CPBJ").NumberDecimalPlace = CMISproConvert.StrToInt(xBJFLXX.ProductQuoteDecimals) > intCPBJXSWS ? CMISproConvert.StrToInt(xBJFLXX.ProductQuoteDecimals) : intCPBJXSWS;

        }

        /// <summary>
        /// Returns FSXH from the first XLWBBJDML row matching all three keys. It starts at 1, so
        /// with no row the result is 1, and 1 is also passed as StrToInt's fallback argument.
        /// </summary>
        private int GetFSXH(string sWBBJDID, string sMLFZH, string sBJDID)
        {
            int iReturn = 1;
            TDatabase database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder xSQL1 = new SqlBuilder(database);
            xSQL1.Clear();
            xSQL1.Add("select XLWBBJDML_FSXH from XLWBBJDML ");
            xSQL1.Add("   where 1=1   ");
            xSQL1.Add("       and XLWBBJDML_WBBJDID=:pWBBJDID ");
            xSQL1.Add("       and XLWBBJDML_MLFZH=:pMLFZH ");
            xSQL1.Add("       and XLWBBJDML_BJDID=:pBJDID ");
            xSQL1.ParamByName("pWBBJDID").Value = sWBBJDID;
            // MLFZH is bound as a number converted from the string, not as text.
            xSQL1.ParamByName("pMLFZH").Value = CMISproConvert.StrToFloat(sMLFZH);
            xSQL1.ParamByName("pBJDID").Value = sBJDID;

            DataSet ds = database.OpenDataSet(xSQL1);
            if (ds.Tables[0].Rows.Count > 0)
                iReturn = CMISproConvert.StrToInt(ds.Tables[0].Rows[0][0].ToString().Trim(), 1);
            return iReturn;
        }

        #region 特征互添加或替换
        /// <summary>
        /// Each replacement shortens runs of spaces step by step. Four spaces go to three, then
        /// two, then one. The value is trimmed first, so leading and trailing spaces are dropped.
        /// </summary>
        public static void NormalizeSpaces(ref DataSet ds)
        {
            string strBJCP;
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                strBJCP = ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"].ToString().Trim();
                ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"] = strBJCP.Replace("    ", "   ").Replace("   ", "  ").Replace("  ", " ");
            }
        }

        /// <summary>
        /// "mm2" and "MM2" are removed before "mm" and "MM"; in the reverse order, "10mm2" would
        /// leave "102" instead of "10". Mixed case such as "Mm" is untouched.
        /// </summary>
        public static void RemoveMillimeterUnits(ref DataSet ds)
        {
            string strBJCP;
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                strBJCP = ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"].ToString().Trim();
                ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"] = strBJCP.Replace("mm2", "").Replace("mm", "").Replace("MM2", "").Replace("MM", "");
            }
        }

        /// <summary>
        /// Adds a leading "中" when IsChineseCharacter rejects the first character. Then each
        /// Chinese, word-character, Chinese triple is repeatedly collapsed into one "中", and all
        /// remaining characters in the range are deleted. Trace: "A铜B" becomes "中A铜B", then "中B",
        /// then "B". Empty values skip the prefix and stay empty.
        /// </summary>
        public static void RemoveChineseText(ref DataSet ds)
        {
            Regex rChar = new Regex(@"[\u4e00-\u9fa5]");
            Regex rTwoChar = new Regex(@"[\u4e00-\u9fa5][\w][\u4e00-\u9fa5]");

            string strBJCP;
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                strBJCP = ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"].ToString().Trim();

                if (strBJCP.Length > 0)
                {
                    if (!IsChineseCharacter(strBJCP[0]))
                        strBJCP = "中" + strBJCP;
                }

                bool bMatch = true;
                // Repeats until no triple is left, because each replacement can create a new
                // triple with its neighbours. Each pass shortens the string, so the loop ends.
                while (bMatch)
                {
                    if (Regex.IsMatch(strBJCP, @"[\u4e00-\u9fa5][\w][\u4e00-\u9fa5]"))
                    {
                        strBJCP = rTwoChar.Replace(strBJCP, "中");
                    }
                    else
                    {
                        bMatch = false;
                    }
                }

                ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"] = rChar.Replace(strBJCP, "");
            }
        }

        public static void CollapseDashes(ref DataSet ds)
        {
            string strBJCP;
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                strBJCP = ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"].ToString().Trim();
                // A single Replace pass leaves dashes behind in odd-length runs: "a---b" becomes
                // "a--b" after one pass and "a-b" after the second.
                while (strBJCP.Contains("--"))
                {
                    strBJCP = strBJCP.Replace("--", "-");
                }

                // Both the ASCII colon and the full-width colon are stripped after the dashes are
                // collapsed.
                ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"] = strBJCP.Replace(":", "").Replace("：", "");
            }
        }

        public static void ReplaceCoreWithOne(ref DataSet ds)
        {
            string strBJCP;
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                strBJCP = ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"].ToString().Trim();
                // Every "芯" becomes "*1", so "3芯" turns into "3*1".
                ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"] = strBJCP.Replace("芯", "*1");
            }
        }

        /// <summary>
        /// Fills XLWBBJDMX_XLYSID only for rows where it is blank. A row takes the value of the
        /// first dictionary key found anywhere in its trimmed BJCP text, in the dictionary's
        /// enumeration order. Rows that already have an ID, or that match no key, are left
        /// unchanged.
        /// </summary>
        public static void AssignXlysByKeyword(ref DataSet ds)
        {
            string strBJCP;
            string strYSID = "";
            Dictionary<string, string> dicXLYS = GetdicXLYS();
            for (int iRow = 0; iRow < ds.Tables[0].Rows.Count; iRow++)
            {
                bool bXGBJ = false;
                strBJCP = ds.Tables[0].Rows[iRow]["XLWBBJDMX_BJCP"].ToString().Trim();
                strYSID = ds.Tables[0].Rows[iRow]["XLWBBJDMX_XLYSID"].ToString().Trim();
                if (strYSID.Equals(""))
                {
                    foreach (string sKey in dicXLYS.Keys)
                    {
                        if (strBJCP.Contains(sKey))
                        {
                            strYSID = dicXLYS[sKey];
                            bXGBJ = true;
                            break;
                        }
                    }
                }
                // The write happens only when a key matched, so a blank ID with no match stays as
                // it was stored.
                if (bXGBJ)
                    ds.Tables[0].Rows[iRow]["XLWBBJDMX_XLYSID"] = strYSID;
            }
        }
        #endregion

    }
}
