// Stand-in for the missing framework: the list grid (gtGridView) with its tick-box column, row selection and double-click.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.N_CONTROL
{
    /// <summary>The edit description of a list-grid column (ColumnsEx); NumberDecimalPlace formats the column's cells.</summary>
    public class gtGridView_Column : BoundField
    {
        public gtGridView_Column() { NumberDecimalPlace = -1; }

        public int NumberDecimalPlace { get; set; }
        public TDateTimeEditKinds DateTimeEditKins { get; set; }
        public TEditType EditType { get; set; }
        public bool ShowHint { get; set; }
    }

    /// <summary>
    /// A GridView that: selects a row on click (SelectedIndex posts back in a hidden field), raises RowDoubleClick on a
    /// double click (after OnClientDblClick, which can cancel it with "return false;"), renders a tick-box column when
    /// CheckBox is true (CheckedRowIndexs = comma list of ticked row indexes), and records the sort column and order.
    /// </summary>
    public class gtGridView : GridView, IPostBackDataHandler
    {
        private readonly List<gtGridView_Column> columnsEx = new List<gtGridView_Column>();

        public List<gtGridView_Column> ColumnsEx { get { return columnsEx; } }

        public bool CheckBox
        {
            get { object o = ViewState["CheckBox"]; return o != null && (bool)o; }
            set { ViewState["CheckBox"] = value; }
        }

        public string CheckedRowIndexs
        {
            get { return (string)ViewState["CheckedRowIndexs"] ?? ""; }
            set { ViewState["CheckedRowIndexs"] = value ?? ""; }
        }

        /// <summary>Client script run on a row's double click before the postback.</summary>
        public string OnClientDblClick
        {
            get { return (string)ViewState["OnClientDblClick"] ?? ""; }
            set { ViewState["OnClientDblClick"] = value; }
        }

        public string SortField
        {
            get { return (string)ViewState["SortField"] ?? ""; }
            set { ViewState["SortField"] = value; }
        }

        /// <summary>The sort direction (a SortDirection).</summary>
        public object SortOrder
        {
            get { return ViewState["SortOrder"] ?? SortDirection.Ascending; }
            set { ViewState["SortOrder"] = value; }
        }

        public event RowDoubleClickEventHandler RowDoubleClick;

        /// <summary>Opens the grid on the query's own order; on a postback the sort chosen by a header click stays, so a second click reverses it.</summary>
        public void SetDefaultSortExpression()
        {
            if (Page != null && Page.IsPostBack) return;
            SortField = "";
            SortOrder = SortDirection.Ascending;
        }

        public DataControlField FindColumnByFieldName(string fieldName)
        {
            foreach (DataControlField f in Columns)
            {
                BoundField b = f as BoundField;
                if (b != null && string.Equals(b.DataField, fieldName, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }

        public gtGridView_Column FindColumnExByFieldName(string fieldName)
        {
            gtGridView_Column c = columnsEx.FirstOrDefault(x => string.Equals(x.DataField, fieldName, StringComparison.OrdinalIgnoreCase));
            return c ?? FindColumnByFieldName(fieldName) as gtGridView_Column;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string sel = postCollection[UniqueID + "$sel"];
            int s;
            if (!string.IsNullOrEmpty(sel) && int.TryParse(sel, out s) && s != SelectedIndex) SelectedIndex = s;
            if (postCollection[UniqueID + "$chk$posted"] != null) CheckedRowIndexs = postCollection[UniqueID + "$chk"] ?? "";
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != null && eventArgument.StartsWith("Dbl$"))
            {
                int r = int.Parse(eventArgument.Substring(4), CultureInfo.InvariantCulture);
                SelectedIndex = r;
                if (RowDoubleClick != null) RowDoubleClick(this, new RowDoubleClickEventArgs(r));
                return;
            }
            base.RaisePostBackEvent(eventArgument);
        }

        protected override void OnSorting(GridViewSortEventArgs e)
        {
            if (SortField == e.SortExpression)
                SortOrder = SortDirection.Ascending.Equals(SortOrder) ? SortDirection.Descending : SortDirection.Ascending;
            else
            {
                SortField = e.SortExpression;
                SortOrder = SortDirection.Ascending;
            }
            base.OnSorting(e);
        }

        protected override void OnDataBinding(EventArgs e)
        {
            CheckedRowIndexs = "";
            base.OnDataBinding(e);
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                foreach (gtGridView_Column ex in columnsEx)
                {
                    if (ex.NumberDecimalPlace < 0) continue;
                    for (int i = 0; i < Columns.Count && i < e.Row.Cells.Count; i++)
                    {
                        BoundField b = Columns[i] as BoundField;
                        double d;
                        if (b == null || !string.Equals(b.DataField, ex.DataField, StringComparison.OrdinalIgnoreCase)) continue;
                        if (double.TryParse(HttpUtility.HtmlDecode(e.Row.Cells[i].Text).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                            e.Row.Cells[i].Text = gtNumTextBox.Format(d, ex.NumberDecimalPlace);
                    }
                }
            }
            base.OnRowDataBound(e);
        }

        /// <summary>The selection, double-click and tick-box parts are added to the table only while rendering, so the rows' view state keeps its cell order.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (Page != null && Controls.Count > 0 && Controls[0] is Table)
            {
                HashSet<string> ticked = new HashSet<string>(CheckedRowIndexs.Split(','));
                foreach (TableRow tr in ((Table)Controls[0]).Rows)
                {
                    GridViewRow row = tr as GridViewRow;
                    if (row == null) continue;
                    if (row.RowType == DataControlRowType.DataRow)
                    {
                        int r = row.RowIndex;
                        row.Attributes["onclick"] = "document.getElementById('" + ClientID + "_sel').value='" + r + "';" +
                            "var t=this.parentNode.rows;for(var i=0;i<t.length;i++)t[i].style.outline='';this.style.outline='2px solid #3366cc';" +
                            row.Attributes["onclick"];
                        row.Attributes["ondblclick"] = OnClientDblClick + Page.ClientScript.GetPostBackEventReference(this, "Dbl$" + r) + ";";
                        if (r == SelectedIndex) row.Style["outline"] = "2px solid #3366cc";
                    }
                    if (!CheckBox) continue;
                    TableCell cell = row.RowType == DataControlRowType.Header ? new TableHeaderCell() : new TableCell();
                    if (row.RowType == DataControlRowType.DataRow)
                        cell.Text = "<input type=\"checkbox\" name=\"" + UniqueID + "$chk\" value=\"" + row.RowIndex + "\"" +
                            (ticked.Contains(row.RowIndex.ToString(CultureInfo.InvariantCulture)) ? " checked=\"checked\"" : "") + "/>";
                    else if (row.RowType == DataControlRowType.Header)
                        cell.Text = "<input type=\"checkbox\" onclick=\"var c=document.getElementsByName('" + UniqueID + "$chk');for(var i=0;i<c.length;i++)c[i].checked=this.checked;\"/>";
                    if (row.RowType == DataControlRowType.Pager && row.Cells.Count > 0) row.Cells[0].ColumnSpan += 1;
                    else row.Cells.AddAt(0, cell);
                }
            }
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$sel\" id=\"" + ClientID + "_sel\" value=\"" + SelectedIndex + "\"/>");
            if (CheckBox) writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$chk$posted\" value=\"1\"/>");
            base.Render(writer);
        }
    }
}
