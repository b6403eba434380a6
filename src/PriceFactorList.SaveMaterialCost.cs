/*
 * Seeds a price table with material prices and then recalculates its costs. Each call copies, from
 * the price table keyed 'ZZZZZZZZ', the material prices in effect today that the target table does
 * not yet have. When NeedPriceAllocation allows, it then merges price history. It then updates
 * material cost through UpdateCLCB, applies price adjustments and recomputes WSJG, reusing one
 * SqlBuilder for every step.
 */
using System;

namespace BraraRia.SalesQuote {
    using BraraRia.N_MISPRO;
    using BraraRia.N_MISPRO.DataModule;
    using BraraRia.N_MISPRO.UtilityModule;
    using BraraRia.N_MISPRO.Utility;
    using BraraRia.N_MODEL.ConstantModule;
    using BraraRia.N_MISPRO.ManageModule;
    using BraraRia.N_MISPRO.Data;

    /// <summary>
    /// 材料价格调整界面函数
    /// </summary>
    public partial class PriceFactorList
    {
        /// <summary>
        /// Forwards with empty sJGCZBID and sJGCZBBBID; the next overload also blanks sJGBID1.
        /// </summary>
        public static void SaveMaterialCost(N_MISPRO.Data.TDatabase dberp, string sMXBH, string sJGBID, string sWHRID, string sWHR, int iXSWS, string sJSBLFS, string sBJU003)
        {
            SaveMaterialCost(dberp, sMXBH, sJGBID, sWHRID, sWHR, "", "", iXSWS, sJSBLFS, sBJU003);
        }

        /// <summary>
        /// Passing an empty sJGBID1 keeps bSCXL false, so UpdateCLCB receives the given sJGCZBID
        /// and sJGCZBBBID.
        /// </summary>
        public static void SaveMaterialCost(N_MISPRO.Data.TDatabase dberp, string sMXBH, string sJGBID, string sWHRID, string sWHR, string sJGCZBID, string sJGCZBBBID, int iXSWS, string	sJSBLFS, string sBJU003)
        {
            SaveMaterialCost(dberp, sMXBH, sJGBID, sWHRID, sWHR, sJGCZBID, sJGCZBBBID, iXSWS, sJSBLFS, "", sBJU003);
        }

        public static void SaveMaterialCost(N_MISPRO.Data.TDatabase dberp, string sMXBH, string sJGBID, string sWHRID, string sWHR, string sJGCZBID, string sJGCZBBBID, int iXSWS, string sJSBLFS, string sJGBID1, string sBJU003)
        {
            bool bSCXL = false;//是否生成新量

            //判断是否可以生成新量
            if (!sJGBID1.Equals(""))
            {
                // The lookup is keyed by sJGBID, not sJGBID1, with quotes doubled because the
                // value is formatted straight into the SQL text.
                if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from XLXSJGB where XLXSJGB_JGBID='{0}' and XLXSJGB_TJYS='3'", (sJGBID ?? "").Replace("'", "''"))))
                    bSCXL = true;
            }

            //维护主表中的材料成本
            SqlBuilder qryTemp = new SqlBuilder(dberp);
            qryTemp.Clear();
            // The copied rows get YXQS and YXQZ of 1900-01-01 and the current maintainer and time,
            // while prices and remarks default to 0.0 or a blank when null.
            qryTemp.Add("insert into XLXSCLHQ(XLXSCLHQ_JGBID,XLXSCLHQ_BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_HSJGF,XLXSCLHQ_WSJGF,");
            qryTemp.Add("                     XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_HSJG1,XLXSCLHQ_WSJG1,XLXSCLHQ_JGBL1,");
            qryTemp.Add("                     XLXSCLHQ_YXQS,XLXSCLHQ_YXQZ,XLXSCLHQ_BZ,XLXSCLHQ_WHRID,XLXSCLHQ_WHR,XLXSCLHQ_WHSJ)");
            qryTemp.Add(" select :pJGBID,XLXSBJCL_BJCLID,isnull(XLXSCLHQ_WSJG,0.0),isnull(XLXSCLHQ_HSJG,0.0),isnull(XLXSCLHQ_HSJGF,0.0),isnull(XLXSCLHQ_WSJGF,0.0),");
            qryTemp.Add("        isnull(XLXSCLHQ_JGYBJCLID1,' '),isnull(XLXSCLHQ_HSJG1,0.0),isnull(XLXSCLHQ_WSJG1,0.0),isnull(XLXSCLHQ_JGBL1,0.0),");
			qryTemp.Add("        convert(datetime, '1900-01-01'),convert(datetime, '1900-01-01'),");
			qryTemp.Add("        isnull(XLXSCLHQ_BZ,' '),:pWHRID,:pWHR,:pWHSJ ");
            qryTemp.Add(" from XLXSBJCL,");
            qryTemp.Add("(");
            qryTemp.Add("select XLXSCLHQ_BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_HSJGF,XLXSCLHQ_WSJGF,");
            qryTemp.Add("       XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_HSJG1,XLXSCLHQ_WSJG1,XLXSCLHQ_JGBL1,");
            qryTemp.Add("       XLXSCLHQ_BZ");
            qryTemp.Add(" from XLXSCLHQ,");
            qryTemp.Add("(");
            // For each material, this picks the latest YXQS among 'ZZZZZZZZ' rows effective on
            // pRQ; an open-ended YXQZ counts as 9999-12-31. For example, rows starting on two
            // earlier dates that both cover today yield the later one.
            qryTemp.Add("select a.XLXSCLHQ_BJCLID as BJCLID,max(a.XLXSCLHQ_YXQS)as maxYXQS");
            qryTemp.Add(" from XLXSCLHQ a");
            qryTemp.Add(" where a.XLXSCLHQ_JGBID='ZZZZZZZZ' ");
            qryTemp.Add(" and a.XLXSCLHQ_YXQS<=:pRQ ");
            qryTemp.Add(" and isnull(a.XLXSCLHQ_YXQZ,convert(datetime,'9999-12-31'))>=:pRQ ");
            qryTemp.Add(" and not exists");
            qryTemp.Add("(");
            // Materials already stored under pJGBID are skipped, so a repeated call inserts
            // nothing for them.
            qryTemp.Add("select 1 from XLXSCLHQ b where b.XLXSCLHQ_JGBID=:pJGBID and b.XLXSCLHQ_BJCLID=a.XLXSCLHQ_BJCLID");
            qryTemp.Add(")");
            qryTemp.Add(" group by a.XLXSCLHQ_BJCLID");
            qryTemp.Add(") c");
            qryTemp.Add(" where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
            qryTemp.Add(" and XLXSCLHQ_BJCLID=BJCLID ");
            qryTemp.Add(" and XLXSCLHQ_YXQS=maxYXQS");
            qryTemp.Add(") d");
            qryTemp.Add(" where XLXSCLHQ_BJCLID=XLXSBJCL_BJCLID");
            // Materials whose XLXSBJCL_BJCLMC is null or blank are not copied.
            qryTemp.Add(" and isnull(XLXSBJCL_BJCLMC,' ')<>' '");
            qryTemp.ParamByName("pJGBID").Value = sJGBID;
            qryTemp.ParamByName("pWHRID").Value = sWHRID;
            qryTemp.ParamByName("pWHR").Value = sWHR;
            qryTemp.ParamByName("pWHSJ").Value = DateTime.Now;
            // pRQ is today's date without time, as a short date string.
            qryTemp.ParamByName("pRQ").Value = DateTime.Now.ToShortDateString();

            dberp.ExecSQL(qryTemp);

            //通用机加明细
            if (NeedPriceAllocation())
            {
                // The merge uses the same date string as pRQ, and it passes false as its last
                // argument.
                MergeMaterialPriceHistory(dberp, qryTemp, sJGBID, DateTime.Now.ToShortDateString(), sWHR, sWHRID, false);
            }

            // When bSCXL is set, UpdateCLCB gets empty sJGCZBID and sJGCZBBBID instead of the
            // caller's values.
            if (bSCXL)
            {
                UpdateCLCB(dberp, qryTemp, sJGBID, "", "", iXSWS, sJSBLFS, sWHRID, sWHR, 0.0, sJGBID1, "", "", 0.0, 0.0, "", 0, sBJU003);
            }
			else
			{
				UpdateCLCB(dberp, qryTemp, sJGBID, sJGCZBID, sJGCZBBBID, iXSWS, sJSBLFS, sWHRID, sWHR, 0.0, sJGBID1, "", "", 0.0, 0.0, "", 0, sBJU003);
			}

			// Adjustments run after UpdateCLCB, and ReCalcWSJG runs last so it sees both the
			// copied and the adjusted prices.
			ApplyPriceAdjustments(dberp, sMXBH, sJGBID, false, sJGCZBID, sJGCZBBBID, iXSWS, sJSBLFS, sWHRID, sWHR, 0.0, sBJU003);
			ReCalcWSJG(dberp, qryTemp, sJGBID, sMXBH, iXSWS, 0.0);
        }
    }
}//endnamespace// BraraRia.SalesQuote
