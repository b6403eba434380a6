// Stands in for the missing framework: the bill (card) page base. On first load the call action
// decides the state: AddNew -> OnNewRecorder; otherwise InitQueryString + LoadRecord, then Copy ->
// OnCopyRecorder, paCEdit -> edit; a missing record -> OnNullRecorder. LoadRecord, and each postback
// from the bound WF fields, loads the bill's workflow instance for the signed-in user. The toolbar's Save writes
// the controls bound by the entity's DataMember(CtlName) into CurEntity and inserts or updates it,
// with the rows of its detail grids (AddListSetMap), in one transaction.
using System;
using System.Collections.Generic;
using System.Data;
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

    public class BDOBillBase : OperationBase
    {
        public new EntityObject CurEntity { get; set; }
        public TAttachDoc _AttDoc { get; private set; }
        /// <summary>The workflow definition of this bill (the page sets it from _CurWorkFlow.GetWFID).</summary>
        public object WorkFlowId { get; set; }
        /// <summary>The loaded bill's workflow instance.</summary>
        public object WorkFlowInst { get; set; }

        public BDOBillBase() { _AttDoc = new TAttachDoc(); }

        /// <summary>The signed-in user is the system's person in charge.</summary>
        public bool isSupervisorUser
        {
            get
            {
                TSystemInfo s = SystemInfoUtils.GetSystem();
                return s != null && s.FzrGh != null && s.FzrGh.ToString().Trim() == CurSession.UserId.Trim();
            }
        }

        protected MasterBDOBill BillMaster { get { return CurMaster as MasterBDOBill; } }

        public new void InitPage()
        {
            base.InitPage();
            if (RightDenied) return;
            WireHeaderMenus();
            if (IsPostBack)
            {
                InitQueryString();
                if (CurEntity != null) LoadWorkflow(BoundValue(CurEntity, WfColumn("WFID")), BoundValue(CurEntity, WfColumn("WFINST")));
                return;
            }
            TPageCallAction action = PageParam.CallAction;
            if (action == TPageCallAction.AddNew || !HasKey())
            {
                OnNewRecorder();
            }
            else
            {
                InitQueryString();
                ControlState = TControlState.Normal;
                LoadRecord();
                if (!RecordLoaded) OnNullRecorder();
                else if (action == TPageCallAction.Copy) OnCopyRecorder();
                else if (action == TPageCallAction.paCEdit && Master_BeforeEditAction(this, EventArgs.Empty)) ControlState = TControlState.Edit;
            }
            RefreshForm();
            SetControlState();
            SetComboxItems();
        }

        /// <summary>True when the page was opened for an existing bill (a key or workflow instance is passed).</summary>
        private bool HasKey()
        {
            foreach (KeyValuePair<string, string> kv in PageParam.Items)
                if (!kv.Key.StartsWith("_") && kv.Value.Trim() != "") return true;
            return false;
        }

        protected override void WireToolbar()
        {
            base.WireToolbar();
            On("btnNew", (s, e) => { OnNewRecorder(); RefreshForm(); SetControlState(); SetComboxItems(); });
            On("btnEdit", (s, e) => BeginEdit(s, e));
            On("btnCopy", (s, e) => { OnCopyRecorder(); RefreshForm(); SetControlState(); });
            On("btnDelete", (s, e) => DeleteRecord(s, e));
            On("btnSave", (s, e) => SaveRecord(s, e));
            On("btnCancel", (s, e) => CancelEdit());
            On("btnRefresh", (s, e) => { InitQueryString(); ControlState = TControlState.Normal; LoadRecord(); RefreshForm(); SetControlState(); SetComboxItems(); });
            WorkflowRunner.WireButton(CurMaster, action => WorkflowRunner.RunBill(this, action));
        }

        #region record life cycle
        public bool RecordLoaded { get; private set; }

        /// <summary>Which key the entity loads; pages set it from PageParam or the form.</summary>
        protected virtual void InitQueryString() { }

        /// <summary>Loads the bill through the entity, shows its fields in their controls and binds its detail grids.</summary>
        protected virtual void LoadRecord()
        {
            RecordLoaded = false;
            if (CurEntity == null) return;
            CurEntity.QueryByKey();
            DataTable t = CurEntity.Entites;
            if (t == null || t.Rows.Count == 0) return;
            RecordLoaded = true;
            DataRow row = t.Rows[0];
            foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
            {
                if (string.IsNullOrEmpty(m.CtlName) || !t.Columns.Contains(m.DbField)) continue;
                Control c = FindBound(m.CtlName);
                if (c != null) SetBoundValue(c, row[m.DbField], m);
            }
            if (t.Columns.Contains(WfColumn("WFINST"))) WorkFlowInst = row[WfColumn("WFINST")].ToString().Trim();
            if (t.Columns.Contains(WfColumn("WFID")) && row[WfColumn("WFID")].ToString().Trim() != "")
                WorkFlowId = row[WfColumn("WFID")].ToString().Trim();
            if (t.Columns.Contains(WfColumn("WFID")) && t.Columns.Contains(WfColumn("WFINST")))
                LoadWorkflow(row[WfColumn("WFID")].ToString().Trim(), row[WfColumn("WFINST")].ToString().Trim());
            GridDataBind();
        }

        private string WfColumn(string suffix) { return CurEntity.EntityTable.Table + "_" + suffix; }

        /// <summary>The bill's workflow instance, when it has one, as the signed-in user sees it (_CurWorkFlow: step, awaiters, ReadOnly, WFRights);
        /// a bill that is only viewed (not added, copied or edited) is read-only.</summary>
        private void LoadWorkflow(string wfid, string inst)
        {
            double n;
            if (wfid == "" || !double.TryParse(inst, out n) || n == 0) return;
            _CurWorkFlow.WFInfo(wfid, n, CurSession.UserId);
            if (ControlState == TControlState.Normal) _CurWorkFlow.ReadOnly = true;
        }

        /// <summary>A blank bill: every bound control gets its default value, the detail grids no rows.</summary>
        protected virtual void OnNewRecorder()
        {
            ControlState = TControlState.New;
            foreach (ListSet set in CurListSetMap.Values)
                if (set.Grid != null) { set.Grid.DataSource = null; set.Grid.DataBind(); }
            if (CurEntity == null) return;
            foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
            {
                Control c = string.IsNullOrEmpty(m.CtlName) ? null : FindBound(m.CtlName);
                if (c != null) SetBoundValue(c, m.DefValue ?? "", m);
            }
        }

        /// <summary>The loaded bill becomes a new one: its keys and workflow fields are cleared.</summary>
        protected virtual void OnCopyRecorder()
        {
            ControlState = TControlState.Copy;
            if (CurEntity == null) return;
            foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
            {
                if (string.IsNullOrEmpty(m.CtlName)) continue;
                if (!m.IsKey && !IsWorkflowColumn(m.DbField)) continue;
                Control c = FindBound(m.CtlName);
                if (c != null) SetBoundValue(c, "", m);
            }
        }

        private static bool IsWorkflowColumn(string field)
        {
            string f = (field ?? "").ToUpperInvariant();
            foreach (string s in new[] { "_WFID", "_WFINST", "_WPID", "_WFAWAITER", "_WFHANDLER", "_ACTNAME" })
                if (f.EndsWith(s)) return true;
            return false;
        }

        /// <summary>No bill with the given key: the form is shown empty and read-only.</summary>
        protected virtual void OnNullRecorder()
        {
            ControlState = TControlState.Normal;
            ShowMessage("记录不存在或已被删除！");
        }

        /// <summary>Redraws what depends on the loaded values (pages extend it).</summary>
        protected virtual void RefreshForm() { }

        /// <summary>Bound controls and detail grids are editable only while adding, copying or editing; the toolbar follows the state.</summary>
        protected override void SetControlState()
        {
            bool editing = ControlState == TControlState.New || ControlState == TControlState.Copy || ControlState == TControlState.Edit;
            if (CurEntity != null)
                foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
                {
                    WebControl c = string.IsNullOrEmpty(m.CtlName) ? null : FindBound(m.CtlName) as WebControl;
                    if (c != null) c.Enabled = editing;
                }
            foreach (ListSet set in CurListSetMap.Values)
                if (set.Grid != null) set.Grid.ReadOnly = !editing;
            MasterOperation mo = CurMaster;
            if (mo == null) return;
            bool canEdit = BillMaster == null || BillMaster.CanEdit;
            bool loaded = ControlState == TControlState.Normal && RecordLoadedOrKeyed();
            mo.EnableSaveBtn = editing;
            mo.EnableCancelBtn = editing;
            mo.EnableNewBtn = !editing;
            mo.EnableEditBtn = loaded && canEdit;
            mo.EnableDeleteBtn = loaded && canEdit;
            mo.EnableCopyBtn = loaded;
            mo.EnableWorkflowBtn = loaded;
        }

        private bool RecordLoadedOrKeyed()
        {
            if (RecordLoaded) return true;
            if (CurEntity == null) return false;
            foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
                if (m.IsKey && !string.IsNullOrEmpty(m.CtlName))
                {
                    Control c = FindBound(m.CtlName);
                    if (c != null && SingleQueryBase.GetControlValue(c).Trim() != "") return true;
                }
            return false;
        }

        protected virtual bool Master_BeforeEditAction(object sender, EventArgs e)
        {
            if (CurEntity != null && !CurEntity.CanEdit()) return false;
            return BillMaster == null || BillMaster.CanEdit;
        }

        private void BeginEdit(object sender, EventArgs e)
        {
            InitQueryString();
            LoadRecord();
            if (!Master_BeforeEditAction(sender, e)) { ShowMessage("当前单据不允许修改！"); return; }
            ControlState = TControlState.Edit;
            RefreshForm();
            SetControlState();
            SetComboxItems();
        }

        private void CancelEdit()
        {
            ControlState = TControlState.Normal;
            InitQueryString();
            LoadRecord();
            RefreshForm();
            SetControlState();
            SetComboxItems();
        }

        protected virtual bool Master_BeforeSaveAction(object sender, EventArgs e) { return true; }
        protected virtual bool Master_AfterSaveAction(object sender, EventArgs e) { return true; }

        /// <summary>Validates, lets the page prepare, writes the bound controls into the entity and inserts or updates it.</summary>
        private void SaveRecord(object sender, EventArgs e)
        {
            TControlState state = ControlState;
            if (state != TControlState.New && state != TControlState.Copy && state != TControlState.Edit) return;
            if (!DataLogicValid()) return;
            if (!Master_BeforeSaveAction(sender, e)) return;
            if (CurEntity == null) return;
            WriteBoundControls();
            TDatabase db = CurEntity.Database;
            string refused = null;
            db.BeginTrans();
            try
            {
                bool inserting = state != TControlState.Edit;
                bool done = inserting ? CurEntity.Insert() : CurEntity.Update();
                if (!done) refused = CurEntity.WarningMsg;
                else
                {
                    if (inserting) WorkflowRunner.StartBill(this);
                    refused = SaveDetails();
                }
                if (refused == null) db.CommitTrans(); else db.RollbackTrans();
            }
            catch (Exception ex)
            {
                if (db.InTransaction) db.RollbackTrans();
                ShowMessage("保存失败：" + ex.Message);
                return;
            }
            if (refused != null) { ShowMessage(refused == "" ? "保存失败！" : refused); return; }
            if (!string.IsNullOrEmpty(CurEntity.WarningMsg)) ShowMessage(CurEntity.WarningMsg);
            ControlState = TControlState.Normal;
            if (Master_AfterSaveAction(sender, e))
            {
                SetControlState();
            }
        }

        /// <summary>The values of the bound controls (DataMember CtlName) into CurEntity's current record; a checkbox as "Y"/"N".</summary>
        private void WriteBoundControls()
        {
            foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
            {
                Control c = string.IsNullOrEmpty(m.CtlName) ? null : FindBound(m.CtlName);
                if (c is ICheckBoxControl) CurEntity.SetField(m.DbField, ((ICheckBoxControl)c).Checked ? "Y" : "N");
                else if (c != null) CurEntity.SetField(m.DbField, SingleQueryBase.GetControlValue(c));
            }
        }

        /// <summary>Writes the rows of each registered detail grid (AddListSetMap) through its entity: deleted rows
        /// (EditAction "D"), then edited ("E"), then added ("A"). A row takes the grid's value of each of the entity's
        /// fields and of each grid column. Returns null when all are written, else why a row was refused.</summary>
        private string SaveDetails()
        {
            foreach (ListSet set in CurListSetMap.Values)
            {
                EntityObject detail = set.Entity as EntityObject;
                if (set.Grid == null || detail == null) continue;
                List<string> fields = new List<string>(detail.EntityFields.Keys);
                foreach (gtAjaxGridViewColumn col in set.Grid.Columns)
                    if (!string.IsNullOrEmpty(col.DataField) && !fields.Contains(col.DataField)) fields.Add(col.DataField);
                foreach (string action in new[] { "D", "E", "A" })
                    foreach (GridViewRow row in set.Grid.NewRows)
                    {
                        if (row.Attributes["EditAction"] != action) continue;
                        detail.NewRecord();
                        foreach (string f in fields)
                        {
                            string v = set.Grid.GetValueByFieldName(f, row);
                            if (v != "" || set.Grid.FindColumnByFieldName(f) != null) detail.SetField(f, v);
                        }
                        bool done = action == "D" ? detail.Delete() : action == "E" ? detail.Update() : detail.Insert();
                        if (!done) return detail.WarningMsg ?? "";
                    }
            }
            return null;
        }

        private void DeleteRecord(object sender, EventArgs e)
        {
            if (!Master_BeforeDeleteAction(sender, e)) return;
            if (CurEntity == null) return;
            WriteBoundControls();
            try
            {
                if (!CurEntity.Delete()) { ShowMessage(string.IsNullOrEmpty(CurEntity.WarningMsg) ? "删除失败！" : CurEntity.WarningMsg); return; }
            }
            catch (Exception ex) { ShowMessage("删除失败：" + ex.Message); return; }
            ControlState = TControlState.Delete;
            OnNewRecorder();
            ControlState = TControlState.Normal;
            RefreshForm();
            SetControlState();
        }
        #endregion

        /// <summary>The value shown in the control bound to an entity field ("" when none).</summary>
        internal string BoundValue(EntityObject entity, string dbField)
        {
            DataMemberAttribute m;
            if (!entity.EntityFields.TryGetValue(dbField, out m) || string.IsNullOrEmpty(m.CtlName)) return "";
            Control c = FindBound(m.CtlName);
            return c == null ? "" : SingleQueryBase.GetControlValue(c).Trim();
        }

        /// <summary>After a workflow action the bill is loaded again.</summary>
        internal void ReloadAfterWorkflow()
        {
            InitQueryString();
            ControlState = TControlState.Normal;
            LoadRecord();
            RefreshForm();
            SetControlState();
            SetComboxItems();
        }

        #region bound controls
        /// <summary>A control of the page's content by ID.</summary>
        protected Control FindBound(string id)
        {
            Control root = CurMaster == null ? null : CurMaster.ContentFormControl;
            Control c = root == null ? FindControl(id) : root.FindControl(id);
            return c ?? FindControl(id);
        }

        private static void SetBoundValue(Control c, object value, DataMemberAttribute m)
        {
            string s;
            if (value is DateTime)
                s = m.CtlType == FieldType.Date || m.CtlType == FieldType.DATE ? ((DateTime)value).ToString("yyyy-MM-dd") : ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            else s = Convert.ToString(value).Trim();
            if (c is gtNumTextBox) { double d; ((gtNumTextBox)c).Value = double.TryParse(s, out d) ? d : 0; return; }
            SingleQueryBase.SetControlValue(c, s);
        }
        #endregion

        #region dialogs
        private static TPageParams ParamsOf(string url, string title, string[] keyValues)
        {
            TPageParams p = new TPageParams();
            p.UrlPath = url;
            p.Title = title;
            p.CallAction = TPageCallAction.ShowModal;
            if (keyValues != null)
                foreach (string kv in keyValues)
                {
                    if (kv == null) continue;
                    int i = kv.IndexOf('=');
                    if (i > 0) p.AddString(kv.Substring(0, i), kv.Substring(i + 1));
                }
            return p;
        }

        public void OpenDialogPage(string url, params string[] keyValues) { OpenDialog(ParamsOf(url, null, keyValues)); }
        public void OpenDialogPageTitle(string url, string title, params string[] keyValues) { OpenDialog(ParamsOf(url, title, keyValues)); }
        public void OpenDialogClickBtnPage(string url, string buttonId, string[] keyValues) { OpenDialogClickBtn(ParamsOf(url, null, keyValues), buttonId); }
        public void OpenModuleDialogPage(int umid, string url, params string[] keyValues) { OpenModuleDialog(umid, ParamsOf(url, null, keyValues)); }
        public void OpenModuleDialogPageRefresh(int umid, string url, string buttonId, params string[] keyValues) { OpenModuleDialog(umid, ParamsOf(url, null, keyValues), buttonId); }
        public void OpenFuncModuleDialogPage(int umid, string url, params string[] keyValues) { OpenFuncModuleDialog(umid, ParamsOf(url, null, keyValues)); }
        public void OpenFuncModuleDialogPageRefresh(int umid, string url, string buttonId, params string[] keyValues) { OpenFuncModuleDialog(umid, ParamsOf(url, null, keyValues), buttonId); }
        #endregion

        #region grid hooks, report codes, captions
        /// <summary>The registered detail grids' header menus run the page's Grid_BeforeHeaderMenuClick (false cancels) and Grid_OnHeaderMenuClick.</summary>
        private void WireHeaderMenus()
        {
            foreach (ListSet set in CurListSetMap.Values)
            {
                if (set.Grid == null) continue;
                gtAjaxGridView grid = set.Grid;
                grid.BeforeHeaderMenuClick += (s, e) => { PostHeaderLayout(grid); e.Cancel = !Grid_BeforeHeaderMenuClick(s, e); };
                set.Grid.HeaderMenuClick += Grid_OnHeaderMenuClick;
            }
        }
        protected virtual bool Grid_BeforeHeaderMenuClick(object sender, AjaxGridViewMenuClickEventArgs e) { return true; }
        protected virtual void Grid_OnHeaderMenuClick(object sender, AjaxGridViewMenuClickEventArgs e) { }
        /// <summary>The grid's header layout as the client posts it with a header menu in the master's txtCustomize:
        /// {grid ID: {"V": "[{V: shown Y/N, F: field, C: caption, W: width}, ...]"}}; when none is posted, the grid's visible columns.</summary>
        private void PostHeaderLayout(gtAjaxGridView grid)
        {
            HiddenField h = CurMaster == null ? null : CurMaster.FindControl("txtCustomize") as HiddenField;
            if (h == null || h.Value.Trim() != "") return;
            List<Dictionary<string, string>> cols = new List<Dictionary<string, string>>();
            foreach (gtAjaxGridViewColumn c in grid.Columns)
                if (c.Visible && !string.IsNullOrEmpty(c.DataField))
                    cols.Add(new Dictionary<string, string> { { "V", "Y" }, { "F", c.DataField }, { "C", c.HeaderText ?? "" }, { "W", c.Width.IsEmpty ? "80" : ((int)c.Width.Value).ToString() } });
            Dictionary<string, Dictionary<string, string>> layout = new Dictionary<string, Dictionary<string, string>>();
            layout[grid.ID] = new Dictionary<string, string> { { "V", Newtonsoft.Json.JsonConvert.SerializeObject(cols) } };
            h.Value = Newtonsoft.Json.JsonConvert.SerializeObject(layout);
        }

        /// <summary>Controls whose values a report's code SQL may use as parameters (the bound controls).</summary>
        protected virtual Dictionary<string, Control> CodeSQLParam()
        {
            Dictionary<string, Control> d = new Dictionary<string, Control>();
            if (CurEntity != null)
                foreach (DataMemberAttribute m in CurEntity.EntityFields.Values)
                {
                    Control c = string.IsNullOrEmpty(m.CtlName) ? null : FindBound(m.CtlName);
                    if (c != null) d[m.DbField] = c;
                }
            return d;
        }
        /// <summary>The code class of a component of a report; "" when none.</summary>
        protected virtual string CodeClass(string ComponentID) { return ""; }

        /// <summary>Renames grid column headers: the dictionary maps a field name to its caption.</summary>
        public void SetGridBQBM(object grid, Dictionary<string, string> captions)
        {
            if (grid == null || captions == null) return;
            foreach (KeyValuePair<string, string> kv in captions)
            {
                if (grid is gtAjaxGridView)
                {
                    gtAjaxGridViewColumn col = ((gtAjaxGridView)grid).FindColumnByFieldName(kv.Key);
                    if (col != null) col.HeaderText = kv.Value;
                }
                else if (grid is gtGridView)
                {
                    DataControlField col = ((gtGridView)grid).FindColumnByFieldName(kv.Key);
                    if (col != null) col.HeaderText = kv.Value;
                }
            }
        }
        #endregion
    }
}
