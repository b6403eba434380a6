/*
 * Code-behind for a quote filter form built on SingleQueryBase. On first load, InitControls fills
 * the type lists from quote configuration, records each enabled type code in sZDYY and loads the
 * quote category combo from the database. Every load registers the page id, master, filter entity
 * and table with the base class, then restores the default condition from the master's
 * DefaultCondition hidden field. When that condition's SFYXXG value is "N", its BZBJDH number is
 * put into txtBZBJDH and the box is disabled. QueryLogicValid refuses to query while that box is
 * blank.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraRia.N_PUBLIC;
using BraraRia.N_MODEL.Page;
using BraraRia.N_CONTROL;
using BraraRia.N_MODEL;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Dialog;

namespace BraraRia.SalesQuote
{
    public partial class ZDFXQuery : SingleQueryBase
    {
        public MasterSingleQuery Master
        {
            get { return (MasterSingleQuery)Page.Master; }
        }
        /// <summary>
        /// Handed to the base class as CurQueryEntity; Page_Load fills it from the serialized
        /// default condition on every request.
        /// </summary>
        private QuoteCollisionFilter queryentity = new QuoteCollisionFilter();
        /// <summary>
        /// Comma-terminated list of enabled type codes, for example "1,3,16,"; it is filled only by
        /// InitControls, so it holds codes only on first load.
        /// </summary>
        private string sZDYY = "";
        /// <summary>
        /// Non-empty only when SFYXXG was "N" on this request; SetControlState uses it to put the
        /// number back into txtBZBJDH.
        /// </summary>
        private string sBZBJDH = "";
        protected void Page_Load(Object sender, EventArgs e)
        {
            UMID = 100860174;
            UMName = "查询";
            CurMaster = Master;
            CurQueryEntity = queryentity;
            CurQueryTable = QueryTalbe;

            if (!IsPostBack)
            {
                InitControls();
            }
            // Hidden with CSS rather than Visible, so these controls are still rendered and their
            // values post back with the form.
            lblSFYXXG.Style["display"] = "none";
            HidBJDSFYXXG.Style["display"] = "none";
            lblZDYY.Style["display"] = "none";
            HidZDYY.Style["display"] = "none";
            
            InitPage();
            HiddenField hidden = (HiddenField)CurMaster.FindControl("DefaultCondition");
            string querystr = hidden.Value.ToString();
            // An empty string means there is no default condition, and the entity keeps its own
            // field values.
            if (querystr != "")
            {
                queryentity.UnSerializeCondition(querystr);
            }
            HidBJDSFYXXG.Text = queryentity.FieldByName("SFYXXG").Value;
            // Only an exact "N" copies and locks the number; any other value leaves txtBZBJDH as
            // the user typed it.
            if (HidBJDSFYXXG.Text.Equals("N"))
            {
                txtBZBJDH.Text = queryentity.FieldByName("BZBJDH").Value;
                sBZBJDH = txtBZBJDH.Text;
            }
            // Runs after the condition is read, so HidControls sees the SFYXXG value set just
            // above.
            if (!IsPostBack)
            {
                HidControls();
            }
        }


        protected override bool QueryLogicValid()
        {
            if (txtBZBJDH.Text.Trim().Equals(""))
            {
                ShowMessage("报价单号(被撞)不允许为空！");
                return false;
            }
            return base.QueryLogicValid();
        }

        protected override void SetControlState()
        {
            base.SetControlState();
            // After the base state is applied, the locked number is written back and the box is
            // disabled again.
            if (!sBZBJDH.Trim().Equals(""))
            {
                txtBZBJDH.Text = sBZBJDH;
                HidControls();
            }
        }


        private void InitControls()
        {

            // Set when any of types 8 to 13 or 15 is enabled; if none is, the three filing-related
            // rows are hidden.
            bool m_ContentNotEmpty = false;
            WorkFlowUtils.SetCheckedDropDownList_WFPROC("XLXSBJ_BJD", cbxWFState);
            QuoteSettings m_PZXX = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            cbxZDLX.ClearItems();
            // Each setting must equal "Y" exactly. Codes are added out of numeric order (14
            // follows 5, 16 follows 6, 15 comes last), which fixes the order shown in both lists.
            if (m_PZXX.CustomerLevelLimit == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("客户+销售员相撞", "1"));
                chkPXYXJ.Items.Add(new ListItem("客户+销售员相撞", "1"));
                sZDYY = sZDYY + "1,";
            }
            if (m_PZXX.CustomerNameField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("客户名称重复", "2"));
                chkPXYXJ.Items.Add(new ListItem("客户名称重复", "2"));
                sZDYY = sZDYY + "2,";
            }
            if (m_PZXX.ProjectNameField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("项目名称重复", "3"));
                chkPXYXJ.Items.Add(new ListItem("项目名称重复", "3"));
                sZDYY = sZDYY + "3,";
            }
            if (m_PZXX.ProjectNameSuffixField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("项目名称词组重复", "4"));
                chkPXYXJ.Items.Add(new ListItem("项目名称词组重复", "4"));
                sZDYY = sZDYY + "4,";
            }
            if (m_PZXX.ProductField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("产品重复", "5"));
                chkPXYXJ.Items.Add(new ListItem("产品重复", "5"));
                sZDYY = sZDYY + "5,";
            }
            if (m_PZXX.ProductDiscountField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("按产品个数区间+分段重复率查产品重复", "14"));
                chkPXYXJ.Items.Add(new ListItem("按产品个数区间+分段重复率查产品重复", "14"));
                sZDYY = sZDYY + "14,";
            }
            if (m_PZXX.ProductQuantityField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("产品+数量重复", "6"));
                chkPXYXJ.Items.Add(new ListItem("产品+数量重复", "6"));
                sZDYY = sZDYY + "6,";
            }
            // Code 16 depends on ZDFXPZHelper, not on a field of the loaded settings.
            if (ZDFXPZHelper.IsGGSLCFEnabled())
            {
                cbxZDLX.Items.Add(new ListItem("规格+数量重复", "16"));
                chkPXYXJ.Items.Add(new ListItem("规格+数量重复", "16"));
                sZDYY = sZDYY + "16,";
            }
            if (m_PZXX.ModelSpecField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("仅型号规格重复", "7"));
                chkPXYXJ.Items.Add(new ListItem("仅型号规格重复", "7"));
                sZDYY = sZDYY + "7,";
            }
            if (m_PZXX.RecordProjectCustomerField == "Y")
            {
                // Types 8, 9 and 10 go only into cbxZDLX; chkPXYXJ never lists them.
                cbxZDLX.Items.Add(new ListItem("备案项目客户名称重复", "8"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "8,";
            }
            if (m_PZXX.RecordProjectNameField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("备案项目名称重复", "9"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "9,";
            }
            if (m_PZXX.RecordProjectNameSameField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("备案项目名称+销售员重复", "10"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "10,";
            }
            if (m_PZXX.ProjectCustomerNameRule == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("项目与客户名称相撞", "11"));
                chkPXYXJ.Items.Add(new ListItem("项目与客户名称相撞", "11"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "11,";
            }
            if (m_PZXX.ContactNameField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("客户联系人重复", "12"));
                chkPXYXJ.Items.Add(new ListItem("客户联系人重复", "12"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "12,";
            }
            if (m_PZXX.ContactPhoneField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("客户电话重复", "13"));
                chkPXYXJ.Items.Add(new ListItem("客户电话重复", "13"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "13,";
            }

            if (m_PZXX.CustomerNameProjectNameField == "Y")
            {
                cbxZDLX.Items.Add(new ListItem("客户名称、项目名称重复", "15"));
                chkPXYXJ.Items.Add(new ListItem("客户名称、项目名称重复", "15"));
                m_ContentNotEmpty = true;
                sZDYY = sZDYY + "15,";
            }

            cbxZDLX.ShowValue = false;

            if (!m_ContentNotEmpty)
            {
                tdBACKRQ.Visible = false;
                tdBAXMKH.Visible = false;
                tdBAXMXSY.Visible = false;
            }

            chkBJY.ClearItems();
            chkBJY.Items.Add(new ListItem("客户+销售员相同", "1"));
            chkBJY.Items.Add(new ListItem("销售员相同", "2"));
            chkBJY.ShowValue = false;

            string m_BJDZLSQL = "select XLXSBJFL_BJFLID,XLXSBJFL_BJFLMC from XLXSBJFL where 1=1 ";
            // When the option has a value, categories are limited to those whose id equals it;
            // otherwise all are listed.
            if (!string.IsNullOrEmpty(GetOption(100860068, "BJU012").Trim()))
            {
                m_BJDZLSQL = m_BJDZLSQL + " and " + CMISproDataBase.GetWhereEqual("XLXSBJFL_BJFLID", GetOption(100860068, "BJU012").Trim());
            }
            m_BJDZLSQL = m_BJDZLSQL + "  order by XLXSBJFL_XSXH,XLXSBJFL_BJFLID ";
            TComboBox.SetComboBox("DBERP", cbxBJFL, m_BJDZLSQL, true); 

        }
        private void HidControls()
        {
            // Trim is applied here, unlike the exact check in Page_Load, so " N" also disables the
            // box.
            if (HidBJDSFYXXG.Text.Trim() == "N")
            {
                txtBZBJDH.Enabled = false;
            }
            else
            {
                txtBZBJDH.Enabled = true;
            }
            // sZDYY is empty on postbacks, so writing it only on first load keeps HidZDYY from
            // being cleared.
            if (!IsPostBack)
            {
                HidZDYY.Text = sZDYY;
            }
        }
    }
}
