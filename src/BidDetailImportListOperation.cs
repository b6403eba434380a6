/*
 * Fills the drop-down choices for one grid row's XLWBBJDMX_XLXHID, XLWBBJDMX_XLGGID or
 * XLWBBJDMX_DYDJID column when the grid asks for them, and picks the branch by e.EventFieldName.
 * Each branch reads the row's other column values and the page parameters, queries the DBERP
 * database for candidate ids, and calls GetBjcpValues to find the ids that fit the values already
 * chosen in the row. Candidates and matches come from two sources, XLXSCLQD or XLXSJGBMX. BJCPFZJS
 * from GetBJFLXX decides which source is tried first, and the other serves as a fallback. Some
 * items get a "(*)" or "(**)" suffix, and these suffixes are stripped from the row values read at
 * the start, so the marking and the stripping must stay in step.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Dict;
using BraraRia.N_CONTROL;
using BraraRia.CustomControl;
using BraraRia.NWorkflow.Utils;
using BraraRia.N_MISPRO.Web;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;

using N_PUBLIC_8.Bus.Mis;

namespace BraraRia.SalesQuote
{
	public partial class BidDetailImportList : OperationBase
	{
		/// <summary>
		/// Runs once per drop-down request. The XLXHID and XLGGID branches only add to
		/// e.DropDownItems, while the DYDJID branch clears the list first. L_LX records which
		/// source goes first: 1 is XLXSCLQD and 2 is XLXSJGBMX. The value 3 is set later when a
		/// marked candidate is missing from BJCPLST.
		/// </summary>
		protected void QueryGrid_GetDropListColumnItems(object sender, GetDropListColumnItemsEventArgs e)
		{
            // BJCPLST holds the ids from GetBjcpValues that fit the row's other picks. It stays
            // empty when no lookup runs, and every branch treats empty as "mark by source only".
            List<string> BJCPLST = new List<string>();
            BJCPLST.Clear();

            // All queries run on DBERP through one shared SqlBuilder, so each new query starts
            // with SQL.Clear() and binds its parameters after its text is complete.
            TDatabase L_DB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(L_DB);

            // A row value can still carry the "(*)" or "(**)" suffix that this handler appended to
            // a chosen item, so the suffix is removed before the value is used as a filter; for
            // example "X1(**)" becomes "X1".
            string L_XLXHID = e.RowData["XLWBBJDMX_XLXHID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");
            // Only "(*)" is removed here, which is the one suffix the XLGGID branch adds to its
            // items.
            string L_XLGGID = e.RowData["XLWBBJDMX_XLGGID"].ToString().Trim().Replace("(*)", "");
            string L_XLBZIDDB = e.RowData["XLWBBJDMX_XLBZID"].ToString().Trim();
            // Only the first '|'-separated part of XLBZID is used, so "B1 | B2" gives "B1". Split
            // always returns at least one element, so index 0 exists even when there is no '|'.
            string L_XLBZIDL = L_XLBZIDDB.Split('|')[0].Trim().Replace("(*)","").Replace("(**)","");
            string L_DYDJID = e.RowData["XLWBBJDMX_DYDJID"].ToString().Trim().Replace("(*)", "").Replace("(**)", "");
            // Builds the comma list of JGB ids passed to GetBjcpValues and GetWhereEqual. TrimEnd
            // removes the trailing comma left by an empty JGCIDS, so JGBID "A" with JGCIDS ""
            // gives "A," and then "A".
            string L_JGBIDS = PageParam.GetRTrimString("JGBID") + "," + PageParam.GetRTrimString("JGCIDS");
            L_JGBIDS = L_JGBIDS.TrimEnd(',');

            // A non-empty JGF id from GetJGFID, keyed on BJRQ, is appended to the list. For
            // example "A" with JGFID "F" gives "A,F", and an empty list becomes just "F".
            string L_JGFID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ"));

            if (!L_JGFID.Equals(""))
            {
                if (!L_JGBIDS.Equals(""))
                {
                    L_JGBIDS = L_JGBIDS + "," + L_JGFID;
                }
                else
                {
                    L_JGBIDS = L_JGFID;
                }
            }



            // The returned dictionary must hold both keys, because the Dictionary indexer throws
            // on a missing key. BJCPFZJS "1" makes XLXSCLQD the first source, and any other value
            // makes XLXSJGBMX first. XHABJCSDP "Y" switches the XLXHID branch to its usage-ordered
            // list.
            Dictionary<string, string> L_Dict = GetBJFLXX(PageParam.GetRTrimString("BJFLID"));

            string L_BJCPFZJS = L_Dict["BJCPFZJS"];
            string L_XHABJCSKZ = L_Dict["XHABJCSDP"];

            DataSet L_DS = new DataSet();
            // L_LX starts at 0, and each branch sets it before reading it.
            int L_LX = 0;

            // This branch lists the active XLXHB ids (XLXHB_TYBZ not 'Y') and marks the ones found
            // for the current JGB, or for the JGF when there is one.
            if(e.EventFieldName=="XLWBBJDMX_XLXHID" )
            {
                // When the settings fetched by this fixed id have ConsumeAllocationInput equal to
                // "Y", the branch adds nothing and the list stays as the grid supplied it.
                QuoteSettings L_XLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(100860000);

                if (!L_XLXSBJPZXX.ConsumeAllocationInput.Equals("Y"))
                {
                    // L_D serves as a set of the ids found for the current JGB or JGF; its values
                    // are never read.
                    Dictionary<string, string> L_D = new Dictionary<string, string>();

                    SQL.Clear();

                    if (L_XHABJCSKZ.Equals("Y"))         // A组产品为一级报价产品
                    {
                        // When IsJGEJGB is true, the ids come from the XLXSCLQD rows with WPID
                        // 'ZZZZ' instead of from the JGB's XLXSJGBMX rows, and the text then has
                        // no pJGBID placeholder.
                        bool L_IsJGEJGB = XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID"));

                        if (L_IsJGEJGB)
                        {
                            SQL.Add("select distinct XLXSCLQD_XLXHID as XLXHID from XLXSCLQD where XLXSCLQD_WPID='ZZZZ'");
                        }
                        else
                        {
                            SQL.Add("select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGBID");
                        }

                        if (!L_JGFID.Equals(""))                        //产品价格明细增加客户的上级机构明细
                        {
                            // union all can return the same id from both parts, and the
                            // ContainsKey check below absorbs the repeats.
                            SQL.Add(" union all ");
                            SQL.Add("select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGFID");
                        }

                        // A parameter is bound only when its placeholder was added to the text.
                        // pJGBID exists only in the non-IsJGEJGB query, and pJGFID only when a JGF
                        // id was found.
                        if (!L_IsJGEJGB) SQL.ParamByName("pJGBID").Value = PageParam.GetRTrimString("JGBID");
                        if (!L_JGFID.Equals("")) SQL.ParamByName("pJGFID").Value = L_JGFID;

                        L_DS = L_DB.OpenDataSet(SQL);

                        foreach (DataRow SDR in L_DS.Tables[0].Rows)
                        {
                            string L_XLXHID_L = SDR["XLXHID"].ToString().Trim();

                            // Repeated ids from the union are skipped, because Dictionary.Add
                            // throws on a duplicate key.
                            if (!L_D.ContainsKey(L_XLXHID_L)) L_D.Add(L_XLXHID_L, L_XLXHID_L);
                        }

                        // The display query lists every active XLXHB id, ordered by how many
                        // XLXSBJDMX rows use it (most first) and then by id. Ids that are never
                        // used get a count of 0 through isnull on the left join.
                        SQL.Clear();
                        SQL.Add(" select XLXHB_XLXHID from XLXHB ");
                        SQL.Add("           left join ");
                        SQL.Add("           (select XLXSBJDMX_XLXHID as XLXHID,count(*) as CNT ");
                        SQL.Add("               from XLXSBJDMX where 1=1 ");
                        SQL.Add("               group by XLXSBJDMX_XLXHID ");
                        SQL.Add("           ) a on a.XLXHID=XLXHB_XLXHID ");
                        SQL.Add("   where isnull(XLXHB_TYBZ,'N')<>'Y' ");
                        SQL.Add("   order by isnull(a.CNT,0) desc,XLXHB_XLXHID ");
                    }
                    else
                    {
                        // Without XHABJCSDP, the active ids are split into PX 1 (found for the JGB
                        // or JGF) and PX 2 (the rest), ordered by PX and then id, so the found ids
                        // come first. The halves use mirrored exists / not exists filters, so an
                        // id falls into only one of them.
                        SQL.Add(" select XLXHB_XLXHID,1 as PX from XLXHB where isnull(XLXHB_TYBZ,'N')<>'Y' ");

                        if (XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID")))
                        {
                            SQL.Add("and (exists(select 1 from (select distinct XLXSCLQD_XLXHID as XLXHID from XLXSCLQD where XLXSCLQD_WPID='ZZZZ') a  where a.XLXHID=XLXHB_XLXHID)");
                            if(!L_JGFID.Equals(""))
                            {
                                SQL.Add("or exists(select 1 from (select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGFID) b  where b.XLXHID=XLXHB_XLXHID)");
                            }
                            SQL.Add(" )");
                        }
                        else
                        {
                            SQL.Add("and ( exists(select 1 from (select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGBID) a  where a.XLXHID=XLXHB_XLXHID)");
                            if (!L_JGFID.Equals(""))
                            {
                                SQL.Add("or exists(select 1 from (select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGFID) b  where b.XLXHID=XLXHB_XLXHID)");
                            }
                            SQL.Add(" )");
                        }

                        SQL.Add(" union all ");
                        SQL.Add(" select XLXHB_XLXHID,2 as PX from XLXHB where isnull(XLXHB_TYBZ,'N')<>'Y' ");

                        // IsJGEJGB is asked again here and kept, because the parameter binding
                        // below depends on it.
                        bool L_IsJGEJGB = XLBJDUtils.IsJGEJGB(PageParam.GetRTrimString("JGBID"));

                        if (L_IsJGEJGB)
                        {
                            SQL.Add("and ( not exists(select 1 from (select distinct XLXSCLQD_XLXHID as XLXHID from XLXSCLQD where XLXSCLQD_WPID='ZZZZ') a  where a.XLXHID=XLXHB_XLXHID)");
                            if(!L_JGFID.Equals(""))
                            {
                                SQL.Add("and not exists(select 1 from (select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGFID) b  where b.XLXHID=XLXHB_XLXHID)");
                            }
                            SQL.Add(" )");
                        }
                        else
                        {
                            SQL.Add("and ( not exists(select 1 from (select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGBID) a  where a.XLXHID=XLXHB_XLXHID)");
                            if (!L_JGFID.Equals(""))
                            {
                                SQL.Add("and not exists(select 1 from (select distinct XLXSJGBMX_XLXHID as XLXHID from XLXSJGBMX where XLXSJGBMX_JGBID =:pJGFID) b  where b.XLXHID=XLXHB_XLXHID)");
                            }
                            SQL.Add(" )");
                        }

                        SQL.Add(" order by PX,XLXHB_XLXHID ");

                        if (!L_IsJGEJGB) SQL.ParamByName("pJGBID").Value = PageParam.GetRTrimString("JGBID");
                        if (!L_JGFID.Equals("")) SQL.ParamByName("pJGFID").Value = L_JGFID;
                    }

                    // Runs whichever of the two display queries was built above.
                    L_DS = L_DB.OpenDataSet(SQL);

                    // When no active ids come back, nothing is added to the list.
                    if (L_DS.Tables[0].Rows.Count > 0)
                    {
                        if (L_BJCPFZJS.Equals("1"))
                        {
                            L_LX = 1;    // 默认从报价产品中获取可选
                        }
                        else
                        {
                            L_LX = 2;    // 默认从机构报备明细中获取可选
                        }

                        // GetBjcpValues is consulted only when the row already has XLGGID, XLBZID
                        // or DYDJID. Its first argument is empty because XLXHID is the column
                        // being filled. When the first source returns nothing, the other source is
                        // tried.
                        if (!L_XLGGID.Equals("") || !L_XLBZIDL.Equals("") || !L_DYDJID.Equals(""))
                        {
                            if (1 == L_LX)
                            {
                                BJCPLST = GetBjcpValues("", L_XLGGID, L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLXHID", "XLXSCLQD");

                                if (BJCPLST.Count == 0) BJCPLST = GetBjcpValues("", L_XLGGID, L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLXHID", "XLXSJGBMX");

                            }
                            else if (2 == L_LX)
                            {
                                BJCPLST = GetBjcpValues("", L_XLGGID, L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLXHID", "XLXSJGBMX");
                                if (BJCPLST.Count == 0) BJCPLST = GetBjcpValues("", L_XLGGID, L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLXHID", "XLXSCLQD");

                            }
                        }

                        if (BJCPLST.Count == 0)
                        {
                            // With no match list, the marked ids get "(*)" and the rest stay
                            // plain, in query order. The mark is membership in L_D when XHABJCSDP
                            // is "Y", and PX "1" otherwise.
                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                if (L_XHABJCSKZ.Equals("Y"))
                                {
                                    if (L_D.ContainsKey(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(*)"));
                                    else
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()));
                                }
                                else
                                {
                                    if (L_DS.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(*)"));
                                    else
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()));
                                }
                            }
                        }
                        else
                        {
                            // With a match list, the code first checks whether any marked id is
                            // missing from BJCPLST. The first such id sets L_LX to 3 and ends the
                            // scan.
                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                if (L_XHABJCSKZ.Equals("Y"))
                                {
                                    if (L_D.ContainsKey(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                    {
                                        if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                        {
                                            L_LX = 3;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (L_DS.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                                    {
                                        if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                        {
                                            L_LX = 3;
                                            break;
                                        }
                                    }
                                }
                            }

                            // When L_LX is 3, the marked ids found in BJCPLST come first with
                            // "(**)". A second pass then adds the marked ids not in BJCPLST with
                            // "(*)" and the unmarked ids plain. For example, marked A and B with
                            // BJCPLST {A} and unmarked C give "A(**)", "B(*)", "C".
                            if (L_LX == 3)
                            {
                                for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                                {
                                    if (L_XHABJCSKZ.Equals("Y"))
                                    {
                                        if (L_D.ContainsKey(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                        {
                                            if (BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                            {
                                                e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(**)"));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (L_DS.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                                        {
                                            if (BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                            {
                                                e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(**)"));
                                            }
                                        }
                                    }
                                }

                                // The second pass keeps query order. Under the usage-ordered
                                // query, "(*)" and plain ids can interleave, while in the PX query
                                // all PX 1 rows come before the PX 2 rows.
                                for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                                {
                                    if (L_XHABJCSKZ.Equals("Y"))
                                    {
                                        if (L_D.ContainsKey(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                        {
                                            if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                            {
                                                e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(*)"));
                                            }
                                        }
                                        else
                                        {
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()));
                                        }
                                    }
                                    else
                                    {
                                        if (L_DS.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                                        {
                                            if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                            {
                                                e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(*)"));
                                            }
                                        }
                                        else
                                        {
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Here every marked id is in BJCPLST, so the list is marked
                                // exactly as when BJCPLST is empty.
                                for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                                {
                                    if (L_XHABJCSKZ.Equals("Y"))
                                    {
                                        if (L_D.ContainsKey(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()))
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(*)"));
                                        else
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()));
                                    }
                                    else
                                    {
                                        if (L_DS.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim() + "(*)"));
                                        else
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLXHB_XLXHID"].ToString().Trim()));
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // This branch lists XLGGID values from the first source, and falls back to the other
            // source when the first has no rows. Rows are ordered by the XLGGB_XH reached through
            // the XLXSBJXLGGTHB mapping, then by id.
            if(e.EventFieldName=="XLWBBJDMX_XLGGID")
            {
                // With BJCPFZJS "1", the XLXSCLQD rows with WPID 'ZZZZ' come first, and the
                // XLXSJGBMX rows for the JGB list are the fallback.
                if(L_BJCPFZJS.Equals("1"))
                {
                    L_LX = 1;
                    SQL.Clear();
                    SQL.Add(" select distinct XLXSCLQD_XLGGID,XLGGB_XH  from XLXSCLQD ");
                    SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSCLQD_XLXHID   ");
                    SQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID  ");
                    // The XLGGB join matches on the mapped id and on the XLXHB's XLGGJDGZ, which
                    // defaults to '0'. When nothing matches, the row is still returned, with a
                    // null XLGGB_XH.
                    SQL.Add(" left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                    SQL.Add(" where 1=1 ");

                    // The XLXHID filter and its parameter are added together, and only when the
                    // row has an XLXHID; otherwise every id in the source is listed.
                    if(!L_XLXHID.Equals(""))
                    {
                        SQL.Add("   and XLXSCLQD_XLXHID=:pXLXHID ");
                        SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                    }

                    SQL.Add("   and XLXSCLQD_WPID='ZZZZ'");

                    SQL.Add("   order by XLGGB_XH, XLXSCLQD_XLGGID ");

                    L_DS = L_DB.OpenDataSet(SQL);

                    // An empty result switches to XLXSJGBMX, limited to L_JGBIDS through
                    // GetWhereEqual. L_LX stays 1, so the match lookup below still tries XLXSCLQD
                    // first.
                    if(!(L_DS.Tables[0].Rows.Count>0))
                    {
                        SQL.Clear();
                        SQL.Add(" select distinct XLXSJGBMX_XLGGID,XLGGB_XH  from XLXSJGBMX  ");
                        SQL.Add(" left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB on XLXSBJXLGGTHB_JGB.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID   ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                        SQL.Add(" where 1=1 ");

                        if (!L_XLXHID.Equals(""))
                        {
                            SQL.Add("   and XLXSJGBMX_XLXHID=:pXLXHID ");
                            SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                        }
                        SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", L_JGBIDS));

                        SQL.Add("   order by XLGGB_XH,XLXSJGBMX_XLGGID ");

                        L_DS = L_DB.OpenDataSet(SQL);
                    }
                }
                else
                {
                    // This is the mirror of the branch above: XLXSJGBMX for the JGB list comes
                    // first, and XLXSCLQD with WPID 'ZZZZ' is the fallback.
                    L_LX = 2;
                    SQL.Clear();
                    SQL.Add(" select distinct XLXSJGBMX_XLGGID,XLGGB_XH from XLXSJGBMX ");
                    SQL.Add(" left join XLXSBJXLGGTHB XLXSBJXLGGTHB_JGB2 on XLXSBJXLGGTHB_JGB2.XLXSBJXLGGTHB_XLGGID=XLXSJGBMX_XLGGID ");
                    SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSJGBMX_XLXHID   ");
                    SQL.Add(" left join XLGGB on XLGGB_XLGGID = isnull(XLXSBJXLGGTHB_JGB2.XLXSBJXLGGTHB_XLGGIDCH,' ') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                    SQL.Add(" where 1=1 ");

                    if (!L_XLXHID.Equals(""))
                    {
                        SQL.Add("   and XLXSJGBMX_XLXHID=:pXLXHID ");
                        SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                    }
                    SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", L_JGBIDS));
                    SQL.Add("   order by XLGGB_XH,XLXSJGBMX_XLGGID ");

                    L_DS = L_DB.OpenDataSet(SQL);

                    if (!(L_DS.Tables[0].Rows.Count > 0))
                    {
                        SQL.Clear();
                        SQL.Add(" select distinct XLXSCLQD_XLGGID,XLGGB_XH from XLXSCLQD  ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSCLQD_XLXHID   ");
                        SQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID   ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID = XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                        SQL.Add(" where 1=1 ");

                        if (!L_XLXHID.Equals(""))
                        {
                            SQL.Add("   and XLXSCLQD_XLXHID=:pXLXHID ");
                            SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                        }

                        SQL.Add("   and XLXSCLQD_WPID='ZZZZ'");

                        SQL.Add("   order by XLGGB_XH, XLXSCLQD_XLGGID ");

                        L_DS = L_DB.OpenDataSet(SQL);
                    }
                }

                // Only a non-empty result fills the list. Column 0 holds the XLGGID in whichever
                // source's query produced the rows.
                if(L_DS!=null && L_DS.Tables.Count>0 && L_DS.Tables[0].Rows.Count>0)
                {
                    // The match lookup runs when the row has XLXHID, XLBZID or DYDJID, with XLGGID
                    // left empty because it is the column being filled. When the first source
                    // returns nothing, the other is tried.
                    if (!L_XLXHID.Equals("") || !L_XLBZIDL.Equals("") || !L_DYDJID.Equals(""))
                    {
                       if (1 == L_LX)
                       {
                            BJCPLST = GetBjcpValues(L_XLXHID, "", L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLGGID", "XLXSCLQD");

                            if (BJCPLST.Count == 0) BJCPLST = GetBjcpValues(L_XLXHID, "", L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLGGID", "XLXSJGBMX");

                       }
                       else if (2 == L_LX)
                       {
                            BJCPLST = GetBjcpValues(L_XLXHID, "", L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLGGID", "XLXSJGBMX");

                            if (BJCPLST.Count == 0) BJCPLST = GetBjcpValues(L_XLXHID, "", L_XLBZIDL, L_DYDJID, L_JGBIDS, "XLGGID", "XLXSCLQD");
                       }
                    }

                    // With no match list, every id is added plain in query order. Add(string)
                    // makes a ListItem whose text and value are both the id.
                    if (BJCPLST.Count == 0)
                    {
                        for (int i = 0, loopTo = L_DS.Tables[0].Rows.Count - 1; i <= loopTo; i++)
                        {
                            e.DropDownItems.Add(L_DS.Tables[0].Rows[i][0].ToString().Trim());
                        }
                    }
                    else
                    {
                        // With a match list, the matching ids come first with "(*)", followed by
                        // the rest plain. For example, rows G1, G2, G3 with BJCPLST {G3} give
                        // "G3(*)", "G1", "G2".
                        for (int i = 0, loopTo = L_DS.Tables[0].Rows.Count - 1; i <= loopTo; i++)
                        {
                            if (BJCPLST.Contains(L_DS.Tables[0].Rows[i][0].ToString().Trim()))
                            {
                                e.DropDownItems.Add(L_DS.Tables[0].Rows[i][0].ToString().Trim() + "(*)");
                            }
                        }

                        for (int i = 0, loopTo1 = L_DS.Tables[0].Rows.Count - 1; i <= loopTo1; i++)
                        {
                            if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i][0].ToString().Trim()))
                            {
                                e.DropDownItems.Add(L_DS.Tables[0].Rows[i][0].ToString().Trim());
                            }
                        }
                    }
                }
            }

            // When the row has both XLXHID and XLGGID, the candidates come from the source rows
            // for that pair. Otherwise all active XLDYDJB ids are listed.
            if(e.EventFieldName == "XLWBBJDMX_DYDJID")
            {
                if (!L_XLXHID.Equals("") && !L_XLGGID.Equals(""))
                {
                    if (L_BJCPFZJS.Equals("1"))
                    {
                        L_LX = 1;
                        SQL.Clear();
                        // The union gives the source's DYDJID values PX 0 and every other active
                        // XLDYDJB id PX 1, ordered by PX and then XLDYDJB_XH. Column 2 of each row
                        // therefore tells whether the id came from the source.
                        SQL.Add(" select a.XLXSCLQD_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                        SQL.Add("   ( ");
                        SQL.Add("       SELECT DISTINCT XLXSCLQD_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSCLQD ");
                        SQL.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSCLQD_DYDJID  ");
                        SQL.Add("       WHERE 1=1 and XLXSCLQD_WPID = 'ZZZZ' ");
                        SQL.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID ");
                        SQL.Add("     UNION ALL ");
                        SQL.Add("       SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB ");
                        SQL.Add("       WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                        SQL.Add("       and not exists(select 1 from XLXSCLQD where XLXSCLQD_DYDJID= XLDYDJB_DYDJID  ");
                        SQL.Add("       and XLXSCLQD_WPID = 'ZZZZ'");
                        SQL.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID ");
                        SQL.Add("           ) ");
                        SQL.Add("    ) a ");
                        SQL.Add("    ORDER BY PX,XLDYDJB_XH ");

                        SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                        SQL.ParamByName("pXLGGID").Value = L_XLGGID;

                        L_DS = L_DB.OpenDataSet(SQL);

                        // Rows are sorted by PX, so a first row with PX "1" means the source
                        // returned no PX 0 rows. The query is then rebuilt on XLXSJGBMX for the
                        // JGB list and L_LX becomes 2, and that result is used even if it also has
                        // no PX 0 rows.
                        if(L_DS.Tables[0].Rows.Count>0)
                        {
                            if(L_DS.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                L_LX = 2;
                                SQL.Clear();
                                SQL.Add("  select a.XLXSJGBMX_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                                SQL.Add("   ( ");
                                SQL.Add("       SELECT DISTINCT XLXSJGBMX_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSJGBMX  ");
                                SQL.Add("      LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSJGBMX_DYDJID  ");
                                SQL.Add("       WHERE 1=1 ");
                                SQL.Add("        and XLXSJGBMX_XLXHID= :pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID");
                                // The JGB condition appears in both halves. The PX 0 rows and the
                                // not exists check must look at the same XLXSJGBMX rows, or an id
                                // found only for another JGB would land in neither half.
                                SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", L_JGBIDS));
                                SQL.Add("     UNION ALL ");
                                SQL.Add("      SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB  ");
                                SQL.Add("        WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                                SQL.Add("       and not exists(select 1 from XLXSJGBMX where XLXSJGBMX_DYDJID= XLDYDJB_DYDJID  ");
                                SQL.Add("       and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID ");
                                SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", L_JGBIDS));

                                SQL.Add("           ) ");
                                SQL.Add("    ) a ");
                                SQL.Add("    ORDER BY PX,XLDYDJB_XH ");

                                SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                                SQL.ParamByName("pXLGGID").Value = L_XLGGID;

                                L_DS = L_DB.OpenDataSet(SQL);
                            }
                        }
                    }
                    else
                    {
                        // This is the mirror case: XLXSJGBMX comes first, and XLXSCLQD with WPID
                        // 'ZZZZ' is used when the first row has PX "1".
                        L_LX = 2;
                        SQL.Clear();
                        SQL.Add("  select a.XLXSJGBMX_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                        SQL.Add("   ( ");
                        SQL.Add("       SELECT DISTINCT XLXSJGBMX_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSJGBMX  ");
                        SQL.Add("      LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSJGBMX_DYDJID  ");
                        SQL.Add("       WHERE 1=1 ");
                        SQL.Add("        and XLXSJGBMX_XLXHID= :pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID");
                        SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", L_JGBIDS));
                        SQL.Add("     UNION ALL ");
                        SQL.Add("      SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB  ");
                        SQL.Add("        WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                        SQL.Add("       and not exists(select 1 from XLXSJGBMX where XLXSJGBMX_DYDJID= XLDYDJB_DYDJID  ");
                        SQL.Add("       and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID  = :pXLGGID ");

                        SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", L_JGBIDS));

                        SQL.Add("           ) ");
                        SQL.Add("    ) a ");
                        SQL.Add("    ORDER BY PX,XLDYDJB_XH ");

                        SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                        SQL.ParamByName("pXLGGID").Value = L_XLGGID;
      
                        L_DS = L_DB.OpenDataSet(SQL);

                        if (L_DS.Tables[0].Rows.Count > 0)
                        {
                            if (L_DS.Tables[0].Rows[0][2].ToString().Trim().Equals("1"))
                            {
                                L_LX = 1;
                                SQL.Clear();
                                SQL.Add(" select a.XLXSCLQD_DYDJID,a.XLDYDJB_XH,a.PX from  ");
                                SQL.Add("   ( ");
                                SQL.Add("       SELECT DISTINCT XLXSCLQD_DYDJID,XLDYDJB_XH,0 AS PX  FROM XLXSCLQD ");
                                SQL.Add("       LEFT JOIN XLDYDJB ON XLDYDJB_DYDJID = XLXSCLQD_DYDJID  ");
                                SQL.Add("       WHERE 1=1 and XLXSCLQD_WPID = 'ZZZZ' ");
                                SQL.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID ");
                                SQL.Add("     UNION ALL ");
                                SQL.Add("       SELECT distinct XLDYDJB_DYDJID, XLDYDJB_XH,1 AS PX FROM XLDYDJB ");
                                SQL.Add("       WHERE 1=1 and isnull(XLDYDJB_TYBZ,' ')<>'Y'  ");
                                SQL.Add("       and not exists(select 1 from XLXSCLQD where XLXSCLQD_DYDJID= XLDYDJB_DYDJID  ");
                                SQL.Add("       and XLXSCLQD_WPID = 'ZZZZ'");
                                SQL.Add("       and XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID = :pXLGGID ");
                                SQL.Add("           ) ");
                                SQL.Add("    ) a ");
                                SQL.Add("    ORDER BY PX,XLDYDJB_XH ");

                                SQL.ParamByName("pXLXHID").Value = L_XLXHID;
                                SQL.ParamByName("pXLGGID").Value = L_XLGGID;

                                L_DS = L_DB.OpenDataSet(SQL);
                            }
                        }
                    }

                    // This branch clears any items already in the list and starts it with one
                    // empty entry before adding the candidates.
                    e.DropDownItems.Clear();
                    e.DropDownItems.Add(new ListItem(""));

                    // When the query returns no rows, only the empty entry remains.
                    if (L_DS.Tables[0].Rows.Count > 0)
                    {
                        // Only XLBZID drives the match lookup here, because XLXHID and XLGGID are
                        // already in the query. The source follows L_LX, which reflects any switch
                        // made above, and there is no fallback.
                        if (!L_XLBZIDL.Equals(""))
                        {
                            if (1 == L_LX)
                            {
                                BJCPLST = GetBjcpValues(L_XLXHID, L_XLGGID, L_XLBZIDL, "", L_JGBIDS, "DYDJID", "XLXSCLQD");
                            }
                            else if (2 == L_LX)
                            {
                                BJCPLST = GetBjcpValues(L_XLXHID, L_XLGGID, L_XLBZIDL, "", L_JGBIDS, "DYDJID", "XLXSJGBMX");
                            }
                        }

                        // With no match list, PX 0 ids get "(*)" and PX 1 ids stay plain.
                        if (BJCPLST.Count == 0)
                        {
                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                if (L_DS.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                {
                                    e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim() + "(*)"));
                                }
                                else
                                {
                                    e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim()));
                                }
                            }
                        }
                        else
                        {
                            // With a match list, the same three-way marking as in the XLXHID
                            // branch applies, with PX 0 as the marked group. A single PX 0 id
                            // missing from BJCPLST sets L_LX to 3.
                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                if (L_DS.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                {
                                    if(!BJCPLST.Contains(L_DS.Tables[0].Rows[i][0].ToString().Trim()))
                                    {
                                        L_LX = 3;
                                        break;
                                    }
                                }
                            }

                            // For example, PX 0 ids D1 and D2 with BJCPLST {D2}, plus PX 1 id D3,
                            // give "", "D2(**)", "D1(*)", "D3".
                            if(L_LX==3)
                            {
                                for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                                {
                                    if (L_DS.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        if(BJCPLST.Contains(L_DS.Tables[0].Rows[i][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim() + "(**)"));
                                        }
                                    }
                                }

                                for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                                {
                                    if (L_DS.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i][0].ToString().Trim()))
                                        {
                                            e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim() + "(*)"));
                                        }
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                }
                            }
                            else
                            {
                                // Every PX 0 id is in BJCPLST, so the list is marked as if there
                                // were no match list.
                                for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                                {
                                    if (L_DS.Tables[0].Rows[i][2].ToString().Trim().Equals("0"))
                                    {
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim() + "(*)"));
                                    }
                                    else
                                    {
                                        e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i][0].ToString().Trim()));
                                    }
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Without both XLXHID and XLGGID, L_LX only chooses which source GetBjcpValues
                    // tries first. The candidates are every XLDYDJB id whose TYBZ is not 'Y',
                    // ordered by XLDYDJB_XH.
                    if (L_BJCPFZJS.Equals("1"))
                    {
                        L_LX = 1;
                    }
                    else
                    {
                        L_LX = 2;
                    }

                    SQL.Clear();
                    SQL.Add(" select distinct XLDYDJB_DYDJID,XLDYDJB_XH from XLDYDJB where isnull(XLDYDJB_TYBZ,' ')<>'Y' order by XLDYDJB_XH ");

                    L_DS = L_DB.OpenDataSet(SQL);

                    e.DropDownItems.Clear();
                    e.DropDownItems.Add(new ListItem(""));

                    if (L_DS.Tables[0].Rows.Count > 0)
                    {
                        // The lookup needs at least one of XLXHID, XLGGID or XLBZID, and the other
                        // source is tried when the first returns nothing.
                        if (!L_XLXHID.Equals("") || !L_XLGGID.Equals("") || !L_XLBZIDL.Equals(""))
                        {
                            if (1 == L_LX)
                            {
                                BJCPLST = GetBjcpValues(L_XLXHID, L_XLGGID, L_XLBZIDL, "", L_JGBIDS, "DYDJID", "XLXSCLQD");
                                if(BJCPLST.Count==0) BJCPLST = GetBjcpValues(L_XLXHID, L_XLGGID, L_XLBZIDL, "", L_JGBIDS, "DYDJID", "XLXSJGBMX");

                            }
                            else if (2 == L_LX)
                            {
                                BJCPLST = GetBjcpValues(L_XLXHID, L_XLGGID, L_XLBZIDL, "", L_JGBIDS, "DYDJID", "XLXSJGBMX");

                                if (BJCPLST.Count == 0) BJCPLST = GetBjcpValues(L_XLXHID, L_XLGGID, L_XLBZIDL, "", L_JGBIDS, "DYDJID", "XLXSCLQD");

                            }
                        }


                        // With no match list, every id is added plain after the empty entry.
                        if (BJCPLST.Count == 0)
                        {
                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim()));
                            }
                        }
                        else
                        {
                            // Matching ids come first with "(*)" and the others follow plain, each
                            // group in XLDYDJB_XH order.
                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                if (BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim()))
                                {
                                    e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim() + "(*)"));
                                }
                            }

                            for (int i = 0; i < L_DS.Tables[0].Rows.Count; i++)
                            {
                                if (!BJCPLST.Contains(L_DS.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim()))
                                {
                                    e.DropDownItems.Add(new ListItem(L_DS.Tables[0].Rows[i]["XLDYDJB_DYDJID"].ToString().Trim()));
                                }
                            }
                        }
                    }
                }
            }

        }
	}
}
