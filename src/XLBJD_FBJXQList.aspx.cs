/*
 * Lists the detail rows of one quotation, chosen by BJDID, where JGBBJ is negative or BJDHQCLCB is
 * zero. Each row's comma-separated JSYCBZ code list is turned into readable reasons, both in the
 * grid and in the exported report. The shared translation, GetJSYCXQ, reads a code-to-name map
 * that InitDic loads once into a field. For flagged rows, one cell becomes a link to the client
 * CellClick function. The button handler opens the material list page with the values held in five
 * hidden fields plus this page's own parameters.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 1. 接口依赖: XLBJD_FBJXQList.aspx 依赖
    ///     XLBJD_CXQSCLList.aspx
    /// 2. 数据库依赖：
    ///     XLXSBJDMX
    ///     XLBZ
    /// </summary>
    /// 

    /// <summary>
    /// 报价单价格异常主表实体类
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJDMX", Umid = 100860174, IsWorkFlow = false, IsAttach = false, UseWhr = false)]
    public class QuoteDetailEntity : EntityManager
    {
        /// <summary>
        /// 报价单价格异常主表实体类构造函数
        /// </summary>
        public QuoteDetailEntity()
        {
        }
    }

    /// <summary>
    /// 报价单差异分析界面的List界面的类
    /// </summary>
    public class XLBJD_FBJXQList : SingleGridBase
    {
        protected System.Web.UI.WebControls.Table AddTable;

        protected gtButton btnMaterialDetail;
        protected gtGridView ContentGrid;

        /// <summary>
        /// These five hidden fields supply the row values that btnCXQSCL_Click forwards to the
        /// material list page; nothing in this class writes them.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField CableModelIdField;
        protected System.Web.UI.WebControls.HiddenField CableSpecIdField;
        protected System.Web.UI.WebControls.HiddenField CablePackIdField;
        protected System.Web.UI.WebControls.HiddenField VoltageLevelIdField;
        protected System.Web.UI.WebControls.HiddenField SequenceNoField;

        /// <summary>
        /// 报价单差异分析界面的List界面的entity
        /// </summary>
        private QuoteDetailEntity entity = new QuoteDetailEntity();

        /// <summary>
        /// Maps "JZ.." keys to display names. InitDic fills it on first use, and GetJSYCXQ reads it
        /// for both the grid and the export.
        /// </summary>
        private Dictionary<string, string> dicJGBTJYZ = new Dictionary<string, string>();
        /// <summary>
        /// Number of decimal places used when padding the linked cell text. Page_Load sets it from
        /// option BJU002 and keeps it between 0 and 8.
        /// </summary>
        private int iXSWS = 5;

        protected void Page_Load(object sender, EventArgs e)
        {
            UMID = 100860174; //// 报价单差异分析界面的Query检查中使用
            UMName = "线缆销售报价单";
            CurMaster = Master;
            ModuleGV = ContentGrid;
            CurEntity = entity;
            PageHeight = 600;
            PageWidth = 750;

            // List界面的主键列
            DataKeyNames = new string[] { "XLXSBJDMX_XH", "XLXSBJDMX_XSSX", "XLXSBJDMX_JSYCBZ" };

            Master.EnableNewBtn = false;
            Master.EnableCopyBtn = false;
            Master.EnableViewBtn = false;
            Master.EnableEditBtn = false;
            Master.EnableDeleteBtn = false;
            Master.EnableQueryBtn = false;

            // A missing or empty option gives the default of 5. Any other value is clamped, so
            // "12" becomes 8 and "-3" becomes 0.
            iXSWS = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (iXSWS < 0)
                iXSWS = 0;
            else if (iXSWS > 8)
                iXSWS = 8;

            // 价格剥离字段的动态列头
            if (!!!(XLBJDUtils.GetPriceBasisCode(PageParam.GetRTrimString("BJFLID"))).Equals(""))
                ContentGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").HeaderText = XLBJDUtils.GetPriceBasisCode(PageParam.GetRTrimString("BJFLID"));

            // InitPage runs after DataKeyNames and the dynamic JGBBJ header text have been set.
            InitPage();
            ModuleGV.OnClientDblClick = "return false;";

            if (!IsPostBack)
            {
                // The query button is disabled above, so the grid is filled here on first load.
                Master_OnStandardQuery(null, null);
            }
        }

        #region controedbind
        /// <summary>
        /// List界面实现查询功能的不同于父类的Master_OnStandardQuery函数
        /// </summary>
        protected override void Master_OnStandardQuery(object sender, EventArgs e)
        {
            // The SQL is set before the base call, so the base query uses this page's filter and
            // ordering.
            entity.EntityTable.QuerySelSql = GetSql();
            base.Master_OnStandardQuery(sender, e);
            

            entity.GridDataBind(ContentGrid, tSession);
        }

        #endregion

        #region tools override
        /// <summary>
        /// 报价单差异分析界面的list界面的数据网格的分页索引触发的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void moduleGV_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The SQL is reset before the base paging call, so the new page is drawn from the same
            // filtered rows.
            entity.EntityTable.QuerySelSql = GetSql();
            base.moduleGV_PageIndexChanging(sender, e);

            ContentGrid.SelectedIndex = -1;
        }

        /// <summary>
        /// 报价单差异分析界面的list界面的数据网格行绑定的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void moduleGV_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Called for every row, but InitDic loads the map only while it is empty.
            InitDic();

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                string sBJCP = e.Row.Cells[8].Text.Trim() == "" ? "" : e.Row.Cells[8].Text.Trim();
                // Cell 8's raw code list is tested for "A" before it is translated below;
                // translating it first would hide the "A". A cell 7 value that parses to 0 also
                // qualifies. Cell 7 then becomes a CellClick link carrying cells 1 to 4, each
                // passed through strJsArg, plus the row's XLXSBJDMX_XH key.
                if (sBJCP.Contains("A") || CMISproConvert.StrToInt(e.Row.Cells[7].Text.Trim()) == 0)
                {
                    e.Row.Cells[7].Text = string.Format("<A href='#' onclick=\"CellClick('{0}','{1}','{2}','{3}','{4}') \"><U>" + XLBJDUtils.strPadRight(e.Row.Cells[7].Text.Trim(), iXSWS) + "</U></A>",
                                                                                        XLBJDUtils.strJsArg(e.Row.Cells[1].Text.Trim()),
                                                                                        XLBJDUtils.strJsArg(e.Row.Cells[2].Text.Trim()),
                                                                                        XLBJDUtils.strJsArg(e.Row.Cells[3].Text.Trim()),
                                                                                        XLBJDUtils.strJsArg(e.Row.Cells[4].Text.Trim()),
                                                                                        (ContentGrid.DataKeys[e.Row.RowIndex]["XLXSBJDMX_XH"]).ToString().Trim()); //传入序号
                }

                // An empty cell renders as "&nbsp;", so that value is skipped along with "".
                if (e.Row.Cells[8].Text.Trim() != "" && e.Row.Cells[8].Text.Trim() != "&nbsp;")
                    e.Row.Cells[8].Text = GetJSYCXQ(e.Row.Cells[8].Text.Trim(), dicJGBTJYZ);
            }//if (e.Row.RowType == DataControlRowType.DataRow)

            // The base row handling runs after both cells have been rewritten.
            base.moduleGV_RowDataBound(sender, e);

        }

        /// <summary>
        /// 变更导出的字段
        /// </summary>
        protected override void ReportDataSetAdd()
        {
            // 注意!!! 这里的别名不能带加#号等误解为公式的特殊符号!!!!
            base.AddUserReportField("JSYCBZ", "XLXSBJDMX_JSYCBZ", "负表价原因", "S");
            // The JSYCBZ field is registered before the base method runs.
            base.ReportDataSetAdd();
        }

        /// <summary>
        /// 负表价原因翻译
        /// </summary>
        protected override void ReportRecordSetAdd()
        {
            // 负表价原因导出
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder ts2 = new SqlBuilder(db);
            // Runs the list SQL again, so the export gets every row that SQL returns, whatever
            // page the grid shows.
            ts2.Text = GetSql();
            DataSet ds = db.OpenDataSet(ts2);
            InitDic();

            if (ds.Tables[0].Rows.Count > 0)
            {
                // i follows the foreach position, so Rows[i] is the same row as dr.
                int i = 0;

                string sJSYCBZ;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    sJSYCBZ = dr["XLXSBJDMX_JSYCBZ"].ToString().Trim();
                    if (!string.IsNullOrEmpty(sJSYCBZ))
                    {
                        // Empty codes are left as they are; other codes are replaced by their
                        // translated text in the DataSet registered below.
                        ds.Tables[0].Rows[i]["XLXSBJDMX_JSYCBZ"] = GetJSYCXQ(sJSYCBZ, dicJGBTJYZ);
                    }
                    i++;
                }//foreach
            }

            // Registered under the same "JSYCBZ" alias as the field added in ReportDataSetAdd.
            base.AddUserReportDataSet("JSYCBZ", ds);
            base.ReportRecordSetAdd();
        }
        #endregion

        #region mysql
        /// <summary>
        /// 报价单差异分析界面的list界面的查询SQL
        /// </summary>
        /// <returns></returns>
        private string GetSql()
        {
            StringBuilder sbSql = new StringBuilder();
            // The XLBZ column joins the trimmed id and the type name with "|".
            sbSql.AppendLine(" select XLXSBJDMX_XH,XLXSBJDMX_XSSX,XLXSBJDMX_XLXHID,XLXSBJDMX_JGBBJ,XLXSBJDMX_XLGGID,rtrim(XLXSBJDMX_XLBZID) ||'|'|| rtrim(XLBZ_XLBZLXMC) as XLBZ,XLXSBJDMX_DYDJID,");
            sbSql.AppendLine(" XLXSBJDMX_BJCP,XLXSBJDMX_JLDW,XLXSBJDMX_JSYCBZ ");
            sbSql.AppendLine(" from XLXSBJDMX ");
            // The left join keeps detail rows whose XLBZ id has no XLBZ row.
            sbSql.AppendLine(" left join XLBZ on XLBZ_XLBZID = XLXSBJDMX_XLBZID ");
            // Single quotes in BJDID are doubled so the value stays inside the string literal.
            // Only rows with a negative JGBBJ or a zero BJDHQCLCB are listed, ordered by XSSX.
            sbSql.AppendLine(" where XLXSBJDMX_BJDID = '" + PageParam.GetRTrimString("BJDID").Trim().Replace("'", "''") + "' and (XLXSBJDMX_JGBBJ < 0 OR XLXSBJDMX_BJDHQCLCB=0) order by XLXSBJDMX_XSSX ");
            return sbSql.ToString();
        }

        /// <summary>
        /// Turns a comma-separated code list into comma-joined reasons. For "A,3,2F,0": "A" adds
        /// the missing-price text; "3" looks up JZ03 and adds its name plus 缺失异常; "2F" drops the F,
        /// looks up JZ02 and adds its name plus 尚未覆盖本产品; "0" looks up JZ10. Empty input returns "",
        /// and a code whose key is not in the map adds no text.
        /// </summary>
        public static string GetJSYCXQ(string sJSYCBZ, Dictionary<string, string> dicJGBTJYZ)
        {
            if (sJSYCBZ.Equals(""))
                return "";

            string sJSYCSM = "";
            string[] sArray = sJSYCBZ.Split(',');
            string sLBID, sJZID,sSXH;
            for (int i = 0; i < sArray.Length; i++)
            {
                sLBID = sArray[i];
                if (!sLBID.Trim().Equals(""))
                {
                    // The comma is added before the code is resolved, whenever earlier text
                    // already exists.
                    if (!sJSYCSM.Equals(""))
                        sJSYCSM = sJSYCSM + ",";

                    if (sLBID.Trim().Equals("A"))                                                    // 编码缺失
                    {
                        sJSYCSM = sJSYCSM + "材料价缺失/有用量栏目未指定材料";
                    }

                    // 特殊处理
                    sJZID = "";
                    // Any F in the code selects this branch, and TrimEnd removes only trailing F
                    // characters, so "12F" gives "12" and the key "JZ012".
                    if (sLBID.Contains("F")) // 带F后缀的栏目表示该栏无材料单价
                    {
                        sSXH = sLBID.TrimEnd('F');
                        if (sSXH.Trim().Equals("0"))
                            sJZID = "JZ10";
                        else
                        {
                            sJZID = "JZ0" + sSXH;
                        }
                        if (dicJGBTJYZ.ContainsKey(sJZID))
                        {
                            sJSYCSM = sJSYCSM + dicJGBTJYZ[sJZID] + "尚未覆盖本产品";
                        }
                    }
                    else
                    {
                        // "A" also reaches this branch and is looked up as "JZ0A". "0" maps to
                        // JZ10, and any other code n maps to "JZ0" followed by n, so "5" gives
                        // "JZ05".
                        if (sLBID.Trim().Equals("0"))
                            sJZID = "JZ10";
                        else
                        {
                            sJZID = "JZ0" + sLBID;
                        }
                        if (dicJGBTJYZ.ContainsKey(sJZID))
                        {
                            sJSYCSM = sJSYCSM + dicJGBTJYZ[sJZID] + "缺失异常";
                        }
                    }
                }//if (!sLBID.Trim().Equals(""))
            }//for (int i = 0; i < sArray.Length; i++)
            return sJSYCSM;
        }
        #endregion

        #region tools

        /// <summary>
        /// 初始化缓存Dic
        /// </summary>
        private void InitDic()
        {
            // A map that is already filled is kept, so repeated row events reuse it within one
            // request.
            if (dicJGBTJYZ.Count > 0)
                return;

            // Takes whatever map GetJzjPlanIdMap returns. If that map is empty, the next call
            // loads it again.
            dicJGBTJYZ = XLBJDUtils.GetJzjPlanIdMap();
        }

        /// <summary>
        /// 打开材料明细
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCXQSCL_Click(object sender, EventArgs e)
        {
            // Each hidden-field value is trimmed, then passed along with the current page's BJDID
            // and other parameters.
            string sXLXHID = CableModelIdField.Value.Trim();
            string sXLGGID = CableSpecIdField.Value.Trim();
            string sXLBZID = CablePackIdField.Value.Trim();
            string sDYDJID = VoltageLevelIdField.Value.Trim();
            string sXH = SequenceNoField.Value.Trim();
            TPageParams pm = new TPageParams();
            // The target page reads XLXHID, XLGGID, XLBZID, DYDJID, BJDID and XH; the remaining
            // values are forwarded as they are.
            pm.UrlPath = "XLBJD_CXQSCLList.aspx";
            pm.AddString("XLXHID", sXLXHID);
            pm.AddString("XLGGID", sXLGGID);
            pm.AddString("XLBZID", sXLBZID);
            pm.AddString("DYDJID", sDYDJID);
            pm.AddString("BJDID", PageParam.GetRTrimString("BJDID"));
            pm.AddString("XH", sXH);
            pm.AddString("BJRQ", PageParam.GetRTrimString("BJRQ"));
            pm.AddString("BJFLID", PageParam.GetRTrimString("BJFLID"));
            pm.AddString("JGBID", PageParam.GetRTrimString("JGBID"));
            pm.AddString("JGBIDS", PageParam.GetRTrimString("JGBIDS"));
            pm.AddString("HSBZ", PageParam.GetRTrimString("HSBZ"));
            pm.AddString("BJDHQLY", PageParam.GetRTrimString("BJDHQLY"));
            pm.AddString("TBJCLID", PageParam.GetRTrimString("TBJCLID"));
            pm.AddString("LBJCLID", PageParam.GetRTrimString("LBJCLID"));
            pm.AddString("TJ", PageParam.GetRTrimString("TJ"));
            pm.AddString("LJ", PageParam.GetRTrimString("LJ"));


            // 材料明细
            OpenModuleDialog(100860174, pm);
        }
        #endregion

        /// <summary>
        /// 单表List界面的master的attribulte
        /// </summary>
        public MasterSingleGrid Master
        {
            get
            {
                // The cast throws InvalidCastException if the page's master is not a
                // MasterSingleGrid.
                return (MasterSingleGrid)Page.Master;
            }
        }

    }
}
