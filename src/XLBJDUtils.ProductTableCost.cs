/*
 * Computes a material cost total (CLCB) for the XLXSCLQD row matched by XLXHID, XLGGID, XLBZID and
 * DYDJID, and a flag telling whether any checked column has a positive quantity but a zero price.
 * It may first return zeros early when the quote's XLXSCPML_CPMLIDS list leaves out the item's
 * CPMLID. Otherwise it reads JGCZBID and JGCZBBBID from XLXSCLQD, splits that version's CLQDL
 * columns into a standard set and an actual-priced set, then runs one query for the standard set
 * and batched queries for the other. One SqlBuilder is cleared and reused for every query. Prices
 * come from per-quote tables when bExistBJDHQ is set, or else from date-effective tables keyed by
 * sBJRQ, with sTJ and sLJ overriding prices for sTBJCLID and sLBJCLID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using BraraRia.N_MODEL.VO;
using BraraRia.N_WORKFLOW;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPRO.Utility;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Returns CLCB as dclcb (standard columns) plus dclcb1 (actual-priced columns), and
        /// JgIsZero as 1 or 0. bHSBZ switches every price reference between the HSJG columns and
        /// the CLJG/WSJG columns. bExistBJDHQ switches price lookups to tables filtered by sBJDID,
        /// in place of tables filtered by the date sBJRQ. sTJ and sLJ go through
        /// CMISproConvert.StrToFloat and are bound as override prices.
        /// </summary>
        public static Dictionary<string, double> GetCLCB_JGE(string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, 
            string sDYDJID, string sTBJCLID, string sLBJCLID, string sTJ, string sLJ, bool bHSBZ, bool bExistBJDHQ,string sBJDID)
        {
            // dclcb is set once from the standard-set query. dclcb1 adds up the cost of every
            // actual-priced batch.
            double dclcb = 0;
            double dclcb1 = 0;

            // Set once any executed query returns JgIsZero 'Y' and never cleared, so one flagged
            // batch flags the whole result.
            bool bJgIsZero = false;

            // Every query below goes through this one SqlBuilder, so each one starts with
            // SQL.Clear() to drop the previous statement text.
            TDatabase TXLXSBJ = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(TXLXSBJ);

            //对定制产品的判断  
            if (!sBJDID.Equals(""))
            {
                SQL.Clear();
                // Finds the CPMLID for this XLXHID from either a row for this DYDJID or a fallback
                // row whose DYDJID is a single space. Sorting DYDJID descending puts a non-blank
                // match ahead of the blank fallback under ordinary collations, and only the first
                // row is read.
                SQL.Add("select XLXSBJXHML_CPMLID \r\n                         from XLXSBJXHML\r\n                         where (XLXSBJXHML_XLXHID=:pXLXHID and XLXSBJXHML_DYDJID=:pDYDJID) or (XLXSBJXHML_XLXHID=:pXLXHID and XLXSBJXHML_DYDJID=' ') \r\n                         order by XLXSBJXHML_XLXHID,XLXSBJXHML_DYDJID desc");
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                SQL.ParamByName("pDYDJID").Value = sDYDJID;
                DataSet USSX = TXLXSBJ.OpenDataSet(SQL);
                if (USSX.Tables[0].Rows.Count > 0)
                {
                    string sCPMLID = USSX.Tables[0].Rows[0]["XLXSBJXHML_CPMLID"].ToString().Trim();
                    // An empty CPMLID skips the category check, and costing goes on normally.
                    if (!string.IsNullOrEmpty(sCPMLID))
                    {
                        SQL.Clear();
                        // Reads the quote's XLXSCPML_CPMLIDS list through XLXSBJD and XLXSBJFL.
                        // The list is wrapped in commas and tested against %,CPMLID,%, so only a
                        // whole element counts as present. For list 'A1,B2' and CPMLID 'B2',
                        // ',A1,B2,' matches, so no row comes back; CPMLID 'B' would return a row.
                        // A blank or null list never returns a row.
                        SQL.Add(@"select  XLXSCPML_CPMLIDS
                                from XLXSBJD 
                                left join  XLXSBJFL on XLXSBJD_BJFLID=XLXSBJFL_BJFLID
                                left join XLXSCPML on XLXSCPML_CPMLID=XLXSBJFL_CPMLID
                                where XLXSBJD_BJDID=:pBJDID  and isnull(XLXSCPML_CPMLIDS,' ')<>' ' and ','||rtrim(ltrim(XLXSCPML_CPMLIDS))||',' not like :pCPMLID ");
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pCPMLID").Value = "%," + sCPMLID + ",%";
                        DataSet CPMLIDS = TXLXSBJ.OpenDataSet(SQL);
                        if (CPMLIDS.Tables[0].Rows.Count > 0)
                        {
                            // A non-blank list that leaves out the CPMLID ends the method here.
                            // Both cost variables are still 0, so the result is CLCB 0 and
                            // JgIsZero 0, and no price table is read.
                            return new Dictionary<string, double>() { { "CLCB", dclcb + dclcb1 }, { "JgIsZero", 0 } };
                        }
                    }
                }
            }

            //查询价格策略表
            SQL.Clear();
            // Fetches JGCZBID and JGCZBBBID for the exact combination, restricted to WPID 'ZZZZ'.
            // Only the first row is used.
            SQL.Add("select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
            SQL.Add(" and XLXSCLQD_WPID='ZZZZ'");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLGGID").Value = sXLGGID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            // An empty or whitespace-only DYDJID is bound as a single space, the same blank value
            // the first query matched with DYDJID=' '. Any other value is bound trimmed.
            SQL.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());

            DataSet DSJGCZBK = TXLXSBJ.OpenDataSet(SQL);
            // Without a matching row, all costing is skipped, and the method returns CLCB 0 and
            // JgIsZero 0.
            if (DSJGCZBK.Tables[0].Rows.Count > 0)
            {
                string sJGCZBID = DSJGCZBK.Tables[0].Rows[0]["XLXSCLQD_JGCZBID"].ToString().Trim();
                string sJGCZBBBID = DSJGCZBK.Tables[0].Rows[0]["XLXSCLQD_JGCZBBBID"].ToString().Trim();
                
                //查询价格策略表
                SQL.Clear();
                // Lists this version's non-blank CLQDL columns with their BJCLID, the
                // XLXSBJCL_BJHQ mode, the XLJGCZBML_CZBLX type, and BJRCLCB defaulting to 'N'.
                // CLQDL labels have the form 第NN列; for example, 第07列 later becomes the suffix 07
                // in XLXSCLQD_SL07, HSJG07 and so on.
                SQL.Add("select XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,XLXSBJCL_BJHQ,XLJGCZBML_CZBLX,isnull(XLJGCZBLM_BJRCLCB,'N') as XLJGCZBLM_BJRCLCB from XLJGCZBLM");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                SQL.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLJGCZBLM_JGCZBID");
                SQL.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add(" and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                SQL.Add(" order by XLJGCZBLM_CLQDL");
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                DataSet DSJGCZBLM = TXLXSBJ.OpenDataSet(SQL);

                // The standard set is costed in a single query through a pivot of prices by
                // BJCLID. The actual set is costed per material id in batches. The third
                // dictionary is used only as a set of columns left out of the zero-price checks.
                // Dictionary.Add throws ArgumentException if the same CLQDL reaches one dictionary
                // twice.
                Dictionary<string, string> dicBZCLQDLBJCL = new Dictionary<string, string>();
                Dictionary<string, string> dicHQCLQDLBJCL = new Dictionary<string, string>();
                Dictionary<string, string> dicClqdlIsBjysClqdl = new Dictionary<string, string>();
                // CZBLX 'B' always goes to the standard set. Any other CZBLX goes to the actual
                // set only when BJHQ is '2', and otherwise to the standard set. BJRCLCB is tested
                // separately, so a column in either set can also be excluded.
                for (int i = 0; i < DSJGCZBLM.Tables[0].Rows.Count; i++)
                {
                    //判断列的特征值设置
                    if (DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBML_CZBLX"].ToString().Trim().Equals("B"))
                    {
                        //普通类型，按标准计算
                        dicBZCLQDLBJCL.Add(DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), 
                                    DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                    }
                    else
                    {
                        //选配类型，按实际的计算
                        if (DSJGCZBLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("2"))
                        {
                            //按实际
                            dicHQCLQDLBJCL.Add(DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(),
                                    DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                        else
                        {
                            //按标准
                            dicBZCLQDLBJCL.Add(DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), 
                                    DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                    } 

                    //判断是否是板金侧板主板主框柜板 如果是主板、主框和柜板则移到另外一个里面计算
                    if (DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim().Equals("Y")) 
                    {
                        // Only the key is looked up later; the value just repeats it.
                        dicClqdlIsBjysClqdl.Add(DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), DSJGCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim());
                    }
                }

                //计算型号规格本总单价
                SQL.Clear();
                SQL.Add("select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
                // Each standard column adds the term SL × price × (1+SHL/100) × CLJGBL followed by
                // '+'. With bHSBZ, 第03列 with SL03=2, HSJG03=10, SHL03=13 and CLJGBL03=1 adds
                // 2*10*1.13*1 = 22.6.
                foreach (string skey in dicBZCLQDLBJCL.Keys)
                {
                    // Dropping 第 and 列 turns the CLQDL label into its two-digit suffix, such as
                    // 第03列 to 03.
                    string s = skey;
                    //需要考虑税率的含税含税
                    if (bHSBZ)
                        SQL.Add(string.Format("XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+",s.Replace("第", "" ).Replace("列","")));
                    else
                        SQL.Add(string.Format("XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", s.Replace("第", "").Replace("列", "")));
                }
                // Closes the trailing '+' of the last term; with no standard columns, CLCB is
                // simply 0.
                SQL.Add("0 as CLCB, ");
                if (dicBZCLQDLBJCL.Keys.Count > 0)
                {
                    // 'when 1=0' can never match. It only opens the case so that each column can
                    // append its own when clause.
                    SQL.Add("case when 1=0 then 'Y' ");
                    foreach (string skey in dicBZCLQDLBJCL.Keys)
                    {
                        string s = skey;

                        // 如果是板金侧板主板主框柜板 跳过此判断 ：主板、主框和柜板单价可以等于0，且金额可以等于0
                        if (dicClqdlIsBjysClqdl.ContainsKey(s))
                        {
                            // Excluded columns get no zero check, because the pivot below
                            // multiplies their prices by 0. Checking them would flag every
                            // positive quantity.
                            continue;
                        }

                        // Flags a column whose quantity is positive while its pivoted price is 0.
                        // This includes a material with no JGB price row, since the pivot turns a
                        // missing price into 0.0.
                        if (bHSBZ)
                            SQL.Add(string.Format(" when (XLXSCLQD_SL{0}>0 and HSJG{0}=0) then 'Y' ", s.Replace("第", "").Replace("列", "")));
                        else
                            SQL.Add(string.Format(" when (XLXSCLQD_SL{0}>0 and CLJG{0}=0) then 'Y' ", s.Replace("第", "").Replace("列", "")));
                    }
                    // Any column that matches no when clause leaves the result at 'N'.
                    SQL.Add(" else 'N' end as JgIsZero ");
                }
                else 
                {
                    // With no standard columns there is nothing to check, so JgIsZero is fixed at
                    // 'N'.
                    SQL.Add(" 'N' as JgIsZero ");
                }
                SQL.Add("from XLXSCLQD ");
                SQL.Add("  left join");
                SQL.Add("  (");
                SQL.Add("  select JGCZBID,JGCZBBBID,");
                // Subquery c sums the per-row prices into 80 columns per JGCZBID version. Columns
                // 01 to 79 carry a trailing comma, and column 80 is added on its own without one,
                // which closes the select list.
                for (int i = 1; i < 80; i++)
                {
                    if (bHSBZ)
                        SQL.Add(string.Format(" sum(HSJG{0}) as HSJG{0},", i.ToString().PadLeft(2, '0')));
                    else
                        SQL.Add(string.Format(" sum(CLJG{0}) as CLJG{0},", i.ToString().PadLeft(2, '0')));
                }
                if (bHSBZ)
                    SQL.Add("  sum(HSJG80) as HSJG80");
                else
                    SQL.Add("  sum(CLJG80) as CLJG80");
                SQL.Add("  from");
                SQL.Add("      (");
                SQL.Add("      select XLJGCZBLM_JGCZBID as JGCZBID,XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                // Subquery b emits one row per XLJGCZBLM row. It puts that row's price only in the
                // column whose 第NN列 label equals CLQDL, and 0.0 in the other 79. The price is
                // multiplied by 0 when BJRCLCB is 'Y'. A row labelled 第05列 with price 8 gives 8 in
                // column 05; rows sharing a label add up after the sum.
                for (int i = 1; i < 80; i++)
                {
                    if (bHSBZ)
                        SQL.Add(string.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                    else
                        SQL.Add(string.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(CLJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                }
                if (bHSBZ)
                    SQL.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG80 ");
                else 
                    SQL.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(CLJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG80 ");

                SQL.Add("      from XLJGCZBLM");
                // JGB gives one price per BJCLID. The four branches differ only in source
                // (per-quote XLXSBJDCLHQ or date-effective XLXSCLHQ) and in whether the HSJG or
                // WSJG columns are read.
                if (bHSBZ)
                {
                    if (bExistBJDHQ)
                    {
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select XLXSBJDCLHQ_BJCLID as BJCLID,");
                        // The override rules are the same in all four branches. A BJCLID equal to
                        // pTBJCLID or pLBJCLID takes the passed price as is. A JGYBJCLID1 equal to
                        // either takes the passed price × JGBL1 + the fixed add-on; for example,
                        // pTJ 50, JGBL1 1.2 and HSJGF 3 give 63. Anything else keeps the stored
                        // price. The first matching when wins, so a direct match outranks a linked
                        // one.
                        SQL.Add("case when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID=:pTBJCLID then :pTJ");
                        SQL.Add("     when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID=:pLBJCLID then :pLJ");
                        SQL.Add("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_HSJGF");
                        SQL.Add("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_HSJGF");
                        SQL.Add("                   else XLXSBJDCLHQ_HSJG end as HSJG ");
                        SQL.Add("         from XLXSBJDCLHQ");
                        SQL.Add("         where XLXSBJDCLHQ_BJDID=:pBJDID");
                        SQL.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                        // pBJDID is bound only in the two per-quote branches, which are the only
                        // ones whose text uses it.
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                    }
                    else 
                    {
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select BJCLID,");
                        SQL.Add("case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ");
                        SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ");
                        SQL.Add("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                        SQL.Add("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                        SQL.Add("                   else XLXSCLHQ_HSJG end as HSJG ");
                        SQL.Add("         from XLXSCLHQ,");
                        SQL.Add("              (");
                        // For each BJCLID and JGYBJCLID1 pair, this picks the latest YXQS among
                        // rows with JGBID 'ZZZZZZZZ' whose validity covers pBJRQ; a null YXQZ
                        // counts as open-ended. The outer where then keeps the XLXSCLHQ rows with
                        // that start.
                        SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID,");
                        SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                        SQL.Add("                 from XLXSCLHQ");
                        SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                        SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                        SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1 ");
                        SQL.Add("               ) a");
                        SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                        SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                        SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                        SQL.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                        // pBJRQ is bound only in the two date-effective branches.
                        SQL.ParamByName("pBJRQ").Value = sBJRQ;
                    }
                }
                else 
                {
                    if (bExistBJDHQ)
                    {
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select XLXSBJDCLHQ_BJCLID as BJCLID,");
                        SQL.Add("case when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID=:pTBJCLID then :pTJ");
                        SQL.Add("     when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID=:pLBJCLID then :pLJ");
                        SQL.Add("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_WSJGF");
                        SQL.Add("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_WSJGF");
                        // The price comes from the WSJG columns but is named CLJG, the name that
                        // subquery b reads when bHSBZ is false.
                        SQL.Add("                   else XLXSBJDCLHQ_WSJG end as CLJG ");
                        SQL.Add("         from XLXSBJDCLHQ");
                        SQL.Add("         where XLXSBJDCLHQ_BJDID=:pBJDID");
                        SQL.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                    }
                    else 
                    {
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select BJCLID,");
                        SQL.Add("case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ");
                        SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ");
                        SQL.Add("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                        SQL.Add("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                        SQL.Add("                   else XLXSCLHQ_WSJG end as CLJG ");
                        SQL.Add("         from XLXSCLHQ,");
                        SQL.Add("              (");
                        SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID,");
                        SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                        SQL.Add("                 from XLXSCLHQ");
                        SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                        SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                        SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1 ");
                        SQL.Add("               ) a");
                        SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                        SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                        SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                        SQL.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pBJRQ").Value = sBJRQ;
                    }
                }
                 // Limiting b to the version found earlier means c holds at most one row, which is
                 // then joined to XLXSCLQD on that version.
                 SQL.Add("       where XLJGCZBLM_JGCZBID=:pJGCZBID and  XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("      ) b");
                SQL.Add("  group by JGCZBID,JGCZBBBID");
                SQL.Add("  ) c on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID ");
                // Filters to the same combination as the first XLXSCLQD lookup, and only the first
                // returned row is read.
                SQL.Add("where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                SQL.ParamByName("pXLGGID").Value = sXLGGID;
                SQL.ParamByName("pXLBZID").Value = sXLBZID;
                SQL.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                // Parameters are bound after the full text is built. pTBJCLID and pLBJCLID are
                // trimmed, and pTJ and pLJ are converted from strings.
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID.Trim();
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID.Trim();
                SQL.ParamByName("pTJ").Value = CMISproConvert.StrToFloat(sTJ);
                SQL.ParamByName("pLJ").Value = CMISproConvert.StrToFloat(sLJ);
                DataSet DSOne = TXLXSBJ.OpenDataSet(SQL);
                // No row leaves dclcb at 0 and the flag unchanged.
                if (DSOne.Tables[0].Rows.Count > 0)
                {
                    // CLCB comes back as a database value and is converted through its string
                    // form.
                    dclcb = CMISproConvert.StrToFloat(DSOne.Tables[0].Rows[0]["CLCB"].ToString());

                    //检查是否有型号规格用到的材料单价为0且数量大于0的情况
                    if (DSOne.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y"))
                        bJgIsZero = true;
                }
                // Actual-priced columns are priced from each column's own material id,
                // XLXSCLQDWL_WLIDNN, which needs separate joins per column. They are therefore
                // assembled from fragments and run in batches of up to 25 keys.
                if (dicHQCLQDLBJCL.Keys.Count > 0)
                {
                    //计算激活材料总单价
                    string aSQL = " select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,";
                    // Statement order is aSQL, then aSQL0 (cost terms), aSQL1, aSQL2 (when
                    // clauses), aSQL3, aSQL4 (price columns), aSQL5, aSQL6 (joins) and aSQL7. Only
                    // aSQL0, aSQL2, aSQL4 and aSQL6 grow per column, and they are emptied after
                    // each batch.
                    string aSQL0 = string.Empty;
                    string aSQL1 = " 0 as CLCB,  case "; //是否存在价格为0的材料
                    string aSQL2 = string.Empty;
                    // Subquery e reads XLXSCLQDWL, keyed by JGCZBID, JGCZBBBID, JGCZBXH and DRHH;
                    // aSQL7 matches those four keys against the same XLXSCLQD columns.
                    string aSQL3 = " else 'N' end as JgIsZero from XLXSCLQD  left join ( select XLXSCLQDWL_JGCZBID as JGCZBID,XLXSCLQDWL_JGCZBBBID as JGCZBBBID,XLXSCLQDWL_DRHH as DRHH, XLXSCLQDWL_JGCZBXH as JGCZBXH,";
                    string aSQL4 = string.Empty;
                    // MJBZ comes after the per-column price list, which lets every aSQL4 entry end
                    // with ', '.
                    string aSQL5 = "  ' ' as MJBZ from XLXSCLQDWL ";
                    string aSQL6 = string.Empty;
                    string aSQL7 = " ) e on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID=XLXSCLQD_JGCZBBBID and JGCZBXH=XLXSCLQD_JGCZBXH and DRHH=XLXSCLQD_DRHH  where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID ";
                    // j counts the keys handled so far, including excluded ones, so the batch
                    // check can detect the last key.
                    int j = 0;

                    foreach (string sKey in dicHQCLQDLBJCL.Keys)
                    {
                        // The cost term per column is SL × (1+SHL/100) × CLJGBL × price from e,
                        // with a missing price taken as 0. For example, SL 3, SHL 0, CLJGBL 1 and
                        // price 4 add 12.
                        string s = sKey;

                        // 如果是板金侧板主板主框柜板 跳过此判断 ：主板、主框和柜板单价可以等于0，且金额可以等于0
                        if (dicClqdlIsBjysClqdl.ContainsKey(s))
                        {
                            // Excluded columns add no fragment but still advance j and jump to the
                            // batch check. A pending batch is therefore still flushed when a
                            // 25-key boundary or the last key lands on an excluded column.
                            j++;
                            goto CheckBatch;
                        }

                        //需要考虑税率的含税含税
                        if (bHSBZ)
                            aSQL0 += string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)+", s.Replace("第", "").Replace("列", ""));
                        else
                            aSQL0 += string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)+", s.Replace("第", "").Replace("列", ""));

                        // Flags a positive quantity whose material price for this column is
                        // missing or 0.
                        if (bHSBZ)
                            aSQL2 += string.Format(" when (XLXSCLQD_SL{0}>0 and isnull(HSJG{0},0)=0) then 'Y' ", s.Replace("第", "").Replace("列", ""));
                        else
                            aSQL2 += string.Format(" when (XLXSCLQD_SL{0}>0 and isnull(WSJG{0},0)=0) then 'Y' ", s.Replace("第", "").Replace("列", ""));

                            // With bExistBJDHQ, the per-quote d price wins whenever d matched (its
                            // WLID is non-blank); otherwise the date-effective c price is used.
                            // Without bExistBJDHQ, only c is used. A missing price becomes 0 in
                            // both cases.
                            if (bExistBJDHQ)
                            {
                                if (bHSBZ)
                                {
                                    aSQL4 += string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.HSJG,0) else isnull(c{0}.HSJG,0) end as HSJG{0}, ", s.Replace("第", "").Replace("列", ""));
                                }
                                else 
                                {
                                    aSQL4 += string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.WSJG,0) else isnull(c{0}.WSJG,0) end as WSJG{0}, ", s.Replace("第", "").Replace("列", ""));
                                }
                            }
                            else
                            {
                                if (bHSBZ)
                                {
                                    aSQL4 += string.Format("isnull(c{0}.HSJG,0) as HSJG{0}, ", s.Replace("第", "").Replace("列", ""));
                                }
                                else
                                {
                                    aSQL4 += string.Format("isnull(c{0}.WSJG,0) as WSJG{0}, ", s.Replace("第", "").Replace("列", ""));
                                }
                            }

                            if (bExistBJDHQ)
                            {
                                // The aliases d, c and a carry the column suffix, so several
                                // columns can be joined in one batch without name clashes.
                                aSQL6 += " left join ";
                                aSQL6 += " (";
                                aSQL6 += "  select XLXSBJDWLHQ_WLID,";
                                if (bHSBZ)
                                {
                                    // Unlike JGB, only the linked JGYBJCLID1 override applies
                                    // here: a match gives pTJ or pLJ × JGBL1 + the fixed add-on,
                                    // and anything else keeps the stored price.
                                    aSQL6 += "case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF";
                                    aSQL6 += "     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF";
                                    aSQL6 += "              else XLXSBJDWLHQ_HSJG end as HSJG ";
                                }
                                else 
                                {
                                    aSQL6 += "case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF";
                                    aSQL6 += "     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF";
                                    aSQL6 += "              else XLXSBJDWLHQ_WSJG end as WSJG ";
                                }
                                aSQL6 += "    from XLXSBJDWLHQ";
                                aSQL6 += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSBJDWLHQ_WLID";
                                aSQL6 += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                                aSQL6 += "   where XLXSBJDWLHQ_BJDID=:pBJDID";
                                // d is joined on the material id held in this column of
                                // XLXSCLQDWL.
                                aSQL6 += string.Format(") d{0} on d{0}.XLXSBJDWLHQ_WLID=XLXSCLQDWL_WLID{0} ", s.Replace("第", "").Replace("列", ""));
                                aSQL6 += " left join";
                                aSQL6 += " (";
                                aSQL6 += "  select XLXSWLHQ_WLID as WLID,";
                                if (bHSBZ)
                                {
                                    aSQL6 += "case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF";
                                    aSQL6 += "     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF";
                                    aSQL6 += "              else XLXSWLHQ_HSJG end as HSJG ";
                                }
                                else
                                {
                                    aSQL6 += "case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF";
                                    aSQL6 += "     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF";
                                    aSQL6 += "              else XLXSWLHQ_WSJG end as WSJG ";
                                }
                                aSQL6 += "    from XLXSWLHQ,";
                                aSQL6 += "    (";
                                // a finds, per WLID, the latest YXQS among rows with a blank JGBID
                                // whose validity covers pRQ. The outer where keeps the XLXSWLHQ
                                // rows at that start.
                                aSQL6 += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                                aSQL6 += "       from XLXSWLHQ";
                                aSQL6 += "      where XLXSWLHQ_JGBID=' '";
                                aSQL6 += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                                aSQL6 += "      group by XLXSWLHQ_WLID";
                                aSQL6 += string.Format(") a{0} ", s.Replace("第", "").Replace("列", ""));
                                aSQL6 += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID";
                                aSQL6 += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                                aSQL6 += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                                aSQL6 += string.Format(") c{0} on c{0}.WLID=XLXSCLQDWL_WLID{0} ", s.Replace("第", "").Replace("列", ""));
                            }
                            else 
                            {
                                // This is the same date-effective c join, without the per-quote d
                                // join.
                                aSQL6 += " left join";
                                aSQL6 += " (";
                                aSQL6 += "  select XLXSWLHQ_WLID as WLID,";
                                if (bHSBZ)
                                {
                                    aSQL6 += "case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF";
                                    aSQL6 += "     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF";
                                    aSQL6 += "              else XLXSWLHQ_HSJG end as HSJG ";
                                }
                                else
                                {
                                    aSQL6 += "case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF";
                                    aSQL6 += "     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF";
                                    aSQL6 += "              else XLXSWLHQ_WSJG end as WSJG ";
                                }
                                aSQL6 += "    from XLXSWLHQ,";
                                aSQL6 += "    (";
                                aSQL6 += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                                aSQL6 += "       from XLXSWLHQ";
                                aSQL6 += "      where XLXSWLHQ_JGBID=' '";
                                aSQL6 += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                                aSQL6 += "      group by XLXSWLHQ_WLID";
                                aSQL6 += string.Format(") a{0} ", s.Replace("第", "").Replace("列", ""));
                                aSQL6 += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID";
                                aSQL6 += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                                aSQL6 += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                                aSQL6 += string.Format(") c{0} on c{0}.WLID=XLXSCLQDWL_WLID{0} ", s.Replace("第", "").Replace("列", ""));
                            }
                        // Counts a costed column before the batch check.
                        j++;
                        // A batch runs every 25 keys and at the last key, but only if it holds at
                        // least one costed column; for example, 60 keys run at j = 25, 50 and 60.
                        // aSQL0 and aSQL2 are filled together, so a non-empty aSQL0 also means the
                        // case opened in aSQL1 has a when clause.
                        CheckBatch:
                        if ((j % 25 == 0 || j==dicHQCLQDLBJCL.Count) && aSQL0 != string.Empty)
                        {
                            // Rebuilds the whole statement from the nine fragments, in fixed
                            // order.
                            SQL.Clear();
                            SQL.Add(aSQL);
                            SQL.Add(aSQL0);
                            SQL.Add(aSQL1);
                            SQL.Add(aSQL2);
                            SQL.Add(aSQL3);
                            SQL.Add(aSQL4);
                            SQL.Add(aSQL5);
                            SQL.Add(aSQL6);
                            SQL.Add(aSQL7);

                            // All parameters are bound again for each batch. pRQ carries sBJRQ for
                            // the date-effective subqueries.
                            SQL.ParamByName("pRQ").Value = sBJRQ;
                            SQL.ParamByName("pXLXHID").Value = sXLXHID;
                            SQL.ParamByName("pXLGGID").Value = sXLGGID;
                            SQL.ParamByName("pXLBZID").Value = sXLBZID;
                            SQL.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
                            SQL.ParamByName("pTBJCLID").Value = sTBJCLID.Trim();
                            SQL.ParamByName("pLBJCLID").Value = sLBJCLID.Trim();
                            SQL.ParamByName("pTJ").Value = CMISproConvert.StrToFloat(sTJ);
                            SQL.ParamByName("pLJ").Value = CMISproConvert.StrToFloat(sLJ);
                            // pBJDID is bound only when the per-quote d joins were emitted.
                            if (bExistBJDHQ)
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                            DataSet DS0 = TXLXSBJ.OpenDataSet(SQL);
                            if (DS0.Tables[0].Rows.Count > 0)
                            {
                                // Each batch's CLCB is added, so dclcb1 ends as the total over all
                                // batches; a batch with no row adds nothing.
                                dclcb1 += CMISproConvert.StrToFloat(DS0.Tables[0].Rows[0]["CLCB"].ToString());

                                //检查是否有型号规格用到的材料单价为0且数量大于0的情况
                                if (DS0.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y"))
                                    bJgIsZero = true;
                            }
                            // Only the per-column fragments are reset; the next batch reuses the
                            // fixed head and tail fragments.
                            aSQL0 = string.Empty;
                            aSQL2 = string.Empty;
                            aSQL4 = string.Empty;
                            aSQL6 = string.Empty;
                        }
                    }
                }
            }

            // Reached whenever the early category return did not fire. CLCB adds both parts, and
            // the flag is stored as 1 or 0 in the same double-valued dictionary.
            Dictionary<string, double> d = new Dictionary<string, double>();
            d.Add("CLCB", dclcb + dclcb1);
            if (bJgIsZero)
                d.Add("JgIsZero", 1);
            else
                d.Add("JgIsZero", 0);

            return d;
        }
    }
}
