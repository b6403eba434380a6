/*
 * Fills the per-line factor table XLXSJGBYZZ0 for one price table (sJGBID) by running a long
 * series of SQL statements through one reused SqlBuilder. When asked to, it first creates missing
 * XLXSJGBYZZ0 rows for the detail lines in XLXSJGBMX, pivoting stored TJYS=' ' factor values into
 * numbered columns. When any rule group (TJYS 1, 3, 4, 5, 8, 9) lists factors, it then resets
 * those columns to 0 or -9999 and recomputes them group by group. Each computation stages rows in
 * V_XLXSBJTJ under one ID, merges them into XLXSJGBYZZ0 by JGBID and XH, and deletes them. Passes
 * run from general to specific, so a later match overwrites an earlier one on the same line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Microsoft.Win32;

using Mac;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Workflow;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_PUBLIC;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MODEL;

namespace BraraRia.SalesQuote
{
    public partial class PriceFactorList
    {
        /// <summary>
        /// Has no return value; every effect is a write through dberp. Each sTJYSList argument is a
        /// comma-separated list of factor IDs for one TJYS group, with the trailing-underscore list
        /// holding the TJYS=' ' factors, and a blank list skips its group. sMXBH is used only to
        /// read the sales regions for TJYS=3. A nonzero maxXH limits line-level statements to lines
        /// numbered above it. A nonblank sJGCZBID with sJGCZBBBID limits the reset and the value
        /// passes to lines with a matching XLXSCLQD row. Statements run one at a time; if one
        /// throws, this method neither undoes earlier statements nor deletes the current batch's
        /// staging rows.
        /// </summary>
        public static void AddPriceFactors(TDatabase dberp, string sMXBH, string sJGBID
           , string sTJYSList_, string sTJYSList1, string sTJYSList3, string sTJYSList4, string sTJYSList5, string sTJYSList8, string sTJYSList9
           , bool bInsertXLXSJGBYZZ0, string sJGCZBID, string sJGCZBBBID, double maxXH)
        {
            // The session is read once, and its UserName goes into both maintainer columns (WHR
            // and WHRID) of every staging row written below.
            CMISproSession sessionPAss = CMISproApp.GetSession();
            // One builder serves every statement in this method. Each statement follows the same
            // order: Clear, then Add the text pieces, then bind every named parameter the text
            // uses, then ExecSQL. A new statement added here must keep that order so no text from
            // the previous statement leaks into it.
            SqlBuilder ssqlerp = new SqlBuilder(dberp);
            //XLXSJGBYZZ0
            if (bInsertXLXSJGBYZZ0)
            {
                MacLog.TraceFormat("AddXLXSJGBYZZ0-InsXLXSJGBYZZ0-Begin");
                // A non-blank sTJYSList_ means the new rows also receive the stored values of the
                // TJYS=' ' factors as pivoted columns. A blank list takes the else branch, which
                // inserts only the key columns.
                if (!sTJYSList_.Trim().Equals(""))
                {
                    string[] yzList;
                    // RemoveEmptyEntries drops the empty items left by doubled or trailing commas.
                    // For example, "JZ01,,JZ02," yields two factors.
                    yzList = sTJYSList_.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    ssqlerp.Clear();
                    // The insert column list here and the select list below are built from the
                    // same yzList in the same order. Column i of the insert therefore receives the
                    // i-th pivoted sum, because insert columns take values by position, not by
                    // alias.
                    ssqlerp.Add("insert into XLXSJGBYZZ0(XLXSJGBYZZ0_JGBID,XLXSJGBYZZ0_XH");
                    for (int i = 0; i < yzList.Length; i++)
                    {
                        // The column suffix is the trimmed factor ID with every "JZ" removed. For
                        // example, factor JZ07 writes column XLXSJGBYZZ0_YZZ07. Each listed factor
                        // must map to an existing column, or the whole insert fails.
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}", yzList[i].Trim().Replace("JZ", "")));
                    }
                    ssqlerp.Add(") ");
                    // The aliases JGBID and XH are only labels. The values land in
                    // XLXSJGBYZZ0_JGBID and XLXSJGBYZZ0_XH because of their position.
                    ssqlerp.Add("select XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                    for (int i = 0; i < yzList.Length; i++)
                    {
                        // Pivots the factor rows into columns. For each factor, the CASE keeps
                        // XLXSJGBYZZ_YZZ only on rows whose XLXSTZYZ_YZID is that factor and
                        // contributes 0 otherwise, and sum() folds the rows of a group into one
                        // value. For example, with value rows JZ01=5 and JZ02=8, YZZ01 becomes 5
                        // and YZZ02 becomes 8. A listed factor that has no value row gets 0, as
                        // long as the group has some row at all.
                        ssqlerp.Add(string.Format(",sum(CASE XLXSTZYZ_YZID WHEN '{0}' THEN XLXSJGBYZZ_YZZ ELSE 0 END) as YZZ{1}", yzList[i].Trim(), yzList[i].Trim().Replace("JZ", "")));
                    }
                    // XLXSJGBMX is linked to the factor tables only through the where clause
                    // below, and no condition there ties a value row to a particular line. Every
                    // selected line is therefore paired with every matching value row and receives
                    // the same sums. If no value row matches at all, the join is empty and no
                    // XLXSJGBYZZ0 row is created for any line.
                    ssqlerp.Add(" from XLXSJGBMX,XLXSTZYZ,XLXSJGBYZZ ");
                    ssqlerp.Add("where XLXSJGBMX_JGBID=:pJGBID ");
                    if (!(maxXH == 0))
                    {
                        ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                        ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                    }
                    // Only factor definitions of model JZJ are used. The condition on
                    // XLXSTZYZ_YZID is built from the whole list string by
                    // CMISproDataBase.GetWhereEqual.
                    ssqlerp.Add("and XLXSTZYZ_MXBH='JZJ' and " + CMISproDataBase.GetWhereEqual("XLXSTZYZ_YZID", sTJYSList_.Trim()));
                    // A definition must also have a blank TJYS, and each value row must belong to
                    // the same JGBID and YZID as its definition.
                    ssqlerp.Add("and XLXSTZYZ_TJYS=' ' and XLXSJGBYZZ_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ_YZID=XLXSTZYZ_YZID ");
                    // The not-exists guard skips lines that already have an XLXSJGBYZZ0 row for
                    // this price table. As a result, repeated calls add no duplicate rows, and
                    // this insert never overwrites existing values.
                    ssqlerp.Add("and not exists ");
                    ssqlerp.Add("( ");
                    ssqlerp.Add("select 1 ");
                    ssqlerp.Add("from XLXSJGBYZZ0 ");
                    ssqlerp.Add("where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    ssqlerp.Add("and XLXSJGBYZZ0_XH=XLXSJGBMX_XH ");
                    ssqlerp.Add(") ");
                    // Produces one output row per distinct JGBID, XH and JLDW combination of the
                    // selected lines.
                    ssqlerp.Add("  group by XLXSJGBMX_JGBID,XLXSJGBMX_XH,XLXSJGBMX_JLDW");
                    ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                    dberp.ExecSQL(ssqlerp);
                    MacLog.TraceFormat("AddXLXSJGBYZZ0-InsXLXSJGBYZZ0-调价因素为空1-end");
                }
                else
                {
                    ssqlerp.Clear();
                    // Without TJYS=' ' factors, only JGBID and XH are inserted. The factor columns
                    // start at the table's defaults, and the reset and passes below fill the
                    // rule-driven ones.
                    ssqlerp.Add("insert into XLXSJGBYZZ0(XLXSJGBYZZ0_JGBID,XLXSJGBYZZ0_XH) ");
                    ssqlerp.Add("select XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                    ssqlerp.Add(" from XLXSJGBMX ");
                    ssqlerp.Add("where XLXSJGBMX_JGBID=:pJGBID ");
                    if (!(maxXH == 0))
                    {
                        ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                        ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                    }
                    // The same guard as in the other branch: lines that already have a row for
                    // this price table are left alone.
                    ssqlerp.Add("and not exists ");
                    ssqlerp.Add("( ");
                    ssqlerp.Add("select 1 ");
                    ssqlerp.Add("from XLXSJGBYZZ0 ");
                    ssqlerp.Add("where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    ssqlerp.Add("and XLXSJGBYZZ0_XH=XLXSJGBMX_XH ");
                    ssqlerp.Add(") ");
                    ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                    dberp.ExecSQL(ssqlerp);
                    MacLog.TraceFormat("AddXLXSJGBYZZ0-InsXLXSJGBYZZ0-调价因素为空2-end");
                }
            }

            // One array per rule group. They are filled only inside the reset block below; the
            // group sections further down split their lists again themselves.
            string[] yzList_List1;
            string[] yzList_List3;
            string[] yzList_List4;
            string[] yzList_List5;
            string[] yzList_List8;
            string[] yzList_List9;

            // Holds the value the reset writes into one factor column: 0 for an ordinary factor,
            // or -9999 for a factor found among the non-standard items of this price table.
            int iyz_yzz = 0;
            // The reset runs whenever at least one rule group lists factors. It gives each of
            // their columns a fresh starting value, so lines that no later pass matches do not
            // keep a value from an earlier run. This matters because the merges below only update
            // lines that have a staged value.
            if (!sTJYSList1.Trim().Equals("") || !sTJYSList3.Trim().Equals("") || !sTJYSList4.Trim().Equals("") || !sTJYSList5.Trim().Equals("") || !sTJYSList8.Trim().Equals("") || !sTJYSList9.Trim().Equals(""))
            {
                Dictionary<string, string> FGQCPYZList = new Dictionary<string, string>();
                // Only the keys of this dictionary are consulted below, and each is compared with
                // a trimmed factor ID.
                FGQCPYZList = XLBJDInfo.GetNonStandardPriceItems(sJGBID);
                yzList_List1 = sTJYSList1.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                yzList_List3 = sTJYSList3.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                yzList_List4 = sTJYSList4.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                yzList_List5 = sTJYSList5.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                yzList_List8 = sTJYSList8.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                yzList_List9 = sTJYSList9.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Becomes true once the first assignment of the SET list has been written, so
                // every later assignment, from this group or the next, gets a leading comma. For
                // example, with list 1 empty, list 3 "JZ01,JZ02" and list 4 "JZ05", the result is
                // XLXSJGBYZZ0_YZZ01=0,XLXSJGBYZZ0_YZZ02=0,XLXSJGBYZZ0_YZZ05=0.
                bool bAddComma = false;

                ssqlerp.Clear();
                // A single UPDATE whose SET list covers all factors of groups 1, 3, 4, 5, 8 and 9,
                // in that order. Columns of the TJYS=' ' factors in sTJYSList_ are not part of it
                // and keep their pivoted values.
                ssqlerp.Add("update XLXSJGBYZZ0 set ");
                if (!sTJYSList1.Trim().Equals(""))
                {
                    for (int i = 0; i < yzList_List1.Length; i++)
                    {
                        iyz_yzz = 0;
                        // A factor that is a key of the non-standard list starts at -9999 instead
                        // of 0. The later passes overwrite it only on lines they match, so -9999
                        // remains on every line that gets no computed value.
                        if (FGQCPYZList.ContainsKey(yzList_List1[i].Trim())) iyz_yzz = -9999;
                        // Group 1 is always first in the SET list, so only its item index decides
                        // whether a comma is needed.
                        if (i == 0)
                            ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", yzList_List1[i].Trim().Replace("JZ", ""), iyz_yzz));
                        else
                            ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List1[i].Trim().Replace("JZ", ""), iyz_yzz));
                        bAddComma = true;
                    }
                }
                if (!sTJYSList3.Trim().Equals(""))
                {
                    for (int i = 0; i < yzList_List3.Length; i++)
                    {
                        iyz_yzz = 0;
                        if (FGQCPYZList.ContainsKey(yzList_List3[i].Trim())) iyz_yzz = -9999;
                        // For the groups after the first: if an earlier group already wrote an
                        // assignment, every item gets a comma. Otherwise the first item of this
                        // group starts the list without one.
                        if (bAddComma)
                        {
                            ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List3[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        else
                        {
                            if (i == 0)
                                ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", yzList_List3[i].Trim().Replace("JZ", ""), iyz_yzz));
                            else
                                ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List3[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        bAddComma = true;
                    }
                }
                if (!sTJYSList4.Trim().Equals(""))
                {
                    for (int i = 0; i < yzList_List4.Length; i++)
                    {
                        iyz_yzz = 0;
                        if (FGQCPYZList.ContainsKey(yzList_List4[i].Trim())) iyz_yzz = -9999;
                        if (bAddComma)
                        {
                            ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List4[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        else
                        {
                            if (i == 0)
                                ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", yzList_List4[i].Trim().Replace("JZ", ""), iyz_yzz));
                            else
                                ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List4[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        bAddComma = true;
                    }
                }
                if (!sTJYSList5.Trim().Equals(""))
                {
                    for (int i = 0; i < yzList_List5.Length; i++)
                    {
                        iyz_yzz = 0;
                        if (FGQCPYZList.ContainsKey(yzList_List5[i].Trim())) iyz_yzz = -9999;
                        if (bAddComma)
                        {
                            ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List5[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        else
                        {
                            if (i == 0)
                                ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", yzList_List5[i].Trim().Replace("JZ", ""), iyz_yzz));
                            else
                                ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List5[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        bAddComma = true;
                    }
                }
                if (!sTJYSList8.Trim().Equals(""))
                {
                    for (int i = 0; i < yzList_List8.Length; i++)
                    {
                        iyz_yzz = 0;
                        if (FGQCPYZList.ContainsKey(yzList_List8[i].Trim())) iyz_yzz = -9999;
                        if (bAddComma)
                        {
                            ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List8[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        else
                        {
                            if (i == 0)
                                ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", yzList_List8[i].Trim().Replace("JZ", ""), iyz_yzz));
                            else
                                ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List8[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        bAddComma = true;
                    }
                }
                if (!sTJYSList9.Trim().Equals(""))
                {
                    for (int i = 0; i < yzList_List9.Length; i++)
                    {
                        iyz_yzz = 0;
                        if (FGQCPYZList.ContainsKey(yzList_List9[i].Trim())) iyz_yzz = -9999;
                        if (bAddComma)
                        {
                            ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List9[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        else
                        {
                            if (i == 0)
                                ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}={1}", yzList_List9[i].Trim().Replace("JZ", ""), iyz_yzz));
                            else
                                ssqlerp.Add(string.Format(",XLXSJGBYZZ0_YZZ{0}={1}", yzList_List9[i].Trim().Replace("JZ", ""), iyz_yzz));
                        }
                        bAddComma = true;
                    }
                }

                // The reset covers the same lines the later passes target: this price table's
                // lines, limited to those above maxXH when maxXH is nonzero.
                ssqlerp.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                if (!(maxXH == 0))
                {
                    ssqlerp.Add(" and XLXSJGBYZZ0_XH > :pmaxXH ");
                    ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                }
                // With a price-adjustment table ID given, only lines with an XLXSCLQD row are
                // reset. That row must match the line's XLXHID, XLGGID, XLBZID and DYDJID and
                // carry the given JGCZBID and version. The value passes restrict their lines in a
                // similar way, so lines outside the selection keep both their old values and their
                // old computed results.
                if (!(sJGCZBID.Trim().Equals("")))
                {
                    ssqlerp.Add(" and exists(select 1 from XLXSJGBMX");
                    ssqlerp.Add("             left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    ssqlerp.Add("            where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=XLXSJGBYZZ0_XH ");
                    ssqlerp.Add("              and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                    ssqlerp.Add("            )");
                    ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                    ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                }
                // pJGBID occurs both in the outer where clause and in the exists subquery. It is
                // bound once by name, after the optional parameters.
                ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                MacLog.TraceFormat("AddXLXSJGBYZZ0-清空TJYS<>' '的调价因子值-begin");
                dberp.ExecSQL(ssqlerp);
                MacLog.TraceFormat("AddXLXSJGBYZZ0-清空TJYS<>' '的调价因子值-end");
            }
            int iV_XLXSBJTJ_ID = 0;
            // One staging ID serves every batch of this call. Each batch is inserted under it,
            // merged, and deleted before the next begins. Because every merge filters on this ID,
            // staging rows stored under other IDs are never merged here.
            iV_XLXSBJTJ_ID = CMISproDataBase.NewID("DBERP", "V_XLXSBJTJ");
            // Server time is read once and written as TIMESTAMP on every staging row of this call.
            // WHSJ, by contrast, receives the local DateTime.Now at each statement, so the two can
            // differ.
            DateTime dtimeWHSJ = MISproUtils.GetServerTime();

            //TJYS=1的因子，按车辆取XLXSJGBYZZ1中的因子值
            if (!sTJYSList1.Trim().Equals(""))
            {
                // Plain Split keeps empty items, and the blank check below skips them. For
                // example, "JZ01,,JZ02" processes two factors.
                string[] yzList = sTJYSList1.Split(',');
                for (int i = 0; i < yzList.Length; i++)
                {
                    if (!yzList[i].Trim().Equals(""))
                    {
                        // Looks up the factor's rule. Its OrgId names the price table whose
                        // XLXSJGBYZZ1 rows hold this factor's values, so the values come from that
                        // table rather than from sJGBID.
                        AdjustmentRuleInfo yzxx = XLBJDUtils.GetYZXXByYZID(yzList[i].Trim());
                        //插入临时表
                        ssqlerp.Clear();
                        // First TJYS=1 pass. For each line, it stages the XLXSJGBYZZ1 value whose
                        // XLXHID, XLGGID and DYDJID match the line and whose XLBZID is blank.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        ssqlerp.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        // The YZZ alias is only a label; the value lands in V_XLXSBJTJ_YZZ by
                        // position. The merge below decides which XLXSJGBYZZ0 column receives it.
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ1_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX ");
                        // With a price-adjustment table given, XLXSCLQD is left-joined on the
                        // line's four keys. The where clause then filters on its JGCZBID and
                        // version, which drops lines without such a row, so in effect the left
                        // join acts as an inner join.
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        // XLXSJGBYZZ1 is comma-joined after the left join and tied to the line
                        // only by the where conditions below.
                        ssqlerp.Add("  ,XLXSJGBYZZ1 ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        ssqlerp.Add("  and XLXSJGBYZZ1_JGBID=:pTJJGBID and XLXSJGBYZZ1_YZID=:pYZID ");
                        // A blank XLBZID selects the general value for the line's keys. The second
                        // pass below requires an exact XLBZID match and runs later, so on lines
                        // with both kinds of row the specific value replaces this one.
                        ssqlerp.Add("  and XLXSJGBYZZ1_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ1_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ1_XLBZID=' ' and XLXSJGBYZZ1_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        // pTJJGBID selects the source price table named by the rule, while pJGBID
                        // selects the lines being filled; the two IDs can differ.
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        // Copies the staged values into this factor's column. An XLXSJGBYZZ0 row
                        // is updated only when a staging row of this ID has the same JGBID and XH.
                        // Lines without a staging row keep their current value, which after the
                        // reset is 0 or -9999.
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        // There is only a WHEN MATCHED branch, so lines that lack an XLXSJGBYZZ0
                        // row are not created here. Those rows must already exist, for example
                        // from the insert at the top when bInsertXLXSJGBYZZ0 is true.
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        // Only pID and pJGBID are bound for the merge. The target column is
                        // spliced into the text instead; for example, factor JZ03 updates
                        // XLXSJGBYZZ0_YZZ03.
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        MacLog.TraceFormat("AddXLXSJGBYZZ0-TJYS=1-begin");
                        dberp.ExecSQL(ssqlerp);
                        MacLog.TraceFormat("AddXLXSJGBYZZ0-TJYS=1-end");
                        ssqlerp.Clear();
                        // Deleting the batch right after its merge empties the staging ID. The
                        // next pass can then reuse the ID without mixing its values with this
                        // pass's.
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        // Second TJYS=1 pass. The source is the same, but XLXSJGBYZZ1_XLBZID must
                        // equal the line's XLBZID, so the more specific value overwrites the one
                        // from the first pass.
                        ssqlerp.Clear();
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        ssqlerp.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ1_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX,XLXSJGBYZZ1 ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            // Here XLXSCLQD is left-joined on the XLXSJGBYZZ1 row's keys instead
                            // of the line's. The where clause makes all four keys equal to the
                            // line's, so the same XLXSCLQD rows qualify as in the first pass.
                            ssqlerp.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBYZZ1_XLXHID and XLXSCLQD_XLGGID=XLXSJGBYZZ1_XLGGID and XLXSCLQD_XLBZID=XLXSJGBYZZ1_XLBZID and XLXSCLQD_DYDJID=XLXSJGBYZZ1_DYDJID ");
                        }
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        ssqlerp.Add("  and XLXSJGBYZZ1_JGBID=:pTJJGBID and XLXSJGBYZZ1_YZID=:pYZID ");
                        ssqlerp.Add("  and XLXSJGBYZZ1_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ1_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ1_XLBZID=XLXSJGBMX_XLBZID and XLXSJGBYZZ1_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        MacLog.TraceFormat("AddXLXSJGBYZZ0-TJYS=1-begin");
                        dberp.ExecSQL(ssqlerp);
                        MacLog.TraceFormat("AddXLXSJGBYZZ0-TJYS=1-end");
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);
                    }
                }
            }
            //TJYS=3的因子，根据销售区域及代表车辆取值
            if (!sTJYSList3.Trim().Equals(""))
            {
                // TJYS=3 values are chosen by sales region and by the representative vehicle
                // (DTCLID) of the line's vehicle model. Each factor runs four passes, from general
                // to specific, and each pass's merge overwrites the previous pass on the lines it
                // matches.
                string[] yzList = sTJYSList3.Split(',');
                ssqlerp.Clear();
                // Reads the sales region list from the price table header identified by both sMXBH
                // and sJGBID.
                ssqlerp.Add("select XLXSJGB_XSQYIDS from XLXSJGB where XLXSJGB_MXBH=:pMXBH and XLXSJGB_JGBID=:pJGBID");
                ssqlerp.ParamByName("pMXBH").Value = sMXBH;
                ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                DataSet ds = dberp.OpenDataSet(ssqlerp);
                // Rows[0] requires that header row to exist. Without a matching header, this line
                // throws before any TJYS=3 value is written.
                string sXSQYID = ds.Tables[0].Rows[0][0].ToString().Trim();
                // Only the first region of the list is used. For example, "R01,R02" gives "R01",
                // and a blank list gives an empty string, which then matches only value rows with
                // that region ID.
                sXSQYID = sXSQYID.Split(',')[0].Trim();
                for (int i = 0; i < yzList.Length; i++)
                {
                    if (!yzList[i].Trim().Equals(""))
                    {
                        //1、按代表车辆取ZXJM=0的值
                        //插入临时表
                        ssqlerp.Clear();
                        // Pass 1 takes the values for the region and the line's representative
                        // vehicle that are stored without a vehicle model (XLXHID=' ') and with
                        // ZXJM=0.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        // isnull replaces a null YZZ on a matched value row with 0. Lines with no
                        // match at all are removed by the YZID test in the where clause, so they
                        // get no staging row rather than a 0.
                        ssqlerp.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add(" from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        // The representative vehicle comes from the line's vehicle model record in
                        // XLXHB. A model without an XLXHB row, or with no DTCLID, finds no value
                        // in any of the four passes.
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("left join ");
                        ssqlerp.Add("( ");
                        ssqlerp.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        ssqlerp.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        // The subquery takes only value rows whose factor definition has model JZJ
                        // and TJYS 3, linked through XLXSTZYZ on JGBID and YZID. It is not
                        // restricted to sJGBID.
                        ssqlerp.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_XLXHID=' '");
                        ssqlerp.Add(" and XLXSJGBYZZ3_ZXJM=0");
                        ssqlerp.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        ssqlerp.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // isnull(YZID,' ')<>' ' keeps only lines where the subquery matched. This
                        // turns the left join into an inner one, so unmatched lines keep their
                        // reset value after the merge.
                        ssqlerp.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        // All four TJYS=3 passes bind the same first region and the same factor,
                        // so they differ only in how the value row is tied to the line.
                        ssqlerp.ParamByName("pXSQYID").Value = sXSQYID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //2、按代表车辆+解码路径对应的值
                        //插入临时表
                        ssqlerp.Clear();
                        // Pass 2 adds the decode path: ZXJM must be nonzero and must fit the
                        // decode combination XLGGB_DTJMZHID of the line's replacement
                        // specification. It still requires XLXHID=' '.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        ssqlerp.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add(" from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        // The line's specification is mapped through XLXSBJXLGGTHB to
                        // XLXSBJXLGGTHB_XLGGIDCH. Without a mapping row, the XLGGB lookup below
                        // searches for ID ' '.
                        ssqlerp.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB1 on XLXSBJXLGGTHB_JGB1.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        // XLGGB is read for the mapped ID under the vehicle model's XLGGJDGZ rule,
                        // which is treated as '0' when the model has no value.
                        ssqlerp.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB1.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("left join ");
                        ssqlerp.Add("( ");
                        ssqlerp.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_ZXJM as ZXJM,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        ssqlerp.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        ssqlerp.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_XLXHID=' ' ");
                        // Nonzero ZXJM rows are the decode-specific values; the ZXJM=0 rows were
                        // already applied in pass 1.
                        ssqlerp.Add(" and XLXSJGBYZZ3_ZXJM<>0 ");
                        ssqlerp.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        ssqlerp.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // A row matches when ZXJM equals DTJMZHID, or when DTJMZHID starts with
                        // ZXJM followed by '/'. For example, ZXJM 12 matches "12" and "12/3" but
                        // neither "123" nor "312/1". rtrim removes the padding that
                        // convert(char,…) adds, so the LIKE pattern becomes "12/%".
                        ssqlerp.Add("         and ((convert(char,a.ZXJM)=XLGGB_DTJMZHID) or (XLGGB_DTJMZHID like (rtrim(convert(char,a.ZXJM))||'/%'))) ");
                        ssqlerp.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pXSQYID").Value = sXSQYID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //3、按车型+代表车辆取ZXJM=0的值
                        ssqlerp.Clear();
                        // Pass 3 works like pass 1 (ZXJM=0), but the value row must name the
                        // line's own vehicle model. Model-specific values therefore overwrite the
                        // values from passes 1 and 2.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        ssqlerp.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add(" from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("left join ");
                        ssqlerp.Add("( ");
                        ssqlerp.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_XLXHID as XLXHID,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        ssqlerp.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        ssqlerp.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        // Unlike pass 1, there is no XLXHID=' ' filter. The join condition below
                        // limits the rows to those whose XLXHID equals the line's model.
                        ssqlerp.Add(" and XLXSJGBYZZ3_ZXJM=0");
                        ssqlerp.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        ssqlerp.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // Both the representative vehicle and the vehicle model must match the
                        // line.
                        ssqlerp.Add("         and a.XLXHID=XLXSJGBMX_XLXHID");
                        ssqlerp.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pXSQYID").Value = sXSQYID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //4、按车型+代表车辆+解码路径对应的值
                        ssqlerp.Clear();
                        // Pass 4 is the most specific: the vehicle model, the representative
                        // vehicle and the decode path must all match. It runs last, so it wins
                        // over passes 1 to 3 on every line it matches.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH ");
                        ssqlerp.Add(string.Format(",isnull(YZZ,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add(" from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        // Uses the same specification replacement and XLGGB lookup as pass 2, so
                        // DTJMZHID is derived the same way.
                        ssqlerp.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB2 on XLXSBJXLGGTHB_JGB2.XLXSBJXLGGTHB_XLGGID = XLXSJGBMX_XLGGID left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB2.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("left join ");
                        ssqlerp.Add("( ");
                        ssqlerp.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_XLXHID as XLXHID,XLXSJGBYZZ3_ZXJM as ZXJM,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        ssqlerp.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        ssqlerp.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_ZXJM<>0 ");
                        ssqlerp.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        ssqlerp.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        ssqlerp.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        ssqlerp.Add("         and a.XLXHID=XLXSJGBMX_XLXHID");
                        // The same decode test as in pass 2. For example, ZXJM 7 matches DTJMZHID
                        // "7" or "7/2" but not "17".
                        ssqlerp.Add("         and ((convert(char,a.ZXJM)=XLGGB_DTJMZHID) or (XLGGB_DTJMZHID like (rtrim(convert(char,a.ZXJM))||'/%'))) ");
                        ssqlerp.Add("where XLXSJGBMX_JGBID=:pJGBID and isnull(YZID,' ')<>' '  ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pXSQYID").Value = sXSQYID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);
                    }
                }
            }
            //TJYS=4的因子，根据车辆的内饰代码及解码路径所确认的XXJG选取相应的因子区间取值
            if (!sTJYSList4.Trim().Equals(""))
            {
                // TJYS=4 values come from ranges over the line's first decode value DTJM1. The
                // ranges are refined by DYDJID and XXJGID in four passes, with the most specific
                // pass last.
                string[] yzList = sTJYSList4.Split(',');
                for (int i = 0; i < yzList.Length; i++)
                {
                    if (!yzList[i].Trim().Equals(""))
                    {
                        // As for TJYS=1, the rule's OrgId names the price table holding the
                        // XLXSJGBYZZ4 rows, and it is bound as pTJJGBID in all four passes.
                        AdjustmentRuleInfo yzxx = XLBJDUtils.GetYZXXByYZID(yzList[i].Trim());
                        //1.先取DYDJID=' '、XXJG=' '
                        ssqlerp.Clear();
                        // Pass 1 uses value rows for the line's vehicle model whose DYDJID and
                        // XXJGID are both blank.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB3 on XLXSBJXLGGTHB_JGB3.XLXSBJXLGGTHB_XLGGID = XLXSJGBMX_XLGGID left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB3.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        // XLDTJMZHB supplies DTJM1 for the line's decode combination. If it is
                        // missing, the ISNULL calls below treat it as 0.
                        ssqlerp.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        ssqlerp.Add("  left join ( ");
                        ssqlerp.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        ssqlerp.Add("  from XLXSJGBYZZ4 ");
                        ssqlerp.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        // The blank DYDJID and blank XXJGID filters select the value that applies
                        // to the model without either refinement.
                        ssqlerp.Add("  and XLXSJGBYZZ4_DYDJID=' '");
                        ssqlerp.Add("  and XLXSJGBYZZ4_XXJGID=' ' ");
                        ssqlerp.Add("  ) a ");
                        ssqlerp.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        // The range test is ZXJMXX <= DTJM1 <= ZXJMSX, where ZXJMSX=0 means no
                        // upper limit. For example, DTJM1 25 fits 10..0 and 20..30 but not 10..20.
                        // A line without a decode value counts as 0 and fits only ranges whose
                        // lower limit is 0 or below.
                        ssqlerp.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        // XLXHID<>' ' discards lines without a matching value row, because the
                        // joined columns are null there. Unmatched lines produce no staging row
                        // and keep their current value.
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //2.再取DYDJID=' '、XXJG匹配
                        ssqlerp.Clear();
                        // Pass 2 keeps DYDJID blank, but the value row's XXJGID must equal the
                        // XXJGID of the line's XLGGB row.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB4 on XLXSBJXLGGTHB_JGB4.XLXSBJXLGGTHB_XLGGID = XLXSJGBMX_XLGGID left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB4.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        ssqlerp.Add("  left join ( ");
                        ssqlerp.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        ssqlerp.Add("  from XLXSJGBYZZ4 ");
                        ssqlerp.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        ssqlerp.Add("  and XLXSJGBYZZ4_DYDJID=' '");
                        ssqlerp.Add("  ) a ");
                        ssqlerp.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        // Lines without an XLGGB row, or whose XXJGID matches no value row, get
                        // nothing from this pass and keep the value from pass 1.
                        ssqlerp.Add("  and XLXSJGBYZZ4_XXJGID=XLGGB_XXJGID ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //3.再取DYDJID匹配、XXJG=' '
                        ssqlerp.Clear();
                        // Pass 3 uses value rows with a blank XXJGID whose DYDJID equals the
                        // line's DYDJID.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("     left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("   left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB7 on XLXSBJXLGGTHB_JGB7.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        ssqlerp.Add("   left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB7.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("   left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        ssqlerp.Add("  left join ( ");
                        ssqlerp.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        ssqlerp.Add("  from XLXSJGBYZZ4 ");
                        ssqlerp.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        ssqlerp.Add("  and XLXSJGBYZZ4_XXJGID=' '");
                        ssqlerp.Add("  ) a ");
                        ssqlerp.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        // Because this pass runs after pass 2, a DYDJID-specific value overwrites
                        // an XXJGID-specific one when both exist for a line.
                        ssqlerp.Add("  and XLXSJGBYZZ4_DYDJID=XLXSJGBMX_DYDJID ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //4.再取带XXJG=内饰代码XXJG+XLXSBJXLGGTHB销售车型统货对照对应的XXJG
                        ssqlerp.Clear();
                        // Pass 4 requires both DYDJID and XXJGID to match the line, so its value
                        // is merged last and overrides passes 1 to 3.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("     left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("   left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB8 on XLXSBJXLGGTHB_JGB8.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        ssqlerp.Add("   left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB8.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("   left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        ssqlerp.Add("  left join ( ");
                        ssqlerp.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        ssqlerp.Add("  from XLXSJGBYZZ4 ");
                        ssqlerp.Add("  where XLXSJGBYZZ4_JGBID=:pTJJGBID and XLXSJGBYZZ4_YZID=:pYZID  ");
                        // The subquery applies no blank filters here; the join conditions below
                        // require both keys to equal the line's values.
                        ssqlerp.Add("  ) a ");
                        ssqlerp.Add("  on XLXSJGBYZZ4_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        ssqlerp.Add("  and XLXSJGBYZZ4_DYDJID=XLXSJGBMX_DYDJID ");
                        // The value row's XXJGID must equal that of the line's XLGGB row, which is
                        // found through the XLXSBJXLGGTHB replacement.
                        ssqlerp.Add("  and XLXSJGBYZZ4_XXJGID=XLGGB_XXJGID");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID  and XLXSJGBYZZ4_XLXHID<>' ' ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                    }
                }
            }
            //TJYS=5的因子，根据车辆内饰代码的解码值及XLGGB表的GGZXS取相应的因子区间取值
            if (!sTJYSList5.Trim().Equals(""))
            {
                // TJYS=5 values depend on two ranges: the decode value DTJM1 and XLGGB_GGZXS. They
                // are checked in two passes, blank DYDJID first and matching DYDJID second.
                string[] yzList = sTJYSList5.Split(',');
                for (int i = 0; i < yzList.Length; i++)
                {
                    if (!yzList[i].Trim().Equals(""))
                    {
                        //1.DYDJID=' '的区间值
                        ssqlerp.Clear();
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ5_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        // The factor definitions and value rows are comma-joined and linked in the
                        // where clause, and the left joins that follow attach to XLXSJGBMX.
                        ssqlerp.Add("  from XLXSTZYZ,XLXSJGBYZZ5,XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("   left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("   left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB9 on XLXSBJXLGGTHB_JGB9.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        // The same replacement-specification lookup as in TJYS=4. It supplies both
                        // DTJMZHID for the decode value and GGZXS for the second range.
                        ssqlerp.Add("   left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB9.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("   left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        // Unlike TJYS=1, 4 and 9, the value rows are found through the factor
                        // definition of model JZJ with TJYS 5, not through the rule's OrgId.
                        ssqlerp.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        ssqlerp.Add("  and XLXSTZYZ_TJYS='5' and XLXSJGBYZZ5_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ5_YZID=XLXSTZYZ_YZID ");
                        ssqlerp.Add("  and XLXSJGBYZZ5_XLXHID=XLXSJGBMX_XLXHID ");
                        // Uses the same decode range rule as TJYS=4: the lower limit is inclusive,
                        // and the upper limit is inclusive unless it is 0, which means open.
                        ssqlerp.Add("  and XLXSJGBYZZ5_ZXJMXX<=ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ5_ZXJMSX=0)");
                        // The second range uses the same convention over GGZXS. For example, ZXSXX
                        // 4 with ZXSSX 0 matches any GGZXS of 4 or more. GGZXS is not wrapped in
                        // ISNULL, so a line without an XLGGB row fails this test and gets no
                        // value.
                        ssqlerp.Add("  and XLXSJGBYZZ5_ZXSXX<=XLGGB_GGZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=XLGGB_GGZXS) or XLXSJGBYZZ5_ZXSSX=0)");
                        // Rows with a blank DYDJID hold the general values. Pass 2 overwrites them
                        // on lines whose DYDJID has its own row.
                        ssqlerp.Add("  and XLXSJGBYZZ5_DYDJID=' '");
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        //2.DYDJID匹配的区间值
                        ssqlerp.Clear();
                        // Pass 2 applies the same two ranges, but the value row's DYDJID must
                        // equal the line's DYDJID.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ5_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSTZYZ,XLXSJGBYZZ5,XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB10 on XLXSBJXLGGTHB_JGB10.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        ssqlerp.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB10.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        ssqlerp.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        ssqlerp.Add("  and XLXSTZYZ_TJYS='5' and XLXSJGBYZZ5_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ5_YZID=XLXSTZYZ_YZID ");
                        ssqlerp.Add("  and XLXSJGBYZZ5_XLXHID=XLXSJGBMX_XLXHID ");
                        ssqlerp.Add("  and XLXSJGBYZZ5_ZXJMXX<=ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ5_ZXJMSX=0)");
                        ssqlerp.Add("  and XLXSJGBYZZ5_ZXSXX<=XLGGB_GGZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=XLGGB_GGZXS) or XLXSJGBYZZ5_ZXSSX=0)");
                        // Running after pass 1, this pass replaces the general value on every line
                        // where a DYDJID-specific row fits both ranges.
                        ssqlerp.Add("  and XLXSJGBYZZ5_DYDJID=XLXSJGBMX_DYDJID ");
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);
                    }
                }
            }
            //TJYS=8的因子，按车辆的单价乘车辆重量取值
            if (!sTJYSList8.Trim().Equals(""))
            {
                string[] yzList = sTJYSList8.Split(',');
                for (int i = 0; i < yzList.Length; i++)
                {
                    if (!yzList[i].Trim().Equals(""))
                    {
                        ssqlerp.Clear();
                        // TJYS=8 runs a single pass per factor. The value is the XLXSJGBYZZ8
                        // amount scaled by the line's CLZL from XLXSCLQD.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        ssqlerp.Add("  select :pID,XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        // The value is YZZ8 × CLZL / 1000. For example, 50 × 2000 / 1000 = 100.
                        // With no XLXSCLQD row, CLZL is null, the product is null, and ISNULL
                        // turns it into 0.
                        ssqlerp.Add(string.Format(",ISNULL(XLXSJGBYZZ8_YZZ * XLXSCLQD_CLZL/1000,0) as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX,XLXSTZYZ,XLXSJGBYZZ8 ");
                        // XLXSCLQD is joined on the value row's four keys, and only its row with
                        // WPID 'ZZZZ' is used.
                        ssqlerp.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBYZZ8_XLXHID and XLXSCLQD_XLGGID=XLXSJGBYZZ8_XLGGID and XLXSCLQD_XLBZID=XLXSJGBYZZ8_XLBZID and XLXSCLQD_DYDJID=XLXSJGBYZZ8_DYDJID and XLXSCLQD_WPID='ZZZZ' ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        ssqlerp.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        ssqlerp.Add("  and XLXSTZYZ_TJYS='8' and XLXSJGBYZZ8_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ8_YZID=XLXSTZYZ_YZID ");
                        // The value row must match the line on all four keys: XLXHID, XLGGID,
                        // XLBZID and DYDJID. This group has no general fallback pass.
                        ssqlerp.Add("  and XLXSJGBYZZ8_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ8_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ8_XLBZID=XLXSJGBMX_XLBZID and XLXSJGBYZZ8_DYDJID=XLXSJGBMX_DYDJID ");
                        // With a price-adjustment table given, lines without a matching XLXSCLQD
                        // row are dropped rather than receiving the 0 fallback, and they keep
                        // their reset value.
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        // The merge target again comes from the factor ID, for example JZ11
                        // updates XLXSJGBYZZ0_YZZ11.
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);
                    }
                }
            }
            //TJYS=9的因子，按车辆取XLXSJGBYZZ9中的因子值
            if (!sTJYSList9.Trim().Equals(""))
            {
                string[] yzList = sTJYSList9.Split(',');
                for (int i = 0; i < yzList.Length; i++)
                {
                    if (!yzList[i].Trim().Equals(""))
                    {
                        // TJYS=9 reads the XLXSJGBYZZ9 rows of the rule's OrgId table and matches
                        // them on XLXHID, XLGGID and DYDJID; XLBZID plays no part in either pass.
                        AdjustmentRuleInfo yzxx = XLBJDUtils.GetYZXXByYZID(yzList[i].Trim());
                        //插入临时表
                        ssqlerp.Clear();
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");
                        ssqlerp.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ9_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            // This XLXSCLQD join leaves out XLBZID. Any XLXSCLQD row with the
                            // line's XLXHID, XLGGID and DYDJID and the given JGCZBID and version
                            // lets the line through.
                            ssqlerp.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                        }
                        ssqlerp.Add("  ,XLXSJGBYZZ9 ");
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        ssqlerp.Add("  and XLXSJGBYZZ9_JGBID=:pTJJGBID and XLXSJGBYZZ9_YZID=:pYZID ");
                        // The value row must match all three keys. Lines without one get no
                        // staging row and keep their current value.
                        ssqlerp.Add("  and XLXSJGBYZZ9_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ9_XLGGID=XLXSJGBMX_XLGGID and XLXSJGBYZZ9_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        // The second TJYS=9 pass uses the same matching rules as the first. The
                        // only difference is that XLXSCLQD is joined on the value row's keys
                        // rather than the line's, and its result is merged over the first pass's.
                        ssqlerp.Add(" insert into V_XLXSBJTJ(V_XLXSBJTJ_ID,V_XLXSBJTJ_JGBID,V_XLXSBJTJ_XH,V_XLXSBJTJ_YZZ,V_XLXSBJTJ_TIMESTAMP,V_XLXSBJTJ_WHR,V_XLXSBJTJ_WHRID,V_XLXSBJTJ_WHSJ) ");

                        ssqlerp.Add("  select  :pID,  XLXSJGBMX_JGBID as JGBID,XLXSJGBMX_XH as XH");
                        ssqlerp.Add(string.Format(",XLXSJGBYZZ9_YZZ as YZZ{0},:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.Add("  from XLXSJGBMX,XLXSJGBYZZ9 ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            // The value row's XLXHID, XLGGID and DYDJID equal the line's through
                            // the where clause, so this join sees the same XLXSCLQD rows as the
                            // first pass.
                            ssqlerp.Add("  left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBYZZ9_XLXHID and XLXSCLQD_XLGGID=XLXSJGBYZZ9_XLGGID and XLXSCLQD_DYDJID=XLXSJGBYZZ9_DYDJID ");
                        }
                        ssqlerp.Add("  where XLXSJGBMX_JGBID=:pJGBID ");
                        if (!(maxXH == 0))
                        {
                            ssqlerp.Add(" and XLXSJGBMX_XH > :pmaxXH ");
                            ssqlerp.ParamByName("pmaxXH").Value = maxXH;
                        }
                        ssqlerp.Add("  and XLXSJGBYZZ9_JGBID=:pTJJGBID and XLXSJGBYZZ9_YZID=:pYZID ");
                        ssqlerp.Add("  and XLXSJGBYZZ9_XLXHID=XLXSJGBMX_XLXHID and XLXSJGBYZZ9_XLGGID=XLXSJGBMX_XLGGID  and XLXSJGBYZZ9_DYDJID=XLXSJGBMX_DYDJID ");
                        if (!(sJGCZBID.Trim().Equals("")))
                        {
                            ssqlerp.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            ssqlerp.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                            ssqlerp.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                        }
                        ssqlerp.ParamByName("pTJJGBID").Value = yzxx.OrgId.Trim();
                        ssqlerp.ParamByName("pYZID").Value = yzList[i].Trim();
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pTIMESTAMP").Value = dtimeWHSJ;
                        ssqlerp.ParamByName("pWHR").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHRID").Value = sessionPAss.UserName;
                        ssqlerp.ParamByName("pWHSJ").Value = DateTime.Now;
                        dberp.ExecSQL(ssqlerp);

                        ssqlerp.Clear();
                        ssqlerp.Add(" merge into XLXSJGBYZZ0 tar ");
                        ssqlerp.Add(" using  V_XLXSBJTJ sor ");
                        ssqlerp.Add(" on( ");
                        ssqlerp.Add("  XLXSJGBYZZ0_JGBID=:pJGBID and V_XLXSBJTJ_ID=:pID and  XLXSJGBYZZ0_JGBID=V_XLXSBJTJ_JGBID   and XLXSJGBYZZ0_XH=V_XLXSBJTJ_XH ");
                        ssqlerp.Add(" ) ");
                        ssqlerp.Add(" when matched then update set  ");
                        // Overwrites the factor column again on the lines this pass matched. After
                        // the delete below, no staging rows remain under the call's ID.
                        ssqlerp.Add(string.Format("XLXSJGBYZZ0_YZZ{0}=V_XLXSBJTJ_YZZ ", yzList[i].Trim().Replace("JZ", "")));
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        ssqlerp.ParamByName("pJGBID").Value = sJGBID;
                        dberp.ExecSQL(ssqlerp);
                        ssqlerp.Clear();
                        ssqlerp.Add("delete from V_XLXSBJTJ where V_XLXSBJTJ_ID=:pID ");
                        ssqlerp.ParamByName("pID").Value = iV_XLXSBJTJ_ID;
                        dberp.ExecSQL(ssqlerp);
                    }
                }
            }
        }

    }

}
