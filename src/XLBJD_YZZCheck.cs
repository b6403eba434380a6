/*
 * Builds the text of a SQL query that, for one quote (sBJDID), finds detail rows whose stored
 * value for one factor differs from the value recomputed from a tiered rate table, where the tier
 * is chosen by the product's total quantity. GetBJSLTJYS_SQL picks one of seven rate-table layouts
 * by the sTJYS code, totals quantity per product key in metres or kilometres, joins generic and
 * more specific rate rows, and keeps the rows where the two values differ. useFor changes only the
 * select list, not the from or where text. The two private helpers clean string arguments before
 * they are pasted into the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Static holder for the SQL generator. It keeps no state, so each call depends only on its
    /// arguments and on what XLBJDUtils returns.
    /// </summary>
    public class XLBJD_YZZCheck
    {
        /// <summary>
        /// 按报价数量档次生成因子值校验的SQL
        /// </summary>
        /// <param name="useFor">exists、selectBJDXH 或 selectBJCP</param>
        public static void GetBJSLTJYS_SQL(SqlBuilder SQL, string sBJDID, string sBJFLID, string sTJYS, string sYZID, string sBJU003, string useFor)
        {
            // The unit decision reads the raw sBJU003, before the escaping below. Only the results
            // "M" and "Km" add the quantity-sum column to the BJD subquery. In branches F and H
            // they also add the right side of the final comparison. Any other result leaves those
            // fragments out.
            string sTMP_BJSL_JLDW = XLBJDUtils.NormalizeUnit(sBJU003, sBJU003);
            // Maps extra length-unit names to a multiplier k. Each key adds a CASE arm that scales
            // XLXSBJDMX_BJSL by k, or by 0.001*k in Km mode. Each key also widens the unit filter,
            // so every branch treats these units like the fixed metre and kilometre names. Keys
            // and values are written into the SQL text as they are.
            Dictionary<string, double> dcLenJLDWTD = XLBJDUtils.GetLenJLDWTD();

            // Doubling each single quote keeps these three values inside the '...' literals they
            // are pasted into. A null passes through unchanged.
            sBJDID = EscapeSqlText(sBJDID);
            sBJFLID = EscapeSqlText(sBJFLID);
            sBJU003 = EscapeSqlText(sBJU003);
            // sYZID goes into literals and also forms part of a column name (XLXSBJDYZZ0_YZZ plus
            // a suffix), so doubling quotes would not cover it. Stripping it to letters, digits
            // and underscore keeps both uses to identifier characters. A null sYZID throws at its
            // first Replace or Equals call.
            sYZID = SanitizeFactorId(sYZID);

            #region XLXSBJDYZZ2
            // Code 2 reads rates from XLXSBJDYZZ2, chosen by voltage range and quantity tier, and
            // lets a row tied to the model's DTCLID override the generic one. sTJYS and useFor
            // must be non-null because Equals is called on them. Inside each branch, the sTJYS
            // pasted into the SQL equals that branch's literal. An sTJYS that matches no branch
            // appends nothing at all.
            if (sTJYS.Equals("2"))
            {
                // An existence test only needs the first offending detail sequence number, so the
                // query selects one row.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    // Returns each offending detail row (XH) together with the value it should
                    // have.
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,");
                    // A non-blank YZID tells which join found a rate row. The DTCLID-specific row
                    // b wins over the generic row a, and with neither the expected value is 0.0.
                    SQL.Add("        (case when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                    SQL.Add("              else 0.0 end)");
                    // The multiplier is 0 when the product's CPYT, taken from XLXHB (blank if
                    // missing), has a row in XLXSBJDYZZ2BSY1; otherwise it is 1. So a listed CPYT
                    // is expected to carry a zero factor.
                    SQL.Add("        *(case when isnull(XLXSBJDYZZ2BSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end) as YZZ");
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    // Returns one row per distinct product key. XLYSID is output as a blank here,
                    // unlike branch H, which keys on it.
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,' ' as XLXSBJDMX_XLYSID,");
                    // Emits YZZ01 to YZZ20 in fixed order, so every branch returns the same column
                    // layout. Only the column whose suffix matches sYZID carries the computed
                    // value; for example, BJ07 fills YZZ07 and the other nineteen are 0.0. If
                    // sYZID matches none of BJ01 to BJ20, all twenty columns are 0.0.
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                            SQL.Add("                else 0.0 end)");
                            SQL.Add("*(case when isnull(XLXSBJDYZZ2BSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end) as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    // The trailing columns are the product's converted total quantity, the escaped
                    // sBJU003 as the unit, and the sanitized factor ID.
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                // tmp holds the quote's detail rows. XLXSBJDYZZ0 holds each detail's stored factor
                // values and is matched by quote ID and sequence number XH.
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");
                SQL.Add("        left join ");
                // Derived table BJD totals quantity and stored factor per product key across the
                // whole quote, because the tier depends on the product's total rather than on a
                // single line. XLXHID is uppercased and a null DYDJID becomes ' ', so the group
                // key lines up with the join condition below.
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ') as DYDJID,");
                // In metre mode, Km and 千米 rows count 1000 times, dictionary units count k times,
                // and everything else counts as is. Example: 2 Km plus 500 M of one product gives
                // sumBJSL = 1000*2 + 500 = 2500.
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    // Each dictionary key adds one WHEN arm after the Km arm. With multiplier k, a
                    // row of 10 in that unit counts as 10*k.
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    // Kilometre mode mirrors metre mode: M and 米 rows count 0.001 times and
                    // dictionary units 0.001*k times. The same 2 Km plus 500 M gives sumBJSL = 2 +
                    // 0.001*500 = 2.5.
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米')then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                // sumYZZ totals the stored value of the one factor being checked. The column name
                // drops the BJ prefix, so BJ07 reads XLXSBJDYZZ0_YZZ07. SUM ignores nulls and
                // gives null when every value is null.
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add(" where XLXSBJDMX_BJDID='" + sBJDID + "'");
                // Only rows in length units (the four fixed names plus the dictionary keys) feed
                // the totals. A product with no such rows gets no BJD row, so its sumYZZ is null
                // and the final sumYZZ > 0 test drops it.
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' ')");
                // BJD is matched on the same normalized key, so every detail row of a product sees
                // that product's total.
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ')");
                // Here XLXHID resolves to BJD's uppercased model ID. XLXHB supplies the CPYT used
                // by the exclusion join and the DTCLID used by join b.
                SQL.Add("        left join XLXHB on XLXHB_XLXHID=XLXHID ");
                SQL.Add("        left join XLXSBJDYZZ2BSY1 on XLXSBJDYZZ2BSY1_CPYT= isnull(XLXHB_CPYT,' ')");//不适用产品体系
                SQL.Add("        left join");
                SQL.Add("                (");
                // Subquery a lists generic rate rows (blank DTCLID) for this factor, each paired
                // with every voltage grade whose computed DY falls inside the row's voltage range.
                SQL.Add("                 select XLXSBJDYZZ2_DTCLID as DTCLID,XLXSBJDYZZ2_YZID as YZID,XLXSBJDYZZ2_YZZ as YZZ,DYDJB.XLDYDJB_DYDJID,");
                SQL.Add("                        XLXSBJDYZZ2_BJSLXX,XLXSBJDYZZ2_BJSLSX");//要知道该载荷从那个档次开始生效
                SQL.Add("                   from XLXSBJDYZZ2,XLXSTZYZ,");
                SQL.Add("                        (");//电压计算
                // DY is the larger of XLDYDJB_XXLXDY and XLDYDJB_XXXXDY, multiplied by 1 when
                // XLDYDJB_DYJLDW is 'V' and by 1000 for any other unit. Example: 10 and 6 with a
                // non-'V' unit give DY = 10000.
                SQL.Add("                         select (case when XLDYDJB_XXLXDY>XLDYDJB_XXXXDY then XLDYDJB_XXLXDY else XLDYDJB_XXXXDY end)");
                SQL.Add("                               *(case XLDYDJB_DYJLDW when 'V' then 1 else 1000 end) as DY,XLDYDJB_DYDJID ");
                SQL.Add("                           from XLDYDJB");
                SQL.Add("                          where 1=1");
                SQL.Add("                        ) DYDJB ");
                // A rate row counts only if XLXSTZYZ lists its factor under model 'BJD' for this
                // TJYS code with the same JGBID. This is an inner join, so two matching
                // configuration rows would repeat the rate row.
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ2_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ2_YZID");
                // The factor must also be enabled for the quote category sBJFLID in XLXSBJFLYZ.
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                // The voltage window has an inclusive lower bound and an exclusive upper bound,
                // and an upper bound of 0 means no limit. With DY = 10000, a row from 6000 to
                // 35000 matches, but a row from 6000 to 10000 does not.
                SQL.Add("                    and XLXSBJDYZZ2_DYXX<=DY and ((XLXSBJDYZZ2_DYSX<>0 and XLXSBJDYZZ2_DYSX>DY) or XLXSBJDYZZ2_DYSX=0)");
                SQL.Add("      and XLXSBJDYZZ2_YZID='" + sYZID + "'");
                // A blank DTCLID marks the fallback row, used when no DTCLID-specific row applies.
                SQL.Add("                    and XLXSBJDYZZ2_DTCLID=' '");
                // Joins on the product's voltage grade and on the quantity tier: BJSLXX <=
                // sumBJSL, and sumBJSL < BJSLSX unless BJSLSX = 0, which marks an open top tier.
                // With tiers 0–1000 and 1000–0, a sumBJSL of 2500 falls in the second. If more
                // than one rate row matches, the left join repeats the detail row.
                SQL.Add("                 ) a on a.XLDYDJB_DYDJID = DYDJID ");
                SQL.Add("                       and a.XLXSBJDYZZ2_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((a.XLXSBJDYZZ2_BJSLSX<>0 and a.XLXSBJDYZZ2_BJSLSX>BJD.sumBJSL) or a.XLXSBJDYZZ2_BJSLSX=0) ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZ2_DTCLID as DTCLID,XLXSBJDYZZ2_YZID as YZID,XLXSBJDYZZ2_YZZ as YZZ,DYDJB.XLDYDJB_DYDJID,");
                SQL.Add("                        XLXSBJDYZZ2_BJSLXX,XLXSBJDYZZ2_BJSLSX");//要知道该载荷从那个档次开始生效
                SQL.Add("                   from XLXSBJDYZZ2,XLXSTZYZ,");
                SQL.Add("                        (");//电压计算
                SQL.Add("                        select (case when XLDYDJB_XXLXDY>XLDYDJB_XXXXDY then XLDYDJB_XXLXDY else XLDYDJB_XXXXDY end)");
                SQL.Add("                              *(case XLDYDJB_DYJLDW when 'V' then 1" + " else " + 1000 + " end) as DY,XLDYDJB_DYDJID ");
                SQL.Add("                          from XLDYDJB");
                SQL.Add("                          where 1=1");
                SQL.Add("                        ) DYDJB ");
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ2_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ2_YZID");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("                    and XLXSBJDYZZ2_DYXX<=DY and ((XLXSBJDYZZ2_DYSX<>0 and XLXSBJDYZZ2_DYSX>DY) or XLXSBJDYZZ2_DYSX=0)");
                SQL.Add("      and XLXSBJDYZZ2_YZID='" + sYZID + "'");
                // Subquery b is the same lookup restricted to rows that carry a DTCLID.
                SQL.Add("                    and XLXSBJDYZZ2_DTCLID<>' '");
                // b must match the DTCLID of the product's model from XLXHB (blank when absent) as
                // well as the voltage grade and tier, which is why it takes precedence over a.
                SQL.Add("                ) b on b.DTCLID=isnull(XLXHB_DTCLID,' ') and b.XLDYDJB_DYDJID = DYDJID");
                SQL.Add("                      and b.XLXSBJDYZZ2_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                      and ((b.XLXSBJDYZZ2_BJSLSX<>0 and b.XLXSBJDYZZ2_BJSLSX>BJD.sumBJSL) or b.XLXSBJDYZZ2_BJSLSX=0)");
                // The outer filter keeps only this quote's details whose recomputed value differs
                // from the stored one.
                SQL.Add("  where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("          and (case when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                SQL.Add("               else 0.0 end)");
                // Compares against the stored column for the same factor. A null stored value
                // makes the comparison unknown, so that row is not reported.
                SQL.Add("*(case when isnull(XLXSBJDYZZ2BSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)<>XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "");
                // Products whose stored values for this factor total zero or less, or are all
                // null, are skipped even when a rate now applies.
                SQL.Add("          and BJD.sumYZZ > 0 ");
            }
            #endregion
            #region XLXSBJDYZZ3
            else if (sTJYS.Equals("3"))
            {
                // Code 3 reads rates from XLXSBJDYZZ3, chosen by quantity tier only, with two
                // optional keys: CPYT from XLXHB and DYDJFL, the voltage class from XLDYDJB. Four
                // joins, a to d, cover each combination of those keys being blank or set. No
                // voltage range is checked in this branch.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,");
                    // The most specific row wins: d (CPYT and DYDJFL) over c (CPYT) over b
                    // (DYDJFL) over a (neither). With no match the value is 0.0.
                    SQL.Add("        (case when isnull(d.YZID,' ')<>' ' then isnull(d.YZZ,0)when isnull(c.YZID,' ')<>' ' then isnull(c.YZZ,0)");
                    SQL.Add("              when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0)when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                    SQL.Add("              else 0.0 end)");
                    // Three 0/1 multipliers zero the value when the product is listed in
                    // XLXSBJDYZZ3BSY1 by CPYT, in XLXSBJDYZZ3BSY2 by exact model, spec, XLBZID and
                    // DYDJID, or in XLXSBJDYZZ3BSY3 by XLJBXHID.
                    SQL.Add("        *(case when isnull(XLXSBJDYZZ3BSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZ3BSY2_XLXHID, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZ3BSY3_XLJBXHID, ' ')=' ' then 1.0 else 0.0 end) as YZZ");
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,' ' as XLXSBJDMX_XLYSID,");
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(d.YZID,' ')<>' ' then isnull(d.YZZ,0) when isnull(c.YZID,' ')<>' ' then isnull(c.YZZ,0)");
                            SQL.Add("                when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                            SQL.Add("                else 0.0 end)");
                            SQL.Add("*(case when isnull(XLXSBJDYZZ3BSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZ3BSY2_XLXHID, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZ3BSY3_XLJBXHID, ' ')=' ' then 1.0 else 0.0 end) as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");
                SQL.Add("        left join ");
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ')as DYDJID,");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                  else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米') then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                  else XLXSBJDMX_BJSL end) as sumBJSL");
                }
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add("               where XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' ')");
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ')");
                SQL.Add("        left join XLXHB on XLXHB_XLXHID=XLXHID ");
                // XLDYDJB supplies XLDYDJB_DYDJFL for the product's voltage grade, which joins b
                // and d match on.
                SQL.Add("        left join XLDYDJB on XLDYDJB_DYDJID=DYDJID");
                SQL.Add("        left join XLXSBJDYZZ3BSY1 on XLXSBJDYZZ3BSY1_CPYT= isnull(XLXHB_CPYT,' ')");
                // The unqualified XLXSBJDMX_ columns resolve to tmp. All four keys must be equal
                // for this exclusion to apply, so a detail with a null DYDJID never matches it.
                SQL.Add("        left join XLXSBJDYZZ3BSY2 on XLXSBJDYZZ3BSY2_XLXHID= XLXSBJDMX_XLXHID and XLXSBJDYZZ3BSY2_XLGGID= XLXSBJDMX_XLGGID and XLXSBJDYZZ3BSY2_XLBZID= XLXSBJDMX_XLBZID and XLXSBJDYZZ3BSY2_DYDJID= XLXSBJDMX_DYDJID ");
                SQL.Add("        left join XLXSBJDYZZ3BSY3 on XLXSBJDYZZ3BSY3_XLJBXHID= isnull(XLXHB_XLJBXHID,' ')");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZ3_CPYT as CPYT,XLXSBJDYZZ3_DYDJFL as DYDJFL,XLXSBJDYZZ3_YZID as YZID,XLXSBJDYZZ3_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZ3_BJSLXX,XLXSBJDYZZ3_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZ3,XLXSTZYZ");
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ3_YZID");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("      and XLXSBJDYZZ3_YZID='" + sYZID + "'");
                // a keeps only rows with both CPYT and DYDJFL blank, and it joins on the quantity
                // tier alone.
                SQL.Add("                    and XLXSBJDYZZ3_CPYT=' ' and XLXSBJDYZZ3_DYDJFL=' '");
                SQL.Add("                 )a on ");
                SQL.Add("                       a.XLXSBJDYZZ3_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and((a.XLXSBJDYZZ3_BJSLSX<>0 and a.XLXSBJDYZZ3_BJSLSX>BJD.sumBJSL)or a.XLXSBJDYZZ3_BJSLSX=0) ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZ3_CPYT as CPYT,XLXSBJDYZZ3_DYDJFL as DYDJFL,XLXSBJDYZZ3_YZID as YZID,XLXSBJDYZZ3_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZ3_BJSLXX,XLXSBJDYZZ3_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZ3,XLXSTZYZ");
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ3_YZID");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("      and XLXSBJDYZZ3_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZ3_CPYT=' ' and XLXSBJDYZZ3_DYDJFL<>' '");
                // b matches the product's voltage class, and its CPYT must be blank.
                SQL.Add("                )b on b.DYDJFL=XLDYDJB_DYDJFL");
                SQL.Add("                      and b.XLXSBJDYZZ3_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                      and((b.XLXSBJDYZZ3_BJSLSX<>0 and b.XLXSBJDYZZ3_BJSLSX>BJD.sumBJSL)or b.XLXSBJDYZZ3_BJSLSX=0)");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZ3_CPYT as CPYT,XLXSBJDYZZ3_DYDJFL as DYDJFL,XLXSBJDYZZ3_YZID as YZID,XLXSBJDYZZ3_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZ3_BJSLXX,XLXSBJDYZZ3_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZ3,XLXSTZYZ");
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ3_YZID");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("      and XLXSBJDYZZ3_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZ3_CPYT<>' ' and XLXSBJDYZZ3_DYDJFL=' '");
                // c matches the model's CPYT, and its DYDJFL must be blank.
                SQL.Add("                )c on c.CPYT=XLXHB_CPYT");
                SQL.Add("                      and c.XLXSBJDYZZ3_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                      and((c.XLXSBJDYZZ3_BJSLSX<>0 and c.XLXSBJDYZZ3_BJSLSX>BJD.sumBJSL)or c.XLXSBJDYZZ3_BJSLSX=0)");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZ3_CPYT as CPYT,XLXSBJDYZZ3_DYDJFL as DYDJFL,XLXSBJDYZZ3_YZID as YZID,XLXSBJDYZZ3_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZ3_BJSLXX,XLXSBJDYZZ3_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZ3,XLXSTZYZ");
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ3_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ3_YZID");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("      and XLXSBJDYZZ3_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZ3_CPYT<>' ' and XLXSBJDYZZ3_DYDJFL<>' '");
                // d needs both the CPYT and the voltage class to match.
                SQL.Add("                )d on d.CPYT=XLXHB_CPYT and d.DYDJFL=XLDYDJB_DYDJFL");
                SQL.Add("                      and d.XLXSBJDYZZ3_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                      and((d.XLXSBJDYZZ3_BJSLSX<>0 and d.XLXSBJDYZZ3_BJSLSX>BJD.sumBJSL)or d.XLXSBJDYZZ3_BJSLSX=0)");
                SQL.Add("        where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("          and (case when isnull(d.YZID,' ')<>' ' then isnull(d.YZZ,0)when isnull(c.YZID,' ')<>' ' then isnull(c.YZZ,0)");
                SQL.Add("                    when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0)when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                SQL.Add("               else 0.0 end)");
                // A row is reported when the recomputed value, after all three multipliers,
                // differs from the stored value.
                SQL.Add("*(case when isnull(XLXSBJDYZZ3BSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZ3BSY2_XLXHID, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZ3BSY3_XLJBXHID, ' ')=' ' then 1.0 else 0.0 end)<>XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "");
                SQL.Add("          and BJD.sumYZZ > 0 ");
            }
            #endregion
            #region XLXSBJDYZZ6
            else if (sTJYS.Equals("6"))
            {
                // Code 6 uses a single rate lookup by quantity tier from XLXSBJDYZZ6 and spreads
                // the rate over the product's total quantity as a percentage.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,");
                    // The expected value is YZZ*100/sumBJSL. For example, YZZ 50 over a sumBJSL of
                    // 2500 gives 2.0. Without a matching rate the value is 0.0.
                    SQL.Add("        (case when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)*100.0/BJD.sumBJSL");
                    SQL.Add("              else 0.0 end) as YZZ");
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,' ' as XLXSBJDMX_XLYSID,");
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)*100.0/BJD.sumBJSL");
                            SQL.Add("  else 0.0 end) as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");
                SQL.Add("        left join ");
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ')as DYDJID,");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                  else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米') then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                  else XLXSBJDMX_BJSL end) as sumBJSL");
                }
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add(" where XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                // Zero-quantity rows are left out of the total because the total later becomes a
                // divisor.
                SQL.Add("                 and XLXSBJDMX_BJSL<>0");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' ')");
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ')");
                SQL.Add("        left join");
                SQL.Add("                (");
                // These rate rows have no product, voltage or spec keys, so each product of the
                // quote is priced by the tier its own total falls in.
                SQL.Add("                 select XLXSBJDYZZ6_YZID as YZID,XLXSBJDYZZ6_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZ6_BJSLXX,XLXSBJDYZZ6_BJSLSX");//要知道该载荷从那个档次开始生效
                SQL.Add("                   from XLXSBJDYZZ6,XLXSTZYZ");
                SQL.Add("                  where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSBJDYZZ6_JGBID=XLXSTZYZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ6_YZID");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                SQL.Add("      and XLXSBJDYZZ6_YZID='" + sYZID + "'");
                SQL.Add("                 ) a on ");
                SQL.Add("                       a.XLXSBJDYZZ6_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((a.XLXSBJDYZZ6_BJSLSX<>0 and a.XLXSBJDYZZ6_BJSLSX>BJD.sumBJSL) or a.XLXSBJDYZZ6_BJSLSX=0) ");
                SQL.Add(" where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                // Both sides go through the same RoundFix(...,6) call before the comparison, so
                // the computed percentage and the stored value are treated alike.
                SQL.Add("          and (case when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)*100.0/BJD.sumBJSL,6)");
                SQL.Add(" else 0.0 end)<>RoundFix(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ",6)");
                SQL.Add("          and BJD.sumYZZ > 0 ");

            }
            #endregion
            #region XLXSBJDYZZE
            else if (sTJYS.Equals("E"))
            {
                // Code E reads rates from XLXSBJDYZZE, keyed by model and voltage grade. It
                // chooses a row both by the product's quantity tier and by a DTJM1 value taken
                // from the spec's XLDTJMZHB row.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,");
                    // The precedence is c (model and grade) over b (model only) over a (generic).
                    // With no match the value is 0.0.
                    SQL.Add("        (case when isnull(c.YZID,' ')<>' ' then isnull(c.YZZ,0) when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                    SQL.Add("              else 0.0 end)");
                    // The value is zeroed when the product's CPYT is listed in XLXSBJDYZZEBSY1 or
                    // its XLJBXHID is listed in XLXSBJDYZZEBSY2.
                    SQL.Add("        *(case when isnull(XLXSBJDYZZEBSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZEBSY2_XLJBXHID, ' ')=' ' then 1.0 else 0.0 end) as YZZ ");
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,' ' as XLXSBJDMX_XLYSID,");
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(c.YZID,' ')<>' ' then isnull(c.YZZ,0) when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                            SQL.Add("                else 0.0 end) ");
                            SQL.Add("        *(case when isnull(XLXSBJDYZZEBSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZEBSY2_XLJBXHID, ' ')=' ' then 1.0 else 0.0 end) as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");
                SQL.Add("        left join ");
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ') as DYDJID,");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米')then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add(" where XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' ')");
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ')");

                // XLXHB is joined here on BJD's uppercased model ID, whereas branches F and H use
                // tmp's model ID as stored.
                SQL.Add("         left join XLXHB on XLXHB_XLXHID=BJD.XLXHID ");
                SQL.Add("         left join XLXSBJDYZZEBSY1 on XLXSBJDYZZEBSY1_CPYT= isnull(XLXHB_CPYT,' ')");
                SQL.Add("         left join XLXSBJDYZZEBSY2 on XLXSBJDYZZEBSY2_XLJBXHID= isnull(XLXHB_XLJBXHID,' ')");

                // The spec ID is mapped through XLXSBJXLGGTHB to XLGGIDCH, then to the XLGGB row
                // with the model's XLGGJDGZ (or '0' when absent), then to XLDTJMZHB for DTJM1. A
                // break anywhere in this chain leaves DTJM1 null, and the range tests below treat
                // it as 0.
                SQL.Add("         left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                SQL.Add("         left join XLGGB on XLGGB_XLGGID =  XLXSBJXLGGTHB_XLGGIDCH and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                SQL.Add("         left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZE_XLXHID,XLXSBJDYZZE_DYDJID,XLXSBJDYZZE_YZID as YZID,XLXSBJDYZZE_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZE_ZXJMXX,XLXSBJDYZZE_ZXJMSX,XLXSBJDYZZE_BJSLXX,XLXSBJDYZZE_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZE");
                // The XLXSTZYZ check is an EXISTS here rather than a join as in branches 2 and 3,
                // so several matching configuration rows do not repeat a rate row.
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZE_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZE_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZE_YZID)");
                SQL.Add("      and XLXSBJDYZZE_YZID='" + sYZID + "'");
                // a is the generic row, with blank model and grade.
                SQL.Add("                    and XLXSBJDYZZE_XLXHID=' ' and XLXSBJDYZZE_DYDJID=' '");
                SQL.Add("                 ) a on ");
                // The DTJM1 window includes both bounds (the upper test is >=), and an upper bound
                // of 0 means open; the quantity tier keeps its exclusive upper bound. With DTJM1 =
                // 120, a row from 95 to 120 matches.
                SQL.Add("                       a.XLXSBJDYZZE_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((a.XLXSBJDYZZE_ZXJMSX<>0 and a.XLXSBJDYZZE_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or a.XLXSBJDYZZE_ZXJMSX=0) ");
                SQL.Add("                       and a.XLXSBJDYZZE_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((a.XLXSBJDYZZE_BJSLSX<>0 and a.XLXSBJDYZZE_BJSLSX>BJD.sumBJSL) or a.XLXSBJDYZZE_BJSLSX=0) ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZE_XLXHID,XLXSBJDYZZE_DYDJID,XLXSBJDYZZE_YZID as YZID,XLXSBJDYZZE_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZE_ZXJMXX,XLXSBJDYZZE_ZXJMSX,XLXSBJDYZZE_BJSLXX,XLXSBJDYZZE_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZE");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZE_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZE_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZE_YZID)");
                SQL.Add("      and XLXSBJDYZZE_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZE_XLXHID<>' ' and XLXSBJDYZZE_DYDJID=' '");

                // b matches the uppercased model ID and must have a blank grade.
                SQL.Add("                 ) b on b.XLXSBJDYZZE_XLXHID = XLXHID ");
                SQL.Add("                       and b.XLXSBJDYZZE_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((b.XLXSBJDYZZE_ZXJMSX<>0 and b.XLXSBJDYZZE_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or b.XLXSBJDYZZE_ZXJMSX=0) ");
                SQL.Add("                       and b.XLXSBJDYZZE_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((b.XLXSBJDYZZE_BJSLSX<>0 and b.XLXSBJDYZZE_BJSLSX>BJD.sumBJSL) or b.XLXSBJDYZZE_BJSLSX=0) ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZE_XLXHID,XLXSBJDYZZE_DYDJID,XLXSBJDYZZE_YZID as YZID,XLXSBJDYZZE_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZE_ZXJMXX,XLXSBJDYZZE_ZXJMSX,XLXSBJDYZZE_BJSLXX,XLXSBJDYZZE_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZE");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZE_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZE_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZE_YZID)");
                SQL.Add("      and XLXSBJDYZZE_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZE_XLXHID<>' ' and XLXSBJDYZZE_DYDJID<>' '");
                // c matches both the model and the product's voltage grade.
                SQL.Add("                ) c on c.XLXSBJDYZZE_XLXHID=XLXHID and c.XLXSBJDYZZE_DYDJID = DYDJID");
                SQL.Add("                      and c.XLXSBJDYZZE_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((c.XLXSBJDYZZE_ZXJMSX<>0 and c.XLXSBJDYZZE_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or c.XLXSBJDYZZE_ZXJMSX=0) ");
                SQL.Add("                      and c.XLXSBJDYZZE_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                      and ((c.XLXSBJDYZZE_BJSLSX<>0 and c.XLXSBJDYZZE_BJSLSX>BJD.sumBJSL) or c.XLXSBJDYZZE_BJSLSX=0)");
                SQL.Add("  where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("          and (case when isnull(c.YZID,' ')<>' ' then isnull(c.YZZ,0) when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                SQL.Add("           else 0.0 end)");
                // A row is reported when the recomputed value, after both multipliers, differs
                // from the stored one.
                SQL.Add("*(case when isnull(XLXSBJDYZZEBSY1_CPYT, ' ')=' ' then 1.0 else 0.0 end)*(case when isnull(XLXSBJDYZZEBSY2_XLJBXHID, ' ')=' ' then 1.0 else 0.0 end)<>XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "");
                SQL.Add("          and BJD.sumYZZ > 0 ");
            }
            #endregion
            #region XLXSBJDYZZG
            else if (sTJYS.Equals("G"))
            {
                // Code G reads rates from XLXSBJDYZZG that must match the product's voltage grade
                // and the spec's XXJGID, plus the DTJM1 and quantity ranges. A row with the
                // model's DTCLID overrides one with a blank DTCLID, and no exclusion tables apply.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,");
                    // b (model DTCLID) comes before a (blank DTCLID). With no match the value is
                    // 0.0.
                    SQL.Add("        (case  when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                    SQL.Add("              else 0.0 end) as YZZ");
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,' ' as XLXSBJDMX_XLYSID,");
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                            SQL.Add("                else 0.0 end) ");
                            SQL.Add("      as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");
                SQL.Add("        left join ");
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ') as DYDJID,");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米')then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add(" where XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' ')");
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ')");

                // Uses the same XLXHB and spec chain as branch E; here the chain also supplies
                // XLGGB_XXJGID for the rate joins.
                SQL.Add("         left join XLXHB on XLXHB_XLXHID=BJD.XLXHID ");
                SQL.Add("         left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                SQL.Add("         left join XLGGB on XLGGB_XLGGID =  XLXSBJXLGGTHB_XLGGIDCH and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                SQL.Add("         left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZG_DTCLID,XLXSBJDYZZG_XXJGID,XLXSBJDYZZG_DYDJID,XLXSBJDYZZG_YZID as YZID,XLXSBJDYZZG_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZG_ZXJMXX,XLXSBJDYZZG_ZXJMSX,XLXSBJDYZZG_BJSLXX,XLXSBJDYZZG_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZG");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZG_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZG_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZG_YZID)");
                SQL.Add("      and XLXSBJDYZZG_YZID='" + sYZID + "'");
                // a keeps rows with a blank DTCLID.
                SQL.Add("                    and XLXSBJDYZZG_DTCLID=' '  ");
                SQL.Add("                 ) a on ");
                SQL.Add("                       a.XLXSBJDYZZG_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((a.XLXSBJDYZZG_ZXJMSX<>0 and a.XLXSBJDYZZG_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or a.XLXSBJDYZZG_ZXJMSX=0) ");
                SQL.Add("                       and a.XLXSBJDYZZG_BJSLXX<=BJD.sumBJSL");
                // Besides the ranges, a must match the detail's DYDJID (blank if null) and the
                // spec's XXJGID. A spec with no XLGGB row has a null XXJGID, so it matches nothing
                // here.
                SQL.Add("                       and ((a.XLXSBJDYZZG_BJSLSX<>0 and a.XLXSBJDYZZG_BJSLSX>BJD.sumBJSL) or a.XLXSBJDYZZG_BJSLSX=0) and a.XLXSBJDYZZG_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') and a.XLXSBJDYZZG_XXJGID=XLGGB_XXJGID  ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZG_DTCLID,XLXSBJDYZZG_XXJGID,XLXSBJDYZZG_DYDJID,XLXSBJDYZZG_YZID as YZID,XLXSBJDYZZG_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZG_ZXJMXX,XLXSBJDYZZG_ZXJMSX,XLXSBJDYZZG_BJSLXX,XLXSBJDYZZG_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZG");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZG_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZG_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZG_YZID)");
                SQL.Add("      and XLXSBJDYZZG_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZG_DTCLID<>' '  ");
                // b must match the model's DTCLID, so a model without an XLXHB row or DTCLID gets
                // no b row.
                SQL.Add("                 ) b on   b.XLXSBJDYZZG_DTCLID=XLXHB_DTCLID and    ");
                SQL.Add("                       b.XLXSBJDYZZG_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((b.XLXSBJDYZZG_ZXJMSX<>0 and b.XLXSBJDYZZG_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or b.XLXSBJDYZZG_ZXJMSX=0) ");
                SQL.Add("                       and b.XLXSBJDYZZG_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((b.XLXSBJDYZZG_BJSLSX<>0 and b.XLXSBJDYZZG_BJSLSX>BJD.sumBJSL) or b.XLXSBJDYZZG_BJSLSX=0) and b.XLXSBJDYZZG_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') and b.XLXSBJDYZZG_XXJGID=XLGGB_XXJGID  ");
                SQL.Add("  where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("          and (case when  isnull(b.YZID,' ')<>' ' then isnull(b.YZZ,0) when isnull(a.YZID,' ')<>' ' then isnull(a.YZZ,0)");
                SQL.Add("           else 0.0 end)");
                // The raw expected value, without any multiplier, is compared with the stored one.
                SQL.Add(" <>XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "");
                SQL.Add("          and BJD.sumYZZ > 0 ");
            }
            #endregion
            #region XLXSBJDYZZF
            else if (sTJYS.Equals("F"))
            {
                // Code F divides a total from XLXSBJDYZZF by the product's total quantity to get a
                // per-unit value. The stored value, kept per detail row, is converted according to
                // that row's own unit before the comparison.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    // selectBJDXH also returns the detail's own unit, because the stored value is
                    // compared in terms of that unit.
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,tmp.XLXSBJDMX_JLDW AS XLXSBJDMX_JLDW,");
                    // The expected value is RoundFix(YZZ/sumBJSL, 6), with b taking precedence
                    // over a. With no match the value is 0.0.
                    SQL.Add("        (case when isnull(b.YZID,' ')<>' ' then RoundFix(isnull(b.YZZ,0)/BJD.sumBJSL,6) when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)/BJD.sumBJSL,6)");
                    SQL.Add("              else 0.0 end) as YZZ");
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,' ' as XLXSBJDMX_XLYSID,");
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(b.YZID,' ')<>' ' then RoundFix(isnull(b.YZZ,0)/BJD.sumBJSL,6) when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)/BJD.sumBJSL,6)");
                            SQL.Add("                else 0.0 end) as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");

                SQL.Add("        left join ");
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ') as DYDJID,");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米')then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add(" where XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                // Zero quantities are excluded because the total divides YZZ.
                SQL.Add("                 and XLXSBJDMX_BJSL<>0");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' ')");
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ')");

                SQL.Add("  left join XLXHB on  XLXHB_XLXHID=tmp.XLXSBJDMX_XLXHID ");
                // XLGGB is looked up directly by the spec ID, with each '*' replaced by '×',
                // instead of through the XLXSBJXLGGTHB mapping used in E and G.
                SQL.Add("  left join XLGGB on  XLGGB_XLGGID =  replace(tmp.XLXSBJDMX_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");

                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZF_DYDJID,XLXSBJDYZZF_YZID as YZID,XLXSBJDYZZF_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZF_XXJGID,XLXSBJDYZZF_DTCLID,XLXSBJDYZZF_BJSLXX,XLXSBJDYZZF_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZF");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZF_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZF_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZF_YZID)");
                SQL.Add("      and XLXSBJDYZZF_YZID='" + sYZID + "'");
                // a takes rows with a blank XXJGID and a set DYDJID.
                SQL.Add("                    and XLXSBJDYZZF_XXJGID=' ' and XLXSBJDYZZF_DYDJID<>' '");
                // a matches the product's voltage grade and the model's DTCLID. With no XLXHB row,
                // DTCLID is null and nothing matches.
                SQL.Add("                 ) a on a.XLXSBJDYZZF_DYDJID = DYDJID AND a.XLXSBJDYZZF_DTCLID = XLXHB_DTCLID ");
                SQL.Add("                       and a.XLXSBJDYZZF_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((a.XLXSBJDYZZF_BJSLSX<>0 and a.XLXSBJDYZZF_BJSLSX>BJD.sumBJSL) or a.XLXSBJDYZZF_BJSLSX=0) ");

                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZF_DYDJID,XLXSBJDYZZF_YZID as YZID,XLXSBJDYZZF_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZF_XXJGID,XLXSBJDYZZF_DTCLID,XLXSBJDYZZF_BJSLXX,XLXSBJDYZZF_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZF");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZF_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZF_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZF_YZID)");
                SQL.Add("      and XLXSBJDYZZF_YZID='" + sYZID + "'");
                SQL.Add("                    and XLXSBJDYZZF_XXJGID<>' ' and XLXSBJDYZZF_DYDJID<>' '");
                // b also matches the spec's XXJGID, which makes it the more specific row.
                SQL.Add("                ) b on b.XLXSBJDYZZF_XXJGID=XLGGB_XXJGID and b.XLXSBJDYZZF_DYDJID = DYDJID AND b.XLXSBJDYZZF_DTCLID = XLXHB_DTCLID ");
                SQL.Add("                      and b.XLXSBJDYZZF_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                      and ((b.XLXSBJDYZZF_BJSLSX<>0 and b.XLXSBJDYZZF_BJSLSX>BJD.sumBJSL) or b.XLXSBJDYZZF_BJSLSX=0)");
                SQL.Add("  where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                // The left side repeats the per-unit formula; the unqualified sumBJSL is BJD's
                // column.
                SQL.Add("          and (case when isnull(b.YZID,' ')<>' ' then RoundFix(isnull(b.YZZ,0)/sumBJSL,6) when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)/sumBJSL,6) ");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    // In metre mode, the stored value on a Km or 千米 row is multiplied by 0.001, on
                    // a dictionary-unit row it is divided by k, and on other rows it is kept as
                    // stored. Example: YZZ 100 over 2500 gives 0.04, and a Km row storing 40 gives
                    // 0.001*40 = 0.04, so it is not reported.
                    SQL.Add(" else 0.0 end)<> (case when tmp.XLXSBJDMX_JLDW in('Km','千米') then RoundFix(0.001*XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ",6) ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when tmp.XLXSBJDMX_JLDW='" + strTMPMXDW + "' then RoundFix(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "/" + dcLenJLDWTD[strTMPMXDW] + ",6) ");
                    SQL.Add(" else XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + " end) ");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    // Kilometre mode does the reverse: an M or 米 row's stored value is multiplied
                    // by 1000, and a dictionary-unit row's by 1000/k.
                    SQL.Add(" else 0.0 end)<> (case when tmp.XLXSBJDMX_JLDW in('M','米') then RoundFix(" + 1000 + "*XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ",6) ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when tmp.XLXSBJDMX_JLDW='" + strTMPMXDW + "' then RoundFix(" + 1000 + "*XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "/" + dcLenJLDWTD[strTMPMXDW] + ",6) ");
                    SQL.Add(" else XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + " end) ");
                }
                SQL.Add("          and BJD.sumYZZ > 0 ");
            }
            #endregion
            #region XLXSBJDYZZH
            else if (sTJYS.Equals("H"))
            {
                // Code H works like F, dividing a total by the quantity to get a per-unit value.
                // Its rates are keyed on model, voltage grade and XLYSID with a DTJM1 range, and
                // quantities are also totalled per XLYSID.
                if (useFor.Equals("exists"))
                {
                    SQL.Add("      select top 1 tmp.XLXSBJDMX_XH");//该处用于判断
                }
                else if (useFor.Equals("selectBJDXH"))
                {
                    SQL.Add(" select tmp.XLXSBJDMX_XH as BJDXH,tmp.XLXSBJDMX_JLDW AS XLXSBJDMX_JLDW,");
                    // This branch tests the most specific row first: a (grade and XLYSID) over b
                    // (XLYSID) over c (grade) over d (model only). With no match the value is 0.0.
                    SQL.Add("        (case when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)/BJD.sumBJSL,6) when isnull(b.YZID,' ')<>' ' then RoundFix(isnull(b.YZZ,0)/BJD.sumBJSL,6) ");
                    SQL.Add("        when isnull(c.YZID,' ')<>' ' then RoundFix(isnull(c.YZZ,0)/BJD.sumBJSL,6) when isnull(d.YZID,' ')<>' ' then RoundFix(isnull(d.YZZ,0)/BJD.sumBJSL,6) ");
                    SQL.Add("              else 0.0 end) as YZZ");//该处用于查询
                }
                else if (useFor.Equals("selectBJCP"))
                {
                    // Unlike the other branches, the detail's real XLYSID is output here instead
                    // of a blank.
                    SQL.Add("      select distinct upper(tmp.XLXSBJDMX_XLXHID) as XLXHID,tmp.XLXSBJDMX_XLGGID as XLGGID,tmp.XLXSBJDMX_XLBZID as XLBZID,isnull(tmp.XLXSBJDMX_DYDJID,' ') as DYDJID,XLXSBJDMX_XLYSID,");
                    for (int i = 1; i <= 20; i++)
                    {
                        if (sYZID.Equals("BJ" + i.ToString().PadLeft(2, '0')))
                        {
                            SQL.Add("          (case when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)/BJD.sumBJSL,6) when isnull(b.YZID,' ')<>' ' then RoundFix(isnull(b.YZZ,0)/BJD.sumBJSL,6) ");
                            SQL.Add("          when isnull(c.YZID,' ')<>' ' then RoundFix(isnull(c.YZZ,0)/BJD.sumBJSL,6) when isnull(d.YZID,' ')<>' ' then RoundFix(isnull(d.YZZ,0)/BJD.sumBJSL,6) ");
                            SQL.Add("                else 0.0 end) as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                        }
                        else
                            SQL.Add("  0.0 as YZZ" + i.ToString().PadLeft(2, '0') + ",");
                    }
                    SQL.Add("     BJD.sumBJSL,'" + sBJU003 + "' as JLDW,'" + sYZID + "' as YZID ");
                }
                SQL.Add("        from XLXSBJDMX tmp");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID=tmp.XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH=tmp.XLXSBJDMX_XH");

                SQL.Add("        left join ");
                // BJD also groups by XLYSID, so the same product under two XLYSID values gets two
                // separate totals, which may fall in different tiers.
                SQL.Add("             (select XLXSBJDMX_BJDID as BJDID,upper(XLXSBJDMX_XLXHID)as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,isnull(XLXSBJDMX_DYDJID,' ') as DYDJID,XLXSBJDMX_XLYSID as XLYSID,");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('Km','千米')then " + 1000 + "*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then " + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add("                 sum(case when XLXSBJDMX_JLDW in('M','米')then 0.001*XLXSBJDMX_BJSL ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when XLXSBJDMX_JLDW='" + strTMPMXDW + "' then 0.001*" + dcLenJLDWTD[strTMPMXDW] + "*XLXSBJDMX_BJSL ");
                    SQL.Add("                     else XLXSBJDMX_BJSL end)as sumBJSL");
                }
                SQL.Add("   ,sum(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ") as sumYZZ");
                SQL.Add("                from XLXSBJDMX");
                SQL.Add("        left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID= XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH= XLXSBJDMX_XH ");
                SQL.Add(" where XLXSBJDMX_BJDID='" + sBJDID + "'");
                SQL.Add("                 and (XLXSBJDMX_JLDW in('Km','M','千米','米')");
                foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                    SQL.Add("          or XLXSBJDMX_JLDW='" + strTMPMXDW + "'");
                SQL.Add("                      )");
                // Zero quantities are excluded because each total later divides YZZ.
                SQL.Add("                 and XLXSBJDMX_BJSL<>0");
                SQL.Add("               group by XLXSBJDMX_BJDID,upper(XLXSBJDMX_XLXHID),XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,isnull(XLXSBJDMX_DYDJID,' '),XLXSBJDMX_XLYSID");
                // Each detail row joins the total for its own XLYSID.
                SQL.Add("              )BJD on BJD.XLXHID=upper(tmp.XLXSBJDMX_XLXHID) and BJD.XLGGID=tmp.XLXSBJDMX_XLGGID and BJD.XLBZID=tmp.XLXSBJDMX_XLBZID and BJD.DYDJID=isnull(tmp.XLXSBJDMX_DYDJID,' ') and BJD.XLYSID=tmp.XLXSBJDMX_XLYSID  ");

                SQL.Add("  left join XLXHB on  XLXHB_XLXHID=tmp.XLXSBJDMX_XLXHID ");
                // The spec lookup is the same as in F, followed by XLDTJMZHB for the DTJM1 used in
                // every rate join.
                SQL.Add("  left join XLGGB on  XLGGB_XLGGID =  replace(tmp.XLXSBJDMX_XLGGID , '*','×') and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0') ");
                SQL.Add("         left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZH_XLXHID,XLXSBJDYZZH_DYDJID,XLXSBJDYZZH_XLYSID,XLXSBJDYZZH_YZID as YZID,XLXSBJDYZZH_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZH_ZXJMXX,XLXSBJDYZZH_ZXJMSX,XLXSBJDYZZH_BJSLXX,XLXSBJDYZZH_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZH");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZH_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZH_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZH_YZID)");
                SQL.Add("      and XLXSBJDYZZH_YZID='" + sYZID + "'");
                // a requires both grade and XLYSID to be set. isnull counts null keys as blank
                // when rows are sorted into a to d.
                SQL.Add("                    and isnull(XLXSBJDYZZH_DYDJID,' ') <> ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') <> ' ' ");
                SQL.Add("                 ) a on a.XLXSBJDYZZH_XLXHID = XLXHID and a.XLXSBJDYZZH_DYDJID = DYDJID and a.XLXSBJDYZZH_XLYSID = XLYSID ");
                SQL.Add("                       and a.XLXSBJDYZZH_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((a.XLXSBJDYZZH_ZXJMSX<>0 and a.XLXSBJDYZZH_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or a.XLXSBJDYZZH_ZXJMSX=0) ");
                SQL.Add("                       and a.XLXSBJDYZZH_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((a.XLXSBJDYZZH_BJSLSX<>0 and a.XLXSBJDYZZH_BJSLSX>BJD.sumBJSL) or a.XLXSBJDYZZH_BJSLSX=0) ");

                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZH_XLXHID,XLXSBJDYZZH_DYDJID,XLXSBJDYZZH_XLYSID,XLXSBJDYZZH_YZID as YZID,XLXSBJDYZZH_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZH_ZXJMXX,XLXSBJDYZZH_ZXJMSX,XLXSBJDYZZH_BJSLXX,XLXSBJDYZZH_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZH");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZH_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZH_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZH_YZID)");
                SQL.Add("      and XLXSBJDYZZH_YZID='" + sYZID + "'");
                // b requires XLYSID to be set and the grade to be blank.
                SQL.Add("                    and isnull(XLXSBJDYZZH_DYDJID,' ') = ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') <> ' '  ");
                SQL.Add("                 ) b on b.XLXSBJDYZZH_XLXHID = XLXHID and b.XLXSBJDYZZH_XLYSID = XLYSID ");
                SQL.Add("                       and b.XLXSBJDYZZH_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((b.XLXSBJDYZZH_ZXJMSX<>0 and b.XLXSBJDYZZH_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or b.XLXSBJDYZZH_ZXJMSX=0) ");
                SQL.Add("                       and b.XLXSBJDYZZH_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((b.XLXSBJDYZZH_BJSLSX<>0 and b.XLXSBJDYZZH_BJSLSX>BJD.sumBJSL) or b.XLXSBJDYZZH_BJSLSX=0) ");

                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZH_XLXHID,XLXSBJDYZZH_DYDJID,XLXSBJDYZZH_XLYSID,XLXSBJDYZZH_YZID as YZID,XLXSBJDYZZH_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZH_ZXJMXX,XLXSBJDYZZH_ZXJMSX,XLXSBJDYZZH_BJSLXX,XLXSBJDYZZH_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZH");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZH_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZH_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZH_YZID)");
                SQL.Add("      and XLXSBJDYZZH_YZID='" + sYZID + "'");
                // c requires the grade to be set and XLYSID to be blank.
                SQL.Add("                    and isnull(XLXSBJDYZZH_DYDJID,' ') <> ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') = ' ' ");
                SQL.Add("                 ) c on c.XLXSBJDYZZH_XLXHID = XLXHID and c.XLXSBJDYZZH_DYDJID = DYDJID ");
                SQL.Add("                       and c.XLXSBJDYZZH_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((c.XLXSBJDYZZH_ZXJMSX<>0 and c.XLXSBJDYZZH_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or c.XLXSBJDYZZH_ZXJMSX=0) ");
                SQL.Add("                       and c.XLXSBJDYZZH_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((c.XLXSBJDYZZH_BJSLSX<>0 and c.XLXSBJDYZZH_BJSLSX>BJD.sumBJSL) or c.XLXSBJDYZZH_BJSLSX=0) ");

                SQL.Add("        left join");
                SQL.Add("                (");
                SQL.Add("                 select XLXSBJDYZZH_XLXHID,XLXSBJDYZZH_DYDJID,XLXSBJDYZZH_XLYSID,XLXSBJDYZZH_YZID as YZID,XLXSBJDYZZH_YZZ as YZZ,");
                SQL.Add("                        XLXSBJDYZZH_ZXJMXX,XLXSBJDYZZH_ZXJMSX,XLXSBJDYZZH_BJSLXX,XLXSBJDYZZH_BJSLSX");
                SQL.Add("                   from XLXSBJDYZZH");
                SQL.Add("                  where exists(select 1 from XLXSTZYZ where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='" + sTJYS + "' and XLXSTZYZ_JGBID=XLXSBJDYZZH_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZH_YZID ) ");
                SQL.Add("      and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID='" + sBJFLID + "' and XLXSBJFLYZ_YZID=XLXSBJDYZZH_YZID)");
                SQL.Add("      and XLXSBJDYZZH_YZID='" + sYZID + "'");
                // d requires both keys to be blank, so it matches on model and ranges only.
                SQL.Add("                    and isnull(XLXSBJDYZZH_DYDJID,' ') = ' ' and isnull(XLXSBJDYZZH_XLYSID,' ') = ' ' ");
                SQL.Add("                 ) d on d.XLXSBJDYZZH_XLXHID = XLXHID ");
                SQL.Add("                       and d.XLXSBJDYZZH_ZXJMXX<=isnull(XLDTJMZHB_DTJM1,0) and ((d.XLXSBJDYZZH_ZXJMSX<>0 and d.XLXSBJDYZZH_ZXJMSX>=isnull(XLDTJMZHB_DTJM1,0)) or d.XLXSBJDYZZH_ZXJMSX=0) ");
                SQL.Add("                       and d.XLXSBJDYZZH_BJSLXX<=BJD.sumBJSL");
                SQL.Add("                       and ((d.XLXSBJDYZZH_BJSLSX<>0 and d.XLXSBJDYZZH_BJSLSX>BJD.sumBJSL) or d.XLXSBJDYZZH_BJSLSX=0) ");
                SQL.Add("  where tmp.XLXSBJDMX_BJDID='" + sBJDID + "'");
                // The expected value is the same as in the select list, and it is compared with
                // the stored value converted by unit as in branch F.
                SQL.Add("          and (case when isnull(a.YZID,' ')<>' ' then RoundFix(isnull(a.YZZ,0)/sumBJSL,6) when isnull(b.YZID,' ')<>' ' then RoundFix(isnull(b.YZZ,0)/sumBJSL,6) ");
                SQL.Add("          when isnull(c.YZID,' ')<>' ' then RoundFix(isnull(c.YZZ,0)/sumBJSL,6) when isnull(d.YZID,' ')<>' ' then RoundFix(isnull(d.YZZ,0)/sumBJSL,6) ");
                if (sTMP_BJSL_JLDW.Equals("M"))
                {
                    SQL.Add(" else 0.0 end)<> (case when tmp.XLXSBJDMX_JLDW in('Km','千米') then RoundFix(0.001*XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ",6) ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when tmp.XLXSBJDMX_JLDW='" + strTMPMXDW + "' then RoundFix(XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "/" + dcLenJLDWTD[strTMPMXDW] + ",6) ");
                    SQL.Add(" else XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + " end) ");
                }
                else if (sTMP_BJSL_JLDW.Equals("Km"))
                {
                    SQL.Add(" else 0.0 end)<> (case when tmp.XLXSBJDMX_JLDW in('M','米') then RoundFix(" + 1000 + "*XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + ",6) ");
                    foreach (string strTMPMXDW in dcLenJLDWTD.Keys)
                        SQL.Add(" when tmp.XLXSBJDMX_JLDW='" + strTMPMXDW + "' then RoundFix(" + 1000 + "*XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + "/" + dcLenJLDWTD[strTMPMXDW] + ",6) ");
                    SQL.Add(" else XLXSBJDYZZ0_YZZ" + sYZID.Replace("BJ", "") + " end) ");
                }
                SQL.Add("          and BJD.sumYZZ > 0 ");
            }
            #endregion
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a SQL string literal; null is
        /// returned as null. Example: a'b becomes a''b.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Removes every character outside ASCII letters, digits and underscore; null is returned
        /// as null. Example: "BJ 07;" becomes "BJ07", which then selects the YZZ07 columns.
        /// </summary>
        private static string SanitizeFactorId(string value)
        {
            return value == null ? null : Regex.Replace(value, @"[^0-9A-Za-z_]", "");
        }

    }
}
