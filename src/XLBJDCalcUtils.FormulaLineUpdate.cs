/*
 * Recomputes the prices, amounts and margin ratios of one quote's detail rows in XLXSBJDMX from a
 * pricing formula string, all inside the database. The formula is first rewritten into a SQL
 * expression over the factor values in XLXSBJDYZZ0 and the detail row's own columns. When the
 * pricing category has flagged factors, a zero guard is multiplied onto it. One MERGE recalculates
 * rows whose BJSDBZ is not 'Y'; a second MERGE handles rows with BJSDBZ 'Y' and a length unit,
 * keeping their stored CPBJ; a final UPDATE rederives TZCPBJ for that second group. All three
 * statements share the same optional row filters, and the last one depends on the second having
 * written TZQCPBJ first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.DataWhere;
using BraraRia.N_MISPRO.Flow;
using BraraRia.N_MISPROAS.Base;
using BraraRia.N_MISPROAS.Utility;
using BraraRia.N_MISPRO.Utility;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {
        /// <summary>
        /// Builds and runs three statements with the shared SqlBuilder, clearing it before each
        /// one. bYLZD limits rows to those listed for the quote in XLXSBJYLZD/XLXSBJYLZDMX;
        /// otherwise VBJDID &gt; 0 takes precedence over sXHList, and minBJDXH of 0 means no lower
        /// bound. sJCLLX, sLJJCLLX and sBJLJJCLLX select the margin formulas, and any unmatched
        /// code writes 0.
        /// </summary>
        public static void UpdateBjdDetailsByGs(TDatabase dberp, SqlBuilder SQL, string sTZQCPBJGS, string sBJDID, string sBJFLID, int tmpXSWS, string sJCLLX, string sLJJCLLX, string sBJLJJCLLX, string sCPBJMRXSWS, string sXHList, int minBJDXH, bool bYBJ, bool bWG, bool bFWG, string sTLcpList, DateTime tWHSJCondition, bool bYLZD, int VBJDID)
        {
            // Only the keys are read here: each key is an extra unit name, treated as a length
            // unit alongside Km, M, 千米 and 米 in the second MERGE and the final UPDATE.
            Dictionary<string, double> LenJLDWTD = XLBJDUtils.GetLenJLDWTD();
            // Pricing category record; its ShowHistoryQuote decides whether JGBBJ in the text
            // built so far is swapped for the history price.
            PricingCategoryInfo BJFLXX = XLBJDUtils.GetBJFLXX(sBJFLID);
            // CalcMaterialType selects the JSJJCL formula further down ('1' to '3'; anything else
            // writes 0).
            string sJSJJCLLX = XLBJDUtils.GetBJFLXX(sBJFLID).CalcMaterialType;
            // JGBBJ contains BJ, so it is parked under a placeholder first; otherwise the next
            // replace would turn it into a factor-column reference.
            sTZQCPBJGS = sTZQCPBJGS.Replace("JGBBJ", "XXX01");
            // Every remaining BJ substring becomes a factor value of the source row, e.g. BJ05
            // becomes tar.XLXSBJDYZZ0_YZZ05. The source only selects YZZ01 to YZZ20, so factor
            // tokens in the formula must stay in that range.
            sTZQCPBJGS = sTZQCPBJGS.Replace("BJ", "tar.XLXSBJDYZZ0_YZZ");
            // Restores the parked price token as the target row's JGBBJ column.
            sTZQCPBJGS = sTZQCPBJGS.Replace("XXX01", "sor.XLXSBJDMX_JGBBJ");
            // Strips spaces, turns the × sign into *, and rewrites a standalone 100 as 100.00. The
            // lookarounds skip digits that belong to a name or number, so 1000, 100.5 or YZZ100
            // stay unchanged. Example: 'BJ01 × 100' ends up as 'tar.XLXSBJDYZZ0_YZZ01*100.00'.
            sTZQCPBJGS = System.Text.RegularExpressions.Regex.Replace(sTZQCPBJGS.Replace(" ", "").Replace("×", "*"), @"(?<![\w.])100(?![\w.])", "100.00");
            // Turns round calls in the formula into roundFix calls, matching the rounding function
            // the generated statements use.
            sTZQCPBJGS = sTZQCPBJGS.Replace("round", "roundFix");
            // TZZDXJ refers to the target row's own column, not to a factor value.
            sTZQCPBJGS = sTZQCPBJGS.Replace("TZZDXJ", "sor.XLXSBJDMX_TZZDXJ");
            // A non-empty formula is put in parentheses so the zero guard and the (1+TZCPBJ/100)
            // multiplier apply to the whole expression. For example, a+b becomes (a+b)*(...)
            // rather than a+b*(...).
            if (sTZQCPBJGS.Trim().Equals("")) sTZQCPBJGS = "sor.XLXSBJDMX_JGBBJ";//由于是按照直接解析指标，如果此时为空，将不会更新，流程PDF、导出就会报错，特殊处理
            else sTZQCPBJGS = "(" + sTZQCPBJGS + ")";

            // Holds the zero-guard suffix; it stays empty when the category has no flagged factor,
            // which leaves the formula unchanged.
            string sYZZ0List = "";
            //取调整逆系数
            SQL.Clear();
            // Reads the category's factor IDs whose XLXSTZYZ entry for BJD has YZZBT 'Y'. A factor
            // with no such entry gets null from the left join, which isnull treats as 'N', so it
            // is dropped.
            SQL.Add("select XLXSBJFLYZ_YZID ");
            SQL.Add(" from XLXSBJFLYZ");
            SQL.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=XLXSBJFLYZ_YZID");
            SQL.Add(" where XLXSBJFLYZ_BJFLID=:pBJFLID");
            SQL.Add(" and isnull(XLXSTZYZ_YZZBT,'N') = 'Y' ");
            SQL.Add(" order by XLXSTZYZ_TJYZID,XLXSTZYZ_XSXH,XLXSBJFLYZ_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet yRecSet = dberp.OpenDataSet(SQL);
            if (yRecSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < yRecSet.Tables[0].Rows.Count; i++)
                {
                    // The first factor opens the case expression; the leading * attaches it to the
                    // formula as a multiplier.
                    if (sYZZ0List.Equals("")) sYZZ0List = "*( case ";
                    // The BJ prefix is removed from the ID to get the column suffix, e.g. ID BJ07
                    // gives tar.XLXSBJDYZZ0_YZZ07.
                    string sYZZ = string.Format("tar.XLXSBJDYZZ0_YZZ{0}", yRecSet.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim().Replace("BJ", ""));
                    sYZZ0List = sYZZ0List + "when " + sYZZ + " = 0 then 0 ";
                }
                if (!sYZZ0List.Equals("")) sYZZ0List += " else 1 end )";
                // With flagged IDs BJ03 and BJ07, formula F becomes (F)*( case when
                // tar.XLXSBJDYZZ0_YZZ03 = 0 then 0 when tar.XLXSBJDYZZ0_YZZ07 = 0 then 0  else 1
                // end ), so the price is 0 whenever any flagged factor is 0. A null factor value
                // does not match = 0 and falls through to 1.
                sTZQCPBJGS += sYZZ0List;
            }
            // Rounding step of the unit price: 10 to the power of minus sCPBJMRXSWS, written with
            // nine decimals. For "2" it is 0.010000000; dividing by the step, rounding to 0
            // decimals and multiplying back rounds the price to whole steps.
            string cpbjdws = Math.Pow(10, -1 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
            // Line amount: the formula raised by the TZCPBJ percentage, rounded to the step, times
            // quantity BJSL, plus the flat TZBJJE, rounded to 2 decimals. Example: formula 12.344,
            // TZCPBJ 10, step 0.01, BJSL 3 and TZBJJE 1 give 13.5784 → 13.58 → 40.74 + 1 = 41.74.
            // This expression is also inlined into the margin ratios below.
            string cpbjgs = string.Format("RoundFix(RoundFix((" + sTZQCPBJGS + "*(1+XLXSBJDMX_TZCPBJ/100))/{0},0)*{0}*XLXSBJDMX_BJSL+XLXSBJDMX_TZBJJE,2)", cpbjdws);
            SQL.Clear();
            // First MERGE, for rows whose BJSDBZ is not 'Y'. The source tar supplies each row's
            // factor values. The source exposes only key and factor columns, so unqualified
            // columns in the SET list resolve to the target sor.
            SQL.Add(" merge into XLXSBJDMX sor ");
            SQL.Add(" using (");
            SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,");
            SQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
            SQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 from XLXSBJDMX ");
            // The left join keeps detail rows that have no factor-value row; for those rows the
            // factor columns are null inside the formula.
            SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
            SQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
            // These are the row filters. The ON clause below repeats them against sor, and a row
            // is updated only when it passes both.
            if (bYLZD)
            {
                SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
            }
            else
            {
                if (minBJDXH != 0)
                {
                    SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                    SQL.ParamByName("minBJDXH").Value = minBJDXH;
                }

                // When VBJDID is positive, the item numbers come from V_BJDXH and sXHList is
                // ignored.
                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value = VBJDID;
                }
                else
                {
                    // XLBJDUtils.GetWhereEqual turns sXHList into a condition on the item number;
                    // a blank list adds no condition.
                    if (!sXHList.Trim().Equals(""))
                    {
                        SQL.Add(" and " + XLBJDUtils.GetWhereEqual("XLXSBJDMX_XH", sXHList));
                    }
                }
            }
            // bYBJ skips rows with a zero JGBBJ. bWG keeps only rows with WGCPBZ 'Y' and bFWG only
            // the others, so setting both matches no row.
            if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'  ");
            // Keeps rows whose uppercased XLXHID has an XLXHB entry with DTCLID in sTLcpList.
            if (!sTLcpList.Equals(""))
                SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
            // DateTime.MinValue means no WHSJ filter; any other value must match WHSJ exactly.
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }
            SQL.Add("       ) tar ");
            // Matches on quote ID and item number, with BJSDBZ and the filters repeated on sor.
            SQL.Add(" on (  ");
            SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
            SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJSDBZ<>'Y'");

            if (bYLZD)
            {
                SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=sor.XLXSBJDMX_XH ) ");
            }
            else
            {
                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = sor.XLXSBJDMX_BJDID and V_BJDXH_BJDXH = sor.XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value = VBJDID;
                }
                else
                {
                    if (!sXHList.Equals(""))
                    {
                        SQL.Add("  and " + XLBJDUtils.GetWhereEqual("sor.XLXSBJDMX_XH", sXHList));
                    }
                }
            }
            // Unlike the source, this lower bound is also applied when bYLZD is set.
            if (minBJDXH != 0)
            {
                SQL.Add("and  sor.XLXSBJDMX_XH >= :minBJDXH");
                SQL.ParamByName("minBJDXH").Value = minBJDXH;
            }
            if (bYBJ) SQL.Add(" and sor.XLXSBJDMX_JGBBJ<>0.0");
            if (bWG) SQL.Add(" and sor.XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and sor.XLXSBJDMX_WGCPBZ<>'Y'  ");
            if (!sTLcpList.Equals(""))
                SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(sor.XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }
            SQL.Add("       )  ");
            // Every SET item ends with a comma except CLCBJCLSDBZ, which must therefore stay last.
            SQL.Add(" when matched then update set ");
            // Pre-adjustment unit price: the formula rounded to the larger of sCPBJMRXSWS and
            // tmpXSWS decimals, e.g. "2" and 4 give 4 decimals.
            SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix(" + sTZQCPBJGS + "," +
                (BraraRia.N_MISPRO.Utility.CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? BraraRia.N_MISPRO.Utility.CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + "),");
            // Adjusted unit price rounded to the step; the same expression is the core of cpbjgs.
            SQL.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix((" + sTZQCPBJGS + "*(1+XLXSBJDMX_TZCPBJ/100))/{0},0)*{0},", cpbjdws));
            // Amount before the flat TZBJJE adjustment, rounded to 2 decimals.
            SQL.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(RoundFix((" + sTZQCPBJGS + "*(1+XLXSBJDMX_TZCPBJ/100))/{0},0)*{0}*XLXSBJDMX_BJSL,2),", cpbjdws));
            // Line amount, TZBJJE included. When ShowHistoryQuote is 'Y', the rewrite that follows
            // replaces each sor.XLXSBJDMX_JGBBJ already in the text with LSJGBBJ unless LSJGBBJ is
            // 0. That covers the formula copies and the bYBJ filter on sor.
            SQL.Add("XLXSBJDMX_BJJE=" + cpbjgs + ",");

            //JGBBJ可能会有最低限价 要按照最低限价的情况来 计算工程量差价
            if (BJFLXX.ShowHistoryQuote == "Y")
                SQL.Text = SQL.Text.Replace("sor.XLXSBJDMX_JGBBJ", "  case when sor.XLXSBJDMX_LSJGBBJ=0 then sor.XLXSBJDMX_JGBBJ else sor.XLXSBJDMX_LSJGBBJ end ");
            // These SET items are added after that rewrite, so their JGBBJ references, including
            // those inside cpbjgs, keep the plain column. sJCLLX chooses how amount A is compared
            // with R = JGBBJ*BJSL. Each ratio is a percentage with 2 decimals and is 0 when its
            // divisor is 0.
            if (sJCLLX.Equals("1"))
            {
                // Type 1: the ratio is (A-R)/A and the difference is A-R. Example: A 120 and R 100
                // give 16.67 and 20.
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + cpbjgs + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + (tmpXSWS) + "), ");
            }
            else if (sJCLLX.Equals("2"))
            {
                // Type 2: the ratio is (R-A)/R and the difference is R-A. Example: A 120 and R 100
                // give -20 and -20.
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + cpbjgs + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + cpbjgs + "," + (tmpXSWS) + "), ");
            }
            else if (sJCLLX.Equals("3"))
            {
                // Type 3: the ratio is R/A and no difference amount is kept. Example: A 120 and R
                // 100 give 83.33.
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
            }
            else if (sJCLLX.Equals("4"))
            {
                // Type 4: the ratio is (A-R)/R and the difference is A-R. Example: A 120 and R 100
                // give 20 and 20.
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + cpbjgs + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + (tmpXSWS) + "), ");
            }
            else
            {
                // Any other code clears both values.
                SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
            }

            // sLJJCLLX compares A with a cost. Type 1 uses CLCB*BJSL over A. Types 2 and 3 use
            // BJDHQCLCB*BJSL, over A and over the cost respectively. Type 4 is cost over A.
            // Example: A 120 and cost 90 give 25 for type 1 or 2, 33.33 for type 3 and 75 for type
            // 4.
            if (sLJJCLLX.Equals("1"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else if (sLJJCLLX.Equals("2"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else if (sLJJCLLX.Equals("3"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
            }
            else if (sLJJCLLX.Equals("4"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else
            {
                SQL.Add("XLXSBJDMX_CLCBJCL=0,");
            }
            // JSJJE is refreshed before the JSJJCL ratio, which compares A with J = JSJG*BJSL.
            SQL.Add("XLXSBJDMX_JSJJE=RoundFix(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL,2),");
            // Types 1 to 3 follow the cost ratios: (A-J)/A, (A-J)/J and J/A. Other
            // CalcMaterialType values write 0.
            if (sJSJJCLLX.Equals("1"))
            {
                SQL.Add("XLXSBJDMX_JSJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else if (sJSJJCLLX.Equals("2"))
            {
                SQL.Add("XLXSBJDMX_JSJJCL =case when XLXSBJDMX_JSJG*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL),2) end,");
            }
            else if (sJSJJCLLX.Equals("3"))
            {
                SQL.Add("XLXSBJDMX_JSJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else
            {
                SQL.Add("XLXSBJDMX_JSJJCL=0,");
            }
            if (sBJLJJCLLX.Equals("1"))
            {
                // Type 1 gives the margin of JGBBJ over BJDHQCLCB as a percentage of JGBBJ,
                // ignoring the formula; BJSL cancels out unless the product is 0. Example: JGBBJ
                // 100 and BJDHQCLCB 80 give 20.
                SQL.Add("XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end,");
            }
            else
            {
                SQL.Add("XLXSBJDMX_JGBBJLJJCL=0,");
            }
            // Marks each row written by this MERGE with TJYZJS; the second MERGE does not set this
            // marker.
            SQL.Add("XLXSBJDMX_BJTJCZ='TJYZJS',");
            // Resets CLCBJCLSDBZ to 'N' on each recalculated row.
            SQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");

            // pBJDID is assigned once all the text is in place. It is used in the source, in the
            // ON clause and in any XLXSBJYLZD subqueries.
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
            // From here on, the amount comes from the stored CPBJ instead of the formula: A =
            // round(CPBJ*BJSL,2)+TZBJJE.
            cpbjgs = "RoundFix(XLXSBJDMX_CPBJ*XLXSBJDMX_BJSL,2)+XLXSBJDMX_TZBJJE";
            //对要求指定工程量保留N位小数的长度 进行价计算 处理
            SQL.Clear();
            // Second MERGE, for rows with BJSDBZ 'Y' whose unit is a length unit. Their CPBJ is
            // left as stored, and TZQCPBJ, the amounts and the margins are rebuilt around it.
            SQL.Add(" merge into XLXSBJDMX sor ");
            SQL.Add(" using (");
            SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,");
            SQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
            SQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 from XLXSBJDMX ");
            SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
            SQL.Add("   and XLXSBJDMX_BJSDBZ='Y'");
            // The unit condition ORs the four fixed names with each LenJLDWTD key.
            SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
            foreach (string k in LenJLDWTD.Keys)
            {
                // Quotes are doubled because the key is embedded in the SQL as a literal.
                string sJLDW = k.Replace("'", "''");
                SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", sJLDW));
            }
            SQL.Add("  ) ");
            if (bYLZD)
            {
                SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
            }
            else
            {
                if (minBJDXH != 0)
                {
                    SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                    SQL.ParamByName("minBJDXH").Value = minBJDXH;
                }

                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value = VBJDID;
                }
                else
                {
                    if (!sXHList.Trim().Equals(""))
                    {
                        SQL.Add(" and " + XLBJDUtils.GetWhereEqual("XLXSBJDMX_XH", sXHList));
                    }
                }
            }
            if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'  ");
            if (!sTLcpList.Equals(""))
                SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }
            SQL.Add("       ) tar ");
            SQL.Add(" on (  ");
            SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
            SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJSDBZ='Y'");
            SQL.Add(" and (sor.XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
            foreach (string l in LenJLDWTD.Keys)
            {
                string sJLDW = l.Replace("'", "''");
                SQL.Add(string.Format(" or sor.XLXSBJDMX_JLDW='{0}'", sJLDW));
            }
            SQL.Add("  ) ");

            if (bYLZD)
            {
                SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=sor.XLXSBJDMX_XH ) ");
            }
            else
            {
                if (minBJDXH != 0)
                {
                    SQL.Add("and  sor.XLXSBJDMX_XH >= :minBJDXH");
                    SQL.ParamByName("minBJDXH").Value = minBJDXH;
                }

                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = sor.XLXSBJDMX_BJDID and V_BJDXH_BJDXH = sor.XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value = VBJDID;
                }
                else
                {
                    if (!sXHList.Equals(""))
                    {
                        SQL.Add("  and " + XLBJDUtils.GetWhereEqual("sor.XLXSBJDMX_XH", sXHList));
                    }
                }
            }
            if (bYBJ) SQL.Add(" and sor.XLXSBJDMX_JGBBJ<>0.0");
            if (bWG) SQL.Add(" and sor.XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and sor.XLXSBJDMX_WGCPBZ<>'Y'   ");
            if (!sTLcpList.Equals(""))
                SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(sor.XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }
            SQL.Add("       )  ");
            SQL.Add(" when matched then update set ");
            // TZQCPBJ still comes from the formula, so it can differ from the kept CPBJ; the final
            // UPDATE rederives TZCPBJ from the pair.
            SQL.Add("XLXSBJDMX_TZQCPBJ=RoundFix(" + sTZQCPBJGS + "," +
                (BraraRia.N_MISPRO.Utility.CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? BraraRia.N_MISPRO.Utility.CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + "),");
            // Amount before TZBJJE, computed from the stored price.
            SQL.Add("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_CPBJ*XLXSBJDMX_BJSL,2),");

            // As in the first MERGE, the history-price rewrite after this line covers only the
            // text added so far.
            SQL.Add("XLXSBJDMX_BJJE=" + cpbjgs + ",");
            //JGBBJ可能会有最低限价 要按照最低限价的情况来 计算工程量差价
            if (BJFLXX.ShowHistoryQuote == "Y")
                SQL.Text = SQL.Text.Replace("sor.XLXSBJDMX_JGBBJ", "  case when sor.XLXSBJDMX_LSJGBBJ=0 then sor.XLXSBJDMX_JGBBJ else sor.XLXSBJDMX_LSJGBBJ end ");
            if (sJCLLX.Equals("1"))
            {
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + cpbjgs + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + (tmpXSWS) + "), ");
            }
            else if (sJCLLX.Equals("2"))
            {
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + cpbjgs + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + cpbjgs + "," + (tmpXSWS) + "), ");
            }
            else if (sJCLLX.Equals("3"))
            {
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
            }
            else if (sJCLLX.Equals("4"))
            {
                SQL.Add("XLXSBJDMX_JGBBJJCL =case when RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                SQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + cpbjgs + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + (tmpXSWS) + "), ");
            }
            else
            {
                SQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                SQL.Add("XLXSBJDMX_JGBBJJCE=0,");
            }
            if (sLJJCLLX.Equals("1"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else if (sLJJCLLX.Equals("2"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else if (sLJJCLLX.Equals("3"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
            }
            else if (sLJJCLLX.Equals("4"))
            {
                SQL.Add("XLXSBJDMX_CLCBJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else
            {
                SQL.Add("XLXSBJDMX_CLCBJCL=0,");
            }
            SQL.Add("XLXSBJDMX_JSJJE=RoundFix(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL,2),");
            if (sJSJJCLLX.Equals("1"))
            {
                SQL.Add("XLXSBJDMX_JSJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else if (sJSJJCLLX.Equals("2"))
            {
                SQL.Add("XLXSBJDMX_JSJJCL =case when XLXSBJDMX_JSJG*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + cpbjgs + "-XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL),2) end,");
            }
            else if (sJSJJCLLX.Equals("3"))
            {
                SQL.Add("XLXSBJDMX_JSJJCL =case when " + cpbjgs + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JSJG*XLXSBJDMX_BJSL)/(" + cpbjgs + "),2) end,");
            }
            else
            {
                SQL.Add("XLXSBJDMX_JSJJCL=0,");
            }
            if (sBJLJJCLLX.Equals("1"))
            {
                SQL.Add("XLXSBJDMX_JGBBJLJJCL =case XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ when 0 then 0 else RoundFix((XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ - XLXSBJDMX_BJSL*XLXSBJDMX_BJDHQCLCB)/ (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ) * 100,2) end,");
            }
            else
            {
                SQL.Add("XLXSBJDMX_JGBBJLJJCL=0,");
            }

            // This MERGE writes no BJTJCZ marker; this item closes the SET list.
            SQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
            //还原调整系数
            SQL.Clear();
            // Rederives the percentage so that TZQCPBJ*(1+TZCPBJ/100) gives back CPBJ, e.g. CPBJ
            // 10.5 and TZQCPBJ 10 give 5; a zero base price gives 0. This must run after the
            // second MERGE has written TZQCPBJ.
            SQL.Add("update XLXSBJDMX set XLXSBJDMX_TZCPBJ=(case when XLXSBJDMX_TZQCPBJ=0.0 then 0.0 else 100.0*(XLXSBJDMX_CPBJ-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end)");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
            // Uses the same row set as the second MERGE: BJSDBZ 'Y', a length unit and the shared
            // filters. Rows with BJSDBZ 'Y' and any other unit are left untouched by all three
            // statements.
            SQL.Add("   and XLXSBJDMX_BJSDBZ='Y'");
            SQL.Add("  and (XLXSBJDMX_JLDW in ('Km','M','千米','米') ");
            foreach (string j in LenJLDWTD.Keys)
            {
                string sJLDW = j.Replace("'", "''");
                SQL.Add(string.Format(" or XLXSBJDMX_JLDW='{0}'", sJLDW));
            }
            SQL.Add("  ) ");
            if (bYLZD)
            {
                SQL.Add(" and exists( select 1 from XLXSBJYLZD  \r\n                                                left join XLXSBJYLZDMX on XLXSBJYLZD_SQDH=XLXSBJYLZDMX_SQDH\r\n                                                where XLXSBJYLZD_BJDID=:pBJDID and XLXSBJYLZDMX_BJDXH=XLXSBJDMX_XH ) ");
            }
            else
            {
                if (minBJDXH != 0)
                {
                    SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                    SQL.ParamByName("minBJDXH").Value = minBJDXH;
                }

                if (VBJDID > 0)
                {
                    SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                    SQL.ParamByName("pID").Value = VBJDID;
                }
                else
                {
                    if (!sXHList.Trim().Equals(""))
                    {
                        SQL.Add(" and " + XLBJDUtils.GetWhereEqual("XLXSBJDMX_XH", sXHList));
                    }
                }
            }
            if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'  ");
            if (!sTLcpList.Equals(""))
                SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }

            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
        }
    }
}
