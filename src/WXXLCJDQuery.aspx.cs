/*
 * Sets up a query page that hands its master page, query table and a named-query entity to
 * SingleQueryBase, and fills the page's drop-down filters. On the first load, InitControls fills
 * the combo boxes from SQL on the "DBERP" connection and from fixed lists. Postbacks skip this
 * step, so the lists are not rebuilt. base.InitPage runs last, after the Cur* members are
 * assigned. WXXLCJD_M declares the eight named query fields with their captions.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using BraraRia.N_UTILITY;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Base;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Page;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_PUBLIC;
using BraraRia.N_WORKFLOW;

namespace BraraRia.SalesQuote
{
    public partial class WXXLCJDQuery : SingleQueryBase
    {
        /*
         * 线缆查价单
         */
        
            protected void Page_Load(object sender, EventArgs e)
        {
            base.UMID = 100860174;
            UMName="线缆销售价格表查价单";

            base.CurMaster = Master;
            base.CurQueryTable = QueryTable;
            base.CurQueryEntity = qryEntity;
            if (!Page.IsPostBack)
            {
                InitControls();
            }
            base.InitPage();
        }

        private WXXLCJD_M qryEntity = new WXXLCJD_M();

        private void InitControls()
        {
            string strSQL;

            strSQL = "";
            // NAME joins three trimmed columns with '|', and a null becomes a space; for example
            // "a", "b", "c" gives "a|b|c". ID is the same column as the third part.
            strSQL += "select RSRYJBXX_GH as ID,rtrim(isNull(RSRYJBXX_PYBM,' ')) || '|' || rtrim(isNULL(RSRYJBXX_RYMC,' '))|| '|' || rtrim(isNUll(RSRYJBXX_GH,' '))as NAME ";
            // A null flag counts as 'N'. So rows are kept when the first flag is not 'Y' and the
            // second is 'Y'.
            strSQL += "from RSRYJBXX where isnull(RSRYJBXX_TYBZ,'N') <> 'Y' and isnull(RSRYJBXX_USER,'N') = 'Y' order by isnull(RSRYJBXX_PYBM,' '),RSRYJBXX_RYID ";
            TComboBox.SetComboBox("DBERP", cbxGH, strSQL, true);
            cbxGH.ShowValue = false;

            cbxZT.ClearItems();
            cbxZT.Items.Add(new ListItem("", ""));
            // This item uses its own text as its value, while the others use letter codes.
            cbxZT.Items.Add(new ListItem("空", "空"));
            cbxZT.Items.Add(new ListItem("进行", "I"));
            cbxZT.Items.Add(new ListItem("完成", "Z"));

            cbxDRBZ.ClearItems();
            cbxDRBZ.Items.Add(new ListItem("", ""));
            cbxDRBZ.Items.Add(new ListItem("已导入", "Y"));
            cbxDRBZ.Items.Add(new ListItem("未导入", "N"));

            // Only rows whose flag is 'N' or null are read, and ID and NAME are the same column.
            strSQL = "select distinct WXHYGL_SSQY as ID,WXHYGL_SSQY as NAME from WXHYGL where isnull(WXHYGL_TYBZ,'N')='N' ";
            TComboBox.SetComboBox("DBERP", cbxSSQY, strSQL, true);

            strSQL = "select distinct WXHYGL_WXHYBH as ID,WXHYGL_HYXM as NAME from WXHYGL where isnull(WXHYGL_TYBZ,'N')='N' ";
            TComboBox.SetComboBox("DBERP", cbxHY, strSQL, true);
        }

        public MasterSingleQuery Master
        {
            get { return (MasterSingleQuery)this.Page.Master; }
        }


    }

    /*
     * 查询条件
     */
    public class WXXLCJD_M : TBaseNamedQuery
    {
        public WXXLCJD_M()
        {
            AddFieldDefs("CJBH", "查价编号");
            AddFieldDefs("GH", "工号");
            AddFieldDefs("CJRQS", "查价日期始");
            AddFieldDefs("CJRQZ", "查价日期止");
            AddFieldDefs("ZT", "状态");
            AddFieldDefs("SSQY", "所属企业");
            AddFieldDefs("CJHY", "查价会员");
            AddFieldDefs("DRBZ", "导入标志");
        }

    }
}
