/*
 * Copies preset feature values into one quote's row in XLXSBJDYZZ0, with one method per source
 * table, keyed by evaluation type, payment-term text or using unit. Each method clears the shared
 * SqlBuilder, runs one parameterised select and then issues one update per returned feature ID.
 * The select lists the 'BJD' feature IDs of one TJYS group that are linked to the quote category
 * sBJFLID. Features with no matching preset still come back, with a value of 0.
 */
using System;
using System.Data;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public class BudgetItemValueUpdater
    {
        /// <summary>
        /// Handles the features in TJYS group '1'. Their values are looked up by evaluation type
        /// sPJLX.
        /// </summary>
        public static void UpdateBudgetValuesByEvaluationType(TDatabase dberp, SqlBuilder sql, string sPJLX, string sBJFLID, string sBJDID)
        {
            //查询用于1评价的预制值
            sql.Clear();
            // The left join with isnull keeps features that have no row for this evaluation type,
            // so their quote column is reset to 0 rather than left unchanged.
            sql.Add("select XLXSTZYZ_YZID,isnull(XLXSBJDYZZ1_YZZ,0) as YZZ from XLXSTZYZ");
            sql.Add(" left join XLXSBJDYZZ1 on XLXSBJDYZZ1_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZ1_YZID=XLXSTZYZ_YZID and XLXSBJDYZZ1_PJLX=:pPJLX");
            sql.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='1'");
            // This keeps only the feature IDs attached to quote category sBJFLID.
            sql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            // Rows are written in display order. If the join returns two rows for one ID, the
            // later row's value is what stays.
            sql.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID");
            sql.ParamByName("pPJLX").Value = sPJLX;
            sql.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet dsInfoT1 = dberp.OpenDataSet(sql);
            for (int k = 0; k < dsInfoT1.Tables[0].Rows.Count; k++)
            {
                string sYZID = dsInfoT1.Tables[0].Rows[k]["XLXSTZYZ_YZID"].ToString().Trim();
                string sYZZ = dsInfoT1.Tables[0].Rows[k]["YZZ"].ToString().Trim();
                // The column suffix is the ID with "BJ" removed, so "BJ05" writes
                // XLXSBJDYZZ0_YZZ05. A null sBJDID becomes '', and quotes in it are doubled.
                dberp.ExecSQL(String.Format("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ{0}={1} where XLXSBJDYZZ0_BJDID='{2}'", sYZID.Replace("BJ", ""), sYZZ, (sBJDID ?? "").Replace("'", "''")));
            }
        }

        /// <summary>
        /// Handles group '8'. Here the lookup key is the payment-term text sFKQXNR.
        /// </summary>
        public static void UpdateBudgetValuesByPaymentPeriod(TDatabase dberp, SqlBuilder sql, string sFKQXNR, string sBJFLID, string sBJDID)
        {
            //查询用于8付款期限的预制值
            sql.Clear();
            sql.Add("select XLXSTZYZ_YZID,isnull(XLXSBJDYZZ8_YZZ,0) as YZZ from XLXSTZYZ");
            sql.Add(" left join XLXSBJDYZZ8 on XLXSBJDYZZ8_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZ8_YZID=XLXSTZYZ_YZID and XLXSBJDYZZ8_FKQXNR=:pFKQXNR");
            sql.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='8'");
            sql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            sql.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID");
            sql.ParamByName("pFKQXNR").Value = sFKQXNR;
            sql.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet dsInfoT8 = dberp.OpenDataSet(sql);
            for (int k = 0; k < dsInfoT8.Tables[0].Rows.Count; k++)
            {
                string sYZID = dsInfoT8.Tables[0].Rows[k]["XLXSTZYZ_YZID"].ToString().Trim();
                string sYZZ = dsInfoT8.Tables[0].Rows[k]["YZZ"].ToString().Trim();
                // This is the same column mapping and quote-row match as in the evaluation-type
                // method.
                dberp.ExecSQL(String.Format("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ{0}={1} where XLXSBJDYZZ0_BJDID='{2}'", sYZID.Replace("BJ", ""), sYZZ, (sBJDID ?? "").Replace("'", "''")));
            }
        }

        /// <summary>
        /// Handles group 'B'. Here the lookup key is the using-unit ID sSYDWID.
        /// </summary>
        public static void UpdateBudgetValuesByUnit(TDatabase dberp, SqlBuilder sql, string sSYDWID, string sBJFLID, string sBJDID)
        {
            //查询用于B使用单位的预制值
            sql.Clear();
            sql.Add("select XLXSTZYZ_YZID,isnull(XLXSBJDYZZB_YZZ,0) as YZZ from XLXSTZYZ");
            sql.Add(" left join XLXSBJDYZZB on XLXSBJDYZZB_JGBID=XLXSTZYZ_JGBID and XLXSBJDYZZB_YZID=XLXSTZYZ_YZID and XLXSBJDYZZB_SYDWID=:pSYDWID");
            sql.Add(" where XLXSTZYZ_MXBH='BJD' and XLXSTZYZ_TJYS='B'");
            sql.Add("   and exists(select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID)");
            sql.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID");
            sql.ParamByName("pSYDWID").Value = sSYDWID;
            sql.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet dsInfoTB = dberp.OpenDataSet(sql);
            for (int k = 0; k < dsInfoTB.Tables[0].Rows.Count; k++)
            {
                string sYZID = dsInfoTB.Tables[0].Rows[k]["XLXSTZYZ_YZID"].ToString().Trim();
                string sYZZ = dsInfoTB.Tables[0].Rows[k]["YZZ"].ToString().Trim();
                // Each update affects only rows whose XLXSBJDYZZ0_BJDID equals sBJDID.
                dberp.ExecSQL(String.Format("update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ{0}={1} where XLXSBJDYZZ0_BJDID='{2}'", sYZID.Replace("BJ", ""), sYZZ, (sBJDID ?? "").Replace("'", "''")));
            }
        }
    }
}
