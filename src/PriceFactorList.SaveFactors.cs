/*
 * Fills the YZZ columns of XLXSJGBYZZ0, one row per XLXSJGBMX line of sJGBID, where each factor id
 * maps to the column XLXSJGBYZZ0_YZZ{id with "JZ" removed}. An optional first stage inserts the
 * missing rows and sums the sTJYSList_ factors into them. A reset then sets the columns of every
 * id in lists 1, 3, 4, 5, 8 and 9 to 0 or -9999. Each list is then resolved against its own
 * XLXSJGBYZZ1/3/4/5/8/9 rules through V_XLXSBJTJ: stage rows under one batch id, merge them by XH,
 * delete them. Ids whose rule has SettleMode "JJ" are collected along the way, and a last merge
 * multiplies their columns by a ratio between sBJU003 and each line's JLDW.
 */
namespace BraraRia.SalesQuote
{
    using BraraRia.N_MISPRO;
    using BraraRia.N_MISPRO.Data;
    using BraraRia.N_MISPRO.Utility;
    using global::Mac;
    using System;
    using System.Collections.Generic;

    public partial class PriceFactorList
    {
        /// <summary>
        /// sJGBID selects the XLXSJGBMX lines, and sMXBH is read only to find the list 3 region.
        /// Each sTJYSList is a comma-separated id list, so 'JZ07' maps to column XLXSJGBYZZ0_YZZ07.
        /// maxXH of 0 means all lines; any other value limits the reset, each staging insert and
        /// the final merge to XH above it. A non-blank sJGCZBID ties the same statements to an
        /// XLXSCLQD row with that JGCZBID and sJGCZBBBID. Lists 1, 3, 4, 5, 8 and 9 are trimmed
        /// unconditionally, so null for any of them throws. This method opens no transaction of its
        /// own.
        /// </summary>
        public static void SavePriceFactors(TDatabase dberp, string sMXBH, string sJGBID, string sTJYSList_, string sTJYSList1, string sTJYSList3, string sTJYSList4, string sTJYSList5, string sTJYSList8, string sTJYSList9, bool bInsertXLXSJGBYZZ0, string sJGCZBID, string sJGCZBBBID, double maxXH, string sBJU003)
        {
            // The session is read once. Its UserName fills both V_XLXSBJTJ_WHR and
            // V_XLXSBJTJ_WHRID in every staging insert below.
            CMISproSession session = CMISproApp.GetSession();
            // Collects every factor id whose rule has SettleMode "JJ", each followed by a comma,
            // from sTJYSList_ and lists 1, 3, 4, 5 and 9; list 8 never adds to it. The final merge
            // multiplies exactly these columns, so each of them must hold a value written in this
            // run when that merge starts. Example: 'JZ01,' then 'JZ04,' give 'JZ01,JZ04,', which
            // is trimmed to 'JZ01,JZ04' at the end.
            string unitFactorIds = string.Empty;
            // Keys are extra length unit names and values are numbers that the final CASE splices
            // in as multipliers against M. The dictionary is loaded even when no "JJ" factor turns
            // up and the ratio statement is never built.
            Dictionary<string, double> lengthUnits = XLBJDUtils.GetLenJLDWTD();
            // One builder serves every statement in the method. Each statement starts with
            // Clear(), then text is added and parameters are bound by name after the text that
            // names them.
            SqlBuilder sql = new SqlBuilder(dberp);
            // This stage alone inserts into XLXSJGBYZZ0. The reset and all later merges only
            // update rows that already exist, so with the flag off, lines that have no row get no
            // factor values.
            if (bInsertXLXSJGBYZZ0)
            {
                MacLog.TraceFormat("AddXLXSJGBYZZ0-InsXLXSJGBYZZ0-Begin", new object[0]);
                // With ids in sTJYSList_, the rows are inserted with those columns already filled.
                // Otherwise the else branch inserts bare rows that carry only JGBID and XH.
                if (!sTJYSList_.Trim().Equals(""))
                {
                    // RemoveEmptyEntries drops blanks, so 'JZ01,,JZ02,' gives two ids. Each entry
                    // is trimmed again where used, because spaces after commas survive the split,
                    // e.g. 'JZ01, JZ02'.
                    string[] factorIds = sTJYSList_.Trim().Split(new char[]
                    {
                        ','
                    }, StringSplitOptions.RemoveEmptyEntries);
                    sql.Clear();
                    // The insert's column list and the select's pivot list are built from the same
                    // array in the same order. Because the insert maps by position, this keeps the
                    // value of factor k in column k; the two loops must stay in step.
                    sql.Add("insert into XLXSJGBYZZ0(XLXSJGBYZZ0_JGBID,XLXSJGBYZZ0_XH");
                    for (int index = 0; index < factorIds.Length; ++index)
                    {
                        // Only a SettleMode of exactly "JJ" queues the id for the unit ratio. The
                        // same lookup is repeated for the ids of the later lists.
                        if (XLBJDUtils.GetYZXXByYZID(factorIds[index].Trim()).SettleMode == "JJ")
                            unitFactorIds = unitFactorIds + factorIds[index].Trim() + ",";
                        // Replace removes every "JZ" in the id, not only a leading one. 'JZ05'
                        // gives XLXSJGBYZZ0_YZZ05, and an id without "JZ" is used unchanged as the
                        // column suffix.
                        sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}", (object)factorIds[index].Trim().Replace("JZ", "")));
                    }
                    sql.Add(") ");
                    sql.Add("select XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                    for (int index = 0; index < factorIds.Length; ++index)
                        sql.Add(string.Format(",sum(CASE XLXSTZYZ_YZID WHEN '{0}' THEN XLXSJGBYZZ_YZZ ELSE 0 END) as YZZ{1}", (object)factorIds[index].Trim(), (object)factorIds[index].Trim().Replace("JZ", "")));
                    // The comma join pairs each line with each qualifying factor row. The factor
                    // rows are not tied to the line or to :pJGBID, so for one factor every
                    // inserted line gets the same sum. A line is inserted here only if at least
                    // one factor row qualifies.
                    sql.Add(" from XLXSJGBMX,XLXSTZYZ,XLXSJGBYZZ ");
                    sql.Add("where XLXSJGBMX_JGBID=:pJGBID ");
                    // A nonzero maxXH restricts the insert to lines numbered after it. Example:
                    // with maxXH 20, XH 21 and 22 qualify and XH 20 does not.
                    if (maxXH != 0d)
                    {
                        sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                        sql.ParamByName("pmaxXH").Value = (object)maxXH;
                    }
                    // GetWhereEqual builds the id condition from the whole trimmed list string.
                    // Only XLXSTZYZ rows with MXBH 'JZJ' and a blank TJYS feed these sums, while
                    // lists 3, 5 and 8 below read TJYS '3', '5' and '8'.
                    sql.Add("and XLXSTZYZ_MXBH='JZJ' and " + CMISproDataBase.GetWhereEqual("XLXSTZYZ_YZID", sTJYSList_.Trim()));
                    sql.Add("and XLXSTZYZ_TJYS=' ' and XLXSJGBYZZ_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ_YZID=XLXSTZYZ_YZID ");
                    // The NOT EXISTS skips any line that already has a row for this sJGBID, so
                    // calling the method again adds no second row for a line.
                    sql.Add("and not exists ");
                    sql.Add("( ");
                    sql.Add("select 1 ");
                    sql.Add("from XLXSJGBYZZ0 ");
                    sql.Add("where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    sql.Add("and XLXSJGBYZZ0_XH=XLXSJGBMX_XH ");
                    sql.Add(") ");
                    sql.Add("  group by XLXSJGBMX_JGBID,XLXSJGBMX_XH,XLXSJGBMX_JLDW");
                    sql.ParamByName("pJGBID").Value = (object)sJGBID;
                    dberp.ExecSQL(sql);
                    // Lines skipped above keep the "JJ" values that the unit ratio at the end
                    // already multiplied on an earlier run. They are set back to the value the
                    // insert gives, so each run multiplies the same value once.
                    string[] baseUnitIds = unitFactorIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // At this point unitFactorIds holds only "JJ" ids from sTJYSList_, because
                    // lists 1 to 9 are read later. An empty array skips the update.
                    if (baseUnitIds.Length > 0)
                    {
                        sql.Clear();
                        sql.Add("update XLXSJGBYZZ0 set ");
                        for (int index = 0; index < baseUnitIds.Length; ++index)
                        {
                            // Each SET entry recomputes the column as the total the insert used:
                            // the sum of XLXSJGBYZZ_YZZ for that id with MXBH 'JZJ' and a blank
                            // TJYS, or 0 through isnull. Parameters are numbered by loop index, so
                            // ids JZ01 and JZ03 bind :pYZID0 and :pYZID1, and each subquery gets
                            // its own id.
                            sql.Add(string.Format("{0}XLXSJGBYZZ0_YZZ{1}=isnull((select sum(XLXSJGBYZZ_YZZ) from XLXSTZYZ,XLXSJGBYZZ where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID{2} and XLXSTZYZ_TJYS=' ' and XLXSJGBYZZ_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ_YZID=XLXSTZYZ_YZID),0)", index == 0 ? "" : ",", (object)baseUnitIds[index].Replace("JZ", ""), (object)index));
                            sql.ParamByName("pYZID" + index).Value = (object)baseUnitIds[index];
                        }
                        // The update covers every row of sJGBID after maxXH, including rows
                        // inserted just above. Those rows end with the same numbers, since both
                        // statements compute the same sum.
                        sql.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBYZZ0_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                    }
                    MacLog.TraceFormat("AddXLXSJGBYZZ0-InsXLXSJGBYZZ0-调价因素为空1-end", new object[0]);
                }
                else
                {
                    // Without factor ids the rows carry only JGBID and XH, and the other columns
                    // take the table's defaults. Unlike the branch above, every line after maxXH
                    // is inserted here, whether or not any factor row exists.
                    sql.Clear();
                    sql.Add("insert into XLXSJGBYZZ0(XLXSJGBYZZ0_JGBID,XLXSJGBYZZ0_XH) ");
                    sql.Add("select XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                    sql.Add(" from XLXSJGBMX ");
                    sql.Add("where XLXSJGBMX_JGBID=:pJGBID ");
                    if (maxXH != 0d)
                    {
                        sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                        sql.ParamByName("pmaxXH").Value = (object)maxXH;
                    }
                    sql.Add("and not exists ");
                    sql.Add("( ");
                    sql.Add("select 1 ");
                    sql.Add("from XLXSJGBYZZ0 ");
                    sql.Add("where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    sql.Add("and XLXSJGBYZZ0_XH=XLXSJGBMX_XH ");
                    sql.Add(") ");
                    sql.ParamByName("pJGBID").Value = (object)sJGBID;
                    dberp.ExecSQL(sql);
                    MacLog.TraceFormat("AddXLXSJGBYZZ0-InsXLXSJGBYZZ0-调价因素为空2-end", new object[0]);
                }
            }
            // The reset runs when any of the six lists has text after trimming. It builds one
            // UPDATE that gives each listed column a starting value, because the merges below
            // write only the lines they match; every other row of sJGBID in range keeps this
            // starting value instead of an older one.
            if (!sTJYSList1.Trim().Equals("") || !sTJYSList3.Trim().Equals("") || !sTJYSList4.Trim().Equals("") || !sTJYSList5.Trim().Equals("") || !sTJYSList8.Trim().Equals("") || !sTJYSList9.Trim().Equals(""))
            {
                // The keys are factor ids, and only the keys are read. An id found here starts at
                // -9999 instead of 0.
                Dictionary<string, string> nonStandardItems = XLBJDInfo.GetNonStandardPriceItems(sJGBID);
                string[] list1Ids = sTJYSList1.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] list3Ids = sTJYSList3.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] list4Ids = sTJYSList4.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] list5Ids = sTJYSList5.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] list8Ids = sTJYSList8.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] list9Ids = sTJYSList9.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // hasAssignment records whether any SET entry has been written, so only the first
                // entry across all six lists goes without a leading comma. Example: list 1 empty,
                // list 3 'JZ05,JZ06' and list 4 'JZ09' give
                // 'XLXSJGBYZZ0_YZZ05=0,XLXSJGBYZZ0_YZZ06=0,XLXSJGBYZZ0_YZZ09=0'.
                bool hasAssignment = false;
                sql.Clear();
                sql.Add("update XLXSJGBYZZ0 set ");
                // List 1 is written first, so its loop needs to test only the index. The later
                // lists test hasAssignment before the index.
                if (!sTJYSList1.Trim().Equals(""))
                {
                    for (int index = 0; index < list1Ids.Length; ++index)
                    {
                        int factorValue = 0;
                        if (nonStandardItems.ContainsKey(list1Ids[index].Trim()))
                            factorValue = -9999;
                        // factorValue is written into the SQL text as a literal, not as a
                        // parameter. It is either 0 or -9999.
                        if (index == 0)
                            sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", (object)list1Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        else
                            sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list1Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        hasAssignment = true;
                    }
                }
                if (!sTJYSList3.Trim().Equals(""))
                {
                    for (int index = 0; index < list3Ids.Length; ++index)
                    {
                        int factorValue = 0;
                        if (nonStandardItems.ContainsKey(list3Ids[index].Trim()))
                            factorValue = -9999;
                        // Once hasAssignment is true, every entry of this and the later lists
                        // takes a leading comma, whatever its index.
                        if (hasAssignment)
                        {
                            sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list3Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        else
                        {
                            if (index == 0)
                                sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", (object)list3Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                            else
                                sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list3Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        hasAssignment = true;
                    }
                }
                if (!sTJYSList4.Trim().Equals(""))
                {
                    for (int index = 0; index < list4Ids.Length; ++index)
                    {
                        int factorValue = 0;
                        if (nonStandardItems.ContainsKey(list4Ids[index].Trim()))
                            factorValue = -9999;
                        if (hasAssignment)
                        {
                            sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list4Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        else
                        {
                            if (index == 0)
                                sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", (object)list4Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                            else
                                sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list4Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        hasAssignment = true;
                    }
                }
                if (!sTJYSList5.Trim().Equals(""))
                {
                    for (int index = 0; index < list5Ids.Length; ++index)
                    {
                        int factorValue = 0;
                        if (nonStandardItems.ContainsKey(list5Ids[index].Trim()))
                            factorValue = -9999;
                        if (hasAssignment)
                        {
                            sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list5Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        else
                        {
                            if (index == 0)
                                sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", (object)list5Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                            else
                                sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list5Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        hasAssignment = true;
                    }
                }
                if (!sTJYSList8.Trim().Equals(""))
                {
                    for (int index = 0; index < list8Ids.Length; ++index)
                    {
                        int factorValue = 0;
                        if (nonStandardItems.ContainsKey(list8Ids[index].Trim()))
                            factorValue = -9999;
                        if (hasAssignment)
                        {
                            sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list8Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        else
                        {
                            if (index == 0)
                                sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", (object)list8Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                            else
                                sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list8Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        hasAssignment = true;
                    }
                }
                if (!sTJYSList9.Trim().Equals(""))
                {
                    for (int index = 0; index < list9Ids.Length; ++index)
                    {
                        int factorValue = 0;
                        if (nonStandardItems.ContainsKey(list9Ids[index].Trim()))
                            factorValue = -9999;
                        if (hasAssignment)
                        {
                            sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list9Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        else
                        {
                            if (index == 0)
                                sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", (object)list9Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                            else
                                sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", (object)list9Ids[index].Trim().Replace("JZ", ""), (object)factorValue));
                        }
                        hasAssignment = true;
                    }
                }
                // The WHERE limits the reset to rows of sJGBID after maxXH. That is the same range
                // the staging passes write, so rows outside it keep their values.
                sql.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                if (maxXH != 0d)
                {
                    sql.Add(" and XLXSJGBYZZ0_XH > :pmaxXH ");
                    sql.ParamByName("pmaxXH").Value = (object)maxXH;
                }
                // With a non-blank sJGCZBID, only rows whose line has an XLXSCLQD row with that
                // JGCZBID and the trimmed sJGCZBBBID are reset. The EXISTS links each row to its
                // line through JGBID and XH.
                if (!sJGCZBID.Trim().Equals(""))
                {
                    sql.Add(" and exists(select 1 from XLXSJGBMX");
                    sql.Add("             left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    sql.Add("            where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=XLXSJGBYZZ0_XH ");
                    sql.Add("              and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                    sql.Add("            )");
                    sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                    sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                }
                sql.ParamByName("pJGBID").Value = (object)sJGBID;
                // The begin and end traces bracket this single update, so a log that shows begin
                // without end places the failure in it.
                MacLog.TraceFormat("AddXLXSJGBYZZ0-清空TJYS<>' '的调价因子值-begin", new object[0]);
                dberp.ExecSQL(sql);
                MacLog.TraceFormat("AddXLXSJGBYZZ0-清空TJYS<>' '的调价因子值-end", new object[0]);
            }
            // One NewID value is the V_XLXSBJTJ_ID of every staging insert in this call. Each
            // insert, merge and delete triple leaves no rows under that id, which keeps each merge
            // from reading rows staged by an earlier pass.
            int batchId = CMISproDataBase.NewID("DBERP", "V_XLXSBJTJ");
            // serverTime is read once and shared by all staging rows as V_XLXSBJTJ_TIMESTAMP.
            // V_XLXSBJTJ_WHSJ takes the local DateTime.Now at each insert instead, so the two
            // columns can differ.
            DateTime serverTime = MISproUtils.GetServerTime();
            // List 1 resolves each id from XLXSJGBYZZ1 rows that belong to the rule's OrgId, in
            // two passes. This Split keeps empty entries, so the blank check below skips the empty
            // entries that ',,' or a trailing comma leave.
            if (!sTJYSList1.Trim().Equals(""))
            {
                string[] factorIds = sTJYSList1.Split(new char[]
                {
                    ','
                });
                for (int index = 0; index < factorIds.Length; ++index)
                {
                    if (!factorIds[index].Trim().Equals(""))
                    {
                        // ruleInfo supplies SettleMode for the "JJ" check, and OrgId for
                        // :pTJJGBID. The rule rows are therefore read from XLXSJGBYZZ1 under that
                        // OrgId, not under sJGBID.
                        AdjustmentRuleInfo ruleInfo = XLBJDUtils.GetYZXXByYZID(factorIds[index].Trim());
                        if (ruleInfo.SettleMode == "JJ")
                            unitFactorIds = unitFactorIds + factorIds[index].Trim() + ",";
                        sql.Clear();
                        // Pass 1 stages a value for each line whose XLXHID, XLGGID and DYDJID
                        // match a rule row with blank XLBZID. Pass 2 also requires XLBZID to match
                        // and merges last, so for a line matched by both passes, the
                        // XLBZID-specific value stays.
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        // The alias YZZ{id} is only a label. The insert maps by position, so the
                        // fourth select item fills V_XLXSBJTJ_YZZ.
                        sql.Add(string.Format(",XLXSJGBYZZ1_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX ");
                        // With a non-blank sJGCZBID the material list is joined, and the WHERE
                        // then requires its JGCZBID and JGCZBBBID. Although this is a left join,
                        // that condition drops any line without a matching XLXSCLQD row; the same
                        // pattern repeats in every pass below.
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("  ,XLXSJGBYZZ1 ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        // These conditions select the rule's own rows. The next condition ties
                        // them to the line by XLXHID, XLGGID and DYDJID, and accepts only a blank
                        // XLBZID.
                        sql.Add("  and XLXSJGBYZZ1_JGBID=:pTJJGBID and XLXSJGBYZZ1_YZID=:pYZID ");
                        sql.Add("  and XLXSJGBYZZ1_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ1_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ1_XLBZID=' ' and XLXSJGBYZZ1_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        // The merge reads only staging rows under batchId for this sJGBID and
                        // matches them to XLXSJGBYZZ0 rows by XH. It has no insert clause, so a
                        // staged line without an XLXSJGBYZZ0 row is dropped, and a row with
                        // nothing staged keeps its reset value.
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        // Only the current factor's column is set. The other columns of the row
                        // are untouched, so passes for different ids do not disturb each other.
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        // Deleting the batch right after its merge empties V_XLXSBJTJ for this id.
                        // Without it, the next merge would see these rows again next to its own,
                        // and a line could appear twice in its source.
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ1_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        // Here the material list joins to the rule row's keys, XLBZID included,
                        // rather than to the line's. The WHERE below makes those keys equal to the
                        // line's.
                        sql.Add("  from XLXSJGBMX,XLXSJGBYZZ1 ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBYZZ1_XLXHID and XLXSCLQD_XLGGID=XLXSJGBYZZ1_XLGGID and XLXSCLQD_XLBZID=XLXSJGBYZZ1_XLBZID and XLXSCLQD_DYDJID=XLXSJGBYZZ1_DYDJID ");
                        }
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        sql.Add("  and XLXSJGBYZZ1_JGBID=:pTJJGBID and XLXSJGBYZZ1_YZID=:pYZID ");
                        // Unlike pass 1, XLBZID must equal the line's own XLBZID. For a line whose
                        // XLBZID is blank, both passes match the same rule rows.
                        sql.Add("  and XLXSJGBYZZ1_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ1_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ1_XLBZID=XLXSJGBMX_XLBZID and XLXSJGBYZZ1_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                    }
                }
            }
            // List 3 reads XLXSJGBYZZ3 values for one sales region instead of by OrgId, and
            // fetches ruleInfo only for the "JJ" check. Each id runs four passes, and each pass
            // adds a join condition to the one before. Where several passes match a line, the
            // value merged last stays.
            if (!sTJYSList3.Trim().Equals(""))
            {
                string[] factorIds = sTJYSList3.Split(new char[]
                {
                    ','
                });
                sql.Clear();
                // The region list is read from the XLXSJGB row keyed by sMXBH and sJGBID, once
                // before the loop.
                sql.Add("select XLXSJGB_XSQYIDS from XLXSJGB where XLXSJGB_MXBH=:pMXBH and XLXSJGB_JGBID=:pJGBID");
                sql.ParamByName("pMXBH").Value = (object)sMXBH;
                sql.ParamByName("pJGBID").Value = (object)sJGBID;
                // Only the first entry of XLXSJGB_XSQYIDS is used: 'R1,R2' gives 'R1', and a blank
                // or null column gives an empty string. With no matching XLXSJGB row, Rows[0]
                // throws before any list 3 id is processed.
                string regionId = dberp.OpenDataSet(sql).Tables[0].Rows[0][0].ToString().Trim().Split(new char[] { ',' })[0].Trim();
                for (int index = 0; index < factorIds.Length; ++index)
                {
                    if (!factorIds[index].Trim().Equals(""))
                    {
                        AdjustmentRuleInfo ruleInfo = XLBJDUtils.GetYZXXByYZID(factorIds[index].Trim());
                        if (ruleInfo.SettleMode == "JJ")
                            unitFactorIds = unitFactorIds + factorIds[index].Trim() + ",";
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        // isnull turns a missing rule value into 0. The WHERE drops every line for
                        // which the subquery found no row, so 0 is staged only where the matched
                        // rule row itself holds null.
                        sql.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add(" from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        // The line's model row in XLXHB supplies DTCLID, which is the only link
                        // between the line and the rule in this pass.
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("left join ");
                        sql.Add("( ");
                        sql.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        sql.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        sql.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        // Pass 1 takes rule rows with a blank XLXHID and ZXJM 0, and matches them
                        // on DTCLID alone.
                        sql.Add(" and XLXSJGBYZZ3_XLXHID=' '");
                        sql.Add(" and XLXSJGBYZZ3_ZXJM=0");
                        sql.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        sql.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        sql.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // isnull(YZID,' ')<>' ' removes the lines for which the left join found no
                        // rule. Only matched lines reach V_XLXSBJTJ; unmatched lines keep their
                        // reset value or the value from an earlier pass.
                        sql.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        // Every list 3 pass binds the same regionId, read once above the loop.
                        sql.ParamByName("pXSQYID").Value = (object)regionId;
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        sql.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add(" from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        // The line's XLGGID is looked up in XLXSBJXLGGTHB, and its XLGGIDCH,
                        // together with the model's XLGGJDGZ (defaulting to '0'), selects the
                        // XLGGB row whose DTJMZHID is compared below. A spec missing from
                        // XLXSBJXLGGTHB makes the lookup use ' ' as the XLGGB id.
                        sql.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB11 on XLXSBJXLGGTHB_JGB11.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB11.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("left join ");
                        sql.Add("( ");
                        sql.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_ZXJM as ZXJM,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        sql.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        sql.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        sql.Add(" and XLXSJGBYZZ3_XLXHID=' ' ");
                        // Pass 2 takes rule rows with a blank XLXHID and a nonzero ZXJM.
                        sql.Add(" and XLXSJGBYZZ3_ZXJM<>0 ");
                        sql.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        sql.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        sql.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // A rule row with ZXJM applies when ZXJM as text equals the spec's
                        // DTJMZHID, or equals the part before a '/' in it. For a ZXJM whose text
                        // is '25', both '25' and '25/x' qualify and '250' does not.
                        sql.Add("         and ((convert(char,a.ZXJM)=XLGGB_DTJMZHID) or (XLGGB_DTJMZHID like (rtrim(convert(char,a.ZXJM))||'/%'))) ");
                        sql.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pXSQYID").Value = (object)regionId;
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        sql.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add(" from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("left join ");
                        sql.Add("( ");
                        sql.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_XLXHID as XLXHID,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        sql.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        sql.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        // Pass 3 drops the blank-XLXHID filter, keeps ZXJM 0, and requires the
                        // rule's XLXHID to equal the line's XLXHID.
                        sql.Add(" and XLXSJGBYZZ3_ZXJM=0");
                        sql.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        sql.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        sql.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        sql.Add("         and a.XLXHID=XLXSJGBMX_XLXHID");
                        sql.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pXSQYID").Value = (object)regionId;
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        sql.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add(" from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB12 on XLXSBJXLGGTHB_JGB12.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB12.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("left join ");
                        sql.Add("( ");
                        sql.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_XLXHID as XLXHID,XLXSJGBYZZ3_ZXJM as ZXJM,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        sql.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        sql.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        // Pass 4 combines both conditions: the rule's XLXHID equals the line's,
                        // and its nonzero ZXJM matches the spec's DTJMZHID. It is the narrowest
                        // match and merges last.
                        sql.Add(" and XLXSJGBYZZ3_ZXJM<>0 ");
                        sql.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        sql.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        sql.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        sql.Add("         and a.XLXHID=XLXSJGBMX_XLXHID");
                        sql.Add("         and ((convert(char,a.ZXJM)=XLGGB_DTJMZHID) or (XLGGB_DTJMZHID like (rtrim(convert(char,a.ZXJM))||'/%'))) ");
                        sql.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pXSQYID").Value = (object)regionId;
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                    }
                }
            }
            // List 4 reads XLXSJGBYZZ4 rows under the rule's OrgId in four passes, matched on
            // model and on a DTJM1 range. The passes differ in whether DYDJID and XXJGID must be
            // blank or equal the line's, from both blank in pass 1 to both matched in pass 4.
            if (!sTJYSList4.Trim().Equals(""))
            {
                string[] factorIds = sTJYSList4.Split(new char[]
                {
                    ','
                });
                for (int index = 0; index < factorIds.Length; ++index)
                {
                    if (!factorIds[index].Trim().Equals(""))
                    {
                        AdjustmentRuleInfo ruleInfo = XLBJDUtils.GetYZXXByYZID(factorIds[index].Trim());
                        if (ruleInfo.SettleMode == "JJ")
                            unitFactorIds = unitFactorIds + factorIds[index].Trim() + ",";
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        // The spec passes through XLXSBJXLGGTHB to XLGGB, and from XLGGB's
                        // DTJMZHID to XLDTJMZHB, whose DTJM1 is tested against the rule's range.
                        // When that chain breaks, ISNULL gives DTJM1 the value 0.
                        sql.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB13 on XLXSBJXLGGTHB_JGB13.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB13.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        sql.Add("  left join ( ");
                        sql.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        sql.Add("  from XLXSJGBYZZ4 ");
                        sql.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        // Pass 1 accepts only rule rows whose DYDJID and XXJGID are both blank.
                        sql.Add("  and XLXSJGBYZZ4_DYDJID=' '");
                        sql.Add("  and XLXSJGBYZZ4_XXJGID=' ' ");
                        sql.Add("  ) a ");
                        sql.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        // The range test requires ZXJMXX <= DTJM1, and also ZXJMSX >= DTJM1 unless
                        // ZXJMSX is 0, which leaves the top open. Example with DTJM1 25: XX 10 and
                        // SX 0 qualify, XX 10 and SX 30 qualify, XX 10 and SX 20 do not.
                        sql.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        // XLXSJGBYZZ4_XLXHID<>' ' is not true for lines the left join left without
                        // a rule, so only lines with a matching rule row are staged.
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        // The trimmed OrgId of the rule binds :pTJJGBID, and all four list 4
                        // passes read their rule rows under it.
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB14 on XLXSBJXLGGTHB_JGB14.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB14.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        sql.Add("  left join ( ");
                        sql.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        sql.Add("  from XLXSJGBYZZ4 ");
                        sql.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        // Pass 2 keeps DYDJID blank but no longer demands a blank XXJGID. The join
                        // then requires the rule's XXJGID to equal the spec's XLGGB_XXJGID.
                        sql.Add("  and XLXSJGBYZZ4_DYDJID=' '");
                        sql.Add("  ) a ");
                        sql.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        sql.Add("  and XLXSJGBYZZ4_XXJGID=XLGGB_XXJGID ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("  left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB16 on XLXSBJXLGGTHB_JGB16.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB16.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        sql.Add("  left join ( ");
                        sql.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        sql.Add("  from XLXSJGBYZZ4 ");
                        sql.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        // Pass 3 requires a blank XXJGID and matches the rule's DYDJID to the
                        // line's DYDJID.
                        sql.Add("  and XLXSJGBYZZ4_XXJGID=' '");
                        sql.Add("  ) a ");
                        sql.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        sql.Add("  and XLXSJGBYZZ4_DYDJID=XLXSJGBMX_DYDJID ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("     left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("   left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB17 on XLXSBJXLGGTHB_JGB17.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("   left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB17.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("   left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        sql.Add("  left join ( ");
                        sql.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        sql.Add("  from XLXSJGBYZZ4 ");
                        sql.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        // Pass 4 filters neither field in the subquery. The join matches DYDJID to
                        // the line and XXJGID to the spec, so only rule rows set for both apply,
                        // and they merge last.
                        sql.Add("  ) a ");
                        sql.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        sql.Add("  and XLXSJGBYZZ4_DYDJID=XLXSJGBMX_DYDJID ");
                        sql.Add("  and XLXSJGBYZZ4_XXJGID=XLGGB_XXJGID");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID  and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                    }
                }
            }
            // List 5 reads XLXSJGBYZZ5 through XLXSTZYZ rows with TJYS '5', so the rule's JGBID
            // comes from XLXSTZYZ and not from ruleInfo.OrgId. ruleInfo serves only the "JJ"
            // check. Pass 1 takes a blank DYDJID, and pass 2 then overwrites with rows that match
            // the line's DYDJID.
            if (!sTJYSList5.Trim().Equals(""))
            {
                string[] factorIds = sTJYSList5.Split(new char[]
                {
                    ','
                });
                for (int index = 0; index < factorIds.Length; ++index)
                {
                    if (!factorIds[index].Trim().Equals(""))
                    {
                        AdjustmentRuleInfo ruleInfo = XLBJDUtils.GetYZXXByYZID(factorIds[index].Trim());
                        if (ruleInfo.SettleMode == "JJ")
                            unitFactorIds = unitFactorIds + factorIds[index].Trim() + ",";
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ5_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        // XLXSTZYZ and XLXSJGBYZZ5 are comma-joined, and their link to the line
                        // sits in the WHERE, so only lines with a matching rule row are staged.
                        sql.Add("  from XLXSTZYZ,XLXSJGBYZZ5,XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("   left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("   left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB18 on XLXSBJXLGGTHB_JGB18.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("   left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB18.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("   left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        sql.Add("  and XLXSTZYZ_TJYS='5' and XLXSJGBYZZ5_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ5_YZID=XLXSTZYZ_YZID ");
                        sql.Add("  and XLXSJGBYZZ5_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("  and XLXSJGBYZZ5_ZXJMXX<=ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ5_ZXJMSX=0)");
                        // Besides the DTJM1 range, the spec's GGZXS must fall between ZXSXX and
                        // ZXSSX, with the top left open when ZXSSX is 0. Example: ZXSXX 3, ZXSSX 0
                        // and GGZXS 5 qualify; ZXSSX 4 would not. GGZXS has no ISNULL, so a line
                        // with no XLGGB row fails this test.
                        sql.Add("  and XLXSJGBYZZ5_ZXSXX<=XLGGB_GGZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=XLGGB_GGZXS) or XLXSJGBYZZ5_ZXSSX=0)");
                        sql.Add("  and XLXSJGBYZZ5_DYDJID=' '");
                        // List 5 binds no :pTJJGBID, because its rule rows are found through
                        // XLXSTZYZ instead.
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ5_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSTZYZ,XLXSJGBYZZ5,XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB15 on XLXSBJXLGGTHB_JGB15.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        sql.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB15.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        sql.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        sql.Add("  and XLXSTZYZ_TJYS='5' and XLXSJGBYZZ5_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ5_YZID=XLXSTZYZ_YZID ");
                        sql.Add("  and XLXSJGBYZZ5_XLXHID=XLXSJGBMX_XLXHID ");
                        sql.Add("  and XLXSJGBYZZ5_ZXJMXX<=ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ5_ZXJMSX=0)");
                        sql.Add("  and XLXSJGBYZZ5_ZXSXX<=XLGGB_GGZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=XLGGB_GGZXS) or XLXSJGBYZZ5_ZXSSX=0)");
                        // Pass 2 requires the rule's DYDJID to equal the line's DYDJID. Lines it
                        // matches overwrite the value that pass 1 merged from a blank-DYDJID row.
                        sql.Add("  and XLXSJGBYZZ5_DYDJID=XLXSJGBMX_DYDJID ");
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                    }
                }
            }
            // List 8 runs a single pass and never calls GetYZXXByYZID, so its ids are not added to
            // unitFactorIds and the final ratio leaves their columns alone. The CASE below scales
            // their values instead.
            if (!sTJYSList8.Trim().Equals(""))
            {
                string[] factorIds = sTJYSList8.Split(new char[]
                {
                    ','
                });
                for (int index = 0; index < factorIds.Length; ++index)
                {
                    if (!factorIds[index].Trim().Equals(""))
                    {
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH,");
                        // Values are scaled by the line's JLDW. The T group keeps the value, the
                        // Kg group divides it by 1000, and any other unit multiplies it by CLZL
                        // and divides by 1000. Example with YZZ8 2000: 'T' gives 2000, 'Kg' gives
                        // 2, and 'M' with CLZL 500 gives 1000.
                        sql.Add("   case when XLXSJGBMX_JLDW in ('T', '吨') then isnull(XLXSJGBYZZ8_YZZ,0)  ");
                        sql.Add("   when XLXSJGBMX_JLDW in ('Kg', '千克','公斤') then isnull(XLXSJGBYZZ8_YZZ,0)/1000  ");
                        // ISNULL covers a missing CLZL and a missing YZZ8 value alike, so the
                        // staged value is 0 rather than null.
                        sql.Add(string.Format(" else ISNULL(XLXSJGBYZZ8_YZZ * XLXSCLQD_CLZL/1000,0) end as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX,XLXSTZYZ,XLXSJGBYZZ8 ");
                        // The material list is joined on all four keys of the rule row. Those
                        // equal the line's keys through the WHERE conditions, so CLZL belongs to
                        // the line's own item. Only the approved row (WPID 'ZZZZ') supplies it, so
                        // a list still in approval that holds the same item adds no second row.
                        sql.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBYZZ8_XLXHID and XLXSCLQD_XLGGID=XLXSJGBYZZ8_XLGGID and XLXSCLQD_XLBZID=XLXSJGBYZZ8_XLBZID and XLXSCLQD_DYDJID=XLXSJGBYZZ8_DYDJID and XLXSCLQD_WPID='ZZZZ' ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        sql.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        sql.Add("  and XLXSTZYZ_TJYS='8' and XLXSJGBYZZ8_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ8_YZID=XLXSTZYZ_YZID ");
                        // The rule row must match the line on all four keys, XLXHID, XLGGID,
                        // XLBZID and DYDJID. Its JGBID comes from the XLXSTZYZ rows with TJYS '8'.
                        sql.Add("  and XLXSJGBYZZ8_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ8_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ8_XLBZID=XLXSJGBMX_XLBZID and XLXSJGBYZZ8_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                    }
                }
            }
            // List 9 reads XLXSJGBYZZ9 rows under the rule's OrgId in two passes. Both match
            // XLXHID, XLGGID and DYDJID, with no XLBZID condition, and both write the same column,
            // so for a line that both passes match, the second merge's value stays.
            if (!sTJYSList9.Trim().Equals(""))
            {
                string[] factorIds = sTJYSList9.Split(new char[]
                {
                    ','
                });
                for (int index = 0; index < factorIds.Length; ++index)
                {
                    if (!factorIds[index].Trim().Equals(""))
                    {
                        AdjustmentRuleInfo ruleInfo = XLBJDUtils.GetYZXXByYZID(factorIds[index].Trim());
                        if (ruleInfo.SettleMode == "JJ")
                            unitFactorIds = unitFactorIds + factorIds[index].Trim() + ",";
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ9_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.Add("  from XLXSJGBMX ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            // This material list join compares XLXHID, XLGGID and DYDJID only;
                            // XLBZID plays no part anywhere in list 9.
                            sql.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        sql.Add("  ,XLXSJGBYZZ9 ");
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        sql.Add("  and XLXSJGBYZZ9_JGBID=:pTJJGBID and XLXSJGBYZZ9_YZID=:pYZID ");
                        sql.Add("  and XLXSJGBYZZ9_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ9_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ9_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        sql.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        sql.Add(string.Format(",XLXSJGBYZZ9_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        // Pass 2 joins the material list to the rule row's keys instead of the
                        // line's. The WHERE makes those keys equal to the line's.
                        sql.Add("  from XLXSJGBMX,XLXSJGBYZZ9 ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBYZZ9_XLXHID and XLXSCLQD_XLGGID=XLXSJGBYZZ9_XLGGID and XLXSCLQD_DYDJID=XLXSJGBYZZ9_DYDJID ");
                        }
                        sql.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (maxXH != 0d)
                        {
                            sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            sql.ParamByName("pmaxXH").Value = (object)maxXH;
                        }
                        sql.Add("  and XLXSJGBYZZ9_JGBID=:pTJJGBID and XLXSJGBYZZ9_YZID=:pYZID ");
                        sql.Add("  and XLXSJGBYZZ9_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ9_XLGGID=XLXSJGBMX_XLGGID  and XLXSJGBYZZ9_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!sJGCZBID.Trim().Equals(""))
                        {
                            sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                            sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                        }
                        sql.ParamByName("pTJJGBID").Value = (object)ruleInfo.OrgId.Trim();
                        sql.ParamByName("pYZID").Value = (object)factorIds[index].Trim();
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pTIMESTAMP").Value = (object)serverTime;
                        sql.ParamByName("pWHR").Value = (object)session.UserName;
                        sql.ParamByName("pWHRID").Value = (object)session.UserName;
                        sql.ParamByName("pWHSJ").Value = (object)DateTime.Now;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add(" merge into XLXSJGBYZZ0 tar ");
                        sql.Add(" using  V_XLXSBJTJ sor ");
                        sql.Add(" on( ");
                        sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        sql.Add(" ) ");
                        sql.Add(" when matched then update set  ");
                        sql.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", (object)factorIds[index].Trim().Replace("JZ", "")));
                        sql.ParamByName("pID").Value = (object)batchId;
                        sql.ParamByName("pJGBID").Value = (object)sJGBID;
                        dberp.ExecSQL(sql);
                        sql.Clear();
                        sql.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        sql.ParamByName("pID").Value = (object)batchId;
                        dberp.ExecSQL(sql);
                    }
                }
            }
            // The trailing comma is removed, so 'JZ01,JZ04,' becomes 'JZ01,JZ04'. An empty string
            // means no "JJ" id was seen, and the ratio statement is skipped.
            unitFactorIds = unitFactorIds.TrimEnd(new char[] { ',' });
            if (!string.IsNullOrEmpty(unitFactorIds))
            {
                sql.Clear();
                // The source yields one HSBL per line, a ratio between sBJU003 and the line's
                // JLDW: quote KM with line M gives 0.001, and quote M with line Km gives 1000. The
                // CASE takes the first WHEN that holds, so the order of the WHENs decides which
                // ratio a pair receives.
                sql.Add("merge into XLXSJGBYZZ0 using( ");
                sql.Add("  select XLXSJGBMX_XH as XH,(");
                // The literals differ by side: the quote unit is listed as 'KM' and 'KG', the line
                // unit as 'Km' and 'Kg'.
                sql.Add("        case when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW in ('M', '米') then 0.001");
                sql.Add("             when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW in ('Km', '千米') then 1000.0");
                sql.Add("             when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW in ('M', '米')    then 1.0");
                sql.Add("             when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW in ('Km', '千米') then 1.0");
                // DwStr gathers the dictionary keys as a SQL list, so keys A and B give ('A','B').
                // It is used in the length-pair WHEN and in the WHERE of this source.
                var DwStr = "(";
                foreach (string unitKey in lengthUnits.Keys)
                {
                    string key = unitKey;
                    // For each extra key, the CASE treats its value as the number of M in one such
                    // unit. Example with value 50: a line in that unit gives 50 under quote M and
                    // 0.05 under quote KM; quote in that unit gives 20 for line Km and 0.02 for
                    // line M. Keys and values are spliced into the text, not bound.
                    sql.Add(string.Format(" when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW='{0}' then 0.001*{1} ", (object)key, (object)lengthUnits[key]));
                    sql.Add(string.Format(" when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW='{0}' then {1} ", (object)key, (object)lengthUnits[key]));
                    sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW in ('Km', '千米') then 1000.0/{1} ", (object)key, (object)lengthUnits[key]));
                    sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW in ('M', '米') then 1.0/{1} ", (object)key, (object)lengthUnits[key]));
                    // Every ordered pair of keys, a key with itself included, gets value(line
                    // unit) / value(quote unit). With values 50 and 200, quote in the 50 unit and
                    // line in the 200 unit give 4, and a key paired with itself gives 1.
                    foreach (string otherKey in lengthUnits.Keys)
                        sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW='{1}' then 1.0*{2}/{3} ", (object)key, (object)otherKey, (object)lengthUnits[otherKey], (object)lengthUnits[key]));
                    DwStr = DwStr + "'" + key + "',";
                }
                // TrimEnd drops the comma after the last key before the parenthesis closes the
                // list.
                DwStr = DwStr.TrimEnd(new char[] { ',' });
                DwStr += ")";
                // Pairs of extra length units get the ratio of their values from the loop above.
                // This WHEN comes after it and only gives 1.0 to pairs not matched there.
                sql.Add("             when :pBJU003 in " + DwStr + " and XLXSJGBMX_JLDW in " + DwStr + " then 1.0");
                // These are the weight pairs: quote T with line Kg gives 0.001, quote KG with line
                // T gives 1000, and a pair within the same group gives 1.
                sql.Add("             when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then 0.001");
                sql.Add("             when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('T', '吨') then 1000.0");
                sql.Add("             when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then 1.0");
                sql.Add("             when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW in ('T', '吨') then 1.0");
                // The weight–length WHENs use CLZL from the material list and are added only when
                // sBJU003, upper-cased, is a KM or an M spelling. For any other quote unit,
                // weight–length pairs reach the ELSE.
                if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                {
                    // Quote KM with line Kg gives 1/CLZL, and with line T gives 1000/CLZL; each
                    // gives 0 when CLZL is 0. Example with CLZL 400: line Kg gives 0.0025, and
                    // line T gives 2.5.
                    sql.Add("         when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 0 else 1.0/XLXSCLQD_CLZL end)");
                    sql.Add("         when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 0 else (1.0/XLXSCLQD_CLZL)*1000.0 end)");
                    sql.Add("         when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('Km', '千米') then XLXSCLQD_CLZL");
                    sql.Add("         when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 0 else (1.0/XLXSCLQD_CLZL)*1000.0 end)");
                    sql.Add("         when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 0 else (1.0/XLXSCLQD_CLZL)* 1000.0*1000.0 end)");
                    sql.Add("         when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('Km', '千米') then XLXSCLQD_CLZL");
                    sql.Add("         when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW in ('Km', '千米') then XLXSCLQD_CLZL/1000.0");
                    sql.Add("         when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('M', '米') then XLXSCLQD_CLZL/1000.0");
                    sql.Add("         when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW in ('M', '米') then XLXSCLQD_CLZL/1000.0/1000.0");
                    // Each extra length key adds four WHENs that relate it to the weight groups
                    // through its value and CLZL.
                    foreach (string unitKey in lengthUnits.Keys)
                    {
                        string key = unitKey;
                        sql.Add(string.Format(" when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW='{0}' then {1}*XLXSCLQD_CLZL/1000.0 ", (object)key, (object)lengthUnits[key]));
                        sql.Add(string.Format(" when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW='{0}' then {1}*XLXSCLQD_CLZL/1000.0/1000.0 ", (object)key, (object)lengthUnits[key]));
                        sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW in ('KG', '千克', '公斤') then 1000.0/XLXSCLQD_CLZL/{1} ", (object)key, (object)lengthUnits[key]));
                        sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW in ('T', '吨') then 1000.0*1000.0/XLXSCLQD_CLZL/{1} ", (object)key, (object)lengthUnits[key]));
                    }
                }
                else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                {
                    // Quote M with line Kg gives 1/CLZL, and with line T gives 1000/CLZL; each
                    // gives 0 when CLZL is 0. Example with CLZL 400: 0.0025 and 2.5.
                    sql.Add("         when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 0 else (1.0/XLXSCLQD_CLZL)*(1/1000.0) end)");
                    sql.Add("         when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 0 else 1.0/XLXSCLQD_CLZL end)");
                    sql.Add("         when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('Km', '千米') then XLXSCLQD_CLZL*1000.0");
                    sql.Add("         when :pBJU003 in ('KM', '千米') and XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 0 else (1.0/XLXSCLQD_CLZL) end)");
                    sql.Add("         when :pBJU003 in ('M', '米') and XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 0 else (1.0/XLXSCLQD_CLZL)*1000.0 end)");
                    sql.Add("         when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('Km', '千米') then XLXSCLQD_CLZL*1000.0");
                    sql.Add("         when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW in ('Km', '千米') then XLXSCLQD_CLZL");
                    sql.Add("         when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW in ('M', '米') then XLXSCLQD_CLZL");
                    sql.Add("         when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW in ('M', '米') then XLXSCLQD_CLZL/1000.0");
                    // As in the KM branch, each extra key adds four weight WHENs built from its
                    // value and CLZL.
                    foreach (string unitKey in lengthUnits.Keys)
                    {
                        string key = unitKey;
                        sql.Add(string.Format(" when :pBJU003 in ('KG', '千克', '公斤') and XLXSJGBMX_JLDW='{0}' then {1}*XLXSCLQD_CLZL ", (object)key, (object)lengthUnits[key]));
                        sql.Add(string.Format(" when :pBJU003 in ('T', '吨') and XLXSJGBMX_JLDW='{0}' then {1}*XLXSCLQD_CLZL/1000.0 ", (object)key, (object)lengthUnits[key]));
                        sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW in ('KG', '千克', '公斤') then 1/XLXSCLQD_CLZL/{1} ", (object)key, (object)lengthUnits[key]));
                        sql.Add(string.Format(" when :pBJU003 = '{0}' and XLXSJGBMX_JLDW in ('T', '吨') then 1000.0/XLXSCLQD_CLZL/{1} ", (object)key, (object)lengthUnits[key]));
                    }
                }
                // A unit outside every known group and outside the extra keys gets 1.0 when the
                // quote unit equals the line unit upper-cased. Any pair no WHEN covers reaches
                // ELSE 1.0 as well, so its columns are multiplied by 1 and keep their value.
                sql.Add("             when :pBJU003=upper(XLXSJGBMX_JLDW) and :pBJU003 not in ('M','KM','米','千米','KG','T','千克','公斤','吨') ");
                sql.Add("                  and XLXSJGBMX_JLDW not in ('M','Km','米','千米','Kg','T','千克','公斤','吨') ");
                foreach (string unitKey in lengthUnits.Keys)
                {
                    string key = unitKey;
                    // One exclusion per extra key keeps those units out of this WHEN.
                    sql.Add(string.Format("and XLXSJGBMX_JLDW<>'{0}' ", (object)key));
                }
                sql.Add("             then 1.0 else 1.0");
                sql.Add("         end ");
                sql.Add("        ) as HSBL  ");
                sql.Add("        from XLXSJGBMX  ");
                // Only the material list row with WPID 'ZZZZ' supplies CLZL. Lines whose CLZL is
                // missing or zero are excluded by the WHERE below, unless both the quote unit and
                // the line unit are length units, whose ratio needs no CLZL.
                sql.Add("        left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID and XLXSCLQD_WPID='ZZZZ'    ");
                sql.Add("where XLXSJGBMX_JGBID=:pJGBID and (isnull(XLXSCLQD_CLZL,0)<>0 or ((:pBJU003 in ('KM', '千米', 'M', '米') or :pBJU003 in " + DwStr + ") and (XLXSJGBMX_JLDW in ('Km', '千米', 'M', '米') or XLXSJGBMX_JLDW in " + DwStr + ")))  ");
                if (maxXH != 0d)
                {
                    sql.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                    sql.ParamByName("pmaxXH").Value = (object)maxXH;
                }
                // With sJGCZBID set, the line's XLXSCLQD row with WPID 'ZZZZ' must carry that
                // JGCZBID and JGCZBBBID, as in the passes above.
                if (!sJGCZBID.Trim().Equals(""))
                {
                    sql.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                    sql.ParamByName("pJGCZBID").Value = (object)sJGCZBID.Trim();
                    sql.ParamByName("pJGCZBBBID").Value = (object)sJGCZBBBID.Trim();
                }
                sql.Add(" ) sor ");
                sql.Add(" on( ");
                // XH alone ties an XLXSJGBYZZ0 row to its source line. maxXH appears here as well
                // as in the source, limiting both sides to XH above it.
                sql.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and XLXSJGBYZZ0_XH=XH   ");
                if (maxXH != 0d)
                {
                    sql.Add(" and XLXSJGBYZZ0_XH > :pmaxXH ");
                    sql.ParamByName("pmaxXH").Value = (object)maxXH;
                }
                sql.Add(" ) ");
                sql.Add(" when matched then update set  ");
                // All "JJ" columns are set in one statement, each multiplied by its line's HSBL.
                // Example: YZZ01 of 12 with HSBL 0.001 becomes 0.012; with HSBL 1.0 it is
                // unchanged. A factor id listed twice would name its column twice in this SET.
                string[] updateIds = unitFactorIds.Split(new char[] { ',' });
                for (int index = 0; index < updateIds.Length; ++index)
                {
                    if (index == 0)
                        sql.Add(string.Format(" XLXSJGBYZZ0_YZZ{0}=XLXSJGBYZZ0_YZZ{0}*HSBL", (object)updateIds[index].Trim().Replace("JZ", "")));
                    else
                        sql.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}=XLXSJGBYZZ0_YZZ{0}*HSBL", (object)updateIds[index].Trim().Replace("JZ", "")));
                }
                // :pBJU003 binds sBJU003 as given. The branch choice above used its upper-cased
                // form, while the SQL compares the raw value.
                sql.ParamByName("pJGBID").Value = (object)sJGBID;
                sql.ParamByName("pBJU003").Value = (object)sBJU003;
                dberp.ExecSQL(sql);
            }
        }
    }
}
