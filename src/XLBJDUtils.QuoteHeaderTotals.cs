/*
 * Recalculates quote line prices, discounts and quote header totals with SQL over the XLXSBJD
 * tables, and provides small lookups for price tables and element mappings. UpdateJSJGSByLine and
 * UpdateYXJJCL rewrite line columns with a single merge or update each. UpdateXLXSBJD then
 * aggregates the lines, turns the sums into percentage rates chosen by type codes, writes the
 * header, and runs the category summary. The write methods take the caller's TDatabase and
 * SqlBuilder and clear the builder before use, so whatever it held before is discarded. The lookup
 * helpers open their own DBERP database and builder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Config;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL.Model;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL;
using BraraRia.N_PUBLIC;
using BraraRia.N_WORKFLOW;
using BraraRia.N_MISPRO.Xml;
using BraraRia.N_MISPROAS.Config;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        #region 根据询零售报价单行，更新报价价格算法
        /// <summary>
        /// 根据询零售报价单的报价价格算法，更新一行的折扣和成交金额等
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sBJFLID"></param>
        /// <param name="sJSJGS"></param>
        /// <param name="iXSWS"></param>
        /// <param name="sXHList"></param>
        /// <param name="sMXBH"></param>
        private static void UpdateJSJGSByLine(TDatabase dberp, SqlBuilder SQL, string sBJDID,
            string sBJFLID, string sJSJGS, int iXSWS, string sXHList, string sMXBH)
        {
            // The merge source selects the requested lines together with their XLXSBJDYZZ0 element
            // values (YZZ01 to YZZ20). The caller's formula text sJSJGS is pasted into the update
            // verbatim, so it can refer to any of these selected columns.
            SQL.Clear();
            SQL.Add(" merge into XLXSBJDMX sor ");
            SQL.Add(" using (");
            SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_BJDHQCLCB,XLXSBJDMX_CLCB, XLXSBJDMX_JGBJJ, XLXSBJDMX_JGBBJ, ");
            SQL.Add("   XLXSBJDYZZ0_YZZ01,XLXSBJDYZZ0_YZZ02,XLXSBJDYZZ0_YZZ03,XLXSBJDYZZ0_YZZ04,XLXSBJDYZZ0_YZZ05,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ06,XLXSBJDYZZ0_YZZ07,XLXSBJDYZZ0_YZZ08,XLXSBJDYZZ0_YZZ09,XLXSBJDYZZ0_YZZ10, ");
            SQL.Add("   XLXSBJDYZZ0_YZZ11,XLXSBJDYZZ0_YZZ12,XLXSBJDYZZ0_YZZ13,XLXSBJDYZZ0_YZZ14,XLXSBJDYZZ0_YZZ15,     ");
            SQL.Add("   XLXSBJDYZZ0_YZZ16,XLXSBJDYZZ0_YZZ17,XLXSBJDYZZ0_YZZ18,XLXSBJDYZZ0_YZZ19,XLXSBJDYZZ0_YZZ20 ");
            // For the "JGE" mode the source also carries the XLXSBJDJJYZ element columns, so a
            // formula that uses them only resolves in that mode.
            if (sMXBH.Equals("JGE"))
            {
                String SJJYZ = "";
                // Builds "XLXSBJDJJYZ_YZZ01,...,XLXSBJDJJYZ_YZZ20". PadLeft gives two digits, and
                // the ternary leaves out the comma after the twentieth name so the select list
                // stays valid.
                for (int i = 1; i <= 20; i++) 
                {
                    SJJYZ = SJJYZ + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + (i < 20 ? "," : "");
                }
                SQL.Add("   ," + SJJYZ);
            }
            SQL.Add("  from XLXSBJDMX ");
            SQL.Add("   left join XLXSBJDYZZ0 on XLXSBJDYZZ0_BJDID = XLXSBJDMX_BJDID and XLXSBJDYZZ0_XH = XLXSBJDMX_XH ");
            if (sMXBH.Equals("JGE")) SQL.Add("   left join XLXSBJDJJYZ on XLXSBJDJJYZ_BJDID = XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH = XLXSBJDMX_XH ");
            // The line filter appears both here and in the ON clause, so only the listed lines of
            // this quote are read and matched.
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sXHList));
            SQL.Add("       ) tar ");
            SQL.Add(" on (  ");
            SQL.Add("       tar.XLXSBJDMX_BJDID = sor.XLXSBJDMX_BJDID  ");
            SQL.Add(" and   tar.XLXSBJDMX_XH = sor.XLXSBJDMX_XH  ");
            SQL.Add(" and   sor.XLXSBJDMX_BJDID=:pBJDID  ");
            // Lines with a non-blank ZDXJBJDID never match, so this merge leaves their values
            // alone.
            SQL.Add(" and   isnull(sor.XLXSBJDMX_ZDXJBJDID,' ')=' '  ");
            SQL.Add(" and  " + CMISproDataBase.GetWhereEqual("sor.XLXSBJDMX_XH", sXHList));
            SQL.Add("       )  ");
            // JSJG is the formula result passed through RoundFix with iXSWS places. JSJJE is that
            // already-rounded price multiplied by BJSL and then rounded to 2, so the amount is
            // built from the stored unit price and not from the raw formula value.
            SQL.Add(" when matched then update set XLXSBJDMX_JSJG = RoundFix( ");
            SQL.Add(sJSJGS);
            SQL.Add(" ," + (iXSWS).ToString() + " )");
            string sJSJJE = "RoundFix( RoundFix(" + sJSJGS + "," + iXSWS.ToString() + ")*XLXSBJDMX_BJSL , 2)";
            SQL.Add(" , XLXSBJDMX_JSJJE=" + sJSJJE);
            // The category's CalcMaterialType decides how JSJJCL is derived from BJJE and JSJJE.
            // With BJJE=200 and JSJJE=150: type 1 gives 100*(200-150)/200=25, type 2 gives
            // 100*50/150=33.33, and type 3 gives 100*150/200=75. For any other value JSJJCL is not
            // part of the update.
            string sTYPE = GetBJFLXX(sBJFLID).CalcMaterialType;
            if (sTYPE.Equals("1"))
            {
                // Guarded on BJJE=0 so an unpriced line gets 0 and avoids a division by zero.
                SQL.Add(string.Format(" , XLXSBJDMX_JSJJCL=case when  XLXSBJDMX_BJJE=0 then 0 else RoundFix(100*(XLXSBJDMX_BJJE-{0})/XLXSBJDMX_BJJE,2) end   ", sJSJJE));
            }
            else if (sTYPE.Equals("2"))
            {
                // Here the divisor is the new amount itself, so the zero guard repeats the whole
                // JSJJE expression.
                SQL.Add(string.Format(" , XLXSBJDMX_JSJJCL=case when  {0}=0 then 0 else RoundFix(100*(XLXSBJDMX_BJJE-{0})/{0},2) end   ", sJSJJE));
            }
            else if (sTYPE.Equals("3"))
            {
                SQL.Add(string.Format(" , XLXSBJDMX_JSJJCL=case when  XLXSBJDMX_BJJE=0 then 0 else RoundFix(100*({0})/XLXSBJDMX_BJJE,2) end   ", sJSJJE));
            }
            // pBJDID is used in both the source query and the ON clause. A single assignment
            // serves both uses.
            SQL.ParamByName("pBJDID").Value = sBJDID.Trim();

            dberp.ExecSQL(SQL);
        }

        /// <summary>
        /// 根据询零售报价单分类的设置，更新一批行（可按报价范围和外购范围批量更新）的原价折扣
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID">询零售报价单ID</param>
        /// <param name="sBJFLID">询零售报价单分类ID</param>
        /// <param name="sBJDXHList">需要更新的行</param>
        /// <param name="minBJDXH">更新的最小序号</param>
        /// <param name="bYBJ">是否更新义报件</param>
        /// <param name="bWBJ">是否更新外报件</param>
        /// <param name="bWG">是否更新外购</param>
        /// <param name="bFWG">是否更新非外购</param>
        /// <param name="sTLcpList"></param>
        /// <param name="tWHSJCondition"></param>
        public static void UpdateYXJJCL(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sBJFLID,
            string sBJDXHList, int minBJDXH, bool bYBJ,
            bool bWBJ, bool bWG, bool bFWG, string sTLcpList, DateTime tWHSJCondition)
        {
            // When the category has an empty UsefulMaterialType, the method returns without
            // touching any line.
            string sYXJJCLJGQZSF = GetBJFLXX(sBJFLID).UsefulMaterialType;
            if (sYXJJCLJGQZSF.Equals("")) return;

            SQL.Clear();
            // YXJJCL is the percentage by which ZDXJ is below YXJG, with the ratio rounded to 4
            // places before scaling. For example, ZDXJ=80 and YXJG=100 gives round(0.2,4)*100=20.
            // A YXJG of 0 yields 0. Lines with a non-blank ZDXJBJDID are skipped.
            SQL.Add(" update XLXSBJDMX set XLXSBJDMX_YXJJCL = (case when XLXSBJDMX_YXJG=0"
                    + " then 0 else round((1-XLXSBJDMX_ZDXJ/XLXSBJDMX_YXJG),4)*100 end) where XLXSBJDMX_BJDID=:pBJDID "
                    + " and isnull(XLXSBJDMX_ZDXJBJDID,' ') = ' ' ");
            // An empty line list adds no line filter, so every qualifying line of the quote is
            // updated.
            if (!sBJDXHList.Equals(""))
            {
                SQL.Add("  and " + CMISproDataBase.GetWhereEqual("XLXSBJDMX_XH", sBJDXHList));
            }
            // minBJDXH of 0 means there is no lower bound on the line number.
            if (minBJDXH != 0)
            {
                SQL.Add("and  XLXSBJDMX_XH >= :minBJDXH");
                SQL.ParamByName("minBJDXH").Value = minBJDXH;
            }
            // The four flags only narrow the line set. Setting bYBJ and bWBJ together, or bWG and
            // bFWG together, selects no lines.
            if (bYBJ) SQL.Add(" and XLXSBJDMX_JGBBJ<>0.0");
            if (bWBJ) SQL.Add(" and XLXSBJDMX_JGBBJ=0.0");
            if (bWG) SQL.Add(" and XLXSBJDMX_WGCPBZ='Y'");
            if (bFWG) SQL.Add(" and XLXSBJDMX_WGCPBZ<>'Y'");
            // DateTime.MinValue turns the WHSJ filter off. Any other value restricts the update to
            // lines stamped with exactly that time.
            if (tWHSJCondition != DateTime.MinValue)
            {
                SQL.Add(" and XLXSBJDMX_WHSJ=:pWHSJ");
                SQL.ParamByName("pWHSJ").Value = tWHSJCondition;
            }
            SQL.ParamByName("pBJDID").Value = sBJDID.Trim();

            dberp.ExecSQL(SQL);
        }
        #endregion

        #region 计算询问报价单总价折扣
        /// <summary>
        /// 重算报价单主表，从0开始，实现对报价单头做维护（计算总折扣，总价，实报实销的运输费等）
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sJCLLX"></param>
        /// <param name="sLJJCLLX"></param>
        /// <param name="sZDXJJCLLX"></param>
        /// <param name="sJYF"></param>
        /// <param name="sYSJDID"></param>
        /// <param name="sGYSID"></param>
        /// <param name="sYFWLID"></param>
        /// <param name="sBJHYF"></param>
        public static void UpdateXLXSBJD(TDatabase dberp, SqlBuilder SQL, string sBJDID, string sJCLLX, string sLJJCLLX
            , string sZDXJJCLLX, string sJYF, string sYSJDID, string sGYSID, string sYFWLID, string sBJHYF)
        {
            // Amount sums come from all lines. The matching *QDN variants count only lines whose
            // CLZL is non-zero. The category flags sx, sy and sz choose, for each rate, whether
            // the QDN sums replace the full ones.
            double dZJE = 0, dLRE = 0, dZZL = 0, dCPJE = 0;
            double dCLCB = 0, dBJDCLCB = 0, dLRL = 0, dCLCBJCL = 0, dJGBBJLJJCL = 0, dZDXJJCL = 0, dZDXJ = 0;
            double dLJF0ZJE = 0, dJGBPJJE = 0;
            string sBJLJJCLLX = "", sx = "", sy = "", sz = "";
            double dZJEQDN = 0, dLREQDN = 0, dCPJEQDN = 0;
            double dCLCBQDN = 0, dBJDCLCBQDN = 0, dLJF0ZJEQDN = 0, dZDXJQDN = 0;

            SQL.Clear();
            // Reads the category's BJLJJCLLX type and the three Y/N flags through the quote's
            // BJFLID. If no row is found, all four stay empty, so no QDN sums are used and the
            // JGBBJLJJCL rate stays 0.
            SQL.Add(" select XLXSBJFL_BJLJJCLLX,XLXSBJFL_BJJCLBJRQDWCP,XLXSBJFL_LJJCLBJRQDWCP,XLXSBJFL_ZDXJJCLBJRQDWCP ");
            SQL.Add(" FROM XLXSBJFL LEFT JOIN XLXSBJD ON XLXSBJD_BJFLID = XLXSBJFL_BJFLID WHERE XLXSBJD_BJDID = :pBJDID ");
            SQL.ParamByName("pBJDID").Value = sBJDID;

            DataSet dsBJLJJCLLX = dberp.OpenDataSet(SQL);
            if (dsBJLJJCLLX.Tables[0].Rows.Count > 0)
            {
                sBJLJJCLLX = dsBJLJJCLLX.Tables[0].Rows[0]["XLXSBJFL_BJLJJCLLX"].ToString().Trim();
                sx = dsBJLJJCLLX.Tables[0].Rows[0]["XLXSBJFL_BJJCLBJRQDWCP"].ToString().Trim();
                sy = dsBJLJJCLLX.Tables[0].Rows[0]["XLXSBJFL_LJJCLBJRQDWCP"].ToString().Trim();
                sz = dsBJLJJCLLX.Tables[0].Rows[0]["XLXSBJFL_ZDXJJCLBJRQDWCP"].ToString().Trim();

            }

            SQL.Clear();
            SQL.Add("select sum(XLXSBJDMX_BJJE) as ZJE,sum(XLXSBJDMX_JGBBJJCE) as LRE,sum(XLXSBJDMX_PJJE) as PJZJE,");
            SQL.Add("       sum(XLXSBJDMX_CLZL) as ZZL,sum(XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL) as CPJE,");
            SQL.Add("       sum(XLXSBJDMX_CLCB*XLXSBJDMX_BJSL) as CLCB,sum(XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL) as BJDCLCB,");
            SQL.Add("       sum(XLXSBJDMX_ZDXJ*XLXSBJDMX_BJSL) as ZDXJ ");
            // LJF0ZJE adds BJJE only for lines whose cost is non-zero. CLCB is the cost used when
            // sLJJCLLX is "1", and BJDHQCLCB is used for every other type.
            if (sLJJCLLX.Equals("1"))
            {
                SQL.Add(" ,sum(case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end) as LJF0ZJE ");
            }
            else
            {
                SQL.Add(" ,sum(case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end) as LJF0ZJE ");
            }
            // The QDN columns are requested only when at least one flag is "Y". Reading them back
            // at the later block uses the same condition, so the column names always exist when
            // they are read.
            if (sx.Equals("Y") || sy.Equals("Y") || sz.Equals("Y"))
            {
                // "case when CLZL = 0 then 0 else 1 end" acts as a 0/1 multiplier, which drops
                // lines with zero CLZL from each sum.
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_BJJE ) as ZJEQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_JGBBJJCE ) as LREQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_JGBBJ*XLXSBJDMX_BJSL ) as CPJEQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_CLCB*XLXSBJDMX_BJSL ) as CLCBQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_BJDHQCLCB*XLXSBJDMX_BJSL ) as BJDCLCBQDN ");
                SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * XLXSBJDMX_ZDXJ*XLXSBJDMX_BJSL ) as ZDXJQDN ");
                if (sLJJCLLX.Equals("1"))
                    SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * case when XLXSBJDMX_CLCB = 0 then 0 else XLXSBJDMX_BJJE end ) as LJF0ZJEQDN ");
                else
                    SQL.Add("       ,sum(case when XLXSBJDMX_CLZL = 0 then 0 else 1 end * case when XLXSBJDMX_BJDHQCLCB = 0 then 0 else XLXSBJDMX_BJJE end ) as LJF0ZJEQDN ");
            }

            SQL.Add(" from XLXSBJDMX");
            SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
            SQL.ParamByName("pBJDID").Value = sBJDID;

            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // SUM over no lines returns null, which becomes an empty string here. 0 is passed
                // to StrToFloat as the fallback, so an empty quote produces zero totals.
                dZJE = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["ZJE"].ToString(), 0);
                dLRE = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["LRE"].ToString(), 0);
                dZZL = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["ZZL"].ToString(), 0);
                dCPJE = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["CPJE"].ToString(), 0);
                dCLCB = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["CLCB"].ToString(), 0);
                dBJDCLCB = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["BJDCLCB"].ToString(), 0);
                dZDXJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["ZDXJ"].ToString(), 0);
                dLJF0ZJE = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["LJF0ZJE"].ToString(), 0);
                dJGBPJJE = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["PJZJE"].ToString(), 0);
                if (sx.Equals("Y") || sy.Equals("Y") || sz.Equals("Y"))
                {
                    dZJEQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["ZJEQDN"].ToString(), 0);
                    dLREQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["LREQDN"].ToString(), 0);
                    dCPJEQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["CPJEQDN"].ToString(), 0);
                    dCLCBQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["CLCBQDN"].ToString(), 0);
                    dBJDCLCBQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["BJDCLCBQDN"].ToString(), 0);
                    dZDXJQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["ZDXJQDN"].ToString(), 0);
                    dLJF0ZJEQDN = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["LJF0ZJEQDN"].ToString(), 0);
                }
            }

            // Keeps the full-line BJJE total, because the sx and sz branches below overwrite dZJE
            // with the QDN total for rate calculation only. It is restored before the header is
            // written.
            double dZJEd = dZJE;
            if (sx.Equals("Y"))
            {
                dZJE = dZJEQDN;
                dLRE = dLREQDN;
                dCPJE = dCPJEQDN;
            }

            // LRL by type: "1" is LRE/ZJE, "2" and "4" are both LRE/CPJE, and "3" is CPJE/ZJE,
            // each as a percentage to 2 places. For example, LRE=30 and ZJE=200 under type 1 gives
            // 15. A zero divisor gives 0, and an unknown type leaves LRL at 0.
            if (sJCLLX.Equals("1"))
            {
                if (dZJE == 0)
                    dLRL = 0;
                else
                    dLRL = NumberUtils.RoundX(dLRE / dZJE * 100, 2);
            }
            else if (sJCLLX.Equals("2"))
            {
                if (dCPJE == 0)
                    dLRL = 0;
                else
                    dLRL = NumberUtils.RoundX(dLRE / dCPJE * 100, 2);
            }
            else if (sJCLLX.Equals("3"))
            {
                if (dZJE == 0)
                    dLRL = 0;
                else
                    dLRL = NumberUtils.RoundX(dCPJE / dZJE * 100, 2);
            }
            else if (sJCLLX.Equals("4"))
            {
                if (dCPJE == 0)
                    dLRL = 0;
                else
                    dLRL = NumberUtils.RoundX(dLRE / dCPJE * 100, 2);
            }

            // The sy flag applies the QDN values only to the cost-rate inputs. The substitutions
            // happen in stages, so each rate sees the values set by the flags checked before it.
            if (sy.Equals("Y"))
            {
                dLJF0ZJE = dLJF0ZJEQDN;
                dCLCB = dCLCBQDN;
                dBJDCLCB = dBJDCLCBQDN;
            }
            // Example for type 1: CLCB=60 and LJF0ZJE=80 gives 100-75=25. Type 2 is the same but
            // uses BJDCLCB. Type 3 inverts the ratio: LJF0ZJE=90 and BJDCLCB=60 gives 150-100=50.
            // Type 4 returns the raw percentage BJDCLCB/LJF0ZJE.
            if (sLJJCLLX.Equals("1"))//        ( 1 - A. ClCb / B. LJF0ZJE ) * 100
            {
                if (dLJF0ZJE == 0)
                    dCLCBJCL = 0;
                else
                    dCLCBJCL = 100 - NumberUtils.RoundX(dCLCB / dLJF0ZJE * 100, 2);
            }
            else if (sLJJCLLX.Equals("2"))
            {
                if (dLJF0ZJE == 0)
                    dCLCBJCL = 0;
                else
                    dCLCBJCL = 100 - NumberUtils.RoundX(dBJDCLCB / dLJF0ZJE * 100, 2);
            }
            else if (sLJJCLLX.Equals("3"))//        (( D. LJF0ZJE / C. BJDCLCB) -1 )  * 100,
            {
                if (dBJDCLCB == 0)
                    dCLCBJCL = 0;
                else
                    dCLCBJCL = NumberUtils.RoundX(dLJF0ZJE / dBJDCLCB * 100, 2) - 100;
            }
            else if (sLJJCLLX.Equals("4"))
            {
                if (dLJF0ZJE == 0)
                    dCLCBJCL = 0;
                else
                    dCLCBJCL = NumberUtils.RoundX(dBJDCLCB / dLJF0ZJE * 100, 2);
            }
            // When sx is set, CPJE already holds the QDN value. This step also covers the sy-only
            // case and brings BJDCLCB back to its QDN value for JGBBJLJJCL.
            if (sx.Equals("Y") || sy.Equals("Y"))
            {
                dCPJE = dCPJEQDN;
                dBJDCLCB = dBJDCLCBQDN;
            }
            // Only type "1" computes JGBBJLJJCL. For example, CPJE=100 and BJDCLCB=70 gives 30.
            // Any other type, or a CPJE of 0, leaves it at 0.
            if (sBJLJJCLLX.Equals("1"))//          ( ( B. CPJE - C. BJDCLCB) / B. CPJE) * 100
            {
                if (dCPJE != 0)
                    dJGBBJLJJCL = NumberUtils.RoundX((dCPJE - dBJDCLCB) / dCPJE * 100, 2);
            }
            BraraRia.N_MISPRO.CMISproSession session = BraraRia.N_MISPRO.CMISproSessionManager.GetCurrentSession();
            // Session option BJU054 of module 100860000 sets the number of decimal places for
            // every ZDXJJCL rounding below.
            int iBJU054 = BraraRia.N_MISPRO.Utility.CMISproConvert.StrToInt(session.GetOption(100860000, "BJU054"));
            // sz switches ZDXJ, ZJE and BJDCLCB to QDN values. CPJE keeps whatever the sx or sy
            // steps left in it, and type 5 uses that value.
            if (sz.Equals("Y"))
            {
                dZDXJ = dZDXJQDN;
                dZJE = dZJEQDN;
                dBJDCLCB = dBJDCLCBQDN;
            }
            // ZDXJJCL by type: "1" is 100-ZDXJ/ZJE%, "2" is ZJE/ZDXJ%-100, "3" is ZDXJ/ZJE%, "4"
            // is 100-BJDCLCB/ZDXJ%, and "5" is ZDXJ/(CPJE*ConversionCoefficient)%. For example,
            // ZDXJ=170 and ZJE=200 under type 1 gives 100-85=15.
            if (sZDXJJCLLX.Equals("1"))
            {
                if (dZJE == 0)
                    dZDXJJCL = 0;
                else
                    dZDXJJCL = 100 - NumberUtils.RoundX(dZDXJ / dZJE * 100, iBJU054);
            }
            else if (sZDXJJCLLX.Equals("2"))
            {
                if (dZDXJ == 0)
                    dZDXJJCL = 0;
                else
                    dZDXJJCL = NumberUtils.RoundX(dZJE / dZDXJ * 100, iBJU054) - 100;
            }
            else if (sZDXJJCLLX.Equals("3"))
            {
                if (dZJE == 0)
                    dZDXJJCL = 0;
                else
                    dZDXJJCL = NumberUtils.RoundX(dZDXJ / dZJE * 100, iBJU054);
            }
            else if (sZDXJJCLLX.Equals("4"))
            {
                if (dZDXJ == 0)
                    dZDXJJCL = 0;
                else
                    dZDXJJCL = 100 - NumberUtils.RoundX(dBJDCLCB / dZDXJ * 100, iBJU054);
            }
            else if (sZDXJJCLLX.Equals("5"))
            {
                if (dCPJE == 0)
                    dZDXJJCL = 0;
                else
                    dZDXJJCL = NumberUtils.RoundX(dZDXJ / (dCPJE * ConversionCoefficient) * 100, iBJU054);
            }


            // Restores the all-line total saved earlier, so the header ZJE never depends on the
            // QDN flags.
            dZJE = dZJEd;
            dZJE = NumberUtils.RoundX(dZJE, 2);
            // The weight is rounded to 3 places before it is used, so the freight lookup and the
            // stored YSFY both work from the rounded value.
            dZZL = NumberUtils.RoundX(dZZL, 3);//控制精度

            double dYSFY = 0; //实报实销运费
            if (sJYF.Equals("Y"))
            {
                // GetYSFY receives the weight, and its result is then multiplied by ZZL again when
                // stored and when added to the total.
                dYSFY = XLBJDInfo.GetYSFY(sYSJDID, sGYSID, sYFWLID, dZZL);
            }

            SQL.Clear();
            SQL.Add("update XLXSBJD set XLXSBJD_ZJE=:pZJE,XLXSBJD_YSFY=:pYSFY,XLXSBJD_LRL=:pLRL,XLXSBJD_ZZL=:pZZL,XLXSBJD_CLCBJCL= :pCLCBJCL,  ");
            SQL.Add(" XLXSBJD_JGBBJLJJCL= :pJGBBJLJJCL,XLXSBJD_ZDXJJCL = :pZDXJJCL,XLXSBJD_PJZJE=:pPJZJE ");
            SQL.Add(" where XLXSBJD_BJDID=:pBJDID ");

            // The PJZJE sum is added after ZJE has been rounded to 2 places. It is also stored on
            // its own in XLXSBJD_PJZJE.
            if ( GetQuoteConfigByMdId(100860000).WholesaleQuotePrice == "Y") //批复价入报价
            {
                dZJE = dZJE + dJGBPJJE;
            }
            // For example, ZJE=1000, PJZJE=50, YSFY=2 and ZZL=10, with both flags "Y", give
            // 1000+50+2*10=1070. When sBJHYF is not "Y", freight is stored only in XLXSBJD_YSFY.
            if (sBJHYF.Equals("Y"))
                SQL.ParamByName("pZJE").Value = dZJE + dYSFY * dZZL;
            else
                SQL.ParamByName("pZJE").Value = dZJE;

            SQL.ParamByName("pYSFY").Value = dYSFY * dZZL;
            SQL.ParamByName("pLRL").Value = dLRL;
            SQL.ParamByName("pZZL").Value = dZZL;
            SQL.ParamByName("pBJDID").Value = sBJDID;
            SQL.ParamByName("pCLCBJCL").Value = dCLCBJCL;
            SQL.ParamByName("pJGBBJLJJCL").Value = dJGBBJLJJCL;
            SQL.ParamByName("pZDXJJCL").Value = dZDXJJCL;
            SQL.ParamByName("pPJZJE").Value = dJGBPJJE;

            dberp.ExecSQL(SQL);

            // 总价更新后执行四层汇总
            UpdateCategoryDiscountSummary(dberp, SQL, sBJDID);

        }
        #endregion

        #region 查询价格组物料的一个价格id
        /// <summary>
        /// Finds the first price table among the JGC ids that has a detail row for this model,
        /// spec, ST value and DYDJ. It returns "" when the id list is blank or no row matches.
        /// </summary>
        private static string GetJGCID(string sJGCIDS, string sXLXHID, string sXLGGID, string sST, string sDYDJ)
        {
            string Result = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            if (!sJGCIDS.Trim().Equals(""))
            {
                SQL.Clear();
                SQL.Add("select XLXSJGBMX_JGBID from XLXSJGBMX");
                // The join requires MXBH 'JGC' on the header, but the where clause filters on the
                // joined XLXSJGB_JGBID. As a result, detail rows without a 'JGC' header have a
                // null id there and do not pass the id filter.
                SQL.Add("  left join XLXSJGB on XLXSJGB_MXBH='JGC' and XLXSJGB_JGBID=XLXSJGBMX_JGBID");
                SQL.Add(" where " + CMISproDataBase.GetWhereEqual("XLXSJGB_JGBID", sJGCIDS.Trim()));
                SQL.Add("   and XLXSJGBMX_XLXHID=:pXLXHID and XLXSJGBMX_XLGGID=:pXLGGID");
                SQL.Add("   and XLXSJGBMX_XLBZID=:pXLBZID and isnull(XLXSJGBMX_DYDJID,' ')=:pDYDJID");
                // Ordering by table id and then line number makes the first row, and therefore the
                // chosen id, deterministic when several tables match.
                SQL.Add(" order by XLXSJGBMX_JGBID,XLXSJGBMX_XH");
                SQL.ParamByName("pXLXHID").Value = sXLXHID;
                SQL.ParamByName("pXLGGID").Value = sXLGGID;
                SQL.ParamByName("pXLBZID").Value = sST;
                // Stored DYDJ ids are compared through isnull(...,' '), so an empty argument is
                // sent as a single space to match rows that have no DYDJ.
                SQL.ParamByName("pDYDJID").Value = (sDYDJ.Trim().Equals("") ? " " : sDYDJ.Trim());

                DataSet ds = dberp.OpenDataSet(SQL);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    Result = ds.Tables[0].Rows[0]["XLXSJGBMX_JGBID"].ToString().Trim();
                }
                else
                    return "";
            }
            else
                return "";
            return Result;
        }
        #endregion

        #region 获取四层思考体系投标一致折的推荐一致折ids
        /// <summary>
        /// 获取四层思考体系投标一致折的推荐一致折ids
        /// </summary>
        /// <param name="sMXBH"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetTJYZIDXX(string sMXBH)
        {
            // Maps each XLXSTZYZ_YZID of the given MXBH to its TJYZID, with both values trimmed. A
            // repeated YZID makes Dictionary.Add throw, and no rows gives an empty dictionary.
            Dictionary<string, string> Result = new Dictionary<string, string>();

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("select XLXSTZYZ_YZID,XLXSTZYZ_TJYZID");
            SQL.Add("  from XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_MXBH=:pMXBH");
            SQL.Add(" order by XLXSTZYZ_YZID");
            SQL.ParamByName("pMXBH").Value = sMXBH;

            DataSet ds = dberp.OpenDataSet(SQL);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string YZID = ds.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim();
                string TJYZID = ds.Tables[0].Rows[i]["XLXSTZYZ_TJYZID"].ToString().Trim();
                Result.Add(YZID, TJYZID);
            }

            return Result;
        }
        #endregion

        #region 获取四层思考体系投标一致折的推标一致折ids
        /// <summary>
        /// 获取四层思考体系投标一致折的推标一致折ids
        /// </summary>
        /// <param name="sMXBH"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetTYZZYZIDXX(string sMXBH)
        {
            // Same mapping as GetTJYZIDXX but with TYZZYZID as the value. Duplicate trimmed YZIDs
            // throw in the same way.
            Dictionary<string, string> Result = new Dictionary<string, string>();

            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("select XLXSTZYZ_YZID,XLXSTZYZ_TYZZYZID");
            SQL.Add("  from XLXSTZYZ");
            SQL.Add(" where XLXSTZYZ_MXBH=:pMXBH");
            SQL.Add(" order by XLXSTZYZ_YZID");
            SQL.ParamByName("pMXBH").Value = sMXBH;

            DataSet ds = dberp.OpenDataSet(SQL);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string YZID = ds.Tables[0].Rows[i]["XLXSTZYZ_YZID"].ToString().Trim();
                string TYZZYZID = ds.Tables[0].Rows[i]["XLXSTZYZ_TYZZYZID"].ToString().Trim();
                Result.Add(YZID, TYZZYZID);
            }

            return Result;
        }
        #endregion

        #region 截取包括中文字符串
        public static string SubStringFunc(string Input, int Len)
        {
            // Len counts bytes in Encoding.Default, not characters. Input that already fits within
            // Len bytes is returned unchanged.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(Input);
            if (bytes.Length > Len)
            {
                // Byte 63 is ASCII '?'. When the last kept byte is a real '?', the decoded text is
                // returned as is. Otherwise trailing '?' characters are trimmed, which removes the
                // replacement character left when the cut falls inside a multi-byte character.
                if (int.Parse(bytes[Len - 1].ToString()).Equals(63))
                    return System.Text.Encoding.Default.GetString(bytes, 0, Len);
                else
                    return System.Text.Encoding.Default.GetString(bytes, 0, Len).TrimEnd(new char[] { '?' });
            }
            return Input;
        }
        #endregion

        #region 查询报价分类的投标末折生成维护计算算法
        /// <summary>
        /// 查询报价分类的投标末折生成维护计算算法
        /// </summary>
        /// <param name="sBJFLID"></param>
        /// <returns></returns>
        public static string GetJGBTJYSSByBJFLID(string sBJFLID)
        {
            // Returns the category's trimmed JGBTJYSS value, or "" when the BJFLID is not found or
            // the value is null.
            string sValue = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("SELECT XLXSBJFL_JGBTJYSS FROM XLXSBJFL where XLXSBJFL_BJFLID =:pBJFLID ");
            SQL.ParamByName("pBJFLID").Value = sBJFLID;
            DataSet ds = dberp.OpenDataSet(SQL);

            if (ds.Tables[0].Rows.Count > 0)
            {
                sValue = ds.Tables[0].Rows[0][0].ToString().Trim();
            }

            return sValue;
        }
        #endregion

        #region 查询价格表计算公式
        public static string GetJGBJSGS(string sJGBID)
        {
            // Returns the trimmed JSGS formula text of a price table. A missing table and an empty
            // formula both give "".
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("select XLXSJGB_JSGS ");
            SQL.Add(" from XLXSJGB");
            SQL.Add(" where XLXSJGB_JGBID=:pJGBID");
            SQL.ParamByName("pJGBID").Value = sJGBID;

            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["XLXSJGB_JSGS"].ToString().Trim();
            }
            else
                return "";
        }
        #endregion

        #region 判断价格表是否是产品类价格表
        /// <summary>
        /// 判断价格表是否是产品类价格表
        /// </summary>
        /// <param name="sJGBID"></param>
        /// <returns></returns>
        public static Boolean IsJGEJGB(string sJGBID)
        {
            // True only when the trimmed id names a table whose MXBH is 'JGE'. An unknown id gives
            // false.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("select 1 from XLXSJGB where XLXSJGB_JGBID=:pJGBID and XLXSJGB_MXBH='JGE'");
            SQL.ParamByName("pJGBID").Value = sJGBID.Trim();

            DataSet ds = dberp.OpenDataSet(SQL);
            if (ds.Tables[0].Rows.Count > 0)
                return true;
            else
                return false;
        }
        #endregion

        #region 获取成套类价格表相关的价格元素信息
        public static void GetdsJGBYZ_JGE(string sJGEJGBID, ref DataSet dsJGBYZ)
        {
            // Replaces the caller's DataSet with the table's element ids. The left join to
            // XLXSTZYZ under MXBH 'JZJ' leaves JJFS, TJYZID and TJYS null for elements that have
            // no mapping. The ordering groups elements by TJYZID and then by display order.
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);

            SQL.Clear();
            SQL.Add("select XLXSJGBYZ_YZID,XLXSTZYZ_JJFS,XLXSTZYZ_TJYZID,XLXSTZYZ_TJYS");
            SQL.Add(" from XLXSJGBYZ");
            SQL.Add(" left join XLXSTZYZ on XLXSTZYZ_MXBH='JZJ' and XLXSTZYZ_YZID=XLXSJGBYZ_YZID");
            SQL.Add(" where XLXSJGBYZ_JGBID=:pJGEJGBID ");
            SQL.Add(" order by XLXSTZYZ_TJYZID,XLXSTZYZ_XSXH,XLXSJGBYZ_YZID");
            SQL.ParamByName("pJGEJGBID").Value = sJGEJGBID;

            dsJGBYZ = dberp.OpenDataSet(SQL);
        }

        #endregion

    }
}
