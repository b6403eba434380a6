/*
 * Fills the drop-down lists of grid cells, choosing the items by the column that raised the event.
 * For the XLBZID column it reads the row's current values and strips the "(*)" and "(**)" markers
 * that this method appends to item texts. It then queries two source tables and the XLBZ master
 * table to build a list in which rows tied to the current row come first and carry those markers.
 * The JLDW column joins a fixed list from a utility with distinct values stored in the database,
 * and the XLYSID column lists one table in its stored order. Page parameters and option lookups
 * decide which queries run, and one SqlBuilder is cleared and reused before each query.
 */
namespace BraraRia.SalesQuote
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using BraraRia.N_MISPRO.Data;
    using BraraRia.N_MISPRO.Utility;
    using BraraRia.N_MISPROAS.Utils;
    using BraraRia.N_MISPROAS;
    using BraraRia.N_CONTROL;
    using BraraRia.N_XLPUB;
    using BraraRia.N_JG.JSON;

    public partial class BidDetailImportList : BraraRia.N_MODEL.Page.OperationBase
    {
        /// <summary>
        /// Grid callback for a single drop-down cell. e.EventFieldName picks the branch, e.RowData
        /// supplies the row's current values, and the result is written into e.DropDownItems. For
        /// any other field name, or for XLBZID while option BJU028 is "Y", no branch runs and the
        /// items are left as they were.
        /// </summary>
        protected void QueryGrid_OnGetDropDownColumnItems(object sender, GetDropDownColumnItemsEventArgs e)
        {
            // Holds the IDs returned by GetBjcpValues in the XLBZID branch, and the fixed unit
            // list in the JLDW branch.
            List<string> BJCP = new List<string>();
            BJCP.Clear();

            TDatabase ServerDb = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder qSQL = new SqlBuilder(ServerDb);

            // Markers are stripped so the value matches a stored ID, e.g. "A01(*)" becomes "A01".
            // For the XLGGID column only the "(*)" marker is removed.
            string curXLXHID = e.RowData["XLWBBJDMX_XLXHID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");
            string curXLGGID = e.RowData["XLWBBJDMX_XLGGID"].ToString().Trim().Replace("(*)", "");
            string curXLBZID = e.RowData["XLWBBJDMX_XLBZID"].ToString().Trim();
            // Only the part before the first "|" is kept, and markers are stripped from it, e.g.
            // "B2(*)|extra" becomes "B2".
            curXLBZID = curXLBZID.Split('|')[0].Trim().Replace("(*)", "").Replace("(**)", "");
            string curDYDJID = e.RowData["XLWBBJDMX_DYDJID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");

            string mJGB;
            // Joins JGBID and JGCIDS with a comma, and TrimEnd drops the trailing comma left when
            // JGCIDS is empty, e.g. "P1," becomes "P1". When both are empty the result is "".
            mJGB = PageParam.GetRTrimString("JGBID") + "," + PageParam.GetRTrimString("JGCIDS");
            mJGB = mJGB.TrimEnd(',');
            // A non-empty GetJGFID result for the BJRQ date is appended to the list, e.g. "P1,C1"
            // with "F9" gives "P1,C1,F9". If the list is still empty it becomes just "F9".
            string curJGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));
            if (!curJGFID.Equals(""))
            {
                if (!mJGB.Equals(""))
                {
                    mJGB = mJGB + "," + curJGFID;
                }
                else
                {
                    mJGB = curJGFID;
                }
            }
            // The dictionary indexer throws KeyNotFoundException if GetBJFLXX returns no
            // "BJCPFZJS" key. A value of "1" sends the XLBZID lookup to XLXSCLQD first; any other
            // value starts with XLXSJGBMX.
            Dictionary<string, string> BJFLXX = GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
            string BJCPFZJS = BJFLXX["BJCPFZJS"];
            // Starts with no tables. Every path that reads Tables[0] replaces it with a query
            // result first.
            DataSet valueset = new DataSet();
            // While the lists are being built, 1 marks XLXSCLQD as the source and 2 marks
            // XLXSJGBMX. Later it is reset and reused, and 3 then means some linked ID is missing
            // from BJCP.
            int mRUTS = 0;

            // Runs only when option BJU028 under 100860043 is not "Y". Otherwise the later else-if
            // tests cannot match this field name, so the cell keeps its current items.
            if (e.EventFieldName == "XLWBBJDMX_XLBZID" && GetOption(100860043, "BJU028") != "Y")
            {
                // When option BJU044 is set and both model and spec are known, tmpBJU044 becomes
                // an extra SQL condition that narrows the XLBZ rows. In every other case it stays
                // empty and adds nothing to the queries.
                string mBJU044 = GetOption(100860000, "BJU044");
                string tmpBJU044 = string.Empty;
                if (!mBJU044.Equals("") && !curXLXHID.Equals("") && !curXLGGID.Equals(""))
                {
                    List<string> tmpXLGYFLS = new List<string>();
                    qSQL.Clear();
                    // Lists each XLBZID linked to the model and spec with WPID 'ZZZZ', together
                    // with the GCLIST of the process class reached through the two left joins.
                    // GCLIST is empty when the joins find no row.
                    qSQL.Add("select distinct XLXSCLQD_XLBZID,XLGYFL_GCLIST from XLXSCLQD \r\n"
                        + "                              left join XLJGCZBML on XLXSCLQD_JGCZBID=XLJGCZBML_JGCZBID \r\n"
                        + "                              left join XLGYFL on XLGYFL_GYFLBM=XLJGCZBML_GYFLBM \r\n"
                        + "                              where XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID ");
                    qSQL.ParamByName("pXLXHID").Value = curXLXHID;
                    qSQL.ParamByName("pXLGGID").Value = curXLGGID;
                    DataSet rsBj = ServerDb.OpenDataSet(qSQL);
                    for (int maxl1 = 0; maxl1 < rsBj.Tables[0].Rows.Count; maxl1++)
                    {
                        string tmp_BJU044 = rsBj.Tables[0].Rows[maxl1]["XLXSCLQD_XLBZID"].ToString().Trim();
                        string tmp_BJU044LB = rsBj.Tables[0].Rows[maxl1]["XLGYFL_GCLIST"].ToString().Trim();
                        // A row is kept when its GCLIST is empty or contains mBJU044 as a whole
                        // comma-separated entry. Wrapping both sides in commas stops partial
                        // matches: list "A1,B12" with "B1" gives ",A1,B12,", which does not
                        // contain ",B1,".
                        if (tmp_BJU044LB.Equals("") || ("," + tmp_BJU044LB + ",").Contains("," + mBJU044 + ","))
                        {
                            // The distinct query can return the same ID more than once with
                            // different GCLIST values, so tmpXLGYFLS skips IDs already taken. Each
                            // kept ID is quoted with its single quotes doubled and joined by
                            // commas, e.g. 'X1','X2'.
                            if (!tmpXLGYFLS.Contains(tmp_BJU044))
                            {
                                tmpXLGYFLS.Add(tmp_BJU044);
                                if (tmpBJU044.Equals(""))
                                    tmpBJU044 += string.Format("'{0}'", tmp_BJU044.Replace("'", "''"));
                                else
                                    tmpBJU044 += string.Format(",'{0}'", tmp_BJU044.Replace("'", "''"));
                            }
                        }
                    }

                    // Allows master rows flagged DZSC='Y' plus the collected IDs. If no row passed
                    // the GCLIST test, tmpBJU044 stays empty and no condition is added.
                    if (!tmpBJU044.Equals(""))
                        tmpBJU044 = " and (XLBZ_DZSC='Y' or XLBZ_XLBZID in (" + tmpBJU044 + "))";
                }

                // With both model and spec present, the list comes from a source table. Otherwise
                // the else branch lists the whole XLBZ master table.
                if (!curXLXHID.Equals("") && !curXLGGID.Equals(""))
                {
                    if (BJCPFZJS.Equals("1"))
                    {
                        mRUTS = 1;
                        qSQL.Clear();
                        // In the union, the first part (PX 0) holds IDs linked to the model and
                        // spec in XLXSCLQD. The second part (PX 1) holds the remaining XLBZ rows
                        // with no such link. Both parts keep only IDs shorter than 10 characters
                        // and apply tmpBJU044. Ordering by PX puts linked rows first, and column
                        // index 2 carries that 0/1 flag.
                        qSQL.Add(" select  a.XLXSCLQD_XLBZID,a.XLBZ_XLBZLXMC,a.PX from ");
                        qSQL.Add("   ( ");
                        qSQL.Add("       SELECT DISTINCT XLXSCLQD_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                        qSQL.Add("       0 as PX FROM XLXSCLQD");
                        qSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                        qSQL.Add("       WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' " + tmpBJU044);
                        qSQL.Add("       and len(XLBZ_XLBZID) <10 ");
                        qSQL.Add("   UNION ALL ");
                        qSQL.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                        qSQL.Add("       1 as PX FROM XLBZ");
                        qSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                        qSQL.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                        qSQL.Add("   ) ");
                        qSQL.Add("       and len(XLBZ_XLBZID) <10 " + tmpBJU044);
                        qSQL.Add("   ) a ");
                        qSQL.Add("   order by PX,a.XLBZ_PX,a.XLXSCLQD_XLBZID ");
                        qSQL.ParamByName("pXLXHID").Value = curXLXHID;
                        qSQL.ParamByName("pXLGGID").Value = curXLGGID;
                        valueset = ServerDb.OpenDataSet(qSQL);
                        // Because PX 0 sorts first, a first row with PX 1 means this table has no
                        // linked rows. The same union is then run against XLXSJGBMX, limited to
                        // the mJGB list. With no rows at all, the result stays as it is.
                        if (valueset.Tables[0].Rows.Count > 0)
                        {
                            if (valueset.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                mRUTS = 2;
                                qSQL.Clear();
                                qSQL.Add(" select  a.XLXSJGBMX_XLBZID,a.XLBZ_XLBZLXMC,a.PX from   ");
                                qSQL.Add("   ( ");
                                qSQL.Add("       SELECT DISTINCT XLXSJGBMX_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                                qSQL.Add("       0 as PX FROM XLXSJGBMX ");
                                qSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                                qSQL.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID " + tmpBJU044);
                                // The JGBID condition is built by CMISproDataBase.GetWhereEqual
                                // from the mJGB list; it appears in both halves so the not-exists
                                // test matches the first part.
                                qSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", mJGB));
                                qSQL.Add("       and len(XLBZ_XLBZID) <10 ");
                                qSQL.Add("   UNION ALL ");
                                qSQL.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC, XLBZ_PX, ");
                                qSQL.Add("       1 as PX FROM XLBZ ");
                                qSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSJGBMX where XLXSJGBMX_XLBZID= XLBZ_XLBZID   ");
                                qSQL.Add("        and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID ");
                                qSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", mJGB));
                                qSQL.Add("   ) ");
                                qSQL.Add("       and len(XLBZ_XLBZID) <10 " + tmpBJU044);
                                qSQL.Add("   ) a ");
                                qSQL.Add("   order by PX,a.XLBZ_PX,a.XLXSJGBMX_XLBZID ");
                                qSQL.ParamByName("pXLXHID").Value = curXLXHID;
                                qSQL.ParamByName("pXLGGID").Value = curXLGGID;
                                valueset = ServerDb.OpenDataSet(qSQL);
                            }
                        }
                    }
                    else
                    {
                        // Reverse order of the branch above: XLXSJGBMX is queried first and
                        // XLXSCLQD is the fallback.
                        mRUTS = 2;
                        qSQL.Clear();
                        qSQL.Add(" select  a.XLXSJGBMX_XLBZID,a.XLBZ_XLBZLXMC,a.PX from   ");
                        qSQL.Add("   ( ");
                        qSQL.Add("       SELECT DISTINCT XLXSJGBMX_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                        qSQL.Add("       0 as PX FROM XLXSJGBMX ");
                        qSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSJGBMX_XLBZID  ");
                        qSQL.Add("       WHERE 1=1 and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID " + tmpBJU044);
                        qSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", mJGB));
                        qSQL.Add("       and len(XLBZ_XLBZID) <10 ");
                        qSQL.Add("   UNION ALL ");
                        qSQL.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                        qSQL.Add("       1 as PX FROM XLBZ ");
                        qSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSJGBMX where XLXSJGBMX_XLBZID= XLBZ_XLBZID   ");
                        qSQL.Add("        and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID ");
                        qSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", mJGB));
                        qSQL.Add("   ) ");
                        qSQL.Add("       and len(XLBZ_XLBZID) <10 " + tmpBJU044);
                        qSQL.Add("   ) a ");
                        qSQL.Add("   order by PX,a.XLBZ_PX,a.XLXSJGBMX_XLBZID ");
                        qSQL.ParamByName("pXLXHID").Value = curXLXHID;
                        qSQL.ParamByName("pXLGGID").Value = curXLGGID;
                        valueset = ServerDb.OpenDataSet(qSQL);
                        if (valueset.Tables[0].Rows.Count > 0)
                        {
                            // No linked rows in XLXSJGBMX (first row has PX 1), so XLXSCLQD is
                            // tried instead and mRUTS is switched to 1 to match.
                            if (valueset.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                mRUTS = 1;
                                qSQL.Clear();
                                qSQL.Add(" select  a.XLXSCLQD_XLBZID,a.XLBZ_XLBZLXMC,a.PX from ");
                                qSQL.Add("   ( ");
                                qSQL.Add("       SELECT DISTINCT XLXSCLQD_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                                qSQL.Add("       0 as PX FROM XLXSCLQD");
                                qSQL.Add("       LEFT JOIN XLBZ ON XLBZ_XLBZID = XLXSCLQD_XLBZID  ");
                                qSQL.Add("       WHERE 1=1 and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' " + tmpBJU044);
                                qSQL.Add("       and len(XLBZ_XLBZID) <10 ");
                                qSQL.Add("   UNION ALL ");
                                qSQL.Add("       SELECT XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX, ");
                                qSQL.Add("       1 as PX FROM XLBZ");
                                qSQL.Add("       WHERE 1=1 and not exists(select 1 from XLXSCLQD where XLXSCLQD_XLBZID= XLBZ_XLBZID ");
                                qSQL.Add("        and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID and XLXSCLQD_WPID = 'ZZZZ' ");
                                qSQL.Add("   ) ");
                                qSQL.Add("       and len(XLBZ_XLBZID) <10 " + tmpBJU044);
                                qSQL.Add("   ) a ");
                                qSQL.Add("   order by PX,a.XLBZ_PX,a.XLXSCLQD_XLBZID ");
                                qSQL.ParamByName("pXLXHID").Value = curXLXHID;
                                qSQL.ParamByName("pXLGGID").Value = curXLGGID;
                                valueset = ServerDb.OpenDataSet(qSQL);
                            }
                        }
                    }

                    // The list is rebuilt from scratch, with a blank first item so the cell can be
                    // cleared.
                    e.DropDownItems.Clear();
                    e.DropDownItems.Add(new ListItem("", ""));
                    if (valueset.Tables[0].Rows.Count > 0)
                    {
                        // GetBjcpValues runs only when the row has a DYDJID. It reads the same
                        // table that produced valueset, chosen by mRUTS, and returns XLBZID
                        // values.
                        if (!curDYDJID.Equals(""))
                        {
                            if (1 == mRUTS)
                            {
                                BJCP = GetBjcpValues(curXLXHID, curXLGGID, "", curDYDJID, mJGB, "XLBZID", "XLXSCLQD");
                            }
                            else if (2 == mRUTS)
                            {
                                BJCP = GetBjcpValues(curXLXHID, curXLGGID, "", curDYDJID, mJGB, "XLBZID", "XLXSJGBMX");
                            }
                        }

                        // Reset here so it can serve as a flag below: 3 means at least one linked
                        // (PX 0) ID is missing from BJCP.
                        mRUTS = 0;
                        // With no BJCP IDs, linked rows get "(*)" and the other rows are added
                        // plain, in query order.
                        if (BJCP.Count == 0)
                        {
                            for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                            {
                                if (valueset.Tables[0].Rows[maxl1][2].ToString().Trim().Equals("0"))
                                {
                                    e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim() + "(*)", valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                }
                                else
                                {
                                    e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim(), valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                }
                            }
                        }
                        else
                        {
                            // Looks for a linked row whose ID is not in BJCP. The first one found
                            // sets the flag and ends the scan.
                            for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                            {
                                if (valueset.Tables[0].Rows[maxl1][2].ToString().Trim().Equals("0"))
                                {
                                    if (!BJCP.Contains(valueset.Tables[0].Rows[maxl1][0].ToString().Trim()))
                                    {
                                        mRUTS = 3;
                                        break;
                                    }
                                }
                            }

                            // Linked IDs that are in BJCP come first with "(**)", followed by the
                            // remaining linked rows with "(*)" and then the unlinked rows plain.
                            // Example: linked A and B with BJCP {A} gives "", "A(**)", "B(*)",
                            // then the rest.
                            if (3 == mRUTS)
                            {
                                for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                                {
                                    if (valueset.Tables[0].Rows[maxl1][2].ToString().Trim().Equals("0"))
                                    {
                                        if (BJCP.Contains(valueset.Tables[0].Rows[maxl1][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim() + "(**)", valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                        }
                                    }
                                }

                                for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                                {
                                    if (valueset.Tables[0].Rows[maxl1][2].ToString().Trim().Equals("0"))
                                    {
                                        if (!BJCP.Contains(valueset.Tables[0].Rows[maxl1][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim() + "(*)", valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                        }
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim(), valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                    }
                                }
                            }
                            else
                            {
                                // Every linked ID is in BJCP, so the output matches the empty-BJCP
                                // case. "(**)" appears only when BJCP covers just part of the
                                // linked rows.
                                for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                                {
                                    if (valueset.Tables[0].Rows[maxl1][2].ToString().Trim().Equals("0"))
                                    {
                                        e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim() + "(*)", valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1][1].ToString().Trim(), valueset.Tables[0].Rows[maxl1][0].ToString().Trim()));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without both model and spec, mRUTS only decides which table GetBjcpValues
                    // tries first.
                    if (BJCPFZJS.Equals("1"))
                    {
                        mRUTS = 1;
                    }
                    else
                    {
                        mRUTS = 2;
                    }
                    qSQL.Clear();
                    qSQL.Add(" select XLBZ_XLBZID,XLBZ_XLBZLXMC,XLBZ_PX ");
                    qSQL.Add("   from XLBZ ");
                    // The whole master list, limited to IDs shorter than 10 characters and ordered
                    // by DZSC, PX, then ID. The tmpBJU044 condition is not applied here.
                    qSQL.Add(" where 1=1  and len(XLBZ_XLBZID) <10  order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID");
                    valueset = ServerDb.OpenDataSet(qSQL);
                    e.DropDownItems.Clear();
                    e.DropDownItems.Add(new ListItem("", ""));
                    if (valueset.Tables[0].Rows.Count > 0)
                    {
                        // BJCP is looked up when any one of the three row values is set. When the
                        // first table returns nothing, the other table is tried.
                        if (!curXLXHID.Equals("") || !curXLGGID.Equals("") || !curDYDJID.Equals(""))
                        {
                            if (1 == mRUTS)
                            {
                                BJCP = GetBjcpValues(curXLXHID, curXLGGID, "", curDYDJID, mJGB, "XLBZID", "XLXSCLQD");
                                if (BJCP.Count == 0)
                                    BJCP = GetBjcpValues(curXLXHID, curXLGGID, "", curDYDJID, mJGB, "XLBZID", "XLXSJGBMX");
                            }
                            else if (2 == mRUTS)
                            {
                                BJCP = GetBjcpValues(curXLXHID, curXLGGID, "", curDYDJID, mJGB, "XLBZID", "XLXSJGBMX");
                                if (BJCP.Count == 0)
                                    BJCP = GetBjcpValues(curXLXHID, curXLGGID, "", curDYDJID, mJGB, "XLBZID", "XLXSCLQD");
                            }
                        }

                        // No matching IDs, so every master row is added plain, in query order.
                        if (BJCP.Count == 0)
                        {
                            for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                            {
                                e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZLXMC"].ToString().Trim(), valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZID"].ToString().Trim()));
                            }
                        }
                        else
                        {
                            // Two passes put the master rows whose IDs are in BJCP first, marked
                            // "(*)", and then the remaining rows plain. Each group keeps the
                            // query's order.
                            for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                            {
                                if (BJCP.Contains(valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZID"].ToString().Trim()))
                                {
                                    e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZLXMC"].ToString().Trim() + "(*)", valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZID"].ToString().Trim()));
                                }
                            }

                            for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                            {
                                if (!BJCP.Contains(valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZID"].ToString().Trim()))
                                {
                                    e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZLXMC"].ToString().Trim(), valueset.Tables[0].Rows[maxl1]["XLBZ_XLBZID"].ToString().Trim()));
                                }
                            }
                        }
                    }
                }
            }
            else if (e.EventFieldName == "XLWBBJDMX_JLDW")
            {
                // This list has no blank first item. The fixed units come from GetJLDWS split on
                // commas with empty entries dropped, e.g. "kg,,m" gives "kg" and "m".
                e.DropDownItems.Clear();
                string[] tmpJLDW = XLBJDUtils.GetJLDWS().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int maxl = 0; maxl < tmpJLDW.Length; maxl++)
                {
                    BJCP.Add(tmpJLDW[maxl]);
                }
                foreach (string ly in BJCP)
                {
                    string vtmp = ly;
                    // The single-string ListItem uses the text as the value as well.
                    e.DropDownItems.Add(new ListItem(vtmp));
                }
                // Adds the distinct units stored for the page's JGBID. Units already in the fixed
                // list are skipped, so the fixed entries come first.
                qSQL.Clear();
                qSQL.Add(" select distinct XLXSJGBMX_JLDW from XLXSJGBMX ");
                qSQL.Add(" where 1=1  and XLXSJGBMX_JGBID = :pJGBID");
                qSQL.ParamByName("pJGBID").Value = PageParam.GetRTrimString("JGBID");
                valueset = ServerDb.OpenDataSet(qSQL);
                if (valueset.Tables[0].Rows.Count > 0)
                {
                    for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                    {
                        string curClvalueset = valueset.Tables[0].Rows[maxl1]["XLXSJGBMX_JLDW"].ToString().Trim();
                        // The empty branch means a unit already in the fixed list is not added
                        // again. Database values are not added to BJCP, so they are only checked
                        // against the fixed list.
                        if (BJCP.Contains(curClvalueset))
                        {
                        }
                        else
                        {
                            e.DropDownItems.Add(new ListItem(curClvalueset));
                        }
                    }
                }
            }
            else if (e.EventFieldName == "XLWBBJDMX_XLYSID")
            {
                // A blank item comes first, then every XLYSB row ordered by XSXH and then ID, with
                // the name as the text and the ID as the value.
                e.DropDownItems.Clear();
                e.DropDownItems.Add(new ListItem("", ""));
                qSQL.Clear();
                qSQL.Add(" select XLYSB_XLYSID ,XLYSB_XLYSMC from XLYSB where 1=1 order by XLYSB_XSXH,XLYSB_XLYSID ");
                valueset = ServerDb.OpenDataSet(qSQL);
                if (valueset.Tables[0].Rows.Count > 0)
                {
                    for (int maxl1 = 0; maxl1 < valueset.Tables[0].Rows.Count; maxl1++)
                    {
                        e.DropDownItems.Add(new ListItem(valueset.Tables[0].Rows[maxl1]["XLYSB_XLYSMC"].ToString().Trim(), valueset.Tables[0].Rows[maxl1]["XLYSB_XLYSID"].ToString().Trim()));
                    }
                }
            }
        }
    }
}
