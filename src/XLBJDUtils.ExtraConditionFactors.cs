/*
 * Builds, for one quote line, a dictionary from factor ID (YZID) to value (YZZ). Five lookups each
 * read a different table of standard values from the DBERP database. Every query keeps only
 * factors that XLXSBJFLYZ links to the given classification and whose XLXSTZYZ row has MXBH 'BJD'.
 * Rows whose JJFS is "JJ" are multiplied by GetHSBL. They are then divided by 1 plus session
 * option BJU055 as a fraction, unless that option is empty or zero or IsQuoteRecalcFlagged is true
 * for the quote. GetBJDYZZ9 and GetBJDYZZC rank rows by specificity, keep the first qualifying row
 * per factor, then pad missing factors with 0 from InitdicYZZ. The A, B and D lookups start from
 * InitdicYZZ and let the last row per factor overwrite.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 『标九』标准单元工作量表9，表八根据所选相关定义，以及组装的选项进行相关工时计算 2023-4-17
        /// </summary>
        /// <param name="sBJFLID">标准分类ID BJFL</param>
        /// <param name="sXLXHID">型号ID</param>
        /// <param name="sDYDJID">定压等级ID</param>
        /// <param name="sBJDJLDW">报价单计量单位</param>
        /// <param name="sBJU003">换算比例</param>
        /// <param name="sXLGGID">XLXSGGXX_ID</param>
        /// <param name="sXLBZID">XLXSBZXX_ID</param>
        /// <param name="sBJDID">报价单ID</param>
        /// <returns>标准工作量切分后的 MSID=YZID 工作量</returns>
        public static Dictionary<string, double> GetBJDYZZ9(string sBJFLID, string sXLXHID, string sDYDJID, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID, string sBJDID)
        {
            // These three stay empty strings when the model has no XLXHB row, and the ranked
            // matching below then compares row columns against "".
            string sDTCLID = "";    //余热锅炉代号 DTCLID
            string sCPYT = "";      //余热炉型型 CPYT
            string sXLTXID = "";    //锅炉类型子类型 XLTXID
            string sDYDJFL = "";
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            // Reads the model attributes that table-9 rows are matched on; only the first returned
            // row is used.
            SQL.Add(" select XLXHB_DTCLID,XLXHB_CPYT,XLXHB_XLTXID from XLXHB WHERE XLXHB_XLXHID =:pXLXHID ");
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            DataSet ds = DBERP.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sDTCLID = ds.Tables[0].Rows[0][0].ToString().Trim();
                sCPYT = ds.Tables[0].Rows[0][1].ToString().Trim();
                sXLTXID = ds.Tables[0].Rows[0][2].ToString().Trim();
            }
            SQL.Clear();
            // The pressure-grade classification found here is compared with the XLXSBJDYZZ9_DYDJFL
            // column in the loop below.
            SQL.Add("select XLDYDJB_DYDJFL from XLDYDJB WHERE XLDYDJB_DYDJID =:pDYDJID ");
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet ds2 = DBERP.OpenDataSet(SQL);
            if (ds2.Tables[0].Rows.Count > 0)
            {
                sDYDJFL = ds2.Tables[0].Rows[0][0].ToString().Trim();
            }
            SQL.Clear();
            // PX counts how many of CPYT, DYDJFL and XLTXID a row fills (any value other than a
            // single space): 1 for all three, 2 for two, 3 for one, 4 for none. A NULL in any of
            // these columns leaves PX NULL, and such a row matches no branch in the loop. Ordering
            // by PX lets the loop see the most specific rows for each factor first.
            SQL.Add("select XLXSBJDYZZ9_YZZ,XLXSBJDYZZ9_YZID,XLXSTZYZ_JJFS, ");
            SQL.Add("case  WHEN XLXSBJDYZZ9_CPYT<>' ' and XLXSBJDYZZ9_DYDJFL<>' ' and XLXSBJDYZZ9_XLTXID <> ' ' then 1 ");
            SQL.Add("      WHEN ( ");
            SQL.Add("       		(XLXSBJDYZZ9_CPYT <>' ' and XLXSBJDYZZ9_DYDJFL<>' ' and XLXSBJDYZZ9_XLTXID = ' ')   ");
            SQL.Add("       	 or (XLXSBJDYZZ9_CPYT = ' ' and XLXSBJDYZZ9_DYDJFL<>' ' and XLXSBJDYZZ9_XLTXID <> ' ')   ");
            SQL.Add("       	 or (XLXSBJDYZZ9_CPYT <> ' ' and XLXSBJDYZZ9_DYDJFL=' ' and XLXSBJDYZZ9_XLTXID <> ' ')   ");
            SQL.Add("       	) then 2 ");
            SQL.Add("      WHEN ( ");
            SQL.Add("       		(XLXSBJDYZZ9_CPYT <>' ' and XLXSBJDYZZ9_DYDJFL=' ' and XLXSBJDYZZ9_XLTXID = ' ')   ");
            SQL.Add("       	 or (XLXSBJDYZZ9_CPYT = ' ' and XLXSBJDYZZ9_DYDJFL<>' ' and XLXSBJDYZZ9_XLTXID = ' ')   ");
            SQL.Add("       	 or (XLXSBJDYZZ9_CPYT = ' ' and XLXSBJDYZZ9_DYDJFL=' ' and XLXSBJDYZZ9_XLTXID <> ' ')   ");
            SQL.Add("       	) then 3 ");
            SQL.Add("      WHEN XLXSBJDYZZ9_CPYT=' ' and XLXSBJDYZZ9_DYDJFL=' ' and XLXSBJDYZZ9_XLTXID = ' ' then 4 ");
            SQL.Add("      END AS PX,XLXSBJDYZZ9_CPYT,XLXSBJDYZZ9_DYDJFL,XLXSBJDYZZ9_XLTXID ");
            SQL.Add("      from XLXSBJDYZZ9,XLXSTZYZ ");
            // In SQL, only the model's DTCLID narrows the rows; the other three attributes are
            // matched in C# by PX tier.
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZ9_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZ9_YZID and XLXSTZYZ_MXBH='BJD'");
            SQL.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add("   and XLXSBJDYZZ9_DTCLID=:pDTCLID ");
            SQL.Add(" order by PX,XLXSBJDYZZ9_YZID ");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pDTCLID").Value = sDTCLID;
            DataSet ds1 = DBERP.OpenDataSet(SQL);

            Dictionary<string, double> dic = new Dictionary<string, double>();
            CMISproSession sess = CMISproSessionManager.GetCurrentSession();
            // An empty BJU055 gives 0; otherwise the option is read as a percentage, so a value of
            // 13 becomes 0.13. Non-numeric text makes double.Parse throw.
            double dHSS = string.IsNullOrEmpty(sess.GetOption(100860000, "BJU055")) ? 0 : double.Parse(sess.GetOption(100860000, "BJU055")) / 100;
            // With no rate the division below is skipped, which also avoids dividing by exactly 1
            // for nothing.
            bool bNoHS = dHSS == 0;
            // If the quote is flagged, JJ values keep the GetHSBL product without the division.
            bool bHSBZ = IsQuoteRecalcFlagged(sBJDID);
            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                double yzz = CMISproConvert.StrToFloat(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZZ"].ToString());
                // Example for a JJ row: YZZ 226, GetHSBL 1, rate 0.13, flag false gives 226 / 1.13
                // = 200, rounded to 6 decimals. Non-JJ rows keep the stored value unchanged.
                // GetHSBL is called once per JJ row with the same arguments.
                if (ds1.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    yzz *= GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!bHSBZ && !bNoHS)
                    {
                        yzz = NumberUtils.RoundX(yzz / (1 + dHSS), 6);
                    }
                }
                // Tier 1 rows count only when all three columns equal the model's trimmed
                // attributes.
                if (ds1.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                {
                    if (ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_CPYT"].ToString().Trim().Equals(sCPYT)
                        && ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_DYDJFL"].ToString().Trim().Equals(sDYDJFL)
                        && ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_XLTXID"].ToString().Trim().Equals(sXLTXID))
                    {
                        // ContainsKey keeps the first accepted row per factor, so a more specific
                        // tier wins over later ones. Ties within a tier and factor go to whichever
                        // row the database returns first.
                        if (!dic.ContainsKey(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim(), yzz);
                        }
                    }
                }
                // && binds tighter than ||, so the row is accepted when any pair of the three
                // columns matches. The row's blank column trims to "" and so counts in a pair only
                // if the model's value is also empty.
                if (ds1.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                {
                    if (ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_CPYT"].ToString().Trim().Equals(sCPYT)
                        && ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_DYDJFL"].ToString().Trim().Equals(sDYDJFL)
                        || ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_CPYT"].ToString().Trim().Equals(sCPYT)
                        && ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_XLTXID"].ToString().Trim().Equals(sXLTXID)
                        || ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_DYDJFL"].ToString().Trim().Equals(sDYDJFL)
                        && ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_XLTXID"].ToString().Trim().Equals(sXLTXID))
                    {
                        if (!dic.ContainsKey(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim(), yzz);
                        }
                    }
                }
                // Tier 3 accepts a match on any single column, but only against a non-empty model
                // value. This stops a blank column, trimmed to "", from matching an empty model
                // attribute. For example, a row filling only DYDJFL is accepted when it equals
                // sDYDJFL.
                if (ds1.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
                {
                    if (ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_CPYT"].ToString().Trim().Equals(sCPYT) && !sCPYT.Equals("")
                        || ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_DYDJFL"].ToString().Trim().Equals(sDYDJFL) && !sDYDJFL.Equals("")
                        || ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_XLTXID"].ToString().Trim().Equals(sXLTXID) && !sXLTXID.Equals(""))
                    {
                        if (!dic.ContainsKey(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim(), yzz);
                        }
                    }
                }
                // Tier 4 rows have no attributes and act as the fallback for any factor not
                // already set.
                if (ds1.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
                {
                    if (!dic.ContainsKey(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim()))
                    {
                        dic.Add(ds1.Tables[0].Rows[i]["XLXSBJDYZZ9_YZID"].ToString().Trim(), yzz);
                    }
                }
            }
            // Every factor configured for this classification under table "9" but matched by no
            // row is added with 0, so callers can look up all expected keys.
            Dictionary<string, double> dic1 = InitdicYZZ(sBJFLID, "9");
            foreach (string key in dic1.Keys)
            {
                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, 0);
                }
            }
            return dic;
        }

        /// <summary>
        /// 『标九』标准单元工作量表A，表6根据所选相关定义，以及组装的选项进行相关工时计算
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <param name="sBJDJLDW"></param>
        /// <param name="sBJU003"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZA(string sBJFLID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDJLDW,string sBJU003, string sBJDID)
        {
            // Rows are selected by exact model, standard and pressure grade, plus a specification
            // match whose form depends on bUseTHB.
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            //标准部件新增可输入规格型号代码，加一个判断替换
            bool bUseTHB = IsSpecGroupSyncEnabled();
            string sSQL = string.Format(@"select XLXSBJDYZZA_YZZ,XLXSBJDYZZA_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZA 
                    left join XLXSTZYZ on XLXSTZYZ_JGBID=XLXSBJDYZZA_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZA_YZID and XLXSTZYZ_MXBH='BJD'
                    {0}
                    where exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)
                    and XLXSBJDYZZA_XLXHID =:pXLXHID  
                    {1}
                    and XLXSBJDYZZA_XLBZID =:pXLBZID  
                    and XLXSBJDYZZA_DYDJID =:pDYDJID  
                    order by XLXSBJDYZZA_YZID", bUseTHB ? "left join XLXSBJXLGGTHB on XLXSBJXLGGTHB.XLXSBJXLGGTHB_XLGGID = XLXSBJDYZZA_XLGGID" : "", bUseTHB ? "and isnull(XLXSBJXLGGTHB.XLXSBJXLGGTHB_XLGGIDCH,' ') =:pXLGGID" : "and REPLACE(XLXSBJDYZZA_XLGGID,'*','×') =:pXLGGID");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Add(sSQL);
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            // The parameter gets the same '*' to '×' replacement, so "10*20" compares as "10×20"
            // in either mode.
            SQL.ParamByName("pXLGGID").Value = sXLGGID.Replace('*', '×');
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            SQL.ParamByName("pDYDJID").Value = sDYDJID;
            DataSet ds = DBERP.OpenDataSet(SQL);
            // Defaults for table "A" come first; query rows then replace them.
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "A");
            CMISproSession sess = CMISproSessionManager.GetCurrentSession();
            double dHSS = string.IsNullOrEmpty(sess.GetOption(100860000, "BJU055")) ? 0 : double.Parse(sess.GetOption(100860000, "BJU055")) / 100;
            bool bNoHS = dHSS == 0;
            bool bHSBZ = IsQuoteRecalcFlagged(sBJDID);

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double yzz = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZA_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    yzz *= GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!bHSBZ && !bNoHS)
                    {
                        yzz = NumberUtils.RoundX(yzz / (1 + dHSS), 6);
                    }
                }
                // Existing keys are overwritten rather than skipped. With several rows for one
                // factor ordered only by YZID, the surviving value is whichever the database
                // returns last.
                if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZA_YZID"].ToString().Trim()))
                {
                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZA_YZID"].ToString().Trim(), yzz);
                }
                else
                {
                    dic[ds.Tables[0].Rows[i]["XLXSBJDYZZA_YZID"].ToString().Trim()] = yzz;
                }
            }
            return dic;
        }

        /// <summary>
        /// 『标九』标准单元工作量表B，表七根据所选相关定义，以及组装的选项进行相关工时计算
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sSYDWID"></param>
        /// <param name="sBJDJLDW"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBudgetAmountsTypeB(string sBJFLID, string sSYDWID, string sBJDJLDW, string sBJU003,
            string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            // Rows are selected only by unit ID SYDWID. The model, specification, standard and
            // pressure grade are used only through GetHSBL for JJ rows.
            SQL.Add(@"select XLXSBJDYZZB_YZZ,XLXSBJDYZZB_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZB,XLXSTZYZ
                    where XLXSTZYZ_JGBID=XLXSBJDYZZB_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZB_YZID and XLXSTZYZ_MXBH='BJD'
                    and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)
                    and XLXSBJDYZZB_SYDWID =:pSYDWID  
                    order by XLXSBJDYZZB_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pSYDWID").Value = sSYDWID;
            DataSet ds = DBERP.OpenDataSet(SQL);
            // Starts from the table "B" defaults, so factors without a row keep their InitdicYZZ
            // value.
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "B");
            CMISproSession sess = CMISproSessionManager.GetCurrentSession();
            double dHSS = string.IsNullOrEmpty(sess.GetOption(100860000, "BJU055")) ? 0 : double.Parse(sess.GetOption(100860000, "BJU055")) / 100;
            bool bNoHS = dHSS == 0;
            bool bHSBZ = IsQuoteRecalcFlagged(sBJDID);
            // Same scaling as the other lookups; see the table-9 loop for a worked example.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double yzz = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZB_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    yzz *= GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!bHSBZ && !bNoHS)
                    {
                        yzz = NumberUtils.RoundX(yzz / (1 + dHSS), 6);
                    }
                }
                // Later rows for the same factor overwrite earlier ones.
                if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZB_YZID"].ToString().Trim()))
                {
                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZB_YZID"].ToString().Trim(), yzz);
                }
                else
                {
                    dic[ds.Tables[0].Rows[i]["XLXSBJDYZZB_YZID"].ToString().Trim()] = yzz;
                }
            }
            return dic;
        }

        /// <summary>
        /// 『标九』标准单元工作量表C，表七根据所选相关定义，以及组装的选项进行相关工时计算
        /// </summary>
        public static Dictionary<string, double> GetBJDYZZC(string sBJDID, string sBJFLID, string sXLXHID, string sDYDJID,
            double fZXJM, string sBJDJLDW, string sBJU003, string sXLGGID, string sXLBZID)
        {
            // Starts empty so the ranked first-wins matching below sees only real rows; defaults
            // are added at the end.
            Dictionary<string, double> dic = new Dictionary<string, double>();
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Add(@"select XLXSBJDYZZC_YZID,XLXSTZYZ_JJFS, ");
            // YZZ is the base CPMLYZZ plus optional parts chosen by model flags: RDTYZZ when RDT
            // is 'Y', PBYZZ when FPCLID or PBCLID is non-blank, and NHYZZ when NHTX is 'Y'. For
            // example, base 10 with RDT 'Y', RDTYZZ 2 and the other flags off gives 12.
            SQL.Add(" XLXSBJDYZZC_CPMLYZZ + ");
            SQL.Add(" (case when XLXHB_RDT='Y' then XLXSBJDYZZC_RDTYZZ else 0 end) + ");
            SQL.Add(" (case when isnull(XLXHB_FPCLID,' ')<>' ' or isnull(XLXHB_PBCLID,' ')<>' ' then XLXSBJDYZZC_PBYZZ else 0 end) + ");
            SQL.Add(" (case when XLXHB_NHTX='Y' then XLXSBJDYZZC_NHYZZ else 0 end) as YZZ, ");
            // PX ranks by whether the catalog row names a pressure grade and the value row names a
            // quote: both gives 1, grade only 2, quote only 3, neither 4.
            SQL.Add(" case when XLXSBJXHML_DYDJID<>' ' and XLXSBJDYZZC_BJDID<>' ' then 1  ");
            SQL.Add("   when XLXSBJXHML_DYDJID<>' ' and XLXSBJDYZZC_BJDID=' ' then 2 ");
            SQL.Add("   when XLXSBJXHML_DYDJID=' ' and XLXSBJDYZZC_BJDID<>' ' then 3 ");
            SQL.Add("   when XLXSBJXHML_DYDJID=' ' and XLXSBJDYZZC_BJDID=' ' then 4  ");

            SQL.Add("   end as PX,XLXSBJXHML_DYDJID,XLXSBJDYZZC_BJDID ");
            SQL.Add("   from XLXSBJDYZZC,XLXSTZYZ,XLXSBJXHML,XLXHB ");
            SQL.Add(" where XLXSTZYZ_JGBID=XLXSBJDYZZC_JGBID  and XLXSTZYZ_TJYS='C' and XLXSTZYZ_YZID=XLXSBJDYZZC_YZID and XLXSTZYZ_MXBH='BJD' ");
            // Value rows are either generic (blank BJDID) or tied to this quote, and catalog rows
            // are generic or tied to this pressure grade. This means each PX tier reduces to
            // matching these parameters.
            SQL.Add(" and (XLXSBJDYZZC_BJDID=' ' or XLXSBJDYZZC_BJDID=:pBJDID) ");
            SQL.Add(" and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            SQL.Add(" and XLXSBJXHML_CPMLID=XLXSBJDYZZC_CPMLID and XLXSBJXHML_XLXHID=XLXHB_XLXHID ");
            SQL.Add(" and (XLXSBJXHML_DYDJID=' ' or XLXSBJXHML_DYDJID=:pDYDJID) ");
            SQL.Add(" and XLXHB_XLXHID=:pXLXHID ");
            // The lower bound ZXJMXX is inclusive, and ZXJMSX is an inclusive upper bound where 0
            // means unbounded. For example, fZXJM 50 passes XX 40/SX 60 and XX 40/SX 0 but not XX
            // 60.
            SQL.Add("   and XLXSBJDYZZC_ZXJMXX<=:pZXJM and ((XLXSBJDYZZC_ZXJMSX<>0 and XLXSBJDYZZC_ZXJMSX>=:pZXJM) or XLXSBJDYZZC_ZXJMSX=0)");
            SQL.Add(" order by PX,XLXSBJDYZZC_YZID");
            SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pDYDJID").Value = sDYDJID.Trim();
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pZXJM").Value = fZXJM;
            DataSet ds = DBERP.OpenDataSet(SQL);
            CMISproSession sess = CMISproSessionManager.GetCurrentSession();
            double dHSS = string.IsNullOrEmpty(sess.GetOption(100860000, "BJU055")) ? 0 : double.Parse(sess.GetOption(100860000, "BJU055")) / 100;
            bool bNoHS = dHSS == 0;
            // The quote ID used to filter rows also decides whether JJ values skip the division.
            bool bHSBZ = IsQuoteRecalcFlagged(sBJDID);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double yzz = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    yzz *= GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!bHSBZ && !bNoHS)
                    {
                        yzz = NumberUtils.RoundX(yzz / (1 + dHSS), 6);
                    }
                }
                // Tier 1 requires both the grade and the quote to equal the passed IDs, which the
                // trimmed column values are compared against.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("1"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJXHML_DYDJID"].ToString().Trim().Equals(sDYDJID) &&
                        ds.Tables[0].Rows[i]["XLXSBJDYZZC_BJDID"].ToString().Trim().Equals(sBJDID))
                    {
                        // First accepted row per factor wins, so quote- and grade-specific rows
                        // take precedence over generic ones.
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim(), yzz);
                        }
                    }
                }
                // Tier 2 needs only the grade to match; its value row is generic.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("2"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJXHML_DYDJID"].ToString().Trim().Equals(sDYDJID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim(), yzz);
                        }
                    }
                }
                // Tier 3 needs only the quote to match; its catalog row carries no grade.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("3"))
                {
                    if (ds.Tables[0].Rows[i]["XLXSBJDYZZC_BJDID"].ToString().Trim().Equals(sBJDID))
                    {
                        if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim()))
                        {
                            dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim(), yzz);
                        }
                    }
                }
                // Tier 4 is fully generic and fills any factor still missing.
                if (ds.Tables[0].Rows[i]["PX"].ToString().Trim().Equals("4"))
                {
                    if (!dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim()))
                    {
                        dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZC_YZID"].ToString().Trim(), yzz);
                    }
                }
            }
            // Factors configured for table "C" with no accepted row are added as 0.
            Dictionary<string, double> dic1 = InitdicYZZ(sBJFLID, "C");
            foreach (string key in dic1.Keys)
            {
                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, 0);
                }
            }
            return dic;
        }

        /// <summary>
        /// 『标九』标准单元工作量表D，表九根据所选相关定义，以及组装的选项进行相关工时计算
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sXLYSID"></param>
        /// <param name="sBJDJLDW"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sXLXHID"></param>
        /// <param name="sXLGGID"></param>
        /// <param name="sXLBZID"></param>
        /// <param name="sDYDJID"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetBJDYZZD(string sBJFLID, string sXLYSID, string sBJDJLDW, string sBJU003,
            string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sBJDID)
        {
            // ZXJM is taken from the attributes returned for this specification and model.
            // Indexing throws KeyNotFoundException if that key is absent.
            Dictionary<string, string> dictXXJGID = GetXXJGIDByXLGGID(sXLGGID, sXLXHID);
            double fZXJM = CMISproConvert.StrToFloat(dictXXJGID["ZXJM"]);
            // Table "D" defaults come first, and query rows replace them.
            Dictionary<string, double> dic = InitdicYZZ(sBJFLID, "D");
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();

            // Rows are selected by XLYSID and by the same ZXJM range rule as table C, where an SX
            // of 0 means no upper limit.
            SQL.Add(@"select XLXSBJDYZZD_YZZ,XLXSBJDYZZD_YZID,XLXSTZYZ_JJFS from XLXSBJDYZZD,XLXSTZYZ
                    where XLXSTZYZ_JGBID=XLXSBJDYZZD_JGBID and XLXSTZYZ_YZID=XLXSBJDYZZD_YZID and XLXSTZYZ_MXBH='BJD'
                    and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)
                    and XLXSBJDYZZD_XLYSID =:pXLYSID  
                    and XLXSBJDYZZD_ZXJMXX<=:pZXJM and ((XLXSBJDYZZD_ZXJMSX<>0 and XLXSBJDYZZD_ZXJMSX>=:pZXJM) or XLXSBJDYZZD_ZXJMSX=0)
                    order by XLXSBJDYZZD_YZID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pXLYSID").Value = sXLYSID;
            SQL.ParamByName("pZXJM").Value = fZXJM;
            DataSet ds = DBERP.OpenDataSet(SQL);
            CMISproSession sess = CMISproSessionManager.GetCurrentSession();
            double dHSS = string.IsNullOrEmpty(sess.GetOption(100860000, "BJU055")) ? 0 : double.Parse(sess.GetOption(100860000, "BJU055")) / 100;
            bool bNoHS = dHSS == 0;
            bool bHSBZ = IsQuoteRecalcFlagged(sBJDID);
            // JJ scaling matches the other lookups, using the specification and model passed in,
            // not the looked-up attributes.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                double yzz = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDYZZD_YZZ"].ToString());
                if (ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim() == "JJ")
                {
                    yzz *= GetHSBL(sBJDJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                    if (!bHSBZ && !bNoHS)
                    {
                        yzz = NumberUtils.RoundX(yzz / (1 + dHSS), 6);
                    }
                }
                // The last row per factor wins, replacing the default or an earlier row.
                if (dic.ContainsKey(ds.Tables[0].Rows[i]["XLXSBJDYZZD_YZID"].ToString().Trim()))
                {
                    dic[ds.Tables[0].Rows[i]["XLXSBJDYZZD_YZID"].ToString().Trim()] = yzz;
                }
                else
                {
                    dic.Add(ds.Tables[0].Rows[i]["XLXSBJDYZZD_YZID"].ToString().Trim(), yzz);
                }
            }
            return dic;
        }


    }
}
