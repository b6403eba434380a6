/*
 * Sets up the external cable product import list page on every request, postbacks included. It
 * registers the detail grid with its tab panel, then reads quote settings and system options to
 * decide which grid columns, filter controls and toolbar buttons are shown or enabled. On a first
 * request the external quote id comes from the WBBJDID page parameter and is stored in txtWBBJDID,
 * so later postbacks read it back from that box. When opened with the First_Open marker,
 * preprocessing and the BZDY button handler run before the grid is built. The grid is then
 * initialised, and is queried and bound only on the first request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Xml;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Communal;
using System.Collections.Generic;
using BraraRia.N_MODEL;
using BraraRia.N_MISPRO;
using BraraRia.N_COMMUNAL.Utils;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Entity;
using BraraRia.N_MODEL.SqlBuilder;
using Newtonsoft.Json;
using System.Web.Configuration;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
    public partial class BidDetailImportList : N_MODEL.Page.OperationBase
    {
        private const int DxthModuleUmid = 102373006;

        protected Table ButtonTable;
        protected gtToolButton ProductItemButton;
        protected gtToolButton SpecFormatRuleButton;
        /// <summary>
        /// 型号调整
        /// </summary>
        protected gtToolButton ModelAdjustButton;
        protected gtToolButton SpecAdjustButton;
        protected gtToolButton btnXHGG;
        /// <summary>
        /// 系统自动等效对照补单品型号
        /// </summary>
        protected gtToolButton EquivalentReplaceButton;
        protected gtToolButton StandardDefineButton;
        protected gtToolButton BrandSeriesButton;
        protected gtToolButton btnClear;
        protected gtToolButton btnDELETE;
        protected gtToolButton ImportDetailButton;
        protected gtButton btnCallBack;
        protected gtButton btnRefreshXLXHID;
        protected gtButton btnRefreshXLBZID;
        protected gtButton btnRefreshDYDJID;
        protected gtButton btnRefreshWGCPBZ;
        protected gtButton btnRefreshXLYSID;
        protected gtButton btnRefreshXLXHIDBHFCX;
        protected gtButton btnReplace;
        protected gtButton ImportButton;
        protected LinkButton linkXLXHID;
        protected gtComboBox ModelCombo;
        protected LinkButton linkXLBZID;
        protected gtComboBox StandardCombo;
        protected LinkButton linkDYDJID;
        protected gtComboBox VoltageLevelCombo;
        protected LinkButton linkXLYS;
        protected gtComboBox ColorCombo;
        protected LinkButton linkXD;
        protected gtComboBox cbxXD;
        protected LinkButton linkJLDW;
        protected gtComboBox UnitCombo;
        protected gtLabel GtLabel2;
        protected gtTextBox ProductNameBox;
        protected gtLabel lblZHCPML;
        protected gtTextBox CatalogCodeBox;
        protected LinkButton linkBHFCX;
        protected gtComboBox ResultFilterCombo;
        protected LinkButton linkWG;
        protected gtComboBox cbxWG;
        protected gtTextBox txtWBBJDID;
        protected HiddenField txtRetXLXHID;
        protected HiddenField txtRetXLBZID;
        protected HiddenField txtRetDYDJID;
        protected HiddenField txtRetXLYSID;
        protected HiddenField txtRetWGCPBZ;
        protected HiddenField txtHid;
        protected HiddenField ImportCheckField;
        protected HiddenField txtCloseFlag;
        protected gtLabel GtLabel3;
        protected gtComboBox cbxReplaceLM;
        protected gtLabel lblReplaceBef;
        protected gtTextBox txtReplaceBef;
        protected gtLabel lblReplaceAft;
        protected gtTextBox txtReplaceAft;
        protected gtLabel SequenceLabel;
        protected gtPageControl Tab;
        protected gtPagePanel XQXX;
        protected UpdatePanel UPXQXX;
        protected gtAjaxGridView QueryGrid;

        #region 页面构造︽
        protected void Page_Load(object sender, EventArgs e)
        {
            UMID = 100860174;
            UMName = "外部线缆产品导入";
            Tabs = Tab;
            CurMaster = this.Master;
            PageWidth = 1000;
            PageHeight = 600;

            // Registers the XQXX tab's list set, pairing QueryGrid with the entity and the UPXQXX
            // update panel; this happens before InitGrid and the first query so the grid is
            // already mapped to its tab when it is built.
            AddListSetMap(new ListSet(XQXX.ID, null, QueryGrid, entity, UPXQXX));

            CustomPageSize = CMISproConvert.StrToInt(GetOption(100860043, "BJU069"));

            multiplySignMode = GetOption(102579000, "XLJGU007");
            // The first-open path needs the extended key to be present and its raw value to equal
            // exactly "First_Open"; if the key is present with any other value, neither branch
            // runs and txtWBBJDID is not filled from WBBJDID.
            if (PageParam.ContainsExtKey("First_Open"))
            {
                if (PageParam.GetExtRawString("First_Open").Equals("First_Open"))
                {
                    if (!IsPostBack)
                    {
                        // Any exception from reading the id, the preprocessing or the BZDY handler
                        // is caught here, so the rest of Page_Load still runs and the grid is
                        // still set up.
                        try
                        {
                            wbBjdId = PageParam.GetRTrimString("WBBJDID");
                            txtWBBJDID.Text = wbBjdId;
                            //第一遍开启前处理
                            PretreatmentData();
                            // The handler is called directly with null sender and arguments, so it
                            // runs once as part of first-open setup and not from a user click.
                            btnBZDY_Click(null, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                if (!IsPostBack)
                {
                    wbBjdId = PageParam.GetRTrimString("WBBJDID");
                    txtWBBJDID.Text = wbBjdId;
                }
            }

            // Branch calculation settings are read for module 100860043. When enabled, the model
            // and spec columns become input boxes with a lookup button.
            QuoteSettings objXlPzxx = XLBJDUtils.GetQuoteConfigByMdId(100860043);
            if (objXlPzxx.EnableQuoteProductBranchCalc == "Y")
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_XLXHID").EditType = TEditType.InputBoxWithButton;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_XLGGID").EditType = TEditType.InputBoxWithButton;
                // 物料基础分类信息
                Dictionary<string, string> dicBJFL = GetBJFLXX(PageParam.GetRTrimString("BJFLID"));
                // The flag is read from the classification of the BJFLID parameter; if the
                // returned dictionary has no XHGGYMHJS key, the indexer throws
                // KeyNotFoundException.
                string sXHGGYMHJS = dicBJFL["XHGGYMHJS"];
                // "Y" makes the model and spec lookups search on the client; any other value makes
                // them search on the server.
                if (sXHGGYMHJS.Equals("Y"))
                {
                    // 型号规格按分类设置决定检索方式
                    QueryGrid.FindColumnByFieldName("XLWBBJDMX_XLXHID").SearchModle = TSearchModle.Clientsearch;
                    QueryGrid.FindColumnByFieldName("XLWBBJDMX_XLGGID").SearchModle = TSearchModle.Clientsearch;
                }
                else
                {
                    QueryGrid.FindColumnByFieldName("XLWBBJDMX_XLXHID").SearchModle = TSearchModle.ServerSearch;
                    QueryGrid.FindColumnByFieldName("XLWBBJDMX_XLGGID").SearchModle = TSearchModle.ServerSearch;
                }
            }

            // 外部线缆产品基础信息维护页面界面优化
            QueryGrid.FindColumnByFieldName("XLWBBJDMX_ZHCPMLMC").Visible = false;
            QueryGrid.FindColumnByFieldName("XLWBBJDMX_CPMLMC").Visible = false;
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesProductFlag == "Z")
            { 
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_ZHCPMLMC").Visible = true;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_CPMLMC").Visible = true;
            }

            // The three position channel columns are hidden unless SalesPositionChannel is "Y".
            // The GWWLBM column below is hidden unconditionally.
            QueryGrid.FindColumnByFieldName("XLWBBJDMX_PWQDID").Visible = false;
            QueryGrid.FindColumnByFieldName("XLWBBJDMX_PWQDWLMC").Visible = false;
            QueryGrid.FindColumnByFieldName("XLWBBJDMX_PWQDMS").Visible = false;
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesPositionChannel == "Y")
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_PWQDID").Visible = true;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_PWQDWLMC").Visible = true;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_PWQDMS").Visible = true;
            }

            QueryGrid.FindColumnByFieldName("XLWBBJDMX_GWWLBM").Visible = false;

            // 数量小数位控制根据系统参数BJU030进行处理
            int iSLXSWS = CMISproConvert.StrToInt(GetOption(100860000, "BJU030"));
            // A value of 0 or more becomes the quantity column's decimal places, for example "2"
            // shows 3.5 as 3.50. A negative value leaves the column's default quantity formatting
            // in place.
            if (iSLXSWS >= 0)
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_BJSL").NumberIsQuantity = false;
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_BJSL").NumberDecimalPlace = iSLXSWS;
            }

            // InitPage runs after the column changes above and before the button rules below, so
            // the button visibility set afterwards is what the page finally keeps.
            InitPage();

            // A non-empty DRGZ parameter swaps the product item button for the spec format rule
            // button; exactly one of the two is visible.
            if (!PageParam.GetRTrimString("DRGZ").Equals(""))
            {
                ProductItemButton.Visible = false;
                SpecFormatRuleButton.Visible = true;
            }
            else
            {
                ProductItemButton.Visible = true;
                SpecFormatRuleButton.Visible = false;
            }

            if (PageParam.GetRTrimString("YXLRBJCP").Equals("N"))
            {
                ImportDetailButton.Enabled = false;
            }
            else
            {
                ImportDetailButton.Enabled = true;
            }
            if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesProductFlag == "Z")
            {
                lblZHCPML.Visible = true;
                CatalogCodeBox.Visible = true;
            }
            else
            {
                lblZHCPML.Visible = false;
                CatalogCodeBox.Visible = false;
            }

            // Measure conversion, when set to "Y" for module 100860043, shows the XDBZ column
            // together with its filter link and combo; otherwise all three are hidden.
            if (XLBJDUtils.GetQuoteConfigByMdId(100860043).MeasureConvertProduct == "Y")
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_XDBZ").Visible = true;
                linkXD.Visible = true;
                cbxXD.Visible = true;
            }
            else
            {
                QueryGrid.FindColumnByFieldName("XLWBBJDMX_XDBZ").Visible = false;
                linkXD.Visible = false;
                cbxXD.Visible = false;
            }

            // 线缆产品维护参数化需求
            if (GetOption (100860043, "BJU028") == "Y") linkXLBZID.Enabled = false;
            
            // 按系统参数BJU046控制型号调整按钮是否可见
            if (!string.IsNullOrEmpty(GetOption (100860000, "BJU046")))
            {
                // Membership is a substring test on the whole option string, so the option can
                // hold several user ids. When BJU046 is empty, the model adjust button keeps
                // whatever visibility it already had.
                if (GetOption (100860000, "BJU046").Contains(CurSession.UserId))
                {
                    ModelAdjustButton.Visible = true;
                }
                else {
                    ModelAdjustButton.Visible = false;
                }
            }

            // The master OK and Cancel buttons are hidden and the grid toolbar is disabled, while
            // the grid itself stays editable.
            Master.BtnOK.Visible = false;
            Master.BtnCancel.Visible = false;
            QueryGrid.EnabledToolBar = false;
            QueryGrid.ReadOnly = false;

            // 初始化Grid控件
            wbBjdId = txtWBBJDID.Text.Trim();
            // bidId and sSELBJDID both come from the same SELBJDID parameter through FetEmptyStr;
            // the grid is initialised on every request, but querying and binding happen only on
            // the first.
            bidId = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("SELBJDID"));
            sSELBJDID = XLBJDUtils.FetEmptyStr(PageParam.GetRTrimString("SELBJDID"));
            InitGrid(wbBjdId, sSELBJDID);
            if (!IsPostBack)
            {
                Master_OnQuery();
                // 数据绑定至Grid控件
                GridDataBind();
            }

            // With equivalent rules in use, the three adjust buttons are hidden and the equivalent
            // replace button is shown. In the other branch ModelAdjustButton is left unchanged, so
            // it keeps the visibility set by the BJU046 check.
            if (UseDxthEquivalentRules)
            {
                ModelAdjustButton.Visible = false;
                SpecAdjustButton.Visible = false;
                btnXHGG.Visible = false;
                EquivalentReplaceButton.Visible = true;
            }
            else
            {
                SpecAdjustButton.Visible = true;
                btnXHGG.Visible = true;
                EquivalentReplaceButton.Visible = false;
            }
        }
        #endregion
    }
}
