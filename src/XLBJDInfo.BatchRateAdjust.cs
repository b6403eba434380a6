/*
 * Batch-reprices the detail rows (XLXSBJDMX) of one quote inside a single DBERP transaction.
 * BatchAdjustMaterialPriceDiffRate works in two updates. The first derives each row's amount from
 * a cost and a rate. The second snaps the unit price to the configured decimals, then rebuilds the
 * amount and both difference rates from it. BatchAdjustQuoteLimitPrice derives the unit price from
 * the row's limit price with a discount and a markup in one update. Both methods then pass the
 * same database and builder to XLBJDUtils.UpdateAutoQuotePrices, UpdateJSJGS and UpdateXLXSBJD
 * before committing; any exception rolls everything back and is reported through sErrorMsg instead
 * of being thrown.
 */
using System;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
	/// <summary>
    /// 销零销售报价单 基本信息类
	/// </summary>
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 方法部分


        /************************************************************
        * 批量调价-料价价差 (料价重新计算/报价修价差)
        * ***********************************************************/
        public static void BatchAdjustMaterialPriceDiffRate(string sBJDXHList, int VnewID, string sBJDID, string sBJFLID, double dCLCBLR, string sCLCBLX
            , string sCZLM, string sJCLLX, string sLJJCLLX, string sZDXJJCLLX, string sJYF, string sYFWLID, string sBJHYF, string sCPBJMRXSWS
            , int tmpXSWS, string sBJU002, bool bWBJ, bool bFWG, ref string sErrorMsg)
        {
            // The same database object and builder are handed to the XLBJDUtils calls below, which
            // run before CommitTrans.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sLSQL = new SqlBuilder(dberp);
            // sXJJS holds SQL expression text for the new line amount, not a value; an
            // unrecognised sLJJCLLX leaves it "0", so every amount-based column is computed from
            // zero.
            string sXJJS = "0";
            // sCZLM_ZHZ is a SQL fragment added to :pUpdCLCBLRL to form the rate r; for "GDZ" it
            // is the literal 0.0, so r equals dCLCBLR alone.
            string sCZLM_ZHZ = ""; //操作类分值
            try
            {
                // The transaction starts before any validation, so the ArgumentException thrown
                // below also lands in the catch and is rolled back.
                dberp.BeginTrans();

                if (sCLCBLX.Equals("GDZ"))
                {
                    sCZLM_ZHZ = "0.0";
                }
                else
                {
                    if (!sCZLM.Equals("LJ"))
                    {
                        // The column name is built by stripping "BJ" and splicing in the rest; the
                        // regex admits only digits, so nothing else reaches the SQL text. Example:
                        // "BJ05" gives "05" and a.XLXSBJDYZZ0_YZZ05, while "BJX" throws. Only
                        // names that match one of YZZ01–YZZ20 selected in subquery a will resolve.
                        string sYZZXH = sCZLM.Replace("BJ", "");
                        if (!Regex.IsMatch(sYZZXH, "^[0-9]+$"))
                            throw new ArgumentException("无效的操作类列名：" + sCZLM);
                        sCZLM_ZHZ = string.Format("a.XLXSBJDYZZ0_YZZ{0}", sYZZXH);
                    }
                    else
                    {
                        // With "LJ" the rate is the parameter plus the row's existing
                        // XLXSBJDMX_CLCBJCL, read as it was before this UPDATE.
                        sCZLM_ZHZ = "XLXSBJDMX_CLCBJCL";
                    }
                }

                if (sLJJCLLX.Equals("1"))
                {
                    // Mode 1 is a margin on CLCB: amount = CLCB*qty/(1-r/100). It yields 0 when r
                    // is 100, which would divide by zero, or when qty is 0. Example: cost 8, qty
                    // 10, r 20 gives 80/0.8 = 100.00.
                    sXJJS = "RoundFix(case WHEN (:pUpdCLCBLRL + " + sCZLM_ZHZ + ") = 100  OR XLXSBJDMX_BJSL=0 THEN 0 else XLXSBJDMX_CLCB*XLXSBJDMX_BJSL/(1-(:pUpdCLCBLRL + " + sCZLM_ZHZ + ")/100.0) END,2)";
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    // Mode 2 uses the same margin formula on BJDHQCLCB instead of CLCB.
                    sXJJS = "RoundFix(case WHEN (:pUpdCLCBLRL + " + sCZLM_ZHZ + ") = 100  OR XLXSBJDMX_BJSL=0 THEN 0 else XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL/(1-(:pUpdCLCBLRL + " + sCZLM_ZHZ + ")/100.0) END,2)";
                }
                else if (sLJJCLLX.Equals("3"))
                {
                    // Mode 3 is a markup: cost*qty*(1+r/100). Nothing is divided, so only qty is
                    // guarded. Example: 8*10*1.2 = 96.00.
                    sXJJS = "RoundFix(case WHEN XLXSBJDMX_BJSL=0 THEN 0 else XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL*(1+(:pUpdCLCBLRL + " + sCZLM_ZHZ + ")/100.0) END,2)";
                }
                else if (sLJJCLLX.Equals("4")) //方法4：成本*数量/(料价价差/100)
                {
                    // r = 0 is guarded because it would divide by zero. Example: 8*10/0.2 =
                    // 400.00.
                    sXJJS = "RoundFix(case WHEN (:pUpdCLCBLRL + " + sCZLM_ZHZ + ") = 0 THEN 0 else XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL/((:pUpdCLCBLRL + " + sCZLM_ZHZ + ")/100.0) END,2)";
                }
                else
                {
                    sXJJS = "0";
                }


                //初始化
                sLSQL.Add(" update XLXSBJDMX set ");
                //设置料价成本价差
                sLSQL.Add(" XLXSBJDMX_CLCBJCL = :pUpdCLCBLRL + " + sCZLM_ZHZ + ",");
                // This flag is set to 'Y' here; BatchAdjustQuoteLimitPrice sets it back to 'N'.
                sLSQL.Add(" XLXSBJDMX_CLCBJCLSDBZ='Y',");


                // sXJJS is inlined wherever the amount is needed, so the database re-evaluates it
                // per column. TZQBJJE is the new amount minus the fixed TZBJJE part.
                sLSQL.Add(" XLXSBJDMX_TZQBJJE=RoundFix(" + sXJJS + " - XLXSBJDMX_TZBJJE,2),");

                //改变单位报价
                sLSQL.Add(" XLXSBJDMX_CPBJ=case when XLXSBJDMX_BJSL = 0 then 0 else RoundFix((" + sXJJS + " - XLXSBJDMX_TZBJJE)/XLXSBJDMX_BJSL," + (CMISproConvert.StrToInt(sCPBJMRXSWS) > tmpXSWS ? CMISproConvert.StrToInt(sCPBJMRXSWS) : tmpXSWS) + " ) end, ");
                // The preceding unit price is (amount−TZBJJE)/qty, rounded to the larger of
                // sCPBJMRXSWS and tmpXSWS decimals. TZCPBJ is its percentage change against
                // TZQCPBJ, to 15 places; a zero base or zero qty gives 0.
                sLSQL.Add(" XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 or XLXSBJDMX_BJSL = 0 then 0 else 100*((" + sXJJS + " - XLXSBJDMX_TZBJJE)/XLXSBJDMX_BJSL-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),");
                // The amount written here is provisional; the second statement overwrites it from
                // the snapped unit price.
                sLSQL.Add(" XLXSBJDMX_BJJE=" + sXJJS + ",");
                sLSQL.Add("XLXSBJDMX_BJTJCZ = 'LJJCLTZ',");
                // BJLY is 'JGBHQLJ' for mode 1 and 'BJDHQLJ' for modes 2–4; any other mode leaves
                // it unchanged.
                if (sLJJCLLX.Equals("1"))
                {
                    sLSQL.Add("XLXSBJDMX_BJLY = 'JGBHQLJ',");
                }
                else if (sLJJCLLX.Equals("2") || sLJJCLLX.Equals("3") || sLJJCLLX.Equals("4"))
                {
                    sLSQL.Add("XLXSBJDMX_BJLY = 'BJDHQLJ',");
                }
                // These columns compare the amount with JGBBJ*qty and are the last SET items,
                // hence no trailing comma. Mode 1 divides by the amount: amount 100 and reference
                // 80 give 20.00, with a difference of 20.
                if (sJCLLX.Equals("1")) //利润率接受
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + sXJJS + "=0.0 then 0.0 else RoundFix(100*(" + sXJJS + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sXJJS + "),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sXJJS + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + ")  ");
                }
                else if (sJCLLX.Equals("2"))//毛利率接受
                {
                    // Mode 2 divides by the reference and subtracts the other way: reference 80,
                    // amount 100 gives −25.00.
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + sXJJS + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + sXJJS + "," + tmpXSWS + ") ");
                }
                else if (sJCLLX.Equals("3"))//加价率接受
                {
                    // Mode 3 stores reference/amount*100 and a zero difference: 80/100 gives
                    // 80.00.
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + sXJJS + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sXJJS + "),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =0  ");
                }
                else if (sJCLLX.Equals("4"))
                {
                    // Mode 4 is the markup over the reference: (100−80)/80 gives 25.00.
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sXJJS + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sXJJS + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + ") ");
                }
                else
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE=0 ");
                }
                // UPDATE … FROM a derived table joins YZZ0 rows to their detail rows so the
                // a.YZZnn column chosen above can be read per row.
                sLSQL.Add(" from ");
                sLSQL.Add(" ( ");
                sLSQL.Add(" SELECT XLXSBJDYZZ0_BJDID,XLXSBJDYZZ0_XH as XH,XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03, ");
                sLSQL.Add(" \tXLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10,  ");
                sLSQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13, ");
                sLSQL.Add(" \tXLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20  ");
                sLSQL.Add("  FROM XLXSBJDYZZ0");
                sLSQL.Add("   LEFT JOIN XLXSBJDMX ON XLXSBJDMX_BJDID = XLXSBJDYZZ0_BJDID AND XLXSBJDMX_XH = XLXSBJDYZZ0_XH ");
                sLSQL.Add("\tWHERE 1 = 1   ");
                sLSQL.Add("   and XLXSBJDMX_BJDID=XLXSBJDYZZ0_BJDID ");
                sLSQL.Add("   and XLXSBJDMX_XH=XLXSBJDYZZ0_XH ");
                sLSQL.Add("   and XLXSBJDYZZ0_BJDID=:pBJDID ");
                // Locked rows (BJSDBZ = 'Y') are excluded both here and in the outer WHERE.
                sLSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                // bWBJ keeps only rows whose JGBBJ is 0; bFWG keeps rows whose WGCPBZ is 'N' or
                // null.
                if (bWBJ)
                {
                    sLSQL.Add("   and XLXSBJDMX_JGBBJ = 0");
                }
                if (bFWG)
                {
                    sLSQL.Add("   and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N'");
                }
                sLSQL.Add(" ) a ");
                // The outer WHERE ties each target row to its row in a through XH within the same
                // quote.
                sLSQL.Add(" where XLXSBJDMX_BJDID=:pBJDID  ");
                sLSQL.Add(" and a.XH=XLXSBJDMX_XH ");
                // An empty list means every row of the quote, subject to the other filters.
                if (!sBJDXHList.Equals(""))
                    sLSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                // A positive VnewID further limits rows to those listed in V_BJDXH under that id;
                // the int is concatenated into the SQL.
                if (VnewID > 0)
                {
                    sLSQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim()
                                    + " and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                }
                sLSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                if (bWBJ)
                {
                    sLSQL.Add("   and XLXSBJDMX_JGBBJ = 0");
                }
                if (bFWG)
                {
                    sLSQL.Add("   and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N'");
                }

                // dCLCBLR feeds every occurrence of :pUpdCLCBLRL in both the rate column and the
                // sXJJS expression.
                sLSQL.ParamByName("pUpdCLCBLRL").Value = dCLCBLR;
                sLSQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(sLSQL);

                //初始化
                // 单位报价保留小数位数
                string lSXDW_S = Math.Pow(10, -1 * CMISproConvert.StrToFloat(sCPBJMRXSWS)).ToString("F9");
                // lSXDW_S is 10^−n for n = sCPBJMRXSWS, written with 9 decimals; it alone sets the
                // step, without tmpXSWS. sNZJE rounds the unit price to a multiple of that step,
                // multiplies by qty, rounds to 2 and adds TZBJJE. Example: n 2 gives
                // "0.010000000"; unit 12.34, qty 10, TZBJJE 5 gives 128.40.
                string sNZJE = String.Format(@"(RoundFix(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}*XLXSBJDMX_BJSL,2)+XLXSBJDMX_TZBJJE)", lSXDW_S);




                //刷料价之前先处理单位报价为报价模型小数位数一致
                sLSQL.Clear();
                // This runs after the first update and reads the unit price that update wrote.
                sLSQL.Add(" update XLXSBJDMX set ");
                // All of these read the unsnapped CPBJ, so each repeats the snapping instead of
                // using the value assigned here.
                sLSQL.Add(string.Format(" XLXSBJDMX_CPBJ=RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}," ,lSXDW_S));
                sLSQL.Add(string.Format(" XLXSBJDMX_TZCPBJ=case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*RoundFix((RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ,15) end," , lSXDW_S));
                // TZQBJJE becomes the snapped unit price times qty, without TZBJJE.
                sLSQL.Add(string.Format(" XLXSBJDMX_TZQBJJE=RoundFix(RoundFix(XLXSBJDMX_CPBJ/{0},0)*{0}*XLXSBJDMX_BJSL,2)," , lSXDW_S));

                //重置 一行刷一行报价
                sLSQL.Add(" XLXSBJDMX_BJXJKD = 0, XLXSBJDMX_BJXJJJ = 0, ");

                //设置资源合计
                sLSQL.Add(" XLXSBJDMX_BJJE=" + sNZJE + ",");
                // The same operation marker and BJLY rules are set again, since this statement can
                // reach the same rows independently.
                sLSQL.Add("XLXSBJDMX_BJTJCZ = 'LJJCLTZ',");
                if (sLJJCLLX.Equals("1"))
                {
                    sLSQL.Add("XLXSBJDMX_BJLY = 'JGBHQLJ',");
                }
                else if (sLJJCLLX.Equals("2") || sLJJCLLX.Equals("3") || sLJJCLLX.Equals("4"))
                {
                    sLSQL.Add("XLXSBJDMX_BJLY = 'BJDHQLJ',");
                }
                //设置客户价格差
                if (sJCLLX.Equals("1")) //利润率接受
                {
                    // Same four difference formulas as the first statement, applied to the snapped
                    // amount sNZJE; each branch ends with a comma because CLCBJCL follows.
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sNZJE + "-RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                }
                else if (sJCLLX.Equals("2"))//毛利率接受
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + sNZJE + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + sNZJE + "," + tmpXSWS + "), ");
                }
                else if (sJCLLX.Equals("3"))//加价率接受
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
                }
                else if (sJCLLX.Equals("4"))
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sNZJE + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =RoundFix(" + sNZJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)," + tmpXSWS + "), ");
                }
                else
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                }
                //设置料价差
                if (sLJJCLLX.Equals("1"))
                {
                    // The rate is recomputed from the final amount so that it agrees with the
                    // snapped price. Mode 1 with cost 80 (×qty) and amount 100 gives 20, matching
                    // the r that produced 100 before snapping.
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end");
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end");
                }
                else if (sLJJCLLX.Equals("3"))
                {
                    // Mode 3 divides by cost, the inverse of the markup: amount 96 on cost 80
                    // gives 20.
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end");
                }
                else if (sLJJCLLX.Equals("4"))  //方法4
                {
                    // Mode 4 stores cost/amount*100: 80/400 gives 20.
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end");
                }
                else
                {
                    sLSQL.Add("XLXSBJDMX_CLCBJCL=0");
                }
                // No YZZ join is needed here, so the row filters are repeated directly on
                // XLXSBJDMX.
                sLSQL.Add(" from XLXSBJDMX");
                sLSQL.Add(" where XLXSBJDMX_BJDID=:pBJDID  ");
                if (!sBJDXHList.Equals(""))
                    sLSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                if (VnewID > 0)
                {
                    sLSQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim()
                                    + " and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                }
                sLSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                if (bWBJ)
                {
                    sLSQL.Add("   and XLXSBJDMX_JGBBJ = 0");
                }
                if (bFWG)
                {
                    sLSQL.Add("   and isnull(XLXSBJDMX_WGCPBZ,'N') = 'N'");
                }

                // Only the quote id is bound, since this statement has no rate parameter.
                sLSQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(sLSQL);

                //重算折多小节关税
                XLBJDUtils.UpdateAutoQuotePrices(dberp, sLSQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, 1, false, bWBJ, false, bFWG, "");

                //重算机加关税
                XLBJDUtils.UpdateJSJGS(dberp, sLSQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, 1, false, bWBJ, false, bFWG, "");


                //单据头创建修改信息
                XLBJDUtils.UpdateXLXSBJD(dberp, sLSQL, sBJDID, sJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF, "", "", sYFWLID, sBJHYF);


                // Both updates and all three helper calls are committed together.
                dberp.CommitTrans();
            }
            catch (Exception ex)
            {
                // The error is returned, not thrown, so callers must check sErrorMsg; on success
                // it is left as passed in.
                sErrorMsg = "批量调价-料价价差率出现错误，请联系系统管理员！" + ex.Message;
                dberp.RollbackTrans();
            }
        }


        /************************************************************
        * 批量调价-报价限价
        * ***********************************************************/
        public static void BatchAdjustQuoteLimitPrice(string sBJDXHList, int VnewID, string sBJDID, string sBJFLID, string sJCLLX, string sLJJCLLX, string sZDXJJCLLX, string sJYF, string sYFWLID
            , string sBJHYF, string sCPBJBLXSWS, string sBJU002, string sJTZBJXJWF, double dKDYZ, double dJJYZ, ref string sErrorMsg)
        {
            // Same transaction pattern as the method above: one DBERP transaction, committed after
            // the helper calls or rolled back in the catch.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sLSQL = new SqlBuilder(dberp);
            try
            {
                dberp.BeginTrans();

                // The decimal count is normalised to integer text because it is formatted straight
                // into RoundFix calls.
                sCPBJBLXSWS = CMISproConvert.StrToInt(sCPBJBLXSWS).ToString();

                //初始化
                string sNZJE = "";
                string sCZLM_ZHZ = ""; //操作类分值

                // The unit price is the limit price less dKDYZ percent, plus dJJYZ. Example:
                // 50*(1−10/100)+2 = 47.
                sCZLM_ZHZ = "(XLXSBJDMX_CPBJXJ*(1-:pKDYZ/100.0)+:pJJYZ)";
                // The amount is qty times the unit price rounded to sCPBJBLXSWS decimals, plus
                // TZBJJE, rounded to 2. Example: qty 10, unit 47, TZBJJE 0 gives 470.00.
                sNZJE = string.Format(@"RoundFix(XLXSBJDMX_BJSL*RoundFix({1},{0})+XLXSBJDMX_TZBJJE,2)", sCPBJBLXSWS,sCZLM_ZHZ);



                sLSQL.Clear();
                sLSQL.Add("update XLXSBJDMX set ");
                // The discount and markup used are stored on each row.
                sLSQL.Add("     XLXSBJDMX_BJXJKD=:pKDYZ,XLXSBJDMX_BJXJJJ=:pJJYZ,    ");
                sLSQL.Add(string.Format("XLXSBJDMX_CPBJ=RoundFix(" + sCZLM_ZHZ + ",{0}),",sCPBJBLXSWS));
                // The percentage change against TZQCPBJ is 0 when that base is 0; qty is not used
                // here.
                sLSQL.Add(string.Format("XLXSBJDMX_TZCPBJ=RoundFix(case when XLXSBJDMX_TZQCPBJ=0 then 0 else 100*(RoundFix(" + sCZLM_ZHZ + ",{0})-XLXSBJDMX_TZQCPBJ)/XLXSBJDMX_TZQCPBJ end,15),", sCPBJBLXSWS));
                sLSQL.Add(string.Format("XLXSBJDMX_TZQBJJE=RoundFix(XLXSBJDMX_BJSL*RoundFix(" + sCZLM_ZHZ + ",{0}),2),", sCPBJBLXSWS));

                sLSQL.Add("XLXSBJDMX_BJJE=" + sNZJE + ",");
                // Same difference formulas as above, but JGBBJJCE is rounded to sCPBJBLXSWS
                // decimals rather than to tmpXSWS.
                if (sJCLLX.Equals("1")) //利润率接受
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                    sLSQL.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix(" + sNZJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2),{0}), ", sCPBJBLXSWS));
                }
                else if (sJCLLX.Equals("2"))//毛利率接受
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL-" + sNZJE + ")/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    sLSQL.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix(RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2)-" + sNZJE + ",{0}), ", sCPBJBLXSWS));
                }
                else if (sJCLLX.Equals("3"))//加价率接受
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE =0, ");
                }
                else if (sJCLLX.Equals("4"))
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL =case when XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sNZJE + " - XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL)/(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL),2) end,");
                    sLSQL.Add(string.Format("XLXSBJDMX_JGBBJJCE =RoundFix(" + sNZJE + " - RoundFix(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL,2),{0}), ", sCPBJBLXSWS));
                }
                else
                {
                    sLSQL.Add("XLXSBJDMX_JGBBJJCL=0,");
                    sLSQL.Add("XLXSBJDMX_JGBBJJCE=0,");
                }
                //设置料价差
                if (sLJJCLLX.Equals("1"))
                {
                    // CLCBJCL is back-computed from the new amount by mode, as in the second
                    // update of the method above.
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_CLCB*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                }
                else if (sLJJCLLX.Equals("2"))
                {
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                }
                else if (sLJJCLLX.Equals("3"))
                {
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL=0.0 then 0.0 else RoundFix(100*(" + sNZJE + "-XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL),2) end,");
                }
                else if (sLJJCLLX.Equals("4"))
                {
                    sLSQL.Add("XLXSBJDMX_CLCBJCL =case when " + sNZJE + "=0.0 then 0.0 else RoundFix(100*(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL)/(" + sNZJE + "),2) end,");
                }
                else
                {
                    sLSQL.Add("XLXSBJDMX_CLCBJCL=0,");
                }
                sLSQL.Add("XLXSBJDMX_BJTJCZ = 'BJXJ',");
                // Unlike the method above, this statement leaves the rate flag at 'N'.
                sLSQL.Add("XLXSBJDMX_CLCBJCLSDBZ='N'");
                // This is a plain UPDATE with no FROM or join; only the quote, row and lock
                // filters apply.
                sLSQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
                // The list is trimmed here, so a blank list counts as empty.
                if (!sBJDXHList.Trim().Equals(""))
                    sLSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                if (VnewID > 0)
                {
                    sLSQL.Add(" and exists(select 1 from V_BJDXH where V_BJDXH_ID = " + VnewID.ToString().Trim()
                                    + " and V_BJDXH_BJDID = XLXSBJDMX_BJDID and V_BJDXH_BJDXH = XLXSBJDMX_XH) ");
                }
                sLSQL.Add("   and XLXSBJDMX_BJSDBZ<>'Y'");
                // With "Y", only rows whose current unit price is above the limit price are
                // repriced.
                if (sJTZBJXJWF.Equals("Y"))
                    sLSQL.Add("   and (XLXSBJDMX_CPBJXJ - XLXSBJDMX_CPBJ)<0 ");
                // The same parameter values serve every occurrence in the SET clauses and in
                // sNZJE.
                sLSQL.ParamByName("pKDYZ").Value = dKDYZ;
                sLSQL.ParamByName("pJJYZ").Value = dJJYZ;
                sLSQL.ParamByName("pBJDID").Value = sBJDID;

                // The helper recalculations that follow run only after this update.
                dberp.ExecSQL(sLSQL);

                //重算折多小节关税
                XLBJDUtils.UpdateAutoQuotePrices(dberp, sLSQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, 1, false, false, false, true, "");

                //重算机加关税
                XLBJDUtils.UpdateJSJGS(dberp, sLSQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, 1, false, false, false, true, "");


                //单据头创建修改信息
                XLBJDUtils.UpdateXLXSBJD(dberp, sLSQL, sBJDID, sJCLLX, sLJJCLLX, sZDXJJCLLX, sJYF, "", "", sYFWLID, sBJHYF);


                // The update and the helper recalculations commit together.
                dberp.CommitTrans();
            }
            catch (Exception ex)
            {
                // Appending ex itself adds the exception's full ToString text, not just the
                // message as in the method above.
                sErrorMsg = "批量调价-报价限价出现错误，请联系系统管理员！" + ex;
                dberp.RollbackTrans();
            }
        }





        #endregion 方法部分
    }
}
