/*
 * Looks up the effective copper and aluminum prices for a quote category on a given date and shows
 * them on the quote page. GetMetalPricesByDate picks one of two queries on the XLXSCLHQ price
 * table, runs it, and maps rows tagged T or L into a four-key dictionary. btnRefTLJ_Click passes
 * the page's date, category, price-mode and institution values to it and writes the results into
 * CopperPrice and AluminumPrice. It then calls InitLable_TLJ, which reads the quote's
 * XLXSBJD_TLJZD flag to set the CopperLink and AluminumLink captions.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Data = BraraRia.N_MISPRO.Data;
using Utility = BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {
        /// <summary>
        /// 返回报价日期、报价分类对应的有效的铜价、铝价
        /// </summary>
        /// <param name="sRQ">日期</param>
        /// <param name="sBJFLID">报价分类ID</param>
        /// <param name="bHSBZ">价格方式</param>
        /// <param name="sJGBID">机构编号</param>
        /// <returns>返回铜价、铝价，TJ为铜价，LJ为铝价，TJWHSJ为铜价时间，LJWHSJ为铝价时间</returns>
        public static Dictionary<string, string> GetMetalPricesByDate(string sRQ, string sBJFLID, bool bHSBZ, string sJGBID)
        {
            // All four keys are pre-filled with empty strings, so callers such as btnRefTLJ_Click
            // can index any key even when no matching row comes back.
            Dictionary<string, string> dicRet = new Dictionary<string, string>();
            dicRet.Add("TJ", "");
            dicRet.Add("LJ", "");
            dicRet.Add("TJWHSJ", "");
            dicRet.Add("LJWHSJ", "");
            // The query text is built into dbSql by only one of the two branches below; both bind
            // their own named parameters.
            Data.TDatabase db = Data.TContextDatabases.GetDatabase("DBERP");
            Data.SqlBuilder dbSql = new Data.SqlBuilder(db);
            //加工和定牌的报价单，按照报价分类的目标铜价、铝价取报价；其他报价单，按照报价分类辅料表中铜铝取报价
            if (Utility.CMISproDataBase.ExistsRecord("DBERP", "SELECT 1 FROM XLXSBJFL WHERE (XLXSBJFL_MXBH = 'JGE' OR (XLXSBJFL_MXBH = 'JGB' AND XLXSBJFL_BJDHQLY = '2')) AND XLXSBJFL_BJFLID = '" + (sBJFLID ?? "").Replace("'", "''") + "'") || sJGBID.Equals("ZZZZZZZZ"))
            {
                // The subquery takes, for each material in the category, the latest XLXSCLHQ_YXQS
                // among 'ZZZZZZZZ' rows valid on pRQ (start on or before it, end null or on or
                // after it). The outer query joins back on that start date to fetch the row's
                // prices. If two rows share that start date, both are returned.
                dbSql.Add(" select XLXSCLHQ_BJCLID,TL,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WHSJ ");
                dbSql.Add(" from XLXSCLHQ, ");
                dbSql.Add(" ( ");
                dbSql.Add(" select XLXSCLHQ_BJCLID as BJCLID, ");
                // If XLXSBJFL_TBJCLID and XLXSBJFL_LBJCLID name the same material, the CASE yields
                // 'T', so that material is only filled in as TJ.
                dbSql.Add("   case when XLXSCLHQ_BJCLID=XLXSBJFL_TBJCLID then 'T' when XLXSCLHQ_BJCLID=XLXSBJFL_LBJCLID then 'L' else ' ' end as TL,");
                dbSql.Add("   max(XLXSCLHQ_YXQS) as maxYXQS");
                dbSql.Add(" from XLXSCLHQ,XLXSBJFL ");
                dbSql.Add(" where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                dbSql.Add("   and XLXSBJFL_BJFLID=:pBJFLID");
                dbSql.Add("   and (XLXSCLHQ_BJCLID=XLXSBJFL_TBJCLID or XLXSCLHQ_BJCLID=XLXSBJFL_LBJCLID)");
                dbSql.Add(" and XLXSCLHQ_YXQS<=:pRQ and (XLXSCLHQ_YXQZ is null or XLXSCLHQ_YXQZ>=:pRQ) ");
                dbSql.Add(" group by XLXSCLHQ_BJCLID,XLXSBJFL_TBJCLID,XLXSBJFL_LBJCLID ");
                dbSql.Add(" ) b ");
                dbSql.Add(" where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                dbSql.Add(" and XLXSCLHQ_BJCLID=BJCLID ");
                dbSql.Add(" and XLXSCLHQ_YXQS=maxYXQS ");
                dbSql.Add(" order by XLXSCLHQ_BJCLID");
                dbSql.ParamByName("pBJFLID").Value = sBJFLID;
                dbSql.ParamByName("pRQ").Value = sRQ;
            }
            else
            {
                // The first half of the union takes the latest valid 'ZZZZZZZZ' row, but only for
                // materials listed in XLXSBJFLBJRHQCL for this category.
                dbSql.Add("    select XLXSCLHQ_BJCLID,TL,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WHSJ ");
                dbSql.Add("     from XLXSCLHQ,");
                dbSql.Add("     (");
                dbSql.Add("      select XLXSCLHQ_BJCLID as BJCLID,");
                dbSql.Add("       case when XLXSCLHQ_BJCLID=XLXSBJFL_TBJCLID then 'T' when XLXSCLHQ_BJCLID=XLXSBJFL_LBJCLID then 'L' else ' ' end as TL,");
                dbSql.Add("             max(XLXSCLHQ_YXQS)as maxYXQS");
                dbSql.Add("      from XLXSCLHQ,XLXSBJCL,XLXSBJFL");
                dbSql.Add("      where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                dbSql.Add("        and XLXSBJFL_BJFLID=:pBJFLID");
                dbSql.Add("        and (XLXSCLHQ_BJCLID=XLXSBJFL_TBJCLID or XLXSCLHQ_BJCLID=XLXSBJFL_LBJCLID)");
                dbSql.Add("        and XLXSCLHQ_YXQS<=:pBJRQ");
                dbSql.Add("        and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                dbSql.Add("        and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                dbSql.Add("        and exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");
                dbSql.Add("      group by XLXSCLHQ_BJCLID,XLXSBJFL_TBJCLID,XLXSBJFL_LBJCLID ");
                dbSql.Add("     ) x");
                dbSql.Add("     where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                dbSql.Add("       and XLXSCLHQ_BJCLID=BJCLID");
                dbSql.Add("       and XLXSCLHQ_YXQS=maxYXQS");
                dbSql.Add(" union all ");
                // The second half takes rows for the given institution, for materials not listed
                // in XLXSBJFLBJRHQCL. It has no validity-date filter, so every such row is
                // returned.
                dbSql.Add("    select XLXSCLHQ_BJCLID, ");
                dbSql.Add("       case when XLXSCLHQ_BJCLID=XLXSBJFL_TBJCLID then 'T' when XLXSCLHQ_BJCLID=XLXSBJFL_LBJCLID then 'L' else ' ' end as TL,");
                dbSql.Add("    XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WHSJ ");
                dbSql.Add("     from XLXSCLHQ,XLXSBJCL,XLXSBJFL");
                dbSql.Add("     where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
                dbSql.Add("       and XLXSCLHQ_JGBID=:pJGBID");
                dbSql.Add("       and XLXSBJFL_BJFLID=:pBJFLID");
                dbSql.Add("       and (XLXSCLHQ_BJCLID=XLXSBJFL_TBJCLID or XLXSCLHQ_BJCLID=XLXSBJFL_LBJCLID)");
                dbSql.Add("       and XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                dbSql.Add("       and not exists(select 1 from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID=:pBJFLID and XLXSBJFLBJRHQCL_BJCLID=XLXSBJCL_BJCLID)");

                dbSql.ParamByName("pBJFLID").Value = sBJFLID;
                dbSql.ParamByName("pBJRQ").Value = sRQ;
                dbSql.ParamByName("pJGBID").Value = sJGBID;
            }

            // The union has no ORDER BY. When several rows carry the same TL tag, the loop below
            // keeps whichever is read last.
            System.Data.DataSet dsData = db.OpenDataSet(dbSql);
            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
            {
                // Rows whose TL is a blank come from materials matching neither category column.
                // They match neither test and are skipped.
                if (dsData.Tables[0].Rows[i]["TL"].ToString().Trim().Equals("T"))
                {
                    // The time column is stored whatever bHSBZ is. bHSBZ only chooses between
                    // XLXSCLHQ_WSJG (false) and XLXSCLHQ_HSJG (true).
                    dicRet["TJWHSJ"] = dsData.Tables[0].Rows[i]["XLXSCLHQ_WHSJ"].ToString().Trim();
                    if (!bHSBZ)
                        dicRet["TJ"] = dsData.Tables[0].Rows[i]["XLXSCLHQ_WSJG"].ToString().Trim();
                    else
                        dicRet["TJ"] = dsData.Tables[0].Rows[i]["XLXSCLHQ_HSJG"].ToString().Trim();
                }
                if (dsData.Tables[0].Rows[i]["TL"].ToString().Trim().Equals("L"))
                {
                    dicRet["LJWHSJ"] = dsData.Tables[0].Rows[i]["XLXSCLHQ_WHSJ"].ToString().Trim();

                    if (!bHSBZ)
                        dicRet["LJ"] = dsData.Tables[0].Rows[i]["XLXSCLHQ_WSJG"].ToString().Trim();
                    else
                        dicRet["LJ"] = dsData.Tables[0].Rows[i]["XLXSCLHQ_HSJG"].ToString().Trim();
                }
            }

            // Keys with no matching row keep their empty-string value.
            return dicRet;
        }

        /// <summary>
        /// 返回报价日期、报价分类对应的有效的铜价、铝价
        /// </summary>
        public static Dictionary<string, string> GetMetalPricesByDate(string sRQ, string sBJFLID, bool bHSBZ)
        {
            // Passing 'ZZZZZZZZ' as the institution always takes the first query branch.
            return GetMetalPricesByDate(sRQ, sBJFLID, bHSBZ, "ZZZZZZZZ");
        }

        /// <summary>
        /// 铜价改变后刷新铜价、铝价按钮的显示(报价单是否指定铜铝价 XLXSBJD_TLJZD)
        /// </summary>
        protected void txtTJ_TextChanged(object sender, EventArgs e)
        {
            // The handler ignores its arguments, which lets btnRefTLJ_Click call it with nulls.
            InitLable_TLJ();
        }

        //初始化按钮显示内容
        private void InitLable_TLJ()
        {
            // Reads the quote identified by txtBJDID. A null XLXSBJD_TLJZD is turned into 'N' by
            // isnull and so falls into the default captions.
            Data.TDatabase db = Data.TContextDatabases.GetDatabase("DBERP");
            Data.SqlBuilder dbSql = new Data.SqlBuilder(db);

            dbSql.Clear();
            dbSql.Add("select isnull(XLXSBJD_TLJZD,'N') as TLJZD from XLXSBJD where XLXSBJD_BJDID=:pBJDID");
            dbSql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();

            System.Data.DataSet dsData = db.OpenDataSet(dbSql);

            if (dsData.Tables[0].Rows.Count > 0)
            {
                string sType = dsData.Tables[0].Rows[0][0].ToString().Trim();
                // The flag maps to captions as follows: Y marks both links as specified, T marks
                // only copper, L marks only aluminum, and any other value leaves both at their
                // plain captions.
                if (sType.Equals("Y"))
                {
                    CopperLink.Text = "指定铜价";
                    AluminumLink.Text = "指定铝价";
                }
                else if (sType.Equals("T"))
                {
                    CopperLink.Text = "指定铜价";
                    AluminumLink.Text = "铝价";
                }
                else if (sType.Equals("L"))
                {
                    CopperLink.Text = "铜价";
                    AluminumLink.Text = "指定铝价";
                }
                else
                {
                    CopperLink.Text = "铜价";
                    AluminumLink.Text = "铝价";
                }
            }
            else
            {
                // A quote id with no row in XLXSBJD also gets the plain captions.
                CopperLink.Text = "铜价";
                AluminumLink.Text = "铝价";
            }
        }

        //更新
        protected void btnRefTLJ_Click(object sender, EventArgs e)
        {
            // InstitutionCombo's value decides the query branch. The category is trimmed before it
            // is passed to the query.
            Dictionary<string, string> dicRet = GetMetalPricesByDate(QuoteDate.Text, CategoryCombo.SelectedValue.Trim(), BaseQuoteCheck.Checked, InstitutionCombo.SelectedValue.Trim());
            // An empty string from GetMetalPricesByDate is passed to StrToFloat along with the
            // fallback argument 0.
            CopperPrice.Value = Utility.CMISproConvert.StrToFloat(dicRet["TJ"], 0);
            AluminumPrice.Value = Utility.CMISproConvert.StrToFloat(dicRet["LJ"], 0);

            base.FormAreaUpdate();

            // The captions are refreshed after the prices are written and FormAreaUpdate has run.
            txtTJ_TextChanged(null, null);
        }
    }
}
