// Stands in for the missing framework: confirmation round trip, dialog-to-opener script,
// attachment settings and the attachment link key.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.N_MODEL.Page
{
    using Control = System.Web.UI.Control;
    using Table = System.Web.UI.WebControls.Table;
    using DataTable = System.Data.DataTable;
    using SqlBuilder = BraraRia.N_MISPRO.Data.SqlBuilder;

    /// <summary>
    /// Asks the user over a postback round trip. Ask(key) renders a confirm() that stores Y/N in a
    /// hidden field and posts the same event again; GetValue(key) is "" until then.
    /// </summary>
    public class TConfirm
    {
        public enum cBtnText { YesNo, btYesNoCancel, EditSave, YN }

        public const string FieldName = "__GTCONFIRM";
        private readonly System.Web.UI.Page page;
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        private Dictionary<string, string> answers;

        public cBtnText ShowBtnText { get; set; }

        public TConfirm(System.Web.UI.Page page) { this.page = page; }

        /// <summary>Answers posted back, kept as "key=Y;key2=N".</summary>
        private Dictionary<string, string> Answers
        {
            get
            {
                if (answers == null)
                {
                    answers = new Dictionary<string, string>();
                    string posted = page.IsPostBack ? page.Request.Form[FieldName] : null;
                    if (!string.IsNullOrEmpty(posted))
                        foreach (string part in posted.Split(';'))
                        {
                            int i = part.IndexOf('=');
                            if (i > 0) answers[HttpUtility.UrlDecode(part.Substring(0, i))] = part.Substring(i + 1);
                        }
                }
                return answers;
            }
        }

        public void Register(string key, string text) { texts[key] = text; }

        public string GetValue(string key)
        {
            string v;
            return Answers.TryGetValue(key, out v) ? v : "";
        }

        public void Clear() { Answers.Clear(); }

        /// <summary>Asks the registered question; the answer comes back with the same event re-posted.</summary>
        public void Ask(string key)
        {
            string text;
            if (!texts.TryGetValue(key, out text)) text = key;
            string target = page.Request.Form["__EVENTTARGET"];
            string argument = page.Request.Form["__EVENTARGUMENT"] ?? "";
            string button = null;
            if (string.IsNullOrEmpty(target))
            {
                // A submit button posted the form: its name is the one form key naming a button.
                foreach (string k in page.Request.Form.AllKeys)
                    if (k != null && page.FindControl(k) is IButtonControl) { button = k; break; }
            }
            StringBuilder prior = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Answers)
                prior.Append(HttpUtility.UrlEncode(kv.Key)).Append('=').Append(kv.Value).Append(';');
            string js = "(function(){var a=confirm(" + Js(text) + ")?'Y':'N';"
                + "var f=document.forms[0];var h=f.elements['" + FieldName + "'];"
                + "if(!h){h=document.createElement('input');h.type='hidden';h.name='" + FieldName + "';f.appendChild(h);}"
                + "h.value=" + Js(prior.ToString()) + "+" + Js(HttpUtility.UrlEncode(key) + "=") + "+a;";
            if (button != null)
                js += "var b=document.createElement('input');b.type='hidden';b.name=" + Js(button) + ";b.value='1';f.appendChild(b);f.submit();";
            else
                js += "__doPostBack(" + Js(target ?? "") + "," + Js(argument) + ");";
            js += "})();";
            ScriptManager_Register(page, "gtConfirm_" + key, js);
        }

        internal static string Js(string s)
        {
            return HttpUtility.JavaScriptStringEncode(s ?? "", true);
        }

        internal static void ScriptManager_Register(System.Web.UI.Page page, string key, string script)
        {
            page.ClientScript.RegisterStartupScript(page.GetType(), key, script, true);
        }
    }

    /// <summary>Script a dialog runs in its opener: set control values, click buttons, close itself.</summary>
    public class DialogOperationScript
    {
        private readonly System.Web.UI.Page owner;
        private readonly StringBuilder script = new StringBuilder();

        public DialogOperationScript(System.Web.UI.Page owner) { this.owner = owner; }

        public void SetOwnerControlValue(string controlId, string value)
        {
            script.Append("gtOwnerSet(" + TConfirm.Js(controlId) + "," + TConfirm.Js(value) + ");");
        }

        public void ClickOwnerButton(string buttonId)
        {
            script.Append("gtOwnerClick(" + TConfirm.Js(buttonId) + ");");
        }

        public void CloseSelf() { script.Append("window.close();"); }

        public void Execute()
        {
            TConfirm.ScriptManager_Register(owner, "gtDialogOperation_" + Guid.NewGuid().ToString("N"), script.ToString());
            script.Clear();
        }
    }

    /// <summary>Which table and row the attachment dialog updates.</summary>
    public class TAttachDoc
    {
        public string WorkTableName { get; set; }
        public string UpdCondition { get; set; }
        public string FJSFieldName { get; set; }
        public string FJSComponentName { get; set; }
    }
}

namespace BraraRia.N_MODEL.Dialog
{
    public static class AttachDocDlg
    {
        /// <summary>
        /// Encodes a link payload with a key: the UTF-8 bytes are combined with the key's bytes and
        /// written as base64. It is a plain reversible encoding, not protection.
        /// </summary>
        public static string EncryptString(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            byte[] k = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(key) ? " " : key);
            for (int i = 0; i < data.Length; i++) data[i] ^= k[i % k.Length];
            return Convert.ToBase64String(data);
        }
    }
}
