using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace SalesQuote.Tests.Helpers
{
    /// <summary>
    /// A browser for the page tests: fetches a page through the running host, keeps its cookies
    /// (the ASP.NET session) and posts WebForms postbacks with the form's fields carried back
    /// (__VIEWSTATE, __EVENTVALIDATION, the inputs and selects), plus __EVENTTARGET or a button's name.
    /// </summary>
    public class WebPage
    {
        /// <summary>The host: SALESQUOTE_BASEURL first (Mono hides the tests' appSettings once System.Web was touched), then BaseUrl.</summary>
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SALESQUOTE_BASEURL") ?? ConfigurationManager.AppSettings["BaseUrl"] ?? "http://127.0.0.1:8080";
        /// <summary>The user the host signs in (Web.config's UserId).</summary>
        public static readonly string UserId = ConfigurationManager.AppSettings["UserId"] ?? "1001";
        readonly HttpClient client;
        public string Url { get; private set; }
        public string Html { get; private set; }
        /// <summary>The form's fields; a multiple select's chosen values are joined with ",".</summary>
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        readonly HashSet<string> multiSelects = new HashSet<string>();

        public WebPage()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(120) };
        }

        public WebPage Get(string path)
        {
            Url = path.StartsWith("http") ? path : BaseUrl + path;
            Read(client.GetAsync(Url).Result);
            return this;
        }

        /// <summary>Posts the form back; eventTarget raises a control's postback event, button submits a button by name.</summary>
        public WebPage Post(Dictionary<string, string> values = null, string eventTarget = "", string eventArgument = "", string button = null)
        {
            var form = new Dictionary<string, string>(Fields);
            if (values != null) foreach (var v in values) form[FieldName(v.Key)] = v.Value;
            form["__EVENTTARGET"] = eventTarget;
            form["__EVENTARGUMENT"] = eventArgument;
            if (button != null) form[FieldName(button)] = "x";
            // A multiple select posts one pair per chosen value, and none when nothing is chosen.
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var f in form)
            {
                if (!multiSelects.Contains(f.Key)) { pairs.Add(f); continue; }
                foreach (string v in (f.Value ?? "").Split(','))
                    if (v != "") pairs.Add(new KeyValuePair<string, string>(f.Key, v));
            }
            // Encoded by hand: FormUrlEncodedContent refuses a long view state ("The Uri string is too long").
            var body = new StringBuilder();
            foreach (var p in pairs)
                body.Append(body.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(p.Key)).Append('=').Append(WebUtility.UrlEncode(p.Value ?? ""));
            Read(client.PostAsync(Url, new StringContent(body.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded")).Result);
            return this;
        }

        /// <summary>Opens a tool button's drop-down (its DropDown postback) and chooses item, which the rendered menu must offer.</summary>
        public WebPage ChooseMenuItem(string button, string item)
        {
            Post(eventTarget: FieldName(button), eventArgument: "$DropDown$");
            AssertNoError();
            var menu = Regex.Match(Html, "<select id=\"[^\"]*_" + button + "_menu\"([^>]*)>(.*?)</select>", RegexOptions.Singleline);
            Assert.True(menu.Success && !menu.Groups[1].Value.Contains("disabled"), button + " offers no menu");
            Assert.Contains("<option value=\"" + item + "\">", menu.Groups[2].Value);
            return Post(eventTarget: FieldName(button), eventArgument: item);
        }

        /// <summary>Hands a list the condition as its query page does: into txtQueryResult, then its btnQueryResult.</summary>
        public WebPage PostCondition(string condition)
        {
            return Post(new Dictionary<string, string> { { "txtQueryResult", condition } }, button: "btnQueryResult");
        }

        /// <summary>The posted name of a control given by its ID (or by its full name).</summary>
        public string FieldName(string id)
        {
            if (Fields.ContainsKey(id)) return id;
            foreach (var k in Fields.Keys) if (k.EndsWith("$" + id)) return k;
            var m = Regex.Match(Html ?? "", "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            return m.Success ? m.Groups[1].Value : id;
        }

        public string Value(string id)
        {
            string v;
            return Fields.TryGetValue(FieldName(id), out v) ? v : null;
        }

        void Read(HttpResponseMessage response)
        {
            Html = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception(Url + " answered " + (int)response.StatusCode + ":\n" + Html);
            Url = response.RequestMessage.RequestUri.ToString();
            Fields.Clear();
            multiSelects.Clear();
            foreach (Match m in Regex.Matches(Html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string tag = m.Value, name = Attr(tag, "name"), type = (Attr(tag, "type") ?? "text").ToLower();
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(tag, "\\bchecked\\b", RegexOptions.IgnoreCase)) continue;
                Fields[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(Html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                if (name == null) continue;
                var options = Regex.Matches(m.Groups[2].Value, "<option\\b([^>]*)>", RegexOptions.IgnoreCase);
                var chosen = new List<string>();
                foreach (Match o in options)
                    if (Regex.IsMatch(o.Groups[1].Value, "\\bselected\\b", RegexOptions.IgnoreCase)) chosen.Add(WebUtility.HtmlDecode(Attr(o.Groups[1].Value, "value") ?? ""));
                // As a browser: a multiple select posts its chosen options (none when nothing is chosen),
                // a single select its chosen option or else its first, and nothing when it has no options.
                if (Regex.IsMatch(m.Groups[1].Value, "\\bmultiple\\b", RegexOptions.IgnoreCase))
                {
                    multiSelects.Add(name);
                    if (chosen.Count > 0) Fields[name] = string.Join(",", chosen);
                }
                else if (options.Count > 0)
                    Fields[name] = chosen.Count > 0 ? chosen[chosen.Count - 1] : WebUtility.HtmlDecode(Attr(options[0].Groups[1].Value, "value") ?? "");
            }
            foreach (Match m in Regex.Matches(Html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attr(m.Groups[1].Value, "name");
                if (name != null) Fields[name] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            }
        }

        #region readers of the answer

        public void AssertNoError()
        {
            Assert.False(Html.Contains("Server Error in") || Html.Contains("<title>Error"), "the page failed:\n" + Html);
        }

        /// <summary>The page's scripts, one after another.</summary>
        public string Scripts()
        {
            var sb = new StringBuilder();
            foreach (Match m in Regex.Matches(Html, "<script[^>]*>(.*?)</script>", RegexOptions.Singleline)) sb.Append(m.Groups[1].Value).Append('\n');
            return sb.ToString();
        }

        /// <summary>The page's messages (the gtMessage element ShowMessage fills), "" when none.</summary>
        public string Message() { return MessageIn(Html); }

        public static string MessageIn(string html)
        {
            var m = Regex.Match(html, "<div id=\"gtMessage\"[^>]*>(.*?)</div>", RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
        }

        /// <summary>The URL the page opens in a new window (gtOpen in its start-up script; the first naming pageName when given), as a path.</summary>
        public string OpenedUrl(string pageName = "")
        {
            AssertNoError();
            var m = Regex.Match(Scripts(), "gtOpen\\(\"((?:[^\"\\\\]|\\\\.)*?" + Regex.Escape(pageName) + "(?:[^\"\\\\]|\\\\.)*)\"");
            Assert.True(m.Success, "the page opened no window " + pageName + "; message: " + Message());
            string url = Regex.Unescape(m.Groups[1].Value);
            return url.StartsWith("/") ? url : new Uri(new Uri(Url), url).PathAndQuery;
        }

        /// <summary>The condition a query page's OK hands back (its gtOwnerSet(field, value)); field, when given, is where it must go.</summary>
        public string QueryCondition(string field = null)
        {
            AssertNoError();
            var set = Regex.Match(Html, "gtOwnerSet\\(\"((?:[^\"\\\\]|\\\\.)*)\",\"((?:[^\"\\\\]|\\\\.)*)\"\\)");
            Assert.True(set.Success, "the query page wrote no condition back; message: " + Message());
            if (field != null) Assert.Equal(field, Regex.Unescape(set.Groups[1].Value));
            return Regex.Unescape(set.Groups[2].Value);
        }

        /// <summary>The posted name of the grid whose ID ends with id (its row selector is name$sel).</summary>
        public string GridName(string id = "ContentGrid")
        {
            var m = Regex.Match(Html, "name=\"([^\"]*" + id + ")\\$sel\"");
            Assert.True(m.Success, "no grid on the page");
            return m.Groups[1].Value;
        }

        /// <summary>The grid's table, decoded; "" when it is not on the page.</summary>
        public string GridHtml(string id = "ContentGrid")
        {
            var m = Regex.Match(Html, "<table[^>]*id=\"[^\"]*" + id + "\".*?</table>", RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Value) : "";
        }

        /// <summary>The index of the grid's column headed header.</summary>
        public static int HeaderIndex(string gridHtml, string header)
        {
            var cells = Regex.Matches(Regex.Match(gridHtml, "<tr[^>]*>\\s*(<th.*?)</tr>", RegexOptions.Singleline).Value, "<th[^>]*>(.*?)</th>", RegexOptions.Singleline);
            for (int i = 0; i < cells.Count; i++) if (cells[i].Groups[1].Value.Trim() == header) return i;
            Assert.True(false, "no column " + header);
            return -1;
        }

        /// <summary>The first table row holding key, "" when none.</summary>
        public static string RowOf(string html, string key)
        {
            foreach (Match tr in Regex.Matches(html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
                if (tr.Value.Contains(key)) return tr.Value;
            return "";
        }

        /// <summary>The text of cell col of the row holding rowKey, null when there is none.</summary>
        public static string Cell(string html, string rowKey, int col)
        {
            var cells = Regex.Matches(RowOf(html, rowKey), "<td[^>]*>(.*?)</td>", RegexOptions.Singleline);
            return col < cells.Count ? WebUtility.HtmlDecode(cells[col].Groups[1].Value).Trim() : null;
        }

        /// <summary>A condition as the query entity serializes it: {"NAME":"value",...}.</summary>
        public static string Cond(params string[] pairs)
        {
            var parts = new List<string>();
            for (int i = 0; i < pairs.Length; i += 2)
                parts.Add("\"" + pairs[i] + "\":\"" + pairs[i + 1].Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
            return "{" + string.Join(",", parts) + "}";
        }

        /// <summary>Follows the download a page's script starts (an iframe on TempFileDownload.ashx) and returns the file.</summary>
        public static byte[] Download(string html)
        {
            Match m = Regex.Match(html, "[^'\"]*N_MODEL/Dialog/TempFileDownload\\.ashx\\?TempFileName=[^'\"&]*");
            Assert.True(m.Success, "no download started");
            string name = Regex.Match(m.Value, "TempFileName=(.*)$").Groups[1].Value;
            using (var http = new HttpClient())
            {
                var r = http.GetAsync(BaseUrl + "/N_MODEL/Dialog/TempFileDownload.ashx?TempFileName=" + Uri.EscapeDataString(name)).Result;
                Assert.Equal(200, (int)r.StatusCode);
                Assert.Contains("attachment", string.Join(";", r.Content.Headers.GetValues("Content-Disposition")));
                return r.Content.ReadAsByteArrayAsync().Result;
            }
        }

        #endregion

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}
