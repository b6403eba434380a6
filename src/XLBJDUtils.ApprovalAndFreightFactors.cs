/*
 * Computes quotation factor values for one quote line and returns them as dictionaries keyed by
 * factor id, reading the DBERP database through SqlBuilder. The four methods GetBJDYZZK,
 * GetBJDYZZL, GetBJDBZPFYZZ and GetBJDCPWJPFYZZ share one pattern. Each reads a base value and
 * multiplies it by GetHSBL, either for "JJ" factors only or unconditionally. Each then divides it
 * by 1 plus the session option BJU055 percentage, unless that option is empty or zero, or
 * IsQuoteRecalcFlagged returns true for the quote. GetYFYZZ looks up a single rate through a
 * bracket table. The three Min/Max helpers return one bound as a string, scaled by the caller's
 * ratio for "JJ" factors.
 */
namespace BraraRia.SalesQuote
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data;
    using System.Data.SqlTypes;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.XPath;
    using BraraRia.N_MISPRO;
    using BraraRia.N_MISPRO.Config;
    using BraraRia.N_MISPRO.Data;
    using BraraRia.N_MISPRO.Expression;
    using BraraRia.N_MISPRO.Misproas;
    using BraraRia.N_MISPRO.Utility;

    public partial class XLBJDUtils
    {
        /// <summary>
        /// Returns factor values of kind "K". The dictionary is seeded by InitdicYZZ and then
        /// overwritten per factor id in two passes over XLXSBJDYZZK. The first pass reads rows with
        /// a blank DYDJID, the second reads rows matching sDYDJID, so for a shared id the
        /// level-specific row replaces the generic one.
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZK(string sBJFLID, double fBJSL, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            Dictionary<string, double> dicYZZBJ = InitdicYZZ(sBJFLID, "K");
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            DataSet ds;

            sql.Clear();
            // The model's XLXHB_DTCLID selects which XLXSBJDYZZK rows (DTLX) apply. With no model
            // row, the InitdicYZZ seed is returned unchanged.
            sql.Add("select XLXHB_DTCLID from XLXHB where XLXHB_XLXHID=:pXLXHID  ");
            sql.ParamByName("pXLXHID").Value = sXLXHID;
            ds = dbERP.OpenDataSet(sql);


            CMISproSession Session = CMISproSessionManager.GetCurrentSession();


            // BJU055 is stored as a percent, so an option of "13" gives fTS 0.13 and an empty
            // option gives 0. A non-numeric option makes double.Parse throw.
            double fTS = String.IsNullOrEmpty(Session.GetOption(100860000, "BJU055")) ? 0 : (double.Parse(Session.GetOption(100860000, "BJU055")) / 100);

            // bTSSide is true when no percentage is configured, which switches off every division
            // by 1 + fTS below.
            bool bTSSide = (fTS == 0);

            // When the quote is flagged by IsQuoteRecalcFlagged, "JJ" values keep their converted
            // amount without the division by 1 + fTS.
            bool bBJDHSBZ = IsQuoteRecalcFlagged(sBJDID);
            if (ds.Tables[0].Rows.Count > 0)
            {

                string sDtmeth = ds.Tables[0].Rows[0][0].ToString().Trim();

                // Quantity comes from the XLXSCLQD row with WPID 'ZZZZ' for this model, spec, type
                // and level. It stays 0 when no row exists, and then every value produced by both
                // passes is 0.
                double XLXSCLQD_CLZL = 0;
                sql.Clear();
                sql.Add("select XLXSCLQD_CLZL from XLXSCLQD where XLXSCLQD_WPID='ZZZZ' and  XLXSCLQD_XLXHID=:pXLXHID  and  XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                sql.ParamByName("pXLXHID").Value = sXLXHID;
                sql.ParamByName("pXLGGID").Value = sXLGGID;
                sql.ParamByName("pXLBZID").Value = sXLBZID;
                sql.ParamByName("pDYDJID").Value = sDYDJID;
                ds = dbERP.OpenDataSet(sql);
                if (ds.Tables[0].Rows.Count > 0)
                    XLXSCLQD_CLZL = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0][0].ToString().Trim());

                // First pass reads generic rows whose DYDJID is a single space. They are limited
                // to factors linked to sBJFLID through XLXSBJFLYZ and to XLXSTZYZ rows with MXBH
                // 'BJD'.
                sql.Clear();
                sql.Add("select XLXSBJDYZZK_YZZ,XLXSBJDYZZK_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZK,XLXSTZYZ");
                sql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZK_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZK_YZID and XLXSTZYZ_MXBH='BJD'");
                sql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                sql.Add("   and XLXSBJDYZZK_DTLX =:pDTLX  and XLXSBJDYZZK_DYDJID =' ' ");
                sql.Add(" order by XLXSBJDYZZK_YZID");
                sql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
                sql.ParamByName("pDTLX").Value = sDtmeth;
                ds = dbERP.OpenDataSet(sql);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // The base value is multiplied by the quantity and rounded to 6 places, e.g.
                    // YZZ 2.5 with CLZL 0.4 gives 1.0.
                    double fYZZ = NumberUtils.RoundX(CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZZ"].ToString()) * XLXSCLQD_CLZL, 6);

                    // Only "JJ" factors are scaled by the GetHSBL ratio and then divided by 1 +
                    // fTS. For example, 11.3 with fTS 0.13 becomes 10.
                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                    {
                        fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);

                        if (!bBJDHSBZ && !bTSSide)
                        {
                            fYZZ = NumberUtils.RoundX(fYZZ / (1 + fTS), 6);
                        }
                    }

                    // Assignment is by id, so a later row with the same id replaces the seeded
                    // value or one from an earlier row.
                    if (dicYZZBJ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZID"].ToString().Trim()))
                        dicYZZBJ[ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZID"].ToString().Trim()] = fYZZ;
                    else
                        dicYZZBJ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZID"].ToString().Trim(), fYZZ);
                }


                // Second pass repeats the first for rows tied to sDYDJID. Because it runs after
                // the generic pass, its values win for any id both passes return.
                sql.Clear();
                sql.Add("select XLXSBJDYZZK_YZZ,XLXSBJDYZZK_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZK,XLXSTZYZ");
                sql.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZK_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZK_YZID and XLXSTZYZ_MXBH='BJD'");
                sql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
                sql.Add("   and XLXSBJDYZZK_DTLX =:pDTLX  and XLXSBJDYZZK_DYDJID =:pDYDJID ");
                sql.Add(" order by XLXSBJDYZZK_YZID");
                sql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
                sql.ParamByName("pDTLX").Value = sDtmeth;

                sql.ParamByName("pDYDJID").Value = sDYDJID;
                ds = dbERP.OpenDataSet(sql);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    double fYZZ = NumberUtils.RoundX(CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZZ"].ToString()) * XLXSCLQD_CLZL, 6);

                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                    {
                        fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);

                        if (!bBJDHSBZ && !bTSSide)
                        {
                            fYZZ = NumberUtils.RoundX(fYZZ / (1 + fTS), 6);
                        }
                    }

                    if (dicYZZBJ.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZID"].ToString().Trim()))
                        dicYZZBJ[ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZID"].ToString().Trim()] = fYZZ;
                    else
                        dicYZZBJ.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZK_YZID"].ToString().Trim(), fYZZ);
                }
            }
            return dicYZZBJ;
        }

        /// <summary>
        /// Returns factor values of kind "L" chosen from XLXSBJDYZZL by category, type sXLBZID and
        /// the quantity band containing fBJSL. Unlike GetBJDYZZK, the stored value is not
        /// multiplied by a material quantity.
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZL(string sBJFLID, string sXLBZID, double fBJSL, string sBJDJLDW, string sBJU003, string sXLXHID, string sXLGGID, string sDYDJID, string sBJDID)
        {
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            sql.Add("select XLXSBJDYZZL_YZZ,");
            sql.Add("       XLXSBJDYZZL_YZID,");
            sql.Add("       XLXSTZYZ_JJFS");
            sql.Add("  from XLXSBJDYZZL");
            // Rows with no XLXSTZYZ match get a null XLXSTZYZ_YZID, so the EXISTS test below drops
            // them even though the join is a left join.
            sql.Add("  left join XLXSTZYZ");
            sql.Add("    on XLXSTZYZ_JGBID = XLXSBJDYZZL_JGBID");
            sql.Add("   and XLXSTZYZ_YZID = XLXSBJDYZZL_YZID");
            sql.Add("   and XLXSTZYZ_MXBH = 'BJD'");
            sql.Add(" where exists");
            sql.Add(" (");
            sql.Add("     select 1");
            sql.Add("       from XLXSBJFLYZ");
            sql.Add("      where XLXSBJFLYZ_BJFLID = :pBJFLID");
            sql.Add("        and XLXSBJFLYZ_YZID = XLXSTZYZ_YZID");
            sql.Add(" )");
            sql.Add("   and XLXSBJDYZZL_XLBZID = :pXLBZID");
            // Band test: BJSLS <= fBJSL, and either BJSLZ is 0 (open upper end) or fBJSL < BJSLZ.
            // With bands 0–100 and 100–0, a quantity of 100 falls only in the second.
            sql.Add("   and XLXSBJDYZZL_BJSLS <= :pBJSL");
            sql.Add("   and (");
            sql.Add("          (XLXSBJDYZZL_BJSLZ <> 0 and XLXSBJDYZZL_BJSLZ > :pBJSL)");
            sql.Add("        or XLXSBJDYZZL_BJSLZ = 0");
            sql.Add("       )");
            sql.Add(" order by XLXSBJDYZZL_YZID");
            sql.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            sql.ParamByName("pXLBZID").Value = sXLBZID.Trim();
            sql.ParamByName("pBJSL").Value = fBJSL;
            DataSet ds = dbERP.OpenDataSet(sql);

            // Seeded with kind "L"; rows read below overwrite the seed by id.
            Dictionary<string, double> dicYZZBJ = InitdicYZZ(sBJFLID, "L");

            CMISproSession Session = CMISproSessionManager.GetCurrentSession();

            double fTS = String.IsNullOrEmpty(Session.GetOption(100860000, "BJU055")) ? 0 : (double.Parse(Session.GetOption(100860000, "BJU055")) / 100);

            bool bTSSide = (fTS == 0);

            bool bBJDHSBZ = IsQuoteRecalcFlagged(sBJDID);

            // Rows come ordered by YZID. If several bands match the same id, the last row read is
            // kept.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZL_YZZ"].ToString());

                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);

                    if (!bBJDHSBZ && !bTSSide)
                    {
                        fYZZ = NumberUtils.RoundX(fYZZ / (1 + fTS), 6);
                    }
                }

                string sYZLID = ds.Tables[0].Rows[i]["XLXSBJDYZZL_YZID"].ToString().Trim();
                if (!dicYZZBJ.ContainsKey(sYZLID))
                    dicYZZBJ.Add(sYZLID, fYZZ);
                else
                    dicYZZBJ[sYZLID] = fYZZ;
            }
            return dicYZZBJ;
        }

        /// <summary>
        /// Returns a one-entry dictionary for sBZPFYZID. The value is the smallest per-unit amount
        /// among matching XLXSCLQD lines: the highest currently valid XLZPPJJG price for the
        /// XLZPPJFL name equal to XLXHJGCZBNR_BZFS, divided by XLBMYSMX_DHMC. The unit ratio and
        /// the fTS division are then applied.
        /// </summary>
        public static Dictionary<string, double> GetBJDBZPFYZZ(string sBZPFYZID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDJLDW, string sBJU003, string sBJDID)
        {
            // sBJU003 is replaced by "M" here, so GetHSBL below always receives "M" whatever the
            // caller passed.
            sBJU003 = "M";
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            // A zero or missing DHMC yields 0 for that line instead of a division error, and the
            // outer ISNULL gives 0 when nothing matches. For example, price 120 over DHMC 500
            // gives 0.24.
            sql.Add(" SELECT isnull(MIN(ROUND(CASE WHEN ISNULL(CONVERT(FLOAT,ISNULL(XLBMYSMX_DHMC,'0')),0)=0 THEN 0 ELSE PJJG/CONVERT(FLOAT,ISNULL(XLBMYSMX_DHMC,'0')) END,6)),0) AS YZZ\r\n                        FROM XLXSCLQD \r\n                        LEFT JOIN XLXHJGCZBNR ON XLXHJGCZBNR_JGCZBID=XLXSCLQD_JGCZBID AND XLXHJGCZBNR_JGCZBBBID=XLXSCLQD_JGCZBBBID \r\n\t                        AND XLXHJGCZBNR_JGCZBXH=XLXSCLQD_JGCZBXH AND XLXHJGCZBNR_DRHH=XLXSCLQD_DRHH\r\n                        LEFT JOIN XLBMYSMX ON XLBMYSMX_YSBM='DC' AND  XLBMYSMX_YSID=XLXHJGCZBNR_DC\r\n                        LEFT JOIN XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID\r\n                        LEFT JOIN (SELECT XLZPPJFL_PJFLMC,MAX(XLZPPJJG_PJJG) AS PJJG FROM XLZPPJFL\r\n                        LEFT JOIN XLZPPJJG ON XLZPPJJG_PJCZ=XLZPPJFL_PJFLID\r\n\t\t                        WHERE 1=1 and XLZPPJJG_YXQS <= :pDtNow and (XLZPPJJG_YXQZ>=:pDtNow or XLZPPJJG_YXQZ is null) \r\n\t\t                        GROUP BY XLZPPJFL_PJFLMC) PJ ON RTRIM(XLZPPJFL_PJFLMC)=RTRIM(XLXHJGCZBNR_BZFS)\r\n\t                        WHERE XLXSCLQD_XLXHID=:pXLXHID AND XLXSBJXLGGTHB_XLGGIDCH=:pXLGGID\r\n\t\t                        AND XLXSCLQD_XLBZID = :pXLBZID AND XLXSCLQD_DYDJID=:pDYDJID\r\n\t                        GROUP BY XLXSCLQD_XLXHID,XLXSBJXLGGTHB_XLGGIDCH,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID ");
            sql.ParamByName("pXLXHID").Value = sXLXHID;
            // The spec is compared with '*' changed to '×' against XLXSBJXLGGTHB_XLGGIDCH, which
            // maps from XLXSCLQD_XLGGID.
            sql.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
            sql.ParamByName("pXLBZID").Value = sXLBZID;
            sql.ParamByName("pDYDJID").Value = sDYDJID;
            // Only prices whose validity window contains the current time count toward the
            // maximum.
            sql.ParamByName("pDtNow").Value = DateTime.Now;
            DataSet ds = dbERP.OpenDataSet(sql);

            Dictionary<string, double> dicYZZBJ = new Dictionary<string, double>();

            CMISproSession Session = CMISproSessionManager.GetCurrentSession();

            double fTS = String.IsNullOrEmpty(Session.GetOption(100860000, "BJU055")) ? 0 : (double.Parse(Session.GetOption(100860000, "BJU055")) / 100);

            bool bTSSide = (fTS == 0);

            bool bBJDHSBZ = IsQuoteRecalcFlagged(sBJDID);

            // The entry exists with 0 even when the query returns no row.
            dicYZZBJ.Add(sBZPFYZID, 0);
            // The query groups on all four filter keys, so at most one row is read here.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["YZZ"].ToString());
                fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                if (!bBJDHSBZ && !bTSSide)
                {
                    fYZZ = NumberUtils.RoundX(fYZZ / (1 + fTS), 6);
                }

                dicYZZBJ[sBZPFYZID] = fYZZ;
            }
            return dicYZZBJ;
        }

        /// <summary>
        /// Returns a one-entry dictionary for sBZPFYZID. The XLXLB_WJ value selects bands in
        /// XLXSBJPJWJSLQJ, the quantity picks one band and its PJWLID item, and that item's current
        /// price is spread over the quantity. Each early return leaves the seeded 0.
        /// </summary>
        public static Dictionary<string, double> GetBJDCPWJPFYZZ(string sBZPFYZID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDJLDW, string sBJU003, string sBJDID, double fBJSL)
        {
            sBJU003 = "M";


            #region 变更工程量单位
            // The quantity is rescaled before the band tests. Km or 千米 multiplies it by 1000 (2.5
            // becomes 2500), and units listed by GetLenJLDWTD multiply it by 100. Later divisions
            // use this rescaled value.
            string jldw = NormalizeUnit(sBJDJLDW, sBJU003);
            Dictionary<string, double> dicminJLDW = GetLenJLDWTD();
            #region 长度单位换算
            if (jldw.Equals("Km") || jldw.Equals("千米"))
            {
                fBJSL *= 1000;//千米换成米；
            }
            else if (dicminJLDW.ContainsKey(jldw))
            {
                fBJSL *= 100;
            }
            #endregion
            #endregion
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");

            Dictionary<string, double> dicYZZBJ = new Dictionary<string, double>();
            dicYZZBJ.Add(sBZPFYZID, 0);

            CMISproSession Session = CMISproSessionManager.GetCurrentSession();

            double fTS = String.IsNullOrEmpty(Session.GetOption(100860000, "BJU055")) ? 0 : (double.Parse(Session.GetOption(100860000, "BJU055")) / 100);

            bool bTSSide = (fTS == 0);

            bool bBJDHSBZ = IsQuoteRecalcFlagged(sBJDID);


            double fCPWJ = 0;
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            sql.Add(" SELECT XLXLB_WJ\r\n                         FROM XLXLB\r\n                        WHERE XLXLB_XLXHID=:pXLXHID AND XLXLB_XLGGID=:pXLGGID\r\n                          AND XLXLB_XLBZID=:pXLBZID AND XLXLB_DYDJID=:pDYDJID ");
            sql.ParamByName("pXLXHID").Value = sXLXHID;
            sql.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
            sql.ParamByName("pXLBZID").Value = sXLBZID;
            sql.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet ds = dbERP.OpenDataSet(sql);
            // With no XLXLB row there is no WJ value to match, so the seeded 0 is returned.
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return dicYZZBJ;
            }
            else
            {
                fCPWJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXLB_WJ"].ToString());
            }

            sql.Clear();
            // Candidates are all bands whose WJ range holds fCPWJ, ordered by lower then upper
            // quantity bound, so the first and last rows bound the quantity range.
            sql.Add(" SELECT XLXSBJPJWJSLQJ_CPWJXX,XLXSBJPJWJSLQJ_CPWJSX,XLXSBJPJWJSLQJ_BJSLXX,XLXSBJPJWJSLQJ_BJSLSX,XLXSBJPJWJSLQJ_PJWLID\r\n                         FROM XLXSBJPJWJSLQJ\r\n                        WHERE :pCPWJ >= XLXSBJPJWJSLQJ_CPWJXX AND :pCPWJ <= XLXSBJPJWJSLQJ_CPWJSX\r\n                        ORDER BY XLXSBJPJWJSLQJ_BJSLXX,XLXSBJPJWJSLQJ_BJSLSX ");
            sql.ParamByName("pCPWJ").Value = fCPWJ;
            ds = dbERP.OpenDataSet(sql);
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return dicYZZBJ;
            }

            DataRow dr = null;
            bool bBJSLDYMAX = false;
            double fMAXBJSL = 0;
            // The first band whose closed range BJSLXX..BJSLSX contains fBJSL is used.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double fBJSLXX = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJPJWJSLQJ_BJSLXX"].ToString());
                double fBJSLSX = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJPJWJSLQJ_BJSLSX"].ToString());

                if (fBJSL >= fBJSLXX && fBJSL <= fBJSLSX)
                {
                    dr = ds.Tables[0].Rows[i];
                    break;
                }
            }

            // For a quantity outside every band: below the first row's lower bound, the first row
            // is used. Above the last row's upper bound, the last row is used and that bound is
            // kept for the ceiling step. A quantity in a gap between bands leaves dr null.
            if (dr == null)
            {

                double fBJSLXX = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJPJWJSLQJ_BJSLXX"].ToString());
                double fBJSLSX = CMISproConvert.StrToFloat(ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1]["XLXSBJPJWJSLQJ_BJSLSX"].ToString());
                if (fBJSL < fBJSLXX)
                {
                    dr = ds.Tables[0].Rows[0];
                }
                else
                {
                    if (fBJSL > fBJSLSX)
                    {
                        dr = ds.Tables[0].Rows[ds.Tables[0].Rows.Count - 1];
                        bBJSLDYMAX = true;
                        fMAXBJSL = fBJSLSX;
                    }
                }
            }

            if (dr == null)
            {
                return dicYZZBJ;
            }

            string sPJWLID = dr["XLXSBJPJWJSLQJ_PJWLID"].ToString().Trim();

            if (String.IsNullOrEmpty(sPJWLID))
            {
                return dicYZZBJ;
            }

            sql.Clear();
            sql.Add(" SELECT ISNULL(JG.XLZPPJJG_PJJG,0) AS PJJG\r\n                           FROM XLZPPJ PJ\r\n                           INNER JOIN XLZPPJJG JG ON JG.XLZPPJJG_PJCZ = PJ.XLZPPJ_PJCZ\r\n                               AND ISNULL(JG.XLZPPJJG_PJWJ,0) = ISNULL(PJ.XLZPPJ_PJWJ,0)\r\n                               AND ISNULL(JG.XLZPPJJG_PJNJ,0) = ISNULL(PJ.XLZPPJ_PJNJ,0)\r\n                               AND ISNULL(JG.XLZPPJJG_PJKD,0) = ISNULL(PJ.XLZPPJ_PJKD,0)\r\n                          WHERE PJ.XLZPPJ_PJWLID=:pPJWLID\r\n                            AND ISNULL(PJ.XLZPPJ_TYBZ,'N')<>'Y'\r\n                            AND (PJ.XLZPPJ_QYRQ IS NULL OR PJ.XLZPPJ_QYRQ <= :pDtNow)\r\n                            AND JG.XLZPPJJG_YXQS <= :pDtNow\r\n                            AND (JG.XLZPPJJG_YXQZ >= :pDtNow OR JG.XLZPPJJG_YXQZ IS NULL)\r\n                          ORDER BY JG.XLZPPJJG_YXQS DESC ");
            sql.ParamByName("pPJWLID").Value = sPJWLID;
            sql.ParamByName("pDtNow").Value = DateTime.Now;
            ds = dbERP.OpenDataSet(sql);
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return dicYZZBJ;
            }

            // Rows are ordered by newest validity start first, so the most recent valid price is
            // used. A zero or negative price leaves the value at 0.
            double fPJJG = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["PJJG"].ToString());
            if (fPJJG <= 0)
            {
                return dicYZZBJ;
            }


            // Guards the per-unit divisions below against a zero or negative quantity.
            if (fBJSL <= 0)
            {
                return dicYZZBJ;
            }
            double fYZZ = 0;
            if (bBJSLDYMAX)
            {
                if (fMAXBJSL <= 0)
                {
                    return dicYZZBJ;
                }
                // Above the top band, the price is charged once per started block of fMAXBJSL. For
                // example, quantity 250 with top bound 100 gives 3 blocks, so price 60 yields 3 ×
                // 60 / 250 = 0.72.
                double fCS = Math.Ceiling(fBJSL / fMAXBJSL);
                fYZZ = fCS * fPJJG / fBJSL;
            }
            else
            {
                // Within a band, one price covers the whole quantity, e.g. 60 over 200 gives 0.3.
                fYZZ = fPJJG / fBJSL;
            }

            // Unlike the kind K and L methods, the ratio and fTS division apply here without
            // checking a JJ flag.
            fYZZ = fYZZ * GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
            if (!bBJDHSBZ && !bTSSide)
            {
                fYZZ = NumberUtils.RoundX(fYZZ / (1 + fTS), 6);
            }
            dicYZZBJ[sBZPFYZID] = fYZZ;
            return dicYZZBJ;
        }

        /// <summary>
        /// Returns a one-entry rate for sYFYZID. It chooses a bracket from XLXSBJYFJZQJ using dTJ
        /// or dLJ, depending on which configured material id equals the model's XLXHB_DTCLID. It
        /// then reads XLXSBJDQYFB_YSFL for sXZQHID and that bracket. The value stays 0 when nothing
        /// matches.
        /// </summary>
        public static Dictionary<string, double> GetYFYZZ(string sYFYZID, string sXZQHID, string sXLXHID, double dTJ, double dLJ)
        {
            string sYFJZLXTD = "";
            string sYFJZLXLD = "";

            // Both material ids come from the settings returned for 100860063. An empty id skips
            // its existence check, so that branch never runs.
            QuoteSettings XLXSBJPZXXModel = GetQuoteConfigByMdId(100860063);

            if (!String.IsNullOrEmpty(XLXSBJPZXXModel.TopPartsMaterialId))
                sYFJZLXTD = XLXSBJPZXXModel.TopPartsMaterialId;

            if (!String.IsNullOrEmpty(XLXSBJPZXXModel.LowerPartsMaterialId))
                sYFJZLXLD = XLXSBJPZXXModel.LowerPartsMaterialId;

            bool bExistTD = false;
            bool bExistLD = false;

            // sXLXHID is embedded as a quoted literal with single quotes doubled, and null is
            // treated as an empty string.
            if (!String.IsNullOrEmpty(XLXSBJPZXXModel.TopPartsMaterialId) && CMISproDataBase.ExistsRecord("DBERP", "select 1 from XLXHB where 1=1 and XLXHB_XLXHID='" + (sXLXHID ?? "").Replace("'", "''") + "'  and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sYFJZLXTD)))
                bExistTD = true;

            if (!String.IsNullOrEmpty(XLXSBJPZXXModel.LowerPartsMaterialId) && CMISproDataBase.ExistsRecord("DBERP", "select 1 from XLXHB where 1=1 and XLXHB_XLXHID='" + (sXLXHID ?? "").Replace("'", "''") + "'  and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sYFJZLXLD)))
                bExistLD = true;



            Dictionary<string, double> dicYZZBJ = new Dictionary<string, double>();
            dicYZZBJ.Add(sYFYZID, 0);

            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);

            // Both branches use one builder and each starts with Clear. When both ids match, the
            // dLJ query set second is the one executed.
            if (bExistTD)
            {

                sql.Clear();
                sql.Add("  select XLXSBJYFJZQJ_YFJZQH \r\n                                        from XLXSBJYFJZQJ\r\n                                        where XLXSBJYFJZQJ_YFJZQJMC like '%铜%'  and XLXSBJYFJZQJ_YFJZXX<=:pTJ and XLXSBJYFJZQJ_YFJZSX>:pTJ ");
                // Input is multiplied by 1000 before the bracket test XX <= value < SX, e.g. 0.35
                // is tested as 350.
                sql.ParamByName("pTJ").Value = dTJ * 1000;
            }

            if (bExistLD)
            {
                sql.Clear();
                sql.Add("  select XLXSBJYFJZQJ_YFJZQH \r\n                                        from XLXSBJYFJZQJ\r\n                                        where XLXSBJYFJZQJ_YFJZQJMC like '%铝%' and XLXSBJYFJZQJ_YFJZXX<=:pTJ and XLXSBJYFJZQJ_YFJZSX>:pTJ ");
                sql.ParamByName("pTJ").Value = dLJ * 1000;
            }

            if (bExistTD || bExistLD)
            {
                DataSet dsYFJZQH = dbERP.OpenDataSet(sql);
                // Only the first bracket row returned is used for the rate lookup.
                if (dsYFJZQH.Tables[0].Rows.Count > 0)
                {
                    string sYFJZQH = dsYFJZQH.Tables[0].Rows[0][0].ToString().Trim();

                    sql.Clear();
                    sql.Add(" select  XLXSBJDQYFB_YSFL  from XLXSBJDQYFB where XLXSBJDQYFB_XZQHID=:XLXSBJDQYFB_XZQHID and XLXSBJDQYFB_YFJZQH=:XLXSBJDQYFB_YFJZQH ");
                    sql.ParamByName("XLXSBJDQYFB_XZQHID").Value = sXZQHID;
                    sql.ParamByName("XLXSBJDQYFB_YFJZQH").Value = sYFJZQH;
                    DataSet dsYF = dbERP.OpenDataSet(sql);

                    // If several rate rows match, the last one read is returned.
                    for (int i = 0; i < dsYF.Tables[0].Rows.Count; i++)
                    {
                        double fZK = CMISproConvert.StrToFloat(dsYF.Tables[0].Rows[i]["XLXSBJDQYFB_YSFL"].ToString());
                        dicYZZBJ[sYFYZID] = fZK;
                    }
                }
            }
            return dicYZZBJ;
        }

        /// <summary>
        /// Returns the XLXSBJDYZZ_MINC bound of sYZID as a string, multiplied by dHSBL for "JJ"
        /// factors. An empty string, not "0", is returned when no row exists or the bound is blank.
        /// </summary>
        public static string GetMinYZZ(string sYZID, double dHSBL)
        {
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            sql.Add("select XLXSBJDYZZ_MINC,XLXSTZYZ_JJFS from XLXSBJDYZZ ");
            sql.Add(" left join XLXSTZYZ on XLXSTZYZ_JGBID=XLXSBJDYZZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ_YZID");
            // Only rows whose TJYS is a single space are read. GetMinYZZB reads the 'B' rows
            // instead, filtered by unit.
            sql.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS=' '");
            sql.ParamByName("pYZID").Value = sYZID;
            DataSet ds = dbERP.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The blank check comes before conversion, so a missing bound is returned as empty
                // rather than as a converted number.
                if (String.IsNullOrEmpty(ds.Tables[0].Rows[0][0].ToString().Trim())) return "";
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0][0].ToString().Trim());
                if (ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ") fYZZ *= dHSBL;

                // Formatted with the current culture, e.g. 1.5 with dHSBL 2 on a "JJ" factor
                // returns "3".
                return fYZZ.ToString();
            }
            else return "";
        }
        /// <summary>
        /// Same lookup and rules as GetMinYZZ, but returns the upper bound XLXSBJDYZZ_MAXC.
        /// </summary>
        public static string GetMaxYZZ(string sYZID, double dHSBL)
        {
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            sql.Add("select XLXSBJDYZZ_MAXC,XLXSTZYZ_JJFS from XLXSBJDYZZ ");
            sql.Add(" left join XLXSTZYZ on XLXSTZYZ_JGBID=XLXSBJDYZZ_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ_YZID");
            sql.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS=' '");
            sql.ParamByName("pYZID").Value = sYZID;
            DataSet ds = dbERP.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (String.IsNullOrEmpty(ds.Tables[0].Rows[0][0].ToString().Trim())) return "";
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0][0].ToString().Trim());
                if (ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ") fYZZ *= dHSBL;
                return fYZZ.ToString();
            }
            else return "";
        }
        /// <summary>
        /// Returns the XLXSBJDYZZB_MINC bound for sYZID and sSYDWID among TJYS 'B' rows, with the
        /// same empty-string and "JJ" scaling rules as GetMinYZZ.
        /// </summary>
        public static string GetMinYZZB(string sSYDWID, string sYZID, double dHSBL)
        {
            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(dbERP);
            sql.Clear();
            sql.Add("select XLXSBJDYZZB_MINC,XLXSTZYZ_JJFS from XLXSBJDYZZB ");
            sql.Add(" left join XLXSTZYZ on XLXSTZYZ_JGBID=XLXSBJDYZZB_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZB_YZID");
            sql.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_YZID=:pYZID and XLXSTZYZ_TJYS='B' and XLXSBJDYZZB_SYDWID=:pSYDWID ");
            sql.ParamByName("pYZID").Value = sYZID;
            sql.ParamByName("pSYDWID").Value = sSYDWID;
            DataSet ds = dbERP.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (String.IsNullOrEmpty(ds.Tables[0].Rows[0][0].ToString().Trim())) return "";
                double fYZZ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0][0].ToString().Trim());
                if (ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ") fYZZ *= dHSBL;
                return fYZZ.ToString();
            }
            else return "";
        }
    }

}
