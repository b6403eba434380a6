/*
 * Regenerates the derived rows for one sales quote, identified by its BJDID, from its price table,
 * its detail lines and the material lists. The static InsertCLCBandJJYZ does most of the work with
 * one shared SqlBuilder reused for each statement, in this order: it prunes stale rows, flags or
 * fills the factor rows, prepares quote-level material prices on add, inserts the material cost
 * rows, then refreshes the BJDLJZSBJRCBLM column links. GetMainPriceItems,
 * GetNonStandardPriceItems and GetPriceItemFlag supply the factor codes that drive the generated
 * SQL. GetQuoteDate and LoadPriceItemData are separate lookups that each open the DBERP database
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.BDO;
using BraraRia.N_MODEL.Page;

namespace BraraRia.SalesQuote
{
  public partial class XLBJDInfo : BDOBillBase
  {
    /// <summary>
    /// The caller supplies the open database and the builder, which is cleared before each
    /// statement. The caller also supplies the control state: csAdd enables the pruning and the
    /// quote-level price preparation. bHSBZ picks which way ZZSL is applied to line prices. Only
    /// the first price table row returned is read; if none is found, both flags stay false and the
    /// non-JGE path runs.
    /// </summary>
    public static void InsertCLCBandJJYZ(TDatabase dberp, SqlBuilder SQL, TControlState tmpState, string sBJDID, string sJGBID, string sBJRQ, string sUserID, string sUserMC, string sBJU003, bool bHSBZ)
    {
      SQL.Clear();
      SQL.Add("select XLXSJGB_MXBH,XLXSJGB_TJYS from XLXSJGB where XLXSJGB_JGBID=:pJGBID");
      SQL.ParamByName("pJGBID").Value = sJGBID.Trim();
      DataSet table = dberp.OpenDataSet(SQL);
      bool isJGE = false;
      bool issure = false;
      if (table.Tables[0].Rows.Count > 0)
      {
        isJGE = table.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim().Equals("JGE");
        issure = table.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim().Equals("3");
      }

      // When the price table's TJYS is "3", the method stops before any delete, update or insert,
      // so every existing derived row stays as it is.
      if (issure) return;

      if (tmpState == TControlState.csAdd)
      {
        SQL.Clear();
        SQL.Add("delete from XLXSBJDCLCB where XLXSBJDCLCB_BJDID=:pBJDID ");
        SQL.Add(" and not exists(select 1 from XLXSBJDMX where XLXSBJDCLCB_BJDID=XLXSBJDMX_BJDID and XLXSBJDCLCB_XH=XLXSBJDMX_XH ");
        // Nulls on both sides are mapped to the same 1900-01-01 value so that two null timestamps
        // count as equal. Without this, the cost rows of lines that never had a timestamp would be
        // deleted too.
        SQL.Add(" and isnull(XLXSBJDCLCB_JGBBJGXSJ, convert(datetime, '1900-01-01')) = isnull(XLXSBJDMX_JGBBJGXSJ, convert(datetime, '1900-01-01')) ) ");
        SQL.ParamByName("pBJDID").Value = sBJDID;
        dberp.ExecSQL(SQL);

        // This runs after the cost-row delete on purpose: factor rows are dropped only when their
        // cost row is gone, so the order of the two deletes matters.
        if (!isJGE)
        {
          SQL.Clear();
          SQL.Add("delete from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID=:pBJDID ");
          SQL.Add(" and not exists(select 1 from XLXSBJDCLCB where XLXSBJDCLCB_BJDID=XLXSBJDJJYZ_BJDID and XLXSBJDCLCB_XH=XLXSBJDJJYZ_XH) ");
          SQL.ParamByName("pBJDID").Value = sBJDID;
          dberp.ExecSQL(SQL);
        }
      }

      if (isJGE)
      {
        SQL.Clear();
        // This clears any flag set by an earlier run and turns JGBBJ positive again. The merge
        // below can then re-mark only the lines that still fail a check.
        SQL.Add("update XLXSBJDMX set XLXSBJDMX_JSYCBZ = ' ',XLXSBJDMX_JGBBJ=abs(XLXSBJDMX_JGBBJ)  where XLXSBJDMX_BJDID =:pBJDID and isnull(XLXSBJDMX_JSYCBZ,' ')<>' ' ");
        SQL.ParamByName("pBJDID").Value = sBJDID;
        dberp.ExecSQL(SQL);

        // Both dictionaries are keyed by codes such as "JZ03". Removing "JZ" gives the column
        // suffix, so "JZ03" reads XLXSBJDJJYZ_YZZ03.
        Dictionary<string, string> dicJGBBTYZ = GetMainPriceItems(sJGBID);
        Dictionary<string, string> dicJGBFGQCPYZ = GetNonStandardPriceItems(sJGBID);
        SQL.Clear();
        SQL.Add(" merge into XLXSBJDMX tar ");
        SQL.Add(" using ( ");
        SQL.Add(" select XLXSBJDJJYZ_BJDID,XLXSBJDJJYZ_XH , ");
        // The flag is a concatenation of pieces: "A," when BJDHQCLCB is negative, then the item
        // flag plus "," for each main item whose value is 0, then flag plus "F," for each
        // non-standard item whose value is -9999. Pieces that do not apply add a space. Example: a
        // negative cost and YZZ03 = 0 give "A,3,".
        SQL.Add(" case when XLXSBJDMX_BJDHQCLCB<0  then 'A,' else ' ' end ");
        foreach (string str in dicJGBBTYZ.Keys)
        {
          string sYZCodeFor = str;
          SQL.Add(" || case when XLXSBJDJJYZ_YZZ" + sYZCodeFor.Replace("JZ", "") + " = 0 then '" + GetPriceItemFlag(sYZCodeFor) + ",' else ' ' end ");
        }
        foreach (string str2 in dicJGBFGQCPYZ.Keys)
        {
          string sYZCodeFor2 = str2;
          SQL.Add(" || case when XLXSBJDJJYZ_YZZ" + sYZCodeFor2.Replace("JZ", "") + " = -9999 then '" + GetPriceItemFlag(sYZCodeFor2) + "F,' else ' ' end ");
        }
        SQL.Add(" as JSYCBZ ");
        SQL.Add(" from XLXSBJDJJYZ ");
        SQL.Add(" left join XLXSBJDMX on XLXSBJDMX_BJDID = XLXSBJDJJYZ_BJDID and XLXSBJDMX_XH = XLXSBJDJJYZ_XH ");
        SQL.Add(" where XLXSBJDJJYZ_BJDID = :pBJDID ");
        // The WHERE clause repeats the same conditions as the flag expression, so only lines with
        // at least one flagged piece reach the merge.
        SQL.Add(" and ( XLXSBJDMX_BJDHQCLCB < 0 ");
        foreach (string str3 in dicJGBBTYZ.Keys)
        {
          string sYZCodeFor3 = str3;
          SQL.Add(" or XLXSBJDJJYZ_YZZ" + sYZCodeFor3.Replace("JZ", "") + " = 0 ");
        }
        foreach (string str4 in dicJGBFGQCPYZ.Keys)
        {
          string sYZCodeFor4 = str4;
          SQL.Add(" or XLXSBJDJJYZ_YZZ" + sYZCodeFor4.Replace("JZ", "") + " = -9999 ");
        }
        SQL.Add(" ) ");
        SQL.Add(" ) sor");
        SQL.Add(" on (");
        SQL.Add(" XLXSBJDMX_BJDID =:pBJDID ");
        SQL.Add(" and XLXSBJDMX_BJDID = XLXSBJDJJYZ_BJDID ");
        // Lines whose BJLY is SSJGBBJ, or whose JGFBZ or WGCPBZ is Y, are never flagged, even if
        // their factors fail.
        SQL.Add(" and XLXSBJDMX_XH = XLXSBJDJJYZ_XH and XLXSBJDMX_BJLY<>'SSJGBBJ' ");
        SQL.Add(" and isnull(XLXSBJDMX_JGFBZ,'N') <> 'Y' and isnull(XLXSBJDMX_WGCPBZ,'N') <>  'Y' ");
        SQL.Add(" ) ");
        // A flagged line gets a negative JGBBJ (113 becomes -113), and the step at the start of
        // this branch turns it positive again on the next run.
        SQL.Add(" when matched then update set XLXSBJDMX_JSYCBZ = JSYCBZ ,XLXSBJDMX_JGBBJ = ABS(XLXSBJDMX_JGBBJ) * -1 ");
        SQL.ParamByName("pBJDID").Value = sBJDID;
        dberp.ExecSQL(SQL);
      }
      if (!isJGE)
      {
        SQL.Clear();
        string YZFieldsPadRight = "";
        // This builds the fixed list XLXSBJDJJYZ_YZZ01 to XLXSBJDJJYZ_YZZ20. The two-digit padding
        // must match the column names, and the comma is left off after the twentieth.
        for (int i = 1; i <= 20; i++)
        {
          YZFieldsPadRight = YZFieldsPadRight + "XLXSBJDJJYZ_YZZ" + i.ToString().PadLeft(2, '0') + ((i < 20) ? "," : "");
        }
        SQL.Add("insert into XLXSBJDJJYZ(XLXSBJDJJYZ_BJDID, XLXSBJDJJYZ_XH, " + YZFieldsPadRight + ",XLXSBJDJJYZ_YSJDZ) ");
        string YZFields = "";
        for (int j = 1; j <= 20; j++)
        {
          YZFields = YZFields + "isnull(XLXSJGBYZZ0_YZZ" + j.ToString().PadLeft(2, '0') + ",0)" + ((j < 20) ? "," : "");
        }
        SQL.Add("select XLXSBJDMX_BJDID,XLXSBJDMX_XH," + YZFields + ",isnull(XLXSJGBMX_YSJDZ,0) ");
        SQL.Add(" from XLXSBJDMX ");
        // The price table detail is matched on all four of XLXHID, XLGGID, XLBZID and DYDJID. A
        // line with no match still gets a factor row, with every value set to 0 by isnull.
        SQL.Add(" left join XLXSJGBMX on XLXSJGBMX_JGBID=:pJGBID and XLXSJGBMX_XLXHID=XLXSBJDMX_XLXHID and XLXSJGBMX_XLGGID=XLXSBJDMX_XLGGID and XLXSJGBMX_XLBZID=XLXSBJDMX_XLBZID and XLXSJGBMX_DYDJID=XLXSBJDMX_DYDJID");
        SQL.Add(" left join XLXSJGBYZZ0 on XLXSJGBYZZ0_JGBID=:pJGBID and XLXSJGBYZZ0_XH=XLXSJGBMX_XH");
        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
        // Lines that already have a factor row are skipped, so an edit keeps the factor values
        // that were there before.
        SQL.Add(" and not exists(select 1 from XLXSBJDJJYZ where XLXSBJDJJYZ_BJDID=XLXSBJDMX_BJDID and XLXSBJDJJYZ_XH=XLXSBJDMX_XH) ");
        SQL.ParamByName("pBJDID").Value = sBJDID;
        SQL.ParamByName("pJGBID").Value = sJGBID;
        dberp.ExecSQL(SQL);
      }


      if (tmpState == TControlState.csAdd)
      {
        SQL.Clear();
        SQL.Add("select XLXSBJD_BJFLID,XLXSBJD_TJ,XLXSBJD_LJ,XLXSBJFL_JLBJDHQ, ");
        SQL.Add(" XLXSBJFL_BJDHQLY,XLXSBJFL_TZCLHQ,XLXSBJFL_TBJCLID,XLXSBJFL_LBJCLID");
        SQL.Add(" from XLXSBJD");
        SQL.Add(" left join XLXSBJFL on XLXSBJFL_BJFLID=XLXSBJD_BJFLID");
        SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
        SQL.ParamByName("pBJDID").Value = sBJDID.Trim();
        DataSet ds = dberp.OpenDataSet(SQL);
        if (ds.Tables[0].Rows.Count > 0)
        {
          String sTZCLHQ = ds.Tables[0].Rows[0]["XLXSBJFL_TZCLHQ"].ToString().Trim();
          // Quote-level prices are (re)built when the category's TZCLHQ is not Y, or when the
          // quote has no XLXSBJDCLHQ row yet. The quote ID is written into this text query, so any
          // single quote in it is doubled.
          if (!sTZCLHQ.Equals("Y") || !CMISproDataBase.ExistsRecord("DBERP", string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", sBJDID.Replace("'", "''"))))
          {
            String sBJFLID = ds.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
            String sBJDHQLY = ds.Tables[0].Rows[0]["XLXSBJFL_BJDHQLY"].ToString().Trim();
            String sTBJCLID = ds.Tables[0].Rows[0]["XLXSBJFL_TBJCLID"].ToString().Trim();
            String sLBJCLID = ds.Tables[0].Rows[0]["XLXSBJFL_LBJCLID"].ToString().Trim();
            double fTJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJD_TJ"].ToString().Trim());
            double fLJ = CMISproConvert.StrToFloat(ds.Tables[0].Rows[0]["XLXSBJD_LJ"].ToString().Trim());
            String sJLBJDHQ = ds.Tables[0].Rows[0]["XLXSBJFL_JLBJDHQ"].ToString().Trim();

            // A JGE price table always takes the WLHQ path, using TJ and LJ. Otherwise, prices are
            // prepared only when the category's JLBJDHQ is Y; in any other case nothing is
            // inserted here.
            if (XLBJDUtils.IsJGEJGB(sJGBID))
            {
              XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ(dberp, SQL, sBJDHQLY, sBJDID, sBJRQ, bHSBZ, sTBJCLID, sLBJCLID, fTJ, fLJ, sUserMC, sUserID, sJGBID);
            }
            else
            {
              if (sJLBJDHQ.Equals("Y"))
              {
                XLBJDUtils.InsertXLXSBJDCLHQ_WLHQ_WithJGBHQ(dberp, SQL, sBJDHQLY, sBJDID, sBJRQ, sUserMC, sUserID, sJGBID);

                XLBJDUtils.UpdateBJDHQByTLJ(dberp, SQL, sBJDID, sTBJCLID, sLBJCLID,
                                           fTJ, fLJ, bHSBZ, sUserID, sUserMC);
              }
            }
          }
        }
      }
      // 插入表单成本构成数据

      int iCLQDMinLieShu = 80;
      // The column count starts at 80. It shrinks to the column number of the first label returned
      // when the quote's lines sort their material-list labels in descending text order.
      SQL.Clear();
      SQL.Add(" select top 1 XLJGCZBLM_CLQDL ");
      SQL.Add(" from XLXSBJDMX ");
      SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLXSBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') ");
      SQL.Add(" left join XLJGCZBLM on XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID=XLXSCLQD_JGCZBBBID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
      SQL.Add(" where XLXSBJDMX_BJDID= :pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
      SQL.Add(" order by XLJGCZBLM_CLQDL desc ");
      SQL.ParamByName("pBJDID").Value = sBJDID;
      DataSet dsCLQDMinLieShu = dberp.OpenDataSet(SQL);
      if (dsCLQDMinLieShu.Tables[0].Rows.Count > 0)
      {
        String sMinLieShu = dsCLQDMinLieShu.Tables[0].Rows[0]["XLJGCZBLM_CLQDL"].ToString().Trim();
        // A label such as "第12列" becomes "12" and then 12. The count then drives every loop below
        // that builds the columns.
        String sIntLieShu = sMinLieShu.Replace("第", "").Replace("列", "");
        iCLQDMinLieShu = CMISproConvert.StrToInt(sIntLieShu);
      }

      SQL.Clear();
      SQL.Add("insert into XLXSBJDCLCB(XLXSBJDCLCB_BJDID, XLXSBJDCLCB_XH, XLXSBJDCLCB_XLXHID,XLXSBJDCLCB_XLGGID,XLXSBJDCLCB_XLBZID,XLXSBJDCLCB_DYDJID,XLXSBJDCLCB_XLYSID,XLXSBJDCLCB_BJCP,XLXSBJDCLCB_JLDW, ");
      SQL.Add("            XLXSBJDCLCB_BJSL,XLXSBJDCLCB_HSJGBBJ,XLXSBJDCLCB_WSJGBBJ,XLXSBJDCLCB_HSJGBJJ,XLXSBJDCLCB_WSJGBJJ");
      for (int i = 1; i <= iCLQDMinLieShu; i++)
      {
        SQL.Add(string.Format(",XLXSBJDCLCB_CLSL{0}", i.ToString().PadLeft(2, '0').Trim()));
        SQL.Add(string.Format(",XLXSBJDCLCB_CLID{0}", i.ToString().PadLeft(2, '0').Trim()));
        SQL.Add(string.Format(",XLXSBJDCLCB_CLDJ{0}", i.ToString().PadLeft(2, '0').Trim()));
      }
      // Columns past the count still get their CLID column, set to a space by the matching select
      // loop. This keeps the insert list and the select list the same length.
      if (iCLQDMinLieShu < 80)
      {
        for (int i = iCLQDMinLieShu + 1; i <= 80; i++)
        {
          SQL.Add(string.Format(",XLXSBJDCLCB_CLID{0}", i.ToString().PadLeft(2, '0').Trim()));
        }
      }

      SQL.Add("           ,XLXSBJDCLCB_JGBBJGXSJ,XLXSBJDCLCB_WHRID,XLXSBJDCLCB_WHR,XLXSBJDCLCB_WHSJ) ");
      SQL.Add("select XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,");
      SQL.Add("       XLXSBJDMX_BJSL,");
      // ZZSL is a percentage. With bHSBZ set, JGBBJ 113 and ZZSL 13 give HSCPJJ 113 and WSCPJJ
      // 100. Without it, a stored 100 gives HSCPJJ 113 and WSCPJJ 100. JGBJJ is treated the same
      // way.
      if (bHSBZ)
      {
        SQL.Add("       XLXSBJDMX_JGBBJ as HSCPJJ,XLXSBJDMX_JGBBJ/(1+isnull(ZZSL,0.0)/100.0) as WSCPJJ,");
        SQL.Add("       XLXSBJDMX_JGBJJ as HSCLCB,XLXSBJDMX_JGBJJ/(1+isnull(ZZSL,0.0)/100.0) as WSCLCB ");
      }
      else
      {
        SQL.Add("       XLXSBJDMX_JGBBJ*(1+isnull(ZZSL,0.0)/100.0) as HSCPJJ,XLXSBJDMX_JGBBJ as WSCPJJ,");
        SQL.Add("       XLXSBJDMX_JGBJJ*(1+isnull(ZZSL,0.0)/100.0) as HSCLCB,XLXSBJDMX_JGBJJ as WSCLCB ");
      }
      for (int i = 1; i <= iCLQDMinLieShu; i++)
      {
        // The quantity is SL × CLJGBL × (1 + SHL/100), with nulls counted as 0. For example, 2 × 1
        // × 1.05 gives 2.1.
        SQL.Add(string.Format(",isnull(XLXSCLQD_SL{0},0)*isnull(XLXSCLQD_CLJGBL{0},0)*(1+isnull(XLXSCLQD_SHL{0},0)/100.0) as SL{0}", i.ToString().PadLeft(2, '0').Trim()));
        // When BJHQ is 1 the column holds BJCLID. When it is 2, it holds BJCLID|CLID, joined by
        // the "|" literal. max picks the one non-blank value among the subquery rows for that
        // column.
        SQL.Add(string.Format(",max(case when (CLQDL='第{0}列' and BJHQ='1') then BJCLID when (CLQDL='第{0}列' and BJHQ='2') then BJCLID||'|'||CLID else ' ' end)  as CLID{0}", i.ToString().PadLeft(2, '0').Trim()));
        // The unit price comes from the quote-level XLXSBJDCLHQ price when BJHQ is 1. When BJHQ is
        // 2, it comes from the quote-level XLXSBJDWLHQ row if one exists, and otherwise from the
        // general price b. sum joins the per-row values into one figure.
        SQL.Add(string.Format(",sum(isnull(case when (CLQDL='第{0}列' and BJHQ='1') then XLXSBJDCLHQ_HSJG when (CLQDL='第{0}列' and BJHQ='2' and isnull(XLXSBJDWLHQ_WLID,' ')<>' ') then XLXSBJDWLHQ_HSJG when (CLQDL='第{0}列' and BJHQ='2' and isnull(XLXSBJDWLHQ_WLID,' ')=' ') then b.XLXSWLHQ_HSJG else 0 end,0)) as CLDJ{0}", i.ToString().PadLeft(2, '0').Trim()));
      }
      if (iCLQDMinLieShu < 80)
      {
        for (int i = iCLQDMinLieShu + 1; i <= 80; i++)
        {
          SQL.Add(string.Format(",' ' as CLID{0} ", i.ToString().PadLeft(2, '0').Trim()));
        }
      }
      SQL.Add("        ,XLXSBJDMX_JGBBJGXSJ,:pWHRID,:pWHR,:pWHSJ ");
      SQL.Add("from XLXSBJDMX");
      SQL.Add(" left join (");
      // Each detail line is joined to one row per labelled material-list column. Lines whose
      // material list has no labels fall out of the subquery and get blank IDs and zero prices.
      SQL.Add(" select XLXSBJDMX_BJDID as BJDID,XLXSBJDMX_XH as BJDXH,XLJGCZBLM_CLQDL as CLQDL,isnull(XLXSBJCL_BJHQ,'1') as BJHQ,rtrim(isnull(XLJGCZBLM_BJCLID,' ')) as BJCLID,");
      SQL.Add(" case when isnull(XLXSBJCL_BJHQ,'1')='1' then isnull(XLJGCZBLM_BJCLID,' ') ");
      for (int i = 1; i <= iCLQDMinLieShu; i++)
      {
        // For BJHQ 2, the material ID is read from the XLXSCLQDWL_WLID column whose number matches
        // the row's label.
        SQL.Add(string.Format(" when isnull(XLXSBJCL_BJHQ,'1')='2' and isnull(XLJGCZBLM_CLQDL,' ')='第{0}列' then isnull(XLXSCLQDWL_WLID{0},' ') ", i.ToString().PadLeft(2, '0').Trim()));
      }
      SQL.Add(" else ' ' end as CLID ");
      SQL.Add(" from XLXSBJDMX ");
      SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLXSBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') ");
      SQL.Add(" left join XLXSCLQDWL on XLXSCLQDWL_JGCZBID=XLXSCLQD_JGCZBID and XLXSCLQDWL_JGCZBBBID=XLXSCLQD_JGCZBBBID and XLXSCLQDWL_JGCZBXH=XLXSCLQD_JGCZBXH and XLXSCLQDWL_DRHH=XLXSCLQD_DRHH ");
      SQL.Add(" left join XLJGCZBLM on XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID=XLXSCLQD_JGCZBBBID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
      SQL.Add(" left join XLXSBJCL on XLXSBJCL_BJCLID=XLJGCZBLM_BJCLID ");
      SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
      SQL.Add(" ) a on BJDID=XLXSBJDMX_BJDID and BJDXH=XLXSBJDMX_XH ");
      SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLXSBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') ");
      SQL.Add(" left join XLXSBJDCLHQ on XLXSBJDCLHQ_BJDID=:pBJDID and XLXSBJDCLHQ_BJCLID=BJCLID ");
      SQL.Add(" left join XLXSBJDWLHQ on XLXSBJDWLHQ_BJDID=:pBJDID and XLXSBJDWLHQ_WLID=CLID ");
      SQL.Add(" left join ( ");
      // The general price is taken from rows with a blank JGBID that are in force on the quote
      // date. For each material, only the row with the latest start date is kept.
      SQL.Add(" select WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG ");
      SQL.Add(" from XLXSWLHQ, ");
      SQL.Add(" (select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS)as maxYXQS ");
      SQL.Add(" from XLXSWLHQ where XLXSWLHQ_JGBID=' ' ");
      SQL.Add(" and XLXSWLHQ_YXQS<=:pBJRQ and (XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null) ");
      SQL.Add(" group by XLXSWLHQ_WLID ");
      SQL.Add(" ) wlhq ");
      SQL.Add(" where XLXSWLHQ_JGBID=' ' and XLXSWLHQ_WLID=WLID and XLXSWLHQ_YXQS=maxYXQS ");
      SQL.Add(" ) b on b.WLID=CLID ");
      // ZZSL is the single largest XLXSBJCL_ZZSL over the whole table, cross-joined to every row.
      // If that table is empty, the tax expressions fall back to 0.
      SQL.Add(",(select max(XLXSBJCL_ZZSL) as ZZSL from XLXSBJCL where 1=1) SL  ");
      SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID ");
      // Lines that already have a cost row are skipped, so on edit only newly added lines get cost
      // rows.
      SQL.Add(" and not exists(select 1 from XLXSBJDCLCB where XLXSBJDCLCB_BJDID=XLXSBJDMX_BJDID and XLXSBJDCLCB_XH=XLXSBJDMX_XH) ");

      // Every non-aggregated column in the select must appear here, including the per-column SL,
      // CLJGBL and SHL fields produced by the loop below.
      SQL.Add(" group by XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,XLXSBJDMX_XLYSID,XLXSBJDMX_BJCP,XLXSBJDMX_JLDW, ");
      SQL.Add("  XLXSBJDMX_BJSL,XLXSBJDMX_JGBBJ,XLXSBJDMX_JGBBJGXSJ,XLXSBJDMX_JGBJJ,ZZSL ");
      for (int i = 1; i <= iCLQDMinLieShu; i++)
      {
        SQL.Add(string.Format(",XLXSCLQD_SL{0}", i.ToString().PadLeft(2, '0').Trim()));
        SQL.Add(string.Format(",XLXSCLQD_CLJGBL{0}", i.ToString().PadLeft(2, '0').Trim()));
        SQL.Add(string.Format(",XLXSCLQD_SHL{0}", i.ToString().PadLeft(2, '0').Trim()));
      }
      SQL.ParamByName("pWHRID").Value = sUserID;
      SQL.ParamByName("pWHR").Value = sUserMC;
      SQL.ParamByName("pWHSJ").Value = DateTime.Now;
      SQL.ParamByName("pBJDID").Value = sBJDID;
      SQL.ParamByName("pBJRQ").Value = sBJRQ;
      dberp.ExecSQL(SQL);

      // The check looks at any XLJGCZBLM row in the whole table, not only rows linked to this
      // quote. When it passes, the quote's links are deleted and inserted again.
      if (CMISproDataBase.ExistsRecord("DBERP", "select 1 from XLJGCZBLM where isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' and isnull(XLJGCZBLM_CLQDL,' ')<>' ' "))
      {
        SQL.Clear();
        SQL.Add(" delete from BJDLJZSBJRCBLM where BJDLJZSBJRCBLM_BJDID = :pBJDID ");
        SQL.ParamByName("pBJDID").Value = sBJDID;
        dberp.ExecSQL(SQL);

        SQL.Clear();
        SQL.Add(" insert into BJDLJZSBJRCBLM(BJDLJZSBJRCBLM_BJDID,BJDLJZSBJRCBLM_XH,BJDLJZSBJRCBLM_BJDCLCBLMH) ");
        // Characters two and three of the label are stored as the column number, so "第12列" stores
        // "12".
        SQL.Add(" select XLXSBJDMX_BJDID,XLXSBJDMX_XH, substring(isnull(XLJGCZBLM_CLQDL,' '),2,2) from XLXSBJDMX ");
        SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=isnull(XLXSBJDMX_XLBZID,' ') and XLXSCLQD_DYDJID=isnull(XLXSBJDMX_DYDJID,' ') ");
        SQL.Add(" left join XLJGCZBLM on XLJGCZBLM_JGCZBID=XLXSCLQD_JGCZBID and XLJGCZBLM_JGCZBBBID=XLXSCLQD_JGCZBBBID and isnull(XLJGCZBLM_CLQDL,' ')<>' ' ");
        SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID and isnull(XLJGCZBLM_BJRCLCB,'N') = 'Y' ");
        SQL.ParamByName("pBJDID").Value = sBJDID;
        dberp.ExecSQL(SQL);
      }
    }

    /// <summary>
    /// Maps a factor code to the short flag used in XLXSBJDMX_JSYCBZ: "JZ10" gives "0", and "JZ03"
    /// gives "3" once "JZ0" is removed.
    /// </summary>
    public static string GetPriceItemFlag(string sYZID)
    {
      if (sYZID.Equals("JZ10"))
        return "0";
      return sYZID.Replace("JZ0", "");
    }

    //获取金工包JZ开头 要列入检查条文的价格约束
    public static Dictionary<string, string> GetMainPriceItems(string sJGBID)
    {
      // Keys are trimmed RuleIds. Dictionary.Add throws if two such rules share a trimmed ID.
      Dictionary<string, string> yzDict = new Dictionary<string, string>();
      List<AdjustmentRuleInfo> kysxList = XLBJDUtils.GetDepartmentOrdersSorted(sJGBID);
      foreach (AdjustmentRuleInfo yz in kysxList)
      {
        if (yz.RuleTitle == "Y")
          yzDict.Add(yz.RuleId.Trim(), yz.RuleName.Trim());
      }
      return yzDict;
    }

    //获取非工钱策调平约束
    public static Dictionary<string, string> GetNonStandardPriceItems(string sJGBID)
    {
      // This uses the same source list as GetMainPriceItems but keeps only rules with
      // ExcludedProduct set to Y. The merge tests these against -9999 instead of 0.
      Dictionary<string, string> yzDict = new Dictionary<string, string>();
      List<AdjustmentRuleInfo> kysxList = XLBJDUtils.GetDepartmentOrdersSorted(sJGBID);
      foreach (AdjustmentRuleInfo yz in kysxList)
      {
        if (yz.ExcludedProduct == "Y")
          yzDict.Add(yz.RuleId.Trim(), yz.RuleName.Trim());
      }
      return yzDict;
    }

    /// <summary>
    /// Returns the quote's BJRQ as a short date string in the current culture, or an empty string
    /// when the quote is not found.
    /// </summary>
    public static string GetQuoteDate(string sBJDID)
    {
      TDatabase db = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder sql = new SqlBuilder(db);
      sql.Clear();
      sql.Add(" select XLXSBJD_BJRQ from XLXSBJD where XLXSBJD_BJDID = :pBJDID ");
      sql.ParamByName("pBJDID").Value = sBJDID;
      DataSet ds = db.OpenDataSet(sql);
      if (ds.Tables[0].Rows.Count > 0)
      {
        return CMISproConvert.StrToDateTime(ds.Tables[0].Rows[0][0].ToString().Trim()).ToShortDateString().Trim();
      }
      return "";
    }



    /// <summary>
    /// Rebuilds ValidationRules from the XLXSTZYZ rows whose MXBH is BJD.
    /// </summary>
    public void LoadPriceItemData()
    {
      TDatabase db = TContextDatabases.GetDatabase("DBERP");
      SqlBuilder sql = new SqlBuilder(db);
      sql.Clear();
      sql.Add(" SELECT XLXSTZYZ_YZID, XLXSTZYZ_TJBZDYZZ, XLXSTZYZ_TJBZXYZZ FROM XLXSTZYZ WHERE XLXSTZYZ_MXBH = 'BJD' ");
      DataSet ds = db.OpenDataSet(sql);
      // The collection is cleared even when the query returns no rows, which leaves no rules
      // loaded.
      ValidationRules.Clear();
      if (ds.Tables.Count>0 && ds.Tables[0].Rows.Count>0)
      {
        TJYZEntity tjyz ;
        foreach (DataRow tmpDR in ds.Tables[0].Rows)
        {
          tjyz = new TJYZEntity ();
          tjyz.ConditionCheckId = tmpDR["XLXSTZYZ_YZID"].ToString().Trim ();
          // A null limit is skipped, so that property keeps whatever value a new TJYZEntity starts
          // with.
          if (!Convert.IsDBNull(tmpDR["XLXSTZYZ_TJBZDYZZ"]))
            tjyz.ConditionUpperLimit = Convert.ToDouble (tmpDR["XLXSTZYZ_TJBZDYZZ"]);
          if (!Convert.IsDBNull(tmpDR["XLXSTZYZ_TJBZXYZZ"]))
            tjyz.ConditionLowerLimit = Convert.ToDouble(tmpDR["XLXSTZYZ_TJBZXYZZ"]);
          // When a YZID appears more than once, the first row read wins and later rows are
          // ignored.
          if (!ValidationRules.ContainsKey(tjyz.ConditionCheckId))
          {
            ValidationRules.Add (tjyz.ConditionCheckId,tjyz);
          }
        }
      }
    }
  }
}
