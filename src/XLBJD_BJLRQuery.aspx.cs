/*
 * Builds the query form for a price-difference analysis of sales quotations. PriceDiffQueryDefs
 * registers the four query fields, and XLBJD_BJLRQuery gives that definition, the form table and
 * the master page to its base class before InitPage runs. On the first request the summary-mode
 * list is filled. On every query, QueryLogicValid rejects an empty summary mode and then defers to
 * the base checks.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BraraRia.N_MODEL.Page;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_CONTROL;

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 报价单差异分析界面的entity
    /// </summary>
    public class PriceDiffQueryDefs : TBaseNamedQuery
    {
        /// <summary>
        /// 报价单差异分析界面的entity的构造函数
        /// </summary>
        public PriceDiffQueryDefs()
        {
            // HZFS is the only field registered with the extra false argument; the three check-box
            // fields use the two-argument form.
            AddFieldDefs("HZFS", "汇总方式", false);
            AddFieldDefs("XSMX", "显示明细");
            AddFieldDefs("XSXJ", "显示小计");
            AddFieldDefs("WGXJ", "外购小计");
        }
    }

    /// <summary>
    /// 报价单差异分析界面的Query界面的代码隐藏文件的类
    /// </summary>
    public class XLBJD_BJLRQuery : SingleQueryBase
    {
        /// <summary>
        /// Handed to the base class as CurQueryTable in Page_Load.
        /// </summary>
        protected System.Web.UI.WebControls.Table QueryTalbe;
        /// <summary> 报价单差异分析界面的choose_query的entity的属性
        /// 
        /// </summary>
        private PriceDiffQueryDefs queryentity = new PriceDiffQueryDefs();

        protected BraraRia.N_CONTROL.gtLabel GtLabel2;
        /// <summary>
        /// Its items come from InitControl, and its selected value is the one checked in
        /// QueryLogicValid.
        /// </summary>
        protected gtComboBox SummaryModeBox;
        protected TableCell TableCell1;
        protected gtCheckBox ShowDetailCheck;
        protected TableCell TableCell2;
        protected gtCheckBox ShowSubtotalCheck;
        protected TableCell TableCell3;
        protected gtCheckBox PurchasedSubtotalCheck;

        protected void Page_Load(object sender, EventArgs e)
        {
            UMID = 100860174; //// 报价单差异分析界面的Query检查中使用
            UMName = "线缆销售报价单价差 ";
            CurMaster = Master;
            CurQueryTable = QueryTalbe;
            CurQueryEntity = queryentity;
            // The UM*, Cur* and entity values are assigned first, so they are already in place
            // when InitPage runs.
            InitPage();

            if (!IsPostBack)    //// ！IsPostBack: IsPostBack是页面回传，即刷新，若没有刷新，execute
            {
                // The list is filled only on the first request. Refilling on a postback would run
                // ClearItems and rebuild the list, which would drop the user's posted-back
                // selection.
                InitControl();
            }
        }

        ////报价单差异分析界面的查询条件的合法性检查函数(虚函数)的变写改
        protected override bool QueryLogicValid()
        {
            //// 汇总方式不允许为空
            if (SummaryModeBox.SelectedValue.Trim().Equals(""))
            {
                ShowMessage("汇总方式不允许为空！");
                return false;
            }

            // A non-empty summary mode still has to pass the base class checks, and their result
            // is returned unchanged.
            return base.QueryLogicValid();
        }

        /// <summary>
        /// 汇总方式下拉列表
        /// </summary>
        private void InitControl()
        {
            SummaryModeBox.ClearItems();
            // SelectedValue returns the values "1" to "5", in list order, and not the captions.
            SummaryModeBox.Items.Add(new ListItem("产品目录", "1"));
            SummaryModeBox.Items.Add(new ListItem("产品用途", "2"));
            SummaryModeBox.Items.Add(new ListItem("产品用途+铜铝产品", "3"));
            SummaryModeBox.Items.Add(new ListItem("非外购品按产品目录汇总+外购品合并汇总", "4"));
            SummaryModeBox.Items.Add(new ListItem("包号+产品目录", "5"));
        }
        //master page
        public MasterSingleQuery Master        //// MasterSingleQuery 
        // 在（get）访问方法，把页面的Master转型为MasterSingleQuery类型。
        {
            get
            {
                // The cast throws InvalidCastException if the page's master is not a
                // MasterSingleQuery.
                return (MasterSingleQuery)Page.Master;
            }
        }

    }
}
