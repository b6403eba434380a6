/*
 * Recomputes custom prices (ZDXJ) for the detail lines of one quote from a formula stored on the
 * quote's category. UpdateMinimumPriceFormula reads the category row and clears ZDXJ on the
 * selected lines. It then rewrites the formula text into a SQL expression over line columns and
 * factor tables, and runs one set-based MERGE for the price and a second for the discount rate
 * ZDXJJCL. If either MERGE or the option read throws, it falls back to UpdateZDXJGSByLine, which
 * repeats both MERGEs one line at a time. Both methods share the caller's SqlBuilder and clear it
 * before each statement. The main method then calls UpdateYXJJCL when the category exists, and
 * UpdateCategoryDiscountSummary in every case.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 更新自定义价格数据
        /// </summary>
        /// <param name="sBJU002">sBJU002 是否空时取5</param>
        /// <param name="sBJDXHList">要更新的明细行list一直，为空时都更新</param>
        /// <param name="minBJDXH">从指定行开始更新所有行</param>
        public static void UpdateMinimumPriceFormula(TDatabase dberp, SqlBuilder SQL, String sBJDID, string sBJFLID, string sBJU002, String sBJDXHList, int minBJDXH, bool bYBJ, bool bWBJ, bool bWG, bool bFWG, String sTLcpList, DateTime tWHSJCondition)
        {
            //'计算小数位数
            Int32 iXSWS = (String.IsNullOrEmpty(sBJU002)) ? 5 : CMISproConvert.StrToInt(sBJU002);
            // Decimal places for the final ZDXJ are held to 0..8, the same ceiling as the 8-digit
            // RoundFix on the raw formula result; for example sBJU002 "12" gives 8 and "-1" gives
            // 0.
            if (iXSWS < 0)
                iXSWS = 0;
            else if (iXSWS > 8)
                iXSWS = 8;

            // These are filled only from the category row. An empty formula skips both MERGEs,
            // while the clearing update and UpdateYXJJCL still run.
            string sZDXJGS = "";
            string sZDXJJCLLX = "";
            string sMXBH = "";

            SQL.Clear();
            // Reads the category's formula (ZDXJGS), rate type (ZDXJJCLLX), MXBH and BJDHQLY; only
            // the first returned row is used.
            SQL.Add(" SELECT XLXSBJFL_ZDXJGS,XLXSBJFL_BJDHQLY,XLXSBJFL_ZDXJJCLLX,XLXSBJFL_MXBH FROM XLXSBJFL where XLXSBJFL_BJFLID = :pXLXSBJFL_BJFLID");
            SQL.ParamByName("pXLXSBJFL_BJFLID").Value = sBJFLID;
            System.Data.DataSet tmp = dberp.OpenDataSet(SQL);
            // Without a category row nothing on the lines is cleared or recalculated; only
            // UpdateCategoryDiscountSummary runs.
            if (tmp.Tables[0].Rows.Count > 0)
            {
                sZDXJGS = tmp.Tables[0].Rows[0]["XLXSBJFL_ZDXJGS"].ToString().Trim();//自定义价格公式
                sZDXJJCLLX = tmp.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLLX"].ToString().Trim();//折扣类型
                sMXBH = tmp.Tables[0].Rows[0]["XLXSBJFL_MXBH"].ToString().Trim();

                //*更新前一律先清掉自定义数据（含小数位数完善），避免公式改用BJDHQLY后，自定义价格和自定义价格驱动因子因为一直有前次值而无法变化

                SQL.Clear();
                // Only lines whose ZDXJBJDID is null or blank are cleared, and the price MERGEs
                // below use the same test; isnull maps null to a space so both count as empty.
                // With an empty formula these lines keep ZDXJ at 0.
                SQL.Add(" update XLXSBJDMX set XLXSBJDMX_ZDXJ = 0.0 where XLXSBJDMX_BJDID=:pBJDID  and isnull(XLXSBJDMX_ZDXJBJDID,' ') = ' ' ");
                // The same line filters are repeated in every statement of this method: an
                // optional line-number list (empty means all lines), a lower bound on XH (0 means
                // none), the JGBBJ and WGCPBZ flags, and an exact WHSJ match (DateTime.MinValue
                // means no filter).
                if (!sBJDXHList.Equals(""))
                {
                    SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                }

                if (minBJDXH != 0)
                {
                    SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                    SQL.ParamByName("minBJDXH").Value = minBJDXH;
                }

                // Setting both bYBJ and bWBJ, or both bWG and bFWG, adds contradictory conditions
                // and selects no lines.
                if (bYBJ)
                    SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                if (bWBJ)
                    SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                if (bWG)
                    SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                if (bFWG)
                    SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");

                if (tWHSJCondition != DateTime.MinValue)
                {
                    SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                    SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                }

                // pBJDID is bound after the text is built, and the trimmed id is used for every
                // statement.
                SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                dberp.ExecSQL(SQL);



                //*重算自定义价格及自定义价格最基础驱动因子（自定义价格折扣）
                if (!sZDXJGS.Equals(""))
                {
                    // Named inputs are first swapped for XXX0n placeholders because JGBJJ, JGBBJ,
                    // CPBJ and BJDHQCB all contain "BJ" and would otherwise be mangled by the next
                    // Replace.
                    sZDXJGS = sZDXJGS.Replace("CLCB", "XXX01").Replace("JGBJJ", "XXX02").Replace("JGBBJ", "XXX03").Replace("CPBJ", "XXX04").Replace("BJDHQCB", "XXX05");
                    // Any remaining BJ becomes a factor column of the joined XLXSBJDYZZ0 row, so
                    // BJ03 turns into tar.XLXSBJDYZZ0_YZZ03. Replace works in a single pass, so
                    // the BJ inside the inserted name is not replaced again.
                    sZDXJGS = sZDXJGS.Replace("BJ", "tar.XLXSBJDYZZ0_YZZ"); //*注意'SJ'同时含有'BJ'
                    // JZ factors are mapped only for JGE categories, matching the extra
                    // XLXSBJDJJYZ columns and join added to the MERGE source.
                    if (sMXBH.Equals("JGE"))
                    {
                        sZDXJGS = sZDXJGS.Replace("JZ", "tar.XLXSBJDJJYZ_YZZ");
                    }
                    // The category's BJDHQLY decides what CLCB reads: "1" uses the line's CLCB,
                    // anything else uses BJDHQCLCB. Worked trace: "CLCB × 1.2 + BJ03" with BJDHQLY
                    // "1" ends as "sor.XLXSBJDMX_CLCB*1.2+tar.XLXSBJDYZZ0_YZZ03" after the steps
                    // below.
                    if (tmp.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim().Equals("1"))
                    {
                        sZDXJGS = sZDXJGS.Replace("XXX01", "sor.XLXSBJDMX_CLCB");
                    }
                    else
                    {
                        sZDXJGS = sZDXJGS.Replace("XXX01", "sor.XLXSBJDMX_BJDHQCLCB");
                    }

                    sZDXJGS = sZDXJGS.Replace("XXX02", "sor.XLXSBJDMX_JGBJJ");
                    sZDXJGS = sZDXJGS.Replace("XXX03", "sor.XLXSBJDMX_JGBBJ");
                    sZDXJGS = sZDXJGS.Replace("XXX04", "sor.XLXSBJDMX_CPBJ");
                    // XXX05 and the non-"1" case of XXX01 both resolve to the same column,
                    // BJDHQCLCB.
                    sZDXJGS = sZDXJGS.Replace("XXX05", "sor.XLXSBJDMX_BJDHQCLCB");

                    // Strips spaces and turns × into *, the SQL multiplication operator.
                    sZDXJGS = sZDXJGS.Replace(" ", "");
                    sZDXJGS = sZDXJGS.Replace("×", "*");
                    // The lookarounds reject a 100 that has a letter, digit, underscore or dot
                    // next to it. So "100.00047" and "0.00100" are left alone, while "x/100"
                    // becomes "x/100.00", giving the database a decimal literal instead of an
                    // integer one.
                    sZDXJGS = Regex.Replace(sZDXJGS, @"(?<![\w.])100(?![\w.])", "100.00"); //可支持输入100.00047，0.00456%之类
                    //MATSBrel1801 RoundFix是已经小数位处理的函数
                    sZDXJGS = sZDXJGS.Replace("round", "roundFix"); //小数位数相关由workline2('zdxj',这里算完后，还要按xsws处理。

                    // The MERGE source tar carries the line's cost and price columns plus the 20
                    // YZZ factors, which the rewritten formula reads through its tar. and sor.
                    // prefixes. Left joins keep lines that have no factor row; their factors are
                    // then null.
                    SQL.Clear();
                    SQL.Add(" merge into XLXSBJDMX sor ");
                    SQL.Add(" using ("); ///tar-start
                    SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJ, ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,     ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,     ");
                    SQL.Add("   XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ");
                    if (sMXBH.Equals("JGE"))
                    {
                        String sTmp = "";
                        // Builds "XLXSBJDJJYZ_YZZ01,...,XLXSBJDJJYZ_YZZ20" with a comma after
                        // every name but the last.
                        for (int i = 1; i <= 20; i++)
                        {
                            sTmp = sTmp + "XLXSBJDJJYZ_YZZ" + (i).ToString().PadLeft(2, '0') + ((i < 20) ? "," : "");
                        }
                        SQL.Add("   ," + sTmp);
                    }
                    SQL.Add("  from XLXSBJDMX ");
                    // For JGE categories the second join supplies the XLXSBJDJJYZ factors that the
                    // rewritten JZ names read.
                    SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
                    if (sMXBH.Equals("JGE"))
                        SQL.Add("   left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID = XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH = XLXSBJDMX_XH ");
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");

                    if (!sBJDXHList.Equals(""))
                    {
                        SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                    }

                    if (minBJDXH != 0)
                    {
                        SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                        SQL.ParamByName("minBJDXH").Value = minBJDXH;
                    }
                    if (bYBJ)
                        SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                    if (bWBJ)
                        SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                    if (bWG)
                        SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                    if (bFWG)
                        SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.Add("       ) tar "); ///tar-end
                    SQL.Add(" on (  ");
                    SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
                    SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
                    SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
                    // The ON clause repeats the line filters on the target side and adds the blank
                    // ZDXJBJDID test, so a line selected in tar is updated only if it also passes
                    // these.
                    SQL.Add(" and   isnull(sor.XLXSBJDMX_ZDXJBJDID,' ') = ' '  ");

                    if (!sBJDXHList.Equals(""))
                    {
                        SQL.Add("  and " + CMISproDataBase.GetWhereEqual("sor.XLXSBJDMX_XH", sBJDXHList));
                    }

                    if (minBJDXH != 0)
                    {
                        SQL.Add("and  sor.XLXSBJDMX_XH >= :minBJDXH");
                        SQL.ParamByName("minBJDXH").Value = minBJDXH;
                    }

                    if (bYBJ)
                        SQL.Add(" and sor.XLXSBJDMX_JGBBJ<>0.0");
                    if (bWBJ)
                        SQL.Add(" and sor.XLXSBJDMX_JGBBJ=0.0");
                    if (bWG)
                        SQL.Add(" and isnull(sor.XLXSBJDMX_WGCPBZ,' ')='Y'");
                    if (bFWG)
                        SQL.Add(" and isnull(sor.XLXSBJDMX_WGCPBZ,' ')<>'Y'");

                    if (tWHSJCondition != DateTime.MinValue)
                    {
                        SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                        SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                    }
                    SQL.Add("       )  ");
                    // TZQZDXJ keeps the formula result at 8 digits, and ZDXJ applies the TZZDXJ
                    // percentage on top, then uses iXSWS digits. Example, if RoundFix rounds to
                    // the given digits: a formula value of 12.345678912 gives TZQZDXJ 12.34567891.
                    // With TZZDXJ 10 and iXSWS 5, ZDXJ is RoundFix(13.580246801,5) = 13.58025.
                    SQL.Add(" when matched then update set XLXSBJDMX_TZQZDXJ = RoundFix( ");
                    SQL.Add(sZDXJGS);
                    SQL.Add(" , 8)");
                    SQL.Add(" ,XLXSBJDMX_ZDXJ=RoundFix(RoundFix("); //修改驱动因子后，要动态看，不能直接调用里面的函数
                    SQL.Add(sZDXJGS);
                    SQL.Add(",8) *(1+XLXSBJDMX_TZZDXJ/100)," + iXSWS + ")"); //修改驱动因子后，要动态看，不能直接调用里面的函数

                    SQL.ParamByName("pBJDID").Value = sBJDID.Trim();


                    // Any exception in this block, including from the option read, sends control
                    // to the catch, which redoes both MERGEs line by line.
                    try
                    {
                        CMISproSession sessionManeger = N_MISPRO.CMISproSessionManager.GetCurrentSession();
                        int J加成小数;

                        // J加成小数 is the digit count for the discount rate. Each ratio below is
                        // rounded to J加成小数 + 2 places before being multiplied by 100, so the
                        // percentage keeps J加成小数 decimals; with 2, a ratio of 0.123456 becomes
                        // 0.1235 and yields 12.35.
                        J加成小数 = CMISproConvert.StrToInt(sessionManeger.GetOption(100860000, "BJU054"));
                        
                        // The price MERGE must run before the rate MERGE, because every rate
                        // formula reads the freshly written ZDXJ.
                        dberp.ExecSQL(SQL);

                        //*计算自定义价格驱动因子，该数值是用于审核、显示客户的折扣比率。与自定义价格公式无关，一律采用系统驱动因子BJSL/BJJE来计算自定义价格折扣
                        //'根据“自定义价格折扣类型”，用不同公式计算自定义价格驱动因子
                        SQL.Clear();
                        SQL.Add(" merge into XLXSBJDMX sor ");
                        SQL.Add(" using ("); ///tar-start
                        // ZDXJJCL is chosen by the category's ZDXJJCLLX and reads only BJSL, BJJE,
                        // ZDXJ, BJDHQCLCB and JGBBJ. Each case returns 0 when its divisor is 0,
                        // and an unknown type sets 0.
                        SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH, ");

                        // Worked values with BJSL 10, ZDXJ 9, BJJE 100 and J加成小数 2: type 1 gives
                        // 100 - 0.9*100 = 10, type 2 gives 1.1111*100 - 100 = 11.11, and type 3
                        // gives 90. Type 4 with BJDHQCLCB 6 gives 100 - 0.6667*100 = 33.33. Type 5
                        // divides by BJSL*JGBBJ*ConversionCoefficient instead.
                        if (sZDXJJCLLX.Equals("1"))
                            SQL.Add(String.Format(" case XLXSBJDMX_BJJE when 0 then 0 else 100- RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ/XLXSBJDMX_BJJE,{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));
                        else if (sZDXJJCLLX.Equals("2"))
                            SQL.Add(String.Format(" case (XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(XLXSBJDMX_BJJE/(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),{0}) *100 -100 end as ZDXJJCL ", (J加成小数 + 2).ToString())); //加成百分比
                        else if (sZDXJJCLLX.Equals("3"))
                            SQL.Add(String.Format(" case XLXSBJDMX_BJJE when 0 then 0 else  RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ/XLXSBJDMX_BJJE,{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));
                        else if (sZDXJJCLLX.Equals("4"))
                            SQL.Add(String.Format(" case (XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(XLXSBJDMX_BJDHQCLCB/XLXSBJDMX_ZDXJ,{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));
                        else if (sZDXJJCLLX.Equals("5"))
                            SQL.Add(String.Format(" case (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ/(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + "),{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));  //定液折--减价比率
                        else
                            SQL.Add(" 0 as ZDXJJCL ");
                        SQL.Add(" from XLXSBJDMX ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");

                        if (!sBJDXHList.Equals(""))
                        {
                            SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                        }

                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (bYBJ)
                            SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                        if (bWBJ)
                            SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                        if (bWG)
                            SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                        if (bFWG)
                            SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                        if (tWHSJCondition != DateTime.MinValue)
                        {
                            SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                            SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                        }

                        SQL.Add(" ) tar ");///tar-end

                        SQL.Add(" on (  ");
                        SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
                        SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
                        // Unlike the price MERGE, this ON clause has no ZDXJBJDID test, so those
                        // lines also get ZDXJJCL recomputed from the ZDXJ they already hold.
                        SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");

                        if (!sBJDXHList.Equals(""))
                        {
                            SQL.Add("  and " + CMISproDataBase.GetWhereEqual("sor.XLXSBJDMX_XH", sBJDXHList));
                        }

                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  sor.XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }

                        if (bYBJ)
                            SQL.Add(" and sor.XLXSBJDMX_JGBBJ<>0.0");
                        if (bWBJ)
                            SQL.Add(" and sor.XLXSBJDMX_JGBBJ=0.0");
                        if (bWG)
                            SQL.Add(" and isnull(sor.XLXSBJDMX_WGCPBZ,' ')='Y'");
                        if (bFWG)
                            SQL.Add(" and isnull(sor.XLXSBJDMX_WGCPBZ,' ')<>'Y'");
                        if (tWHSJCondition != DateTime.MinValue)
                        {
                            SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                            SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                        }
                        SQL.Add("       )  ");
                        SQL.Add(" when matched then update set XLXSBJDMX_ZDXJJCL = tar.ZDXJJCL ");

                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        dberp.ExecSQL(SQL);
                    }
                    catch
                    {
                        // Lists the lines that pass the same filters and retries each one
                        // separately, so one line whose formula fails does not stop the others.
                        string sXH = "";
                        SQL.Clear();
                        SQL.Add(" select XLXSBJDMX_BJDID, XLXSBJDMX_XH from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID ");
                        if (!sBJDXHList.Equals(""))
                        {
                            SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                        }

                        if (minBJDXH != 0)
                        {
                            SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                            SQL.ParamByName("minBJDXH").Value = minBJDXH;
                        }
                        if (bYBJ)
                            SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
                        if (bWBJ)
                            SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
                        if (bWG)
                            SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
                        if (bFWG)
                            SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
                        if (tWHSJCondition != DateTime.MinValue)
                        {
                            SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                            SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
                        }

                        // Lines are retried in XH order.
                        SQL.Add("   order by XLXSBJDMX_XH ");

                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        System.Data.DataSet tmpLine = dberp.OpenDataSet(SQL);
                        if (tmpLine.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < tmpLine.Tables[0].Rows.Count; i++)
                            {
                                sXH = tmpLine.Tables[0].Rows[i]["XLXSBJDMX_XH"].ToString().Trim();
                                // A failure on one line is swallowed; that line keeps whatever
                                // earlier steps left, for example ZDXJ 0 if its price MERGE
                                // failed.
                                try
                                {
                                    // sZDXJGS is passed already rewritten, and sXH, a single line
                                    // number, serves as the line list.
                                    XLBJDUtils.UpdateZDXJGSByLine(dberp, SQL, sBJDID, sZDXJGS, sZDXJJCLLX, iXSWS, sXH, sMXBH);
                                }
                                catch
                                { }
                            }
                        }//tmp.recordcount>0  
                    }//catch
                }//if (!string.IsNullOrEmpty(sZDXJGS)

                // Runs only when the category exists and after the custom prices are set;
                // sTLcpList is used only here.
                XLBJDUtils.UpdateYXJJCL(dberp, SQL, sBJDID, sBJFLID, sBJDXHList, minBJDXH, bYBJ, bWBJ, bWG, bFWG, sTLcpList, tWHSJCondition);
            }//if tmp.recordcount>0 then

            // Runs even when no category row was found.
            XLBJDUtils.UpdateCategoryDiscountSummary(dberp,SQL,sBJDID); 

        }//function

        /// <summary>
        /// Repeats the two MERGEs of UpdateMinimumPriceFormula for the lines in sXHList only, using
        /// a formula that is already rewritten. The caller's filter flags are not applied here, and
        /// exceptions are not caught, so the caller decides whether a failure is ignored.
        /// </summary>
        private static void UpdateZDXJGSByLine(TDatabase dberp, SqlBuilder SQL, String sBJDID, String sZDXJGS,string sZDXJJCLLX, int iXSWS, string sXHList, string sMXBH)
        {
            SQL.Clear();
            SQL.Add(" merge into XLXSBJDMX sor ");
            SQL.Add(" using ("); ///tar-start
            SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJ, ");
            SQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
            SQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ");
            // For JGE the source must expose the XLXSBJDJJYZ factors, because the rewritten
            // formula refers to tar.XLXSBJDJJYZ_YZZnn.
            if (sMXBH.Equals("JGE"))
            {
                String sTmp = "";
                for (int i = 1; i <= 20; i++)
                {
                    sTmp = sTmp + "XLXSBJDJJYZ_YZZ" + (i).ToString().PadLeft(2, '0') + ((i < 20) ? "," : "");
                }
                SQL.Add("   ," + sTmp);
            }
            SQL.Add("  from XLXSBJDMX ");
            SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
            if (sMXBH.Equals("JGE"))
                SQL.Add("   left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID = XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH = XLXSBJDMX_XH ");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sXHList));
            SQL.Add("       ) tar "); ///tar-end
            SQL.Add(" on (  ");
            SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
            SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
            // The blank ZDXJBJDID test limits the price update exactly as in the set-based MERGE.
            SQL.Add(" and   isnull(sor.XLXSBJDMX_ZDXJBJDID,' ')=' '  ");
            SQL.Add(" and  " + CMISproDataBase.GetWhereEqual("sor.XLXSBJDMX_XH", sXHList));
            SQL.Add("       )  ");
            SQL.Add(" when matched then update set XLXSBJDMX_TZQZDXJ = RoundFix( ");
            SQL.Add(sZDXJGS);
            SQL.Add(" , 8)");
            SQL.Add(" ,XLXSBJDMX_ZDXJ=RoundFix(RoundFix("); //修改驱动因子后，要动态看，不能直接调用里面的函数
            SQL.Add(sZDXJGS);
            SQL.Add(",8) *(1+XLXSBJDMX_TZZDXJ/100)," + iXSWS + ")"); //修改驱动因子后，要动态看，不能直接调用里面的函数

            SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
            dberp.ExecSQL(SQL);




            //*计算自定义价格驱动因子，该数值是用于审核、显示客户的折扣比率。与自定义价格公式无关，一律采用系统驱动因子BJSL/BJJE来计算自定义价格折扣
            //'根据“自定义价格折扣类型”，用不同公式计算自定义价格驱动因子
            N_MISPRO.CMISproSession sessionManeger = N_MISPRO.CMISproSessionManager.GetCurrentSession();

            // The option is read on every call, so in the fallback loop it is fetched once per
            // line.
            int J加成小数 = CMISproConvert.StrToInt(sessionManeger.GetOption(100860000, "BJU054"));

            SQL.Clear();
            SQL.Add(" merge into XLXSBJDMX sor ");
            SQL.Add(" using ("); ///tar-start
            SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH, ");

            // Uses the same type cases and J加成小数 + 2 rounding as the set-based rate MERGE.
            if (sZDXJJCLLX.Equals("1"))
                SQL.Add(String.Format(" case XLXSBJDMX_BJJE when 0 then 0 else 100- RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ/XLXSBJDMX_BJJE,{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));
            else if (sZDXJJCLLX.Equals("2"))
                SQL.Add(String.Format(" case (XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else RoundFix(XLXSBJDMX_BJJE/(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ),{0}) *100 -100 end as ZDXJJCL ", (J加成小数 + 2).ToString())); //加成百分比
            else if (sZDXJJCLLX.Equals("3"))
                SQL.Add(String.Format(" case XLXSBJDMX_BJJE when 0 then 0 else RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ/XLXSBJDMX_BJJE,{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));
            else if (sZDXJJCLLX.Equals("4"))
                SQL.Add(String.Format(" case (XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ) when 0 then 0 else 100 - RoundFix(XLXSBJDMX_BJDHQCLCB/XLXSBJDMX_ZDXJ,{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));
            else if (sZDXJJCLLX.Equals("5"))
                SQL.Add(String.Format(" case (XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + ") when 0 then 0 else RoundFix(XLXSBJDMX_BJSL*XLXSBJDMX_ZDXJ/(XLXSBJDMX_BJSL*XLXSBJDMX_JGBBJ*" + ConversionCoefficient.ToString() + "),{0}) *100 end as ZDXJJCL ", (J加成小数 + 2).ToString()));  //定液折--减价比率
            else
                SQL.Add(" 0 as ZDXJJCL ");
            SQL.Add(" from XLXSBJDMX ");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sXHList));

            SQL.Add(" ) tar ");///tar-end

            SQL.Add(" on (  ");
            SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
            SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
            // This ON clause has no ZDXJBJDID test either, matching the set-based rate MERGE.
            SQL.Add(" and  " + CMISproDataBase.GetWhereEqual("sor.XLXSBJDMX_XH", sXHList));
            SQL.Add("       )  ");
            SQL.Add(" when matched then update set XLXSBJDMX_ZDXJJCL = tar.ZDXJJCL ");

            SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
            dberp.ExecSQL(SQL);
        }
    }
}
