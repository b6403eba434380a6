// Stands in for the missing framework: the master pages' classes. Their markup (toolbar buttons,
// hidden fields and the MainContent place holder) is in stubs/*.master. The page bases wire the
// toolbar buttons to their Master_* handlers (OperationBase.InitPage).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;

namespace BraraRia.N_MODEL.Page
{
    using Control = System.Web.UI.Control;
    using Table = System.Web.UI.WebControls.Table;
    using DataTable = System.Data.DataTable;
    using SqlBuilder = BraraRia.N_MISPRO.Data.SqlBuilder;

    public class MasterOperation : MasterPage
    {
        protected void SetVisible(string id, bool value)
        {
            Control c = FindControl(id);
            if (c != null) c.Visible = value;
        }

        protected bool GetVisible(string id)
        {
            Control c = FindControl(id);
            return c != null && c.Visible;
        }

        public gtTreeView LeftTreeView { get { return FindControl("LeftTreeView") as gtTreeView; } }
        /// <summary>The place holder the page's content sits in.</summary>
        public Control ContentFormControl { get { return FindControl("MainContent"); } }
        public Panel PnlQuery { get { return FindControl("PnlQuery") as Panel; } }
        public Panel PnlBill { get { return FindControl("PnlBill") as Panel; } }
        public gtToolButton BtnOK { get { return FindControl("btnOK") as gtToolButton; } }
        public gtToolButton BtnCancel { get { return FindControl("btnCancel") as gtToolButton; } }

        public bool BtnQueryVisible { get { return GetVisible("btnQuery"); } set { SetVisible("btnQuery", value); } }
        public bool BtnReportVisible { get { return GetVisible("btnPrint"); } set { SetVisible("btnPrint", value); } }

        public bool EnableNewBtn { get { return GetVisible("btnNew"); } set { SetVisible("btnNew", value); } }
        public bool EnableInsertBtn { get { return GetVisible("btnNew"); } set { SetVisible("btnNew", value); } }
        public bool EnableViewBtn { get { return GetVisible("btnView"); } set { SetVisible("btnView", value); } }
        public bool EnableEditBtn { get { return GetVisible("btnEdit"); } set { SetVisible("btnEdit", value); } }
        public bool EnableCopyBtn { get { return GetVisible("btnCopy"); } set { SetVisible("btnCopy", value); } }
        public bool EnableDeleteBtn { get { return GetVisible("btnDelete"); } set { SetVisible("btnDelete", value); } }
        public bool EnableQueryBtn { get { return GetVisible("btnQuery"); } set { SetVisible("btnQuery", value); } }
        public bool EnableSaveBtn { get { return GetVisible("btnSave"); } set { SetVisible("btnSave", value); } }
        public bool EnableCancelBtn { get { return GetVisible("btnCancel"); } set { SetVisible("btnCancel", value); } }
        public bool EnableAttachBtn { get { return GetVisible("btnAttach"); } set { SetVisible("btnAttach", value); } }
        public bool EnablePrintBtn { get { return GetVisible("btnPrint"); } set { SetVisible("btnPrint", value); } }
        public bool EnableRefreshBtn { get { return GetVisible("btnRefresh"); } set { SetVisible("btnRefresh", value); } }
        public bool EnableWorkflowBtn { get { return GetVisible("btnWorkflow"); } set { SetVisible("btnWorkflow", value); } }
    }

    public class MasterSingleGrid : MasterOperation
    {
        public gtButton StandardCopyButton { get { return FindControl("btnCopy") as gtButton; } }
    }

    public class MasterSingleCard : MasterOperation { }

    public class MasterSingleQuery : MasterOperation { }

    public class MasterBDOBill : MasterOperation
    {
        /// <summary>Whether the bill may be edited now (set by the page base from rights and workflow).</summary>
        public bool CanEdit
        {
            get { return ViewState["CanEdit"] == null || (bool)ViewState["CanEdit"]; }
            set { ViewState["CanEdit"] = value; }
        }
    }

    public class MasterTreeGrid : MasterOperation { }
}
