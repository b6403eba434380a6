// Stand-in for the missing framework: the tree (gtTreeView) with nodes, tick boxes and selection postbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.N_CONTROL
{
    public class gtTreeViewNode
    {
        private readonly gtTreeViewNodeCollection childNodes;

        public gtTreeViewNode()
        {
            childNodes = new gtTreeViewNodeCollection(this);
            Text = "";
            Value = "";
        }

        public gtTreeViewNode(string text, string value) : this()
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public bool Checked { get; set; }
        public bool Selected { get; set; }
        public bool Expanded { get; set; }
        public gtTreeViewNode Parent { get; internal set; }
        public gtTreeViewNodeCollection ChildNodes { get { return childNodes; } }

        /// <summary>The first node below this one (at any depth) with the value, or null.</summary>
        public gtTreeViewNode FindChildNodeByValueFromAllLeaf(string value)
        {
            foreach (gtTreeViewNode n in childNodes)
            {
                if (n.Value == value) return n;
                gtTreeViewNode found = n.FindChildNodeByValueFromAllLeaf(value);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class gtTreeViewNodeCollection : List<gtTreeViewNode>
    {
        private readonly gtTreeViewNode owner;

        public gtTreeViewNodeCollection() { }
        internal gtTreeViewNodeCollection(gtTreeViewNode owner) { this.owner = owner; }

        public new void Add(gtTreeViewNode node)
        {
            node.Parent = owner;
            base.Add(node);
        }
    }

    /// <summary>
    /// A tree rendered as nested lists. Clicking a node's text posts back "Select$path" (SelectedNodeChanging, which can
    /// cancel, then SelectedNodeChanged); ticking a box posts back "Check$path" (NodeCheckChanged); the ticks of all boxes
    /// come back with every postback. InitEvents(select, check, populate, dragDrop) turns these postbacks on.
    /// The nodes are kept in view state.
    /// </summary>
    public class gtTreeView : WebControl, IPostBackEventHandler, IPostBackDataHandler
    {
        private gtTreeViewNodeCollection nodes = new gtTreeViewNodeCollection();
        private bool selectEvents = true, checkEvents = true, populateEvents, dragEvents;

        public gtTreeView() : base(HtmlTextWriterTag.Div) { }

        public gtTreeViewNodeCollection Nodes { get { return nodes; } }

        /// <summary>Levels shown open (-1 = all).</summary>
        public int ExpandDepth { get { object o = ViewState["ExpandDepth"]; return o == null ? -1 : (int)o; } set { ViewState["ExpandDepth"] = value; } }
        public TreeNodeTypes ShowCheckBoxes { get { object o = ViewState["ShowCheckBoxes"]; return o == null ? TreeNodeTypes.None : (TreeNodeTypes)o; } set { ViewState["ShowCheckBoxes"] = value; } }
        public bool CanDrop { get { object o = ViewState["CanDrop"]; return o != null && (bool)o; } set { ViewState["CanDrop"] = value; } }
        public DDropMode DropMode { get; set; }

        public event gtTreeViewNodeEventHandler SelectedNodeChanging;
        public event gtTreeViewNodeEventHandler SelectedNodeChanged;
        public event gtTreeViewNodeEventHandler NodeCheckChanged;
        public event gtTreeViewNodeEventHandler NodeBeforePopulate;
        public event gtTreeViewNodeEventHandler NodePopulate;
        public event gtTreeViewDragEventHandler NodeDragDrop;

        public void InitEvents(bool selectChanged, bool checkChanged, bool populate, bool dragDrop)
        {
            selectEvents = selectChanged;
            checkEvents = checkChanged;
            populateEvents = populate;
            dragEvents = dragDrop;
        }

        private IEnumerable<gtTreeViewNode> All(IEnumerable<gtTreeViewNode> list)
        {
            foreach (gtTreeViewNode n in list)
            {
                yield return n;
                foreach (gtTreeViewNode c in All(n.ChildNodes)) yield return c;
            }
        }

        /// <summary>The selected node (the last one marked Selected), or null.</summary>
        public gtTreeViewNode SelectedNode { get { return All(nodes).LastOrDefault(n => n.Selected); } }

        private gtTreeViewNode NodeAt(string path)
        {
            gtTreeViewNode node = null;
            List<gtTreeViewNode> list = nodes;
            foreach (string p in (path ?? "").Split('_'))
            {
                int i;
                if (!int.TryParse(p, out i) || i < 0 || i >= list.Count) return null;
                node = list[i];
                list = node.ChildNodes;
            }
            return node;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (ShowCheckBoxes == TreeNodeTypes.None || postCollection[UniqueID + "$chk$posted"] == null) return false;
            HashSet<string> ticked = new HashSet<string>((postCollection[UniqueID + "$chk"] ?? "").Split(','));
            Walk(nodes, "", (n, path) => n.Checked = ticked.Contains(path));
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        private void Walk(List<gtTreeViewNode> list, string prefix, Action<gtTreeViewNode, string> action)
        {
            for (int i = 0; i < list.Count; i++)
            {
                string path = prefix + i;
                action(list[i], path);
                Walk(list[i].ChildNodes, path + "_", action);
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string arg = eventArgument ?? "";
            int i = arg.IndexOf('$');
            if (i < 0) return;
            string cmd = arg.Substring(0, i);
            string[] paths = arg.Substring(i + 1).Split('|');
            gtTreeViewNode node = NodeAt(paths[0]);
            if (node == null) return;
            if (cmd == "Select")
            {
                gtTreeViewNodeEventArgs before = new gtTreeViewNodeEventArgs(node);
                if (SelectedNodeChanging != null) SelectedNodeChanging(this, before);
                if (before.Cancel) return;
                foreach (gtTreeViewNode n in All(nodes)) n.Selected = false;
                node.Selected = true;
                if (populateEvents && NodeBeforePopulate != null) NodeBeforePopulate(this, new gtTreeViewNodeEventArgs(node));
                if (populateEvents && NodePopulate != null) NodePopulate(this, new gtTreeViewNodeEventArgs(node));
                if (SelectedNodeChanged != null) SelectedNodeChanged(this, new gtTreeViewNodeEventArgs(node));
            }
            else if (cmd == "Check")
            {
                if (NodeCheckChanged != null) NodeCheckChanged(this, new gtTreeViewNodeEventArgs(node));
            }
            else if (cmd == "Drop")
            {
                gtTreeViewNode target = paths.Length > 1 ? NodeAt(paths[1]) : null;
                if (dragEvents && CanDrop && NodeDragDrop != null) NodeDragDrop(this, new gtTreeViewDragEventArgs(node, target));
            }
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), Save(nodes));
        }

        private static ArrayList Save(List<gtTreeViewNode> list)
        {
            ArrayList result = new ArrayList();
            foreach (gtTreeViewNode n in list)
                result.Add(new object[] { n.Text, n.Value, n.Checked, n.Selected, n.Expanded, Save(n.ChildNodes) });
            return result;
        }

        protected override void LoadViewState(object savedState)
        {
            Pair p = savedState as Pair;
            if (p == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(p.First);
            nodes.Clear();
            Load(nodes, (ArrayList)p.Second);
        }

        private static void Load(gtTreeViewNodeCollection list, ArrayList saved)
        {
            foreach (object[] o in saved)
            {
                gtTreeViewNode n = new gtTreeViewNode((string)o[0], (string)o[1]);
                n.Checked = (bool)o[2];
                n.Selected = (bool)o[3];
                n.Expanded = (bool)o[4];
                list.Add(n);
                Load(n.ChildNodes, (ArrayList)o[5]);
            }
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            if (ShowCheckBoxes != TreeNodeTypes.None) w.Write("<input type=\"hidden\" name=\"" + UniqueID + "$chk$posted\" value=\"1\"/>");
            RenderList(w, nodes, "", 0, SelectedNode);
        }

        private void RenderList(HtmlTextWriter w, List<gtTreeViewNode> list, string prefix, int depth, gtTreeViewNode selected)
        {
            if (list.Count == 0) return;
            w.Write("<ul style=\"list-style:none;padding-left:" + (depth == 0 ? 0 : 14) + "px;margin:0\">");
            for (int i = 0; i < list.Count; i++)
            {
                gtTreeViewNode n = list[i];
                string path = prefix + i;
                bool leaf = n.ChildNodes.Count == 0;
                bool open = n.Expanded || ExpandDepth < 0 || depth + 1 < ExpandDepth;
                w.Write("<li>");
                if (!leaf)
                    w.Write("<span style=\"cursor:pointer\" onclick=\"var u=this.parentNode.lastChild;var o=u.style.display=='none';u.style.display=o?'':'none';this.innerHTML=o?'-':'+';\">" + (open ? "-" : "+") + "</span> ");
                bool box = ShowCheckBoxes == TreeNodeTypes.All || (leaf ? ShowCheckBoxes == TreeNodeTypes.Leaf : (depth == 0 ? ShowCheckBoxes == TreeNodeTypes.Root : ShowCheckBoxes == TreeNodeTypes.Parent));
                if (box)
                    w.Write("<input type=\"checkbox\" name=\"" + UniqueID + "$chk\" value=\"" + path + "\"" + (n.Checked ? " checked=\"checked\"" : "") +
                        (checkEvents ? " onclick=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackEventReference(this, "Check$" + path)) + "\"" : "") + "/>");
                string text = HttpUtility.HtmlEncode(n.Text);
                if (n == selected) text = "<b style=\"background:#cde\">" + text + "</b>";
                if (selectEvents)
                    w.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "Select$" + path, true)) + "\" data-value=\"" + HttpUtility.HtmlAttributeEncode(n.Value) + "\">" + text + "</a>");
                else
                    w.Write("<span data-value=\"" + HttpUtility.HtmlAttributeEncode(n.Value) + "\">" + text + "</span>");
                if (!leaf)
                {
                    w.Write("<div style=\"" + (open ? "" : "display:none") + "\">");
                    RenderList(w, n.ChildNodes, path + "_", depth + 1, selected);
                    w.Write("</div>");
                }
                w.Write("</li>");
            }
            w.Write("</ul>");
        }
    }
}
