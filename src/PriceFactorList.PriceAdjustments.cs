/*
 * Recomputes the quoted prices on the XLXSJGBMX detail rows of one JGBID from the price factors
 * set up for it. It reads the factor rows for the JGBID, sorts their YZIDs into lists by
 * XLXSTZYZ_TJYS and passes those lists to SavePriceFactors. It then builds one SQL MERGE: the
 * source reads XLXSJGBYZZ0 factor values for each detail row, and the update writes
 * XLXSJGBMX_WSBJ, _HSBJ, _WSBJM and _HSBJM plus the maintainer fields. When XLXSJGB_JSGS is blank,
 * the price expression is assembled from the JD, KD, JJ and SX factor groups; otherwise JSGS
 * itself is rewritten into SQL. sJSBLFS selects the rounding rule, and when no factor rows exist
 * only SavePriceFactors runs, with empty lists.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class PriceFactorList 
    {
        /// <summary>
        /// Works in three steps and returns nothing: one query for the factor rows, one
        /// SavePriceFactors call, and at most one MERGE run through dberp. iXSWS sets the decimal
        /// places for the WSBJ and HSBJ fields. sJSBLFS chooses between C1/C2, C3 and any other
        /// value for rounding. A nonzero maxXH limits the work to rows with a higher XH, and a
        /// non-blank sJGCZBID adds a filter on XLXSCLQD. sBJU003 must not be null, because ToUpper
        /// is called on it.
        /// </summary>
        public static void ApplyPriceAdjustments(TDatabase dberp, string sMXBH, string sJGBID, bool bInsertXLXSJGBYZZ0, String sJGCZBID, String sJGCZBBBID, int iXSWS, String sJSBLFS, String sWHRID, String sWHR, double maxXH, String sBJU003)
        {
            // One SqlBuilder serves both the factor query and the MERGE. Clear is called before
            // each statement is built, and parameters get their values through ParamByName after
            // the text that uses them has been added.
            SqlBuilder sql = new SqlBuilder(dberp);

            //获取计算公式
            sql.Clear();
            // Each row pairs one factor YZID of the JGBID with its XLXSTZYZ settings. JJFS decides
            // which kind of term the factor's group forms, TJYZID groups factors whose values are
            // summed, TJYS picks the list passed to SavePriceFactors, and JSGS is the optional
            // formula of the JGBID.
            sql.Add("select XLXSJGBYZ_YZID,XLXSTZYZ_JJFS,XLXSTZYZ_TJYZID,XLXSTZYZ_TJYS,XLXSJGB_JSGS ");
            sql.Add(" from XLXSJGBYZ");
            sql.Add(" left join XLXSJGB on XLXSJGB_JGBID = XLXSJGBYZ_JGBID ");
            // The join to XLXSTZYZ is a left join limited to MXBH 'JZJ'. A factor with no matching
            // setting still appears, with blank JJFS, TJYZID and TJYS. It then lands in the
            // TJYS-blank list and adds no JD, KD, JJ or SX term.
            sql.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=XLXSJGBYZ_YZID");
            sql.Add(" where XLXSJGBYZ_JGBID=:pJGBID");
            // Sorting by TJYZID first puts the factors of one group next to each other. The
            // grouping loops below depend on this, because they detect a group only by a change of
            // TJYZID between neighbouring rows.
            sql.Add(" order by XLXSTZYZ_TJYZID,XLXSTZYZ_XSXH,XLXSJGBYZ_YZID");
            sql.ParamByName("pJGBID").Value = sJGBID;
            // Every later read of the factor rows goes through Tables[0] of this set. Its rows
            // drive both the TJYS lists and, when JSGS is blank, the shape of the generated SQL.
            DataSet dsJGBYZ = dberp.OpenDataSet(sql);
            // With no factor rows, the final else branch only calls SavePriceFactors with empty
            // lists, and no price is recalculated.
            if (dsJGBYZ.Tables[0].Rows.Count > 0)
            {
                // Every row has the same JGBID and is joined to XLXSJGB on it, so the formula read
                // from the first row holds for the whole set. A NULL JSGS reads as an empty string
                // through DBNull.ToString and selects the generated-expression branch.
                String sJSGS = dsJGBYZ.Tables[0].Rows[0]["XLXSJGB_JSGS"].ToString().Trim();
                //分条件类型
                String sZZ0JD_TYPE0 = "";
                String sZZ0JD_TYPE1 = "";
                String sZZ0JD_TYPE3 = "";
                String sZZ0JD_TYPE4 = "";
                String sZZ0JD_TYPE5 = "";
                String sZZ0JD_TYPE8 = "";
                String sZZ0JD_TYPE9 = "";
                // Sorts each YZID into a comma-terminated list by its trimmed TJYS value: blank,
                // 1, 3, 4, 5, 8 or 9. A row with any other TJYS value, such as 2, goes into no
                // list. Example: YZIDs JZ01 and JZ03 with TJYS 1 give sZZ0JD_TYPE1 = "JZ01,JZ03,".
                for (int i = 0; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {
                    if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))
                    {
                        sZZ0JD_TYPE0 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("1"))
                    {
                        sZZ0JD_TYPE1 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("3"))
                    {
                        sZZ0JD_TYPE3 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("4"))
                    {
                        sZZ0JD_TYPE4 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("5"))
                    {
                        sZZ0JD_TYPE5 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("8"))
                    {
                        sZZ0JD_TYPE8 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("9"))
                    {
                        sZZ0JD_TYPE9 += dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                }
                // Dropping the trailing comma turns "JZ01,JZ03," into "JZ01,JZ03". A list that
                // stayed empty is still an empty string, and SavePriceFactors receives that for a
                // type with no factors.
                sZZ0JD_TYPE0 = sZZ0JD_TYPE0.TrimEnd(',');
                sZZ0JD_TYPE1 = sZZ0JD_TYPE1.TrimEnd(',');
                sZZ0JD_TYPE3 = sZZ0JD_TYPE3.TrimEnd(',');
                sZZ0JD_TYPE4 = sZZ0JD_TYPE4.TrimEnd(',');
                sZZ0JD_TYPE5 = sZZ0JD_TYPE5.TrimEnd(',');
                sZZ0JD_TYPE8 = sZZ0JD_TYPE8.TrimEnd(',');
                sZZ0JD_TYPE9 = sZZ0JD_TYPE9.TrimEnd(',');

                Mac.MacLog.TraceFormat("AddXLXSJGBYZZ0-Begin");
                // Receives the seven lists in the fixed order blank, 1, 3, 4, 5, 8, 9, along with
                // the caller's flag and filters. The MERGE built afterwards reads the XLXSJGBYZZ0
                // rows of this JGBID, and it is executed only after this call returns.
                SavePriceFactors(dberp, sMXBH, sJGBID, sZZ0JD_TYPE0, sZZ0JD_TYPE1, sZZ0JD_TYPE3, sZZ0JD_TYPE4, sZZ0JD_TYPE5, sZZ0JD_TYPE8, sZZ0JD_TYPE9, bInsertXLXSJGBYZZ0, sJGCZBID, sJGCZBBBID, maxXH, sBJU003);
                Mac.MacLog.TraceFormat("AddXLXSJGBYZZ0-End");
                //计量单位换算
                string jldw_szm_jz = "";
                // jldw_szm_jz is a SQL CASE fragment, not a value. It is pasted into each per-unit
                // price expression, where it multiplies JJYZZ by a factor taken from the detail
                // row's XLXSJGBMX_JLDW. Rows in M or 米 get 1 and rows in Km or 千米 get 0.001, so a
                // JJYZZ of 50 adds 50 to an M row but 0.05 to a Km row.
                jldw_szm_jz = jldw_szm_jz + "        (case when XLXSJGBMX_JLDW in ('M', '米') then 1";
                jldw_szm_jz = jldw_szm_jz + "             when  XLXSJGBMX_JLDW in ('Km', '千米') then 0.001  ";
                // The Kg, 千克, 公斤, T and 吨 cases are only emitted when sBJU003 is KM or 千米 (in any
                // letter case), or M or 米. For any other sBJU003 those units fall through to the
                // else 0 below. Under KM, a Kg row with XLXSCLQD_CLZL 2000 gets 2000/1000 = 2, and
                // a T row gets 2000/1000000.0 = 0.002.
                if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                {
                    // A zero CLZL yields 1 rather than 0, so the additive amount is still applied
                    // once to a row with no weight.
                    jldw_szm_jz = jldw_szm_jz + "         when  XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 1 else XLXSCLQD_CLZL/1000 end)";
                    jldw_szm_jz = jldw_szm_jz + "         when  XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 1 else XLXSCLQD_CLZL/1000000.0 end)";
                }
                else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                {
                    // Under M, the Kg factor is CLZL itself and the T factor is CLZL/1000, each
                    // 1000 times the KM value. With CLZL 2000, a Kg row gets 2000 and a T row gets
                    // 2.
                    jldw_szm_jz = jldw_szm_jz + "         when  XLXSJGBMX_JLDW in ('Kg', '千克', '公斤') then (case when XLXSCLQD_CLZL = 0 then 1 else XLXSCLQD_CLZL end)";
                    jldw_szm_jz = jldw_szm_jz + "         when  XLXSJGBMX_JLDW in ('T', '吨') then (case when XLXSCLQD_CLZL = 0 then 1 else XLXSCLQD_CLZL/1000 end)";
                }
                // Any unit not listed, including a blank or NULL XLXSJGBMX_JLDW, gets 0. The
                // per-unit prices of such rows then receive no additive JJYZZ.
                jldw_szm_jz = jldw_szm_jz + "    else 0 ";
                jldw_szm_jz = jldw_szm_jz + "         end ";
                jldw_szm_jz = jldw_szm_jz + "        )   ";
                // Generated-expression branch. With no formula, the price is combined from the
                // sorted factor groups. Subquery a sums each group's XLXSJGBYZZ0 values, and the
                // outer select folds those sums into four numbers, JDYZZ, KDYZZ, JJYZZ and SXYZZ,
                // which the update then applies.
                if (sJSGS.Trim().Equals(""))
                {
                    // Each start value is neutral for its operation: 1 for the three products and
                    // 0 for the JJ sum. A kind with no group therefore still yields 1 or 0 rather
                    // than an empty SQL expression.
                    String sZZ0JD = "1";
                    String sKD = "1";//加扣点
                    String sJJ = "0";
                    String sSX = "1";//加手续费
                    // tjyzid and jjfs hold the group being read. A group's term is written only
                    // when the next row starts another TJYZID, and it uses the JJFS of the group's
                    // first row.
                    String tjyzid = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    String jjfs = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    for (int i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                    {
                        // Example: the sorted rows (A, JD), (A, JD), (B, KD) append
                        // *(1+JDYZZ_A/100.0) to sZZ0JD when B appears. The flush after the loop
                        // then appends /(1-KDYZZ_B/100.0) to sKD. A group whose JJFS is not JD,
                        // KD, JJ or SX adds nothing here.
                        if (!tjyzid.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            //不同
                            if (jjfs.Equals("JD"))
                            {
                                // A JD sum of 10 multiplies the price by 1 + 10/100.0 = 1.1.
                                // Dividing by 100.0 keeps the SQL division from being done on
                                // integers alone.
                                sZZ0JD += "*(1+JDYZZ_" + tjyzid + "/100.0)";
                            }
                            else if (jjfs.Equals("KD"))
                            {
                                // A KD sum of 10 divides the price by 1 - 0.1, a factor of 1/0.9 ≈
                                // 1.111. A sum of 100 gives a zero divisor.
                                sKD += "/(1-KDYZZ_" + tjyzid + "/100.0)";
                            }
                            else if (jjfs.Equals("JJ"))
                            {
                                // JJ group sums are added, not multiplied: groups C and D with
                                // sums 3 and 4 give 0+JJYZZ_C+JJYZZ_D = 7.
                                sJJ += "+JJYZZ_" + tjyzid;
                            }
                            else if (jjfs.Equals("SX"))
                            {
                                // The SX term depends on the sign of the group sum. A sum of 5
                                // gives 1/(1-0.05) ≈ 1.0526, while -5 gives 1 + (-0.05) = 0.95.
                                sSX += "*(case when SXYZZ_" + tjyzid + ">=0 then 1/(1-SXYZZ_" + tjyzid + "/100.0) else (1+SXYZZ_" + tjyzid + "/100.0) end)";
                            }
                            //更新计算标识
                            tjyzid = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            // Both values come from the row that opened the new group, so the JJFS
                            // of later rows in the same group is never read.
                            jjfs = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                        }
                    }
                    // The last group never meets a following TJYZID, so its term is written here
                    // with the same four cases. With a single group, this is the only term
                    // written.
                    if (jjfs.Equals("JD"))
                    {
                        sZZ0JD += "*(1+JDYZZ_" + tjyzid + "/100.0)";
                    }
                    else if (jjfs.Equals("KD"))
                    {
                        sKD += "/(1-KDYZZ_" + tjyzid + "/100.0)";
                    }
                    else if (jjfs.Equals("JJ"))
                    {
                        sJJ += "+JJYZZ_" + tjyzid;
                    }
                    else if (jjfs.Equals("SX"))
                    {
                        sSX += "*(case when SXYZZ_" + tjyzid + ">=0 then 1/(1-SXYZZ_" + tjyzid + "/100.0) else (1+SXYZZ_" + tjyzid + "/100.0) end)";
                    }
                    // Both dictionaries are used only through Count and Keys. Any entry in either
                    // one adds the JSYCBZ column and splits each price into an 'S' case and a
                    // negative case.
                    Dictionary<String, String> jgbbtyz = XLBJDInfo.GetMainPriceItems(sJGBID);
                    Dictionary<String, String> jgbfgqcpyz = XLBJDInfo.GetNonStandardPriceItems(sJGBID);
                    //更新加工单明细
                    sql.Clear();
                    // The MERGE source is sor, an outer select over the per-group subquery a. Its
                    // rows are matched to XLXSJGBMX on JGBID and XH, and only matched rows are
                    // updated, so no row is inserted.
                    sql.Add(" merge into XLXSJGBMX tar ");
                    sql.Add(" using (  ");
                    // Here the four folded strings become columns. For example, sZZ0JD =
                    // 1*(1+JDYZZ_A/100.0) is evaluated per row against the JDYZZ_A column that
                    // subquery a produces.
                    sql.Add("select XLXSCLQD_CLZL,JGBID,XH,"+ sZZ0JD + " as JDYZZ," + sKD + " as KDYZZ," +sJJ + " as JJYZZ," +sSX + " as SXYZZ");
                    // JSYCBZ is selected only when subquery a computes it, and the update refers
                    // to it only under the same condition.
                    if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                        sql.Add(",JSYCBZ");
                    sql.Add(" from ");
                    sql.Add("(");
                    // A detail row with no XLXSCLQD match gets CLZL 0 through isnull, which the
                    // unit factor treats as the zero-weight case and turns into 1.
                    sql.Add(" select isnull(XLXSCLQD_CLZL,0) as XLXSCLQD_CLZL,XLXSJGBYZZ0_JGBID as JGBID,XLXSJGBYZZ0_XH as XH ,");
                    if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                    {
                        // Builds a CASE that labels each row, where the first WHEN that matches
                        // decides. Main items are listed before non-standard items, so a row that
                        // hits both gets the main item's label.
                        sql.Add("case ");
                        if (jgbbtyz.Count > 0)
                        {
                            foreach (string key in jgbbtyz.Keys)
                            {
                                string zz = key;
                                // For a key such as JZ01, the tested column is XLXSJGBYZZ0_YZZ01,
                                // and the label is the single character at index 3, here 1. A key
                                // shorter than four characters makes Substring throw
                                // ArgumentOutOfRangeException. Main items match a column value of
                                // 0.
                                sql.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + zz.Replace("JZ", "") + " = 0 then '{0}' ", zz.Substring(3, 1)));
                            }
                        }
                        if (jgbfgqcpyz.Count > 0)
                        {
                            foreach (string key in jgbfgqcpyz.Keys)
                            {
                                string zz = key;
                                // Non-standard items match the value -9999 instead of 0, and their
                                // label is built the same way.
                                sql.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + zz.Replace("JZ", "") + " = -9999 then '{0}' ", zz.Substring(3, 1)));
                            }
                        }
                        // 'S' marks rows where no listed column hit its trigger value. Only those
                        // rows keep the normal signed price; any other label leads to a
                        // non-positive price in the update.
                        sql.Add(" else 'S' ");
                        sql.Add(" end as JSYCBZ, ");
                    }                    
                    sql.Add(" (");
                    // Opens the parenthesised sum for the first group with its first YZID. The JZ
                    // prefix is removed, so YZID JZ01 reads the column XLXSJGBYZZ0_YZZ01.
                    sql.Add(String.Format("XLXSJGBYZZ0_YZZ{0}", dsJGBYZ.Tables[0].Rows[0]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                    // tjyzid and jjfs are reset to the first row because the first loop left them
                    // on the last group.
                    tjyzid = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                    jjfs = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                    for (int i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                    {
                        // Rows that continue the current TJYZID add their column to the open sum.
                        // For example, a group A holding JZ01 and JZ02 becomes
                        // (XLXSJGBYZZ0_YZZ01+XLXSJGBYZZ0_YZZ02).
                        if (tjyzid.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                        {
                            //相同
                            sql.Add(String.Format("+XLXSJGBYZZ0_YZZ{0}", dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                        }
                        else
                        {
                            // Closing a sum names it by kind and group, such as JDYZZ_A or
                            // KDYZZ_B. These are exactly the names the folded strings refer to. A
                            // group with any other JJFS is named QTYZZ_ and is not referred to by
                            // them.
                            if (jjfs.Equals("JD"))
                                sql.Add(") as JDYZZ_" + tjyzid);
                            else if (jjfs.Equals("KD"))
                                sql.Add(") as KDYZZ_" + tjyzid);
                            else if (jjfs.Equals("JJ"))
                                sql.Add(") as JJYZZ_" + tjyzid);
                            else if (jjfs.Equals("SX"))
                                sql.Add(") as SXYZZ_" + tjyzid);
                            else
                                sql.Add(") as QTYZZ_" + tjyzid);
                            //更新计算标识
                            tjyzid = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                            jjfs = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                            // The comma and the new parenthesis start the next group's sum in the
                            // select list.
                            sql.Add(",(");
                            sql.Add(String.Format("XLXSJGBYZZ0_YZZ{0}", dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                        }                        
                    }
                    // Closes the last open sum, mirroring the flush after the first loop, so every
                    // sum opened above is also closed and named.
                    if (jjfs.Equals("JD"))
                        sql.Add(") as JDYZZ_" + tjyzid);
                    else if (jjfs.Equals("KD"))
                        sql.Add(") as KDYZZ_" + tjyzid);
                    else if (jjfs.Equals("JJ"))
                        sql.Add(") as JJYZZ_" + tjyzid);
                    else if (jjfs.Equals("SX"))
                        sql.Add(") as SXYZZ_" + tjyzid);
                    else
                        sql.Add(") as QTYZZ_" + tjyzid);
                    sql.Add(" from XLXSJGBYZZ0");
                    // The detail row is joined by XH within the same JGBID and then to XLXSCLQD on
                    // four matching ids. That second join supplies CLZL for the unit factor.
                    sql.Add(" left join XLXSJGBMX on XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=XLXSJGBYZZ0_XH");
                    sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    sql.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    //进仓标识
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        // Filtering on XLXSCLQD columns in the WHERE clause also drops rows that
                        // found no XLXSCLQD match, since their columns are NULL. A blank sJGCZBID
                        // leaves this filter out, and neither parameter is set.
                        sql.Add(" and XLXSCLQD_JGCZBID = :pJGCZBID");
                        sql.Add(" and XLXSCLQD_JGCZBBBID = :pJGCZBBBID");
                        sql.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                        sql.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                    }
                    // A maxXH of 0 means no limit. With maxXH 5, only rows whose XH exceeds 5 are
                    // recalculated, and earlier rows keep their prices.
                    if (maxXH != 0)
                    {
                        sql.Add(" and XLXSJGBYZZ0_XH > :pmaxXH");
                        sql.ParamByName("pmaxXH").Value = maxXH;
                    }
                    sql.Add(" ) a");
                    sql.Add(" )  sor ");
                    sql.Add(" on( ");
                    // The two JGBID tests tie both the target and the source to this JGBID, and XH
                    // pairs each source row with its detail row.
                    sql.Add(" XLXSJGBMX_JGBID=:pJGBID ");
                    sql.Add(" and XLXSJGBMX_JGBID=sor.JGBID ");
                    sql.Add(" and XLXSJGBMX_XH=XH ");
                    // Only detail rows whose XLXSJGBMX_SYXH is 0 are matched; rows with any other
                    // SYXH are left unchanged by this statement.
                    sql.Add(" and XLXSJGBMX_SYXH=0 ");
                    sql.Add(" ) ");
                    sql.Add(" when matched then update set ");

                    // C1 and C2 share one rule for WSBJ and HSBJ: round up at iXSWS decimals. The
                    // per-unit fields WSBJM and HSBJM are rounded at 6 places in every branch,
                    // whatever sJSBLFS is.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                    {
                        // JJFirst_JGBYZ sets the order of the additive part. When true, JJYZZ is
                        // added to the base price before the JD, KD and SX multipliers. When
                        // false, the multipliers are applied first and JJYZZ is added after. With
                        // base 100, JJYZZ 10 and JDYZZ 1.1, the first order gives 121 and the
                        // second gives 120.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            // With JSYCBZ in play, each price is a CASE. Label S keeps the normal
                            // signed result; any other label takes the magnitude of that same
                            // result and makes it non-positive.
                            if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                            {
                                //获取表体需要计算成负数的扩展字段
                                sql.Add("XLXSJGBMX_WSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // Scales the value by 10^iXSWS, passes it through RoundFix at 8
                                // places, raises it with CEILING and scales it back. With iXSWS 2,
                                // a scaled value of 1234.01 becomes 1235, giving a price of 12.35.
                                // A NULL combined factor, which arises when any group sum inside
                                // it is NULL, counts as 1.0 for the products or 0 for JJYZZ.
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                // Puts the original sign of WSJJ back afterwards. A negative base
                                // yields a negative price, and a zero base yields 0 even when
                                // JJYZZ is positive.
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                // ABS removes the restored sign and *-1 makes the result
                                // non-positive, so a flagged row gets -|price| whatever the sign
                                // of its base.
                                sql.Add("else ABS(");
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_WSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // Per-unit price: the unit factor scales only the JJYZZ term. The
                                // result then goes through RoundFix at 6 places with no CEILING
                                // step, so iXSWS does not apply to the M fields.
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                // Unlike WSBJ, the flagged case here has no sign multiplier inside
                                // ABS; the result is still -|price|.
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // Without labels, all four fields are plain signed expressions.
                                // Each one ends with a comma because the maintainer fields are
                                // appended after every branch.
                                sql.Add(String.Format("XLXSJGBMX_WSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add(String.Format("XLXSJGBMX_HSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                        else
                        {
                            if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                            {
                                //获取表体需要计算成负数的扩展字段
                                sql.Add("XLXSJGBMX_WSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // Multiply-first order: JJYZZ is added after JD, KD and SX but
                                // inside the scaled value, so it is rounded up together with the
                                // product.
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format("CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_WSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // Multiply-first per-unit form: the unit factor times JJYZZ is
                                // added after the multipliers, and the result is rounded at 6
                                // places.
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6) ");
                                sql.Add(" )*-1  end ,");
                            }
                            else
                            {
                                sql.Add(String.Format("XLXSJGBMX_WSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add(String.Format("XLXSJGBMX_HSBJ=CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", Math.Pow(10, iXSWS)));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                    }                    
                    else if (sJSBLFS.Equals("C3"))
                    {
                        // C3 keeps the same JJFirst and JSYCBZ choices as C1/C2 but rounds WSBJ
                        // and HSBJ up to a multiple of 10.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                            {
                                //获取表体需要计算成负数的扩展字段
                                sql.Add("XLXSJGBMX_WSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // Here iXSWS is the RoundFix place count, not a power of ten. The
                                // value goes through RoundFix at iXSWS places, is divided by 10,
                                // raised by CEILING and multiplied by 10. So 123.4 becomes 12.34,
                                // then 13, then 130, while an exact 130 stays 130.
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_WSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // The per-unit fields in C3 are the same as in C1/C2; only the
                                // WSBJ and HSBJ rule changes.
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ " + jldw_szm_jz + "* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ " + jldw_szm_jz + "* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ " + jldw_szm_jz + "* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ " + jldw_szm_jz + "* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // The same C3 rule without labels; each assignment ends with a
                                // comma ahead of the maintainer fields.
                                sql.Add(String.Format("XLXSJGBMX_WSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add(String.Format("XLXSJGBMX_HSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ " + jldw_szm_jz + "* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ " + jldw_szm_jz + "* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                        else
                        {
                            if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                            {
                                //获取表体需要计算成负数的扩展字段
                                sql.Add("XLXSJGBMX_WSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // Multiply-first C3 form: the additive JJYZZ joins the product
                                // before RoundFix, so it is also rounded up to the next multiple
                                // of 10.
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add(String.Format(" CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_WSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6) ");
                                sql.Add(" )*-1  end ,");
                            }
                            else
                            {
                                sql.Add(String.Format("XLXSJGBMX_WSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add(String.Format("XLXSJGBMX_HSBJ = CEILING(RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ " + jldw_szm_jz + "* isnull(JJYZZ,0)),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                    }
                    else
                    {                        
                        // Any sJSBLFS other than C1, C2 or C3, including an empty one, uses
                        // RoundFix at iXSWS places with no CEILING step.
                        if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
                        {
                            if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                            {
                                //获取表体需要计算成负数的扩展字段
                                sql.Add("XLXSJGBMX_WSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // iXSWS is concatenated into the SQL text as the second RoundFix
                                // argument; for example, 2 gives RoundFix(...,2).
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end , ");

                                sql.Add("XLXSJGBMX_WSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6) ");
                                sql.Add(" )*-1  end ,");
                            }
                            else
                            {
                                sql.Add("XLXSJGBMX_WSBJ=RoundFix((abs(isnull(XLXSJGBMX_WSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),"+ iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJ=RoundFix((abs(isnull(XLXSJGBMX_HSJJ,0))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                                sql.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))+ "+jldw_szm_jz+"* isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                        else
                        {
                            if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                            {
                                //获取表体需要计算成负数的扩展字段
                                sql.Add("XLXSJGBMX_WSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                // In this multiply-first form, JJYZZ sits inside RoundFix after
                                // the product, with fewer parentheses than the C1/C2 variant; the
                                // arithmetic order is the same.
                                sql.Add("RoundFix(abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),"+ iXSWS +")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix(abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJ=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix(abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix(abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_WSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" )*-1  end ,");

                                sql.Add("XLXSJGBMX_HSBJM=");
                                sql.Add(" case when JSYCBZ='S' then ");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                                sql.Add("else ABS(");
                                sql.Add("RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6) ");
                                sql.Add(" )*-1  end ,");
                            }
                            else
                            {
                                // The unlabelled multiply-first default: the last group of price
                                // assignments before the maintainer fields are added.
                                sql.Add("XLXSJGBMX_WSBJ=RoundFix(abs(isnull(XLXSJGBMX_WSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJ=RoundFix(abs(isnull(XLXSJGBMX_HSJJ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),"+iXSWS+")");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                                sql.Add("XLXSJGBMX_WSBJM=RoundFix((abs(isnull(XLXSJGBMX_WSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ,");
                                sql.Add("XLXSJGBMX_HSBJM=RoundFix((abs(isnull(XLXSJGBMX_HSJJM,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+ "+jldw_szm_jz+"* isnull(JJYZZ,0)),6)");
                                sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ,");
                            }
                        }
                    }
                    // The maintainer fields close every branch, which is why each price assignment
                    // above ends with a comma. They are set on every matched row.
                    sql.Add("       XLXSJGBMX_WHR=:pWHR, ");
                    sql.Add("       XLXSJGBMX_WHRID=:pWHRID, ");
                    sql.Add("       XLXSJGBMX_WHSJ=:pWHSJ ");
                    // pJGBID gets its value here for the source joins, the WHERE clause and the ON
                    // clause of the MERGE.
                    sql.ParamByName("pJGBID").Value = sJGBID;
                    sql.ParamByName("pWHR").Value = sWHR;
                    sql.ParamByName("pWHRID").Value = sWHRID;
                    // The timestamp is bound as DateTime.Now turned into text by ToString under
                    // the current culture, not as a DateTime value.
                    sql.ParamByName("pWHSJ").Value = DateTime.Now.ToString();

                    string sql1 = sql.Text;
                    Mac.MacLog.TraceFormat("DoCPJJ-merge-Begin");
                    // Runs the whole recalculation as one statement, so every matched row is
                    // updated by this single call; no result of the call is read.
                    dberp.ExecSQL(sql);
                    Mac.MacLog.TraceFormat("DoCPJJ-merge-End");
                }
                else
                {
                    // Formula branch: JSGS is turned into SQL by text replacement instead of the
                    // grouping above. sJSGS feeds WSBJ and HSBJ unchanged, while sJSGS_tp, with
                    // the JJ-type fields scaled by the unit factor, feeds the per-unit fields.
                    string sJSGS_tp = sJSGS;
                    // Maps fields to pricing methods. Only entries whose value is JJ are used, to
                    // find the fields that the per-unit formula must scale.
                    Dictionary<String, String> jgbffjjf = GetPricingMethodsByJgb(sJGBID);//用于处理扩展字段中 计算方式为加总金额的字段
                    Dictionary<String, String> jgbbtyz = XLBJDInfo.GetMainPriceItems(sJGBID);
                    Dictionary<String, String> jgbfgqcpyz = XLBJDInfo.GetNonStandardPriceItems(sJGBID);
                    foreach (String jjff in jgbffjjf.Keys)
                    {
                        if (jgbffjjf[jjff].Equals("JJ"))
                        {
                            // Every occurrence of the key in the copy is wrapped with the unit
                            // factor. For a JJ key JZ05, JGBJJ+JZ05 becomes JGBJJ+(case ... end) *
                            // JZ05. The inserted CASE contains neither JZ nor JGBJJ, so the later
                            // replacements leave it intact.
                            sJSGS_tp = sJSGS_tp.Replace(jjff, jldw_szm_jz + " * " + jjff);
                        }
                    }

                    sql.Clear();
                    sql.Add(" merge into XLXSJGBMX tar ");
                    sql.Add(" using (  ");
                    // The source exposes the fixed columns YZZ01 to YZZ10 of XLXSJGBYZZ0, because
                    // JSGS can refer to any of them once JZ is replaced; no per-group sums are
                    // built here.
                    sql.Add("select XLXSCLQD_CLZL,JGBID,XH,XLXSJGBYZZ0_YZZ01,XLXSJGBYZZ0_YZZ02,XLXSJGBYZZ0_YZZ03,XLXSJGBYZZ0_YZZ04,XLXSJGBYZZ0_YZZ05,XLXSJGBYZZ0_YZZ06,XLXSJGBYZZ0_YZZ07,XLXSJGBYZZ0_YZZ08,XLXSJGBYZZ0_YZZ09,XLXSJGBYZZ0_YZZ10 ");
                    if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                        sql.Add(",JSYCBZ");
                    sql.Add(" from ");
                    sql.Add("(");
                    sql.Add(" select isnull(XLXSCLQD_CLZL,0) as XLXSCLQD_CLZL,XLXSJGBYZZ0_JGBID as JGBID,XLXSJGBYZZ0_XH as XH,XLXSJGBYZZ0_YZZ01,XLXSJGBYZZ0_YZZ02,XLXSJGBYZZ0_YZZ03,XLXSJGBYZZ0_YZZ04,XLXSJGBYZZ0_YZZ05,XLXSJGBYZZ0_YZZ06,XLXSJGBYZZ0_YZZ07,XLXSJGBYZZ0_YZZ08,XLXSJGBYZZ0_YZZ09,XLXSJGBYZZ0_YZZ10 ");
                    if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                    {
                        // The same labelling CASE as in the other branch, led here by a comma
                        // because it follows the fixed column list.
                        sql.Add(" ,case ");
                        if (jgbbtyz.Count > 0)
                        {
                            foreach (string key in jgbbtyz.Keys)
                            {
                                string zz = key;
                                sql.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + zz.Replace("JZ", "") + " = 0 then '{0}' ", zz.Substring(3, 1)));
                            }
                        }
                        if (jgbfgqcpyz.Count > 0)
                        {
                            foreach (string key in jgbfgqcpyz.Keys)
                            {
                                string zz = key;
                                sql.Add(string.Format(" when XLXSJGBYZZ0_YZZ" + zz.Replace("JZ", "") + " = -9999 then '{0}' ", zz.Substring(3, 1)));
                            }
                        }
                        sql.Add(" else 'S' ");
                        sql.Add(" end as JSYCBZ ");
                    }
                    // The joins, the XLXSCLQD filter and the XH limit are the same as in the
                    // generated-expression branch.
                    sql.Add(" from XLXSJGBYZZ0");
                    sql.Add(" left join XLXSJGBMX on XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XH=XLXSJGBYZZ0_XH");
                    sql.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSJGBMX_XLXHID and XLXSCLQD_XLGGID=XLXSJGBMX_XLGGID and XLXSCLQD_XLBZID=XLXSJGBMX_XLBZID and XLXSCLQD_DYDJID=XLXSJGBMX_DYDJID ");
                    sql.Add(" where XLXSJGBYZZ0_JGBID=:pJGBID ");
                    //进仓标识
                    if (!sJGCZBID.Trim().Equals(""))
                    {
                        sql.Add(" and XLXSCLQD_JGCZBID = :pJGCZBID");
                        sql.Add(" and XLXSCLQD_JGCZBBBID = :pJGCZBBBID");
                        sql.ParamByName("pJGCZBID").Value = sJGCZBID.Trim();
                        sql.ParamByName("pJGCZBBBID").Value = sJGCZBBBID.Trim();
                    }
                    if (maxXH != 0)
                    {
                        sql.Add(" and XLXSJGBYZZ0_XH > :pmaxXH");
                        sql.ParamByName("pmaxXH").Value = maxXH;
                    }
                    sql.Add(" ) a");
                    sql.Add(" )  sor ");
                    sql.Add(" on( ");
                    sql.Add(" XLXSJGBMX_JGBID=:pJGBID ");
                    sql.Add(" and XLXSJGBMX_JGBID=sor.JGBID ");
                    sql.Add(" and XLXSJGBMX_XH=XH ");
                    sql.Add(" and XLXSJGBMX_SYXH=0 ");
                    // Unlike the other branch, only detail rows in M, Km, 米 or 千米 are matched
                    // here. Rows priced in Kg, 千克, 公斤, T or 吨 stay unchanged, and the unit factor
                    // can only be 1 or 0.001.
                    sql.Add(" and XLXSJGBMX_JLDW in ('M','Km','米','千米') ");
                    sql.Add(" ) ");
                    sql.Add(" when matched then update set ");

                    // Each rounding rule appears in this branch too, but with no JJFirst split,
                    // since the order of operations is whatever the formula says.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                    {
                        if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                        {
                            //获取表体需要计算成负数的扩展字段
                            sql.Add("XLXSJGBMX_WSBJ=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            // JSGS becomes SQL through two replacements: JZ becomes
                            // XLXSJGBYZZ0_YZZ and JGBJJ becomes the absolute base price. For
                            // example, JGBJJ*(1+JZ01/100) becomes
                            // abs(isnull(XLXSJGBMX_WSJJ,0))*(1+XLXSJGBYZZ0_YZZ01/100). That value
                            // is then scaled by 10^iXSWS and rounded up as in the other branch.
                            sql.Add(String.Format("CEILING(RoundFix({0}*{1},8))/{1}"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , Math.Pow(10, iXSWS)));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("CEILING(RoundFix({0}*{1},8))/{1}"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , Math.Pow(10, iXSWS)));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_HSBJ=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("CEILING(RoundFix({0}*{1},8))/{1}"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                                , Math.Pow(10, iXSWS)));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("CEILING(RoundFix({0}*{1},8))/{1}"
                               , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                               , Math.Pow(10, iXSWS)));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_WSBJM=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            // The per-unit fields use sJSGS_tp with JGBJJ bound to WSJJM, so the
                            // JJ-type fields are scaled by the unit factor, and the result is
                            // rounded at 6 places.
                            sql.Add(String.Format("RoundFix({0} ,6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_HSBJM=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" )*-1  end ,");
                        }
                        else
                        {
                            // Unlabelled C1/C2 form: the same formulas, each signed by its base
                            // price and followed by a comma.
                            sql.Add(String.Format("XLXSJGBMX_WSBJ=CEILING(RoundFix({0}*{1},8))/{1}"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , Math.Pow(10, iXSWS)));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                            sql.Add(String.Format("XLXSJGBMX_HSBJ=CEILING(RoundFix({0}*{1},8))/{1}"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                                , Math.Pow(10, iXSWS)));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");
                            sql.Add(String.Format("XLXSJGBMX_WSBJM=RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end), ");
                            sql.Add(String.Format("XLXSJGBMX_HSBJM=RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end), ");
                        }
                    }
                    else if (sJSBLFS.Equals("C3"))
                    {
                        if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                        {
                            //获取表体需要计算成负数的扩展字段
                            sql.Add("XLXSJGBMX_WSBJ=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            // C3 rounding of the rewritten formula: RoundFix at iXSWS places, then
                            // up to the next multiple of 10.
                            sql.Add(String.Format("CEILING(RoundFix({0},{1})/10)*10"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , iXSWS.ToString().Trim()));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("CEILING(RoundFix({0},{1})/10)*10"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , iXSWS.ToString().Trim()));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_HSBJ=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("CEILING(RoundFix({0},{1})/10)*10"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                                , iXSWS.ToString().Trim()));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("CEILING(RoundFix({0},{1})/10)*10"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                                , iXSWS.ToString().Trim()));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_WSBJM=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            // The per-unit fields are the same under every rule in this branch:
                            // sJSGS_tp at 6 places.
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_HSBJM=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" )*-1  end ,");
                        }
                        else
                        {
                            sql.Add(String.Format("XLXSJGBMX_WSBJ = CEILING(RoundFix({0},{1})/10)*10"
                               , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                               , iXSWS.ToString().Trim()));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                            sql.Add(String.Format("XLXSJGBMX_HSBJ = CEILING(RoundFix({0},{1})/10)*10"
                               , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                               , iXSWS.ToString().Trim()));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");
                            sql.Add(String.Format("XLXSJGBMX_WSBJM=RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) , ");
                            sql.Add(String.Format("XLXSJGBMX_HSBJM=RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end), ");
                        }
                    }
                    else
                    {
                        if (jgbbtyz.Count > 0 || jgbfgqcpyz.Count > 0)
                        {
                            //获取表体需要计算成负数的扩展字段
                            sql.Add("XLXSJGBMX_WSBJ=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            // Default rule on the rewritten formula: RoundFix at iXSWS places
                            // only.
                            sql.Add(String.Format("RoundFix({0},{1})"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , iXSWS));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},{1})"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , iXSWS));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_HSBJ=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("RoundFix({0},{1})"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                                , iXSWS));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},{1})"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                                , iXSWS));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ");
                            sql.Add(" )*-1  end , ");

                            sql.Add("XLXSJGBMX_WSBJM=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("RoundFix({0},6) "
                                , sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},6) "
                                , sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" )*-1  end ,");

                            sql.Add("XLXSJGBMX_HSBJM=");
                            sql.Add(" case when JSYCBZ='S' then ");
                            sql.Add(String.Format("RoundFix({0},6) "
                                , sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end) ");
                            sql.Add("else ABS(");
                            sql.Add(String.Format("RoundFix({0},6) "
                                , sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" )*-1  end ,");
                        }
                        else
                        {
                            // Unlabelled default form: the last price assignments before the
                            // maintainer fields.
                            sql.Add(String.Format("XLXSJGBMX_WSBJ=RoundFix({0},{1})"
                                , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJ,0))")
                                , iXSWS));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJ,0) = 0 then 0 else 1 end) ,");
                            sql.Add(String.Format("XLXSJGBMX_HSBJ=RoundFix({0},{1})"
                               , sJSGS.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJ,0))")
                               , iXSWS));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJ,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJ,0) = 0 then 0 else 1 end) ,");

                            sql.Add(String.Format("XLXSJGBMX_WSBJM=RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_WSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_WSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_WSJJM,0) = 0 then 0 else 1 end), ");
                            sql.Add(String.Format("XLXSJGBMX_HSBJM=RoundFix({0},6) ", sJSGS_tp.Replace("JZ", "XLXSJGBYZZ0_YZZ").Replace("JGBJJ", "abs(isnull(XLXSJGBMX_HSJJM,0))")));
                            sql.Add(" * (case when isnull(XLXSJGBMX_HSJJM,0) < 0 then (-1) when isnull(XLXSJGBMX_HSJJM,0) = 0 then 0 else 1 end), ");
                        }
                    }
                    // The maintainer fields and parameter values are set exactly as in the
                    // generated-expression branch.
                    sql.Add("       XLXSJGBMX_WHR=:pWHR, ");
                    sql.Add("       XLXSJGBMX_WHRID=:pWHRID, ");
                    sql.Add("       XLXSJGBMX_WHSJ=:pWHSJ ");
                    sql.ParamByName("pJGBID").Value = sJGBID;
                    sql.ParamByName("pWHR").Value = sWHR;
                    sql.ParamByName("pWHRID").Value = sWHRID;
                    sql.ParamByName("pWHSJ").Value = DateTime.Now.ToString();
                    
                    string sql1 = sql.Text;
                    Mac.MacLog.TraceFormat("DoCPJJ-merge-Begin");
                    // Executes the formula-driven MERGE as one statement.
                    dberp.ExecSQL(sql);
                    Mac.MacLog.TraceFormat("DoCPJJ-merge-End");
                }
            }
            else
            {
                Mac.MacLog.TraceFormat("AddXLXSJGBYZZ0-Begin");
                // No factor rows: all seven lists are empty, and bInsertXLXSJGBYZZ0 is passed as
                // true whatever the caller gave. No MERGE follows, so no price on XLXSJGBMX is
                // recalculated here.
                SavePriceFactors(dberp, sMXBH, sJGBID, "", "", "", "", "", "", "", true, sJGCZBID, sJGCZBBBID, maxXH, sBJU003);
                Mac.MacLog.TraceFormat("AddXLXSJGBYZZ0-End");
            }
        }
    }
}
