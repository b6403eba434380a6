// Stands in for the missing framework: the workflow engine, as a plain stand-in (not a rebuilt engine).
//
// A process is a short fixed list of steps kept as data (stubs/tsql.sql):
//   WFPROC(WF_ID, WF_CODE, WF_NAME, WF_QY 'Y' = in use, WF_DISPATCHER)
//   WFSTEP(WF_ID, WP_ID, WP_NAME, WP_XH order, WP_AWAITER ',id,' (blank = whoever started the instance),
//          WP_BZSWID business state, WP_EDIT 'Y' = the awaiter may edit the document, WP_TJ condition 'PARAM=VALUE' or blank)
//   The last step (by WP_XH) is the stop step (WP_ID 'ZZZZ'); reaching it ends the instance.
// An instance is a row of WFINST(WI_WFID, WI_INST, WI_WPID, WI_AWAITER, WI_HANDLER, WI_STARTER, WI_STATE '0'/'9',
//   WI_ACTNAME, WI_OPINION, WI_SJ); a document mirrors it in its own columns <TABLE>_WFID, _WFINST, _WPID,
//   _WFAWAITER, _WFHANDLER, _ACTNAME.
//
// API for the page and entity bases:
//   bool RunAction(string wfCode, string table, string keyField, string keyValue, TWFAction action,
//                  TWFActionParam param, params IWFHooks[] hooks)
//     Runs one action (wfaSUBMIT and its spellings, or BACK) by CurUserID on the document row
//     table.keyField = keyValue, starting an instance of process wfCode first when the row has none.
//     Inside one transaction on dbe (the request's shared DBERP database, so hooks that ask for "DBERP" join it):
//     CanSubmit (submit only) and WFBeforeAction of every hook, then the move, then WFAfterAction(.., true)
//     and the document's WF columns. A hook that refuses, or a move the engine refuses (ErrorText says why),
//     rolls everything back and returns false. Call ConfirmWFAction before it.
//   bool NewDocInst(string wfCode, string table, string keyField, string keyValue)
//     Starts an instance for a newly saved document and writes its WF columns.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW;

namespace BraraRia.N_MISPRO
{
    public class TWorkflow
    {
        /// <summary>So that TWorkflow.Utils.X reaches the static helpers of namespace N_WORKFLOW.TWorkflow.</summary>
        public class Utils : global::BraraRia.N_WORKFLOW.TWorkflow.Utils { }

        private readonly CMISproSession session;
        private string starter = "";
        private bool ended;

        public TWorkflow(CMISproSession session)
        {
            this.session = session;
            CurUserID = session != null ? session.UserId : "";
            Enabled = true;
            dbe = TContextDatabases.GetDatabase("DBERP");
            WFRights = new TWFRights();
            UserInfo = new TWFUserInfo();
            Params = new Dictionary<string, string>();
            WAend = DateTime.Now;
        }

        public TWorkflow(CMISproSession session, System.Web.Caching.Cache cache) : this(session) { }

        public string WFID { get; set; } = "";
        public double WFInst { get; set; }
        public string WPID { get; set; } = "";
        /// <summary>The users awaited at the current step, comma-wrapped (",id1,id2,").</summary>
        public string Awaiter { get; set; } = "";
        /// <summary>The users who have acted on the instance, comma-wrapped.</summary>
        public string Handler { get; set; } = "";
        public string CurUserID { get; set; }
        public int UMID { get; set; }
        /// <summary>When false, actions are refused.</summary>
        public bool Enabled { get; set; }
        /// <summary>True when the user given to WFInfo is not awaited at the current step.</summary>
        public bool ReadOnly { get; set; }
        /// <summary>The engine's database and transaction; hooks run their SQL through it.</summary>
        public TDatabase dbe { get; private set; }
        public TWFRights WFRights { get; private set; }
        public TWFUserInfo UserInfo { get; private set; }
        /// <summary>When the last action ended.</summary>
        public DateTime WAend { get; private set; }
        /// <summary>The process parameters the hooks gave for the running action (used by step conditions).</summary>
        public Dictionary<string, string> Params { get; private set; }
        /// <summary>Why the engine refused the last action; "" when it did not.</summary>
        public string ErrorText { get; private set; } = "";

        // ---- process data -------------------------------------------------------------------------

        public string GetWFID(string code)
        {
            return Utils.ResolveWFID(code);
        }

        public string GetWPName(string wfid, string wpid)
        {
            DataRow step = Utils.FindStep(Utils.ResolveWFID(wfid), wpid);
            return step == null ? "" : step["WP_NAME"].ToString().Trim();
        }

        public string GetWFActionName(TWFAction action)
        {
            switch (action)
            {
                case TWFAction.wfaSTART: return "启动";
                case TWFAction.wfaSUBMIT: return "提交";
                case TWFAction.BACK: return "退回";
                case TWFAction.AUTO: return "自动调度";
                default: return "继续";
            }
        }

        public object WFGetStartWPID(string wfid)
        {
            DataTable steps = Utils.Steps(Utils.ResolveWFID(wfid));
            return steps.Rows.Count == 0 ? "" : steps.Rows[0]["WP_ID"].ToString().Trim();
        }

        public bool WFIsStopWPID(string wfid, string wpid)
        {
            DataTable steps = Utils.Steps(Utils.ResolveWFID(wfid));
            return steps.Rows.Count > 0 && steps.Rows[steps.Rows.Count - 1]["WP_ID"].ToString().Trim() == (wpid ?? "").Trim();
        }

        /// <summary>Lines "WPID=name": the given step, then the step that follows it.</summary>
        public string WFGetNextWFP(string wfid, object wpid)
        {
            DataTable steps = Utils.Steps(Utils.ResolveWFID(wfid));
            int i = Utils.IndexOf(steps, Convert.ToString(wpid));
            if (i < 0) return "";
            string text = Line(steps.Rows[i]);
            int next = NextIndex(steps, i);
            if (next >= 0) text += "\r\n" + Line(steps.Rows[next]);
            return text;
        }

        private static string Line(DataRow step)
        {
            return step["WP_ID"].ToString().Trim() + "=" + step["WP_NAME"].ToString().Trim();
        }

        /// <summary>The users awaited at a step, without the wrapping commas; "" when the step awaits its starter.</summary>
        public string WFGetNextAwaiter(string wfid, string wpid)
        {
            DataRow step = Utils.FindStep(Utils.ResolveWFID(wfid), wpid);
            return step == null ? "" : step["WP_AWAITER"].ToString().Trim().Trim(',');
        }

        public string WFGetDispatcher(string wfid)
        {
            SqlBuilder sql = new SqlBuilder(dbe);
            sql.Add(" select WF_DISPATCHER from WFPROC where WF_ID=:pWFID ");
            sql.ParamByName("pWFID").Value = Utils.ResolveWFID(wfid);
            DataSet ds = dbe.OpenDataSet(sql);
            return ds.Tables[0].Rows.Count == 0 ? "" : ds.Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>A where-condition for the documents of process wfCode that await userId.</summary>
        public string GetWhereAgent(string wfCode, string userId, string awaiterField, string wfidField, string wpidField)
        {
            return "(" + wfidField + "='" + Quote(Utils.ResolveWFID(wfCode)) + "' and " + awaiterField
                + " like '%," + Quote(userId) + ",%')";
        }

        private static string Quote(string s)
        {
            return (s ?? "").Trim().Replace("'", "''");
        }

        // ---- instances ----------------------------------------------------------------------------

        public string GetWPID(object wfid, object inst)
        {
            DataRow row = Utils.Instance(Utils.ResolveWFID(Convert.ToString(wfid)), ToInst(inst));
            return row == null ? "" : row["WI_WPID"].ToString().Trim();
        }

        /// <summary>Loads an instance as seen by userId: its step, awaiters, handlers, and that user's rights.</summary>
        public void WFInfo(string wfid, double inst, string userId)
        {
            WFRights.Clear();
            string id = Utils.ResolveWFID(wfid);
            DataRow row = Utils.Instance(id, inst);
            if (row == null)
            {
                // A document not yet in a flow is its author's draft.
                WFID = id; WFInst = inst; WPID = ""; Awaiter = ""; Handler = ""; starter = ""; ended = false;
                ReadOnly = false;
                WFRights.Grant(TWFRight.EDIT);
                WFRights.Grant(TWFRight.RG_OPEN);
                return;
            }
            Load(row);
            SetRights(userId);
        }

        private void SetRights(string userId)
        {
            string user = "," + (userId ?? "").Trim() + ",";
            WFRights.Clear();
            ReadOnly = ended || !Awaiter.Contains(user);
            DataRow step = Utils.FindStep(WFID, WPID);
            if (!ReadOnly && step != null && step["WP_EDIT"].ToString().Trim() == "Y")
                WFRights.Grant(TWFRight.EDIT);
            if (Awaiter.Contains(user) || Handler.Contains(user) || starter == (userId ?? "").Trim())
                WFRights.Grant(TWFRight.RG_OPEN);
        }

        private void Load(DataRow row)
        {
            WFID = row["WI_WFID"].ToString().Trim();
            WFInst = Convert.ToDouble(row["WI_INST"]);
            WPID = row["WI_WPID"].ToString().Trim();
            Awaiter = row["WI_AWAITER"].ToString().Trim();
            Handler = row["WI_HANDLER"].ToString().Trim();
            starter = row["WI_STARTER"].ToString().Trim();
            ended = row["WI_STATE"].ToString().Trim() == "9";
        }

        /// <summary>Starts an instance of process wfid by userId at its first step.</summary>
        public void WFNewInst(string wfid, string userId)
        {
            string id = Utils.ResolveWFID(wfid);
            DataTable steps = Utils.Steps(id);
            if (steps.Rows.Count == 0)
                throw new InvalidOperationException("No workflow process " + wfid);
            dbe.BeginTrans();
            try
            {
                SqlBuilder sql = new SqlBuilder(dbe);
                sql.Add(" select coalesce(max(WI_INST),0)+1 from WFINST where WI_WFID=:pWFID ");
                sql.ParamByName("pWFID").Value = id;
                double inst = Convert.ToDouble(dbe.OpenDataSet(sql).Tables[0].Rows[0][0]);
                starter = (userId ?? "").Trim();
                WFID = id;
                WFInst = inst;
                WPID = steps.Rows[0]["WP_ID"].ToString().Trim();
                Awaiter = AwaiterOf(steps.Rows[0]);
                Handler = "";
                ended = false;
                WAend = DateTime.Now;
                sql = new SqlBuilder(dbe);
                sql.Add(" insert into WFINST(WI_WFID,WI_INST,WI_WPID,WI_AWAITER,WI_HANDLER,WI_STARTER,WI_STATE,WI_ACTNAME,WI_OPINION,WI_SJ) ");
                sql.Add(" values(:pWFID,:pINST,:pWPID,:pAWAITER,:pHANDLER,:pSTARTER,'0',:pACTNAME,' ',:pSJ) ");
                sql.ParamByName("pWFID").Value = WFID;
                sql.ParamByName("pINST").Value = WFInst;
                sql.ParamByName("pWPID").Value = WPID;
                sql.ParamByName("pAWAITER").Value = Awaiter;
                sql.ParamByName("pHANDLER").Value = " ";
                sql.ParamByName("pSTARTER").Value = starter;
                sql.ParamByName("pACTNAME").Value = GetWFActionName(TWFAction.wfaSTART);
                sql.ParamByName("pSJ").Value = WAend;
                dbe.ExecSQL(sql);
                dbe.CommitTrans();
            }
            catch
            {
                dbe.RollbackTrans();
                throw;
            }
            SetRights(userId);
        }

        /// <summary>
        /// Submits the instance for userId: to param.sNextWPID, or else to the next step whose condition holds;
        /// the awaiters become param.sNextAwaiter, or else the step's own. False (ErrorText says why) when refused.
        /// </summary>
        public bool WFSubmit(string wfid, double inst, string userId, TWFActionParam param)
        {
            if (!Prepare(wfid, inst, userId)) return false;
            DataTable steps = Utils.Steps(WFID);
            int cur = Utils.IndexOf(steps, WPID);
            string nextWPID = param != null ? (param.sNextWPID ?? "").Trim() : "";
            int next = nextWPID != "" ? Utils.IndexOf(steps, nextWPID) : NextIndex(steps, cur);
            if (next < 0) return Refuse("没有可提交的下一工作节点");
            string awaiter = param != null ? (param.sNextAwaiter ?? "").Trim() : "";
            if (awaiter.Trim(',') == "") awaiter = AwaiterOf(steps.Rows[next]);
            return Move(steps, next, awaiter, userId, TWFAction.wfaSUBMIT, param != null ? param.sOpinion : "");
        }

        /// <summary>Sends the instance back to the step before the current one.</summary>
        public bool WFBack(string wfid, double inst, string userId, string opinion)
        {
            if (!Prepare(wfid, inst, userId)) return false;
            DataTable steps = Utils.Steps(WFID);
            int prev = -1;
            for (int i = Utils.IndexOf(steps, WPID) - 1; i >= 0; i--)
                if (Applies(steps.Rows[i])) { prev = i; break; }
            if (prev < 0) return Refuse("已是第一个工作节点，不能退回");
            return Move(steps, prev, AwaiterOf(steps.Rows[prev]), userId, TWFAction.BACK, opinion);
        }

        private bool Prepare(string wfid, double inst, string userId)
        {
            ErrorText = "";
            if (!Enabled) return Refuse("工作流未启用");
            DataRow row = Utils.Instance(Utils.ResolveWFID(wfid), inst);
            if (row == null) return Refuse("工作流实例不存在");
            Load(row);
            if (ended) return Refuse("工作流已结束");
            if (!Awaiter.Contains("," + (userId ?? "").Trim() + ",")) return Refuse("当前用户不是待处理人");
            return true;
        }

        private bool Refuse(string why)
        {
            ErrorText = why;
            return false;
        }

        private int NextIndex(DataTable steps, int cur)
        {
            for (int i = cur + 1; i < steps.Rows.Count; i++)
                if (Applies(steps.Rows[i]) || i == steps.Rows.Count - 1) return i;
            return -1;
        }

        /// <summary>A step applies unless its condition "PARAM=VALUE" names a parameter with another value.</summary>
        private bool Applies(DataRow step)
        {
            string cond = step["WP_TJ"].ToString().Trim();
            if (cond == "") return true;
            int eq = cond.IndexOf('=');
            string name = eq < 0 ? cond : cond.Substring(0, eq).Trim();
            string value = eq < 0 ? "Y" : cond.Substring(eq + 1).Trim();
            string given;
            return Params.TryGetValue(name, out given) && given.Trim() == value;
        }

        private string AwaiterOf(DataRow step)
        {
            string a = step["WP_AWAITER"].ToString().Trim().Trim(',');
            if (a == "") a = starter;
            return a == "" ? "" : "," + a + ",";
        }

        private bool Move(DataTable steps, int to, string awaiter, string userId, TWFAction action, string opinion)
        {
            bool stop = to == steps.Rows.Count - 1;
            WPID = steps.Rows[to]["WP_ID"].ToString().Trim();
            Awaiter = stop ? "" : awaiter;
            Handler = AddUser(Handler, userId);
            ended = stop;
            WAend = DateTime.Now;
            SaveInst(GetWFActionName(action), opinion);
            SetRights(userId);
            return true;
        }

        private static string AddUser(string list, string userId)
        {
            string id = (userId ?? "").Trim();
            list = (list ?? "").Trim();
            if (id == "" || list.Contains("," + id + ",")) return list;
            return (list == "" ? "," : list) + id + ",";
        }

        private void SaveInst(string actName, string opinion)
        {
            SqlBuilder sql = new SqlBuilder(dbe);
            sql.Add(" update WFINST set WI_WPID=:pWPID, WI_AWAITER=:pAWAITER, WI_HANDLER=:pHANDLER, WI_STATE=:pSTATE, ");
            sql.Add("        WI_ACTNAME=:pACTNAME, WI_OPINION=:pOPINION, WI_SJ=:pSJ ");
            sql.Add("  where WI_WFID=:pWFID and WI_INST=:pINST ");
            sql.ParamByName("pWPID").Value = WPID;
            sql.ParamByName("pAWAITER").Value = Awaiter == "" ? " " : Awaiter;
            sql.ParamByName("pHANDLER").Value = Handler == "" ? " " : Handler;
            sql.ParamByName("pSTATE").Value = ended ? "9" : "0";
            sql.ParamByName("pACTNAME").Value = actName;
            sql.ParamByName("pOPINION").Value = string.IsNullOrEmpty(opinion) ? " " : opinion;
            sql.ParamByName("pSJ").Value = WAend;
            sql.ParamByName("pWFID").Value = WFID;
            sql.ParamByName("pINST").Value = WFInst;
            dbe.ExecSQL(sql);
        }

        /// <summary>
        /// Moves an instance to nextWPID as a dispatcher, with the awaiters and handlers given;
        /// action "9" ends the instance.
        /// </summary>
        public void WFDispatch(string wfid, double inst, string dispatcher, string action, string outcome, string nextWPID,
            string notifier, string awaiter, string handler)
        {
            WFDispatch(wfid, inst, dispatcher, action, outcome, nextWPID, notifier, awaiter, handler, "", "", "");
        }

        public void WFDispatch(string wfid, double inst, string dispatcher, string action, string outcome, string nextWPID,
            string notifier, string awaiter, string handler, string startTime, string endTime, string opinion)
        {
            ErrorText = "";
            if (!Enabled) { Refuse("工作流未启用"); return; }
            DataRow row = Utils.Instance(Utils.ResolveWFID(wfid), inst);
            if (row == null) { Refuse("工作流实例不存在"); return; }
            Load(row);
            if (Utils.FindStep(WFID, nextWPID) == null) { Refuse("工作节点不存在"); return; }
            WPID = nextWPID.Trim();
            ended = (action ?? "").Trim() == "9" || WFIsStopWPID(WFID, WPID);
            Awaiter = ended ? "" : (awaiter ?? "").Trim();
            Handler = (handler ?? "").Trim();
            WAend = DateTime.Now;
            SaveInst(GetWFActionName(TWFAction.AUTO), opinion);
        }

        public void WFDelete(string wfid, double inst)
        {
            SqlBuilder sql = new SqlBuilder(dbe);
            sql.Add(" delete from WFINST where WI_WFID=:pWFID and WI_INST=:pINST ");
            sql.ParamByName("pWFID").Value = Utils.ResolveWFID(wfid);
            sql.ParamByName("pINST").Value = inst;
            dbe.ExecSQL(sql);
        }

        /// <summary>True when userId has nothing left to do in the instance.</summary>
        public bool WFWorkIsDone(string wfid, double inst, string userId)
        {
            DataRow row = Utils.Instance(Utils.ResolveWFID(wfid), inst);
            if (row == null) return true;
            return row["WI_STATE"].ToString().Trim() == "9"
                || !row["WI_AWAITER"].ToString().Contains("," + (userId ?? "").Trim() + ",");
        }

        /// <summary>When the loaded instance does not await the user, the page's input controls are locked.</summary>
        public void SetFormRights(System.Web.UI.Page page, object wfid, TControlState state)
        {
            if (!ReadOnly || page == null) return;
            Lock(page);
        }

        private static void Lock(System.Web.UI.Control parent)
        {
            foreach (System.Web.UI.Control c in parent.Controls)
            {
                if (c is TextBox || c is ListControl || c is CheckBox)
                    ((WebControl)c).Enabled = false;
                Lock(c);
            }
        }

        // ---- actions on documents (called by the page and entity bases) -------------------------

        public bool NewDocInst(string wfCode, string table, string keyField, string keyValue)
        {
            WFNewInst(GetWFID(wfCode), CurUserID);
            return WriteDoc(table, keyField, keyValue, TWFAction.wfaSTART) > 0;
        }

        public bool RunAction(string wfCode, string table, string keyField, string keyValue, TWFAction action,
            TWFActionParam param, params IWFHooks[] hooks)
        {
            ErrorText = "";
            if (!Enabled) return Refuse("工作流未启用");
            if (action != TWFAction.wfaSUBMIT && action != TWFAction.BACK)
                return Refuse("不支持的工作流操作：" + GetWFActionName(action));
            if (param == null) param = new TWFActionParam();
            dbe.BeginTrans();
            try
            {
                bool done = Act(wfCode, table, keyField, keyValue, action, param, hooks);
                if (done) dbe.CommitTrans();
                else dbe.RollbackTrans();
                return done;
            }
            catch
            {
                dbe.RollbackTrans();
                throw;
            }
        }

        private bool Act(string wfCode, string table, string keyField, string keyValue, TWFAction action,
            TWFActionParam param, IWFHooks[] hooks)
        {
            SqlBuilder sql = new SqlBuilder(dbe);
            sql.Add(" select " + table + "_WFID, " + table + "_WFINST from " + table + " where " + keyField + "=:pKEY ");
            sql.ParamByName("pKEY").Value = keyValue;
            DataTable doc = dbe.OpenDataSet(sql).Tables[0];
            if (doc.Rows.Count == 0) return Refuse("单据不存在");
            string wfid = doc.Rows[0][0].ToString().Trim();
            double inst = ToInst(doc.Rows[0][1]);
            if (wfid == "" || Utils.Instance(wfid, inst) == null)
                NewDocInst(wfCode, table, keyField, keyValue);
            else
                WFInfo(wfid, inst, CurUserID);
            if (ReadOnly) return Refuse(ended ? "工作流已结束" : "当前用户不是待处理人");

            GetParams(hooks);
            bool can = true;
            if (action == TWFAction.wfaSUBMIT)
                foreach (IWFHooks h in hooks)
                    if (can && !h.CanSubmit()) can = false;
            foreach (IWFHooks h in hooks)
                if (can) h.WFBeforeAction(this, action, ref can);
            if (!can)
            {
                foreach (IWFHooks h in hooks) h.WFAfterAction(this, action, false);
                return false;
            }

            bool done = action == TWFAction.BACK
                ? WFBack(WFID, WFInst, CurUserID, param.sOpinion)
                : WFSubmit(WFID, WFInst, CurUserID, param);
            foreach (IWFHooks h in hooks) h.WFAfterAction(this, action, done);
            if (!done) return false;
            WriteDoc(table, keyField, keyValue, action);
            return true;
        }

        private void GetParams(IWFHooks[] hooks)
        {
            Params.Clear();
            List<string> names = new List<string>();
            foreach (IWFHooks h in hooks) h.WFOnGetParamName(ref names);
            foreach (string name in names)
            {
                foreach (IWFHooks h in hooks)
                {
                    string value = "";
                    bool ok = false;
                    h.WFOnGetParam(this, name, ref value, ref ok);
                    if (ok) { Params[name] = value; break; }
                }
            }
        }

        private int WriteDoc(string table, string keyField, string keyValue, TWFAction action)
        {
            SqlBuilder sql = new SqlBuilder(dbe);
            sql.Add(" update " + table + " set " + table + "_WFID=:pWFID, " + table + "_WFINST=:pWFINST, ");
            sql.Add("   " + table + "_WPID=:pWPID, " + table + "_WFAWAITER=:pAWAITER, " + table + "_WFHANDLER=:pHANDLER, ");
            sql.Add("   " + table + "_ACTNAME=:pACTNAME where " + keyField + "=:pKEY ");
            sql.ParamByName("pWFID").Value = WFID;
            sql.ParamByName("pWFINST").Value = WFInst;
            sql.ParamByName("pWPID").Value = WPID;
            sql.ParamByName("pAWAITER").Value = Awaiter == "" ? " " : Awaiter;
            sql.ParamByName("pHANDLER").Value = Handler == "" ? " " : Handler;
            sql.ParamByName("pACTNAME").Value = GetWFActionName(action);
            sql.ParamByName("pKEY").Value = keyValue;
            return dbe.ExecSQL(sql);
        }

        private static double ToInst(object value)
        {
            double d;
            return double.TryParse(Convert.ToString(value).Trim(), out d) ? d : 0;
        }
    }
}

namespace BraraRia.N_WORKFLOW.TWorkflow
{
    /// <summary>Static look-ups on the process data and the instances (also reached as N_MISPRO.TWorkflow.Utils).</summary>
    public class Utils
    {
        protected Utils() { }

        /// <summary>The business state a step of a process (by id or code) stands for; "" when unknown.</summary>
        public static string WFGetBZSWID(string wfid, string wpid)
        {
            DataRow step = FindStep(ResolveWFID(wfid), wpid);
            return step == null ? "" : step["WP_BZSWID"].ToString().Trim();
        }

        /// <summary>The steps (comma-separated WPIDs) of a process that stand for business state bzswid.</summary>
        public static string WFGetYHSWID(object wfid, string bzswid)
        {
            List<string> ids = new List<string>();
            foreach (DataRow step in Steps(ResolveWFID(Convert.ToString(wfid))).Rows)
                if (step["WP_BZSWID"].ToString().Trim() == (bzswid ?? "").Trim())
                    ids.Add(step["WP_ID"].ToString().Trim());
            return string.Join(",", ids);
        }

        public static string WfGetAWAITER(string wfid, double inst)
        {
            DataRow row = Instance(ResolveWFID(wfid), inst);
            return row == null ? "" : row["WI_AWAITER"].ToString().Trim();
        }

        public static string WfGetHandler(string wfid, double inst)
        {
            DataRow row = Instance(ResolveWFID(wfid), inst);
            return row == null ? "" : row["WI_HANDLER"].ToString().Trim();
        }

        /// <summary>Whether the process with this code is set up and in use.</summary>
        public static bool QYWFByWFVID(string code)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select WF_ID from WFPROC where WF_CODE=:pCODE and WF_QY='Y' ");
            sql.ParamByName("pCODE").Value = (code ?? "").Trim();
            return db.OpenDataSet(sql).Tables[0].Rows.Count > 0;
        }

        internal static string ResolveWFID(string idOrCode)
        {
            string key = (idOrCode ?? "").Trim();
            if (key == "") return "";
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select WF_ID from WFPROC where WF_ID=:pKEY or WF_CODE=:pKEY ");
            sql.ParamByName("pKEY").Value = key;
            DataTable t = db.OpenDataSet(sql).Tables[0];
            return t.Rows.Count == 0 ? "" : t.Rows[0][0].ToString().Trim();
        }

        internal static DataTable Steps(string wfid)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select WP_ID, WP_NAME, WP_XH, WP_AWAITER, WP_BZSWID, WP_EDIT, WP_TJ from WFSTEP ");
            sql.Add("  where WF_ID=:pWFID order by WP_XH ");
            sql.ParamByName("pWFID").Value = wfid ?? "";
            return db.OpenDataSet(sql).Tables[0];
        }

        internal static int IndexOf(DataTable steps, string wpid)
        {
            for (int i = 0; i < steps.Rows.Count; i++)
                if (steps.Rows[i]["WP_ID"].ToString().Trim() == (wpid ?? "").Trim()) return i;
            return -1;
        }

        internal static DataRow FindStep(string wfid, string wpid)
        {
            DataTable steps = Steps(wfid);
            int i = IndexOf(steps, wpid);
            return i < 0 ? null : steps.Rows[i];
        }

        internal static DataRow Instance(string wfid, double inst)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select WI_WFID, WI_INST, WI_WPID, WI_AWAITER, WI_HANDLER, WI_STARTER, WI_STATE from WFINST ");
            sql.Add("  where WI_WFID=:pWFID and WI_INST=:pINST ");
            sql.ParamByName("pWFID").Value = wfid ?? "";
            sql.ParamByName("pINST").Value = inst;
            DataTable t = db.OpenDataSet(sql).Tables[0];
            return t.Rows.Count == 0 ? null : t.Rows[0];
        }
    }
}
