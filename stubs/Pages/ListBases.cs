// Stands in for the missing framework: the list, query, card and tree page bases.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW;

namespace BraraRia.N_MODEL.Page
{
    using Control = System.Web.UI.Control;
    using Table = System.Web.UI.WebControls.Table;
    using DataTable = System.Data.DataTable;
    using SqlBuilder = BraraRia.N_MISPRO.Data.SqlBuilder;

    /// <summary>A list page: New/View/Edit/Copy open sURLTarget, Delete deletes through CurEntity, the workflow button submits or sends back.</summary>
    public class SingleGridBase : OperationBase, IWFHooks
    {
        public string sURLTarget { get; set; }
        public TAttachDoc attDoc { get; private set; }
        /// <summary>Whether the page runs its query on first load (false when opened with NoExecute=Y).</summary>
        public bool IsDefaultExecute { get { return !PageParam.GetRTrimString("NoExecute").Equals("Y"); } }

        private readonly Dictionary<string, DataSet> reportDataSets = new Dictionary<string, DataSet>();
        private readonly List<string[]> reportFields = new List<string[]>();

        public SingleGridBase() { attDoc = new TAttachDoc(); }

        protected override string LinkTarget { get { return sURLTarget; } }

        protected override void WireToolbar()
        {
            base.WireToolbar();
            On("btnNew", (s, e) => OpenCard(TPageCallAction.AddNew, false));
            On("btnView", (s, e) => OpenCard(TPageCallAction.Browse, true));
            On("btnEdit", (s, e) => OpenCard(TPageCallAction.paCEdit, true));
            Button copy = CurMaster == null ? null : CurMaster.FindControl("btnCopy") as Button;
            if (copy != null)
            {
                // The standard copy runs unless the page takes the button over by clearing OnClientClick.
                copy.OnClientClick = StandardCopyScript;
                copy.Click += (s, e) => { if (((Button)s).OnClientClick == StandardCopyScript) OpenCard(TPageCallAction.Copy, true); };
            }
            On("btnDelete", (s, e) => DeleteSelected(s, e));
            WorkflowRunner.WireButton(CurMaster, RunWorkflow);
        }

        private const string StandardCopyScript = "return true;";

        /// <summary>Opens the card page with the call action (and the selected row's keys); the list refreshes when it closes.</summary>
        protected void OpenCard(TPageCallAction action, bool needRow)
        {
            if (string.IsNullOrEmpty(sURLTarget)) return;
            TPageParams p = new TPageParams();
            p.UrlPath = sURLTarget;
            p.CallAction = action;
            if (needRow && !AddSelectedKeys(p)) return;
            OpenDialogClickBtn(p, MasterClientId("btnRefresh"));
        }

        /// <summary>Deletes the selected row with the entity's DeleteSql, its keys as parameters, in one transaction.</summary>
        protected void DeleteSelected(object sender, EventArgs e)
        {
            TPageParams keys = new TPageParams();
            if (!AddSelectedKeys(keys)) return;
            if (!Master_BeforeDeleteAction(sender, e)) return;
            TableMapAttribute map = CurEntity == null ? null : CurEntity.EntityTable;
            if (map == null || string.IsNullOrWhiteSpace(map.DeleteSql)) return;
            TDatabase db = TContextDatabases.GetDatabase(string.IsNullOrEmpty(map.DB) ? "DBERP" : map.DB);
            bool done = false;
            db.BeginTrans();
            try
            {
                SqlBuilder sql = new SqlBuilder(db);
                sql.Add(map.DeleteSql);
                foreach (KeyValuePair<string, string> kv in keys.Items)
                    if (map.DeleteSql.IndexOf(":" + kv.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                        sql.ParamByName(kv.Key).Value = kv.Value;
                db.ExecSQL(sql);
                done = true;
                AfterDelete(db, ref done);
                if (done) db.CommitTrans(); else db.RollbackTrans();
            }
            catch (Exception ex)
            {
                if (db.InTransaction) db.RollbackTrans();
                ShowMessage("删除失败：" + ex.Message);
                return;
            }
            if (done) Master_AfterDeleteAction(sender, e);
        }

        /// <summary>The attachments belong to the selected row: with none selected the user is asked for one.</summary>
        protected override void OnAttach()
        {
            if (!AddSelectedKeys(new TPageParams())) return;
            base.OnAttach();
        }

        /// <summary>Submits the selected document to its next workflow step, or sends it back.</summary>
        protected virtual void RunWorkflow(TWFAction action)
        {
            TPageParams keys = new TPageParams();
            if (!AddSelectedKeys(keys)) return;
            WorkflowRunner.Run(this, keys, action);
        }

        /// <summary>Applies the query page's condition (CurQueryEntity) to CurEntity before a query.</summary>
        public void InitEntityByCondition()
        {
            if (CurEntity != null && CurQueryEntity != null) CurEntity.SetCondition(CurQueryEntity);
        }

        public void AddUserReportDataSet(string name, DataSet ds) { reportDataSets[name] = ds; }
        public void AddUserReportField(string dataSetName, string field, string caption, string type)
        {
            reportFields.Add(new[] { dataSetName, field, caption, type });
        }

        protected override void ReportRecordSetAdd() { ReportDataSetAdd(); }
        protected virtual void ReportDataSetAdd() { }

        protected virtual bool CanSubmit() { return true; }
        protected virtual bool Master_AfterDeleteAction(object sender, EventArgs e) { return true; }
        protected virtual void AfterDelete(TDatabase db, ref bool ActionIsDone) { }
        protected virtual void Master_BeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction) { }
        protected virtual void Master_wfAfterActionEvent(TWorkflow Sender, TWFAction Action, bool ActionIsDone) { }
        protected virtual void Master_wfOnGetParamName(ref List<string> ParamList) { }
        protected virtual void Master_wfOnGetParamEvent(TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess) { }

        bool IWFHooks.CanSubmit() { return CanSubmit(); }
        void IWFHooks.WFBeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction) { Master_BeforeAction(Sender, Action, ref CanAction); }
        void IWFHooks.WFAfterAction(TWorkflow Sender, TWFAction Action, bool ActionIsDone) { Master_wfAfterActionEvent(Sender, Action, ActionIsDone); }
        void IWFHooks.WFOnGetParamName(ref List<string> ParamList) { Master_wfOnGetParamName(ref ParamList); }
        void IWFHooks.WFOnGetParam(TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess) { Master_wfOnGetParamEvent(Sender, ParamName, ref Value, ref Succeess); }

        /// <summary>After a workflow action the list is queried again.</summary>
        internal void RefreshAfterWorkflow() { Master_OnStandardQuery(this, EventArgs.Empty); }
    }

    /// <summary>A query page: fills its controls from the list's condition and hands the new one back on OK.</summary>
    public class SingleQueryBase : OperationBase
    {
        public Table CurQueryTable { get; set; }

        protected virtual bool QueryLogicValid() { return true; }

        protected override void WireToolbar()
        {
            On("btnOK", (s, e) => QueryOK());
            On("btnCancel", (s, e) => CloseWindow());
        }

        protected HiddenField DefaultCondition
        {
            get { return CurMaster == null ? null : CurMaster.FindControl("DefaultCondition") as HiddenField; }
        }

        /// <summary>On first load the page fills its combo boxes, then the condition the list passed fills the hidden field and the controls.</summary>
        public new void InitPage()
        {
            base.InitPage();
            if (RightDenied) return;
            if (IsPostBack) return;
            SetComboxItems();
            HiddenField h = DefaultCondition;
            string condition = Convert.ToString(PageParam.GetExtRawString("DefaultCondition"));
            if (h != null) h.Value = condition;
            if (CurQueryEntity == null || condition == "") return;
            CurQueryEntity.UnSerializeCondition(condition);
            foreach (TQueryField f in CurQueryEntity.Fields)
            {
                Control c = FindQueryControl(f.Name);
                if (c != null && f.Value != "") SetControlValue(c, f.Value);
            }
        }

        private static readonly string[] Prefixes = { "txt", "cbx", "dat", "dt", "chk", "num", "" };

        /// <summary>
        /// The control a query field is entered in: the one whose QueryField attribute names the field,
        /// else the one whose ID is a prefix (txt, cbx, dat, dt, chk, num) and the field name and that
        /// names no other field.
        /// </summary>
        protected Control FindQueryControl(string field)
        {
            Control root = (Control)CurQueryTable ?? (CurMaster == null ? (Control)this : CurMaster.ContentFormControl);
            if (root == null) return null;
            Control named = FindByQueryField(root, field);
            if (named != null) return named;
            foreach (string p in Prefixes)
            {
                Control c = root.FindControl(p + field);
                if (IsValueControl(c) && QueryFieldOf(c) == "") return c;
            }
            return null;
        }

        private static Control FindByQueryField(Control parent, string field)
        {
            foreach (Control c in parent.Controls)
            {
                if (IsValueControl(c) && string.Equals(QueryFieldOf(c), field, StringComparison.OrdinalIgnoreCase)) return c;
                Control inner = FindByQueryField(c, field);
                if (inner != null) return inner;
            }
            return null;
        }

        private static string QueryFieldOf(Control c)
        {
            IAttributeAccessor a = c as IAttributeAccessor;
            return a == null ? "" : (a.GetAttribute("QueryField") ?? "").Trim();
        }

        private static bool IsValueControl(Control c)
        {
            return c is ITextControl || c is ICheckBoxControl || c is ListControl || c is HiddenField;
        }

        internal static string GetControlValue(Control c)
        {
            if (c is ListControl) return ((ListControl)c).SelectedValue;
            if (c is ICheckBoxControl) return ((ICheckBoxControl)c).Checked.ToString();
            if (c is HiddenField) return ((HiddenField)c).Value;
            if (c is ITextControl) return ((ITextControl)c).Text;
            return "";
        }

        internal static void SetControlValue(Control c, string value)
        {
            if (c is ListControl)
            {
                ListControl l = (ListControl)c;
                if (l.Items.FindByValue(value) == null) l.Items.Add(new ListItem(value, value));
                l.SelectedValue = value;
            }
            else if (c is ICheckBoxControl) ((ICheckBoxControl)c).Checked = value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "Y";
            else if (c is HiddenField) ((HiddenField)c).Value = value;
            else if (c is ITextControl) ((ITextControl)c).Text = value;
        }

        /// <summary>Reads the controls into CurQueryEntity, writes it into the list's field, clicks the list's button and closes.</summary>
        protected virtual void QueryOK()
        {
            if (!QueryLogicValid()) return;
            if (CurQueryEntity == null) { CloseWindow(); return; }
            foreach (TQueryField f in CurQueryEntity.Fields)
            {
                Control c = FindQueryControl(f.Name);
                if (c != null) f.Value = GetControlValue(c).Trim();
            }
            DialogOperationScript js = new DialogOperationScript(this);
            js.SetOwnerControlValue(PageParam.GetRTrimString("QueryField"), CurQueryEntity.SerializeCondition());
            js.ClickOwnerButton(PageParam.GetRTrimString("btnRefreshCID"));
            js.CloseSelf();
            js.Execute();
        }
    }

    /// <summary>A single card page: its own buttons do the work.</summary>
    public class SingleCardBase : OperationBase
    {
    }

    /// <summary>A list with a tree on the left (MasterTreeGrid.LeftTreeView).</summary>
    public class TreeGridBase : SingleGridBase
    {
        public TPageParams QueryPageParam { get; set; }
        public int TreeWidth { get; set; }
        /// <summary>True for the framework's own callbacks, when the page does no set-up.</summary>
        public bool IsGtPostBack { get { return IsCallback; } }

        public gtTreeViewNode CurSelectedNote
        {
            get
            {
                gtTreeView tv = CurMaster == null ? null : CurMaster.LeftTreeView;
                return tv == null ? null : tv.SelectedNode;
            }
        }

        /// <summary>Adds a node under parent (or as a root when parent is null) and returns it.</summary>
        public gtTreeViewNode TreeViewAddNode(gtTreeViewNode parent, string text, string value, string imageUrl, bool expanded, bool isChecked, bool selected)
        {
            gtTreeViewNode n = new gtTreeViewNode();
            n.Text = text;
            n.Value = value;
            n.Checked = isChecked;
            n.Selected = selected;
            n.Expanded = expanded;
            if (parent != null) parent.ChildNodes.Add(n);
            else if (CurMaster != null && CurMaster.LeftTreeView != null) CurMaster.LeftTreeView.Nodes.Add(n);
            return n;
        }

        public void TreeAreaUpdate() { }

        protected override void WireToolbar()
        {
            base.WireToolbar();
            gtTreeView tv = CurMaster == null ? null : CurMaster.LeftTreeView;
            if (tv == null) return;
            if (TreeWidth > 0) tv.Width = Unit.Pixel(TreeWidth);
            tv.SelectedNodeChanging += Master_OnStandardTreeNodeBeforeChanged;
            tv.SelectedNodeChanged += Master_OnStandardTreeNodeChanged;
            tv.NodeCheckChanged += Master_OnStandardTreeNodeCheckChanged;
            tv.NodeBeforePopulate += Master_OnStandardTreeNodeBeforePopulate;
            tv.NodePopulate += Master_OnStandardTreeNodePopulate;
            tv.NodeDragDrop += Master_OnStandardTreeNodeDragDrop;
            if (ModuleGV != null) ModuleGV.Sorting += moduleGV_Sorting;
        }

        protected override void OpenQueryPage()
        {
            if (string.IsNullOrEmpty(sQueryURLTarget)) return;
            TPageParams p = QueryPageParam ?? new TPageParams();
            p.UrlPath = sQueryURLTarget;
            p.CallAction = TPageCallAction.ShowModal;
            if (CurQueryEntity != null) p.AddExtString("DefaultCondition", CurQueryEntity.SerializeCondition());
            p.AddString("QueryField", MasterClientId(QueryResultField));
            OpenDialogClickBtn(p, MasterClientId(QueryResultButton));
        }

        protected virtual void Master_OnStandardTreeNodeBeforeChanged(object sender, gtTreeViewNodeEventArgs e) { }
        protected virtual void Master_OnStandardTreeNodeChanged(object sender, gtTreeViewNodeEventArgs e) { }
        protected virtual void Master_OnStandardTreeNodeCheckChanged(object sender, gtTreeViewNodeEventArgs e) { }
        protected virtual void Master_OnStandardTreeNodeBeforePopulate(object sender, gtTreeViewNodeEventArgs e) { }
        protected virtual void Master_OnStandardTreeNodePopulate(object sender, gtTreeViewNodeEventArgs e) { }
        protected virtual void Master_OnStandardTreeNodeDragDrop(object sender, gtTreeViewDragEventArgs e) { }

        /// <summary>Sorts the grid by the clicked column and rebinds it.</summary>
        protected virtual void moduleGV_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (ModuleGV == null) return;
            ModuleGV.SortField = e.SortExpression;
            GridDataBind();
        }
    }
}
