/*
 * Lists the material lines of a cable sales quote in an editable grid, where the current person
 * adjusts the prices WSJG and HSJG and the addends WSJGF and HSJGF per material. Page_Load
 * registers the grid with the shared entity and, on first load, runs Master_OnQuery to copy page
 * parameters into that entity before binding. Editing one of those four columns calls
 * grdSHD2_CalculateField, which derives the paired values from the tax rate. The two refresh
 * handlers merge price-table values straight into V_XLXSBJDWLHQ and requery. Master_OnOK replaces
 * the person's rows for each grid material in one transaction and closes the window.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
    public class CableQuoteMaterialPriceListPage : OperationBase
    {

        protected Table CustomButton;

        protected gtToolButton BtnPurchasePriceRefresh;

        protected gtToolButton BtnMaterialPriceRefresh;

        protected gtPageControl Tab;

        protected gtPagePanel PagePanelQuoteItems;

        protected UpdatePanel UPSHD2;

        protected gtAjaxGridView GridQuoteItems;

        /// <summary>
        /// Filter holder shared by the ListSet registered in Page_Load and by Master_OnQuery; its
        /// s-prefixed properties are set before base.Master_OnQuery runs.
        /// </summary>
        private CableQuoteMaterialEntity entity = new CableQuoteMaterialEntity();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Page identity, master binding, tab control and popup size are assigned ahead of
            // base.InitPage, so they are in place when it runs.
            UMID = 100860174;
            UMName = "线缆销售报价单";
            CurMaster = this.Master;//绑定当前Master
            base.Tabs = Tab;
            PageHeight = 600;
            PageWidth = 850;

            CurMaster.BtnQueryVisible = false;
            CurMaster.BtnReportVisible = false;

            //编辑(输入)设置
            AddListSetMap(new ListSet(PagePanelQuoteItems.ID, null, GridQuoteItems, entity, UPSHD2));

            base.InitPage();

            // The grid's own toolbar is turned off after initialization, and the master's bill and
            // query panels are hidden, leaving the grid as the page's content.
            GridQuoteItems.EnabledToolBar = false;

            this.CurMaster.PnlBill.Visible = false;
            this.CurMaster.PnlQuery.Visible = false;
            // Query and bind only on the first request; postbacks keep the grid's posted rows,
            // which Master_OnOK and the refresh handlers read from NewRows.
            if (!IsPostBack)
            {
                Master_OnQuery();
                GridDataBind();
            }
            // Runs on every request, so the two JGYBJCLID base price columns, the two addend
            // columns and the two final price columns all show BJCLPriceDecimal places, the same
            // precision CalculateField rounds to.
            GridQuoteItems.FindColumnByFieldName("JGYBJCLID_WSJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            GridQuoteItems.FindColumnByFieldName("JGYBJCLID_HSJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            GridQuoteItems.FindColumnByFieldName("WSJGF").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            GridQuoteItems.FindColumnByFieldName("HSJGF").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            GridQuoteItems.FindColumnByFieldName("WSJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            GridQuoteItems.FindColumnByFieldName("HSJG").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
        }

        /// <summary>
        /// 重写查询按钮方法
        /// </summary>
        protected override void Master_OnQuery()
        {
            // Filter values are read fresh from page parameters on each query, trimmed on the
            // right; RYID comes from the session rather than the page.
            entity.sBJDID = PageParam.GetRTrimString("BJDID");
            entity.sWLVID = PageParam.GetRTrimString("WLVID");
            entity.sCLVID = PageParam.GetRTrimString("CLVID");
            entity.sRYID = CurSession.RYID;
            entity.sBJRQ = PageParam.GetRTrimString("BJRQ");
            base.Master_OnQuery();

            // Clears any selection left over from before the requery.
            GridQuoteItems.SelectedIndex = -1;
        }


        /// <summary>
        /// Saves the grid: a base failure returns false, an empty grid just closes, and otherwise
        /// rows are deleted and reinserted in one transaction before the window closes. False is
        /// returned on success and on error alike; only an empty BJDID yields true.
        /// </summary>
        protected override bool Master_OnOK()
        {
            bool bResult = base.Master_OnOK();
            if (!bResult)
            {
                return false;
            }
            // An empty grid has nothing to save, so the window closes without touching the
            // database.
            if (!(GridQuoteItems.Rows.Count > 0))
            {
                CloseWindow();
                return false;
            }
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            string sBJDID = this.PageParam.GetRTrimString("BJDID");
            // sWLID holds the WLVID page parameter, which is written to the V_XLXSBJDWLHQ_ID
            // column, not the row's material ID.
            string sWLID = this.PageParam.GetRTrimString("WLVID");
            string sRYID = this.CurSession.RYID;
            // Without a quote ID nothing is written and the method returns true.
            if (sBJDID != "")
            {
                try
                {
                    // The deletes and the multi-row insert share one transaction, so a failure in
                    // either rolls back all of them in the catch below.
                    db.BeginTrans();

                    // Removes the existing row for each grid material, keyed by quote, material,
                    // WLVID and current person, so the insert below does not duplicate it; other
                    // people's rows for the same material stay in place.
                    for (int i = 0; i < GridQuoteItems.NewRows.Count; i++)
                    {
                        //更新
                        SqlBuilder deleteSql = new SqlBuilder(db);
                        deleteSql.Clear();
                        deleteSql.Add("delete from V_XLXSBJDWLHQ where V_XLXSBJDWLHQ_BJDID=:pBJDID and V_XLXSBJDWLHQ_WLID=:pWLID and V_XLXSBJDWLHQ_ID=:pID and V_XLXSBJDWLHQ_TZRYID=:pRYID");
                        deleteSql.ParamByName("pBJDID").Value = sBJDID;
                        // pWLID comes from the row's XLXSBJCLWL_WLID, while pID gets the WLVID
                        // parameter held in sWLID.
                        deleteSql.ParamByName("pWLID").Value = GridQuoteItems.GetValueByFieldName("XLXSBJCLWL_WLID", GridQuoteItems.NewRows[i]).ToString().Trim();
                        deleteSql.ParamByName("pID").Value = sWLID;
                        deleteSql.ParamByName("pRYID").Value = sRYID;
                        db.ExecSQL(deleteSql);
                    }

                    SqlBuilder sql = new SqlBuilder(db);
                    sql.Clear();
                    // One INSERT ... SELECT carries every row: each grid row adds a SELECT branch
                    // joined by UNION ALL.
                    sql.Add("insert into V_XLXSBJDWLHQ(V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID,V_XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHSJ,V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF,");
                    sql.Add("V_XLXSBJDWLHQ_ID,V_XLXSBJDWLHQ_TZRYID,V_XLXSBJDWLHQ_TZRYGH,V_XLXSBJDWLHQ_TZRYMC,V_XLXSBJDWLHQ_TIMESTAMP) ");
                    for (int i = 0; i < GridQuoteItems.NewRows.Count; i++)
                    {
                        if (i != 0)
                        {
                            sql.Add(" union all ");
                        }
                        // Parameter names carry the row index as suffix, so two rows give :pBJDID0
                        // and :pBJDID1 and each branch binds its own values.
                        sql.Add(string.Format("select :pBJDID{0} as BJDID,:pWLID{0} as WLID,:pWSJG{0} as WSJG,:pHSJG{0} as HSJG,:pWHRID{0} as WHRID,:pWHR{0} as WHR,:pWHSJ{0} as WHSJ,:pWSJGF{0} as WSJGF,:pHSJGF{0} as HSJGF,:pID{0} as ID,"
                          + "  :pRYID{0} as RYID,:pRYGH{0} as RYGH,:pRYMC{0} as RYMC,:pTIMESTAMP{0} as TIMESTAMP ", i));
                    }
                    // Binds each row's values to its suffixed parameters; prices and addends are
                    // converted from the grid's text with StrToFloat.
                    for (int i = 0; i < GridQuoteItems.NewRows.Count; i++)
                    {
                        sql.ParamByName("pBJDID" + i).Value = sBJDID;
                        sql.ParamByName("pWLID" + i).Value = GridQuoteItems.GetValueByFieldName("XLXSBJCLWL_WLID", GridQuoteItems.NewRows[i]).ToString().Trim();
                        sql.ParamByName("pWSJG" + i).Value = CMISproConvert.StrToFloat(GridQuoteItems.GetValueByFieldName("WSJG", GridQuoteItems.NewRows[i]).ToString().Trim());
                        sql.ParamByName("pHSJG" + i).Value = CMISproConvert.StrToFloat(GridQuoteItems.GetValueByFieldName("HSJG", GridQuoteItems.NewRows[i]).ToString().Trim());
                        // Maintainer ID, name and time keep the row's existing values; blank ones
                        // fall back to the session user and the local time as text.
                        sql.ParamByName("pWHRID" + i).Value = GridQuoteItems.GetValueByFieldName("XLXSBJDWLHQ_WHRID", GridQuoteItems.NewRows[i]).ToString().Trim().Equals("") ? CurSession.UserId : GridQuoteItems.GetValueByFieldName("XLXSBJDWLHQ_WHRID", GridQuoteItems.NewRows[i]).ToString().Trim();
                        sql.ParamByName("pWHR" + i).Value = GridQuoteItems.GetValueByFieldName("XLXSBJDWLHQ_WHR", GridQuoteItems.NewRows[i]).ToString().Trim().Equals("") ? CurSession.UserName : GridQuoteItems.GetValueByFieldName("XLXSBJDWLHQ_WHR", GridQuoteItems.NewRows[i]).ToString().Trim();
                        sql.ParamByName("pWHSJ" + i).Value = GridQuoteItems.GetValueByFieldName("XLXSBJDWLHQ_WHSJ", GridQuoteItems.NewRows[i]).ToString().Trim().Equals("") ? DateTime.Now.ToString().Trim() : GridQuoteItems.GetValueByFieldName("XLXSBJDWLHQ_WHSJ", GridQuoteItems.NewRows[i]).ToString().Trim();
                        sql.ParamByName("pWSJGF" + i).Value = CMISproConvert.StrToFloat(GridQuoteItems.GetValueByFieldName("WSJGF", GridQuoteItems.NewRows[i]).ToString().Trim());
                        sql.ParamByName("pHSJGF" + i).Value = CMISproConvert.StrToFloat(GridQuoteItems.GetValueByFieldName("HSJGF", GridQuoteItems.NewRows[i]).ToString().Trim());
                        sql.ParamByName("pID" + i).Value = sWLID;
                        // Adjuster ID, number and name always come from the session, and every row
                        // gets the same server-time timestamp.
                        sql.ParamByName("pRYID" + i).Value = CurSession.RYID;
                        sql.ParamByName("pRYGH" + i).Value = CurSession.UserId;
                        sql.ParamByName("pRYMC" + i).Value = CurSession.UserName;
                        sql.ParamByName("pTIMESTAMP" + i).Value = MISproUtils.GetServerTime().ToString().Trim();
                    }
                    // All rows go in with this single statement, then the transaction commits and
                    // the window closes.
                    db.ExecSQL(sql);
                    db.CommitTrans();
                    CloseWindow();
                    return false;
                }
                catch (Exception ex)
                {
                    // The error text is shown, then the rollback undoes the deletes along with any
                    // partial insert.
                    ShowMessage(ex.Message);
                    db.RollbackTrans();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recalculates dependent columns when WSJG, HSJG, WSJGF or HSJGF is edited and returns
        /// them through e.ResultPairs, together with the current user and time as maintainer.
        /// XLXSBJCL_ZZSL is used as a percentage rate; any other edited field adds no result pairs.
        /// </summary>
        protected void grdSHD2_CalculateField(object sender, CalculateFieldEventArgs e)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            string sBJDID = this.PageParam.GetRTrimString("BJDID");
            string sWLID = e.RowData["XLXSBJCLWL_WLID"].ToString().Trim();
            if (e.EventFieldName.Equals("WSJG"))
            {
                // HSJG is WSJG scaled by (1 + ZZSL/100): WSJG 100 with ZZSL 13 gives 100 × 1.13 =
                // 113, rounded to BJCLPriceDecimal places.
                double HSJG = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.EventFieldValue) * (1 + CMISproConvert.StrToFloat(e.RowData["XLXSBJCL_ZZSL"].ToString().Trim(), 0) / 100), XLBJDUtils.BJCLPriceDecimal);
                e.ResultPairs.Add("HSJG", HSJG.ToString());
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHR", CurSession.UserName);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHRID", CurSession.UserId);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHSJ", DateTime.Now.ToString().Trim());
            }
            else if (e.EventFieldName.Equals("HSJG"))
            {
                // Inverse of the branch above: HSJG 113 with ZZSL 13 gives 113 / 1.13 = 100 for
                // WSJG, rounded the same way.
                double WSJG = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.EventFieldValue) / (1 + CMISproConvert.StrToFloat(e.RowData["XLXSBJCL_ZZSL"].ToString().Trim(), 0) / 100), XLBJDUtils.BJCLPriceDecimal);
                e.ResultPairs.Add("WSJG", WSJG.ToString());
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHR", CurSession.UserName);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHRID", CurSession.UserId);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHSJ", DateTime.Now.ToString().Trim());
            }
            else if (e.EventFieldName.Equals("WSJGF"))
            {
                // HSJGF is WSJGF scaled by the rate, and each total is its JGYBJCLID base price
                // plus the matching addend: base 50 and 56.5, WSJGF 10 and ZZSL 13 give HSJGF
                // 11.3, WSJG 60 and HSJG 67.8. Only HSJGF is rounded here.
                double HSJGF = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.EventFieldValue) * (1 + CMISproConvert.StrToFloat(e.RowData["XLXSBJCL_ZZSL"].ToString().Trim(), 0) / 100), XLBJDUtils.BJCLPriceDecimal);
                double WSJG = CMISproConvert.StrToFloat(e.RowData["JGYBJCLID_WSJG"].ToString().Trim(), 0) + CMISproConvert.StrToFloat(e.EventFieldValue);
                double HSJG = CMISproConvert.StrToFloat(e.RowData["JGYBJCLID_HSJG"].ToString().Trim(), 0) + HSJGF;
                e.ResultPairs.Add("HSJGF", HSJGF.ToString());
                e.ResultPairs.Add("WSJG", WSJG.ToString());
                e.ResultPairs.Add("HSJG", HSJG.ToString());
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHR", CurSession.UserName);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHRID", CurSession.UserId);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHSJ", DateTime.Now.ToString().Trim());
            }
            else if (e.EventFieldName.Equals("HSJGF"))
            {
                // Mirror of the WSJGF branch: HSJGF is divided back by the rate to WSJGF, then
                // each total is its base price plus the matching addend, and only WSJGF is
                // rounded.
                double WSJGF = NumberUtils.RoundX(CMISproConvert.StrToFloat(e.EventFieldValue) / (1 + CMISproConvert.StrToFloat(e.RowData["XLXSBJCL_ZZSL"].ToString().Trim(), 0) / 100), XLBJDUtils.BJCLPriceDecimal);
                double WSJG = CMISproConvert.StrToFloat(e.RowData["JGYBJCLID_WSJG"].ToString().Trim(), 0) + WSJGF;
                double HSJG = CMISproConvert.StrToFloat(e.RowData["JGYBJCLID_HSJG"].ToString().Trim(), 0) + CMISproConvert.StrToFloat(e.EventFieldValue);
                e.ResultPairs.Add("WSJGF", WSJGF.ToString());
                e.ResultPairs.Add("WSJG", WSJG.ToString());
                e.ResultPairs.Add("HSJG", HSJG.ToString());
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHR", CurSession.UserName);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHRID", CurSession.UserId);
                e.ResultPairs.Add("V_XLXSBJDWLHQ_WHSJ", DateTime.Now.ToString().Trim());
            }

        }


        /// <summary>
        /// Refreshes prices from the purchase price columns XLXSWLHQ_WSCGJG and XLXSWLHQ_HSCGJG
        /// after the user confirms.
        /// </summary>
        protected void btnCGHQ_OnClick(object sender, EventArgs e)
        {
            Confirm.Register("IsQD", "将使用今天最新的物料采购价格进行更新，是否继续？");
            // Confirmation takes a round trip: with no answer yet the question is asked and the
            // handler returns; on the following request N clears and stops, while Y clears and
            // falls through to the merge.
            if (Confirm.GetValue("IsQD").Trim().Equals(""))
            {
                Confirm.Ask("IsQD");
                return;
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
            {
                Confirm.Clear();
                return;
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
            {
                Confirm.Clear();
            }
            // Only rows whose JGYBJCLXX is blank are collected, into a comma-separated material ID
            // list such as "A,B" once the trailing comma is trimmed.
            string sWLIDs = "";
            foreach (GridViewRow row in GridQuoteItems.NewRows)
            {
                if (GridQuoteItems.GetValueByFieldName("JGYBJCLXX", row).Trim().Equals(""))
                {
                    sWLIDs = sWLIDs + GridQuoteItems.GetValueByFieldName("XLXSBJCLWL_WLID", row).Trim() + ",";
                }
            }
            sWLIDs = sWLIDs.TrimEnd(',');

            TDatabase db = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            // Merge source: each listed material joined to the XLXSWLHQ row with a single-space
            // JGBID whose validity range covers pBJRQ and whose start date is the latest; the left
            // join plus isnull gives 0 for materials with no such price.
            sql.Add("merge into V_XLXSBJDWLHQ ");
            sql.Add("using ");
            sql.Add("( ");
            sql.Add("select :pBJDID as BJDID,XLXSBJCLWL_WLID as WLID, ");
            sql.Add("isnull(XLXSWLHQ_WSCGJG,0) as WSJG, ");
            sql.Add("isnull(XLXSWLHQ_HSCGJG,0) as HSJG ");
            sql.Add("from XLXSBJCLWL ");
            sql.Add("left join ");
            sql.Add(" (select XLXSWLHQ_WLID,XLXSWLHQ_WSCGJG,XLXSWLHQ_HSCGJG");
            sql.Add("   from XLXSWLHQ,");
            sql.Add("   (");
            sql.Add("    select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS) as maxYXQS");
            sql.Add("     from XLXSWLHQ");
            sql.Add("    where XLXSWLHQ_JGBID=' '");
            sql.Add("      and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null)");
            sql.Add("     group by XLXSWLHQ_WLID");
            sql.Add("   ) a ");
            sql.Add("  where XLXSWLHQ_JGBID=' ' ");
            sql.Add("  and XLXSWLHQ_WLID=WLID ");
            sql.Add("  and XLXSWLHQ_YXQS=maxYXQS ");
            sql.Add(" ) c on XLXSWLHQ_WLID=XLXSBJCLWL_WLID ");
            sql.Add("where " + CMISproDataBase.GetWhereEqual("XLXSBJCLWL_WLID", sWLIDs));
            // Target rows match on quote, material, WLVID and current person; a match updates both
            // prices and the maintainer, otherwise a row is inserted with WSJGF and HSJGF set to
            // 0.
            sql.Add(") B on (V_XLXSBJDWLHQ_BJDID=B.BJDID and V_XLXSBJDWLHQ_WLID=B.WLID and V_XLXSBJDWLHQ_ID=:pWLVID  and V_XLXSBJDWLHQ_TZRYID=:pRYID ) ");
            sql.Add("when matched then ");
            sql.Add("update set V_XLXSBJDWLHQ_WSJG=B.WSJG,V_XLXSBJDWLHQ_HSJG=B.HSJG, ");
            sql.Add("           V_XLXSBJDWLHQ_WHR=:pWHR,V_XLXSBJDWLHQ_WHRID=:pWHRID,V_XLXSBJDWLHQ_WHSJ=:pWHSJ ");
            sql.Add("when not matched then ");
            sql.Add("insert (V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID,V_XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG,V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF,");
            sql.Add("V_XLXSBJDWLHQ_ID,V_XLXSBJDWLHQ_TZRYID,V_XLXSBJDWLHQ_TZRYGH,V_XLXSBJDWLHQ_TZRYMC,V_XLXSBJDWLHQ_TIMESTAMP,V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHSJ) ");
            sql.Add("values (B.BJDID,B.WLID,B.WSJG,B.HSJG,0,0,:pWLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ) ");

            sql.ParamByName("pBJDID").Value = this.PageParam.GetRTrimString("BJDID");
            sql.ParamByName("pWLVID").Value = this.PageParam.GetRTrimString("WLVID");
            sql.ParamByName("pRYID").Value = this.CurSession.RYID;
            sql.ParamByName("pRYGH").Value = this.CurSession.UserId;
            sql.ParamByName("pRYMC").Value = this.CurSession.UserName;
            sql.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
            // pBJRQ is today's date passed through ConvertDate, not the BJRQ page parameter used
            // by Master_OnQuery.
            sql.ParamByName("pBJRQ").Value = CMISproConvert.ConvertDate(DateTime.Now);
            sql.ParamByName("pWHR").Value = this.CurSession.UserName;
            sql.ParamByName("pWHRID").Value = this.CurSession.UserId;
            sql.ParamByName("pWHSJ").Value = DateTime.Now;

            // Runs as one statement without an explicit transaction, then requeries, rebinds and
            // refreshes the form area so the grid shows the merged values from the database.
            db.ExecSQL(sql);
            Master_OnQuery();
            GridDataBind();
            FormAreaUpdate();
            ShowMessage("更新完成！");
        }

        /// <summary>
        /// Same flow as btnCGHQ_OnClick but takes prices from XLXSWLHQ_WSJG and XLXSWLHQ_HSJG;
        /// changes to the confirm step, row filter or merge keys need to be made in both handlers.
        /// </summary>
        protected void btnWLHQ_OnClick(object sender, EventArgs e)
        {
            Confirm.Register("IsQD", "将使用今天最新的物料价格进行更新，是否继续？");
            if (Confirm.GetValue("IsQD").Trim().Equals(""))
            {
                Confirm.Ask("IsQD");
                return;
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("N"))
            {
                Confirm.Clear();
                return;
            }
            else if (Confirm.GetValue("IsQD").Trim().Equals("Y"))
            {
                Confirm.Clear();
            }
            string sWLIDs = "";
            foreach (GridViewRow row in GridQuoteItems.NewRows)
            {
                if (GridQuoteItems.GetValueByFieldName("JGYBJCLXX", row).Trim().Equals(""))
                {
                    sWLIDs = sWLIDs + GridQuoteItems.GetValueByFieldName("XLXSBJCLWL_WLID", row).Trim() + ",";
                }
            }
            sWLIDs = sWLIDs.TrimEnd(',');

            TDatabase db = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            sql.Add("merge into V_XLXSBJDWLHQ ");
            sql.Add("using ");
            sql.Add("( ");
            sql.Add("select :pBJDID as BJDID,XLXSBJCLWL_WLID as WLID, ");
            // The source price columns are the only difference from the purchase-price merge
            // above.
            sql.Add("isnull(XLXSWLHQ_WSJG,0) as WSJG, ");
            sql.Add("isnull(XLXSWLHQ_HSJG,0) as HSJG ");
            sql.Add("from XLXSBJCLWL ");
            sql.Add("left join ");
            sql.Add(" (select XLXSWLHQ_WLID,XLXSWLHQ_WSJG,XLXSWLHQ_HSJG");
            sql.Add("   from XLXSWLHQ,");
            sql.Add("   (");
            sql.Add("    select XLXSWLHQ_WLID as WLID,max(XLXSWLHQ_YXQS) as maxYXQS");
            sql.Add("     from XLXSWLHQ");
            sql.Add("    where XLXSWLHQ_JGBID=' '");
            sql.Add("      and XLXSWLHQ_YXQS<=:pBJRQ and(XLXSWLHQ_YXQZ>=:pBJRQ or XLXSWLHQ_YXQZ is null)");
            sql.Add("     group by XLXSWLHQ_WLID");
            sql.Add("   ) a ");
            sql.Add("  where XLXSWLHQ_JGBID=' ' ");
            sql.Add("  and XLXSWLHQ_WLID=WLID ");
            sql.Add("  and XLXSWLHQ_YXQS=maxYXQS ");
            sql.Add(" ) c on XLXSWLHQ_WLID=XLXSBJCLWL_WLID ");
            sql.Add("where " + CMISproDataBase.GetWhereEqual("XLXSBJCLWL_WLID", sWLIDs));
            sql.Add(") B on (V_XLXSBJDWLHQ_BJDID=B.BJDID and V_XLXSBJDWLHQ_WLID=B.WLID and V_XLXSBJDWLHQ_ID=:pWLVID  and V_XLXSBJDWLHQ_TZRYID=:pRYID ) ");
            sql.Add("when matched then ");
            sql.Add("update set V_XLXSBJDWLHQ_WSJG=B.WSJG,V_XLXSBJDWLHQ_HSJG=B.HSJG, ");
            sql.Add("           V_XLXSBJDWLHQ_WHR=:pWHR,V_XLXSBJDWLHQ_WHRID=:pWHRID,V_XLXSBJDWLHQ_WHSJ=:pWHSJ ");
            sql.Add("when not matched then ");
            sql.Add("insert (V_XLXSBJDWLHQ_BJDID,V_XLXSBJDWLHQ_WLID,V_XLXSBJDWLHQ_WSJG,V_XLXSBJDWLHQ_HSJG,V_XLXSBJDWLHQ_WSJGF,V_XLXSBJDWLHQ_HSJGF,");
            sql.Add("V_XLXSBJDWLHQ_ID,V_XLXSBJDWLHQ_TZRYID,V_XLXSBJDWLHQ_TZRYGH,V_XLXSBJDWLHQ_TZRYMC,V_XLXSBJDWLHQ_TIMESTAMP,V_XLXSBJDWLHQ_WHR,V_XLXSBJDWLHQ_WHRID,V_XLXSBJDWLHQ_WHSJ) ");
            sql.Add("values (B.BJDID,B.WLID,B.WSJG,B.HSJG,0,0,:pWLVID,:pRYID,:pRYGH,:pRYMC,:pTIMESTAMP,:pWHR,:pWHRID,:pWHSJ) ");

            sql.ParamByName("pBJDID").Value = this.PageParam.GetRTrimString("BJDID");
            sql.ParamByName("pWLVID").Value = this.PageParam.GetRTrimString("WLVID");
            sql.ParamByName("pRYID").Value = this.CurSession.RYID;
            sql.ParamByName("pRYGH").Value = this.CurSession.UserId;
            sql.ParamByName("pRYMC").Value = this.CurSession.UserName;
            sql.ParamByName("pTIMESTAMP").Value = MISproUtils.GetServerTime();
            sql.ParamByName("pBJRQ").Value = CMISproConvert.ConvertDate(DateTime.Now);
            sql.ParamByName("pWHR").Value = this.CurSession.UserName;
            sql.ParamByName("pWHRID").Value = this.CurSession.UserId;
            sql.ParamByName("pWHSJ").Value = DateTime.Now;

            db.ExecSQL(sql);
            Master_OnQuery();
            GridDataBind();
            FormAreaUpdate();
            ShowMessage("更新完成！");
        }
        /// <summary>
        /// Typed view of the page's master page, cast to MasterOperation on each access.
        /// </summary>
        public MasterOperation Master
        {
            get
            {
                return (MasterOperation)this.Page.Master;
            }
        }
    }
}
