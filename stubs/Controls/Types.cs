// Stand-in for the missing framework: the controls' enums, event-args types and small holder types.
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace BraraRia.N_CONTROL
{
    /// <summary>How a grid column edits its value. DropDownList and DropDown are the drop columns whose items the
    /// grid asks for through GetDropListColumnItems (a closed list) and GetDropDownColumnItems (suggestions).</summary>
    public enum TEditType
    {
        Default, etText, etNumber, etDate, etReadOnlyText, FloatEdit, NumberBox, CheckBox, DateTimeEdit,
        InputBoxWithButton, cetEdit, cetDateTime, cetLookupEdit, DropDownList, DropDown
    }

    public enum TDateTimeEditKinds { DateTime, cdtDateTime, dtetSec }

    public enum DSaveDataFlag { Normal, None }

    public enum DDropMode { Outsiding }

    public enum gtFillPattern { SolidForeground }

    /// <summary>Whether the page base saves the grid's rows (Normal) or leaves it to the page (None).</summary>
    public class TSaveDataInfo
    {
        public TSaveDataInfo() { SaveDataFlag = DSaveDataFlag.Normal; }
        public DSaveDataFlag SaveDataFlag { get; set; }
    }

    /// <summary>A value changed in a column with CalculateField: the handler adds the fields to change to ResultPairs.</summary>
    public class CalculateFieldEventArgs : EventArgs
    {
        public CalculateFieldEventArgs()
        {
            RowData = new Dictionary<string, string>();
            MasterDataSet = new Dictionary<string, string>();
            ResultPairs = new Dictionary<string, string>();
        }
        public int RowIndex { get; set; }
        public string EventFieldName { get; set; }
        public string EventFieldValue { get; set; }
        public Dictionary<string, string> RowData { get; set; }
        public Dictionary<string, string> MasterDataSet { get; set; }
        public Dictionary<string, string> ResultPairs { get; set; }
    }

    public class GetDropListColumnItemsEventArgs : EventArgs
    {
        public GetDropListColumnItemsEventArgs()
        {
            RowData = new Dictionary<string, string>();
            MasterDataSet = new Dictionary<string, string>();
            DropDownItems = new ListItemCollection();
        }
        public int RowIndex { get; set; }
        public string EventFieldName { get; set; }
        public Dictionary<string, string> RowData { get; set; }
        public Dictionary<string, string> MasterDataSet { get; set; }
        public ListItemCollection DropDownItems { get; set; }
    }

    /// <summary>The same fields for a suggestion (drop-down) column as for a closed list.</summary>
    public class GetDropDownColumnItemsEventArgs : GetDropListColumnItemsEventArgs
    {
    }

    /// <summary>Add-row: the handler puts the new row's values into ResultPairs.</summary>
    public class NewRecordEventArgs : EventArgs
    {
        public NewRecordEventArgs()
        {
            MasterDataSet = new Dictionary<string, string>();
            ResultPairs = new Dictionary<string, string>();
        }
        public Dictionary<string, string> MasterDataSet { get; set; }
        public Dictionary<string, string> ResultPairs { get; set; }
    }

    /// <summary>Copy-row: the new row takes the copied row's values (RowData) overridden by ResultPairs.</summary>
    public class CopyRecordEventArgs : EventArgs
    {
        public CopyRecordEventArgs()
        {
            MasterDataSet = new Dictionary<string, string>();
            ResultPairs = new Dictionary<string, string>();
            RowData = new Dictionary<string, string>();
        }
        public int RowIndex { get; set; }
        public Dictionary<string, string> RowData { get; set; }
        public Dictionary<string, string> MasterDataSet { get; set; }
        public Dictionary<string, string> ResultPairs { get; set; }
    }

    public class RowDoubleClickEventArgs : EventArgs
    {
        public RowDoubleClickEventArgs(int rowIndex) { RowIndex = rowIndex; }
        public int RowIndex { get; private set; }
    }

    /// <summary>The filter row's cells (one per column, in Columns order) hold the entered filter texts.</summary>
    public class ColumnFilterEventArgs : EventArgs
    {
        public ColumnFilterEventArgs(GridViewRow filterRow) { FilterRow = filterRow; }
        public GridViewRow FilterRow { get; private set; }
    }

    /// <summary>A header-menu command (e.g. "Export") of a grid column; Cancel stops the click handler.</summary>
    public class AjaxGridViewMenuClickEventArgs : EventArgs
    {
        public AjaxGridViewMenuClickEventArgs(string menuValue, string fieldName)
        {
            MenuValue = menuValue;
            FieldName = fieldName;
        }
        public string MenuValue { get; private set; }
        public string FieldName { get; private set; }
        public bool Cancel { get; set; }
    }

    public class gtTreeViewNodeEventArgs : EventArgs
    {
        public gtTreeViewNodeEventArgs(gtTreeViewNode node) { Node = node; }
        public gtTreeViewNode Node { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>A node dragged onto another node.</summary>
    public class gtTreeViewDragEventArgs : EventArgs
    {
        public gtTreeViewDragEventArgs(gtTreeViewNode sourceNode, gtTreeViewNode targetNode)
        {
            SourceNode = sourceNode;
            TargetNode = targetNode;
        }
        public gtTreeViewNode SourceNode { get; private set; }
        public gtTreeViewNode TargetNode { get; private set; }
    }

    public delegate void CalculateFieldEventHandler(object sender, CalculateFieldEventArgs e);
    public delegate void GetDropListColumnItemsEventHandler(object sender, GetDropListColumnItemsEventArgs e);
    public delegate void GetDropDownColumnItemsEventHandler(object sender, GetDropDownColumnItemsEventArgs e);
    public delegate void NewRecordEventHandler(object sender, NewRecordEventArgs e);
    public delegate void CopyRecordEventHandler(object sender, CopyRecordEventArgs e);
    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
    public delegate void ColumnFilterEventHandler(object sender, ColumnFilterEventArgs e);
    public delegate void AjaxGridViewMenuClickEventHandler(object sender, AjaxGridViewMenuClickEventArgs e);
    public delegate void gtTreeViewNodeEventHandler(object sender, gtTreeViewNodeEventArgs e);
    public delegate void gtTreeViewDragEventHandler(object sender, gtTreeViewDragEventArgs e);
}
