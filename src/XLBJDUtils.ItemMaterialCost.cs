/*
 * Computes a material cost for one cable item by building and running SQL against the DBERP
 * database, then returns the sum of two partial costs. A first query finds the processing sheet
 * and version for the item; a second lists that sheet's lines and sorts their column labels into
 * three dictionaries. Those dictionaries then drive generated SQL. One query prices the main
 * column set in one pass. The auxiliary column set is priced in batches of up to 25 columns, and
 * the batch results are added together. The two private helpers normalise caller strings before
 * they are written into the SQL text.
 */
using System;
using System.Data;
using System.Globalization;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Returns dclcb1 (main columns) plus dclcb2 (auxiliary columns), or 0 when no processing
        /// sheet matches the item keys. CLLX narrows which sheet lines count: "QTCLSH" and "DTCLSH"
        /// apply opposite filters, and any other value applies no filter. The sTBJCLID/sTJ and
        /// sLBJCLID/sLJ pairs override the stored price for the material they name. sDYDJID must
        /// not be null, because it is trimmed unconditionally.
        /// </summary>
        public static double GetCLCBSH(string sBJFLID, string sBJRQ, string sBJDID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sTBJCLID, string sLBJCLID, string CLLX,string sTJ,string sLJ)
        {
            // Cost from the single main-column query.
            double dclcb1 = 0.0;
            // Running total over all auxiliary-column batches; each batch adds its own CLCB.
            double dclcb2 = 0.0;
            // Chooses whether the generated SQL reads HSJG price columns (true) or the CLJG/WSJG
            // ones (false). The flag changes column names all through the query text.
            bool bHS = true;

            // These four values are written straight into SQL text, not bound as parameters.
            // Quotes are doubled here, and the prices are reduced to invariant-culture numbers.
            // For example, sTJ "abc" becomes "0", so a matching material is then priced at 0.
            sTBJCLID = EscapeSqlLiteral(sTBJCLID);
            sLBJCLID = EscapeSqlLiteral(sLBJCLID);
            sTJ = ToSqlNumber(sTJ);
            sLJ = ToSqlNumber(sLJ);

            TDatabase Database = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(Database);

            // Set to true when prices should come from rows stored against this quote in
            // XLXSBJDCLHQ/XLXSBJDWLHQ rather than from the dated price tables. This needs the
            // category flag to be "Y", a non-blank quote id and at least one stored row.
            bool bYHQ = false;
            PricingCategoryInfo oBJFLXX = GetBJFLXX(sBJFLID);
            if (oBJFLXX.InvestMaterialFetch == "Y")
            {
                if (!sBJDID.Trim().Equals(""))
                {
                    if (CMISproDataBase.ExistsRecord("DBERP", String.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'",EscapeSqlLiteral(sBJDID))))
                    {
                        bYHQ = true;
                    }
                }
            }

            //工艺
            SQL.Clear();
            // Finds the processing sheet id and version for this model/spec/standard/DYDJ
            // combination. Only the first returned row is used.
            SQL.Add("select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
            SQL.Add(" and XLXSCLQD_WPID='ZZZZ'");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLGGID").Value = sXLGGID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            // A blank DYDJ is sent as a single space so that it matches rows stored with a space.
            SQL.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
            DataSet dtsGY = Database.OpenDataSet(SQL);
            // Without a matching sheet, none of the pricing runs and the method returns 0.
            if (dtsGY.Tables[0].Rows.Count > 0)
            {
                string sJGCZBID = dtsGY.Tables[0].Rows[0]["XLXSCLQD_JGCZBID"].ToString().Trim();
                string sJGCZBBBID = dtsGY.Tables[0].Rows[0]["XLXSCLQD_JGCZBBBID"].ToString().Trim();

                SQL.Clear();
                // Lists the sheet lines that have a non-blank column label. The price flag
                // (XLXSBJCL_BJHQ), the sheet type (CZBLX) and the BJRCLCB flag decide how each
                // label is priced below.
                SQL.Add("select XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,XLXSBJCL_BJHQ,XLJGCZBML_CZBLX,isnull(XLJGCZBLM_BJRCLCB,'N') as XLJGCZBLM_BJRCLCB from XLJGCZBLM");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                SQL.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLJGCZBLM_JGCZBID");
                SQL.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add(" and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                // "QTCLSH" drops DTCL lines and any line whose name contains 铜 or 铝. "DTCLSH"
                // keeps only DTCL lines whose name contains either one.
                if (CLLX == "QTCLSH")
                {
                    SQL.Add(" and isnull(XLJGCZBLM_XLCLZLID,' ') <> 'DTCL' and XLJGCZBLM_CZBLMMC not like '%铜%' and XLJGCZBLM_CZBLMMC not like '%铝%'  ");
                }
                if (CLLX == "DTCLSH")
                {
                    SQL.Add(" and isnull(XLJGCZBLM_XLCLZLID,' ') = 'DTCL' and  (XLJGCZBLM_CZBLMMC  like '%铜%' or XLJGCZBLM_CZBLMMC  like '%铝%') ");
                }
                SQL.Add(" order by XLJGCZBLM_CLQDL");
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                DataSet dtsGYLM = Database.OpenDataSet(SQL);
                // Keys are column labels. hashQDLGY holds the labels priced through
                // XLXSCLHQ/XLXSBJDCLHQ, and hashQDLGF holds those priced per item through
                // XLXSWLHQ/XLXSBJDWLHQ. hashHQQDLGY marks labels whose BJRCLCB is "Y"; their cost
                // is left out of the main and auxiliary sums below.
                System.Collections.Generic.Dictionary<string, string> hashQDLGY = new System.Collections.Generic.Dictionary<string, string>();
                System.Collections.Generic.Dictionary<string, string> hashQDLGF = new System.Collections.Generic.Dictionary<string, string>();
                System.Collections.Generic.Dictionary<string, string> hashHQQDLGY = new System.Collections.Generic.Dictionary<string, string>();
                
                for (int i = 0; i < dtsGYLM.Tables[0].Rows.Count; i++)
                {
                    // Lines on a type "B" sheet always go to the main set, whatever their
                    // XLXSBJCL_BJHQ value.
                    if (dtsGYLM.Tables[0].Rows[i]["XLJGCZBML_CZBLX"].ToString().Trim().Equals("B"))
                    {
                        // Dictionary.Add throws on a repeated key, so each column label must
                        // appear only once among the sheet's lines.
                        hashQDLGY.Add(dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                    }
                    else
                    {
                        // On other sheet types, a price flag of "2" routes the column to the
                        // auxiliary set; every other value, including null, goes to the main set.
                        if (dtsGYLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("2"))
                        {
                            hashQDLGF.Add(dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                        else
                        {
                            hashQDLGY.Add(dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                    }
                    // This check is separate from the routing above, so a flagged label stays in
                    // hashQDLGY or hashQDLGF as well.
                    if (dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim().Equals("Y"))
                    {
                        hashHQQDLGY.Add(dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dtsGYLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim());
                    }
                }

                // The main cost query multiplies each main column's quantity, price, loss rate and
                // ratio, and joins a pivoted price row for the sheet.
                SQL.Clear();
                SQL.Add("select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
                foreach (string sQDLGY in hashQDLGY.Keys)
                {
                    string sQDL = sQDLGY;
                    if (bHS)
                    {
                        // The label's 第 and 列 characters are stripped to give the column suffix,
                        // so 第05列 becomes 05. With SL05=2, HSJG05=10, SHL05=5 and CLJGBL05=1, the
                        // term is 2*10*1.05*1=21. Each term ends in "+", and the "0 as CLCB" that
                        // follows closes the expression.
                        SQL.Add(string.Format("XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", sQDL.Replace("第", "").Replace("列", "")));
                    }
                    else
                    {
                        SQL.Add(string.Format("XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", sQDL.Replace("第", "").Replace("列", "")));
                    }
                }
                SQL.Add("0 as CLCB, ");
                if (hashQDLGY.Keys.Count > 0)
                {
                    // The never-true first WHEN lets every real WHEN be appended the same way.
                    // Flagged columns are skipped, so a zero price on them does not set JgIsZero.
                    SQL.Add("case when 1=0 then 'Y' ");
                    foreach (string sQDLGY in hashQDLGY.Keys)
                    {
                        string sQDL = sQDLGY;

                        if (hashHQQDLGY.ContainsKey(sQDL))
                        {
                            continue;
                        }

                        if (bHS)
                        {
                            SQL.Add(string.Format(" when (XLXSCLQD_SL{0}>0 and HSJG{0}=0) then 'Y' ", sQDL.Replace("第", "").Replace("列", "")));
                        }
                        else
                        {
                            SQL.Add(string.Format(" when (XLXSCLQD_SL{0}>0 and CLJG{0}=0) then 'Y' ", sQDL.Replace("第", "").Replace("列", "")));
                        }
                    }
                    SQL.Add(" else 'N' end as JgIsZero ");
                }
                else
                {
                    // With no main columns, no CASE is emitted, and CLCB is simply 0.
                    SQL.Add(" 'N' as JgIsZero ");
                }
                SQL.Add("from XLXSCLQD ");
                SQL.Add("  left join");
                SQL.Add("  (");
                SQL.Add("  select JGCZBID,JGCZBBBID,");
                // Emits sums for suffixes 01 through 79, each with a trailing comma. Suffix 80
                // follows separately without a comma, so the select list ends cleanly.
                for (int i = 1; i < 80; i++)
                {
                    if (bHS)
                    {
                        SQL.Add(string.Format(" sum(HSJG{0}) as HSJG{0},", i.ToString().PadLeft(2, '0')));
                    }
                    else
                    {
                        SQL.Add(string.Format(" sum(CLJG{0}) as CLJG{0},", i.ToString().PadLeft(2, '0')));
                    }
                }
                if (bHS)
                {
                    SQL.Add("  sum(HSJG80) as HSJG80");
                }
                else
                {
                    SQL.Add("  sum(CLJG80) as CLJG80");
                }
                SQL.Add("  from");
                SQL.Add("      (");
                SQL.Add("      select XLJGCZBLM_JGCZBID as JGCZBID,XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                for (int i = 1; i < 80; i++)
                {
                    if (bHS)
                    {
                        // Pivots one price per sheet line into 80 columns. A line fills only the
                        // column whose label equals 第NN列, and a BJRCLCB "Y" line contributes 0.
                        // Summing by sheet then gives one price per column, so labels that are not
                        // in this two-digit form get no price column.
                        SQL.Add(string.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                    }
                    else
                    {
                        SQL.Add(string.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(CLJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                    }
                }
                if (bHS)
                {
                    SQL.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG80 ");
                }
                else
                {
                    SQL.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(CLJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG80 ");
                }
                SQL.Add("      from XLJGCZBLM");
                if (bHS)
                {
                    // Quote-specific prices: for each stored material, the CASE takes the first
                    // matching branch. A direct match on either override id returns its price. A
                    // match on JGYBJCLID1 returns the override price times JGBL1 plus the HSJGF
                    // adder. Anything else returns the stored HSJG.
                    if (bYHQ)
                    {
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select XLXSBJDCLHQ_BJCLID as BJCLID,");
                        SQL.Add(string.Format("case when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID='{0}' then {1}",sTBJCLID.Trim(),sTJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID='{0}' then {1}", sLBJCLID.Trim(), sLJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_HSJGF", sTBJCLID.Trim(),sTJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_HSJGF", sLBJCLID.Trim(),sLJ));
                        SQL.Add("                   else XLXSBJDCLHQ_HSJG end as HSJG ");
                        SQL.Add("         from XLXSBJDCLHQ");
                        SQL.Add("         where XLXSBJDCLHQ_BJDID=:pBJDID");
                        SQL.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                    }
                    else
                    {
                        // Dated prices from price table ZZZZZZZZ: for each material and JGYBJCLID1
                        // pair, the row with the latest start date on or before sBJRQ is chosen.
                        // That row must also have an end date on or after sBJRQ, or no end date.
                        // The same override CASE is then applied to it.
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select BJCLID,");
                        SQL.Add(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sTBJCLID.Trim(), sTJ));
                        SQL.Add(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sLBJCLID.Trim(), sLJ));
                        SQL.Add(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF", sTBJCLID.Trim(), sTJ));
                        SQL.Add(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF", sLBJCLID.Trim(),sLJ));
                        SQL.Add("                   else XLXSCLHQ_HSJG end as HSJG ");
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
                else
                {
                    if (bYHQ)
                    {
                        SQL.Add("      left join ");
                        SQL.Add("      (");
                        SQL.Add("        select XLXSBJDCLHQ_BJCLID as BJCLID,");
                        SQL.Add(string.Format("case when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID='{0}' then {1}", sTBJCLID.Trim(), sTJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDCLHQ_BJCLID,' ')<>' ' and XLXSBJDCLHQ_BJCLID='{0}' then {1}", sLBJCLID.Trim(), sLJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_WSJGF", sTBJCLID.Trim(), sTJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDCLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDCLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDCLHQ_JGBL1+XLXSBJDCLHQ_WSJGF", sLBJCLID.Trim(),sLJ));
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
                        SQL.Add(string.Format("case when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sTBJCLID.Trim(), sTJ));
                        SQL.Add(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID='{0}' then {1}", sLBJCLID.Trim(), sLJ));
                        SQL.Add(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF", sTBJCLID.Trim(), sTJ));
                        SQL.Add(string.Format("     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID='{0}' then {1}*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF", sLBJCLID.Trim(),sLJ));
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
                // Restricts the pivot to the sheet found earlier, so the join to XLXSCLQD below
                // pairs each item row with that sheet's prices.
                SQL.Add("       where XLJGCZBLM_JGCZBID=:pJGCZBID and  XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("      ) b");
                SQL.Add("  group by JGCZBID,JGCZBBBID");
                SQL.Add("  ) c on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID ");
                // Uses the same item key filter as the first query, with the same single-space
                // substitution for a blank DYDJ.
                SQL.Add("where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                SQL.ParamByName("pXLGGID").Value = sXLGGID;
                SQL.ParamByName("pXLBZID").Value = sXLBZID;
                SQL.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                DataSet dtsGY1 = Database.OpenDataSet(SQL);
                // Only the first row's CLCB is read; no rows leaves dclcb1 at 0.
                if (dtsGY1.Tables[0].Rows.Count > 0)
                {
                    dclcb1 = CMISproConvert.StrToFloat(dtsGY1.Tables[0].Rows[0]["CLCB"].ToString());
                }

                //辅材
                if (hashQDLGF.Keys.Count > 0)
                {
                    // The auxiliary query is assembled from nine string pieces. The pieces are the
                    // cost terms, the zero-price WHENs, the per-column price select list and the
                    // per-column price joins, with fixed glue between them. Pieces 2, 4, 6 and 8
                    // grow with each column and are emptied after every batch.
                    string sSQL1 = " select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,";
                    string sSQL2 = string.Empty;
                    string sSQL3 = " 0 as CLCB,  case ";
                    string sSQL4 = string.Empty;
                    string sSQL5 = " else 'N' end as JgIsZero from XLXSCLQD  left join ( select XLXSCLQDWL_JGCZBID as JGCZBID,XLXSCLQDWL_JGCZBBBID as JGCZBBBID,XLXSCLQDWL_DRHH as DRHH, XLXSCLQDWL_JGCZBXH as JGCZBXH,";
                    string sSQL6 = string.Empty;
                    string sSQL7 = "  ' ' as MJBZ from XLXSCLQDWL ";
                    string sSQL8 = string.Empty;
                    string sSQL9 = " ) e on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID=XLXSCLQD_JGCZBBBID and JGCZBXH=XLXSCLQD_JGCZBXH and DRHH=XLXSCLQD_DRHH  where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID ";
                    // Counts every auxiliary column visited, flagged ones included, so the batch
                    // test can see the last key.
                    int j = 0;
                    foreach (string sQDLGF in hashQDLGF.Keys)
                    {
                        string sQDL = sQDLGF;
                        // Flagged columns add nothing to the query. They still jump to the batch
                        // test, so the last batch runs even when the final key is flagged.
                        if (hashHQQDLGY.ContainsKey(sQDL))
                        {
                            j++;
                            goto CheckBatch;
                        }

                        if (bHS)
                        {
                            // Same cost formula as the main set, but the price comes from this
                            // batch's own HSJGnn column, and a missing price counts as 0.
                            sSQL2 += string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)+", sQDL.Replace("第", "").Replace("列", ""));
                        }
                        else
                        {
                            sSQL2 += string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)+", sQDL.Replace("第", "").Replace("列", ""));
                        }
                        if (bHS)
                        {
                            sSQL4 += string.Format(" when (XLXSCLQD_SL{0}>0 and isnull(HSJG{0},0)=0) then 'Y' ", sQDL.Replace("第", "").Replace("列", ""));
                        }
                        else
                        {
                            sSQL4 += string.Format(" when (XLXSCLQD_SL{0}>0 and isnull(WSJG{0},0)=0) then 'Y' ", sQDL.Replace("第", "").Replace("列", ""));
                        }
                        if (bYHQ)
                        {
                            if (bHS)
                            {
                                // The quote-specific item price from dNN is used when that item id
                                // is present; otherwise the dated price from cNN is used.
                                sSQL6 += string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.HSJG,0) else isnull(c{0}.HSJG,0) end as HSJG{0}, ", sQDL.Replace("第", "").Replace("列", ""));
                            }
                            else
                            {
                                sSQL6 += string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.WSJG,0) else isnull(c{0}.WSJG,0) end as WSJG{0}, ", sQDL.Replace("第", "").Replace("列", ""));
                            }
                        }
                        else
                        {
                            if (bHS)
                            {
                                sSQL6 += string.Format("isnull(c{0}.HSJG,0) as HSJG{0}, ", sQDL.Replace("第", "").Replace("列", ""));
                            }
                            else
                            {
                                sSQL6 += string.Format("isnull(c{0}.WSJG,0) as WSJG{0}, ", sQDL.Replace("第", "").Replace("列", ""));
                            }
                        }
                        // Every column gets its own pair of subqueries, aliased dNN and cNN and
                        // joined on XLXSCLQDWL_WLIDNN. This is why the query grows with the column
                        // count and is split into batches.
                        if (bYHQ)
                        {
                            sSQL8 += " left join ";
                            sSQL8 += " (";
                            sSQL8 += "  select XLXSBJDWLHQ_WLID,";
                            if (bHS)
                            {
                                sSQL8 += string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sTBJCLID.Trim(), sTJ);
                                sSQL8 += string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sLBJCLID.Trim(), sLJ);
                                sSQL8 += "              else XLXSBJDWLHQ_HSJG end as HSJG ";
                            }
                            else
                            {
                                sSQL8 += string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sTBJCLID.Trim(), sTJ);
                                sSQL8 += string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sLBJCLID.Trim(), sLJ);
                                sSQL8 += "              else XLXSBJDWLHQ_WSJG end as WSJG ";
                            }
                            sSQL8 += "    from XLXSBJDWLHQ";
                            sSQL8 += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSBJDWLHQ_WLID";
                            sSQL8 += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                            // The quote id is written as a literal with its quotes doubled, not
                            // bound as a parameter.
                            sSQL8 += string.Format("   where XLXSBJDWLHQ_BJDID='{0}'", EscapeSqlLiteral(sBJDID));
                            sSQL8 += string.Format(") d{0} on d{0}.XLXSBJDWLHQ_WLID=XLXSCLQDWL_WLID{0} ", sQDL.Replace("第", "").Replace("列", ""));
                            sSQL8 += " left join";
                            sSQL8 += " (";
                            sSQL8 += "  select XLXSWLHQ_WLID as WLID,";
                            if (bHS)
                            {
                                sSQL8 += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sTBJCLID.Trim(), sTJ);
                                sSQL8 += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sLBJCLID.Trim(), sLJ);
                                sSQL8 += "              else XLXSWLHQ_HSJG end as HSJG ";
                            }
                            else
                            {
                                sSQL8 += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sTBJCLID.Trim(), sTJ);
                                sSQL8 += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sLBJCLID.Trim(), sLJ);
                                sSQL8 += "              else XLXSWLHQ_WSJG end as WSJG ";
                            }
                            sSQL8 += "    from XLXSWLHQ,";
                            sSQL8 += "    (";
                            // Picks, for each item, the latest price row in price table ' ' that
                            // is in effect on the date bound to pRQ.
                            sSQL8 += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                            sSQL8 += "       from XLXSWLHQ";
                            sSQL8 += "      where XLXSWLHQ_JGBID=' '";
                            sSQL8 += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                            sSQL8 += "      group by XLXSWLHQ_WLID";
                            sSQL8 += string.Format(") a{0} ", sQDL.Replace("第", "").Replace("列", ""));
                            sSQL8 += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID";
                            sSQL8 += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                            sSQL8 += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                            sSQL8 += string.Format(") c{0} on c{0}.WLID=XLXSCLQDWL_WLID{0} ", sQDL.Replace("第", "").Replace("列", ""));
                        }
                        else
                        {
                            sSQL8 += " left join";
                            sSQL8 += " (";
                            sSQL8 += "  select XLXSWLHQ_WLID as WLID,";
                            if (bHS)
                            {
                                sSQL8 += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sTBJCLID.Trim(), sTJ);
                                sSQL8 += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sLBJCLID.Trim(), sLJ);
                                sSQL8 += "              else XLXSWLHQ_HSJG end as HSJG ";
                            }
                            else
                            {
                                sSQL8 += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sTBJCLID.Trim(), sTJ);
                                sSQL8 += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sLBJCLID.Trim(), sLJ);
                                sSQL8 += "              else XLXSWLHQ_WSJG end as WSJG ";
                            }
                            sSQL8 += "    from XLXSWLHQ,";
                            sSQL8 += "    (";
                            sSQL8 += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                            sSQL8 += "       from XLXSWLHQ";
                            sSQL8 += "      where XLXSWLHQ_JGBID=' '";
                            sSQL8 += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                            sSQL8 += "      group by XLXSWLHQ_WLID";
                            sSQL8 += string.Format(") a{0} ", sQDL.Replace("第", "").Replace("列", ""));
                            sSQL8 += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID";
                            sSQL8 += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                            sSQL8 += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                            sSQL8 += string.Format(") c{0} on c{0}.WLID=XLXSCLQDWL_WLID{0} ", sQDL.Replace("第", "").Replace("列", ""));
                        }
                        j++;

                    // A batch runs every 25 columns and again after the last key. For example, 60
                    // unflagged columns run at j=25, 50 and 60. The sSQL2 check skips a batch made
                    // only of flagged columns; that keeps the WHEN list in sSQL4 from being empty
                    // after "case".
                    CheckBatch:
                        if ((j % 25 == 0 || j == hashQDLGF.Count) && sSQL2 != string.Empty)
                        {
                            SQL.Clear();
                            SQL.Add(sSQL1);
                            SQL.Add(sSQL2);
                            SQL.Add(sSQL3);
                            SQL.Add(sSQL4);
                            SQL.Add(sSQL5);
                            SQL.Add(sSQL6);
                            SQL.Add(sSQL7);
                            SQL.Add(sSQL8);
                            SQL.Add(sSQL9);
                            // The quote date is bound to pRQ, which every cNN subquery in the
                            // batch uses.
                            SQL.ParamByName("pRQ").Value = sBJRQ;
                            SQL.ParamByName("pXLXHID").Value = sXLXHID;
                            SQL.ParamByName("pXLGGID").Value = sXLGGID;
                            SQL.ParamByName("pXLBZID").Value = sXLBZID;
                            SQL.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
                            DataSet dtsGF = Database.OpenDataSet(SQL);
                            if (dtsGF.Tables[0].Rows.Count > 0)
                            {
                                // Each batch adds the first row's CLCB to the running auxiliary
                                // total.
                                dclcb2 += CMISproConvert.StrToFloat(dtsGF.Tables[0].Rows[0]["CLCB"].ToString());
                            }

                            // The per-column pieces are cleared so that the next batch starts
                            // fresh; the fixed pieces are reused as they are.
                            sSQL2 = string.Empty;
                            sSQL4 = string.Empty;
                            sSQL6 = string.Empty;
                            sSQL8 = string.Empty;
                        }
                    }
                }
            }

            // Both parts stay 0 when no sheet, main column or auxiliary row is found.
            return dclcb1 + dclcb2;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. Null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Parses with the invariant culture, allowing exponents and thousands separators, and
        /// writes the number back in round-trip form. For example, "1,234.5" becomes "1234.5".
        /// Null, empty or unparsable input gives "0".
        /// </summary>
        private static string ToSqlNumber(string sValue)
        {
            double dValue;
            if (double.TryParse(sValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dValue))
            {
                return dValue.ToString("R", CultureInfo.InvariantCulture);
            }
            return "0";
        }
    }
}
