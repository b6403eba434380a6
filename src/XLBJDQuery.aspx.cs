/*
 * Builds a search page whose filter controls are filled at runtime from the DBERP database and
 * from configurable settings rows. On every request Page_Load gives the SingleQueryBase base class
 * its module id, typed master, result table and query entity, then calls InitPage. The filter
 * lists are filled only on the first, non-postback request: InitControl loads the fixed-choice and
 * lookup lists, then LoadKZXXFZ shows and labels the KZSZ, KZRQ, KZZF and KZWB controls named by
 * settings rows whose XLXSBJKZXXSZ_ZWCXTJ is 'Y'. CheckModule decides whether a module-specific
 * checkbox appears, and cbxSW_SelectedIndexChanged presets the quote date range when the unit
 * value is "A".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Data.OleDb;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Dialog;
using BraraRia.N_MODEL.Grid;
using BraraRia.N_MODEL.Edit;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MODEL.Page;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDQuery : SingleQueryBase
    {
        #region  指定页面

        /// <summary>
        /// Typed view of the page's master, made by a direct cast of Page.Master. It throws
        /// InvalidCastException if the page runs under a master of any other type. Page_Load hands
        /// it to the base class as CurMaster.
        /// </summary>
        public MasterSingleQuery Master
        {
            get { return (MasterSingleQuery)(this.Page.Master); }
        }


        #endregion
        /// <summary>
        /// A new query entity comes with each page instance. It is handed to the base class as
        /// CurQueryEntity on every load, postbacks included, so the base always has one when
        /// InitPage runs.
        /// </summary>
        private QuotationQuery queryentity = new QuotationQuery();

        /// <summary>
        /// The Cur* assignments run on every request before InitPage, so the base has its master,
        /// table and entity on postbacks too. The filter lists are built only when IsPostBack is
        /// false, so a postback does not rebuild them or reset what the user picked.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // UMID is set before InitControl because InitControl passes it to
            // WorkFlowUtils.SetCombox_WFSW when filling the unit list.
            this.UMID = 100860174;
            this.UMName = "查询";

            this.CurMaster = Master;
            this.CurQueryTable = QueryTalbe;
            this.CurQueryEntity = (TBaseNamedQuery)queryentity;

            if (!this.IsPostBack)
            {
                this.InitControl();
            }

            this.InitPage();
        }

        private void InitControl()
        {
            //单位
            WorkFlowUtils.SetCombox_WFSW(this.UMID, tSession, cbxSW);
            //经办人
            TRYXX.SetComboBox_GH(cbxDCLR, "", true, true);
            //审核进度
            WorkFlowUtils.SetCheckedDropDownList_WFPROC("XLXSBJ_BJD", cbxWFState);
            //营销报价分类

            string sql = @"select XLXSBJFL_BJFLID,case isnull(XLXSBJFL_TYBZ,' ') when 'Y' then rtrim(XLXSBJFL_BJFLMC)||'(停用)' else XLXSBJFL_BJFLMC end as Name from XLXSBJFL where 1 = 1  ";
            // When option BJU012 (read under 100860000) is non-empty, the category list is
            // narrowed to the ids that GetWhereEqual matches for that value, plus rows whose id is
            // null or blank. The "(" added here is closed at the end of the next line, so the OR
            // stays grouped after "1 = 1". An empty option adds no filter, and every category row
            // is listed.
            if (!String.IsNullOrEmpty(this.GetOption(100860000, "BJU012").Trim()))
            {
                sql += " and (" + CMISproDataBase.GetWhereEqual("XLXSBJFL_BJFLID", this.GetOption(100860000, "BJU012").Trim());
                sql += @"      or isnull(XLXSBJFL_BJFLID, ' ') = ' ')";
            }
            sql += " order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID ";

            // Each item's text is the category name and its value is the category id. When
            // XLXSBJFL_TYBZ is 'Y', the query right-trims the name and appends "(停用)".
            TComboBox.SetComboBox("DBERP", this.cbxBJFLID, sql, true);

            //排序方式
            cbxPXFS.ClearItems();
            // The sort choices use the display text as the value as well. Anything that reads
            // cbxPXFS compares against these exact strings, arrows included, so renaming a label
            // also changes the value.
            cbxPXFS.Items.Add(new ListItem("报价单号倒序↓", "报价单号倒序↓"));
            cbxPXFS.Items.Add(new ListItem("报价单号正序↑", "报价单号正序↑"));

            cbxPXFS.Items.Add(new ListItem("报价日期倒序↓", "报价日期倒序↓"));
            cbxPXFS.Items.Add(new ListItem("报价日期正序↑", "报价日期正序↑"));

            //反馈结果
            cbxFKJG.ClearItems();
            // The feedback-result items keep the one-letter codes Y, P, N, F and Q as values.
            // Setting ShowValue to false shows only the text.
            cbxFKJG.Items.Add(new ListItem("全部中标", "Y"));
            cbxFKJG.Items.Add(new ListItem("部分中标", "P"));
            cbxFKJG.Items.Add(new ListItem("未中标", "N"));
            cbxFKJG.Items.Add(new ListItem("废标", "F"));
            cbxFKJG.Items.Add(new ListItem("弃标", "Q"));
            cbxFKJG.ShowValue = false;

            // One DBERP database object and one SqlBuilder serve the salesman, department and
            // applicant queries below. oSQL.Clear runs before each query so that clauses from the
            // previous one do not carry over.
            TDatabase oDB = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder oSQL = new SqlBuilder(oDB);

            oSQL.Clear();
            oSQL.Add("select XSY_TXY,XSY_ZJM from XSY where 1=1 order by XSY_ZJM");
            DataSet dstmp = oDB.OpenDataSet(oSQL);
            cbxTXY.ClearItems();

            // The leading blank item is added only when the XSY query returns rows. With no rows
            // the list stays completely empty, with no blank entry.
            if (dstmp.Tables[0].Rows.Count > 0)
            {
                cbxTXY.Items.Add(new ListItem("", ""));
                for (int i = 0; i < dstmp.Tables[0].Rows.Count; i++)
                {
                    string ssid = dstmp.Tables[0].Rows[i][0].ToString().Trim();
                    string ssmc = dstmp.Tables[0].Rows[i][1].ToString().Trim();
                    // When XSY_ZJM is blank (DBNull also trims to ""), CMISproConvert.ConvertZJM
                    // derives a code from the id, so the text before "|" comes from the id. Item
                    // text is "<code>|<id>" and the value is the bare id; for example, code "ABC"
                    // and id "S01" give text "ABC|S01" and value "S01".
                    if (ssmc.Equals(""))
                        ssmc = CMISproConvert.ConvertZJM(ssid).Trim();

                    cbxTXY.Items.Add(new ListItem(ssmc + "|" + ssid, ssid));
                }
            }
            //提交部门
            oSQL.Clear(); dstmp.Clear();
            oSQL.Add(" SELECT BM_BMID,BM_MC FROM BM where 1=1 ");
            // When option HJU006 (under 100860000) is set, departments are limited to those that
            // GetWhereEqual matches for it. Unlike the salesman and category lists, no blank item
            // is added, so the list holds only departments.
            if (!String.IsNullOrEmpty(this.GetOption(100860000, "HJU006").Trim()))
            {
                oSQL.Add(" and " + CMISproDataBase.GetWhereEqual("BM_BMID", this.GetOption(100860000, "HJU006").Trim()));
            }
            oSQL.Add(" order by BM_BMID ");
            dstmp = oDB.OpenDataSet(oSQL);
            cbxXSBM.ClearItems();
            for (int i = 0; i < dstmp.Tables[0].Rows.Count; i++)
            {
                string ssid = dstmp.Tables[0].Rows[i]["BM_BMID"].ToString().Trim();
                string ssmc = dstmp.Tables[0].Rows[i]["BM_MC"].ToString().Trim();

                // Each item's text is BM_MC and its value is BM_BMID, both trimmed.
                cbxXSBM.Items.Add(new ListItem(ssmc, ssid));
            }

            //申请人
            oSQL.Clear();
            // Applicants are drawn only from those already recorded on XLXSBJD rows, with DISTINCT
            // applied over the staff number, name and code together. The left join keeps
            // applicants with no RSRYJBXX match; for them isnull yields ' ', which trims to "" and
            // triggers the fallback below.
            oSQL.Add(@"select distinct XLXSBJD_SQRGH,XLXSBJD_SQR,isnull(RSRYJBXX_PYBM,' ') as PYBM from XLXSBJD 
                      left join  RSRYJBXX on RSRYJBXX_RYID=XLXSBJD_SQRID 
                        order by XLXSBJD_SQRGH");
            dstmp = oDB.OpenDataSet(oSQL);
            cbxSQR.ClearItems();
            if (dstmp.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dstmp.Tables[0].Rows.Count; i++)
                {
                    string ssgh = dstmp.Tables[0].Rows[i]["XLXSBJD_SQRGH"].ToString().Trim();
                    string ssmc = dstmp.Tables[0].Rows[i]["XLXSBJD_SQR"].ToString().Trim();
                    string pybm = dstmp.Tables[0].Rows[i]["PYBM"].ToString().Trim();
                    // A blank PYBM falls back to ConvertZJM applied to the applicant's name. Item
                    // text is "<code>|<name>|<XLXSBJD_SQRGH>" and the value is XLXSBJD_SQRGH
                    // alone.
                    if (pybm.Equals(""))
                        pybm = CMISproConvert.ConvertZJM(ssmc).Trim();

                    cbxSQR.Items.Add(new ListItem(pybm + "|" + ssmc + "|" + ssgh, ssgh));
                }
            }
            //消费报价专用模块
            this.chkZDFXYQR.Visible = false;
            // The checkbox hidden on the line above becomes visible only when CheckModule passes
            // for "100860068", that is, when that module is active and the current user has the
            // Open right on it.
            if (this.CheckModule("100860068")) this.chkZDFXYQR.Visible = true;
            // LoadKZXXFZ runs last, and only on the first request, because InitControl is skipped
            // on postbacks.
            this.LoadKZXXFZ();
        }

        /// <summary>
        /// 加载控制选项分组
        /// </summary>
        private void LoadKZXXFZ()
        {
            // These five locals are overwritten for each qualifying row before use, so no value
            // carries over from one row to the next.
            string dydzd = "";
            string mc = "";
            string srfs = "";
            string mjlb = "";
            string mjsql = "";

            // Each settings row from XLBJDUtils.GetControlSettings that passes the 'Y' check
            // drives one control group. XLXSBJKZXXSZ_SJLX picks the family (A → KZSZ, C → KZRQ
            // start/end pair, B → KZZF, D → KZWB) and XLXSBJKZXXSZ_DYZD picks the member. Rows
            // with any other SJLX or DYZD value are ignored. This method never sets Visible to
            // false on KZSZ, KZRQ or KZWB controls, so rows can only reveal them.
            DataSet kzxx = XLBJDUtils.GetControlSettings();
            for (int i = 0; i < kzxx.Tables[0].Rows.Count; i++)
            {
                // Rows whose XLXSBJKZXXSZ_ZWCXTJ is not 'Y' are skipped before any other column is
                // read; a null becomes "" through ToString, so it also fails the check.
                if (kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_ZWCXTJ"].ToString().Trim() != "Y") continue;

                dydzd = kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_DYZD"].ToString().Trim();
                mc = kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_MC"].ToString().Trim();
                srfs = kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_SRFS"].ToString().Trim();
                mjlb = kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJLB"].ToString().Trim();
                mjsql = kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_MJSQL"].ToString().Trim();

                // For SJLX "A", the control named by DYZD is shown and its label is set to the
                // row's name followed by the full-width colon "：". The same label pattern is used
                // by the D branch.
                if (kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("A"))
                {
                    switch (dydzd)
                    {
                        case "KZSZ01":
                            this.KZSZ01.Visible = true;
                            this.lblKZSZ01.Text = mc + "：";
                            break;
                        case "KZSZ02":
                            this.KZSZ02.Visible = true;
                            this.lblKZSZ02.Text = mc + "：";
                            break;
                        case "KZSZ03":
                            this.KZSZ03.Visible = true;
                            this.lblKZSZ03.Text = mc + "：";
                            break;
                        case "KZSZ04":
                            this.KZSZ04.Visible = true;
                            this.lblKZSZ04.Text = mc + "：";
                            break;
                        case "KZSZ05":
                            this.KZSZ05.Visible = true;
                            this.lblKZSZ05.Text = mc + "：";
                            break;
                        default:
                            break;
                    }
                }
                else if (kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("C"))
                {
                    switch (dydzd)
                    {
                        case "KZRQ01":
                            // For a KZRQ row, both the start (S) and end (Z) controls are shown.
                            // The row's name gets "始：" and "止：" appended; for example, name "X"
                            // gives the labels "X始：" and "X止：".
                            this.KZRQ01S.Visible = true;
                            this.KZRQ01Z.Visible = true;
                            this.lblKZRQ01S.Text = mc + "始：";
                            this.lblKZRQ01Z.Text = mc + "止：";
                            break;
                        case "KZRQ02":
                            this.KZRQ02S.Visible = true;
                            this.KZRQ02Z.Visible = true;
                            this.lblKZRQ02S.Text = mc + "始：";
                            this.lblKZRQ02Z.Text = mc + "止：";
                            break;
                        case "KZRQ03":
                            this.KZRQ03S.Visible = true;
                            this.KZRQ03Z.Visible = true;
                            this.lblKZRQ03S.Text = mc + "始：";
                            this.lblKZRQ03Z.Text = mc + "止：";
                            break;
                        case "KZRQ04":
                            this.KZRQ04S.Visible = true;
                            this.KZRQ04Z.Visible = true;
                            this.lblKZRQ04S.Text = mc + "始：";
                            this.lblKZRQ04Z.Text = mc + "止：";
                            break;
                        case "KZRQ05":
                            this.KZRQ05S.Visible = true;
                            this.KZRQ05Z.Visible = true;
                            this.lblKZRQ05S.Text = mc + "始：";
                            this.lblKZRQ05Z.Text = mc + "止：";
                            break;
                        default:
                            break;
                    }
                }
                else if (kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("B"))
                {
                    switch (dydzd)
                    {
                        case "KZZF01":
                            // SRFS "A" shows the 1-suffixed control and hides the 2-suffixed one.
                            // Any other value, blank included, shows the 2-suffixed control with
                            // its cbxKZZF01 list. Both Visible flags are set, so exactly one
                            // control of the pair is shown for a configured row.
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF012.Visible = false;
                                this.KZZF011.Visible = true;
                                this.lblKZZF011.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF012.Visible = true;
                                this.KZZF011.Visible = false;
                                this.lblKZZF012.Text = mc + "：";

                                // With an empty XLXSBJKZXXSZ_MJLB, the combo is filled by running
                                // the row's XLXSBJKZXXSZ_MJSQL text against DBERP. Otherwise the
                                // list text itself becomes the items.
                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF01, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF01.ClearItems();
                                        this.cbxKZZF01.Items.Add(new ListItem("", ""));

                                        // Each "\r\n" is turned into a comma before splitting, so
                                        // "X\r\nY,Z" yields "X", "Y" and "Z" after the leading
                                        // blank item. Only the whole string is trimmed, so each
                                        // piece keeps its own spaces. An empty piece, from "X,,Y"
                                        // or a trailing comma, becomes an extra empty item, and a
                                        // bare "\n" is not a separator.
                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF01.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        // Each item's text and value are the same string, and only
                                        // the text is displayed.
                                        this.cbxKZZF01.ShowValue = false;
                                    }
                            }
                            break;
                        // KZZF02 through KZZF10 repeat KZZF01's logic against their own numbered
                        // controls and lists, so a change to one branch has to be made in all ten.
                        case "KZZF02":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF022.Visible = false;
                                this.KZZF021.Visible = true;
                                this.lblKZZF021.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF022.Visible = true;
                                this.KZZF021.Visible = false;
                                this.lblKZZF022.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF02, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF02.ClearItems();
                                        this.cbxKZZF02.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n", ",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF02.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF02.ShowValue = false;
                                    }
                            }
                            break;
                        case "KZZF03":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF032.Visible = false;
                                this.KZZF031.Visible = true;
                                this.lblKZZF031.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF032.Visible = true;
                                this.KZZF031.Visible = false;
                                this.lblKZZF032.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF03, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF03.ClearItems();
                                        this.cbxKZZF03.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF03.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF03.ShowValue = false;

                                    }
                            }
                            break;
                        case "KZZF04":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF042.Visible = false;
                                this.KZZF041.Visible = true;
                                this.lblKZZF041.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF042.Visible = true;
                                this.KZZF041.Visible = false;
                                this.lblKZZF042.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF04, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF04.ClearItems();
                                        this.cbxKZZF04.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF04.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF04.ShowValue = false;
                                    }
                            }
                            break;
                        case "KZZF05":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF052.Visible = false;
                                this.KZZF051.Visible = true;
                                this.lblKZZF051.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF052.Visible = true;
                                this.KZZF051.Visible = false;
                                this.lblKZZF052.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF05, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF05.ClearItems();
                                        this.cbxKZZF05.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF05.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF05.ShowValue = false;

                                    }
                            }
                            break;
                        case "KZZF06":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF062.Visible = false;
                                this.KZZF061.Visible = true;
                                this.lblKZZF061.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF062.Visible = true;
                                this.KZZF061.Visible = false;
                                this.lblKZZF062.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF06, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF06.ClearItems();
                                        this.cbxKZZF06.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF06.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF06.ShowValue = false;

                                    }
                            }
                            break;
                        case "KZZF07":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF072.Visible = false;
                                this.KZZF071.Visible = true;
                                this.lblKZZF071.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF072.Visible = true;
                                this.KZZF071.Visible = false;
                                this.lblKZZF072.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF07, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF07.ClearItems();
                                        this.cbxKZZF07.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF07.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF07.ShowValue = false;

                                    }
                            }
                            break;
                        case "KZZF08":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF082.Visible = false;
                                this.KZZF081.Visible = true;
                                this.lblKZZF081.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF082.Visible = true;
                                this.KZZF081.Visible = false;
                                this.lblKZZF082.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF08, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF08.ClearItems();
                                        this.cbxKZZF08.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF08.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF08.ShowValue = false;

                                    }
                            }
                            break;
                        case "KZZF09":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF092.Visible = false;
                                this.KZZF091.Visible = true;
                                this.lblKZZF091.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF092.Visible = true;
                                this.KZZF091.Visible = false;
                                this.lblKZZF092.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF09, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF09.ClearItems();
                                        this.cbxKZZF09.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF09.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF09.ShowValue = false;

                                    }
                            }
                            break;
                        case "KZZF10":
                            if (srfs.Trim().Equals("A"))
                            {
                                this.KZZF102.Visible = false;
                                this.KZZF101.Visible = true;
                                this.lblKZZF101.Text = mc + "：";
                            }
                            else
                            {
                                this.KZZF102.Visible = true;
                                this.KZZF101.Visible = false;
                                this.lblKZZF102.Text = mc + "：";

                                if (mjlb.Trim().Equals(""))
                                {
                                    TComboBox.SetComboBox("DBERP", this.cbxKZZF10, mjsql, true);
                                }
                                else
                                    //通过设定动态枚举列设定
                                    {
                                        this.cbxKZZF10.ClearItems();
                                        this.cbxKZZF10.Items.Add(new ListItem("", ""));

                                        string[] mjslbs = mjlb.Trim().Replace("\r\n",",").Split(',');
                                        foreach (string mjsl in mjslbs)
                                        {
                                            this.cbxKZZF10.Items.Add(new ListItem(mjsl, mjsl));
                                        }
                                        this.cbxKZZF10.ShowValue = false;

                                    }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (kzxx.Tables[0].Rows[i]["XLXSBJKZXXSZ_SJLX"].ToString().Trim().Equals("D"))
                {
                    // For SJLX "D", only KZWB01 to KZWB05 are recognised. Each shows its control
                    // and sets its label to the name plus "：".
                    switch (dydzd)
                    {
                        case "KZWB01":
                            this.KZWB01.Visible = true;
                            this.lblKZWB01.Text = mc + "：";
                            break;
                        case "KZWB02":
                            this.KZWB02.Visible = true;
                            this.lblKZWB02.Text = mc + "：";
                            break;
                        case "KZWB03":
                            this.KZWB03.Visible = true;
                            this.lblKZWB03.Text = mc + "：";
                            break;
                        case "KZWB04":
                            this.KZWB04.Visible = true;
                            this.lblKZWB04.Text = mc + "：";
                            break;
                        case "KZWB05":
                            this.KZWB05.Visible = true;
                            this.lblKZWB05.Text = mc + "：";
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when DSActiveModule reports the module as active and the session
        /// user's UserRight for it has Open set; failing either check gives false. The module id
        /// arrives as a string and is converted with StrToInt. GetUserRight is called before the
        /// test, so it runs even when the module is inactive.
        /// </summary>
        private bool CheckModule(string sUMID)
        {
            int iUMID = CMISproConvert.StrToInt(sUMID);
            UserRight ur = OpRightUtils.GetUserRight(tSession.UserId, iUMID);
            if (!DSActiveModule.IsActiveModule(iUMID) || !ur.Open)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Acts only on postbacks and only when the selected unit value is "A". Any other value
        /// leaves both date boxes as they are.
        /// </summary>
        protected void cbxSW_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.IsPostBack)
            {
                if (this.cbxSW.SelectedValue.Trim().Equals("A"))
                {
                    // The start date is built as the year, "-", the month padded to two digits,
                    // and then "-01". Month 3 becomes "03", so the result is always the first day
                    // of the current month in yyyy-MM-dd form, whatever the culture.
                    this.datBJRQS.Text = System.DateTime.Now.Year.ToString().Trim() + "-" + System.DateTime.Now.Month.ToString().Trim().PadLeft(2, '0') + "-01";
                    // The end date uses ToShortDateString, which follows the current thread's
                    // culture. Its format can therefore differ from the fixed yyyy-MM-dd form of
                    // the start date.
                    this.datBJRQZ.Text = System.DateTime.Now.ToShortDateString().Trim();
                }
            }
        }
    }
}
