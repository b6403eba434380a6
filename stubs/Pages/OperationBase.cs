// Stands in for the missing framework: the base of every module page. A page sets UMID, CurMaster,
// ModuleGV, CurEntity, CurQueryEntity, the URL targets and DataKeyNames, then calls InitPage(),
// which checks the module right and wires the master's toolbar to the page's Master_* handlers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_WORKFLOW;

namespace BraraRia.N_MODEL.Page
{
    using Control = System.Web.UI.Control;
    using Table = System.Web.UI.WebControls.Table;
    using DataTable = System.Data.DataTable;
    using SqlBuilder = BraraRia.N_MISPRO.Data.SqlBuilder;

    public class OperationBase : System.Web.UI.Page
    {
        /// <summary>Element that carries the last message, so a reader of the page can find it.</summary>
        public const string MessageElementId = "gtMessage";

        private TPageParams pageParam;
        private TConfirm confirm;
        private TWorkflow curWorkFlow;
        private readonly List<string> messages = new List<string>();

        public int UMID { get; set; }
        public string UMName { get; set; }
        public MasterOperation CurMaster { get; set; }
        public gtGridView ModuleGV { get; set; }
        public EntityManager CurEntity { get; set; }
        public TBaseNamedQuery CurQueryEntity { get; set; }
        public string sQueryURLTarget { get; set; }
        public string[] DataKeyNames { get; set; }
        public int PageWidth { get; set; }
        public int PageHeight { get; set; }
        public int CustomPageSize { get; set; }
        public gtPageControl Tabs { get; set; }
        /// <summary>Parameters for the link a grid row opens; the page adds to it in moduleGV_RowDataBound.</summary>
        public TPageParams LinkPageParam { get; set; }

        public new MasterOperation Master { get { return base.Master as MasterOperation; } }

        public OperationBase()
        {
            LinkPageParam = new TPageParams();
            PageWidth = 800;
            PageHeight = 600;
        }

        /// <summary>The parameters the page was opened with (query string and dialog parameters).</summary>
        public TPageParams PageParam
        {
            get { return pageParam ?? (pageParam = TPageParams.FromRequest(Context)); }
        }

        public CMISproSession CurSession { get { return CMISproSessionManager.GetCurrentSession(); } }
        public CMISproSession tSession { get { return CurSession; } }

        public TConfirm Confirm { get { return confirm ?? (confirm = new TConfirm(this)); } }

        public new TControlState ControlState
        {
            get { object o = ViewState["gtControlState"]; return o == null ? TControlState.Normal : (TControlState)o; }
            set { ViewState["gtControlState"] = value; }
        }

        public TWorkflow _CurWorkFlow
        {
            get
            {
                if (curWorkFlow == null)
                {
                    curWorkFlow = new TWorkflow(CurSession);
                    curWorkFlow.UMID = UMID;
                    curWorkFlow.CurUserID = CurSession.UserId;
                }
                return curWorkFlow;
            }
        }
        public TWorkflow _curWorkFlow { get { return _CurWorkFlow; } }

        #region options, rights
        public string GetOption(int umid, string code) { return CurSession.GetOption(umid, code); }
        public string GetOption(string code) { return CurSession.GetOption(UMID, code); }

        /// <summary>The user may open the module: it is active and the user holds its open right.</summary>
        public bool CheckModule(object umid)
        {
            int id;
            if (umid == null || !int.TryParse(umid.ToString().Trim(), out id)) return false;
            if (!DSActiveModule.IsActiveModule(id)) return false;
            UserRight r = OpRightUtils.GetUserRight(CurSession.UserId, id);
            return r != null && r.Open;
        }
        #endregion

        #region InitPage and the toolbar
        /// <summary>InitPage found that the user may not open the module (the page's content is hidden).</summary>
        protected bool RightDenied { get; private set; }

        public void InitPage()
        {
            if (CurMaster == null) CurMaster = Master;
            ClientScript.GetPostBackEventReference(this, "");
            ClientScript.RegisterClientScriptBlock(typeof(OperationBase), "gtPageScript", PageScript, true);
            if (UMID != 0 && !CheckModule(UMID))
            {
                RightDenied = true;
                ShowMessage("您没有模块【" + (UMName ?? UMID.ToString()) + "】的使用权限！");
                if (CurMaster != null)
                    foreach (Control c in CurMaster.Controls) HideAll(c);
                return;
            }
            if (ModuleGV != null)
            {
                AddWorkflowKeys();
                if (DataKeyNames != null) ModuleGV.DataKeyNames = DataKeyNames;
                if (CustomPageSize > 0) ModuleGV.PageSize = CustomPageSize;
                ModuleGV.PageIndexChanging += moduleGV_PageIndexChanging;
                ModuleGV.RowDataBound += moduleGV_RowDataBound;
                if (!string.IsNullOrEmpty(LinkTarget) && ModuleGV.OnClientDblClick == "")
                    ModuleGV.OnClientDblClick = "var l=this.getAttribute('data-link');if(l){gtOpen(l," + TConfirm.Js(MasterClientId("btnRefresh"))
                        + "," + PageWidth + "," + PageHeight + ");return false;}";
            }
            if (IsPostBack && CurQueryEntity != null && ViewState["gtQuery"] != null)
                CurQueryEntity.UnSerializeCondition((string)ViewState["gtQuery"]);
            WireToolbar();
        }

        /// <summary>A list of workflow documents also keeps each row's WFID, WFINST and WPID as keys.</summary>
        private void AddWorkflowKeys()
        {
            if (DataKeyNames == null || CurEntity == null || CurEntity.EntityTable == null || !CurEntity.EntityTable.IsWorkFlow) return;
            List<string> keys = new List<string>(DataKeyNames);
            foreach (string s in new[] { "_WFID", "_WFINST", "_WPID" })
            {
                string k = CurEntity.EntityTable.DbTableName + s;
                if (!keys.Exists(x => x.Equals(k, StringComparison.OrdinalIgnoreCase))) keys.Add(k);
            }
            DataKeyNames = keys.ToArray();
        }

        private static void HideAll(Control c)
        {
            if (c is ContentPlaceHolder || c is IButtonControl) c.Visible = false;
            else foreach (Control child in c.Controls) HideAll(child);
        }

        /// <summary>Hooks the master's buttons to this page's handlers; each page base adds its own.</summary>
        protected virtual void WireToolbar()
        {
            On("btnQuery", (s, e) => OpenQueryPage());
            On("btnRefresh", (s, e) => Master_OnStandardQuery(s, e));
            On("btnAttach", (s, e) => OnAttach());
            On("btnPrint", (s, e) => ReportRecordSetAdd());
            On("btnOK", (s, e) => Master_OnOK());
            On("btnCancel", (s, e) => CloseWindow());
            On(QueryResultButton, (s, e) => TakeQueryResult());
        }

        protected void On(string buttonId, EventHandler handler)
        {
            Button b = CurMaster == null ? null : CurMaster.FindControl(buttonId) as Button;
            if (b != null) b.Click += handler;
        }

        protected const string QueryResultButton = "btnQueryResult";
        protected const string QueryResultField = "txtQueryResult";

        /// <summary>Opens the query page with the current condition; its OK posts the new one back.</summary>
        protected virtual void OpenQueryPage()
        {
            if (string.IsNullOrEmpty(sQueryURLTarget)) return;
            TPageParams p = new TPageParams();
            p.UrlPath = sQueryURLTarget;
            p.CallAction = TPageCallAction.ShowModal;
            if (CurQueryEntity != null) p.AddExtString("DefaultCondition", CurQueryEntity.SerializeCondition());
            p.AddString("QueryField", MasterClientId(QueryResultField));
            OpenDialogClickBtn(p, MasterClientId(QueryResultButton));
        }

        protected string MasterClientId(string id)
        {
            Control c = CurMaster == null ? null : CurMaster.FindControl(id);
            return c == null ? id : c.ClientID;
        }

        /// <summary>The query page wrote its condition into the hidden field: take it and query.</summary>
        protected virtual void TakeQueryResult()
        {
            HiddenField f = CurMaster == null ? null : CurMaster.FindControl(QueryResultField) as HiddenField;
            if (f == null || CurQueryEntity == null) return;
            CurQueryEntity.UnSerializeCondition(f.Value);
            Master_OnStandardQuery(this, EventArgs.Empty);
        }

        protected virtual void OnAttach()
        {
            BeforeAttach();
        }
        #endregion

        #region virtual handlers
        protected virtual void Master_OnStandardQuery(object sender, EventArgs e)
        {
            if (ModuleGV != null) ModuleGV.PageIndex = 0;
        }
        protected virtual void Master_OnQuery() { GridDataBind(); }
        protected virtual bool Master_OnOK() { return true; }
        protected virtual bool Master_BeforeDeleteAction(object sender, EventArgs e) { return true; }
        protected virtual bool DataLogicValid() { return true; }
        protected virtual bool ConfirmWFAction(TWFAction Action) { return true; }
        internal bool RunConfirm(TWFAction action) { return ConfirmWFAction(action); }
        protected virtual void BeforeAttach() { }
        protected virtual void SetComboxItems() { }
        protected virtual void SetControlState() { }
        protected virtual void ReportRecordSetAdd() { }
        protected virtual void OnReportUnknownFunction(string Name, string Params, ref string ValueType, ref string Value, TDatabase db) { }
        protected virtual void Grid_RowDataBound(object sender, GridViewRowEventArgs e) { }

        /// <summary>Binds ModuleGV from CurEntity, and each registered ListSet grid from its EntityObject's Query().</summary>
        protected virtual void GridDataBind()
        {
            if (CurEntity != null && ModuleGV != null) CurEntity.GridDataBind(ModuleGV, CurSession);
            foreach (ListSet set in listSetMap.Values)
            {
                EntityObject entity = set.Entity as EntityObject;
                if (entity == null || set.Grid == null) continue;
                entity.Query();
                set.Grid.DataSource = entity.Entites;
                set.Grid.DataBind();
            }
        }

        /// <summary>Called by the module with (null, null) to rebind on the current page.</summary>
        protected virtual void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            if (ModuleGV == null) return;
            if (e != null) ModuleGV.PageIndex = e.NewPageIndex;
            GridDataBind();
        }

        /// <summary>A data row carries the link its double click opens (LinkTarget with LinkPageParam and the row's keys).</summary>
        protected virtual void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            string target = LinkTarget;
            if (e.Row.RowType == DataControlRowType.DataRow && ModuleGV != null && !string.IsNullOrEmpty(target))
            {
                TPageParams p = LinkPageParam;
                p.UrlPath = target;
                p.CallAction = TPageCallAction.Browse;
                AddRowKeys(p, e.Row.RowIndex, e.Row.DataItem);
                e.Row.Attributes["data-link"] = ResolvePageUrl(p);
            }
            LinkPageParam = new TPageParams();
        }

        /// <summary>The page a grid row opens (the list's card page).</summary>
        protected virtual string LinkTarget { get { return null; } }

        private void AddRowKeys(TPageParams p, int rowIndex, object dataItem)
        {
            if (DataKeyNames == null) return;
            DataRowView drv = dataItem as DataRowView;
            foreach (string k in DataKeyNames)
            {
                if (p.ContainsKey(k)) continue;
                if (drv != null && drv.Row.Table.Columns.Contains(k)) p.AddString(k, drv[k].ToString().Trim());
                else if (ModuleGV.DataKeys.Count > rowIndex && ModuleGV.DataKeys[rowIndex].Values.Contains(k))
                    p.AddString(k, Convert.ToString(ModuleGV.DataKeys[rowIndex][k]).Trim());
            }
        }

        /// <summary>The selected row's keys as page parameters; false (with a message) when no row is selected.</summary>
        protected bool AddSelectedKeys(TPageParams p)
        {
            if (ModuleGV == null || ModuleGV.SelectedIndex < 0 || ModuleGV.SelectedIndex >= ModuleGV.DataKeys.Count)
            {
                ShowMessage("请先选择一条记录！");
                return false;
            }
            if (DataKeyNames != null)
                foreach (string k in DataKeyNames)
                    p.AddString(k, Convert.ToString(ModuleGV.DataKeys[ModuleGV.SelectedIndex][k]).Trim());
            return true;
        }
        #endregion

        #region dialogs and scripts
        /// <summary>The URL of a page parameter set, resolved against the current page.</summary>
        protected string ResolvePageUrl(TPageParams p)
        {
            string url = p.ToUrl(Context);
            return ResolveUrl(url);
        }

        /// <summary>Opens the page in a new window; when it closes, the opener's callback button is clicked.</summary>
        protected void OpenWindow(TPageParams p, string callbackButtonId, string callbackFunction)
        {
            if (!string.IsNullOrEmpty(callbackButtonId)) p.AddString("btnRefreshCID", callbackButtonId);
            string js = "gtOpen(" + TConfirm.Js(ResolvePageUrl(p)) + "," + TConfirm.Js(callbackButtonId ?? "") + ","
                + PageWidth + "," + PageHeight + (string.IsNullOrEmpty(callbackFunction) ? "" : "," + callbackFunction) + ");";
            ClientScript.RegisterStartupScript(typeof(OperationBase), "gtOpen" + Guid.NewGuid().ToString("N"), js, true);
        }

        public void OpenDialog(TPageParams p) { OpenWindow(p, null, null); }
        public void OpenDialogClickBtn(TPageParams p, string buttonId) { OpenWindow(p, buttonId, null); }
        public void OpenModuleDialog(int umid, TPageParams p) { OpenModuleDialog(umid, p, null); }
        public void OpenModuleDialog(int umid, TPageParams p, string buttonId)
        {
            if (!CheckModule(umid)) { ShowMessage("您没有模块【" + umid + "】的使用权限！"); return; }
            OpenWindow(p, buttonId, null);
        }
        public void OpenFuncModuleDialog(int umid, TPageParams p) { OpenModuleDialog(umid, p, null); }
        public void OpenFuncModuleDialog(int umid, TPageParams p, string buttonId) { OpenModuleDialog(umid, p, buttonId); }
        public void OpenModuleDialogWithCallBack(int umid, TPageParams p, string functionName, string functionScript)
        {
            if (!CheckModule(umid)) { ShowMessage("您没有模块【" + umid + "】的使用权限！"); return; }
            ClientScript.RegisterStartupScript(typeof(OperationBase), "gtCallBack" + functionName, functionScript, true);
            OpenWindow(p, null, functionName);
        }
        public void OpenFuncModuleDialogWithCallBack(int umid, TPageParams p, string functionName, string functionScript)
        {
            OpenModuleDialogWithCallBack(umid, p, functionName, functionScript);
        }

        /// <summary>Shows the text in an alert and in the page's gtMessage element.</summary>
        public void ShowMessage(string text)
        {
            messages.Add(text ?? "");
            ClientScript.RegisterStartupScript(typeof(OperationBase), "gtMsg" + messages.Count, "alert(" + TConfirm.Js(text) + ");", true);
        }

        public void AjaxRunScript(string key, string script)
        {
            ClientScript.RegisterStartupScript(typeof(OperationBase), "gtRun_" + key, script, true);
        }
        public void AjaxRunScript(object sender, string key, string script) { AjaxRunScript(key, script); }
        public void AJAXRunScript(object sender, string key, string script) { AjaxRunScript(key, script); }

        public void CloseWindow() { AjaxRunScript("gtClose", "window.close();"); }

        // UpdatePanel refreshes: every postback here renders the whole page.
        public void FormAreaUpdate() { }
        public void MenuAreaUpdate() { }
        public void BillAreaUpdate() { }
        public void QueryAreaUpdate() { }

        private readonly Dictionary<int, ListSet> listSetMap = new Dictionary<int, ListSet>();
        public Dictionary<int, ListSet> CurListSetMap { get { return listSetMap; } }
        /// <summary>Registers a detail grid; its RowDataBound runs the page's Grid_RowDataBound (once, also when the markup wires it).</summary>
        public void AddListSetMap(ListSet set)
        {
            listSetMap[listSetMap.Count] = set;
            if (set.Grid == null) return;
            set.Grid.RowDataBound -= Grid_RowDataBound;
            set.Grid.RowDataBound += Grid_RowDataBound;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The list keeps its query condition over postbacks.
            if (CurQueryEntity != null) ViewState["gtQuery"] = CurQueryEntity.SerializeCondition();
            if (messages.Count > 0 && Form != null)
                Form.Controls.Add(new LiteralControl("<div id=\"" + MessageElementId + "\" style=\"display:none\">"
                    + HttpUtility.HtmlEncode(string.Join("\n", messages)) + "</div>"));
        }

        /// <summary>Client helpers: open a window (and click a button in this page when it closes), act on the opener.</summary>
        private const string PageScript =
            "function gtOpen(url,btn,w,h,cb){var win=window.open(url,'_blank','width='+(w||800)+',height='+(h||600)+',resizable=yes,scrollbars=yes');" +
            "if(win&&(btn||cb)){var t=setInterval(function(){if(win.closed){clearInterval(t);if(cb)cb();" +
            "if(btn){var b=document.getElementById(btn)||document.getElementsByName(btn)[0];if(b)b.click();}}},500);}return win;}\n" +
            "function gtOwnerEl(id){var o=window.opener;if(!o||o.closed)return null;return o.document.getElementById(id)||o.document.getElementsByName(id)[0];}\n" +
            "function gtOwnerSet(id,v){var e=gtOwnerEl(id);if(e)e.value=v;}\n" +
            "function gtOwnerClick(id){var e=gtOwnerEl(id);if(e)e.click();}\n";
        #endregion
    }
}
