// Stands in for the missing framework: page parameters and the page/control state enums.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace BraraRia.N_MISPRO
{
    /// <summary>How a page is asked to open. Spellings that mean the same mode share a value.</summary>
    public enum TPageCallAction
    {
        Browse = 0, browse = 0, pcaBrowse = 0, pcaView = 0, CaNormal = 0,
        AddNew = 1, CaNew = 1, paCAppend = 1, pcaAppend = 1,
        paCEdit = 2, 双击单击各地修改 = 2,
        Copy = 3,
        ShowModal = 4, OpenModuleDialog = 4, caCallback = 4, 双击OK按钮 = 4
    }

    /// <summary>State of a card or list. Spellings that mean the same state share a value.</summary>
    public enum TControlState
    {
        Normal = 0, Browse = 0, View = 0, Open = 0, Select = 0, csView = 0, tcBrowser = 0, BILLDOIN = 0,
        New = 1, Insert = 1, Add = 1, ADD = 1, A = 1, Append = 1, BILLADD = 1, csAdd = 1, csInsert = 1, tcAdd = 1, 添加新单 = 1,
        Edit = 2, Update = 2, BeginEdit = 2, csUpdate = 2, lcsEdit = 2, scsModify = 2, tcEdit = 2, 修改单据 = 2, 修改已有 = 2,
        Copy = 3, tcCopy = 3,
        Delete = 4, csDelete = 4,
        Save = 5,
        csFind = 6
    }

    /// <summary>
    /// Parameters a page is opened with. Plain strings travel in the query string; "ext" strings
    /// (long values) travel in the session under a key named in the query string.
    /// </summary>
    public class TPageParams
    {
        public const string CallActionKey = "_CA";
        public const string TitleKey = "_TITLE";
        public const string ExtKey = "_PPX";

        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> extValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string UrlPath { get; set; }
        public string Title { get; set; }
        public TPageCallAction CallAction { get; set; }

        public void AddString(string key, string value) { values[key] = value ?? ""; }
        public void AddInt(string key, int value) { values[key] = value.ToString(); }
        public void AddExtString(string key, string value) { extValues[key] = value ?? ""; }

        public bool ContainsKey(string key) { return values.ContainsKey(key); }
        public bool ContainsExtKey(string key) { return extValues.ContainsKey(key); }

        /// <summary>The value without trailing blanks, "" when absent.</summary>
        public string GetRTrimString(string key)
        {
            string v;
            return values.TryGetValue(key, out v) ? v.TrimEnd() : "";
        }

        /// <summary>The value as given, "" when absent.</summary>
        public object GetRawString(string key)
        {
            string v;
            return values.TryGetValue(key, out v) ? v : "";
        }

        public object GetExtRawString(string key)
        {
            string v;
            return extValues.TryGetValue(key, out v) ? v : "";
        }

        public IEnumerable<KeyValuePair<string, string>> Items { get { return values; } }

        /// <summary>The URL that opens UrlPath with these parameters (ext values go to the session).</summary>
        public string ToUrl(HttpContext context)
        {
            StringBuilder sb = new StringBuilder(UrlPath ?? "");
            char sep = sb.ToString().Contains("?") ? '&' : '?';
            Action<string, string> add = (k, v) => { sb.Append(sep).Append(HttpUtility.UrlEncode(k)).Append('=').Append(HttpUtility.UrlEncode(v)); sep = '&'; };
            foreach (KeyValuePair<string, string> kv in values) add(kv.Key, kv.Value);
            add(CallActionKey, ((int)CallAction).ToString());
            if (!string.IsNullOrEmpty(Title)) add(TitleKey, Title);
            if (extValues.Count > 0 && context != null && context.Session != null)
            {
                string id = Guid.NewGuid().ToString("N");
                context.Session["TPageParams_" + id] = new Dictionary<string, string>(extValues, StringComparer.OrdinalIgnoreCase);
                add(ExtKey, id);
            }
            return sb.ToString();
        }

        /// <summary>Reads the parameters a page was opened with from its request.</summary>
        public static TPageParams FromRequest(HttpContext context)
        {
            TPageParams p = new TPageParams();
            if (context == null) return p;
            HttpRequest request = context.Request;
            p.UrlPath = request.Path;
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key == null) continue;
                string v = request.QueryString[key];
                if (key.Equals(CallActionKey, StringComparison.OrdinalIgnoreCase))
                {
                    int ca;
                    if (int.TryParse(v, out ca)) p.CallAction = (TPageCallAction)ca;
                }
                else if (key.Equals(TitleKey, StringComparison.OrdinalIgnoreCase)) p.Title = v;
                else if (key.Equals(ExtKey, StringComparison.OrdinalIgnoreCase))
                {
                    Dictionary<string, string> ext = context.Session == null ? null : context.Session["TPageParams_" + v] as Dictionary<string, string>;
                    if (ext != null) foreach (KeyValuePair<string, string> kv in ext) p.extValues[kv.Key] = kv.Value;
                }
                else p.values[key] = v;
            }
            return p;
        }
    }
}
