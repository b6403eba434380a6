/*
 * Computes material-cost and product-price figures for a quote line from ERP tables in the DBERP
 * database. GetFromJGB_BJRHQ reads the price table's mode from XLXSJGB. It either costs the
 * requested table directly, or first prices the highest matching table from the table's stored
 * list and then uses that price as the cost for the requested table. It returns its figures as
 * strings through ref parameters. GetCLCB_BJDHQ finds the product's cost template, splits the
 * template's columns into ordinary, line-material and labor groups, and sums quantity ×
 * loss-adjusted price × price ratio for each group in generated SQL. Each call opens its own
 * database handle, and the methods share no state.
 */
using System.Collections.Generic;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 构件报价单常量/方法
    /// </summary>
    public partial class XLBJDUtils
    {
        /// <summary>
        /// Fills sCPJJ (price), sJJ (net cost) and sCLCB (material cost) for one product and price
        /// table. When XLXSJGB has no row for sJGBID, or its XLXSJGB_TJYS is not 0, 1 or 2, all
        /// three come back as "0" and JgIsZero keeps the caller's value.
        /// </summary>
        public static void GetFromJGB_BJRHQ(string sXLXHID, string sXLGGID, string sST, string sDYDJ, string sJGBID, string sJGCIDS, string sBJRQ, bool bHSBZ, string sBJU002, string sBJFLID, string sJGBJLDW, string sBJU003,
           ref string sCPJJ, ref string sJJ, ref string sCLCB, ref bool JgIsZero)
        {
            TDatabase mDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder s = new SqlBuilder(mDatabase);

            double dCLCB = 0;
            double dWSCLCB = 0;
            double dCPJJ = 0;

            // Decimal places for rounding. A blank sBJU002 gives 5; any other value is parsed and
            // clamped to 0..8, so "12" becomes 8 and "-1" becomes 0.
            int iDec = (string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002));
            if (iDec < 0) iDec = 0;
            else if (iDec > 8) iDec = 8;

            s.Clear();
            // Only the first returned row is read.
            s.Add("select XLXSJGB_TJYS,XLXSJGB_JGBIDS from XLXSJGB where XLXSJGB_MXBH='JGB' and XLXSJGB_JGBID=:pJGBID ");
            s.ParamByName("pJGBID").Value = sJGBID;
            var ds = mDatabase.OpenDataSet(s);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Modes 0 and 1 cost the requested table itself.
                if (ds.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("0") ||
                    ds.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("1"))
                {
                    Dictionary<string, double> d;
                    // Both branches make the same call; they differ only in which returned figure
                    // becomes the net cost. With bHSBZ set, the CLCB figure fills both dWSCLCB and
                    // dCLCB.
                    if (bHSBZ)
                    {
                        d = GetMaterialCostTotals(sBJFLID, sJGBID, sBJRQ, sXLXHID, sXLGGID, sST, sDYDJ, sJGBJLDW, sBJU003);

                        dWSCLCB = d["CLCB"];
                        dCLCB = d["CLCB"];
                        // JgIsZero is overwritten here. It is true only when the returned entry
                        // equals exactly 1.
                        JgIsZero = d["JgIsZero"] == 1;
                    }
                    else
                    {
                        d = GetMaterialCostTotals(sBJFLID, sJGBID, sBJRQ, sXLXHID, sXLGGID, sST, sDYDJ, sJGBJLDW, sBJU003);

                        dWSCLCB = d["WSCLCB"];
                        dCLCB = d["CLCB"];
                        JgIsZero = d["JgIsZero"] == 1;
                    }

                    // Both costs are rounded before pricing, so the price is computed from the
                    // rounded net cost.
                    dCLCB = NumberUtils.RoundX(dCLCB, iDec);
                    dWSCLCB = NumberUtils.RoundX(dWSCLCB, iDec);
                    dCPJJ = GetProductPriceByCost(dWSCLCB, sJGBID, sJGCIDS, sXLXHID, sXLGGID, sST, sDYDJ);
                }
                else if (ds.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("2"))
                {
                    // Mode 2 reads the list of linked table ids stored on the header row.
                    var sJGBIDS = ds.Tables[0].Rows[0]["XLXSJGB_JGBIDS"].ToString().Trim();

                    s.Clear();
                    s.Add("select XLXSJGBMX_JGBID ");
                    s.Add("from XLXSJGBMX ");
                    // The id filter comes from CMISproDataBase.GetWhereEqual applied to the stored
                    // list; the other conditions narrow the rows to the exact product.
                    s.Add("where " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBIDS));
                    s.Add(" and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID");
                    s.Add(" and XLXSJGBMX_XLBZID=:pXLBZID and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJID");
                    s.Add(" order by XLXSJGBMX_JGBID desc");
                    s.ParamByName("pXLXHID").Value = sXLXHID;
                    s.ParamByName("pXLGGID").Value = sXLGGID;
                    s.ParamByName("pXLBZID").Value = sST;
                    // A blank level is sent as a single space to match the isnull(...,' ') on the
                    // column.
                    s.ParamByName("pDYDJID").Value = sDYDJ.Trim().Equals("") ? " " : sDYDJ.Trim();
                    ds = mDatabase.OpenDataSet(s);
                    // Without a matching row, every output stays at zero.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The rows are ordered descending by XLXSJGBMX_JGBID, so the first row
                        // holds the highest matching id.
                        var sMaxJGBID = ds.Tables[0].Rows[0]["XLXSJGBMX_JGBID"].ToString().Trim();

                        double dLMCLCB = 0;
                        Dictionary<string, double> d;
                        if (bHSBZ)
                        {
                            d = GetMaterialCostTotals(sBJFLID, sMaxJGBID, sBJRQ, sXLXHID, sXLGGID, sST, sDYDJ, sJGBJLDW, sBJU003);

                            dLMCLCB = d["CLCB"];
                            dCLCB = d["CLCB"];
                            JgIsZero = d["JgIsZero"] == 1;
                        }
                        else
                        {
                            // In this branch without bHSBZ, dCLCB takes the WSCLCB figure, whereas
                            // the mode 0/1 branch always takes CLCB.
                            d = GetMaterialCostTotals(sBJFLID, sMaxJGBID, sBJRQ, sXLXHID, sXLGGID, sST, sDYDJ, sJGBJLDW, sBJU003);

                            dLMCLCB = d["WSCLCB"];
                            dCLCB = d["WSCLCB"];
                            JgIsZero = d["JgIsZero"] == 1;
                        }

                        dCLCB = NumberUtils.RoundX(dCLCB, iDec);
                        // Prices are chained. The cost of the highest linked table is priced
                        // against that table, rounded, and then priced again against the requested
                        // sJGBID. For example, if the first call turns a cost of 100 into 120,
                        // then 120 is the cost passed for sJGBID. Both calls pass an empty
                        // sJGCIDS.
                        dWSCLCB = GetProductPriceByCost(dLMCLCB, sMaxJGBID, "", sXLXHID, sXLGGID, sST, sDYDJ);
                        dWSCLCB = NumberUtils.RoundX(dWSCLCB, iDec);
                        dCPJJ = GetProductPriceByCost(dWSCLCB, sJGBID, "", sXLXHID, sXLGGID, sST, sDYDJ);
                    }
                }
            }

            // Only the price is rounded at this point; dWSCLCB and dCLCB were already rounded
            // where they were set.
            sCPJJ = NumberUtils.RoundX(dCPJJ, iDec).ToString();
            sJJ = dWSCLCB.ToString();
            sCLCB = dCLCB.ToString();
        }

        /// <summary>
        /// 计算成本。
        /// WSCLCB=制件无税成本；
        /// CLCB=制件含税成本。
        /// </summary>
        public static Dictionary<string, double> GetCLCB_BJDHQ(string sBJDID, string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID)
        {
            // An empty sJGBID1 selects plain quote-price mode.
            return GetCLCB_BJDHQ(sBJDID, sBJRQ, sXLXHID, sXLGGID, sXLBZID, sDYDJID, "");
        }

        /// <summary>
        /// Returns a dictionary holding exactly two keys, CLCB and WSCLCB. Both are 0 when the
        /// product has no template row. When sJGBID1 is empty, both totals are negated if any
        /// costed column has a quantity but a zero tax-inclusive price. When sJGBID1 is given,
        /// prices are differences between this quote's prices and that table's prices, and the sign
        /// is never changed.
        /// </summary>
        public static Dictionary<string, double> GetCLCB_BJDHQ(string sBJDID, string sBJRQ, string sXLXHID, string sXLGGID, string sXLBZID, string sDYDJID, string sJGBID1)
        {
            double dCLCB = 0;
            double dWSCLCB = 0;
            double dXCLCB = 0;
            double dXWSCLCB = 0;
            bool JgIsZero = false;

            TDatabase mDatabase = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(mDatabase);
            
            sql.Clear();
            // Finds the product's template id and version from its XLXSCLQD row whose WPID is
            // 'ZZZZ'. Only the first row is used. A null sDYDJID throws at Trim below.
            sql.Add("select XLXSCLQD_JGCZBID, XLXSCLQD_JGCZBBBID from XLXSCLQD");
            sql.Add(" where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID");
            sql.Add(" and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
            sql.Add(" and XLXSCLQD_WPID='ZZZZ'");
            sql.ParamByName("pXLXHID").Value = sXLXHID;
            sql.ParamByName("pXLGGID").Value = sXLGGID;
            sql.ParamByName("pXLBZID").Value = sXLBZID;
            sql.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
            var ds = mDatabase.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var sJGCZBID = ds.Tables[0].Rows[0]["XLXSCLQD_JGCZBID"].ToString().Trim();
                var sJGCZBBBID = ds.Tables[0].Rows[0]["XLXSCLQD_JGCZBBBID"].ToString().Trim();

                sql.Clear();
                sql.Add("select XLJGCZBLM_CLQDL,XLJGCZBLM_BJCLID,XLXSBJCL_BJHQ,XLJGCZBML_CZBLX,isnull(XLJGCZBLM_BJRCLCB,'N') as XLJGCZBLM_BJRCLCB from XLJGCZBLM");
                sql.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID");
                sql.Add(" left join XLJGCZBML on XLJGCZBML_JGCZBID=XLJGCZBLM_JGCZBID");
                sql.Add(" where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID");
                // Columns with a blank label are dropped, and the rest come back ordered by label.
                sql.Add(" and isnull(XLJGCZBLM_CLQDL,' ')<>' '");
                sql.Add(" order by XLJGCZBLM_CLQDL");
                sql.ParamByName("pJGCZBID").Value = sJGCZBID;
                sql.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                var dsa = mDatabase.OpenDataSet(sql);

                Dictionary<string, string> drBJCL = new Dictionary<string, string>();   //型材价格用
                Dictionary<string, string> drXCBJCL = new Dictionary<string, string>(); //制件线成本
                Dictionary<string, string> drRgBJCL = new Dictionary<string, string>(); //人工成本

                // Type "B" columns and columns whose price source XLXSBJCL_BJHQ is not "2" go to
                // drBJCL. Non-"B" columns with source "2" go to drXCBJCL. Labor-flagged columns
                // are recorded in drRgBJCL as well as in their group. Dictionary.Add throws if a
                // label repeats.
                for (int i = 0; i < dsa.Tables[0].Rows.Count; i++)
                {
                    if (dsa.Tables[0].Rows[i]["XLJGCZBML_CZBLX"].ToString().Trim().Equals("B"))
                    {
                        drBJCL.Add(dsa.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsa.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                    }
                    else
                    {
                        if (dsa.Tables[0].Rows[i]["XLXSBJCL_BJHQ"].ToString().Trim().Equals("2"))
                        {
                            drXCBJCL.Add(dsa.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsa.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                        else
                        {
                            drBJCL.Add(dsa.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsa.Tables[0].Rows[i]["XLJGCZBLM_BJCLID"].ToString().Trim());
                        }
                    }

                    //人工成本
                    if (dsa.Tables[0].Rows[i]["XLJGCZBLM_BJRCLCB"].ToString().Trim().Equals("Y"))
                    {
                        drRgBJCL.Add(dsa.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim(), dsa.Tables[0].Rows[i]["XLJGCZBLM_CLQDL"].ToString().Trim());
                    }
                }

                sql.Clear();
                //材料成本=材料价格×材料数量(含损老量)*材料价格比例
                //材料成本+人工成本
                sql.Add("select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,");
                // Each label such as "第07列" is reduced to the suffix "07". The suffix names the
                // quantity, loss, ratio and price columns used for that label.
                foreach (var key in drBJCL.Keys)
                {
                    string S = key;
                    sql.Add(string.Format("XLXSCLQD_SL{0}*CLJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+",
                        S.Replace("第", "").Replace("列", "")));
                }
                // Every term ends in "+", so the literal 0 closes the sum. For example, SL07=2,
                // CLJG07=10, SHL07=5 and CLJGBL07=1 give 2×10×1.05×1 = 21.
                sql.Add("0 as WSCLCB, ");
                foreach (var key in drBJCL.Keys)
                {
                    string S = key;
                    sql.Add(string.Format("XLXSCLQD_SL{0}*HSJG{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}+",
                        S.Replace("第", "").Replace("列", "")));
                }
                sql.Add("0 as CLCB, ");

                if (drBJCL.Keys.Count > 0)
                {
                    // The never-true first WHEN lets each column append its own WHEN uniformly. If
                    // every column is a labor column, the expression reduces to else 'N'.
                    sql.Add("case when 1=0 then 'Y' ");
                    foreach (var key in drBJCL.Keys)
                    {
                        string S = key;

                        //ENDY-90，排除掉构件中人工成本复用的列
                        if (drRgBJCL.ContainsKey(S))
                        {
                            continue;
                        }

                        sql.Add(string.Format(" when (XLXSCLQD_SL{0}>0 and HSJG{0}=0) then 'Y' ",
                            S.Replace("第", "").Replace("列", "")));
                    }
                    sql.Add(" else 'N' end as JgIsZero ");
                }
                else
                {
                    sql.Add(" 'N' as JgIsZero ");
                }

                sql.Add("from XLXSCLQD ");
                sql.Add("  left join");
                sql.Add("  (");
                sql.Add("  select JGCZBID,JGCZBBBID,");
                // The pivot always produces price pairs for columns 01 to 80. Columns 01–79 are
                // emitted with a trailing comma in the loop, and column 80 is written last without
                // one.
                for (int i = 1; i < 80; i++)
                {
                    sql.Add(string.Format(" sum(CLJG{0}) as CLJG{0},sum(HSJG{0}) as HSJG{0},", i.ToString().PadLeft(2, '0')));
                }
                sql.Add("  sum(CLJG80) as CLJG80,sum(HSJG80) as HSJG80");
                sql.Add("  from");
                sql.Add("      (");
                sql.Add("      select XLJGCZBLM_JGCZBID as JGCZBID,XLJGCZBLM_JGCZBBBID as JGCZBBBID,");
                for (int i = 1; i < 80; i++)
                {
                    // Each template row puts its price only into the column matching its own
                    // label, and labor rows contribute 0. After grouping, each column's sum is the
                    // price of its single material.
                    sql.Add(string.Format(
                        " case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSBJDCLHQ_WSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG{1},",
                        "第" + i.ToString().PadLeft(2, '0') + "列", i.ToString().PadLeft(2, '0')));
                    sql.Add(string.Format(
                        " case when XLJGCZBLM_CLQDL='{0}' then isnull(XLXSBJDCLHQ_HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG{1},",
                        "第" + i.ToString().PadLeft(2, '0') + "列",i.ToString().PadLeft(2, '0')));
                }
                sql.Add(
                    "      case when XLJGCZBLM_CLQDL='第80列' then isnull(XLXSBJDCLHQ_WSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as CLJG80,");
                sql.Add(
                    "      case when XLJGCZBLM_CLQDL='第80列' then isnull(XLXSBJDCLHQ_HSJG,0.0) else 0.0 end * case when isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' then 0 else 1 end as HSJG80 ");
                sql.Add("      from XLJGCZBLM");
                // Difference mode joins, for each material, this quote's price minus table
                // sJGBID1's price.
                if (!sJGBID1.Equals(""))
                {
                    sql.Add("  left join (");
                    sql.Add("             select j3.XLXSBJDCLHQ_BJCLID as XLXSBJDCLHQ_BJCLID,");
                    sql.Add("                    j3.XLXSBJDCLHQ_HSJG-j1.XLXSCLHQ_HSJG as XLXSBJDCLHQ_HSJG,j3.XLXSBJDCLHQ_WSJG-j1.XLXSCLHQ_WSJG as XLXSBJDCLHQ_WSJG");
                    // The comma join keeps only materials priced both on the quote and in table
                    // sJGBID1. Other materials get a null price, which isnull turns into 0.
                    sql.Add("               from XLXSCLHQ j1,XLXSBJDCLHQ j3");
                    sql.Add("              where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSBJDCLHQ_BJDID=:pBJDID");   //外购构件:制件:材料(+) 入库,材料(-) 出库
                    sql.Add("                and j1.XLXSCLHQ_BJCLID=j3.XLXSBJDCLHQ_BJCLID");
                    sql.Add("             ) jj on XLXSBJDCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                    sql.ParamByName("pJGBID1").Value = sJGBID1;
                }
                else
                {
                    // Otherwise, the price is this quote's own material price, or 0 when the quote
                    // has none.
                    sql.Add("      left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLJGCZBLM_BJCLID");
                }
                sql.Add("       where XLJGCZBLM_JGCZBID=:pJGCZBID and XLJGCZBLM_JGCZBBBID=:pJGCZBBBID ");
                sql.Add("      ) b");
                // Grouping collapses the pivot to one row per template and version, which is then
                // joined back to the product's XLXSCLQD row.
                sql.Add("  group by JGCZBID,JGCZBBBID");
                sql.Add("  ) c on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID=XLXSCLQD_JGCZBBBID ");
                sql.Add("where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID");
                sql.ParamByName("pBJDID").Value = sBJDID;
                sql.ParamByName("pXLXHID").Value = sXLXHID;
                sql.ParamByName("pXLGGID").Value = sXLGGID;
                sql.ParamByName("pXLBZID").Value = sXLBZID;
                sql.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
                sql.ParamByName("pJGCZBID").Value = sJGCZBID;
                sql.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                var db = mDatabase.OpenDataSet(sql);
                // Only the first row's totals are read; any "Y" in JgIsZero marks the result.
                if (db.Tables[0].Rows.Count > 0)
                {
                    dCLCB = CMISproConvert.StrToFloat(db.Tables[0].Rows[0]["CLCB"].ToString());
                    dWSCLCB = CMISproConvert.StrToFloat(db.Tables[0].Rows[0]["WSCLCB"].ToString());

                    if (db.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y")) JgIsZero = true;
                }

                //线成本: 利用Pivot数据，通过KEY计算得出线缆成本
                if (drXCBJCL.Keys.Count > 0)
                {
                    // The line-material query is assembled from eleven pieces. The even-numbered
                    // pieces grow per column, and the odd-numbered ones are fixed text around
                    // them.
                    var SQLSTR1 = "select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,";
                    var SQLSTR2 = string.Empty;
                    var SQLSTR3 = " 0 as WSCLCB,";
                    var SQLSTR4 = string.Empty;
                    var SQLSTR5 = " 0 as CLCB, case ";
                    var SQLSTR6 = string.Empty;
                    // Closes the CASE and opens derived table d. Table d reads the per-column
                    // material ids from XLXSCLQDWL, which is joined on template, version, sequence
                    // and row number.
                    var SQLSTR7 = " else 'N' end as JgIsZero from XLXSCLQD  left join (  select XLXSCLQDWL_JGCZBID as JGCZBID,XLXSCLQDWL_JGCZBBBID as JGCZBBBID,XLXSCLQDWL_DRHH as DRHH, XLXSCLQDWL_JGCZBXH as JGCZBXH, ";
                    var SQLSTR8 = string.Empty;
                    var SQLSTR9 = " ' ' as MJBZ from XLXSCLQDWL ";
                    var SQLSTR10 = string.Empty;
                    var SQLSTR11 =
                        " ) d on JGCZBID=XLXSCLQD_JGCZBID and JGCZBBBID= XLXSCLQD_JGCZBBBID and JGCZBXH= XLXSCLQD_JGCZBXH and DRHH=XLXSCLQD_DRHH  where XLXSCLQD_XLXHID=:pXLXHID and XLXSCLQD_XLGGID=:pXLGGID and XLXSCLQD_XLBZID=:pXLBZID and XLXSCLQD_DYDJID=:pDYDJID";

                    // Counts every key in drXCBJCL, including skipped labor keys.
                    var batchCount = 0;
                    foreach (var key in drXCBJCL.Keys)
                    {
                        string S = key;
                        //ENDY-90，排除掉构件中人工成本复用的列
                        if (drRgBJCL.ContainsKey(S))
                        {
                            // Skipped labor columns still count toward batchCount and go on to
                            // the batch check, so the final flush at batchCount == Count is
                            // reached when the last key is skipped.
                            batchCount++;
                            goto CheckBatch;
                        }

                        SQLSTR2 += string.Format(
                            "XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(WSJG{0},0)+",
                            S.Replace("第", "").Replace("列", ""));
                        SQLSTR4 += string.Format(
                            "XLXSCLQD_SL{0}*(1+XLXSCLQD_SHL{0}/100)*XLXSCLQD_CLJGBL{0}*isnull(HSJG{0},0)+",
                            S.Replace("第", "").Replace("列", ""));
                        SQLSTR6 += string.Format(
                            " when (XLXSCLQD_SL{0}>0 and isnull(HSJG{0},0)=0) then 'Y' ",
                            S.Replace("第", "").Replace("列", ""));
                        SQLSTR8 +=
                            string.Format(" isnull(c{0}.WSJG,0) as WSJG{0},isnull(c{0}.HSJG,0) as HSJG{0}, ", S.Replace("第", "").Replace("列", ""));
                        // Each costed column gets its own derived table c{n}. The table resolves
                        // the material id held in that column to a price pair.
                        SQLSTR10 += " left join";
                        SQLSTR10 += " (";
                        SQLSTR10 += "  select XLXSBJCLWL_WLID,";
                        if (!sJGBID1.Equals(""))
                        {
                            // Difference mode gives 0 when the quote has no price for the
                            // material; otherwise it gives the quote price minus the default
                            // price.
                            SQLSTR10 += "    case when isnull(XLXSBJDWLHQ_WLID,' ')=' ' then 0 else XLXSBJDWLHQ_WSJG-XLXSWLHQ_WSJG end as WSJG,";
                            SQLSTR10 += "    case when isnull(XLXSBJDWLHQ_WLID,' ')=' ' then 0 else XLXSBJDWLHQ_HSJG-XLXSWLHQ_HSJG end as HSJG ";
                        }
                        else
                        {
                            // Normal mode uses the quote's own price when present, and otherwise
                            // falls back to the default price.
                            SQLSTR10 += "    case when isnull(XLXSBJDWLHQ_WLID,' ')=' ' then XLXSWLHQ_WSJG else XLXSBJDWLHQ_WSJG end as WSJG,";
                            SQLSTR10 += "    case when isnull(XLXSBJDWLHQ_WLID,' ')=' ' then XLXSWLHQ_HSJG else XLXSBJDWLHQ_HSJG end as HSJG ";
                        }
                        SQLSTR10 += "  from XLXSBJCLWL ";
                        SQLSTR10 += "left join XLXSBJDWLHQ on XLXSBJDWLHQ_BJDID=:pBJDID and XLXSBJDWLHQ_WLID=XLXSBJCLWL_WLID";
                        SQLSTR10 += "  left join";
                        SQLSTR10 += "  (";
                        SQLSTR10 += "   select WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG";
                        SQLSTR10 += "     from XLXSWLHQ,";
                        SQLSTR10 += "     (";
                        // The default price is the XLXSWLHQ row with a blank JGBID that has the
                        // latest start date among rows valid on pRQ; an open end date counts as
                        // valid. Materials without one get a null price.
                        SQLSTR10 += "      select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS";
                        SQLSTR10 += "        from XLXSWLHQ";
                        SQLSTR10 += "       where XLXSWLHQ_JGBID=' '";
                        SQLSTR10 += "         and XLXSWLHQ_YXQS<=:pRQ and (XLXSWLHQ_YXQZ>=:pRQ or XLXSWLHQ_YXQZ is null)";
                        SQLSTR10 += "      group by XLXSWLHQ_WLID";
                        // Alias names carry the column suffix, so several columns' joins can sit
                        // in one query without name clashes.
                        SQLSTR10 += string.Format(") a{0} ", S.Replace("第", "").Replace("列", ""));
                        SQLSTR10 += "     where XLXSWLHQ_JGBID=' '";
                        SQLSTR10 += "       and XLXSWLHQ_WLID=WLID";
                        SQLSTR10 += "       and XLXSWLHQ_YXQS=maxYXQS";
                        SQLSTR10 += string.Format(") WLJGB{0} on WLJGB{0}.WLID=XLXSBJCLWL_WLID", S.Replace("第", "").Replace("列", ""));
                        SQLSTR10 += string.Format(") c{0} on c{0}.XLXSBJCLWL_WLID=XLXSCLQDWL_WLID{0} ",
                            S.Replace("第", "").Replace("列", ""));

                        batchCount++;
                        CheckBatch:
                        // A query runs every 25 keys and once more at the last key, when the batch
                        // holds a costed key. For example, 60 keys give queries after keys 25, 50
                        // and 60.
                        if ((batchCount % 25 == 0 || batchCount == drXCBJCL.Count) && SQLSTR2 != string.Empty)
                        {
                            // Pieces must be added in this order: select list, WSCLCB terms, CLCB
                            // terms, CASE branches, derived table d, then the per-column joins and
                            // the outer join condition.
                            sql.Clear();
                            sql.Add(SQLSTR1);
                            sql.Add(SQLSTR2);
                            sql.Add(SQLSTR3);
                            sql.Add(SQLSTR4);
                            sql.Add(SQLSTR5);
                            sql.Add(SQLSTR6);
                            sql.Add(SQLSTR7);
                            sql.Add(SQLSTR8);
                            sql.Add(SQLSTR9);
                            sql.Add(SQLSTR10);
                            sql.Add(SQLSTR11);
                            sql.ParamByName("pBJDID").Value = sBJDID;
                            sql.ParamByName("pRQ").Value = sBJRQ;
                            sql.ParamByName("pXLXHID").Value = sXLXHID;
                            sql.ParamByName("pXLGGID").Value = sXLGGID;
                            sql.ParamByName("pXLBZID").Value = sXLBZID;
                            sql.ParamByName("pDYDJID").Value = sDYDJID.Trim().Equals("") ? " " : sDYDJID.Trim();
                            var db1 = mDatabase.OpenDataSet(sql);
                            if (db1.Tables[0].Rows.Count > 0)
                            {
                                // Batch results are added together; a "Y" from any batch sets
                                // JgIsZero for the whole call.
                                dXCLCB = dXCLCB + CMISproConvert.StrToFloat(db1.Tables[0].Rows[0]["CLCB"].ToString());
                                dXWSCLCB = dXWSCLCB + CMISproConvert.StrToFloat(db1.Tables[0].Rows[0]["WSCLCB"].ToString());
                                if (db1.Tables[0].Rows[0]["JgIsZero"].ToString().Trim().Equals("Y")) JgIsZero = true;
                            }
                            // The growing pieces are emptied so the next batch starts fresh; the
                            // fixed pieces are reused as they are.
                            SQLSTR2 = string.Empty;
                            SQLSTR4 = string.Empty;
                            SQLSTR6 = string.Empty;
                            SQLSTR8 = string.Empty;
                            SQLSTR10 = string.Empty;
                        }
                    }
                }
            }

            // Each total is the general-material sum plus the line-material sum.
            Dictionary<string, double> r = new Dictionary<string, double>();
            if (!sJGBID1.Equals(""))
            {
                //这里主要是在车间汇总中查询计算出的成本是一样的与车间明细不一样
                r.Add("CLCB", dCLCB + dXCLCB);
                r.Add("WSCLCB", dWSCLCB + dXWSCLCB);
            }
            else
            {
                // A missing price turns both totals negative. For example, 120 + 30 with one
                // zero-priced column gives -150.
                if (JgIsZero)
                {
                    r.Add("CLCB", (dCLCB + dXCLCB)*-1);
                    r.Add("WSCLCB", (dWSCLCB + dXWSCLCB)*-1);
                }
                else
                {
                    r.Add("CLCB", dCLCB + dXCLCB);
                    r.Add("WSCLCB", dWSCLCB + dXWSCLCB);
                }
            }

            return r;
        }
    }
}
