/*
 * Recomputes the cost columns XLXSCLQD_JGBWSCB and XLXSCLQD_JGBHSCB of material-list rows and,
 * when no quote key is given, copies the resulting prices into the XLXSJGBMX lines of a price
 * table. UpdateCLCB first reads flags from the database: whether any XLXSBJCL row has BJHQ '2',
 * whether a second price table drives a difference calculation, whether a product-catalogue limit
 * applies, and which price source code sBJRHQ holds. It then checks that processing-linked
 * materials share one price. Next it lists the XLJGCZBML pairs to work on and, for each pair,
 * prices the BJHQ '1' columns in one merge and the BJHQ '2' columns in a second merge or through a
 * staging table. Every statement is built in the shared SqlBuilder SQL, cleared before each use,
 * so the order of Clear, Add, ParamByName and execution matters. A negative stored cost marks a
 * row where a column with positive quantity found no price.
 */
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Func;
using BraraRia.N_MISPRO.Output;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_PUBLIC.Func;
using BraraRia.N_WORKFLOW;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.SalesQuote
{
    public partial class PriceFactorList
    {
        /// <summary>
        /// Works on every XLJGCZBML pair that the arguments select and writes cost into XLXSCLQD;
        /// with an empty sBJDID it also writes prices into XLXSJGBMX. sBJDID switches between quote
        /// mode (non-empty) and price-table mode (empty). sJGCZBID and sJGCZBBBID narrow the work
        /// to one pair. maxXH, iMinXH and sBJDXHList limit which lines are touched. iXSWS is the
        /// decimal count used in rounding, and sJSBLFS picks the rounding rule. sJGBID1, the
        /// TBJCLID/LBJCLID ids and dTJ_JGBBJ/dLJ_JGBBJ steer override pricing. Strings such as
        /// sJGBID1, sBJDID, sJGCZBID, sJSBLFS, sBU003 and sBJDXHList are dereferenced without null
        /// checks, so callers must pass at least empty strings.
        /// </summary>
        public static void UpdateCLCB(TDatabase dberp, SqlBuilder SQL,
            string sJGBID, string sJGCZBID, string sJGCZBBBID, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, double maxXH,
            string sJGBID1,
            string sTBJCLID_JGBBJ, string sLBJCLID_JGBBJ, double dTJ_JGBBJ, double dLJ_JGBBJ,
            string sBJDID, int iMinXH, string sBJDXHList
            ,string sBJU003)
        {
            // These two keys are later pasted into SQL text with string.Format instead of being
            // bound as parameters, so a single quote is doubled to keep the literal closed; a null
            // key becomes an empty string here.
            string sJGBIDSql = (sJGBID ?? "").Replace("'", "''");
            string sBJDIDSql = (sBJDID ?? "").Replace("'", "''");
            //判断是否导入基础表
            bool bImport = false;
            // ExistsRecord is used as a yes/no test on whether the query yields a row. bImport
            // becomes true as soon as any XLXSBJCL material has XLXSBJCL_BJHQ '2'. It gates the
            // linked-material price check and, through bBJCLDJ, the second pricing pass for BJHQ
            // '2' columns.
            if (CMISproDataBase.ExistsRecord("DBERP",
                "select top 1 XLXSBJCL_BJCLID from XLXSBJCL where XLXSBJCL_BJHQ='2'"))
            {
                bImport = true;
            }
            //判断当前是否是模拟计算的精确到末端产品目录
            bool bJGBBJ = false;
            // bJGBBJ is only considered when a second price table sJGBID1 is supplied. It becomes
            // true when the XLXSJGB row of sJGBID has XLXSJGB_TJYS '3'. When true, the first merge
            // prices each material as the difference between two XLXSCLHQ price tables, and it
            // skips the negative missing-price marker.
            if (!sJGBID1.Equals(""))
            {
                if (CMISproDataBase.ExistsRecord("DBERP",
                    string.Format("select 1 from XLXSJGB where XLXSJGB_JGBID='{0}' and XLXSJGB_TJYS='3'",
                        sJGBIDSql)))
                    bJGBBJ = true;
            }
            //判断报价单中产品目录计算是否需要限制产品目录
            bool bCPML = false;
            // sCPML ends up as a SQL IN-list literal such as ('A1','B2'), or stays empty when no
            // catalogue limit applies. It is only used when bCPML is true.
            string sCPML = string.Empty;
            // The catalogue limit needs both a sJGBID that XLBJDUtils.IsJGEJGB accepts and a quote
            // key. The limit comes from the XLXSCPML row reached through the quote's XLXSBJFL
            // category; rows with a blank XLXSCPML_CPMLIDS are excluded in SQL, so a returned row
            // always carries a list.
            if (XLBJDUtils.IsJGEJGB(sJGBID) && !sBJDID.Equals(""))
            {
                SQL.Clear();
                SQL.Add(@"select  XLXSCPML_CPMLIDS
                                from XLXSBJD 
                                left join  XLXSBJFL on XLXSBJD_BJFLID=XLXSBJFL_BJFLID
                                left join XLXSCPML on XLXSCPML_CPMLID=XLXSBJFL_CPMLID
                                where XLXSBJD_BJDID=:pBJDID  and isnull(XLXSCPML_CPMLIDS,' ')<>' ' ");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                DataSet ds = dberp.OpenDataSet(SQL);
                // Only the first row is used. If the join yields several rows, the others are
                // ignored.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    bCPML = true;
                    string sTemp = ds.Tables[0].Rows[0][0].ToString().Trim();
                    // Each comma-separated id is quoted and its single quotes doubled. For
                    // example, "A1,B2" becomes ('A1','B2'). The trailing comma of the loop is
                    // trimmed before the closing parenthesis is added.
                    string[] aCPML = sTemp.Split(',');
                    sCPML = "(";
                    for (int i = 0; i < aCPML.Length; i++)
                    {
                        sCPML +=   "'" + aCPML[i].Replace("'", "''") + "',";
                    }
                    sCPML = sCPML.TrimEnd(',') + ")";
                }
            }

            #region 不限于报价单的逻辑
            // These quote-derived values stay empty or zero in price-table mode. They are still
            // referenced later when building CASE expressions for quote material prices, so they
            // must exist even when there is no quote.
            string sBJFLID = "";
            string sBJRQ = "";
            string sTBJCLID_BJDBJ = "";
            string sLBJCLID_BJDBJ = "";
            double dTJ_BJDBJ = 0;
            double dLJ_BJDBJ = 0;
            string sBJRHQ = "JGBHQ";//行情：JGBHQ-价格表行情; BJRHQ-报价日行情; BJDHQ-报价单行情;BJRCLHQ-报价日材料行情
            // bBJDCLHQ is only ever set inside the quote branch. It selects which quote-based
            // material-list query is built.
            bool bBJDCLHQ = false;
            // In quote mode the quote row and its category give the quote date sBJRQ, the two
            // override material ids and the dTJ_BJDBJ/dLJ_BJDBJ values. These feed the quote
            // material-price CASE expressions later on.
            if (!sBJDID.Trim().Equals(""))
            {
                SQL.Clear();
                SQL.Add("select XLXSBJD_BJFLID,XLXSBJD_BJRQ,XLXSBJD_TJ,XLXSBJD_LJ, ");
                SQL.Add("       XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_TBJCLID,XLXSBJFL_LBJCLID");
                SQL.Add("  from XLXSBJD");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                DataSet ds = dberp.OpenDataSet(SQL);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    sBJFLID = ds.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                    sBJRQ = ds.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim();
                    // The override ids are doubled for quotes here because they are later
                    // formatted straight into SQL text, not bound as parameters.
                    sTBJCLID_BJDBJ = ds.Tables[0].Rows[0]["XLXSBJFL_TBJCLID"].ToString().Trim().Replace("'", "''");
                    sLBJCLID_BJDBJ = ds.Tables[0].Rows[0]["XLXSBJFL_LBJCLID"].ToString().Trim().Replace("'", "''");
                    // StrToFloat converts the text form of the column. The resulting doubles are
                    // later formatted into SQL text with their default string form.
                    dTJ_BJDBJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJD_TJ"].ToString());
                    dLJ_BJDBJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJD_LJ"].ToString());
                    string sHQLY = ds.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                    // The price source is chosen in this order. With XLXSBJFL_BJDHQLY '1', sBJRHQ
                    // is BJRCLHQ if the category lists any XLXSBJFLBJRHQCL materials, otherwise
                    // JGBHQ. BJDHQ then replaces it only when XLXSBJFL_TZCLHQ is 'Y' and the quote
                    // has its own XLXSBJDCLHQ prices. With any other BJDHQLY value, BJRHQ is used,
                    // again replaced by BJDHQ when quote prices exist. If the quote row is
                    // missing, sBJRHQ keeps JGBHQ.
                    if (sHQLY.Equals("1"))
                    {
                        if (CMISproDataBase.ExistsRecord("DBERP",
                            string.Format("select top 1 XLXSBJFLBJRHQCL_BJCLID from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID='{0}'", sBJFLID.Replace("'", "''"))))
                        {
                            sBJRHQ = "BJRCLHQ";
                        }
                        else
                            sBJRHQ = "JGBHQ";
                        if (ds.Tables[0].Rows[0]["XLXSBJFL_TZCLHQ"].ToString().Trim().Equals("Y"))
                        {
                            if (CMISproDataBase.ExistsRecord("DBERP",
                            string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", sBJDIDSql)))
                                sBJRHQ = "BJDHQ";
                        }
                    }
                    else
                    {
                        sBJRHQ = "BJRHQ";
                        if (CMISproDataBase.ExistsRecord("DBERP",
                            string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", sBJDIDSql)))
                            sBJRHQ = "BJDHQ";
                    }
                }
                // This check runs on sJGBID, not on the quote. It sets bBJDCLHQ when any XLXSJGBMX
                // line of that price table has XLXSJGBMX_SYXH above zero.
                if (CMISproDataBase.ExistsRecord("DBERP",
                    string.Format("select top 1 XLXSJGBMX_XH from XLXSJGBMX where XLXSJGBMX_JGBID='{0}' and XLXSJGBMX_SYXH>0.0", sJGBIDSql)))
                {
                    bBJDCLHQ = true;
                }
            }
            bool bBJCLDJ = false;

            // bBJCLDJ decides whether BJHQ '2' columns are priced by material. It requires
            // bImport. It is then true unless bJGBBJ is set, and even with bJGBBJ set it is true
            // when the quote uses its own prices. For example, bImport true, bJGBBJ true and
            // sBJRHQ BJRHQ gives false; the same with BJDHQ gives true.
            bBJCLDJ = (bImport && (!bJGBBJ || sBJRHQ.Equals("BJDHQ")));

            //检查存在加工关系的物料价格是否一致
            if (bImport)
            {
                // XLXSBJCLWL pairs each material XLXSBJCLWL_WLID with the material
                // XLXSBJCLWL_JGYWLID it is linked to by processing; '-' means no link. The query
                // only returns linked pairs, and names from WL are joined for the error text.
                SQL.Clear();
                SQL.Add(" select XLXSBJCLWL_WLID,A.WL_MC as WLMC,XLXSBJCLWL_JGYWLID,B.WL_MC as JGYWLMC ");
                SQL.Add(" from XLXSBJCLWL ");
                SQL.Add(" left join WL A on A.WL_WLID = XLXSBJCLWL_WLID ");
                SQL.Add(" left join WL B on B.WL_WLID = XLXSBJCLWL_JGYWLID ");
                SQL.Add(" where XLXSBJCLWL_JGYWLID <> '-' ");
                DataSet dsJGGX = dberp.OpenDataSet(SQL);
                if (dsJGGX.Tables[0].Rows.Count > 0)
                {
                    // dicWLHSJG maps a material id to one price. Because entries are only added
                    // when the key is absent, the first source read wins. In quote mode, quote
                    // prices from XLXSBJDWLHQ therefore take precedence over dated XLXSWLHQ
                    // prices.
                    Dictionary<string, double> dicWLHSJG = new Dictionary<string, double>();
                    string sHQTip = "";
                    if (!sBJDID.Trim().Equals(""))
                    {
                        // sHQTip extends the error text thrown later with a hint about quote
                        // prices. It stays empty in price-table mode.
                        sHQTip += "或更新报价单材料行情";
                        SQL.Clear();
                        SQL.Add(" select XLXSBJDWLHQ_WLID,");
                        // For a quote material derived from one of the two override materials, the
                        // price is the quote override value times XLXSBJDWLHQ_JGBL1 plus the fixed
                        // add-on column. For example, an override of 10, JGBL1 of 1.2 and an
                        // add-on of 0.5 give 12.5. Any other row keeps its stored price. Only the
                        // HSJG column of this result is read into the dictionary.
                        SQL.Add(string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ));
                        SQL.Add("              else XLXSBJDWLHQ_WSJG end as WSJG, ");
                        SQL.Add(string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ));
                        SQL.Add(string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ));
                        SQL.Add("              else XLXSBJDWLHQ_HSJG end as HSJG ");
                        SQL.Add(" from XLXSBJDWLHQ where XLXSBJDWLHQ_BJDID = :pBJDID ");
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        DataSet dsBJDWLHQ = dberp.OpenDataSet(SQL);
                        if (dsBJDWLHQ.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsBJDWLHQ.Tables[0].Rows)
                            {
                                string sWLID = dr["XLXSBJDWLHQ_WLID"].ToString().Trim();
                                if (!dicWLHSJG.ContainsKey(sWLID))
                                    dicWLHSJG.Add(sWLID, CMISproConvert.StrToFloat(dr["HSJG"].ToString().Trim()));
                            }
                        }
                        // This picks, per material in the shared rows (XLXSWLHQ_JGBID is a single
                        // space), the row with the latest XLXSWLHQ_YXQS not after the quote date.
                        // That row must also be still open: its XLXSWLHQ_YXQZ is on or after the
                        // date, or null.
                        SQL.Clear();
                        SQL.Add(" select WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG ");
                        SQL.Add(" from XLXSWLHQ, ");
                        SQL.Add(" (select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
                        SQL.Add(" from XLXSWLHQ where XLXSWLHQ_JGBID=' ' ");
                        SQL.Add(" and XLXSWLHQ_YXQS<=:pBJRQ and (XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
                        SQL.Add(" group by XLXSWLHQ_WLID ");
                        SQL.Add(" ) wlhq ");
                        SQL.Add(" where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS ");
                        // sBJRQ is the trimmed text of XLXSBJD_BJRQ and is passed as the date
                        // bound of both comparisons.
                        SQL.ParamByName("pBJRQ").Value = sBJRQ;
                        DataSet dsWLHQ = dberp.OpenDataSet(SQL);
                        if (dsWLHQ.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsWLHQ.Tables[0].Rows)
                            {
                                string sWLID = dr["WLID"].ToString().Trim();
                                if (!dicWLHSJG.ContainsKey(sWLID))
                                    dicWLHSJG.Add(sWLID, CMISproConvert.StrToFloat(dr["XLXSWLHQ_HSJG"].ToString().Trim()));
                            }
                        }
                    }
                    else
                    {
                        // Without a quote the same latest-effective lookup is used, with today's
                        // date as the bound.
                        SQL.Clear();
                        SQL.Add(" select WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG ");
                        SQL.Add(" from XLXSWLHQ, ");
                        SQL.Add(" (select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
                        SQL.Add(" from XLXSWLHQ where XLXSWLHQ_JGBID=' ' ");
                        SQL.Add(" and XLXSWLHQ_YXQS<=:pBJRQ and (XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
                        SQL.Add(" group by XLXSWLHQ_WLID ");
                        SQL.Add(" ) wlhq ");
                        SQL.Add(" where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS ");
                        // ToShortDateString formats the date in the current culture's short
                        // pattern, so the database must be able to read that text as a date.
                        SQL.ParamByName("pBJRQ").Value = DateTime.Now.ToShortDateString().Trim();
                        DataSet dsWLHQ = dberp.OpenDataSet(SQL);
                        if (dsWLHQ.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsWLHQ.Tables[0].Rows)
                            {
                                string sWLID = dr["WLID"].ToString().Trim();
                                if (!dicWLHSJG.ContainsKey(sWLID))
                                    dicWLHSJG.Add(sWLID, CMISproConvert.StrToFloat(dr["XLXSWLHQ_HSJG"].ToString().Trim()));
                            }
                        }
                    }
                    // Each linked pair is checked against the dictionary. A material with no
                    // price, or a price of zero, counts as unknown and never fails the check.
                    foreach (DataRow dr in dsJGGX.Tables[0].Rows)
                    {
                        string sWLID = dr["XLXSBJCLWL_WLID"].ToString().Trim();
                        double dWLJG = 0;
                        if (dicWLHSJG.ContainsKey(sWLID))
                            dWLJG = dicWLHSJG[sWLID];
                        string sJGYWLID = dr["XLXSBJCLWL_JGYWLID"].ToString().Trim();
                        double dJGYWLJG = 0;
                        if (dicWLHSJG.ContainsKey(sJGYWLID))
                            dJGYWLJG = dicWLHSJG[sJGYWLID];
                        // The check fails only when both prices are known and differ. For example,
                        // 52.3 against 52.3 passes, 52.3 against 0 passes, and 52.3 against 51.0
                        // throws. The exception aborts the whole update before any cost is
                        // written.
                        if (dWLJG != dJGYWLJG && dWLJG != 0 && dJGYWLJG != 0)
                        {
                            throw new Exception("【" + sWLID + "|" + dr["WLMC"].ToString().Trim() + "|" + dWLJG.ToString()
                                + "】与【" + dr["JGYWLMC"].ToString().Trim() + "|" + dJGYWLJG.ToString()
                                + "】存在加工关系，但价格不一致，无法计算，请检查物料行情数据" + sHQTip + "！");
                        }
                    }
                }
            }

            //需要计算的材料清单
            if (!sJGCZBID.Trim().Equals(""))
            {
                SQL.Clear();
                // With an explicit pair the keys are echoed back as constants. The query returns
                // one row per matching XLJGCZBML row with its XLJGCZBML_CZBLX, and none if the
                // pair is unknown.
                SQL.Add("select :pJGCZBID as XLXSCLQD_JGCZBID,:pJGCZBBBID as XLXSCLQD_JGCZBBBID, XLJGCZBML_CZBLX from XLJGCZBML where XLJGCZBML_JGCZBID=:pJGCZBID");
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
            }
            else if (sBJDID.Trim().Equals(""))
            {
                // In price-table mode the pairs come from the material lists of the price table's
                // lines. Only lines with XLXSJGBMX_SYXH 0 and list rows with XLXSCLQD_WPID 'ZZZZ'
                // count. DISTINCT collapses lines that share a pair.
                SQL.Clear();
                SQL.Add("select distinct XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLJGCZBML_CZBLX");
                SQL.Add(" from XLXSJGBMX");
                SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID");
                SQL.Add("                    and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID");
                SQL.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLXSCLQD_JGCZBID");
                SQL.Add(" where XLXSJGBMX_JGBID=:pJGBID");
                SQL.Add("   and isnull(XLXSCLQD_JGCZBID,' ')<>' ' and XLXSCLQD_WPID='ZZZZ'");
                SQL.Add("   and XLXSJGBMX_SYXH=0 ");
                // This condition can never be true inside this branch, since the branch is only
                // reached when sJGCZBID is empty.
                if (!sJGCZBID.Trim().Equals(""))
                {
                    SQL.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID");
                    SQL.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                }
                if (!sJGCZBBBID.Trim().Equals(""))
                {
                    SQL.Add(" and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                    SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                }
                // A maxXH of zero means no limit. Otherwise only lines with XLXSJGBMX_XH strictly
                // above maxXH are considered.
                if (maxXH != 0)
                {
                    SQL.Add(" and XLXSJGBMX_XH > :pmaxXH");
                    SQL.ParamByName("pmaxXH").Value = maxXH;
                }
                SQL.Add(" order by XLXSCLQD_JGCZBID");
                SQL.ParamByName("pJGBID").Value = sJGBID;
            }
            else if (bBJDCLHQ)
            {
                SQL.Clear();
                SQL.Add("select distinct XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLJGCZBML_CZBLX");
                SQL.Add(" from XLXSBJDMX");
                SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID");
                SQL.Add("                    and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID");
                SQL.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLXSCLQD_JGCZBID");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                // GetWhereEqual builds the filter on XLXSBJDMX_XH from sBJDXHList. An empty list
                // leaves all lines from iMinXH upward.
                if (!sBJDXHList.Trim().Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                SQL.Add("   and XLXSBJDMX_XH >= :piMinXH");
                SQL.Add("   and isnull(XLXSCLQD_JGCZBID,' ')<>' '");
                SQL.Add(" order by XLXSCLQD_JGCZBID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("piMinXH").Value = iMinXH;
            }
            else
            {
                // Quote mode without bBJDCLHQ builds the same pair list from the quote lines
                // XLXSBJDMX.
                SQL.Clear();
                SQL.Add("select distinct XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLJGCZBML_CZBLX");
                SQL.Add(" from XLXSBJDMX");
                SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID");
                SQL.Add("                    and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID");
                SQL.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLXSCLQD_JGCZBID");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                if (!sBJDXHList.Trim().Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                SQL.Add("   and XLXSBJDMX_XH >= :piMinXH");
                SQL.Add("   and isnull(XLXSCLQD_JGCZBID,' ')<>' '");
                SQL.Add(" order by XLXSCLQD_JGCZBID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("piMinXH").Value = iMinXH;
            }

            //加工源材料的价格表行情
            Dictionary<string, double> dicJGYHSJG = new Dictionary<string, double>();
            Dictionary<string, double> dicJGYWSJG = new Dictionary<string, double>();
            if (bBJCLDJ)
            {
                // A separate SqlBuilder is used because SQL still holds the unexecuted
                // material-list query. Clearing SQL here would replace that statement.
                SqlBuilder sqlJGY = new SqlBuilder(dberp);
                // The inner select lists every material named as a processing source by some
                // XLXSBJCL row. The join therefore keeps only price rows of sJGBID for those
                // source materials.
                sqlJGY.Add(" select XLXSCLHQ_BJCLID,XLXSCLHQ_HSJG,XLXSCLHQ_WSJG,isnull(JGYBJCLID,' ') as JGYBJCLID ");
                sqlJGY.Add(" from XLXSCLHQ ");
                sqlJGY.Add(" left join ( ");
                sqlJGY.Add(" select distinct XLXSBJCL_JGYBJCLID as JGYBJCLID  ");
                sqlJGY.Add(" from XLXSBJCL where isnull(XLXSBJCL_JGYBJCLID,' ')<>' '");
                sqlJGY.Add(" ) a  on JGYBJCLID=XLXSCLHQ_BJCLID");
                sqlJGY.Add(" where XLXSCLHQ_JGBID=:pJGBID ");
                sqlJGY.Add(" and isnull(JGYBJCLID,' ') <> ' ' ");
                sqlJGY.ParamByName("pJGBID").Value = sJGBID;
                DataSet dsJGY = dberp.OpenDataSet(sqlJGY);
                if (dsJGY.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsJGY.Tables[0].Rows)
                    {
                        string sBJCLID = dr["XLXSCLHQ_BJCLID"].ToString().Trim();
                        // Both dictionaries are only added to together, so they always hold the
                        // same keys. A duplicate material id keeps the first row's prices.
                        if (!dicJGYHSJG.ContainsKey(sBJCLID))
                        {
                            dicJGYHSJG.Add(sBJCLID, CMISproConvert.StrToFloat(dr["XLXSCLHQ_HSJG"].ToString().Trim()));
                            dicJGYWSJG.Add(sBJCLID, CMISproConvert.StrToFloat(dr["XLXSCLHQ_WSJG"].ToString().Trim()));
                        }
                    }
                }
            }

            // This runs the material-list query built earlier. Each row gives one XLJGCZBML pair
            // and its type, and is processed in turn.
            DataSet dsCZB = dberp.OpenDataSet(SQL);
            for (int iRow = 0; iRow < dsCZB.Tables[0].Rows.Count; iRow++)
            {
                string strJGCZBID = dsCZB.Tables[0].Rows[iRow]["XLXSCLQD_JGCZBID"].ToString().Trim();
                string strJGCZBBBID = dsCZB.Tables[0].Rows[iRow]["XLXSCLQD_JGCZBBBID"].ToString().Trim();
                string strCZBLX = dsCZB.Tables[0].Rows[iRow]["XLJGCZBML_CZBLX"].ToString().Trim();
                // iHQ1 is 1 when any column of the pair belongs to a BJHQ '1' material. It decides
                // whether the missing-price CASE wrapper is emitted. The scan stops once both
                // kinds have been seen.
                int iHQ1 = 0;
                int iHQ2 = 0;
                SQL.Clear();
                // Each row describes one list column of the pair. A material without XLXSBJCL data
                // counts as BJHQ '1', and a missing XLJGCZBLM_BJRCLCB counts as 'N'. Rows are
                // ordered by the column label so the generated SQL has a stable column order.
                SQL.Add("select XLJGCZBLM_CLQDL,isnull(XLXSBJCL_BJHQ,'1') as XLXSBJCL_BJHQ,isnull(XLJGCZBLM_BJRCLCB,'N') as XLJGCZBLM_BJRCLCB ");
                SQL.Add(" from XLJGCZBLM");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                SQL.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID");
                SQL.Add("   and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("   and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                SQL.Add(" order by XLJGCZBLM_CLQDL");
                SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                DataSet dsLM = dberp.OpenDataSet(SQL);
                for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                {
                    string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                    if (strBJHQ.Equals("1"))
                        iHQ1 = 1;
                    if (strBJHQ.Equals("2"))
                        iHQ2 = 1;
                    if (iHQ1 == 1 && iHQ2 == 1)
                        break;
                }
                // For a pair of type 'B', every column is priced in the first merge whatever its
                // BJHQ, and the BJHQ '2' second pass is skipped.
                bool bTypeB = strCZBLX.Equals("B");

                #region 按材料行情计算材料价格
                // The first merge pivots the column rows of the pair into one source row. For each
                // column it has a CLJG{col} and an HSJG{col} price. It then sets the two cost
                // columns of every matching XLXSCLQD row to the sum over columns of quantity ×
                // price × (1 + loss/100) × factor.
                SQL.Clear();
                SQL.Add(" merge into XLXSCLQD a ");
                SQL.Add(" using  ");
                SQL.Add(" (");
                SQL.Add("  select XLJGCZBLM_JGCZBID as JGCZBID, XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                {
                    string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                    string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                    // Removing the two fixed characters from the column label leaves the suffix
                    // used to name columns such as XLXSCLQD_SL{col}, CLJG{col} and HSJG{col}.
                    string strCol = strXH.Replace("第", "").Replace("列", "");
                    if (bTypeB)
                    {
                        // Inside SUM, only the row of this column contributes its price, and every
                        // other column row adds 0. A column whose XLJGCZBLM_BJRCLCB is 'Y' is
                        // multiplied by 0, so its price is always 0 here.
                        SQL.Add(string.Format(" sum(case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSCLHQ_WSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end ) as CLJG{1},", strXH.Replace("'", "''"), strCol));
                        SQL.Add(string.Format(" sum(case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSCLHQ_HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end ) as HSJG{1},", strXH.Replace("'", "''"), strCol));
                    }
                    else if (strBJHQ.Equals("1"))
                    {
                        // For a type other than 'B', only BJHQ '1' columns get price columns. BJHQ
                        // '2' columns are left to the second pass and have no CLJG or HSJG column
                        // in this select.
                        SQL.Add(string.Format(" sum(case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSCLHQ_WSJG,0.0) else 0.0 end  * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end ) as CLJG{1},", strXH.Replace("'", "''"), strCol));
                        SQL.Add(string.Format(" sum(case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSCLHQ_HSJG,0.0) else 0.0 end  * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end ) as HSJG{1},", strXH.Replace("'", "''"), strCol));
                    }
                }
                // This constant closes the select list, so every generated price item can end with
                // a comma.
                SQL.Add("   ' ' as MJBZ ");
                SQL.Add("  from XLJGCZBLM ");
                // With bJGBBJ, each material's price is the difference between its price in sJGBID
                // (j3) and in sJGBID1 (j1). For example, HSJG 100 in j3 and 80 in j1 gives 20.
                // Materials missing from either table drop out of the inner join, so their price
                // is null and counts as 0.
                if (bJGBBJ)
                {
                    SQL.Add("  left join (");
                    if (!sTBJCLID_JGBBJ.Trim().Equals("") || !sLBJCLID_JGBBJ.Trim().Equals(""))
                    {
                        SQL.Add("             select j3.XLXSCLHQ_BJCLID as XLXSCLHQ_BJCLID,");
                        // The two override materials take the passed values dTJ_JGBBJ or dLJ_JGBBJ
                        // in place of their sJGBID price, minus the sJGBID1 price. For example,
                        // 120 against a j1 price of 80 gives 40.
                        SQL.Add("         case when ISNULL(j3.XLXSCLHQ_BJCLID, ' ') = :pTBJCLID then :pTJ - j1.XLXSCLHQ_HSJG ");
                        SQL.Add("         when ISNULL(j3.XLXSCLHQ_BJCLID, ' ') = :pLBJCLID then :pLJ - j1.XLXSCLHQ_HSJG else j3.XLXSCLHQ_HSJG-j1.XLXSCLHQ_HSJG end as XLXSCLHQ_HSJG,");
                        SQL.Add("         case when ISNULL(j3.XLXSCLHQ_BJCLID, ' ') = :pTBJCLID then :pTJ - j1.XLXSCLHQ_WSJG ");
                        SQL.Add("         when ISNULL(j3.XLXSCLHQ_BJCLID, ' ') = :pLBJCLID then :pLJ - j1.XLXSCLHQ_WSJG else j3.XLXSCLHQ_WSJG-j1.XLXSCLHQ_WSJG end as XLXSCLHQ_WSJG ");
                        SQL.ParamByName("pTBJCLID").Value = sTBJCLID_JGBBJ;
                        SQL.ParamByName("pLBJCLID").Value = sLBJCLID_JGBBJ;
                        SQL.ParamByName("pTJ").Value = dTJ_JGBBJ;
                        SQL.ParamByName("pLJ").Value = dLJ_JGBBJ;
                        SQL.Add("               from XLXSCLHQ j1,XLXSCLHQ j3");
                        SQL.Add("              where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSCLHQ_JGBID=:pJGBID");
                        SQL.Add("                and j1.XLXSCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                        SQL.Add("             ) jj on XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pJGBID1").Value = sJGBID1;
                        SQL.ParamByName("pJGBID").Value = sJGBID;
                    }
                    else if (sBJDID.Trim().Equals(""))
                    {
                        SQL.Add("             select j3.XLXSCLHQ_BJCLID as XLXSCLHQ_BJCLID,");
                        SQL.Add("           j3.XLXSCLHQ_HSJG-j1.XLXSCLHQ_HSJG as XLXSCLHQ_HSJG,j3.XLXSCLHQ_WSJG-j1.XLXSCLHQ_WSJG as XLXSCLHQ_WSJG");
                        SQL.Add("               from XLXSCLHQ j1,XLXSCLHQ j3");
                        SQL.Add("              where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSCLHQ_JGBID=:pJGBID");
                        SQL.Add("                and j1.XLXSCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                        SQL.Add("             ) jj on XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pJGBID1").Value = sJGBID1;
                        SQL.ParamByName("pJGBID").Value = sJGBID;
                    }
                    else
                    {
                        // In quote mode a material listed in the quote's XLXSBJDCLHQ uses that
                        // quote price instead of the sJGBID price as the minuend.
                        SQL.Add("             select j3.XLXSCLHQ_BJCLID as XLXSCLHQ_BJCLID,");
                        SQL.Add("           case when isnull(XLXSBJDCLHQ_BJCLID,' ')=' ' then (j3.XLXSCLHQ_HSJG-j1.XLXSCLHQ_HSJG) else (XLXSBJDCLHQ_HSJG-j1.XLXSCLHQ_HSJG) end as XLXSCLHQ_HSJG,");
                        SQL.Add("           case when isnull(XLXSBJDCLHQ_BJCLID,' ')=' ' then (j3.XLXSCLHQ_WSJG-j1.XLXSCLHQ_WSJG) else (XLXSBJDCLHQ_WSJG-j1.XLXSCLHQ_WSJG) end as XLXSCLHQ_WSJG ");
                        SQL.Add("               from XLXSCLHQ j1,XLXSCLHQ j3");
                        SQL.Add("              left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDIDD and XLXSBJDCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                        SQL.Add("              where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSCLHQ_JGBID=:pJGBID");
                        SQL.Add("                and j1.XLXSCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                        SQL.Add("             ) jj on XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pJGBID1").Value = sJGBID1;
                        SQL.ParamByName("pJGBID").Value = sJGBID;
                        SQL.ParamByName("pBJDIDD").Value = sBJDID.Trim();
                    }
                }
                else
                {
                    // Outside bJGBBJ, supplying either override id replaces the sJGBID price of
                    // that material by dTJ_JGBBJ or dLJ_JGBBJ. A material whose
                    // XLXSCLHQ_JGYBJCLID1 names an override material is priced as override ×
                    // XLXSCLHQ_JGBL1 plus the add-on column. sBJRHQ is then ignored.
                    if (!sTBJCLID_JGBBJ.Trim().Equals("") || !sLBJCLID_JGBBJ.Trim().Equals(""))
                    {
                        SQL.Add("  left join (");
                        SQL.Add("  select XLXSCLHQ_BJCLID,");
                        SQL.Add("  case when ISNULL(XLXSCLHQ_BJCLID, ' ') = :pTBJCLID then :pTJ ");
                        SQL.Add("  when isnull(XLXSCLHQ_JGYBJCLID1,' ')=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                        SQL.Add("  when ISNULL(XLXSCLHQ_BJCLID, ' ') = :pLBJCLID then :pLJ ");
                        SQL.Add("  when isnull(XLXSCLHQ_JGYBJCLID1,' ')=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                        SQL.Add("  else XLXSCLHQ_HSJG end as XLXSCLHQ_HSJG,");
                        // The second price divides the override by (1 + XLXSBJCL_ZZSL/100) and
                        // rounds to XLBJDUtils.BJCLPriceDecimal places. For example, 113 with
                        // XLXSBJCL_ZZSL 13 gives 100.
                        SQL.Add("  case when ISNULL(XLXSCLHQ_BJCLID, ' ') = :pTBJCLID then roundfix(:pTJ/(1+XLXSBJCL_ZZSL/100.0)," + XLBJDUtils.BJCLPriceDecimal + ") ");
                        SQL.Add("  when isnull(XLXSCLHQ_JGYBJCLID1,' ')=:pTBJCLID then roundfix(:pTJ/(1+XLXSBJCL_ZZSL/100.0)," + XLBJDUtils.BJCLPriceDecimal + ")*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                        SQL.Add("  when ISNULL(XLXSCLHQ_BJCLID, ' ') = :pLBJCLID then roundfix(:pLJ/(1+XLXSBJCL_ZZSL/100.0)," + XLBJDUtils.BJCLPriceDecimal + ") ");
                        SQL.Add("  when isnull(XLXSCLHQ_JGYBJCLID1,' ')=:pLBJCLID then roundfix(:pLJ/(1+XLXSBJCL_ZZSL/100.0)," + XLBJDUtils.BJCLPriceDecimal + ")*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                        SQL.Add("  else XLXSCLHQ_WSJG end as XLXSCLHQ_WSJG ");
                        SQL.Add("  from XLXSCLHQ ");
                        SQL.Add("  left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                        SQL.Add(" where XLXSCLHQ_JGBID=:pJGBID ) jj on  XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                        SQL.ParamByName("pTBJCLID").Value = sTBJCLID_JGBBJ;
                        SQL.ParamByName("pLBJCLID").Value = sLBJCLID_JGBBJ;
                        SQL.ParamByName("pTJ").Value = dTJ_JGBBJ;
                        SQL.ParamByName("pLJ").Value = dLJ_JGBBJ;
                        SQL.ParamByName("pJGBID").Value = sJGBID;
                    }
                    else
                    {
                        // BJRCLHQ mixes two sources per material. Materials listed for the quote
                        // category in XLXSBJFLBJRHQCL use the dated price effective on the quote
                        // date. All others use their price in sJGBID.
                        if (sBJRHQ.Equals("BJRCLHQ"))
                        {
                            SQL.Add("      left join ");
                            SQL.Add("      (");
                            SQL.Add("               select XLXSBJCL_BJCLID as XLXSCLHQ_BJCLID,");
                            SQL.Add("               case when isnull(XLXSBJFLBJRHQCL_BJCLID,' ')<>' ' then bjrclhq.CLJG else jgbclhq.CLJG end as XLXSCLHQ_WSJG, ");
                            SQL.Add("               case when isnull(XLXSBJFLBJRHQCL_BJCLID,' ')<>' ' then bjrclhq.HSJG else jgbclhq.HSJG end as XLXSCLHQ_HSJG  ");
                            SQL.Add("               from XLXSBJCL");
                            SQL.Add("               left join XLXSBJFLBJRHQCL on XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID");
                            SQL.Add("               left join (");
                            SQL.Add("                    select BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                            SQL.Add("                    from XLXSCLHQ,");
                            SQL.Add("                    (");
                            SQL.Add("                     select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS");
                            SQL.Add("                       from XLXSCLHQ");
                            // Dated prices are stored under the fixed XLXSCLHQ_JGBID value
                            // 'ZZZZZZZZ'. For each material, the row with the latest XLXSCLHQ_YXQS
                            // not after sBJRQ and still open on that date is taken.
                            SQL.Add("                      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                            SQL.Add("                        and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                            SQL.Add("                     group by XLXSCLHQ_BJCLID");
                            SQL.Add("                    ) a");
                            SQL.Add("                    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                            SQL.Add("                    and XLXSCLHQ_BJCLID=BJCLID");
                            SQL.Add("                    and XLXSCLHQ_YXQS=maxYXQS");
                            SQL.Add("               )bjrclhq on bjrclhq.BJCLID=XLXSBJCL_BJCLID");
                            SQL.Add("               left join (");
                            SQL.Add("                    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                            SQL.Add("                    from XLXSCLHQ");
                            SQL.Add("                    where XLXSCLHQ_JGBID<>'ZZZZZZZZ' and XLXSCLHQ_JGBID=:pJGBID");
                            SQL.Add("               )jgbclhq on jgbclhq.BJCLID=XLXSBJCL_BJCLID");
                            SQL.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                            SQL.ParamByName("pBJFLID").Value = sBJFLID;
                            SQL.ParamByName("pBJRQ").Value = sBJRQ;
                            SQL.ParamByName("pJGBID").Value = sJGBID;
                        }
                        else if (sBJRHQ.Equals("BJRHQ"))
                        {
                            SQL.Add("      left join ");
                            SQL.Add("      (");
                            SQL.Add("                    select XLXSCLHQ_BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG");
                            SQL.Add("                    from XLXSCLHQ,");
                            SQL.Add("                    (");
                            SQL.Add("                     select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS");
                            SQL.Add("                       from XLXSCLHQ");
                            SQL.Add("                      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                            SQL.Add("                        and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                            SQL.Add("                     group by XLXSCLHQ_BJCLID");
                            SQL.Add("                    ) a");
                            SQL.Add("                    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                            SQL.Add("                    and XLXSCLHQ_BJCLID=BJCLID");
                            SQL.Add("                    and XLXSCLHQ_YXQS=maxYXQS");
                            SQL.Add("       ) JGB on JGB.XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                            SQL.ParamByName("pBJRQ").Value = sBJRQ;
                        }
                        else if (sBJRHQ.Equals("BJDHQ"))
                        {
                            SQL.Add("      left join ");
                            SQL.Add("      (");
                            SQL.Add("        select XLXSBJDCLHQ_BJCLID as XLXSCLHQ_BJCLID,XLXSBJDCLHQ_WSJG as XLXSCLHQ_WSJG,XLXSBJDCLHQ_HSJG as XLXSCLHQ_HSJG");
                            SQL.Add("          from XLXSBJDCLHQ");
                            SQL.Add(string.Format("         where XLXSBJDCLHQ_BJDID='{0}'", sBJDIDSql));
                            SQL.Add("       ) JGB on JGB.XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                        }
                        else
                        {
                            // The default source JGBHQ reads each material's price straight from
                            // XLXSCLHQ for sJGBID.
                            SQL.Add("  left join XLXSCLHQ on XLXSCLHQ_JGBID=:pJGBID and XLXSCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                            SQL.ParamByName("pJGBID").Value = sJGBID;
                        }
                    }
                }
                // The GROUP BY folds all column rows of the pair into one source row. That is what
                // lets SUM pivot each column's price into its own output column.
                SQL.Add("  where XLJGCZBLM_JGCZBID=:pJGCZBID");
                SQL.Add("    and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("    and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                SQL.Add("  group by XLJGCZBLM_JGCZBID,XLJGCZBLM_JGCZBBBID");
                SQL.Add("   ) b ");
                SQL.Add(" on( ");
                // The target rows are those of the current pair. The derived source has exactly
                // one row for it, so every matching XLXSCLQD row takes the same column prices.
                SQL.Add("  a.XLXSCLQD_JGCZBID=:pJGCZBID and a.XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                SQL.Add(" and a.XLXSCLQD_JGCZBID=b.JGCZBID and a.XLXSCLQD_JGCZBBBID=b.JGCZBBBID ");
                // In quote mode only list rows whose product key matches a selected quote line are
                // updated. The selected lines are those with XLXSBJDMX_XH at or above iMinXH and,
                // when given, in sBJDXHList. In price-table mode every row of the pair is updated.
                if (!sBJDID.Trim().Equals(""))
                {
                    SQL.Add(" and  exists (");
                    SQL.Add("select 1 ");
                    SQL.Add(" from XLXSBJDMX");
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                    if (!sBJDXHList.Trim().Equals(""))
                        SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                    SQL.Add("   and XLXSBJDMX_XH >= :piMinXH");
                    SQL.Add("   and XLXSBJDMX_XLXHID=a.XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID=a.XLXSCLQD_XLGGID");
                    SQL.Add("   and XLXSBJDMX_XLBZID=a.XLXSCLQD_XLBZID and XLXSBJDMX_DYDJID=a.XLXSCLQD_DYDJID");
                    SQL.Add(" ) ");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("piMinXH").Value = iMinXH;
                }
                SQL.Add(" ) ");
                SQL.Add(" when matched then update set a.XLXSCLQD_JGBWSCB= ");
                if (bTypeB)
                {
                    // This marker is emitted only outside bJGBBJ. When any BJHQ '1' column, not
                    // zero-weighted by 'Y', has quantity above 0 but a null or zero price, the
                    // multiplier is -1, else 1. For example, costs summing to 85 with one unpriced
                    // column are stored as -85.
                    if (!bJGBBJ)
                    {
                        if (iHQ1 == 1)
                            SQL.Add(" (case ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("1") && !strBJRCLCB.Equals("Y"))
                                SQL.Add(string.Format(" when (a.XLXSCLQD_SL{0} > 0 and isnull(b.CLJG{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", "")));
                        }
                        if (iHQ1 == 1)
                            SQL.Add(" else 1 end)*  ");
                    }
                    SQL.Add(" ( ");
                    for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                    {
                        string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                        // With sJSBLFS 'C1', each column's amount is rounded up to iXSWS decimals
                        // before summing. For example, iXSWS 2 and an amount of 12.3412 gives
                        // 1234.12, ceiling 1235, divided by 100 gives 12.35. Other modes sum the
                        // raw amounts.
                        if (sJSBLFS.Equals("C1"))
                            SQL.Add(string.Format("CEILING(RoundFix(a.XLXSCLQD_SL{0}*b.CLJG{0}*(1+a.XLXSCLQD_SHL{0}/100)*a.XLXSCLQD_CLJGBL{0}*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));
                        else
                            SQL.Add(string.Format("a.XLXSCLQD_SL{0}*b.CLJG{0}*(1+a.XLXSCLQD_SHL{0}/100)*a.XLXSCLQD_CLJGBL{0}+", strXH.Replace("第", "").Replace("列", "")));
                    }
                    // The trailing 0 absorbs the last plus sign of the generated sum. The comma
                    // continues the SET list with the second cost column.
                    SQL.Add("0), ");
                    SQL.Add("                    a.XLXSCLQD_JGBHSCB=");
                    // The second cost column repeats the same marker and sum with HSJG{col} prices
                    // instead of CLJG{col}.
                    if (!bJGBBJ)
                    {
                        if (iHQ1 == 1)
                            SQL.Add(" (case ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("1") && !strBJRCLCB.Equals("Y"))
                                SQL.Add(string.Format(" when (a.XLXSCLQD_SL{0} > 0 and isnull(b.CLJG{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", "")));
                        }
                        if (iHQ1 == 1)
                            SQL.Add(" else 1 end)*  ");
                    }
                    SQL.Add(" ( ");
                    for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                    {
                        string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                        if (sJSBLFS.Equals("C1"))
                            SQL.Add(string.Format("CEILING(RoundFix(a.XLXSCLQD_SL{0}*b.HSJG{0}*(1+a.XLXSCLQD_SHL{0}/100)*a.XLXSCLQD_CLJGBL{0}*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));
                        else
                            SQL.Add(string.Format("a.XLXSCLQD_SL{0}*b.HSJG{0}*(1+a.XLXSCLQD_SHL{0}/100)*a.XLXSCLQD_CLJGBL{0}+", strXH.Replace("第", "").Replace("列", "")));
                    }
                    SQL.Add("0) ");
                }
                else
                {
                    // For types other than 'B', the columns have no b. prefix. The names are
                    // unambiguous because the source select only exposes CLJG{col} and HSJG{col}.
                    if (!bJGBBJ)
                    {
                        if (iHQ1 == 1)
                            SQL.Add(" (case ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("1") && !strBJRCLCB.Equals("Y"))
                                SQL.Add(string.Format(" when (XLXSCLQD_SL{0} > 0 and isnull(CLJG{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", "")));
                        }
                        if (iHQ1 == 1)
                            SQL.Add(" else 1 end)*  ");
                    }
                    SQL.Add(" ( ");
                    for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                    {
                        string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                        string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                        // Only BJHQ '1' columns add to this sum. BJHQ '2' columns are added by the
                        // second pass when bBJCLDJ holds, and otherwise never contribute.
                        if (!strBJHQ.Equals("1"))
                            continue;
                        if (sJSBLFS.Equals("C1"))
                            SQL.Add(string.Format("CEILING(RoundFix(XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));
                        else
                            SQL.Add(string.Format("XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", strXH.Replace("第", "").Replace("列", "")));
                    }
                    // When a second pass follows, 1.0 is added, so a marked row stays negative
                    // even when its first sum is 0. The second pass removes it with abs(...)-1.0.
                    // For example, a sum of 0 with a missing price stores -1.0 instead of 0, which
                    // would lose the sign.
                    if (bBJCLDJ)
                        SQL.Add("1.0), ");
                    else
                        SQL.Add("0), ");
                    SQL.Add(" a.XLXSCLQD_JGBHSCB=");
                    if (!bJGBBJ)
                    {
                        if (iHQ1 == 1)
                            SQL.Add(" (case ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("1") && !strBJRCLCB.Equals("Y"))
                                SQL.Add(string.Format(" when (XLXSCLQD_SL{0} > 0 and isnull(CLJG{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", "")));
                        }
                        if (iHQ1 == 1)
                            SQL.Add(" else 1 end)*  ");
                    }
                    SQL.Add(" ( ");
                    for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                    {
                        string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                        string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                        if (!strBJHQ.Equals("1"))
                            continue;
                        if (sJSBLFS.Equals("C1"))
                            SQL.Add(string.Format("CEILING(RoundFix(XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));
                        else
                            SQL.Add(string.Format("XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", strXH.Replace("第", "").Replace("列", "")));
                    }
                    if (bBJCLDJ)
                        SQL.Add("1.0) ");
                    else
                        SQL.Add("0) ");
                }
                // The pair parameters are bound after the text is complete. The same names appear
                // several times, so each occurrence in the statement uses the same value.
                SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                dberp.ExecSQL(SQL);
                #endregion

                // The second pass prices BJHQ '2' columns by the concrete material recorded per
                // row in XLXSCLQDWL. It runs only for non-'B' pairs when bBJCLDJ holds, and adds
                // to the result of the first merge.
                if (!bTypeB && bBJCLDJ)
                {
                    #region 根据索引组合钢材进行材料价格的计算
                    // strlbjclid collects the suffixes of the BJHQ '2' columns that are not
                    // zero-weighted by XLJGCZBLM_BJRCLCB 'Y', separated by commas.
                    string strlbjclid = string.Empty;
                    for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                    {
                        string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                        string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                        string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                        if (strBJHQ.Equals("2") && !strBJRCLCB.Equals("Y"))
                            strlbjclid += strXH.Replace("第", "").Replace("列", "") + ",";
                    }
                    strlbjclid = strlbjclid.TrimEnd(',');
                    string[] aIndexRow = strlbjclid.Split(',');
                    // Up to 20 such columns are priced in one merge that joins two price
                    // subqueries per column. More columns go through the staging table
                    // V_XLXSCLQDWLHQ in batches of 20, which keeps each statement's join count
                    // bounded.
                    if (aIndexRow.Length <= 20)
                    {
                        #region 两种解决方案，最大支撑钢材各品种介质组合不能超过20种
                        SQL.Clear();
                        SQL.Add(" merge into XLXSCLQD a ");
                        SQL.Add(" using  ");
                        SQL.Add(" (");
                        // This source has one row per list row of the pair, keyed by the four
                        // product ids. Each qualifying column gets its own WSJG{col} and HSJG{col}
                        // price.
                        SQL.Add("  select XLXSCLQD_XLXHID as XLXHID,XLXSCLQD_XLGGID as XLGGID,XLXSCLQD_XLBZID as XLBZID, XLXSCLQD_DYDJID as DYDJID, ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("2") && !strBJRCLCB.Equals("Y"))
                            {
                                // In quote mode a column's price comes from the quote material
                                // prices d{col} when the material is listed there, and from the
                                // dated shared prices c{col} otherwise. A price that is still
                                // missing becomes 0.
                                if (sBJRHQ.Equals("BJDHQ"))
                                {
                                    SQL.Add(string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.WSJG,0) else isnull(c{0}.WSJG,0) end as WSJG{0}, ", strXH.Replace("第", "").Replace("列", "")));
                                    SQL.Add(string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.HSJG,0) else isnull(c{0}.HSJG,0) end as HSJG{0}, ", strXH.Replace("第", "").Replace("列", "")));
                                }
                                else
                                {
                                    SQL.Add(string.Format("  isnull(c{0}.XLXSWLHQ_WSJG,0) as WSJG{0},isnull(c{0}.XLXSWLHQ_HSJG,0) as HSJG{0},", strXH.Replace("第", "").Replace("列", "")));
                                }
                            }
                        }
                        SQL.Add("  ' ' as MJBZ ");
                        SQL.Add("  from XLXSCLQD");
                        // XLXSCLQDWL holds, for each list row, the material id
                        // XLXSCLQDWL_WLID{col} used in each column. The per-column price
                        // subqueries join on it.
                        SQL.Add("  left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (!strBJHQ.Equals("2") || strBJRCLCB.Equals("Y"))
                                continue;
                            string strCol = strXH.Replace("第", "").Replace("列", "");
                            if (sBJRHQ.Equals("BJDHQ"))
                            {
                                // The quote subquery computes processing-derived prices from the
                                // two quote override materials, in the same way as the earlier
                                // consistency check.
                                SQL.Add(" left join ");
                                SQL.Add(" (");
                                SQL.Add("  select XLXSBJDWLHQ_WLID,");
                                SQL.Add(string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ));
                                SQL.Add(string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ));
                                SQL.Add("              else XLXSBJDWLHQ_WSJG end as WSJG, ");
                                SQL.Add(string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ));
                                SQL.Add(string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ));
                                SQL.Add("              else XLXSBJDWLHQ_HSJG end as HSJG ");
                                SQL.Add("    from XLXSBJDWLHQ");
                                SQL.Add("    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSBJDWLHQ_WLID");
                                SQL.Add("    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID");
                                SQL.Add(string.Format("   where XLXSBJDWLHQ_BJDID='{0}'", sBJDIDSql));
                                SQL.Add(string.Format(") d{0} on d{0}.XLXSBJDWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCol));
                                SQL.Add(" left join");
                                SQL.Add(" (");
                                // The dated subquery takes each shared material's latest price
                                // effective today. Derived materials use the same override
                                // formula.
                                SQL.Add("  select XLXSWLHQ_WLID,");
                                SQL.Add(string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ));
                                SQL.Add(string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ));
                                SQL.Add("              else XLXSWLHQ_WSJG end as WSJG, ");
                                SQL.Add(string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ));
                                SQL.Add(string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ));
                                SQL.Add("              else XLXSWLHQ_HSJG end as HSJG ");
                                SQL.Add("    from XLXSWLHQ,");
                                SQL.Add("    (");
                                SQL.Add("     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS");
                                SQL.Add("       from XLXSWLHQ");
                                SQL.Add("      where XLXSWLHQ_JGBID=' '");
                                SQL.Add("        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)");
                                SQL.Add("      group by XLXSWLHQ_WLID");
                                SQL.Add(string.Format(") a{0} ", strCol));
                                SQL.Add("    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID");
                                SQL.Add("    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID");
                                SQL.Add("  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS");
                                SQL.Add(string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCol));
                                // The dated lookup in quote mode is bounded by today's date, not
                                // by the quote date sBJRQ.
                                SQL.ParamByName("pRQ").Value = DateTime.Now.ToShortDateString();
                            }
                            else
                            {
                                SQL.Add(" left join");
                                SQL.Add(" (");
                                SQL.Add("  select XLXSWLHQ_WLID,");
                                // Outside quote mode, a derived material whose XLXSWLHQ_JGYBJCLID1
                                // is a known source gets source price × XLXSWLHQ_JGBL1 plus the
                                // add-on. For example, a source price of 10 with JGBL1 1.2 and
                                // add-on 0.5 gives 12.5. The source prices come from dicJGYWSJG
                                // and dicJGYHSJG and are formatted into the text.
                                if (dicJGYWSJG.Count > 0)
                                {
                                    SQL.Add(" case ");
                                    foreach (string sKey in dicJGYWSJG.Keys)
                                        SQL.Add(string.Format(" when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sKey.Replace("'", "''"), dicJGYWSJG[sKey]));
                                    SQL.Add(" else XLXSWLHQ_WSJG end as XLXSWLHQ_WSJG, ");
                                }
                                else
                                    SQL.Add(" XLXSWLHQ_WSJG, ");
                                if (dicJGYHSJG.Count > 0)
                                {
                                    SQL.Add(" case ");
                                    foreach (string sKey in dicJGYHSJG.Keys)
                                        SQL.Add(string.Format(" when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sKey.Replace("'", "''"), dicJGYHSJG[sKey]));
                                    SQL.Add(" else XLXSWLHQ_HSJG end as XLXSWLHQ_HSJG ");
                                }
                                else
                                    SQL.Add(" XLXSWLHQ_HSJG ");
                                SQL.Add("   from XLXSWLHQ");
                                SQL.Add("    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSWLHQ_WLID");
                                SQL.Add("    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID");
                                SQL.Add("      where 1=1");
                                // When NeedPriceAllocation returns true, prices are read from
                                // XLXSWLHQ rows stored under sJGBID itself. Otherwise the shared
                                // rows effective today are used, without picking one row per
                                // material by date.
                                if (NeedPriceAllocation())
                                {
                                    SQL.Add("    and XLXSWLHQ_JGBID=:pJGBID_JJFP");
                                    SQL.ParamByName("pJGBID_JJFP").Value = sJGBID;
                                }
                                else
                                {
                                    SQL.Add("    and XLXSWLHQ_JGBID=' '");
                                    SQL.Add("    and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)");
                                    SQL.ParamByName("pRQ").Value = DateTime.Now.ToShortDateString();
                                }
                                SQL.Add(string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCol));
                            }
                        }
                        // The source is limited to list rows of the current pair. The ON clause
                        // below then matches on the four product ids as well.
                        SQL.Add("  where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID ");
                        SQL.Add("   ) b ");
                        SQL.Add(" on( ");
                        SQL.Add("  a.XLXSCLQD_JGCZBID=:pJGCZBID and a.XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                        SQL.Add(" and a.XLXSCLQD_XLXHID=b.XLXHID and a.XLXSCLQD_XLGGID=b.XLGGID ");
                        SQL.Add(" and XLBZID=XLXSCLQD_XLBZID and DYDJID=XLXSCLQD_DYDJID ");
                        // The quote-line restriction is the same as in the first merge, so both
                        // passes update the same set of rows.
                        if (!sBJDID.Trim().Equals(""))
                        {
                            SQL.Add(" and  exists (");
                            SQL.Add("select 1 ");
                            SQL.Add(" from XLXSBJDMX");
                            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                            if (!sBJDXHList.Trim().Equals(""))
                                SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                            SQL.Add("   and XLXSBJDMX_XH >= :piMinXH");
                            SQL.Add("   and XLXSBJDMX_XLXHID=a.XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID=a.XLXSCLQD_XLGGID");
                            SQL.Add("   and XLXSBJDMX_XLBZID=a.XLXSCLQD_XLBZID and XLXSBJDMX_DYDJID=a.XLXSCLQD_DYDJID");
                            SQL.Add(" ) ");
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("piMinXH").Value = iMinXH;
                        }
                        SQL.Add(" ) ");
                        SQL.Add(" when matched then update set a.XLXSCLQD_JGBWSCB= ");
                        // A cost that is already negative from the first pass keeps the marker. A
                        // BJHQ '2' column with quantity above 0 and no price sets it too.
                        SQL.Add(" (case when XLXSCLQD_JGBWSCB < 0 then (-1)   ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("2") && !strBJRCLCB.Equals("Y"))
                                SQL.Add(string.Format(" when (XLXSCLQD_SL{0} > 0 and isnull(WSJG{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", "")));
                        }
                        SQL.Add(" else 1 end)*  ");
                        // abs(...)-1.0 removes the offset added by the first merge, then this
                        // pass's sum is added. For example, a stored 121 (sum 120 + 1.0) plus a
                        // second sum of 30 becomes 150. A stored -1.0 with a second sum of 50
                        // becomes -50.
                        SQL.Add(" (abs(XLXSCLQD_JGBWSCB)-1.0+ ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (!strBJHQ.Equals("2") || strBJRCLCB.Equals("Y"))
                                continue;
                            if (sJSBLFS.Equals("C1"))
                                SQL.Add(string.Format("CEILING(RoundFix(XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));
                            else
                                SQL.Add(string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)+", strXH.Replace("第", "").Replace("列", "")));
                        }
                        SQL.Add("0), ");
                        SQL.Add(" XLXSCLQD_JGBHSCB=");
                        SQL.Add(" (case when XLXSCLQD_JGBHSCB < 0 then (-1) ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (strBJHQ.Equals("2") && !strBJRCLCB.Equals("Y"))
                                SQL.Add(string.Format(" when (XLXSCLQD_SL{0} > 0 and isnull(HSJG{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", "")));
                        }
                        SQL.Add(" else 1 end)*  ");
                        SQL.Add(" (abs(XLXSCLQD_JGBHSCB)-1.0+ ");
                        for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                        {
                            string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                            string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                            string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                            if (!strBJHQ.Equals("2") || strBJRCLCB.Equals("Y"))
                                continue;
                            if (sJSBLFS.Equals("C1"))
                                SQL.Add(string.Format("CEILING(RoundFix(XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));
                            else
                                SQL.Add(string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)+", strXH.Replace("第", "").Replace("列", "")));
                        }
                        SQL.Add("0)");
                        SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                        SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                        dberp.ExecSQL(SQL);
                        #endregion
                    }
                    else
                    {
                        #region 支撑钢材统一计算材料价格，可以解决所有钢材价格的计算
                        // The staging path stores each row's per-column material prices in
                        // V_XLXSCLQDWLHQ under a fresh id. It then computes the costs from there
                        // and deletes the staged rows at the end.
                        DateTime dtTime = MISproUtils.GetServerTime();
                        // The staging id is one more than the value GetMaxXH returns for
                        // V_XLXSCLQDWLHQ_ID. All staged rows of this run share it, so later merges
                        // and the final delete only touch this run's rows.
                        int iID = CMISproDataBase.GetMaxXH("DBERP", "V_XLXSCLQDWLHQ", "V_XLXSCLQDWLHQ_ID", "") + 1;
                        string[] aHSBZ = new string[] { "N", "Y" };
                        // Each list row of the pair (with XLXSCLQD_WPID 'ZZZZ' and, in quote mode,
                        // a selected quote line) gets two staged rows: 'N' will receive one set of
                        // prices and 'Y' the other.
                        foreach (string sHSBZ in aHSBZ)
                        {
                            SQL.Clear();
                            SQL.Add(@"insert into V_XLXSCLQDWLHQ(V_XLXSCLQDWLHQ_ID,V_XLXSCLQDWLHQ_TIMESTAMP,V_XLXSCLQDWLHQ_JGCZBID,V_XLXSCLQDWLHQ_JGCZBBBID,V_XLXSCLQDWLHQ_JGCZBXH,V_XLXSCLQDWLHQ_DRHH,V_XLXSCLQDWLHQ_HSBZ)
                                    select :pID,:pTime,XLXSCLQD_JGCZBID, XLXSCLQD_JGCZBBBID,XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH,:pHSBZ  from XLXSCLQD
                                    where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID and XLXSCLQD_WPID='ZZZZ'
                                     ");
                            if (!sBJDID.Trim().Equals(""))
                            {
                                SQL.Add(" and  exists (");
                                SQL.Add("select 1 ");
                                SQL.Add(" from XLXSBJDMX");
                                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                                if (!sBJDXHList.Trim().Equals(""))
                                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                                SQL.Add("   and XLXSBJDMX_XH >= :piMinXH");
                                SQL.Add("   and XLXSBJDMX_XLXHID=XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID=XLXSCLQD_XLGGID");
                                SQL.Add("   and XLXSBJDMX_XLBZID=XLXSCLQD_XLBZID and XLXSBJDMX_DYDJID=XLXSCLQD_DYDJID");
                                SQL.Add(" ) ");
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("piMinXH").Value = iMinXH;
                            }
                            SQL.ParamByName("pID").Value = iID;
                            SQL.ParamByName("pTime").Value = dtTime;
                            SQL.ParamByName("pHSBZ").Value = sHSBZ;
                            SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                            SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                            dberp.ExecSQL(SQL);
                        }
                        //先写含税价格，再写未税价格，每20列提交一次
                        for (int iPass = 0; iPass < 2; iPass++)
                        {
                            // Pass 0 fills the 'Y' rows with the HSJG prices, and pass 1 fills the
                            // 'N' rows with the WSJG prices. Each pass is sent in slices of at
                            // most 20 columns.
                            string sPassHSBZ = iPass == 0 ? "Y" : "N";
                            string sPassJG = iPass == 0 ? "HSJG" : "WSJG";
                            string sMergeHead = " merge into V_XLXSCLQDWLHQ a  using ( select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,XLXSCLQD_JGCZBXH,XLXSCLQD_DRHH, ";
                            string sMergeCols = string.Empty;
                            string sMergeFrom = " ' ' as MJBZ   from XLXSCLQD   left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH ";
                            string sMergeJoins = string.Empty;
                            // The ON clause matches staged rows by run id, row keys and the pass's
                            // flag. The SET clause starts by assigning the flag its own value, so
                            // every appended ",V_XLXSCLQDWLHQ_JG{col} = ..." item can begin with a
                            // comma.
                            string sMergeOn = "  where XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID and XLXSCLQD_WPID='ZZZZ'    ) b  on(  V_XLXSCLQDWLHQ_ID=:pID and XLXSCLQD_JGCZBID=V_XLXSCLQDWLHQ_JGCZBID and XLXSCLQD_JGCZBBBID=V_XLXSCLQDWLHQ_JGCZBBBID and XLXSCLQD_JGCZBXH=V_XLXSCLQDWLHQ_JGCZBXH and XLXSCLQD_DRHH=V_XLXSCLQDWLHQ_DRHH and V_XLXSCLQDWLHQ_HSBZ=:pHSBZ   )  when matched then update set  V_XLXSCLQDWLHQ_HSBZ='" + sPassHSBZ + "' ";
                            string sMergeSet = string.Empty;
                            for (int j = 0; j < aIndexRow.Length; j++)
                            {
                                string strCol = aIndexRow[j];
                                if (sBJRHQ.Equals("BJDHQ"))
                                {
                                    // For each column the same quote-or-dated price choice is
                                    // rebuilt as text as in the single-merge path. These fragments
                                    // keep growing until the batch is sent.
                                    sMergeCols += string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.WSJG,0) else isnull(c{0}.WSJG,0) end as WSJG{0}, ", strCol);
                                    sMergeCols += string.Format("case when isnull(d{0}.XLXSBJDWLHQ_WLID,' ')<>' ' then isnull(d{0}.HSJG,0) else isnull(c{0}.HSJG,0) end as HSJG{0}, ", strCol);
                                    sMergeJoins += " left join ";
                                    sMergeJoins += " (";
                                    sMergeJoins += "  select XLXSBJDWLHQ_WLID,";
                                    sMergeJoins += string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ);
                                    sMergeJoins += string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_WSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ);
                                    sMergeJoins += "              else XLXSBJDWLHQ_WSJG end as WSJG, ";
                                    sMergeJoins += string.Format("case when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ);
                                    sMergeJoins += string.Format("     when isnull(XLXSBJDWLHQ_JGYBJCLID1,' ')<>' ' and XLXSBJDWLHQ_JGYBJCLID1='{0}' then {1}*XLXSBJDWLHQ_JGBL1+XLXSBJDWLHQ_HSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ);
                                    sMergeJoins += "              else XLXSBJDWLHQ_HSJG end as HSJG ";
                                    sMergeJoins += "    from XLXSBJDWLHQ";
                                    sMergeJoins += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSBJDWLHQ_WLID";
                                    sMergeJoins += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                                    sMergeJoins += string.Format("   where XLXSBJDWLHQ_BJDID='{0}'", sBJDIDSql);
                                    sMergeJoins += string.Format(") d{0} on d{0}.XLXSBJDWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCol);
                                    sMergeJoins += " left join";
                                    sMergeJoins += " (";
                                    sMergeJoins += "  select XLXSWLHQ_WLID,";
                                    sMergeJoins += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ);
                                    sMergeJoins += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ);
                                    sMergeJoins += "              else XLXSWLHQ_WSJG end as WSJG, ";
                                    sMergeJoins += string.Format("case when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sTBJCLID_BJDBJ, dTJ_BJDBJ);
                                    sMergeJoins += string.Format("     when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sLBJCLID_BJDBJ, dLJ_BJDBJ);
                                    sMergeJoins += "              else XLXSWLHQ_HSJG end as HSJG ";
                                    sMergeJoins += "    from XLXSWLHQ,";
                                    sMergeJoins += "    (";
                                    sMergeJoins += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                                    sMergeJoins += "       from XLXSWLHQ";
                                    sMergeJoins += "      where XLXSWLHQ_JGBID=' '";
                                    sMergeJoins += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                                    sMergeJoins += "      group by XLXSWLHQ_WLID";
                                    sMergeJoins += string.Format(") a{0} ", strCol);
                                    sMergeJoins += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=WLID";
                                    sMergeJoins += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                                    sMergeJoins += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                                    sMergeJoins += string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCol);
                                }
                                else
                                {
                                    sMergeCols += string.Format("  isnull(c{0}.XLXSWLHQ_WSJG,0) as WSJG{0},isnull(c{0}.XLXSWLHQ_HSJG,0) as HSJG{0},", strCol);
                                    sMergeJoins += " left join";
                                    sMergeJoins += " (";
                                    sMergeJoins += "  select XLXSWLHQ_WLID,";
                                    if (dicJGYWSJG.Count > 0)
                                    {
                                        sMergeJoins += " case ";
                                        foreach (string sKey in dicJGYWSJG.Keys)
                                            sMergeJoins += string.Format(" when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_WSJGF", sKey.Replace("'", "''"), dicJGYWSJG[sKey]);
                                        sMergeJoins += " else XLXSWLHQ_WSJG end as XLXSWLHQ_WSJG, ";
                                    }
                                    else
                                        sMergeJoins += " XLXSWLHQ_WSJG, ";
                                    if (dicJGYHSJG.Count > 0)
                                    {
                                        sMergeJoins += " case ";
                                        foreach (string sKey in dicJGYHSJG.Keys)
                                            sMergeJoins += string.Format(" when isnull(XLXSWLHQ_JGYBJCLID1,' ')<>' ' and XLXSWLHQ_JGYBJCLID1='{0}' then {1}*XLXSWLHQ_JGBL1+XLXSWLHQ_HSJGF", sKey.Replace("'", "''"), dicJGYHSJG[sKey]);
                                        sMergeJoins += " else XLXSWLHQ_HSJG end as XLXSWLHQ_HSJG ";
                                    }
                                    else
                                        sMergeJoins += " XLXSWLHQ_HSJG ";
                                    sMergeJoins += "   from XLXSWLHQ";
                                    sMergeJoins += "    left join XLXSBJCLWL on XLXSBJCLWL_WLID=XLXSWLHQ_WLID";
                                    sMergeJoins += "    left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID";
                                    sMergeJoins += "      where 1=1";
                                    // Only the condition text differs here. The matching parameter
                                    // is bound when the batch is executed, since the builder is
                                    // cleared then.
                                    if (NeedPriceAllocation())
                                        sMergeJoins += "    and XLXSWLHQ_JGBID=:pJGBID_JJFP";
                                    else
                                    {
                                        sMergeJoins += "    and XLXSWLHQ_JGBID=' '";
                                        sMergeJoins += "    and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                                    }
                                    sMergeJoins += string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCol);
                                }
                                // Each column writes the price for this pass into its own staging
                                // column V_XLXSCLQDWLHQ_JG{col}.
                                sMergeSet += string.Format(" ,V_XLXSCLQDWLHQ_JG{0} = {1}{0} ", strCol, sPassJG);
                                // A batch is sent after every 20th column and after the last one,
                                // and the three fragments are then reset. For example, 45 columns
                                // are sent as batches of 20, 20 and 5 in each pass, six merges in
                                // all.
                                if ((j + 1) % 20 == 0 || j == aIndexRow.Length - 1)
                                {
                                    SQL.Clear();
                                    SQL.Add(sMergeHead);
                                    SQL.Add(sMergeCols);
                                    SQL.Add(sMergeFrom);
                                    SQL.Add(sMergeJoins);
                                    SQL.Add(sMergeOn);
                                    SQL.Add(sMergeSet);
                                    // Only the parameters that the batch's text uses are bound.
                                    // The BJDHQ check comes first because quote mode never emits
                                    // the :pJGBID_JJFP condition.
                                    if (sBJRHQ.Equals("BJDHQ"))
                                        SQL.ParamByName("pRQ").Value = DateTime.Now.ToShortDateString();
                                    else if (NeedPriceAllocation())
                                        SQL.ParamByName("pJGBID_JJFP").Value = sJGBID;
                                    else
                                        SQL.ParamByName("pRQ").Value = DateTime.Now.ToShortDateString();
                                    SQL.ParamByName("pID").Value = iID;
                                    SQL.ParamByName("pHSBZ").Value = sPassHSBZ;
                                    SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                                    SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                                    dberp.ExecSQL(SQL);
                                    sMergeCols = string.Empty;
                                    sMergeJoins = string.Empty;
                                    sMergeSet = string.Empty;
                                }
                            }
                        }
                        //按临时表中的价格计算未税、含税成本
                        for (int iPass = 0; iPass < 2; iPass++)
                        {
                            // Pass 0 reads the 'N' staged rows into XLXSCLQD_JGBWSCB, and pass 1
                            // reads the 'Y' rows into XLXSCLQD_JGBHSCB. This matches the flags
                            // written when the prices were staged.
                            bool bHS = iPass == 1;
                            string sJGName = bHS ? "HSJG" : "WSJG";
                            string sCBField = bHS ? "XLXSCLQD_JGBHSCB" : "XLXSCLQD_JGBWSCB";
                            SQL.Clear();
                            SQL.Add(" merge into XLXSCLQD a ");
                            SQL.Add(" using  ");
                            SQL.Add(" (");
                            SQL.Add("  select V_XLXSCLQDWLHQ_ID,V_XLXSCLQDWLHQ_JGCZBID,V_XLXSCLQDWLHQ_JGCZBBBID,V_XLXSCLQDWLHQ_DRHH, ");
                            for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                            {
                                string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                                string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                                string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                                if (strBJHQ.Equals("2") && !strBJRCLCB.Equals("Y"))
                                    SQL.Add(string.Format(" V_XLXSCLQDWLHQ_JG{0} as {1}{0}, ", strXH.Replace("第", "").Replace("列", ""), sJGName));
                            }
                            SQL.Add("  V_XLXSCLQDWLHQ_JGCZBXH  ");
                            SQL.Add("  from V_XLXSCLQDWLHQ");
                            if (bHS)
                                SQL.Add("  where V_XLXSCLQDWLHQ_JGCZBID=:pJGCZBID and V_XLXSCLQDWLHQ_JGCZBBBID=:pJGCZBBBID and V_XLXSCLQDWLHQ_HSBZ='Y' and V_XLXSCLQDWLHQ_ID=:pID ");
                            else
                                SQL.Add("  where V_XLXSCLQDWLHQ_JGCZBID=:pJGCZBID and V_XLXSCLQDWLHQ_JGCZBBBID=:pJGCZBBBID and V_XLXSCLQDWLHQ_HSBZ<>'Y' and V_XLXSCLQDWLHQ_ID=:pID ");
                            SQL.Add("   ) b ");
                            SQL.Add(" on( ");
                            SQL.Add("  a.XLXSCLQD_JGCZBID=:pJGCZBID and a.XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                            SQL.Add("  and a.XLXSCLQD_JGCZBID=V_XLXSCLQDWLHQ_JGCZBID and a.XLXSCLQD_JGCZBBBID=V_XLXSCLQDWLHQ_JGCZBBBID ");
                            SQL.Add("  and  a.XLXSCLQD_DRHH=V_XLXSCLQDWLHQ_DRHH and a.XLXSCLQD_JGCZBXH=V_XLXSCLQDWLHQ_JGCZBXH ");
                            if (!sBJDID.Trim().Equals(""))
                            {
                                SQL.Add(" and  exists (");
                                SQL.Add("select 1 ");
                                SQL.Add(" from XLXSBJDMX");
                                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                                if (!sBJDXHList.Trim().Equals(""))
                                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                                SQL.Add("   and XLXSBJDMX_XH >= :piMinXH");
                                SQL.Add("   and XLXSBJDMX_XLXHID=a.XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID=a.XLXSCLQD_XLGGID");
                                SQL.Add("   and XLXSBJDMX_XLBZID=a.XLXSCLQD_XLBZID and XLXSBJDMX_DYDJID=a.XLXSCLQD_DYDJID");
                                SQL.Add(" ) ");
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("piMinXH").Value = iMinXH;
                            }
                            SQL.Add(" ) ");
                            // The cost update uses the same marker and offset logic as the
                            // single-merge path: keep a negative sign, add -1 for a missing price,
                            // and replace the 1.0 offset with this pass's sum.
                            SQL.Add(" when matched then update set a." + sCBField + "= ");
                            SQL.Add(" (case when " + sCBField + " < 0 then (-1) ");
                            for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                            {
                                string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                                string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                                string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                                if (strBJHQ.Equals("2") && !strBJRCLCB.Equals("Y"))
                                    SQL.Add(string.Format(" when (XLXSCLQD_SL{0} > 0 and isnull({1}{0},0) = 0) then (-1) ", strXH.Replace("第", "").Replace("列", ""), sJGName));
                            }
                            SQL.Add(" else 1 end)*  ");
                            SQL.Add(" (abs(" + sCBField + ")-1.0+ ");
                            for (int i = 0; i < dsLM.Tables[0].Rows.Count; i++)
                            {
                                string strXH = dsLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim();
                                string strBJHQ = dsLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim();
                                string strBJRCLCB = dsLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim();
                                if (!strBJHQ.Equals("2") || strBJRCLCB.Equals("Y"))
                                    continue;
                                if (sJSBLFS.Equals("C1"))
                                    SQL.Add(string.Format("CEILING(RoundFix(XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull({2}{0},0)*{1},8))/{1}+", strXH.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS), sJGName));
                                else
                                    SQL.Add(string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull({1}{0},0)+", strXH.Replace("第", "").Replace("列", ""), sJGName));
                            }
                            SQL.Add("0) ");
                            SQL.ParamByName("pID").Value = iID;
                            SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                            SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                            dberp.ExecSQL(SQL);
                        }
                        // Staged rows of this run are removed once both costs are written. The
                        // next pair gets its own run id.
                        SQL.Clear();
                        SQL.Add("delete from V_XLXSCLQDWLHQ where V_XLXSCLQDWLHQ_ID=:pID ");
                        SQL.ParamByName("pID").Value = iID;
                        dberp.ExecSQL(SQL);
                        #endregion
                    }
                    #endregion
                }

                // Rows whose catalogue entry lies outside the quote's allowed list get both costs
                // set to 0. The entry is XLXSBJXHML with matching XLXSCLQD_DYDJID first, else the
                // entry with a blank DYDJID. Rows without any catalogue entry are left unchanged.
                if(bCPML)
                {
                    string strConditigon = "";
                    if (!sBJDXHList.Trim().Equals(""))
                        strConditigon = " and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH",sBJDXHList);
                    SQL.Clear();
                    SQL.Add(string.Format(@"merge into XLXSCLQD tag
                                                using(
		                                                select XLXSCLQD_XLXHID as XLXHID,XLXSCLQD_XLGGID as XLGGID,XLXSCLQD_XLBZID as XLBZID,XLXSCLQD_DYDJID as DYDJID,CPMLID
		                                                from(
		                                                select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,
		                                                case when isnull(A.XLXSBJXHML_CPMLID,' ')<>' ' then A.XLXSBJXHML_CPMLID
		                                                else case when isnull(B.XLXSBJXHML_CPMLID,' ')<>' ' then B.XLXSBJXHML_CPMLID else ' ' end end as CPMLID
		                                                from XLXSCLQD
		                                                left join XLXSBJXHML A on A.XLXSBJXHML_XLXHID=XLXSCLQD_XLXHID and A.XLXSBJXHML_DYDJID <>' ' and A.XLXSBJXHML_DYDJID=XLXSCLQD_DYDJID
		                                                left join XLXSBJXHML B on B.XLXSBJXHML_XLXHID=XLXSCLQD_XLXHID and B.XLXSBJXHML_DYDJID =' '
		                                                where 1=1
		                                                and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID
		                                                and exists(select top 1 XLXSBJDMX_BJDID 
					                                                    from XLXSBJDMX  
						                                                    where XLXSBJDMX_BJDID=:pBJDID 
					                                                    and XLXSBJDMX_XH >= :piMinXH {0}
					                                                    and XLXSBJDMX_XLXHID=XLXSCLQD_XLXHID and XLXSBJDMX_XLGGID=XLXSCLQD_XLGGID
					                                                    and XLXSBJDMX_XLBZID=XLXSCLQD_XLBZID and XLXSBJDMX_DYDJID=XLXSCLQD_DYDJID)
		                                                )a
		                                                where CPMLID <>' 'and CPMLID not in {1}
		                                                )sor
		                                                on (tag.XLXSCLQD_XLXHID=sor.XLXHID and tag.XLXSCLQD_XLGGID=sor.XLGGID and tag.XLXSCLQD_XLBZID=sor.XLBZID and tag.XLXSCLQD_DYDJID=sor.DYDJID
		                                                and tag.XLXSCLQD_JGCZBID=:pJGCZBID and tag.XLXSCLQD_JGCZBBBID=:pJGCZBBBID )
		                                                when matched then update set tag.XLXSCLQD_JGBWSCB=0,tag.XLXSCLQD_JGBHSCB=0",strConditigon,sCPML));

                    SQL.ParamByName("pJGCZBID").Value = strJGCZBID;
                    SQL.ParamByName("pJGCZBBBID").Value = strJGCZBBBID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("piMinXH").Value = iMinXH;
                    dberp.ExecSQL(SQL);
                }
            }
            // The two unit multipliers are declared outside the branch but filled only in
            // price-table mode.
            string strWSJM = "";
            string strHSJM = "";
            #endregion
            // In price-table mode the computed list costs are rolled into the XLXSJGBMX lines of
            // sJGBID. This happens only after every pair has been priced.
            if (sBJDID.Equals(""))
            {
                //先将报价单数据清空
                string strTime = MISproUtils.GetServerTime().ToString();

                // The line prices are zeroed first, so lines whose list row no longer matches end
                // at 0. The maintenance columns are stamped with strTime, the server time as text.
                // Later statements find this run's lines by XLXSJGBMX_WHSJ equal to that text.
                SQL.Clear();
                SQL.Add(" update XLXSJGBMX set XLXSJGBMX_WSJJ = 0, XLXSJGBMX_WSBJ = 0, XLXSJGBMX_HSJJ = 0, XLXSJGBMX_HSBJ = 0, ");
                SQL.Add(" XLXSJGBMX_HSJJM = 0,XLXSJGBMX_HSBJM = 0,XLXSJGBMX_WSJJM = 0,XLXSJGBMX_WSBJM = 0 ,");
                SQL.Add(" XLXSJGBMX_WHR=:pWHR,XLXSJGBMX_WHRID=:pWHRID,XLXSJGBMX_WHSJ=:pWHSJ ");
                SQL.Add(" where XLXSJGBMX_JGBID=:pJGBID ");
                SQL.Add("   and XLXSJGBMX_SYXH=0 ");
                // The pair limit here applies only when both keys are given. maxXH limits lines
                // the same way as in the material-list query.
                if (!sJGCZBID.Trim().Equals("") && !sJGCZBBBID.Trim().Equals(""))
                {
                    SQL.Add(" and exists(select 1 from XLXSCLQD where XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID");
                    SQL.Add("            and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID and XLXSCLQD_WPID='ZZZZ' and XLXSCLQD_JGCZBID=:pJGCZBID and XLXSCLQD_JGCZBBBID=:pJGCZBBBID)");
                    SQL.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                    SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                }
                if (maxXH != 0)
                {
                    SQL.Add(" and XLXSJGBMX_XH > :pmaxXH");
                    SQL.ParamByName("pmaxXH").Value = maxXH;
                }
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = strTime;
                dberp.ExecSQL(SQL);

                if (dsCZB.Tables[0].Rows.Count > 0)
                {
                    strWSJM = string.Empty;
                    // strWSJM is the multiplier for the four ...M price columns, chosen by the
                    // line's XLXSJGBMX_JLDW unit. Meter units give 1 and kilometre units give
                    // 0.001. Kilogram and ton units give 0.001 or 1 depending on sBJU003, and any
                    // other unit gives 0. For example, a cost of 25 on a 'Km' line gives 0.025.
                    strWSJM += "        (case when XLXSJGBMX_JLDW in ('M', '米') then 1";
                    strWSJM += "             when  XLXSJGBMX_JLDW in ('Km', '千米') then 0.001  ";
                    if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                    {
                        strWSJM += "         when  XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then 0.001 ";
                        strWSJM += "         when  XLXSJGBMX_JLDW in ('T', '吨') then  0.001";
                    }
                    else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                    {
                        strWSJM += "         when  XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then 1";
                        strWSJM += "         when  XLXSJGBMX_JLDW in ('T', '吨') then 1 ";
                    }
                    strWSJM += "    else 0 ";
                    strWSJM += "         end ";
                    strWSJM += "        )   ";
                    strHSJM = string.Empty;
                    // strHSJM is the multiplier for the main price columns. Kilogram lines divide
                    // by XLXSCLQD_CLZL, and ton lines use 1000 divided by it, with a zero weight
                    // counting as 1. Only sBJU003 values of km or m enable these cases; otherwise
                    // they fall to 1. For example, a ton line with XLXSCLQD_CLZL 250 and a cost of
                    // 4 gives 1000/250 × 4 = 16.
                    strHSJM += "        (case when XLXSJGBMX_JLDW in ('M', '米') then 1";
                    strHSJM += "             when  XLXSJGBMX_JLDW in ('Km', '千米') then 1 ";
                    if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                    {
                        strHSJM += "         when  XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 1 else 1/XLXSCLQD_CLZL end)";
                        strHSJM += "         when  XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 1 else 1000/XLXSCLQD_CLZL end)";
                    }
                    else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                    {
                        strHSJM += "         when  XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 1 else 1/XLXSCLQD_CLZL end)";
                        strHSJM += "         when  XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 1 else 1000/XLXSCLQD_CLZL end)";
                    }
                    strHSJM += "    else 1 ";
                    strHSJM += "         end ";
                    strHSJM += "        )   ";
                    SQL.Clear();
                    // Every list row of sJGBID's lines with XLXSJGBMX_SYXH 0 updates its line. The
                    // optional pair and maxXH filters match the reset above.
                    SQL.Add(" merge into XLXSJGBMX a ");
                    SQL.Add(" using XLXSCLQD b ");
                    SQL.Add(" on ( ");
                    SQL.Add(" XLXSJGBMX_JGBID=:pJGBID ");
                    SQL.Add(" and XLXSJGBMX_XLXHID=XLXSCLQD_XLXHID and XLXSJGBMX_XLGGID=XLXSCLQD_XLGGID and XLXSJGBMX_XLBZID=XLXSCLQD_XLBZID and XLXSJGBMX_DYDJID=XLXSCLQD_DYDJID ");
                    SQL.Add("   and XLXSJGBMX_SYXH=0 ");
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        SQL.Add(" and XLXSCLQD_JGCZBID=:pJGCZBID");
                        SQL.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                    }
                    if (!sJGCZBBBID.Trim().Equals(""))
                    {
                        SQL.Add(" and XLXSCLQD_JGCZBBBID=:pJGCZBBBID");
                        SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                    }
                    if (maxXH != 0)
                    {
                        SQL.Add(" and XLXSJGBMX_XH > :pmaxXH");
                        SQL.ParamByName("pmaxXH").Value = maxXH;
                    }
                    SQL.Add(" ) ");
                    SQL.Add(" when matched then update set ");
                    // In modes C1, C2 and C3, the ...JJ columns are rounded up to iXSWS decimals.
                    // For example, iXSWS 2 and a value of 3.141 gives 3.15.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2") || sJSBLFS.Equals("C3"))
                    {
                        SQL.Add(string.Format("       XLXSJGBMX_WSJJ=CEILING(RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBWSCB,0)*{0},8))/{0},XLXSJGBMX_HSJJ=CEILING(RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBHSCB,0)*{0},8))/{0},", Math.Pow(10, iXSWS)));
                        // C3 rounds the ...BJ columns to iXSWS places and then up to the next
                        // multiple of 10. For example, 123.4 becomes 130.
                        if (sJSBLFS.Equals("C3"))
                            SQL.Add(string.Format("   XLXSJGBMX_WSBJ=CEILING(RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBWSCB,0),{0})/10)*10,XLXSJGBMX_HSBJ=CEILING(RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBHSCB,0),{0})/10)*10,", iXSWS.ToString().Trim()));
                        else
                            SQL.Add(string.Format("       XLXSJGBMX_WSBJ=CEILING(RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBWSCB,0)*{0},8))/{0},XLXSJGBMX_HSBJ=CEILING(" + strHSJM + " *RoundFix(isnull(XLXSCLQD_JGBHSCB,0)*{0},8))/{0},", Math.Pow(10, iXSWS)));
                        // The ...M columns are always rounded to 6 places, whatever the rounding
                        // mode.
                        SQL.Add("       XLXSJGBMX_WSJJM = RoundFix(" + strWSJM + " * XLXSCLQD_JGBWSCB ,6),");
                        SQL.Add("       XLXSJGBMX_HSJJM = RoundFix(" + strWSJM + " * XLXSCLQD_JGBHSCB ,6),");
                        SQL.Add("       XLXSJGBMX_WSBJM = RoundFix(" + strWSJM + " * XLXSCLQD_JGBWSCB ,6),");
                        SQL.Add("       XLXSJGBMX_HSBJM = RoundFix(" + strWSJM + " * XLXSCLQD_JGBHSCB ,6),");
                    }
                    else
                    {
                        // In other modes each price column is rounded with RoundFix to iXSWS
                        // places. Null costs count as 0.
                        SQL.Add("       XLXSJGBMX_WSJJ=RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBWSCB,0)," + iXSWS + "),XLXSJGBMX_HSJJ=RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBHSCB,0)," + iXSWS + "),");
                        SQL.Add("       XLXSJGBMX_WSBJ=RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBWSCB,0)," + iXSWS + "),XLXSJGBMX_HSBJ=RoundFix(" + strHSJM + " *isnull(XLXSCLQD_JGBHSCB,0)," + iXSWS + "),");
                        SQL.Add("       XLXSJGBMX_WSJJM=RoundFix(" + strWSJM + " * isnull(XLXSCLQD_JGBWSCB,0) ,6),");
                        SQL.Add("       XLXSJGBMX_HSJJM=RoundFix(" + strWSJM + " * isnull(XLXSCLQD_JGBHSCB,0) ,6),");
                        SQL.Add("       XLXSJGBMX_WSBJM=RoundFix(" + strWSJM + " * isnull(XLXSCLQD_JGBWSCB,0) ,6),");
                        SQL.Add("       XLXSJGBMX_HSBJM=RoundFix(" + strWSJM + " * isnull(XLXSCLQD_JGBHSCB,0) ,6),");
                    }

                    SQL.Add("       XLXSJGBMX_WHR=:pWHR, ");
                    SQL.Add("       XLXSJGBMX_WHRID=:pWHRID, ");
                    SQL.Add("       XLXSJGBMX_WHSJ=:pWHSJ ");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    SQL.ParamByName("pWHR").Value = sWHR;
                    SQL.ParamByName("pWHRID").Value = sWHRID;
                    SQL.ParamByName("pWHSJ").Value = strTime;
                    dberp.ExecSQL(SQL);
                }
                // When NeedPriceAllocation returns true, the allocation snapshot for the lines
                // updated in this run is rebuilt. The XLXSJGBMX_WHSJ stamp from strTime identifies
                // those lines.
                if (NeedPriceAllocation())
                {
                    SQL.Clear();
                    // Old XLXSJGBCLQD rows of the stamped lines are deleted first. The inserts
                    // below only add lines that have no row yet, so without this delete the
                    // stamped lines would keep stale quantities.
                    SQL.Add("delete from XLXSJGBCLQD where XLXSJGBCLQD_JGBID=:pJGBID and exists(select 1 from XLXSJGBMX where XLXSJGBMX_JGBID=XLXSJGBCLQD_JGBID and XLXSJGBMX_XH=XLXSJGBCLQD_XH and XLXSJGBMX_WHSJ=:pWHSJ) ");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    SQL.ParamByName("pWHSJ").Value = strTime;
                    dberp.ExecSQL(SQL);
                    SQL.Clear();
                    // Column headers XLXSJGBYLLM are kept only while some XLXSJGBCLQD row still
                    // has the same pair and allocation time. This runs after the delete above so
                    // that its orphans are removed.
                    SQL.Add("delete from XLXSJGBYLLM where XLXSJGBYLLM_JGBID=:pJGBID and not exists(select 1 from XLXSJGBCLQD where XLXSJGBCLQD_JGBID=XLXSJGBYLLM_JGBID and XLXSJGBYLLM_JGCZBID=XLXSJGBCLQD_JGCZBID and XLXSJGBYLLM_JGCZBBBID=XLXSJGBCLQD_JGCZBBBID and XLXSJGBYLLM_JJFPSJ=XLXSJGBCLQD_JJFPSJ)");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    dberp.ExecSQL(SQL);
                    SQL.Clear();
                    SQL.Add("delete from XLXSJGBCLQDWL where XLXSJGBCLQDWL_JGBID=:pJGBID and exists(select 1 from XLXSJGBMX where XLXSJGBMX_JGBID=XLXSJGBCLQDWL_JGBID and XLXSJGBMX_XH=XLXSJGBCLQDWL_XH and XLXSJGBMX_WHSJ=:pWHSJ) ");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    SQL.ParamByName("pWHSJ").Value = strTime;
                    dberp.ExecSQL(SQL);
                    string strClqdWLSql = "";
                    SQL.Clear();
                    // One XLXSJGBCLQD row is inserted for every line of sJGBID that has none,
                    // stamped with strTime as XLXSJGBCLQD_JJFPSJ. Lines without a matching list
                    // row get zero keys and null-safe zero quantities.
                    SQL.Add(" insert into XLXSJGBCLQD ");
                    SQL.Add(" (XLXSJGBCLQD_JGBID,XLXSJGBCLQD_XH,XLXSJGBCLQD_JGCZBID,XLXSJGBCLQD_JGCZBBBID,XLXSJGBCLQD_JGCZBXH,XLXSJGBCLQD_DRHH,XLXSJGBCLQD_JJFPSJ ");
                    // Columns 01 to 80 are always written. Each ZLnn value is quantity × factor ×
                    // (1 + loss/100) of that column.
                    for (int i =1; i <= 80; i++)
                    {
                        SQL.Add(",XLXSJGBCLQD_ZL" + i.ToString().PadLeft(2, '0'));//初始化所有的字段
                        strClqdWLSql += string.Format(",isnull(XLXSCLQD_SL{0}*XLXSCLQD_CLJGBL{0}*(1+XLXSCLQD_SHL{0}/100.0),0) as ZL{0}", i.ToString().PadLeft(2, '0'));
                    }
                    SQL.Add(" )");
                    SQL.Add(" select XLXSJGBMX_JGBID,XLXSJGBMX_XH,XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID,isnull(XLXSCLQD_JGCZBXH,0),isnull(XLXSCLQD_DRHH,0),:pJJFPSJ ");
                    SQL.Add(strClqdWLSql);
                    SQL.Add(" from XLXSJGBMX ");
                    SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID ");
                    SQL.Add(" and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    SQL.Add(" and isnull(XLXSCLQD_WPID,' ')='ZZZZ' ");
                    SQL.Add(" where XLXSJGBMX_JGBID = :pJGBID ");
                    SQL.Add("   and not exists(select 1 from XLXSJGBCLQD where XLXSJGBCLQD_JGBID=XLXSJGBMX_JGBID and XLXSJGBCLQD_XH=XLXSJGBMX_XH)");
                    SQL.ParamByName("pJJFPSJ").Value = strTime;
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    dberp.ExecSQL(SQL);
                    SQL.Clear();
                    // Column headers are copied from XLJGCZBLM for every pair used by lines
                    // stamped in this run. They share strTime as XLXSJGBYLLM_JJFPSJ with the rows
                    // just inserted.
                    SQL.Add(" insert into XLXSJGBYLLM(XLXSJGBYLLM_JGBID,XLXSJGBYLLM_JGCZBID,XLXSJGBYLLM_JGCZBBBID,XLXSJGBYLLM_CZBLMBH,XLXSJGBYLLM_HLMLX,XLXSJGBYLLM_JJFPSJ, ");
                    SQL.Add(" XLXSJGBYLLM_CZBLMMC,XLXSJGBYLLM_CLQDL,XLXSJGBYLLM_BJCLID,XLXSJGBYLLM_WHRID,XLXSJGBYLLM_WHR,XLXSJGBYLLM_WHSJ) ");
                    SQL.Add(" select :pJGBID as JGBID,XLJGCZBLM_JGCZBID,XLJGCZBLM_JGCZBBBID,XLJGCZBLM_CZBLMBH,XLJGCZBLM_HLMLX,:pJJFPSJ, ");
                    SQL.Add(" XLJGCZBLM_CZBLMMC,XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,:pWHRID,:pWHR,:pWHSJ ");
                    SQL.Add(" from XLJGCZBLM ");
                    SQL.Add(" where isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
                    SQL.Add(" and exists( ");
                    SQL.Add(" select 1 from XLXSJGBMX ");
                    SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID ");
                    SQL.Add(" and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    SQL.Add(" where XLXSJGBMX_JGBID = :pJGBID and XLXSJGBMX_WHSJ=:pWHSJ ");
                    SQL.Add(" and XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID=XLXSCLQD_JGCZBBBID ");
                    SQL.Add(" ) ");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    SQL.ParamByName("pWHR").Value = sWHR;
                    SQL.ParamByName("pWHRID").Value = sWHRID;
                    SQL.ParamByName("pJJFPSJ").Value = strTime;
                    SQL.ParamByName("pWHSJ").Value = strTime;
                    dberp.ExecSQL(SQL);
                    SQL.Clear();
                    strClqdWLSql = "";
                    // Material ids 01 to 80 are copied from XLXSCLQDWL for every XLXSJGBCLQD row
                    // lacking them. This must follow the XLXSJGBCLQD insert, since it selects from
                    // that table.
                    SQL.Add(" insert into XLXSJGBCLQDWL(XLXSJGBCLQDWL_JGBID,XLXSJGBCLQDWL_XH ");
                    for (int i = 1; i <= 80; i++)
                    {
                        SQL.Add(",XLXSJGBCLQDWL_WLID" + i.ToString().PadLeft(2, '0'));
                        strClqdWLSql += string.Format(",XLXSCLQDWL_WLID{0}",i.ToString().PadLeft(2,'0'));
                    }
                    SQL.Add(" )");
                    SQL.Add(" select XLXSJGBCLQD_JGBID,XLXSJGBCLQD_XH ");
                    SQL.Add(strClqdWLSql);
                    SQL.Add(" from XLXSJGBCLQD ");
                    SQL.Add(" left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSJGBCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSJGBCLQD_JGCZBBBID ");
                    SQL.Add(" and XLXSCLQDWL_JGCZBXH=XLXSJGBCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSJGBCLQD_DRHH ");
                    SQL.Add(" where XLXSJGBCLQD_JGBID = :pJGBID ");
                    SQL.Add("   and not exists(select 1 from XLXSJGBCLQDWL where XLXSJGBCLQDWL_JGBID=XLXSJGBCLQD_JGBID and XLXSJGBCLQDWL_XH=XLXSJGBCLQD_XH)");
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    dberp.ExecSQL(SQL);
                }
                
            }
        }
    }
}
