/*
 * Fills in the XLBZID and DYDJID columns of XLWBBJDMX rows for the current WBBJDID/BJDID pair, and
 * lets the user start a match for the grid rows they have checked. ApplyWbbjdMatches runs a fixed
 * chain of MERGE statements against XLXSCLQD candidate rows with WPID 'ZZZZ'. It first fills
 * XLBZID by model/spec, then DYDJID by model/spec/XLBZID, then XLBZID again by model/spec/DYDJID
 * for rows that only had a DYDJID. On ORACLE and DM drivers each stage is preceded by an UPDATE
 * that tags target rows in XLWBBJDMX_WHR, and a final UPDATE overwrites those tags.
 * SelectMatchForXLWL splits the checked row keys into numbered chunks of up to 1000 and passes
 * them to MatchForXLWL inside one transaction.
 */
using BraraRia.N_CONTROL;
using System;
using System.Collections.Generic;
using BraraRia.N_MODEL.Page;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        /// <summary>
        /// Every statement is limited to rows whose XLWBBJDMX_WBBJDID and XLWBBJDMX_BJDID equal the
        /// page members wbBjdId and sSELBJDID. sDefXLBZID selects the XLBZID rule: "" takes only a
        /// unique candidate, "FirstBZ" takes the best-ranked one, and any other value skips steps 4
        /// and 6 entirely. sDefDYDJID "minDY" selects rule 5.1, and any other value selects 5.2.
        /// When the quote config's CopyBrandMatchRule is "Y", 4.1 writes no DYDJID and step 5 is
        /// skipped. Only the merge steps assign ErrorNo, so after an exception it holds the code of
        /// the last merge reached.
        /// </summary>
        private void ApplyWbbjdMatches(TDatabase dberp, SqlBuilder SQL, bool bClearXLBZIDAndDYDJID, string sJGBID, string sDefXLBZID, string sDefDYDJID, string sDRHHList, int VnewID, ref string ErrorNo)
        {
            // 是否比价单比品牌型号打原则
            bool BZDPPDY = XLBJDUtils.GetQuoteConfigByMdId(100860043).CopyBrandMatchRule.Trim().Equals("Y");

            #region 先清除之前匹配已有的销帮号的备注或者打样代号
            // Oracle's MERGE rejects updating a column that appears in its own ON clause, and the
            // code treats DM the same way. For these drivers the blank-column test is therefore
            // stored first as a tag in XLWBBJDMX_WHR, and the later ON clause tests the tag
            // instead of XLBZID/DYDJID.
            if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
            {
                // One SqlBuilder is reused for every statement, so each step clears it before
                // adding its text and then binds its parameters after the text that names them.
                SQL.Clear();
                SQL.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pFlag");
                SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
                // "Empty" in these tables is a single space, not NULL or "", so every blank test
                // compares against ' '.
                SQL.Add("   and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID = ' '");
                // Only the emptiness of sDRHHList is used. When it is non-empty, the update is
                // further limited to rows whose DRHH appears in V_XLWBBJDMX under VnewID. The same
                // clause is repeated in every later step.
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                // 'BZ_DY' tags rows missing both XLBZID and DYDJID. These are the only targets of
                // step 4 on ORACLE/DM.
                SQL.ParamByName("pFlag").Value = "BZ_DY";
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            #endregion 先清除之前匹配已有的销帮号的备注或者打样代号

            #region 4.匹配销帮号
            // 4.1 copies XLBZID only when the model/spec pair has exactly one candidate row, so
            // ambiguous pairs stay blank.
            if (sDefXLBZID.Equals(""))  // 4.1.只获取单备注
            {
                ErrorNo = "4.1";
                SQL.Clear();
                SQL.Add(" merge into XLWBBJDMX tag");
                SQL.Add(" using    ");
                SQL.Add(" (   ");
                SQL.Add("   select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID FROM XLXSCLQD  a ");
                // The candidate filter (WPID 'ZZZZ' and an XLBZID shorter than 10 characters) is
                // repeated in every source query that follows.
                SQL.Add("       where XLXSCLQD_WPID = 'ZZZZ' and len(XLXSCLQD_XLBZID) < 10 ");
                SQL.Add("       and exists (   ");
                SQL.Add("               SELECT XLXSCLQD_XLXHID,XLXSCLQD_XLGGID FROM XLXSCLQD b ");
                SQL.Add("                   WHERE a.XLXSCLQD_XLXHID = b.XLXSCLQD_XLXHID and a.XLXSCLQD_XLGGID = b.XLXSCLQD_XLGGID   ");
                SQL.Add("                       and b.XLXSCLQD_WPID = 'ZZZZ' and exists(   ");
                SQL.Add("                                select XLWBBJDMX_XLXHID, XLWBBJDMX_XLGGID from XLWBBJDMX WHERE XLWBBJDMX_XLXHID = XLXSCLQD_XLXHID    ");
                SQL.Add("                                       and XLWBBJDMX_XLGGID= XLXSCLQD_XLGGID ");
                SQL.Add("                                       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                SQL.Add("                                   )   ");
                SQL.Add("                                   group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID   ");
                // Each non-null column adds 1 per row, so a sum of 2 means the group holds exactly
                // one row. For example, a pair with two candidate rows gives 2+2=4, is excluded,
                // and leaves the target row untouched.
                SQL.Add("                                   having (count(XLXSCLQD_XLXHID) + count(XLXSCLQD_XLGGID)) = 2   ");
                SQL.Add("                   )   ");
                SQL.Add(" ) c   ");
                // On drivers other than ORACLE/DM, the blank test is written directly into the ON
                // clause instead of reading the WHR tag. Both branches select the same rows.
                SQL.Add("  on ( XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
                    SQL.Add(" and XLWBBJDMX_WHR = 'BZ_DY' ");
                else
                    SQL.Add(" and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID = ' ' ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                SQL.Add("       and c.XLXSCLQD_XLXHID =XLWBBJDMX_XLXHID and c.XLXSCLQD_XLGGID=XLWBBJDMX_XLGGID )  ");
                // There is no WHEN NOT MATCHED branch, so these merges only update existing
                // XLWBBJDMX rows and never insert any.
                SQL.Add(" when matched then update set XLWBBJDMX_XLBZID =c.XLXSCLQD_XLBZID ");
                // DYDJID is copied together with XLBZID only when brand/model matching is off.
                // Otherwise DYDJID is left for later steps to fill.
                if (!BZDPPDY)
                    SQL.Add(" , XLWBBJDMX_DYDJID=c.XLXSCLQD_DYDJID ");
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            else if (sDefXLBZID.Equals("FirstBZ"))    // 4.2.取前台排序最前一个
            {
                ErrorNo = "4.2";
                SQL.Clear();
                SQL.Add(" merge into XLWBBJDMX tag");
                SQL.Add(" using    ");
                SQL.Add(" (   ");
                // A candidate whose XLBZID has no row in XLBZ gets rank 0. Rank 0 never joins
                // back, because row_number starts at 1, so the merged XLBZID becomes ' '.
                SQL.Add("   select XLXSCLQD_XLXHID as XLXHID,XLXSCLQD_XLGGID as XLGGID,isnull(XLBZ_XLBZID,' ') as XLBZID");
                SQL.Add("     from");
                SQL.Add("     (");
                SQL.Add("     select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,min(isnull(XLBZPX,0)) as minXLBZPX FROM XLXSCLQD ");
                // XLBZ rows are numbered by XLBZ_DZSC, then XLBZ_PX, then XLBZ_XLBZID. This gives
                // each XLBZID a unique rank, and the lowest rank counts as the first.
                SQL.Add("     left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZ_XLBZID=XLXSCLQD_XLBZID");
                SQL.Add("       where XLXSCLQD_WPID = 'ZZZZ' and len(XLXSCLQD_XLBZID) < 10 ");
                SQL.Add("         and exists(   ");
                SQL.Add("                    select 1 from XLWBBJDMX WHERE XLWBBJDMX_XLXHID = XLXSCLQD_XLXHID    ");
                SQL.Add("                       and XLWBBJDMX_XLGGID= XLXSCLQD_XLGGID ");
                SQL.Add("                       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                SQL.Add("                   )   ");
                SQL.Add("     group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID");
                SQL.Add("     ) clqd");
                // The same ranking is built again to turn the minimum rank back into an XLBZID.
                // For example, candidates ranked 3 and 7 give minXLBZPX 3 and the XLBZID ranked 3,
                // while candidates ranked 0 and 3 give 0 and write ' '.
                SQL.Add("     left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZPX=minXLBZPX");
                SQL.Add("    where 1=1");
                SQL.Add(" ) c   ");
                SQL.Add("  on( XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
                    SQL.Add(" and XLWBBJDMX_WHR = 'BZ_DY' ");
                else
                    SQL.Add(" and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID = ' ' ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                // Unlike 4.1, this rule writes only XLBZID; DYDJID is filled later by step 5.
                SQL.Add("       and c.XLXHID =XLWBBJDMX_XLXHID and c.XLGGID=XLWBBJDMX_XLGGID  ) ");
                SQL.Add(" when matched then update set XLWBBJDMX_XLBZID =c.XLBZID ");
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            #endregion 4.匹配销帮号

            #region 先清除上面可能匹配不对的销帮号打样代号
            // This retags rows that now have an XLBZID but no DYDJID, including rows that had an
            // XLBZID before this run, as 'DY'. These are step 5's targets.
            if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
            {
                SQL.Clear();
                SQL.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pFlag");
                SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
                SQL.Add("   and XLWBBJDMX_XLBZID <> ' ' and XLWBBJDMX_DYDJID = ' '");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                SQL.ParamByName("pFlag").Value = "DY";
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            #endregion 先清除上面可能匹配不对的销帮号打样代号

            #region 5.更新打样代号
            // Step 5 runs only when brand/model matching is off. With it on, DYDJID is never
            // filled by this method except through step 6's own criteria.
            if (!BZDPPDY)   // 如果比价单须比品牌型号相同选择打样代号
            {
                if (sDefDYDJID.Equals("minDY"))   		// 5.1.取打样代号并集最小一个
                {
                    ErrorNo = "5.1";
                    SQL.Clear();
                    SQL.Add(" merge into XLWBBJDMX tag ");
                    SQL.Add(" using    ");
                    SQL.Add(" (   ");
                    SQL.Add("   select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID, isnull(XLDYDJB_DYDJID,' ') as XLDYDJB_DYDJID,PPSL");
                    SQL.Add("     from");
                    SQL.Add("     (");
                    // Candidates are grouped by model/spec/XLBZID. minDYDJPX is the best-ranked
                    // DYDJID under XLDYDJB_XH then XLDYDJB_DYDJID, and PPSL counts the candidate
                    // rows in the group.
                    SQL.Add("     select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,min(isnull(DYDJPX,0)) as minDYDJPX,sum(1) as PPSL FROM XLXSCLQD ");
                    SQL.Add("     left join (select row_number()over(order by XLDYDJB_XH,XLDYDJB_DYDJID) as DYDJPX,XLDYDJB_DYDJID from XLDYDJB where 1=1) tmpDYDJ on tmpDYDJ.XLDYDJB_DYDJID=XLXSCLQD_DYDJID");
                    SQL.Add("       where XLXSCLQD_WPID = 'ZZZZ' and len(XLXSCLQD_XLBZID) < 10 ");
                    SQL.Add("         and exists(   ");
                    SQL.Add("                    select 1 from XLWBBJDMX WHERE XLWBBJDMX_XLXHID = XLXSCLQD_XLXHID    ");
                    SQL.Add("                       and XLWBBJDMX_XLGGID= XLXSCLQD_XLGGID ");
                    SQL.Add("                       and XLWBBJDMX_XLBZID= XLXSCLQD_XLBZID ");
                    SQL.Add("                       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                    SQL.Add("                   )   ");
                    SQL.Add("     group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID");
                    SQL.Add("     ) clqd");
                    SQL.Add("     left join (select row_number()over(order by XLDYDJB_XH,XLDYDJB_DYDJID) as DYDJPX,XLDYDJB_DYDJID from XLDYDJB where 1=1) DYDJ on DYDJ.DYDJPX=minDYDJPX");
                    SQL.Add("    where 1=1");
                    SQL.Add(" ) c   ");
                    SQL.Add("  on ( XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                    // One candidate (PPSL = 1) is always applied. Several candidates are applied
                    // only when XLWBBJDMX_BJCPDYDJID is blank; for example, PPSL 3 with BJCPDYDJID
                    // set leaves DYDJID blank.
                    if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
                        SQL.Add(" and XLWBBJDMX_WHR = 'DY' and ((isnull(XLWBBJDMX_BJCPDYDJID,' ')=' ' and c.PPSL > 1) or c.PPSL = 1) ");
                    else
                        SQL.Add("  and XLWBBJDMX_XLBZID <> ' ' and XLWBBJDMX_DYDJID = ' ' and ((isnull(XLWBBJDMX_BJCPDYDJID,' ')=' ' and c.PPSL > 1) or c.PPSL = 1) ");
                    SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                    if (!sDRHHList.Equals(""))
                    {
                        SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                        SQL.ParamByName("pNewID").Value = VnewID;
                    }
                    SQL.Add("       and c.XLXSCLQD_XLXHID =XLWBBJDMX_XLXHID and c.XLXSCLQD_XLGGID=XLWBBJDMX_XLGGID and c.XLXSCLQD_XLBZID=XLWBBJDMX_XLBZID )  ");
                    // As in 4.2, a group whose best DYDJID is missing from XLDYDJB ranks 0 and
                    // writes ' '.
                    SQL.Add(" when matched then update set XLWBBJDMX_DYDJID =c.XLDYDJB_DYDJID ");
                    SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                    SQL.ParamByName("pBJDID").Value = sSELBJDID;
                    dberp.ExecSQL(SQL);
                }
                else   // 5.2. BZ&DY相同的时候才获取打样代号
                {
                    ErrorNo = "5.2";
                    SQL.Clear();
                    SQL.Add(" merge into XLWBBJDMX tag ");
                    SQL.Add(" using    ");
                    SQL.Add(" (   ");
                    SQL.Add("   select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID FROM XLXSCLQD  a ");
                    SQL.Add("       where 1 = 1  and XLXSCLQD_WPID = 'ZZZZ' and len(XLXSCLQD_XLBZID) < 10 ");
                    SQL.Add("       and exists (   ");
                    SQL.Add("               SELECT XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID FROM XLXSCLQD b ");
                    SQL.Add("                   WHERE 1 = 1 and a.XLXSCLQD_XLXHID = b.XLXSCLQD_XLXHID and a.XLXSCLQD_XLGGID = b.XLXSCLQD_XLGGID   ");
                    SQL.Add("                               and a.XLXSCLQD_XLBZID = b.XLXSCLQD_XLBZID");
                    SQL.Add("                       and b.XLXSCLQD_WPID = 'ZZZZ' and exists(   ");
                    SQL.Add("                                select XLWBBJDMX_XLXHID, XLWBBJDMX_XLGGID,XLWBBJDMX_XLBZID from XLWBBJDMX WHERE XLWBBJDMX_XLXHID = XLXSCLQD_XLXHID    ");
                    SQL.Add("                                       and XLWBBJDMX_XLGGID= XLXSCLQD_XLGGID ");
                    SQL.Add("                                       and XLWBBJDMX_XLBZID=XLXSCLQD_XLBZID");
                    SQL.Add("                                       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                    SQL.Add("                                   )   ");
                    SQL.Add("                                   group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID   ");
                    // The same count trick as 4.1, now over three columns: a sum of 3 means
                    // exactly one candidate row for the model/spec/XLBZID, and only then is its
                    // DYDJID copied.
                    SQL.Add("                                   having (count(XLXSCLQD_XLXHID) + count(XLXSCLQD_XLGGID) + count(XLXSCLQD_XLBZID)) = 3   ");
                    SQL.Add("                   )   ");
                    SQL.Add(" ) c   ");
                    SQL.Add("  on ( XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                    if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
                        SQL.Add(" and XLWBBJDMX_WHR = 'DY' ");
                    else
                        SQL.Add("  and XLWBBJDMX_XLBZID <> ' ' and XLWBBJDMX_DYDJID = ' ' ");
                    SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                    if (!sDRHHList.Equals(""))
                    {
                        SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                        SQL.ParamByName("pNewID").Value = VnewID;
                    }
                    SQL.Add("       and c.XLXSCLQD_XLXHID =XLWBBJDMX_XLXHID and c.XLXSCLQD_XLGGID=XLWBBJDMX_XLGGID and c.XLXSCLQD_XLBZID=XLWBBJDMX_XLBZID )  ");
                    SQL.Add(" when matched then update set XLWBBJDMX_DYDJID =c.XLXSCLQD_DYDJID ");
                    SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                    SQL.ParamByName("pBJDID").Value = sSELBJDID;
                    dberp.ExecSQL(SQL);
                }
            }
            #endregion 5.更新打样代号

            #region 先清除上面可能获取不对的销帮号打样代号
            // This tags as 'BZ' the rows that have a DYDJID but still no XLBZID. Step 6 fills only
            // these rows.
            if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
            {
                SQL.Clear();
                SQL.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pFlag");
                SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
                SQL.Add("   and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID <> ' '");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                SQL.ParamByName("pFlag").Value = "BZ";
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            #endregion 先清除上面可能获取不对的销帮号打样代号

            #region 6.当选择品牌型号物料不为空时，才重新从前台才取备注打样代号
            // Step 6 reverses the key: it finds XLBZID from the model/spec plus the row's existing
            // DYDJID, using the same sDefXLBZID rules as step 4.
            if (sDefXLBZID.Equals(""))  // 6.1.只获取单备注
            {
                ErrorNo = "6.1";
                SQL.Clear();
                SQL.Add(" merge into XLWBBJDMX tag ");
                SQL.Add(" using    ");
                SQL.Add(" (   ");
                SQL.Add("   select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_XLBZID,XLXSCLQD_DYDJID FROM XLXSCLQD  a ");
                SQL.Add("       where 1 = 1 and XLXSCLQD_WPID = 'ZZZZ' and len(XLXSCLQD_XLBZID) < 10  ");
                SQL.Add("       and exists (   ");
                SQL.Add("               SELECT XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_DYDJID  FROM XLXSCLQD b ");
                SQL.Add("                   WHERE 1 = 1 and a.XLXSCLQD_XLXHID = b.XLXSCLQD_XLXHID and a.XLXSCLQD_XLGGID = b.XLXSCLQD_XLGGID   ");
                SQL.Add("                               and a.XLXSCLQD_DYDJID = b.XLXSCLQD_DYDJID ");
                SQL.Add("                       and b.XLXSCLQD_WPID = 'ZZZZ' and exists(   ");
                SQL.Add("                                select XLWBBJDMX_XLXHID, XLWBBJDMX_XLGGID,XLXSCLQD_DYDJID from XLWBBJDMX WHERE XLWBBJDMX_XLXHID = XLXSCLQD_XLXHID   ");
                SQL.Add("                                       and XLWBBJDMX_XLGGID= XLXSCLQD_XLGGID");
                SQL.Add("                                       and XLWBBJDMX_DYDJID=XLXSCLQD_DYDJID");
                SQL.Add("                                       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                SQL.Add("                                   )   ");
                SQL.Add("                                   group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_DYDJID   ");
                // The group is keyed by model/spec/DYDJID, and it qualifies only when it holds
                // exactly one candidate row.
                SQL.Add("                                   having (count(XLXSCLQD_XLXHID) + count(XLXSCLQD_XLGGID) + count(XLXSCLQD_DYDJID)) = 3   ");
                SQL.Add("                   )   ");
                SQL.Add(" ) c   ");
                SQL.Add("  on ( XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
                    SQL.Add(" and XLWBBJDMX_WHR = 'BZ' ");
                else
                    SQL.Add("  and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID <> ' '  ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                SQL.Add("       and c.XLXSCLQD_XLXHID =XLWBBJDMX_XLXHID and c.XLXSCLQD_XLGGID=XLWBBJDMX_XLGGID and c.XLXSCLQD_DYDJID=XLWBBJDMX_DYDJID ) ");
                SQL.Add(" when matched then update set XLWBBJDMX_XLBZID =c.XLXSCLQD_XLBZID ");
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            else if (sDefXLBZID.Equals("FirstBZ"))    // 6.2.取前台排序最前一个
            {
                ErrorNo = "6.2";
                SQL.Clear();
                SQL.Add(" merge into XLWBBJDMX tag ");
                SQL.Add(" using    ");
                SQL.Add(" (   ");
                SQL.Add("   select XLXSCLQD_XLXHID as XLXHID,XLXSCLQD_XLGGID as XLGGID,XLXSCLQD_DYDJID as DYDJID,isnull(XLBZ_XLBZID,' ') as XLBZID");
                SQL.Add("     from");
                SQL.Add("     (");
                // Grouping also by DYDJID gives each model/spec/DYDJID its own best-ranked XLBZID.
                // The ON clause then pairs it with the target row's DYDJID.
                SQL.Add("     select XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_DYDJID,min(isnull(XLBZPX,0)) as minXLBZPX FROM XLXSCLQD ");
                SQL.Add("     left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZ_XLBZID=XLXSCLQD_XLBZID");
                SQL.Add("       where XLXSCLQD_WPID = 'ZZZZ' and len(XLXSCLQD_XLBZID) < 10 ");
                SQL.Add("         and exists(   ");
                SQL.Add("                    select 1 from XLWBBJDMX WHERE XLWBBJDMX_XLXHID = XLXSCLQD_XLXHID    ");
                SQL.Add("                       and XLWBBJDMX_XLGGID= XLXSCLQD_XLGGID ");
                SQL.Add("                       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                SQL.Add("                   )   ");
                SQL.Add("     group by XLXSCLQD_XLXHID,XLXSCLQD_XLGGID,XLXSCLQD_DYDJID");
                SQL.Add("     ) clqd");
                SQL.Add("     left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZPX=minXLBZPX");
                SQL.Add("    where 1=1");
                SQL.Add(" ) c   ");
                SQL.Add("  on( XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
                    SQL.Add(" and XLWBBJDMX_WHR = 'BZ' ");
                else
                    SQL.Add("  and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID <> ' '  ");
                SQL.Add("       and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                // This rule writes only XLBZID, and a group whose best XLBZID is missing from XLBZ
                // writes ' '.
                SQL.Add("       and c.XLXHID =XLWBBJDMX_XLXHID and c.XLGGID=XLWBBJDMX_XLGGID and c.DYDJID=XLWBBJDMX_DYDJID ) ");
                SQL.Add(" when matched then update set XLWBBJDMX_XLBZID =c.XLBZID ");
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            #endregion 6.当选择品牌型号不为空时，才重新从前台才取备注打样代号

            #region 先把前面没有匹配到的销帮状态打样代号置空
            // Any row still carrying one of the three tags, whether it was matched or not, has the
            // tag replaced. This keeps the temporary values from staying in XLWBBJDMX_WHR.
            if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
            {
                SQL.Clear();
                SQL.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pWHR");
                SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
                if (!sDRHHList.Equals(""))
                {
                    SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    SQL.ParamByName("pNewID").Value = VnewID;
                }
                SQL.Add("   and (XLWBBJDMX_WHR='BZ_DY' or XLWBBJDMX_WHR='DY' or XLWBBJDMX_WHR='BZ')");
                // The tag is overwritten with the current session's user name.
                SQL.ParamByName("pWHR").Value = CurSession.UserName;
                SQL.ParamByName("pWBBJDID").Value = wbBjdId;
                SQL.ParamByName("pBJDID").Value = sSELBJDID;
                dberp.ExecSQL(SQL);
            }
            #endregion 先把前面没有匹配到的销帮状态打样代号置空
        }


        //钩稽点击
        private void SelectMatchForXLWL()
        {
            // Matching needs a checkbox grid with at least one checked row; otherwise the user is
            // told to check records and nothing runs.
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
            {
                ShowMessage("请先勾选记录！");
                return;
            }

            Dictionary<string, string> checkDic = new Dictionary<string, string>();
            Dictionary<string, string> errorDic = new Dictionary<string, string>();
            string checkRows = "";
            // QueryGrid_Checked fills checkRows with the checked keys joined by commas, and empty
            // entries are dropped by the split.
            QueryGrid_Checked(ref checkRows);
            string[] arrayRows = checkRows.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string temp = "";
            int onum = 0;
            // With 1000 or more keys, they are packed into comma-joined chunks of at most 1000,
            // keyed "1", "2" and so on. For example, 2500 keys give chunks of 1000, 1000 and 500.
            if (arrayRows.Length / 1000 > 0)
            {
                for (int i = 0; i < arrayRows.Length; i++)
                {
                    // At every multiple of 1000 after the first, the filled chunk is stored before
                    // the current key starts a new one. At index 0 temp is still empty, so nothing
                    // is stored.
                    if (i % 1000 == 0)
                    {
                        if (!temp.Equals(""))
                        {
                            onum++;
                            checkDic.Add(onum.ToString().Trim(), temp.TrimEnd(new char[] { ',' }));
                            temp = "";
                        }
                    }
                    temp = temp + arrayRows[i] + ",";
                }
                // The loop never stores the last chunk, so it is added here. Exactly 1000 keys
                // therefore produce the single chunk "1".
                onum++;
                checkDic.Add(onum.ToString().Trim(), temp.TrimEnd(new char[] { ',' }));
                temp = "";
            }
            else
            {
                // With fewer than 1000 keys, the original string, stripped of trailing commas,
                // becomes the only chunk "1".
                onum++;
                checkDic.Add(onum.ToString().Trim(), checkRows.TrimEnd(new char[] { ',' }));
                temp = "";
            }
            string ErrorNo = "";
            TDatabase dberp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder SQL = new SqlBuilder(dberp);
            try
            {
                // All chunks are matched in one transaction, so a failure in any chunk rolls back
                // the work of every chunk.
                dberp.BeginTrans();
                MatchForXLWL(dberp, SQL, checkDic, ref ErrorNo);
                dberp.CommitTrans();
            }
            catch (Exception ex)
            {
                dberp.RollbackTrans();
                // The message shows the step code that MatchForXLWL left in ErrorNo, together with
                // the exception text.
                ShowMessage("匹配出现错误，请联系系统管理员。错误编码：" + ErrorNo + "；" + ex);
            }
            // This runs both after a commit and after a rollback.
            btnCallBack_Click(null, null);
        }


    }
}
