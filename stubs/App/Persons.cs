// Stands in for the missing framework: staff records (人员信息), read from the module database's RSRYJBXX table.
using System.Data;
using System.Web.UI.WebControls;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_PUBLIC
{
    public class TYGXX
    {
        public string RYID { get; set; }
        public string GH { get; set; }
        public string RYMC { get; set; }
    }

    public static class TRYXX
    {
        /// <summary>The staff member with that 工号; empty fields when there is none.</summary>
        public static TYGXX GetRYXXByGH(string gh)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select RSRYJBXX_RYID, RSRYJBXX_GH, RSRYJBXX_RYMC from RSRYJBXX where RSRYJBXX_GH=:pGH ");
            sql.ParamByName("pGH").Value = (gh ?? "").Trim();
            DataTable t = db.OpenDataSet(sql).Tables[0];
            TYGXX r = new TYGXX { RYID = "", GH = (gh ?? "").Trim(), RYMC = "" };
            if (t.Rows.Count > 0)
            {
                r.RYID = t.Rows[0]["RSRYJBXX_RYID"].ToString().Trim();
                r.RYMC = t.Rows[0]["RSRYJBXX_RYMC"].ToString().Trim();
            }
            return r;
        }

        /// <summary>Fills a combo with staff (value 工号, text 工号|姓名), optionally with a blank first item and only
        /// staff still in service, and selects the given 工号.</summary>
        public static void SetComboBox_GH(gtComboBox combo, string selectedGh, bool addBlank, bool activeOnly)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select RSRYJBXX_GH, RSRYJBXX_RYMC from RSRYJBXX ");
            if (activeOnly) sql.Add(" where isnull(RSRYJBXX_TYBZ,'N') <> 'Y' ");
            sql.Add(" order by RSRYJBXX_GH ");
            DataTable t = db.OpenDataSet(sql).Tables[0];
            combo.Items.Clear();
            if (addBlank) combo.Items.Add(new ListItem("", ""));
            foreach (DataRow r in t.Rows)
            {
                string gh = r["RSRYJBXX_GH"].ToString().Trim();
                combo.Items.Add(new ListItem(gh + "|" + r["RSRYJBXX_RYMC"].ToString().Trim(), gh));
            }
            if (!string.IsNullOrEmpty(selectedGh) && combo.Items.FindByValue(selectedGh.Trim()) != null)
                combo.SelectedValue = selectedGh.Trim();
        }
    }
}
