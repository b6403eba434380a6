/*
 * Rebuilds one user's temporary tax-exclusive and tax-inclusive material prices for a quote inside
 * one database transaction. It deletes that user's earlier rows for the quote and version, then
 * inserts new rows built from the latest price valid on the quote date. Two chosen materials take
 * the caller's prices fTJ and fLJ. Materials derived from them are priced as a ratio of those
 * prices plus a fee. InsertMaterialQuoteFromItem then builds item prices from these rows on the
 * same connection and transaction, and a failure anywhere rolls all of it back.
 */
using System;
using System.Web;
using System.Web.UI;

using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.InterFace;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDUtils
    {
        /// <summary>
        /// 用车间物料核算计算表明细当前款的业务报价生成报价材料核算价格规则
        /// </summary>
        /// <param name="sWLVID">物料款ID</param>
        /// <param name="sCLVID">材料款ID</param>
        /// <param name="sBJRQ">报价日期</param>
        /// <param name="bHSBZ">是否含税报价</param>
        /// <param name="sTBJCLID">台板ID</param>
        /// <param name="sLBJCLID">立板ID</param>
        /// <param name="fTJ">台架</param>
        /// <param name="fLJ">立架</param>
        public static void InsertXLXSBJDCLHQ_WLHQ_WithCGHQ_V(string sBJDID, string sWLVID, string sCLVID, CMISproSession tSession, string sBJRQ,
            bool bHSBZ, string sTBJCLID, string sLBJCLID, double fTJ, double fLJ, 
            string sWHR, string sWHRID, string sJGBID)
        {
            // The decimal place count goes into the SQL text as a string and becomes RoundFix's
            // second argument for CLJG and HSJG.
            string strDecimal=BJCLPriceDecimal.ToString().Trim();

            TDatabase tDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(tDB);
            try
            {
                // The delete, the insert and InsertMaterialQuoteFromItem share this transaction,
                // so a failure never leaves the old rows deleted with no new ones.
                tDB.BeginTrans();

                //删除该调整人员临时款的原记录
                tSQL.Clear();
                // Only rows for this quote, version and session user are removed, so other users'
                // temporary prices for the same version stay as they are.
                tSQL.Add("delete from V_XLXSBJDCLHQ where V_XLXSBJDCLHQ_BJDID=:pBJDID and V_XLXSBJDCLHQ_ID=:pCLVID and V_XLXSBJDCLHQ_TZRYID=:pRYID ");
                // This filter matches the XLXSBJCL_BJHQ='1' filter in the insert, so the rows
                // removed are the same kind the insert writes back.
                tSQL.Add(" and V_XLXSBJDCLHQ_BJCLID in (select XLXSBJCL_BJCLID from XLXSBJCL where XLXSBJCL_BJHQ='1')");
                tSQL.ParamByName("pBJDID").Value = sBJDID;
                tSQL.ParamByName("pBJDID").Value = sBJDID;
                tSQL.ParamByName("pCLVID").Value = sCLVID;
                tSQL.ParamByName("pRYID").Value = tSession.RYID;
                tDB.ExecSQL(tSQL);


                //插入临时款的报价表明细材料核算价格
                tSQL.Clear();
                // The select lists below must stay in this column order: tax-exclusive price,
                // tax-inclusive price, both fees, the source material, its two prices and its
                // ratio, then the audit values.
                tSQL.Add(" insert into V_XLXSBJDCLHQ(V_XLXSBJDCLHQ_BJDID,V_XLXSBJDCLHQ_BJCLID,V_XLXSBJDCLHQ_WSJG,V_XLXSBJDCLHQ_HSJG,V_XLXSBJDCLHQ_WSJGF,V_XLXSBJDCLHQ_HSJGF,");
                tSQL.Add(" V_XLXSBJDCLHQ_JGYBJCLID1,V_XLXSBJDCLHQ_WSJG1,V_XLXSBJDCLHQ_HSJG1,V_XLXSBJDCLHQ_JGBL1,");
                tSQL.Add(" V_XLXSBJDCLHQ_ID,V_XLXSBJDCLHQ_TZRYID,V_XLXSBJDCLHQ_TZRYGH,V_XLXSBJDCLHQ_TZRYMC,V_XLXSBJDCLHQ_TIMESTAMP,V_XLXSBJDCLHQ_WHR,V_XLXSBJDCLHQ_WHRID,V_XLXSBJDCLHQ_WHSJ)");
                // When bHSBZ is true, fTJ and fLJ include tax, and the tax-exclusive figures are
                // found by dividing by 1 plus the VAT rate.
                if (bHSBZ)
                {
                    tSQL.Add("        select :pBJDID, BJCLID,");
                    // For a derived material, the result is the source price times the ratio, with
                    // tax removed, plus the fee. For example, fTJ=113, ZZSL=13, JGBL1=0.5 and
                    // WSJGF=2 give 113*0.5/1.13+2 = 52. Any other material keeps its stored
                    // purchase price.
                    tSQL.Add(
                        string.Format(@"RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}/(1+ZZSL/100.0)
                     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {1}/(1+ZZSL/100.0)
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}*XLXSCLHQ_JGBL1/(1+ZZSL/100.0)+XLXSCLHQ_WSJGF
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1}*XLXSCLHQ_JGBL1/(1+ZZSL/100.0)+XLXSCLHQ_WSJGF
                                   else XLXSCLHQ_WSCGJG end,{2}) as CLJG,"
                            , fTJ, fLJ, strDecimal));//取最近有效期的材料报价，各物料专属的，相关物料的，公共的
                    // Here fTJ and fLJ are already tax-inclusive, so the chosen materials take
                    // them unchanged, and derived materials add the tax-inclusive fee.
                    tSQL.Add(
                        string.Format(@"RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}
                     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {1}
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1}*XLXSCLHQ_JGBL1+XLXSCLHQ_HSJGF
                                   else XLXSCLHQ_HSCGJG end,{2}) as HSJG, "
                            , fTJ, fLJ, strDecimal));//取最近有效期的材料报价，各物料专属的，相关物料的，公共的
                    tSQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,JGYBJCLID, ");
                    // WSJG1 and HSJG1 hold the source material's price for derived rows and are
                    // not passed through RoundFix.
                    tSQL.Add(
                        string.Format(@" case when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}/(1+ZZSL/100.0)   
                      when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1}/(1+ZZSL/100.0) else XLXSCLHQ_WSJG1 end as WSJG1,   "
                            , fTJ, fLJ));
                    tSQL.Add(
                        string.Format(@" case when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}   
                      when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1} else XLXSCLHQ_HSJG1 end as HSJG1,   "
                            , fTJ, fLJ));
                    tSQL.Add("          XLXSCLHQ_JGBL1,:pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ");
                    tSQL.Add("         from XLXSCLHQ,");
                    tSQL.Add("              (");
                    // For each material, source material and VAT rate, this subquery finds the
                    // latest start date among price rows valid on the quote date.
                    tSQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID,XLXSBJCL_ZZSL as ZZSL,");
                    tSQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    tSQL.Add("                 from XLXSCLHQ");
                    tSQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    tSQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    // A price row is valid when it starts on or before the quote date and either
                    // ends on or after that date or has no end date.
                    tSQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                    tSQL.Add("                  and XLXSBJCL_BJHQ='1'");
                    tSQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    tSQL.Add("               ) a");
                    // The price table is joined back on material and latest start date, so each
                    // material takes the values of its newest valid row.
                    tSQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    tSQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    tSQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                else
                {
                    // Here fTJ and fLJ exclude tax, and the tax-inclusive figures are found by
                    // multiplying by 1 plus the VAT rate.
                    tSQL.Add("        select :pBJDID, BJCLID,");
                    tSQL.Add(
                        string.Format(@"RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}
                     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {1}
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1}*XLXSCLHQ_JGBL1+XLXSCLHQ_WSJGF
                                   else XLXSCLHQ_WSCGJG end,{2}) as CLJG, "
                            , fTJ, fLJ, strDecimal));//取最近有效期的材料报价，各物料专属的，相关物料的，公共的
                    // For example, fTJ=100 with ZZSL=13 gives HSJG 113. With JGBL1=0.5 and
                    // HSJGF=1, a derived material gives 100*0.5*1.13+1 = 57.5.
                    tSQL.Add(
                        string.Format(@"RoundFix(case when isnull(BJCLID,' ')<>' ' and BJCLID=:pTBJCLID then {0}*(1+ZZSL/100.0)
                     when isnull(BJCLID,' ')<>' ' and BJCLID=:pLBJCLID then {1}*(1+ZZSL/100.0)
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}*XLXSCLHQ_JGBL1*(1+ZZSL/100.0)+XLXSCLHQ_HSJGF
                     when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1}*XLXSCLHQ_JGBL1*(1+ZZSL/100.0)+XLXSCLHQ_HSJGF
                                   else XLXSCLHQ_HSCGJG end,{2}) as HSJG, "
                            , fTJ, fLJ, strDecimal));//取最近有效期的材料报价，各物料专属的，相关物料的，公共的
                    tSQL.Add("          XLXSCLHQ_WSJGF,XLXSCLHQ_HSJGF,JGYBJCLID, ");
                    tSQL.Add(
                        string.Format(@" case when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}   
                      when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1} else XLXSCLHQ_WSJG1 end as WSJG1,   "
                            , fTJ, fLJ));
                    tSQL.Add(
                        string.Format(@" case when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pTBJCLID then {0}*(1+ZZSL/100.0)   
                      when isnull(JGYBJCLID,' ')<>' ' and JGYBJCLID=:pLBJCLID then {1}*(1+ZZSL/100.0) else XLXSCLHQ_HSJG1 end as HSJG1,   "
                            , fTJ, fLJ));
                    tSQL.Add("          XLXSCLHQ_JGBL1,:pCLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ");
                    tSQL.Add("         from XLXSCLHQ,");
                    tSQL.Add("              (");
                    tSQL.Add("               select XLXSCLHQ_BJCLID as BJCLID,XLXSCLHQ_JGYBJCLID1 as JGYBJCLID,XLXSBJCL_ZZSL as ZZSL,");
                    tSQL.Add("                      max(XLXSCLHQ_YXQS) as maxYXQS");
                    tSQL.Add("                 from XLXSCLHQ");
                    tSQL.Add("                 left join XLXSBJCL on XLXSBJCL_BJCLID=XLXSCLHQ_BJCLID");
                    tSQL.Add("                where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    tSQL.Add("                  and XLXSCLHQ_YXQS<=:pBJRQ and(XLXSCLHQ_YXQZ>=:pBJRQ or XLXSCLHQ_YXQZ is null)");
                    tSQL.Add("                  and XLXSBJCL_BJHQ='1'");
                    tSQL.Add("                group by XLXSCLHQ_BJCLID,XLXSCLHQ_JGYBJCLID1,XLXSBJCL_ZZSL");
                    tSQL.Add("               ) a");
                    tSQL.Add("         where XLXSCLHQ_JGBID='ZZZZZZZZ'");
                    tSQL.Add("           and XLXSCLHQ_BJCLID=BJCLID");
                    tSQL.Add("           and XLXSCLHQ_YXQS=maxYXQS");
                }
                // A null table or stand id is bound as an empty string. The isnull guards in the
                // SQL keep null material ids from matching it.
                tSQL.ParamByName("pTBJCLID").Value = sTBJCLID ?? "";
                tSQL.ParamByName("pLBJCLID").Value = sLBJCLID ?? "";
                tSQL.ParamByName("pBJDID").Value = sBJDID;
                tSQL.ParamByName("pCLVID").Value = sCLVID;
                tSQL.ParamByName("pRYID").Value = tSession.RYID;
                tSQL.ParamByName("pRYGH").Value = tSession.UserId;
                tSQL.ParamByName("pRYMC").Value = tSession.UserName;
                // The record timestamp comes from MISproUtils.GetServerTime, while the maintenance
                // time in pWHSJ uses this process's local clock.
                tSQL.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
                tSQL.ParamByName("pBJRQ").Value = sBJRQ;
                tSQL.ParamByName("pWHR").Value = sWHR;
                tSQL.ParamByName("pWHRID").Value = sWHRID;
                tSQL.ParamByName("pWHSJ").Value = DateTime.Now;
                tDB.ExecSQL(tSQL);


                //用报价的核算价格和物料核算方案生成报价的物料核算价
                InsertMaterialQuoteFromItem(tDB, tSQL, sBJDID, sCLVID, sWLVID, tSession, sJGBID, sBJRQ, sWHR, sWHRID);

                // The commit runs only after InsertMaterialQuoteFromItem has returned, so the item
                // prices and these material prices are saved together.
                tDB.CommitTrans();
            }
            catch (Exception e)
            {
                // The rollback undoes the delete and both inserts before the error is raised
                // again.
                tDB.RollbackTrans();
                // Only the message is passed on, so callers receive a plain Exception whatever the
                // original error type was.
                throw new Exception(e.Message);
            }
        }
    }
}
