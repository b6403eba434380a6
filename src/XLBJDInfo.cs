/*
 * Declares the per-request state and server controls of one part of the XLBJDInfo page class,
 * which inherits BDOBillBase. There are no methods here, so every field is shared by the members
 * defined in the other parts of the partial class. Fields given an initializer are ready before
 * any code runs. Those without one start as null, false or 0 and must be assigned before they are
 * used. The protected control fields are filled by ASP.NET only when a control's ID matches the
 * field name; otherwise they stay null.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using BraraRia.N_MODEL;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.OS;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_WORKFLOW.Model;
using BraraRia.N_WORKFLOW.Grammar;

using Newtonsoft.Json.Linq;
namespace BraraRia.SalesQuote
{
#pragma warning disable 1591

    public partial class XLBJDInfo : BDOBillBase
    {
        #region 优化错误
        /// <summary>
        /// ASP.NET creates a new page object for each request, so this instance and anything put in
        /// it last for one request unless the state is written somewhere that is posted back.
        /// </summary>
        private TControlState State = new TControlState();  // 优化单据切换的性能，记住当前窗口选中项
        /// <summary>
        /// These three flags start false on every request because bool fields default to false.
        /// </summary>
        private bool JJFirst;
        private bool JgIsZero;
        private bool IsTZTJYZ;
        /// <summary>
        /// Starts as an empty string rather than null, so string operations on it work before it is
        /// first assigned.
        /// </summary>
        private string aJGBIDS = "";
        private bool isQuoteBlocked;
        /// <summary>
        /// Allocated up front, so its members can be read without a null check before it is
        /// replaced.
        /// </summary>
        private PricingCategoryInfo bidCategory = new PricingCategoryInfo();
        private double quoteCostRate;
        /// <summary>
        /// The explicit zeros here match the default for double, so they and the uninitialized
        /// doubles below all start at 0 on each request.
        /// </summary>
        private double dBJJE = 0;
        private double quoteQuantity = 0;
        private double dBJU003_BJD_JLDWHSBL = 0;
        private double materialCost;
        private double dCLCBLRE;
        private double dCLCBLRL;
        private double productPrice;
        private double dCPBJXJ;
        private double dCPJE;
        private double productTradePrice;
        private double dJGBBJLJJCL;
        private double dLRE;
        private double dLRL;
        private double dTZJE;
        private double dTZJG;
        private double dTZQBJJE;
        private double dTZQCPBJ;
        private double dTZQZDXJ;
        private double tempQuoteQuantity;
        /// <summary>
        /// Unlike the dictionaries that follow, this one has no initializer and stays null until
        /// assigned, so code must create it before it can add or look up keys.
        /// </summary>
        private Dictionary<string, string> dicChangedField;
        /// <summary>
        /// The text-valued and double-valued maps with the same prefix are separate instances.
        /// Adding a key to one does not touch its partner, so code that needs them to share keys
        /// must update both.
        /// </summary>
        private Dictionary<string, string> dicTJYZID = new Dictionary<string, string>();
        private Dictionary<string, double> dicTJYZIDValue = new Dictionary<string, double>();
        private Dictionary<string, string> dicTYZZYZID = new Dictionary<string, string>();
        private Dictionary<string, double> dicTYZZYZIDValue = new Dictionary<string, double>();
        private Dictionary<string, string> specInfoByGroup = new Dictionary<string, string>();
        /// <summary>
        /// One statement declares eleven dictionaries, and each gets its own new instance, so they
        /// never alias one another.
        /// </summary>
        private Dictionary<string, double> dicYZZ2 = new Dictionary<string, double>(), dicYZZ3 = new Dictionary<string, double>(), dicYZZ6 = new Dictionary<string, double>(),
            dicYZZCPWJPF = new Dictionary<string, double>(), dicYZZD = new Dictionary<string, double>(), dicYZZE = new Dictionary<string, double>(),
            dicYZZF = new Dictionary<string, double>(), dicYZZG = new Dictionary<string, double>(), dicYZZH = new Dictionary<string, double>(),
            dicYZZK = new Dictionary<string, double>(), dicYZZL = new Dictionary<string, double>();
        /// <summary>
        /// These doubles default to 0, and isChanged defaults to false.
        /// </summary>
        private double dtmpCPJE;
        private double dtmpLRE;
        private double fCLZL;
        private bool isChanged;
        /// <summary>
        /// sBJCP and sChangeBJCP start as empty strings, while the other string fields in this run
        /// start as null.
        /// </summary>
        private string sBJCP = "";
        private string productSplitFlag;
        private string sBJDID;
        private string sBJFLID;
        private string OptionBJU003;
        private string sBJU060;
        private string sBTYZ;
        private string priceDecimalDigits;
        private string sCPWJPFYZID;
        private string sChangeBJCP = "";
        private string sDYDJID;
        private string sDefaultDYDJID;
        private string sDefaultXLBZID;
        private string sFSYZ;
        private string sJGBJJLY = "";
        private string measureUnit;
        private string sJMBGSYZID;
        private string sJMBYZJJFS;
        private string sMRJLDW;
        private string sTZQCPBJGS;
        private string sXLBZID;
        private string specId;
        private string itemNumberId;
        private string sXLYSID;
        private string amountColumnKeys;
        private string priceItemId;
        private string adjustmentFormula;
        /// <summary>
        /// Twenty fields, 01 to 20, with the odd numbers declared first and the even ones after.
        /// The order of declaration has no effect on behaviour, and all twenty start as null.
        /// </summary>
        private string priceFactor01;
        private string priceFactor03;
        private string priceFactor05;
        private string priceFactor07;
        private string priceFactor09;
        private string priceFactor11;
        private string priceFactor13;
        private string priceFactor15;
        private string priceFactor17;
        private string priceFactor19;
        private string priceFactor02;
        private string priceFactor04;
        private string priceFactor06;
        private string priceFactor08;
        private string priceFactor10;
        private string priceFactor12;
        private string priceFactor14;
        private string priceFactor16;
        private string priceFactor18;
        private string priceFactor20;
        /// <summary>
        /// SqlBuilder and TDatabase have no initializer, so both are null until code assigns them
        /// and must be set before any query is built or run.
        /// </summary>
        private SqlBuilder SQL;
        private TDatabase dberp;
        /// <summary>
        /// Created empty for each page instance, so it holds no tables until code fills it during
        /// the request.
        /// </summary>
        private DataSet dsOLDBJD = new DataSet();
        /// <summary>
        /// Both settings references start as null and are separate fields, so assigning one does
        /// not set the other.
        /// </summary>
        private QuoteSettings pzxx;
        private QuoteSettings pzxx2;
        private bool bWQFZ;
        /// <summary>
        /// These start as empty strings, so checks such as comparing to "" or testing the length
        /// work without a null check.
        /// </summary>
        private string sErrMsg = "";
        private string sLogicValid = "";
        private string sOldBJFLID = "";
        private string sOldJGBID = "";
        /// <summary>
        /// Starts at 0 on every request.
        /// </summary>
        private int iCountMX = 0;
        #endregion

        #region 控件
        /// <summary>
        /// Like every control field in this class, these are protected instead of private so that
        /// the generated page class can assign them.
        /// </summary>
        protected Table CustomButton;
        /// <summary>
        /// Seven tool buttons are declared in one statement, and each has its own field.
        /// </summary>
        protected gtToolButton btnMXOper, btnAIZXQK, btnBJCPJX, btnQuoteEntry, btnMaterialCost, btnPriceHistory, quoteToolButton/*报价*/;      
        protected gtButton btnRefresh1;
        protected gtToolButton btnCLCYZD, btnYLZDFP,btnZDFX,btnBJFK/*单据反馈*/;
        /// <summary>
        /// Each of these buttons is a separate field, even though they are listed in one multi-line
        /// declaration.
        /// </summary>
        protected gtButton btnReLoad, btnRefreshOper, RefreshCostButton, btnRefreshWBBJD, btnRefreshBJDYZ, btnRefreshYFYZ1, 
            btnRefreshYFYZ2, btnRefreshYFYZ3, btnRefreshBJSL, btnRefreshJGBBJTZ, btnRefreshJGBBJSC, btnRefreshBJSF, btnRefreshBJXF,
            btnRefreshBJJCL, btnRefreshLJJCL, btnRefreshBJXJ, btnRefreshBJPLTJ, btnRefreshPLTZBZ, btnCODECLASS, btnRefreshYZZCheck,
            btnRefTLJ, btnPFZP, btnPFJE, btnShowFJXX, RefreshPaymentTermButton;
        /// <summary>
        /// These use the standard ASP.NET TextBox, not the gt control types used elsewhere in the
        /// class.
        /// </summary>
        protected TextBox hidCustomer, hidProject, hidAddress;
        #endregion

        #region 表单除掉的控件定义
        /// <summary>
        /// If a control in this region has no matching server control on the page, its field stays
        /// null, so code that uses it must allow for null.
        /// </summary>
        protected gtLabel GtLabel1;
        protected gtTextBox txtBJDID;
        protected gtButton lblBJDID;
        protected gtLabel lblBJRQ;
        protected gtDateTimeTextBox QuoteDate;
        protected LinkButton lblJGBID;
        protected gtLabel lblJGBIDMH;
        protected gtComboBox InstitutionCombo;
        protected LinkButton CopperLink;
        protected gtLabel TopMaterialLabel;
        protected gtNumTextBox CopperPrice;
        protected LinkButton AluminumLink;
        protected gtLabel BottomMaterialLabel;
        protected gtNumTextBox AluminumPrice;
        /// <summary>
        /// The HtmlControls types here are filled only from elements marked as server controls;
        /// plain HTML elements leave them null.
        /// </summary>
        protected HtmlAnchor aRefTLJ;
        protected HtmlTableRow trHQJCJY;
        protected gtLabel lblHQJCJY;

        protected gtLabel lblBJFL;
        protected gtComboBox CategoryCombo;
        protected gtLabel lblXSQYID;
        protected gtComboBox SalesAreaCombo;
        protected LinkButton lblZJE;
        protected gtLabel lbllblZJEMH;
        protected gtNumTextBox TotalAmount;
        protected HtmlTableCell Td1;
        protected gtLabel lblZZL;
        protected LinkButton linkZZL;
        protected gtLabel LinkZZLMH;
        protected gtNumTextBox TotalQuantity;
        protected gtButton ZlgzclsButton;
        protected gtLabel Kb1Label;
        protected gtLabel lblSYDWID;
        protected LinkButton linkSYDWID;
        protected gtLabel linkSYDWIDMH;
        protected gtComboBox SalesUnitComboBox;
        protected gtComboBox cbxKHID;

        protected gtLabel lblXSJL;
        protected gtComboBox SalesManagerCombo;
        protected gtLabel lblKH;
        protected LinkButton linkKH;
        protected gtLabel linkKHMH;
        protected gtTextBox txtKHID;
        protected gtTextBox CustomerCode;
        protected gtLabel lblXSBMID;
        protected gtComboBox SalesDeptCombo;
        protected gtLabel lblTXY;
        protected gtComboBox ReferrerCombo;
        protected gtTextBox txtTXY;
        protected gtLabel lblKHLXR;
        protected gtTextBox ContactNameBox;

        protected gtLabel lblLXDH;
        protected gtTextBox PhoneBox;
        protected gtLabel lblFKQXNR;
        protected LinkButton linkFKQXNR;
        protected gtLabel linkFKQXNRMH;
        protected gtTextBox txtFKQXNR;
        protected gtComboBox PaymentTermCombo;
        protected gtButton lblFKQXTJB;
        protected gtLabel lblKHDH;
        protected LinkButton linkKHDH;
        protected gtLabel linkKHDHMH;
        protected gtTextBox txtKHDH;

        protected gtLabel lblXM;
        protected LinkButton linkXM;
        protected gtLabel linkXMMH;
        /// <summary>
        /// Three combo boxes share one declaration but are independent fields.
        /// </summary>
        protected gtComboBox cbxKHSZDPRO, cbxKHSZDCITY, cbxKHSZDCOUNTY;
        protected gtTextBox txtXM;
        protected LinkButton lblPJLX;
        protected gtLabel lblPJLXMH;
        protected LinkButton lblFKSM;
        protected gtLabel lblFKSMMH;
        protected gtComboBox BillTypeComboBox;
        protected gtTextBox txtFKSM;
        protected gtLabel lblXXDZ;
        protected gtTextBox txtXXDZ;
        protected gtLabel lblWPID;
        protected gtTextBox txtLCZT;
        protected gtLabel lblLRL;
        protected gtNumTextBox  ProfitRate;
        protected HtmlTableRow SupplierRow;
        protected gtLabel lblYSJDID;
        protected gtComboBox BudgetNodeCombo;
        protected gtLabel lblGYSID;
        protected gtComboBox SupplierCombo;
        protected gtLabel lblYSFY;
        protected gtNumTextBox txtYSFY;

        protected LinkButton lblBZ;
        protected gtLabel lblBZMH;
        protected gtTextBox txtBZ;
        protected gtLabel lblCZJSXY;
        protected gtComboBox cbxCZJSXY;
        protected gtCheckBox chkKQZYZDBS;
        protected gtLabel lblFJS;
        protected gtNumTextBox AttachmentCountBox;
        protected gtCheckBox BaseQuoteCheck;
        protected gtLabel lblWHR;
        protected gtTextBox txtWHR;
        protected gtLabel lblWHSJ;
        protected gtDateTime datWHSJ;
        /// <summary>
        /// Ten text boxes are declared in one statement, and each field refers to its own control.
        /// </summary>
        protected gtTextBox BjdFactorBox, txtJZBJHS, txtTJYSList, txtJGBIDS, ClassIdList, txtBJLY,txtYZWPIDList,PriceRuleText,SettlementMethod,txtReadOnlyYZ;
        protected gtTextBox BomFactorBox;
        protected gtTextBox SalesAmountBox;
        protected gtTextBox FsFactorBox;
        protected gtTextBox txtZDWPIDList, AdjustPriceBox, AdjustBjdPathBox;
        protected gtNumTextBox MinPriceMarkup;
        protected gtNumTextBox RetailMarkup;
        protected gtTextBox ApprovalFactorIdBox, BzApprovalFactorIdBox;
        protected gtDateTime EntryTimeBox;        
        protected gtTextBox txtFirstBJSL;
        protected gtTextBox txtFirstJLDW;
        
        /// <summary>
        /// This is fully qualified, but it is the same HtmlGenericControl type used unqualified
        /// further down, because System.Web.UI.HtmlControls is imported.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl divFJXXLabel;
        protected gtLabel lblFJXX;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AttachmentDiv;
        protected gtPager pgBar;
        /// <summary>
        /// The quote detail grid is the one gtAjaxGridView field, and pgBar is the one pager field.
        /// </summary>
        protected gtAjaxGridView QuoteDetailGrid; 
        /// <summary>
        /// A HiddenField's Value is posted back with the form, so values put here survive
        /// postbacks. The private fields above are rebuilt on each request.
        /// </summary>
        protected HiddenField txtWHRID, txtZDZDLX, txtTXYold,        
        
            txtWFID, txtWPID, txtWFINST, txtHANDLER, txtAWAITER,maxXH,ctrlState,
            txtCLHQJGBID,txtNEWBJDID,IsXjyFlag,IsSjyFlag,IsHjyFlag,CanCopyMX,
            txtXSSXFilter, txtXLXHIDFilter, txtXLGGIDFilter, txtXLBZIDFilter, txtDYDJIDFilter, txtXLYSIDFilter, txtBJCPFilter,
            txtCPMLFilter, ParentCategoryFilter, txtJGBBJFilter, MinPriceFilter, txtBZFilter,
            txtPLSZYZList, txtPLSZAll, txtPLSZJMBGS, txtBJSL, txtJGBBJTZ, UpwardRateField, DownwardRateField, txtTZZ,txtOLDTJ,txtOLDLJ,txtOLDBJDID,txtOLDBJDID2,
            txtPLSZBZID, RegionIdField, txtXMID, txtOLDXM, FieldCodeHidden, txtSMID, txtSQR, txtSQRGH,txtZDQRRGH, txtSQRID, txtSQRQ, txtYBJDIDS, txtZT,txtLogicValid,
            txtOldJGBID, txtRefOldJGBBJ, txtPTBB, PreviousCustomerId, PreviousCustomerName, txtFZBZ,
        txtBJSQDH, txtHidKHID, txtIsWebCtrl;
        /// <summary>
        /// A server-side div that, like the other HtmlGenericControl fields, is null unless a
        /// control with a matching ID exists on the page.
        /// </summary>
        protected HtmlGenericControl divAiButton;
        #endregion
    }
    #pragma warning restore 1591
}
