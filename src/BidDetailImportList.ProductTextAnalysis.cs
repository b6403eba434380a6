/*
 * Splits the free-text product cell XLWBBJDMX_BJCP of each row in ds.Tables[0] into the
 * XLWBBJDMX_XLXHID, XLWBBJDMX_XLGGID and voltage (DYDJID) columns, writing results back into the
 * DataSet passed by ref. Analysis_Common infers the split from commas, spaces and dashes and
 * accepts a split once its leading part is a known XLXHID or ends with an entry of the shared
 * deviceSuffixList; if no split is accepted, it falls back to fixed layouts. Analysis_GWCP and
 * Analysis_BYDCP instead read positional fields chosen by a rule code and resolve voltage text
 * through a special list, a replacement map and the known-voltage list, in that order. GWCP finds
 * specs through the dictionary that GetGGJG builds from XLGGB. NormalizeSpecialVoltage is a
 * separate pass that rewrites AC10kV voltages according to whether the row's XLXHID is flagged
 * P3JK in XLXHB, refreshing the shared voltageIdList first.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL.Grid;
using BraraRia.N_CONTROL.Web.UI.WebControls;
using BraraRia.N_CONTROL.Web.UI;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Context;
using BraraRia.N_MISPRO.Config;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW.Core.Context;
using BraraRia.N_WORKFLOW.Core.Event;
using BraraRia.N_WORKFLOW.Core.State;
using BraraRia.N_WORKFLOW.Core.Models;
using BraraRia.N_WORKFLOW.Core.Flow;
using Newtonsoft.Json;
using BraraRia.N_MISPRO.Res;
namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 销量网报报价单明细_列表页面
    /// </summary>

    public partial class BidDetailImportList : OperationBase
    {
        #region Analysis_Common()

        /// <summary>
        /// Works row by row. For each row it normalizes the BJCP text, tries split strategies
        /// chosen by which separators the text contains, and stops trying once bAnalysisTo is set.
        /// Whatever sXLXHID, sXLGGID and sDYDJID hold at the end is written back. Most lookups
        /// upper-case the text first, so a list entry matches only in that upper-case form. The
        /// per-row variables are reloaded from the row's own columns, so a part that no strategy
        /// reassigns is written back with its imported value.
        /// </summary>
        private void Analysis_Common(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {
            bool bAnalysisTo = false;
            bool bFlag = false;
            string sCP = "";
            string isDYDJIDSplit = "";
            string sXLXHID = "";
            string sXLGGID = "";
            string sDYDJID = "";
            string sProtTemStr = "";
            // Defaults to "Y". With "Y", a known XLXHID is enough to accept a split. With any
            // other value, acceptance goes through the device-suffix test instead. "N" also merges
            // a middle segment without V into the spec in the space-and-dash path.
            string bSplitXLGGID = "Y";

            // GetOption is called with the same arguments for the test and for the assignment; an
            // empty result keeps the default.
            if (!GetOption(100860043, "BJU042").Equals(""))
            {
                bSplitXLGGID = GetOption(100860043, "BJU042");
            }
            
            for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
            {
                // Reset for every row. Once it is true, the later strategies and the final
                // fallback are skipped for that row.
                bAnalysisTo = false;
                
                // ToString on a DBNull cell yields an empty string. Only lowercase v is
                // upper-cased here, so every later search for 'V' also sees a typed v. K stays as
                // typed until a voltage segment is extracted, and only then is it lowered to k.
                // Stripping edge dashes keeps a trailing dash from leaving an empty text after the
                // last dash.
                sCP = ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCP"].ToString().Trim().Replace('v', 'V').TrimStart('-').TrimEnd('-');
                // sCP is passed by ref, so every later test works on whatever RecoverCPXX leaves
                // in it rather than on the raw cell text.
                RecoverCPXX(ref sCP);
                // These start from the row's current column values and are written back unchanged
                // if no strategy reassigns them.
                sXLXHID = ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"].ToString().Trim();

                sXLGGID = ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"].ToString().Trim();
                sDYDJID = ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"].ToString().Trim();

                // Blank product text skips the row. Because continue bypasses the write-back, all
                // of the row's columns keep their imported values.
                if (sCP.Trim().Equals(""))
                {
                    continue;
                }

                // Comma layout. Both the ASCII comma and the full-width comma count here, and the
                // full-width one is converted so that IndexOf(',') finds either.
                if (sCP.Contains(",") || sCP.Contains("，"))
                {
                    sCP = sCP.Replace('，', ',');
                    // Taken only when the text before the first comma contains a dash after its
                    // first character; a comma at index 0 gives an empty prefix and fails the
                    // test. Otherwise nothing is set in the comma branch, and the row goes on to
                    // the fallback at the end.
                    if (sCP.Substring(0, sCP.IndexOf(',')).IndexOf("-") > 0 && sCP.IndexOf(',') > 0)
                    {
                        // Example: "AB-10KV,95" gives the prefix "AB-10KV", sXLXHID "AB" (up to
                        // the last dash), sDYDJID "10KV" lowered to "10kV", and sXLGGID "95".
                        // Replace removes every occurrence of sXLXHID from the prefix, not only
                        // the leading one.
                        sDYDJID = sCP.Substring(0, sCP.IndexOf(','));
                        sXLXHID = sDYDJID.Substring(0, sDYDJID.LastIndexOf('-'));
                        string sTemp01 = (sDYDJID.Replace(sXLXHID, "").Trim());
                        sTemp01 = sTemp01.TrimStart('-');
                        sTemp01 = sTemp01.TrimEnd('-');
                        sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');

                        sXLGGID = sCP.Substring(sCP.IndexOf(',') + 1, sCP.Length - sCP.IndexOf(',') - 1);
                        // Accepted only when the upper-cased XLXHID is known and the voltage,
                        // compared as-is with its lowered k, is in lstDYDJID.
                        if (!sXLXHID.Equals("") && !bAnalysisTo)
                        {
                            if (lstXLXHID.Contains(sXLXHID.ToUpper()) && lstDYDJID.Contains(sDYDJID))
                            {
                                bAnalysisTo = true;
                            }
                        }

                        // The comma prefix was not accepted, so the whole text, commas included,
                        // is retried with the space or dash split used for comma-free text. The
                        // comma-derived sXLGGID survives unless one of these splits overwrites it.
                        if (!bAnalysisTo)
                        {
                            if (sCP.Contains(" "))
                            {
                                // Splits at the last space only when the text has a single space
                                // or its part before the last space is already a known XLXHID.
                                // With several spaces and an unknown prefix, nothing changes here.
                                if (sCP.IndexOf(" ") == sCP.LastIndexOf(' ') || lstXLXHID.Contains(sCP.Substring(0, sCP.LastIndexOf(' '))))
                                {
                                    // The split is skipped only when the text's sole space sits at
                                    // index 0, which would give an empty XLXHID.
                                    if (sCP.IndexOf(" ") > 0 || sCP.LastIndexOf(' ') > 0)
                                    {
                                        // Example: "AB 3*95" becomes sXLXHID "AB" and sXLGGID
                                        // "3*95".
                                        sXLXHID = sCP.Substring(0, sCP.LastIndexOf(' '));
                                        sXLGGID = sCP.Substring(sCP.LastIndexOf(' ') + 1, sCP.Length - sCP.LastIndexOf(' ') - 1);
                                        if (!bAnalysisTo)
                                        {
                                            // If the XLXHID is known and bSplitXLGGID is "Y",
                                            // acceptance also needs a spec without V, so a
                                            // right-hand part that still carries a voltage is
                                            // rejected, and the suffix test is not tried. In every
                                            // other case, the suffix test decides.
                                            if (lstXLXHID.Contains(sXLXHID.ToUpper()) && bSplitXLGGID.Equals("Y"))
                                            {
                                                if (!sXLXHID.Equals(""))
                                                {
                                                    if (!sXLGGID.ToUpper().Contains("V") && !sXLGGID.ToUpper().Contains("KV"))
                                                    {
                                                        bAnalysisTo = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Accepts when sXLXHID ends with any entry of
                                                // deviceSuffixList. In this comma sub-path, the spec
                                                // is not checked for V.
                                                String tempStr = "";
                                                for (int i = 0; i < deviceSuffixList.Count; i++)
                                                {
                                                    tempStr = deviceSuffixList[i];
                                                    if (sXLXHID.EndsWith(tempStr))
                                                    {
                                                        bAnalysisTo = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No space: split at the last dash. With no dash at all, sXLXHID
                                // and sXLGGID keep the values the comma split gave them.
                                if (sCP.Contains("-"))
                                {
                                    sXLXHID = sCP.Substring(0, sCP.LastIndexOf('-'));
                                    sXLGGID = sCP.Substring(sCP.LastIndexOf('-') + 1, sCP.Length - sCP.LastIndexOf('-') - 1);
                                }
                                if (!bAnalysisTo)
                                {
                                    // Same acceptance as the space case, but without the V test on
                                    // the spec.
                                    if (lstXLXHID.Contains(sXLXHID.ToUpper()) && bSplitXLGGID.Equals("Y"))
                                    {
                                        if (!sXLXHID.Equals(""))
                                        {
                                            bAnalysisTo = true;
                                        }
                                    }
                                    else
                                    {
                                        String tempStr = "";
                                        for (int i = 0; i < deviceSuffixList.Count; i++)
                                        {
                                            tempStr = deviceSuffixList[i];
                                            if (sXLXHID.EndsWith(tempStr))
                                            {
                                                bAnalysisTo = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (sCP.Contains(" "))
                {
                    // No comma, at least one space. The first attempt is the last-space split, the
                    // same as the comma sub-path, except that the suffix test below also requires
                    // a spec without V.
                    if (sCP.IndexOf(" ") == sCP.LastIndexOf(' ') || lstXLXHID.Contains(sCP.Substring(0, sCP.LastIndexOf(' '))))
                    {
                        if (sCP.IndexOf(" ") > 0 || sCP.LastIndexOf(' ') > 0)
                        {
                            sXLXHID = sCP.Substring(0, sCP.LastIndexOf(' '));
                            sXLGGID = sCP.Substring(sCP.LastIndexOf(' ') + 1, sCP.Length - sCP.LastIndexOf(' ') - 1);
                            if (!bAnalysisTo)
                            {
                                if (lstXLXHID.Contains(sXLXHID.ToUpper()) && bSplitXLGGID.Equals("Y"))
                                {
                                    if (!sXLXHID.Equals(""))
                                    {
                                        if (!sXLGGID.ToUpper().Contains("V") && !sXLGGID.ToUpper().Contains("KV"))
                                        {
                                            bAnalysisTo = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // A suffix match is accepted only with a spec that has no V.
                                    // Otherwise scanning continues, and because the remaining
                                    // suffixes repeat the same spec test, the row stays
                                    // unaccepted.
                                    String tempStr = "";
                                    for (int i = 0; i < deviceSuffixList.Count; i++)
                                    {
                                        tempStr = deviceSuffixList[i];
                                        if (sXLXHID.EndsWith(tempStr))
                                        {
                                            if (!sXLGGID.ToUpper().Contains("V") && !sXLGGID.ToUpper().Contains("KV"))
                                            {
                                                bAnalysisTo = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The last-space split was rejected, so the code looks for a voltage segment.
                    // With both a space and a dash present, it uses the dash walk; with spaces
                    // only, it tries a three-part space layout.
                    if (!bAnalysisTo)
                    {
                        if (sCP.Contains(" ") && sCP.Contains("-"))
                        {
                            sProtTemStr = sCP;
                            //替换规格
                            sProtTemStr = sProtTemStr.Replace('v', 'V');
                            int intIndex_Temp = 0;
                            // Dash walk: each pass drops the text up to and including the next
                            // dash. From the second pass on, the loop stops when the remaining
                            // text has a V before its next dash and the character before that V,
                            // or before a K/k that precedes the V, is a digit. If no segment
                            // qualifies, the loop ends with the text after the last dash. Because
                            // of this, the leading segment always stays with the XLXHID.
                            while (sProtTemStr.IndexOf('-') >= 0)
                            {
                                if ((intIndex_Temp != 0) && (sProtTemStr.IndexOf('V') >= 0) && (sProtTemStr.IndexOf('V') < sProtTemStr.IndexOf('-')))
                                {
                                    if (sProtTemStr.IndexOf('V') >= 1)
                                    {
                                        // Takes the character to the left of V, stepping one
                                        // further left past K or k. A K at index 0 leaves an empty
                                        // string, which counts as no digit.
                                        isDYDJIDSplit = sProtTemStr.Substring(sProtTemStr.IndexOf('V') - 1, 1);
                                        if (isDYDJIDSplit.Equals("K") || isDYDJIDSplit.Equals("k"))
                                        {
                                            if (sProtTemStr.IndexOf('V') - 2 < 0)
                                            {
                                                isDYDJIDSplit = "";
                                            }
                                            else
                                            {
                                                isDYDJIDSplit = sProtTemStr.Substring(sProtTemStr.IndexOf('V') - 2, 1);
                                            }
                                        }
                                        // isDYDJIDSplit holds at most one character, so this loop
                                        // is only a digit test.
                                        char[] chars = isDYDJIDSplit.ToCharArray();
                                        int isDYDJIDSplitResult = 0;
                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            if ((chars[i] >= '0') && (chars[i] <= '9'))
                                            {
                                                isDYDJIDSplitResult = 1;
                                                break;
                                            }
                                        }
                                        if (1 == isDYDJIDSplitResult)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // intIndex_Temp adds up dash offsets only so that the first pass
                                // can be told apart from later ones; it is nonzero once a dash
                                // past index 0 has been consumed.
                                intIndex_Temp += sProtTemStr.IndexOf('-');
                                sProtTemStr = sProtTemStr.Substring(sProtTemStr.IndexOf('-') + 1, sProtTemStr.Length - sProtTemStr.IndexOf('-') - 1);
                            }
                            // Example: "AB-CD-10KV 3*95" walks on to "10KV 3*95", because the V in
                            // "CD-10KV" lies after the next dash. This gives sXLXHID "AB-CD", then
                            // sDYDJID "10kV" and sXLGGID "3*95". With "AB-10KV-CD 3*95", the walk
                            // stops at "10KV-CD 3*95" because a 0 precedes the K, giving "AB" and
                            // "10kV-CD". Replace removes every copy of the remainder before
                            // trailing dashes are trimmed.
                            string sTemp = sCP.Replace(sProtTemStr, "");
                            sXLXHID = sTemp.TrimEnd('-');
                            // If the remainder has no space, only sXLXHID changes; the voltage and
                            // spec keep their earlier values.
                            if (sProtTemStr.Contains(" "))
                            {
                                string sTemp01 = sProtTemStr.Substring(0, sProtTemStr.IndexOf(' '));
                                sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                                sXLGGID = sProtTemStr.Substring(sProtTemStr.IndexOf(' ') + 1, sProtTemStr.Length - sProtTemStr.IndexOf(' ') - 1);
                                // When bSplitXLGGID is "N" and the part before the space has no V,
                                // that part is treated as spec text. For example, the remainder
                                // "CD 95" gives sXLGGID "CD95" and an empty sDYDJID.
                                if (bSplitXLGGID.Equals("N") && !sDYDJID.Contains("V"))
                                {
                                    sXLGGID = sDYDJID + sXLGGID;
                                    sDYDJID = "";
                                }
                            }
                        }
                        else
                        {
                            // Spaces only, at least two, with the first past index 0. XLXHID is
                            // the text before the first space, DYDJID is the text between the
                            // first and last spaces, and XLGGID is everything after the first
                            // space. Example: "AB 10KV 95" gives "AB", "10kV" and "10KV 95".
                            if (sCP.IndexOf(" ") != sCP.LastIndexOf(' ') && sCP.IndexOf(" ") > 0 && sCP.LastIndexOf(' ') > 0)
                            {
                                sDYDJID = sCP.Substring(0, sCP.LastIndexOf(' '));
                                sXLXHID = sDYDJID.Substring(0, sDYDJID.IndexOf(' '));
                                string sTemp01 = (sDYDJID.Replace(sXLXHID, "")).Trim();
                                sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                                sXLGGID = sCP.Substring(sCP.IndexOf(' ') + 1, sCP.Length - sCP.IndexOf(' ') - 1);
                            }
                        }
                    }
                    // Acceptance is checked again on whatever XLXHID the voltage search left.
                    // Unlike the first attempt, no V test applies to the spec here.
                    if (!bAnalysisTo)
                    {
                        if (lstXLXHID.Contains(sXLXHID.ToUpper()) && bSplitXLGGID.Equals("Y"))
                        {
                            if (!sXLXHID.Equals(""))
                            {
                                bAnalysisTo = true;
                            }
                        }
                        else
                        {
                            String tempStr = "";
                            for (int i = 0; i < deviceSuffixList.Count; i++)
                            {
                                tempStr = deviceSuffixList[i];
                                if (sXLXHID.EndsWith(tempStr))
                                {
                                    bAnalysisTo = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No comma and no space: first split at the last dash. For example,
                    // "AB-10KV-95" gives sXLXHID "AB-10KV" and sXLGGID "95". Without any dash,
                    // both keep the row's original values.
                    if (sCP.Contains("-"))
                    {
                        sXLXHID = sCP.Substring(0, sCP.LastIndexOf('-'));
                        sXLGGID = sCP.Substring(sCP.LastIndexOf('-') + 1, sCP.Length - sCP.LastIndexOf('-') - 1);
                    }
                    // A known XLXHID with "Y" accepts; otherwise the suffix test decides. Neither
                    // checks the spec.
                    if (!bAnalysisTo)
                    {
                        if (lstXLXHID.Contains(sXLXHID.ToUpper()) && bSplitXLGGID.Equals("Y"))
                        {
                            if (!sXLXHID.Equals(""))
                            {
                                bAnalysisTo = true;
                            }
                        }
                        else
                        {
                            String tempStr = "";
                            for (int i = 0; i < deviceSuffixList.Count; i++)
                            {
                                tempStr = deviceSuffixList[i];
                                if (sXLXHID.EndsWith(tempStr))
                                {
                                    bAnalysisTo = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!bAnalysisTo)
                    {
                        //根据多横线符号“-”拆分
                        if (sCP.IndexOf('-') != sCP.LastIndexOf('-'))
                        {
                            // Two or more dashes, and the last-dash split was not accepted. The
                            // same dash walk is run to find a voltage segment. For "AB-10KV-95",
                            // the walk stops at "10KV-95" because a 0 precedes the K, so sXLXHID
                            // becomes "AB", sDYDJID "10kV" and sXLGGID "95".
                            sProtTemStr = sCP;
                            //替换规格
                            sProtTemStr = sProtTemStr.Replace('v', 'V');
                            int intIndex_Temp = 0;
                            // Same stopping rule as the space-and-dash walk. Here the remainder is
                            // later divided at its last dash instead of at a space.
                            while (sProtTemStr.IndexOf('-') >= 0)
                            {
                                if ((intIndex_Temp != 0) && (sProtTemStr.IndexOf('V') >= 0) && (sProtTemStr.IndexOf('V') < sProtTemStr.IndexOf('-')))
                                {
                                    if (sProtTemStr.IndexOf('V') >= 1)
                                    {
                                        isDYDJIDSplit = sProtTemStr.Substring(sProtTemStr.IndexOf('V') - 1, 1);
                                        if (isDYDJIDSplit.Equals("K") || isDYDJIDSplit.Equals("k"))
                                        {
                                            if (sProtTemStr.IndexOf('V') - 2 < 0)
                                            {
                                                isDYDJIDSplit = "";
                                            }
                                            else
                                            {
                                                isDYDJIDSplit = sProtTemStr.Substring(sProtTemStr.IndexOf('V') - 2, 1);
                                            }
                                        }
                                        char[] chars = isDYDJIDSplit.ToCharArray();
                                        int isDYDJIDSplitResult = 0;
                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            if ((chars[i] >= '0') && (chars[i] <= '9'))
                                            {
                                                isDYDJIDSplitResult = 1;
                                                break;
                                            }
                                        }
                                        if (1 == isDYDJIDSplitResult)
                                        {
                                            break;
                                        }
                                    }
                                }
                                intIndex_Temp += sProtTemStr.IndexOf('-');
                                sProtTemStr = sProtTemStr.Substring(sProtTemStr.IndexOf('-') + 1, sProtTemStr.Length - sProtTemStr.IndexOf('-') - 1);
                            }
                            string sTemp = sCP.Replace(sProtTemStr, "");
                            sXLXHID = sTemp.TrimEnd('-');
                            // Within the remainder, the voltage is everything up to its last dash
                            // and the spec is what follows. If the walk ran off the end, the
                            // remainder has no dash, and only sXLXHID changes, to the text before
                            // the last segment.
                            if (sProtTemStr.Contains("-"))
                            {
                                string sTemp01 = sProtTemStr.Substring(0, sProtTemStr.LastIndexOf('-'));
                                sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                                sXLGGID = sProtTemStr.Substring(sProtTemStr.LastIndexOf('-') + 1, sProtTemStr.Length - sProtTemStr.LastIndexOf('-') - 1);
                            }
                        }
                    }

                    // Only the outcome matters here. The values already set are written back
                    // whether or not this succeeds, unless the fallback below replaces them.
                    if (!bAnalysisTo)
                    {
                        if (lstXLXHID.Contains(sXLXHID.ToUpper()) && bSplitXLGGID.Equals("Y"))
                        {
                            if (!sXLXHID.Equals(""))
                            {
                                bAnalysisTo = true;
                            }
                        }
                        else
                        {
                            String tempStr = "";
                            for (int i = 0; i < deviceSuffixList.Count; i++)
                            {
                                tempStr = deviceSuffixList[i];
                                if (sXLXHID.EndsWith(tempStr))
                                {
                                    bAnalysisTo = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Fallback for any row still unaccepted, including comma rows whose prefix had no
                // inner dash. It reads a fixed layout from sCP, overwriting the attempts above.
                // Texts with a space and texts without one are handled separately, and each case
                // first probes for a voltage segment to set bFlag.
                if (!bAnalysisTo)
                {
                    if (sCP.IndexOf(' ') >= 0)
                    {
                        string sTemp_XLGGID = sCP;
                        bFlag = false;
                        int intIndex_Temp = 0;
                        //替换规格
                        if (sTemp_XLGGID.IndexOf('V') >= 0)
                        {
                            // Spaces become dashes only for this probe, so a voltage set off by
                            // spaces is found by the same dash walk. The probe runs only when sCP
                            // contains an upper-case V.
                            sTemp_XLGGID = sTemp_XLGGID.Replace(' ', '-');
                            intIndex_Temp = 0;
                            while (sTemp_XLGGID.IndexOf('-') >= 0)
                            {
                                // This probe requires V after index 0 rather than at or after it.
                                // Only bFlag is taken from it; the walk is repeated below on the
                                // unaltered text.
                                if ((intIndex_Temp != 0) && (sTemp_XLGGID.IndexOf('V') > 0) && (sTemp_XLGGID.IndexOf('V') < sTemp_XLGGID.IndexOf('-')))
                                {
                                    if (sTemp_XLGGID.IndexOf('V') >= 1)
                                    {
                                        isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 1, 1);
                                        if (isDYDJIDSplit.Equals("K") || isDYDJIDSplit.Equals("k"))
                                        {
                                            if (sTemp_XLGGID.IndexOf('V') - 2 < 0)
                                            {
                                                isDYDJIDSplit = "";
                                            }
                                            else
                                            {
                                                isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 2, 1);
                                            }
                                        }
                                        char[] chars = isDYDJIDSplit.ToCharArray();
                                        int isDYDJIDSplitResult = 0;
                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            if ((chars[i] >= '0') && (chars[i] <= '9'))
                                            {
                                                isDYDJIDSplitResult = 1;
                                                break;
                                            }
                                        }
                                        if (1 == isDYDJIDSplitResult)
                                        {
                                            bFlag = true;
                                            break;
                                        }
                                    }
                                }
                                intIndex_Temp += sTemp_XLGGID.IndexOf('-');
                                sTemp_XLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('-') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.IndexOf('-') - 1);
                            }
                        }

                        // A voltage segment was found. The walk is repeated on sCP with its spaces
                        // kept, so the remainder is cut only at real dashes.
                        if (bFlag)
                        {
                            sTemp_XLGGID = sCP;
                            intIndex_Temp = 0;
                            while (sTemp_XLGGID.IndexOf('-') >= 0)
                            {
                                if ((intIndex_Temp != 0) && (sTemp_XLGGID.IndexOf('V') > 0) && (sTemp_XLGGID.IndexOf('V') < sTemp_XLGGID.IndexOf('-')))
                                {
                                    if (sTemp_XLGGID.IndexOf('V') >= 1)
                                    {
                                        isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 1, 1);
                                        if (isDYDJIDSplit.Equals("K") || isDYDJIDSplit.Equals("k"))
                                        {
                                            if (sTemp_XLGGID.IndexOf('V') - 2 < 0)
                                            {
                                                isDYDJIDSplit = "";
                                            }
                                            else
                                            {
                                                isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 2, 1);
                                            }
                                        }
                                        char[] chars = isDYDJIDSplit.ToCharArray();
                                        int isDYDJIDSplitResult = 0;
                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            if ((chars[i] >= '0') && (chars[i] <= '9'))
                                            {
                                                isDYDJIDSplitResult = 1;
                                                break;
                                            }
                                        }
                                        if (1 == isDYDJIDSplitResult)
                                        {
                                            break;
                                        }
                                    }
                                }
                                intIndex_Temp += sTemp_XLGGID.IndexOf('-');
                                sTemp_XLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('-') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.IndexOf('-') - 1);
                            }

                            // With two or more spaces, the space layout wins: the text before the
                            // first space is XLXHID, the text between the first and last spaces is
                            // the voltage, and the last word is the spec. When "AB 10KV 95"
                            // reaches this point, it gives "AB", "10kV" and "95".
                            if (sCP.IndexOf(" ") != sCP.LastIndexOf(' ') && sCP.IndexOf(" ") > 0 && sCP.LastIndexOf(' ') > 0)
                            {
                                sDYDJID = sCP.Substring(0, sCP.LastIndexOf(' '));
                                sXLXHID = sDYDJID.Substring(0, sDYDJID.IndexOf(' '));
                                string sTemp01 = (sDYDJID.Replace(sXLXHID, "")).Trim();
                                sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                                sXLGGID = sCP.Substring(sCP.LastIndexOf(' ') + 1, sCP.Length - sCP.LastIndexOf(' ') - 1);
                            }
                            else
                            {
                                // Single space: XLXHID is sCP minus the walk's remainder, with
                                // trailing dashes trimmed. A space in the remainder separates the
                                // voltage (before the last space) from the spec.
                                string sOther = sCP.Replace(sTemp_XLGGID, "");
                                sXLXHID = sOther.TrimEnd('-');

                                if (sTemp_XLGGID.Contains(" "))
                                {
                                    string sTemp01 = sTemp_XLGGID.Substring(0, sTemp_XLGGID.LastIndexOf(' '));
                                    sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                                    sXLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.LastIndexOf(' ') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.LastIndexOf(' ') - 1);
                                }
                            }
                        }
                        else
                        {
                            // No voltage segment was detected. A voltage in the final word is
                            // never detected, because the walk only tests text that comes before a
                            // following dash.
                            if (sCP.IndexOf(" ") != sCP.LastIndexOf(' ') && sCP.IndexOf(" ") > 0 && sCP.LastIndexOf(' ') > 0)
                            {
                                if (lstXLXHID.Contains(sCP.Substring(0, sCP.LastIndexOf(' '))))
                                {
                                    sXLXHID = sCP.Substring(0, sCP.LastIndexOf(' '));
                                    sXLGGID = sCP.Substring(sCP.LastIndexOf(' ') + 1, sCP.Length - sCP.LastIndexOf(' ') - 1);
                                }
                                // With two or more spaces, the layout is read as XLXHID, spec,
                                // voltage. Example: "AB 3*95 10KV" gives sXLXHID "AB", sXLGGID
                                // "3*95" (between the first and last spaces) and sDYDJID "10kV"
                                // from the last word.
                                sXLGGID = sCP.Substring(0, sCP.LastIndexOf(' '));
                                sXLXHID = sXLGGID.Substring(0, sXLGGID.IndexOf(' '));
                                sXLGGID = (sXLGGID.Replace(sXLXHID, "")).Trim();
                                string sTemp01 = sCP.Substring(sCP.LastIndexOf(' ') + 1, sCP.Length - sCP.LastIndexOf(' ') - 1);
                                sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                            }
                            else
                            {
                                // A single space: plain split at that space, so "AB 95" gives "AB"
                                // and "95", while sDYDJID keeps its value.
                                sXLXHID = sCP.Substring(0, sCP.IndexOf(' '));
                                sXLGGID = sCP.Substring(sCP.IndexOf(' ') + 1, sCP.Length - sCP.IndexOf(' ') - 1);
                            }
                        }
                    }
                    else
                    {
                        // No space anywhere. The dash walk probes for a voltage segment, and only
                        // when sCP contains an upper-case V.
                        bFlag = false;
                        string sTemp_XLGGID = sCP;
                        int intIndex_Temp = 0;
                        if (sTemp_XLGGID.IndexOf('V') >= 0)
                        {
                            intIndex_Temp = 0;
                            while (sTemp_XLGGID.IndexOf('-') >= 0)
                            {
                                if ((intIndex_Temp != 0) && (sTemp_XLGGID.IndexOf('V') >= 0) && (sTemp_XLGGID.IndexOf('V') < sTemp_XLGGID.IndexOf('-')))
                                {
                                    if (sTemp_XLGGID.IndexOf('V') >= 1)
                                    {
                                        isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 1, 1);
                                        if (isDYDJIDSplit.Equals("K") || isDYDJIDSplit.Equals("k"))
                                        {
                                            if (sTemp_XLGGID.IndexOf('V') - 2 < 0)
                                            {
                                                isDYDJIDSplit = "";
                                            }
                                            else
                                            {
                                                isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 2, 1);
                                            }
                                        }
                                        char[] chars = isDYDJIDSplit.ToCharArray();
                                        int isDYDJIDSplitResult = 0;
                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            if ((chars[i] >= '0') && (chars[i] <= '9'))
                                            {
                                                isDYDJIDSplitResult = 1;
                                                break;
                                            }
                                        }
                                        if (1 == isDYDJIDSplitResult)
                                        {
                                            bFlag = true;
                                            break;
                                        }
                                    }
                                }
                                intIndex_Temp += sTemp_XLGGID.IndexOf('-');
                                sTemp_XLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('-') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.IndexOf('-') - 1);
                            }
                        }

                        // Found: the walk is repeated to get the remainder that starts at the
                        // voltage segment. Unlike the other paths, voltage and spec are split at
                        // the remainder's first dash. For example, "AB-10KV-3-95" gives "AB",
                        // "10kV" and "3-95".
                        if (bFlag)
                        {
                            sTemp_XLGGID = sCP;
                            intIndex_Temp = 0;
                            while (sTemp_XLGGID.IndexOf('-') >= 0)
                            {
                                if ((intIndex_Temp != 0) && (sTemp_XLGGID.IndexOf('V') >= 0) && (sTemp_XLGGID.IndexOf('V') < sTemp_XLGGID.IndexOf('-')))
                                {
                                    if (sTemp_XLGGID.IndexOf('V') >= 1)
                                    {
                                        isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 1, 1);
                                        if (isDYDJIDSplit.Equals("K") || isDYDJIDSplit.Equals("k"))
                                        {
                                            if (sTemp_XLGGID.IndexOf('V') - 2 < 0)
                                            {
                                                isDYDJIDSplit = "";
                                            }
                                            else
                                            {
                                                isDYDJIDSplit = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('V') - 2, 1);
                                            }
                                        }
                                        char[] chars = isDYDJIDSplit.ToCharArray();
                                        int isDYDJIDSplitResult = 0;
                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            if ((chars[i] >= '0') && (chars[i] <= '9'))
                                            {
                                                isDYDJIDSplitResult = 1;
                                                break;
                                            }
                                        }
                                        if (1 == isDYDJIDSplitResult)
                                        {
                                            break;
                                        }
                                    }
                                }
                                intIndex_Temp += sTemp_XLGGID.IndexOf('-');
                                sTemp_XLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('-') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.IndexOf('-') - 1);
                            }

                            // XLXHID is whatever precedes the remainder, with the joining dashes
                            // trimmed.
                            string sOther = sCP.Replace(sTemp_XLGGID, "");
                            sXLXHID = sOther.TrimEnd('-');

                            if (sTemp_XLGGID.Contains("-"))
                            {
                                string sTemp01 = sTemp_XLGGID.Substring(0, sTemp_XLGGID.IndexOf('-'));
                                sDYDJID = sTemp01.Replace('K', 'k').Replace('v', 'V');
                                sXLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('-') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.IndexOf('-') - 1);
                            }
                        }
                        else
                        {
                            // No voltage segment: every dash is consumed, so the spec is the text
                            // after the last dash and XLXHID is everything before it. With no dash
                            // at all, Replace empties the whole text, so "ABC" gives an empty
                            // sXLXHID and sXLGGID "ABC".
                            sTemp_XLGGID = sCP;
                            intIndex_Temp = 0;
                            while (sTemp_XLGGID.IndexOf('-') >= 0)
                            {
                                intIndex_Temp += sTemp_XLGGID.IndexOf('-');
                                sTemp_XLGGID = sTemp_XLGGID.Substring(sTemp_XLGGID.IndexOf('-') + 1, sTemp_XLGGID.Length - sTemp_XLGGID.IndexOf('-') - 1);
                            }
                            // Replace removes every copy of the tail, so text matching the tail
                            // earlier in sCP is removed as well.
                            string sOther = sCP.Replace(sTemp_XLGGID, "");
                            sXLXHID = sOther.TrimEnd('-');

                            sXLGGID = sTemp_XLGGID;
                        }
                    }
                }

                ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"] = sXLXHID;
                // Mode "A" turns every x, X and * in the spec into ×. Mode "B" turns x, X and ×
                // into *. Any other mode leaves the spec as parsed. Upper-casing x first lets a
                // single X-to-* step cover both cases before the final replacement.
                if (multiplySignMode.Equals("A"))
                {
                    sXLGGID = sXLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    sXLGGID = sXLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"] = sXLGGID;
                // BJCPDYDJID always receives the parsed voltage text. DYDJID is overwritten only
                // when the upper-cased text is a known voltage, and the stored value keeps its
                // parsed casing, such as "10kV".
                ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCPDYDJID"] = sDYDJID;
                if (lstDYDJID.Contains(sDYDJID.ToUpper()))
                    ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sDYDJID;
            }
        }

        #endregion Analysis_Common()

        #region Analysis_GWCP()

        /// <summary>
        /// 分析数据-根据导入规则
        /// </summary>
        /// <param name="ds"></param>
        private void Analysis_GWCP(ref DataSet ds, String sDRGZ, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {
            // RemoveChineseText runs on the whole DataSet before any field is split. sDRGZ selects
            // one of four positional layouts, and any other code leaves the rows unchanged. In
            // every layout, field 0 is not read, a row with too few fields is skipped, and only
            // the columns a layout reads are written. The list parameters serve only as the last
            // voltage check.
            RemoveChineseText(ref ds);
            Dictionary<string, string> dicGGJG = new Dictionary<string, string>();
            // Replacement map keyed by upper-cased voltage text; it is the second choice when
            // resolving a voltage.
            Dictionary<string, string> dicTHDYDJ = XLWBBJDUtils.GetDYDJTH();
            if (sDRGZ.Equals("GWGZ1"))
            {
                // Keys are "DTJMZHID|XXJGID" from XLGGB. Fields 3 and 4 are joined the same way to
                // look up an XLGGID.
                GetGGJG(ref dicGGJG);
                for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
                {
                    //规则1.商品代码,电压等级,标准规格,设计排次,制造排次
                    string sBJCP = ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCP"].ToString().Trim().Replace('v', 'V').TrimStart('-').TrimEnd('-');
                    // Full-width commas become ASCII before splitting. Empty fields stay in the
                    // array, so positions hold even when a field is blank.
                    string[] arrSplitString = sBJCP.Replace('，', ',').Split(',');
                    // Fewer than five fields leaves the row as it was.
                    if (arrSplitString.Length >= 5)
                    {
                        string sSPDM = arrSplitString[1].Trim();
                        // A blank model field becomes a single space rather than an empty string.
                        string sJXLX = arrSplitString[2].Trim().Equals("") ? " " : arrSplitString[2].Trim();
                        string sGGDC = arrSplitString[3].Trim();
                        string sLXGG = arrSplitString[4].Trim();

                        //更新电压等级
                        if (XLWBBJDUtils.sTSDYDJIDList.Contains("," + sSPDM.Trim().ToUpper() + ","))
                        {//特殊电压等级
                            // Voltage precedence: the special list is a comma-delimited string, so
                            // wrapping the upper-cased code in commas matches whole tokens only.
                            // Next comes the replacement map, then the known list, which stores
                            // the code as typed. If none of them match, DYDJID keeps its value.
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sSPDM.ToUpper();
                        }
                        else if (dicTHDYDJ.ContainsKey(sSPDM.ToUpper()))
                        {//电压等级替换
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = dicTHDYDJ[sSPDM.ToUpper()];
                        }
                        else if (lstDYDJID.Contains(sSPDM.ToUpper()))
                        {
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sSPDM;
                        }

                        //更新规格
                        if (dicGGJG.ContainsKey(sGGDC + "|" + sLXGG))
                        {
                            // Without a match, the spec column keeps its imported value.
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"] = dicGGJG[sGGDC + "|" + sLXGG];
                        }

                        //更新型线
                        if (arrSplitString.Length >= 6)
                        {
                            // Field 5 is added to the model with a dash, and only if non-empty,
                            // when the model ends in a digit; otherwise it is appended directly.
                            // Field 6, when non-empty, is prefixed with a dash. Example:
                            // "P,10KV,AB1,3,95,C,D" gives "D-AB1-C"; with model "AB" instead, it
                            // gives "D-ABC".
                            Boolean blReg = Regex.IsMatch(sJXLX, @"\d$");
                            if (blReg)
                            {
                                if (!arrSplitString[5].Trim().Equals(""))
                                    sJXLX = sJXLX + "-" + arrSplitString[5].Trim();
                            }
                            else
                            {
                                sJXLX = sJXLX + arrSplitString[5].Trim();
                            }

                            if (arrSplitString.Length >= 7)
                            {
                                if (!arrSplitString[6].Trim().Equals(""))
                                    sJXLX = arrSplitString[6].Trim() + "-" + sJXLX;
                            }
                        }
                        // Written for every row with at least five fields, even when fields 5 and
                        // 6 are absent.
                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"] = sJXLX;
                    }
                }
            }
            else if (sDRGZ.Equals("GWGZ2"))
            {
                //规则2.商品代码,标准规格,设计排次,制造排次
                GetGGJG(ref dicGGJG);
                // Rule 2 leaves the voltage untouched. Field 1 is the model, fields 3 and 4 form
                // the spec key, and field 2 is not read. Field 5 is prefixed and field 6 appended,
                // the reverse of rule 1. The variables live outside the loop but are reassigned
                // for every row with enough fields.
                string sJXLX = "";
                string sGGDC = "";
                string sLXGG = "";
                for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
                {
                    string sBJCP = ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCP"].ToString().Trim().Replace('v', 'V').TrimStart('-').TrimEnd('-');
                    string[] arrSplitString = sBJCP.Replace('，', ',').Split(',');
                    if (arrSplitString.Length >= 5)
                    {
                        sJXLX = arrSplitString[1].Trim().Equals("") ? " " : arrSplitString[1].Trim();
                        sGGDC = arrSplitString[3].Trim();
                        sLXGG = arrSplitString[4].Trim();

                        //更新规格
                        if (dicGGJG.ContainsKey(sGGDC + "|" + sLXGG))
                        {
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"] = dicGGJG[sGGDC + "|" + sLXGG];
                        }

                        //更新型线
                        if (arrSplitString.Length >= 6)
                        {
                            if (!arrSplitString[5].Trim().Equals(""))
                                sJXLX = arrSplitString[5].Trim() + "-" + sJXLX;
                            if (arrSplitString.Length >= 7)
                            {
                                // The digit test runs on the already-prefixed model, but only its
                                // last character matters. Example: "P,AB1,x,3,95,C,D" gives
                                // "C-AB1-D".
                                Boolean blReg = Regex.IsMatch(sJXLX, @"\d$");
                                if (blReg)
                                {
                                    if (!arrSplitString[6].Trim().Equals(""))
                                        sJXLX = sJXLX + "-" + arrSplitString[6].Trim();
                                }
                                else
                                {
                                    sJXLX = sJXLX + arrSplitString[6].Trim();
                                }
                            }
                        }
                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"] = sJXLX;
                    }
                }
            }
            else if (sDRGZ.Equals("GWGZ3"))
            {
                //规则3.商品代码,设计排次,制造排次
                GetGGJG(ref dicGGJG);
                // Rule 3 has no field between the model and the spec. Field 1 is the model, fields
                // 2 and 3 form the spec key, field 4 is prefixed, and field 5 is appended by the
                // digit rule. At least four fields are needed.
                string sJXLX = "";
                string sGGDC = "";
                string sLXGG = "";
                for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
                {
                    string sBJCP = ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCP"].ToString().Trim().Replace('v', 'V').TrimStart('-').TrimEnd('-');
                    string[] arrSplitString = sBJCP.Replace('，', ',').Split(',');
                    if (arrSplitString.Length >= 4)
                    {
                        sJXLX = arrSplitString[1].Trim().Equals("") ? " " : arrSplitString[1].Trim();
                        sGGDC = arrSplitString[2].Trim();
                        sLXGG = arrSplitString[3].Trim();

                        //更新规格
                        if (dicGGJG.ContainsKey(sGGDC + "|" + sLXGG))
                        {
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"] = dicGGJG[sGGDC + "|" + sLXGG];
                        }

                        //更新型线
                        if (arrSplitString.Length >= 5)
                        {
                            if (!arrSplitString[4].Trim().Equals(""))
                                sJXLX = arrSplitString[4].Trim() + "-" + sJXLX;
                            if (arrSplitString.Length >= 6)
                            {
                                Boolean blReg = Regex.IsMatch(sJXLX, @"\d$");
                                if (blReg)
                                {
                                    if (!arrSplitString[5].Trim().Equals(""))
                                        sJXLX = sJXLX + "-" + arrSplitString[5].Trim();
                                }
                                else
                                {
                                    sJXLX = sJXLX + arrSplitString[5].Trim();
                                }
                            }
                        }
                        // Written whenever the row has at least four fields.
                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"] = sJXLX;
                    }
                }
            }
            else if (sDRGZ.Equals("GWGZ4"))
            {
                //规则4.电压等级,型线型号,标准规格
                for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
                {
                    string sBJCP = ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCP"].ToString().Trim().Replace('v', 'V').TrimStart('-').TrimEnd('-');
                    string[] arrSplitString = sBJCP.Replace('，', ',').Split(',');
                    // Rule 4 uses no spec lookup. Field 1 is the voltage, field 2 the model and
                    // field 3 the spec, with blanks becoming a single space. Spec and model are
                    // written as they stand, and the voltage goes through the same precedence
                    // chain as rule 1.
                    if (arrSplitString.Length >= 4)
                    {
                        string sDYDJ = arrSplitString[1].Trim();
                        string sXLX = arrSplitString[2].Trim().Equals("") ? " " : arrSplitString[2].Trim();
                        string sGG = arrSplitString[3].Trim().Equals("") ? " " : arrSplitString[3].Trim();

                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"] = sGG;
                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"] = sXLX;
                        if (XLWBBJDUtils.sTSDYDJIDList.Contains("," + sDYDJ.Trim().ToUpper() + ","))
                        {//特殊电压等级
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sDYDJ.ToUpper();
                        }
                        else if (dicTHDYDJ.ContainsKey(sDYDJ.ToUpper()))
                        {//电压等级替换
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = dicTHDYDJ[sDYDJ.ToUpper()];
                        }
                        else if (lstDYDJID.Contains(sDYDJ.ToUpper()))
                        {
                            ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sDYDJ;
                        }
                    }
                }
            }
        }
        #endregion Analysis_GWCP()

        #region Analysis_BYDCP()

        /// <summary>
        /// 分析数据-根据导入规则
        /// </summary>
        /// <param name="ds"></param>
        private void Analysis_BYDCP(ref DataSet ds, String sDRGZ, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {
            // Only the rule code "BYDGZ" is handled. The text is split on underscores after the
            // same normalization, and at least two parts are needed. Part 0 is the model, part 1
            // the spec, part 2 an optional voltage resolved through the special list, replacement
            // map and known list, and part 4 an optional dash-joined prefix; part 3 is not read.
            // Example: "AB_95_10KV_x_C" gives model "C-AB" and spec "95".
            RemoveChineseText(ref ds);
            Dictionary<string, string> dicTHDYDJ = XLWBBJDUtils.GetDYDJTH();
            if (sDRGZ.Equals("BYDGZ"))
            {
                for (int intRow = 0; intRow < ds.Tables[0].Rows.Count; intRow++)
                {
                    string sSPDM = "";
                    string sGG = "";
                    string sDYDJ = ds.Tables[0].Rows[intRow]["XLWBBJDMX_BJCP"].ToString().Trim().Replace('v', 'V').TrimStart('-').TrimEnd('-');
                    // Replacing full-width commas does not affect an underscore split; commas
                    // simply stay inside the parts.
                    string[] arrSplitString = sDYDJ.Replace('，', ',').Split('_');
                    if (arrSplitString.Length >= 2)
                    {
                        sSPDM = arrSplitString[0].Trim().Equals("") ? " " : arrSplitString[0].Trim();
                        sGG = arrSplitString[1].Trim().Equals("") ? " " : arrSplitString[1].Trim();

                        if (arrSplitString.Length >= 3)
                        {
                            string sTemp = arrSplitString[2].Trim();
                            if (XLWBBJDUtils.sTSDYDJIDList.Contains("," + sTemp.Trim().ToUpper() + ","))
                            {
                                ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sTemp.ToUpper();
                            }
                            else if (dicTHDYDJ.ContainsKey(sTemp.ToUpper()))
                            {
                                ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = dicTHDYDJ[sTemp.ToUpper()];
                            }
                            else if (lstDYDJID.Contains(sTemp.ToUpper()))
                            {
                                ds.Tables[0].Rows[intRow]["XLWBBJDMX_DYDJID"] = sTemp;
                            }

                            if (arrSplitString.Length >= 5)
                            {
                                if (!arrSplitString[4].Trim().Equals(""))
                                    sSPDM = arrSplitString[4].Trim() + "-" + sSPDM;
                            }
                        }

                        // Spec and model are written whenever two or more parts exist, with blank
                        // parts stored as a single space.
                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLGGID"] = sGG;
                        ds.Tables[0].Rows[intRow]["XLWBBJDMX_XLXHID"] = sSPDM;
                    }
                }
            }
        }
        #endregion Analysis_BYDCP()

        #region GetGGJG()

        /// <summary>
        /// 获取规格
        /// </summary>
        /// <param name="dicGGJG"></param>
        private void GetGGJG(ref Dictionary<string, string> dicGGJG)
        {
            // Cleared first, so the caller's dictionary holds only this query's result. Every
            // XLGGB row is read in ascending length of XLGGB_XLGGID, and only the first XLGGID
            // seen for each DTJMZHID|XXJGID pair is kept. When several rows share a pair, the
            // shortest XLGGID wins; among equal lengths, the database's return order decides. Keys
            // are built from trimmed values, matching the trimmed fields the callers join.
            dicGGJG.Clear();
            TDatabase tDb = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tsqlPub = new SqlBuilder(tDb);
            tsqlPub.Clear();
            tsqlPub.Add(" select XLGGB_DTJMZHID,XLGGB_XXJGID,XLGGB_XLGGID AS XLGGID from XLGGB where 1=1 ORDER BY LEN(XLGGB_XLGGID) ");
            DataSet dsGG = tDb.OpenDataSet(tsqlPub);
            if (dsGG.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsGG.Tables[0].Rows.Count; i++)
                {
                    string sDJDC = dsGG.Tables[0].Rows[i]["XLGGB_DTJMZHID"].ToString().Trim();
                    string sJG = dsGG.Tables[0].Rows[i]["XLGGB_XXJGID"].ToString().Trim();
                    string sLXGG = dsGG.Tables[0].Rows[i]["XLGGID"].ToString().Trim();
                    if (!dicGGJG.ContainsKey(sDJDC + "|" + sJG))
                    {
                        dicGGJG.Add(sDJDC + "|" + sJG, sLXGG);
                    }
                }
            }

        }
        #endregion

        #region NormalizeSpecialVoltage()
        /// <summary>
        /// 特殊电压替换
        /// 电压等级为AC10kV时：线路型号属于交跨线(P3JK)的替换为10kV，否则按电压等级替换表处理
        /// </summary>
        private void NormalizeSpecialVoltage(ref DataSet ds)
        {
            // voltageIdList is a shared field refilled by GetDYDJIDList through ref before it
            // serves as the last check below. The same SqlBuilder is cleared and reused for the
            // next query.
            TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(tDB);
            GetDYDJIDList(tDB, sql, ref voltageIdList);
            Dictionary<string, string> dicTHDYDJ = XLWBBJDUtils.GetDYDJTH();
            List<string> lstXLXH = new List<string>();
            lstXLXH.Clear();
            sql.Clear();
            // isnull maps a null CPYT to a space, so such rows never match P3JK. Duplicate XLXHIDs
            // are collapsed into the list.
            sql.Add(" select XLXHB_XLXHID from XLXHB where isnull(XLXHB_CPYT,' ')='P3JK' ");
            DataSet DSXL = tDB.OpenDataSet(sql);
            if (DSXL.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < DSXL.Tables[0].Rows.Count; i++)
                {
                    string str_XLXHID = DSXL.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim();
                    if (!lstXLXH.Contains(str_XLXHID))
                    {
                        lstXLXH.Add(str_XLXHID);
                    }
                }
            }
            // Only rows whose trimmed DYDJID equals AC10KV in any casing are touched; all other
            // rows keep their value.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string str_XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                string str_DYDJID = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();
                
                if (str_DYDJID.ToUpper().Equals("AC10KV"))
                {//线路规格6/40mm2(2)-LGJ-A(AC10kV)
                    // Membership is an exact, case-sensitive match on the trimmed XLXHID, so it
                    // depends on the casing the earlier parsing produced.
                    if (lstXLXH.Contains(str_XLXHID)) 
                    {//线路型号属于交跨线时替换成10kV
                        ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = "10kV";
                    }
                    else
                    {
                        //特殊处理报价单中的（AC10kV）
                        if (dicTHDYDJ.ContainsKey(str_DYDJID.ToUpper())) 
                        {
                            // If the replacement map has an AC10KV entry, it wins. Otherwise, if
                            // voltageIdList lacks AC10KV, DYDJID is set to a single space; if the
                            // list has it, the value stays as it was.
                            ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = dicTHDYDJ[str_DYDJID.ToUpper()];
                        }
                        else if (!voltageIdList.Contains(str_DYDJID.ToUpper())) 
                        {
                            ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = " ";
                        }
                    }
                }
            }
        }
        #endregion NormalizeSpecialVoltage()
    }
}
