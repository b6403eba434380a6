// Stands in for the missing framework: the workflow-state choices of the query pages, filled from the
// process steps (WFSTEP) and the fixed to-do filter that the list pages switch on (W / H / A).
using System.Data;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;

namespace BraraRia.N_MODEL.Dialog
{
    public static class WorkFlowUtils
    {
        /// <summary>The steps of process wfCode (value WPID, text step name).</summary>
        public static void SetCheckedDropDownList_WFPROC(string wfCode, gtCheckedDropDownList list)
        {
            list.Items.Clear();
            AddSteps(wfCode, list.Items);
        }

        /// <summary>The to-do filter: W awaiting me, H handled by me, A all.</summary>
        public static void SetCombox_WFSW(int umid, CMISproSession session, gtComboBox combo)
        {
            combo.Items.Clear();
            combo.Items.Add(new ListItem("待处理", "W"));
            combo.Items.Add(new ListItem("已处理", "H"));
            combo.Items.Add(new ListItem("全部", "A"));
        }

        /// <summary>The steps of process wfCode (value WPID, text step name), after a blank item when addBlank.</summary>
        public static void SetListItemCollection_WFYWSW(string wfCode, ListItemCollection items, bool addBlank)
        {
            items.Clear();
            if (addBlank) items.Add(new ListItem("", ""));
            AddSteps(wfCode, items);
        }

        private static void AddSteps(string wfCode, ListItemCollection items)
        {
            foreach (DataRow step in TWorkflow.Utils.Steps(TWorkflow.Utils.ResolveWFID(wfCode)).Rows)
                items.Add(new ListItem(step["WP_NAME"].ToString().Trim(), step["WP_ID"].ToString().Trim()));
        }
    }
}
