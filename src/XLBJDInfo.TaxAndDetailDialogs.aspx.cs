/*
 * Event handlers and one helper for the sales quote page: re-pricing the quote after the
 * tax-inclusive flag changes, opening the detail, approval, material-price and price-book dialogs,
 * and refreshing the detail grid and combo boxes. Nearly every handler starts by loading the
 * category settings object from XLBJDUtils.GetBJFLXX for the selected category, then reads the
 * page's quote id, dates and combo selections. Dialog handlers pack these values into TPageParams
 * or "key=value" string arrays and hand the dialog the client id of a refresh button on this page.
 * Database work goes through the "DBERP" connection with SqlBuilder named parameters or
 * quote-escaped inline SQL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using System.Collections.Generic;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO;
using BraraRia.N_MISPRO.Data;
using BraraRia.N_MISPRO.Utility;
using BraraRia.N_MODEL.Page;
using BraraRia.N_MODEL.Model;
using BraraRia.N_MODEL;
using BraraRia.N_WORKFLOW;
using BraraRia.N_PUBLIC;

namespace BraraRia.SalesQuote
{
    public partial class XLBJDInfo : BDOBillBase
    {
        /// <summary>
        /// 根据价格和含税标志修改价格信息
        /// </summary>
        /// <param name="bJZBJHS">是否价格包含税金</param>
        /// <param name="NeedUpdateHSBZ">是否需要修改含税表头标志</param>
        private void UpdateByJZBJHS(bool bJZBJHS, bool NeedUpdateHSBZ)
        {
            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            // Either material id may be empty. Each empty id skips its own lookup and its own
            // column update further down.
            string strTBJCLID = xBJFLXX.SubstituteMaterialId;
            string strLBJCLID = xBJFLXX.LinkedMaterialId;
            string strHSBZ = bJZBJHS ? "Y" : "N";
            string strError = "";
            try
            {
                db.BeginTrans();
                if (NeedUpdateHSBZ)
                {
                    // The flag is stored inverted relative to bJZBJHS. The checkbox updated below
                    // then drives which price column, tax-inclusive or tax-exclusive, is read from
                    // the saved rows.
                    strHSBZ = bJZBJHS ? "N" : "Y";

                    sql.Clear();
                    sql.Add("update XLXSBJD set XLXSBJD_JZBJHS=:pHSBZ where XLXSBJD_BJDID=:pBJDID ");
                    sql.ParamByName("pHSBZ").Value = strHSBZ;
                    sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                    db.ExecSQL(sql);

                    BaseQuoteCheck.Checked = strHSBZ.Equals("Y");
                }

                // If neither category material id is set, the prices are left as they are, but the
                // amount recalculation after this block still runs.
                if (!strTBJCLID.Equals("") || !strLBJCLID.Equals(""))
                {
                    sql.Clear();
                    sql.Add("select XLXSBJDCLHQ_BJCLID,XLXSBJDCLHQ_HSJG,XLXSBJDCLHQ_WSJG ");
                    sql.Add("  from XLXSBJDCLHQ");
                    sql.Add(" where XLXSBJDCLHQ_BJDID=:pBJDID");
                    sql.Add(" and (XLXSBJDCLHQ_BJCLID=:pTJBJCLID or XLXSBJDCLHQ_BJCLID=:pLJBJCLID)");
                    sql.Add(" order by XLXSBJDCLHQ_BJCLID");
                    sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                    sql.ParamByName("pTJBJCLID").Value = strTBJCLID;
                    sql.ParamByName("pLJBJCLID").Value = strLBJCLID;

                    DataSet ds = db.OpenDataSet(sql);
                    // Saved material-fetch rows for this quote take priority. Only when none exist
                    // are the prices taken from GetMetalPricesByDate for the quote date, category,
                    // tax mode and price book.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // The id check for the first material comes first, so if both category
                            // ids are equal, every matching row sets CopperPrice and
                            // AluminumPrice stays unchanged.
                            if (ds.Tables[0].Rows[i]["XLXSBJDCLHQ_BJCLID"].ToString().Trim().Equals(strTBJCLID))
                            {
                                if (BaseQuoteCheck.Checked)
                                {
                                    CopperPrice.Value = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDCLHQ_HSJG"].ToString(), 0);
                                }
                                else
                                {
                                    CopperPrice.Value = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDCLHQ_WSJG"].ToString(), 0);
                                }
                            }
                            else if (ds.Tables[0].Rows[i]["XLXSBJDCLHQ_BJCLID"].ToString().Trim().Equals(strLBJCLID))
                            {
                                if (BaseQuoteCheck.Checked)
                                {
                                    AluminumPrice.Value = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDCLHQ_HSJG"].ToString(), 0);
                                }
                                else
                                {
                                    AluminumPrice.Value = CMISproConvert.StrToFloat(ds.Tables[0].Rows[i]["XLXSBJDCLHQ_WSJG"].ToString(), 0);
                                }
                            }
                        }
                    }
                    else
                    {
                        Dictionary<string, string> dic = GetMetalPricesByDate(QuoteDate.Text, CategoryCombo.SelectedValue.Trim(), BaseQuoteCheck.Checked, InstitutionCombo.SelectedValue.Trim());

                        // The dictionary must contain the "TJ" and "LJ" keys. A missing key
                        // throws, and the catch below rolls back the transaction.
                        CopperPrice.Value = CMISproConvert.StrToFloat(dic["TJ"], 0);
                        AluminumPrice.Value = CMISproConvert.StrToFloat(dic["LJ"], 0);
                    }

                    // Each price column is written back from the control value only when its
                    // material id is configured, so the header holds whatever price was just
                    // loaded.
                    if (!strTBJCLID.Equals(""))
                    {
                        sql.Clear();
                        sql.Add("update XLXSBJD set XLXSBJD_TJ = :pTJ where 1=1 and XLXSBJD_BJDID=:pBJDID ");
                        sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                        sql.ParamByName("pTJ").Value = CopperPrice.Value;
                        db.ExecSQL(sql);
                    }

                    if (!strLBJCLID.Equals(""))
                    {
                        sql.Clear();
                        sql.Add("update XLXSBJD set XLXSBJD_LJ = :pLJ where 1=1 and XLXSBJD_BJDID=:pBJDID ");
                        sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                        sql.ParamByName("pLJ").Value = AluminumPrice.Value;
                        db.ExecSQL(sql);
                    }
                }
               
                //根据含税标志修改金额
                XLBJDCalcUtils.CalcAfterHSBZChange(db,sql, txtBJDID.Text.Trim(), 1, 
                     GetOption(100860000, "BJU002"), GetOption(100860000, "BJU003"), GetOption(100860000, "BJU018"),
                    CurSession.UserId, CurSession.UserName,ref strError);

                // The commit comes before btnOnlyRefresh_Click, so the page reloads committed
                // data. Any exception skips the refresh entirely.
                db.CommitTrans();
                btnOnlyRefresh_Click(null, null);
            }
            catch (Exception e)
            {
                // strError is filled through the ref argument of CalcAfterHSBZChange, so a failure
                // there shows its own text ahead of the exception message.
                ShowMessage(strError+" "+e.Message);
                db.RollbackTrans();
            }
        }

        /// <summary>
        /// Opens XLBJD_MXOper.aspx with the full context it needs: quote header values, factor
        /// lists and category display switches. btnRefreshOper is passed as the button to use for
        /// refreshing afterwards.
        /// </summary>
        protected void btnMXOper_Click( object sender, EventArgs e )
        {
            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            string strHidJSLMList = XLBJDUtils.GetHidJSLMList(CategoryCombo.SelectedValue.Trim(), IsXjyFlag.Value.Equals("Y"), IsSjyFlag.Value.Equals("Y"), IsHjyFlag.Value.Equals("Y"));

            TPageParams pp = new TPageParams();
            pp.UrlPath = "XLBJD_MXOper.aspx";
            pp.AddString("BJRQ", QuoteDate.Text);
            pp.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
            pp.AddString("BJDID", txtBJDID.Text.Trim());
            pp.AddString("JGBID", InstitutionCombo.SelectedValue.Trim());
            pp.AddString("JGCIDS", ClassIdList.Text.Trim());
            // The price-file id is derived from the quote date by XLBJDUtils.GetJGFID rather than
            // read from a control.
            string strJGFID = XLBJDUtils.GetJGFID(QuoteDate.Text.Trim());
            pp.AddString("JGFID", strJGFID);
            pp.AddString("BJLY", txtBJLY.Text.Trim());
            pp.AddString("JSBLFS", SettlementMethod.Text.Trim());
            pp.AddString("XSQYID", SalesAreaCombo.SelectedValue.Trim());
            pp.AddString("SQRID", txtSQRID.Value.Trim());
            pp.AddString("HSBZ", BaseQuoteCheck.Checked ? "Y" : "N");

            // The factor boxes are filled from the category only while BjdFactorBox is empty. Once
            // filled, later clicks reuse the page values, including any the page changed, instead
            // of reloading them.
            if (BjdFactorBox.Text.Trim().Equals(""))
            {
                Dictionary<string, string> dT = XLBJDUtils.GetBJDYZ(CategoryCombo.SelectedValue.Trim());
                BjdFactorBox.Text = dT["BJDYZ"];
                txtTJYSList.Text = dT["TJYSList"];
                txtYZWPIDList.Text = dT["YZWPIDList"];
                txtReadOnlyYZ.Text = dT["ReadOnlyYZ"];
                txtZDWPIDList.Text = dT["ZDWPIDList"];
                ApprovalFactorIdBox.Text = dT["PFYZ"];
                BomFactorBox.Text = dT["BTYZ"];
                SalesAmountBox.Text = dT["XSJEYZ"];

                AdjustPriceBox.Text = xBJFLXX.InvestPriceBookQuote;
                AdjustBjdPathBox.Text = xBJFLXX.InvestQuoteAcquirePath;
            }
            pp.AddString("XSBJDHQLJ", xBJFLXX.HasQuoteAcquirePath() ? "Y" : "N");
            pp.AddString("XSLJ", xBJFLXX.HasAccessory() ? "Y" : "N");
            pp.AddString("XSJJ", xBJFLXX.XSJGBJJChecked() ? "Y" : "N");
            pp.AddString("XSJCL", xBJFLXX.HasBaseMaterial() ? "Y" : "N");
            pp.AddString("XSLJJCL", xBJFLXX.HasAccessoryMaterial() ? "Y" : "N");
            pp.AddString("XSJSJ", xBJFLXX.HasCalcFormula() ? "Y" : "N");
            pp.AddString("JCLLX", xBJFLXX.QuoteBaseMaterialType);
            pp.AddString("LJJCLLX", xBJFLXX.AccessoryMaterialType);
            pp.AddString("XSTZJG", xBJFLXX.ShowInvestProductQuote);
            pp.AddString("XSTZZDXJ", xBJFLXX.ShowInvestMinSub);
            pp.AddString("XSTZJE", xBJFLXX.ShowInvestQuoteAmount);
            pp.AddString("BJDHQLY", xBJFLXX.QuoteAcquireSource);
            pp.AddString("XSZDXJ", xBJFLXX.ShowMinSub);
            pp.AddString("ZDXJJCLLX", xBJFLXX.MinSubMaterialType);
            // NeedUpdBJDHQCLCB is added only when the category fetches invest materials and the
            // quote already has at least one material-fetch row. Otherwise the parameter is
            // absent, not "N".
            if (xBJFLXX.InvestMaterialFetch.Equals("Y"))
            {
                // The quote id is placed directly in the SQL text, so single quotes are doubled
                // first.
                if (CMISproDataBase.ExistsRecord("DBERP", string.Format("select top 1 XLXSBJDCLHQ_BJCLID from XLXSBJDCLHQ where XLXSBJDCLHQ_BJDID='{0}'", txtBJDID.Text.Trim().Replace("'", "''"))))
                    pp.AddString("NeedUpdBJDHQCLCB", "Y");
            }
            pp.AddString("BJDYZ", BjdFactorBox.Text);
            pp.AddString("BTYZ", BomFactorBox.Text.Trim());
            pp.AddString("PJLX", BillTypeComboBox.SelectedValue.Trim());
            pp.AddString("FKQXNR", PaymentTermCombo.SelectedValue.Trim());
            pp.AddString("SYDWID", SalesUnitComboBox.SelectedValue.Trim());
            pp.AddString("TJYSList", txtTJYSList.Text);
            pp.AddString("YZWPIDList", txtYZWPIDList.Text);
            pp.AddString("ReadOnlyYZ", txtReadOnlyYZ.Text);
            pp.AddString("WPID",txtWPID.Value);
            pp.AddString("TBJCLID", xBJFLXX.SubstituteMaterialId);
            pp.AddString("LBJCLID", xBJFLXX.LinkedMaterialId);
            pp.AddString("TJ", CopperPrice.Value.ToString());
            pp.AddString("LJ", AluminumPrice.Value.ToString());
            pp.AddString("XSJGBBJJCE", xBJFLXX.XSJGBBJJCEChecked() ? "Y" : "N");
            pp.AddString("CPBJMRXSWS", xBJFLXX.ProductQuoteDecimals);
            pp.AddString("JGBIDS", txtJGBIDS.Text.Trim());
            pp.AddString("JGBTJYS", PriceRuleText.Text.Trim());
            pp.AddString("TZJGBBJ", AdjustPriceBox.Text.Trim());
            pp.AddString("TZBJDHQLJ", AdjustBjdPathBox.Text.Trim());
            pp.AddString("TZBJ", xBJFLXX.InvestQuote);
            pp.AddString("CPBJZDWPID", xBJFLXX.ProductQuoteMaxUnitId);
            pp.AddString("JGBBJBM", xBJFLXX.PriceBookQuoteCode);
            pp.AddString("BJDHQLJBM", xBJFLXX.QuoteAcquirePathCode);
            pp.AddString("BJBM", xBJFLXX.QuoteCode);
            pp.AddString("JLRBJCP", xBJFLXX.EnterQuoteProduct);
            pp.AddString("HidJSLMList", strHidJSLMList);
            pp.AddString("XHGGYMHJS", xBJFLXX.SpecModelSumCalc);
            pp.AddString("PFYZ", ApprovalFactorIdBox.Text.Trim());
            pp.AddString("JMBGSYZID", xBJFLXX.SimplifiedReportUserId);
            pp.AddString("XSYXJ", xBJFLXX.ShowIsOrdinal);
            pp.AddString("XSYZ", xBJFLXX.ShowVerify);
            pp.AddString("XSYSCP", xBJFLXX.ShowCompleteProduct);
            pp.AddString("XSBH", xBJFLXX.ShowSeparator);
            pp.AddString("XSCPBJXJ", xBJFLXX.ShowProductQuoteDetail);
            pp.AddString("BJLJJCLLX", xBJFLXX.QuoteAccessoryMaterialType);
            pp.AddString("XSBJLJJCL", xBJFLXX.HasQuoteAccessoryMaterial() ? "Y" : "N");
            pp.AddString("JYF", xBJFLXX.ProcessingFee);
            pp.AddString("YSJDID", BudgetNodeCombo.SelectedValue.Trim());
            pp.AddString("GYSID", SupplierCombo.SelectedValue.Trim());
            pp.AddString("YFWLID", xBJFLXX.OutsourcedItemId);
            pp.AddString("BJHYF", xBJFLXX.QuoteShippingFee);
            // btnRefreshOper's client id accompanies the parameters.
            OpenDialogClickBtn(pp, btnRefreshOper.ClientID);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected void btnRefreshOper_Click(object sender, EventArgs e)
        {
            // Reloads the current page of detail rows using the pager position and every grid
            // filter, then reloads the header, control states and dependent lists.
            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            entity.BJDID = txtBJDID.Text.Trim();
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
            // These two filters come from the page's own request parameters, not from controls, so
            // they stay fixed for the life of the page.
            entity.DetailItems.sBZBJDIDFilter = PageParam.GetRTrimString("BZBJDID");
            entity.DetailItems.sCPCFXLBZ = PageParam.GetRTrimString("CPCFXLBZ");
            entity.DetailItems.BJDID = txtBJDID.Text.Trim();
            entity.DetailItems.sXSYZJEFilter = SalesAmountBox.Text.Trim();
            entity.DetailItems.Query();
            QuoteDetailGrid.DataSource = entity.DetailItems.Entites;
            QuoteDetailGrid.DataBind();
            // After rebinding, the grid's save flag is reset to None so the reloaded rows are not
            // left marked for saving.
            QuoteDetailGrid.SaveDataInfo.SaveDataFlag = DSaveDataFlag.None;
            // Quote entry and material cost actions need at least one detail row on the current
            // page.
            if (QuoteDetailGrid.RowCount > 0)
            {
                btnQuoteEntry.Enabled = true;
                btnMaterialCost.Enabled = true;
            }
            else
            {
                btnQuoteEntry.Enabled = false;
                btnMaterialCost.Enabled = false;
            }

            LoadRecord();
            RefreshForm();
            SetControlState();

            // The bill type combo is rebuilt with only the currently selected type. A disabled
            // type keeps its name with a "(停用)" suffix.
            TComboBox.SetComboBox("DBERP", BillTypeComboBox, string.Format("select SFPJ_PJLX,case isnull(SFPJ_TYBZ,' ') when 'Y' then rtrim(SFPJ_PJMC)||'(停用)' else SFPJ_PJMC end as Name from SFPJ where SFPJ_PJLX='{0}'", BillTypeComboBox.SelectedValue.Trim().Replace("'", "''")), true);

            MenuAreaUpdate();
            FormAreaUpdate();

            InsertMaterialListItems(txtBJDID.Text.Trim(), InstitutionCombo.SelectedValue.Trim(), ClassIdList.Text.Trim(), CurSession);
            // Material list rows are inserted first, so the cost and factor step that follows
            // works against the quote's current material list, in view state.
            InsertCLCBandJJYZ(TControlState.View, txtBJDID.Text.Trim(), InstitutionCombo.SelectedValue.Trim(), CurSession.UserId, CurSession.UserName, GetOption(100860000, "BJU003"), BaseQuoteCheck.Checked);

            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);

            // Runs last, after every reload above, so the quantity-factor check or auto analysis
            // sees the refreshed data.
            ShowBJSLYZZCheckOrZDFX(db, sql, txtBJDID.Text.Trim(), CategoryCombo.SelectedValue.Trim(), GetOption(100860000, "BJU003"), xBJFLXX.SystemProductQuoteCheck);
        }

        /// <summary>
        /// Opens the approval dialog for the selected detail row only when the row is
        /// length-measured, has a non-zero quote quantity and the approval factor id resolves to a
        /// rule. Each failed condition returns without any message.
        /// </summary>
        protected void btnPFZP_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            Dictionary<String, Double> dicLenJLDWTD = XLBJDUtils.GetLenJLDWTD();

            // The unit is upper-cased before comparison. For example, "km" becomes "KM" and
            // passes. Units outside M, KM, 米, 千米 and the keys of GetLenJLDWTD stop here.
            String strJLDW = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JLDW", QuoteDetailGrid._SelectedIndex).ToUpper();
            Double dBJSL = CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", QuoteDetailGrid._SelectedIndex));

            if (!strJLDW.Equals("M") && !strJLDW.Equals("KM") && !strJLDW.Equals("米") && !strJLDW.Equals("千米") && !dicLenJLDWTD.ContainsKey(strJLDW))
            {
                return;
            }

            // A quantity that fails to parse and converts to 0 is treated the same as a real zero.
            if (dBJSL.Equals(0))
            {
                return;
            }

            AdjustmentRuleInfo xTZYZXX = XLBJDUtils.GetYZXXByYZID(ApprovalFactorIdBox.Text.Trim());
            if (string.IsNullOrEmpty(xTZYZXX.RuleId))
            {
                return;
            }

            String strYZMC = xTZYZXX.RuleName.Trim();
            TPageParams pp = new TPageParams();
            pp.UrlPath = "BJPF_ZPList.aspx";
            pp.AddString("XLXSBJDMX_BJDID", txtBJDID.Text.Trim());
            pp.AddString("XLXSBJDMX_XH", QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid._SelectedIndex));
            pp.AddString("YZID", ApprovalFactorIdBox.Text.Trim());
            pp.AddString("YZMC", strYZMC);
            pp.AddString("BJFLID", CategoryCombo.SelectedValue.Trim());
            pp.AddString("XTCPBJYZ", xBJFLXX.SystemProductQuoteCheck);
            pp.AddString("CPQYYF", CheckMaterialCategoryByPayment(txtBJDID.Text.Trim(), QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid._SelectedIndex)));
            // The dialog's ENABLED flag mirrors whether the total-amount label is enabled on this
            // page.
            if (lblZJE.Enabled) pp.AddString("ENABLED","Y"); else pp.AddString("ENABLED","N");
            OpenFuncModuleDialog(100860080, pp, RefreshCostButton.ClientID);
        }

        /// <summary>
        /// Uses the same unit and quantity checks as btnPFZP_Click and opens the same dialog page.
        /// It skips the rule lookup and passes YZID and YZMC as empty values.
        /// </summary>
        protected void btnPFJE_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            Dictionary<String, Double> dicLenJLDWTD = XLBJDUtils.GetLenJLDWTD();

            String strJLDW = QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_JLDW", QuoteDetailGrid._SelectedIndex).ToUpper();
            Double dBJSL = CMISproConvert.StrToFloat(QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_BJSL", QuoteDetailGrid._SelectedIndex));

            if (!strJLDW.Equals("M") && !strJLDW.Equals("KM") && !strJLDW.Equals("米") && !strJLDW.Equals("千米") && !dicLenJLDWTD.ContainsKey(strJLDW))
            {
                return;
            }

            if (dBJSL.Equals(0))
            {
                return;
            }

            OpenFuncModuleDialogPageRefresh(100860080, "BJPF_ZPList.aspx", RefreshCostButton.ClientID, 
                new string[] { "XLXSBJDMX_BJDID=" + txtBJDID.Text.Trim(),
                "XLXSBJDMX_XH=" + QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid._SelectedIndex),
                "YZID=", "YZMC=",
                    "BJFLID=" + CategoryCombo.SelectedValue.Trim(), "XTCPBJYZ=" + xBJFLXX.SystemProductQuoteCheck, "CPQYYF=" + CheckMaterialCategoryByPayment(txtBJDID.Text.Trim(), QuoteDetailGrid.GetValueByFieldName("XLXSBJDMX_XH", QuoteDetailGrid._SelectedIndex)), "ENABLED=" + (lblZJE.Enabled?"Y":"N") });
        }

        /// <summary>
        /// Turning off AutoShowAttachments first means the ShowFJXX setting from this toggle is not
        /// overridden by automatic display.
        /// </summary>
        protected void btnShowFJXX_Click(object sender, EventArgs e)
        {
            AutoShowAttachments = false;

            // Flips the attachment panel between shown and hidden on each click.
            if (ShowFJXX == true) ShowFJXX = false;
            else ShowFJXX = true;
        }

        /// <summary>
        /// Copies a stored description text into the remark or payment-note box, chosen by the
        /// field code in FieldCodeHidden and the description id in txtSMID. An empty field code
        /// does nothing.
        /// </summary>
        protected void btnCODECLASS_Click(object sender, EventArgs e)
        {
            if (!FieldCodeHidden.Value.Equals(""))
            {
                TDatabase db = TContextDatabases.GetDatabase("DBERP");
                SqlBuilder sql = new SqlBuilder(db);

                sql.Add("select XLXSBJSM_ZDM,XLXSBJSM_SMID,XLXSBJSM_SMNR  ");
                sql.Add("   from XLXSBJSM ");
                sql.Add("   where 1=1 and XLXSBJSM_ZDM = :pXLXSBJSM_ZDM and XLXSBJSM_SMID = :pXLXSBJSM_SMID ");

                sql.ParamByName("pXLXSBJSM_ZDM").Value = FieldCodeHidden.Value.Trim();
                sql.ParamByName("pXLXSBJSM_SMID").Value = txtSMID.Value.Trim();

                DataSet ds = db.OpenDataSet(sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Only the "BZ" and "FKSM" codes have target boxes. Any other code that finds
                    // a row still refreshes the form area without changing text.
                    if (FieldCodeHidden.Value.Equals("BZ"))
                    {
                        txtBZ.Text = ds.Tables[0].Rows[0]["XLXSBJSM_SMNR"].ToString().Trim();
                    }
                    else if (FieldCodeHidden.Value.Equals("FKSM"))
                    {
                        txtFKSM.Text = ds.Tables[0].Rows[0]["XLXSBJSM_SMNR"].ToString().Trim();
                    }

                    FormAreaUpdate();
                }
            }
        }

        protected void btnRefreshYZZCheck_Click(object sender, EventArgs e)
        {
            // The page is refreshed before the checks, so both checks read current data.
            btnOnlyRefresh_Click(null, null);

            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());
            // A check setting of "N" turns off the duplicate-product comparison. Any other value,
            // including an empty one, runs it.
            if (!xBJFLXX.SystemProductQuoteCheck.Trim().Equals("N"))
            {
                String strV_BJDID = txtBJDID.Text.Trim();
                String strV_CPXH = "";
                XLBJD_BDOBill.JudgeDifBJCP(strV_BJDID, GetOption(100860000, "BJU003"), ref strV_CPXH, xBJFLXX.SystemProductQuoteCheck.Trim());

                if (!strV_CPXH.Equals(""))
                {
                    // JudgeDifBJCP returns the display numbers through strV_CPXH. The message uses
                    // the category's QuoteCode as the field name, or "报价" when that code is empty.
                    strV_CPXH = "显示序号为【" + strV_CPXH + "】的相同报价产品的" + (xBJFLXX.QuoteCode.Equals("") ? "报价" : xBJFLXX.QuoteCode) + "不同！";
                    ShowMessage(strV_CPXH);
                }
            }

            QuoteSettings xXLXSBJPZXX = XLBJDUtils.GetQuoteConfigByMdId(ZDFXPZHelper.ZDFX_MDID);
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            // Automatic analysis runs only when the configuration enables it and the quote has no
            // confirmer recorded. Both blank and NULL values pass the isnull comparison with ' '.
            if (xXLXSBJPZXX.AutoFieldDictionary == "Y")
            {
                sql.Clear();
                sql.Add("select XLXSBJD_ZDQRRGH from XLXSBJD where XLXSBJD_BJDID = :pBJDID and isnull(XLXSBJD_ZDQRRGH,' ') = ' ' ");
                sql.ParamByName("pBJDID").Value = txtBJDID.Text.Trim();
                DataSet ds = db.OpenDataSet(sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    btnZDFX_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Payment terms are limited to non-blank entries whose factor is a 'BJD' adjustment factor
        /// of the same price book and is also assigned to the selected category. The category value
        /// is quote-escaped because it is inlined.
        /// </summary>
        protected void btnRefreshFKQXTJB_Click(object sender, EventArgs e)
        {
            TComboBox.SetComboBox("DBERP", PaymentTermCombo, " select XLXSBJDYZZ8_FKQXNR as ID,XLXSBJDYZZ8_FKQXNR as NAME from XLXSBJDYZZ8 where XLXSBJDYZZ8_FKQXNR<>' '  and exists ( select 1 from XLXSTZYZ where XLXSBJDYZZ8_JGBID = XLXSTZYZ_JGBID and XLXSTZYZ_YZID = XLXSBJDYZZ8_YZID and XLXSTZYZ_MXBH ='BJD'  and exists ( select 1 from XLXSBJFLYZ where XLXSBJFLYZ_BJFLID = '" + CategoryCombo.SelectedValue.Trim().Replace("'", "''") + "' and XLXSBJFLYZ_YZID = XLXSTZYZ_YZID )) order by ID", true);
            FormAreaUpdate();
        }

        /// <summary>
        /// Opens the copper/aluminium price dialog with the current prices, tax mode and category
        /// material settings. RefreshCostButton and txtNEWBJDID are passed as client ids so the
        /// dialog can address these controls on this page.
        /// </summary>
        protected void lblTJ_Click(object sender, EventArgs e)
        {
            PricingCategoryInfo xBJFLXX = XLBJDUtils.GetBJFLXX(CategoryCombo.SelectedValue.Trim());

            OpenDialogPage("XLBJD_TLJInfo.aspx", new string[] { "BJDID=" + txtBJDID.Text.Trim(),
                    "BJFLID=" + CategoryCombo.SelectedValue.Trim(),
                    "HSBZ=" + (BaseQuoteCheck.Checked ? "Y" : "N"),
                    "TBJCLID=" + xBJFLXX.SubstituteMaterialId,
                    "LBJCLID=" + xBJFLXX.LinkedMaterialId,
                    "TJ=" + CopperPrice.Value.ToString(),
                    "LJ=" + AluminumPrice.Value.ToString(),
                    "JGBID="+InstitutionCombo.SelectedValue.Trim(),
                    "JGBTJYS=" + PriceRuleText.Text.Trim(),"MXBH="+xBJFLXX.DetailCode,"JGBIDS="+txtJGBIDS.Text.Trim(),"JSBLFS="+SettlementMethod.Text.Trim(),
                    "JCLLX="+xBJFLXX.QuoteBaseMaterialType,"LJJCLLX="+xBJFLXX.AccessoryMaterialType,
                    "BJLJJCLLX="+xBJFLXX.QuoteAccessoryMaterialType,
                    "CPBJMRXSWS="+xBJFLXX.ProductQuoteDecimals, "GYSID="+SupplierCombo.SelectedValue.Trim(),"ZDXJJCLLX="+xBJFLXX.MinSubMaterialType,
                    "YFWLID="+xBJFLXX.OutsourcedItemId,"BJHYF="+xBJFLXX.QuoteShippingFee,
                    "JYF="+xBJFLXX.ProcessingFee,
                    "YSJDID="+BudgetNodeCombo.SelectedValue.Trim(),
                    "btnRefreshCLHQTZ="+RefreshCostButton.ClientID,
                    "txtNEWBJDID="+txtNEWBJDID.ClientID,
                    "BJDHQLY="+xBJFLXX.QuoteAcquireSource,"BJRQ="+QuoteDate.Text.Trim()});
        }

        protected void lblJGBID_Click(object sender, EventArgs e)
        {
            // The price-book dialog is blocked whenever the copper price control is visible. The
            // cast to Control is used to read its Visible property.
            if (((System.Web.UI.Control)CopperPrice).Visible)
            {
                return;
            }
            OpenDialogClickBtnPage("XLBJD_JGMLXZ.aspx", RefreshCostButton.ClientID, new string[] { "BJDID=" + txtBJDID.Text.Trim(),
                    "BJFLID=" + CategoryCombo.SelectedValue.Trim(),
                    "HSBZ=" + (BaseQuoteCheck.Checked ? "Y" : "N"),
                    "BJRQ=" + QuoteDate.Text.Trim(),"XSQYID="+SalesAreaCombo.SelectedValue.Trim()
                });
        }
    }
}
