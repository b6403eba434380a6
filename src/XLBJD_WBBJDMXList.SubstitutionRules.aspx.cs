/*
 * Normalizes the model (XLXHID), spec (XLGGID) and voltage level (DYDJID) columns of imported
 * quote detail rows. It also fills the page's filter and replace combos, and tracks which rows
 * those columns changed on. TryApplyDxthEquivalent loads two rule tables from DBERP: preprocessing
 * rules and a substitution list. It runs ApplyDxth on each row through a DxthLineInfo copy.
 * ApplyGgXhOrDxth and ApplyXhOrDxth fall back to the page's regex maps when that path is switched
 * off or returns false. JLYXHGGDY copies the three columns into the OLD_ columns, which UpdateXDBZ
 * and UpdateBZ later compare against, so the snapshot has to be taken before any rewrite.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.DataSetA;
using BraraRia.N_MISPRO.Utility;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// Runs in two phases on one line's values. First, every row of ycl is applied in table
        /// order as a string cleanup on the model or spec. Then every row of dzqd is applied in
        /// table order as a substitution that can also touch the voltage level. Each step works on
        /// the output of the previous one, so rule order changes the result. A null or empty ycl
        /// only skips the first phase; a null dzqd skips the second.
        /// </summary>
        private static void ApplyDxth(DxthLineInfo info, DataTable ycl, DataTable dzqd)
        {
            if (ycl != null && ycl.Rows.Count > 0)
            {
                for (int i = 0; i < ycl.Rows.Count; i++)
                {
                    // The rule type selects the target field ("XHYCL" for the model, "GGYCL" for
                    // the spec). The rule text selects the operation, and an unrecognised text
                    // leaves the value unchanged.
                    string yclLx = ycl.Rows[i]["XLXSBJDXYCLGZ_YCLLX"].ToString().Trim();
                    string yclGz = ycl.Rows[i]["XLXSBJDXYCLGZ_YCLGZ"].ToString().Trim();
                    if (yclLx.Equals("XHYCL"))
                    {
                        if (yclGz.Equals("去除空格"))
                        {
                            info.XLWBBJDMX_XLXHID = info.XLWBBJDMX_XLXHID.Replace(" ", "");
                        }
                        else if (yclGz.Equals("去除中文"))
                        {
                            info.XLWBBJDMX_XLXHID = DxthRemoveChinese(info.XLWBBJDMX_XLXHID);
                        }
                        else if (yclGz.Equals("小写字母全部转换为大写字母"))
                        {
                            info.XLWBBJDMX_XLXHID = info.XLWBBJDMX_XLXHID.ToUpper();
                        }
                    }
                    else if (yclLx.Equals("GGYCL"))
                    {
                        if (yclGz.Equals("去除空格"))
                        {
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace(" ", "");
                        }
                        else if (yclGz.Equals("去除非数值字符"))
                        {
                            // Keeps only what precedes the first '-', maps full-width plus, '×'
                            // and lowercase 'm', and drops "MM2"/"MM". It then keeps only digits,
                            // '/', '*', '+' and '.'. Example: "3×95+1×50mm2-0.6/1kV" becomes
                            // "3*95+1*50".
                            string stemp = info.XLWBBJDMX_XLGGID;
                            if (stemp.Contains("-"))
                            {
                                stemp = stemp.Substring(0, stemp.IndexOf('-'));
                            }
                            stemp = stemp.Replace('＋', '+').Replace('×', '*').Replace('m', 'M').Replace("MM2", "").Replace("MM", "");
                            char[] gs = stemp.ToCharArray();
                            string newgs = "";
                            for (int t = 0; t < gs.Length; t++)
                            {
                                if ((gs[t] >= '0' && gs[t] <= '9') || gs[t] == '/' || gs[t] == '*' || gs[t] == '+' || gs[t]=='.')
                                {
                                    newgs += gs[t];
                                }
                            }
                            // The character filter strips parentheses and letters, so a trailing
                            // (B) or (F) marker is checked on the pre-filter text (full-width
                            // brackets allowed) and appended again. Example: "4×16（B）" gives
                            // "4*16(B)".
                            if (stemp.Replace("（", "(").Replace("）", ")").EndsWith("(B)"))
                            {
                                info.XLWBBJDMX_XLGGID = newgs.Replace('×', '*') + "(B)";
                            }
                            else if (stemp.Replace("（", "(").Replace("）", ")").EndsWith("(F)"))
                            {
                                info.XLWBBJDMX_XLGGID = newgs.Replace('×', '*') + "(F)";
                            }
                            else
                                info.XLWBBJDMX_XLGGID = newgs.Replace('×', '*');

                        }
                        else if (yclGz.Equals("去除mm2,mm、E或者PE替换为或*"))
                        {
                            // Lowercase units are removed before uppercase ones, and "mm2" before
                            // "mm", so that no stray "2" is left behind.
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace("mm2", "");
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace("mm", "");
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace("MM2", "");
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace("MM", "");
                            if (info.XLWBBJDMX_XLGGID.Contains("E"))
                            {
                                // Each protective-earth or earth marker becomes a count of 1, with
                                // longer patterns replaced first so that "PE*" does not turn into
                                // "P1*". Example: "3*95+PE50" becomes "3*95+1*50".
                                string gg = info.XLWBBJDMX_XLGGID.Replace("PE*", "1*").Replace("PE×", "1×").Replace("E*", "1*").Replace("E×", "1×").Replace("PE", "1*").Replace("E", "1*");
                                string[] ggs = gg.Split('+');
                                if (ggs.Length > 1)
                                {
                                    // Sections are merged only if every '+' section has exactly
                                    // one '*' (isAdd) or every one has exactly one '×' (isCf).
                                    // Otherwise the E-replaced text is stored as is.
                                    bool isAdd = true;
                                    bool isCf = true;
                                    for (int t = 0; t < ggs.Length; t++)
                                    {
                                        if (ggs[t].Split('*').Length != 2)
                                            isAdd = false;
                                        if (ggs[t].Split('×').Length != 2)
                                            isCf = false;
                                    }
                                    if (isAdd || isCf)
                                    {
                                        string ggnew = "";
                                        // Adjacent sections with the same cross-section are folded
                                        // forward: the counts are added into the later section and
                                        // the earlier one is blanked. A chain therefore keeps
                                        // summing. Example: "1*95+1*95+1*50" becomes "2*95+1*50".
                                        // A trailing "+E95" after "3*95" gives "4*95", provided
                                        // the sum prints as 4.
                                        for (int t = 1; t < ggs.Length; t++)
                                        {
                                            if (isAdd)
                                            {
                                                if (ggs[t].Split('*')[1].Trim().Equals(ggs[t - 1].Split('*')[1].Trim()))
                                                {
                                                    ggs[t] = (CMISproConvert.StrToFloat(ggs[t].Split('*')[0].Trim()) + CMISproConvert.StrToFloat(ggs[t - 1].Split('*')[0].Trim())) + "*" + ggs[t].Split('*')[1].Trim();
                                                    ggs[t - 1] = "";
                                                }
                                            }
                                            else if (isCf)
                                            {
                                                if (ggs[t].Split('×')[1].Trim().Equals(ggs[t - 1].Split('×')[1].Trim()))
                                                {
                                                    ggs[t] = (CMISproConvert.StrToFloat(ggs[t].Split('×')[0].Trim()) + CMISproConvert.StrToFloat(ggs[t - 1].Split('×')[0].Trim())) + "×" + ggs[t].Split('×')[1].Trim();
                                                    ggs[t - 1] = "";
                                                }
                                            }
                                        }
                                        // Blank sections left by merging are skipped while the
                                        // remaining sections are rejoined with '+'.
                                        for (int t = 0; t < ggs.Length; t++)
                                        {
                                            if (!ggs[t].Trim().Equals(""))
                                                ggnew = ggnew + ggs[t].Trim() + "+";
                                        }
                                        ggnew = ggnew.TrimEnd('+');
                                        info.XLWBBJDMX_XLGGID = ggnew;
                                    }
                                    else
                                    {
                                        info.XLWBBJDMX_XLGGID = gg;
                                    }
                                }else
                                {
                                    info.XLWBBJDMX_XLGGID =  gg;
                                }
                            }
                        }
                        else if (yclGz.Equals("去除.0"))
                        {
                            // Every ".0" occurrence in the spec is removed, not just a trailing
                            // one.
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace(".0", "");
                        }
                        else if (yclGz.Equals("x/X替换为×"))
                        {
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace('x', '×').Replace('X', '×');
                        }
                        else if (yclGz.Equals("x/X替换为*"))
                        {
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace('x', '*').Replace('X', '*');
                        }
                        else if (yclGz.Equals("1*截面"))
                        {
                            // Adds an explicit count of 1 to bare cross-sections. Example:
                            // "3*95+50" becomes "3*95+1*50". A value with '*' or '×' but no '+' is
                            // left untouched.
                            string gg = info.XLWBBJDMX_XLGGID.ToString().Trim();
                            if (gg.Contains("*") || gg.Contains("+") || gg.Contains("×"))
                            {
                                if (gg.Contains("+"))
                                {
                                    string[] ggs = gg.ToString().Trim().Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int t = 0; t < ggs.Length; t++)
                                    {
                                        if (!ggs[t].ToString().Trim().Contains("*") && !ggs[t].ToString().Trim().Contains("×")
                                            && !ggs[t].ToString().Trim().Equals(""))
                                        {
                                            ggs[t] = "1*" + ggs[t];
                                        }
                                    }
                                    gg = "";
                                    for (int t = 0; t < ggs.Length; t++)
                                    {
                                        gg += "+" + ggs[t];
                                    }
                                    // Rebuilding prefixes each part with '+', so the leading
                                    // separator is trimmed here.
                                    info.XLWBBJDMX_XLGGID = (gg.TrimStart('+')).TrimEnd('+');
                                }
                            }
                            else
                            {
                                if (!gg.Equals(""))
                                {
                                    // A spec with no separators gets the "1*" prefix only if it
                                    // tests numeric once any (B)/(F) marker is ignored. So "95(B)"
                                    // becomes "1*95(B)", while text with letters is kept as is.
                                    if (DxthIsNumeric(gg.Replace("（", "(").Replace("）", ")").Replace("(B)", "").Replace("(F)", "")))
                                    {
                                        info.XLWBBJDMX_XLGGID = "1*" + gg;
                                    }
                                }
                            }
                        }
                        else if (yclGz.Equals("（）替换为()"))
                        {
                            info.XLWBBJDMX_XLGGID = info.XLWBBJDMX_XLGGID.Replace("（", "(").Replace("）", ")");
                        }
                    }
                }
            }

            // The substitution list comes sorted by priority descending and then by sequence, so
            // higher-priority rows run first. A later row can further rewrite a value that an
            // earlier row produced.
            if (dzqd != null)
            {
                for (int i = 0; i < dzqd.Rows.Count; i++)
                {
                    string th_lx = dzqd.Rows[i]["XLXSBJDXTHDZQD_THLX"].ToString().Trim();
                    string th_qxhzf = dzqd.Rows[i]["XLXSBJDXTHDZQD_THQXHZF"].ToString().Trim();
                    string th_hxhzf = dzqd.Rows[i]["XLXSBJDXTHDZQD_THHXHZF"].ToString().Trim();
                    string th_qggzf = dzqd.Rows[i]["XLXSBJDXTHDZQD_THQGGZF"].ToString().Trim();
                    string th_hggzf = dzqd.Rows[i]["XLXSBJDXTHDZQD_THHGGZF"].ToString().Trim();
                    string th_qdydjzf = dzqd.Rows[i]["XLXSBJDXTHDZQD_THQDYDJZF"].ToString().Trim();
                    string th_hdydjzf = dzqd.Rows[i]["XLXSBJDXTHDZQD_THHDYDJZF"].ToString().Trim();

                    // Types ending in JQTH compare whole values exactly. Types containing ZZ use
                    // the stored "before" text as a .NET regular expression. An invalid pattern
                    // throws, which TryApplyDxthEquivalent turns into a false return.
                    if (th_lx.Equals("XHJQTH"))
                    {
                        if (info.XLWBBJDMX_XLXHID.Equals(th_qxhzf))
                        {
                            info.XLWBBJDMX_XLXHID = th_hxhzf;
                        }
                    }
                    else if (th_lx.Equals("XHZZTH"))
                    {
                        info.XLWBBJDMX_XLXHID = Regex.Replace(info.XLWBBJDMX_XLXHID, th_qxhzf, th_hxhzf);
                    }
                    else if (th_lx.Equals("GGZZTH"))
                    {
                        info.XLWBBJDMX_XLGGID = Regex.Replace(info.XLWBBJDMX_XLGGID, th_qggzf, th_hggzf);
                    }
                    else if (th_lx.Equals("DYDJJQTH"))
                    {
                        if (info.XLWBBJDMX_DYDJID.Equals(th_qdydjzf))
                        {
                            info.XLWBBJDMX_DYDJID = th_hdydjzf;
                        }
                    }
                    else if (th_lx.Equals("XHZZDYDJJQTHDYDJ"))
                    {
                        // The voltage level is replaced only when the model matches the regex and
                        // the voltage level equals the stored value exactly. The model itself is
                        // not rewritten.
                        if (Regex.IsMatch(info.XLWBBJDMX_XLXHID, th_qxhzf) && info.XLWBBJDMX_DYDJID == th_qdydjzf)
                        {
                            info.XLWBBJDMX_DYDJID = th_hdydjzf;
                        }
                    }
                    else if (th_lx.Equals("XHGGJQTH"))
                    {
                        // Both fields must match exactly before both are replaced together, so a
                        // rule never changes just one of them.
                        if (info.XLWBBJDMX_XLXHID == th_qxhzf && info.XLWBBJDMX_XLGGID == th_qggzf)
                        {
                            info.XLWBBJDMX_XLXHID = th_hxhzf;
                            info.XLWBBJDMX_XLGGID = th_hggzf;
                        }
                    }
                    else if (th_lx.Equals("XHGGDYDJJQTH"))
                    {
                        // All three fields must match exactly, and then all three take their
                        // replacement values.
                        if (info.XLWBBJDMX_XLXHID == th_qxhzf && info.XLWBBJDMX_XLGGID == th_qggzf && info.XLWBBJDMX_DYDJID == th_qdydjzf)
                        {
                            info.XLWBBJDMX_XLXHID = th_hxhzf;
                            info.XLWBBJDMX_XLGGID = th_hggzf;
                            info.XLWBBJDMX_DYDJID = th_hdydjzf;
                        }
                    }
                    else if (th_lx.Equals("XHDYDJJQTH"))
                    {
                        if (info.XLWBBJDMX_XLXHID == th_qxhzf && info.XLWBBJDMX_DYDJID == th_qdydjzf)
                        {
                            info.XLWBBJDMX_XLXHID = th_hxhzf;
                            info.XLWBBJDMX_DYDJID = th_hdydjzf;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true, meaning the page's own pre-substitution step should run, when the
        /// equivalent rules are switched off or the rule module is not active.
        /// </summary>
        private bool ShouldRunPageTzxhTzggPreDxth()
        {
            return !UseDxthEquivalentRules || !N_MISPRO.TableCache.DSActiveModule.IsActiveModule(DxthModuleUmid);
        }

        /// <summary>
        /// Returns true only when the rules were loaded and applied to every row of the first
        /// table. A null dataset, an empty dataset, an inactive module or any exception gives
        /// false, and callers then fall back to the regex maps.
        /// </summary>
        private bool TryApplyDxthEquivalent(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return false;
            if (!N_MISPRO.TableCache.DSActiveModule.IsActiveModule(DxthModuleUmid))
                return false;

            try
            {
                TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(DBERP);

                SQL.Clear();
                // Rules flagged TYBZ = 'Y' are excluded, and a null flag counts as active.
                // Ordering by type groups model rules before or after spec rules, and that
                // grouping is the order ApplyDxth applies them in.
                SQL.Add("select XLXSBJDXYCLGZ_YCLLX,XLXSBJDXYCLGZ_YCLGZ from XLXSBJDXYCLGZ where isnull(XLXSBJDXYCLGZ_TYBZ,'N')<>'Y' order by XLXSBJDXYCLGZ_YCLLX ");
                DataSet dsYcl = DBERP.OpenDataSet(SQL);

                SQL.Clear();
                SQL.Add("select XLXSBJDXTHDZQD_THLX,XLXSBJDXTHDZQD_THQXHZF,XLXSBJDXTHDZQD_THHXHZF,XLXSBJDXTHDZQD_THQGGZF,XLXSBJDXTHDZQD_THHGGZF,");
                SQL.Add("       XLXSBJDXTHDZQD_THQDYDJZF,XLXSBJDXTHDZQD_THHDYDJZF,XLXSBJDXTHDZQD_BZ from XLXSBJDXTHDZQD order by  XLXSBJDXTHDZQD_THYXJ desc,XLXSBJDXTHDZQD_XH ");
                DataSet dsDzqd = DBERP.OpenDataSet(SQL);

                // A missing result table becomes null, which ApplyDxth treats as "no rules of this
                // kind" rather than an error.
                DataTable ycl = (dsYcl != null && dsYcl.Tables.Count > 0) ? dsYcl.Tables[0] : null;
                DataTable dzqd = (dsDzqd != null && dsDzqd.Tables.Count > 0) ? dsDzqd.Tables[0] : null;
                DataTable dt = ds.Tables[0];

                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    // Each row is copied into a DxthLineInfo, rewritten, and copied back. Rows are
                    // only changed through DxthLineInfoToRow.
                    DxthLineInfo info = RowToDxthLineInfo(dt.Rows[r]);
                    ApplyDxth(info, ycl, dzqd);
                    DxthLineInfoToRow(info, dt.Rows[r]);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Either the equivalent rules handle both spec and model, or the spec regex map runs first
        /// and then the model regex map.
        /// </summary>
        private void ApplyGgXhOrDxth(ref DataSet ds, bool useDxthEquivalent)
        {
            if (useDxthEquivalent && TryApplyDxthEquivalent(ds))
                return;

            ApplySpecRegexMap(ref ds);
            ApplyModelRegexMap(ref ds);
        }

        /// <summary>
        /// Same fallback as ApplyGgXhOrDxth, but the fallback only rewrites the model. The
        /// equivalent path still applies its spec and voltage rules.
        /// </summary>
        private void ApplyXhOrDxth(ref DataSet ds, bool useDxthEquivalent)
        {
            if (useDxthEquivalent && TryApplyDxthEquivalent(ds))
                return;

            ApplyModelRegexMap(ref ds);
        }

        #region 控件事件
        private void IntiControl()
        {
            // The current selections are read before the combos are cleared. This lets each combo
            // keep its value when that value is still among the rebuilt items.
            string ssXLXHID = ModelCombo.SelectedValue.Trim();
            string ssXLBZID = StandardCombo.SelectedValue.Trim();
            string ssDYDJID = VoltageLevelCombo.SelectedValue.Trim();
            string ssXLYSID = ColorCombo.SelectedValue.Trim();
            int i = 0;
            List<string> lisJLDW = new List<string>();
            lisJLDW.Clear();
            wbBjdId = txtWBBJDID.Text.Trim();
            // An empty SELBJDID page parameter is replaced by a single space before it is used as
            // the query parameter.
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") == true ? " " : PageParam.GetRTrimString("SELBJDID");
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            DataSet ds;
            //型号
            SQL.Clear();
            SQL.Add(" SELECT distinct XLWBBJDMX_XLXHID as ID,XLWBBJDMX_XLXHID as CODE FROM XLWBBJDMX ");
            SQL.Add(" WHERE 1 = 1 and XLWBBJDMX_WBBJDID = :pWBBJDID and XLWBBJDMX_BJDID = :pBJDID ");
            SQL.Add(" and isnull(XLWBBJDMX_XLXHID, ' ') <>' ' ");
            SQL.Add(" order by ID ");
            SQL.ParamByName("pWBBJDID").Value = wbBjdId;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            ds = DBERP.OpenDataSet(SQL);
            ModelCombo.ClearItems();
            // Each of the model, standard and voltage combos starts with a blank entry and a "空"
            // entry. Choosing "空" always keeps the selection.
            ModelCombo.Items.Add(new ListItem("", ""));
            ModelCombo.Items.Add(new ListItem("空", "空"));
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                {
                    ModelCombo.Items.Add(new ListItem(ds.Tables[0].Rows[k]["CODE"].ToString().Trim(), ds.Tables[0].Rows[k]["ID"].ToString().Trim()));
                    // Sets i to 1 when the previous selection still appears among the distinct
                    // values. If no row matches, the selection is reset to blank. When the query
                    // returns no rows, the reset is skipped.
                    if (ds.Tables[0].Rows[k]["ID"].ToString().Trim().Equals(ssXLXHID) || ssXLXHID.Equals("空"))
                    {
                        i = 1;
                    }
                }
                if (0 == i)
                {
                    ModelCombo.SelectedValue = "";
                }
            }
            //标准
            i = 0;
            SQL.Clear();
            // The left join supplies the standard's display name and sort order. Rows are ordered
            // by XLBZ_PX first and then by ID.
            SQL.Add(" SELECT distinct XLWBBJDMX_XLBZID as ID,XLBZ_XLBZLXMC as CODE,XLBZ_PX FROM XLWBBJDMX  ");
            SQL.Add(" left join XLBZ on XLBZ_XLBZID = XLWBBJDMX_XLBZID ");
            SQL.Add(" WHERE 1 = 1 and XLWBBJDMX_WBBJDID = :pWBBJDID and XLWBBJDMX_BJDID = :pBJDID ");
            SQL.Add(" and isnull(XLWBBJDMX_XLBZID, ' ') <>' ' ");
            SQL.Add(" order by XLBZ_PX,ID ");
            SQL.ParamByName("pWBBJDID").Value = wbBjdId;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            ds = DBERP.OpenDataSet(SQL);
            StandardCombo.ClearItems();
            StandardCombo.Items.Add(new ListItem("", ""));
            StandardCombo.Items.Add(new ListItem("空", "空"));
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                {
                    StandardCombo.Items.Add(new ListItem(ds.Tables[0].Rows[k]["CODE"].ToString().Trim(), ds.Tables[0].Rows[k]["ID"].ToString().Trim()));
                    if (ds.Tables[0].Rows[k]["ID"].ToString().Trim().Equals(ssXLBZID) || ssXLBZID.Equals("空"))
                    {
                        i = 1;
                    }
                }
                if (0 == i)
                {
                    StandardCombo.SelectedValue = "";
                }
            }
            //电压等级
            i = 0;
            SQL.Clear();
            SQL.Add("SELECT distinct XLWBBJDMX_DYDJID as ID,XLWBBJDMX_DYDJID as CODE FROM XLWBBJDMX ");
            SQL.Add(" WHERE 1 = 1 and XLWBBJDMX_WBBJDID = :pWBBJDID and XLWBBJDMX_BJDID = :pBJDID ");
            SQL.Add(" and isnull(XLWBBJDMX_DYDJID, ' ') <>' ' ");
            SQL.Add(" order by ID ");
            SQL.ParamByName("pWBBJDID").Value = wbBjdId;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            ds = DBERP.OpenDataSet(SQL);
            VoltageLevelCombo.ClearItems();
            VoltageLevelCombo.Items.Add(new ListItem("", ""));
            VoltageLevelCombo.Items.Add(new ListItem("空", "空"));
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                {
                    VoltageLevelCombo.Items.Add(new ListItem(ds.Tables[0].Rows[k]["CODE"].ToString().Trim(), ds.Tables[0].Rows[k]["ID"].ToString().Trim()));
                    if (ds.Tables[0].Rows[k]["ID"].ToString().Trim().Equals(ssDYDJID) || ssDYDJID.Equals("空"))
                    {
                        i = 1;
                    }
                }
                if (0 == i)
                {
                    VoltageLevelCombo.SelectedValue = "";
                }
            }
            //线路描述
            i = 0;
            SQL.Clear();
            // The colour combo has no "空" entry, so only an exact match to a returned ID keeps the
            // previous selection.
            SQL.Add(" SELECT distinct XLWBBJDMX_XLYSID as ID,XLYSB_XLYSMC as CODE,XLYSB_XSXH FROM XLWBBJDMX ");
            SQL.Add(" left join XLYSB on XLYSB_XLYSID = XLWBBJDMX_XLYSID ");
            SQL.Add(" WHERE 1 = 1 and XLWBBJDMX_WBBJDID = :pWBBJDID and XLWBBJDMX_BJDID = :pBJDID ");
            SQL.Add(" and isnull(XLWBBJDMX_XLYSID, ' ') <>' ' ");
            SQL.Add(" order by XLYSB_XSXH,ID ");
            SQL.ParamByName("pWBBJDID").Value = wbBjdId;
            SQL.ParamByName("pBJDID").Value = sSELBJDID;
            ds = DBERP.OpenDataSet(SQL);
            ColorCombo.ClearItems();
            ColorCombo.Items.Add(new ListItem("", ""));
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                {
                    ColorCombo.Items.Add(new ListItem(ds.Tables[0].Rows[k]["CODE"].ToString().Trim(), ds.Tables[0].Rows[k]["ID"].ToString().Trim()));
                    if (ds.Tables[0].Rows[k]["ID"].ToString().Trim().Equals(ssXLYSID))
                    {
                        i = 1;
                    }
                }
                if (0 == i)
                {
                    ColorCombo.SelectedValue = "";
                }
            }
            //修订状态
            cbxXD.ClearItems();
            cbxXD.Items.Add(new ListItem("", ""));
            cbxXD.Items.Add(new ListItem("已修订", "Y"));
            cbxXD.Items.Add(new ListItem("未修订", "N"));
            cbxXD.ShowValue = false;
            //外购
            cbxWG.ClearItems();
            cbxWG.Items.Add(new ListItem("", ""));
            cbxWG.Items.Add(new ListItem("外购", "Y"));
            cbxWG.Items.Add(new ListItem("非外购", "N"));
            cbxWG.ShowValue = false;
            //计量单位
            UnitCombo.ClearItems();
            UnitCombo.Items.Add(new ListItem("", ""));
            // Configured units from XLBJDUtils.GetJLDWS are listed first, in their comma-separated
            // order with empty items dropped.
            string jldws = XLBJDUtils.GetJLDWS();
            string[] sJLDWS = jldws.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < sJLDWS.Length; j++)
            {
                lisJLDW.Add(sJLDWS[j]);
            }
            foreach (string str in lisJLDW)
            {
                string s = str;
                UnitCombo.Items.Add(new ListItem(s));
            }
            SQL.Clear();
            SQL.Add(" select distinct XLXSJGBMX_JLDW from XLXSJGBMX ");
            SQL.Add(" where 1=1  and XLXSJGBMX_JGBID = :pJGBID");
            SQL.ParamByName("pJGBID").Value = PageParam.GetRTrimString("JGBID");
            ds.Clear();
            ds = DBERP.OpenDataSet(SQL);
            // Units used in the selected price table (JGBID) are added after the configured ones.
            // Any unit already in the configured list is skipped, so no entry is shown twice.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string jldw = ds.Tables[0].Rows[i]["XLXSJGBMX_JLDW"].ToString().Trim();
                    if (lisJLDW.Contains(jldw))
                    {
                        continue;
                    }
                    else UnitCombo.Items.Add(new ListItem(jldw));
                }
            }

            //价格比对筛选
            ResultFilterCombo.ClearItems();
            ResultFilterCombo.Items.Add(new ListItem("", ""));
            ResultFilterCombo.Items.Add(new ListItem("型号不合规", "1"));
            ResultFilterCombo.Items.Add(new ListItem("规格不合规", "2"));
            ResultFilterCombo.Items.Add(new ListItem("电压等级不合规", "3"));
            ResultFilterCombo.Items.Add(new ListItem("型号&规格&电压等级不合规", "4"));
            // Option value "5" changes meaning with the price table. It means "material list not
            // generated" for that kind of table, and otherwise "no <price basis>". The price basis
            // name defaults to "表价" when no code is found.
            if (XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID")))
                ResultFilterCombo.Items.Add(new ListItem("材料清单未生成", "5"));
            else
            {
                string bjflid = PageParam.GetRTrimString("BJFLID");
                string bjlxmc = XLBJDUtils.GetPriceBasisCode(bjflid);
                if (bjlxmc.Equals(""))
                {
                    bjlxmc = "表价";
                }
                ResultFilterCombo.Items.Add(new ListItem("无" + bjlxmc, "5"));
            }
            //替换栏目
            cbxReplaceLM.ClearItems();
            cbxReplaceLM.Items.Add(new ListItem("报价产品", "XLWBBJDMX_BJCP"));
            cbxReplaceLM.Items.Add(new ListItem("型号", "XLWBBJDMX_XLXHID"));
            cbxReplaceLM.Items.Add(new ListItem("规格", "XLWBBJDMX_XLGGID"));
            // The standard column is offered as a replace target only when option BJU028 of
            // 100860043 is not "Y".
            if (GetOption(100860043, "BJU028") != "Y")
                cbxReplaceLM.Items.Add(new ListItem("标准", "XLWBBJDMX_XLBZID"));
            cbxReplaceLM.Items.Add(new ListItem("电压等级", "XLWBBJDMX_DYDJID"));
        }

        #endregion

        #region 业务逻辑
        /// <summary>
        /// Copies the current model, spec and voltage level of every row into OLD_XLXHID,
        /// OLD_XLGGID and OLD_DYDJID. This snapshot is what UpdateXDBZ and UpdateBZ compare
        /// against, so it must be taken before any normalization.
        /// </summary>
        public static void JLYXHGGDY(ref DataSet ds)
        {
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                ds.Tables[0].Rows[j]["OLD_XLXHID"] = ds.Tables[0].Rows[j]["XLWBBJDMX_XLXHID"].ToString();
                ds.Tables[0].Rows[j]["OLD_XLGGID"] = ds.Tables[0].Rows[j]["XLWBBJDMX_XLGGID"].ToString();
                ds.Tables[0].Rows[j]["OLD_DYDJID"] = ds.Tables[0].Rows[j]["XLWBBJDMX_DYDJID"].ToString();
            }
        }
        /// <summary>
        /// Sets the revision flag XDBZ to "Y" on each row whose trimmed model, spec or voltage
        /// level differs from its OLD_ snapshot. Unchanged rows keep their existing flag; the flag
        /// is never cleared here.
        /// </summary>
        public static void UpdateXDBZ(ref DataSet ds)
        {
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                if (
                    !ds.Tables[0].Rows[j]["OLD_XLXHID"].ToString().Trim().Equals(ds.Tables[0].Rows[j]["XLWBBJDMX_XLXHID"].ToString().Trim())
                    || !ds.Tables[0].Rows[j]["OLD_XLGGID"].ToString().Trim().Equals(ds.Tables[0].Rows[j]["XLWBBJDMX_XLGGID"].ToString().Trim())
                    || !ds.Tables[0].Rows[j]["OLD_DYDJID"].ToString().Trim().Equals(ds.Tables[0].Rows[j]["XLWBBJDMX_DYDJID"].ToString().Trim())
                    )
                {
                    ds.Tables[0].Rows[j]["XLWBBJDMX_XDBZ"] = "Y";
                }
            }

        }
        /// <summary>
        /// Records the new values in the remark of each row whose model, spec or voltage level
        /// differs from its snapshot. Running it again on the same rows appends the text again.
        /// </summary>
        public static void UpdateBZ(ref DataSet ds)
        {
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                if (
                    !ds.Tables[0].Rows[j]["OLD_XLXHID"].ToString().Trim().Equals(ds.Tables[0].Rows[j]["XLWBBJDMX_XLXHID"].ToString().Trim())
                    || !ds.Tables[0].Rows[j]["OLD_XLGGID"].ToString().Trim().Equals(ds.Tables[0].Rows[j]["XLWBBJDMX_XLGGID"].ToString().Trim())
                    || !ds.Tables[0].Rows[j]["OLD_DYDJID"].ToString().Trim().Equals(ds.Tables[0].Rows[j]["XLWBBJDMX_DYDJID"].ToString().Trim())
                    )
                {
                    // The text is model-voltage, then a space, then the spec. Example: model
                    // "YJV", voltage "0.6/1kV" and spec "3*95" give "YJV-0.6/1kV 3*95". It becomes
                    // the remark if the remark is blank, or is added after an existing remark with
                    // a space.
                    string str = ds.Tables[0].Rows[j]["XLWBBJDMX_XLXHID"].ToString().Trim() + "-" + ds.Tables[0].Rows[j]["XLWBBJDMX_DYDJID"].ToString().Trim() + " " + ds.Tables[0].Rows[j]["XLWBBJDMX_XLGGID"].ToString().Trim();
                    if (ds.Tables[0].Rows[j]["XLWBBJDMX_BZ"].ToString().Trim().Equals(""))
                        ds.Tables[0].Rows[j]["XLWBBJDMX_BZ"] = str;
                    else
                        ds.Tables[0].Rows[j]["XLWBBJDMX_BZ"] = (ds.Tables[0].Rows[j]["XLWBBJDMX_BZ"].ToString().Trim()) + " " + str;
                }
            }

        }
        #endregion
    }
}
