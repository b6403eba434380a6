/*
 * Lists cable sales quotations in a grid and runs the checks and database updates around them.
 * Page_Load gives SingleGridBase the entity, the query entity and the grid on every request, sets
 * default query conditions only on the first request, labels the extension columns, and binds the
 * grid through Master_OnStandardQuery. GetQuerySql turns the query entity's fields into SQL and
 * adds matching parameters to entity.Param, and RebindGrid binds with that SQL.
 * moduleGV_RowDataBound rewrites each row's cells using configuration kept in HttpRuntime.Cache
 * for 30 minutes, plus option lists kept for the current request only. The submit, delete, confirm
 * and workflow overrides read the selected quote through CurBJDID, so they need a grid row to be
 * selected, and they check or update XLXSBJD rows in the DBERP database.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Grid page for quotations; the base class drives toolbar, paging, delete and workflow events
    /// and calls back into the overrides below.
    /// </summary>
    public class XLBJDList : SingleGridBase
    {
        #region 变量定义
        /// <summary>
        /// Besides binding the grid, this entity collects named SQL parameters in Param:
        /// GetQuerySql adds one for each active filter, and the delete check adds the quote id.
        /// </summary>
        private CableQuoteEntityManager entity = new CableQuoteEntityManager();                // 实例化entity对象
        /// <summary>
        /// Assigned to CurQueryEntity in Page_Load; every filter GetQuerySql applies is read from
        /// it with FieldByName.
        /// </summary>
        private QuotationQuery queryentity = new QuotationQuery();        //用于存放查询条件       
        /// <summary>
        /// One key for the whole application, so every user shares the same FJXXConfig until its
        /// absolute 30-minute expiry ends.
        /// </summary>
        private const string S_FJXX_CONFIG_CACHE_KEY = "XLBJDList_FJXXConfig";// 附加信息配置HttpRuntime.Cache缓存键（30分钟过期）
        // 报价排序方式显示文本常量
        private const string PXFS_BJD_DESC = "报价单号倒序↓";
        /// <summary>
        /// These texts are also the case labels of the ORDER BY switch in GetQuerySql, so the
        /// stored PXFS value must match one of them exactly; any other value gets date-ascending
        /// order.
        /// </summary>
        private const string PXFS_BJD_ASC = "报价单号正序↑";
        private const string PXFS_BJRQ_DESC = "报价日期倒序↓";
        private const string PXFS_BJRQ_ASC = "报价日期正序↑";
        // 选项类附加信息的范围信息（页面内缓存）
        private Dictionary<string, ZFOption> dicZFOptionCache = null;
        #endregion

        /// <summary>
        /// Its DataKeys supply the quote id, category id and price book id for the selected row and
        /// for each row as it binds.
        /// </summary>
        protected gtGridView ContentGrid;

        /// <summary>
        /// 两对象属性，其中Master对界面的toolbar等操作
        /// </summary>
        public MasterSingleGrid Master
        {
            // The cast throws InvalidCastException if the page's master is not a MasterSingleGrid.
            get { return (MasterSingleGrid)this.Page.Master; }
        }

        /// <summary>
        /// 当前选中行的报价单ID
        /// </summary>
        private string CurBJDID
        {
            get
            {
                // With no selection SelectedIndex is -1 and the DataKeys indexer throws. Callers
                // of this property therefore need a selected row; btnCopyEx_Click tests for -1
                // before reading it.
                return ContentGrid.DataKeys[ContentGrid.SelectedIndex]["XLXSBJD_BJDID"].ToString().Trim();
            }
        }

        /// <summary>
        /// 页面加载的初始化处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //设置模块必要的属性
            UMID = 100860174;
            UMName = "线缆销售报价单";
            // These settings live in instance fields, so Page_Load sets them again on every
            // request, postbacks included.
            CurMaster = Master;
            this.ModuleGV = ContentGrid;
            this.CurEntity = entity;
            this.CurQueryEntity = queryentity;
            this.PageHeight = 500;
            this.PageWidth = 700;
            this.sURLTarget = "XLBJDInfo.aspx";
            this.sQueryURLTarget = "XLBJDQuery.aspx";
            //ModuleGV上的主键字段
            DataKeyNames = new string[] { 
                "XLXSBJD_BJDID","XLXSBJD_CLHQJGBID","XLXSBJD_BJFLID","XLXSBJD_XMMC",
                "XLXSBJD_BJRQ","XLXSBJD_ZJE"
            };

            // Turns on the attachment button; BeforeAttach then points the attachment at the
            // selected quote row.
            Master.EnableAttachBtn = true;
            if (!IsPostBack)
            {
                // Defaults apply only on the first request, so later postbacks keep the conditions
                // the user chose. "W" makes GetQuerySql show only quotes waiting on the current
                // user.
                CurQueryEntity.FieldByName("SW").Value = "W";
                CurQueryEntity.FieldByName("PXFS").Value = PXFS_BJRQ_ASC;
            }

            //小数位数
            ContentGrid.FindColumnExByFieldName("XLXSBJD_TJ").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;
            // Both price columns use the quote price decimal count from XLBJDUtils.
            ContentGrid.FindColumnExByFieldName("XLXSBJD_LJ").NumberDecimalPlace = XLBJDUtils.BJCLPriceDecimal;

            // Runs on every request because it sets column visibility and header text from the
            // cached configuration.
            SetFJXX();

            InitPage();

            //设置复制按钮Click事件
            Master.StandardCopyButton.OnClientClick = "";
            // Emptying OnClientClick removes any client script from the copy button, so the click
            // posts back. The handler is attached again on every request because event
            // subscriptions are not kept between requests.
            Master.StandardCopyButton.Click += new EventHandler(this.btnCopyEx_Click);

            //刷新列表
            if (!IsPostBack)
            {
                // The first load calls the query handler directly, with null sender and args, to
                // build the SQL and bind the grid.
                Master_OnStandardQuery(null, null);
            }

            int iIndex;

            // If module 100860008 is inactive or the user cannot open it, the XLXSBJD_LRL and
            // XLXSBJD_ZDXJJCL columns are hidden; the -1 checks skip a column that is not found.
            if (!CheckModule(100860008))
            {
                iIndex = ContentGrid.Columns.IndexOf(ContentGrid.FindColumnByFieldName("XLXSBJD_LRL"));
                int iIndex2 = ContentGrid.Columns.IndexOf(ContentGrid.FindColumnByFieldName("XLXSBJD_ZDXJJCL"));
                if (iIndex > -1) ContentGrid.Columns[iIndex].Visible = false;
                if (iIndex2 > -1) ContentGrid.Columns[iIndex2].Visible = false;
            }

            // The ZDFXYQR flag column follows access to module 100860068 in the same way.
            if (!CheckModule(100860068))
            {
                iIndex = ContentGrid.Columns.IndexOf(ContentGrid.FindColumnByFieldName("ZDFXYQR"));
                if (iIndex > -1) ContentGrid.Columns[iIndex].Visible = false;
            }
        }

        /// <summary>
        /// 提交前检查
        /// </summary>
        /// <returns></returns>
        protected override bool CanSubmit()
        {
            // Throws if no row is selected, because CurBJDID indexes DataKeys with SelectedIndex.
            string sBJDID = CurBJDID;
            string sInfo = "";
            string sBJFLID = "";

            //判断同一报价单内，同一序号的产品报价是否都相同
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            // Reads the quote's category id. If no row is found, sBJFLID stays empty and GetBJFLXX
            // is called with an empty id.
            sql.Add(" SELECT XLXSBJD_BJFLID FROM XLXSBJD WHERE XLXSBJD_BJDID=:pXLXSBJD_BJDID ");
            sql.ParamByName("pXLXSBJD_BJDID").Value = sBJDID;
            DataSet dsTemp = db.OpenDataSet(sql);
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                sBJFLID = dsTemp.Tables[0].Rows[0][0].ToString().Trim();
            }

            //得到报价分类信息
            PricingCategoryInfo xxBJFL = XLBJDUtils.GetBJFLXX(sBJFLID);

            // Modes "Y" and "5" block the submit when same-numbered products are priced
            // differently. Modes "Z" and "6" only ask the user, in ConfirmWFAction.
            if (xxBJFL.SystemProductQuoteCheck.Trim().Equals("Y") || xxBJFL.SystemProductQuoteCheck.Trim().Equals("5"))  //严格限制
            {
                // JudgeDifBJCP fills sInfo by reference with the display numbers of the products
                // that differ, using option BJU003 and the check mode; an empty sInfo means no
                // difference was found.
                XLBJD_BDOBill.JudgeDifBJCP(sBJDID, GetOption(100860000, "BJU003"), ref sInfo, xxBJFL.SystemProductQuoteCheck.Trim());
                if (!sInfo.Equals(""))
                {
                    ShowMessage("显示序号为【" + sInfo + "】的相同报价产品的报价不同，不允许提交！");
                    return false;
                }
            }

            // Runs for every category. sInfo is still empty here, because a non-empty result above
            // has already returned, and any message this check writes is shown exactly as
            // returned.
            XLBJD_BDOBill.JudgeDifBJZJE(sBJDID, ref sInfo);
            if (!sInfo.Equals(""))
            {
                ShowMessage(sInfo);
                return false;
            }

            // The base checks run only after both quote checks pass.
            return base.CanSubmit();
        }

        /// <summary>
        /// 删除前检查
        /// </summary>
        /// <returns></returns>
        protected override bool Master_BeforeDeleteAction(object sender, EventArgs e)
        {
            // Needs a selected row, like every use of CurBJDID.
            string sBJDID = CurBJDID;

            //是否已申请材料用量制定
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            // TOP 1 is enough because the check only needs to know whether any material usage
            // request row exists for the quote.
            sql.Add(" select top 1 XLXSBJYLZD_BJDID from XLXSBJYLZD where XLXSBJYLZD_BJDID=:pBJDID ");
            sql.ParamByName("pBJDID").Value = sBJDID;
            if (db.OpenDataSet(sql).Tables[0].Rows.Count > 0)
            {
                ShowMessage("已申请材料用量制定，不允许删除！");
                return false;
            }

            //报价单是否已被反馈过了
            sql.Clear();
            // Any row in BJD for this id counts as feedback and blocks the delete.
            sql.Add(" select 1 from BJD where BJD_BJDID=:pBJDID ");
            sql.ParamByName("pBJDID").Value = sBJDID;
            if (db.OpenDataSet(sql).Tables[0].Rows.Count > 0)
            {
                ShowMessage("报价单已反馈，不允许删除！");
                return false;
            }

            // The quote id goes into CurEntity.Param before the base check runs, so the base
            // delete logic can see it.
            CurEntity.Param.Add("XLXSBJD_BJDID", CurBJDID);

            // When the base rejects the delete, the method returns false and the quote is left
            // untouched by this page.
            if (!base.Master_BeforeDeleteAction(sender, e))
                return false;

            // This runs only after the base delete check has accepted the delete.
            XLBJDUtils.UpdateTJBZ(CurBJDID, "Delete");

            return true;
        }

        /// <summary>
        /// 删除后处理
        /// </summary>
        /// <returns></returns>
        protected override void AfterDelete(TDatabase db, ref bool ActionIsDone)
        {
            // Runs the base handler first, then AfterDeleteBJD on the same db the base passed in.
            // CurBJDID must still point at the deleted row here.
            base.AfterDelete(db, ref ActionIsDone);
            SqlBuilder sql = new SqlBuilder(db);
            XLBJDUtils.AfterDeleteBJD(db, sql, CurBJDID);
        }

        /// <summary>
        /// 删除后处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override bool Master_AfterDeleteAction(object sender, EventArgs e)
        {
            // Nothing is refreshed if the base handler reports failure.
            if (!base.Master_AfterDeleteAction(sender, e))
                return false;

            //按查询条件初始化
            InitEntityByCondition();

            //重新查询
            RebindGrid();
            // Rows shift after the rebind, so the old index would point at a different quote; -1
            // leaves nothing selected.
            ContentGrid.SelectedIndex = -1;

            return true;
        }

        /// <summary>
        /// 执行标准查询时事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override void Master_OnStandardQuery(object sender, System.EventArgs e)
        {
            // RebindGrid sets QuerySelSql again after the base handler, so the grid always binds
            // with the SQL built from the current conditions.
            InitEntityByCondition();
            base.Master_OnStandardQuery(sender, e);

            //重新绑定列表
            RebindGrid();
        }

        /// <summary>
        /// 翻页切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The SQL is rebuilt before the base changes the page, and the selection is cleared
            // because the old row index would belong to another page.
            InitEntityByCondition();
            entity.EntityTable.QuerySelSql = GetQuerySql();
            ContentGrid.SelectedIndex = -1;
            base.moduleGV_PageIndexChanging(sender, e);
        }

        /// <summary>
        /// 对于列表的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows skip the rewriting and go straight to the base
            // handler.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Column indexes are looked up on every row. A missing column gives -1, and each
                // use below is guarded by a check for that.
                int iIndex_WPID = GetColumnIndexByField("XLXSBJD_WPID");
                int iIndex_XSJGB = GetColumnIndexByField(@"XSJGB");
                int iIndex_WFAWAITER = GetColumnIndexByField("XLXSBJD_WFAWAITER");
                int iIndex_WFHANDLER = GetColumnIndexByField("XLXSBJD_WFHANDLER");
                string sWPID = iIndex_WPID > -1 ? e.Row.Cells[iIndex_WPID].Text.Trim() : "";
                // The query returns the category as "id|name" when a category row was joined.
                // Splitting keeps only the id, so "A01|Cable" becomes "A01" for matching against
                // comma lists.
                string sBJFLID = ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_BJFLID"].ToString().Trim();//报价分类ID
                if (sBJFLID.Contains("|")) sBJFLID = sBJFLID.Split('|')[0];
                // 获取附加信息显示配置（缓存30分钟，避免每行查库）
                FJXXConfig cfgFJXX = GetFJXXConfig();
                // 状态名称
                if (iIndex_WPID > -1)
                    e.Row.Cells[iIndex_WPID].Text = _curWorkFlow.GetWPName("XLXSBJ_BJD", sWPID);
                // 当前主处理人以及被授权人
                if (iIndex_WFAWAITER > -1)
                    e.Row.Cells[iIndex_WFAWAITER].Text = _curWorkFlow.UserInfo.GetUserNames(e.Row.Cells[iIndex_WFAWAITER].Text.Trim());
                // The handler and awaiter cells hold user id lists, which GetUserNames turns into
                // names for display.
                if (iIndex_WFHANDLER > -1)
                    e.Row.Cells[iIndex_WFHANDLER].Text = _curWorkFlow.UserInfo.GetUserNames(e.Row.Cells[iIndex_WFHANDLER].Text.Trim());
                // 选择的材料获取方式信息
                if (ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_CLHQJGBID"].ToString().Trim().Equals("ZZZZZZZZ"))
                {
                    // For the two special price book ids, a fixed code|text pair is appended after
                    // the XSJGB cell's text; any other id leaves the cell as bound.
                    if (iIndex_XSJGB > -1)
                        e.Row.Cells[iIndex_XSJGB].Text = e.Row.Cells[iIndex_XSJGB].Text.Trim() + @",ZZZZZZZZ|基础材料行情";
                }
                else if (ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_CLHQJGBID"].ToString().Trim().Equals("YYYYYYYY"))
                {
                    if (iIndex_XSJGB > -1)
                        e.Row.Cells[iIndex_XSJGB].Text = e.Row.Cells[iIndex_XSJGB].Text.Trim() + @",YYYYYYYY|报价单材料行情";
                }

                //附加信息（配置已缓存，行级仅做标志匹配+字典文本翻译）
                SetExtColumnsVisible(e.Row, "KZSZ", 4, false, cfgFJXX, sWPID, sBJFLID);
                SetExtColumnsVisible(e.Row, "KZZF", 10, true, cfgFJXX, sWPID, sBJFLID);
                SetExtColumnsVisible(e.Row, "KZRQ", 4, false, cfgFJXX, sWPID, sBJFLID);
                SetExtColumnsVisible(e.Row, "KZWB", 4, false, cfgFJXX, sWPID, sBJFLID);
                //账通的内容报价分类不显示(按当前UserId缓存，30分钟过期)
                Dictionary<string, string> dicZBLMBJFL = GetZBLMBJFL();
                // Commas are wrapped around both sides so that only whole ids match. With a list
                // "A01,B02", "B02" matches ",A01,B02,", but "B0" does not.
                foreach (string key in dicZBLMBJFL.Keys)
                {
                    if (("," + dicZBLMBJFL[key] + ",").Contains("," + sBJFLID + ","))
                    {
                        int iIndexZBLM = ContentGrid.Columns.IndexOf(ContentGrid.FindColumnByFieldName(key));
                        e.Row.Cells[iIndexZBLM].Text = "";
                    }
                }

                // 添加工作流信息
                LinkPageParam.AddString("WFID", ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_WFID"].ToString().Trim());
                // The workflow id, instance and quote id are added for each data row before the
                // base row handler runs.
                LinkPageParam.AddString("WFINST", ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_WFINST"].ToString().Trim());
                LinkPageParam.AddString("XLXSBJD_BJDID", ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJD_BJDID"].ToString().Trim());
            }

            // Called for every row type, data rows included, after the changes above.
            base.moduleGV_RowDataBound(sender, e);
        }

        protected override void BeforeAttach()
        {
            attDoc.WorkTableName = "XLXSBJD";
            // The id is placed in a literal SQL condition, not a parameter, so each single quote
            // is doubled: O'1 becomes O''1.
            attDoc.UpdCondition = string.Format(" XLXSBJD_BJDID='{0}'", CurBJDID.Replace("'", "''"));

            base.BeforeAttach();
        }

        #region 工作流方法

        /// <summary>
        /// 提交工作流时触发事件 
        /// </summary>
        /// <returns></returns>
        protected override void Master_BeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction)
        {
            // Adds nothing; only the base's checks decide CanAction.
            base.Master_BeforeAction(Sender, Action, ref CanAction);
        }

        /// <summary>
        /// 工作流执行成功之后调用
        /// </summary>
        /// <returns></returns>
        protected override void Master_wfAfterActionEvent(TWorkflow Sender, TWFAction Action, bool ActionIsDone)
        {
            // The base runs first; the updates below happen only when the action has actually
            // completed.
            base.Master_wfAfterActionEvent(Sender, Action, ActionIsDone);

            if (!ActionIsDone) return;

            string sBJDID = CurBJDID;

            SqlBuilder sql = new SqlBuilder(Sender.dbe);
            sql.Clear();
            // Reads through Sender.dbe, the same database object the updates below use. If no row
            // is found, all four values stay empty.
            sql.Add("select XLXSBJD_WPID,XLXSBJD_BJSQDH,XLXSBJD_BJJSJD,XLXSBJD_ZB from XLXSBJD where XLXSBJD_BJDID=:pBJDID");
            sql.ParamByName("pBJDID").Value = sBJDID;
            DataSet dsTemp = Sender.dbe.OpenDataSet(sql);
            string sWPID = "", sBJSQDH = "", sBJJSJD = "", sZB = "";
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                sWPID = dsTemp.Tables[0].Rows[0]["XLXSBJD_WPID"].ToString().Trim();
                sBJSQDH = dsTemp.Tables[0].Rows[0]["XLXSBJD_BJSQDH"].ToString().Trim();
                sBJJSJD = dsTemp.Tables[0].Rows[0]["XLXSBJD_BJJSJD"].ToString().Trim();
                // sWPID is the state stored in the row at this point, before UpdWFField writes
                // Sender.WPID. UpdZDQRRGH and UpdBJJSJD use this stored value, while UpdZDZDLX
                // tests Sender.WPID.
                sZB = dsTemp.Tables[0].Rows[0]["XLXSBJD_ZB"].ToString().Trim();
            }

            //读取ERP端的配置属性
            String BJU015 = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoConfirmTaskId;

            //更新自动确认人工号
            UpdZDQRRGH(Sender, Action, sBJDID, sWPID, BJU015);

            //更新报价工作流
            UpdBJJSJD(Sender, Action, sBJDID, sBJSQDH, sWPID, sBJJSJD);

            //更新工作流相关的字段
            UpdWFField(Sender, Action, sBJDID);

            //当前报价单的状态ID
            String sCurZT = TWorkflow.Utils.WFGetBZSWID(Sender.WFID, Sender.WPID);

            //生成报价批示信息表并分发（只有状态为ZZZZ才进行分发）
            InsBJPSAndDispatch(Sender, Action, sBJDID, sCurZT);

            //更新自动撞单类型
            UpdZDZDLX(Sender, Action, sBJDID, BJU015);

            //发起随内部报价申请一起的报价(ZZZZ报价才触发)
            DispXLBJSQ(Sender, sBJSQDH, sZB, sCurZT);
        }

        /// <summary>
        /// 更新报价单的ZDQRRGH字段
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Action"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sWPID"></param>
        private void UpdZDQRRGH(TWorkflow Sender, TWFAction Action, string sBJDID, string sWPID, string sZDQRWPID)
        {
            // Skips unless the configured value is non-empty, the action is 效验符合, and the value
            // contains sWPID. Contains is a substring test, and an empty sWPID passes it because
            // every string contains the empty string.
            if (sZDQRWPID.Equals("") || Action != TWFAction.效验符合 || !sZDQRWPID.Contains(sWPID)) return;

            SqlBuilder sql = new SqlBuilder(Sender.dbe);
            sql.Clear();
            // Records the current user and the current time, converted by ConvertTime, as the
            // auto-confirmation.
            sql.Add("update XLXSBJD  set XLXSBJD_ZDQRRGH=:pZDQRRGH ,XLXSBJD_ZDQRSJ=:pZDQRSJ WHERE  XLXSBJD_BJDID=:pBJDID");
            sql.ParamByName("pZDQRRGH").Value = tSession.UserId;
            sql.ParamByName("pZDQRSJ").Value = CMISproConvert.ConvertTime(DateTime.Now);
            sql.ParamByName("pBJDID").Value = sBJDID;
            Sender.dbe.ExecSQL(sql);
        }

        /// <summary>
        /// 更新报价单工作流的批示情况
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Action"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sBJJSJD"></param>
        /// <param name="sWPID"></param>
        private void UpdBJJSJD(TWorkflow Sender, TWFAction Action, string sBJDID, string sBJSQDH, string sWPID, string sBJJSJD)
        {
            // Only quotes linked to an application number get the progress log, and only when
            // CheckXSYBJSQ_SS returns true.
            if (sBJSQDH.Trim().Equals("") || !XLBJDInfo.CheckXSYBJSQ_SS()) return;

            string S_WName = Sender.GetWPName(Sender.WFID, sWPID);
            // One log line is "user time state action". An existing log "A" becomes "A\r\nB", so
            // each workflow step adds one line.
            string S_WPSJD = tSession.UserName + " " + Sender.WAend.ToString().Trim()
                             + " " + S_WName + " " + Sender.GetWFActionName(Action);
            if (!sBJJSJD.Equals("")) sBJJSJD += "\r\n";
            sBJJSJD += S_WPSJD;
            SqlBuilder sql = new SqlBuilder(Sender.dbe);
            sql.Clear();
            sql.Add(" update XLXSBJD set XLXSBJD_BJJSJD = :pJSJD where XLXSBJD_BJDID = :pBJDID ");
            sql.ParamByName("pJSJD").Value = sBJJSJD;
            sql.ParamByName("pBJDID").Value = sBJDID;
            Sender.dbe.ExecSQL(sql);
        }

        /// <summary>
        /// 将工作流需要更新的字段写入表中
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Action"></param>
        /// <param name="sBJDID"></param>
        private void UpdWFField(TWorkflow Sender, TWFAction Action, string sBJDID)
        {
            // Runs after every completed action, so the row always holds the workflow's current
            // id, instance, state, awaiter, handler and action name. The query filters and the row
            // display read these columns.
            SqlBuilder sql = new SqlBuilder(Sender.dbe);
            sql.Clear();
            sql.Add(" update XLXSBJD");
            sql.Add(" set XLXSBJD_WFID = :XLXSBJD_WFID, ");
            sql.Add("     XLXSBJD_WPID = :XLXSBJD_WPID, ");
            sql.Add("     XLXSBJD_WFAWAITER = :XLXSBJD_WFAWAITER, ");
            sql.Add("     XLXSBJD_WFHANDLER = :XLXSBJD_WFHANDLER, ");
            sql.Add("     XLXSBJD_WFINST = :XLXSBJD_WFINST, ");
            sql.Add("     XLXSBJD_ACTNAME = :XLXSBJD_ACTNAME ");
            sql.Add(" where XLXSBJD_BJDID = :XLXSBJD_BJDID ");

            sql.ParamByName("XLXSBJD_WFID").Value = Sender.WFID;
            sql.ParamByName("XLXSBJD_WFINST").Value = Sender.WFInst;
            sql.ParamByName("XLXSBJD_WPID").Value = Sender.WPID;
            sql.ParamByName("XLXSBJD_WFAWAITER").Value = Sender.Awaiter;
            sql.ParamByName("XLXSBJD_WFHANDLER").Value = Sender.Handler;
            sql.ParamByName("XLXSBJD_ACTNAME").Value = Sender.GetWFActionName(Action);
            sql.ParamByName("XLXSBJD_BJDID").Value = sBJDID;

            Sender.dbe.ExecSQL(sql);
        }

        /// <summary>
        /// 生成报价批示信息表，并分发
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Action"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sCurZT"></param>
        private void InsBJPSAndDispatch(TWorkflow Sender, TWFAction Action, string sBJDID, string sCurZT)
        {
            // Only state "ZZZZ", as returned by WFGetBZSWID, creates the review record.
            if (sCurZT != "ZZZZ") return;

            string sSend = "";
            bool sCanSend = false;
            SqlBuilder sql = new SqlBuilder(Sender.dbe);

            // InsertReviewRecord sets sSend and sCanSend by reference; the dispatch happens only
            // when sCanSend comes back true.
            XLBJD_BDOBill.InsertReviewRecord(sql, Sender.dbe, Sender, Action, sBJDID, tSession, "100860000", ref sSend, ref sCanSend);

            if (sCanSend)
            {
                XLBJD_BDOBill.DispatchtoZZZZ(sSend, tSession);
            }
        }

        /// <summary>
        /// 更新报价单自动撞单类型
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Action"></param>
        /// <param name="sBJDID"></param>
        /// <param name="sZDQRWPID"></param>
        private void UpdZDZDLX(TWorkflow Sender, TWFAction Action, string sBJDID, string sZDQRWPID)
        {
            // Same guard as UpdZDQRRGH, but it tests the workflow's new state, Sender.WPID,
            // instead of the stored one.
            if (sZDQRWPID.Equals("") || Action != TWFAction.效验符合 || !sZDQRWPID.Contains(Sender.WPID)) return;

            SqlBuilder sql = new SqlBuilder(Sender.dbe);
            sql.Clear();
            sql.Add("update XLXSBJD  set XLXSBJD_ZDZDLX=:pZDZDLX  WHERE  XLXSBJD_BJDID=:pBJDID");
            // Stores whatever GetDuplicateCheckTypes returns. The workflow parameter "自动撞单" is "N"
            // exactly when that same call returns an empty string.
            sql.ParamByName("pZDZDLX").Value = XLBJD_BDOBill.GetDuplicateCheckTypes(sBJDID);
            sql.ParamByName("pBJDID").Value = sBJDID;
            Sender.dbe.ExecSQL(sql);
        }

        /// <summary>
        /// 发起随内部报价申请一起的报价(ZZZZ报价才触发)
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="sBJSQDH"></param>
        /// <param name="sZB"></param>
        private void DispXLBJSQ(TWorkflow Sender, string sBJSQDH, string sZB, string sCurZT)
        {
            // Requires state "ZZZZ", a linked application number, and CheckXSYBJSQ_SS to be true.
            if (sCurZT != "ZZZZ" || sBJSQDH.Trim().Equals("") || !XLBJDInfo.CheckXSYBJSQ_SS()) return;
            // A ZB value of "Y" dispatches with "ZZZZ"; any other value, including empty,
            // dispatches with "0060".
            if (sZB.Equals("Y"))
                XLBJD_BDOBill.DispatchXLBJSQ(sBJSQDH, "ZZZZ", tSession);
            else
                XLBJD_BDOBill.DispatchXLBJSQ(sBJSQDH, "0060", tSession);
        }

        #endregion

        /// <summary>
        /// 处理未知函数，目前主要是报表程序获取参数的函数GETCPBJ，获取的产品报价
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Params"></param>
        /// <param name="ValueType"></param>
        /// <param name="Value"></param>
        protected override void OnReportUnknownFunction(string Name, string Params, ref string ValueType, ref string Value, TDatabase db)
        {
            // Report parameters arrive as one comma-separated string, for example "a,b,c,d,e",
            // which gives five arguments.
            string[] sArray = Params.Split(',');

            // The name is matched after trimming and upper-casing. Any other function name leaves
            // ValueType and Value unchanged.
            if (Name.Trim().ToUpper() == "GETCPBJ")
            {
                ValueType = "N";
                // Fewer than five arguments gives 0; arguments after the fifth are ignored.
                if (sArray.Length >= 5)
                {
                    Value = XLBJDUtils.GetCPBJ(sArray[0], sArray[1], sArray[2], sArray[3], sArray[4]).ToString();
                }
                else
                {
                    Value = "0";
                }
            }
        }

        #region 报价自动撞单

        /// <summary>
        /// 工作流参数值查询-参数名
        /// </summary>
        /// <param name="ParamList"></param>
        protected override void Master_wfOnGetParamName(ref List<string> ParamList)
        {
            // Adds the auto duplicate-check parameter after whatever names the base provides.
            base.Master_wfOnGetParamName(ref ParamList);
            ParamList.Add("自动撞单");
        }

        /// <summary>
        /// 工作流参数值查询
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="ParamName"></param>
        /// <param name="Value"></param>
        /// <param name="Succeess"></param>
        protected override void Master_wfOnGetParamEvent(TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess)
        {
            base.Master_wfOnGetParamEvent(Sender, ParamName, ref Value, ref Succeess);
            // Only this name is answered here; the base's answer stands for all other names.
            if (ParamName == @"自动撞单")
            {
                if (XLBJD_BDOBill.GetDuplicateCheckTypes(CurBJDID).Equals(""))
                {
                    Value = "N";
                }
                else
                {
                    Value = "Y";
                }
                Succeess = true;
            }
        }
        #endregion

        #region 判断相同序号的产品报价
        protected override bool ConfirmWFAction(TWFAction Action)
        {
            string sBJDID;
            string sInfo = "";
            // Only the 效验符合 action is checked; other actions go straight to the base.
            if (Action == TWFAction.效验符合)
            {
                sBJDID = CurBJDID;

                string sBJFLID = "";

                //判断同一报价单内，同一序号的产品报价是否都相同
                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder sql = new SqlBuilder(db);
                sql.Clear();
                sql.Add(" SELECT XLXSBJD_BJFLID FROM XLXSBJD WHERE XLXSBJD_BJDID=:pXLXSBJD_BJDID ");
                sql.ParamByName("pXLXSBJD_BJDID").Value = sBJDID;
                DataSet dsTemp = db.OpenDataSet(sql);
                if (dsTemp.Tables[0].Rows.Count > 0)
                {
                    sBJFLID = dsTemp.Tables[0].Rows[0][0].ToString().Trim();
                }

                //得到报价分类信息
                PricingCategoryInfo xxBJFL = XLBJDUtils.GetBJFLXX(sBJFLID);

                // Modes "Z" and "6" only warn about different prices; CanSubmit blocks for "Y" and
                // "5".
                if (xxBJFL.SystemProductQuoteCheck.Trim().Equals("Z") || xxBJFL.SystemProductQuoteCheck.Trim().Equals("6"))//推荐做法
                {
                    XLBJD_BDOBill.JudgeDifBJCP(sBJDID, GetOption(100860000, "BJU003"), ref sInfo, xxBJFL.SystemProductQuoteCheck.Trim());
                    if (!sInfo.Equals(""))
                    {
                        // The confirmation takes two requests. The first pass finds no answer,
                        // asks, and cancels the action. When the action is tried again, "N"
                        // cancels and "Y" lets it continue; both clear the answer so the next
                        // action asks again.
                        Confirm.Register("ask", "显示序号为" + sInfo + "的相同报价产品的报价不同，是否确认提交？");
                        Confirm.ShowBtnText = TConfirm.cBtnText.YesNo;
                        if (Confirm.GetValue("ask").Trim().Equals(""))
                        {
                            Confirm.Ask("ask");
                            return false;
                        }
                        if (Confirm.GetValue("ask").Trim().Equals("N"))
                        {
                            Confirm.Clear();
                            return false;
                        }
                        if (Confirm.GetValue("ask").Trim().Equals("Y"))
                        {
                            Confirm.Clear();
                        }
                    }
                }
            }

            return base.ConfirmWFAction(Action);
        }
        #endregion

        #region 缓存工具类

        /// <summary>
        /// 取得需按报价分类隐藏内容的列表字段（按当前用户缓存，30分钟过期）
        /// </summary>
        /// <returns>Key=列表字段名，Value=需隐藏内容的报价分类列表(逗号分隔)</returns>
        private Dictionary<string, string> GetZBLMBJFL()
        {
            // The key includes the user id because the result depends on the user's roles.
            string strUserID = tSession.UserId;
            string strCacheKey = "XLBJDList_ZBLM_" + strUserID;
            Dictionary<string, string> dic = HttpRuntime.Cache[strCacheKey] as Dictionary<string, string>;
            if (dic == null)
            {
                dic = LoadZBLMBJFLFromDB();
                // The absolute 30-minute expiry means role or setting changes show up only after
                // it ends. An empty dictionary is cached as well, so a user with nothing hidden
                // does not query again.
                HttpRuntime.Cache.Insert(strCacheKey, dic, null,
                    DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return dic;
        }

        /// <summary>
        /// 从数据库加载需按报价分类隐藏内容的列表字段（GetZBLMBJFL的缓存未命中时调用）
        /// </summary>
        /// <returns>Key=列表字段名，Value=需隐藏内容的报价分类列表(逗号分隔)</returns>
        private Dictionary<string, string> LoadZBLMBJFLFromDB()
        {
            #region 获取当前用户的权限
            Dictionary<string, string> dicZBLMBJFL = new Dictionary<string, string>();
            // The user's person record supplies RYID, which the role checks below use.
            TYGXX xxryz = TRYXX.GetRYXXByGH(tSession.UserId);

            string XJYRoleID = string.Empty;//线缆销售报价 询价员
            string SJYRoleID = string.Empty;//线缆销售报价 审价员
            string HJYRoleID = string.Empty;//线缆销售报价 核价员
            // The three role ids come from the module configuration; one that is not set stays
            // empty.
            QuoteSettings ZYPZ = XLBJDUtils.GetQuoteConfigByMdId(100860000);
            if (!string.IsNullOrEmpty(ZYPZ.ChildApproverRoleId)) XJYRoleID = ZYPZ.ChildApproverRoleId;
            if (!string.IsNullOrEmpty(ZYPZ.ParentApproverRoleId)) SJYRoleID = ZYPZ.ParentApproverRoleId;
            if (!string.IsNullOrEmpty(ZYPZ.SameLevelApproverRoleId)) HJYRoleID = ZYPZ.SameLevelApproverRoleId;

            //栏目与列表字段的对照情况
            Dictionary<string, string> dicZD = new Dictionary<string, string>();
            #region 栏目与列表字段的对照情况
            // txtBZ, mapped to XLXSBJD_BZ, is the only entry, so that column is the only one this
            // mapping can blank.
            dicZD.Add("txtBZ", "XLXSBJD_BZ");
            #endregion

            //获取用户角色对应的报价分类栏目隐藏设置
            #region 获取用户角色对应的报价分类
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            // Each flag is true when USERROLE links the person to that role.
            bool blJYZRole = HasUserRole(db, xxryz.RYID, XJYRoleID);
            bool blSJRole = HasUserRole(db, xxryz.RYID, SJYRoleID);
            bool blHJRole = HasUserRole(db, xxryz.RYID, HJYRoleID);

            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            sql.Add("select distinct XLXSBJFLJSLM_BJFLID,XLXSBJFLJSLM_LMID from XLXSBJFLJSLM where XLXSBJFLJSLM_YCBZ='Y' and XLXSBJFLJSLM_LMLX='W'   ");
            // The "1<>1" seed lets each role add an OR term. With only the second role the SQL
            // becomes "and ( 1<>1 or XLXSBJFLJSLM_JSLX='S' )". A user with none of the roles gets
            // the 'Q' rows instead.
            if (blJYZRole || blSJRole || blHJRole)
            {
                sql.Add(" and ( 1<>1 ");
                if (blJYZRole) sql.Add(" or XLXSBJFLJSLM_JSLX='X' ");
                if (blSJRole) sql.Add("  or XLXSBJFLJSLM_JSLX='S' ");
                if (blHJRole) sql.Add("  or XLXSBJFLJSLM_JSLX='H' ");
                sql.Add(" ) ");
            }
            else
            {
                sql.Add(" and  XLXSBJFLJSLM_JSLX='Q' ");
            }
            DataSet ds = db.OpenDataSet(sql);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string sBJFLID = ds.Tables[0].Rows[i]["XLXSBJFLJSLM_BJFLID"].ToString().Trim();
                string sLMID = ds.Tables[0].Rows[i]["XLXSBJFLJSLM_LMID"].ToString().Trim();
                // Rows whose column id has no mapping are skipped. Several categories for one
                // column are joined with commas, so "A01" plus "B02" becomes "A01,B02".
                if (dicZD.ContainsKey(sLMID))
                {
                    sLMID = dicZD[sLMID];
                    if (!dicZBLMBJFL.ContainsKey(sLMID))
                        dicZBLMBJFL.Add(sLMID, sBJFLID);
                    else
                        dicZBLMBJFL[sLMID] += "," + sBJFLID;
                }
            }
            #endregion
            #endregion
            return dicZBLMBJFL;
        }

        /// <summary>
        /// 判断用户是否拥有指定角色
        /// </summary>
        private static bool HasUserRole(TDatabase db, string sRYID, string sRoleID)
        {
            SqlBuilder sql = new SqlBuilder(db);
            // True when at least one USERROLE row matches the person and the role condition built
            // by GetWhereEqual.
            sql.Add(" select 1 from USERROLE where URUSERID=:pRYID and " + CMISproDataBase.GetWhereEqual("URROLEID", sRoleID));
            sql.ParamByName("pRYID").Value = sRYID;
            return db.OpenDataSet(sql).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 选项类附加信息的输入方式及可选范围
        /// </summary>
        private class ZFOption
        {
            /// <summary>
            /// sSRFS "B" makes GetZFSelectedEx show one "code|name"; any other mode joins all
            /// matching names. listCode and listName are parallel: index j of each describes the
            /// same option.
            /// </summary>
            public string sSRFS = "";
            public List<string> listCode = new List<string>();
            public List<string> listName = new List<string>();
        }

        /// <summary>
        /// 附加信息列的名称与对应字段
        /// </summary>
        private class ZDColumn
        {
            /// <summary>
            /// sMC becomes the column header and sDYZD names the grid field it is set on.
            /// </summary>
            public string sMC = "";
            public string sDYZD = "";
        }

        /// <summary>
        /// 附加信息配置缓存对象
        /// </summary>
        private class FJXXConfig
        {
            /// <summary>
            /// One shared instance through the static cache; the code here only reads these members
            /// after LoadFJXXConfigFromDB fills them.
            /// </summary>
            public Dictionary<string, string> dicXSBZ = new Dictionary<string, string>();       // 显示标志：dic[对应字段] = 逗号分隔的WPID
            public Dictionary<string, string> dicSYBJFL = new Dictionary<string, string>();      // 适应报价分类：dic[对应字段] = 逗号分隔的BJFLID
            public List<ZDColumn> listZDColumn = new List<ZDColumn>();                               // 重命名字段列表
            public string sFJXXSZ = "";  // 选项类字段列表(逗号分隔)
        }


        /// <summary>
        /// 取得附加信息显示配置（缓存30分钟过期）
        /// </summary>
        private static FJXXConfig GetFJXXConfig()
        {
            // Shared by all users. On a miss the configuration is loaded and inserted with a
            // 30-minute absolute expiry, and Insert replaces any entry already stored under the
            // key.
            FJXXConfig cfg = System.Web.HttpRuntime.Cache[S_FJXX_CONFIG_CACHE_KEY] as FJXXConfig;
            if (cfg == null)
            {
                cfg = LoadFJXXConfigFromDB();
                System.Web.HttpRuntime.Cache.Insert(S_FJXX_CONFIG_CACHE_KEY, cfg, null,
                    DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return cfg;
        }

        /// <summary>
        /// 从数据库加载附加信息显示配置
        /// </summary>
        private static FJXXConfig LoadFJXXConfigFromDB()
        {
            FJXXConfig cfg = new FJXXConfig();

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            #region 取得附加信息设置
            sql.Clear();
            // Option-type fields are those with a non-blank option SQL, an input mode other than
            // 'A', and list display 'Y'. Each field is added with a trailing comma, for example
            // "KZZF01,KZZF03,".
            sql.Add("select XLXSBJKZXXSZ_MJSQL, XLXSBJKZXXSZ_SRFS,XLXSBJKZXXSZ_DYZD from XLXSBJKZXXSZ ");
            sql.Add("where 1=1 ");
            sql.Add("  and  rtrim(convert(varchar(4000),isnull(XLXSBJKZXXSZ_MJSQL ,' ')))||' ' <> ' ' and  isnull(XLXSBJKZXXSZ_SRFS,' ') <> 'A' ");
            sql.Add("  and isnull(XLXSBJKZXXSZ_LBXS,'N') = 'Y'");
            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    cfg.sFJXXSZ += ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim() + ",";
                }
            }

            #region 取得详细报价中附加信息的显示标志
            sql.Clear();
            sql.Add(" select XLXSBJKZXXSZ_XSBZ,XLXSBJKZXXSZ_DYZD from XLXSBJKZXXSZ ");
            sql.Add(" where 1=1 ");
            sql.Add(" and isnull(XLXSBJKZXXSZ_XSBZ,' ') <> ' '");
            sql.Add(" and isnull(XLXSBJKZXXSZ_LBXS,'N') = 'Y'");
            ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string sXSBZ = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_XSBZ"].ToString().Trim();
                    string sDYZD = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                    // If a field has several rows, the first one read is kept.
                    if (!cfg.dicXSBZ.ContainsKey(sDYZD)) cfg.dicXSBZ.Add(sDYZD, sXSBZ);
                }
            }
            #endregion
            #region 取得可选择的报价分类信息
            sql.Clear();
            sql.Add(" select XLXSBJKZXXSZ_SYBJFLID,XLXSBJKZXXSZ_DYZD from XLXSBJKZXXSZ ");
            sql.Add(" where 1=1 ");
            sql.Add(" and isnull(XLXSBJKZXXSZ_SYBJFLID,' ') <> ' '");
            sql.Add(" and isnull(XLXSBJKZXXSZ_LBXS,'N') = 'Y'");
            ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string sBJFLID = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SYBJFLID"].ToString().Trim();
                    string sDYZD = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                    if (!cfg.dicSYBJFL.ContainsKey(sDYZD)) cfg.dicSYBJFL.Add(sDYZD, sBJFLID);
                }
            }
            #endregion
            #region 字段重命名
            sql.Clear();
            // Every field with list display 'Y' is included, ordered by XLXSBJKZXXSZ_BH, and
            // SetFJXX relabels them in that order.
            sql.Add("select XLXSBJKZXXSZ_MC, XLXSBJKZXXSZ_DYZD from XLXSBJKZXXSZ where isnull(XLXSBJKZXXSZ_LBXS,'N') = 'Y' order by XLXSBJKZXXSZ_BH");
            ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ZDColumn xx = new ZDColumn();
                    xx.sMC = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim();
                    xx.sDYZD = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                    cfg.listZDColumn.Add(xx);
                }
            }
            #endregion

            #endregion
            return cfg;
        }


        /// <summary>
        /// 设置附加信息列的显示内容（配置已缓存，行级仅做标志匹配+字典翻译）
        /// </summary>
        private void SetExtColumnsVisible(GridViewRow row, string sPrefix, int iCount, bool bZFSelected, FJXXConfig cfgFJXX, string sWPID, string sBJFLID)
        {
            // The "01" column is located and the rest are taken as consecutive: for prefix KZZF
            // with KZZF01 at index 20, KZZF03 is at 20 + 3 - 1 = 22. With no "01" column the whole
            // prefix is skipped.
            int iStart = ContentGrid.Columns.IndexOf(ContentGrid.FindColumnByFieldName(sPrefix + "01"));
            if (iStart < 0) return;
            for (int i = 1; i <= iCount; i++)
            {
                string sCode = sPrefix + i.ToString().PadLeft(2, '0');
                int iIdx = iStart + i - 1;
                // A computed index past the row's last cell is skipped instead of indexing out of
                // range.
                if (iIdx >= row.Cells.Count) continue;
                // 只有选项类字段(sFJXXSZ列表内)才转文本，其余字段保持原值显示
                if (bZFSelected)
                {
                    ZFOption opt;
                    // sFJXXSZ already ends with a comma, so only a leading one is added:
                    // ",KZZF01,KZZF03," contains ",KZZF03,". GetZFOptions is called only for
                    // fields on this list.
                    if (("," + cfgFJXX.sFJXXSZ).Contains("," + sCode + ",")
                        && GetZFOptions(cfgFJXX).TryGetValue(sCode, out opt))
                        row.Cells[iIdx].Text = GetZFSelectedEx(opt, row.Cells[iIdx].Text.Trim());//选项类字段
                }
                //报价附加信息栏位限制使用工作流状态
                if (cfgFJXX.dicXSBZ.ContainsKey(sCode))
                {
                    // State restriction: with an allowed list "10,20", a row in state "30" has
                    // this cell emptied.
                    string sWPIDs = "," + cfgFJXX.dicXSBZ[sCode] + ",";
                    if (!sWPIDs.Contains("," + sWPID + ","))
                    {
                        row.Cells[iIdx].Text = "";
                    }
                }
                //报价附加信息栏位限制使用报价分类
                if (cfgFJXX.dicSYBJFL.ContainsKey(sCode))
                {
                    // Category restriction works the same way on the bare category id. It runs
                    // after the option translation, so a cell it blanks stays blank.
                    string sBJFLIDs = "," + cfgFJXX.dicSYBJFL[sCode] + ",";
                    if (!sBJFLIDs.Contains("," + sBJFLID + ","))
                    {
                        row.Cells[iIdx].Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// 设置附加信息的列标题（配置取自GetFJXXConfig()的缓存）
        /// </summary>
        private void SetFJXX()
        {
            List<ZDColumn> ls = GetFJXXConfig().listZDColumn;
            for (int i = 0; i < ls.Count; i++)
            {
                // Each configured field is made visible and given its configured header, on every
                // request.
                ContentGrid.FindColumnByFieldName(ls[i].sDYZD).Visible = true;
                ContentGrid.FindColumnByFieldName(ls[i].sDYZD).HeaderText = ls[i].sMC;
            }
        }

        /// <summary>
        /// 取得选项类字段的范围信息（页面内缓存）
        /// </summary>
        private Dictionary<string, ZFOption> GetZFOptions(FJXXConfig cfgFJXX)
        {
            // The cache lives in a page instance field, so the option lists are read once per
            // request, on the first option cell. The shared FJXXConfig is not rebuilt here.
            if (dicZFOptionCache != null) return dicZFOptionCache;
            dicZFOptionCache = new Dictionary<string, ZFOption>();
            #region GetZFOptions本体
            string sFJXXSZ = cfgFJXX.sFJXXSZ;
            // With no option-type fields, the empty dictionary is kept for the rest of the
            // request.
            if (sFJXXSZ.TrimEnd(',').Equals("")) return dicZFOptionCache;
            string[] aryFJCol = sFJXXSZ.TrimEnd(',').Split(',');
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            sql.Add("select XLXSBJKZXXSZ_MJSQL, XLXSBJKZXXSZ_SRFS, XLXSBJKZXXSZ_DYZD from XLXSBJKZXXSZ ");
            sql.Add("where 1=1 ");
            string sParam = "";
            // One placeholder per field: three fields give ":pZDM0,:pZDM1,:pZDM2", and each is
            // filled by the loop that follows.
            for (int i = 0; i < aryFJCol.Length; i++)
            {
                if (i > 0) sParam += ",";
                sParam += ":pZDM" + i.ToString();
            }
            sql.Add(" and XLXSBJKZXXSZ_DYZD in (" + sParam + ") ");
            sql.Add("  and  rtrim(convert(varchar(4000),isnull(XLXSBJKZXXSZ_MJSQL ,' ')))||' ' <> ' ' and  isnull(XLXSBJKZXXSZ_SRFS,' ') <> 'A' ");
            for (int i = 0; i < aryFJCol.Length; i++)
                sql.ParamByName("pZDM" + i.ToString()).Value = aryFJCol[i].Trim();
            DataSet ds = db.OpenDataSet(sql);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                ZFOption xxZF = new ZFOption();
                xxZF.sSRFS = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim();
                string sZD = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                string sMJSQL = ds.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim();
                sql.Clear();
                // The stored option SQL is run as written. Its first column is taken as the code
                // and its second as the name.
                sql.Add(sMJSQL);
                DataSet dsDM = db.OpenDataSet(sql);
                for (int j = 0; j < dsDM.Tables[0].Rows.Count; j++)
                {
                    xxZF.listCode.Add(dsDM.Tables[0].Rows[j][0].ToString().Trim());
                    xxZF.listName.Add(dsDM.Tables[0].Rows[j][1].ToString().Trim());
                }
                // The first row returned for a field wins.
                if (!dicZFOptionCache.ContainsKey(sZD))
                    dicZFOptionCache.Add(sZD, xxZF);
            }
            return dicZFOptionCache;
            #endregion
        }


        /// <summary>
        /// 取得当前选择选项显示内容（单选:编码|名称,多选:逗号拼接名称）
        /// </summary>
        private string GetZFSelectedEx(ZFOption opt, string sValue)
        {
            // Commas are wrapped around the value so each code matches only whole items. For "2,5"
            // with codes [1,2,5] and names [x,y,z], mode "B" gives "2|y" and any other mode gives
            // "y,z".
            string sRemarkString = "," + sValue.Trim() + ",";
            string sTemp = "";
            if (opt.sSRFS.Equals("B"))
            {
                for (int j = 0; j < opt.listCode.Count; j++)
                {
                    if (sRemarkString.Contains("," + opt.listCode[j] + ","))
                    {
                        sTemp = opt.listCode[j] + "|" + opt.listName[j];
                        break;
                    }
                }
            }
            else
            {
                // Names come out in option-list order, not value order. If no code matches, the
                // result is empty and the cell is cleared.
                for (int j = 0; j < opt.listCode.Count; j++)
                {
                    if (sRemarkString.Contains("," + opt.listCode[j] + ","))
                        sTemp += opt.listName[j] + ",";
                }
                sTemp = sTemp.TrimEnd(',');
            }
            return sTemp;
        }

        #endregion

        #region 查询本体

        /// <summary>
        /// 取得查询SQL
        /// </summary>
        private string GetQuerySql()
        {
            #region 基本查询
            // The "id|name" pairs built by these CASE expressions are what RowDataBound splits.
            // With no joined category row, the raw category id is returned.
            string sSql = " select XLXSBJD_BJDID, "
                    + " case when isnull(XLXSBJFL_BJFLID,' ')=' ' then XLXSBJD_BJFLID else rtrim(XLXSBJD_BJFLID)||'|'||XLXSBJFL_BJFLMC end as XLXSBJD_BJFLID, "//报价分类
                    + " case isnull(XLXSBJD_JGBID,' ') when ' ' then ' ' else rtrim(XLXSBJD_JGBID)||'|'||XLXSJGB_JGBMC end as XSJGB,"//价格本
                    + " XLXSBJD_TJ,XLXSBJD_LJ,XLXSBJD_CLHQJGBID,";              // 价格配置价格本信息是無法從TABLE中抓取,故需特別處理
            #endregion 

            #region 设置销货单位
            // When XSCBXKHID is true, the sales unit shows the customer and falls back to the
            // company when no customer id is set; otherwise it shows only the company.
            if (XSCBXKHID())
            {
                sSql += " case isnull(XLXSBJD_KHID,' ') when ' ' then rtrim(XLXSBJD_SYDWID)||'|'||GS_GSMC else rtrim(XLXSBJD_KHID)||'|'||KH_MC end as XHDW,";
            }
            else
            {
                sSql += " case isnull(XLXSBJD_SYDWID,' ') when ' ' then ' ' else rtrim(XLXSBJD_SYDWID)||'|'||GS_GSMC end as XHDW,";
            }
            #endregion

            #region 查询字段
            sSql += " case isnull(XLXSBJD_XSBMID,' ') when ' ' then ' ' else rtrim(XLXSBJD_XSBMID)||'|'||BM_MC end as XSBM,"//销售部门
                    + "XLXSBJD_FKSM, "
                    + " case isnull(XLXSBJD_XSQYID,' ') when ' ' then ' ' else rtrim(XLXSBJD_XSQYID)||'|'||XSQY_XSQYMC end as XSQY,"//销售区域
                    + " XLXSBJD_TXY, XLXSBJD_KH, XLXSBJD_KHLXR, XLXSBJD_LXDH, XLXSBJD_CZ, XLXSBJD_XMMC, XLXSBJD_XXDZ, XLXSBJD_BZ,XLXSBJD_ZJE,XLXSBJD_LRL, "
                    + " XLXSBJD_BJRQ, XLXSBJD_XSJLMC,XLXSBJD_CZJSXY,XLXSBJD_KHDH,XLXSBJD_LRL,XLXSBJD_ZDXJJCL,XLXSBJD_SQR, "
                    + " XLXSBJD_FKQXNR,XLXSBJD_FKRQ,"
                    + " case when isnull(XLXSBJD_ZDQRRGH,' ')<>' ' then 'Y' else 'N' end as ZDFXYQR,"//自动撞单询单统一反馈
                    + " case isnull(XLXSBJD_ZBZT,' ') when 'Y' then '全部中标' when 'P' then '部分中标' when 'N' then '未中标' when 'F' then '废标' when 'Q' then '弃标' else ' ' end as FKJG, "   // 反馈结果
                    + "   XLXSBJKZXX_KZSZ01 as KZSZ01, XLXSBJKZXX_KZSZ02 as KZSZ02, XLXSBJKZXX_KZSZ03 as KZSZ03, XLXSBJKZXX_KZSZ04 as KZSZ04, XLXSBJKZXX_KZSZ05 as KZSZ05, " //数字类字段
                    + "   XLXSBJKZXX_KZZF01 as KZZF01, XLXSBJKZXX_KZZF02 as KZZF02, XLXSBJKZXX_KZZF03 as KZZF03, XLXSBJKZXX_KZZF04 as KZZF04, XLXSBJKZXX_KZZF05 as KZZF05, " //字符类字段
                    + "   XLXSBJKZXX_KZZF06 as KZZF06, XLXSBJKZXX_KZZF07 as KZZF07, XLXSBJKZXX_KZZF08 as KZZF08, XLXSBJKZXX_KZZF09 as KZZF09, XLXSBJKZXX_KZZF10 as KZZF10, " //字符类字段
                    + "   XLXSBJKZXX_KZRQ01 as KZRQ01, XLXSBJKZXX_KZRQ02 as KZRQ02, XLXSBJKZXX_KZRQ03 as KZRQ03, XLXSBJKZXX_KZRQ04 as KZRQ04, XLXSBJKZXX_KZRQ05 as KZRQ05, " //日期类字段
                    + "   XLXSBJKZXX_KZWB01 as KZWB01, XLXSBJKZXX_KZWB02 as KZWB02, XLXSBJKZXX_KZWB03 as KZWB03, XLXSBJKZXX_KZWB04 as KZWB04, XLXSBJKZXX_KZWB05 as KZWB05, " //附件类字段
                    + " XLXSBJD_DOCGRPID,XLXSBJD_FJS,"//附加信息的附件字段
                    + " XLXSBJD_WHR, XLXSBJD_WHRID, XLXSBJD_WHSJ, XLXSBJD_WFID, XLXSBJD_WFINST, XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME ";//工作流信息
            #endregion
            #region 表
            // Left joins keep quotes that have no matching extension, company, department,
            // category, region, customer or price book row.
            sSql += " from XLXSBJD "
                    //以前程序这些表用的都是left join ,保持不变
                    + " left join XLXSBJKZXX on XLXSBJKZXX_BJDID = XLXSBJD_BJDID "
                    + " left join GS on GS_SYDWID=XLXSBJD_SYDWID"
                    + " left join BM on BM_BMID=XLXSBJD_XSBMID"
                    + " left join XLXSBJFL on XLXSBJD_BJFLID=XLXSBJFL_BJFLID"
                    + " left join XSQY on XSQY_XSQYID=XLXSBJD_XSQYID"
                    + " left join KH on KH_KHID=XLXSBJD_KHID"
                    //1.6.6改版后的报价价格本相关信息
                    + " left join XLXSJGB on XLXSJGB_JGBID=XLXSBJD_JGBID and XLXSJGB_MXBH in ('JGB','JGE') where 1=1 ";
            #endregion

            #region 普通 where 条件
            // Only quotes with a blank business type are listed.
            sSql += " and isnull(XLXSBJD_YWLX,' ') = ' ' ";
            //工作流的SQL
            switch (CurQueryEntity.FieldByName("SW").Value.Trim())
            {
                // "W" limits the list to quotes that GetWhereAgent's condition marks as waiting on
                // the current user.
                case "W":
                    sSql += "\r\n and " + _curWorkFlow.GetWhereAgent("XLXSBJ_BJD", tSession.UserId, "XLXSBJD_WFAWAITER", "XLXSBJD_WFID", "XLXSBJD_WPID");
                    break;
                case "H"://已处理
                    // "H" matches the user id as a whole item in the handler list, for example
                    // "%,U01,%".
                    sSql += "\r\n and XLXSBJD_WFHANDLER LIKE :XLXSBJD_WFHANDLER ";
                    entity.Param.Add("XLXSBJD_WFHANDLER", @"%," + tSession.UserId + ",%");
                    break;
                // "A", or any other value, adds no workflow filter.
                case "A":
                default:
                    break;
            }

            // The awaiter filter uses the same whole-item pattern as the handler filter.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("WFAWAITER").Value.Trim()))
            {
                sSql += " \r\n and XLXSBJD_WFAWAITER like :pWFAWITER  ";//待处理人
                entity.Param.Add("pWFAWITER", string.Format("%,{0},%", CurQueryEntity.FieldByName("WFAWAITER").Value.Trim()));//待处理人
            }

            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("STATE").Value.Trim()))
            {
                sSql += "\r\n and " + CMISproDataBase.GetWhereEqual("XLXSBJD_WPID", CurQueryEntity.FieldByName("STATE").Value.Trim());
            }

            if (!CurQueryEntity.FieldByName("XHDW").Value.Trim().Equals(""))
            {
                sSql += "\r\n and (GS_GSMC like :pXHDW or KH_MC like :pXHDW) ";
                entity.Param.Add("pXHDW", @"%" + CurQueryEntity.FieldByName("XHDW").Value.Trim() + @"%");
            }

            if (!CurQueryEntity.FieldByName("XSBM").Value.Trim().Equals(""))
            {
                sSql += "\r\n and " + CMISproDataBase.GetWhereEqual("XLXSBJD_XSBMID", CurQueryEntity.FieldByName("XSBM").Value.Trim());
            }

            // When option HJU006 is set, rows must match it through GetWhereEqual or have a blank
            // sales department.
            string sXSBMList = GetOption(100860000, "HJU006").Trim();
            if (!string.IsNullOrEmpty(sXSBMList))
            {
                sSql += " and (" + CMISproDataBase.GetWhereEqual("XLXSBJD_XSBMID", sXSBMList);
                sSql += @"      or isnull(XLXSBJD_XSBMID, ' ') = ' ')";
            }

            if (!CurQueryEntity.FieldByName("TXY").Value.Trim().Equals(""))
            {
                sSql += "\r\n and (XLXSBJD_TXY = :pTXY) ";
                entity.Param.Add("pTXY", CurQueryEntity.FieldByName("TXY").Value.Trim());
            }

            if (!CurQueryEntity.FieldByName("KH").Value.Trim().Equals(""))
            {
                sSql += "\r\n and (XLXSBJD_KH like :pKH) ";
                entity.Param.Add("pKH", @"%" + CurQueryEntity.FieldByName("KH").Value.Trim() + @"%");
            }

            if (!CurQueryEntity.FieldByName("SQRGH").Value.Trim().Equals(""))
            {
                sSql += " and " + CMISproDataBase.GetWhereEqual("XLXSBJD_SQRGH", CurQueryEntity.FieldByName("SQRGH").Value.Trim());
            }

            if (!CurQueryEntity.FieldByName("XM").Value.Trim().Equals(""))
            {
                sSql += "\r\n and " + CMISproDataBase.GetWhereLike("XLXSBJD_XMMC", CurQueryEntity.FieldByName("XM").Value.Trim());
            }
            if (!CurQueryEntity.FieldByName("BJDID").Value.Trim().Equals(""))
            {
                sSql += "\r\n and XLXSBJD_BJDID like :pBJDID ";
                entity.Param.Add("pBJDID", "%" + CurQueryEntity.FieldByName("BJDID").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("BJFLID").Value.Trim().Equals(""))
            {
                sSql += "\r\n and XLXSBJD_BJFLID = :pBJFLID ";
                entity.Param.Add("pBJFLID", CurQueryEntity.FieldByName("BJFLID").Value.Trim());
            }
            if (!CurQueryEntity.FieldByName("BJBZ").Value.Trim().Equals(""))
            {
                sSql += "\r\n and XLXSBJD_BZ like :pBJBZ ";
                entity.Param.Add("pBJBZ", @"%" + CurQueryEntity.FieldByName("BJBZ").Value.Trim() + "%");
            }
            if (!CurQueryEntity.FieldByName("KHDH").Value.Trim().Equals(""))
            {
                sSql += "\r\n and XLXSBJD_KHDH like :pKHDH ";
                entity.Param.Add("pKHDH", @"%" + CurQueryEntity.FieldByName("KHDH").Value.Trim() + "%");
            }
            // Empty or "0" means no lower bound. "1000" adds XLXSBJD_ZJE >= 1000, and StrToFloat's
            // default of 0 is used if the text does not convert.
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJZJES").Value.Trim()) && !CurQueryEntity.FieldByName("BJZJES").Value.Trim().Equals(@"0"))
            {
                sSql += "\r\n and XLXSBJD_ZJE >=:pBJZJES ";
                entity.Param.Add("pBJZJES", CMISproConvert.StrToFloat(CurQueryEntity.FieldByName("BJZJES").Value.Trim(), 0));
            }
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("BJZJEZ").Value.Trim()) && !CurQueryEntity.FieldByName("BJZJEZ").Value.Trim().Equals(@"0"))
            {
                sSql += "\r\n and XLXSBJD_ZJE <=:pBJZJEZ ";
                entity.Param.Add("pBJZJEZ", CMISproConvert.StrToFloat(CurQueryEntity.FieldByName("BJZJEZ").Value.Trim(), 0));
            }

            // Option BJU012 limits categories in the same way, again keeping rows with a blank
            // category.
            string sBJFLList = GetOption(100860000, "BJU012").Trim();
            if (!string.IsNullOrEmpty(sBJFLList))
            {
                sSql += " and (" + CMISproDataBase.GetWhereEqual("XLXSBJD_BJFLID", sBJFLList);
                sSql += @"      or isnull(XLXSBJD_BJFLID, ' ') = ' ')";
            }

            // These flags filter only when their value reads "TRUE", in any case.
            if (CurQueryEntity.FieldByName("ZDFXYQR").Value.ToUpper().Trim().Equals("TRUE"))
            {
                sSql += " and isnull(XLXSBJD_ZDQRRGH,' ')<>' ' ";
            }

            if (CurQueryEntity.FieldByName("JCFZCS").Value.ToUpper().Trim().Equals("TRUE"))
            {
                sSql += " and isnull(XLXSBJD_FZBZ,'N') ='Y' ";
            }
            //反馈结果
            if (!string.IsNullOrEmpty(CurQueryEntity.FieldByName("FKJG").Value.Trim()))
            {
                sSql += "\r\n and " + CMISproDataBase.GetWhereEqual("XLXSBJD_ZBZT", CurQueryEntity.FieldByName("FKJG").Value.Trim());
            }
            #endregion
            #region 日期
            // Each date range is added as the text GetTimeConditionSQL returns for the start and
            // end values.
            sSql += CMISproDataBase.GetTimeConditionSQL("XLXSBJD_BJRQ", CurQueryEntity.FieldByName("BJRQS").Value.ToString().Trim(), CurQueryEntity.FieldByName("BJRQZ").Value.ToString().Trim(),
                                         DateTimeType.Date, DateTimeType.Date);
            sSql += CMISproDataBase.GetTimeConditionSQL("XLXSBJD_WHSJ", CurQueryEntity.FieldByName("WHSJS").Value.ToString().Trim(), CurQueryEntity.FieldByName("WHSJZ").Value.ToString().Trim(),
                                        DateTimeType.DateTime, DateTimeType.DateTime);
            sSql += CMISproDataBase.GetTimeConditionSQL("XLXSBJD_FKRQ", CurQueryEntity.FieldByName("FKRQS").Value.ToString().Trim(), CurQueryEntity.FieldByName("FKRQZ").Value.ToString().Trim(),
                                        DateTimeType.Date, DateTimeType.Date);
            #endregion
            #region 附加信息处于查询
            // Numeric extension fields 1 to 5 filter for equality; empty or "0" means no filter,
            // and a null field compares as 0.
            for (int i = 1; i <= 5; i++)
            {
                string sPX = i.ToString().PadLeft(2, '0');
                string sConName = "KZSZ" + sPX;
                string sValue = CurQueryEntity.FieldByName(sConName).Value.ToString().Trim();
                if (!string.IsNullOrEmpty(sValue) && sValue != "0")
                {
                    string sParamName = "pKZSZ" + sPX;
                    sSql += string.Format(" and isnull(XLXSBJKZXX_KZSZ{0},0) = :{1} ", sPX, sParamName);
                    entity.Param.Add(sParamName, CMISproConvert.StrToFloat(sValue));
                }
            }
            // Fields named KZZF<nn>1 are substring searches on character extension fields 1 to 10.
            for (int i = 1; i <= 10; i++)
            {
                string sPX = i.ToString().PadLeft(2, '0');
                string sConName = "KZZF" + sPX + "1";
                string sValue = CurQueryEntity.FieldByName(sConName).Value.ToString().Trim();
                if (!string.IsNullOrEmpty(sValue))
                {
                    string sParamName = "p" + sConName;
                    sSql += string.Format(" and isnull(XLXSBJKZXX_KZZF{0},' ') like :{1} ", sPX, sParamName);
                    entity.Param.Add(sParamName, "%" + sValue + "%");
                }
            }
            // Fields named KZZF<nn>2 match one whole item of a comma-separated value: "B" matches
            // ",A,B," but not ",AB,".
            for (int i = 1; i <= 10; i++)
            {
                string sPX = i.ToString().PadLeft(2, '0');
                string sConName = "KZZF" + sPX + "2";
                string sValue = CurQueryEntity.FieldByName(sConName).Value.ToString().Trim();
                if (!string.IsNullOrEmpty(sValue))
                {
                    string sParamName = "p" + sConName;
                    sSql += string.Format(" and ','||Rtrim(isnull(XLXSBJKZXX_KZZF{0},' '))||','  like :{1} ", sPX, sParamName);
                    entity.Param.Add(sParamName, "%," + sValue + ",%");
                }
            }
            for (int i = 1; i <= 5; i++)
            {
                string sPX = i.ToString().PadLeft(2, '0');
                string sConName = "KZWB" + sPX;
                string sValue = CurQueryEntity.FieldByName(sConName).Value.ToString().Trim();
                if (!string.IsNullOrEmpty(sValue))
                {
                    string sParamName = "pKZWB" + sPX;
                    sSql += string.Format(" and isnull(XLXSBJKZXX_KZWB{0},' ') like :{1} ", sPX, sParamName);
                    entity.Param.Add(sParamName, "%" + sValue + "%");
                }
            }
            // Each date extension field takes its range from the query fields ending in S and Z.
            for (int i = 1; i <= 5; i++)
            {
                string sPX = i.ToString().PadLeft(2, '0');
                string sConName = "KZRQ" + sPX;
                sSql += CMISproDataBase.GetTimeConditionSQL("XLXSBJKZXX_KZRQ" + sPX, CurQueryEntity.FieldByName(sConName + "S").Value.Trim(),
                    CurQueryEntity.FieldByName(sConName + "Z").Value.Trim(), DateTimeType.Date, DateTimeType.Date);
            }
            #endregion
            #region 报价排序方式

            // The order-by text is appended last, after every WHERE condition.
            switch (CurQueryEntity.FieldByName("PXFS").Value.Trim())
            {
                case PXFS_BJD_DESC:
                    sSql += " order by XLXSBJD_BJDID desc ";
                    break;
                case PXFS_BJD_ASC:
                    sSql += " order by XLXSBJD_BJDID ";
                    break;
                case PXFS_BJRQ_DESC:
                    sSql += " order by XLXSBJD_BJRQ DESC, XLXSBJD_BJDID DESC ";
                    break;
                case PXFS_BJRQ_ASC:
                default:
                    sSql += " order by XLXSBJD_BJRQ, XLXSBJD_BJDID ";
                    break;
            }
            #endregion

            return sSql;
        }

        private void RebindGrid()
        {
            // Every rebind rebuilds the SQL, so the grid always reflects the current query
            // conditions.
            entity.EntityTable.QuerySelSql = GetQuerySql();
            entity.GridDataBind(ContentGrid, tSession);
        }

        /// <summary>
        /// 按栏位名查找GridView列下标的用法
        /// </summary> 
        private int GetColumnIndexByField(string sFieldName)
        {
            // Returns -1 when no column is found; callers check for that.
            return ContentGrid.Columns.IndexOf(ContentGrid.FindColumnByFieldName(sFieldName));
        }

        /// <summary>
        /// 检查界面功能模块权限
        /// </summary>
        /// <returns></returns>
        private bool CheckModule(int iUMID)
        {
            UserRight xxQX = OpRightUtils.GetUserRight(tSession.UserId, iUMID);
            // Both conditions are needed: the module must be active and the user must have the
            // Open right.
            return DSActiveModule.IsActiveModule(iUMID) && xxQX.Open;
        }

        /// <summary>
        /// 销货单位相关逻辑中根据销货单位类型而进行的改动
        /// </summary>
        /// <returns></returns>
        private bool XSCBXKHID()
        {
            QuoteSettings xxPZ = XLBJDUtils.GetQuoteConfigByMdId(100860000);

            // Only customer source "KH" combined with restriction "Q" returns false; every other
            // combination returns true.
            if (xxPZ.CustomerSource == "KH" && xxPZ.CustomerRestriction == "Q")
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 复制报价处理
        protected void btnCopyEx_Click(object sender, EventArgs e)
        {
            // Stops with a message when nothing is selected, before CurBJDID would throw.
            if (ContentGrid.SelectedIndex == -1)
            {
                ShowMessage("请选择处理记录！");
                return;
            }
            // Opens the detail page in copy mode with the selected quote's workflow id, instance
            // and quote id. CopyFromList "Y" tells that page the copy was started from this list.
            TPageParams xxTemp = new TPageParams();
            xxTemp.UrlPath = sURLTarget;
            xxTemp.CallAction = TPageCallAction.Copy;
            xxTemp.AddString("CopyFromList", "Y");//从列表中进行复制
            xxTemp.AddString("WFID", ContentGrid.DataKeys[ContentGrid.SelectedIndex]["XLXSBJD_WFID"].ToString().Trim());
            xxTemp.AddString("WFINST", ContentGrid.DataKeys[ContentGrid.SelectedIndex]["XLXSBJD_WFINST"].ToString().Trim());
            xxTemp.AddString("XLXSBJD_BJDID", CurBJDID);
            OpenDialog(xxTemp);
        }

        #endregion

    }
}
