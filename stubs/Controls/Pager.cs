// Stand-in for the missing framework: the pager bar (gtPager), the tab container (gtPageControl, gtPagePanel) and TGtPager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_CONTROL
{
    /// <summary>
    /// A pager bar: CurrentPageIndex counts from 1. Its links post back "Page$n" (raising PageChanged) and its size
    /// list posts back "Size$n" (raising PageSizeChanged, back to page 1).
    /// </summary>
    public class gtPager : WebControl, IPostBackEventHandler
    {
        private static readonly int[] Sizes = { 10, 20, 50, 100, 200, 500, 1000 };

        public gtPager() : base(HtmlTextWriterTag.Div) { }

        public int PageSize { get { return GetInt("PageSize", 20); } set { ViewState["PageSize"] = value; } }
        public int CurrentPageIndex { get { return GetInt("CurrentPageIndex", 1); } set { ViewState["CurrentPageIndex"] = value; } }
        public int MaxPageSize { get { return GetInt("MaxPageSize", 1000); } set { ViewState["MaxPageSize"] = value; } }
        public int RecordCount { get { return GetInt("RecordCount", 0); } set { ViewState["RecordCount"] = value; } }
        /// <summary>Whether the page size is kept for all users (true) or for the current user only.</summary>
        public bool IsPublic { get { object o = ViewState["IsPublic"]; return o != null && (bool)o; } set { ViewState["IsPublic"] = value; } }
        /// <summary>Whether the bar offers the IsPublic option.</summary>
        public bool ShowPublicOpt { get { object o = ViewState["ShowPublicOpt"]; return o != null && (bool)o; } set { ViewState["ShowPublicOpt"] = value; } }

        public int PageCount { get { return PageSize <= 0 ? 1 : Math.Max(1, (RecordCount + PageSize - 1) / PageSize); } }

        public event EventHandler PageChanged;
        public event EventHandler PageSizeChanged;

        private int GetInt(string key, int def)
        {
            object o = ViewState[key];
            return o == null ? def : (int)o;
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string arg = eventArgument ?? "";
            int n;
            if (arg.StartsWith("Page$") && int.TryParse(arg.Substring(5), out n))
            {
                CurrentPageIndex = Math.Max(1, n);
                if (PageChanged != null) PageChanged(this, EventArgs.Empty);
            }
            else if (arg.StartsWith("Size$") && int.TryParse(arg.Substring(5), out n) && n > 0)
            {
                PageSize = Math.Min(n, MaxPageSize);
                CurrentPageIndex = 1;
                if (PageSizeChanged != null) PageSizeChanged(this, EventArgs.Empty);
            }
            else if (arg == "Public")
            {
                IsPublic = !IsPublic;
            }
        }

        private void Link(HtmlTextWriter w, string text, int page, bool enabled)
        {
            if (!enabled || !Enabled) { w.Write("<span>" + text + "</span> "); return; }
            w.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "Page$" + page, true)) + "\">" + text + "</a> ");
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            int cur = CurrentPageIndex, count = PageCount;
            w.Write("<span>共 " + RecordCount + " 条</span> ");
            Link(w, "首页", 1, cur > 1);
            Link(w, "上一页", cur - 1, cur > 1);
            w.Write("<span>第 " + cur + " / " + count + " 页</span> ");
            Link(w, "下一页", cur + 1, cur < count);
            Link(w, "末页", count, cur < count);
            List<int> sizes = new List<int>();
            foreach (int s in Sizes) if (s <= MaxPageSize) sizes.Add(s);
            if (!sizes.Contains(PageSize)) { sizes.Add(PageSize); sizes.Sort(); }
            foreach (int s in sizes) Page.ClientScript.RegisterForEventValidation(UniqueID, "Size$" + s);
            string post = Page.ClientScript.GetPostBackEventReference(this, "Size$").Replace("'Size$'", "'Size$'+this.value");
            w.Write("每页 <select" + (Enabled ? "" : " disabled=\"disabled\"") + " onchange=\"" + HttpUtility.HtmlAttributeEncode(post) + "\">");
            foreach (int s in sizes)
                w.Write("<option value=\"" + s + "\"" + (s == PageSize ? " selected=\"selected\"" : "") + ">" + s + "</option>");
            w.Write("</select> 条");
            if (ShowPublicOpt)
                w.Write(" <label><input type=\"checkbox\"" + (IsPublic ? " checked=\"checked\"" : "") + " onclick=\"" +
                    HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackEventReference(this, "Public")) + "\"/>公共</label>");
        }
    }

    /// <summary>A tab container: each gtPagePanel child is a tab, its ToolTip (or ID) the tab's caption.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class gtPageControl : WebControl
    {
        public gtPageControl() : base(HtmlTextWriterTag.Div) { }

        protected override void RenderContents(HtmlTextWriter w)
        {
            List<gtPagePanel> panels = new List<gtPagePanel>();
            foreach (Control c in Controls) if (c is gtPagePanel && c.Visible) panels.Add((gtPagePanel)c);
            if (panels.Count > 1)
            {
                w.Write("<div class=\"gtTabs\">");
                foreach (gtPagePanel p in panels)
                {
                    string show = "var ps=[" + string.Join(",", panels.ConvertAll(x => "'" + x.ClientID + "'")) + "];" +
                        "for(var i=0;i<ps.length;i++)document.getElementById(ps[i]).style.display=(ps[i]=='" + p.ClientID + "'?'':'none');return false;";
                    w.Write("<a href=\"#\" onclick=\"" + HttpUtility.HtmlAttributeEncode(show) + "\">" +
                        HttpUtility.HtmlEncode(string.IsNullOrEmpty(p.ToolTip) ? p.ID : p.ToolTip) + "</a> ");
                }
                w.Write("</div>");
                for (int i = 1; i < panels.Count; i++) panels[i].Style["display"] = "none";
            }
            base.RenderContents(w);
        }
    }

    public class gtPagePanel : Panel
    {
    }
}

namespace BraraRia.N_MISPRO.Utility
{
    /// <summary>Keeps a pager's page size per module, page and user (or for all users when the pager IsPublic) in the session.</summary>
    public static class TGtPager
    {
        private static string Key(string userId, int umid, string pageName, bool isPublic)
        {
            return "gtPager.PageSize|" + umid + "|" + pageName + "|" + (isPublic ? "" : userId);
        }

        public static void LoadPageSize(TDatabase db, string userId, int umid, string pageName, gtPager pager)
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx == null || ctx.Session == null) return;
            object o = ctx.Session[Key(userId, umid, pageName, false)] ?? ctx.Session[Key(userId, umid, pageName, true)];
            if (o is int && (int)o > 0) pager.PageSize = (int)o;
        }

        public static void SavePageSize(TDatabase db, string userId, int umid, string pageName, gtPager pager)
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx == null || ctx.Session == null) return;
            ctx.Session[Key(userId, umid, pageName, pager.IsPublic)] = pager.PageSize;
        }
    }
}
