/*
 * Rebuilds the XLXSBJDJJYZ rows of one quote (one row per quote line number, with up to 20
 * numbered value columns YZZ01 to YZZ20) for the lines that view V_XSBJJSJGB lists under a given
 * run ID. The work is a fixed sequence of statements sent through one shared SqlBuilder. First the
 * old rows are deleted and a base row is inserted for each line. Chosen columns are then set to
 * -9999, and each comma-separated ID list fills its columns from its own rule table through merge
 * statements that only update existing rows. Last, rows are added for lines the earlier steps left
 * out, and XLBJDUtils.UpdateCJGS is called.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
#endregion

namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {
        /// <summary>
        /// Each sTJYSList* argument is a comma-separated list of factor IDs, and the column a
        /// factor writes to is its ID with every "JZ" removed. For example "JZ07" writes
        /// XLXSBJDJJYZ_YZZ07. The list decides which rule table supplies the value: sTJYSList_ uses
        /// XLXSJGBYZZ through XLXSTZYZ_TJYS=' ', sTJYSList1 uses XLXSJGBYZZ1, and the other lists
        /// use the XLXSJGBYZZ table with the same suffix. Because strings are passed by value, any
        /// clearing of these arguments inside the method changes only this call. Every statement
        /// filters the view on V_XSBJJSJGB_ID=VnewID and V_XSBJJSJGB_BJDID=sBJDID.
        /// </summary>
        public static void AddBjdJjyzRecords(TDatabase dberp, SqlBuilder SQL, int VnewID, string sBJDID, string sMXBH, string sJGBID, string sJGBIDS, string sTJYSList_, string sTJYSList1, string sTJYSList3, string sTJYSList4, string sTJYSList5, string sTJYSList8, string sTJYSList9, string sTJYSListA, string sTJYSListB, string sTJYSListC)
        {
            // Every statement in the method starts with SQL.Clear(), so no text from the previous
            // statement carries into the next one.
            SQL.Clear();
            // The delete removes only rows whose line number appears for this run in the view. It
            // ignores the WGCPBZ/JGFBZ flags, so flagged lines are cleared here and added back by
            // the final insert. Rows of the same quote that are not in the run are kept.
            SQL.Add("delete from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID=:pBJDID ");
            SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_BJDXH=XLXSBJDJJYZ_XH)");
            SQL.ParamByName("pID").Value = VnewID;
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);

            //是否做回溯过
            if (!sJGBIDS.Equals(""))
            {
                // When sJGBIDS is set, the base rows are copied from an existing price table
                // instead of being seeded. The loop below builds the list of target columns.
                SQL.Clear();
                string sFJ = "";
                // Builds the text "XLXSBJDJJYZ_YZZ01,XLXSBJDJJYZ_YZZ02,...,XLXSBJDJJYZ_YZZ20".
                // PadLeft(2,'0') turns 1 into "01", and the comma is left off after the 20th
                // column so the list closes cleanly.
                for (int i = 1; i <= 20; i++)
                {
                    sFJ += "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                }
                SQL.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID, XLXSBJDJJYZ_XH, " + sFJ + ",XLXSBJDJJYZ_YSJDZ) ");
                string s = "";
                // Builds the matching 20 source expressions in the same order. Each one is wrapped
                // in isnull(...,0), so a line with no XLXSJGBYZZ0 row gets zeros instead of nulls.
                for (int i = 1; i <= 20; i++)
                {
                    s += string.Format("isnull(XLXSJGBYZZ0_YZZ{0},0)" + (i < 20 ? "," : ""), i.ToString().PadLeft(2, '0'));
                }
                // The view's V_XSBJJSJGB_JGBYSJDZ goes into XLXSBJDJJYZ_YSJDZ, which only this
                // branch fills.
                SQL.Add("select V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH," + s + ",V_XSBJJSJGB_JGBYSJDZ ");
                SQL.Add("  from V_XSBJJSJGB");
                // The left join finds source values by the price table sJGBID and the line's
                // V_XSBJJSJGB_SYJGBXH. Because it is a left join, every line that passes the where
                // clause still gets a row.
                SQL.Add("  left join XLXSJGBYZZ0 on XLXSJGBYZZ0_JGBID=:pJGBID3 and XLXSJGBYZZ0_XH=V_XSBJJSJGB_SYJGBXH");
                // Only lines whose V_XSBJJSJGB_SYJGBID equals sJGBIDS are copied. Lines flagged
                // WGCPBZ='Y' or JGFBZ='Y' are left out here and inserted at the end of the method.
                SQL.Add(" where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_SYJGBID=:pJGBID1");
                SQL.Add("   and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                SQL.ParamByName("pID").Value = VnewID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pJGBID3").Value = sJGBID;
                SQL.ParamByName("pJGBID1").Value = sJGBIDS;
                dberp.ExecSQL(SQL);

                // Blanking these lists makes the -9999 marking and the list 1, 3, 4, 5 and 8
                // blocks below skip their work, so the copied values stay. Lists 9, A, B and C are
                // not blanked, so their merges still overwrite the copied columns.
                sTJYSList_ = "";

                sTJYSList1 = "";
                sTJYSList3 = "";
                sTJYSList4 = "";
                sTJYSList5 = "";
                sTJYSList8 = "";
            }
            else //首先，要插入一条默认的数据起来
            {
                // Without copied values, each eligible line gets a new row. If sTJYSList_ has IDs,
                // the row is filled with their base values. Otherwise only the keys are written.
                if (!sTJYSList_.Trim().Equals(""))
                {
                    // Blank entries from the split, for example the empty item in "JZ01,,JZ03",
                    // are skipped in both loops below. That keeps the column list and the value
                    // list the same length.
                    string[] sTJYSList = sTJYSList_.Split(',');

                    SQL.Clear();
                    SQL.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID,XLXSBJDJJYZ_XH");
                    // Adds one target column per ID. For example "JZ01,JZ05" gives
                    // ",XLXSBJDJJYZ_YZZ01,XLXSBJDJJYZ_YZZ05".
                    for (int i = 0; i < sTJYSList.Length; i++)
                    {
                        if (!sTJYSList[i].Trim().Equals(""))
                            SQL.Add(string.Format(",XLXSBJDJJYZ_YZZ{0}", sTJYSList[i].Trim().Replace("JZ", "")));
                    }
                    SQL.Add(") ");
                    SQL.Add("select V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH");
                    for (int i = 0; i < sTJYSList.Length; i++)
                    {
                        // For each ID, a conditional sum picks that factor's XLXSJGBYZZ_YZZ out of
                        // the joined rows and adds 0 for every other factor. After the group by,
                        // this gives one column per factor for each line. It is written in the
                        // same order as the column list built above.
                        if (!sTJYSList[i].Trim().Equals(""))
                            SQL.Add(string.Format(",sum(CASE XLXSTZYZ_YZID WHEN '{0}' THEN XLXSJGBYZZ_YZZ ELSE 0 END) as YZZ{1}", sTJYSList[i].Trim(), sTJYSList[i].Trim().Replace("JZ", "")));
                    }
                    // These are inner joins, so a line gets a row here only when at least one
                    // listed factor has an XLXSJGBYZZ value. A factor with no value for a line
                    // that has other factor values gets 0 from the ELSE branch.
                    SQL.Add(" from V_XSBJJSJGB,XLXSTZYZ,XLXSJGBYZZ ");
                    SQL.Add("where V_XSBJJSJGB_ID=:pID ");
                    SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                    SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                    // The whole sTJYSList_ string is passed to CMISproDataBase.GetWhereEqual to
                    // build the factor-ID filter. The per-ID columns above use the split and
                    // trimmed entries.
                    SQL.Add("and XLXSTZYZ_MXBH='JZJ' and " + CMISproDataBase.GetWhereEqual("XLXSTZYZ_YZID", sTJYSList_.Trim()));
                    // XLXSTZYZ_TJYS=' ' limits this step to factors that have no type code. The
                    // join ties each factor value to the factor's own price table and ID.
                    SQL.Add("and XLXSTZYZ_TJYS=' ' and XLXSJGBYZZ_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ_YZID=XLXSTZYZ_YZID ");
                    // Grouping by quote ID and line number collapses the joined rows into one row
                    // per line. This avoids inserting duplicate keys when several factors match.
                    SQL.Add("  group by V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH");
                    SQL.ParamByName("pID").Value = VnewID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);
                }
                else
                {
                    SQL.Clear();
                    // With no base list, rows are inserted with only the key columns. The merges
                    // below then need these rows to exist.
                    SQL.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID,XLXSBJDJJYZ_XH) ");
                    SQL.Add("select V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH");
                    SQL.Add(" from V_XSBJJSJGB ");
                    SQL.Add("where V_XSBJJSJGB_ID=:pID ");
                    SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                    SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                    SQL.ParamByName("pID").Value = VnewID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);
                }
            }

            // The keys of the returned dictionary are factor IDs. Only keys found in lists 1, 3,
            // 4, 5 or 8 are marked.
            Dictionary<string, string> JGBFGQCPYZ = XLBJDInfo.GetNonStandardPriceItems(sJGBID);
            if (JGBFGQCPYZ.Count > 0)
            {
                List<string> YZZCPYZ = new List<string>();
                foreach (string sKey in JGBFGQCPYZ.Keys)
                {
                    // String.Contains is a substring test on the raw list text. A key therefore
                    // matches when it appears anywhere inside a list string, and not only when it
                    // equals a whole entry.
                    if (sTJYSList1.Contains(sKey) || sTJYSList3.Contains(sKey) || sTJYSList4.Contains(sKey) || sTJYSList5.Contains(sKey) || sTJYSList8.Contains(sKey))
                    {
                        YZZCPYZ.Add(sKey);
                    }
                }
                // The -9999 marker is written before the merges run. A merge that finds a rule
                // overwrites it, so only lines with no matching rule keep -9999.
                if (YZZCPYZ.Count > 0)
                {
                    SQL.Clear();
                    SQL.Add(" update XLXSBJDJJYZ set ");
                    foreach (string sKey in YZZCPYZ)
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=-9999,", sKey.Replace("JZ", "")));
                    // This assignment sets the quote ID to the value it already has. Its only job
                    // is to follow the trailing comma left by the loop.
                    SQL.Add(" XLXSBJDJJYZ_BJDID=:pBJDID  ");
                    SQL.Add(" where XLXSBJDJJYZ_BJDID=:pBJDID  ");
                    // The exists test limits the marking to rows of this run's unflagged lines.
                    // Flagged lines have no row yet at this point.
                    SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDJJYZ_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDJJYZ_XH ) ");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pID").Value = VnewID;
                    dberp.ExecSQL(SQL);
                }
            }

            //计算计价表部门分管圈产品中间费用
            if (!sTJYSList1.Trim().Equals(""))
            {
                // Each factor in list 1 looks up its own price table through GetYZXXByYZID. The
                // OrgId of the returned AdjustmentRuleInfo becomes the JGBID for XLXSJGBYZZ1.
                string[] sTJYSList = sTJYSList1.Split(',');
                foreach (string s in sTJYSList)
                {
                    if (!s.Trim().Equals(""))
                    {
                        AdjustmentRuleInfo ZYZXX = XLBJDUtils.GetYZXXByYZID(s.Trim());
                        SQL.Clear();
                        // Every merge in this method only has a "when matched then update" clause.
                        // Lines without a row are never inserted by a merge, and lines without a
                        // source row keep their current value.
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using   ");
                        SQL.Add(" (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ1_YZZ as YZZ{0}", s.Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB,XLXSJGBYZZ1 ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("    and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSJGBYZZ1_JGBID=:pTJJGBID and XLXSJGBYZZ1_YZID=:pYZID ");
                        // A value applies only when model, spec, the XLBZID column and DYDJID all
                        // equal the line's values.
                        SQL.Add("  and XLXSJGBYZZ1_XLXHID=V_XSBJJSJGB_XLXHID and XLXSJGBYZZ1_XLGGID=V_XSBJJSJGB_XLGGID and XLXSJGBYZZ1_XLBZID=V_XSBJJSJGB_XLBZID and XLXSJGBYZZ1_DYDJID=V_XSBJJSJGB_DYDJID ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        // The target row is found by quote ID plus line number (BJDXH from the
                        // source). The source alias sor is used only to name the derived table.
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", s.Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pTJJGBID").Value = ZYZXX.OrgId.Trim();
                        SQL.ParamByName("pYZID").Value = s.Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表部门分管费用价格
            if (!sTJYSList3.Trim().Equals(""))
            {
                // List 3 values come from XLXSJGBYZZ3 and depend on one sales-region ID read from
                // the price table.
                string[] sTJYSList = sTJYSList3.Split(',');

                SQL.Clear();
                // The query must return a row for sMXBH and sJGBID. Rows[0] throws on an empty
                // result before any list 3 merge runs.
                SQL.Add("select XLXSJGB_XSQYIDS from XLXSJGB where XLXSJGB_MXBH=:pMXBH and XLXSJGB_JGBID=:pJGBID");
                SQL.ParamByName("pMXBH").Value = sMXBH;
                SQL.ParamByName("pJGBID").Value = sJGBID;
                DataSet ds1 = dberp.OpenDataSet(SQL);
                string sXSQYID = ds1.Tables[0].Rows[0][0].ToString().Trim();
                // XLXSJGB_XSQYIDS may hold several comma-separated IDs, and only the first is
                // used. For example "R1,R2" uses "R1".
                sXSQYID = sXSQYID.Split(',')[0].Trim();

                // For each factor, four merges run from the most general rule to the most
                // specific. Each later merge overwrites the earlier ones for the lines it matches,
                // so the most specific rule that matches wins.
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        // First pass: rules with a blank model (XLXSJGBYZZ3_XLXHID=' ') and
                        // ZXJM=0. They match a line only through the conductor-material ID
                        // (DTCLID) taken from the line's model in XLXHB.
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (  ");
                        SQL.Add("select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH ");
                        SQL.Add(string.Format(",isnull(YZZ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add(" from V_XSBJJSJGB ");
                        SQL.Add("left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("left join ");
                        SQL.Add("( ");
                        SQL.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        SQL.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        SQL.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        SQL.Add(" and XLXSJGBYZZ3_XLXHID=' '");
                        SQL.Add(" and XLXSJGBYZZ3_ZXJM=0");
                        SQL.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        SQL.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        SQL.Add(" ) a on a.DTCLID=XLXHB_DTCLID ");
                        SQL.Add("where V_XSBJJSJGB_ID=:pID  ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        // The left join keeps every line, and this filter then drops lines with no
                        // matching rule. The merge therefore leaves those lines unchanged and does
                        // not write 0 to them.
                        SQL.Add("  and isnull(YZID,' ')<>' '");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pXSQYID").Value = sXSQYID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // Second pass: rules with a blank model and a nonzero ZXJM. A line must
                        // also match on the section code of its spec.
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (  ");
                        SQL.Add("select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH ");
                        SQL.Add(string.Format(",isnull(YZZ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add(" from V_XSBJJSJGB ");
                        SQL.Add("left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        // The view's spec ID has '*' replaced by '×' before it is looked up in
                        // XLGGB. The spec rule defaults to '0' when the model has none.
                        SQL.Add("left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add("left join ");
                        SQL.Add("( ");
                        SQL.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_ZXJM as ZXJM,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        SQL.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        SQL.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        SQL.Add(" and XLXSJGBYZZ3_XLXHID=' ' ");
                        SQL.Add(" and XLXSJGBYZZ3_ZXJM<>0 ");
                        SQL.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        SQL.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        SQL.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // A rule matches when its ZXJM, as text, equals the spec's DTJMZHID or
                        // begins a DTJMZHID followed by '/'. For example, if the text is "95",
                        // then "95" and "95/50" match but "195" does not.
                        SQL.Add("         and ((convert(char,a.ZXJM)=XLGGB_DTJMZHID) or (XLGGB_DTJMZHID like (rtrim(convert(char,a.ZXJM))||'/%'))) ");
                        SQL.Add("where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and isnull(YZID,' ')<>' ' ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pXSQYID").Value = sXSQYID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // Third pass: rules for this exact model (a.XLXHID equal to the line's
                        // model) with ZXJM=0. These outrank the blank-model rules above.
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using ( ");
                        SQL.Add("select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH ");
                        SQL.Add(string.Format(",isnull(YZZ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add(" from V_XSBJJSJGB ");
                        SQL.Add("left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("left join ");
                        SQL.Add("( ");
                        SQL.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_XLXHID as XLXHID,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        SQL.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        SQL.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        SQL.Add(" and XLXSJGBYZZ3_ZXJM=0");
                        SQL.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        SQL.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        SQL.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        // Adding the model match is the only difference from the first pass.
                        SQL.Add("         and a.XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and isnull(YZID,' ')<>' ' ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pXSQYID").Value = sXSQYID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // Fourth and most specific pass: the model must match exactly, and ZXJM
                        // must match the spec's section code.
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using ( ");
                        SQL.Add("select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH ");
                        SQL.Add(string.Format(",isnull(YZZ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add(" from V_XSBJJSJGB ");
                        SQL.Add("left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add("left join ");
                        SQL.Add("( ");
                        SQL.Add(" select XLXSJGBYZZ3_XSQYID as XSQYID,XLXSJGBYZZ3_DTCLID as DTCLID,XLXSJGBYZZ3_XLXHID as XLXHID,XLXSJGBYZZ3_ZXJM as ZXJM,XLXSJGBYZZ3_YZID as YZID,XLXSJGBYZZ3_YZZ as YZZ");
                        SQL.Add(" from XLXSJGBYZZ3,XLXSTZYZ");
                        SQL.Add(" where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_TJYS='3' and XLXSJGBYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ3_YZID=XLXSTZYZ_YZID");
                        SQL.Add(" and XLXSJGBYZZ3_ZXJM<>0 ");
                        SQL.Add(" and XLXSJGBYZZ3_XSQYID=:pXSQYID");
                        SQL.Add(" and XLXSJGBYZZ3_YZID=:pYZID");
                        SQL.Add(" ) a on a.DTCLID=XLXHB_DTCLID");
                        SQL.Add("         and a.XLXHID=V_XSBJJSJGB_XLXHID");
                        // This section-code test is the same one used in the second pass.
                        SQL.Add("         and ((convert(char,a.ZXJM)=XLGGB_DTJMZHID) or (XLGGB_DTJMZHID like (rtrim(convert(char,a.ZXJM))||'/%'))) ");
                        SQL.Add("where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and isnull(YZID,' ')<>' ' ");
                        SQL.Add("       ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add("   ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pXSQYID").Value = sXSQYID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表股东等级费用价格
            if (!sTJYSList4.Trim().Equals(""))
            {
                // List 4 values come from XLXSJGBYZZ4. For each factor, four merges run in order:
                // a rule with neither DYDJID nor XXJGID, then one with XXJGID, then one with
                // DYDJID, then one with both. A later match overwrites an earlier one.
                string[] sTJYSList = sTJYSList4.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        // First pass: only rules whose DYDJID and XXJGID are both blank. They are
                        // matched by model and section range.
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  left join ( ");
                        SQL.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        SQL.Add("  from XLXSJGBYZZ4 ");
                        SQL.Add("  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS='4' ");
                        SQL.Add("  and XLXSTZYZ_JGBID=XLXSJGBYZZ4_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ4_YZID )");
                        // A blank DYDJID and XXJGID mark a rule that applies to any voltage grade
                        // and any XXJGID value.
                        SQL.Add("  and XLXSJGBYZZ4_DYDJID=' '");
                        SQL.Add("  and XLXSJGBYZZ4_XXJGID=' ' ");
                        SQL.Add("  ) a ");
                        SQL.Add("  on XLXSJGBYZZ4_XLXHID=V_XSBJJSJGB_XLXHID ");
                        // The section range is inclusive, and an upper bound of 0 means no upper
                        // limit. For example, with DTJM1 at 25, a rule 10 to 0 matches and a rule
                        // 10 to 20 does not. A spec with no section entry counts as 0.
                        SQL.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        // XLXSJGBYZZ4_XLXHID<>' ' is false when the left join found no rule
                        // (null). So lines without a rule are dropped, and the merge does not
                        // touch them.
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID and XLXSJGBYZZ4_XLXHID<>' '");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH )");
                        SQL.Add("  when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // Second pass: rules with a blank DYDJID that also match the spec's
                        // XXJGID.
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  left join ( ");
                        SQL.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        SQL.Add("  from XLXSJGBYZZ4 ");
                        SQL.Add("  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS='4' ");
                        SQL.Add("  and XLXSTZYZ_JGBID=XLXSJGBYZZ4_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ4_YZID )");
                        SQL.Add("  and XLXSJGBYZZ4_DYDJID=' '");
                        SQL.Add("  ) a ");
                        SQL.Add("  on XLXSJGBYZZ4_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        // The XXJGID comes from the line's XLGGB spec row.
                        SQL.Add("  and XLXSJGBYZZ4_XXJGID=XLGGB_XXJGID");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH )");
                        SQL.Add("  when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // Third pass: rules with a blank XXJGID that must match the line's voltage
                        // grade (DYDJID).
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  left join ( ");
                        SQL.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        SQL.Add("  from XLXSJGBYZZ4 ");
                        SQL.Add("  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS='4' ");
                        SQL.Add("  and XLXSTZYZ_JGBID=XLXSJGBYZZ4_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ4_YZID )");
                        // Only rules with a blank XXJGID are considered here. The DYDJID condition
                        // is on the join below.
                        SQL.Add("  and XLXSJGBYZZ4_XXJGID=' '");
                        SQL.Add("  ) a ");
                        SQL.Add("  on XLXSJGBYZZ4_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        SQL.Add("  and XLXSJGBYZZ4_DYDJID=V_XSBJJSJGB_DYDJID");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH )");
                        SQL.Add("  when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // Fourth pass: the subquery does not filter on blanks. The join requires
                        // both DYDJID and XXJGID to equal the line's values, so this most specific
                        // match is written last.
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ4_YZZ as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  left join ( ");
                        SQL.Add("  select XLXSJGBYZZ4_XLXHID,XLXSJGBYZZ4_DYDJID,XLXSJGBYZZ4_XXJGID,XLXSJGBYZZ4_ZXJMXX,XLXSJGBYZZ4_ZXJMSX,XLXSJGBYZZ4_YZZ ");
                        SQL.Add("  from XLXSJGBYZZ4 ");
                        SQL.Add("  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS='4' ");
                        SQL.Add("  and XLXSTZYZ_JGBID=XLXSJGBYZZ4_JGBID and XLXSTZYZ_YZID=XLXSJGBYZZ4_YZID )");
                        SQL.Add("  ) a ");
                        SQL.Add("  on XLXSJGBYZZ4_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  and XLXSJGBYZZ4_ZXJMXX<= ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZ4_ZXJMSX<>0 and XLXSJGBYZZ4_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ4_ZXJMSX=0)");
                        SQL.Add("  and XLXSJGBYZZ4_DYDJID=V_XSBJJSJGB_DYDJID");
                        SQL.Add("  and XLXSJGBYZZ4_XXJGID=XLGGB_XXJGID");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID and XLXSJGBYZZ4_XLXHID<>' ' ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH )");
                        SQL.Add("  when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表挂包轨道费用价格
            if (!sTJYSList5.Trim().Equals(""))
            {
                // List 5 values come from XLXSJGBYZZ5. There are two passes: a rule with a blank
                // DYDJID, then a rule for the line's DYDJID, which overwrites the first.
                string[] sTJYSList = sTJYSList5.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ5_YZZ as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        // Comma joins to XLXSTZYZ and XLXSJGBYZZ5 act as inner joins through the
                        // where clause, so only lines with a matching rule reach the merge source.
                        SQL.Add("  from XLXSTZYZ,XLXSJGBYZZ5,V_XSBJJSJGB ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        SQL.Add("  and XLXSTZYZ_TJYS='5' and XLXSJGBYZZ5_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ5_YZID=XLXSTZYZ_YZID ");
                        SQL.Add("  and XLXSJGBYZZ5_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  and XLXSJGBYZZ5_ZXJMXX<=ISNULL(XLDTJMZHB_DTJM1,0)  and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ5_ZXJMSX=0)");
                        // There is a second range check on the spec's XLGGB_GGZXS, with the same
                        // rule: inclusive bounds, and an upper bound of 0 means open. A line with
                        // no XLGGB row has a null GGZXS and fails this test.
                        SQL.Add("  and XLXSJGBYZZ5_ZXSXX<=XLGGB_GGZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=XLGGB_GGZXS) or XLXSJGBYZZ5_ZXSSX=0)");
                        // The first pass only takes rules with a blank voltage grade.
                        SQL.Add("  and XLXSJGBYZZ5_DYDJID=' '");
                        SQL.Add(" ) a ");
                        SQL.Add(" on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH )");
                        SQL.Add("  when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);

                        // The second pass repeats the first with an exact voltage-grade match. A
                        // line that matches both kinds of rule ends with the grade-specific value.
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",XLXSJGBYZZ5_YZZ as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from XLXSTZYZ,XLXSJGBYZZ5,V_XSBJJSJGB ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("  and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        SQL.Add("  and XLXSTZYZ_TJYS='5' and XLXSJGBYZZ5_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ5_YZID=XLXSTZYZ_YZID ");
                        SQL.Add("  and XLXSJGBYZZ5_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  and XLXSJGBYZZ5_ZXJMXX<=ISNULL(XLDTJMZHB_DTJM1,0)  and ((XLXSJGBYZZ5_ZXJMSX<>0 and XLXSJGBYZZ5_ZXJMSX>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZ5_ZXJMSX=0)");
                        SQL.Add("  and XLXSJGBYZZ5_ZXSXX<=XLGGB_GGZXS and ((XLXSJGBYZZ5_ZXSSX<>0 and XLXSJGBYZZ5_ZXSSX>=XLGGB_GGZXS) or XLXSJGBYZZ5_ZXSSX=0)");
                        SQL.Add("  and XLXSJGBYZZ5_DYDJID=V_XSBJJSJGB_DYDJID ");
                        SQL.Add(" ) a ");
                        SQL.Add(" on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH )");
                        SQL.Add("  when matched then update set ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表功能出力等级费用价格
            if (!sTJYSList8.Trim().Equals(""))
            {
                // List 8 values are a per-unit rule value scaled by a quantity from XLXSCLQD. Each
                // factor is matched on exact model, spec, XLBZID and voltage grade.
                string[] sTJYSList = sTJYSList8.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using   ");
                        SQL.Add(" (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        // The value is YZZ × CLZL / 1000. For example, 12.5 with CLZL 800 gives
                        // 10. With no XLXSCLQD row, CLZL is null, the product is null, and ISNULL
                        // turns it into 0.
                        SQL.Add(string.Format(",ISNULL(XLXSJGBYZZ8_YZZ * XLXSCLQD_CLZL/1000,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB,XLXSTZYZ,XLXSJGBYZZ8 ");
                        // The quantity row is matched on the rule's own model, spec, XLBZID and
                        // grade. Those are equal to the line's values because of the where clause.
                        SQL.Add("  LEFT JOIN XLXSCLQD ON XLXSCLQD_XLXHID = XLXSJGBYZZ8_XLXHID AND XLXSCLQD_XLGGID = XLXSJGBYZZ8_XLGGID AND XLXSCLQD_XLBZID = XLXSJGBYZZ8_XLBZID AND XLXSCLQD_DYDJID = XLXSJGBYZZ8_DYDJID ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("    and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        SQL.Add("  and XLXSTZYZ_TJYS='8' and XLXSJGBYZZ8_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ8_YZID=XLXSTZYZ_YZID ");
                        SQL.Add("  and XLXSJGBYZZ8_XLXHID=V_XSBJJSJGB_XLXHID and XLXSJGBYZZ8_XLGGID=V_XSBJJSJGB_XLGGID and XLXSJGBYZZ8_XLBZID=V_XSBJJSJGB_XLBZID and XLXSJGBYZZ8_DYDJID=V_XSBJJSJGB_DYDJID ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表计价公式出力等级费用价格
            if (!sTJYSList9.Trim().Equals(""))
            {
                // List 9 copies the rule value from XLXSJGBYZZ9 for an exact match on model, spec
                // and voltage grade. Unlike list 8, it does not compare XLBZID.
                string[] sTJYSList = sTJYSList9.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using   ");
                        SQL.Add(" (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        // A null rule value becomes 0 for lines that do have a matching rule.
                        SQL.Add(string.Format(",ISNULL(XLXSJGBYZZ9_YZZ ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB,XLXSTZYZ,XLXSJGBYZZ9 ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("    and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        SQL.Add("  and XLXSTZYZ_TJYS='9' and XLXSJGBYZZ9_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZ9_YZID=XLXSTZYZ_YZID ");
                        SQL.Add("  and XLXSJGBYZZ9_XLXHID=V_XSBJJSJGB_XLXHID and XLXSJGBYZZ9_XLGGID=V_XSBJJSJGB_XLGGID  and XLXSJGBYZZ9_DYDJID=V_XSBJJSJGB_DYDJID ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表机型收费扩展费用价格
            if (!sTJYSListA.Trim().Equals(""))
            {
                // List A matches rules through a product-catalog ID and the spec's section value.
                string[] sTJYSList = sTJYSListA.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using   ");
                        SQL.Add(" (");
                        // XLDTJMZHB_DTJM1 is selected as an extra source column, but the update
                        // below writes only the YZZ column.
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,XLDTJMZHB_DTJM1 ");
                        SQL.Add(string.Format(",ISNULL(XLXSJGBYZZA_YZZ,0) as YZZ{0}",sTJYSList[j].Trim().Replace("JZ","")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add("  left join XLXSBJTJXHML A on A.XLXSBJTJXHML_XLXHID=V_XSBJJSJGB_XLXHID  and A.XLXSBJTJXHML_DYDJID=V_XSBJJSJGB_DYDJID ");
                        SQL.Add("  left join XLXSBJTJXHML B on B.XLXSBJTJXHML_XLXHID=V_XSBJJSJGB_XLXHID  and B.XLXSBJTJXHML_DYDJID=' ' ");
                        SQL.Add("  left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add("  left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  ,XLXSTZYZ,XLXSJGBYZZA ");
                        SQL.Add("  left join XLXSCPML  on XLXSCPML_CPMLID=XLXSJGBYZZA_CPMLID ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("    and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        SQL.Add("  and XLXSTZYZ_TJYS='A' and XLXSJGBYZZA_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZA_YZID=XLXSTZYZ_YZID ");
                        // XLXSCPML_CPMLIDS must contain the chosen catalog ID anywhere as a
                        // substring. The rule's XLGGID, converted to float, must equal the line's
                        // section value. For example, XLGGID "95" matches DTJM1 95.
                        SQL.Add("  and XLXSCPML_CPMLIDS like '%'||rtrim(case when A.XLXSBJTJXHML_CPMLID is null then B.XLXSBJTJXHML_CPMLID else A.XLXSBJTJXHML_CPMLID end)||'%' and CONVERT(float,XLXSJGBYZZA_XLGGID)=XLDTJMZHB_DTJM1 ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表尺寸回归价格
            if (!sTJYSListB.Trim().Equals(""))
            {
                // List B values come from XLXSJGBYZZB. The section range is taken from a
                // substitute spec and not from the line's own spec.
                string[] sTJYSList = sTJYSListB.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using   ");
                        SQL.Add(" (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",ISNULL(XLXSJGBYZZB_YZZ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add("left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        // XLXSBJXLGGTHB maps the line's spec ID to XLGGIDCH, and that ID is looked
                        // up in XLGGB. The '*' replacement used elsewhere is not applied here.
                        SQL.Add("left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB10 on XLXSBJXLGGTHB_JGB10.XLXSBJXLGGTHB_XLGGID=V_XSBJJSJGB_XLGGID ");
                        SQL.Add("left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB10.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add("left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  ,XLXSTZYZ,XLXSJGBYZZB ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("    and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        SQL.Add("  and XLXSTZYZ_TJYS='B' and XLXSJGBYZZB_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZB_YZID=XLXSTZYZ_YZID ");
                        // This range uses the column names ZXJMS/ZXJMZ but the same rule as the
                        // others: inclusive, and an upper bound of 0 means open.
                        SQL.Add("  and XLXSJGBYZZB_ZXJMS<=ISNULL(XLDTJMZHB_DTJM1,0) and ((XLXSJGBYZZB_ZXJMZ<>0 and XLXSJGBYZZB_ZXJMZ>=ISNULL(XLDTJMZHB_DTJM1,0)) or XLXSJGBYZZB_ZXJMZ=0)");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //计算计价表计价产品预算费用价格
            if (!sTJYSListC.Trim().Equals(""))
            {
                // List C adds up every matching rule value for a line.
                string[] sTJYSList = sTJYSListC.Split(',');
                for (int j = 0; j < sTJYSList.Length; j++)
                {
                    if (!sTJYSList[j].Trim().Equals(""))
                    {
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDJJYZ tar ");
                        SQL.Add(" using   ");
                        SQL.Add(" (");
                        SQL.Add("  select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH");
                        SQL.Add(string.Format(",ISNULL(SUM(XLXSJGBYZZC_YZZ) ,0) as YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.Add("  from V_XSBJJSJGB ");
                        SQL.Add("  left join XLXHB on XLXHB_XLXHID=V_XSBJJSJGB_XLXHID ");
                        SQL.Add("  left join XLGGB on XLGGB_XLGGID = REPLACE(V_XSBJJSJGB_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                        SQL.Add("  left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add("  LEFT JOIN XLXSBJCPYS ON XLXSBJCPYS_XLJBXHID=V_XSBJJSJGB_XLXHID and XLXSBJCPYS_DYDJID=V_XSBJJSJGB_DYDJID ");
                        SQL.Add("  ,XLXSTZYZ,XLXSJGBYZZC ");
                        SQL.Add("  where V_XSBJJSJGB_ID=:pID ");
                        SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("    and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add("  and XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=:pYZID");
                        // The rule's ZXJM must equal the line's section value exactly. Because
                        // these where conditions use left-joined columns, lines without a section
                        // or budget match are dropped and keep their current value.
                        SQL.Add("  and XLXSTZYZ_TJYS='C' and XLXSJGBYZZC_JGBID=XLXSTZYZ_JGBID and XLXSJGBYZZC_YZID=XLXSTZYZ_YZID and XLDTJMZHB_DTJM1=XLXSJGBYZZC_ZXJM");
                        SQL.Add(" and XLXSBJCPYS_XXJGID =XLXSJGBYZZC_CPTX  ");
                        // Grouping by quote and line number gives the merge one source row per
                        // target row, even when several rules match.
                        SQL.Add("  GROUP BY V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH ");
                        SQL.Add(" ) sor ");
                        SQL.Add(" on( ");
                        SQL.Add("  XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH  ");
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set  ");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=YZZ{0}", sTJYSList[j].Trim().Replace("JZ", "")));
                        SQL.ParamByName("pID").Value = VnewID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pYZID").Value = sTJYSList[j].Trim();
                        dberp.ExecSQL(SQL);
                    }
                }
            }

            //新品如果价格未回溯写0
            SQL.Clear();
            // This insert covers only lines flagged WGCPBZ or JGFBZ, which every earlier step left
            // out. They get key-only rows, so each run line ends with one row.
            SQL.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID,XLXSBJDJJYZ_XH) ");
            SQL.Add("select V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH");
            SQL.Add(" from V_XSBJJSJGB ");
            SQL.Add("where V_XSBJJSJGB_ID=:pID ");
            SQL.Add("  and V_XSBJJSJGB_BJDID=:pBJDID");
            SQL.Add("  and (V_XSBJJSJGB_WGCPBZ='Y' or V_XSBJJSJGB_JGFBZ='Y') ");
            SQL.ParamByName("pID").Value = VnewID;
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);

            // This call runs last, after every value column and every row for the run has been
            // written.
            XLBJDUtils.UpdateCJGS(dberp, SQL, sJGBID, sBJDID, VnewID);
        }
    }
}
