/*
 * Computes material cost figures for sales quotes and seeds per-quote material and item price
 * rows. GetCLCB_JGE first checks whether the quote category allows the model's product category.
 * If it does not, it returns zero cost; otherwise it hands off to the overload without sBJFLID.
 * GetCLCBC_JGBID3 builds one dynamic query that pivots per-column material price differences
 * between two price books and weights them by one material list line's quantities.
 * InsertXLXSBJDCLHQ_WLHQ inserts quote-level material prices and then calls
 * MergeQuoteMaterialPrices, which derives item prices from those rows, so the two statements run
 * in that order through the caller's database and builder.
 */
using System;
using System.Data;
using System.Collections.Generic;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL;
using BraraRia.N_WORKFLOW;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 获取材料成本：报价分类限定的产品类别不包含型号对应的产品类别时，成本置0
        /// </summary>
        public static Dictionary<string, double> GetCLCB_JGE(string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sTBJCLID, string sLBJCLID, string sTJ, string sLJ, bool bHSBZ, bool bExistBJDHQ, string sBJDID, string sBJFLID)
        {
            // The category check runs only when sBJDID is empty; with any other quote ID the call
            // goes straight to the overload below. sBJDID must not be null, because Equals is
            // called on it.
            if (sBJDID.Equals(""))
            {
                TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder SQL = new SqlBuilder(DBERP);
                SQL.Clear();
                SQL.Add(@"select XLXSBJXHML_CPMLID 
                         from XLXSBJXHML
                         where (XLXSBJXHML_XLXHID=:pXLXHID and XLXSBJXHML_DYDJID=:pDYDJID) or (XLXSBJXHML_XLXHID=:pXLXHID and XLXSBJXHML_DYDJID=' ') 
                         order by XLXSBJXHML_XLXHID,XLXSBJXHML_DYDJID desc");//获取客户产品类别，先取有对应等级的XLXSBJXHML_CPMLID，再取等级为空的XLXSBJXHML_CPMLID
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                SQL.ParamByName("pDYDJID").Value = sDYDJID;
                // Only the first row is used. If the model has no category row at all, the check
                // is skipped and the full calculation runs.
                DataSet dataSetTemp = DBERP.OpenDataSet(SQL);
                if (dataSetTemp.Tables[0].Rows.Count > 0)
                {
                    string cpml = dataSetTemp.Tables[0].Rows[0]["XLXSBJXHML_CPMLID"].ToString().Trim();
                    if (!String.IsNullOrEmpty(cpml))
                    {
                        SQL.Clear();
                        // Returns a row only when the quote category's allowed list is non-blank
                        // and lacks cpml. Wrapping both the list and the pattern in commas makes
                        // each entry match exactly. With cpml A2, list A1,A3 becomes ,A1,A3,,
                        // which is not like %,A2,%, so a row comes back. A list holding only A12
                        // also does not count as containing A2.
                        SQL.Add(@"select  XLXSCPML_CPMLIDS
                                from XLXSBJFL 
                                left join XLXSCPML on XLXSCPML_CPMLID=XLXSBJFL_CPMLID
                                where XLXSBJFL_BJFLID=:pBJFLID  and isnull(XLXSCPML_CPMLIDS,' ')<>' ' and ','||rtrim(ltrim(XLXSCPML_CPMLIDS))||',' not like :pCPMLID ");
                        SQL.ParamByName("pBJFLID").Value = sBJFLID;
                        SQL.ParamByName("pCPMLID").Value = "%," + cpml + ",%";
                        dataSetTemp = DBERP.OpenDataSet(SQL);

                        // Any such row means the category is excluded, so both keys come back as 0
                        // without running the cost calculation. A blank or missing list yields no
                        // row and falls through.
                        if (dataSetTemp.Tables[0].Rows.Count > 0)
                        {
                            return new Dictionary<string, double> { { "CLCB", 0 }, { "JgIsZero", 0 } };
                        }
                    }
                }
            }

            // Reached for existing quotes, for models without a category row, and for allowed
            // categories; sBJFLID is not passed on.
            return GetCLCB_JGE(sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, sTBJCLID, sLBJCLID, sTJ, sLJ, bHSBZ, bExistBJDHQ, sBJDID);
        }

        /// <summary>
        /// Returns the material cost change of one material list line (sJGBID1, sJGBXH1) when
        /// prices move from book sJGBID1 to book sJGBID3. Each quantity column ZLn is multiplied by
        /// the summed price difference CLJGn of the materials mapped to column n, and the products
        /// are added. Returns 0 when the line or the result row is missing.
        /// </summary>
        public static double GetCLCBC_JGBID3(string sJGBID3, string sJGBID1, string sJGBXH1, string sBJDID, string sTBJCLID, string sLBJCLID, string sTJ, string sLJ, bool bHSBZ, bool bExistBJDHQ, string sJSBLFS, int iXSWS)
        {
            double rCLCBC = 0;
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(DBERP);
            SQL.Clear();
            SQL.Add("select XLXSJGBCLQD_JGCZBID,XLXSJGBCLQD_JGCZBBBID,XLXSJGBCLQD_JJFPSJ from XLXSJGBCLQD ");
            SQL.Add(" where XLXSJGBCLQD_JGBID=:pJGBID1");
            SQL.Add("   and XLXSJGBCLQD_XH=:pJGBXH1");
            SQL.Add(" order by XLXSJGBCLQD_XH");
            SQL.ParamByName("pJGBID1").Value = sJGBID1;
            SQL.ParamByName("pJGBXH1").Value = sJGBXH1;
            // This row supplies the three keys JGCZBID, JGCZBBBID and JJFPSJ that select the
            // column-to-material mapping below. Only the first row is read.
            DataSet dataSetTemp = DBERP.OpenDataSet(SQL);
            if (dataSetTemp.Tables[0].Rows.Count > 0)
            {
                string sJGCZBID = dataSetTemp.Tables[0].Rows[0]["XLXSJGBCLQD_JGCZBID"].ToString().Trim();
                string sJGCZBBBID = dataSetTemp.Tables[0].Rows[0]["XLXSJGBCLQD_JGCZBBBID"].ToString().Trim();
                string sJJFPSJ = dataSetTemp.Tables[0].Rows[0]["XLXSJGBCLQD_JJFPSJ"].ToString().Trim();
                string sCLQDL = "";
                SQL.Clear();
                SQL.Add("select XLXSJGBYLLM_CLQDL,XLXSJGBYLLM_BJCLID,isnull(XLXSBJCL_BJHQ,'1') as XLXSBJCL_BJHQ from XLXSJGBYLLM");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSJGBYLLM_BJCLID");
                SQL.Add(" where XLXSJGBYLLM_JGBID=:pJGBID1");
                SQL.Add("   and XLXSJGBYLLM_JJFPSJ=:pJJFPSJ");
                SQL.Add("   and XLXSJGBYLLM_JGCZBID=:pJGCZBID");
                SQL.Add("   and XLXSJGBYLLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add(" order by XLXSJGBYLLM_CLQDL");
                SQL.ParamByName("pJGBID1").Value = sJGBID1;
                SQL.ParamByName("pJJFPSJ").Value = sJJFPSJ;
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                // Each row maps a column label in XLXSJGBYLLM_CLQDL to a material. These rows
                // decide how many sum terms and pivot columns the dynamic SQL gets.
                DataSet dataSetCLQDL = DBERP.OpenDataSet(SQL);
                SQL.Clear();
                SQL.Add("select XLXSJGBCLQD_XH,");
                SQL.Add(" (");
                // C1 rounds each term up to iXSWS decimals. For example, with iXSWS 2 and ZL times
                // CLJG of 1.2341, the term is scaled to 123.41 and passed through RoundFix at 8.
                // CEILING then gives 124, and dividing by 100 yields 1.24.
                if (sJSBLFS.Equals("C1"))//成本定额用舍位1位数取级别计算
                {
                    for (int i = 0; i < dataSetCLQDL.Tables[0].Rows.Count; i++)
                    {
                        // The label is reduced to its column number by removing 第 and 列, so 第3列
                        // addresses XLXSJGBCLQD_ZL3 and the pivoted CLJG3.
                        sCLQDL = dataSetCLQDL.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                        SQL.Add(string.Format("CEILING(RoundFix(XLXSJGBCLQD_ZL{0}*CLJG{0}*{1},8))/{1}+",//除去损耗后实际成本需求数量（取级别按规则计算）
                            sCLQDL.Replace("第", "").Replace("列", ""), Math.Pow(10, iXSWS)));  //保留小数位数--


                    }
                }
                else//成本标准用直接用结果和结果价格计算
                {
                    // Otherwise each term is the plain product of quantity and price difference,
                    // with no rounding.
                    for (int i = 0; i < dataSetCLQDL.Tables[0].Rows.Count; i++)
                    {
                        sCLQDL = dataSetCLQDL.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                        SQL.Add(string.Format("XLXSJGBCLQD_ZL{0}*CLJG{0}+",
                            sCLQDL.Replace("第", "").Replace("列", "")));//除去损耗后实际成本需求


                    }
                }
                // Every generated term ends with a plus sign, and this trailing 0.0 closes the
                // sum. With no mapping rows, CLCBC is simply 0.0.
                SQL.Add("0.0) as CLCBC ");
                SQL.Add("from XLXSJGBCLQD ");
                SQL.Add("left join (");
                SQL.Add("  select XLXSJGBYLLM_JGBID as JGBID, XLXSJGBYLLM_JJFPSJ as JJFPSJ, XLXSJGBYLLM_JGCZBID as JGCZBID, XLXSJGBYLLM_JGCZBBBID as JGCZBBBID,");
                // Pivots the per-material differences into one CLJGn column per label, summing all
                // materials mapped to the same label. A material without a difference row adds 0
                // through isnull.
                for (int i = 0; i < dataSetCLQDL.Tables[0].Rows.Count; i++)
                {
                    sCLQDL = dataSetCLQDL.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                    SQL.Add(string.Format(" sum(case when XLXSJGBYLLM_CLQDL='{0}' then isnull(CLJG,0.0) else 0.0 end) as CLJG{1},",
                        sCLQDL, sCLQDL.Replace("第", "").Replace("列", "")));
                }

                // This constant closes the select list after the comma that each pivot column
                // leaves behind.
                SQL.Add("   ' ' as MJBZ ");
                SQL.Add("  from XLXSJGBYLLM ");
                // Both branches yield CLJG as the book-3 price minus the book-1 price for each
                // material. The comma join on equal BJCLID keeps only materials priced in both
                // books; the others contribute 0 via isnull.
                if (bExistBJDHQ)
                {
                    // When quote prices exist, the quote-specific price for sBJDID replaces the
                    // book-3 price wherever one is stored. bHSBZ selects the HSJG columns,
                    // otherwise the WSJG columns are used.
                    SQL.Add("  left join (");
                    SQL.Add("             select j3.XLXSCLHQ_BJCLID as XLXSCLHQ_BJCLID,");
                    if (bHSBZ)
                        SQL.Add("           case when isnull(XLXSBJDCLHQ_BJCLID,' ')=' ' then (j3.XLXSCLHQ_HSJG-j1.XLXSCLHQ_HSJG) else (XLXSBJDCLHQ_HSJG-j1.XLXSCLHQ_HSJG) end as CLJG ");
                    else
                        SQL.Add("           case when isnull(XLXSBJDCLHQ_BJCLID,' ')=' ' then (j3.XLXSCLHQ_WSJG-j1.XLXSCLHQ_WSJG) else (XLXSBJDCLHQ_WSJG-j1.XLXSCLHQ_WSJG) end as CLJG ");
                    SQL.Add("               from XLXSCLHQ j1,XLXSCLHQ j3");
                    SQL.Add("              left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                    SQL.Add("              where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSCLHQ_JGBID=:pJGBID3");
                    SQL.Add("                and j1.XLXSCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                    SQL.Add("             ) jj on XLXSCLHQ_BJCLID=XLXSJGBYLLM_BJCLID");
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                }
                else
                {
                    // Without quote prices, sTJ and sLJ replace the book-3 price for materials
                    // sTBJCLID and sLBJCLID. A material linked to either one through JGYBJCLID1
                    // gets that price times JGBL1 plus its fixed add-on. The direct ID tests come
                    // first, so a material that matches both ways uses the direct price. Example
                    // with bHSBZ: sTJ 300, JGBL1 0.5, HSJGF 10 and book-1 HSJG 150 give
                    // 300*0.5+10-150 = 10.
                    SQL.Add("      left join ");
                    SQL.Add("      (");
                    SQL.Add("        select j3.XLXSCLHQ_BJCLID as XLXSCLHQ_BJCLID,");
                    if (bHSBZ)
                    {
                        SQL.Add("case when isnull(j3.XLXSCLHQ_BJCLID,' ')<>' ' and j3.XLXSCLHQ_BJCLID=:pTBJCLID then :pTJ-j1.XLXSCLHQ_HSJG");
                        SQL.Add("     when isnull(j3.XLXSCLHQ_BJCLID,' ')<>' ' and j3.XLXSCLHQ_BJCLID=:pLBJCLID then :pLJ-j1.XLXSCLHQ_HSJG");
                        SQL.Add("     when isnull(j3.XLXSCLHQ_JGYBJCLID1,' ')<>' ' and j3.XLXSCLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*j3.XLXSCLHQ_JGBL1+j3.XLXSCLHQ_HSJGF-j1.XLXSCLHQ_HSJG");
                        SQL.Add("     when isnull(j3.XLXSCLHQ_JGYBJCLID1,' ')<>' ' and j3.XLXSCLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*j3.XLXSCLHQ_JGBL1+j3.XLXSCLHQ_HSJGF-j1.XLXSCLHQ_HSJG");
                        SQL.Add("                   else j3.XLXSCLHQ_HSJG-j1.XLXSCLHQ_HSJG end as CLJG ");
                    }
                    else
                    {
                        SQL.Add("case when isnull(j3.XLXSCLHQ_BJCLID,' ')<>' ' and j3.XLXSCLHQ_BJCLID=:pTBJCLID then :pTJ-j1.XLXSCLHQ_WSJG");
                        SQL.Add("     when isnull(j3.XLXSCLHQ_BJCLID,' ')<>' ' and j3.XLXSCLHQ_BJCLID=:pLBJCLID then :pLJ-j1.XLXSCLHQ_WSJG");
                        SQL.Add("     when isnull(j3.XLXSCLHQ_JGYBJCLID1,' ')<>' ' and j3.XLXSCLHQ_JGYBJCLID1=:pTBJCLID then :pTJ*j3.XLXSCLHQ_JGBL1+j3.XLXSCLHQ_WSJGF-j1.XLXSCLHQ_WSJG");
                        SQL.Add("     when isnull(j3.XLXSCLHQ_JGYBJCLID1,' ')<>' ' and j3.XLXSCLHQ_JGYBJCLID1=:pLBJCLID then :pLJ*j3.XLXSCLHQ_JGBL1+j3.XLXSCLHQ_WSJGF-j1.XLXSCLHQ_WSJG");
                        SQL.Add("                   else j3.XLXSCLHQ_WSJG-j1.XLXSCLHQ_WSJG end as CLJG ");
                    }
                    SQL.Add("         from XLXSCLHQ j1,XLXSCLHQ j3");
                    SQL.Add("         left join XLXSBJCL on XLXSBJCL_BJCLID=j3.XLXSCLHQ_BJCLID");
                    SQL.Add("         where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSCLHQ_JGBID=:pJGBID3");
                    SQL.Add("           and j1.XLXSCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                    SQL.Add("       ) jj on XLXSCLHQ_BJCLID=XLXSJGBYLLM_BJCLID");
                    // Each parameter is bound only in the branch whose SQL text uses it. sTJ and
                    // sLJ are converted with StrToFloat before binding.
                    SQL.ParamByName("pTBJCLID").Value = sTBJCLID.Trim();
                    SQL.ParamByName("pLBJCLID").Value = sLBJCLID.Trim();
                    SQL.ParamByName("pTJ").Value = CMISproConvert.StrToFloat(sTJ);
                    SQL.ParamByName("pLJ").Value = CMISproConvert.StrToFloat(sLJ);
                }
                SQL.Add("  where XLXSJGBYLLM_JGBID=:pJGBID1");
                SQL.Add("    and XLXSJGBYLLM_JJFPSJ=:pJJFPSJ");
                SQL.Add("    and XLXSJGBYLLM_JGCZBID=:pJGCZBID");
                SQL.Add("    and XLXSJGBYLLM_JGCZBBBID=:pJGCZBBBID");
                SQL.Add("  group by XLXSJGBYLLM_JGBID,XLXSJGBYLLM_JJFPSJ,XLXSJGBYLLM_JGCZBID,XLXSJGBYLLM_JGCZBBBID");
                // The pivot is joined back on all four keys, so only the mapping that belongs to
                // the requested line contributes.
                SQL.Add(") JGCZBCLHQ on JGBID=XLXSJGBCLQD_JGBID and JJFPSJ=XLXSJGBCLQD_JJFPSJ and JGCZBID=XLXSJGBCLQD_JGCZBID and JGCZBBBID=XLXSJGBCLQD_JGCZBBBID ");
                SQL.Add("where XLXSJGBCLQD_JGBID=:pJGBID1 and XLXSJGBCLQD_XH=:pJGBXH1");

                SQL.ParamByName("pJGBID1").Value = sJGBID1;
                SQL.ParamByName("pJGBXH1").Value = sJGBXH1;
                SQL.ParamByName("pJGBID3").Value = sJGBID3;
                SQL.ParamByName("pJJFPSJ").Value = sJJFPSJ;
                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;

                DataSet dataSet1 = DBERP.OpenDataSet(SQL);
                if (dataSet1.Tables[0].Rows.Count > 0)
                {
                    // The sum is read back as text and converted; any rows beyond the first are
                    // ignored.
                    rCLCBC = CMISproConvert.StrToFloat(dataSet1.Tables[0].Rows[0]["CLCBC"].ToString());
                }
            }
            return rCLCBC;
        }

        /// <summary>
        /// Adds quote-level material prices for sBJDID, derived from the two given prices fTJ and
        /// fLJ, and then derives item prices from them. Does nothing unless sBJDHQLY is 2.
        /// </summary>
        public static void InsertXLXSBJDCLHQ_WLHQ(TDatabase dberp, SqlBuilder SQL, string sBJDHQLY, string sBJDID, string sBJRQ, bool bHSBZ, string sTBJCLID, string sLBJCLID, double fTJ, double fLJ, string sWHR, string sWHRID)
        {
            if (sBJDHQLY.Equals("2"))//用基准价核减=存铂金基准价与事业部定制合同价的差值
            {
                // This decimal count is the RoundFix precision for both computed prices.
                string sPriceDecimal = XLBJDUtils.BJCLPriceDecimal.ToString().Trim();
                SQL.Clear();
                SQL.Add(" merge into XLXSBJDCLHQ tag ");
                SQL.Add(" using (   ");
                // With bHSBZ, fTJ and fLJ are treated as tax-inclusive: HSJG takes them as given
                // and CLJG removes ZZSL percent, so 226 at ZZSL 13 gives 226/1.13 = 200. The else
                // branch treats them as tax-exclusive and adds ZZSL instead, turning 200 into 226.
                // Linked materials use the given price times JGBL1 plus the fixed add-on. All
                // other materials keep their book price.
                if (bHSBZ)
                {
                    SQL.Add("        select :pBJDID as BJDID, BJCLID,");
                    SQL.Add(string.Format("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}/(1+ZZSL/100.0)",
                                      fTJ));
                    SQL.Add(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {0}/(1+ZZSL/100.0)",
                                      fLJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then {0}/(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF",
                                      fTJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then {0}/(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF",
                                      fLJ));
                    SQL.Add("                   else XLXSCLHQ_WSJG end," + sPriceDecimal + ") as CLJG,");

                    SQL.Add(string.Format("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}",
                                            fTJ));
                    SQL.Add(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {0}",
                                            fLJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then {0}*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF",
                                            fTJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then {0}*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF",
                                            fLJ));
                    SQL.Add("                   else XLXSCLHQ_HSJG end," + sPriceDecimal + ") as HSJG, ");
                    SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                    SQL.Add("          XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1 ");
                    SQL.Add("         from XLXSCLHQ,");
                    SQL.Add("              (");
                    // For each material in the book with the fixed JGBID literal, this picks the
                    // latest version whose validity starts on or before sBJRQ and has not ended by
                    // then. Materials flagged TYBZ Y are skipped. The outer join then fetches that
                    // version's columns.
                    SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID1,XLXSBJCL_ZZSL as ZZSL,");
                    SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("                 from XLXSCLHQ");
                    SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ' and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                    SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) ");
                    SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    SQL.Add("               ) a");
                    SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                else
                {
                    SQL.Add("        select :pBJDID as BJDID, BJCLID,");
                    SQL.Add(string.Format("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}",
                                     fTJ));
                    SQL.Add(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {0}",
                                      fLJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then {0}*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF",
                                      fTJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then {0}*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF",
                                      fLJ));
                    SQL.Add("                   else XLXSCLHQ_WSJG end," + sPriceDecimal + ") as CLJG, ");

                    SQL.Add(string.Format("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}*(1+ZZSL/100.0)",
                                      fTJ));
                    SQL.Add(string.Format("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {0}*(1+ZZSL/100.0)",
                                      fLJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then {0}*(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF",
                                      fTJ));
                    SQL.Add(string.Format("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then {0}*(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF",
                                      fLJ));
                    SQL.Add("                   else XLXSCLHQ_HSJG end," + sPriceDecimal + ") as HSJG, ");
                    SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                    SQL.Add("          XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1 ");
                    SQL.Add("         from XLXSCLHQ,");
                    SQL.Add("              (");
                    SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID1,XLXSBJCL_ZZSL as ZZSL,");
                    SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("                 from XLXSCLHQ");
                    SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ' and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                    SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) ");
                    SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    SQL.Add("               ) a");
                    SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                SQL.Add(" ) sor ");
                // Matches on quote and material and inserts only when no row exists, so prices
                // already stored for this quote stay unchanged.
                SQL.Add(" on ( tag.XLXSBJDCLHQ_BJDID = :pBJDID and tag.XLXSBJDCLHQ_BJCLID = sor.BJCLID ) ");
                SQL.Add(" when not matched then ");
                SQL.Add(" insert (XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                SQL.Add(" XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1,XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                SQL.Add(" values (sor.BJDID,sor.BJCLID,sor.CLJG,sor.HSJG,sor.XLXSCLHQ_WSJGF,sor.XLXSCLHQ_HSJGF,");
                SQL.Add(" sor.XLXSCLHQ_JGYBJCLID1,sor.XLXSCLHQ_WSJG1,sor.XLXSCLHQ_HSJG1,sor.XLXSCLHQ_JGBL1,");
                SQL.Add(" :pWHR,:pWHRID,:pWHSJ) ");
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                // Null material IDs are bound as empty strings.
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID ?? "";
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID ?? "";
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                // WHSJ records the local clock of the running process at the time of the call.
                SQL.ParamByName("pWHSJ").Value = DateTime.Now;
                dberp.ExecSQL(SQL);
                // Runs after the insert because item prices are derived from the XLXSBJDCLHQ rows
                // just written. It reuses the same builder and clears its text first.
                MergeQuoteMaterialPrices(dberp, SQL, sBJDID, sBJRQ, sWHR, sWHRID);
            }
        }

        /// <summary>
        /// 根据材料的计算逻辑 生成报价明细物料价格
        /// </summary>
        public static void MergeQuoteMaterialPrices(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJRQ, string sWHR, string sWHRID)
        {
            // Inserts missing item price rows for quote sBJDID, covering only items whose material
            // has BJHQ 2 and a non-blank JGYBJCLID. The builder is cleared first, so any SQL the
            // caller left in it is discarded.
            SQL.Clear();
            SQL.Add("merge into XLXSBJDWLHQ ");
            SQL.Add("using ");
            SQL.Add("( ");
            SQL.Add("select :pBJDID as BJDID,XLXSBJCLWL_WLID as WLID, ");
            // When the quote holds a price for the linked material, the item price is that price
            // times the item's JGBL1 plus its fixed add-on; 200 with JGBL1 0.8 and WSJGF 5 gives
            // 165. Without a quote price, the item keeps its general book price, or 0 if it has
            // none. A null JGBL1 makes the product 0, leaving only the add-on.
            SQL.Add("case when XLXSBJDCLHQ_BJCLID is null then isnull(XLXSWLHQ_WSJG,0) else isnull(XLXSBJDCLHQ_WSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_WSJGF,0) end as WSJG, ");
            SQL.Add("case when XLXSBJDCLHQ_BJCLID is null then isnull(XLXSWLHQ_HSJG,0) else isnull(XLXSBJDCLHQ_HSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_HSJGF,0) end as HSJG, ");
            SQL.Add("isnull(XLXSWLHQ_WSJGF,0) as WSJGF,isnull(XLXSWLHQ_HSJGF,0) as HSJGF, ");
            SQL.Add("isnull(XLXSBJDCLHQ_WSJG,0) as WSJG1,isnull(XLXSBJDCLHQ_HSJG,0) as HSJG1,isnull(XLXSWLHQ_JGBL1,0) as JGBL1,isnull(XLXSWLHQ_JGYBJCLID1,' ') as JGYBJCLID1 ");
            SQL.Add("from XLXSBJCLWL ");
            SQL.Add("left join ");
            SQL.Add(" (select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG,XLXSWLHQ_WSJGF,XLXSWLHQ_HSJGF,");
            SQL.Add("         XLXSWLHQ_JGYBJCLID1,XLXSWLHQ_WSJG1,XLXSWLHQ_HSJG1,XLXSWLHQ_JGBL1 ");
            SQL.Add("   from XLXSWLHQ,");
            SQL.Add("   (");
            // Takes the latest item price version effective on sBJRQ from the blank-JGBID book,
            // one per WLID.
            SQL.Add("    select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS) as maxYXQS");
            SQL.Add("     from XLXSWLHQ");
            SQL.Add("    where XLXSWLHQ_JGBID=' '");
            SQL.Add("      and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null)");
            SQL.Add("     group by XLXSWLHQ_WLID");
            SQL.Add("   ) a ");
            SQL.Add("  where XLXSWLHQ_JGBID=' ' ");
            SQL.Add("  and XLXSWLHQ_WLID=WLID ");
            SQL.Add("  and XLXSWLHQ_YXQS=maxYXQS ");
            SQL.Add(" ) c on XLXSWLHQ_WLID=XLXSBJCLWL_WLID ");
            SQL.Add("left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID ");
            // The join goes through the material's JGYBJCLID, so each item picks up the quote
            // price of the linked material rather than of its own material.
            SQL.Add("left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJCL_JGYBJCLID ");
            SQL.Add("where XLXSBJCL_BJHQ = '2' and isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ' ");
            SQL.Add(") B on (XLXSBJDWLHQ_BJDID=B.BJDID and XLXSBJDWLHQ_WLID=B.WLID) ");
            // Item rows that already exist for the quote are kept as they are.
            SQL.Add("when not matched then ");
            SQL.Add("insert (XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJGF,");
            SQL.Add("XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_JGBL1,");
            SQL.Add("XLXSBJDWLHQ_WHR,XLXSBJDWLHQ_WHRID,XLXSBJDWLHQ_WHSJ) ");
            SQL.Add("values (B.BJDID,B.WLID,B.WSJG,B.HSJG,B.WSJGF,B.HSJGF,");
            SQL.Add("B.JGYBJCLID1,B.WSJG1,B.HSJG1,B.JGBL1,");
            SQL.Add(":pWHR,:pWHRID,:pWHSJ) ");
            SQL.ParamByName("pBJRQ").Value = sBJRQ;
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pWHR").Value = sWHR;
            SQL.ParamByName("pWHRID").Value = sWHRID;
            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
            dberp.ExecSQL(SQL);
        }
    }
}
