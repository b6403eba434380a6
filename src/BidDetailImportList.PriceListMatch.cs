/*
 * Fills in blank XLWBBJDMX_XLBZID and XLWBBJDMX_DYDJID values on the XLWBBJDMX rows of the current
 * wbBjdId/sSELBJDID by matching them against XLXSJGBMX rows of the chosen price tables. Phases run
 * in a fixed order, each feeding the next. First, rows with both columns blank get XLBZID (and,
 * unless the copy-brand rule is on, DYDJID). Then rows that have XLBZID get DYDJID. Last, rows
 * that have DYDJID get XLBZID. On ORACLE and DM drivers each phase first stamps XLWBBJDMX_WHR with
 * a phase flag that its MERGE then matches on, and a closing update replaces any remaining flag
 * with the session user name.
 */
using System;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.DataTable;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.DataDeal;
using BraraRia.N_MISPROAS.Utility;

namespace BraraRia.SalesQuote
{
	public partial class BidDetailImportList : OperationBase
	{
		/// <summary>
		/// 通过校正价格明细来匹配问题报价单明细
		/// </summary>
		private void MatchForXLXSJGBMX(TDatabase dberp, SqlBuilder SQL, bool bClearXLBZIDAndDYDJID, string sJGBID, string sDefXLBZID, string sDefDYDJID, string sDRHHList, int VnewID, ref string ErrorNo)
		{
			// When the configured CopyBrandMatchRule is "Y", the first MERGE does not copy DYDJID
			// and the whole DYDJID phase is skipped.
			Boolean vIsBZDPPDY = XLBJDUtils.GetQuoteConfigByMdId(100860043).CopyBrandMatchRule.Trim().Equals("Y");
            // The price table found for the BJRQ page date is appended to the caller's list. For
            // example, sJGBID "A1" and a found "B2" give "A1,B2". With an empty sJGBID the result
            // is just "B2". If none is found, sJGBID is left unchanged.
            string vFirstJGBID = XLBJDUtils.GetJGFID(PageParam.GetRTrimString("BJRQ")); //保价日期对应的价格表
			if (!vFirstJGBID.Equals(""))
			{
				if (!sJGBID.Equals(""))
				{
					sJGBID = sJGBID + "," + vFirstJGBID;
				}
				else
				{
					sJGBID = vFirstJGBID;
				}
			}
			// On these drivers the MERGE ON clauses test the WHR flag rather than the blank
			// XLBZID/DYDJID columns the MERGE updates, because Oracle's MERGE cannot update
			// columns referenced in its ON clause. Each phase's flag must therefore be stamped
			// before its MERGE runs.
			if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
			{
				SQL.Clear();
				SQL.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pFlag");
				SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
				SQL.Add("   and XLWBBJDMX_XLBZID = ' ' and XLWBBJDMX_DYDJID = ' '");
				if (!sDRHHList.Equals(""))
				{
					// With a non-empty sDRHHList, every statement is limited to rows whose DRHH is
					// listed in V_XLWBBJDMX under VnewID. pNewID is bound only when this clause is
					// added.
					SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
					SQL.ParamByName("pNewID").Value = VnewID;
				}
				SQL.ParamByName("pFlag").Value = "BZ_DY";
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
			// An empty sDefXLBZID means XLBZID is taken only from an unambiguous price row.
			// "FirstBZ" means the best-ranked XLBZ wins. Any other value assigns no XLBZID here or
			// in the third phase, although the flag updates still run.
			if (sDefXLBZID.Equals(""))
			{
				// ErrorNo is set before each MERGE, so after a failure it names the step that was
				// running.
				ErrorNo = "1.1";
				SQL.Clear();
				SQL.Add("merge into XLWBBJDMX tar ");
				SQL.Add(" using (  ");
				SQL.Add("    select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID, XLXSJGBMX_XLBZID as XLBZID, XLXSJGBMX_DYDJID as DYDJID  ");
				SQL.Add("           from XLXSJGBMX b ");
				// Only source rows whose XLBZID is shorter than 10 characters can supply values.
				SQL.Add("      where 1=1 and len(XLXSJGBMX_XLBZID) < 10 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
				SQL.Add("        and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
				SQL.Add("        and XLWBBJDMX_XLXHID=b.XLXSJGBMX_XLXHID");
				SQL.Add("        and XLWBBJDMX_XLGGID=b.XLXSJGBMX_XLGGID");
				SQL.Add("        )");
				// Keeps only XLXHID/XLGGID pairs that occur exactly once in the price tables. Both
				// counts equal the group's row count n, so the sum is 2n, and it equals 2 only
				// when n is 1. A pair with two price rows sums to 4 and is skipped, which leaves
				// its target row blank. This inner count has no length filter on XLBZID, so it
				// also counts rows the outer query excluded.
				SQL.Add("       and exists (  ");
				SQL.Add("                   select a.XLXHID, a.XLGGID from   ");
				SQL.Add("                                       (  ");
				SQL.Add("                                           select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID ");
				SQL.Add("                                               from XLXSJGBMX");
				SQL.Add("                                           where 1=1  and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
				SQL.Add("        and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
				SQL.Add("        and XLWBBJDMX_XLXHID=XLXSJGBMX_XLXHID");
				SQL.Add("        and XLWBBJDMX_XLGGID=XLXSJGBMX_XLGGID");
				SQL.Add("        )");
				SQL.Add("                                               group by XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID   ");
				SQL.Add("                                               having (count(XLXSJGBMX_XLXHID) + count(XLXSJGBMX_XLGGID)) = 2  ");
				SQL.Add("                                      ) a where 1=1 and a.XLXHID = b.XLXSJGBMX_XLXHID and a.XLGGID =b.XLXSJGBMX_XLGGID  ");
				SQL.Add("                   )  ");
				SQL.Add(" ) sor ");
				SQL.Add(" on( ");
				SQL.Add("     tar.XLWBBJDMX_XLXHID = sor.XLXHID ");
				SQL.Add(" and tar.XLWBBJDMX_XLGGID = sor.XLGGID ");
				// Target rows with a blank XLXHID or XLGGID are never matched.
				SQL.Add(" and tar.XLWBBJDMX_XLXHID <> ' ' and tar.XLWBBJDMX_XLGGID <> ' ' ");
				// The non-Oracle branch selects the same rows as the 'BZ_DY' flag: rows with both
				// XLBZID and DYDJID blank.
				if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM") SQL.Add(" and tar.XLWBBJDMX_WHR = 'BZ_DY' ");
                else SQL.Add(" and tar.XLWBBJDMX_XLBZID = ' ' and tar.XLWBBJDMX_DYDJID = ' ' ");
				SQL.Add(" and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID ");
				if (!sDRHHList.Equals(""))
				{
					SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=tar.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
					SQL.ParamByName("pNewID").Value = VnewID;
				}
				SQL.Add(" ) ");
				SQL.Add(" when matched then update set  ");
				SQL.Add(" tar.XLWBBJDMX_XLBZID =sor.XLBZID  ");
				// In this unique-match mode DYDJID is filled in the same pass, so those rows drop
				// out of the DYDJID phase's "DYDJID blank" condition.
				if (!vIsBZDPPDY) SQL.Add(", tar.XLWBBJDMX_DYDJID=sor.DYDJID  ");
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
			else if (sDefXLBZID.Equals("FirstBZ"))
			{
				ErrorNo = "1.2";
				//判断标识的优先级别，如果标识价格、对应单价都相同，则选择第一个标识
				SQL.Clear();
				SQL.Add("merge into XLWBBJDMX tar ");
				SQL.Add(" using (  ");
				// If no XLBZ row carries the chosen rank, XLBZID is written as a single space, so
				// the row stays blank.
				SQL.Add("    select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,isnull(XLBZ_XLBZID,' ') as XLBZID");
				SQL.Add("      from");
				SQL.Add("      (");
				// Each price row's XLBZID is ranked by its position in XLBZ ordered by XLBZ_DZSC,
				// XLBZ_PX and then XLBZ_XLBZID, and the lowest rank per pair is kept. For example,
				// ranks 3 and 1 give 1. A price XLBZID not found in XLBZ ranks 0, which makes the
				// minimum 0. row_number starts at 1, so rank 0 joins to nothing and the result is
				// ' '.
				SQL.Add("         select XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID, min(isnull(XLBZPX,0)) as minXLBZPX ");
				SQL.Add("           from XLXSJGBMX b ");
				SQL.Add("           left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZ_XLBZID=XLXSJGBMX_XLBZID");
				SQL.Add("          where 1=1 and len(XLXSJGBMX_XLBZID) < 10 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
				SQL.Add("            and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
				SQL.Add("            and XLWBBJDMX_XLXHID=b.XLXSJGBMX_XLXHID");
				SQL.Add("            and XLWBBJDMX_XLGGID=b.XLXSJGBMX_XLGGID");
				SQL.Add("            )");
				SQL.Add("          group by XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID");
				SQL.Add("       ) jgbmx");
				SQL.Add("     left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZPX=minXLBZPX");
				SQL.Add("    where 1=1");
				SQL.Add(" ) sor ");
				SQL.Add(" on( ");
				SQL.Add("     tar.XLWBBJDMX_XLXHID = sor.XLXHID ");
				SQL.Add(" and tar.XLWBBJDMX_XLGGID = sor.XLGGID ");
				SQL.Add(" and tar.XLWBBJDMX_XLXHID <> ' ' and tar.XLWBBJDMX_XLGGID <> ' ' ");
				if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM") SQL.Add(" and tar.XLWBBJDMX_WHR = 'BZ_DY' ");
                else SQL.Add(" and tar.XLWBBJDMX_XLBZID = ' ' and tar.XLWBBJDMX_DYDJID = ' ' ");
				SQL.Add(" and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID ");
				if (!sDRHHList.Equals(""))
				{
					SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=tar.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
					SQL.ParamByName("pNewID").Value = VnewID;
				}
				SQL.Add(" ) ");
				SQL.Add(" when matched then update set  ");
				// Unlike the unique-match branch, this branch never sets DYDJID, so every row it
				// fills moves on to the DYDJID phase.
				SQL.Add(" tar.XLWBBJDMX_XLBZID =sor.XLBZID  ");
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
			// Rows that now have XLBZID but no DYDJID are re-flagged 'DY'. This includes rows
			// filled above and rows that already had XLBZID. Rows still fully blank keep 'BZ_DY'.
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
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}

			// The DYDJID phase matches on the full XLXHID/XLGGID/XLBZID triple, so it can only
			// reach rows that already have an XLBZID.
			if (!vIsBZDPPDY)
			{
				// "minDY" picks the best-ranked DYDJID per triple. Any other sDefDYDJID accepts
				// only a triple with a single price row.
				if (sDefDYDJID.Equals("minDY"))
				{
					ErrorNo = "2.1";
					SQL.Clear();
					SQL.Add("merge into XLWBBJDMX tar ");
					SQL.Add(" using (");
					SQL.Add("    select  XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID, XLXSJGBMX_XLBZID as XLBZID,  isnull(XLDYDJB_DYDJID,' ') as DYDJID, PPSL ");
					SQL.Add("      from");
					SQL.Add("      (");
					// PPSL is the number of price rows for the triple. minDYDJPX is the lowest
					// position of their DYDJID in XLDYDJB ordered by XLDYDJB_XH and then
					// XLDYDJB_DYDJID. An unknown DYDJID ranks 0 and maps back to ' '.
					SQL.Add("         select XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID,min(isnull(DYDJPX,0)) as minDYDJPX,sum(1) as PPSL ");
					SQL.Add("           from XLXSJGBMX b ");
					SQL.Add("           left join (select row_number()over(order by XLDYDJB_XH,XLDYDJB_DYDJID) as DYDJPX,XLDYDJB_DYDJID from XLDYDJB where 1=1) tmpXLDY on XLDYDJB_DYDJID=XLXSJGBMX_DYDJID");
					SQL.Add("          where 1=1 and len(XLXSJGBMX_XLBZID) < 10 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
					SQL.Add("            and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
					SQL.Add("            and XLWBBJDMX_XLXHID=b.XLXSJGBMX_XLXHID");
					SQL.Add("            and XLWBBJDMX_XLGGID=b.XLXSJGBMX_XLGGID");
					SQL.Add("            and XLWBBJDMX_XLBZID=b.XLXSJGBMX_XLBZID");
					SQL.Add("            )");
					SQL.Add("          group by XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_XLBZID");
					SQL.Add("       ) jgbmx");
					SQL.Add("     left join (select row_number()over(order by XLDYDJB_XH,XLDYDJB_DYDJID) as DYDJPX,XLDYDJB_DYDJID from XLDYDJB where 1=1) DYDJ on DYDJ.DYDJPX=minDYDJPX");
					SQL.Add("    where 1=1");
					SQL.Add(" ) sor ");
					SQL.Add(" on( ");
					SQL.Add("     tar.XLWBBJDMX_XLXHID = sor.XLXHID ");
					SQL.Add(" and tar.XLWBBJDMX_XLGGID = sor.XLGGID ");
					SQL.Add(" and tar.XLWBBJDMX_XLBZID = sor.XLBZID ");
					// A triple with one price row always applies. With several price rows, the
					// update applies only when the target's BJCPDYDJID is blank. For example, PPSL
					// 2 and a target BJCPDYDJID of 'X' leaves DYDJID unchanged.
					SQL.Add(" and tar.XLWBBJDMX_XLXHID <> ' ' and tar.XLWBBJDMX_XLGGID <> ' ' and ((isnull(tar.XLWBBJDMX_BJCPDYDJID,' ') = ' ' and sor.PPSL > 1) or sor.PPSL = 1) ");
					if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM") SQL.Add(" and tar.XLWBBJDMX_WHR = 'DY' ");
                    else SQL.Add(" and tar.XLWBBJDMX_XLBZID <> ' ' and tar.XLWBBJDMX_DYDJID = ' ' ");
					SQL.Add(" and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID ");
					if (!sDRHHList.Equals(""))
					{
						SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=tar.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
						SQL.ParamByName("pNewID").Value = VnewID;
					}
					SQL.Add(" ) ");
					SQL.Add(" when matched then update set  ");
					SQL.Add(" tar.XLWBBJDMX_DYDJID=sor.DYDJID  ");
					SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
					SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
					dberp.ExecSQL(SQL);
				}
				else
				{
					ErrorNo = "2.2";
					SQL.Clear();
					SQL.Add("merge into XLWBBJDMX tar ");
					SQL.Add(" using (  ");
					SQL.Add("    select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID, XLXSJGBMX_XLBZID as XLBZID, XLXSJGBMX_DYDJID as DYDJID  ");
					SQL.Add("           from XLXSJGBMX b ");
					SQL.Add("      where 1=1 and len(XLXSJGBMX_XLBZID) < 10 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
					SQL.Add("        and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
					SQL.Add("        and XLWBBJDMX_XLXHID=b.XLXSJGBMX_XLXHID");
					SQL.Add("        and XLWBBJDMX_XLGGID=b.XLXSJGBMX_XLGGID");
					SQL.Add("        and XLWBBJDMX_XLBZID=b.XLXSJGBMX_XLBZID");
					SQL.Add("        )");
					SQL.Add("       and exists (  ");
					SQL.Add("                   select a.XLXHID, a.XLGGID from   ");
					SQL.Add("                                       (  ");
					SQL.Add("                                           select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID, XLXSJGBMX_XLBZID as XLBZID ");
					SQL.Add("                                               from XLXSJGBMX");
					SQL.Add("                                           where 1=1  and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
					SQL.Add("        and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
					SQL.Add("        and XLWBBJDMX_XLXHID=XLXSJGBMX_XLXHID");
					SQL.Add("        and XLWBBJDMX_XLGGID=XLXSJGBMX_XLGGID");
					SQL.Add("        and XLWBBJDMX_XLBZID=XLXSJGBMX_XLBZID");
					SQL.Add("        )");
					SQL.Add("                                               group by XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID, XLXSJGBMX_XLBZID   ");
					// The three counts each equal the group's row count, so the sum of 3 selects
					// triples that have exactly one price row.
					SQL.Add("                                               having (count(XLXSJGBMX_XLXHID) + count(XLXSJGBMX_XLGGID) + count(XLXSJGBMX_XLBZID)) = 3\t   ");
					SQL.Add("                                      ) a where 1=1 and a.XLXHID = b.XLXSJGBMX_XLXHID and a.XLGGID =b.XLXSJGBMX_XLGGID and a.XLBZID = b.XLXSJGBMX_XLBZID  ");
					SQL.Add("                   )  ");
					SQL.Add(" ) sor ");
					SQL.Add(" on( ");
					SQL.Add("     tar.XLWBBJDMX_XLXHID = sor.XLXHID ");
					SQL.Add(" and tar.XLWBBJDMX_XLGGID = sor.XLGGID ");
					SQL.Add(" and tar.XLWBBJDMX_XLBZID = sor.XLBZID ");
					SQL.Add(" and tar.XLWBBJDMX_XLXHID <> ' ' and tar.XLWBBJDMX_XLGGID <> ' ' ");
					if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM") SQL.Add(" and tar.XLWBBJDMX_WHR = 'DY' ");
                    else SQL.Add(" and tar.XLWBBJDMX_XLBZID <> ' ' and tar.XLWBBJDMX_DYDJID = ' ' ");
					SQL.Add(" and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID ");
					if (!sDRHHList.Equals(""))
					{
						SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=tar.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
						SQL.ParamByName("pNewID").Value = VnewID;
					}
					SQL.Add(" ) ");
					SQL.Add(" when matched then update set  ");
					SQL.Add(" tar.XLWBBJDMX_DYDJID=sor.DYDJID  ");
					SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
					SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
					dberp.ExecSQL(SQL);
				}
			}
			// Rows that have DYDJID but no XLBZID are flagged 'BZ' for the reverse match. This
			// covers rows that came in with DYDJID only.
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
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
			// This phase mirrors the first XLBZID phase but keys on XLXHID/XLGGID/DYDJID. It only
			// fills XLBZID, because DYDJID is already set on these rows.
			if (sDefXLBZID.Equals(""))
			{
				ErrorNo = "3.1";
				SQL.Clear();
				SQL.Add("merge into XLWBBJDMX tar ");
				SQL.Add(" using (  ");
				SQL.Add("    select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID, XLXSJGBMX_XLBZID as XLBZID, XLXSJGBMX_DYDJID as DYDJID  ");
				SQL.Add("           from XLXSJGBMX b ");
				SQL.Add("      where 1=1 and len(XLXSJGBMX_XLBZID) < 10 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
				SQL.Add("        and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
				SQL.Add("        and XLWBBJDMX_XLXHID=b.XLXSJGBMX_XLXHID");
				SQL.Add("        and XLWBBJDMX_XLGGID=b.XLXSJGBMX_XLGGID");
				SQL.Add("        and XLWBBJDMX_DYDJID=b.XLXSJGBMX_DYDJID");
				SQL.Add("        )");
				SQL.Add("       and exists (  ");
				SQL.Add("                   select a.XLXHID, a.XLGGID from   ");
				SQL.Add("                                       (  ");
				SQL.Add("                                           select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID, XLXSJGBMX_DYDJID as DYDJID ");
				SQL.Add("                                               from XLXSJGBMX");
				SQL.Add("                                           where 1=1  and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
				SQL.Add("        and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
				SQL.Add("        and XLWBBJDMX_XLXHID=XLXSJGBMX_XLXHID");
				SQL.Add("        and XLWBBJDMX_XLGGID=XLXSJGBMX_XLGGID");
				SQL.Add("        and XLWBBJDMX_DYDJID=XLXSJGBMX_DYDJID");
				SQL.Add("        )");
				SQL.Add("                                               group by XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID, XLXSJGBMX_DYDJID   ");
				// The sum of 3 means exactly one price row for the XLXHID/XLGGID/DYDJID
				// combination. Combinations with more rows are skipped.
				SQL.Add("                                               having (count(XLXSJGBMX_XLXHID) + count(XLXSJGBMX_XLGGID) + count(XLXSJGBMX_DYDJID)) = 3\t   ");
				SQL.Add("                                      ) a where 1=1 and a.XLXHID = b.XLXSJGBMX_XLXHID and a.XLGGID =b.XLXSJGBMX_XLGGID and a.DYDJID = b.XLXSJGBMX_DYDJID  ");
				SQL.Add("                   )  ");
				SQL.Add(" ) sor ");
				SQL.Add(" on( ");
				SQL.Add("     tar.XLWBBJDMX_XLXHID = sor.XLXHID ");
				SQL.Add(" and tar.XLWBBJDMX_XLGGID = sor.XLGGID ");
				SQL.Add(" and tar.XLWBBJDMX_DYDJID=sor.DYDJID ");
				SQL.Add(" and tar.XLWBBJDMX_XLXHID <> ' ' and tar.XLWBBJDMX_XLGGID <> ' ' ");
				if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM") SQL.Add(" and tar.XLWBBJDMX_WHR = 'BZ' ");
                else SQL.Add(" and tar.XLWBBJDMX_XLBZID = ' '  and tar.XLWBBJDMX_DYDJID <> ' ' ");
				SQL.Add(" and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID ");
				if (!sDRHHList.Equals(""))
				{
					SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=tar.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
					SQL.ParamByName("pNewID").Value = VnewID;
				}
				SQL.Add(" ) ");
				SQL.Add(" when matched then update set  ");
				SQL.Add(" tar.XLWBBJDMX_XLBZID =sor.XLBZID ");
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
			else if (sDefXLBZID.Equals("FirstBZ"))
			{
				ErrorNo = "3.2";
				//判断标识的优先级别，如果标识价格、对应单价都相同，则选择第一个标识
				SQL.Clear();
				SQL.Add("merge into XLWBBJDMX tar ");
				SQL.Add(" using (  ");
				SQL.Add("    select XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,XLXSJGBMX_DYDJID as DYDJID,isnull(XLBZ_XLBZID,' ') as XLBZID");
				SQL.Add("      from");
				SQL.Add("      (");
				// This uses the same minimum-rank choice over XLBZ as the first "FirstBZ" MERGE,
				// now grouped per XLXHID/XLGGID/DYDJID. An unranked XLBZID again yields ' '.
				SQL.Add("         select XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_DYDJID, min(isnull(XLBZPX,0)) as minXLBZPX ");
				SQL.Add("           from XLXSJGBMX b ");
				SQL.Add("           left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZ_XLBZID=XLXSJGBMX_XLBZID");
				SQL.Add("          where 1=1 and len(XLXSJGBMX_XLBZID) < 10 and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGBID));
				SQL.Add("            and exists(select 1 from XLWBBJDMX tmp where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
				SQL.Add("            and XLWBBJDMX_XLXHID=b.XLXSJGBMX_XLXHID");
				SQL.Add("            and XLWBBJDMX_XLGGID=b.XLXSJGBMX_XLGGID");
				SQL.Add("            and XLWBBJDMX_DYDJID=b.XLXSJGBMX_DYDJID");
				SQL.Add("            )");
				SQL.Add("          group by XLXSJGBMX_XLXHID,XLXSJGBMX_XLGGID,XLXSJGBMX_DYDJID");
				SQL.Add("       ) jgbmx");
				SQL.Add("     left join (select row_number()over(order by XLBZ_DZSC,XLBZ_PX,XLBZ_XLBZID) as XLBZPX,XLBZ_XLBZID from XLBZ where 1=1) tmpXLBZ on XLBZPX=minXLBZPX");
				SQL.Add("    where 1=1");
				SQL.Add(" ) sor ");
				SQL.Add(" on( ");
				SQL.Add("     tar.XLWBBJDMX_XLXHID = sor.XLXHID ");
				SQL.Add(" and tar.XLWBBJDMX_XLGGID = sor.XLGGID ");
				SQL.Add(" and tar.XLWBBJDMX_DYDJID=sor.DYDJID ");
				SQL.Add(" and tar.XLWBBJDMX_XLXHID <> ' ' and tar.XLWBBJDMX_XLGGID <> ' ' ");
				if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM") SQL.Add(" and tar.XLWBBJDMX_WHR = 'BZ' ");
                else SQL.Add(" and tar.XLWBBJDMX_XLBZID = ' '  and tar.XLWBBJDMX_DYDJID <> ' ' ");
				SQL.Add(" and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID ");
				if (!sDRHHList.Equals(""))
				{
					SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=tar.XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
					SQL.ParamByName("pNewID").Value = VnewID;
				}
				SQL.Add(" ) ");
				SQL.Add(" when matched then update set  ");
				SQL.Add(" tar.XLWBBJDMX_XLBZID =sor.XLBZID ");
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
			// Every row still carrying a phase flag gets the session user name in WHR, whether or
			// not it was matched. This runs last so that no later MERGE sees a stale flag.
			if (dberp.DriverName == "ORACLE" || dberp.DriverName == "DM")
			{
				SQL.Clear();
				SQL.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pWHR");
				SQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
				SQL.Add("   and (XLWBBJDMX_WHR='BZ_DY' or XLWBBJDMX_WHR='DY' or XLWBBJDMX_WHR='BZ')");
				if (!sDRHHList.Equals(""))
				{
					SQL.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
					SQL.ParamByName("pNewID").Value = VnewID;
				}
				SQL.ParamByName("pWHR").Value = CurSession.UserName;
				SQL.ParamByName("pWBBJDID").Value = this.wbBjdId;
				SQL.ParamByName("pBJDID").Value = this.sSELBJDID;
				dberp.ExecSQL(SQL);
			}
		}
	}
}
