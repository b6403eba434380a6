/*
 * Serves a batch-condition query page for cable sales quotes. The page first hands its filter,
 * query table and master page to the SingleQueryBase members, then calls InitPage. On the first
 * request only, InitControls hides the optional condition rows and shows them again according to
 * the quote category in page parameter BJFLID. It also labels the quantity range from a stored
 * option and fills the product-use and package-number lists from the detail rows of the quote
 * whose id is in txtBJDID.
 */
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL.Page;
using System;
using System.Data;
using System.Drawing.Imaging;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// Field keys registered here are the conditions this page collects.
    /// </summary>
    public class CableQuoteBatchFilter : TBaseNamedQuery
    {
        public CableQuoteBatchFilter() {
            AddFieldDefs("XLJGID", "芯线结构");
            AddFieldDefs("ZJMS", "主芯截面范围始");
            AddFieldDefs("ZJMZ", "主芯截面范围止");
            AddFieldDefs("BJSLS", "报价数量始");
            AddFieldDefs("BJSLZ", "报价数量止");
            AddFieldDefs("BJJES", "报价金额始");
            AddFieldDefs("BJJEZ", "报价金额止");
            AddFieldDefs("BJDID", "报价单ID");
            AddFieldDefs("CPYT", "产品用途");
            AddFieldDefs("BH", "包号");
            AddFieldDefs("XJBJCEWF", "仅显示限价与报价差额为负");
            AddFieldDefs("JMBGS", "截面比公式");
            AddFieldDefs("XLGGID", "规格");
            AddFieldDefs("DJS", "单价始");
            AddFieldDefs("DJZ", "单价止");
            AddFieldDefs("XTBJCP", "相同报价产品");
        }
    }

    public class XLBJD_PLTJQuery : N_MODEL.Page.SingleQueryBase
    {
        protected Table QueryTalbe;
        protected gtLabel GtLabel5;
        protected gtTextBox txtXLJGID;
        protected gtLabel GtLabel10;
        protected gtTextBox txtXLGG;
        protected TableRow trJMBGS;
        protected gtLabel GtLabel11;
        protected gtTextBox txtJMBGS;
        protected gtLabel GtLabel6;
        protected gtNumTextBox txtZJMS;
        protected gtLabel GtLabel7;
        protected gtNumTextBox txtZJMZ;
        protected gtLabel GtLabel1;
        protected gtNumTextBox txtBJSLS;
        protected gtLabel lblBJSLS;
        protected gtLabel GtLabel2;
        protected gtNumTextBox txtBJSLZ;
        protected gtLabel lblBJSLZ;
        protected gtLabel GtLabel3;
        protected gtNumTextBox txtBJJES;
        protected gtLabel GtLabel8;
        protected gtNumTextBox txtBJJEZ;
        protected TableRow trLSBJS;
        protected gtLabel GtLabel12;
        protected gtNumTextBox txtLSBJS;
        protected TableRow trLSBJZ;
        protected gtLabel GtLabel13;
        protected gtNumTextBox txtLSBJZ;
        protected gtLabel GtLabel4;
        protected gtCheckedDropDownList drpCPYT;
        protected TableRow trBH;
        protected gtLabel lblBH;
        protected gtCheckedDropDownList cbxBH;
        protected TableRow trXJBJ;
        protected gtCheckBox chkJTZCEWF;
        protected gtLabel GtLabel9;
        protected gtTextBox txtBJDID;
        protected gtCheckBox chkXTBJCP;

        /// <summary>
        /// One filter instance per page object, handed to the base class as CurQueryEntity on every
        /// load.
        /// </summary>
        private CableQuoteBatchFilter queryentity = new CableQuoteBatchFilter();
        /// <summary>
        /// 页面加载事件
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The Cur* assignments come before InitPage, so they are already set when it runs.
            UMID = 100860174;
            UMName = "线缆销售报价单";
            CurMaster = Master;
            CurQueryTable = QueryTalbe;
            CurQueryEntity = queryentity;
            InitPage();
            // Postbacks skip InitControls, so row visibility and list items are set only on the
            // first request.
            if (!((Page)this).IsPostBack)
            {
                InitControls();
            }
        }

        private void InitControls()
        {
            // All five optional rows start hidden; only the category checks below can show them
            // again.
            trBH.Visible = false;
            trXJBJ.Visible = false;
            trLSBJS.Visible = false;
            trLSBJZ.Visible = false;
            trJMBGS.Visible = false;
            // With no BJFLID the rows stay hidden. Otherwise each check calls GetBJFLXX again with
            // the same trimmed id.
            if (!PageParam.GetRTrimString("BJFLID").Equals(""))
            {
                if (XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).XSBHChecked())
                    trBH.Visible = true;
                if (XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).XSCPBJXJChecked())
                    trXJBJ.Visible = true;
                if (!XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).SimplifiedReportUserId.Equals(""))
                    trJMBGS.Visible = true;
                // The comparison is exact and case-sensitive: "Y" shows both history-quote rows,
                // while "y" or any other value leaves them hidden.
                if (XLBJDUtils.GetBJFLXX(PageParam.GetRTrimString("BJFLID")).ShowHistoryQuote.Equals("Y"))
                {
                    trLSBJS.Visible = true;
                    trLSBJZ.Visible = true;
                }
            }
            // The same option text labels both the lower and the upper quantity bound.
            string ss = GetOption(100860000, "BJU003");
            (lblBJSLS as Label).Text = ss;
            (lblBJSLZ as Label).Text = ss;
            TDatabase DBERP = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder O_SQL = new SqlBuilder(DBERP);
            O_SQL.Clear();
            O_SQL.Add(" select distinct ");
            O_SQL.Add(" isnull(XLXHB_CPYT,' ') as XLXHB_CPYT,isnull(XLCPYT_CPYTMC,' ') as XLCPYT_CPYTMC, ");
            // Rows with no XLCPYT_XSSX get -1 and so sort ahead of any non-negative order value.
            O_SQL.Add(" isnull(XLDYDJB_DYDJFL,' ') as XLDYDJB_DYDJFL,isnull(XLCPYT_XSSX,-1) as PX ");
            O_SQL.Add(" from XLXHDYDJ ");
            O_SQL.Add(" left join XLXHB on XLXHB_XLXHID=XLXHDYDJ_XLXHID ");
            O_SQL.Add(" left join XLCPYT on XLCPYT_CPYT=XLXHB_CPYT ");
            O_SQL.Add(" left join XLDYDJB on XLDYDJB_DYDJID=XLXHDYDJ_DYDJID ");
            O_SQL.Add(" where 1=1 ");
            // Limits the uses to model and grade pairs that actually occur in the detail rows of
            // the given quote.
            O_SQL.Add(" and exists( select 1 from XLXSBJDMX where XLXSBJDMX_BJDID =:pBJDID and XLXSBJDMX_XLXHID = XLXHB_XLXHID and XLXSBJDMX_DYDJID = XLXHDYDJ_DYDJID)");
            O_SQL.Add(" order by isnull(XLCPYT_XSSX,-1),isnull(XLXHB_CPYT,' '),isnull(XLDYDJB_DYDJFL,' ') ");
            // The quote id is the trimmed text of txtBJDID; if it matches no detail rows, the list
            // ends up empty.
            O_SQL.ParamByName("pBJDID").Value = (txtBJDID as TextBox).Text.Trim();
            DataSet ds1 = DBERP.OpenDataSet(O_SQL);
            drpCPYT.ClearItems();
            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                // DISTINCT covers four columns but only two are used, so one use can be added more
                // than once when it pairs with several XLDYDJB_DYDJFL values.
                drpCPYT.Items.Add(new ListItem(ds1.Tables[0].Rows[i]["XLCPYT_CPYTMC"].ToString().Trim(), ds1.Tables[0].Rows[i]["XLXHB_CPYT"].ToString().Trim()));
            }

            // The builder is reused, so it is cleared and the parameter is set again before the
            // second query.
            O_SQL.Clear();
            // Null and blank package numbers are excluded, and each remaining one serves as both
            // text and value.
            O_SQL.Add("select distinct XLXSBJDMX_FBH from XLXSBJDMX where XLXSBJDMX_BJDID=:pBJDID and isnull(XLXSBJDMX_FBH,' ')<>' '  order by XLXSBJDMX_FBH ");
            O_SQL.ParamByName("pBJDID").Value = (txtBJDID as TextBox).Text.Trim();
            ds1 = DBERP.OpenDataSet(O_SQL);
            cbxBH.ClearItems();
            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                cbxBH.Items.Add(new ListItem(ds1.Tables[0].Rows[i]["XLXSBJDMX_FBH"].ToString().Trim(), ds1.Tables[0].Rows[i]["XLXSBJDMX_FBH"].ToString().Trim()));
            }
        }

        /// <summary>
        /// 引用主页面
        /// </summary>
        public MasterSingleQuery Master
        {
            // Casts the page's master to MasterSingleQuery; Page_Load hands it on as CurMaster.
            get
            {
                return (MasterSingleQuery)((Page)this).Master;
            }
        }
    }
}
