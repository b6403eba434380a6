/*
 * Builds a quote's material-price snapshot in V_XLXSBJDCLHQ. It also supplies helpers for unit
 * names, cable-model lookups and Excel reading, plus comparers and plain property holders.
 * InsertBjdMaterialPrices first deletes the current user's rows for the quote and CLVID. It then
 * inserts through one of two SQL paths chosen by sBJDHQLY, and finally calls
 * InsertMaterialQuoteFromItem with the same quote, session and dates. Every statement reuses the
 * caller's SqlBuilder, which is cleared before each one. The public static unit lists and
 * coefficients are mutable class-level settings shared by all callers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Unit names are separated by the ideographic comma '、'; the weight list and the meter
        /// list below are each subsets of this list.
        /// </summary>
        public static string BaseUnitList = "M、KM、米、千米、KG、T、千克、公斤、吨";
        public static string sJCJLDWList_Weg = "KG、T、千克、公斤、吨";
        public static double ModifiedNum = 0.001;
        public static string MeterEquivalentUnits = "M、KM、米、千米";
        public static int CalcDecimalPlaces = 6;//计长系数小数位数

        /// <summary>
        /// 成交系数
        /// </summary>
        public static double ConversionCoefficient = 0.8;

        public static int JGBYZZDecimal = 3;

        /// <summary>
        /// 写入报价定材料中，并同时关联出来维护里的子材料
        /// </summary>
        /// <param name="sTBJCLID">铜材料ID</param>
        /// <param name="sLBJCLID">铝材料ID</param>
        /// <param name="fTJ">铜单价</param>
        /// <param name="fLJ">铝单价</param>
        public static void InsertBjdMaterialPrices(TDatabase dberp, SqlBuilder SQL, string sBJDHQLY, string sBJDID, string sWLVID, string sCLVID,
            CMISproSession tSession, string sBJRQ, bool bHSBZ, string sTBJCLID, string sLBJCLID, double fTJ, double fLJ,string sWHR,string sWHRID,string sJGBID)
        {
            // The precision is concatenated into the SQL text as the second RoundFix argument
            // rather than bound as a parameter, so every RoundFix in the statements below rounds
            // to the same number of places.
            string sBJCLDecimal = BJCLPriceDecimal.ToString().Trim();

            // Removes only the rows this session's RYID wrote for this quote and CLVID, so calling
            // the method again replaces that set instead of adding a second copy; other users'
            // rows for the same quote are kept.
            SQL.Clear();
            SQL.Add("delete from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pCLVID and V_XLXSBJDCLHQ_TZRYID=:pRYID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pCLVID").Value = sCLVID;
            SQL.ParamByName("pRYID").Value = tSession.RYID;
            dberp.ExecSQL(SQL);
            if (sBJDHQLY.Equals("2"))//报价单，材料行价格，则将材料维护中的子材料计算一遍加进来
            {
                SQL.Clear();
                SQL.Add(" insert into V_XLXSBJDCLHQ(V_XLXSBJDCLHQ_BJDID,V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF,");
                SQL.Add(" V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1, ");
                SQL.Add(" V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ)");

                // When bHSBZ is true, fTJ and fLJ are tax-inclusive and the tax-exclusive price is
                // derived by dividing by (1+ZZSL/100); for example, fTJ=113 with ZZSL=13 gives
                // CLJG 100 and HSJG 113.
                if (bHSBZ)
                {
                    SQL.Add("        select :pBJDID, BJCLID,");
                    // The CASE arms are tried in order: a row that is itself the copper or
                    // aluminium material takes the passed price; a row whose JGYBJCLID1 points at
                    // one takes that price scaled by XLXSCLHQ_JGBL1 plus the fee; any other row
                    // keeps its stored price.
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ/(1+ZZSL/100.0)");
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ/(1+ZZSL/100.0)");
                    // Example: pTJ=113, ZZSL=13, JGBL1=0.5, WSJGF=2 gives 113/1.13*0.5+2 = 52
                    // before rounding.
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ/(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ/(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    SQL.Add("                   else XLXSCLHQ_WSJG end," + sBJCLDecimal + ") as CLJG,");
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ");
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("                   else XLXSCLHQ_HSJG end," + sBJCLDecimal + ") as HSJG, ");
                    SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                    SQL.Add("          XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1, ");
                    SQL.Add("          :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ");
                    SQL.Add("         from XLXSCLHQ,");
                    SQL.Add("              (");
                    // Per material, this finds the latest start date on or before the quote date
                    // whose end date is on or after it or open. Materials with XLXSBJCL_TYBZ='Y'
                    // are skipped, and the outer query then takes the 'ZZZZZZZZ' row with that
                    // start date.
                    SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID1,XLXSBJCL_ZZSL as ZZSL,");
                    SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("                 from XLXSCLHQ");
                    SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                    SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    SQL.Add("               ) a");
                    SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                else
                {
                    // When bHSBZ is false, fTJ and fLJ are tax-exclusive, and the tax-inclusive
                    // column is derived by multiplying by (1+ZZSL/100).
                    SQL.Add("        select :pBJDID, BJCLID,");
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ");
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    SQL.Add("                   else XLXSCLHQ_WSJG end," + sBJCLDecimal + ") as CLJG, ");
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ*(1+ZZSL/100.0)");
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ*(1+ZZSL/100.0)");
                    // Example: pTJ=100, ZZSL=13, JGBL1=0.5, HSJGF=3 gives 100*1.13*0.5+3 = 59.5
                    // before rounding.
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ*(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ*(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("                   else XLXSCLHQ_HSJG end," + sBJCLDecimal + ") as HSJG, ");
                    SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                    SQL.Add("          XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1,");
                    SQL.Add("          :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ");
                    SQL.Add("         from XLXSCLHQ,");
                    SQL.Add("              (");
                    SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID1,XLXSBJCL_ZZSL as ZZSL,");
                    SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("                 from XLXSCLHQ");
                    SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                    SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    SQL.Add("               ) a");
                    SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }

                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pCLVID").Value = sCLVID;
                SQL.ParamByName("pRYID").Value = tSession.RYID;
                SQL.ParamByName("pRYGH").Value = tSession.UserId;
                SQL.ParamByName("pRYMC").Value = tSession.UserName;
                // The timestamp comes from the server clock, while pWHSJ below uses the local
                // DateTime.Now, so the two columns can differ.
                SQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                // Null material IDs are bound as empty strings so the parameter always carries a
                // value.
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID ?? string.Empty;
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID ?? string.Empty;
                SQL.ParamByName("pTJ").Value = fTJ;
                SQL.ParamByName("pLJ").Value = fLJ;
                dberp.ExecSQL(SQL);

            }
            else//报价单，材料价格版本，则直接挨个插入
            {
                SQL.Clear();
                SQL.Add(" insert into V_XLXSBJDCLHQ(V_XLXSBJDCLHQ_BJDID,V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF,");
                SQL.Add(" V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1, ");
                SQL.Add(" V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ)");
                // The result is a union of two row sets. One holds 'ZZZZZZZZ' rows valid on the
                // quote date, for materials not tied to this JGBID. The other holds rows priced
                // directly under pJGBID, for materials listed in XLXSJGBCLHQFD with MXBH 'JGB'.
                SQL.Add(" select :pBJDID,bjdclhq.BJCLID,RoundFix(bjdclhq.XLXSCLHQ_WSJG," + sBJCLDecimal + "),RoundFix(bjdclhq.XLXSCLHQ_HSJG," + sBJCLDecimal + "),bjdclhq.XLXSCLHQ_WSJGF,bjdclhq.XLXSCLHQ_HSJGF,");
                SQL.Add("        isnull(bjdclhq.XLXSCLHQ_JGYBJCLID1,' '),RoundFix(bjdclhq.XLXSCLHQ_WSJG1," + sBJCLDecimal + "),RoundFix(bjdclhq.XLXSCLHQ_HSJG1," + sBJCLDecimal + "),bjdclhq.XLXSCLHQ_JGBL1, ");
                SQL.Add("        :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ");
                SQL.Add("   from ");
                SQL.Add(" (");
                SQL.Add("select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF, ");
                SQL.Add("       XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1 ");
                SQL.Add(" from XLXSCLHQ,");
                SQL.Add(" (");
                SQL.Add("  select XLXSCLHQ_BJCLID as BJCLID,");
                SQL.Add("         max(XLXSCLHQ_YXQS)as maxYXQS");
                SQL.Add("  from XLXSCLHQ");
                SQL.Add("  left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID ");
                SQL.Add("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("  and XLXSCLHQ_YXQS<=:pBJRQ");
                SQL.Add("  and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                SQL.Add("  and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                // Both NOT EXISTS filters keep listed materials, and materials whose
                // XLXSBJCL_JGYBJCLID points at a listed one, out of the 'ZZZZZZZZ' set. The union
                // below and the second insert add those materials instead, so each appears once.
                SQL.Add(" and not exists (select 1 from XLXSJGBCLHQFD where XLXSJGBCLHQFD_BJCLID = XLXSCLHQ_BJCLID and XLXSJGBCLHQFD_MXBH =:pMXBH and XLXSJGBCLHQFD_JGBID = :pJGBID) ");
                //如果材料在报价机构表里关联了父子关系，那么就不取总的材料
                //如果有子材料存在，子材料用该材料关联取价
                SQL.Add(" and not exists  ");
                SQL.Add("(  ");
                SQL.Add("select 1 from XLXSBJCL d where d.XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID and d.XLXSBJCL_JGYBJCLID   ");
                SQL.Add("   in ( select XLXSJGBCLHQFD_BJCLID from XLXSJGBCLHQFD where XLXSJGBCLHQFD_MXBH=:pMXBH and XLXSJGBCLHQFD_JGBID=:pJGBID )  ");
                SQL.Add(")  ");
                SQL.Add("  group by XLXSCLHQ_BJCLID");
                SQL.Add(" ) x");
                SQL.Add(" where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("   and XLXSCLHQ_BJCLID=BJCLID");
                SQL.Add("   and XLXSCLHQ_YXQS=maxYXQS");
                SQL.Add(" union all ");
                SQL.Add("select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF, ");
                SQL.Add("       XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1 ");
                SQL.Add(" from XLXSCLHQ");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID ");
                // This half has no validity-date filter; every pJGBID row of a listed material is
                // taken.
                SQL.Add(" where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
                SQL.Add(" and XLXSCLHQ_JGBID=:pJGBID");
                SQL.Add(" and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                SQL.Add(" and exists (select 1 from XLXSJGBCLHQFD where XLXSJGBCLHQFD_BJCLID = XLXSCLHQ_BJCLID and XLXSJGBCLHQFD_MXBH =:pMXBH and XLXSJGBCLHQFD_JGBID = :pJGBID) ");
                SQL.Add(" ) bjdclhq ");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pCLVID").Value = sCLVID;
                SQL.ParamByName("pRYID").Value = tSession.RYID;
                SQL.ParamByName("pRYGH").Value = tSession.UserId;
                SQL.ParamByName("pRYMC").Value = tSession.UserName;
                SQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pMXBH").Value = "JGB";
                dberp.ExecSQL(SQL);

                SQL.Clear();
                // HSJG is listed before WSJG here, and the SELECT below emits its columns in the
                // same order, so values land in the right columns.
                SQL.Add(" insert into V_XLXSBJDCLHQ(V_XLXSBJDCLHQ_BJDID,V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJGF,V_XLXSBJDCLHQ_WSJGF,");
                SQL.Add(" V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1, ");
                SQL.Add(" V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ)");
                SQL.Add(" select :pBJDID,XLXSBJCL_BJCLID as BJCLID,");
                // A child's price is its parent's pJGBID price times the child's JGBL1 plus its
                // fee, with missing values treated as 0. For example, parent HSJG 80, JGBL1 0.5
                // and HSJGF 3 give 43.
                SQL.Add("        RoundFix(isnull(XLXSCLHQ_HSJG,0.0)*isnull(JGBL1,0.0)+isnull(HSJGF,0.0)," + sBJCLDecimal + ") as HSJG,RoundFix(isnull(XLXSCLHQ_WSJG,0.0)*isnull(JGBL1,0.0)+isnull(WSJGF,0.0)," + sBJCLDecimal + ") as CLJG,");
                SQL.Add("        isnull(HSJGF,0.0) as HSJGF,isnull(WSJGF,0.0) as WSJGF,");
                SQL.Add("        isnull(XLXSBJCL_JGYBJCLID,' ') as JGYBJCLID1,RoundFix(isnull(XLXSCLHQ_WSJG,0.0)," + sBJCLDecimal + ") as WSJG1,RoundFix(isnull(XLXSCLHQ_HSJG,0.0)," + sBJCLDecimal + ") as HSJG1,isnull(JGBL1,0.0) as JGBL1,");
                SQL.Add("        :pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ");
                SQL.Add("   from XLXSBJCL");
                SQL.Add("   left join ");
                SQL.Add("   (");
                SQL.Add("    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_HSJGF as HSJGF, XLXSCLHQ_WSJGF as WSJGF,XLXSCLHQ_JGBL1 as JGBL1 ");
                SQL.Add("      from XLXSCLHQ, ");
                SQL.Add("      (");
                SQL.Add("      select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS) as maxYXQS ");
                SQL.Add("        from XLXSCLHQ ");
                SQL.Add("       where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                // Unlike the first insert, this date subquery has no TYBZ filter; stopped
                // materials are removed by the outer WHERE instead.
                SQL.Add("         and XLXSCLHQ_YXQS<=:pRQ ");
                SQL.Add("         and (XLXSCLHQ_YXQZ is null or XLXSCLHQ_YXQZ>=:pRQ) ");
                SQL.Add("       group by XLXSCLHQ_BJCLID ");
                SQL.Add("      ) a ");
                SQL.Add("    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                SQL.Add("      and XLXSCLHQ_BJCLID=BJCLID ");
                SQL.Add("      and XLXSCLHQ_YXQS=maxYXQS ");
                SQL.Add("   ) b on BJCLID=XLXSBJCL_BJCLID ");
                // The parent price is looked up under pJGBID through the child's
                // XLXSBJCL_JGYBJCLID; if the parent has no row there, the price columns fall back
                // to 0 via isnull.
                SQL.Add("   left join XLXSCLHQ on XLXSCLHQ_JGBID=:pJGBID and XLXSCLHQ_BJCLID=XLXSBJCL_JGYBJCLID ");
                SQL.Add(" where isnull(XLXSBJCL_BJCLMC,' ')<>' ' and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                // Only children whose parent is listed for this JGBID are inserted, which mirrors
                // the exclusions applied in the first insert.
                SQL.Add("   and XLXSBJCL_JGYBJCLID in ( select XLXSJGBCLHQFD_BJCLID from XLXSJGBCLHQFD where XLXSJGBCLHQFD_MXBH=:pMXBH and XLXSJGBCLHQFD_JGBID=:pJGBID) ");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pCLVID").Value = sCLVID;
                SQL.ParamByName("pRYID").Value = tSession.RYID;
                SQL.ParamByName("pRYGH").Value = tSession.UserId;
                SQL.ParamByName("pRYMC").Value = tSession.UserName;
                SQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                SQL.ParamByName("pRQ").Value = sBJRQ;
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pMXBH").Value = "JGB";
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);
            }
            // Runs after either path, using the same quote, CLVID, WLVID, JGBID and quote date.
            InsertMaterialQuoteFromItem(dberp, SQL, sBJDID, sCLVID, sWLVID, tSession, sJGBID, sBJRQ,sWHR,sWHRID);

        }      
        /// <summary>
        /// sXLXHID is both input and output. It is read as the quote model ID and, on a match,
        /// overwritten with the mapped model ID along with dLJJDZ. If no row matches, both ref
        /// values are left unchanged.
        /// </summary>
        public static void GetLjjdzByVoltage(string sDYDJID,ref string sXLXHID,ref double dLJJDZ)
        {
            // Opens its own DBERP connection instead of taking one from the caller.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);SQL.Clear();
            SQL.Add(" select BJDLJXHDZB_CLQDXLXHID,BJDLJXHDZB_DYDJID,BJDLJXHDZB_LJJDZ from BJDLJXHDZB ");
            // Rows with a blank voltage act as a fallback. Sorting descending on the voltage
            // column places a row matching sDYDJID ahead of the blank ' ' row, so the first row is
            // the voltage-specific one when it exists.
            SQL.Add(" where BJDLJXHDZB_BJDXLXHID = :pBJDXLXHID and (isnull(BJDLJXHDZB_DYDJID,' ') = ' ' or isnull(BJDLJXHDZB_DYDJID,' ') = :pDYDJID) order by isnull(BJDLJXHDZB_DYDJID,' ') desc ");
            SQL.ParamByName("pBJDXLXHID").Value = sXLXHID;
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet dts = dberp.OpenDataSet(SQL);
            if (dts.Tables[0].Rows.Count > 0)
            {
                sXLXHID = dts.Tables[0].Rows[0]["BJDLJXHDZB_CLQDXLXHID"].ToString().Trim();
                dLJJDZ = CMISproConvert.StrToFloat(dts.Tables[0].Rows[0]["BJDLJXHDZB_LJJDZ"].ToString().Trim());
            }
        }
        /// <summary>
        /// The header flag is always true here, and the header row position comes from the caller.
        /// </summary>
        public static DataSet ReadFromExcelFile(string filePath, int headerRowIndex, string SheetName)
        {
            string sErrorInfo = "";
            DataSet dtsexcel = null;
            string extension;
            extension = Path.GetExtension(filePath).ToLowerInvariant();
            // The extension is compared case-insensitively; only ".xlsx" uses the XLSX reader, and
            // every other extension goes to the older-format reader.
            if (extension == ".xlsx")
                dtsexcel = TExcelData.ReadExcel_XLSX_NPOI(filePath, SheetName, headerRowIndex, true, ref sErrorInfo);
            else
                dtsexcel = TExcelData.ReadExcel_NPOI(filePath, SheetName, headerRowIndex, true, ref sErrorInfo);
            // The readers report failure through the ref string rather than by throwing, so any
            // non-blank message is turned into an exception here.
            if (!sErrorInfo.Trim().Equals(""))
                throw new Exception("文件读取失败！具体原因：" + sErrorInfo);
            return dtsexcel;
        }
        /// <summary>
        /// The header row is always index 0, and the caller decides whether that row is a header.
        /// </summary>
        public static DataSet ReadFromExcelFile(string filePath, bool hasHeaderRow, string SheetName)
        {
            string sErrorInfo = "";
            DataSet dtsexcel = null;
            string extension;
            extension = Path.GetExtension(filePath).ToLowerInvariant();
            if (extension == ".xlsx")
                dtsexcel = TExcelData.ReadExcel_XLSX_NPOI(filePath, SheetName, 0, hasHeaderRow, ref sErrorInfo);
            else
                dtsexcel = TExcelData.ReadExcel_NPOI(filePath, SheetName, 0, hasHeaderRow, ref sErrorInfo);
            if (!sErrorInfo.Trim().Equals(""))
                throw new Exception("文件读取失败！具体原因：" + sErrorInfo);
            return dtsexcel;
        }

        
        /// <summary>
        /// Exact, case-sensitive match on two unit names: "千米" becomes "Km" and "米" becomes "M".
        /// Anything else is returned as given, and a null argument throws on Equals.
        /// </summary>
        public static string GetDefaultBJU003(string sBJU003)
        {
            if (sBJU003.Equals("千米"))
                return "Km";
            else if (sBJU003.Equals("米"))
                return "M";
            else
                return sBJU003;
        }

        /// <summary>
        /// Created once when the type is initialised; the field is read-only, but the dictionary
        /// itself is mutable and shared by every caller.
        /// </summary>
        public static readonly Dictionary<string, string> CableCodeDict = CreateDictionary();

        /// <summary>
        /// 产品目录名称 -> 工艺分类编码，只供系统 0574000503/0574000504 使用。
        /// 对照内容不在本模块的代码和数据里，这里给出空表：目录名称都查不到，工艺分类为空，该因子取 0。
        /// </summary>
        private static Dictionary<string, string> CreateDictionary()
        {
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Orders rules by DisplaySort read as a number, so "9" sorts before "10"; non-numeric values
    /// count as 0.0. Ties are broken by RuleId's CompareTo so equal sort values still get a stable
    /// order.
    /// </summary>
    public class TZYZXXComparer : IComparer<AdjustmentRuleInfo>
    {
        public int Compare(AdjustmentRuleInfo x, AdjustmentRuleInfo y)
        {
            double xXSXH = CMISproConvert.StrToFloat(x.DisplaySort, 0.0);
            double yXSXH = CMISproConvert.StrToFloat(y.DisplaySort, 0.0);
            if (xXSXH == yXSXH)
                return x.RuleId.CompareTo(y.RuleId);
            else
                return xXSXH.CompareTo(yXSXH);
        }
    }

    /// <summary>
    /// Orders catalog entries by OrgId alone, using OrgId's own CompareTo.
    /// </summary>
    public class JGBIDComparer : IComparer<OrgCatalogInfo>
    {
        public int Compare(OrgCatalogInfo x, OrgCatalogInfo y)
        {
            return x.OrgId.CompareTo(y.OrgId);
        }
    }
    /// <summary>
    /// Plain holder whose string fields start empty and whose number starts at 0.0, so unset
    /// properties read as "" or 0 rather than null; the setters still accept null.
    /// </summary>
    public class FeatureSpec
    {
        private string _ProcessCategoryCode = string.Empty;

        public string ProcessCategoryCode
        {
            get { return _ProcessCategoryCode; }
            set { _ProcessCategoryCode = value; }
        }
        private string _FeatureType = string.Empty;

        public string FeatureType
        {
            get { return _FeatureType; }
            set { _FeatureType = value; }
        }

        private string _FeatureValue = string.Empty;

        public string FeatureValue
        {
            get { return _FeatureValue; }
            set { _FeatureValue = value; }
        }

        private string _ModelVersionNo = string.Empty;

        public string ModelVersionNo
        {
            get { return _ModelVersionNo; }
            set { _ModelVersionNo = value; }
        }

        private double _ElementValue = 0.0;

        public double ElementValue
        {
            get { return _ElementValue; }
            set { _ElementValue = value; }
        }
    }
    /// <summary>
    /// Plain holder whose string properties all start as empty strings; the setters store whatever
    /// is given, including null.
    /// </summary>
    public class BomCategoryFormulaInfo
    {
        private string _CategoryId = string.Empty;

        public string CategoryId
        {
            get { return _CategoryId; }
            set { _CategoryId = value; }
        }
        private string _CalcType = string.Empty;

        public string CalcType
        {
            get { return _CalcType; }
            set { _CalcType = value; }
        }

        private string _ColumnType = string.Empty;

        public string ColumnType
        {
            get { return _ColumnType; }
            set { _ColumnType = value; }
        }

        private string _ColumnId = string.Empty;

        public string ColumnId
        {
            get { return _ColumnId; }
            set { _ColumnId = value; }
        }

        private string _ExceptionFlag = string.Empty;

        public string ExceptionFlag
        {
            get { return _ExceptionFlag; }
            set { _ExceptionFlag = value; }
        }
    }
}
