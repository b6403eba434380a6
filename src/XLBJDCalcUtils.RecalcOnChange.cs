/*
 * Recalculates the lines (XLXSBJDMX) and header of one sales quote in the database after an
 * editable value changes. CalcWithBJSLChange writes a new quantity and weight to the selected
 * lines and rescales their TZL and LZL. It then either takes the discount path, which ends in
 * CalcAfterBJDYZZChange, or recalculates line and header prices directly. CalcAfterBJDYZZChange
 * clears line flags and then calls the XLBJDUtils update methods in a fixed order, using one row
 * filter for every step. All methods share the caller's TDatabase and SqlBuilder and clear SQL
 * before each statement, so whatever the builder held before a call is lost.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 销量销售报价单计算工具类
    /// 
    /// 包含如下:
    /// 
    /// 1、可编辑数值变化后重算：含差价/结构比变化的重算
    /// 
    /// 2、检查调整预警
    /// 
    /// 3、按价格更新
    /// </summary>
    public partial class XLBJDCalcUtils
    {
        /// <summary>
        /// 差价/结构比变化后，重刷价格时用到此方法
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="startBJDXH"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="bYBJ"></param>
        /// <param name="bWG"></param>
        /// <param name="bFWG"></param>
        /// <param name="sTLcpList"></param>
        /// <param name="tWHSJCondition"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sBJU003"></param>
        /// <param name="sWHRID"></param>
        /// <param name="sWHR"></param>
        /// <param name="sErrMsg"></param>
        public static void CalcAfterBJDYZZChange(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH, string sBJDXHList, bool bYBJ, bool bWG, bool bFWG, string sTLcpList, DateTime tWHSJCondition, string sBJU002, string sBJU003, string sWHRID, string sWHR, ref string sErrMsg)
        {
            try
            {
                //查询价格
                SQL.Clear();
                // Reads the quote header with left joins to its price table (XLXSJGB) and category
                // (XLXSBJFL). Only the first row is used. A join with no match yields DBNull,
                // which ToString turns into an empty string.
                SQL.Add("select XLXSBJD_JGBID,XLXSJGB_MXBH,XLXSJGB_JGBIDS,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_JSBLFS,XLXSBJFL_XSTZZDXJ, ");
                SQL.Add(" XLXSBJD_BJFLID,XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_JGBTJYSS,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,XLXSBJFL_CPBJMRXSWS,");
                SQL.Add(" XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,XLXSBJFL_ZDXJGS,XLXSBJFL_JSJGS,");
                SQL.Add(" XLXSBJD_JZBJHS,XLXSBJD_BJRQ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID ");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;

                DataSet tmpDS = dberp.OpenDataSet(SQL);
                // An unknown sBJDID returns with nothing written and sErrMsg unchanged.
                if (tmpDS.Tables[0].Rows.Count == 0)
                {
                    return;
                }

                // The decimal count defaults to 5 when sBJU002 is empty and is clamped to 0..8.
                // For example, "12" gives 8 and "-3" gives 0.
                int iRoundNum = string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
                if (iRoundNum < 0) iRoundNum = 0;
                else if (iRoundNum > 8) iRoundNum = 8;

                bool bJZBJHS = tmpDS.Tables[0].Rows[0]["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
                string sBJRQ = tmpDS.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim();
                string sJGBID = tmpDS.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim();
                string sMXBH = tmpDS.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim();
                string sJGBIDS = tmpDS.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim();
                string sJGCIDS = tmpDS.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim();
                string sBJLY = tmpDS.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();
                string sTJYS = tmpDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
                string sJSBLFS = tmpDS.Tables[0].Rows[0]["XLXSJGB_JSBLFS"].ToString().Trim();
                // sBJFLID is the category id that every later XLBJDUtils call receives.
                string sBJFLID = tmpDS.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                string sBJDHQLY = tmpDS.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                string sJGBTJYSS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_JGBTJYSS"].ToString().Trim();
                string sBJJCLLX = tmpDS.Tables[0].Rows[0]["XLXSBJFL_BJJCLLX"].ToString().Trim();
                string sLJJCLLX = tmpDS.Tables[0].Rows[0]["XLXSBJFL_LJJCLLX"].ToString().Trim();
                string sCPBJMRXSWS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
                string sZDXJJCLLX = tmpDS.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();
                string sJYF = tmpDS.Tables[0].Rows[0]["XLXSBJFL_JYF"].ToString().Trim();
                string sYFWLID = tmpDS.Tables[0].Rows[0]["XLXSBJFL_YFWLID"].ToString().Trim();
                string sBJHYF = tmpDS.Tables[0].Rows[0]["XLXSBJFL_BJHYF"].ToString().Trim();
                string sZDXJGS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim();
                string sXSTZZDXJ = tmpDS.Tables[0].Rows[0]["XLXSBJFL_XSTZZDXJ"].ToString().Trim();
                string sJSJGS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim();


                //变更计价公式
                SQL.Clear();
                // Sets CLCBJCLSDBZ to 'N' on every selected line. TZCPBJ and TZZDXJ are zeroed
                // too, unless the matching flag from GetQuoteConfigByMdId(100860000) equals "Y";
                // in that case their current values are kept through the recalculation.
                SQL.Add("update XLXSBJDMX set XLXSBJDMX_CLCBJCLSDBZ='N' ");
                if (XLBJDUtils.GetQuoteConfigByMdId(100860000).CurrentPeriodDebtLimit != "Y")
                {
                    SQL.Add(" ,XLXSBJDMX_TZCPBJ=0");
                }
                if (XLBJDUtils.GetQuoteConfigByMdId(100860000).CurrentPeriodDebtMinAmount != "Y")
                {
                    SQL.Add(" ,XLXSBJDMX_TZZDXJ=0");
                }
                // The filters that follow are the same ones handed to UpdateBJDMX,
                // UpdateMinimumPriceFormula and UpdateJSJGS, so each step works on the same set of
                // lines: XH from startBJDXH upward, narrowed by sBJDXHList when it is not empty.
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                SQL.Add("   and XLXSBJDMX_XH>=:pstartBJDXH");
                if (!sBJDXHList.Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));

                // bWG and bFWG are tested independently. If both are true, the two conditions
                // exclude each other and no line is updated.
                if (bYBJ)
                    SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                if (bWG)
                    SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                if (bFWG)
                    SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y' ");

                // Keeps only lines whose upper-cased XLXHID has an XLXHB row with a DTCLID listed
                // in sTLcpList.
                if (!sTLcpList.Equals(""))
                    SQL.Add(" and exists(select 1 from XLXHB where XLXHB_XLXHID=UPPER(XLXSBJDMX_XLXHID) and " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", sTLcpList) + ") ");

                // DateTime.MinValue means no WHSJ filter. Any other value keeps only lines whose
                // WHSJ equals it exactly.
                if (tWHSJCondition != DateTime.MinValue)
                {
                    SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                    SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                }

                // Parameters are bound after the text is complete. pWHSJ is bound only when its
                // clause was added above.
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pstartBJDXH").Value = startBJDXH;
                dberp.ExecSQL(SQL);
                // On Oracle with an open transaction, the work so far is committed and a new
                // transaction is started at once. Everything before this point therefore stays
                // written even if a later step throws. Without an open transaction nothing happens
                // here.
                if (dberp.DriverName == "ORACLE")
                {
                    //避免ora-30926
                    if (dberp.InTransaction)
                    {
                        dberp.CommitTrans();
                        dberp.BeginTrans();
                    }
                }


                //更新报价单明细----计算销项自定义金额/含销量金额/差价------所有计算类型都要
                XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, iRoundNum, sBJJCLLX, sLJJCLLX, sCPBJMRXSWS, sBJDXHList, startBJDXH, bYBJ, bWG, bFWG, sTLcpList, tWHSJCondition);
                // The same commit and reopen is repeated after UpdateBJDMX, before the formula
                // updates run on the lines it wrote.
                if (dberp.DriverName == "ORACLE")
                {
                    //避免ora-30926
                    if (dberp.InTransaction)
                    {
                        dberp.CommitTrans();
                        dberp.BeginTrans();
                    }
                }


                //更新自定义小计
                bool bUpdZDXJ = false;
                #region 更新自定义小计
                // Runs the minimum-price formula update when the ZDXJGS text contains any token
                // BJ01 to BJ20 or CPBJ, or when XSTZZDXJ is "Y". This is a plain substring test:
                // "A*BJ07+5" qualifies, and an empty formula does not.
                if (sZDXJGS.Contains("BJ01") || sZDXJGS.Contains("BJ02") || sZDXJGS.Contains("BJ03") || sZDXJGS.Contains("BJ04") || sZDXJGS.Contains("BJ05") ||
                    sZDXJGS.Contains("BJ06") || sZDXJGS.Contains("BJ07") || sZDXJGS.Contains("BJ08") || sZDXJGS.Contains("BJ09") || sZDXJGS.Contains("BJ10") ||
                     sZDXJGS.Contains("BJ11") || sZDXJGS.Contains("BJ12") || sZDXJGS.Contains("BJ13") || sZDXJGS.Contains("BJ14") || sZDXJGS.Contains("BJ15") ||
                    sZDXJGS.Contains("BJ16") || sZDXJGS.Contains("BJ17") || sZDXJGS.Contains("BJ18") || sZDXJGS.Contains("BJ19") || sZDXJGS.Contains("BJ20") ||
                    sZDXJGS.Contains("CPBJ") || sXSTZZDXJ.Equals("Y"))
                {
                    XLBJDUtils.UpdateMinimumPriceFormula(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, startBJDXH, bYBJ, false, bWG, bFWG, sTLcpList, tWHSJCondition);
                    bUpdZDXJ = true;
                }
                #endregion

                //结算金额公式
                #region 结算金额公式
                if (sJSJGS.Contains("BJ01") || sJSJGS.Contains("BJ02") || sJSJGS.Contains("BJ03") || sJSJGS.Contains("BJ04") || sJSJGS.Contains("BJ05") ||
                    sJSJGS.Contains("BJ06") || sJSJGS.Contains("BJ07") || sJSJGS.Contains("BJ08") || sJSJGS.Contains("BJ09") || sJSJGS.Contains("BJ10") ||
                     sJSJGS.Contains("BJ11") || sJSJGS.Contains("BJ12") || sJSJGS.Contains("BJ13") || sJSJGS.Contains("BJ14") || sJSJGS.Contains("BJ15") ||
                    sJSJGS.Contains("BJ16") || sJSJGS.Contains("BJ17") || sJSJGS.Contains("BJ18") || sJSJGS.Contains("BJ19") || sJSJGS.Contains("BJ20") ||
                    sJSJGS.Contains("CPBJ") || sXSTZZDXJ.Equals("Y") || bUpdZDXJ)
                {
                    // The settlement formula (JSJGS) gets the same token test, and it also runs
                    // whenever the minimum-price update ran above, through bUpdZDXJ. After this,
                    // UpdateXLXSBJD is called with none of the line filters.
                    XLBJDUtils.UpdateJSJGS(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, startBJDXH, bYBJ, false, bWG, bFWG, sTLcpList, tWHSJCondition);
                }
                #endregion

                //更新报价单明细--计算销项价[除销项自定义金额]
                XLBJDUtils.UpdateXLXSBJD(dberp, SQL, sBJDID, sBJJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF, "", "", sYFWLID, sBJHYF);
            }
            catch (Exception E)
            {
                // The caller sees the message both in sErrMsg and in a new plain Exception that
                // carries only that message, so the original exception type is not passed on.
                sErrMsg = E.Message;
                throw new Exception(sErrMsg);
            }
        }


        /// <summary>
        /// 当可编辑数值变化时 当可编辑数值变化时，重算的价格方式；只重算变有变化的产品，提高重算速度
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="fBJSL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="startBJDXH"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="bYBJ"></param>
        /// <param name="bWG"></param>
        /// <param name="bFWG"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sBJU003"></param>          
        /// <param name="sErrMsg"></param>
        public static void CalcWithBJSLChange(TDatabase dberp, SqlBuilder SQL, double fBJSL, string sBJDID, int startBJDXH, string sBJDXHList, bool bYBJ, bool bWG, bool bFWG, string sBJU002, string sBJU003,string sWHRID, string sWHR, ref string sErrMsg)
        {
            try
            {
                //查询价格
                SQL.Clear();
                // The same header query as CalcAfterBJDYZZChange, without the XSTZZDXJ and JSJGS
                // columns. That method reads those columns itself when it is called further down.
                SQL.Add("select XLXSBJD_JGBID,XLXSJGB_MXBH,XLXSJGB_JGBIDS,XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_JSBLFS, ");
                SQL.Add(" XLXSBJD_BJFLID,XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_JGBTJYSS,XLXSBJFL_BJJCLLX,XLXSBJFL_LJJCLLX,XLXSBJFL_CPBJMRXSWS,");
                SQL.Add(" XLXSBJFL_ZDXJJCLLX,XLXSBJFL_JYF,XLXSBJFL_YFWLID,XLXSBJFL_BJHYF,XLXSBJFL_ZDXJGS,");
                SQL.Add(" XLXSBJD_JZBJHS,XLXSBJD_BJRQ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID ");
                SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;

                DataSet tmpDS = dberp.OpenDataSet(SQL);
                // An unknown sBJDID returns before any line is changed.
                if (tmpDS.Tables[0].Rows.Count == 0)
                {
                    return;
                }
                // Same clamp as above: empty gives 5, and any value is kept within 0..8.
                int iRoundNum = string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
                if (iRoundNum < 0) iRoundNum = 0;
                else if (iRoundNum > 8) iRoundNum = 8;
                bool bJZBJHS = tmpDS.Tables[0].Rows[0]["XLXSBJD_JZBJHS"].ToString().Trim().Equals("Y");
                string sBJRQ = tmpDS.Tables[0].Rows[0]["XLXSBJD_BJRQ"].ToString().Trim();
                string sJGBID = tmpDS.Tables[0].Rows[0]["XLXSBJD_JGBID"].ToString().Trim();
                string sMXBH = tmpDS.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim();
                string sJGBIDS = tmpDS.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim();
                string sJGCIDS = tmpDS.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim();
                string sBJLY = tmpDS.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();
                string sTJYS = tmpDS.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
                string sJSBLFS = tmpDS.Tables[0].Rows[0]["XLXSJGB_JSBLFS"].ToString().Trim();
                string sBJFLID = tmpDS.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                string sBJDHQLY = tmpDS.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
                string sJGBTJYSS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_JGBTJYSS"].ToString().Trim();
                string sBJJCLLX = tmpDS.Tables[0].Rows[0]["XLXSBJFL_BJJCLLX"].ToString().Trim();
                string sLJJCLLX = tmpDS.Tables[0].Rows[0]["XLXSBJFL_LJJCLLX"].ToString().Trim();
                string sCPBJMRXSWS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_CPBJMRXSWS"].ToString().Trim();
                string sZDXJJCLLX = tmpDS.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();
                string sJYF = tmpDS.Tables[0].Rows[0]["XLXSBJFL_JYF"].ToString().Trim();
                string sYFWLID = tmpDS.Tables[0].Rows[0]["XLXSBJFL_YFWLID"].ToString().Trim();
                string sBJHYF = tmpDS.Tables[0].Rows[0]["XLXSBJFL_BJHYF"].ToString().Trim();
                string sZDXJGS = tmpDS.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim();

                /*按价格单位变更数量*/
                Dictionary<string, double> DicLenJLDWTD = XLBJDUtils.GetLenJLDWTD();
                // Holds the extra length units in the order their pLenJLDW{n} parameters are
                // numbered. Because n is the list count taken just before each Add, index n
                // matches parameter n in the binding loop below.
                List<string> lenJLDWParams = new List<string>();
                SQL.Clear();
                // A single MERGE sets the new quantity on every selected line and derives CLZL
                // from a per-unit weight, DWCLZL, computed in the source query.
                SQL.Add("merge into XLXSBJDMX tar ");
                SQL.Add("using ");
                SQL.Add("( ");
                SQL.Add(" select XLXSBJDMX_XH as BJDXH,");
                // Weight units give a fixed factor: kilograms give 1.0 and tonnes give 1000.0,
                // whatever sBJU003 is.
                SQL.Add("        (case when XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then 1.0");
                SQL.Add("             when XLXSBJDMX_JLDW in ('T', '吨') then 1000.0");
                // For length units the factor comes from the material list weight XLXSCLQD_CLZL,
                // rounded to 6 places, with a missing value read as 0. Which conversion applies
                // depends on sBJU003. Any sBJU003 other than the km or metre spellings adds no
                // length branch, so length units fall to 0.0.
                if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                {
                    // With a km price unit, a line counted in metres takes one thousandth of the
                    // material list weight.
                    SQL.Add("         when XLXSBJDMX_JLDW in ('M', '米') then RoundFix(isnull(XLXSCLQD_CLZL,0.0),6)*0.001");
                    SQL.Add("         when XLXSBJDMX_JLDW in ('Km', '千米') then RoundFix(isnull(XLXSCLQD_CLZL,0.0),6)");
                    foreach (string sLenJLDW in DicLenJLDWTD.Keys)
                    {
                        // Each further length unit from GetLenJLDWTD is matched through a bound
                        // parameter, and its factor is written into the SQL text. Because a CASE
                        // takes its first matching WHEN, a key equal to 'M' or 'Km' never reaches
                        // its own branch.
                        SQL.Add(string.Format(" when XLXSBJDMX_JLDW=:pLenJLDW{0} then RoundFix(isnull(XLXSCLQD_CLZL,0.0),6)*0.001*{1} ", lenJLDWParams.Count, DicLenJLDWTD[sLenJLDW]));
                        lenJLDWParams.Add(sLenJLDW);
                    }
                }
                else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                {
                    // With a metre price unit, the factors are reversed: km lines take material
                    // weight × 1000. For example, weight 2.5 gives DWCLZL 2500, and a quantity of
                    // 3 then gives CLZL 7500.
                    SQL.Add("         when XLXSBJDMX_JLDW in ('Km', '千米') then RoundFix(isnull(XLXSCLQD_CLZL,0.0),6)*1000.0");
                    SQL.Add("         when XLXSBJDMX_JLDW in ('M', '米') then RoundFix(isnull(XLXSCLQD_CLZL,0.0),6)");
                    foreach (string sLenJLDW in DicLenJLDWTD.Keys)
                    {
                        // Extra units are scaled by their dictionary factor alone here, without
                        // the 0.001 used in the km case.
                        SQL.Add(string.Format(" when XLXSBJDMX_JLDW=:pLenJLDW{0} then RoundFix(isnull(XLXSCLQD_CLZL,0.0),6)*{1} ", lenJLDWParams.Count, DicLenJLDWTD[sLenJLDW]));
                        lenJLDWParams.Add(sLenJLDW);
                    }
                }

                // Any unit not listed, or a length unit with no material list row, gives DWCLZL 0,
                // so CLZL becomes 0 for that line.
                SQL.Add("             else 0.0 ");
                SQL.Add("         end ");
                SQL.Add("        ) as DWCLZL");
                SQL.Add("   from XLXSBJDMX");
                // Joins to the material list entry with the same model, specification, packaging
                // and voltage ids, restricted to WPID 'ZZZZ'.
                SQL.Add("   left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID and XLXSCLQD_WPID='ZZZZ'");
                SQL.Add("  where XLXSBJDMX_BJDID=:pBJDID");
                SQL.Add("    and XLXSBJDMX_XH>=:pstartBJDXH");
                // The filters match those in CalcAfterBJDYZZChange, except that no product list or
                // WHSJ filter is applied here.
                if (!sBJDXHList.Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                if (bYBJ)
                    SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                if (bWG)
                    SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                if (bFWG)
                    SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y' ");
                SQL.Add(" ) sor ");
                // Matches each source row back to its own line by quote id and XH.
                SQL.Add(" on (XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=BJDXH)");
                // Every matched line gets the same quantity fBJSL. For example, fBJSL 4 with
                // DWCLZL 1000 gives CLZL 4000.
                SQL.Add(" when matched then update set XLXSBJDMX_BJSL=:pBJSL,XLXSBJDMX_CLZL=:pBJSL*DWCLZL");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pstartBJDXH").Value = startBJDXH;
                SQL.ParamByName("pBJSL").Value = fBJSL;
                // Binds each extra unit name to the pLenJLDW{n} placeholder written for it above.
                for (int iLen = 0; iLen < lenJLDWParams.Count; iLen++)
                {
                    SQL.ParamByName("pLenJLDW" + iLen).Value = lenJLDWParams[iLen];
                }
                // After this statement, CalBJDTLZL rescales TZL and LZL for every line of the
                // quote, not only the lines changed here.
                dberp.ExecSQL(SQL);

                /*重算调头管理部分垒子 重算调头管理垒子*/
                CalBJDTLZL(dberp, SQL, sBJDID);

                //计算优惠-----------
                // 先获取调运价相关的优惠，后面运价，保价费，定运费优惠适用时需要用到
                Dictionary<string, string> DicTJYZList = new Dictionary<string, string>();
                // Only the keys sTJYSList2, 3, 6, E, F, G, H and K are copied, with trimmed
                // values. Any other entries returned by GetDicTJYZList are left out.
                Dictionary<string, string> DicTJYZListD = new Dictionary<string, string>();
                // Fills DicTJYZList for the category. A key that is absent here simply stays out
                // of DicTJYZListD.
                XLBJDUtils.GetDicTJYZList(dberp, SQL, sBJFLID, ref DicTJYZList);
                if (DicTJYZList.ContainsKey("sTJYSList2"))
                {
                    DicTJYZListD.Add("sTJYSList2", DicTJYZList["sTJYSList2"].Trim());
                }
                if (DicTJYZList.ContainsKey("sTJYSList3"))
                {
                    DicTJYZListD.Add("sTJYSList3", DicTJYZList["sTJYSList3"].Trim());
                }
                if (DicTJYZList.ContainsKey("sTJYSList6"))
                {
                    DicTJYZListD.Add("sTJYSList6", DicTJYZList["sTJYSList6"].Trim());
                }
                if(DicTJYZList.ContainsKey("sTJYSListE"))
                {
                    DicTJYZListD.Add("sTJYSListE", DicTJYZList["sTJYSListE"].Trim());
                }
                if (DicTJYZList.ContainsKey("sTJYSListF"))
                {
                    DicTJYZListD.Add("sTJYSListF", DicTJYZList["sTJYSListF"].Trim());
                }
                if (DicTJYZList.ContainsKey("sTJYSListG"))
                {
                    DicTJYZListD.Add("sTJYSListG", DicTJYZList["sTJYSListG"].Trim());
                }
                if (DicTJYZList.ContainsKey("sTJYSListH"))
                {
                    DicTJYZListD.Add("sTJYSListH", DicTJYZList["sTJYSListH"].Trim());
                }
                if (DicTJYZList.ContainsKey("sTJYSListK"))
                {
                    DicTJYZListD.Add("sTJYSListK", DicTJYZList["sTJYSListK"].Trim());
                }
                // At least one copied key selects the discount path. With none, the else branch
                // recalculates the lines with an empty product list, then recalculates the header.
                if (DicTJYZListD.Keys.Count > 0)
                {
                    // startBJDXH - 1 is passed as a double. On this path the chain continues with
                    // Check_UpdBJSLYZZ and then CalcAfterBJDYZZChange, with no product list and no
                    // WHSJ filter. Its exceptions are caught again below with the same message.
                    XLBJDUtils.AddQuoteItemRecord(dberp, sBJDID, sBJFLID, sBJU003, DicTJYZListD, false, sBJDXHList, (double)(startBJDXH - 1), bYBJ, bWG, bFWG, ref sErrMsg);

                    //更新报价单名细优惠字段
                    Check_UpdBJSLYZZ(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJU003);

                    //更新报价单明细--计算销项自定义金额/含销量金额/差价/销项价[除销项自定义金额]
                    CalcAfterBJDYZZChange(dberp, SQL, sBJDID, startBJDXH, sBJDXHList, bYBJ, bWG, bFWG, "", DateTime.MinValue, sBJU002: sBJU002, sBJU003: sBJU003, sWHRID: sWHRID, sWHR: sWHR, sErrMsg: ref sErrMsg);
                }
                else
                {
                    /*更新报价单明细表----不优惠重新计算公式*/
                    XLBJDUtils.UpdateBJDMX(dberp, SQL, sBJFLID, sBJDID, iRoundNum, sBJJCLLX, sLJJCLLX, sCPBJMRXSWS, sBJDXHList, startBJDXH, bYBJ, bWG, bFWG, "");

                    //计算销项价[除销项自定义金额]
                    XLBJDUtils.UpdateXLXSBJD(dberp, SQL, sBJDID, sBJJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF, "", "", sYFWLID, sBJHYF);
                }
            }
            catch (Exception E)
            {
                // Same error handling as in CalcAfterBJDYZZChange: the message goes into sErrMsg
                // and is rethrown as a plain Exception.
                sErrMsg = E.Message;
                throw new Exception(sErrMsg);
            }
        }

        /// <summary>
        /// 更新报价单明细-单位材料总计
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        public static void CalBJDTLZL(TDatabase dberp, SqlBuilder SQL, string sBJDID)
        {
            // Recomputes TZL and LZL on the quote's lines in proportion to each line's CLZL.
            SQL.Clear();
            SQL.Add("merge into XLXSBJDMX tar ");
            // The source is every line of sBJDID, with no XH or type filter, joined to its WPID
            // 'ZZZZ' material list entry.
            SQL.Add("using( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_CLZL,XLXSCLQD_TZL,XLXSCLQD_LZL,XLXSCLQD_CLZL from XLXSBJDMX   ");
            SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID and XLXSCLQD_WPID='ZZZZ' ");
            // Lines with no material list entry, or with a material weight of 0 or less, are left
            // out of the source. This keeps the division below from dividing by zero, and those
            // lines keep their old TZL and LZL.
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and XLXSCLQD_CLZL>0 ");
            SQL.Add(" )sor ");
            SQL.Add(" on( tar.XLXSBJDMX_BJDID=sor.XLXSBJDMX_BJDID    ");
            SQL.Add(" and tar.XLXSBJDMX_XH=sor.XLXSBJDMX_XH )    ");
            // Each part keeps its share of the material list weight, rounded to 8 places. For
            // example, a line CLZL of 500 with list TZL 30 and list CLZL 100 gives TZL 150.
            SQL.Add(" when matched then update set tar.XLXSBJDMX_TZL= round(sor.XLXSBJDMX_CLZL*(XLXSCLQD_TZL/XLXSCLQD_CLZL),8) ,tar.XLXSBJDMX_LZL=  round(sor.XLXSBJDMX_CLZL*(XLXSCLQD_LZL/XLXSCLQD_CLZL),8) ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            // Runs inside whatever transaction the caller has open. No commit is made here.
            dberp.ExecSQL(SQL);

        }

       
        /// <summary>
        /// 重算成本与报价
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>        
        /// <param name="sBJDID"></param>
        /// <param name="startBJDXH"></param>
        /// <param name="bHSBZ"></param>
        /// <param name="sBJRQ"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sMXBH"></param>
        /// <param name="sJGBIDS"></param>
        /// <param name="sJGCIDS"></param>
        /// <param name="sBJLY"></param>
        /// <param name="sTJYS"></param>
        /// <param name="sJSBLFS"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sBJDHQLY"></param>
        /// <param name="sTZCLHQ"></param>
        /// <param name="sJGBTJYSS"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sBJU003">价格计量单位</param>
        /// <param name="sBJU018">价格项目隐藏时是否计算</param>
        /// <param name="sWHRID"></param>
        /// <param name="sWHR"></param>
        public static void CalcMaterialCostAndPrice(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH,  bool bHSBZ, string sBJRQ, string sJGBID, string sMXBH, string sJGBIDS, string sJGCIDS, 
            string sBJLY, string sTJYS, string sJSBLFS, string sBJFLID, string sBJDHQLY, string sTZCLHQ, string sJGBTJYSS, string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR,CalcAction Act, ref string sErrMsg)
        {
            // Forwards with an empty sBJDXHList and an empty string for the argument after Act.
            CalcMaterialCostAndPrice(dberp, SQL, sBJDID,  startBJDXH,  bHSBZ, sBJRQ, sJGBID, sMXBH, sJGBIDS,  sJGCIDS,
             sBJLY,  sTJYS,  sJSBLFS,  sBJFLID,  sBJDHQLY,  sTZCLHQ,  sJGBTJYSS,  sBJU002,  sBJU003,  sBJU018,  sWHRID,  sWHR,
            "",  Act, "", ref  sErrMsg);

        }

        /// <summary>
        /// The same entry point with an explicit sBJDXHList, which is passed through unchanged.
        /// </summary>
        public static void CalcMaterialCostAndPrice(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH,  bool bHSBZ, string sBJRQ, string sJGBID, string sMXBH, string sJGBIDS, string sJGCIDS,
          string sBJLY, string sTJYS, string sJSBLFS, string sBJFLID, string sBJDHQLY, string sTZCLHQ, string sJGBTJYSS, string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR,string sBJDXHList,CalcAction Act, ref string sErrMsg)
        {
            // Only the argument after Act is filled in, with an empty string. All other values are
            // forwarded as given.
            CalcMaterialCostAndPrice(dberp, SQL, sBJDID, startBJDXH, bHSBZ, sBJRQ, sJGBID, sMXBH, sJGBIDS, sJGCIDS,
            sBJLY, sTJYS, sJSBLFS, sBJFLID, sBJDHQLY, sTZCLHQ, sJGBTJYSS, sBJU002, sBJU003, sBJU018, sWHRID, sWHR,
           sBJDXHList,Act, "", ref  sErrMsg);
        }      

    }
}
