/*
 * Splits the product text in column XLWBBJDMX_BJCP of the first table of a DataSet into model
 * (XLWBBJDMX_XLXHID), spec (XLWBBJDMX_XLGGID) and voltage-grade columns, with one splitter method
 * for each text layout, and then normalizes the spec text in separate passes. Every method edits
 * the rows of ds.Tables[0] in place and ignores any other table. The splitters all read the
 * multiplySignMode field to choose the multiply sign written into the spec. ExtractVoltageGrade
 * fills BZ_DYDJID, which ApplyVoltageGradeMap later copies into XLWBBJDMX_DYDJID. The two
 * regex-map methods load their rewrite rules from the DBERP database on each call.
 */
using System;
using System.Data;
using System.Web;
using BraraRia.N_MISPRO.Utils;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL.WJTZLB;
using BraraRia.N_CONTROL.YWGL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS.WorkFlowUtils;
using BraraRia.N_MODEL.Common;
using BraraRia.N_MODEL;
using BraraRia.N_PUBLIC.Common;
using Newtonsoft.Json;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPROAS.DBUtils;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using BraraRia.N_PUBLIC.Utils;
using BraraRia.N_CONTROL.MIS_API_GL;
using BraraRia.N_CONTROL.BIZFLOW;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// Handles the "model-spec" layout by cutting at the last '-': "YJV22-3*95" gives model
        /// "YJV22" and spec "3*95", and "A-B-3*95" gives model "A-B". When the text has no '-', the
        /// row keeps its existing model and spec values, and only the multiply-sign step below
        /// applies. A trailing '-' leaves an empty spec.
        /// </summary>
        private void AnalysisByXH_GG(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {
            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                // The text is passed by ref, so all splitting below works on whatever RecoverCPXX
                // leaves in it.
                RecoverCPXX(ref XLSBCPINFO);
                if (XLSBCPINFO.Contains("-"))
                {
                    XLXHID = XLSBCPINFO.Substring(0, XLSBCPINFO.LastIndexOf('-'));
                    XLGGID = XLSBCPINFO.Substring(XLSBCPINFO.LastIndexOf('-') + 1, XLSBCPINFO.Length - XLSBCPINFO.LastIndexOf('-') - 1);
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                // Mode "A" turns every 'x', 'X' and '*' into '×', as in "3x95" to "3X95" to "3*95"
                // to "3×95". Mode "B" turns 'x', 'X' and '×' into '*'. Any other mode leaves the
                // spec unchanged.
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
            }
        }

        /// <summary>
        /// Same as AnalysisByXH_GG but cuts at the last space, so "YJV22 3*95" gives model "YJV22"
        /// and spec "3*95". Text with no space keeps the row's existing values.
        /// </summary>
        private void AnalysisByXHGG(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {
            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                if (XLSBCPINFO.Contains(" "))
                {
                    XLXHID = XLSBCPINFO.Substring(0, XLSBCPINFO.LastIndexOf(' '));
                    XLGGID = XLSBCPINFO.Substring(XLSBCPINFO.LastIndexOf(' ') + 1, XLSBCPINFO.Length - XLSBCPINFO.LastIndexOf(' ') - 1);
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
            }
        }

        /// <summary>
        /// Finds the spec as a known suffix taken from lstXLGGID. If no entry matches, it falls
        /// back to the text after the last '-'. The list is sorted in place, so the caller sees it
        /// reordered.
        /// </summary>
        private void AnalysisByXHANDGG(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {
            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            int tempint = 0;
            //处理长度之后 排序
            lstXLGGID.Sort(CompareStringLength);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // isMath makes the first matching entry, in CompareStringLength order, win. Later
                // entries are still scanned, but they cannot overwrite the result.
                Boolean isMath = false;
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                foreach (string str in lstXLGGID)
                {
                    //常规处理
                    if (XLSBCPINFO.Replace("*", "×").EndsWith(str.Replace("*", "×")) && !isMath)
                    {
                        XLXHID = XLSBCPINFO.Replace("*", "×").Replace(str.Replace("*", "×"), "").TrimEnd('-');
                        XLGGID = str;
                        isMath = true;
                    }
                }
                if (!isMath)
                {
                    // The loop drops everything up to each '-' in turn, so str ends as the text
                    // after the last '-'. For example, "A-B-95" leaves "95", with model "A-B".
                    // With no '-', str is the whole text, so the model becomes "" and the spec
                    // gets the whole text. A trailing '-' leaves str empty, so the model is the
                    // text without its trailing '-' and the spec is "".
                    string str = XLSBCPINFO;
                    tempint = 0;
                    while (str.IndexOf('-') >= 0)
                    {
                        tempint = tempint + str.IndexOf('-');
                        str = str.Substring(str.IndexOf('-') + 1, str.Length - str.IndexOf('-') - 1);
                    }
                    // Replace removes every occurrence of str, not only the tail, so a tail that
                    // also appears earlier in the text is removed there too.
                    XLXHID = (str.Length > 0 ? XLSBCPINFO.Replace(str, "") : XLSBCPINFO).TrimEnd('-');
                    XLGGID = str;
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
            }
        }

        /// <summary>
        /// Handles "model-voltage-spec" text with at least two '-' characters, the first one not at
        /// index 0.
        /// </summary>
        private void AnalysisByXH_DY_GG(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {

            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            string DYDJ = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                DYDJ = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();
                // Distinct first and last '-' positions mean there are at least two dashes.
                // Otherwise the row's existing model, spec and voltage values carry through.
                if (!XLSBCPINFO.IndexOf("-").Equals(XLSBCPINFO.LastIndexOf('-')) && XLSBCPINFO.IndexOf("-") > 0 && XLSBCPINFO.LastIndexOf('-') > 0)
                {
                    // Trace for "YJV22-8.7/15KV-3*95": the head is "YJV22-8.7/15KV", and the model
                    // is "YJV22". The voltage is the head with "YJV22" removed and the dashes
                    // trimmed, so "8.7/15KV", and K→k makes it "8.7/15kV". The spec is "3*95".
                    // When the model is "YJV22", any middle dashes stay in the model, as in
                    // "A-B-10kV-95" giving model "A-B".
                    DYDJ = XLSBCPINFO.Substring(0, XLSBCPINFO.LastIndexOf('-'));
                    XLXHID = DYDJ.Substring(0, DYDJ.LastIndexOf('-'));
                    DYDJ = DYDJ.Replace(XLXHID, "").Trim().TrimStart('-').TrimEnd('-').Replace('K', 'k').Replace('v', 'V');
                    XLGGID = XLSBCPINFO.Substring(XLSBCPINFO.LastIndexOf('-') + 1, XLSBCPINFO.Length - XLSBCPINFO.LastIndexOf('-') - 1);
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
                // The parsed (or carried) voltage is always written to BJCPDYDJID. DYDJID is only
                // overwritten when its upper-case form, such as "8.7/15KV", is in lstDYDJID.
                ds.Tables[0].Rows[i]["XLWBBJDMX_BJCPDYDJID"] = DYDJ;
                if (lstDYDJID.Contains(DYDJ.ToUpper()))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = DYDJ;
            }
        }

        /// <summary>
        /// Handles "model-voltage spec" text: the model is before the last '-', the voltage runs up
        /// to the first space, and the spec follows that space. For example, "YJV22-8.7/15kV 3*95"
        /// gives "YJV22", "8.7/15kV" and "3*95".
        /// </summary>
        private void AnalysisByXH_DYGG(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {

            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            string DYDJ = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                DYDJ = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();
                if (XLSBCPINFO.Contains("-")&&XLSBCPINFO.Contains(" "))
                {
                    XLXHID = XLSBCPINFO.Substring(0, XLSBCPINFO.LastIndexOf('-'));
                    // This needs the first space to come after the last '-'. Otherwise the
                    // Substring length is negative and the call throws
                    // ArgumentOutOfRangeException.
                    DYDJ = XLSBCPINFO.Substring(XLSBCPINFO.LastIndexOf('-') + 1, XLSBCPINFO.IndexOf(' ') - XLSBCPINFO.LastIndexOf('-') - 1).Replace('K', 'k').Replace('v', 'V');
                    XLGGID = XLSBCPINFO.Substring(XLSBCPINFO.IndexOf(' ') + 1, XLSBCPINFO.Length - XLSBCPINFO.IndexOf(' ') - 1);
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
                ds.Tables[0].Rows[i]["XLWBBJDMX_BJCPDYDJID"] = DYDJ;
                if (lstDYDJID.Contains(DYDJ.ToUpper()))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = DYDJ;
            }
        }

        /// <summary>
        /// Handles "model voltage spec" text separated by spaces and needs at least two distinct
        /// spaces. For example, "YJV22 8.7/15KV 3*95" gives model "YJV22", voltage "8.7/15kV" and
        /// spec "3*95".
        /// </summary>
        private void AnalysisByXHDYGG(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {

            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            string DYDJ = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                DYDJ = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();
                if (!XLSBCPINFO.IndexOf(" ").Equals(XLSBCPINFO.LastIndexOf(' ')) && XLSBCPINFO.IndexOf(" ") > 0 && XLSBCPINFO.LastIndexOf(' ') > 0)
                {
                    DYDJ = XLSBCPINFO.Substring(0, XLSBCPINFO.LastIndexOf(' '));
                    XLXHID = DYDJ.Substring(0, DYDJ.IndexOf(' '));
                    // The voltage is the middle part, with every occurrence of the model text
                    // removed, trimmed, and with K→k and v→V applied.
                    DYDJ = DYDJ.Replace(XLXHID, "").Trim().Replace('K', 'k').Replace('v', 'V');
                    XLGGID = XLSBCPINFO.Substring(XLSBCPINFO.LastIndexOf(' ') + 1, XLSBCPINFO.Length - XLSBCPINFO.LastIndexOf(' ') - 1);
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
                ds.Tables[0].Rows[i]["XLWBBJDMX_BJCPDYDJID"] = DYDJ;
                if (lstDYDJID.Contains(DYDJ.ToUpper()))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = DYDJ;
            }
        }

        /// <summary>
        /// Like AnalysisByXHDYGG, but the spec is in the middle and the voltage comes last. For
        /// example, "YJV22 3*95 8.7/15KV" gives spec "3*95" and voltage "8.7/15kV". The spec gets
        /// no K/V case change.
        /// </summary>
        private void AnalysisByXHGGDY(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {

            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            string DYDJ = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                DYDJ = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();
                if (!XLSBCPINFO.IndexOf(" ").Equals(XLSBCPINFO.LastIndexOf(' ')) && XLSBCPINFO.IndexOf(" ") > 0 && XLSBCPINFO.LastIndexOf(' ') > 0)
                {
                    XLGGID = XLSBCPINFO.Substring(0, XLSBCPINFO.LastIndexOf(' '));
                    XLXHID = XLGGID.Substring(0, XLGGID.IndexOf(' '));
                    XLGGID = XLGGID.Replace(XLXHID, "").Trim();
                    DYDJ = XLSBCPINFO.Substring(XLSBCPINFO.LastIndexOf(' ') + 1, XLSBCPINFO.Length - XLSBCPINFO.LastIndexOf(' ') - 1).Replace('K', 'k').Replace('v', 'V');
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
                ds.Tables[0].Rows[i]["XLWBBJDMX_BJCPDYDJID"] = DYDJ;
                if (lstDYDJID.Contains(DYDJ.ToUpper()))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = DYDJ;
            }
        }

        /// <summary>
        /// Handles "model-voltage,spec" text. The full-width comma is first changed to ',' so that
        /// both comma forms split the same way. A ',' must follow the first '-', which must come
        /// after index 0.
        /// </summary>
        private void AnalysisByXH_DY_GG1(ref DataSet ds, List<string> lstXLXHID, List<string> lstXLGGID, List<string> lstDYDJID)
        {

            string XLSBCPINFO = "";
            string XLXHID = "";
            string XLGGID = "";
            string DYDJ = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLSBCPINFO = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                RecoverCPXX(ref XLSBCPINFO);
                XLSBCPINFO = XLSBCPINFO.Replace("，", ",");
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                XLGGID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                DYDJ = ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"].ToString().Trim();
                if (XLSBCPINFO.IndexOf("-") > 0 && XLSBCPINFO.IndexOf(',') > XLSBCPINFO.IndexOf("-"))
                {
                    // Trace for "YJV22-8.7/15KV,3*95": the head before the first ',' is
                    // "YJV22-8.7/15KV", the model is "YJV22", the voltage is "8.7/15kV", and the
                    // spec is everything after the first ',', so "3*95". A later ',' stays in the
                    // spec.
                    DYDJ = XLSBCPINFO.Substring(0, XLSBCPINFO.IndexOf(','));
                    XLXHID = DYDJ.Substring(0, DYDJ.LastIndexOf('-'));
                    DYDJ = DYDJ.Replace(XLXHID, "").Trim().TrimStart('-').TrimEnd('-').Replace('K', 'k').Replace('v', 'V');
                    XLGGID = XLSBCPINFO.Substring(XLSBCPINFO.IndexOf(',') + 1, XLSBCPINFO.Length - XLSBCPINFO.IndexOf(',') - 1);
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID;
                if (multiplySignMode.Equals("A"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("*", "×");
                }
                else if (multiplySignMode.Equals("B"))
                {
                    XLGGID = XLGGID.Replace("x", "X").Replace("X", "*").Replace("×", "*");
                }
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLGGID;
                ds.Tables[0].Rows[i]["XLWBBJDMX_BJCPDYDJID"] = DYDJ;
                if (lstDYDJID.Contains(DYDJ.ToUpper()))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = DYDJ;
            }
        }

        /// <summary>
        /// Only changes the model column, turning each "kV" into "KV". The voltage columns keep the
        /// "kV" form the splitters produce.
        /// </summary>
        private void Analysis_XH(ref DataSet ds)
        {
            string XLXHID = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHID = ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLXHID"] = XLXHID.Replace("kV", "KV");
            }
        }

        /// <summary>
        /// Finds the first key of the GetDYDJTH dictionary that occurs in the product text,
        /// ignoring case, and cuts it out. It writes the rest back as "front after" and puts the
        /// matching dictionary value in BZ_DYDJID. Rows with no match are left untouched. The
        /// dictionary is built once for all rows.
        /// </summary>
        public static void ExtractVoltageGrade(ref DataSet ds)
        {
            Dictionary<string, string> dic_DYDJ = XLWBBJDUtils.GetDYDJTH();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string CPINFO = "";
                string XH = ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"].ToString().Trim();
                foreach (string str in dic_DYDJ.Keys)
                {
                    // The first key in the dictionary's enumeration order wins, so a shorter key
                    // listed earlier can match before a longer one.
                    if (XH.ToUpper().Contains(str.ToUpper()))
                    {
                        CPINFO = str;
                        break;
                    }
                }

                if (!CPINFO.Equals(""))
                {
                    // This rewrites any casing of the key to the key's own casing so that the
                    // case-sensitive IndexOf below finds it. The key is used as a regex pattern,
                    // so characters such as '.' in it act as regex syntax.
                    XH = Regex.Replace(XH, CPINFO, CPINFO, RegexOptions.IgnoreCase);
                    XH = XH.Replace("，", ",");
                    int Index = XH.IndexOf(CPINFO);
                    int MaxLength = XH.Length;
                    int CpInfoLength = CPINFO.Length;
                    // A key ending in 'K' also swallows the 'V' that follows it. With key "10K"
                    // and text "YJV22-10KV-3*95", Index is 6 and the cut length is 4, so Front is
                    // "YJV22-" and After is "-3*95". The check looks for key plus "V" anywhere in
                    // the text, not only at Index.
                    if (XH.ToUpper().Contains(CPINFO.ToUpper() + "V") && CPINFO.ToUpper().EndsWith("K"))
                        CpInfoLength++;
                    string Front = XH.Substring(0, Index);
                    string After = "";
                    // This guard keeps Substring in range. When the key ends the text, After stays
                    // "".
                    if (Index + CpInfoLength < MaxLength)
                    {
                        After = XH.Substring(Index + CpInfoLength);
                    }
                    // These loops strip spaces, '-' and ',' next to the cut. Inside the switch,
                    // continue repeats the while loop; any other character leaves the switch, and
                    // the break after it ends the loop. In the example, After becomes "3*95" and
                    // Front becomes "YJV22".
                    while (After.Length > 0)
                    {
                        switch (After[0])
                        {
                            case ' ':
                            case '-':
                            case ',':
                                After = After.Substring(1);
                                continue;
                            default:
                                break;

                        }
                        break;
                    }
                    while (Front.Length > 0)
                    {
                        switch (Front[Front.Length - 1])
                        {
                            case ' ':
                            case '-':
                            case ',':
                                Front = Front.Substring(0, Front.Length - 1);
                                continue;
                            default:
                                break;
                        }
                        break;
                    }
                    // This gives "YJV22 3*95", which has the single-space shape that
                    // AnalysisByXHGG splits at the last space. An empty Front or After leaves a
                    // leading or trailing space.
                    XH = Front + " " + After;
                    ds.Tables[0].Rows[i]["XLWBBJDMX_BJCP"] = XH;
                    ds.Tables[0].Rows[i]["BZ_DYDJID"] = dic_DYDJ[CPINFO];
                }
            }
        }

        /// <summary>
        /// Has an effect only after BZ_DYDJID has been filled, as ExtractVoltageGrade does. Blank
        /// values leave XLWBBJDMX_DYDJID as it was.
        /// </summary>
        public static void ApplyVoltageGradeMap(ref DataSet ds)
        {
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (!ds.Tables[0].Rows[i]["BZ_DYDJID"].ToString().Trim().Equals(""))
                    ds.Tables[0].Rows[i]["XLWBBJDMX_DYDJID"] = ds.Tables[0].Rows[i]["BZ_DYDJID"].ToString().Trim();
            }
        }

        /// <summary>
        /// Applies the spec rewrite rules (type 'GGZZTH') to the spec column. Rules flagged
        /// TYBZ='Y' are skipped, and a NULL flag counts as 'N'. Rules run in XLXSBJDXTHDZQD_XH
        /// order.
        /// </summary>
        private void ApplySpecRegexMap(ref DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return;

            TDatabase MainDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlSB = new SqlBuilder(MainDB);
            sqlSB.Clear();
            sqlSB.Add(" select XLXSBJDXTHDZQD_THQGGZF, XLXSBJDXTHDZQD_THHGGZF from XLXSBJDXTHDZQD ");
            sqlSB.Add(" where XLXSBJDXTHDZQD_THLX='GGZZTH' and ISNULL(XLXSBJDXTHDZQD_TYBZ,'N')<>'Y' ");
            sqlSB.Add(" order by XLXSBJDXTHDZQD_XH ");
            DataSet resultSBYY = MainDB.OpenDataSet(sqlSB);
            if (resultSBYY.Tables.Count == 0 || resultSBYY.Tables[0].Rows.Count == 0)
                return;

            List<Regex> listSBRegex = new List<Regex>();
            List<string> listSBPattern = new List<string>();
            for (int i = 0; i < resultSBYY.Tables[0].Rows.Count; i++)
            {
                string sBefore = resultSBYY.Tables[0].Rows[i]["XLXSBJDXTHDZQD_THQGGZF"].ToString().Trim();
                string sAfter = resultSBYY.Tables[0].Rows[i]["XLXSBJDXTHDZQD_THHGGZF"].ToString().Trim();
                // Blank patterns and patterns that Regex rejects with ArgumentException are
                // dropped one at a time, so one bad rule does not stop the others from loading.
                if (sBefore.Length == 0)
                    continue;

                Regex objSBCompiled = null;
                try
                {
                    objSBCompiled = new Regex(sBefore, RegexOptions.Compiled | RegexOptions.CultureInvariant);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                listSBRegex.Add(objSBCompiled);
                // The two lists stay index-aligned, because a pattern and its replacement are only
                // added together.
                listSBPattern.Add(sAfter);
            }
            if (listSBRegex.Count == 0)
                return;

            DataTable myData = ds.Tables[0];
            for (int i = 0; i < myData.Rows.Count; i++)
            {
                string sGGID = myData.Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                if (sGGID.Length == 0)
                    continue;

                // Each rule works on the previous rule's output, so rule order matters. The
                // replacement is a .NET replacement string, where $1 and similar refer to groups
                // in the pattern.
                for (int k = 0; k < listSBRegex.Count; k++)
                {
                    sGGID = listSBRegex[k].Replace(sGGID, listSBPattern[k]);
                }
                myData.Rows[i]["XLWBBJDMX_XLGGID"] = sGGID;
            }
        }

        /// <summary>
        /// Same as ApplySpecRegexMap but uses rules of type 'XHZZTH' and rewrites the model column.
        /// The local variable sGGID holds the model value here.
        /// </summary>
        private void ApplyModelRegexMap(ref DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return;

            TDatabase MainDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlSB = new SqlBuilder(MainDB);
            sqlSB.Clear();
            sqlSB.Add(" select XLXSBJDXTHDZQD_THQGGZF, XLXSBJDXTHDZQD_THHGGZF from XLXSBJDXTHDZQD ");
            sqlSB.Add(" where XLXSBJDXTHDZQD_THLX='XHZZTH' and ISNULL(XLXSBJDXTHDZQD_TYBZ,'N')<>'Y' ");
            sqlSB.Add(" order by XLXSBJDXTHDZQD_XH ");
            DataSet resultSBYY = MainDB.OpenDataSet(sqlSB);
            if (resultSBYY.Tables.Count == 0 || resultSBYY.Tables[0].Rows.Count == 0)
                return;

            List<Regex> listSBRegex = new List<Regex>();
            List<string> listSBPattern = new List<string>();
            for (int i = 0; i < resultSBYY.Tables[0].Rows.Count; i++)
            {
                string sBefore = resultSBYY.Tables[0].Rows[i]["XLXSBJDXTHDZQD_THQGGZF"].ToString().Trim();
                string sAfter = resultSBYY.Tables[0].Rows[i]["XLXSBJDXTHDZQD_THHGGZF"].ToString().Trim();
                if (sBefore.Length == 0)
                    continue;

                Regex objSBCompiled = null;
                try
                {
                    objSBCompiled = new Regex(sBefore, RegexOptions.Compiled | RegexOptions.CultureInvariant);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                listSBRegex.Add(objSBCompiled);
                listSBPattern.Add(sAfter);
            }
            if (listSBRegex.Count == 0)
                return;

            DataTable myData = ds.Tables[0];
            for (int i = 0; i < myData.Rows.Count; i++)
            {
                string sGGID = myData.Rows[i]["XLWBBJDMX_XLXHID"].ToString().Trim();
                if (sGGID.Length == 0)
                    continue;

                for (int k = 0; k < listSBRegex.Count; k++)
                {
                    sGGID = listSBRegex[k].Replace(sGGID, listSBPattern[k]);
                }
                myData.Rows[i]["XLWBBJDMX_XLXHID"] = sGGID;
            }
        }

        /// <summary>
        /// Turns every '×' in the trimmed spec into '*'. The value is always written back, so
        /// surrounding whitespace is removed even when nothing else changes.
        /// </summary>
        public static void ReplaceTimesWithAsterisk(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                //去掉×
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.Replace('×', '*');
            }
        }
        /// <summary>
        /// Reverses ReplaceTimesWithAsterisk, turning every '*' into '×' in the trimmed spec.
        /// </summary>
        public static void ReplaceAsteriskWithTimes(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.Replace('*', '×');
            }
        }
        /// <summary>
        /// Reduces the spec to digits and '/', '*', '+', '.', and keeps a trailing "(B)" or "(F)"
        /// marker.
        /// </summary>
        public static void ExtractNumericSpec(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();

                // Everything from the first '-' on is dropped, so "3*95-1" becomes "3*95".
                if (XLXHGG.Contains("-"))
                {
                    XLXHGG = XLXHGG.Substring(0, XLXHGG.IndexOf('-'));
                }
                // "MM2" is removed before "MM" so that the unit's '2' is not kept as a digit. For
                // example, "3×95+1×50mm2（B）" becomes "3*95+1*50（B）". The 'm'→'M' change affects
                // every 'm' in the text.
                XLXHGG = XLXHGG.Replace('＋', '+').Replace('×', '*').Replace('m', 'M').Replace("MM2", "").Replace("MM", "");
                char[] charArrxlgg = XLXHGG.ToCharArray();
                string resultstr = "";
                for (int j = 0; j < charArrxlgg.Length; j++)
                {
                    if ((charArrxlgg[j] >= '0' && charArrxlgg[j] <= '9') ||
                        charArrxlgg[j] == '/' || charArrxlgg[j] == '*' || charArrxlgg[j] == '+' || charArrxlgg[j] == '.')
                    {
                        resultstr = resultstr + charArrxlgg[j];
                    }
                }
                // The marker test normalizes full-width parentheses on the text before filtering.
                // In the example, this yields "3*95+1*50(B)". Only upper-case B and F are matched.
                if (XLXHGG.Replace("（", "(").Replace("）", ")").EndsWith("(B)"))
                {
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = resultstr.Replace('×', '*')+"(B)";
                }
                else if (XLXHGG.Replace("（", "(").Replace("）", ")").EndsWith("(F)"))
                {
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = resultstr.Replace('×', '*') + "(F)";
                }
                else
                    ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = resultstr.Replace('×', '*');
            }
        }

        /// <summary>
        /// Gives bare numbers a "1*" factor: "3*95+50" becomes "3*95+1*50", and "95" becomes
        /// "1*95". Specs that contain '*' or '×' but no '+' are not rewritten.
        /// </summary>
        public static void PrefixUnitFactors(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                if (XLXHGG.Contains("*") || XLXHGG.Contains("+") || XLXHGG.Contains("×"))
                {
                    if (XLXHGG.Contains("+"))
                    {
                        // RemoveEmptyEntries drops empty parts, as in "95++50". A part that is
                        // only whitespace is kept, but it gets no prefix.
                        string[] array = XLXHGG.ToString().Trim().Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < array.Length; j++)
                        {
                            if (!array[j].ToString().Trim().Contains("*") && !array[j].ToString().Trim().Contains("×") && !array[j].ToString().Trim().Equals(""))
                            {
                                array[j] = "1*" + array[j];//是个数组
                            }
                        }
                        // The parts are rejoined with a leading '+' each, and the outer '+' is
                        // then trimmed. The loop appends a string for every part.
                        XLXHGG = "";
                        for (int j = 0; j < array.Length; j++)
                        {
                            XLXHGG = XLXHGG + "+" + array[j];
                        }
                        ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.TrimStart('+').TrimEnd('+');
                    }
                }
                else
                {
                    if (!XLXHGG.Equals(""))
                    {
                        // The (B)/(F) marker and full-width parentheses are stripped only for the
                        // IsNumeric test. The written value keeps the original text, so "95(B)"
                        // becomes "1*95(B)" when IsNumeric accepts "95".
                        if (IsNumeric(XLXHGG.Replace("（", "(").Replace("）", ")").Replace("(B)", "").Replace("(F)", "")))
                        {
                            ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = "1*" + XLXHGG;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns every 'x' and 'X' in the trimmed spec into '*'. Existing '×' characters are not
        /// changed.
        /// </summary>
        public static void ReplaceLetterXWithAsterisk(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.Replace('x', '*').Replace('X', '*');
            }
        }
        /// <summary>
        /// Turns every 'x' and 'X' in the trimmed spec into '×'. Existing '*' characters are not
        /// changed.
        /// </summary>
        public static void ReplaceLetterXWithTimes(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.Replace('x', '×').Replace('X', '×');
            }
        }
        /// <summary>
        /// Removes every ".0" substring anywhere in the spec, not only at the end. For example,
        /// "95.0" becomes "95".
        /// </summary>
        public static void RemoveTrailingZeroDecimal(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.Replace(".0", "");
            }
        }
        /// <summary>
        /// Removes "mm2" before "mm" (and likewise for the upper-case forms) so that the '2' goes
        /// away with the unit. Mixed-case forms such as "Mm" are left as they are.
        /// </summary>
        public static void RemoveMillimeterUnits2(ref DataSet ds)
        {
            string XLXHGG = "";
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                XLXHGG = ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"].ToString().Trim();
                ds.Tables[0].Rows[i]["XLWBBJDMX_XLGGID"] = XLXHGG.Replace("mm2", "").Replace("mm", "").Replace("MM2", "").Replace("MM", "");
            }
        }
    }
}
