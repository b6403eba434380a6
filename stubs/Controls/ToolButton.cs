// Stand-in for the missing framework: the tool button with a drop-down menu of gtTreeNode items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.N_CONTROL
{
    /// <summary>A menu item of a tool button: value, text and, for a sub-item, the value of its parent item.</summary>
    [Serializable]
    public class gtTreeNode
    {
        public gtTreeNode() { Enabled = true; }
        public gtTreeNode(string value, string text) : this(value, text, "") { }
        public gtTreeNode(string value, string text, string parentValue)
        {
            Value = value;
            Text = text;
            ParentValue = parentValue ?? "";
            Enabled = true;
        }

        public string Value { get; set; }
        public string Text { get; set; }
        public string ParentValue { get; set; }
        public bool Enabled { get; set; }
    }

    public delegate void MenuItemClickEventHandler(object sender, string value);

    /// <summary>
    /// A button that, when it has Nodes, also renders its menu as a select (sub-items under their parent item,
    /// a parent item choosable like any other); choosing an item posts back
    /// (__EVENTTARGET = UniqueID, __EVENTARGUMENT = the item's value) and raises MenuItemClick.
    /// With a DropDown handler an enabled button shows a small arrow link that posts back to raise DropDown, which fills Nodes.
    /// A plain post of the button raises Click.
    /// </summary>
    public class gtToolButton : Button
    {
        public const string DropDownArgument = "$DropDown$";
        private List<gtTreeNode> nodes = new List<gtTreeNode>();

        public List<gtTreeNode> Nodes { get { return nodes; } }

        public string Caption { get { return Text; } set { Text = value; } }

        public event MenuItemClickEventHandler MenuItemClick;
        public event EventHandler DropDown;

        protected override void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == DropDownArgument)
            {
                if (DropDown != null) DropDown(this, EventArgs.Empty);
            }
            else if (!string.IsNullOrEmpty(eventArgument))
            {
                if (MenuItemClick != null) MenuItemClick(this, eventArgument);
            }
            else base.RaisePostBackEvent(eventArgument);
        }

        protected override object SaveViewState()
        {
            ArrayList list = new ArrayList();
            foreach (gtTreeNode n in nodes) list.Add(new object[] { n.Value, n.Text, n.ParentValue, n.Enabled });
            return new Pair(base.SaveViewState(), list);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair p = savedState as Pair;
            if (p == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(p.First);
            nodes.Clear();
            foreach (object[] o in (ArrayList)p.Second)
                nodes.Add(new gtTreeNode((string)o[0], (string)o[1], (string)o[2]) { Enabled = (bool)o[3] });
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!Visible) return;
            if (DropDown != null && IsEnabled)
            {
                string href = Page.ClientScript.GetPostBackClientHyperlink(this, DropDownArgument, true);
                writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(href) + "\" id=\"" + ClientID + "_dd\" title=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\">&#9662;</a>");
            }
            if (nodes.Count == 0) return;
            foreach (gtTreeNode n in nodes) Page.ClientScript.RegisterForEventValidation(UniqueID, n.Value);
            string post = Page.ClientScript.GetPostBackEventReference(this, "").Replace("''", "this.value");
            writer.Write("<select id=\"" + ClientID + "_menu\"" + (Enabled ? "" : " disabled=\"disabled\"") +
                " onchange=\"if(this.value!=''){" + HttpUtility.HtmlAttributeEncode(post) + ";}\">");
            writer.Write("<option value=\"\">" + HttpUtility.HtmlEncode(Text) + "...</option>");
            foreach (gtTreeNode n in nodes)
                if (n.ParentValue == "" || !nodes.Exists(p => p.Value == n.ParentValue)) RenderNode(writer, n, 0);
            writer.Write("</select>");
        }

        private void RenderNode(HtmlTextWriter writer, gtTreeNode node, int depth)
        {
            List<gtTreeNode> children = nodes.FindAll(c => c.ParentValue != "" && c.ParentValue == node.Value && c != node);
            writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(node.Value) + "\"" + (node.Enabled ? "" : " disabled=\"disabled\"") + ">" +
                new string('\u3000', depth) + HttpUtility.HtmlEncode(node.Text) + "</option>");
            if (depth < 8)
                foreach (gtTreeNode c in children) RenderNode(writer, c, depth + 1);
        }
    }
}
