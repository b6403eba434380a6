/*
 * Computes the cost price (XLXSBJDMX_CJ) of each eligible quote line from its pricing category's
 * cost formula, and rewrites the per-line factor values in XLXSBJDJJYZ before and after that
 * calculation. The factor slots JZ01 to JZ20 are matched to their roles by each slot's rule name.
 * A first pass scales or zeroes some slot values: the loss slots, packaging, and sales margin plus
 * the additional-attribute slot. The formula is then turned into a SQL expression and evaluated by
 * a merge. A second pass converts percentage slots into amounts of the new cost price and folds
 * several slots into the VAT-cost slot. Every statement reuses the caller's SqlBuilder and is
 * limited to lines belonging to result batch VnewID.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {

        /// <summary>
        /// sJGBID is only forwarded to XLBJDCalcUtils.UpdateCLSH, and VnewID binds :pID in every
        /// statement. The SqlBuilder is cleared before each statement, so anything the caller left
        /// in it is discarded. Every slot update multiplies the stored value in place, so a second
        /// call without reloading the factor values scales them a second time.
        /// </summary>
        public static void UpdateCJGS(TDatabase dberp, SqlBuilder SQL, string sJGBID, string sBJDID, int VnewID)
        {
            #region 报价单的产价公式:CJGS
            // Number of decimal places passed to RoundFix when the computed cost price is stored.
            int pLen = 5;
            string sCJGS = "";
            string sMXBH = "";

            #region 取得报价单成价公式
            PricingCategoryInfo clsBJFLXX = GetBJFLXXByBJDID(sBJDID);
            // With a null or empty cost formula the method does nothing at all: neither CJ nor any
            // factor value is touched.
            if (!String.IsNullOrEmpty(clsBJFLXX.CostFormula))
            {
                // Each variable holds the slot number (1-20) whose rule name matches its role, and
                // 0 means no slot has that rule. When two slots share a rule name, the later slot
                // overwrites the earlier one.
                int intGJ = 0, intSCDF = 0, intQTSH = 0, intFXYL = 0, intZHF = 0, intSMML = 0,
                    intZZSCB = 0, intZXSYL = 0, intJTJZF = 0;
                // This pass must run before CJ is computed, because the formula reads the slot
                // values exactly as this loop leaves them. For example, i = 7 gives the factor id
                // "JZ07" and the column XLXSBJDJJYZ_YZZ07.
                for (int i = 1; i <= 20; i++)
                {
                    // UpdateCLSH runs first; the merge then multiplies the slot value by
                    // XLXSCLQD_JGBHSCB/100 from the 'ZZZZ' row. For example, 2.5 with JGBHSCB 40
                    // becomes 1.0. With no matching row, isnull turns the value into 0.
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "其他损耗")
                    {
                        //2.产出其他损耗 
                        XLBJDCalcUtils.UpdateCLSH(dberp, SQL, sJGBID, sBJDID, "QTCLSH");
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSCLQD_JGBWSCB,XLXSCLQD_JGBHSCB from XLXSBJDMX   ");
                        SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and  XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID and XLXSCLQD_WPID='ZZZZ'  ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        // Limits the update to lines of batch VnewID whose two flags are not 'Y'.
                        // Under SQL comparison rules, lines whose flag is NULL also fail the <>'Y'
                        // test and are skipped.
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        // Only lines that already have an XLXSBJDJJYZ row are changed, because the
                        // merge has no insert branch.
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= XLXSBJDJJYZ_YZZ"
                            + i.ToString().PadLeft(2, '0') + "*isnull(XLXSCLQD_JGBHSCB,0)/100.0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }

                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "包装费")
                    {
                        string strTypeTDTG = "";
                        string strTypeLDTG = "";

                        // Reads the two conductor-material ids that select which lines the two
                        // packaging rules apply to. A null or empty setting leaves the matching
                        // string empty.
                        QuoteSettings clsXLXSBJPZXX = GetQuoteConfigByMdId(100860063);
                        if (!String.IsNullOrEmpty(clsXLXSBJPZXX.TopPartsMaterialId)) strTypeTDTG = clsXLXSBJPZXX.TopPartsMaterialId;
                        if (!String.IsNullOrEmpty(clsXLXSBJPZXX.LowerPartsMaterialId)) strTypeLDTG = clsXLXSBJPZXX.LowerPartsMaterialId;

                        //线材要求： 1. 铜线在同线规同物料工作温度四舍五入到十度时，90度线长度小于等于16米包装费计算值为零
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH  ");
                        SQL.Add(" from XLXSBJDMX  ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID  ");
                        SQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID =  XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add(" left join XLXSBJXHML on XLXSBJXHML_XLXHID=XLXSBJDMX_XLXHID and XLXSBJXHML_DYDJID=XLXSBJDMX_DYDJID ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        // A line counted in '扎' is zeroed whatever its size. A line counted in
                        // metres is zeroed only if DTJM1 is at most 16 and the line's product
                        // category id occurs as a substring of a category list whose name starts
                        // with 电线.
                        SQL.Add(" and (XLXSBJDMX_JLDW='扎' or (XLXSBJDMX_JLDW in ('米','M') and XLDTJMZHB_DTJM1<=16   ");
                        SQL.Add("  and  exists(select 1 from XLXSCPML where XLXSCPML_CPMLIDS like '%' ||XLXSBJXHML_CPMLID|| '%' and XLXSCPML_CPMLMC like '电线%' )");
                        SQL.Add(" )   ) ");
                        // Restricts this first packaging rule to models whose conductor material
                        // equals the top-parts material id.
                        SQL.Add(" and  " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", strTypeTDTG));
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= 0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);

                        //线材要求： 2.铝线计量单位不是米，或按米计量但数量未超过对应截面区间的下限时，包装费计算值为零
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH  ");
                        SQL.Add(" from XLXSBJDMX  ");
                        SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXSBJDMX_XLXHID  ");
                        SQL.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSBJDMX_XLGGID ");
                        SQL.Add(" left join XLGGB on XLGGB_XLGGID =  XLXSBJXLGGTHB_XLGGIDCH  and XLGGB_XLGGJDGZ = isnull(XLXHB_XLGGJDGZ,'0')  ");
                        SQL.Add(" left join XLDTJMZHB on XLDTJMZHB_DTJMZHID=XLGGB_DTJMZHID ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" and ( ");
                        SQL.Add("    XLXSBJDMX_JLDW not in ('米','M') ");
                        SQL.Add("    or ( ");
                        SQL.Add("        XLXSBJDMX_JLDW in ('米','M') ");
                        SQL.Add("        and not ( ");
                        // The slot is kept only inside these bands. For example, 1200 m at DTJM1
                        // 25 is kept, while 800 m at 25 is zeroed. DTJM1 40 falls in no band, so
                        // it is zeroed at any quantity.
                        SQL.Add("            ( XLXSBJDMX_BJSL > 1000 and XLDTJMZHB_DTJM1 between 10 and 35 ) ");
                        SQL.Add("            or ( XLXSBJDMX_BJSL > 200 and XLDTJMZHB_DTJM1 between 50 and 120 ) ");
                        SQL.Add("            or ( XLXSBJDMX_BJSL > 150 and XLDTJMZHB_DTJM1 between 150 and 630 ) ");
                        SQL.Add("        ) ");
                        SQL.Add("    ) ");
                        SQL.Add("  ) ");
                        // Restricts this second packaging rule to models whose conductor material
                        // equals the lower-parts material id.
                        SQL.Add(" and  " + CMISproDataBase.GetWhereEqual("XLXHB_DTCLID", strTypeLDTG));
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= 0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }

                    // Same scaling as the other-loss slot, but UpdateCLSH is first run with
                    // "DTCLSH".
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "风险余量")
                    {
                        //1.产出电铜损耗
                        XLBJDCalcUtils.UpdateCLSH(dberp, SQL, sJGBID, sBJDID, "DTCLSH");
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSCLQD_JGBWSCB,XLXSCLQD_JGBHSCB from XLXSBJDMX   ");
                        SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and  XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID and XLXSCLQD_WPID='ZZZZ'  ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= XLXSBJDJJYZ_YZZ"
                            + i.ToString().PadLeft(2, '0') + "*isnull(XLXSCLQD_JGBHSCB,0)/100.0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }

                    // Only the slot numbers are recorded here; the two slots are combined after
                    // the loop finishes.
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "销售毛利") intSMML = i;
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "附加属性") intZZSCB = i;
                }

                // Needs both slots. The additional-attribute value is added into the sales-margin
                // slot, so the later scaling by CJ/100 applies to the sum. The
                // additional-attribute slot itself keeps its value.
                if (intSMML > 0 && intZZSCB > 0)
                {
                    SQL.Clear();
                    SQL.Add(String.Format(@"update XLXSBJDJJYZ set  XLXSBJDJJYZ_YZZ{0}=XLXSBJDJJYZ_YZZ{0}+XLXSBJDJJYZ_YZZ{1} where  XLXSBJDJJYZ_BJDID=:pBJDID ",
                        intSMML.ToString().PadLeft(2, '0'), intZZSCB.ToString().PadLeft(2, '0')));
                    SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDJJYZ_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDJJYZ_XH ) ");
                    SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                    SQL.ParamByName("pID").Value = VnewID;
                    dberp.ExecSQL(SQL);
                }

                sCJGS = clsBJFLXX.CostFormula;
                sMXBH = clsBJFLXX.DetailCode;
                #endregion

                #region 替换报价公式
                SQL.Clear();
                //清零
                SQL.Add(" update XLXSBJDMX set XLXSBJDMX_CJ = 0.0 where XLXSBJDMX_BJDID=:pBJDID ");
                SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                SQL.ParamByName("pID").Value = VnewID;
                SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                dberp.ExecSQL(SQL);

                if (!sCJGS.Equals(""))
                {
                    // The tokens are parked as placeholders so that the following "BJ" replacement
                    // cannot hit the BJ inside JGBJJ, JGBBJ, CPBJ or BJDHQCB. CLCB is replaced
                    // before BJDHQCB.
                    sCJGS = sCJGS.Replace("CLCB", "XXX01").Replace("JGBJJ", "XXX02").Replace("JGBBJ", "XXX03").Replace("CPBJ", "XXX04").Replace("ZDXJ", "XXX05").Replace("BJDHQCB", "XXX06");
                    // Every remaining "BJ" becomes an XLXSBJDYZZ0 column, so BJ02 is read as
                    // tar.XLXSBJDYZZ0_YZZ02. String.Replace does not rescan the text it inserts.
                    sCJGS = sCJGS.Replace("BJ", "tar.XLXSBJDYZZ0_YZZ");
                    // JZ tokens are mapped to XLXSBJDJJYZ columns only when the detail code is
                    // "JGE"; otherwise they stay in the SQL exactly as written.
                    if (sMXBH.Equals("JGE")) //明细编号
                    {
                        sCJGS = sCJGS.Replace("JZ", "tar.XLXSBJDJJYZ_YZZ");
                    }
                    // Selects which source column stands for CLCB. Both columns come from the view
                    // through the aliases in the source query below.
                    if (clsBJFLXX.QuoteAcquireSource.Equals("1")) //报价单临时期管理不使用临时期成本
                    {
                        sCJGS = sCJGS.Replace("XXX01", "tar.XLXSBJDMX_CLCB");
                    }
                    else //否则使用临时期成本  
                    {
                        sCJGS = sCJGS.Replace("XXX01", "tar.XLXSBJDMX_BJDHQCLCB");
                    }
                    // In this merge the target XLXSBJDMX is aliased sor and the source query is
                    // aliased tar. sor.* therefore reads the line being updated, and tar.* reads
                    // the joined view and factor values.
                    sCJGS = sCJGS.Replace("XXX02", "sor.XLXSBJDMX_JGBJJ");
                    sCJGS = sCJGS.Replace("XXX03", "sor.XLXSBJDMX_JGBBJ");
                    sCJGS = sCJGS.Replace("XXX04", "sor.XLXSBJDMX_CPBJ");
                    sCJGS = sCJGS.Replace("XXX05", "sor.XLXSBJDMX_ZDXJ");
                    sCJGS = sCJGS.Replace("XXX06", "tar.XLXSBJDMX_BJDHQCLCB");
                    // Worked trace with source "1" and code "JGE": "CLCB × JZ03/100+BJ02" becomes
                    // "tar.XLXSBJDMX_CLCB*tar.XLXSBJDJJYZ_YZZ03/100.00+tar.XLXSBJDYZZ0_YZZ02".
                    sCJGS = sCJGS.Replace(" ", "");
                    sCJGS = sCJGS.Replace("×", "*");
                    // Each standalone number 100 in the formula is rewritten as "100.00", so percentage divisions
                    // are computed in decimals.
                    sCJGS = Regex.Replace(sCJGS, @"(?<![\w.])100(?![\w.])", "100.00");

                    // Every occurrence of the substring "round" in the formula is renamed, not
                    // just a whole function name.
                    sCJGS = sCJGS.Replace("round", "roundFix");
                    SQL.Clear();
                    SQL.Add(" merge into XLXSBJDMX sor ");
                    SQL.Add(" using (");
                    SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,V_XSBJJSJGB_BJDHQCLCB as XLXSBJDMX_BJDHQCLCB,V_XSBJJSJGB_CLCB as XLXSBJDMX_CLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJ ");
                    // All XLXSBJDYZZ0 columns and all twenty XLXSBJDJJYZ slots are exposed, so any
                    // BJ or JZ token in the formula can resolve.
                    SQL.Add("   ,XLXSBJDYZZ0.* ");
                    SQL.Add("   ,XLXSBJDJJYZ_YZZ01,XLXSBJDJJYZ_YZZ02,XLXSBJDJJYZ_YZZ03,XLXSBJDJJYZ_YZZ04,XLXSBJDJJYZ_YZZ05,     ");
                    SQL.Add("   XLXSBJDJJYZ_YZZ06,XLXSBJDJJYZ_YZZ07,XLXSBJDJJYZ_YZZ08,XLXSBJDJJYZ_YZZ09,XLXSBJDJJYZ_YZZ10");
                    SQL.Add("   ,XLXSBJDJJYZ_YZZ11,XLXSBJDJJYZ_YZZ12,XLXSBJDJJYZ_YZZ13,XLXSBJDJJYZ_YZZ14,XLXSBJDJJYZ_YZZ15,     ");
                    SQL.Add("   XLXSBJDJJYZ_YZZ16,XLXSBJDJJYZ_YZZ17,XLXSBJDJJYZ_YZZ18,XLXSBJDJJYZ_YZZ19,XLXSBJDJJYZ_YZZ20");
                    SQL.Add("  from XLXSBJDMX ");
                    SQL.Add("   left join V_XSBJJSJGB on V_XSBJJSJGB_BJDID = XLXSBJDMX_BJDID and V_XSBJJSJGB_BJDXH = XLXSBJDMX_XH ");
                    SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
                    SQL.Add("   left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID = XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH = XLXSBJDMX_XH ");
                    // Because these conditions are on view columns, only lines present in batch
                    // VnewID pass, despite the left join.
                    SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' ");
                    SQL.Add("       ) tar ");
                    SQL.Add(" on (  ");
                    SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
                    SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
                    SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
                    // Lines whose ZDXJBJDID is non-blank are not matched and keep the CJ of 0 set
                    // above.
                    SQL.Add(" and   isnull(sor.XLXSBJDMX_ZDXJBJDID,' ') = ' '  ");
                    SQL.Add("       )  ");
                    // The rewritten formula is spliced between "RoundFix(" and ", 5)", so it must
                    // be a single valid SQL expression over the tar and sor columns.
                    SQL.Add(" when matched then update set XLXSBJDMX_CJ= RoundFix( ");
                    SQL.Add(sCJGS);
                    SQL.Add(" ," + pLen.ToString() + " )");
                    SQL.ParamByName("pID").Value = VnewID;
                    SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                    // Any exception from the formula statement is swallowed. CJ then stays 0, and
                    // the second pass below still runs, turning every CJ-based slot into 0.
                    try
                    {
                        dberp.ExecSQL(SQL);
                    }
                    catch { }
                }
                #endregion

                // This second pass runs after CJ exists. Depreciation, matching fee, sales margin
                // and certification slots hold percentages of CJ and are converted to amounts: 3
                // with CJ 50 becomes 1.5.
                for (int i = 1; i <= 20; i++)
                {
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "工价") intGJ = i;
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "生产电费") intSCDF = i;
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "其他损耗") intQTSH = i;
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "风险余量") intFXYL = i;
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "增值税成本") intZXSYL = i;
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "折旧费")  //折旧费
                    {
                        intZHF = i;
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_CJ from XLXSBJDMX   ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= XLXSBJDJJYZ_YZZ"
                            + i.ToString().PadLeft(2, '0') + "*XLXSBJDMX_CJ/100.0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "配套费") //配套费
                    {
                        intJTJZF = i;
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_CJ from XLXSBJDMX   ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= XLXSBJDJJYZ_YZZ"
                            + i.ToString().PadLeft(2, '0') + "*XLXSBJDMX_CJ/100.0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();

                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }
                    // By now this slot also contains the additional-attribute value added before
                    // CJ was computed.
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "销售毛利")
                    {
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_CJ from XLXSBJDMX   ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= XLXSBJDJJYZ_YZZ"
                            + i.ToString().PadLeft(2, '0') + "*XLXSBJDMX_CJ/100.0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }
                    // Converted in the same way as the three slots above, so CJ has to be final
                    // before this pass runs.
                    if (GetYZXXByYZID("JZ" + i.ToString().PadLeft(2, '0')).RuleName == "认证费")//认证费比例 
                    {
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDJJYZ tar  ");
                        SQL.Add("using ( select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_CJ from XLXSBJDMX   ");
                        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID    ");
                        SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDMX_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDMX_XH ) ");
                        SQL.Add(" )sor on(XLXSBJDMX_BJDID=XLXSBJDJJYZ_BJDID and  XLXSBJDMX_XH=XLXSBJDJJYZ_XH)   ");
                        SQL.Add(" when matched then update set XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + "= XLXSBJDJJYZ_YZZ"
                            + i.ToString().PadLeft(2, '0') + "*XLXSBJDMX_CJ/100.0 ");
                        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                        SQL.ParamByName("pID").Value = VnewID;
                        dberp.ExecSQL(SQL);
                    }
                }

                // Runs only when all seven roles have a slot; otherwise the VAT-cost slot keeps
                // its value. The VAT-cost value is multiplied by the sum of production power, the
                // scaled labour value and the four slots already converted above.
                if (intZXSYL > 0 && intJTJZF > 0 && intZHF > 0 && intFXYL > 0 && intQTSH > 0 && intSCDF > 0 && intGJ > 0)
                {
                    SQL.Clear();
                    // Only the labour slot is scaled by the fixed multipliers; the other five
                    // terms are added as they stand after the two passes.
                    SQL.Add(String.Format(@"update XLXSBJDJJYZ set  XLXSBJDJJYZ_YZZ{0}=XLXSBJDJJYZ_YZZ{0}*(XLXSBJDJJYZ_YZZ{1}+(XLXSBJDJJYZ_YZZ{2}* 10000 / 81.2655989526499 / 71.3980341706337)+XLXSBJDJJYZ_YZZ{3}+XLXSBJDJJYZ_YZZ{4}+XLXSBJDJJYZ_YZZ{5}+XLXSBJDJJYZ_YZZ{6}) where  XLXSBJDJJYZ_BJDID=:pBJDID ",
                        new object[]{
            intZXSYL.ToString().PadLeft(2, '0') , intSCDF.ToString().PadLeft(2, '0'),
            intGJ.ToString().PadLeft(2, '0') , intZHF.ToString().PadLeft(2, '0'), intJTJZF.ToString().PadLeft(2, '0'),
            intQTSH.ToString().PadLeft(2, '0'), intFXYL.ToString().PadLeft(2, '0')
                        }));
                    SQL.Add(" and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and  V_XSBJJSJGB_BJDID=XLXSBJDJJYZ_BJDID  and V_XSBJJSJGB_BJDXH=XLXSBJDJJYZ_XH ) ");
                    SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
                    SQL.ParamByName("pID").Value = VnewID;
                    dberp.ExecSQL(SQL);
                }
            }
            #endregion

        }



    }



}
