/*
 * Recomputes the quoted prices on a structure table's detail rows (XLXSJGBMX) from their base
 * prices and the table's adjustment factor values. ApplyCostAdjustments first reads the factors
 * linked to the structure table, sorts their IDs into comma lists by condition type and passes
 * them to AddPriceFactors, which it calls before any price update is built. It then writes one
 * MERGE statement as text. With no stored formula, it folds factor groups into multiply, divide,
 * add and coefficient terms. With a stored formula, it splices that formula into the SQL. The
 * calculation mode picks the rounding, the base price's sign sets the sign of each value written,
 * and the maintainer fields are stamped in the same statement.
 */
using BraraRia.N_MISPRO.Data;
using Mac;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 线料合同-结构表材料调整
    /// </summary>
    public partial class PriceFactorList
    {
        #region ApplyCostAdjustments
        /// <summary>
        /// 调整结构表材料，材料理论方法调整
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="sMXBH">模型编号</param>
        /// <param name="sJGBID">结构表ID</param>
        /// <param name="bInsertXLXSJGBYZZ0">插入或更新结构表</param>
        /// <param name="sJGCZBID">价格成本ID</param>
        /// <param name="sJGCZBBBID">价格成本版本ID</param>
        /// <param name="iXSWS">小数位数</param>
        /// <param name="sJSBLFS">计算方式</param>
        /// <param name="sWHRID">维护人ID</param>
        /// <param name="sWHR">维护人</param>
        /// <param name="maxXH">最大序号</param>
        public static void ApplyCostAdjustments(TDatabase dberp, string sMXBH, string sJGBID, bool bInsertXLXSJGBYZZ0, string sJGCZBID, string sJGCZBBBID, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, double maxXH)
        {
            #region BEGIN:获取重量计算公式
            // One SqlBuilder serves both the factor query and the later MERGE. Each use starts
            // with Clear, so the MERGE is assembled from an empty text and does not extend the
            // query above.
            SqlBuilder sqln = new SqlBuilder(dberp);
            sqln.Clear();
            // Each row is one factor attached to the structure table. It carries the factor's
            // method code (JJFS), its grouping key (TJYZID), its condition type (TJYS) and the
            // table's formula (JSGS). The formula comes from the structure table join, so every
            // row of one call holds the same formula value.
            sqln.Add("select XLXSJGBYZ_YZID,XLXSTZYZ_JJFS,XLXSTZYZ_TJYZID,XLXSTZYZ_TJYS,XLXSJGB_JSGS ");
            sqln.Add(" from XLXSJGBYZ");
            sqln.Add(" left join XLXSJGB on XLXSJGB_JGBID = XLXSJGBYZ_JGBID ");
            // Settings are joined only under the literal model code 'JZJ', not under sMXBH. A
            // factor with no setting there gets nulls for JJFS, TJYZID and TJYS. Those nulls read
            // back through ToString as empty strings, which the branches below treat like any
            // other empty value.
            sqln.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=XLXSJGBYZ_YZID");
            // The structure table ID is bound as the parameter :pJGBID and is not concatenated
            // into the query text.
            sqln.Add(" where XLXSJGBYZ_JGBID=:pJGBID");
            // Sorting by TJYZID first puts all factors of one group next to each other. Both group
            // walks below depend on this, because they close a group as soon as TJYZID changes. If
            // a group's rows were split apart, the walk would emit that group twice. XSXH and then
            // YZID fix the order inside a group, and that order sets the order of the summed
            // columns.
            sqln.Add(" order by XLXSTZYZ_TJYZID,XLXSTZYZ_XSXH,XLXSJGBYZ_YZID");
            sqln.ParamByName("pJGBID").Value = sJGBID;
            // Only the first table of the returned DataSet is read, both here and in every later
            // step that walks these rows.
            DataSet ds = dberp.OpenDataSet(sqln);
            // With at least one factor row, the method sorts the factors, calls AddPriceFactors
            // and then runs one of the two MERGE paths. With none, it only calls AddPriceFactors
            // with empty lists, and no price is changed.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The formula is read from the first row only. A blank formula after trimming
                // selects the grouped-factor path, and any other text selects the stored-formula
                // path.
                string sJGSS = ds.Tables[0].Rows[0]["XLXSJGB_JSGS"].ToString().Trim();
                // Seven comma-separated lists of factor IDs, one per condition type, are filled
                // from TJYS below. Their only use in this method is to be handed to
                // AddPriceFactors.
                string sconJDYZ = "";//乘的条件
                string sconKDYZ = "";//除的条件
                string sconJJYZ = "";//加的条件
                string sconSUBYZ = "";//系数减的条件
                string sconXSADDYZ = "";//系数加的条件
                string sconMINUSYZ = "";//乘法条件相反时使用
                string sconXSMINUSYZ = "";//系数加条件相反时使用

                // Each factor is sorted by TJYS. Empty goes to sconJDYZ, '1' to sconKDYZ, '3' to
                // sconJJYZ, '4' to sconXSADDYZ, '5' to sconMINUSYZ, '8' to sconXSMINUSYZ and '9'
                // to sconSUBYZ. Any other value puts the factor in no list. A factor without a
                // 'JZJ' setting reads as empty and lands in sconJDYZ. Example: rows (JZ01, ''),
                // (JZ02, '3') and (JZ03, '7') give sconJDYZ 'JZ01,' and sconJJYZ 'JZ02,', and
                // leave JZ03 out.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    
                    // TJYS is compared as trimmed text, so a value stored as ' 1 ' is treated as
                    // '1'. The factor ID is also trimmed before it is appended.
                    if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))
                    {
                        sconJDYZ = sconJDYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("1"))
                    {
                        sconKDYZ = sconKDYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("3"))
                    {
                        sconJJYZ = sconJJYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("4"))
                    {
                        sconXSADDYZ = sconXSADDYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("5"))
                    {
                        sconMINUSYZ = sconMINUSYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("8"))
                    {
                        sconXSMINUSYZ = sconXSMINUSYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (ds.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("9"))
                    {
                        sconSUBYZ = sconSUBYZ + ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                }

                // Each list gets a comma after every ID, so one trailing comma is removed here. An
                // empty list stays empty. Example: 'JZ01,JZ04,' becomes 'JZ01,JZ04'.
                sconJDYZ = sconJDYZ.TrimEnd(',');
                sconKDYZ = sconKDYZ.TrimEnd(',');
                sconJJYZ = sconJJYZ.TrimEnd(',');
                sconXSADDYZ = sconXSADDYZ.TrimEnd(',');
                sconMINUSYZ = sconMINUSYZ.TrimEnd(',');
                sconXSMINUSYZ = sconXSMINUSYZ.TrimEnd(',');
                sconSUBYZ = sconSUBYZ.TrimEnd(',');

                MacLog.TraceFormat("AddXLXSJGBYZZ0-Begin");
                // This call comes before either MERGE is built and run, so any rows it writes are
                // already in place when the MERGE reads XLXSJGBYZZ0 for this table. The insert
                // flag is passed through as the caller gave it, while the no-factor path at the
                // end forces it to true.
                AddPriceFactors(dberp, sMXBH, sJGBID, sconJDYZ, sconKDYZ, sconJJYZ, sconXSADDYZ, sconMINUSYZ, sconXSMINUSYZ, sconSUBYZ, bInsertXLXSJGBYZZ0, sJGCZBID, sJGCZBBBID, maxXH);
                MacLog.TraceFormat("AddXLXSJGBYZZ0-End");
                //调整结构表材料，材料理论方法调整
                #region VARIABLE 专线参数
                string sconJDYZzdz = "1";//专用值计算公式字段
                // These four expressions start neutral: the multiply, divide and coefficient
                // factors start at 1 and the add-on starts at 0. A method with no group therefore
                // leaves its factor at 1 or 0 in the price formulas.
                string sconKDYZzdz = "1";//专用值计算公式字段
                string sconJJYZzdz = "0";//专用值计算公式字段
                string sconXSJSYZzdz = "1";//专用值计算公式字段
                #endregion


                // Blank formula: the combined factors are built from the factor groups. Each group
                // whose method code is JD, KD, JJ or SX appends one term to that method's
                // expression. Groups with any other code append nothing, and the reassignments
                // just below restore the neutral starting values.
                if (sJGSS.Trim().Equals(""))
                {
                    sconJDYZzdz = "1";
                    sconKDYZzdz = "1";
                    sconJJYZzdz = "0";
                    sconXSJSYZzdz = "1";

                    // The walk starts with the first row's group and method. Each time TJYZID
                    // changes, the finished group's term is appended and the new row's group
                    // becomes current. This yields one term per group rather than one per factor;
                    // the factor values within a group are summed later inside the SQL.
                    string currentGLYZID = ds.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    string currentJJFS = ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    // Starting at index 1 is correct because row 0 has already been taken as the
                    // current group.
                    int i = 1;
                    for (; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // A group boundary has been reached, since this row's TJYZID differs from
                        // the current group's. The current group's term is written before moving
                        // on. Rows of the same group pass through this loop without effect.
                        if (!currentGLYZID.Equals(ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            //系数先乘后除，再加，再乘，再减
                            if (currentJJFS.Equals(("JD")))
                            {
                                // A JD term multiplies by one plus the percentage. Example:
                                // JDYZZ_A = 10 gives 1*(1+10/100.0) = 1.1. With a second JD group
                                // B at 5, the expression becomes
                                // 1*(1+JDYZZ_A/100.0)*(1+JDYZZ_B/100.0) = 1.155. The JDYZZ_ names
                                // are the column aliases that the inner select emits for each
                                // group.
                                sconJDYZzdz = sconJDYZzdz + "*(1+JDYZZ_" + currentGLYZID + "/100.0)";
                            }
                            else if (currentJJFS.Equals(("KD")))
                            {
                                // A KD term divides by one minus the percentage, so 20 gives
                                // 1/(1-0.2) = 1.25. Two KD groups at 20 and 10 give 1.25/0.9 ≈
                                // 1.389. A value of 100 makes the divisor zero inside the SQL.
                                sconKDYZzdz = sconKDYZzdz + "/(1-KDYZZ_" + currentGLYZID + "/100.0)";
                            }
                            else if (currentJJFS.Equals(("JJ")))
                            {
                                // A JJ term is a plain amount added to the running sum. Groups A
                                // at 3 and B at 2 give 0+3+2 = 5. The update uses this total as an
                                // add-on to the base price, not as a factor.
                                sconJJYZzdz = sconJJYZzdz + "+JJYZZ_" + currentGLYZID;
                            }
                            else if (currentJJFS.Equals(("SX")))
                            {
                                // An SX term depends on the sign of its value. For 5 it gives
                                // 1/(1-0.05) ≈ 1.0526, and for -5 it gives 1+(-0.05) = 0.95. The
                                // group's alias appears three times in the CASE, so all three must
                                // match the SXYZZ_ alias the inner select emits.
                                sconXSJSYZzdz = sconXSJSYZzdz + "*(case when SXYZZ_" + currentGLYZID + ">=0 then 1/(1-SXYZZ_" + currentGLYZID + "/100.0) else (1+SXYZZ_" + currentGLYZID + "/100.0) end)";
                            }

                            // The row that opened the new group becomes the current group and
                            // method. The next boundary, or the step after the loop, writes this
                            // group's term.
                            currentGLYZID = ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            currentJJFS = ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                        }
                    }

                    // The last group has no following row to trigger the boundary check, so its
                    // term is appended here. Without this step the final group would contribute
                    // nothing. When there is only one group, this is the only term written.
                    if (currentJJFS.Equals(("JD")))
                    {
                        sconJDYZzdz = sconJDYZzdz + "*(1+JDYZZ_" + currentGLYZID + "/100.0)";
                    }
                    else if (currentJJFS.Equals(("KD")))
                    {
                        sconKDYZzdz = sconKDYZzdz + "/(1-KDYZZ_" + currentGLYZID + "/100.0)";
                    }
                    else if (currentJJFS.Equals(("JJ")))
                    {
                        sconJJYZzdz = sconJJYZzdz + "+JJYZZ_" + currentGLYZID;
                    }
                    else if (currentJJFS.Equals(("SX")))
                    {
                        sconXSJSYZzdz = sconXSJSYZzdz + "*(case when SXYZZ_" + currentGLYZID + ">=0 then 1/(1-SXYZZ_" + currentGLYZID + "/100.0) else (1+SXYZZ_" + currentGLYZID + "/100.0) end)";
                    }
                    // Both dictionaries are used only through their keys and their counts. If
                    // either one has entries, the JSYCBZ flag column is added, and every price
                    // assignment switches to the flagged form.
                    Dictionary<string, string> lstJZBTBFQCHSFS = XLBJDInfo.GetMainPriceItems(sJGBID);
                    Dictionary<string, string> lstJZBFGQCHSFS = XLBJDInfo.GetNonStandardPriceItems(sJGBID);

                    // The MERGE has three parts. The inner select (a) sums factor values per group
                    // from XLXSJGBYZZ0. The outer select (sor) turns those sums into the four
                    // combined factors JDYZZ, KDYZZ, JJYZZ and SXYZZ. The update then writes four
                    // price fields on each matching detail row.
                    sqln.Clear();
                    sqln.Add(" merge into XLXSJGBMX tar ");
                    sqln.Add(" using (  ");
                    // The expressions built above are spliced in as column text and refer to
                    // aliases such as JDYZZ_A. Each alias exists only if the inner select emits
                    // the same method prefix and group ID, which the second group walk provides.
                    sqln.Add("select JGBID,XH," + sconJDYZzdz + " as JDYZZ," + sconKDYZzdz + " as KDYZZ," + sconJJYZzdz + " as JJYZZ," + sconXSJSYZzdz + " as SXYZZ");
                    // JSYCBZ is selected out of the inner query only under the same condition that
                    // later makes the update test JSYCBZ. The column and its use therefore always
                    // appear together.
                    if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                        sqln.Add(",JSYCBZ");
                    sqln.Add(" from ");
                    sqln.Add("(");
                    sqln.Add(" select XLXSJGBYZZ0_JGBID as JGBID,XLXSJGBYZZ0_XH as XH,");
                    if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                    {
                        // JSYCBZ is a one-character flag per row. SQL takes the first WHEN that
                        // matches, so main items, which test for 0, are checked before
                        // non-standard items, which test for -9999. A row that matches neither
                        // gets 'S'.
                        sqln.Add(" case ");
                        if (lstJZBTBFQCHSFS.Count > 0)
                        {
                            foreach (string sKey in lstJZBTBFQCHSFS.Keys)
                            {
                                string sFZ = sKey;
                                // Removing 'JZ' from the key gives the factor column suffix, and
                                // the key's fourth character becomes the flag. Example: key 'JZ01'
                                // tests XLXSJGBYZZ0_YZZ01 = 0 and yields '1'. A key shorter than
                                // four characters makes Substring throw
                                // ArgumentOutOfRangeException before any SQL runs.
                                sqln.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + sFZ.Replace("JZ", "") + " = 0 then '{0}' ", sFZ.Substring(3, 1)));
                            }
                        }
                        if (lstJZBFGQCHSFS.Count > 0)
                        {
                            foreach (string sKey in lstJZBFGQCHSFS.Keys)
                            {
                                string sFZ = sKey;
                                // This has the same shape as the main-item WHEN, but a row is
                                // flagged when the factor column holds -9999 instead of 0.
                                sqln.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + sFZ.Replace("JZ", "") + " = -9999 then '{0}' ", sFZ.Substring(3, 1)));
                            }
                        }
                        sqln.Add(" else 'S' ");
                        sqln.Add(" end as JSYCBZ, ");
                    }

                    // One parenthesised sum is emitted per group. Factors of the same group are
                    // added together, and the sum is aliased with the group's method prefix and
                    // TJYZID. Example: rows (A, JZ01), (A, JZ02) and (B, JZ03), with A as JD and B
                    // as KD, give (XLXSJGBYZZ0_YZZ01+XLXSJGBYZZ0_YZZ02) as
                    // JDYZZ_A,(XLXSJGBYZZ0_YZZ03) as KDYZZ_B.
                    sqln.Add(" (");
                    sqln.Add(string.Format("XLXSJGBYZZ0_YZZ{0}", ds.Tables[0].Rows[0]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                    // The walk starts again from the first row, in the same order as the term walk
                    // above. This keeps the aliases produced here in line with the names already
                    // written into the factor expressions.
                    currentGLYZID = ds.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    currentJJFS = ds.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    i = 1;
                    for (; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // Same group as before: the factor's column is added inside the open
                        // parenthesis.
                        if (currentGLYZID.Equals(ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            sqln.Add(string.Format("+XLXSJGBYZZ0_YZZ{0}", ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                        }
                        else
                        {
                            // A method code other than JD, KD, JJ or SX gets a QTYZZ_ alias. No
                            // factor expression names that prefix, so such a group's sum is
                            // selected but never reaches a price.
                            if (currentJJFS.Equals(("JD")))
                                sqln.Add(") as JDYZZ_" + currentGLYZID);
                            else if (currentJJFS.Equals(("KD")))
                                sqln.Add(") as KDYZZ_" + currentGLYZID);
                            else if (currentJJFS.Equals(("JJ")))
                                sqln.Add(") as JJYZZ_" + currentGLYZID);
                            else if (currentJJFS.Equals(("SX")))
                                sqln.Add(") as SXYZZ_" + currentGLYZID);
                            else
                                sqln.Add(") as QTYZZ_" + currentGLYZID);

                            // The new group becomes current. It opens its own parenthesis after a
                            // comma, starting with the factor on this row.
                            currentGLYZID = ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            currentJJFS = ds.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();

                            sqln.Add(",(");
                            sqln.Add(string.Format("XLXSJGBYZZ0_YZZ{0}", ds.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                        }
                    }
                    // The loop leaves the final group's parenthesis open, so it is closed and
                    // aliased here. With a single group, this is the only alias written.
                    if (currentJJFS.Equals(("JD")))
                        sqln.Add(") as JDYZZ_" + currentGLYZID);
                    else if (currentJJFS.Equals(("KD")))
                        sqln.Add(") as KDYZZ_" + currentGLYZID);
                    else if (currentJJFS.Equals(("JJ")))
                        sqln.Add(") as JJYZZ_" + currentGLYZID);
                    else if (currentJJFS.Equals(("SX")))
                        sqln.Add(") as SXYZZ_" + currentGLYZID);
                    else
                        sqln.Add(") as QTYZZ_" + currentGLYZID);
                    sqln.Add(" from XLXSJGBYZZ0");
                    // When a cost table ID is given, each factor row is joined to its detail row
                    // and then to the material list by model, spec, standard and voltage IDs. The
                    // WHERE clause then requires the list entry's cost table and version. Because
                    // those conditions sit in WHERE, rows without a matching list entry are
                    // dropped despite the left joins.
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        sqln.Add(" left join XLXSJGBMX on XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=XLXSJGBYZZ0_XH");
                        sqln.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    }
                    sqln.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        sqln.Add(" and XLXSCLQD_JGCZBID = :pJGCZBID");
                        sqln.Add(" and XLXSCLQD_JGCZBBBID = :pJGCZBBBID");
                        // Both IDs are trimmed before binding, as the emptiness test above also
                        // trims the cost table ID.
                        sqln.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                        sqln.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                    }

                    // A maxXH of 0 lets every row of the table through. Any other value limits the
                    // update to rows with XH above it. Example: maxXH 20 updates XH 21 and up and
                    // leaves rows 1 to 20 as they were.
                    if (maxXH != 0)
                    {
                        sqln.Add(" and XLXSJGBYZZ0_XH > :pmaxXH");
                        sqln.ParamByName("pmaxXH").Value = maxXH;
                    }
                    sqln.Add(" ) a");
                    sqln.Add(" )  sor ");
                    sqln.Add(" on( ");
                    // A detail row is updated only if it belongs to this structure table, has the
                    // same XH as a source row and has SYXH 0. Detail rows with any other SYXH keep
                    // their prices. The MERGE has no WHEN NOT MATCHED clause, so it inserts
                    // nothing.
                    sqln.Add(" XLXSJGBMX_JGBID=:pJGBID ");
                    sqln.Add(" and XLXSJGBMX_JGBID=sor.JGBID ");
                    sqln.Add(" and XLXSJGBMX_XH=XH ");
                    sqln.Add(" and XLXSJGBMX_SYXH=0 ");
                    sqln.Add(" ) ");
                    sqln.Add(" when matched then update set ");

                    #region 结构表单顶充值计算方式
                    // Modes C1 and C2 round prices up to iXSWS decimal places. The value is scaled
                    // by 10^iXSWS, passed to RoundFix with 8, raised with CEILING and scaled back.
                    // Example: iXSWS 2 and a computed 12.3412 give 1234.12, CEILING 1235, then
                    // 12.35.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                    {
                        // JJFirst_JGBYZ sets where the add-on goes. When it is true, JJYZZ is
                        // added to the base price before the factors multiply it. Otherwise the
                        // product is formed first and JJYZZ is added after. Example: base 100,
                        // JJYZZ 5 and JDYZZ 1.1 give (100+5)*1.1 = 115.5 versus 100*1.1+5 = 115.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            // Flagged form: rows with JSYCBZ 'S' get the normal signed value. Any
                            // other flag gives ABS of the value times -1, so the result is zero or
                            // negative whatever the base price's sign. Example: a base of 50 that
                            // computes to 60 is written as -60 on a flagged row.
                            if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                            {
                                sqln.Add("XLXSJGBMX_WSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // The price is computed from the base price's magnitude, and the
                                // trailing CASE then multiplies by -1, 0 or 1 according to the
                                // original sign. A base of -80 is computed on 80 and written as
                                // negative. A base of 0 writes 0 even when JJYZZ is not zero. A
                                // null factor counts as 1 and a null add-on as 0.
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");
                                // HSBJ applies the same flagged round-up rule as WSBJ, but
                                // computes from HSJJ and takes its sign from HSJJ.
                                sqln.Add("XLXSJGBMX_HSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                // The BJM fields start from the JJM prices, are passed to RoundFix
                                // with 6 places and are not rounded up. The add-on is scaled by
                                // unit: Km or 千米 multiplies JJYZZ by 0.001, M or 米 by 1, and any
                                // other unit by 0. Example: JJYZZ 5 adds 0.005 for Km, 5 for M and
                                // nothing for a unit such as kg.
                                sqln.Add("XLXSJGBMX_WSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // Unflagged form, used when neither item list has entries. Each
                                // price gets the round-up and the sign CASE directly, with no
                                // JSYCBZ test. Each assignment ends with a comma so that the next
                                // one, or the maintainer fields, can follow.
                                sqln.Add(string.Format("XLXSJGBMX_WSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sqln.Add(string.Format("XLXSJGBMX_HSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                                sqln.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sqln.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                        else 
                        {
                            // Multiply-first order: the factors scale the base magnitude and JJYZZ
                            // is added afterwards. The add-on still sits inside the scaling and
                            // CEILING, so it is rounded up together with the product.
                            if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                            {
                                sqln.Add("XLXSJGBMX_WSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // Example with iXSWS 2, base 100, JDYZZ 1.1, KDYZZ 1.25, SXYZZ 1
                                // and JJYZZ 0.333: the steps are 137.5 + 0.333 = 137.833, then
                                // 13783.3, then CEILING 13784, giving 137.84.
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_WSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // BJM fields in multiply-first order: the unit-scaled add-on is
                                // added after the factors, with the same scaling by unit as in the
                                // add-first branch.
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // The unflagged multiply-first form writes the same values as the
                                // 'S' rows of the flagged form above.
                                sqln.Add(string.Format("XLXSJGBMX_WSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sqln.Add(string.Format("XLXSJGBMX_HSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},{1}))/{0}", Math.Pow(10, iXSWS), 8));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                                sqln.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sqln.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                    }
                    #endregion
                    #region 百万装置单顶充值计算方式
                    else if (sJSBLFS.Equals("C3"))
                    {
                        // Mode C3 rounds up to a multiple of ten. The value is passed to RoundFix
                        // with iXSWS places, divided by 10, raised with CEILING and multiplied
                        // back. Example: 123.4 gives 12.34, CEILING 13, then 130, while exactly
                        // 120 stays 120.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                            {
                                sqln.Add("XLXSJGBMX_WSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // Here iXSWS is only the RoundFix precision, and the round-up step
                                // is fixed at ten whatever iXSWS is. The sign CASE applies
                                // afterwards, so a base of -123.4 is written as -130.
                                sqln.Add(string.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add(string.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_WSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // Under C3 the BJM fields are not rounded to tens; they use the
                                // same 6-place RoundFix and unit-scaled add-on as the other modes.
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // Unflagged C3 form with the same multiple-of-ten rule on WSBJ and
                                // HSBJ.
                                sqln.Add(string.Format("XLXSJGBMX_WSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sqln.Add(string.Format("XLXSJGBMX_HSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                                sqln.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sqln.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                        else 
                        {                            
                            // Multiply-first order under C3: the base magnitude times the factors,
                            // plus JJYZZ, is passed to RoundFix with iXSWS places and then rounded
                            // up to a multiple of ten.
                            if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                            {
                                sqln.Add("XLXSJGBMX_WSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // Example: base 100, JDYZZ 1.1 and JJYZZ 3 give 113, which becomes
                                // 11.3, then CEILING 12, then 120.
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_HSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_WSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // The unflagged multiply-first C3 form writes the same values as
                                // the 'S' rows of the flagged form above.
                                sqln.Add(string.Format("XLXSJGBMX_WSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sqln.Add(string.Format("XLXSJGBMX_HSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                                sqln.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sqln.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                            
                        }
                    }
                    #endregion
                    #region 默认充值计算方式
                    else
                    {
                        // Any other mode, including an empty one, passes prices to RoundFix with
                        // iXSWS places. There is no CEILING step, so values are not forced upward.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                            {
                                sqln.Add("XLXSJGBMX_WSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // iXSWS is formatted straight into the RoundFix call as the
                                // precision. Example: iXSWS 3 produces RoundFix(...,3).
                                sqln.Add(string.Format("RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_HSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add(string.Format("RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end , ");

                                sqln.Add("XLXSJGBMX_WSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sqln.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // Unflagged default form: each assignment, with its sign CASE and
                                // trailing comma, is added as a single piece of text.
                                sqln.Add(string.Format("XLXSJGBMX_WSBJ=RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0}) * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,", iXSWS));
                                sqln.Add(string.Format("XLXSJGBMX_HSBJ=RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0}) * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,", iXSWS));

                                sqln.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sqln.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                        else 
                        {                            
                            if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                            {
                                sqln.Add("XLXSJGBMX_WSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                // In this multiply-first default form the whole sum sits directly
                                // in RoundFix's first argument, so JJYZZ is still added after the
                                // factors and before rounding.
                                sqln.Add(string.Format("RoundFix(abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("RoundFix(abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_HSBJ=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add(string.Format("RoundFix(abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add(string.Format("RoundFix(abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0})", iXSWS));
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sqln.Add(" )*-1  end ,");

                                sqln.Add("XLXSJGBMX_WSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" )*-1  end ,");
                                sqln.Add("XLXSJGBMX_HSBJM=");
                                sqln.Add(" case when JSYCBZ='S' then ");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sqln.Add("else ABS(");
                                sqln.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6) ");
                                sqln.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // The unflagged multiply-first default form writes the same values
                                // as the 'S' rows of the flagged form above.
                                sqln.Add(string.Format("XLXSJGBMX_WSBJ=RoundFix(abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0}) * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,", iXSWS));
                                sqln.Add(string.Format("XLXSJGBMX_HSBJ=RoundFix(abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0}) * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,", iXSWS));

                                sqln.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sqln.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ case when XLXSJGBMX_JLDW in ('Km','千米') then 0.001 when XLXSJGBMX_JLDW in ('M','米') then 1 else 0 end * isnull(JJYZZ,0)),6)");
                                sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                    }
                    #endregion
                    // Every update branch ends its last price assignment with a comma, so the
                    // maintainer fields can follow as the final SET items.
                    sqln.Add("       XLXSJGBMX_WHR=:pWHR, ");
                    sqln.Add("       XLXSJGBMX_WHRID=:pWHRID, ");
                    sqln.Add("       XLXSJGBMX_WHSJ=:pWHSJ ");
                    // Values are bound after the text is complete. :pJGBID appears in the optional
                    // join, the WHERE clause and the ON clause, and each occurrence is bound to
                    // this value.
                    sqln.ParamByName("pJGBID").Value = sJGBID;
                    sqln.ParamByName("pWHR").Value = sWHR;
                    sqln.ParamByName("pWHRID").Value = sWHRID;
                    // WHSJ receives the current local time as text, formatted by the current
                    // culture's date and time pattern.
                    sqln.ParamByName("pWHSJ").Value = System.DateTime.Now.ToString();

                    MacLog.TraceFormat("DoCPJJ-merge-Begin");
                    // One statement updates all matching detail rows. Any row left out by the XH,
                    // SYXH or cost-table conditions keeps its earlier prices.
                    dberp.ExecSQL(sqln);
                    MacLog.TraceFormat("DoCPJJ-merge-End");
                }
                else
                {
                    // Stored-formula path. The method codes per factor, keyed by factor token,
                    // decide which tokens in the formula are add-ons that need scaling by unit.
                    Dictionary<string, string> lstJGBYZJJFS = GetPricingMethodsByJgb(sJGBID);
                    Dictionary<string, string> lstJZBTBFQCHSFS = XLBJDInfo.GetMainPriceItems(sJGBID);
                    Dictionary<string, string> lstJZBFGQCHSFS = XLBJDInfo.GetNonStandardPriceItems(sJGBID);
                    // Two unit variants of the formula are derived, while sJGSS itself is used
                    // unchanged for metre units.
                    string sconmy1 = sJGSS;
                    string sconmy2 = sJGSS;
                    // For each factor whose method is JJ, its token is prefixed with '0.001 * ' in
                    // sconmy1 and with '0 * ' in sconmy2. Example: formula
                    // 'JGBJJ*(1+JZ01/100)+JZ03', with key JZ03 mapped to JJ, gives sconmy1
                    // 'JGBJJ*(1+JZ01/100)+0.001 * JZ03' and sconmy2 'JGBJJ*(1+JZ01/100)+0 * JZ03'.
                    foreach (string sKey in lstJGBYZJJFS.Keys)
                    {
                        if (lstJGBYZJJFS[sKey].Equals("JJ"))
                        {

                            // These replacements work on the raw formula tokens, before JZ is
                            // turned into column names, so the dictionary keys must match the
                            // tokens as they are written in the formula.
                            sconmy1 = sconmy1.Replace(sKey, "0.001 * " + sKey);
                            sconmy2 = sconmy2.Replace(sKey, "0 * " + sKey);
                        }
                    }

                    // This MERGE passes the raw factor columns through to the update, where the
                    // formula refers to them directly. No per-group sums or combined factors are
                    // built on this path.
                    sqln.Clear();
                    sqln.Add(" merge into XLXSJGBMX tar ");
                    sqln.Add(" using (  ");
                    // Only YZZ01 through YZZ10 are carried out of the source, so the formula's JZ
                    // tokens can refer to these ten columns.
                    sqln.Add(" select JGBID,XH,XLXSJGBYZZ0_YZZ01,XLXSJGBYZZ0_YZZ02,XLXSJGBYZZ0_YZZ03,XLXSJGBYZZ0_YZZ04,XLXSJGBYZZ0_YZZ05,XLXSJGBYZZ0_YZZ06,XLXSJGBYZZ0_YZZ07,XLXSJGBYZZ0_YZZ08,XLXSJGBYZZ0_YZZ09,XLXSJGBYZZ0_YZZ10 ");

                    if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                        sqln.Add(",JSYCBZ");
                    
                    sqln.Add(" from ");
                    sqln.Add("(");
                    sqln.Add(" select XLXSJGBYZZ0_JGBID as JGBID,XLXSJGBYZZ0_XH as XH,XLXSJGBYZZ0_YZZ01,XLXSJGBYZZ0_YZZ02,XLXSJGBYZZ0_YZZ03,XLXSJGBYZZ0_YZZ04,XLXSJGBYZZ0_YZZ05,XLXSJGBYZZ0_YZZ06,XLXSJGBYZZ0_YZZ07,XLXSJGBYZZ0_YZZ08,XLXSJGBYZZ0_YZZ09,XLXSJGBYZZ0_YZZ10 ");
                    if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                    {
                        // This is the same JSYCBZ flag as in the grouped path. Here it starts with
                        // a comma, because the column list before it has no trailing comma.
                        sqln.Add(" , case ");
                        if (lstJZBTBFQCHSFS.Count > 0)
                        {
                            foreach (string sKey in lstJZBTBFQCHSFS.Keys)
                            {
                                string sFZ = sKey;
                                sqln.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + sFZ.Replace("JZ", "") + " = 0 then '{0}' ", sFZ.Substring(3, 1)));
                            }
                        }
                        if (lstJZBFGQCHSFS.Count > 0)
                        {
                            foreach (string sKey in lstJZBFGQCHSFS.Keys)
                            {
                                string sFZ = sKey;
                                sqln.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + sFZ.Replace("JZ", "") + " = -9999 then '{0}' ", sFZ.Substring(3, 1)));
                            }
                        }
                        sqln.Add(" else 'S' ");
                        sqln.Add(" end as JSYCBZ ");
                    }
                    sqln.Add(" from XLXSJGBYZZ0");
                    // The cost-table filter works as in the grouped path: rows without a
                    // material-list entry for this cost table and version drop out.
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        sqln.Add(" left join XLXSJGBMX on XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=XLXSJGBYZZ0_XH");
                        sqln.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    }
                    sqln.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        sqln.Add(" and XLXSCLQD_JGCZBID = :pJGCZBID");
                        sqln.Add(" and XLXSCLQD_JGCZBBBID = :pJGCZBBBID");
                        sqln.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                        sqln.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                    }
                    // The same XH limit as in the grouped path: 0 means all rows, and any other
                    // value means only rows above it.
                    if (maxXH != 0)
                    {
                        sqln.Add(" and XLXSJGBYZZ0_XH > :pmaxXH");
                        sqln.ParamByName("pmaxXH").Value = maxXH;
                    }
                    sqln.Add(" ) a");
                    sqln.Add(" )  sor ");
                    sqln.Add(" on( ");
                    sqln.Add(" XLXSJGBMX_JGBID=:pJGBID ");
                    sqln.Add(" and XLXSJGBMX_JGBID=sor.JGBID ");
                    sqln.Add(" and XLXSJGBMX_XH=XH ");
                    sqln.Add(" and XLXSJGBMX_SYXH=0 ");
                    // Unlike the grouped path, this MERGE updates only detail rows whose unit is
                    // M, Km, 米 or 千米. Rows in any other unit keep their prices under this path.
                    sqln.Add(" and XLXSJGBMX_JLDW in ('M','Km','米','千米') ");//单位为长度的才处理这个系数
                    sqln.Add(" ) ");
                    sqln.Add(" when matched then update set ");

                    #region 结构表单顶充值计算方式
                    // Each JZ in the formula becomes XLXSJGBYZZ0_YZZ, so JZ01 reads
                    // XLXSJGBYZZ0_YZZ01, and JGBJJ becomes the magnitude of the row's price.
                    // Example: 'JGBJJ*(1+JZ01/100)' turns into
                    // abs(isnull(XLXSJGBMX_WSJJ,0))*(1+XLXSJGBYZZ0_YZZ01/100). The C1/C2 round-up
                    // to iXSWS places then takes the same steps as in the grouped path.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                    {
                        if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                        {
                            sqln.Add("XLXSJGBMX_WSBJ=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            // JJFirst_JGBYZ is not consulted on this path. The order of add-ons
                            // and factors is whatever the stored formula writes.
                            sqln.Add(string.Format("CEILING(RoundFix({0}*{1},{2}))/{1}", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), Math.Pow(10, iXSWS), 8));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("CEILING(RoundFix({0}*{1},{2}))/{1}", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), Math.Pow(10, iXSWS), 8));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add(" )*-1  end ,");
                            sqln.Add("XLXSJGBMX_HSBJ=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            // For HSBJ, JGBJJ is mapped to HSJJ instead of WSJJ, and the sign CASE
                            // follows HSJJ.
                            sqln.Add(string.Format("CEILING(RoundFix({0}*{1},{2}))/{1}", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), Math.Pow(10, iXSWS), 8));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("CEILING(RoundFix({0}*{1},{2}))/{1}", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), Math.Pow(10, iXSWS), 8));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add(" )*-1  end ,");


                            sqln.Add("XLXSJGBMX_WSBJM=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            // The BJM fields pick a formula variant by unit: sconmy1 for Km or 千米,
                            // the unchanged formula for M or 米, and sconmy2 otherwise. In each
                            // variant JGBJJ is mapped to the JJM price, and the result is passed
                            // to RoundFix with 6 places. Example: an add-on JZ03 of 5 adds 0.005
                            // per Km row and 5 per M row.
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" )*-1  end ,");

                            sqln.Add("XLXSJGBMX_HSBJM=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" )*-1  end ,");
                        }
                        else
                        {
                            // Unflagged C1/C2 form of the formula path, applied when neither item
                            // list has entries.
                            sqln.Add(string.Format("XLXSJGBMX_WSBJ=CEILING(RoundFix({0}*{1},{2}))/{1}", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), Math.Pow(10, iXSWS), 8));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                            sqln.Add(string.Format("XLXSJGBMX_HSBJ=CEILING(RoundFix({0}*{1},{2}))/{1}", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), Math.Pow(10, iXSWS), 8));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                            sqln.Add(string.Format("XLXSJGBMX_WSBJM=RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end), ");
                            sqln.Add(string.Format("XLXSJGBMX_HSBJM=RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end), ");
                        }
                    }
                    #endregion
                    #region 铝业公司单顶充值计算方式
                    else if (sJSBLFS.Equals("C3"))
                    {
                        // C3 on the formula path: the formula result is passed to RoundFix with
                        // iXSWS places and rounded up to a multiple of ten. Example: 241 becomes
                        // 24.1, then CEILING 25, then 250.
                        if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                        {
                            sqln.Add("XLXSJGBMX_WSBJ=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("CEILING(RoundFix({0},{1})/10)*10", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), iXSWS.ToString().Trim()));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("CEILING(RoundFix({0},{1})/10)*10", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), iXSWS.ToString().Trim()));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add(" )*-1  end ,");

                            sqln.Add("XLXSJGBMX_HSBJ=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("CEILING(RoundFix({0},{1})/10)*10", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), iXSWS.ToString().Trim()));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("CEILING(RoundFix({0},{1})/10)*10", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), iXSWS.ToString().Trim()));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add(" )*-1  end ,");

                            sqln.Add("XLXSJGBMX_WSBJM=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" )*-1  end ,");

                            sqln.Add("XLXSJGBMX_HSBJM=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" )*-1  end ,");
                        }
                        else
                        {
                            // Unflagged C3 form of the formula path, with the same rounding to
                            // tens and the same sign CASE.
                            sqln.Add(string.Format("XLXSJGBMX_WSBJ = CEILING(RoundFix({0},{1})/10)*10", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), iXSWS.ToString().Trim()));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                            sqln.Add(string.Format("XLXSJGBMX_HSBJ = CEILING(RoundFix({0},{1})/10)*10", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), iXSWS.ToString().Trim()));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                            sqln.Add(string.Format("XLXSJGBMX_WSBJM=RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) , ");
                            sqln.Add(string.Format("XLXSJGBMX_HSBJM=RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end), ");
                        }
                    }
                    #endregion
                    #region 默认充值计算方式
                    else
                    {
                        // Default mode on the formula path: WSBJ and HSBJ are passed to RoundFix
                        // with iXSWS places and are not rounded up. The BJM fields use the unit
                        // variants as in the other modes.
                        if (lstJZBTBFQCHSFS.Count > 0 || lstJZBFGQCHSFS.Count > 0)
                        {
                            sqln.Add("XLXSJGBMX_WSBJ=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix({0},{1})", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), iXSWS));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix({0},{1})", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), iXSWS));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add(" )*-1  end ,");

                            sqln.Add("XLXSJGBMX_HSBJ=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix({0},{1})", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), iXSWS));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix({0},{1})", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), iXSWS));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sqln.Add(" )*-1  end , ");

                            sqln.Add("XLXSJGBMX_WSBJM=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" )*-1  end ,");
                            sqln.Add("XLXSJGBMX_HSBJM=");
                            sqln.Add(" case when JSYCBZ='S' then ");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                            sqln.Add("else ABS(");
                            sqln.Add(string.Format("RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" )*-1  end ,");
                        }
                        else
                        {
                            // The unflagged default form writes the same values as the 'S' rows of
                            // the flagged form above.
                            sqln.Add(string.Format("XLXSJGBMX_WSBJ=RoundFix({0},{1})", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))"), iXSWS));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                            sqln.Add(string.Format("XLXSJGBMX_HSBJ=RoundFix({0},{1})", sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))"), iXSWS));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                            sqln.Add(string.Format("XLXSJGBMX_WSBJM=RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end), ");
                            sqln.Add(string.Format("XLXSJGBMX_HSBJM=RoundFix(case when XLXSJGBMX_JLDW in ('Km','千米') then {0} when XLXSJGBMX_JLDW in ('M','米') then {1} else {2} end,6) ", sconmy1.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sJGSS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))"), sconmy2.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sqln.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end), ");
                        }
                    }
                    #endregion
                    // The maintainer fields follow the last price assignment, which each branch of
                    // this path also closes with a comma.
                    sqln.Add("       XLXSJGBMX_WHR=:pWHR, ");
                    sqln.Add("       XLXSJGBMX_WHRID=:pWHRID, ");
                    sqln.Add("       XLXSJGBMX_WHSJ=:pWHSJ ");
                    sqln.ParamByName("pJGBID").Value = sJGBID;
                    sqln.ParamByName("pWHR").Value = sWHR;
                    sqln.ParamByName("pWHRID").Value = sWHRID;
                    sqln.ParamByName("pWHSJ").Value = System.DateTime.Now.ToString();

                    MacLog.TraceFormat("DoCPJJ-merge-Begin");
                    // One MERGE runs for the whole table. The sign CASE still applies per row, so
                    // a zero base price writes zero even when the formula adds a constant.
                    dberp.ExecSQL(sqln);
                    MacLog.TraceFormat("DoCPJJ-merge-End");
                }
            }
            else
            {
                MacLog.TraceFormat("AddXLXSJGBYZZ0-Begin");
                // No factors are linked to the structure table. AddPriceFactors still runs, with
                // every list empty and the insert flag forced to true, and this method changes no
                // detail-row prices.
                AddPriceFactors(dberp, sMXBH, sJGBID, "", "", "", "", "", "", "", true, sJGCZBID, sJGCZBBBID, maxXH);
                MacLog.TraceFormat("AddXLXSJGBYZZ0-End");
            }
            #endregion
        }
        #endregion
    }
}
