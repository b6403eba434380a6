/*
 * Sets up the cable sales quote page. Page_Load first fixes the page identity and the decimal
 * places, then on first load sets three hidden role flags to Y when the current user holds the
 * approver roles named in the quote configuration. Those flags and the selected quote category
 * produce the list from GetHidJSLMList, which feeds the factor boxes, InitGrid, the extra-info
 * panel filter and LoadFJXX. OnInit runs earlier in each request and uses the posted event target
 * and argument, through IsNonDetailOperation, to decide whether the detail grid skips processing
 * its posted data.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web.Configuration;
using Excel = Microsoft.Office.Interop.Excel;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Mac;
using BraraRia.SalesQuote;
using BraraRia.N_PUBLIC;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using BraraRia.N_MODEL.List;

using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MISPROAS;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Query;
using BraraRia.N_MISPROAS.DevComm;
using BraraRia.N_WORKFLOW;
namespace BraraRia.SalesQuote {
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase {
        #region Page_Load
        /// <summary>
        /// The order matters: the role flags must be set before GetHidJSLMList reads them, and the
        /// factor text boxes must be filled before InitGrid reads their trimmed text.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            //输入参数
            UMID = 100860174; //单据标识，XTFILESETTING 取UMID，跟SYSTEMZD的区别，子表，页面超链接相应跳转用
            UMName = "线缆销售报价单";
            CurMaster = this.Master;
            CurEntity = this.entity;
            PageWidth = 1000;
            PageHeight = 600;
            //输入参数
            entity.EntityTable.IsAttach = true;
            entity.EntityTable.IsWf = true;

            // An empty BJU002 option gives 5, and any other value is parsed and then clamped to
            // the range 0 to 8. For example, "12" becomes 8 and "-1" becomes 0.
            SalesDecimalPlaces = string.IsNullOrEmpty(GetOption(100860000, "BJU002")) ? 5 : CMISproConvert.StrToInt(GetOption(100860000, "BJU002"));
            if (SalesDecimalPlaces < 0) SalesDecimalPlaces = 0; else if (SalesDecimalPlaces > 8) SalesDecimalPlaces = 8;
            BjdyBjtxsText = "";
            TempXjdColor = "";
            BjqsTxsText = "";
            TempZdxjjclColor = "";
            BzTxysText = "";
            MinUnitCostLimit = 0;

            // The flags are reset to N only on the first request, so postbacks keep the values
            // posted back from the page.
            if (!this.IsPostBack) {
                this.IsXjyFlag.Value = "N";
                this.IsSjyFlag.Value = "N";
                this.IsHjyFlag.Value = "N";

                TYGXX c_ryxx = TRYXX.GetRYXXByGH(this.CurSession.UserId);
                // Single quotes are doubled because ryid is placed inside a quoted literal in the
                // SQL built with string.Format below.
                string ryid = (c_ryxx.RYID + "").Replace("'", "''");
                string xjyRolIDs = string.Empty, sjyRolIDs = string.Empty, hjyRolIDs = string.Empty;
                QuoteSettings pzxx = XLBJDUtils.GetQuoteConfigByMdId(100860000);
                if (!string.IsNullOrEmpty(pzxx.ChildApproverRoleId)) xjyRolIDs = pzxx.ChildApproverRoleId;
                if (!string.IsNullOrEmpty(pzxx.ParentApproverRoleId)) sjyRolIDs = pzxx.ParentApproverRoleId;
                if (!string.IsNullOrEmpty(pzxx.SameLevelApproverRoleId)) hjyRolIDs = pzxx.SameLevelApproverRoleId;
                // Each of the three checks asks USERROLE whether this user has a row matching the
                // role condition that GetWhereEqual builds from the configured role IDs; a match
                // turns only its own flag to Y.
                if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from USERROLE where URUSERID='{0}' and {1}", ryid, CMISproDataBase.GetWhereEqual("URROLEID", xjyRolIDs))))
                {
                    this.IsXjyFlag.Value = "Y";
                }
                if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from USERROLE where URUSERID='{0}' and {1}", ryid, CMISproDataBase.GetWhereEqual("URROLEID", sjyRolIDs))))
                {
                    this.IsSjyFlag.Value = "Y";
                }
                if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from USERROLE where URUSERID='{0}' and {1}", ryid, CMISproDataBase.GetWhereEqual("URROLEID", hjyRolIDs))))
                {
                    this.IsHjyFlag.Value = "Y";
                }
            }

            LoadPriceItemData();
            //获取选择的报价分类的信息
            PricingCategoryInfo bjflxx;
            // bjflxx is read later for the price-adjustment boxes and for entity.fCanSubmit.
            bjflxx = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            string strJSLMList = XLBJDUtils.GetHidJSLMList(this.CategoryCombo.SelectedValue.Trim(), this.IsXjyFlag.Value.Equals("Y"), this.IsSjyFlag.Value.Equals("Y"), this.IsHjyFlag.Value.Equals("Y"));

            if (!this.IsPostBack) {
                // When a BBYS form field is present on the first request, the factor boxes are
                // left unfilled here.
                if (this.Request.Form["BBYS"] == null) {
                    //报价单验证部分
                    Dictionary<string, string> tmpDic = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                    this.BjdFactorBox.Text = tmpDic["BJDYZ"];
                    this.txtTJYSList.Text = tmpDic["TJYSList"];
                    this.txtYZWPIDList.Text = tmpDic["YZWPIDList"];
                    this.txtReadOnlyYZ.Text = tmpDic["ReadOnlyYZ"];
                    this.txtZDWPIDList.Text = tmpDic["ZDWPIDList"];
                    this.ApprovalFactorIdBox.Text = tmpDic["PFYZ"];
                    this.BomFactorBox.Text = tmpDic["BTYZ"];
                    this.SalesAmountBox.Text = tmpDic["XSJEYZ"];
                    this.FsFactorBox.Text = tmpDic["FSYZ"];
                    this.AdjustPriceBox.Text = bjflxx.InvestPriceBookQuote;
                    this.AdjustBjdPathBox.Text = bjflxx.InvestQuoteAcquirePath;
                }
            } else {
                // On postback the factor boxes are reloaded only when BjdFactorBox is blank, so
                // values already round-tripped by the page are kept. GetBJDYZ must return every
                // key read here, or the Dictionary indexer throws KeyNotFoundException.
                if (this.BjdFactorBox.Text.Trim().Equals("")) {
                    Dictionary<string, string> tmpDic = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                    this.BjdFactorBox.Text = tmpDic["BJDYZ"];
                    this.txtTJYSList.Text = tmpDic["TJYSList"];
                    this.txtYZWPIDList.Text = tmpDic["YZWPIDList"];
                    this.txtReadOnlyYZ.Text = tmpDic["ReadOnlyYZ"];
                    this.txtZDWPIDList.Text = tmpDic["ZDWPIDList"];
                    this.ApprovalFactorIdBox.Text = tmpDic["PFYZ"];
                    this.BomFactorBox.Text = tmpDic["BTYZ"];
                    this.SalesAmountBox.Text = tmpDic["XSJEYZ"];
                    this.FsFactorBox.Text = tmpDic["FSYZ"];
                    this.AdjustPriceBox.Text = bjflxx.InvestPriceBookQuote;
                    this.AdjustBjdPathBox.Text = bjflxx.InvestQuoteAcquirePath;
                }
            }

            //初始化页面明细QuoteDetailGrid的字段
            this.InitGrid(CategoryCombo.SelectedValue.Trim(), SalesDecimalPlaces, this.BjdFactorBox.Text.Trim(), this.txtYZWPIDList.Text.Trim(), this.AdjustPriceBox.Text.Trim(), this.AdjustBjdPathBox.Text.Trim(), txtReadOnlyYZ.Text.Trim(), this.txtZDWPIDList.Text.Trim(), this.ApprovalFactorIdBox.Text.Trim(), strJSLMList);
            //需要保留更多的小数点，不然识别不出让利金额是否为负数，导致BUG
            this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJDHQCLCB").NumberDecimalPlace = SalesDecimalPlaces;
            this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_CLCB").NumberDecimalPlace = SalesDecimalPlaces;
            this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBJJ").NumberDecimalPlace = SalesDecimalPlaces;
            this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_JGBBJ").NumberDecimalPlace = SalesDecimalPlaces;
            // A BJU030 value of 0 or more switches the quantity column from quantity formatting to
            // that fixed number of decimals. A negative result leaves the column's default
            // formatting.
            int iJGSL = CMISproConvert.StrToInt(GetOption(100860000, "BJU030"));
            if (iJGSL >= 0) {
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJSL").NumberIsQuantity = false;
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_BJSL").NumberDecimalPlace = iJGSL;
            }
            //添加listset
            AddListSetMap(new ListSet("", null, this.QuoteDetailGrid, this.entity.DetailItems, null));

            //传递参数

            entity.fCanSubmit = bjflxx.SystemProductQuoteCheck;
            // The pricing rule code and the raw BJU002 text travel on the entity. The detail items
            // get the unclamped string, not SalesDecimalPlaces.
            entity.PricingRuleCode = GetOption(100860000, "BJU003");
            entity.DetailItems.sBJU002 = GetOption(100860000, "BJU002");
            this.QuoteDetailGrid.CanDeleteAll = true;

            if (!this.IsPostBack) {
                if (this.Request.Form["BBYS"] == null) {
                    // These lookups load only on the first request without BBYS, and the lists are
                    // expected to persist across postbacks.
                    this.LoadUserandGroup();

                    this.LoadXMGroup();
                    this.LoadYZGroup();
                }
            }

            if (!this.IsPostBack) {
                if (!(this.CurSession.DbId == "")) { //判断有无登录
                    // The maximum page size defaults to 200. When the page is opened for an
                    // existing quote ID, the quote's own category supplies the limit through its
                    // MonthlyCheckSort value.
                    string maxpagecount = "200";
                    if (this.PageParam.ContainsKey("XLXSBJD_BJDID")) {
                        string bjflid = XLBJDUtils.GetBJFLXXByBJDID(this.PageParam.GetRTrimString("XLXSBJD_BJDID")).XLXSBJFL_BJFLID;
                        maxpagecount = XLBJDUtils.GetBJFLXX(bjflid).MonthlyCheckSort;
                    }
                    //-------分页设置--------
                    TGtPager.LoadPageSize(TContextDatabases.GetDatabase("DBERP"), this.CurSession.UserId, UMID, "XLBJDInfo.aspx", pgBar);
                    pgBar.MaxPageSize = CMISproConvert.StrToInt(maxpagecount);
                    // The page size saved for the user is capped at the maximum. For example, a
                    // saved 500 with a limit of 200 becomes 200.
                    if (pgBar.PageSize > pgBar.MaxPageSize) pgBar.PageSize = pgBar.MaxPageSize;
                }
            }
            this.AluminumPrice.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;
            this.CopperPrice.DecimalPlaces = XLBJDUtils.BJCLPriceDecimal;

            // The value is read on every request, including postbacks, where pgBar holds the state
            // from the previous round trip.
            CustomPageSize = pgBar.MaxPageSize;
            this.InitPage();
            // The list is computed again after InitPage, so the extra-info filter and LoadFJXX use
            // the combo selection and flags as they stand at this point.
            strJSLMList = XLBJDUtils.GetHidJSLMList(this.CategoryCombo.SelectedValue.Trim(), this.IsXjyFlag.Value.Equals("Y"), this.IsSjyFlag.Value.Equals("Y"), this.IsHjyFlag.Value.Equals("Y"));
            txtPTBB.Value = AppRuntime.GtipsVerInt.ToString().Trim(); //软件版本值
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesReportInfo == "Y")
                this.QuoteDetailGrid.FindColumnByFieldName("XLXSBJDMX_WLID").Visible = true;

            //加载报价单附加信息配置
            if (!this.IsPostBack) {
                // The panel becomes visible as soon as one settings row passes all three filters.
                // A row is skipped when its DYZD field appears in strJSLMList as a substring.
                // Otherwise it passes when its XSBZ list is empty or contains the product ID, and
                // its SYBJFLID list is empty or contains the selected category.
                bool haveAttInfo = false;
                DataSet ds = XLBJDUtils.GetControlSettings();
                if (ds.Tables[0].Rows.Count > 0) {
                    foreach (DataRow dr in ds.Tables[0].Rows) {
                        if (strJSLMList.Trim().Contains(dr["XLXSBJKZXXSZ_DYZD"].ToString().Trim())) continue;

                        string sCPXM = dr["XLXSBJKZXXSZ_XSBZ"].ToString().Trim();
                        // An empty product ID is matched as "0010".
                        string sWPID = txtWPID.Value.Trim().Equals("") ? "0010" : txtWPID.Value.Trim();
                        string sBJFLID = dr["XLXSBJKZXXSZ_SYBJFLID"].ToString().Trim();
                        string sBJLX = CategoryCombo.SelectedValue.Trim();
                        // Wrapping both sides in commas makes the match exact per item.
                        // ",0010,0020," contains ",0010," but not ",001,".
                        string sCPXM1 = "," + sCPXM + ",";
                        if (!(sCPXM.Equals("") || sCPXM1.Contains("," + sWPID + ",")))
                            continue;
                        string sBJFLID1 = "," + sBJFLID + ",";
                        if (!(sBJFLID.Equals("") || sBJFLID1.Contains("," + sBJLX + ",")))
                            continue;
                        haveAttInfo = true;
                        ShowFJXX = true;
                        break;
                    }
                }
                // ShowFJXX is only ever set to true here, never back to false.
                Mac.MacLog.TraceFormat("Page_Load：{0}", haveAttInfo ? "Y" : "N");
                this.divFJXXLabel.Visible = haveAttInfo;
                this.AttachmentDiv.Visible = haveAttInfo;
            }
            //问题2981：单据状态变更后报价人员和产品经理看到的附加信息是可以进行编辑操作的
            try {
                // The control state picks the mode letter for LoadFJXX: A for New, C for Delete, E
                // for Update, empty for any other state. Only the last case passes false to
                // setFJXXControlState. Any exception is logged and swallowed so the page still
                // renders.
                if (this.ControlState == TControlState.New) {
                    LoadFJXX(true, "A", this.txtBJDID.Text, AttachmentDiv, strJSLMList.Trim());
                    setFJXXControlState(AttachmentDiv, true, this.txtBJDID.Text, false, "");
                } else if (this.ControlState == TControlState.Delete) {
                    LoadFJXX(true, "C", this.txtBJDID.Text, AttachmentDiv, strJSLMList.Trim());
                    setFJXXControlState(AttachmentDiv, true, this.txtBJDID.Text, false, "");
                } else if (this.ControlState == TControlState.Update) {
                    LoadFJXX(true, "E", this.txtBJDID.Text, AttachmentDiv, strJSLMList.Trim());
                    setFJXXControlState(AttachmentDiv, true, this.txtBJDID.Text, false, "");
                } else {
                    LoadFJXX(true, "", this.txtBJDID.Text, AttachmentDiv, strJSLMList.Trim());
                    setFJXXControlState(AttachmentDiv, false, this.txtBJDID.Text, false, "");
                }
            } catch (Exception ex) {
                MacLog.TraceFormat("XLBJDInfo加载附加信息配置异常:" + ex.Message);
            }
            SetGridVisible_BJFLID(this.CategoryCombo.SelectedValue.Trim());
            // The workflow ID is looked up by its key on every request.
            base.WorkFlowId = _CurWorkFlow.GetWFID("XLXSBJ_BJD"); //设置自定义工作流的ID

            if (!this.IsPostBack) {
                // With module 102579012 available, the links replace the plain label. The setting
                // is made only on the first request.
                if (CheckModule("102579012")) {
                    lblZZL.Visible = false;
                    linkZZL.Visible = true;
                    LinkZZLMH.Visible = true;
                }
                else {
                    lblZZL.Visible = true;
                    linkZZL.Visible = false;
                    LinkZZLMH.Visible = false;
                }
            }
            // Handlers are attached on every request because the page object and its event
            // subscriptions are rebuilt for each request.
            pgBar.PageChanged += pgBar_PageChanged;
            pgBar.PageSizeChanged += pgBar_PageSizeChanged;
            BraraRia.N_CONTROL.gtToolButton btnCopy = (BraraRia.N_CONTROL.gtToolButton)Master.FindControl("btnCopy");
            btnCopy.Click += btnCopyEx_Click;
        }

        #endregion

        #region OnInit
        /// <summary>
        /// The grid flag is set in OnInit, before the page loads posted data, so it can take effect
        /// for this request.
        /// </summary>
        protected override void OnInit(System.EventArgs e) {
            base.OnInit(e);

            //根据下个请求对应的事件状态，确定是否跳过每次请求必执行的明细校验和保存方法
            var eventTarget = Request["__EVENTTARGET"];
            var eventArgument = Request["__EVENTARGUMENT"];

            // 提前给Grid控件设置SkipPostDataProcessing 属性的依据
            // eventTarget为空：提交、保存、审核、反审、删除等操作
            if (string.IsNullOrEmpty(eventTarget)) {
                this.QuoteDetailGrid.SkipPostDataProcessing = false;
            }
            else {
                this.QuoteDetailGrid.SkipPostDataProcessing = IsNonDetailOperation(eventTarget, eventArgument);
            }
        }
        /// <summary>
        /// Returns true, so the grid skips posted data, in three cases: the target is in the simple
        /// list, whatever the argument; the target is btnMXOper with any argument except TZBZ; or
        /// the target is a dictionary key whose argument is in that key's list. For example, btnBJ
        /// with "0" gives true, btnBJ with "1" gives false, and btnMXOper with "TZBZ" gives false
        /// because it is not a dictionary key.
        /// </summary>
        private bool IsNonDetailOperation(string eventTarget, string eventArgument) {
            var simpleOperations = new[] {
            "ctl00$CPHButton$btnAIZXQK", "ctl00$CPHButton$btnBJLR",
            "ctl00$CPHButton$btnCLCYZD", "ctl00$CPHButton$btnYLZDFP",
            "ctl00$CPHButton$btnZDFX", "ctl00$CPHButton$btnBJFK",
            "ctl00$btnAttach"
        };
            if (Array.IndexOf(simpleOperations, eventTarget) >= 0) {
                return true;
            }

            if (eventTarget == "ctl00$CPHButton$btnMXOper" && eventArgument != "TZBZ") return true; //除了投资标准按钮

            var complexOperations = new Dictionary<string, string[]> {
            {"ctl00$CPHButton$btnCLCB", new[]{"WGCPBJ", "WBJCPBJ", "ctl00$CPHButton$btnCLCB_ArrowDrop"}},
            {"ctl00$CPHButton$btnLJ", new[]{
                "ctl00$CPHButton$btnLJ", "ctl00$CPHButton$btnLJ_ArrowDrop",
                "CLHQTZ", "BJDHQLJDC","JGQSCL"
            }},
            {"ctl00$CPHButton$btnBJ", new[]{
                "ctl00$CPHButton$btnBJ_ArrowDrop", "0"
            }}
        };

            if (complexOperations.ContainsKey(eventTarget)) {
                var validArguments = complexOperations[eventTarget];
                // An argument outside the listed values falls back to normal detail processing.
                return Array.IndexOf(validArguments, eventArgument) >= 0;
            }

            // Any unrecognised target keeps the grid processing posted rows, so detail edits are
            // not lost.
            return false;
        }

        #endregion
    }
}
