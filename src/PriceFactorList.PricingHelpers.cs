/*
 * Reads and writes price-list data through SQL built with the shared SqlBuilder and run on a
 * TDatabase. One method maps each price-list factor to its adjusted markup method. Another merges
 * the latest effective material quotes into the price list's own quote rows. A third converts
 * tax-inclusive prices to pre-tax prices for newly added detail rows. The UpdateCLCB overloads
 * only forward to a fuller overload, filling unused arguments with empty strings and zeros.
 * Callers that pass in a SqlBuilder lose its previous contents, because each method clears it
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using System.Data;

namespace BraraRia.SalesQuote
{
    public partial class PriceFactorList
    {
        /// <summary>
        /// 获取价格表已选加价幅设置
        /// </summary>
        public static Dictionary<string, string> GetPricingMethodsByJgb(string sJGBID)
        {
            // Keys are trimmed factor ids and values are trimmed markup methods. A factor with no
            // matching adjusted row still gets an entry, because the left join yields DBNull and
            // DBNull.ToString() gives an empty string.
            Dictionary<string, string> JJFSXX = new Dictionary<string, string>();
            //获取计算加价比例使用的加价方式
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            //获取调整后加价方式
            SqlBuilder TZYZSQL = new SqlBuilder(DBERP);
            TZYZSQL.Clear();
            TZYZSQL.Add(" SELECT XLXSJGBYZ_YZID,XLXSTZYZ_JJFS  ");
            TZYZSQL.Add(" FROM XLXSJGBYZ ");
            TZYZSQL.Add(" LEFT JOIN XLXSTZYZ ON XLXSTZYZ_YZID = XLXSJGBYZ_YZID AND XLXSTZYZ_MXBH='JZJ'  ");
            TZYZSQL.Add(" WHERE XLXSJGBYZ_JGBID = :pJGBID ");
            TZYZSQL.ParamByName("pJGBID").Value = sJGBID;
            DataSet JZJYZ = (DataSet)DBERP.OpenDataSet(TZYZSQL);
            JJFSXX.Clear();
            for (int i = 0; i < JZJYZ.Tables[0].Rows.Count; i++)
            {
                // If a factor id comes back more than once, the first row wins and later rows are
                // skipped, so Add never throws on a duplicate key.
                if (!JJFSXX.ContainsKey(JZJYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim()))
                    JJFSXX.Add(JZJYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim(), JZJYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim());
            }
            return JJFSXX;
        }

        /// <summary>
        /// 更新 物料行情数据
        /// </summary>
        public static void MergeMaterialPriceHistory(TDatabase dberp, SqlBuilder SQL, string sJGBID, string sRQ,
                    string sWHR, string sWHRID, bool bCanUpdate)
        {
            // The merge source builds one row per material whose BJCLWL link joins a BJCL row with
            // BJHQ '2'. Each row gets prices for this price list.
            SQL.Clear();
            SQL.Add("merge into XLXSWLHQ ");
            SQL.Add("using ");
            SQL.Add("( ");
            SQL.Add("select :pJGBID as JGBID,XLXSBJCLWL_WLID as WLID, ");
            // When a quote exists for the price list's JGYBJCLID, the price is that quote times
            // JGBL1 plus the fixed add-on. For example, 100 × 1.2 + 5 = 125. Otherwise the latest
            // global WSJG is used, and 0 if there is none.
            SQL.Add("case when XLXSCLHQ_BJCLID is not null and isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ' then isnull(XLXSCLHQ_WSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_WSJGF,0) else isnull(XLXSWLHQ_WSJG,0) end as WSJG,  ");
            SQL.Add("case when XLXSCLHQ_BJCLID is not null and isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ' then isnull(XLXSCLHQ_HSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_HSJGF,0) else isnull(XLXSWLHQ_HSJG,0) end as HSJG,  ");
            SQL.Add("isnull(XLXSWLHQ_WSJGF,0) as WSJGF,isnull(XLXSWLHQ_HSJGF,0) as HSJGF, ");
            SQL.Add("isnull(XLXSWLHQ_WSJG1,0.0) as WSJG1,isnull(XLXSWLHQ_HSJG1,0.0) as HSJG1,isnull(XLXSWLHQ_JGBL1,0.0) as JGBL1,isnull(XLXSWLHQ_JGYBJCLID1,' ') as JGYBJCLID1");
            SQL.Add("from XLXSBJCLWL ");
            SQL.Add("left join ");
            SQL.Add(" (select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG,XLXSWLHQ_WSJGF,XLXSWLHQ_HSJGF,");
            SQL.Add("         XLXSWLHQ_JGYBJCLID1,XLXSWLHQ_WSJG1,XLXSWLHQ_HSJG1,XLXSWLHQ_JGBL1");
            SQL.Add("   from XLXSWLHQ,");
            SQL.Add("   (");
            // For each material, this finds the newest start date among global rows (blank JGBID)
            // that are effective on pRQ. An open end date counts as still effective.
            SQL.Add("    select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS) as maxYXQS");
            SQL.Add("     from XLXSWLHQ");
            SQL.Add("    where XLXSWLHQ_JGBID=' '");
            SQL.Add("      and XLXSWLHQ_YXQS<=:pRQ and(XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)");
            SQL.Add("     group by XLXSWLHQ_WLID");
            SQL.Add("   ) a ");
            SQL.Add("  where XLXSWLHQ_JGBID=' ' ");
            SQL.Add("  and XLXSWLHQ_WLID=WLID ");
            SQL.Add("  and XLXSWLHQ_YXQS=maxYXQS ");
            SQL.Add(" ) c on XLXSWLHQ_WLID=XLXSBJCLWL_WLID ");
            SQL.Add("left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID ");
            SQL.Add("left join XLXSCLHQ on XLXSCLHQ_JGBID=:pJGBID and XLXSCLHQ_BJCLID=XLXSBJCL_JGYBJCLID ");
            SQL.Add("where XLXSBJCL_BJHQ = '2' ");
            SQL.Add(") B on (XLXSWLHQ_JGBID=B.JGBID and XLXSWLHQ_WLID=B.WLID) ");
            // When bCanUpdate is false, rows that already exist for this price list and material
            // keep their values. Only missing rows are inserted.
            if (bCanUpdate)
            {
                SQL.Add("when matched then ");
                SQL.Add("update set XLXSWLHQ_WSJG=B.WSJG,XLXSWLHQ_HSJG=B.HSJG,XLXSWLHQ_WSJGF=B.WSJGF,XLXSWLHQ_HSJGF=B.HSJGF, ");
                SQL.Add("           XLXSWLHQ_WSJG1=B.WSJG1,XLXSWLHQ_HSJG1=B.HSJG1,XLXSWLHQ_JGBL1=B.JGBL1,");
                SQL.Add("           XLXSWLHQ_WHR=:pWHR,XLXSWLHQ_WHRID=:pWHRID,XLXSWLHQ_WHSJ=:pWHSJ ");
            }
            SQL.Add("when not matched then ");
            SQL.Add("insert (XLXSWLHQ_JGBID,XLXSWLHQ_WLID,XLXSWLHQ_YXQS,XLXSWLHQ_YXQZ,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG,XLXSWLHQ_WSJGF,XLXSWLHQ_HSJGF,");
            SQL.Add("        XLXSWLHQ_JGYBJCLID1,XLXSWLHQ_HSJG1,XLXSWLHQ_WSJG1,XLXSWLHQ_JGBL1,");
            SQL.Add("        XLXSWLHQ_WHR,XLXSWLHQ_WHRID,XLXSWLHQ_WHSJ) ");
            // Inserted rows get fixed start and end dates rather than pRQ. The maintainer fields
            // come from the parameters below.
            SQL.Add("values (B.JGBID,B.WLID,convert(datetime,'1900-01-01 00:00:00'),convert(datetime,'1900-01-01 00:00:00'),B.WSJG,B.HSJG,B.WSJGF,B.HSJGF,");
            SQL.Add("        B.JGYBJCLID1,B.HSJG1,B.WSJG1,B.JGBL1,");
            SQL.Add("        :pWHR,:pWHRID,:pWHSJ) ");
            SQL.ParamByName("pJGBID").Value = sJGBID;
            SQL.ParamByName("pRQ").Value = sRQ;
            SQL.ParamByName("pWHR").Value = sWHR;
            SQL.ParamByName("pWHRID").Value = sWHRID;
            // The maintenance time is the local clock at the moment the SQL is built, not a value
            // taken from the caller.
            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// 检查价格表物料是否需要计算加价幅
        /// </summary>
        public static bool NeedPriceAllocation()
        {
            // Reads quote configuration for a fixed id; the answer comes entirely from that
            // configuration's NeedOrgQuoteAllocation result.
            var sxx = XLBJDUtils.GetQuoteConfigByMdId(100860018);
            // The fixed id is passed as it stands.
            return sxx.NeedOrgQuoteAllocation();
        }

        /// <summary>
        /// 重新计算税前价
        /// </summary>
        public static void ReCalcWSJG(TDatabase dberp, SqlBuilder SQL, string sJGBID, string sMXBH, int iXSWS, double maxXH)
        {
            // The catalog entry for this price list and detail number decides whether anything
            // runs. Unless all four fields match the listed values, the method returns without
            // touching the database.
            OrgCatalogInfo JGBML = XLBJDUtils.GetCatalogItemByIdAndNo(sJGBID, sMXBH);
            if (JGBML.Expression == "1" && JGBML.SettlementSource == "A" && JGBML.EditSource == "J" && JGBML.ExternalSource == "2")
            {
                SQL.Clear();
                // The pre-tax price equals the tax-inclusive price times (1 − rate/100). Main
                // prices are rounded to iXSWS decimals and the M columns to 6. For example, 113 at
                // a rate of 13 gives 98.31. Only rows with a sequence number above maxXH change.
                SQL.Add(string.Format(@"update XLXSJGBMX set XLXSJGBMX_WSJJ = roundfix(XLXSJGBMX_HSJJ*(1-:pZZSL/100),{0}),
                                                XLXSJGBMX_WSJJM = roundfix(XLXSJGBMX_HSJJM*(1- :pZZSL/100),6),
                                                XLXSJGBMX_WSBJ = roundfix(XLXSJGBMX_HSBJ*(1- :pZZSL/100),{0}),
                                                XLXSJGBMX_WSBJM = roundfix(XLXSJGBMX_HSBJM*(1- :pZZSL/100),6)
                                where XLXSJGBMX_JGBID = :pJGBID and XLXSJGBMX_XH > :pMaxXH ", iXSWS));
                // The rate comes from the catalog entry's OrgCount string, converted through
                // StrToFloat with 0.00 as its second argument.
                SQL.ParamByName("pZZSL").Value = CMISproConvert.StrToFloat(JGBML.OrgCount, 0.00);
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pMaxXH").Value = maxXH;
                dberp.ExecSQL(SQL);
            }
        }

        /// <summary>
        /// 回写成品价
        /// </summary>
        public static void UpdateCLCB(TDatabase dberp, SqlBuilder SQL, string sJGBID, int iXSWS,
           string sJSBLFS, string sWHRID, string sWHR, string sBJU003)
        {
            // With maxXH set to 0.0, this overload passes empty strings and zeros for every
            // argument it does not take.
            UpdateCLCB(dberp, SQL, sJGBID, "", "", iXSWS, sJSBLFS, sWHRID, sWHR, 0.0, "", "", "", 0.0, 0.0, "", 0, sBJU003);

        }
        /// <summary>
        /// 回写成品价
        /// </summary>
        public static void UpdateCLCB(TDatabase dberp, SqlBuilder SQL, string sJGBID, int iXSWS,
           string sJSBLFS, string sWHRID, string sWHR, double maxXH, string sBJU003)
        {
            // This overload is the same as the shorter one, except that it forwards the caller's
            // maxXH.
            UpdateCLCB(dberp, SQL, sJGBID, "", "", iXSWS, sJSBLFS, sWHRID, sWHR, maxXH, "", "", "", 0.0, 0.0, "", 0, sBJU003);

        }
    }
}
