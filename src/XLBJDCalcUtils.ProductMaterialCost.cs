/*
 * Recalculates the material cost of the XLXSBJDMX lines of one document (sBJDID), from sequence
 * number startBJDXH onward, using scratch rows in V_XSBJJSJGB tagged with a newly allocated ID.
 * Settings come from XLXSJGB, XLXSBJD and XLBJDUtils lookups. One scratch row is seeded per
 * eligible line. Keys and costs are then resolved from XLXSJGBMX, XLXSCLQD, BJDLJXHDZB and
 * PriceFactorList.UpdateCLCB along one of two paths. A final merge converts each cost to the
 * line's own unit and writes it back to XLXSBJDMX. Failures are reported through sErrMsg rather
 * than thrown, and a finally block deletes the scratch rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Config;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Security;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单成本计算 逻辑类
    /// </summary>
    public partial class XLBJDCalcUtils
    {
        /// <summary>
        /// 计算成本-产品类
        /// </summary>
        public static void RecalculateBidMaterialCost(TDatabase dberp, SqlBuilder SQL, String sBJDID, Int32 startBJDXH, bool bHSBZ, String sJGBID, String sJGBIDS, String sJSBLFS,
            String sBJU002, String sBJU003, String sBJU018, String sWHRID, String sWHR, ref String sErrMsg)
        {
            // iID is obtained before the try block, so a failure here reaches the caller directly:
            // sErrMsg is not set and the finally cleanup does not run. Every scratch row this call
            // inserts carries iID in V_XSBJJSJGB_ID. Every later statement filters on iID together
            // with sBJDID, which keeps this run's rows apart from other rows in the same table.
            int iID = CMISproDataBase.NewID("DBERP", "V_XSBJJSJGB");
            try
            {

                // dDate comes from the server clock and becomes the timestamp of the seeded
                // scratch rows; the final write takes a separate server-time reading.
                DateTime dDate = MISproUtils.GetServerTime();
                // Maps extra length-unit names to numeric factors. In the final merge, a cost per
                // metre is multiplied by a unit's value when the line uses that unit, and a cost
                // per kilometre by 0.001 times that value. Each value therefore acts as metres per
                // one of that unit. The keys are also excluded from the generic same-unit branch.
                Dictionary<String, System.Double> dicLenJLDWTD = XLBJDUtils.GetLenJLDWTD();
                //开始计算相关的成本
                SQL.Clear();
                // Reads the four settings of the XLXSJGB row for sJGBID. JGCIDS and BJLY decide
                // how XLXSJGBMX is filtered, and the TJYS/MXBH pair selects the calculation path
                // below.
                SQL.Add("select XLXSJGB_JGCIDS,XLXSJGB_BJLY,XLXSJGB_TJYS,XLXSJGB_MXBH ");
                SQL.Add(" from XLXSJGB ");
                SQL.Add(" where XLXSJGB_JGBID=:pJGBID");
                SQL.ParamByName("pJGBID").Value = sJGBID;
                DataSet dsJGB = dberp.OpenDataSet(SQL);
                String sJGCIDS = "";
                String sBJLY = "";

                String stsys = "";
                String smxbh = "";
                // When no XLXSJGB row exists, all four values stay empty. stsys is then not "1",
                // so the method takes the else path based on the lines' own keys.
                if (dsJGB.Tables[0].Rows.Count > 0)
                {
                    sJGCIDS = dsJGB.Tables[0].Rows[0]["XLXSJGB_JGCIDS"].ToString().Trim();
                    sBJLY = dsJGB.Tables[0].Rows[0]["XLXSJGB_BJLY"].ToString().Trim();
                    stsys = dsJGB.Tables[0].Rows[0]["XLXSJGB_TJYS"].ToString().Trim();
                    smxbh = dsJGB.Tables[0].Rows[0]["XLXSJGB_MXBH"].ToString().Trim();

                }
                SQL.Clear();
                // Fetches the document's XLXSBJD_BJFLID. It stays an empty string when the
                // document row is absent and is passed to GetBJFLXX as such.
                SQL.Add("select XLXSBJD_BJFLID ");
                SQL.Add(" from XLXSBJD ");
                SQL.Add(" where XLXSBJD_BJDID=:pBJDID");
                SQL.ParamByName("pBJDID").Value = sBJDID;
                // dsJGB is reused for this result; the XLXSJGB values were already copied into
                // local strings above.
                dsJGB = dberp.OpenDataSet(SQL);
                string stcplb = "";
                if (dsJGB.Tables[0].Rows.Count > 0)
                {
                    stcplb = dsJGB.Tables[0].Rows[0]["XLXSBJD_BJFLID"].ToString().Trim();
                }
                //取客户参数控制
                string sJGBJJLY = XLBJDUtils.GetCatalogItemById(sJGBID).SettlementSource;
                // These flags steer the JGBJJ/JGBBJ handling. sJGBJJLY comes from the catalog item
                // for sJGBID, and the two other flags come from GetBJFLXX for the document's
                // BJFLID. ssfyhqbj == "Y" with sJGBJJLY == "A" turns on the JGBJJ/JGBBJ
                // calculation further down. Adding sfyhqcj == "Y" changes how JGBMXCPBZ is seeded.
                string ssfyhqbj = XLBJDUtils.GetBJFLXX(stcplb).QuoteAcquireCalcFlag;
                string sfyhqcj = XLBJDUtils.GetBJFLXX(stcplb).SubPriceBookProductFlag;

                //初始化核算单价
                SQL.Clear();

                // Seeds one scratch row per XLXSBJDMX line of sBJDID whose sequence is at least
                // startBJDXH. Each row copies the line's sequence number and its four keys
                // (XLXHID, XLGGID, XLBZID, DYDJID), with WGCPBZ and JGFBZ set to 'N'. All rows of
                // this batch share the same iID and dDate, which every later statement filters on.
                SQL.Add("insert into V_XSBJJSJGB(V_XSBJJSJGB_ID,V_XSBJJSJGB_TIMESTAMP,V_XSBJJSJGB_BJDID,V_XSBJJSJGB_BJDXH,V_XSBJJSJGB_XLXHID,V_XSBJJSJGB_XLGGID,V_XSBJJSJGB_XLBZID,V_XSBJJSJGB_DYDJID,V_XSBJJSJGB_WGCPBZ,V_XSBJJSJGB_JGFBZ,V_XSBJJSJGB_CLZL,V_XSBJJSJGB_XLXSCLQD,V_XSBJJSJGB_JGBMXCPBZ) ");
                // CLZL comes from the XLXSCLQD row with WPID 'ZZZZ' for the same four keys, or 0.0
                // when there is none. The final unit conversion tests for that zero in its guarded
                // branches before dividing by CLZL.
                SQL.Add("select :pID,:pTime,XLXSBJDMX_BJDID,XLXSBJDMX_XH,XLXSBJDMX_XLXHID,XLXSBJDMX_XLGGID,XLXSBJDMX_XLBZID,XLXSBJDMX_DYDJID,'N','N',isnull(XLXSCLQD_CLZL,0.0),");
                // V_XSBJJSJGB_XLXSCLQD records whether such an XLXSCLQD row exists ('Y') or not
                // ('N'). Later steps use it to keep a line's own keys when looking up costs, and
                // to choose which rows get factor-adjusted costs.
                SQL.Add("       case when XLXSCLQD_XLXHID is null then 'N' else 'Y' end as HasCLQD ");
                // When all three flags hold, JGBMXCPBZ starts as 'N', and only rows matched in
                // XLXSJGBMX by the first merge become 'Y'. Otherwise every seeded row starts as
                // 'Y'. For example, with flags Y, A, N, all rows are 'Y' from the start.
                if (ssfyhqbj == "Y" && sJGBJJLY == "A" && sfyhqcj == "Y")
                {
                    SQL.Add(" ,'N' as HasJGBMX ");
                }
                else
                {
                    SQL.Add(" ,'Y' as HasJGBMX ");
                }
                SQL.Add("  from XLXSBJDMX");
                SQL.Add(" left join XLXSCLQD on XLXSCLQD_XLXHID=XLXSBJDMX_XLXHID and XLXSCLQD_XLGGID=XLXSBJDMX_XLGGID and XLXSCLQD_XLBZID=XLXSBJDMX_XLBZID and XLXSCLQD_DYDJID=XLXSBJDMX_DYDJID and XLXSCLQD_WPID='ZZZZ'");
                SQL.Add(" where XLXSBJDMX_BJDID=:pBJDID");
                SQL.Add("   and XLXSBJDMX_XH>=:pstartBJDXH");
                // Lines flagged WGCPBZ or JGFBZ are skipped. Because <> is never true against NULL
                // in SQL, lines holding NULL in either flag are skipped too.
                SQL.Add("   and XLXSBJDMX_WGCPBZ<>'Y' and XLXSBJDMX_JGFBZ<>'Y' ");
                // A line is recalculated only when its stored cost is zero or its BJDHQCLCBTZ flag
                // is 'N' or NULL, so a nonzero cost flagged 'Y' is left alone. The final merge
                // sets the flag back to 'N', which keeps written lines eligible on the next run.
                SQL.Add("   and (XLXSBJDMX_BJDHQCLCB = 0 or isnull(XLXSBJDMX_BJDHQCLCBTZ,'N') = 'N') ");
                SQL.ParamByName("pID").Value = iID;
                SQL.ParamByName("pTime").Value = dDate;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                SQL.ParamByName("pstartBJDXH").Value = startBJDXH;
                dberp.ExecSQL(SQL);

                // igwslws is the number passed to RoundFix in the final merge. It is 5 when
                // sBJU002 is empty; otherwise it is sBJU002 as an integer, clamped to 0..8. For
                // example, "10" becomes 8 and "-2" becomes 0.
                int igwslws = 0;
                if (string.IsNullOrEmpty(sBJU002))
                {
                    igwslws = 5;
                }
                else
                {
                    igwslws = CMISproConvert.StrToInt(sBJU002);
                    if (igwslws < 0)
                    {
                        igwslws = 0;
                    }
                    else if (igwslws > 8)
                        igwslws = 8;
                }


                // This path runs for TJYS "1" with MXBH other than "JGE". Costs here are looked up
                // through substituted keys (the QD columns) derived from XLXSJGBMX references. Any
                // other combination, including the empty values left by an absent XLXSJGB row,
                // takes the else path.
                if (stsys == "1" && smxbh != "JGE")//明细比例
                {

                    //根据报价单核算价格比例取报价单行的比例
                    SQL.Clear();
                    // Updates each scratch row whose four keys match an XLXSJGBMX row: it copies
                    // the referenced table ID and sequence (SYXH, or the row's own XH when SYXH is
                    // 0), plus the factors YSJDZ and CLCBYSJDZ, each read as 1.0 when stored as 0.
                    // Matched rows are flagged JGBMXCPBZ = 'Y'. Scratch rows without a match keep
                    // their seeded values.
                    SQL.Add("merge into V_XSBJJSJGB tar ");
                    SQL.Add("using ");
                    SQL.Add("(");
                    SQL.Add(" select XLXSJGBMX_JGBID as SYJGBID,case when XLXSJGBMX_SYXH=0 then XLXSJGBMX_XH else XLXSJGBMX_SYXH end as SYJGBXH,case when XLXSJGBMX_YSJDZ=0 then 1.0 else XLXSJGBMX_YSJDZ end as YSJDZ,case when XLXSJGBMX_CLCBYSJDZ=0 then 1.0 else XLXSJGBMX_CLCBYSJDZ end as CLCBYSJDZ,");
                    SQL.Add("        XLXSJGBMX_XLXHID as XLXHID,XLXSJGBMX_XLGGID as XLGGID,XLXSJGBMX_XLBZID as XLBZID,XLXSJGBMX_DYDJID as DYDJID");
                    SQL.Add("   from XLXSJGBMX");
                    SQL.Add("   where 1=1");
                    // With BJLY "C", source rows come from the set sJGCIDS through the condition
                    // built by CMISproDataBase.GetWhereEqual. Otherwise they come only from
                    // sJGBID, and only then does the text contain the pJGBID parameter that is set
                    // here.
                    if (sBJLY.Equals("C"))
                    {
                        SQL.Add("     and " + CMISproDataBase.GetWhereEqual("XLXSJGBMX_JGBID", sJGCIDS));
                    }
                    else
                    {
                        SQL.Add("     and XLXSJGBMX_JGBID=:pJGBID");
                        SQL.ParamByName("pJGBID").Value = sJGBID;
                    }
                    // The exists clause limits the source to key combinations that occur in this
                    // batch's scratch rows.
                    SQL.Add("    and exists(select 1 from V_XSBJJSJGB where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                    SQL.Add("                and V_XSBJJSJGB_XLXHID=XLXSJGBMX_XLXHID and V_XSBJJSJGB_XLGGID=XLXSJGBMX_XLGGID");
                    SQL.Add("                and V_XSBJJSJGB_XLBZID=XLXSJGBMX_XLBZID and V_XSBJJSJGB_DYDJID=XLXSJGBMX_DYDJID)");
                    SQL.Add(") sor ");
                    SQL.Add("on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID");
                    SQL.Add("    and V_XSBJJSJGB_XLXHID=XLXHID and V_XSBJJSJGB_XLGGID=XLGGID");
                    SQL.Add("    and V_XSBJJSJGB_XLBZID=XLBZID and V_XSBJJSJGB_DYDJID=DYDJID");
                    SQL.Add(") ");
                    SQL.Add("when matched then update set V_XSBJJSJGB_SYJGBID=SYJGBID,V_XSBJJSJGB_SYJGBXH=SYJGBXH,V_XSBJJSJGB_JGBYSJDZ=YSJDZ,V_XSBJJSJGB_JGBMXCPBZ = 'Y',V_XSBJJSJGB_CLCBYSJDZ=CLCBYSJDZ ");
                    SQL.ParamByName("pID").Value = iID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);

                    //处理材料取定
                    SQL.Clear();
                    // Fills the QD key columns of each scratch row with the keys of the XLXSJGBMX
                    // row it references through SYJGBID and SYJGBXH. A row keeps its own keys
                    // instead if it has no reference, its reference has sequence XH 0, or it has
                    // its own XLXSCLQD entry (XLXSCLQD = 'Y'). Every later QD lookup depends on
                    // these columns being filled.
                    SQL.Add(" merge into V_XSBJJSJGB tar \r\n                                        using (\r\n\t                                            select V_XSBJJSJGB_ID as ID,V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH\r\n\t                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0 or V_XSBJJSJGB_XLXSCLQD='Y') then V_XSBJJSJGB_XLXHID else XLXSJGBMX_XLXHID end as QDXLXHID  \r\n\t                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0 or V_XSBJJSJGB_XLXSCLQD='Y') then V_XSBJJSJGB_XLGGID else XLXSJGBMX_XLGGID end as QDXLGGID  \r\n\t                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0 or V_XSBJJSJGB_XLXSCLQD='Y') then V_XSBJJSJGB_XLBZID else XLXSJGBMX_XLBZID end as QDXLBZID  \r\n\t                                            ,case when (XLXSJGBMX_JGBID is null or XLXSJGBMX_XH =0 or V_XSBJJSJGB_XLXSCLQD='Y') then V_XSBJJSJGB_DYDJID else XLXSJGBMX_DYDJID end as QDDYDJID  \r\n\t                                            from V_XSBJJSJGB\r\n\t                                            left join XLXSJGBMX on V_XSBJJSJGB_SYJGBID=XLXSJGBMX_JGBID and V_XSBJJSJGB_SYJGBXH=XLXSJGBMX_XH\r\n\t                                            where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'\r\n\r\n                                            ) sor\r\n                                            on(\r\n\t                                            tar.V_XSBJJSJGB_ID=:pID\r\n\t                                            and tar.V_XSBJJSJGB_BJDID=:pBJDID\r\n                                                and tar.V_XSBJJSJGB_WGCPBZ<>'Y'\r\n                                                and tar.V_XSBJJSJGB_JGFBZ<>'Y'\r\n\t                                            and tar.V_XSBJJSJGB_ID =sor.ID\r\n\t                                            and tar.V_XSBJJSJGB_BJDID=sor.BJDID\r\n\t                                            and tar.V_XSBJJSJGB_BJDXH=sor.BJDXH\r\n                                            )\r\n                                            when matched then update set tar.V_XSBJJSJGB_QDXLXHID =sor.QDXLXHID,\r\n\t\t\t\t\t\t\t                                             tar.V_XSBJJSJGB_QDXLGGID =sor.QDXLGGID,\r\n\t\t\t\t\t\t\t                                             tar.V_XSBJJSJGB_QDXLBZID =sor.QDXLBZID,\r\n\t\t\t\t\t\t\t                                             tar.V_XSBJJSJGB_QDDYDJID =sor.QDDYDJID    ");
                    SQL.ParamByName("pID").Value = iID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);


                    //更新报价单的型号规格
                    SQL.Clear();
                    // Temporarily overwrites the four keys of the matching XLXSBJDMX lines with
                    // the QD keys, so the PriceFactorList.UpdateCLCB call below runs against the
                    // substituted keys. Until the merge after that call, the original keys are
                    // held only in the scratch rows.
                    SQL.Add("merge into XLXSBJDMX tar\r\n                                        using (\r\n\t                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,\r\n\t\t                                           V_XSBJJSJGB_QDXLXHID as QDXLXHID,V_XSBJJSJGB_QDXLGGID as QDXLGGID,V_XSBJJSJGB_QDXLBZID as QDXLBZID,V_XSBJJSJGB_QDDYDJID as QDDYDJID\r\n\t                                        from V_XSBJJSJGB\r\n\t                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'\r\n                                        )sor\r\n                                        on(\r\n\t                                        XLXSBJDMX_BJDID=:pBJDID\r\n\t                                        and XLXSBJDMX_BJDID=sor.BJDID\r\n\t                                        and XLXSBJDMX_XH =sor.BJDXH\r\n                                        )\r\n                                        when matched then update set XLXSBJDMX_XLXHID =sor.QDXLXHID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLGGID =sor.QDXLGGID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLBZID =sor.QDXLBZID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_DYDJID =sor.QDDYDJID ");
                    SQL.ParamByName("pID").Value = iID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);


                    //报价单规格成本更新-----
                    PriceFactorList.UpdateCLCB(dberp, SQL, sJGBID, "", "", igwslws, sJSBLFS, sWHRID, sWHR, 0, sJGBIDS, "", "", 0, 0, sBJDID, startBJDXH, sBJU003);

                    //重新更新报价单核算材料
                    SQL.Clear();
                    // Copies the original keys from the scratch rows back onto XLXSBJDMX, undoing
                    // the substitution made before UpdateCLCB.
                    SQL.Add("merge into XLXSBJDMX tar\r\n                                        using (\r\n\t                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,\r\n\t\t                                           V_XSBJJSJGB_XLXHID as XLXHID,V_XSBJJSJGB_XLGGID as XLGGID,V_XSBJJSJGB_XLBZID as XLBZID,V_XSBJJSJGB_DYDJID as DYDJID\r\n\t                                        from V_XSBJJSJGB\r\n\t                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'\r\n                                        )sor\r\n                                        on(\r\n\t                                        XLXSBJDMX_BJDID=:pBJDID\r\n\t                                        and XLXSBJDMX_BJDID=sor.BJDID\r\n\t                                        and XLXSBJDMX_XH =sor.BJDXH\r\n                                        )\r\n                                        when matched then update set XLXSBJDMX_XLXHID =sor.XLXHID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLGGID =sor.XLGGID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLBZID =sor.XLBZID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_DYDJID =sor.DYDJID ");
                    SQL.ParamByName("pID").Value = iID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    dberp.ExecSQL(SQL);
                    //获取材料取定规则            
                    SQL.Clear();
                    // Loads the cost from XLXSCLQD into BJDHQCLCB by the QD keys and stamps
                    // CLQDJLDW with sBJU003 as the unit of that cost. Scratch rows with no
                    // XLXSCLQD match are not touched by this statement.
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
                    //处理类编码，只有1级价格比例才处理原规格不能取到的价格
                    if (XLBJDUtils.GetCPLJGS() == "3")
                    {
                        SQL.Add(" and V_XSBJJSJGB_XLXSCLQD='Y' ");
                    }
                    SQL.Add("    ) ");
                    // bHSBZ selects the JGBHSCB column when true and JGBWSCB otherwise; the same
                    // switch recurs in every cost merge of this method.
                    if (bHSBZ)
                        SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                    //不含税税率
                    else
                        SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                    SQL.ParamByName("pID").Value = iID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                    dberp.ExecSQL(SQL);

                    // JGBJJ and JGBBJ are computed only when ssfyhqbj is "Y" and sJGBJJLY is "A".
                    // The final merge writes them back under these same two flags plus this path's
                    // TJYS/MXBH condition.
                    if (ssfyhqbj == "Y" && sJGBJJLY == "A")
                    {
                        SQL.Clear();
                        // Starts JGBJJ and JGBBJ from the cost just loaded, for the rows flagged
                        // JGBMXCPBZ = 'Y'.
                        SQL.Add(" update V_XSBJJSJGB set V_XSBJJSJGB_JGBJJ = V_XSBJJSJGB_BJDHQCLCB,V_XSBJJSJGB_JGBBJ = V_XSBJJSJGB_BJDHQCLCB where V_XSBJJSJGB_ID=:pID  and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);


                        SQL.Clear();
                        // Switches those rows' working keys to the QD keys so that
                        // CalcUpdateJGBBJ_JGE reads the substituted keys. The merge from XLXSBJDMX
                        // further down switches them back.
                        SQL.Add("update V_XSBJJSJGB  set V_XSBJJSJGB_XLXHID =V_XSBJJSJGB_QDXLXHID ,V_XSBJJSJGB_XLGGID=V_XSBJJSJGB_QDXLGGID,V_XSBJJSJGB_XLBZID =V_XSBJJSJGB_QDXLBZID,V_XSBJJSJGB_DYDJID=V_XSBJJSJGB_QDDYDJID  ");
                        SQL.Add(" where  V_XSBJJSJGB_ID=:pID  and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);
                        //检查参照标准价格余值
                        DataSet dsJGBYZ = new DataSet();
                        // GetdsJGBYZ_JGE fills dsJGBYZ for sJGBID, and the result is handed to
                        // CalcUpdateJGBBJ_JGE. The discount step below runs only when the first
                        // table of dsJGBYZ is empty.
                        XLBJDUtils.GetdsJGBYZ_JGE(sJGBID, ref dsJGBYZ);

                        CalcUpdateJGBBJ_JGE(dberp, SQL, dsJGBYZ, iID, sBJDID, smxbh, sJGBID, igwslws, sJSBLFS, sWHRID, sWHR, sJGBIDS);
                        //不属于异常的，核算价格=计算单价*锁定折扣比例
                        if (dsJGBYZ.Tables[0].Rows.Count == 0)
                        {
                            SQL.Clear();
                            SQL.Add(" update V_XSBJJSJGB set V_XSBJJSJGB_JGBBJ =V_XSBJJSJGB_JGBJJ*(case when V_XSBJJSJGB_JGBYSJDZ = 0 then 1 else V_XSBJJSJGB_JGBYSJDZ end)  where V_XSBJJSJGB_ID=:pID  and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_JGBMXCPBZ = 'Y' ");
                            SQL.ParamByName("pID").Value = iID;
                            SQL.ParamByName("pBJDID").Value = sBJDID;
                            dberp.ExecSQL(SQL);
                        }

                        //尽量用报价单的需求型号
                        SQL.Clear();
                        // Restores the working keys of the JGBMXCPBZ = 'Y' rows from XLXSBJDMX,
                        // which holds the original keys again after the restore merge above. The
                        // source reads every line of the document, but only rows of this batch
                        // match.
                        SQL.Add("merge into V_XSBJJSJGB tar\r\n                                        using (\r\n\t                                        select XLXSBJDMX_BJDID as BJDID,XLXSBJDMX_XH as BJDXH,\r\n\t\t                                           XLXSBJDMX_XLXHID as XLXHID,XLXSBJDMX_XLGGID as XLGGID,XLXSBJDMX_XLBZID as XLBZID,XLXSBJDMX_DYDJID as DYDJID\r\n\t                                        from XLXSBJDMX\r\n\t                                        where XLXSBJDMX_BJDID=:pBJDID \r\n                                        )sor\r\n                                        on(\r\n                                            V_XSBJJSJGB_ID=:pID and \r\n\t                                        V_XSBJJSJGB_BJDID=:pBJDID\r\n\t                                        and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y'\r\n\t                                        and V_XSBJJSJGB_BJDXH =sor.BJDXH\r\n                                        )\r\n                                        when matched then update set V_XSBJJSJGB_XLXHID =sor.XLXHID,\r\n\t\t\t\t\t\t\t                                         V_XSBJJSJGB_XLGGID =sor.XLGGID,\r\n\t\t\t\t\t\t\t                                         V_XSBJJSJGB_XLBZID =sor.XLBZID,\r\n\t\t\t\t\t\t\t                                         V_XSBJJSJGB_DYDJID =sor.DYDJID ");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);

                        //删除不需要的阶梯消耗
                        SQL.Clear();
                        // Removes XLXSBJDJJYZ rows for lines in this batch that are flagged
                        // JGBMXCPBZ = 'Y' and have JGBYSJDZ greater than 1. Lines with a factor of
                        // 1 or less keep their rows.
                        SQL.Add("delete from XLXSBJDJJYZ \r\n                                    where exists(\r\n\t\t\t\t                                    select 1 from V_XSBJJSJGB \r\n\t\t\t\t                                    where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y'  and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_JGBMXCPBZ = 'Y'\r\n\t\t\t\t                                    and V_XSBJJSJGB_BJDID=XLXSBJDJJYZ_BJDID and V_XSBJJSJGB_BJDXH =XLXSBJDJJYZ_XH\r\n\t\t\t\t                                    and V_XSBJJSJGB_JGBYSJDZ>1\r\n\t\t\t                                    )");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);

                    }
                    // GetCPLJGS is read again for each comparison. Values other than "2", "3" and
                    // "4" add nothing after the plain lookup above.
                    if (XLBJDUtils.GetCPLJGS() == "2")
                    {
                        //规格推来的材料原规格路径没有定义的处理成1级系数
                        SQL.Clear();
                        // Mode "2": for rows without their own XLXSCLQD entry, replaces the cost
                        // from the plain lookup with the XLXSCLQD cost times JGBYSJDZ. For
                        // example, 50 with factor 1.2 gives 60. Rows with XLXSCLQD = 'Y' keep the
                        // unscaled cost.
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
                            SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB*V_XSBJJSJGB_JGBYSJDZ  ,\r\n                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                        //不含税税率
                        else
                            SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB*V_XSBJJSJGB_JGBYSJDZ  ,\r\n                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                        dberp.ExecSQL(SQL);
                    }
                    else if (XLBJDUtils.GetCPLJGS() == "3")
                    {
                        //规格推来的材料原规格路径没有定义的 使用产品路径系数
                        SQL.Clear();
                        // Mode "3", first pass, for rows without their own XLXSCLQD entry.
                        // BJDLJXHDZB entries whose DYDJID is blank or NULL match on XLXHID alone.
                        // A match sets the QD XLXHID and stores LJJDZ. It also resets the other
                        // three QD keys to the row's own keys.
                        SQL.Add(" merge into V_XSBJJSJGB tag ");
                        SQL.Add(" using (  select BJDLJXHDZB_CLQDXLXHID,BJDLJXHDZB_BJDXLXHID,BJDLJXHDZB_LJJDZ ");
                        SQL.Add(" from BJDLJXHDZB where isnull(BJDLJXHDZB_DYDJID,' ') = ' ' ) sor ");
                        SQL.Add(" on (V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y' and V_XSBJJSJGB_XLXSCLQD='N' ");
                        SQL.Add(" and V_XSBJJSJGB_XLXHID = sor.BJDLJXHDZB_BJDXLXHID) ");
                        SQL.Add(" when matched then update set ");
                        SQL.Add(" V_XSBJJSJGB_QDXLXHID= sor.BJDLJXHDZB_CLQDXLXHID,V_XSBJJSJGB_LJJDZ = sor.BJDLJXHDZB_LJJDZ, ");
                        SQL.Add(" V_XSBJJSJGB_QDXLGGID= V_XSBJJSJGB_XLGGID, ");
                        SQL.Add(" V_XSBJJSJGB_QDXLBZID= V_XSBJJSJGB_XLBZID, ");
                        SQL.Add(" V_XSBJJSJGB_QDDYDJID= V_XSBJJSJGB_DYDJID");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);

                        // Second pass, using entries that do have a DYDJID, matched on both XLXHID
                        // and DYDJID. Because it runs after the first pass and overwrites its
                        // matches, a DYDJID-specific entry wins over a generic one for the same
                        // XLXHID.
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
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);
                        //尽量用报价单的需求型号
                        SQL.Clear();
                        // Repeats the substitute-then-restore sequence of the main path: the QD
                        // keys go onto XLXSBJDMX, UpdateCLCB runs, and the original keys are put
                        // back. These three statements must stay in this order.
                        SQL.Add("merge into XLXSBJDMX tar\r\n                                        using (\r\n\t                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,\r\n\t\t                                           V_XSBJJSJGB_QDXLXHID as QDXLXHID,V_XSBJJSJGB_QDXLGGID as QDXLGGID,V_XSBJJSJGB_QDXLBZID as QDXLBZID,V_XSBJJSJGB_QDDYDJID as QDDYDJID\r\n\t                                        from V_XSBJJSJGB\r\n\t                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'\r\n                                        )sor\r\n                                        on(\r\n\t                                        XLXSBJDMX_BJDID=:pBJDID\r\n\t                                        and XLXSBJDMX_BJDID=sor.BJDID\r\n\t                                        and XLXSBJDMX_XH =sor.BJDXH\r\n                                        )\r\n                                        when matched then update set XLXSBJDMX_XLXHID =sor.QDXLXHID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLGGID =sor.QDXLGGID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLBZID =sor.QDXLBZID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_DYDJID =sor.QDDYDJID ");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);

                        //更新规格成本
                        PriceFactorList.UpdateCLCB(dberp, SQL, sJGBID, "", "", igwslws, sJSBLFS, sWHRID, sWHR, 0, sJGBIDS, "", "", 0, 0, sBJDID, startBJDXH, sBJU003);
                        //重新更新报价单核算材料
                        SQL.Clear();
                        SQL.Add("merge into XLXSBJDMX tar\r\n                                        using (\r\n\t                                        select V_XSBJJSJGB_BJDID as BJDID,V_XSBJJSJGB_BJDXH as BJDXH,\r\n\t\t                                           V_XSBJJSJGB_XLXHID as XLXHID,V_XSBJJSJGB_XLGGID as XLGGID,V_XSBJJSJGB_XLBZID as XLBZID,V_XSBJJSJGB_DYDJID as DYDJID\r\n\t                                        from V_XSBJJSJGB\r\n\t                                        where V_XSBJJSJGB_ID=:pID and V_XSBJJSJGB_BJDID=:pBJDID and V_XSBJJSJGB_WGCPBZ<>'Y' and V_XSBJJSJGB_JGFBZ<>'Y'\r\n                                        )sor\r\n                                        on(\r\n\t                                        XLXSBJDMX_BJDID=:pBJDID\r\n\t                                        and XLXSBJDMX_BJDID=sor.BJDID\r\n\t                                        and XLXSBJDMX_XH =sor.BJDXH\r\n                                        )\r\n                                        when matched then update set XLXSBJDMX_XLXHID =sor.XLXHID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLGGID =sor.XLGGID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_XLBZID =sor.XLBZID,\r\n\t\t\t\t\t\t\t                                         XLXSBJDMX_DYDJID =sor.DYDJID ");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        dberp.ExecSQL(SQL);

                        //获取材料取定规则            
                        SQL.Clear();
                        // Loads the XLXSCLQD cost by the new QD keys, multiplied by LJJDZ, for
                        // rows with XLXSCLQD = 'N'. Rows matched by neither BJDLJXHDZB pass still
                        // carry the QD keys from the first key merge.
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
                            SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB*V_XSBJJSJGB_LJJDZ  ,\r\n                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                        //不含税税率
                        else
                            SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB*V_XSBJJSJGB_LJJDZ  ,\r\n                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                        dberp.ExecSQL(SQL);
                    }
                    else if (XLBJDUtils.GetCPLJGS() == "4")
                    {
                        //更新规格系数取定
                        SQL.Clear();
                        // Mode "4": for rows without their own XLXSCLQD entry, the cost is the
                        // XLXSCLQD cost times CLCBYSJDZ from the first merge. For example, 80 ×
                        // 0.5 gives 40.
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
                            SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBHSCB*V_XSBJJSJGB_CLCBYSJDZ  ,\r\n                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                        //不含税税率
                        else
                            SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB*V_XSBJJSJGB_CLCBYSJDZ  ,\r\n                                                                            V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                        SQL.ParamByName("pID").Value = iID;
                        SQL.ParamByName("pBJDID").Value = sBJDID;
                        SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                        dberp.ExecSQL(SQL);

                    }
                }
                else
                {

                    //报价单规格成本更新-----
                    PriceFactorList.UpdateCLCB(dberp, SQL, sJGBID, "", "", igwslws, sJSBLFS, sWHRID, sWHR, 0, sJGBIDS, "", "", 0, 0, sBJDID, startBJDXH, sBJU003);

                    //规格推来的材料封装没有的取产品的
                    SQL.Clear();
                    // Loads BJDHQCLCB from XLXSCLQD by the rows' own keys, with no factor. Rows
                    // without a match are not touched, so this method never sets their CLQDJLDW.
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
                    //不含税税率
                    else
                        SQL.Add(" when matched then update set V_XSBJJSJGB_BJDHQCLCB=XLXSCLQD_JGBWSCB,V_XSBJJSJGB_CLQDJLDW=:pCLQDJLDW");
                    SQL.ParamByName("pID").Value = iID;
                    SQL.ParamByName("pBJDID").Value = sBJDID;
                    SQL.ParamByName("pCLQDJLDW").Value = sBJU003;
                    dberp.ExecSQL(SQL);

                }
                //更改用量单位
                SQL.Clear();
                // Final write-back. Each scratch row is joined to its XLXSBJDMX line by sequence
                // to compute HSBL, the factor from the cost unit CLQDJLDW to the line's unit JLDW,
                // which is then applied to the cost. The CASE takes the first branch that matches,
                // so earlier branches win when several apply.
                SQL.Add("merge into XLXSBJDMX tar ");
                SQL.Add("using ");
                SQL.Add("( ");
                SQL.Add(" select V_XSBJJSJGB_BJDXH as BJDXH,V_XSBJJSJGB_BJDHQCLCB as BJDHQCLCB,V_XSBJJSJGB_JGBJJ as JGBJJ,V_XSBJJSJGB_JGBBJ as JGBBJ,");

                SQL.Add("        (");
                // Built-in length pairs: a cost per kilometre on a line in metres is multiplied by
                // 0.001, so 1200 per KM becomes 1.2 per M. A cost per metre on a line in
                // kilometres is multiplied by 1000.
                SQL.Add("        case when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('M', '米') then 0.001");
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('Km', '千米') then 1000.0");
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('M', '米')    then 1.0");
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('Km', '千米') then 1.0");
                String JLDWSTR = "(";
                foreach (String strKey in dicLenJLDWTD.Keys)
                {
                    String sKey = strKey.Replace("'", "''");
                    // Each extra length unit with value v gets four branches: KM to it gives
                    // 0.001*v, M to it gives v, it to KM gives 1000/v, and it to M gives 1/v. With
                    // v = 100, a cost of 2 per metre becomes 200 per that unit. Single quotes in
                    // the key are doubled so the name stays a valid SQL literal.
                    SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW='{0}' then 0.001*{1} ", sKey, dicLenJLDWTD[strKey]));
                    SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW='{0}' then {1} ", sKey, dicLenJLDWTD[strKey]));
                    SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and XLXSBJDMX_JLDW in ('Km', '千米') then 1000.0/{1} ", sKey, dicLenJLDWTD[strKey]));
                    SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and XLXSBJDMX_JLDW in ('M', '米') then 1.0/{1} ", sKey, dicLenJLDWTD[strKey]));
                    // JLDWSTR collects the quoted keys into a list of the form ('a','b'). The
                    // branch after the loop gives factor 1.0 whenever both units appear in that
                    // list.
                    JLDWSTR = JLDWSTR + "'" + sKey + "',";
                }
                JLDWSTR = JLDWSTR.TrimEnd(',');
                JLDWSTR += ")";

                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in " + JLDWSTR + " and XLXSBJDMX_JLDW in " + JLDWSTR + " then 1.0");

                // Weight pairs: a tonne cost on a kilogram line is multiplied by 0.001, a kilogram
                // cost on a tonne line by 1000, and matching units get 1.0.
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then 0.001");
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('T', '吨') then 1000.0");
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then 1.0");
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('T', '吨') then 1.0");
                // Branches between length and weight depend on sBJU003, the cost unit stamped on
                // every looked-up row. With KM, a cost of 1000 per KM and CLZL 500 becomes 1000 ×
                // (1/500) = 2 per Kg. In the guarded branches, a CLZL of 0 gives factor 0.
                if (sBJU003.ToUpper().Equals("KM") || sBJU003.ToUpper().Equals("千米"))
                {
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                    // The reverse direction multiplies by CLZL, so 2 per Kg with CLZL 500 becomes
                    // 1000 per Km. Tonnes and metres add the 1000 steps; for example, T to M
                    // divides CLZL by 1000 twice.
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)* 1000.0*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL/1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0/1000.0");
                    foreach (String strKey in dicLenJLDWTD.Keys)
                    {
                        String sKey = strKey.Replace("'", "''");
                        // Extends the weight-length conversions to each extra length unit with
                        // value v: a per-Kg cost is multiplied by v*CLZL/1000 for a line in that
                        // unit, and the reverse factor is 1000/CLZL/v.
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0 ", sKey, dicLenJLDWTD[strKey]));
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0/1000.0 ", sKey, dicLenJLDWTD[strKey]));
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and XLXSBJDMX_JLDW in ('KG', '千克', '公斤') then 1000.0/V_XSBJJSJGB_CLZL/{1} ", sKey, dicLenJLDWTD[strKey]));
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and XLXSBJDMX_JLDW in ('T', '吨') then 1000.0*1000.0/V_XSBJJSJGB_CLZL/{1} ", sKey, dicLenJLDWTD[strKey]));
                    }
                }
                else if (sBJU003.ToUpper().Equals("米") || sBJU003.ToUpper().Equals("M"))
                {
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*(1/1000.0) end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('Kg', '千克', '公斤') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else 1.0/V_XSBJJSJGB_CLZL end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL*1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KM', '千米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL) end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('M', '米') and XLXSBJDMX_JLDW in ('T', '吨') then (case when V_XSBJJSJGB_CLZL = 0 then 0 else (1.0/V_XSBJJSJGB_CLZL)*1000.0 end)");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL*1000.0");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('Km', '千米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL");
                    SQL.Add("         when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW in ('M', '米') then V_XSBJJSJGB_CLZL/1000.0");
                    foreach (String strKey in dicLenJLDWTD.Keys)
                    {
                        String sKey = strKey.Replace("'", "''");
                        // Extra length units with value v in the metre case: a per-Kg cost is
                        // multiplied by v*CLZL, and the reverse factor is 1/CLZL/v.
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('KG', '千克', '公斤') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL ", sKey, dicLenJLDWTD[strKey]));
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) in ('T', '吨') and XLXSBJDMX_JLDW='{0}' then {1}*V_XSBJJSJGB_CLZL/1000.0 ", sKey, dicLenJLDWTD[strKey]));
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and XLXSBJDMX_JLDW in ('KG', '千克', '公斤') then 1/V_XSBJJSJGB_CLZL/{1} ", sKey, dicLenJLDWTD[strKey]));
                        SQL.Add(String.Format(" when upper(V_XSBJJSJGB_CLQDJLDW) = '{0}' and XLXSBJDMX_JLDW in ('T', '吨') then 1000.0/V_XSBJJSJGB_CLZL/{1} ", sKey, dicLenJLDWTD[strKey]));
                    }
                }
                // Fallback for units outside both built-in groups and the dictionary: 1.0 when the
                // cost unit and the line unit are equal ignoring case, so PCS and pcs match. Every
                // pair that reaches no branch, including a NULL cost unit, gets 0.0, which zeroes
                // the written cost.
                SQL.Add("             when upper(V_XSBJJSJGB_CLQDJLDW)=upper(XLXSBJDMX_JLDW) and upper(V_XSBJJSJGB_CLQDJLDW) not in ('M','KM','米','千米','KG','T','千克','公斤','吨') ");
                SQL.Add("                  and XLXSBJDMX_JLDW not in ('M','Km','米','千米','Kg','T','千克','公斤','吨') ");
                foreach (String strKey in dicLenJLDWTD.Keys)
                {
                    // Each dictionary key is excluded here, so a line in an extra length unit
                    // never reaches this generic equality branch.
                    SQL.Add(String.Format("and XLXSBJDMX_JLDW<>'{0}' ", strKey.Replace("'", "''")));
                }

                SQL.Add("             then 1.0 else 0.0");
                SQL.Add("         end ");
                SQL.Add("        ) as HSBL,V_XSBJJSJGB_CLQDJLDW ");
                SQL.Add("   from V_XSBJJSJGB");
                // The left join supplies each line's JLDW. The outer merge then matches XLXSBJDMX
                // by document and by sequence BJDXH.
                SQL.Add("   left join XLXSBJDMX on XLXSBJDMX_BJDID=V_XSBJJSJGB_BJDID and XLXSBJDMX_XH=V_XSBJJSJGB_BJDXH");
                SQL.Add("  where V_XSBJJSJGB_ID=:pID");
                SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID ");
                SQL.Add(" ) sor ");
                SQL.Add(" on (XLXSBJDMX_BJDID=:pBJDID and XLXSBJDMX_XH=BJDXH)");
                // With sBJU018 "Y", length-unit costs are multiplied by the factor before RoundFix
                // and other units after it. Otherwise RoundFix is always applied first and the
                // factor multiplies the rounded value.
                if (sBJU018.Equals("Y"))
                {
                    SQL.Add(" when matched then update set XLXSBJDMX_BJDHQCLCB= case when upper(V_XSBJJSJGB_CLQDJLDW) in ('M','米','KM','千米') then RoundFix(BJDHQCLCB*HSBL ," + igwslws + ") else RoundFix(BJDHQCLCB," + igwslws + ")*HSBL end ");
                }
                else
                {
                    SQL.Add(" when matched then update set XLXSBJDMX_BJDHQCLCB=RoundFix(BJDHQCLCB," + igwslws + ")*HSBL");
                }
                // Resetting BJDHQCLCBTZ to 'N' keeps these lines selectable by the seed filter on
                // later runs.
                SQL.Add(" ,XLXSBJDMX_BJDHQCLCBTZ = 'N' ");
                // JGBJJ and JGBBJ are written only under the exact conditions that computed them
                // above. On any other path, the lines keep their stored values.
                if (ssfyhqbj == "Y" && sJGBJJLY == "A" && stsys == "1" && smxbh != "JGE")
                {
                    if (sBJU018.Equals("Y"))
                    {
                        SQL.Add(" ,XLXSBJDMX_JGBJJ= case when upper(V_XSBJJSJGB_CLQDJLDW) in ('M','米','KM','千米') then RoundFix(JGBJJ*HSBL ," + igwslws + ") else RoundFix(JGBJJ," + igwslws + ")*HSBL end ");
                        SQL.Add(" ,XLXSBJDMX_JGBBJ= case when upper(V_XSBJJSJGB_CLQDJLDW) in ('M','米','KM','千米') then RoundFix(JGBBJ*HSBL ," + igwslws + ") else RoundFix(JGBBJ," + igwslws + ")*HSBL end ");
                    }
                    else
                    {
                        SQL.Add(",XLXSBJDMX_JGBJJ=RoundFix(JGBJJ," + igwslws + ")*HSBL");
                        SQL.Add(",XLXSBJDMX_JGBBJ=RoundFix(JGBBJ," + igwslws + ")*HSBL");
                    }
                    // JGBBJTZ is cleared, and JGBBJGXSJ is stamped with a fresh server-time
                    // reading taken here, not with dDate.
                    SQL.Add(" ,XLXSBJDMX_JGBBJTZ = 'N', XLXSBJDMX_JGBBJGXSJ=:pJGBBJGXSJ ");
                    SQL.ParamByName("pJGBBJGXSJ").Value = MISproUtils.GetServerTime();
                }



                // Parameter values are assigned once the full text is built; pJGBBJGXSJ is set
                // only when its clause was added.
                SQL.ParamByName("pID").Value = iID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(SQL);
            }
            catch (Exception E)
            {
                // Only the message is kept and nothing is rethrown, so the caller has to check
                // sErrMsg. Statements executed before the failure are not undone by this method.
                sErrMsg = E.Message;
            }
            finally
            {
                // Runs after success and after a caught failure alike, deleting every scratch row
                // of this batch so that V_XSBJJSJGB does not accumulate rows. It reuses the
                // caller's SQL builder, which is left holding this delete.
                SQL.Clear();
                SQL.Add("delete from V_XSBJJSJGB ");
                SQL.Add("  where V_XSBJJSJGB_ID=:pID");
                SQL.Add("    and V_XSBJJSJGB_BJDID=:pBJDID");
                SQL.ParamByName("pID").Value = iID;
                SQL.ParamByName("pBJDID").Value = sBJDID;
                dberp.ExecSQL(SQL);
            }
        }
    }

}
