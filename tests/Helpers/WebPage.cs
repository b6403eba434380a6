using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace SalesQuote.Tests.Helpers
{
    /// <summary>
    /// A browser for the page tests: fetches a page through the running host, keeps its cookies
    /// (the ASP.NET session) and posts WebForms postbacks with the form's fields carried back
    /// (__VIEWSTATE, __EVENTVALIDATION, the inputs and selects), plus __EVENTTARGET or a button's name.
    /// </summary>
    public class WebPage
    {
        static readonly string BaseUrl = ConfigurationManager.AppSettings["BaseUrl"] ?? "http://127.0.0.1:8080";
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

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}
