/*
 * Recomputes the price column V_XSBJJSJGB_JGBBJ for the lines of one quote from a set of
 * adjustment-factor rows. The method first refreshes that quote's per-line factor values in
 * XLXSBJDJJYZ, either by copying them from XLXSJGBYZZ0 or through AddBjdJjyzRecords. It then
 * builds one MERGE statement that sums the factor columns per group, combines the groups into JD,
 * KD, JJ and SX terms, and writes the new price for each matching line. The single SqlBuilder is
 * cleared before each statement, and its parameters are bound only after the text is complete. The
 * refresh has to run before the MERGE, because the MERGE reads the rows it writes.
 */
using System;
using System.Data;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {
        /// <summary>计算更新JG的基本价</summary>
        public static void CalcUpdateJGBBJ_JGE(TDatabase dberp, SqlBuilder SQL,DataSet dsJGBYZ,int VnewID, string sBJDID, string sMXBH, string sJGBID, int iXSWS, string sJSBLFS, string sWHRID, string sWHR, string sJGBIDS)
        {
            // With no factor rows, only AddBjdJjyzRecords runs, with every factor list empty, and
            // the price column is left untouched. Every read of Rows[0] below relies on this count
            // check.
            if (dsJGBYZ.Tables[0].Rows.Count > 0)
            {
                SQL.Clear();
                SQL.Add("select XLXSBJD_BJFLID ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                // If the quote has no header row, sBJFLID stays empty and is passed unchanged to
                // GetBJFLXX.
                DataSet ds = dberp.OpenDataSet(SQL);
                string sBJFLID = "";
                if (ds.Tables[0].Rows.Count>0)
                {
                    sBJFLID= ds.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
				}

                // sJGBJSGS holds an optional price formula. When it is non-empty, it replaces the
                // built-in combination of JD/KD/JJ/SX terms in the UPDATE below.
                string sJGBJSGS = XLBJDUtils.GetJGBJSGS(sJGBID);
                string sJGBJJLY = XLBJDUtils.GetCatalogItemById(sJGBID).SettlementSource; 
                // These three values, together with sMXBH == "JGB", choose between copying factor
                // values directly from XLXSJGBYZ0-style rows and calling AddBjdJjyzRecords. The
                // same test later chooses which family of price expressions is used.
                string sSFJSBJDHQ = XLBJDUtils.GetBJFLXX(sBJFLID).QuoteAcquireCalcFlag;
                string sJDYZLX = "";
                string sJDYZLXAD = "";
                string sKDYZLX = "";
                string sKDYZLXAD = "";
                string sJJLX = "";
                string sJJLXAD = "";
                string sSXLX = "";
                string sSXLXAD = "";
                string sZNYZLX = "";
                string sZNYZLXAD = "";
                int i = 0;
                // Each factor ID is sorted into one comma-separated list by its XLXSTZYZ_TJYS
                // code. Rows with a code outside the ten listed values are skipped here, but they
                // still take part in the grouping and summing further down.
                for (; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {

                    if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals(""))
                    {
                        sJDYZLX = sJDYZLX + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("1"))
                    {
                        sJDYZLXAD = sJDYZLXAD + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("3"))
                    {
                        sKDYZLX = sKDYZLX + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("4"))
                    {
                        sKDYZLXAD = sKDYZLXAD + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("5"))
                    {
                        sJJLX = sJJLX + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("8"))
                    {
                        sJJLXAD = sJJLXAD + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("9"))
                    {
                        sSXLX = sSXLX + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("A"))
                    {

                        sSXLXAD = sSXLXAD + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("B"))
                    {
                        sZNYZLX = sZNYZLX + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }
                    else if (dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim().Equals("C"))
                    {
                        sZNYZLXAD = sZNYZLXAD + dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                    }

                }
                // Every ID is appended with a trailing comma, so the last one is trimmed off; a
                // list with no IDs stays empty. For example, IDs JZ02 and JZ05 with an empty TJYS
                // give "JZ02,JZ05".
                sJDYZLX = sJDYZLX.TrimEnd(',');
                sJDYZLXAD = sJDYZLXAD.TrimEnd(',');
                sKDYZLX = sKDYZLX.TrimEnd(',');
                sKDYZLXAD = sKDYZLXAD.TrimEnd(',');
                sJJLX = sJJLX.TrimEnd(',');
                sJJLXAD = sJJLXAD.TrimEnd(',');
                sSXLX = sSXLX.TrimEnd(',');
                sSXLXAD = sSXLXAD.TrimEnd(',');
                sZNYZLX = sZNYZLX.TrimEnd(',');
                sZNYZLXAD = sZNYZLXAD.TrimEnd(',');

                // In this branch the category lists built above are not used; the factor values
                // are copied as they stand from XLXSJGBYZZ0.
                if (sSFJSBJDHQ == "Y" && sJGBJJLY == "A" && sMXBH == "JGB")
                {
                    // Clears the quote's existing XLXSBJDJJYZ rows, but only for sequence numbers
                    // that belong to view rows with ID VnewID, so that the insert below does not
                    // create duplicate rows.
                    SQL.Clear();
                    SQL.Add("delete from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID=:pBJDID ");
                    SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_BJDXH=XLXSBJDJJYZ_XH)");
                    SQL.ParamByName("pID").Value = VnewID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);

                    SQL.Clear();
                    string sInsert = "";
                    // Builds the column list XLXSBJDJJYZ_YZZ01 to XLXSBJDJJYZ_YZZ20. Zero-padding
                    // to two digits gives names like YZZ01, and the comma is omitted after the
                    // twentieth column.
                    for (i = 1; i <= 20; i++)
                    {
                        sInsert = sInsert + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                    }
                    SQL.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID, XLXSBJDJJYZ_XH, " + sInsert + ",XLXSBJDJJYZ_YSJDZ) ");
                    string sSelect = "";
                    for (i = 1; i <= 20; i++)
                    {
                        // The source factor columns go through isnull(...,0), so a line with no
                        // matching XLXSJGBYZZ0 row (left join) still gets a row made of zeros.
                        sSelect = sSelect + "isnull(XLXSJGBYZZ0_YZZ" + i.ToString().PadLeft(2, '0') + ",0)" + (i < 20 ? "," : "");
                    }
                    SQL.Add("select V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH," + sSelect + ",V_XSBJJSJGB_JGBYSJDZ ");
                    SQL.Add("  from V_XSBJJSJGB");
                    // The match uses V_XSBJJSJGB_SYJGBXH from the view, not the quote sequence
                    // number, while the target row is keyed by V_XSBJJSJGB_BJDXH.
                    SQL.Add("  left join XLXSJGBYZZ0 on XLXSJGBYZZ0_JGBID=:pJGBID and XLXSJGBYZZ0_XH=V_XSBJJSJGB_SYJGBXH");
                    SQL.Add(" where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                    // Only lines whose WGCPBZ and JGFBZ are not 'Y' and whose JGBMXCPBZ is 'Y'
                    // receive factor rows.
                    SQL.Add("   and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                    SQL.ParamByName("pID").Value = VnewID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pJGBID").Value = sJGBID;
                    dberp.ExecSQL(SQL);
                    
                }
                else
                    AddBjdJjyzRecords(dberp, SQL, VnewID, sBJDID, sMXBH, sJGBID, sJGBIDS, sJDYZLX,sJDYZLXAD,sKDYZLX,sKDYZLXAD,sJJLX,sJJLXAD,sSXLX,sSXLXAD,sZNYZLX,sZNYZLXAD);

                //计算修改
                string sJDZ = "1", sKDZ = "1", sJJZ = "0", sSXZ = "1"  ;
                // Adjacent rows that share a TJYZID form one group, and the group's JJFS is taken
                // from its first row. Rows therefore need to arrive ordered by TJYZID; otherwise
                // one ID would form several groups.
                string sTJYZID = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                string sJJFS = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                // Each time the TJYZID changes, the group just finished is folded into its term.
                // JD multiplies by (1+v/100), KD divides by (1-v/100), JJ adds v, and SX uses
                // 1/(1-v/100) when v>=0 and (1+v/100) otherwise. A group whose JJFS is none of
                // these four adds nothing to any term.
                for (i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {
                    if (!sTJYZID.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                    {
                        if (sJJFS.Equals("JD"))
                            sJDZ = sJDZ + "*(1+JDYZZ_" + sTJYZID + "/100.0)";
                        else if (sJJFS.Equals("KD"))
                            sKDZ = sKDZ + "/(1-KDYZZ_" + sTJYZID + "/100.0)";
                        else if (sJJFS.Equals("JJ"))
                            sJJZ = sJJZ + "+JJYZZ_" + sTJYZID;
                        else if (sJJFS.Equals("SX"))
                            sSXZ = sSXZ + "*(case when SXYZZ_" + sTJYZID + ">=0 then 1/(1-SXYZZ_" + sTJYZID + "/100.0) else (1+SXYZZ_" + sTJYZID + "/100.0) end)";
               
                        sTJYZID = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                        sJJFS = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                    }
                }

                // The loop only closes a group when it sees the next TJYZID, so the final group is
                // folded in here. Example: groups T1 (JD, v=10) and T2 (KD, v=20) give JDYZZ=1.1
                // and KDYZZ=1.25.
                if (sJJFS.Equals("JD"))
                    sJDZ = sJDZ + "*(1+JDYZZ_" + sTJYZID + "/100.0)";
                else if (sJJFS.Equals("KD"))
                    sKDZ = sKDZ + "/(1-KDYZZ_" + sTJYZID + "/100.0)";
                else if (sJJFS.Equals("JJ"))
                    sJJZ = sJJZ + "+JJYZZ_" + sTJYZID;
                else if (sJJFS.Equals("SX"))
                    sSXZ = sSXZ + "*(case when SXYZZ_" + sTJYZID + ">=0 then 1/(1-SXYZZ_" + sTJYZID + "/100.0) else (1+SXYZZ_" + sTJYZID + "/100.0) end)";
               
                // The MERGE source has three layers. The innermost layer reads XLXSBJDJJYZ and
                // adds one summed column per group, the middle layer turns those into the four
                // combined terms, and the target rows are matched by quote ID and sequence number.
                SQL.Clear();
                SQL.Add(" merge into V_XSBJJSJGB tar ");
                SQL.Add(" using (  ");
                string sSelect2 = ""; 
                for (i = 1; i <= 20; i++)
                {
                    sSelect2 = sSelect2 + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                }
                // The sJDZ/sKDZ/sJJZ/sSXZ strings refer to the per-group aliases (for example
                // JDYZZ_T1) that the inner select below defines. The grouping logic there
                // therefore has to match the loop above exactly.
                SQL.Add("select BJDID,BJDXH," + sJDZ + " as JDYZZ," + sKDZ + " as KDYZZ," + sJJZ + " as JJYZZ," + sSXZ + " as SXYZZ," + sSelect2 + " ");
                SQL.Add(" from ");
                SQL.Add("(");
                string sInsert2 = "";
                for (i = 1; i <= 20; i++)
                {
                    sInsert2 = sInsert2 + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                }
                SQL.Add(" select XLXSBJDJJYZ_BJDID as BJDID,XLXSBJDJJYZ_XH as BJDXH," + sInsert2 + ",");
                SQL.Add(" (");
                // Removing "JZ" from a factor ID gives the column suffix, so ID JZ05 reads
                // XLXSBJDJJYZ_YZZ05. The first row opens the first group's parenthesised sum.
                SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}", dsJGBYZ.Tables[0].Rows[0]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ","")));
                sTJYZID = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_TJYZID"].ToString().Trim();
                sJJFS = dsJGBYZ.Tables[0].Rows[0]["XLXSTZYZ_JJFS"].ToString().Trim();
                for (i = 1; i < dsJGBYZ.Tables[0].Rows.Count; i++)
                {
                    if (sTJYZID.Equals(dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim()))
                    {
                        // A row in the same group adds its column to the open sum. Example: group
                        // T1 with IDs JZ02 and JZ05 becomes (XLXSBJDJJYZ_YZZ02+XLXSBJDJJYZ_YZZ05)
                        // as JDYZZ_T1.
                        SQL.Add(string.Format("+XLXSBJDJJYZ_YZZ{0}", dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                    }
                    else
                    {
                        // The open sum is closed with an alias built from the group's JJFS prefix
                        // and TJYZID. A group with any other JJFS is aliased QTYZZ_ and is never
                        // read by the outer select.
                        if (sJJFS.Equals("JD"))
                            SQL.Add(") as JDYZZ_" + sTJYZID);
                        else if (sJJFS.Equals("KD"))
                            SQL.Add(") as KDYZZ_" + sTJYZID);
                        else if (sJJFS.Equals("JJ"))
                            SQL.Add(") as JJYZZ_" + sTJYZID);
                        else if (sJJFS.Equals("SX"))
                            SQL.Add(") as SXYZZ_" + sTJYZID);
                        else
                            SQL.Add(") as QTYZZ_" + sTJYZID);
               

                        // The next group begins; its JJFS and TJYZID drive both the new sum and
                        // its closing alias.
                        sTJYZID = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                        sJJFS = dsJGBYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                        SQL.Add(",(");
                        SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}", dsJGBYZ.Tables[0].Rows[i]["XLXSJGBYZ_YZID"].ToString().Trim().Replace("JZ", "")));
                    }
                }
                // Closes the last group's sum, mirroring the final fold after the earlier loop.
                if (sJJFS.Equals("JD"))
                    SQL.Add(") as JDYZZ_" + sTJYZID);
                else if (sJJFS.Equals("KD"))
                    SQL.Add(") as KDYZZ_" + sTJYZID);
                else if (sJJFS.Equals("JJ"))
                    SQL.Add(") as JJYZZ_" + sTJYZID);
                else if (sJJFS.Equals("SX"))
                    SQL.Add(") as SXYZZ_" + sTJYZID);
                else
                    SQL.Add(") as QTYZZ_" + sTJYZID);
               
                SQL.Add(" from XLXSBJDJJYZ");
                SQL.Add(" where XLXSBJDJJYZ_BJDID=:pBJDID ");
                SQL.Add(" ) a");
                SQL.Add(" )  sor ");
                // Target lines with WGCPBZ or JGFBZ equal to 'Y' are not matched, so their price
                // is left as it is.
                SQL.Add(" on( ");
                SQL.Add("     V_XSBJJSJGB_ID=:pID ");
                SQL.Add(" and V_XSBJJSJGB_BJDID=:pBJDID ");
                SQL.Add(" and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                SQL.Add(" and V_XSBJJSJGB_BJDID=sor.BJDID ");
                SQL.Add(" and V_XSBJJSJGB_BJDXH=BJDXH ");
                SQL.Add(" ) ");
                SQL.Add(" when matched then update set ");
                // This is the same condition that chose the copy branch. Its expressions round
                // JGBJJ to iXSWS places before use and multiply by V_XSBJJSJGB_JGBYSJDZ, treating
                // 0 as 1.
                if (sSFJSBJDHQ == "Y" && sJGBJJLY == "A" && sMXBH == "JGB")
                {
                    // C1/C2 round up to iXSWS decimals by scaling, taking CEILING and scaling
                    // back. With iXSWS=2, 12.341 becomes 1234.1, then 1235, then 12.35.
                    // RoundFix(...,8) runs before CEILING.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                    {
                        if (sJGBJSGS.Equals(""))
                        {
							// JJFirst_JGBYZ decides whether the additive JJ term is added to the
							// base before the multipliers, (|JJ|+JJYZZ)*JD*KD*SX, or after them,
							// |JJ|*JD*KD*SX+JJYZZ. An absent term falls back to 1 or 0 through
							// isnull.
							if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end)*{0},8))/{0}", System.Math.Pow(10, iXSWS)));
								// The price is built from the absolute value of JGBJJ and then
								// given the sign of the original, so a zero base always yields
								// zero and a negative base yields a negative price.
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
							else
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end)*{0},8))/{0}", System.Math.Pow(10, iXSWS)));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
						}
                        else
                        {
                            // A custom formula has every "JZ" replaced by XLXSBJDJJYZ_YZZ, so JZ03
                            // reads the factor column YZZ03, and every "JGBJJ" replaced by the
                            // rounded absolute base. The YSJDZ factor is not applied in this path.
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0}*{1},8))/{1}", sJGBJSGS.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), System.Math.Pow(10, iXSWS)));
							SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
						}
					}
                    else if (sJSBLFS.Equals("C3"))
                    {
                        // C3 rounds to iXSWS places and then up to the next multiple of 10. For
                        // example, 123.4 becomes 12.34, then 13, then 130.
                        if (sJGBJSGS.Equals(""))
                        {
							if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
							{
								SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end),{0})/10)*10", iXSWS.ToString().Trim()));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
							else
							{
								SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end),{0})/10)*10", iXSWS.ToString().Trim()));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
						}
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0},{1})/10)*10", sJGBJSGS.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS.ToString().Trim()));
							SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
						}
					}
                    else
                    {
                        // Any other sJSBLFS gives plain RoundFix to iXSWS places with no upward
                        // rounding.
                        if (sJGBJSGS.Equals(""))
                        {
							if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end))", iXSWS));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
							else
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=(RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end))", iXSWS));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
						}
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix({0},{1})", sJGBJSGS.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS));
							SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
						}
					}
                }
                else
                {
                    // This path covers every call that used AddBjdJjyzRecords. These expressions
                    // never apply V_XSBJJSJGB_JGBYSJDZ. In the C1/C2 and C3 variants without a
                    // formula, JGBJJ is not pre-rounded.
                    if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                    {
                        if (sJGBJSGS.Equals(""))
                        {
							if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)*{0},8))/{0}", System.Math.Pow(10, iXSWS)));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
							else
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0))*{0},8))/{0}", System.Math.Pow(10, iXSWS)));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
						}
                        else
                        {
                            // The formula path is the same as in the copy branch: JGBJJ is
                            // pre-rounded here even though the non-formula C1/C2 expressions above
                            // use it raw.
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0}*{1},8))/{1}", sJGBJSGS.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), System.Math.Pow(10, iXSWS)));
							SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
						}
					}
                    else if (sJSBLFS.Equals("C3"))
                    {
                        if (sJGBJSGS.Equals(""))
                        {
							if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
							{
								SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})/10)*10", iXSWS.ToString().Trim()));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
							else
							{
								SQL.Add(string.Format(" V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((abs(V_XSBJJSJGB_JGBJJ)*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0)),{0})/10)*10", iXSWS.ToString().Trim()));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
						}
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=CEILING(RoundFix({0},{1})/10)*10", sJGBJSGS.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS.ToString().Trim()));
							SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
						}
					}
                    else
                    {
                        // The JJFirst variants here differ only in where JJYZZ is added, and both
                        // round the result once to iXSWS places.
                        if (sJGBJSGS.Equals(""))
                        {
							if (XLBJDUtils.JJFirst_JGBYZ(sJGBID))
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix((abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))+isnull(JJYZZ,0))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0),{0})", iXSWS));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
							else
							{
								SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix(abs(RoundFix(V_XSBJJSJGB_JGBJJ,{0}))*isnull(JDYZZ,1.0)*isnull(KDYZZ,1.0)*isnull(SXYZZ,1.0)+isnull(JJYZZ,0),{0})", iXSWS));
								SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
							}
						}
                        else
                        {
                            SQL.Add(string.Format("V_XSBJJSJGB_JGBBJ=RoundFix({0},{1})", sJGBJSGS.Replace("JZ", "XLXSBJDJJYZ_YZZ").Replace("JGBJJ", "abs(RoundFix(V_XSBJJSJGB_JGBJJ," + iXSWS + "))"), iXSWS));
							SQL.Add(" * (case when V_XSBJJSJGB_JGBJJ < 0 then (-1) when V_XSBJJSJGB_JGBJJ = 0 then 0 else 1 end) ");
						}
					}
                }
                // pID and pBJDID are bound only after the MERGE text is complete. pBJDID appears
                // in both the source filter and the ON clause and is bound once. pJGBID is not
                // referenced in this statement.
                SQL.ParamByName("pID").Value = VnewID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(SQL);
            }
            else
            {
                AddBjdJjyzRecords(dberp, SQL, VnewID, sBJDID, sMXBH, sJGBID, sJGBIDS, "", "", "", "", "", "", "", "", "", "");
            }
        }

    }
}
