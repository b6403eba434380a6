// Stand-in for the missing framework: filling a combo box from SQL.
using System.Data;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPRO.Utility
{
    public static class TComboBox
    {
        /// <summary>Fills the combo from the SQL's first two columns (value, text; the value again when there is one column),
        /// with a blank item first when addBlank. The selection is kept when its value is still offered.</summary>
        public static void SetComboBox(string db, gtComboBox combo, string sql, bool addBlank)
        {
            TDatabase database = TContextDatabases.GetDatabase(db);
            SqlBuilder builder = new SqlBuilder(database);
            builder.Add(sql);
            DataTable table = database.OpenDataSet(builder).Tables[0];
            string selected = combo.Items.Count > 0 ? combo.SelectedValue : "";
            combo.ClearItems();
            if (addBlank) combo.Items.Add(new ListItem("", ""));
            foreach (DataRow row in table.Rows)
            {
                string value = row[0].ToString().Trim();
                string text = table.Columns.Count > 1 ? row[1].ToString().Trim() : value;
                combo.Items.Add(new ListItem(text, value));
            }
            if (selected != "") combo.SelectedValue = selected;
        }
    }
}
