/*
 * Lists the price tables that can be offered for a quote category on a given date, formats decimal
 * strings, and loads one price-table detail row into a keyed dictionary.
 * GetPriceTableIdsBySalesArea first gets the category's material prices and its material list from
 * GetProductCategoryPrices and GetProductCategoryMaterials. It then builds one of three queries:
 * one for a JGE category, one for the mobile flag, and a default listing that shows validity
 * dates. Values written straight into SQL text go through QuoteSqlValue; the others are bound as
 * named parameters. LoadPriceItemValues clears and reuses the SqlBuilder the caller passes in, so
 * any earlier text in that builder is lost.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using BraraRia.N_MODEL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_PUBLIC;
using BraraRia.N_PROPERTY;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Returns a dictionary of price tables keyed by JGBID; an empty dictionary means nothing
        /// matched. The format of each value depends on the branch taken: "ID|name" for JGE
        /// categories, the bare name for the mobile flag, and "ID|start至end[|name]" in the default
        /// branch.
        /// </summary>
        public static Dictionary<String, String> GetPriceTableIdsBySalesArea(String flag, String sBJFLID, String sBJRQ, String sXSQYID)
        {
            CMISproSession S;
            TDatabase dberp;
            SqlBuilder SQL;
            Dictionary<String, String> dicTmpSJGBMC;
            DataSet tmpDS;
            string sID, sMC;
            Dictionary<String, Double> dicCPMLBJCL;
            string sBJCLIDX = "";
            int i, j;
            string sYXQS = "", sYXQZ = "";
            bool bHaveTY = false;

            dberp = TContextDatabases.GetDatabase("DBERP");
            SQL = new SqlBuilder(dberp);
            dicTmpSJGBMC = new Dictionary<string, string>();
            dicTmpSJGBMC.Clear();
            tmpDS = new DataSet();

            S = CMISproSessionManager.GetCurrentSession();
            // The keys of dicCPMLBJCL are material IDs with their current prices, and each one
            // later adds a price-band filter. sBJCLIDX is a comma-separated material list that is
            // used only to add joins and sort keys.
            dicCPMLBJCL = GetProductCategoryPrices(sBJFLID, sBJRQ);
            sBJCLIDX = GetProductCategoryMaterials(sBJFLID);

            // A category whose MXBH is JGE skips every date, option and price filter, and lists
            // only the JGE tables that its JGBIDS permits.
            if (CMISproDataBase.ExistsRecord("DBERP", string.Format(@"select 1 from XLXSBJFL where XLXSBJFL_BJFLID='{0}' and XLXSBJFL_MXBH='JGE'", QuoteSqlValue(sBJFLID))))
            {
                SQL.Clear();
                SQL.Add("select XLXSJGB_JGBID,XLXSJGB_JGBMC from XLXSJGB ");
                SQL.Add(" where XLXSJGB_MXBH='JGE' ");
                SQL.Add(" and exists(select 1 from XLXSBJFL where XLXSBJFL_BJFLID=:pBJFLID");
                // An empty JGBIDS permits every table. Wrapping both sides in commas makes the
                // match exact on one list item: ",P1,P12," matches ",P1," but does not match
                // ",P,".
                SQL.Add("               and (isnull(XLXSBJFL_JGBIDS,' ')=' ' or ','||rtrim(XLXSBJFL_JGBIDS)||',' like '%,'||rtrim(XLXSJGB_JGBID)||',%'))");
                SQL.Add(" order by XLXSJGB_JGBID ");
                SQL.ParamByName("pBJFLID").Value = sBJFLID;
                tmpDS = dberp.OpenDataSet(SQL);
                for (i = 0; i < tmpDS.Tables[0].Rows.Count; i++)
                {
                    sID = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim();
                    sMC = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim();
                    dicTmpSJGBMC.Add(sID, sID + "|" + sMC);
                }
            }
            else
            {
                SQL.Clear();
                SQL.Add("select XLXSJGB_JGBID,XLXSJGB_YXQS,XLXSJGB_YXQZ,XLXSJGB_JGBMC,XLXSJGB_TJYS, XLXSJGB_JGBIDS from XLXSJGB ");
                if (!sBJCLIDX.Equals(""))
                {
                    j = 0;
                    // Each listed material gets its own left join, with aliases A0, A1 and so on.
                    // For "CU,AL", A0 carries CU's band and A1 carries AL's band. The joins do not
                    // filter rows; they only supply the HSJGS values used in the ORDER BY clauses
                    // below.
                    foreach (string sBJCL in sBJCLIDX.Split(','))
                    {
                        sID = sBJCL;
                        sMC = "A" + j.ToString().Trim();
                        SQL.Add("left join XLXSJGBCLHQFD " + sMC);
                        SQL.Add(" on " + sMC + ".XLXSJGBCLHQFD_MXBH=XLXSJGB_MXBH ");
                        SQL.Add(" and " + sMC + ".XLXSJGBCLHQFD_JGBID=XLXSJGB_JGBID ");
                        SQL.Add(" and " + sMC + ".XLXSJGBCLHQFD_BJCLID='" + QuoteSqlValue(sBJCL) + "' ");
                        j = j + 1;
                    }
                }
                // A null start date counts as 1900-01-01, so a table with no start date passes
                // this filter for any quote date.
                SQL.Add(" where XLXSJGB_MXBH='JGB' and isnull(XLXSJGB_YXQS, convert(datetime, '1900-01-01')) <= '" + QuoteSqlValue(sBJRQ) + "' ");
               
                if (!S.GetOption(100860018, "BJU016").Equals(""))
                {
                    // When option BJU016 is set, only tables whose CPMLID is blank or equal to
                    // that option value remain.
                    SQL.Add(" and (isnull(XLXSJGB_CPMLID,' ')=' ' or " + CMISproDataBase.GetWhereEqual("XLXSJGB_CPMLID", S.GetOption(100860018, "BJU016")) + ") ");
                }
                // The table's TJYS must appear as a substring of the category's JGBTJYSS. The
                // category's JGBIDS must then be empty, name this table, or hold the CUR item; CUR
                // keeps tables whose end date is today or later, and a null end date counts as
                // 9999-12-31.
                SQL.Add(" and exists(select 1 from XLXSBJFL where XLXSBJFL_BJFLID=:pBJFLID and XLXSBJFL_JGBTJYSS like '%'||rtrim(XLXSJGB_TJYS)||'%'");
                SQL.Add("     and (isnull(XLXSBJFL_JGBIDS,' ')=' ' or ','||rtrim(XLXSBJFL_JGBIDS)||',' like '%,'||rtrim(XLXSJGB_JGBID)||',%' ");
                SQL.Add("         or (','||rtrim(XLXSBJFL_JGBIDS)||',' like '%,CUR,%' and  isnull(XLXSJGB_YXQZ, convert(datetime, '9999-12-31')) >= '" + DateTime.Now.ToShortDateString() + "') ");
                SQL.Add("         )");
                SQL.Add("     and (isnull(XLXSBJFL_CPMLID,' ')=' ' or XLXSBJFL_CPMLID=XLXSJGB_CPMLID)");
                SQL.Add("           )");
                // Each priced material requires a band row where HSJGS is at most the price and
                // HSJGZ is either 0 (no upper bound) or at least the price. For a price of 52000,
                // a band 50000–0 passes, but a band 50000–51000 rejects the table.
                foreach (string sBJCLID in dicCPMLBJCL.Keys)
                {
                    SQL.Add(" and exists(select 1 from XLXSJGBCLHQFD where XLXSJGBCLHQFD_MXBH=XLXSJGB_MXBH and XLXSJGBCLHQFD_JGBID=XLXSJGB_JGBID");
                    SQL.Add(string.Format("            and XLXSJGBCLHQFD_BJCLID='{0}' and XLXSJGBCLHQFD_HSJGS<={1} and (XLXSJGBCLHQFD_HSJGZ=0 or XLXSJGBCLHQFD_HSJGZ>={1})", QuoteSqlValue(sBJCLID), dicCPMLBJCL[sBJCLID]));
                    SQL.Add("           ) ");
                }
                // The parameter is bound before the ORDER BY text is appended, because the same
                // named parameter serves both branches.
                SQL.ParamByName("pBJFLID").Value = sBJFLID;
                // The flag is matched against one fixed literal; every other value goes to the
                // default branch.
                if (flag.ToUpper().Equals("手机端价格表报价"))
                {
                    // The material sort columns each end in a comma, and XLXSJGB_YXQS follows
                    // them, so the ORDER BY stays well formed whether or not there are materials.
                    SQL.Add(" order by XLXSJGB_TJYS, ");
                    if (!sBJCLIDX.Equals(""))
                    {
                        j = 0;
                        foreach (string sBJCL in sBJCLIDX.Split(','))
                        {
                            sID = sBJCL;
                            sMC = "A" + j.ToString().Trim();
                            SQL.Add(sMC + ".XLXSJGBCLHQFD_HSJGS desc," );
                            j = j + 1;
                        }
                    }
                    SQL.Add(" XLXSJGB_YXQS desc, XLXSJGB_JGBID");

                    tmpDS = dberp.OpenDataSet(SQL);
                    if (tmpDS.Tables[0].Rows.Count > 0)
                    {
                        bHaveTY = false;
                        // TJYS 0 tables are added first. Each TJYS 1 table is followed by the TJYS
                        // 2 tables whose JGBIDS list names it. TJYS 2 tables are added on their
                        // own only when no TJYS 1 table was found.
                        for (i = 0; i < tmpDS.Tables[0].Rows.Count; i++)
                        {
                            if (tmpDS.Tables[0].Rows[i]["XLXSJGB_TJYS"].ToString().Trim().Equals("0"))
                            {
                                sID = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim();
                                sMC = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim();
                                dicTmpSJGBMC.Add(sID, sMC);
                            }
                        }
                        for (i = 0; i < tmpDS.Tables[0].Rows.Count; i++)
                        {
                            if (tmpDS.Tables[0].Rows[i]["XLXSJGB_TJYS"].ToString().Trim().Equals("1"))
                            {
                                sID = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim();
                                sMC = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim();
                                dicTmpSJGBMC.Add(sID, sMC);
                                bHaveTY = true;

                                //可使用的通用价格表
                                for (j = 0; j < tmpDS.Tables[0].Rows.Count; j++)
                                {
                                    if (tmpDS.Tables[0].Rows[j]["XLXSJGB_TJYS"].ToString().Trim().Equals("2"))
                                    {
                                        // The commas on both sides make this an exact item match.
                                        // With JGBIDS "T1,T12" and ID "T1", ",T1,T12," contains
                                        // ",T1,", but ID "T" would not match.
                                        if (("," + tmpDS.Tables[0].Rows[j]["XLXSJGB_JGBIDS"].ToString().Trim() + ",").IndexOf("," + tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim() + ",") > -1)
                                        {
                                            dicTmpSJGBMC.Add(tmpDS.Tables[0].Rows[j]["XLXSJGB_JGBID"].ToString().Trim(), tmpDS.Tables[0].Rows[j]["XLXSJGB_JGBMC"].ToString().Trim());
                                        }
                                    }
                                }
                            }
                        }
                        if (bHaveTY == false)
                        {
                            for (i = 0; i < tmpDS.Tables[0].Rows.Count; i++)
                            {
                                if (tmpDS.Tables[0].Rows[i]["XLXSJGB_TJYS"].ToString().Trim().Equals("2"))
                                {
                                    dicTmpSJGBMC.Add(tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim(), tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim());
                                }
                            }
                        }
                    }
                }
                else
                {                   
                    // Tables are limited to the sales area only when the JGB category's TJYS list
                    // contains the item 2 and an area is given. The pattern "%,A01,%" then matches
                    // A01 as a whole item in XSQYIDS.
                    if (CMISproDataBase.ExistsRecord("DBERP", string.Format(@"select 1 from XLXSBJFL where XLXSBJFL_BJFLID='{0}' and XLXSBJFL_MXBH='JGB' and ',' || rtrim(XLXSBJFL_JGBTJYSS) || ',' like '%,2,%'", QuoteSqlValue(sBJFLID))))
                    {
                        if (!sXSQYID.Equals(""))
                        {
                            SQL.Add(" and ','|| rtrim(XLXSJGB_XSQYIDS) ||',' like :pXSQYID and  XLXSJGB_TJYS='2' ");
                            SQL.ParamByName("pXSQYID").Value = "%," + sXSQYID + ",%";
                        }
                    }
                    SQL.Add(" order by ");
                    if (!sBJCLIDX.Equals(""))
                    {
                        j = 0;
                        foreach (string sBJCL in sBJCLIDX.Split(','))
                        {
                            sID = sBJCL;
                            sMC = "A" + j.ToString().Trim();
                            SQL.Add(sMC + ".XLXSJGBCLHQFD_HSJGS desc," );
                            j = j + 1;
                        }
                    }
                    // Rows are sorted by the highest material band first, then the newest start
                    // date, then the latest end date, with a null end date sorting as the latest.
                    SQL.Add(" XLXSJGB_YXQS desc,ISNULL(XLXSJGB_YXQZ,'9999-12-31') desc, XLXSJGB_JGBID desc");

                    tmpDS = dberp.OpenDataSet(SQL);
                    for (i = 0; i < tmpDS.Tables[0].Rows.Count; i++)
                    {
                        sID = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBID"].ToString().Trim();
                        sYXQS = tmpDS.Tables[0].Rows[i]["XLXSJGB_YXQS"].ToString().Trim();
                        sYXQZ = tmpDS.Tables[0].Rows[i]["XLXSJGB_YXQZ"].ToString().Trim();
                        sMC = tmpDS.Tables[0].Rows[i]["XLXSJGB_JGBMC"].ToString().Trim();
                        // An empty date is shown as "--". Any other date is reformatted by
                        // CMISproConvert.ConvertDate before being joined into the display value.
                        if (sYXQS.Equals("")) sYXQS = "--"; else sYXQS = CMISproConvert.ConvertDate(sYXQS);
                        if (sYXQZ.Equals("")) sYXQZ = "--"; else sYXQZ = CMISproConvert.ConvertDate(sYXQZ);
                        // A table with no name gets the value "ID|start至end", with no trailing
                        // separator.
                        if (sMC.Equals(""))
                        {
                            dicTmpSJGBMC.Add(sID, sID + "|" + sYXQS + "至" + sYXQZ);
                        }
                        else
                        {
                            dicTmpSJGBMC.Add(sID, sID + "|" + sYXQS + "至" + sYXQZ + "|" + sMC);
                        }
                    }
                }
            }
            return dicTmpSJGBMC;
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal: null becomes "", and each quote
        /// is doubled, so "O'Neil" becomes "O''Neil".
        /// </summary>
        private static string QuoteSqlValue(string sValue)
        {
            return (sValue ?? "").Replace("'", "''");
        }

        /// <summary>
        /// A grid cell's text as a quoted argument of a script call in an HTML attribute: the
        /// cell's HTML entities decoded, then escaped for the script string and the attribute.
        /// </summary>
        public static string strJsArg(string s)
        {
            return System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlDecode(s)));
        }

        /// <summary>
        /// Pads the digits after the point with zeros up to at least x digits and never shortens
        /// them. For example, "3.5" with x=3 gives "3.500", and "3.1234" with x=3 is unchanged.
        /// </summary>
        public static string strPadRight(string s, int x)
        {
            string sT;
            string sZero;
            sT = s;
            // This branch runs when the text splits into exactly two parts at '.'. Any other text
            // gets "." plus x zeros only when x is positive, so "12" with x=2 gives "12.00" and
            // "12" with x=0 stays "12".
            if (sT.Split('.').Length == 2)
            {
                sT = sT.Split('.')[0] + "." + sT.Split('.')[1].PadRight(x, '0');
            }
            else
            {
                sZero = "0";
                if (x > 0)
                {
                    // "0".PadRight(x,'0') produces exactly x zeros for any x of 1 or more.
                    sZero = sZero.PadRight(x, '0');
                    sT = sT + "." + sZero;
                }
            }
            return sT;
        }
        
        /// <summary>
        /// Fills the caller's dictionary with the price fields of the first detail row that matches
        /// the table and the four item IDs. The dictionary is cleared first, so no match leaves it
        /// empty.
        /// </summary>
        public static void LoadPriceItemValues(TDatabase dberp, SqlBuilder SQL, string sJGBID, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, ref Dictionary<string, string> dicTmpBJCP)
        {
            DataSet tmpDS;
            dicTmpBJCP.Clear();

            SQL.Clear();
            SQL.Add("select XLXSJGBMX_XH,XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSBJ,XLXSJGBMX_WSBJ,XLXSJGBMX_HSJJM,XLXSJGBMX_WSJJM,XLXSJGBMX_HSBJM,XLXSJGBMX_WSBJM, ");
            // SYJGBXH falls back to the row's own XH when SYXH is 0. For example, XH 7 with SYXH 0
            // gives 7, and XH 7 with SYXH 3 gives 3.
            SQL.Add(" case when XLXSJGBMX_SYXH=0 then XLXSJGBMX_XH else XLXSJGBMX_SYXH end as SYJGBXH,XLXSJGBMX_YSJDZ,XLXSJGBMX_CLCBYSJDZ ");
            SQL.Add("from XLXSJGBMX ");
            SQL.Add("where  XLXSJGBMX_JGBID = :pJGBID");
            SQL.Add(" and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID and XLXSJGBMX_XLBZID=:pXLBZID and XLXSJGBMX_DYDJID=:pDYDJID");

            SQL.Add(" order by XLXSJGBMX_XH");
            SQL.ParamByName("pJGBID").Value = sJGBID;
            SQL.ParamByName("pXLXHID").Value = sXLXHID;
            SQL.ParamByName("pXLGGID").Value = sXLGGID;
            SQL.ParamByName("pXLBZID").Value = sXLBZID;
            SQL.ParamByName("pDYDJID").Value = sDYDJID;

            tmpDS = dberp.OpenDataSet(SQL);
            // Only the lowest XH row is read, because the query sorts by XH. JGBXH3 holds that
            // row's own XH, and JGBXH1 holds the derived SYJGBXH.
            if (tmpDS.Tables[0].Rows.Count > 0)
            {
                dicTmpBJCP.Add("JGBXH3", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_XH"].ToString().Trim());
                dicTmpBJCP.Add("JGBXH1", tmpDS.Tables[0].Rows[0]["SYJGBXH"].ToString().Trim());
                dicTmpBJCP.Add("YSJDZ", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_YSJDZ"].ToString().Trim());
                dicTmpBJCP.Add("CLCBYSJDZ", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_CLCBYSJDZ"].ToString().Trim());
                dicTmpBJCP.Add("HSJJ", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJ"].ToString().Trim());
                dicTmpBJCP.Add("WSJJ", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJ"].ToString().Trim());
                dicTmpBJCP.Add("HSBJ", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJ"].ToString().Trim());
                dicTmpBJCP.Add("WSBJ", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJ"].ToString().Trim());
                dicTmpBJCP.Add("HSJJM", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_HSJJM"].ToString().Trim());
                dicTmpBJCP.Add("WSJJM", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_WSJJM"].ToString().Trim());
                dicTmpBJCP.Add("HSBJM", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_HSBJM"].ToString().Trim());
                dicTmpBJCP.Add("WSBJM", tmpDS.Tables[0].Rows[0]["XLXSJGBMX_WSBJM"].ToString().Trim());
            }
        }

    }  
   
}
