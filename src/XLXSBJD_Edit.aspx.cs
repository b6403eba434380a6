/*
 * Recalculates material cost, quote cost, price-book cost (JJ) and list price (BJ) for the lines
 * of one quote in XLXSBJDMX. The chosen lines are copied into the scratch table V_XSBJJSJGB under
 * a fresh run ID. A chain of MERGE and UPDATE statements then fills the cost and price columns,
 * picked by the action, price-source, grade and rounding parameters, with helpers from XLBJDUtils,
 * PriceFactorList, CalcUpdateJGBBJ_JGE and AddBjdJjyzRecords called between them. Unit factors are
 * applied, the results are written back to XLXSBJDMX and, when price notes apply, to XLXSBJDJJYZ.
 * One SqlBuilder is cleared and rebuilt before each statement, and later steps read columns set by
 * earlier ones, so the order matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDCalcUtils
    {
        #region CalcMaterialCostAndPrice 计算报价单获取材料成本,材料成本,价格表价与价格表标价
        /// <summary>
        /// Works on one quote sBJDID, from line number startBJDXH upward, and only on the listed
        /// line numbers when sBJDXHList is not blank. Exceptions inside the try block do not reach
        /// the caller: the message goes into sErrMsg, which is otherwise left as passed in, so the
        /// caller must check it. Exceptions from the lookups before the try do propagate, but by
        /// then no scratch rows exist. sBJDXHList and sBLBJCP must not be null, because Trim,
        /// Equals and Contains are called on them.
        /// </summary>
        public static void CalcMaterialCostAndPrice(TDatabase dberp, SqlBuilder SQL, string sBJDID, int startBJDXH, bool bHSBZ,
            string sBJRQ, string sJGBID, string sMXBH,
            string sJGBIDS, string sJGCIDS, string sBJLY, string sTJYS, string sJSBLFS, string sBJFLID, string sBJDHQLY, string sTZCLHQ, string sJGBTJYSS,
            string sBJU002, string sBJU003, string sBJU018, string sWHRID, string sWHR, string sBJDXHList, CalcAction Act, string sBLBJCP, ref string sErrMsg)
        {
            // A new ID for this run. Every scratch row inserted below carries it, and every later
            // statement on V_XSBJJSJGB filters on it together with the quote ID, so rows left by
            // other runs for the same quote are neither read nor changed. The finally block
            // deletes by the same pair of values.
            int V_XSBJJSJGB_ID = CMISproDataBase.NewID("DBERP", "V_XSBJJSJGB");
            // Maps extra unit names to numbers. The conversion CASE arms below use each value as
            // the number of meters in one such unit: going from a price per M to a price per that
            // unit multiplies by the value, so a value of 100 turns 2.5 per M into 250 per unit.
            System.Collections.Generic.Dictionary<string, double> dlenDict = XLBJDUtils.GetLenJLDWTD();
            // Settlement source of the price book sJGBID. Together with the flag read on the next
            // line, a value of A turns on the note-price handling, which runs when the list-key
            // block resets prices and again in the unit conversion of JJ and BJ.
            string sJGJLY = XLBJDUtils.GetCatalogItemById(sJGBID).SettlementSource;
            // Both flags come from the quote category sBJFLID and are compared only with "Y"; any
            // other value, including empty, takes the default path.
            string sSFJLMXBLFMJXJGEBLBJ = XLBJDUtils.GetBJFLXX(sBJFLID).QuoteAcquireCalcFlag;
            string sSFJSFMCLCBFJGBDMXLJSBJ = XLBJDUtils.GetBJFLXX(sBJFLID).SubPriceBookProductFlag;

            try
            {
                // A recalculation first clears TZCPBJ to 0 and CLCBJCLSDBZ to N on the lines the
                // insert below will pick up: same quote, start number and line list, and not
                // WGCPBZ or JGFBZ. The values written back at the end therefore start from these
                // reset flags.
                if (Act == CalcAction.ReCalc)
                {
                    //xlxsbjdmx_clcbjclsdbz //材料成本是否手动标志设置为N
                    //xlxsbjdmx_tzcpbj //单独调整了材料单价的产品标价等于N
                    SQL.Clear();
                    // Sets the flags only; prices are untouched here and are overwritten later by
                    // the write-back.
                    SQL.Add("update XLXSBJDMX set XLXSBJDMX_TZCPBJ=0,XLXSBJDMX_CLCBJCLSDBZ='N' ");
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                    // A blank list means every line from startBJDXH on. Otherwise GetWhereEqual
                    // adds a condition on the listed numbers, and both conditions must hold.
                    if (!sBJDXHList.Trim().Equals(""))
                        SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                    SQL.Add("   and XLXSBJDMX_XH>=:pstartBJDXH");
                    SQL.Add("   and XLXSBJDMX_WGCPBZ<>'Y' and XLXSBJDMX_JGFBZ<>'Y'");
                    // In JGE mode, lines whose BJLY is SSJGBBJ keep their flags. isnull turns a
                    // NULL BJLY into a space, so such lines still pass the inequality and are
                    // reset.
                    if (sMXBH.Equals("JGE"))
                    {
                        SQL.Add(" and isnull(XLXSBJDMX_BJLY,' ')<>'SSJGBBJ' ");
                    }
                    // When sBLBJCP contains the character 1, lines with JGBBJTZ Y are left out,
                    // matching the filter the insert applies for the same character.
                    if (sBLBJCP.Contains("1"))
                        SQL.Add(" and isnull(XLXSBJDMX_JGBBJTZ,' ') <> 'Y' ");
                    // The same two parameters bound again in the insert keep the reset and the
                    // insert on one set of lines.
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pstartBJDXH").Value = startBJDXH;
                    dberp.ExecSQL(SQL);
                }

                // Server time stamped on every scratch row of this run.
                DateTime dServerTime = MISproUtils.GetServerTime();

                SQL.Clear();
                // Copies each chosen quote line into the scratch table, joined with its XLXSCLQD
                // entry whose WPID is 'ZZZZ'. WGCPBZ and JGFBZ start at N and are raised later by
                // the JGF merge and the XLWGCP update. CLZL falls back to 0.0, XLXSCLQD records Y
                // or N for whether such an entry exists, and JGBJLDW starts as sBJU003 until a
                // price book supplies its own unit.
                SQL.Add("insert into V_XSBJJSJGB(V_XSBJJSJGB_ID,V_XSBJJSJGB_TIMESTAMP,V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH,V_XSBJJSJGB_XLXHID,V_XSBJJSJGB_XLGGID,V_XSBJJSJGB_XLBZID,V_XSBJJSJGB_DYDJID,V_XSBJJSJGB_WGCPBZ,V_XSBJJSJGB_JGFBZ,V_XSBJJSJGB_CLZL,V_XSBJJSJGB_XLXSCLQD,V_XSBJJSJGB_JGBJLDW,V_XSBJJSJGB_JGBMXCPBZ) ");
                SQL.Add("select :pID,:pTime,XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,'N','N',isnull(XLXSCLQD_CLZL,0.0),case when XLXSCLQD_XLXHID is null then 'N' else 'Y' end as HasCLQD,:pJGBJLDW ");
                // JGBMXCPBZ starts as N only when all three flags hold: note flag Y, settlement
                // source A and sub-price-book flag Y. The price-book link merge then sets Y for
                // lines found in the book, and the note-price steps in the list-key block act only
                // on those lines. Otherwise every line starts as Y.
                if (sSFJLMXBLFMJXJGEBLBJ == "Y" && sJGJLY == "A" && sSFJSFMCLCBFJGBDMXLJSBJ == "Y")
                    SQL.Add(" ,'N' as HasJGBMX ");
                else
                    SQL.Add(" ,'Y' as HasJGBMX ");
                // The left join keeps lines that have no list entry, which is why CLZL and the
                // XLXSCLQD flag need the fallbacks above.
                SQL.Add("  from XLXSBJDMX");
                SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID and XLXSCLQD_WPID='ZZZZ'");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                if (!sBJDXHList.Trim().Equals(""))
                    SQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
                SQL.Add("   and XLXSBJDMX_XH>=:pstartBJDXH");
                // Every action except HSBZChange and Copy skips lines already marked WGCPBZ or
                // JGFBZ. These two actions take such lines too, so their prices are rebuilt.
                if (Act != CalcAction.HSBZChange && Act != CalcAction.Copy)
                {
                    SQL.Add("   and XLXSBJDMX_WGCPBZ<>'Y' and XLXSBJDMX_JGFBZ<>'Y'  ");
                }

                // For every action except Insert, JGE mode or Copy also keeps lines whose BJLY is
                // SSJGBBJ out of the run. Copy applies this even outside JGE mode, unlike the
                // reset above.
                if (!(Act == CalcAction.Insert))
                {
                    if (sMXBH.Equals("JGE") || Act == CalcAction.Copy)
                    {
                        SQL.Add(" and isnull(XLXSBJDMX_BJLY,' ')<>'SSJGBBJ' ");
                    }
                }

                //只计算没有更新报价的初次报价的产品和只更新没有调整的价格表的数量不够的普通产品的售价用
                if (!sBLBJCP.Equals(""))
                {
                    // Same filters as the reset: 1 leaves out lines with JGBBJTZ Y, and 2 leaves
                    // out lines with WGCPBZ Y. A value such as "12" contains both characters and
                    // applies both filters.
                    if (sBLBJCP.Contains("1"))
                        SQL.Add(" and isnull(XLXSBJDMX_JGBBJTZ,' ') <> 'Y' ");
                    if (sBLBJCP.Contains("2"))
                        SQL.Add(" and isnull(XLXSBJDMX_WGCPBZ,' ') <> 'Y' ");
                }

                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                // The default price-book unit for every scratch row is the quote unit sBJU003.
                SQL.ParamByName("pJGBJLDW").Value = sBJU003;
                SQL.ParamByName("pTime").Value = dServerTime;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pstartBJDXH").Value = startBJDXH;
                // Only lines inserted here can be matched by the write-back at the end, so any
                // line filtered out keeps its stored values.
                dberp.ExecSQL(SQL);

                // Decimal places used by all rounding below. sBJU002 is parsed, 5 is used when it
                // is null or empty, and the result is clamped to 0..8, so "12" gives 8 and "-3"
                // gives 0. The value serves both as the RoundFix precision and as the exponent of
                // the 10^n scaling in the CEILING expressions.
                int iCalJLJW = (string.IsNullOrEmpty(sBJU002) ? 5 : CMISproConvert.StrToInt(sBJU002));

                if (iCalJLJW < 0)
                    iCalJLJW = 0;
                else if (iCalJLJW > 8)
                    iCalJLJW = 8;

                // While this stays false, the conversion merge before the write-back converts
                // BJDHQCLCB from CLQDJLDW to JGBJLDW. It becomes true through the JGF lookup, the
                // price-book branches when sBJDHQLY is 1, grade mode 3 and the JGE path. Both arms
                // of the stored-cost block set it false again, overriding any earlier true.
                bool hasJGFCP = false;
                // Comma-separated YZID values of price notes whose JJFS is JJ. It is filled only
                // when notes exist and, when not empty, drives the scaling of the note value
                // columns near the end.
                string BLEIDS = "";
                //获取价格表价材料成本和价格表价格与标价

                SQL.Clear();
                // Finds JGF price books in force on sBJRQ: start date on or before it, and end
                // date empty or on or after it. Only the first ID in ascending order is used when
                // several qualify.
                SQL.Add("select XLXSJGB_JGBID from XLXSJGB ");
                SQL.Add(" where XLXSJGB_MXBH='JGF' and XLXSJGB_YXQS<=:pBJRQ");
                SQL.Add("   and (XLXSJGB_YXQZ is null or XLXSJGB_YXQZ>=:pBJRQ)");
                SQL.Add(" order by XLXSJGB_JGBID");
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
                // sBJRQ is bound as given, so its format must suit the database's date comparison.
                DataSet dsJGB = dberp.OpenDataSet(SQL);
                // With no JGF book in force the step is skipped and hasJGFCP stays false until a
                // later branch sets it.
                if (dsJGB.Tables[0].Rows.Count > 0)
                {
                    string sJGFID = dsJGB.Tables[0].Rows[0]["XLXSJGB_JGBID"].ToString().Trim();
                    SQL.Clear();

                    // Prices lines straight from the JGF book. Each scratch row whose four-part
                    // product key appears there gets quote cost, cost, JJ and BJ from it, along
                    // with that row's unit and JGFBZ Y. Every later price-book step filters on
                    // JGFBZ<>'Y', so these lines keep these values until the write-back.
                    SQL.Add("merge into V_XSBJJSJGB tar ");
                    SQL.Add("using ");
                    SQL.Add("( ");
                    // With sBJU018 Y, rows in M, 米, Km or 千米 use the per-meter M columns and
                    // report unit M, so a Km row is priced per meter from here on.
                    if (sBJU018.Equals("Y"))
                    {
                        SQL.Add(" select XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID,");
                        SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSJJM else XLXSJGBMX_HSJJ end as XLXSJGBMX_HSJJ,");
                        SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSJJM else XLXSJGBMX_WSJJ end as XLXSJGBMX_WSJJ,");
                        SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSBJM else XLXSJGBMX_HSBJ end as XLXSJGBMX_HSBJ,");
                        SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSBJM else XLXSJGBMX_WSBJ end as XLXSJGBMX_WSBJ,");
                        SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then 'M' else XLXSJGBMX_JLDW end as XLXSJGBMX_JLDW ");
                    }
                    else
                    {
                        SQL.Add(" select XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID,XLXSJGBMX_DYDJID,");
                        SQL.Add("        XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ,XLXSJGBMX_HSBJ,XLXSJGBMX_WSBJ,XLXSJGBMX_JLDW");
                    }
                    SQL.Add("   from XLXSJGBMX");
                    SQL.Add("  where XLXSJGBMX_JGBID=:pJGFID");
                    SQL.Add(") sor ");
                    // The match includes run ID and quote ID, so only this run's rows are updated
                    // even though the source reads the whole book.
                    SQL.Add("on (V_XSBJJSJGB_ID=:pID ");
                    SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                    SQL.Add("    and V_XSBJJSJGB_XLXHID=XLXSJGBMX_XLXHID");
                    SQL.Add("    and V_XSBJJSJGB_XLGGID=XLXSJGBMX_XLGGID");
                    SQL.Add("    and V_XSBJJSJGB_XLBZID=XLXSJGBMX_XLBZID");
                    SQL.Add("    and V_XSBJJSJGB_DYDJID=XLXSJGBMX_DYDJID");
                    SQL.Add("   ) ");
                    // bHSBZ selects the HS columns (HSJJ, HSBJ) and otherwise the WS columns. The
                    // same choice is made in every price step below.
                    if (bHSBZ)
                    {
                        // The quote cost unit CLQDJLDW is set to the book unit here, so these
                        // lines need no conversion factor other than 1.
                        SQL.Add("when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSJGBMX_HSJJ,V_XSBJJSJGB_CLQDJLDW=XLXSJGBMX_JLDW, ");
                        SQL.Add("                             V_XSBJJSJGB_CLCB=XLXSJGBMX_HSJJ,V_XSBJJSJGB_JGBJJ=XLXSJGBMX_HSJJ,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_HSBJ,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW,");
                        SQL.Add("                             V_XSBJJSJGB_JGFBZ='Y' ");
                    }
                    else
                    {
                        SQL.Add("when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSJGBMX_WSJJ,V_XSBJJSJGB_CLQDJLDW=XLXSJGBMX_JLDW, ");
                        SQL.Add("                             V_XSBJJSJGB_CLCB=XLXSJGBMX_WSJJ,V_XSBJJSJGB_JGBJJ=XLXSJGBMX_WSJJ,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_WSBJ,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW,");
                        SQL.Add("                             V_XSBJJSJGB_JGFBZ='Y'");
                    }
                    SQL.ParamByName("pJGFID").Value = sJGFID;
                    SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);

                    // Set whenever a JGF book exists, even if no line matched it.
                    hasJGFCP = true;
                }

                // Marks lines whose product key is listed in XLWGCP. Like JGFBZ, WGCPBZ Y removes
                // them from every later price-book merge, and the write-back copies the flag into
                // the quote line.
                SQL.Clear();
                SQL.Add(@"update V_XSBJJSJGB
                            SET V_XSBJJSJGB_WGCPBZ='Y'
                            WHERE V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID
                            AND EXISTS(SELECT 1 FROM XLWGCP WHERE V_XSBJJSJGB_XLXHID=XLWGCP_XLXHID AND V_XSBJJSJGB_XLGGID=XLWGCP_XLGGID 
                            AND V_XSBJJSJGB_XLBZID=XLWGCP_XLBZID AND V_XSBJJSJGB_DYDJID=XLWGCP_DYDJID)
                        ");
                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(SQL);

                // Non-JGE quotes take the price-book paths. JGE quotes go to the else branch,
                // where all prices come from the material list.
                if (!sMXBH.Equals("JGE"))
                {
                    // If the quote category has any XLXSBJFLBJRHQCL row, each remaining line is
                    // priced one at a time through GetFromJGB_BJRHQ instead of the set-based
                    // merges. Single quotes in sBJFLID are doubled before it is embedded in the
                    // query text.
                    if (CMISproDataBase.ExistsRecord("DBERP", string.Format(@"select top 1 XLXSBJFLBJRHQCL_BJCLID from XLXSBJFLBJRHQCL where XLXSBJFLBJRHQCL_BJFLID='{0}'", (sBJFLID ?? "").Replace("'", "''"))))
                    {
                        SQL.Clear();
                        // Lines in number order, each with the unit of its sJGBID detail row. The
                        // left join leaves the unit empty for lines missing from the book.
                        SQL.Add("select V_XSBJJSJGB_BJDXH,V_XSBJJSJGB_XLXHID,V_XSBJJSJGB_XLGGID,V_XSBJJSJGB_XLBZID,V_XSBJJSJGB_DYDJID,XLXSJGBMX_JLDW");
                        SQL.Add("  from V_XSBJJSJGB");
                        SQL.Add("  left join XLXSJGBMX on XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=V_XSBJJSJGB_XLXHID and XLXSJGBMX_XLGGID=V_XSBJJSJGB_XLGGID and XLXSJGBMX_XLBZID=V_XSBJJSJGB_XLBZID and XLXSJGBMX_DYDJID=V_XSBJJSJGB_DYDJID");
                        SQL.Add(" where V_XSBJJSJGB_ID=:pID");
                        SQL.Add("   and V_XSBJJSJGB_BJDID=:pBJDID");
                        SQL.Add("   and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                        SQL.Add(" order by V_XSBJJSJGB_BJDXH");
                        SQL.ParamByName("pJGBID").Value = sJGBID;
                        SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        DataSet dset = dberp.OpenDataSet(SQL);
                        // One lookup and one UPDATE per line, so the cost grows with the number of
                        // lines in the run.
                        for (var i = 0; i < dset.Tables[0].Rows.Count; i++)
                        {
                            string V_XSBJJSJGB_BJDXH = dset.Tables[0].Rows[i]["V_XSBJJSJGB_BJDXH"].ToString().Trim();
                            string XLXSBJDMX_XLXHID = dset.Tables[0].Rows[i]["V_XSBJJSJGB_XLXHID"].ToString().Trim();
                            string XLXSBJDMX_XLGGID = dset.Tables[0].Rows[i]["V_XSBJJSJGB_XLGGID"].ToString().Trim();
                            string XLXSBJDMX_XLBZID = dset.Tables[0].Rows[i]["V_XSBJJSJGB_XLBZID"].ToString().Trim();
                            string XLXSBJDMX_DYDJID = dset.Tables[0].Rows[i]["V_XSBJJSJGB_DYDJID"].ToString().Trim();
                            string XLXSBJDMX_JLDW = dset.Tables[0].Rows[i]["XLXSJGBMX_JLDW"].ToString().Trim();
                            // An empty unit falls back to sBJU003, and the unit chosen here is
                            // what gets written to JGBJLDW.
                            if (XLXSBJDMX_JLDW.Trim().Equals(""))
                                XLXSBJDMX_JLDW = sBJU003;
                            string csJSDW = XLBJDUtils.NormalizeUnit(XLXSBJDMX_JLDW, sBJU003);
                            string sBJ = "";
                            string sJJ = "";
                            string sCB = "";
                            string sBJDHQ = "";
                            bool isJQ = false;
                            // For meter-family units with sBJU018 Y, the decimals argument is
                            // XLBJDUtils.CalcDecimalPlaces instead of sBJU002; the two calls
                            // differ only in that argument.
                            if (sBJU018.Equals("Y") && XLBJDUtils.MeterEquivalentUnits.Contains(XLXSBJDMX_JLDW.ToUpper()))
                            {
                                XLBJDUtils.GetFromJGB_BJRHQ(XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, XLXSBJDMX_DYDJID,
                                                            sJGBID, sJGCIDS, sBJRQ, bHSBZ, XLBJDUtils.CalcDecimalPlaces.ToString(), sBJFLID, XLXSBJDMX_JLDW, sBJU003,
                                                            ref sBJ, ref sJJ, ref sCB, ref isJQ);
                            }
                            else
                            {
                                XLBJDUtils.GetFromJGB_BJRHQ(XLXSBJDMX_XLXHID, XLXSBJDMX_XLGGID, XLXSBJDMX_XLBZID, XLXSBJDMX_DYDJID,
                                                            sJGBID, sJGCIDS, sBJRQ, bHSBZ, sBJU002, sBJFLID, XLXSBJDMX_JLDW, sBJU003,
                                                            ref sBJ, ref sJJ, ref sCB, ref isJQ);
                            }
                            // With source 1 the quote cost is the returned cost, negated when isJQ
                            // is set, so "12.5" becomes "-12.5". Any other source stores 0.0.
                            if (sBJDHQLY.Trim().Equals("1"))
                            {
                                if (isJQ)
                                    sBJDHQ = Convert.ToString(CMISproConvert.StrToFloat(sCB) * (-1.0));
                                else
                                    sBJDHQ = sCB;
                            }
                            else
                                sBJDHQ = "0.0";

                            SQL.Clear();
                            // Writes the four values back to this line only, matched by run ID,
                            // quote and line number. With source 1, CLQDJLDW gets the same unit as
                            // JGBJLDW; otherwise it gets a blank.
                            SQL.Add("update V_XSBJJSJGB set V_XSBJJSJGB_CLCB=:pCLCB,V_XSBJJSJGB_JGBJJ=:pJGBJJ,V_XSBJJSJGB_JGBBJ=:pJGBBJ,");
                            SQL.Add("                       V_XSBJJSJGB_JGBJLDW=:pJGBJLDW,");
                            if (sBJDHQLY.Equals("1"))
                                SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=:pBJDHQCLCB,V_XSBJJSJGB_CLQDJLDW=:pJGBJLDW");
                            else
                                SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=:pBJDHQCLCB,V_XSBJJSJGB_CLQDJLDW=' '");
                            SQL.Add(" where V_XSBJJSJGB_ID=:pID");
                            SQL.Add("   and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("   and V_XSBJJSJGB_BJDXH=:pBJDXH");
                            SQL.ParamByName("pCLCB").Value = sCB;
                            SQL.ParamByName("pJGBJJ").Value = sJJ;
                            SQL.ParamByName("pJGBBJ").Value = sBJ;
                            SQL.ParamByName("pJGBJLDW").Value = XLXSBJDMX_JLDW;
                            SQL.ParamByName("pBJDHQCLCB").Value = sBJDHQ;
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pBJDXH").Value = V_XSBJJSJGB_BJDXH;
                            dberp.ExecSQL(SQL);

                            // Only source 1 marks the quote cost as already in the price-book
                            // unit, which skips the later conversion.
                            if (sBJDHQLY.Equals("1"))
                                hasJGFCP = true;
                        }
                    }
                    else
                    {
                        //取价格表价格或根据档位实际价格
                        if (sTJYS.Equals("0") || sTJYS.Equals("1"))
                        {
                            //获取材料价格来源
                            string sCLJGLY = XLBJDUtils.GetCPLJGS();
                            // 材料价格
                            SQL.Clear();
                            // Links each line to its price-book detail row. SYJGBID is the book,
                            // and SYJGBXH is SYXH or, when SYXH is 0, the row's own XH. A YSJDZ or
                            // CLCBYSJDZ of 0 becomes 1.0, so later multiplications leave the value
                            // unchanged. Every matched line gets JGBMXCPBZ Y. With sBJLY C the
                            // detail may come from any book in sJGCIDS; otherwise it comes only
                            // from sJGBID.
                            SQL.Add("merge into V_XSBJJSJGB tar ");
                            SQL.Add("using ");
                            SQL.Add("(");
                            SQL.Add(" select XLXSJGBMX_JGBID as SYJGBID,case when XLXSJGBMX_SYXH=0 then XLXSJGBMX_XH else XLXSJGBMX_SYXH end as SYJGBXH,case when XLXSJGBMX_YSJDZ=0 then 1.0 else XLXSJGBMX_YSJDZ end as YSJDZ,case when XLXSJGBMX_CLCBYSJDZ=0 then 1.0 else XLXSJGBMX_CLCBYSJDZ end as CLCBYSJDZ,");
                            SQL.Add("        XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,XLXSJGBMX_XLBZID as XLBZID,XLXSJGBMX_DYDJID as DYDJID");
                            SQL.Add("   from XLXSJGBMX");
                            // 1=1 lets each optional condition start with and.
                            SQL.Add("   where 1=1");
                            if (sBJLY.Equals("C"))
                                SQL.Add("     and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS));
                            else
                            {
                                SQL.Add("     and XLXSJGBMX_JGBID=:pJGBID");
                                SQL.ParamByName("pJGBID").Value = sJGBID;
                            }
                            // Restricts the source to product keys already present in this run,
                            // which keeps the merge source small.
                            SQL.Add("    and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("                and V_XSBJJSJGB_XLXHID=XLXSJGBMX_XLXHID and V_XSBJJSJGB_XLGGID=XLXSJGBMX_XLGGID");
                            SQL.Add("                and V_XSBJJSJGB_XLBZID=XLXSJGBMX_XLBZID and V_XSBJJSJGB_DYDJID=XLXSJGBMX_DYDJID)");
                            SQL.Add(") sor ");
                            SQL.Add("on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("    and V_XSBJJSJGB_XLXHID=XLXHID and V_XSBJJSJGB_XLGGID=XLGGID");
                            SQL.Add("    and V_XSBJJSJGB_XLBZID=XLBZID and V_XSBJJSJGB_DYDJID=DYDJID");
                            SQL.Add(") ");
                            SQL.Add("when matched then update set V_XSBJJSJGB_SYJGBID=SYJGBID,V_XSBJJSJGB_SYJGBXH=SYJGBXH,V_XSBJJSJGB_JGBYSJDZ=YSJDZ,V_XSBJJSJGB_JGBMXCPBZ = 'Y',V_XSBJJSJGB_CLCBYSJDZ=CLCBYSJDZ ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            //获取材料成本
                            SQL.Clear();
                            // Cost step. Lines are matched through SYJGBID and SYJGBXH to a detail
                            // row's XH, so a line that points at another row through SYXH takes
                            // that row's cost. The source CLCB is JJ only on rows whose own SYXH
                            // is 0; otherwise it is 0.0. Example: a line whose detail has SYXH 7
                            // gets the CLCB of row XH 7, which is that row's JJ when its SYXH is
                            // 0.
                            SQL.Add("merge into V_XSBJJSJGB");
                            SQL.Add(" using");
                            SQL.Add(" (");
                            SQL.Add("  select XLXSJGBMX_JGBID as SYJGBID,XLXSJGBMX_XH as JGBXH,XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,XLXSJGBMX_XLBZID as XLBZID,XLXSJGBMX_DYDJID as DYDJID,");
                            if (sBJU018.Equals("Y"))
                            {
                                SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then 'M' else XLXSJGBMX_JLDW end as JLDW, ");
                                if (bHSBZ)
                                {
                                    SQL.Add("  case when XLXSJGBMX_SYXH=0.0 then (case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSJJM else XLXSJGBMX_HSJJ end) else 0.0 end as CLCB,");
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSJJM else XLXSJGBMX_HSJJ end as JGBJJ,");
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSBJM else XLXSJGBMX_HSBJ end as JGBBJ");
                                }
                                else
                                {
                                    SQL.Add("  case when XLXSJGBMX_SYXH=0.0 then (case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSJJM else XLXSJGBMX_WSJJ end) else 0.0 end as CLCB,");
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSJJM else XLXSJGBMX_WSJJ end as JGBJJ,");
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSBJM else XLXSJGBMX_WSBJ end as JGBBJ");
                                }
                            }
                            else
                            {
                                SQL.Add(" XLXSJGBMX_JLDW as JLDW, ");
                                if (bHSBZ)
                                    SQL.Add("  case when XLXSJGBMX_SYXH=0.0 then XLXSJGBMX_HSJJ else 0.0 end as CLCB,XLXSJGBMX_HSJJ as JGBJJ,XLXSJGBMX_HSBJ as JGBBJ");
                                else
                                    SQL.Add("  case when XLXSJGBMX_SYXH=0.0 then XLXSJGBMX_WSJJ else 0.0 end as CLCB,XLXSJGBMX_WSJJ as JGBJJ,XLXSJGBMX_WSBJ as JGBBJ");
                            }
                            SQL.Add("    from XLXSJGBMX");
                            SQL.Add("   where 1=1");
                            if (sBJLY.Equals("C"))
                                SQL.Add("     and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS));
                            else
                            {
                                SQL.Add("     and XLXSJGBMX_JGBID=:pJGBID");
                                SQL.ParamByName("pJGBID").Value = sJGBID;
                            }

                            SQL.Add("  ) JGB on (V_XSBJJSJGB_ID=:pID ");
                            SQL.Add("            and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("            and V_XSBJJSJGB_SYJGBID=SYJGBID");
                            SQL.Add("            and V_XSBJJSJGB_SYJGBXH=JGBXH");
                            SQL.Add("            and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                            SQL.Add("            )");
                            SQL.Add(" when matched then");
                            // The material price source from GetCPLJGS decides the cost. Source 1
                            // keeps CLCB, and source 2 scales it by the line's JGBYSJDZ, so 10
                            // with 1.2 gives 12. Source 3 keeps CLCB but clears the quote cost. In
                            // sources 1 and 2 the quote cost follows CLCB only when sBJDHQLY is 1.
                            if (sCLJGLY == "1")
                            {
                                SQL.Add(" update set V_XSBJJSJGB_CLCB=CLCB,");
                                if (sBJDHQLY.Equals("1"))
                                    SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=CLCB,V_XSBJJSJGB_CLQDJLDW=JLDW");
                                else
                                    SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=0.0,V_XSBJJSJGB_CLQDJLDW=' '");
                            }
                            else if (sCLJGLY == "2")
                            {
                                SQL.Add(" update set V_XSBJJSJGB_CLCB=CLCB*V_XSBJJSJGB_JGBYSJDZ,");
                                if (sBJDHQLY.Equals("1"))
                                    SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=CLCB*V_XSBJJSJGB_JGBYSJDZ,V_XSBJJSJGB_CLQDJLDW=JLDW");
                                else
                                    SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=0.0,V_XSBJJSJGB_CLQDJLDW=' '");
                            }
                            else if (sCLJGLY == "3")
                            {
                                SQL.Add(" update set V_XSBJJSJGB_CLCB=CLCB,");
                                SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=0.0,V_XSBJJSJGB_CLQDJLDW=' ' ");
                            }
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            //获取价格
                            SQL.Clear();
                            // Price step. JJ, BJ and unit come from the detail row with the line's
                            // own product key, not from the SYJGBXH row used for cost.
                            SQL.Add("merge into V_XSBJJSJGB");
                            SQL.Add(" using");
                            SQL.Add(" (");
                            SQL.Add("  select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,XLXSJGBMX_XLBZID as XLBZID,XLXSJGBMX_DYDJID as DYDJID,");
                            if (sBJU018.Equals("Y"))
                            {
                                SQL.Add(" case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then 'M' else XLXSJGBMX_JLDW end as JLDW, ");
                                if (bHSBZ)
                                {
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSJJM else XLXSJGBMX_HSJJ end as JGBJJ,");
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_HSBJM else XLXSJGBMX_HSBJ end as JGBBJ");
                                }
                                else
                                {
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSJJM else XLXSJGBMX_WSJJ end as JGBJJ,");
                                    SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米','Km','千米') then XLXSJGBMX_WSBJM else XLXSJGBMX_WSBJ end as JGBBJ");
                                }
                            }
                            else
                            {
                                SQL.Add(" XLXSJGBMX_JLDW as JLDW, ");
                                if (bHSBZ)
                                    SQL.Add("  XLXSJGBMX_HSJJ as JGBJJ,XLXSJGBMX_HSBJ as JGBBJ");
                                else
                                    SQL.Add("  XLXSJGBMX_WSJJ as JGBJJ,XLXSJGBMX_WSBJ as JGBBJ");
                            }

                            SQL.Add("    from XLXSJGBMX");
                            SQL.Add("   where 1=1");
                            if (sBJLY.Equals("C"))
                                SQL.Add("     and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS));
                            else
                            {
                                SQL.Add("     and XLXSJGBMX_JGBID=:pJGBID");
                                SQL.ParamByName("pJGBID").Value = sJGBID;
                            }

                            SQL.Add("  ) JGB on (V_XSBJJSJGB_ID=:pID ");
                            SQL.Add("            and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("            and V_XSBJJSJGB_XLXHID=XLXHID");
                            SQL.Add("            and V_XSBJJSJGB_XLGGID=XLGGID");
                            SQL.Add("            and V_XSBJJSJGB_XLBZID=XLBZID");
                            SQL.Add("            and V_XSBJJSJGB_DYDJID=DYDJID");
                            // WGCP and JGF lines keep the values set earlier.
                            SQL.Add("            and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'");
                            SQL.Add("            )");
                            SQL.Add(" when matched then");
                            SQL.Add(" update set V_XSBJJSJGB_JGBJJ=JGBJJ,V_XSBJJSJGB_JGBBJ=JGBBJ,");
                            SQL.Add("            V_XSBJJSJGB_JGBJLDW=JLDW ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);
                            // As in the per-line path, source 1 leaves the quote cost in the
                            // price-book unit.
                            if (sBJDHQLY.Equals("1"))
                                hasJGFCP = true;
                        }
                        //根据档位实际价格
                        else if (sTJYS.Equals("2"))
                        {

                            // Grade mode 2. Prices come from sJGBID (jgb1), and cost comes from
                            // the same product key in the books listed in sJGBIDS (jgb2). isnull
                            // makes the cost 0.0 when no such row exists. Unlike modes 0 and 1, no
                            // SYJGBID link is written here.
                            SQL.Clear();
                            SQL.Add("merge into V_XSBJJSJGB");
                            SQL.Add(" using");
                            SQL.Add(" (");
                            SQL.Add("  select jgb1.XLXSJGBMX_XLXHID as XLXHID,jgb1.XLXSJGBMX_XLGGID as XLGGID,jgb1.XLXSJGBMX_XLBZID as XLBZID,jgb1.XLXSJGBMX_DYDJID as DYDJID,");
                            if (sBJU018.Equals("Y"))
                            {
                                SQL.Add(" case when jgb1.XLXSJGBMX_JLDW in ('M','米','Km','千米') then 'M' else jgb1.XLXSJGBMX_JLDW end as JLDW, ");
                                if (bHSBZ)
                                {
                                    SQL.Add("  case when jgb2.XLXSJGBMX_JLDW in ('M','米','Km','千米') then isnull(jgb2.XLXSJGBMX_HSJJM,0.0) else isnull(jgb2.XLXSJGBMX_HSJJ,0.0) end  as CLCB,");
                                    SQL.Add("  case when jgb1.XLXSJGBMX_JLDW in ('M','米','Km','千米') then jgb1.XLXSJGBMX_HSJJM else jgb1.XLXSJGBMX_HSJJ end as JGBJJ,");
                                    SQL.Add("  case when jgb1.XLXSJGBMX_JLDW in ('M','米','Km','千米') then jgb1.XLXSJGBMX_HSBJM else jgb1.XLXSJGBMX_HSBJ end as JGBBJ");
                                }
                                else
                                {
                                    SQL.Add("  case when jgb2.XLXSJGBMX_JLDW in ('M','米','Km','千米') then isnull(jgb2.XLXSJGBMX_WSJJM,0.0) else isnull(jgb2.XLXSJGBMX_WSJJ,0.0) end  as CLCB,");
                                    SQL.Add("  case when jgb1.XLXSJGBMX_JLDW in ('M','米','Km','千米') then jgb1.XLXSJGBMX_WSJJM else jgb1.XLXSJGBMX_WSJJ end as JGBJJ,");
                                    SQL.Add("  case when jgb1.XLXSJGBMX_JLDW in ('M','米','Km','千米') then jgb1.XLXSJGBMX_WSBJM else jgb1.XLXSJGBMX_WSBJ end as JGBBJ");
                                }
                            }
                            else
                            {
                                SQL.Add(" jgb1.XLXSJGBMX_JLDW as JLDW,");
                                if (bHSBZ)
                                    SQL.Add("         isnull(jgb2.XLXSJGBMX_HSJJ,0.0) as CLCB,jgb1.XLXSJGBMX_HSJJ as JGBJJ,jgb1.XLXSJGBMX_HSBJ as JGBBJ");
                                else
                                    SQL.Add("         isnull(jgb2.XLXSJGBMX_WSJJ,0.0) as CLCB,jgb1.XLXSJGBMX_WSJJ as JGBJJ,jgb1.XLXSJGBMX_WSBJ as JGBBJ");
                            }
                            SQL.Add("    from XLXSJGBMX jgb1");
                            // GetWhereEqual expands sJGBIDS here, so in this mode it may name
                            // several books.
                            SQL.Add("    left join XLXSJGBMX jgb2 on " + CMISproDataBase.GetWhereEqual("jgb2.XLXSJGBMX_JGBID", sJGBIDS));
                            SQL.Add("                         and jgb2.XLXSJGBMX_XLXHID=jgb1.XLXSJGBMX_XLXHID and jgb2.XLXSJGBMX_XLGGID=jgb1.XLXSJGBMX_XLGGID ");
                            SQL.Add("                         and jgb2.XLXSJGBMX_XLBZID=jgb1.XLXSJGBMX_XLBZID and jgb2.XLXSJGBMX_DYDJID=jgb1.XLXSJGBMX_DYDJID ");
                            SQL.Add("   where jgb1.XLXSJGBMX_JGBID=:pJGBID");
                            SQL.Add("  ) JGB on (V_XSBJJSJGB_ID=:pID ");
                            SQL.Add("            and V_XSBJJSJGB_BJDID=:pBJDID ");
                            SQL.Add("            and V_XSBJJSJGB_XLXHID=XLXHID");
                            SQL.Add("            and V_XSBJJSJGB_XLGGID=XLGGID");
                            SQL.Add("            and V_XSBJJSJGB_XLBZID=XLBZID");
                            SQL.Add("            and V_XSBJJSJGB_DYDJID=DYDJID");
                            SQL.Add("            and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                            SQL.Add("            )");
                            SQL.Add(" when matched then");
                            SQL.Add(" update set V_XSBJJSJGB_CLCB=CLCB,V_XSBJJSJGB_JGBJJ=JGBJJ,V_XSBJJSJGB_JGBBJ=JGBBJ,");
                            SQL.Add("            V_XSBJJSJGB_JGBJLDW=JLDW,");
                            if (sBJDHQLY.Equals("1"))
                                SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=CLCB,V_XSBJJSJGB_CLQDJLDW=JLDW");
                            else
                                SQL.Add("        V_XSBJJSJGB_BJDHQCLCB=0.0,V_XSBJJSJGB_CLQDJLDW=' '");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pJGBID").Value = sJGBID;
                            dberp.ExecSQL(SQL);

                            if (sBJDHQLY.Equals("1"))
                                hasJGFCP = true;
                        }
                        //按出库单价
                        else if (sTJYS.Equals("3"))
                        {
                            // Mode 3 links each line to its sJGBID detail row as in mode 0 and
                            // sets CLCB to that row's JJ, but stores sJGBIDS itself as SYJGBID.
                            // Every later :pJGBID1 lookup compares against that stored value as
                            // one parameter, so in this mode sJGBIDS has to be a single book ID.
                            SQL.Clear();
                            SQL.Add("merge into V_XSBJJSJGB tar ");
                            SQL.Add("using ");
                            SQL.Add("(");
                            SQL.Add(" select case when XLXSJGBMX_SYXH=0 then XLXSJGBMX_XH else XLXSJGBMX_SYXH end as SYJGBXH,case when XLXSJGBMX_YSJDZ=0 then 1.0 else XLXSJGBMX_YSJDZ end as YSJDZ,case when XLXSJGBMX_CLCBYSJDZ=0 then 1.0 else XLXSJGBMX_CLCBYSJDZ end as CLCBYSJDZ,");
                            if (bHSBZ)
                                SQL.Add(" XLXSJGBMX_HSJJ as JGBJJ,");
                            else
                                SQL.Add(" XLXSJGBMX_WSJJ as JGBJJ,");
                            SQL.Add("        XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,XLXSJGBMX_XLBZID as XLBZID,XLXSJGBMX_DYDJID as DYDJID");
                            SQL.Add("   from XLXSJGBMX");
                            SQL.Add("  where XLXSJGBMX_JGBID=:pJGBID3");

                            //更改产品明细之后，后面的GetCPXHGGXBZ就没作用了，添加where条件改过之后的型号规格等匹配的产品
                            SQL.Add("    and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("                and V_XSBJJSJGB_XLXHID=XLXSJGBMX_XLXHID and V_XSBJJSJGB_XLGGID=XLXSJGBMX_XLGGID");
                            SQL.Add("                and V_XSBJJSJGB_XLBZID=XLXSJGBMX_XLBZID and V_XSBJJSJGB_DYDJID=XLXSJGBMX_DYDJID)");
                            SQL.Add(") sor ");
                            SQL.Add("on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("    and V_XSBJJSJGB_XLXHID=XLXHID and V_XSBJJSJGB_XLGGID=XLGGID");
                            SQL.Add("    and V_XSBJJSJGB_XLBZID=XLBZID and V_XSBJJSJGB_DYDJID=DYDJID");
                            SQL.Add(") ");
                            // JGBMXCPBZ is not set in this mode, so the note-price steps that
                            // require it skip these lines unless it was Y from the insert.
                            SQL.Add("when matched then update set V_XSBJJSJGB_SYJGBID=:pJGBID1,V_XSBJJSJGB_SYJGBXH=SYJGBXH,V_XSBJJSJGB_JGBYSJDZ=YSJDZ,");
                            SQL.Add(" V_XSBJJSJGB_CLCB=JGBJJ,V_XSBJJSJGB_CLCBYSJDZ=CLCBYSJDZ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pJGBID3").Value = sJGBID;
                            SQL.ParamByName("pJGBID1").Value = sJGBIDS;
                            dberp.ExecSQL(SQL);

                            //update 清单型号、报价型号
                            SQL.Clear();
                            // Computes the list product key (the QD columns) of each line. It is
                            // the key of the linked detail row SYJGBID/SYJGBXH, or the line's own
                            // key when there is no link, when the linked XH is 0, or when the line
                            // has its own XLXSCLQD entry (XLXSCLQD Y).
                            SQL.Add(@" merge into V_XSBJJSJGB tar 
                                        using (
	                                            select V_XSBJJSJGB_ID as ID,V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_XLXHID else XLXSJGBMX_XLXHID end as QDXLXHID  
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_XLGGID else XLXSJGBMX_XLGGID end as QDXLGGID  
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_XLBZID else XLXSJGBMX_XLBZID end as QDXLBZID  
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_DYDJID else XLXSJGBMX_DYDJID end as QDDYDJID  
	                                            from V_XSBJJSJGB
	                                            left join XLXSJGBMX on V_XSBJJSJGB_SYJGBID=XLXSJGBMX_JGBID and V_XSBJJSJGB_SYJGBXH=XLXSJGBMX_XH
	                                            where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'

                                            ) sor
                                            on(
	                                            tar.V_XSBJJSJGB_ID=:pID
	                                            and tar.V_XSBJJSJGB_BJDID=:pBJDID
                                                and tar.V_XSBJJSJGB_WGCPBZ<>'Y'
                                                and tar.V_XSBJJSJGB_JGFBZ<>'Y'
	                                            and tar.V_XSBJJSJGB_ID =sor.ID
	                                            and tar.V_XSBJJSJGB_BJDID=sor.BJDID
	                                            and tar.V_XSBJJSJGB_BJDXH=sor.BJDXH
                                            )
                                            when matched then update set tar.V_XSBJJSJGB_QDXLXHID =sor.QDXLXHID,
							                                             tar.V_XSBJJSJGB_QDXLGGID =sor.QDXLGGID,
							                                             tar.V_XSBJJSJGB_QDXLBZID =sor.QDXLBZID,
							                                             tar.V_XSBJJSJGB_QDDYDJID =sor.QDDYDJID    ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            SQL.Clear();
                            // Refreshes CLZL from the XLXSCLQD entry of the list key. Lines
                            // without such an entry keep the value copied at insert.
                            SQL.Add(@" merge into V_XSBJJSJGB tar 
                                        using  XLXSCLQD   sor
                                            on(
	                                            tar.V_XSBJJSJGB_ID=:pID
	                                            and tar.V_XSBJJSJGB_BJDID=:pBJDID
                                                and tar.V_XSBJJSJGB_QDXLXHID =sor.XLXSCLQD_XLXHID
                                                and tar.V_XSBJJSJGB_QDXLGGID =sor.XLXSCLQD_XLGGID
                                                and tar.V_XSBJJSJGB_QDXLBZID =sor.XLXSCLQD_XLBZID
                                                and tar.V_XSBJJSJGB_QDDYDJID =sor.XLXSCLQD_DYDJID
                                                and sor.XLXSCLQD_WPID='ZZZZ'
                                            )
                                            when matched then update set tar.V_XSBJJSJGB_CLZL =sor.XLXSCLQD_CLZL ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            //根据成本区段计算得到材料成本
                            SQL.Clear();
                            // One pass per distinct group (JGCZBID, JGCZBBBID, JJFPSJ) of list
                            // rows in the sJGBIDS book that some line of this run links to. The
                            // ordering fixes the order of the passes.
                            SQL.Add("select distinct XLXSJGBCLQD_JGCZBID,XLXSJGBCLQD_JGCZBBBID,XLXSJGBCLQD_JJFPSJ");
                            SQL.Add(" from XLXSJGBCLQD");
                            SQL.Add(" where XLXSJGBCLQD_JGBID=:pJGBID1");
                            SQL.Add("   and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                            SQL.Add("              and V_XSBJJSJGB_SYJGBID=:pJGBID1 and V_XSBJJSJGB_SYJGBXH=XLXSJGBCLQD_XH)");
                            SQL.Add(" order by XLXSJGBCLQD_JGCZBID,XLXSJGBCLQD_JGCZBBBID,XLXSJGBCLQD_JJFPSJ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pJGBID1").Value = sJGBIDS;
                            DataSet dsCLQD = dberp.OpenDataSet(SQL);
                            for (var z = 0; z < dsCLQD.Tables[0].Rows.Count; z++)
                            {
                                string sJGCZBID = dsCLQD.Tables[0].Rows[z]["XLXSJGBCLQD_JGCZBID"].ToString().Trim();
                                string sJGCZBBBID = dsCLQD.Tables[0].Rows[z]["XLXSJGBCLQD_JGCZBBBID"].ToString().Trim();
                                string sJJFPSJ = dsCLQD.Tables[0].Rows[z]["XLXSJGBCLQD_JJFPSJ"].ToString().Trim();
                                string sCLQDL = "";

                                SQL.Clear();
                                // Column labels used by this group, in label order. Each label
                                // with 第 and 列 removed becomes a column suffix, so a label 第3列
                                // addresses XLXSJGBCLQD_ZL3, CLJG3 and HSJG3. If the group has no
                                // labels, each sum below is just 0.0.
                                SQL.Add("select XLXSJGBYLLM_CLQDL,isnull(XLXSBJCL_BJHQ,'1') as XLXSBJCL_BJHQ ");
                                SQL.Add(" from XLXSJGBYLLM");
                                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSJGBYLLM_BJCLID");
                                SQL.Add(" where XLXSJGBYLLM_JGBID=:pJGBID1");
                                SQL.Add("   and XLXSJGBYLLM_JJFPSJ=:pJJFPSJ");
                                SQL.Add("   and XLXSJGBYLLM_JGCZBID=:pJGCZBID");
                                SQL.Add("   and XLXSJGBYLLM_JGCZBBBID=:pJGCZBBBID");
                                SQL.Add(" order by XLXSJGBYLLM_CLQDL");
                                SQL.ParamByName("pJGBID1").Value = sJGBIDS;
                                SQL.ParamByName("pJJFPSJ").Value = sJJFPSJ;
                                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                                DataSet ds1 = dberp.OpenDataSet(SQL);

                                SQL.Clear();
                                SQL.Add("merge into V_XSBJJSJGB tar ");
                                SQL.Add("using ");
                                SQL.Add("(");
                                SQL.Add(" select XLXSJGBCLQD_XH as JGBXH,");
                                SQL.Add(" (");
                                // C1 rounds each weight-times-price term up at iCalJLJW places
                                // before summing. With 2 places, 1.2341 becomes 123.41, CEILING
                                // gives 124, and dividing back gives 1.24. Other methods sum the
                                // raw products.
                                if (sJSBLFS.Equals("C1"))
                                {
                                    for (var i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                    {
                                        sCLQDL = ds1.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                                        SQL.Add(string.Format("CEILING(RoundFix(XLXSJGBCLQD_ZL{0}*CLJG{0}*{1},8))/{1}+", sCLQDL.Replace("第", "").Replace("列", ""), Math.Pow(10, iCalJLJW)));
                                    }
                                }
                                else
                                {
                                    for (var i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                    {
                                        sCLQDL = ds1.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                                        SQL.Add(string.Format("XLXSJGBCLQD_ZL{0}*CLJG{0}+", sCLQDL.Replace("第", "").Replace("列", "")));
                                    }
                                }
                                // The trailing 0.0 closes the chain of terms that each end in a
                                // plus sign.
                                SQL.Add("0.0) as WSCLCBC,");
                                SQL.Add(" (");
                                if (sJSBLFS.Equals("C1"))
                                {
                                    for (var i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                    {
                                        sCLQDL = ds1.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                                        SQL.Add(string.Format("CEILING(RoundFix(XLXSJGBCLQD_ZL{0}*HSJG{0}*{1},8))/{1}+", sCLQDL.Replace("第", "").Replace("列", ""), Math.Pow(10, iCalJLJW)));
                                    }
                                }
                                else
                                {
                                    for (var i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                    {
                                        sCLQDL = ds1.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                                        SQL.Add(string.Format("XLXSJGBCLQD_ZL{0}*HSJG{0}+", sCLQDL.Replace("第", "").Replace("列", "")));
                                    }
                                }
                                SQL.Add("0.0) as HSCLCBC ");
                                SQL.Add("from XLXSJGBCLQD ");
                                // Pivots price differences per label. For each material in the
                                // group, CLJGn and HSJGn sum the WS and HS differences between the
                                // current price and the base price in the sJGBIDS book (j1).
                                SQL.Add("left join (");
                                SQL.Add("  select XLXSJGBYLLM_JGBID as JGBID, XLXSJGBYLLM_JJFPSJ as JJFPSJ, XLXSJGBYLLM_JGCZBID as JGCZBID, XLXSJGBYLLM_JGCZBBBID as JGCZBBBID,");
                                for (var i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                {
                                    sCLQDL = ds1.Tables[0].Rows[i]["XLXSJGBYLLM_CLQDL"].ToString().Trim();
                                    // The label is embedded as a literal both to test
                                    // XLXSJGBYLLM_CLQDL and to name the output column, so it must
                                    // not contain a quote.
                                    SQL.Add(string.Format(" sum(case when XLXSJGBYLLM_CLQDL='{0}' then isnull(XLXSCLHQ_WSJG,0.0) else 0.0 end) as CLJG{1},", sCLQDL, sCLQDL.Replace("第", "").Replace("列", "")));
                                    SQL.Add(string.Format(" sum(case when XLXSJGBYLLM_CLQDL='{0}' then isnull(XLXSCLHQ_HSJG,0.0) else 0.0 end) as HSJG{1},", sCLQDL, sCLQDL.Replace("第", "").Replace("列", "")));
                                }
                                // A constant column closes the select list after the comma each
                                // pivot pair leaves.
                                SQL.Add("   ' ' as MJBZ ");
                                SQL.Add("  from XLXSJGBYLLM ");
                                SQL.Add("  left join (");
                                SQL.Add("             select j3.XLXSCLHQ_BJCLID as XLXSCLHQ_BJCLID,");
                                // The current price is the quote's own staged price in XLXSBJDCLHQ
                                // when one exists for the material, otherwise the sJGBID price
                                // (j3); the base is always j1. Example: weight 2 in column 1, base
                                // 10 and current 13 add 2*3 = 6 to the cost change.
                                SQL.Add("           case when isnull(XLXSBJDCLHQ_BJCLID,' ')=' ' then (j3.XLXSCLHQ_HSJG-j1.XLXSCLHQ_HSJG) else (XLXSBJDCLHQ_HSJG-j1.XLXSCLHQ_HSJG) end as XLXSCLHQ_HSJG,");
                                SQL.Add("           case when isnull(XLXSBJDCLHQ_BJCLID,' ')=' ' then (j3.XLXSCLHQ_WSJG-j1.XLXSCLHQ_WSJG) else (XLXSBJDCLHQ_WSJG-j1.XLXSCLHQ_WSJG) end as XLXSCLHQ_WSJG ");
                                SQL.Add("               from XLXSCLHQ j1,XLXSCLHQ j3");
                                SQL.Add("              left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                                SQL.Add("              where j1.XLXSCLHQ_JGBID=:pJGBID1 and j3.XLXSCLHQ_JGBID=:pJGBID3");
                                SQL.Add("                and j1.XLXSCLHQ_BJCLID=j3.XLXSCLHQ_BJCLID");
                                SQL.Add("             ) jj on XLXSCLHQ_BJCLID=XLXSJGBYLLM_BJCLID");
                                SQL.Add("  where XLXSJGBYLLM_JGBID=:pJGBID1");
                                SQL.Add("    and XLXSJGBYLLM_JJFPSJ=:pJJFPSJ");
                                SQL.Add("    and XLXSJGBYLLM_JGCZBID=:pJGCZBID");
                                SQL.Add("    and XLXSJGBYLLM_JGCZBBBID=:pJGCZBBBID");
                                SQL.Add("  group by XLXSJGBYLLM_JGBID,XLXSJGBYLLM_JJFPSJ,XLXSJGBYLLM_JGCZBID,XLXSJGBYLLM_JGCZBBBID");
                                SQL.Add(") JGCZBCLHQ on JGBID=XLXSJGBCLQD_JGBID and JJFPSJ=XLXSJGBCLQD_JJFPSJ and JGCZBID=XLXSJGBCLQD_JGCZBID and JGCZBBBID=XLXSJGBCLQD_JGCZBBBID ");
                                SQL.Add("where XLXSJGBCLQD_JGBID=:pJGBID1 and XLXSJGBCLQD_JJFPSJ=:pJJFPSJ and XLXSJGBCLQD_JGCZBID=:pJGCZBID and XLXSJGBCLQD_JGCZBBBID=:pJGCZBBBID");

                                // Only list rows linked by some line of this run are used.
                                SQL.Add("  and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_SYJGBID=:pJGBID1 and V_XSBJJSJGB_SYJGBXH=XLXSJGBCLQD_XH)");
                                SQL.Add(") sor on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_SYJGBID=:pJGBID1 and V_XSBJJSJGB_SYJGBXH=JGBXH) ");
                                // CLCBC takes the HS or WS total. C1, C2 and C3 round up at
                                // iCalJLJW places with the same CEILING scaling, so 3.141 at 2
                                // places gives 3.15. Other methods pass the total to RoundFix with
                                // iCalJLJW.
                                if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2") || sJSBLFS.Equals("C3"))
                                {
                                    if (bHSBZ)
                                        SQL.Add(string.Format(@"when matched then update set V_XSBJJSJGB_CLCBC=CEILING(RoundFix(HSCLCBC*{0},8))/{0}", Math.Pow(10, iCalJLJW)));
                                    else
                                        SQL.Add(string.Format("when matched then update set V_XSBJJSJGB_CLCBC=CEILING(RoundFix(WSCLCBC*{0},8))/{0}", Math.Pow(10, iCalJLJW)));
                                }
                                else
                                {

                                    if (bHSBZ)
                                        SQL.Add("when matched then update set V_XSBJJSJGB_CLCBC=RoundFix(HSCLCBC," + iCalJLJW.ToString() + ")");
                                    else
                                        SQL.Add("when matched then update set V_XSBJJSJGB_CLCBC=RoundFix(WSCLCBC," + iCalJLJW.ToString() + ")");
                                }
                                SQL.ParamByName("pJGBID1").Value = sJGBIDS;
                                SQL.ParamByName("pJJFPSJ").Value = sJJFPSJ;
                                SQL.ParamByName("pJGCZBID").Value = sJGCZBID;
                                SQL.ParamByName("pJGCZBBBID").Value = sJGCZBBBID;
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("pJGBID3").Value = sJGBID;
                                // Each pass touches only lines whose SYJGBXH belongs to this
                                // group, so the passes do not overwrite one another.
                                dberp.ExecSQL(SQL);
                            }

                            //产品料价格反挂上去
                            SQL.Clear();
                            // Back-fills lines linked to rows of the sJGBIDS book, using that
                            // row's JJ and BJ. CLCB becomes JJ plus the old CLCB minus BJ, JJ and
                            // BJ both become BJ plus CLCBC, and the quote cost becomes JJ plus
                            // CLCBC. Example: JJ 100, BJ 120, old CLCB 125 and CLCBC 6 give CLCB
                            // 105, prices 126 and quote cost 106. The quote cost unit is set to
                            // sBJU003.
                            SQL.Add("merge into V_XSBJJSJGB tar ");
                            SQL.Add("using ");
                            SQL.Add("(");
                            SQL.Add("select XLXSJGBMX_XH,XLXSJGBMX_JLDW,");
                            if (sBJU018.Equals("Y"))
                            {
                                // With sBJU018 Y, M rows use the per-meter columns and Km rows use
                                // the per-meter value times 1000, so the price matches the
                                // unchanged JLDW.
                                SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米') then XLXSJGBMX_HSBJM when XLXSJGBMX_JLDW in ('Km','千米') then XLXSJGBMX_HSBJM * 1000.0 else XLXSJGBMX_HSBJ end as XLXSJGBMX_HSBJ,");
                                SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米') then XLXSJGBMX_WSBJM when XLXSJGBMX_JLDW in ('Km','千米') then XLXSJGBMX_WSBJM * 1000.0 else XLXSJGBMX_WSBJ end as XLXSJGBMX_WSBJ,");
                                SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米') then XLXSJGBMX_HSJJM when XLXSJGBMX_JLDW in ('Km','千米') then XLXSJGBMX_HSJJM * 1000.0 else XLXSJGBMX_HSJJ end as XLXSJGBMX_HSJJ,");
                                SQL.Add("  case when XLXSJGBMX_JLDW in ('M','米') then XLXSJGBMX_WSJJM when XLXSJGBMX_JLDW in ('Km','千米') then XLXSJGBMX_WSJJM * 1000.0 else XLXSJGBMX_WSJJ end as XLXSJGBMX_WSJJ ");
                            }
                            else
                            {
                                SQL.Add("XLXSJGBMX_HSBJ,XLXSJGBMX_WSBJ,XLXSJGBMX_HSJJ,XLXSJGBMX_WSJJ ");
                            }
                            SQL.Add("from XLXSJGBMX ");
                            SQL.Add("where XLXSJGBMX_JGBID=:pJGBID1 ");
                            SQL.Add("  and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_SYJGBID=:pJGBID1 and V_XSBJJSJGB_SYJGBXH=XLXSJGBMX_XH)");
                            SQL.Add(") sor on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_SYJGBID=:pJGBID1 and V_XSBJJSJGB_SYJGBXH=XLXSJGBMX_XH) ");
                            // Source 2 multiplies the quote cost by JGBYSJDZ and source 4 by
                            // CLCBYSJDZ, each read as 1 when 0; every other source leaves it
                            // unscaled. GetCPLJGS is called again for each test.
                            if (XLBJDUtils.GetCPLJGS() == "2")
                            {
                                if (bHSBZ)
                                {
                                    SQL.Add("when matched then update set V_XSBJJSJGB_CLCB=XLXSJGBMX_HSJJ+(V_XSBJJSJGB_CLCB-XLXSJGBMX_HSBJ),V_XSBJJSJGB_BJDHQCLCB=(XLXSJGBMX_HSJJ+V_XSBJJSJGB_CLCBC)*(case when V_XSBJJSJGB_JGBYSJDZ=0 then 1 else V_XSBJJSJGB_JGBYSJDZ end ),V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                                    SQL.Add(" V_XSBJJSJGB_JGBJJ=XLXSJGBMX_HSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_HSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW");
                                }
                                else
                                {
                                    SQL.Add("when matched then update set V_XSBJJSJGB_CLCB=XLXSJGBMX_WSJJ+(V_XSBJJSJGB_CLCB-XLXSJGBMX_WSBJ),V_XSBJJSJGB_BJDHQCLCB=(XLXSJGBMX_WSJJ+V_XSBJJSJGB_CLCBC)*(case when V_XSBJJSJGB_JGBYSJDZ=0 then 1 else V_XSBJJSJGB_JGBYSJDZ end ),V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                                    SQL.Add(" V_XSBJJSJGB_JGBJJ=XLXSJGBMX_WSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_WSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW");
                                }
                            }
                            //特殊产品价格+数量清单（型号推荐）模式
                            else if (XLBJDUtils.GetCPLJGS() == "4")
                            {
                                if (bHSBZ)
                                {
                                    SQL.Add("when matched then update set V_XSBJJSJGB_CLCB=XLXSJGBMX_HSJJ+(V_XSBJJSJGB_CLCB-XLXSJGBMX_HSBJ),V_XSBJJSJGB_BJDHQCLCB=(XLXSJGBMX_HSJJ+V_XSBJJSJGB_CLCBC)*(case when V_XSBJJSJGB_CLCBYSJDZ=0 then 1 else V_XSBJJSJGB_CLCBYSJDZ end ),V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                                    SQL.Add(" V_XSBJJSJGB_JGBJJ=XLXSJGBMX_HSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_HSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW");
                                }
                                else
                                {
                                    SQL.Add("when matched then update set V_XSBJJSJGB_CLCB=XLXSJGBMX_WSJJ+(V_XSBJJSJGB_CLCB-XLXSJGBMX_WSBJ),V_XSBJJSJGB_BJDHQCLCB=(XLXSJGBMX_WSJJ+V_XSBJJSJGB_CLCBC)*(case when V_XSBJJSJGB_CLCBYSJDZ=0 then 1 else V_XSBJJSJGB_CLCBYSJDZ end ),V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                                    SQL.Add(" V_XSBJJSJGB_JGBJJ=XLXSJGBMX_WSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_WSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW");
                                }
                            }
                            else
                            {
                                if (bHSBZ)
                                {
                                    SQL.Add("when matched then update set V_XSBJJSJGB_CLCB=XLXSJGBMX_HSJJ+(V_XSBJJSJGB_CLCB-XLXSJGBMX_HSBJ),V_XSBJJSJGB_BJDHQCLCB=XLXSJGBMX_HSJJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                                    SQL.Add(" V_XSBJJSJGB_JGBJJ=XLXSJGBMX_HSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_HSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW");
                                }
                                else
                                {
                                    SQL.Add("when matched then update set V_XSBJJSJGB_CLCB=XLXSJGBMX_WSJJ+(V_XSBJJSJGB_CLCB-XLXSJGBMX_WSBJ),V_XSBJJSJGB_BJDHQCLCB=XLXSJGBMX_WSJJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                                    SQL.Add(" V_XSBJJSJGB_JGBJJ=XLXSJGBMX_WSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBBJ=XLXSJGBMX_WSBJ+V_XSBJJSJGB_CLCBC,V_XSBJJSJGB_JGBJLDW=XLXSJGBMX_JLDW");
                                }
                            }
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pJGBID1").Value = sJGBIDS;
                            SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                            dberp.ExecSQL(SQL);

                            //价格策略是否包含纪要明细
                            DataSet dsJGBYZ_JGE = new DataSet();
                            //获取了对应的纪要
                            XLBJDUtils.GetdsJGBYZ_JGE(sJGBID, ref dsJGBYZ_JGE);
                            // If the price book has notes, CalcUpdateJGBBJ_JGE applies them to
                            // this run's rows, and the IDs of notes whose JJFS is JJ are gathered
                            // for the note value scaling. Without notes, AddBjdJjyzRecords is
                            // called for the run with empty note fields.
                            if (dsJGBYZ_JGE.Tables[0].Rows.Count > 0)
                            {
                                CalcUpdateJGBBJ_JGE(dberp, SQL, dsJGBYZ_JGE, V_XSBJJSJGB_ID, sBJDID, sMXBH, sJGBID, iCalJLJW, sJSBLFS, sWHRID, sWHR, sJGBIDS);
                                BLEIDS = "";
                                for (var jj = 0; jj < dsJGBYZ_JGE.Tables[0].Rows.Count; jj++)
                                {
                                    if (dsJGBYZ_JGE.Tables[0].Rows[jj]["XLXSTZYZ_JJFS"].ToString().Trim().Equals("JJ"))
                                    {
                                        BLEIDS = BLEIDS + dsJGBYZ_JGE.Tables[0].Rows[jj]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                                    }
                                }
                                // Removes the trailing comma so the later Split gives no empty
                                // last entry.
                                BLEIDS = BLEIDS.TrimEnd(',');
                            }
                            else
                            {
                                AddBjdJjyzRecords(dberp, SQL, V_XSBJJSJGB_ID, sBJDID, sMXBH, sJGBID, sJGBIDS, "", "", "", "", "", "", "", "", "", "");
                            }
                            // Final list price for lines with JGBYSJDZ above 0 is BJ times
                            // JGBYSJDZ, rounded by method. C1 and C2 round up at iCalJLJW places,
                            // so 10.003 with factor 1 at 2 places gives 10.01. C3 rounds at
                            // iCalJLJW places and then up to a multiple of 10, so 123.4 gives 130.
                            // Other methods use RoundFix only.
                            if (sJSBLFS.Equals("C1") || sJSBLFS.Equals("C2"))
                            {
                                SQL.Clear();
                                SQL.Add(string.Format(@"update V_XSBJJSJGB set V_XSBJJSJGB_JGBBJ=CEILING(RoundFix((V_XSBJJSJGB_JGBBJ*V_XSBJJSJGB_JGBYSJDZ)*{0},8))/{0}",
                                    Math.Pow(10, iCalJLJW)));
                                SQL.Add(" where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                                // Lines with JGBYSJDZ of 0 or below keep the BJ set before.
                                SQL.Add("   and V_XSBJJSJGB_JGBYSJDZ>0");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);
                            }
                            else if (sJSBLFS.Equals("C3"))
                            {
                                SQL.Clear();
                                SQL.Add(string.Format(@"update V_XSBJJSJGB set V_XSBJJSJGB_JGBBJ=CEILING(RoundFix(V_XSBJJSJGB_JGBBJ*V_XSBJJSJGB_JGBYSJDZ,{0})/10)*10",
                                    iCalJLJW.ToString().Trim()));
                                SQL.Add(" where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                                SQL.Add("   and V_XSBJJSJGB_JGBYSJDZ>0");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);
                            }
                            else
                            {
                                SQL.Clear();
                                SQL.Add(string.Format(@"update V_XSBJJSJGB set V_XSBJJSJGB_JGBBJ=RoundFix(V_XSBJJSJGB_JGBBJ*V_XSBJJSJGB_JGBYSJDZ,{0})",
                                    iCalJLJW));
                                SQL.Add(" where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                                SQL.Add("   and V_XSBJJSJGB_JGBYSJDZ>0");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);
                            }

                            // All three price-book modes end here with the cost counted as already
                            // in the price-book unit.
                            hasJGFCP = true;
                        }
                    }
                    //如果报价单是调整单库存调剂单等测算单据生成单据时获取暂存材料成本

                    bool hasZCCLCB = false;
                    // With sTZCLHQ Y, any staged material price row in XLXSBJDCLHQ for this quote
                    // turns on the stored-cost block below, just as sBJDHQLY 2 does. The quote ID
                    // is embedded with its quotes doubled.
                    if (sTZCLHQ.Equals("Y"))
                    {
                        if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", (sBJDID ?? "").Replace("'", "''"))))
                            hasZCCLCB = true;
                    }
                    //如果报价单获取材料成本来源是2或者有暂存材料成本，求材料成本按暂存或档位成本
                    if ((sBJDHQLY.Equals("2") || hasZCCLCB) && !sTJYS.Equals("3"))
                    {
                        // The stored-cost block runs when sBJDHQLY is 2 or staged prices exist,
                        // except in grade mode 3. Mode 1 works through list product keys; every
                        // other mode uses each line's own key in the else branch.
                        if (sTJYS.Equals("1"))
                        {

                            SQL.Clear();
                            // Same list-key rule as in mode 3, computed here because mode 1 does
                            // not run that merge.
                            SQL.Add(@" merge into V_XSBJJSJGB tar 
                                        using (
	                                            select V_XSBJJSJGB_ID as ID,V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_XLXHID else XLXSJGBMX_XLXHID end as QDXLXHID  
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_XLGGID else XLXSJGBMX_XLGGID end as QDXLGGID  
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_XLBZID else XLXSJGBMX_XLBZID end as QDXLBZID  
	                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0  or V_XSBJJSJGB_XLXSCLQD='Y' ) then V_XSBJJSJGB_DYDJID else XLXSJGBMX_DYDJID end as QDDYDJID  
	                                            from V_XSBJJSJGB
	                                            left join XLXSJGBMX on V_XSBJJSJGB_SYJGBID=XLXSJGBMX_JGBID and V_XSBJJSJGB_SYJGBXH=XLXSJGBMX_XH
	                                            where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'

                                            ) sor
                                            on(
	                                            tar.V_XSBJJSJGB_ID=:pID
	                                            and tar.V_XSBJJSJGB_BJDID=:pBJDID
                                                and tar.V_XSBJJSJGB_WGCPBZ<>'Y'
                                                and tar.V_XSBJJSJGB_JGFBZ<>'Y'
	                                            and tar.V_XSBJJSJGB_ID =sor.ID
	                                            and tar.V_XSBJJSJGB_BJDID=sor.BJDID
	                                            and tar.V_XSBJJSJGB_BJDXH=sor.BJDXH
                                            )
                                            when matched then update set tar.V_XSBJJSJGB_QDXLXHID =sor.QDXLXHID,
							                                             tar.V_XSBJJSJGB_QDXLGGID =sor.QDXLGGID,
							                                             tar.V_XSBJJSJGB_QDXLBZID =sor.QDXLBZID,
							                                             tar.V_XSBJJSJGB_QDDYDJID =sor.QDDYDJID    ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            SQL.Clear();
                            // Refreshes CLZL from the list key's entry, as in mode 3.
                            SQL.Add(@" merge into V_XSBJJSJGB tar 
                                        using  XLXSCLQD   sor
                                            on(
	                                            tar.V_XSBJJSJGB_ID=:pID
	                                            and tar.V_XSBJJSJGB_BJDID=:pBJDID
                                                and tar.V_XSBJJSJGB_QDXLXHID =sor.XLXSCLQD_XLXHID
                                                and tar.V_XSBJJSJGB_QDXLGGID =sor.XLXSCLQD_XLGGID
                                                and tar.V_XSBJJSJGB_QDXLBZID =sor.XLXSCLQD_XLBZID
                                                and tar.V_XSBJJSJGB_QDDYDJID =sor.XLXSCLQD_DYDJID 
                                                and sor.XLXSCLQD_WPID='ZZZZ'
                                            )
                                            when matched then update set tar.V_XSBJJSJGB_CLZL =sor.XLXSCLQD_CLZL ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            SQL.Clear();

                            // Writes the list keys into the quote lines themselves, so UpdateCLCB,
                            // which receives the quote ID and line range, finds the list keys in
                            // XLXSBJDMX. The following merge restores the original keys from the
                            // scratch copy. An exception from UpdateCLCB skips that restore, since
                            // the catch only records the message.
                            SQL.Add(@"merge into XLXSBJDMX tar
                                        using (
	                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,
			                                           V_XSBJJSJGB_QDXLXHID as QDXLXHID,V_XSBJJSJGB_QDXLGGID as QDXLGGID,V_XSBJJSJGB_QDXLBZID as QDXLBZID,V_XSBJJSJGB_QDDYDJID as QDDYDJID
	                                        from V_XSBJJSJGB
	                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'
                                        )sor
                                        on(
	                                        XLXSBJDMX_BJDID=:pBJDID
	                                        and XLXSBJDMX_BJDID=sor.BJDID
	                                        and XLXSBJDMX_XH =sor.BJDXH
                                        )
                                        when matched then update set XLXSBJDMX_XLXHID =sor.QDXLXHID,
							                                         XLXSBJDMX_XLGGID =sor.QDXLGGID,
							                                         XLXSBJDMX_XLBZID =sor.QDXLBZID,
							                                         XLXSBJDMX_DYDJID =sor.QDDYDJID ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);

                            // 更新成本份额
                            PriceFactorList.UpdateCLCB(dberp, SQL,
                                                        sJGBID, "", "", iCalJLJW, sJSBLFS, sWHRID, sWHR, 0.0, sJGBIDS, "", "",
                                                        0.0, 0.0, sBJDID, startBJDXH, sBJDXHList, sBJU003);

                            SQL.Clear();
                            // Restores each line's own product key from the scratch row, undoing
                            // the swap made before UpdateCLCB.
                            SQL.Add(@"merge into XLXSBJDMX tar
                                        using (
	                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,
			                                           V_XSBJJSJGB_XLXHID as XLXHID,V_XSBJJSJGB_XLGGID as XLGGID,V_XSBJJSJGB_XLBZID as XLBZID,V_XSBJJSJGB_DYDJID as DYDJID
	                                        from V_XSBJJSJGB
	                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'
                                        )sor
                                        on(
	                                        XLXSBJDMX_BJDID=:pBJDID
	                                        and XLXSBJDMX_BJDID=sor.BJDID
	                                        and XLXSBJDMX_XH =sor.BJDXH
                                        )
                                        when matched then update set XLXSBJDMX_XLXHID =sor.XLXHID,
							                                         XLXSBJDMX_XLGGID =sor.XLGGID,
							                                         XLXSBJDMX_XLBZID =sor.XLBZID,
							                                         XLXSBJDMX_DYDJID =sor.DYDJID ");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);


                            //获取材料清单中的价格表成本
                            SQL.Clear();
                            // Quote cost comes from the list entry's JGBHSCB or JGBWSCB per bHSBZ,
                            // with unit sBJU003. With source 3, only lines with their own XLXSCLQD
                            // entry take it here; the mapping steps below fill the rest.
                            SQL.Add("merge into V_XSBJJSJGB tar ");
                            SQL.Add("using ");
                            SQL.Add("( ");
                            SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGBHSCB,XLXSCLQD_JGBWSCB");
                            SQL.Add("   from XLXSCLQD");
                            SQL.Add("  where exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                            SQL.Add("                  and V_XSBJJSJGB_QDXLXHID=XLXSCLQD_XLXHID and V_XSBJJSJGB_QDXLGGID=XLXSCLQD_XLGGID ");
                            SQL.Add("                  and V_XSBJJSJGB_QDXLBZID=XLXSCLQD_XLBZID and V_XSBJJSJGB_QDDYDJID=XLXSCLQD_DYDJID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                            SQL.Add("               )");
                            SQL.Add(" ) sor ");
                            SQL.Add(" on (V_XSBJJSJGB_ID=:pID ");
                            SQL.Add("     and V_XSBJJSJGB_BJDID=:pBJDID ");
                            SQL.Add("     and sor.XLXSCLQD_XLXHID=V_XSBJJSJGB_QDXLXHID ");
                            SQL.Add("     and sor.XLXSCLQD_XLGGID=V_XSBJJSJGB_QDXLGGID ");
                            SQL.Add("     and sor.XLXSCLQD_XLBZID=V_XSBJJSJGB_QDXLBZID ");
                            SQL.Add("     and sor.XLXSCLQD_DYDJID=V_XSBJJSJGB_QDDYDJID ");
                            SQL.Add("     and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                            // GetCPLJGS is queried again here and in the branches below; each call
                            // is independent.
                            if (XLBJDUtils.GetCPLJGS() == "3")
                            {
                                SQL.Add(" and V_XSBJJSJGB_XLXSCLQD='Y' ");
                            }
                            SQL.Add("    ) ");
                            if (bHSBZ)
                                SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                            else
                                SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                            dberp.ExecSQL(SQL);

                            //价格表纪要的时候按照计价单位同档的产品进行价格调整，价格表纪要 ，直接设置成为纪要上的价格，纪要上的价格是没有明细的，按照计价单位调整的。
                            if (sSFJLMXBLFMJXJGEBLBJ == "Y" && sJGJLY == "A")
                            {
                                //如果明细是计价单位同档不用按张数计算的产品设置为价格
                                SQL.Clear();
                                // For price-book lines, both prices become the quote cost before
                                // the notes are applied again.
                                SQL.Add(" update V_XSBJJSJGB set V_XSBJJSJGB_JGBJJ = V_XSBJJSJGB_BJDHQCLCB,V_XSBJJSJGB_JGBBJ= V_XSBJJSJGB_BJDHQCLCB where V_XSBJJSJGB_ID=:pID  and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);

                                //先把产品型号修改为清单用的型号
                                SQL.Clear();
                                // Swaps in the list keys so the notes match list products; a merge
                                // further down swaps them back.
                                SQL.Add(@"update V_XSBJJSJGB  set V_XSBJJSJGB_XLXHID =V_XSBJJSJGB_QDXLXHID ,V_XSBJJSJGB_XLGGID=V_XSBJJSJGB_QDXLGGID,V_XSBJJSJGB_XLBZID =V_XSBJJSJGB_QDXLBZID,V_XSBJJSJGB_DYDJID=V_XSBJJSJGB_QDDYDJID  ");
                                SQL.Add(@" where  V_XSBJJSJGB_ID=:pID  and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);

                                //再次调用价格表纪要的计算规则
                                DataSet dsJGBYZ_JGE = new DataSet();
                                //获取了对应的纪要
                                XLBJDUtils.GetdsJGBYZ_JGE(sJGBID, ref dsJGBYZ_JGE);
                                // The note rules run a second time on the swapped keys. The note
                                // set is fetched again and not reused from the earlier branch.
                                CalcUpdateJGBBJ_JGE(dberp, SQL, dsJGBYZ_JGE, V_XSBJJSJGB_ID, sBJDID, sMXBH, sJGBID, iCalJLJW, sJSBLFS, sWHRID, sWHR, sJGBIDS);

                                // 如果没有纪要，按原始价调整系数更新价格表标价
                                if (dsJGBYZ_JGE.Tables[0].Rows.Count == 0)
                                {
                                    SQL.Clear();
                                    // With no notes, BJ is JJ times JGBYSJDZ, with 0 read as 1.
                                    SQL.Add(" update V_XSBJJSJGB set V_XSBJJSJGB_JGBBJ =V_XSBJJSJGB_JGBJJ*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end)  where V_XSBJJSJGB_ID=:pID  and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                                    SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                    SQL.ParamByName("pBJDID").Value = sBJDID;
                                    dberp.ExecSQL(SQL);
                                }


                                // 还原产品型号规格等与报价型号规格的修改
                                SQL.Clear();
                                // Restores keys from XLXSBJDMX, which again holds the original
                                // keys after the restore that followed UpdateCLCB.
                                SQL.Add(@"merge into V_XSBJJSJGB tar
                                        using (
	                                        select XLXSBJDMX_BJDID as BJDID,XLXSBJDMX_XH as BJDXH,
			                                           XLXSBJDMX_XLXHID as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,XLXSBJDMX_DYDJID as DYDJID
	                                        from XLXSBJDMX
	                                        where XLXSBJDMX_BJDID=:pBJDID 
                                        )sor
                                        on(
                                            V_XSBJJSJGB_ID=:pID and 
	                                        V_XSBJJSJGB_BJDID=:pBJDID
	                                        and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y'
	                                        and V_XSBJJSJGB_BJDXH =sor.BJDXH
                                        )
                                        when matched then update set V_XSBJJSJGB_XLXHID =sor.XLXHID,
							                                         V_XSBJJSJGB_XLGGID =sor.XLGGID,
							                                         V_XSBJJSJGB_XLBZID =sor.XLBZID,
							                                         V_XSBJJSJGB_DYDJID =sor.DYDJID ");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);


                                //删除价格表价部分的件要信息，已经使用了明细计算了，就不需要获取之前那部分了
                                SQL.Clear();
                                // Removes this quote's note detail rows for price-book lines with
                                // JGBYSJDZ above 1; lines at 1 or below keep theirs.
                                SQL.Add(@"delete from XLXSBJDJJYZ 
                                    where exists(
		                                    select 1 from V_XSBJJSJGB 
		                                    where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y'  and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y'
		                                    and V_XSBJJSJGB_BJDID=XLXSBJDJJYZ_BJDID and V_XSBJJSJGB_BJDXH =XLXSBJDJJYZ_XH
		                                    and V_XSBJJSJGB_JGBYSJDZ>1
	                                    )");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);

                            }
                            //如果计费口径里面设置的型号推荐，则不用修改产品，只需要修改报价单明细里面的暂存报价
                            if (XLBJDUtils.GetCPLJGS() == "2")
                            {
                                // Source 2: lines without their own list entry (XLXSCLQD N) take
                                // the list cost of their list key times JGBYSJDZ. Lines that have
                                // one keep the value set from XLXSCLQD just before.
                                SQL.Clear();
                                SQL.Add("merge into V_XSBJJSJGB tar ");
                                SQL.Add("using ");
                                SQL.Add("( ");
                                SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGBHSCB,XLXSCLQD_JGBWSCB");
                                SQL.Add("   from XLXSCLQD");
                                SQL.Add("  where exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                                SQL.Add("                  and V_XSBJJSJGB_QDXLXHID=XLXSCLQD_XLXHID and V_XSBJJSJGB_QDXLGGID=XLXSCLQD_XLGGID ");
                                SQL.Add("                  and V_XSBJJSJGB_QDXLBZID=XLXSCLQD_XLBZID and V_XSBJJSJGB_QDDYDJID=XLXSCLQD_DYDJID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                                SQL.Add("               )");
                                SQL.Add(" ) sor ");
                                SQL.Add(" on (V_XSBJJSJGB_ID=:pID ");
                                SQL.Add("     and V_XSBJJSJGB_BJDID=:pBJDID ");
                                SQL.Add("     and sor.XLXSCLQD_XLXHID=V_XSBJJSJGB_QDXLXHID ");
                                SQL.Add("     and sor.XLXSCLQD_XLGGID=V_XSBJJSJGB_QDXLGGID ");
                                SQL.Add("     and sor.XLXSCLQD_XLBZID=V_XSBJJSJGB_QDXLBZID ");
                                SQL.Add("     and sor.XLXSCLQD_DYDJID=V_XSBJJSJGB_QDDYDJID ");
                                SQL.Add("     and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_XLXSCLQD='N' ");
                                SQL.Add("    ) ");
                                if (bHSBZ)
                                    SQL.Add(@" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB*V_XSBJJSJGB_JGBYSJDZ  ,
                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                                else
                                    SQL.Add(@" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB*V_XSBJJSJGB_JGBYSJDZ  ,
                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                                dberp.ExecSQL(SQL);
                            }
                            //如果计费口径里面设置的型号规格数量用长度来进行计算
                            else if (XLBJDUtils.GetCPLJGS() == "3")
                            {

                                // Source 3, first of two merges from BJDLJXHDZB. Entries with a
                                // blank DYDJID apply to any line with that XLXHID, replacing the
                                // list XLXHID and setting LJJDZ, while the other key parts become
                                // the line's own. The merge for entries with a DYDJID runs
                                // afterwards, so it wins when both match. Lines with no entry keep
                                // the list key computed earlier in this block.
                                SQL.Clear();
                                SQL.Add(" merge into V_XSBJJSJGB tag ");
                                SQL.Add(" using (  select BJDLJXHDZB_CLQDXLXHID,BJDLJXHDZB_BJDXLXHID,BJDLJXHDZB_LJJDZ ");
                                SQL.Add(" from BJDLJXHDZB where isnull(BJDLJXHDZB_DYDJID,' ') = ' ' ) sor ");
                                SQL.Add(" on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'  and V_XSBJJSJGB_XLXSCLQD='N' ");
                                SQL.Add(" and V_XSBJJSJGB_XLXHID = sor.BJDLJXHDZB_BJDXLXHID) ");
                                SQL.Add(" when matched then update set ");
                                SQL.Add(" V_XSBJJSJGB_QDXLXHID= sor.BJDLJXHDZB_CLQDXLXHID,V_XSBJJSJGB_LJJDZ = sor.BJDLJXHDZB_LJJDZ, ");
                                SQL.Add(" V_XSBJJSJGB_QDXLGGID= V_XSBJJSJGB_XLGGID, ");
                                SQL.Add(" V_XSBJJSJGB_QDXLBZID= V_XSBJJSJGB_XLBZID, ");
                                SQL.Add(" V_XSBJJSJGB_QDDYDJID= V_XSBJJSJGB_DYDJID");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);

                                SQL.Clear();
                                SQL.Add(" merge into V_XSBJJSJGB tag ");
                                SQL.Add(" using (  select BJDLJXHDZB_CLQDXLXHID,BJDLJXHDZB_BJDXLXHID,isnull(BJDLJXHDZB_DYDJID,' ') as DYDJID,BJDLJXHDZB_LJJDZ ");
                                SQL.Add(" from BJDLJXHDZB where isnull(BJDLJXHDZB_DYDJID,' ') <> ' ' ) sor ");
                                SQL.Add(" on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_XLXSCLQD='N' ");
                                SQL.Add(" and V_XSBJJSJGB_XLXHID = sor.BJDLJXHDZB_BJDXLXHID and V_XSBJJSJGB_DYDJID = sor.DYDJID) ");
                                SQL.Add(" when matched then update set ");
                                SQL.Add(" V_XSBJJSJGB_QDXLXHID= sor.BJDLJXHDZB_CLQDXLXHID,V_XSBJJSJGB_LJJDZ = sor.BJDLJXHDZB_LJJDZ, ");
                                SQL.Add(" V_XSBJJSJGB_QDXLGGID= V_XSBJJSJGB_XLGGID, ");
                                SQL.Add(" V_XSBJJSJGB_QDXLBZID= V_XSBJJSJGB_XLBZID, ");
                                SQL.Add(" V_XSBJJSJGB_QDDYDJID= V_XSBJJSJGB_DYDJID");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);

                                SQL.Clear();
                                // Same sequence of write keys, UpdateCLCB and restore as above,
                                // now with the mapped list keys.
                                SQL.Add(@"merge into XLXSBJDMX tar
                                        using (
	                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,
			                                           V_XSBJJSJGB_QDXLXHID as QDXLXHID,V_XSBJJSJGB_QDXLGGID as QDXLGGID,V_XSBJJSJGB_QDXLBZID as QDXLBZID,V_XSBJJSJGB_QDDYDJID as QDDYDJID
	                                        from V_XSBJJSJGB
	                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'
                                        )sor
                                        on(
	                                        XLXSBJDMX_BJDID=:pBJDID
	                                        and XLXSBJDMX_BJDID=sor.BJDID
	                                        and XLXSBJDMX_XH =sor.BJDXH
                                        )
                                        when matched then update set XLXSBJDMX_XLXHID =sor.QDXLXHID,
							                                         XLXSBJDMX_XLGGID =sor.QDXLGGID,
							                                         XLXSBJDMX_XLBZID =sor.QDXLBZID,
							                                         XLXSBJDMX_DYDJID =sor.QDDYDJID ");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);

                                // 更新成本份额
                                PriceFactorList.UpdateCLCB(dberp, SQL,
                                                      sJGBID, "", "", iCalJLJW, sJSBLFS, sWHRID, sWHR, 0.0, sJGBIDS, "", "",
                                                      0.0, 0.0, sBJDID, startBJDXH, sBJU003);

                                SQL.Clear();
                                SQL.Add(@"merge into XLXSBJDMX tar
                                        using (
	                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,
			                                           V_XSBJJSJGB_XLXHID as XLXHID,V_XSBJJSJGB_XLGGID as XLGGID,V_XSBJJSJGB_XLBZID as XLBZID,V_XSBJJSJGB_DYDJID as DYDJID
	                                        from V_XSBJJSJGB
	                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'
                                        )sor
                                        on(
	                                        XLXSBJDMX_BJDID=:pBJDID
	                                        and XLXSBJDMX_BJDID=sor.BJDID
	                                        and XLXSBJDMX_XH =sor.BJDXH
                                        )
                                        when matched then update set XLXSBJDMX_XLXHID =sor.XLXHID,
							                                         XLXSBJDMX_XLGGID =sor.XLGGID,
							                                         XLXSBJDMX_XLBZID =sor.XLBZID,
							                                         XLXSBJDMX_DYDJID =sor.DYDJID ");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                dberp.ExecSQL(SQL);


                                SQL.Clear();
                                // Lines without their own entry get the list cost times LJJDZ as
                                // quote cost: a list cost of 8 and LJJDZ of 2.5 give 20.
                                SQL.Add("merge into V_XSBJJSJGB tar ");
                                SQL.Add("using ");
                                SQL.Add("( ");
                                SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGBHSCB,XLXSCLQD_JGBWSCB");
                                SQL.Add("   from XLXSCLQD");
                                SQL.Add("  where exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                                SQL.Add("                  and V_XSBJJSJGB_QDXLXHID=XLXSCLQD_XLXHID and V_XSBJJSJGB_QDXLGGID=XLXSCLQD_XLGGID ");
                                SQL.Add("                  and V_XSBJJSJGB_QDXLBZID=XLXSCLQD_XLBZID and V_XSBJJSJGB_QDDYDJID=XLXSCLQD_DYDJID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                                SQL.Add("               )");
                                SQL.Add(" ) sor ");
                                SQL.Add(" on (V_XSBJJSJGB_ID=:pID ");
                                SQL.Add("     and V_XSBJJSJGB_BJDID=:pBJDID ");
                                SQL.Add("     and sor.XLXSCLQD_XLXHID=V_XSBJJSJGB_QDXLXHID ");
                                SQL.Add("     and sor.XLXSCLQD_XLGGID=V_XSBJJSJGB_QDXLGGID ");
                                SQL.Add("     and sor.XLXSCLQD_XLBZID=V_XSBJJSJGB_QDXLBZID ");
                                SQL.Add("     and sor.XLXSCLQD_DYDJID=V_XSBJJSJGB_QDDYDJID ");
                                SQL.Add("     and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_XLXSCLQD='N' ");
                                SQL.Add("    ) ");
                                if (bHSBZ)
                                    SQL.Add(@" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB*V_XSBJJSJGB_LJJDZ  ,
                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                                else
                                    SQL.Add(@" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB*V_XSBJJSJGB_LJJDZ  ,
                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                                dberp.ExecSQL(SQL);
                            }
                            //如果计费口径里面设置的特殊产品价格+数量清单（型号推荐）
                            else if (XLBJDUtils.GetCPLJGS() == "4")
                            {
                                // Source 4 does the same as source 2 but scales by CLCBYSJDZ.
                                SQL.Clear();
                                SQL.Add("merge into V_XSBJJSJGB tar ");
                                SQL.Add("using ");
                                SQL.Add("( ");
                                SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGBHSCB,XLXSCLQD_JGBWSCB");
                                SQL.Add("   from XLXSCLQD");
                                SQL.Add("  where exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                                SQL.Add("                  and V_XSBJJSJGB_QDXLXHID=XLXSCLQD_XLXHID and V_XSBJJSJGB_QDXLGGID=XLXSCLQD_XLGGID ");
                                SQL.Add("                  and V_XSBJJSJGB_QDXLBZID=XLXSCLQD_XLBZID and V_XSBJJSJGB_QDDYDJID=XLXSCLQD_DYDJID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                                SQL.Add("               )");
                                SQL.Add(" ) sor ");
                                SQL.Add(" on (V_XSBJJSJGB_ID=:pID ");
                                SQL.Add("     and V_XSBJJSJGB_BJDID=:pBJDID ");
                                SQL.Add("     and sor.XLXSCLQD_XLXHID=V_XSBJJSJGB_QDXLXHID ");
                                SQL.Add("     and sor.XLXSCLQD_XLGGID=V_XSBJJSJGB_QDXLGGID ");
                                SQL.Add("     and sor.XLXSCLQD_XLBZID=V_XSBJJSJGB_QDXLBZID ");
                                SQL.Add("     and sor.XLXSCLQD_DYDJID=V_XSBJJSJGB_QDDYDJID ");
                                SQL.Add("     and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_XLXSCLQD='N' ");
                                SQL.Add("    ) ");
                                if (bHSBZ)
                                    SQL.Add(@" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB*V_XSBJJSJGB_CLCBYSJDZ  ,
                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                                else
                                    SQL.Add(@" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB*V_XSBJJSJGB_CLCBYSJDZ  ,
                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                                SQL.ParamByName("pBJDID").Value = sBJDID;
                                SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                                dberp.ExecSQL(SQL);
                            }

                            // CLQDJLDW was set to sBJU003 in this block, so the conversion merge
                            // must run.
                            hasJGFCP = false;
                        }
                        //按档位实际产品材料价格
                        else
                        {
                            //更新材料单价
                            PriceFactorList.UpdateCLCB(dberp, SQL,
                                                        sJGBID, "", "", iCalJLJW, sJSBLFS, sWHRID, sWHR, 0.0, sJGBIDS, "", "",
                                                        0.0, 0.0, sBJDID, startBJDXH, sBJDXHList, sBJU003);

                            //声明从报价型号清单获取

                            SQL.Clear();
                            SQL.Add("merge into V_XSBJJSJGB tar ");
                            SQL.Add("using ");
                            SQL.Add("( ");
                            SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGBHSCB,XLXSCLQD_JGBWSCB");
                            SQL.Add("   from XLXSCLQD");
                            SQL.Add("  where exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                            SQL.Add("                  and V_XSBJJSJGB_XLXHID=XLXSCLQD_XLXHID and V_XSBJJSJGB_XLGGID=XLXSCLQD_XLGGID ");
                            SQL.Add("                  and V_XSBJJSJGB_XLBZID=XLXSCLQD_XLBZID and V_XSBJJSJGB_DYDJID=XLXSCLQD_DYDJID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                            SQL.Add("               )");
                            SQL.Add(" ) sor ");
                            SQL.Add(" on (V_XSBJJSJGB_ID=:pID ");
                            SQL.Add("     and V_XSBJJSJGB_BJDID=:pBJDID ");
                            SQL.Add("     and sor.XLXSCLQD_XLXHID=V_XSBJJSJGB_XLXHID ");
                            SQL.Add("     and sor.XLXSCLQD_XLGGID=V_XSBJJSJGB_XLGGID ");
                            SQL.Add("     and sor.XLXSCLQD_XLBZID=V_XSBJJSJGB_XLBZID ");
                            SQL.Add("     and sor.XLXSCLQD_DYDJID=V_XSBJJSJGB_DYDJID ");
                            SQL.Add("     and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                            SQL.Add("    ) ");
                            if (bHSBZ)
                                SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                            else
                                SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                            SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                            dberp.ExecSQL(SQL);
                            // As in mode 1, the cost is in sBJU003 and still needs conversion.
                            hasJGFCP = false;
                        }
                    }
                }
                else
                {
                    //材料价格是纯型号规格推荐
                    PriceFactorList.UpdateCLCB(dberp, SQL,
                                                sJGBID, "", "", 5, sJSBLFS, sWHRID, sWHR,
                                                0.0, sJGBIDS, "", "", 0.0, 0.0, sBJDID, startBJDXH, sBJDXHList, sBJU003);

                    // JGE path: cost, quote cost and both prices all come from the line's own list
                    // entry, in unit sBJU003. The UpdateCLCB call before it runs with 5 places
                    // instead of iCalJLJW.
                    SQL.Clear();
                    SQL.Add("merge into V_XSBJJSJGB tar ");
                    SQL.Add("using ");
                    SQL.Add("( ");
                    SQL.Add(" select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID,XLXSCLQD_JGBHSCB,XLXSCLQD_JGBWSCB");
                    SQL.Add("   from XLXSCLQD");
                    SQL.Add("  where exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID ");
                    SQL.Add("                  and V_XSBJJSJGB_XLXHID=XLXSCLQD_XLXHID and V_XSBJJSJGB_XLGGID=XLXSCLQD_XLGGID ");
                    SQL.Add("                  and V_XSBJJSJGB_XLBZID=XLXSCLQD_XLBZID and V_XSBJJSJGB_DYDJID=XLXSCLQD_DYDJID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                    SQL.Add("               )");
                    SQL.Add(" ) sor ");
                    SQL.Add(" on (V_XSBJJSJGB_ID=:pID ");
                    SQL.Add("     and V_XSBJJSJGB_BJDID=:pBJDID ");
                    SQL.Add("     and sor.XLXSCLQD_XLXHID=V_XSBJJSJGB_XLXHID ");
                    SQL.Add("     and sor.XLXSCLQD_XLGGID=V_XSBJJSJGB_XLGGID ");
                    SQL.Add("     and sor.XLXSCLQD_XLBZID=V_XSBJJSJGB_XLBZID ");
                    SQL.Add("     and sor.XLXSCLQD_DYDJID=V_XSBJJSJGB_DYDJID ");
                    SQL.Add("     and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                    SQL.Add("    ) ");

                    if (bHSBZ)
                    {
                        SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                        SQL.Add("               V_XSBJJSJGB_CLCB=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_JGBJJ=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_JGBBJ=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_JGBJLDW=:pCLQDJLDW");
                    }
                    else
                    {
                        SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW,");
                        SQL.Add("               V_XSBJJSJGB_CLCB=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_JGBJJ=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_JGBBJ=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_JGBJLDW=:pCLQDJLDW");

                    }
                    SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                    dberp.ExecSQL(SQL);
                    // JGE prices and costs share one unit, so no conversion is run.
                    hasJGFCP = true;

                    // 价格策略是否包含纪要明细，此处计算价格与价格表是一样的
                    DataSet dsJGBYZ_JGE = new DataSet();
                    //获取了对应的纪要
                    XLBJDUtils.GetdsJGBYZ_JGE(sJGBID, ref dsJGBYZ_JGE);
                    // Notes apply on the JGE path only when sJGBTJYSS is 1, and run with 5 places
                    // and no extra book list. Otherwise AddBjdJjyzRecords is called, even when
                    // notes exist.
                    if (dsJGBYZ_JGE.Tables[0].Rows.Count > 0 && sJGBTJYSS.Equals("1"))
                    {
                        CalcUpdateJGBBJ_JGE(dberp, SQL, dsJGBYZ_JGE, V_XSBJJSJGB_ID, sBJDID, sMXBH, sJGBID, 5, sJSBLFS, sWHRID, sWHR, "");
                        BLEIDS = "";
                        for (var jj = 0; jj < dsJGBYZ_JGE.Tables[0].Rows.Count; jj++)
                        {
                            if (dsJGBYZ_JGE.Tables[0].Rows[jj]["XLXSTZYZ_JJFS"].ToString().Trim().Equals("JJ"))
                            {
                                BLEIDS = BLEIDS + dsJGBYZ_JGE.Tables[0].Rows[jj]["XLXSJGBYZ_YZID"].ToString().Trim() + ",";
                            }
                        }
                        BLEIDS = BLEIDS.TrimEnd(',');
                    }
                    else
                    {
                        AddBjdJjyzRecords(dberp, SQL, V_XSBJJSJGB_ID, sBJDID, sMXBH, sJGBID, sJGBIDS, "", "", "", "", "", "", "", "", "", "");
                    }

                }

                //更新材料销售价格
                string strSQL = "";
                // Converts BJDHQCLCB from its unit CLQDJLDW to the price-book unit JGBJLDW by the
                // factor HSBL, for every scratch row of the run. Km to M gives 0.001, so 5000 per
                // km becomes 5 per m. Only CLQDJLDW is upper-cased; JGBJLDW is compared with the
                // spellings as listed, such as 'Km' or 'Kg'. Pairs not listed give 0.0, which
                // zeroes the cost.
                if (!hasJGFCP)
                {
                    SQL.Clear();
                    SQL.Add("merge into V_XSBJJSJGB tar ");
                    SQL.Add("using ");
                    SQL.Add("( ");
                    SQL.Add(" select V_XSBJJSJGB_BJDXH as BJDXH,V_XSBJJSJGB_BJDHQCLCB as BJDHQCLCB,V_XSBJJSJGB_JGBJJ as JGBJJ,V_XSBJJSJGB_JGBBJ as JGBBJ,");
                    SQL.Add("        (");
                    SQL.Add("        case when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW in ('M', '米') then 0.001");
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then 1000.0");
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW in ('M', '米')    then 1.0");
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then 1.0");
                    strSQL = "(";
                    // For each extra unit: from M or Km to it, its meter value is used; from it to
                    // M or Km, the value divides. Between two keys the factor is the target's
                    // value over the source's, so keys worth 100 and 50 give 0.5 from the first to
                    // the second.
                    foreach (string dlen in dlenDict.Keys)
                    {
                        string idlen = dlen;
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW='{0}' then 0.001*{1} ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW='{0}' then {1} ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then 1000.0/{1} ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW in ('M', '米') then 1.0/{1} ", idlen, dlenDict[idlen]));
                        foreach (string dlen2 in dlenDict.Keys)
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW='{1}' then 1.0*{2}/{3} ", idlen, dlen2, dlenDict[dlen2], dlenDict[idlen]));
                        strSQL = strSQL + "'" + idlen + "',";
                    }
                    strSQL = strSQL.TrimEnd(',');
                    strSQL += ")";
                    // Two packaged units get the ratio of their lengths from the loop above.
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in " + strSQL + " and V_XSBJJSJGB_JGBJLDW in " + strSQL + " then 1.0");
                    // Weight pairs: T to Kg is 0.001 and Kg to T is 1000, because the value is a
                    // price per unit.
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW in ('Kg', '千克', '公斤') then 0.001");
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then 1000.0");
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('Kg', '千克', '公斤') then 1.0");
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then 1.0");
                    // Length-to-weight factors depend on the quote unit sBJU003. With KM, CLZL is
                    // read as kg per km, so Km to Kg is 1/CLZL, and 1000 per km with CLZL 50 gives
                    // 20 per kg. A CLZL of 0 gives 0.
                    if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                    {
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)* 1000.0*1000.0 end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL/1000.0");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0/1000.0");
                        foreach (string dlen in dlenDict.Keys)
                        {
                            string idlen = dlen;

                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0 ", idlen, dlenDict[idlen]));
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0/1000.0 ", idlen, dlenDict[idlen]));
                            // In these branches a CLZL of 0 yields 0.
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW in ('KG', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1000.0/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1000.0*1000.0/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                        }
                    }
                    else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                    {
                        // With M, CLZL is read as kg per m: M to Kg is 1/CLZL and Kg to M is CLZL.
                        // Any other sBJU003 adds no weight-length arms, so those pairs fall
                        // through to 0.0.
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*(1/1000.0) end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL*1000.0");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL) end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL*1000.0");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW in ('M', '米') then V_XSBJJSJGB_CLZL");
                        SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0");
                        foreach (string dlen in dlenDict.Keys)
                        {
                            string idlen = dlen;

                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and V_XSBJJSJGB_JGBJLDW='{0}' then {1}*V_XSBJJSJGB_CLZL ", idlen, dlenDict[idlen]));
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and V_XSBJJSJGB_JGBJLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0 ", idlen, dlenDict[idlen]));
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW in ('KG', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                            SQL.Add(string.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and V_XSBJJSJGB_JGBJLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1000.0/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                        }
                    }
                    // Fallback for the same unit outside the length, weight and key lists gives
                    // 1.0; everything else gives 0.0.
                    SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW)=upper(V_XSBJJSJGB_JGBJLDW) and upper(V_XSBJJSJGB_CLQDJLDW) not in ('M','KM','米','千米','KG','T','千克','公斤','吨') ");
                    SQL.Add("                  and V_XSBJJSJGB_JGBJLDW not in ('M','Km','米','千米','Kg','T','千克','公斤','吨') ");
                    foreach (string dlen in dlenDict.Keys)
                    {
                        string idlen = dlen;
                        SQL.Add(string.Format("and V_XSBJJSJGB_JGBJLDW<>'{0}' ", idlen));
                    }
                    SQL.Add("             then 1.0 else 0.0");
                    SQL.Add("         end ");
                    // The source covers all rows of the run, including WGCP and JGF lines, so
                    // their quote cost is converted too.
                    SQL.Add("        ) as HSBL,V_XSBJJSJGB_CLQDJLDW");
                    SQL.Add("   from V_XSBJJSJGB");
                    SQL.Add("  where V_XSBJJSJGB_ID=:pID");
                    SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID ");
                    SQL.Add(" ) sor ");
                    SQL.Add(" on (V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_BJDXH=BJDXH and V_XSBJJSJGB_ID=:pID  )");
                    SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB= BJDHQCLCB*HSBL ");
                    // With the note flags set, JJ and BJ are converted by the same factor.
                    if (sSFJLMXBLFMJXJGEBLBJ == "Y" && sJGJLY == "A")
                    {
                        SQL.Add(",V_XSBJJSJGB_JGBJJ= JGBJJ*HSBL ");
                        SQL.Add(",V_XSBJJSJGB_JGBBJ= JGBBJ*HSBL ");
                    }
                    SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);
                }

                //更新销售材料成本
                SQL.Clear();
                // Write-back. Each quote line that matches a scratch row gets cost, JJ and BJ
                // converted from JGBJLDW to the line's own unit XLXSBJDMX_JLDW by a second factor
                // built like the one above, with the line unit as target. JGBBJTZ becomes N,
                // JGBBJGXSJ the server time and BJLY JGBBJ, and WGCPBZ and JGFBZ are copied.
                SQL.Add("merge into XLXSBJDMX tar ");
                SQL.Add("using ");
                SQL.Add("( ");
                SQL.Add(" select V_XSBJJSJGB_BJDXH as BJDXH,V_XSBJJSJGB_BJDHQCLCB as BJDHQCLCB,V_XSBJJSJGB_CLCB as CLCB,V_XSBJJSJGB_JGBJJ as JGBJJ,V_XSBJJSJGB_JGBBJ as JGBBJ,V_XSBJJSJGB_WGCPBZ as WGCPBZ,V_XSBJJSJGB_JGFBZ as JGFBZ,");
                SQL.Add("        (");
                SQL.Add("        case when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('M', '米') then 0.001");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('Km', '千米') then 1000.0");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('M', '米')    then 1.0");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('Km', '千米') then 1.0");
                strSQL = "(";
                foreach (string dlen in dlenDict.Keys)
                {
                    string idlen = dlen;
                    SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW='{0}' then 0.001*{1} ", idlen, dlenDict[idlen]));
                    SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW='{0}' then {1} ", idlen, dlenDict[idlen]));
                    SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW in ('Km', '千米') then 1000.0/{1} ", idlen, dlenDict[idlen]));
                    SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW in ('M', '米') then 1.0/{1} ", idlen, dlenDict[idlen]));
                    foreach (string dlen2 in dlenDict.Keys)
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW='{1}' then 1.0*{2}/{3} ", idlen, dlen2, dlenDict[dlen2], dlenDict[idlen]));
                    strSQL = strSQL + "'" + idlen + "',";
                }
                strSQL = strSQL.TrimEnd(',');
                strSQL += ")";
                // Units that both appear among the extra keys and have no specific arm above fall
                // to factor 1.0 here.
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in " + strSQL + " and XLXSBJDMX_JLDW in " + strSQL + " then 1.0");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then 0.001");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('T', '吨') then 1000.0");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then 1.0");
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('T', '吨') then 1.0");
                if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                {
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)* 1000.0*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL/1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0/1000.0");
                    foreach (string dlen in dlenDict.Keys)
                    {
                        string idlen = dlen;

                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0 ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0/1000.0 ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW in ('KG', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1000.0/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1000.0*1000.0/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                    }
                }
                else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                {
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*(1/1000.0) end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL*1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL) end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL*1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0");
                    foreach (string dlen in dlenDict.Keys)
                    {
                        string idlen = dlen;

                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) in ('T', '吨') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0 ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW in ('KG', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                        SQL.Add(string.Format(" when upper(V_XSBJJSJGB_JGBJLDW) = '{0}' and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1000.0/V_XSBJJSJGB_CLZL/{1} end) ", idlen, dlenDict[idlen]));
                    }
                }
                SQL.Add("             when upper(V_XSBJJSJGB_JGBJLDW)=upper(XLXSBJDMX_JLDW) and upper(V_XSBJJSJGB_JGBJLDW) not in ('M','KM','米','千米','KG','T','千克','公斤','吨') ");
                SQL.Add("                  and XLXSBJDMX_JLDW not in ('M','Km','米','千米','Kg','T','千克','公斤','吨') ");
                foreach (string dlen in dlenDict.Keys)
                {
                    string idlen = dlen;
                    SQL.Add(string.Format("and XLXSBJDMX_JLDW<>'{0}' ", idlen));
                }
                SQL.Add("             then 1.0 else 0.0");
                SQL.Add("         end ");
                SQL.Add("        ) as HSBL,V_XSBJJSJGB_JGBJLDW ");
                SQL.Add("   from V_XSBJJSJGB");
                // The left join supplies the line unit, which the factor arms compare with the
                // scratch row's price-book unit.
                SQL.Add("   left join XLXSBJDMX on XLXSBJDMX_BJDID=V_XSBJJSJGB_BJDID and XLXSBJDMX_XH=V_XSBJJSJGB_BJDXH");
                SQL.Add("  where V_XSBJJSJGB_ID=:pID");
                SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                SQL.Add(" ) sor ");
                SQL.Add(" on (XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=BJDXH)");
                // With sBJU018 Y, values whose price-book unit is a length unit or 卷 are converted
                // and then rounded; other units are rounded first and then multiplied, so the
                // stored value can carry more places than iCalJLJW. With 2 places and factor
                // 0.001, 1234.567 gives 1.23 when converted first, but 1234.57*0.001 = 1.23457
                // when rounded first.
                if (sBJU018.Equals("Y"))
                {
                    SQL.Add(" when matched then update set XLXSBJDMX_CLCB= case when upper(V_XSBJJSJGB_JGBJLDW) in ('M','米','KM','千米','卷') then RoundFix(CLCB*HSBL," + iCalJLJW + ") else RoundFix(CLCB," + iCalJLJW + ")*HSBL end,");
                    SQL.Add("                              XLXSBJDMX_JGBJJ= case when upper(V_XSBJJSJGB_JGBJLDW) in ('M','米','KM','千米','卷') then RoundFix(JGBJJ*HSBL," + iCalJLJW + ") else RoundFix(JGBJJ," + iCalJLJW + ")*HSBL end ,");
                    SQL.Add("                              XLXSBJDMX_JGBBJ= case when upper(V_XSBJJSJGB_JGBJLDW) in ('M','米','KM','千米','卷') then RoundFix(JGBBJ*HSBL," + iCalJLJW + ") else RoundFix(JGBBJ," + iCalJLJW + ")*HSBL end,");
                    SQL.Add("                              XLXSBJDMX_JGBBJTZ = 'N', XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ,");
                    SQL.Add("                              XLXSBJDMX_BJLY='JGBBJ',");
                    // Outside JGE mode, a quote cost flagged BJDHQCLCBTZ Y is kept. In JGE mode it
                    // is always overwritten and the flag is reset to N.
                    if (!sMXBH.Equals("JGE"))
                    {

                        SQL.Add("                          XLXSBJDMX_BJDHQCLCB= case when isnull(XLXSBJDMX_BJDHQCLCBTZ,'N') = 'Y' THEN XLXSBJDMX_BJDHQCLCB ELSE case when upper(V_XSBJJSJGB_JGBJLDW) in ('M','米','KM','千米') then RoundFix(BJDHQCLCB*HSBL," + iCalJLJW + ") else RoundFix(BJDHQCLCB," + iCalJLJW + ")*HSBL end END,");
                    }
                    else
                    {
                        SQL.Add("                          XLXSBJDMX_BJDHQCLCB= case when upper(V_XSBJJSJGB_JGBJLDW) in ('M','米','KM','千米','卷') then RoundFix(BJDHQCLCB*HSBL," + iCalJLJW + ") else RoundFix(BJDHQCLCB," + iCalJLJW + ")*HSBL end,");
                        SQL.Add("                          XLXSBJDMX_BJDHQCLCBTZ = 'N',");
                    }


                }
                else
                {
                    // Without sBJU018, every value is rounded first and then converted.
                    SQL.Add(" when matched then update set XLXSBJDMX_CLCB=RoundFix(CLCB," + iCalJLJW + ")*HSBL,");
                    SQL.Add("                              XLXSBJDMX_JGBJJ=RoundFix(JGBJJ," + iCalJLJW + ")*HSBL,");
                    SQL.Add("                              XLXSBJDMX_JGBBJ=RoundFix(JGBBJ," + iCalJLJW + ")*HSBL,");
                    SQL.Add("                              XLXSBJDMX_JGBBJTZ = 'N',XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ,");
                    SQL.Add("                              XLXSBJDMX_BJLY='JGBBJ',");
                    if (!sMXBH.Equals("JGE"))
                    {
                        SQL.Add("                          XLXSBJDMX_BJDHQCLCB=case when isnull(XLXSBJDMX_BJDHQCLCBTZ,'N') = 'Y' THEN XLXSBJDMX_BJDHQCLCB ELSE RoundFix(BJDHQCLCB," + iCalJLJW + ")*HSBL END,");
                    }
                    else
                    {
                        SQL.Add("                          XLXSBJDMX_BJDHQCLCB=RoundFix(BJDHQCLCB," + iCalJLJW + ")*HSBL,");
                        SQL.Add("                          XLXSBJDMX_BJDHQCLCBTZ = 'N',");
                    }
                }

                // The flags copied here include those set by the JGF merge and the XLWGCP update.
                SQL.Add("                              XLXSBJDMX_WGCPBZ=WGCPBZ,");
                SQL.Add("                              XLXSBJDMX_JGFBZ=JGFBZ");
                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                // A fresh read of server time, separate from the stamp taken for the scratch rows.
                SQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
                dberp.ExecSQL(SQL);

                // 更新件要明细（通过见要原子原子件要价格换算系数）
                if (!BLEIDS.Trim().Equals(""))
                {
                    // Scales the note values XLXSBJDJJYZ_YZZn of this quote's lines by a factor
                    // from the line unit. Kg gives 1/CLZL and T gives 1000/CLZL, length and extra
                    // units follow sBJU003, and other units give 0.0.
                    SQL.Clear();
                    SQL.Add(@"merge into XLXSBJDJJYZ tar 
                        using 
                        ( 
                            select V_XSBJJSJGB_BJDXH as BJDXH,
                                   (case when XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL=0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)
                                         when XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL=0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)
                                         ");
                    if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                    {
                        // With sBJU003 KM, an M line gets 0.001 and a key unit gets 0.001 times
                        // its meter value.
                        SQL.Add(@" when XLXSBJDMX_JLDW in ('M', '米') then 0.001
                                         when XLXSBJDMX_JLDW in ('Km', '千米') then 1.0 ");

                        foreach (string dlen in dlenDict.Keys)
                        {
                            string idlen = dlen;
                            SQL.Add(string.Format(" when XLXSBJDMX_JLDW='{0}' then 0.001*{1} ", idlen, dlenDict[idlen]));
                        }
                    }
                    else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                    {
                        // With sBJU003 M, a Km line gets 1000 and a key unit gets its meter value.
                        SQL.Add(@" when XLXSBJDMX_JLDW in ('M', '米') then 1.0
                                         when XLXSBJDMX_JLDW in ('Km', '千米') then 1000.0");

                        foreach (string dlen in dlenDict.Keys)
                        {
                            string idlen = dlen;
                            SQL.Add(string.Format(" when XLXSBJDMX_JLDW='{0}' then {1} ", idlen, dlenDict[idlen]));
                        }
                    }

                    SQL.Add(@"            else 0.0 
                                         end 
                                        ) as HSBL
                                        from V_XSBJJSJGB
                                        left join XLXSBJDMX on XLXSBJDMX_BJDID=V_XSBJJSJGB_BJDID and XLXSBJDMX_XH=V_XSBJJSJGB_BJDXH
                                        where V_XSBJJSJGB_ID=:pID
                                        and V_XSBJJSJGB_BJDID=:pBJDID
                        ) sor 
                         on (XLXSBJDJJYZ_BJDID=:pBJDID and XLXSBJDJJYZ_XH=BJDXH)
                        when matched then update set ");
                    // Each collected YZID names a column once JZ is removed, so JZ3 updates
                    // XLXSBJDJJYZ_YZZ3. Blank entries after the first are skipped.
                    string[] BLEID = BLEIDS.Split(',');
                    SQL.Add(string.Format("XLXSBJDJJYZ_YZZ{0}=XLXSBJDJJYZ_YZZ{0}*HSBL", BLEID[0].Trim().Replace("JZ", "")));
                    for (var i = 1; i < BLEID.Length; i++)
                    {
                        if (!BLEID[i].Trim().Equals(""))
                        {
                            SQL.Add(string.Format(",XLXSBJDJJYZ_YZZ{0}=XLXSBJDJJYZ_YZZ{0}*HSBL", BLEID[i].Trim().Replace("JZ", "")));
                        }
                    }
                    SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);
                }

                // On ReCalc or Copy, the line weight is rebuilt as BJSL times the weight per line
                // unit: Kg 1.0, T 1000, and length and extra units from CLZL rounded to 6 places.
                // With sBJU003 M, a Km line with CLZL 0.5 and BJSL 3 gets 0.5*1000*3 = 1500.
                if (Act == CalcAction.ReCalc || Act == CalcAction.Copy)
                {
                    SQL.Clear();
                    SQL.Add("merge into XLXSBJDMX tar ");
                    SQL.Add("using ");
                    SQL.Add("( ");
                    SQL.Add(" select V_XSBJJSJGB_BJDXH as BJDXH,");
                    SQL.Add("        (case when XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then 1.0");
                    SQL.Add("             when XLXSBJDMX_JLDW in ('T', '吨') then 1000.0");
                    if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                    {
                        SQL.Add("         when XLXSBJDMX_JLDW in ('M', '米') then RoundFix(V_XSBJJSJGB_CLZL,6)*0.001");
                        SQL.Add("         when XLXSBJDMX_JLDW in ('Km', '千米') then RoundFix(V_XSBJJSJGB_CLZL,6)");
                        foreach (string dlen in dlenDict.Keys)
                        {
                            string idlen = dlen;
                            SQL.Add(string.Format(" when XLXSBJDMX_JLDW='{0}' then RoundFix(V_XSBJJSJGB_CLZL,6)*0.001*{1} ", idlen, dlenDict[idlen]));
                        }
                    }
                    else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                    {
                        SQL.Add("         when XLXSBJDMX_JLDW in ('Km', '千米') then RoundFix(V_XSBJJSJGB_CLZL,6)*1000.0");
                        SQL.Add("         when XLXSBJDMX_JLDW in ('M', '米') then RoundFix(V_XSBJJSJGB_CLZL,6)");
                        foreach (string dlen in dlenDict.Keys)
                        {
                            string idlen = dlen;
                            SQL.Add(string.Format(" when XLXSBJDMX_JLDW='{0}' then RoundFix(V_XSBJJSJGB_CLZL,6)*{1} ", idlen, dlenDict[idlen]));
                        }
                    }
                    // A line unit matching none of the arms gets weight 0.
                    SQL.Add("             else 0.0 ");
                    SQL.Add("         end ");
                    SQL.Add("        ) as DWCLZL");
                    SQL.Add("   from V_XSBJJSJGB");
                    SQL.Add("   left join XLXSBJDMX on XLXSBJDMX_BJDID=V_XSBJJSJGB_BJDID and XLXSBJDMX_XH=V_XSBJJSJGB_BJDXH");
                    SQL.Add("  where V_XSBJJSJGB_ID=:pID");
                    SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                    SQL.Add(" ) sor ");
                    SQL.Add(" on (XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=BJDXH)");
                    SQL.Add(" when matched then update set XLXSBJDMX_CLZL=XLXSBJDMX_BJSL*DWCLZL");
                    SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);

                    #region CalBJDTLZL 计算报价单特列重量
                    // Called only after the CLZL update above has run.
                    CalBJDTLZL(dberp, SQL, sBJDID);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Execution goes on to the finally block, and the
                // caller learns of the failure only through sErrMsg.
                sErrMsg = ex.Message;
            }
            finally
            {
                // Deletes this run's scratch rows on success and on failure, reusing the shared
                // SqlBuilder. An exception thrown here does reach the caller.
                SQL.Clear();
                SQL.Add("delete from V_XSBJJSJGB ");
                SQL.Add("  where V_XSBJJSJGB_ID=:pID");
                SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                SQL.ParamByName("pID").Value = V_XSBJJSJGB_ID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(SQL);
            }

        }
        #endregion
    }
}
