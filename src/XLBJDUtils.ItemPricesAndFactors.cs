/*
 * Reads and writes quote pricing data in the DBERP database through SqlBuilder statements.
 * MergeQuoteMaterialPrices upserts the per-quote material price rows in XLXSBJDWLHQ, and it calls
 * HasOrgPriceList while the SQL is still being built to choose between prices tied to the given
 * JGBID and the blank-JGBID prices in effect on the quote date. GetBJDYZ turns the factor
 * definitions for a quote category into a dictionary of delimited strings. GetHidJSLMList filters
 * the calculation columns returned by GetBJFLJSLMXX. Two product-category methods read the
 * category's material IDs and their current prices. The UpdateAutoQuotePrices overloads fill in
 * default arguments and all end in UpdateMinimumPriceFormula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Web;
using BraraRia.N_MISPRO.Control;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW.Model;
using BraraRia.SalesQuote.RW;
using BraraRia.N_PUBLIC.RW.SPD_xlxsbj;
using System.Data;
using Newtonsoft.Json;
using BraraRia.N_PUBLIC.RW;
using BraraRia.N_PUBLIC.RW.Thread;
using BraraRia.N_WORKFLOW.Utility;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 根据报价单材料获取报价单物料行
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sJGBID"></param>
        /// <param name="sBJRQ"></param>
        /// <param name="sWHR"></param>
        /// <param name="sWHRID"></param>
        public static void MergeQuoteMaterialPrices(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sJGBID,
            string sBJRQ, string sWHR, string sWHRID)
        {
            // The caller passes in a shared SqlBuilder, so it is cleared first; otherwise this
            // MERGE would be appended to whatever text an earlier statement left behind.
            SQL.Clear();
            SQL.Add("merge into XLXSBJDWLHQ ");
            SQL.Add("using ");
            SQL.Add("( ");
            // The quote ID is bound as a parameter and selected as a column, so every source row
            // carries the target BJDID that the ON clause matches on.
            SQL.Add("select :pBJDID as BJDID,XLXSBJCLWL_WLID as WLID, ");
            // With no XLXSBJDCLHQ row for the material named by JGYBJCLID, the price is the
            // XLXSWLHQ price, or 0 if there is none. Otherwise it is the quote material price
            // times JGBL1 plus the fixed addition WSJGF. For example, 100 × 0.5 + 3 gives 53. If
            // JGBL1 is null, the product becomes 0 and only WSJGF remains.
            SQL.Add("case when XLXSBJDCLHQ_BJCLID is null then isnull(XLXSWLHQ_WSJG,0) else isnull(XLXSBJDCLHQ_WSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_WSJGF,0) end as WSJG, ");
            SQL.Add("case when XLXSBJDCLHQ_BJCLID is null then isnull(XLXSWLHQ_HSJG,0) else isnull(XLXSBJDCLHQ_HSJG*XLXSWLHQ_JGBL1,0)+isnull(XLXSWLHQ_HSJGF,0) end as HSJG, ");
            SQL.Add("isnull(XLXSWLHQ_WSJGF,0) as WSJGF,isnull(XLXSWLHQ_HSJGF,0) as HSJGF, ");
            // A missing JGYBJCLID1 becomes a single space rather than null, which follows the ' '
            // convention these queries use for blank keys.
            SQL.Add("isnull(XLXSBJDCLHQ_WSJG,0) as WSJG1,isnull(XLXSBJDCLHQ_HSJG,0) as HSJG1,isnull(XLXSWLHQ_JGBL1,0) as JGBL1,isnull(XLXSWLHQ_JGYBJCLID1,' ') as JGYBJCLID1 ");
            SQL.Add("from XLXSBJCLWL ");
            SQL.Add("left join ");
            SQL.Add(" (select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG,XLXSWLHQ_WSJGF,XLXSWLHQ_HSJGF,");
            SQL.Add("         XLXSWLHQ_JGYBJCLID1,XLXSWLHQ_WSJG1,XLXSWLHQ_HSJG1,XLXSWLHQ_JGBL1 ");
            // The branch chooses the source for subquery c. pJGBID is set only on this path
            // because only this path puts :pJGBID into the text.
            if (HasOrgPriceList(sJGBID))
            {//如果客户需要独立价格，走客户自己的历史价
                SQL.Add("  from XLXSWLHQ");
                SQL.Add("  where XLXSWLHQ_JGBID= :pJGBID ");
                SQL.ParamByName("pJGBID").Value = sJGBID;
            }
            else
            {//使用公共价
                // The common price is used here. For each WLID among the blank-JGBID rows, the row
                // kept is the one with the latest YXQS not after the quote date whose YXQZ is null
                // or not before it. For example, with starts S1 < S2 ≤ quote date and both
                // open-ended, the S2 row wins.
                SQL.Add("   from XLXSWLHQ,");
                SQL.Add("   (");
                SQL.Add("    select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS) as maxYXQS");
                SQL.Add("     from XLXSWLHQ");
                SQL.Add("    where XLXSWLHQ_JGBID=' '");
                SQL.Add("      and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null)");
                SQL.Add("     group by XLXSWLHQ_WLID");
                SQL.Add("   ) a ");
                SQL.Add("  where XLXSWLHQ_JGBID=' ' ");
                SQL.Add("  and XLXSWLHQ_WLID=WLID ");
                SQL.Add("  and XLXSWLHQ_YXQS=maxYXQS ");
            }
            // The left join keeps material rows that have no price at all, and the isnull defaults
            // above then give them 0.
            SQL.Add(" ) c on XLXSWLHQ_WLID=XLXSBJCLWL_WLID ");
            SQL.Add("left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSBJCLWL_BJCLID ");
            SQL.Add("left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=XLXSBJCL_JGYBJCLID ");
            // Only materials whose XLXSBJCL_BJHQ is '2' and whose JGYBJCLID is not blank are
            // merged. Other XLXSBJDWLHQ rows for the quote are left as they are.
            SQL.Add("where XLXSBJCL_BJHQ = '2' and isnull(XLXSBJCL_JGYBJCLID,' ') <> ' ' "); ;
            SQL.Add(") B on (XLXSBJDWLHQ_BJDID=B.BJDID and XLXSBJDWLHQ_WLID=B.WLID) ");
            SQL.Add("when matched then ");
            // On update, the row's own addition replaces the source one: B.WSJG − B.WSJGF + the
            // existing WSJGF. For example, 53 − 3 + 5 gives 55. WSJGF and HSJGF are not in the SET
            // list, so a stored addition is kept.
            SQL.Add("update set XLXSBJDWLHQ_WSJG=B.WSJG-B.WSJGF+XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJG=B.HSJG-B.HSJGF+XLXSBJDWLHQ_HSJGF, ");
            SQL.Add("           XLXSBJDWLHQ_WSJG1=B.WSJG1,XLXSBJDWLHQ_HSJG1=B.HSJG1,XLXSBJDWLHQ_JGBL1=B.JGBL1,");
            SQL.Add("           XLXSBJDWLHQ_WHR=:pWHR,XLXSBJDWLHQ_WHRID=:pWHRID,XLXSBJDWLHQ_WHSJ=:pWHSJ,XLXSBJDWLHQ_JGYBJCLID1=B.JGYBJCLID1 ");
            SQL.Add("when not matched then ");
            // A new row takes the additions WSJGF and HSJGF straight from the source.
            SQL.Add("insert (XLXSBJDWLHQ_BJDID,XLXSBJDWLHQ_WLID,XLXSBJDWLHQ_WSJG,XLXSBJDWLHQ_HSJG,XLXSBJDWLHQ_WSJGF,XLXSBJDWLHQ_HSJGF,");
            SQL.Add("XLXSBJDWLHQ_JGYBJCLID1,XLXSBJDWLHQ_WSJG1,XLXSBJDWLHQ_HSJG1,XLXSBJDWLHQ_JGBL1,");
            SQL.Add("XLXSBJDWLHQ_WHR,XLXSBJDWLHQ_WHRID,XLXSBJDWLHQ_WHSJ) ");
            SQL.Add("values (B.BJDID,B.WLID,B.WSJG,B.HSJG,B.WSJGF,B.HSJGF,");
            SQL.Add("B.JGYBJCLID1,B.WSJG1,B.HSJG1,B.JGBL1,");
            SQL.Add(":pWHR,:pWHRID,:pWHSJ) ");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pBJRQ").Value = sBJRQ;
            SQL.ParamByName("pWHR").Value = sWHR;
            SQL.ParamByName("pWHRID").Value = sWHRID;
            // The maintenance time comes from the application clock when the statement is built,
            // not from the database server.
            SQL.ParamByName("pWHSJ").Value = DateTime.Now;
            // The statement runs on the caller's database object, so it shares that object's
            // connection.
            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// 表示该客户需要装物料历史价格
        /// </summary>
        /// <param name="sJGBID"></param>
        /// <returns></returns>
        public static bool HasOrgPriceList(string sJGBID)
        {
            // HasOrgPriceList opens its own database and SqlBuilder. It is called while
            // MergeQuoteMaterialPrices is still building its SQL, so reusing that builder would
            // corrupt the statement in progress.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSJGB_JJLY from XLXSJGB where XLXSJGB_JGBID = :pJGBID ");
            // Trim is called on sJGBID, so a null ID throws NullReferenceException before any
            // query runs.
            SQL.ParamByName("pJGBID").Value = sJGBID.Trim();
            DataSet dsCKL = dberp.OpenDataSet(SQL);
            // Only the first matching row is checked. The result is false when no price list row
            // exists.
            if (dsCKL.Tables[0].Rows.Count > 0)
            {
                // The result is true only when PriceFactorList.NeedPriceAllocation() is true and
                // JJLY, trimmed, is exactly "A". Because of short-circuit evaluation, the column
                // is read only after the allocation check passes.
                if (PriceFactorList.NeedPriceAllocation() && dsCKL.Tables[0].Rows[0]["XLXSJGB_JJLY"].ToString().Trim().Equals("A"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取当前报价分类的要子
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetBJDYZ(string sBJFLID)
        {
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSTZYZ_YZID,XLXSTZYZ_YZMC,isnull(XLXSTZYZ_YZZBT,'N') as BTYZ,isnull(XLXSTZYZ_XSYZJE,'N') as XSJE,isnull(XLXSTZYZ_BJSDTZFSYZZ,'N') as FSYZ, ");
            // When sBJFLID is blank, no join is made and every factor gets SY 'Y'. Otherwise SY is
            // 'Y' only for factors linked to this category in XLXSBJFLYZ. This check, the join and
            // the parameter assignment must stay in step, or :pBJFLID would be unbound or missing.
            if (!sBJFLID.Trim().Equals(""))
                SQL.Add(" case when XLXSBJFLYZ_YZID is null then 'N' else 'Y' end as SY,");
            else
                SQL.Add(" 'Y' as SY,");
            SQL.Add("  XLXSTZYZ_JJFS,XLXSTZYZ_TJYS,XLXSTZYZ_BCYTJ,XLXSTZYZ_WPIDLIST,XLXSTZYZ_ZDWPIDLIST,XLXSTZYZ_HCBZ,XLXSTZYZ_YZZZD,XLXSTZYZ_TJMDID ");
            SQL.Add("  from XLXSTZYZ ");
            if (!sBJFLID.Trim().Equals(""))
                SQL.Add(" left join XLXSBJFLYZ on XLXSBJFLYZ_BJFLID=:pBJFLID and XLXSBJFLYZ_YZID=XLXSTZYZ_YZID");
            SQL.Add(" where XLXSTZYZ_MXBH = 'BJD' ");
            // The order by sets the order of the entries in every returned list, and it decides
            // which FSYZ factor wins.
            SQL.Add(" order by XLXSTZYZ_XSXH,XLXSTZYZ_YZID");
            if (!sBJFLID.Trim().Equals(""))
                SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            DataSet dsYZ = dberp.OpenDataSet(SQL);
            string sList = "";
            string sBJTJList = "";
            string sWPIDList = "";
            string sZDWPIDList = "";
            string sHCYZIDList = "";
            string sHCYZMCList = "";
            string sZZDList = "";
            string sPFList = "";//计价方式为中档的考核批发目标
            string sBZPFList = "";//计价方式为低于中档的考核批发目标
            string sCPWJPF = "";//计价方式为低于中档的考核批发目标
            string sBTYZList = "";
            string sXSJEYZList = "";
            string sFSYZ = "";//反算要子
            for (int i = 0; i < dsYZ.Tables[0].Rows.Count; i++)
            {
                // For a factor with SY other than 'Y', sJJFS stays empty and its entry becomes
                // "ID|Name()". When BCYTJ is 'Y', the placeholder "XX" replaces JJFS. For example,
                // ID 7, name N and JJFS M give "7|N(M),".
                string sJJFS = "";
                //报价要子报价时，分为中档计价、低档计价的要子，只有议价部分使用外部单价，算应价计算使用中档、低档价计算
                if (dsYZ.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("Y"))
                {
                    if (!dsYZ.Tables[0].Rows[i]["XLXSTZYZ_BCYTJ"].ToString().Trim().Equals("Y"))
                    {
                        sJJFS = dsYZ.Tables[0].Rows[i]["XLXSTZYZ_JJFS"].ToString().Trim();
                    }
                    else
                    {
                        sJJFS = "XX";
                    }
                }
                sList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + "|"  //要子ID
                     + dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim() + "(" //要子名称
                     + sJJFS//计价方式名称（报单不需要分档，BJDYZBJAction会调用该程序，用默认SY值判断）                      
                     + "),";
                // TJYSList is kept as a set wrapped in commas, such as ",A,空,", so Contains(",X,")
                // matches whole tokens only. Two TJMDID values map to the fixed tokens BZPF and
                // CPWJPF. All other factors contribute their TJYS text, with an empty TJYS
                // becoming "空". Factors with TJYS "A", "" and "A" give ",A,空,".
                if (dsYZ.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("Y"))
                {
                    string sTJYS = dsYZ.Tables[0].Rows[i]["XLXSTZYZ_TJYS"].ToString().Trim();//条件语句
                    string sTJMDID = dsYZ.Tables[0].Rows[i]["XLXSTZYZ_TJMDID"].ToString().Trim();//条件目的
                    if (sTJMDID.Equals("100860124"))
                    {
                        if (sBJTJList.Equals(""))
                            sBJTJList = ",BZPF,";
                        else if (!sBJTJList.Contains(",BZPF,"))
                            sBJTJList += "BZPF,";
                    }
                    else if (sTJMDID.Equals("100860162"))
                    {
                        if (sBJTJList.Equals(""))
                            sBJTJList = ",CPWJPF,";
                        else if (!sBJTJList.Contains(",CPWJPF,"))
                            sBJTJList += "CPWJPF,";
                    }
                    else
                    {
                        if (sTJYS.Equals("")) sTJYS = "空";
                        if (sBJTJList.Equals(""))
                            sBJTJList = "," + sTJYS + ",";
                        else if (!sBJTJList.Contains("," + sTJYS + ","))
                            sBJTJList = sBJTJList + sTJYS + ",";
                    }
                }
                // The WPID and ZDWPID lists take any factor with a non-empty list, whether or not
                // SY is 'Y'. Each entry is "YZID|list", and entries are separated by semicolons.
                if (!dsYZ.Tables[0].Rows[i]["XLXSTZYZ_WPIDLIST"].ToString().Trim().Equals(""))
                    sWPIDList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + "|" + dsYZ.Tables[0].Rows[i]["XLXSTZYZ_WPIDLIST"].ToString().Trim() + ";";
                if (!dsYZ.Tables[0].Rows[i]["XLXSTZYZ_ZDWPIDLIST"].ToString().Trim().Equals(""))
                    sZDWPIDList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + "|" + dsYZ.Tables[0].Rows[i]["XLXSTZYZ_ZDWPIDLIST"].ToString().Trim() + ";";
                // The HC lists need SY 'Y', HCBZ 'Y' and BCYTJ exactly "N", so a blank BCYTJ does
                // not qualify. IDs are joined with ';' and names with '、'.
                if ((dsYZ.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("Y") && dsYZ.Tables[0].Rows[i]["XLXSTZYZ_HCBZ"].ToString().Trim().Equals("Y"))
                    && dsYZ.Tables[0].Rows[i]["XLXSTZYZ_BCYTJ"].ToString().Trim().Equals("N"))//非档次计价要子
                {
                    sHCYZIDList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + ";";
                    sHCYZMCList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZMC"].ToString().Trim() + "、";
                }
                // Every factor goes into ReadOnlyYZ as "YZID|YZZZD", even when YZZZD is empty
                // (giving "YZID|") or SY is not 'Y'.
                sZZDList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + "|" + dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZZZD"].ToString().Trim() + ",";
                // The PF, BZPF and CPWJPF lists are chosen only by TJMDID and ignore SY, unlike
                // the TJYSList tokens above.
                if (dsYZ.Tables[0].Rows[i]["XLXSTZYZ_TJMDID"].ToString().Trim().Equals("100860080"))
                {
                    sPFList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + ",";
                }
                if (dsYZ.Tables[0].Rows[i]["XLXSTZYZ_TJMDID"].ToString().Trim().Equals("100860124"))
                {
                    sBZPFList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + ",";
                }
                if (dsYZ.Tables[0].Rows[i]["XLXSTZYZ_TJMDID"].ToString().Trim().Equals("100860162"))
                {
                    sCPWJPF += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + ",";
                }
                // BTYZ needs SY 'Y', but XSJEYZ below does not.
                if (dsYZ.Tables[0].Rows[i]["BTYZ"].ToString().Trim().Equals("Y") && dsYZ.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("Y"))
                {
                    sBTYZList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + ",";
                }
                if (dsYZ.Tables[0].Rows[i]["XSJE"].ToString().Trim().Equals("Y"))
                {
                    sXSJEYZList += dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim() + ",";
                }
                // Each matching factor overwrites sFSYZ, so only the last one in query order is
                // returned, and the result is empty when none match.
                if (dsYZ.Tables[0].Rows[i]["FSYZ"].ToString().Trim().Equals("Y") && dsYZ.Tables[0].Rows[i]["SY"].ToString().Trim().Equals("Y"))
                {
                    sFSYZ = dsYZ.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim();
                }
            }
            // Every key is always present. Trailing separators are trimmed from each list except
            // TJYSList, which keeps its wrapping commas, or is empty when no factor has SY 'Y'.
            Dictionary<string, string> dicReturn = new Dictionary<string, string>();
            dicReturn.Add("BJDYZ", sList.TrimEnd(','));
            dicReturn.Add("TJYSList", sBJTJList);
            dicReturn.Add("YZWPIDList", sWPIDList.TrimEnd(';'));
            dicReturn.Add("ZDWPIDList", sZDWPIDList.TrimEnd(';'));
            dicReturn.Add("HCYZIDList", sHCYZIDList.TrimEnd(';'));
            dicReturn.Add("HCYZMCList", sHCYZMCList.TrimEnd('、'));
            dicReturn.Add("ReadOnlyYZ", sZZDList.TrimEnd(','));
            dicReturn.Add("PFYZ", sPFList.TrimEnd(','));
            dicReturn.Add("BZPFYZ", sBZPFList.TrimEnd(','));
            dicReturn.Add("CPWJPF", sCPWJPF.TrimEnd(','));
            dicReturn.Add("BTYZ", sBTYZList.TrimEnd(','));
            dicReturn.Add("XSJEYZ", sXSJEYZList.TrimEnd(','));
            dicReturn.Add("FSYZ", sFSYZ);
            return dicReturn;
        }

        /// <summary>
        /// 获取当前报价分类能拆分的计算列名称
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static string GetHidJSLMList(string sBJFLID, bool bXJY, bool bSJY, bool bHJY)
        {
            string sReturn = "";
            List<BomCategoryFormulaInfo> lstcflm = GetBJFLJSLMXX(sBJFLID);
            foreach (BomCategoryFormulaInfo blstcflm in lstcflm)
            {
                // A column already in the result is skipped, so each ColumnId appears at most
                // once.
                if (("," + sReturn).Contains("," + blstcflm.ColumnId))
                    continue;
                // Only columns whose ExceptionFlag is "Y" are considered.
                if (blstcflm.ExceptionFlag != "Y") continue;
                // If any flag is set, the result takes the columns whose CalcType matches a set
                // flag: X for bXJY, S for bSJY and H for bHJY. If no flag is set, only CalcType
                // "Q" is taken. For example, with only bXJY true, X columns are returned and Q
                // columns are ignored.
                if (bXJY || bSJY || bHJY)
                {
                    if (bXJY && blstcflm.CalcType == "X")
                    {
                        sReturn = sReturn + blstcflm.ColumnId + ",";
                    }
                    if (bSJY && blstcflm.CalcType == "S")
                    {
                        sReturn = sReturn + blstcflm.ColumnId + ",";
                    }
                    if (bHJY && blstcflm.CalcType == "H")
                    {
                        sReturn = sReturn + blstcflm.ColumnId + ",";
                    }
                }
                else
                {
                    if (blstcflm.CalcType == "Q")
                    {
                        sReturn = sReturn + blstcflm.ColumnId + ",";
                    }
                }
            }
            sReturn = sReturn.TrimEnd(',');
            return sReturn;
        }

        /// <summary>
        /// 获取得当前产品门类关联的板件材料中，设置统一价格范围的板件材料和当前价格
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <param name="sBJRQ"></param>
        /// <returns></returns>
        public static Dictionary<string, double> GetProductCategoryPrices(string sBJFLID, string sBJRQ)
        {
            // The dictionary is returned empty when the category has no config row,
            // XLXSBJFL_SDJGBCLHQFW is not 'Y', or the stored ID list is blank.
            Dictionary<string, double> dicBJCLJG = new Dictionary<string, double>();
            //判断产品门类对应的板件材料是否有维护统一价格
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSJGBPZ_BJCLIDS");
            SQL.Add(" from XLXSJGBPZ");
            // The WHERE clause filters on XLXSBJFL columns, which drops config rows that have no
            // matching category. Only the first row that is returned is used.
            SQL.Add(" left join XLXSBJFL on XLXSBJFL_CPMLID=XLXSJGBPZ_CPMLID");
            SQL.Add(" where XLXSBJFL_BJFLID=:pBJFLID");
            SQL.Add("   and isnull(XLXSBJFL_SDJGBCLHQFW,' ')='Y'");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                string sCPMLBJIDS = ds.Tables[0].Rows[0]["XLXSJGBPZ_BJCLIDS"].ToString().Trim();
                if (!sCPMLBJIDS.Equals(""))
                {
                    SQL.Clear();
                    SQL.Add("select XLXSCLHQ_BJCLID,XLXSCLHQ_HSJG,XLXSCLHQ_WSJG");
                    SQL.Add(" from XLXSCLHQ,");
                    SQL.Add(" (select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("  from XLXSCLHQ");
                    // Prices come only from price list 'ZZZZZZZZ', using the same rule as the
                    // common price in the merge: the latest YXQS not after sBJRQ whose YXQZ is
                    // null or not before it.
                    SQL.Add("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("    and XLXSCLHQ_YXQS<=:pRQ and (XLXSCLHQ_YXQZ is null or XLXSCLHQ_YXQZ>=:pRQ)");
                    SQL.Add("  group by XLXSCLHQ_BJCLID");
                    SQL.Add(" ) a");
                    SQL.Add(" where XLXSCLHQ_JGBID='ZZZZZZZZ' and XLXSCLHQ_BJCLID=BJCLID and XLXSCLHQ_YXQS=maxYXQS");
                    // The condition built by CMISproDataBase.GetWhereEqual limits the rows to the
                    // BJCLIDs in the stored ID string.
                    SQL.Add("   and " + CMISproDataBase.GetWhereEqual("XLXSCLHQ_BJCLID", sCPMLBJIDS));
                    SQL.Add(" order by XLXSCLHQ_BJCLID");
                    SQL.ParamByName("pRQ").Value = sBJRQ;
                    DataSet dscplmbjcl = dberp.OpenDataSet(SQL);
                    for (int cpmlbjcl = 0; cpmlbjcl < dscplmbjcl.Tables[0].Rows.Count; cpmlbjcl++)
                    {
                        // The value stored is HSJG, converted with StrToFloat. Dictionary.Add
                        // throws ArgumentException if the query returns the same BJCLID twice, for
                        // example two rows sharing the latest YXQS.
                        dicBJCLJG.Add(dscplmbjcl.Tables[0].Rows[cpmlbjcl]["XLXSCLHQ_BJCLID"].ToString().Trim(),
                            CMISproConvert.StrToFloat(dscplmbjcl.Tables[0].Rows[cpmlbjcl]["XLXSCLHQ_HSJG"].ToString().Trim()));
                    }
                }
            }
            return dicBJCLJG;
        }

        /// <summary>
        /// 获取当前产品门类关联的板件材料
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static string GetProductCategoryMaterials(string sBJFLID)
        {
            // This uses the same query as the price method but without the SDJGBCLHQFW filter, so
            // it returns the category's material IDs even when that flag is not 'Y'. It returns an
            // empty string when no row is found.
            string sReturn = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            SQL.Clear();
            SQL.Add("select XLXSJGBPZ_BJCLIDS");
            SQL.Add(" from XLXSJGBPZ");
            SQL.Add(" left join XLXSBJFL on XLXSBJFL_CPMLID=XLXSJGBPZ_CPMLID");
            SQL.Add(" where XLXSBJFL_BJFLID=:pBJFLID");
            SQL.ParamByName("pBJFLID").Value = sBJFLID.Trim();
            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                sReturn = ds.Tables[0].Rows[0]["XLXSJGBPZ_BJCLIDS"].ToString().Trim();
            }
            return sReturn;
        }

        public static void UpdateAutoQuotePrices(string sBJDID, string sBJFLID, string sBJU002)
        {
            // This overload supplies an empty sBJDXHList and a minBJDXH of 0.
            UpdateAutoQuotePrices(sBJDID, sBJFLID, sBJU002, "", 0);
        }

        /// <summary>
        /// 刷新金额的快捷凭据，加快速度
        /// </summary>
        /// <param name="sBJDID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="minBJDXH"></param>
        public static void UpdateAutoQuotePrices(string sBJDID, string sBJFLID, string sBJU002, string sBJDXHList, int minBJDXH)
        {
            // A new database object and SqlBuilder are created here, so callers that hold their
            // own should use the overload that takes them.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            UpdateAutoQuotePrices(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, minBJDXH);
        }

        /// <summary>
        /// 刷新金额的快捷凭据，加快速度
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="minBJDXH"></param>
        public static void UpdateAutoQuotePrices(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sBJU002, string sBJDXHList, int minBJDXH)
        {
            // The four flags are set to false and sTLcpList to an empty string.
            UpdateAutoQuotePrices(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, minBJDXH, false, false, false, false, "");
        }

        /// <summary>
        /// 刷新金额的快捷凭据，加快速度
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sBJU002"></param>
        /// <param name="sBJDXHList"></param>
        /// <param name="minBJDXH"></param>
        public static void UpdateAutoQuotePrices(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID, string sBJU002, string sBJDXHList, int minBJDXH,
             bool bYBJ, bool bWBJ, bool bWG, bool bFWG, string sTLcpList)
        {
            // Every UpdateAutoQuotePrices overload ends here, forwarding its arguments unchanged
            // to UpdateMinimumPriceFormula with DateTime.MinValue as the final argument.
            UpdateMinimumPriceFormula(dberp, SQL, sBJDID, sBJFLID, sBJU002, sBJDXHList, minBJDXH, bYBJ, bWBJ, bWG, bFWG, sTLcpList, DateTime.MinValue);
        }
    }
}
