/*
 * Fills the material price rows (XLXSBJDCLHQ) of one quote from the price table XLXSCLHQ, and each
 * method first deletes that quote's existing rows so it can be rerun. Prices come either from the
 * latest row valid on the quote date among the 'ZZZZZZZZ' rows, or from rows of the organization
 * passed in sJGBID. XLXSJGBCLHQFD decides which materials take the organization's price. Both
 * methods reuse the caller's SqlBuilder, clearing it before each statement and binding parameters
 * by name after the text is built. Both finish by calling MergeQuoteMaterialPrices with the same
 * quote, organization, date and user values.
 */
using BraraRia.N_MISPRO.Data;
using System;
using System.Linq;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 插入报价单材料行情
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDHQLY">行情来源（1：按 材料行情表 或者 客户材料行情备份；2：按产品报价单 取最新材料行情）</param>
        /// <param name="sBJDID">报价单ID</param>
        /// <param name="sBJRQ">报价日期</param>
        /// <param name="bHSBZ">含税标志</param>
        /// <param name="sTBJCLID">替代料件ID</param>
        /// <param name="sLBJCLID">领取领样品料件ID</param>
        /// <param name="fTJ">替代单价</param>
        /// <param name="fLJ">领取领样品单价</param>
        /// <param name="sWHR">录入人</param>
        /// <param name="sWHRID">录入人ID</param>
        /// <param name="sJGBID">机构ID(若传入参数值是ZZZZZZZZ,即为取最新物料行情--报价产品物料行情)</param>
        public static void InsertXLXSBJDCLHQ_WLHQ(TDatabase dberp, BraraRia.N_MISPRO.Data.SqlBuilder SQL, string sBJDHQLY, string sBJDID,
            string sBJRQ, bool bHSBZ,string sTBJCLID,string sLBJCLID,double fTJ,double fLJ,
            string sWHR, string sWHRID,string sJGBID
            ) 
        {
            // Decimal places for prices, concatenated as text into every RoundFix call below
            // rather than bound as a parameter.
            string sCLDecimal;

            sCLDecimal = XLBJDUtils.BJCLPriceDecimal.ToString().Trim();
            // Removes any earlier price rows of this quote, so each call replaces them instead of
            // adding to them; the inserts below start from an empty set for sBJDID.
            SQL.Clear(); SQL.Add("delete from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:pBJDID");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
            // Any value other than "2", including "1", takes the organization path in the else
            // branch; a null sBJDHQLY throws here.
            if (sBJDHQLY.Equals("2")) 
            {
                SQL.Clear(); SQL.Add("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                SQL.Add("                        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1, ");
                SQL.Add("                        XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                // With bHSBZ set, fTJ and fLJ are tax-inclusive: the untaxed column divides them
                // by (1+ZZSL/100) and the taxed column uses them as given, e.g. pTJ 113 with ZZSL
                // 13 gives CLJG 100 and HSJG 113.
                if (bHSBZ) 
                {
                    // CASE arms are tested in order, so a match on the material itself (BJCLID)
                    // wins over a match on its base material (JGYBJCLID1), and the substitute id
                    // wins over the sample id; the isnull guards keep null or blank ids out of the
                    // comparisons.
                    SQL.Add("        select :pBJDID, BJCLID,");
                    //替代料件取用替代料件的行情替代料件取用替代料件的行情------start
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ/(1+ZZSL/100.0)");
                    //领样品料件取用领样品料件的行情替代料件取用替代料件的行情------start
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ/(1+ZZSL/100.0)");
                    //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的----start
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ/(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    // Base-material arms (this and the one above) scale the converted price by
                    // XLXSCLHQ_JGBL1 and add the untaxed fee, e.g. pTJ 113, ZZSL 13, JGBL1 2,
                    // WSJGF 5 gives 100*2+5 = 205.
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ/(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    // Rows matching neither id keep their stored untaxed price; the whole CASE
                    // result goes through RoundFix with sCLDecimal.
                    SQL.Add("                   else XLXSCLHQ_WSJG end,"+ sCLDecimal + ") as CLJG,");
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ");
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ");
                    // The taxed column scales the unconverted price instead and adds the taxed
                    // fee, e.g. 113*2+HSJGF.
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("                   else XLXSCLHQ_HSJG end,"+sCLDecimal+") as HSJG, ");
                    //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的------End

                    SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                    // Fees, base-material prices and ratio are copied from the stored row as they
                    // are, without RoundFix.
                    SQL.Add("          XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1, ");
                    SQL.Add("          :pWHR,:pWHRID,:pWHSJ");
                    SQL.Add("         from XLXSCLHQ,");
                    SQL.Add("              (");
                    //替代料件取用替代料件在机构表面获取行情--------------start-------
                    //领样品料件取用领样品料件在机构表面获取行情-----------start
                    SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID1,XLXSBJCL_ZZSL as ZZSL,");
                    SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("                 from XLXSCLHQ");
                    SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                    SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    SQL.Add("               ) a");
                    // Each subquery row joins back to every 'ZZZZZZZZ' row of the same material
                    // with that start date; the join compares only material and start date.
                    SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                else
                {
                    // Without bHSBZ, fTJ and fLJ are untaxed: the untaxed column uses them as
                    // given and the taxed column multiplies by (1+ZZSL/100), e.g. pTJ 100, ZZSL 13
                    // gives CLJG 100 and HSJG 113; a base-material match with JGBL1 2 gives
                    // 100*2+WSJGF and 113*2+HSJGF.
                    SQL.Add("        select :pBJDID, BJCLID,");
                    //替代料件取用替代料件的行情替代料件取用替代料件的行情------start
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ");
                    //领样品料件取用领样品料件的行情替代料件取用替代料件的行情------start
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ");
                    //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的----start
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF");
                    SQL.Add("                   else XLXSCLHQ_WSJG end,"+ sCLDecimal + ") as CLJG, ");
                    SQL.Add("RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then :pTJ*(1+ZZSL/100.0)");
                    SQL.Add("     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then :pLJ*(1+ZZSL/100.0)");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pTBJCLID then :pTJ*(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("     when isnull(JGYBJCLID1,' ')<>' ' and JGYBJCLID1=:pLBJCLID then :pLJ*(1+ZZSL/100.0)*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF");
                    SQL.Add("                   else XLXSCLHQ_HSJG end,"+sCLDecimal+") as HSJG, ");
                    //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的------End
                    SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                    SQL.Add("          XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1,");
                    SQL.Add("          :pWHR,:pWHRID,:pWHSJ");
                    SQL.Add("         from XLXSCLHQ,");
                    SQL.Add("              (");
                    // Same validity-date selection as the tax-inclusive branch; only the CASE
                    // arithmetic differs between the two.
                    SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID1,XLXSBJCL_ZZSL as ZZSL,");
                    SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    SQL.Add("                 from XLXSCLHQ");
                    SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null) and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                    SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    SQL.Add("               ) a");
                    SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                // Both branches use the same parameter names, so this one binding block serves
                // either text.
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pBJRQ").Value =sBJRQ;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                // DateTime.Now is taken separately for each statement, so rows written by
                // different statements of one call can carry slightly different times.
                SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
                // Null substitute or sample ids are bound as empty strings rather than left null.
                SQL.ParamByName("pTBJCLID").Value = sTBJCLID ?? string.Empty;
                SQL.ParamByName("pLBJCLID").Value = sLBJCLID ?? string.Empty;
                SQL.ParamByName("pTJ").Value = fTJ;
                SQL.ParamByName("pLJ").Value = fLJ;
                dberp.ExecSQL(SQL);
            }
            else 
            {
                // First statement of the organization path: a UNION ALL of the latest valid
                // 'ZZZZZZZZ' price for materials not listed in XLXSJGBCLHQFD for this organization
                // and model, and the organization's own rows for materials that are listed; a
                // listed material takes its pJGBID row, an unlisted one its general row.
                SQL.Clear(); SQL.Add("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的----start
                SQL.Add("                        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1, ");
                //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的------End
                SQL.Add("                        XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                // Prices and base-material prices pass through RoundFix; fees and JGBL1 are copied
                // as stored, and a null base-material id becomes a single space.
                SQL.Add(" select :pBJDID,bjdclhq.BJCLID,RoundFix(bjdclhq.XLXSCLHQ_WSJG,"+ sCLDecimal + "),RoundFix(bjdclhq.XLXSCLHQ_HSJG,"+ sCLDecimal + "),bjdclhq.XLXSCLHQ_WSJGF,bjdclhq.XLXSCLHQ_HSJGF,");
                SQL.Add("        isnull(bjdclhq.XLXSCLHQ_JGYBJCLID1,' '),RoundFix(bjdclhq.XLXSCLHQ_WSJG1,"+ sCLDecimal + "),RoundFix(bjdclhq.XLXSCLHQ_HSJG1,"+ sCLDecimal + "),bjdclhq.XLXSCLHQ_JGBL1, ");
                SQL.Add("        :pWHR,:pWHRID,:pWHSJ");
                //替代料件取用替代料件在机构表面获取行情--------------start-------
                //领样品料件取用领样品料件在机构表面获取行情-----------start
                SQL.Add("   from ");
                SQL.Add(" (");
                SQL.Add("select BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF, ");
                //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的----start
                SQL.Add("       XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1 ");
                //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的------End
                SQL.Add(" from XLXSCLHQ,");
                // Subquery x picks, per material only, the latest start date valid on pBJRQ among
                // 'ZZZZZZZZ' rows, skipping materials whose XLXSBJCL_TYBZ is 'Y'.
                SQL.Add(" (");
                SQL.Add("  select XLXSCLHQ_BJCLID as BJCLID,");
                SQL.Add("         max(XLXSCLHQ_YXQS)as maxYXQS");
                SQL.Add("  from XLXSCLHQ");
                SQL.Add("  left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID ");
                SQL.Add("  where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("  and XLXSCLHQ_YXQS<=:pBJRQ");
                SQL.Add("  and (XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                // Materials listed in XLXSJGBCLHQFD for this organization are left out of the
                // general arm, because the second arm supplies their prices.
                SQL.Add("  and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                //20221102 替代料在工艺替代料中的修改
                SQL.Add(" and not exists (select 1 from XLXSJGBCLHQFD where XLXSJGBCLHQFD_BJCLID = XLXSCLHQ_BJCLID and XLXSJGBCLHQFD_MXBH =:pMXBH and XLXSJGBCLHQFD_JGBID = :pJGBID) ");
                // Materials whose XLXSBJCL_JGYBJCLID is listed are left out too; the third
                // statement below builds their rows from the base material's organization price.
                SQL.Add(" and not exists  ");
                SQL.Add("(  ");
                // 20221102 替代料在工艺替代料中的修改
                SQL.Add("select 1 from XLXSBJCL d where d.XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID and d.XLXSBJCL_JGYBJCLID   ");
                SQL.Add("   in ( select XLXSJGBCLHQFD_BJCLID from XLXSJGBCLHQFD where XLXSJGBCLHQFD_MXBH=:pMXBH and XLXSJGBCLHQFD_JGBID=:pJGBID )  ");
                SQL.Add(")  ");
                //20221102 替代料在工艺替代料中的修改 End
                SQL.Add("  group by XLXSCLHQ_BJCLID");
                SQL.Add(" ) x");
                // Joins back to each 'ZZZZZZZZ' row of that material that has the latest start
                // date.
                SQL.Add(" where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("   and XLXSCLHQ_BJCLID=BJCLID");
                SQL.Add("   and XLXSCLHQ_YXQS=maxYXQS");
                //替代料件取用替代料件在机构表面获取行情------------end-------------
                //领样品料件取用领样品料件在机构表面获取行情-----------End
                //替代料件取用替代料件在客户表面获取行情-------------Start-----------
                //领样品料件取用领样品料件在客户表面获取行情--------start-----------
                SQL.Add(" union all ");
                // Second arm: the organization's rows for listed materials, with no validity-date
                // condition; when sJGBID is 'ZZZZZZZZ' the two JGBID conditions exclude each other
                // and this arm adds nothing.
                SQL.Add("select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF, ");
                //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的----start
                SQL.Add("       XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1 ");
                //----------------------------原材料替代料，取用替代料行情,原材料金工料存在领样品料，只会二选一：取用针杆则消耗料有领用针头则取领用针头的------End
                SQL.Add(" from XLXSCLHQ");
                SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID ");
                SQL.Add(" where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
                SQL.Add(" and XLXSCLHQ_JGBID=:pJGBID");
                //20221102 替代料在工艺替代料中的修改
                SQL.Add(" and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                SQL.Add(" and exists (select 1 from XLXSJGBCLHQFD where XLXSJGBCLHQFD_BJCLID = XLXSCLHQ_BJCLID and XLXSJGBCLHQFD_MXBH =:pMXBH and XLXSJGBCLHQFD_JGBID = :pJGBID) ");
                //  20221102 替代料在工艺替代料中的修改 End
                SQL.Add(" ) bjdclhq ");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pBJRQ").Value =sBJRQ ;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
                // pMXBH is fixed to "JGB", so only XLXSJGBCLHQFD entries with that value count as
                // listed.
                SQL.ParamByName("pJGBID").Value = sJGBID;
                // 20221102 替代料在工艺替代料中的修改
                SQL.ParamByName("pMXBH").Value = "JGB";
                dberp.ExecSQL(SQL);

                // 20221102 替代料在工艺替代料中的修改
                SQL.Clear(); SQL.Add("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJGF,XLXSBJDCLHQ_WSJGF,");
                // This column list puts HSJG before WSJG and taxed fee before untaxed fee; the
                // select below follows the same order, so the two must change together.
                SQL.Add("                        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1, ");
                SQL.Add("                        XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                // Third statement: one row per XLXSBJCL material whose base material is listed for
                // this organization, priced as the base material's organization price times the
                // material's own JGBL1 plus its own fee, e.g. base HSJG 50, JGBL1 1.2, HSJGF 3
                // gives HSJG 63.
                SQL.Add(" select :pBJDID,XLXSBJCL_BJCLID as BJCLID,");
                // isnull turns each missing piece into 0.0, so a material with no general row
                // still gets a row: with no organization row it is priced at just its fee, and
                // with neither row at 0*0+0 = 0.
                SQL.Add("        RoundFix(isnull(XLXSCLHQ_HSJG,0.0)*isnull(JGBL1,0.0)+isnull(HSJGF,0.0),"+sCLDecimal+") as HSJG,RoundFix(isnull(XLXSCLHQ_WSJG,0.0)*isnull(JGBL1,0.0)+isnull(WSJGF,0.0),"+sCLDecimal+") as CLJG,");
                SQL.Add("        isnull(HSJGF,0.0) as HSJGF,isnull(WSJGF,0.0) as WSJGF,");
                // The base-material id and its organization prices go into the ...1 columns, so
                // the quote row keeps the inputs of the derived price.
                SQL.Add("        isnull(XLXSBJCL_JGYBJCLID,' ') as JGYBJCLID1,RoundFix(isnull(XLXSCLHQ_WSJG,0.0),"+ sCLDecimal + ") as WSJG1,RoundFix(isnull(XLXSCLHQ_HSJG,0.0),"+sCLDecimal+") as HSJG1,isnull(JGBL1,0.0) as JGBL1,");
                SQL.Add("        :pWHR,:pWHRID,:pWHSJ");
                SQL.Add("   from XLXSBJCL");
                SQL.Add("   left join ");
                SQL.Add("   (");
                // Subquery b gives the ratio and fees from the latest 'ZZZZZZZZ' row valid on pRQ;
                // the XLXSBJCL_TYBZ check is made in the outer where on XLXSBJCL instead.
                SQL.Add("    select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_HSJGF as HSJGF, XLXSCLHQ_WSJGF as WSJGF,XLXSCLHQ_JGBL1 as JGBL1 ");
                SQL.Add("      from XLXSCLHQ, ");
                SQL.Add("      (");
                SQL.Add("      select XLXSCLHQ_BJCLID as BJCLID,max(XLXSCLHQ_YXQS) as maxYXQS ");
                SQL.Add("        from XLXSCLHQ ");
                SQL.Add("       where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                SQL.Add("         and XLXSCLHQ_YXQS<=:pRQ ");
                SQL.Add("         and (XLXSCLHQ_YXQZ is null or XLXSCLHQ_YXQZ>=:pRQ) ");
                SQL.Add("       group by XLXSCLHQ_BJCLID ");
                SQL.Add("      ) a ");
                SQL.Add("    where XLXSCLHQ_JGBID='ZZZZZZZZ' ");
                SQL.Add("      and XLXSCLHQ_BJCLID=BJCLID ");
                SQL.Add("      and XLXSCLHQ_YXQS=maxYXQS ");
                SQL.Add("   ) b on BJCLID=XLXSBJCL_BJCLID ");
                // The base material's organization price is joined with no validity-date
                // condition, so each of that organization's rows for the base material yields a
                // row.
                SQL.Add("   left join XLXSCLHQ on XLXSCLHQ_JGBID=:pJGBID and XLXSCLHQ_BJCLID=XLXSBJCL_JGYBJCLID ");
                // Materials with a null or blank name, or with TYBZ 'Y', are skipped.
                SQL.Add(" where isnull(XLXSBJCL_BJCLMC,' ')<>' ' and isnull(XLXSBJCL_TYBZ,'N') <> 'Y' ");
                SQL.Add("   and XLXSBJCL_JGYBJCLID in ( select XLXSJGBCLHQFD_BJCLID from XLXSJGBCLHQFD where XLXSJGBCLHQFD_MXBH=:pMXBH and XLXSJGBCLHQFD_JGBID=:pJGBID) ");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                // This statement names the date pRQ rather than pBJRQ; the text and the binding
                // must use the same name.
                SQL.ParamByName("pRQ").Value = sBJRQ;
                SQL.ParamByName("pJGBID").Value = sJGBID;
                SQL.ParamByName("pMXBH").Value = "JGB";
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
                dberp.ExecSQL(SQL);
            }
            // Runs after whichever branch ran, once the new rows for sBJDID are written, with the
            // same quote, organization, date and user values.
            XLBJDUtils.MergeQuoteMaterialPrices(dberp, SQL, sBJDID, sJGBID, sBJRQ, sWHR, sWHRID);
        }

        /// <summary>
        /// 插入报价单材料行情含基工报价材料
        /// </summary>
        /// <param name="dberp"></param>
        /// <param name="SQL"></param>
        /// <param name="sBJDHQLY">行情来源（1：按 材料行情表 或者 客户材料行情备份；2：按产品报价单 取最新材料行情）</param>
        /// <param name="sBJDID">报价单ID</param>
        /// <param name="sBJRQ">报价日期</param>
        /// <param name="sWHR">录入人</param>
        /// <param name="sWHRID">录入人ID</param>
        /// <param name="sJGBID">机构ID(若传入参数值是ZZZZZZZZ,即为取最新物料行情--报价产品物料行情)</param>
        public static void InsertXLXSBJDCLHQ_WLHQ_WithJGBHQ(TDatabase dberp, BraraRia.N_MISPRO.Data.SqlBuilder SQL,
            string sBJDHQLY, string sBJDID, string sBJRQ, string sWHR, string sWHRID, string sJGBID)
        {
            string sCLDecimal;

            // Same decimal-places text as the first method, from BJCLPriceDecimal.
            sCLDecimal = XLBJDUtils.BJCLPriceDecimal.ToString().Trim();
            // Existing rows of this quote are deleted first, as in the first method.
            SQL.Clear(); SQL.Add("delete from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID=:pBJDID");
            SQL.ParamByName("pBJDID").Value = sBJDID;
            dberp.ExecSQL(SQL);
            if (sBJDHQLY.Equals("2"))
            {
                // Source "2": copies, per material, the latest 'ZZZZZZZZ' row valid on pBJRQ, with
                // the four prices through RoundFix; there is no substitute or sample pricing and
                // no XLXSBJCL_TYBZ filter here.
                SQL.Clear();
                SQL.Add("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                SQL.Add("                        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1,");
                SQL.Add("                        XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                SQL.Add("        select :pBJDID, BJCLID,RoundFix(XLXSCLHQ_WSJG," + sCLDecimal + ") as CLJG,RoundFix(XLXSCLHQ_HSJG," + sCLDecimal + ") as HSJG, ");
                SQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,");
                SQL.Add("          XLXSCLHQ_JGYBJCLID1,RoundFix(XLXSCLHQ_WSJG1," + sCLDecimal + ") as WSJG1,RoundFix(XLXSCLHQ_HSJG1," + sCLDecimal + ") as HSJG1,XLXSCLHQ_JGBL1,");
                SQL.Add("          :pWHR,:pWHRID,:pWHSJ");
                SQL.Add("         from XLXSCLHQ,");
                SQL.Add("              (");
                // Subquery a groups by material together with XLXSBJCL_JGYBJCLID and ZZSL, though
                // only BJCLID and maxYXQS are used in the join below.
                SQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSBJCL_JGYBJCLID as JGYBJCLID,XLXSBJCL_ZZSL as ZZSL,");
                SQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                SQL.Add("                 from XLXSCLHQ");
                SQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                SQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                SQL.Add("                group by XLXSCLHQ_BJCLID,XLXSBJCL_JGYBJCLID,XLXSBJCL_ZZSL");
                SQL.Add("               ) a");
                SQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                SQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                SQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pBJRQ").Value = sBJRQ;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
                dberp.ExecSQL(SQL);
            }
            else
            {
                // Other sources: each row of the organization in sJGBID is copied, with no date
                // condition and no 'ZZZZZZZZ' fallback, so passing 'ZZZZZZZZ' inserts nothing
                // here.
                SQL.Clear();
                SQL.Add("insert into XLXSBJDCLHQ(XLXSBJDCLHQ_BJDID,XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_WSJG,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJGF,XLXSBJDCLHQ_HSJGF,");
                SQL.Add("                        XLXSBJDCLHQ_JGYBJCLID1,XLXSBJDCLHQ_WSJG1,XLXSBJDCLHQ_HSJG1,XLXSBJDCLHQ_JGBL1,");
                SQL.Add("                        XLXSBJDCLHQ_WHR,XLXSBJDCLHQ_WHRID,XLXSBJDCLHQ_WHSJ)");
                SQL.Add(" select :pBJDID,bjdclhq.BJCLID,RoundFix(bjdclhq.XLXSCLHQ_WSJG," + sCLDecimal + "),RoundFix(bjdclhq.XLXSCLHQ_HSJG," + sCLDecimal + "),bjdclhq.XLXSCLHQ_WSJGF,bjdclhq.XLXSCLHQ_HSJGF,");
                SQL.Add("        bjdclhq.XLXSCLHQ_JGYBJCLID1,RoundFix(bjdclhq.XLXSCLHQ_WSJG1," + sCLDecimal + "),RoundFix(bjdclhq.XLXSCLHQ_HSJG1," + sCLDecimal + "),bjdclhq.XLXSCLHQ_JGBL1,");
                SQL.Add("        :pWHR,:pWHRID,:pWHSJ");
                SQL.Add("   from ");
                SQL.Add(" (");
                SQL.Add("select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_WSJG,XLXSCLHQ_HSJG,XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF, ");
                SQL.Add("       XLXSCLHQ_JGYBJCLID1,XLXSCLHQ_WSJG1,XLXSCLHQ_HSJG1,XLXSCLHQ_JGBL1");
                SQL.Add(" from XLXSCLHQ");
                SQL.Add(" where XLXSCLHQ_JGBID<>'ZZZZZZZZ'");
                SQL.Add("   and XLXSCLHQ_JGBID=:pJGBID");
                SQL.Add(" ) bjdclhq ");
                // pBJRQ does not appear in this statement and is not bound.
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pWHR").Value = sWHR;
                SQL.ParamByName("pWHRID").Value = sWHRID;
                SQL.ParamByName("pWHSJ").Value = System.DateTime.Now;
                SQL.ParamByName("pJGBID").Value = sJGBID;
                dberp.ExecSQL(SQL);
            }
            // Called after either branch, with the same values as in the first method.
            XLBJDUtils.MergeQuoteMaterialPrices(dberp, SQL, sBJDID, sJGBID, sBJRQ, sWHR, sWHRID);
        }
    }
}
