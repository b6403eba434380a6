/*
 * Rewrites the XLXHID, XLGGID and DYDJID columns of XLWBBJDMX rows from the mapping table
 * XLWBBJDXHGGDZB, and fills XLBZID and DYDJID from the defaults table XLXSBJCPMRBZDY, for one
 * WBBJDID and BJDID pair. SelectMatchForXLXHIDAndXLGGID runs four mapping merges inside one
 * transaction, from the most specific key to the least, and uses 'XHGGDY' in WHR or WHRID as a
 * temporary marker so that looser merges skip rows already set. SelectMatchForXLBZIDAndDYDJID
 * writes the checked grid rows' DRHH values into V_XLWBBJDMX under a fresh ID and runs the default
 * and product-module matching only on those rows, through EXISTS clauses. It then deletes those
 * keys and refreshes the page. The page fields wbBjdId and sSELBJDID supply the quote filter of
 * every statement.
 */
using System;

using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Presentation;
using BraraRia.N_MISPRO.Interface;


using BraraRia.N_PUBLIC.Model;
using BraraRia.N_PUBLIC.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;


using BraraRia.SalesQuote;
using BraraRia.N_WORKFLOW_BASE.Model;


namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        //***************************************************************************************************
        //自动选型选配
        //***************************************************************************************************

        private void SelectMatchForXLXHIDAndXLGGID()
        {
            // Maps external model, spec and DYDJID codes to internal ids for every detail row of
            // the current quote. The four merges run in order of decreasing key specificity, and
            // after each update the row's columns hold the new ids. Each pass after the first
            // excludes rows that an earlier pass marked, so the most specific mapping wins.
            // Example: a row with model M, spec S and DYDJID V matches both a (M,S,V) mapping and
            // a (M,' ',' ') mapping. Pass one sets the row and marks WHR, so pass four skips it.
            wbBjdId = this.txtWBBJDID.Text.Trim();
            // bidId is assigned here, but the merges below bind sSELBJDID as pBJDID.
            bidId = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("SELBJDID"));

            TDatabase conDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(conDB);

            // All five statements and the spec-code sync share this transaction, so a failure in
            // any of them undoes every earlier pass.
            conDB.BeginTrans();
            try
            {
                // Pass one handles mapping rows whose WBXLXHID, WBXLGGID and WBDYDJID are all
                // non-blank. The join must match all three against the detail row's current
                // columns.
                sql.Clear();
                sql.Add("merge into XLWBBJDMX tar ");
                sql.Add("   using (  ");
                sql.Add("           select XLWBBJDXHGGDZB_WBXLXHID as WBXLXHID,XLWBBJDXHGGDZB_WBXLGGID as WBXLGGID,XLWBBJDXHGGDZB_WBDYDJID as WBDYDJID, ");
                sql.Add("               XLWBBJDXHGGDZB_XLXHID as XLXHID, XLWBBJDXHGGDZB_XLGGID as XLGGID,XLWBBJDXHGGDZB_DYDJID as DYDJID, ");
                sql.Add("               XLWBBJDMX_WBBJDID as WBBJDID, XLWBBJDMX_DRHH as DRHH");
                sql.Add("           from XLWBBJDXHGGDZB");
                sql.Add("               left join XLWBBJDMX on XLWBBJDMX_XLXHID = XLWBBJDXHGGDZB_WBXLXHID and XLWBBJDXHGGDZB_WBXLGGID=XLWBBJDMX_XLGGID and XLWBBJDXHGGDZB_WBDYDJID=XLWBBJDMX_DYDJID");
                sql.Add("               where 1=1   ");
                // These WHERE conditions on XLWBBJDMX columns drop mapping rows that have no
                // detail match, so the left join behaves like an inner join.
                sql.Add("               and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID  ");
                sql.Add("               and XLWBBJDXHGGDZB_WBXLXHID<>' ' and XLWBBJDXHGGDZB_WBXLGGID<>' ' and XLWBBJDXHGGDZB_WBDYDJID<>' '  ");
                sql.Add("       ) sor  ");
                sql.Add("   on(   ");
                sql.Add("           tar.XLWBBJDMX_WBBJDID = sor.WBBJDID  ");
                sql.Add("       and tar.XLWBBJDMX_DRHH = sor.DRHH  ");
                sql.Add("       and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID  ");
                sql.Add("       )   ");
                sql.Add("   when matched then update set   ");
                // A null mapped XLGGID or DYDJID is stored as a single space, the blank value
                // these queries test with <> ' '. WHR='XHGGDY' marks the row so passes two and
                // three skip it.
                sql.Add("   tar.XLWBBJDMX_XLXHID =sor.XLXHID, tar.XLWBBJDMX_XLGGID=isnull(sor.XLGGID,' '), tar.XLWBBJDMX_DYDJID=isnull(sor.DYDJID,' '),tar.XLWBBJDMX_WHR='XHGGDY' ");
                sql.ParamByName("pWBBJDID").Value = wbBjdId;
                sql.ParamByName("pBJDID").Value = sSELBJDID;
                conDB.ExecSQL(sql);

                // Pass two handles mapping rows that have a blank WBDYDJID and joins on model and
                // spec only. A blank mapped XLGGID or DYDJID falls back to the detail row's
                // current value instead of clearing it.
                sql.Clear();
                sql.Add("merge into XLWBBJDMX tar ");
                sql.Add("   using (  ");
                sql.Add("           select XLWBBJDXHGGDZB_WBXLXHID as WBXLXHID,XLWBBJDXHGGDZB_WBXLGGID as WBXLGGID,XLWBBJDXHGGDZB_WBDYDJID as WBDYDJID, ");
                sql.Add("               XLWBBJDXHGGDZB_XLXHID as XLXHID, CASE WHEN isnull(XLWBBJDXHGGDZB_XLGGID,' ')=' ' then XLWBBJDMX_XLGGID else XLWBBJDXHGGDZB_XLGGID end as XLGGID,");
                sql.Add("               CASE WHEN isnull(XLWBBJDXHGGDZB_DYDJID,' ')=' ' THEN XLWBBJDMX_DYDJID ELSE XLWBBJDXHGGDZB_DYDJID END as DYDJID, ");
                sql.Add("               XLWBBJDMX_WBBJDID as WBBJDID, XLWBBJDMX_DRHH as DRHH");
                sql.Add("           from XLWBBJDXHGGDZB");
                sql.Add("               left join XLWBBJDMX on XLWBBJDMX_XLXHID = XLWBBJDXHGGDZB_WBXLXHID and XLWBBJDXHGGDZB_WBXLGGID=XLWBBJDMX_XLGGID");
                sql.Add("               where 1=1   ");
                sql.Add("               and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                sql.Add("               and XLWBBJDXHGGDZB_WBXLXHID<>' ' and XLWBBJDXHGGDZB_WBXLGGID<>' ' and XLWBBJDXHGGDZB_WBDYDJID=' '  ");
                sql.Add("       ) sor  ");
                sql.Add("   on(   ");
                sql.Add("           tar.XLWBBJDMX_WBBJDID = sor.WBBJDID  ");
                sql.Add("       and tar.XLWBBJDMX_DRHH = sor.DRHH  ");
                sql.Add("       and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID   ");
                // This excludes rows that pass one already set.
                sql.Add("   AND tar.XLWBBJDMX_WHR <> 'XHGGDY' ");
                sql.Add("       )   ");
                sql.Add("   when matched then update set   ");
                // This pass marks WHRID, not WHR, so pass four's check on both columns also skips
                // these rows.
                sql.Add("   tar.XLWBBJDMX_XLXHID =sor.XLXHID, tar.XLWBBJDMX_XLGGID=isnull(sor.XLGGID,' '), tar.XLWBBJDMX_DYDJID=isnull(sor.DYDJID,' '),tar.XLWBBJDMX_WHRID='XHGGDY' ");
                sql.ParamByName("pWBBJDID").Value = wbBjdId;
                sql.ParamByName("pBJDID").Value = sSELBJDID;
                conDB.ExecSQL(sql);

                // Pass three handles mapping rows that have a blank WBXLGGID but a non-blank
                // WBDYDJID, joining on model and DYDJID. Blank mapped values keep the row's
                // existing spec or DYDJID.
                sql.Clear();
                sql.Add("merge into XLWBBJDMX tar ");
                sql.Add("   using (  ");
                sql.Add("           select XLWBBJDXHGGDZB_WBXLXHID as WBXLXHID,XLWBBJDXHGGDZB_WBXLGGID as WBXLGGID,XLWBBJDXHGGDZB_WBDYDJID as WBDYDJID, ");
                sql.Add("               XLWBBJDXHGGDZB_XLXHID as XLXHID, CASE WHEN isnull(XLWBBJDXHGGDZB_XLGGID,' ')=' ' then XLWBBJDMX_XLGGID else XLWBBJDXHGGDZB_XLGGID end as XLGGID,");
                sql.Add("               CASE WHEN isnull(XLWBBJDXHGGDZB_DYDJID,' ')=' ' THEN XLWBBJDMX_DYDJID ELSE XLWBBJDXHGGDZB_DYDJID END as DYDJID, ");
                sql.Add("               XLWBBJDMX_WBBJDID as WBBJDID, XLWBBJDMX_DRHH as DRHH");
                sql.Add("           from XLWBBJDXHGGDZB");
                sql.Add("               left join XLWBBJDMX on XLWBBJDMX_XLXHID = XLWBBJDXHGGDZB_WBXLXHID and XLWBBJDXHGGDZB_WBDYDJID=XLWBBJDMX_DYDJID");
                sql.Add("               where 1=1   ");
                sql.Add("               and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                sql.Add("               and XLWBBJDXHGGDZB_WBXLXHID<>' ' and XLWBBJDXHGGDZB_WBXLGGID=' ' and XLWBBJDXHGGDZB_WBDYDJID<>' '  ");
                sql.Add("       ) sor  ");
                sql.Add("   on(   ");
                sql.Add("           tar.XLWBBJDMX_WBBJDID = sor.WBBJDID  ");
                sql.Add("       and tar.XLWBBJDMX_DRHH = sor.DRHH  ");
                sql.Add("       and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID   ");
                sql.Add("   AND tar.XLWBBJDMX_WHR <> 'XHGGDY' ");
                sql.Add("       )   ");
                sql.Add("   when matched then update set   ");
                sql.Add("   tar.XLWBBJDMX_XLXHID =sor.XLXHID, tar.XLWBBJDMX_XLGGID=isnull(sor.XLGGID,' '), tar.XLWBBJDMX_DYDJID=isnull(sor.DYDJID,' '),tar.XLWBBJDMX_WHRID='XHGGDY' ");
                sql.ParamByName("pWBBJDID").Value = wbBjdId;
                sql.ParamByName("pBJDID").Value = sSELBJDID;
                conDB.ExecSQL(sql);

                // Pass four is the model-only fallback: both the external spec and the external
                // DYDJID are blank in the mapping row.
                sql.Clear();
                sql.Add("merge into XLWBBJDMX tar ");
                sql.Add("   using (  ");
                sql.Add("           select XLWBBJDXHGGDZB_WBXLXHID as WBXLXHID,XLWBBJDXHGGDZB_WBXLGGID as WBXLGGID,XLWBBJDXHGGDZB_WBDYDJID as WBDYDJID, ");
                sql.Add("               XLWBBJDXHGGDZB_XLXHID as XLXHID, CASE WHEN isnull(XLWBBJDXHGGDZB_XLGGID,' ')=' ' then XLWBBJDMX_XLGGID else XLWBBJDXHGGDZB_XLGGID end as XLGGID,");
                sql.Add("               CASE WHEN isnull(XLWBBJDXHGGDZB_DYDJID,' ')=' ' THEN XLWBBJDMX_DYDJID ELSE XLWBBJDXHGGDZB_DYDJID END as DYDJID, ");
                sql.Add("               XLWBBJDMX_WBBJDID as WBBJDID, XLWBBJDMX_DRHH as DRHH");
                sql.Add("           from XLWBBJDXHGGDZB");
                sql.Add("               left join XLWBBJDMX on XLWBBJDMX_XLXHID = XLWBBJDXHGGDZB_WBXLXHID");
                sql.Add("               where 1=1   ");
                sql.Add("               and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                sql.Add("               and XLWBBJDXHGGDZB_WBXLXHID<>' ' and XLWBBJDXHGGDZB_WBXLGGID=' ' and XLWBBJDXHGGDZB_WBDYDJID=' '  ");
                sql.Add("       ) sor  ");
                sql.Add("   on(   ");
                sql.Add("           tar.XLWBBJDMX_WBBJDID = sor.WBBJDID  ");
                sql.Add("       and tar.XLWBBJDMX_DRHH = sor.DRHH  ");
                sql.Add("       and tar.XLWBBJDMX_WBBJDID=:pWBBJDID and tar.XLWBBJDMX_BJDID=:pBJDID   ");
                // This skips rows marked by any earlier pass, in either marker column.
                sql.Add("   AND tar.XLWBBJDMX_WHR <> 'XHGGDY'  AND tar.XLWBBJDMX_WHRID <> 'XHGGDY' ");
                sql.Add("       )   ");
                sql.Add("   when matched then update set   ");
                // This last pass sets no marker, because the step that follows only needs to
                // restamp rows from passes one to three.
                sql.Add("   tar.XLWBBJDMX_XLXHID =sor.XLXHID, tar.XLWBBJDMX_XLGGID=isnull(sor.XLGGID,' '), tar.XLWBBJDMX_DYDJID=isnull(sor.DYDJID,' ') ");
                sql.ParamByName("pWBBJDID").Value = wbBjdId;
                sql.ParamByName("pBJDID").Value = sSELBJDID;
                conDB.ExecSQL(sql);

                // This replaces the temporary 'XHGGDY' markers with the current user's name and
                // id. Rows changed only by pass four keep their previous WHR and WHRID.
                sql.Clear();
                sql.Add("UPDATE XLWBBJDMX SET XLWBBJDMX_WHR=:pWHR,XLWBBJDMX_WHRID=:pWHRID WHERE XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID AND (XLWBBJDMX_WHR='XHGGDY' or XLWBBJDMX_WHRID='XHGGDY') ");
                sql.ParamByName("pWHR").Value = CurSession.UserName;
                sql.ParamByName("pWHRID").Value = CurSession.UserId;
                sql.ParamByName("pWBBJDID").Value = wbBjdId;
                sql.ParamByName("pBJDID").Value = sSELBJDID;
                conDB.ExecSQL(sql);

                //如果纬边中的选型和配置已经确定后需要更新销售协议详情表配置的相关信息
                XLBJDUtils.SyncSpecCodesFromQuote(conDB, CurSession, wbBjdId);
                conDB.CommitTrans();

            }
            catch (Exception err)
            {
                // A rollback leaves every detail row as it was before pass one. The exception text
                // is shown to the user in the message.
                conDB.RollbackTrans();
                ShowMessage("匹配出现错误，请联系系统管理员。错误信息：" + err);
            }
        }

        /// <summary>
        /// Takes the DRHH values of the checked grid rows, stages them in V_XLWBBJDMX and runs
        /// default matching on those rows only. Option BJU028 set to 'Y' skips that matching. When
        /// SalesProductFlag is 'Z' it also runs the product-module name update, then deletes the
        /// staged keys and refreshes the grid. With no rows checked nothing is staged, and the
        /// later statements drop their EXISTS filter, so they apply to the whole quote.
        /// </summary>
        private void SelectMatchForXLBZIDAndDYDJID(bool bClearXLBZIDAndDYDJID,string sJGBID)
        {
            // When IsJGEJGB returns false, sJGBID is first passed through GetJGCIDS with "JGB",
            // and the result is used by the matching helpers.
            if (!XLBJDUtils.IsJGEJGB(sJGBID))
            {
                sJGBID = GetJGCIDS(sJGBID, "JGB");
            }
            // QueryGrid_Checked fills this as a comma-separated list such as "3,7,12".
            string sDRHHList="";
            this.QueryGrid_Checked(ref sDRHHList);
            DateTime TimeStamp = MISproUtils.GetServerTime();
            // The staging ID is one more than the current maximum, so a new ID separates this
            // call's keys from rows already in the table.
            int VnewID = CMISproDataBase.GetMaxXH("DBERP", "V_XLWBBJDMX", "V_XLWBBJDMX_ID", "") + 1;
            // The keys must be inserted before matching, because every filtered statement joins
            // V_XLWBBJDMX on this ID.
            this.InsertImportedKeys(sDRHHList, VnewID, TimeStamp);
            if (base.GetOption(100860043, "BJU028") != "Y") this.MatchForXLBZIDAndDYDJID(bClearXLBZIDAndDYDJID, sJGBID, sDRHHList,VnewID);
            //自动匹配的同时进行产品模块名称的匹配。
            QuoteSettings CKXSBJXSPZ = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            TDatabase conDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(conDB);
            string sChuPinMLWeiDu = CKXSBJXSPZ.SalesProductFlag;
            //----产品模块
            if (sChuPinMLWeiDu == "Z")
            {
                XLWBBJDUtils.UpdateCPMLMC(conDB, sql, this.wbBjdId, this.bidId, sDRHHList, VnewID);

            }
            // This removes every staged row under VnewID.
            this.DeleteImportedKeys(VnewID, TimeStamp);
            // The callback handler is invoked directly with null arguments to reload the grid
            // after matching.
            btnCallBack_Click(null, null);
        }

        /// <summary>
        /// Inserts one V_XLWBBJDMX row per DRHH value, all under the same VnewID and TimeStamp and
        /// stamped with the current user. For "3,7,12" it inserts three rows with DRHH 3, 7 and 12.
        /// An empty or null list inserts nothing.
        /// </summary>
        private void InsertImportedKeys(string sDRHHList,int VnewID,DateTime TimeStamp)
        {
            if(string.IsNullOrEmpty(sDRHHList))return;
            string[] DRHHList = sDRHHList.Split(',');
            TDatabase conDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(conDB);
            sql.Clear();
            sql.Add(" insert into V_XLWBBJDMX(V_XLWBBJDMX_ID,V_XLWBBJDMX_DRHH,V_XLWBBJDMX_TIMESTAMP,V_XLWBBJDMX_WHR,V_XLWBBJDMX_WHRID,V_XLWBBJDMX_WHSJ)");
            sql.Add(" values(:V_XLWBBJDMX_ID,:V_XLWBBJDMX_DRHH,:V_XLWBBJDMX_TIMESTAMP,:V_XLWBBJDMX_WHR,:V_XLWBBJDMX_WHRID,:V_XLWBBJDMX_WHSJ )");
            // A single SqlBuilder is reused: each iteration rebinds all six parameters and
            // executes the insert again.
            for (int index = 0; index < DRHHList.Length; index++)
            {
                sql.ParamByName("V_XLWBBJDMX_ID").Value = VnewID;
                sql.ParamByName("V_XLWBBJDMX_DRHH").Value = DRHHList[index];
                sql.ParamByName("V_XLWBBJDMX_TIMESTAMP").Value = TimeStamp;
                sql.ParamByName("V_XLWBBJDMX_WHR").Value = CurSession.UserName;
                sql.ParamByName("V_XLWBBJDMX_WHRID").Value = CurSession.UserId;
                // WHSJ takes the web server's local clock, while TIMESTAMP holds the database
                // server time passed in by the caller.
                sql.ParamByName("V_XLWBBJDMX_WHSJ").Value = DateTime.Now;
                conDB.ExecSQL(sql);
            }
        }
        /// <summary>
        /// Deletes all staged DRHH rows under VnewID, ending the scope that InsertImportedKeys
        /// opened.
        /// </summary>
        private void DeleteImportedKeys(int VnewID, DateTime TimeStamp)
        {
            TDatabase conDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(conDB);
            sql.Clear();
            sql.Add(" delete from V_XLWBBJDMX where V_XLWBBJDMX_ID=:V_XLWBBJDMX_ID ");
            sql.ParamByName("V_XLWBBJDMX_ID").Value = VnewID;
            conDB.ExecSQL(sql);
        }

        /// <summary>
        /// Fills XLBZID, and DYDJID when CopyBrandMatchRule is not 'Y', on the quote's detail rows
        /// from the defaults table XLXSBJCPMRBZDY. The rows are flagged in WHR with 'DY' or 'BZ',
        /// merged on the flag, and then restamped with the user name. A non-empty sDRHHList limits
        /// every step to the DRHH values staged under VnewID. The rows are then passed to one or
        /// both external matching helpers, in the order set by ExternalBrandSetting.
        /// </summary>
        private void MatchForXLBZIDAndDYDJID(bool bClearXLBZIDAndDYDJID, string sJGBID, string sDRHHList, int VnewID)
        {
            QuoteSettings CKXSBJXSPZ = XLBJDUtils.GetQuoteConfigByMdId((100860043));
            // When true, DYDJID is left untouched by the clearing update and by both DY merges.
            bool bAutoMatchDJ = CKXSBJXSPZ.CopyBrandMatchRule.Trim().Equals("Y");
            wbBjdId = this.txtWBBJDID.Text.Trim();
            // An empty SELBJDID becomes a single space, so the filter compares against the same
            // blank value the table stores.
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

            TDatabase conDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(conDB);

            // The reset only touches rows whose model and spec are both set, writing the default
            // XLBZID (blank when none is found) into them.
            if (bClearXLBZIDAndDYDJID)
            {
                sql.Clear();
                sql.Add("update XLWBBJDMX ");
                sql.Add(" set XLWBBJDMX_XLBZID =:pXLBZID  ");
                if (!bAutoMatchDJ) sql.Add(" , XLWBBJDMX_DYDJID=' '  ");
                sql.Add("  where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                sql.Add("    and XLWBBJDMX_XLXHID <> ' ' and XLWBBJDMX_XLGGID <> ' ' ");
                // Every statement below adds this same EXISTS filter only when rows were selected;
                // otherwise it covers every row of the quote.
                if (!sDRHHList.Equals(""))
                {
                    sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                    sql.ParamByName("pNewID").Value = VnewID;
                }
                sql.ParamByName("pWBBJDID").Value = wbBjdId ;
                sql.ParamByName("pBJDID").Value = sSELBJDID;
                string sXLBZID = XLBJDUtils.GetStandardIdFromValue("", XLBJDUtils.GetDefaultXLBZID(), null);
                sql.ParamByName("pXLBZID").Value = sXLBZID.Equals("") ? " " : sXLBZID;
                conDB.ExecSQL(sql);
            }

            // Rows with a blank DYDJID are flagged 'DY' in WHR so the two merges below can target
            // exactly them.
            sql.Clear();
            sql.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pFlag");
            sql.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
            sql.Add("   and XLWBBJDMX_DYDJID = ' '");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.ParamByName("pFlag").Value = "DY";
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // The model-level default, a defaults row with a blank spec, applies first.
            sql.Clear();
            sql.Add("merge into XLWBBJDMX tar ");
            sql.Add(" using XLXSBJCPMRBZDY sor  ");
            sql.Add(" on(XLXSBJCPMRBZDY_XLXHID=XLWBBJDMX_XLXHID and XLXSBJCPMRBZDY_XLGGID=' ' ");
            sql.Add(" and XLWBBJDMX_WHR='DY'");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.Add(" and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ) ");
            sql.Add(" when matched then update set ");
            sql.Add(" XLWBBJDMX_XLBZID=isnull(XLXSBJCPMRBZDY_XLBZID,' ') ");
            if (!bAutoMatchDJ) sql.Add(" ,XLWBBJDMX_DYDJID=isnull(XLXSBJCPMRBZDY_DYDJID,' ')  ");
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // The model-plus-spec default runs after the model-level one, so it overrides it.
            // Example: defaults (M,' ')->B1 and (M,S)->B2 leave a row with model M and spec S at
            // B2.
            sql.Clear();
            sql.Add("merge into XLWBBJDMX tar ");
            sql.Add(" using XLXSBJCPMRBZDY sor  ");
            sql.Add(" on(XLXSBJCPMRBZDY_XLXHID=XLWBBJDMX_XLXHID and XLXSBJCPMRBZDY_XLGGID=XLWBBJDMX_XLGGID ");
            sql.Add(" and XLWBBJDMX_WHR='DY'");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.Add(" and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ) ");
            sql.Add(" when matched then update set ");
            sql.Add(" XLWBBJDMX_XLBZID=isnull(XLXSBJCPMRBZDY_XLBZID,' ') ");
            if (!bAutoMatchDJ) sql.Add(" ,XLWBBJDMX_DYDJID=isnull(XLXSBJCPMRBZDY_DYDJID,' ')  ");
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // This clears the 'DY' flag by writing the user name, so the flag cannot leak into the
            // BZ pass or later runs.
            sql.Clear();
            sql.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pWHR");
            sql.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
            sql.Add("   and XLWBBJDMX_WHR='DY' ");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.ParamByName("pWHR").Value = CurSession.UserName;
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // Rows that have a DYDJID but still no XLBZID are flagged 'BZ'. These include DY rows
            // whose DYDJID was filled above while no XLBZID default applied.
            sql.Clear();
            sql.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pFlag");
            sql.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
            sql.Add("   and XLWBBJDMX_XLBZID = ' ' and ISNULL(XLWBBJDMX_DYDJID,' ') <> ' ' ");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.ParamByName("pFlag").Value = "BZ";
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // This merge matches on model, spec and DYDJID together and sets only XLBZID.
            sql.Clear();
            sql.Add("merge into XLWBBJDMX tar ");
            sql.Add(" using XLXSBJCPMRBZDY sor  ");
            sql.Add(" on(XLXSBJCPMRBZDY_XLXHID=XLWBBJDMX_XLXHID and XLXSBJCPMRBZDY_XLGGID=XLWBBJDMX_XLGGID and XLXSBJCPMRBZDY_DYDJID=XLWBBJDMX_DYDJID ");
            sql.Add(" and XLWBBJDMX_WHR='BZ'");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.Add(" and XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ) ");
            sql.Add(" when matched then update set ");
            sql.Add(" XLWBBJDMX_XLBZID=isnull(XLXSBJCPMRBZDY_XLBZID,' ') ");
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // The 'BZ' flag is replaced with the user name in the same way as the 'DY' flag.
            sql.Clear();
            sql.Add("update XLWBBJDMX set XLWBBJDMX_WHR=:pWHR");
            sql.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID");
            sql.Add("   and XLWBBJDMX_WHR='BZ' ");
            if (!sDRHHList.Equals(""))
            {
                sql.Add(" and exists (select 1  from V_XLWBBJDMX where V_XLWBBJDMX_DRHH=XLWBBJDMX_DRHH and V_XLWBBJDMX_ID=:pNewID)");
                sql.ParamByName("pNewID").Value = VnewID;
            }
            sql.ParamByName("pWHR").Value = CurSession.UserName;
            sql.ParamByName("pWBBJDID").Value = wbBjdId;
            sql.ParamByName("pBJDID").Value = sSELBJDID;
            conDB.ExecSQL(sql);

            // ExternalBrandSetting picks the helper order, and an empty setting keeps the default
            // 'A'.
            string sWBPPZXSX = "A";
            QuoteSettings pz = XLBJDUtils.GetQuoteConfigByMdId(100860043);
            if (!string.IsNullOrEmpty(pz.ExternalBrandSetting)) sWBPPZXSX = pz.ExternalBrandSetting;

            // FirstBZ and minDY are the fallback values passed to the helpers when the config
            // leaves DefaultSeriesFlagId or DefaultQuoteLevel empty.
            string sMRBZID = "FirstBZ";
            string sMRDYDJ = "minDY";
            QuoteSettings pj = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if (!string.IsNullOrEmpty(pj.DefaultSeriesFlagId)) sMRBZID = pj.DefaultSeriesFlagId;
            if (!string.IsNullOrEmpty(pj.DefaultQuoteLevel)) sMRDYDJ = pj.DefaultQuoteLevel;
            string sErr = "";
            try
            {
                // With 'B' only MatchForXLXSJGBMX runs; 'D' runs it and then ApplyWbbjdMatches.
                if (sWBPPZXSX.Equals("B") || sWBPPZXSX.Equals("D"))
                {
                    MatchForXLXSJGBMX(conDB, sql, bClearXLBZIDAndDYDJID, sJGBID, sMRBZID, sMRDYDJ, sDRHHList, VnewID, ref sErr);
                    if (sWBPPZXSX.Equals("D"))
                    {
                        ApplyWbbjdMatches(conDB, sql, bClearXLBZIDAndDYDJID, sJGBID, sMRBZID, sMRDYDJ, sDRHHList, VnewID, ref sErr);
                    }
                }
                else
                {
                    // 'C' runs ApplyWbbjdMatches and then MatchForXLXSJGBMX; any other value,
                    // including 'A', runs ApplyWbbjdMatches alone.
                    ApplyWbbjdMatches(conDB, sql, bClearXLBZIDAndDYDJID, sJGBID, sMRBZID, sMRDYDJ, sDRHHList, VnewID, ref sErr);
                    if (sWBPPZXSX.Equals("C"))
                    {
                        MatchForXLXSJGBMX(conDB, sql, bClearXLBZIDAndDYDJID, sJGBID, sMRBZID, sMRDYDJ, sDRHHList, VnewID, ref sErr);
                    }
                }
            }
            catch (Exception err)
            {
                // The message carries the setting code, any text the helpers placed in sErr
                // through the ref parameter, and the exception.
                ShowMessage("匹配出现错误，请联系系统管理员。错误编码：" + sWBPPZXSX + sErr + "；"+err);
            }
        }
    }
}
