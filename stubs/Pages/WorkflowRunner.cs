// Stands in for the missing framework: the page bases' workflow button (submit, or send back from its
// menu) and the workflow start of a newly saved bill, run through the workflow stand-in
// (TWorkflow.RunAction / NewDocInst).
using System;
using System.Collections.Generic;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_WORKFLOW;

namespace BraraRia.N_MODEL.Page
{
    using Control = System.Web.UI.Control;
    using Table = System.Web.UI.WebControls.Table;
    using DataTable = System.Data.DataTable;
    using SqlBuilder = BraraRia.N_MISPRO.Data.SqlBuilder;

    internal static class WorkflowRunner
    {
        /// <summary>The workflow code the module registered for its pages (AddModulePage with type "W").</summary>
        internal static string RegisteredCode(int umid)
        {
            foreach (ModulePage p in BraraRia.N_MISPRO.Mac.Pages)
                if (p.Umid == umid && !string.IsNullOrEmpty(p.WfId)) return p.WfId;
            return "";
        }

        /// <summary>The master's workflow button: a click submits; its menu offers 提交 and 退回 (send back).</summary>
        internal static void WireButton(Control master, Action<TWFAction> run)
        {
            gtToolButton b = master == null ? null : master.FindControl("btnWorkflow") as gtToolButton;
            if (b == null) return;
            if (b.Nodes.Count == 0)
            {
                b.Nodes.Add(new gtTreeNode(TWFAction.wfaSUBMIT.ToString(), "提交"));
                b.Nodes.Add(new gtTreeNode(TWFAction.BACK.ToString(), "退回"));
            }
            b.Click += (s, e) => run(TWFAction.wfaSUBMIT);
            b.MenuItemClick += (s, value) => run(value == TWFAction.BACK.ToString() ? TWFAction.BACK : TWFAction.wfaSUBMIT);
        }

        /// <summary>List page: submits the selected document (keys from the grid) to its next step, or sends it back.</summary>
        internal static void Run(SingleGridBase page, TPageParams keys, TWFAction action)
        {
            TableMapAttribute map = page.CurEntity == null ? null : page.CurEntity.EntityTable;
            if (map == null || !map.IsWorkFlow || page.DataKeyNames == null || page.DataKeyNames.Length == 0) return;
            string code = RegisteredCode(page.UMID);
            if (code == "") { page.ShowMessage("模块未设置工作流！"); return; }
            if (!page.RunConfirm(action)) return;
            TWorkflow wf = page._CurWorkFlow;
            wf.Enabled = true;
            string keyField = page.DataKeyNames[0];
            bool done = wf.RunAction(code, map.DbTableName, keyField, keys.GetRTrimString(keyField), action,
                new TWFActionParam(), (IWFHooks)page);
            if (!done && wf.ErrorText != "") page.ShowMessage(wf.ErrorText);
            if (done) page.RefreshAfterWorkflow();
        }

        /// <summary>Bill page: submits the loaded bill to its next step, or sends it back.</summary>
        internal static void RunBill(BDOBillBase page, TWFAction action)
        {
            EntityObject entity = page.CurEntity;
            if (entity == null || !entity.EntityTable.IsWf) return;
            string key = KeyField(entity);
            string value = page.BoundValue(entity, key);
            if (value == "") { page.ShowMessage("请先保存单据！"); return; }
            if (!page.RunConfirm(action)) return;
            TWorkflow wf = page._CurWorkFlow;
            wf.Enabled = true;
            bool done = wf.RunAction(Code(page), entity.EntityTable.Table, key, value, action,
                new TWFActionParam(), new EntityHooks(entity));
            if (!done) page.ShowMessage(wf.ErrorText != "" ? wf.ErrorText : entity.WarningMsg);
            page.ReloadAfterWorkflow();
        }

        /// <summary>A newly inserted bill under workflow gets its instance (the page reads WFID/WFInst/WPID after).</summary>
        internal static void StartBill(BDOBillBase page)
        {
            EntityObject entity = page.CurEntity;
            if (entity == null || !entity.EntityTable.IsWf) return;
            string key = KeyField(entity);
            string value = Convert.ToString(entity.GetField(key)).Trim();
            if (key == "" || value == "") return;
            TWorkflow wf = page._CurWorkFlow;
            wf.Enabled = true;
            wf.NewDocInst(Code(page), entity.EntityTable.Table, key, value);
        }

        private static string Code(BDOBillBase page)
        {
            string id = page.WorkFlowId == null ? "" : page.WorkFlowId.ToString().Trim();
            return id != "" ? id : RegisteredCode(page.UMID);
        }

        internal static string KeyField(EntityObject entity)
        {
            foreach (DataMemberAttribute m in entity.EntityFields.Values)
                if (m.IsKey) return m.DbField;
            return "";
        }
    }

    /// <summary>The bill entity's workflow hooks.</summary>
    internal class EntityHooks : IWFHooks
    {
        private readonly EntityObject entity;
        public EntityHooks(EntityObject entity) { this.entity = entity; }
        public bool CanSubmit() { return entity.CanSubmit(); }
        public void WFBeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction) { entity.WFBeforeAction(Sender, Action, ref CanAction); }
        public void WFAfterAction(TWorkflow Sender, TWFAction Action, bool ActionIsDone) { entity.WFAfterAction(Sender, Action, ActionIsDone); }
        public void WFOnGetParamName(ref List<string> ParamList) { entity.WFOnGetParamName(ref ParamList); }
        public void WFOnGetParam(TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess) { entity.WFOnGetParam(Sender, ParamName, ref Value, ref Succeess); }
    }
}
