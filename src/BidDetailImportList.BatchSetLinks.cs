/*
 * Runs batch edits on the XLWBBJDMX detail rows ticked in QueryGrid, always limited to the quote
 * pair read from txtWBBJDID and the SELBJDID page parameter. Most edits take two requests. A link
 * handler collects the ticked row numbers and opens a dialog page, passing the current combo value
 * and the client IDs of a hidden return field and a refresh button. The matching btnRefresh
 * handler then reads that hidden field, collects the ticked rows again and runs a parameterised
 * UPDATE. Unit and XDBZ edits update at once without a dialog, btnReplace_Click does a text
 * replace on a chosen column, and every write is followed by btnCallBack_Click to reload the page.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : OperationBase
    {
        #region 字段属性
        /* 查询页面对应的Model实例 */
        public new MasterOperation Master { get { return (MasterOperation)base.Master; } }
        /* 组件根据档案编码获取对象 */
        private XLBJD_WBBJDMXEntity entity = new XLBJD_WBBJDMXEntity();

        /// <summary>
        /// Static, so this list and the two below are shared by every page instance and every
        /// request in the application and outlive postbacks, unlike the instance fields in this
        /// class.
        /// </summary>
        public static List<string> lstCPXXHZ = new List<string>();//当前产品型号合组

        public static List<string> deviceSuffixList = new List<string>();//型号合组

        public static Dictionary<string, string> dicXLXHKZHZ = new Dictionary<string, string>();//型号扩展合组

        /// <summary>
        /// Instance fields are rebuilt on every request, so each handler re-reads wbBjdId from
        /// txtWBBJDID and sSELBJDID from the page parameter before using them.
        /// </summary>
        private string wbBjdId = "";
        private string sSELBJDID = "";
        private string bidId = "";

        /* 批量替换存储型号 */
        private List<string> modelIdList = new List<string>();
        /* 批量替换存储产品规格 */
        private List<string> specIdList = new List<string>();
        /* 批量替换存储电压等级 */
        private List<string> voltageIdList = new List<string>();
        /* 批量替换存储标箱型号 */
        private List<string> lstBJXHList = new List<string>();

        /* 批量替换 */
        Dictionary<string, string> modelCodeMap = new Dictionary<string, string>();//对照表转换
        /// <summary>
        /// Every handler that runs an UPDATE sets this to 0 just before calling btnCallBack_Click.
        /// </summary>
        private int flag = 0;

        private string multiplySignMode = "";
        private string bidSource = "";
        #endregion
        #region 事件重写

        /// <summary>
        /// Opens the model dialog seeded with ModelCombo's value. Unlike the later link handlers,
        /// it has no ticked-row guard, so the dialog can open with an empty row list.
        /// </summary>
        protected void linkXLXHID_Click(object sender, EventArgs e)
        {
            wbBjdId = txtWBBJDID.Text.Trim();
            // An empty SELBJDID page parameter is replaced by a single space, so the bound quote
            // ID is never an empty string; every handler in this class does the same.
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

            string sDrhhList = "";
            // Fills sDrhhList with the import row numbers (DRHH) of the ticked rows as a
            // comma-separated string, as the split in linkBHFCX_Click shows.
            QueryGrid_Checked(ref sDrhhList);

            TPageParams pageParam = new TPageParams();
            pageParam.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_TZInfo.aspx";
            pageParam.Title = "外部报价单型号调整";
            pageParam.AddString("XLXHID", ModelCombo.SelectedValue.Trim());
            pageParam.AddExtString("DRHHList", sDrhhList);
            pageParam.AddString("WBBJDID", wbBjdId);//外部报价单ID
            pageParam.AddString("SELBJDID", sSELBJDID);//所属报价单ID
            // The client IDs of the hidden return field and the refresh button let the dialog page
            // reach these controls; btnRefreshXLXHID_Click later reads its value from
            // txtRetXLXHID.
            pageParam.AddString("txtRetXLXHID", txtRetXLXHID.ClientID);
            pageParam.AddString("btnRefreshXLXHID", btnRefreshXLXHID.ClientID); 
            OpenDialog(pageParam);
        }

        /// <summary>
        /// Second half of the model round trip: writes the returned model ID into the ticked rows
        /// and sets XLWBBJDMX_XDBZ to 'Y'.
        /// </summary>
        protected void btnRefreshXLXHID_Click(object sender, EventArgs e)
        {
            // Used as is, with no trimming and no space fallback.
            string sXLXHID = txtRetXLXHID.Value;

            string sDrhhList = "";
            QueryGrid_Checked(ref sDrhhList);

            wbBjdId = txtWBBJDID.Text.Trim();
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(db);
            tSQL.Clear();
            tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_XLXHID = :pXLXHID,XLWBBJDMX_XDBZ='Y' where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
            // The DRHH filter is added only when rows are ticked; with an empty list the UPDATE
            // covers every row of the quote pair.
            if (!string.IsNullOrEmpty(sDrhhList.Trim()))
            {
                tSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
            } 
            tSQL.ParamByName("pWBBJDID").Value = wbBjdId;
            tSQL.ParamByName("pBJDID").Value = sSELBJDID;
            tSQL.ParamByName("pXLXHID").Value = sXLXHID;
            db.ExecSQL(tSQL); 
            flag = 0; 
            // btnCallBack_Click reads neither argument, which is why null is passed.
            btnCallBack_Click(null, null);
        }

        protected void linkXLBZID_Click(object sender, EventArgs e)
        {
            // Requires both a checkbox grid and a non-empty CheckedRows before anything runs; the
            // same guard opens every later link handler and btnReplace_Click.
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else
            {
                wbBjdId = txtWBBJDID.Text.Trim();
                sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);

                TPageParams pageParam = new TPageParams();
                pageParam.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_TZInfo.aspx";
                pageParam.Title = "外部报价单标准调整";
                pageParam.AddString("XLBZID", StandardCombo.SelectedValue.Trim());
                pageParam.AddExtString("DRHHList", sDrhhList);
                pageParam.AddString("WBBJDID", wbBjdId);//外部报价单ID
                pageParam.AddString("SELBJDID", sSELBJDID);//所属报价单ID
                pageParam.AddString("txtRetXLBZID", txtRetXLBZID.ClientID);
                pageParam.AddString("btnRefreshXLBZID", btnRefreshXLBZID.ClientID);
                OpenDialog(pageParam);
            }
        }

        /// <summary>
        /// Writes the returned standard ID into the ticked rows. Here the DRHH filter is always
        /// appended, even for an empty list, and XDBZ is left unchanged.
        /// </summary>
        protected void btnRefreshXLBZID_Click(object sender, EventArgs e)
        {
            string sXLBZID = txtRetXLBZID.Value;

            string sDrhhList = "";
            QueryGrid_Checked(ref sDrhhList);

            wbBjdId = txtWBBJDID.Text.Trim();
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(db);
            tSQL.Clear();
            tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_XLBZID = :pXLBZID where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
            tSQL.ParamByName("pWBBJDID").Value = wbBjdId;
            tSQL.ParamByName("pBJDID").Value = sSELBJDID;
            // An empty dialog return is bound as a single space rather than an empty string.
            tSQL.ParamByName("pXLBZID").Value = sXLBZID.Equals("") ? " " : sXLBZID;
            db.ExecSQL(tSQL);
            flag = 0;
            btnCallBack_Click(null, null);
        }

        /// <summary>
        /// Voltage-level counterpart of linkXLBZID_Click, seeding the dialog with
        /// VoltageLevelCombo.
        /// </summary>
        protected void linkDYDJID_Click(object sender, EventArgs e)
        {
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else
            {
                wbBjdId = txtWBBJDID.Text.Trim();
                sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);

                TPageParams pageParam = new TPageParams();
                pageParam.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_TZInfo.aspx";
                pageParam.Title = "外部报价单电压等级调整";
                pageParam.AddString("DYDJID", VoltageLevelCombo.SelectedValue.Trim());
                pageParam.AddExtString("DRHHList", sDrhhList);
                pageParam.AddString("WBBJDID", wbBjdId);//外部报价单ID
                pageParam.AddString("SELBJDID", sSELBJDID);//所属报价单ID
                pageParam.AddString("txtRetDYDJID", txtRetDYDJID.ClientID);
                pageParam.AddString("btnRefreshDYDJID", btnRefreshDYDJID.ClientID);
                OpenDialog(pageParam);
            }
        }

        /// <summary>
        /// Same dialog pattern for the WGCPBZ flag, seeded from cbxWG and answered by
        /// btnRefreshWGCPBZ_Click.
        /// </summary>
        protected void linkWG_Click(object sender, EventArgs e)
        {
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else
            {
                wbBjdId = txtWBBJDID.Text.Trim();
                sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);

                TPageParams pageParam = new TPageParams();
                pageParam.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_TZInfo.aspx";
                pageParam.Title = "外部报价单外购调整";
                pageParam.AddString("WGCPBZ", cbxWG.SelectedValue.Trim());
                pageParam.AddExtString("DRHHList", sDrhhList);
                pageParam.AddString("WBBJDID", wbBjdId);//外部报价单ID
                pageParam.AddString("SELBJDID", sSELBJDID);//所属报价单ID 
                pageParam.AddString("txtRetWGCPBZ", txtRetWGCPBZ.ClientID);
                pageParam.AddString("btnRefreshWGCPBZ", btnRefreshWGCPBZ.ClientID);
                OpenDialog(pageParam);
            }
        }

        /// <summary>
        /// Writes the returned voltage ID into the ticked rows and sets XDBZ to 'Y'.
        /// </summary>
        protected void btnRefreshDYDJID_Click(object sender, EventArgs e)
        {
            // The value is trimmed, and an empty result becomes a single space here, before it is
            // bound.
            string sDYDJID = (txtRetDYDJID.Value.Trim().Equals("") ? " " : txtRetDYDJID.Value.Trim());

            string sDrhhList = "";
            QueryGrid_Checked(ref sDrhhList);

            wbBjdId = txtWBBJDID.Text.Trim();
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(db);
            tSQL.Clear();
            tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_DYDJID = :pDYDJID,XLWBBJDMX_XDBZ='Y' where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
            tSQL.ParamByName("pWBBJDID").Value = wbBjdId;
            tSQL.ParamByName("pBJDID").Value = sSELBJDID;
            tSQL.ParamByName("pDYDJID").Value = sDYDJID.Equals("") ? " " : sDYDJID;
            db.ExecSQL(tSQL);
            flag = 0;
            btnCallBack_Click(null, null);
        }

        protected void btnRefreshWGCPBZ_Click(object sender, EventArgs e)
        {
            // An empty return defaults the flag to "N", not to a space as in the ID handlers; the
            // row update also sets XDBZ to 'Y'.
            string sWGCPBZ = txtRetWGCPBZ.Value.Trim().Equals("") ? "N" : txtRetWGCPBZ.Value.Trim();

            string sDrhhList = "";
            QueryGrid_Checked(ref sDrhhList);

            wbBjdId = txtWBBJDID.Text.Trim();
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(db);
            tSQL.Clear();
            tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_WGCPBZ = :pWGCPBZ,XLWBBJDMX_XDBZ='Y' where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
            tSQL.ParamByName("pWBBJDID").Value = wbBjdId;
            tSQL.ParamByName("pBJDID").Value = sSELBJDID;
            tSQL.ParamByName("pWGCPBZ").Value = sWGCPBZ;
            db.ExecSQL(tSQL);
            flag = 0;
            btnCallBack_Click(null, null);
        }

        /// <summary>
        /// Colour counterpart of the other link handlers, seeded from ColorCombo.
        /// </summary>
        protected void linkXLYSID_Click(object sender, EventArgs e)
        {
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else
            {
                wbBjdId = txtWBBJDID.Text.Trim();
                sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);

                TPageParams pageParam = new TPageParams();
                pageParam.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_TZInfo.aspx";
                pageParam.Title = "外部报价单颜色调整";
                pageParam.AddString("XLYSID", ColorCombo.SelectedValue.Trim());
                pageParam.AddExtString("DRHHList", sDrhhList);
                pageParam.AddString("WBBJDID", wbBjdId);//外部报价单ID
                pageParam.AddString("SELBJDID", sSELBJDID);//所属报价单ID 
                pageParam.AddString("txtRetXLYSID", txtRetXLYSID.ClientID);
                pageParam.AddString("btnRefreshXLYSID", btnRefreshXLYSID.ClientID);
                OpenDialog(pageParam);
            }
        }

        /// <summary>
        /// Writes the returned colour ID into the ticked rows. The value is neither trimmed nor
        /// space-filled, and XDBZ is not touched.
        /// </summary>
        protected void btnRefreshXLYSID_Click(object sender, EventArgs e)
        {
            string sXLYSID = txtRetXLYSID.Value;

            string sDrhhList = "";
            QueryGrid_Checked(ref sDrhhList);

            wbBjdId = txtWBBJDID.Text.Trim();
            sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tSQL = new SqlBuilder(db);
            tSQL.Clear();
            tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_XLYSID = :pXLYSID where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
            tSQL.ParamByName("pWBBJDID").Value = wbBjdId;
            tSQL.ParamByName("pBJDID").Value = sSELBJDID;
            tSQL.ParamByName("pXLYSID").Value = sXLYSID;
            db.ExecSQL(tSQL);
            flag = 0;
            btnCallBack_Click(null, null);
        }

        /// <summary>
        /// Sets the unit of the ticked rows straight from UnitCombo, with no dialog round trip.
        /// </summary>
        protected void linkJLDW_Click(object sender, EventArgs e)
        {
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else
            {
                string sJLDW = UnitCombo.SelectedValue.Trim();

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);
                // Leaves without refreshing when no row numbers came back, so the UPDATE below
                // always has a DRHH filter.
                if (sDrhhList.Equals("")) return;

                string sWBBJDID = txtWBBJDID.Text.Trim();
                // The local sSELBJDID hides the field of the same name, so the field is not
                // updated by this handler.
                string sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");


                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder tSQL = new SqlBuilder(db);
                tSQL.Clear();
                tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_JLDW = :pJLDW where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
                tSQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                tSQL.ParamByName("pBJDID").Value = sSELBJDID;
                tSQL.ParamByName("pJLDW").Value = sJLDW;
                db.ExecSQL(tSQL);
                flag = 0;
                btnCallBack_Click(null, null);
            }
        }

        /// <summary>
        /// Sets XDBZ on the ticked rows directly from cbxXD. An empty choice is rejected with a
        /// message before any row is read.
        /// </summary>
        protected void linkXD_Click(object sender, EventArgs e)
        {
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else if (cbxXD.SelectedValue.Trim().Equals(""))
                ShowMessage("请先选择是否修订！");
            else
            {
                string sXD = cbxXD.SelectedValue.Trim();

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);
                if (sDrhhList.Equals("")) return;

                string sWBBJDID = txtWBBJDID.Text.Trim();
                string sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");
                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder tSQL = new SqlBuilder(db);
                tSQL.Clear();
                tSQL.Add(" UPDATE XLWBBJDMX SET XLWBBJDMX_XDBZ = :pXDBZ where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
                tSQL.ParamByName("pWBBJDID").Value = sWBBJDID;
                tSQL.ParamByName("pBJDID").Value = sSELBJDID;
                tSQL.ParamByName("pXDBZ").Value = sXD;
                db.ExecSQL(tSQL);
                flag = 0;
                btnCallBack_Click(null, null);
            }
        }

        /// <summary>
        /// Allowed only while ResultFilterCombo holds "1". It opens a different dialog page for a
        /// single row and passes only the refresh button's client ID, with no return field.
        /// </summary>
        protected void linkBHFCX_Click(object sender, EventArgs e)
        {
            if (!ResultFilterCombo.SelectedValue.Trim().Equals("1"))
                ShowMessage("仅'型号不合规'时才可以进行设置！");
            else if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else
            {
                wbBjdId = txtWBBJDID.Text.Trim();
                sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);
                // Example: "3,7,12" becomes "3", so only the first ticked row goes to the dialog,
                // added with AddString rather than AddExtString.
                sDrhhList = sDrhhList.Split(',')[0];//获取第一条数据导入行号
                TPageParams pageParam = new TPageParams();
                pageParam.UrlPath = "../Components/N_XLXSBJ/XLBJD_WBBJDMX_XLXHInfo.aspx";
                pageParam.Title = "外部报价单新增型号";
                pageParam.AddString("DRHHList", sDrhhList);
                pageParam.AddString("WBBJDID", wbBjdId);//外部报价单ID
                pageParam.AddString("SELBJDID", sSELBJDID);//所属报价单ID
                pageParam.AddString("btnRefreshXLXHIDBHFCX", btnRefreshXLXHIDBHFCX.ClientID);
                OpenDialog(pageParam);
            }
        }

        /// <summary>
        /// Runs when the new-model dialog returns. It clears every filter input and sets
        /// ResultFilterCombo back to "1" before reloading, so the grid reopens on that same result
        /// filter.
        /// </summary>
        protected void btnRefreshXLXHIDBHFCX_Click(object sender, EventArgs e)
        {
            ModelCombo.SelectedValue = "";
            StandardCombo.SelectedValue = "";
            VoltageLevelCombo.SelectedValue = "";
            ColorCombo.SelectedValue = "";
            UnitCombo.SelectedValue = "";
            ProductNameBox.Text = "";
            CatalogCodeBox.Text = "";
            ResultFilterCombo.SelectedValue = "1";

            btnCallBack_Click(null, null);
        }

        /// <summary>
        /// Replaces text inside one chosen column of the ticked rows. The column comes from
        /// cbxReplaceLM, the search and replacement text from the two text boxes, and "!" markers
        /// on the search text pick how matching rows are found.
        /// </summary>
        protected void btnReplace_Click(object sender, EventArgs e)
        {
            if (!QueryGrid.CheckBox || string.IsNullOrEmpty(QueryGrid.CheckedRows))
                ShowMessage("请先勾选记录！");
            else if (cbxReplaceLM.SelectedValue.Trim().Equals(""))
            {
                ShowMessage("请选择需要替换的栏目！");
                // Moves focus to the column selector so the missing choice can be made at once.
                SetFocus(cbxReplaceLM.ClientID);
            }
            else
            {
                wbBjdId = txtWBBJDID.Text.Trim();
                sSELBJDID = PageParam.GetRTrimString("SELBJDID").Equals("") ? " " : PageParam.GetRTrimString("SELBJDID");

                string sDrhhList = "";
                QueryGrid_Checked(ref sDrhhList);

                string sReplaceLM = cbxReplaceLM.SelectedValue.Trim();
                string sReplaceBef = txtReplaceBef.Text.Trim();
                string sReplaceAft = txtReplaceAft.Text.Trim();
                // sReplaceLM is put into the SQL text as a column name, so it must be non-empty
                // and contain only letters, digits or underscores. When that check fails, no
                // UPDATE runs but the page is still refreshed.
                if (!sReplaceLM.Equals("") && Regex.IsMatch(sReplaceLM, "^[A-Za-z0-9_]+$"))
                {
                    string sReplaceBef1 = sReplaceBef;
                    TDatabase db = TContextDatabases.GetDatabase("DBERP");
                    SqlBuilder tSQL = new SqlBuilder(db);
                    tSQL.Clear();
                    tSQL.Add(" update XLWBBJDMX set ");
                    // Example: XLWBBJDMX_BZ gives "XLWBBJDMX_BZ = replace(XLWBBJDMX_BZ,
                    // :pReplace1, :pReplace2)"; the search and replacement text are bound as
                    // parameters, never concatenated.
                    tSQL.Add(sReplaceLM + " = replace(" + sReplaceLM + ", :pReplace1, :pReplace2) ");

                    // Only these four columns also set XDBZ to 'Y' on replace.
                    if (sReplaceLM.Equals("XLWBBJDMX_XLXHID") || sReplaceLM.Equals("XLWBBJDMX_XLGGID") || sReplaceLM.Equals("XLWBBJDMX_XLBZID") || sReplaceLM.Equals("XLWBBJDMX_DYDJID"))
                        tSQL.Add(" ,XLWBBJDMX_XDBZ='Y' ");



                    tSQL.Add(" where XLWBBJDMX_WBBJDID=:pWBBJDID and XLWBBJDMX_BJDID=:pBJDID ");
                    // An empty search text adds no condition on the chosen column, so only the
                    // quote pair and the ticked rows limit the update.
                    if (!sReplaceBef1.Equals(""))
                    {
                        // Markers may be ASCII or full-width "!". Examples: "!ABC!" matches ABC
                        // exactly, "!ABC" becomes LIKE 'ABC%', "ABC!" becomes LIKE '%ABC', and
                        // plain "ABC" becomes LIKE '%ABC%'. A lone "!" passes this first test and
                        // trims to an empty string.
                        if ((sReplaceBef1.StartsWith("!") || sReplaceBef1.StartsWith("！")) && (sReplaceBef1.EndsWith("!") || sReplaceBef1.EndsWith("！")))
                        {
                            sReplaceBef1 = sReplaceBef1.TrimStart('！').TrimEnd('！').TrimStart('!').TrimEnd('!');
                            tSQL.Add(" and  " + sReplaceLM + " = :pReplaceBef ");
                            tSQL.ParamByName("pReplaceBef").Value = sReplaceBef1;
                        }
                        else if (sReplaceBef1.StartsWith("!") || sReplaceBef1.StartsWith("！"))
                        {
                            sReplaceBef1 = sReplaceBef1.TrimStart('！').TrimStart('!');

                            tSQL.Add(" and " + sReplaceLM + " like :pReplaceBef ");
                            tSQL.ParamByName("pReplaceBef").Value = sReplaceBef1 + "%";
                        }
                        else if (sReplaceBef1.EndsWith("!") || sReplaceBef1.EndsWith("！"))
                        {
                            sReplaceBef1 = sReplaceBef1.TrimEnd('！').TrimEnd('!');

                            tSQL.Add(" and  " + sReplaceLM + " like :pReplaceBef ");
                            tSQL.ParamByName("pReplaceBef").Value = "%" + sReplaceBef1;
                        }
                        else
                        {

                            sReplaceBef1 = sReplaceBef1.TrimStart('！').TrimEnd('！').TrimStart('!').TrimEnd('!');
                            tSQL.Add(" and  " + sReplaceLM + " like :pReplaceBef ");
                            // Only edge markers are removed, so any % or _ typed into the search
                            // text keeps its LIKE wildcard meaning.
                            tSQL.ParamByName("pReplaceBef").Value = "%" + sReplaceBef1 + "%";
                        }
                    }
                    // Added after the optional pattern filter whatever the branch, so the ticked
                    // rows always bound the update.
                    tSQL.Add(" and " + CMISproDataBase.GetWhereEqual("XLWBBJDMX_DRHH", sDrhhList));
                    tSQL.ParamByName("pWBBJDID").Value = wbBjdId;
                    tSQL.ParamByName("pBJDID").Value = sSELBJDID;
                    // Both replace strings lose their edge markers too. Example: searching "!ABC"
                    // with "XYZ" changes ABC to XYZ inside the values that start with ABC.
                    tSQL.ParamByName("pReplace1").Value = sReplaceBef.TrimStart('！').TrimEnd('！').TrimStart('!').TrimEnd('!');
                    tSQL.ParamByName("pReplace2").Value = sReplaceAft.TrimStart('！').TrimEnd('！').TrimStart('!').TrimEnd('!');

                    string s = tSQL.Text;

                    db.ExecSQL(tSQL);
                }
                flag = 0;
                btnCallBack_Click(null, null);
            }
        }

        /// <summary>
        /// Reloads the page in a fixed order: Master_OnQuery, then GridDataBind, then
        /// BillAreaUpdate and FormAreaUpdate. Neither argument is read, so handlers call it with
        /// null, null.
        /// </summary>
        protected void btnCallBack_Click(object sender, EventArgs e)
        {
            Master_OnQuery();
            GridDataBind();
            BillAreaUpdate();
            FormAreaUpdate();
        }
        #endregion


        #region 私有方法
        /// <summary>
        /// Field holder for one XLWBBJDMX line, with one field per column. The import row number,
        /// quantity and unit price are doubles; all other fields are strings.
        /// </summary>
        private sealed class DxthLineInfo
        {
            public string XLWBBJDMX_WBBJDID;    //外部报价单ID
            public double XLWBBJDMX_DRHH;        //导入序号
            public string XLWBBJDMX_BJDID;      //所属报价单ID
            public string XLWBBJDMX_BJCP;      //被比产品变量
            public string XLWBBJDMX_XLXHID;     //型号ID(V1~V5)
            public string XLWBBJDMX_XLGGID;     //变量规格
            public string XLWBBJDMX_XLBZID;     //标准
            public string XLWBBJDMX_DYDJID;     //电压等级
            public string XLWBBJDMX_XLYSID;     //颜色
            public string XLWBBJDMX_JLDW;       //计量单位
            public double XLWBBJDMX_BJSL;        //报价数量(成套中的数量)
            public double XLWBBJDMX_CPBJ;        //单价
            public string XLWBBJDMX_BZ;         //备注
        }
        #endregion
        #region 公用方法
        #endregion
    }
}
