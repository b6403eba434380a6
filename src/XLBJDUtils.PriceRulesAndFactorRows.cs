/*
 * Turns pricing-rule formulas into numbers by swapping placeholder tokens for value text and
 * evaluating the result with gtExpression. It also turns price, quantity and amount strings into
 * percentage rates. A failed evaluation gives 0 in every method here, never an exception from
 * Evaluate. The second half fills the per-line factor table XLXSBJDYZZ0. GetDicTJYZList groups a
 * classification's factor IDs by condition code, AddQuoteItemRecord and InsertXLXSBJDYZZ0 compute
 * each line's values through GetLineYZZ, and UpdateXLXSBJDYZZ0 writes factors BJ01–BJ20 into
 * columns YZZ01–YZZ20. GetDicTJYZList must fill the group dictionary before the two writers read
 * it.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPROAS;
using BraraRia.N_CONTROL.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Upgrade;
using BraraRia.N_MODEL;
using System.Data.SqlClient;
using BraraRia.N_CONTROL.Log;
using System.Web;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_PUBLIC.ParseCode;
using BraraRia.N_PUBLIC.ObjectPool;
using Newtonsoft.Json;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 获取头载器制品价
        /// </summary>
        /// <param name="sJGBBJ"></param>
        /// <param name="sorYZZ01"></param>
        /// <param name="sorYZZ02"></param>
        /// <param name="sorYZZ03"></param>
        /// <param name="sorYZZ04"></param>
        /// <param name="sorYZZ05"></param>
        /// <param name="sorYZZ06"></param>
        /// <param name="sorYZZ07"></param>
        /// <param name="sorYZZ08"></param>
        /// <param name="sorYZZ09"></param>
        /// <param name="sorYZZ10"></param>
        /// <param name="sorYZZ11"></param>
        /// <param name="sorYZZ12"></param>
        /// <param name="sorYZZ13"></param>
        /// <param name="sorYZZ14"></param>
        /// <param name="sorYZZ15"></param>
        /// <param name="sorYZZ16"></param>
        /// <param name="sorYZZ17"></param>
        /// <param name="sorYZZ18"></param>
        /// <param name="sorYZZ19"></param>
        /// <param name="sorYZZ20"></param>
        /// <param name="dicChangedField"></param>
        /// <param name="sTZQCPBJGS">头载器制品价规则</param>
        /// <param name="sorTZZDXJ">调整自定价</param>
        /// <returns></returns>
        public static double EvaluateAdjustedPrice(string sJGBBJ, string sorYZZ01, string sorYZZ02, string sorYZZ03, string sorYZZ04, string sorYZZ05
            , string sorYZZ06, string sorYZZ07, string sorYZZ08, string sorYZZ09, string sorYZZ10, string sorYZZ11, string sorYZZ12, string sorYZZ13, string sorYZZ14, string sorYZZ15
            , string sorYZZ16, string sorYZZ17, string sorYZZ18, string sorYZZ19, string sorYZZ20, Dictionary<string, string> dicChangedField, string sTZQCPBJGS, string sorTZZDXJ)
        {
            // A table price of exactly "0" or blank (after trimming) skips the rule and returns 0;
            // "0.00" does not match here and is evaluated. sJGBBJ and every other string argument
            // must be non-null, because each one is trimmed.
            if (sJGBBJ.Trim().Equals("0") || sJGBBJ.Trim().Equals("")) { return 0; }

            // Local copies let the changed-field overrides below replace values without touching
            // the caller's arguments.
            string YZZ01 = sorYZZ01; string YZZ02 = sorYZZ02; string YZZ03 = sorYZZ03; string YZZ04 = sorYZZ04; string YZZ05 = sorYZZ05;
            string YZZ06 = sorYZZ06; string YZZ07 = sorYZZ07; string YZZ08 = sorYZZ08; string YZZ09 = sorYZZ09; string YZZ10 = sorYZZ10;
            string YZZ11 = sorYZZ11; string YZZ12 = sorYZZ12; string YZZ13 = sorYZZ13; string YZZ14 = sorYZZ14; string YZZ15 = sorYZZ15;
            string YZZ16 = sorYZZ16; string YZZ17 = sorYZZ17; string YZZ18 = sorYZZ18; string YZZ19 = sorYZZ19; string YZZ20 = sorYZZ20; string tTZZDXJ = sorTZZDXJ;

            // A value the user has just edited, held in dicChangedField under TZYZ_BJnn, takes
            // precedence over the stored argument for the same factor.
            if (dicChangedField.ContainsKey("TZYZ_BJ01")) { YZZ01 = dicChangedField["TZYZ_BJ01"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ02")) { YZZ02 = dicChangedField["TZYZ_BJ02"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ03")) { YZZ03 = dicChangedField["TZYZ_BJ03"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ04")) { YZZ04 = dicChangedField["TZYZ_BJ04"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ05")) { YZZ05 = dicChangedField["TZYZ_BJ05"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ06")) { YZZ06 = dicChangedField["TZYZ_BJ06"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ07")) { YZZ07 = dicChangedField["TZYZ_BJ07"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ08")) { YZZ08 = dicChangedField["TZYZ_BJ08"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ09")) { YZZ09 = dicChangedField["TZYZ_BJ09"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ10")) { YZZ10 = dicChangedField["TZYZ_BJ10"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ11")) { YZZ11 = dicChangedField["TZYZ_BJ11"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ12")) { YZZ12 = dicChangedField["TZYZ_BJ12"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ13")) { YZZ13 = dicChangedField["TZYZ_BJ13"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ14")) { YZZ14 = dicChangedField["TZYZ_BJ14"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ15")) { YZZ15 = dicChangedField["TZYZ_BJ15"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ16")) { YZZ16 = dicChangedField["TZYZ_BJ16"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ17")) { YZZ17 = dicChangedField["TZYZ_BJ17"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ18")) { YZZ18 = dicChangedField["TZYZ_BJ18"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ19")) { YZZ19 = dicChangedField["TZYZ_BJ19"]; }
            if (dicChangedField.ContainsKey("TZYZ_BJ20")) { YZZ20 = dicChangedField["TZYZ_BJ20"]; }
            // The adjusted price has its own override key, XLXSBJDMX_TZZDXJ, separate from the
            // factor keys.
            if (dicChangedField.ContainsKey("XLXSBJDMX_TZZDXJ")) {tTZZDXJ = dicChangedField["XLXSBJDMX_TZZDXJ"]; }

            // A blank factor becomes "0", so its token still leaves a number in the formula and
            // the expression stays parseable.
            YZZ01 = YZZ01.Trim().Equals("") ? "0" : YZZ01.Trim();
            YZZ02 = YZZ02.Trim().Equals("") ? "0" : YZZ02.Trim();
            YZZ03 = YZZ03.Trim().Equals("") ? "0" : YZZ03.Trim();
            YZZ04 = YZZ04.Trim().Equals("") ? "0" : YZZ04.Trim();
            YZZ05 = YZZ05.Trim().Equals("") ? "0" : YZZ05.Trim();
            YZZ06 = YZZ06.Trim().Equals("") ? "0" : YZZ06.Trim();
            YZZ07 = YZZ07.Trim().Equals("") ? "0" : YZZ07.Trim();
            YZZ08 = YZZ08.Trim().Equals("") ? "0" : YZZ08.Trim();
            YZZ09 = YZZ09.Trim().Equals("") ? "0" : YZZ09.Trim();
            YZZ10 = YZZ10.Trim().Equals("") ? "0" : YZZ10.Trim();
            YZZ11 = YZZ11.Trim().Equals("") ? "0" : YZZ11.Trim();
            YZZ12 = YZZ12.Trim().Equals("") ? "0" : YZZ12.Trim();
            YZZ13 = YZZ13.Trim().Equals("") ? "0" : YZZ13.Trim();
            YZZ14 = YZZ14.Trim().Equals("") ? "0" : YZZ14.Trim();
            YZZ15 = YZZ15.Trim().Equals("") ? "0" : YZZ15.Trim();
            YZZ16 = YZZ16.Trim().Equals("") ? "0" : YZZ16.Trim();
            YZZ17 = YZZ17.Trim().Equals("") ? "0" : YZZ17.Trim();
            YZZ18 = YZZ18.Trim().Equals("") ? "0" : YZZ18.Trim();
            YZZ19 = YZZ19.Trim().Equals("") ? "0" : YZZ19.Trim();
            YZZ20 = YZZ20.Trim().Equals("") ? "0" : YZZ20.Trim();
            tTZZDXJ = tTZZDXJ.Trim().Equals("") ? "0" : tTZZDXJ.Trim();
            // JGBBJ is substituted first, while the formula still holds the rule's raw tokens.
            // Values go in as plain text, so each one must already be numeric text that the
            // evaluator accepts.
            sTZQCPBJGS = sTZQCPBJGS.Replace("JGBBJ", sJGBBJ);
            // Removing spaces and turning the multiplication sign × into * gives the evaluator one
            // operator form. Because this runs after JGBBJ is substituted, spaces inside that
            // value are dropped too.
            sTZQCPBJGS = sTZQCPBJGS.Replace(" ", "").Replace("×", "*");
            // Tokens use two digits (BJ01…BJ20), so BJ01 never matches inside BJ10 or BJ11 and the
            // order within the chain does not matter.
            sTZQCPBJGS = sTZQCPBJGS.Replace("BJ01", YZZ01).Replace("BJ02", YZZ02).Replace("BJ03", YZZ03).Replace("BJ04", YZZ04).Replace("BJ05", YZZ05);
            sTZQCPBJGS = sTZQCPBJGS.Replace("BJ06", YZZ06).Replace("BJ07", YZZ07).Replace("BJ08", YZZ08).Replace("BJ09", YZZ09).Replace("BJ10", YZZ10);
            sTZQCPBJGS = sTZQCPBJGS.Replace("BJ11", YZZ11).Replace("BJ12", YZZ12).Replace("BJ13", YZZ13).Replace("BJ14", YZZ14).Replace("BJ15", YZZ15);
            sTZQCPBJGS = sTZQCPBJGS.Replace("BJ16", YZZ16).Replace("BJ17", YZZ17).Replace("BJ18", YZZ18).Replace("BJ19", YZZ19).Replace("BJ20", YZZ20);
            // Traced example: rule "JGBBJ × BJ01 + TZZDXJ" with sJGBBJ "100", BJ01 "1.2" and a
            // blank TZZDXJ becomes "100*1.2+0", which evaluates to 120.
            sTZQCPBJGS = sTZQCPBJGS.Replace("TZZDXJ", tTZZDXJ);

            double tDouble = 0;
            gtExpression ge = new gtExpression();
            try
            {
                // The evaluated value goes through NumberUtils.RoundX with 15 as its precision
                // argument before it is returned.
                tDouble = NumberUtils.RoundX(ge.Evaluate(sTZQCPBJGS), 15);
            }
            catch (Exception e)
            {
                // Any exception from parsing or evaluating the substituted formula, such as a
                // leftover token or a non-numeric value, collapses to 0.
                tDouble = 0;
            }
            return tDouble;
        }

        /// <summary>
        /// 获取自定义价
        /// </summary>
        /// <param name="sCLCB"></param>
        /// <param name="sBJDHQCLCB"></param>
        /// <param name="sJGBJJ"></param>
        /// <param name="sJGBBJ"></param>
        /// <param name="sCPBJ"></param>
        /// <param name="sYZZ01"></param>
        /// <param name="sYZZ02"></param>
        /// <param name="sYZZ03"></param>
        /// <param name="sYZZ04"></param>
        /// <param name="sYZZ05"></param>
        /// <param name="sYZZ06"></param>
        /// <param name="sYZZ07"></param>
        /// <param name="sYZZ08"></param>
        /// <param name="sYZZ09"></param>
        /// <param name="sYZZ10"></param>
        /// <param name="sYZZ11"></param>
        /// <param name="sYZZ12"></param>
        /// <param name="sYZZ13"></param>
        /// <param name="sYZZ14"></param>
        /// <param name="sYZZ15"></param>
        /// <param name="sYZZ16"></param>
        /// <param name="sYZZ17"></param>
        /// <param name="sYZZ18"></param>
        /// <param name="sYZZ19"></param>
        /// <param name="sYZZ20"></param>
        /// <param name="sZDXJ"></param>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static string ComputeMinimumPrice(string sCLCB, string sBJDHQCLCB, string sJGBJJ, string sJGBBJ, string sCPBJ
            , string sYZZ01, string sYZZ02, string sYZZ03, string sYZZ04, string sYZZ05, string sYZZ06, string sYZZ07, string sYZZ08, string sYZZ09, string sYZZ10
            , string sYZZ11, string sYZZ12, string sYZZ13, string sYZZ14, string sYZZ15, string sYZZ16, string sYZZ17, string sYZZ18, string sYZZ19, string sYZZ20
            , Dictionary<string, string> dicChanedField, string sZDXJ, string sBJFLID, Int32 tmpXSWS, string sZDXJBJDID, string sUpdJJYZList)
        {
            // A minimum price that carries its own source quote ID (sZDXJBJDID) is returned as
            // passed, with no recalculation.
            if (!sZDXJBJDID.Trim().Equals("")) { return sZDXJ; }
            //重新计算自定义价
            bool bRet = false;
            // Only these 25 fields take part in the ZDXJ formula, so a change to any of them
            // triggers recalculation. Edits to other fields leave sZDXJ as passed.
            string[] sArrYZZ = "XLXSBJDMX_CLCB,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_JGBJJ,XLXSBJDMX_JGBBJ,XLXSBJDMX_CPBJ,TZYZ_BJ01,TZYZ_BJ02,TZYZ_BJ03,TZYZ_BJ04,TZYZ_BJ05,TZYZ_BJ06,TZYZ_BJ07,TZYZ_BJ08,TZYZ_BJ09,TZYZ_BJ10,TZYZ_BJ11,TZYZ_BJ12,TZYZ_BJ13,TZYZ_BJ14,TZYZ_BJ15,TZYZ_BJ16,TZYZ_BJ17,TZYZ_BJ18,TZYZ_BJ19,TZYZ_BJ20".Split(',');
            for (int i = 0; i < sArrYZZ.Length; i++)
            {
                if (dicChanedField.ContainsKey(sArrYZZ[i])) { bRet = true; break; }
            }
            // When no trigger field changed, the method does no database work and the incoming
            // sZDXJ is the result.
            if (bRet)
            {
                TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(dberp);
                SQL.Clear();
                // Reads the classification's ZDXJ formula, the flag that picks which cost feeds
                // CLCB, and the model code that decides whether JZnn tokens are substituted.
                SQL.Add(" SELECT XLXSBJFL_ZDXJGS,XLXSBJFL_BJDHQLY,XLXSBJFL_MXBH FROM XLXSBJFL where XLXSBJFL_BJFLID = :pXLXSBJFL_BJFLID");
                SQL.ParamByName("pXLXSBJFL_BJFLID").Value = sBJFLID;
                DataSet ds = dberp.OpenDataSet(SQL);
                // An unknown sBJFLID, which returns no row, leaves sZDXJ unchanged.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // A classification with an empty formula also keeps the incoming sZDXJ.
                    if (!ds.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim().Equals(""))
                    {
                        // Blank factors become "0", the same as in EvaluateAdjustedPrice. The cost
                        // and price arguments below are substituted as given, without this
                        // blank-to-0 step.
                        sYZZ01 = sYZZ01.Trim().Equals("") ? "0" : sYZZ01.Trim();
                        sYZZ02 = sYZZ02.Trim().Equals("") ? "0" : sYZZ02.Trim();
                        sYZZ03 = sYZZ03.Trim().Equals("") ? "0" : sYZZ03.Trim();
                        sYZZ04 = sYZZ04.Trim().Equals("") ? "0" : sYZZ04.Trim();
                        sYZZ05 = sYZZ05.Trim().Equals("") ? "0" : sYZZ05.Trim();
                        sYZZ06 = sYZZ06.Trim().Equals("") ? "0" : sYZZ06.Trim();
                        sYZZ07 = sYZZ07.Trim().Equals("") ? "0" : sYZZ07.Trim();
                        sYZZ08 = sYZZ08.Trim().Equals("") ? "0" : sYZZ08.Trim();
                        sYZZ09 = sYZZ09.Trim().Equals("") ? "0" : sYZZ09.Trim();
                        sYZZ10 = sYZZ10.Trim().Equals("") ? "0" : sYZZ10.Trim();
                        sYZZ11 = sYZZ11.Trim().Equals("") ? "0" : sYZZ11.Trim();
                        sYZZ12 = sYZZ12.Trim().Equals("") ? "0" : sYZZ12.Trim();
                        sYZZ13 = sYZZ13.Trim().Equals("") ? "0" : sYZZ13.Trim();
                        sYZZ14 = sYZZ14.Trim().Equals("") ? "0" : sYZZ14.Trim();
                        sYZZ15 = sYZZ15.Trim().Equals("") ? "0" : sYZZ15.Trim();
                        sYZZ16 = sYZZ16.Trim().Equals("") ? "0" : sYZZ16.Trim();
                        sYZZ17 = sYZZ17.Trim().Equals("") ? "0" : sYZZ17.Trim();
                        sYZZ18 = sYZZ18.Trim().Equals("") ? "0" : sYZZ18.Trim();
                        sYZZ19 = sYZZ19.Trim().Equals("") ? "0" : sYZZ19.Trim();
                        sYZZ20 = sYZZ20.Trim().Equals("") ? "0" : sYZZ20.Trim();
                        string sZDXJGS = ds.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim();
                        // When XLXSBJFL_BJDHQLY is "1", CLCB takes sCLCB; any other value, blank
                        // included, takes sBJDHQCLCB. CLCB is replaced before the other tokens, so
                        // every occurrence of that text in the formula is substituted at this
                        // point.
                        if (ds.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim().Equals("1")) { sZDXJGS = sZDXJGS.Replace("CLCB", sCLCB); }
                        else { sZDXJGS = sZDXJGS.Replace("CLCB", sBJDHQCLCB); }
                        // The compound tokens JGBJJ, JGBBJ, CPBJ and BJDHQCB are substituted
                        // before the generic BJnn pass below.
                        sZDXJGS = sZDXJGS.Replace("JGBJJ", sJGBJJ).Replace("JGBBJ", sJGBBJ).Replace("CPBJ", sCPBJ).Replace("BJDHQCB", sBJDHQCLCB);
                        // Spaces are removed and × becomes *, applied after the cost and price
                        // values are already in.
                        sZDXJGS = sZDXJGS.Replace(" ", "").Replace("×", "*");
                        sZDXJGS = sZDXJGS.Replace("BJ01", sYZZ01).Replace("BJ02", sYZZ02).Replace("BJ03", sYZZ03).Replace("BJ04", sYZZ04).Replace("BJ05", sYZZ05);
                        sZDXJGS = sZDXJGS.Replace("BJ06", sYZZ06).Replace("BJ07", sYZZ07).Replace("BJ08", sYZZ08).Replace("BJ09", sYZZ09).Replace("BJ10", sYZZ10);
                        sZDXJGS = sZDXJGS.Replace("BJ11", sYZZ11).Replace("BJ12", sYZZ12).Replace("BJ13", sYZZ13).Replace("BJ14", sYZZ14).Replace("BJ15", sYZZ15);
                        sZDXJGS = sZDXJGS.Replace("BJ16", sYZZ16).Replace("BJ17", sYZZ17).Replace("BJ18", sYZZ18).Replace("BJ19", sYZZ19).Replace("BJ20", sYZZ20);
                        // Only model code "JGE" has JZ01–JZ20 tokens filled. For other codes any
                        // JZnn text stays in the formula.
                        if (ds.Tables[0].Rows[0]["XLXSBJFL_MXBH"].ToString().Trim().Equals("JGE"))
                        {
                            // sUpdJJYZList must split on '|' into at least 20 parts. Fewer raises
                            // IndexOutOfRangeException, which this code does not catch because it
                            // sits outside the try block. Piece 0 fills JZ01 and piece 19 fills
                            // JZ20.
                            string[] tArrUpdJJYZList = sUpdJJYZList.ToString().Trim().Split('|');
                            sZDXJGS = sZDXJGS.Replace("JZ01", tArrUpdJJYZList[0]).Replace("JZ02", tArrUpdJJYZList[1]).Replace("JZ03", tArrUpdJJYZList[2]).Replace("JZ04", tArrUpdJJYZList[3]).Replace("JZ05", tArrUpdJJYZList[4]);
                            sZDXJGS = sZDXJGS.Replace("JZ06", tArrUpdJJYZList[5]).Replace("JZ07", tArrUpdJJYZList[6]).Replace("JZ08", tArrUpdJJYZList[7]).Replace("JZ09", tArrUpdJJYZList[8]).Replace("JZ10", tArrUpdJJYZList[9]);
                            sZDXJGS = sZDXJGS.Replace("JZ11", tArrUpdJJYZList[10]).Replace("JZ12", tArrUpdJJYZList[11]).Replace("JZ13", tArrUpdJJYZList[12]).Replace("JZ14", tArrUpdJJYZList[13]).Replace("JZ15", tArrUpdJJYZList[14]);
                            sZDXJGS = sZDXJGS.Replace("JZ16", tArrUpdJJYZList[15]).Replace("JZ17", tArrUpdJJYZList[16]).Replace("JZ18", tArrUpdJJYZList[17]).Replace("JZ19", tArrUpdJJYZList[18]).Replace("JZ20", tArrUpdJJYZList[19]);
                        }

                        double tDouble = 0;
                        gtExpression ge = new gtExpression();
                        try
                        {
                            // Unlike EvaluateAdjustedPrice, the result is rounded by RoundX to the
                            // caller's tmpXSWS digits.
                            tDouble = NumberUtils.RoundX(ge.Evaluate(sZDXJGS), tmpXSWS);
                        }
                        catch (Exception e)
                        {
                            // An evaluation failure gives 0, so the method returns "0" rather than
                            // the previous sZDXJ.
                            tDouble = 0;
                        }
                        // The new value is returned as text, formatted by double.ToString under
                        // the current culture.
                        sZDXJ = tDouble.ToString().Trim();
                    }

                }
            }
            return sZDXJ;

        }

        /// <summary>
        /// 获取自定义价加成
        /// </summary>
        /// <param name="sZDXJJCLLX"></param>
        /// <param name="sZDXJ"></param>
        /// <param name="sBJSL"></param>
        /// <param name="sBJJE"></param>
        /// <param name="stBJDHQCLCB"></param>
        /// <param name="sJGBBJ"></param>
        /// <returns></returns>
        public static string ComputeLimitPriceRate(string sZDXJJCLLX, string sZDXJ, string sBJSL, string sBJJE, string stBJDHQCLCB, string sJGBBJ)
        {
            CMISproSession session = CMISproSessionManager.GetCurrentSession();
            // The rounding scale is the session option BJU054 plus 2. Each ratio below is
            // multiplied by 100 after rounding, so a ratio rounded to n+2 places becomes a
            // percentage with n places.
            int iScale = CMISproConvert.StrToInt(session.GetOption(100860000, "BJU054")) + 2;
            string tString = "0";double tDouble;
            // Mode "1": rate = 100 − (ZDXJ × BJSL / BJJE) × 100. Example: ZDXJ 8, BJSL 10, BJJE
            // 100 gives a ratio of 0.8 and a rate of 20.
            if (sZDXJJCLLX.Equals("1"))
            {
                // The zero guard compares text only, so "0" and "0.00" are caught but "0.000" or "
                // 0" still go into the division, and a resulting evaluation failure is caught
                // below.
                if (!sBJJE.Equals("0") && !sBJJE.Equals("0.00"))
                {
                    string sFormula = sZDXJ + "*" + sBJSL + "/" + sBJJE;
                    tDouble = 0;
                    gtExpression ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), iScale);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    // This step runs after the catch. A failed evaluation leaves the ratio at 0,
                    // so mode "1" then yields 100, not 0.
                    tDouble = 100 - tDouble * 100;
                    tString = tDouble.ToString().Trim();
                }
            }
            else if (sZDXJJCLLX.Equals("2"))
            {
                // Mode "2": rate = (BJJE / (ZDXJ × BJSL)) × 100 − 100. Both ZDXJ and BJSL are
                // guarded because they form the divisor. Example: BJJE 100, ZDXJ 8, BJSL 10 gives
                // 1.25, so the rate is 25.
                if (!sZDXJ.Equals("0") && !sZDXJ.Equals("0.00") && !sBJSL.Equals("0") && !sBJSL.Equals("0.00"))
                {
                    string sFormula = sBJJE + "/(" + sZDXJ + "*" + sBJSL + ")";
                    tDouble = 0;
                    gtExpression ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), iScale);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    // A failed evaluation here yields −100, because the ratio stays at 0 before
                    // the subtraction.
                    tDouble = tDouble * 100 - 100;
                    tString = tDouble.ToString().Trim();
                }
            }
            else if (sZDXJJCLLX.Equals("3"))
            {
                // Mode "3": rate = (ZDXJ × BJSL / BJJE) × 100, a plain percentage. Example: ZDXJ
                // 8, BJSL 10, BJJE 100 gives 80. A failed evaluation gives 0.
                if (!sZDXJ.Equals("0") && !sZDXJ.Equals("0.00") && !sBJSL.Equals("0") && !sBJSL.Equals("0.00") && !sBJJE.Equals("0") && !sBJJE.Equals("0.00"))
                {
                    string sFormula = "(" + sZDXJ + "*" + sBJSL + ")/(" + sBJJE + ")";
                    tDouble = 0;
                    gtExpression ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), iScale);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    tDouble = tDouble * 100;
                    tString = tDouble.ToString().Trim();
                }
            }
            else if (sZDXJJCLLX.Equals("4"))
            {
                if (!sZDXJ.Equals("0") && !sZDXJ.Equals("0.00") && !sBJSL.Equals("0") && !sBJSL.Equals("0.00"))
                {
                    // Mode "4": BJSL is in both numerator and denominator, so the ratio is cost
                    // over ZDXJ. Example: cost 6 and ZDXJ 8 give 0.75, so the rate is 25.
                    // stBJDHQCLCB is not guarded and goes in as given.
                    string sFormula = "(" + sBJSL + "*" + stBJDHQCLCB + ")/(" + sZDXJ + "*" + sBJSL + ")";
                    tDouble = 0;
                    gtExpression ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), iScale);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    // As in mode "1", a failed evaluation makes the result 100.
                    tDouble = 100 - tDouble * 100;
                    tString = tDouble.ToString().Trim();
                }
            }
            else if (sZDXJJCLLX.Equals("5"))
            {
                // Mode "5" requires a non-zero sBJSL in its guard even though sBJSL does not
                // appear in its formula.
                if (!sZDXJ.Equals("0") && !sZDXJ.Equals("0.00") && !sBJSL.Equals("0") && !sBJSL.Equals("0.00") && !sJGBBJ.Equals("0") && !sJGBBJ.Equals("0.00"))
                {
                    // The divisor scales JGBBJ by the class's ConversionCoefficient value,
                    // inserted as its ToString text. Example: ZDXJ 50, JGBBJ 100 and a coefficient
                    // of 1 give 0.5, so the rate is 50.
                    string sFormula = "(" + sZDXJ + ")/(" + sJGBBJ + "*" + ConversionCoefficient.ToString() + ")";
                    tDouble = 0;
                    gtExpression ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), iScale);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    tDouble = tDouble * 100;
                    tString = tDouble.ToString().Trim();
                }
            }
            // Any mode other than "1" to "5", and any case stopped by a guard, returns "0".
            return tString;
        }

        /// <summary>
        /// 获取有效价加成
        /// </summary>
        /// <param name="sYXJJCLLX"></param>
        /// <param name="sZDXJ"></param>
        /// <param name="sYXJ"></param>
        /// <returns></returns>
        public static string ComputeRelativeDiscount(string sYXJJCLLX, string sZDXJ, string sYXJ)
        {
            string tString = "0";
            // Only mode "1" is computed; every other mode returns "0".
            if (sYXJJCLLX.Equals("1"))
            {
                // sYXJ is parsed with CMISproConvert.StrToFloat (default argument 0), and the
                // division is skipped when the parsed value is 0. This guard is numeric, unlike
                // the text comparisons in ComputeLimitPriceRate.
                if (CMISproConvert.StrToFloat(sYXJ, 0) != 0)
                {
                    // The ×100 sits inside the formula, so a failed evaluation gives 0 rather than
                    // 100. Example: ZDXJ 90 and YXJ 100 give (1 − 0.9) × 100 = 10, rounded to 4
                    // places.
                    string sFormula = "(1-" + sZDXJ + "/" + sYXJ + ")*100";
                    double tDouble = 0;
                    gtExpression ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), 4);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    tString = tDouble.ToString().Trim();
                }
            }
            return tString;
        }

        /// <summary>
        /// 获取结算价加成
        /// </summary>
        /// <param name="sJSJJCLLX"></param>
        /// <param name="sJSJJE"></param>
        /// <param name="sBJJE"></param>
        /// <returns></returns>
        public static string ComputeSettlementRate(string sJSJJCLLX, string sJSJJE, string sBJJE)
        {
            string tString = "0";
            string sFormula;
            double tDouble;
            gtExpression ge;
            // Modes "1" and "3" divide by BJJE. Every other mode, including blank, takes the else
            // branch and divides by JSJJE.
            if (sJSJJCLLX.Equals("1") || sJSJJCLLX.Equals("3"))
            {
                if (CMISproConvert.StrToFloat(sBJJE, 0) != 0)
                {
                    sFormula = "(1-" + sJSJJE + "/" + sBJJE + ")*100";
                    // Mode "3" replaces the formula just built. Example with JSJJE 80 and BJJE
                    // 100: mode "1" gives 20 and mode "3" gives 80.
                    if (sJSJJCLLX.Equals("3")) { sFormula = "(" + sJSJJE + "/" + sBJJE + ")*100"; }
                    tDouble = 0;
                    ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), 4);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    tString = tDouble.ToString().Trim();
                }
            }
            else
            {
                if (CMISproConvert.StrToFloat(sJSJJE, 0) != 0)
                {
                    // Inverse ratio. With BJJE 100 and JSJJE 80 it gives (1.25 − 1) × 100 = 25. A
                    // zero or unparseable JSJJE returns "0".
                    sFormula = "(" + sBJJE + "/" + sJSJJE + "-1)*100";
                    tDouble = 0;
                    ge = new gtExpression();
                    try
                    {
                        tDouble = NumberUtils.RoundX(ge.Evaluate(sFormula), 4);
                    }
                    catch (Exception e)
                    {
                        tDouble = 0;
                    }
                    tString = tDouble.ToString().Trim();
                }
            }
            return tString;
        }

        /// <summary>
        /// 组装头载器阶梯价的参数
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static void GetDicTJYZList(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sJMBGSYZID, ref Dictionary<string, string> dicTJYZList)
        {
            // The caller's dictionary is emptied first, so it holds only this classification's
            // groups. That also keeps the three Add calls at the end from meeting an existing key.
            dicTJYZList.Clear();
            SQL.Clear();
            SQL.Add(" SELECT XLXSBJFLYZ_YZID,XLXSTZYZ_TJYS FROM XLXSBJFLYZ ");
            // The LEFT JOIN keeps factors with no BJD-model row in XLXSTZYZ. Their TJYS reads as
            // DBNull, whose ToString is "", so they land in the unconditional group.
            SQL.Add("  LEFT JOIN XLXSTZYZ on XLXSTZYZ_YZID = XLXSBJFLYZ_YZID and XLXSTZYZ_MXBH = 'BJD' ");
            SQL.Add(" where 1=1 and XLXSBJFLYZ_BJFLID = :pBJFLID ");
            // A non-blank sJMBGSYZID drops that one factor from every group. The overload without
            // this argument passes "" and keeps all factors.
            if (!sJMBGSYZID.Equals("")) {
                SQL.Add(" and XLXSBJFLYZ_YZID <> :pJMBGSYZID ");
                SQL.ParamByName("pJMBGSYZID").Value = sJMBGSYZID.Trim();
            }
            SQL.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The three previous IDs are looked up once per call. Each value's first '|'
                // segment is the factor ID compared against rows and added at the end; a blank
                // value disables its check.
                string sOldPFBZYZID = GetClassBasicOrderKey(sBJFLID); //旧的评分标准ID
                string sOldPFCPWJYZID = GetClassFinishedProductOrderKey(sBJFLID); //旧的评分测评文件ID
                string sOldYFYZID = GetBJFLSYYFYZID(sBJFLID); //旧的园方ID
                string OldOtherValueID = "";
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Tries codes int10Convert36(0) through int10Convert36(35) in order. A row
                    // whose TJYS is non-blank and equal to none of the 36 codes is left out of
                    // every group.
                    for (int k = 0; k <= 35; k++)
                    {
                        OldOtherValueID = int10Convert36(k);
                        // The blank check sits inside the code loop but ends it with break on the
                        // first pass, so each unconditional row is handled once.
                        if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))
                        {
                            // The unconditional group key is "sTJYSList_". GetLineYZZ strips
                            // "sTJYSList" from it, which leaves "_". Factor IDs are joined with
                            // commas, and AddQuoteItemRecord splits them again on ','.
                            if (dicTJYZList.ContainsKey("sTJYSList_"))
                            {
                                // A factor matching one of the three previous IDs is skipped here,
                                // so it appears only under its own key added after the loop.
                                if (!sOldPFBZYZID.Equals("") && sOldPFBZYZID.Split('|')[0].Trim().Equals(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim())) { } //跳过旧的评分标准
                                else if (!sOldPFCPWJYZID.Equals("") && sOldPFCPWJYZID.Split('|')[0].Trim().Equals(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim())) { }//跳过旧的评分测评文件
                                else if (!sOldYFYZID.Equals("") && sOldYFYZID.Split('|')[0].Trim().Equals(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim())) { }//跳过旧的园方ID
                                else { dicTJYZList["sTJYSList_"] = dicTJYZList["sTJYSList_"] + "," + ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim();  }
                            }
                            else
                            {
                                if (!sOldPFBZYZID.Equals("") && sOldPFBZYZID.Split('|')[0].Trim().Equals(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim())) { } //跳过旧的评分标准
                                else if (!sOldPFCPWJYZID.Equals("") && sOldPFCPWJYZID.Split('|')[0].Trim().Equals(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim())) { }//跳过旧的评分测评文件
                                else if (!sOldYFYZID.Equals("") && sOldYFYZID.Split('|')[0].Trim().Equals(ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim())) { }//跳过旧的园方ID
                                else { dicTJYZList.Add("sTJYSList_", ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim());}
                            }
                            // An unconditional row stops searching codes here, whether it was
                            // added or skipped.
                            break;
                        }
                        else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(OldOtherValueID))
                        {
                            // Conditional factors go under "sTJYSList" plus the code. The first
                            // matching row creates the key and later rows append ",ID".
                            if (dicTJYZList.ContainsKey("sTJYSList" + OldOtherValueID))
                            {
                                dicTJYZList["sTJYSList" + OldOtherValueID] = dicTJYZList["sTJYSList" + OldOtherValueID] + "," + ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim();
                            }
                            else
                            {
                                dicTJYZList.Add("sTJYSList" + OldOtherValueID, ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim());
                            }
                            // The first matching code ends the search; each factor joins at most
                            // one group.
                            break;
                        }
                    }
                }
                // These three keys are added only when the query returned rows. In GetLineYZZ they
                // strip to "PFBZ", "PFCPWJ" and "YF", which reach its default branch.
                if (!sOldPFBZYZID.Equals("")) { dicTJYZList.Add("sTJYSListPFBZ", sOldPFBZYZID.Split('|')[0]); } //加入旧的评分标准到阶梯价参数
                if (!sOldPFCPWJYZID.Equals("")) { dicTJYZList.Add("sTJYSListPFCPWJ", sOldPFCPWJYZID.Split('|')[0]); } //加入旧的评分测评文件到阶梯价参数
                if (!sOldYFYZID.Equals("")) { dicTJYZList.Add("sTJYSListYF", sOldYFYZID.Split('|')[0]); } //加入旧的园方ID到阶梯价参数                                        
            }
        }

        /// <summary>
        /// 初始化报价分类的某类条件因子(XLXSTZYZ_TJYS=sTJYS，空串为无条件因子)，因子值都为0
        /// </summary>
        /// <param name="sBJFLID">报价分类ID</param>
        /// <param name="sTJYS">条件因素</param>
        /// <returns></returns>
        public static Dictionary<string, double> InitdicYZZ(string sBJFLID, string sTJYS)
        {
            // Gives the zero-valued factor set for one condition code. GetLineYZZ uses it when a
            // line cannot be looked up, for example when the quantity is 0 for codes 2, 3 and E.
            Dictionary<string, double> dic = new Dictionary<string, double>();
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add(" SELECT XLXSBJFLYZ_YZID FROM XLXSBJFLYZ ");
            SQL.Add("  LEFT JOIN XLXSTZYZ on XLXSTZYZ_YZID = XLXSBJFLYZ_YZID and XLXSTZYZ_MXBH = 'BJD' ");
            // isnull maps a missing TJYS to a single space, and a blank sTJYS is sent as a single
            // space, so "" selects both NULL and blank codes.
            SQL.Add(" where XLXSBJFLYZ_BJFLID = :pBJFLID and isnull(XLXSTZYZ_TJYS,' ') = :pTJYS ");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            SQL.ParamByName("pTJYS").Value = sTJYS.Trim().Equals("") ? " " : sTJYS.Trim();
            DataSet ds = dberp.OpenDataSet(SQL);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // The indexer is used, so a factor ID returned more than once keeps a single 0
                // entry instead of throwing.
                dic[ds.Tables[0].Rows[i]["XLXSBJFLYZ_YZID"].ToString().Trim()] = 0;
            }
            return dic;
        }

        /// <summary>
        /// 组装头载器阶梯价的参数
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static void GetDicTJYZList(TDatabase dberp, SqlBuilder SQL, string sBJFLID, ref Dictionary<string, string> dicTJYZList)
        {
            // Same grouping with no excluded factor.
            GetDicTJYZList(dberp, SQL, sBJFLID, "", ref dicTJYZList);
        }

        /// <summary>
        /// 增加新配置的点属性值
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sBJU003"></param>
        /// <param name="dicTJYZList"></param>
        public static void AddQuoteItemRecord(TDatabase dberp, string sBJDID, string sBJFLID, string sBJU003, Dictionary<string, string> dicTJYZList, bool bInsertXLXSBJDYZZ0
            , string sBJDXHList, double minBJDXH, ref string sErrorNum)
        {
            // Applies the default filters: has table price, bought-in and not-bought-in all off,
            // VnewID 0 and no maintenance-time filter.
            AddQuoteItemRecord(dberp, sBJDID, sBJFLID, sBJU003, dicTJYZList, bInsertXLXSBJDYZZ0, sBJDXHList, minBJDXH, false, false, false, ref sErrorNum);
        }

        public static void AddQuoteItemRecord(TDatabase dberp, string sBJDID, string sBJFLID, string sBJU003, Dictionary<string, string> dicTJYZList, bool bInsertXLXSBJDYZZ0
            , string sBJDXHList, double minBJDXH, bool bYBJ, bool bWG, bool bFWG, ref string sErrorNum)
        {
            // DateTime.MinValue means "no maintenance-time filter" to the full overload, and
            // VnewID 0 means "use sBJDXHList".
            AddQuoteItemRecord(dberp, sBJDID, sBJFLID, sBJU003, dicTJYZList, bInsertXLXSBJDYZZ0, sBJDXHList, minBJDXH, 0, bYBJ, bWG, bFWG, DateTime.MinValue, ref sErrorNum);
        }

        public static void AddQuoteItemRecord(TDatabase dberp, string sBJDID, string sBJFLID, string sBJU003, Dictionary<string, string> dicTJYZList, bool bInsertXLXSBJDYZZ0
            , string sBJDXHList, double minBJDXH, int VnewID, bool bYBJ, bool bWG, bool bFWG, ref string sErrorNum)
        {
            // Passes VnewID on and leaves out the maintenance-time filter.
            AddQuoteItemRecord(dberp, sBJDID, sBJFLID, sBJU003, dicTJYZList, bInsertXLXSBJDYZZ0, sBJDXHList, minBJDXH, VnewID, bYBJ, bWG, bFWG, DateTime.MinValue,ref sErrorNum);
        }

        public static void AddQuoteItemRecord(TDatabase dberp, string sBJDID, string sBJFLID, string sBJU003, Dictionary<string, string> dicTJYZList, bool bInsertXLXSBJDYZZ0
           , string sBJDXHList, double minBJDXH, bool bYBJ, bool bWG, bool bFWG,DateTime tWHSJCondition, ref string sErrorNum)
        {
            // Passes the maintenance-time filter on with VnewID 0, so lines are chosen by
            // sBJDXHList.
            AddQuoteItemRecord(dberp, sBJDID, sBJFLID, sBJU003, dicTJYZList, bInsertXLXSBJDYZZ0, sBJDXHList, minBJDXH, 0, bYBJ, bWG, bFWG, tWHSJCondition, ref sErrorNum);
        }
            /// <summary>
        /// 增加新配置的点属性值：按 dicTJYZList 各组条件因子(sTJYSList_ 无条件，sTJYSListX 条件因素 X)，
        /// 逐行计算报价单明细的因子值，写入 XLXSBJDYZZ0(因子 BJnn 写 XLXSBJDYZZ0_YZZnn)。
        /// bInsertXLXSBJDYZZ0 为真时先给没有因子行的明细补一行。明细范围同 UpdateBJDMX：
        /// 序号 >= minBJDXH(0 不限)、VnewID>0 时按 V_BJDXH 否则按 sBJDXHList、bYBJ 有表价、bWG/bFWG 外购/非外购、tWHSJCondition 维护时间。
        /// </summary>
        public static void AddQuoteItemRecord(TDatabase dberp, string sBJDID, string sBJFLID, string sBJU003, Dictionary<string, string> dicTJYZList, bool bInsertXLXSBJDYZZ0
            , string sBJDXHList, double minBJDXH, int VnewID, bool bYBJ, bool bWG, bool bFWG, DateTime tWHSJCondition, ref string sErrorNum)
        {
            // The quote header supplies the region, ticket type, payment-term text and using-unit
            // that some condition codes need in GetLineYZZ.
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Add("select XLXSBJD_XSQYID,XLXSBJD_PJLX,XLXSBJD_FKQXNR,XLXSBJD_SYDWID from XLXSBJD where XLXSBJD_BJDID=:pBJDID");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsBJD = dberp.OpenDataSet(SQL);
            // An unknown sBJDID returns without writing anything.
            if (dsBJD.Tables[0].Rows.Count == 0) return;
            DataRow rBJD = dsBJD.Tables[0].Rows[0];

            SQL.Clear();
            // Only the columns GetLineYZZ reads, plus XH, are selected. A line added here must
            // also be read by name there.
            SQL.Add("select XLXSBJDMX_XH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJSL,XLXSBJDMX_JLDW,XLXSBJDMX_WGCPBZ");
            SQL.Add("  from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID");
            // minBJDXH is a lower bound on line number, and 0 turns the bound off.
            if (minBJDXH != 0)
            {
                SQL.Add(" and XLXSBJDMX_XH >= :minBJDXH");
                SQL.ParamByName("minBJDXH").Value = minBJDXH;
            }
            // A positive VnewID picks lines through V_BJDXH and overrides sBJDXHList; the list is
            // used only when VnewID is 0 or less.
            if (VnewID > 0)
            {
                SQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = :pID and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                SQL.ParamByName("pID").Value = VnewID;
            }
            else if (!sBJDXHList.Trim().Equals(""))
            {
                // The line list is turned into SQL by GetWhereEqual and added to the statement as
                // text.
                SQL.Add(" and " + GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            }
            // bWG and bFWG add opposite conditions, so passing both selects no lines.
            if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
            // With a time set, only lines whose maintenance time equals it exactly are updated.
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }
            // Lines are handled in ascending line number, each with its own statements.
            SQL.Add(" order by XLXSBJDMX_XH");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsMX = dberp.OpenDataSet(SQL);

            for (int i = 0; i < dsMX.Tables[0].Rows.Count; i++)
            {
                DataRow r = dsMX.Tables[0].Rows[i];
                int iXH = CMISproConvert.StrToInt(r["XLXSBJDMX_XH"].ToString().Trim());
                if (bInsertXLXSBJDYZZ0)
                {
                    SQL.Clear();
                    // The insert-if-absent form adds a line's XLXSBJDYZZ0 row only when none
                    // exists, so repeated calls do not duplicate it. With bInsertXLXSBJDYZZ0
                    // false, a line with no row gets nothing from the UPDATE below.
                    SQL.Add("insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH) select :pBJDID,:pXH where not exists(select 1 from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:pBJDID and XLXSBJDYZZ0_XH=:pXH)");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pXH").Value = iXH;
                    dberp.ExecSQL(SQL);
                }
                // A fresh dictionary per line keeps one line's values from reaching the next
                // line's update.
                Dictionary<string, double> dicYZZ = new Dictionary<string, double>();
                foreach (string sKey in dicTJYZList.Keys)
                {
                    // One lookup per group per line. The group key minus "sTJYSList" becomes the
                    // condition code GetLineYZZ switches on.
                    Dictionary<string, double> dic = GetLineYZZ(sKey.Replace("sTJYSList", ""), sBJFLID, sBJDID, sBJU003, r, rBJD);
                    foreach (string sYZID in dicTJYZList[sKey].Split(','))
                    {
                        // Only IDs listed in the group are copied, so any other factors the lookup
                        // returns are ignored. If an ID appears in two groups, the later group in
                        // enumeration order wins.
                        if (!sYZID.Trim().Equals("") && dic.ContainsKey(sYZID.Trim())) dicYZZ[sYZID.Trim()] = dic[sYZID.Trim()];
                    }
                }
                // Writes only the BJ01–BJ20 entries. Other factor IDs in dicYZZ are dropped there.
                UpdateXLXSBJDYZZ0(dberp, SQL, sBJDID, iXH, dicYZZ);
            }
        }

        /// <summary>
        /// 新增一行报价单明细的因子值：按报价分类的全部条件因子计算，重写该行的 XLXSBJDYZZ0
        /// </summary>
        public static void InsertXLXSBJDYZZ0(TDatabase dberp, SqlBuilder SQL, string sBJFLID, string sBJDID, int iXH, double fBJSL,
            string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sXSQYID, string sPJLX, string sFKQXNR, string sSYDWID,
            string sJLDW, string sBJU003, string sWGCPBZ, string sXLYSID)
        {
            // Builds one-row tables with the column names GetLineYZZ reads, so a line not yet read
            // from the database goes through the same lookup as stored lines.
            DataTable tMX = new DataTable();
            foreach (string c in new string[] { "XLXSBJDMX_XLXHID", "XLXSBJDMX_XLGGID", "XLXSBJDMX_XLBZID", "XLXSBJDMX_DYDJID", "XLXSBJDMX_XLYSID", "XLXSBJDMX_BJSL", "XLXSBJDMX_JLDW", "XLXSBJDMX_WGCPBZ" })
                tMX.Columns.Add(c);
            // The columns are untyped, so the quantity goes in as text and GetLineYZZ parses it
            // back with StrToFloat.
            DataRow r = tMX.Rows.Add(sXLXHID, sXLGGID, sXLBZID, sDYDJID, sXLYSID, fBJSL.ToString(), sJLDW, sWGCPBZ);
            DataTable tBJD = new DataTable();
            foreach (string c in new string[] { "XLXSBJD_XSQYID", "XLXSBJD_PJLX", "XLXSBJD_FKQXNR", "XLXSBJD_SYDWID" })
                tBJD.Columns.Add(c);
            DataRow rBJD = tBJD.Rows.Add(sXSQYID, sPJLX, sFKQXNR, sSYDWID);

            Dictionary<string, string> dicTJYZList = new Dictionary<string, string>();
            // The group list is rebuilt from the classification on every call, with no excluded
            // factor.
            GetDicTJYZList(dberp, SQL, sBJFLID, ref dicTJYZList);
            Dictionary<string, double> dicYZZ = new Dictionary<string, double>();
            foreach (string sKey in dicTJYZList.Keys)
            {
                Dictionary<string, double> dic = GetLineYZZ(sKey.Replace("sTJYSList", ""), sBJFLID, sBJDID, sBJU003, r, rBJD);
                // Unlike AddQuoteItemRecord, every value returned for a group is kept, not only
                // IDs listed in that group. A later group overwrites an earlier one for the same
                // ID.
                foreach (string sYZID in dic.Keys) dicYZZ[sYZID] = dic[sYZID];
            }
            SQL.Clear();
            // The old row is deleted and a bare one inserted, so any column that UpdateXLXSBJDYZZ0
            // does not set keeps whatever the insert leaves rather than an earlier value.
            SQL.Add("delete from XLXSBJDYZZ0 where XLXSBJDYZZ0_BJDID=:pBJDID and XLXSBJDYZZ0_XH=:pXH");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pXH").Value = iXH;
            dberp.ExecSQL(SQL);
            SQL.Clear();
            SQL.Add("insert into XLXSBJDYZZ0(XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH) values(:pBJDID,:pXH)");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pXH").Value = iXH;
            dberp.ExecSQL(SQL);
            // If no BJ01–BJ20 factor was found, this writes nothing and the bare row remains.
            UpdateXLXSBJDYZZ0(dberp, SQL, sBJDID, iXH, dicYZZ);
        }

        /// <summary>
        /// 把因子值写入一行 XLXSBJDYZZ0：因子 BJnn 对应列 XLXSBJDYZZ0_YZZnn(01-20)，其他因子不写
        /// </summary>
        private static void UpdateXLXSBJDYZZ0(TDatabase dberp, SqlBuilder SQL, string sBJDID, int iXH, Dictionary<string, double> dicYZZ)
        {
            Dictionary<string, double> dicCol = new Dictionary<string, double>();
            foreach (string sYZID in dicYZZ.Keys)
            {
                // The number comes from the ID with "BJ" removed. Both "BJ7" and "BJ07" give 7,
                // which maps to column "07", so the later key in enumeration order wins.
                int iCol = CMISproConvert.StrToInt(sYZID.Replace("BJ", ""));
                // An ID qualifies only if it starts with "BJ" and its number is 1 to 20. For
                // example "BJ21", or an ID that does not start with "BJ", is not written.
                if (sYZID.StartsWith("BJ") && iCol >= 1 && iCol <= 20) dicCol[iCol.ToString().PadLeft(2, '0')] = dicYZZ[sYZID];
            }
            // With no qualifying factor, no SQL is sent at all.
            if (dicCol.Count == 0) return;
            string sSet = "";
            // Builds a SET list such as "XLXSBJDYZZ0_YZZ03=:pYZZ03,XLXSBJDYZZ0_YZZ11=:pYZZ11";
            // column names come only from the two-digit numbers, and values are passed as
            // parameters.
            foreach (string sCol in dicCol.Keys) sSet = sSet + (sSet.Equals("") ? "" : ",") + "XLXSBJDYZZ0_YZZ" + sCol + "=:pYZZ" + sCol;
            SQL.Clear();
            // Updates an existing row only. The caller must insert the row first, and without one
            // no row is changed.
            SQL.Add("update XLXSBJDYZZ0 set " + sSet + " where XLXSBJDYZZ0_BJDID=:pBJDID and XLXSBJDYZZ0_XH=:pXH");
            foreach (string sCol in dicCol.Keys) SQL.ParamByName("pYZZ" + sCol).Value = dicCol[sCol];
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pXH").Value = iXH;
            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// 按条件因素 sTJYS(空/"_" 为无条件)取一行明细的因子值，调用对应的 GetBJDYZZ 取值方法
        /// </summary>
        private static Dictionary<string, double> GetLineYZZ(string sTJYS, string sBJFLID, string sBJDID, string sBJU003, DataRow r, DataRow rBJD)
        {
            string sXLXHID = r["XLXSBJDMX_XLXHID"].ToString().Trim();
            string sXLGGID = r["XLXSBJDMX_XLGGID"].ToString().Trim();
            // The standard, grade and colour IDs may hold several '|'-separated parts, and only
            // the first part is used for the lookup.
            string sXLBZID = r["XLXSBJDMX_XLBZID"].ToString().Trim().Split('|')[0].Trim();
            string sDYDJID = r["XLXSBJDMX_DYDJID"].ToString().Trim().Split('|')[0].Trim();
            string sXLYSID = r["XLXSBJDMX_XLYSID"].ToString().Trim().Split('|')[0].Trim();
            double fBJSL = CMISproConvert.StrToFloat(r["XLXSBJDMX_BJSL"].ToString().Trim());
            string sJLDW = r["XLXSBJDMX_JLDW"].ToString().Trim();
            // The result must contain the keys "ZXJM" and "XXJGID". A missing key makes the
            // indexer throw KeyNotFoundException, and this lookup runs for every condition code.
            Dictionary<string, string> dicXXJG = GetXXJGIDByXLGGID(sXLGGID, sXLXHID);
            double fZXJM = CMISproConvert.StrToFloat(dicXXJG["ZXJM"]);
            string sXXJGID = dicXXJG["XXJGID"];
            // Codes are the group suffixes from GetDicTJYZList. "_" and "" both mean
            // unconditional, and each other code maps to one lookup that takes the line and header
            // fields it needs.
            switch (sTJYS)
            {
                case "_": case "": return GetBJDYZZ0(sBJFLID, r["XLXSBJDMX_WGCPBZ"].ToString().Trim().Equals("Y"), false, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                case "1": return GetBJDYZZ1(sBJFLID, rBJD["XLXSBJD_PJLX"].ToString().Trim(), sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                // For codes 2, 3 and E a zero quantity skips the quantity-based lookup and returns
                // the zero-valued factor set for that code.
                case "2": return fBJSL == 0 ? InitdicYZZ(sBJFLID, "2") : GetBJDYZZ2(sBJFLID, sDYDJID, fBJSL, sXLXHID, sJLDW, sBJU003, sXLGGID, sXLBZID, sBJDID);
                case "3": return fBJSL == 0 ? InitdicYZZ(sBJFLID, "3") : GetBJDYZZ3(sBJFLID, fBJSL, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJLDW, sBJU003, sBJDID);
                case "4": return GetBJDYZZ4(sBJFLID, sXLXHID, sJLDW, sBJU003, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                case "5": return GetBJDYZZ5(sBJFLID, rBJD["XLXSBJD_XSQYID"].ToString().Trim(), sXLXHID, sXLBZID, sDYDJID, fZXJM, sJLDW, sBJU003, sXLGGID, sBJDID);
                case "6": return GetBJDYZZ6(sBJFLID, fBJSL, sJLDW, sBJU003, sBJDID);
                case "7": return GetBJDYZZ7(sBJFLID, sXLXHID, sDYDJID, sXXJGID, fZXJM, sJLDW, sBJU003, sXLGGID, sXLBZID, sBJDID);
                case "8": return GetBJDYZZ8(sBJFLID, rBJD["XLXSBJD_FKQXNR"].ToString().Trim(), sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                case "9": return GetBJDYZZ9(sBJFLID, sXLXHID, sDYDJID, sJLDW, sBJU003, sXLGGID, sXLBZID, sBJDID);
                case "A": return GetBJDYZZA(sBJFLID, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sJLDW, sBJU003, sBJDID);
                case "B": return GetBudgetAmountsTypeB(sBJFLID, rBJD["XLXSBJD_SYDWID"].ToString().Trim(), sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                case "C": return GetBJDYZZC(sBJDID, sBJFLID, sXLXHID, sDYDJID, fZXJM, sJLDW, sBJU003, sXLGGID, sXLBZID);
                case "D": return GetBJDYZZD(sBJFLID, sXLYSID, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                case "E": return fBJSL == 0 ? InitdicYZZ(sBJFLID, "E") : GetBJDYZZE(sBJFLID, sXLXHID, sDYDJID, fZXJM, fBJSL, sJLDW, sBJU003, sXLGGID, sXLBZID, sBJDID);
                case "F": return GetQuoteTypeFValues(sBJFLID, sXLXHID, sDYDJID, sXXJGID, fBJSL, sJLDW, sBJU003, sBJDID);
                case "G": return GetBJDYZZG(sBJFLID, sXLXHID, sDYDJID, sXXJGID, fZXJM, fBJSL, sJLDW, sBJU003, sBJDID);
                case "H": return GetBJDYZZH(sBJFLID, sXLXHID, sDYDJID, sXLYSID, fZXJM, fBJSL, sJLDW, sBJU003, sBJDID);
                case "K": return GetBJDYZZK(sBJFLID, fBJSL, sJLDW, sBJU003, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sBJDID);
                case "L": return GetBJDYZZL(sBJFLID, sXLBZID, fBJSL, sJLDW, sBJU003, sXLXHID, sXLGGID, sDYDJID, sBJDID);
                // Codes not listed above, including the PFBZ, PFCPWJ and YF suffixes, fall through
                // to InitdicYZZ with that code, which queries the classification's factors for it
                // and sets each to 0.
                default: return InitdicYZZ(sBJFLID, sTJYS);
            }
        }
    }
}
