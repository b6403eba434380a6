// Stand-in for the missing framework: the editable detail grid (gtAjaxGridView), its columns and column collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BraraRia.N_MODEL.Page;

namespace BraraRia.N_CONTROL
{
    /// <summary>A column of the editable grid, bound to one field of the rows.</summary>
    public class gtAjaxGridViewColumn
    {
        public gtAjaxGridViewColumn()
        {
            Visible = true;
            NumberDecimalPlace = -1;
            DataField = "";
            HeaderText = "";
        }

        public string DataField { get; set; }
        public string HeaderText { get; set; }
        public bool Visible { get; set; }
        public bool ReadOnly { get; set; }
        public Unit Width { get; set; }
        public TEditType EditType { get; set; }
        /// <summary>Decimals shown for a number column; -1 leaves the value as it is.</summary>
        public int NumberDecimalPlace { get; set; }
        /// <summary>A change of this column's value raises the grid's CalculateField.</summary>
        public bool CalculateField { get; set; }
        /// <summary>The column gets an input in the grid's filter row.</summary>
        public bool FilterColumn { get; set; }
        public TSearchModle SearchModle { get; set; }
        public TDateTimeEditKinds DateTimeEditKind { get; set; }
        public bool NumberIsQuantity { get; set; }

        internal bool IsNumber
        {
            get { return EditType == TEditType.FloatEdit || EditType == TEditType.NumberBox || EditType == TEditType.etNumber || NumberDecimalPlace >= 0; }
        }

        internal bool IsDropList
        {
            get { return EditType == TEditType.DropDownList || SearchModle == TSearchModle.smDropdownList; }
        }

        internal bool IsDropDown
        {
            get { return !IsDropList && (EditType == TEditType.DropDown || EditType == TEditType.cetLookupEdit || EditType == TEditType.InputBoxWithButton); }
        }
    }

    public class gtAjaxGridViewColumnCollection : System.Collections.CollectionBase
    {
        public gtAjaxGridViewColumn this[int index] { get { return (gtAjaxGridViewColumn)List[index]; } }
        public int Add(gtAjaxGridViewColumn column) { return List.Add(column); }
        public void Insert(int index, gtAjaxGridViewColumn column) { List.Insert(index, column); }
        public void Remove(gtAjaxGridViewColumn column) { List.Remove(column); }
        public int IndexOf(gtAjaxGridViewColumn column) { return List.IndexOf(column); }
    }

    /// <summary>
    /// The editable detail grid. DataSource + DataBind() load the rows; the rows' values are kept in view state
    /// and rendered as an HTML table whose editable cells are inputs named UniqueID$row$field. On a postback the
    /// posted values replace the kept ones (NewRows / GetValueByFieldName give them), a changed value in a column
    /// with CalculateField raises CalculateField and its ResultPairs are written back into that row.
    /// Each row of NewRows carries Attributes["EditAction"]: "" unchanged, "A" added, "E" edited, "D" deleted.
    /// A drop-down column's cell may hold "value|text" (as the module's queries give it): it shows the text and gives
    /// back the value only (GetValueByFieldName, the events' RowData, NewRows' cells).
    /// A hidden column's value stands at the end of its row in a hidden cell named by data-field, for the page's scripts.
    /// The toolbar (EnabledToolBar) posts back "Add", "Insert", "Copy", "Delete", "DeleteAll" and "Export".
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class gtAjaxGridView : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        private readonly gtAjaxGridViewColumnCollection columns = new gtAjaxGridViewColumnCollection();
        private List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();
        private List<string> actions = new List<string>();
        private List<GridViewRow> newRows;
        private List<GridViewRow> renderRows;
        private readonly List<KeyValuePair<int, string>> changed = new List<KeyValuePair<int, string>>();
        private readonly Dictionary<string, ListItemCollection> dropItems = new Dictionary<string, ListItemCollection>();
        private Dictionary<string, string> filterValues = new Dictionary<string, string>();
        private int updateLevel;

        public gtAjaxGridView() : base(HtmlTextWriterTag.Div)
        {
            SaveDataInfo = new TSaveDataInfo();
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public gtAjaxGridViewColumnCollection Columns { get { return columns; } }

        public object DataSource { get; set; }
        public TSaveDataInfo SaveDataInfo { get; set; }
        /// <summary>The page's header values for the events' MasterDataSet; when null they are read from the page's input controls by ID.</summary>
        public Dictionary<string, string> MasterData { get; set; }
        public bool SkipPostDataProcessing { get; set; }

        public bool CheckBox { get { return GetBool("CheckBox", false); } set { ViewState["CheckBox"] = value; } }
        public bool CanInsert { get { return GetBool("CanInsert", true); } set { ViewState["CanInsert"] = value; } }
        public bool CanInsertAtIndex { get { return GetBool("CanInsertAtIndex", false); } set { ViewState["CanInsertAtIndex"] = value; } }
        public bool CanDelete { get { return GetBool("CanDelete", true); } set { ViewState["CanDelete"] = value; } }
        public bool CanDeleteAll { get { return GetBool("CanDeleteAll", false); } set { ViewState["CanDeleteAll"] = value; } }
        public bool CanEdit { get { return GetBool("CanEdit", true); } set { ViewState["CanEdit"] = value; } }
        /// <summary>A read-only grid shows its values as text only, without Add/Insert/Copy/Delete/DeleteAll, and takes no posted edits or those commands.</summary>
        public bool ReadOnly { get { return GetBool("ReadOnly", false); } set { ViewState["ReadOnly"] = value; } }
        public bool EnabledToolBar { get { return GetBool("EnabledToolBar", true); } set { ViewState["EnabledToolBar"] = value; } }
        public bool EnabledFilterRow { get { return GetBool("EnabledFilterRow", false); } set { ViewState["EnabledFilterRow"] = value; } }
        public bool ShowPager { get { return GetBool("ShowPager", false); } set { ViewState["ShowPager"] = value; } }
        public bool ShowRecordCount { get { return GetBool("ShowRecordCount", true); } set { ViewState["ShowRecordCount"] = value; } }

        public int SelectedIndex
        {
            get { object o = ViewState["SelectedIndex"]; return o == null ? -1 : (int)o; }
            set { ViewState["SelectedIndex"] = value; }
        }

        /// <summary>The selected row's index in NewRows (the same index as SelectedIndex here).</summary>
        public int _SelectedIndex { get { return SelectedIndex; } set { SelectedIndex = value; } }

        /// <summary>Comma list of the ticked rows' indexes ("" when none).</summary>
        public string CheckedRows
        {
            get { return (string)ViewState["CheckedRows"] ?? ""; }
            set { ViewState["CheckedRows"] = value ?? ""; }
        }

        /// <summary>Rows that are not deleted.</summary>
        public int RowCount { get { return actions.Count(a => a != "D"); } }

        public event CalculateFieldEventHandler CalculateField;
        public event GetDropListColumnItemsEventHandler GetDropListColumnItems;
        public event GetDropDownColumnItemsEventHandler GetDropDownColumnItems;
        public event NewRecordEventHandler NewRecord;
        public event CopyRecordEventHandler CopyRecord;
        public event RowDoubleClickEventHandler RowDoubleClick;
        public event ColumnFilterEventHandler ColumnFilter;
        public event AjaxGridViewMenuClickEventHandler BeforeHeaderMenuClick;
        public event AjaxGridViewMenuClickEventHandler HeaderMenuClick;
        public event GridViewRowEventHandler RowDataBound;

        private bool GetBool(string key, bool def)
        {
            object o = ViewState[key];
            return o == null ? def : (bool)o;
        }

        // ---- data ----

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            data = new List<Dictionary<string, string>>();
            actions = new List<string>();
            foreach (Dictionary<string, string> row in ReadSource(DataSource, actions)) data.Add(row);
            CheckedRows = "";
            if (SelectedIndex >= data.Count) SelectedIndex = data.Count - 1;
            Invalidate();
        }

        /// <summary>The source's rows; each row's EditAction goes into actions: a DataRow's state (Modified "E", Added "A"), else "".</summary>
        private static IEnumerable<Dictionary<string, string>> ReadSource(object source, List<string> actions)
        {
            if (source is DataSet) source = ((DataSet)source).Tables.Count > 0 ? ((DataSet)source).Tables[0] : null;
            if (source is DataTable) source = ((DataTable)source).DefaultView;
            if (source == null) yield break;
            foreach (object item in (IEnumerable)source)
            {
                Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                DataRowView drv = item as DataRowView;
                DataRow dr = drv != null ? drv.Row : item as DataRow;
                actions.Add(dr == null ? "" : dr.RowState == DataRowState.Modified ? "E" : dr.RowState == DataRowState.Added ? "A" : "");
                if (dr != null)
                {
                    foreach (DataColumn c in dr.Table.Columns) row[c.ColumnName] = ToText(dr[c]);
                }
                else if (item is IDictionary<string, string>)
                {
                    foreach (KeyValuePair<string, string> kv in (IDictionary<string, string>)item) row[kv.Key] = kv.Value ?? "";
                }
                else
                {
                    foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(item)) row[p.Name] = ToText(p.GetValue(item));
                }
                yield return row;
            }
        }

        private static string ToText(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (v is IFormattable) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
            return v.ToString();
        }

        private void Invalidate()
        {
            newRows = null;
        }

        private GridViewRow MakeRow(int index)
        {
            GridViewRow row = new GridViewRow(index, index, DataControlRowType.DataRow, DataControlRowState.Normal);
            for (int c = 0; c < columns.Count; c++)
            {
                TableCell cell = new TableCell();
                cell.Text = Value(index, columns[c].DataField);
                row.Cells.Add(cell);
            }
            row.Attributes["EditAction"] = actions[index];
            return row;
        }

        /// <summary>Every row as it stands after the postback, deleted ones included (EditAction "D").</summary>
        public List<GridViewRow> NewRows
        {
            get
            {
                if (newRows == null)
                {
                    newRows = new List<GridViewRow>();
                    for (int i = 0; i < data.Count; i++) newRows.Add(MakeRow(i));
                }
                return newRows;
            }
        }

        /// <summary>The rows that are not deleted.</summary>
        public GridViewRowCollection Rows
        {
            get { return new GridViewRowCollection(new ArrayList(NewRows.Where(r => r.Attributes["EditAction"] != "D").ToList())); }
        }

        private string Raw(int index, string field)
        {
            string v;
            if (index < 0 || index >= data.Count || field == null) return "";
            return data[index].TryGetValue(field, out v) ? v ?? "" : "";
        }

        /// <summary>The value of a field in a row; a drop-down column's "value|text" cell gives its value only.</summary>
        private string Value(int index, string field)
        {
            return DropPart(field, Raw(index, field), true);
        }

        /// <summary>What a cell shows: a drop-down column's "value|text" cell shows its text.</summary>
        private string Text(int index, string field)
        {
            return DropPart(field, Raw(index, field), false);
        }

        private string DropPart(string field, string v, bool value)
        {
            gtAjaxGridViewColumn col = FindColumnByFieldName(field);
            int bar = v.IndexOf('|');
            if (col == null || !(col.IsDropList || col.IsDropDown) || bar < 0) return v;
            return value ? v.Substring(0, bar) : v.Substring(bar + 1);
        }

        private static int RowIndexOf(object row)
        {
            if (row is GridViewRow) return ((GridViewRow)row).RowIndex;
            if (row is int) return (int)row;
            return Convert.ToInt32(row, CultureInfo.InvariantCulture);
        }

        /// <summary>The value of a field in a row (a GridViewRow of NewRows/Rows or a row index).</summary>
        public string GetValueByFieldName(string fieldName, object row)
        {
            return Value(RowIndexOf(row), fieldName);
        }

        public int GetIndexByFieldName(string fieldName)
        {
            for (int i = 0; i < columns.Count; i++)
                if (string.Equals(columns[i].DataField, fieldName, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public gtAjaxGridViewColumn FindColumnByFieldName(string fieldName)
        {
            int i = GetIndexByFieldName(fieldName);
            return i < 0 ? null : columns[i];
        }

        /// <summary>The cell of a field in a row; a row of the grid has one cell per column, in Columns order.</summary>
        public TableCell GetCellByFieldName(string fieldName, GridViewRow row)
        {
            int i = GetIndexByFieldName(fieldName);
            if (i >= 0 && i < row.Cells.Count) return row.Cells[i];
            TableCell cell = new TableCell();
            cell.Text = Value(row.RowIndex, fieldName);
            return cell;
        }

        /// <summary>Sets a field of a row (by index in NewRows); the row counts as edited.</summary>
        public void EditNewRow(int rowIndex, string fieldName, string value)
        {
            if (rowIndex < 0 || rowIndex >= data.Count) return;
            data[rowIndex][fieldName] = value ?? "";
            if (actions[rowIndex] == "") actions[rowIndex] = "E";
            if (newRows != null && rowIndex < newRows.Count)
            {
                int c = GetIndexByFieldName(fieldName);
                if (c >= 0 && c < newRows[rowIndex].Cells.Count) newRows[rowIndex].Cells[c].Text = value ?? "";
                newRows[rowIndex].Attributes["EditAction"] = actions[rowIndex];
            }
        }

        public void EditRow(GridViewRow row, string fieldName, string value)
        {
            EditNewRow(row.RowIndex, fieldName, value);
        }

        /// <summary>Makes the edits visible in NewRows' cells.</summary>
        public void CommitEdit()
        {
            Invalidate();
        }

        public void BeginUpdate() { updateLevel++; }

        public void EndUpdate()
        {
            if (updateLevel > 0) updateLevel--;
            if (updateLevel == 0) CommitEdit();
        }

        public bool RowIsChecked(GridViewRow row)
        {
            return CheckedRows.Split(',').Contains(row.RowIndex.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Adds a row with the given values (marked "A") at index (or at the end when index is -1) and returns its index.</summary>
        public int AddRow(Dictionary<string, string> values, int index)
        {
            Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (gtAjaxGridViewColumn c in columns) row[c.DataField] = "";
            if (values != null) foreach (KeyValuePair<string, string> kv in values) row[kv.Key] = kv.Value ?? "";
            if (index < 0 || index > data.Count) index = data.Count;
            data.Insert(index, row);
            actions.Insert(index, "A");
            CheckedRows = "";
            SelectedIndex = index;
            Invalidate();
            return index;
        }

        /// <summary>Deletes a row: an added row is dropped, any other is marked "D".</summary>
        public void DeleteRow(int index)
        {
            if (index < 0 || index >= data.Count) return;
            if (actions[index] == "A")
            {
                data.RemoveAt(index);
                actions.RemoveAt(index);
            }
            else actions[index] = "D";
            Invalidate();
        }

        // ---- master data ----

        private Dictionary<string, string> CollectMaster(out Dictionary<string, Control> map)
        {
            map = new Dictionary<string, Control>();
            if (MasterData != null) return MasterData;
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (Page != null) Collect(Page, result, map);
            return result;
        }

        private void Collect(Control parent, Dictionary<string, string> result, Dictionary<string, Control> map)
        {
            foreach (Control c in parent.Controls)
            {
                if (c == this) continue;
                string id = c.ID;
                if (!string.IsNullOrEmpty(id) && !result.ContainsKey(id))
                {
                    string v = ReadControl(c);
                    if (v != null) { result[id] = v; map[id] = c; }
                }
                if (c.HasControls()) Collect(c, result, map);
            }
        }

        private static string ReadControl(Control c)
        {
            if (c is ListControl) return ((ListControl)c).SelectedValue;
            if (c is CheckBox) return ((CheckBox)c).Checked ? "Y" : "N";
            if (c is ITextControl) return ((ITextControl)c).Text ?? "";
            if (c is HiddenField) return ((HiddenField)c).Value ?? "";
            if (c is HtmlInputControl) return ((HtmlInputControl)c).Value ?? "";
            return null;
        }

        private void WriteMaster(Dictionary<string, string> before, Dictionary<string, string> after, Dictionary<string, Control> map)
        {
            foreach (KeyValuePair<string, string> kv in after)
            {
                Control c;
                string old;
                if (!map.TryGetValue(kv.Key, out c) || (before.TryGetValue(kv.Key, out old) && old == kv.Value)) continue;
                string v = kv.Value ?? "";
                if (c is ListControl) gtListUtils.Select((ListControl)c, v);
                else if (c is CheckBox) ((CheckBox)c).Checked = v == "Y";
                else if (c is ITextControl && c is IEditableTextControl || c is Label) ((ITextControl)c).Text = v;
                else if (c is HiddenField) ((HiddenField)c).Value = v;
                else if (c is HtmlInputControl) ((HtmlInputControl)c).Value = v;
            }
        }

        /// <summary>Runs an event handler with the master values and writes back those the handler changed.</summary>
        private void WithMaster(Action<Dictionary<string, string>> run)
        {
            Dictionary<string, Control> map;
            Dictionary<string, string> master = CollectMaster(out map);
            Dictionary<string, string> before = new Dictionary<string, string>(master);
            run(master);
            if (MasterData == null) WriteMaster(before, master, map);
        }

        private Dictionary<string, string> RowData(int index)
        {
            Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string field in data[index].Keys) row[field] = Value(index, field);
            return row;
        }

        // ---- postback ----

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string prefix = UniqueID + "$";
            string sel = postCollection[prefix + "sel"];
            int s;
            if (sel != null && int.TryParse(sel, out s)) SelectedIndex = s;
            if (postCollection[prefix + "chk$posted"] != null) CheckedRows = postCollection[prefix + "chk"] ?? "";
            filterValues = new Dictionary<string, string>();
            Dictionary<string, string> posted = new Dictionary<string, string>();
            HashSet<string> boxes = new HashSet<string>();
            foreach (string key in postCollection.AllKeys)
            {
                if (key == null || !key.StartsWith(prefix)) continue;
                string rest = key.Substring(prefix.Length);
                if (rest.StartsWith("f$")) filterValues[rest.Substring(2)] = postCollection[key] ?? "";
                else if (rest.StartsWith("cb$")) boxes.Add(rest.Substring(3));
                else posted[rest] = postCollection[key] ?? "";
            }
            foreach (string box in boxes) posted[box] = posted.ContainsKey(box) ? "Y" : "N";
            if (SkipPostDataProcessing || ReadOnly) posted.Clear();
            foreach (KeyValuePair<string, string> kv in posted)
            {
                string[] parts = kv.Key.Split(new[] { '$' }, 2);
                int r;
                if (parts.Length != 2 || !int.TryParse(parts[0], out r) || r < 0 || r >= data.Count || actions[r] == "D") continue;
                string kept = Value(r, parts[1]);
                if (boxes.Contains(kv.Key) ? (kept.Trim() == "Y") == (kv.Value == "Y") : SameValue(kept, kv.Value) || kv.Value == Text(r, parts[1])) continue;
                data[r][parts[1]] = kv.Value;
                if (actions[r] == "") actions[r] = "E";
                changed.Add(new KeyValuePair<int, string>(r, parts[1]));
            }
            Invalidate();
            return changed.Count > 0;
        }

        /// <summary>Whether a posted text stands for the kept value as it was shown (numbers rounded, dates cut to the day).</summary>
        private static bool SameValue(string kept, string posted)
        {
            string a = kept.Trim(), b = posted.Trim();
            if (a == b) return true;
            double x, y;
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                int places = b.Contains(".") ? b.Length - b.IndexOf('.') - 1 : 0;
                return Math.Round(x, Math.Min(places, 15), MidpointRounding.AwayFromZero) == y;
            }
            return b.Length == 10 && a.Length > 10 && a.StartsWith(b);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            foreach (KeyValuePair<int, string> ch in changed.ToList())
            {
                gtAjaxGridViewColumn col = FindColumnByFieldName(ch.Value);
                if (col != null && col.CalculateField) RaiseCalculateField(ch.Key, ch.Value);
            }
            changed.Clear();
        }

        /// <summary>Raises CalculateField for a field of a row and writes the ResultPairs back into the row.</summary>
        public void RaiseCalculateField(int rowIndex, string fieldName)
        {
            if (CalculateField == null || rowIndex < 0 || rowIndex >= data.Count) return;
            CalculateFieldEventArgs args = new CalculateFieldEventArgs();
            args.RowIndex = rowIndex;
            args.EventFieldName = fieldName;
            args.EventFieldValue = Value(rowIndex, fieldName);
            args.RowData = RowData(rowIndex);
            WithMaster(m => { args.MasterDataSet = m; CalculateField(this, args); });
            foreach (KeyValuePair<string, string> kv in args.ResultPairs) EditNewRow(rowIndex, kv.Key, kv.Value);
            Invalidate();
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string arg = eventArgument ?? "";
            string rest = arg.Contains("$") ? arg.Substring(arg.IndexOf('$') + 1) : "";
            string cmd = arg.Contains("$") ? arg.Substring(0, arg.IndexOf('$')) : arg;
            int r;
            int.TryParse(rest, out r);
            if (ReadOnly && (cmd == "Add" || cmd == "Insert" || cmd == "Copy" || cmd == "Delete" || cmd == "DeleteAll")) return;
            switch (cmd)
            {
                case "Add":
                case "Insert":
                    {
                        NewRecordEventArgs args = new NewRecordEventArgs();
                        if (NewRecord != null) WithMaster(m => { args.MasterDataSet = m; NewRecord(this, args); });
                        AddRow(args.ResultPairs, cmd == "Insert" && SelectedIndex >= 0 ? SelectedIndex : -1);
                        break;
                    }
                case "Copy":
                    {
                        if (SelectedIndex < 0 || SelectedIndex >= data.Count) break;
                        CopyRecordEventArgs args = new CopyRecordEventArgs();
                        args.RowIndex = SelectedIndex;
                        args.RowData = RowData(SelectedIndex);
                        if (CopyRecord != null) WithMaster(m => { args.MasterDataSet = m; CopyRecord(this, args); });
                        Dictionary<string, string> values = new Dictionary<string, string>(data[SelectedIndex], StringComparer.OrdinalIgnoreCase);
                        foreach (KeyValuePair<string, string> kv in args.ResultPairs) values[kv.Key] = kv.Value;
                        AddRow(values, SelectedIndex + 1);
                        break;
                    }
                case "Delete":
                    {
                        List<int> rows = CheckedRows.Split(',').Where(x => x != "").Select(int.Parse).ToList();
                        if (rows.Count == 0 && SelectedIndex >= 0) rows.Add(SelectedIndex);
                        foreach (int i in rows.OrderByDescending(x => x)) DeleteRow(i);
                        CheckedRows = "";
                        if (SelectedIndex >= data.Count) SelectedIndex = data.Count - 1;
                        break;
                    }
                case "DeleteAll":
                    for (int i = data.Count - 1; i >= 0; i--) DeleteRow(i);
                    CheckedRows = "";
                    SelectedIndex = -1;
                    break;
                case "Dbl":
                    SelectedIndex = r;
                    if (RowDoubleClick != null) RowDoubleClick(this, new RowDoubleClickEventArgs(r));
                    break;
                case "Filter":
                    if (ColumnFilter != null) ColumnFilter(this, new ColumnFilterEventArgs(MakeFilterRow()));
                    break;
                case "Menu":
                    {
                        AjaxGridViewMenuClickEventArgs args = new AjaxGridViewMenuClickEventArgs(rest, "");
                        if (BeforeHeaderMenuClick != null) BeforeHeaderMenuClick(this, args);
                        if (!args.Cancel && HeaderMenuClick != null) HeaderMenuClick(this, args);
                        break;
                    }
            }
        }

        private GridViewRow MakeFilterRow()
        {
            GridViewRow row = new GridViewRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
            for (int c = 0; c < columns.Count; c++)
            {
                string v;
                TableCell cell = new TableCell();
                cell.Text = filterValues.TryGetValue(columns[c].DataField, out v) ? v : "";
                row.Cells.Add(cell);
            }
            return row;
        }

        // ---- view state ----

        protected override object SaveViewState()
        {
            List<string> fields = new List<string>();
            foreach (Dictionary<string, string> row in data)
                foreach (string k in row.Keys)
                    if (!fields.Contains(k, StringComparer.OrdinalIgnoreCase)) fields.Add(k);
            ArrayList rows = new ArrayList();
            for (int i = 0; i < data.Count; i++)
            {
                string[] values = new string[fields.Count + 1];
                for (int f = 0; f < fields.Count; f++) values[f] = Raw(i, fields[f]);
                values[fields.Count] = actions[i];
                rows.Add(values);
            }
            return new Triplet(base.SaveViewState(), fields.ToArray(), rows);
        }

        protected override void LoadViewState(object savedState)
        {
            Triplet t = savedState as Triplet;
            if (t == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(t.First);
            string[] fields = (string[])t.Second;
            data = new List<Dictionary<string, string>>();
            actions = new List<string>();
            foreach (string[] values in (ArrayList)t.Third)
            {
                Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int f = 0; f < fields.Length; f++) row[fields[f]] = values[f];
                data.Add(row);
                actions.Add(values[fields.Length]);
            }
            Invalidate();
        }

        // ---- rendering ----

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            renderRows = new List<GridViewRow>();
            gtAjaxGridViewColumn[] cols = columns.Cast<gtAjaxGridViewColumn>().ToArray();
            for (int i = 0; i < data.Count; i++)
            {
                if (actions[i] == "D") continue;
                GridViewRow row = MakeRow(i);
                if (RowDataBound != null) RowDataBound(this, new GridViewRowEventArgs(row));
                renderRows.Add(row);
            }
            dropItems.Clear();
            if (!Enabled || !CanEdit || ReadOnly) return;
            foreach (GridViewRow row in renderRows)
            {
                foreach (gtAjaxGridViewColumn col in cols)
                {
                    if (!col.Visible || col.ReadOnly) continue;
                    ListItemCollection items = null;
                    if (col.IsDropList && GetDropListColumnItems != null)
                    {
                        GetDropListColumnItemsEventArgs args = new GetDropListColumnItemsEventArgs();
                        args.RowIndex = row.RowIndex;
                        args.EventFieldName = col.DataField;
                        args.RowData = RowData(row.RowIndex);
                        WithMaster(m => { args.MasterDataSet = m; GetDropListColumnItems(this, args); });
                        items = args.DropDownItems;
                    }
                    else if (col.IsDropDown && GetDropDownColumnItems != null)
                    {
                        GetDropDownColumnItemsEventArgs args = new GetDropDownColumnItemsEventArgs();
                        args.RowIndex = row.RowIndex;
                        args.EventFieldName = col.DataField;
                        args.RowData = RowData(row.RowIndex);
                        WithMaster(m => { args.MasterDataSet = m; GetDropDownColumnItems(this, args); });
                        items = args.DropDownItems;
                    }
                    if (items != null) dropItems[row.RowIndex + "$" + col.DataField] = items;
                }
            }
        }

        private string PostBack(string argument)
        {
            return Page.ClientScript.GetPostBackEventReference(this, argument);
        }

        private static string Enc(string s) { return HttpUtility.HtmlAttributeEncode(s ?? ""); }

        private static string CellStyle(TableCell cell, gtAjaxGridViewColumn col)
        {
            StringBuilder style = new StringBuilder();
            if (!col.Width.IsEmpty) style.Append("width:" + col.Width + ";");
            if (col.IsNumber) style.Append("text-align:right;");
            if (!string.IsNullOrEmpty(cell.Attributes["BackColor"])) style.Append("background-color:" + cell.Attributes["BackColor"] + ";");
            if (!string.IsNullOrEmpty(cell.Attributes["ForeColor"])) style.Append("color:" + cell.Attributes["ForeColor"] + ";");
            if (!cell.BackColor.IsEmpty) style.Append("background-color:" + System.Drawing.ColorTranslator.ToHtml(cell.BackColor) + ";");
            if (!cell.ForeColor.IsEmpty) style.Append("color:" + System.Drawing.ColorTranslator.ToHtml(cell.ForeColor) + ";");
            return style.ToString();
        }

        private static string Display(string value, gtAjaxGridViewColumn col)
        {
            double d;
            if (col.NumberDecimalPlace >= 0 && value.Trim() != "" &&
                double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return gtNumTextBox.Format(d, col.NumberDecimalPlace);
            return value;
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            if (renderRows == null) OnPreRender(EventArgs.Empty);
            string id = UniqueID;
            bool editable = Enabled && CanEdit && !ReadOnly;
            List<gtAjaxGridViewColumn> cols = columns.Cast<gtAjaxGridViewColumn>().Where(c => c.Visible).ToList();

            if (EnabledToolBar && Enabled)
            {
                w.Write("<div class=\"gtGridToolBar\">");
                if (!ReadOnly)
                {
                    if (CanInsert) ToolButton(w, "Add", "新增");
                    if (CanInsert && CanInsertAtIndex) ToolButton(w, "Insert", "插入");
                    if (CanInsert) ToolButton(w, "Copy", "复制");
                    if (CanDelete) ToolButton(w, "Delete", "删除");
                    if (CanDeleteAll) ToolButton(w, "DeleteAll", "全部删除");
                }
                ToolButton(w, "Menu$Export", "导出");
                w.Write("</div>");
            }

            w.Write("<input type=\"hidden\" name=\"" + id + "$sel\" id=\"" + ClientID + "_sel\" value=\"" + SelectedIndex + "\"/>");
            if (CheckBox) w.Write("<input type=\"hidden\" name=\"" + id + "$chk$posted\" value=\"1\"/>");
            w.Write("<table class=\"gtGrid\" border=\"1\" cellspacing=\"0\" cellpadding=\"2\" style=\"border-collapse:collapse\">");

            w.Write("<tr class=\"gtGridHeader\">");
            if (CheckBox) w.Write("<th><input type=\"checkbox\" onclick=\"var c=document.getElementsByName('" + id + "$chk');for(var i=0;i<c.length;i++)c[i].checked=this.checked;\"/></th>");
            foreach (gtAjaxGridViewColumn col in cols)
                w.Write("<th" + (col.Width.IsEmpty ? "" : " style=\"width:" + col.Width + "\"") + " data-field=\"" + Enc(col.DataField) + "\">" + HttpUtility.HtmlEncode(col.HeaderText) + "</th>");
            w.Write("</tr>");

            if (EnabledFilterRow)
            {
                w.Write("<tr class=\"gtGridFilter\">");
                if (CheckBox) w.Write("<td></td>");
                foreach (gtAjaxGridViewColumn col in cols)
                {
                    string v;
                    filterValues.TryGetValue(col.DataField, out v);
                    w.Write("<td>");
                    if (col.FilterColumn)
                        w.Write("<input type=\"text\" name=\"" + id + "$f$" + Enc(col.DataField) + "\" value=\"" + Enc(v) + "\" style=\"width:95%\" onchange=\"" + Enc(PostBack("Filter")) + "\"/>");
                    w.Write("</td>");
                }
                w.Write("</tr>");
            }

            HashSet<string> checkedRows = new HashSet<string>(CheckedRows.Split(','));
            foreach (GridViewRow row in renderRows)
            {
                int r = row.RowIndex;
                string rowStyle = row.BackColor.IsEmpty ? "" : "background-color:" + System.Drawing.ColorTranslator.ToHtml(row.BackColor) + ";";
                if (r == SelectedIndex) rowStyle += "outline:2px solid #3366cc;";
                w.Write("<tr class=\"gtGridRow\" data-row=\"" + r + "\" style=\"" + rowStyle + "\"" +
                    " onclick=\"document.getElementById('" + ClientID + "_sel').value='" + r + "';\"" +
                    " ondblclick=\"" + Enc(PostBack("Dbl$" + r)) + "\">");
                if (CheckBox)
                    w.Write("<td><input type=\"checkbox\" name=\"" + id + "$chk\" value=\"" + r + "\"" + (checkedRows.Contains(r.ToString()) ? " checked=\"checked\"" : "") + "/></td>");
                foreach (gtAjaxGridViewColumn col in cols)
                {
                    int c = columns.IndexOf(col);
                    string value = Value(r, col.DataField);
                    TableCell cell = c < row.Cells.Count ? row.Cells[c] : new TableCell { Text = value };
                    w.Write("<td style=\"" + CellStyle(cell, col) + "\">");
                    bool readOnly = !editable || col.ReadOnly || col.EditType == TEditType.etReadOnlyText;
                    string name = id + "$" + r + "$" + col.DataField;
                    string onchange = col.CalculateField ? " onchange=\"" + Enc(PostBack("Calc$" + r)) + "\"" : "";
                    ListItemCollection items;
                    if (col.EditType == TEditType.CheckBox)
                    {
                        bool on = value.Trim() == "Y" || value.Trim() == "1" || value.Trim().ToLower() == "true";
                        if (!readOnly) w.Write("<input type=\"hidden\" name=\"" + id + "$cb$" + r + "$" + Enc(col.DataField) + "\" value=\"1\"/>");
                        w.Write("<input type=\"checkbox\" value=\"Y\"" + (readOnly ? " disabled=\"disabled\"" : " name=\"" + Enc(name) + "\"") + (on ? " checked=\"checked\"" : "") + onchange + "/>");
                    }
                    else if (readOnly)
                    {
                        string text = cell.Text != value ? cell.Text : HttpUtility.HtmlEncode(Display(Text(r, col.DataField), col));
                        w.Write(text);
                    }
                    else if (dropItems.TryGetValue(r + "$" + col.DataField, out items) && col.IsDropList)
                    {
                        w.Write("<select name=\"" + Enc(name) + "\"" + onchange + ">");
                        bool found = false;
                        foreach (ListItem it in items)
                        {
                            bool sel = !found && it.Value.Trim() == value.Trim();
                            found |= sel;
                            w.Write("<option value=\"" + Enc(it.Value) + "\"" + (sel ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(it.Text) + "</option>");
                        }
                        if (!found) w.Write("<option value=\"" + Enc(value) + "\" selected=\"selected\">" + HttpUtility.HtmlEncode(Text(r, col.DataField)) + "</option>");
                        w.Write("</select>");
                    }
                    else
                    {
                        string list = "";
                        if (dropItems.TryGetValue(r + "$" + col.DataField, out items))
                        {
                            list = ClientID + "_dl_" + r + "_" + c;
                            w.Write("<datalist id=\"" + list + "\">");
                            foreach (ListItem it in items) w.Write("<option value=\"" + Enc(it.Value) + "\">" + HttpUtility.HtmlEncode(it.Text) + "</option>");
                            w.Write("</datalist>");
                        }
                        string type = col.EditType == TEditType.etDate ? "date" : "text";
                        string shown = type == "date" && value.Length >= 10 ? value.Substring(0, 10) : Display(Text(r, col.DataField), col);
                        w.Write("<input type=\"" + type + "\" name=\"" + Enc(name) + "\" value=\"" + Enc(shown) + "\"" + (list == "" ? "" : " list=\"" + list + "\"") +
                            " style=\"width:95%;" + (col.IsNumber ? "text-align:right;" : "") + "\"" + onchange + "/>");
                    }
                    w.Write("</td>");
                }
                foreach (gtAjaxGridViewColumn col in columns.Cast<gtAjaxGridViewColumn>().Where(c => !c.Visible))
                    w.Write("<td hidden=\"hidden\" data-field=\"" + Enc(col.DataField) + "\">" + HttpUtility.HtmlEncode(Text(r, col.DataField)) + "</td>");
                w.Write("</tr>");
            }
            w.Write("</table>");
            if (ShowRecordCount) w.Write("<div class=\"gtGridCount\">" + RowCount + "</div>");
        }

        private void ToolButton(HtmlTextWriter w, string argument, string text)
        {
            w.Write("<input type=\"button\" value=\"" + Enc(text) + "\" onclick=\"" + Enc(PostBack(argument)) + "\"/> ");
        }
    }
}
