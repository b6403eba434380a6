/*
 * Recalculates a quote's cost and price data after detail rows are inserted or after a change that
 * calls for a recalculation. Every entry point reads one XLXSBJD row by sBJDID, joined to its
 * XLXSJGB and XLXSBJFL settings, and clamps the sBJU002 level into 0..8. It then runs these steps
 * in order, with others in between: CalcMaterialCostAndPrice, InsertCLCBandJJYZ, UpdateBJDMX, the
 * automatic and indirect price updaters, and UpdateXLXSBJD. The caller's TDatabase connection and
 * SqlBuilder are shared by all steps, so the builder is cleared before each query built here. On a
 * failure the message is written to the ref sErrMsg and also thrown as an Exception.
 */
using System;
using System.Data;
using System.Collections.Generic;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.NMIS_DB;
using BraraRia.N_MISPRO.Control;
using BraraRia.N_MISPRO.Control.ControlPw;
using BraraRia.N_MISPRO.TableStructs;
using BraraRia.N_MISPRO.Param;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISProAS;
using BraraRia.N_MISProAS.Control;
using BraraRia.N_MISProAS.Control.AsControlPw;
using BraraRia.N_MISProAS.TableStructs;
using BraraRia.N_MISProAS.Utility;
using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.TableCache;
using BraraRia.N_WORKFLOW.Utility;
using BraraRia.N_PUBLIC.TableStructs;
using BraraRia.N_PUBLIC.Param;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {
        /// <summary>
        /// 报价单明细增加后的计算
        /// 传入参数startBJDXH：报价单明细序号起始值，防止与临时工程项目序号重复
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="startBJDXH"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sErrMsg"></param>
        public static void CalcBJDMXAfterIns(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH, 
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, ref string sErrMsg)
        {
            // Passes an empty sJMBGSYZID, so GetDicTJYZList builds the adjustment-factor list from
            // sBJFLID and that empty value.
            CalcBJDMXAfterIns(dberp, SQL, sBJDID, startBJDXH, sBJU002, sBJU003, sBJU018, sWHRID, sWHR, "", ref sErrMsg);
        }


        /// <summary>
        /// 报价单明细增加后的计算
        /// 传入参数startBJDXH：报价单明细序号起始值，防止与临时工程项目序号重复
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="startBJDXH"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sErrMsg"></param>
        public static void CalcBJDMXAfterIns(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH,
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, string sJMBGSYZID, ref string sErrMsg)
        {
            //报价单明细的增加、删除、覆盖后的计算
            try
            {
                // SQL is the caller's shared builder, and every helper below also receives it.
                // Clear it first so text left by an earlier statement is not appended to this
                // query.
                SQL.Clear();
                SQL.Add("select XLXSBJD_JGBID,XLXSJGB_MXBH,XLXSJGB_JGBIDS,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_JSBLFS, ");
                SQL.Add(" XLXSBJD_BJFLID,XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_JGBTJYSS,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,XLXSBJFL_CPBJMRXSWS,");
                SQL.Add(" XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,");
                SQL.Add(" XLXSBJD_JZBJHS,XLXSBJD_BJRQ,XLXSBJFL_TZYLBL ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID ");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                DataSet dsBJD = dberp.OpenDataSet(SQL);
                // The insert path treats a missing quote header as an error. The
                // CalcAfterBJDHQChange overloads return silently in the same case.
                if (dsBJD.Tables[0].Rows.Count == 0)
                {
                    throw new Exception("报价单记录不存在！");
                }

                // An empty sBJU002 defaults to level 5, and any other value is converted and
                // clamped to 0..8. For example, "12" becomes 8, "-3" becomes 0 and "" becomes 5.
                // The result feeds only UpdateBJDMX, which receives the clamped iBJZBLX, while the
                // later updaters receive the raw sBJU002 string.
                int iBJZBLX = string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
                if (iBJZBLX < 0) iBJZBLX = 0; else if (iBJZBLX > 8) iBJZBLX = 8;
                // Only an exact "Y", after trimming, turns this flag on; "y", "1" or an empty
                // value all leave it false.
                bool bJZBJHS = dsBJD.Tables[0].Rows[0]["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
                string sBJRQ = dsBJD.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim(); //报价日期
                string sJGBID = dsBJD.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim();
                string sJGBMXBH = dsBJD.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim();
                string sJGBJGBIDS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim(); //价格本系列
                string sJGBJGCIDS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim(); //价格差系列
                //价格本系列可能为空;
                string sBJLY = dsBJD.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();
                string sTJYS = dsBJD.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
                string sJSBLFS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JSBLFS"].ToString().Trim();
                string sBJFLID = dsBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                string sBJDHQLY = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                string sTZCLHQ = dsBJD.Tables[0].Rows[0]["XLXSBJFL_TZCLHQ"].ToString().Trim();
                //价差用什么获取
                string sJGBTJYSS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JGBTJYSS"].ToString().Trim();
                string sBJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJJCLLX"].ToString().Trim();
                string sLJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_LJJCLLX"].ToString().Trim();
                string sCPBJMRXSWS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
                string sZDXJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();
                string sJYF = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JYF"].ToString().Trim();
                string sYFWLID = dsBJD.Tables[0].Rows[0]["XLXSBJFL_YFWLID"].ToString().Trim();
                string sBJHYF = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJHYF"].ToString().Trim();
                string sTZYLBL = dsBJD.Tables[0].Rows[0]["XLXSBJFL_TZYLBL"].ToString().Trim();

                //允许为空，重算时校验
                CalcMaterialCostAndPrice(dberp, SQL, sBJDID, startBJDXH, bJZBJHS, sBJRQ, sJGBID, sJGBMXBH,
                    sJGBJGBIDS, sJGBJGCIDS, sBJLY, sTJYS, sJSBLFS, sBJFLID, sBJDHQLY, sTZCLHQ, sJGBTJYSS, sBJU002, sBJU003, sBJU018, sWHRID, sWHR,
                    CalcAction.Insert, ref sErrMsg);
                // CalcMaterialCostAndPrice reports problems through sErrMsg rather than by
                // throwing. A non-empty message here is raised as an exception so that none of the
                // later steps run.
                if (!sErrMsg.Equals(""))
                {
                    throw new Exception(sErrMsg);
                }

                //计算价格调整因子
                Dictionary<string, string> dicTJYZList = new Dictionary<string, string>();
                // dicTJYZList is filled in place through the ref argument and then handed to
                // AddQuoteItemRecord.
                XLBJDUtils.GetDicTJYZList(dberp, SQL, sBJFLID, sJMBGSYZID, ref dicTJYZList);
                // Passes startBJDXH - 1 as the sequence boundary. With startBJDXH = 11 the
                // boundary is 10, so the update below touches XH 11 and up, which are the rows
                // added in this call.
                XLBJDUtils.AddQuoteItemRecord(dberp, sBJDID, sBJFLID, sBJU003, dicTJYZList, true, "", startBJDXH - 1, ref sErrMsg);

                // Only the two listed system IDs recompute YZZ02 as YZZ01 - YZZ03. Other systems
                // keep whatever AddQuoteItemRecord wrote.
                if (N_MISPRO.TableCache.SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000503") || N_MISPRO.TableCache.SystemInfoUtils.GetSystem().Id.Trim().Equals("0574000504"))
                {
                    SQL.Clear();
                    // The filter XH > startBJDXH - 1 limits the change to the newly inserted
                    // detail rows and leaves earlier rows of the same quote unchanged.
                    SQL.Add(" update XLXSBJDYZZ0 set XLXSBJDYZZ0_YZZ02 = XLXSBJDYZZ0_YZZ01 - XLXSBJDYZZ0_YZZ03 where XLXSBJDYZZ0_BJDID = :pBJDID and XLXSBJDYZZ0_XH > :pBJDXH ");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pBJDXH").Value = startBJDXH - 1;
                    dberp.ExecSQL(SQL);
                }

                // Checks the message that AddQuoteItemRecord may have set. The check comes after
                // the system-specific update, so that update runs even when AddQuoteItemRecord has
                // already reported an error.
                if (!sErrMsg.Equals(""))
                {
                    throw new Exception(sErrMsg);
                }

                //插入费用汇总表
                XLBJDInfo.InsertCLCBandJJYZ(dberp, SQL, TControlState.Insert,
                    sBJDID, sJGBID, sBJRQ, sWHRID, sWHR, sBJU003, bJZBJHS);

                //此处应提交，drop临时表会recompile obj
                if (dberp.DriverName == "ORACLE")
                {
                    // Applies only when a transaction is already open. Everything written so far
                    // is committed, so a later failure in this method can no longer roll back the
                    // rows inserted above. The new transaction is opened at once, and the
                    // remaining steps still run inside one.
                    if (dberp.InTransaction)
                    {
                        dberp.CommitTrans();
                        dberp.BeginTrans();
                    }
                }

                //报价级差设置
                XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, iBJZBLX, sBJJCLLX, sLJJCLLX,
                    sCPBJMRXSWS, "", startBJDXH);

                //插入清单或价格表明细
                XLBJDInfo.InsertCostItems(dberp, SQL, sBJDID, sJGBID, sJGBJGBIDS,
                    CMISproSessionManager.GetCurrentSession());

                //项目名称替换
                if (XLBJDUtils.ExistXSCPML())
                {
                    // Uses the same startBJDXH - 1 boundary as AddQuoteItemRecord, so only the
                    // rows added by this call get their names replaced. UpdateBJDMX_CPMLMC takes
                    // no dberp or SQL, and it reports failure through sErrMsg.
                    XLBJDUtils.UpdateBJDMX_CPMLMC(sBJDID, "", startBJDXH - 1, true, ref sErrMsg);
                    if (!sErrMsg.Equals(""))
                    {
                        throw new Exception(sErrMsg);
                    }
                }

                //此处应提交，drop临时表会recompile obj
                if (dberp.DriverName == "ORACLE")
                {
                    // This is a second commit point, placed after the name replacement. It has the
                    // same effect as the earlier one: the later steps run in a fresh transaction,
                    // and the work before this point stays committed.
                    if (dberp.InTransaction)
                    {
                        dberp.CommitTrans();
                        dberp.BeginTrans();
                    }
                }

                // In the insert path the automatic-price and indirect-price updates always run. In
                // the recalc overloads they run only when the XLXSBJFL formulas reference one of
                // the tracked tokens.
                XLBJDUtils.UpdateAutoQuotePrices(dberp, SQL, sBJDID, sBJFLID, sBJU002, "", startBJDXH);
                XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, "", startBJDXH);

                // Check_UpdBJSLYZZ is called only from the insert path, after both price updates
                // have run.
                Check_UpdBJSLYZZ(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJU003);

                // The header update runs last, after every detail-level step has finished.
                XLBJDUtils.UpdateXLXSBJD(dberp, SQL, sBJDID, sBJJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF,
                    "", "", sYFWLID, sBJHYF);

            }
            catch (Exception ex)
            {
                // Callers receive only the message text, both in sErrMsg and as a plain Exception.
                // The original exception type is not passed on.
                sErrMsg = ex.Message;
                throw new Exception(sErrMsg);
            }
        }


        /// <summary>
        /// Runs the full recalculation with CalcAction.HSBZChange. It goes through the overload
        /// that passes an empty sBLBJCP.
        /// </summary>
        public static void CalcAfterHSBZChange(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH, 
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, ref string sErrMsg)
        {
            CalcAfterBJDHQChange(dberp, SQL, sBJDID, startBJDXH, sBJU002, sBJU003, sBJU018, sWHRID, sWHR,
               CalcAction.HSBZChange, ref sErrMsg);
        }


        /// <summary>
        /// This is the default recalculation entry point. It uses CalcAction.ReCalc and an empty
        /// sBLBJCP.
        /// </summary>
        public static void CalcAfterBJDHQChange(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH, 
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, ref string sErrMsg)
        {
            CalcAfterBJDHQChange(dberp, SQL, sBJDID, startBJDXH, sBJU002, sBJU003, sBJU018, sWHRID, sWHR, 
                CalcAction.ReCalc, "", ref sErrMsg);
        }

        public static void CalcAfterBJDHQChange(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH,
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, CalcAction Act, ref string sErrMsg)
        {
            // Passes "" for sBLBJCP, so the caller chooses the action but not the sBLBJCP value.
            CalcAfterBJDHQChange(dberp, SQL, sBJDID, startBJDXH, sBJU002, sBJU003, sBJU018, sWHRID, sWHR, Act, "", ref sErrMsg);
        }

        /// <summary>
        /// This recalculation differs from the insert path in four ways. It passes an extra empty
        /// string plus sBLBJCP to CalcMaterialCostAndPrice. It skips the adjustment-factor records,
        /// the commit points and the name replacement. It also runs the price formula updates only
        /// when they are needed.
        /// </summary>
        public static void CalcAfterBJDHQChange(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH, 
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, CalcAction Act, string sBLBJCP, ref string sErrMsg)
        {
            try
            {
                SQL.Clear();
                SQL.Add("select XLXSBJD_JGBID,XLXSJGB_MXBH,XLXSJGB_JGBIDS,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_JSBLFS, ");
                SQL.Add(" XLXSBJD_BJFLID,XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_JGBTJYSS,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,XLXSBJFL_CPBJMRXSWS,");
                SQL.Add(" XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,XLXSBJFL_ZDXJGS,XLXSBJFL_JSJGS,XLXSBJFL_TZYLBL,");
                SQL.Add(" XLXSBJD_JZBJHS,XLXSBJD_BJRQ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID ");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                DataSet dsBJD = dberp.OpenDataSet(SQL);
                if(dsBJD.Tables[0].Rows.Count == 0)
                {
                    // A missing quote header ends the recalculation quietly, and sErrMsg is left
                    // as the caller passed it.
                    return;
                }

                int iBJZBLX = string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
                if(iBJZBLX < 0) iBJZBLX = 0; else if(iBJZBLX > 8) iBJZBLX = 8;
                bool bJZBJHS = dsBJD.Tables[0].Rows[0]["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
                string sBJRQ = dsBJD.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim(); //报价日期
                string sJGBID = dsBJD.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim();
                string sJGBMXBH = dsBJD.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim();
                string sJGBJGBIDS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim(); //价格本系列
                string sJGBJGCIDS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim(); //价格差系列
                string sBJLY = dsBJD.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();
                string sTJYS = dsBJD.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
                string sJSBLFS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JSBLFS"].ToString().Trim();
                string sBJFLID = dsBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                string sBJDHQLY = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                string sTZCLHQ = dsBJD.Tables[0].Rows[0]["XLXSBJFL_TZCLHQ"].ToString().Trim();
                //价差用什么获取
                string sJGBTJYSS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JGBTJYSS"].ToString().Trim();
                string sBJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJJCLLX"].ToString().Trim();
                string sLJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_LJJCLLX"].ToString().Trim();
                string sCPBJMRXSWS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
                string sZDXJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();
                string sJYF = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JYF"].ToString().Trim();
                string sYFWLID = dsBJD.Tables[0].Rows[0]["XLXSBJFL_YFWLID"].ToString().Trim();
                string sBJHYF = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJHYF"].ToString().Trim();
                string sZDXJGS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim();
                string sJSJGS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim();
                string sTZYLBL = dsBJD.Tables[0].Rows[0]["XLXSBJFL_TZYLBL"].ToString().Trim();

                //允许为空，重算时校验
                CalcMaterialCostAndPrice(dberp, SQL, sBJDID, startBJDXH, bJZBJHS, sBJRQ, sJGBID, sJGBMXBH, 
                    sJGBJGBIDS, sJGBJGCIDS, sBJLY, sTJYS, sJSBLFS, sBJFLID, sBJDHQLY, sTZCLHQ, sJGBTJYSS, sBJU002, sBJU003, sBJU018, sWHRID, sWHR,
                    "", Act, sBLBJCP, ref sErrMsg);
                if(!sErrMsg.Equals(""))
                {
                    throw new Exception(sErrMsg);
                }

                XLBJDInfo.InsertCLCBandJJYZ(dberp, SQL, TControlState.Insert, sBJDID, sJGBID, sBJRQ, sWHRID, sWHR, sBJU003, bJZBJHS);
                //报价级差设置
                XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, iBJZBLX, sBJJCLLX, sLJJCLLX, sCPBJMRXSWS, "", startBJDXH);
                bool bZDXJUpd = false;
                // This is a case-sensitive substring test. A formula text such as "CLCB*1.1" or
                // "JGBBJ+10" triggers the update, while "clcb" or an empty formula does not.
                if (sZDXJGS.Contains("CLCB") || sZDXJGS.Contains("JGBJJ") 
                    || sZDXJGS.Contains("JGBBJ") || sZDXJGS.Contains("CPBJ"))
                {
                    XLBJDUtils.UpdateAutoQuotePrices(dberp, SQL, sBJDID, sBJFLID, sBJU002, "", startBJDXH);
                    bZDXJUpd = true;
                }
                //然后更新间接费用 
                if (sJSJGS.Contains("CLCB") || sJSJGS.Contains("JGBJJ") 
                    || sJSJGS.Contains("JGBBJ") || sJSJGS.Contains("CPBJ") || bZDXJUpd)
                {
                    XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, "", startBJDXH);
                }

                XLBJDUtils.UpdateXLXSBJD(dberp, SQL, sBJDID, sBJJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF,
                    "", "", sYFWLID, sBJHYF);

            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
                throw new Exception(sErrMsg);
            }
        }

        /// <summary>
        /// Works like the recalculation overload, but adds sLJRQ and bQLJRQJ so the caller can
        /// replace the quote date that InsertCLCBandJJYZ receives. sBLBJCP is not taken here, so
        /// CalcMaterialCostAndPrice is called in the same form as in the insert path.
        /// </summary>
        public static void CalcAfterBJDHQChange(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH,
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, CalcAction Act, ref string sErrMsg,
            string sLJRQ, bool bQLJRQJ)
        {
            try
            {
                SQL.Clear();
                SQL.Add("select XLXSBJD_JGBID,XLXSJGB_MXBH,XLXSJGB_JGBIDS,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_JSBLFS, ");
                SQL.Add(" XLXSBJD_BJFLID,XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_JGBTJYSS,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,XLXSBJFL_CPBJMRXSWS,");
                SQL.Add(" XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,XLXSBJFL_ZDXJGS,XLXSBJFL_JSJGS,XLXSBJFL_TZYLBL,");
                SQL.Add(" XLXSBJD_JZBJHS,XLXSBJD_BJRQ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID ");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                DataSet dsBJD = dberp.OpenDataSet(SQL);
                if (dsBJD.Tables[0].Rows.Count == 0)
                {
                    // Same as the other recalculation overloads: no header row means nothing is
                    // recalculated and no error is reported.
                    return;
                }

                int iBJZBLX = string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
                if (iBJZBLX < 0) iBJZBLX = 0; else if (iBJZBLX > 8) iBJZBLX = 8;
                bool bJZBJHS = dsBJD.Tables[0].Rows[0]["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
                string sBJRQ = dsBJD.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim(); //报价日期
                string sJGBID = dsBJD.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim();
                string sJGBMXBH = dsBJD.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim();
                string sJGBJGBIDS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim(); //价格本系列
                string sJGBJGCIDS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim(); //价格差系列
                string sBJLY = dsBJD.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();
                string sTJYS = dsBJD.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
                string sJSBLFS = dsBJD.Tables[0].Rows[0]["XLXSJGB_JSBLFS"].ToString().Trim();
                string sBJFLID = dsBJD.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                string sBJDHQLY = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                string sTZCLHQ = dsBJD.Tables[0].Rows[0]["XLXSBJFL_TZCLHQ"].ToString().Trim();
                //价差用什么获取
                string sJGBTJYSS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JGBTJYSS"].ToString().Trim();
                string sBJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJJCLLX"].ToString().Trim();
                string sLJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_LJJCLLX"].ToString().Trim();
                string sCPBJMRXSWS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
                string sZDXJJCLLX = dsBJD.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();
                string sJYF = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JYF"].ToString().Trim();
                string sYFWLID = dsBJD.Tables[0].Rows[0]["XLXSBJFL_YFWLID"].ToString().Trim();
                string sBJHYF = dsBJD.Tables[0].Rows[0]["XLXSBJFL_BJHYF"].ToString().Trim();
                string sZDXJGS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim();
                string sJSJGS = dsBJD.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim();
                string sTZYLBL = dsBJD.Tables[0].Rows[0]["XLXSBJFL_TZYLBL"].ToString().Trim();

                //允许为空，重算时校验
                CalcMaterialCostAndPrice(dberp, SQL, sBJDID, startBJDXH, bJZBJHS, sBJRQ, sJGBID, sJGBMXBH,
                    sJGBJGBIDS, sJGBJGCIDS, sBJLY, sTJYS, sJSBLFS, sBJFLID, sBJDHQLY, sTZCLHQ, sJGBTJYSS, sBJU002, sBJU003, sBJU018, sWHRID, sWHR,
                    Act, ref sErrMsg);
                if (!sErrMsg.Equals(""))
                {
                    throw new Exception(sErrMsg);
                }

                // With bQLJRQJ true, the cost and factor rows are built for the caller's sLJRQ
                // date instead of the stored XLXSBJD_BJRQ. Only this call sees the replacement
                // date; the other steps are unaffected.
                if(bQLJRQJ) XLBJDInfo.InsertCLCBandJJYZ(dberp, SQL, TControlState.Insert, sBJDID, sJGBID, sLJRQ, sWHRID, sWHR, sBJU003, bJZBJHS);
                else XLBJDInfo.InsertCLCBandJJYZ(dberp, SQL, TControlState.Insert, sBJDID, sJGBID, sBJRQ, sWHRID, sWHR, sBJU003, bJZBJHS);
                //报价级差设置
                XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, iBJZBLX, sBJJCLLX, sLJJCLLX, sCPBJMRXSWS, "", startBJDXH);
                bool bZDXJUpd = false;
                // The trigger is the same token test as in the other recalculation overload. A
                // formula that names any of the four tokens refreshes the automatic prices.
                if (sZDXJGS.Contains("CLCB") || sZDXJGS.Contains("JGBJJ")
                    || sZDXJGS.Contains("JGBBJ") || sZDXJGS.Contains("CPBJ"))
                {
                    XLBJDUtils.UpdateAutoQuotePrices(dberp, SQL, sBJDID, sBJFLID, sBJU002, "", startBJDXH);
                    bZDXJUpd = true;
                }
                //然后更新间接费用 
                if (sJSJGS.Contains("CLCB") || sJSJGS.Contains("JGBJJ")
                    || sJSJGS.Contains("JGBBJ") || sJSJGS.Contains("CPBJ") || bZDXJUpd)
                {
                    XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, "", startBJDXH);
                }

                // The header update is always the last step, whichever price updates ran before
                // it.
                XLBJDUtils.UpdateXLXSBJD(dberp, SQL, sBJDID, sBJJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF,
                    "", "", sYFWLID, sBJHYF);

            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
                throw new Exception(sErrMsg);
            }
        }
    }
}
