/*
 * Filter form for the material-list import, backed by a MaterialListQuery, the field set that
 * GetQuerySql on the list page reads. The standard, voltage, product catalogue and factory combos
 * are loaded once, on the first request. The structure-size-table list cbxJGCZB is rebuilt by
 * setCbxJGCZB through SetComboxItems and whenever the model, spec, exact-match or factory inputs
 * change, and it offers only tables that have matching XLXSCLQD rows. QueryLogicValid blocks
 * several specs unless exact matching is on. WireCostHeader and WireCostDetail map two further
 * DBERP tables.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC.Utils;

namespace BraraRia.SalesQuote
{
    public class XLJGB_PLDRQuery : SingleQueryBase
    {
        protected Table QueryTalbe;
        protected gtLabel lblXLXHID;
        protected gtTextBox txtXLXHID;
        protected TableCell TableCell3;
        protected gtCheckBox chkXLXHIDJQPP;
        protected gtLabel lblXLGGID;
        protected gtTextBox txtXLGGID;
        protected TableCell TableCell2;
        protected gtCheckBox chkXLGGIDJQPP;
        protected gtLabel GtLabel4;
        protected gtComboBox cbxCPMLID;
        protected gtLabel lblST;
        protected gtComboBox cbxST;
        protected gtLabel lblBZMC;
        protected gtTextBox txtBZMC;
        protected gtLabel GtLabel1;
        protected gtComboBox cbxDYDJID;
        protected gtLabel GtLabel5;
        protected gtComboBox cbxGYFLSSGC;
        protected gtLabel GtLabel2;
        protected gtCheckedDropDownList cbxJGCZB;
        protected TableCell TableCell1;
        protected gtCheckBox chkFJDDZB;
        protected TableCell TableCell4;
        protected gtCheckBox chkJCXFDZBZ;

        MaterialListQuery queryentity = new MaterialListQuery();

        public new MasterSingleQuery Master
        {
            get { return (MasterSingleQuery)base.Master; }
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            UMID = 100860174;
            UMName = "线缆销售报价价格表";
            CurMaster = this.Master;
            CurQueryTable = QueryTalbe;
            CurQueryEntity = queryentity;
            // Combos are filled only on the first request. On postbacks they keep their items and
            // the user's choices.
            if (!IsPostBack)
            {
                InitControl();
            }
            base.InitPage();
        }
        /// <summary>
        /// Example: "3*4,5*6" without the exact-match box shows a message and returns false. One
        /// spec, or several with the box checked, go on to the base check. Empty entries are
        /// dropped, so "3*4," counts as one spec.
        /// </summary>
        protected override bool QueryLogicValid()
        {            
            string cXLGG = this.txtXLGGID.Text.Trim();
            string[] sXLGG = cXLGG.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if(sXLGG.Length >= 2 && !this.chkXLGGIDJQPP.Checked)
            {
                ShowMessage("多规格查询时，规格精确匹配必须勾选！");
                return false;
            }
            return base.QueryLogicValid();
        }
        /// <summary>
        /// This override only rebuilds cbxJGCZB, the one list that depends on the other inputs.
        /// </summary>
        protected override void SetComboxItems()
        {
            setCbxJGCZB();
        }

        private void InitControl()
        {
            TComboBox.SetComboBox("DBERP", this.cbxST, "select XLBZ_XLBZID,XLBZ_XLBZLXMC from XLBZ where 1=1 order by XLBZ_PX,XLBZ_XLBZID", true);
            TComboBox.SetComboBox("DBERP", this.cbxDYDJID, "select distinct XLDYDJB_DYDJID as ID,XLDYDJB_DYDJID as Name from XLDYDJB where 1=1 order by ID ", true);

            TComboBox.SetComboBox("DBERP", cbxCPMLID, "SELECT XLXSCPML_CPMLID,XLXSCPML_CPMLMC FROM XLXSCPML where 1=1 order by XLXSCPML_CPMLID ", true);
            // Factories flagged GC_TYBZ = 'Y' are left out; a null flag counts as 'N', so those
            // factories stay.
            TComboBox.SetComboBox("DBERP", cbxGYFLSSGC, "SELECT GC_GCID,GC_GCMC FROM GC where 1=1 and ISNULL(GC_TYBZ,'N') <> 'Y' order by GC_GCID ", true);
        }
        /// <summary>
        /// Remembers the current selection, clears the list and reloads it, then reselects the old
        /// value only if it is still offered.
        /// </summary>
        private void setCbxJGCZB()
        {
            string jgczb = cbxJGCZB.SelectedValue.Trim();
            int i = 0;
            cbxJGCZB.ClearItems();
            TDatabase tDatabase = TContextDatabases.GetDatabase("DBERP");

            SqlBuilder tSql = new SqlBuilder(tDatabase);
            tSql.Clear();
            tSql.Add("select distinct XLJGCZBML_JGCZBID as JGCZBID,XLJGCZBML_JGCZBMC as JGCZBMC,XLJGCZBML_JGCZBBBID as JGCZBBBID ");
            tSql.Add("from XLJGCZBML ");
            tSql.Add("left join XLGYFL on XLJGCZBML_GYFLBM = XLGYFL_GYFLBM ");
            // A table is listed only if EXISTS finds at least one XLXSCLQD row with WPID 'ZZZZ'
            // for that table ID and version. That row must also pass the model, spec, standard,
            // name and voltage filters below, which mirror GetQuerySql.
            tSql.Add("where exists ");
            tSql.Add("( ");
            tSql.Add("select 1 ");
            tSql.Add(" from XLXSCLQD ");
            tSql.Add(" left join XLXSBJXLGGTHB on XLXSBJXLGGTHB_XLGGID = XLXSCLQD_XLGGID ");
            // XLBZ is joined only for standard IDs shorter than 10 characters, so the name filter
            // cannot match rows with longer IDs.
            tSql.Add(" left join XLBZ on XLBZ_XLBZID=XLXSCLQD_XLBZID and len(XLBZ_XLBZID) < 10 ");
            tSql.Add(" where 1 = 1 and XLXSCLQD_WPID ='ZZZZ' and XLXSCLQD_JGCZBID=XLJGCZBML_JGCZBID  and XLXSCLQD_JGCZBBBID=XLJGCZBML_JGCZBBBID  ");
            if (!txtXLXHID.Text.Trim().Equals(""))
            {
                if (chkXLXHIDJQPP.Checked)
                {
                    tSql.Add("  and XLXSCLQD_XLXHID = :pXLXHID");
                    tSql.ParamByName("pXLXHID").Value = txtXLXHID.Text.Trim();
                }
                else
                {
                    tSql.Add("  and XLXSCLQD_XLXHID like :pXLXHID");
                    tSql.ParamByName("pXLXHID").Value = "%" + txtXLXHID.Text.Trim() + "%";
                }
            }
            if (!txtXLGGID.Text.Trim().Equals(""))
            {
                string cXLGG = this.txtXLGGID.Text.Trim();
                string[] sXLGG = cXLGG.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // With two or more specs the exact-match box is not consulted. GetWhereEqual
                // receives the whole string, with * as × and quotes doubled.
                if (sXLGG.Length>=2)
                {
                    tSql.Add("  and " + CMISproDataBase.GetWhereEqual(" XLXSBJXLGGTHB_XLGGIDCH", cXLGG.Replace('*', '×').Replace("'", "''")));
                }
                else
                {
                    if (chkXLGGIDJQPP.Checked)
                    {
                        tSql.Add("  and XLXSBJXLGGTHB_XLGGIDCH = :pXLGGID ");
                        tSql.ParamByName("pXLGGID").Value = txtXLGGID.Text.Trim().Replace('*', '×');
                    }
                    else
                    {
                        tSql.Add("  and XLXSBJXLGGTHB_XLGGIDCH like :pXLGGID ");
                        tSql.ParamByName("pXLGGID").Value = "%" + txtXLGGID.Text.Trim().Replace('*', '×') + "%";
                    }
                }
            }           
            if (!cbxST.SelectedValue.Trim().Equals(""))
            {
                tSql.Add("  and XLXSCLQD_XLBZID = :pXLBZID");
                tSql.ParamByName("pXLBZID").Value = cbxST.SelectedValue.Trim();
            }
            if (!txtBZMC.Text.Trim().Equals(""))
            {//标准名称
                tSql.Add("  and XLBZ_XLBZLXMC like :pBZMC ");
                tSql.ParamByName("pBZMC").Value = "%" + txtBZMC.Text.Trim() + "%";
            }
            if (!cbxDYDJID.SelectedValue.Trim().Equals(""))
            {
                tSql.Add("  and XLXSCLQD_DYDJID = :pDYDJID");
                tSql.ParamByName("pDYDJID").Value = cbxDYDJID.SelectedValue.Trim();
            }
            // The subquery closes here. The catalogue and factory filters after it apply to the
            // table row itself.
            tSql.Add(")  ");

            //产品目录                     
            if (!cbxCPMLID.SelectedValue.Trim().Equals(""))
            {
                tSql.Add("  and XLJGCZBML_CPMLID = :pCPMLID");
                tSql.ParamByName("pCPMLID").Value = cbxCPMLID.SelectedValue.Trim();
            }
            if (!cbxGYFLSSGC.SelectedValue.Trim().Equals(""))
            {
                // XLGYFL_GCLIST holds a comma-separated factory list. Wrapping both the list and
                // the value in commas matches whole entries only, so ",F1,F2," matches %,F2,% but
                // not %,F,%.
                tSql.Add("  and (',' + isnull(XLGYFL_GCLIST,'') + ',') like :pGYFLSSGC");
                tSql.ParamByName("pGYFLSSGC").Value = "%," + cbxGYFLSSGC.SelectedValue.Trim() + ",%";
            }

            //强制有序，查询结果顺序又变化
            tSql.Add("order by XLJGCZBML_JGCZBID");
            DataSet dStock = tDatabase.OpenDataSet(tSql);
            if (dStock.Tables[0].Rows.Count > 0)
            {
                for (int f = 0; f < dStock.Tables[0].Rows.Count; f++)
                {
                    string strjgczbbbid = dStock.Tables[0].Rows[f]["JGCZBBBID"].ToString().Trim();

                    // Item text is "ID|name|version" and the value is "ID|version". The list page
                    // takes the part of this value before '|' as JGCZBID.
                    cbxJGCZB.Items.Add(new ListItem(dStock.Tables[0].Rows[f]["JGCZBID"].ToString().Trim() + "|" + dStock.Tables[0].Rows[f]["JGCZBMC"].ToString().Trim() + "|" + strjgczbbbid, dStock.Tables[0].Rows[f]["JGCZBID"].ToString().Trim() + "|" + strjgczbbbid));
                    if (jgczb.Equals(dStock.Tables[0].Rows[f]["JGCZBID"].ToString().Trim() + "|" + strjgczbbbid))
                    { i = 1; }
                }
                // i becomes 1 only when the remembered value is among the reloaded rows; otherwise
                // that value is not restored.
                if (1 == i)
                {
                    cbxJGCZB.SelectedValue = jgczb;
                }

            }
        }
        /// <summary>
        /// A change of model filter rebuilds the table list, and the IsPostBack guard limits this
        /// to postbacks.
        /// </summary>
        protected void txtXLXHID_OnTextChanged(object Sender, EventArgs e)
        {
            if (!IsPostBack) return;
            setCbxJGCZB();
        }
        protected void txtXLGGID_OnTextChanged(object Sender, EventArgs e)
        {
            if (!IsPostBack) return;
            setCbxJGCZB();
        }

        protected void chkXLXHIDJQPP_OnCheckedChanged(object Sender, EventArgs e)
        {
            if (!IsPostBack) return;
            setCbxJGCZB();
        }
        protected void cbxGYFLSSGC_OnCheckedChanged(object Sender, EventArgs e)
        {
            if (!IsPostBack) return;
            setCbxJGCZB();
        }
        /// <summary>
        /// Rebuilds only when fewer than two specs are entered, because with several specs the
        /// exact-match box does not change the table query. The call goes through
        /// txtXLGGID_OnTextChanged, so its IsPostBack check still applies.
        /// </summary>
        protected void chkXLGGIDJQPP_OnCheckedChanged(object Sender, EventArgs e)
        {
            string cXLGG = this.txtXLGGID.Text.Trim();
            string[] sXLGG = cXLGG.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (sXLGG.Length < 2)
            {
                txtXLGGID_OnTextChanged(null, null);
            }
        }
    }

    /// <summary>
    /// Entity for WXXLCJD with UseWhr on. WireCostDetail below maps WXXLCJDMX with UseWhr off, and
    /// both carry the module's Umid.
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "WXXLCJD", Umid = 100860174, IsWorkFlow = false, UseWhr = true)]
    public class WireCostHeader : EntityManager
    {
        public WireCostHeader()
        { }
    }

    [TableMap(DB = "DBERP", DbTableName = "WXXLCJDMX", Umid = 100860174, IsWorkFlow = false, UseWhr = false)]
    public class WireCostDetail : EntityManager
    {
        public WireCostDetail()
        { }
    }
}
