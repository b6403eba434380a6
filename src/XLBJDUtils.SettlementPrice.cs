/*
 * Recomputes the computed price of quote lines from a formula stored on their quote category,
 * either in the database or in memory for one line. UpdateJSJGS reads the category's formula,
 * decimal places and source flags. It zeroes the computed price on the selected lines, rewrites
 * the formula tokens into column references, and runs one MERGE that sets the price, the amount
 * and a savings rate. If that MERGE throws, it reselects the lines and calls UpdateJSJGSByLine for
 * each one. ComputeSettlementPrice pastes one line's values into the same category formula, then
 * evaluates it and rounds the result. Both methods read the same four columns of the category row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPROAS;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// The filters are applied identically to the zeroing update, the MERGE source, the MERGE
        /// ON clause and the fallback select, so all four act on the same rows. sBJDXHList limits
        /// the update to the listed line numbers, a nonzero minBJDXH sets a lower bound, and
        /// bYBJ/bWBJ and bWG/bFWG choose opposite sides of the same column. Setting both flags of a
        /// pair matches no row. A tWHSJCondition other than DateTime.MinValue also requires an
        /// equal WHSJ.
        /// </summary>
        public static void  UpdateJSJGS(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID,
            string sBJU002, string sBJDXHList, int minBJDXH, bool bYBJ, bool bWBJ, bool bWG, bool bFWG, string sTLcpList, DateTime tWHSJCondition)
        {
            //按报价分类的计算价公式更新报价明细的计算价
            int tmpXSWS = string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002);
            if (tmpXSWS < 0) { tmpXSWS = 0; } else if (tmpXSWS > 8) { tmpXSWS = 8; }
            //获取报价费率的计算公式
            string JSJGSFull = string.Empty;
            string tmpBJDMXBH = string.Empty;
            SQL.Clear();
            // If no category row is found, the method returns without touching any line, not even
            // the zeroing step.
            SQL.Add(" SELECT XLXSBJFL_JSJGS,XLXSBJFL_BJDHQLY,XLXSBJFL_MXBH,XLXSBJFL_JSJXSWS FROM XLXSBJFL where XLXSBJFL_BJFLID = :pXLXSBJFL_BJFLID");
            SQL.ParamByName("pXLXSBJFL_BJFLID").Value = sBJFLID;
            DataSet dsJSJGS = dberp.OpenDataSet(SQL);
            if (dsJSJGS.Tables[0].Rows.Count > 0)
            {
                //报价分类中设置了计算价小数位时以其为准
                int tmpTXSWS = CMISproConvert.StrToInt(dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_JSJXSWS"].ToString().Trim());
                // A nonzero category value replaces the clamped one and is not clamped itself, so
                // 10 stays 10.
                if (tmpTXSWS != 0) tmpXSWS = tmpTXSWS;  

                JSJGSFull= dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim();
                tmpBJDMXBH = dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_MXBH"].ToString().Trim();

                //预更新报价明细的计算价
                SQL.Clear();
                // Zeroing first means that lines the MERGE does not match, such as those with a
                // ZDXJBJDID or every line when the formula is empty, end with a computed price of
                // 0.
                SQL.Add(" update XLXSBJDMX set XLXSBJDMX_JSJG = 0.0 where XLXSBJDMX_BJDID=:pBJDID ");
                if (!sBJDXHList.Equals(""))
                { SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList)); }
                if (minBJDXH != 0)
                { SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH"); SQL.ParamByName("minBJDXH").Value = minBJDXH; }
                if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                if (bWBJ) SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                //批处理更新条件
                if (tWHSJCondition != DateTime.MinValue)
                {
                    SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                    SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                }

                SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                dberp.ExecSQL(SQL);

                //正式更新计算公式
                if (!JSJGSFull.Equals(""))
                {
                    // Tokens that contain "BJ" are parked as XXX01..XXX06 so the blanket "BJ"
                    // replacement below cannot break them. For example, "JGBBJ×BJ03" becomes
                    // "XXX03×BJ03", then "XXX03×tar.XLXSBJDYZZ0_YZZ03", and finally
                    // "sor.XLXSBJDMX_JGBBJ*tar.XLXSBJDYZZ0_YZZ03".
                    JSJGSFull = JSJGSFull.Replace("CLCB", "XXX01").Replace("JGBJJ", "XXX02").Replace("JGBBJ", "XXX03").Replace("CPBJ", "XXX04").Replace("ZDXJ", "XXX05")
                                .Replace("BJDHQCB","XXX06");
                    //替換掉一种中间字符"BJ"为"tar.XLXSBJDYZZ0_YZZ"
                    JSJGSFull = JSJGSFull.Replace("BJ", "tar.XLXSBJDYZZ0_YZZ");
                    if (tmpBJDMXBH.Equals("JGE"))
                    {
                        // JZnn only becomes a column reference for JGE categories, which matches
                        // the extra columns and join that are added to the MERGE source further
                        // down.
                        JSJGSFull = JSJGSFull.Replace("JZ", "tar.XLXSBJDJJYZ_YZZ");
                    }
                    //字段名称转换
                    if (dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim().Equals("1"))
                    {
                        // The placeholders are expanded only after the "BJ" replacement because
                        // the column names they expand to contain "BJ". XXX01 becomes CLCB when
                        // BJDHQLY is "1" and BJDHQCLCB otherwise, while XXX06 always becomes
                        // BJDHQCLCB.
                        JSJGSFull = JSJGSFull.Replace("XXX01", "sor.XLXSBJDMX_CLCB");
                    }
                    else
                    {
                        JSJGSFull = JSJGSFull.Replace("XXX01", "sor.XLXSBJDMX_BJDHQCLCB");
                    }
                    JSJGSFull = JSJGSFull.Replace("XXX02", "sor.XLXSBJDMX_JGBJJ");
                    JSJGSFull = JSJGSFull.Replace("XXX03", "sor.XLXSBJDMX_JGBBJ");
                    JSJGSFull = JSJGSFull.Replace("XXX04", "sor.XLXSBJDMX_CPBJ");
                    JSJGSFull = JSJGSFull.Replace("XXX05", "sor.XLXSBJDMX_ZDXJ");
                    JSJGSFull = JSJGSFull.Replace("XXX06", "sor.XLXSBJDMX_BJDHQCLCB");
                    //计算公式中的特殊符号替换为数据库能执行的写法，乘法
                    JSJGSFull = JSJGSFull.Replace(" ", "").Replace("×", "*");
                    // Only a standalone 100 is rewritten. "X/100" becomes "X/100.00", while
                    // "1000", "100.5" and "YZZ100" are left as they are.
                    JSJGSFull = Regex.Replace(JSJGSFull, @"(?<![\w.])100(?![\w.])", "100.00");
                    // Any "round" in the formula is renamed so that it calls the same RoundFix
                    // function used around the whole expression.
                    JSJGSFull = JSJGSFull.Replace("round", "roundFix");

                    SQL.Clear();
                    // The source "tar" holds each filtered line joined to its XLXSBJDYZZ0 row.
                    // Because the join is a left join, those columns are null when the row is
                    // missing. The target "sor" is the line itself.
                    SQL.Add(" merge into XLXSBJDMX sor ");
                    SQL.Add(" using (");
                    SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJ, ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,     ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,     ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ");
                    if (tmpBJDMXBH.Equals("JGE"))
                    {
                        string tmpSQL = "";
                        // This builds "XLXSBJDJJYZ_YZZ01,...,XLXSBJDJJYZ_YZZ20" with no trailing
                        // comma, so the leading comma added below completes the column list.
                        for (int i = 1; i <= 20; i++)
                        {
                            tmpSQL += "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                        }
                        SQL.Add("   ," + tmpSQL);
                    }

                    SQL.Add("  from XLXSBJDMX ");
                    SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
                    if (tmpBJDMXBH.Equals("JGE"))
                        SQL.Add("   left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID = XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH = XLXSBJDMX_XH ");
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
                    if (!sBJDXHList.Equals(""))
                    { SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList)); }
                    if (minBJDXH != 0)
                    { SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH"); SQL.ParamByName("minBJDXH").Value = minBJDXH; }
                    if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWBJ) SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                    if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                     //批处理更新条件
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.Add("       ) tar ");
                    SQL.Add(" on (  ");
                    SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
                    SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
                    SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
                    // Lines whose ZDXJBJDID is set to a non-blank value are never matched, so they
                    // keep the 0 written by the zeroing step.
                    SQL.Add(" and   isnull(sor.XLXSBJDMX_ZDXJBJDID,' ') = ' '  ");
                    if (!sBJDXHList.Equals(""))
                    { SQL.Add("  and " + CMISproDataBase.GetWhereEqual("sor.XLXSBJDMX_XH", sBJDXHList)); }
                    if (minBJDXH != 0)
                    { SQL.Add("and  sor.XLXSBJDMX_XH >= :minBJDXH"); SQL.ParamByName("minBJDXH").Value = minBJDXH; }
                    if (bYBJ) SQL.Add(" and sor.XLXSBJDMX_JGBBJ<>0.0");
                    if (bWBJ) SQL.Add(" and sor.XLXSBJDMX_JGBBJ=0.0");
                    if (bWG) SQL.Add(" and isnull(sor.XLXSBJDMX_WGCPBZ,' ')='Y'");
                    if (bFWG) SQL.Add(" and isnull(sor.XLXSBJDMX_WGCPBZ,' ')<>'Y'");
                    //批处理更新条件
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.Add("       )  ");
                    // JSJG is RoundFix(formula, places), and JSJJE rounds that same value times
                    // BJSL to 2 places. For example, a formula result of 12.345678 with 5 places
                    // gives 12.34568, and with BJSL 3 the amount is 37.03704, which becomes 37.04.
                    SQL.Add(" when matched then update set XLXSBJDMX_JSJG= RoundFix( ");
                    SQL.Add(JSJGSFull);//按小数位取整
                    SQL.Add(" ," + tmpXSWS.ToString()+" )");
                    string qh_jsjje = "RoundFix( RoundFix(" + JSJGSFull + "," + tmpXSWS.ToString() + ")*XLXSBJDMX_BJSL , 2)";
                    SQL.Add(" , XLXSBJDMX_JSJJE=" + qh_jsjje);

                    //计算节约差率-计算规则判断
                    string strSectionRule = GetBJFLXX(sBJFLID).CalcMaterialType;
                    if (strSectionRule.Equals("1"))
                    {
                        SQL.Add(string.Format(" , XLXSBJDMX_JSJJCL=case when  XLXSBJDMX_BJJE=0 then 0 else RoundFix(100*(XLXSBJDMX_BJJE-{0})/XLXSBJDMX_BJJE,2) end   ", qh_jsjje));
                    }
                    else if (strSectionRule.Equals("2"))
                    {
                        SQL.Add(string.Format(" , XLXSBJDMX_JSJJCL=case when  {0}=0 then 0 else RoundFix(100*(XLXSBJDMX_BJJE-{0})/{0},2) end   ", qh_jsjje));
                    }
                    else if (strSectionRule.Equals("3"))
                    {
                        SQL.Add(string.Format(" , XLXSBJDMX_JSJJCL=case when  XLXSBJDMX_BJJE=0 then 0 else RoundFix(100*({0})/XLXSBJDMX_BJJE,2) end   ", qh_jsjje));
                    }

                    SQL.ParamByName("pBJDID").Value = sBJDID.Trim();

                    try
                    {       //执行数据库更新
                        // Any exception from the set-based MERGE is caught here. The same filters
                        // then reselect the lines ordered by XH, and each line is passed with the
                        // already translated formula to UpdateJSJGSByLine. Per-line exceptions are
                        // discarded, so one failing line does not stop the rest.
                        dberp.ExecSQL(SQL);
                    }
                    catch
                    {   //排错容余
                        string tmpBJDMXXH = "";
                        // The builder is cleared and reused, and its parameters are set again
                        // before the select runs.
                        SQL.Clear();
                        SQL.Add(" select XLXSBJDMX_BJDID, XLXSBJDMX_XH from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID ");
                        if (!sBJDXHList.Equals(""))
                        { SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList)); }
                        if (minBJDXH != 0)
                        { SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH"); SQL.ParamByName("minBJDXH").Value = minBJDXH; }
                        if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                        if (bWBJ) SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                        if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                        if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                        //批处理更新条件
                        if (tWHSJCondition != DateTime.MinValue)
                        {
                            SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                            SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                        }
                        SQL.Add("   order by XLXSBJDMX_XH ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        DataSet tmpDS = dberp.OpenDataSet(SQL);
                        if (tmpDS.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < tmpDS.Tables[0].Rows.Count; i++)
                            {
                                tmpBJDMXXH = tmpDS.Tables[0].Rows[i]["XLXSBJDMX_XH"].ToString().Trim();
                                try
                                {
                                    UpdateJSJGSByLine(dberp, SQL, sBJDID, sBJFLID, JSJGSFull, tmpXSWS, tmpBJDMXXH, tmpBJDMXBH);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This returns sJSJ unchanged unless one of the listed fields was changed, the category
        /// row exists and its formula is non-empty. The caller's tmpXSWS applies unless the
        /// category sets nonzero decimal places. Values are pasted into the formula as text, so
        /// they must be numeric strings the evaluator can read.
        /// </summary>
        public static string ComputeSettlementPrice(string sCLCB, string sBJDHQCLCB, string sJGBJJ, string sJGBBJ, string sCPBJ, string sZDXJ,string sYZZ01, string sYZZ02, string sYZZ03, string sYZZ04, string sYZZ05,
                                      string sYZZ06, string sYZZ07, string sYZZ08, string sYZZ09, string sYZZ10, string sYZZ11, string sYZZ12, string sYZZ13, string sYZZ14, string sYZZ15,
                                      string sYZZ16, string sYZZ17, string sYZZ18, string sYZZ19, string sYZZ20, Dictionary<string, string> dicChanedField, string sJSJ, string sBJFLID, int tmpXSWS, string sUpdJJYZList)
        {
            bool bChange = false;
            // Only the keys of dicChanedField are checked, not their values, and the first match
            // is enough to trigger recalculation.
            string cannotRecalFiled = "XLXSBJDMX_CLCB,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_JGBJJ,XLXSBJDMX_JGBBJ,XLXSBJDMX_CPBJ,XLXSBJDMX_ZDXJ,TZYZ_BJ01,TZYZ_BJ02,TZYZ_BJ03,TZYZ_BJ04,TZYZ_BJ05,TZYZ_BJ06,TZYZ_BJ07,TZYZ_BJ08,TZYZ_BJ09,TZYZ_BJ10,"+
                                        "TZYZ_BJ11,TZYZ_BJ12,TZYZ_BJ13,TZYZ_BJ14,TZYZ_BJ15,TZYZ_BJ16,TZYZ_BJ17,TZYZ_BJ18,TZYZ_BJ19,TZYZ_BJ20";
            foreach (string tmpField in cannotRecalFiled.Split(','))
            {
                if (dicChanedField.ContainsKey(tmpField))
                {
                    bChange = true;
                    break;
                }
            }

            if (bChange)
            {   //重新计算计算价
                // This opens its own DBERP database and builder instead of receiving them from the
                // caller.
                TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(dberp);
                SQL.Clear();
                SQL.Add(" SELECT XLXSBJFL_JSJGS,XLXSBJFL_BJDHQLY,XLXSBJFL_MXBH,XLXSBJFL_JSJXSWS FROM XLXSBJFL where XLXSBJFL_BJFLID = :pXLXSBJFL_BJFLID");
                SQL.ParamByName("pXLXSBJFL_BJFLID").Value = sBJFLID;
                DataSet dsJSJGS = dberp.OpenDataSet(SQL);
                if (dsJSJGS.Tables[0].Rows.Count > 0)
                {
                    int qh_tmpXSWS = CMISproConvert.StrToInt(dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_JSJXSWS"].ToString().Trim());
                    if (qh_tmpXSWS != 0) tmpXSWS = qh_tmpXSWS;
                    if (dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim().Equals(""))
                    {  //没有计算公式，不计算
                    }
                    else
                    {   //有计算公式，准备计算
                        // Blank YZZ values become "0" so that the substituted formula stays a
                        // complete expression. The cost and price arguments above are substituted
                        // exactly as given.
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
                        string qh_JSJGS = dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_JSJGS"].ToString().Trim();
                        //替換材料成本
                        if (dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim().Equals("1"))
                        {
                            // Tokens are replaced directly with values. Because the values are
                            // numeric, no "BJ" is left behind for the BJnn replacements. For
                            // example, "JGBBJ×BJ02" with "10" and "1.5" becomes "10*1.5", which
                            // evaluates to 15.
                            qh_JSJGS = qh_JSJGS.Replace("CLCB", sCLCB);
                        }
                        else
                        {
                            qh_JSJGS = qh_JSJGS.Replace("CLCB", sBJDHQCLCB);
                        }
                        qh_JSJGS = qh_JSJGS.Replace("JGBJJ", sJGBJJ).Replace("JGBBJ", sJGBBJ).Replace("CPBJ", sCPBJ).Replace("ZDXJ", sZDXJ).Replace("BJDHQCB", sBJDHQCLCB);
                        //计算公式中的特殊符号替换为可计算的写法
                        qh_JSJGS = qh_JSJGS.Replace(" ", "").Replace("×", "*");
                        // Every token has two digits, so BJ01..BJ20 cannot match one another as
                        // prefixes.
                        qh_JSJGS = qh_JSJGS.Replace("BJ01", sYZZ01).Replace("BJ02", sYZZ02).Replace("BJ03", sYZZ03).Replace("BJ04", sYZZ04).Replace("BJ05", sYZZ05);
                        qh_JSJGS = qh_JSJGS.Replace("BJ06", sYZZ06).Replace("BJ07", sYZZ07).Replace("BJ08", sYZZ08).Replace("BJ09", sYZZ09).Replace("BJ10", sYZZ10);
                        qh_JSJGS = qh_JSJGS.Replace("BJ11", sYZZ11).Replace("BJ12", sYZZ12).Replace("BJ13", sYZZ13).Replace("BJ14", sYZZ14).Replace("BJ15", sYZZ15);
                        qh_JSJGS = qh_JSJGS.Replace("BJ16", sYZZ16).Replace("BJ17", sYZZ17).Replace("BJ18", sYZZ18).Replace("BJ19", sYZZ19).Replace("BJ20", sYZZ20);

                        if (dsJSJGS.Tables[0].Rows[0]["XLXSBJFL_MXBH"].ToString().Trim().Equals("JGE"))
                        {
                            // sUpdJJYZList must contain at least 20 '|'-separated values for
                            // JZ01..JZ20. Fewer values raise an exception here, because this code
                            // is outside the evaluation's try block.
                            string[] strJJYZ = sUpdJJYZList.ToString().Trim().Split('|');
                            qh_JSJGS = qh_JSJGS.Replace("JZ01", strJJYZ[0]).Replace("JZ02", strJJYZ[1]).Replace("JZ03", strJJYZ[2]).Replace("JZ04", strJJYZ[3]).Replace("JZ05", strJJYZ[4]);
                            qh_JSJGS = qh_JSJGS.Replace("JZ06", strJJYZ[5]).Replace("JZ07", strJJYZ[6]).Replace("JZ08", strJJYZ[7]).Replace("JZ09", strJJYZ[8]).Replace("JZ10", strJJYZ[9])
                                .Replace("JZ11", strJJYZ[10]).Replace("JZ12", strJJYZ[11]).Replace("JZ13", strJJYZ[12]).Replace("JZ14", strJJYZ[13]).Replace("JZ15", strJJYZ[14])
                                .Replace("JZ16", strJJYZ[15]).Replace("JZ17", strJJYZ[16]).Replace("JZ18", strJJYZ[17]).Replace("JZ19", strJJYZ[18]).Replace("JZ20", strJJYZ[19]);
                        }

                        double qh_JSJ = 0.0d;

                        gtExpression ex = new gtExpression();
                        try
                        {
                            // If evaluation fails, the result is 0, so the method returns "0"
                            // rather than the incoming sJSJ.
                            qh_JSJ = NumberUtils.RoundX(ex.Evaluate(qh_JSJGS), tmpXSWS);
                        }
                        catch
                        {
                            qh_JSJ = 0.0d;
                        }

                        // The double is turned back into text with its default ToString formatting
                        // before it is returned.
                        sJSJ = qh_JSJ.ToString().Trim();
                    }
                }
            }
            return sJSJ;
        }
    }
}
