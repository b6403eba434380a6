using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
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
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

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
            Read(client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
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
                string value = options.Count > 0 ? Attr(options[0].Groups[1].Value, "value") : "";
                foreach (Match o in options)
                    if (Regex.IsMatch(o.Groups[1].Value, "\\bselected\\b", RegexOptions.IgnoreCase)) value = Attr(o.Groups[1].Value, "value");
                Fields[name] = WebUtility.HtmlDecode(value ?? "");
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
