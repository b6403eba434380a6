/*
 * Handles column filtering for the cable sales quote detail grid and declares the page state, data
 * holders, module registration and table mapping that go with it. A filter event copies the
 * filter-row text into twelve hidden filter fields, recounts records for the pager, then passes
 * the same values plus two page parameters into entity.DetailItems before querying and rebinding
 * the grid. Those hidden fields are the shared state that IsFilterState reads and ClearFilterCtrl
 * resets. The Mac plugin registers a list page, this info page and the XLBJDUtils Ajax service
 * under one module number. CableQuoteEntityManager has no code of its own and takes its SQL for
 * the XLXSBJD table from its TableMap attribute: the select finds a row by workflow ID and
 * instance, while update and delete key on XLXSBJD_BJDID and write the same sixteen columns that
 * insert lists.
 */
#region using

using System.Collections.Generic;
using System;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;

using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL;
using BraraRia.N_CONTROL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_WORKFLOW.BizMan;
using BraraRia.N_MODEL.Table;

using BraraRia.N_MODEL.Page;
using System.Data.Common;

#endregion using

namespace BraraRia.SalesQuote
{
    /// <summary>
    /// 线缆销售报价
    /// </summary>
    public partial class XLBJDInfo : BDOBillBase
    {
        #region 变量声明

        /// <summary>
        /// Created with each page instance, so the filters and paging set on DetailItems in the
        /// column filter handler live only for the current request.
        /// </summary>
        private XLBJD_BDOBill entity = new XLBJD_BDOBill();

        public string TempXjdColor = "";

        public string BjdyBjtxsText = "";

        public string BjqsTxsText = "";

        public string TempZdxjjclColor = "";

        public string BzTxysText = "";

        public double MinUnitCostLimit = 0;

        public int QuoteDecimalPlaces = 5;

        /// <summary>
        /// Static, so a value assigned here is shared by every request and user in the application,
        /// unlike the instance-level QuoteDecimalPlaces above.
        /// </summary>
        public static int SalesDecimalPlaces = 5;

        /// <summary>
        /// Also static and shared by all page instances, so writing it during one request changes
        /// what later requests see.
        /// </summary>
        public static bool ShowFJXX = false;

        public static bool AutoShowAttachments = true;

        private int sConColumnsCount = 31;
        private int sAddColumnsCount = 67;

        private Dictionary<string, string> productCategoryMap = new Dictionary<string, string>();
        /// <summary>
        /// Each value carries the lower and upper double limits defined in TJYZEntity.
        /// </summary>
        private Dictionary<string, TJYZEntity> ValidationRules = new Dictionary<string, TJYZEntity>();
        private string sReportTag = "N";
        private string sInitGridSig = "";
        private string calcQuoteDate = "";
        private string sCalcJGFID = "";
        private string sJGFID = "";

        #endregion

        /// <summary>
        /// Reloads the detail grid when the filter row changes. The filter values are stored in the
        /// hidden fields first, the record count is taken with them, and only then are the page
        /// index and size read from pgBar for the query.
        /// </summary>
        protected void grdXLBJDMX_ColumnFilter(object sender, ColumnFilterEventArgs e)
        {
            //先前与本次外部筛选均为空时，直接返回不处理
            if ((txtXSSXFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XSSX")].Text.Trim())) && (txtXSSXFilter.Value.Equals("")) &&
                (txtXLXHIDFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLXHID")].Text.Trim())) && (txtXLXHIDFilter.Value.Equals("")) &&
                (txtXLGGIDFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLGGID")].Text.Trim())) && (txtXLGGIDFilter.Value.Equals("")) &&
                (txtXLBZIDFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLBZID")].Text.Trim())) && (txtXLBZIDFilter.Value.Equals("")) &&
                (txtDYDJIDFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_DYDJID")].Text.Trim())) && (txtDYDJIDFilter.Value.Equals("")) &&
                (txtXLYSIDFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLYSID")].Text.Trim())) && (txtXLYSIDFilter.Value.Equals("")) &&
                (txtBJCPFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_BJCP")].Text.Trim())) && (txtBJCPFilter.Value.Equals("")) &&
                (txtCPMLFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_CPMLMC")].Text.Trim())) && (txtCPMLFilter.Value.Equals("")) &&
                (ParentCategoryFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_ZHCPMLMC")].Text.Trim())) && (ParentCategoryFilter.Value.Equals("")) &&
                (txtJGBBJFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_JGBBJ")].Text.Trim())) && (txtJGBBJFilter.Value.Equals("")) &&
                (MinPriceFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_ZDXJJCL")].Text.Trim())) && (MinPriceFilter.Value.Equals("")) &&
                (txtBZFilter.Value.Equals(e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_BZ")].Text.Trim())) && (txtBZFilter.Value.Equals("")))
            {
                // Each pair of checks needs the stored value to equal the cell text and also to be
                // empty, so this exits only when every old and new value is blank. Clearing a
                // filter that held "A" fails the empty test and still triggers a reload.
                return;
            }

            //设置外部筛选共享变量值
            txtXSSXFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XSSX")].Text.Trim();
            // Each cell is located by field name through GetIndexByFieldName rather than by
            // position, so the mapping holds if the grid columns are reordered.
            txtXLXHIDFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLXHID")].Text.Trim();
            txtXLGGIDFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLGGID")].Text.Trim();
            txtXLBZIDFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLBZID")].Text.Trim();
            txtDYDJIDFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_DYDJID")].Text.Trim();
            txtXLYSIDFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_XLYSID")].Text.Trim();
            txtBJCPFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_BJCP")].Text.Trim();
            txtCPMLFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_CPMLMC")].Text.Trim();
            ParentCategoryFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_ZHCPMLMC")].Text.Trim();
            txtJGBBJFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_JGBBJ")].Text.Trim();
            MinPriceFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_ZDXJJCL")].Text.Trim();
            txtBZFilter.Value = e.FilterRow.Cells[QuoteDetailGrid.GetIndexByFieldName("XLXSBJDMX_BZ")].Text.Trim();

            //求记录总数
            SetRecordCount(pgBar, txtBJDID.Text.Trim(), txtXSSXFilter.Value, txtXLXHIDFilter.Value, txtXLGGIDFilter.Value,
                txtXLBZIDFilter.Value, txtDYDJIDFilter.Value, txtXLYSIDFilter.Value, txtBJCPFilter.Value, txtJGBBJFilter.Value, MinPriceFilter.Value,
                txtCPMLFilter.Value, ParentCategoryFilter.Value, txtBZFilter.Value);
            // Read after SetRecordCount, which receives pgBar, so the query uses whatever index
            // and size the pager holds after the count. That call passes the JGBBJ, ZDXJJCL and
            // category filters in a different order than they are assigned here, so a new filter
            // must go at its matching parameter position.
            entity.DetailItems.curPageIndex = pgBar.CurrentPageIndex;
            entity.DetailItems.curPageSize = pgBar.PageSize;

            //赋值筛选框的值
            entity.DetailItems.sXSSXFilter = txtXSSXFilter.Value;
            // Mirrors every hidden filter into DetailItems. A new filter must also be added here,
            // to the early-return check, to IsFilterState and to ClearFilterCtrl, or these places
            // disagree about what is filtered.
            entity.DetailItems.sXLXHIDFilter = txtXLXHIDFilter.Value;
            entity.DetailItems.sXLGGIDFilter = txtXLGGIDFilter.Value;
            entity.DetailItems.sXLBZIDFilter = txtXLBZIDFilter.Value;
            entity.DetailItems.sDYDJIDFilter = txtDYDJIDFilter.Value;
            entity.DetailItems.sXLYSIDFilter = txtXLYSIDFilter.Value;
            entity.DetailItems.sBJCPFilter = txtBJCPFilter.Value;
            entity.DetailItems.sCPMLFilter = txtCPMLFilter.Value;
            entity.DetailItems.sZHCPMLFilter = ParentCategoryFilter.Value;
            entity.DetailItems.sJGBBJFilter = txtJGBBJFilter.Value;
            entity.DetailItems.sZDXJJCLFilter = MinPriceFilter.Value;
            entity.DetailItems.sBZFilter = txtBZFilter.Value;


            //获取
            entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
            // These two values come from PageParam rather than the grid. ClearFilterCtrl does not
            // reset them, and they apply to every filtered query.
            entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");

            //基本信息
            entity.DetailItems.BJDID = txtBJDID.Text.Trim();

            // Query runs with the filters, paging and BJDID set above, and the grid is bound to
            // the resulting Entites only after it returns.
            entity.DetailItems.Query();
            QuoteDetailGrid.DataSource = entity.DetailItems.Entites;
            QuoteDetailGrid.DataBind();
        }

        /// <summary>
        /// 检查是否当前存在筛选状态
        /// </summary>
        /// <returns></returns>
        bool IsFilterState()
        {
            // Returns true if any one of the twelve filters has text after trimming. For example,
            // MinPriceFilter alone holding " 10 " is enough, while whitespace-only values count as
            // no filter.
            if (txtXSSXFilter.Value.Trim().Equals("")
                && txtXLXHIDFilter.Value.Trim().Equals("")
                && txtXLGGIDFilter.Value.Trim().Equals("")
                && txtXLBZIDFilter.Value.Trim().Equals("")
                && txtDYDJIDFilter.Value.Trim().Equals("")
                && txtXLYSIDFilter.Value.Trim().Equals("")
                && txtBJCPFilter.Value.Trim().Equals("")
                && txtJGBBJFilter.Value.Trim().Equals("")
                && MinPriceFilter.Value.Trim().Equals("")
                && txtCPMLFilter.Value.Trim().Equals("")
                && ParentCategoryFilter.Value.Trim().Equals("")
                && txtBZFilter.Value.Trim().Equals(""))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 清空当前筛选控件信息
        /// </summary>
        void ClearFilterCtrl()
        {
            // Resets only the hidden fields, so IsFilterState returns false right after this.
            // entity.DetailItems keeps its last filter values until the column filter handler
            // assigns them again.
            txtXSSXFilter.Value = "";
            txtXLXHIDFilter.Value = "";
            txtXLGGIDFilter.Value = "";
            txtXLBZIDFilter.Value = "";
            txtDYDJIDFilter.Value = "";
            txtXLYSIDFilter.Value = "";
            txtBJCPFilter.Value = "";
            txtCPMLFilter.Value = "";
            ParentCategoryFilter.Value = "";
            txtJGBBJFilter.Value = "";
            MinPriceFilter.Value = "";
            txtBZFilter.Value = "";
        }

        public MasterBDOBill Master
        {
            // Casts the page's master to MasterBDOBill, so the page must run under that master
            // type or this getter throws an InvalidCastException.
            get { return (MasterBDOBill)Page.Master; }
        }

        /// <summary>
        /// Shape for a callback that turns a field name into that field's value as text.
        /// </summary>
        private delegate string CalcRowValueGetter(string sFieldName);
    }

    /// <summary>
    /// 材料清单
    /// </summary>
    public class XLCLQDLEntity
    {
        /// <summary>
        /// 材料清单代码
        /// </summary>
        private string _CLQDL = string.Empty;
        /// <summary>
        /// Every string property of this class starts as an empty string and every number as 0, so
        /// an unset entry reads as blank or zero rather than null. Setters store values as given,
        /// with no checks.
        /// </summary>
        public string MaterialListCode
        {
            set { _CLQDL = value; }
            get { return _CLQDL; }
        }

        /// <summary>
        /// 类目名称
        /// </summary>
        private string _LMMC = string.Empty;

        public string CategoryName
        {
            set { _LMMC = value; }
            get { return _LMMC; }
        }

        /// <summary>
        /// 报价来源
        /// </summary>
        private string _BJHQ = string.Empty;

        public string QuoteSource
        {
            set { _BJHQ = value; }
            get { return _BJHQ; }
        }

        /// <summary>
        /// 材料ID
        /// </summary>
        private string _BJCLID = string.Empty;

        public string BJCLID
        {
            set { _BJCLID = value; }
            get { return _BJCLID; }
        }

        /// <summary>
        /// 物料ID
        /// </summary>
        private string _WLID = string.Empty;

        public string WLID
        {
            set { _WLID = value; }
            get { return _WLID; }
        }

        /// <summary>
        /// 材料数量
        /// </summary>
        private double _CLSL = 0;

        /// <summary>
        /// No bounds are checked on this or the other numeric properties, so negative values are
        /// kept as they are.
        /// </summary>
        public double MaterialQuantity
        {
            set { _CLSL = value; }
            get { return _CLSL; }
        }

        /// <summary>
        /// 损耗率
        /// </summary>
        private double _SHL = 0;

        public double LossRate
        {
            set { _SHL = value; }
            get { return _SHL; }
        }

        /// <summary>
        /// 材料价格比重
        /// </summary>
        private double _CLJGBL = 0;

        public double MaterialPriceRatio
        {
            set { _CLJGBL = value; }
            get { return _CLJGBL; }
        }

        /// <summary>
        /// 材料价格
        /// </summary>
        private double _CLJG = 0;

        public double MaterialPrice
        {
            set { _CLJG = value; }
            get { return _CLJG; }
        }
    }

    /// <summary>
    /// 条件校验
    /// </summary>
    public class TJYZEntity
    {
        /// <summary>
        /// 校验ID
        /// </summary>
        private string _YZID = string.Empty;

        /// <summary>
        /// Defaults to an empty ID and 0 for both limits when not set.
        /// </summary>
        public string ConditionCheckId
        {
            set { _YZID = value; }
            get { return _YZID; }
        }

        /// <summary>
        /// 条件上限值
        /// </summary>
        private double _TJBZDYZZ = 0;

        /// <summary>
        /// The upper and lower limits have independent setters, and nothing in this class keeps the
        /// lower limit at or below the upper one.
        /// </summary>
        public double ConditionUpperLimit
        {
            set { _TJBZDYZZ = value; }
            get { return _TJBZDYZZ; }
        }

        /// <summary>
        /// 条件下限值
        /// </summary>
        private double _TJBZXYZZ = 0;

        public double ConditionLowerLimit
        {
            set { _TJBZXYZZ = value; }
            get { return _TJBZXYZZ; }
        }
    }

    /// <summary>
    /// 模块插件类
    /// </summary>
    public class Mac : BraraRia.N_MISPRO.Mac
    {
        /// <summary>
        /// Created once by the static field initializer when Mac is first used and shared by every
        /// instance. It is given the same module ID string that the constructor assigns to ID.
        /// </summary>
        internal static BraraRia.N_MISPROAS.Logging.ILog MacLog =
            BraraRia.N_MISPROAS.Logging.LogManager.GetMacLogger("DALVITO",
                                                 "",
                                                 "2025-12-31");

        /// <summary>
        /// 默认构造
        /// </summary>
        public Mac()
        {
            // The module number 100860174 is passed to every registration call below and is also
            // the Umid in the table mapping, so changing it in one place needs the others changed
            // too.
            ID = "DALVITO";
            ClassID = "CYVILIA_N_XLXSBJ";
            Name = "线缆销售报价";
            Protocol = "NET";
            OACBVersion = 4;
            Version = 8;
            DBVersion = 2;
            DbExtVersion = 0;
            Vendor = "示例软件有限公司";
            Comment = "标准版";

            //菜单信息
            AddModuleInfo(100860174, 0, "线缆销售报价单", "F","XLBJDList.aspx");

            //页面信息
            AddModulePage(100860174, "XLBJDInfo.aspx", "W", "XLXSBJ_BJD");

            // Registers XLBJDUtils for this module under a string name. Renaming the class updates
            // typeof but not that string, which must be changed separately.
            AddAjaxService(100860174, "XLBJDUtils", typeof(XLBJDUtils));
        }
    }

    /// <summary>
    /// 实体类
    /// </summary>
    [TableMap(DB = "DBERP", DbTableName = "XLXSBJD", Umid = 100860174,
        IsWorkFlow = true, IsAttach = true,
        DOCGRPIDFieldName = "XLXSBJD_DOCGRPID", DOCFJSFieldName = "XLXSBJD_FJS",
        QuerySelSql = "",
        DefaultFilter = " ",
        EntitySelSql = "select XLXSBJD_BJDID, XLXSBJD_SYDWID, XLXSBJD_BJRQ, XLXSBJD_XSJLMC,\r\n    XLXSBJD_TXY, XLXSBJD_KH, XLXSBJD_XMMC, XLXSBJD_XXDZ, XLXSBJD_BZ,XLXSBJD_ZJE,XLXSBJD_LRL, XLXSBJD_FJS, XLXSBJD_DOCGRPID, XLXSBJD_WHR, XLXSBJD_WHRID, XLXSBJD_WHSJ, XLXSBJD_WFID, XLXSBJD_WFINST, XLXSBJD_WPID, XLXSBJD_WFAWAITER, XLXSBJD_WFHANDLER, XLXSBJD_ACTNAME \r\n from XLXSBJD where XLXSBJD_WFID=:XLXSBJD_WFID and XLXSBJD_WFINST=:XLXSBJD_WFINST",
        UpdateSql = "update XLXSBJD   set  \r\n XLXSBJD_BJDID=:XLXSBJD_BJDID,\r\nXLXSBJD_SYDWID=:XLXSBJD_SYDWID,\r\nXLXSBJD_BJRQ=:XLXSBJD_BJRQ,\r\nXLXSBJD_XSJLMC=:XLXSBJD_XSJLMC,\r\nXLXSBJD_TXY=:XLXSBJD_TXY,\r\nXLXSBJD_KH=:XLXSBJD_KH,\r\nXLXSBJD_XMMC=:XLXSBJD_XMMC,\r\nXLXSBJD_XXDZ=:XLXSBJD_XXDZ,\r\nXLXSBJD_BZ=:XLXSBJD_BZ,\r\nXLXSBJD_ZJE=:XLXSBJD_ZJE,\r\nXLXSBJD_LRL=:XLXSBJD_LRL,\r\nXLXSBJD_FJS=:XLXSBJD_FJS,\r\nXLXSBJD_DOCGRPID=:XLXSBJD_DOCGRPID,\r\nXLXSBJD_WHR=:XLXSBJD_WHR,\r\nXLXSBJD_WHRID=:XLXSBJD_WHRID,\r\nXLXSBJD_WHSJ=:XLXSBJD_WHSJ\r\n where XLXSBJD_BJDID=:XLXSBJD_BJDID ",
        InsertSql = "insert into XLXSBJD( XLXSBJD_BJDID, XLXSBJD_SYDWID, XLXSBJD_BJRQ, XLXSBJD_XSJLMC,\r\n XLXSBJD_TXY, XLXSBJD_KH, XLXSBJD_XMMC, XLXSBJD_XXDZ, XLXSBJD_BZ,XLXSBJD_ZJE,XLXSBJD_LRL, XLXSBJD_FJS, XLXSBJD_DOCGRPID, XLXSBJD_WHR, XLXSBJD_WHRID, XLXSBJD_WHSJ) values(:XLXSBJD_BJDID, :XLXSBJD_SYDWID, :XLXSBJD_BJRQ, :XLXSBJD_XSJLMC,\r\n :XLXSBJD_TXY, :XLXSBJD_KH, :XLXSBJD_XMMC, :XLXSBJD_XXDZ, :XLXSBJD_BZ,:XLXSBJD_ZJE,:XLXSBJD_LRL, :XLXSBJD_FJS, :XLXSBJD_DOCGRPID, :XLXSBJD_WHR, :XLXSBJD_WHRID, :XLXSBJD_WHSJ)",
        DeleteSql = "delete from XLXSBJD where XLXSBJD_BJDID=:XLXSBJD_BJDID ")]
    public class CableQuoteEntityManager : EntityManager
    {
    }
}
