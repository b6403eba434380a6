/*
 * Computes two material cost totals for one cable row as of a quote date, plus a flag that reports
 * missing prices. It reads the row's price-template pair and sorts that template's columns into
 * two groups: those priced by base material and those priced per material item. It then fetches,
 * for each column, the latest price valid on the date. Base-material columns are summed in one
 * generated SQL statement, while per-item columns are summed in batches of up to 25 columns and
 * the batch results are added together. One SqlBuilder is cleared and reused for every statement,
 * so each statement's parameters are bound after its text is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Returns a dictionary with keys CLCB, WSCLCB and JgIsZero (1 or 0). When no matching
        /// XLXSCLQD row exists, both costs and the flag are 0. sBJRQ is bound as the date for every
        /// validity check, and a null sDYDJID throws on Trim.
        /// </summary>
        public static Dictionary<string, double> GetMaterialCostByDate( string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID )
        {
            // Totals from the base-material statement: CLCB is summed from HSJG prices and WSCLCB
            // from CLJG prices.
            double dbCLCB = 0, dbWSCLCB = 0;
            // Running sums over the per-item batches: cl collects each batch's CLCB and scl each
            // batch's WSCLCB.
            double cl = 0, scl = 0;
            // Set once any statement reports a positive quantity with a zero HSJG price; it is
            // never cleared afterwards.
            Boolean bolJgIsZero = false;

            TDatabase dbERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sqlERP = new SqlBuilder(dbERP);
            //线缆材料清单 指定物品编码
            sqlERP.Clear();
            // Only the first matching row is read, and its template id and template version id
            // drive every later price lookup.
            sqlERP.Add("select XLXSCLQD_JGCZBID,XLXSCLQD_JGCZBBBID from XLXSCLQD where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
            sqlERP.Add(" and XLXSCLQD_WPID='ZZZZ'");
            sqlERP.ParamByName("pXLXHID").Value = sXLXHID;
            sqlERP.ParamByName("pXLGGID").Value = sXLGGID;
            sqlERP.ParamByName("pXLBZID").Value = sXLBZID;
            // A blank or whitespace-only sDYDJID is bound as a single space, so it matches rows
            // stored with a one-space value. The same mapping is repeated at each later binding.
            sqlERP.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
            DataSet dsERP = dbERP.OpenDataSet(sqlERP);
            if (dsERP.Tables[0].Rows.Count > 0)
            {
                String sJGCZBID = dsERP.Tables[0].Rows[0]["XLXSCLQD_JGCZBID"].ToString().Trim();
                String sJGCZBBBID = dsERP.Tables[0].Rows[0]["XLXSCLQD_JGCZBBBID"].ToString().Trim();

                sqlERP.Clear();
                // The isnull makes a missing XLJGCZBLM_BJRCLCB read as 'N', and rows come back
                // ordered by column label.
                sqlERP.Add("select XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,XLXSBJCL_BJHQ,XLJGCZBML_CZBLX,isnull(XLJGCZBLM_BJRCLCB,'N') as XLJGCZBLM_BJRCLCB from XLJGCZBLM");
                sqlERP.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                sqlERP.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLJGCZBLM_JGCZBID");
                sqlERP.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                // Rows with a null or blank column label are dropped because every later step keys
                // on that label.
                sqlERP.Add(" and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                sqlERP.Add(" order by XLJGCZBLM_CLQDL");
                sqlERP.ParamByName("pJGCZBID").Value = sJGCZBID;
                sqlERP.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                DataSet dsCZBLM = dbERP.OpenDataSet(sqlERP);
                //按基础材料获取
                Dictionary<String, String> jcqd = new Dictionary<string, string>();
                //按物料获取
                Dictionary<String, String> wlqd = new Dictionary<string, string>();
                //报价方式按物料获取报价
                Dictionary<String, String> bjwl = new Dictionary<string, string>();

                // Sorts each column label: type "B" always goes to jcqd; otherwise XLXSBJCL_BJHQ
                // "2" sends it to wlqd and any other value to jcqd. Dictionary.Add throws
                // ArgumentException if a label repeats.
                for (int i = 0; i < dsCZBLM.Tables[0].Rows.Count; i++)
                {
                    if (dsCZBLM.Tables[0].Rows[i]["XLJGCZBML_CZBLX"].ToString().Trim().Equals("B"))
                    {
                        jcqd.Add(dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                    }
                    else
                    {
                        if (dsCZBLM.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("2"))
                        {
                            wlqd.Add(dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                        else
                        {
                            jcqd.Add(dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                    }

                    // Labels flagged 'Y' are recorded whatever group they went to. They are left
                    // out of the zero-price check and the per-item sums, and their base prices are
                    // zeroed in the pivot below.
                    if (dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim().Equals("Y"))
                    {
                        //处理报价影响成本是否取消类别
                        bjwl.Add(dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsCZBLM.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim());
                    }

                }

                sqlERP.Clear();
                // Each cost expression is a chain of terms ending in "+", and the literal "0 as
                // ..." that follows closes it. With no jcqd labels an expression is just 0.
                sqlERP.Add("select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
                foreach (string  strcl in jcqd.Keys)
                {
                    string strCL = strcl;
                    // Stripping 第 and 列 from the label gives the column suffix. For "第03列" this
                    // emits XLXSCLQD_SL03*CLJG03*(1+XLXSCLQD_SHL03/100)*XLXSCLQD_CLJGBL03+. With
                    // SL 10, CLJG 2, SHL 5 and CLJGBL 1, the term is 10*2*1.05*1 = 21.
                    sqlERP.Add(String.Format("XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", strCL.Replace("第", "").Replace("列", "")));
                }
                sqlERP.Add("0 as WSCLCB, ");
                foreach (string strcl in jcqd.Keys)
                {
                    string strCL = strcl;
                    // Same terms as above but priced with HSJG, summed into CLCB.
                    sqlERP.Add(String.Format("XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+", strCL.Replace("第", "").Replace("列", "")));
                }
                sqlERP.Add("0 as CLCB, ");
                if (jcqd.Keys.Count > 0)
                {
                    // The never-true "when 1=0" branch lets each real condition be appended as
                    // another when. It also keeps the case valid when every label is in bjwl.
                    sqlERP.Add("case when 1=0 then 'Y' ");

                    foreach (string strcl in jcqd.Keys)
                    {
                        string strCL = strcl;
                        if (bjwl.ContainsKey(strCL))
                        { 
                        
                        }
                        else
                            //解决 数量>0 含税价格等于0  导致计算错误问题
                            sqlERP.Add(String.Format(" when (XLXSCLQD_SL{0}>0 and HSJG{0}=0) then 'Y' ", strCL.Replace("第", "").Replace("列", "")));
                    }

                    sqlERP.Add(" else 'N' end as JgIsZero ");
                }
                else
                {
                    // With no base-material labels there is nothing to check, so the flag is the
                    // constant 'N'.
                    sqlERP.Add(" 'N' as JgIsZero ");
                }
                sqlERP.Add("from XLXSCLQD ");
                sqlERP.Add("  left join");
                sqlERP.Add("  (");
                sqlERP.Add("  select JGCZBID,JGCZBBBID,");
                // Subquery c pivots prices into fixed columns CLJG01..CLJG80 and HSJG01..HSJG80;
                // PadLeft gives two digits to match the "第NN列" labels. The loop stops at 79
                // because each pair ends with a comma, and the 80th pair is written without one to
                // end the select list.
                for (int i = 1; i < 80; i++)
                {
                    sqlERP.Add(String.Format(" sum(CLJG{0}) as CLJG{0},sum(HSJG{0}) as HSJG{0},", i.ToString().PadLeft(2, '0')));
                }
                sqlERP.Add("  sum(CLJG80) as CLJG80,sum(HSJG80) as HSJG80");
                sqlERP.Add("  from");
                sqlERP.Add("      (");
                sqlERP.Add("      select XLJGCZBLM_JGCZBID as JGCZBID,XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                for (int i = 1; i < 80; i++)
                {
                    // Each template row puts its price only into the column named by its own label
                    // and 0 into every other column, and the price is multiplied by 0 when its
                    // flag is 'Y'. Summing per template pair then yields one row holding every
                    // column's price. A missing price becomes 0.
                    sqlERP.Add(String.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(CLJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                    sqlERP.Add(String.Format(" case when XLJGCZBLM_CLQDL='{0}' then isnull(HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG{1},", "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                }
                sqlERP.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(CLJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG80,");
                sqlERP.Add("      case when XLJGCZBLM_CLQDL='第80列' then isnull(HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG80 ");
                sqlERP.Add("      from XLJGCZBLM");
                sqlERP.Add("      left join ");
                sqlERP.Add("      (");
                // JGB gives each base material the price row whose start date is the latest one on
                // or before the quote date and whose end date is on or after it or is null.
                // XLXSCLHQ_JGBID is matched against 'ZZZZZZZZ' exactly as written.
                sqlERP.Add("                    select BJCLID,XLXSCLHQ_WSJG as CLJG,XLXSCLHQ_HSJG as HSJG");
                sqlERP.Add("                    from XLXSCLHQ,");
                sqlERP.Add("                    (");
                sqlERP.Add("                     select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS)as maxYXQS");
                sqlERP.Add("                       from XLXSCLHQ");
                sqlERP.Add("                      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                sqlERP.Add("                        and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                sqlERP.Add("                     group by XLXSCLHQ_BJCLID");
                sqlERP.Add("                    ) a");
                sqlERP.Add("                    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                sqlERP.Add("                    and XLXSCLHQ_BJCLID=BJCLID");
                sqlERP.Add("                    and XLXSCLHQ_YXQS=maxYXQS");
                sqlERP.Add("       ) JGB on JGB.BJCLID=XLJGCZBLM_BJCLID");
                sqlERP.Add("       where XLJGCZBLM_JGCZBID=:pJGCZBID and  XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                sqlERP.Add("      ) b");
                sqlERP.Add("  group by JGCZBID,JGCZBBBID");
                // The pivot is joined back to the cable row on template id and version, so the
                // CLJGnn and HSJGnn names used above resolve to this single summed row.
                sqlERP.Add("  ) c on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID ");
                sqlERP.Add("where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                sqlERP.Add(" and XLXSCLQD_WPID='ZZZZ'");
                sqlERP.ParamByName("pBJRQ").Value = sBJRQ;
                sqlERP.ParamByName("pXLXHID").Value = sXLXHID;
                sqlERP.ParamByName("pXLGGID").Value = sXLGGID;
                sqlERP.ParamByName("pXLBZID").Value = sXLBZID;
                sqlERP.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
                sqlERP.ParamByName("pJGCZBID").Value = sJGCZBID;
                sqlERP.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                // pBJRQ feeds the price validity window, and the template parameters are bound
                // again because Clear discarded the earlier text.
                DataSet dsERP2 = dbERP.OpenDataSet(sqlERP);
                if (dsERP2.Tables[0].Rows.Count > 0)
                {
                    // Only the first result row is used; values are read as text and converted by
                    // CMISproConvert.StrToFloat.
                    dbCLCB = CMISproConvert.StrToFloat(dsERP2.Tables[0].Rows[0]["CLCB"].ToString());
                    dbWSCLCB = CMISproConvert.StrToFloat(dsERP2.Tables[0].Rows[0]["WSCLCB"].ToString());
                    if (dsERP2.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y"))
                        bolJgIsZero = true;
                }

                //报价方式 按物料获取信息
                if (wlqd.Keys.Count > 0)
                {
                    // The per-item statement is assembled from fixed pieces (sqlOne, sqlTwo,
                    // sqlThree, sqlFour, sqlSix, sqlEight) interleaved with per-column pieces in a
                    // set order. Only the per-column pieces are cleared after each batch.
                    string sqlOne = "select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,";
                    string sqlOne_x = string.Empty;
                    string sqlTwo = " 0 as WSCLCB,";
                    string sqlTwo_x = string.Empty;
                    string sqlThree = " 0 as CLCB, case ";
                    string sqlThree_x = string.Empty;
                    // The inner select over XLXSCLQDWL carries the join keys. sqlFive adds the
                    // price columns, and sqlSix closes the list with a constant column so that
                    // every sqlFive entry can end with a comma.
                    string sqlFour = " else 'N' end as JgIsZero from XLXSCLQD  left join (  select XLXSCLQDWL_JGCZBID as JGCZBID,XLXSCLQDWL_JGCZBBBID as JGCZBBBID,XLXSCLQDWL_DRHH as DRHH, XLXSCLQDWL_JGCZBXH as JGCZBXH, ";
                    string sqlFive = string.Empty;
                    string sqlSix = " ' ' as MJBZ from XLXSCLQDWL ";
                    string sqlSeven = string.Empty;
                    // The per-item rows are joined to the cable row on four keys: template id,
                    // version, JGCZBXH and DRHH.
                    string sqlEight = " ) d on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID and JGCZBXH= XLXSCLQD_JGCZBXH and DRHH=XLXSCLQD_DRHH  where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID";

                    // inum counts every label visited, including those skipped because they are in
                    // bjwl, so batch boundaries fall on every 25th label overall.
                    int inum = 0;
                    foreach (string  strcl in wlqd.Keys)
                    {
                        String strCL = strcl;
                        if(bjwl.ContainsKey(strCL))
                        {
                            inum += 1;
                        }
                        else
                        {
                        // WSJG terms feed WSCLCB and HSJG terms feed CLCB. Each term ends with "+"
                        // and is closed by the following "0 as ..." literal, while isnull turns an
                        // unmatched price into 0.
                        sqlOne_x += String.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)+", strCL.Replace("第", "").Replace("列", ""));
                        sqlTwo_x += String.Format("XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)+", strCL.Replace("第", "").Replace("列", ""));
                        sqlThree_x += String.Format(" when (XLXSCLQD_SL{0}>0 and isnull(HSJG{0},0)=0) then 'Y' ", strCL.Replace("第", "").Replace("列", ""));
                        // Each included label gets its own aliased price subquery c{NN}, joined on
                        // that column's material id XLXSCLQDWL_WLID{NN}. Because every column adds
                        // its own join, statements are split into batches.
                        sqlFive += string.Format(" isnull(c{0}.XLXSWLHQ_WSJG,0) as WSJG{0},isnull(c{0}.XLXSWLHQ_HSJG,0) as HSJG{0}, ", strCL.Replace("第", "").Replace("列", ""));
                        sqlSeven += " left join";
                        sqlSeven += " (";
                        sqlSeven += "  select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG";
                        sqlSeven += "    from XLXSWLHQ,";
                        sqlSeven += "    (";
                        sqlSeven += "     select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                        sqlSeven += "       from XLXSWLHQ";
                        // Per-item prices come only from rows whose XLXSWLHQ_JGBID is a single
                        // space. For each material, the row taken is the one with the latest start
                        // date on or before pRQ whose end date is on or after pRQ or is null.
                        sqlSeven += "      where XLXSWLHQ_JGBID=' '";
                        sqlSeven += "        and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                        sqlSeven += "      group by XLXSWLHQ_WLID";
                        sqlSeven += String.Format(") a{0} ", strCL.Replace("第", "").Replace("列", ""));
                        sqlSeven += "  where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS";
                        sqlSeven += String.Format(") c{0} on c{0}.XLXSWLHQ_WLID=XLXSCLQDWL_WLID{0} ", strCL.Replace("第", "").Replace("列", ""));
                        inum += 1;
                        }

                        // Runs a batch at every 25th label and at the last label. It requires at
                        // least one when in sqlThree_x, because the case opened in sqlThree has no
                        // other branch. For example, 60 labels with none in bjwl give statements
                        // after labels 25, 50 and 60.
                        if ((inum % 25 == 0 || inum == wlqd.Count) && sqlThree_x != string.Empty)
                        {
                            sqlERP.Clear();
                            sqlERP.Add(sqlOne);
                            sqlERP.Add(sqlOne_x);
                            sqlERP.Add(sqlTwo);
                            sqlERP.Add(sqlTwo_x);
                            sqlERP.Add(sqlThree);
                            sqlERP.Add(sqlThree_x);
                            sqlERP.Add(sqlFour);
                            sqlERP.Add(sqlFive);
                            sqlERP.Add(sqlSix);
                            sqlERP.Add(sqlSeven);
                            sqlERP.Add(sqlEight);

                            sqlERP.ParamByName("pRQ").Value = sBJRQ;
                            sqlERP.ParamByName("pXLXHID").Value = sXLXHID;
                            sqlERP.ParamByName("pXLGGID").Value = sXLGGID;
                            sqlERP.ParamByName("pXLBZID").Value = sXLBZID;
                            sqlERP.ParamByName("pDYDJID").Value = (sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim());
                            DataSet dsERP3 = dbERP.OpenDataSet(sqlERP);
                            if (dsERP3.Tables[0].Rows.Count > 0)
                            {
                                // Batch totals add up across statements, and any single batch
                                // reporting 'Y' turns the flag on for the whole result.
                                cl += CMISproConvert.StrToFloat(dsERP3.Tables[0].Rows[0]["CLCB"].ToString());
                                scl += CMISproConvert.StrToFloat(dsERP3.Tables[0].Rows[0]["WSCLCB"].ToString());

                                //解决 数量>0 含税价格等于0  导致计算错误问题
                                if (dsERP3.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y"))
                                    bolJgIsZero = true;
                            }
                            // Clearing the per-column pieces starts the next batch empty, while
                            // the fixed pieces are reused unchanged.
                            sqlOne_x = string.Empty;
                            sqlTwo_x = string.Empty;
                            sqlThree_x = string.Empty;
                            sqlFive = string.Empty;
                            sqlSeven = string.Empty;
                        }
                    }
                }

            }

            // Each cost is the base-material total plus the per-item total; when the template
            // lookup found nothing, both parts are still 0.
            Dictionary<String, Double> bjzx = new Dictionary<string, Double>();
            bjzx.Add("CLCB", dbCLCB + cl);
            bjzx.Add("WSCLCB", dbWSCLCB + scl);
            // The flag is stored as a double, 1 or 0, so the whole result fits one
            // Dictionary<string, double>.
            if (bolJgIsZero)
                bjzx.Add("JgIsZero", 1);
            else
                bjzx.Add("JgIsZero", 0);

            return bjzx;

           
        }



    }
}
