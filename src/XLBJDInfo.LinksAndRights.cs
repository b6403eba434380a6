/*
 * Event handlers for the quote bill page that open dialogs for remarks, customer details and
 * adjustments to sales unit, payment term and payment type. Each handler passes the current field
 * values and the client IDs of controls to the dialog page. A group of private checks combine a
 * user's right on a numbered module with whether that module is active. The customer link looks up
 * the entered name in the DBERP KHXX table. It then opens the customer dialog either on the found
 * record or in new mode. InsertMaterialListItems hands its arguments, with a fresh DBERP database
 * and SqlBuilder, to InsertCostItems.
 */
using System;
using System.Data;
using System.Web;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.TableCache;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;
using BraraRia.N_WORKFLOW;
using BraraRia.N_CONTROL;
using BraraRia.N_PUBLIC.Interface;
using BraraRia.N_PUBLIC;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        protected void lblBZ_Click(object sender, EventArgs e)
        {
            // Sends the fixed field code BZ together with the client IDs of FieldCodeHidden,
            // txtSMID and btnCODECLASS, so the dialog receives references to these page controls
            // rather than their values.
            this.OpenDialogPageTitle("XLBJD_MsgDefList.aspx", "报价备注信息类助手", new string[]
      {
        "XLXSBJSM_ZDM=BZ",
        "txtZDM=" + this.FieldCodeHidden.ClientID,
        "txtSMID=" + this.txtSMID.ClientID,
        "btnCODECLASS=" + this.btnCODECLASS.ClientID.Trim()
      });
        }

        protected void linkKH_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only customer name opens no dialog.
            if (this.CustomerCode.Text.Trim().Equals(""))
                return;
            TDatabase dbErp = TContextDatabases.GetDatabase("DBERP");
            // The name is bound through the pMC parameter rather than concatenated into the SQL
            // text.
            string cmdText = "select KHXX_CRMKHID, KHXX_MC \r\nfrom KHXX \r\nwhere KHXX_MC = :pMC ";
            SqlBuilder tsql = new SqlBuilder(dbErp);
            tsql.Add(cmdText);
            tsql.ParamByName("pMC").Value = (object)this.CustomerCode.Text.Trim();
            DataSet ds = dbErp.OpenDataSet(tsql);

            if (ds.Tables[0].Rows.Count > 0)
            {
                // When several customers share the name, only the first returned row's CRM ID is
                // used.
                string str = ds.Tables[0].Rows[0]["KHXX_CRMKHID"].ToString().Trim();
                TPageParams pageParams = new TPageParams();
                pageParams.CallAction = TPageCallAction.CaNormal;
                pageParams.UrlPath = "../Components/N_SQKH/KHDJInfo.aspx";
                pageParams.AddString("CRMKHID", str);
                this.OpenModuleDialog(100956000, pageParams);
            }
            else
            {
                // With no match, the same page opens in CaNew mode, carrying the FromXLXSBJD
                // marker and the typed name.
                TPageParams pageParams = new TPageParams();
                pageParams.CallAction = TPageCallAction.CaNew;
                pageParams.UrlPath = "../Components/N_SQKH/KHDJInfo.aspx";
                pageParams.AddString("FromXLXSBJD", "FromXLXSBJD");
                pageParams.AddString("KH", this.CustomerCode.Text.Trim());
                this.OpenModuleDialog(100956000, pageParams);
            }
        }

        protected void linkSYDWID_Click(object sender, EventArgs e)
        {
            // The three adjustment handlers open the same XLBJD_ZDTJYSInfo.aspx and differ only in
            // the TJYS code (B here, 8 and 1 below), the title and which selection they pass. Each
            // one also sends the bill ID, the category and RefreshCostButton's client ID.
            this.OpenDialogPageTitle("XLBJD_ZDTJYSInfo.aspx", "销售单位调整", new string[]
      {
        "TJYS=B",
        "BJDID=" + this.txtBJDID.Text.Trim(),
        "BJFLID=" + this.CategoryCombo.SelectedValue.Trim(),
        "SYDWID=" + this.SalesUnitComboBox.SelectedValue.Trim(),
        "btnRefreshCLHQTZ=" + this.RefreshCostButton.ClientID
      });
        }

        protected void linkFKQXNR_Click(object sender, EventArgs e)
        {
            this.OpenDialogPageTitle("XLBJD_ZDTJYSInfo.aspx", "付款期限调整", new string[]
      {
        "TJYS=8",
        "BJDID=" + this.txtBJDID.Text.Trim(),
        "BJFLID=" + this.CategoryCombo.SelectedValue.Trim(),
        "FKQXNR=" + this.PaymentTermCombo.SelectedValue.Trim(),
        "btnRefreshCLHQTZ=" + this.RefreshCostButton.ClientID
      });
        }

        protected void lblFKQXTJB_OnClientClick(object sender, EventArgs e)
        {
            string empty = string.Empty;
            // Takes the OrgId of the first BJD catalog item whose Expression is exactly "8" and
            // stops searching there.
            foreach (OrgCatalogInfo jgbmlxx in XLBJDUtils.GetCatalogItemsByNo("BJD"))
            {
                if (jgbmlxx.Expression.Equals("8"))
                {
                    empty = jgbmlxx.OrgId;
                    break;
                }
            }
            // If no item matched, the ID stays empty and the list dialog is not opened.
            if (empty.Trim().Equals(""))
                return;
            // Opens the list in module 100860039, passing RefreshPaymentTermButton's client ID
            // rather than the cost refresh button used by the other dialogs.
            this.OpenFuncModuleDialogPageRefresh(100860039, "TZYZBJ8List.aspx", this.RefreshPaymentTermButton.ClientID, new string[]
      {
        "JGBID=" + empty
      });
        }

        protected void lblPJLX_Click(object sender, EventArgs e)
        {
            this.OpenDialogPageTitle("XLBJD_ZDTJYSInfo.aspx", "付款方式调整", new string[]
      {
        "TJYS=1",
        "BJDID=" + this.txtBJDID.Text.Trim(),
        "BJFLID=" + this.CategoryCombo.SelectedValue.Trim(),
        "PJLX=" + this.BillTypeComboBox.SelectedValue.Trim(),
        "btnRefreshCLHQTZ=" + this.RefreshCostButton.ClientID
      });
        }

        private bool CheckLL()
        {
            // The right is read before the activity check but only counts when the module is
            // active. For example, an inactive 100860008 gives false even if the user's right has
            // Open set.
            UserRight rightData = OpRightUtils.GetUserRight(this.CurSession.UserId, 100860008);
            if (DSActiveModule.IsActiveModule(100860008))
                return rightData.Open;
            return false;
        }

        private bool CheckCLCB()
        {
            UserRight rightData = OpRightUtils.GetUserRight(this.CurSession.UserId, 100860010);
            if (DSActiveModule.IsActiveModule(100860010))
                return rightData.Open;
            return false;
        }

        private bool CheckLJ()
        {
            UserRight rightData = OpRightUtils.GetUserRight(this.CurSession.UserId, 100860024);
            if (DSActiveModule.IsActiveModule(100860024))
                return rightData.Open;
            return false;
        }

        private bool CheckModule(string sUMID)
        {
            // Same rule as the fixed-ID checks, but the module number comes from the string
            // through StrToInt.
            int num = CMISproConvert.StrToInt(sUMID);
            UserRight rightData = OpRightUtils.GetUserRight(this.CurSession.UserId, num);
            if (DSActiveModule.IsActiveModule(num))
                return rightData.Open;
            return false;
        }

        private bool CheckPaymentTermListAccess()
        {
            UserRight rightData = OpRightUtils.GetUserRight(this.CurSession.UserId, 100860039);
            if (DSActiveModule.IsActiveModule(100860039))
                return rightData.Open;
            return false;
        }

        private bool CheckYLZDFP()
        {
            UserRight rightData = OpRightUtils.GetUserRight(this.CurSession.UserId, 102579014);
            if (DSActiveModule.IsActiveModule(102579014))
                return rightData.Open;
            return false;
        }

        public static bool CheckXSYBJSQ_SS()
        {
            // Unlike the private checks, this static test ignores user rights and reports only
            // whether module 102709000 is active.
            return DSActiveModule.IsActiveModule(102709000);
        }

        public static void InsertMaterialListItems(string sBJDID, string sJGBID, string sJGCIDS, CMISproSession cSession)
        {
            // Static, so it opens its own DBERP database and SqlBuilder instead of relying on any
            // page state; the ID list in sJGCIDS is forwarded unchanged.
            TDatabase dbErp = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder tsql = new SqlBuilder(dbErp);
            XLBJDInfo.InsertCostItems(dbErp, tsql, sBJDID, sJGBID, sJGCIDS, cSession);
        }
    }
}
