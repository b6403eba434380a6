// Stand-in for the missing framework: the plain input controls (label, text, number, date, combo, check box, button).
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.N_CONTROL
{
    public class gtLabel : Label
    {
    }

    public class gtTextBox : TextBox
    {
        /// <summary>A "required" tag marks the box for the page's required-field check.</summary>
        public enum DTagStates { 普通内容, 必填内容 }

        public DTagStates Tag
        {
            get { object o = ViewState["Tag"]; return o == null ? DTagStates.普通内容 : (DTagStates)o; }
            set { ViewState["Tag"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (Tag == DTagStates.必填内容) writer.AddAttribute("data-required", "true");
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>A number box: Value parses Text and writes it back rounded to DecimalPlaces.</summary>
    public class gtNumTextBox : gtTextBox
    {
        public int DecimalPlaces
        {
            get { object o = ViewState["DecimalPlaces"]; return o == null ? 2 : (int)o; }
            set { ViewState["DecimalPlaces"] = value; }
        }

        public double Value
        {
            get
            {
                double d;
                string s = (Text ?? "").Trim().Replace(",", "");
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                return 0;
            }
            set { Text = Format(value, DecimalPlaces); }
        }

        public static string Format(double value, int places)
        {
            if (places < 0) return value.ToString(CultureInfo.InvariantCulture);
            return Math.Round(value, places, MidpointRounding.AwayFromZero).ToString("F" + places, CultureInfo.InvariantCulture);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "right");
            base.AddAttributesToRender(writer);
        }
    }

    public class gtDateTimeTextBox : gtTextBox
    {
    }

    public class gtDateTime : gtTextBox
    {
        public string Value { get { return Text; } set { Text = value; } }
    }

    /// <summary>A drop-down list whose SelectedValue tolerates values it does not hold, and which shows "value text" unless ShowValue is false.</summary>
    public class gtComboBox : DropDownList
    {
        public enum DTagStates { 普通内容, 必填内容 }

        public DTagStates Tag
        {
            get { object o = ViewState["Tag"]; return o == null ? DTagStates.普通内容 : (DTagStates)o; }
            set { ViewState["Tag"] = value; }
        }

        public bool ShowValue
        {
            get { object o = ViewState["ShowValue"]; return o == null || (bool)o; }
            set { ViewState["ShowValue"] = value; }
        }

        public int ItemsCount { get { return Items.Count; } }

        /// <summary>A disabled combo renders disabled="disabled" (a list control on Mono otherwise renders only a CSS class).</summary>
        public override bool SupportsDisabledAttribute { get { return true; } }

        private string kept;

        /// <summary>Empties the list; its selected value (or one given while it is empty, which SelectedValue reads back) is kept and selected again once an item with that value is added.</summary>
        public void ClearItems()
        {
            kept = SelectedValue;
            Items.Clear();
        }

        public override int SelectedIndex
        {
            get { Reselect(); return base.SelectedIndex; }
            set { kept = null; base.SelectedIndex = value; }
        }

        public override string SelectedValue
        {
            get { return Items.Count == 0 ? kept ?? "" : base.SelectedValue; }
            set
            {
                kept = Items.Count == 0 ? value : null;
                if (Items.Count == 0) base.SelectedValue = value;
                else gtListUtils.Select(this, value);
            }
        }

        private void Reselect()
        {
            ListItem it = kept == null ? null : gtListUtils.Find(this, kept);
            if (it != null) SelectedIndex = Items.IndexOf(it);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (Tag == DTagStates.必填内容) writer.AddAttribute("data-required", "true");
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Reselect();
            if (!ShowValue) { base.Render(writer); return; }
            string[] texts = Items.Cast<ListItem>().Select(i => i.Text).ToArray();
            foreach (ListItem i in Items)
                if (i.Value.Trim() != "" && i.Value.Trim() != i.Text.Trim()) i.Text = i.Value.Trim() + " " + i.Text;
            base.Render(writer);
            for (int k = 0; k < texts.Length; k++) Items[k].Text = texts[k];
        }
    }

    /// <summary>A multi-select list: SelectedValue is the comma list of the checked values.</summary>
    public class gtCheckedDropDownList : ListBox
    {
        public enum DTagStates { 普通内容, 必填内容 }

        public gtCheckedDropDownList()
        {
            SelectionMode = ListSelectionMode.Multiple;
            Rows = 4;
        }

        public DTagStates Tag
        {
            get { object o = ViewState["Tag"]; return o == null ? DTagStates.普通内容 : (DTagStates)o; }
            set { ViewState["Tag"] = value; }
        }

        public bool ShowValue
        {
            get { object o = ViewState["ShowValue"]; return o == null || (bool)o; }
            set { ViewState["ShowValue"] = value; }
        }

        public void ClearItems()
        {
            Items.Clear();
        }

        public override string SelectedValue
        {
            get { return string.Join(",", Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value)); }
            set
            {
                ClearSelection();
                foreach (string v in (value ?? "").Split(','))
                {
                    ListItem it = gtListUtils.Find(this, v);
                    if (it != null) it.Selected = true;
                }
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (Tag == DTagStates.必填内容) writer.AddAttribute("data-required", "true");
            base.AddAttributesToRender(writer);
        }
    }

    internal static class gtListUtils
    {
        /// <summary>The item with this value, matched exactly or else by trimmed value.</summary>
        public static ListItem Find(ListControl list, string value)
        {
            if (value == null) return null;
            ListItem it = list.Items.FindByValue(value);
            if (it != null) return it;
            string v = value.Trim();
            return list.Items.Cast<ListItem>().FirstOrDefault(i => i.Value.Trim() == v);
        }

        /// <summary>Selects the item with this value; with no such item the selection is cleared.</summary>
        public static void Select(ListControl list, string value)
        {
            ListItem it = Find(list, value);
            list.ClearSelection();
            if (it != null) list.SelectedIndex = list.Items.IndexOf(it);
        }
    }

    public class gtCheckBox : CheckBox
    {
    }

    public class gtButton : Button
    {
    }
}
