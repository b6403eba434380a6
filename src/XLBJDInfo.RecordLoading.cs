/*
 * Code-behind logic for a sales quote page that drives its record lifecycle: loading a saved
 * quote, starting a blank one, copying one, showing an empty form, and entering edit mode.
 * LoadRecord stores the loaded values in hidden "old" fields. OnCopyRecorder later reads
 * txtOLDBJDID and txtOLDBJDID2 to build a suffixed quote id and to copy the source quote's
 * attachments. InitQueryString picks the quote id and pushes the pager and column filters into
 * entity.DetailItems before the base query runs. ReportRecordSetAdd sets sReportTag to "Y" so that
 * the next InitQueryString skips that filter copy once. Grid_BeforeHeaderMenuClick rebuilds the
 * same detail query without paging and writes the visible grid columns to a downloadable Excel
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.MISPROAS;
using BraraRia.N_MISPRO.Utility;
using System.Text.RegularExpressions;
using BraraRia.N_WORKFLOW.TWorkflow;
using BraraRia.N_PUBLIC;


namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BraraRia.N_MODEL.Page.BDOBillBase
    {
        protected override void LoadRecord()
        {
            // The base load runs first, so the controls already hold the saved quote when the
            // values below are copied from them.
            base.LoadRecord();

            // Shows the workflow stage name for the record's WFID and WPID.
            txtLCZT.Text = _CurWorkFlow.GetWPName(txtWFID.Value.Trim(), txtWPID.Value.Trim());

            // Mirrors the checkbox into a "Y"/"N" text value. OnNewRecorder sets the same pair to
            // checked and "Y".
            if (BaseQuoteCheck.Checked) txtJZBJHS.Text = "Y";
            else txtJZBJHS.Text = "N";

            // The loaded copper price, aluminium price, customer, institution and project are
            // kept in hidden "old" fields, so these values stay available after the user changes
            // the visible controls.
            txtOLDTJ.Value = CopperPrice.Value.ToString();
            // The captured values come from the controls as loaded. They stay unchanged for the
            // rest of the request, whatever later edits the controls receive.
            txtOLDLJ.Value = AluminumPrice.Value.ToString();

            // The customer id and name shown at load are kept here so they can still be compared
            // after the user picks another customer.
            PreviousCustomerId.Value = txtKHID.Text.ToString();
            PreviousCustomerName.Value = CustomerCode.Text.ToString();

            //付款期限内容
            PaymentTermCombo.SelectedValue = txtFKQXNR.Text.Trim();

            // txtOLDBJDID is cleared and txtOLDBJDID2 keeps the loaded id. OnCopyRecorder derives
            // a suffixed id only when txtOLDBJDID is non-empty, and it copies attachments from the
            // quote named in txtOLDBJDID2.
            txtOLDBJDID.Value = "";
            txtOLDBJDID2.Value = txtBJDID.Text.Trim();

            // Keeps the loaded institution and project text for later comparison.
            txtOldJGBID.Value = InstitutionCombo.SelectedValue.Trim();

            txtOLDXM.Value = txtXM.Text.Trim();

            //省市区
            TDatabase MyDBERP = TContextDatabases.GetDatabase("DBERP");
            // Fills the province, city and county combos from the single region id stored on the
            // record, reading the region table on the DBERP database.
            SqlBuilder MyDBERPSQL = new SqlBuilder(MyDBERP);

            MyDBERPSQL.Clear();
            MyDBERPSQL.Add("select XZQH_XZQHID,XZQH_FID,XZQH_PROVINCE,XZQH_CITY,XZQH_COUNTY from XZQH where XZQH_XZQHID = :pXZQHID ");
            // Only the row for the record's own region id is read. If no row matches, the three
            // combos keep whatever values they had.
            MyDBERPSQL.ParamByName("pXZQHID").Value = RegionIdField.Value.Trim();

            DataSet Ds_XZQH = MyDBERP.OpenDataSet(MyDBERPSQL);

            // Three cases follow. A top-level row fills only the province. A row with an empty
            // county column is treated as a city. Any other row is treated as a county.
            if (Ds_XZQH.Tables[0].Rows.Count > 0)
            {
                //如果父节点为86，那么就是第1层，亦是省，只需要赋省，市，区为空即可
                if (Ds_XZQH.Tables[0].Rows[0]["XZQH_FID"].ToString().Trim().Equals("86"))
                {
                    // Top-level case: the row's own id is the province, and city and county are
                    // cleared.
                    cbxKHSZDPRO.SelectedValue = Ds_XZQH.Tables[0].Rows[0]["XZQH_XZQHID"].ToString().Trim();
                    cbxKHSZDCITY.SelectedValue = "";
                    cbxKHSZDCOUNTY.SelectedValue = "";
                }
                else
                {
                    //如果是区县的话，那么市就是父节点
                    if (Ds_XZQH.Tables[0].Rows[0]["XZQH_COUNTY"].ToString().Trim().Equals(""))
                    {
                        // City case: the parent id is the province. For example, a row with id
                        // 3201 and parent 32 sets province 32, city 3201 and an empty county.
                        cbxKHSZDPRO.SelectedValue = Ds_XZQH.Tables[0].Rows[0]["XZQH_FID"].ToString().Trim();
                        cbxKHSZDCITY.SelectedValue = Ds_XZQH.Tables[0].Rows[0]["XZQH_XZQHID"].ToString().Trim();
                        cbxKHSZDCOUNTY.SelectedValue = "";
                    }
                    else
                    {

                        // County case: the parent is the city. The province is the parent's
                        // parent, so it needs the second lookup below.
                        cbxKHSZDCITY.SelectedValue = Ds_XZQH.Tables[0].Rows[0]["XZQH_FID"].ToString().Trim();
                        cbxKHSZDCOUNTY.SelectedValue = Ds_XZQH.Tables[0].Rows[0]["XZQH_XZQHID"].ToString().Trim();

                        MyDBERPSQL.Clear();
                        MyDBERPSQL.Add("select XZQH_XZQHID,XZQH_FID,XZQH_PROVINCE,XZQH_CITY,XZQH_COUNTY from XZQH where XZQH_XZQHID = :pXZQHID ");
                        // Reuses the same builder after Clear, this time keyed on the county's
                        // parent id.
                        MyDBERPSQL.ParamByName("pXZQHID").Value = Ds_XZQH.Tables[0].Rows[0]["XZQH_FID"].ToString().Trim();
                        DataSet Ds_YB = MyDBERP.OpenDataSet(MyDBERPSQL);
                        if (Ds_YB.Tables[0].Rows.Count > 0)
                        {
                            // If the city row is missing, the province combo is not set in this
                            // branch.
                            cbxKHSZDPRO.SelectedValue = Ds_YB.Tables[0].Rows[0]["XZQH_FID"].ToString().Trim();
                        }
                    }

                }
            }
            // Looks for any detail row of this quote whose XLXSBJDMX_BDBZ differs from '0'. Single
            // quotes in the id are doubled before it goes into the SQL text.
            string sIsInXLXSBJDBDMX = string.Format("select  top 1 XLXSBJDBDMX_BJDID from XLXSBJDBDMX where XLXSBJDBDMX_BJDID = '{0}' and XLXSBJDBDMX_BDBZ <> '0' "
                , txtBJDID.Text.Trim().Replace("'", "''"));
            if (CMISproDataBase.ExistsRecord("DBERP", sIsInXLXSBJDBDMX))
            {
                // fCanE is false when such a detail row exists, or when a BJD row carries the same
                // id. It is true only when neither exists.
                entity.fCanE = false;
            }
            else
            {
                if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select 1 from BJD where BJD_BJDID = '{0}'", txtBJDID.Text.Trim().Replace("'", "''"))))
                    entity.fCanE = false;
                else
                    entity.fCanE = true;
            }


            if (!IsPostBack)
            {
                // The auto-confirm setting is matched against the current task id by substring.
                // For example, a setting of "W10,W20" matches WPID "W20".
                string sZDQRWPID = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID).AutoConfirmTaskId;

                if (!sZDQRWPID.Equals(""))
                {
                    if (sZDQRWPID.Contains(txtWPID.Value.Trim()))
                    {
                        // The reminder appears only on the first load, when the task matches and
                        // txtZDZDLX holds text.
                        if (!txtZDZDLX.Value.Trim().Equals(""))
                        {
                            string vMessage = Server.HtmlEncode(txtZDZDLX.Value.Trim());
                            // The text is HTML-encoded before it is placed inside the script
                            // literal. The alert is delayed by 100 ms through setTimeout.
                            string vScript = string.Format("window.setTimeout(function(){{ alert('自动撞单提醒：' + '{0}' + ''); }}, 100);", vMessage);
                            Page.ClientScript.RegisterStartupScript(GetType(), "Script_SHowMesage", vScript, true);
                        }
                    }
                }
            }

            // On postbacks the attachment panel is rebuilt for the current quote id with the ""
            // mode, and its controls are set read-only (false).
            if (IsPostBack)
            {
                string sJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
                LoadFJXX(true, "", txtBJDID.Text, AttachmentDiv, sJSLMList);
                setFJXXControlState(AttachmentDiv, false, txtBJDID.Text, true, "");
            }

            // The customer id is restored from the hidden field into both the text box and the
            // combo, so both agree after a postback.
            txtKHID.Text = txtHidKHID.Value.Trim();
            cbxKHID.SelectedValue = txtHidKHID.Value.Trim();

            InitLable_TLJ();

            if (!IsPostBack)
            {
                // Reads the current workflow step code for this record.
                string HisWfsh_WFSH = Utils.WFGetBZSWID("XLXSBJ_BJD", txtWPID.Value.Trim());
                // The FKMX insert runs only on the first load, when the SalesReportInfo setting
                // for 100860000 is "Y" and the step code is "0030" or "ZZZZ".
                if (XLBJDUtils.GetQuoteConfigByMdId(100860000).SalesReportInfo == "Y" && (HisWfsh_WFSH == "0030" || HisWfsh_WFSH == "ZZZZ"))
                {
                    XLBJDUtils.InsertFKMX(this.CurSession, txtBJDID.Text.Trim());
                }
            }

            //报价单简码号=报价单所属的报价工单号
            lblJGBIDMH.Visible = lblJGBID.Visible;
        }
        protected override void OnNewRecorder()
        {
            // Resets the form for a new quote after the base clears the record. The current user
            // becomes the maintainer, and the maintenance time is set to now.
            base.OnNewRecorder();
            txtWPID.Value = "";           //流程ID
            txtLCZT.Text = "";   //流程状态
            txtOLDBJDID2.Value = "";
            txtWHR.Text = CurSession.UserName.Trim();
            txtWHRID.Value = CurSession.UserId.Trim();
            datWHSJ.Value = CMISproConvert.ConvertTime(Convert.ToString(DateTime.Now));

            //20140419 报价单的报价日期默认为当前工作日期
            QuoteDate.Text = CMISproConvert.ConvertDate(Convert.ToString(DateTime.Now));

            //20140422 是否是按淘价代替按处方创建后，默认设置为Y
            BaseQuoteCheck.Checked = true;
            // Kept in step with the checkbox, matching the mapping in LoadRecord.
            txtJZBJHS.Text = "Y";

            //付款期限内容
            PaymentTermCombo.SelectedValue = "";
            // Clears the status, the source quote ids and the reminder text, so nothing carries
            // over from a previously shown quote.
            txtZT.Value = "";
            txtYBJDIDS.Value = "";
            txtZDZDLX.Value = "";

            txtKHID.Text = "";
            cbxKHID.Text = "";

            // Empty "old" values mean a new quote has no captured prices, customer or project to
            // compare against.
            txtOLDTJ.Value = "";
            txtOLDLJ.Value = "";

            PreviousCustomerId.Value = "";
            PreviousCustomerName.Value = "";

            txtOLDXM.Value = "";

            txtXMID.Value = "";

            // txtFZBZ is "N" for a new record. OnCopyRecorder sets it to "Y", or to "A" for a
            // suffixed copy.
            txtFZBZ.Value = "N";
            txtBJSQDH.Value = "";

            // When the page is opened with a project (YXXM_XMID), the project id, customer name,
            // project name, region and responsible person are taken from the page parameters.
            if (PageParam.ContainsKey("YXXM_XMID"))
            {
                txtXMID.Value = PageParam.GetRTrimString("YXXM_XMID");
                CustomerCode.Text = PageParam.GetRTrimString("KHMC");
                txtXM.Text = PageParam.GetRTrimString("MC");

                cbxKHSZDPRO.SelectedValue = PageParam.GetRTrimString("SQXM_KHSZDPRO");
                cbxKHSZDCITY.SelectedValue = PageParam.GetRTrimString("SQXM_KHSZDCITY");

                SetTXYValue(PageParam.GetRTrimString("SQXM_FZRMC"));

                // Calling the selection handler directly applies whatever dependent updates it
                // makes for the TXY value just set.
                cbxTXY_SelectedIndexChanged(null, null);
            }
            else
            {
                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder Sql = new SqlBuilder(db);
                // Without a project, the TXY value is looked up from the XSY row whose XSY_GH
                // equals the current user id, skipping rows flagged XSY_TYBZ = 'Y'.
                Sql.Add(" select XSY_TXY from XSY where 1=1 and ISNULL(XSY_TYBZ,'N') <> 'Y' and XSY_GH = :pXSYGH");
                Sql.ParamByName("pXSYGH").Value = this.CurSession.UserId;
                DataSet ds = db.OpenDataSet(Sql);

                // Only an exact single match is used. Zero or several rows leave TXY unset.
                if (ds.Tables[0].Rows.Count == 1)
                {
                    SetTXYValue(ds.Tables[0].Rows[0]["XSY_TXY"].ToString().Trim());
                    cbxTXY_SelectedIndexChanged(null, null);
                }
            }

            // Clears the detail-grid filter controls.
            ClearFilterCtrl();
        }

        /// <summary>
        /// Builds a composite key from quote id and line number, each trimmed, with null treated as
        /// empty. For example, ("Q1 ", "3") gives "Q1\t3".
        /// </summary>
        private string GetDetailPrimaryKey(string sBJDID, string sXH)
        {
            return (sBJDID ?? string.Empty).Trim() + "\t" + (sXH ?? string.Empty).Trim();
        }

        /// <summary>
        /// Returns the trimmed text before the first '|', or the whole trimmed value if there is
        /// none. For example, "12 | Red" gives "12" and null gives "".
        /// </summary>
        private string GetDetailFieldValue(string value)
        {
            string result = (value ?? string.Empty).Trim();
            int idx = result.IndexOf('|');
            if (idx >= 0)
                result = result.Substring(0, idx).Trim();
            return result;
        }

        protected override void OnCopyRecorder()
        {
            // Turns the loaded quote into an unsaved copy. It clears the workflow, totals and
            // applicant, and sets the current user as maintainer.
            base.OnCopyRecorder();

            txtWPID.Value = "";           //流程ID
            txtZDZDLX.Value = "";
            txtLCZT.Text = "";   //流程状态
            TotalAmount.Value = 0;
            TotalQuantity.Value = 0;
            ProfitRate.Value = 0;
            txtYSFY.Value = 0;
            txtWHR.Text = CurSession.UserName.Trim();
            txtWHRID.Value = CurSession.UserId.Trim();
            // Settings for 100860000 control the date reset below and the price refresh further
            // down.
            QuoteSettings part0 = XLBJDUtils.GetQuoteConfigByMdId(100860000);

            // When QuoteUnitAuxiliary is not "Y", the quote date becomes today's date at midnight,
            // in DateTime's default string form.
            if (!part0.QuoteUnitAuxiliary.Equals("Y"))
                QuoteDate.Text = DateTime.Now.Date.ToString().Trim();

            datWHSJ.Value = CMISproConvert.ConvertTime(Convert.ToString(DateTime.Now));

            txtOLDTJ.Value = "";
            txtOLDLJ.Value = "";

            txtOLDXM.Value = "";

            txtXMID.Value = "";

            txtSQRQ.Value = "";
            txtSQRGH.Value = "";
            txtSQRID.Value = "";
            txtSQRQ.Value = "";

            txtZT.Value = "";
            txtYBJDIDS.Value = "";

            // txtFZBZ is "Y" for a plain copy. The block below changes it to "A" when a source
            // quote id is present.
            txtFZBZ.Value = "Y";
            txtBJSQDH.Value = "";


            // A suffixed copy takes its base id from GetYBJDID and its next suffix from the
            // largest existing "<base>-…" id.
            if (!txtOLDBJDID.Value.Trim().Equals(""))
            {
                string YBJDID = XLBJDUtils.GetYBJDID(txtOLDBJDID.Value.Trim());
                txtFZBZ.Value = "A";
                txtZT.Value = "Z";
                txtYBJDIDS.Value = YBJDID;
                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder Sql = new SqlBuilder(db);
                Sql.Add("select max(XLXSBJD_BJDID) from XLXSBJD where XLXSBJD_BJDID like :pBJDID");

                // The pattern matches every id that starts with the base id and a dash.
                Sql.ParamByName("pBJDID").Value = YBJDID + "-%";
                DataSet ds = db.OpenDataSet(Sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // max() returns one row even when nothing matches. That row's value is then
                    // empty, and the code falls back to "-01".
                    string sbjdid = ds.Tables[0].Rows[0][0].ToString().Trim();

                    if (sbjdid.Equals(""))
                        txtBJDID.Text = YBJDID + "-01";
                    else
                        txtBJDID.Text = YBJDID + "-" + (CMISproConvert.StrToFloat(sbjdid.Substring(sbjdid.LastIndexOf('-') + 1)) + 1).ToString().PadLeft(2, '0');
                }
                else
                {
                    txtBJDID.Text = YBJDID + "-01";
                }
            }

            // The attachment group is copied from the quote held in txtOLDBJDID2, the id captured
            // by LoadRecord. The first id returned by CopyAttach is stored in the master page's
            // txtDOCGRPID field, if that field exists.
            double doc_group_id = GetDOCGRPID(txtOLDBJDID2.Value);
            if (doc_group_id > 0)
            {
                HiddenField temp = (HiddenField)CurMaster.FindControl("txtDOCGRPID");
                if (temp != null)
                {
                    temp.Value = Convert.ToString(CopyAttach(doc_group_id, 1)[0]);
                }
            }
            // When the copy comes from the list page (CopyFromList=Y), the detail copy handler
            // runs right away. Otherwise CanCopyMX is set to "N".
            if (PageParam.GetRTrimString("CopyFromList").Equals("Y"))
            {
                btnCopyEx_Click(null, null);
            }
            else CanCopyMX.Value = "N";

            string sJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
            // Mode "C" loads the source quote's attachments into the panel, and the panel is made
            // editable (true).
            LoadFJXX(true, "C", txtOLDBJDID2.Value, AttachmentDiv, sJSLMList);
            setFJXXControlState(AttachmentDiv, true, txtOLDBJDID2.Value, true, "");

            ClearFilterCtrl();

            //20161223 客户类型为其他时，复制后重新获取淘价等金额
            if (!part0.QuoteUnitAuxiliary.Equals("Y"))
            {
                // When the auto-date option is off and the institution passes IsJGEJGB, the copper
                // price and aluminium price are looked up again for the new date. A missing or
                // unreadable value becomes 0.
                if (XLBJDUtils.IsJGEJGB(InstitutionCombo.SelectedValue.Trim()))
                {
                    // The result dictionary is indexed by "TJ" and "LJ". StrToFloat with a 0
                    // default turns empty or unparsable text into 0.
                    Dictionary<string, string> dicTL = GetMetalPricesByDate(QuoteDate.Text, CategoryCombo.SelectedValue.Trim(), BaseQuoteCheck.Checked, InstitutionCombo.SelectedValue.Trim());
                    CopperPrice.Value = CMISproConvert.StrToFloat(dicTL["TJ"], 0);
                    AluminumPrice.Value = CMISproConvert.StrToFloat(dicTL["LJ"], 0);
                }
            }

            //20180402 复制时，增加报价类型默认设置
            string sRetStr = GetOption(100860000, "BJU051");
            if(sRetStr == "Y")
            {
                CategoryCombo.SelectedValue = GetOption(100860000, "BJU019");
            }
        }

        /// <summary>
        /// 进入编辑状态前，加载相关的附件信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns>返回真，允许进入编辑状态</returns>
        protected override bool Master_BeforeEditAction(object sender, EventArgs e)
        {
            // The attachments are loaded in mode "E" and made editable before the base check runs.
            // The method returns whatever the base returns, so a refused edit still leaves the
            // panel loaded.
            string sJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
            LoadFJXX(true, "E", txtBJDID.Text, AttachmentDiv, sJSLMList);
            setFJXXControlState(AttachmentDiv, true, txtBJDID.Text, true, "");

            if (!base.Master_BeforeEditAction(sender, e)) return false;
            return true;
        }

        protected override void OnNullRecorder()
        {
            // With no record, the attachment panel is loaded for whatever id is in the text box
            // and is set read-only. The fourth flag is false here, unlike the true passed by the
            // other callers.
            base.OnNullRecorder();

            string sJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));
            LoadFJXX(true, "", txtBJDID.Text, AttachmentDiv, sJSLMList);
            setFJXXControlState(AttachmentDiv, false, txtBJDID.Text, false, "");
        }

        protected override bool Grid_BeforeHeaderMenuClick(object sender, AjaxGridViewMenuClickEventArgs e)
        {
            // Exports the detail grid to Excel. It returns false on every path, including after a
            // successful export.
            if (!base.Grid_BeforeHeaderMenuClick(sender, e))
                return false;

            // Page index and page size are set to 0 before SetQuerySql builds the query, instead
            // of the pager values that InitQueryString uses.
            entity.DetailItems.curPageIndex = 0;
            entity.DetailItems.curPageSize = 0;

            // The same filter fields as in InitQueryString, plus the quote id, so the export
            // matches the grid's current filtering.
            entity.DetailItems.sXSSXFilter = txtXSSXFilter.Value;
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
            entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
            entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");
            entity.DetailItems.BJDID = txtBJDID.Text.Trim();

            entity.DetailItems.sXSYZJEFilter = SalesAmountBox.Text.Trim();

            TDatabase TD = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder TSelect = new SqlBuilder(TD);
            // The builder created on the line above is replaced by the one SetQuerySql returns.
            TSelect = entity.DetailItems.SetQuerySql();

            DataSet Ds = TD.OpenDataSet(TSelect);
            if (Ds.Tables.Count > 0)
            {
                // More rows than ExcelUtils.ExportRecords stops the export with a message.
                if (Ds.Tables[0].Rows.Count > ExcelUtils.ExportRecords)
                {
                    ShowMessage("记录数大于" + ExcelUtils.ExportRecords + "条，不允许导出！");
                    return false;
                }

                HiddenField txtCustomize = (HiddenField)CurMaster.FindControl("txtCustomize");

                string vkey = "";
                // txtCustomize holds JSON of the form {key: {"V": "<json list>"}}. The first
                // non-blank key is used, and its "V" value is parsed as a list of column entries.
                Dictionary<string, Dictionary<string, string>> vHeadDic = JavaScriptConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(txtCustomize.Value);
                foreach (string strKey in vHeadDic.Keys)
                {
                    if (!strKey.Trim().Equals(""))
                    {
                        vkey = strKey;
                        break;
                    }
                }
                List<Dictionary<string, string>> vMyHeadKList = JavaScriptConvert.DeserializeObject<List<Dictionary<string, string>>>(vHeadDic[vkey]["V"]);

                string SSelect = "";
                string STitle = "";
                string SColWidth = "";

                int i = 0;

                // Only entries with "V" = "Y" are exported. Their field ("F"), caption ("C") and
                // width ("W") go into three "#@#"-joined strings that are split again below, so
                // index i refers to the same column in all three arrays.
                for (i = 0; i < vMyHeadKList.Count; i++)
                {
                    if (vMyHeadKList[i]["V"].Equals("Y"))
                    {
                        if (SSelect.Equals(""))
                            SSelect = vMyHeadKList[i]["F"].Trim();
                        else
                            SSelect = SSelect + "#@#" + vMyHeadKList[i]["F"].Trim();

                        if (STitle.Equals(""))
                            STitle = vMyHeadKList[i]["C"].Trim();
                        else
                            STitle = STitle + "#@#" + vMyHeadKList[i]["C"].Trim();

                        if (SColWidth.Equals(""))
                            SColWidth = vMyHeadKList[i]["W"].Trim();
                        else
                            SColWidth = SColWidth + "#@#" + vMyHeadKList[i]["W"].Trim();
                    }
                }

                // Rows are sorted by XSSX and then XH, and ToTable keeps only the selected
                // columns, in the listed order.
                DataView DV = new DataView(Ds.Tables[0],
                                           "",
                                           "XLXSBJDMX_XSSX,XLXSBJDMX_XH",
                                           DataViewRowState.CurrentRows);
                string[] arrSelect = Regex.Split(SSelect, "#@#", RegexOptions.IgnoreCase);
                string[] arrTitle = Regex.Split(STitle, "#@#", RegexOptions.IgnoreCase);
                string[] arrColWidth = Regex.Split(SColWidth, "#@#", RegexOptions.IgnoreCase);

                DataTable dtExData = DV.ToTable("Sheet1", false, arrSelect);


                DataSet dsExData = new DataSet();
                dsExData.Tables.Add(dtExData);

                DataRow dtFoot = dtExData.NewRow();

                int iXLBZID = -1;
                int iXLYSID = -1;
                bool isYZBZMX = false;

                bool isBJSL = false;
                bool isBJJE = false;

                // Records the positions of the XLBZID and XLYSID columns and whether the quantity
                // and amount columns are exported.
                for (i = 0; i < arrSelect.Length; i++)
                {
                    if (arrSelect[i].Equals("XLXSBJDMX_XLBZID"))
                    {
                        iXLBZID = i;
                        isYZBZMX = true;
                    }
                    else if (arrSelect[i].Equals("XLXSBJDMX_XLYSID"))
                    {
                        iXLYSID = i;
                        isYZBZMX = true;
                    }


                    if (arrSelect[i].Equals("XLXSBJDMX_BJSL"))
                    {
                        isBJSL = true;
                    }
                    if (arrSelect[i].Equals("XLXSBJDMX_BJJE"))
                    {
                        isBJJE = true;
                    }

                }

                double dSumBJSL = 0;
                double dSumBJJE = 0;
                // The sums and the '|' trimming run only when XLBZID or XLYSID is among the
                // exported columns. Otherwise the footer sums stay 0.
                if (isYZBZMX)
                {
                    for (i = 0; i < dsExData.Tables[0].Rows.Count; i++)
                    {
                        if (isBJSL)
                        {
                            double dTempBJSL = CMISproConvert.StrToFloat(dsExData.Tables[0].Rows[i]["XLXSBJDMX_BJSL"].ToString().Trim());
                            dSumBJSL += dTempBJSL;
                        }
                        if (isBJJE)
                        {
                            double dTempBJJE = CMISproConvert.StrToFloat(dsExData.Tables[0].Rows[i]["XLXSBJDMX_BJJE"].ToString().Trim());
                            dSumBJJE += dTempBJJE;
                        }
                        if (iXLBZID > -1)
                        {
                            string xlbzid = dsExData.Tables[0].Rows[i][iXLBZID].ToString().Trim();
                            // Keeps the text after the first '|'. For example, "7|Black" becomes
                            // "Black", while "7|" is left as it is because nothing follows the
                            // bar.
                            if (xlbzid.Contains("|"))
                            {
                                if (xlbzid.Substring(xlbzid.IndexOf("|")) != "|")
                                    dsExData.Tables[0].Rows[i][iXLBZID] = xlbzid.Substring(xlbzid.IndexOf("|") + 1);
                            }
                        }
                        if (iXLYSID > -1)
                        {
                            string xlysid = dsExData.Tables[0].Rows[i][iXLYSID].ToString().Trim();
                            if (xlysid.Contains("|"))
                            {
                                if (xlysid.Substring(xlysid.IndexOf("|")) != "|")
                                    dsExData.Tables[0].Rows[i][iXLYSID] = xlysid.Substring(xlysid.IndexOf("|") + 1);
                            }
                        }
                    }
                }
                if (isBJSL)
                {
                    dtFoot["XLXSBJDMX_BJSL"] = (dSumBJSL).ToString().Trim();
                }
                if (isBJJE)
                {
                    dtFoot["XLXSBJDMX_BJJE"] = (dSumBJJE).ToString().Trim();
                }

                // The footer row with the totals is appended only when a sum column is exported
                // and the row count is below the export limit.
                if ((isBJSL || isBJJE) && Ds.Tables[0].Rows.Count < ExcelUtils.ExportRecords)
                {
                    dsExData.Tables[0].Rows.Add(dtFoot);
                }

                NpoiSheetData sheetStyle = new NpoiSheetData();
                sheetStyle.ColumnStyle = new Dictionary<string, NpoiColumnStyle>();
                sheetStyle.ColumnType = new Dictionary<string, N_MISPRO.Data.NpoiColumnType>();

                for (i = 0; i < dsExData.Tables[0].Columns.Count; i++)
                {
                    // Captions come from the customized titles. Each column index becomes an Excel
                    // column reference such as A or B, which keys its style.
                    dsExData.Tables[0].Columns[i].Caption = arrTitle[i];

                    string RefColNo = TExcelData.ColIndexToReference(i);
                    string ColCaption = dsExData.Tables[0].Columns[i].ColumnName;

                    gtAjaxGridViewColumn curGridViewColumn = QuoteDetailGrid.FindColumnByFieldName(ColCaption);
                    NpoiColumnStyle colstyle = new NpoiColumnStyle();

                    // Numeric grid columns are typed Decimal and formatted with the grid's decimal
                    // places. For example, 2 places gives "#,##0.00;-#,##0.00;#", whose third
                    // section shows zero as empty.
                    if (curGridViewColumn.EditType == TEditType.NumberBox)
                    {
                        sheetStyle.ColumnType.Add(RefColNo, N_MISPRO.Data.NpoiColumnType.Decimal);
                        if (curGridViewColumn.NumberDecimalPlace == 0)
                        { colstyle.DataFormat = "#,##0;-#,##0;#"; }
                        else
                        {
                            string divDecimal = "0";
                            divDecimal = divDecimal.PadLeft(curGridViewColumn.NumberDecimalPlace, '0');
                            colstyle.DataFormat = string.Format("#,##0.{0};-#,##0.{0};#", divDecimal);
                        }
                        // The width uses the customized value and falls back to the grid column's
                        // width when that value cannot be parsed.
                        colstyle.ColWidth = CMISproConvert.StrToFloat(arrColWidth[i], (double)curGridViewColumn.Width.Value);
                        sheetStyle.ColumnStyle.Add(RefColNo, colstyle);
                    }
                    else
                    {
                        colstyle.ColWidth = CMISproConvert.StrToFloat(arrColWidth[i], (double)curGridViewColumn.Width.Value);
                        sheetStyle.ColumnStyle.Add(RefColNo, colstyle);
                    }
                }

                // Characters that Windows forbids in file names are replaced with '-' in the
                // download name. The temp file gets the user id and a new GUID as a prefix so that
                // names stay unique.
                string mPath = "线缆销售报价单 " + txtBJDID.Text.Trim().Replace("/", "-").Replace("\\", "-").Replace(":", "-").Replace("?", "-").Replace("*", "-").Replace("\"", "-").Replace("|", "-");
                string pName = CurSession.UserId.Trim() + Guid.NewGuid().ToString();
                string mFileName = FileService.CombineTempPath(pName + mPath + ".xls");
                //Excel文件名
                string mExMessage = "";

                TExcelData.CreateExcel_NPOI(mFileName, dsExData, true, (NpoiCellData)null, sheetStyle, ref mExMessage);
                if (mExMessage.Equals(""))
                {
                    FileInfo fi = new FileInfo(mFileName);
                    // The download runs through a hidden zero-size iframe that points at the
                    // temp-file handler. A creation error is shown as a message instead.
                    string vURL = Page.ResolveClientUrl("~") + "/N_MODEL/Dialog/TempFileDownload.ashx?TempFileName=" + fi.Name + "&FileName=" + mPath + fi.Extension;
                    //Excel下载地址

                    string vScript = "var JLDCDiv = document.createElement('div');JLDCDiv.style.width=0;JLDCDiv.style.height=0;JLDCDiv.id = 'DivifrDownLoad'; var ele=document.documentElement||document.body;ele.appendChild(JLDCDiv);var iJLDCfrm = document.createElement('iframe');iJLDCfrm.id = 'iJLDCfrmDownLoad';iJLDCfrm.src = '" + vURL + "';iJLDCfrm.style.width = 0;iJLDCfrm.style.height = 0; JLDCDiv.appendChild(iJLDCfrm);";
                    //Excel下载启动脚本
                    AjaxRunScript("JLDC_EX", vScript);
                }
                else
                {
                    ShowMessage(mExMessage);
                }
            }

            return false;
        }

        protected override void Grid_OnHeaderMenuClick(object sender, AjaxGridViewMenuClickEventArgs e)
        {
            // Adds nothing to the base handling.
            base.Grid_OnHeaderMenuClick(sender, e);
        }

        protected override void InitQueryString()
        {
            // On the first load, the quote id comes from the workflow record when both WFID and
            // WFINST are given. Otherwise it comes from XLXSBJD_BJDID, or is empty. On postbacks
            // it comes from the id text box.
            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(PageParam.GetRTrimString("WFID")) && !string.IsNullOrEmpty(PageParam.GetRTrimString("WFINST")))
                {
                    TDatabase db = TContextDatabases.GetDatabase("DBERP");
                    SqlBuilder Sql = new SqlBuilder(db);
                    Sql.Add("select XLXSBJD_BJDID from XLXSBJD where XLXSBJD_WFID=:XLXSBJD_WFID and XLXSBJD_WFINST=:XLXSBJD_WFINST");
                    Sql.ParamByName("XLXSBJD_WFID").Value = PageParam.GetRTrimString("WFID");
                    Sql.ParamByName("XLXSBJD_WFINST").Value = PageParam.GetRTrimString("WFINST");
                    System.Data.DataSet Ds = db.OpenDataSet(Sql);
                    // If no quote carries that WFID/WFINST pair, entity.BJDID keeps its previous
                    // value.
                    if (Ds.Tables[0].Rows.Count > 0)
                    {
                        entity.BJDID = Ds.Tables[0].Rows[0][0].ToString().Trim();
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(PageParam.GetRTrimString("XLXSBJD_BJDID")))
                    {
                        entity.BJDID = "";
                    }
                    else
                    {
                        entity.BJDID = PageParam.GetRTrimString("XLXSBJD_BJDID");
                    }
                }
            }
            else
            {
                entity.BJDID = txtBJDID.Text.Trim();
            }

            // The pager and filter values are pushed into the detail query except on the first
            // call after ReportRecordSetAdd. The tag is then reset to "N", so the skip happens
            // only once.
            if (sReportTag.Equals("N"))
            {
                entity.DetailItems.curPageIndex = pgBar.CurrentPageIndex;
                entity.DetailItems.curPageSize = pgBar.PageSize;

                entity.DetailItems.sXSSXFilter = txtXSSXFilter.Value;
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
                entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
                entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");
                entity.DetailItems.sXSYZJEFilter = SalesAmountBox.Text.Trim();
            }
            sReportTag = "N";

            base.InitQueryString();
        }
        protected override void ReportRecordSetAdd()
        {
            base.ReportRecordSetAdd();
            // The tag is set after the base call, so the next InitQueryString does not copy the
            // pager and filters again.
            sReportTag = "Y";
        }
    }
}
