// Stands in for the missing framework: the workflow engine's small types (actions, action parameters,
// rights, user names) and the hook interface through which pages and entities take part in an action.
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_WORKFLOW
{
    /// <summary>A workflow action. Submitting has three spellings in the module; they are one action.</summary>
    public enum TWFAction
    {
        wfaSTART,
        wfaSUBMIT,
        waSubmit = wfaSUBMIT,
        效验符合 = wfaSUBMIT,
        BACK,
        AUTO,
        CONTINUE
    }

    /// <summary>What a submit carries: the opinion and, when the caller chooses them, the next step and awaiters.</summary>
    public class TWFActionParam
    {
        public string sOpinion = "";
        public string sNextWFID = "";
        public string sNextWPID = "";
        public string sNextAwaiter = "";
        public string sNextNotifier = "";
        public string sWFState = "";
        public string sWPState = "";
    }

    public enum TWFRight
    {
        EDIT,
        Edit = EDIT,
        RG_OPEN
    }

    /// <summary>The rights the current user holds on the loaded instance (set by TWorkflow.WFInfo).</summary>
    public class TWFRights
    {
        private readonly HashSet<TWFRight> rights = new HashSet<TWFRight>();

        public bool HasRight(TWFRight right) { return rights.Contains(right); }

        internal void Clear() { rights.Clear(); }

        internal void Grant(TWFRight right) { rights.Add(right); }
    }

    /// <summary>User names for comma-wrapped user id lists (",id1,id2,"), read from the user table SYSUSER.</summary>
    public class TWFUserInfo
    {
        public string GetUserNames(string userIds)
        {
            List<string> names = new List<string>();
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            foreach (string part in (userIds ?? "").Split(','))
            {
                string id = part.Trim();
                if (id == "" || id == "&nbsp;") continue;
                SqlBuilder sql = new SqlBuilder(db);
                sql.Add(" select SUUSERNAME from SYSUSER where SUUSERID=:pID ");
                sql.ParamByName("pID").Value = id;
                DataSet ds = db.OpenDataSet(sql);
                names.Add(ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0][0].ToString().Trim() : id);
            }
            return string.Join(",", names);
        }
    }

    /// <summary>
    /// The hooks a page or an entity offers to a workflow action (TWorkflow.RunAction). EntityObject's own
    /// WF* members and CanSubmit match these names; the page bases implement them explicitly, forwarding to
    /// Master_BeforeAction, Master_wfAfterActionEvent, Master_wfOnGetParamName/Event and CanSubmit.
    /// All run inside the action's transaction (sender.dbe).
    /// </summary>
    public interface IWFHooks
    {
        /// <summary>Asked before a submit; false refuses it.</summary>
        bool CanSubmit();
        void WFBeforeAction(global::BraraRia.N_MISPRO.TWorkflow Sender, TWFAction Action, ref bool CanAction);
        void WFAfterAction(global::BraraRia.N_MISPRO.TWorkflow Sender, TWFAction Action, bool ActionIsDone);
        void WFOnGetParamName(ref List<string> ParamList);
        void WFOnGetParam(global::BraraRia.N_MISPRO.TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess);
    }
}
