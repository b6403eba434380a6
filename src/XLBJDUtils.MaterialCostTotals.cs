/*
 * Computes a product's material cost for a sales quote, and turns such a cost into a unit price
 * through a price list's factors. GetMaterialCostTotals finds the product's price table and
 * version in XLXSCLQD, then splits that table's material columns into two sets. Columns in the
 * first set are priced in one query that pivots material prices into 80 numbered columns. Columns
 * in the second set are priced from XLXSWLHQ in batches of 25, and every total is scaled by a unit
 * conversion ratio. GetProductPriceByCost groups the price list's factors by XLXSTZYZ_TJYZID,
 * combines each group by its JJFS code, and applies the result to a cost. The two methods share
 * only the "DBERP" database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 产品价格定义工具类
    /// </summary>
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 计算材料成本,未审以及已经审核（返回字典值：材料成本,未审计算的材料成本）
        /// </summary>
        public static Dictionary<string, double> GetMaterialCostTotals(string sBJFLID, string sJGBID, string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID,string sJGBJLDW,string sBJU003)
        {
            // clcb and wsclcb take the single query over the first column set, while dWLCLCB and
            // dWLWSCLCB add up across batches of the second set. All four start at zero, so a
            // product with no XLXSCLQD row returns zero costs.
            double clcb = 0.0, wsclcb = 0.0, dWLCLCB = 0, dWLWSCLCB = 0;
            // IsZero is only ever set to true, never back to false. One column with a positive
            // quantity and a zero HSJG price, in any query, flags the whole result.
            bool IsZero = false;
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            // One builder is reused for every query. Each query calls Clear first and then binds
            // its parameters again, because the values from the previous query are not used.
            SqlBuilder sql_I = new SqlBuilder(db);
            //1-获得产品价格定义JGCZBID,CJGBBBID
            sql_I.Clear();
            // Only rows with XLXSCLQD_WPID 'ZZZZ' are read, and the code uses only the first row
            // that comes back.
            sql_I.Add("select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID  from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
            sql_I.Add(" and XLXSCLQD_WPID='ZZZZ'");
            sql_I.ParamByName("pXLXHID").Value =sXLXHID ;
            sql_I.ParamByName("pXLGGID").Value = sXLGGID;
            sql_I.ParamByName("pXLBZID").Value =sXLBZID ;
            // A blank or whitespace-only sDYDJID is sent as a single space, and any other value is
            // trimmed. Trim is called on the argument, so it must not be null.
            sql_I.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
            DataSet tmpDs = db.OpenDataSet(sql_I);
            // With no material list row, every cost query is skipped and the method still returns
            // the dictionary with zero values.
            if (tmpDs.Tables[0].Rows.Count > 0)
            {
                string sJGCZBID = tmpDs.Tables[0].Rows[0]["XLXSCLQD_JGCZBID"].ToString().Trim();
                string sJGCZBBBID = tmpDs.Tables[0].Rows[0]["XLXSCLQD_JGCZBBBID"].ToString().Trim();
                //2-获得计算材料列对应的报价材料
                sql_I.Clear();
                // This query lists the table's columns that have a non-blank label
                // (XLJGCZBLM_CLQDL), sorted by that label. Each row also carries the material's
                // BJHQ value and the table's CZBLX type.
                sql_I.Add("select XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,XLXSBJCL_BJHQ,XLJGCZBML_CZBLX from XLJGCZBLM");
                sql_I.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                sql_I.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLJGCZBLM_JGCZBID");
                sql_I.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                sql_I.Add(" and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                sql_I.Add(" order by XLJGCZBLM_CLQDL");
                sql_I.ParamByName("pJGCZBID").Value = sJGCZBID;
                sql_I.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                DataSet JGCZBQD_ds = db.OpenDataSet(sql_I);
                //已报价材料（分为自身的和包含在分录中的，为已报价的材料），
                Dictionary<string, string> hasBJFLCLs = new Dictionary<string, string>();
                Dictionary<string, string> notBJFLCLs = new Dictionary<string, string>();
                for (int i = 0; i < JGCZBQD_ds.Tables[0].Rows.Count; i++)
                {
                    // The rows are split as follows. A table of type "B" puts every column in
                    // hasBJFLCLs. Otherwise a material with BJHQ "2" goes to notBJFLCLs and every
                    // other material goes to hasBJFLCLs. Dictionary.Add throws if the same label
                    // comes back twice, for example when the join yields more than one row for a
                    // column.
                    if (JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBML_CZBLX"].ToString().Trim().Equals("B"))
                    {
                        hasBJFLCLs.Add(JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                    }
                    else
                    {
                        if (JGCZBQD_ds.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("2"))
                        {
                            notBJFLCLs.Add(JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                        else
                        {
                            hasBJFLCLs.Add(JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), JGCZBQD_ds.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                    }
                }

                //计算材料自身
                sql_I.Clear();
                sql_I.Add("select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
                foreach (string sKey in hasBJFLCLs.Keys)
                {
                    // The label loses 第 and 列, so "第05列" becomes "05" and gives
                    // XLXSCLQD_SL05*CLJG05*(1+XLXSCLQD_SHL05/100)*XLXSCLQD_CLJGBL05+. The trailing
                    // plus is closed by the literal "0" that follows. Example: a quantity of 10, a
                    // loss rate of 5, a ratio of 1 and a price of 2 give 10*2*1.05*1 = 21.
                    sql_I.Add(string.Format("XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", sKey.Replace("第", "").Replace("列", "")));
                }
                // The sum of the CLJG terms is named WSCLCB. The sum of the HSJG terms built next
                // is named CLCB.
                sql_I.Add("0 as WSCLCB, ");
                foreach (string sKey in hasBJFLCLs.Keys)
                {
                    sql_I.Add(string.Format("XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", sKey.Replace("第", "").Replace("列", "")));
                }
                sql_I.Add("0 as CLCB, ");
                //判断是"否是0"
                if (hasBJFLCLs.Keys.Count > 0)
                {
                    // The CASE returns 'Y' as soon as any column has a positive quantity and a
                    // zero HSJG price. An empty set writes a constant 'N' instead, because a CASE
                    // with no WHEN branch would not be valid SQL.
                    sql_I.Add("case ");
                    foreach (string sKey in hasBJFLCLs.Keys)
                    {
                        sql_I.Add(string.Format(" when (XLXSCLQD_SL{0}>0 and HSJG{0}=0) then 'Y' ", sKey.Replace("第", "").Replace("列", "")));
                    }
                    sql_I.Add(" else 'N' end as JgIsZero ");
                }
                else
                {
                    sql_I.Add(" 'N' as JgIsZero ");
                }
                sql_I.Add("from XLXSCLQD ");
                sql_I.Add("  left join");
                sql_I.Add("  (");
                // Subquery c collapses the price table into one row for each table and version,
                // holding CLJG01..CLJG80 and HSJG01..HSJG80. Column 80 is written outside the loop
                // so that the list ends without a trailing comma. A label outside 01–80 has no
                // matching pivot column to refer to.
                sql_I.Add("  select JGCZBID,JGCZBBBID,");
                for (int i = 1; i < 80; i++)
                {
                    sql_I.Add(string.Format(" sum(CLJG{0}) as CLJG{0},sum(HSJG{0}) as HSJG{0},", i.ToString().PadLeft(2, '0')));
                }
                sql_I.Add("  sum(CLJG80) as CLJG80,sum(HSJG80) as HSJG80");
                sql_I.Add("  from");
                sql_I.Add("      (");
                sql_I.Add("      select XLJGCZBLM_JGCZBID as JGCZBID,XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                for (int i = 1; i < 80; i++)
                {
                    // Each material row puts its price only in the column named by its own label
                    // and zero in all the others, so the sum puts each material's price in its own
                    // column.
                    sql_I.Add(string.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(CLJG,0.0) else 0.0 end as CLJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                    sql_I.Add(string.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(HSJG,0.0) else 0.0 end as HSJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                }
                sql_I.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(CLJG,0.0) else 0.0 end as CLJG80,");
                sql_I.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(HSJG,0.0) else 0.0 end as HSJG80 ");
                sql_I.Add("      from XLJGCZBLM");
                sql_I.Add("      left join ");
                sql_I.Add("      (");
                sql_I.Add("               select XLXSBJCL_BJCLID as BJCLID,");
                // If the quote entry (pBJFLID) has a record for this material in XLXSBJFLBJRHQCL,
                // the price comes from bjrclhq. Otherwise it comes from jgbclhq, the price list
                // passed in as sJGBID.
                sql_I.Add("               case when isnull(XLXSBJFLBJRHQCL_BJCLID,' ')<>' ' then bjrclhq.CLJG else jgbclhq.CLJG end as CLJG, ");
                sql_I.Add("               case when isnull(XLXSBJFLBJRHQCL_BJCLID,' ')<>' ' then bjrclhq.HSJG else jgbclhq.HSJG end as HSJG  ");
                sql_I.Add("               from XLXSBJCL");
                sql_I.Add("               left join XLXSBJFLBJRHQCL on XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID");
                sql_I.Add("               left join (");
                sql_I.Add("                    select BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                sql_I.Add("                    from XLXSCLHQ,");
                sql_I.Add("                    (");
                // For each material this takes the latest start date that is on or before the
                // quote date and whose end date is on or after it, or open. Joining back on that
                // start date picks the price record that is in force on pBJRQ.
                sql_I.Add("                     select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS");
                sql_I.Add("                       from XLXSCLHQ");
                sql_I.Add("                      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                sql_I.Add("                        and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                sql_I.Add("                     group by XLXSCLHQ_BJCLID");
                sql_I.Add("                    ) a");
                sql_I.Add("                    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                sql_I.Add("                    and XLXSCLHQ_BJCLID=BJCLID");
                sql_I.Add("                    and XLXSCLHQ_YXQS=maxYXQS");
                sql_I.Add("               )bjrclhq on bjrclhq.BJCLID=XLXSBJCL_BJCLID");
                sql_I.Add("               left join (");
                sql_I.Add("                    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                sql_I.Add("                    from XLXSCLHQ");
                // The 'ZZZZZZZZ' list is excluded here, so jgbclhq only ever holds prices from the
                // given list.
                sql_I.Add("                    where XLXSCLHQ_JGBID<>'ZZZZZZZZ' and XLXSCLHQ_JGBID=:pJGBID");
                sql_I.Add("               )jgbclhq on jgbclhq.BJCLID=XLXSBJCL_BJCLID");
                sql_I.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                sql_I.Add("       where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                sql_I.Add("      ) b");
                sql_I.Add("  group by JGCZBID,JGCZBBBID");
                sql_I.Add("  ) c on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID ");
                sql_I.Add("where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                // All parameters are bound after the whole text is built. pBJRQ appears twice in
                // the text and is given one value by name.
                sql_I.ParamByName("pJGBID").Value = sJGBID;
                sql_I.ParamByName("pBJRQ").Value =sBJRQ;
                sql_I.ParamByName("pBJFLID").Value = sBJFLID;
                sql_I.ParamByName("pXLXHID").Value =sXLXHID ;
                sql_I.ParamByName("pXLGGID").Value = sXLGGID;
                sql_I.ParamByName("pXLBZID").Value =sXLBZID ;
                sql_I.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
                sql_I.ParamByName("pJGCZBID").Value = sJGCZBID;
                sql_I.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                DataSet ds2 = db.OpenDataSet(sql_I);
                // Only the first product row is read. If no row matches, the first-set totals stay
                // zero.
                if (ds2.Tables[0].Rows.Count > 0)
                {
                    clcb = CMISproConvert.StrToFloat(ds2.Tables[0].Rows[0]["CLCB"].ToString());
                    wsclcb = CMISproConvert.StrToFloat(ds2.Tables[0].Rows[0]["WSCLCB"].ToString());
                    if (ds2.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y")) IsZero = true;
                }
                //计算未审材料（未报部分）
                if (notBJFLCLs.Keys.Count > 0)
                {
                    // The even-numbered pieces are fixed text. The odd-numbered pieces grow by one
                    // column each time round the loop and are emptied after each batch, so every
                    // batch becomes a complete SELECT.
                    string sql2_0 = "select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,";
                    string sql2_1 = "", sql2_2 = " 0 as WSCLCB,";
                    string sql2_3 = "", sql2_4 = " 0 as CLCB, case ";
                    string sql2_5 = "", sql2_6 = " else 'N' end as JgIsZero from XLXSCLQD  left join (  select XLXSCLQDWL_JGCZBID as JGCZBID,XLXSCLQDWL_JGCZBBBID as JGCZBBBID,XLXSCLQDWL_DRHH as DRHH, XLXSCLQDWL_JGCZBXH as JGCZBXH, ";
                    string sql2_7 = "", sql2_8 = " ' ' as MJBZ from XLXSCLQDWL ";
                    string sql2_9 = "", sql2_10 = " ) d on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID and JGCZBXH= XLXSCLQD_JGCZBXH and DRHH=XLXSCLQD_DRHH  where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID";

                    int k = 0;
                    foreach (string sKey in notBJFLCLs.Keys)
                    {
                        // These use the same arithmetic as the first set, with an unmatched price
                        // counted as 0. WSJG feeds WSCLCB and HSJG feeds CLCB.
                        sql2_1 += string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)+", sKey.Replace("第", "").Replace("列", ""));
                        sql2_3 += string.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)+", sKey.Replace("第", "").Replace("列", ""));
                        // This is the same zero-price test as the first set. It is written as
                        // "case ... else 'N'" across sql2_4 to sql2_6, and a batch always holds at
                        // least one WHEN.
                        sql2_5 += string.Format(" when (XLXSCLQD_SL{0}>0 and isnull(HSJG{0},0)=0) then 'Y' ", sKey.Replace("第", "").Replace("列", ""));
                        // Every column gets its own derived table, aliased c{n} with an inner
                        // a{n}, that reads only the ' ' price list and takes its latest record in
                        // force on pRQ.
                        sql2_7 += string.Format(" isnull(c{0}.XLXSWLHQ_WSJG,0) as WSJG{0},isnull(c{0}.XLXSWLHQ_HSJG,0) as HSJG{0}, ", sKey.Replace("第", "").Replace("列", ""));
                        sql2_9 += " left join";
                        sql2_9 += " (";
                        sql2_9 += "  select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG";
                        sql2_9 += "    from XLXSWLHQ,";
                        sql2_9 += "    (";
                        sql2_9 += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                        sql2_9 += "       from XLXSWLHQ";
                        sql2_9 += "      where XLXSWLHQ_JGBID=' '";
                        sql2_9 += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                        sql2_9 += "      group by XLXSWLHQ_WLID";
                        sql2_9 += string.Format(") a{0} ", sKey.Replace("第", "").Replace("列", ""));
                        sql2_9 += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                        sql2_9 += string.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", sKey.Replace("第", "").Replace("列", ""));
                        k++;
                        // A batch is sent every 25 columns and once more at the last column. With
                        // 60 columns, queries run at k = 25, 50 and 60, and their totals are added
                        // together.
                        if (k % 25 == 0 || k == notBJFLCLs.Count)
                        {
                            // Clear drops the earlier bindings, so all five parameters are set
                            // again for each batch.
                            sql_I.Clear();
                            sql_I.Add(sql2_0);
                            sql_I.Add(sql2_1);
                            sql_I.Add(sql2_2);
                            sql_I.Add(sql2_3);
                            sql_I.Add(sql2_4);
                            sql_I.Add(sql2_5);
                            sql_I.Add(sql2_6);
                            sql_I.Add(sql2_7);
                            sql_I.Add(sql2_8);
                            sql_I.Add(sql2_9);
                            sql_I.Add(sql2_10);
                            sql_I.ParamByName("pRQ").Value = sBJRQ;
                            sql_I.ParamByName("pXLXHID").Value =sXLXHID;
                            sql_I.ParamByName("pXLGGID").Value =sXLGGID;
                            sql_I.ParamByName("pXLBZID").Value = sXLBZID;
                            sql_I.ParamByName("pDYDJID").Value =(sDYDJID.Trim().Equals("")?" ":sDYDJID.Trim());
                            DataSet ds3 = db.OpenDataSet(sql_I);
                            if (ds3.Tables[0].Rows.Count > 0)
                            {
                                dWLCLCB += CMISproConvert.StrToFloat(ds3.Tables[0].Rows[0]["CLCB"].ToString());
                                dWLWSCLCB += CMISproConvert.StrToFloat(ds3.Tables[0].Rows[0]["WSCLCB"].ToString());
                                if (ds3.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y")) IsZero = true;
                            }
                            // Only the per-column pieces are reset. The fixed pieces are reused in
                            // the next batch.
                            sql2_1 = "";
                            sql2_3 = "";
                            sql2_5 = "";
                            sql2_7 = "";
                            sql2_9 = "";
                        }
                    }
                    

                }
                                   
            }
            Dictionary<string, double> resultDic = new Dictionary<string, double>();
            // The ratio comes from GetJLDWHSBL_JG and scales all four totals in the same way. For
            // example, a ratio of 0.5 turns a CLCB of 21 into 10.5.
            double JLDWBL = GetJLDWHSBL_JG(sBJU003, sJGBJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID);
                clcb *= JLDWBL;
                dWLCLCB *= JLDWBL;
                wsclcb *= JLDWBL;
                dWLWSCLCB *= JLDWBL;
                // The dictionary always holds the keys "CLCB", "WSCLCB" and "JgIsZero". The flag
                // is stored as 1.0 or 0.0.
                resultDic.Add("CLCB", clcb + dWLCLCB);
                resultDic.Add("WSCLCB", wsclcb + dWLWSCLCB);
                if (IsZero) resultDic.Add("JgIsZero", 1.0); else resultDic.Add("JgIsZero", 0.0);
          
            return resultDic;
        }

        /// <summary>
        /// 单价(价格包含金额计算出来)
        /// </summary>
        public static double GetProductPriceByCost(double dCLCB, string sJGBID, string sJGCIDS, string sXLXHID, string sXLGGID, string sST, string sDYDJ)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql_I = new SqlBuilder(db);
            // A non-blank sJGCIDS replaces sJGBID with the list chosen by GetJGCID. Otherwise the
            // given list id is used.
            if(!sJGCIDS.Trim().Equals(""))
            {
                  sJGBID = GetJGCID(sJGCIDS, sXLXHID, sXLGGID, sST, sDYDJ);
            }
            // CPJJ falls back to the cost unchanged when the list has no factors or the product
            // has no detail row.
            double CPJJ = 0.0;
            sql_I.Clear();
            // This lists the factors on the price list, together with the combining code (JJFS)
            // and the group id (TJYZID) taken from XLXSTZYZ rows with MXBH 'JZJ'. Ordering by
            // group keeps each group's rows next to each other, and both loops below depend on
            // that order.
            sql_I.Add("select XLXSJGBYZ_YZID,XLXSTZYZ_JJFS,XLXSTZYZ_TJYZID");
            sql_I.Add(" from XLXSJGBYZ");
            sql_I.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=XLXSJGBYZ_YZID");
            sql_I.Add(" where XLXSJGBYZ_JGBID=:pJGBID");
            sql_I.Add(" order by XLXSTZYZ_TJYZID,XLXSTZYZ_XSXH,XLXSJGBYZ_YZID");
            sql_I.ParamByName("pJGBID").Value = sJGBID;
            DataSet ds = db.OpenDataSet(sql_I);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The JD, KD and SX expressions start at the multiplicative identity 1, and the JJ
                // expression starts at the additive identity 0.
                string sJDExp = "1", sKDExp = "1", sJJExp = "0", sSXExp = "1";
                string sTJYZID = ds.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                string sJJFS = ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                // Each time the group changes, the finished group adds one term, using the method
                // taken from that group's first row. The last group is added after the loop.
                // Example: rows A(JD), A, B(KD) give "1*(1+JDYZZ_A/100.0)" and
                // "1/(1-KDYZZ_B/100.0)". Any other code adds nothing.
                for (int i = 1; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (!sTJYZID.Equals(ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                    {
                        if (sJJFS.Equals("JD"))
                            sJDExp += "*(1+JDYZZ_" + sTJYZID + "/100.0)";
                        else if (sJJFS.Equals("KD"))
                            sKDExp += "/(1-KDYZZ_" + sTJYZID + "/100.0)";
                        else if (sJJFS.Equals("JJ"))
                            sJJExp += "+JJYZZ_" + sTJYZID;
                        else if (sJJFS.Equals("SX"))
                        {
                            // For SX, a value v that is zero or more gives 1/(1-v/100) and a
                            // negative one gives 1+v/100. So v = 20 gives 1.25 and v = -20 gives
                            // 0.8.
                            sSXExp += "*(case when SXYZZ_" + sTJYZID + ">=0 then 1/(1-SXYZZ_" + sTJYZID + "/100.0) else (1+SXYZZ_" + sTJYZID + "/100.0) end)";
                        }
                        sTJYZID = ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                        sJJFS = ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                    }
                }
                if (sJJFS.Equals("JD"))
                    sJDExp += "*(1+JDYZZ_" + sTJYZID + "/100.0)";
                else if (sJJFS.Equals("KD"))
                    sKDExp += "/(1-KDYZZ_" + sTJYZID + "/100.0)";
                else if (sJJFS.Equals("JJ"))
                    sJJExp += "+JJYZZ_" + sTJYZID;
                else if (sJJFS.Equals("SX"))
                {
                    sSXExp += "*(case when SXYZZ_" + sTJYZID + ">=0 then 1/(1-SXYZZ_" + sTJYZID + "/100.0) else (1+SXYZZ_" + sTJYZID + "/100.0) end)";
                }
                //----拼sql
                sql_I.Clear();
                // The outer SELECT evaluates the four expressions over the group columns that the
                // inner subquery produces.
                sql_I.Add("select JGBID,XH," + sJDExp + " as JDYZZ," + sKDExp + " as KDYZZ," + sJJExp + " as JJYZZ," + sSXExp + " as SXYZZ");
                sql_I.Add(" from ");
                sql_I.Add("(");
                sql_I.Add(" select XLXSJGBYZZ0_JGBID as JGBID,XLXSJGBYZZ0_XH as XH,");
                sTJYZID = ds.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                sJJFS = ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                sql_I.Add(" (");
                // Removing "JZ" from the factor id names its value column. For example, "JZ07"
                // reads XLXSJGBYZZ0_YZZ07.
                sql_I.Add(string.Format("XLXSJGBYZZ0_YZZ{0}", ds.Tables[0].Rows[0]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                // Factors in the same group are added into one bracketed column. The column's name
                // is the method prefix plus the group id, which matches the names the outer
                // expressions refer to. A group with any other code is named YZZ_ and is never
                // used by those expressions.
                for (int i = 1; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (sTJYZID.Equals(ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                    {
                        sql_I.Add(string.Format("+XLXSJGBYZZ0_YZZ{0}", ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                    }
                    else
                    {
                        if (sJJFS.Equals("JD"))
                            sql_I.Add(") as JDYZZ_" + sTJYZID);
                        else if (sJJFS.Equals("KD"))
                            sql_I.Add(") as KDYZZ_" + sTJYZID);
                        else if (sJJFS.Equals("JJ"))
                            sql_I.Add(") as JJYZZ_" + sTJYZID);
                        else if (sJJFS.Equals("SX"))
                            sql_I.Add(") as SXYZZ_" + sTJYZID);
                        else
                            sql_I.Add(") as YZZ_" + sTJYZID);
                        sTJYZID = ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                        sJJFS = ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                        sql_I.Add(",(");
                        sql_I.Add(string.Format("XLXSJGBYZZ0_YZZ{0}", ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                    }
                }
                if (sJJFS.Equals("JD"))
                    sql_I.Add(") as JDYZZ_" + sTJYZID);
                else if (sJJFS.Equals("KD"))
                    sql_I.Add(") as KDYZZ_" + sTJYZID);
                else if (sJJFS.Equals("JJ"))
                    sql_I.Add(") as JJYZZ_" + sTJYZID);
                else if (sJJFS.Equals("SX"))
                    sql_I.Add(") as SXYZZ_" + sTJYZID);
                else
                    sql_I.Add(") as YZZ_" + sTJYZID);
                sql_I.Add(" from XLXSJGBYZZ0");
                sql_I.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                // The detail row is found by product keys. Note that sST is bound to pXLBZID and
                // sDYDJ is bound as given, not trimmed. The scalar subquery has to return at most
                // one row.
                sql_I.Add("   and XLXSJGBYZZ0_XH=(select XLXSJGBMX_XH from XLXSJGBMX where XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID ");
                sql_I.Add("                                                            and XLXSJGBMX_XLBZID=:pXLBZID and XLXSJGBMX_DYDJID=:pDYDJID)");
                sql_I.Add(") a");
                sql_I.ParamByName("pJGBID").Value = sJGBID;
                sql_I.ParamByName("pXLXHID").Value = sXLXHID;
                sql_I.ParamByName("pXLGGID").Value = sXLGGID;
                sql_I.ParamByName("pXLBZID").Value = sST;
                sql_I.ParamByName("pDYDJID").Value = sDYDJ;
                DataSet resultDs = db.OpenDataSet(sql_I);
                if (resultDs.Tables[0].Rows.Count > 0)
                {
                    double JD_1 = 1.0, KD_1 = 1.0, JJ_1 = 0.0;
                    for (int i = 0; i < resultDs.Tables[0].Columns.Count; i++)
                    {
                        if (resultDs.Tables[0].Columns[i].ColumnName.StartsWith("JDYZZ_"))
                            JD_1 *= 1.0 + CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0][i].ToString()) / 100.0;
                        else if (resultDs.Tables[0].Columns[i].ColumnName.StartsWith("KDYZZ_"))
                            KD_1 /= 1.0 - CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0][i].ToString()) / 100.0;
                        else if (resultDs.Tables[0].Columns[i].ColumnName.StartsWith("JJYZZ_"))
                            JJ_1 += CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0][i].ToString());
                    }
                    // JJFirst_JGBYZ decides the order of steps. If it is true, the price is (cost
                    // + JJ) × JD × KD × SX. Otherwise it is cost × JD × KD × SX + JJ. With a cost
                    // of 100, JJ 10, JD 1.1, and KD and SX both 1, these give 121 and 120.
                    if (JJFirst_JGBYZ(sJGBID))
                    {
                        CPJJ = (dCLCB + CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["JJYZZ"].ToString())) * CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["JDYZZ"].ToString())
                             * CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["KDYZZ"].ToString()) * CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["SXYZZ"].ToString());
                    }
                    else
                    {
                        CPJJ = dCLCB * CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["JDYZZ"].ToString())
                             * CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["KDYZZ"].ToString()) * CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["SXYZZ"].ToString())
                             + CMISproConvert.StrToFloat(resultDs.Tables[0].Rows[0]["JJYZZ"].ToString());
                    }
                }
                else
                {
                    CPJJ = dCLCB;
                }
            }
            else
            {
                // With no factors on the list, the cost is passed through unchanged, apart from
                // the rounding below.
                CPJJ = dCLCB;
            }
            // Every path, the fallbacks included, returns its value through NumberUtils.RoundX
            // with 8.
            return NumberUtils.RoundX(CPJJ, 8);
        }

    }
}
