/*
 * Builds a per-quote summary of the XLXSBJDMX detail lines and exposes a chain of UpdateJSJGS
 * overloads that fill in default arguments before delegating. The summary runs only when the quote
 * settings' MeasureSubtotalSumMode is "4". It reads the quote's XLXSBJD_BJFLID, loads that
 * category's info, and uses its MinSubMaterialType to pick one of five rate formulas. It then
 * deletes the old XLXSBJDJCXJ4 row, runs one union query, and inserts a new row holding two text
 * blocks built from the query's rows. Both the caller's TDatabase and SqlBuilder are shared by
 * every statement, so the builder is cleared before each new statement.
 */
namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单通用工具类
    /// </summary>
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 按产品目录汇总报价单的最低销价金额及价差率，写入汇总表
        /// </summary>
        /// <param name="dberp">库的连接</param>
        /// <param name="SQL">SQL对象</param>
        /// <param name="sBJDID">报价单ID</param>
        public static void UpdateCategoryDiscountSummary(BraraRia.N_MISPRO.Data.TDatabase dberp, BraraRia.N_MISPRO.Data.SqlBuilder SQL, string sBJDID)
        {
            // Settings are looked up by a fixed id on every call, and their MeasureSubtotalSumMode
            // decides whether any work is done.
            QuoteSettings tPZ = GetQuoteConfigByMdId(100860008);
            // Any mode other than "4" returns before the delete, so an existing XLXSBJDJCXJ4 row
            // for this quote is left as it was.
            if (tPZ.MeasureSubtotalSumMode != "4")
            {
                return;
            }
            //先根据报价单编号取报价分类ID
            SQL.Clear();
            SQL.Add("select XLXSBJD_BJFLID from XLXSBJD where XLXSBJD_BJDID=:pBJDID ");

            SQL.ParamByName("pBJDID").Value = sBJDID;
            System.Data.DataSet tDs = dberp.OpenDataSet(SQL);
            // An unknown quote id also returns before the delete, leaving any earlier summary in
            // place.
            if (tDs.Tables[0].Rows.Count <= 0)
            {
                return;
            }
            // Takes the first column of the first row; a database null becomes an empty string
            // through DBNull.ToString.
            string sBJFLID = tDs.Tables[0].Rows[0][0].ToString().Trim();
            //根据报价分类ID取出分类信息
            PricingCategoryInfo Model = GetBJFLXX(sBJFLID);

            // MinSubMaterialType selects the rate expression. "1" to "5" each build their own
            // subquery, and any other value gives a rate of 0 for every group.
            string xjStr = Model.MinSubMaterialType;

            //先删除原有汇总
            SQL.Clear();
            // Deleting before the query makes a rerun replace the summary instead of adding a
            // second row. If the query below returns no rows, the quote ends up with no summary
            // row at all.
            SQL.Add("delete from XLXSBJDJCXJ4 where XLXSBJDJCXJ4_BJDID=:pBJDID ");

            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
            //非外购品按产品目录汇总
            System.Text.StringBuilder strSQL = new System.Text.StringBuilder();
            // px2 is only a sort key: 0 for the catalog groups and 1 for the outsourced subtotal,
            // so that subtotal sorts last.
            strSQL.AppendLine(" select 0 as px2,");
            // The label is CPMLID|CPMLMC followed by a fixed suffix. A null id or name is first
            // replaced by a space and then right-trimmed.
            strSQL.AppendLine("   rtrim(isnull(a.XLXSCPML_CPMLID,' '))||'|'||rtrim(isnull(a.XLXSCPML_CPMLMC,' '))||'非外购(小计)'  as HZFS, ");
            // The amount sums BJSL*ZDXJ over every non-outsourced line in the group, including
            // lines whose BJJE is 0. The rate subqueries leave those lines out.
            strSQL.AppendLine("       sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
            if (xjStr.Equals("1"))
            {
                // Mode 1 gives 100 minus the ZDXJ-to-BJJE percentage. For example, sums of 850 and
                // 1000 give a ratio of 0.85, and 100 - 85 = 15. A zero BJJE sum yields 0 instead
                // of dividing.
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                strSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                // The subquery re-resolves each line's catalog through alias c and matches it to
                // the outer group's a. ISNULL on both sides lets lines without a catalog match the
                // group whose a.XLXSCPML_CPMLID is null; plain equality would never match two
                // nulls.
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");

                // The subquery scans XLXSBJDMX on its own, so it must repeat the non-outsourced
                // filter. Without it, outsourced lines of the same catalog would enter the rate.
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");
            }
            else if (xjStr.Equals("2"))
            {
                // Mode 2 gives the BJJE-to-ZDXJ percentage minus 100. For example, 1000 / 800 =
                // 1.25, which becomes 125 - 100 = 25. A zero ZDXJ sum yields 0.
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 -100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                strSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");

                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else if (xjStr.Equals("3"))
            {
                // Mode 3 is the plain ZDXJ-to-BJJE percentage. For example, 850 / 1000 gives 85.
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                strSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");

                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else if (xjStr.Equals("4"))
            {
                // Mode 4 puts BJSL*BJDHQCLCB over BJSL*ZDXJ and subtracts the result from 100. For
                // example, 600 / 800 = 0.75 gives 100 - 75 = 25. The zero guard is on the ZDXJ
                // sum.
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                strSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");

                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }

            else if (xjStr.Equals("5"))
            {
                // Mode 5 divides the ZDXJ sum by the BJSL*JGBBJ sum scaled by
                // ConversionCoefficient. The coefficient is written into the SQL text through
                // ToString in both the guard and the divisor.
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCA on XHMLCA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
                strSQL.AppendLine("          left join XLXSBJXHML XHMLCB on XHMLCB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLCB.XLXSBJXHML_DYDJID = ' '   ");
                strSQL.AppendLine("          left join XLXSCPML c on XLXSCPML_CPMLID = case when ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLCB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLCA.XLXSBJXHML_CPMLID,' ') end ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0 and ISNULL(a.XLXSCPML_CPMLID,' ') = ISNULL(c.XLXSCPML_CPMLID,' ')  ");
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else
            {
                // No subquery is built here, so every catalog group gets a rate of 0.
                strSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");
            }
            strSQL.AppendLine(" from XLXSBJDMX ");
            // Alias XHMLAA matches the line's own DYDJID, with null treated as a space.
            strSQL.AppendLine("          left join XLXSBJXHML XHMLAA on XHMLAA.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLAA.XLXSBJXHML_DYDJID = isnull(XLXSBJDMX_DYDJID, ' ')  ");
            // Alias XHMLAB is the fallback entry for the same XLXHID with DYDJID set to a space.
            strSQL.AppendLine("          left join XLXSBJXHML XHMLAB on XHMLAB.XLXSBJXHML_XLXHID = XLXSBJDMX_XLXHID and XHMLAB.XLXSBJXHML_DYDJID = ' '   ");
            // The catalog comes from XHMLAA unless its CPMLID is null or blank, in which case
            // XHMLAB's is used. If both are blank, no XLXSCPML row joins and the line is grouped
            // under a null catalog.
            strSQL.AppendLine("          left join XLXSCPML a on XLXSCPML_CPMLID = case when ISNULL(XHMLAA.XLXSBJXHML_CPMLID,' ') = ' ' then ISNULL(XHMLAB.XLXSBJXHML_CPMLID,' ') else ISNULL(XHMLAA.XLXSBJXHML_CPMLID,' ') end ");
            strSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID ");
            // A line with a null WGCPBZ fails both this test and the ='Y' test below, so it
            // appears in neither part of the union.
            strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ<>'Y' ");
            // Grouping by both id and name gives one subtotal row per catalog.
            strSQL.AppendLine(" group by a.XLXSCPML_CPMLID,a.XLXSCPML_CPMLMC ");

            //外购品汇总
            strSQL.AppendLine(" union all  ");
            // All outsourced lines share one fixed label and are not split by catalog.
            strSQL.AppendLine(" select 1 as px2,'外购(小计)'  as HZFS, ");
            strSQL.AppendLine("     sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) as XLXSBJDMX_ZDXJZJE,  ");
            if (xjStr.Equals("1"))
            {
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else 100-RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                // No correlation is needed here, because the subquery already covers every
                // outsourced line of the quote with a nonzero BJJE.
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0   ");
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else if (xjStr.Equals("2"))
            {
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJJE)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 -100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0   ");
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else if (xjStr.Equals("3"))
            {
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJJE) when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/sum(XLXSBJDMX_BJJE),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0   ");
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else if (xjStr.Equals("4"))
            {
                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0   ");
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }

            else if (xjStr.Equals("5"))
            {

                strSQL.AppendLine("       (select case sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(sum(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ)/(sum(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + ")),4) *100 end as XLXSBJDMX_ZDXJJCL from XLXSBJDMX  ");
                strSQL.AppendLine("       where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID and XLXSBJDMX_BJJE <> 0   ");
                strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
                strSQL.AppendLine("       ) as XLXSBJDMX_ZDXJJCL  ");

            }
            else
            {
                strSQL.AppendLine("       0 as XLXSBJDMX_ZDXJJCL  ");
            }
            strSQL.AppendLine(" from XLXSBJDMX ");
            strSQL.AppendLine(" where XLXSBJDMX_BJDID = :XLXSBJDMX_BJDID ");
            strSQL.AppendLine(" and XLXSBJDMX_WGCPBZ='Y' ");
            // Grouping by the quote id collapses the outsourced lines into one row. When the quote
            // has no outsourced lines, the grouped select returns no row and no outsourced entry
            // appears.
            strSQL.AppendLine(" group by XLXSBJDMX_BJDID");
            // Sorts catalog groups by label and puts the outsourced row after them.
            strSQL.AppendLine(" order by  px2,HZFS ");

            SQL.Clear();
            SQL.Add(strSQL.ToString());
            // One binding serves every occurrence of :XLXSBJDMX_BJDID, in both outer selects and
            // all subqueries.
            SQL.ParamByName("XLXSBJDMX_BJDID").Value = sBJDID;
            tDs = dberp.OpenDataSet(SQL);
            // An empty result inserts nothing, so the earlier delete leaves the quote without a
            // summary.
            if (tDs.Tables[0].Rows.Count > 0)
            {
                string sZDXJJEStr = ""; //最低销价金额
                string sZDXJJCLStr = ""; //最低销价价差率
                for (int i = 0; i < tDs.Tables[0].Rows.Count; i++)
                {
                    string sWGCPBZ = tDs.Tables[0].Rows[i]["HZFS"].ToString().Trim();
                    // The value is read as text, converted with StrToFloat, rounded by RoundX to 2
                    // places and turned back into text. The rate on the next line goes through the
                    // same steps.
                    string sZDXJZJE = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(tDs.Tables[0].Rows[i]["XLXSBJDMX_ZDXJZJE"].ToString().Trim()), 2).ToString();
                    string sZDXJJCL = BraraRia.N_MISPRO.Utility.NumberUtils.RoundX(BraraRia.N_MISPRO.Utility.CMISproConvert.StrToFloat(tDs.Tables[0].Rows[i]["XLXSBJDMX_ZDXJJCL"].ToString().Trim()), 2).ToString();

                    // Each group adds one line. For example, a group labelled L with an amount of
                    // 1234.567 adds "L:1234.57元" plus CRLF, and its rate adds "L:15%" plus CRLF to
                    // the other block.
                    sZDXJJEStr = sZDXJJEStr + sWGCPBZ + ":" + sZDXJZJE + "元\r\n";
                    sZDXJJCLStr = sZDXJJCLStr + sWGCPBZ + ":" + sZDXJJCL + "%\r\n";
                }
                SQL.Clear();
                // Only one row per quote is written, holding both multi-line text blocks.
                SQL.Add("insert into XLXSBJDJCXJ4(XLXSBJDJCXJ4_BJDID,XLXSBJDJCXJ4_ZDXJJEXJ,XLXSBJDJCXJ4_ZDXJJCLXJ) ");
                SQL.Add("  values(:pBJDID,:pZDXJJEXJ,:pZDXJJCLXJ)");

                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pZDXJJEXJ").Value = sZDXJJEStr;
                SQL.ParamByName("pZDXJJCLXJ").Value = sZDXJJCLStr;
                dberp.ExecSQL(SQL);
            }

        }

        /// <summary>
        /// 计算报价单
        /// </summary>
        /// <param name="sBJDID">报价单id</param>
        /// <param name="sBJFLID">报价分类id</param>
        /// <param name="sBJU002">处理方式</param>
        public static void UpdateJSJGS(string sBJDID, string sBJFLID, string sBJU002)
        {
            // Passes an empty row-number list and 0 as the minimum row number.
            UpdateJSJGS(sBJDID, sBJFLID, sBJU002, "", 0);
        }

        /// <summary>
        /// 计算报价单
        /// </summary>
        /// <param name="sBJDID">报价单id</param>
        /// <param name="sBJFLID">报价分类id</param>
        /// <param name="sBJU002">处理方式</param>
        /// <param name="sBJDXHList">指定行号</param>
        /// <param name="minBJDXH">最小行号</param>
        public static void UpdateJSJGS(string sBJDID, string sBJFLID, string sBJU002, string sBJDXHList, int minBJDXH)
        {
            // Opens the DBERP database from the current context and creates a new SqlBuilder for
            // it, so callers without a connection can use this overload.
            BraraRia.N_MISPRO.Data.TDatabase dberp = BraraRia.N_MISPRO.Data.TContextDatabases.GetDatabase("DBERP");
            BraraRia.N_MISPRO.Data.SqlBuilder SQL = new BraraRia.N_MISPRO.Data.SqlBuilder(dberp);
            XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, minBJDXH);
        }

        /// <summary>
        /// 计算报价单
        /// </summary>
        /// <param name="dberp">库的连接</param>
        /// <param name="SQL">SQL对象</param>
        /// <param name="sBJDID">报价单id</param>
        /// <param name="sBJFLID">报价分类id</param>
        /// <param name="sBJU002">处理方式</param>
        /// <param name="sBJDXHList">指定行号</param>
        /// <param name="minBJDXH">最小行号</param>
        public static void UpdateJSJGS(BraraRia.N_MISPRO.Data.TDatabase dberp, BraraRia.N_MISPRO.Data.SqlBuilder SQL, string sBJDID,
                    string sBJFLID, string sBJU002, string sBJDXHList, int minBJDXH)
        {
            // Sets all four flags to false and passes an empty sTLcpList.
            XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, minBJDXH, false, false, false, false, "");
        }

        /// <summary>
        /// 计算报价单
        /// </summary>
        public static void UpdateJSJGS(BraraRia.N_MISPRO.Data.TDatabase dberp, BraraRia.N_MISPRO.Data.SqlBuilder SQL, string sBJDID,
                    string sBJFLID, string sBJU002, string sBJDXHList, int minBJDXH, bool bYBJ, bool bWBJ, bool bWG, bool bFWG, string sTLcpList)
        {
            // Passes DateTime.MinValue as the date argument and otherwise forwards every parameter
            // unchanged.
            XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, minBJDXH, bYBJ, bWBJ, bWG, bFWG, sTLcpList, System.DateTime.MinValue);
        }
    }
}
